/*
 * Holds one object for each of a fixed set of certificate extensions, plus a growable list of
 * generic TElCustomExtension objects for any others. The typed objects are created in the
 * constructor and live until Destroy. ClearExtensions resets them through their own Clear methods
 * instead of replacing them, and it frees and removes every list entry. The list is sized through
 * OtherCount, which either adds blank entries or frees entries from the end. Entries are read
 * through the OtherExtensions indexer and removed one at a time by RemoveOther. Each path that
 * takes an entry out of the list also frees it, so the list owns its contents.
 */
using System;
using SBUtils;

namespace SBX509Ext
{
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class TElCertificateExtensions : TSBDisposableBase
    {
        protected internal TElAuthorityKeyIdentifierExtension FAuthorityKeyIdentifier;
        protected internal TElSubjectKeyIdentifierExtension FSubjectKeyIdentifier;
        protected internal TElKeyUsageExtension FKeyUsage;
        protected internal TElPrivateKeyUsagePeriodExtension FPrivateKeyUsagePeriod;
        protected internal TElCertificatePoliciesExtension FCertificatePolicies;
        protected internal TElPolicyMappingsExtension FPolicyMappings;
        protected internal TElAlternativeNameExtension FSubjectAlternativeName;
        protected internal TElAlternativeNameExtension FIssuerAlternativeName;
        protected internal TElBasicConstraintsExtension FBasicConstraints;
        protected internal TElNameConstraintsExtension FNameConstraints;
        protected internal TElPolicyConstraintsExtension FPolicyConstraints;
        protected internal TElExtendedKeyUsageExtension FExtendedKeyUsage;
        protected internal TElCRLDistributionPointsExtension FCRLDistributionPoints;
        protected internal TElAuthorityInformationAccessExtension FAuthorityInformationAccess;
        protected internal TElNetscapeCertTypeExtension FNetscapeCertType;
        protected internal TElNetscapeComment FNetscapeComment;
        protected internal TElNetscapeCAPolicy FNetscapeCAPolicy;
        protected internal TElNetscapeCARevokeURL FNetscapeCARevokeURL;
        protected internal TElNetscapeRevokeURL FNetscapeRevokeURL;
        protected internal TElNetscapeServerName FNetscapeServerName;
        protected internal TElNetscapeBaseURL FNetscapeBaseURL;
        protected internal TElNetscapeRenewalURL FNetscapeRenewalURL;
        protected internal TElCommonName FCommonName;
        protected internal TElSubjectDirectoryAttributesExtension FSubjectDirectoryAttributes;
        /// <summary>
        /// A plain integer, exposed through Included. Within this class, only ClearExtensions
        /// changes it, setting it back to 0.
        /// </summary>
        protected internal int FIncluded;
        /// <summary>
        /// The ArrayList is untyped, so every read casts with `as`. An entry that is not a
        /// TElCustomExtension would therefore come back as null rather than throw.
        /// </summary>
        protected internal ArrayList FOtherList;

        /// <summary>
        /// FreeAndNil takes a `ref object`, and a typed field cannot be passed to that parameter
        /// directly. The field is copied into an object local, handed to FreeAndNil, and the local
        /// is cast back into the field. The field therefore ends up holding whatever FreeAndNil
        /// left in the reference.
        /// </summary>
        private static void FreeField<T>(ref T field) where T : class
        {
            object obj = field;
            SBUtils.__Global.FreeAndNil(ref obj);
            field = (T)obj;
        }

        protected internal void ClearOtherList()
        {
            // Repeatedly takes the first entry until the list is empty, so an already empty list
            // is left untouched. Each entry is removed before it is freed, so the list never holds
            // an object that has already been freed.
            while (FOtherList.Count > 0)
            {
                TElCustomExtension obj = FOtherList[0] as TElCustomExtension;
                FOtherList.RemoveAt(0);
                FreeField(ref obj);
            }
        }

        protected internal int GetOtherCount()
        {
            int result = FOtherList.Count;
            return result;
        }

        /// <summary>
        /// Moves the list to exactly Value entries. For example, a count of 3 with Value 1 frees
        /// index 2 and then index 1, while a count of 1 with Value 3 appends two new blank
        /// TElCustomExtension objects. An equal count changes nothing.
        /// </summary>
        protected internal void SetOtherCount(int Value)
        {
            if (Value < FOtherList.Count)
            {
                while (FOtherList.Count > Value)
                {
                    // Shrinking works from the end, so the entries that survive keep their
                    // indexes.
                    TElCustomExtension obj = FOtherList[FOtherList.Count - 1] as TElCustomExtension;
                    FOtherList.RemoveAt(FOtherList.Count - 1);
                    FreeField(ref obj);
                }
            }
            else if (Value > FOtherList.Count)
            {
                while (FOtherList.Count < Value)
                    FOtherList.Add(new TElCustomExtension());
            }
        }

        /// <summary>
        /// Hidden from editor member lists; the OtherExtensions indexer forwards to it. There is no
        /// range check here, so an out-of-range Index makes the ArrayList indexer throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public TElCustomExtension GetOtherExtensions(int Index)
        {
            TElCustomExtension result = FOtherList[Index] as TElCustomExtension;
            return result;
        }

        /// <summary>
        /// Every typed field gets its own fresh instance. Because of this, the getters return
        /// non-null objects right after construction, and ClearExtensions can call Clear on each
        /// field without a null check.
        /// </summary>
        public TElCertificateExtensions() : base()
        {
            FAuthorityKeyIdentifier = new TElAuthorityKeyIdentifierExtension();
            FSubjectKeyIdentifier = new TElSubjectKeyIdentifierExtension();
            FKeyUsage = new TElKeyUsageExtension();
            FPrivateKeyUsagePeriod = new TElPrivateKeyUsagePeriodExtension();
            // The subject and issuer alternative-name fields share one type, and the constructor
            // argument, false here and true on the next line, is the only thing that sets them
            // apart.
            FSubjectAlternativeName = new TElAlternativeNameExtension(false);
            FIssuerAlternativeName = new TElAlternativeNameExtension(true);
            FBasicConstraints = new TElBasicConstraintsExtension();
            FExtendedKeyUsage = new TElExtendedKeyUsageExtension();
            FPolicyMappings = new TElPolicyMappingsExtension();
            FNameConstraints = new TElNameConstraintsExtension();
            FPolicyConstraints = new TElPolicyConstraintsExtension();
            FCertificatePolicies = new TElCertificatePoliciesExtension();
            FCRLDistributionPoints = new TElCRLDistributionPointsExtension();
            FAuthorityInformationAccess = new TElAuthorityInformationAccessExtension();
            FNetscapeCertType = new TElNetscapeCertTypeExtension();
            FNetscapeCAPolicy = new TElNetscapeCAPolicy();
            FNetscapeCARevokeURL = new TElNetscapeCARevokeURL();
            FNetscapeRevokeURL = new TElNetscapeRevokeURL();
            FNetscapeServerName = new TElNetscapeServerName();
            FNetscapeBaseURL = new TElNetscapeBaseURL();
            FNetscapeRenewalURL = new TElNetscapeRenewalURL();
            FNetscapeComment = new TElNetscapeComment();
            FCommonName = new TElCommonName();
            FSubjectDirectoryAttributes = new TElSubjectDirectoryAttributesExtension();
            FOtherList = new ArrayList();
        }

        /// <summary>
        /// Frees every typed field, then the list entries, then the list itself, and finally calls
        /// the base Destroy. ClearOtherList must run before FOtherList is freed, because it reads
        /// the list. Each field is freed in whatever state it is in at this point, so an object
        /// assigned through a property setter becomes owned by this instance and is freed here.
        /// </summary>
        public override void Destroy()
        {
            var thisObj = this;
            FreeField(ref FAuthorityKeyIdentifier);
            FreeField(ref FKeyUsage);
            FreeField(ref FPrivateKeyUsagePeriod);
            FreeField(ref FSubjectAlternativeName);
            FreeField(ref FIssuerAlternativeName);
            FreeField(ref FBasicConstraints);
            FreeField(ref FExtendedKeyUsage);
            FreeField(ref FPolicyMappings);
            FreeField(ref FNameConstraints);
            FreeField(ref FPolicyConstraints);
            FreeField(ref FSubjectKeyIdentifier);
            FreeField(ref FCertificatePolicies);
            FreeField(ref FCRLDistributionPoints);
            FreeField(ref FAuthorityInformationAccess);
            FreeField(ref FNetscapeCertType);
            FreeField(ref FNetscapeCAPolicy);
            FreeField(ref FNetscapeCARevokeURL);
            FreeField(ref FNetscapeRevokeURL);
            FreeField(ref FNetscapeServerName);
            FreeField(ref FNetscapeBaseURL);
            FreeField(ref FNetscapeRenewalURL);
            FreeField(ref FNetscapeComment);
            FreeField(ref FCommonName);
            FreeField(ref FSubjectDirectoryAttributes);
            thisObj.ClearOtherList();
            FreeField(ref FOtherList);
            base.Destroy();
        }

        /// <summary>
        /// Returns false and frees nothing when Index is at or beyond the count; for example, Index
        /// 2 on a two-entry list returns false. Only the upper bound is checked, so a negative
        /// Index gets past the check and the ArrayList lookup throws.
        /// </summary>
        public bool RemoveOther(int Index)
        {
            bool result;
            if (Index < FOtherList.Count)
            {
                ((TElCustomExtension)FOtherList[Index]).Free();
                // Removing an entry shifts every later entry down by one, so indexes saved before
                // the call point one place too far for those entries.
                FOtherList.RemoveAt(Index);
                result = true;
            }
            else
                result = false;
            return result;
        }

        /// <summary>
        /// The typed objects are kept and only cleared, so references to them obtained earlier
        /// through the getters stay valid and see the emptied state. The list entries, however, are
        /// freed, so anything read earlier through the indexer must not be used afterwards.
        /// </summary>
        public void ClearExtensions()
        {
            var thisObj = this;
            FAuthorityKeyIdentifier.Clear();
            FSubjectKeyIdentifier.Clear();
            FKeyUsage.Clear();
            FPrivateKeyUsagePeriod.Clear();
            FCertificatePolicies.Clear();
            FPolicyMappings.Clear();
            FSubjectAlternativeName.Clear();
            FIssuerAlternativeName.Clear();
            FBasicConstraints.Clear();
            FNameConstraints.Clear();
            FPolicyConstraints.Clear();
            FExtendedKeyUsage.Clear();
            FCRLDistributionPoints.Clear();
            FAuthorityInformationAccess.Clear();
            FNetscapeCertType.Clear();
            FNetscapeComment.Clear();
            FNetscapeCAPolicy.Clear();
            FNetscapeCARevokeURL.Clear();
            FNetscapeRevokeURL.Clear();
            FNetscapeServerName.Clear();
            FNetscapeBaseURL.Clear();
            FNetscapeRenewalURL.Clear();
            FCommonName.Clear();
            FSubjectDirectoryAttributes.Clear();
            thisObj.ClearOtherList();
            // Resets Included together with the extension contents.
            FIncluded = 0;
        }

        public TElAuthorityKeyIdentifierExtension AuthorityKeyIdentifier
        {
            get { return FAuthorityKeyIdentifier; }
        }

        public TElSubjectKeyIdentifierExtension SubjectKeyIdentifier
        {
            get { return FSubjectKeyIdentifier; }
        }

        /// <summary>
        /// The setter just swaps the reference, and Destroy later frees whatever object the field
        /// holds at that time.
        /// </summary>
        public TElKeyUsageExtension KeyUsage
        {
            get { return FKeyUsage; }
            set { FKeyUsage = value; }
        }

        public TElPrivateKeyUsagePeriodExtension PrivateKeyUsagePeriod
        {
            get { return FPrivateKeyUsagePeriod; }
            set { FPrivateKeyUsagePeriod = value; }
        }

        public TElCertificatePoliciesExtension CertificatePolicies
        {
            get { return FCertificatePolicies; }
        }

        public TElPolicyMappingsExtension PolicyMappings
        {
            get { return FPolicyMappings; }
            set { FPolicyMappings = value; }
        }

        public TElAlternativeNameExtension SubjectAlternativeName
        {
            get { return FSubjectAlternativeName; }
            set { FSubjectAlternativeName = value; }
        }

        public TElAlternativeNameExtension IssuerAlternativeName
        {
            get { return FIssuerAlternativeName; }
            set { FIssuerAlternativeName = value; }
        }

        public TElBasicConstraintsExtension BasicConstraints
        {
            get { return FBasicConstraints; }
            set { FBasicConstraints = value; }
        }

        public TElNameConstraintsExtension NameConstraints
        {
            get { return FNameConstraints; }
        }

        public TElPolicyConstraintsExtension PolicyConstraints
        {
            get { return FPolicyConstraints; }
            set { FPolicyConstraints = value; }
        }

        public TElExtendedKeyUsageExtension ExtendedKeyUsage
        {
            get { return FExtendedKeyUsage; }
        }

        public TElCRLDistributionPointsExtension CRLDistributionPoints
        {
            get { return FCRLDistributionPoints; }
        }

        public TElAuthorityInformationAccessExtension AuthorityInformationAccess
        {
            get { return FAuthorityInformationAccess; }
        }

        public TElNetscapeCertTypeExtension NetscapeCertType
        {
            get { return FNetscapeCertType; }
            set { FNetscapeCertType = value; }
        }

        public TElNetscapeComment NetscapeComment
        {
            get { return FNetscapeComment; }
            set { FNetscapeComment = value; }
        }

        public TElNetscapeBaseURL NetscapeBaseURL
        {
            get { return FNetscapeBaseURL; }
            set { FNetscapeBaseURL = value; }
        }

        public TElNetscapeRevokeURL NetscapeRevokeURL
        {
            get { return FNetscapeRevokeURL; }
            set { FNetscapeRevokeURL = value; }
        }

        public TElNetscapeCARevokeURL NetscapeCARevokeURL
        {
            get { return FNetscapeCARevokeURL; }
            set { FNetscapeCARevokeURL = value; }
        }

        public TElNetscapeRenewalURL NetscapeRenewalURL
        {
            get { return FNetscapeRenewalURL; }
            set { FNetscapeRenewalURL = value; }
        }

        public TElNetscapeCAPolicy NetscapeCAPolicy
        {
            get { return FNetscapeCAPolicy; }
            set { FNetscapeCAPolicy = value; }
        }

        public TElNetscapeServerName NetscapeServerName
        {
            get { return FNetscapeServerName; }
            set { FNetscapeServerName = value; }
        }

        public TElCommonName CommonName
        {
            get { return FCommonName; }
            set { FCommonName = value; }
        }

        public TElSubjectDirectoryAttributesExtension SubjectDirectoryAttributes
        {
            get { return FSubjectDirectoryAttributes; }
        }

        /// <summary>
        /// IndexerName gives this indexer the name OtherExtensions for .NET languages that use
        /// named indexed properties. It is read-only, and the list size is changed through
        /// OtherCount instead.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("OtherExtensions")]
        public TElCustomExtension this[int Index]
        {
            get
            {
                var thisObj = this;
                TElCustomExtension result = thisObj.GetOtherExtensions(Index);
                return result;
            }
        }

        /// <summary>
        /// Setting this property both grows and shrinks the list. Growing adds blank
        /// TElCustomExtension objects, and shrinking frees the entries it cuts off the end.
        /// </summary>
        public int OtherCount
        {
            get
            {
                var thisObj = this;
                int result = thisObj.GetOtherCount();
                return result;
            }
            set
            {
                var thisObj = this;
                thisObj.SetOtherCount(value);
            }
        }

        /// <summary>
        /// Read and written directly, with no checks. ClearExtensions is the only member in this
        /// class that changes the stored value apart from this setter.
        /// </summary>
        public int Included
        {
            get { return FIncluded; }
            set { FIncluded = value; }
        }
    }
}
