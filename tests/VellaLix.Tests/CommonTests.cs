/*
 * Checks two helpers of VellaLix.Utils.Common: PasswordProtection's round trip, and
 * StringEncoding.DetectStringEncoding, which reports UTF-8 both for text led by a byte order mark
 * (removing the mark from the text it hands back) and for unmarked text with multibyte characters
 * (returned unchanged).
 */
using System;
using System.Text;
using VellaLix.Utils.Common;
using Xunit;

namespace VellaLix.Tests
{
    public class CommonTests
    {
        // Stored passwords and keys are kept protected and come back unchanged.
        [Fact]
        public void PasswordProtection_RoundTrips()
        {
            string password = "pässwörd 密码";
            string stored = PasswordProtection.protect(password);

            // The stored form must be valid Base64, or FromBase64String throws, and must not
            // simply be the password's own UTF-8 bytes.
            Assert.NotEqual(Encoding.UTF8.GetBytes(password), Convert.FromBase64String(stored));
            Assert.Equal(password, PasswordProtection.unprotect(stored));
        }

        [Fact]
        public void StringEncoding_ReadsTheByteOrderMark()
        {
            Encoding encoding = StringEncoding.DetectStringEncoding("\uFEFFhello", out string text);

            Assert.Equal(Encoding.UTF8, encoding);
            Assert.Equal("hello", text);
        }

        [Fact]
        public void StringEncoding_TakesPlainTextWithMultibyteCharactersAsUtf8()
        {
            Encoding encoding = StringEncoding.DetectStringEncoding("Grüße aus 北京, café", out string text);

            Assert.Equal(Encoding.UTF8, encoding);
            Assert.Equal("Grüße aus 北京, café", text);
        }
    }
}
