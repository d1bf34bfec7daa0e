namespace SBCustomCertStorage
{
	/// <summary>Returns whether Alias was set for Cert.</summary>
	public delegate bool TElJKSAliasNeededEvent(SBX509.TElX509Certificate Cert, ref string Alias);

	/// <summary>Returns whether Password was set for the entry Alias.</summary>
	public delegate bool TElJKSPasswordEvent(string Alias, ref string Password);
}
