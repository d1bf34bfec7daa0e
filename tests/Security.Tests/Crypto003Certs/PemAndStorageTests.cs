/*
 * Exercises PEM encoding and decoding of certificates and encrypted keys, the memory certificate
 * storage and serial lookup in a revocation list. Inputs come from .NET and BouncyCastle, so the
 * library's output is checked against other implementations. Writers and the decoder follow a
 * two-pass pattern: a first call reports the needed size and a second fills a buffer of that size.
 */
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
            // The first pass with a null buffer fails and only sets size.
            Assert.False(cert.SaveToBufferPEM(ref pem, ref size, ""));
            pem = new byte[size];
            Assert.True(cert.SaveToBufferPEM(ref pem, ref size, ""));
            string text = System.Text.Encoding.ASCII.GetString(pem, 0, size);
            // The library writes CR LF line ends, checked at both ends of the text.
            Assert.StartsWith("-----BEGIN CERTIFICATE-----\r\n", text);
            Assert.EndsWith("-----END CERTIFICATE-----\r\n", text);
            // The body is the DER in Base64, as any PEM reader takes it.
            Assert.Equal(der, X509Certificate2.CreateFromPem(text).RawData);

            var back = new TElX509Certificate(null);
            // LoadFromBufferPEM returns a result code rather than throwing, and the loaded DER
            // must match the original byte for byte.
            Assert.Equal(SBPEM.__Global.PEM_DECODE_RESULT_OK, back.LoadFromBufferPEM(pem, 0, size, ""));
            Assert.Equal(der, back.CertificateBinary);

            // PEM written by .NET, with bare line feeds, reads as well.
            byte[] dotNetPem = System.Text.Encoding.ASCII.GetBytes(PemEncoding.WriteString("CERTIFICATE", der));
            var fromDotNet = new TElX509Certificate(null);
            Assert.Equal(SBPEM.__Global.PEM_DECODE_RESULT_OK, fromDotNet.LoadFromBufferPEM(dotNetPem, 0, dotNetPem.Length, ""));
            Assert.Equal(der, fromDotNet.CertificateBinary);
        }

        [Fact]
        public void AddingACertificateToAStorageIsRefusedByTheLicenceCheck()
        {
            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(MakeCertificate());
            var storage = new SBCustomCertStorage.TElMemoryCertStorage();

            // Add throws before storing anything, so the storage stays empty.
            Assert.Throws<SBUtils.EElLicenseError>(() => storage.Add(cert, false));
            Assert.Equal(0, storage.Count);
        }

        [Fact]
        public void ARevocationListFindsACertificateByItsSerialAlsoWhenTheSerialReadsNegative()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var name = new X500DistinguishedName("CN=Revoked");
            using var made = new CertificateRequest(name, key, HashAlgorithmName.SHA256)
                .Create(name, X509SignatureGenerator.CreateForECDsa(key), new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero),
                    new DateTimeOffset(2030, 1, 1, 0, 0, 0, TimeSpan.Zero), new byte[] { 0x05, 0x01 });
            // .NET writes only positive serials: 05 01 becomes 85 01, which DER reads as negative.
            byte[] raw = made.RawData;
            // Finds the serial's DER integer holding 05 01 and sets the top bit of its first
            // content byte; the load still succeeds although the signed bytes have changed.
            int at = raw.AsSpan().IndexOf(new byte[] { 0x02, 0x02, 0x05, 0x01 });
            raw[at + 2] = 0x85;
            var cert = new TElX509Certificate(null);
            cert.LoadFromBuffer(raw);
            Assert.True(cert.NegativeSerial);

            var crl = new SBCRL.TElCertificateRevocationList();
            // The revoked entry holds the serial as the raw bytes 85 01, with no 00 pad in front.
            Assert.Equal(0, crl.Add(new byte[] { 0x85, 0x01 }));
            Assert.True(crl.IsPresent(cert));
            cert.LoadFromBuffer(made.RawData);
            Assert.False(crl.IsPresent(cert));
        }

        [Theory]
        [InlineData("DES-EDE3-CBC")]
        [InlineData("AES-256-CBC")]
        public void AnEncryptedOpenSslPemKeyIsDecodedWithItsPassword(string cipher)
        {
            using var key = RSA.Create(1024);
            byte[] pkcs1 = key.ExportRSAPrivateKey();
            // BouncyCastle writes the key as a traditional OpenSSL PEM encrypted with the given
            // cipher and password, the form Decode has to read.
            var pair = Org.BouncyCastle.Security.DotNetUtilities.GetRsaKeyPair(key.ExportParameters(true));
            var writer = new System.IO.StringWriter();
            var pemWriter = new Org.BouncyCastle.OpenSsl.PemWriter(writer);
            pemWriter.WriteObject(new Org.BouncyCastle.OpenSsl.MiscPemGenerator(pair.Private, cipher, "secret".ToCharArray(),
                new Org.BouncyCastle.Security.SecureRandom()));
            pemWriter.Writer.Flush();
            byte[] pem = System.Text.Encoding.ASCII.GetBytes(writer.ToString());

            byte[] der = null;
            int size = 0;
            string header = "";
            // With a null output buffer Decode reports NOT_ENOUGH_SPACE and sets size; the second
            // call decrypts into the sized buffer and gives the label of the BEGIN line as header.
            Assert.Equal(SBPEM.__Global.PEM_DECODE_RESULT_NOT_ENOUGH_SPACE, SBPEM.__Global.Decode(pem, ref der, "secret", ref size, ref header));
            der = new byte[size];
            Assert.Equal(SBPEM.__Global.PEM_DECODE_RESULT_OK, SBPEM.__Global.Decode(pem, ref der, "secret", ref size, ref header));
            Assert.Equal("RSA PRIVATE KEY", header);
            Assert.Equal(pkcs1, der[..size]);
        }
    }
}
