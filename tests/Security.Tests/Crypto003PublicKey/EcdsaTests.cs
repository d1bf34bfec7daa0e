/*
 * Makes a P-256 key and a self-signed certificate with the platform's crypto and loads the
 * certificate into the library. It then checks that the library's ECDSA verifier accepts the
 * platform's DER signature over a digest. A one-bit change to either the digest or the signature
 * must be refused.
 */
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBCryptoProv;
using SBPublicKeyCrypto;
using Xunit;

namespace Security.Tests.Crypto003PublicKey
{
    public class EcdsaTests
    {
        // As TElMessageVerifier.VerifyECDSA checks a signer: the certificate's EC key, copied into
        // a TElECKeyMaterial, verifies a DER signature over a SHA-256 digest through
        // TElECDSAPublicKeyCrypto; a changed digest or signature is refused.
        [Fact]
        public void SignatureOverADigestVerifiesWithTheCertificatesKey()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            // The certificate serves only to carry the public key into the library.
            using var made = new CertificateRequest("CN=Signer", key, HashAlgorithmName.SHA256)
                .CreateSelfSigned(DateTimeOffset.UtcNow.AddDays(-1), DateTimeOffset.UtcNow.AddDays(1));
            var cert = new SBX509.TElX509Certificate(null);
            cert.LoadFromBuffer(made.RawData);
            byte[] digest = SHA256.HashData(new byte[] { 1, 2, 3 });
            byte[] sig = key.SignHash(digest, DSASignatureFormat.Rfc3279DerSequence);

            // A fresh verifier is built for each call, so no state carries over between the three
            // checks.
            TSBPublicKeyVerificationResult Verify(byte[] d, byte[] s)
            {
                var ecdsa = new TElECDSAPublicKeyCrypto(SBConstants.__Global.SB_OID_ECDSA_SHA256, (TElCustomCryptoProviderManager)null);
                var km = new TElECKeyMaterial((TElCustomCryptoProviderManager)null);
                km.Assign(cert.KeyMaterial);
                // With InputIsHash set, d is taken as the SHA-256 digest itself and not hashed
                // again.
                ecdsa.InputIsHash = true;
                ecdsa.KeyMaterial = km;
                ecdsa.HashAlgorithm = SBConstants.__Global.SB_ALGORITHM_DGST_SHA256;
                return ecdsa.VerifyDetached(d, 0, d.Length, s, 0, s.Length);
            }

            Assert.Equal(TSBPublicKeyVerificationResult.pkvrSuccess, Verify(digest, sig));
            byte[] otherDigest = (byte[])digest.Clone();
            // Flipping the lowest bit of one byte is enough to make the signature invalid.
            otherDigest[0] ^= 1;
            Assert.Equal(TSBPublicKeyVerificationResult.pkvrInvalidSignature, Verify(otherDigest, sig));
            byte[] otherSig = (byte[])sig.Clone();
            otherSig[^1] ^= 1;
            Assert.Equal(TSBPublicKeyVerificationResult.pkvrInvalidSignature, Verify(digest, otherSig));
        }
    }
}
