using System.Collections.Specialized;
using NemoClient.View.Utils;
using Xunit;

namespace NemoClient.Tests
{
    /// <summary>
    /// The link parsing that the start arguments, the second-instance pipe and the scheme call
    /// rest on.
    /// </summary>
    public class AppUtilsTests
    {
        [Fact]
        public void ParseUrl_SplitsTorreraLinkWithAndWithoutQuery()
        {
            string baseUrl;
            NameValueCollection nvc = AppUtils.ParseUrl(
                "torrera://joinMeeting?number=9001&pwd=MTIz+w==&displayName=%E5%BC%A0%E4%B8%89&autoAudioMute=true", out baseUrl);
            Assert.Equal("torrera://joinMeeting", baseUrl);
            Assert.Equal("9001", nvc.Get("number"));
            Assert.Equal("MTIz+w==", nvc.Get("pwd"));       // Base64 keeps its '+' and '='
            Assert.Equal("张三", nvc.Get("displayName"));     // percent-encoding is decoded
            Assert.Equal("true", nvc.Get("autoAudioMute"));
            Assert.Null(nvc.Get("loginToken"));

            nvc = AppUtils.ParseUrl("torrera://joinMeeting", out baseUrl);
            Assert.Equal("torrera://joinMeeting", baseUrl);
            Assert.Empty(nvc);
        }
    }
}
