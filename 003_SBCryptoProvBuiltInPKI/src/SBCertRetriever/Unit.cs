/*
 * Keeps process-wide registries that map a certificate or CRL location to a retriever obtained
 * from registered factories, and CRL storages that hold, search and cache revocation lists. Each
 * manager is a lazily created singleton kept alive by a use count: AddRef creates it on first use
 * and Release frees it when the count falls back to zero. A request passes from the caller's name
 * type and location to the first factory that accepts them, which builds a retriever for the given
 * validator. CRL storages bracket access with BeginRead/EndRead and BeginWrite/EndWrite, which the
 * memory storage backs with a shared resource. Lookups walk a storage by index and resume from the
 * position kept in TElCRLLookup, while the CRL manager owns a cache that keeps one copy per CRL
 * and can be disabled or purged.
 */
using System;
using SBCRLStorage;
using SBCertRetriever;

namespace SBCertRetriever {

public class @__Global
{
    /// <summary>
    /// Error codes are built on this facility base: 110592 + 2048 (the error flag) + 5 gives
    /// 112645, and + 6 gives 112646.
    /// </summary>
    public const int ERROR_FACILITY_CERT_RETRIEVER = 110592;
    public const int ERROR_CERT_RETRIEVER_ERROR_FLAG = 2048;
    public const int SB_CERT_RETRIEVER_ERROR_NO_PARAMETERS = 112645;
    public const int SB_CERT_RETRIEVER_ERROR_NO_REPLY = 112646;

    /// <summary>
    /// Shared singleton and its use count; every AddRef must be paired with one Release.
    /// </summary>
    internal static TElCertificateRetrieverManager CertificateRetrieverManager = null;
    internal static int CertificateRetrieverManagerUseCount = 0;
    /// <summary>
    /// Creates the manager on the first call, then counts the caller as a user. Later calls return
    /// the same instance until the count drops back to zero.
    /// </summary>
    public static TElCertificateRetrieverManager CertificateRetrieverManagerAddRef() {
        if (CertificateRetrieverManager == null) {
            CertificateRetrieverManager = new TElCertificateRetrieverManager();
        }

        CertificateRetrieverManagerUseCount++;
        TElCertificateRetrieverManager Result = CertificateRetrieverManager;
        return Result;
    }

    public static void CertificateRetrieverManagerRelease()
    {
        // An unpaired Release drives the count below zero, and the zero test then no longer frees
        // the manager.
        CertificateRetrieverManagerUseCount--;
        if (CertificateRetrieverManagerUseCount == 0) {
            // FreeAndNil works on an object variable, so the reference is copied out and back. The
            // field then holds whatever FreeAndNil leaves in it, and AddRef recreates the manager
            // when that is null.
            object o1 = CertificateRetrieverManager;
            SBUtils.@__Global.FreeAndNil(ref o1);
            CertificateRetrieverManager = (TElCertificateRetrieverManager) o1;
        }
    }
}

public class @Unit : __Global {
}

[SBTypes.PopulateAsyncMethods(true)]
public abstract class TElCustomCertificateRetriever : SBUtils.TSBControlBase {
    /// <summary>
    /// Lets a manager or caller ask whether this retriever handles a given general-name type and
    /// location before calling RetrieveCertificate.
    /// </summary>
    public abstract bool SupportsLocation(SBX509Ext.TSBGeneralName NameType, string URI);

    public abstract SBX509.TElX509Certificate RetrieveCertificate(SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string URL);

    public TElCustomCertificateRetriever(SBUtils.TSBComponentBase Owner) {
    }

    public TElCustomCertificateRetriever() : this(null) {
    }

    public override void Destroy() {
        base.Destroy();
    }
}

[SBTypes.PopulateAsyncMethods(true)]
public class TElFileCertificateRetriever : TElCustomCertificateRetriever {
    protected TSBCertificateRetrievalEvent FOnCertificateNeeded = null;
    /// <summary>
    /// Delegates retrieval entirely to the OnCertificateNeeded handlers. With no handler attached,
    /// the result is null. Because Result is passed by ref, every combined handler sees the value
    /// left by the one before it, and the last value written is returned.
    /// </summary>
    public override SBX509.TElX509Certificate RetrieveCertificate(SBX509.TElX509Certificate Certificate, SBX509Ext.TSBGeneralName NameType, string URL) {
        SBX509.TElX509Certificate Result = default(SBX509.TElX509Certificate);
        if (FOnCertificateNeeded == null) {
            Result = null;
            return Result;
        } else {
            FOnCertificateNeeded(this, Certificate, NameType, URL, ref Result);
            return Result;
        }
    }

    public override bool SupportsLocation(SBX509Ext.TSBGeneralName NameType, string URI) {
        // Accepts every name type and location, so a factory or caller relying on this answer will
        // always route to this retriever.
        bool Result = true;
        return Result;
    }

    public event TSBCertificateRetrievalEvent OnCertificateNeeded
    {
        add
        {
            // Handlers are chained with Delegate.Combine, so several subscribers can be attached
            // and are all invoked by RetrieveCertificate.
            FOnCertificateNeeded = (TSBCertificateRetrievalEvent) Delegate.Combine(FOnCertificateNeeded, value);
        }
        remove
        {
            FOnCertificateNeeded = (TSBCertificateRetrievalEvent) Delegate.Remove(FOnCertificateNeeded, value);
        }
    }

    public TElFileCertificateRetriever(SBUtils.TSBComponentBase Owner) : base(Owner) {}
    public TElFileCertificateRetriever() : base() {}
}

public abstract class TElCustomCertificateRetrieverFactory {
    public abstract bool SupportsLocation(SBX509Ext.TSBGeneralName NameType, string URI);

    /// <summary>
    /// Builds the retriever that FindCertificateRetrieverByLocation returns for the validator
    /// passed in.
    /// </summary>
    public abstract TElCustomCertificateRetriever GetClientInstance(object Validator);

    protected TElCustomCertificateRetrieverFactory() {
    }
}

public class TElCertificateRetrieverManager : SBUtils.TSBDisposableBase {

    /// <summary>
    /// Registered factories, kept in registration order. They are held by reference, and Destroy
    /// frees only the list, not the factories in it.
    /// </summary>
    private SBUtils.ArrayList FFactoryList = null;

    public TElCertificateRetrieverManager() {
        FFactoryList = new SBUtils.ArrayList();
    }

    public override void Destroy() {
        object o = FFactoryList;
        SBUtils.@__Global.FreeAndNil(ref o);
        FFactoryList = (SBUtils.ArrayList) o;
        base.Destroy();
    }

    /// <summary>
    /// Scans factories in registration order and returns the instance from the first one whose
    /// SupportsLocation accepts the name type and location. It returns null when the list is empty
    /// or nothing matches. The upper bound is taken once before the loop, so the do/while runs i
    /// from 0 to Count - 1 and is skipped when Count is 0.
    /// </summary>
    public TElCustomCertificateRetriever FindCertificateRetrieverByLocation(SBX509Ext.TSBGeneralName NameType, string Location, object Validator)
    {
        int i = 0;
        TElCustomCertificateRetriever Result = null;
        i = 0;
        int stmp3 = FFactoryList.Count - 1;
        int stmp4 = 0;
        if (stmp3 >= stmp4) {
            stmp3++;
            stmp4 = 0;
            do {
                TElCustomCertificateRetrieverFactory Factory = FFactoryList[i] as TElCustomCertificateRetrieverFactory;
                if (Factory.SupportsLocation(NameType, Location)) {
                    Result = Factory.GetClientInstance(Validator);
                    break;
                }
                i++;
            } while (i != stmp3);
        }
        return Result;
    }

    public void RegisterCertificateRetrieverFactory(TElCustomCertificateRetrieverFactory Factory)
    {
        FFactoryList.Add(Factory);
    }

    public void UnregisterCertificateRetrieverFactory(TElCustomCertificateRetrieverFactory Factory)
    {
        FFactoryList.Remove(Factory);
    }
}
}

namespace SBCRLStorage {
public class @__Global {
    /// <summary>
    /// Bit flags for TElCRLLookup.Criteria, meant to be ORed together; values 1 through 32 each
    /// occupy one bit.
    /// </summary>
    public const Int16 clcIssuer = 1;
    public const Int16 clcDistributionPoint = 2;
    public const Int16 clcNumber = 4;
    public const Int16 clcReason = 8;
    public const Int16 clcAuthorityKeyIdentifier = 16;
    public const Int16 clcBaseCRLNumber = 32;
    /// <summary>
    /// Bit flags for TElCRLLookup.Options; FindNext tests bit 1 to choose strict or non-strict
    /// issuer comparison and bit 2 on an issuer mismatch.
    /// </summary>
    public const Int16 cloExactMatch = 1;
    public const Int16 cloMatchAll = 2;

    internal static TElCRLManager CRLManager = null;
    internal static int CRLManagerUseCount = 0;
    public static TElCRLManager CRLManagerAddRef() {
        if (CRLManager == null) {
            // Creation goes through a locked helper so concurrent first callers end up sharing one
            // instance.
            InitializeCRLManager();
        }
        CRLManagerUseCount++;
        TElCRLManager Result = CRLManager;
        return Result;
    }

    public static void CRLManagerRelease()
    {
        CRLManagerUseCount--;
        if (CRLManagerUseCount == 0) {
            object o = CRLManager;
            SBUtils.@__Global.FreeAndNil(ref o);
            CRLManager = (TElCRLManager) o;
        }
    }

    internal static void InitializeCRLManager()
    {
        SBUtils.@__Global.AcquireGlobalLock();
        try {
            // Re-checked under the global lock because another thread may have created the manager
            // between the unlocked test in CRLManagerAddRef and acquiring the lock.
            if (CRLManager == null) {
                CRLManager = new TElCRLManager();
            }

        } finally {
            SBUtils.@__Global.ReleaseGlobalLock();
        }

    }
}

public class @Unit : __Global {
}

#nullable enable
public abstract class TElCustomCRLStorage : SBUtils.TSBControlBase {
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public abstract SBCRL.TElCertificateRevocationList GetCRL(Int32 Index);
    /// <summary>
    /// When false, FindMatchingCRLs adds nothing and FindFirst returns -1. The cache storage also
    /// rejects Add.
    /// </summary>
    protected bool FEnabled;

    protected abstract Int32 GetCount();

    public abstract Int32 Add(SBCRL.TElCertificateRevocationList CRL);

    public abstract void Remove(Int32 Index);

    public abstract void Clear();

    public abstract Int32 IndexOf(SBCRL.TElCertificateRevocationList Crl);

    public TElCustomCRLStorage() {
        FEnabled = true;
    }

    /// <summary>
    /// Default hooks do nothing. TElMemoryCRLStorage overrides them with a shared reader/writer
    /// resource, so callers should keep the Begin/End pairs balanced, as the try/finally blocks
    /// here do.
    /// </summary>
    public virtual void BeginRead() {}

    public virtual void EndRead() {}

    public virtual void BeginWrite() {}

    public virtual void EndWrite() {}

    /// <summary>
    /// Appends every stored CRL that can cover Certificate for this distribution point to List,
    /// without clearing List first. When the distribution point names a CRL issuer, the CRL's
    /// issuer must equal that issuer's first directory name and the CRL must carry an issuing
    /// distribution point extension. Otherwise the CRL's issuer is compared with the certificate's
    /// issuer. The whole scan runs inside BeginRead/EndRead.
    /// </summary>
    public void FindMatchingCRLs(SBX509.TElX509Certificate Certificate, SBX509Ext.TElDistributionPoint DistributionPoint, SBUtils.ArrayList List)
    {
        TElCustomCRLStorage _this = this;
        if (FEnabled == false) {
            return;
        }

        BeginRead();
        try {
            int i = 0;
            int DPIndex = default(int);
            SBCRL.TElCertificateRevocationList crl = default(SBCRL.TElCertificateRevocationList);
            bool verdict = default(bool);
            int stmp138 = this.Count - 1;
            int stmp139 = 0;
            if (stmp138 >= stmp139) {
                stmp138++;
                stmp139 = 0;
                do {
                    crl = this[i];
                    if (DistributionPoint.CRLIssuer != null && DistributionPoint.CRLIssuer.Count > 0) {
                        // Only the first directory-name entry of the CRL issuer is used; a result
                        // of -1 means there is none, and the verdict is false.
                        DPIndex = DistributionPoint.CRLIssuer.FindNameByType(SBX509Ext.TSBGeneralName.gnDirectoryName, 0);
                        verdict = DPIndex != -1 && SBRDN.@__Global.CompareRDN(crl.Issuer, DistributionPoint.CRLIssuer[DPIndex].DirectoryName) && crl.Extensions.IssuingDistributionPoint != null;
                    } else {
                        verdict = SBRDN.@__Global.CompareRDN(Certificate.IssuerRDN, crl.Issuer);
                    }

                    // A CRL whose issuing distribution point says it covers only attribute
                    // certificates skips the extra name check below and keeps the issuer verdict.
                    if (verdict && crl.Extensions.IssuingDistributionPoint != null && !crl.Extensions.IssuingDistributionPoint.OnlyContainsAttributeCerts) {
                        // Bit 1 of Included decides what the CRL's distribution point names are
                        // matched against: the distribution point's Name when set, its CRLIssuer
                        // names otherwise. Both checks run only when the CRL lists at least one
                        // name.
                        if (crl.Extensions.IssuingDistributionPoint.DistributionPoint.Count > 0 && (1 & DistributionPoint.Included) == 1) {
                            verdict = crl.Extensions.IssuingDistributionPoint.DistributionPoint.HasCommon(DistributionPoint.Name);
                        }

                        if (crl.Extensions.IssuingDistributionPoint.DistributionPoint.Count > 0 && !((1 & DistributionPoint.Included) == 1)) {
                            verdict = crl.Extensions.IssuingDistributionPoint.DistributionPoint.HasCommon(DistributionPoint.CRLIssuer);
                        }
                    }

                    if (verdict) {
                        List.Add(crl);
                    }
                    i++;
                } while (i != stmp138);
            }
        } finally {
            EndRead();
        }
    }

    /// <summary>
    /// Starts a fresh search: FLastIndex is reset to -1 so the shared FindNext begins at index 0.
    /// It returns -1 at once if the storage is disabled.
    /// </summary>
    public Int32 FindFirst(TElCRLLookup Lookup)
    {
        TElCustomCRLStorage _this = this;
        int Result = default(int);
        if (FEnabled == false) {
            Result = -1;
            return Result;
        }

        Lookup.FLastIndex = -1;
        Result = FindNext(Lookup);
        return Result;
    }

    /// <summary>
    /// Continues from the lookup's saved position. Unlike FindFirst, it does not check Enabled and
    /// takes no read bracket.
    /// </summary>
    public Int32 FindNext(TElCRLLookup Lookup)
    {
        int Result = Lookup.FindNext(this);
        return Result;
    }

    /// <summary>
    /// Copies this storage's CRLs into Storage one by one under this storage's read bracket;
    /// whether copies are made depends on Storage.Add, and the memory storage's Add assigns into a
    /// new object. Enabled is not consulted here.
    /// </summary>
    public void ExportTo(TElCustomCRLStorage Storage)
    {
        TElCustomCRLStorage _this = this;
        BeginRead();
        try {
            int i = 0;
            int stmp258 = _this.Count - 1;
            int stmp259 = 0;
            if (stmp258 >= stmp259) {
                stmp258++;
                stmp259 = 0;
                do {
                    Storage.Add(this[i]);
                    i++;
                } while (i != stmp258);
            }
        } finally {
            EndRead();
        }
    }

    /// <summary>
    /// Read-only indexed access routed to GetCRL, exposed under the indexer name CRLs.
    /// </summary>
    [System.Runtime.CompilerServices.IndexerName("CRLs")]
    public SBCRL.TElCertificateRevocationList this[Int32 Index]
    {
        get {
            SBCRL.TElCertificateRevocationList Result = GetCRL(Index);
            return Result;
        }
    }

    public Int32 Count
    {
        get {
            int Result = GetCount();
            return Result;
        }
    }
}

public class TElCRLLookup : SBUtils.TSBControlBase {
    /// <summary>
    /// Criteria and options bit masks (see the clc and clo constants); only bit 1 of each is read
    /// by FindNext.
    /// </summary>
    protected internal int FCriteria;
    protected internal Int16 FOptions;
    protected internal SBRDN.TElRelativeDistinguishedName FIssuerRDN;
    protected internal SBX509Ext.TElGeneralName FDistributionPoint;
    protected internal byte[]? FNumber;
    protected internal int FReasons;
    protected internal byte[]? FAuthorityKeyIdentifier;
    protected internal byte[]? FBaseCRLNumber;
    /// <summary>
    /// Index of the last CRL examined. FindNext starts at FLastIndex + 1, and -1 means start from
    /// the beginning.
    /// </summary>
    protected internal int FLastIndex;

    /// <summary>
    /// Walks the storage from FLastIndex + 1 and returns the index of the next CRL whose issuer
    /// matches IssuerRDN, or -1. Only the issuer criterion (bit 1) is evaluated, so with that bit
    /// clear no CRL matches. Example with three CRLs where indices 0 and 2 match: FindFirst returns
    /// 0, the next call starts at 1 and returns 2, and the one after starts at 3, stops because 3
    /// &gt;= Count, returns -1 and leaves FLastIndex at 2.
    /// </summary>
    protected internal virtual int FindNext(TElCustomCRLStorage Storage)
    {
        int i = FLastIndex + 1;
        int Result = -1;
        SBCRL.TElCertificateRevocationList crl = default(SBCRL.TElCertificateRevocationList);
        bool verdict = default(bool);
        bool matched = default(bool);
        while (true) {
            if (i >= Storage.Count) {
                break;
            }

            // Recorded before the test, so the next call resumes after this entry whether or not
            // it matched.
            FLastIndex = i;
            crl = Storage[i];
            matched = false;
            i++;
            if ((1 & FCriteria) == 1) {
                // Options bit 1 selects strict CompareRDN; otherwise NonstrictCompareRDN is used.
                if ((1 & FOptions) == 1) {
                    verdict = SBRDN.@__Global.CompareRDN(FIssuerRDN, crl.Issuer);
                } else {
                    verdict = SBRDN.@__Global.NonstrictCompareRDN(FIssuerRDN, crl.Issuer);
                }

                // With options bit 2 set, a mismatch skips straight to the next CRL. Without it,
                // matched simply stays false, which has the same effect here.
                if (!verdict && (2 & FOptions) == 2) {
                    continue;
                }
                matched = matched || verdict;
            } if (matched) {
                // i was already advanced past the entry, so the matching index is i - 1.
                Result = i - 1;
                break;
            }
        }

        return Result;
    }

    protected internal void SetCriteria(int Value)
    {
        FCriteria = Value;
        // Changing the criteria restarts any in-progress search at index 0.
        FLastIndex = -1;
    }

    protected internal void SetNumber(byte[]? V)
    {
        // The buffer is passed through CloneBuffer before being stored; the Number setter comes
        // through here.
        FNumber = SBUtils.@__Global.CloneBuffer(V);
    }

    protected internal void SetAuthorityKeyIdentifier(byte[]? V)
    {
        FAuthorityKeyIdentifier = SBUtils.@__Global.CloneBuffer(V);
    }

    protected internal void SetBaseCRLNumber(byte[]? V)
    {
        FBaseCRLNumber = SBUtils.@__Global.CloneBuffer(V);
    }

    public TElCRLLookup(SBUtils.Component AOwner) {
        FLastIndex = -1;
        // The issuer RDN is created here and freed in Destroy. It has no setter, so callers fill
        // the returned object in place.
        FIssuerRDN = new SBRDN.TElRelativeDistinguishedName();
    }

    public TElCRLLookup() : this(null) {
    }

    public override void Destroy() {
        object o = FIssuerRDN;
        SBUtils.@__Global.FreeAndNil(ref o);
        FIssuerRDN = (SBRDN.TElRelativeDistinguishedName) o;
        base.Destroy();
    }

    public SBRDN.TElRelativeDistinguishedName IssuerRDN
    {
        get {
            return FIssuerRDN;
        }
    }

    public SBX509Ext.TElGeneralName DistributionPoint
    {
        get {
            return FDistributionPoint;
        }
    }

    public byte[]? Number
    {
        get {
            return FNumber;
        }
        set {
            TElCRLLookup _this = this;
            _this.SetNumber(value);
        }
    }

    public Int32 Reasons
    {
        get {
            return FReasons;
        }
        set {
            FReasons = value;
        }
    }

    public byte[]? AuthorityKeyIdentifier
    {
        get {
            return FAuthorityKeyIdentifier;
        }
        set {
            TElCRLLookup _this = this;
            _this.SetAuthorityKeyIdentifier(value);
        }
    }

    public byte[]? BaseCRLNumber
    {
        get {
            return FBaseCRLNumber;
        }
        set {
            TElCRLLookup _this = this;
            _this.SetBaseCRLNumber(value);
        }
    }

    public Int32 Criteria
    {
        get {
            return FCriteria;
        }
        set {
            TElCRLLookup _this = this;
            _this.SetCriteria(value);
        }
    }

    public Int16 Options
    {
        get {
            return FOptions;
        }
        set {
            FOptions = value;
        }
    }
}

public class TElMemoryCRLStorage : TElCustomCRLStorage {

    /// <summary>
    /// Reader/writer gate used by the Begin/End overrides and directly by IndexOf.
    /// </summary>
    protected SBSharedResource.TElSharedResource FSharedResource = null;

    /// <summary>
    /// Holds CRL objects owned by this storage: Remove and Clear free them, and Destroy frees them
    /// through Clear.
    /// </summary>
    protected SBUtils.ArrayList FList = null;

    protected override Int32 GetCount() {
        int Result = FList.Count;
        return Result;
    }

    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public override SBCRL.TElCertificateRevocationList GetCRL(Int32 Index) {
        SBCRL.TElCertificateRevocationList Result = FList[Index] as SBCRL.TElCertificateRevocationList;
        return Result;
    }

    public TElMemoryCRLStorage() : base() {
        FList = new SBUtils.ArrayList();
        FSharedResource = new SBSharedResource.TElSharedResource();
    }

    public override void Destroy() {
        // Clear runs first so the stored CRLs are freed while the list still exists.
        Clear();
        object o = FList;
        SBUtils.@__Global.FreeAndNil(ref o);
        FList = (SBUtils.ArrayList) o;
        o = FSharedResource;
        SBUtils.@__Global.FreeAndNil(ref o);
        FSharedResource = (SBSharedResource.TElSharedResource) o;
        base.Destroy();
    }

    public override void BeginRead() {
        FSharedResource.WaitToRead();
    }

    public override void EndRead() {
        FSharedResource.Done();
    }

    public override void BeginWrite() {
        FSharedResource.WaitToWrite();
    }

    public override void EndWrite() {
        FSharedResource.Done();
    }

    /// <summary>
    /// Stores a private copy made with Assign, so the caller keeps ownership of the CRL it passed.
    /// The copy is built before the write lock is taken. If assigning or adding throws, the copy is
    /// freed and the exception rethrown, so nothing leaks. It returns the new index from FList.Add.
    /// </summary>
    public override Int32 Add(SBCRL.TElCertificateRevocationList CRL) {
        TElMemoryCRLStorage _this = this;
        SBCRL.TElCertificateRevocationList crl = new SBCRL.TElCertificateRevocationList(null);
        try {
            crl.Assign(CRL);
            BeginWrite();
            try {
                return FList.Add(crl);
            } finally {
                EndWrite();
            }
        } catch (System.Exception) {
            object o = crl;
            SBUtils.@__Global.FreeAndNil(ref o);
            crl = (SBCRL.TElCertificateRevocationList) o;
            throw;
        }
    }

    /// <summary>
    /// Frees the CRL at Index before removing its slot, so a reference obtained earlier through the
    /// indexer must not be used afterwards.
    /// </summary>
    public override void Remove(Int32 Index) {
        BeginWrite();
        try {
            (FList[Index] as SBCRL.TElCertificateRevocationList).Free();
            FList.RemoveAt(Index);
        } finally {
            EndWrite();
        }
    }

    public override void Clear() {
        BeginWrite();
        try {
            int i = 0;
            int stmp281 = FList.Count - 1;
            int stmp282 = 0;
            if (stmp281 >= stmp282) {
                stmp281++;
                stmp282 = 0;
                do {
                    (FList[i] as SBCRL.TElCertificateRevocationList).Free();
                    i++;
                } while (i != stmp281);
            }
            FList.Clear();
        } finally {
            EndWrite();
        }
    }

    /// <summary>
    /// Returns the index of the first CRL that SameCRL reports equal with its flag true, or -1 when
    /// the storage is empty or has no match.
    /// </summary>
    public override Int32 IndexOf(SBCRL.TElCertificateRevocationList Crl)
    {
        TElMemoryCRLStorage _this = this;
        int i = 0; int Result = -1;
        FSharedResource.WaitToRead();
        try {
            i = 0;
            int stmp429 = _this.Count - 1;
            int stmp430 = 0;
            if (stmp429 >= stmp430) {
                stmp429++;
                stmp430 = 0;
                do {
                    if (this[i].SameCRL(Crl, true)) {
                        Result = i;
                        break;
                    }
                    i++;
                } while (i != stmp429);
            }
        } finally {
            FSharedResource.Done();
        }
        return Result;
    }
}
#nullable restore

public class TElCRLCacheStorage : TElMemoryCRLStorage {
    /// <summary>
    /// Keeps at most one entry per CRL as judged by SameCRL with its flag false. If an equal CRL is
    /// cached and the incoming one has a later NextUpdate, the cached copy is freed and a fresh
    /// copy takes its place at the same index. Otherwise the cached entry stays. Example: the
    /// cached copy's NextUpdate is one day earlier than the incoming one's, so it is replaced; one
    /// day later, so it is kept. Either way the existing index is returned. An unseen CRL is copied
    /// and appended. A disabled cache returns -1 and stores nothing.
    /// </summary>
    public override Int32 Add(SBCRL.TElCertificateRevocationList CRL)
    {
        TElCRLCacheStorage _this = this;
        Int32 Result = -1;
        if (FEnabled == false) {
            Result = -1;
            return Result;
        }

        int i = 0;
        int curr = -1;
        SBCRL.TElCertificateRevocationList crl = default(SBCRL.TElCertificateRevocationList);
        SBCRL.TElCertificateRevocationList newCRL = default(SBCRL.TElCertificateRevocationList);
        curr = -1;
        BeginWrite();
        try {
            i = 0;
            int stmp483 = _this.Count - 1;
            int stmp484 = 0;
            if (stmp483 >= stmp484) {
                stmp483++;
                stmp484 = 0;
                do {
                    crl = this[i];
                    if (crl.SameCRL(CRL, false)) {
                        if (crl.NextUpdate < CRL.NextUpdate) {
                            // The stale entry is removed from the list before being freed so the
                            // list never holds a freed object; the copy is then inserted at the
                            // same index i.
                            FList.RemoveAt(i);
                            object oldCRL = crl;
                            SBUtils.@__Global.FreeAndNil(ref oldCRL);
                            crl = (SBCRL.TElCertificateRevocationList) oldCRL;
                            newCRL = new SBCRL.TElCertificateRevocationList(null);
                            newCRL.Assign(CRL);
                            FList.Insert(i, newCRL);
                            Result = i;
                        }

                        curr = i;
                        break;
                    }
                    i++;
                } while (i != stmp483);
            }

            // curr stays -1 only when no cached CRL matched, so the incoming CRL is appended and
            // its index, Count - 1, is returned.
            if (curr == -1) {
                newCRL = new SBCRL.TElCertificateRevocationList(null);
                newCRL.Assign(CRL);
                FList.Add(newCRL);
                Result = FList.Count - 1;
            } else {
                Result = curr;
            }
        } finally {
            EndWrite();
        }
        return Result;
    }

    public bool Enabled
    {
        get {
            return FEnabled;
        }
        set {
            FEnabled = value;
        }
    }
}

[SBTypes.PopulateAsyncMethods(true)]
public abstract class TElCustomCRLRetriever : SBUtils.TSBControlBase {
    public abstract bool Supports(SBX509Ext.TSBGeneralName NameType, string Location);

    public abstract SBCRL.TElCertificateRevocationList GetCRL(SBX509.TElX509Certificate ACertificate, SBX509.TElX509Certificate CACertificate, SBX509Ext.TSBGeneralName NameType, string Location);

    protected TElCustomCRLRetriever() : base() {}
}

public abstract class TElCustomCRLRetrieverFactory {
    public abstract bool Supports(SBX509Ext.TSBGeneralName NameType, string Location);

    public abstract TElCustomCRLRetriever GetRetrieverInstance(object Validator);

    protected TElCustomCRLRetrieverFactory() {
    }
}

public class TElCRLManager : SBUtils.TSBDisposableBase {
    private SBUtils.ArrayList FFactoryList = null;

    private TElCRLCacheStorage FCache = null;

    private bool FUseCache;
    /// <summary>
    /// The manager flag and the cache's Enabled flag are kept in step. Turning caching off makes
    /// the cache reject Add and return nothing from FindMatchingCRLs and FindFirst.
    /// </summary>
    private void SetUseCache(bool Value) {
        FUseCache = Value;
        FCache.Enabled = Value;
    }

    public TElCRLManager() {
        FCache = new TElCRLCacheStorage();
        FFactoryList = new SBUtils.ArrayList();
        // Set directly because the cache's FEnabled already starts true in the storage
        // constructor, so both flags begin in agreement.
        FUseCache = true;
    }

    public override void Destroy() {
        object o = FCache;
        SBUtils.@__Global.FreeAndNil(ref o);
        FCache = (TElCRLCacheStorage) o;
        o = FFactoryList;
        SBUtils.@__Global.FreeAndNil(ref o);
        FFactoryList = (SBUtils.ArrayList) o;
        base.Destroy();
    }

    /// <summary>
    /// Removes every cached CRL whose NextUpdate is earlier than the local DateTime.Now. The index
    /// only advances when an entry is kept, because removal shifts the next entry into slot i.
    /// Example: with expired, valid, expired entries, i = 0 removes the first, the valid one moves
    /// to 0 and i becomes 1, then the remaining expired one at 1 is removed and the loop ends with
    /// one entry.
    /// </summary>
    public void PurgeExpiredCRLs()
    {
        FCache.BeginWrite();
        try {
            int i = 0;
            while (true) {
                if (i >= FCache.Count) {
                    break;
                }

                if (FCache[i].NextUpdate < System.DateTime.Now) {
                    FCache.Remove(i);
                } else {
                    i++;
                }
            }
        } finally {
            FCache.EndWrite();
        }
    }

    public void RegisterCRLRetrieverFactory(TElCustomCRLRetrieverFactory Factory)
    {
        FFactoryList.Add(Factory);
    }

    public void UnregisterCRLRetrieverFactory(TElCustomCRLRetrieverFactory Factory)
    {
        FFactoryList.Remove(Factory);
    }

    /// <summary>
    /// Returns a retriever from the first registered factory, in registration order, whose Supports
    /// accepts the name type and location. It returns null when no factory is registered or none
    /// matches.
    /// </summary>
    public TElCustomCRLRetriever FindCRLRetriever(SBX509Ext.TSBGeneralName NameType, string Location, object Validator)
    {
        int i = 0;
        TElCustomCRLRetriever Result = null;
        i = 0;
        int stmp706 = FFactoryList.Count - 1;
        int stmp707 = 0;
        if (stmp706 >= stmp707) {
            stmp706++;
            stmp707 = 0;
            do {
                TElCustomCRLRetrieverFactory Factory = FFactoryList[i] as TElCustomCRLRetrieverFactory;
                if (Factory.Supports(NameType, Location)) {
                    Result = Factory.GetRetrieverInstance(Validator);
                    break;
                }
                i++;
            } while (i != stmp706);
        }
        return Result;
    }

    /// <summary>
    /// Exposes the manager's own cache instance; the manager frees it in Destroy.
    /// </summary>
    public TElCRLCacheStorage CRLCache
    {
        get {
            return FCache;
        }
    }

    public bool UseCache
    {
        get {
            return FUseCache;
        }
        set {
            TElCRLManager _this = this;
            _this.SetUseCache(value);
        }
    }
}
}
