/*
 * Runs known-answer vectors through the library's high-level hashing and cipher classes and checks
 * the output as lowercase hex. Hashes and MACs are fed through Update, often in pieces, and then
 * read with Finish. Ciphers get key material and padding before Encrypt and Decrypt, which write
 * into a caller's buffer and report the written length through a ref size. The GOST and Blowfish
 * cases compare against BouncyCastle; for GOST, the test rebuilds CFB with key meshing block by
 * block from BouncyCastle's raw engine.
 */
using System;
using System.Text;
using Xunit;
using SBHashFunction;
using C = SBConstants.__Global;

namespace Security.Tests.Crypto003Provider
{
    // Hashing and encryption as the library's high-level classes run them: through the default
    // provider manager and the built-in provider's keys and contexts.
    public class ProviderTests
    {
        static string Hex(byte[] b) => Convert.ToHexString(b).ToLowerInvariant();

        // FIPS 180-2 appendix B.2 (the 56-byte message needs a second block for the length), fed
        // in two parts.
        [Theory]
        [InlineData("abcdbcdecdefdefgefghfghighijhijkijkljklmklmnlmnomnopnopq", "248d6a61d20638b8e5c026930c3e6039a33ce45964ff2167f6ecedd419db06c1")]
        public void Sha256ThroughTheDefaultProvider(string Text, string Digest)
        {
            byte[] Msg = Encoding.ASCII.GetBytes(Text);
            var Hash = new TElHashFunction(C.SB_ALGORITHM_DGST_SHA256);
            // Cutting after 2 bytes makes the hash keep a partial block across Update calls until
            // the second call completes it.
            Hash.Update(Msg, 0, 2);
            Hash.Update(Msg, 2, Msg.Length - 2);
            Assert.Equal(Digest, Hex(Hash.Finish()));
        }

        // RFC 4231 test case 2.
        [Fact]
        public void HmacSha256WithAKeyMaterial()
        {
            var Key = new TElHMACKeyMaterial();
            Key.Key = Encoding.ASCII.GetBytes("Jefe");
            // The algorithm id picks HMAC-SHA-256, and the key comes from the key material passed
            // in.
            var Mac = new TElHashFunction(C.SB_ALGORITHM_MAC_HMACSHA256, Key);
            byte[] Msg = Encoding.ASCII.GetBytes("what do ya want for nothing?");
            Mac.Update(Msg, 0, Msg.Length);
            Assert.Equal("5bdcc146bf60754e6a042426089575c75a003f089d2739839dec58b964ec3843", Hex(Mac.Finish()));
        }

        // What a message verifier meets with a digest OID it does not know (1.2.3.4 here), and
        // with a digest id that has no size.
        [Fact]
        public void AnUnknownDigestIsRefusedAsUnsupported()
        {
            Assert.Throws<EElHashFunctionUnsupportedError>(() => new TElHashFunction(new byte[] { 0x2a, 0x03, 0x04 }));
            Assert.Throws<EElHashFunctionUnsupportedError>(() => TElHashFunction.GetDigestSizeBits(0x7108));
        }

        // NIST SP 800-38A F.2.1/F.2.2 (CBC-AES128), no padding, made by the factory.
        [Fact]
        public void AesCbcKnownAnswerThroughTheFactory()
        {
            var Key = new SBSymmetricCrypto.TElSymmetricKeyMaterial();
            Key.Key = Convert.FromHexString("2b7e151628aed2a6abf7158809cf4f3c");
            Key.IV = Convert.FromHexString("000102030405060708090a0b0c0d0e0f");
            byte[] Plain = Convert.FromHexString("6bc1bee22e409f96e93d7e117393172aae2d8a571e03ac9c9eb76fac45af8e51");
            // The factory picks the cipher by algorithm id and mode; key material and padding are
            // set afterwards, before the first Encrypt.
            var Crypto = new SBSymmetricCrypto.TElSymmetricCryptoFactory().CreateInstance(C.SB_ALGORITHM_CNT_AES128, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
            Crypto.KeyMaterial = Key;
            // The plaintext is exactly two 16-byte blocks, so with no padding 32 bytes go in and
            // 32 come out.
            Crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;

            byte[] Cipher = new byte[32];
            int Size = Cipher.Length;
            // Size goes in as the room in Cipher and comes back as the number of bytes written;
            // only that many are compared.
            Crypto.Encrypt(Plain, 0, Plain.Length, ref Cipher, 0, ref Size);
            Assert.Equal("7649abac8119b246cee98e9b12e9197d5086cb9b507219ee95db113a917678b2", Hex(Cipher[..Size]));

            byte[] Back = new byte[32];
            Size = Back.Length;
            Crypto.Decrypt(Cipher, 0, Cipher.Length, ref Back, 0, ref Size);
            Assert.Equal(Hex(Plain), Hex(Back[..Size]));
        }

        // GOST 28147-89 CFB with the CryptoPro-A S-boxes and RFC 4357 key meshing, as a CMS
        // decryptor sets it up, over 2048 bytes so the key changes once midway; the expected
        // output is BouncyCastle's GOST engine run in CFB with the meshing of RFC 4357 2.3.2.
        [Fact]
        public void Gost28147CfbWithParamSetAndKeyMeshing()
        {
            byte[] KeyBytes = new byte[32], IV = new byte[8], Plain = new byte[2048];
            for (int i = 0; i < KeyBytes.Length; i++) KeyBytes[i] = (byte)(i * 7 + 1);
            for (int i = 0; i < IV.Length; i++) IV[i] = (byte)(0xa0 + i);
            for (int i = 0; i < Plain.Length; i++) Plain[i] = (byte)i;

            byte[] SBox = Org.BouncyCastle.Crypto.Engines.Gost28147Engine.GetSBox("E-A");
            // Encrypts or decrypts whole 8-byte blocks under key K with a fresh engine on each
            // call, so the reference can switch keys midway.
            byte[] Ecb(bool Enc, byte[] K, byte[] In)
            {
                var E = new Org.BouncyCastle.Crypto.Engines.Gost28147Engine();
                E.Init(Enc, new Org.BouncyCastle.Crypto.Parameters.ParametersWithSBox(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(K), SBox));
                byte[] Out = new byte[In.Length];
                for (int i = 0; i < In.Length; i += 8) E.ProcessBlock(In, i, Out, i);
                return Out;
            }
            byte[] MeshC = Convert.FromHexString("6900722264C904238D3ADB9646E92AC418FEAC9400ED0712C086DCC2EF4CA92B");
            byte[] Expected = new byte[Plain.Length], K = KeyBytes, Reg = IV;
            // Reference CFB over 64-bit blocks: each keystream block is the register encrypted
            // under the current key.
            for (int i = 0; i < Plain.Length; i += 8)
            {
                // For 2048 bytes this is true only at i = 1024, so blocks 0 to 1016 use the first
                // key and the rest use the meshed key.
                if (i > 0 && i % 1024 == 0)
                {
                    // The new key is the meshing constant decrypted under the old key.
                    K = Ecb(false, K, MeshC);
                    // The register is then encrypted under the new key before it yields the next
                    // keystream block.
                    Reg = Ecb(true, K, Reg);
                }
                byte[] Gamma = Ecb(true, K, Reg);
                for (int j = 0; j < 8; j++) Expected[i + j] = (byte)(Plain[i + j] ^ Gamma[j]);
                // The ciphertext block just produced becomes the next register, which is what
                // chains CFB.
                Reg = Expected[i..(i + 8)];
            }

            var Key = new SBSymmetricCrypto.TElSymmetricKeyMaterial();
            Key.Key = KeyBytes;
            Key.IV = IV;
            var Crypto = new SBSymmetricCrypto.TElGOST28147SymmetricCrypto(SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8);
            Crypto.ParamSet = C.SB_OID_GOST_28147_1989_PARAM_CP_A;
            // Without meshing, the second kilobyte would still use the first key and differ from
            // the reference.
            Crypto.UseKeyMeshing = true;
            Crypto.Padding = SBSymmetricCrypto.TSBSymmetricCipherPadding.cpNone;
            Crypto.KeyMaterial = Key;
            byte[] Cipher = new byte[Plain.Length];
            int Size = Cipher.Length;
            Crypto.Encrypt(Plain, 0, Plain.Length, ref Cipher, 0, ref Size);
            Assert.Equal(Hex(Expected), Hex(Cipher[..Size]));
        }

        // Blowfish-CBC as a CMS encryptor would make it, against BouncyCastle, and back.
        [Fact]
        public void BlowfishCbcThroughTheFactory()
        {
            byte[] KeyBytes = Convert.FromHexString("0123456789abcdeff0e1d2c3b4a59687"), IV = Convert.FromHexString("fedcba9876543210");
            byte[] Plain = Encoding.ASCII.GetBytes("7654321 Now is the time for ");
            // BouncyCastle with PKCS7 padding gives the expected ciphertext; the library's cipher
            // below sets no padding, so its default must match.
            var Bc = Org.BouncyCastle.Security.CipherUtilities.GetCipher("Blowfish/CBC/PKCS7Padding");
            Bc.Init(true, new Org.BouncyCastle.Crypto.Parameters.ParametersWithIV(new Org.BouncyCastle.Crypto.Parameters.KeyParameter(KeyBytes), IV));

            var Key = new SBSymmetricCrypto.TElSymmetricKeyMaterial();
            Key.Key = KeyBytes;
            Key.IV = IV;
            var Crypto = new SBSymmetricCrypto.TElSymmetricCryptoFactory().CreateInstance(C.SB_ALGORITHM_CNT_BLOWFISH, SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
            Crypto.KeyMaterial = Key;
            // The 28-byte text pads to 32 bytes in 8-byte blocks, and 48 leaves spare room.
            byte[] Cipher = new byte[48];
            int Size = Cipher.Length;
            Crypto.Encrypt(Plain, 0, Plain.Length, ref Cipher, 0, ref Size);
            Assert.Equal(Hex(Bc.DoFinal(Plain)), Hex(Cipher[..Size]));

            byte[] Back = new byte[48];
            int BackSize = Back.Length;
            // Only the Size bytes written are decrypted, not the whole 48-byte buffer, so the
            // padding is found at the true end of the data.
            Crypto.Decrypt(Cipher, 0, Size, ref Back, 0, ref BackSize);
            Assert.Equal(Hex(Plain), Hex(Back[..BackSize]));
        }
    }
}
