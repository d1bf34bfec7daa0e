/*
 * Implements ElGamal key generation, encryption, decryption, signing and verification over SBMath
 * TLInt big integers, and DER encoding of signatures and keys through the SBASN1 tag classes.
 * Generate builds P as 2 times a prime Q times a subset of smaller primes, plus one. It steps
 * through those subsets with NextCombination and sizes Q with WienerQBits, which reads the table
 * that the static constructor fills before any use. Each arithmetic method pairs LCreate with
 * LDestroy in a finally block. The encoders put a zero byte in front of any value whose top bit is
 * set, so the INTEGER reads as positive.
 */
namespace SBElgamal
{
    using SBASN1;
    using SBASN1Tree;
    using SBConstants;
    using SBElgamal;
    using SBMath;
    using SBRandom;
    using System;
    using System.Runtime.InteropServices;

    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class __Global
    {

        /// <summary>
        /// Object identifier string that both key encoders convert with StrToOID and write into the
        /// algorithm field.
        /// </summary>
        internal const string SB_ELGAMAL_OID = "1.3.14.7.2.1.1";

        /// <summary>
        /// Rows of (upper bound on P's bit size, bit size for Q), searched in ascending row order
        /// by WienerQBits.
        /// </summary>
        private static readonly int[,] WienerBits;

        /// <summary>
        /// Generates an ElGamal private and public key pair.
        /// </summary>
        /// <param name="Bits">Key size in bits.</param>
        /// <param name="P">Prime modulus. </param>
        /// <param name="G">Public component. </param>
        /// <param name="X">Private exponent. </param>
        /// <param name="Y">Public component. </param>
        public static bool Generate(int Bits, TLInt P, TLInt G, TLInt X, TLInt Y, TSBMathProgressFunc ProgressFunc = null, object Data = null)
		{
			byte[] Flags = ((byte[])null);
			int i = default(int);
			int Count = default(int);
			int QBits = default(int);
			int K = default(int);
			int Tries = default(int);
			int Found = default(int);
			int N = default(int);
			int PBits = default(int);
			int Used = default(int);
			TLInt[] QI = ((TLInt[])null);
			bool Ready = default(bool);
			bool Result = default(bool);
			TLInt Q = default(TLInt);
			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			TLInt Temp = default(TLInt);
			TLInt Temp2 = default(TLInt);

			// Sizes below 512 bits are refused before the try block, so the finally block never
			// runs on unallocated temporaries.
			Result = false;
			if (Bits < 512)
			{
				return Result;
			}
			// For Bits = 1024: WienerQBits gives 165, N = (1024 - 165 - 1) / 165 = 5 small primes,
			// K = 858 / 5 = 171 bits each, and QBits becomes 1024 - 5 * 171 = 169, so Q and the
			// five primes together fill the requested size.
			QBits = WienerQBits(Bits);
			N = (Bits - QBits - 1) / QBits;
			K = Bits - QBits - 1;
			K = K / N;
			QBits = Bits - (K * N);
			// Count is the size of the pool the N primes are chosen from, at least 15; with N = 5
			// it is 17. Since Count >= N + 2, two slots past the selected primes stay free for Q
			// and 2 in the generator test.
			Count = 3 * N + 2;
			if (Count < 15)
			{
				Count = 15;
			}
			QI = new TLInt[Count];
			// Flags[i] == 1 marks QI[i] as a factor of the candidate P.
			SBUtils.__Global.SetLength(ref Flags, Count);
			SBMath.__Global.LCreate(out Q);
			SBMath.__Global.LCreate(out T2);
			SBMath.__Global.LCreate(out Temp);
			SBMath.__Global.LCreate(out Temp2);
			SBMath.__Global.LCreate(out T1);
			for (i = 0; i < Count; i++)
			{
				SBMath.__Global.LCreate(out QI[i]);
			}
			try
			{
				Ready = false;
				do
				{
					try
					{
						// Q and the whole pool are drawn fresh on each outer pass. A math
						// exception ends generation with false, and the finally block still frees
						// everything.
						SBMath.__Global.LGenPrimeEx(Q, QBits, false, ProgressFunc, Data, true);
						for (i = 0; i < Count; i++)
						{
							SBMath.__Global.LGenPrimeEx(QI[i], K, false, ProgressFunc, Data, false);
						}
					}
					catch (SBMath.EElMathException)
					{
						return Result;
					}

					// Starts with the first N pool primes selected and the rest cleared;
					// NextCombination steps forward from this arrangement.
					for (i = N; i < Count; i++)
					{
						Flags[i] = 0;
					}
					for (i = 0; i < N; i++)
					{
						Flags[i] = 1;
					}
					Tries = 0;
					Found = 0;
					do
					{
						// Candidate P = 2 * Q * (product of selected QI) + 1, so the prime factors
						// of P - 1 are known: 2, Q and each selected QI.
						SBMath.__Global.LMultSh(Q, 2, ref P);
						for (i = 0; i < Count; i++)
						{
							if (Flags[i] == 1)
							{
								SBMath.__Global.LMult(P, QI[i], ref T1);
								SBMath.__Global.LCopy(ref P, T1);
							}
						}
						SBMath.__Global.LAdd(P, 1, ref P);
						PBits = (int)SBMath.__Global.LBitCount(P);
						// After 20 short candidates since the last adjustment, Q is redrawn one
						// bit longer; after 20 long ones it is redrawn one bit shorter. Both
						// counters reset after either change.
						if (PBits < Bits)
						{
							Tries++;
							if (Tries >= 20)
							{
								Tries = 0;
								Found = 0;
								QBits++;
								try
								{
									SBMath.__Global.LGenPrimeEx(Q, QBits, false, ProgressFunc, Data, true);
								}
								catch (SBMath.EElMathException)
								{
									return Result;
								}
							}
						}
						if (PBits > Bits)
						{
							Found++;
							if (Found >= 20)
							{
								Tries = 0;
								Found = 0;
								QBits--;
								try
								{
									SBMath.__Global.LGenPrimeEx(Q, QBits, false, ProgressFunc, Data, true);
								}
								catch (SBMath.EElMathException)
								{
									return Result;
								}
							}
						}
						try
						{
							// Only a candidate of exactly Bits bits that passes LIsPrime ends the
							// search. Otherwise the next subset is tried, and once NextCombination
							// runs out, the outer loop draws a new Q and pool.
							if ((PBits == Bits) && SBMath.__Global.LIsPrime(P, ProgressFunc, Data, true))
							{
								Ready = true;
							}
						}
						catch (SBMath.EElMathException)
						{
							return Result;
						}
					}
					while (!Ready && NextCombination(ref Flags));
				}
				while (!Ready);
				Ready = false;
				SBMath.__Global.LSub(P, 1, ref T2);
				Used = 0;
				// Compacts the selected primes to the front of QI, so that QI[0..Used) holds them.
				for (i = 0; i < Count; i++)
				{
					if (Flags[i] == 1)
					{
						if (i != Used)
						{
							SBMath.__Global.LSwap(ref QI[Used], ref QI[i]);
						}
						Used++;
					}
				}
				// Q is swapped into the array and 2 is placed after it, so QI[0..Used) then lists
				// every prime factor of P - 1. Because of the swap, the finally loop over QI frees
				// the generated Q, and LDestroy(ref Q) frees the pool entry Q received.
				SBMath.__Global.LSwap(ref QI[Used], ref Q);
				QI[Used + 1].Length = 1;
				QI[Used + 1].Digits[0] = 2;
				Used += 2;
				// G starts at 4 and is incremented before each test, so the first candidate is 5.
				G.Digits[0] = 4;
				G.Length = 1;
				do
				{
					G.Digits[0]++;
					// For each prime factor q of P - 1, G^((P - 1) / q) mod P must differ from 1.
					// One result of 1 rejects G, and passing the last factor sets Ready, so G
					// generates the whole multiplicative group mod P.
					for (i = 0; i < Used; i++)
					{
						// Temp receives the quotient (P - 1) / QI[i], used as the exponent; Temp2
						// is overwritten by the power right after.
						SBMath.__Global.LDiv(T2, QI[i], ref Temp, ref Temp2);
						try
						{
							SBMath.__Global.LMModPower(G, Temp, P, ref Temp2, ProgressFunc, Data, true);
						}
						catch (SBMath.EElMathException)
						{
							return Result;
						}
						// The trim is needed before the test, because the test reads Length and
						// Digits[0] directly.
						SBMath.__Global.LTrim(ref Temp2);
						if ((Temp2.Length == 1) && (Temp2.Digits[0] == 1))
						{
							break;
						}
						if (i == (Used - 1))
						{
							Ready = true;
						}
					}
				}
				while (!Ready);
				// X gets a random value of size (QBits * 2) >> 3, e.g. 42 for QBits = 169. It is
				// then halved until it is not above P and forced odd, so it is never zero.
				SBRandom.__Global.SBRndGenerateLInt(X, ((QBits * 2) >> 3));
				while (SBMath.__Global.LGreater(X, P))
				{
					SBMath.__Global.LShr(ref X);
				}
				X.Digits[0] = X.Digits[0] | 1;
				try
				{
					// Public value Y = G^X mod P.
					SBMath.__Global.LMModPower(G, X, P, ref Y, ProgressFunc, Data, true);
				}
				catch (SBMath.EElMathException)
				{
					return Result;
				}

				Result = true;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Temp);
				SBMath.__Global.LDestroy(ref Temp2);
				SBMath.__Global.LDestroy(ref Q);
				SBMath.__Global.LDestroy(ref T2);
				SBMath.__Global.LDestroy(ref T1);
				for (i = 0; i < Count; i++)
				{
					SBMath.__Global.LDestroy(ref QI[i]);
				}
			}
			return Result;
		}

        /// <summary>
        /// Receives P, G, X and Y as byte buffers from IntExternalGenerate and converts them into
        /// the caller's TLInt values, releasing the buffers in either case. Any exception,
        /// including the one IntExternalGenerate throws, yields false.
        /// </summary>
        public static bool ExternalGenerate(int Bits, TLInt P, TLInt G, TLInt X, TLInt Y, TSBMathProgressFunc ProgressFunc = null, object Data = null)
        {
            bool result = false;
            byte[] StrP = (byte[])null;
            byte[] StrG = (byte[])null;
            byte[] StrX = (byte[])null;
            byte[] StrY = (byte[])null;
            try
            {
                SBElgamal.__Global.IntExternalGenerate(Bits, ref StrP, ref StrG, ref StrX, ref StrY);
                try
                {
                    SBUtils.__Global.PointerToLInt(ref P, StrP);
                    SBUtils.__Global.PointerToLInt(ref G, StrG);
                    SBUtils.__Global.PointerToLInt(ref X, StrX);
                    SBUtils.__Global.PointerToLInt(ref Y, StrY);
                }
                finally
                {
                    SBUtils.__Global.ReleaseArrays(ref StrP, ref StrG, ref StrX, ref StrY);
                }
                result = true;
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Always returns false, in line with IntExternalGenerate, which always throws.
        /// </summary>
        public static bool ExternalGenerationSupported()
        {
            bool result = false;
            return result;
        }

		/// <summary>
		/// Encrypts Src with the ElGamal public key (P, G, Y): A = G^K mod P, B = Y^K * Src mod P
		/// for a random K.
		/// </summary>
		public static bool Encrypt(TLInt Src, TLInt P, TLInt G, TLInt Y, TLInt A, TLInt B)
		{
			TLInt K = default(TLInt);
			TLInt Temp = default(TLInt);
			bool Result = default(bool);
			if ((SBMath.__Global.LGreater(Src, P) || SBMath.__Global.LGreater(G, P)) || SBMath.__Global.LGreater(Y, P))
			{
				Result = false;
				return Result;
			}
			SBMath.__Global.LCreate(out K);
			SBMath.__Global.LCreate(out Temp);
			try
			{
				// K is drawn like in Sign: no larger than P and not zero.
				do
				{
					SBMath.__Global.LGenerate(ref K, P.Length);
					while (!SBMath.__Global.LGreater(P, K))
					{
						SBMath.__Global.LShr(ref K);
					}
				}
				while (SBMath.__Global.LNull(K));
				// A = G^K mod P and Temp = Y^K mod P. K's storage is then reused for Temp * Src,
				// which is reduced mod P into B.
				SBMath.__Global.LMModPower(G, K, P, ref A, null, null, false);
				SBMath.__Global.LMModPower(Y, K, P, ref Temp, null, null, false);
				SBMath.__Global.LMult(Temp, Src, ref K);
				SBMath.__Global.LModEx(K, P, ref B);
				Result = true;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref K);
				SBMath.__Global.LDestroy(ref Temp);
			}
			return Result;
		}

		/// <summary>
		/// Decrypts an ElGamal-encrypted value.
		/// </summary>
		public static bool Decrypt(TLInt P, TLInt G, TLInt X, TLInt A, TLInt B, TLInt Dest)
		{
			TLInt Gcd = default(TLInt);
			TLInt Temp = default(TLInt);
			bool Result = default(bool);
			if (((SBMath.__Global.LGreater(G, P) || SBMath.__Global.LGreater(X, P)) || SBMath.__Global.LGreater(A, P)) || SBMath.__Global.LGreater(B, P))
			{
				Result = false;
				return Result;
			}
			SBMath.__Global.LCreate(out Gcd);
			SBMath.__Global.LCreate(out Temp);
			try
			{
				// Result is B * Temp^X mod P, where Temp is LGCD's second output for A and P. This
				// gives back Src when Temp is A's inverse mod P, since A^X = G^(K*X) = Y^K.
				SBMath.__Global.LGCD(A, P, ref Gcd, ref Temp);
				SBMath.__Global.LMModPower(Temp, X, P, ref Gcd, null, null, false);
				SBMath.__Global.LMult(B, Gcd, ref Temp);
				SBMath.__Global.LModEx(Temp, P, ref Dest);
				Result = true;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Gcd);
				SBMath.__Global.LDestroy(ref Temp);
			}
			return Result;
		}

		/// <summary>
		/// Assembles an ElGamal signature.
		/// </summary>
		public static bool Sign(TLInt Src, TLInt P, TLInt G, TLInt X, TLInt A, TLInt B)
		{
			TLInt K = default(TLInt);
			TLInt K2 = default(TLInt);
			TLInt Temp = default(TLInt);
			TLInt R = default(TLInt);
			TLInt S = default(TLInt);
			TLInt MaxVal = default(TLInt);
			bool Result = default(bool);
			if ((SBMath.__Global.LGreater(Src, P) || SBMath.__Global.LGreater(G, P)) || SBMath.__Global.LGreater(X, P))
			{
				Result = false;
				return Result;
			}
			SBMath.__Global.LCreate(out K);
			SBMath.__Global.LCreate(out K2);
			SBMath.__Global.LCreate(out Temp);
			SBMath.__Global.LCreate(out R);
			SBMath.__Global.LCreate(out S);
			SBMath.__Global.LCreate(out MaxVal);
			try
			{
				// S = P - MaxVal is the modulus for the exponent arithmetic below.
				SBMath.__Global.LSub(P, MaxVal, ref S);
				// K is drawn no larger than P, made odd, and redrawn until LGCD's first output
				// with S is 1. K2, its second output, is the factor B is multiplied by.
				do
				{
					SBMath.__Global.LGenerate(ref K, P.Length);
					while (SBMath.__Global.LGreater(K, P))
					{
						SBMath.__Global.LShr(ref K);
					}
					K.Digits[0] = K.Digits[0] | 1;
					SBMath.__Global.LGCD(K, S, ref Temp, ref K2);
				}
				while (!((Temp.Length == 1) && (Temp.Digits[0] == 1)));
				// A = G^K mod P and R = A * X mod S.
				SBMath.__Global.LMModPower(G, K, P, ref A, null, null, false);
				SBMath.__Global.LMult(A, X, ref Temp);
				SBMath.__Global.LModEx(Temp, S, ref R);
				// When Src is not above R, S is added first so that the subtraction cannot go
				// negative. Then B = (Src - R) * K2 mod S.
				if (!SBMath.__Global.LGreater(Src, R))
				{
					SBMath.__Global.LAdd(Src, S, ref Temp);
				}
				else
				{
					SBMath.__Global.LCopy(ref Temp, Src);
				}
				SBMath.__Global.LSub(Temp, R, ref B);
				SBMath.__Global.LMult(B, K2, ref Temp);
				SBMath.__Global.LModEx(Temp, S, ref B);
				Result = true;
			}
			finally
			{
				SBMath.__Global.LDestroy(ref K);
				SBMath.__Global.LDestroy(ref K2);
				SBMath.__Global.LDestroy(ref Temp);
				SBMath.__Global.LDestroy(ref S);
				SBMath.__Global.LDestroy(ref R);
				SBMath.__Global.LDestroy(ref MaxVal);
			}
			return Result;
		}

		/// <summary>
		/// Verifies an ElGamal signature.
		/// </summary>
		public static bool Verify(TLInt Src, TLInt P, TLInt G, TLInt Y, TLInt A, TLInt B)
		{
			TLInt T1 = default(TLInt);
			TLInt T2 = default(TLInt);
			TLInt T3 = default(TLInt);
			bool Result = default(bool);
			if ((((SBMath.__Global.LGreater(Src, P) || SBMath.__Global.LGreater(G, P)) || SBMath.__Global.LGreater(Y, P)) || SBMath.__Global.LGreater(A, P)) || SBMath.__Global.LGreater(B, P))
			{
				Result = false;
				return Result;
			}
			SBMath.__Global.LCreate(out T1);
			SBMath.__Global.LCreate(out T2);
			SBMath.__Global.LCreate(out T3);
			try
			{
				// Accepts when Y^A * A^B mod P equals G^Src mod P. T1 is reused to hold the
				// reduced product.
				SBMath.__Global.LMModPower(Y, A, P, ref T1, null, null, false);
				SBMath.__Global.LMModPower(A, B, P, ref T2, null, null, false);
				SBMath.__Global.LMult(T1, T2, ref T3);
				SBMath.__Global.LModEx(T3, P, ref T1);
				SBMath.__Global.LMModPower(G, Src, P, ref T2, null, null, false);
				Result = SBMath.__Global.LEqual(T2, T1);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref T1);
				SBMath.__Global.LDestroy(ref T2);
				SBMath.__Global.LDestroy(ref T3);
			}
			return Result;
		}

		/// <summary>
		/// Encodes Elgamal signature data.
		/// </summary>
		/// <param name="R">"r"-value of Elgamal signature.</param>
		/// <param name="S">"s"-value of Elgamal signature.</param>
		/// <param name="Blob">Buffer for output.</param>
		/// <param name="BlobSize">Output buffer size.</param>
		public static bool EncodeResult(byte[] R, byte[] S, ref byte[] Blob, ref int BlobSize)
		{
			int I = default(int);
			int J = default(int);
			int Size = default(int);
			byte[] RTmp = ((byte[])null);
			byte[] STmp = ((byte[])null);
			bool Result = default(bool);
			TElASN1ConstrainedTag Cur = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag Rec = default(TElASN1SimpleTag);
			object Obj = default(object);

			// A null R or S counts as length zero in the size estimate.
			I = (S != null) ? S.Length : 0;
			J = (R != null) ? R.Length : 0;
			// The estimate is the two contents plus 16 bytes. If BlobSize is smaller, it is set to
			// the estimate and false is returned, so the caller can allocate and call again.
			Size = J + I + 16;
			if (BlobSize < Size)
			{
				BlobSize = Size;
				Result = false;
				return Result;
			}
			// A first byte of 128 or more gets a zero byte in front so the INTEGER stays positive;
			// e.g. {0x9A, 0x01} becomes {0x00, 0x9A, 0x01}.
			if (R[0] >= 128)
			{
				RTmp = new byte[(J + 1)];
				SBUtils.__Global.Move(R, 0, RTmp, 1, J);
				RTmp[0] = 0;
			}
			else
			{
				RTmp = new byte[J];
				SBUtils.__Global.Move(R, 0, RTmp, 0, J);
			}
			if (S[0] >= 128)
			{
				STmp = new byte[(I + 1)];
				SBUtils.__Global.Move(S, 0, STmp, 1, I);
				STmp[0] = 0;
			}
			else
			{
				STmp = new byte[I];
				SBUtils.__Global.Move(S, 0, STmp, 0, I);
			}
			Cur = new TElASN1ConstrainedTag();
			try
			{
				// Tag 48 is SEQUENCE and tag 2 is INTEGER, so the output is SEQUENCE { r, s }.
				Cur.TagId = 48;
				Rec = Cur.GetField(Cur.AddField(false)) as TElASN1SimpleTag;
				Rec.TagId = 2;
				Rec.Content = RTmp;
				Rec = Cur.GetField(Cur.AddField(false)) as TElASN1SimpleTag;
				Rec.TagId = 2;
				Rec.Content = STmp;
				Result = Cur.SaveToBuffer(ref Blob, ref BlobSize);
			}
			finally
			{
				Obj = Cur;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Cur = (TElASN1ConstrainedTag)Obj;
			}
			SBUtils.__Global.ReleaseBuffer(ref RTmp);
			SBUtils.__Global.ReleaseBuffer(ref STmp);
			return Result;
		}

		/// <summary>
		/// Decodes Elgamal signature data.
		/// </summary>
		/// <param name="Blob">Input ASN.1 data.</param>
		/// <param name="R">Signature's "r" component.</param>
		/// <param name="RSize">Output buffer size for r. </param>
		/// <param name="S">Signature's "s" component. </param>
		/// <param name="SSize">Output buffer size for s.</param>
		public static bool DecodeResult(byte[] Blob, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
		{
			TElASN1ConstrainedTag Tmp = default(TElASN1ConstrainedTag);
			byte[] RR = ((byte[])null);
			byte[] SS = ((byte[])null);
			bool Result = false;
			TElASN1ConstrainedTag Cur = default(TElASN1ConstrainedTag);
			object Obj = default(object);
			int RLen = default(int);
			int SLen = default(int);

			Tmp = new TElASN1ConstrainedTag();
			try
			{
				// A blob that fails to load leaves Result false.
				if (Tmp.LoadFromBuffer(Blob))
				{
					// The loaded tag is a container that must hold exactly one child, the
					// signature SEQUENCE.
					if (!Tmp.IsConstrained || (Tmp.Count != 1))
					{
						Result = false;
						return Result;
					}
					Cur = Tmp.GetField(0) as TElASN1ConstrainedTag;
					if ((Cur == null) || (Cur.TagId != 48))
					{
						Result = false;
						return Result;
					}
					if (Cur.Count != 2)
					{
						Result = false;
						return Result;
					}
					// Both fields must be primitive INTEGERs, r first and then s.
					if ((Cur.GetField(0).IsConstrained || Cur.GetField(1).IsConstrained) || ((Cur.GetField(0).TagId != 2) || (Cur.GetField(1).TagId != 2)))
					{
						Result = false;
						return Result;
					}
					RR = (Cur.GetField(0) as TElASN1SimpleTag).Content;
					SS = (Cur.GetField(1) as TElASN1SimpleTag).Content;
					RLen = (RR != null) ? RR.Length : 0;
					SLen = (SS != null) ? SS.Length : 0;
					// If either caller buffer is too small, both sizes are set to the needed
					// lengths and false is returned, so the caller can resize and retry.
					if ((RLen > RSize) || (SLen > SSize))
					{
						RSize = RLen;
						SSize = SLen;
						Result = false;
						return Result;
					}
					// Contents are copied as stored, so a leading zero sign byte stays in the
					// output.
					SBUtils.__Global.Move(RR, 0, R, 0, RLen);
					RSize = RLen;
					SBUtils.__Global.Move(SS, 0, S, 0, SLen);
					SSize = SLen;
					Result = true;
				}
			}
			finally
			{
				Obj = Tmp;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Tmp = (TElASN1ConstrainedTag)Obj;
				SBUtils.__Global.ReleaseBuffer(ref RR);
				SBUtils.__Global.ReleaseBuffer(ref SS);
			}
			return Result;
		}

		/// <summary>
		/// Encodes an Elgamal public key.
		/// </summary>
		public static bool EncodePublicKey(byte[] P, byte[] G, byte[] Y, ref byte[] OutBuffer, ref int OutSize)
		{
			TElASN1ConstrainedTag Cur = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag Bin = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag Rec = default(TElASN1SimpleTag);
			byte[] Bit = ((byte[])null);
			int Dummy = default(int);
			object Obj = default(object);

			// Builds SEQUENCE { SEQUENCE { OID, SEQUENCE { P, G } }, BIT STRING }, where the BIT
			// STRING holds a zero byte followed by the encoded INTEGER of Y.
			Cur = new TElASN1ConstrainedTag();
			try
			{
				Cur.TagId = 48;
				Bin = Cur.GetField(Cur.AddField(true)) as TElASN1ConstrainedTag;
				Bin.TagId = 48;
				Rec = Bin.GetField(Bin.AddField(false)) as TElASN1SimpleTag;
				Rec.TagId = 6;
				Rec.Content = SBStrUtils.__Global.StrToOID(SBElgamal.__Global.SB_ELGAMAL_OID);
				// Bin is rebound to the inner parameter SEQUENCE, so the next two INTEGERs are
				// placed inside it.
				Bin = Bin.GetField(Bin.AddField(true)) as TElASN1ConstrainedTag;
				Bin.TagId = 48;
				Rec = Bin.GetField(Bin.AddField(false)) as TElASN1SimpleTag;
				Rec.TagId = 2;
				Rec.Content = SBElgamal.__Global.FormatIntegerValue(P);
				Rec = Bin.GetField(Bin.AddField(false)) as TElASN1SimpleTag;
				Rec.TagId = 2;
				Rec.Content = SBElgamal.__Global.FormatIntegerValue(G);
				Rec = new TElASN1SimpleTag();
				try
				{
					Rec.TagId = 2;
					Rec.Content = SBElgamal.__Global.FormatIntegerValue(Y);
					Dummy = 0;
					// Y is encoded on its own first. The call with Dummy = 0 is relied on to put
					// the needed size in Dummy; Bit is then resized and the tag saved into it
					// again.
					Rec.SaveToBuffer(ref Bit, ref Dummy);
					SBUtils.__Global.SetLength(ref Bit, Dummy);
					Rec.SaveToBuffer(ref Bit, ref Dummy);
					SBUtils.__Global.SetLength(ref Bit, Dummy);
				}
				finally
				{
					Obj = Rec;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Rec = (TElASN1SimpleTag)Obj;
				}
				Rec = Cur.GetField(Cur.AddField(false)) as TElASN1SimpleTag;
				Rec.TagId = 3;
				// Tag 3 is BIT STRING; its leading zero byte is the DER count of unused bits.
				Rec.Content = SBUtils.__Global.SBConcatBuffers(SBUtils.__Global.GetBufferTypeFromByte(0), Bit);
				return Cur.SaveToBuffer(ref OutBuffer, ref OutSize);
			}
			finally
			{
				Obj = Cur;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Cur = (TElASN1ConstrainedTag)Obj;
				SBUtils.__Global.ReleaseBuffer(ref Bit);
			}
		}

		/// <summary>
		/// Encodes an Elgamal private key.
		/// </summary>
		public static bool EncodePrivateKey(byte[] P, byte[] G, byte[] X, ref byte[] OutBuffer, ref int OutSize)
		{
			TElASN1ConstrainedTag Cur = default(TElASN1ConstrainedTag);
			TElASN1ConstrainedTag Bin = default(TElASN1ConstrainedTag);
			TElASN1SimpleTag Rec = default(TElASN1SimpleTag);
			byte[] Bit = ((byte[])null);
			int Dummy = default(int);
			object Obj = default(object);

			// Same layout as EncodePublicKey, with an INTEGER 0 in front and X in place of Y
			// inside the BIT STRING.
			Cur = new TElASN1ConstrainedTag();
			try
			{
				Cur.TagId = 48;
				Rec = Cur.GetField(Cur.AddField(false)) as TElASN1SimpleTag;
				Rec.TagId = 2;
				SBASN1Tree.__Global.ASN1WriteInteger(Rec, 0);
				Bin = Cur.GetField(Cur.AddField(true)) as TElASN1ConstrainedTag;
				Bin.TagId = 48;
				Rec = Bin.GetField(Bin.AddField(false)) as TElASN1SimpleTag;
				Rec.TagId = 6;
				Rec.Content = SBStrUtils.__Global.StrToOID(SBElgamal.__Global.SB_ELGAMAL_OID);
				Bin = Bin.GetField(Bin.AddField(true)) as TElASN1ConstrainedTag;
				Bin.TagId = 48;
				Rec = Bin.GetField(Bin.AddField(false)) as TElASN1SimpleTag;
				Rec.TagId = 2;
				Rec.Content = SBElgamal.__Global.FormatIntegerValue(P);
				Rec = Bin.GetField(Bin.AddField(false)) as TElASN1SimpleTag;
				Rec.TagId = 2;
				Rec.Content = SBElgamal.__Global.FormatIntegerValue(G);
				Rec = new TElASN1SimpleTag();
				try
				{
					Rec.TagId = 2;
					Rec.Content = SBElgamal.__Global.FormatIntegerValue(X);
					Dummy = 0;
					Rec.SaveToBuffer(ref Bit, ref Dummy);
					SBUtils.__Global.SetLength(ref Bit, Dummy);
					Rec.SaveToBuffer(ref Bit, ref Dummy);
					SBUtils.__Global.SetLength(ref Bit, Dummy);
				}
				finally
				{
					Obj = Rec;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Rec = (TElASN1SimpleTag)Obj;
				}
				Rec = Cur.GetField(Cur.AddField(false)) as TElASN1SimpleTag;
				Rec.TagId = 3;
				Rec.Content = SBUtils.__Global.SBConcatBuffers(SBUtils.__Global.GetBufferTypeFromByte(0), Bit);
				return Cur.SaveToBuffer(ref OutBuffer, ref OutSize);
			}
			finally
			{
				Obj = Cur;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Cur = (TElASN1ConstrainedTag)Obj;
				SBUtils.__Global.ReleaseBuffer(ref Bit);
			}
		}

		/// <summary>
		/// Returns the Q size from the first row whose bound is at least PBits: e.g. 1000 and 1024
		/// give 165, and 1025 gives 183. Above 5120 it returns (PBits &gt;&gt; 3) + 200, e.g. 6144
		/// gives 968. The loop covers the table's 19 rows.
		/// </summary>
		internal static int WienerQBits(int PBits)
		{
			int Result = default(int);
			for (int i = 0; i <= 18; i++)
			{
				if (PBits <= WienerBits[i, 0])
				{
					Result = WienerBits[i, 1];
					return Result;
				}
			}
			Result = (PBits >> 3) + 200;
			return Result;
		}

		/// <summary>
		/// Always throws, and ExternalGenerate catches the exception and reports false.
		/// </summary>
		internal static void IntExternalGenerate(int Bits, ref byte[] P, ref byte[] G, ref byte[] X, ref byte[] Y)
		{
			throw new SBUtils.EZalreNoError("Method not implemented for the active platform: SBElgamal.IntExternalGenerate()");
		}

		/// <summary>
		/// Turns magnitude bytes into INTEGER content. Null or empty input becomes the buffer built
		/// from byte 0, and a first byte of 128 or more gets a zero byte in front, e.g. {0xFF}
		/// becomes {0x00, 0xFF}. Anything else is copied unchanged.
		/// </summary>
		internal static byte[] FormatIntegerValue(byte[] Buffer)
		{
			byte[] Result = ((byte[])null);
			int i = (Buffer != null) ? Buffer.Length : 0;
			if (i == 0)
			{
				Result = SBUtils.__Global.GetBufferTypeFromByte(0);
			}
			else if (Buffer[0] >= 128)
			{
				SBUtils.__Global.SetLength(ref Result, i + 1);
				SBUtils.__Global.Move(Buffer, 0, Result, 1, i);
				Result[0] = 0;
			}
			else
			{
				SBUtils.__Global.SetLength(ref Result, i);
				SBUtils.__Global.Move(Buffer, 0, Result, 0, i);
			}
			return Result;
		}

		/// <summary>
		/// Rows must stay in ascending order of their first column, because WienerQBits returns at
		/// the first bound that fits.
		/// </summary>
		static __Global()
		{
			int[,] TempWienerBits = new int[,] 
			{
				{ 512, 119}, { 768, 145 }, { 1024, 165}, {1280, 183}, {1536, 198}, {1792, 212}, {2048, 225}, {2304, 237 }, 
				{ 2560, 249}, { 2816, 259}, {3072, 269}, {3328, 279}, {3584, 288}, {3840, 296}, {4096, 305}, {4352, 313}, 
				{ 4608, 320}, {4864, 328}, {5120, 335}
			};

			WienerBits = TempWienerBits;
		}

		/// <summary>
		/// Advances a 0/1 flag array to the next arrangement with the same number of ones, and
		/// returns false when the lowest run of ones already reaches the end. It moves the top one
		/// of that run up to J and packs the other ONs - 1 ones from index 0. Example: {1,1,0,0}
		/// -&gt; {1,0,1,0} -&gt; {0,1,1,0} -&gt; {1,0,0,1}.
		/// </summary>
		private static bool NextCombination(ref byte[] Data)
		{
            byte[] _Data = Data;
            int Size;
            if (Data != null)
                Size = _Data.Length;
            else
                Size = 0;
            
            int I, J;
			int N = Size;
            I = 0;
            while (true)
            {
                if (!((I < N) && (Data[I] == 0)))
                    break;
                I++;
            }
			int ONs = 0;

			J = I;
            while (true)
            {
                if (!((J < N) && (Data[J] != 0)))
                    break;
                ONs++;
                J++;
            }
			bool Result;
			if (J >= N)
			{
				Result = false;
			}
			else
			{
				Data[J] = Data[J - 1];
				for (int _ = 0, _to = (ONs - 2); _ <= _to; _++)
				{
					// Copies from inside the run, which is all ones, before the next loop clears
					// the rest up to J - 1.
					Data[_] = Data[_ + I];
				}
				for (int _ = (ONs - 1), _to = (J - 1); _ <= _to; _++)
				{
					Data[_] = 0;
				}
				Result = true;
			}
			return Result;
		}
	}

    /// <summary>
    /// Empty subclass that makes __Global's static members reachable under the name Unit.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class Unit : __Global
    {
    }
}
