using System;

namespace SBX509Ext
{
	public enum TSBGeneralName
	{
		gnRFC822Name,
		gnDNSName,
		gnDirectoryName,
		gnUniformResourceIdentifier,
		gnIPAddress,
		gnUnknown
	}

	/// <summary>Flags; a set of extensions is the sum of its members.</summary>
	[Flags]
	public enum TCertificateExtension
	{
		ceAuthorityKeyIdentifier = 0x000001,
		ceSubjectKeyIdentifier = 0x000002,
		ceKeyUsage = 0x000004,
		cePrivateKeyUsagePeriod = 0x000008,
		ceCertificatePolicies = 0x000010,
		cePolicyMappings = 0x000020,
		ceSubjectAltName = 0x000040,
		ceIssuerAltName = 0x000080,
		ceBasicConstraints = 0x000100,
		ceNameConstraints = 0x000200,
		cePolicyConstraints = 0x000400,
		ceExtendedKeyUsage = 0x000800,
		ceCRLDistributionPoints = 0x001000,
		ceAuthorityInformationAccess = 0x002000,
		ceNetscapeCertType = 0x004000,
		ceNetscapeBaseURL = 0x008000,
		ceNetscapeRevocationURL = 0x010000,
		ceNetscapeCARevocationURL = 0x020000,
		ceNetscapeRenewalURL = 0x040000,
		ceNetscapeCAPolicyURL = 0x080000,
		ceNetscapeServerName = 0x100000,
		ceNetscapeComment = 0x200000,
		ceCommonName = 0x400000,
		ceSubjectDirectoryAttributes = 0x800000
	}

	/// <summary>
	/// Flags; bit n stands for CRLReason code n (0 unspecified ... 6 certificateHold,
	/// 9 privilegeWithdrawn and 10 aACompromise take the next two bits).
	/// </summary>
	[Flags]
	public enum TRevocationReason
	{
		rrUnspecified = 0x001,
		rrKeyCompromise = 0x002,
		rrCACompromise = 0x004,
		rrAffiliationChanged = 0x008,
		rrSuperseded = 0x010,
		rrCessationOfOperation = 0x020,
		rrCertificateHold = 0x040,
		rrPrivilegeWithdrawn = 0x080,
		rrAACompromise = 0x100
	}

	/// <summary>Flags: which optional fields of a distribution point are present.</summary>
	[Flags]
	public enum TDPInclude
	{
		diFullName = 1,
		diCRLReasons = 2,
		diCRLIssuer = 4
	}

	public enum TElInstructionCode
	{
		icNone,
		icCallIssuer,
		icReject
	}
}
