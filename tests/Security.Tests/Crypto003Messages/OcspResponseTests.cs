using System;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.Oiw;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Ocsp;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using SBOCSPClient;
using Xunit;

namespace Security.Tests.Crypto003Messages
{
	public class OcspResponseTests
	{
		private const string CAName = "CN=Test CA,O=Security";
		private static readonly DateTime ThisUpdate = new DateTime(2025, 3, 1, 12, 0, 0, DateTimeKind.Utc);
		private static readonly DateTime RevokedAt = new DateTime(2025, 2, 1, 8, 30, 0, DateTimeKind.Utc);

		private static X509Certificate MakeCertificate(string Subject, long Serial, AsymmetricKeyParameter PublicKey, AsymmetricKeyParameter SigningKey)
		{
			var generator = new X509V3CertificateGenerator();
			generator.SetSerialNumber(BigInteger.ValueOf(Serial));
			generator.SetIssuerDN(new X509Name(CAName));
			generator.SetSubjectDN(new X509Name(Subject));
			generator.SetNotBefore(new DateTime(2024, 1, 1, 0, 0, 0, DateTimeKind.Utc));
			generator.SetNotAfter(new DateTime(2030, 1, 1, 0, 0, 0, DateTimeKind.Utc));
			generator.SetPublicKey(PublicKey);
			return generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", SigningKey));
		}

		private static SBX509.TElX509Certificate Load(X509Certificate Certificate)
		{
			var result = new SBX509.TElX509Certificate((SBUtils.TSBComponentBase)null);
			result.LoadFromBuffer(Certificate.GetEncoded());
			return result;
		}

		/// <summary>
		/// A CA-signed reply, built with BouncyCastle and sent without certificates, that answers "good"
		/// for serial 0x77 and "revoked" (key compromise) for the leaf, serial 0x1234. Response holds it.
		/// </summary>
		private static void Make(out TElOCSPResponse Response, out SBX509.TElX509Certificate CA, out SBX509.TElX509Certificate Leaf, out SBX509.TElX509Certificate OtherCA)
		{
			var keys = new RsaKeyPairGenerator();
			keys.Init(new KeyGenerationParameters(new SecureRandom(), 1024));
			AsymmetricCipherKeyPair caKeys = keys.GenerateKeyPair(), otherKeys = keys.GenerateKeyPair();
			var ca = MakeCertificate(CAName, 1, caKeys.Public, caKeys.Private);
			var leaf = MakeCertificate("CN=Leaf", 0x1234, keys.GenerateKeyPair().Public, caKeys.Private);
			var sha1 = new AlgorithmIdentifier(OiwObjectIdentifiers.IdSha1, DerNull.Instance);
			var generator = new BasicOcspRespGenerator(new RespID(ca.SubjectDN));
			generator.AddResponse(new CertificateID(sha1, ca, BigInteger.ValueOf(0x77)), CertificateStatus.Good, ThisUpdate, null, null);
			generator.AddResponse(new CertificateID(sha1, ca, leaf.SerialNumber), new RevokedStatus(RevokedAt, CrlReason.KeyCompromise), ThisUpdate, ThisUpdate.AddDays(7), null);
			var basic = generator.Generate(new Asn1SignatureFactory("SHA256WITHRSA", caKeys.Private), null, ThisUpdate);
			byte[] reply = new OCSPRespGenerator().Generate(OcspRespStatus.Successful, basic).GetEncoded();

			Response = new TElOCSPResponse();
			Response.Load(reply, 0, reply.Length);
			CA = Load(ca);
			Leaf = Load(leaf);
			// Same name and serial as the CA, but another key: the issuer key hash and the signature differ.
			OtherCA = Load(MakeCertificate(CAName, 1, otherKeys.Public, otherKeys.Private));
		}

		[Fact]
		public void FindsTheSingleResponseOfACertificateAndReadsItsStatusAndDates()
		{
			Make(out var response, out var ca, out var leaf, out _);

			int index = response.FindResponse(leaf, ca);
			Assert.Equal(1, index);
			Assert.Equal(TSBCertificateStatus.csRevoked, response[index].CertStatus);
			Assert.Equal(RevokedAt, response[index].RevocationTime);
			Assert.Equal(ThisUpdate, response[index].ThisUpdate);
			Assert.Equal(ThisUpdate.AddDays(7), response[index].NextUpdate);
			Assert.Equal(TSBCertificateStatus.csGood, response[0].CertStatus);
			Assert.Equal(ThisUpdate, response.ProducedAt);
		}

		[Fact]
		public void TheSignatureHoldsForTheSignerAndAnotherIssuerIsRefused()
		{
			Make(out var response, out var ca, out var leaf, out var otherCa);

			Assert.True(response.IsSignerCertificate(ca));
			Assert.Equal(0, response.Validate(ca));
			Assert.NotEqual(0, response.Validate(otherCa));
			Assert.Equal(-1, response.FindResponse(leaf, otherCa));
		}
	}
}
