using System.Net;
using System.Text;
using System.Threading.Tasks;
using TelroNor.Net;
using Xunit;

namespace TelroNor.Tests
{
    public class NetHttpTests
    {
        [Fact]
        public void A_post_reads_the_reply_in_the_encoding_the_caller_names()
        {
            // A page that answers in GB2312, as an older Chinese site does.
            Encoding gbk = Encoding.GetEncoding("gb2312");
            string url = ModelOAuthTests.FreeAddress();
            Task<HttpListenerRequest> served = ModelOAuthTests.AnswerOnce(url, gbk.GetBytes("示范学校"));
            Assert.Equal("示范学校", NetPublicFuncation.WebRequestPost(url, "SID=1001", null, gbk, gbk, null));
            served.Wait();
        }
    }
}
