namespace SBASN1
{
	/// <summary>Writes Count bytes of Data, starting at Offset, to Stream.</summary>
	public delegate void asn1tWriteFunc(byte[] Stream, byte[] Data, int Count, int Offset);

	/// <summary>Called for each tag parsed from Stream; returning false stops the parse.</summary>
	public delegate bool asn1tCallBackFunc(byte[] Stream, short TagType, bool TagConstrained, byte[] Tag, int TagSize, int Size, byte[] Data, int BitRest);
}
