/*
 * Loads certificates made by .NET and by BouncyCastle into the library's certificate type and
 * checks what it reads back: validity dates, serial, algorithms, extensions, RSA, EC, GOST and
 * Diffie-Hellman key material and the private key. Each certificate is generated inside its test,
 * so expected values come from the generating key rather than from stored files. Getters that
 * report a size are called twice, once to learn the size and once with a buffer of that size.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBX509;
using Xunit;

namespace Security.Tests.Crypto003Certs
{
    public class X509CertificateTests
    {
        /// <summary>
        /// Fixed UTC bounds, so ValidFrom and ValidTo can be compared exactly.
        /// </summary>
        private static readonly DateTimeOffset NotBefore = new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero);
        private static readonly DateTimeOffset NotAfter = new DateTimeOffset(2030, 1, 1, 0, 0, 0, TimeSpan.Zero);

        // From 2050 on the date is a GeneralizedTime.
        private static readonly DateTimeOffset Late = new DateTimeOffset(2051, 6, 7, 8, 9, 10, TimeSpan.Zero);

        // What LoadFromBuffer reads from a certificate .NET made (validity, version, serial,
        // names, algorithms, public key, signature) and what the OCSP client takes from one
        // (issuer name, serial, public key, the DER saved back); saved, it is the same DER. A
        // serial whose top bit is set keeps a leading zero and fails the signature once changed;
        // data that is no certificate is refused and leaves the object as it was.
        [Fact]
        public void ACertificateMadeByDotNetIsReadAndSavedAsItCame()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var name = new X500DistinguishedName("CN=Test Server, O=Security");
            // Built with an explicit issuer and signer so the three-byte serial can be chosen; it
            // runs to Late to cover the later date form.
            using var made = new CertificateRequest(name, key, HashAlgorithmName.SHA256)
                .Create(name, X509SignatureGenerator.CreateForECDsa(key), NotBefore, Late, new byte[] { 0x05, 0x01, 0x02 });
            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(made.RawData);

            Assert.Equal(NotBefore.UtcDateTime, cert.ValidFrom);
            Assert.Equal(Late.UtcDateTime, cert.ValidTo);
            Assert.Equal(3, cert.Version);
            Assert.Equal(new byte[] { 0x05, 0x01, 0x02 }, cert.SerialNumber);
            // SelfSigned and Validate both hold because the certificate is signed by its own key.
            Assert.True(cert.SelfSigned);
            Assert.True(cert.Validate());
            // The size in bits of the P-256 key.
            Assert.Equal(256, cert.GetPublicKeySize());
            Assert.Equal(SBConstants.__Global.SB_CERT_ALGORITHM_EC, cert.PublicKeyAlgorithm);
            Assert.Equal(SBConstants.__Global.SB_CERT_ALGORITHM_SHA256_ECDSA, cert.SignatureAlgorithm);
            // GetHashSHA1 hashes the whole DER, so it matches .NET's SHA-1 over RawData.
            Assert.Equal(SHA1.HashData(made.RawData), SBUtils.__Global.DigestToByteArray160(cert.GetHashSHA1()));
            byte[] buffer = null;
            int size = 0;
            // First pass with a null buffer fails and only sets size.
            Assert.False(cert.SaveToBuffer(ref buffer, ref size));
            buffer = new byte[size];
            Assert.True(cert.SaveToBuffer(ref buffer, ref size));
            Assert.Equal(made.RawData, buffer);

            Assert.Throws<SBUtils.EElCertificateError>(() => cert.LoadFromBuffer(new byte[] { 0x30, 0x03, 0x02, 0x01, 0x05 }));
            Assert.Equal(made.RawData, cert.CertificateBinary);

            // .NET writes only positive serials: 05 01 02 becomes 85 01 02, which DER reads as negative.
            byte[] raw = made.RawData;
            raw[raw.AsSpan().IndexOf(new byte[] { 0x02, 0x03, 0x05, 0x01, 0x02 }) + 2] = 0x85;
            cert.LoadFromBuffer(raw);
            // SerialNumber gains a 00 pad so the changed bytes read as positive, while
            // WriteSerialNumber writes the integer back as it stood in the DER.
            Assert.Equal(new byte[] { 0x00, 0x85, 0x01, 0x02 }, cert.SerialNumber);
            Assert.Equal(new byte[] { 0x02, 0x03, 0x85, 0x01, 0x02 }, cert.WriteSerialNumber());
            Assert.False(cert.Validate());
        }

        [Fact]
        public void TheCertificateGivesItsExtensions()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=Test CA", key, HashAlgorithmName.SHA256);
            // A critical CA constraint with path length 1, read back below through
            // BasicConstraints.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, true, 1, true));
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(new byte[] { 9, 8, 7 }, false));
            // An extension the library has no class for lands among the others.
            request.CertificateExtensions.Add(new X509Extension("1.2.3.4", new byte[] { 0x05, 0x00 }, false));
            using var made = request.CreateSelfSigned(NotBefore, NotAfter);

            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(made.RawData);

            var ext = cert.Extensions;
            // Included is compared with two combined flag values, while the extension without a
            // class counts only in OtherCount.
            Assert.Equal(256 | 2, ext.Included);
            Assert.True(ext.BasicConstraints.CA);
            Assert.Equal(1, ext.BasicConstraints.PathLenConstraint);
            Assert.True(ext.BasicConstraints.Critical);
            Assert.Equal(new byte[] { 9, 8, 7 }, ext.SubjectKeyIdentifier.KeyIdentifier);
            Assert.Equal(1, ext.OtherCount);
            Assert.Equal(new byte[] { 0x2A, 0x03, 0x04 }, ext[0].OID);

            // Loading a certificate without extensions empties the same object.
            using var plain = new CertificateRequest("CN=Plain", key, HashAlgorithmName.SHA256).CreateSelfSigned(NotBefore, NotAfter);
            cert.LoadFromBuffer(plain.RawData);
            // The extensions object is kept across loads and reset, so a reference taken earlier
            // sees the new, empty state.
            Assert.Same(ext, cert.Extensions);
            Assert.Equal(0, ext.Included);
            Assert.Equal(0, ext.OtherCount);
        }

        [Fact]
        public void RsaParamsAreAskedForInTwoPasses()
        {
            using var key = RSA.Create(1024);
            using var made = new CertificateRequest("CN=RSA", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(NotBefore, NotAfter);
            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(made.RawData);
            RSAParameters expected = key.ExportParameters(false);

            byte[] modulus = new byte[0], exponent = new byte[0];
            int modulusSize = 0, exponentSize = 0;
            // With empty arrays the call fails but sets the sizes: 128 bytes for a 1024-bit
            // modulus, 3 for the exponent 01 00 01.
            Assert.False(cert.GetRSAParams(ref modulus, ref modulusSize, ref exponent, ref exponentSize));
            Assert.Equal(128, modulusSize);
            Assert.Equal(3, exponentSize);
            modulus = new byte[modulusSize];
            exponent = new byte[exponentSize];
            Assert.True(cert.GetRSAParams(ref modulus, ref modulusSize, ref exponent, ref exponentSize));
            Assert.Equal(expected.Modulus, modulus);
            Assert.Equal(new byte[] { 1, 0, 1 }, exponent);

            // An RSA key has no DSS parameters.
            byte[] p = null, q = null, g = null, y = null;
            int ps = 0, qs = 0, gs = 0, ys = 0;
            // On an RSA certificate GetDSSParams fails and leaves all four sizes at zero.
            Assert.False(cert.GetDSSParams(ref p, ref ps, ref q, ref qs, ref g, ref gs, ref y, ref ys));
            Assert.Equal(0, ps + qs + gs + ys);
        }

        [Fact]
        public void KeyMaterialHoldsTheSubjectsPublicKey()
        {
            using var rsaKey = RSA.Create(1024);
            using var rsaMade = new CertificateRequest("CN=RSA", rsaKey, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(NotBefore, NotAfter);
            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(rsaMade.RawData);
            // KeyMaterial's type follows the certificate's public key algorithm; it holds only the
            // public part, so SecretKey is false.
            var rsa = Assert.IsType<SBPublicKeyCrypto.TElRSAKeyMaterial>(cert.KeyMaterial);
            Assert.Equal(rsaKey.ExportParameters(false).Modulus, rsa.PublicModulus);
            Assert.Equal(1024, rsa.Bits);
            Assert.False(rsa.SecretKey);
            Assert.IsType<SBAlgorithmIdentifier.TElRSAAlgorithmIdentifier>(cert.PublicKeyAlgorithmIdentifier);

            using var ecKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            using var ecMade = new CertificateRequest("CN=EC", ecKey, HashAlgorithmName.SHA256).CreateSelfSigned(NotBefore, NotAfter);
            // Loading another certificate into the same object replaces the key material, here
            // with the EC type.
            cert.LoadFromBuffer(ecMade.RawData);
            var ec = Assert.IsType<SBPublicKeyCrypto.TElECKeyMaterial>(cert.KeyMaterial);
            Assert.Equal(256, ec.Bits);
            Assert.IsType<SBAlgorithmIdentifier.TElECAlgorithmIdentifier>(cert.PublicKeyAlgorithmIdentifier);
        }

        [Fact]
        public void ThePrivateKeyIsLoadedSavedAndClonedWithTheCertificate()
        {
            using var key = RSA.Create(1024);
            using var made = new CertificateRequest("CN=RSA", key, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1).CreateSelfSigned(NotBefore, NotAfter);
            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(made.RawData);
            Assert.False(cert.PrivateKeyExists);

            byte[] pkcs1 = key.ExportRSAPrivateKey();
            // LoadKeyFromBuffer takes the PKCS#1 DER of the matching private key, and
            // SaveKeyToBuffer gives the same bytes back.
            cert.LoadKeyFromBuffer(pkcs1);
            Assert.True(cert.PrivateKeyExists);
            Assert.True(cert.SaveKeyToBuffer(out byte[] saved));
            Assert.Equal(pkcs1, saved);

            var withKey = new TElX509Certificate(null);
            // The second argument of Clone decides whether the private key is copied along with
            // the certificate.
            cert.Clone(withKey, true);
            Assert.True(withKey.PrivateKeyExists);
            var withoutKey = new TElX509Certificate(null);
            cert.Clone(withoutKey, false);
            Assert.False(withoutKey.PrivateKeyExists);

            // Bytes that are no RSA private key make LoadKeyFromBuffer throw an X.509 error.
            Assert.Throws<SBX509.EElX509Error>(() => cert.LoadKeyFromBuffer(new byte[] { 0x30, 0x03, 0x02, 0x01, 0x00 }));
        }

        [Fact]
        public void AGost2001CertificateGivesItsParameterSetsAndKey()
        {
            // BouncyCastle makes a GOST R 34.10-2001 key pair on the CryptoPro A parameter set
            // with the CryptoPro GOST R 34.11-94 digest parameters, then signs a self-signed
            // certificate with it.
            var oid = Org.BouncyCastle.Asn1.CryptoPro.CryptoProObjectIdentifiers.GostR3410x2001CryptoProA;
            var domain = new Org.BouncyCastle.Crypto.Parameters.ECGost3410Parameters(
                new Org.BouncyCastle.Crypto.Parameters.ECNamedDomainParameters(oid, Org.BouncyCastle.Asn1.CryptoPro.ECGost3410NamedCurves.GetByOid(oid)),
                oid, Org.BouncyCastle.Asn1.CryptoPro.CryptoProObjectIdentifiers.GostR3411x94CryptoProParamSet, null);
            var generator = new Org.BouncyCastle.Crypto.Generators.ECKeyPairGenerator("ECGOST3410");
            generator.Init(new Org.BouncyCastle.Crypto.Parameters.ECKeyGenerationParameters(domain, new Org.BouncyCastle.Security.SecureRandom()));
            var pair = generator.GenerateKeyPair();
            var certGen = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            var name = new Org.BouncyCastle.Asn1.X509.X509Name("CN=GOST");
            certGen.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.One);
            certGen.SetIssuerDN(name);
            certGen.SetSubjectDN(name);
            certGen.SetNotBefore(NotBefore.UtcDateTime);
            certGen.SetNotAfter(NotAfter.UtcDateTime);
            certGen.SetPublicKey(pair.Public);
            var made = certGen.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("GOST3411WITHECGOST3410", pair.Private));

            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(made.GetEncoded());
            var gost = Assert.IsType<SBPublicKeyCrypto.TElGOST2001KeyMaterial>(cert.KeyMaterial);
            // ParamSet and DigestParamSet come back as OID content bytes, without tag and length.
            Assert.Equal(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x23, 0x01 }, gost.ParamSet);
            Assert.Equal(new byte[] { 0x2A, 0x85, 0x03, 0x02, 0x02, 0x1E, 0x01 }, gost.DigestParamSet);
            byte[] key = null;
            int size = 0;
            // First call with a null buffer only sets size; the second writes the key.
            gost.SavePublic(ref key, 0, ref size);
            key = new byte[size];
            gost.SavePublic(ref key, 0, ref size);
            // Normalize gives affine coordinates, whose X and Y are each encoded as 32 big-endian
            // bytes.
            var q = ((Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters)pair.Public).Q.Normalize();
            byte[] expected = new byte[64];
            byte[] x = q.AffineXCoord.GetEncoded(), y = q.AffineYCoord.GetEncoded();
            // The expected key is X then Y, each reversed to little-endian: x[31] lands first and
            // y[0] last.
            for (int i = 0; i < 32; i++)
            {
                expected[i] = x[31 - i];
                expected[32 + i] = y[31 - i];
            }
            Assert.Equal(expected, key[..size]);
        }

        [Fact]
        public void AnX942DiffieHellmanCertificateGivesItsKey()
        {
            // A standard 2048-bit group from BouncyCastle's DH groups.
            var group = Org.BouncyCastle.Crypto.Agreement.DHStandardGroups.rfc7919_ffdhe2048;
            var generator = new Org.BouncyCastle.Crypto.Generators.DHKeyPairGenerator();
            generator.Init(new Org.BouncyCastle.Crypto.Parameters.DHKeyGenerationParameters(new Org.BouncyCastle.Security.SecureRandom(), group));
            var generated = (Org.BouncyCastle.Crypto.Parameters.DHPublicKeyParameters)generator.GenerateKeyPair().Public;
            // Written as an X9.42 key (dhpublicnumber), whose domain parameters carry Q.
            var dh = new Org.BouncyCastle.Crypto.Parameters.DHPublicKeyParameters(generated.Y, group,
                Org.BouncyCastle.Asn1.X9.X9ObjectIdentifiers.DHPublicNumber);
            // The CA key is RSA because a Diffie-Hellman key cannot sign the certificate.
            using var caKey = RSA.Create(1024);
            var signer = Org.BouncyCastle.Security.DotNetUtilities.GetRsaKeyPair(caKey.ExportParameters(true));
            var certGen = new Org.BouncyCastle.X509.X509V3CertificateGenerator();
            certGen.SetSerialNumber(Org.BouncyCastle.Math.BigInteger.One);
            certGen.SetIssuerDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=CA"));
            certGen.SetSubjectDN(new Org.BouncyCastle.Asn1.X509.X509Name("CN=DH"));
            certGen.SetNotBefore(NotBefore.UtcDateTime);
            certGen.SetNotAfter(NotAfter.UtcDateTime);
            certGen.SetPublicKey(dh);
            var made = certGen.Generate(new Org.BouncyCastle.Crypto.Operators.Asn1SignatureFactory("SHA256WITHRSA", signer.Private));

            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(made.GetEncoded());
            var km = Assert.IsType<SBPublicKeyCrypto.TElDHKeyMaterial>(cert.KeyMaterial);
            byte[] key = null;
            int size = 0;
            km.SavePublic(ref key, 0, ref size);
            key = new byte[size];
            km.SavePublic(ref key, 0, ref size);
            // SavePublic's output is read as a DER sequence whose first three integers are P, G
            // and Y.
            var values = new System.Formats.Asn1.AsnReader(key[..size], System.Formats.Asn1.AsnEncodingRules.DER).ReadSequence();
            // SkipWhile drops the 00 pad DER puts before an integer whose top bit is set, so the
            // bytes compare with BouncyCastle's unsigned form.
            Assert.Equal(group.P.ToByteArrayUnsigned(), values.ReadIntegerBytes().ToArray().SkipWhile(b => b == 0).ToArray());
            Assert.Equal(group.G.ToByteArrayUnsigned(), values.ReadIntegerBytes().ToArray().SkipWhile(b => b == 0).ToArray());
            Assert.Equal(dh.Y.ToByteArrayUnsigned(), values.ReadIntegerBytes().ToArray().SkipWhile(b => b == 0).ToArray());
        }
    }
}
