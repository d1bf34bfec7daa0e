using System;
using System.Collections.Generic;

using SBASN1Tree;
using SBCryptoProvBuiltIn;

namespace SBCryptoProvBuiltInPKI
{
	/// <summary>
	/// What the discrete-logarithm keys of the built-in provider (DSA, DH, Elgamal) share: the
	/// DER SEQUENCE of INTEGERs their blobs are made of, the size protocol of their exports and
	/// the trimming of big-endian numbers.
	/// </summary>
	internal static class BuiltInKeyEncoding
	{
		/// <summary>
		/// Strips leading zero bytes (one zero byte stays for the value 0); null stays null.
		/// </summary>
		internal static byte[] Trim(byte[] Value)
		{
			if (Value == null || Value.Length == 0)
				return Value;
			return __Global.TrimParam(Value);
		}

		internal static bool IsEmpty(byte[] Value)
		{
			return Value == null || Value.Length == 0;
		}

		internal static int BitCount(byte[] Value)
		{
			Value = Trim(Value);
			if (IsEmpty(Value))
				return 0;
			int Bits = Value.Length * 8;
			for (int Mask = 0x80; Mask > 0 && (Value[0] & Mask) == 0; Mask >>= 1)
				Bits--;
			return Bits;
		}

		/// <summary>
		/// SEQUENCE { INTEGER Values[0], INTEGER Values[1], ... }.
		/// </summary>
		internal static byte[] EncodeIntegers(params byte[][] Values)
		{
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			try
			{
				Tag.TagId = 48;
				foreach (byte[] Value in Values)
				{
					TElASN1SimpleTag Field = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
					SBASN1Tree.__Global.asymWriteInteger(Field, IsEmpty(Value) ? new byte[] { 0 } : Trim(Value));
				}
				byte[] Result = null;
				int Size = 0;
				Tag.SaveToBuffer(ref Result, ref Size);
				Result = new byte[Size];
				if (!Tag.SaveToBuffer(ref Result, ref Size))
					throw new EElBuiltInCryptoProviderError("Invalid key material");
				return SBUtils.__Global.CloneBuffer(Result, 0, Size);
			}
			finally
			{
				object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		/// <summary>
		/// Reads the INTEGERs of one DER SEQUENCE (the form EncodeIntegers writes), each trimmed;
		/// throws when the buffer holds anything else.
		/// </summary>
		internal static List<byte[]> DecodeIntegers(byte[] Buffer, int StartIndex, int Size)
		{
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			try
			{
				if (!Tag.LoadFromBuffer(Buffer, StartIndex, Size) || Tag.Count != 1 || !Tag.GetField(0).CheckType(48, true))
					throw new EElBuiltInCryptoProviderError("Invalid key material");
				return ReadIntegers(Tag.GetField(0) as TElASN1ConstrainedTag);
			}
			finally
			{
				object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
		}

		internal static List<byte[]> ReadIntegers(TElASN1ConstrainedTag Seq)
		{
			List<byte[]> Result = new List<byte[]>();
			for (int i = 0; i < Seq.Count; i++)
			{
				if (!Seq.GetField(i).CheckType(2, false))
					throw new EElBuiltInCryptoProviderError("Invalid key material");
				Result.Add(Trim((Seq.GetField(i) as TElASN1SimpleTag).Content));
			}
			return Result;
		}

		/// <summary>
		/// The export size protocol of the built-in keys: a null Buffer or a Size below what is
		/// needed only sets Size to the length needed; otherwise the data is copied and Size set
		/// to its length.
		/// </summary>
		internal static void CopyOut(byte[] Source, ref byte[] Buffer, int StartIndex, ref int Size)
		{
			int Needed = Source != null ? Source.Length : 0;
			if (Buffer == null || Size < Needed)
			{
				Size = Needed;
				return;
			}
			SBUtils.__Global.Move(Source, 0, Buffer, StartIndex, Needed);
			Size = Needed;
		}

		internal static string PropName(byte[] PropID)
		{
			return Convert.ToHexString(PropID ?? Array.Empty<byte>());
		}

		internal static void ApplyParams(SBCryptoProv.TElCustomCryptoKey Key, SBCryptoProv.TElCPParameters Params)
		{
			if (Params == null)
				return;
			for (int i = 0; i < Params.Count; i++)
				Key.SetKeyProp(Params.get_OIDs(i), Params[i]);
		}
	}
}
