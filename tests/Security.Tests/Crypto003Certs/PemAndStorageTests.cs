using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBX509;
using Xunit;

namespace Security.Tests.Crypto003Certs
{
    public class PemAndStorageTests
    {
        private static byte[] MakeCertificate()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            using var made = new CertificateRequest("CN=PEM", key, HashAlgorithmName.SHA256)
                .CreateSelfSigned(new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero), new DateTimeOffset(2030, 1, 1, 0, 0, 0, TimeSpan.Zero));
            return made.RawData;
        }

        [Fact]
        public void ACertificateGoesThroughPemAndBack()
        {
            byte[] der = MakeCertificate();
            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(der);

            byte[] pem = null;
            int size = 0;
            Assert.False(cert.SaveToBufferPEM(ref pem, ref size, ""));
            pem = new byte[size];
            Assert.True(cert.SaveToBufferPEM(ref pem, ref size, ""));
            string text = System.Text.Encoding.ASCII.GetString(pem, 0, size);
            Assert.StartsWith("-----BEGIN CERTIFICATE-----\r\n", text);
            Assert.EndsWith("-----END CERTIFICATE-----\r\n", text);
            // The body is the DER in Base64, as any PEM reader takes it.
            Assert.Equal(der, X509Certificate2.CreateFromPem(text).RawData);

            var back = new TElX509Certificate(null);
            Assert.Equal(SBPEM.__Global.PEM_DECODE_RESULT_OK, back.LoadFromBufferPEM(pem, 0, size, ""));
            Assert.Equal(der, back.CertificateBinary);
        }

        [Fact]
        public void AddingACertificateToAStorageIsRefusedByTheLicenceCheck()
        {
            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(MakeCertificate());
            var storage = new SBCustomCertStorage.TElMemoryCertStorage();

            Assert.Throws<SBUtils.EElLicenseError>(() => storage.Add(cert, false));
            Assert.Equal(0, storage.Count);
        }
    }
}
