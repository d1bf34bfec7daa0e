using System;
using System.Formats.Asn1;

namespace SBX509
{
	public partial class TElX509Certificate
	{
		private SBCryptoProv.TElCustomCryptoProviderManager FCryptoProviderManager;
		private SBPublicKeyCrypto.TElPublicKeyMaterial FKeyMaterial;
		private object FKeyMaterialSource;

		/// <summary>
		/// The manager whose default provider holds key material made from now on; null means the
		/// library's default manager. Key material already made (with its private key) stays.
		/// </summary>
		public SBCryptoProv.TElCustomCryptoProviderManager CryptoProviderManager
		{
			get
			{
				return FCryptoProviderManager;
			}
			set
			{
				FCryptoProviderManager = value;
			}
		}

		/// <summary>
		/// The subject's public key as key material of its algorithm: TElRSAKeyMaterial,
		/// TElDSAKeyMaterial, TElECKeyMaterial (named curves), TElGOST2001KeyMaterial or
		/// TElDHKeyMaterial (X9.42). Null for a key of another algorithm or one that cannot be
		/// read. Built again after another certificate was loaded.
		/// </summary>
		public SBPublicKeyCrypto.TElPublicKeyMaterial KeyMaterial
		{
			get
			{
				if (FKeyMaterialSource != (object)FSubjectPublicKeyInfo)
				{
					FKeyMaterial = CreateKeyMaterial();
					FKeyMaterialSource = FSubjectPublicKeyInfo;
				}
				return FKeyMaterial;
			}
		}

		private SBAlgorithmIdentifier.TElAlgorithmIdentifier FPublicKeyAlgorithmIdentifier;
		private object FPublicKeyAlgorithmIdentifierSource;

		/// <summary>
		/// The algorithm identifier of the subject's public key, with its parameters; null when
		/// it cannot be read.
		/// </summary>
		public SBAlgorithmIdentifier.TElAlgorithmIdentifier PublicKeyAlgorithmIdentifier
		{
			get
			{
				if (FPublicKeyAlgorithmIdentifierSource != (object)FSubjectPublicKeyInfo)
				{
					FPublicKeyAlgorithmIdentifier = null;
					FPublicKeyAlgorithmIdentifierSource = FSubjectPublicKeyInfo;
					try
					{
						AsnReader spki = new AsnReader(FSubjectPublicKeyInfo, AsnEncodingRules.DER).ReadSequence();
						FPublicKeyAlgorithmIdentifier = SBAlgorithmIdentifier.TElAlgorithmIdentifier.CreateFromBuffer(spki.ReadEncodedValue().ToArray());
					}
					catch (Exception E) when (E is SBUtils.ESecureBlackboxError || E is AsnContentException)
					{
					}
				}
				return FPublicKeyAlgorithmIdentifier;
			}
		}

		private SBPublicKeyCrypto.TElPublicKeyMaterial CreateKeyMaterial()
		{
			if (FSubjectPublicKeyInfo.Length == 0)
				return null;
			try
			{
				switch (PublicKeyAlgorithm)
				{
					case SBConstants.__Global.SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION:
					{
						// The RSA key takes the whole SubjectPublicKeyInfo.
						SBPublicKeyCrypto.TElRSAKeyMaterial rsa = new SBPublicKeyCrypto.TElRSAKeyMaterial(FCryptoProviderManager, null);
						rsa.LoadPublic(FSubjectPublicKeyInfo, 0, FSubjectPublicKeyInfo.Length);
						return rsa;
					}
					case SBConstants.__Global.SB_CERT_ALGORITHM_ID_DSA:
					{
						byte[] p = null, q = null, g = null, y = null;
						int ps = 0, qs = 0, gs = 0, ys = 0;
						GetDSSParams(ref p, ref ps, ref q, ref qs, ref g, ref gs, ref y, ref ys);
						p = new byte[ps];
						q = new byte[qs];
						g = new byte[gs];
						y = new byte[ys];
						if (!GetDSSParams(ref p, ref ps, ref q, ref qs, ref g, ref gs, ref y, ref ys))
							return null;
						SBPublicKeyCrypto.TElDSAKeyMaterial dsa = new SBPublicKeyCrypto.TElDSAKeyMaterial(FCryptoProviderManager, null);
						dsa.ImportPublicKey(p, 0, ps, q, 0, qs, g, 0, gs, y, 0, ys);
						return dsa;
					}
					case SBConstants.__Global.SB_CERT_ALGORITHM_EC:
					{
						// The curve is named by the OID in the algorithm parameters; the key is
						// the point held by the subjectPublicKey BIT STRING.
						AsnReader algorithm = new AsnReader(FSubjectPublicKeyInfo, AsnEncodingRules.DER).ReadSequence().ReadSequence();
						algorithm.ReadEncodedValue();
						if (!algorithm.HasData || !algorithm.PeekTag().HasSameClassAndValue(Asn1Tag.ObjectIdentifier))
							return null;
						byte[] curve = ContentOf(algorithm.ReadEncodedValue());
						byte[] point;
						GetPublicKeyBlob(out point);
						SBPublicKeyCrypto.TElECKeyMaterial ec = new SBPublicKeyCrypto.TElECKeyMaterial(FCryptoProviderManager, null);
						ec.Key.SetKeyProp(SBCryptoProv.__Global.SB_KEYPROP_EC_CURVE, curve);
						ec.LoadPublic(point, 0, point.Length);
						return ec;
					}
					case SBConstants.__Global.SB_CERT_ALGORITHM_GOST_R3410_2001:
					{
						// The parameters name the curve, hash and cipher parameter sets; the key
						// is the OCTET STRING in the subjectPublicKey BIT STRING (X and Y,
						// little-endian).
						AsnReader algorithm = new AsnReader(FSubjectPublicKeyInfo, AsnEncodingRules.DER).ReadSequence().ReadSequence();
						algorithm.ReadEncodedValue();
						AsnReader parameters = algorithm.ReadSequence();
						SBPublicKeyCrypto.TElGOST2001KeyMaterial gost = new SBPublicKeyCrypto.TElGOST2001KeyMaterial(FCryptoProviderManager, null);
						gost.ParamSet = ContentOf(parameters.ReadEncodedValue());
						gost.DigestParamSet = ContentOf(parameters.ReadEncodedValue());
						if (parameters.HasData)
							gost.EncryptionParamSet = ContentOf(parameters.ReadEncodedValue());
						byte[] blob;
						GetPublicKeyBlob(out blob);
						byte[] point = new AsnReader(blob, AsnEncodingRules.DER).ReadOctetString();
						gost.LoadPublic(point, 0, point.Length);
						return gost;
					}
					case SBConstants.__Global.SB_CERT_ALGORITHM_DH_PUBLIC:
					{
						// X9.42: the domain parameters give P and G, the key is the INTEGER Y;
						// the DH key takes them as SEQUENCE { P, G, Y }.
						AsnReader algorithm = new AsnReader(FSubjectPublicKeyInfo, AsnEncodingRules.DER).ReadSequence().ReadSequence();
						algorithm.ReadEncodedValue();
						AsnReader domain = algorithm.ReadSequence();
						byte[] blob;
						GetPublicKeyBlob(out blob);
						AsnWriter writer = new AsnWriter(AsnEncodingRules.DER);
						using (writer.PushSequence())
						{
							writer.WriteInteger(domain.ReadIntegerBytes().Span);
							writer.WriteInteger(domain.ReadIntegerBytes().Span);
							writer.WriteInteger(new AsnReader(blob, AsnEncodingRules.DER).ReadIntegerBytes().Span);
						}
						byte[] key = writer.Encode();
						SBPublicKeyCrypto.TElDHKeyMaterial dh = new SBPublicKeyCrypto.TElDHKeyMaterial(FCryptoProviderManager, null);
						dh.LoadPublic(key, 0, key.Length);
						return dh;
					}
					default:
						return null;
				}
			}
			catch (Exception E) when (E is SBUtils.ESecureBlackboxError || E is AsnContentException)
			{
				return null;
			}
		}
	}
}
