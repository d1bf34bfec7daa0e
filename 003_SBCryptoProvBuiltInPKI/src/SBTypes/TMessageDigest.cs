namespace SBTypes
{
	// Digest records. Each word holds the digest bytes in their output order read as a
	// little-endian number, so writing the words out little-endian gives the digest bytes.

	public struct TMessageDigest128
	{
		public uint A, B, C, D;
	}

	public struct TMessageDigest160
	{
		public uint A, B, C, D, E;
	}

	public struct TMessageDigest224
	{
		public uint A1, B1, C1, D1, A2, B2, C2;
	}

	public struct TMessageDigest256
	{
		public uint A1, B1, C1, D1, A2, B2, C2, D2;
	}

	public struct TMessageDigest384
	{
		public ulong A, B, C, D, E, F;
	}

	public struct TMessageDigest512
	{
		public ulong A1, B1, C1, D1, A2, B2, C2, D2;
	}
}
