/*
 * Defines certificate revocation list (CRL) extension classes. Each class turns its own typed
 * fields into the DER bytes of the extension value and, for most classes, reads those bytes back.
 * Every class overrides Clear, GetOID, SetOID, SetValue and GetValue of TElCustomExtension, except
 * that issuing distribution point only builds bytes. SetOID is empty everywhere, so each class's
 * identifier comes only from its GetOID constant. The delta CRL indicator, reason code, hold
 * instruction and invalidity date values are parsed by hand as one tag byte and one short-form
 * length byte. The certificate issuer and issuing distribution point values go through the ASN.1
 * tag tree classes instead.
 */
using System;
using System.Runtime.InteropServices;
using SBConstants;
using SBASN1Tree;
using SBASN1;
using SBUtils;
using SBCRL;
using SBX509Ext;
using SBX509;
using static SBUtils.__Global;
using static SBASN1.__Global;
using static SBASN1Tree.__Global;
using static SBCRL.__Global;

namespace SBCRL 
{
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TElDeltaCRLIndicatorCRLExtension : TElCustomExtension
  {
    /// <summary>
    /// Holds the content bytes of the DER INTEGER (tag 2) without its tag and length. An empty
    /// buffer stands for zero.
    /// </summary>
    private byte[] FBinaryNumber;

    protected internal override void Clear()
    {
      FBinaryNumber = EmptyBuffer();
    }

    protected internal override byte[] GetOID()
    {
      byte[] Result = (byte[])SB_OID_EXT_DELTACRLINDICATOR;
      return Result;
    }

    protected internal override void SetOID(byte[] Value)
    {
    }

    /// <summary>
    /// Parses only a value whose first byte is the INTEGER tag 2 and whose second byte is a length
    /// that fits the buffer. Any other value returns early and leaves FBinaryNumber as it was. For
    /// example, 02 02 01 2C stores 01 2C.
    /// </summary>
    protected internal override void SetValue(byte[] Value)
    {
      int i;
      byte[] _temp = null;

      base.SetValue(Value);
      // The length check comes first, so Value[0] is never read on a null or one-byte buffer.
      if (((Value == null ? 0 : Value.Length) < 2) || (Value[0] != 2))
        return;
      i = Value[1];
      if (i > Value.Length - 2)
        return;
      SetLength(ref _temp, i);
      Move(Value, 2, _temp, 0, i);
      FBinaryNumber = CloneBuffer(_temp);
      ReleaseBuffer(ref _temp);
    }

    /// <summary>
    /// Writes the tag 2, a single length byte and the stored content. An empty number becomes 02 01
    /// 00, the DER encoding of zero.
    /// </summary>
    protected internal override byte[] GetValue()
    {
      byte[] Result = null;

      if ((FBinaryNumber == null ? 0 : FBinaryNumber.Length) == 0)
      {
        SetLength(ref Result, 3);
        Result[0] = 2;
        Result[1] = 1;
        Result[2] = 0;
      }
      else
      {
        SetLength(ref Result, 2 + FBinaryNumber.Length);
        Result[0] = 2;
        Result[1] = (byte)FBinaryNumber.Length;
        Move(FBinaryNumber, 0, Result, 2, FBinaryNumber.Length);
      }
      return Result;
    }

    /// <summary>
    /// Folds the content bytes big-endian into an int, starting from the last byte. For example, 01
    /// 2C gives 0x2C, then 0x01 shifted left by 8, which is 300. Five or more bytes throw
    /// EElCRLError instead of silently losing the high bytes.
    /// </summary>
    protected internal int GetNumber()
    {
      int Result;
      int i;
      int c;

      if ((FBinaryNumber == null ? 0 : FBinaryNumber.Length) == 0)
      {
        Result = 0;
      }
      else
        if (FBinaryNumber.Length < 5)
        {
          Result = 0;
          i = 0;
          c = FBinaryNumber.Length;
          if (c >= 1)
          {
            do
            {
              Result |= FBinaryNumber[c - 1] << i;
              i += 8;
              c--;
            } while (c != 0);
          }
        }
        else
          throw new EElCRLError("Number is too long to fit into 32 bit integer");
      return Result;
    }

    protected internal void SetNumber(int Value)
    {
      byte[] _temp = null;
      // Zero is stored as an empty buffer, which GetValue encodes as 02 01 00.
      if (Value == 0)
      {
        SetLength(ref FBinaryNumber, 0);
      }
      else
      {
        SetLength(ref _temp, 4);
        _temp[0] = (byte)((Value >> 24) & 255);
        _temp[1] = (byte)((Value >> 16) & 255);
        _temp[2] = (byte)((Value >> 8) & 255);
        _temp[3] = (byte)(Value & 255);
        int i;
        // Strips leading zero bytes so the stored content is minimal, e.g. 300 becomes 01 2C.
        // Value is nonzero here, so at least one byte always remains. A positive value whose
        // leading byte has its top bit set keeps one 0x00 pad; negative values keep all four bytes.
        for (i = 0; _temp[i] == 0 && i < 4; i++) ;
        // For example, 200 fills _temp with 00 00 00 C8 and the loop stops at i = 3. Because C8
        // has its top bit set, i drops to 2 and the stored content is 00 C8.
        if (Value > 0 && (_temp[i] & 0x80) != 0)
          i--;
        SetLength(ref FBinaryNumber, 4 - i);
        Move(_temp, i, FBinaryNumber, 0, FBinaryNumber.Length);
        ReleaseArray(ref _temp);
      }
    }

    /// <summary>
    /// Copies the caller's buffer, so later changes to that array do not reach this extension. The
    /// BinaryNumber getter, by contrast, returns the stored array itself.
    /// </summary>
    protected internal void SetBinaryNumber(byte[] Value)
    {
      FBinaryNumber = CloneBuffer(Value);
    }

    public int Number 
    { 
        get
        {
            return GetNumber(); 
        }
        set
        {
            SetNumber(value); 
        }
    }

    public byte[] BinaryNumber 
    { 
        get
        {
            return FBinaryNumber; 
        }
        set
        {
            SetBinaryNumber(value); 
        }
    }
  }

  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TElReasonCodeCRLExtension : TElCustomExtension
  {
    /// <summary>
    /// A single bit flag taken from ReasonFlagValues, not the enumerated number that appears in the
    /// encoding. Clear sets it to 1, the flag for number 0.
    /// </summary>
    private int FReason;
    private bool FRemoveFromCRL;

	private static readonly int[] ReasonFlagValues;

	static TElReasonCodeCRLExtension()
	{
		// Index t holds 1 << t, which converts an enumerated reason number from 0 to 10 into its
		// flag.
		ReasonFlagValues = new int[11] {  1,  2,  4,  8,  16,  32,  64,  128,  256,  512,  1024 };
	}

	protected internal override void Clear()
    {
      FReason = 1;
      FRemoveFromCRL = false;
    }

    protected internal override byte[] GetOID()
    {
      byte[] Result = (byte[])SB_OID_EXT_REASONCODE;
      return Result;
    }

    protected internal override void SetOID(byte[] Value)
    {
    }

    /// <summary>
    /// Needs at least three bytes and the ENUMERATED tag 10. When the length byte is 0, number 0 is
    /// used. For example, 0A 01 03 gives FReason = 8.
    /// </summary>
    protected internal override void SetValue(byte[] Value)
    {
      base.SetValue(Value);
      FReason = 1;
      // If the header does not match, FReason has just been reset to 1 and FRemoveFromCRL keeps
      // its old value.
      if (((Value == null ? 0 : Value.Length) > 2) && (Value[0] == 10))
      {
        byte t;
        if (!(Value[1] < 1))
          t = Value[2];
        else
          t = 0;
        // A number from 0 to 10 sets FRemoveFromCRL only when it is 8 and never clears it. A
        // number above 10 leaves FReason at 1 and clears FRemoveFromCRL.
        if (!(t > 10))
        {
          FReason = ReasonFlagValues[t];
          if (t == 8)
            FRemoveFromCRL = true;
        }
        else
          FRemoveFromCRL = false;
      }
    }

    /// <summary>
    /// Turns the flag back into its number, so FReason = 8 becomes 0A 01 03. Only flags 2 through
    /// 64 have a case here. Any other value, including 1 and 128 through 1024, encodes as 0.
    /// </summary>
    protected internal override byte[] GetValue()
    {
      byte[] Result = null;

      byte t;
      switch (FReason)
       {
        case 2:
            t = 1;
            break;
        case 4:
            t = 2;
            break;
        case 8:
            t = 3;
            break;
        case 16:
            t = 4;
            break;
        case 32:
            t = 5;
            break;
        case 64:
            t = 6;
            break;
        default:
            t = 0;
            break;   
       }
       // RemoveFromCRL takes priority over Reason. When it is true the output is always 0A 01 08,
       // whatever FReason holds.
       if (FRemoveFromCRL) t = 8;
       SetLength(ref Result, 3);
       Result[0] = 10;
       Result[1] = 1;
       Result[2] = t;

       return Result;
    }
     
    public int Reason 
    { 
        get
        {
            return FReason; 
        }
        set
        {
            FReason = value; 
        }
    }

    public bool RemoveFromCRL 
    { 
        get
        {
            return FRemoveFromCRL; 
        }
        set
        {
            FRemoveFromCRL = value; 
        }
    }
  }

  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TElHoldInstructionCodeCRLExtension : TElCustomExtension
  {
    private TElInstructionCode FCode;

    protected internal override void Clear()
    {
      FCode = TElInstructionCode.icNone;
    }

    protected internal override byte[] GetOID()
    {
      byte[] Result = (byte[])SB_OID_EXT_HOLDINSTRUCTIONCODE;
      return Result;
    }

    protected internal override void SetOID(byte[] Value)
    {
    }

    /// <summary>
    /// Accepts only an OBJECT IDENTIFIER (tag 6) longer than three bytes whose declared length fits
    /// the buffer. The content is then compared with the call-issuer and reject identifiers.
    /// Anything else, including a malformed header, gives icNone.
    /// </summary>
    protected internal override void SetValue(byte[] Value)
    {
      int i;
      byte[] _temp = null;

      base.SetValue(Value);
      if (((Value == null ? 0 : Value.Length) > 3) && (Value[0] == 6) && (Value[1] <= Value.Length - 2))
      {
        i = Value[1];
        SetLength(ref _temp, i);
        Move(Value, 2, _temp, 0, i);
        if (CompareContent(_temp, SB_OID_EXT_HIC_CALLISSUER))
          FCode = TElInstructionCode.icCallIssuer;
        else if (CompareContent(_temp, SB_OID_EXT_HIC_REJECT))
          FCode = TElInstructionCode.icReject;
        else
          FCode = TElInstructionCode.icNone;
      }
      else
        FCode = TElInstructionCode.icNone;
    }

    /// <summary>
    /// Builds tag 6, a one-byte length and the identifier bytes by concatenating buffers. Any code
    /// other than icNone and icCallIssuer is written as the reject identifier.
    /// </summary>
    protected internal override byte[] GetValue()
    {
      byte[] Result;
      if (FCode == TElInstructionCode.icNone)
      {
        Result = (byte[])((TBufferTypeConst)(byte)6 + (TBufferTypeConst)(byte)SB_OID_EXT_HIC_NONE.Length() + SB_OID_EXT_HIC_NONE);
      }
      else
        if (FCode == TElInstructionCode.icCallIssuer)
        {
              Result = (byte[])((TBufferTypeConst)(byte)6 + (TBufferTypeConst)(byte)SB_OID_EXT_HIC_CALLISSUER.Length() + SB_OID_EXT_HIC_CALLISSUER);
        }
        else
        {
          Result = (byte[])((TBufferTypeConst)(byte)6 + (TBufferTypeConst)(byte)SB_OID_EXT_HIC_REJECT.Length() + SB_OID_EXT_HIC_REJECT);
        }
      return Result;
    }

    public TElInstructionCode Code 
    { 
        get
        {
            return FCode; 
        }
        set
        {
            FCode = value; 
        }
    }
  }

  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TElInvalidityDateCRLExtension : TElCustomExtension
  {
    private DateTime FDate;

    protected internal override void Clear()
    {
      FDate = DateTimeFromOADate(0);
    }

    protected internal override byte[] GetOID()
    {
      byte[] Result = (byte[])SB_OID_EXT_INVALIDITYDATE;
      return Result;
    }

    protected internal override void SetOID(byte[] Value)
    {
    }

    /// <summary>
    /// Accepts tag 24 (GeneralizedTime) with more than three bytes and a length that fits the
    /// buffer. A malformed header sets DateTime.MinValue instead of the Clear default.
    /// </summary>
    protected internal override void SetValue(byte[] Value)
    {
      int i;
      byte[] _temp = null;
      string InvalidityDateStr;

      base.SetValue(Value);

      InvalidityDateStr = "";
      if (((Value == null ? 0 : Value.Length) > 3) && (Value[0] == 24) && (Value[1] <= Value.Length - 2))
      {
        i = Value[1];
        SetLength(ref _temp, i);
        Move(Value, 2, _temp, 0, i);
        // If GeneralizedTime parsing throws, the same bytes are parsed again as UTCTime. An
        // exception from that second attempt is not caught, so it reaches the caller.
        try
        {
          InvalidityDateStr = StringOfBytes(_temp);						 
          FDate = GeneralizedTimeToDateTime(InvalidityDateStr);
        }
        catch (Exception)
        {
          FDate = UTCTimeToDateTime(StringOfBytes(_temp), false);
        }
        ReleaseBuffer(ref _temp);
      }
      else
        FDate = DateTime.MinValue;
    }

    /// <summary>
    /// Always writes GeneralizedTime with tag 24, even when the value was read through the UTCTime
    /// path.
    /// </summary>
    protected internal override byte[] GetValue()
    {
      string s;
      byte[] Result;
      s = DateTimeToGeneralizedTime(FDate);
      Result = (byte[]) WriteStringPrimitive(24, s);

      return Result;
    }

    public DateTime InvalidityDate 
    { 
        get
        {
            return FDate; 
        }
        set
        {
            FDate = value; 
        }
    }
  }

  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TElCertificateIssuerCRLExtension : TElCustomExtension
  {
    /// <summary>
    /// Created in the constructor and freed in Destroy. Clear and both value methods use it
    /// directly, so they depend on it being present.
    /// </summary>
    private TElGeneralNames FIssuer;

    protected internal override void Clear()
    {
      FIssuer.Clear();
    }

    protected internal override byte[] GetOID()
    {
      byte[] Result = (byte[])SB_OID_EXT_CERTIFICATEISSUER;
      return Result;
    }

    protected internal override void SetOID(byte[] Value)
    {
    }

    /// <summary>
    /// Loads names only when the buffer parses and its first element is constructed, such as the
    /// GeneralNames SEQUENCE. Otherwise FIssuer keeps its previous names. The temporary tag tree is
    /// freed in the finally block even when LoadFromTag throws.
    /// </summary>
    protected internal override void SetValue(byte[] Value)
    {
      base.SetValue(Value);

      TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();

      try
      {
        if (Tag.LoadFromBuffer(Value) && (Tag.Count >= 1) && Tag.GetField(0).IsConstrained)
        {
          FIssuer.LoadFromTag(Tag.GetField(0) as TElASN1ConstrainedTag, false);
        }
      }
      finally
      {
        object TagObj = Tag;
        FreeAndNil(ref TagObj);
      }
    }

    protected internal override byte[] GetValue()
    {
      TElASN1ConstrainedTag Tag;
      int n;
      byte[] Result = null;

      Tag = new TElASN1ConstrainedTag();

      try
      {
        // Saving is done in two passes. The first SaveToBuffer call, made with an empty buffer and
        // n = 0, leaves the needed size in n. The buffer is resized to that size, written by the
        // second call, and trimmed to the final n.
        FIssuer.SaveToTag(Tag);
        n = 0;
        SetLength(ref Result, 0);
        Tag.SaveToBuffer(ref Result, ref n);
        SetLength(ref Result, n);   
        Tag.SaveToBuffer(ref Result, ref n);
        SetLength(ref Result, n);
      }
      finally
      {
        object TagObj = Tag;
        FreeAndNil(ref TagObj);
      }
      return Result;
    }  

    public TElCertificateIssuerCRLExtension() : base()
    {
      FIssuer = new TElGeneralNames();
    }

    public override void Destroy()
    {
      object IssuerObj = FIssuer;
      FreeAndNil(ref IssuerObj);
      FIssuer = null;
      base.Destroy();
    }

    /// <summary>
    /// Read-only, so callers add or remove names on the returned collection itself and do not
    /// replace it.
    /// </summary>
    public TElGeneralNames Issuer 
    { 
        get
        {
            return FIssuer; 
        }
    }
  }

  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TElIssuingDistributionPointCRLExtension : TElCustomExtension
  {
    protected internal TElGeneralNames FDistributionPoint;
    /// <summary>
    /// One bit per reason, using the same 1 &lt;&lt; number layout as ReasonFlagValues. It is
    /// encoded only when FReasonFlagsIncluded is true, and setting OnlySomeReasons alone does not
    /// turn that on.
    /// </summary>
    protected internal int FReasonFlags;
    protected internal bool FOnlyContainsUserCerts;
    protected internal bool FOnlyContainsCACerts;
    protected internal bool FOnlyContainsAttributeCerts;
    protected internal bool FIndirectCRL;
    protected internal bool FReasonFlagsIncluded;

    protected internal override void Clear()
    {
      FDistributionPoint.Clear();
      FReasonFlags = 0;
      FOnlyContainsUserCerts = false;
      FOnlyContainsCACerts = false;
      FOnlyContainsAttributeCerts = false;
      FIndirectCRL = false;
      FReasonFlagsIncluded = false;
    }

    protected internal override byte[] GetOID()
    {
      byte[] Result = (byte[])SB_OID_EXT_ISSUINGDISTRIBUTIONPOINT;
      return Result;
    }

    protected internal override void SetOID(byte[] Value)
    {
    } 

    /// <summary>
    /// Builds the SEQUENCE in the order [0] distribution point, [1] user certs, [2] CA certs, [3]
    /// reasons, [4] indirect, [5] attribute certs. A false flag, an empty name list or an excluded
    /// reason set adds nothing, so with no fields set the output is an empty SEQUENCE.
    /// </summary>
    protected internal override byte[] GetValue()
    {
      TElASN1ConstrainedTag Tag;
      TElASN1ConstrainedTag Tag2;
      TElASN1SimpleTag Tag3;
      int n;
      ushort Flags;
      byte[] BitFlags;
      byte[] Result = null;

      Tag = new TElASN1ConstrainedTag();
      try
      {
        Tag.TagId = SB_ASN1_SEQUENCE;
        if (FDistributionPoint.Count > 0)
        {

          // The names are nested two levels deep: an outer constructed [0], then an inner element
          // that holds the GeneralNames.
          Tag2 = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
          Tag2.TagId = 32 | SB_ASN1_A0;
          Tag2 = Tag2.GetField(Tag2.AddField(true)) as TElASN1ConstrainedTag;
          FDistributionPoint.SaveToTag(Tag2);
          // The tag is set after SaveToTag so that it replaces whatever tag SaveToTag wrote,
          // leaving the inner element tagged as constructed [0].
          Tag2.TagId = 32 | SB_ASN1_A0;
        }

        if (FOnlyContainsUserCerts)
        {
          Tag3 = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
          ASN1WriteBoolean(Tag3, true);
          // Replaces the universal BOOLEAN tag with the context tag [1]. The booleans that follow
          // use 0x82, 0x84 and 0x85 in the same way.
          Tag3.TagId = 0x81;
        }

        if (FOnlyContainsCACerts)
        {
          Tag3 = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
          ASN1WriteBoolean(Tag3, true);
          Tag3.TagId = 0x82;
        }

        if (FReasonFlagsIncluded)
        {
          Tag3 = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
          Flags = 0;
          if ((1024 & FReasonFlags) == 1024)
            Flags |= 1024;
          if ((512 & FReasonFlags) == 512)
            Flags |= 512;
          if ((256 & FReasonFlags) == 256)
            Flags |= 256;
          if ((128 & FReasonFlags) == 128)
            Flags |= 128;
          // Flag 1 and flags 128 through 1024 are copied unchanged, while flags 2 through 64 are
          // mirrored inside the low byte. For example, FReasonFlags = 2 | 8 gives Flags = 64 | 16
          // = 0x50.
          if ((1 & FReasonFlags) == 1)
            Flags |= 1;
          if ((2 & FReasonFlags) == 2)
            Flags |= 64;
          if ((4 & FReasonFlags) == 4)
            Flags |= 32;
          if ((8 & FReasonFlags) == 8)
            Flags |= 16;
          if ((16 & FReasonFlags) == 16)
            Flags |= 8;
          if ((32 & FReasonFlags) == 32)
            Flags |= 4;
          if ((64 & FReasonFlags) == 64)
            Flags |= 2;
          // Flags that need the high byte are written as two big-endian bytes. Otherwise one byte
          // is written, such as 0x50 in the example above.
          if (Flags > 255)
            BitFlags = WriteBitString(GetByteArrayFromWordBE(Flags));
          else
            BitFlags = WriteBitString(GetByteArrayFromByte((byte)Flags));
          // Replaces the bit-string tag byte with the context tag [3]. WriteHeader is turned off
          // and Content is set to these bytes, which already include their own tag and length.
          BitFlags[0] = 0x83;
          Tag3.WriteHeader = false;
          Tag3.Content = CloneBuffer(BitFlags);
        }

        if (FIndirectCRL)
        {
          Tag3 = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
          ASN1WriteBoolean(Tag3, true);
          Tag3.TagId = 0x84;
        }

        if (FOnlyContainsAttributeCerts)
        {
          Tag3 = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
          ASN1WriteBoolean(Tag3, true);
          Tag3.TagId = 0x85;
        }

        // Uses the same size-then-write double SaveToBuffer pattern as the certificate issuer
        // extension.
        n = 0;
        Tag.SaveToBuffer(ref Result, ref n);
        SetLength(ref Result, n);
        Tag.SaveToBuffer(ref Result, ref n);
        SetLength(ref Result, n);
      }
      finally
      {
        object TagObj = Tag;
        FreeAndNil(ref TagObj);
      }
      return Result;
    }


    public TElIssuingDistributionPointCRLExtension() : base()
    {
      FDistributionPoint = new TElGeneralNames();
      // Reason flags are left out of the encoding until ReasonFlagsIncluded is set to true.
      FReasonFlagsIncluded = false;
    }

    public override void Destroy()
    {
      object DistributionPointObj = FDistributionPoint;
      FreeAndNil(ref DistributionPointObj);
      FDistributionPoint = null;
      base.Destroy();
    }

    public TElGeneralNames DistributionPoint 
    { 
        get
        {
            return FDistributionPoint; 
        }
    }

    public int OnlySomeReasons 
    { 
        get
        {
            return FReasonFlags; 
        }
        set
        {
            FReasonFlags = value; 
        }
    }

    public bool OnlyContainsUserCerts 
    { 
        get
        {
            return FOnlyContainsUserCerts; 
        }
        set
        {
            FOnlyContainsUserCerts = value; 
        }
    }

    public bool OnlyContainsCACerts 
    { 
        get
        {
            return FOnlyContainsCACerts; 
        }
        set
        {
            FOnlyContainsCACerts = value; 
        }
    }

    public bool OnlyContainsAttributeCerts 
    { 
        get
        {
            return FOnlyContainsAttributeCerts; 
        }
        set
        {
            FOnlyContainsAttributeCerts = value; 
        }
    }

    public bool IndirectCRL 
    { 
        get
        {
            return FIndirectCRL; 
        }
        set
        {
            FIndirectCRL = value; 
        }
    }

    public bool ReasonFlagsIncluded 
    { 
        get
        {
            return FReasonFlagsIncluded; 
        }
        set
        {
            FReasonFlagsIncluded = value; 
        }
    }
  }
}
