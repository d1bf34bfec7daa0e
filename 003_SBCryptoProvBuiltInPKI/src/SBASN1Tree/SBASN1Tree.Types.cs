namespace SBASN1Tree
{
	public enum TSBASN1DataSourceType
	{
		dstBuffer,
		dstStream,
		dstVirtual
	}

	public enum TSBASN1StreamAccess
	{
		saStoreStream
	}

	/// <summary>Fills Size bytes of Buffer from StartIndex with the data at Offset; Written reports how many were given.</summary>
	public delegate void TSBASN1VirtualDataNeededEvent(object Sender, long Offset, byte[] Buffer, int StartIndex, int Size, ref int Written);

	public delegate void TSBASN1ReadEvent(object Sender, byte[] Buffer, ref int Size);

	public delegate void TSBASN1TagEvent(object Sender, short TagType, bool TagConstrained, byte[] Tag, int TagSize, long Size, byte[] Data, int BitRest, ref bool Valid);

	public delegate void TSBASN1TagHeaderEvent(object Sender, byte TagID, long TagLen, int HeaderLen, bool UndefLen);

	public delegate void TSBASN1SkipEvent(object Sender, ref long Count);
}
