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
	/// Finishes a DSA or Elgamal operation with a token worked out ahead for the key (End*). The
	/// library keeps one instance, SBPKIAsync.__Global.GetGlobalAsyncCalculator().
	/// </summary>
	public class TElPublicKeyAsyncCalculator : TSBDisposableBase
	{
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
