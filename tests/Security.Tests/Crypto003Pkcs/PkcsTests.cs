using System;
using System.Formats.Asn1;
using System.Text;
using SBPKCS5;
using Xunit;

namespace Security.Tests.Crypto003Pkcs
{
	public class PkcsTests
	{
		[Fact]
		public void PBES2_Parameters_DeriveTheRfc6070Key()
		{
			// PBES2-params: PBKDF2 (salt, 4096 iterations, HMAC-SHA1 by default), AES-128-CBC with an IV.
			AsnWriter W = new AsnWriter(AsnEncodingRules.DER);
			using (W.PushSequence())
			{
				using (W.PushSequence())
				{
					W.WriteObjectIdentifier("1.2.840.113549.1.5.12");
					using (W.PushSequence())
					{
						W.WriteOctetString(Encoding.ASCII.GetBytes("saltSALTsaltSALTsaltSALTsaltSALTsalt"));
						W.WriteInteger(4096);
					}
				}
				using (W.PushSequence())
				{
					W.WriteObjectIdentifier("2.16.840.1.101.3.4.1.2");
					W.WriteOctetString(new byte[16]);
				}
			}
			byte[] Pbes2 = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x0D };
			TElPKCS5PBE Pbe = new TElPKCS5PBE(Pbes2, W.Encode());
			Assert.Equal(4096, Pbe.IterationCount);
			// RFC 6070: 25 bytes, so two HMAC-SHA1 blocks
			byte[] Key = Pbe.DeriveKey("passwordPASSWORDpassword", 200);
			Assert.Equal("3d2eec4fe41c849b80c8d83662c0e44a8b291a964cf2f07038", Convert.ToHexString(Key).ToLowerInvariant());
		}
	}
}
