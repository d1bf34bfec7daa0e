/*
 * Encodes and decodes DER contents and headers for ASN.1 primitives: tag constants, INTEGER and
 * BOOLEAN values on TElASN1SimpleTag objects, tag-and-length headers, strings chosen by tag type,
 * and wrapping or unwrapping a value in one tag. The writers set both TagId and Content on the tag
 * passed in, while the readers look only at Content. ASN1ReadSimpleValue and
 * UnformatAttributeValue parse through TElASN1ConstrainedTag.LoadFromBuffer and use its first
 * child, and FormatAttributeValue serializes through SaveToBuffer. The two static limits are
 * shared, writable settings.
 */
using System;
using System.Text;

namespace SBASN1Tree {
	public class __Global {

		/// <summary>
		/// These are universal tag numbers as they appear in the identifier byte. SEQUENCE and SET
		/// already carry the constructed bit 0x20 (16|32=48, 17|32=49).
		/// </summary>
		public const int SB_ASN1_BOOLEAN = 1;
		public const int SB_ASN1_INTEGER = 2;
		public const int SB_ASN1_BITSTRING = 3;
		public const int SB_ASN1_OCTETSTRING = 4;
		public const int SB_ASN1_NULL = 5;
		public const int SB_ASN1_OBJECT = 6;
		public const int SB_ASN1_REAL = 9;
		public const int SB_ASN1_ENUMERATED = 10;
		public const int SB_ASN1_UTF8STRING = 12;
		public const int SB_ASN1_NUMERICSTR = 18;
		public const int SB_ASN1_PRINTABLESTRING = 19;
		public const int SB_ASN1_T61STRING = 20;
		public const int SB_ASN1_TELETEXSTRING = 20;
		public const int SB_ASN1_VIDEOTEXSTRING = 21;
		public const int SB_ASN1_IA5STRING = 22;
		public const int SB_ASN1_UTCTIME = 23;
		
		public const int SB_ASN1_GENERALIZEDTIME = 24;
		public const int SB_ASN1_GRAPHICSTRING = 25;
		public const int SB_ASN1_VISIBLESTRING = 26;
		public const int SB_ASN1_GENERALSTRING = 27;
		public const int SB_ASN1_UNIVERSALSTRING = 28;
		public const int SB_ASN1_BMPSTRING = 30;
		public const int SB_ASN1_SEQUENCE = 48;
		public const int SB_ASN1_SET = 49;
		/// <summary>
		/// Context-specific tags. The _PRIMITIVE form is 0x80 plus the tag number, and the
		/// constructed form adds 0x20. For example, [3] is 131 when primitive and 163 when
		/// constructed.
		/// </summary>
		public const int SB_ASN1_A0_PRIMITIVE = 128;
		public const int SB_ASN1_A0 = 160;
		public const int SB_ASN1_A1_PRIMITIVE = 129;
		public const int SB_ASN1_A1 = 161;
		public const int SB_ASN1_A2_PRIMITIVE = 130;
		public const int SB_ASN1_A2 = 162;
		public const int SB_ASN1_A3_PRIMITIVE = 131;
		public const int SB_ASN1_A3 = 163;
		public const int SB_ASN1_A4_PRIMITIVE = 132;
		public const int SB_ASN1_A4 = 164;
		public const int SB_ASN1_A5_PRIMITIVE = 133;
		public const int SB_ASN1_A5 = 165;
		public const int SB_ASN1_A6_PRIMITIVE = 134;
		public const int SB_ASN1_A6 = 166;
		public const int SB_ASN1_A7_PRIMITIVE = 135;
		public const int SB_ASN1_A7 = 167;
		public const int SB_ASN1_A8_PRIMITIVE = 136;
		public const int SB_ASN1_A8 = 168;
		public const int SB_ASN1_A9_PRIMITIVE = 137;
		public const int SB_ASN1_A9 = 169;
		public const int SB_ASN1_CONSTRAINED_FLAG = 32;

		/// <summary>
		/// Both limits are static and writable, so a change affects every later load in the
		/// process. LoadFromBuffer with StartIndex and Count rejects any Count above
		/// G_MaxASN1BufferLength (32 MiB) before allocating.
		/// </summary>
		public static int G_MaxASN1TreeDepth = 256;
		public static int G_MaxASN1BufferLength = 32 * 1024 * 1024;

		internal const string SEndOfStream = "End of stream reached";
		internal const string SMaxTreeDepthExceeded = "Max ASN.1 tree depth exceeded";
		internal const string SUnsupportedOperationRead = "Unsupported operation: read";

		/// <summary>
		/// Stores Buffer as non-negative INTEGER content. A first byte of 0x80 or more would read
		/// as negative, so a zero byte is prepended: {0x90,0x01} becomes {0x00,0x90,0x01}. Buffer
		/// must hold at least one byte.
		/// </summary>
		public static void asymWriteInteger(TElASN1SimpleTag Tag, byte[] Buffer) {

			byte[] encoded = null;
			try {
				if (Buffer[0] >= 0x80)
				{
					encoded = new byte[Buffer.Length + 1];
					SBUtils.__Global.Move(Buffer, 0, encoded, 1, Buffer.Length);
				}
				else
				{
					encoded = (byte[])Buffer.Clone();
				}

				Tag.TagId = (byte)(SB_ASN1_INTEGER);
				Tag.Content = encoded;
			} finally { SBUtils.__Global.ReleaseArray(ref encoded); }
		}

		/// <summary>
		/// Builds the value big-endian, starting from the last content byte and working backward,
		/// with no sign extension: {0x01,0x2C} gives 300 and {0xFF} gives 255. Null or empty
		/// content returns 0.
		/// </summary>
		public static int ASN1ReadInteger(TElASN1SimpleTag Tag) {
			int result;
			int I;
			int J;
			byte[] content;

			content = Tag.Content;

			result = 0;
			I = content?.Length ?? 0;
			J = 0;
			while ((I > 0) && (J < 5)) {
				result |= content[I - 1] << J * 8;
				I--;
				J++;
			}
			return result;
		}

		/// <summary>
		/// Uses the same scheme as ASN1ReadInteger but keeps only the last eight content bytes; any
		/// bytes before them are ignored.
		/// </summary>
		public static long ASN1ReadInteger64(TElASN1SimpleTag Tag) {
			long result;
			int I;
			int J;
			byte[] content;

			content = Tag.Content;

			result = 0;
			I = content?.Length ?? 0;
			J = 0;
			while ((I > 0) && (J < 8)) {
				result |= (long)content[I - 1] << J * 8;
				I--;
				J++;
			}
			return result;
		}

		/// <summary>
		/// Encodes Value as minimal big-endian bytes. A negative int is written as its unsigned
		/// 32-bit form behind a zero byte, so -1 gives {0x00,0xFF,0xFF,0xFF,0xFF}.
		/// </summary>
		public static void ASN1WriteInteger(TElASN1SimpleTag Tag, int Value) {
			byte[] buffer = null;
			try {
				Tag.TagId = (byte)SB_ASN1_INTEGER;
				if (Value == 0) {
					buffer = new byte[1] { 0x00 };
				} else {
					int                                                             i;
					int                                        z;
					z = 0;
					int                  ln;
					ln = 4;
					if ((uint)(Value) > 2147483647) {
						ln = 5;
						z = 1;
					}
					buffer = new byte[ln];
					if (z == 1)
						buffer[0] = 0x00;
					buffer[0 + z] = (byte)((Value >> 24) & 0xFF);
					buffer[0 + z + 1] = (byte)((Value >> 16) & 0xFF);
					buffer[0 + z + 2] = (byte)((Value >> 8) & 0xFF);
					buffer[0 + z + 3] = (byte)((Value >> 0) & 0xFF);
					// Skips leading zero bytes, then steps back one if the first kept byte has its
					// top bit set, so the content still reads as non-negative. Value is nonzero
					// here, so the loop stops on a nonzero byte. For 200, the bytes 00 00 00 C8
					// stop at index 3, step back to 2, and {0x00,0xC8} is kept.
					i = z;
					while ((i < ln) && (buffer[0 + i] == 0))
						i++;
					if (buffer[0 + i] >= 0x80)
						i--;
					if (i > z)
						buffer = SBUtils.__Global.CloneBuffer(buffer, 0 + i, ln - i);
				}
				Tag.Content = buffer;
			} finally {
				SBUtils.__Global.ReleaseBuffer(ref buffer);
			}
		}

		/// <summary>
		/// The 64-bit counterpart of ASN1WriteInteger. It writes eight big-endian bytes, adds a
		/// leading zero when the top byte exceeds 128, then trims leading zeros in the same way.
		/// </summary>
		public static void ASN1WriteInteger64(TElASN1SimpleTag Tag, long Value) {
			byte[] buffer = null;
			try {
				Tag.TagId = (byte)SB_ASN1_INTEGER;
				if (Value == 0) {
					buffer = new byte[1] { 0x00 };
				} else {
					int                                                               i;
					int                                          z;
					z = 0;
					int                  ln;
					ln = 8;
					if (((Value >> 56) & 0xFF) > 128) {
						ln = 9;
						z = 1;
					}
					buffer = new byte[ln];
					if (z == 1)
						buffer[0] = 0x00;
					buffer[0 + z + 0] = (byte)((Value >> 56) & 0xFF);
					buffer[0 + z + 1] = (byte)((Value >> 48) & 0xFF);
					buffer[0 + z + 2] = (byte)((Value >> 40) & 0xFF);
					buffer[0 + z + 3] = (byte)((Value >> 32) & 0xFF);
					buffer[0 + z + 4] = (byte)((Value >> 24) & 0xFF);
					buffer[0 + z + 5] = (byte)((Value >> 16) & 0xFF);
					buffer[0 + z + 6] = (byte)((Value >> 8) & 0xFF);
					buffer[0 + z + 7] = (byte)((Value >> 0) & 0xFF);
					i = z;
					while ((i < ln) && (buffer[0 + i] == 0))
						i++;
					if (buffer[0 + i] >= 0x80)
						i--;
					if (i > z)
						buffer = SBUtils.__Global.CloneBuffer(buffer, 0 + i, ln - i);
				}
				Tag.Content = buffer;
			} finally {
				SBUtils.__Global.ReleaseBuffer(ref buffer);
			}
		}


		/// <summary>
		/// Loads Data into a TElASN1ConstrainedTag and returns the content only when it holds
		/// exactly one primitive tag, setting TagID to that tag's id. On a parse failure, several
		/// tags or a constructed tag, it returns an empty buffer with TagID 0.
		/// </summary>
		public static byte[] ASN1ReadSimpleValue(byte[] Data, ref int TagID)
		{
			TagID = 0;
			TElASN1ConstrainedTag tag;
			byte[] value = SBUtils.__Global.EmptyBuffer();
			tag = new TElASN1ConstrainedTag();
			try {
				if (tag.LoadFromBuffer(Data)) {
					if ((tag.Count == 1) && !tag.GetField(0).IsConstrained) {
						value = (tag.GetField(0) as TElASN1SimpleTag).Content;
						TagID = tag.GetField(0).TagId;
					}
				}
			} finally {
				object o = tag;
				SBUtils.__Global.FreeAndNil(ref o); tag = (TElASN1ConstrainedTag)o;
			}
			return value;
		}

		/// <summary>
		/// Writes an identifier byte plus a definite length. Lengths up to 127 use the short form;
		/// longer ones use a count byte 0x80+n followed by n big-endian length bytes. For Len 300,
		/// L ends at 3 and the result is {Tag,0x82,0x01,0x2C}.
		/// </summary>
		public static byte[] ASN1WriteTagAndLength(int Tag, long Len)
		{
			int               L;
			long                            Z;
			if (Len <= 127)
				L = 1;
			else
			{
				L = 1;
				Z = Len;
				while (Z > 0)
				{
					Z = Z >> 8;
					L++;
				}
			}
			int i;
			byte[] result = default;
			SBUtils.__Global.SetLength(ref result, L + 1);
			result[0] = (byte)Tag;
			if (L == 1)
				result[1] = (byte)Len;
			else
			{
				result[1] = (byte)(SB_ASN1_A0_PRIMITIVE + L - 1);
				for (i = 2; i <= L; i++)
					result[0 + i] = (byte)((Len >> ((L - i) * 8)) & 0xFF);
			}
			return result;
		}

		/// <summary>
		/// Only a single 0xFF byte reads as true; empty, null, 0x01 or longer content all read as
		/// false.
		/// </summary>
		public static bool ASN1ReadBoolean(TElASN1SimpleTag Tag) {
			byte[] content = Tag.Content;

			var b = ((content?.Length ?? 0) == 1 && content[0] == 0xFF);
			return b;
		}

		public static void ASN1WriteBoolean(TElASN1SimpleTag Tag, bool Value)
		{
			Tag.TagId = (byte)SB_ASN1_BOOLEAN;
			if (Value)
			{
				Tag.Content = new byte[] { 255 };
			}
			else
			{
				Tag.Content = new byte[] { 0 };
			}
		}

		/// <summary>
		/// Decodes by tag type. The four listed character-string types and any unlisted tag are
		/// converted with StringOfBytes.
		/// </summary>
		public static string ASN1ReadString(byte[] Data, int TagId) {
			byte[] decoded;
			switch (TagId) {
				case SB_ASN1_NUMERICSTR:
				case SB_ASN1_PRINTABLESTRING:
				case SB_ASN1_IA5STRING:
				case SB_ASN1_VISIBLESTRING:
					var targetString = SBUtils.__Global.StringOfBytes(Data);
					return targetString;
				case SB_ASN1_UTF8STRING:
					
					decoded = (byte[])Data.Clone();

					var utf8string = Encoding.UTF8.GetString(decoded, 0, decoded.Length);
					return utf8string;
				case SB_ASN1_BMPSTRING:
					
					// BMPString is UTF-16. A leading FE FF or FF FE mark selects big- or
					// little-endian and is dropped; without a mark the bytes are read big-endian.
					decoded = (byte[])Data.Clone();
					if (decoded.Length >= 2 && decoded[0] == 0xFE && decoded[1] == 0xFF) {
						var decodedString = Encoding.BigEndianUnicode.GetString(decoded, 2, decoded.Length - 2);
						return decodedString;

					} else if (decoded.Length >= 2 && decoded[0] == 0xFF && decoded[1] == 0xFE) {
						var decodedString = Encoding.Unicode.GetString(decoded, 2, decoded.Length - 2);
						return decodedString;
					}
					var bigEndianEncodedString = Encoding.BigEndianUnicode.GetString(decoded, 0, decoded.Length);
					return bigEndianEncodedString;
				default:
					return SBUtils.__Global.StringOfBytes(Data);
			}

		}


		/// <summary>
		/// Wraps Value in one tag with id TagID and returns its full encoding. Result is resized to
		/// writeIndex after each SaveToBuffer, so the second call gets a buffer sized by what the
		/// first left in writeIndex, and the last resize trims the result to the bytes written.
		/// </summary>
		public static byte[] FormatAttributeValue(int TagID, byte[] Value){
			TElASN1SimpleTag attrValue = new TElASN1SimpleTag();
			attrValue.TagId = (byte)TagID;
			attrValue.Content = Value;
			int writeIndex = 0;
			byte[] Result = SBUtils.__Global.EmptyBuffer();
			SBUtils.__Global.SetLength(ref Result, writeIndex);
			attrValue.SaveToBuffer(ref Result, ref writeIndex);
			SBUtils.__Global.SetLength(ref Result, writeIndex);
			attrValue.SaveToBuffer(ref Result, ref writeIndex);
			SBUtils.__Global.SetLength(ref Result, writeIndex);
			return Result;
		}

		/// <summary>
		/// Reverses FormatAttributeValue. When Value parses to at least one tag, the first tag is
		/// re-serialized with WriteHeader off, giving its bytes without tag and length, and its id
		/// is reported. If parsing fails or finds no tags, a copy of Value is returned with TagID
		/// 0.
		/// </summary>
		public static byte[] UnformatAttributeValue(byte[] Value, out int TagID){

			TElASN1ConstrainedTag v = new TElASN1ConstrainedTag();
			try{
				if (v.LoadFromBuffer(Value)) {
					if (v.Count > 0) {
						int writeIndex = 0;
						v.GetField(0).WriteHeader = false;
						byte[] Result = default(byte[]);
						SBUtils.__Global.SetLength(ref Result, writeIndex);
						v.GetField(0).SaveToBuffer(ref Result, ref writeIndex);
						SBUtils.__Global.SetLength(ref Result, writeIndex);
						v.GetField(0).SaveToBuffer(ref Result, ref writeIndex);
						SBUtils.__Global.SetLength(ref Result, writeIndex);
						TagID = v.GetField(0).TagId;
						return Result;

					} else {
						var Result = SBUtils.__Global.CloneBuffer(Value);
						TagID = 0;
						return Result;
					}
				}  else {
					var Result = SBUtils.__Global.CloneBuffer(Value);
					TagID = 0;
					return Result;
				}
			}
			finally {
				object o = v;
				SBUtils.__Global.FreeAndNil(ref o); v = (TElASN1ConstrainedTag)o;
			}
		}
	}
}
