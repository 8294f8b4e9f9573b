using System;
using System.Linq;
using System.Text;
using UICommons.Base;
using Xunit;

namespace UICommons.Tests
{
    /// <summary>
    /// The input and text rules of UICommons.Base.Utils that the login, password, server and vote
    /// windows rest on.
    /// </summary>
    public class UtilsTests
    {
        [Theory]
        [InlineData("abc123", false, true)]
        [InlineData("abc12", false, false)]             // one short of the normal minimum
        [InlineData("abcdefghijklmno1", false, true)]   // 16, the longest allowed
        [InlineData("abcdefghijklmnop1", false, false)] // 17
        [InlineData("abcdef", false, false)]            // no digit
        [InlineData("123456", false, false)]            // no letter
        [InlineData("abc 123", false, false)]           // a space
        [InlineData("Abcd123!", true, true)]
        [InlineData("Abc123!", true, false)]            // one short of the strong minimum
        [InlineData("abcd123!", true, false)]           // no upper case
        [InlineData("ABCD123!", true, false)]           // no lower case
        [InlineData("Abcd1234", true, false)]           // no special character
        [InlineData(null, false, false)]
        public void CheckPasswordRules_LengthAndCharacterClasses(string password, bool strong, bool expected)
        {
            Assert.Equal(expected, Utils.CheckPasswordRules(password, strong));
        }

        [Fact]
        public void DecodeBase64String_DecodesUtf8AndKeepsOtherText()
        {
            string name = "张三 Zhang";
            Assert.Equal(name, Utils.DecodeBase64String(Convert.ToBase64String(Encoding.UTF8.GetBytes(name))));
            // Not base64 at all.
            Assert.Equal("Alice", Utils.DecodeBase64String("Alice"));
            // Valid base64 whose bytes are not UTF-8.
            Assert.Equal("Test", Utils.DecodeBase64String("Test"));
            Assert.Null(Utils.DecodeBase64String(null));
        }

        [Theory]
        [InlineData(3599, "59:59")]
        [InlineData(3600, "01:00:00")]
        [InlineData(3661, "01:01:01")]
        [InlineData(-5, "00:00")]
        public void FormatPeroid_MinutesThenHours(long seconds, string expected)
        {
            Assert.Equal(expected, Utils.FormatPeroid(seconds));
        }

        [Theory]
        [InlineData("meeting.example.com", true)]
        [InlineData("127.0.0.1", true)]
        [InlineData("my-host.example.cn", true)]
        [InlineData("localhost", false)]
        [InlineData("a..b", false)]
        [InlineData("-a.com", false)]
        [InlineData("a-.com", false)]
        [InlineData("host.com ", false)]
        [InlineData("http://host.com", false)]
        [InlineData("", false)]
        public void IsDomain_DottedLabels(string address, bool expected)
        {
            Assert.Equal(expected, Utils.IsDomain(address));
        }

        [Fact]
        public void ValidCode_HasTheAskedLengthOfLetters()
        {
            var code = new Utils.ValidCode(4, Utils.ValidCode.CodeType.Alphas);
            Assert.Equal(4, code.CheckCode.Length);
            Assert.True(code.CheckCode.All(c => c >= 'A' && c <= 'Z'));
        }

        [Fact]
        public void ReadRegedit_MissingValueReadsEmpty()
        {
            // The General settings page calls Equals on the stored language, which a profile that
            // never switched language does not have.
            string subKey = @"SOFTWARE\Classes\" + Guid.NewGuid().ToString("N");
            Assert.Equal("", Utils.ReadRegedit(Microsoft.Win32.Registry.CurrentUser, subKey, "Language"));
        }
    }
}
