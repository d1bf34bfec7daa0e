namespace SBMessages
{
	public partial class __Global
	{
		/// <summary>
		/// True when Cert is the certificate Issuer names: by issuer name and serial number, or by
		/// subject key identifier (bit 2 of the certificate's included extensions).
		/// </summary>
		public static bool CertCorrespondsToIssuer(SBX509.TElX509Certificate Cert, SBPKCS7.TElPKCS7Issuer Issuer)
		{
			if (Issuer.IssuerType == SBPKCS7.TSBPKCS7IssuerType.itSubjectKeyIdentifier)
				return (2 & Cert.Extensions.Included) == 2 && SBUtils.__Global.CompareContent(Cert.Extensions.SubjectKeyIdentifier.KeyIdentifier, Issuer.SubjectKeyIdentifier);
			return SBRDN.__Global.CompareRDN(Cert.IssuerRDN, Issuer.Issuer) && SBX509.__Global.SerialNumberCorresponds(Cert, Issuer.SerialNumber);
		}
	}
}
