namespace SBDSA {
using System;
using SBMath;
using SBUtils;
using SBConstants;
using SBStrUtils;
using SBASN1Tree;
using SBRandom;
using SBSHA;
using SBTypes;
using Windows.Security.Cryptography;


/**
* Generates, encodes and decodes DSA keys and signatures.
*/
public class __Global
{
  /**
  * Generates DSA parameters P, Q, G and a key pair Y/X.
  *
  * Parameters:
  *   Bits - size of P in bits
  *   P - the prime modulus
  *   PSize - size of P (input/output)
  *   Q - the prime divisor of P-1
  *   QSize - size of Q (input/output)
  *   G - the base
  *   GSize - size of G (input/output)
  *   Y - the public key; g^x mod p
  *   YSize - size of Y (input/output)
  *   X - the private key
  *   XSize - size of X (input/output)
  *
  * Returns:
  *   True if the key was generated, false if the buffers are too small
  */
  public static bool Generate(int Bits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, 
    ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
  {
    // This overload writes raw P, Q, G, Y and X only. The blob-producing overload below repeats
    // the same steps with cancellation and encoding added, so keep the two in step.
    TLInt LP;
    TLInt LQ;
    TLInt LG;
    TLInt LX;
    TLInt LY;
    TLInt LH;
    TLInt Cofactor;
    TLInt LowerBound;
    byte[] Seed;
    TRC4RandomContext RndCtx, EmptyCtx;
    EmptyCtx = new TRC4RandomContext();
    RndCtx = EmptyCtx;
    Seed = new byte[25];
    bool Result;

    // All P-sized outputs need Bits >> 3 bytes (1024 bits gives 128 bytes), and Q always needs 20
    // bytes. On a short buffer the required sizes are written back and false is returned, so the
    // caller can allocate and call again.
    if ((PSize < Bits >> 3) || (YSize < (Bits >> 3)) || 
      (GSize < (Bits >> 3)) || (XSize < (Bits >> 3)) || (QSize < 20))
      {
        PSize = Bits >> 3;
        YSize = PSize;
        GSize = PSize;
        XSize = PSize;
        QSize = 20;
        Result = false;
        return Result;
      }

    SBMath.__Global.LCreate(out LQ);
    SBMath.__Global.LCreate(out LP);
    SBMath.__Global.LCreate(out LG);
    SBMath.__Global.LCreate(out LX);
    SBMath.__Global.LCreate(out LY);
    SBMath.__Global.LCreate(out LH);
    SBMath.__Global.LCreate(out Cofactor);
    SBMath.__Global.LCreate(out LowerBound);
    // LowerBound is derived here by shifting by Bits - 1. The P loop below rejects any candidate
    // that is not greater than it.
    SBMath.__Global.LShlNum(Cofactor, LowerBound, Bits - 1);
    /*
     * Generate Q (prime).
     */
    do
      {
        // Each attempt draws a fresh 160-bit odd candidate and stores its seed in Seed. The loop
        // runs until LIsPrime accepts one.
        GenerateDSAQ(ref LQ, ref Seed);
      }
    while (!(SBMath.__Global.LIsPrime(LQ, null, null, false)));
    /*
     * Initialise and use Random context.
     */
    SBMath.__Global.LRC4Init(ref RndCtx);
    bool Found;
    /*
     * Generate P (prime).
     */
    do
      {
        // GenerateDSAP overwrites Cofactor with the multiplier it picks for this candidate. The
        // Cofactor left by the accepted P is the one later used as the exponent for G, so G must
        // be computed after this loop and before Cofactor is touched again.
        GenerateDSAP(ref LP, LQ, ref Cofactor, Bits);
        Found = SBMath.__Global.LGreater(LP, LowerBound) && SBMath.__Global.LIsPrime(LP, null, null, false);
      }
    while (!(Found));
    /*
     * Set random H to generate G from (1<=H<=P-1)
     */
    SBRandom.__Global.SBRndGenerateLInt(LH, LP.Length * 4 - (int)SBRandom.__Global.SBRndGenerate((uint)(LP.Length * 2)) - 
      1);
    /*
     * Generate G:
     * g = h^((p-1)/q) mod p.
     */
    SBMath.__Global.LMModPower(LH, Cofactor, LP, ref LG, null, null, false);
    /*
     * Generate X and Y
     */
    GenerateRandomBelow(LQ, ref LX);
    // X is drawn from 1..Q-1 before this line, and Y = G^X mod P is the matching public value.
    SBMath.__Global.LMModPower(LG, LX, LP, ref LY, null, null, false);
    /*
     * DSA parameters are generated.
     */
    SBUtils.__Global.LIntToPointer(LP, ref P, ref PSize);
    SBUtils.__Global.LIntToPointer(LG, ref G, ref GSize);
    SBUtils.__Global.LIntToPointer(LQ, ref Q, ref QSize);
    SBUtils.__Global.LIntToPointer(LY, ref Y, ref YSize);
    SBUtils.__Global.LIntToPointer(LX, ref X, ref XSize);
    Result = true;
    // Every TLInt created above is released on the success path. This overload has no try/finally,
    // so an exception in between skips these calls.
    SBMath.__Global.LDestroy(ref Cofactor);
    SBMath.__Global.LDestroy(ref LowerBound);
    SBMath.__Global.LDestroy(ref LH);
    SBMath.__Global.LDestroy(ref LP);
    SBMath.__Global.LDestroy(ref LQ);
    SBMath.__Global.LDestroy(ref LG);
    SBMath.__Global.LDestroy(ref LX);
    SBMath.__Global.LDestroy(ref LY);
    return Result;
  }

  /**
  * Generates DSA parameters, a key pair and a private DSA key blob.
  *
  * Parameters:
  *   Bits - size of P in bits
  *   P - the prime modulus (output)
  *   PSize - size of P (input/output)
  *   Q - the prime divisor of P-1 (output)
  *   QSize - size of Q (input/output)
  *   G - the base (output)
  *   GSize - size of G (input/output)
  *   Y - the public key (output)
  *   YSize - size of Y (input/output)
  *   X - the private key (output)
  *   XSize - size of X (input/output)
  *   PrivateKeyBlob - the ASN.1 encoded private key blob
  *   PrivateKeyBlobSize - size of PrivateKeyBlob (input/output)
  *   ProgressFunc - progress callback that may cancel the operation
  *   Data - user data passed to ProgressFunc
  *
  * Returns:
  *   True if the operation succeeds, false otherwise
  */
  public static bool Generate(int Bits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, ref byte[] G, 
    ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize, ref byte[] PrivateKeyBlob, ref int PrivateKeyBlobSize, 
    TSBMathProgressFunc ProgressFunc = null, object Data = null)
  {
    TLInt LP;
    TLInt LQ;
    TLInt LG;
    TLInt LX;
    TLInt LY;
    TLInt LH;
    TLInt Cofactor;
    TLInt LowerBound;
    byte[] Seed;
    TRC4RandomContext RndCtx, EmptyCtx;
    EmptyCtx = new TRC4RandomContext();
    RndCtx = EmptyCtx;
    Seed = new byte[25];
    int BlobLen;
    int Len = Bits >> 3;
    // The blob bound allows four P-sized integers, a 21-byte Q and 64 bytes of extra room. For
    // 1024 bits this is 128 * 4 + 21 + 64 = 597 bytes.
    BlobLen = Len * 4 + 21 + 64;
    TElASN1ConstrainedTag Seq;
    TElASN1SimpleTag Field;
    byte[] Buf;
    bool Result;

    // This works like the raw overload's size check, and it also requires room for the blob.
    // PrivateKeyBlobSize receives BlobLen when it is too small.
    if ((PSize < Len) || (YSize < Len) || (GSize < Len) || (XSize < Len) || (QSize < 
      20) || (PrivateKeyBlobSize < BlobLen))
      {
        PSize = Bits >> 3;
        YSize = PSize;
        GSize = PSize;
        XSize = PSize;
        QSize = 20;
        PrivateKeyBlobSize = BlobLen;
        Result = false;
        return Result;
      }

    // Result stays false until the blob is saved, so every early return, whether from a cancel or
    // an exception, reports failure. The finally block still releases the integers.
    Result = false;
    SBMath.__Global.LCreate(out LQ);
    SBMath.__Global.LCreate(out LP);
    SBMath.__Global.LCreate(out LG);
    SBMath.__Global.LCreate(out LX);
    SBMath.__Global.LCreate(out LY);
    SBMath.__Global.LCreate(out LH);
    SBMath.__Global.LCreate(out Cofactor);
    SBMath.__Global.LCreate(out LowerBound);
    try
      {
        SBMath.__Global.LShlNum(Cofactor, LowerBound, Bits - 1);
        /*
         * Generate Q (prime).
         */
        do
          {
            GenerateDSAQ(ref LQ, ref Seed);
            // Cancellation is polled once per Q attempt, because the primality search can take
            // many rounds.
            if (SBMath.__Global.MathOperationCanceled(ProgressFunc, Data))
              {
                return Result;
              }
          }
        while (!(SBMath.__Global.LIsPrime(LQ, null, null, false)));
        /*
         * Initialise and use Random context.
         */
        SBMath.__Global.LRC4Init(ref RndCtx);
        bool Found;
        /*
         * Generate P (prime).
         */
        do
          {
            // The poll runs before each P candidate, since each P test is far more expensive than
            // a Q test.
            if (SBMath.__Global.MathOperationCanceled(ProgressFunc, Data))
            {
              return Result;
            }

            GenerateDSAP(ref LP, LQ, ref Cofactor, Bits);
            Found = SBMath.__Global.LGreater(LP, LowerBound) && SBMath.__Global.LIsPrime(LP, null, null, false);
          }
        while (!(Found));
        /*
         * Set random H to generate G from (1<=H<=P-1)
         */
        SBRandom.__Global.SBRndGenerateLInt(LH, LP.Length * 4 - (int)SBRandom.__Global.SBRndGenerate((uint)(LP.Length * 2)) - 
          1);
        // Exceptions raised inside the two exponentiations, including any raised through the
        // progress callback, become a false result here instead of reaching the caller.
        try
          {
            /*
             * Generate G:
             * g = h^((p-1)/q) mod p.
             */
            SBMath.__Global.LMModPower(LH, Cofactor, LP, ref LG, ProgressFunc, Data, true);

            /*
             * Generate X and Y
             */
            GenerateRandomBelow(LQ, ref LX);
            SBMath.__Global.LMModPower(LG, LX, LP, ref LY, ProgressFunc, Data, true);

          }
        catch (Exception)
          {
            return Result;
          }

        /*
         * DSA parameters are generated.
         */
        SBUtils.__Global.LIntToPointer(LP, ref P, ref PSize);
        SBUtils.__Global.LIntToPointer(LG, ref G, ref GSize);
        SBUtils.__Global.LIntToPointer(LQ, ref Q, ref QSize);
        SBUtils.__Global.LIntToPointer(LY, ref Y, ref YSize);
        SBUtils.__Global.LIntToPointer(LX, ref X, ref XSize);
        /*
         * Prepare the blob to return
         */
        Seq = new TElASN1ConstrainedTag();
        // Tag 48 is an ASN.1 SEQUENCE and tag 2 is an INTEGER. The first INTEGER is a one-byte
        // version 0, followed by P, Q, G, Y and X in that order.
        Seq.TagId = 48;
        Field = Seq.GetField(Seq.AddField(false)) as TElASN1SimpleTag;
        Field.TagId = 2;
        Buf = Field.Content;
        SBUtils.__Global.SetLength(ref Buf, 1);
        Buf[0] = 0;
        Field.Content = SBUtils.__Global.CloneBuffer(Buf);
        Buf = null;
        Field = Seq.GetField(Seq.AddField(false)) as TElASN1SimpleTag;
        Field.TagId = 2;
        // A DER INTEGER with its top bit set would read as negative, so one zero byte is
        // prepended. For example, 80 01 is stored as 00 80 01.
        if (P[0] >= 128)
          {
            SBUtils.__Global.SetLength(ref Buf, (P == null ? 0 : P.Length) + 1);
            Buf[0] = 0;
            SBUtils.__Global.Move(P, 0, Buf, 1, P == null ? 0 : P.Length);
          }
        else
          {
            SBUtils.__Global.SetLength(ref Buf, P == null ? 0 : P.Length);
            SBUtils.__Global.Move(P, 0, Buf, 0, P == null ? 0 : P.Length);
          }

        Field.Content = SBUtils.__Global.CloneBuffer(Buf);
        Field = Seq.GetField(Seq.AddField(false)) as TElASN1SimpleTag;
        Field.TagId = 2;
        // Buf is cleared before reuse, so no bytes from the previous field are carried into this
        // one.
        SBUtils.__Global.SetLength(ref Buf, 0);
        if (Q[0] >= 128)
          {
            SBUtils.__Global.SetLength(ref Buf, (Q == null ? 0 : Q.Length) + 1);
            Buf[0] = 0;
            SBUtils.__Global.Move(Q, 0, Buf, 1, Q == null ? 0 : Q.Length);
          }
        else
          {
            SBUtils.__Global.SetLength(ref Buf, Q == null ? 0 : Q.Length);
            SBUtils.__Global.Move(Q, 0, Buf, 0, Q == null ? 0 : Q.Length);
          }

        Field.Content = SBUtils.__Global.CloneBuffer(Buf);
        Field = Seq.GetField(Seq.AddField(false)) as TElASN1SimpleTag;
        Field.TagId = 2;
        SBUtils.__Global.SetLength(ref Buf, 0);
        if (G[0] >= 128)
          {
            SBUtils.__Global.SetLength(ref Buf, (G == null ? 0 : G.Length) + 1);
            Buf[0] = 0;
            SBUtils.__Global.Move(G, 0, Buf, 1, G == null ? 0 : G.Length);
          }
        else
          {
            SBUtils.__Global.SetLength(ref Buf, G == null ? 0 : G.Length);
            SBUtils.__Global.Move(G, 0, Buf, 0, G == null ? 0 : G.Length);
          }

        Field.Content = SBUtils.__Global.CloneBuffer(Buf);
        Field = Seq.GetField(Seq.AddField(false)) as TElASN1SimpleTag;
        Field.TagId = 2;
        SBUtils.__Global.SetLength(ref Buf, 0);
        if (Y[0] >= 128)
          {
            SBUtils.__Global.SetLength(ref Buf, (Y == null ? 0 : Y.Length) + 1);
            Buf[0] = 0;
            SBUtils.__Global.Move(Y, 0, Buf, 1, Y == null ? 0 : Y.Length);
          }
        else
          {
            SBUtils.__Global.SetLength(ref Buf, Y == null ? 0 : Y.Length);
            SBUtils.__Global.Move(Y, 0, Buf, 0, Y == null ? 0 : Y.Length);
          }

        Field.Content = SBUtils.__Global.CloneBuffer(Buf);
        Field = Seq.GetField(Seq.AddField(false)) as TElASN1SimpleTag;
        Field.TagId = 2;
        SBUtils.__Global.SetLength(ref Buf, 0);
        if (X[0] >= 128)
          {
            SBUtils.__Global.SetLength(ref Buf, XSize + 1);
            Buf[0] = 0;
            SBUtils.__Global.Move(X, 0, Buf, 1, XSize);
          }
        else
          {
            SBUtils.__Global.SetLength(ref Buf, XSize);
            SBUtils.__Global.Move(X, 0, Buf, 0, XSize);
          }

        Field.Content = SBUtils.__Global.CloneBuffer(Buf);
        // The method's result is whatever SaveToBuffer reports, which covers the case where the
        // encoding does not fit PrivateKeyBlobSize.
        Result = Seq.SaveToBuffer(ref PrivateKeyBlob, ref PrivateKeyBlobSize);
      }
    finally
      {
        SBMath.__Global.LDestroy(ref Cofactor);
        SBMath.__Global.LDestroy(ref LowerBound);
        SBMath.__Global.LDestroy(ref LH);
        SBMath.__Global.LDestroy(ref LP);
        SBMath.__Global.LDestroy(ref LQ);
        SBMath.__Global.LDestroy(ref LG);
        SBMath.__Global.LDestroy(ref LX);
        SBMath.__Global.LDestroy(ref LY);
      }
    return Result;
  }

  /**
  * Generates DSA parameters and a key pair using the platform's external
  * generator.
  *
  * Parameters:
  *   Bits - size of P in bits
  *   P - the prime modulus
  *   PSize - size of P (input/output)
  *   Q - the prime divisor of P-1
  *   QSize - size of Q (input/output)
  *   G - the base
  *   GSize - size of G (input/output)
  *   Y - the public key; g^x mod p
  *   YSize - size of Y (input/output)
  *   X - the private key
  *   XSize - size of X (input/output)
  *
  * Returns:
  *   True if the key was generated, false otherwise
  */
  public static bool ExternalGenerate(int Bits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, 
    ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
  {
    // The temporary arrays receive the generator's output and are released in the finally block
    // whether or not generation succeeds.
    byte[] P_ = null;
    byte[] Q_ = null;
    byte[] G_ = null;
    byte[] Y_ = null;
    byte[] X_ = null;
    bool Result;

    // These sizes match the raw Generate check: Bits >> 3 bytes for P-sized values and 20 bytes
    // for Q.
    if ((PSize < Bits >> 3) || (YSize < (Bits >> 3)) || 
      (GSize < (Bits >> 3)) || (XSize < (Bits >> 3)) || (QSize < 20))
      {
        PSize = Bits >> 3;
        YSize = PSize;
        GSize = PSize;
        XSize = PSize;
        QSize = 20;
        Result = false;
        return Result;
      }

    try
      {
        try
          {
            // On this platform IntExternalGenerate always throws, so the outer catch makes this
            // method return false. This matches ExternalGenerationSupported.
            IntExternalGenerate(Bits, 160, ref P_, ref Q_, ref G_, ref Y_, ref X_);
            // Sizes come from the arrays actually returned, not from Bits.
            PSize = P_ == null ? 0 : P_.Length;
            QSize = Q_ == null ? 0 : Q_.Length;
            GSize = G_ == null ? 0 : G_.Length;
            YSize = Y_ == null ? 0 : Y_.Length;
            XSize = X_ == null ? 0 : X_.Length;
            SBStrUtils.__Global.CopyOrCloneArray(P_, 0, P_ == null ? 0 : P_.Length, ref P);
            SBStrUtils.__Global.CopyOrCloneArray(Q_, 0, Q_ == null ? 0 : Q_.Length, ref Q);
            SBStrUtils.__Global.CopyOrCloneArray(G_, 0, G_ == null ? 0 : G_.Length, ref G);
            SBStrUtils.__Global.CopyOrCloneArray(Y_, 0, Y_ == null ? 0 : Y_.Length, ref Y);
            SBStrUtils.__Global.CopyOrCloneArray(X_, 0, X_ == null ? 0 : X_.Length, ref X);
            Result = true;
          }
        finally
          {
            SBUtils.__Global.ReleaseArrays(ref P_, ref Q_, ref G_, ref Y_, ref X_);
          }
      }
    catch (Exception)
      {
        Result = false;
      }

    return Result;
  }

  /// <summary>
  /// Runs external generation with a 160-bit Q, then writes the private key blob through
  /// EncodePrivateKey. It returns false on short buffers or when generation throws.
  /// </summary>
  public static bool ExternalGenerate(int Bits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, 
    ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize, ref byte[] PrivateKeyBlob, ref int PrivateKeyBlobSize, 
    TSBMathProgressFunc ProgressFunc = null, object Data = null)
  {
    int Len;
    int BlobLen;
    byte[] P_ = null;
    byte[] Q_ = null;
    byte[] G_ = null;
    byte[] Y_ = null;
    byte[] X_ = null;
    bool Result;
    Len = Bits >> 3;
    // The blob bound is the same as in Generate: for 2048 bits it is 256 * 4 + 21 + 64 = 1109
    // bytes.
    BlobLen = Len * 4 + 21 + 64;

    if ((PSize < Len) || (YSize < Len) || (GSize < Len) || (XSize < Len) || (QSize < 
      20) || (PrivateKeyBlobSize < BlobLen))
      {
        PSize = Bits >> 3;
        YSize = PSize;
        GSize = PSize;
        XSize = PSize;
        QSize = 20;
        PrivateKeyBlobSize = BlobLen;
        Result = false;
        return Result;
      }

    try
      {
        try
          {
            IntExternalGenerate(Bits, 160, ref P_, ref Q_, ref G_, ref Y_, ref X_);
            PSize = P_ == null ? 0 : P_.Length;
            QSize = Q_ == null ? 0 : Q_.Length;
            GSize = G_ == null ? 0 : G_.Length;
            YSize = Y_ == null ? 0 : Y_.Length;
            XSize = X_ == null ? 0 : X_.Length;
            SBStrUtils.__Global.CopyOrCloneArray(P_, 0, P_ == null ? 0 : P_.Length, ref P);
            SBStrUtils.__Global.CopyOrCloneArray(Q_, 0, Q_ == null ? 0 : Q_.Length, ref Q);
            SBStrUtils.__Global.CopyOrCloneArray(G_, 0, G_ == null ? 0 : G_.Length, ref G);
            SBStrUtils.__Global.CopyOrCloneArray(Y_, 0, Y_ == null ? 0 : Y_.Length, ref Y);
            SBStrUtils.__Global.CopyOrCloneArray(X_, 0, X_ == null ? 0 : X_.Length, ref X);
            // The blob is built from the temporaries before they are released in the finally
            // block.
            EncodePrivateKey(P_, Q_, G_, Y_, X_, ref PrivateKeyBlob, ref PrivateKeyBlobSize);
            Result = true;
          }
        finally
          {
            SBUtils.__Global.ReleaseArrays(ref P_, ref Q_, ref G_, ref Y_, ref X_);
          }
      }
    catch (Exception)
      {
        Result = false;
      }

    return Result;
  }

  /// <summary>
  /// Runs external generation with a caller-chosen Q size. X and Q are sized by QBits, and P, G and
  /// Y are sized by PBits.
  /// </summary>
  public static bool ExternalGenerateEx(int PBits, int QBits, ref byte[] P, ref int PSize, ref byte[] Q, ref int QSize, 
    ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize, TSBMathProgressFunc ProgressFunc = null, 
    object Data = null)
  {
    byte[] P_ = null;
    byte[] Q_ = null;
    byte[] G_ = null;
    byte[] Y_ = null;
    byte[] X_ = null;
    bool Result;

    // QBits must be a multiple of 8 between 160 and 512, and PBits must be a multiple of 32.
    // Invalid sizes return false without reporting the required buffer sizes.
    if ((QBits > 512) || (QBits < 160) || ((PBits & 31) != 0) || (QBits & 7) != 0)
      {
        Result = false;
        return Result;
      }

    // X is bounded by Q, so its buffer is checked against QBits >> 3 and not PBits >> 3. For QBits
    // = 256 that is 32 bytes.
    if ((PSize < PBits >> 3) || (YSize < (PBits >> 3)) || 
      (GSize < (PBits >> 3)) || (XSize < (QBits >> 3)) || (QSize < (QBits >> 3)))
      {
        PSize = PBits >> 3;
        QSize = QBits >> 3;
        YSize = PSize;
        GSize = PSize;
        XSize = QSize;
        Result = false;
        return Result;
      }

    try
      {
        try
          {
            IntExternalGenerate(PBits, QBits, ref P_, ref Q_, ref G_, ref Y_, ref X_);
            PSize = P_ == null ? 0 : P_.Length;
            QSize = Q_ == null ? 0 : Q_.Length;
            GSize = G_ == null ? 0 : G_.Length;
            YSize = Y_ == null ? 0 : Y_.Length;
            XSize = X_ == null ? 0 : X_.Length;
            SBStrUtils.__Global.CopyOrCloneArray(P_, 0, P_ == null ? 0 : P_.Length, ref P);
            SBStrUtils.__Global.CopyOrCloneArray(Q_, 0, Q_ == null ? 0 : Q_.Length, ref Q);
            SBStrUtils.__Global.CopyOrCloneArray(G_, 0, G_ == null ? 0 : G_.Length, ref G);
            SBStrUtils.__Global.CopyOrCloneArray(Y_, 0, Y_ == null ? 0 : Y_.Length, ref Y);
            SBStrUtils.__Global.CopyOrCloneArray(X_, 0, X_ == null ? 0 : X_.Length, ref X);
            Result = true;
          }
        finally
          {
            SBUtils.__Global.ReleaseArrays(ref P_, ref Q_, ref G_, ref Y_, ref X_);
          }
      }
    catch (Exception)
      {
        Result = false;
      }

    return Result;
  }

  /**
  * Calculates signature R/S using DSA algorithm.
  *
  * If the function returns false, the parameter changes should be treated
  * as output. Otherwise, it should be treated as input/output.
  *
  * Parameters:
  *   Hash - the hashed data to be signed
  *   P - the prime modulus
  *   PSize - size of P
  *   Q - the prime divisor of P-1
  *   QSize - size of Q
  *   G - the base
  *   GSize - size of G
  *   X - the private key
  *   XSize - size of X
  *   R - the first part of the signature (input/output)
  *   RSize - size of R
  *   S - the second part of the signature (input/output)
  *   SSize - size of S
  *
  * Returns:
  *   True if the data is signed successfully, false otherwise
  */
  public static bool Sign(byte[] Hash, byte[] P, int PSize, byte[] Q, int QSize, byte[] G, int GSize, byte[] X, 
    int XSize, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
  {
    TLInt LK;
    TLInt LR;
    TLInt Aux;
    TLInt Sum;
    TLInt LS;
    TLInt Tmp;
    TLInt LP;
    TLInt LQ;
    TLInt LG;
    TLInt LX;
    bool Result;

    // R and S are each reduced mod Q and need 20 bytes, matching a 160-bit Q.
    if ((RSize < 20) || (SSize < 20))
      {
        RSize = 20;
        SSize = 20;
        Result = false;
        return Result;
      }

    SBMath.__Global.LCreate(out LR);
    SBMath.__Global.LCreate(out LK);
    SBMath.__Global.LCreate(out Aux);
    SBMath.__Global.LCreate(out Sum);
    SBMath.__Global.LCreate(out LS);
    SBMath.__Global.LCreate(out Tmp);
    SBMath.__Global.LCreate(out LP);
    SBMath.__Global.LCreate(out LQ);
    SBMath.__Global.LCreate(out LG);
    SBMath.__Global.LCreate(out LX);
    try
      {
        SBUtils.__Global.PointerToLInt(ref LP, P, PSize);
        SBUtils.__Global.PointerToLInt(ref LG, G, GSize);
        SBUtils.__Global.PointerToLInt(ref LQ, Q, QSize);
        SBUtils.__Global.PointerToLInt(ref LX, X, XSize);
        // The checks reject G, Q or X greater than P, and Q of 0 or 1. Q is the modulus for K and
        // for K's inverse, so it must be larger than 1.
        if ((SBMath.__Global.LGreater(LG, LP)) || SBMath.__Global.LGreater(LQ, 
          LP) || SBMath.__Global.LGreater(LX, LP) || ((LQ.Length == 1) && (LQ.Digits[0] <= 1)))
          {
            Result = false;
            return Result;
          }

        /*
         * 1) generate a random value K
         */
        GenerateRandomBelow(LQ, ref LK);
        /*
         * 2) R = (G^K mod P) mod Q
         */
        SBMath.__Global.LMModPower(LG, LK, LP, ref Tmp, null, null, false);
        // R is the value of G^K mod P reduced mod Q.
        SBMath.__Global.LMod(Tmp, LQ, ref LR);
        /*
         * 3) S = (H + X*R) / K mod Q
         */
        SBMath.__Global.LMult(LX, LR, ref Tmp);
        // The hash bytes are read as one big-endian integer and added without truncation.
        SBUtils.__Global.PointerToLInt(ref Aux, Hash, Hash == null ? 0 : Hash.Length);
        SBMath.__Global.LAdd(Tmp, Aux, ref Sum);
        // The second output of LGCD is used as the inverse of K mod Q, so S = K^-1 * (H + X*R) mod
        // Q.
        SBMath.__Global.LGCD(LK, LQ, ref Tmp, ref Aux);
        SBMath.__Global.LMult(Aux, Sum, ref Tmp);
        SBMath.__Global.LMod(Tmp, LQ, ref LS);
        // Sizes are reset to 20 before writing, because LIntToPointer uses them as capacity and
        // then sets them to the bytes actually written.
        RSize = 20;
        SSize = 20;
        SBUtils.__Global.LIntToPointer(LR, ref R, ref RSize);
        SBUtils.__Global.LIntToPointer(LS, ref S, ref SSize);
        Result = true;
      }
    finally
      {
        // The finally block releases every integer, including on the early return after parameter
        // validation.
        SBMath.__Global.LDestroy(ref Sum);
        SBMath.__Global.LDestroy(ref Aux);
        SBMath.__Global.LDestroy(ref Tmp);
        SBMath.__Global.LDestroy(ref LK);
        SBMath.__Global.LDestroy(ref LR);
        SBMath.__Global.LDestroy(ref LS);
        SBMath.__Global.LDestroy(ref LP);
        SBMath.__Global.LDestroy(ref LQ);
        SBMath.__Global.LDestroy(ref LG);
        SBMath.__Global.LDestroy(ref LX);
      }
    return Result;
  }

  /**
  * Calculates signature R/S using DSA algorithm.
  *
  * If the function returns false, the parameter changes should be treated
  * as output. Otherwise, it should be treated as input/output.
  *
  * Parameters:
  *   Hash - the hashed data to be signed
  *   P - the prime modulus
  *   Q - the prime divisor of P-1
  *   G - the base
  *   X - the private key
  *   R - the first part of the signature (input/output)
  *   RSize - size of R
  *   S - the second part of the signature (input/output)
  *   SSize - size of S
  *
  * Returns:
  *   True if the data is signed successfully, false otherwise
  */
  public static bool Sign(byte[] Hash, byte[] P, byte[] Q, byte[] G, byte[] X, ref byte[] R, ref int RSize, 
    ref byte[] S, ref int SSize)
  {
    // Buffer sizes are taken from the array lengths, with null counted as 0.
    bool Result = Sign(Hash, P, P == null ? 0 : P.Length, Q, Q == null ? 0 : Q.Length,
      G, G == null ? 0 : G.Length, X, X == null ? 0 : X.Length, ref R, ref RSize, ref S, 
      ref SSize);
    return Result;
  }

  /**
  * Calculates signature R/S using DSA algorithm for any size of Q (FIPS 186-3).
  *
  * R and S take as many bytes as Q. If RSize or SSize is smaller, both are set
  * to that size and false is returned. The hash is cut to its leftmost bits, as
  * many as Q has.
  *
  * Returns:
  *   True if the data is signed successfully, false otherwise
  */
  public static bool SignEx(byte[] Hash, int HashSize, byte[] P, int PSize, byte[] Q, int QSize, byte[] G, int GSize, 
    byte[] X, int XSize, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
  {
    TLInt LK;
    TLInt LR;
    TLInt Aux;
    TLInt Sum;
    TLInt LS;
    TLInt Tmp;
    TLInt LP;
    TLInt LQ;
    TLInt LG;
    TLInt LX;
    bool Result = false;

    SBMath.__Global.LCreate(out LQ);
    try
      {
        SBUtils.__Global.PointerToLInt(ref LQ, Q, QSize);
        int QLen = (int)((SBMath.__Global.LBitCount(LQ) + 7) >> 3);
        if ((RSize < QLen) || (SSize < QLen))
          {
            RSize = QLen;
            SSize = QLen;
            return Result;
          }
      }
    finally
      {
        SBMath.__Global.LDestroy(ref LQ);
      }

    SBMath.__Global.LCreate(out LR);
    SBMath.__Global.LCreate(out LK);
    SBMath.__Global.LCreate(out Aux);
    SBMath.__Global.LCreate(out Sum);
    SBMath.__Global.LCreate(out LS);
    SBMath.__Global.LCreate(out Tmp);
    SBMath.__Global.LCreate(out LP);
    SBMath.__Global.LCreate(out LQ);
    SBMath.__Global.LCreate(out LG);
    SBMath.__Global.LCreate(out LX);
    try
      {
        SBUtils.__Global.PointerToLInt(ref LP, P, PSize);
        SBUtils.__Global.PointerToLInt(ref LG, G, GSize);
        SBUtils.__Global.PointerToLInt(ref LQ, Q, QSize);
        SBUtils.__Global.PointerToLInt(ref LX, X, XSize);
        if ((SBMath.__Global.LGreater(LG, LP)) || SBMath.__Global.LGreater(LQ, 
          LP) || SBMath.__Global.LGreater(LX, LP) || ((LQ.Length == 1) && (LQ.Digits[0] <= 1)))
          {
            return Result;
          }
        int QLen = (int)((SBMath.__Global.LBitCount(LQ) + 7) >> 3);
        // R = (G^K mod P) mod Q
        GenerateRandomBelow(LQ, ref LK);
        SBMath.__Global.LMModPower(LG, LK, LP, ref Tmp, null, null, false);
        SBMath.__Global.LMod(Tmp, LQ, ref LR);
        // S = K^-1 * (H + X*R) mod Q
        SBMath.__Global.LMult(LX, LR, ref Tmp);
        TruncatedHashToLInt(Hash, HashSize, (int)SBMath.__Global.LBitCount(LQ), ref Aux);
        SBMath.__Global.LAdd(Tmp, Aux, ref Sum);
        SBMath.__Global.LGCD(LK, LQ, ref Tmp, ref Aux);
        SBMath.__Global.LMult(Aux, Sum, ref Tmp);
        SBMath.__Global.LMod(Tmp, LQ, ref LS);
        RSize = QLen;
        SSize = QLen;
        SBUtils.__Global.LIntToPointer(LR, ref R, ref RSize);
        SBUtils.__Global.LIntToPointer(LS, ref S, ref SSize);
        Result = true;
      }
    finally
      {
        SBMath.__Global.LDestroy(ref Sum);
        SBMath.__Global.LDestroy(ref Aux);
        SBMath.__Global.LDestroy(ref Tmp);
        SBMath.__Global.LDestroy(ref LK);
        SBMath.__Global.LDestroy(ref LR);
        SBMath.__Global.LDestroy(ref LS);
        SBMath.__Global.LDestroy(ref LP);
        SBMath.__Global.LDestroy(ref LQ);
        SBMath.__Global.LDestroy(ref LG);
        SBMath.__Global.LDestroy(ref LX);
      }
    return Result;
  }

  /**
  * Checks DSA signature R/S of the hash with public key Y.
  *
  * Returns:
  *   True if the signature is valid, false otherwise
  */
  public static bool ValidateSignature(byte[] Hash, byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] R, byte[] S)
  {
    TLInt LP;
    TLInt LQ;
    TLInt LG;
    TLInt LY;
    TLInt LR;
    TLInt LS;
    TLInt W;
    TLInt U1;
    TLInt U2;
    TLInt Tmp;
    TLInt V1;
    TLInt V2;
    bool Result = false;

    SBMath.__Global.LCreate(out LP);
    SBMath.__Global.LCreate(out LQ);
    SBMath.__Global.LCreate(out LG);
    SBMath.__Global.LCreate(out LY);
    SBMath.__Global.LCreate(out LR);
    SBMath.__Global.LCreate(out LS);
    SBMath.__Global.LCreate(out W);
    SBMath.__Global.LCreate(out U1);
    SBMath.__Global.LCreate(out U2);
    SBMath.__Global.LCreate(out Tmp);
    SBMath.__Global.LCreate(out V1);
    SBMath.__Global.LCreate(out V2);
    try
      {
        SBUtils.__Global.PointerToLInt(ref LP, P, P == null ? 0 : P.Length);
        SBUtils.__Global.PointerToLInt(ref LQ, Q, Q == null ? 0 : Q.Length);
        SBUtils.__Global.PointerToLInt(ref LG, G, G == null ? 0 : G.Length);
        SBUtils.__Global.PointerToLInt(ref LY, Y, Y == null ? 0 : Y.Length);
        SBUtils.__Global.PointerToLInt(ref LR, R, R == null ? 0 : R.Length);
        SBUtils.__Global.PointerToLInt(ref LS, S, S == null ? 0 : S.Length);
        // 0 < R < Q and 0 < S < Q
        if (SBMath.__Global.LNull(LR) || SBMath.__Global.LNull(LS) || !SBMath.__Global.LGreater(LQ, LR) ||
          !SBMath.__Global.LGreater(LQ, LS))
          {
            return Result;
          }
        // W = S^-1 mod Q, U1 = H*W mod Q, U2 = R*W mod Q
        SBMath.__Global.LGCD(LS, LQ, ref Tmp, ref W);
        TruncatedHashToLInt(Hash, Hash == null ? 0 : Hash.Length, (int)SBMath.__Global.LBitCount(LQ), ref V1);
        SBMath.__Global.LMult(V1, W, ref Tmp);
        SBMath.__Global.LMod(Tmp, LQ, ref U1);
        SBMath.__Global.LMult(LR, W, ref Tmp);
        SBMath.__Global.LMod(Tmp, LQ, ref U2);
        // V = (G^U1 * Y^U2 mod P) mod Q
        SBMath.__Global.LMModPower(LG, U1, LP, ref V1, null, null, false);
        SBMath.__Global.LMModPower(LY, U2, LP, ref V2, null, null, false);
        SBMath.__Global.LMult(V1, V2, ref Tmp);
        SBMath.__Global.LMod(Tmp, LP, ref V1);
        SBMath.__Global.LMod(V1, LQ, ref V2);
        Result = SBMath.__Global.LEqual(V2, LR);
      }
    finally
      {
        SBMath.__Global.LDestroy(ref LP);
        SBMath.__Global.LDestroy(ref LQ);
        SBMath.__Global.LDestroy(ref LG);
        SBMath.__Global.LDestroy(ref LY);
        SBMath.__Global.LDestroy(ref LR);
        SBMath.__Global.LDestroy(ref LS);
        SBMath.__Global.LDestroy(ref W);
        SBMath.__Global.LDestroy(ref U1);
        SBMath.__Global.LDestroy(ref U2);
        SBMath.__Global.LDestroy(ref Tmp);
        SBMath.__Global.LDestroy(ref V1);
        SBMath.__Global.LDestroy(ref V2);
      }
    return Result;
  }

  /**
  * Reads the leftmost Bits bits of the hash as a big-endian integer.
  */
  private static void TruncatedHashToLInt(byte[] Hash, int HashSize, int Bits, ref TLInt Value)
  {
    int Len = (Bits + 7) >> 3;
    if (HashSize <= Len)
      {
        SBUtils.__Global.PointerToLInt(ref Value, Hash, HashSize);
        if ((HashSize << 3) <= Bits)
          return;
        Len = HashSize;
      }
    else
      SBUtils.__Global.PointerToLInt(ref Value, Hash, Len);
    for (int I = (Len << 3) - Bits; I > 0; I--)
      SBMath.__Global.LShr(ref Value);
  }

  /**
  * Extracts key parts from private key blob.
  *
  * Parameters:
  *   Buffer - the encoded key blob
  *   P - the prime modulus (output)
  *   PSize - size of P
  *   Q - the prime divisor of P-1 (output)
  *   QSize - size of Q
  *   G - the base (output)
  *   GSize - size of G
  *   Y - the public key (output)
  *   YSize - size of Y
  *   X - the private key (output)
  *   XSize - size of X
  *
  * Returns:
  *   True if the decoding succeeds, false otherwise
  */
  public static bool DecodePrivateKey(byte[] Buffer, byte[] P, ref int PSize, ref byte[] Q, ref int QSize, 
    ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
  {
    bool Result;

    try
      {
        // The classic layout is tried first. Any exception, including a malformed structure, falls
        // through to the Java keystore layout.
        Result = DecodePrivateKeyClassic(Buffer, P, ref PSize, ref Q, ref QSize, ref G, ref GSize, 
          ref Y, ref YSize, ref X, ref XSize);
      }
    catch (Exception)
      {
        try
          {
            Result = DecodePrivateKeyJKS(Buffer, P, ref PSize, ref Q, ref QSize, ref G, ref GSize, 
              ref Y, ref YSize, ref X, ref XSize);
          }
        catch (Exception)
          {
            // When neither layout parses, all sizes are zeroed so the caller does not act on stale
            // values.
            Result = false;
            PSize = 0;
            QSize = 0;
            GSize = 0;
            YSize = 0;
            XSize = 0;
          }
      }

    return Result;
  }

  /// <summary>
  /// Writes SEQUENCE { INTEGER 0, P, Q, G, Y, X }, the same layout DecodePrivateKeyClassic accepts.
  /// asymWriteInteger encodes each value as an INTEGER field.
  /// </summary>
  public static bool EncodePrivateKey(byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] X, ref byte[] OutBuffer, 
    ref int OutSize)
  {
    TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
    Tag.TagId = 48;
    TElASN1SimpleTag Field = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
    Field.TagId = 2;
    Field.Content = SBUtils.__Global.GetBufferTypeFromByte(0);
    try
      {
        Field = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
        SBASN1Tree.__Global.asymWriteInteger(Field, P);
        Field = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
        SBASN1Tree.__Global.asymWriteInteger(Field, Q);
        Field = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
        SBASN1Tree.__Global.asymWriteInteger(Field, G);
        Field = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
        SBASN1Tree.__Global.asymWriteInteger(Field, Y);
        Field = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
        SBASN1Tree.__Global.asymWriteInteger(Field, X);
        return Tag.SaveToBuffer(ref OutBuffer, ref OutSize);
      }
    finally
      {
        // The tag is always freed, whether or not saving succeeds.
        object Obj = Tag;
        SBUtils.__Global.FreeAndNil(ref Obj);
        Tag = (TElASN1ConstrainedTag)Obj;
      }
  }

  /**
  * Extracts signature R and S parts.
  *
  * Convenience function that extracts R and S parts from
  * the generated signature blob.
  *
  * Parameters:
  *   Blob - the signature blob
  *   R - the first part of the signature
  *   RSize - size of R
  *   S - the second part of the signature
  *   SSize - size of S
  *
  * Returns:
  *   True if the R/S are extracted successfully, false otherwise
  */
  public static bool DecodeSignature(byte[] Blob, ref byte[] R, ref int RSize, ref byte[] S, ref int SSize)
  {
    bool Result = SBUtils.__Global.DecodeDSASignature(Blob, ref R, ref RSize, 
      ref S, ref SSize);
    return Result;
  }

  /// <summary>
  /// Encodes R and S into a signature blob. The result is the helper's success flag.
  /// </summary>
  public static bool EncodeSignature(byte[] R, byte[] S, ref byte[] Blob, ref int BlobSize)
  {
    bool Result = SBUtils.__Global.EncodeDSASignature(R, S, ref Blob, ref BlobSize);
    return Result;
  }

  /**
  * Validates P, Q, G, Y and (optionally) X.
  *
  * Parameters:
  *   P - the prime modulus
  *   Q - the prime divisor of P-1
  *   G - the base
  *   Y - the public key
  *   X - the private key
  *   Secret - whether X value is available
  *   StrictMode - whether to perform the more expensive checks
  *
  * Returns:
  *   True if the key is valid, false otherwise
  */
  public static bool IsValidKey(byte[] P, byte[] Q, byte[] G, byte[] Y, byte[] X, bool Secret, bool StrictMode = false)

  {
    TLInt P_;
    TLInt Q_;
    TLInt G_;
    TLInt Y_;
    TLInt X_;
    uint PBitCount;
    TLInt Tmp;
    bool Result = false;
    SBMath.__Global.LCreate(out P_);
    SBMath.__Global.LCreate(out Q_);
    SBMath.__Global.LCreate(out G_);
    SBMath.__Global.LCreate(out Y_);
    SBMath.__Global.LCreate(out X_);
    SBMath.__Global.LCreate(out Tmp);
    try
      {
        // P and Q are read first because every later check depends on them.
        SBUtils.__Global.PointerToLInt(ref P_, P);
        SBUtils.__Global.PointerToLInt(ref Q_, Q);
        /*
         * Require p and q to be prime if StrictMode is used
         */
        if (StrictMode)
          {
            if (!SBMath.__Global.LIsPrime(P_, null, null, false) || !SBMath.__Global.LIsPrime(Q_, null, null, 
              false))
              {
                return Result;
              }
          }

        // Q must have a bit count that is a multiple of 8, such as 160 or 256.
        if ((SBMath.__Global.LBitCount(Q_) & 7) != 0)
          {
            return Result;
          }

        // P must be at least 512 bits and a multiple of 64 bits. For example, 1024 passes and 1000
        // fails.
        PBitCount = SBMath.__Global.LBitCount(P_);
        if (PBitCount < 512 || ((PBitCount & 63) != 0))
          {
            return Result;
          }

        /*
         * Check that p-1 mod q = 0
         */
        SBMath.__Global.LMod(P_, Q_, ref Tmp);
        if (Tmp.Length != 1 || (Tmp.Digits[0] != 1))
          {
            return Result;
          }

        SBUtils.__Global.PointerToLInt(ref G_, G);
        // G, Y and X are range-checked as G < P, Y < P and X < Q.
        if (!SBMath.__Global.LGreater(P_, G_))
          {
            return Result;
          }

        /*
         * Check that g^q mod p = 1 if StrictMode is active
         */
        if (StrictMode)
          {
            // g^q mod p = 1 shows that G has order dividing Q, which the non-strict path does not
            // verify.
            SBMath.__Global.LMModPower(G_, Q_, P_, ref Tmp,
              null, null, false);
            if (Tmp.Length > 1 || (Tmp.Digits[0] != 1))
              {
                return Result;
              }
          }

        SBUtils.__Global.PointerToLInt(ref Y_, Y);
        if (!SBMath.__Global.LGreater(P_, Y_))
          {
            return Result;
          }

        if (Secret)
          {
            SBUtils.__Global.PointerToLInt(ref X_, X);
            if (!SBMath.__Global.LGreater(Q_, X_))
              {
                return Result;
              }

            /*
             * Check that g^x mod p = y if StrictMode is active
             */
            if (StrictMode)
              {
                // Only in strict mode is Y confirmed to be the public value of X.
                SBMath.__Global.LMModPower(G_, X_, P_, ref Tmp, 
                  null, null, false);
                if (!SBMath.__Global.LEqual(Tmp, Y_))
                  {
                    return Result;
                  }
              }
          }

        Result = true;
      }
    finally
      {
        SBMath.__Global.LDestroy(ref P_);
        SBMath.__Global.LDestroy(ref Q_);
        SBMath.__Global.LDestroy(ref G_);
        SBMath.__Global.LDestroy(ref Y_);
        SBMath.__Global.LDestroy(ref X_);
        SBMath.__Global.LDestroy(ref Tmp);
      }
    return Result;
  }

  /**
  * Checks whether external key generation is supported
  *
  * Returns:
  *   Always returns false in this build.
  */
  public static bool ExternalGenerationSupported()
  {
    bool Result = false;
    return Result;
  }

  /**
  * Generates a random value in the range 1..Modulus-1.
  */
  private static void GenerateRandomBelow(TLInt Modulus, ref TLInt Value)
  {
    TLInt Tmp;
    byte[] Buf;
    // Eight extra random bytes make the reduction mod Modulus close to uniform. A 160-bit modulus
    // draws 20 + 8 = 28 bytes.
    int Len = (int)((SBMath.__Global.LBitCount(Modulus) + 7) >> 3) + 8;
    SBMath.__Global.LCreate(out Tmp);
    try
      {
        do
          {
            CryptographicBuffer.CopyToByteArray(CryptographicBuffer.GenerateRandom((uint)Len), out Buf);
            SBUtils.__Global.PointerToLInt(ref Tmp, Buf, Len);
            SBMath.__Global.LMod(Tmp, Modulus, ref Value);
          }
        while ((Value.Length == 1) && (Value.Digits[0] == 0));
      }
    finally
      {
        SBMath.__Global.LDestroy(ref Tmp);
      }
  }

  /**
  * Generates Q according to DSA parameters.
  */
  internal static void GenerateDSAQ(ref TLInt Q, ref byte[] Seed)
  {
    // Builds a 160-bit candidate from the XOR of two SHA-1 hashes over a 25-byte random seed. The
    // second hash is taken after the seed's last byte is replaced.
    byte[] SeedBuf = new byte[25];
    byte[] QBuf = new byte[20];
    ushort I;
    TMessageDigest160 Digest1, Digest2;
    byte[] Hash1, Hash2;
    SBRandom.__Global.SBRndSeedTime();
    /*
     * XORing two hashes giving the algorithm extra randomness.
     */
    for (I = 0; I <= 24; I++)
      {
        SeedBuf[I] = (byte)SBRandom.__Global.SBRndGenerate(256);
      }

    Digest1 = SBSHA.__Global.HashSHA1(SeedBuf, 25);
    // The last byte becomes one more than the last byte of the seed passed in, wrapping at 256.
    SeedBuf[24] = (byte)(Seed[24] + 1);
    Digest2 = SBSHA.__Global.HashSHA1(SeedBuf, 25);
    Hash1 = SBUtils.__Global.DigestToByteArray160(Digest1);
    Hash2 = SBUtils.__Global.DigestToByteArray160(Digest2);
    for (I = 0; I <= 19; I++)
      {
        QBuf[I] = (byte)(Hash1[I] ^ Hash2[I]);
      }

    // Setting the top bit keeps Q at exactly 160 bits, and setting the low bit makes it odd.
    QBuf[0] = (byte)(QBuf[0] | 128);
    QBuf[19] = (byte)(QBuf[19] | 1);
    SBUtils.__Global.PointerToLInt(ref Q, QBuf, 20);

    // The fresh seed is copied back to the caller, so the next call starts from it.
    SBUtils.__Global.Move(SeedBuf, 0, Seed, 0, 25);
  }

  /**
  * Generates P according to DSA parameters.
  */
  internal static void GenerateDSAP(ref TLInt P, TLInt Q, ref TLInt B, int Bits)
  {
    TLInt Addend;
    TLInt Product;
    SBMath.__Global.LCreate(out Product);
    SBMath.__Global.LCreate(out Addend);
    // B receives (Bits - 160) / 8 random bytes, so Q * B is close to Bits long. For 1024 bits that
    // is 108 bytes.
    SBRandom.__Global.SBRndGenerateLInt(B, (Bits - 160) / 8);
    // The lowest bit of B is cleared, making B even.
    B.Digits[0] = B.Digits[0] & (~(uint)1);
    SBMath.__Global.LMult(Q, B, ref Product);
    SBMath.__Global.LAdd(Product, Addend, ref P);
    SBMath.__Global.LDestroy(ref Product);
    SBMath.__Global.LDestroy(ref Addend);
  }

  internal static void IntExternalGenerate(int PBits, int QBits, ref byte[] P, ref byte[] Q, ref byte[] G, ref byte[] Y, 
    ref byte[] X)
  {
    throw new ESecureBlackboxError("Method not implemented for the active platform: SBDSA.IntExternalGenerate()");
  }

  /// <summary>
  /// Expects SEQUENCE { INTEGER 0, P, Q, G, Y, X } with exactly six primitive INTEGERs. Any other
  /// shape throws so that the caller can try the Java keystore layout.
  /// </summary>
  internal static bool DecodePrivateKeyClassic(byte[] Buffer, byte[] P, ref int PSize, ref byte[] Q, ref int QSize, 
    ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
  {
    TElASN1ConstrainedTag Tag, Cnst;
    int I, PZero, QZero, GZero, YZero, XZero;
    byte[] Version;
    bool Result = false;
    Tag = new TElASN1ConstrainedTag();
    try
      {
        if (!Tag.LoadFromBuffer(Buffer))
          throw new ESecureBlackboxError("");
        if ((Tag.Count < 1) || (Tag.GetField(0).TagId != 48) || 
          !(Tag.GetField(0).IsConstrained))
          throw new ESecureBlackboxError("");
        Cnst = Tag.GetField(0) as TElASN1ConstrainedTag;
        if (Cnst.Count != 6)
          throw new ESecureBlackboxError("");
        for (I = 0; I <= 5; I++)
          {
            if ((Cnst.GetField(I).TagId != 2) || ((Cnst.GetField(I).IsConstrained)))
              throw new ESecureBlackboxError("");
          }

        Version = (Cnst.GetField(0) as TElASN1SimpleTag).Content;
        if (((Version == null ? 0 : Version.Length) != 1) || (Version[0] != 0))
          throw new ESecureBlackboxError("");

        // Each output may be one byte shorter than its content, because a leading zero byte is
        // stripped before copying. On a short buffer the sizes are still set below, so the caller
        // learns what is needed.
        if ((PSize < (Cnst.GetField(1) as TElASN1SimpleTag).Content.Length - 1) || (QSize < (Cnst.GetField(2) as TElASN1SimpleTag).Content.Length - 1) || (GSize < (Cnst.GetField(3) as TElASN1SimpleTag).Content.Length - 1) || (YSize < (Cnst.GetField(4) as TElASN1SimpleTag).Content.Length - 1) || (XSize < 
          (Cnst.GetField(5) as TElASN1SimpleTag).Content.Length - 1))
          {
            Result = false;
          }
        else
          {
            Result = true;
          }

        // Sizes are reported even when Result is false, and no bytes are copied in that case.
        PSize = (Cnst.GetField(1) as TElASN1SimpleTag).Content.Length;
        QSize = (Cnst.GetField(2) as TElASN1SimpleTag).Content.Length;
        GSize = (Cnst.GetField(3) as TElASN1SimpleTag).Content.Length;
        YSize = (Cnst.GetField(4) as TElASN1SimpleTag).Content.Length;
        XSize = (Cnst.GetField(5) as TElASN1SimpleTag).Content.Length;
        /*
         * Skip the leading zero byte of the integer values, if present
         */
        if ((Cnst.GetField(1) as TElASN1SimpleTag).Content[0] == 0)
          {
            PZero = 1;
            PSize = PSize - 1;
          }
        else
          {
            PZero = 0;
          }

        if ((Cnst.GetField(2) as TElASN1SimpleTag).Content[0] == 0)
          {
            QZero = 1;
            QSize = QSize - 1;
          }
        else
          {
            QZero = 0;
          }

        if ((Cnst.GetField(3) as TElASN1SimpleTag).Content[0] == 0)
          {
            GZero = 1;
            GSize = GSize - 1;
          }
        else
          {
            GZero = 0;
          }

        if ((Cnst.GetField(4) as TElASN1SimpleTag).Content[0] == 0)
          {
            YZero = 1;
            YSize = YSize - 1;
          }
        else
          {
            YZero = 0;
          }

        if ((Cnst.GetField(5) as TElASN1SimpleTag).Content[0] == 0)
          {
            XZero = 1;
            XSize = XSize - 1;
          }
        else
          {
            XZero = 0;
          }

        // Copying starts after the stripped zero byte, if there is one.
        if ((Result))
          {
            SBUtils.__Global.Move((Cnst.GetField(1) as TElASN1SimpleTag).Content, PZero, P, 0, PSize);
            SBUtils.__Global.Move((Cnst.GetField(2) as TElASN1SimpleTag).Content, QZero, Q, 0, QSize);
            SBUtils.__Global.Move((Cnst.GetField(3) as TElASN1SimpleTag).Content, GZero, G, 0, GSize);
            SBUtils.__Global.Move((Cnst.GetField(4) as TElASN1SimpleTag).Content, YZero, Y, 0, YSize);
            SBUtils.__Global.Move((Cnst.GetField(5) as TElASN1SimpleTag).Content, XZero, X, 0, XSize);
          }
      }
    finally
      {
        object Obj = Tag;
        SBUtils.__Global.FreeAndNil(ref Obj);
        Tag = (TElASN1ConstrainedTag)Obj;
      }
    return Result;
  }

  /// <summary>
  /// Expects SEQUENCE { INTEGER, SEQUENCE { OID DSA, SEQUENCE { P, Q, G } }, OCTET STRING wrapping
  /// one INTEGER X }. Y is not stored in this layout.
  /// </summary>
  internal static bool DecodePrivateKeyJKS(byte[] Buffer, byte[] P, ref int PSize, ref byte[] Q, ref int QSize, 
    ref byte[] G, ref int GSize, ref byte[] Y, ref int YSize, ref byte[] X, ref int XSize)
  {
    TElASN1ConstrainedTag Tag;
    TElASN1ConstrainedTag Seq;
    TElASN1ConstrainedTag Params;
    TElASN1ConstrainedTag UnwTag;
    int PZero, QZero, GZero, YZero, XZero;
    byte[] QData, PData, GData, XData;
    byte[] YData = null;
    TLInt LP, LG, LX, LY;
    bool Result = false;
    Tag = new TElASN1ConstrainedTag();
    object Obj;
    try
      {
        if (!Tag.LoadFromBuffer(Buffer))
          throw new ESecureBlackboxError("");
        if ((Tag.Count < 1) || (Tag.GetField(0).TagId != 48) || 
          !(Tag.GetField(0).IsConstrained))
          throw new ESecureBlackboxError("");
        Seq = Tag.GetField(0) as TElASN1ConstrainedTag;
        if (((Seq.Count != 3) || !(Seq.GetField(0).CheckType(2, false)) || (
          !(Seq.GetField(1).CheckType(48, true))) || !(Seq.GetField(2).CheckType(
            4, false))))
          throw new ESecureBlackboxError("");
        Params = Seq.GetField(1) as TElASN1ConstrainedTag;
        if (((Params.Count != 2) || !(Params.GetField(0).CheckType(6, false)) ||
           !(Params.GetField(1).CheckType(48, true))))
          throw new ESecureBlackboxError("");
        // Only the DSA OID is accepted, and any other algorithm throws.
        if (!SBUtils.__Global.CompareContent((Params.GetField(0) as TElASN1SimpleTag).Content, 
          SBConstants.__Global.SB_OID_DSA))
          throw new ESecureBlackboxError("");
        Params = Params.GetField(1) as TElASN1ConstrainedTag;
        if (((Params.Count != 3) || !(Params.GetField(0).CheckType(2, false)) ||
           !(Params.GetField(1).CheckType(2, false)) || !(Params.GetField(2).CheckType(2, 
          false))))
          throw new ESecureBlackboxError("");
        PData = (Params.GetField(0) as TElASN1SimpleTag).Content;
        QData = (Params.GetField(1) as TElASN1SimpleTag).Content;
        GData = (Params.GetField(2) as TElASN1SimpleTag).Content;
        XData = (Seq.GetField(2) as TElASN1SimpleTag).Content;
        UnwTag = new TElASN1ConstrainedTag();
        try
          {
            // The octet string contains a nested DER INTEGER, which is parsed here to get X.
            if (!UnwTag.LoadFromBuffer(XData, 0, (XData == null ? 0 : XData.Length)))
              throw new ESecureBlackboxError("");
            if ((UnwTag.Count != 1) || !(UnwTag.GetField(0).CheckType(2, 
              false)))
              throw new ESecureBlackboxError("");
            XData = (UnwTag.GetField(0) as TElASN1SimpleTag).Content;
          }
        finally
          {
            Obj = UnwTag;
            SBUtils.__Global.FreeAndNil(ref Obj);
            UnwTag = (TElASN1ConstrainedTag)Obj;
          }

        /*
         * Ensure we will have enough output space.
         */
        if ((PSize < PData.Length) || (QSize < QData.Length) || (GSize < GData.Length) || 
          (YSize < PData.Length) || (XSize < XData.Length))
          {
            Result = false;
          }
        else
          {
            Result = true;
          }

        PSize = PData.Length;
        QSize = QData.Length;
        GSize = GData.Length;
        YSize = PData.Length;
        XSize = XData.Length;
        /*
         * We have to recalculate Y, since JKS omits it.
         */
        if ((Result))
          {
            SBMath.__Global.LCreate(out LG);
            SBMath.__Global.LCreate(out LX);
            SBMath.__Global.LCreate(out LP);
            SBMath.__Global.LCreate(out LY);
            try
              {
                SBUtils.__Global.PointerToLInt(ref LG, GData, 0, GSize);
                SBUtils.__Global.PointerToLInt(ref LX, XData, 0, XSize);
                SBUtils.__Global.PointerToLInt(ref LP, PData, 0, PSize);
                // Y is recomputed as G^X mod P.
                SBMath.__Global.LMModPower(LG, LX, LP, ref LY, null,
                  null, false);
                // LY.Length * 4 bytes is enough room for the digits of LY. YData is then trimmed
                // to the bytes actually written.
                YSize = LY.Length * 4;
                SBUtils.__Global.SetLength(ref YData, YSize);
                SBUtils.__Global.LIntToPointer(LY, ref YData, 0, ref YSize);
                SBUtils.__Global.SetLength(ref YData, YSize);
              }
            finally
              {
                SBMath.__Global.LDestroy(ref LG);
                SBMath.__Global.LDestroy(ref LX);
                SBMath.__Global.LDestroy(ref LP);
                SBMath.__Global.LDestroy(ref LY);
              }

            // Leading zero bytes of DER integers are stripped, as in the classic layout.
            if (PData[0] == 0)
              {
                PZero = 1;
                PSize = PSize - 1;
              }
            else
              {
                PZero = 0;
              }

            if (QData[0] == 0)
              {
                QZero = 1;
                QSize = QSize - 1;
              }
            else
              {
                QZero = 0;
              }

            if (GData[0] == 0)
              {
                GZero = 1;
                GSize = GSize - 1;
              }
            else
              {
                GZero = 0;
              }

            if (YData[0] == 0)
              {
                YZero = 1;
                YSize = YSize - 1;
              }
            else
              {
                YZero = 0;
              }

            if (XData[0] == 0)
              {
                XZero = 1;
                XSize = XSize - 1;
              }
            else
              {
                XZero = 0;
              }

            SBUtils.__Global.Move(PData, PZero, P, 0, PSize);
            SBUtils.__Global.Move(QData, QZero, Q, 0, QSize);
            SBUtils.__Global.Move(GData, GZero, G, 0, GSize);
            SBUtils.__Global.Move(YData, YZero, Y, 0, YSize);
            SBUtils.__Global.Move(XData, XZero, X, 0, XSize);
          }
      }
    finally
      {
        Obj = Tag;
        SBUtils.__Global.FreeAndNil(ref Obj);
        Tag = (TElASN1ConstrainedTag)Obj;
      }
    return Result;
  }
}
}
