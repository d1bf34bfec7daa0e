/*
 * Reads and writes PKCS#7/CMS ContentInfo messages through an ASN.1 tag tree. LoadFromBuffer and
 * LoadFromStream parse one element into FMessage. ProcessMessage then picks a Process* method from
 * the content-type OID, or, with NoOuterContentInfo, from the ContentType set beforehand. That
 * method checks the structure field by field and fills the matching content object, using shared
 * helpers for recipient infos, signer infos, encrypted content, certificates and CRLs.
 * SaveToBuffer and SaveToStream go the other way: they rebuild FMessage from scratch, and
 * SaveMessage calls the Save* method for FContentType. The int-returning parsers give 0 on success
 * and a numeric error code otherwise.
 */
using System;
using System.Runtime.CompilerServices;
using System.Collections;
using SBUtils;
using System.IO;
using SBSymmetricCrypto;
using SBX509;
using SBASN1Tree;
using SBAlgorithmIdentifier;
using SBCustomCertStorage;
using SBCMSUtils;
using SBPKCS7Utils;
using SBCRL;
using SBCRLStorage;

namespace SBPKCS7
{
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class TElPKCS7Message : TSBDisposableBase
	{
		/// <summary>
		/// ASN.1 tree used in both directions. After a load it holds the single parsed top-level
		/// element as its child 0, while SaveMessage turns FMessage itself into the outer SEQUENCE
		/// and adds the OID and [0] wrapper directly to it. It is cleared at the start of every
		/// load and every save, so nothing in it carries over between them.
		/// </summary>
		private SBASN1Tree.TElASN1ConstrainedTag FMessage;
		/// <summary>
		/// Selects the branch in SaveMessage. ProcessMessage overwrites it with the detected type.
		/// When there is no outer ContentInfo, the value set beforehand is what picks the parser,
		/// because Clear does not reset it.
		/// </summary>
		private TSBPKCS7ContentType FContentType;
		/// <summary>
		/// Payload for plain data and unknown content types. For unknown constructed content it
		/// holds the whole encoded element including its header; otherwise it holds only the
		/// content bytes.
		/// </summary>
		byte[] FData;
		/// <summary>
		/// Read only by SaveSignedData: true writes the signed content as a primitive [0], false
		/// writes an OCTET STRING inside a constructed [0].
		/// </summary>
		private bool FUseImplicitContent;
		/// <summary>
		/// Chooses indefinite-length encoding for the constructed tags the Save* methods build.
		/// ProcessSignedData also copies it from the parsed SignedData tag, so a resave keeps the
		/// length form that was read.
		/// </summary>
		private bool FUseUndefSize;
		/// <summary>
		/// Content objects, one per content type. Each is created in the constructor and freed in
		/// Destroy; the Process* and Save* methods fill or read the one that matches FContentType.
		/// </summary>
		private TElPKCS7EnvelopedData FEnvelopedData;
		private TElPKCS7CompressedData FCompressedData;
		private TElPKCS7SignedData FSignedData;
		private TElPKCS7DigestedData FDigestedData;
		private TElPKCS7EncryptedData FEncryptedData;
		private TElPKCS7SignedAndEnvelopedData FSignedAndEnvelopedData;
		private TElPKCS7AuthenticatedData FAuthenticatedData;
		private TElPKCS7TimestampedData FTimestampedData;
		/// <summary>
		/// When true, child 0 of FMessage is treated as the content itself, with no OID or [0]
		/// wrapper. Only ProcessMessage reads it, so saving still writes the wrapper.
		/// </summary>
		private bool FNoOuterContentInfo;
		/// <summary>
		/// When true, an unrecognised content-type OID is kept as ctUnknown through
		/// ProcessUnknownData instead of failing with its own error code.
		/// </summary>
		private bool FAllowUnknownContentTypes;
		/// <summary>
		/// OID bytes of an unknown content type. SaveMessage writes ctUnknown content only when
		/// this is non-empty.
		/// </summary>
		byte[] FCustomContentType;

		/// <summary>
		/// Validates the outer ContentInfo, picks the content tag and dispatches on the content
		/// type. With the wrapper, the OID is the first child and the real content is the first
		/// child of the optional second element. An absent second element yields a null content
		/// tag, which only ProcessData and ProcessUnknownData check for. Each failure path returns
		/// its own code, starting with 7682 for a tree with no elements.
		/// </summary>
		protected internal int ProcessMessage()
		{
			SBASN1Tree.TElASN1CustomTag OuterTag, OidTag, ContentTag;
			byte[] V = null;
			int result;
			// Without NoOuterContentInfo, the first element must be a constructed SEQUENCE (48)
			// whose first child is a primitive OBJECT IDENTIFIER (6). A second child is optional,
			// but if present it must be constructed and non-empty, because its child 0 is read
			// below. With NoOuterContentInfo, every one of these checks is skipped.
			if (FMessage.Count < 1)
				result = 7682;
			else if (!FNoOuterContentInfo && 
				(!(((FMessage.GetField(0)) is SBASN1Tree.TElASN1ConstrainedTag) &&
				((FMessage.GetField(0)) as SBASN1Tree.TElASN1ConstrainedTag).CheckType(48, true)) || 
				((FMessage.GetField(0)) as SBASN1Tree.TElASN1ConstrainedTag).Count < 1 || 
				!(((FMessage.GetField(0)) as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) is 
				SBASN1Tree.TElASN1SimpleTag) || 
				((FMessage.GetField(0)) as SBASN1Tree.TElASN1ConstrainedTag).GetField(0).TagId != 6 || 
				(!(((FMessage.GetField(0)) as SBASN1Tree.TElASN1ConstrainedTag).Count < 2) && 
				(!(((FMessage.GetField(0)) as SBASN1Tree.TElASN1ConstrainedTag).GetField(1) is 
				SBASN1Tree.TElASN1ConstrainedTag) || ((((FMessage.GetField(0)) as 
				SBASN1Tree.TElASN1ConstrainedTag).GetField(1)) as SBASN1Tree.TElASN1ConstrainedTag).Count < 1))))
				result = 7683;
			else 
			{
				// ContentTag ends up as the inner content, not the [0] wrapper, so every Process*
				// method sees the same kind of element whether or not an outer ContentInfo was
				// present.
				if (!FNoOuterContentInfo)
				{
					OuterTag = FMessage.GetField(0);
					OidTag = ((OuterTag) as SBASN1Tree.TElASN1ConstrainedTag).GetField(0);
					if (((OuterTag) as SBASN1Tree.TElASN1ConstrainedTag).Count < 2)
					{
						// A ContentInfo with only an OID carries no content; for data this becomes
						// an empty FData.
						ContentTag = null;
					}
					else
					{
						ContentTag = ((OuterTag) as SBASN1Tree.TElASN1ConstrainedTag).GetField(1);
						ContentTag = ((ContentTag) as SBASN1Tree.TElASN1ConstrainedTag).GetField(0);
					}
				}
				else
				{
					// Here the whole top-level element is the content and there is no OID, so
					// dispatch falls back to the ContentType set before loading.
					ContentTag = FMessage.GetField(0);
					OidTag = null;
				}
				if (OidTag != null)
				{
					V = ((OidTag) as SBASN1Tree.TElASN1SimpleTag).Content;
				}
				else
				{
					SBUtils.__Global.SetLength(ref V, 0);
				}
				// Each branch matches either the OID from the tree or, when there is no OID, the
				// preset content type. It then records the type so a later save writes the same
				// kind of message. The branches are tried in order and the first match wins.
				if ((OidTag != null && SBUtils.__Global.CompareContent(V, __Global.SB_OID_PKCS7_DATA)) || 
					(OidTag == null && FContentType == TSBPKCS7ContentType.ctData))
				{
					FContentType = TSBPKCS7ContentType.ctData;
					result = ProcessData(ContentTag);
				}
				else if ((OidTag != null && SBUtils.__Global.CompareContent(V, __Global.SB_OID_PKCS7_SIGNED_DATA)) || 
					(OidTag == null && FContentType == TSBPKCS7ContentType.ctSignedData))
				{
					FContentType = TSBPKCS7ContentType.ctSignedData;
					result = ProcessSignedData(ContentTag);
				}
				else if ((OidTag != null && SBUtils.__Global.CompareContent(V, __Global.SB_OID_PKCS7_ENVELOPED_DATA)) || 
					(OidTag == null && FContentType == TSBPKCS7ContentType.ctEnvelopedData))
				{
					FContentType = TSBPKCS7ContentType.ctEnvelopedData;
					result = ProcessEnvelopedData(ContentTag);
				}
				else if ((OidTag != null && SBUtils.__Global.CompareContent(V, __Global.SB_OID_PKCS7_COMPRESSED_DATA)) || 
						(OidTag == null && FContentType == TSBPKCS7ContentType.ctCompressedData))
				{
					FContentType = TSBPKCS7ContentType.ctCompressedData;
					result = ProcessCompressedData(ContentTag);
				}
				else if ((OidTag != null && SBUtils.__Global.CompareContent(V, __Global.SB_OID_PKCS7_SIGNED_AND_ENVELOPED_DATA)) || 
					(OidTag == null && FContentType == TSBPKCS7ContentType.ctSignedAndEnvelopedData))
				{
					FContentType = TSBPKCS7ContentType.ctSignedAndEnvelopedData;
					result = ProcessSignedEnvelopedData(ContentTag);
				}
				else if ((OidTag != null && SBUtils.__Global.CompareContent(V, __Global.SB_OID_PKCS7_DIGESTED_DATA)) || 
					(OidTag == null && FContentType == TSBPKCS7ContentType.ctDigestedData))
				{
					FContentType = TSBPKCS7ContentType.ctDigestedData;
					result = ProcessDigestData(ContentTag);
				}
				else if ((OidTag != null && SBUtils.__Global.CompareContent(V, __Global.SB_OID_PKCS7_ENCRYPTED_DATA)) || 
					(OidTag == null && FContentType == TSBPKCS7ContentType.ctEncryptedData))
				{
					FContentType = TSBPKCS7ContentType.ctEncryptedData;
					result = ProcessEncryptedData(ContentTag);
				}
				else if (( OidTag != null && SBUtils.__Global.CompareContent(V, __Global.SB_OID_PKCS7_AUTHENTICATED_DATA)) || 
					(OidTag == null && FContentType == TSBPKCS7ContentType.ctAuthenticatedData))
				{
					FContentType = TSBPKCS7ContentType.ctAuthenticatedData;
					result = ProcessAuthenticatedData(ContentTag);
				}
				else if (( OidTag != null && SBUtils.__Global.CompareContent(V, __Global.SB_OID_PKCS7_TIMESTAMPED_DATA)) || 
					(OidTag == null && FContentType == TSBPKCS7ContentType.ctTimestampedData))
				{
					FContentType = TSBPKCS7ContentType.ctTimestampedData;
					result = ProcessTimestampedData(ContentTag);
				}
				else if (FAllowUnknownContentTypes)
				{
					// Reached only when no known OID matched, or, without an OID, when the preset
					// type is none of the known ones. FCustomContentType keeps the OID so
					// SaveMessage can write it back; with no OID it keeps the empty value Clear
					// gave it.
					FContentType = TSBPKCS7ContentType.ctUnknown;
					if (OidTag != null)
					{
						FCustomContentType = V;
					}
					result = ProcessUnknownData(ContentTag);
				}
				else
					result = 7684;
			}
			return result;
		}

		/// <summary>
		/// Copies the payload of a data content into FData. A null tag (no content) gives an empty
		/// FData and success, and a tag whose TagNum is not 4 fails. A primitive tag's Content is
		/// taken as it is; a constructed tag's content bytes are extracted with the two-pass size
		/// pattern.
		/// </summary>
		protected internal virtual int ProcessData(SBASN1Tree.TElASN1CustomTag Tag)
		{
			int Size;
			int result;
			if (Tag == null)
			{
				SBUtils.__Global.SetLength(ref FData, 0);
				result = 0;
				return result;
			}
			else if (Tag.TagNum != 4)
			{
				result = 7685;
				return result;
			}
			else if (Tag.IsConstrained)
			{
				// Two-pass pattern used throughout this class. The first call with Size 0 reports
				// the needed length in Size, SetLength allocates that length, the second call
				// fills the buffer, and the last SetLength trims it to the written size.
				Size = 0;
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).SaveContentToBuffer(ref FData, ref Size);
				SBUtils.__Global.SetLength(ref FData, Size);
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).SaveContentToBuffer(ref FData, ref Size);
				SBUtils.__Global.SetLength(ref FData, Size);
			}
			else
			{
				FData = (Tag as SBASN1Tree.TElASN1SimpleTag).Content;
			}
			result = 0;
			return result;
		}

		/// <summary>
		/// Stores unknown content for a later resave. Unlike ProcessData, it accepts any tag
		/// number. For a constructed tag it uses SaveToBuffer rather than SaveContentToBuffer, so
		/// FData keeps the element's own header, and SaveMessage then writes FData without adding
		/// one.
		/// </summary>
		protected internal virtual int ProcessUnknownData(SBASN1Tree.TElASN1CustomTag Tag)
		{
			int Size;
			int result;
			if (Tag == null)
			{
				SBUtils.__Global.SetLength(ref FData, 0);
				result = 0;
				return result;
			}
			else if (Tag.IsConstrained)
			{
				Size = 0;
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).SaveToBuffer(ref FData, ref Size);
				SBUtils.__Global.SetLength(ref FData, Size);
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).SaveToBuffer(ref FData, ref Size);
				SBUtils.__Global.SetLength(ref FData, Size);
			}
			else
			{
				FData = (Tag as SBASN1Tree.TElASN1SimpleTag).Content;
			}
			result = 0;
			return result;
		}

		/// <summary>
		/// Parses SignedData: version INTEGER, digest-algorithm SET, encapsulated ContentInfo,
		/// optional [0] certificates, optional [1] CRLs and the SignerInfo SET. The
		/// digest-algorithm SET is only type-checked here, because SaveSignedData rebuilds it from
		/// the signers. Raw encodings of the certificate and CRL elements, and of the bytes around
		/// the content, are cached so SaveSignedData can reproduce them when its Preserve options
		/// are set.
		/// </summary>
		protected internal virtual int ProcessSignedData(SBASN1Tree.TElASN1CustomTag Tag)
		{
			TElPKCS7Message self = this;
			int result;
			SBASN1Tree.TElASN1SimpleTag TmpTag;
			byte[] Data;
			byte[] ContentType = null;
			int Size;
			byte[] EnvDataPrefix = null;
			byte[] EnvDataPostfix = null;

			// The cached encodings start empty, so a message without certificates or CRLs does not
			// keep those of a previous load.
			FSignedData.FEncodedCertificates = SBUtils.__Global.EmptyBuffer();
			FSignedData.FEncodedCRLs = SBUtils.__Global.EmptyBuffer();
			// At least four children are required: version, digest algorithms, content info and
			// signer infos.
			if (!Tag.IsConstrained || Tag.TagId != 48 || 
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).Count < 4 ||
				!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) is SBASN1Tree.TElASN1SimpleTag) ||
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0).TagId != 2)
			{
				result = 7695;
				return result;
			}
			// Keeping the parsed length form makes a later save use the same definite or
			// indefinite encoding.
			FUseUndefSize = Tag.UndefSize;
			TmpTag = ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) as SBASN1Tree.TElASN1SimpleTag);
			Data = TmpTag.Content;
			// Only the last byte of the INTEGER is read, and it must be 0 to 5. For example,
			// content 00 03 gives version 3, while a longer value such as 01 00 is read as version
			// 0.
			if (Data == null || Data.Length < 1 || Data[Data.Length - 1] < 0 ||
				Data[Data.Length - 1] > 5)
			{
				result = 7696;
				return result;
			}
			FSignedData.FVersion = Data[Data.Length - 1];
			if (!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(1) is SBASN1Tree.TElASN1ConstrainedTag) || 
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(1).TagId != 49 || 
				!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(2) is SBASN1Tree.TElASN1ConstrainedTag) ||
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(2).TagId != 48)
			{
				result = 7695;
				return result;
			}
			// Content parts from a previous load are dropped before ProcessContentInfo adds the
			// new ones.
			self.SignedData.ClearContentParts();
			if (!SBCMSUtils.__Global.ProcessContentInfo(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(2) as SBASN1Tree.TElASN1ConstrainedTag),
				self.SignedData, ref ContentType))
			{
				result = 7695;
				return result;
			}
			self.SignedData.ContentType = ContentType;
			// Records the header bytes before the raw content and the end-of-contents bytes after
			// it. SaveSignedData wraps these around RawMultipartContent when PreserveCachedContent
			// is set.
			self.GetEnvelopedContentPrefixAndPostfix(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(2) as SBASN1Tree.TElASN1ConstrainedTag),
				ref EnvDataPrefix, ref EnvDataPostfix);
			FSignedData.FEnvelopedContentPrefix = EnvDataPrefix;
			FSignedData.FEnvelopedContentPostfix = EnvDataPostfix;
			// Field 3 counts as [0] certificates only if more fields follow; Count > 4 guarantees
			// a field 4 for the CRLs or the signer infos.
			if (((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3) is SBASN1Tree.TElASN1ConstrainedTag) &&
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3).TagId == 0xa0 && (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count > 4)
			{
				try 
				{
					// Certificates are loaded into the storage, and the whole [0] element, header
					// included, is cached in FEncodedCertificates. Any exception in either step
					// fails the parse with the general SignedData error.
					self.ProcessCertificates(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3) as SBASN1Tree.TElASN1ConstrainedTag),
						FSignedData.FCertStorage);
					Size = 0;
					(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3).SaveToBuffer(ref FSignedData.FEncodedCertificates, ref Size);
					SBUtils.__Global.SetLength(ref FSignedData.FEncodedCertificates, Size);
					(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3).SaveToBuffer(ref FSignedData.FEncodedCertificates, ref Size);
					SBUtils.__Global.SetLength(ref FSignedData.FEncodedCertificates, Size);
				}
				catch (System.Exception) 
				{
					result = 7695;
					return result;
				}
				// After certificates, field 4 may be [1] CRLs, which again needs a further field
				// (Count > 5) for the signer infos at field 5. Otherwise field 4 itself must be
				// the signer-info SET.
				if (((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4) is SBASN1Tree.TElASN1ConstrainedTag) &&
					(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4).TagId == 0xa1 && (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count > 5)
				{
					try 
					{
						self.ProcessCRLs(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4) as SBASN1Tree.TElASN1ConstrainedTag),
							FSignedData.FCRLStorage);
						Size = 0;
						(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4).SaveToBuffer(ref FSignedData.FEncodedCRLs, ref Size);
						SBUtils.__Global.SetLength(ref FSignedData.FEncodedCRLs, Size);
						(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4).SaveToBuffer(ref FSignedData.FEncodedCRLs, ref Size);
						SBUtils.__Global.SetLength(ref FSignedData.FEncodedCRLs, Size);
					}
					catch (System.Exception) 
					{
						result = 7695;
						return result;
					}
					// With both certificates and CRLs present, field 5 must be the signer-info
					// SET.
					if (((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(5) is SBASN1Tree.TElASN1ConstrainedTag) &&
						(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(5).TagId == 0x31)
						result = self.ProcessSignerInfos(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(5)), SignedData.FSignerList);
					else 
					{
						result = 7695;
						return result;
					}
				}
				else if (((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4) is SBASN1Tree.TElASN1ConstrainedTag) &&
					(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4).TagId == 0x31)
					result = self.ProcessSignerInfos(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4)), SignedData.FSignerList);
				else 
				{
					result = 7695;
					return result;
				}
            }
			else
				if (((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3) is SBASN1Tree.TElASN1ConstrainedTag) &&
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3).TagId == 0xa1 && (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count > 4)
			{
				// No certificates but [1] CRLs at field 3 with a later field present. CRLs are
				// loaded and cached as above, and the signer infos must follow at field 4.
				try 
				{
					self.ProcessCRLs(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3) as SBASN1Tree.TElASN1ConstrainedTag),
						FSignedData.FCRLStorage);
					Size = 0;
					(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3).SaveToBuffer(ref FSignedData.FEncodedCRLs, ref Size);
					SBUtils.__Global.SetLength(ref FSignedData.FEncodedCRLs, Size);
					(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3).SaveToBuffer(ref FSignedData.FEncodedCRLs, ref Size);
					SBUtils.__Global.SetLength(ref FSignedData.FEncodedCRLs, Size);
				}
				catch (System.Exception) 
				{
					result = 7695;
					return result;
				}
				if (((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4) is SBASN1Tree.TElASN1ConstrainedTag) &&
					(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4).TagId == 0x31)
					result = self.ProcessSignerInfos(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4)), SignedData.FSignerList);
				else 
				{
					result = 7695;
					return result;
				}
			}
			else
				if (((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3) is SBASN1Tree.TElASN1ConstrainedTag) &&
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3).TagId == 0x31)
				result = self.ProcessSignerInfos(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3)), SignedData.FSignerList);
			else 
			{
				result = 7695;
				return result;
			}
			// On the success paths this is the result of ProcessSignerInfos, so a bad signer info
			// fails the whole parse. With neither certificates nor CRLs, the signer-info SET was
			// read from field 3, the minimal four-field layout.
			return result;
		}

		/// <summary>
		/// Parses EnvelopedData. FieldIndex tracks the position because originatorInfo is optional.
		/// Without it, the recipients are field 1, the encrypted content info field 2 and the
		/// optional [1] unprotected attributes field 3; with it, every later field moves up by one.
		/// </summary>
		protected internal virtual int ProcessEnvelopedData(SBASN1Tree.TElASN1CustomTag Tag)
		{
			TElPKCS7Message self = this;
			int FieldIndex, i;
			SBASN1Tree.TElASN1SimpleTag TmpTag;
			SBASN1Tree.TElASN1ConstrainedTag CertsTag;
			int result;

			if (!Tag.IsConstrained || Tag.TagId != 48 || (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count < 3 || !((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) is SBASN1Tree.TElASN1SimpleTag) || (Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0).TagId != 2)
			{
				result = 7686;
				return result;
			}
			TmpTag = ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) as SBASN1Tree.TElASN1SimpleTag);
			if (TmpTag.Content == null || TmpTag.Content.Length < 1)
			{
				result = 7686;
				return result;
			}
			// The version is taken from the last byte and must be 0 or 2. Other values give a
			// separate error code from a malformed structure.
			if (TmpTag.Content[TmpTag.Content.Length - 1] != 0 && (TmpTag.Content[TmpTag.Content.Length - 1] != 2))
			{
				result = 7687;
				return result;
			}
			FieldIndex = 1;
			// An optional [0] originatorInfo may hold [0] certificates and/or [1] CRLs. Any other
			// children inside it are ignored.
			if (((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(FieldIndex)).CheckType(0xa0, true))
			{
				CertsTag = ((Tag as 
					SBASN1Tree.TElASN1ConstrainedTag).GetField(FieldIndex) as 
					SBASN1Tree.TElASN1ConstrainedTag);
				// Loop idiom used throughout this class. LastIndex is moved one past the last
				// index and the do-while stops when i reaches it, so this is a plain 0..Count-1
				// loop that is skipped entirely for an empty list.
				int LastIndex = CertsTag.Count - 1;
				i = 0;
				if (i <= LastIndex)
				{
					LastIndex++;
					do
					{
						if (CertsTag.GetField(i).CheckType(0xa0, true))
						{
							self.ProcessCertificates(CertsTag.GetField(i) as SBASN1Tree.TElASN1ConstrainedTag, EnvelopedData.FOriginatorCertificates);
						}
						else if (CertsTag.GetField(i).CheckType(0xa1, true))
						{
							self.ProcessCRLs(CertsTag.GetField(i) as SBASN1Tree.TElASN1ConstrainedTag, EnvelopedData.FOriginatorCRLs);
						}
						i++;
					} while (i != LastIndex);
				}
				FieldIndex++;
			}

			// ProcessRecipientInfos rejects a null or non-SET tag itself. A field that is not
			// constructed arrives there as null through the as-cast.
			result = self.ProcessRecipientInfos((Tag as
				SBASN1Tree.TElASN1ConstrainedTag).GetField(FieldIndex) as SBASN1Tree.TElASN1ConstrainedTag, EnvelopedData.FRecipientList);
			if (result != 0)
			{
				return result;
			}
			FieldIndex++;

			// The bounds are checked here because only three children were guaranteed, and
			// originatorInfo may have used one of them.
			if (!(FieldIndex < (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count &&
				((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(FieldIndex)).IsConstrained &&
				(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(FieldIndex)).TagId == 48)))
			{
				result = 7686;
				return result;
			}
			
			// If no field follows, the result of parsing the encrypted content info is the final
			// result.
			result = self.ProcessEncryptedContentInfo((Tag as
				SBASN1Tree.TElASN1ConstrainedTag).GetField(FieldIndex) as SBASN1Tree.TElASN1ConstrainedTag, EnvelopedData.EncryptedContent);
			FieldIndex++;
			if (FieldIndex >= (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count)
			{
				return result;
			}
			
			// Any field after the encrypted content info must be constructed [1] unprotected
			// attributes.
			if (!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(FieldIndex)).CheckType(0xa1, true))
			{
				result = 7686;
				return result;
			}

			result = __Global.ProcessAttributes((Tag as
				SBASN1Tree.TElASN1ConstrainedTag).GetField(FieldIndex), EnvelopedData.FUnprotectedAttributes);
			return result;
		}

		/// <summary>
		/// Parses CompressedData. It requires exactly three children: a version INTEGER equal to a
		/// single zero byte, an algorithm identifier whose OID must be zlib, and an encapsulated
		/// content info with an OID and [0] content. No decompression happens here; each OCTET
		/// STRING piece is attached to FCompressedData as a content part through its DataSource.
		/// </summary>
		protected internal virtual int ProcessCompressedData(SBASN1Tree.TElASN1CustomTag Tag)
		{
			int i;
			SBASN1Tree.TElASN1ConstrainedTag InfoTag, PartsTag;
			int result;

			if (!(Tag.CheckType(48, true)) || ((Tag as SBASN1Tree.TElASN1ConstrainedTag).Count != 3))
			{
				result = 7710;
				return result;
			}

			// The version must match the single zero byte; FVersion is then set to 0 rather than
			// read from the tag.
			if (!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0).CheckType(2, false)) ||
				!(SBUtils.__Global.CompareContent((((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0)) as SBASN1Tree.TElASN1SimpleTag).Content, (SBConstants.TBufferTypeConst)'\0')))
			{
				result = 7710;
				return result;
			}
			FCompressedData.FVersion = 0;

			if (!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(1).CheckType(48, true)) || 
				(!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(2).CheckType(48, true))))
			{
				result = 7710;
				return result;
			}

			// compression algorithm identifier should be ZLIB
			InfoTag = ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(1) as SBASN1Tree.TElASN1ConstrainedTag);
			if ((InfoTag.Count < 1) || !(InfoTag.GetField(0).CheckType(6, false)) || 
				!(SBUtils.__Global.CompareContent((InfoTag.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content,
					__Global.SB_OID_PKCS7_COMPRESSION_ZLIB)))
			{
				result = 7710;
				return result;
			}

			InfoTag = ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(2) as SBASN1Tree.TElASN1ConstrainedTag);
			if ((InfoTag.Count < 2) || 
				!(InfoTag.GetField(0).CheckType(6, false)) || !(InfoTag.GetField(1).CheckType(0xa0, true)))
			{
				result = 7710;
				return result;
			}

			// The inner OID is stored so SaveCompressedData can write it back; SaveCompressedData
			// uses the data OID when this is empty.
			FCompressedData.ContentType = (InfoTag.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content;

			// Constructed [0]: each child is either a constructed OCTET STRING (36) whose
			// primitive OCTET STRING pieces each become a part, or a primitive OCTET STRING that
			// becomes one part. A piece of any other type fails with a separate error code.
			// Nesting deeper than one constructed level is not accepted.
			if (InfoTag.GetField(1).IsConstrained)
			{
				i = 0;
				int LastIndex = 
					(InfoTag.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag).Count - 1;
				if (i <= LastIndex)
				{
					LastIndex++;
					do
					{
						if (((InfoTag.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag).GetField(i)).CheckType(36, true))
						{
							PartsTag = ((InfoTag.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag).GetField(i) as SBASN1Tree.TElASN1ConstrainedTag);
							int LastPartIndex = PartsTag.Count - 1;
							int j = 0;
							if (j <= LastPartIndex)
							{
								LastPartIndex++;
								do
								{
									if (!PartsTag.GetField(j).CheckType(4, false))
									{
										result = 7711;
										return result;
									}
									FCompressedData.AddContentPart((PartsTag.GetField(j) as SBASN1Tree.TElASN1SimpleTag).DataSource);
									j++;
								} while (j != LastPartIndex);
							}
						}
						else
						{
							if (!((InfoTag.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag).GetField(i)).CheckType(4, false))
							{
								result = 7711;
								return result;
							}
							FCompressedData.AddContentPart(((InfoTag.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag).GetField(i) as SBASN1Tree.TElASN1SimpleTag).DataSource);
						}
						i++;
					} while (i != LastIndex);
				}
			}
			else
			{
				// Primitive [0]: the whole content is a single part.
				FCompressedData.AddContentPart((InfoTag.GetField(1) as SBASN1Tree.TElASN1SimpleTag).DataSource);
			}

			result = 0;

			return result;
		}

		/// <summary>
		/// Parses SignedAndEnvelopedData. The version must be 1, then come the recipient-info SET
		/// at field 1, the digest-algorithm field 2 (not examined here) and the encrypted content
		/// info at field 3. From field 4 follow optional [0] certificates, an optional [1] element
		/// and the signer-info SET. At least five children are required.
		/// </summary>
		protected internal virtual int ProcessSignedEnvelopedData(SBASN1Tree.TElASN1CustomTag Tag)
		{
			TElPKCS7Message self = this;
			int result;
			if (!Tag.IsConstrained || Tag.TagId != 48 || (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count < 5 ||
				!(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) is SBASN1Tree.TElASN1SimpleTag) && ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0).TagId == 2)))
			{
				result = 7706;
				return result;
			}

			if (!(SBUtils.__Global.CompareContent(((((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0)) as SBASN1Tree.TElASN1SimpleTag).Content), (SBConstants.TBufferTypeConst)'\u0001')))
			{
				result = 7707;
				return result;
			}

			if (!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(1).IsConstrained) || (((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(1).TagId != 49)))
			{
				result = 7706;
				return result;
			}

			result = self.ProcessRecipientInfos((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(1) as SBASN1Tree.TElASN1ConstrainedTag, SignedAndEnvelopedData.FRecipientList);
			if (result != 0)
			{
				return result;
			}
			
			if (!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3).IsConstrained))
			{
				result = 7706;
				return result;
			}

			result = self.ProcessEncryptedContentInfo((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3) as SBASN1Tree.TElASN1ConstrainedTag, SignedAndEnvelopedData.FEncryptedContent);
			if (result != 0)
			{
				return result;
			}

			if (!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4).IsConstrained))
			{
				result = 7706;
				return result;
			}

			// Field 4 counts as [0] certificates only when another field follows. Field 5 may then
			// be [1], in which case signer infos are read from field 6 and the [1] element itself
			// is not parsed. Otherwise field 5 is read as the signer-info SET.
			if ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4).TagId == 160 && (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count > 5)
			{
				self.ProcessCertificates(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4) as SBASN1Tree.TElASN1ConstrainedTag), SignedAndEnvelopedData.FCertStorage);

				if (((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(5)).TagId == 161 &&
					((Tag as SBASN1Tree.TElASN1ConstrainedTag).Count > 6))
				{
					result = self.ProcessSignerInfos(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(6)), SignedAndEnvelopedData.FSignerList);
				}
				else if (((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(5).TagId == 49))
				{
					result = self.ProcessSignerInfos(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(5)), SignedAndEnvelopedData.FSignerList);
				}
				else 
				{
					result = 7706;
				}
			}
			else if ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4).TagId == 161 && (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count > 5)
			{
				// [1] at field 4 without certificates: that element is not loaded, and the signer
				// infos must be the constructed SET at field 5.
				if (!(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(5)).IsConstrained) ||
					(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(5)).TagId != 49))
				{
					result = 7706;
					return result;
				}
				result = self.ProcessSignerInfos(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(5)), SignedAndEnvelopedData.FSignerList);
			}
			else if ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4).TagId == 49)
			{
				// Neither optional element is present, so field 4 is the signer-info SET.
				result = self.ProcessSignerInfos(((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(4)), SignedAndEnvelopedData.FSignerList);
			}
			else 
			{
				result = 7706;
				return result;
			}
			return result;
		}

		/// <summary>
		/// Checks the DigestedData shape: exactly four children, a version equal to a single zero
		/// byte, the digest algorithm at field 1 (stored in FDigestedData), the content info at
		/// field 2, and a primitive OCTET STRING at field 3. The content info is decoded into a
		/// local buffer with the two-pass size pattern.
		/// </summary>
		protected internal virtual int ProcessDigestData(SBASN1Tree.TElASN1CustomTag Tag)
		{
			byte[] ContentType = null;
			byte[] Content = null;
			int Size;
			int result;

			if (!Tag.IsConstrained || Tag.TagId != 48 || (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count != 4 || !((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) is SBASN1Tree.TElASN1SimpleTag) || (Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0).TagId != 2)
			{
				result = 7702;
				return result;
			}

			if (!SBUtils.__Global.CompareContent((((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0)) as SBASN1Tree.TElASN1SimpleTag).Content, (SBConstants.TBufferTypeConst)'\0'))
			{
				result = 7703;
				return result;
			}

			SBAlgorithmIdentifier.__Global.ProcessAlgorithmIdentifier((Tag as
				SBASN1Tree.TElASN1ConstrainedTag).GetField(1), ref FDigestedData.FDigestAlgorithm, ref
				FDigestedData.FDigestAlgorithmParams, false);

			if (!(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(2).IsConstrained)
			{
				result = 7702;
				return result;
			}

			// The first ProcessContentInfo call with an empty buffer learns Size, the buffer is
			// then sized, and the second call fills it.
			Size = 0;
			SBUtils.__Global.SetLength(ref Content, Size);
			SBCMSUtils.__Global.ProcessContentInfo((Tag as
				SBASN1Tree.TElASN1ConstrainedTag).GetField(2) as SBASN1Tree.TElASN1ConstrainedTag, ref Content, ref Size, ref ContentType);
			SBUtils.__Global.SetLength(ref Content, Size);

			SBCMSUtils.__Global.ProcessContentInfo((Tag as
				SBASN1Tree.TElASN1ConstrainedTag).GetField(2) as SBASN1Tree.TElASN1ConstrainedTag, ref Content, ref Size, ref ContentType);

			if ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3).IsConstrained || !((Tag as
				SBASN1Tree.TElASN1ConstrainedTag).GetField(3).TagId == 4))
			{
				result = 7702;
				return result;
			}

			result = 0;
			return result;
		}
		
		/// <summary>
		/// EncryptedData has exactly two children: a version that must be a single zero byte, and a
		/// constructed encrypted content info. ProcessEncryptedContentInfo parses the latter into
		/// FEncryptedData's content.
		/// </summary>
		protected internal virtual int ProcessEncryptedData(SBASN1Tree.TElASN1CustomTag Tag)
		{
			TElPKCS7Message self = this;
			int result;

			if (!Tag.IsConstrained || Tag.TagId != 48 || (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count != 2 || !((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) is SBASN1Tree.TElASN1SimpleTag) || (Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0).TagId != 2)
			{
				result = 7704;
				return result;
			}

			if (!SBUtils.__Global.CompareContent(((((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0)) as SBASN1Tree.TElASN1SimpleTag).Content), (SBConstants.TBufferTypeConst)'\0'))
			{
				result = 7705;
				return result;
			}

			if (!(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(1).IsConstrained)
			{
				result = 7704;
				return result;
			}

			result = self.ProcessEncryptedContentInfo((Tag as
				SBASN1Tree.TElASN1ConstrainedTag).GetField(1) as SBASN1Tree.TElASN1ConstrainedTag, EncryptedData.FEncryptedContent);
			return result;
		}

		/// <summary>
		/// Walks the AuthenticatedData fields with index j, checking j &lt; Count before each read.
		/// The fields are: version 0, optional [0] originatorInfo (skipped without parsing),
		/// recipient infos, MAC algorithm, optional [1] digest algorithm, encapsulated content,
		/// optional [2] authenticated attributes, the MAC OCTET STRING and optional [3]
		/// unauthenticated attributes. For example, the five-field form uses j = 0..4 and ends with
		/// j = 5 = Count, so no unauthenticated attributes are read.
		/// </summary>
		protected internal virtual int ProcessAuthenticatedData(SBASN1Tree.TElASN1CustomTag Tag)
		{
			TElPKCS7Message self = this;
			int j;
			int result;

			if (!Tag.IsConstrained || Tag.TagId != 48)
			{
				result = 7704;
				return result;
			}

			j = 0;
			if (j >= ((Tag as SBASN1Tree.TElASN1ConstrainedTag).Count) ||
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j).IsConstrained || (Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j).TagId != 2)
			{
				result = 7708;
				return result;
			}

			if (!SBUtils.__Global.CompareContent(((((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j)) as SBASN1Tree.TElASN1SimpleTag).Content), (SBConstants.TBufferTypeConst)'\0'))
			{
				result = 7709;
				return result;
			}

			j++;
			if (j >= (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count)
			{
				result = 7708;
				return result;
			}

			// Only the tag id is checked, so any element tagged 0xa0 at this position is skipped
			// as originatorInfo.
			if ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j).TagId == 0xa0)
				j++;
			if (j >= (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count)
			{
				result = 7708;
				return result;
			}

			result = self.ProcessRecipientInfos((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j) as SBASN1Tree.TElASN1ConstrainedTag, AuthenticatedData.FRecipientList);
			if (result != 0)
			{
				return result;
			}

			j++;
			if (j >= (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count)
			{
				result = 7708;
				return result;
			}

			result = __Global.ProcessAlgorithmIdentifier((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j), ref AuthenticatedData.FMacAlgorithm, ref AuthenticatedData.FMacAlgorithmParams, false);
			if (result != 0)
			{
				return result;
			}
			
			j++;
			if (j >= (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count)
			{
				result = 7708;
				return result;
			}

			// Optional [1] digest algorithm; SaveAuthenticatedData writes it only when
			// authenticated attributes exist.
			if ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j).TagId == 0xa1)
			{
				result = __Global.ProcessAlgorithmIdentifier((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j), ref AuthenticatedData.FDigestAlgorithm, ref AuthenticatedData.FDigestAlgorithmParams, true);
				if (result != 0)
				{
					return result;
				}
				
				j++;
			}

			if (j >= (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count || !(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j).IsConstrained)
			{
				result = 7708;
				return result;
			}

			// Old content parts are cleared before ProcessContentInfo adds those of this message;
			// FContentType receives the inner OID.
			AuthenticatedData.ClearContentParts();
			if (!(SBCMSUtils.__Global.ProcessContentInfo((Tag as
				SBASN1Tree.TElASN1ConstrainedTag).GetField(j) as SBASN1Tree.TElASN1ConstrainedTag,
				AuthenticatedData, ref AuthenticatedData.FContentType)))
			{
				result = 7708;
				return result;
			}

			j++;
			if (j >= (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count)
			{
				result = 7708;
				return result;
			}

			// Optional [2] authenticated attributes must be constructed. Otherwise this field is
			// taken to be the MAC and checked as such below.
			if ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j).TagId == 0xa2 && (Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j).IsConstrained)
			{
				result = __Global.ProcessAttributes((Tag as
					SBASN1Tree.TElASN1ConstrainedTag).GetField(j), AuthenticatedData.FAuthenticatedAttributes);
				if (result != 0)
				{
					return result;
				}

				j++;
			}

			if (j >= (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count)
			{
				result = 7708;
				return result;
			}

			if ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j).TagId != 4 ||
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j).IsConstrained)
			{
				result = 7708;
				return result;
			}

			// The MAC bytes are only stored here; nothing in this method checks them.
			AuthenticatedData.FMac = ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j) as SBASN1Tree.TElASN1SimpleTag).Content;
			j++;
			// An element after the MAC must be constructed [3] unauthenticated attributes.
			// Elements beyond that one are not looked at.
			if (j < (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count)
			{
				if (!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j).IsConstrained) || ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(j).TagId != 0xa3))
				{
					result = 7708;
					return result;
				}

				result = __Global.ProcessAttributes((Tag as
					SBASN1Tree.TElASN1ConstrainedTag).GetField(j), AuthenticatedData.FUnauthenticatedAttributes);
			}
			
			return result;
		}

		/// <summary>
		/// Parses TimeStampedData: version 1, an optional IA5String (22) data URI, an optional
		/// metadata SEQUENCE, optional OCTET STRING content, and a final constructed [0] holding
		/// the timestamp evidence. The optional elements are taken only when they are not the last
		/// child, because the last child must be the [0]. For example, children INTEGER, IA5String,
		/// SEQUENCE, OCTET STRING, [0] advance i from 0 to 4, which equals Count - 1 and passes.
		/// </summary>
		protected internal virtual int ProcessTimestampedData(SBASN1Tree.TElASN1CustomTag Tag)
		{
			int TimestampIndex, i, j;
			SBASN1Tree.TElASN1ConstrainedTag MetaDataTag, TimestampTag;
			byte[] A = null;
			int result;

			if (!Tag.IsConstrained || Tag.TagId != 48)
			{
				result = 7712;
				return result;
			}

			i = 0;
			// MetaDataTag starts at the outer sequence, is switched to the metadata sequence while
			// that is read, and is then pointed back at the outer one.
			MetaDataTag = (Tag as SBASN1Tree.TElASN1ConstrainedTag);
			if ((i >= MetaDataTag.Count) || MetaDataTag.GetField(i).IsConstrained ||
				(MetaDataTag.GetField(i).TagId != 2))
			{
				result = 7712;
				return result;
			}

			if (!SBUtils.__Global.CompareContent((MetaDataTag.GetField(i) as SBASN1Tree.TElASN1SimpleTag).Content, (SBConstants.TBufferTypeConst)'\u0001'))
			{
				result = 7713;
				return result;
			}
			i++;

			if ((i < MetaDataTag.Count) && MetaDataTag.GetField(i).CheckType(22, false))
			{
				FTimestampedData.DataURI = (MetaDataTag.GetField(i) as SBASN1Tree.TElASN1SimpleTag).Content;
				i++;
			}
			else
			{
				FTimestampedData.DataURI = SBUtils.__Global.EmptyBuffer();
			}

			// The metadata SEQUENCE holds a BOOLEAN hashProtected, an optional UTF8String (12)
			// file name and an optional IA5String (22) media type. After these, an element that is
			// not the last one must be a SET; neither it nor later elements are parsed.
			if ((i < (MetaDataTag.Count - 1)) && MetaDataTag.GetField(i).CheckType(48, true))
			{
				FTimestampedData.MetaDataAvailable = true;
				MetaDataTag = (MetaDataTag.GetField(i) as SBASN1Tree.TElASN1ConstrainedTag);

				if (MetaDataTag.Count < 1)
				{
					result = 7712;
					return result;
				}

				if (!MetaDataTag.GetField(0).CheckType(1, false))
				{
					result = 7712;
					return result;
				}
				FTimestampedData.HashProtected = SBASN1Tree.__Global.ASN1ReadBoolean((MetaDataTag.GetField(0) as SBASN1Tree.TElASN1SimpleTag));

				j = 1;
				if ((j < MetaDataTag.Count) && MetaDataTag.GetField(j).CheckType(12, false))
				{
					FTimestampedData.FileName = (MetaDataTag.GetField(j) as SBASN1Tree.TElASN1SimpleTag).Content;
					j++;
				}
				else
				{
					FTimestampedData.FileName = SBUtils.__Global.EmptyBuffer();
				}

				if ((j < MetaDataTag.Count) && MetaDataTag.GetField(j).CheckType(22, false))
				{
					FTimestampedData.MediaType = (MetaDataTag.GetField(j) as SBASN1Tree.TElASN1SimpleTag).Content;
					j++;
				}
				else
				{
					FTimestampedData.MediaType = SBUtils.__Global.EmptyBuffer();
				}

				if ((j < (MetaDataTag.Count - 1)) && (!MetaDataTag.GetField(j).CheckType(49, true)))
				{
					result = 7712;
					return result;
				}

				// Switch back to the outer sequence and step past the metadata element.
				MetaDataTag = (Tag as SBASN1Tree.TElASN1ConstrainedTag);
				i++;
			}
			else
			{
				FTimestampedData.MetaDataAvailable = false;
			}

			// Earlier content parts are dropped; the content OCTET STRING, if present, becomes the
			// single part.
			FTimestampedData.ClearContentParts();
			if ((i < (MetaDataTag.Count - 1)) && MetaDataTag.GetField(i).CheckType(4, false))
			{
				FTimestampedData.AddContentPart((MetaDataTag.GetField(i) as SBASN1Tree.TElASN1SimpleTag).DataSource);
				i++;
			}

			if (i != (MetaDataTag.Count - 1) || (!MetaDataTag.GetField(i).CheckType(0xa0, true)))
			{
				result = 7712;
				return result;
			}

			// Each evidence entry must be a SEQUENCE that starts with a SEQUENCE. That first
			// element is stored re-encoded as EncodedTimestamp, an optional second SEQUENCE as
			// EncodedCRL (an entry with more than two children fails), and the whole entry as
			// EncodedValue.
			MetaDataTag = (MetaDataTag.GetField(i) as SBASN1Tree.TElASN1ConstrainedTag);
			FTimestampedData.ClearTimestamps();

			int LastIndex = MetaDataTag.Count - 1;
			int Size;
			j = 0;
			if (j <= LastIndex)
			{
				LastIndex++;
				do
				{
					if (!MetaDataTag.GetField(j).CheckType(48, true))
					{
						result = 7712;
						return result;
					}

					TimestampTag = (MetaDataTag.GetField(j) as SBASN1Tree.TElASN1ConstrainedTag);
					if ((TimestampTag.Count < 1) || !(TimestampTag.GetField(0).CheckType(48, true)))
					{
						result = 7712;
						return result;
					}

					TimestampIndex = FTimestampedData.AddTimestamp();
					Size = 0;
					(TimestampTag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).SaveToBuffer(ref A, 0, ref Size);
					SBUtils.__Global.SetLength(ref A, Size);
					(TimestampTag.GetField(0) as SBASN1Tree.TElASN1ConstrainedTag).SaveToBuffer(ref A, 0, ref Size);
					SBUtils.__Global.SetLength(ref A, Size);
					// A copy is stored because A is reused for the next encodings in this entry.
					FTimestampedData[TimestampIndex].EncodedTimestamp = SBUtils.__Global.CloneBuffer(A);
					if (TimestampTag.Count > 1)
					{
						if (!(TimestampTag.Count <= 2) || (!TimestampTag.GetField(1).CheckType(48, true)))
						{
							result = 7712;
							return result;
						}
					
						Size = 0;
						TimestampTag.GetField(1).SaveToBuffer(ref A, 0, ref Size);
						SBUtils.__Global.SetLength(ref A, Size);
						TimestampTag.GetField(1).SaveToBuffer(ref A, 0, ref Size);

						FTimestampedData[TimestampIndex].EncodedCRL = A;
					}
				
					Size = 0;
					TimestampTag.SaveToBuffer(ref A, 0, ref Size);
					SBUtils.__Global.SetLength(ref A, Size);
					TimestampTag.SaveToBuffer(ref A, 0, ref Size);
					
					FTimestampedData[TimestampIndex].EncodedValue = A;

					j++;
				} while (j != LastIndex);
			}

			SBUtils.__Global.ReleaseArray(ref A);
			
			result = 0;
			return result;
		}

		/// <summary>
		/// Requires a constructed SET (49) and parses each child with ProcessRecipientInfo. Each
		/// recipient is added to the list before it is parsed, so after the first failure the
		/// partly filled recipient stays in the list and later children are not read. An empty SET
		/// succeeds with no recipients.
		/// </summary>
		protected internal int ProcessRecipientInfos(SBASN1Tree.TElASN1CustomTag Tag, SBUtils.ArrayList RecipientList)
		{
			int i;
			TElPKCS7Recipient Recipient;
			int result;

			if (Tag == null || !(Tag.IsConstrained) || (Tag.TagId != 49))
			{
				result = 7689;
				return result;
			}

			int LastIndex = (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count - 1;
			i = 0;
			if (i <= LastIndex)
			{
				LastIndex++;
				do
				{
					Recipient = new TElPKCS7Recipient();
					RecipientList.Add(Recipient);
					result = ProcessRecipientInfo((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(i), Recipient);
					if (result != 0)
					{
						return result;
					}
					i++;
				} while (i != LastIndex);
			}
			
			result = 0;
			return result;
		}

		/// <summary>
		/// Reads an issuer-and-serial recipient: a SEQUENCE of at least four children with a
		/// version whose last byte is 0, an IssuerAndSerialNumber, the key-encryption algorithm and
		/// the encrypted key as an OCTET STRING. A version byte other than 0 gets its own error
		/// code, separate from a malformed structure.
		/// </summary>
		protected internal virtual int ProcessRecipientInfo(SBASN1Tree.TElASN1CustomTag Tag, TElPKCS7Recipient Recipient)
		{
			SBASN1Tree.TElASN1SimpleTag TmpTag;
			int result;

			if (!Tag.IsConstrained || Tag.TagId != 48 || (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count < 4 ||
				!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) is SBASN1Tree.TElASN1SimpleTag) || 
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0).TagId != 2)
			{
				result = 7690;
				return result;
			}

			TmpTag = ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) as SBASN1Tree.TElASN1SimpleTag);
			if (TmpTag.Content == null || TmpTag.Content.Length < 1)
			{
				result = 7690;
				return result;
			}
			if (TmpTag.Content[TmpTag.Content.Length - 1] != 0)
			{
				result = 7691;
				return result;
			}

			result = SBCMSUtils.__Global.ProcessIssuerAndSerialNumber((Tag as
				SBASN1Tree.TElASN1ConstrainedTag).GetField(1), Recipient.Issuer);
			if (result != 0)
			{
				return result;
			}

			result = SBAlgorithmIdentifier.__Global.ProcessAlgorithmIdentifier((Tag as
				SBASN1Tree.TElASN1ConstrainedTag).GetField(2), ref Recipient.FKeyEncryptionAlgorithm, ref
				Recipient.FKeyEncryptionAlgorithmParams, false);
			if (result != 0)
			{
				return result;
			}
			// The same algorithm tag is also kept as an algorithm identifier object, next to the
			// raw OID and parameter bytes stored above.
			Recipient.FKeyEncryptionAlgorithmIdentifier = TElAlgorithmIdentifier.CreateFromTag(
				(Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(2) as SBASN1Tree.TElASN1ConstrainedTag);

			if ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3).IsConstrained ||
				!((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3).TagId == 4))
			{
				result = 7692;
				return result;
			}
				
			Recipient.FEncryptedKey = ((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(3) as SBASN1Tree.TElASN1SimpleTag).Content;
			result = 0;
			return result;
		}
		
		/// <summary>
		/// Reads the content-type OID, the content-encryption algorithm and the encrypted content,
		/// which is required here (Count &gt;= 3). The content may be a constructed [0] (160) made
		/// of primitive OCTET STRING pieces, or a primitive [0] (128) holding it in one piece.
		/// Either way each piece becomes a content part, matching the two forms
		/// SaveEncryptedContentInfo writes.
		/// </summary>
		protected internal int ProcessEncryptedContentInfo(SBASN1Tree.TElASN1ConstrainedTag Tag, TElPKCS7EncryptedContent EncryptedContent)
		{
			SBASN1Tree.TElASN1CustomTag TmpTag;
			int i, result;

			if (!Tag.IsConstrained|| Tag.TagId != 48 || Tag.Count < 3 || !(Tag.GetField(0) is SBASN1Tree.TElASN1SimpleTag) || Tag.GetField(0).TagId != 6)
			{
				result = 7688;
				return result;
			}

			EncryptedContent.FContentType = (Tag.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content;
			result = SBAlgorithmIdentifier.__Global.ProcessAlgorithmIdentifier(Tag.GetField(1), ref EncryptedContent.FContentEncryptionAlgorithm, ref EncryptedContent.FContentEncryptionAlgorithmParams, false);
			if (result != 0)
			{
				return result;
			}

			// Parts from an earlier load are removed before the new ones are added.
			EncryptedContent.ClearContentParts();
			TmpTag = Tag.GetField(2);
			if (!(TmpTag.IsConstrained && TmpTag.TagId == 160) && !(!TmpTag.IsConstrained && (TmpTag.TagId == 128)))
			{
				result = 7688;
				return result;
			}

			if (TmpTag.IsConstrained)
			{
				int LastIndex = (TmpTag as SBASN1Tree.TElASN1ConstrainedTag).Count - 1;
				i = 0;
				if (i <= LastIndex)
				{
					LastIndex++;
					do
					{
						if (((TmpTag as SBASN1Tree.TElASN1ConstrainedTag).GetField(i).IsConstrained) ||
							((TmpTag as SBASN1Tree.TElASN1ConstrainedTag).GetField(i).TagId != 4))
						{
							result = 7688;
							return result;
						}

						EncryptedContent.AddContentPart(((TmpTag as SBASN1Tree.TElASN1ConstrainedTag).GetField(i) as SBASN1Tree.TElASN1SimpleTag).DataSource);
						
						i++;
					} while (i != LastIndex);
				}
			}
			else
			{
				EncryptedContent.AddContentPart((TmpTag as SBASN1Tree.TElASN1SimpleTag).DataSource);
			}

			result = 0;
			return result;
		}

		/// <summary>
		/// Replaces the storage content with the certificates in Tag. Each child is re-encoded with
		/// the two-pass size pattern, loaded into one reused certificate object and passed to
		/// Storage.Add with true. A child that throws is skipped silently, so the storage may end
		/// up with fewer certificates than Tag has children.
		/// </summary>
		protected internal void ProcessCertificates(SBASN1Tree.TElASN1ConstrainedTag Tag, SBCustomCertStorage.TElCustomCertStorage Storage)
		{
			int i, Size;
			byte[] Buffer = null;
			// Removing index 0 until Count reaches 0 empties the storage.
			while (true)
			{
				if (Storage.Count <= 0)
				{
					break;
				}
				Storage.Remove(0);
			}

			SBX509.TElX509Certificate Certificate = new SBX509.TElX509Certificate((TSBComponentBase)null);
			int LastIndex = Tag.Count - 1;
			i = 0;
			if (i <= LastIndex)
			{
				LastIndex++;
				do
				{
					Size = 0;
					try 
					{
						SBUtils.__Global.SetLength(ref Buffer, Size);
						(Tag.GetField(i)).SaveToBuffer(ref Buffer, ref Size);
						SBUtils.__Global.SetLength(ref Buffer, Size);
						(Tag.GetField(i)).SaveToBuffer(ref Buffer, ref Size);
						Certificate.LoadFromBuffer(Buffer);
						Storage.Add(Certificate, true);
					}
					catch (System.Exception) 
					{
					}
					i++;
				} while (i != LastIndex);
			}

			// The reused certificate object is freed once all children have been processed.
			SBUtils.__Global.ReleaseArray(ref Buffer);
			object TmpObj = Certificate;
			SBUtils.__Global.FreeAndNil(ref TmpObj);
			Certificate = ((SBX509.TElX509Certificate)TmpObj);
		}

		/// <summary>
		/// Same approach as ProcessCertificates, for CRLs. The storage is cleared, each child is
		/// re-encoded and loaded into one reused CRL object, and failures are skipped. A finally
		/// block frees the buffer and the CRL object even if the loop throws.
		/// </summary>
		protected internal void ProcessCRLs(SBASN1Tree.TElASN1ConstrainedTag Tag, SBCRLStorage.TElMemoryCRLStorage Storage)
		{
			int i, Size;
			byte[] A = null;
			TElCertificateRevocationList CRL;

			Storage.Clear();
			CRL = new SBCRL.TElCertificateRevocationList((SBUtils.Component)null);
			try 
			{
				int LastIndex = Tag.Count - 1;
				i = 0;
				if (i <= LastIndex)
				{
					LastIndex++;
					do
					{
						Size = 0;
						try 
						{
							SBUtils.__Global.SetLength(ref A, Size);
							(Tag.GetField(i)).SaveToBuffer(ref A, ref Size);
							SBUtils.__Global.SetLength(ref A, Size);
							(Tag.GetField(i)).SaveToBuffer(ref A, ref Size);
							CRL.LoadFromBuffer(A);
							Storage.Add(CRL);
						}
						catch (System.Exception) 
						{
						}
						i++;
					} while (i != LastIndex);
				}
			}
			finally
			{	
				SBUtils.__Global.ReleaseArray(ref A);
				object TmpObj = CRL;
				SBUtils.__Global.FreeAndNil(ref TmpObj);
				CRL = ((SBCRL.TElCertificateRevocationList)TmpObj);
			}
		}

		/// <summary>
		/// Parses each child of a constructed tag as a SignerInfo through ProcessSignerInfo. As
		/// with recipients, each signer is added before it is parsed, and the loop stops at the
		/// first nonzero result, which is returned. An empty set returns 0, and a null list gets
		/// its own error code.
		/// </summary>
		protected internal int ProcessSignerInfos(SBASN1Tree.TElASN1CustomTag Tag, SBUtils.ArrayList SignerList)
		{
			int i;
			TElPKCS7Signer Signer;
			int result;

			if (!(Tag.IsConstrained))
			{
				result = 7697;
				return result;
			}

			if (SignerList == null)
			{
				result = 7700;
				return result;
			}

			result = 0;
			int LastIndex = (Tag as SBASN1Tree.TElASN1ConstrainedTag).Count - 1;
			i = 0;
			if (i <= LastIndex)
			{
				LastIndex++;
				do
				{
					Signer = new TElPKCS7Signer();
					SignerList.Add(Signer);
					result = SBPKCS7Utils.__Global.ProcessSignerInfo((Tag as SBASN1Tree.TElASN1ConstrainedTag).GetField(i), Signer);
					if (result != 0)
						break;
					i++;
				} while (i != LastIndex);
			}

			return result;
		}

		/// <summary>
		/// Resets only the payload and custom content-type buffers. Content type, flags and the
		/// content objects keep their values, which is what lets a preset ContentType drive parsing
		/// when there is no outer ContentInfo.
		/// </summary>
		protected internal void Clear()
		{
			SBUtils.__Global.SetLength(ref FData, 0);

			FCustomContentType = SBUtils.__Global.EmptyBuffer();
		}

		/// <summary>
		/// Appends an EnvelopedData SEQUENCE to Tag. It writes the version, an optional [0]
		/// originatorInfo, the recipient infos, the encrypted content info and optional [1]
		/// unprotected attributes, in the order ProcessEnvelopedData reads them.
		/// </summary>
		protected internal void SaveEnvelopedData(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message self = this;
			int i, j, k;
			SBASN1Tree.TElASN1SimpleTag TmpTag;
			SBASN1Tree.TElASN1ConstrainedTag EnvDataTag, CertsTag, SetTag;
			byte[] Buffer = null;

			EnvDataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			EnvDataTag.TagId = 48;
			EnvDataTag.UndefSize = FUseUndefSize;
			TmpTag = (EnvDataTag.GetField(EnvDataTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			TmpTag.TagId = 2;
            TmpTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)FEnvelopedData.Version);

			// originatorInfo is written only when there are certificates or CRLs, each group in
			// its own implicit set. The encoded items go in as headerless simple tags, so each
			// item's own encoding is copied verbatim.
			if ((FEnvelopedData.FOriginatorCertificates.Count > 0) ||
				(FEnvelopedData.FOriginatorCRLs.Count > 0))
			{
				CertsTag = (EnvDataTag.GetField (EnvDataTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
				CertsTag.TagId = 0xa0; // implicit

				if (FEnvelopedData.FOriginatorCertificates.Count > 0)
				{
					SetTag = (CertsTag.GetField(CertsTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
					SetTag.TagId = 0xa0; // implicit certificates
					int LastIndex = FEnvelopedData.FOriginatorCertificates.Count - 1;
					i = 0;
					if (i <= LastIndex)
					{
						LastIndex++;
						do
						{
							k = 0;
							FEnvelopedData.FOriginatorCertificates[i].SaveToBuffer(ref Buffer, ref k);
							SBUtils.__Global.SetLength(ref Buffer, k);
							FEnvelopedData.FOriginatorCertificates[i].SaveToBuffer(ref Buffer, ref k);
							SBUtils.__Global.SetLength(ref Buffer, k);

							TmpTag = (SetTag.GetField(SetTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
							TmpTag.WriteHeader = false;
							TmpTag.Content = SBUtils.__Global.CloneBuffer(Buffer);
							
							i++;
						} while (i != LastIndex);
					}
				}
				if (FEnvelopedData.FOriginatorCRLs.Count > 0)
				{
					SetTag = (CertsTag.GetField(CertsTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
					SetTag.TagId = 0xa1; // implicit CRLs
					int LastIndex = FEnvelopedData.FOriginatorCRLs.Count - 1;
					i = 0;
					if (i <= LastIndex)
					{
						LastIndex++;
						do
						{
							j = 0;
							FEnvelopedData.FOriginatorCRLs[i].SaveToBuffer(ref Buffer, ref j);
							SBUtils.__Global.SetLength(ref Buffer, j);
							FEnvelopedData.FOriginatorCRLs[i].SaveToBuffer(ref Buffer, ref j);
							SBUtils.__Global.SetLength(ref Buffer, j);

							TmpTag = (SetTag.GetField(SetTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
							TmpTag.WriteHeader = false;
							TmpTag.Content = SBUtils.__Global.CloneBuffer(Buffer);
							
							i++ ;
						} while (i != LastIndex);
					}
				}
			}

			self.SaveRecipientInfos((EnvDataTag.GetField(EnvDataTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag), EnvelopedData.FRecipientList);
			self.SaveEncryptedContentInfo((EnvDataTag.GetField(EnvDataTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag), EnvelopedData.FEncryptedContent);

			if (FEnvelopedData.FUnprotectedAttributes.Count > 0)
			{
				CertsTag = (EnvDataTag.GetField(EnvDataTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
				// SaveAttributes is asked for a SET (49); the tag id is replaced afterwards, so
				// the element carries [1] instead, which is what ProcessEnvelopedData expects.
				SBPKCS7Utils.__Global.SaveAttributes(CertsTag, FEnvelopedData.FUnprotectedAttributes, 49);
				CertsTag.TagId = 0xa1;
			}
		}

		/// <summary>
		/// Appends CompressedData: version 0, a zlib algorithm identifier without parameters, and
		/// the encapsulated content info. Its OID is the stored content type, or the data OID when
		/// that is empty. The content comes from DataSource when one is set, and otherwise from a
		/// copy of CompressedContent.
		/// </summary>
		protected internal void SaveCompressedData(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message self = this;
			SBASN1Tree.TElASN1ConstrainedTag CompDataTag;

			CompDataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			CompDataTag.TagId = 48;
			CompDataTag.UndefSize = FUseUndefSize;

			CompDataTag.AddField(false);
			(CompDataTag.GetField(0) as SBASN1Tree.TElASN1SimpleTag).TagId = 2;
			(CompDataTag.GetField(0) as SBASN1Tree.TElASN1SimpleTag).Content = SBUtils.__Global.BytesOfString("\0");

			CompDataTag.AddField(true);
			(CompDataTag.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag).TagId = 48;
			(CompDataTag.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag).AddField(false);
			((CompDataTag.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) as
				SBASN1Tree.TElASN1SimpleTag).TagId = 6;
			((CompDataTag.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag).GetField(0) as
				SBASN1Tree.TElASN1SimpleTag).Content = (byte[])__Global.SB_OID_PKCS7_COMPRESSION_ZLIB;

			CompDataTag.AddField(true);
			CompDataTag = (CompDataTag.GetField(2) as SBASN1Tree.TElASN1ConstrainedTag);
			CompDataTag.TagId = 48;
			CompDataTag.UndefSize = FUseUndefSize;
			SBASN1Tree.TElASN1SimpleTag TmpTag = (CompDataTag.GetField(CompDataTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			TmpTag.TagId = 6;
			if (FCompressedData.ContentType != null && FCompressedData.ContentType.Length > 0)
				TmpTag.Content = SBUtils.__Global.CloneBuffer(FCompressedData.ContentType);
			else
				TmpTag.Content = (byte[])__Global.SB_OID_PKCS7_DATA;

			CompDataTag = (CompDataTag.GetField(CompDataTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			CompDataTag.TagId = 0xa0;
			CompDataTag.UndefSize = FUseUndefSize;
			TmpTag = (CompDataTag.GetField(CompDataTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			// With a FragmentSize above 0, the content tag becomes a constructed OCTET STRING (36)
			// and receives that FragmentSize. Otherwise it is one primitive OCTET STRING.
			if (self.CompressedData.FragmentSize > 0)
			{
				TmpTag.TagId = 36;
				TmpTag.FragmentSize = self.CompressedData.FragmentSize;
			}
			else
			{
				TmpTag.TagId = 4;
			}

			if (self.CompressedData.DataSource == null)
			{
				TmpTag.Content = SBUtils.__Global.CloneBuffer(self.CompressedData.CompressedContent);
			}
			else
			{
				self.CompressedData.DataSource.Clone(TmpTag.DataSource);
			}
		}

		/// <summary>
		/// Appends TimeStampedData in the order ProcessTimestampedData reads it: version 1, the
		/// data URI if non-empty, the metadata SEQUENCE when MetaDataAvailable, the content OCTET
		/// STRING when there is a DataSource or non-empty Content, and last the [0] evidence set.
		/// </summary>
		protected internal void SaveTimestampedData(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message self = this;
			int i;
			SBASN1Tree.TElASN1ConstrainedTag TmpTag, KeyTag;
			SBASN1Tree.TElASN1SimpleTag KeyStag;

			TmpTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			TmpTag.TagId = 48;
			TmpTag.UndefSize = FUseUndefSize;
			KeyStag = (TmpTag.GetField(TmpTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			SBASN1Tree.__Global.ASN1WriteInteger(KeyStag, 1);

			if (FTimestampedData.DataURI != null && FTimestampedData.DataURI.Length > 0)
			{
				KeyStag = (TmpTag.GetField(TmpTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				KeyStag.TagId = 22;
				KeyStag.Content = FTimestampedData.DataURI;
			}

			if (FTimestampedData.MetaDataAvailable)
			{
				KeyTag = (TmpTag.GetField(TmpTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
				KeyTag.TagId = 48;
				KeyStag = (KeyTag.GetField(KeyTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				SBASN1Tree.__Global.ASN1WriteBoolean(KeyStag, FTimestampedData.HashProtected);

				if (FTimestampedData.FileName != null && FTimestampedData.FileName.Length > 0)
				{
					KeyStag = (KeyTag.GetField(KeyTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
					KeyStag.TagId = 12;
					KeyStag.Content = FTimestampedData.FileName;
				}

				if (FTimestampedData.MediaType != null && FTimestampedData.MediaType.Length > 0)
				{
					KeyStag = (KeyTag.GetField(KeyTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
					KeyStag.TagId = 22;
					KeyStag.Content = FTimestampedData.MediaType;
				}
			}

			if ((self.TimestampedData.DataSource != null) || (self.TimestampedData.Content != null && self.TimestampedData.Content.Length > 0))
			{
				KeyStag = (TmpTag.GetField(TmpTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				KeyStag.TagId = 4;
				if (self.TimestampedData.DataSource == null)
				{
					KeyStag.Content = SBUtils.__Global.CloneBuffer(self.TimestampedData.Content);
				}
				else
				{
					self.TimestampedData.DataSource.Clone(KeyStag.DataSource);
				}
			}

			TmpTag = (TmpTag.GetField(TmpTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			TmpTag.TagId = 0xa0;

			int LastIndex = self.TimestampedData.TimestampCount - 1;
			i = 0;
			if (i <= LastIndex)
			{
				LastIndex++;
				do
				{
					// Each evidence entry is a SEQUENCE holding the stored timestamp encoding and,
					// if present, the CRL encoding. Both are written headerless, so the stored
					// bytes appear exactly as kept.
					KeyTag = (TmpTag.GetField(TmpTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
					KeyTag.TagId = 48;
					KeyStag = (KeyTag.GetField(KeyTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
					KeyStag.WriteHeader = false;
					KeyStag.Content = self.TimestampedData[i].EncodedTimestamp;

					if (self.TimestampedData[i].EncodedCRL != null && self.TimestampedData[i].EncodedCRL.Length > 0)
					{
						KeyStag = (KeyTag.GetField(KeyTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
						KeyStag.WriteHeader = false;
						KeyStag.Content = self.TimestampedData[i].EncodedCRL;
					}
					
					i++;
				} while (i != LastIndex);
			}
		}

		/// <summary>
		/// Sets Tag to a SET and adds one SEQUENCE per recipient; an empty list gives an empty SET.
		/// </summary>
		protected internal void SaveRecipientInfos(SBASN1Tree.TElASN1ConstrainedTag Tag, SBUtils.ArrayList RecipientList)
		{
			int i;
			SBASN1Tree.TElASN1ConstrainedTag TmpTag;
			TElPKCS7Message self = this;

			Tag.TagId = 0x31;
			int LastIndex = RecipientList.Count - 1;
			i = 0;
			if (i <= LastIndex)
			{
				LastIndex++;
				do
				{
					TmpTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
					self.SaveRecipientInfo(TmpTag, RecipientList[i] as TElPKCS7Recipient);
					i++;
				} while (i != LastIndex);
			}
		}

		/// <summary>
		/// Writes the issuer-and-serial form. The version is always a single zero byte, the only
		/// value ProcessRecipientInfo accepts, followed by the issuer and serial, the
		/// key-encryption algorithm and a copy of the encrypted key.
		/// </summary>
		protected internal void SaveRecipientInfo(SBASN1Tree.TElASN1ConstrainedTag Tag, TElPKCS7Recipient Recipient)
		{
			SBASN1Tree.TElASN1ConstrainedTag TmpTag;
			SBASN1Tree.TElASN1SimpleTag KeyTag;

			Tag.TagId = 48;
			KeyTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			KeyTag.TagId = 2;
			KeyTag.Content = new byte[1] {0};
			TmpTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			SBCMSUtils.__Global.SaveIssuerAndSerialNumber(TmpTag, Recipient.FIssuer);
			TmpTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			SBAlgorithmIdentifier.__Global.SaveAlgorithmIdentifier(TmpTag, Recipient.FKeyEncryptionAlgorithm,
				Recipient.FKeyEncryptionAlgorithmParams, 0, true);
			KeyTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			KeyTag.TagId = 4;
			KeyTag.Content = SBUtils.__Global.CloneBuffer(Recipient.FEncryptedKey);
		}
		
		/// <summary>
		/// Writes the content type, the algorithm and the encrypted content. With
		/// FUseImplicitContentEncoding off, the content is an OCTET STRING inside a constructed
		/// [0]; with it on, it is a primitive [0] (128) directly. ProcessEncryptedContentInfo
		/// accepts both forms.
		/// </summary>
		protected internal void SaveEncryptedContentInfo(SBASN1Tree.TElASN1ConstrainedTag Tag, TElPKCS7EncryptedContent EncryptedContent)
		{
			SBASN1Tree.TElASN1ConstrainedTag TmpTag;
			SBASN1Tree.TElASN1SimpleTag KeyTag;

			Tag.TagId = 48;
			Tag.UndefSize = FUseUndefSize;
			KeyTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			KeyTag.TagId = 6;
			KeyTag.Content = SBUtils.__Global.CloneBuffer(EncryptedContent.FContentType);
			TmpTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			TmpTag.TagId = 48;
			SBAlgorithmIdentifier.__Global.SaveAlgorithmIdentifier(TmpTag, EncryptedContent.FContentEncryptionAlgorithm,
				EncryptedContent.FContentEncryptionAlgorithmParams, 0, true);

			if (!(EncryptedContent.FUseImplicitContentEncoding))
			{
				TmpTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
				TmpTag.TagId = 0xa0;
				TmpTag.UndefSize = FUseUndefSize;
				KeyTag = (TmpTag.GetField(TmpTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				KeyTag.TagId = 4;
			}
			else 
			{
				KeyTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				KeyTag.TagId = 128; // implicitly tagged
			}

			// DataSource takes precedence; without one, the EncryptedContent bytes are copied.
			if (EncryptedContent.DataSource == null)
			{
				KeyTag.Content = SBUtils.__Global.CloneBuffer(EncryptedContent.EncryptedContent);
			}
			else 
			{
				EncryptedContent.DataSource.Clone(KeyTag.DataSource);
			}
		}

		/// <summary>
		/// Appends a SignedData SEQUENCE: version, a SET of distinct digest algorithms, the
		/// encapsulated content, optional certificates and CRLs, and the signer infos. Content,
		/// certificates and CRLs are either rebuilt from the object state or copied from the bytes
		/// cached by ProcessSignedData. The copy is used when the Preserve options are set and
		/// cached bytes exist, so a resaved message keeps its original encoding of those parts.
		/// </summary>
		protected internal void SaveSignedData(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message self = this;
			SBASN1Tree.TElASN1SimpleTag TmpTag;
			SBASN1Tree.TElASN1ConstrainedTag SignedDataTag, HashAlgsTag;
			SBUtils.ArrayList HashAlgs;
			int i, j;
			bool Found;
			byte[] EmptyBuf = null;
			SBASN1Tree.TElASN1ConstrainedTag HashAlgTag;
			byte[] Content = null;

			Tag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			Tag.TagId = 48;
			Tag.UndefSize = FUseUndefSize;
			TmpTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			TmpTag.TagId = 2;
			TmpTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)FSignedData.Version);

			SignedDataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			SignedDataTag.TagId = 0x31;

			// Collects each distinct digest algorithm once, in first-seen order; for example,
			// signers using A, B, A give the SET {A, B}. The algorithms are written without
			// parameters.
			HashAlgs = new SBUtils.ArrayList();
			try
			{
				int LastSignerIndex = FSignedData.SignerCount - 1;
				i = 0;
				if (i <= LastSignerIndex)
				{
					LastSignerIndex++;
					do
					{
						Found = false;

						int LastAlgIndex = HashAlgs.Count - 1;
						j = 0;
						if (j <= LastAlgIndex)
						{
							LastAlgIndex++;
							do
							{
								if (SBUtils.__Global.CompareMem(HashAlgs[j] as byte[], FSignedData[i].FDigestAlgorithm))
								{
									Found = true;
									break;
								}
								j++;
							} while (j != LastAlgIndex);
						}

						if (!Found)
						{
							HashAlgs.Add(FSignedData[i].FDigestAlgorithm);
						}
						i++;
					} while (i != LastSignerIndex);
				}

				int LastIndex = HashAlgs.Count - 1;
				i = 0;
				if (i <= LastIndex)
				{
					LastIndex++;
					do
					{
						HashAlgTag = (SignedDataTag.GetField(SignedDataTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
						SBUtils.__Global.SetLength(ref EmptyBuf, 0);
						SBAlgorithmIdentifier.__Global.SaveAlgorithmIdentifier(HashAlgTag,
							HashAlgs[i] as byte[],
							EmptyBuf, 0, true);
						i++;
					} while (i != LastIndex);
				}
			}
			finally
			{
				object TmpObj = HashAlgs;
				SBUtils.__Global.FreeAndNil(ref TmpObj);
				HashAlgs = ((SBUtils.ArrayList)TmpObj);
			}
			// Rebuilt content info: the content-type OID, defaulting to data, then the content
			// only if DataSource has bytes. An empty DataSource therefore gives a content info
			// with just the OID.
			if (!self.SignedData.PreserveCachedContent || self.SignedData.RawMultipartContent == null || self.SignedData.RawMultipartContent.Length == 0)
			{
				HashAlgTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
				HashAlgTag.TagId = 48;

				TmpTag = (HashAlgTag.GetField(HashAlgTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				TmpTag.TagId = 6;
				if (FSignedData.FContentType != null && FSignedData.FContentType.Length > 0)
				{
					TmpTag.Content = SBUtils.__Global.CloneBuffer(FSignedData.FContentType);
				}
				else 
				{
					TmpTag.Content = (byte[])__Global.SB_OID_PKCS7_DATA;
				}

				if (FSignedData.DataSource.Size > 0)
				{
					// UseImplicitContent writes the data as a primitive [0] instead of an OCTET
					// STRING inside a constructed [0].
					if (FUseImplicitContent)
					{
						TmpTag = (HashAlgTag.GetField(HashAlgTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
						TmpTag.TagId = 0xa0;
						FSignedData.DataSource.Clone(TmpTag.DataSource);
					}
					else
					{
						SignedDataTag = (HashAlgTag.GetField(HashAlgTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
						SignedDataTag.TagId = 0xa0;
						SignedDataTag.UndefSize = FUseUndefSize;
						TmpTag = (SignedDataTag.GetField(SignedDataTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
						TmpTag.TagId = 4;
						FSignedData.DataSource.Clone(TmpTag.DataSource);
					}
					HashAlgTag.UndefSize = FUseUndefSize;
				}
				else
				{
					HashAlgTag.UndefSize = FUseUndefSize;
				}
			}
			else 
			{
				// Cached path: prefix, raw content and postfix are joined and written headerless.
				// For example, a 4-byte prefix, 100 content bytes and a 2-byte postfix give a
				// 106-byte element laid out as it was read.
				TmpTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				TmpTag.WriteHeader = false;

				int PrefixLength = self.SignedData.FEnvelopedContentPrefix != null ? self.SignedData.FEnvelopedContentPrefix.Length : 0;
				int ContentLength = self.SignedData.RawMultipartContent != null ? self.SignedData.RawMultipartContent.Length : 0;
				int PostfixLength = self.SignedData.FEnvelopedContentPostfix != null ? self.SignedData.FEnvelopedContentPostfix.Length : 0;
								
				SBUtils.__Global.SetLength(ref Content, PrefixLength + ContentLength + PostfixLength);

				SBUtils.__Global.Move(self.SignedData.FEnvelopedContentPrefix, 0, Content, 0,
					PrefixLength);

				SBUtils.__Global.Move(self.SignedData.RawMultipartContent, 0, Content, PrefixLength,
					ContentLength);

				SBUtils.__Global.Move(self.SignedData.FEnvelopedContentPostfix, 0, Content, 
					PrefixLength + ContentLength, 
					PostfixLength);

				TmpTag.Content = Content;
				SBUtils.__Global.ReleaseArray(ref Content);
			}

			// FEncodedCertificates holds the whole [0] element with its header, so it is written
			// headerless. Otherwise certificates are rebuilt from the storage, and only when there
			// are any.
			if (!self.SignedData.PreserveCachedElements || self.SignedData.FEncodedCertificates == null || self.SignedData.FEncodedCertificates.Length == 0)
			{
				if (FSignedData.FCertStorage.Count > 0)
				{
					SignedDataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
					self.SaveCertificates(FSignedData.FCertStorage, SignedDataTag);
					SignedDataTag.TagId = 0xa0;
				}
			}
			else 
			{
				TmpTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				TmpTag.WriteHeader = false;
				TmpTag.Content = self.SignedData.FEncodedCertificates;
			}

			// The same choice for CRLs, using FEncodedCRLs and the [1] tag.
			if (!self.SignedData.PreserveCachedElements || self.SignedData.FEncodedCRLs == null || self.SignedData.FEncodedCRLs.Length == 0)
			{
				if (FSignedData.FCRLStorage.Count > 0)
				{
					SignedDataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
					self.SaveCRLs(FSignedData.FCRLStorage, SignedDataTag);
					SignedDataTag.TagId = 0xa1;
				}
			}
			else 
			{
				TmpTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				TmpTag.WriteHeader = false;
				TmpTag.Content = self.SignedData.FEncodedCRLs;
			}
			SignedDataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			self.SaveSignerInfos(SignedDataTag, FSignedData.FSignerList);
		}

		/// <summary>
		/// Adds one headerless simple tag per certificate, holding a copy of its binary encoding,
		/// so each certificate appears verbatim inside Tag. The caller sets Tag's id.
		/// </summary>
		protected internal void SaveCertificates(SBCustomCertStorage.TElCustomCertStorage Storage, SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			int i;
			SBASN1Tree.TElASN1SimpleTag TmpTag;
			byte[] A = null;

			int LastIndex = Storage.Count - 1;
			i = 0;
			if (i <= LastIndex)
			{
				LastIndex++;
				do
				{
					TmpTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
					TmpTag.WriteHeader = false;
					SBUtils.__Global.SetLength(ref A, Storage[i].CertificateSize);
					Array.Copy(Storage[i].CertificateBinary, 0, A, 0, A.Length);
					TmpTag.Content = SBUtils.__Global.CloneBuffer(A);
					i++;
				} while (i != LastIndex);
			}
			SBUtils.__Global.ReleaseArray(ref A);
		}

		/// <summary>
		/// Same as SaveCertificates for CRLs, using each CRL's SaveToBuffer with the two-pass size
		/// pattern.
		/// </summary>
		protected internal void SaveCRLs(SBCRLStorage.TElCustomCRLStorage Storage, SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			int i, Size;
			SBASN1Tree.TElASN1SimpleTag TmpTag;
			byte[] A = null;

			int LastIndex = Storage.Count - 1;
			i = 0;
			if (i <= LastIndex)
			{
				LastIndex++;
				do
				{
					TmpTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
					TmpTag.WriteHeader = false;
					Size = 0;
					Storage[i].SaveToBuffer(ref A, ref Size);
					SBUtils.__Global.SetLength(ref A, Size);
					Storage[i].SaveToBuffer(ref A, ref Size);
					SBUtils.__Global.SetLength(ref A, Size);
					
					TmpTag.Content = SBUtils.__Global.CloneBuffer(A);
					i++;
				} while (i != LastIndex);
			}

			SBUtils.__Global.ReleaseArray(ref A);
		}

		/// <summary>
		/// Sets Tag to a SET and writes one SignerInfo SEQUENCE per list entry through
		/// SaveSignerInfo.
		/// </summary>
		protected internal void SaveSignerInfos(SBASN1Tree.TElASN1ConstrainedTag Tag, SBUtils.ArrayList SignerList)
		{
			int i;
			SBASN1Tree.TElASN1ConstrainedTag TmpTag;
			Tag.TagId = 0x31;
			int LastIndex = SignerList.Count - 1;
			i = 0;
			if (i <= LastIndex)
			{
				LastIndex++;
				do
				{
					TmpTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
					SBPKCS7Utils.__Global.SaveSignerInfo(TmpTag, SignerList[i] as TElPKCS7Signer);
					i++;
				} while (i != LastIndex);
			}
		}

		/// <summary>
		/// Appends DigestedData: version, digest algorithm, a content info always typed as data
		/// with FContent inside a [0] OCTET STRING, and the digest OCTET STRING. Content and digest
		/// are written as copies.
		/// </summary>
		protected internal void SaveDigestedData(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			SBASN1Tree.TElASN1SimpleTag TmpTag;
			SBASN1Tree.TElASN1ConstrainedTag DataTag, ContentTag;

			DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			DataTag.TagId = 48;
			DataTag.UndefSize = FUseUndefSize;
			TmpTag = (DataTag.GetField(DataTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			TmpTag.TagId = 2;
			TmpTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)FDigestedData.FVersion);
			ContentTag = (DataTag.GetField(DataTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			SBAlgorithmIdentifier.__Global.SaveAlgorithmIdentifier(ContentTag,
				FDigestedData.FDigestAlgorithm, FDigestedData.FDigestAlgorithmParams,
				0, true);

			ContentTag = (DataTag.GetField(DataTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			ContentTag.TagId = 48;

			TmpTag = (ContentTag.GetField(ContentTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			TmpTag.TagId = 6;
			TmpTag.Content = (byte[])__Global.SB_OID_PKCS7_DATA;

			ContentTag = (ContentTag.GetField(ContentTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			ContentTag.TagId = 0xa0;
			TmpTag = (ContentTag.GetField(ContentTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			TmpTag.TagId = 4;
			TmpTag.Content = SBUtils.__Global.CloneBuffer(FDigestedData.FContent);

			TmpTag = (DataTag.GetField(DataTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			TmpTag.TagId = 4;
			TmpTag.Content = SBUtils.__Global.CloneBuffer(FDigestedData.FDigest);
		}

		/// <summary>
		/// Appends EncryptedData: the version and the encrypted content info, the two fields
		/// ProcessEncryptedData requires.
		/// </summary>
		protected internal void SaveEncryptedData(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message self = this;
			SBASN1Tree.TElASN1SimpleTag TmpTag;
			SBASN1Tree.TElASN1ConstrainedTag DataTag;

			DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			DataTag.TagId = 48;
			DataTag.UndefSize = FUseUndefSize;
			TmpTag = (DataTag.GetField(DataTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			TmpTag.TagId = 2;
			TmpTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)FEncryptedData.FVersion);
			self.SaveEncryptedContentInfo((DataTag.GetField(DataTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag), FEncryptedData.FEncryptedContent);
		}

		/// <summary>
		/// Appends SignedAndEnvelopedData: version, recipient infos, a SET of distinct digest
		/// algorithms gathered from the signers as in SaveSignedData, the encrypted content info,
		/// [0] certificates when the storage is non-empty, and the signer infos. No CRL element is
		/// written.
		/// </summary>
		protected internal void SaveSignedAndEnvelopedData(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message self = this;
			SBASN1Tree.TElASN1SimpleTag TmpTag;
			SBASN1Tree.TElASN1ConstrainedTag DataTag, RecipientTag;
			SBUtils.ArrayList HashAlgs;
			int i, j;
			bool Found;

			Tag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			Tag.TagId = 48;
			Tag.UndefSize = FUseUndefSize;
			TmpTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			TmpTag.TagId = 2;
			TmpTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)FSignedAndEnvelopedData.FVersion);

			DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			self.SaveRecipientInfos(DataTag, FSignedAndEnvelopedData.FRecipientList);

			DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			DataTag.TagId = 0x31;
			HashAlgs = new SBUtils.ArrayList();
			try 
			{
				int LastSignerIndex = FSignedAndEnvelopedData.SignerCount - 1;
				i = 0;
				if (i <= LastSignerIndex)
				{
					LastSignerIndex++;
					do
					{
						Found = false;

						int LastAlgIndex = HashAlgs.Count - 1;
						j = 0;
						if (j <= LastAlgIndex)
						{
							LastAlgIndex++;
							do
							{
								if (SBUtils.__Global.CompareMem(HashAlgs[j] as byte[], FSignedAndEnvelopedData.get_Signers(i).FDigestAlgorithm))
								{
									Found = true;
									break;
								}
								j++;
							} while (j != LastAlgIndex);
						}

						if (!Found)
						{
							HashAlgs.Add(FSignedAndEnvelopedData.get_Signers(i).FDigestAlgorithm);
						}
						i++;
					} while (i != LastSignerIndex);
				}
				int LastIndex = HashAlgs.Count - 1;
				i = 0;
				if (i <= LastIndex)
				{
					LastIndex++;
					do
					{
						SBASN1Tree.TElASN1ConstrainedTag HashAlgTag;
						HashAlgTag = (DataTag.GetField(DataTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
						SBAlgorithmIdentifier.__Global.SaveAlgorithmIdentifier(HashAlgTag, HashAlgs[i] as byte[],
							null, 0, true);
						i++;
					} while (i != LastIndex);
				}
			}
			finally
			{
				object TmpObj = HashAlgs;
				SBUtils.__Global.FreeAndNil(ref TmpObj);
				HashAlgs = (SBUtils.ArrayList)TmpObj;
			}
			DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			self.SaveEncryptedContentInfo(DataTag, FSignedAndEnvelopedData.FEncryptedContent);
			if (FSignedAndEnvelopedData.FCertStorage.Count > 0)
			{
				DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
				DataTag.TagId = 0xa0;
				self.SaveCertificates(FSignedAndEnvelopedData.FCertStorage, DataTag);
			}
			DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			self.SaveSignerInfos(DataTag, FSignedAndEnvelopedData.FSignerList);
		}

		/// <summary>
		/// Appends AuthenticatedData: version, recipient infos, MAC algorithm, the encapsulated
		/// content, the MAC and [3] unauthenticated attributes when present. The [1] digest
		/// algorithm and [2] attributes are written only when authenticated attributes exist. The
		/// order matches the index walk in ProcessAuthenticatedData.
		/// </summary>
		protected internal void SaveAuthenticatedData(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message self = this;
			SBASN1Tree.TElASN1SimpleTag TmpTag;
			SBASN1Tree.TElASN1ConstrainedTag DataTag, ContentTag;

			Tag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			Tag.TagId = 48;
			Tag.UndefSize = FUseUndefSize;
			TmpTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			TmpTag.TagId = 2;
			// The version is taken from FAuthenticatedData.
			TmpTag.Content = SBUtils.__Global.GetByteArrayFromByte((byte)FAuthenticatedData.FVersion);

			DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			self.SaveRecipientInfos(DataTag, FAuthenticatedData.FRecipientList);

			DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			SBAlgorithmIdentifier.__Global.SaveAlgorithmIdentifier(DataTag, FAuthenticatedData.FMacAlgorithm, null, 0, true);
			if (FAuthenticatedData.FAuthenticatedAttributes.Count > 0)
			{
				DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
				SBAlgorithmIdentifier.__Global.SaveAlgorithmIdentifier(DataTag, FAuthenticatedData.FDigestAlgorithm, null, 0xa1, true);
			}
			DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			DataTag.TagId = 48;
			TmpTag = (DataTag.GetField(DataTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			TmpTag.TagId = 6;
			TmpTag.Content = FAuthenticatedData.FContentType;
			DataTag = (DataTag.GetField(DataTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			DataTag.TagId = 0xa0;
			// At most one content part is written as a single OCTET STRING from DataSource. More
			// parts go into a constructed OCTET STRING (36) with one primitive piece per part; for
			// example, three parts give three pieces.
			if (FAuthenticatedData.ContentPartCount <= 1)
			{
				TmpTag = (DataTag.GetField(DataTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				TmpTag.TagId = 4;
				FAuthenticatedData.DataSource.Clone(TmpTag.DataSource);
			}
			else 
			{
				ContentTag = (DataTag.GetField(DataTag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
				ContentTag.TagId = 36;
				int LastIndex = FAuthenticatedData.ContentPartCount - 1;
				int i = 0;
				if (i <= LastIndex)
				{
					LastIndex++;
					do
					{
						TmpTag = (ContentTag.GetField(ContentTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
						TmpTag.TagId = 4;
						FAuthenticatedData.get_ContentParts(i).Clone(TmpTag.DataSource);
						i++;
					} while (i != LastIndex);
				}
			}
			if (FAuthenticatedData.FAuthenticatedAttributes.Count > 0)
			{
				DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
				SBPKCS7Utils.__Global.SaveAttributes(DataTag, FAuthenticatedData.FAuthenticatedAttributes, 49);
				DataTag.TagId = 0xa2;
			}
			TmpTag = (Tag.GetField(Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			TmpTag.TagId = 4;
			TmpTag.Content = FAuthenticatedData.FMac;

			if (FAuthenticatedData.FUnauthenticatedAttributes.Count > 0)
			{
				DataTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
				SBPKCS7Utils.__Global.SaveAttributes(DataTag, FAuthenticatedData.FUnauthenticatedAttributes, 49);
				DataTag.TagId = 0xa3;
			}
		}

		/// <summary>
		/// Adds the ContentInfo children to Tag, an OID and a constructed [0] wrapper, then fills
		/// both according to FContentType. For ctUnknown with an empty FCustomContentType, or any
		/// other unmatched type, no branch runs and both children stay unfilled.
		/// </summary>
		protected internal void SaveMessage(SBASN1Tree.TElASN1ConstrainedTag Tag)
		{
			TElPKCS7Message self = this;
			SBASN1Tree.TElASN1ConstrainedTag TmpTag;
			SBASN1Tree.TElASN1SimpleTag KeyTag;
			
			// The OID tag is added first so that it comes before [0]; its content is set in the
			// branch below.
			KeyTag = (Tag.GetField (Tag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
			KeyTag.TagId = 6;

			TmpTag = (Tag.GetField(Tag.AddField(true)) as SBASN1Tree.TElASN1ConstrainedTag);
			TmpTag.TagId = 0xa0;
			TmpTag.UndefSize = FUseUndefSize;
			if (FContentType == TSBPKCS7ContentType.ctEnvelopedData)
			{
				KeyTag.Content = (byte[])__Global.SB_OID_PKCS7_ENVELOPED_DATA;
				self.SaveEnvelopedData(TmpTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctSignedData)
			{
				KeyTag.Content = (byte[])__Global.SB_OID_PKCS7_SIGNED_DATA;
				self.SaveSignedData(TmpTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctDigestedData)
			{
				KeyTag.Content = (byte[])__Global.SB_OID_PKCS7_DIGESTED_DATA;
				self.SaveDigestedData(TmpTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctEncryptedData)
			{
				KeyTag.Content = (byte[])__Global.SB_OID_PKCS7_ENCRYPTED_DATA;
				self.SaveEncryptedData(TmpTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctData)
			{
				// Plain data is stored as one OCTET STRING holding a copy of FData.
				KeyTag.Content = (byte[])__Global.SB_OID_PKCS7_DATA;
				KeyTag = (TmpTag.GetField(TmpTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				KeyTag.TagId = 4;
				KeyTag.Content = SBUtils.__Global.CloneBuffer(FData);
			}
			else if (FContentType == TSBPKCS7ContentType.ctSignedAndEnvelopedData)
			{
				KeyTag.Content = (byte[])__Global.SB_OID_PKCS7_SIGNED_AND_ENVELOPED_DATA;
				self.SaveSignedAndEnvelopedData(TmpTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctAuthenticatedData)
			{
				KeyTag.Content = (byte[])__Global.SB_OID_PKCS7_AUTHENTICATED_DATA;
				self.SaveAuthenticatedData(TmpTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctCompressedData)
			{
				KeyTag.Content = (byte[])__Global.SB_OID_PKCS7_COMPRESSED_DATA;
				self.SaveCompressedData(TmpTag);
			}
			else if (FContentType == TSBPKCS7ContentType.ctTimestampedData)
			{
				KeyTag.Content = (byte[])__Global.SB_OID_PKCS7_TIMESTAMPED_DATA;
				self.SaveTimestampedData(TmpTag);
			}
			else if ((FContentType == TSBPKCS7ContentType.ctUnknown) && ((FCustomContentType != null) &&
				(FCustomContentType.Length > 0)))
			{
				// Unknown content is written headerless, so FData must already be a complete
				// encoding, as ProcessUnknownData stores for constructed content.
				KeyTag.Content = FCustomContentType;
				KeyTag = (TmpTag.GetField(TmpTag.AddField(false)) as SBASN1Tree.TElASN1SimpleTag);
				KeyTag.TagId = 4;
				KeyTag.WriteHeader = false;
				KeyTag.Content = SBUtils.__Global.CloneBuffer(FData);
			}
		}

		/// <summary>
		/// Stores a copy, so later changes to the caller's array do not alter the message; the Data
		/// getter returns FData itself.
		/// </summary>
		protected internal void SetData(byte[] V)
		{
			FData = SBUtils.__Global.CloneBuffer(V);
		}
			     
		/// <summary>
		/// Stores a copy of the OID bytes, like SetData does for the payload.
		/// </summary>
		protected internal void SetCustomContentType(byte[] V)
		{
			FCustomContentType = SBUtils.__Global.CloneBuffer(V);
		}

		/// <summary>
		/// Creates every content object up front, so the accessors return them before any load. The
		/// defaults are indefinite-length encoding, explicit signed content, an expected outer
		/// ContentInfo and acceptance of unknown content types.
		/// </summary>
		public TElPKCS7Message()
		{
			FMessage = new SBASN1Tree.TElASN1ConstrainedTag();
			FEnvelopedData = new TElPKCS7EnvelopedData();
			FEnvelopedData.FOwner = this;
			FCompressedData = new TElPKCS7CompressedData();
			FCompressedData.FOwner = this;
			FSignedData = new TElPKCS7SignedData();
			FSignedData.FOwner = this;
			FDigestedData = new TElPKCS7DigestedData();
			FEncryptedData = new TElPKCS7EncryptedData();
			FEncryptedData.FOwner = this;
			FSignedAndEnvelopedData = new TElPKCS7SignedAndEnvelopedData();
			FAuthenticatedData = new TElPKCS7AuthenticatedData();
			FTimestampedData = new TElPKCS7TimestampedData();
			FUseImplicitContent = false;
			FUseUndefSize = true;
			FNoOuterContentInfo = false;
			FAllowUnknownContentTypes = true;
			FCustomContentType = SBUtils.__Global.EmptyBuffer();
		}


		/// <summary>
		/// Frees the tree and every content object, leaving their fields null through FreeAndNil,
		/// releases both byte buffers, and then calls the base Destroy.
		/// </summary>
		public override void Destroy()
		{
			object TmpObj;


			TmpObj = FMessage;
			SBUtils.__Global.FreeAndNil(ref TmpObj);
			FMessage = ((SBASN1Tree.TElASN1ConstrainedTag)TmpObj);
			TmpObj = FEnvelopedData;
			SBUtils.__Global.FreeAndNil(ref TmpObj);
			FEnvelopedData = ((TElPKCS7EnvelopedData)TmpObj);
			TmpObj = FCompressedData;
			SBUtils.__Global.FreeAndNil(ref TmpObj);
			FCompressedData = ((TElPKCS7CompressedData)TmpObj);
			TmpObj = FSignedData;
			SBUtils.__Global.FreeAndNil(ref TmpObj);
			FSignedData = ((TElPKCS7SignedData)TmpObj);
			TmpObj = FDigestedData;
			SBUtils.__Global.FreeAndNil(ref TmpObj);
			FDigestedData = ((TElPKCS7DigestedData)TmpObj);
			TmpObj = FEncryptedData;
			SBUtils.__Global.FreeAndNil(ref TmpObj);
			FEncryptedData = ((TElPKCS7EncryptedData)TmpObj);
			TmpObj = FSignedAndEnvelopedData;
			SBUtils.__Global.FreeAndNil(ref TmpObj);
			FSignedAndEnvelopedData = ((TElPKCS7SignedAndEnvelopedData)TmpObj);
			TmpObj = FAuthenticatedData;
			SBUtils.__Global.FreeAndNil(ref TmpObj);
			FAuthenticatedData = ((TElPKCS7AuthenticatedData)TmpObj);
			TmpObj = FTimestampedData;
			SBUtils.__Global.FreeAndNil(ref TmpObj);
			FTimestampedData = ((TElPKCS7TimestampedData)TmpObj);
			SBUtils.__Global.ReleaseArrays(ref FData, ref FCustomContentType);

			base.Destroy();
		}

		/// <summary>
		/// Empties the payload buffers and the parsed tree. Content type, flags and content objects
		/// keep their values.
		/// </summary>
		public void Reset()
		{
			TElPKCS7Message self = this;

			self.Clear();

			FMessage.Clear();
		}

		/// <summary>
		/// Parses one top-level element from Buffer into FMessage and interprets it with
		/// ProcessMessage. Clear runs before parsing, so a preset ContentType survives for
		/// NoOuterContentInfo mode. A parse failure returns its own code and leaves the tree empty.
		/// </summary>
		public int LoadFromBuffer(byte[] Buffer)
		{
			TElPKCS7Message self = this;
			int result;
			SBUtils.__Global.CheckLicenseKey();

			// Clearing the tree first makes the parsed element child 0, which ProcessMessage
			// reads.
			FMessage.Clear();
			self.Clear();
			if (FMessage.LoadFromBufferSingle(Buffer) == -1)
			{
				result = 7681;
				FMessage.Clear();
				return result;
			}

			result = self.ProcessMessage();
			return result;
		}

		/// <summary>
		/// Rebuilds FMessage from the current state on every call, making FMessage itself the outer
		/// SEQUENCE. It then encodes it through Buffer and Size with the same convention as the
		/// two-pass SaveToBuffer calls above, and returns the encoder's bool.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			TElPKCS7Message self = this;
			// Clearing first keeps elements from an earlier load or save out of the output.
			FMessage.Clear();
			FMessage.TagId = 48;
			FMessage.UndefSize = FUseUndefSize;
			self.SaveMessage(FMessage);
			bool result = FMessage.SaveToBuffer(ref Buffer, ref Size);
			return result;
		}

		/// <summary>
		/// Stream counterpart of LoadFromBuffer. It sets MaxSimpleTagLength to 8192 on the tree
		/// before reading and passes Count through to LoadFromStreamSingle. On failure it clears
		/// the tree and returns the same code as LoadFromBuffer.
		/// </summary>
		public int LoadFromStream(System.IO.Stream Stream, int Count = 0)
		{
			TElPKCS7Message self = this;
			int result;
			SBUtils.__Global.CheckLicenseKey();

			FMessage.Clear();
			self.Clear();

			FMessage.MaxSimpleTagLength = 8192;
			if (!FMessage.LoadFromStreamSingle(Stream, Count))
			{
				result = 7681;
				FMessage.Clear();
				return result;
			}

			result = self.ProcessMessage();
			return result;
		}

		/// <summary>
		/// Builds the tree the same way as SaveToBuffer and writes it to Stream.
		/// </summary>
		public void SaveToStream(System.IO.Stream Stream)
		{
			TElPKCS7Message self = this;

			FMessage.Clear();
			FMessage.TagId = 48;
			FMessage.UndefSize = FUseUndefSize;
			self.SaveMessage(FMessage);
			FMessage.SaveToStream(Stream);
		}

		/// <summary>
		/// Set this before saving to choose what SaveMessage writes, or before loading when
		/// NoOuterContentInfo is on. A load that finds an OID overwrites it.
		/// </summary>
		public TSBPKCS7ContentType ContentType
		{
			get
			{
				return (FContentType);
			}
			set
			{
				FContentType = value;
			}
		}

		/// <summary>
		/// The getter returns the internal array; the setter stores a copy through SetData.
		/// </summary>
		public byte[] Data
		{
			get
			{
				return (FData);
			}
			set
			{
				TElPKCS7Message self = this;

				self.SetData(value);
			}
		}

		public TElPKCS7EnvelopedData EnvelopedData
		{
			get
			{
				return (FEnvelopedData);
			}
		}

		public TElPKCS7CompressedData CompressedData
		{
			get
			{
				return (FCompressedData);
			}
		}

		public TElPKCS7SignedData SignedData
		{
			get
			{
				return (FSignedData);
			}
		}

		public TElPKCS7DigestedData DigestedData
		{
			get
			{
				return (FDigestedData);
			}
		}

		public TElPKCS7EncryptedData EncryptedData
		{
			get
			{
				return (FEncryptedData);
			}
		}

		public TElPKCS7SignedAndEnvelopedData SignedAndEnvelopedData
		{
			get
			{
				return (FSignedAndEnvelopedData);
			}
		}

		public TElPKCS7AuthenticatedData AuthenticatedData
		{
			get
			{
				return (FAuthenticatedData);
			}
		}

		public TElPKCS7TimestampedData TimestampedData
		{
			get
			{
				return (FTimestampedData);
			}
		}

		/// <summary>
		/// Affects only SaveSignedData.
		/// </summary>
		public bool UseImplicitContent
		{
			get
			{
				return (FUseImplicitContent);
			}
			set
			{
				FUseImplicitContent = value;
			}
		}

		/// <summary>
		/// Also overwritten by ProcessSignedData with the length form of the parsed SignedData.
		/// </summary>
		public bool UseUndefSize
		{
			get
			{
				return (FUseUndefSize);
			}
			set
			{
				FUseUndefSize = value;
			}
		}

		/// <summary>
		/// Only parsing reads this; SaveMessage writes the OID and [0] wrapper regardless.
		/// </summary>
		public bool NoOuterContentInfo
		{
			get
			{
				return (FNoOuterContentInfo);
			}
			set
			{
				FNoOuterContentInfo = value;
			}
		}

		public bool AllowUnknownContentTypes
		{
			get
			{
				return (FAllowUnknownContentTypes);
			}
			set
			{
				FAllowUnknownContentTypes = value;
			}
		}

		/// <summary>
		/// Filled by ProcessMessage for unknown OIDs; the setter stores a copy.
		/// </summary>
		public byte[] CustomContentType
		{
			get
			{
				return (FCustomContentType);
			}
			set
			{
				TElPKCS7Message self = this;

				self.SetCustomContentType(value);
			}
		}


		/// <summary>
		/// Rebuilds the encoded bytes that surround the raw content inside the encapsulated content
		/// info. With only an OID child, the whole encoding becomes the prefix and the postfix
		/// stays empty. With an OID and [0], the prefix is built from four headers: the content
		/// info's, the encoded OID, the [0] header and the inner content's header. The
		/// indefinite-length levels among them add end-of-contents bytes to the postfix.
		/// </summary>
		private void GetEnvelopedContentPrefixAndPostfix(SBASN1Tree.TElASN1ConstrainedTag EnvDataTag, ref byte[] Prefix, ref byte[] Postfix)
		{
			int Size;
			byte[] TmpBuf = null;

			Postfix = SBUtils.__Global.EmptyBuffer();
			Prefix = SBUtils.__Global.EmptyBuffer();
			if (EnvDataTag.Count == 1 && EnvDataTag.GetField(0).CheckType(6, false))
			{
				// detached
				Size = 0;
				EnvDataTag.SaveToBuffer(ref Prefix, 0, ref Size);
				SBUtils.__Global.SetLength(ref Prefix, Size);
				EnvDataTag.SaveToBuffer(ref Prefix, 0, ref Size);
				SBUtils.__Global.SetLength(ref Prefix, Size);
			}
			else if (EnvDataTag.Count >= 2 && EnvDataTag.GetField(0).CheckType(6, false) && EnvDataTag.GetField(1).CheckType(160, true))
			{
				// Indefinite length is written as the tag byte followed by 0x80, with a 00 00
				// terminator at the end. Definite length uses ASN1WriteTagAndLength with the
				// content size.
				if (EnvDataTag.UndefSize)
				{
					Prefix = new byte[2] {(byte)EnvDataTag.TagId, 0x80};
					Postfix = new byte[2] {0, 0};
				}
				else
				{
					Prefix = SBASN1Tree.__Global.ASN1WriteTagAndLength(EnvDataTag.TagId, EnvDataTag.TagContentSize);
				}

				Size = 0;
				(EnvDataTag.GetField(0)).SaveToBuffer(ref TmpBuf, ref Size);
				SBUtils.__Global.SetLength(ref TmpBuf, Size);
				(EnvDataTag.GetField(0)).SaveToBuffer(ref TmpBuf, ref Size);
				SBUtils.__Global.SetLength(ref TmpBuf, Size);
				Prefix = ConcatBuffers(Prefix, TmpBuf);

				if ((EnvDataTag.GetField(1)).UndefSize)
				{
					Prefix = ConcatBuffers(Prefix, new byte[2] {(byte)(EnvDataTag.GetField(1)).TagId, 0x80});
					// Postfix pieces are prepended, so inner terminators come before outer ones,
					// as the nesting requires. For example, an indefinite content info and [0]
					// around a definite OCTET STRING give a prefix of 30 80, the OID, A0 80 and
					// the OCTET STRING header, and a postfix of 00 00 00 00.
					Postfix = ConcatBuffers(new byte[2] {0, 0}, Postfix);
				}
				else
				{
					Prefix = ConcatBuffers(Prefix, SBASN1Tree.__Global.ASN1WriteTagAndLength((EnvDataTag.GetField(1)).TagId, 
						(EnvDataTag.GetField(1)).TagContentSize));
				}

				if ((EnvDataTag.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag).Count < 1)
				{
					return;
				}
				SBASN1Tree.TElASN1CustomTag Tag = (EnvDataTag.GetField(1) as SBASN1Tree.TElASN1ConstrainedTag).GetField(0);
				// An indefinite-length constructed inner tag adds nothing to either buffer. A
				// definite primitive tag uses its DataSource size; a definite constructed one uses
				// its content size.
				if (Tag.UndefSize)
				{
					if (!Tag.IsConstrained)
					{
						Prefix = ConcatBuffers(Prefix, new byte[2] {(byte)Tag.TagId, 0x80});
						Postfix = ConcatBuffers(new byte[2] {0, 0}, Postfix);
					}
				}
				else if (!Tag.IsConstrained)
				{
					Prefix = ConcatBuffers(Prefix, SBASN1Tree.__Global.ASN1WriteTagAndLength(Tag.TagId, (Tag as 
						SBASN1Tree.TElASN1SimpleTag).DataSource.Size));
				}
				else
				{
					Prefix = ConcatBuffers(Prefix, SBASN1Tree.__Global.ASN1WriteTagAndLength(Tag.TagId, 
						Tag.TagContentSize));
				}
			}
		}

		/// <summary>
		/// Returns a new array with First followed by Second, treating null as empty; for example,
		/// [30 80] and null give [30 80].
		/// </summary>
		private static byte[] ConcatBuffers(byte[] First, byte[] Second)
		{
			int FirstLength = First != null ? First.Length : 0;
			int SecondLength = Second != null ? Second.Length : 0;
			byte[] Result = new byte[FirstLength + SecondLength];
			if (FirstLength > 0)
				Array.Copy(First, 0, Result, 0, FirstLength);
			if (SecondLength > 0)
				Array.Copy(Second, 0, Result, FirstLength, SecondLength);
			return Result;
		}
	}
}
