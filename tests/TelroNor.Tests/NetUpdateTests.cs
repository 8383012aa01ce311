using System.Threading.Tasks;
using TelroNor.Net;
using Xunit;

namespace TelroNor.Tests
{
    [Collection("server")]
    public class NetUpdateTests
    {
        public NetUpdateTests(ServerFixture server)
        {
        }

        [Fact]
        public async Task Update_check_against_the_server_finds_no_update()
        {
            // As UserLogin asks: UpdateURL from config.xml followed by the assembly version.
            string result = await NetPublicFuncation.CheckUpdate("http://127.0.0.1:8090/update/", "1.0.0.0");

            Assert.Equal("", result);
        }
    }
}
