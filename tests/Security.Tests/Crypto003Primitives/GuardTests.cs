using System;
using System.Linq;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using SBPublicKeyCrypto;
using SBSymmetricCrypto;
using Xunit;
using C = SBConstants.__Global;

namespace Security.Tests.Crypto003Primitives
{
    // The checks that keep the library's answers honest: the licence gate, PKCS#5 padding,
    // PKCS#1 signature blocks, and the GCM/CCM tag.
    public class GuardTests
    {
        static string Hex(byte[] b) => Convert.ToHexString(b).ToLowerInvariant();

        // With no licence key set, the asynchronous state neither saves nor loads.
        [Fact]
        public void TheAsyncStateIsNotSavedOrLoadedWithoutALicence()
        {
            var State = new SBDC.TElDCAsyncState();
            var Node = new SBDCEnc.TElDCNode();
            Node.Name = "ZalreNoAsyncState";
            Assert.Throws<SBUtils.EElLicenseError>(() => State.SaveToNode(Node));
            Assert.Throws<SBUtils.EElLicenseError>(() => State.LoadFromNode(Node));
        }

        // CBC data whose last byte (0x11) is no PKCS#5 pad count: the PEM reader's padding
        // removal takes it for a wrong password, the symmetric crypto's refuses it; data
        // ending in a whole pad block (16 x 0x10) reads back as its first block.
        [Fact]
        public void ABadPkcs5PaddingIsRefused()
        {
            byte[] Iv = Convert.FromHexString("0f0e0d0c0b0a09080706050403020100");
            byte[] Key = MD5.HashData(Encoding.ASCII.GetBytes("secret").Concat(Iv[..8]).ToArray());
            byte[] Pem(byte Last)
            {
                using var Aes = System.Security.Cryptography.Aes.Create();
                Aes.Key = Key;
                byte[] Plain = Enumerable.Repeat((byte)0x41, 16).Concat(Enumerable.Repeat((byte)0x10, 15)).Append(Last).ToArray();
                return Aes.EncryptCbc(Plain, Iv, PaddingMode.None);
            }
            int Decode(byte Last, out int Size)
            {
                byte[] Text = Encoding.ASCII.GetBytes("-----BEGIN RSA PRIVATE KEY-----\nProc-Type: 4,ENCRYPTED\nDEK-Info: AES-128-CBC,"
                    + Convert.ToHexString(Iv) + "\n\n" + Convert.ToBase64String(Pem(Last)) + "\n-----END RSA PRIVATE KEY-----\n");
                byte[] Out = new byte[64];
                string Header = "";
                Size = Out.Length;
                return SBPEM.__Global.Decode(Text, ref Out, "secret", ref Size, ref Header);
            }
            Assert.Equal(SBPEM.__Global.PEM_DECODE_RESULT_INVALID_PASSPHRASE, Decode(0x11, out _));
            Assert.Equal(SBPEM.__Global.PEM_DECODE_RESULT_OK, Decode(0x10, out int Size));
            Assert.Equal(16, Size);

            var KeyMaterial = new TElSymmetricKeyMaterial();
            KeyMaterial.Key = Key;
            KeyMaterial.IV = Iv;
            var Crypto = new TElSymmetricCryptoFactory().CreateInstance(C.SB_ALGORITHM_CNT_AES128, TSBSymmetricCryptoMode.cmCBC);
            Crypto.KeyMaterial = KeyMaterial;
            byte[] Back = new byte[32];
            int BackSize = Back.Length;
            Assert.Throws<SBCryptoProvBuiltInSym.EElSymmetricCryptoError>(() => Crypto.Decrypt(Pem(0x11), 0, 32, ref Back, 0, ref BackSize));
        }

        // Each signature opens under the public key to a block that carries the right SHA-256
        // DigestInfo of the data but is no PKCS#1 signature block, or carries no digest of
        // SHA-256: each verifies as invalid.
        [Theory]
        [InlineData("length")]
        [InlineData("padding")]
        [InlineData("type")]
        [InlineData("content")]
        [InlineData("hash")]
        public void AMalformedRsaSignatureVerifiesAsInvalid(string Fault)
        {
            using var Rsa = RSA.Create(1024);
            RSAParameters P = Rsa.ExportParameters(true);
            byte[] Data = Encoding.ASCII.GetBytes("abc");
            byte[] Info = Convert.FromHexString("3031300d060960864801650304020105000420").Concat(SHA256.HashData(Data)).ToArray();
            if (Fault == "content")
                Info = Enumerable.Repeat((byte)0x33, Info.Length).ToArray();
            if (Fault == "hash")
                Info = Convert.FromHexString("3021300906052b0e03021a05000414").Concat(SHA1.HashData(Data)).ToArray();
            byte[] Block = Enumerable.Repeat((byte)0xFF, 128).ToArray();
            int Start = Fault == "length" ? 1 : 0;
            Block[Start] = 0;
            Block[Start + 1] = (byte)(Fault == "type" ? 2 : 1);
            if (Fault == "padding")
                Block[20] = 0xFE;
            Block[127 - Info.Length] = 0;
            Info.CopyTo(Block, 128 - Info.Length);
            if (Fault == "length")
                Block[0] = 0;
            BigInteger N = new BigInteger(P.Modulus, true, true);
            byte[] Sig = BigInteger.ModPow(new BigInteger(Block, true, true), new BigInteger(P.D, true, true), N).ToByteArray(true, true);

            var Key = new TElRSAKeyMaterial();
            byte[] Public = Rsa.ExportSubjectPublicKeyInfo();
            Key.LoadPublic(Public, 0, Public.Length);
            var Crypto = new TElRSAPublicKeyCrypto();
            Crypto.KeyMaterial = Key;
            Crypto.InputIsHash = false;
            Crypto.HashAlgorithm = C.SB_ALGORITHM_DGST_SHA256;
            Assert.Equal(TSBPublicKeyVerificationResult.pkvrInvalidSignature, Crypto.VerifyDetached(Data, 0, Data.Length, Sig, 0, Sig.Length));
        }

        // NIST GCM specification, test case 4 (AES-128, 96-bit IV, associated data, a part
        // block at the end): ciphertext and tag, back again, and a changed tag refused. CCM
        // on the same input gives what the platform's AesCcm gives.
        [Fact]
        public void GcmAndCcmThroughTheSymmetricCrypto()
        {
            byte[] Key = Convert.FromHexString("feffe9928665731c6d6a8f9467308308");
            byte[] Nonce = Convert.FromHexString("cafebabefacedbaddecaf888");
            byte[] Ad = Convert.FromHexString("feedfacedeadbeeffeedfacedeadbeefabaddad2");
            byte[] Plain = Convert.FromHexString("d9313225f88406e5a55909c5aff5269a86a7a9531534f7da2e4c303d8a318a721c3c0c95956809532fcf0e2449a6b525b16aedf5aa0de657ba637b39");
            byte[] Run(TSBSymmetricCryptoMode Mode, bool Encrypt, byte[] Input)
            {
                var KeyMaterial = new TElSymmetricKeyMaterial();
                KeyMaterial.Key = Key;
                var Crypto = new TElSymmetricCryptoFactory().CreateInstance(C.SB_ALGORITHM_CNT_AES128, Mode);
                Crypto.KeyMaterial = KeyMaterial;
                Crypto.Nonce = Nonce;
                Crypto.AssociatedData = Ad;
                byte[] Output = new byte[Input.Length + 16];
                int Size = Output.Length;
                if (Encrypt)
                    Crypto.Encrypt(Input, 0, Input.Length, ref Output, 0, ref Size);
                else
                    Crypto.Decrypt(Input, 0, Input.Length, ref Output, 0, ref Size);
                return Output[..Size];
            }
            byte[] Sealed = Run(TSBSymmetricCryptoMode.cmGCM, true, Plain);
            Assert.Equal("42831ec2217774244b7221b784d0d49ce3aa212f2c02a4e035c17e2329aca12e21d514b25466931c7d8f6a5aac84aa051ba30b396a0aac973d58e091"
                + "5bc94fbc3221a5db94fae95ae7121a47", Hex(Sealed));
            Assert.Equal(Hex(Plain), Hex(Run(TSBSymmetricCryptoMode.cmGCM, false, Sealed)));
            Sealed[^1] ^= 1;
            Assert.Throws<SBCryptoProvBuiltInSym.EElSymmetricCryptoError>(() => Run(TSBSymmetricCryptoMode.cmGCM, false, Sealed));

            byte[] Cipher = new byte[Plain.Length], Tag = new byte[16];
            using (var Ccm = new AesCcm(Key))
                Ccm.Encrypt(Nonce, Plain, Cipher, Tag, Ad);
            byte[] CcmSealed = Run(TSBSymmetricCryptoMode.cmCCM, true, Plain);
            Assert.Equal(Hex(Cipher.Concat(Tag).ToArray()), Hex(CcmSealed));
            Assert.Equal(Hex(Plain), Hex(Run(TSBSymmetricCryptoMode.cmCCM, false, CcmSealed)));
        }
    }
}
