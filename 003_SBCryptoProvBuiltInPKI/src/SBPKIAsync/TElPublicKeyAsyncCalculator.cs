using System;

using SBUtils;
using SBMath;

namespace SBPKIAsync
{
	public enum TSBPublicKeyComputationTokenType
	{
		ctDSASigning,
		ctElgamalSigning,
		ctElgamalEncryption
	}

	/// <summary>
	/// The part of a DSA or Elgamal operation that does not depend on the data, worked out
	/// ahead: the random K with the values made from it. For DSA signing, R = (G^K mod P) mod Q
	/// and KInv = K^-1 mod Q; for Elgamal signing, R = G^K mod P and KInv = K^-1 mod (P - 1);
	/// for Elgamal encryption, R = G^K mod P and YK = Y^K mod P. A token is used once.
	/// </summary>
	public class TElPublicKeyComputationToken : TSBDisposableBase
	{
		internal TSBPublicKeyComputationTokenType FTokenType;
		internal TLInt FModulus;
		internal TLInt FR;
		internal TLInt FKInv;
		internal TLInt FYK;

		internal TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType TokenType)
		{
			FTokenType = TokenType;
			SBMath.__Global.LCreate(out FModulus);
			SBMath.__Global.LCreate(out FR);
			SBMath.__Global.LCreate(out FKInv);
			SBMath.__Global.LCreate(out FYK);
		}

		public TSBPublicKeyComputationTokenType TokenType
		{
			get { return FTokenType; }
		}

		public override void Destroy()
		{
			SBMath.__Global.LDestroy(ref FModulus);
			SBMath.__Global.LDestroy(ref FR);
			SBMath.__Global.LDestroy(ref FKInv);
			SBMath.__Global.LDestroy(ref FYK);
			base.Destroy();
		}
	}

	/// <summary>
	/// Makes the tokens of DSA and Elgamal operations (Begin*) and finishes an operation with
	/// one (End*). The library keeps one instance, SBPKIAsync.__Global.GetGlobalAsyncCalculator().
	/// </summary>
	public class TElPublicKeyAsyncCalculator : TSBDisposableBase
	{
		/// <summary>
		/// A random K with 0 &lt; K &lt; Bound and, when Modulus is not null, GCD(K, Modulus) = 1;
		/// KInv gets K^-1 mod Modulus.
		/// </summary>
		static void RandomK(TLInt Bound, TLInt Modulus, ref TLInt K, ref TLInt KInv)
		{
			TLInt Gcd;
			SBMath.__Global.LCreate(out Gcd);
			try
			{
				while (true)
				{
					SBMath.__Global.LGenerate(ref K, Bound.Length);
					while (!SBMath.__Global.LGreater(Bound, K))
						SBMath.__Global.LShr(ref K);
					if (SBMath.__Global.LNull(K))
						continue;
					SBMath.__Global.LGCD(K, Modulus, ref Gcd, ref KInv);
					if (Gcd.Length == 1 && Gcd.Digits[0] == 1)
						break;
				}
			}
			finally
			{
				SBMath.__Global.LDestroy(ref Gcd);
			}
		}

		public TElPublicKeyComputationToken BeginDSASigning(TLInt P, TLInt Q, TLInt G)
		{
			TElPublicKeyComputationToken Result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ctDSASigning);
			TLInt K, T;
			SBMath.__Global.LCreate(out K);
			SBMath.__Global.LCreate(out T);
			try
			{
				SBMath.__Global.LCopy(ref Result.FModulus, Q);
				RandomK(Q, Q, ref K, ref Result.FKInv);
				SBMath.__Global.LMModPower(G, K, P, ref T, null, null, false);
				SBMath.__Global.LMod(T, Q, ref Result.FR);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref K);
				SBMath.__Global.LDestroy(ref T);
			}
			return Result;
		}

		public TElPublicKeyComputationToken BeginElgamalSigning(TLInt P, TLInt G)
		{
			TElPublicKeyComputationToken Result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ctElgamalSigning);
			TLInt K;
			SBMath.__Global.LCreate(out K);
			try
			{
				SBMath.__Global.LSub(P, 1, ref Result.FModulus);
				RandomK(Result.FModulus, Result.FModulus, ref K, ref Result.FKInv);
				SBMath.__Global.LMModPower(G, K, P, ref Result.FR, null, null, false);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref K);
			}
			return Result;
		}

		public TElPublicKeyComputationToken BeginElgamalEncryption(TLInt P, TLInt G, TLInt Y)
		{
			TElPublicKeyComputationToken Result = new TElPublicKeyComputationToken(TSBPublicKeyComputationTokenType.ctElgamalEncryption);
			TLInt K, Dummy;
			SBMath.__Global.LCreate(out K);
			SBMath.__Global.LCreate(out Dummy);
			try
			{
				SBMath.__Global.LCopy(ref Result.FModulus, P);
				RandomK(P, P, ref K, ref Dummy);
				SBMath.__Global.LMModPower(G, K, P, ref Result.FR, null, null, false);
				SBMath.__Global.LMModPower(Y, K, P, ref Result.FYK, null, null, false);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref K);
				SBMath.__Global.LDestroy(ref Dummy);
			}
			return Result;
		}

		/// <summary>
		/// R and S of a DSA signature of the hash (its leftmost bits, as many as Q has) made with
		/// the private key PrivKey: S = K^-1 (H + PrivKey R) mod Q.
		/// </summary>
		public void EndDSASigning(TElPublicKeyComputationToken Token, TLInt PrivKey, byte[] Hash, int HashStart, int HashSize, TLInt R, TLInt S)
		{
			if (Token == null || Token.FTokenType != TSBPublicKeyComputationTokenType.ctDSASigning)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(__Global.SNotADSASigningToken);
			int QBytes = (int)((SBMath.__Global.LBitCount(Token.FModulus) + 7) >> 3);
			TLInt H, T;
			SBMath.__Global.LCreate(out H);
			SBMath.__Global.LCreate(out T);
			try
			{
				SBUtils.__Global.PointerToLInt(ref H, Hash, HashStart, Math.Min(HashSize, QBytes));
				SBMath.__Global.LMult(PrivKey, Token.FR, ref T);
				SBMath.__Global.LAdd(T, H, ref H);
				SBMath.__Global.LMod(H, Token.FModulus, ref T);
				SBMath.__Global.LMult(T, Token.FKInv, ref H);
				SBMath.__Global.LMod(H, Token.FModulus, ref S);
				SBMath.__Global.LCopy(ref R, Token.FR);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref H);
				SBMath.__Global.LDestroy(ref T);
			}
		}

		/// <summary>
		/// A and B of an Elgamal signature of Hash with the private key X: A = G^K mod P,
		/// B = (Hash - X A) K^-1 mod (P - 1).
		/// </summary>
		public void EndElgamalSigning(TElPublicKeyComputationToken Token, TLInt X, TLInt Hash, TLInt A, TLInt B)
		{
			if (Token == null || Token.FTokenType != TSBPublicKeyComputationTokenType.ctElgamalSigning)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(__Global.SNotAnElgamalSigningToken);
			TLInt XA, T, H;
			SBMath.__Global.LCreate(out XA);
			SBMath.__Global.LCreate(out T);
			SBMath.__Global.LCreate(out H);
			try
			{
				SBMath.__Global.LMult(X, Token.FR, ref T);
				SBMath.__Global.LMod(T, Token.FModulus, ref XA);
				SBMath.__Global.LMod(Hash, Token.FModulus, ref H);
				if (SBMath.__Global.LGreater(XA, H))
				{
					SBMath.__Global.LAdd(H, Token.FModulus, ref T);
					SBMath.__Global.LCopy(ref H, T);
				}
				SBMath.__Global.LSub(H, XA, ref T);
				SBMath.__Global.LMult(T, Token.FKInv, ref H);
				SBMath.__Global.LMod(H, Token.FModulus, ref B);
				SBMath.__Global.LCopy(ref A, Token.FR);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref XA);
				SBMath.__Global.LDestroy(ref T);
				SBMath.__Global.LDestroy(ref H);
			}
		}

		/// <summary>
		/// A and B of the Elgamal encryption of Message: A = G^K mod P, B = Y^K Message mod P.
		/// </summary>
		public void EndElgamalEncryption(TElPublicKeyComputationToken Token, TLInt Message, TLInt A, TLInt B)
		{
			if (Token == null || Token.FTokenType != TSBPublicKeyComputationTokenType.ctElgamalEncryption)
				throw new SBPublicKeyCrypto.EElPublicKeyCryptoAsyncError(__Global.SNotAnElgamalEncryptionToken);
			TLInt T;
			SBMath.__Global.LCreate(out T);
			try
			{
				SBMath.__Global.LMult(Token.FYK, Message, ref T);
				SBMath.__Global.LMod(T, Token.FModulus, ref B);
				SBMath.__Global.LCopy(ref A, Token.FR);
			}
			finally
			{
				SBMath.__Global.LDestroy(ref T);
			}
		}
	}
}
