/*
 * Verifies PKCS#7 timestamped-data messages, and also provides a streaming encryptor and the
 * message error types. The verifier loads a message and parses each embedded timestamp into a list
 * it owns. It then walks the chain from the last timestamp down: each timestamp's message imprint
 * must match a hash of the previous timestamp's encoding. The first timestamp's imprint must match
 * a hash of the protected metadata plus the content, which comes either from inside the message or
 * from a caller's detached stream. Every Verify and VerifyDetached overload ends in
 * InternalVerify, which returns 0 on success or a nonzero code, and the parsed timestamps and
 * metadata strings stay readable afterwards. The chunked stream pulls plaintext from a source,
 * encrypts it on demand and keeps leftover ciphertext in a spool between Read calls.
 */
namespace SBMessages
{
using System;
using System.Security.Cryptography;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using SBUtils;
using SBConstants;
using SBTypes;

#region MessageTimestampVerifier
#region MessageTimestampVerifier.pas

/// <summary>
/// Holds the results of the latest verification: the parsed timestamps in FTimestamps, which this
/// object owns and frees, and the DataURI, FileName and MediaType strings, which stay empty until a
/// message loads.
/// </summary>
[PopulateAsyncMethods(true)]
public class TElMessageTimestampVerifier : TElMessageProcessor 
{
    private String FDataURI;
    private String FFileName;
    private String FMediaType;
    /// <summary>
    /// Holds TElClientTSPInfo objects; each one is freed before the list is cleared in
    /// InternalVerify and before the list itself is freed in Destroy.
    /// </summary>
    private global::SBUtils.ArrayList FTimestamps;

    /// <summary>
    /// Returns null rather than throwing for an index outside 0..Count-1, so this[5] on a
    /// three-entry list yields null.
    /// </summary>
    protected global::SBTSPClient.TElClientTSPInfo GetTimestamp(int Index)
    {
        global::SBTSPClient.TElClientTSPInfo result;
        if (Index >= 0 && Index < FTimestamps.Count)
            result = FTimestamps[Index] as global::SBTSPClient.TElClientTSPInfo;
        else
            result = null;
        return result;
    }

    protected int GetTimestampCount()
    {
        int result = FTimestamps.Count;
        return result;
    }

    /// <summary>
    /// Decodes an encoded imprint of the form SEQUENCE { AlgorithmIdentifier, OCTET STRING } and
    /// returns the hash algorithm OID and the digest bytes; InternalVerify uses it for every
    /// timestamp it checks.
    /// </summary>
    protected bool ParseMessageImprint(byte[] Imprint, ref byte[] HashAlgOID, ref byte[] Hash) 
    {
        bool result;
        global::SBASN1Tree.TElASN1ConstrainedTag FTSTInfo = null;
        global::SBASN1Tree.TElASN1ConstrainedTag Tag;
        byte[] OID = null;
        byte[] Params = null;
        int Code;
        // Every early return reports false and leaves HashAlgOID and Hash exactly as the caller
        // passed them.
        result = false;
        try
        {
            FTSTInfo = new global::SBASN1Tree.TElASN1ConstrainedTag();
            if (!FTSTInfo.LoadFromBuffer(Imprint))
                return result;

            // constructed SEQUENCE
            if (FTSTInfo.Count != 1 || !FTSTInfo.GetField(0).CheckType(0x30, true))
                return result;

            // The outer SEQUENCE must have exactly two fields, and the first must itself be a
            // constructed SEQUENCE holding the algorithm identifier.
            Tag = FTSTInfo.GetField(0) as global::SBASN1Tree.TElASN1ConstrainedTag;
            if (Tag.Count != 2 || !Tag.GetField(0).CheckType(0x30, true))
                return result;

            // OCTET STRING
            if (!Tag.GetField(1).CheckType(0x04, false))
                return result;

            // A nonzero code means the algorithm identifier could not be read; the parameters land
            // in Params but are not returned to the caller.
            Code = global::SBPKCS7.__Global.ProcessAlgorithmIdentifier(Tag.GetField(0), ref OID, ref Params, false);
            if (Code != 0)
                return result;

            HashAlgOID = OID;
            // Hash receives the OCTET STRING content; the tree that held it is freed in finally
            // once this point is passed.
            Hash = (Tag.GetField(1) as global::SBASN1Tree.TElASN1SimpleTag).Content;
            result = true;
            return result;
        }
        finally
        {
            // Runs on every exit, including each early return, so the parsed tree never outlives
            // the call.
            object Temp = FTSTInfo;
            global::SBUtils.__Global.FreeAndNil(ref Temp);
            FTSTInfo = (global::SBASN1Tree.TElASN1ConstrainedTag)Temp;
        }
    }

    /// <summary>
    /// Shared body of all verification overloads: DataStream is null for attached verification and
    /// OutStream is null for detached. DataCount 0 means the rest of DataStream from its current
    /// position. Returns 0 on success, otherwise one of the error codes set below.
    /// </summary>
    protected int InternalVerify(Stream InStream, Stream DataStream, Stream OutStream, long InCount, long DataCount)
    {
        int result;
        global::SBPKCS7.TElPKCS7Message Message = null;
        int i;
        int Read;
        long ein;
        global::SBTSPClient.TElClientTSPInfo Timestamp = null;
        global::SBHashFunction.TElHashFunction Hash = null;
        byte[] Buffer = null;
        byte[] HashResultTST = null;
        byte[] HashResult = null;
        byte[] HashAlgOID = null;
        byte[] MessageImprintHash = null;
        object Temp;

        global::SBUtils.__Global.CheckLicenseKey();
        if (global::SBUtils.__Global.GetVersion() != 0 || global::SBUtils.__Global.GetUserName() != global::SBUtils.__Global.GetCompanyName())
        {
            global::SBMessages.__Global.TickCounter();
        }
        
        Message = new global::SBPKCS7.TElPKCS7Message();
        try
        {
            // Any load failure is reported as 8198, replacing the loader's own code.
            result = Message.LoadFromStream(InStream, (int)InCount);
            if (result != 0) {
                result = 8198;
                return result;
            }
            
            // Only timestamped-data content is accepted; any other valid PKCS#7 type gives 8230.
            if (Message.ContentType != global::SBPKCS7.TSBPKCS7ContentType.cctTimestampedData) {
                result = 8230;
                return result;
            }

            // A message with no timestamps fails with 8218, the same code used below for every
            // parse and chain failure.
            if (Message.TimestampedData.TimestampCount == 0) {
                result = 8218;
                return result;
            }

            // These strings are set before any timestamp is checked, so they describe the message
            // even when verification later fails.
            FDataURI = global::SBUtils.__Global.StringOfBytes(Message.TimestampedData.DataURI); 
            FFileName = global::SBStrUtils.__Global.UTF8ToStr(Message.TimestampedData.FileName); 
            FMediaType = global::SBUtils.__Global.StringOfBytes(Message.TimestampedData.MediaType);
            
            // Timestamps from the previous call are freed only after a new message has loaded as
            // timestamped data; failures before this point leave the old list in place.
            for (i = 0; i <= FTimestamps.Count - 1; i++)
                (FTimestamps[i] as global::SBTSPClient.TElClientTSPInfo).Free();
            FTimestamps.Clear();
            for (i = 0; i <= Message.TimestampedData.TimestampCount - 1; i++)
            {
                Timestamp = new global::SBTSPClient.TElClientTSPInfo();
                
                // A nonzero result from ParseCMS frees the failing object and aborts with 8218;
                // timestamps already added stay in the list.
                Read = Timestamp.ParseCMS(Message.TimestampedData[i].EncodedTimestamp);
                if (Read == 0)
                {
                    // FTimestamps is cleared before this loop, so TimestampCount and the indexer
                    // cover only the current run.
                    FTimestamps.Add(Timestamp);
                }
                else
                {
                    Temp = Timestamp;
                    global::SBUtils.__Global.FreeAndNil(ref Temp);
                    Timestamp = (global::SBTSPClient.TElClientTSPInfo)Temp;
                    result = 8218;
                    return result;
                }
            }
            
            // Walks the chain from the last timestamp down to index 1. Timestamp i must carry an
            // imprint equal to the hash, under its own algorithm, of the encoded value of entry
            // i-1. With three timestamps, index 2 is checked against entry 1 and index 1 against
            // entry 0. A single timestamp skips this loop, and index 0 is handled after it.
            for (i = TimestampCount - 1; i >= 1; i--)
            {
                if (!ParseMessageImprint(this[i].MessageImprint, ref HashAlgOID, ref MessageImprintHash))
                {
                    result = 8218;
                    return result;
                }

                try
                {
                    // The hash object uses this object's crypto provider manager; an unsupported
                    // algorithm gives 8212.
                    Hash = new global::SBHashFunction.TElHashFunction(HashAlgOID, (global::SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (global::SBCryptoProv.TElCustomCryptoProvider)null);
                }
                catch (global::SBHashFunction.EElHashFunctionUnsupportedError) 
                {
                    result = 8212;
                    return result;
                }

                // The hash object is freed in finally even if hashing throws, so a fresh one is
                // created on each pass of the loop.
                try
                {
                    // The hashed bytes are the previous entry's encoded value, with null treated
                    // as zero length.
                    HashResultTST = Message.TimestampedData[i - 1].EncodedValue;
                    Hash.Update(HashResultTST, 0, HashResultTST == null ? 0 : HashResultTST.Length);
                    HashResult = Hash.Finish();
                }
                finally
                {
                    Temp = Hash;
                    global::SBUtils.__Global.FreeAndNil(ref Temp);
                    Hash = (global::SBHashFunction.TElHashFunction)Temp;
                }

                // A mismatch in any link stops the walk with 8218.
                if (!global::SBUtils.__Global.CompareContent(HashResult, MessageImprintHash))
                {
                    result = 8218;
                    return result;
                }
            }

            // The first timestamp's imprint covers the content and metadata, not another
            // timestamp.
            if (!ParseMessageImprint(this[0].MessageImprint, ref HashAlgOID, ref MessageImprintHash))
            {
                result = 8218;
                return result;
            }

            try
            {
                Hash = new global::SBHashFunction.TElHashFunction(HashAlgOID, (global::SBCryptoProv.TElCPParameters)null, FCryptoProviderManager, (global::SBCryptoProv.TElCustomCryptoProvider)null);
            }
            catch (global::SBHashFunction.EElHashFunctionUnsupportedError) 
            {
                result = 8212;
                return result;
            }

            try
            {
                // Metadata enters the hash ahead of the content, and only when the message both
                // carries metadata and marks it as hash-protected.
                if (Message.TimestampedData.MetaDataAvailable && Message.TimestampedData.HashProtected)
                {
                    HashResultTST = Message.TimestampedData.WriteMetadata();
                    Hash.Update(HashResultTST, 0, HashResultTST == null ? 0 : HashResultTST.Length);
                }

                // Embedded content takes precedence; DataStream is read only when the message
                // holds no content, which is the detached case.
                if (Message.TimestampedData.DataSource.Size > 0)
                {
                    ein = 0;
                    global::SBUtils.__Global.SetLength(ref Buffer, 32768);

                    // The loop stops when the read offset reaches Size, or when the source
                    // returns zero before then.
                    while (ein < Message.TimestampedData.DataSource.Size)
                    {
                        // DataSource is read at an explicit offset, ein, so this loop does not
                        // depend on any stream position.
                        Read = Message.TimestampedData.DataSource.Read(Buffer, 0, Buffer == null ? 0 : Buffer.Length, ein);
                        if (Read > 0)
                        {
                            Hash.Update(Buffer, 0, Read);
                            ein += Read;
                            // A false return from DoProgress raises the cancellation error from
                            // inside the hashing loop, and finally still frees the hash and the
                            // buffer.
                            if (!DoProgress(Message.TimestampedData.DataSource.Size, ein))
                                RaiseCancelledByUserError();
                        }
                        else
                            break;
                    }
                }
                else if (DataStream != null)
                {
                    ein = 0; 
                    // DataCount 0 means every byte from the current position on; for example,
                    // Length 1000 and Position 200 give 800 bytes to hash.
                    if (DataCount == 0)
                        DataCount = DataStream.Length - DataStream.Position;
                    global::SBUtils.__Global.SetLength(ref Buffer, 32768);
                    // The loop runs until DataCount bytes arrive, or stops when the stream ends
                    // early and Read returns 0.
                    while (ein < DataCount)
                    {
                        Read = DataStream.Read(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
                        if (Read > 0)
                        {
                            Hash.Update(Buffer, 0, Read);
                            ein += Read;
                            if (!DoProgress(Message.TimestampedData.DataSource.Size, ein))
                                RaiseCancelledByUserError();
                        }
                        else
                            break;
                    }
                }

                // Finish is reached even when neither branch above ran, so an attached message
                // with empty content and no DataStream is checked against the hash of the metadata
                // alone, or of nothing.
                HashResult = Hash.Finish();
            }
            finally
            {
                Temp = Hash;
                global::SBUtils.__Global.FreeAndNil(ref Temp);
                Hash = (global::SBHashFunction.TElHashFunction)Temp;
                global::SBUtils.__Global.ReleaseArray(ref Buffer);
            }

            // MessageImprintHash here is timestamp 0's imprint, set by the ParseMessageImprint
            // call above.
            if (!global::SBUtils.__Global.CompareContent(HashResult, MessageImprintHash))
            {
                result = 8218;
                return result;
            }

            // Content is copied out only after every check has passed, and only for attached
            // messages, since detached verification passes a null OutStream.
            if (Message.TimestampedData.DataSource.Size > 0 && OutStream != null)
            {
                ein = 0;
                global::SBUtils.__Global.SetLength(ref Buffer, 32768);
                try
                {
                    while (ein < Message.TimestampedData.DataSource.Size)
                    {
                        // Copies embedded content in chunks of up to 32768 bytes, advancing by the
                        // count each read returns.
                        Read = Message.TimestampedData.DataSource.Read(Buffer, 0, Buffer == null ? 0 : Buffer.Length, ein);
                        if (Read > 0)
                        {
                            OutStream.Write(Buffer, 0, Read);
                            ein += Read;
                        }
                    }
                }
                finally
                {
                    global::SBUtils.__Global.ReleaseArray(ref Buffer);
                }
            }

            result = 0;
            return result;
        }
        finally
        {
            // The message is freed on every exit; the timestamps parsed from it are separate
            // objects kept in FTimestamps.
            Temp = Message;
            global::SBUtils.__Global.FreeAndNil(ref Temp);
            Message = (global::SBPKCS7.TElPKCS7Message)Temp;
        }
    }

    /// <summary>
    /// Both the strings and the timestamp list start empty, so TimestampCount is 0 before any
    /// Verify call.
    /// </summary>
    public TElMessageTimestampVerifier(global::SBUtils.Component AOwner)
        : base(AOwner)
    {
       FDataURI = global::SBStrUtils.__Global.EmptyString;
       FFileName = global::SBStrUtils.__Global.EmptyString;
       FMediaType = global::SBStrUtils.__Global.EmptyString;
       FTimestamps = new global::SBUtils.ArrayList();
       FDisposed = false;
    }

    /// <summary>
    /// Creates the verifier with no owner component.
    /// </summary>
    public TElMessageTimestampVerifier()
        : this((global::SBUtils.Component)null)
    {
    }

    /// <summary>
    /// Each parsed timestamp is freed before the list that holds it, and the base class is
    /// destroyed last.
    /// </summary>
    public override void Destroy()
    {
        for (int i = 0; i <= FTimestamps.Count - 1; i++)
            (FTimestamps[i] as global::SBTSPClient.TElClientTSPInfo).Free();
        object Temp = FTimestamps;
        global::SBUtils.__Global.FreeAndNil(ref Temp);
        FTimestamps = (global::SBUtils.ArrayList)Temp;
        base.Destroy();
    }

    /// <summary>
    /// OutSize is in-out: on entry it is the capacity of OutBuffer, on exit the content length. A
    /// capacity smaller than the input is rejected up front; for example, a 500-byte input with
    /// OutSize 100 returns 8196 and sets OutSize to 500.
    /// </summary>
    public virtual int Verify(byte[] InBuffer, ref byte[] OutBuffer, ref int OutSize)
    {
        MemoryStream InStream = null; MemoryStream OutStream = null;
        int result;
        if (OutSize < (InBuffer == null ? 0 : InBuffer.Length))
        {
            OutSize = InBuffer == null ? 0 : InBuffer.Length;
            result = 8196;
            return result;
        }

        InStream = new MemoryStream();
        OutStream = new MemoryStream();
        try
        {
            InStream.Write(InBuffer, 0, InBuffer == null ? 0 : InBuffer.Length);
            InStream.Position = 0;
            result = Verify(InStream, OutStream, 0);
            if (result == 0)
            {
                // If the content still exceeds OutSize, 8196 is returned, OutSize is set to the
                // needed length and OutBuffer is left untouched.
                if (OutStream.Length > OutSize)
                {
                    OutSize = (int)OutStream.Length;
                    result = 8196;
                }
                else
                {
                    OutSize = (int)OutStream.Length;
                    OutStream.Position = 0;
                    // OutBuffer must already hold at least OutSize bytes; it is filled from offset
                    // 0.
                    OutStream.Read(OutBuffer, 0, OutSize);
                }
            }
        }
        finally
        {
            object Temp = InStream;
            global::SBUtils.__Global.FreeAndNil(ref Temp);
            InStream = (MemoryStream)Temp;
            Temp = OutStream;
            global::SBUtils.__Global.FreeAndNil(ref Temp);
            OutStream = (MemoryStream)Temp;
        }
        return result;
    }

    /// <summary>
    /// Copies the input slice, verifies into a temporary buffer of OutSize bytes, and moves the
    /// result to OutBuffer at OutStartIndex only on success; on 8196, OutSize still reports the
    /// required size.
    /// </summary>
    public int Verify(byte[] InBuffer, int InStartIndex, int InSize, byte[] OutBuffer, int OutStartIndex, ref int OutSize)
    {
        byte[] InTemp = null; byte[] OutTemp = null;
        byte[] tmpInTemp = null;
        int result;
        tmpInTemp = global::SBUtils.__Global.CloneBuffer(InBuffer, InStartIndex, InSize);
        InTemp = tmpInTemp;
        try
        {
            global::SBUtils.__Global.SetLength(ref OutTemp, OutSize);
            result = Verify(InTemp, ref OutTemp, ref OutSize);
            if (result == 0)
                global::SBUtils.__Global.Move(OutTemp, 0, OutBuffer, OutStartIndex, OutSize);
        }
        finally
        {
            global::SBUtils.__Global.ReleaseArrays(ref InTemp, ref OutTemp);
        }
        return result;
    }

    /// <summary>
    /// Attached verification: there is no detached data stream, DataCount is 0, and the embedded
    /// content goes to OutStream.
    /// </summary>
    public int Verify(Stream InStream, Stream OutStream, long InCount = 0)
    {
        int result = this.InternalVerify(InStream, null, OutStream, InCount, 0);
        return result;
    }

    /// <summary>
    /// Data is wrapped in a stream and handed to the detached path as the data source, so nothing
    /// is written back; despite its name, the local OutStream carries the input data.
    /// </summary>
    public virtual int VerifyDetached(byte[] Buffer, byte[] Data)
    {
        MemoryStream InStream = null; MemoryStream OutStream = null;
        try
        {
            InStream = new MemoryStream();
            OutStream = new MemoryStream();

            InStream.Write(Buffer, 0, Buffer == null ? 0 : Buffer.Length);
            InStream.Position = 0;
            OutStream.Write(Data, 0, Data == null ? 0 : Data.Length);
            OutStream.Position = 0;

            return VerifyDetached(InStream, OutStream, 0, 0);
        }
        finally
        {
            object Temp = InStream;
            global::SBUtils.__Global.FreeAndNil(ref Temp);
            InStream = (MemoryStream)Temp;
            Temp = OutStream;
            global::SBUtils.__Global.FreeAndNil(ref Temp);
            OutStream = (MemoryStream)Temp;
        }
    }

    /// <summary>
    /// Copies both slices and defers to the two-array overload; both copies are released on exit.
    /// </summary>
    public int VerifyDetached(byte[] Buffer, int Index, int Size, byte[] DataBuffer, int DataIndex, int DataSize)
    {
        byte[] InTemp = null; byte[] DataTemp = null;
        byte[] tmpInTemp = null;
        tmpInTemp = global::SBUtils.__Global.CloneBuffer(Buffer, Index, Size);
        InTemp = tmpInTemp;
        try
        {
            DataTemp = global::SBUtils.__Global.CloneBuffer(DataBuffer, DataIndex, DataSize);
            return VerifyDetached(InTemp, DataTemp);
        }
        finally
        {
            global::SBUtils.__Global.ReleaseArrays(ref InTemp, ref DataTemp);
        }
    }

    /// <summary>
    /// Detached verification produces no content output, so no output stream is passed.
    /// </summary>
    public int VerifyDetached(Stream InStream, Stream DataStream, long InCount = 0, long DataCount = 0)
    {
        int result = this.InternalVerify(InStream, DataStream, null, InCount, DataCount);
        return result;
    }

    /// <summary>
    /// A message counts as detached when it loads, is timestamped data and carries no embedded
    /// content (DataSource.Size 0). DataURI and FileName are written only when true is returned and
    /// otherwise keep the caller's values; load errors yield false rather than a code.
    /// </summary>
    public static bool IsTimestampDetached(byte[] Timestamp, ref String DataURI, ref String FileName)
    {
        global::SBPKCS7.TElPKCS7Message Message = null;
        int Code;
        bool result = false;
        try
        {
            Message = new global::SBPKCS7.TElPKCS7Message();
            Code = Message.LoadFromBuffer(Timestamp);
            if (Code == 0 && Message.ContentType == global::SBPKCS7.TSBPKCS7ContentType.cctTimestampedData && Message.TimestampedData.DataSource.Size == 0)
            {
                result = true;
                DataURI = global::SBUtils.__Global.StringOfBytes(Message.TimestampedData.DataURI);
                FileName = global::SBStrUtils.__Global.UTF8ToStr(Message.TimestampedData.FileName);
            }
        }
        finally
        {
            object Temp = Message;
            global::SBUtils.__Global.FreeAndNil(ref Temp);
            Message = (global::SBPKCS7.TElPKCS7Message)Temp;
        }
        return result;
    }

    /// <summary>
    /// Copies the slice StartIndex..StartIndex+Size-1 and applies the same test; the copy is
    /// released on exit.
    /// </summary>
    public static bool IsTimestampDetached(byte[] Timestamp, int StartIndex, int Size, ref String DataURI, ref String FileName)
    {
        byte[] Buffer = null;
        bool result;
        Buffer = global::SBUtils.__Global.CloneBuffer(Timestamp, StartIndex, Size);
        try
        {
            result = IsTimestampDetached(Buffer, ref DataURI, ref FileName);
            return result;
        }
        finally
        {
            global::SBUtils.__Global.ReleaseArray(ref Buffer);
        }
    }

    /// <summary>
    /// Same test as the array overload, with Count passed to the loader as is; Count defaults to 0.
    /// </summary>
    public static bool IsTimestampDetached(Stream Timestamp, ref String DataURI, ref String FileName, long Count = 0)
    {
        global::SBPKCS7.TElPKCS7Message Message = null;
        int Code;
        bool result = false;
        try
        {
            Message = new global::SBPKCS7.TElPKCS7Message();
            Code = Message.LoadFromStream(Timestamp, (int)Count);
            if (Code == 0 && Message.ContentType == global::SBPKCS7.TSBPKCS7ContentType.cctTimestampedData && Message.TimestampedData.DataSource.Size == 0)
            {
                result = true;
                DataURI = global::SBUtils.__Global.StringOfBytes(Message.TimestampedData.DataURI);
                FileName = global::SBStrUtils.__Global.UTF8ToStr(Message.TimestampedData.FileName);
            }
        }
        finally
        {
            object Temp = Message;
            global::SBUtils.__Global.FreeAndNil(ref Temp);
            Message = (global::SBPKCS7.TElPKCS7Message)Temp;
        }
        return result;
    }

    /// <summary>
    /// Exposes the timestamps from the latest verification in message order; index 0 is the one
    /// whose imprint covers the data.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Timestamps")]
    public global::SBTSPClient.TElClientTSPInfo this[int Index] 
    { 
        get 
        {
            TElMessageTimestampVerifier __self = this;
            global::SBTSPClient.TElClientTSPInfo result = __self.GetTimestamp(Index);
            return result;
        } 
    }

    /// <summary>
    /// Counts the timestamps kept from the latest parse, which is fewer than the message holds when
    /// ParseCMS stopped the run early.
    /// </summary>
    public int TimestampCount
    {
        get
                {
            TElMessageTimestampVerifier __self = this;
            int result = __self.GetTimestampCount();
            return result;
        }
    }

    /// <summary>
    /// Taken from the last loaded message: DataURI and MediaType are converted byte for byte, while
    /// FileName is decoded from UTF-8.
    /// </summary>
    public String DataURI { get { return FDataURI; } }

    public String FileName { get { return FFileName; } }

    public String MediaType { get { return FMediaType; } }
}
#endregion
#endregion
#region MessageError
#region MessageError.pas

//
//  Unit: MessageError
//  Implements:  
//    - EElMessageError
//      Represents Message error exception.
//

internal class EElMessageError : global::SBUtils.ESecureBlackboxError
{
    /// <summary>
    /// Message-only form; the other two pass Code, the insert-code flag and Fake to the base
    /// unchanged.
    /// </summary>
    public EElMessageError(String Message)
        : base(Message)
    {
    }

    public EElMessageError(String Message, int Code, int Fake = 0)
        : base(Message, Code, Fake)
    {
    }

    public EElMessageError(String Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0)
        : base(Message, Code, InsertCodeToErrorMessage, Fake)
    {
    }
}
#endregion
#endregion
#region MessageUserError
#region MessageUserError.pas

//
//  Unit: MessageUserError
//  Implements:  
//    - EElMessageUserCancelledError
//      Represents a Message exception initiated by the user.
//

internal class EElMessageUserCancelledError : EElMessageError
{
    /// <summary>
    /// These constructors mirror EElMessageError and pass their arguments straight through.
    /// </summary>
    public EElMessageUserCancelledError(String Message)
        : base(Message)
    {
    }

    public EElMessageUserCancelledError(String Message, int Code, int Fake = 0)
        : base(Message, Code, Fake)
    {
    }

    public EElMessageUserCancelledError(String Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0)
        : base(Message, Code, InsertCodeToErrorMessage, Fake)
    {
    }
}
#endregion
#endregion
#region MessageUtils
#region MessageUtils.pas

/// <summary>
/// Works as a read-only stream: each Read pulls plaintext from the source, encrypts it and returns
/// ciphertext, while Write, SetLength and the Position setter do nothing. Length is the predicted
/// ciphertext size computed at construction.
/// </summary>
internal class TElChunkedEncryptingStream : System.IO.Stream , IDisposable
{
    private Stream FSourceStream;
    private global::SBSymmetricCrypto.TElSymmetricCrypto FCrypto;
    private global::SBSymmetricCrypto.TElSymmetricKeyMaterial FKeyMaterial;
    /// <summary>
    /// Plaintext bytes taken from the source so far; reported as progress against FTotalIn.
    /// </summary>
    private long FRead;
    /// <summary>
    /// Ciphertext bytes handed to callers so far; reported as Position.
    /// </summary>
    private long FWritten;
    /// <summary>
    /// Ciphertext already produced but not yet returned; it is served first on the next Read.
    /// </summary>
    private byte[] FSpool;
    private long FTotalIn;
    /// <summary>
    /// Predicted ciphertext length, returned by Length and by a Seek from the end.
    /// </summary>
    private long FTotalOut;
    /// <summary>
    /// Set once the final block has been produced, so finalization happens only once.
    /// </summary>
    private bool FFinalized;
    protected internal global::SBUtils.TSBProgressEvent FOnProgress;

    /// <summary>
    /// Takes up to Size bytes from the front of the spool and shifts the rest down; for example, a
    /// 10-byte spool with Size 4 copies 4 bytes and keeps the remaining 6.
    /// </summary>
    private int ReadFromSpool(byte[] Buffer, int StartIndex, int Size)
    {
        int toMove = (int)global::SBUtils.__Global.Min((long)Size, (long)global::SBUtils.__Global.GetLength(FSpool));
        global::SBUtils.__Global.Move(FSpool, 0, Buffer, StartIndex, toMove);
        global::SBUtils.__Global.Move(FSpool, toMove, FSpool, 0, global::SBUtils.__Global.GetLength(FSpool) - toMove);
        global::SBUtils.__Global.SetLength(ref FSpool, global::SBUtils.__Global.GetLength(FSpool) - toMove);
        return toMove;
    }

    /// <summary>
    /// Appends to the end of the spool, which keeps ciphertext in order because ReadFromSpool
    /// drains from the front.
    /// </summary>
    private void WriteToSpool(byte[] Buffer, int StartIndex, int Size)
    {
        int len = global::SBUtils.__Global.GetLength(FSpool);
        global::SBUtils.__Global.SetLength(ref FSpool, len + Size);
        global::SBUtils.__Global.Move(Buffer, StartIndex, FSpool, len, Size);
    }

    /// <summary>
    /// Algorithm 28673 gets the factory's default mode and every other algorithm gets CBC; a null
    /// instance from the factory throws EElMessageError as unsupported.
    /// </summary>
    public TElChunkedEncryptingStream(Stream SourceStream, int Algorithm, byte[] Key, byte[] IV, int Count = 0, global::SBCryptoProv.TElCustomCryptoProviderManager Manager= null)
    {
        global::SBSymmetricCrypto.TElSymmetricCryptoFactory Factory = null;
        try
        {
            Factory = new global::SBSymmetricCrypto.TElSymmetricCryptoFactory();
            Factory.CryptoProviderManager = Manager;
            if (Algorithm != 28673)
                FCrypto = Factory.CreateInstance(Algorithm, global::SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCBC);
            else
                FCrypto = Factory.CreateInstance(Algorithm, global::SBSymmetricCrypto.TSBSymmetricCryptoMode.cmDefault);
        }
        finally
        {
            object Temp = Factory;
            global::SBUtils.__Global.FreeAndNil(ref Temp);
            Factory = (global::SBSymmetricCrypto.TElSymmetricCryptoFactory)Temp;
        }

        if (FCrypto != null)
        {
            FKeyMaterial = new global::SBSymmetricCrypto.TElSymmetricKeyMaterial(Manager, (global::SBCryptoProv.TElCustomCryptoProvider)null);
            FKeyMaterial.Key = Key;
            FKeyMaterial.IV = IV;
            FCrypto.KeyMaterial = FKeyMaterial;
            // PKCS#5 padding always adds bytes at finalization, which the FTotalOut formula below
            // accounts for.
            FCrypto.Padding = global::SBSymmetricCrypto.TSBSymmetricCipherPadding.cpPKCS5;
        }
        else
        {
            throw new EElMessageError(String.Format("Unsupported algorithm: {0}", Algorithm));
        }

        // Encryption is initialised here, before the first Read calls EncryptUpdate.
        FCrypto.InitializeEncryption();

        FSourceStream = SourceStream;
        FRead = 0;
        FWritten = 0;
        global::SBUtils.__Global.SetLength(ref FSpool, 0);
        // Count 0 means the rest of the source; otherwise Count is capped by what remains, so
        // Count 5000 with 3000 bytes left gives FTotalIn 3000.
        if (Count == 0)
            FTotalIn = SourceStream.Length - SourceStream.Position;
        else
            FTotalIn = global::SBUtils.__Global.Min((long)Count, SourceStream.Length - SourceStream.Position);
        // Rounds up to the next whole block, adding a full block when the input is already
        // aligned. With 16-byte blocks, 100 bytes give (6+1)*16 = 112 and 32 bytes give (2+1)*16 =
        // 48. Block sizes 0 and 1 are treated as producing output equal in length to the input.
        if (FCrypto.BlockSize != 1 && FCrypto.BlockSize != 0)
            FTotalOut = (FTotalIn / FCrypto.BlockSize + 1) * FCrypto.BlockSize;
        else
            FTotalOut = FTotalIn;
        FFinalized = false;
    }

    /// <summary>
    /// Accepts only algorithm 28707 and uses GOST 28147 in CFB8 mode with the given parameter set
    /// and key meshing; no padding is set, and FTotalOut equals FTotalIn.
    /// </summary>
    public TElChunkedEncryptingStream(Stream SourceStream, int Algorithm, byte[] Key, byte[] IV, byte[] ParamSet, int Count = 0, global::SBCryptoProv.TElCustomCryptoProviderManager Manager = null)
    {
        if (Algorithm != 28707)
        {
            throw new EElMessageError(String.Format("Unsupported algorithm: {0}", Algorithm));
        }

        FCrypto = new global::SBSymmetricCrypto.TElGOST28147SymmetricCrypto(global::SBSymmetricCrypto.TSBSymmetricCryptoMode.cmCFB8, (global::SBCryptoProv.TElCustomCryptoProvider)null);
        if (FCrypto != null)
        {
            (FCrypto as global::SBSymmetricCrypto.TElGOST28147SymmetricCrypto).ParamSet = ParamSet;
            (FCrypto as global::SBSymmetricCrypto.TElGOST28147SymmetricCrypto).UseKeyMeshing = true;
            FKeyMaterial = new global::SBSymmetricCrypto.TElSymmetricKeyMaterial(Manager, (global::SBCryptoProv.TElCustomCryptoProvider)null);
            FKeyMaterial.Key = Key;
            FKeyMaterial.IV = IV;
            FCrypto.KeyMaterial = FKeyMaterial;
        }
        else
        {
            throw new EElMessageError(String.Format("Unsupported algorithm: {0}", Algorithm));
        }

        FCrypto.InitializeEncryption();

        FSourceStream = SourceStream;
        FRead = 0;
        FWritten = 0;
        global::SBUtils.__Global.SetLength(ref FSpool, 0);
        if (Count == 0)
            FTotalIn = SourceStream.Length - SourceStream.Position;
        else
            FTotalIn = global::SBUtils.__Global.Min((long)Count, SourceStream.Length - SourceStream.Position);
        FTotalOut = FTotalIn;
        FFinalized = false;
    }

    /// <summary>
    /// Frees the cipher and key material and releases the spool; the source stream is left to its
    /// owner.
    /// </summary>
    public virtual void Destroy()
    {
        object Temp;
        if (FCrypto != null)
        {
            Temp = FCrypto;
            global::SBUtils.__Global.FreeAndNil(ref Temp);
            FCrypto = (global::SBSymmetricCrypto.TElSymmetricCrypto)Temp;
        }
        if (FKeyMaterial != null)
        {
            Temp = FKeyMaterial;
            global::SBUtils.__Global.FreeAndNil(ref Temp);
            FKeyMaterial = (global::SBSymmetricCrypto.TElSymmetricKeyMaterial)Temp;
        }
        global::SBUtils.__Global.ReleaseArray(ref FSpool);
    }

    /// <summary>
    /// Hides Stream.Dispose so that Destroy runs before the base disposal; a call made through a
    /// Stream reference reaches only the base method.
    /// </summary>
    public new void Dispose()
    {
        Destroy();
        base.Dispose();
    }

    public override bool CanRead
    {
        get
        {
            bool result = true;
            return result;
        }
    }

    public override bool CanSeek
    {
        get
        {
            bool result = true;
            return result;
        }
    }

    public override bool CanWrite
    {
        get
        {
            bool result = true;
            return result;
        }
    }

    public override long Length
    {
        get
        {
            long result = FTotalOut;
            return result;
        }
    }

    public override long Position
    {
        get
        {
            long result = FWritten;
            return result;
        }
        set
        {
        }
    }

    public override void Flush()
    {
    }

    /// <summary>
    /// Moves nothing and only reports: End with offset 0 gives FTotalOut, Current with offset 0
    /// gives FWritten, and any other request gives 0.
    /// </summary>
    public override long Seek(long Offset, System.IO.SeekOrigin Origin)
    {
        long result;
        if (Origin == System.IO.SeekOrigin.End && Offset == 0)
            result = FTotalOut;
        else
            if (Origin == System.IO.SeekOrigin.Current && Offset == 0)
            result = FWritten;
        else
            result = 0;
        return result;
    }

    public override void SetLength(long Value)
    {
        
    }

    /// <summary>
    /// Serves spooled ciphertext first, then loops: each pass reads up to 32768 plaintext bytes,
    /// encrypts them, copies what fits into Buffer and spools the rest. A zero-byte source read
    /// triggers finalization once. The loop ends when Count bytes have been delivered, or when the
    /// stream is finalized and the spool is empty.
    /// </summary>
    public override int Read(byte[] Buffer, int Offset, int Count)
    {
        int result;
        TElChunkedEncryptingStream __self__ = this;
        byte[] TempBuffer = null;
        int OutSize;
        byte[] OutBuffer = null;

        global::SBUtils.__Global.SetLength(ref TempBuffer, 32768);

        try
        {
            result = 0;

            int toRead = Count;
            int tail = Offset;
            int bytesRead = __self__.ReadFromSpool(Buffer, tail, toRead);
            tail += bytesRead;
            toRead -= bytesRead;
            FWritten += bytesRead;
            result += bytesRead;

            while (toRead > 0)
            {
                bytesRead = FSourceStream.Read(TempBuffer, 0, global::SBUtils.__Global.GetLength(TempBuffer));
                FRead += bytesRead;

                bool Cancel = false;

                // Progress is reported after every source read, including the zero-byte read at
                // the end; a cancel request throws EElMessageError.
                if (FOnProgress != null)
                    FOnProgress(this, FTotalIn, FRead, ref Cancel);
                
                if (Cancel)
                    throw new EElMessageError("Cancelled by user");

                if (bytesRead > 0)
                {
                    OutSize = 0;
                    // The first call is made with OutSize 0; if OutSize is still 0 afterwards, one
                    // block is reserved. The buffer is then sized to OutSize before the second
                    // call writes the ciphertext.
                    FCrypto.EncryptUpdate(TempBuffer, 0, bytesRead, ref OutBuffer, 0, ref OutSize);
                    if (OutSize == 0)
                        OutSize = FCrypto.BlockSize;
                    global::SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
                    FCrypto.EncryptUpdate(TempBuffer, 0, bytesRead, ref OutBuffer, 0, ref OutSize);
                }
                else if (!FFinalized)
                {
                    // One block is reserved for the final output produced by FinalizeEncryption.
                    OutSize = FCrypto.BlockSize;
                    global::SBUtils.__Global.SetLength(ref OutBuffer, OutSize);
                    FCrypto.FinalizeEncryption(ref OutBuffer, 0, ref OutSize);
                    FFinalized = true;
                }
                else
                    OutSize = 0;

                // Only what fits in the caller's remaining space is copied; for example, 32784
                // bytes of output with 1000 bytes wanted copies 1000 and spools 31784.
                bytesRead = (int)global::SBUtils.__Global.Min((long)OutSize, (long)toRead);
                global::SBUtils.__Global.Move(OutBuffer, 0, Buffer, tail, bytesRead);
                tail += bytesRead;
                FWritten += bytesRead;
                result += bytesRead;
                toRead -= bytesRead;
                if (OutSize > bytesRead)
                    __self__.WriteToSpool(OutBuffer, bytesRead, OutSize - bytesRead);

                // Stops once all ciphertext, including the final block, has been handed out; any
                // later Read then returns 0.
                if (FFinalized && global::SBUtils.__Global.GetLength(FSpool) == 0)
                    break;
            }
        }
        finally
        {
            // Both work buffers are released on every exit, including a cancellation throw.
            global::SBUtils.__Global.ReleaseArrays(ref TempBuffer, ref OutBuffer);
        }
        return result;
    }

    public override void Write(byte[] Buffer, int Offset, int Count)
    {
        
    }


    /// <summary>
    /// Handlers are combined into FOnProgress, which Read invokes with totals counted in plaintext
    /// bytes.
    /// </summary>
    public event global::SBUtils.TSBProgressEvent OnProgress
    {
        add
        {
            FOnProgress = (Delegate.Combine(FOnProgress, value) as global::SBUtils.TSBProgressEvent);
        }
        remove
        {
            FOnProgress = (Delegate.Remove(FOnProgress, value) as global::SBUtils.TSBProgressEvent);
        }
    }
}
#endregion
#endregion
}
