using System;

namespace SBTar
{
	/// <summary>
	/// The fields of a tar header block as stored (ASCII octal numbers, NUL-padded names), at the
	/// widths FillItem gives them.
	/// </summary>
	public struct TElBaseTarHeader
	{
		public byte[] Name;
		public byte[] Mode;
		public byte[] UID;
		public byte[] GID;
		public byte[] Size;
		public byte[] MTime;
		public byte[] CheckSum;
		/// <summary>
		/// The type flag ('0' for a regular file).
		/// </summary>
		public byte[] Link;
		public byte[] LinkName;
	}

	/// <summary>
	/// The POSIX ustar extension that follows the base header.
	/// </summary>
	public struct TElUStarTarHeader
	{
		public byte[] Magic;
		public byte[] UName;
		public byte[] GName;
		public byte[] DevMajor;
		public byte[] DevMinor;
	}

	/// <summary>
	/// One entry of an archive: its headers, where its data starts and how long it is.
	/// </summary>
	public struct TElTarEntry
	{
		public TElBaseTarHeader Base;
		public TElUStarTarHeader UStar;
		public bool HasUStar;
		public long FilePos;
		public long FileSize;
	}

	/// <summary>
	/// The header of an entry as values.
	/// </summary>
	public struct TElFileTarHeader
	{
		public string Name;
		public long Size;
		public DateTime MTime;
		public byte Link;
		public string LinkName;
	}
}
