/*
 * Provides an RC4-style byte generator plus one shared instance behind static helpers. TElRandom
 * keeps a 256-byte permutation S with indices CI and CJ: Randomize rebuilds S from the identity
 * and a seed, Seed mixes further bytes into the current S, and Generate draws output bytes while
 * permuting S. __Global holds the shared instance in FGlobalRandom and serialises access with
 * Monitor on that object. SBRndInit creates it and stirs in a built-in byte table, the clock and
 * 32 bytes from CryptographicBuffer. SBRndCreate or SBRndInit must run first, because
 * Monitor.Enter throws on a null object.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using SBUtils;
using SBASN1;
using SBASN1Tree;
using SBSHA2;
using SBSHA;
using SBConstants;
using SBMath;
using SBRandom;
using SBStrUtils;
using SBTypes;
using System.Threading;
using Windows.Storage;
using SBBlowfish;
using SBDES;
using SBRSA;
using SBRC2;
using SBRC4;
using SBSymmetricCrypto;
using SBPEM;
using SBCustomCertStorage;
using  System.IO.Compression;

namespace SBRandom
{
	public class TElRandom
	{
		private int CI;
		private int CJ;
		private byte[] S = new byte[256];
		
		/// <summary>
		/// Seeds from the 4 bytes of the millisecond tick count, so instances created within the
		/// same tick start in the same state.
		/// </summary>
		public TElRandom()
		{
			uint time;

			time = (uint)Environment.TickCount;
			Randomize(BitConverter.GetBytes(time));
		}
		
		public TElRandom(uint TimeSeed)
		{
			Randomize(BitConverter.GetBytes(TimeSeed));
		}
		
		public void Randomize(byte[] Seed)
		{
			int i;
			byte tmp;
			byte[] K = new byte[256];
			ushort i1, j1;
			byte iii;

			i = 0;
			while (true)
			{
				if (i > 255)
					break;
				S[i] = (byte)i;
				i++;
			}
			
			// Builds the 256-byte key schedule by using each seed byte four times, shifted right
			// by 0, 1, 2 and 3 bits, then wrapping back to the first byte; for example, a seed
			// byte of 180 yields 180, 90, 45, 22. Seed needs at least one byte, since Seed[0] is
			// read first.
			i1 = 0;
			j1 = 0;
			iii = 0;
			while (true)
			{
				if (j1 >= 256)
					break;
				K[j1] = (byte)((Seed[i1] >> (int)iii) & 0xFF);
				iii++;
				if (iii > 3)
				{
					i1++;
					iii = 0;
				}
				if (i1 >= (Seed != null ? Seed.Length : 0))
					i1 = 0;
				j1++;
			}
			CJ = 0;
			i = 0;
			while (true)
			{
				if (i > 255)
					break;
				CJ = (CJ + S[i] + K[i]) % 256;
				tmp = S[i];
				S[i] = S[CJ];
				S[CJ] = tmp;
				i++;
			}
			CJ = 0;
			CI = 0;
		}

		public void Randomize(Stream Stream, int Count = 0)
		{
			// A Count of 0 means rewind and use the whole stream; otherwise at most Count bytes
			// are taken, starting from the current position.
			if (Count == 0)
			{
				Stream.Position = 0;
				Count = (int)Stream.Length;
			}
			else
			    Count = (int)SBUtils.__Global.Min((int)(Stream.Length - Stream.Position), Count);
			byte[] Buffer = new byte[Count];
			Stream.Read(Buffer, 0, Buffer != null ? Buffer.Length : 0);
			Randomize(Buffer);
		}

		public byte[] Generate(int Count)
		{
			byte[] Buffer = new byte[Count];
			Generate(ref Buffer, Count);
			return Buffer;
		}
		
		/// <summary>
		/// Writes Count bytes from index 0, so Buffer must be at least Count long. Each byte
		/// advances CI, swaps S[CI] and S[CJ], and outputs S at their sum modulo 256. A Count of
		/// zero or less writes nothing.
		/// </summary>
		public void Generate(ref byte[] Buffer, int Count)
		{
			byte tmp;
			ushort tmp2;
			int i;

			i = 0;
			while (true)
			{
				if (Count <= 0)
					break;
				CI = (CI + 1) % 256;
				CJ = (CJ + S[CI]) % 256;
				tmp = S[CI];
				S[CI] = S[CJ];
				S[CJ] = tmp;
				tmp2 = (ushort)((S[CI] + S[CJ]) % 256);
				Buffer[i] = S[tmp2];
				i++;
				Count--;
			}
		}
		
		public void Generate(byte[] Buffer, int Offset, int Count)
		{
			// Generates into a temporary array and copies it in at Offset, leaving the rest of
			// Buffer unchanged.
			byte[] Buf = new byte[Count];
			Generate(ref Buf, Count);
			SBUtils.__Global.Move(Buf, 0, Buffer, Offset, Count);
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
		
		public void Generate(Stream Stream, int Count)
		{
			byte[] Buffer = new byte[Count];
			Generate(ref Buffer, Buffer != null ? Buffer.Length : 0);
			Stream.Write(Buffer, 0, Buffer != null ? Buffer.Length : 0);
			SBUtils.__Global.ReleaseArray(ref Buffer);
		}
		
		public void Seed(byte[] Buffer)
		{
			int i;
			byte tmp;
			byte[] K = new byte[256];
			ushort i1, j1;
			byte iii;

			// Unlike Randomize, this ignores an empty or null buffer and does not reset S to the
			// identity, so the new bytes are mixed into the existing state.
			if ((Buffer != null ? Buffer.Length : 0) == 0)
				return;
			i1 = 0;
			j1 = 0;
			iii = 0;
			while (true)
			{
				if (j1 >= 256)
					break;
				K[j1] = (byte)((Buffer[i1] >> (int)iii) & 0xFF);
				iii++;
				if (iii > 3)
				{
					i1++;
					iii = 0;
				}
				if (i1 >= (Buffer != null ? Buffer.Length : 0))
					i1 = 0;
				j1++;
			}
			CJ = 0;
			i = 0;
			while (true)
			{
				if (i > 255)
					break;
				CJ = (CJ + S[i] + K[i]) % 256;
				tmp = S[i];
				S[i] = S[CJ];
				S[CJ] = tmp;
				i++;
			}
			CJ = 0;
			CI = 0;
		}
	}

	public class __Global
	{
		internal static TElRandom FGlobalRandom = null;
		
		private static readonly byte[] InitialSeed;
		public static int SBRndTimeSeed()
	   {
		   int Result;
		   int Tick;

		   Tick = Environment.TickCount;
		   Result = Tick;

		   return Result;
		}
		
		public static void SBRndInit()
		{
			byte[] SystemSeed;

			SBRndCreate();
			SBRndSeed(InitialSeed);
			SBRndSeedTime();
			Windows.Security.Cryptography.CryptographicBuffer.CopyToByteArray(
				Windows.Security.Cryptography.CryptographicBuffer.GenerateRandom(32), out SystemSeed);
			SBRndSeed(SystemSeed);
		}
		
		public static void SBRndCreate()
		{
			// Any existing generator is replaced, discarding all the seeding done on it.
			if (FGlobalRandom != null)
				FGlobalRandom = null;
			FGlobalRandom = new TElRandom();
		}
		
		public static void SBRndDestroy()
		{
			FGlobalRandom = null;
		}
		
		public static void SBRndSeed(string Salt = "")
	   {
		   uint Tick;
		   byte[] Tmp = new byte[2];
		   byte[] Key = new byte[20];
           int i, j;
           double D;
		   TMessageDigest256 Dig;
		   byte[] KP, PtB, SaltBuf;
		   TSHA256Context SHA, EmptySHA;
		   EmptySHA = new TSHA256Context();
		   SHA = EmptySHA;

			System.Threading.Monitor.Enter(FGlobalRandom);
			// Each of the 16 rounds hashes the current Key, then 1024 repetitions of the tick
			// count, the OLE date, two tick-derived bytes and the UTF-8 salt. The digest feeds
			// both the generator and the next round. Key starts as 20 bytes of 0x4D; afterwards it
			// holds a 32-byte digest, of which only the first 20 bytes are hashed.
			SBUtils.__Global.FillChar(Key, 20, 0x4D);
			SaltBuf = SBStrUtils.__Global.StrToUTF8(Salt);
			for (i = 0; i <= 15; i++)
			{
				Tick = (uint)Environment.TickCount;
               D = SBUtils.__Global.DateTimeToOADate(DateTime.Now);
				// Tmp folds the tick's four bytes into two; for example, Tick 0x12345678 gives
				// Tmp[0] = 0x12 ^ 0x78 = 0x6A and Tmp[1] = 0x34 ^ 0x56 = 0x62.
				Tmp[0] = (byte)((Tick >> 24) ^ (Tick & 0xFF));
				Tmp[1] = (byte)(((Tick >> 16) & 0xFF) ^ ((Tick >> 8) & 0xFF));
				SBSHA2.__Global.InitializeSHA256(ref SHA);
				SBSHA2.__Global.HashSHA256(ref SHA, Key, 0, 20);
				KP = BitConverter.GetBytes(Tick);
				PtB = BitConverter.GetBytes(D);
				for (j = 0; j <= 1023; j++)
				{
					SBSHA2.__Global.HashSHA256(ref SHA, KP, 0, 4);
					SBSHA2.__Global.HashSHA256(ref SHA, PtB, 0, 8);
					SBSHA2.__Global.HashSHA256(ref SHA, Tmp, 0, 2);
					SBSHA2.__Global.HashSHA256(ref SHA, SaltBuf, 0, SaltBuf != null ? (uint)SaltBuf.Length : 0);
				}
				Dig = SBSHA2.__Global.FinalizeSHA256(ref SHA);
				Key = SBUtils.__Global.DigestToByteArray256(Dig);
				FGlobalRandom.Seed(Key);
			}
			System.Threading.Monitor.Exit(FGlobalRandom);
		}
		
		public static void SBRndSeed(byte[] Buffer)
		{
			System.Threading.Monitor.Enter(FGlobalRandom);
			FGlobalRandom.Seed(Buffer);
			System.Threading.Monitor.Exit(FGlobalRandom);
		}
		
		public static void SBRndSeedTime()
        {
		   uint Tick;
		   byte[] BB;
           double D;

           // Packs four copies of the 4-byte tick and the 8-byte OLE date into 48 bytes,
           // alternating them from offsets 0, 12, 24 and 36.
           BB = new byte[48];
           Tick = (uint)Environment.TickCount;
           D = SBUtils.__Global.DateTimeToOADate(DateTime.Now);
           byte[] TickBytes = BitConverter.GetBytes(Tick);
           byte[] TimeBytes = BitConverter.GetBytes(D);

           SBUtils.__Global.Move(TickBytes, 0, BB, 0, 4);
           SBUtils.__Global.Move(TickBytes, 0, BB, 12, 4);
           SBUtils.__Global.Move(TickBytes, 0, BB, 24, 4);
           SBUtils.__Global.Move(TickBytes, 0, BB, 36, 4);
           
           SBUtils.__Global.Move(TimeBytes, 0, BB, 4, 8);
           SBUtils.__Global.Move(TimeBytes, 0, BB, 16, 8);
           SBUtils.__Global.Move(TimeBytes, 0, BB, 28, 8);
           SBUtils.__Global.Move(TimeBytes, 0, BB, 40, 8);
           SBRndSeed(BB);
		}
		
		public static void SBRndGenerate(ref byte[] Buffer, int Size)
		{
			System.Threading.Monitor.Enter(FGlobalRandom);
			FGlobalRandom.Generate(ref Buffer, Size);
			System.Threading.Monitor.Exit(FGlobalRandom);
		}
		
		public static void SBRndGenerate(byte[] Buffer, int Offset, int Count)
		{
			System.Threading.Monitor.Enter(FGlobalRandom);
			FGlobalRandom.Generate(Buffer, Offset, Count);
			System.Threading.Monitor.Exit(FGlobalRandom);
		}
		
		/// <summary>
		/// Sets A to a random number of Bytes bytes from the global generator.
		/// </summary>
		public static void SBRndGenerateLInt(SBMath.TLInt A, int Bytes)
		{
			byte[] Buffer = new byte[Bytes];
			SBRndGenerate(Buffer, 0, Bytes);
			SBUtils.__Global.PointerToLInt(ref A, Buffer, 0, Bytes);
		}

		public static uint SBRndGenerate(uint UpperBound = 0)
		{
			byte[] Buffer = new byte[4];
			SBRndGenerate(ref Buffer, 4);
			// The four bytes are read in the platform's byte order. A nonzero UpperBound reduces
			// the value with modulo, so UpperBound 10 gives 0 to 9, while 0 keeps the full 32-bit
			// range.
			uint Result = BitConverter.ToUInt32(Buffer, 0);
			if (UpperBound != 0)
				Result %= UpperBound;
			return Result;
		}
		
		public static void SBRndRandomize(byte[] Seed)
		{
			System.Threading.Monitor.Enter(FGlobalRandom);
			FGlobalRandom.Randomize(Seed);
			System.Threading.Monitor.Exit(FGlobalRandom);
		}
		
		static __Global()
		{
			InitialSeed = new byte[]{105, 110, 105, 116, 105, 97, 108, 105, 122, 97, 116, 105, 111, 110};
		}
	}
}
