/*
 * Checks that the MS key blob writer turns DER private keys into a private key blob: a fixed
 * header, then each key number little-endian at a fixed width. The expected blobs are assembled
 * from the parameters .NET exports.
 */
using System;
using System.Formats.Asn1;
using System.Linq;
using System.Security.Cryptography;
using Xunit;

namespace Security.Tests.Crypto003Certs
{
    public class MSKeyBlobTests
    {
        /// <summary>
        /// Reverses a big-endian number and pads zeros at the high end up to width; {0x01, 0x02}
        /// with width 4 gives {0x02, 0x01, 0, 0}.
        /// </summary>
        private static byte[] LE(byte[] bigEndian, int width)
        {
            byte[] result = new byte[width];
            for (int i = 0; i < bigEndian.Length; i++)
                result[i] = bigEndian[bigEndian.Length - 1 - i];
            return result;
        }

        /// <summary>
        /// Two passes: with a null buffer the writer fails and reports the size, then fills a
        /// buffer of that size.
        /// </summary>
        private static byte[] Blob(byte[] key, byte type)
        {
            byte[] blob = null;
            int size = 0;
            Assert.False(SBMSKeyBlob.__Global.WriteMSKeyBlob(key, ref blob, ref size, type));
            blob = new byte[size];
            Assert.True(SBMSKeyBlob.__Global.WriteMSKeyBlob(key, ref blob, ref size, type));
            return blob[..size];
        }

        [Fact]
        public void AnRsaPrivateKeyBecomesAPrivateKeyBlob()
        {
            using var rsa = RSA.Create(1024);
            RSAParameters p = rsa.ExportParameters(true);
            // For a 1024-bit key the modulus and private exponent take 128 bytes, the primes, CRT
            // exponents and coefficient 64.
            byte[] expected = new byte[] { 0x07, 0x02, 0, 0, 0x00, 0xA4, 0, 0, (byte)'R', (byte)'S', (byte)'A', (byte)'2', 0x00, 0x04, 0, 0, 0x01, 0x00, 0x01, 0x00 }
                .Concat(LE(p.Modulus, 128)).Concat(LE(p.P, 64)).Concat(LE(p.Q, 64)).Concat(LE(p.DP, 64))
                .Concat(LE(p.DQ, 64)).Concat(LE(p.InverseQ, 64)).Concat(LE(p.D, 128)).ToArray();
            Assert.Equal(expected, Blob(rsa.ExportRSAPrivateKey(), SBMSKeyBlob.__Global.SB_KEY_BLOB_RSA));
        }

        [Fact]
        public void ADsaPrivateKeyBecomesAPrivateKeyBlobWithAnUnusedSeed()
        {
            using var dsa = DSA.Create(1024);
            DSAParameters p = dsa.ExportParameters(true);
            // Builds the DER sequence of version 0 and P, Q, G, Y, X that the writer reads as a
            // DSS key.
            var writer = new AsnWriter(AsnEncodingRules.DER);
            using (writer.PushSequence())
            {
                writer.WriteInteger(0);
                foreach (byte[] value in new[] { p.P, p.Q, p.G, p.Y, p.X })
                    writer.WriteIntegerUnsigned(value.SkipWhile(b => b == 0).ToArray());
            }
            byte[] expected = new byte[] { 0x07, 0x02, 0, 0, 0x00, 0x22, 0, 0, (byte)'D', (byte)'S', (byte)'S', (byte)'2', 0x00, 0x04, 0, 0 }
                .Concat(LE(p.P, 128)).Concat(LE(p.Q, 20)).Concat(LE(p.G, 128)).Concat(LE(p.X, 20))
                .Concat(new byte[] { 0xFF, 0xFF, 0xFF, 0xFF }).Concat(new byte[20]).ToArray();
            Assert.Equal(expected, Blob(writer.Encode(), SBMSKeyBlob.__Global.SB_KEY_BLOB_DSS));
        }
    }
}
