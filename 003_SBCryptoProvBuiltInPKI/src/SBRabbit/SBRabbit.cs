using System;
using System.Buffers.Binary;

namespace SBRabbit
{
	/// <summary>
	/// One Rabbit state: the eight state words X, the eight counters C and the counter carry.
	/// K is kept for callers that size it with the others; the cipher does not read it.
	/// </summary>
	public struct Rabbit_Instance
	{
		public uint[] X;
		public uint[] C;
		public uint[] K;
		public uint Carry;
	}

	/// <summary>
	/// The working state and the master state set up from the key, to which each IV set-up
	/// returns.
	/// </summary>
	public struct Rabbit_Context
	{
		public Rabbit_Instance Rabbit;
		public Rabbit_Instance Rabbit_Master;
	}

	/// <summary>
	/// The Rabbit stream cipher of RFC 4503 (128-bit key, 64-bit IV).
	/// </summary>
	public partial class __Global
	{
		static uint Rotl(uint X, int N)
		{
			return (X << N) | (X >> (32 - N));
		}

		static uint G(uint X)
		{
			ulong Square = (ulong)X * X;
			return (uint)(Square ^ (Square >> 32));
		}

		static readonly uint[] A = { 0x4D34D34D, 0xD34D34D3, 0x34D34D34, 0x4D34D34D, 0xD34D34D3, 0x34D34D34, 0x4D34D34D, 0xD34D34D3 };

		static void NextState(ref Rabbit_Instance P)
		{
			uint[] G8 = new uint[8];
			uint Carry = P.Carry;
			for (int i = 0; i < 8; i++)
			{
				ulong T = (ulong)P.C[i] + A[i] + Carry;
				P.C[i] = (uint)T;
				Carry = (uint)(T >> 32);
			}
			P.Carry = Carry;
			for (int i = 0; i < 8; i++)
				G8[i] = G(P.X[i] + P.C[i]);
			P.X[0] = G8[0] + Rotl(G8[7], 16) + Rotl(G8[6], 16);
			P.X[1] = G8[1] + Rotl(G8[0], 8) + G8[7];
			P.X[2] = G8[2] + Rotl(G8[1], 16) + Rotl(G8[0], 16);
			P.X[3] = G8[3] + Rotl(G8[2], 8) + G8[1];
			P.X[4] = G8[4] + Rotl(G8[3], 16) + Rotl(G8[2], 16);
			P.X[5] = G8[5] + Rotl(G8[4], 8) + G8[3];
			P.X[6] = G8[6] + Rotl(G8[5], 16) + Rotl(G8[4], 16);
			P.X[7] = G8[7] + Rotl(G8[6], 8) + G8[5];
		}

		static Rabbit_Instance Copy(Rabbit_Instance P)
		{
			Rabbit_Instance result = new Rabbit_Instance();
			result.X = (uint[])P.X.Clone();
			result.C = (uint[])P.C.Clone();
			result.K = P.K != null ? (uint[])P.K.Clone() : new uint[8];
			result.Carry = P.Carry;
			return result;
		}

		/// <summary>
		/// Sets up the master and working states from the 16-byte key.
		/// </summary>
		public static void Rabbit_Init(ref Rabbit_Context Context, byte[] Key)
		{
			uint K0 = BinaryPrimitives.ReadUInt32LittleEndian(Key.AsSpan(0));
			uint K1 = BinaryPrimitives.ReadUInt32LittleEndian(Key.AsSpan(4));
			uint K2 = BinaryPrimitives.ReadUInt32LittleEndian(Key.AsSpan(8));
			uint K3 = BinaryPrimitives.ReadUInt32LittleEndian(Key.AsSpan(12));
			Rabbit_Instance M = new Rabbit_Instance();
			M.X = new uint[] { K0, (K3 << 16) | (K2 >> 16), K1, (K0 << 16) | (K3 >> 16), K2, (K1 << 16) | (K0 >> 16), K3, (K2 << 16) | (K1 >> 16) };
			M.C = new uint[] { Rotl(K2, 16), (K0 & 0xFFFF0000) | (K1 & 0xFFFF), Rotl(K3, 16), (K1 & 0xFFFF0000) | (K2 & 0xFFFF),
				Rotl(K0, 16), (K2 & 0xFFFF0000) | (K3 & 0xFFFF), Rotl(K1, 16), (K3 & 0xFFFF0000) | (K0 & 0xFFFF) };
			M.K = new uint[8];
			M.Carry = 0;
			for (int i = 0; i < 4; i++)
				NextState(ref M);
			for (int i = 0; i < 8; i++)
				M.C[i] ^= M.X[(i + 4) & 7];
			Context.Rabbit_Master = M;
			Context.Rabbit = Copy(M);
		}

		/// <summary>
		/// Starts the working state afresh from the master state and the first 8 bytes of IV.
		/// </summary>
		public static void Rabbit_IVInit(ref Rabbit_Context Context, byte[] IV)
		{
			uint I0 = BinaryPrimitives.ReadUInt32LittleEndian(IV.AsSpan(0));
			uint I2 = BinaryPrimitives.ReadUInt32LittleEndian(IV.AsSpan(4));
			uint I1 = (I0 >> 16) | (I2 & 0xFFFF0000);
			uint I3 = (I2 << 16) | (I0 & 0x0000FFFF);
			uint[] Mix = { I0, I1, I2, I3, I0, I1, I2, I3 };
			Rabbit_Instance W = Copy(Context.Rabbit_Master);
			for (int i = 0; i < 8; i++)
				W.C[i] ^= Mix[i];
			for (int i = 0; i < 4; i++)
				NextState(ref W);
			Context.Rabbit = W;
		}

		/// <summary>
		/// XORs Src with the key stream into Dest (sized to Src), 16 bytes of stream a step; a
		/// last partial block uses the front of a step.
		/// </summary>
		public static void Rabbit_Cipher(ref Rabbit_Context Context, byte[] Src, ref byte[] Dest)
		{
			int Length = Src != null ? Src.Length : 0;
			if (Dest == null || Dest.Length < Length)
				Array.Resize(ref Dest, Length);
			byte[] Stream = new byte[16];
			for (int Pos = 0; Pos < Length; Pos += 16)
			{
				NextState(ref Context.Rabbit);
				uint[] X = Context.Rabbit.X;
				BinaryPrimitives.WriteUInt32LittleEndian(Stream.AsSpan(0), X[0] ^ (X[5] >> 16) ^ (X[3] << 16));
				BinaryPrimitives.WriteUInt32LittleEndian(Stream.AsSpan(4), X[2] ^ (X[7] >> 16) ^ (X[5] << 16));
				BinaryPrimitives.WriteUInt32LittleEndian(Stream.AsSpan(8), X[4] ^ (X[1] >> 16) ^ (X[7] << 16));
				BinaryPrimitives.WriteUInt32LittleEndian(Stream.AsSpan(12), X[6] ^ (X[3] >> 16) ^ (X[1] << 16));
				for (int i = 0; i < 16 && Pos + i < Length; i++)
					Dest[Pos + i] = (byte)(Src[Pos + i] ^ Stream[i]);
			}
		}
	}
}
