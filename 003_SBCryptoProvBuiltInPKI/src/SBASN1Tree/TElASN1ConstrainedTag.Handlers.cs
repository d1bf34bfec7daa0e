using System;

namespace SBASN1Tree
{
	public partial class TElASN1ConstrainedTag
	{
		/// <summary>
		/// Builds the tree from the parser's tags: each tag becomes a child of the innermost open
		/// constructed tag (FStack), a constructed tag is opened until its asn1tEOC arrives. In
		/// single-element mode the load ends when the first top-level element is complete.
		/// </summary>
		internal protected void HandleASN1Tag(object Sender, short TagType, bool TagConstrained, byte[] Tag, int TagSize, long Size, byte[] Data, int BitRest, ref bool Valid)
		{
			if (TagType == SBASN1.__Global.asn1tEOC)
			{
				if (FStack.Count > 0)
					FStack.RemoveAt(FStack.Count - 1);
				if (FSingleLoad && (FStack.Count == 0))
				{
					FDataProcessed = true;
					FSizeLeft = 0;
				}
				return;
			}
			TElASN1ConstrainedTag Parent = (FStack.Count > 0) ? (TElASN1ConstrainedTag)FStack[FStack.Count - 1] : this;
			TElASN1CustomTag Field = Parent.GetField(Parent.AddField(TagConstrained));
			Field.TagId = (byte)(((TagType & 3) << 6) | (TagConstrained ? 0x20 : 0) | ((TagSize > 0) ? (Tag[0] & 0x1F) : 0));
			Field.FDepth = FStack.Count;
			Field.FTagHeaderSize = FLastHeaderLen;
			if (TagConstrained)
			{
				Field.FUndefSize = Size < 0;
				Field.FTagContentSize = Size;
				FStack.Add(Field);
			}
			else
			{
				Field.FTagContentSize = Size;
				Field.FTagSize = Size + FLastHeaderLen;
				(Field as TElASN1SimpleTag).Content = Data;
				if (FSingleLoad && (FStack.Count == 0))
				{
					FDataProcessed = true;
					FSizeLeft = 0;
				}
			}
		}
	}
}
