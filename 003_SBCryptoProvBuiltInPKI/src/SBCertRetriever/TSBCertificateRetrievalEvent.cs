namespace SBCertRetriever
{
	/// <summary>Sets Certificate to the certificate found at Location, or leaves it null.</summary>
	public delegate void TSBCertificateRetrievalEvent(object Sender, SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string Location, ref SBX509.TElX509Certificate Result);
}
