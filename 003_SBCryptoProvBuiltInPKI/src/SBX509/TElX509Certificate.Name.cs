/*
 * Builds a TName from the subject's parsed distinguished name. For each of the usual attribute
 * OIDs it asks the RDN for an index and reads the value stored there. An attribute the name lacks
 * becomes an empty string, never null.
 */
namespace SBX509
{
	public partial class TElX509Certificate
	{
		/// <summary>
		/// The usual parts of the subject's name; a part the name lacks is empty.
		/// </summary>
		public TName SubjectName
		{
			get
			{
				// SubjectRDN is parsed again only after another certificate is loaded, but each
				// read of this property builds a new TName.
				return NameOf(SubjectRDN);
			}
		}

		private static TName NameOf(SBRDN.TElRelativeDistinguishedName RDN)
		{
			TName result = new TName();
			result.Country = FirstValue(RDN, SBConstants.__Global.SB_CERT_OID_COUNTRY);
			result.StateOrProvince = FirstValue(RDN, SBConstants.__Global.SB_CERT_OID_STATE_OR_PROVINCE);
			result.Locality = FirstValue(RDN, SBConstants.__Global.SB_CERT_OID_LOCALITY);
			result.Organization = FirstValue(RDN, SBConstants.__Global.SB_CERT_OID_ORGANIZATION);
			result.OrganizationUnit = FirstValue(RDN, SBConstants.__Global.SB_CERT_OID_ORGANIZATION_UNIT);
			result.CommonName = FirstValue(RDN, SBConstants.__Global.SB_CERT_OID_COMMON_NAME);
			result.EMailAddress = FirstValue(RDN, SBConstants.__Global.SB_CERT_OID_EMAIL);
			return result;
		}

		private static string FirstValue(SBRDN.TElRelativeDistinguishedName RDN, byte[] OID)
		{
			// A negative index means the attribute is absent, and that case returns "" instead of
			// asking GetRDNStringValue.
			int index = RDN.IndexOf(OID);
			if (index < 0)
				return "";
			return SBRDN.__Global.GetRDNStringValue(RDN, index);
		}
	}
}
