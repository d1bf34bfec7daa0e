/*
 * Finds and stores X.509 certificates. TElCertificateLookup walks a TElCustomCertStorage from just
 * after the last certificate it examined, tests each one against the checks enabled by the
 * Criteria bits, and returns the index of the next match or -1. Its position lives in FLastIndex,
 * so calling FindNext repeatedly returns successive matches, and setting Criteria starts the scan
 * over. TElMemoryCertStorage keeps its own clones of added certificates in a disposable list,
 * reads and writes that list under the FSharedResource lock, and sets FRebuildChains whenever the
 * contents change. The two exception classes extend the library's base error, the second deriving
 * from the first.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using SBUtils;
using SBASN1Tree;
using SBASN1;
using SBConstants;
using SBTypes;
using SBRDN;
using SBX509;
using SBStringList;
using SBHashFunction;
using SBPublicKeyCrypto;
using SBRSA;
using SBMessages;
using SBCustomCertStorage;
using static SBUtils.__Global;
namespace SBCustomCertStorage
{
	/// <summary>
	/// Holds search criteria and a scan position. A caller sets the criteria, then calls FindNext
	/// until it returns -1.
	/// </summary>
	public class TElCertificateLookup : TSBControlBase
	{
		/// <summary>
		/// Bitmask of enabled checks: 1 issuer, 2 subject, 4 validity dates, 8 public key
		/// algorithm, 0x10 signature algorithm, 0x20 key size, 0x40 authority key id, 0x80 subject
		/// key id, 0x100 key usage, 0x200 e-mail, 0x400 serial number, 0x800 public key hash,
		/// 0x1000 certificate hash.
		/// </summary>
		private int FCriteria;
		/// <summary>
		/// Bit 1 selects strict rather than nonstrict RDN comparison, bit 2 requires every enabled
		/// check to pass instead of any one, and bit 4 compares RDNs as strings.
		/// </summary>
		private short FOptions;
		private TElRelativeDistinguishedName FIssuerRDN;
		private TElRelativeDistinguishedName FSubjectRDN;
		private DateTime FValidFrom;
		private DateTime FValidTo;
		private int FPublicKeyAlgorithm;
		private int FSignatureAlgorithm;
		private int FPublicKeySizeMin;
		private int FPublicKeySizeMax;
		private byte[] FAuthorityKeyIdentifier;
		private byte[] FSubjectKeyIdentifier;
		private int FKeyUsage;
		private TElStringList FEmailAddresses;
		private byte[] FSerialNumber;
		private byte[] FPublicKeyHash;
		private int FPublicKeyHashAlgorithm;
		private byte[] FCertificateHash;
		private int FCertificateHashAlgorithm;
		/// <summary>
		/// Values 1 to 7 select one of the date comparisons in FindNext. Any other value makes the
		/// date check pass for every certificate.
		/// </summary>
		private short FDateLookupOptions;
		private TSBKeySizeLookupOption FKeySizeLookupOption;
		private short FKeyUsageLookupOptions;
		
		/// <summary>
		/// Index of the last certificate examined. -1 makes the next scan start at index 0.
		/// </summary>
		protected internal int FLastIndex;
		
		/// <summary>
		/// Tests certificates from FLastIndex + 1 onward. A certificate matches when Res ends up
		/// true, and returns -1 once the storage is exhausted. With no criteria bits set, Res stays
		/// false and nothing ever matches.
		/// </summary>
		protected internal virtual	int FindNext(TElCustomCertStorage Storage)
		{
			int result;
			CheckLicenseKey();
			int i = FLastIndex + 1;
			result = -1;
			while (i < Storage.Count)
			{
				// FLastIndex is updated before any test, so a certificate rejected here is not
				// examined again on the next call.
				FLastIndex = i;
				TElX509Certificate Cert = Storage[i];
				bool Res = false;
				bool Matched;
				i++;
				if ((1 & FCriteria) == 1)
				{
					if ((4 & FOptions) == 4)
					{
						if ((1 & FOptions) == 1)
						{
							Matched = SBRDN.__Global.CompareRDNAsStrings(FIssuerRDN, Cert.IssuerRDN);
						}
						else
						{
							Matched = SBRDN.__Global.NonstrictCompareRDNAsStrings(FIssuerRDN, Cert.IssuerRDN);
						}
					}
					else
					{
						if ((1 & FOptions) == 1)
						{
							Matched = SBRDN.__Global.CompareRDN(FIssuerRDN, Cert.IssuerRDN);
						}
						else
						{
							Matched = SBRDN.__Global.NonstrictCompareRDN(FIssuerRDN, Cert.IssuerRDN);
						}
					}
					// With option bit 2 (match all), one failing check rejects the certificate and
					// skips the remaining checks.
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					// Without option bit 2, checks are OR-ed: one passing check is enough for a
					// match.
					Res = Res || Matched;
				}
				if ((2 & FCriteria) == 2)
				{
					if ((4 & FOptions) == 4)
					{
						if ((1 & FOptions) == 1)
						{
							Matched = SBRDN.__Global.CompareRDNAsStrings(FSubjectRDN, Cert.SubjectRDN);
						}
						else
						{
							Matched = SBRDN.__Global.NonstrictCompareRDNAsStrings(FSubjectRDN, Cert.SubjectRDN);
						}
					}
					else
					{
						if ((1 & FOptions) == 1)
						{
							Matched = SBRDN.__Global.CompareRDN(FSubjectRDN, Cert.SubjectRDN);
						}
						else
						{
							Matched = SBRDN.__Global.NonstrictCompareRDN(FSubjectRDN, Cert.SubjectRDN);
						}
					}
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					Res = Res || Matched;
				}
				if ((4 & FCriteria) == 4)
				{
					// Each option compares the certificate's validity period with ValidFrom and
					// ValidTo. For example, with option 5, a certificate valid from day 10 to day
					// 20 matches ValidFrom = day 15, because 10 <= 15 and 20 >= 15.
					if (FDateLookupOptions == 1)
					{
						Matched = Cert.ValidFrom <= FValidFrom && Cert.ValidTo <= FValidFrom;
					}
					else
					{
						if (FDateLookupOptions == 5)
						{
							Matched = Cert.ValidFrom <= FValidFrom && Cert.ValidTo >= FValidFrom;
						}
						else
						{
							if (FDateLookupOptions == 7)
							{
								Matched = Cert.ValidFrom <= FValidFrom && Cert.ValidTo >= FValidTo;
							}
							else
							{
								if (FDateLookupOptions == 6)
								{
									Matched = Cert.ValidFrom >= FValidFrom && Cert.ValidTo >= FValidTo;
								}
								else
								{
									if (FDateLookupOptions == 4)
									{
										Matched = Cert.ValidFrom >= FValidFrom && Cert.ValidTo <= FValidTo;
									}
									else
									{
										if (FDateLookupOptions == 3)
										{
											// Option 3 matches a certificate whose period ends no
											// later than ValidFrom or starts no earlier than
											// ValidTo.
											Matched = Cert.ValidTo <= FValidFrom || Cert.ValidFrom >= FValidTo;
										}
										else
										{
											if (FDateLookupOptions == 2)
											{
												Matched = Cert.ValidFrom >= FValidTo && Cert.ValidTo >= FValidTo;
											}
											else
											{
												Matched = true;
											}
										}
									}
								}
							}
						}
					}
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					Res = Res || Matched;
				}
				if ((8 & FCriteria) == 8)
				{
					Matched = Cert.PublicKeyAlgorithm == FPublicKeyAlgorithm;
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					Res = Res || Matched;
				}
				if ((0x10 & FCriteria) == 16)
				{
					Matched = Cert.SignatureAlgorithm == FSignatureAlgorithm;
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					Res = Res || Matched;
				}
				if ((0x20 & FCriteria) == 32)
				{
					// ksLessThanEqual compares against PublicKeySizeMin and ksGreaterThanEqual
					// against PublicKeySizeMax. ksEquealBetween checks the inclusive range: Min
					// 1024 and Max 2048 accept a 2048-bit key. Any other option never matches.
					if (FKeySizeLookupOption == TSBKeySizeLookupOption.ksLessThanEqual)
					{
						Matched = Cert.GetPublicKeySize() <= FPublicKeySizeMin;
					}
					else
					{
						if (FKeySizeLookupOption == TSBKeySizeLookupOption.ksGreaterThanEqual)
						{
							Matched = Cert.GetPublicKeySize() >= FPublicKeySizeMax;
						}
						else
						{
							if (FKeySizeLookupOption == TSBKeySizeLookupOption.ksEquealBetween)
							{
								Matched = Cert.GetPublicKeySize() <= FPublicKeySizeMax && Cert.GetPublicKeySize() >= FPublicKeySizeMin;
							}
							else
							{
								Matched = false;
							}
						}
					}
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					Res = Res || Matched;
				}
				if ((0x40 & FCriteria) == 64)
				{
					// Bit 1 of Extensions.Included must be set, meaning the certificate carries
					// the extension, before its key identifier is compared.
					Matched = (1 & Cert.Extensions.Included) == 1 && CompareBufferType(FAuthorityKeyIdentifier, Cert.Extensions.AuthorityKeyIdentifier.KeyIdentifier);
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					Res = Res || Matched;
				}
				if ((0x80 & FCriteria) == 128)
				{
					Matched = (2 & Cert.Extensions.Included) == 2 && CompareBufferType(FSubjectKeyIdentifier, Cert.Extensions.SubjectKeyIdentifier.KeyIdentifier);
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					Res = Res || Matched;
				}
				if ((0x100 & FCriteria) == 256)
				{
					// In this mode every term is AND-ed, so the check passes only when all nine
					// usage bits are requested in KeyUsage and all nine are set in the
					// certificate.
					if ((1 & FKeyUsageLookupOptions) == 1)
					{
						Matched = (4 & Cert.Extensions.Included) == 4 && (1 & FKeyUsage) == 1 && Cert.Extensions.KeyUsage.DigitalSignature && (2 & FKeyUsage) == 2 && Cert.Extensions.KeyUsage.NonRepudiation && (4 & FKeyUsage) == 4 && Cert.Extensions.KeyUsage.KeyEncipherment && (8 & FKeyUsage) == 8 && Cert.Extensions.KeyUsage.DataEncipherment && (0x10 & FKeyUsage) == 16 && Cert.Extensions.KeyUsage.KeyAgreement && (0x20 & FKeyUsage) == 32 && Cert.Extensions.KeyUsage.KeyCertSign && (0x40 & FKeyUsage) == 64 && Cert.Extensions.KeyUsage.CRLSign && (0x80 & FKeyUsage) == 128 && Cert.Extensions.KeyUsage.EncipherOnly && (0x100 & FKeyUsage) == 256 && Cert.Extensions.KeyUsage.DecipherOnly;
					}
					else
					{
						// Otherwise it is enough for any requested usage to be present in the
						// certificate.
						Matched = (4 & Cert.Extensions.Included) == 4 && (1 & FKeyUsage) == 1 && Cert.Extensions.KeyUsage.DigitalSignature || (2 & FKeyUsage) == 2 && Cert.Extensions.KeyUsage.NonRepudiation || (4 & FKeyUsage) == 4 && Cert.Extensions.KeyUsage.KeyEncipherment || (8 & FKeyUsage) == 8 && Cert.Extensions.KeyUsage.DataEncipherment || (0x10 & FKeyUsage) == 16 && Cert.Extensions.KeyUsage.KeyAgreement || (0x20 & FKeyUsage) == 32 && Cert.Extensions.KeyUsage.KeyCertSign || (0x40 & FKeyUsage) == 64 && Cert.Extensions.KeyUsage.CRLSign || (0x80 & FKeyUsage) == 128 && Cert.Extensions.KeyUsage.EncipherOnly || (0x100 & FKeyUsage) == 256 && Cert.Extensions.KeyUsage.DecipherOnly;
					}
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					Res = Res || Matched;
				}
				if ((0x200 & FCriteria) == 512)
				{
					Matched = false;
					SBUtils.ArrayList EmailAddresses = new SBUtils.ArrayList();
					// Collects every e-mail value from the subject RDN as byte arrays.
					Cert.SubjectRDN.GetValuesByOID((byte[]) SBConstants.__Global.SB_CERT_OID_EMAIL, EmailAddresses);
					for (int j = 0; j <= EmailAddresses.Count - 1; j++)
					{
						for (int k = 0; k <= FEmailAddresses.Count - 1; k++)
						{
							// Compares each lookup address, converted to bytes, with each raw RDN
							// value. The break ends only the inner loop.
							if (CompareMem(BytesOfString(FEmailAddresses[k]), EmailAddresses[j] as byte[]))
							{
								Matched = true;
								break;
							}
						}
					}
					// Subject alternative name RFC822 entries are searched only when the subject
					// RDN gave no match and Included bit 0x40 is set.
					if (!Matched && (0x40 & Cert.Extensions.Included) == 64)
					{
						for (int j = 0; j <= Cert.Extensions.SubjectAlternativeName.Content.Count - 1; j++)
						{
							if ((Cert.Extensions.SubjectAlternativeName.Content[j].RFC822Name == null ? 0 : Cert.Extensions.SubjectAlternativeName.Content[j].RFC822Name.Length) > 0)
							{
								for (int k = 0; k <= FEmailAddresses.Count - 1; k++)
								{
									if (CompareStr(Cert.Extensions.SubjectAlternativeName.Content[j].RFC822Name, FEmailAddresses[k]) == 0)
									{
										Matched = true;
										break;
									}
								}
								if (Matched)
								{
									break;
								}
							}
						}
					}
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					Res = Res || Matched;
				}
				if ((0x400 & FCriteria) == 1024)
				{
					// The serial number comparison is done by SBX509's SerialNumberCorresponds.
					Matched = SBX509.__Global.SerialNumberCorresponds(Cert, FSerialNumber);
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					Res = Res || Matched;
				}
				if ((0x800 & FCriteria) == 2048)
				{
					byte[] PublicKeyHash = EmptyBuffer();
					int PublicKeyHashSize = 0;
					try
					{
						TElHashFunction HashFunction = new TElHashFunction(FPublicKeyHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider) null);
						try
						{
							// The first call reports the blob size into PublicKeyHashSize. The
							// buffer is then sized and filled by the second call before it is
							// hashed.
							Cert.GetPublicKeyBlob(ref PublicKeyHash, ref PublicKeyHashSize);
							SetLength(ref PublicKeyHash, PublicKeyHashSize);
							Cert.GetPublicKeyBlob(ref PublicKeyHash, ref PublicKeyHashSize);
							HashFunction.Update(PublicKeyHash, 0, PublicKeyHashSize);
							PublicKeyHash = HashFunction.Finish();
						}
						finally
						{
							object Temp = HashFunction;
							FreeAndNil(ref Temp);
						}
					}
					catch (Exception)
					{
					}
					// An exception while hashing is swallowed, so the comparison runs with
					// whatever value PublicKeyHash held when the exception occurred.
					Matched = CompareContent(PublicKeyHash, FPublicKeyHash);
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					Res = Res || Matched;
				}
				if ((0x1000 & FCriteria) == 4096)
				{
					byte[] CertificateHash = EmptyBuffer();
					int CertificateHashSize = 0;
					try
					{
						TElHashFunction HashFunction = new TElHashFunction(FCertificateHashAlgorithm, (SBCryptoProv.TElCustomCryptoProvider) null);
						try
						{
							// Same size-then-fill pattern as the public key blob, here over the
							// certificate's saved encoding.
							Cert.SaveToBuffer(ref CertificateHash, ref CertificateHashSize);
							SetLength(ref CertificateHash, CertificateHashSize);
							Cert.SaveToBuffer(ref CertificateHash, ref CertificateHashSize);
							HashFunction.Update(CertificateHash, 0, CertificateHashSize);
							CertificateHash = HashFunction.Finish();
						}
						finally
						{
							object Temp = HashFunction;
							FreeAndNil(ref Temp);
						}
					}
					catch (Exception)
					{
					}
					Matched = CompareContent(CertificateHash, FCertificateHash);
					if (!Matched && (2 & FOptions) == 2)
					{
						continue;
					}
					Res = Res || Matched;
				}
				if (Res)
				{
					// i was already advanced past this certificate, so i - 1 is its index.
					result = i - 1;
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Changing criteria resets the scan so the next FindNext starts from the first
		/// certificate.
		/// </summary>
		protected internal void SetCriteria(int Value)
		{
			FCriteria = Value;
			FLastIndex = -1;
		}
		
		protected internal void SetAuthorityKeyIdentifier(byte[] V)
		{
			FAuthorityKeyIdentifier = CloneBuffer(V);
		}
		
		protected internal void SetSubjectKeyIdentifier(byte[] V)
		{
			FSubjectKeyIdentifier = CloneBuffer(V);
		}
		
		protected internal void SetSerialNumber(byte[] V)
		{
			FSerialNumber = CloneBuffer(V);
		}
		
		protected internal void SetPublicKeyHash(byte[] V)
		{
			FPublicKeyHash = CloneBuffer(V);
		}
		
		protected internal void SetCertificateHash(byte[] V)
		{
			FCertificateHash = CloneBuffer(V);
		}
		
		/// <summary>
		/// Creates the RDN and e-mail list objects that Destroy later frees. A fresh lookup starts
		/// its scan at index 0.
		/// </summary>
		public TElCertificateLookup(Component AOwner)
		{
			FLastIndex = -1;
			FIssuerRDN = new TElRelativeDistinguishedName();
			FSubjectRDN = new TElRelativeDistinguishedName();
			FEmailAddresses = new TElStringList();
			// The default public key hash algorithm is set here; the certificate hash algorithm
			// takes the same default.
			FPublicKeyHashAlgorithm = 28929;
			FCertificateHashAlgorithm = 28929;
		}
		
		public TElCertificateLookup() : this((Component) null)
		{
		}
		
		/// <summary>
		/// Frees the owned RDNs and e-mail list and nulls the fields before the base teardown.
		/// </summary>
		public override void Destroy()
		{
			object Temp = FIssuerRDN;
			FreeAndNil(ref Temp);
			FIssuerRDN = null;
			Temp = FSubjectRDN;
			FreeAndNil(ref Temp);
			FSubjectRDN = null;
			Temp = FEmailAddresses;
			FreeAndNil(ref Temp);
			FEmailAddresses = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Only this setter restarts the scan. Changing any other criterion mid-scan keeps the
		/// current FLastIndex.
		/// </summary>
		public int Criteria
		{
			get
			{
				return FCriteria;
			}
			set
			{
				SetCriteria(value);
			}
		}
		
		public short Options
		{
			get
			{
				return FOptions;
			}
			set
			{
				FOptions = value;
			}
		}
		
		/// <summary>
		/// Read-only: callers fill the issuer criteria by editing this object in place.
		/// </summary>
		public TElRelativeDistinguishedName IssuerRDN
		{
			get
			{
				return FIssuerRDN;
			}
		}
		
		public TElRelativeDistinguishedName SubjectRDN
		{
			get
			{
				return FSubjectRDN;
			}
		}
		
		public DateTime ValidFrom
		{
			get
			{
				return FValidFrom;
			}
			set
			{
				FValidFrom = value;
			}
		}
		
		public DateTime ValidTo
		{
			get
			{
				return FValidTo;
			}
			set
			{
				FValidTo = value;
			}
		}
		
		public int PublicKeyAlgorithm
		{
			get
			{
				return FPublicKeyAlgorithm;
			}
			set
			{
				FPublicKeyAlgorithm = value;
			}
		}
		
		public int SignatureAlgorithm
		{
			get
			{
				return FSignatureAlgorithm;
			}
			set
			{
				FSignatureAlgorithm = value;
			}
		}
		
		/// <summary>
		/// Read by the ksLessThanEqual and ksEquealBetween key size options.
		/// </summary>
		public int PublicKeySizeMin
		{
			get
			{
				return FPublicKeySizeMin;
			}
			set
			{
				FPublicKeySizeMin = value;
			}
		}
		
		/// <summary>
		/// Read by the ksGreaterThanEqual and ksEquealBetween key size options.
		/// </summary>
		public int PublicKeySizeMax
		{
			get
			{
				return FPublicKeySizeMax;
			}
			set
			{
				FPublicKeySizeMax = value;
			}
		}
		
		public byte[] AuthorityKeyIdentifier
		{
			get
			{
				return FAuthorityKeyIdentifier;
			}
			set
			{
				SetAuthorityKeyIdentifier(value);
			}
		}
		
		public byte[] SubjectKeyIdentifier
		{
			get
			{
				return FSubjectKeyIdentifier;
			}
			set
			{
				SetSubjectKeyIdentifier(value);
			}
		}
		
		/// <summary>
		/// Bits 1, 2, 4, 8, 0x10, 0x20, 0x40, 0x80 and 0x100 map to DigitalSignature,
		/// NonRepudiation, KeyEncipherment, DataEncipherment, KeyAgreement, KeyCertSign, CRLSign,
		/// EncipherOnly and DecipherOnly.
		/// </summary>
		public int KeyUsage
		{
			get
			{
				return FKeyUsage;
			}
			set
			{
				FKeyUsage = value;
			}
		}
		
		/// <summary>
		/// Addresses are matched against both the subject RDN e-mail values and the RFC822
		/// alternative names.
		/// </summary>
		public TElStringList EmailAddresses
		{
			get
			{
				return FEmailAddresses;
			}
		}
		
		public byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}
			set
			{
				SetSerialNumber(value);
			}
		}
		
		public byte[] PublicKeyHash
		{
			get
			{
				return FPublicKeyHash;
			}
			set
			{
				SetPublicKeyHash(value);
			}
		}
		
		public int PublicKeyHashAlgorithm
		{
			get
			{
				return FPublicKeyHashAlgorithm;
			}
			set
			{
				FPublicKeyHashAlgorithm = value;
			}
		}
		
		public byte[] CertificateHash
		{
			get
			{
				return FCertificateHash;
			}
			set
			{
				SetCertificateHash(value);
			}
		}
		
		public int CertificateHashAlgorithm
		{
			get
			{
				return FCertificateHashAlgorithm;
			}
			set
			{
				FCertificateHashAlgorithm = value;
			}
		}
		
		public short DateLookupOptions
		{
			get
			{
				return FDateLookupOptions;
			}
			set
			{
				FDateLookupOptions = value;
			}
		}
		
		public TSBKeySizeLookupOption KeySizeLookupOption
		{
			get
			{
				return FKeySizeLookupOption;
			}
			set
			{
				FKeySizeLookupOption = value;
			}
		}
		
		/// <summary>
		/// Bit 1 switches the key usage check from any-of to all-of.
		/// </summary>
		public short KeyUsageLookupOptions
		{
			get
			{
				return FKeyUsageLookupOptions;
			}
			set
			{
				FKeyUsageLookupOptions = value;
			}
		}
	}
}
namespace SBCustomCertStorage
{
	/// <summary>
	/// Keeps certificates in memory. Each added certificate is stored as the storage's own clone.
	/// </summary>
	[PopulateAsyncMethods(true)]
	public class TElMemoryCertStorage : TElCustomCertStorage
	{
		/// <summary>
		/// Owns the stored certificate clones. Destroy frees them one by one.
		/// </summary>
		protected TSBDisposableObjectList FCertificateList;
		
		protected override int GetCount()
		{
			int result;
			result = FCertificateList.Count;
			return result;
		}
		
		[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
		public override TElX509Certificate GetCertificates(int Index)
		{
			// Takes the shared read lock. The finally block always releases it, including on the
			// early null return.
			FSharedResource.WaitToRead();
			try
			{
				// An out-of-range index gives null rather than an exception.
				if ((Index < 0 || Index >= FCertificateList.Count))
				{
					return null;
				}
				else
				{
					return FCertificateList[Index] as TElX509Certificate;
				}
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		public TElMemoryCertStorage(Component Owner) : base(Owner)
		{
			FCertificateList = new TSBDisposableObjectList();
		}
		
		public TElMemoryCertStorage() : this((Component) null)
		{
		}
		
		/// <summary>
		/// Each certificate is taken out of the list with Extract and then freed here, before the
		/// list itself is freed.
		/// </summary>
		public override void Destroy()
		{
			object obj;
			while (FCertificateList.Count > 0)
			{
				obj = FCertificateList[0];
				FCertificateList.Extract(FCertificateList[0]);
				FreeAndNil(ref obj);
			}
			obj = FCertificateList;
			FreeAndNil(ref obj);
			FCertificateList = null;
			base.Destroy();
		}
		
		/// <summary>
		/// A null certificate is silently ignored. Otherwise a clone is stored, with its private
		/// key copied when CopyPrivateKey is true, so the caller keeps ownership of its own object.
		/// </summary>
		public override void Add(TElX509Certificate X509Certificate, bool CopyPrivateKey = true)
		{
			if (X509Certificate == null)
			{
				return;
			}
			CheckLicenseKey();
			// Chains are marked for rebuild before the write lock is taken.
			FRebuildChains = true;
			FSharedResource.WaitToWrite();
			try
			{
				TElX509Certificate Temp = new TElX509Certificate((TSBComponentBase) null);
				X509Certificate.Clone(Temp, CopyPrivateKey);
				// The clone uses the storage's crypto provider manager when one is set.
				if (FCryptoProviderManager != null)
				{
					Temp.CryptoProviderManager = FCryptoProviderManager;
				}
				FCertificateList.Add(Temp);
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		/// <summary>
		/// An index at or past Count removes nothing. FRebuildChains is still set either way.
		/// </summary>
		public override void Remove(int Index)
		{
			CheckLicenseKey();
			FSharedResource.WaitToWrite();
			try
			{
				if (Index < FCertificateList.Count)
				{
					FCertificateList.RemoveAt(Index);
				}
				FRebuildChains = true;
			}
			finally
			{
				FSharedResource.Done();
			}
		}
		
		public override TElCustomCertStorage.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
		
		/// <summary>
		/// Describes the storage type and creates its instances. There is a single instance, built
		/// in the static constructor.
		/// </summary>
		public class MetaClass : TElCustomCertStorage.MetaClass
		{
			public MetaClass()
			{
			}
			
			public static MetaClass Instance
			{
				get
				{
					return MetaClass.fInstance;
				}
			}
			
			public override Type ActualType
			{
				get
				{
					return typeof(TElMemoryCertStorage);
				}
			}
			
			internal static readonly MetaClass fInstance;
			static MetaClass()
			{
				fInstance = new MetaClass();
			}
			/// <summary>
			/// Creates a storage with the given owner. The parameterless overload creates one with
			/// no owner.
			/// </summary>
			public object @new(Component Owner)
			{
				return new TElMemoryCertStorage(Owner);
			}
			
			public new object @new()
			{
				return new TElMemoryCertStorage();
			}
		}
		
		/// <summary>
		/// Exposes the internal list directly, outside the shared read/write lock.
		/// </summary>
		public TSBDisposableObjectList CertificateList
		{
			get
			{
				return FCertificateList;
			}
		}
	}
}
namespace SBCustomCertStorage
{
	/// <summary>
	/// Error type for certificate storage failures, passing message and code through to
	/// ESecureBlackboxError.
	/// </summary>
	public class EElCertStorageError : ESecureBlackboxError
	{
		public EElCertStorageError(string Message) : base(Message)
		{
		}
		
		public EElCertStorageError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}
		
		public EElCertStorageError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}
}
namespace SBCustomCertStorage
{
	/// <summary>
	/// Derives from EElCertStorageError, so a handler for that type also catches this one.
	/// </summary>
	public class EElDuplicateCertError : EElCertStorageError
	{
		public EElDuplicateCertError(string Message) : base(Message)
		{
		}
		
		public EElDuplicateCertError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}
		
		public EElDuplicateCertError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}
}
