/*
 * Represents a constructed ASN.1 element that owns an ordered list of child tags, each either
 * simple or itself constructed, and converts that list to and from encoded bytes. Loading creates
 * a TElASN1Parser and points its read and skip events at handlers that serve bytes either from
 * FBuffer, a private copy of the input, or from FInputStream. FCurrBufferIndex is the cursor that
 * those handlers share. Single loads set FSingleLoad, so that once FDataProcessed is set the
 * handlers count FSizeLeft down and then report no more data. Saving sizes the children first and
 * then writes a tag byte and a definite or indefinite length before them, so callers of
 * SaveToBuffer ask for the size before writing.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

using SBASN1;
using SBConstants;
using SBRDN;
using SBUtils;

using static SBUtils.__Global;

namespace SBASN1Tree
{
	/// <summary>
	/// TElASN1ConstrainedTag class is an ASN1 label with more than one field of variable size.
	/// </summary> 
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public partial class TElASN1ConstrainedTag: TElASN1CustomTag
	{
		/// <summary>
		/// Child tags in encoding order; this object owns them and frees them in RemoveField, Clear
		/// and Destroy.
		/// </summary>
		internal protected ArrayList FList;

		internal protected ArrayList FStack;
		internal protected byte[] FBuffer;
		/// <summary>
		/// Read cursor for the parser handlers: an index into FBuffer for buffer loads, or an
		/// absolute position in FInputStream for stream loads.
		/// </summary>
		internal protected long FCurrBufferIndex;
		internal protected bool FSingleLoad;
		internal protected bool FDataProcessed;
		/// <summary>
		/// Bytes still allowed after FDataProcessed is set during a single load; at zero or below
		/// the handlers report zero bytes.
		/// </summary>
		internal protected long FSizeLeft;
		internal protected int FLastHeaderLen;
		internal protected Stream FInputStream;
		/// <summary>
		/// Absolute stream position that stream reads and skips never pass.
		/// </summary>
		internal protected long FMaxStreamPos;
		internal protected int FMaxSimpleTagLength;
		internal protected TSBASN1StreamAccess FStreamAccess;
		
		internal protected void ClearList()
		{
			// Children are taken from the front and freed one at a time, so the list never holds a
			// freed child.
			while (FList.Count > 0)
			{
				object List = FList[0] as TElASN1CustomTag;
				FList.RemoveAt(0);
				FreeAndNil(ref List);
			}
		}

		internal protected int GetCount()
		{
			int result = FList.Count;
			return result;
		}

		/// <summary>
		/// Writes the indefinite-length form: the tag byte, 0x80, the children, then the two zero
		/// bytes of end-of-contents. Children of 3 and 5 bytes need 3+5+4 = 12 bytes. If Size is
		/// too small, Size receives the required count and nothing is written.
		/// </summary>
		internal protected bool SaveToBufferUndefSize(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			byte[] Temp = null;
			try
			{
				int i, j;
				int c;
				j = 0;
				i = 0;
				const int t1 = 0;
                int t2 = FList.Count - 1;
				if (t1 <= t2)
				{
					int t3 = t2 + 1;
					do
					{
						// A zero Size asks the child only for its encoded size, the convention
						// this class's own SaveToBuffer follows; Temp is never written.
						c = 0;
						(FList[i] as TElASN1CustomTag).SaveToBuffer(ref Temp, 0, ref c);
						j += c;
						i++;
					} while(i != t3);
				}

				if (j + 4 > Size)
				{
					Size = j + 4;
					return false;
				}

				Size = j + 4;
				Buffer[StartIndex] = FTagId;
				Buffer[StartIndex + 1] = 0x80;
				c = 2;
				i = 0;
				const int t4 = 0;
                int t5 = FList.Count - 1;
				if (t4 <= t5)
				{
					int t6 = t5 + 1;
					do
					{
						// Each child gets the space left after what is already written, and c
						// advances by what the child reports.
						j = Size - c;
						(FList[i] as TElASN1CustomTag).SaveToBuffer(ref Buffer, StartIndex + c, ref j);
						c += j;
						i++;
					} while(i != t6);
				}

				Buffer[StartIndex + c] = 0x00;
				Buffer[StartIndex + c + 1] = 0x00;
				Size = c + 2;
				result = true;
				return result;
			}
			finally
			{
				ReleaseArray(ref Temp);
			}
		}

		protected override bool GetConstrained()
		{
			bool result = true;
			return result;
		}

		/// <summary>
		/// Reads one byte at an absolute offset and puts the stream position back, even when the
		/// read fails. It throws EElASN1Error at end of stream.
		/// </summary>
		internal protected byte GetByteFromStream(Stream Stream, long Offset)
		{
			long lastPos, cRead;
			byte[] tmpBuf = null;
			byte b = 0;
			lastPos = Stream.Position;
			try
			{
				Stream.Position = Offset;
				SetLength(ref tmpBuf, 1);
				cRead = Stream.Read(tmpBuf, 0, 1);
				if (cRead == 0)
					throw new EElASN1Error("End of stream reached");
				b = tmpBuf[0];
			}
			finally 
			{
				Stream.Position = lastPos;
				ReleaseArray(ref tmpBuf);
			}
			return b;
		}

		/// <summary>
		/// Returns true if any child reports an unknown size; an empty list gives false.
		/// </summary>
		internal protected override bool UnknownSize()
		{
			for (int i = 0, t1 = Count - 1; i <= t1; i++)
			{
				if (GetField(i).UnknownSize())
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Copies up to Size bytes from FBuffer at the cursor into the parser's buffer. A request
		/// that reaches the end is cut to what remains: with 10 bytes, cursor 8 and Size 4, Size
		/// becomes 2 and the cursor becomes 10. At the end Size becomes 0.
		/// </summary>
		internal protected void HandleASN1Read(object Sender, byte[] Buffer, ref int Size)
		{
			if (FSingleLoad && FDataProcessed && (FSizeLeft <= 0))
			{
				Size = 0;
				return;
			}

			int BufferLen = (FBuffer != null) ? FBuffer.Length : 0;
			if (Size < BufferLen - FCurrBufferIndex)
			{
				Move(FBuffer, (int)FCurrBufferIndex, Buffer, 0, Size);
				FCurrBufferIndex += Size;
			}
			else
			{
				Size = (int)(BufferLen - FCurrBufferIndex);
				Move(FBuffer, (int)FCurrBufferIndex, Buffer, 0, Size);
				FCurrBufferIndex += Size;
			}

			if (FSingleLoad && FDataProcessed && (FSizeLeft > 0))
				FSizeLeft -= Size;
		}

		internal protected void HandleASN1ReadStream(object Sender, byte[] Buffer, ref int Size)
		{
			if (FSingleLoad && FDataProcessed && (FSizeLeft <= 0))
			{
				Size = 0;
				return;
			}

			// The stream is repositioned to the cursor on every read, so the result does not
			// depend on where the stream was left.
			FInputStream.Position = FCurrBufferIndex;
			Size = (int)Min(FMaxStreamPos - FCurrBufferIndex, Size);
            // Size becomes the count actually read, which can be smaller than requested.
            Size = FInputStream.Read(Buffer, 0, Size);
            FCurrBufferIndex += Size;

            if (FSingleLoad && FDataProcessed && FSizeLeft > 0)
                FSizeLeft -= Size;

		}

		internal protected void HandleASN1TagHeader(Object Sender, byte TagID, 
			long TagLen, int HeaderLen, bool UndefLen)
		{
			FLastHeaderLen = HeaderLen;
		}

		/// <summary>
		/// Advances the cursor without copying, clamped to the end of FBuffer; Count is set to the
		/// distance actually skipped.
		/// </summary>
		internal protected void HandleASN1Skip(object Sender, ref long Count)
		{
			if (FSingleLoad && FDataProcessed && (FSizeLeft <= 0))
			{
				Count = 0;
				return;
			}

			int BufferLen = (FBuffer != null) ? FBuffer.Length : 0;
			Count = (long)Min(BufferLen - FCurrBufferIndex, Count);
			FCurrBufferIndex += Count;

			if (FSingleLoad && FDataProcessed && (FSizeLeft > 0))
			{
				FSizeLeft -= Count;
			}
		}

		internal protected void HandleASN1SkipStream(object Sender, ref long Count)
		{
			if (FSingleLoad && FDataProcessed && (FSizeLeft <= 0))
			{
				Count = 0;
				return;
			}

			// The skip is clamped to FMaxStreamPos, and the stream is positioned just past the
			// skipped bytes.
			Count = Min(FMaxStreamPos - FCurrBufferIndex, Count);
			FInputStream.Position = FCurrBufferIndex + Count;
			FCurrBufferIndex += Count;

			if (FSingleLoad && FDataProcessed && (FSizeLeft > 0))
			{
				FSizeLeft -= Count;
			}
		}

		/// <summary>
		/// Computes the full encoded size from the children's sizes. Without a header it is just
		/// their sum; the indefinite form adds 4 bytes. Otherwise one tag byte and the length field
		/// are added. For ML = 300 the loop shifts 300 to 1 and then to 0, so L = 3 and the result
		/// is 304.
		/// </summary>
		internal protected override long GetEncodedLen()
		{
			long result;
			long ML, L, Tmp;
			int i;
			ML = 0;
			const int t1 = 0;
            int t2 = FList.Count - 1;
			if (t1 <= t2)
			{
				int t3 = t2 + 1;
				i = 0;
				do {
					ML += (FList[i] as TElASN1CustomTag).GetEncodedLen();
					i++;
				} while(i != t3);
			}

			if (!FWriteHeader)
			{
				result = ML;
			}
			else
			{
				if (FUndefSize)
				{
					result = ML + 4;
				}
				else
				{
					// Short form: a content length up to 127 fits in the single length byte.
					if (ML <= 127)
						L = 1;
					else
					{
						// Long form: L counts the 0x8n prefix byte plus one byte per significant
						// byte of ML.
						Tmp = ML;
						L = 1;
						while (Tmp > 0)
						{
							Tmp = Tmp >> 8;
							L++;
						}
					}

					result = ML + L + 1;
				}
			}

			return result;
		}

		public TElASN1ConstrainedTag()
		{
			FList = new ArrayList();
			FStack = new ArrayList();
			// StreamAccess starts as saStoreStream.
			FStreamAccess = TSBASN1StreamAccess.saStoreStream;
		}

		/// <summary>
		/// Frees every child and both lists, and releases any buffered input. The input stream is
		/// only dereferenced here, not closed.
		/// </summary>
		public override void Destroy()
		{
			object tmpField;
			for (int i = 0, t1 = FList.Count - 1; i <= t1; i++)
			{
				tmpField = FList[i] as TElASN1CustomTag;
				FreeAndNil(ref tmpField);
			}

			tmpField = FList;
			FreeAndNil(ref tmpField);
			FList = (ArrayList)tmpField;
			tmpField = FStack;
			FreeAndNil(ref tmpField);
			FStack = (ArrayList)tmpField;

			ReleaseArray(ref FBuffer);
			FInputStream = null;
			base.Destroy();
		}

		public override bool LoadFromBuffer(byte[] Buffer)
		{
			int BufferLen = (Buffer != null) ? Buffer.Length : 0;
			// Input above G_MaxASN1BufferLength is rejected with false before any parsing; a null
			// buffer counts as length 0.
			if (BufferLen > __Global.G_MaxASN1BufferLength)
				return false; 

			FSingleLoad = false;
			FDataProcessed = false;
			TElASN1Parser cParser = new TElASN1Parser();
			try
			{
				FInputStream = null;
				cParser.OnRead += HandleASN1Read;
				cParser.OnTag += HandleASN1Tag;
				cParser.OnTagHeader += HandleASN1TagHeader;
				cParser.OnSkip += HandleASN1Skip;
				cParser.RaiseOnEOC = true;
				cParser.MaxSimpleTagLength = FMaxSimpleTagLength;
				
				// The handlers read from FBuffer, so the input is copied there and released once
				// parsing ends.
				SetLength(ref FBuffer, BufferLen);
				Move(Buffer, 0, FBuffer, 0, BufferLen);

				// Limits the parser to the copied bytes.
				cParser.MaxDataLength = BufferLen;
				FCurrBufferIndex = 0;
				bool success = true;
				try
				{
					cParser.Parse();
				}
				catch (Exception)
				{
					success = false;
				}

				ReleaseArray(ref FBuffer);

				return success;
			}
			finally
			{
				object tmpParser = cParser;
				FreeAndNil(ref tmpParser);
			}
		}

		/// <summary>
		/// Does the same as the whole-array overload, but over Count bytes starting at StartIndex.
		/// Only Count is checked against the length limit.
		/// </summary>
		public override bool LoadFromBuffer(byte[] Buffer, int StartIndex, int Count)
		{
			if (Count > __Global.G_MaxASN1BufferLength)
				return false; 

			FSingleLoad = false;
			FDataProcessed = false;
			TElASN1Parser cParser = new TElASN1Parser();
			try
			{
			    FInputStream = null;
				cParser.OnRead += HandleASN1Read;
				cParser.OnTag += HandleASN1Tag;
				cParser.OnTagHeader += HandleASN1TagHeader;
				cParser.OnSkip +=HandleASN1Skip;
				cParser.RaiseOnEOC = true;
				cParser.MaxSimpleTagLength = FMaxSimpleTagLength;
				
				SetLength(ref  FBuffer, Count);
				Move(Buffer, StartIndex, FBuffer, 0, Count);

				cParser.MaxDataLength = Count;
				FCurrBufferIndex = 0;
				bool success = true;
				try
				{
					cParser.Parse();
				}
				catch (Exception)
				{
					success = false;
				}

				ReleaseArray(ref FBuffer);

				return success;
			}
			finally
			{
				object tmpParser = cParser;
				FreeAndNil(ref tmpParser);
			}
		}

		/// <summary>
		/// Parses one element in single-load mode and returns the number of bytes consumed, taken
		/// from the cursor after parsing. It returns -1 for oversize input or a parse error, so a
		/// caller can step to the next element of a concatenated buffer.
		/// </summary>
		public int LoadFromBufferSingle(byte[] Buffer)
		{
			int BufferLen = (Buffer != null) ? Buffer.Length : 0;
			if (BufferLen > __Global.G_MaxASN1BufferLength)
				return -1; 

			FSingleLoad = true;
			FDataProcessed = false;
			FInputStream = null;
			TElASN1Parser cParser = new TElASN1Parser();
			try
			{
				cParser.OnRead += HandleASN1Read;
				cParser.OnTag += HandleASN1Tag;
				cParser.OnTagHeader += HandleASN1TagHeader;
				cParser.OnSkip += HandleASN1Skip;
				cParser.RaiseOnEOC = true;
				cParser.MaxSimpleTagLength = FMaxSimpleTagLength;
                
				SetLength(ref FBuffer, BufferLen);
				Move(Buffer, 0, FBuffer, 0, BufferLen);

				cParser.MaxDataLength = BufferLen;
				FCurrBufferIndex = 0;
				int result;
				try
				{
					cParser.Parse();
					result = (int)FCurrBufferIndex;
				}
				catch (Exception)
				{
					result = -1;
				}

				ReleaseArray(ref FBuffer);

				return result;
			}
			finally
			{
				object tmpParser = cParser;
				FreeAndNil(ref tmpParser);
			}
		}

		/// <summary>
		/// Copies the requested slice and delegates, so the count it returns is relative to
		/// StartIndex.
		/// </summary>
		public int LoadFromBufferSingle(byte[] Buffer, int StartIndex, int Count)
		{
			byte[] tmpBuf = null;
			if (Count > __Global.G_MaxASN1BufferLength)
				return -1; 

			try
			{
				tmpBuf = new byte[Count];
				Move(Buffer, StartIndex, tmpBuf, 0, Count);
				return LoadFromBufferSingle(tmpBuf);
			}
			finally 
			{
				ReleaseArray(ref tmpBuf);
			}
		}

		/// <summary>
		/// Encodes into a caller-allocated Buffer at StartIndex. If Size is too small it returns
		/// false and sets Size to the bytes needed, so the usual pattern is to call once with Size
		/// 0 and then again with a large enough buffer. On success Size is the number of bytes
		/// written.
		/// </summary>
		public override bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			bool result;
			byte[] SubBuffer = null;
			int i, ML, L, Done;
			try
			{
				Done = 0;
                // Without a header the children are simply concatenated; ML is reused as the space
                // left for each child.
                if (!FWriteHeader)
				{
					ML = 0;
					i = 0;
					const int t1 = 0;
                    int t2 = FList.Count - 1;
					if (t1 <= t2)
					{
						int t3 = t2 + 1;
						do
						{
							Done = 0;
							(FList[i] as TElASN1CustomTag).SaveToBuffer(ref SubBuffer, 0, ref Done);
							ML += Done;
							i++;
						} while(i != t3);
					}

					if (Size < ML)
					{
						Size = ML;
						result = false;
						return result;
					}

					Done = 0;
					i = 0;
					const int t4 = 0;
                    int t5 = FList.Count - 1;
					if (t4 <= t5)
					{
						int t6 = t5 + 1;
						do
						{
							ML = Size - Done;
							(FList[i] as TElASN1CustomTag).SaveToBuffer(ref Buffer, StartIndex + Done, ref ML);
							Done += ML;
							i++;
						} while(i != t6);
					}

					Size = Done;
					result = true;
				}
				else
				{
					if (FUndefSize)
					{
						result = SaveToBufferUndefSize(ref Buffer, StartIndex, ref Size);
					}
					else
					{
						ML = 0;
						i = 0;
						const int t7 = 0;
                        int t8 = FList.Count - 1;
						if (t7 <= t8)
						{
							int t9 = t8 + 1;
							do
							{
								Done = 0;
								(FList[i] as TElASN1CustomTag).SaveToBuffer(ref SubBuffer, 0, ref Done);
								ML += Done;
								i++;
							} while(i != t9);
						}

						// The length field is sized the same way as in GetEncodedLen.
						if (ML <= 127)
							L = 1;
						else
						{
							Done = ML;
							L = 1;
							while (Done > 0)
							{
								Done = Done >> 8;
								L++;
							}
						}

						if (ML + L + 1 > Size)
						{
							Size = ML + L + 1;
							result = false;
						}
						else
						{
							Buffer[StartIndex] = FTagId;
							if (ML <= 127)
								Buffer[StartIndex + 1] = (byte)ML;
							else
							{
								// The long-form prefix is 0x80 plus the number of length bytes:
								// for ML = 300, L = 3, giving 0x82.
								Buffer[StartIndex + 1] = (byte)(128 + L - 1);

								i = 2;
								const int t10 = 0;
                                int t11 = (int)L;
								if (t10 <= t11)
								{
									int t12 = t11 + 1;
									do
									{
										// Writes the length big-endian into bytes 2..L. For ML =
										// 300, byte 2 is 300 >> 8 = 0x01 and byte 3 is 300 & 0xFF
										// = 0x2C.
										Buffer[StartIndex + i] = (byte)((ML >> ((int)(L - i) * 8)) & 0xFF);
										i++;
									} while(i != t12);
								}
							}

							// Content starts after the tag byte and the L length bytes, which is
							// offset 2 in short form.
							Done = (int)L + 1;
							i = 0;
							const int t13 = 0;
                            int t14 = FList.Count - 1;
							if (t13 <= t14)
							{
								int t15 = t14 + 1;
								do
								{
									ML = Size - Done;
									(FList[i] as TElASN1CustomTag).SaveToBuffer(ref Buffer, StartIndex + Done, ref ML);
									Done += ML;
									i++;
								} while(i != t15);
							}

							Size = Done;
							result = true;
						}
					}
				}
				return result;
			}
			finally
			{
				ReleaseArray(ref SubBuffer);
			}
		}

		/// <summary>
		/// Concatenates the raw Content of every child from offset 0 of Buffer, without any tags or
		/// lengths. It returns false without changing Size if any child is constructed. If the
		/// total exceeds Size it returns false and sets Size to the total. An empty list gives true
		/// with Size 0.
		/// </summary>
		public bool SaveContentToBuffer(ref byte[] Buffer, ref int Size)
		{
			int Done = 0;
			int i;
			int L, S;
			byte[] Content;
			bool result = false;
			for (i = 0, L = Count - 1; i <= L; i++)
			{
				if (GetField(i).IsConstrained)
					return result;

				Content = (GetField(i) as TElASN1SimpleTag).Content;
				Done += (Content != null) ? Content.Length : 0;
			}

			if (Done <= Size)
			{
				Done = 0;
				for (i = 0, L = Count - 1; i <= L; i++)
				{
					Content = (GetField(i) as TElASN1SimpleTag).Content;
					S = (Content != null) ? Content.Length : 0;
					Move((GetField(i) as TElASN1SimpleTag).Content, 0, Buffer, Done, S);
					Done += S;
				}

				result = true;
			}

			Size = Done;
			return result;
		}

		/// <summary>
		/// Parses from the stream's current position. A Count of 0 limits reads to the stream's
		/// Length, taken as an absolute position; otherwise the limit is the start position plus
		/// Count. Parse errors yield false.
		/// </summary>
		public override bool LoadFromStream(Stream Stream, long Count = 0)
		{
			FSingleLoad = false;
			FDataProcessed = false;

			TElASN1Parser cParser = new TElASN1Parser();
			try
			{
				FInputStream = Stream;
				cParser.OnRead += HandleASN1ReadStream;
				cParser.OnTag += HandleASN1Tag;
				cParser.OnTagHeader += HandleASN1TagHeader;
				cParser.OnSkip += HandleASN1SkipStream;
				cParser.RaiseOnEOC = true;
				cParser.MaxSimpleTagLength = FMaxSimpleTagLength;
				
                FCurrBufferIndex = FInputStream.Position;

				if (Count == 0)
				{
					FMaxStreamPos = FInputStream.Length;
					cParser.MaxDataLength = FMaxStreamPos;
				}
				else
				{
					FMaxStreamPos = FCurrBufferIndex + Count;
					cParser.MaxDataLength = Count;
				}

			    bool success = true;
				try
				{
					cParser.Parse();
				}
				catch (Exception)
				{
					success = false;
				}
				
				return success;
			}
			finally
			{
				object tmpParser = cParser;
				FreeAndNil(ref tmpParser);
			}
		}

		/// <summary>
		/// Does the same as LoadFromStream, but sets single-load mode so the handlers stop
		/// reporting data once FDataProcessed is set and FSizeLeft runs out.
		/// </summary>
		public bool LoadFromStreamSingle(Stream Stream, long Count = 0)
		{
			FSingleLoad = true;
			FDataProcessed = false;
			TElASN1Parser cParser = new TElASN1Parser();
			try
			{
				FInputStream = Stream;

				cParser.OnRead += HandleASN1ReadStream;
				cParser.OnTag += HandleASN1Tag;
				cParser.OnTagHeader += HandleASN1TagHeader;
				cParser.OnSkip += HandleASN1SkipStream;
				cParser.RaiseOnEOC = true;
				cParser.MaxSimpleTagLength = FMaxSimpleTagLength;
				
				FCurrBufferIndex = FInputStream.Position;

				if (Count == 0)
				{
					FMaxStreamPos = FInputStream.Length;
					cParser.MaxDataLength = FMaxStreamPos;
				}
				else
				{
					FMaxStreamPos = FCurrBufferIndex + Count;
					cParser.MaxDataLength = Count;
				}

				bool success = true;
				try
				{
					cParser.Parse();
				}
				catch (Exception)
				{
					success = false;
				}

				return success;
			}
			finally 
			{
				object tmpParser = cParser;
				FreeAndNil(ref tmpParser);
			}
		}

		/// <summary>
		/// Writes the header, the children and, for the indefinite form, the two zero
		/// end-of-contents bytes. If any child has an unknown size the total cannot be computed in
		/// advance, so the indefinite form is forced even when FUndefSize is false. Without
		/// FWriteHeader only the children are written.
		/// </summary>
		public override void SaveToStream(Stream Stream)
		{
			int i;
			long ML;
			byte[] SizeBuf = null;
			try
			{
				bool UndefSize = FUndefSize;
				if (!UnknownSize())
				{
					ML = 0;
					i = 0;
					const int t1 = 0;
                    int t2 = FList.Count - 1;
					if (t1 <= t2)
					{
						int t3 = t2 + 1;
						do
						{
							ML += (FList[i] as TElASN1CustomTag).GetEncodedLen();
							i++;
						} while(i != t3);
					}
				}
				else
				{
					UndefSize = true;
					ML = 0;
				}

				if (FWriteHeader)
				{
					if (UndefSize)
					{
						SetLength(ref SizeBuf, 2);
						SizeBuf[0] = TagId;
						SizeBuf[1] = 0x80;
					}
					else
					{
						SizeBuf = ComposeHeader(ML);
					}

					Stream.Write(SizeBuf, 0, (SizeBuf != null) ? SizeBuf.Length : 0);
				}

				i = 0;
				const int t4 = 0;
                int t5 = FList.Count - 1;
				if (t4 <= t5)
				{
					int t6 = t5 + 1;
					do
					{
						(FList[i] as TElASN1CustomTag).SaveToStream(Stream);
						i++;
					} while(i != t6);
				}

				if (FWriteHeader && UndefSize)
				{
					SetLength(ref SizeBuf, 2);
					SizeBuf[0] = 0x00;
					SizeBuf[1] = 0x00;
					Stream.Write(SizeBuf, 0, 2);
				}
			}
			finally 
			{
				ReleaseArray(ref SizeBuf);
			}
		}

		/// <summary>
		/// Appends a new empty child, constructed or simple, and returns its index; the list then
		/// owns it.
		/// </summary>
		public int AddField(bool Constrained)
		{
			int result;
			TElASN1CustomTag tmpField;
			if (Constrained)
			{
				tmpField = new TElASN1ConstrainedTag();
			}
			else
			{
				tmpField = new TElASN1SimpleTag();
			}

			result = FList.Add(tmpField);
			return result;
		}

		/// <summary>
		/// An out-of-range index returns false instead of throwing.
		/// </summary>
		public bool RemoveField(int Index)
		{
			bool result;
			object tmpField;
			if ((Index < FList.Count) && (Index >= 0))
			{
				tmpField = FList[Index] as TElASN1CustomTag;
				FList.RemoveAt(Index);
				FreeAndNil(ref tmpField);
				result = true;
			}
			else
			{
				result = false;
			}

			return result;
		}

		/// <summary>
		/// An out-of-range index returns null, so callers that dereference the result must pass a
		/// valid index.
		/// </summary>
		public TElASN1CustomTag GetField(int Index)
		{
			TElASN1CustomTag result;
			if ((Index < FList.Count) && (Index >= 0))
			{
				result = FList[Index] as TElASN1CustomTag;
			}
			else
			{
				result = null;
			}

			return result;
		}

		/// <summary>
		/// Frees all children and empties FStack.
		/// </summary>
		public void Clear()
		{
			ClearList();
			FStack.Clear();
		}

		public int Count
		{
			get
			{
				int result = GetCount();
				return result;	
			}
		}
	
		/// <summary>
		/// Passed to each parser that the load methods create, so a change applies from the next
		/// load on.
		/// </summary>
		public int MaxSimpleTagLength
		{
			get 
			{
				return FMaxSimpleTagLength;
			}
			set 
			{
				FMaxSimpleTagLength = value;
			}
		}

		/// <summary>
		/// Only stored and returned here.
		/// </summary>
		public TSBASN1StreamAccess StreamAccess
		{
			get
			{
				return FStreamAccess;
			}
			set
			{
				FStreamAccess = value;
			}
		}
	} // TElASN1ConstrainedTag
}
