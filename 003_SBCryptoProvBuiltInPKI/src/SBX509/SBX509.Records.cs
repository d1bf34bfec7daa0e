using System;

namespace SBX509
{
	/// <summary>
	/// The validity period of a certificate (X.509 Validity: notBefore, notAfter).
	/// </summary>
	public struct TValidity
	{
	}

	/// <summary>
	/// Header of a PVK private key file: six little-endian double words, 24 bytes.
	/// </summary>
	public struct TPVKHeader
	{
		public uint magic;
		public uint reserved;
		public uint keytype;
		public uint encrypted;
		public uint saltlen;
		public uint keylen;
	}
}
