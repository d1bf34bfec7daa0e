using System;
using System.Text;
using SBTypes;
using Xunit;

namespace Security.Tests.Crypto003Primitives
{
    public class HashTests
    {
        // Digest words hold the digest bytes in output order read little-endian.
        static string Hex(params uint[] Words)
        {
            var sb = new StringBuilder();
            foreach (uint w in Words)
                sb.Append(Convert.ToHexString(BitConverter.GetBytes(w)));
            return sb.ToString().ToLowerInvariant();
        }

        // FIPS 180-2 appendix A.1, through the streaming SHA-1 context.
        [Fact]
        public void Sha1OfAbc()
        {
            SBSHA.__Global.InitializeSHA1(out SBSHA.TSHA1Context Ctx);
            byte[] Msg = Encoding.ASCII.GetBytes("abc");
            SBSHA.__Global.HashSHA1(ref Ctx, Msg, (uint)Msg.Length);
            TMessageDigest160 D = SBSHA.__Global.FinalizeSHA1(ref Ctx);
            Assert.Equal("a9993e364706816aba3e25717850c26c9cd0d89d", Hex(D.A, D.B, D.C, D.D, D.E));
        }
    }
}
