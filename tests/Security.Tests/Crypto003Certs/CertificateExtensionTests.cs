/*
 * Checks that certificate data written by .NET's certificate and ASN.1 APIs is read correctly by
 * the TEl ASN.1 tree and extension classes, and that those classes write and re-save DER that .NET
 * reads back. MakeCertificate produces the DER that the tree tests parse through Load, which fails
 * the test whenever parsing fails. The extension test walks the TBS certificate by field position
 * and hands each extension's OID, criticality and value to the matching extension object. The
 * policy tests use AsnWriter and AsnReader instead of a certificate, and the last test covers
 * byte-exact re-saving, indefinite lengths and truncated input.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using SBASN1Tree;
using SBRDN;
using SBX509Ext;
using Xunit;

namespace Security.Tests.Crypto003Certs
{
    public class CertificateExtensionTests
    {
        /// <summary>
        /// Returns only the DER bytes; the key and the certificate object are disposed when the
        /// method returns.
        /// </summary>
        private static byte[] MakeCertificate()
        {
            using var key = ECDsa.Create(ECCurve.NamedCurves.nistP256);
            var request = new CertificateRequest("CN=Test CA, O=Security, C=DE", key, HashAlgorithmName.SHA256);
            // CA true with a path length of 2, marked critical; these three values are what the
            // basic constraints asserts expect.
            request.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, true, 2, true));
            // DecipherOnly is bit 8 of the KeyUsage bit string, so the encoded value needs a
            // second byte, and the reader must decode it alongside the first-byte flags.
            request.CertificateExtensions.Add(new X509KeyUsageExtension(
                X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.DecipherOnly, true));
            // One DNS name, one IP address and one email address, so the alternative name content
            // must hold exactly three entries.
            var san = new SubjectAlternativeNameBuilder();
            san.AddDnsName("voip.example.org");
            san.AddIpAddress(IPAddress.Parse("192.0.2.7"));
            san.AddEmailAddress("ops@example.org");
            request.CertificateExtensions.Add(san.Build());
            // Non-critical, so its encoded Extension has two fields rather than three.
            request.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(new byte[] { 1, 2, 3, 4 }, false));
            using var cert = request.CreateSelfSigned(new DateTimeOffset(2024, 1, 1, 0, 0, 0, TimeSpan.Zero),
                new DateTimeOffset(2030, 1, 1, 0, 0, 0, TimeSpan.Zero));
            return cert.RawData;
        }

        private static TElASN1ConstrainedTag Load(byte[] der)
        {
            var tag = new TElASN1ConstrainedTag();
            Assert.True(tag.LoadFromBuffer(der));
            return tag;
        }

        [Fact]
        public void ReadsTheSubjectAndExtensionsOfADotNetCertificate()
        {
            var root = Load(MakeCertificate());
            // The root is a container whose field 0 is the Certificate SEQUENCE, and that
            // SEQUENCE's field 0 is the TBSCertificate.
            var tbs = (TElASN1ConstrainedTag)((TElASN1ConstrainedTag)root.GetField(0)).GetField(0);
            // version [0], serial, signature, issuer, validity, subject, spki, extensions [3]
            var subject = new TElRelativeDistinguishedName();
            // Index 5 counts the explicit version [0] as field 0, which a certificate with
            // extensions carries.
            Assert.True(subject.LoadFromTag((TElASN1ConstrainedTag)tbs.GetField(5)));
            Assert.Equal("Test CA", System.Text.Encoding.UTF8.GetString(subject.GetFirstValueByOID(SBConstants.__Global.SB_CERT_OID_COMMON_NAME)));
            Assert.Equal("DE", System.Text.Encoding.UTF8.GetString(subject.GetFirstValueByOID(SBConstants.__Global.SB_CERT_OID_COUNTRY)));

            var extensionsTag = (TElASN1ConstrainedTag)tbs.GetField(7);
            // 0xA3 is the context-specific constructed tag [3]; its one field is the SEQUENCE of
            // extensions.
            Assert.Equal(0xA3, extensionsTag.TagId);
            var list = (TElASN1ConstrainedTag)extensionsTag.GetField(0);
            var basic = new TElBasicConstraintsExtension();
            var usage = new TElKeyUsageExtension();
            var altName = new TElAlternativeNameExtension(false);
            var ski = new TElSubjectKeyIdentifierExtension();
            for (int i = 0; i < list.Count; i++)
            {
                var ext = (TElASN1ConstrainedTag)list.GetField(i);
                byte[] oid = ((TElASN1SimpleTag)ext.GetField(0)).Content;
                // DER omits the critical BOOLEAN when it is false, so three fields means critical
                // and two means not: basic constraints has three, the key identifier two.
                bool critical = ext.Count == 3;
                // The last field is extnValue, an OCTET STRING whose content is the extension's
                // own DER, which the Value setter parses.
                byte[] value = ((TElASN1SimpleTag)ext.GetField(ext.Count - 1)).Content;
                // Any extension whose OID matches none of the four objects leaves target null and
                // fails the next assert.
                TElCustomExtension target =
                    SBUtils.__Global.CompareContent(oid, basic.OID) ? basic :
                    SBUtils.__Global.CompareContent(oid, usage.OID) ? usage :
                    SBUtils.__Global.CompareContent(oid, altName.OID) ? altName :
                    SBUtils.__Global.CompareContent(oid, ski.OID) ? ski : (TElCustomExtension)null;
                Assert.NotNull(target);
                target.Critical = critical;
                target.Value = value;
            }

            Assert.True(basic.CA);
            Assert.Equal(2, basic.PathLenConstraint);
            Assert.True(basic.Critical);
            Assert.True(usage.DigitalSignature && usage.KeyCertSign && usage.DecipherOnly);
            Assert.False(usage.KeyEncipherment || usage.CRLSign || usage.NonRepudiation);
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, ski.KeyIdentifier);
            Assert.Equal(3, altName.Content.Count);
            Assert.Equal("voip.example.org", altName.Content[altName.Content.FindNameByType(TSBGeneralName.gnDNSName)].DNSName);
            Assert.Equal("192.0.2.7", altName.Content[altName.Content.FindNameByType(TSBGeneralName.gnIPAddress)].IpAddress);
            Assert.Equal("ops@example.org", altName.Content[altName.Content.FindNameByType(TSBGeneralName.gnRFC822Name)].RFC822Name);
        }

        // Certificate policies: a policy without qualifiers is kept, and a CPS qualifier's entry
        // carries its policy's OID, not the qualifier's.
        [Fact]
        public void EachPolicyIsReadWithItsOwnOid()
        {
            // A SEQUENCE of two PolicyInformation entries: the first has only its OID, the second
            // adds one CPS qualifier carrying a URI.
            var writer = new System.Formats.Asn1.AsnWriter(System.Formats.Asn1.AsnEncodingRules.DER);
            using (writer.PushSequence())
            {
                using (writer.PushSequence())
                    writer.WriteObjectIdentifier("2.23.140.1.2.1");
                using (writer.PushSequence())
                {
                    writer.WriteObjectIdentifier("1.2.3.4");
                    using (writer.PushSequence())
                    using (writer.PushSequence())
                    {
                        writer.WriteObjectIdentifier("1.3.6.1.5.5.7.2.1");
                        writer.WriteCharacterString(System.Formats.Asn1.UniversalTagNumber.IA5String, "http://cps.example.org");
                    }
                }
            }
            var policies = new TElCertificatePoliciesExtension();
            policies.Value = writer.Encode();

            Assert.Equal(2, policies.Count);
            // PolicyIdentifier holds the OID's content bytes without tag and length; index 1 must
            // be the policy's OID, not the qualifier's.
            Assert.Equal(new byte[] { 0x67, 0x81, 0x0C, 0x01, 0x02, 0x01 }, policies[0].PolicyIdentifier);
            Assert.Equal(new byte[] { 0x2A, 0x03, 0x04 }, policies[1].PolicyIdentifier);
            Assert.Equal("http://cps.example.org", policies[1].CPSURI);
        }

        // A policy without a CPS URI gets no empty qualifier: alone it is just its OID, and with
        // a user notice that notice is its first qualifier.
        [Fact]
        public void APolicyWithoutCpsUriIsWrittenWithoutAnEmptyQualifier()
        {
            var writer = new TElExtensionWriter(null);
            var policy = new TElSinglePolicyInformation { PolicyIdentifier = new byte[] { 0x2A, 0x03, 0x04 } };
            // The expected output is a 7-byte SEQUENCE whose only element is the 5-byte OID TLV,
            // with no qualifier sequence after it.
            Assert.Equal(new byte[] { 0x30, 0x05, 0x06, 0x03, 0x2A, 0x03, 0x04 }, writer.WritePolicyInformation(policy));

            policy.UserNotice.Organization = "Security";
            policy.UserNotice.NoticeNumbers = new[] { 1 };
            policy.UserNotice.ExplicitText = "Test policy";
            // After the policy OID comes the qualifiers SEQUENCE; its first PolicyQualifierInfo
            // must have the user notice ID, which proves no empty CPS qualifier was written ahead
            // of it.
            var read = new System.Formats.Asn1.AsnReader(writer.WritePolicyInformation(policy), System.Formats.Asn1.AsnEncodingRules.DER).ReadSequence();
            Assert.Equal("1.2.3.4", read.ReadObjectIdentifier());
            Assert.Equal("1.3.6.1.5.5.7.2.2", read.ReadSequence().ReadSequence().ReadObjectIdentifier());
        }

        [Fact]
        public void AValueOfTheWrongShapeIsRefused()
        {
            // An OCTET STRING where BasicConstraints wants a SEQUENCE.
            Assert.ThrowsAny<SBUtils.EElCertificateError>(() => new TElBasicConstraintsExtension().Value = new byte[] { 0x04, 0x01, 0x00 });
        }

        [Fact]
        public void TreeSavesWhatItLoadedAndReadsIndefiniteLengths()
        {
            byte[] der = MakeCertificate();
            // The loaded tag is a container: its one field is the certificate.
            var cert = Load(der).GetField(0);
            byte[] saved = null;
            int size = 0;
            // The first call passes no buffer and only reports the needed size; its return value
            // is not checked.
            cert.SaveToBuffer(ref saved, ref size);
            saved = new byte[size];
            // The second call fills a buffer of exactly that size.
            Assert.True(cert.SaveToBuffer(ref saved, ref size));
            // Re-saving the parsed certificate must reproduce the input byte for byte.
            Assert.Equal(der, saved);

            // SEQUENCE (indefinite) { INTEGER 5, SEQUENCE (indefinite) { NULL } } end-of-contents
            var tag = Load(new byte[] { 0x30, 0x80, 0x02, 0x01, 0x05, 0x30, 0x80, 0x05, 0x00, 0x00, 0x00, 0x00, 0x00 });
            var seq = (TElASN1ConstrainedTag)tag.GetField(0);
            // The end-of-contents markers are not counted as fields, so the outer sequence holds
            // just the INTEGER and the inner sequence.
            Assert.True(seq.UndefSize);
            Assert.Equal(2, seq.Count);
            Assert.Equal(new byte[] { 5 }, ((TElASN1SimpleTag)seq.GetField(0)).Content);
            // Tag 5 checked as not constructed: the inner sequence's NULL.
            Assert.True(((TElASN1ConstrainedTag)seq.GetField(1)).GetField(0).CheckType(5, false));

            // A length running past the end of the input.
            Assert.False(new TElASN1ConstrainedTag().LoadFromBuffer(new byte[] { 0x30, 0x05, 0x02, 0x01, 0x05 }));
        }
    }
}
