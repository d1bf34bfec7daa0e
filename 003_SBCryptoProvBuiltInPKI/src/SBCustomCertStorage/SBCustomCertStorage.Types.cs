using System;

namespace SBCustomCertStorage
{
	[Flags]
	public enum TSBCertificateLookupKind
	{
		clkByIssuer = 0x01,
		clkBySerialNumber = 0x02,
		clkBySubjectKeyIdentifier = 0x04
	}

	[Flags]
	public enum TSBCertificateLookupOption
	{
		loValidOnly = 0x01,
		loMustHavePrivateKey = 0x02
	}

	/// <summary>The spelling ksEquealBetween is the one the callers use.</summary>
	public enum TSBKeySizeLookupOption
	{
		ksLessThanEqual,
		ksGreaterThanEqual,
		ksEquealBetween
	}
}
