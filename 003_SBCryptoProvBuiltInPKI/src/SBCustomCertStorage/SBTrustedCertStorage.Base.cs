/*
 * Keeps certificates in an abstract store and adds issuer matching, chain discovery, validation
 * and import/export in PKCS#7, PEM, JKS, PKCS#12 and PkiPath form. Storage itself goes through
 * Add, Remove, GetCount and GetCertificates, which concrete subclasses supply. FSharedResource is
 * the reader/writer lock for several of these paths, and FChains caches chain-start indices that
 * are rebuilt lazily whenever FRebuildChains is set. The buffer savers use a two-pass protocol: a
 * call with an empty buffer or zero Size returns false and reports the needed Size, then a call
 * with a buffer of that size writes the data. The stream methods run both passes, or read the
 * stream into one buffer and call the matching buffer loader.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

using SBASN1Tree;
using SBCRL;
using SBCryptoProv;
using SBCustomCertStorage;
using SBJKS;
using SBPEM;
using SBPKCS12;
using SBPKCS7;
using SBRDN;
using SBSharedResource;
using SBSymmetricCrypto;
using SBUtils;
using SBX509;
using SBTypes;
using SBEncoding;
using SBMD;
using SBStrUtils;
using SBSHA;

namespace SBCustomCertStorage
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	[PopulateAsyncMethods(true)]
	public abstract partial class TElCustomCertStorage : TElBaseCertStorage
	{
		
		/// <summary>
		/// Compares only country, state or province, locality, organization, organization unit and
		/// common name, each with ==; both must match for every one of the six.
		/// </summary>
		protected bool Equal(TName N1, TName N2)
		{
			bool result = false;
			result = (N1.Country == N2.Country) && (N1.StateOrProvince == N2.StateOrProvince) && (N1.Locality == N2.Locality) && (N1.Organization == N2.Organization) && (N1.OrganizationUnit == N2.OrganizationUnit) && (N1.CommonName == N2.CommonName);
			return result;
		}
		
		/// <summary>
		/// Alias callback for the sizing pass of SaveToStreamJKSEx. It sets every alias to 64
		/// characters and reports it as assigned, so the size measured there is the size for
		/// 64-character aliases.
		/// </summary>
		protected bool AliasNeededInt(TElX509Certificate Cert, ref string Alias)
		{
			SBUtils.__Global.SetLength(ref Alias, 64);
			bool result = true;
			return result;
		}
		
		/// <summary>
		/// Decides whether Issuer's subject name matches Subject's issuer name and, when bit 1 of
		/// Options is set, whether the key identifiers agree. No signature is checked here;
		/// Validate does that separately through ValidateWithCA.
		/// </summary>
		protected bool IsIssuerCertificate(TElX509Certificate Subject, TElX509Certificate Issuer)
		{
			TElCustomCertStorage _this = this;
			TElRelativeDistinguishedName SubjectIssuer;
			TElRelativeDistinguishedName IssuerSubject;
			int S1;
			int S2;
			bool Found;
			ArrayList Values;
			bool result = false;
			SubjectIssuer = Subject.IssuerRDN;
			IssuerSubject = Issuer.SubjectRDN;
			// Names with a different number of entries can never match, so the search below is
			// skipped.
			if (SubjectIssuer.Count != IssuerSubject.Count)
			{
				return result;
			}
			Values = new ArrayList();
			try
			{
				result = true;
				// Matching does not depend on order: for each entry of the subject's issuer name,
				// every value under the same OID in the issuer's subject name is tried byte by
				// byte. For example, issuer name {C, CN} matches subject name {CN, C} when both
				// values are equal. One entry with no equal value rejects the pair.
				for (S1 = 0; S1 <= (SubjectIssuer.Count - 1); S1++)
				{
					IssuerSubject.GetValuesByOID(SubjectIssuer.get_OIDs(S1), Values);
					Found = false;
					for (S2 = 0; S2 <= (Values.Count - 1); S2++)
					{
						if (SBUtils.__Global.CompareMem(Values[S2] as byte[], SubjectIssuer[S1]))
						{
							Found = true;
							break;
						}
					}
					if (!Found)
					{
						result = false;
						break;
					}
				}
			}
			finally
			{
				object TempObj = Values;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Values = (ArrayList)(TempObj);
			}
			if (!result)
			{
				return result;
			}
			// With bit 1 of Options clear, a name match is enough; the constructor sets this bit
			// by default.
			if ((1 & _this.Options) == 0)
			{
				return result;
			}
			// The key identifiers are compared only when the issuer carries bit 2 and the subject
			// carries bit 1 in their included-extension masks. If either bit is missing, the name
			// match decides the result.
			if (((2 & Issuer.Extensions.Included) == 2) && ((1 & Subject.Extensions.Included) == 1))
			{
				result = SBUtils.__Global.CompareContent(Issuer.Extensions.SubjectKeyIdentifier.KeyIdentifier, Subject.Extensions.AuthorityKeyIdentifier.KeyIdentifier);
			}
			return result;
		}
		
		protected void BuildAllChains()
		{
			TElCustomCertStorage _this = this;
			int i;
			int j;
			bool[] HasAuthKey = null;
			// The read lock covers the whole pass. Clearing FRebuildChains at the end stops
			// GetChainCount and GetChain from rebuilding until something sets the flag again.
			_this.FSharedResource.WaitToRead();
			SBUtils.__Global.SetLength(ref HasAuthKey, _this.Count);
			for (i = 0; i <= (_this.Count - 1); i++)
			{
				HasAuthKey[i] = false;
			}
			for (i = 0; i <= (_this.Count - 1); i++)
			{
				j = GetIssuerCertificate(_this[i]);
				if (j >= 0)
				{
					HasAuthKey[j] = true;
				}
			}
			// FChains is emptied and then grown by one slot for each unmarked index, so it keeps
			// the storage order.
			SBUtils.__Global.SetLength(ref FChains, 0);
			for (i = 0; i <= (_this.Count - 1); i++)
			{
				if (!HasAuthKey[i])
				{
					j = (FChains != null) ? FChains.Length : 0;
					SBUtils.__Global.SetLength(ref FChains, j + 1);
					FChains[j] = i;
				}
			}
			_this.FRebuildChains = false;
			_this.FSharedResource.Done();
		}
		
		/// <summary>
		/// The base storage reports zero certificates; Count and every loop here that uses GetCount
		/// depend on the override in a subclass.
		/// </summary>
		protected virtual int GetCount()
		{
			int result = 0;
			return result;
		}
		
		/// <summary>
		/// Rebuilds the chain cache first if it is marked stale, so the count always reflects the
		/// current contents.
		/// </summary>
		protected int GetChainCount()
		{
			TElCustomCertStorage _this = this;
			if (_this.FRebuildChains)
			{
				_this.BuildAllChains();
			}
			int result = (FChains != null) ? FChains.Length : 0;
			return result;
		}
		
		protected void SetCRL(TElCertificateRevocationList Value)
		{
			if (FCRL != Value)
			{
				FCRL = Value;
			}
		}
		
		protected void SetCryptoProviderManager(TElCustomCryptoProviderManager Value)
		{
			if (FCryptoProviderManager != Value)
			{
				FCryptoProviderManager = Value;
			}
		}
		
		/// <summary>
		/// The base returns null for every index; the indexer and the validation and search loops
		/// read certificates through this method.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual TElX509Certificate GetCertificates(int Index)
		{
			TElX509Certificate result = null;
			return result;
		}
		
		/// <summary>
		/// Returns the storage index of a chain's start certificate, or -1 when Index is outside
		/// FChains. The cache is rebuilt lazily here as well.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public int GetChain(int Index)
		{
			TElCustomCertStorage _this = this;
			if (_this.FRebuildChains)
			{
				_this.BuildAllChains();
			}
			int result;
			if ((Index >= 0) && (Index < ((FChains != null) ? FChains.Length : 0)))
			{
				result = FChains[Index];
			}
			else
			{
				result = -1;
			}
			return result;
		}
		
		/// <summary>
		/// Creates the lock, marks the chain cache stale so the first chain query builds it, and
		/// sets Options to 1, which turns on the key-identifier check in IsIssuerCertificate.
		/// </summary>
		public TElCustomCertStorage(SBUtils.Component Owner)
		{
			FRebuildChains = true;
			FSharedResource = new TElSharedResource();
			FOptions = 1;
		}
		
		public TElCustomCertStorage() : this((SBUtils.Component)null)
		{
		}
		
		/// <summary>
		/// Frees the lock and drops the references to the CRL and the provider manager without
		/// freeing those objects.
		/// </summary>
		public override void Destroy()
		{
			object TempObj = FSharedResource;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FSharedResource = (TElSharedResource)(TempObj);
			FCRL = null;
			FCryptoProviderManager = null;
			base.Destroy();
		}
		
		/// <summary>
		/// Same as the full overload with CheckCACertDates false, so the issuing certificate's own
		/// dates are not checked.
		/// </summary>
		public virtual TSBCertificateValidity Validate(TElX509Certificate Certificate, ref int Reason, DateTime ValidityMoment)
		{
			TSBCertificateValidity result = Validate(Certificate, ref Reason, false, ValidityMoment);
			return result;
		}
		
		/// <summary>
		/// Returns a validity verdict and builds Reason as a bit set: 4 = not yet valid, 8 =
		/// expired, 2 = listed in CRL, 16 = a signature check failed. Bit 32 stays set until the
		/// certificate is found to be self-signed, to have a stored issuer, or to have an identical
		/// stored copy. Any exception gives cvStorageError.
		/// </summary>
		public virtual TSBCertificateValidity Validate(TElX509Certificate Certificate, ref int Reason, bool CheckCACertDates, DateTime ValidityMoment)
		{
			TElCustomCertStorage _this = this;
			TElX509Certificate CACert;
			int I;
			TSBCertificateValidity Result = TSBCertificateValidity.cvOk;
			double CheckMoment;
			SBUtils.__Global.CheckLicenseKey();
			// Bit 32 starts set; if no step below clears it, the result becomes cvInvalid at the
			// end.
			Reason = 32;
			try
			{
				CheckMoment = SBUtils.__Global.DateTimeToOADate(ValidityMoment);
				// A moment that converts to 0 means the current UTC time is used instead.
				if (CheckMoment == 0)
				{
					CheckMoment = SBUtils.__Global.DateTimeToOADate(System.DateTime.Now.ToUniversalTime());
				}
				if (SBUtils.__Global.DateTimeToOADate(Certificate.ValidFrom) > CheckMoment)
				{
					Reason = Reason | 4;
					Result = TSBCertificateValidity.cvInvalid;
				}
				if (SBUtils.__Global.DateTimeToOADate(Certificate.ValidTo) < CheckMoment)
				{
					Reason = Reason | 8;
					Result = TSBCertificateValidity.cvInvalid;
				}
				// A self-signed certificate whose own signature verifies returns at once, as
				// cvSelfSigned or as cvInvalid if its dates failed. The CRL and the storage are
				// then never consulted. If the signature fails, bit 16 is set and the checks below
				// still run.
				if (Certificate.SelfSigned)
				{
					if (Result != TSBCertificateValidity.cvInvalid)
					{
						Result = TSBCertificateValidity.cvSelfSigned;
					}
					Reason = Reason & ~32;
					if (Certificate.Validate())
					{
						return Result;
					}
					Result = TSBCertificateValidity.cvInvalid;
					Reason = Reason | 16;
				}
				// Without a CRL assigned, revocation is not checked at all.
				if (_this.FCRL != null)
				{
					if (_this.FCRL.IsPresent(Certificate))
					{
						Result = TSBCertificateValidity.cvInvalid;
						Reason = Reason | 2;
					}
				}
				// The read lock covers the scan, and the finally block releases it even when the
				// loop returns early.
				_this.FSharedResource.WaitToRead();
				try
				{
					for (I = 0; I <= (_this.GetCount() - 1); I++)
					{
						CACert = _this.GetCertificates(I);
						if (CheckCACertDates && _this.IsIssuerCertificate(Certificate, CACert))
						{
							// With CheckCACertDates, the dates of each stored certificate that
							// issues the validated one are checked.
							if(SBUtils.__Global.DateTimeToOADate(CACert.ValidFrom) > CheckMoment)
							{
								Reason = Reason | 4;
								Result = TSBCertificateValidity.cvInvalid;
							}
							if(SBUtils.__Global.DateTimeToOADate(CACert.ValidTo) < CheckMoment)
							{
								Reason = Reason | 8;
								Result = TSBCertificateValidity.cvInvalid;
							}
						}
						// The first stored issuer whose signature verifies ends the search and
						// clears bits 16 and 32. Bits 4, 8 and 2 and an invalid Result set earlier
						// are kept. An issuer that fails verification sets 16 and the scan goes
						// on, so a later matching issuer can still succeed.
						if (_this.IsIssuerCertificate(Certificate, CACert))
						{
							if (Certificate.ValidateWithCA(CACert))
							{
								Reason = Reason & ~16;
								Reason = Reason & ~32;
								return Result;
							}
							else
							{
								Reason = Reason | 16;
								Reason = Reason & ~32;
								Result = TSBCertificateValidity.cvInvalid;
							}
						}
						else if ((Certificate.CertificateSize == CACert.CertificateSize) && SBUtils.__Global.CompareMem(Certificate.CertificateBinary, CACert.CertificateBinary))
						{
							// A byte-identical copy of the certificate already in the storage
							// counts as found without any signature check.
							Reason = Reason & ~16;
							Reason = Reason & ~32;
							return Result;
						}
					}
				}
				finally
				{
					_this.FSharedResource.Done();
				}
				// Nothing in the storage issued or equals the certificate, so it is rejected even
				// if its dates and CRL status were fine.
				if ((32 & Reason) == 32)
				{
					Result = TSBCertificateValidity.cvInvalid;
				}
			}
			catch (System.Exception)
			{
					// Exceptions from date conversion, CRL lookup or signature checks all end up
					// here and replace any verdict built so far.
					Result = TSBCertificateValidity.cvStorageError;
			}
			return Result;
		}
		
		/// <summary>
		/// Adds every certificate of this storage to the target storage in index order, through the
		/// target's Add.
		/// </summary>
		public virtual void ExportTo(TElCustomCertStorage Storage)
		{		
			TElCustomCertStorage _this = this;
			int I;
			SBUtils.__Global.CheckLicenseKey();
			for (I = 0; I <= (_this.GetCount() - 1); I++)
			{
				Storage.Add(_this[I]);
			}
		}
		
		/// <summary>
		/// Accepts the PKCS#7 data as Unicode base64, plain base64, PEM or raw DER, and decodes it
		/// to binary first. On success it adds every certificate in the signed data and returns 0.
		/// A nonzero code from the PKCS#7 parser is returned as is. Content that is not signed data
		/// raises EElCertStorageError.
		/// </summary>
		public int LoadFromBufferPKCS7(byte[] Buffer)
		{
			TElPKCS7Message Message;
			int I;
			byte[] _buffer = null;
			string Data;
			int _size = (Buffer != null) ? Buffer.Length : 0;
			// The tests run in this order, so input that passes a base64 test is never treated as
			// PEM. Each decode gets a buffer as long as the input, which is large enough because
			// decoding only shrinks the data.
			if (SBPEM.__Global.IsBase64UnicodeSequence(Buffer))
			{
				SBUtils.__Global.SetLength(ref _buffer, _size);
				SBEncoding.__Global.Base64UnicodeDecode(Buffer, ref _buffer, ref _size);
			}
			else if (SBPEM.__Global.IsBase64Sequence(Buffer))
			{
				SBUtils.__Global.SetLength(ref _buffer, _size);
				SBEncoding.__Global.Base64Decode(Buffer, ref _buffer, ref _size);
			}
			else if (SBPEM.__Global.IsPEMSequence(Buffer))
			{
				SBUtils.__Global.SetLength(ref _buffer, _size);
				Data = SBUtils.__Global.StringOfBytes(Buffer);
				// Keeps the text between the end of the BEGIN line and the start of the END line,
				// whatever the label.
				int PemStart = Data.IndexOf("-----", Data.IndexOf("-----BEGIN ") + 11) + 5;
				Data = Data.Substring(PemStart, Data.IndexOf("-----END ", PemStart) - PemStart);
				SBEncoding.__Global.Base64Decode(SBUtils.__Global.BytesOfString(Data), ref _buffer, ref _size);
			}
			else
			{
				// Anything else is taken to be binary DER and copied, so the finally block
				// releases only the copy and never the caller's array.
				_buffer = SBUtils.__Global.CloneBuffer(Buffer);
			}
			int result;
			try
			{
				Message = new TElPKCS7Message();
				try
				{
					result = Message.LoadFromBuffer(_buffer);
					// A parse failure returns before the lock is taken and before any certificate
					// is added.
					if (result != 0)
					{
						return result;
					}
					if (Message.ContentType != TSBPKCS7ContentType.ctSignedData)
					{
						throw new EElCertStorageError("No signed data found");
					}
					// The write lock keeps readers from seeing the storage while the certificates
					// are added.
					FSharedResource.WaitToWrite();
					try
					{
						for (I = 0; I <= (Message.SignedData.Certificates.Count - 1); I++)
						{
							Add(Message.SignedData.Certificates[I]);
						}
					}
					finally
					{
						FSharedResource.Done();
					}
				}
				finally
				{
					object TempObj = Message;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Message = (TElPKCS7Message)(TempObj);
				}
			}
			finally
			{
				SBUtils.__Global.ReleaseArray(ref _buffer);
			}
			return result;
		}
		
		/// <summary>
		/// Wraps every certificate in a signed-data message, version 1, with no signers, and
		/// serialises it. Buffer and Size follow the two-pass convention of the PKCS#7 writer. The
		/// read lock is held from before the export until the message is saved.
		/// </summary>
		public bool SaveToBufferPKCS7(ref byte[] Buffer, ref int Size)
		{
			TElPKCS7Message Message;
			bool result;
			SBUtils.__Global.CheckLicenseKey();
			FSharedResource.WaitToRead();
			Message = new TElPKCS7Message();
			Message.ContentType = TSBPKCS7ContentType.ctSignedData;
			try
			{
				Message.SignedData.Version = 1;
				ExportTo(Message.SignedData.Certificates);
				result = Message.SaveToBuffer(ref Buffer, ref Size);
			}
			finally
			{
				FSharedResource.Done();
				object TempObj = Message;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Message = (TElPKCS7Message)(TempObj);
			}
			return result;
		}
		
		/// <summary>
		/// A Count of 0 means everything from the current position to the end of the stream. A
		/// nonzero Count is reduced to the bytes that remain.
		/// </summary>
		public int LoadFromStreamPKCS7(Stream Stream, int Count = 0)
		{
			TElCustomCertStorage _this = this;
			byte[] Buffer = null;
			int Res;
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			else
			{
				Count = (int)SBUtils.__Global.Min(Count, Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Buffer, Count);
			Stream.Read(Buffer, 0, Count);
			Res = _this.LoadFromBufferPKCS7(Buffer);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return Res;
		}
		
		/// <summary>
		/// The first call, with an empty buffer, only measures Size. The second call fills a buffer
		/// of that size, and the data is written only if that call succeeds.
		/// </summary>
		public bool SaveToStreamPKCS7(Stream Stream)
		{
			TElCustomCertStorage _this = this;
			byte[] Buffer = null;
			int Size = 0;
			bool result;
			SBUtils.__Global.SetLength(ref Buffer, 0);
			_this.SaveToBufferPKCS7(ref Buffer, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			result = _this.SaveToBufferPKCS7(ref Buffer, ref Size);
			if (result)
			{
				Stream.Write(Buffer, 0, Size);
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}
		
		/// <summary>
		/// Walks the PEM blocks in order and loads each CERTIFICATE or X509 CERTIFICATE block. If
		/// the block right after it is a private key, that key is loaded together with the
		/// certificate. Blocks with other labels are skipped. Certificates that fail to load are
		/// dropped quietly, and the method returns 0 in every case.
		/// </summary>
		public int LoadFromBufferPEM(byte[] Buffer, string Password)
		{
			TElCustomCertStorage _this = this;
			int Size;
			int Start;
			int MessageLen;
			int T;
			int r;
			string Header = null;
			byte[] _buffer = null;
			TElX509Certificate Certificate;
			Size = (Buffer != null) ? Buffer.Length : 0;
			MessageLen = 0;
			Start = 0;
			while (true)
			{
				// MessageLen is nonzero here only when the previous pass looked ahead to a block
				// that was not a key; that block is then handled without searching again.
				if (MessageLen == 0)
				{
					_this.FindPEMMessage(ref Start, ref MessageLen, ref Header, Buffer, Size);
					if (MessageLen == 0)
					{
						break;
					}
				}
				if (SBUtils.__Global.CompareStr(Header, "CERTIFICATE") == 0 ||
					SBUtils.__Global.CompareStr(Header, "X509 CERTIFICATE") == 0
				)
				{
					SBUtils.__Global.SetLength(ref _buffer, MessageLen);
					SBUtils.__Global.Move(Buffer, Start, _buffer, 0, MessageLen);
					Start += MessageLen;
					_this.FindPEMMessage(ref Start, ref MessageLen, ref Header, Buffer, Size);
					// The last 11 characters of the label are compared, so "RSA PRIVATE KEY" (15
					// long, copy from position 5) and "PRIVATE KEY" both qualify. The key block is
					// appended after a CR LF and consumed, so the certificate loader sees both
					// blocks in one buffer.
					if (MessageLen > 0 && Header != null && Header.Length >= 11 &&
						SBUtils.__Global.CompareStr(SBStrUtils.__Global.Copy(Header, Header.Length - 10, 11), "PRIVATE KEY") == 0
					)
					{
						T = (_buffer != null) ? _buffer.Length : 0;
						SBUtils.__Global.SetLength(ref _buffer, T + MessageLen + 2);
						_buffer[T] = 13;
						_buffer[T + 1] = 10;
						SBUtils.__Global.Move(Buffer, Start, _buffer, T + 2, MessageLen);
						Start += MessageLen;
						MessageLen = 0;
					}
					Certificate = new TElX509Certificate(null);
					// Password is passed to every certificate, so an encrypted key block is
					// decrypted with the same password.
					r = Certificate.LoadFromBufferPEM(_buffer, 0, (_buffer != null) ? _buffer.Length : 0, Password);
					if (r == 0)
					{
						Add(Certificate);
					}
					object TempObj = Certificate;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Certificate = (TElX509Certificate)(TempObj);
				}
				else
				{
					// An unwanted block is consumed, and the next pass searches from just after
					// it.
					Start += MessageLen;
					MessageLen = 0;
				}
			}
			r = 0;
			return r;
		}
		
		/// <summary>
		/// Uses the fixed algorithm constant shown below with CBC mode for any private key that
		/// gets exported.
		/// </summary>
		public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size, string Password)
		{
			TElCustomCertStorage _this = this;
			bool result = _this.SaveToBufferPEM(ref Buffer, ref Size, Password, 28675, TSBSymmetricCryptoMode.cmCBC);
			return result;
		}
		
		/// <summary>
		/// Writes each certificate as PEM, followed by its private key as PEM when the key exists
		/// and can be extracted. The key is encrypted with the given algorithm, mode and password.
		/// When Size or Buffer is missing, it only measures.
		/// </summary>
		public bool SaveToBufferPEM(ref byte[] Buffer, ref int Size, string Password, int EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode)
		{
			TElCustomCertStorage _this = this;
			int Start;
			int Len;
			int I;
			byte[] TempBuffer = null;
			byte[] TempBuffer2 = null;
			bool result;
			// Measuring pass: each Len = 0 call returns the length the item needs, and these
			// lengths are summed into Size. For example, two 1200-byte certificates with one
			// 1700-byte key give 4100. The method returns false.
			if (Size == 0 || Buffer == null)
			{
				Start = 0;
				for (I = 0; I <= (_this.Count - 1); I++)
				{
					Len = 0;
					_this[I].SaveToBufferPEM(ref TempBuffer, ref Len, Password);
					Start += Len;
					if (_this[I].PrivateKeyExists && _this[I].PrivateKeyExtractable)
					{
						Len = 0;
						_this[I].SaveKeyToBufferPEM(ref TempBuffer, ref Len, EncryptionAlgorithm, EncryptionMode, Password);
						Start += Len;
					}
				}
				Size = Start;
				result = false;
				return result;
			}
			// Each item is measured, TempBuffer is grown to Start + Len, and the item is encoded
			// into TempBuffer2 and appended. Items whose encoding fails are left out and do not
			// advance Start.
			Start = 0;
			for (I = 0; I <= (_this.Count - 1); I++)
			{
				Len = 0;
				_this[I].SaveToBufferPEM(ref TempBuffer, ref Len, Password);
				SBUtils.__Global.SetLength(ref TempBuffer, Start + Len);
				SBUtils.__Global.SetLength(ref TempBuffer2, Len);
				if (_this[I].SaveToBufferPEM(ref TempBuffer2, ref Len, Password))
				{
					SBUtils.__Global.Move(TempBuffer2, 0, TempBuffer, Start, Len);
					Start += Len;
				}
				if (_this[I].PrivateKeyExists && _this[I].PrivateKeyExtractable)
				{
					Len = 0;
					_this[I].SaveKeyToBufferPEM(ref TempBuffer, ref Len, EncryptionAlgorithm, EncryptionMode, Password);
					SBUtils.__Global.SetLength(ref TempBuffer, Start + Len);
					SBUtils.__Global.SetLength(ref TempBuffer2, Len);
					if (_this[I].SaveKeyToBufferPEM(ref TempBuffer2, ref Len, EncryptionAlgorithm, EncryptionMode, Password))
					{
						SBUtils.__Global.Move(TempBuffer2, 0, TempBuffer, Start, Len);
						Start += Len;
					}
				}
			}
			// If the caller's Size is too small, nothing is copied and the needed size is
			// returned. Otherwise the output is copied and Size is set to the bytes written.
			if (Size < Start)
			{
				Size = Start;
				result = false;
			}
			else
			{
				SBUtils.__Global.Move(TempBuffer, 0, Buffer, 0, Start);
				Size = Start;
				result = true;
			}
			SBUtils.__Global.ReleaseArray(ref TempBuffer);
			return result;
		}
		
		/// <summary>
		/// A Count of 0 reads to the end of the stream. A nonzero Count is used as given, without
		/// being reduced to the bytes that remain.
		/// </summary>
		public int LoadFromStreamPEM(Stream Stream, string Password, int Count = 0)
		{
			TElCustomCertStorage _this = this;
			byte[] Buffer = null;
			int Res;
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Buffer, Count);
			Stream.Read(Buffer, 0, Count);
			Res = _this.LoadFromBufferPEM(Buffer, Password);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return Res;
		}
		
		public bool SaveToStreamPEM(Stream Stream, string Password)
		{
			TElCustomCertStorage _this = this;
			bool result = _this.SaveToStreamPEM(Stream, Password, 28675, TSBSymmetricCryptoMode.cmCBC);
			return result;
		}
		
		/// <summary>
		/// Two passes: the first measures Size, the second fills a buffer of that size, and only a
		/// successful second pass writes to the stream.
		/// </summary>
		public bool SaveToStreamPEM(Stream Stream, string Password, int EncryptionAlgorithm, TSBSymmetricCryptoMode EncryptionMode)
		{
			bool result;
			int Size = 0;
			byte[] Buffer = null;
			TElCustomCertStorage _this = this;
			SBUtils.__Global.SetLength(ref Buffer, 0);
			_this.SaveToBufferPEM(ref Buffer, ref Size, Password, EncryptionAlgorithm, EncryptionMode);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			result = _this.SaveToBufferPEM(ref Buffer, ref Size, Password, EncryptionAlgorithm, EncryptionMode);
			if (result)
			{
				Stream.Write(Buffer, 0, Size);
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}
		
		/// <summary>
		/// Adds trusted-certificate entries directly. For a key entry it adds the key certificate
		/// with its private key, followed by the rest of that entry's certificates. The result
		/// turns false when a key can't be decrypted or loaded, but the certificates are still
		/// added.
		/// </summary>
		public bool LoadFromBufferJKS(byte[] Buffer, string Pass, TElJKSPasswordEvent OnPasswordNeeded = null)
		{
			TElJKS JKS;
			int I;
			int J;
			int Len;
			TElX509Certificate Cert;
			string PKPass;
			string Alias;
			bool Continue;
			byte[] PKBlob = null;
			bool result = true;
			SBUtils.__Global.CheckLicenseKey();
			JKS = new TElJKS();
			try
			{
				Len = 0;
				int _size = (Buffer != null) ? Buffer.Length : 0;
				if (JKS.LoadFromBuffer(Buffer, _size, ref Len, Pass) == 0)
				{
					for (I = 0; I <= (JKS.Entries_Count - 1); I++)
					{
						// Entries that are not private keys are taken as single trusted
						// certificates.
						if (!JKS.get_IsPrivateKey(I))
						{
							Add(JKS.GetTrustedCertificate(I));
						}
						else if (JKS[I] > 0)
						{
							// Only key entries holding at least one certificate are imported.
							// Certificate 0 receives the key, and certificates 1 and up follow
							// unchanged.
							Cert = JKS.GetKeyCertificate(I, 0);
							Alias = JKS.GetAlias(I);
							Continue = true;
							PKPass = Pass;
							// The store password is tried first. After that, the handler is asked
							// for a password for this alias until a password works. If no handler
							// is set, or the handler returns false, the key is abandoned.
							while (!JKS.GetPrivateKey(I, PKPass, ref PKBlob))
							{
								PKPass = "";
								if (OnPasswordNeeded == null || !OnPasswordNeeded(Alias, ref PKPass))
								{
									Continue = false;
									break;
								}
							}
							if (Continue)
							{
								try
								{
									Cert.LoadKeyFromBuffer(PKBlob);
								}
								catch (System.Exception)
								{
									result = false;
								}
							}
							else
							{
								result = false;
							}
							// The certificate is added even when its key could not be obtained.
							Add(Cert);
							for (J = 1; J <= (JKS[I] - 1); J++)
							{
								Add(JKS.GetKeyCertificate(I, J));
							}
						}
					}
				}
			}
			finally
			{
				object TempObj = JKS;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				JKS = (TElJKS)(TempObj);
			}
			return result;
		}
		
		public bool SaveToBufferJKS(ref byte[] Buffer, string Pass, ref int Size)
		{
			TElCustomCertStorage _this = this;
			bool result = _this.SaveToBufferJKSEx(ref Buffer, Pass, ref Size, null);
			return result;
		}
		
		/// <summary>
		/// Builds a JKS store: certificates without a private key become trusted entries, and
		/// certificates with one become key entries protected by Pass. Aliases come from
		/// GetJKSAlias. Buffer and Size follow the two-pass convention, with the needed size taken
		/// from the JKS object.
		/// </summary>
		public bool SaveToBufferJKSEx(ref byte[] Buffer, string Pass, ref int Size, TElJKSAliasNeededEvent OnAliasNeeded)
		{
			TElCustomCertStorage _this = this;
			int I;
			int Ident;
			TElJKS JKS;
			byte[] PKBlob = null;
			bool result;
			SBUtils.__Global.CheckLicenseKey();
			int CurrAliasIndex = 1;
			JKS = new TElJKS();
			try
			{
				for (I = 0; I <= (_this.Count - 1); I++)
				{
					if (!_this[I].PrivateKeyExists)
					{
						Ident = JKS.AddTrustedCertificate(_this[I]);
						JKS.SetAlias(Ident - 1, _this.GetJKSAlias(_this[I], OnAliasNeeded, ref CurrAliasIndex));
					}
					else
					{
						SBUtils.__Global.SetLength(ref PKBlob, 0);
						_this[I].SaveKeyToBuffer(out PKBlob);
						// The Add methods return a number one higher than the entry index that
						// AddKeyCertificate and SetAlias expect.
						Ident = JKS.AddPrivateKey(Pass, PKBlob);
						JKS.AddKeyCertificate(Ident - 1, _this[I]);
						JKS.SetAlias(Ident - 1, _this.GetJKSAlias(_this[I], OnAliasNeeded, ref CurrAliasIndex));
					}
				}
				int _size = (Buffer != null) ? Buffer.Length : 0;
				// An empty buffer or a too-small Size reports the needed size and returns false
				// without writing.
				if ((_size == 0) || ((Size < JKS.GetSaveBufferSize())))
				{
						Size = JKS.GetSaveBufferSize();
						result = false;
						return result;
				}
				else
				{
					Ident = 0;
					result = JKS.SaveToBuffer(ref Buffer, Size, ref Ident, Pass) == 0;
				}
			}
			finally
			{
				object TempObj = JKS;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				JKS = (TElJKS)(TempObj);
			}
			return result;
		}
		
		public bool LoadFromStreamJKS(Stream Stream, string Pass, int Count = 0, TElJKSPasswordEvent OnPasswordNeeded = null)
		{
			TElCustomCertStorage _this = this;
			byte[] Buffer = null;
			bool result;
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			else
			{
				Count = (int)SBUtils.__Global.Min(Count, Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Buffer, Count);
			Stream.Read(Buffer, 0, Count);
			result = _this.LoadFromBufferJKS(Buffer, Pass, OnPasswordNeeded);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}
		
		public bool SaveToStreamJKS(Stream Stream, string Pass)
		{
			TElCustomCertStorage _this = this;
			bool result = _this.SaveToStreamJKSEx(Stream, Pass, null);
			return result;
		}
		
		public bool SaveToStreamJKSEx(Stream Stream, string Pass, TElJKSAliasNeededEvent OnAliasNeeded)
		{
			TElCustomCertStorage _this = this;
			byte[] Buffer = null;
			int I = 0;
			bool result;
			SBUtils.__Global.SetLength(ref Buffer, 0);
			// The sizing pass uses AliasNeededInt so the measured size is that of 64-character
			// aliases. The second pass then uses the caller's alias handler, or the default
			// "aliasN" names when it is null.
			_this.SaveToBufferJKSEx(ref Buffer, Pass, ref I, new TElJKSAliasNeededEvent(AliasNeededInt));
			SBUtils.__Global.SetLength(ref Buffer, I);
			result = _this.SaveToBufferJKSEx(ref Buffer, Pass, ref I, OnAliasNeeded);
			if (result)
			{
				Stream.Write(Buffer, 0, I);
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}
		
		/// <summary>
		/// Parses a PKCS#12 blob with Password, through the storage's crypto provider manager when
		/// one is set. Certificates are added only when parsing returns 0, and that code is
		/// returned either way.
		/// </summary>
		public int LoadFromBufferPFX(byte[] Buffer, string Password)
		{
			TElCustomCertStorage _this = this;
			TElPKCS12Message Message;
			int I;
			int Result;
			SBUtils.__Global.CheckLicenseKey();
			Message = new TElPKCS12Message();
			if (_this.FCryptoProviderManager != null)
			{
				Message.CryptoProviderManager = _this.FCryptoProviderManager;
			}
			Message.Password = Password;
			Result = Message.LoadFromBuffer(Buffer);
			if (Result == 0)
			{
				for (I = 0; I <= (Message.Certificates.Count - 1); I++)
				{
					Add(Message.Certificates[I]);
				}
			}
			object TempObj = Message;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Message = (TElPKCS12Message)(TempObj);
			return Result;
		}
		
		/// <summary>
		/// Serialises every certificate into one PKCS#12 message with the given key and certificate
		/// encryption algorithms and 2048 iterations. The message's return code is passed through,
		/// so the caller's Size handling follows that writer.
		/// </summary>
		public int SaveToBufferPFX(ref byte[] Buffer, ref int Size, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
		{
			TElCustomCertStorage _this = this;
			TElPKCS12Message Message;
			int I;
			int Result;
			SBUtils.__Global.CheckLicenseKey();
			Message = new TElPKCS12Message();
			Message.Password = Password;
			Message.KeyEncryptionAlgorithm = KeyEncryptionAlgorithm;
			Message.CertEncryptionAlgorithm = CertEncryptionAlgorithm;
			Message.Iterations = 2048;
			for (I = 0; I <= (_this.Count - 1); I++)
			{
				Message.Certificates.Add(_this[I]);
			}
			Result = Message.SaveToBuffer(ref Buffer, ref Size);
			object TempObj = Message;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			Message = (TElPKCS12Message)(TempObj);
			return Result;
		}
		
		/// <summary>
		/// Uses the fixed algorithm constants shown. Output is produced in a temporary buffer of
		/// the caller's Size and copied to Buffer at StartIndex only when the save returns 0.
		/// </summary>
		public int SaveToBufferPFX(ref byte[] Buffer, int StartIndex, ref int Size, string Password)
		{
			TElCustomCertStorage _this = this;
			byte[] _buffer = null;
			int Result;
			SBUtils.__Global.SetLength(ref _buffer, Size);
			Result = _this.SaveToBufferPFX(ref _buffer, ref Size, Password, 29187, 29189);
			if (Result == 0)
			{
				SBUtils.__Global.Move(_buffer, 0, Buffer, StartIndex, Size);
			}
			SBUtils.__Global.ReleaseArray(ref _buffer);
			return Result;
		}
		
		public int LoadFromStreamPFX(Stream Stream, string Password, int Count = 0)
		{
			TElCustomCertStorage _this = this;
			int Result;
			byte[] Buffer = null;
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			else
			{
				Count = (int)SBUtils.__Global.Min(Count, Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Buffer, Count);
			Stream.Read(Buffer, 0, Count);
			Result = _this.LoadFromBufferPFX(Buffer, Password);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return Result;
		}
		
		/// <summary>
		/// Measures with an empty buffer, allocates, saves again, and writes to the stream only if
		/// the second save returns 0.
		/// </summary>
		public int SaveToStreamPFX(Stream Stream, string Password, int KeyEncryptionAlgorithm, int CertEncryptionAlgorithm)
		{
			TElCustomCertStorage _this = this;
			byte[] Buffer = null;
			int Size = 0;
			int Result;
			SBUtils.__Global.SetLength(ref Buffer, 0);
			_this.SaveToBufferPFX(ref Buffer, ref Size, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			Result = _this.SaveToBufferPFX(ref Buffer, ref Size, Password, KeyEncryptionAlgorithm, CertEncryptionAlgorithm);
			if (Result == 0)
			{
				Stream.Write(Buffer, 0, Size);
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return Result;
		}
		
		public int SaveToStreamPFX(Stream Stream, string Password)
		{
			TElCustomCertStorage _this = this;
			int result = _this.SaveToStreamPFX(Stream, Password, 29187, 29189);
			return result;
		}
		
		/// <summary>
		/// Reads a PkiPath. The buffer must parse to exactly one top-level element, and that
		/// element must be a constructed tag 48 (0x30, the ASN.1 SEQUENCE tag). Each child is
		/// re-encoded and loaded as one certificate, in order. A bad structure returns false before
		/// anything is added.
		/// </summary>
		public bool LoadFromBufferPkiPath(byte[] Buffer)
		{
			TElASN1ConstrainedTag Message, ConstrTag;
			TElX509Certificate Cert;
			int Size, j;
			byte[] TempBuf = null;
			bool result;
			Message = new TElASN1ConstrainedTag();
			try
			{
				result = Message.LoadFromBuffer(Buffer);
				if (!result)
				{
					return result;
				}
				if (Message.Count != 1)
				{
					return result;
				}
				Message = Message.GetField(0) as TElASN1ConstrainedTag;
				if (!Message.CheckType(48, true))
				{
					return result;
				}
				for (j = 0; j <= (Message.Count - 1); j++)
				{
					ConstrTag = Message.GetField(j) as TElASN1ConstrainedTag;
					Size = 0;
					SBUtils.__Global.SetLength(ref TempBuf, 0);
					// Two-pass encoding of the child: the first call measures, and the second
					// writes into a buffer of that size.
					ConstrTag.SaveToBuffer(ref TempBuf, ref Size);
					SBUtils.__Global.SetLength(ref TempBuf, Size);
					result = ConstrTag.SaveToBuffer(ref TempBuf, ref Size);
					SBUtils.__Global.SetLength(ref TempBuf, Size);
					if (!result)
					{
						return result;
					}
					Cert = new TElX509Certificate(null);
					try
					{
						// The loaded certificate is added and then the local object is freed, in
						// every case.
						Cert.LoadFromBuffer(TempBuf);
						Add(Cert);
					}
					finally
					{
						object TempObj = Cert;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Cert = (TElX509Certificate)(TempObj);
					}
				}
				result = true;
			}
			finally
			{
				object TempObj = Message;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Message = (TElASN1ConstrainedTag)(TempObj);
				SBUtils.__Global.ReleaseArray(ref TempBuf);
			}
			return result;
		}
		
		/// <summary>
		/// Writes a DER SEQUENCE with one element per stored certificate. WriteHeader is false so
		/// each element is the certificate's own encoded bytes rather than a wrapped value. Buffer,
		/// StartIndex and Size follow the ASN.1 writer's convention.
		/// </summary>
		public bool SaveToBufferPkiPath(ref byte[] Buffer, int StartIndex, ref int Size)
		{
			TElCustomCertStorage _this = this;
			TElASN1ConstrainedTag ConstrTag;
			TElASN1SimpleTag CertBlob;
			int I;
			TElX509Certificate Cert;
			bool result;
			ConstrTag = new TElASN1ConstrainedTag();
			ConstrTag.TagId = 48;
			try
			{
				for (I = 0; I <= (_this.Count - 1); I++)
				{
					Cert = _this[I];
					CertBlob = ConstrTag.GetField(ConstrTag.AddField(false)) as TElASN1SimpleTag;
					CertBlob.WriteHeader = false;
					CertBlob.Content = Cert.CertificateBinary;
				}
				result = ConstrTag.SaveToBuffer(ref Buffer, StartIndex, ref Size);
			}
			finally
			{
				object TempObj = ConstrTag;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				ConstrTag = (TElASN1ConstrainedTag)(TempObj);
			}
			return result;
		}
		
		public bool LoadFromStreamPkiPath(Stream Stream, int Count = 0)
		{
			TElCustomCertStorage _this = this;
			byte[] Buffer = null;
			bool result = false;
			if (Count == 0)
			{
				Count = (int)(Stream.Length - Stream.Position);
			}
			else
			{
				Count = (int)SBUtils.__Global.Min(Count, Stream.Length - Stream.Position);
			}
			SBUtils.__Global.SetLength(ref Buffer, Count);
			Stream.Read(Buffer, 0, Count);
			result = _this.LoadFromBufferPkiPath(Buffer);
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}
		
		public bool SaveToStreamPkiPath(Stream Stream)
		{
			TElCustomCertStorage _this = this;
			byte[] Buffer = null;
			int Size = 0;
			bool result;
			SBUtils.__Global.SetLength(ref Buffer, 0);
			_this.SaveToBufferPkiPath(ref Buffer, 0, ref Size);
			SBUtils.__Global.SetLength(ref Buffer, Size);
			result = _this.SaveToBufferPkiPath(ref Buffer, 0, ref Size);
			if (result)
			{
				Stream.Write(Buffer, 0, Size);
			}
			SBUtils.__Global.ReleaseArray(ref Buffer);
			return result;
		}
		
		/// <summary>
		/// Follows issuer names upward from Certificate. At each step it appends the first stored
		/// certificate whose subject name matches the current issuer name, using the lookup's
		/// criteria and options as set here. A null certificate gives an empty chain.
		/// </summary>
		public TElX509CertificateChain BuildChain(TElX509Certificate Certificate)
		{
			TElCustomCertStorage _this = this;
			TElX509CertificateChain Result = new TElX509CertificateChain(null);
			TElX509Certificate Temp, PrevCert;
			int I;
			TElCertificateLookup Lookup;
			ArrayList Added;
			Temp = Certificate;
			if (Temp != null)
			{
				Added = new ArrayList();
				try
				{
					PrevCert = Temp;
					_this.AddToChain(Result, Temp);
					Added.Add(Temp);

					Lookup = new TElCertificateLookup((SBUtils.Component)null);
					try
					{
						Lookup.SubjectRDN.Assign(Temp.IssuerRDN);
						Lookup.Criteria = 2;
						Lookup.Options = 3;

						I = _this.FindFirst(Lookup);
						while (I != -1)
						{
							Temp = _this[I];
							// The chain stops when the match is already in the chain. For a
							// self-signed root, the lookup finds the root itself again, so L, I, R
							// ends after R instead of looping.
							if (Added.IndexOf(Temp) >= 0)
							{
								break;
							}

							// A match identical to the previous link is not appended a second
							// time.
							if (Temp != PrevCert)
							{
								_this.AddToChain(Result, Temp);
								Added.Add(Temp);
							}
							PrevCert = Temp;
							Lookup.SubjectRDN.Assign(Temp.IssuerRDN);
							I = _this.FindFirst(Lookup);
						}
					}
					finally
					{
						object TempObj = Lookup;
						SBUtils.__Global.FreeAndNil(ref TempObj);
						Lookup = (TElCertificateLookup)(TempObj);
					}
				}
				finally
				{
					object TempObj = Added;
					SBUtils.__Global.FreeAndNil(ref TempObj);
					Added = (ArrayList)(TempObj);
				}
			}
			return Result;
		}
		
		/// <summary>
		/// Builds the chain that starts at the cached chain-start index, or returns null when
		/// ChainIndex is past the last chain.
		/// </summary>
		public TElX509CertificateChain BuildChain(int ChainIndex)
		{
			TElCustomCertStorage _this = this;
			TElX509CertificateChain result;
			if (ChainIndex > _this.ChainCount - 1)
			{
				result = null;
			}
			else
			{
				result = _this.BuildChain(_this[_this.get_Chains(ChainIndex)]);
			}
			return result;
		}
		
		/// <summary>
		/// Finds the first stored certificate whose encoded bytes equal those of the given one, or
		/// returns -1.
		/// </summary>
		public virtual int IndexOf(TElX509Certificate Certificate)
		{
			TElCustomCertStorage _this = this;
			int I;
			TElX509Certificate TempCert;
			int result;
			for (I = 0; I <= (_this.Count - 1); I++)
			{
				TempCert = _this[I];
				if (SBUtils.__Global.CompareMem(TempCert.CertificateBinary, Certificate.CertificateBinary))
				{
					return I;
				}
			}
			result = -1;
			return result;
		}
		
		public bool IsPresent(TElX509Certificate Certificate)
		{
			TElCustomCertStorage _this = this;
			bool result = _this.IndexOf(Certificate) >= 0;
			return result;
		}
		
		/// <summary>
		/// Removes from the front until the storage is empty, then marks the chain cache stale.
		/// </summary>
		public virtual void Clear()
		{
			TElCustomCertStorage _this = this;
			while (_this.Count > 0)
			{
				_this.Remove(0);
			}
			_this.FRebuildChains = true;
		}
		
		/// <summary>
		/// Hashes each stored certificate's encoded bytes with SHA-1 and returns the first index
		/// whose digest matches, or -1.
		/// </summary>
		public int FindByHashSHA1(TMessageDigest160 Digest)
		{
			TElCustomCertStorage _this = this;
			int I;
			TMessageDigest160 Value;
			TElX509Certificate TempCert;
			int result = -1;
			for (I = 0; I <= (_this.GetCount() - 1); I++)
			{
				TempCert = _this.GetCertificates(I);
				Value = SBSHA.__Global.HashSHA1(TempCert.CertificateBinary, (uint)((TempCert.CertificateBinary != null) ? TempCert.CertificateBinary.Length : 0));
				if (SBUtils.__Global.CompareMD160(Value, Digest))
				{
					result = I;
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Same scan as FindByHashSHA1, with MD5 digests.
		/// </summary>
		public int FindByHashMD5(TMessageDigest128 Digest)
		{
			TElCustomCertStorage _this = this;
			int I;
			TMessageDigest128 Value;
			TElX509Certificate TempCert;
			int result = -1;
			for (I = 0; I <= (_this.GetCount() - 1); I++)
			{
				TempCert = _this.GetCertificates(I);
				Value = SBMD.__Global.HashMD5(TempCert.CertificateBinary, (uint)((TempCert.CertificateBinary != null) ? TempCert.CertificateBinary.Length : 0));
				if (SBUtils.__Global.CompareMD128(Value, Digest))
				{
					result = I;
					break;
				}
			}
			return result;
		}
		
		/// <summary>
		/// Returns the first stored certificate that IsIssuerCertificate accepts and whose MD5
		/// differs from the subject's, or -1. BuildAllChains relies on this.
		/// </summary>
		public virtual int GetIssuerCertificate(TElX509Certificate Certificate)
		{
			TElCustomCertStorage _this = this;
			int I;
			TElX509Certificate PotentialIssuer;
			TMessageDigest128 Digest, IssuerDigest;
			int result = -1;
			for (I = 0; I <= (_this.GetCount() - 1); I++)
			{
				PotentialIssuer = _this[I];
				if (_this.IsIssuerCertificate(Certificate, PotentialIssuer))
				{
					Digest = Certificate.GetHashMD5();
					IssuerDigest = PotentialIssuer.GetHashMD5();
					// The digest check keeps a self-issued certificate from being reported as its
					// own issuer.
					if (!SBUtils.__Global.CompareMD128(Digest, IssuerDigest))
					{
						result = I;
						break;
					}
				}
			}
			return result;
		}
		
		/// <summary>
		/// Goes through the metaclass singleton, so this static always gives the base answer,
		/// false, whatever the runtime type.
		/// </summary>
		public static bool IsReadOnly()
		{
			return TElCustomCertStorage.MetaClass.Instance.IsReadOnly();
		}
		
		/// <summary>
		/// Resets the lookup's position to -1 so the search starts at index 0. Afterwards, FindNext
		/// continues from the lookup's stored position.
		/// </summary>
		public int FindFirst(TElCertificateLookup Lookup)
		{
			TElCustomCertStorage _this = this;
			Lookup.FLastIndex = -1;
			int result = _this.FindNext(Lookup);
			return result;
		}
		
		public int FindNext(TElCertificateLookup Lookup)
		{
			int result = Lookup.FindNext(this);
			return result;
		}
		
		public virtual void ImportFrom(TElX509CertificateChain Chain)
		{
			ImportFrom(Chain, true);
		}
		
		/// <summary>
		/// Adds every chain certificate not already stored, checked with Contains. With
		/// ImportEndEntity false, index 0 of the chain is skipped.
		/// </summary>
		public virtual void ImportFrom(TElX509CertificateChain Chain, bool ImportEndEntity)
		{
			TElCustomCertStorage _this = this;
			int I;
			int j;
			if (ImportEndEntity)
			{
				j = 0;
			}
			else
			{
				j = 1;
			}
			for (I = j; I <= (Chain.Count - 1); I++)
			{
				if (!_this.Contains(Chain[I]))
				{
					Add(Chain[I]);
				}
			}
		}
		
		/// <summary>
		/// BeginRead and EndRead take and release the shared read lock, so every BeginRead needs a
		/// matching EndRead.
		/// </summary>
		public void BeginRead()
		{
			FSharedResource.WaitToRead();
		}
		
		/// <summary>
		/// Finds a candidate by SHA-1 digest and then confirms it with Equals. Only the first entry
		/// with that digest is compared.
		/// </summary>
		public bool Contains(TElX509Certificate Certificate)
		{
			TElCustomCertStorage _this = this;
			int Index;
			bool result = false;
			Index = _this.FindByHashSHA1(Certificate.GetHashSHA1());
			if (Index != -1)
			{
				result = Certificate.Equals(_this[Index]);
			}
			return result;
		}
		
		public void EndRead()
		{
			FSharedResource.Done();
		}
		
		public virtual TElCustomCertStorage.MetaClass GetMetaClass()
		{
			return TElCustomCertStorage.MetaClass.Instance;
		}
		
		public int Count
		{
			get
			{
				int result = GetCount();
				return result;
			}
		}
		
		public int ChainCount
		{
			get
			{
				TElCustomCertStorage _this = this;
				int result = _this.GetChainCount();
				return result;
			}
		}
		
		[IndexerName("Certificates")]
		public TElX509Certificate this[int Index]
		{
			get
			{
				TElX509Certificate result = GetCertificates(Index);
				return result;
			}
		}
		
		[SpecialName]
		public int get_Chains(int Index)
		{
			TElCustomCertStorage _this = this;
			int result = _this.GetChain(Index);
			return result;
		}
		
		public TElCertificateRevocationList CRL
		{
			get
			{
				return FCRL;
			}
			set
			{
				TElCustomCertStorage _this = this;
				_this.SetCRL(value);
			}
		}
		
		public TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				TElCustomCertStorage _this = this;
				_this.SetCryptoProviderManager(value);
			}
		}
		
		/// <summary>
		/// Bit 1 enables the key-identifier comparison in IsIssuerCertificate.
		/// </summary>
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
		/// Returns the index of the first run of five '-' bytes at or after Start, or -1 when Start
		/// is beyond Size - 5.
		/// </summary>
		private int FindPEMBoundary(int Start, int Size, byte[] Buf)
		{
			int I;
			int result = -1;
			// A boundary is five '-' bytes. The scan stops at Size-5, the last position where five
			// bytes fit.
			for (I = Start; I <= (Size - 5); I++)
			{
				if ((Buf[I] == 45) && (Buf[I + 1] == 45) && (Buf[I + 2] == 45) && (Buf[I + 3] == 45) && (Buf[I + 4] == 45))
				{
					result = I;
					return result;
				}
			}
			return result;
		}

		/// <summary>
		/// Takes the next four dash runs as the two boundaries of a BEGIN line and the two
		/// boundaries of an END line. For "-----BEGIN CERTIFICATE-----...-----END
		/// CERTIFICATE-----", BeginLine is "BEGIN CERTIFICATE", 17 characters, and Header becomes
		/// "CERTIFICATE". On success Start moves to the first dash of the block. On failure
		/// MessageLen is 0 and Start and Header are left unchanged.
		/// </summary>
		private void FindPEMMessage(ref int Start, ref int MessageLen, ref string Header, byte[] Buf, int Size)
		{
			TElCustomCertStorage _this = this;
			int BeginStart;
			int BeginEnd;
			int EndStart;
			int EndEnd;
			int BeginLen;
			int EndLen;
			byte[] Tmp = null;
			string BeginLine;
			string EndLine;
			MessageLen = 0;
			BeginStart = _this.FindPEMBoundary(Start, Size, Buf);
			if (BeginStart < 0)
			{
				return;
			}
			BeginEnd = _this.FindPEMBoundary(BeginStart + 1, Size, Buf);
			if (BeginEnd < 0)
			{
				return;
			}
			EndStart = _this.FindPEMBoundary(BeginEnd + 1, Size, Buf);
			if (EndStart < 0)
			{
				return;
			}
			EndEnd = _this.FindPEMBoundary(EndStart + 1, Size, Buf);
			if (EndEnd < 0)
			{
				return;
			}
			SBUtils.__Global.SetLength(ref Tmp, BeginEnd - BeginStart - 5);
			SBUtils.__Global.Move(Buf, BeginStart + 5, Tmp, 0, (Tmp != null) ? Tmp.Length : 0);
			BeginLine = SBUtils.__Global.StringOfBytes(Tmp);
			SBUtils.__Global.SetLength(ref Tmp, EndEnd - EndStart - 5);
			SBUtils.__Global.Move(Buf, EndStart + 5, Tmp, 0, (Tmp != null) ? Tmp.Length : 0);
			EndLine = SBUtils.__Global.StringOfBytes(Tmp);
			BeginLen = (BeginLine != null) ? BeginLine.Length : 0;
			EndLen = (EndLine != null) ? EndLine.Length : 0;
			// The labels are 1-based copies: the BEGIN label starts at position 7 and the END
			// label at position 5. Both lines must carry these prefixes and the labels must match,
			// or no block is reported.
			if ((BeginLen < 7) || (EndLen < 5) ||
				(SBUtils.__Global.CompareStr(SBStrUtils.__Global.Copy(BeginLine, 1, 6), "BEGIN ") != 0) ||
				(SBUtils.__Global.CompareStr(SBStrUtils.__Global.Copy(EndLine, 1, 4), "END ") != 0) ||
				(SBUtils.__Global.CompareStr(SBStrUtils.__Global.Copy(BeginLine, 7, BeginLen - 6), SBStrUtils.__Global.Copy(EndLine, 5, BeginLen - 4)) != 0))
			{
				return;
			}
			Header = SBStrUtils.__Global.Copy(BeginLine, 7, BeginLen - 6);
			Start = BeginStart;
			// The length runs from the first dash through the five dashes that close the END line.
			MessageLen = EndEnd - BeginStart + 5;
		}

		/// <summary>
		/// Uses the handler's alias when it reports one as assigned, and otherwise "alias" plus the
		/// counter. The counter goes up on every call, so with no handler the third entry is
		/// "alias3".
		/// </summary>
		private string GetJKSAlias(TElX509Certificate Cert, TElJKSAliasNeededEvent OnAliasNeeded, ref int CurrAliasIndex)
		{
			bool Assigned;
			string result = "";
			Assigned = false;
			if (OnAliasNeeded != null)
			{
				Assigned = OnAliasNeeded(Cert, ref result);
			}
			if (!Assigned)
			{
				result = "alias" + SBStrUtils.__Global.IntToStr(CurrAliasIndex);
			}
			CurrAliasIndex = CurrAliasIndex + 1;
			return result;
		}

		/// <summary>
		/// Singleton type descriptor for the storage class. Its instance is created once in the
		/// static constructor, and IsReadOnly is false for the base type.
		/// </summary>
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass
		{
			static internal readonly TElCustomCertStorage.MetaClass fInstance;

			
			public MetaClass()
			{
			}

			
			public static TElCustomCertStorage.MetaClass Instance
			{
				get
				{
					return TElCustomCertStorage.MetaClass.fInstance;
				}
			}

			
			public virtual Type ActualType
			{
				get
				{
					return typeof(TElCustomCertStorage);
				}
			}

			
			/// <summary>
			/// Both factory methods throw because the described class is abstract.
			/// </summary>
			public object @new(SBUtils.Component Owner)
			{
				throw new Exception("abstract method");
			}

			
			public object @new()
			{
				throw new Exception("abstract method");
			}

			
			static MetaClass()
			{
				TElCustomCertStorage.MetaClass.fInstance = new TElCustomCertStorage.MetaClass();
			}

			
			public virtual bool IsReadOnly()
			{
				bool result = false;
				return result;
			}

		}
	}
}
