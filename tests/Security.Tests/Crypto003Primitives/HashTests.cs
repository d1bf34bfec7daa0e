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

        // FIPS 180-2 appendix B.2: the 56-byte message needs a second block for the length.
        [Fact]
        public void Sha256OfTwoBlockMessageFedInChunks()
        {
            byte[] Msg = Encoding.ASCII.GetBytes("abcdbcdecdefdefgefghfghighijhijkijkljklmklmnlmnomnopnopq");
            var Ctx = new SBSHA2.TSHA256Context();
            SBSHA2.__Global.InitializeSHA256(ref Ctx);
            SBSHA2.__Global.HashSHA256(ref Ctx, Msg, 0, 10);
            SBSHA2.__Global.HashSHA256(ref Ctx, Msg, 10, (uint)Msg.Length - 10);
            TMessageDigest256 D = SBSHA2.__Global.FinalizeSHA256(ref Ctx);
            Assert.Equal("248d6a61d20638b8e5c026930c3e6039a33ce45964ff2167f6ecedd419db06c1",
                Hex(D.A1, D.B1, D.C1, D.D1, D.A2, D.B2, D.C2, D.D2));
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
