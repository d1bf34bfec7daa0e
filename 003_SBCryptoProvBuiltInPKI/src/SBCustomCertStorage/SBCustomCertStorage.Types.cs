namespace SBCustomCertStorage
{
	/// <summary>
	/// Bits of TElCertificateLookup.Criteria (an int): each one enables the test of
	/// TElCertificateLookup that reads the field it names.
	/// </summary>
	public static class TSBCertificateLookupKind
	{
		public const int clkByIssuer = 0x0001;
		public const int clkBySubjectKeyIdentifier = 0x0080;
		public const int clkBySerialNumber = 0x0400;
	}

	/// <summary>
	/// Bits of TElCertificateLookup.Options (a short). Bits 1, 2 and 4 are taken by the lookup's
	/// own matching switches (exact RDN match, all criteria must match, RDNs as strings).
	/// </summary>
	public static class TSBCertificateLookupOption
	{
		public const short loValidOnly = 0x0008;
		public const short loMustHavePrivateKey = 0x0010;
	}

	/// <summary>The spelling ksEquealBetween is the one the callers use.</summary>
	public enum TSBKeySizeLookupOption
	{
		ksLessThanEqual,
		ksGreaterThanEqual,
		ksEquealBetween
	}
}
