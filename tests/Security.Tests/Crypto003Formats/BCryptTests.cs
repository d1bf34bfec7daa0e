using Org.BouncyCastle.Crypto.Generators;
using SBBCrypt;
using Xunit;

namespace Security.Tests.Crypto003Formats
{
	public class BCryptTests
	{
		[Fact]
		public void HashMatchesOpenBsdBCrypt()
		{
			// A fixed salt lets the hash be compared with another implementation.
			byte[] Salt = new byte[16];
			for (int i = 0; i < Salt.Length; i++)
				Salt[i] = (byte)(i * 17 + 3);
			// Cost 5 means 2^5 rounds of the key setup.
			string Hash = TElBCrypt.EncryptPassword("correct horse", Salt, 5);
			// The "$2a$" hash covers the password's terminating NUL, as OpenBSD's does.
			Assert.Equal(OpenBsdBCrypt.Generate("2a", "correct horse".ToCharArray(), Salt, 5), Hash);
			Assert.True(TElBCrypt.CheckPassword("correct horse", Hash));
			// One changed letter must fail the check.
			Assert.False(TElBCrypt.CheckPassword("correct horsf", Hash));
		}
	}
}
