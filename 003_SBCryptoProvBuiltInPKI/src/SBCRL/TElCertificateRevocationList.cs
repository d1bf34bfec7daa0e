/*
 * Represents an X.509 certificate revocation list. LoadFromBuffer accepts raw DER or base64 text
 * and builds an ASN.1 tree. It hands the to-be-signed part to ParseCertList, which fills the
 * issuer, the update times and the extensions, and calls ParseRevokedCertificates to append one
 * TElRevocationItem per entry. The loader then keeps the exact to-be-signed bytes (FTBS), the
 * signature and the consumed encoding (FCRLBinary). Validate checks that signature against an
 * issuer certificate's key. Add, Remove and IndexOf match certificates by issuer attributes and
 * serial number, while the save and PEM methods copy out FCRLBinary.
 */
using SBTypes;
using SBUtils;
using System;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SBCRL
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[PopulateAsyncMethods(true)]
	public class TElCertificateRevocationList : TSBControlBase
	{
		/// <summary>
		/// Tag values compared with TagId: the universal primitive INTEGER, BIT STRING, UTCTime and
		/// GeneralizedTime, the constructed SEQUENCE, and the context-specific constructed [0] that
		/// wraps the list's extensions.
		/// </summary>
		private const int ASN1_INTEGER = 0x02;
		
		private const int ASN1_BIT_STRING = 0x03;
		
		private const int ASN1_UTCTIME = 0x17;
		
		private const int ASN1_GENERALIZEDTIME = 0x18;
		
		private const int ASN1_SEQUENCE = 0x30;
		
		private const int ASN1_CONTEXT_0 = 0xA0;
		
		/// <summary>
		/// Result codes of the int-returning methods; 0 means success and every other value is an
		/// error.
		/// </summary>
		private const int CRL_NO_ERROR = 0;
		
		private const int CRL_ERROR_INVALID_FORMAT = 8705;
		
		private const int CRL_ERROR_INTERNAL_ERROR = 8706;
		
		private const int CRL_ERROR_ISSUER_MISMATCH = 8707;
		
		private const int CRL_ERROR_INVALID_SIGNATURE = 8708;
		
		private const int CRL_ERROR_BAD_VERSION = 8709;
		
		private const int CRL_ERROR_NO_SUITABLE_CRYPTO = 8710;
		
		private const int CRL_ERROR_INVALID_PARAMETERS = 8711;
		
		private const int CRL_ERROR_OPERATION_FAILED = 8716;
		
		private const int CRL_ERROR_INSUFFICIENT_BUFFER = 8717;
		
		private const int CRL_ERROR_INVALID_TBS = 8718;
		
		private const int CRL_ERROR_EMPTY = 8719;
		
		/// <summary>
		/// Returned by GetSignatureAlgorithm when no algorithm identifier has been parsed yet.
		/// </summary>
		private const int ALGORITHM_UNKNOWN = 32767;
		
		/// <summary>
		/// Label handed to the PEM encoder when saving.
		/// </summary>
		private const string PEM_HEADER_CRL = "X509 CRL";
		
		/// <summary>
		/// Created in the constructor and refilled by ParseCertList; its attribute values are what
		/// certificates are matched against.
		/// </summary>
		protected SBRDN.TElRelativeDistinguishedName FIssuer;
		
		protected DateTime FThisUpdate;
		
		/// <summary>
		/// DateTime.MinValue stands for an absent nextUpdate, both when parsing and when saving.
		/// </summary>
		protected DateTime FNextUpdate;
		
		/// <summary>
		/// LoadFromBuffer resets this to 0, and ParseCertList sets it to 2 only when a version
		/// INTEGER is present; entry and list extensions are rejected unless it is 2.
		/// </summary>
		protected int FVersion;
		
		protected string FLocation;
		
		/// <summary>
		/// Owns its TElRevocationItem objects: every removal path frees an item before dropping it
		/// from the list.
		/// </summary>
		protected ArrayList FItems;
		
		protected byte[] FSignature;
		
		protected SBAlgorithmIdentifier.TElAlgorithmIdentifier FSignatureAlgorithm;
		
		protected TElCRLExtensions FExtensions;
		
		/// <summary>
		/// Exact bytes of the tbsCertList element as decoded, so verification runs over the
		/// original encoding rather than a re-encoding.
		/// </summary>
		protected byte[] FTBS;
		
		/// <summary>
		/// Decoded DER consumed by the last successful load; the save methods copy only these
		/// bytes, and ClearList empties them.
		/// </summary>
		protected byte[] FCRLBinary;
		
		/// <summary>
		/// Boxes the reference so FreeAndNil can take a ref object, then writes whatever value it
		/// leaves back into the caller's variable.
		/// </summary>
		private static void ReleaseObject<T>(ref T Obj) where T : class
		{
			object tmp = Obj;
			SBUtils.__Global.FreeAndNil(ref tmp);
			Obj = (T)tmp;
		}
		
		/// <summary>
		/// Reads the tbsCertList fields in order with a running index I, skipping optional fields
		/// by their tag type. The result stays CRL_ERROR_INVALID_FORMAT until thisUpdate is read,
		/// and becomes success after that, so every later field may be missing.
		/// </summary>
		protected int ParseCertList(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			int result = 0;
			int I;
			if (Tag.TagId != ASN1_SEQUENCE)
			{
				result = CRL_ERROR_INVALID_FORMAT;
				return result;
			}
			if (Tag.Count < 1)
			{
				result = CRL_ERROR_INVALID_FORMAT;
				return result;
			}
			I = 0;
			// Version, optional
			if (!Tag.GetField(I).IsConstrained)
			{
				// A primitive first field is taken as the version and must be a one-byte INTEGER
				// holding 1 or 2. A constructed first field is taken as the algorithm identifier,
				// and FVersion keeps its previous value.
				if (Tag.GetField(I).TagId != ASN1_INTEGER || ((SBASN1Tree.TElASN1SimpleTag)((Tag.GetField(I) as SBASN1Tree.TElASN1SimpleTag))).Content == null || ((SBASN1Tree.TElASN1SimpleTag)((Tag.GetField(I) as SBASN1Tree.TElASN1SimpleTag))).Content.Length != 1 || (((SBASN1Tree.TElASN1SimpleTag)((Tag.GetField(I) as SBASN1Tree.TElASN1SimpleTag))).Content[0] != 2 && ((SBASN1Tree.TElASN1SimpleTag)((Tag.GetField(I) as SBASN1Tree.TElASN1SimpleTag))).Content[0] != 1))
				{
					result = CRL_ERROR_INVALID_FORMAT;
					return result;
				}
				// Both accepted bytes map to 2; for example, content {0x01} gives FVersion 2.
				FVersion = 2;
				I++;
			}
			// AlgorithmIdentifier signature
			if (FSignatureAlgorithm != null)
			{
				// Frees the identifier from an earlier load before it is replaced.
				ReleaseObject(ref FSignatureAlgorithm);
			}
			try
			{
				// Any exception from CreateFromTag is reported as CRL_ERROR_INTERNAL_ERROR instead
				// of propagating.
				FSignatureAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(Tag.GetField(I) as SBASN1Tree.TElASN1ConstrainedTag);
			}
			catch (Exception)
			{
				result = CRL_ERROR_INTERNAL_ERROR;
				return result;
			}
			// From here on, a missing or malformed issuer or thisUpdate ends parsing with
			// CRL_ERROR_INVALID_FORMAT.
			result = CRL_ERROR_INVALID_FORMAT;
			I++;
			if (I >= Tag.Count)
			{
				return result;
			}
			// Issuer name
			if (!Tag.GetField(I).IsConstrained || !FIssuer.LoadFromTag(Tag.GetField(I) as SBASN1Tree.TElASN1ConstrainedTag, false))
			{
				// LoadFromTag is reached only for a constructed field, because of the
				// short-circuit in the condition.
				return result;
			}
			I++;
			if (I >= Tag.Count)
			{
				return result;
			}
			// thisUpdate
			if (((Tag.GetField(I).IsConstrained) || (Tag.GetField(I).TagId != ASN1_UTCTIME && Tag.GetField(I).TagId != ASN1_GENERALIZEDTIME)))
			{
				return result;
			}
			if (Tag.GetField(I).TagId == ASN1_UTCTIME)
			{
				// The content bytes are turned into a character string and parsed by the converter
				// matching the tag.
				FThisUpdate = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)((Tag.GetField(I) as SBASN1Tree.TElASN1SimpleTag))).Content), false);
			}
			else
			{
				if (Tag.GetField(I).TagId == ASN1_GENERALIZEDTIME)
				{
					FThisUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)((Tag.GetField(I) as SBASN1Tree.TElASN1SimpleTag))).Content));
				}
				else
				{
					return result;
				}
			}
			I++;
			// thisUpdate was the last required field, so from here an early return reports
			// success.
			result = CRL_NO_ERROR;
			// nextUpdate
			if (I >= Tag.Count)
			{
				// The list ends after thisUpdate, so the absent nextUpdate is recorded as
				// MinValue.
				FNextUpdate = DateTime.MinValue;
				return result;
			}
			if (!Tag.GetField(I).IsConstrained)
			{
				if (Tag.GetField(I).TagId == ASN1_UTCTIME)
				{
					FNextUpdate = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)((Tag.GetField(I) as SBASN1Tree.TElASN1SimpleTag))).Content), false);
				}
				else
				{
					if (Tag.GetField(I).TagId == ASN1_GENERALIZEDTIME)
					{
						FNextUpdate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes(((SBASN1Tree.TElASN1SimpleTag)((Tag.GetField(I) as SBASN1Tree.TElASN1SimpleTag))).Content));
					}
					else
					{
						return result;
					}
				}
				I++;
			}
			if (I >= Tag.Count)
			{
				return result;
			}
			// revoked certificates
			if (Tag.GetField(I).IsConstrained && Tag.GetField(I).TagId == ASN1_SEQUENCE)
			{
				// The revoked list's own result becomes the method's result; a failure here is
				// returned straight away.
				result = ParseRevokedCertificates(Tag.GetField(I) as SBASN1Tree.TElASN1ConstrainedTag);
				I++;
			}
			// A failure in the revoked entries is returned as is; reaching the end of the fields
			// is success.
			if (result != CRL_NO_ERROR || I >= Tag.Count)
			{
				return result;
			}
			// extensions
			if (Tag.GetField(I).IsConstrained && Tag.GetField(I).TagId == ASN1_CONTEXT_0)
			{
				// Extensions need an explicit version field; for example, a list without a version
				// INTEGER but with a [0] field gets CRL_ERROR_BAD_VERSION.
				if (FVersion != 2)
				{
					result = CRL_ERROR_BAD_VERSION;
					return result;
				}
				FExtensions.LoadFromTag(Tag.GetField(I) as SBASN1Tree.TElASN1ConstrainedTag);
			}
			else
			{
				// Any other trailing field is ignored, and the result at this point is already
				// success.
				return result;
			}
			result = CRL_NO_ERROR;
			return result;
		}
		
		/// <summary>
		/// Each entry must be a SEQUENCE of serial INTEGER, revocation time and optional entry
		/// extensions. Parsing stops at the first malformed entry, and items appended before it
		/// stay in FItems. An empty sequence succeeds and adds nothing.
		/// </summary>
		protected int ParseRevokedCertificates(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			int result = 0;
			int I;
			SBASN1Tree.TElASN1ConstrainedTag curr;
			byte[] snum;
			DateTime rdate = DateTime.MinValue;
			TElRevocationItem item;
			result = CRL_ERROR_INVALID_FORMAT;
			if (Tag.TagId != ASN1_SEQUENCE)
			{
				return result;
			}
			I = 0;
			while (I <= Tag.Count - 1)
			{
				if (!Tag.GetField(I).IsConstrained || Tag.GetField(I).TagId != ASN1_SEQUENCE)
				{
					return result;
				}
				curr = Tag.GetField(I) as SBASN1Tree.TElASN1ConstrainedTag;
				if (curr.Count < 2)
				{
					return result;
				}
				if (curr.GetField(0).IsConstrained || curr.GetField(0).TagId != ASN1_INTEGER)
				{
					return result;
				}
				snum = (curr.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content;
				if (!curr.GetField(1).IsConstrained && curr.GetField(1).TagId == ASN1_UTCTIME)
				{
					rdate = SBUtils.__Global.UTCTimeToDateTime(SBUtils.__Global.StringOfBytes((curr.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content), false);
				}
				else if (!curr.GetField(1).IsConstrained && curr.GetField(1).TagId == ASN1_GENERALIZEDTIME)
				{
					rdate = SBUtils.__Global.GeneralizedTimeToDateTime(SBUtils.__Global.StringOfBytes((curr.GetField(1) as SBASN1Tree.TElASN1SimpleTag).Content));
				}
				else
				{
					return result;
				}
				// Only an entry with exactly three fields loads extensions, and that needs version
				// 2. An entry with more fields is added without its extensions.
				if (curr.Count == 3 && FVersion != 2)
				{
					result = CRL_ERROR_BAD_VERSION;
					return result;
				}
				item = new TElRevocationItem();
				if (curr.Count == 3)
				{
					// A failed extension load rejects the entry and ends parsing with that result.
					result = item.Extensions.LoadFromTag((curr.GetField(2) as SBASN1Tree.TElASN1ConstrainedTag));
					if (result != CRL_NO_ERROR)
					{
						// The item is not yet in FItems, so it is freed here to avoid leaking it.
						item.Free();
						return result;
					}
				}
				item.SerialNumber = snum;
				item.RevocationDate = rdate;
				FItems.Add(item);
				I++;
			}
			result = CRL_NO_ERROR;
			return result;
		}
		
		/// <summary>
		/// Builds a tbsCertList tree from the in-memory fields, in the same field order that
		/// ParseCertList reads.
		/// </summary>
		protected void SaveCertList(SBASN1Tree.TElASN1ConstrainedTag Tag, SBX509.TElX509Certificate Certificate)
		{
			Tag.TagId = ASN1_SEQUENCE;
			// Version
			SBASN1Tree.TElASN1SimpleTag tmpTag = Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
			tmpTag.TagId = ASN1_INTEGER;
			// Always writes INTEGER 1, the value ParseCertList accepts and maps to FVersion 2.
			tmpTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)(1));
			// First field - AlgorithmIdentifier
			SBASN1Tree.TElASN1ConstrainedTag tmpChildConstrainedTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
			FSignatureAlgorithm.SaveToTag(tmpChildConstrainedTag);
			// Second field - Name
			tmpChildConstrainedTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
			FIssuer.SaveToTag(tmpChildConstrainedTag);
			// Third field - thisdate in UTCTime or GeneralizedTime
			tmpTag = Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
			// Dates before year 2050 are written as UTCTime and later ones as GeneralizedTime; for
			// example, 2049-12-31 gives UTCTime and 2050-01-01 gives GeneralizedTime.
			if (FThisUpdate.Year < 2050)
			{
				tmpTag.TagId = ASN1_UTCTIME;
				tmpTag.Content = (byte[])(SBConstants.TBufferTypeConst)SBUtils.__Global.DateTimeToUTCTime(FThisUpdate, false);
			}
			else
			{
				tmpTag.TagId = ASN1_GENERALIZEDTIME;
				tmpTag.Content = (byte[])(SBConstants.TBufferTypeConst)SBUtils.__Global.DateTimeToGeneralizedTime(FThisUpdate);
			}
			// Fourth (optional) field - nextdate in UTCTime or GeneralizedTime
			if (!(FNextUpdate == DateTime.MinValue))
			{
				// Written only when nextUpdate is not MinValue, which mirrors how the parser
				// records its absence.
				tmpTag = Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				if (FNextUpdate.Year < 2050)
				{
					tmpTag.TagId = ASN1_UTCTIME;
					tmpTag.Content = (byte[])(SBConstants.TBufferTypeConst)SBUtils.__Global.DateTimeToUTCTime(FNextUpdate, false);
				}
				else
				{
					tmpTag.TagId = ASN1_GENERALIZEDTIME;
					tmpTag.Content = (byte[])(SBConstants.TBufferTypeConst)SBUtils.__Global.DateTimeToGeneralizedTime(FNextUpdate);
				}
			}
			// Fifth (optional) field - revoked certificates
			if (FItems.Count > 0)
			{
				// An empty list omits the field entirely instead of writing an empty SEQUENCE.
				tmpChildConstrainedTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				SaveRevokedCertificates(tmpChildConstrainedTag);
			}
			// Last (optional) field - extensions
			if (FExtensions.Included != 0 || FExtensions.OtherCount > 0)
			{
				// Extensions go inside an explicit [0] wrapper whose single constructed child is
				// filled by SaveToTag. They are written when any known extension flag is set or
				// other extensions exist.
				tmpChildConstrainedTag = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				tmpChildConstrainedTag.TagId = ASN1_CONTEXT_0;
				tmpChildConstrainedTag = tmpChildConstrainedTag.GetField(tmpChildConstrainedTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				FExtensions.SaveToTag(tmpChildConstrainedTag);
			}
		}
		
		protected void SaveRevokedCertificates(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			Tag.TagId = ASN1_SEQUENCE;
			int I = 0;
			SBASN1Tree.TElASN1ConstrainedTag curr, tmpConstrainedTag;
			SBASN1Tree.TElASN1SimpleTag stag;
			// Writes one SEQUENCE per item, with the serial bytes, the time under the same
			// year-2050 rule, and extensions only when present.
			while (I != FItems.Count)
			{
				curr = Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
				curr.TagId = ASN1_SEQUENCE;
				stag = curr.GetField(curr.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				stag.TagId = ASN1_INTEGER;
				stag.Content = (FItems[I] as TElRevocationItem).SerialNumber;
				stag = curr.GetField(curr.AddField(false)) as SBASN1Tree.TElASN1SimpleTag;
				if ((FItems[I] as TElRevocationItem).RevocationDate.Year < 2050)
				{
					stag.TagId = ASN1_UTCTIME;
					stag.Content = (byte[])(SBConstants.TBufferTypeConst)SBUtils.__Global.DateTimeToUTCTime((FItems[I] as TElRevocationItem).RevocationDate, false);
				}
				else
				{
					stag.TagId = ASN1_GENERALIZEDTIME;
					stag.Content = (byte[])(SBConstants.TBufferTypeConst)SBUtils.__Global.DateTimeToGeneralizedTime((FItems[I] as TElRevocationItem).RevocationDate);
				}
				if ((FItems[I] as TElRevocationItem).Extensions.Included != 0 || (FItems[I] as TElRevocationItem).Extensions.OtherCount > 0)
				{
					tmpConstrainedTag = curr.GetField(curr.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag;
					(FItems[I] as TElRevocationItem).Extensions.SaveToTag(tmpConstrainedTag);
				}
				I++;
			}
		}
		
		protected void ClearList()
		{
			while (true)
			{
				// Frees and removes from the end, so no index shifts while the list empties.
				if (FItems.Count <= 0)
				{
					break;
				}
				(FItems[FItems.Count - 1] as TElRevocationItem).Free();
				FItems.RemoveAt(FItems.Count - 1);
			}
			// With the binary emptied, SaveToBuffer reports CRL_ERROR_EMPTY and CRLSize is 0 until
			// the next successful load.
			SBUtils.__Global.SetLength(ref FCRLBinary, 0);
		}
		
		protected int GetCount()
		{
			int result = FItems.Count;
			return result;
		}
		
		protected int GetSignatureAlgorithm()
		{
			int result;
			if (FSignatureAlgorithm != null)
			{
				result = FSignatureAlgorithm.Algorithm;
			}
			else
			{
				result = ALGORITHM_UNKNOWN;
			}
			return result;
		}
		
		protected int GetCRLSize()
		{
			int result;
			if (FCRLBinary != null)
			{
				result = FCRLBinary.Length;
			}
			else
			{
				result = 0;
			}
			return result;
		}
		
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		public TElRevocationItem GetItems(int Index)
		{
			// Casts directly; an index outside 0..Count-1 raises the ArrayList's range exception.
			TElRevocationItem result = (TElRevocationItem)FItems[Index];
			return result;
		}
		
		/// <summary>
		/// The signature algorithm stays null until a load parses one, which is why the getters and
		/// Destroy test it for null.
		/// </summary>
		public TElCertificateRevocationList(SBUtils.Component Owner) : base()
		{
			FIssuer = new SBRDN.TElRelativeDistinguishedName();
			FSignatureAlgorithm = null;
			FItems = new ArrayList();
			FExtensions = new TElCRLExtensions();
			FDisposed = false;
		}
		
		public TElCertificateRevocationList() : this(null)
		{
		}
		
		public override void Destroy()
		{
			// Items are freed before the list that holds them is released.
			ClearList();
			ReleaseObject(ref FItems);
			ReleaseObject(ref FIssuer);
			ReleaseObject(ref FExtensions);
			if (FSignatureAlgorithm != null)
			{
				ReleaseObject(ref FSignatureAlgorithm);
			}
			base.Destroy();
		}
		
		public int Add(SBX509.TElX509Certificate Certificate)
		{
			SBUtils.__Global.CheckLicenseKey();
			ArrayList val;
			int J;
			TElRevocationItem item;
			int I;
			val = new ArrayList();
			try
			{
				// For every attribute of the list's issuer, the certificate's IssuerRDN must hold
				// a value with identical bytes under the same OID; one miss returns -1.
				for (I = 0; I <= FIssuer.Count - 1; I++)
				{
					Certificate.IssuerRDN.GetValuesByOID(FIssuer.get_OIDs(I), val);
					bool found = false;
					for (J = 0; J <= val.Count - 1; J++)
					{
						if (SBUtils.__Global.CompareMem(val[J] as byte[], FIssuer[I]))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						// Returning inside try still runs the finally block, so the value list is
						// released.
						return -1;
					}
				}
			}
			finally
			{
				ReleaseObject(ref val);
			}
			// A certificate whose serial is already listed is rejected with -1 rather than added
			// twice.
			for (I = 0; I <= FItems.Count - 1; I++)
			{
				if (SBX509.__Global.SerialNumberCorresponds(Certificate, (FItems[I] as TElRevocationItem).FSerialNumber))
				{
					return -1;
				}
			}
			item = new TElRevocationItem();
			// Stores the certificate's serial and stamps the entry with the current UTC time; the
			// ArrayList index of the new item is returned.
			item.FSerialNumber = SBX509.__Global.GetOriginalSerialNumber(Certificate);
			item.FRevocationDate = DateTime.Now.ToUniversalTime();
			return FItems.Add(item);
		}
		
		public int Add(byte[] SerialNumber)
		{
			TElRevocationItem item;
			int result;
			for (int I = 0; I <= FItems.Count - 1; I++)
			{
				// No issuer check is done here; only a serial with equal content to an existing
				// entry is refused.
				if (SBUtils.__Global.CompareContent((FItems[I] as TElRevocationItem).FSerialNumber, SerialNumber))
				{
					result = -1;
					return result;
				}
			}
			item = new TElRevocationItem();
			// The item keeps a cloned buffer made by CloneBuffer.
			item.FSerialNumber = SBUtils.__Global.CloneBuffer(SerialNumber);
			item.FRevocationDate = DateTime.Now.ToUniversalTime();
			result = FItems.Add(item);
			return result;
		}
		
		public void Assign(TElCertificateRevocationList Source)
		{
			byte[] buf;
			Source.SaveToBuffer(out buf);
			// The copy is made by serialising the source and parsing those bytes again, so any
			// failure to parse them raises EElCRLError.
			if (LoadFromBuffer(buf) != CRL_NO_ERROR)
			{
				throw new EElCRLError("Invalid CRL");
			}
			Location = Source.Location;
			SBUtils.__Global.ReleaseArray(ref buf);
		}
		
		public bool Remove(SBX509.TElX509Certificate Certificate)
		{
			bool result = false;
			ArrayList val;
			int J;
			int I;
			val = new ArrayList();
			try
			{
				for (I = 0; I <= FIssuer.Count - 1; I++)
				{
					Certificate.IssuerRDN.GetValuesByOID(FIssuer.get_OIDs(I), val);
					// The match below sets result for each issuer attribute, and a miss returns
					// false.
					if (val.IndexOf(FIssuer[I]) < 0)
					{
						result = false;
					}
					for (J = 0; J <= val.Count - 1; J++)
					{
						if (SBUtils.__Global.CompareMem(val[J] as byte[], FIssuer[I]))
						{
							result = true;
							break;
						}
					}
					if (!result)
					{
						return false;
					}
				}
			}
			finally
			{
				ReleaseObject(ref val);
			}
			// Frees and removes the first entry whose serial matches the certificate, and returns
			// false if none matches.
			for (I = 0; I <= FItems.Count - 1; I++)
			{
				if (SBX509.__Global.SerialNumberCorresponds(Certificate, (FItems[I] as TElRevocationItem).FSerialNumber))
				{
					(FItems[I] as TElRevocationItem).Free();
					FItems.RemoveAt(I);
					return true;
				}
			}
			return false;
		}
		
		public bool Remove(int Index)
		{
			bool result;
			// An out-of-range index returns false instead of throwing.
			if (Index >= 0 && Index < FItems.Count)
			{
				(FItems[Index] as TElRevocationItem).Free();
				FItems.RemoveAt(Index);
				result = true;
			}
			else
			{
				result = false;
			}
			return result;
		}
		
		public bool IsPresent(SBX509.TElX509Certificate Certificate)
		{
			// True only when IndexOf finds both an issuer match and a serial match.
			bool result = IndexOf(Certificate) >= 0;
			return result;
		}
		
		public int IndexOf(SBX509.TElX509Certificate Certificate)
		{
			int result = -1;
			ArrayList val;
			bool found;
			int J;
			int I;
			val = new ArrayList();
			try
			{
				// Uses the same per-attribute issuer check as Add; a mismatch returns -1 before
				// any serial is compared.
				for (I = 0; I <= FIssuer.Count - 1; I++)
				{
					Certificate.IssuerRDN.GetValuesByOID(FIssuer.get_OIDs(I), val);
					found = false;
					for (J = 0; J <= val.Count - 1; J++)
					{
						if (SBUtils.__Global.CompareMem(val[J] as byte[], FIssuer[I]))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						return result;
					}
				}
			}
			finally
			{
				ReleaseObject(ref val);
			}
			for (I = 0; I <= FItems.Count - 1; I++)
			{
				if (SBX509.__Global.SerialNumberCorresponds(Certificate, (FItems[I] as TElRevocationItem).FSerialNumber))
				{
					result = I;
					break;
				}
			}
			return result;
		}
		
		public void Clear()
		{
			ClearList();
		}
		
		public int LoadFromBuffer(byte[] Buffer)
		{
			int I;
			SBASN1Tree.TElASN1ConstrainedTag tmpRoot, tmpChildConstrainedTag;
			byte[] tmpData = null;
			SBUtils.__Global.CheckLicenseKey();
			// Resetting first lets ParseCertList set version 2 only when the field is present.
			FVersion = 0;
			SBUtils.__Global.SetLength(ref FCRLBinary, 0);
			ClearList();
			// A null buffer is treated as length 0.
			int tmpLength = (Buffer != null) ? Buffer.Length : 0;
			SBUtils.__Global.SetLength(ref tmpData, tmpLength);
			// Base64 text (Unicode or single-byte) is decoded into tmpData; anything else is
			// copied as raw DER.
			if (SBPEM.__Global.IsBase64UnicodeSequence(Buffer))
			{
				SBEncoding.__Global.Base64UnicodeDecode(Buffer, ref tmpData, ref tmpLength);
			}
			else if (SBPEM.__Global.IsBase64Sequence(Buffer))
			{
				SBEncoding.__Global.Base64Decode(Buffer, ref tmpData, ref tmpLength);
			}
			else
			{
				SBUtils.__Global.Move(Buffer, 0, tmpData, 0, tmpLength);
			}
			tmpRoot = new SBASN1Tree.TElASN1ConstrainedTag();
			SBAlgorithmIdentifier.TElAlgorithmIdentifier tmpAlgorithm;
			try
			{
				I = CRL_ERROR_INVALID_FORMAT;
				// LoadFromBufferSingle gives the number of bytes consumed, or -1 on failure; the
				// count is reused below so trailing bytes are left out of FCRLBinary.
				int tmpBytes = tmpRoot.LoadFromBufferSingle(tmpData);
				if (tmpBytes == -1)
				{
					return I;
				}
				if (tmpRoot.Count != 1)
				{
					return I;
				}
				tmpChildConstrainedTag = (tmpRoot.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag);
				// The outer element must be a SEQUENCE of exactly three fields: tbsCertList,
				// signatureAlgorithm and signatureValue.
				if (tmpChildConstrainedTag == null || !(tmpChildConstrainedTag.IsConstrained && tmpChildConstrainedTag.TagId == ASN1_SEQUENCE) || tmpChildConstrainedTag.Count != 3)
				{
					return I;
				}
				if (!tmpChildConstrainedTag.GetField(0).IsConstrained)
				{
					return I;
				}
				I = ParseCertList(tmpChildConstrainedTag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag);
				if (I != CRL_NO_ERROR)
				{
					// On a later failure the fields ParseCertList filled stay set, but FCRLBinary
					// stays empty.
					return I;
				}
				// Copies the tbsCertList bytes using its offset and size in the decoded data.
				SBUtils.__Global.SetLength(ref FTBS, (int)tmpChildConstrainedTag.GetField(0).TagSize);
				SBUtils.__Global.Move(tmpData, (int)tmpChildConstrainedTag.GetField(0).TagOffset, FTBS, 0, FTBS?.Length ?? 0);
				I = CRL_ERROR_INVALID_SIGNATURE;
				if (!tmpChildConstrainedTag.GetField(1).IsConstrained)
				{
					return I;
				}
				try
				{
					tmpAlgorithm = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromTag(tmpChildConstrainedTag.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag);
				}
				catch (Exception)
				{
					return I;
				}
				// The outer signatureAlgorithm must equal the one inside tbsCertList; a mismatch
				// is reported as CRL_ERROR_INVALID_SIGNATURE.
				if (!tmpAlgorithm.Equals(FSignatureAlgorithm))
				{
					ReleaseObject(ref tmpAlgorithm);
					return I;
				}
				ReleaseObject(ref tmpAlgorithm);
				// The third field must be a primitive BIT STRING.
				if (tmpChildConstrainedTag.GetField(2).IsConstrained || tmpChildConstrainedTag.GetField(2).TagId != ASN1_BIT_STRING)
				{
					I = CRL_ERROR_INVALID_FORMAT;
					return I;
				}
				FSignature = (tmpChildConstrainedTag.GetField(2) as SBASN1Tree.TElASN1SimpleTag).Content;
				// A BIT STRING's first content byte is its unused-bits count, so a leading zero is
				// dropped; for example, {00, AB, CD} becomes {AB, CD}.
				if ((FSignature?.Length ?? 0) > 0 && FSignature[0] == 0)
				{
					FSignature = SBUtils.__Global.CloneBuffer(FSignature, 1, FSignature.Length - 1);
				}
				// Set only when every check has passed, so the save methods see nothing from a
				// failed load.
				FCRLBinary = SBUtils.__Global.CloneBuffer(tmpData, 0, tmpBytes);
				I = CRL_NO_ERROR;
			}
			finally
			{
				ReleaseObject(ref tmpRoot);
				SBUtils.__Global.ReleaseArray(ref tmpData);
			}
			return I;
		}
		
		public int SaveToBuffer(out byte[] Buffer)
		{
			Buffer = null;
			int tmpSize = 0;
			// First pass with Size 0 only learns the needed size from the insufficient-buffer
			// result, which sizes the buffer for the real copy.
			SaveToBuffer(ref Buffer, ref tmpSize);
			SBUtils.__Global.SetLength(ref Buffer, tmpSize);
			int result = SaveToBuffer(ref Buffer, ref tmpSize);
			if (result == CRL_NO_ERROR)
			{
				SBUtils.__Global.SetLength(ref Buffer, tmpSize);
			}
			else
			{
				SBUtils.__Global.SetLength(ref Buffer, 0);
			}
			return result;
		}
		
		public int SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int result;
			// Capacity goes in through Size, and the real length comes out; for example, Size 10
			// with a 300-byte list returns Size 300 and CRL_ERROR_INSUFFICIENT_BUFFER.
			if ((FCRLBinary?.Length ?? 0) == 0)
			{
				result = CRL_ERROR_EMPTY;
			}
			else if (Size >= (FCRLBinary?.Length ?? 0))
			{
				// Copies the stored encoding; changes made through Add, Remove or the setters do
				// not appear in it.
				Size = FCRLBinary?.Length ?? 0;
				SBUtils.__Global.Move(FCRLBinary, 0, Buffer, 0, Size);
				result = CRL_NO_ERROR;
			}
			else
			{
				Size = FCRLBinary?.Length ?? 0;
				result = CRL_ERROR_INSUFFICIENT_BUFFER;
			}
			return result;
		}
		
		public int LoadFromBufferPEM(byte[] Buffer, string Passphrase)
		{
			System.String tmpType = null;
			int tmpSize;
			byte[] tmpBuffer = null;
			tmpSize = 0;
			// First decode only measures the output size; its result is ignored.
			SBPEM.__Global.Decode(Buffer, ref tmpBuffer, Passphrase, ref tmpSize, ref tmpType);
			SBUtils.__Global.SetLength(ref tmpBuffer, tmpSize);
			// PEM decoder codes are returned unchanged; only 0 continues to parsing.
			int result = SBPEM.__Global.Decode(Buffer, ref tmpBuffer, Passphrase, ref tmpSize, ref tmpType);
			if (result != CRL_NO_ERROR)
			{
				return result;
			}
			SBUtils.__Global.SetLength(ref tmpBuffer, tmpSize);
			result = LoadFromBuffer(tmpBuffer);
			SBUtils.__Global.ReleaseArray(ref tmpBuffer);
			return result;
		}
		
		public int SaveToBufferPEM(out byte[] Buffer, string Passphrase = "")
		{
			Buffer = null;
			int tmpSize = 0;
			SaveToBufferPEM(ref Buffer, ref tmpSize, Passphrase);
			SBUtils.__Global.SetLength(ref Buffer, tmpSize);
			int result = SaveToBufferPEM(ref Buffer, ref tmpSize, Passphrase);
			if (result == CRL_NO_ERROR)
			{
				SBUtils.__Global.SetLength(ref Buffer, tmpSize);
			}
			else
			{
				SBUtils.__Global.SetLength(ref Buffer, 0);
			}
			return result;
		}
		
		public int SaveToBufferPEM(ref byte[] Buffer, ref int Size, string Passphrase = "")
		{
			byte[] tmpBuffer;
			int result = SaveToBuffer(out tmpBuffer);
			if (result != CRL_NO_ERROR)
			{
				return result;
			}
			if (!SBPEM.__Global.Encode(tmpBuffer, ref Buffer, ref Size, PEM_HEADER_CRL, false, Passphrase))
			{
				result = CRL_ERROR_OPERATION_FAILED;
			}
			SBUtils.__Global.ReleaseArray(ref tmpBuffer);
			return result;
		}
		
		public int LoadFromStream(Stream Stream, int Count = default(int))
		{
			byte[] tmpBuffer = null;
			// Count 0 means the rest of the stream; for example, Length 1000 at Position 200 reads
			// 800 bytes.
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			else
			{
				Count = (int)SBUtils.__Global.Min(Count, Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref tmpBuffer, Count);
			int bytesRead = Stream.Read(tmpBuffer, 0, Count);
			// Trims to what the single Read call returned before parsing.
			SBUtils.__Global.SetLength(ref tmpBuffer, bytesRead);
			int result = LoadFromBuffer(tmpBuffer);
			SBUtils.__Global.ReleaseArray(ref tmpBuffer);
			return result;
		}
		
		public int LoadFromStreamPEM(Stream Stream, string Passphrase = "", int Count = default(int))
		{
			byte[] tmpBuffer = null;
			// As in LoadFromStream, Count 0 reads from Position to the end.
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref tmpBuffer, Count);
			Stream.Read(tmpBuffer, 0, tmpBuffer?.Length ?? 0);
			int result = LoadFromBufferPEM(tmpBuffer, Passphrase);
			SBUtils.__Global.ReleaseArray(ref tmpBuffer);
			return result;
		}
		
		public bool SameCRL(TElCertificateRevocationList CRL, bool CheckUpdateTime)
		{
			bool result = false;
			bool noExt;
			TElIssuingDistributionPointCRLExtension crl1ext, crl2ext;
			if (!SBRDN.__Global.CompareRDN(Issuer, CRL.Issuer))
			{
				return result;
			}
			// Bit value 16 of Included is tested in both lists; when neither has it set they count
			// as the same, and update times are not compared.
			noExt = ((16 & Extensions.Included) == 0) && ((16 & CRL.Extensions.Included) == 0);
			if (noExt)
			{
				result = true;
				return result;
			}
			// Only one list having the bit means different lists; both having it leads to
			// comparing their IssuingDistributionPoint extensions.
			noExt = ((16 & Extensions.Included) == 16) && ((16 & CRL.Extensions.Included) == 16);
			if (!noExt)
			{
				return result;
			}
			crl1ext = Extensions.IssuingDistributionPoint;
			crl2ext = CRL.Extensions.IssuingDistributionPoint;
			if (crl1ext == null || crl2ext == null)
			{
				return result;
			}
			// All flag fields of the two extensions must be equal before the distribution points
			// are compared.
			if (!((crl1ext.FReasonFlags == crl2ext.FReasonFlags && crl1ext.FOnlyContainsUserCerts == crl2ext.FOnlyContainsUserCerts && crl1ext.FOnlyContainsCACerts == crl2ext.FOnlyContainsCACerts && crl1ext.FOnlyContainsAttributeCerts == crl2ext.FOnlyContainsAttributeCerts && crl1ext.FIndirectCRL == crl2ext.FIndirectCRL)))
			{
				return result;
			}
			result = crl1ext.FDistributionPoint.Equals(crl2ext.FDistributionPoint);
			// Update times are compared only after everything else matched, and only when
			// CheckUpdateTime is set.
			if (CheckUpdateTime && result)
			{
				result = ThisUpdate == CRL.ThisUpdate && NextUpdate == CRL.NextUpdate;
			}
			return result;
		}
		
		public int Validate(SBX509.TElX509Certificate Certificate)
		{
			SBUtils.__Global.CheckLicenseKey();
			int result = 0;
			int I;
			bool found;
			int J;
			ArrayList val;
			SBPublicKeyCrypto.TElPublicKeyCrypto PK;
			SBCustomCrypto.TElKeyMaterial KM;
			SBPublicKeyCrypto.TElPublicKeyCryptoFactory tempFactory;
			if (Certificate == null)
			{
				result = CRL_ERROR_INVALID_PARAMETERS;
				return result;
			}
			val = new ArrayList();
			try
			{
				result = CRL_NO_ERROR;
				// Certificate is the one expected to have issued the list, so the list's issuer is
				// matched against its SubjectRDN, not its IssuerRDN.
				for (I = 0; I <= FIssuer.Count - 1; I++)
				{
					Certificate.SubjectRDN.GetValuesByOID(FIssuer.get_OIDs(I), val);
					found = false;
					for (J = 0; J <= val.Count - 1; J++)
					{
						if (SBUtils.__Global.CompareMem(val[J] as byte[], FIssuer[I]))
						{
							found = true;
							break;
						}
					}
					if (!found)
					{
						result = CRL_ERROR_ISSUER_MISMATCH;
						break;
					}
				}
			}
			finally
			{
				ReleaseObject(ref val);
			}
			if (result != CRL_NO_ERROR)
			{
				return result;
			}
			PK = null;
			try
			{
				// Any exception while creating the crypto object leaves PK null, for example when
				// no list has been loaded and FSignatureAlgorithm is null. That case is reported
				// as CRL_ERROR_NO_SUITABLE_CRYPTO.
				tempFactory = new SBPublicKeyCrypto.TElPublicKeyCryptoFactory((SBCryptoProv.TElCustomCryptoProvider)null);
				try
				{
					PK = tempFactory.CreateInstance(FSignatureAlgorithm.Algorithm);
				}
				finally
				{
					ReleaseObject(ref tempFactory);
				}
			}
			catch (Exception)
			{
			}
			if (PK == null)
			{
				result = CRL_ERROR_NO_SUITABLE_CRYPTO;
			}
			if (result != CRL_NO_ERROR)
			{
				return result;
			}
			try
			{
				if (PK is SBPublicKeyCrypto.TElRSAPublicKeyCrypto)
				{
					(PK as SBPublicKeyCrypto.TElRSAPublicKeyCrypto).UseAlgorithmPrefix = true;
				}
				try
				{
					// A certificate without key material fails with CRL_ERROR_NO_SUITABLE_CRYPTO;
					// the return still passes through the finally block that releases PK.
					KM = Certificate.KeyMaterial;
					if (KM == null)
					{
						result = CRL_ERROR_NO_SUITABLE_CRYPTO;
						return result;
					}
					// Parameters come from the list's own algorithm identifier, and exceptions
					// while loading them or the key give CRL_ERROR_INVALID_PARAMETERS.
					PK.LoadParameters(FSignatureAlgorithm);
					PK.KeyMaterial = KM as SBPublicKeyCrypto.TElPublicKeyMaterial;
				}
				catch (Exception)
				{
					result = CRL_ERROR_INVALID_PARAMETERS;
					return result;
				}
				// Without captured to-be-signed bytes nothing can be verified, so
				// CRL_ERROR_INVALID_TBS is returned.
				if ((FTBS?.Length ?? 0) != 0)
				{
					try
					{
						if (PK.VerifyDetached(FTBS, 0, FTBS?.Length ?? 0, FSignature, 0, FSignature?.Length ?? 0) == SBPublicKeyCrypto.TSBPublicKeyVerificationResult.pkvrSuccess)
						{
							result = CRL_NO_ERROR;
						}
						else
						{
							result = CRL_ERROR_INVALID_SIGNATURE;
						}
					}
					catch (Exception)
					{
						result = CRL_ERROR_OPERATION_FAILED;
					}
				}
				else
				{
					result = CRL_ERROR_INVALID_TBS;
				}
			}
			finally
			{
				ReleaseObject(ref PK);
			}
			return result;
		}
		
		public string Location
		{
			get
			{
				// Parsing never sets this; Assign copies it from the source.
				return FLocation;
			}
			set
			{
				FLocation = value;
			}
		}
		
		
		public SBRDN.TElRelativeDistinguishedName Issuer
		{
			get
			{
				return FIssuer;
			}
		}
		
		
		/// <summary>
		/// The setters change only the fields; the saved bytes still come from FCRLBinary.
		/// </summary>
		public DateTime ThisUpdate
		{
			get
			{
				return FThisUpdate;
			}
			set
			{
				FThisUpdate = value;
			}
		}
		
		
		public DateTime NextUpdate
		{
			get
			{
				return FNextUpdate;
			}
			set
			{
				FNextUpdate = value;
			}
		}
		
		
		public int SignatureAlgorithm
		{
			get
			{
				int result = GetSignatureAlgorithm();
				return result;
			}
		}
		
		
		public SBAlgorithmIdentifier.TElAlgorithmIdentifier SignatureAlgorithmIdentifier
		{
			get
			{
				return FSignatureAlgorithm;
			}
		}
		
		
		public byte[] Signature
		{
			get
			{
				return FSignature;
			}
		}
		
		
		/// <summary>
		/// Empty until a load gets past ParseCertList.
		/// </summary>
		public byte[] TBS
		{
			get
			{
				return FTBS;
			}
		}
		
		
		[System.Runtime.CompilerServices.IndexerName("Items")]
		public TElRevocationItem this[int Index]
		{
			get
			{
				TElRevocationItem result = GetItems(Index);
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
		}
		
		
		public TElCRLExtensions Extensions
		{
			get
			{
				return FExtensions;
			}
		}
		
		
		/// <summary>
		/// Length of the stored encoding, 0 when nothing has been loaded or after Clear.
		/// </summary>
		public int CRLSize
		{
			get
			{
				int result = GetCRLSize();
				return result;
			}
		}
	}
}
