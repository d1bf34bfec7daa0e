using System;

namespace SBJKS
{
	/// <summary>
	/// One entry of a Java key store: a private key (encoded, protected) with its certificate
	/// chain, or a trusted certificate alone (no key, a chain of one).
	/// </summary>
	public struct TEntry
	{
		public string Alias;

		public DateTime CreationDate;

		public byte[] EncodedKey;

		public SBX509.TElX509Certificate[] Certificate_Chain;
	}
}
