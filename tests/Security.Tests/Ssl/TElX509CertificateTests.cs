using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBX509;
using Xunit;

namespace Security.Tests.Ssl
{
    public class TElX509CertificateTests
    {
        private static readonly DateTimeOffset NotBefore = new DateTimeOffset(2024, 1, 2, 3, 4, 5, TimeSpan.Zero);
        private static readonly DateTimeOffset NotAfter = new DateTimeOffset(2051, 6, 7, 8, 9, 10, TimeSpan.Zero);

        private static X509Certificate2 Make(string subject, ECDsa key, X500DistinguishedName issuer, ECDsa issuerKey, byte[] serial)
        {
            var request = new CertificateRequest(subject, key, HashAlgorithmName.SHA256);
            return request.Create(issuer, X509SignatureGenerator.CreateForECDsa(issuerKey), NotBefore, NotAfter, serial);
        }

        [Fact]
        public void LoadsACertificateMadeByDotNet()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var name = new X500DistinguishedName("CN=Test Server, O=Security");
            using var made = Make(name.Name, key, name, key, new byte[] { 0x05, 0x01, 0x02 });

            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(made.RawData);

            Assert.Equal(NotBefore.UtcDateTime, cert.ValidFrom);
            Assert.Equal(NotAfter.UtcDateTime, cert.ValidTo);
            Assert.Equal(3, cert.Version);
            Assert.False(cert.NegativeSerial);
            Assert.Equal(new byte[] { 0x05, 0x01, 0x02 }, cert.SerialNumber);
            Assert.Equal(new byte[] { 0x02, 0x03, 0x05, 0x01, 0x02 }, cert.WriteSerialNumber());
            Assert.True(cert.SelfSigned);
            Assert.True(cert.Validate());
            Assert.Equal(256, cert.GetPublicKeySize());
            Assert.Equal(SBConstants.__Global.SB_CERT_ALGORITHM_EC, cert.PublicKeyAlgorithm);
            Assert.Equal(SBConstants.__Global.SB_CERT_ALGORITHM_SHA256_ECDSA, cert.SignatureAlgorithm);
            // An uncompressed P-256 point: 04, X, Y.
            cert.GetPublicKeyBlob(out byte[] blob);
            Assert.Equal(key.ExportSubjectPublicKeyInfo().AsSpan(^65).ToArray(), blob);
            Assert.Equal(SHA1.HashData(made.RawData), SBUtils.__Global.DigestToByteArray160(cert.GetHashSHA1()));
            Assert.Equal(MD5.HashData(made.RawData), SBUtils.__Global.DigestToByteArray128(cert.GetHashMD5()));

            byte[] buffer = null;
            int size = 0;
            Assert.False(cert.SaveToBuffer(ref buffer, ref size));
            buffer = new byte[size];
            Assert.True(cert.SaveToBuffer(ref buffer, ref size));
            Assert.Equal(made.RawData, buffer);
        }

        [Fact]
        public void ASerialWithItsTopBitSetIsKeptWithALeadingZero()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var name = new X500DistinguishedName("CN=Negative");
            using var made = Make(name.Name, key, name, key, new byte[] { 0x05, 0x01, 0x02 });
            // .NET writes only positive serials: turn 05 01 02 into 85 01 02 (DER reads it as
            // negative). The signature no longer matches, the structure is unchanged.
            byte[] raw = made.RawData;
            int at = raw.AsSpan().IndexOf(new byte[] { 0x02, 0x03, 0x05, 0x01, 0x02 });
            raw[at + 2] = 0x85;

            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(raw);

            Assert.True(cert.NegativeSerial);
            Assert.Equal(new byte[] { 0x00, 0x85, 0x01, 0x02 }, cert.SerialNumber);
            Assert.Equal(new byte[] { 0x02, 0x03, 0x85, 0x01, 0x02 }, cert.WriteSerialNumber());
            Assert.False(cert.Validate());
        }

        [Fact]
        public void SignatureChecksAgainstTheRightIssuerOnly()
        {
            using var caKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            using var otherKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            using var leafKey = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var caName = new X500DistinguishedName("CN=Test CA");
            using var caMade = Make(caName.Name, caKey, caName, caKey, new byte[] { 1 });
            using var otherMade = Make(caName.Name, otherKey, caName, otherKey, new byte[] { 2 });
            using var leafMade = Make("CN=Leaf", leafKey, caName, caKey, new byte[] { 3 });

            var ca = new TElX509Certificate(null);
            ca.LoadFromBuffer(caMade.RawData);
            var other = new TElX509Certificate(null);
            other.LoadFromBuffer(otherMade.RawData);
            var leaf = new TElX509Certificate(null);
            leaf.LoadFromBuffer(leafMade.RawData);

            Assert.False(leaf.SelfSigned);
            Assert.False(leaf.Validate());
            Assert.True(leaf.ValidateWithCA(ca));
            Assert.False(leaf.ValidateWithCA(other));
        }

        [Fact]
        public void DataThatIsNoCertificateIsRefusedAndLeavesTheObjectAsItWas()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var name = new X500DistinguishedName("CN=Kept");
            using var made = Make(name.Name, key, name, key, new byte[] { 7 });
            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(made.RawData);

            Assert.Throws<SBUtils.EElCertificateError>(() => cert.LoadFromBuffer(new byte[] { 0x30, 0x03, 0x02, 0x01, 0x05 }));
            Assert.Equal(made.RawData, cert.CertificateBinary);
        }
    }
}
