using System;
using System.Buffers.Binary;

namespace SBUMAC
{
	/// <summary>
	/// The pad-derivation state: the AES key, the last nonce block encrypted and its output.
	/// </summary>
	public struct TPDFContext
	{
		public byte[] Cache;
		public byte[] Nonce;
		public uint[] PRF_Key;
	}

	// The word access, NH and polynomial steps of UHASH (RFC 4418) that SB.UMAC.cs and
	// SBUMAC.cs call.
	public partial class __Global
	{
		/// <summary>
		/// Reads 32-bit slot Idx (byte offset Idx*4) little-endian, the counterpart of Save_UINT32.
		/// </summary>
		internal static uint Get_UINT32(byte[] Arr, int Idx)
		{
			return BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(Arr, Idx * 4, 4));
		}

		/// <summary>
		/// Reads 32-bit slot Idx counted from byte Offset, little-endian.
		/// </summary>
		internal static uint Get_UINT32(byte[] Arr, int Offset, int Idx)
		{
			return BinaryPrimitives.ReadUInt32LittleEndian(new ReadOnlySpan<byte>(Arr, Offset + Idx * 4, 4));
		}

		/// <summary>
		/// Reads 64-bit slot Idx (byte offset Idx*8) little-endian, the counterpart of Save_UINT64.
		/// </summary>
		internal static ulong Get_UINT64(byte[] Arr, int Idx)
		{
			return BinaryPrimitives.ReadUInt64LittleEndian(new ReadOnlySpan<byte>(Arr, Idx * 8, 8));
		}

		internal static ulong Calc_MOD(ulong V, ulong Modulus)
		{
			return V % Modulus;
		}

		/// <summary>
		/// One step of the polynomial hash modulo 2^64 - 59: Cur * Key + Data.
		/// </summary>
		internal static ulong Poly64(ulong Cur, ulong Key, ulong Data)
		{
			uint Key_Hi = (uint)(Key >> 32), Key_Lo = (uint)Key;
			uint Cur_Hi = (uint)(Cur >> 32), Cur_Lo = (uint)Cur;
			ulong X = Mult64(Key_Hi, Cur_Lo) + Mult64(Cur_Hi, Key_Lo);
			uint X_Lo = (uint)X, X_Hi = (uint)(X >> 32);
			ulong Res = (Mult64(Key_Hi, Cur_Hi) + X_Hi) * 59 + Mult64(Key_Lo, Cur_Lo);
			ulong T = (ulong)X_Lo << 32;
			Res += T;
			if (Res < T)
				Res += 59;
			Res += Data;
			if (Res < Data)
				Res += 59;
			return Res;
		}

		/// <summary>
		/// NH of one whole message of Padded_Len bytes (a multiple of 32) keyed from the start of
		/// the NH key; each stream's 64-bit result, started at the bit length of the unpadded
		/// data, goes to its slot of Result.
		/// </summary>
		internal static void NH(ref TNHContext HC, byte[] Buf, uint BufOffset, uint Padded_Len, uint Unpadded_Len, ref byte[] Result, int UMAC_OutputLen)
		{
			int Streams = UMAC_OutputLen / 4;
			ulong[] State = new ulong[4];
			for (int i = 0; i < Streams; i++)
				State[i] = (ulong)Unpadded_Len << 3;
			NH_Aux(HC.NH_Key, 0, Buf, BufOffset, ref State, Padded_Len, UMAC_OutputLen);
			for (int i = 0; i < Streams; i++)
				Save_UINT64(ref Result, i, State[i]);
		}

		/// <summary>
		/// Hashes what is left in the buffer, padded with zeros to a multiple of 32 bytes (one
		/// zero block when nothing was hashed at all), adds the bit length of the data to each
		/// stream's accumulator, writes them to Result and resets the context.
		/// </summary>
		internal static void NH_Final(ref TNHContext HC, ref byte[] Result, int UMAC_OutputLen)
		{
			int Streams = UMAC_OutputLen / 4;
			if (HC.Next_Data_Empty != 0)
			{
				int NH_Len = (HC.Next_Data_Empty + (L1_PAD_BOUNDARY - 1)) & ~(L1_PAD_BOUNDARY - 1);
				Array.Clear(HC.Data, HC.Next_Data_Empty, NH_Len - HC.Next_Data_Empty);
				NH_Transform(ref HC, HC.Data, 0, (uint)NH_Len, (uint)UMAC_OutputLen);
				HC.Bytes_Hashed += HC.Next_Data_Empty;
			}
			else if (HC.Bytes_Hashed == 0)
			{
				Array.Clear(HC.Data, 0, L1_PAD_BOUNDARY);
				NH_Transform(ref HC, HC.Data, 0, L1_PAD_BOUNDARY, (uint)UMAC_OutputLen);
			}
			ulong NBits = (ulong)HC.Bytes_Hashed << 3;
			for (int i = 0; i < Streams; i++)
				Save_UINT64(ref Result, i, HC.State[i] + NBits);
			NH_Reset(ref HC);
		}
	}
}
