using System;
using Xunit;

namespace Security.Tests.Crypto003Primitives
{
    public class CipherTests
    {
        // RFC 4503 appendix A.1, key of zeros, no IV: the first two 16-byte blocks of key stream
        // (the RFC writes each block as a big-endian number, so its bytes read reversed).
        [Fact]
        public void RabbitKeyStreamForZeroKey()
        {
            var Ctx = new SBRabbit.Rabbit_Context();
            SBRabbit.__Global.Rabbit_Init(ref Ctx, new byte[16]);
            byte[] Stream = null;
            SBRabbit.__Global.Rabbit_Cipher(ref Ctx, new byte[32], ref Stream);
            Assert.Equal("02F74A1C26456BF5ECD6A536F05457B1A78AC689476C697B390C9CC515D8E888", Convert.ToHexString(Stream));
        }
    }
}
