/*
 * Converts between Unicode code points and Japanese multi-byte encodings by combining simpler
 * sub-charsets that the mixed-charset base keeps in FCharsets. The EUC class picks a sub-charset
 * from the first byte: below 128, prefix 142, prefix 143, or any other high byte. It adds a
 * consumed prefix to the count it returns. The ISO-2022 class keeps state across calls, tracking
 * the active sub-charset and writing or reading escape strings when that changes. The concrete
 * classes supply sub-charset lists, shifts and aliases, and register themselves from their static
 * constructors.
 */
using SBConstants;
using SBChSConvBase;
using SBStrUtils;
namespace SBChSCJK
{
	/* TPlCustomEUCCharset */
	
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class TPlCustomEUCCharset : TPlMixedCharset
	{
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public class MetaClass : TPlMixedCharset.MetaClass
		{
			internal static readonly MetaClass fInstance;
			
			public MetaClass() {}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override System.Type ActualType
			{
				get
				{
					return typeof(TPlCustomEUCCharset);
				}
			}
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public override object @new()
			{
				return new TPlCustomEUCCharset();
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCustomEUCCharset(NoInit);
			}
			
			public override object @new(int Shift)
			{
				return new TPlCustomEUCCharset(Shift);
			}
		};
		
		public TPlCustomEUCCharset() {}
		
		public TPlCustomEUCCharset(bool NoInit) : base(NoInit) {}
		
		public TPlCustomEUCCharset(int Shift) : base(Shift) {}
		
		/// <summary>
		/// Forwards to sub-charset Index. Subclasses can override these three hooks to change how
		/// one sub-charset is reached without touching the prefix logic below.
		/// </summary>
		protected internal virtual int ConvertFromUCSBy(int Index, uint Char)
		{
			int result;
			result = FCharsets[Index].ConvertFromUCS(Char);
			return result;
		}
		
		protected internal virtual int ConvertToUCSBy(int Index, System.IO.Stream Stream, out uint Char)
		{
			int result;
			result = FCharsets[Index].ConvertToUCS(Stream, out Char);
			return result;
		}
		
		protected internal virtual int ConvertBufferToUCSBy(int Index, byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			int result;
			result = FCharsets[Index].ConvertBufferToUCS(Buffer, Offset, Count, IsLastChunk, out Char);
			return result;
		}
		
		/// <summary>
		/// Sub-charset 0 gets no shift, and index 1 and above get 128. TPlEUC_JP overrides
		/// this with its own table.
		/// </summary>
		protected internal override int GetCharsetShift(int Index)
		{
			int result;
			if (Index < 1)
				result = 0;
			else
				result = 128;
			return result;
		}
		
		/// <summary>
		/// Sub-charsets are tried in FCharsets order, and the first that can convert the code point
		/// wins. Index 2 is preceded by byte 142, index 3 and above by byte 143, and indexes 0 and
		/// 1 by nothing. The result is the prefix length plus the sub-charset's own count. For
		/// example, a one-byte index-2 result gives 2. The result stays -1 when no sub-charset
		/// accepts the character.
		/// </summary>
		public override int ConvertFromUCS(uint Char)
		{
			TPlCustomEUCCharset _ = this;
			int i;
			int result;
			byte[] S = new byte[1];
			i = 0;
			result = -1;
			while (true)
			{
				if (i >= FCount)
					break;
				if (FCharsets[i].CanConvert(Char))
				{
					result = 0;
					if (i == 2)
						S[0] = 142;
					else if (i > 2)
						S[0] = 143;
					else
						S[0] = 0;
					// S[0] == 0 marks "no prefix". The zero byte is never written; it only means
					// indexes 0 and 1 emit their bytes directly.
					if (S[0] != 0)
					{
						_.Buffer.Put(S, 0, 1);
						result++;
					}
					result = result + ConvertFromUCSBy(i, Char);
					break;
				}
				i++;
			}
			return result;
		}
		
		/// <summary>
		/// Reads one byte to choose a sub-charset. Bytes below 128 and ordinary high bytes are
		/// pushed back so the sub-charset sees its full sequence. After 142 or 143, only the bytes
		/// that follow are decoded, and the prefix is counted on success. Returns 0 with U+FFFD
		/// when no byte could be read.
		/// </summary>
		public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
		{
			TPlCustomEUCCharset _ = this;
			bool flag;
			int B;
			int result;
			Char = 65533u;
			flag = false;
			B = _.Buffer.GetByte(Stream, ref flag);
			if (flag)
			{
				// The FCount checks make 143 and 142 fall through to sub-charset 1 when the
				// instance has too few sub-charsets to own them.
				if ((B) < 128)
				{
					_.Buffer.ReturnByte();
					result = ConvertToUCSBy(0, Stream, out Char);
				}
				else if (FCount > 3 && B == 143)
				{
					result = ConvertToUCSBy(3, Stream, out Char);
					// On success the prefix byte is added to the count. For example, a 1-byte
					// index-2 character reports 2. On failure the prefix is returned to the buffer
					// so the caller can re-read it.
					if (result > 0)
						result++;
					else
						_.Buffer.ReturnByte();
				}
				else if (FCount > 2 && B == 142)
				{
					result = ConvertToUCSBy(2, Stream, out Char);
					if (result > 0)
						result++;
					else
						_.Buffer.ReturnByte();
				}
				else
				{
					_.Buffer.ReturnByte();
					result = ConvertToUCSBy(1, Stream, out Char);
				}
			}
			else
			{
				Char = 65533u;
				result = 0;
			}
			return result;
		}
		
		/// <summary>
		/// Buffer version of ConvertToUCS using the same byte selection. Nothing is consumed here,
		/// so a failed prefixed decode needs no push-back: it just returns the sub-charset's
		/// non-positive result. An empty range gives 0 and U+FFFD.
		/// </summary>
		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			byte B;
			int result;
			if (Count > 0)
			{
				B = Buffer[Offset];
				if ((B) < 128)
					result = ConvertBufferToUCSBy(0, Buffer, Offset, Count, IsLastChunk, out Char);
				else if (FCount > 3 && (B) == 143)
				{
					// Decodes past the prefix byte, so Offset and Count both move by one. A
					// positive result then gets 1 added for the prefix.
					result = ConvertBufferToUCSBy(3, Buffer, Offset + 1, Count - 1, IsLastChunk, out Char);
					if (result > 0)
						result++;
				}
				else if (FCount > 2 && (B) == 142)
				{
					result = ConvertBufferToUCSBy(2, Buffer, Offset + 1, Count - 1, IsLastChunk, out Char);
					if (result > 0)
						result++;
				}
				else
					result = ConvertBufferToUCSBy(1, Buffer, Offset, Count, IsLastChunk, out Char);
			}
			else
			{
				Char = 65533u;
				result = 0;
			}
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCustomEUCCharset.MetaClass.fInstance;
		}
	}
	
	/* TPlCustomISO_2022Charset */
	
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class TPlCustomISO_2022Charset : TPlMixedCharset
	{
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public class MetaClass : TPlMixedCharset.MetaClass
		{
			internal static readonly MetaClass fInstance;
			
			public MetaClass() {}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override System.Type ActualType
			{
				get
				{
					return typeof(TPlCustomISO_2022Charset);
				}
			}
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public override object @new()
			{
				return new TPlCustomISO_2022Charset();
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlCustomISO_2022Charset(NoInit);
			}
			
			public override object @new(int Shift)
			{
				return new TPlCustomISO_2022Charset(Shift);
			}
		};
		
		/// <summary>
		/// One slot per group, up to 16. Each slot holds the sub-charset currently designated into
		/// that group, and only the first FGroupsCount slots are cleared by InitGroups.
		/// </summary>
		protected internal TPlCharset[] FGroups = new TPlCharset[16 - 1 + 1];
		/// <summary>
		/// FActive is the sub-charset used for encoding and for locking-shift decoding.
		/// FActiveIndex is its position in FCharsets, and FActiveGroup is its group, or -1 when a
		/// shift still has to be written before use.
		/// </summary>
		protected internal TPlCharset FActive;
		protected internal int FActiveIndex;
		protected internal int FActiveGroup;
		protected internal int FGroupsCount;
		/// <summary>
		/// The charset used to decode the next character. A single-shift string sets it apart from
		/// FActive for one character, after which it is reset to FActive.
		/// </summary>
		protected internal TPlCharset FNextActive;
		
		public TPlCustomISO_2022Charset()
		{
			TPlCustomISO_2022Charset _ = this;
			// FGroupsCount must be set before InitGroups, which clears that many slots. Only this
			// parameterless constructor sets up group and active state; the NoInit and Shift
			// constructors leave it unset.
			FGroupsCount = GetGroupsCount();
			_.InitGroups();
			FActiveGroup = 0;
			FActiveIndex = -1;
			FActive = FCharsets[0];
			FNextActive = FActive;
		}
		
		public TPlCustomISO_2022Charset(bool NoInit) : base(NoInit) {}
		
		public TPlCustomISO_2022Charset(int Shift) : base(Shift) {}
		
		/// <summary>
		/// An empty result means the sub-charset needs no designation escape. InitGroups then
		/// treats it as preloaded in its group, and decoding never matches it.
		/// </summary>
		protected internal virtual byte[] GetCharsetDesignationString(int Index)
		{
			byte[] result;
			result = SBUtils.__Global.EmptyBuffer();
			return result;
		}
		
		protected internal virtual int GetCharsetGroup(int Index)
		{
			int result;
			SBChSConvBase.__Global.AbstractError(GetType().Name, "GetCharsetGroup");
			result = - 1;
			return result;
		}
		
		protected internal virtual int GetGroupsCount()
		{
			int result;
			result = 0;
			return result;
		}
		
		protected internal virtual byte[] GetGroupShiftString(int GroupIndex)
		{
			byte[] result;
			SBChSConvBase.__Global.AbstractError(GetType().Name, "GetGroupShiftString");
			result = SBUtils.__Global.EmptyBuffer();
			return result;
		}
		
		protected internal virtual byte[] GetGroupSingleShiftString(int GroupIndex)
		{
			byte[] result;
			result = SBUtils.__Global.EmptyBuffer();
			return result;
		}
		
		/// <summary>
		/// Clears every group, then preloads each group with the first sub-charset in FCharsets
		/// order whose designation string is empty. Later sub-charsets in the same group need their
		/// designation escape written before use.
		/// </summary>
		protected internal void InitGroups()
		{
			int i;
			i = 0;
			for (int stop = FGroupsCount - 1; i <= stop; i++)
				FGroups[i] = null;
			
			i = 0;
			for (int stop = FCount - 1; i <= stop; i++)
			{
				byte[] S = GetCharsetDesignationString(i);
				int _ = (S != null ? S.Length : 0);
				if (((_) == 0) && (FGroups[GetCharsetGroup(i)]) == null)
					FGroups[GetCharsetGroup(i)] = FCharsets[i];
			}
		}
		
		protected internal override void Reset()
		{
			base.Reset();
			FActiveGroup = 0;
			FActiveIndex = -1;
			FActive = FCharsets[0];
			FNextActive = FActive;
		}
		
		/// <summary>
		/// Re-runs InitGroups at the start of each written line, so designations from the previous
		/// line are forgotten and escapes are written again as needed.
		/// </summary>
		protected internal override uint WriteLineBegin()
		{
			TPlCustomISO_2022Charset _ = this;
			uint result;
			_.InitGroups();
			result = base.WriteLineBegin();
			return result;
		}
		
		protected internal override uint WriteLineEnd()
		{
			byte[] S = null;
			uint result;
			// If the line ends outside group 0, group 0's shift string is written first. FActive
			// is cleared so the next character's sub-charset is found by a fresh search rather
			// than assumed.
			if (FActiveGroup != 0)
			{
				S = GetGroupShiftString(0);
				WriteString(S);
				FActiveGroup = 0;
				FActiveIndex = 0;
				FActive = null;
			}
			result = base.WriteLineEnd();
			SBUtils.__Global.ReleaseArray(ref S);
			return result;
		}
		
		/// <summary>
		/// Encoding goes in up to three steps: choose a sub-charset, write its designation if its
		/// group holds a different one, then write a shift if its group is not active. The result
		/// counts escape bytes plus the character bytes, or is -1 when nothing can convert the code
		/// point.
		/// </summary>
		public override int ConvertFromUCS(uint Char)
		{
			byte[] SDesignation = null;
			byte[] SSingle = null;
			int i;
			int G;
			int result;
			G = FActiveGroup;
			i = FActiveIndex;
			TPlCharset Charset;
			// Staying with FActive when it can convert avoids escapes for runs of characters from
			// one sub-charset. On this path i and G are FActive's recorded index and group.
			if (FActive != null && FActive.CanConvert(Char))
				Charset = FActive;
			else
			{
				i = 0;
				Charset = null;
				while (i < FCount)
				{
					if (FCharsets[i].CanConvert(Char))
					{
						G = GetCharsetGroup(i);
						Charset = FCharsets[i];
						break;
					}
					i++;
				}
			}
			if (Charset != null)
			{
				result = 0;
				// Designation alone activates the group only when the group has neither shift
				// form. Otherwise FActiveGroup becomes -1, so the next block always writes the
				// group's shift string.
				if ((object) FGroups[G] != (object) Charset)
				{
					SDesignation = GetCharsetDesignationString(i);
					WriteString(SDesignation);
					FActive = Charset;
					if ((GetGroupShiftString(G)?.Length ?? 0) == 0 && (GetGroupSingleShiftString(G)?.Length ?? 0) == 0)
						FActiveGroup = G;
					else
						FActiveGroup = -1;
					FActiveIndex = i;
					FGroups[G] = Charset;
					result = result + (SDesignation != null ? SDesignation.Length : 0);
				}
				// A group with only a single-shift string gets that string before this one
				// character, and the active state is left unchanged. Otherwise the locking shift
				// string is written and the group becomes active. For example, in TPlISO_2022_JP,
				// going from index 0 to index 2 writes group 2's string and then the character.
				if (G != FActiveGroup)
				{
					SSingle = GetGroupSingleShiftString(G);
					SDesignation = GetGroupShiftString(G);
					if ((SDesignation != null ? SDesignation.Length : 0) == 0 && (SSingle != null ? SSingle.Length : 0) > 0)
					{
						WriteString(SSingle);
						result = result + (SSingle != null ? SSingle.Length : 0);
					}
					else
					{
						WriteString(SDesignation);
						FActive = Charset;
						FActiveGroup = G;
						FActiveIndex = i;
						FGroups[G] = Charset;
						result = result + (SDesignation != null ? SDesignation.Length : 0);
					}
				}
				result = result + Charset.ConvertFromUCS(Char);
			}
			else
				result = -1;
			SBUtils.__Global.ReleaseArrays(ref SDesignation, ref SSingle);
			return result;
		}
		
		/// <summary>
		/// Returns true only if a non-empty Str matches Buffer byte for byte from Offset. An empty
		/// Str never matches, so empty escape strings cannot be recognised. Callers first check
		/// that Str fits within Count.
		/// </summary>
		private bool MatchesAt(byte[] Str, byte[] Buffer, int Offset)
		{
			int i;
			bool result = false;
			if ((Str != null ? Str.Length : 0) <= 0)
				return result;
			i = 0;
			while (i < (Str != null ? Str.Length : 0) && Str[i] == Buffer[Offset + i])
				i++;
			if (i == (Str != null ? Str.Length : 0))
				result = true;
			return result;
		}
		
		/// <summary>
		/// Escape strings are tested first in a fixed order: designation strings, then each group's
		/// shift string, then its single-shift string. A match consumes the escape and returns its
		/// length with Char set to 65535, so callers can tell a control sequence apart from a
		/// decoded character.
		/// </summary>
		public override int ConvertToUCS(System.IO.Stream Stream, out uint Char)
		{
			TPlCustomISO_2022Charset _ = this;
			int i;
			byte[] S = null;
			int result;
			result = 0;
			Char = 65533u;
			i = 0;
			while (true)
			{
				if (i >= FCount)
					break;
				S = GetCharsetDesignationString(i);
				if (_.Buffer.CheckString(Stream, S, 0))
				{
					// A designation both fills its group and makes that sub-charset active for
					// decoding.
					FGroups[GetCharsetGroup(i)] = FCharsets[i];
					FActive = FCharsets[i];
					FNextActive = FActive;
					Char = 65535u;
					result = (S != null ? S.Length : 0);
					break;
				}
				i++;
			}
			if (result == 0)
			{
				i = 0;
				while (true)
				{
					if (i >= FGroupsCount)
						break;
					S = GetGroupShiftString(i);
					if (_.Buffer.CheckString(Stream, S, 0))
					{
						Char = 65535u;
						FActive = FGroups[i];
						FNextActive = FActive;
						result = (S != null ? S.Length : 0);
						break;
					}
					S = GetGroupSingleShiftString(i);
					if (_.Buffer.CheckString(Stream, S, 0))
					{
						Char = 65535u;
						// A single-shift string changes only FNextActive, so the group is used for
						// the next character alone.
						FNextActive = FGroups[i];
						result = (S != null ? S.Length : 0);
						break;
					}
					i++;
				}
			}
			if (result == 0)
			{
				// Decodes with FNextActive, then restores it to FActive, which ends any
				// single-shift effect after one character.
				result = FNextActive.ConvertToUCS(Stream, out Char);
				if ((object) FNextActive != (object) FActive)
					FNextActive = FActive;
			}
			SBUtils.__Global.ReleaseArray(ref S);
			return result;
		}
		
		/// <summary>
		/// Buffer version of ConvertToUCS with the same matching order and state updates. Length
		/// checks against Count stop an escape from being matched past the end of the supplied
		/// range.
		/// </summary>
		public override int ConvertBufferToUCS(byte[] Buffer, int Offset, int Count, bool IsLastChunk, out uint Char)
		{
			TPlCustomISO_2022Charset _ = this;
			int i;
			byte[] S = null;
			int result;
			result = 0;
			Char = 65533u;
			i = 0;
			while (true)
			{
				if (i >= FCount)
					break;
				S = GetCharsetDesignationString(i);
				if ((S != null ? S.Length : 0) <= Count && _.MatchesAt(S, Buffer, Offset))
				{
					FGroups[GetCharsetGroup(i)] = FCharsets[i];
					FActive = FCharsets[i];
					FNextActive = FActive;
					Char = 65535u;
					result = (S != null ? S.Length : 0);
					break;
				}
				i++;
			}
			if (result == 0)
			{
				i = 0;
				while (true)
				{
					if (i >= FGroupsCount)
						break;
					S = GetGroupShiftString(i);
					if ((S != null ? S.Length : 0) <= Count && _.MatchesAt(S, Buffer, Offset))
					{
						Char = 65535u;
						FActive = FGroups[i];
						FNextActive = FActive;
						result = (S != null ? S.Length : 0);
						break;
					}
					S = GetGroupSingleShiftString(i);
					if ((S != null ? S.Length : 0) <= Count && _.MatchesAt(S, Buffer, Offset))
					{
						Char = 65535u;
						FNextActive = FGroups[i];
						result = (S != null ? S.Length : 0);
						break;
					}
					i++;
				}
			}
			if (result == 0)
			{
				result = FNextActive.ConvertBufferToUCS(Buffer, Offset, Count, IsLastChunk, out Char);
				if ((object) FNextActive != (object) FActive)
					FNextActive = FActive;
			}
			SBUtils.__Global.ReleaseArray(ref S);
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlCustomISO_2022Charset.MetaClass.fInstance;
		}
	}
	
	/* TPlShiftJISCode */
	
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class TPlShiftJISCode : TPlConvertingCharset
	{
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public class MetaClass : TPlConvertingCharset.MetaClass
		{
			internal static readonly MetaClass fInstance;
			
			public MetaClass() {}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override System.Type ActualType
			{
				get
				{
					return typeof(TPlShiftJISCode);
				}
			}
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public override object @new()
			{
				return new TPlShiftJISCode();
			}
			
			public override object @new(int Shift)
			{
				return new TPlShiftJISCode(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlShiftJISCode(NoInit);
			}
		};
		
		public TPlShiftJISCode() {}
		
		public TPlShiftJISCode(int Shift) : base(Shift) {}
		
		public TPlShiftJISCode(bool NoInit) : base(NoInit) {}

		/// <summary>
		/// Turns a pair with both bytes in the 33-based range into the two-byte code. Two source
		/// rows share one lead byte, and the odd row's cells are shifted up by 94. For example,
		/// (48,33) gives B1=15, B2=94, then C1=7+129=136, C2=94+65=159. Lead bytes jump to base 193
		/// from the 31st merged row, and trail values of 63 and above skip byte 127.
		/// </summary>
		protected internal override void ConvertFrom(ref int C1, ref int C2)
		{
			int B1 = C1 - 33;
			int B2 = ((((B1) & 1)) * 94 + (C2 - 33));
			B1 = ((B1) >> 1);
			if ((B1) < 31)
				C1 = B1 + 129;
			else
				C1 = B1 + 193;
			if (B2 < 63)
				C2 = B2 + 64;
			else
				C2 = B2 + 65;
		}
		
		/// <summary>
		/// Inverse of ConvertFrom. Tracing (136,159): B1=7, B2=94, C1=47, and because B2 reaches 94
		/// the odd row is chosen, giving C1=48, C2=33.
		/// </summary>
		protected internal override void ConvertTo(ref int C1, ref int C2)
		{
			int B1 = C1;
			int B2 = C2;
			if (B1 < 224)
				B1 -= 129;
			else
				B1 -= 193;
			if (B2 < 128)
				B2 -= 64;
			else
				B2 -= 65;
			C1 = B1 * 2 + 33;
			if (B2 >= 94)
			{
				C1++;
				B2 -= 94;
			}
			C2 = B2 + 33;
		}
		
		/// <summary>
		/// The arithmetic in ConvertFrom and ConvertTo maps codes of this base charset.
		/// </summary>
		protected internal override TPlCharset.MetaClass GetBaseCharsetClass()
		{
			TPlCharset.MetaClass result;
			result = csJIS_0208.TPlJIS_0208.MetaClass.Instance;
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlShiftJISCode.MetaClass.fInstance;
		}
	}
	
	/* TPlShiftJIS */
	
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class TPlShiftJIS : TPlMixedCharset
	{
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public class MetaClass : TPlMixedCharset.MetaClass
		{
			internal static readonly MetaClass fInstance;
			
			public MetaClass() {}
			
			public static MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override System.Type ActualType
			{
				get
				{
					return typeof(TPlShiftJIS);
				}
			}
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public override object @new()
			{
				return new TPlShiftJIS();
			}
			
			public override object @new(int Shift)
			{
				return new TPlShiftJIS(Shift);
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlShiftJIS(NoInit);
			}
		};
		
		private static readonly TPlCharset.MetaClass[] ShiftJISCharsets;
		
		public TPlShiftJIS() {}
		
		public TPlShiftJIS(int Shift) : base(Shift) {}
		
		public TPlShiftJIS(bool NoInit) : base(NoInit) {}
		
		/// <summary>
		/// The sub-charset list must be assigned before RegisterCharset, since registration is what
		/// exposes the type by its aliases. Both happen the first time the class is touched.
		/// </summary>
		static TPlShiftJIS()
		{
			ShiftJISCharsets = new TPlCharset.MetaClass[]{csShiftJIS.TPlShiftJISData.MetaClass.Instance, TPlShiftJISCode.MetaClass.Instance, TPlISO_8859_1.MetaClass.Instance};
			SBChSConvBase.__Global.RegisterCharset(TPlShiftJIS.MetaClass.Instance as TPlCharset.MetaClass);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			TPlCharset.MetaClass result;
			result = ShiftJISCharsets[Index];
			return result;
		}
		
		protected internal override int GetCharsetsCount()
		{
			int result;
			result = 3;
			return result;
		}
		
		/// <summary>
		/// All three sub-charsets get a shift of 0, unlike the EUC default of 128 for every index
		/// above 0.
		/// </summary>
		protected internal override int GetCharsetShift(int Index)
		{
			int result;
			result = 0;
			return result;
		}
		
		protected internal override string GetAliases()
		{
			string result;
			result = "shift_jis,csShiftJIS,csWindows31J,ms_Kanji,shift-jis,x-ms-cp932,x-sjis,cp932,932";
			return result;
		}
		
		public override string GetCategory()
		{
			string result;
			result = "Japanese";
			return result;
		}
		
		public override string GetDescription()
		{
			string result;
			result = "Japanese (Shift-JIS)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlShiftJIS.MetaClass.fInstance;
		}
	}
	
	/* TPlEUC_JP */
	
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class TPlEUC_JP : TPlCustomEUCCharset
	{
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public new class MetaClass : TPlCustomEUCCharset.MetaClass
		{
			internal static readonly new MetaClass fInstance;
			
			public MetaClass() {}
			
			public static new MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override System.Type ActualType
			{
				get
				{
					return typeof(TPlEUC_JP);
				}
			}
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public override object @new()
			{
				return new TPlEUC_JP();
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlEUC_JP(NoInit);
			}
			
			public override object @new(int Shift)
			{
				return new TPlEUC_JP(Shift);
			}
		};
		
		private static readonly TPlCharset.MetaClass[] EUCJPCharsets;
		private static readonly int[] EUCJPShifts;
		
		static TPlEUC_JP()
		{
			// Index order matches the EUC prefix rules: 0 for bytes below 128, 1 for other high
			// bytes, 2 after byte 142 and 3 after byte 143.
			EUCJPCharsets = new TPlCharset.MetaClass[]{csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0212.TPlJIS_0212.MetaClass.Instance};
			// Replaces the base rule, which would give index 2 a shift of 128. Here index 2,
			// reached after byte 142, gets 0 like index 0.
			EUCJPShifts = new int[]{0, 128, 0, 128};
			SBChSConvBase.__Global.RegisterCharset(TPlEUC_JP.MetaClass.Instance as TPlCharset.MetaClass);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			TPlCharset.MetaClass result;
			result = EUCJPCharsets[Index];
			return result;
		}
		
		protected internal override int GetCharsetsCount()
		{
			int result;
			result = 4;
			return result;
		}
		
		protected internal override int GetCharsetShift(int Index)
		{
			int result;
			result = EUCJPShifts[Index];
			return result;
		}
		
		protected internal override string GetAliases()
		{
			string result;
			result = "euc-jp,csEUCPkdFmtJapanese,Extended_UNIX_Code_Packed_Format_for_Japanese,x-euc,x-euc-jp,51932";
			return result;
		}

		public override string GetCategory()
		{
			string result;
			result = "Japanese";
			return result;
		}
		
		public override string GetDescription()
		{
			string result;
			result = "Japanese (EUC)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlEUC_JP.MetaClass.fInstance;
		}
		
		public TPlEUC_JP() {}

		public TPlEUC_JP(bool NoInit) : base(NoInit) {}
		
		public TPlEUC_JP(int Shift) : base(Shift) {}
	}
	
	/* TPlISO_2022_JP */
	
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class TPlISO_2022_JP : TPlCustomISO_2022Charset
	{
		[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
		public new class MetaClass : TPlCustomISO_2022Charset.MetaClass
		{
			internal static readonly new MetaClass fInstance;
			
			public MetaClass() {}
			
			public static new MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}
			
			public override System.Type ActualType
			{
				get
				{
					return typeof(TPlISO_2022_JP);
				}
			}
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			public override object @new()
			{
				return new TPlISO_2022_JP();
			}
			
			public override object @new(bool NoInit)
			{
				return new TPlISO_2022_JP(NoInit);
			}
			
			public override object @new(int Shift)
			{
				return new TPlISO_2022_JP(Shift);
			}
		};
		
		private static readonly TPlCharset.MetaClass[] ISO2022JPCharsets;
		private static readonly TBufferTypeConst[] ISO2022JPShiftStrings;
		
		static TPlISO_2022_JP()
		{
			// Indexes 2 and 3 use the same class with different shift strings. When encoding, the
			// search in ConvertFromUCS reaches index 2 first, so index 3's string is only read,
			// never chosen when no sub-charset is active.
			ISO2022JPCharsets = new TPlCharset.MetaClass[]{TPlASCII.MetaClass.Instance, csJIS_0201.TPlJIS_0201.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance, csJIS_0208.TPlJIS_0208.MetaClass.Instance};
			// Escape strings for groups 0 to 3 in the same order as the sub-charset list. No
			// designation strings are overridden, so InitGroups preloads every group, and
			// switching sub-charsets writes only these shift strings.
			ISO2022JPShiftStrings = new TBufferTypeConst[]{(TBufferTypeConst)"\u001B(B", (TBufferTypeConst)"\u001B(J", (TBufferTypeConst)"\u001B$B", (TBufferTypeConst)"\u001B$@"};
			SBChSConvBase.__Global.RegisterCharset(TPlISO_2022_JP.MetaClass.Instance as TPlCharset.MetaClass);
		}
		
		protected internal override TPlCharset.MetaClass GetCharsetClass(int Index)
		{
			TPlCharset.MetaClass result;
			result = ISO2022JPCharsets[Index];
			return result;
		}
		
		protected internal override int GetCharsetsCount()
		{
			int result;
			result = 4;
			return result;
		}

		/// <summary>
		/// Each sub-charset has its own group, so the group count equals the sub-charset count.
		/// </summary>
		protected internal override int GetCharsetGroup(int Index)
		{
			int result;
			result = Index;
			return result;
		}

		protected internal override int GetGroupsCount()
		{
			int result;
			result = 4;
			return result;
		}

		protected internal override byte[] GetGroupShiftString(int GroupIndex)
		{
			byte[] result;
			result = (byte[])ISO2022JPShiftStrings[GroupIndex];
			return result;
		}
		
		protected internal override string GetAliases()
		{
			string result;
			result = "iso-2022-jp,csISO2022JP,_iso-2022-jp$SIO,_iso-2022-jp$ESC,50221,50222,50220";
			return result;
		}
		
		public override string GetCategory()
		{
			string result;
			result = "Japanese";
			return result;
		}
		
		public override string GetDescription()
		{
			string result;
			result = "Japanese (ISO-2022-JP)";
			return result;
		}
		
		public override TPlCharset.MetaClass GetMetaClass()
		{
			return TPlISO_2022_JP.MetaClass.fInstance;
		}
		
		public TPlISO_2022_JP() {}

		public TPlISO_2022_JP(bool NoInit) : base(NoInit) {}

		public TPlISO_2022_JP(int Shift) : base(Shift) {}
	}
}
