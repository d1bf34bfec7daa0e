/*
 * Abstract contracts for keys and for collections of keys that a crypto provider manages. Both
 * classes keep the owning provider in FCryptoProvider, and their properties forward to protected
 * abstract accessors, so concrete providers supply all storage and key material. The concrete
 * logic is InternalExportPublic, which serialises an algorithm id, key bytes and IV into a
 * length-prefixed blob ending in a SHA-256 checksum, plus a key metaclass whose factory throws
 * until overridden.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBUtils;
using SBStrUtils;

namespace SBCryptoProv
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public abstract class TElCustomCryptoKeyStorage : TSBDisposableBase
    {
    protected TElCustomCryptoProvider FCryptoProvider;
    protected abstract bool GetIsPersistent();
    protected abstract TElCustomCryptoKey GetKey(int Index);
    protected abstract int GetCount();
    public abstract int AddKey(TElCustomCryptoKey Key,TElCPParameters Params = null);
    public abstract void RemoveKey(int Index,TElCPParameters Params = null);
    public abstract void RemoveKey(TElCustomCryptoKey Key,TElCPParameters Params = null);
    public abstract void Clear();
    public abstract TElCustomCryptoKeyStorage Clone(TElCPParameters Params = null);
    public abstract void Lock();
    public abstract void Unlock();
    public abstract System.Byte[] GetStorageProp(byte[] PropID,byte[] Default = null);
    public abstract void SetStorageProp(byte[] PropID,byte[] Value);

    /// <summary>
    /// Read-only indexer published under the name Keys for languages with named indexers; the valid
    /// Index range depends on the subclass's GetKey.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("Keys")]
    public TElCustomCryptoKey this[int Index]
{
get
{
return GetKey(Index);
}
}
    public int Count
{
get
{
return GetCount();
}
}
    public bool IsPersistent
{
get
{
return GetIsPersistent();
}
}
    public TElCustomCryptoProvider CryptoProvider
{
get
{
return FCryptoProvider;
}
}
    
    } /*class TElCustomCryptoKeyStorage*/
    
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public abstract class TElCustomCryptoKey : TSBDisposableBase
    {
    protected TElCustomCryptoProvider FCryptoProvider;
    protected abstract bool GetIsPublic();
    protected abstract bool GetIsSecret();
    protected abstract bool GetIsExportable();
    protected abstract bool GetIsPersistent();
    protected abstract bool GetIsValid();
    protected abstract int GetBits();
    protected abstract int GetAlgorithm();
    protected abstract TElCustomCryptoKeyStorage GetKeyStorage();
    protected abstract int GetMode();
    protected abstract void SetMode(int Value);
    protected abstract System.Byte[] GetIV();
    protected abstract void SetIV(byte[] Value);
    protected abstract System.Byte[] GetValue();
    protected abstract void SetValue(byte[] Value);
    public abstract void Reset();
    public abstract void Generate(int Bits,TElCPParameters Params = null,TSBProgressFunc ProgressFunc = null,object ProgressData = null);
    public abstract void ImportPublic(byte[] Buffer,int StartIndex,int Size,TElCPParameters Params = null);
    public abstract void ImportSecret(byte[] Buffer,int StartIndex,int Size,TElCPParameters Params = null);
    /// <summary>
    /// Size is passed by reference so that implementations can report the needed or written length
    /// back to the caller, as InternalExportPublic does.
    /// </summary>
    public abstract void ExportPublic(ref byte[] Buffer,int StartIndex,ref int Size,TElCPParameters Params = null);
    public abstract void ExportSecret(ref byte[] Buffer,int StartIndex,ref int Size,TElCPParameters Params = null);
    public abstract TElCustomCryptoKey Clone(TElCPParameters Params = null);
    public abstract TElCustomCryptoKey ClonePublic(TElCPParameters Params = null);
    public abstract void ClearPublic();
    public abstract void ClearSecret();
    public abstract System.Byte[] GetKeyProp(byte[] PropID,byte[] Default = null);
    public abstract void SetKeyProp(byte[] PropID,byte[] Value);
    public abstract void ChangeAlgorithm(int Algorithm);
    public abstract void PrepareForEncryption(bool MultiUse = false);
    public abstract void PrepareForSigning(bool MultiUse = false);
    public abstract void CancelPreparation();
    public abstract bool AsyncOperationFinished();
    public abstract void Persistentiate();
    /// <summary>
    /// Layout written at StartIndex: two bytes of algorithm (big-endian, low 16 bits only), two
    /// bytes of key length, the key, two bytes of IV length, the IV, and then 32 bytes of SHA-256
    /// over everything before it. The fixed 38 is 2+2+2+32. For a 16-byte key and a 16-byte IV,
    /// Size becomes 70 and the hash covers the first 38 bytes.
    /// </summary>
    protected void InternalExportPublic(int Algorithm,byte[] Key,byte[] IV,ref byte[] Buffer,int StartIndex,ref int Size)
{
int l;
int i;
// If the caller passes Size 0, it gets the required length back and nothing is written; any other
// Size that is too small throws.
if ((Size < (38 + (Key == null ? 0 : Key.Length) + (IV == null ? 0 : IV.Length))))
{
if (Size == 0)
{
Size = 38 + (Key == null ? 0 : Key.Length) + (IV == null ? 0 : IV.Length);
return;
} else
{
throw new EElCryptoProviderError("Buffer too small");
}
}
// A Size larger than needed is reduced to the exact length written, which tells the caller how
// many bytes were used.
Size = 38 + (Key == null ? 0 : Key.Length) + (IV == null ? 0 : IV.Length);
l = (int)(Key == null ? 0 : Key.Length);
i = (int)(IV == null ? 0 : IV.Length);
Buffer[StartIndex + 0] = (byte)((Algorithm >> 8) & 255);
Buffer[StartIndex + 1] = (byte)(Algorithm & 255);
Buffer[StartIndex + 2] = (byte)((l >> 8) & 255);
Buffer[StartIndex + 3] = (byte)(l & 255);
// A null Key or IV is recorded with a length prefix of 0.
SBUtils.__Global.Move(Key, 0, Buffer, StartIndex + 4, l);
Buffer[StartIndex + 4 + l] = (byte)((i >> 8) & 255);
Buffer[StartIndex + 5 + l] = (byte)(i & 255);
SBUtils.__Global.Move(IV, 0, Buffer, StartIndex + 6 + l, i);
// Size - 32 is the byte count of the header, key and IV fields, so the digest does not cover its
// own slot.
byte[] hash = SBUtils.__Global.DigestToByteArray256(SBSHA2.__Global.HashSHA256(Buffer, StartIndex, (uint)(Size - 32)));
SBUtils.__Global.Move(hash, 0, Buffer, StartIndex + 6 + l + i, 32);
hash = null;

}
/// <summary>
/// The constructor only stores the provider; key material arrives later through Generate, the
/// Import methods or the Value setter.
/// </summary>
public TElCustomCryptoKey(TElCustomCryptoProvider CryptoProvider) : base()
{
FCryptoProvider = CryptoProvider;

}
/// <summary>
/// The base version always throws, so a subclass must override it to support key comparison.
/// </summary>
public virtual bool Equals(TElCustomCryptoKey Key, bool PublicOnly, TElCPParameters Params = null)
{
throw new EElCryptoProviderError("Unsupported operation");

}
public virtual MetaClass GetMetaClass()
{
return MetaClass.Instance;
}[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
public class MetaClass
{
internal static readonly MetaClass fInstance = new MetaClass();
public static MetaClass Instance {  get { return fInstance; } }
public virtual Type ActualType {  get { return typeof(TElCustomCryptoKey); } }
public virtual object @new (TElCustomCryptoProvider CryptoProvider)
{
throw new Exception("abstract method");
}
public MetaClass ()
{
}
static MetaClass ()
{

}}public bool IsPublic
{
get { return GetIsPublic(); }
}
public bool IsSecret
{
get { return GetIsSecret(); }
}
public bool IsExportable
{
get { return GetIsExportable(); }
}
public bool IsPersistent
{
get { return GetIsPersistent(); }
}
public bool IsValid
{
get { return GetIsValid(); }
}
public int Bits
{
get { return GetBits(); }
}
public int Algorithm
{
get { return GetAlgorithm(); }
}
public byte[] Value
{
get { return GetValue(); }
set { SetValue(value); }
}
public byte[] IV
{
get { return GetIV(); }
set { SetIV(value); }
}
public int Mode
{
get { return GetMode(); }
set { SetMode(value); }
}
public TElCustomCryptoProvider CryptoProvider
{
get { return FCryptoProvider; }
}
public TElCustomCryptoKeyStorage KeyStorage
{
get { return GetKeyStorage(); }
}


    } /*class TElCustomCryptoKey*/
} // namespace SBCryptoProv
