/*
 * Keeps a list of crypto providers, one of them the default, and answers which provider can handle
 * a given algorithm or operation. Reads and changes of the list and the default are guarded by
 * FLock, taken for reading or writing and released in a finally block. GetSuitableProvider asks
 * the default first; the other lookups scan in registration order and skip providers whose Enabled
 * is false. The first registered provider becomes the default.
 */
using System;
using System.Runtime.InteropServices;
using SBUtils;
using SBConstants;
using SBUtils;
using SBStrUtils;
using SBSharedResource;

namespace SBCryptoProv
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class TElCustomCryptoProviderManager : TSBComponentBase
    {
    /// <summary>
    /// Registration order matters because lookups return the first enabled match, so earlier
    /// providers win.
    /// </summary>
    protected ArrayList FProviders;
    protected TElSharedResource FLock;
    /// <summary>
    /// Null until the first RegisterCryptoProvider; GetSuitableProvider and
    /// SetDefaultCryptoProviderType call through it directly, so a provider must be registered
    /// before they are used.
    /// </summary>
    protected TElCustomCryptoProvider FDefaultProvider;
    protected TElCustomCryptoProvider GetDefaultCryptoProvider()
{
FLock.WaitToRead();
try {
return FDefaultProvider;

}
finally {
FLock.Done();

}

}
protected TElCustomCryptoProvider GetCryptoProvider(int Index)
{
FLock.WaitToRead();
try {
return (FProviders[Index] as TElCustomCryptoProvider);

}
finally {
FLock.Done();

}

}
protected int GetCount()
{
FLock.WaitToRead();
try {
return FProviders.Count;

}
finally {
FLock.Done();

}

}
/// <summary>
/// The fields are created before Init runs, so an override of Init can register providers through
/// the normal methods.
/// </summary>
public TElCustomCryptoProviderManager() : base()
{
FProviders = new ArrayList();
FLock = new TElSharedResource();
FDefaultProvider = null;
Init();

}
/// <summary>
/// Deinit runs first, while the lock and list still exist; FreeAndNil then releases each field and
/// sets it to null.
/// </summary>
public override void Destroy()
{
Deinit();
object Obj = FLock;
SBUtils.__Global.FreeAndNil(ref Obj);
FLock = (TElSharedResource)Obj;
Obj = FProviders;
SBUtils.__Global.FreeAndNil(ref Obj);
FProviders = (ArrayList)Obj;
base.Destroy();

}
public virtual void Init()
{

}
public virtual void Deinit()
{

}
/// <summary>
/// Sets the provider's back-reference to this manager and returns the index that ArrayList.Add
/// assigned. Registering the same provider again adds another entry at a new index.
/// </summary>
public int RegisterCryptoProvider(TElCustomCryptoProvider Prov)
{
int result;
FLock.WaitToWrite();
try {
Prov.CryptoProviderManager = this;
result = FProviders.Add(Prov);
if (FDefaultProvider == null)
{
FDefaultProvider = Prov;
}
} finally {
FLock.Done();
}
return result;

}
public void UnregisterCryptoProvider(TElCustomCryptoProvider Prov)
{
int Index;
FLock.WaitToWrite();
try {
// Removing the default provider fails with an error instead of leaving the manager without a
// default; a provider that is not in the list is passed over by the IndexOf check.
if (Prov == DefaultCryptoProvider)
{
throw new EElCryptoProviderManagerError("Cannot unregister the default cryptographic provider");
}
Index = FProviders.IndexOf(Prov);
if (Index >= 0)
{
Prov.FCryptoProviderManager = null;
FProviders.RemoveAt(Index);
}
} finally {
FLock.Done();
}

}
public void UnregisterCryptoProvider(int Index)
{
FLock.WaitToWrite();
try {
(FProviders[Index] as TElCustomCryptoProvider).FCryptoProviderManager = null;
FProviders.RemoveAt(Index);
} finally {
FLock.Done();
}

}
/// <summary>
/// A provider that is not yet in the list is registered first, so a default set this way is also a
/// list entry.
/// </summary>
public void SetDefaultCryptoProvider(TElCustomCryptoProvider Prov)
{
int Index;
FLock.WaitToWrite();
try {
Index = FProviders.IndexOf(Prov);
if (Index < 0)
{
RegisterCryptoProvider(Prov);
}
FDefaultProvider = Prov;
} finally {
FLock.Done();
}

}
/// <summary>
/// Index must be valid for the list; ArrayList throws ArgumentOutOfRangeException otherwise.
/// </summary>
public void SetDefaultCryptoProvider(int Index)
{
FLock.WaitToWrite();
try {
FDefaultProvider = (FProviders[Index] as TElCustomCryptoProvider);
} finally {
FLock.Done();
}

}
/// <summary>
/// Metaclass instances are per-class singletons compared by reference, so only a provider whose
/// exact class matches Value is chosen, not a subclass.
/// </summary>
public void SetDefaultCryptoProviderType(TElCustomCryptoProvider.MetaClass Value)
{
int i;
bool Found;
TElCustomCryptoProvider Tmp;
TElCustomCryptoProvider Prov = null;
if (FDefaultProvider.GetMetaClass() == Value)
{
return;
}
FLock.WaitToWrite();
try {
Found = false;
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).GetMetaClass() == Value)
{
FDefaultProvider = (FProviders[i] as TElCustomCryptoProvider);
Found = true;
break;
}
}
// When no registered provider matches, a throwaway instance is built only to obtain
// GetDefaultInstance and is then freed; the returned instance is registered and made the default.
// Metaclasses of abstract provider classes throw from @new at this point.
if (!Found)
{
Tmp = (Value.@new() as TElCustomCryptoProvider);
try {
Prov = Tmp.GetDefaultInstance();
} finally {
object TmpObj = Tmp;
SBUtils.__Global.FreeAndNil(ref TmpObj);
Tmp = (TElCustomCryptoProvider)TmpObj;
}
i = RegisterCryptoProvider(Prov);
FDefaultProvider = (FProviders[i] as TElCustomCryptoProvider);
}
} finally {
FLock.Done();
}

}
/// <summary>
/// The default provider is asked first and is not filtered by Enabled; otherwise the first enabled
/// supporting provider in registration order is returned. If nothing matches,
/// EElCryptoProviderManagerError is thrown, naming the operation, algorithm and mode.
/// </summary>
public TElCustomCryptoProvider GetSuitableProvider(int Operation, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
{
int i;
TElCustomCryptoProvider result = null;
FLock.WaitToRead();
try {
if (FDefaultProvider.IsOperationSupported(Operation, Algorithm, Mode, Key, Params))
{
result = FDefaultProvider;
} else
{
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsOperationSupported(Operation, Algorithm, Mode, Key, Params))
{
result = (FProviders[i] as TElCustomCryptoProvider);
break;
}
}
}
} finally {
FLock.Done();
}
if (result == null)
{
throw new EElCryptoProviderManagerError((string.Format("Unsupported cryptographic operation. Operation: {0}, Algorithm: {1}, Mode: {2}.", new object[]{Operation, Algorithm, Mode})));
}
return result;

}
/// <summary>
/// Same selection as the integer overload, keyed by algorithm OID and parameters; the error message
/// shows the OID as text and the parameters through BinaryToString.
/// </summary>
public TElCustomCryptoProvider GetSuitableProvider(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
{
int i;
TElCustomCryptoProvider result = null;
FLock.WaitToRead();
try {
if (FDefaultProvider.IsOperationSupported(Operation, AlgOID, AlgParams, Mode, Key, Params))
{
result = FDefaultProvider;
} else
{
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsOperationSupported(Operation, AlgOID, AlgParams, Mode, Key, Params))
{
result = (FProviders[i] as TElCustomCryptoProvider);
break;
}
}
}
} finally {
FLock.Done();
}
if (result == null)
{
throw new EElCryptoProviderManagerError((string.Format("Unsupported cryptographic operation. Operation: {0}, Algorithm: {1}, Params: {2}, Mode: {3}.", new object[]{Operation, SBStrUtils.__Global.OIDToStr(AlgOID), SBUtils.__Global.BinaryToString(AlgParams), Mode})));
}
return result;

}
/// <summary>
/// Checks only algorithm and mode, with no key or parameters; the error message reports Operation
/// as 0.
/// </summary>
public TElCustomCryptoProvider GetSuitableProvider(int Algorithm, int Mode)
{
int i;
TElCustomCryptoProvider result = null;
FLock.WaitToRead();
try {
if (FDefaultProvider.IsAlgorithmSupported(Algorithm, Mode))
{
result = FDefaultProvider;
} else
{
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(Algorithm, Mode))
{
result = (FProviders[i] as TElCustomCryptoProvider);
break;
}
}
}
} finally {
FLock.Done();
}
if (result == null)
{
throw new EElCryptoProviderManagerError((string.Format("Unsupported cryptographic operation. Operation: {0}, Algorithm: {1}, Mode: {2}.", new object[]{0, Algorithm, Mode})));
}
return result;

}
public TElCustomCryptoProvider GetSuitableProvider(byte[] AlgOID, byte[] AlgParams, int Mode)
{
int i;
TElCustomCryptoProvider result = null;
FLock.WaitToRead();
try {
if (FDefaultProvider.IsAlgorithmSupported(AlgOID, AlgParams, Mode))
{
result = FDefaultProvider;
} else
{
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(AlgOID, AlgParams, Mode))
{
result = (FProviders[i] as TElCustomCryptoProvider);
break;
}
}
}
} finally {
FLock.Done();
}
if (result == null)
{
throw new EElCryptoProviderManagerError((string.Format("Unsupported cryptographic operation. Operation: {0}, Algorithm: {1}, Params: {2}, Mode: {3}.", new object[]{0, SBStrUtils.__Global.OIDToStr(AlgOID), SBUtils.__Global.BinaryToString(AlgParams), Mode})));
}
return result;

}
/// <summary>
/// Unlike GetSuitableProvider, the default gets no special treatment: only enabled providers count,
/// and an empty list gives false.
/// </summary>
public bool IsOperationSupported(int Operation, int Algorithm, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
{
int i;
bool result = false;
FLock.WaitToRead();
try {
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsOperationSupported(Operation, Algorithm, Mode, Key, Params))
{
result = true;
break;
}
}
} finally {
FLock.Done();
}
return result;

}
public bool IsOperationSupported(int Operation, byte[] AlgOID, byte[] AlgParams, int Mode, TElCustomCryptoKey Key, TElCPParameters Params)
{
int i;
bool result = false;
FLock.WaitToRead();
try {
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsOperationSupported(Operation, AlgOID, AlgParams, Mode, Key, Params))
{
result = true;
break;
}
}
} finally {
FLock.Done();
}
return result;

}
public bool IsAlgorithmSupported(int Algorithm, int Mode)
{
int i;
bool result = false;
FLock.WaitToRead();
try {
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(Algorithm, Mode))
{
result = true;
break;
}
}
} finally {
FLock.Done();
}
return result;

}
public bool IsAlgorithmSupported(byte[] AlgOID, byte[] AlgParams, int Mode)
{
int i;
bool result = false;
FLock.WaitToRead();
try {
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(AlgOID, AlgParams, Mode))
{
result = true;
break;
}
}
} finally {
FLock.Done();
}
return result;

}
/// <summary>
/// The base policy allows every provider; subclasses can override it to restrict which ones are
/// allowed.
/// </summary>
public virtual bool IsProviderAllowed(TElCustomCryptoProvider Prov)
{
bool result = true;
return result;

}
/// <summary>
/// Takes the property from the first enabled provider that supports the algorithm and mode, even if
/// that provider lacks the property; if no provider qualifies, the result is an empty buffer.
/// </summary>
public byte[] GetAlgorithmProperty(int Algorithm, int Mode, byte[] PropID)
{
int i;
byte[] result = SBUtils.__Global.EmptyBuffer();
FLock.WaitToRead();
try {
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(Algorithm, Mode))
{
result = (FProviders[i] as TElCustomCryptoProvider).GetAlgorithmProperty(Algorithm, Mode, PropID);
break;
}
}
} finally {
FLock.Done();
}
return result;

}
public byte[] GetAlgorithmProperty(byte[] AlgOID, byte[] AlgParams, int Mode, byte[] PropID)
{
int i;
byte[] result = SBUtils.__Global.EmptyBuffer();
FLock.WaitToRead();
try {
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(AlgOID, AlgParams, Mode))
{
result = (FProviders[i] as TElCustomCryptoProvider).GetAlgorithmProperty(AlgOID, AlgParams, Mode, PropID);
break;
}
}
} finally {
FLock.Done();
}
return result;

}
/// <summary>
/// Probes support with Mode 0 and returns the class reported by the first enabled supporting
/// provider, or 0 when none matches.
/// </summary>
public int GetAlgorithmClass(int Algorithm)
{
int i;
int result = 0;
FLock.WaitToRead();
try {
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(Algorithm, 0))
{
result = (FProviders[i] as TElCustomCryptoProvider).GetAlgorithmClass(Algorithm);
break;
}
}
} finally {
FLock.Done();
}
return result;

}
public int GetAlgorithmClass(byte[] AlgOID, byte[] AlgParams)
{
int i;
int result = 0;
FLock.WaitToRead();
try {
for (i = 0; i <= FProviders.Count - 1; i++)
{
if ((FProviders[i] as TElCustomCryptoProvider).Enabled && (FProviders[i] as TElCustomCryptoProvider).IsAlgorithmSupported(AlgOID, AlgParams, 0))
{
result = (FProviders[i] as TElCustomCryptoProvider).GetAlgorithmClass(AlgOID, AlgParams);
break;
}
}
} finally {
FLock.Done();
}
return result;

}
/// <summary>
/// Named CryptoProviders for languages with named indexers; each read takes the read lock for that
/// single access.
/// </summary>
[System.Runtime.CompilerServices.IndexerName("CryptoProviders")]
public TElCustomCryptoProvider this[int Index]
{
get { return GetCryptoProvider(Index); }
}
public int Count
{
get { return GetCount(); }
}
public TElCustomCryptoProvider DefaultCryptoProvider
{
get { return GetDefaultCryptoProvider(); }
}


    } /*class TElCustomCryptoProviderManager*/
} // namespace SBCryptoProv
