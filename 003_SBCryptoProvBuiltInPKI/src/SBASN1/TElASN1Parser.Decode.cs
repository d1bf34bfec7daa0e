/*
 * Decodes BER/DER input one field at a time: it reads the identifier and length bytes, hands each
 * field to DoTag, and recurses into constructed fields. FReadSize counts every byte consumed, and
 * each level checks its children against it. FCurrDepth tracks how deeply fields are nested.
 */
namespace SBASN1
{
	using System;
	using SBASN1Tree;
	using SBUtils;
	using static SBUtils.__Global;

	public partial class TElASN1Parser
	{
		private const int EndOfContents = -2;


		/// <summary>
		/// Reads one field (with all its children) from the input and reports it through OnTag;
		/// a constructed field is reported first, its children follow, and with RaiseOnEOC an
		/// asn1tEOC tag closes it. Returns -1 at the end of the input and EndOfContents for the
		/// 00 00 marker that closes an indefinite length.
		/// </summary>
		protected long DecodeField(bool TopLevel)
		{
			// With a limit set, a top-level read stops once FReadSize reaches FMaxDataLength.
			if (TopLevel && (FMaxDataLength > 0) && (FReadSize >= FMaxDataLength))
				return -1;
			byte[] B = new byte[1];
			int N = 1;
			DoRead(ref B, ref N);
			// N of 0 means no byte came, which ends the input cleanly only between top-level
			// fields.
			if (N == 0)
			{
				if (TopLevel)
					return -1;
				throw new EElASN1ReadError("Invalid ASN1 sequence");
			}
			FReadSize += 1;
			long Start = FReadSize - 1;
			byte First = B[0];
			// The top two bits give the class and 0x20 marks a constructed field; low five bits of
			// 0x1F mean the tag number follows in further bytes.
			short TagType = (short)(First >> 6);
			bool Constrained = (First & 0x20) != 0;
			byte[] Tag;
			int TagSize = 0;
			if ((First & 0x1F) == 0x1F)
			{
				Tag = new byte[__Global.asn1MaxTagSize];
				ReadRepackedBits(Tag, ref TagSize, __Global.asn1MaxTagSize, __Global.asn1RevertTagBytes);
			}
			else
			{
				Tag = new byte[] { (byte)(First & 0x1F) };
				TagSize = 1;
			}
			asn1Read(ref B, 1);
			byte L = B[0];
			long Size = 0;
			bool UndefLen = false;
			// Below 0x80 the byte is the length, and 0x80 means indefinite length; otherwise its
			// low seven bits count the big-endian length bytes, so 82 01 2C gives Size 0x012C =
			// 300.
			if (L < 0x80)
				Size = L;
			else if (L == 0x80)
				UndefLen = true;
			else
			{
				int LenBytes = L & 0x7F;
				if (LenBytes > 8)
					throw new EElASN1Error("Invalid ASN1 sequence");
				byte[] LenBuf = new byte[LenBytes];
				asn1Read(ref LenBuf, LenBytes);
				for (int i = 0; i < LenBytes; i++)
					Size = (Size << 8) | LenBuf[i];
				// Eight length bytes with the top bit set shift into a negative long.
				if (Size < 0)
					throw new EElASN1Error("Invalid ASN1 sequence");
			}
			int HeaderLen = (int)(FReadSize - Start);
			// The 00 00 end-of-contents marker is recognised only inside a constructed field, and
			// it raises no event.
			if ((First == 0) && (L == 0) && !TopLevel)
				return EndOfContents;
			if ((FMaxDataLength > 0) && (Size > FMaxDataLength))
				throw new EElASN1Error("Invalid ASN1 sequence");
			if (FOnTagHeader != null)
				FOnTagHeader(this, First, Size, HeaderLen, UndefLen);
			bool Valid = true;
			if (Constrained)
			{
				DoTag(TagType, true, Tag, TagSize, UndefLen ? -1 : Size, null, 0, ref Valid);
				if (!Valid)
					throw new EElASN1Error("Invalid ASN1 sequence");
				FCurrDepth++;
				if (FCurrDepth > __Global.SB_MAX_ASN1_DEPTH)
					throw new EElASN1Error(__Global.SMaxDepthExceeded);
				long ContentStart = FReadSize;
				if (UndefLen)
				{
					while (DecodeField(false) != EndOfContents)
					{
					}
				}
				else
				{
					// Children are read until Size bytes are used; an end marker here, or children
					// that overrun Size, is an error.
					while (FReadSize - ContentStart < Size)
					{
						if (DecodeField(false) == EndOfContents)
							throw new EElASN1Error("Invalid ASN1 sequence");
					}
					if (FReadSize - ContentStart != Size)
						throw new EElASN1Error("Invalid ASN1 sequence");
				}
				FCurrDepth--;
				if (FRaiseOnEOC)
				{
					DoTag(__Global.asn1tEOC, false, null, 0, 0, null, 0, ref Valid);
				}
			}
			else
			{
				if (UndefLen)
					throw new EElASN1Error("Invalid ASN1 sequence");
				byte[] Data = new byte[Size];
				if (Size > 0)
					asn1Read(ref Data, (int)Size);
				DoTag(TagType, false, Tag, TagSize, Size, Data, 0, ref Valid);
				if (!Valid)
					throw new EElASN1Error("Invalid ASN1 sequence");
			}
			return FReadSize - Start;
		}
	}
}
