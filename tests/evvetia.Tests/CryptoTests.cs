using cc.brirazo.evvetia.Util;
using Xunit;

namespace evvetia.Tests
{
    public class CryptoTests
    {
        [Fact]
        public void RequestBodiesRoundTripThroughEachKey()
        {
            const string body = "{\"account\":\"a@b.cc\",\"password\":\"p\"}";
            Assert.Equal(body, LoginKeyDecode.decode(LoginKeyDecode.encode(body)));
            Assert.Equal(body, EvvetiaKeyDecode.decode(EvvetiaKeyDecode.encode(body)));
        }
    }
}
