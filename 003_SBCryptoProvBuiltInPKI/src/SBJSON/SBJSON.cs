/*
 * Parses JSON text into a tree of entities and writes such a tree back out as compact or indented
 * text. The byte-buffer reader looks at the first bytes for zero-byte patterns, rejects those
 * encodings, and decodes the rest as UTF-8. The string reader then skips whitespace, picks an
 * object or array root from the first character, and calls that root's Read. Each nested Read
 * moves one shared Index forward through the text and stops at an inclusive LastIndex. Values keep
 * a type tag plus a text form, and arrays keep a plain item array. The byte and stream writers
 * encode the text output as UTF-8.
 */
namespace SBJSON
{
	using System;
	using SBStrUtils;
	using SBUtils;
	using System.Text;
	using System.IO;
	using System.Globalization;

	public class __Global
	{
		/// <summary>
		/// Throws on null or empty text. InputEnd becomes the inclusive last position, and every
		/// nested Read checks against that same bound as it moves Index forward.
		/// </summary>
		public static TElJsonEntity Read(string Text)
		{
			int InputEnd;
			int Index;
			TElJsonEntity Result;
			if (Text != null) { InputEnd=Text.Length; } else { InputEnd=0; }
			if (InputEnd == 0)
			{
				throw new EElJsonError(SInvalidJsonTextFormat);
			}
			Index = 0;
			InputEnd = InputEnd - 1;
			SkipWhitespaces(Text, ref Index, InputEnd);
			// Rejects text that is all whitespace, or whose first non-whitespace character is the
			// final one. For example, "  [" gives InputEnd 2, and Index stops at 2.
			if (Index >= InputEnd)
			{
				throw new EElJsonError(SInvalidJsonTextFormat);
			}
			// Only an object or an array may be the root. A bare value such as "5" throws here,
			// and the error reports the character and its position.
			if (Text[Index] == '{')
			{
				Result = new TElJsonObject();
			}
			else
				if (Text[Index] == '[')
				{
					Result = new TElJsonArray();
				}
				else
				{
					throw new EElJsonError(String.Format(SInvalidCharacter, Text[Index], Index));
				}
			try
			{
				Result.Read(Text, ref Index, InputEnd);
			}
			catch (System.Exception)
			{
				// The partly built root is freed before the error is rethrown, so the caller never
				// gets a half-filled tree.
				object Bfr;

				Bfr=Result;
				SBUtils.__Global.FreeAndNil(ref Bfr);
				Result=(TElJsonEntity)(Bfr);
				throw;
			}
			return Result;
		}

		/// <summary>
		/// Parses the whole buffer.
		/// </summary>
		public static TElJsonEntity Read(byte[] Buffer)
		{
			var Result = Read(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
			return Result;
		}

		/// <summary>
		/// Length is first cut back to the end of the buffer. The first two bytes, and the first
		/// four in one case, decide the encoding: 00 00 throws UTF-32BE, 00 7B throws UTF-16BE, 7B
		/// 00 00 00 throws UTF-32LE, and 7B 00 22 00 throws UTF-16LE. Only when both of the first
		/// two bytes are non-zero is the slice decoded as UTF-8 and parsed.
		/// </summary>
		public static TElJsonEntity Read(byte[] Buffer, int StartIndex, int Length)
		{
			string Input;
			TElJsonEntity Result;
			byte[] CBfr = null;
			if ((StartIndex + Length) > Buffer.Length)
			{
				Length = Buffer.Length - StartIndex;
			}
			// The encoding check needs at least two bytes.
			if (Length < 2)
			{
				throw new EElJsonError(SInvalidJsonTextFormat);
			}
			var b0 = Buffer[StartIndex];
			var b1 = Buffer[StartIndex + 1];
			if (b0 == 0 && b1 == 0)
			{
				throw new EElJsonError(String.Format(SUnsupportedEncoding, "UTF-32BE"));
			}
			if (b0 == 0 && b1 != 0)
			{
				throw new EElJsonError(String.Format(SUnsupportedEncoding, "UTF-16BE"));
			}
			if (b0 != 0 && b1 == 0)
			{
				if (Length < 4)
				{
					throw new EElJsonError(SInvalidJsonTextFormat);
				}
				var b2 = Buffer[StartIndex + 2];
				var b3 = Buffer[StartIndex + 3];
				if (b2 == 0 && b3 == 0)
				{
					throw new EElJsonError(String.Format(SUnsupportedEncoding, "UTF-32LE"));
				}
				// After a non-zero, zero start, the pattern non-zero, zero is taken as UTF-16LE.
				// Any other pattern is reported as unknown.
				if (b2 == 0 || b3 != 0)
				{
					throw new EElJsonError(SUnknownEncoding);
				}
				else
				{
					throw new EElJsonError(String.Format(SUnsupportedEncoding, "UTF-16LE"));
				}
			}
			else
			{
				// Copies the slice into a temporary buffer so that only Length bytes are decoded.
				// The buffer is released before the text is parsed.
				SBUtils.__Global.SetLength(ref CBfr, Length);
				SBUtils.__Global.Move(Buffer, StartIndex, CBfr, 0, Length);
				Input = SBStrUtils.__Global.UTF8ToStr(CBfr);
				SBUtils.__Global.ReleaseBuffer(ref CBfr);
				Result = Read(Input);
			}
			return Result;
		}

		/// <summary>
		/// Writes compact text with no line breaks. The root must be an object or an array.
		/// </summary>
		public static string Write(TElJsonEntity Entity)
		{
			string Result;
			if (!((Entity is TElJsonObject) | (Entity is TElJsonArray)))
			{
				throw new EElJsonError(String.Format(SInvalidRoot, Entity.GetType().FullName));
			}
			// With WrapLines false, the indent character and counts are not used.
			Result = Entity.Write(false, (char)(0), 0, 0);
			return Result;
		}

		public static string Write(TElJsonEntity Entity, char IndentChar, int CharsPerIndentLevel)
		{
			string Result;
			if (!((Entity is TElJsonObject) | (Entity is TElJsonArray)))
			{
				throw new EElJsonError(String.Format(SInvalidRoot, Entity.GetType().FullName));
			}
			// CharsPerIndentLevel is narrowed to a byte, so 256 becomes 0 and 300 becomes 44.
			Result = Entity.Write(true, IndentChar, (byte)(CharsPerIndentLevel), 0);
			return Result;
		}

		/// <summary>
		/// Writes the compact UTF-8 bytes into Buffer at StartIndex and returns how many bytes were
		/// written. The buffer grows only when too short: a 10-byte buffer with StartIndex 8 and 5
		/// bytes of output becomes 13 bytes. Bytes outside the written range are left as they were.
		/// </summary>
		public static int Write(TElJsonEntity Entity, ref byte[] Buffer, int StartIndex)
		{
			byte[] OutBfr;
			int Count;
			int Result;
			OutBfr = SBStrUtils.__Global.StrToUTF8(SBJSON.__Global.Write(Entity));
			if (OutBfr != null) { Count=OutBfr.Length; } else { Count=0; }
			Result = Count;
			if ((Count + StartIndex) > ((Buffer != null) ? Buffer.Length : 0))
			{
				SBUtils.__Global.SetLength(ref Buffer, StartIndex + Count);
			}
			SBUtils.__Global.Move(OutBfr, 0, Buffer, StartIndex, Count);
			SBUtils.__Global.ReleaseBuffer(ref OutBfr);
			return Result;
		}

		/// <summary>
		/// Same as the compact buffer overload, but with indented output.
		/// </summary>
		public static int Write(TElJsonEntity Entity, char IndentChar, int CharsPerIndentLevel, ref byte[] Buffer, int StartIndex)
		{
			byte[] OutBfr;
			int Count;
			int Result;
			OutBfr = SBStrUtils.__Global.StrToUTF8(SBJSON.__Global.Write(Entity, IndentChar, CharsPerIndentLevel));
			if (OutBfr != null) { Count=OutBfr.Length; } else { Count=0; }
			Result = Count;
			if ((Count + StartIndex) > ((Buffer != null) ? Buffer.Length : 0))
			{
				SBUtils.__Global.SetLength(ref Buffer, StartIndex + Count);
			}
			SBUtils.__Global.Move(OutBfr, 0, Buffer, StartIndex, Count);
			SBUtils.__Global.ReleaseBuffer(ref OutBfr);
			return Result;
		}

		/// <summary>
		/// Writes the compact UTF-8 bytes at the stream's current position and returns the byte
		/// count. The stream is neither flushed nor closed here.
		/// </summary>
		public static int Write(TElJsonEntity Entity, System.IO.Stream Stream)
		{
			byte[] OutBfr;
			int Result;
			int Count;
			OutBfr = SBStrUtils.__Global.StrToUTF8(SBJSON.__Global.Write(Entity));
			if (OutBfr != null) { Count=OutBfr.Length; } else { Count=0; }
			Result = Count;
			Stream.Write(OutBfr, 0, Count);
			SBUtils.__Global.ReleaseBuffer(ref OutBfr);
			return Result;
		}

		public static int Write(TElJsonEntity Entity, char IndentChar, int CharsPerIndentLevel, System.IO.Stream Stream)
		{
			byte[] OutBfr;
			int Result;
			int Count;
			OutBfr = SBStrUtils.__Global.StrToUTF8(SBJSON.__Global.Write(Entity, IndentChar, CharsPerIndentLevel));
			if (OutBfr != null) { Count=OutBfr.Length; } else { Count=0; }
			Result = Count;
			Stream.Write(OutBfr, 0, Count);
			SBUtils.__Global.ReleaseBuffer(ref OutBfr);
			return Result;
		}

		/// <summary>
		/// The invariant culture is read-only, so it is cloned before the decimal separator is set.
		/// The result is kept in JsonCulture for every number conversion in this file.
		/// </summary>
		internal static System.Globalization.CultureInfo InitJsonCulture()
		{
			System.Globalization.CultureInfo Result;
			Result = (CultureInfo.InvariantCulture.Clone() as CultureInfo);
			Result.NumberFormat.NumberDecimalSeparator = ".";
			return Result;
		}

		/// <summary>
		/// Uses the default general format with JsonCulture: 1.5 becomes "1.5", and 1e21 becomes
		/// "1E+21".
		/// </summary>
		internal static String NumberToStr(double N)
		{
			string Result;
			Result = N.ToString(JsonCulture);
			return Result;
		}

		/// <summary>
		/// Uses double.Parse's default number styles and throws FormatException on text that is not
		/// a number. GetAsNumber relies on this when it converts string values.
		/// </summary>
		internal static double StrToNumber(string S)
		{
			double Result;
			Result = double.Parse(S, JsonCulture);
			return Result;
		}

		/// <summary>
		/// NumberStyles.Float allows a sign, a decimal point, an exponent and surrounding
		/// whitespace, but no thousands separator. So "-1.5e3" gives -1500, while "1,000" returns
		/// false. N stays 0 on failure.
		/// </summary>
		internal static bool TryStrToNumber(string S, out double N)
		{
			bool Result;
			N = 0;
			try
			{
				N = double.Parse(S, System.Globalization.NumberStyles.Float, JsonCulture); Result = true;
			}
			catch (System.Exception)
			{
				Result = false;
			}
			return Result;
		}

		/// <summary>
		/// Parses hexadecimal digits with no prefix or sign, then truncates the result to a char.
		/// For example, "00e9" gives 0xE9. Callers pass exactly four digits, so the value fits in a
		/// char.
		/// </summary>
		internal static bool TryStrToChar(string S, out char C)
		{
			int i;
			bool Result;
			i = 0;
			C = (char)(0);
			try
			{
				i = int.Parse(S, (System.Globalization.NumberStyles)((System.Globalization.NumberStyles.AllowHexSpecifier | System.Globalization.NumberStyles.AllowLeadingWhite) | System.Globalization.NumberStyles.AllowTrailingWhite)); Result = true;
			}
			catch (System.Exception)
			{
				Result = false;
			}
			if (Result)
			{
				C = (char)(i);
			}
			return Result;
		}

		/// <summary>
		/// True for every character from space upward except '"' and '\\'. Control characters below
		/// space also return false, so QuoteString escapes them.
		/// </summary>
		internal static bool AllowedChar(char C)
		{
			bool Result;
			Result = (!((((((C == ' ') | (C == '!')) | ((C >= '#') && (C <= '[')))) | ((C >= ']') && (true))))) ? false : true;
			return Result;
		}

		internal static string QuoteString(string S)
		{
			StringBuilder Output;
			int LastIndex;
			int I;
			string Result;
			Output = new StringBuilder("\"");
			I = 0;
			if (S != null) { LastIndex=S.Length; } else { LastIndex=0; }
			LastIndex = LastIndex - 1;
			// The loop runs only for a non-empty string. LastIndex is then turned into an
			// exclusive bound for the do-while test.
			if (I <= LastIndex)
			{
				LastIndex = LastIndex + 1;
				do
				{
					if (AllowedChar(S[I]))
					{
						Output.Append(S[I]);
					}
					else
						switch ((char)(S[I]))
						{
							case (char)(0x0008):
								Output.Append("\\b");
								break;
							case (char)(0x0009):
								Output.Append("\\t");
								break;
							case (char)(0x000a):
								Output.Append("\\n");
								break;
							case (char)(0x000c):
								Output.Append("\\f");
								break;
							case (char)(0x000d):
								Output.Append("\\r");
								break;
							case '"':
								Output.Append("\\\"");
								break;
							case '/':
								Output.Append("\\/");
								break;
							case '\\':
								Output.Append("\\\\");
								break;
							default:
								if (((((((S[I] >= 0x0000) && (S[I] <= 0x0007)) || (S[I] == 0x000b)) || ((S[I] >= 0x000e) && (S[I] <= 0x001f))))))
								{
									Output.Append(@"\u");
									Output.Append(SBUtils.__Global.IntToHex(S[I], 4));
								}
								break;
						}
					I=I + 1;
				}
				while (!(I == LastIndex));
			}
			Output.Append('"');
			Result = Output.ToString();
			return Result;
		}

		/// <summary>
		/// Index must point at the opening quote, and on return it sits just after the closing
		/// quote. Escapes are decoded, and other characters are copied as they are. Reaching
		/// LastIndex before the closing quote, or meeting an unknown escape, throws.
		/// </summary>
		internal static String ExtractQuotedString(string S, ref int Index, int LastIndex)
		{
			char C;
			StringBuilder Result;
			Result = new StringBuilder();
			if (S[Index] != '"')
				throw new EElJsonError(string.Format(SBJSON.__Global.SUnexpectedChar, '"', S[Index], Index));
			Index = Index + 1;
			while (true)
			{
				if (Index <= LastIndex)
				{
				}
				else
				{
					throw new EElJsonError(String.Format(SUnexpectedEndOfString, Index));
				}
				switch (S[Index])
				{
					case '"':
						Index = Index + 1;
						return Result.ToString();
					case '\\':
						Index = Index + 1;
						if (Index <= LastIndex)
						{
						}
						else
						{
							throw new EElJsonError(String.Format(SUnexpectedEndOfString, Index));
						}
						switch (S[Index])
						{
							case '"':
								Result.Append('"');
								break;
							case '/':
								Result.Append('/');
								break;
							case '\\':
								Result.Append('\\');
								break;
							case 'b':
								Result.Append((char)(0x0008));
								break;
							case 'f':
								Result.Append((char)(0x000c));
								break;
							case 'n':
								Result.Append((char)(0x000a));
								break;
							case 'r':
								Result.Append((char)(0x000d));
								break;
							case 't':
								Result.Append((char)(0x0009));
								break;
							case 'u':
								// Four hex digits must follow the 'u'. With 'u' at 10 and
								// LastIndex 13, only positions 11 to 13 remain, so this throws.
								// Errors report Index - 1, the position of the backslash.
								if ((LastIndex - Index) < 4)
								{
									throw new EElJsonError(String.Format(SUnknownEscapeSequence, Index - 1));
								}
								if (!(TryStrToChar(S.Substring(Index + 1, 4), out C)))
								{
									throw new EElJsonError(String.Format(SUnknownEscapeSequence, Index - 1));
								}
								Result.Append(C);
								Index = Index + 4;
								break;
							default:
								throw new EElJsonError(String.Format(SUnknownEscapeSequence, Index - 1));
						}
						break;
					default:
						Result.Append(S[Index]);
						break;
				}
				Index = Index + 1;
			}
		}

		/// <summary>
		/// JSON whitespace: tab, LF, CR and space.
		/// </summary>
		internal static bool IsWhitespace(char C)
		{
			bool Result;
			Result = (!((((((C == 0x0009) | (C == 0x000a))) | (C == 0x000d)))) ? C == ' ' : true);
			return Result;
		}

		/// <summary>
		/// Moves Index to the first non-whitespace character, or to LastIndex + 1. Returns whether
		/// any character remains to be read.
		/// </summary>
		internal static bool SkipWhitespaces(string Text, ref int Index, int LastIndex)
		{
			while ((true) && (!((!(((Index <= LastIndex) && IsWhitespace(Text[Index])))))))
				Index = Index + 1;
			bool Result = Index <= LastIndex;
			return Result;
		}

		internal static string StringOfChar(char C, int Count)
		{
			string Result;
			Result = new string(C, Count);
			return Result;
		}

		/// <summary>
		/// Marks the end of an unquoted number or literal token: a comma, a closing bracket or
		/// brace, or whitespace.
		/// </summary>
		internal static bool IsEndChar(char C)
		{
			bool Result;
			Result = (!((((((((C == ',') | (C == ']'))) | (C == '}')))))) ? IsWhitespace(C) : true);
			return Result;
		}

		public const String CJsonMimeType="application/json";
		/// <summary>
		/// The messages with {n} placeholders are filled in with String.Format at the throw sites.
		/// </summary>
		internal const String SEmptyValueName="Empty value name not allowed";
		internal const String SUnknownEncoding="Unknown encoding detected";
		internal const String SNilValue="Nil values not allowed";
		internal const String SInvalidJsonTextFormat="Invalid JSON text format";
		internal const String SInvalidValueType="Not expected type of the value";
		internal const String SInvalidBooleanValue="Invalid boolean value [{0}]";
		internal const String SInvalidArrayIndex="Array index out of bounds: {0}";
		internal const String SInvalidObjectIndex="Value index out of bounds: {0}";
		internal const String SNameNotFound="Name \"{0}\" was not found";
		internal const String SInvalidCharacter="Invalid character \"{0}\" at position {1}";
		internal const String SInvalidRoot="Invalid class of JSON root element ({0})";
		internal const String SUnexpectedChar="\"{0}\" expected but \"{1}\" found at position {2}";
		internal const String SInvalidJsonObjectFormat="Invalid JSON object format at position {0}";
		internal const String SUnexpectedEndOfString="Unexpected end of quoted string at position {0}";
		internal const String SUnknownEscapeSequence="Unknown escape sequence at position {0}";
		internal const String SInvalidValueFormat="Invalid JSON value format at position {0}";
		internal const String SInvalidLiteralName="String \"{0}\" is not a valid literal name at position {1}";
		internal const String SInvalidNumberValue="\"{0}\" is not a valid number at position {1}";
		internal const String SUnsupportedEncoding="Unsupported encoding detected {0}";
		internal const string ValueNull="null";
		internal const string ValueFalse="false";
		internal const string ValueTrue="true";
		internal static System.Globalization.CultureInfo JsonCulture;
		internal const string CRLF="\r\n";
		/// <summary>
		/// Runs before any static member is used, so JsonCulture is always set before a number is
		/// converted.
		/// </summary>
		static __Global()
		{
			JsonCulture = InitJsonCulture();
		}
	}

	public class Unit : __Global
	{

		public Unit()
		{
		}

	}

	/// <summary>
	/// Thrown for parse errors, invalid roots and out-of-range array indexes. The constructors pass
	/// their arguments straight to the base class.
	/// </summary>
	public class EElJsonError : ESecureBlackboxError
	{

		public EElJsonError(string Message) :
			base(Message)  
		{
		}

		public EElJsonError(string Message, int Code, int Fake = 0) :
			base(Message, Code, Fake)  
		{
		}

		public EElJsonError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) :
			base(Message, Code, InsertCodeToErrorMessage, Fake)  
		{
		}
	}

	/// <summary>
	/// Holds a single scalar. FType says which kind it is, and FValue always holds its text form:
	/// "true", "false", "null", the number text, or the raw unquoted string. FBoolean and FNumber
	/// are meaningful only when FType matches them.
	/// </summary>
	public class TElJsonValue : TElJsonEntity
	{
		protected internal bool FBoolean;
		protected internal double FNumber;
		protected internal TSBJsonType FType;
		protected internal String FValue;

		/// <summary>
		/// A new value is null. Setting IsNull sets both FType and FValue = "null".
		/// </summary>
		public TElJsonValue()
		{
			FBoolean = false;
			FNumber = 0;
			IsNull = true;
		}

		public TElJsonValue(TElJsonValue Original)
			:this()
		{
			Assign(Original);
		}

		public TElJsonValue(bool Value)
			:this()
		{
			AsBoolean = Value;
		}

		public TElJsonValue(double Value)
			:this()
		{
			AsNumber = Value;
		}

		public TElJsonValue(long Value)
			:this()
		{
			AsInteger = Value;
		}

		public TElJsonValue(string Value)
			:this()
		{
			AsString = Value;
		}

		/// <summary>
		/// Values that are not booleans fall back to FValue, so a string holding "true" reads as
		/// true. Any other text throws InvalidCastException.
		/// </summary>
		protected internal bool GetAsBoolean()
		{
			bool Result;
			if (FType == TSBJsonType.jsonBoolean)
			{
				Result = FBoolean;
			}
			else
				if (FValue == __Global.ValueFalse)
				{
					Result = false;
				}
				else
					if (FValue == __Global.ValueTrue)
					{
						Result = true;
					}
					else
					{
						throw new System.InvalidCastException(String.Format(__Global.SInvalidBooleanValue, FValue));
					}
			return Result;
		}

		/// <summary>
		/// Convert.ToInt64 rounds half to even, so 2.5 gives 2 and 3.5 gives 4. NaN, or a value
		/// outside the Int64 range, throws OverflowException.
		/// </summary>
		protected internal Int64 GetAsInteger()
		{
			Int64 Result;
			Result = System.Convert.ToInt64((AsNumber));
			return Result;
		}

		/// <summary>
		/// Values that are not numbers are parsed from FValue: a string "12" gives 12, while a null
		/// value ("null") throws FormatException.
		/// </summary>
		protected internal double GetAsNumber()
		{
			double Result;
			if (FType == TSBJsonType.jsonNumber)
			{
				Result = FNumber;
			}
			else
			{
				Result = SBJSON.__Global.StrToNumber(FValue);
			}
			return Result;
		}

		protected internal bool GetIsBoolean()
		{
			bool Result;
			Result = (FType == TSBJsonType.jsonBoolean);
			return Result;
		}

		protected internal bool GetIsNull()
		{
			bool Result;
			Result = (FType == TSBJsonType.jsonNull);
			return Result;
		}

		protected internal bool GetIsNumber()
		{
			bool Result;
			Result = (FType == TSBJsonType.jsonNumber);
			return Result;
		}

		protected internal bool GetIsString()
		{
			bool Result;
			Result = (FType == TSBJsonType.jsonString);
			return Result;
		}

		/// <summary>
		/// FValue is kept in step with the value because Write outputs FValue directly.
		/// </summary>
		protected internal void SetAsBoolean(bool AValue)
		{
			FType = TSBJsonType.jsonBoolean;
			FBoolean = AValue;
			if (FBoolean)
			{
				FValue = __Global.ValueTrue;
			}
			else
			{
				FValue = __Global.ValueFalse;
			}
		}

		/// <summary>
		/// Goes through double, so integers above 2^53 lose precision: 9007199254740993 is stored
		/// as 9007199254740992.
		/// </summary>
		protected internal void SetAsInteger(Int64 AValue)
		{
			AsNumber = ((double)(AValue));
		}

		/// <summary>
		/// Clearing null leaves an empty string, not whatever the value held before it became null.
		/// </summary>
		protected internal void SetIsNull(bool AValue)
		{
			if (AValue)
			{
				FType = TSBJsonType.jsonNull;
				FValue = __Global.ValueNull;
			}
			else
			{
				FType = TSBJsonType.jsonString;
				FValue = SBStrUtils.__Global.EmptyString;
			}
		}

		protected internal void SetAsNumber(double AValue)
		{
			FType = TSBJsonType.jsonNumber;
			FNumber = AValue;
			FValue = SBJSON.__Global.NumberToStr(AValue);
		}

		protected internal void SetAsString(string AValue)
		{
			FType = TSBJsonType.jsonString;
			FValue = AValue;
		}

		/// <summary>
		/// Chooses the kind of value from the first non-whitespace character. Numbers and literals
		/// run until IsEndChar, and afterwards Index points at that end character. A number keeps
		/// its token text in FValue, so "1.50" is written back as "1.50". A literal must match
		/// exactly: "nul" or "trueX" throws.
		/// </summary>
		protected internal override void Read(string Text, ref int Index, int LastIndex)
		{
			int P;
			String R;
			if (!SBJSON.__Global.SkipWhitespaces(Text, ref Index, LastIndex))
				throw new EElJsonError(String.Format(__Global.SUnexpectedEndOfString, Index));
			switch ((char)Text[Index])
			{
				case '"':
					FValue = SBJSON.__Global.ExtractQuotedString(Text, ref Index, LastIndex);
					FType = TSBJsonType.jsonString;
					break;
				case '-':
				case '0':
				case '1':
				case '2':
				case '3':
				case '4':
				case '5':
				case '6':
				case '7':
				case '8':
				case '9':
					P = Index + 1;
					while ((P <= LastIndex) && !__Global.IsEndChar(Text[P]))
					{
						P++;
					}
					R = Text.Substring(Index, P - Index);
					if (!__Global.TryStrToNumber(R, out FNumber))
					{
						throw new EElJsonError(String.Format(__Global.SInvalidNumberValue, R, Index));
					}
					FType = TSBJsonType.jsonNumber;
					FValue = R;
					Index = P;
					break;
				case 'f':
				case 'n':
				case 't':
					P = Index + 1;
					while ((P <= LastIndex) && !__Global.IsEndChar(Text[P]))
					{
						P++;
					}
					R = Text.Substring(Index, P - Index);
					if (R == __Global.ValueNull)
					{
						IsNull = true;
					}
					else
						if (R == __Global.ValueFalse)
						{
							AsBoolean = false;
						}
						else
							if (R == __Global.ValueTrue)
							{
								AsBoolean = true;
							}
							else
							{
								throw new EElJsonError(String.Format(__Global.SInvalidLiteralName, R, Index));
							}
					Index = P;
					break;
				default:
					throw new EElJsonError(String.Format(__Global.SInvalidValueFormat, Index));
			}
		}

		/// <summary>
		/// Only strings are quoted and escaped, and the other kinds write FValue verbatim. The
		/// indent arguments are not used, because arrays add the indentation in front of values
		/// themselves.
		/// </summary>
		protected internal override string Write(bool WrapLines, char IndentChar, byte CharsPerIndentLevel, UInt16 IndentLevel)
		{
			string Result;
			if (FType == TSBJsonType.jsonString)
			{
				Result = SBJSON.__Global.QuoteString(FValue);
			}
			else
			{
				Result = FValue;
			}
			return Result;
		}

		/// <summary>
		/// A source that is not a value is ignored, and this value is left unchanged.
		/// </summary>
		public override void Assign(TElJsonEntity Source)
		{
			var SourceValue = Source as TElJsonValue;
			if (SourceValue!=null)
			{
				FBoolean = SourceValue.FBoolean;
				FNumber = SourceValue.FNumber;
				FType = SourceValue.FType;
				FValue = SourceValue.FValue;
			}
		}

		public override TElJsonEntity Clone()
		{
			TElJsonEntity Result;
			Result=new TElJsonValue(this);
			return Result;
		}

		public bool AsBoolean
		{
			get
			{
				bool Result;
				Result = GetAsBoolean();
				return Result;
			} 
			set
			{
				SetAsBoolean(value);
			}
		}

		public Int64 AsInteger
		{
			get
			{
				long Result;
				Result = GetAsInteger();
				return Result;
			} 
			set
			{
				SetAsInteger(value);
			}
		}

		public double AsNumber
		{
			get
			{
				double Result;
				Result = GetAsNumber();
				return Result;
			} 
			set
			{
				SetAsNumber(value);
			}
		}

		/// <summary>
		/// Returns FValue for every kind of value, so a boolean gives "true" and a null gives
		/// "null".
		/// </summary>
		public string AsString
		{
			get
			{
				return FValue;
			} 
			set
			{
				SetAsString(value);
			}
		}

		public bool IsBoolean
		{
			get
			{
				bool Result;
				Result = GetIsBoolean();
				return Result;
			} 
		}

		public bool IsNull
		{
			get
			{
				bool Result;
				Result = GetIsNull();
				return Result;
			} 
			set
			{
				SetIsNull(value);
			}
		}

		public bool IsNumber
		{
			get
			{
				bool Result;
				Result = GetIsNumber();
				return Result;
			} 
		}

		public bool IsString
		{
			get
			{
				bool Result;
				Result = GetIsString();
				return Result;
			} 
		}

		public string Value
		{
			get
			{
				return FValue;
			} 
		}

		public TSBJsonType ValueType
		{
			get
			{
				return FType;
			} 
		}
	}

	/// <summary>
	/// Items are kept in a plain array that is copied to a new size on every Append, Insert and
	/// Delete. Slots may hold null, and Write outputs those as null.
	/// </summary>
	public class TElJsonArray : TElJsonEntity
	{
		protected internal TElJsonEntity[] FItems;

		public TElJsonArray()
		{
			FItems = (new TElJsonEntity[0]);
		}

		public TElJsonArray(TElJsonArray Original)
			:this()
		{
			Assign(Original);
		}

		/// <summary>
		/// Throws EElJsonError for an index outside 0 to Length - 1.
		/// </summary>
		protected internal TElJsonEntity GetItem(int Index)
		{
			TElJsonEntity Result;
			if (Index < 0 || Index >= Length)
				throw new EElJsonError(string.Format(__Global.SInvalidArrayIndex, Index));
			Result = FItems[Index];
			return Result;
		}

		protected internal int GetLength()
		{
			int Result;
			Result = ((FItems != null) ? FItems.Length : 0);
			return Result;
		}

		protected internal void SetItem(int Index, TElJsonEntity Value)
		{
			if (Index < 0 || Index >= Length)
				throw new EElJsonError(string.Format(__Global.SInvalidArrayIndex, Index));
			FItems[Index] = Value;
		}

		/// <summary>
		/// Growing keeps the existing items and fills new slots with null, so going from 3 to 5
		/// leaves slots 3 and 4 null. Shrinking keeps the first Value items and does not free the
		/// rest. A negative value makes the array allocation throw.
		/// </summary>
		protected internal void SetLength(int Value)
		{
			var Result = (Value == Length);
			if (Result)
				return;
			Result = (Value == 0);
			if (Result)
				Clear();
			TElJsonEntity[] S = new TElJsonEntity[Value];
			Result = (Value < Length);
			if (Result)
			{
				System.Array.Copy(FItems, 0, S, 0, Value);
			}
			else
			{
				System.Array.Copy(FItems, 0, S, 0, Length);
			}
			FItems = S;
		}

		public override void Destroy()
		{
			Clear();
			base.Destroy();
		}

		/// <summary>
		/// Sources that are not arrays are ignored. Length is set first, so the clone loop below
		/// fills slots that already exist.
		/// </summary>
		public override void Assign(TElJsonEntity Source)
		{
			TElJsonArray SourceArray = Source as TElJsonArray;
			if (SourceArray!=null)
			{
				Clear();
				Length = SourceArray.Length;
				// Each item is cloned, so the two arrays share no item objects. Null slots stay null.
				for (int I = 0; I < this.Length; I++)
					if (SourceArray.FItems[I] != null)
						FItems[I] = SourceArray.FItems[I].Clone();
			}
		}

		public override TElJsonEntity Clone()
		{
			TElJsonEntity Result;
			Result = new TElJsonArray(this);
			return Result;
		}

		/// <summary>
		/// Expects Index at '[' and leaves it just after the matching ']'. Each element's type
		/// comes from its first character, the element parses itself, and then it is appended.
		/// After each element only ',' or ']' may follow, so a trailing comma fails because the
		/// value read finds ']'.
		/// </summary>
		protected internal override void Read(string Text, ref int Index, int LastIndex)
		{
			TElJsonEntity E;
			// If no characters remain, the method returns and leaves the array empty.
			if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
				return;
			if (Text[Index] != '[')
				throw new EElJsonError(string.Format(SBJSON.__Global.SUnexpectedChar, '[', Text[Index], Index));
			Index = Index + 1;
			if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
				throw new EElJsonError(__Global.SInvalidJsonObjectFormat);
			if (Text[Index] == ']')
			{
				Index = Index + 1;
				return;
			}
			while (true)
			{
				switch ((char)(Text[Index]))
				{
					case '[':
						E = new TElJsonArray();
						break;
					case '{':
						E = new TElJsonObject();
						break;
					default:
						E = new TElJsonValue();
						break;
				}
				try
				{
					E.Read(Text, ref Index, LastIndex);
					Append(E);
				}
				catch (System.Exception)
				{
					// The element that failed is freed before the error goes up, so it is never
					// appended.
					object Bfr;
					Bfr=E;
					SBUtils.__Global.FreeAndNil(ref Bfr);
					E=(TElJsonEntity)Bfr;
					throw;
				}
				if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
					throw new EElJsonError(SBJSON.__Global.SInvalidJsonObjectFormat);
				switch ((char)(Text[Index]))
				{
					case ',':
						Index = Index + 1;
						if (!__Global.SkipWhitespaces(Text, ref Index, LastIndex))
							throw new EElJsonError(__Global.SInvalidJsonObjectFormat);
						break;
					case ']':
						Index = Index + 1;
						return;
					default:
						throw new EElJsonError(String.Format(SBJSON.__Global.SUnexpectedChar, ",}", Text[Index], Index));
				}
			}
		}

		/// <summary>
		/// Compact output looks like "[1,2]". With wrapping, space indent, 2 chars per level and
		/// level 0, the same items give "[\r\n  1,\r\n  2\r\n]". Values get their indent added
		/// here, while nested arrays add their own indent in front of '['. An empty wrapped array
		/// gives "[\r\n]".
		/// </summary>
		protected internal override string Write(bool WrapLines, char IndentChar, byte CharsPerIndentLevel, UInt16 IndentLevel)
		{
			int I;
			int LastIndex;
			TElJsonEntity E;
			TElJsonValue NullValue;
			String Result;
			if (WrapLines)
			{
				Result = __Global.StringOfChar(IndentChar, ((IndentLevel * CharsPerIndentLevel))) + "[" + __Global.CRLF;
			}
			else
			{
				Result = "[";
			}
			// A single null value is written for every null slot, and it is freed in the finally
			// block.
			NullValue = new TElJsonValue();
			try
			{
				LastIndex = Length - 1;
				I = 0;
				if (I <= LastIndex)
				{
					do
					{
						E = FItems[I];
						if (E == null)
							E = NullValue;
						if (WrapLines)
						{
							if ((E is TElJsonValue))
							{
								Result = Result + __Global.StringOfChar(IndentChar, (((IndentLevel + 1) * CharsPerIndentLevel)));
							}
							Result = Result + E.Write(true, IndentChar, CharsPerIndentLevel, (UInt16)((IndentLevel + 1)));
							if (I < LastIndex)
							{
								Result = Result + "," + __Global.CRLF;
							}
							else
							{
								Result = Result + __Global.CRLF;
							}
						}
						else
						{
							Result = Result + E.Write(false, (char)(0), 0, 0);
							if (I < LastIndex)
							{
								Result = Result + ",";
							}
						}
						I = I + 1;
					}
					while (!(I == LastIndex + 1));
				}
			}
			finally
			{
				object Bfr = NullValue;
				SBUtils.__Global.FreeAndNil(ref Bfr);
				NullValue = (TElJsonValue)Bfr;
			}
			if (WrapLines)
			{
				Result = Result + __Global.StringOfChar(IndentChar, ((IndentLevel * CharsPerIndentLevel))) + "]";
			}
			else
			{
				Result = Result + "]";
			}
			return Result;
		}

		/// <summary>
		/// Returns the index of the new item: with 3 items it returns 3, and Length becomes 4.
		/// </summary>
		public int Append(TElJsonEntity Value)
		{
			int Result;
			TElJsonEntity[] N;
			Result = ((FItems != null) ? FItems.Length : 0);
			N = new TElJsonEntity[(Result + 1)];
			System.Array.Copy(FItems, 0, N, 0, Result);
			FItems = N;
			FItems[Result] = Value;
			return Result;
		}

		/// <summary>
		/// Replaces the items with an empty array and does not free the old items.
		/// </summary>
		public void Clear()
		{
			FItems = (new TElJsonEntity[0]);
		}

		/// <summary>
		/// With Length 4, Delete(1) copies item 0, then copies items 2 and 3 into slots 1 and 2,
		/// which gives 3 items.
		/// </summary>
		public void Delete(int Index)
		{
			int J;
			TElJsonEntity[] N;
			if (Index < 0 || Index >= ((FItems != null) ? FItems.Length : 0))
				throw new EElJsonError(string.Format(__Global.SInvalidArrayIndex, Index));
			J = ((FItems != null) ? FItems.Length : 0) - 1;
			N = new TElJsonEntity[J];
			System.Array.Copy(FItems, 0, N, 0, Index);
			if (Index < J)
			{
				System.Array.Copy(FItems, Index + 1, N, Index, J - Index);
			}
			FItems = N;
		}

		/// <summary>
		/// Returns null, instead of throwing, when the index is out of range or the item is not an
		/// object.
		/// </summary>
		public TElJsonObject GetObjectIfExists(int Index)
		{
			TElJsonObject Result;
			Result = null;
			if (Index < 0 || Index >= Length)
				return Result;
			if (FItems[Index] is TElJsonObject)
			{
				Result = FItems[Index] as TElJsonObject;
			}
			return Result;
		}

		/// <summary>
		/// An out-of-range index still throws, through GetItem. A null slot, or an item that is not
		/// a value, returns Default. A value returns FValue, so a number gives its text.
		/// </summary>
		public string GetStringValue(int Index, String Default)
		{
			string Result;
			TElJsonEntity E;
			var tmp = GetItem(Index);
			E=tmp;
			if ((E == null) || !(E is TElJsonValue))
			{
				Result = Default;
			}
			else
			{
				Result = (E as TElJsonValue).AsString;
			}
			return Result;
		}

		/// <summary>
		/// Index may equal Length, which appends. For example, Insert(1, x) on [a, b] gives [a, x,
		/// b].
		/// </summary>
		public void Insert(int Index, TElJsonEntity Value)
		{
			int LBound;
			TElJsonEntity[] S;
			LBound = Length;
			if (Index < 0 || Index > LBound)
				throw new EElJsonError(String.Format(__Global.SInvalidArrayIndex, Index));
			S = new TElJsonEntity[(LBound + 1)];
			System.Array.Copy(FItems, 0, S, 0, Index);
			if (Index < LBound)
				System.Array.Copy(FItems, Index, S, Index + 1, LBound - Index);
			FItems = S;
			FItems[Index] = Value;
		}

		public TElJsonEntity this[int Index]
		{
			get
			{
				TElJsonEntity Result;
				Result = GetItem(Index);
				return Result;
			} 
			set
			{
				SetItem(Index, value);
			}
		}

		public int Length
		{
			get
			{
				int Result;
				Result = GetLength();
				return Result;
			} 
			set
			{
				SetLength(value);
			}
		}
	}
}
