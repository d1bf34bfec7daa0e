using System;
using System.Formats.Asn1;
using System.Runtime.InteropServices;

namespace SBX509
{
	/// <summary>
	/// An X.509 certificate held as its DER encoding. LoadFromBuffer reads the fields of the
	/// TBSCertificate (version, serial number, issuer, validity, subject, public key info) with
	/// the DER reader of System.Formats.Asn1; signature checks and key sizes are handed to
	/// BouncyCastle, digests to the library's SBSHA and SBMD units.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public partial class TElX509Certificate : SBUtils.TSBControlBase
	{
		protected byte[] FCertificateBinary;
		protected int FVersion;
		protected byte[] FSerialNumber;
		protected bool FNegativeSerial;
		protected byte[] FIssuerBinary;
		protected byte[] FSubjectBinary;
		protected byte[] FSubjectPublicKeyInfo;
		protected DateTime FValidFrom;
		protected DateTime FValidTo;
		protected byte[] FSignatureAlgorithmOID;
		protected byte[] FPublicKeyAlgorithmOID;
		// The extensions as read: OID content octets, critical flag, extnValue content octets.
		protected System.Collections.Generic.List<(byte[] OID, bool Critical, byte[] Value)> FExtensionList;

		public TElX509Certificate(SBUtils.TSBComponentBase Owner)
		{
			FCertificateBinary = new byte[0];
			FSerialNumber = new byte[0];
			FIssuerBinary = new byte[0];
			FSubjectBinary = new byte[0];
			FSubjectPublicKeyInfo = new byte[0];
		}

		public void LoadFromBuffer(byte[] Buffer)
		{
			LoadFromBuffer(Buffer, 0, (Buffer != null) ? Buffer.Length : 0);
		}

		/// <summary>
		/// Reads one DER certificate starting at Offset; bytes after its end are ignored.
		/// Raises EElCertificateError on data that is not a certificate, leaving the object as it was.
		/// </summary>
		public void LoadFromBuffer(byte[] Buffer, int Offset, int Size)
		{
			byte[] binary;
			int version = 1;
			byte[] serial;
			byte[] issuer;
			byte[] subject;
			byte[] spki;
			DateTime validFrom;
			DateTime validTo;
			byte[] sigAlg;
			byte[] pkAlg;
			var extensions = new System.Collections.Generic.List<(byte[] OID, bool Critical, byte[] Value)>();
			try
			{
				AsnReader outer = new AsnReader(new ReadOnlyMemory<byte>(Buffer, Offset, Size), AsnEncodingRules.DER);
				binary = outer.ReadEncodedValue().ToArray();

				AsnReader cert = new AsnReader(binary, AsnEncodingRules.DER).ReadSequence();
				AsnReader tbs = cert.ReadSequence();
				Asn1Tag versionTag = new Asn1Tag(TagClass.ContextSpecific, 0, true);
				if (tbs.HasData && tbs.PeekTag().HasSameClassAndValue(versionTag))
				{
					AsnReader v = tbs.ReadSequence(versionTag);
					version = (int)(v.ReadInteger() + 1);
				}
				serial = tbs.ReadIntegerBytes().ToArray();
				tbs.ReadEncodedValue(); // signature, repeated by the outer signatureAlgorithm
				issuer = tbs.ReadEncodedValue().ToArray();
				AsnReader validity = tbs.ReadSequence();
				validFrom = ReadTime(validity);
				validTo = ReadTime(validity);
				subject = tbs.ReadEncodedValue().ToArray();
				spki = tbs.ReadEncodedValue().ToArray();
				// issuerUniqueID [1] and subjectUniqueID [2] are skipped; extensions [3] are kept.
				Asn1Tag extensionsTag = new Asn1Tag(TagClass.ContextSpecific, 3, true);
				while (tbs.HasData)
				{
					if (!tbs.PeekTag().HasSameClassAndValue(extensionsTag))
					{
						tbs.ReadEncodedValue();
						continue;
					}
					AsnReader list = tbs.ReadSequence(extensionsTag).ReadSequence();
					while (list.HasData)
					{
						AsnReader ext = list.ReadSequence();
						byte[] oid = ContentOf(ext.ReadEncodedValue());
						bool critical = ext.PeekTag().HasSameClassAndValue(Asn1Tag.Boolean) && ext.ReadBoolean();
						extensions.Add((oid, critical, ext.ReadOctetString()));
					}
				}
				pkAlg = ReadAlgorithmOID(new AsnReader(spki, AsnEncodingRules.DER).ReadSequence());
				sigAlg = ReadAlgorithmOID(cert);
			}
			catch (Exception E) when (E is AsnContentException || E is ArgumentException)
			{
				throw new SBUtils.EElCertificateError("No X.509 certificate data found");
			}

			FCertificateBinary = binary;
			FVersion = version;
			// A serial whose first bit is set reads as negative; it is kept with a leading zero
			// byte so that it compares as the unsigned number it was meant to be.
			FNegativeSerial = serial.Length > 0 && (serial[0] & 0x80) != 0;
			if (FNegativeSerial)
			{
				FSerialNumber = new byte[serial.Length + 1];
				Array.Copy(serial, 0, FSerialNumber, 1, serial.Length);
			}
			else
				FSerialNumber = serial;
			FIssuerBinary = issuer;
			FSubjectBinary = subject;
			FSubjectPublicKeyInfo = spki;
			FValidFrom = validFrom;
			FValidTo = validTo;
			FSignatureAlgorithmOID = sigAlg;
			FPublicKeyAlgorithmOID = pkAlg;
			FExtensionList = extensions;
		}

		/// <summary>
		/// Reads an AlgorithmIdentifier and gives the content octets of its OID, the form the
		/// SBConstants OIDs take.
		/// </summary>
		private static byte[] ReadAlgorithmOID(AsnReader Reader)
		{
			return ContentOf(Reader.ReadSequence().ReadEncodedValue());
		}

		private static byte[] ContentOf(ReadOnlyMemory<byte> Encoded)
		{
			int contentOffset, contentLength, consumed;
			AsnDecoder.ReadEncodedValue(Encoded.Span, AsnEncodingRules.DER, out contentOffset, out contentLength, out consumed);
			return Encoded.Slice(contentOffset, contentLength).ToArray();
		}

		private static DateTime ReadTime(AsnReader Reader)
		{
			if (Reader.PeekTag().HasSameClassAndValue(Asn1Tag.UtcTime))
				return Reader.ReadUtcTime().UtcDateTime;
			return Reader.ReadGeneralizedTime().UtcDateTime;
		}

		/// <summary>
		/// Copies the DER encoding into Buffer. When Buffer is too small, nothing is copied, Size
		/// is set to the length needed and the result is false; otherwise Size is set to the
		/// length written.
		/// </summary>
		public bool SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			int length = FCertificateBinary.Length;
			if (Buffer == null || Size < length || Buffer.Length < length)
			{
				Size = length;
				return false;
			}
			Array.Copy(FCertificateBinary, 0, Buffer, 0, length);
			Size = length;
			return true;
		}

		/// <summary>
		/// Makes Dest a copy of this certificate; with CopyPrivateKey, the private key goes with
		/// it when there is one.
		/// </summary>
		public void Clone(TElX509Certificate Dest, bool CopyPrivateKey)
		{
			Dest.LoadFromBuffer(FCertificateBinary);
			if (CopyPrivateKey && PrivateKeyExists)
			{
				Dest.FKeyMaterial = (SBPublicKeyCrypto.TElPublicKeyMaterial)FKeyMaterial.Clone();
				Dest.FKeyMaterialSource = Dest.FSubjectPublicKeyInfo;
			}
		}

		public bool Equals(TElX509Certificate Cert)
		{
			if (Cert == null)
				return false;
			return FCertificateBinary.AsSpan().SequenceEqual(Cert.FCertificateBinary);
		}

		/// <summary>
		/// The serial number as a DER INTEGER, as it stands in the certificate.
		/// </summary>
		public byte[] WriteSerialNumber()
		{
			AsnWriter writer = new AsnWriter(AsnEncodingRules.DER);
			if (FNegativeSerial)
				writer.WriteInteger(FSerialNumber.AsSpan(1));
			else
				writer.WriteInteger(FSerialNumber);
			return writer.Encode();
		}

		private Org.BouncyCastle.X509.X509Certificate GetBCCertificate()
		{
			return new Org.BouncyCastle.X509.X509CertificateParser().ReadCertificate(FCertificateBinary);
		}

		/// <summary>
		/// Checks the certificate's signature with its own public key (for self-signed ones).
		/// </summary>
		public bool Validate()
		{
			return ValidateWithCA(this);
		}

		/// <summary>
		/// Checks the certificate's signature with the public key of CACertificate.
		/// </summary>
		public bool ValidateWithCA(TElX509Certificate CACertificate)
		{
			if (CACertificate == null || FCertificateBinary.Length == 0 || CACertificate.FCertificateBinary.Length == 0)
				return false;
			try
			{
				GetBCCertificate().Verify(CACertificate.GetBCCertificate().GetPublicKey());
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Size of the public key in bits: the modulus for RSA, the prime P for DSA and
		/// Diffie-Hellman, the field for elliptic curves; 0 when unknown.
		/// </summary>
		public int GetPublicKeySize()
		{
			if (FSubjectPublicKeyInfo.Length == 0)
				return 0;
			Org.BouncyCastle.Crypto.AsymmetricKeyParameter key;
			try
			{
				key = Org.BouncyCastle.Security.PublicKeyFactory.CreateKey(FSubjectPublicKeyInfo);
			}
			catch (Exception)
			{
				return 0;
			}
			if (key is Org.BouncyCastle.Crypto.Parameters.RsaKeyParameters rsa)
				return rsa.Modulus.BitLength;
			if (key is Org.BouncyCastle.Crypto.Parameters.DsaPublicKeyParameters dsa)
				return dsa.Parameters.P.BitLength;
			if (key is Org.BouncyCastle.Crypto.Parameters.ECPublicKeyParameters ec)
				return ec.Parameters.Curve.FieldSize;
			if (key is Org.BouncyCastle.Crypto.Parameters.DHPublicKeyParameters dh)
				return dh.Parameters.P.BitLength;
			return 0;
		}

		/// <summary>
		/// The subject's public key: the content of the subjectPublicKey BIT STRING, without its
		/// algorithm identifier (what an OCSP issuerKeyHash is computed over).
		/// </summary>
		public void GetPublicKeyBlob(out byte[] Buffer)
		{
			Buffer = new byte[0];
			if (FSubjectPublicKeyInfo.Length == 0)
				return;
			AsnReader spki = new AsnReader(FSubjectPublicKeyInfo, AsnEncodingRules.DER).ReadSequence();
			spki.ReadEncodedValue();
			int unusedBits;
			Buffer = spki.ReadBitString(out unusedBits);
		}

		/// <summary>
		/// As SaveToBuffer: a Buffer too small gets nothing, Size is set to the length needed and
		/// the result is false.
		/// </summary>
		public bool GetPublicKeyBlob(ref byte[] Buffer, ref int Size)
		{
			byte[] blob;
			GetPublicKeyBlob(out blob);
			if (Buffer == null || Size < blob.Length || Buffer.Length < blob.Length)
			{
				Size = blob.Length;
				return false;
			}
			Array.Copy(blob, 0, Buffer, 0, blob.Length);
			Size = blob.Length;
			return true;
		}

		public SBTypes.TMessageDigest160 GetHashSHA1()
		{
			return SBSHA.__Global.HashSHA1(FCertificateBinary);
		}

		public SBTypes.TMessageDigest128 GetHashMD5()
		{
			return SBMD.__Global.HashMD5(FCertificateBinary);
		}

		/// <summary>
		/// The algorithm of the subject's public key, an SB_CERT_ALGORITHM_* value.
		/// </summary>
		public int PublicKeyAlgorithm
		{
			get
			{
				return SBConstants.__Global.GetPKAlgorithmByOID(FPublicKeyAlgorithmOID);
			}
		}

		/// <summary>
		/// The algorithm the issuer signed with, an SB_CERT_ALGORITHM_* value.
		/// </summary>
		public int SignatureAlgorithm
		{
			get
			{
				return SBConstants.__Global.GetSigAlgorithmByOID(FSignatureAlgorithmOID);
			}
		}

		public byte[] CertificateBinary
		{
			get
			{
				return FCertificateBinary;
			}
		}

		public int CertificateSize
		{
			get
			{
				return FCertificateBinary.Length;
			}
		}

		public int Version
		{
			get
			{
				return FVersion;
			}
		}

		public byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}
		}

		public bool NegativeSerial
		{
			get
			{
				return FNegativeSerial;
			}
		}

		/// <summary>
		/// Start of the validity period, in UTC.
		/// </summary>
		public DateTime ValidFrom
		{
			get
			{
				return FValidFrom;
			}
		}

		/// <summary>
		/// End of the validity period, in UTC.
		/// </summary>
		public DateTime ValidTo
		{
			get
			{
				return FValidTo;
			}
		}

		/// <summary>
		/// True when the issuer name is the subject name.
		/// </summary>
		public bool SelfSigned
		{
			get
			{
				return FSubjectBinary.Length > 0 && FSubjectBinary.AsSpan().SequenceEqual(FIssuerBinary);
			}
		}
	}
}
