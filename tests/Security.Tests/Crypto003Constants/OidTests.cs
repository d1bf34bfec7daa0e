using System;
using SBConstants;
using Xunit;
using Constants = SBConstants.__Global;
using StrUtils = SBStrUtils.__Global;

namespace Security.Tests.Crypto003Constants
{
    public class OidTests
    {
        [Fact]
        public void OidToStringAndBack()
        {
            // sha256WithRSAEncryption: 42 = 1*40+2, 840 = 0x86 0x48, 113549 = 0x86 0xF7 0x0D
            byte[] der = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0B };
            Assert.Equal(der, Constants.SB_OID_SHA256_RSAENCRYPTION);
            Assert.Equal("1.2.840.113549.1.1.11", StrUtils.OIDToStr(der));
            Assert.Equal(der, StrUtils.StrToOID("1.2.840.113549.1.1.11"));

            // Under arc 2 the second arc may exceed 39: 2*40+999 = 1079 = 0x08 0x37 in base 128.
            Assert.Equal(new byte[] { 0x88, 0x37, 0x01 }, StrUtils.StrToOID("2.999.1"));
            Assert.Equal("2.999.1", StrUtils.OIDToStr(new byte[] { 0x88, 0x37, 0x01 }));
        }

        [Fact]
        public void MalformedOidsAreRefused()
        {
            // content ending inside a subidentifier
            Assert.Equal("", StrUtils.OIDToStr(new byte[] { 0x2A, 0x86 }));
            // under arcs 0 and 1 the second arc is below 40; empty arcs and a single arc are no OID
            Assert.Throws<FormatException>(() => StrUtils.StrToOID("1.40.1"));
            Assert.Throws<FormatException>(() => StrUtils.StrToOID("1..2"));
            Assert.Throws<FormatException>(() => StrUtils.StrToOID("1"));
        }

        [Fact]
        public void SignatureOidMapsToKeyAlgorithmOrToCertificateAlgorithmAndItsDigest()
        {
            byte[] oid = Constants.SB_OID_SHA256_RSAENCRYPTION;
            // crypto-provider numbering: the RSA engine (the value TElBuiltInCryptoContext switches on)
            Assert.Equal(29697, Constants.GetAlgorithmByOID(oid, true));
            int sig = Constants.GetAlgorithmByOID(oid, false);
            Assert.Equal(Constants.GetSigAlgorithmByOID(oid), sig);
            Assert.Equal(Constants.SB_ALGORITHM_DGST_SHA256, Constants.GetHashAlgorithmBySigAlgorithm(sig));
            Assert.Equal("1.2.840.113549.1.1.11", StrUtils.OIDToStr(Constants.GetOIDBySigAlgorithm(sig)));
            // RSA-PSS names no digest of its own
            Assert.Equal(Constants.SB_ALGORITHM_UNKNOWN,
                Constants.GetHashAlgorithmBySigAlgorithm(Constants.GetSigAlgorithmByOID(Constants.SB_OID_RSAPSS)));
        }

        [Fact]
        public void DigestAndCipherOidsRoundTrip()
        {
            int sha256 = Constants.GetHashAlgorithmByOID(StrUtils.StrToOID("2.16.840.1.101.3.4.2.1"));
            Assert.True(Constants.IsHashAlgorithm(sha256));
            Assert.Equal("2.16.840.1.101.3.4.2.1", StrUtils.OIDToStr(Constants.GetOIDByHashAlgorithm(sha256)));

            // AES-256-CBC: the number TElBuiltInAESSymmetricCrypto takes for a 32-byte key
            int aes = Constants.GetAlgorithmByOID(StrUtils.StrToOID("2.16.840.1.101.3.4.1.42"));
            Assert.Equal(28679, aes);
            Assert.True(Constants.IsSymmetricKeyAlgorithm(aes));
            // a cipher OID is no digest; an unknown OID is unknown to every lookup
            Assert.Equal(Constants.SB_ALGORITHM_UNKNOWN, Constants.GetHashAlgorithmByOID(Constants.SB_OID_AES256_CBC));
            byte[] unknown = StrUtils.StrToOID("1.3.6.1.4.1.99999.1");
            Assert.Equal(Constants.SB_ALGORITHM_UNKNOWN, Constants.GetAlgorithmByOID(unknown, true));
            Assert.Equal(Constants.SB_ALGORITHM_UNKNOWN, Constants.GetAlgorithmByOID(unknown, false));
            Assert.Empty(Constants.GetOIDByHashAlgorithm(Constants.SB_ALGORITHM_UNKNOWN));

            // PKCS#12 PBE: pbeWithSHAAnd3-KeyTripleDES-CBC is the entry TElPKCS12Message reads as a 24-byte key
            Assert.Equal(29187, Constants.GetPBEAlgorithmByOID(StrUtils.StrToOID("1.2.840.113549.1.12.1.3")));
        }

        [Fact]
        public void BufferConstantsJoinAsBytes()
        {
            // the callers' form of a DER header: tag, length char, then the content
            byte[] iv = { 1, 2, 3 };
            byte[] joined = (byte[])((TBufferTypeConst)'\u0004' + (char)iv.Length + iv);
            Assert.Equal(new byte[] { 0x04, 0x03, 0x01, 0x02, 0x03 }, joined);
            // each character of a string is one byte
            Assert.Equal(new byte[] { 0x00, 0x80 }, (byte[])(TBufferTypeConst)"\0\u0080");
        }
    }
}
