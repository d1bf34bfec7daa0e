using System;
using Xunit;

namespace Security.Tests.Crypto003Primitives
{
    public class CipherTests
    {
        // FIPS-197 appendix C.1 (AES-128); the block words are the block bytes read little-endian.
        [Fact]
        public void Aes128KnownAnswerRoundTrip()
        {
            byte[] Key = Convert.FromHexString("000102030405060708090a0b0c0d0e0f");
            byte[] Plain = Convert.FromHexString("00112233445566778899aabbccddeeff");
            SBAES.__Global.ExpandKeyForEncryption128(Key, out uint[] EncKey);
            uint B0 = BitConverter.ToUInt32(Plain, 0), B1 = BitConverter.ToUInt32(Plain, 4);
            uint B2 = BitConverter.ToUInt32(Plain, 8), B3 = BitConverter.ToUInt32(Plain, 12);
            SBAES.__Global.Encrypt128(ref B0, ref B1, ref B2, ref B3, EncKey);
            byte[] Cipher = new byte[16];
            BitConverter.GetBytes(B0).CopyTo(Cipher, 0);
            BitConverter.GetBytes(B1).CopyTo(Cipher, 4);
            BitConverter.GetBytes(B2).CopyTo(Cipher, 8);
            BitConverter.GetBytes(B3).CopyTo(Cipher, 12);
            Assert.Equal("69c4e0d86a7b0430d8cdb78070b4c55a", Convert.ToHexString(Cipher).ToLowerInvariant());

            SBAES.__Global.ExpandKeyForEncryption128(Key, out uint[] DecKey);
            SBAES.__Global.ExpandKeyForDecryption128(ref DecKey);
            SBAES.__Global.Decrypt128(ref B0, ref B1, ref B2, ref B3, DecKey);
            Assert.Equal(new[] { BitConverter.ToUInt32(Plain, 0), BitConverter.ToUInt32(Plain, 4), BitConverter.ToUInt32(Plain, 8), BitConverter.ToUInt32(Plain, 12) },
                new[] { B0, B1, B2, B3 });
        }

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
