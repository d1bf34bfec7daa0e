using System;
using System.Security.Cryptography;
using System.Linq;
using System.Text;
using SBPublicKeyCrypto;
using Xunit;

namespace Security.Tests.Crypto003PublicKey
{
    static class SeededRandom
    {
        static readonly object Lock = new object();
        static bool Done;

        /// <summary>
        /// Padding and signing take random bytes from SBRandom's global generator. SBRndInit
        /// seeds it from the Windows Runtime, which does not run here, so the tests make and
        /// seed it the same way without that source.
        /// </summary>
        internal static void Ensure()
        {
            lock (Lock)
            {
                if (Done)
                    return;
                SBRandom.__Global.SBRndCreate();
                SBRandom.__Global.SBRndSeed(RandomNumberGenerator.GetBytes(32));
                Done = true;
            }
        }
    }

    /// <summary>
    /// The library's two-call form: the first call gives the size, the second fills the buffer.
    /// </summary>
    static class TwoCalls
    {
        internal static byte[] SignDetached(TElPublicKeyCrypto crypto, byte[] data)
        {
            byte[] sig = null;
            int size = 0;
            crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref size);
            sig = new byte[size];
            crypto.SignDetached(data, 0, data.Length, ref sig, 0, ref size);
            return sig[..size];
        }

        internal static byte[] Run(bool encrypt, TElPublicKeyCrypto crypto, byte[] input)
        {
            byte[] output = null;
            int size = 0;
            if (encrypt) crypto.Encrypt(input, 0, input.Length, ref output, 0, ref size);
            else crypto.Decrypt(input, 0, input.Length, ref output, 0, ref size);
            output = new byte[size];
            if (encrypt) crypto.Encrypt(input, 0, input.Length, ref output, 0, ref size);
            else crypto.Decrypt(input, 0, input.Length, ref output, 0, ref size);
            return output[..size];
        }

        internal static byte[] Public(TElGOST2001KeyMaterial km)
        {
            byte[] pub = null;
            int size = 0;
            km.SavePublic(ref pub, 0, ref size);
            pub = new byte[size];
            km.SavePublic(ref pub, 0, ref size);
            return pub[..size];
        }
    }

    /// <summary>
    /// RSA through the library's own high-level classes: a TElRSAKeyMaterial the library
    /// generates, used by TElRSAPublicKeyCrypto on the built-in provider.
    /// </summary>
    public class RsaPublicKeyCryptoTests
    {
        static readonly Lazy<TElRSAKeyMaterial> Key = new Lazy<TElRSAKeyMaterial>(() =>
        {
            SeededRandom.Ensure();
            var km = new TElRSAKeyMaterial();
            km.Generate(1024);
            return km;
        });

        static TElRSAPublicKeyCrypto Crypto()
        {
            var crypto = new TElRSAPublicKeyCrypto((SBCryptoProv.TElCustomCryptoProviderManager)null, null);
            crypto.KeyMaterial = Key.Value;
            crypto.InputIsHash = false;
            crypto.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
            return crypto;
        }

        [Fact]
        public void DetachedSignatureVerifiesAndIsPkcs1Sha256()
        {
            Assert.Equal(1024, Key.Value.Bits);
            byte[] data = Encoding.ASCII.GetBytes("The quick brown fox");
            byte[] sig = TwoCalls.SignDetached(Crypto(), data);
            Assert.Equal(128, sig.Length);
            Assert.Equal(TSBPublicKeyVerificationResult.pkvrSuccess, Crypto().VerifyDetached(data, 0, data.Length, sig, 0, sig.Length));

            // The platform's RSA, given the library's public numbers, accepts the same signature.
            using (var rsa = RSA.Create())
            {
                rsa.ImportParameters(new RSAParameters { Modulus = Key.Value.PublicModulus, Exponent = new byte[] { 1, 0, 1 } });
                Assert.True(rsa.VerifyData(data, sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
            }
        }

        [Fact]
        public void AlteredDataIsRefused()
        {
            byte[] data = Encoding.ASCII.GetBytes("jumps over the lazy dog");
            byte[] sig = TwoCalls.SignDetached(Crypto(), data);
            byte[] other = (byte[])data.Clone();
            other[0] ^= 1;
            Assert.Equal(TSBPublicKeyVerificationResult.pkvrInvalidSignature, Crypto().VerifyDetached(other, 0, other.Length, sig, 0, sig.Length));
        }

        [Fact]
        public void EncryptDecryptRoundTrip()
        {
            byte[] plain = Encoding.ASCII.GetBytes("session key 0123456789abcdef");
            var crypto = Crypto();
            byte[] enc = TwoCalls.Run(true, crypto, plain);
            Assert.Equal(128, enc.Length);
            Assert.NotEqual(plain, enc[..plain.Length]);
            Assert.Equal(plain, TwoCalls.Run(false, crypto, enc));
        }
    }
}

namespace Security.Tests.Crypto003PublicKey
{
    /// <summary>
    /// Elgamal and GOST R 34.10-2001 through their key materials and public-key cryptos, on the
    /// built-in provider's keys.
    /// </summary>
    public class ElgamalAndGost2001CryptoTests
    {
        static ElgamalAndGost2001CryptoTests()
        {
            SeededRandom.Ensure();
        }

        [Fact]
        public void ElgamalSignsVerifiesAndEncrypts()
        {
            var km = new TElElGamalKeyMaterial();
            km.Generate(512);
            Assert.Equal(512, km.Bits);
            var crypto = new TElElGamalPublicKeyCrypto(SBConstants.__Global.SB_ALGORITHM_PK_ELGAMAL, null, null);
            crypto.KeyMaterial = km;
            crypto.InputIsHash = false;
            byte[] data = Encoding.ASCII.GetBytes("elgamal");
            byte[] sig = TwoCalls.SignDetached(crypto, data);
            Assert.Equal(TSBPublicKeyVerificationResult.pkvrSuccess, crypto.VerifyDetached(data, 0, data.Length, sig, 0, sig.Length));
            data[0] ^= 1;
            Assert.Equal(TSBPublicKeyVerificationResult.pkvrInvalidSignature, crypto.VerifyDetached(data, 0, data.Length, sig, 0, sig.Length));

            // Elgamal encrypts the message as a number; decryption gives that number back in
            // whole 32-bit words, so a 6-byte message comes back after two zero bytes.
            byte[] plain = Encoding.ASCII.GetBytes("secret");
            byte[] enc = TwoCalls.Run(true, crypto, plain);
            Assert.Equal(new byte[] { 0, 0 }.Concat(plain).ToArray(), TwoCalls.Run(false, crypto, enc));
        }

        [Fact]
        public void Gost2001SignatureVerifiesWithTheExportedPublicKey()
        {
            var km = new TElGOST2001KeyMaterial();
            km.Generate(256);
            Assert.True(km.Valid);
            var signer = new TElGOST2001PublicKeyCrypto();
            signer.KeyMaterial = km;
            signer.InputIsHash = false;
            byte[] data = Encoding.ASCII.GetBytes("GOST R 34.10-2001");
            byte[] sig = TwoCalls.SignDetached(signer, data);
            Assert.Equal(64, sig.Length);

            // The public key leaves as little-endian X || Y on the CryptoPro-A curve and comes back.
            byte[] pub = TwoCalls.Public(km);
            Assert.Equal(64, pub.Length);
            var other = new TElGOST2001KeyMaterial();
            other.LoadPublic(pub, 0, pub.Length);
            var verifier = new TElGOST2001PublicKeyCrypto();
            verifier.KeyMaterial = other;
            verifier.InputIsHash = false;
            Assert.Equal(TSBPublicKeyVerificationResult.pkvrSuccess, verifier.VerifyDetached(data, 0, data.Length, sig, 0, sig.Length));
            sig[0] ^= 1;
            Assert.Equal(TSBPublicKeyVerificationResult.pkvrInvalidSignature, verifier.VerifyDetached(data, 0, data.Length, sig, 0, sig.Length));
        }

        // The usual completion pattern: the finished handler collects the result with EndGenerate.
        [Fact]
        public void EndGenerateInTheFinishedHandlerReturns()
        {
            var km = new TElGOST2001KeyMaterial();
            var done = new System.Threading.ManualResetEventSlim();
            km.OnAsyncOperationFinished += (sender, success) => { km.EndGenerate(); done.Set(); };
            km.BeginGenerate(256);
            Assert.True(done.Wait(TimeSpan.FromSeconds(10)));
            Assert.True(km.Valid);
        }

        // Key transport as the message encryptor runs it: the sender wraps the content key with an
        // ephemeral key on the recipient's parameter sets and the recipient's public key; the
        // recipient unwraps it with the ephemeral public key, the UKM and the MAC.
        [Fact]
        public void Gost2001KeyTransportUnwrapsTheKeyAndRefusesAWrongMac()
        {
            var recipient = new TElGOST2001KeyMaterial();
            recipient.Generate();
            var ephemeral = new TElGOST2001KeyMaterial();
            ephemeral.ParamSet = recipient.ParamSet;
            ephemeral.DigestParamSet = recipient.DigestParamSet;
            ephemeral.EncryptionParamSet = recipient.EncryptionParamSet;
            ephemeral.Generate();
            byte[] cek = Enumerable.Range(0, 32).Select(i => (byte)i).ToArray();

            var sender = new TElGOST2001PublicKeyCrypto();
            sender.KeyMaterial = ephemeral;
            sender.EphemeralKey = TwoCalls.Public(recipient);
            byte[] wrapped = TwoCalls.Run(true, sender, cek);
            Assert.Equal(32, wrapped.Length);
            Assert.NotEqual(cek, wrapped);

            var receiver = new TElGOST2001PublicKeyCrypto();
            receiver.KeyMaterial = recipient;
            receiver.EphemeralKey = TwoCalls.Public(ephemeral);
            receiver.UKM = sender.UKM;
            receiver.CEKMAC = sender.CEKMAC;
            Assert.Equal(cek, TwoCalls.Run(false, receiver, wrapped));

            byte[] mac = (byte[])sender.CEKMAC.Clone();
            mac[0] ^= 1;
            receiver.CEKMAC = mac;
            Assert.Throws<SBCryptoProvBuiltIn.EElBuiltInCryptoProviderError>(() => TwoCalls.Run(false, receiver, wrapped));
        }
    }
}
