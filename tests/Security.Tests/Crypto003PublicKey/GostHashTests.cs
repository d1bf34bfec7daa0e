using System;
using System.Text;
using SBGOST341194;
using Xunit;

namespace Security.Tests.Crypto003PublicKey
{
    public class GostHashTests
    {
        // The test parameter set of GOST R 34.11-94 in the unit's packed hex form.
        const string TestParamSet = "4E5764D1AB8DCBBF941A7A4D2CD11010D6A057358D38F2F70F49D15AEA2F8D9462EE4309B3F4A6A218C698E3C17CE57E706B0966F7023C8B5595BF2839B32ECC";

        static string Hash(string text)
        {
            var md = new TElGOSTMD(TElGOSTMD.MetaClass.Instance.MakeSubstBlock(TestParamSet));
            byte[] data = Encoding.ASCII.GetBytes(text);
            md.Calculate(data, 0, (uint)data.Length, out byte[] digest);
            return Convert.ToHexString(digest).ToLowerInvariant();
        }

        // Published GOST R 34.11-94 vectors (test parameters), the digest bytes in output order.
        [Theory]
        [InlineData("", "ce85b99cc46752fffee35cab9a7b0278abb4c2d2055cff685af4912c49490f8d")]
        [InlineData("abc", "f3134348c44fb1b2a277729e2285ebb5cb5e0f29c975bc753b70497c06a4d51d")]
        [InlineData("The quick brown fox jumps over the lazy dog", "77b7fa410c9ac58a25f49bca7d0468c9296529315eaca76bd1a10f376d1f4294")]
        public void MatchesPublishedVectors(string text, string expected)
        {
            Assert.Equal(expected, Hash(text));
        }

        // Data fed in pieces that straddle the 32-byte blocks hashes like data fed at once.
        [Fact]
        public void PiecewiseUpdateEqualsOneCall()
        {
            byte[] data = new byte[100];
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(i * 7);
            var md = new TElGOSTMD();
            md.Calculate(data, 0, 100, out byte[] whole);
            md.Reset();
            md.Update(data, 0, 5);
            md.Update(data, 5, 40);
            md.Update(data, 45, 55);
            md.Final(out byte[] pieces);
            Assert.Equal(whole, pieces);
        }
    }
}
