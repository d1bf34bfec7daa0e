/*
 * Defines the base class of ASN.1 tag objects and a source for tag content. TElASN1CustomTag keeps
 * the identifier byte, the header and undefined-size flags, parse positions and depth. Its virtual
 * load, save and size members return false, 0 or nothing, and the non-virtual overloads copy or
 * size a buffer and then call them. TElASN1DataSource serves content from a private byte copy, a
 * window of a Stream, or a virtual source filled by the OnVirtualDataNeeded handler. It offers one
 * offset-based Read and a ToBuffer that materializes all content, and every Init variant sets the
 * source kind and clears the skip flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.IO;

namespace SBASN1Tree {
	public class TElASN1CustomTag : SBUtils.TSBDisposableBase {

		public TElASN1CustomTag() {
			FWriteHeader = true;
			FDepth = 0;
		}

		protected byte FTagId;
		/// <summary>
		/// The base version parses nothing and returns false. The ranged overload dispatches here,
		/// so an override receives a new array holding only the requested slice.
		/// </summary>
		public virtual bool LoadFromBuffer(byte[] Buffer) {
			bool result = false;
			return result;
		}

		public virtual bool LoadFromBuffer(byte[] Buffer, int StartIndex, int Count) {
			// The caller must keep StartIndex+Count within Buffer; the only check here is the
			// global size cap, applied before allocating.
			if (Count > __Global.G_MaxASN1BufferLength)
			{
				return false;
			}
			byte[] buffer = null;
			try
			{
				buffer = new byte[Count];
				SBUtils.__Global.Move(Buffer, StartIndex, buffer, 0, Count);
                return LoadFromBuffer(buffer);
			}
			finally
			{
                // The slice copy is handed to ReleaseArray after the parse returns or throws.
                SBUtils.__Global.ReleaseArray(ref buffer);
			}
		}

		/// <summary>
		/// Grows Buffer to Size when it is shorter and writes from index 0 through the virtual
		/// overload. When Size was nonzero on entry, Buffer is then trimmed to the Size that
		/// overload leaves; with Size 0 on entry, no trim happens.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size) {
			int len = Size;

			if (len > (Buffer?.Length ?? 0))
			{
				Buffer = new byte[Size];
			}
			bool result;
			if (Size == 0)
			{
				result = SaveToBuffer(ref Buffer, 0, ref Size);
			}
			else
			{
				result = SaveToBuffer(ref Buffer, 0, ref Size);
                SBUtils.__Global.SetLength(ref Buffer, Size);
			}
			return result;
		}

		public virtual bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) {
			bool result = false;
			return result;
		}


		protected bool FWriteHeader;

		protected internal bool FUndefSize;

		protected virtual bool GetConstrained() {
			bool result = false;
			return result;
		}

		/// <summary>
		/// Takes the low five bits of the identifier byte: 0xA3 gives 3 and 0x30 gives 16.
		/// </summary>
		protected byte GetTagNum() {
			byte result =
			(byte)(FTagId & 31);
			return result;
		}

		/// <summary>
		/// Compares the whole identifier byte, class and constructed bit included, and also the
		/// constructed state reported by GetConstrained.
		/// </summary>
		public bool CheckType(byte TagId, bool Constrained) {
			bool result = (FTagId == TagId) && (Constrained == IsConstrained);
			return result;
		}

		public virtual bool LoadFromStream(Stream Stream, long Count = 0) {
			bool result = false;
			return result;
		}


		public virtual void SaveToStream(Stream Stream) {
		}


		/// <summary>
		/// These position and size fields are exposed as read-only properties, so only derived
		/// types or this assembly assign them.
		/// </summary>
		protected internal long FTagOffset;

		protected internal long FTagSize;

		protected internal int FTagHeaderSize;

		protected internal long FTagContentSize;

		protected internal int FDepth;

		public byte TagId { get { return FTagId; } set { FTagId = value; } }

		public bool UndefSize { get { return FUndefSize; } set { FUndefSize = value; } }

		public bool WriteHeader { get { return FWriteHeader; } set { FWriteHeader = value; } }

		public bool IsConstrained { get { bool result = GetConstrained(); return result; } }

		public byte TagNum { get { byte result = GetTagNum(); return result; } }

		public long TagOffset { get { return FTagOffset; } }

		public long TagSize { get { return FTagSize; } }

		public int TagHeaderSize { get { return FTagHeaderSize; } }

		public long TagContentSize { get { return FTagContentSize; } }

		public int Depth { get { return FDepth; } }

		protected internal virtual long GetEncodedLen() {
			long result = 0;
			return result;
		}

		/// <summary>
		/// The instance counterpart of ASN1WriteTagAndLength, using this tag's TagId. For Len 200
		/// the loop makes l equal 2, giving the header {TagId,0x81,0xC8}.
		/// </summary>
		protected internal byte[] ComposeHeader(long Len) {
			long      l;
			byte[] buffer = null;
			try {
				if (Len <= 127) {
					l = 1;
				} else {
					l = 1;
					long z = Len;
					while (z > 0) {
						z >>= 8;
						l++;
					}
				}
					
				SBUtils.__Global.SetLength(ref buffer, (int)(l + 1));
				buffer[0] = TagId;
				if(l == 1) {	
					buffer[1] = (byte)Len;
				} else {	
					buffer[1] = (byte)(__Global.SB_ASN1_A0_PRIMITIVE + l - 1);
					for (int i = 2; i <= l; i++)
						buffer[0 + i] = (byte)((Len >> (int)((l - i) * 8)) & 0xFF);
				}
				return  buffer;
			} finally {
				SBUtils.__Global.ReleaseArray(ref buffer);
            }
		}

		protected internal virtual bool UnknownSize()
		{
			bool result = false;
			return result;
		}
	}
	/// <summary>
	/// Holds content behind a tag and reads it at offsets relative to the content start;
	/// FSourceType decides which fields below are used.
	/// </summary>
	public class TElASN1DataSource : SBUtils.TSBDisposableBase {

		/// <summary>
		/// For dstStream, FContentOffset is the stream position of content byte 0 and FContentSize
		/// is the window length; dstVirtual keeps only its length in FContentSize.
		/// </summary>
		protected Stream FContentStream;

		protected long FContentOffset;

		protected long FContentSize;

		protected byte[] FContent;

		/// <summary>
		/// When set, stream reads do not seek and Size reports 0.
		/// </summary>
		protected bool FUnknownSize;

		protected TSBASN1DataSourceType FSourceType;

		protected TSBASN1VirtualDataNeededEvent FOnVirtualDataNeeded;

		/// <summary>
		/// Read passes the handler the offset, target buffer, start index and count, and returns
		/// the count the handler writes to its ref argument.
		/// </summary>
		public event TSBASN1VirtualDataNeededEvent OnVirtualDataNeeded {
			add { FOnVirtualDataNeeded = Delegate.Combine((TSBASN1VirtualDataNeededEvent)FOnVirtualDataNeeded, (TSBASN1VirtualDataNeededEvent)value) as TSBASN1VirtualDataNeededEvent; }
			remove { FOnVirtualDataNeeded = Delegate.Remove((TSBASN1VirtualDataNeededEvent)FOnVirtualDataNeeded, (TSBASN1VirtualDataNeededEvent)value) as TSBASN1VirtualDataNeededEvent; }
		}

		/// <summary>
		/// When set, virtual reads return 0 bytes and ToBuffer returns an empty buffer without
		/// calling the handler.
		/// </summary>
		protected bool FSkipVirtualData;

		protected long GetSize() {
			long result;
			switch (FSourceType) {

				case TSBASN1DataSourceType.dstBuffer: {
						result = FContent?.Length ?? 0;
						return result; }

				case TSBASN1DataSourceType.dstStream: {
						result = FContentSize;
						return result; }

				case TSBASN1DataSourceType.dstVirtual: {
						result = FContentSize;
						return result; }

				default: {
						result = 0;
						return result; }
			}
		}

		/// <summary>
		/// Releases the private buffer but only drops the stream reference; the stream is not
		/// closed here and stays with whoever supplied it.
		/// </summary>
		public override void Destroy() {
            SBUtils.__Global.ReleaseBuffer(ref FContent);
            FContentStream = null;
			base.Destroy();
		}

		public void Init(byte[] Value) {
			FUnknownSize = false;
			FSourceType = TSBASN1DataSourceType.dstBuffer;
			FContent = SBUtils.__Global.CloneBuffer(Value);
			FSkipVirtualData = false;
		}

		/// <summary>
		/// Size 0 means up to the end of the stream: a 1000-byte stream with Offset 100 gives a
		/// 900-byte window.
		/// </summary>
		public void Init(Stream Stream, long Offset, long Size) {
			FUnknownSize = false;
			FSourceType = TSBASN1DataSourceType.dstStream;
			FContentStream = Stream;
			FContentOffset = Offset;
			if (Size == 0)
				Size = Stream.Length - Offset;
			FContentSize = Size;
			FSkipVirtualData = false;
		}

		/// <summary>
		/// With a known size, the window runs from the current position to the end. With an unknown
		/// size, offset and size stay 0 and reads continue from wherever the stream is.
		/// </summary>
		public void Init(Stream Stream, bool UnknownSize ) {
			FSourceType = TSBASN1DataSourceType.dstStream;
			FContentStream = Stream;
			FUnknownSize = UnknownSize;
			FSkipVirtualData = false;
			if (!UnknownSize) {
				FContentOffset = Stream.Position;
				FContentSize = Stream.Length - FContentOffset;
			} else {
				FContentOffset = 0;
				FContentSize = 0;
			}
		}

		public void Init(byte[] Buffer, int StartIndex, int Size)
		{
			FUnknownSize = false;
			FSourceType = TSBASN1DataSourceType.dstBuffer;
			SBUtils.__Global.SetLength(ref FContent, Size);
			SBUtils.__Global.Move(Buffer, StartIndex, FContent, 0, FContent?.Length ?? 0);
			FSkipVirtualData = false;
		}

		/// <summary>
		/// Only the length is stored; the bytes come from the OnVirtualDataNeeded handler on
		/// demand.
		/// </summary>
		public void InitVirtual(long Size) {
			FUnknownSize = false;
			FSourceType = TSBASN1DataSourceType.dstVirtual;
			FSkipVirtualData = false;
			FContentSize = Size;
		}

		public int Read(byte[] Buffer, int StartIndex, int Size, long Offset) {
			int result;
			switch (FSourceType) {

				case TSBASN1DataSourceType.dstBuffer: {
						// The count is clamped to the bytes left: with 10 bytes of content, Offset
						// 8 and Size 5, two bytes are copied.
						result = (int)(SBUtils.__Global.Min(((FContent?.Length ?? 0) - Offset), Size));
						SBUtils.__Global.Move(FContent, (int)(Offset), Buffer, StartIndex, result);
						return result; }

				case TSBASN1DataSourceType.dstStream: {
						if (!FUnknownSize) {
							result = (int)(SBUtils.__Global.Min((FContentSize - Offset), Size));
							// Seeks on every call, so reads need not be sequential. Stream.Read
							// may still return fewer bytes than requested.
							FContentStream.Position = FContentOffset + Offset;
							result = FContentStream.Read(Buffer, StartIndex, result);
						} else {
							// With an unknown size, Offset is ignored and the next Size bytes come
							// from the current position, so callers must read in order.
							result = Size;
							result = FContentStream.Read(Buffer, StartIndex, result);
						}
						return result; }

				case TSBASN1DataSourceType.dstVirtual: {
						if (FSkipVirtualData || FOnVirtualDataNeeded == null)
							result = 0;
						else
						{
							// Starting at 0 means a handler that leaves the count unset reports no
							// data.
							result = 0;
							FOnVirtualDataNeeded(this, Offset, Buffer, StartIndex, Size, ref result);
						}
						return result; }
				default: {
						result = 0;
						return result; }
			}
		}

		/// <summary>
		/// Copies settings into Dest. Buffer data is duplicated, but a stream source shares the
		/// same Stream object, so a read through either moves its position.
		/// </summary>
		public void Clone(TElASN1DataSource Dest) {
			Dest.FSourceType = FSourceType;
			Dest.FUnknownSize = FUnknownSize;
			Dest.FSkipVirtualData = FSkipVirtualData;
			switch (FSourceType) {
				case TSBASN1DataSourceType.dstBuffer:
					Dest.FContent = SBUtils.__Global.CloneBuffer(FContent);

					break;
				case TSBASN1DataSourceType.dstStream:
					Dest.FContentStream = FContentStream;
					Dest.FContentOffset = FContentOffset;
					Dest.FContentSize = FContentSize;

					break;
				case TSBASN1DataSourceType.dstVirtual:
					Dest.FContentSize = FContentSize;

					break;
			}
		}

		/// <summary>
		/// Turns Dest into a virtual source of the same length without copying data. An
		/// unknown-size stream passes on its stored size of 0.
		/// </summary>
		public void CloneVirtual(TElASN1DataSource Dest) {
			Dest.FSourceType = TSBASN1DataSourceType.dstVirtual;
			Dest.FUnknownSize = FUnknownSize;
			Dest.FSkipVirtualData = FSkipVirtualData;
			if (FSourceType == TSBASN1DataSourceType.dstBuffer) {
				Dest.FContentSize = FContent?.Length ?? 0;
			} else if (FSourceType == TSBASN1DataSourceType.dstStream) {
				Dest.FContentSize = FContentSize;
			}
		}

		public byte[] ToBuffer() {
			int sz, n;
			byte[] buf = null;
			byte[] result = default;
			try {

			if (FSourceType == TSBASN1DataSourceType.dstBuffer) {
				result = SBUtils.__Global.CloneBuffer(FContent);
			} else if (FSourceType == TSBASN1DataSourceType.dstStream) {
				// Reads the whole window from its start, looping because Read may return partial
				// counts, and trims the result if the stream ends early.
				if (!FUnknownSize) {
					SBUtils.__Global.SetLength(ref result, (int)(FContentSize));
					FContentStream.Position = FContentOffset;
					sz = 0;
					while (sz < (result?.Length ?? 0)) {
						n = FContentStream.Read(result, sz, (result?.Length ?? 0) - sz);
						if (n <= 0)
							break;
						sz += n;
					}
					SBUtils.__Global.SetLength(ref result, sz);
				} else {
					SBUtils.__Global.SetLength(ref result, 0);
					// Appends 32768-byte chunks from the current position until Read returns 0.
					SBUtils.__Global.SetLength(ref buf, 32768);
					do {
						n = result?.Length ?? 0;
						sz = FContentStream.Read(buf, 0, 32768);
						if (sz > 0) {
							SBUtils.__Global.SetLength(ref result, n + sz);
							SBUtils.__Global.Move(buf, 0, result, n, sz);
						}
					} while (sz != 0);
				}
			} else if (FSourceType == TSBASN1DataSourceType.dstVirtual) {
				if (FSkipVirtualData || FOnVirtualDataNeeded == null)
					result = SBUtils.__Global.EmptyBuffer();
				else
				{
					// The handler is asked once for the full range from offset 0. The result keeps
					// FContentSize bytes whatever count the handler reports in sz.
					SBUtils.__Global.SetLength(ref result, (int)(FContentSize));
					sz = 0;
					FOnVirtualDataNeeded(this, 0, result, 0, result?.Length ?? 0, ref sz);
					SBUtils.__Global.SetLength(ref result, (int)(FContentSize));
				}
			} else
				result = SBUtils.__Global.EmptyBuffer();
			return result;
			} finally { SBUtils.__Global.ReleaseArray(ref buf); }
		}

		public long Size { get { return GetSize(); } }

		public bool UnknownSize { get { return FUnknownSize; } }

		public bool SkipVirtualData { get { return FSkipVirtualData; } set { FSkipVirtualData = value; } }

		public TSBASN1DataSourceType SourceType { get { return FSourceType; } }
	}
}
