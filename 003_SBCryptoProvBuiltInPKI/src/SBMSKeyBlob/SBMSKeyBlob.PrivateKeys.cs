using SBASN1Tree;

namespace SBMSKeyBlob
{
	public partial class __Global
	{
		/// <summary>
		/// The INTEGER contents of the single SEQUENCE in Buffer, when it has exactly Count
		/// elements; null otherwise.
		/// </summary>
		private static byte[][] ReadPrivateKeyIntegers(byte[] Buffer, int Count)
		{
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			try
			{
				if (!Tag.LoadFromBuffer(Buffer) || Tag.Count != 1 || !Tag.GetField(0).IsConstrained)
					return null;
				TElASN1ConstrainedTag Seq = Tag.GetField(0) as TElASN1ConstrainedTag;
				if (Seq.Count != Count)
					return null;
				byte[][] Result = new byte[Count][];
				for (int I = 0; I < Count; I++)
				{
					TElASN1SimpleTag Field = Seq.GetField(I) as TElASN1SimpleTag;
					if (Field == null || Field.TagId != SBASN1Tree.__Global.SB_ASN1_INTEGER)
						return null;
					Result[I] = SBUtils.__Global.TrimZeros(Field.Content);
				}
				return Result;
			}
			finally
			{
				object TagObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TagObj);
			}
		}

		/// <summary>
		/// Writes the big-endian Value little-endian into a field Width bytes wide at Dest[Index],
		/// zero-filling its high bytes; false when Value does not fit.
		/// </summary>
		private static bool WriteBlobField(byte[] Value, byte[] Dest, int Index, int Width)
		{
			int Len = (Value == null) ? 0 : Value.Length;
			if (Len > Width)
				return false;
			SBUtils.__Global.FillChar(Dest, Width, 0, Index);
			for (int I = 0; I < Len; I++)
				Dest[Index + I] = Value[Len - I - 1];
			return true;
		}

		/// <summary>
		/// Writes the body of an RSA PRIVATEKEYBLOB (RSAPUBKEY "RSA2", then modulus, prime1,
		/// prime2, exponent1, exponent2, coefficient, private exponent, little-endian) from a
		/// PKCS#1 RSAPrivateKey at Dest[Offset]. Gives the number of bytes written, -1 on failure.
		/// </summary>
		internal static int WriteRSAPrivateKey(byte[] Buffer, ref byte[] Dest, int Offset)
		{
			// version, modulus, publicExponent, privateExponent, prime1, prime2, exponent1,
			// exponent2, coefficient
			byte[][] Key = ReadPrivateKeyIntegers(Buffer, 9);
			if (Key == null || Key[1].Length == 0 || Key[2].Length == 0 || Key[2].Length > 4)
				return -1;
			int KeyLen = Key[1].Length;
			int HalfLen = (KeyLen + 1) / 2;
			uint PubExp = 0;
			for (int I = 0; I < Key[2].Length; I++)
				PubExp = (PubExp << 8) | Key[2][I];
			int Size = 12;
			if (WriteRSAPUBKEY(MS_PRIVATEKEYBLOB, (uint)KeyLen * 8, PubExp, ref Dest, Offset, ref Size) != 0)
				return -1;
			int Index = Offset + Size;
			if (!WriteBlobField(Key[1], Dest, Index, KeyLen))
				return -1;
			Index += KeyLen;
			for (int I = 4; I <= 8; I++)
			{
				if (!WriteBlobField(Key[I], Dest, Index, HalfLen))
					return -1;
				Index += HalfLen;
			}
			if (!WriteBlobField(Key[3], Dest, Index, KeyLen))
				return -1;
			Index += KeyLen;
			return Index - Offset;
		}

		/// <summary>
		/// Writes the body of a DSS PRIVATEKEYBLOB (DSSPUBKEY "DSS2" with the bit length of P,
		/// then P, Q (20 bytes), G, X (20 bytes), little-endian, and a DSSSEED whose counter
		/// 0xFFFFFFFF marks it unused) from a DSA private key SEQUENCE {version, p, q, g, y, x}
		/// at Dest[Offset]. Gives the number of bytes written, -1 on failure.
		/// </summary>
		internal static int WriteDSSPrivateKey(byte[] Buffer, ref byte[] Dest, int Offset)
		{
			byte[][] Key = ReadPrivateKeyIntegers(Buffer, 6);
			if (Key == null || Key[1].Length == 0)
				return -1;
			int KeyLen = Key[1].Length;
			uint BitLen = (uint)KeyLen * 8;
			int Index = Offset;
			Dest[Index + 0] = 0x44;
			Dest[Index + 1] = 0x53;
			Dest[Index + 2] = 0x53;
			Dest[Index + 3] = 0x32;
			Dest[Index + 4] = (byte)(BitLen & 0xFF);
			Dest[Index + 5] = (byte)((BitLen >> 8) & 0xFF);
			Dest[Index + 6] = (byte)((BitLen >> 16) & 0xFF);
			Dest[Index + 7] = (byte)((BitLen >> 24) & 0xFF);
			Index += 8;
			if (!WriteBlobField(Key[1], Dest, Index, KeyLen))
				return -1;
			Index += KeyLen;
			if (!WriteBlobField(Key[2], Dest, Index, 20))
				return -1;
			Index += 20;
			if (!WriteBlobField(Key[3], Dest, Index, KeyLen))
				return -1;
			Index += KeyLen;
			if (!WriteBlobField(Key[5], Dest, Index, 20))
				return -1;
			Index += 20;
			Dest[Index + 0] = 0xFF;
			Dest[Index + 1] = 0xFF;
			Dest[Index + 2] = 0xFF;
			Dest[Index + 3] = 0xFF;
			Index += 4;
			SBUtils.__Global.FillChar(Dest, 20, 0, Index);
			Index += 20;
			return Index - Offset;
		}
	}
}
