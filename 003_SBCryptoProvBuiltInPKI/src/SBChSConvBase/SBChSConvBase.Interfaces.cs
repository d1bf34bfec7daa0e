namespace SBChSConvBase
{
	using System;
	using System.IO;
	using System.Runtime.InteropServices;

	/// <summary>
	/// A charset as the converter drives it: decodes bytes read through its buffer to UCS code
	/// points and encodes code points into its buffer.
	/// </summary>
	public interface IPlCharset
	{
		void SetBuffer(IPlConvBuffer Value);
		string GetAliases();
		uint GetDefaultChar();
		void Reset();
		uint WriteDefaultChar();
		uint WriteFileHeader();
		uint WriteLineBegin();
		uint WriteLineEnd();
		uint WriteString(byte[] Str);
		int ConvertFromUCS(uint Char);
		int ConvertToUCS(Stream Stream, out uint Char);
		string GetDescription();
		string GetName();
	}

	/// <summary>
	/// The byte buffer between a charset and a stream. On the input side bytes read for the
	/// current character are kept until Clear, so a charset can give them back (ReturnByte) for
	/// another try; on the output side bytes are gathered until Flush.
	/// </summary>
	public interface IPlConvBuffer
	{
		byte GetByte(Stream Stream, ref bool Success);
		uint GetLong(Stream Stream, ref bool Success);
		void ReturnByte();
		void ReturnByte(byte Value);
		bool CheckString(Stream Stream, byte[] Str, int Offset);
		void Put(byte[] Data, int Offset, int Count);
		void PutByte(byte Value);
		int RevokeByte();
		void Flush(Stream Stream);
		void Clear(bool LeavePending);
		void Restart();
	}

	/// <summary>
	/// The entry type CSBChSConv.inc.cs names for a Unicode-to-multibyte table. It has no fields:
	/// GenerateBackTable keeps that table as bytes, cToMultiByteSize a code point, page first.
	/// </summary>
	public struct TPlUCSToMultiByteItem
	{
	}

	public partial class TPlCharset
	{
		public partial class MetaClass
		{
			/// <summary>
			/// A 32-bit little-endian integer at iOffset.
			/// </summary>
			protected internal virtual int IntegerFromBytes(byte[] B, int iOffset)
			{
				return B[iOffset] | (B[iOffset + 1] << 8) | (B[iOffset + 2] << 16) | (B[iOffset + 3] << 24);
			}

			/// <summary>
			/// Reads a conversion table: MaxDirectMapped, PagesCount (32-bit little-endian), then
			/// per page CharsLoIndex, CharsHiIndex, PriorPageIndex, PriorPageChar (one byte each),
			/// the 32-byte prefix bitmap, (CharsHiIndex - CharsLoIndex + 1) 16-bit little-endian
			/// chars and as many high bytes (bits 16..20 of the code point). The reverse table is
			/// left empty; the charset generates it.
			/// </summary>
			protected internal virtual TPlConversionTable MakeConversionTableFromStream(Stream Stream)
			{
				byte[] hdr = new byte[8];
				TElNativeStreamHelper.ReadBuffer(Stream, hdr, 8);
				int maxDirect = IntegerFromBytes(hdr, 0);
				int count = IntegerFromBytes(hdr, 4);
				TPlConversionPage[] pages = new TPlConversionPage[count];
				for (int p = 0; p < count; p++)
				{
					byte[] ph = new byte[4 + 32];
					TElNativeStreamHelper.ReadBuffer(Stream, ph, ph.Length);
					byte[] bits = new byte[32];
					Array.Copy(ph, 4, bits, 0, 32);
					int n = ph[1] - ph[0] + 1;
					ushort[] chars = new ushort[n];
					byte[] hi = new byte[n];
					byte[] data = new byte[n * 3];
					TElNativeStreamHelper.ReadBuffer(Stream, data, data.Length);
					for (int i = 0; i < n; i++)
					{
						chars[i] = (ushort)(data[i * 2] | (data[i * 2 + 1] << 8));
						hi[i] = data[n * 2 + i];
					}
					pages[p] = new TPlConversionPage(chars, hi, new System.Collections.BitArray(bits), ph[0], ph[1], ph[2], ph[3]);
				}
				return new TPlConversionTable(maxDirect, count, pages, 0, null);
			}
		}
	}

	public partial class TPlTableCharset
	{
		/// <summary>
		/// Builds ToSingleByte from the pages: a byte of a page that is not a prefix maps its code
		/// point back to that byte (one byte per code point for a single page, page and byte for
		/// several), followed by the charset's additional (code point low, high, byte) triples for
		/// code points still unmapped. Runs under BackGeneratorLock.
		/// </summary>
		protected internal void GenerateBackTable()
		{
			__Global.BackGeneratorLock.Enter();
			try
			{
				int width = fTable.PagesCount < 2 ? 1 : __Global.cToMultiByteSize;
				uint max = 0;
				for (int p = 0; p < fTable.PagesCount; p++)
				{
					TPlConversionPage page = fTable.Pages[p];
					for (int i = page.CharsLoIndex; i <= page.CharsHiIndex; i++)
					{
						if (page.Prefixes[i])
							continue;
						uint u = PageChar(page, i);
						if (u != 0 && u + 1 > max)
							max = u + 1;
					}
				}
				byte[] extra = GetAdditionalFromUCS();
				int extraCount = (extra != null ? extra.Length : 0) / 3;
				for (int k = 0; k < extraCount; k++)
				{
					uint u = (uint)(extra[k * 3] | (extra[k * 3 + 1] << 8));
					if (u + 1 > max)
						max = u + 1;
				}
				byte[] back = new byte[max * width];
				for (int p = 0; p < fTable.PagesCount; p++)
				{
					TPlConversionPage page = fTable.Pages[p];
					for (int i = page.CharsLoIndex; i <= page.CharsHiIndex; i++)
					{
						if (page.Prefixes[i])
							continue;
						uint u = PageChar(page, i);
						if (u == 0 || (int)u <= fTable.MaxDirectMapped)
							continue;
						if (width == 1)
						{
							if (back[u] == 0)
								back[u] = (byte)i;
						}
						else if (back[u * 2] == 0 && back[u * 2 + 1] == 0)
						{
							back[u * 2 + __Global.cToMultiByte_Page_Offset] = (byte)p;
							back[u * 2 + __Global.cToMultiByte_Char_Offset] = (byte)i;
						}
					}
				}
				for (int k = 0; k < extraCount; k++)
				{
					uint u = (uint)(extra[k * 3] | (extra[k * 3 + 1] << 8));
					if (width == 1)
					{
						if (back[u] == 0)
							back[u] = extra[k * 3 + 2];
					}
					else if (back[u * 2] == 0 && back[u * 2 + 1] == 0)
						back[u * 2 + __Global.cToMultiByte_Char_Offset] = extra[k * 3 + 2];
				}
				fTable.ToSingleByte = back;
				fTable.BackItemsCount = max;
			}
			finally
			{
				__Global.BackGeneratorLock.Leave();
			}
		}

		private static uint PageChar(TPlConversionPage Page, int Index)
		{
			int k = Index - Page.CharsLoIndex;
			uint u = Page.Chars[k];
			if (Page.HiBytes != null && Page.HiBytes.Length > k)
				u |= (uint)Page.HiBytes[k] << 16;
			return u;
		}
	}
}
