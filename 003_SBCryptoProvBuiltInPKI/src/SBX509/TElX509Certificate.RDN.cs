namespace SBX509
{
	public partial class TElX509Certificate
	{
		private SBRDN.TElRelativeDistinguishedName FIssuerRDN;
		private SBRDN.TElRelativeDistinguishedName FSubjectRDN;
		private byte[] FIssuerRDNSource;
		private byte[] FSubjectRDNSource;

		/// <summary>
		/// The issuer's distinguished name, read from the certificate by the library's ASN.1 tree
		/// and SBRDN.
		/// </summary>
		public SBRDN.TElRelativeDistinguishedName IssuerRDN
		{
			get
			{
				// Read again only after another certificate has been loaded.
				if (FIssuerRDN == null || FIssuerRDNSource != FIssuerBinary)
				{
					FIssuerRDN = LoadRDN(FIssuerBinary);
					FIssuerRDNSource = FIssuerBinary;
				}
				return FIssuerRDN;
			}
		}

		/// <summary>
		/// The subject's distinguished name.
		/// </summary>
		public SBRDN.TElRelativeDistinguishedName SubjectRDN
		{
			get
			{
				if (FSubjectRDN == null || FSubjectRDNSource != FSubjectBinary)
				{
					FSubjectRDN = LoadRDN(FSubjectBinary);
					FSubjectRDNSource = FSubjectBinary;
				}
				return FSubjectRDN;
			}
		}

		/// <summary>
		/// Reads a DER Name (a SEQUENCE of SETs); an empty or unreadable one gives an empty RDN.
		/// </summary>
		private static SBRDN.TElRelativeDistinguishedName LoadRDN(byte[] Name)
		{
			SBRDN.TElRelativeDistinguishedName result = new SBRDN.TElRelativeDistinguishedName();
			if (Name.Length == 0)
				return result;
			SBASN1Tree.TElASN1ConstrainedTag tag = new SBASN1Tree.TElASN1ConstrainedTag();
			try
			{
				if (tag.LoadFromBuffer(Name) && tag.Count > 0 && tag.GetField(0).IsConstrained)
					result.LoadFromTag(tag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag);
			}
			finally
			{
				object tempObject = tag;
				SBUtils.__Global.FreeAndNil(ref tempObject);
			}
			return result;
		}
	}
}
