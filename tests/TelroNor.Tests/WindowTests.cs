using TelroNor.Other;
using Xunit;

namespace TelroNor.Tests
{
    public class WindowTests
    {
        // AddExamWindow's SSID box lets typed or pasted text through only when this rule holds.
        [Fact]
        public void Ssid_input_takes_digits_only()
        {
            Assert.True(PublicFunction.isNumberic("45"));
            Assert.False(PublicFunction.isNumberic(""));
            Assert.False(PublicFunction.isNumberic("-1"));
        }
    }
}
