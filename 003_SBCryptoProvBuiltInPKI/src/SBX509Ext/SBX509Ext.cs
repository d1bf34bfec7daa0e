/*
 * Parses DER-encoded X.509 extension values into editable objects for certificate policies, policy
 * mappings, subject or issuer alternative names, basic constraints and name constraints. Each
 * extension class overrides SetValue: it calls base.SetValue, loads the bytes into a
 * TElASN1ConstrainedTag tree, checks for exactly one outer SEQUENCE (tag 48), walks its children
 * and fills fields or item lists. Where a structure does not match, SetValue calls
 * RaiseInvalidExtensionError. In every path the tag tree is freed in a finally block. The
 * list-based extensions own their item objects, and ClearList, Destroy, Remove and a shrinking
 * Count setter free those items.
 */
using System;
using SBUtils;
using SBConstants;
using SBMD;
using SBSHA;
using SBHMAC;
using SBMath;
using SBCustomCertStorage;
using SBCRL;
using SBPKCS7;
using SBCryptoProv;
using SBRDN;
using SBASN1Tree;
using SBRSA;
using SBStrUtils;
using SBX509;
using SBMessages;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SBX509Ext
{
    /// <summary>
    /// Holds certificate policies as a flat list of TElSinglePolicyInformation. SetValue fills the
    /// list, and callers can resize it through Count and edit entries in place through the indexer.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class TElCertificatePoliciesExtension : TElCustomExtension
    {
        /// <summary>
        /// Owns its TElSinglePolicyInformation entries. ClearList, SetCount and Remove free an
        /// entry at the same time as they drop it from the list.
        /// </summary>
        protected internal SBUtils.ArrayList FList;
        
        /// <summary>
        /// Works from the tail: it frees the last entry and then removes it, repeating until the
        /// list is empty. An empty list exits at once.
        /// </summary>
        protected internal void ClearList()
        {
            while (true)
            {
                if (!(FList.Count > 0))
                    break;
                (FList[FList.Count - 1] as TElSinglePolicyInformation).Free();
                FList.RemoveAt(FList.Count - 1);
            }
        }
        
        protected internal override void Clear()
        {
            ClearList();
        }

        /// <summary>
        /// Always returns the fixed certificate-policies OID. SetOID below has an empty body, so
        /// the OID of this extension cannot be changed.
        /// </summary>
        protected internal override byte[] GetOID()
        {
            return (byte[])__Global.SB_CERT_OID_CERTIFICATE_POLICIES;
        }

        protected internal override void SetOID(byte[] Value)
        {
        }

        /// <summary>
        /// The expected layout is a SEQUENCE of PolicyInformation SEQUENCEs. Each holds a policy
        /// OID (tag 6) and may be followed by a SEQUENCE of qualifier SEQUENCEs, each made of a
        /// qualifier OID and a value. Entries are appended to FList, and this method does not clear
        /// FList itself.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            base.SetValue(Value);
            var tag = new TElASN1ConstrainedTag();
            try
            {
                if (tag.LoadFromBuffer(Value))
                {
                    // The whole value must decode to exactly one top-level element, and that
                    // element must be a constructed SEQUENCE. Anything else, including trailing
                    // elements, raises the invalid-extension error.
                    if (tag.Count == 1 && tag.GetField(0).CheckType(48, true))
                    {
                        var subtag = tag.GetField(0) as TElASN1ConstrainedTag;
                        int i = 0;
                        while (i <= subtag.Count - 1)
                        {
                            // A policy element that is not a SEQUENCE raises the error. A SEQUENCE
                            // whose first field is not an OID is passed over without adding
                            // anything.
                            if (subtag.GetField(i).CheckType(48, true))
                            {
                                var subsubtag = subtag.GetField(i) as TElASN1ConstrainedTag;
                                int j = 0;
                                byte[] oid;
                                byte[] qualifierOid;
                                if (j < subsubtag.Count && subsubtag.GetField(j).CheckType(6, false))
                                {
                                    oid = (subsubtag.GetField(j) as TElASN1SimpleTag).Content;
                                    // Records the list size before this policy's qualifiers are
                                    // read, so that the check after the qualifier loop can tell
                                    // whether any qualifier added an entry.
                                    int entryCount = FList.Count;
                                    j++;
                                    if (j < subsubtag.Count && subsubtag.GetField(j).CheckType(48, true))
                                    {
                                        int k = 0;
                                        // The qualifier count is read once, before the loop
                                        // starts. Elements that are not SEQUENCEs are skipped, and
                                        // so are qualifiers that have only an OID and no value.
                                        int qualifierCount = ((subsubtag.GetField(j)) as TElASN1ConstrainedTag).Count;
                                        while (k <= qualifierCount - 1)
                                        {
                                            if (((subsubtag.GetField(j)) as TElASN1ConstrainedTag).GetField(k).CheckType(48, true))
                                            {
                                                var subsubsubtag = (((subsubtag.GetField(j)) as TElASN1ConstrainedTag).GetField(k)) as TElASN1ConstrainedTag;
                                                j = 0;
                                                if (j < subsubsubtag.Count && subsubsubtag.GetField(j).CheckType(6, false))
                                                {
                                                    // The qualifier OID is kept apart from oid, which
                                                    // holds the policy OID. The entries added below
                                                    // store the policy OID as PolicyIdentifier.
                                                    qualifierOid = (subsubsubtag.GetField(j) as TElASN1SimpleTag).Content;
                                                    j++;
                                                    if (j < subsubsubtag.Count)
                                                    {
                                                        int idx;
                                                        // A CPS qualifier is taken only when its value is an
                                                        // IA5String (tag 22). The raw content bytes are
                                                        // turned into the FCPSURI string by StringOfBytes.
                                                        if (SBUtils.__Global.CompareContent(qualifierOid, SBConstants.__Global.SB_OID_QT_CPS) &&
                                                            subsubsubtag.GetField(j).CheckType(22, false))
                                                        {
                                                            // One list entry is created per recognised
                                                            // qualifier, not per policy. A policy with no
                                                            // qualifiers, or with only unrecognised ones, adds
                                                            // one entry holding only its OID.
                                                            idx = FList.Add(new TElSinglePolicyInformation());
                                                            (FList[idx] as TElSinglePolicyInformation).PolicyIdentifier = oid;
                                                            (FList[idx] as TElSinglePolicyInformation).FCPSURI = SBUtils.__Global.StringOfBytes((subsubsubtag.GetField(j) as TElASN1SimpleTag).Content);
                                                        }
                                                        else if (SBUtils.__Global.CompareContent(qualifierOid, SBConstants.__Global.SB_OID_QT_UNOTICE) &&
                                                            subsubsubtag.GetField(j).CheckType(48, true))
                                                        {
                                                            // A user-notice qualifier needs a SEQUENCE value.
                                                            // HandleUserNotice fills the FUserNotice object that
                                                            // belongs to the entry just added.
                                                            idx = FList.Add(new TElSinglePolicyInformation());
                                                            (FList[idx] as TElSinglePolicyInformation).PolicyIdentifier = oid;
                                                            HandleUserNotice(subsubsubtag.GetField(j) as TElASN1ConstrainedTag, (FList[idx] as TElSinglePolicyInformation).FUserNotice);
                                                        }
                                                    }
                                                }
                                            }
                                            k++;
                                        }
                                    }
                                    // Example: a policy with a CPS and a user-notice qualifier
                                    // adds two entries, so the count differs from entryCount and
                                    // no bare entry is added. A policy with zero qualifiers leaves
                                    // the count unchanged and falls into this branch.
                                    if (FList.Count == entryCount)
                                    {
                                        int policyIdx = FList.Add(new TElSinglePolicyInformation());
                                        (FList[policyIdx] as TElSinglePolicyInformation).PolicyIdentifier = oid;
                                    }
                                }
                            }
                            else
                            {
                                // Raised for a policy element that is not a SEQUENCE. Entries
                                // already appended for earlier policies are not removed here.
                                RaiseInvalidExtensionError();
                            }
                            i++;
                        }
                    }
                    else
                    {
                        RaiseInvalidExtensionError();
                    }
                }
                else
                {
                    RaiseInvalidExtensionError();
                }
            }
            finally
            {
                // Runs on success and on a raised error alike, so the temporary tag tree is
                // released in both cases.
                object o = tag;
                SBUtils.__Global.FreeAndNil(ref o);
                tag = (TElASN1ConstrainedTag)o;
            }
        }
        
        protected internal int GetCount()
        {
            int result = FList.Count;
            return result;
        }
        
        /// <summary>
        /// When shrinking, entries are freed from the tail down to Value. When growing, new empty
        /// TElSinglePolicyInformation objects are appended. Example: going from Count 3 to 1 frees
        /// the entries at indexes 2 and 1, and going from 1 to 3 appends two blank entries.
        /// </summary>
        protected internal void SetCount(int Value)
        {
            if (Value < FList.Count)
            {
                while (true)
                {
                    if (!(FList.Count > Value))
                        break;
                    (FList[FList.Count - 1] as TElSinglePolicyInformation).Free();
                    FList.RemoveAt(FList.Count - 1);
                }
            }
            else
            {
                while (true)
                {
                    if (!(FList.Count < Value))
                        break;
                    FList.Add(new TElSinglePolicyInformation());
                }
            }
        }
        
        /// <summary>
        /// Indexes FList directly. The returned entry stays owned by the extension, so callers must
        /// not free it.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TElSinglePolicyInformation GetPolicyInformation(int Index)
        {
            TElSinglePolicyInformation result = FList[Index] as TElSinglePolicyInformation;
            return result;
        }
        
        public TElCertificatePoliciesExtension() : base()
        {
            FList = new SBUtils.ArrayList();
        }
        
        /// <summary>
        /// Frees all entries first, then the list itself, and only then runs the base destructor.
        /// </summary>
        public override void Destroy()
        {
            ClearList();
            object o = FList;
            SBUtils.__Global.FreeAndNil(ref o);
            FList = (SBUtils.ArrayList)o;
            base.Destroy();
        }
        
        /// <summary>
        /// Frees the entry and then removes it, so every later entry moves down by one index.
        /// </summary>
        public void Remove(int Index)
        {
            (FList[Index] as TElSinglePolicyInformation).Free();
            FList.RemoveAt(Index);
        }
        
        /// <summary>
        /// The indexer is read-only. Entries are changed through their own properties, and the list
        /// itself is changed through Count and Remove.
        /// </summary>
        [IndexerName("PolicyInformation")]
        public TElSinglePolicyInformation this[int Index]
        {
            get
            {
                TElSinglePolicyInformation result = GetPolicyInformation(Index);
                return result;
            }
        }
        
        public int Count
        {
            get
            {
                int result = GetCount();
                return result;
            }
            set
            {
                SetCount(value);
            }
        }
        
        /// <summary>
        /// Tag is the UserNotice SEQUENCE. Its optional first field is a noticeRef SEQUENCE holding
        /// an organization string and a SEQUENCE of INTEGER notice numbers. Its optional next field
        /// is the explicitText string.
        /// </summary>
        private void HandleUserNotice(SBASN1Tree.TElASN1ConstrainedTag Tag, TElUserNotice Notice)
        {
            int i = 0;
            if (i < Tag.Count && Tag.GetField(i).CheckType(48, true))
            {
                var t = Tag.GetField(i) as TElASN1ConstrainedTag;
                i++;
                Boolean have;
                // The noticeRef is accepted only if it has exactly two fields and the first is a
                // UTF8String (12), IA5String (22) or VisibleString (26).
                if (t.Count == 2)
                {
                    switch (t.GetField(0).TagId)
                    {
                        case 12: 
                        case 22: 
                        case 26: 
                            have = true;
                            break;
                        default:
                            have = false;
                            break;
                    }
                }
                else
                {
                    have = false;
                }
                // In addition, the organization field must be primitive and the second field must
                // be a SEQUENCE. If not, the noticeRef is ignored, but i has already moved past
                // it.
                if (have && !t.GetField(0).IsConstrained && t.GetField(1).CheckType(48, true))
                {
                    // The tag id is passed along so that ASN1ReadString can decode the content by
                    // its string type.
                    Notice.FOrganization = SBASN1Tree.__Global.ASN1ReadString(((t.GetField(0) as TElASN1SimpleTag).Content), t.GetField(0).TagId);
                    int z = 0;
                    int numberCount = (t.GetField(1) as TElASN1ConstrainedTag).Count;
                    // Each INTEGER grows FNoticeNumbers by one slot and stores the number there,
                    // and non-INTEGER elements are skipped. Example: numbers 3 and 7 on an empty
                    // array give length 2 holding [3, 7]. Values already in the array are kept,
                    // and the new ones follow them.
                    while (z <= numberCount - 1)
                    {
                        if ((t.GetField(1) as TElASN1ConstrainedTag).GetField(z).CheckType(2, false))
                        {
                            // A null array counts as length 0, so the first number goes into slot
                            // 0.
                            int x = (Notice.FNoticeNumbers != null) ? ((Notice.FNoticeNumbers).Length) : 0;
                            SBUtils.__Global.SetLength(ref Notice.FNoticeNumbers, x + 1);
                            Notice.FNoticeNumbers[x] = SBASN1Tree.__Global.ASN1ReadInteger(((t.GetField(1) as TElASN1ConstrainedTag).GetField(z) as TElASN1SimpleTag));
                        }
                        z++;
                    }
                }
            }
            // i is 1 when the first field was a SEQUENCE, even if that noticeRef was rejected, and
            // 0 otherwise. So a primitive first field is read as the explicit text.
            if (i < Tag.Count && !Tag.GetField(i).IsConstrained)
            {
                Notice.FExplicitText = SBASN1Tree.__Global.ASN1ReadString((Tag.GetField(i) as TElASN1SimpleTag).Content, Tag.GetField(i).TagId);
            }
        }
    }

    /// <summary>
    /// One policy-mapping pair: the issuer-domain and subject-domain policy OIDs as raw content
    /// bytes. The setters pass the value through CloneBuffer, and the getters return the stored
    /// field.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class TElPolicyMapping : System.IDisposable, SBUtils.IElDisposalTarget
    {
        protected internal byte[] FIssuerDomainPolicy;
        protected internal byte[] FSubjectDomainPolicy;
        protected internal TElDisposalHelper FDisposalHelper;
        
        protected internal void SetIssuerDomainPolicy(byte[] V)
        {
            FIssuerDomainPolicy = SBUtils.__Global.CloneBuffer(V);
        }
        
        protected internal void SetSubjectDomainPolicy(byte[] V)
        {
            FSubjectDomainPolicy = SBUtils.__Global.CloneBuffer(V);
        }
        
        public TElPolicyMapping() : base()
        {
            FDisposalHelper = new TElDisposalHelper();
        }
        
        public virtual void Destroy()
        {
            SBUtils.__Global.ReleaseArrays(ref FIssuerDomainPolicy, ref FSubjectDomainPolicy);
        }
        
        public void Dispose()
        {
            FDisposalHelper.DisposeOfMe(this, true);
        }
        
        public byte[] IssuerDomainPolicy
        {
            get
            {
                return FIssuerDomainPolicy;
            }
            set
            {
                SetIssuerDomainPolicy(value);
            }
        }
        
        public byte[] SubjectDomainPolicy
        {
            get
            {
                return FSubjectDomainPolicy;
            }
            set
            {
                SetSubjectDomainPolicy(value);
            }
        }
    }

    /// <summary>
    /// Holds policy-mapping pairs in an owned list. SetValue appends one TElPolicyMapping for each
    /// pair it parses.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class TElPolicyMappingsExtension : TElCustomExtension
    {
        protected internal SBUtils.ArrayList FList;
        
        protected internal void ClearList()
        {
            while (true)
            {
                if (!(FList.Count > 0))
                    break;
                // Frees the last mapping through FreeAndNil and then removes its slot, repeating
                // until the list is empty.
                TElPolicyMapping item = FList[FList.Count - 1] as TElPolicyMapping;
                object o = item;
                SBUtils.__Global.FreeAndNil(ref o);
                item = (TElPolicyMapping)o;
                FList.RemoveAt(FList.Count - 1);
            }
        }
        
        protected internal override void Clear()
        {
            ClearList();
        }
        
        protected internal int GetCount()
        {
            int result = FList.Count;
            return result;
        }
        
        /// <summary>
        /// Unlike ClearList, this removes an item from the list first and frees it afterwards.
        /// Growing appends blank mappings whose OIDs are unset.
        /// </summary>
        protected internal void SetCount(int Value)
        {
            if (Value < FList.Count)
            {
                while (true)
                {
                    if (!(FList.Count > Value))
                        break;
                    TElPolicyMapping item = FList[FList.Count - 1] as TElPolicyMapping;
                    FList.RemoveAt(FList.Count - 1);
                    object o = item;
                    SBUtils.__Global.FreeAndNil(ref o);
                    item = (TElPolicyMapping)o;
                }
            }
            else
            {
                while (true)
                {
                    if (!(FList.Count < Value))
                        break;
                    FList.Add(new TElPolicyMapping());
                }
            }
        }

        /// <summary>
        /// Always returns the fixed policy-mappings OID. SetOID ignores its argument.
        /// </summary>
        protected internal override byte[] GetOID()
        {
            return (byte[])__Global.SB_CERT_OID_POLICY_MAPPINGS;
        }

        protected internal override void SetOID(byte[] Value)
        {
        }

        /// <summary>
        /// Each element of the outer SEQUENCE must be a SEQUENCE of exactly two OIDs, issuer first
        /// and subject second. Any other shape raises the invalid-extension error.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            base.SetValue(Value);
            var tag = new SBASN1Tree.TElASN1ConstrainedTag();
            try
            {
                if (tag.LoadFromBuffer(Value))
                {
                    if (tag.Count == 1 && tag.GetField(0).CheckType(48, true))
                    {
                        var subtag = tag.GetField(0) as TElASN1ConstrainedTag;
                        int i = 0;
                        // The loop bound reads the count from tag.GetField(0), which is the same
                        // node as subtag.
                        while (i <= (tag.GetField(0) as TElASN1ConstrainedTag).Count - 1)
                        {
                            if (subtag.GetField(i).CheckType(48, true))
                            {
                                var subsubtag = subtag.GetField(i) as TElASN1ConstrainedTag;
                                if (subsubtag.Count == 2 && subsubtag.GetField(0).CheckType(6, false) && subsubtag.GetField(1).CheckType(6, false))
                                {
                                    // Growing Count by one makes SetCount create the new mapping,
                                    // and the indexer then fills it. Example: with 2 mappings
                                    // already present, idx is 2, Count becomes 3, and this[2]
                                    // receives both OIDs.
                                    int idx = this.Count;
                                    this.Count = idx + 1;
                                    this[idx].IssuerDomainPolicy = (subsubtag.GetField(0) as TElASN1SimpleTag).Content;
                                    this[idx].SubjectDomainPolicy = (subsubtag.GetField(1) as TElASN1SimpleTag).Content;
                                }
                                else
                                {
                                    RaiseInvalidExtensionError();
                                }
                            }
                            else
                            {
                                RaiseInvalidExtensionError();
                            }
                            i++;
                        }
                    }
                    else
                    {
                        RaiseInvalidExtensionError();
                    }
                }
                else
                {
                    RaiseInvalidExtensionError();
                }
            }
            finally
            {
                object o = tag;
                SBUtils.__Global.FreeAndNil(ref o);
                tag = (TElASN1ConstrainedTag)o;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TElPolicyMapping GetPolicies(int Index)
        {
            TElPolicyMapping result = FList[Index] as TElPolicyMapping;
            return result;
        }
        
        public TElPolicyMappingsExtension() : base()
        {
            FList = new SBUtils.ArrayList();
        }
        
        public override void Destroy()
        {
            ClearList();
            object o = FList;
            SBUtils.__Global.FreeAndNil(ref o);
            FList = (SBUtils.ArrayList)o;
            base.Destroy();
        }
        
        /// <summary>
        /// Frees the mapping and then removes its slot, so every later mapping moves down by one
        /// index.
        /// </summary>
        public void Remove(int Index)
        {
            TElPolicyMapping item = FList[Index] as TElPolicyMapping;
            object o = item;
            SBUtils.__Global.FreeAndNil(ref o);
            item = (TElPolicyMapping)o;
            FList.RemoveAt(Index);
        }

        public int Count
        {
            get
            {
                int result = GetCount();
                return result;
            }
            set
            {
                SetCount(value);
            }
        }

        [IndexerName("Policies")]
        public TElPolicyMapping this[int Index]
        {
            get
            {
                TElPolicyMapping result = GetPolicies(Index);
                return result;
            }
        }
    }

    /// <summary>
    /// One class serves both subject and issuer alternative names. GetOID chooses between them from
    /// FOID or from the constructor flag, and the names themselves live in FContent.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class TElAlternativeNameExtension : TElCustomExtension
    {
        protected internal TElGeneralNames FContent;
        protected internal Boolean FIssuerAltName;
        
        /// <summary>
        /// The old TElGeneralNames is freed and replaced with an empty one, so FContent is not left
        /// null after Clear.
        /// </summary>
        protected internal override void Clear()
        {
            object o = FContent;
            SBUtils.__Global.FreeAndNil(ref o);
            FContent = (TElGeneralNames)o;
            FContent = new TElGeneralNames();
        }

        /// <summary>
        /// A non-empty FOID takes precedence over the flag. Example: an object built with
        /// IssuerAltName false, after SetOID with the issuer alternative-name OID, returns the
        /// issuer OID.
        /// </summary>
        protected internal override byte[] GetOID()
        {
            byte[] result;
            if ((FOID != null ? (FOID).Length : 0) > 0)
            {
                result = SBUtils.__Global.CloneBuffer(FOID);
            }
            else if (FIssuerAltName)
            {
                result = (byte[])__Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME;
            }
            else
            {
                result = (byte[])__Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME;
            }
            return result;
        }

        /// <summary>
        /// Only the subject or issuer alternative-name OID is stored. Any other value is ignored
        /// and FOID stays as it was.
        /// </summary>
        protected internal override void SetOID(byte[] Value)
        {
            if (SBUtils.__Global.CompareContent(Value, __Global.SB_CERT_OID_SUBJECT_ALTERNATIVE_NAME) ||
                SBUtils.__Global.CompareContent(Value, __Global.SB_CERT_OID_ISSUER_ALTERNATIVE_NAME))
            {
                FOID = SBUtils.__Global.CloneBuffer(Value);
            }
        }

        /// <summary>
        /// The single outer SEQUENCE is handed whole to FContent.LoadFromTag, which parses the
        /// GeneralNames.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            base.SetValue(Value);
            var tag = new TElASN1ConstrainedTag();
            try
            {
                if (tag.LoadFromBuffer(Value))
                {
                    if (tag.Count == 1 && tag.GetField(0).CheckType(48, true))
                    {
                        FContent.LoadFromTag(tag.GetField(0) as TElASN1ConstrainedTag, false);
                    }
                    else
                    {
                        RaiseInvalidExtensionError();
                    }
                }
                else
                {
                    RaiseInvalidExtensionError();
                }
            }
            finally
            {
                object o = tag;
                SBUtils.__Global.FreeAndNil(ref o);
                tag = (TElASN1ConstrainedTag)o;
            }
        }

        /// <summary>
        /// If FValue is non-empty, its CloneBuffer result is returned without consulting FContent,
        /// so edits made to Content do not appear in the result while FValue is set. Only when
        /// FValue is empty is the value encoded from FContent.
        /// </summary>
        protected internal override byte[] GetValue()
        {
            byte[] result = null;
            if ((FValue != null ? (FValue).Length : 0) > 0)
            {
                result = SBUtils.__Global.CloneBuffer(FValue);
            }
            else
            {
                var tag = new TElASN1ConstrainedTag();
                try
                {
                    FContent.SaveToTag(tag);
                    // The first SaveToBuffer call runs with an empty buffer, and the value it puts
                    // in error is used as the length to allocate. The second call writes into a
                    // buffer of that length, and the final SetLength trims the result to the
                    // reported size.
                    int error = 0;
                    tag.SaveToBuffer(ref result, ref error);
                    SBUtils.__Global.SetLength(ref result, error);
                    tag.SaveToBuffer(ref result, ref error);
                    SBUtils.__Global.SetLength(ref result, error);
                }
                finally
                {
                    object o = tag;
                    SBUtils.__Global.FreeAndNil(ref o);
                    tag = (TElASN1ConstrainedTag)o;
                }
            }
            return result;
        }

        /// <summary>
        /// IssuerAltName decides which OID GetOID returns while no FOID has been set.
        /// </summary>
        public TElAlternativeNameExtension(Boolean IssuerAltName) : base()
        {
            FContent = new TElGeneralNames();
            FIssuerAltName = IssuerAltName;
        }
        
        public override void Destroy()
        {
            object o = FContent;
            SBUtils.__Global.FreeAndNil(ref o);
            FContent = (TElGeneralNames)o;
            base.Destroy();
        }
        
        /// <summary>
        /// Returns the live FContent object. Clear and Destroy free this object, so a reference
        /// taken before either call must not be used afterwards.
        /// </summary>
        public TElGeneralNames Content
        {
            get
            {
                return FContent;
            }
        }
    }

    /// <summary>
    /// Holds the cA flag and the pathLenConstraint. Parsing sets PathLenConstraint to -1 when the
    /// path length field is absent.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class TElBasicConstraintsExtension : TElCustomExtension
    {
        protected internal Boolean FCA;
        protected internal int FPathLenConstraint;
        
        protected internal override void Clear()
        {
            FCA = false;
            FPathLenConstraint = 0;
        }

        protected internal override byte[] GetOID()
        {
            return (byte[])__Global.SB_CERT_OID_BASIC_CONSTRAINTS;
        }

        protected internal override void SetOID(byte[] Value)
        {
        }

        /// <summary>
        /// Both fields are reset before parsing, so a value that lacks a field does not keep an
        /// earlier setting.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            base.SetValue(Value);
            FCA = false;
            FPathLenConstraint = 0;
            var tag = new TElASN1ConstrainedTag();
            try
            {
                if (tag.LoadFromBuffer(Value))
                {
                    if (tag.Count == 1 && tag.GetField(0).CheckType(48, true))
                    {
                        int i = 0;
                        byte[] val;
                        // The optional BOOLEAN (tag 1) makes CA true only when its first content
                        // byte is 0xFF. Example: content 0x01 gives false. If the BOOLEAN is
                        // absent, i stays 0 and the INTEGER is looked for in field 0.
                        if ((tag.GetField(0) as TElASN1ConstrainedTag).Count > i && (tag.GetField(0) as TElASN1ConstrainedTag).GetField(i).CheckType(1, false))
                        {
                            val = ((((tag.GetField(0) as TElASN1ConstrainedTag).GetField(i)) as TElASN1SimpleTag).Content);
                            FCA = (val != null ? (val).Length : 0) > 0 && val[0] == 0xFF;
                            i++;
                        }
                        else
                        {
                            FCA = false;
                        }
                        // The optional INTEGER has tag 2. If it is absent, PathLenConstraint is
                        // set to -1.
                        if ((tag.GetField(0) as TElASN1ConstrainedTag).Count > i && (tag.GetField(0) as TElASN1ConstrainedTag).GetField(i).CheckType(2, false))
                        {
                            val = ((((tag.GetField(0) as TElASN1ConstrainedTag).GetField(i)) as TElASN1SimpleTag).Content);
                            FPathLenConstraint = 0;
                            int j = (val != null ? (val).Length : 0);
                            int k = 0;
                            // The content bytes are combined big-endian, starting from the last
                            // byte, and at most the last four bytes are used. Example: content 01
                            // 00 gives 0x00 and then 0x01 shifted by 8, which is 256. A single
                            // byte FF gives 255, because no sign is extended.
                            while (j > 0 && k < 4)
                            {
                                FPathLenConstraint |= (val[j - 1] << (k * 8));
                                j--;
                                k++;
                            }
                        }
                        else
                        {
                            FPathLenConstraint = -1;
                        }
                    }
                    else
                    {
                        RaiseInvalidExtensionError();
                    }
                }
                else
                {
                    RaiseInvalidExtensionError();
                }
            }
            finally
            {
                object o = tag;
                SBUtils.__Global.FreeAndNil(ref o);
                tag = (TElASN1ConstrainedTag)o;
            }
        }

        public Boolean CA
        {
            get
            {
                return FCA;
            }
            set
            {
                FCA = value;
            }
        }

        public int PathLenConstraint
        {
            get
            {
                return FPathLenConstraint;
            }
            set
            {
                FPathLenConstraint = value;
            }
        }
        
        public TElBasicConstraintsExtension() : base()
        {
        }
    }

    /// <summary>
    /// One GeneralSubtree: a base GeneralName plus a minimum and a maximum. HandleTagList fills
    /// these.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class TElNameConstraint : SBUtils.TSBDisposableBase
    {
        /// <summary>
        /// Created in the constructor and freed in Destroy. Base exposes this same object for
        /// editing in place.
        /// </summary>
        protected internal TElGeneralName FBase;
        protected internal int FMinimum;
        /// <summary>
        /// Stays at its default of 0 when the parsed subtree has no maximum field, so an absent
        /// maximum and an explicit 0 cannot be told apart.
        /// </summary>
        protected internal int FMaximum;
        
        public TElNameConstraint() : base()
        {
            FBase = new TElGeneralName();
        }
        
        public override void Destroy()
        {
            object o = FBase;
            SBUtils.__Global.FreeAndNil(ref o);
            FBase = (TElGeneralName)o;
            base.Destroy();
        }
        
        public TElGeneralName Base
        {
            get
            {
                return FBase;
            }
        }
        
        public int Minimum
        {
            get
            {
                return FMinimum;
            }
            set
            {
                FMinimum = value;
            }
        }
        
        public int Maximum
        {
            get
            {
                return FMaximum;
            }
            set
            {
                FMaximum = value;
            }
        }
    }

    /// <summary>
    /// Holds the permitted and excluded subtrees in two separately owned lists. Each has its own
    /// count, removal method and accessor.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class TElNameConstraintsExtension : TElCustomExtension
    {
        protected internal SBUtils.ArrayList FPermittedList;
        protected internal SBUtils.ArrayList FExcludedList;
        
        protected internal override void Clear()
        {
            ClearList();
        }
        
        /// <summary>
        /// Empties the permitted list first and then the excluded list, freeing each entry before
        /// removing it.
        /// </summary>
        protected internal void ClearList()
        {
            while (true)
            {
                if (!(FPermittedList.Count > 0))
                    break;
                (FPermittedList[FPermittedList.Count - 1] as TElNameConstraint).Free();
                FPermittedList.RemoveAt(FPermittedList.Count - 1);
            }
            while (true)
            {
                if (!(FExcludedList.Count > 0))
                    break;
                (FExcludedList[FExcludedList.Count - 1] as TElNameConstraint).Free();
                FExcludedList.RemoveAt(FExcludedList.Count - 1);
            }
        }

        protected internal int GetPermittedCount()
        {
            int result = FPermittedList.Count;
            return result;
        }

        protected internal int GetExcludedCount()
        {
            int result = FExcludedList.Count;
            return result;
        }
        
        /// <summary>
        /// Follows the same resize rule as SetExcludedCount below: shrinking frees tail entries,
        /// and growing appends blank TElNameConstraint objects.
        /// </summary>
        protected internal void SetPermittedCount(int Value)
        {
            if (Value < FPermittedList.Count)
            {
                while (true)
                {
                    if (!(FPermittedList.Count > Value))
                        break;
                    TElNameConstraint item = FPermittedList[FPermittedList.Count - 1] as TElNameConstraint;
                    FPermittedList.RemoveAt(FPermittedList.Count - 1);
                    object o = item;
                    SBUtils.__Global.FreeAndNil(ref o);
                    item = (TElNameConstraint)o;
                }
            }
            else
            {
                while (true)
                {
                    if (!(FPermittedList.Count < Value))
                        break;
                    FPermittedList.Add(new TElNameConstraint());
                }
            }
        }
        
        protected internal void SetExcludedCount(int Value)
        {
            if (Value < FExcludedList.Count)
            {
                while (true)
                {
                    if (!(FExcludedList.Count > Value))
                        break;
                    TElNameConstraint item = FExcludedList[FExcludedList.Count - 1] as TElNameConstraint;
                    FExcludedList.RemoveAt(FExcludedList.Count - 1);
                    object o = item;
                    SBUtils.__Global.FreeAndNil(ref o);
                    item = (TElNameConstraint)o;
                }
            }
            else
            {
                while (true)
                {
                    if (!(FExcludedList.Count < Value))
                        break;
                    FExcludedList.Add(new TElNameConstraint());
                }
            }
        }

        /// <summary>
        /// Always returns the fixed name-constraints OID. SetOID ignores its argument.
        /// </summary>
        protected internal override byte[] GetOID()
        {
            return (byte[])__Global.SB_CERT_OID_NAME_CONSTRAINTS;
        }

        protected internal override void SetOID(byte[] Value)
        {
        }

        /// <summary>
        /// Inside the outer SEQUENCE, [0] (0xA0) holds the permitted subtrees and [1] (0xA1) the
        /// excluded ones. Both are optional, and any further fields are ignored.
        /// </summary>
        protected internal override void SetValue(byte[] Value)
        {
            base.SetValue(Value);
            var tag = new TElASN1ConstrainedTag();
            try
            {
                if (tag.LoadFromBuffer(Value))
                {
                    if (tag.Count == 1 && tag.GetField(0).CheckType(48, true))
                    {
                        var subtag = tag.GetField(0) as TElASN1ConstrainedTag;
                        int i = 0;
                        if (i < subtag.Count && subtag.GetField(i).CheckType(0xA0, true))
                        {
                            HandleTagList(subtag.GetField(i) as TElASN1ConstrainedTag, FPermittedList);
                            i++;
                        }
                        // i has moved past [0] only if that field was present. Example: a SEQUENCE
                        // holding only [1] leaves i at 0, and this check then matches field 0.
                        if (i < subtag.Count && subtag.GetField(i).CheckType(0xA1, true))
                        {
                            HandleTagList(subtag.GetField(i) as TElASN1ConstrainedTag, FExcludedList);
                        }
                    }
                    else
                    {
                        RaiseInvalidExtensionError();
                    }
                }
                else
                {
                    RaiseInvalidExtensionError();
                }
            }
            finally
            {
                object o = tag;
                SBUtils.__Global.FreeAndNil(ref o);
                tag = (TElASN1ConstrainedTag)o;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TElNameConstraint GetPermittedSubtrees(int Index)
        {
            TElNameConstraint result = FPermittedList[Index] as TElNameConstraint;
            return result;
        }
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public TElNameConstraint GetExcludedSubtrees(int Index)
        {
            TElNameConstraint result = FExcludedList[Index] as TElNameConstraint;
            return result;
        }
        
        public TElNameConstraintsExtension() : base()
        {
            FPermittedList = new SBUtils.ArrayList();
            FExcludedList = new SBUtils.ArrayList();
        }
        
        public override void Destroy()
        {
            ClearList();
            object o = FPermittedList;
            SBUtils.__Global.FreeAndNil(ref o);
            FPermittedList = (SBUtils.ArrayList)o;
            o = FExcludedList;
            SBUtils.__Global.FreeAndNil(ref o);
            FExcludedList = (SBUtils.ArrayList)o;
            base.Destroy();
        }
        
        public void RemovePermitted(int Index)
        {
            (FPermittedList[Index] as TElNameConstraint).Free();
            FPermittedList.RemoveAt(Index);
        }
        
        public void RemoveExcluded(int Index)
        {
            (FExcludedList[Index] as TElNameConstraint).Free();
            FExcludedList.RemoveAt(Index);
        }
        
        /// <summary>
        /// The default indexer reaches only the permitted subtrees. Excluded entries are read
        /// through get_ExcludedSubtrees below.
        /// </summary>
        [IndexerName("PermittedSubtrees")]
        public TElNameConstraint this[int Index]
        {
            get
            {
                TElNameConstraint result = GetPermittedSubtrees(Index);
                return result;
            }
        }
        
        /// <summary>
        /// Marked SpecialName, so it carries the getter name of an indexed ExcludedSubtrees
        /// property next to the PermittedSubtrees indexer.
        /// </summary>
        [SpecialName]
        public TElNameConstraint get_ExcludedSubtrees(int Index)
        {
            TElNameConstraint result = GetExcludedSubtrees(Index);
            return result;
        }
        
        public int PermittedCount
        {
            get
            {
                int result = GetPermittedCount();
                return result;
            }
            set
            {
                SetPermittedCount(value);
            }
        }
        
        public int ExcludedCount
        {
            get
            {
                int result = GetExcludedCount();
                return result;
            }
            set
            {
                SetExcludedCount(value);
            }
        }
        
        /// <summary>
        /// Appends one TElNameConstraint to List for each GeneralSubtree SEQUENCE in Tag. Any other
        /// element raises the invalid-extension error.
        /// </summary>
        private void HandleTagList(SBASN1Tree.TElASN1ConstrainedTag Tag, SBUtils.ArrayList List)
        {
            int i = 0;
            while (i <= Tag.Count - 1)
            {
                if (Tag.GetField(i).CheckType(48, true))
                {
                    // The entry is appended before its fields are read. An empty subtree SEQUENCE
                    // therefore still adds an entry, with its base unset and its minimum and
                    // maximum left at 0.
                    int idx = List.Add(new TElNameConstraint());
                    var subtag = Tag.GetField(i) as TElASN1ConstrainedTag;
                    int n = 0;
                    if (n < subtag.Count)
                    {
                        (List[idx] as TElNameConstraint).FBase.LoadFromTag(subtag.GetField(n));
                        n++;
                        // Tag 128 is a context-specific primitive [0], which carries the minimum.
                        // When it is absent, the minimum is set to 0.
                        if (n < subtag.Count && subtag.GetField(n).CheckType(128, false))
                        {
                            (List[idx] as TElNameConstraint).FMinimum = SBASN1Tree.__Global.ASN1ReadInteger((subtag.GetField(n) as TElASN1SimpleTag));
                            n++;
                        }
                        else
                        {
                            (List[idx] as TElNameConstraint).FMinimum = 0;
                        }
                        // Tag 129 is a context-specific primitive [1], which carries the maximum.
                        // When the minimum is absent, n is still 1, so the maximum is looked for
                        // right after the base.
                        if (n < subtag.Count && subtag.GetField(n).CheckType(129, false))
                        {
                            (List[idx] as TElNameConstraint).FMaximum = SBASN1Tree.__Global.ASN1ReadInteger((subtag.GetField(n) as TElASN1SimpleTag));
                        }
                    }
                }
                else
                {
                    // Entries appended for earlier elements are not removed here.
                    RaiseInvalidExtensionError();
                }
                i++;
            }
        }
    }
}
