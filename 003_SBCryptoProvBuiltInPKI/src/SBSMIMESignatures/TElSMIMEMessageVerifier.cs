/*
 * Verifies S/MIME CMS signatures on top of TElMessageVerifier, which does the base verification
 * and fills Attributes and HashAlgorithm. Verify calls the base twice, first to size the output
 * and then to fill it. When the content's first element is constructed, it joins the contents of
 * that element's children. It then hashes the output and compares the result with the
 * messageDigest signed attribute, recording signingTime along the way. VerifyDetached does the
 * same digest check over the caller's data. Results are 0 on success, 8196 when the output buffer
 * is too small (OutSize then holds the needed size), 8273 when signed attributes or the digest are
 * missing, 8272 on digest mismatch and 8200 when the hash yields nothing.
 */
using System;
using SBUtils;
using SBMessages;
using SBASN1Tree;
using SBHashFunction;

/// <summary>
/// This class verifies the message signed using the SMIME CMS format.
/// </summary>
namespace SBSMIMESignatures
{
    [SBTypes.PopulateAsyncMethods(true)]
    public class TElSMIMEMessageVerifier : TElMessageVerifier
    {

        /// <summary>
        /// Expects an encoded time: a tag byte, a single length byte, then text; it skips exactly
        /// two bytes. Tag 0x17 is parsed as UTCTime and 0x18 as GeneralizedTime. Null, empty or
        /// other tags give DateTime(0).
        /// </summary>
        private DateTime ProcessTime(byte[] Time)
        {
            DateTime Result;
            byte Tag;
            byte[] Value = null;

            if (Time == null || Time.Length == 0)
                Result = new DateTime(0);
            else
            {
                Tag = Time[0];
                SBUtils.__Global.SetLength(ref Value, Time.Length - 2);
                SBUtils.__Global.Move(Time, 2, Value, 0, Value == null ? 0 : Value.Length);

                if (Tag == 0x17)
                {
                    Result = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(Value), false);
                }
                else if (Tag == 0x18)
                {
                    Result = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(Value));
                }
                else
                    Result = new DateTime(0);

                SBUtils.__Global.ReleaseBuffer(ref Value);
            }

            return Result;
        }

        public override int Verify(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
        {
            int Result;
            TElASN1ConstrainedTag Sub;
            int i;
            byte[] TmpBuf = null;
            int TmpSize, OutPos = 0;
            byte[] FieldBuf = null;
            byte[] EncDigest = null;
            byte[] HashValue = null;
            TElHashFunction Hash;

            try
            {
                TmpSize = 0;
                TmpBuf = null;
                // First base call with a null buffer only learns the content size in TmpSize.
                base.Verify(InBuffer, ref TmpBuf, ref TmpSize);
                if (TmpSize > OutSize)
                {
                    OutSize = TmpSize;
                    // buffer too small
                    return 8196;
                }

                SBUtils.__Global.SetLength(ref TmpBuf, TmpSize);
                // The second call fills the sized buffer, and any non-zero base result is returned
                // unchanged.
                Result = base.Verify(InBuffer, ref TmpBuf, ref TmpSize);
                if (Result != 0)
                    return Result;

                Sub = new TElASN1ConstrainedTag();
                try
                {
                    // If the content does not parse, or its first element is not constructed, the
                    // raw content is copied out unchanged.
                    if (Sub.LoadFromBuffer(TmpBuf))
                    {
                        if ((Sub.Count > 0) && (Sub.GetField(0).IsConstrained))
                        {
                            SBUtils.__Global.SetLength(ref FieldBuf, TmpSize);
                            i = 0;
                            TmpSize = OutSize;
                            OutPos = 0;

                            // Each child of the first element is saved without its header and
                            // appended, so children of 5 and 7 content bytes give OutSize 12.
                            int LastField = ((TElASN1ConstrainedTag)Sub.GetField(0)).Count - 1;
                            for (int Ctr = 0; Ctr <= LastField; Ctr++)
                            {
                                // Gives each child the space still left in OutBuffer.
                                TmpSize = OutSize - OutPos;
                                ((TElASN1ConstrainedTag)Sub.GetField(0)).GetField(Ctr).WriteHeader = false;
                                ((TElASN1ConstrainedTag)Sub.GetField(0)).GetField(Ctr).SaveToBuffer(ref FieldBuf, ref TmpSize);
                                OutPos += TmpSize;
                                Array.Copy(FieldBuf, 0, OutBuffer, i, TmpSize);
                                i = i + TmpSize;
                            }

                            OutSize = OutPos;
                        }
                        else
                        {
                            Array.Copy(TmpBuf, 0, OutBuffer, 0, TmpSize);
                            OutSize = TmpSize;
                        }
                    }
                    else
                    {
                        Array.Copy(TmpBuf, 0, OutBuffer, 0, TmpSize);
                        OutSize = TmpSize;
                    }
                }
                finally
                {
                    object SubObject = Sub;
                    SBUtils.__Global.FreeAndNil(ref SubObject);
                    Sub = (TElASN1ConstrainedTag)SubObject;
                }

                if (Attributes.Count > 0)
                {

                    int LastAttr = Attributes.Count - 1;
                    for (int Ctr = 0; Ctr <= LastAttr; Ctr++)
                    {
                        // A messageDigest attribute supplies the expected digest. signingTime is
                        // recorded only when it carries at least one value.
                        if (SBUtils.__Global.CompareContent(Attributes[Ctr], __Global.OID_MESSAGE_DIGEST))
                            EncDigest = Attributes.get_Values(Ctr)[0] as byte[];
                        else
                        {
                            if ((SBUtils.__Global.CompareContent(Attributes[Ctr], __Global.OID_SIGNING_TIME)) && (Attributes.get_Values(Ctr).Count > 0))
                                FSigningTime = ProcessTime(Attributes.get_Values(Ctr)[0] as byte[]);
                        }
                    }
                }
                // Without signed attributes or a messageDigest value, the content cannot be
                // matched to the signature.
                if (Attributes.Count == 0 || EncDigest == null || EncDigest.Length == 0)
                    // signed attributes not found
                    Result = 8273;
                else
                {
                    Hash = new TElHashFunction(HashAlgorithm);
                    // Hashes the extracted output, so the digest is checked against the unwrapped
                    // bytes, not against the raw content.
                    Hash.Update(OutBuffer, 0, OutSize);
                    HashValue = Hash.Finish();
                    if (HashValue != null && HashValue.Length > 0)
                    {
                        // invalid signature
                        Result = 8272;
                        // The stored digest must be an OCTET STRING (tag 0x04) with a one-byte
                        // length equal to the hash length. For a 32-byte hash that is 34 bytes
                        // starting 0x04 0x20.
                        if (EncDigest.Length == HashValue.Length + 2 && EncDigest[0] == 0x04 && EncDigest[1] == HashValue.Length)
                        {
                            if (SBUtils.__Global.CompareMem(EncDigest, 2, HashValue, 0, HashValue.Length))
                                Result = 0;
                        }
                    }
                    else
                        // unsupported hash algorithm
                        Result = 8200;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseArray(ref FieldBuf);
                SBUtils.__Global.ReleaseArray(ref TmpBuf);
                SBUtils.__Global.ReleaseBuffer(ref EncDigest);
                SBUtils.__Global.ReleaseBuffer(ref HashValue);
            }

            return Result;
        }

        public override int VerifyDetached(byte[] Buffer, byte[] Signature)
        {
            int Result;
            byte[] TmpBuf = null;
            int i;
            int RealSize;
            byte[] EncDigest = null;
            byte[] HashValue = null;
            TElHashFunction Hash;

            try
            {
                RealSize = Signature == null ? 0 : Signature.Length;
                SBUtils.__Global.SetLength(ref TmpBuf, RealSize);

                // The base verifies the detached signature and fills Attributes; a failure is
                // returned at once.
                Result = base.VerifyDetached(Buffer, Signature);
                if (Result != 0)
                    return Result;


                int LastAttr = Attributes.Count - 1;
                for (i = 0; i <= LastAttr; i++)
                {
                    if (SBUtils.__Global.CompareContent(Attributes[i], __Global.OID_MESSAGE_DIGEST))
                        EncDigest = Attributes.get_Values(i)[0] as byte[];
                    else
                    {
                        if ((SBUtils.__Global.CompareContent(Attributes[i], __Global.OID_SIGNING_TIME)) && (Attributes.get_Values(i).Count > 0))
                            FSigningTime = ProcessTime(Attributes.get_Values(i)[0] as byte[]);
                    }
                }

                // With no signed attributes the base result stands and no digest check is made.
                if (Attributes.Count > 0)
                {
                    Hash = new TElHashFunction(HashAlgorithm);
                    try
                    {
                        // A null Buffer is hashed as empty data.
                        Hash.Update(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
                        HashValue = Hash.Finish();
                    }
                    finally
                    {
                        object HashObject = Hash;
                        SBUtils.__Global.FreeAndNil(ref HashObject);
                        Hash = (TElHashFunction)HashObject;
                    }
                    if (HashValue != null && HashValue.Length > 0)
                    {
                        // invalid signature
                        Result = 8272;
                        // Unlike Verify, a missing messageDigest value is caught here and reported
                        // as a mismatch (8272).
                        if (EncDigest != null && EncDigest.Length == HashValue.Length + 2 && EncDigest[0] == 0x04 && EncDigest[1] == HashValue.Length)
                        {
                            if (SBUtils.__Global.CompareMem(EncDigest, 2, HashValue, 0, HashValue.Length))
                            {
                                Result = 0;
                            }
                        }
                    }
                    else
                        // unsupported hash algorithm
                        Result = 8200;
                }
            }
            finally
            {
                SBUtils.__Global.ReleaseBuffer(ref EncDigest);
                SBUtils.__Global.ReleaseBuffer(ref HashValue);
                SBUtils.__Global.ReleaseArray(ref TmpBuf);
            }

            return Result;
        }

        /// <summary>
        /// Passes the owner to the base verifier.
        /// </summary>
        public TElSMIMEMessageVerifier(SBUtils.Component AOwner) : base(AOwner)
        {
        }

        public TElSMIMEMessageVerifier()
        {
        }
    }
}
