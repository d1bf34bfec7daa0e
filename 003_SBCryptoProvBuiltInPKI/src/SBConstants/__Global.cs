/*
 * Maps between OID content bytes and integer algorithm identifiers using five static (OID,
 * algorithm) tables. FindAlg and FindOID search them front to back, and SameOID compares the bytes
 * exactly. When an algorithm has several listed OIDs, reading accepts any of them and writing
 * returns a copy of the first one. The public lookups differ only in which tables they search, in
 * what order, and which numbering they return. Range predicates sort SB_ALGORITHM_* values by
 * their 0x100 block, and GetHashAlgorithmBySigAlgorithm is a fixed switch. All state is static and
 * is set once during type initialisation, which relies on the OID fields being declared above the
 * tables that reference them.
 */
using System;
using System.Runtime.InteropServices;

namespace SBConstants
{
	/// <summary>
	/// Algorithm numbers, OIDs (DER content bytes, without tag and length) and the lookups between
	/// them. Two numberings exist side by side: the SB_ALGORITHM_* values (0x7xxx, grouped by kind
	/// in blocks of 0x100) used by hash functions, ciphers and crypto providers, and the
	/// SB_CERT_ALGORITHM_* values (0..32) used for the public-key and signature algorithms of
	/// certificates and CMS signers.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public partial class __Global
	{
		/// <summary>
		/// Every lookup returns this value on a miss, whichever numbering it searched. 0x7FFF lies
		/// outside every FIRST..LAST range below, so each Is*Algorithm predicate returns false for
		/// it.
		/// </summary>
		public const int SB_ALGORITHM_UNKNOWN = 0x7FFF;

		// symmetric ciphers (0x70xx)
		public const int SB_ALGORITHM_CNT_FIRST = 0x7001;
		/// <summary>
		/// Equal to SB_ALGORITHM_CNT_FIRST, so RC4 is both the first cipher value and the lower
		/// bound IsSymmetricKeyAlgorithm checks.
		/// </summary>
		public const int SB_ALGORITHM_CNT_RC4 = 0x7001;
		public const int SB_ALGORITHM_CNT_DES = 0x7002;
		public const int SB_ALGORITHM_CNT_3DES = 0x7003;
		public const int SB_ALGORITHM_CNT_RC2 = 0x7004;
		public const int SB_ALGORITHM_CNT_AES128 = 0x7005;
		public const int SB_ALGORITHM_CNT_AES192 = 0x7006;
		public const int SB_ALGORITHM_CNT_AES256 = 0x7007;
		/// <summary>
		/// Has no registered OID. Its table entry pairs it with the text identifier
		/// SB_OID_IDENTITY, so it round-trips only through this library's own tables.
		/// </summary>
		public const int SB_ALGORITHM_CNT_IDENTITY = 0x700A;
		/// <summary>
		/// Values inside the block skip numbers such as 0x7008. IsSymmetricKeyAlgorithm still
		/// returns true for those, because it checks only the range.
		/// </summary>
		public const int SB_ALGORITHM_CNT_BLOWFISH = 0x7010;
		public const int SB_ALGORITHM_CNT_CAST128 = 0x7013;
		public const int SB_ALGORITHM_CNT_CAMELLIA128 = 0x7019;
		public const int SB_ALGORITHM_CNT_CAMELLIA192 = 0x701A;
		public const int SB_ALGORITHM_CNT_CAMELLIA256 = 0x701B;
		public const int SB_ALGORITHM_CNT_SERPENT128 = 0x701C;
		public const int SB_ALGORITHM_CNT_SERPENT192 = 0x701D;
		public const int SB_ALGORITHM_CNT_SERPENT256 = 0x701E;
		public const int SB_ALGORITHM_CNT_SEED = 0x7020;
		public const int SB_ALGORITHM_CNT_RABBIT = 0x7021;
		public const int SB_ALGORITHM_CNT_GOST_28147_1989 = 0x7023;
		/// <summary>
		/// Upper bound of the cipher block. Any value from 0x7001 to 0x70FF inclusive counts as
		/// symmetric, whether or not a constant names it.
		/// </summary>
		public const int SB_ALGORITHM_CNT_LAST = 0x70FF;

		// digests (0x71xx)
		public const int SB_ALGORITHM_DGST_FIRST = 0x7101;
		/// <summary>
		/// Equal to SB_ALGORITHM_DGST_FIRST, the lower bound IsHashAlgorithm uses.
		/// </summary>
		public const int SB_ALGORITHM_DGST_SHA1 = 0x7101;
		public const int SB_ALGORITHM_DGST_MD5 = 0x7102;
		public const int SB_ALGORITHM_DGST_MD2 = 0x7103;
		public const int SB_ALGORITHM_DGST_SHA256 = 0x7104;
		public const int SB_ALGORITHM_DGST_SHA384 = 0x7105;
		public const int SB_ALGORITHM_DGST_SHA512 = 0x7106;
		public const int SB_ALGORITHM_DGST_SHA224 = 0x7107;
		public const int SB_ALGORITHM_DGST_RIPEMD160 = 0x7109;
		/// <summary>
		/// CRC32 and ANYHASH are in no table, so GetOIDByHashAlgorithm returns an empty array for
		/// them even though IsHashAlgorithm accepts them.
		/// </summary>
		public const int SB_ALGORITHM_DGST_CRC32 = 0x710A;
		public const int SB_ALGORITHM_DGST_ANYHASH = 0x710B;
		public const int SB_ALGORITHM_DGST_GOSTR3411_1994 = 0x710C;
		public const int SB_ALGORITHM_DGST_WHIRLPOOL = 0x710D;
		/// <summary>
		/// Upper bound of the digest block. GetHashAlgorithmByOID uses it, through IsHashAlgorithm,
		/// to drop MAC and cipher results from the shared table.
		/// </summary>
		public const int SB_ALGORITHM_DGST_LAST = 0x71FF;

		// password-based encryption (0x72xx)
		public const int SB_ALGORITHM_PBE_SHA1_RC4_128 = 0x7201;
		/// <summary>
		/// The 0x72xx block has no FIRST/LAST pair and no predicate, so every Is*Algorithm returns
		/// false for these values. Only PBETable maps them.
		/// </summary>
		public const int SB_ALGORITHM_PBE_SHA1_RC4_40 = 0x7202;
		public const int SB_ALGORITHM_PBE_SHA1_3DES = 0x7203;
		public const int SB_ALGORITHM_PBE_SHA1_RC2_128 = 0x7204;
		public const int SB_ALGORITHM_PBE_SHA1_RC2_40 = 0x7205;
		/// <summary>
		/// The PKCS#5 schemes start a separate run at 0x7221, with PBES2 and PBKDF2 further up at
		/// 0x7242 and 0x7252.
		/// </summary>
		public const int SB_ALGORITHM_P5_PBE_MD2_DES = 0x7221;
		public const int SB_ALGORITHM_P5_PBE_MD2_RC2 = 0x7222;
		public const int SB_ALGORITHM_P5_PBE_MD5_DES = 0x7223;
		public const int SB_ALGORITHM_P5_PBE_MD5_RC2 = 0x7224;
		public const int SB_ALGORITHM_P5_PBE_SHA1_DES = 0x7225;
		public const int SB_ALGORITHM_P5_PBE_SHA1_RC2 = 0x7226;
		public const int SB_ALGORITHM_P5_PBES2 = 0x7242;
		public const int SB_ALGORITHM_P5_PBKDF2 = 0x7252;

		// MACs (0x73xx)
		public const int SB_ALGORITHM_MAC_FIRST = 0x7301;
		/// <summary>
		/// Equal to SB_ALGORITHM_MAC_FIRST, the lower bound IsMACAlgorithm uses.
		/// </summary>
		public const int SB_ALGORITHM_MAC_HMACSHA1 = 0x7301;
		public const int SB_ALGORITHM_MAC_HMACSHA224 = 0x7302;
		public const int SB_ALGORITHM_MAC_HMACSHA256 = 0x7303;
		public const int SB_ALGORITHM_MAC_HMACSHA384 = 0x7304;
		public const int SB_ALGORITHM_MAC_HMACSHA512 = 0x7305;
		public const int SB_ALGORITHM_MAC_HMACMD5 = 0x7306;
		public const int SB_ALGORITHM_MAC_HMACRIPEMD = 0x7307;
		/// <summary>
		/// The UMAC values are in no table, so every OID lookup returns an empty array for them.
		/// </summary>
		public const int SB_ALGORITHM_MAC_UMAC32 = 0x7310;
		public const int SB_ALGORITHM_MAC_UMAC64 = 0x7311;
		public const int SB_ALGORITHM_MAC_UMAC96 = 0x7312;
		public const int SB_ALGORITHM_MAC_UMAC128 = 0x7313;
		public const int SB_ALGORITHM_MAC_GOST2814789MAC = 0x7314;
		/// <summary>
		/// Upper bound of the MAC block. A MAC OID found in the shared table still returns a value
		/// here, which GetHashAlgorithmByOID rejects.
		/// </summary>
		public const int SB_ALGORITHM_MAC_LAST = 0x73FF;

		// public-key algorithms (0x74xx)
		public const int SB_ALGORITHM_PK_FIRST = 0x7401;
		/// <summary>
		/// Equal to SB_ALGORITHM_PK_FIRST. PKTable maps both key OIDs and signature OIDs onto these
		/// values.
		/// </summary>
		public const int SB_ALGORITHM_PK_RSA = 0x7401;
		public const int SB_ALGORITHM_PK_DSA = 0x7402;
		public const int SB_ALGORITHM_PK_ELGAMAL = 0x7403;
		public const int SB_ALGORITHM_PK_GOST_R3410_1994 = 0x7404;
		/// <summary>
		/// EC names the key type (the EC key OID) and ECDSA names the signature algorithms. PKTable
		/// sends every ECDSA signature OID, plain forms included, to ECDSA.
		/// </summary>
		public const int SB_ALGORITHM_PK_EC = 0x7405;
		public const int SB_ALGORITHM_PK_ECDSA = 0x7406;
		public const int SB_ALGORITHM_PK_DH = 0x7407;
		public const int SB_ALGORITHM_PK_GOST_R3410_2001 = 0x740A;
		/// <summary>
		/// Upper bound of the public-key block, used by IsPublicKeyAlgorithm and by
		/// GetOIDByPKAlgorithm to choose which table to search.
		/// </summary>
		public const int SB_ALGORITHM_PK_LAST = 0x74FF;

		// certificate public-key and signature algorithms
		public const int SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION = 0;
		/// <summary>
		/// The certificate numbering runs 0..33 and never overlaps the 0x7xxx values. FindOID
		/// compares plain ints, so a value can only match entries of its own numbering.
		/// </summary>
		public const int SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION = 1;
		public const int SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION = 2;
		public const int SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION = 3;
		/// <summary>
		/// Shares the value 3 with SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION, so the two names are
		/// interchangeable in every lookup and in the switch below.
		/// </summary>
		public const int SB_CERT_ALGORITHM_RSA_SIGN_SHA1 = 3;
		public const int SB_CERT_ALGORITHM_ID_DSA = 4;
		public const int SB_CERT_ALGORITHM_ID_DSA_SHA1 = 5;
		/// <summary>
		/// Alias of SB_CERT_ALGORITHM_ID_DSA_SHA1 (5). The bare key algorithm ID_DSA is 4.
		/// </summary>
		public const int SB_CERT_ALGORITHM_DSA_SIGN_SHA1 = 5;
		public const int SB_CERT_ALGORITHM_DH_PUBLIC = 6;
		public const int SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION = 7;
		public const int SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION = 8;
		public const int SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION = 9;
		public const int SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION = 10;
		public const int SB_CERT_ALGORITHM_ID_RSAPSS = 11;
		/// <summary>
		/// Alias of ID_RSAPSS (11). Both CertPKTable and CertSigTable map 11 to the RSASSA-PSS OID,
		/// so either lookup direction works.
		/// </summary>
		public const int SB_CERT_ALGORITHM_RSA_SSAPSS = 11;
		public const int SB_CERT_ALGORITHM_ID_RSAOAEP = 12;
		public const int SB_CERT_ALGORITHM_RSASIGNATURE_RIPEMD160 = 13;
		public const int SB_CERT_ALGORITHM_ID_ELGAMAL = 14;
		/// <summary>
		/// Shares 14 with ID_ELGAMAL, so GetHashAlgorithmBySigAlgorithm returns SHA-1 for
		/// ID_ELGAMAL too. No table maps 14 to an OID.
		/// </summary>
		public const int SB_CERT_ALGORITHM_ELGAMAL_SIGN_SHA1 = 14;
		public const int SB_CERT_ALGORITHM_SHA1_ECDSA = 15;
		/// <summary>
		/// Carries the SB_ALGORITHM_ prefix but belongs to the certificate numbering: it equals
		/// SHA1_ECDSA (15), and IsPublicKeyAlgorithm returns false for it.
		/// </summary>
		public const int SB_ALGORITHM_SIGN_ECDSA = 15;
		/// <summary>
		/// The digest is not part of this value, so GetHashAlgorithmBySigAlgorithm returns
		/// SB_ALGORITHM_UNKNOWN for it, as it does for SPECIFIED_ECDSA.
		/// </summary>
		public const int SB_CERT_ALGORITHM_RECOMMENDED_ECDSA = 16;
		public const int SB_CERT_ALGORITHM_SHA224_ECDSA = 17;
		public const int SB_CERT_ALGORITHM_SHA256_ECDSA = 18;
		public const int SB_CERT_ALGORITHM_SHA384_ECDSA = 19;
		public const int SB_CERT_ALGORITHM_SHA512_ECDSA = 20;
		public const int SB_CERT_ALGORITHM_EC = 21;
		public const int SB_CERT_ALGORITHM_SPECIFIED_ECDSA = 22;
		public const int SB_CERT_ALGORITHM_GOST_R3410_1994 = 23;
		public const int SB_CERT_ALGORITHM_GOST_R3410_2001 = 24;
		public const int SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994 = 25;
		public const int SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001 = 26;
		public const int SB_CERT_ALGORITHM_SHA1_ECDSA_PLAIN = 27;
		public const int SB_CERT_ALGORITHM_SHA224_ECDSA_PLAIN = 28;
		public const int SB_CERT_ALGORITHM_SHA256_ECDSA_PLAIN = 29;
		public const int SB_CERT_ALGORITHM_SHA384_ECDSA_PLAIN = 30;
		public const int SB_CERT_ALGORITHM_SHA512_ECDSA_PLAIN = 31;
		public const int SB_CERT_ALGORITHM_RIPEMD160_ECDSA_PLAIN = 32;
		/// <summary>
		/// One past the signature values. Its entry sits in SymmetricHashMACTable, so
		/// GetAlgorithmByOID returns 33 for the MGF1 OID whatever UseCryptoProvConstants is.
		/// </summary>
		public const int SB_CERT_MGF1 = 33;

		// symmetric ciphers
		public static readonly byte[] SB_OID_RC4 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x03, 0x04}; // 1.2.840.113549.3.4
		/// <summary>
		/// The bytes are the DER content without tag and length. The first two arcs pack into one
		/// byte as 40*X+Y (1.2 gives 0x2A), and larger arcs use base-128 groups with the high bit
		/// set on all but the last, so 840 becomes 0x86 0x48 (6*128+72) and 113549 becomes 0x86
		/// 0xF7 0x0D.
		/// </summary>
		public static readonly byte[] SB_OID_RC2_CBC = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x03, 0x02}; // 1.2.840.113549.3.2
		public static readonly byte[] SB_OID_DES_CBC = new byte[] {0x2B, 0x0E, 0x03, 0x02, 0x07}; // 1.3.14.3.2.7
		public static readonly byte[] SB_OID_DES_EDE3_CBC = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x03, 0x07}; // 1.2.840.113549.3.7
		/// <summary>
		/// With first arc 2, the first byte is 40*2+16 = 96, which is 0x60.
		/// </summary>
		public static readonly byte[] SB_OID_AES128_CBC = new byte[] {0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x01, 0x02}; // 2.16.840.1.101.3.4.1.2
		public static readonly byte[] SB_OID_AES192_CBC = new byte[] {0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x01, 0x16}; // 2.16.840.1.101.3.4.1.22
		public static readonly byte[] SB_OID_AES256_CBC = new byte[] {0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x01, 0x2A}; // 2.16.840.1.101.3.4.1.42
		public static readonly byte[] SB_OID_BLOWFISH_CBC = new byte[] {0x2B, 0x06, 0x01, 0x04, 0x01, 0x97, 0x55, 0x01, 0x02}; // 1.3.6.1.4.1.3029.1.2
		public static readonly byte[] SB_OID_CAST5_CBC = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF6, 0x7D, 0x07, 0x42, 0x0A}; // 1.2.840.113533.7.66.10
		public static readonly byte[] SB_OID_CAMELLIA128_CBC = new byte[] {0x2A, 0x83, 0x08, 0x8C, 0x9A, 0x4B, 0x3D, 0x01, 0x01, 0x01, 0x02}; // 1.2.392.200011.61.1.1.1.2
		public static readonly byte[] SB_OID_CAMELLIA192_CBC = new byte[] {0x2A, 0x83, 0x08, 0x8C, 0x9A, 0x4B, 0x3D, 0x01, 0x01, 0x01, 0x03}; // 1.2.392.200011.61.1.1.1.3
		public static readonly byte[] SB_OID_CAMELLIA256_CBC = new byte[] {0x2A, 0x83, 0x08, 0x8C, 0x9A, 0x4B, 0x3D, 0x01, 0x01, 0x01, 0x04}; // 1.2.392.200011.61.1.1.1.4
		public static readonly byte[] SB_OID_SERPENT128_CBC = new byte[] {0x2B, 0x06, 0x01, 0x04, 0x01, 0xDA, 0x47, 0x0D, 0x02, 0x02}; // 1.3.6.1.4.1.11591.13.2.2
		public static readonly byte[] SB_OID_SERPENT192_CBC = new byte[] {0x2B, 0x06, 0x01, 0x04, 0x01, 0xDA, 0x47, 0x0D, 0x02, 0x16}; // 1.3.6.1.4.1.11591.13.2.22
		public static readonly byte[] SB_OID_SERPENT256_CBC = new byte[] {0x2B, 0x06, 0x01, 0x04, 0x01, 0xDA, 0x47, 0x0D, 0x02, 0x2A}; // 1.3.6.1.4.1.11591.13.2.42
		public static readonly byte[] SB_OID_SEED = new byte[] {0x2A, 0x83, 0x1A, 0x8C, 0x9A, 0x44, 0x01, 0x04}; // 1.2.410.200004.1.4
		public static readonly byte[] SB_OID_GOST_28147_1989 = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x15}; // 1.2.643.2.2.21
		// digests
		public static readonly byte[] SB_OID_MD2 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x02}; // 1.2.840.113549.2.2
		public static readonly byte[] SB_OID_MD5 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x05}; // 1.2.840.113549.2.5
		public static readonly byte[] SB_OID_SHA1 = new byte[] {0x2B, 0x0E, 0x03, 0x02, 0x1A}; // 1.3.14.3.2.26
		public static readonly byte[] SB_OID_SHA224 = new byte[] {0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x04}; // 2.16.840.1.101.3.4.2.4
		public static readonly byte[] SB_OID_SHA256 = new byte[] {0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x01}; // 2.16.840.1.101.3.4.2.1
		public static readonly byte[] SB_OID_SHA384 = new byte[] {0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x02}; // 2.16.840.1.101.3.4.2.2
		public static readonly byte[] SB_OID_SHA512 = new byte[] {0x60, 0x86, 0x48, 0x01, 0x65, 0x03, 0x04, 0x02, 0x03}; // 2.16.840.1.101.3.4.2.3
		public static readonly byte[] SB_OID_RIPEMD160 = new byte[] {0x2B, 0x24, 0x03, 0x02, 0x01}; // 1.3.36.3.2.1
		public static readonly byte[] SB_OID_WHIRLPOOL = new byte[] {0x28, 0xCF, 0x06, 0x03, 0x00, 0x37}; // 1.0.10118.3.0.55
		public static readonly byte[] SB_OID_GOST_R3411_1994 = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x09}; // 1.2.643.2.2.9
		// MACs
		public static readonly byte[] SB_OID_RSA_HMACSHA1 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x07}; // 1.2.840.113549.2.7
		public static readonly byte[] SB_OID_HMACSHA224 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x08}; // 1.2.840.113549.2.8
		public static readonly byte[] SB_OID_HMACSHA256 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x09}; // 1.2.840.113549.2.9
		public static readonly byte[] SB_OID_HMACSHA384 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x0A}; // 1.2.840.113549.2.10
		public static readonly byte[] SB_OID_HMACSHA512 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x0B}; // 1.2.840.113549.2.11
		public static readonly byte[] SB_OID_HMACMD5 = new byte[] {0x2B, 0x06, 0x01, 0x05, 0x05, 0x08, 0x01, 0x01}; // 1.3.6.1.5.5.8.1.1
		public static readonly byte[] SB_OID_HMACRIPEMD160 = new byte[] {0x2B, 0x06, 0x01, 0x05, 0x05, 0x08, 0x01, 0x04}; // 1.3.6.1.5.5.8.1.4
		public static readonly byte[] SB_OID_GOST_28147_1989_MAC = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x16}; // 1.2.643.2.2.22
		// public-key and signature algorithms
		public static readonly byte[] SB_OID_RSAENCRYPTION = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01}; // 1.2.840.113549.1.1.1
		public static readonly byte[] SB_OID_MD2_RSAENCRYPTION = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x02}; // 1.2.840.113549.1.1.2
		public static readonly byte[] SB_OID_MD5_RSAENCRYPTION = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x04}; // 1.2.840.113549.1.1.4
		public static readonly byte[] SB_OID_SHA1_RSAENCRYPTION = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x05}; // 1.2.840.113549.1.1.5
		/// <summary>
		/// Second OID for the same algorithm. Table lookups read it, but writing returns
		/// SB_OID_SHA1_RSAENCRYPTION because that entry is listed first.
		/// </summary>
		public static readonly byte[] SB_OID_SHA1_RSAENCRYPTION2 = new byte[] {0x2B, 0x0E, 0x03, 0x02, 0x1D}; // 1.3.14.3.2.29
		/// <summary>
		/// Same bytes as SB_OID_SHA1_RSAENCRYPTION and in no table. SameOID compares contents, so
		/// passing either array to a lookup gives the same result.
		/// </summary>
		public static readonly byte[] SB_OID_SHA1_RSA = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x05}; // 1.2.840.113549.1.1.5
		public static readonly byte[] SB_OID_SHA224_RSAENCRYPTION = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0E}; // 1.2.840.113549.1.1.14
		public static readonly byte[] SB_OID_SHA256_RSAENCRYPTION = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0B}; // 1.2.840.113549.1.1.11
		public static readonly byte[] SB_OID_SHA384_RSAENCRYPTION = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0C}; // 1.2.840.113549.1.1.12
		public static readonly byte[] SB_OID_SHA512_RSAENCRYPTION = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0D}; // 1.2.840.113549.1.1.13
		public static readonly byte[] SB_OID_RSAOAEP = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x07}; // 1.2.840.113549.1.1.7
		public static readonly byte[] SB_OID_MGF1 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x08}; // 1.2.840.113549.1.1.8
		public static readonly byte[] SB_OID_RSAPSS = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x0A}; // 1.2.840.113549.1.1.10
		public static readonly byte[] SB_OID_RSASIGNATURE_RIPEMD160 = new byte[] {0x2B, 0x24, 0x03, 0x03, 0x01, 0x02}; // 1.3.36.3.3.1.2
		public static readonly byte[] SB_OID_EA_RSA = new byte[] {0x55, 0x08, 0x01, 0x01}; // 2.5.8.1.1
		public static readonly byte[] SB_OID_DSA = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x38, 0x04, 0x01}; // 1.2.840.10040.4.1
		public static readonly byte[] SB_OID_DSA_SHA1 = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x38, 0x04, 0x03}; // 1.2.840.10040.4.3
		/// <summary>
		/// Alternative DSA key OID. It is read like SB_OID_DSA, but writing returns SB_OID_DSA
		/// because that entry is listed first in both tables.
		/// </summary>
		public static readonly byte[] SB_OID_DSA_ALT = new byte[] {0x2B, 0x0E, 0x03, 0x02, 0x0C}; // 1.3.14.3.2.12
		public static readonly byte[] SB_OID_DSA_SHA1_ALT = new byte[] {0x2B, 0x0E, 0x03, 0x02, 0x1B}; // 1.3.14.3.2.27
		public static readonly byte[] SB_OID_DH = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x3E, 0x02, 0x01}; // 1.2.840.10046.2.1
		public static readonly byte[] SB_OID_EC_KEY = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x02, 0x01}; // 1.2.840.10045.2.1
		public static readonly byte[] SB_OID_ECDSA_SHA1 = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x01}; // 1.2.840.10045.4.1
		public static readonly byte[] SB_OID_ECDSA_RECOMMENDED = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x02}; // 1.2.840.10045.4.2
		/// <summary>
		/// These bytes are a prefix of the four ECDSA-with-SHA2 OIDs below. SameOID requires equal
		/// lengths, so a prefix never matches them.
		/// </summary>
		public static readonly byte[] SB_OID_ECDSA_SPECIFIED = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x03}; // 1.2.840.10045.4.3
		public static readonly byte[] SB_OID_ECDSA_SHA224 = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x03, 0x01}; // 1.2.840.10045.4.3.1
		public static readonly byte[] SB_OID_ECDSA_SHA256 = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x03, 0x02}; // 1.2.840.10045.4.3.2
		public static readonly byte[] SB_OID_ECDSA_SHA384 = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x03, 0x03}; // 1.2.840.10045.4.3.3
		public static readonly byte[] SB_OID_ECDSA_SHA512 = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x04, 0x03, 0x04}; // 1.2.840.10045.4.3.4
		/// <summary>
		/// First byte 0x04 is 40*0+4, for first arcs 0.4.
		/// </summary>
		public static readonly byte[] SB_OID_ECDSA_PLAIN_SHA1 = new byte[] {0x04, 0x00, 0x7F, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x01}; // 0.4.0.127.0.7.1.1.4.1.1
		public static readonly byte[] SB_OID_ECDSA_PLAIN_SHA224 = new byte[] {0x04, 0x00, 0x7F, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x02}; // 0.4.0.127.0.7.1.1.4.1.2
		public static readonly byte[] SB_OID_ECDSA_PLAIN_SHA256 = new byte[] {0x04, 0x00, 0x7F, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x03}; // 0.4.0.127.0.7.1.1.4.1.3
		public static readonly byte[] SB_OID_ECDSA_PLAIN_SHA384 = new byte[] {0x04, 0x00, 0x7F, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x04}; // 0.4.0.127.0.7.1.1.4.1.4
		public static readonly byte[] SB_OID_ECDSA_PLAIN_SHA512 = new byte[] {0x04, 0x00, 0x7F, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x05}; // 0.4.0.127.0.7.1.1.4.1.5
		public static readonly byte[] SB_OID_ECDSA_PLAIN_RIPEMD160 = new byte[] {0x04, 0x00, 0x7F, 0x00, 0x07, 0x01, 0x01, 0x04, 0x01, 0x06}; // 0.4.0.127.0.7.1.1.4.1.6
		/// <summary>
		/// The field-type OIDs are in no lookup table. Any GetAlgorithmByOID call on them returns
		/// SB_ALGORITHM_UNKNOWN.
		/// </summary>
		public static readonly byte[] SB_OID_FLD_TYPE_FP = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x01, 0x01}; // 1.2.840.10045.1.1
		public static readonly byte[] SB_OID_FLD_TYPE_F2M = new byte[] {0x2A, 0x86, 0x48, 0xCE, 0x3D, 0x01, 0x02}; // 1.2.840.10045.1.2
		public static readonly byte[] SB_OID_GOST_R3410_1994 = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x14}; // 1.2.643.2.2.20
		public static readonly byte[] SB_OID_GOST_R3410_2001 = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x13}; // 1.2.643.2.2.19
		public static readonly byte[] SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994 = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x04}; // 1.2.643.2.2.4
		public static readonly byte[] SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001 = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x03}; // 1.2.643.2.2.3
		// GOST parameter sets
		public static readonly byte[] SB_OID_GOST_28147_1989_PARAM_CP_TEST = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x1F, 0x00}; // 1.2.643.2.2.31.0
		/// <summary>
		/// GOST parameter-set OIDs are in no lookup table. They stand for parameters, not
		/// algorithms, and every *ByOID lookup returns SB_ALGORITHM_UNKNOWN for them.
		/// </summary>
		public static readonly byte[] SB_OID_GOST_28147_1989_PARAM_CP_A = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x1F, 0x01}; // 1.2.643.2.2.31.1
		public static readonly byte[] SB_OID_GOST_28147_1989_PARAM_CP_B = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x1F, 0x02}; // 1.2.643.2.2.31.2
		public static readonly byte[] SB_OID_GOST_28147_1989_PARAM_CP_C = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x1F, 0x03}; // 1.2.643.2.2.31.3
		public static readonly byte[] SB_OID_GOST_28147_1989_PARAM_CP_D = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x1F, 0x04}; // 1.2.643.2.2.31.4
		public static readonly byte[] SB_OID_GOST_R3411_1994_PARAM_CP_TEST = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x1E, 0x00}; // 1.2.643.2.2.30.0
		public static readonly byte[] SB_OID_GOST_R3411_1994_PARAM_CP = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x1E, 0x01}; // 1.2.643.2.2.30.1
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_TEST = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x20, 0x00}; // 1.2.643.2.2.32.0
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_A = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x20, 0x02}; // 1.2.643.2.2.32.2
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_B = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x20, 0x03}; // 1.2.643.2.2.32.3
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_C = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x20, 0x04}; // 1.2.643.2.2.32.4
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_D = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x20, 0x05}; // 1.2.643.2.2.32.5
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_XCHA = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x21, 0x01}; // 1.2.643.2.2.33.1
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_XCHB = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x21, 0x02}; // 1.2.643.2.2.33.2
		public static readonly byte[] SB_OID_GOST_R3410_1994_PARAM_CP_XCHC = new byte[] {0x2A, 0x85, 0x03, 0x02, 0x02, 0x21, 0x03}; // 1.2.643.2.2.33.3
		// password-based encryption (PKCS#5, PKCS#12)
		public static readonly byte[] SB_OID_PBE_MD2_DES = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x01}; // 1.2.840.113549.1.5.1
		public static readonly byte[] SB_OID_PBE_MD2_RC2 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x04}; // 1.2.840.113549.1.5.4
		public static readonly byte[] SB_OID_PBE_MD5_DES = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x03}; // 1.2.840.113549.1.5.3
		public static readonly byte[] SB_OID_PBE_MD5_RC2 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x06}; // 1.2.840.113549.1.5.6
		public static readonly byte[] SB_OID_PBE_SHA1_DES = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x0A}; // 1.2.840.113549.1.5.10
		public static readonly byte[] SB_OID_PBE_SHA1_RC2 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x0B}; // 1.2.840.113549.1.5.11
		public static readonly byte[] SB_OID_PBKDF2 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x0C}; // 1.2.840.113549.1.5.12
		public static readonly byte[] SB_OID_PBES2 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x05, 0x0D}; // 1.2.840.113549.1.5.13
		/// <summary>
		/// The PKCS#12 schemes live under .1.12.1, so their content is one byte longer than the
		/// PKCS#5 ones above.
		/// </summary>
		public static readonly byte[] SB_OID_PBE_SHA1_RC4_128 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x01, 0x01}; // 1.2.840.113549.1.12.1.1
		public static readonly byte[] SB_OID_PBE_SHA1_RC4_40 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x01, 0x02}; // 1.2.840.113549.1.12.1.2
		public static readonly byte[] SB_OID_PBE_SHA1_3DES = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x01, 0x03}; // 1.2.840.113549.1.12.1.3
		public static readonly byte[] SB_OID_PBE_SHA1_RC2_128 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x01, 0x05}; // 1.2.840.113549.1.12.1.5
		public static readonly byte[] SB_OID_PBE_SHA1_RC2_40 = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x0C, 0x01, 0x06}; // 1.2.840.113549.1.12.1.6
		// CMS content type and PKCS#9 attributes
		public static readonly byte[] SB_OID_PKCS7_DATA = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x01}; // 1.2.840.113549.1.7.1
		/// <summary>
		/// These CMS and PKCS#9 identifiers are in no lookup table. They are compared directly by
		/// byte content.
		/// </summary>
		public static readonly byte[] SB_OID_MESSAGE_DIGEST = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x04}; // 1.2.840.113549.1.9.4
		public static readonly byte[] SB_OID_SIGNING_TIME = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x05}; // 1.2.840.113549.1.9.5
		public static readonly byte[] SB_OID_COUNTER_SIGNATURE = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x06}; // 1.2.840.113549.1.9.6
		public static readonly byte[] SB_OID_TIMESTAMP_TOKEN = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x10, 0x02, 0x0E}; // 1.2.840.113549.1.9.16.2.14
		// PKIX key purposes, policy qualifiers, access methods
		public static readonly byte[] SB_OID_SERVER_AUTH = new byte[] {0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x03, 0x01}; // 1.3.6.1.5.5.7.3.1
		/// <summary>
		/// PKIX key purposes, qualifiers and access methods. None of them is in a table, so the
		/// algorithm lookups return SB_ALGORITHM_UNKNOWN for them.
		/// </summary>
		public static readonly byte[] SB_OID_CLIENT_AUTH = new byte[] {0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x03, 0x02}; // 1.3.6.1.5.5.7.3.2
		public static readonly byte[] SB_OID_CODE_SIGNING = new byte[] {0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x03, 0x03}; // 1.3.6.1.5.5.7.3.3
		public static readonly byte[] SB_OID_EMAIL_PROT = new byte[] {0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x03, 0x04}; // 1.3.6.1.5.5.7.3.4
		public static readonly byte[] SB_OID_TIME_STAMPING = new byte[] {0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x03, 0x08}; // 1.3.6.1.5.5.7.3.8
		public static readonly byte[] SB_OID_OCSP_SIGNING = new byte[] {0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x03, 0x09}; // 1.3.6.1.5.5.7.3.9
		public static readonly byte[] SB_OID_QT_CPS = new byte[] {0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x02, 0x01}; // 1.3.6.1.5.5.7.2.1
		public static readonly byte[] SB_OID_QT_UNOTICE = new byte[] {0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x02, 0x02}; // 1.3.6.1.5.5.7.2.2
		public static readonly byte[] SB_OID_ACCESS_METHOD_OCSP = new byte[] {0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x01}; // 1.3.6.1.5.5.7.48.1
		public static readonly byte[] SB_OID_ACCESS_METHOD_CAISSUER = new byte[] {0x2B, 0x06, 0x01, 0x05, 0x05, 0x07, 0x30, 0x02}; // 1.3.6.1.5.5.7.48.2
		// distinguished-name attributes
		public static readonly byte[] SB_CERT_OID_COMMON_NAME = new byte[] {0x55, 0x04, 0x03}; // 2.5.4.3
		/// <summary>
		/// Distinguished-name attribute types under 2.5.4 (first byte 0x55 = 40*2+5). The arc after
		/// 0x04 picks the attribute.
		/// </summary>
		public static readonly byte[] SB_CERT_OID_SURNAME = new byte[] {0x55, 0x04, 0x04}; // 2.5.4.4
		public static readonly byte[] SB_CERT_OID_SERIAL_NUMBER = new byte[] {0x55, 0x04, 0x05}; // 2.5.4.5
		public static readonly byte[] SB_CERT_OID_COUNTRY = new byte[] {0x55, 0x04, 0x06}; // 2.5.4.6
		public static readonly byte[] SB_CERT_OID_LOCALITY = new byte[] {0x55, 0x04, 0x07}; // 2.5.4.7
		public static readonly byte[] SB_CERT_OID_STATE_OR_PROVINCE = new byte[] {0x55, 0x04, 0x08}; // 2.5.4.8
		public static readonly byte[] SB_CERT_OID_ORGANIZATION = new byte[] {0x55, 0x04, 0x0A}; // 2.5.4.10
		public static readonly byte[] SB_CERT_OID_ORGANIZATION_UNIT = new byte[] {0x55, 0x04, 0x0B}; // 2.5.4.11
		public static readonly byte[] SB_CERT_OID_TITLE = new byte[] {0x55, 0x04, 0x0C}; // 2.5.4.12
		public static readonly byte[] SB_CERT_OID_NAME = new byte[] {0x55, 0x04, 0x29}; // 2.5.4.41
		public static readonly byte[] SB_CERT_OID_GIVEN_NAME = new byte[] {0x55, 0x04, 0x2A}; // 2.5.4.42
		public static readonly byte[] SB_CERT_OID_INITIALS = new byte[] {0x55, 0x04, 0x2B}; // 2.5.4.43
		/// <summary>
		/// The e-mail attribute lives under the PKCS#9 arc rather than 2.5.4, so its content is
		/// nine bytes long.
		/// </summary>
		public static readonly byte[] SB_CERT_OID_EMAIL = new byte[] {0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x09, 0x01}; // 1.2.840.113549.1.9.1

		// identifiers of this library for algorithms that have no registered OID
		public static readonly byte[] SB_OID_IDENTITY = Text("identity@mivazo.com");
		/// <summary>
		/// Like SB_OID_IDENTITY, these are ASCII bytes of a text identifier, not DER-encoded arcs.
		/// SameOID still compares them byte for byte, so they match only themselves.
		/// </summary>
		public static readonly byte[] SB_OID_RABBIT = Text("rabbit@mivazo.com");
		public static readonly byte[] SB_OID_SSL3 = Text("ssl3@mivazo.com");
		public static readonly byte[] SB_OID_FLD_CUSTOM = Text("fld-custom@mivazo.com");

		// byte strings of text formats (line ends, PEM armour)
		public static readonly byte[] LFByteArray = new byte[] {0x0A};
		/// <summary>
		/// Fixed line-end byte strings: LF is 0x0A and CR is 0x0D.
		/// </summary>
		public static readonly byte[] CRLFByteArray = new byte[] {0x0D, 0x0A};
		public static readonly byte[] LFLFByteArray = new byte[] {0x0A, 0x0A};
		public static readonly byte[] CRLFCRLFByteArray = new byte[] {0x0D, 0x0A, 0x0D, 0x0A};
		/// <summary>
		/// CR CR LF, a three-byte line end. The doubled CRCRLF form below repeats it twice for an
		/// empty line.
		/// </summary>
		public static readonly byte[] CRCRLFByteArray = new byte[] {0x0D, 0x0D, 0x0A};
		public static readonly byte[] CRCRLFCRCRLFByteArray = new byte[] {0x0D, 0x0D, 0x0A, 0x0D, 0x0D, 0x0A};
		public static readonly byte[] SpaceByteArray = new byte[] {0x20};
		public static readonly byte[] ComaByteArray = new byte[] {0x2C};
		/// <summary>
		/// PEM armour pieces built with Text. BeginLine and EndLine keep a trailing space so the
		/// label can be appended directly.
		/// </summary>
		public static readonly byte[] FiveHyphens = Text("-----");
		public static readonly byte[] BeginLine = Text("-----BEGIN ");
		public static readonly byte[] EndLine = Text("-----END ");

		/// <summary>Index 0 is the text of false, index 1 that of true.</summary>
		public static readonly string[] BooleanStrings = new string[] {"false", "true"};
		/// <summary>Index 0 compares ignoring case, index 1 case-sensitively.</summary>
		public static readonly StringComparison[] BoolStringCompareOption = new StringComparison[] {StringComparison.CurrentCultureIgnoreCase, StringComparison.CurrentCulture};

		/// <summary>
		/// Converts each char to one byte by keeping its low eight bits, so any char above 0xFF is
		/// cut down. A null S throws on S.Length. Only string literals are passed here.
		/// </summary>
		private static byte[] Text(string S)
		{
			// One output byte per UTF-16 code unit. The result length always equals S.Length.
			byte[] Result = new byte[S.Length];
			// The cast keeps only the low byte, so "A" gives 0x41.
			for (int i = 0; i < S.Length; i++)
				Result[i] = (byte)S[i];
			// A new array on each call, so each field gets its own buffer.
			return Result;
		}

		/// <summary>
		/// One table row. A value type keeps the tables as flat arrays with no per-row object. The
		/// OID reference is shared with the public SB_OID_* field it was built from.
		/// </summary>
		private struct TOIDAlg
		{
			/// <summary>
			/// Holds the same array instance as the public field, so FindOID clones it before
			/// returning it.
			/// </summary>
			public readonly byte[] OID;
			/// <summary>
			/// Uses the SB_ALGORITHM_* or SB_CERT_ALGORITHM_* numbering, depending on the table.
			/// </summary>
			public readonly int Alg;
			/// <summary>
			/// Stores both references unchanged and makes no copy.
			/// </summary>
			public TOIDAlg(byte[] OID, int Alg) { this.OID = OID; this.Alg = Alg; }
		}

		// Tables of (OID, algorithm). Where one algorithm has several OIDs the first one listed is
		// the one written; all of them are read.
		private static readonly TOIDAlg[] SymmetricHashMACTable = new TOIDAlg[] {
			new TOIDAlg(SB_OID_RC4, SB_ALGORITHM_CNT_RC4),
			new TOIDAlg(SB_OID_DES_CBC, SB_ALGORITHM_CNT_DES),
			new TOIDAlg(SB_OID_DES_EDE3_CBC, SB_ALGORITHM_CNT_3DES),
			new TOIDAlg(SB_OID_RC2_CBC, SB_ALGORITHM_CNT_RC2),
			new TOIDAlg(SB_OID_AES128_CBC, SB_ALGORITHM_CNT_AES128),
			new TOIDAlg(SB_OID_AES192_CBC, SB_ALGORITHM_CNT_AES192),
			new TOIDAlg(SB_OID_AES256_CBC, SB_ALGORITHM_CNT_AES256),
			new TOIDAlg(SB_OID_IDENTITY, SB_ALGORITHM_CNT_IDENTITY),
			new TOIDAlg(SB_OID_BLOWFISH_CBC, SB_ALGORITHM_CNT_BLOWFISH),
			new TOIDAlg(SB_OID_CAST5_CBC, SB_ALGORITHM_CNT_CAST128),
			new TOIDAlg(SB_OID_CAMELLIA128_CBC, SB_ALGORITHM_CNT_CAMELLIA128),
			new TOIDAlg(SB_OID_CAMELLIA192_CBC, SB_ALGORITHM_CNT_CAMELLIA192),
			new TOIDAlg(SB_OID_CAMELLIA256_CBC, SB_ALGORITHM_CNT_CAMELLIA256),
			new TOIDAlg(SB_OID_SERPENT128_CBC, SB_ALGORITHM_CNT_SERPENT128),
			new TOIDAlg(SB_OID_SERPENT192_CBC, SB_ALGORITHM_CNT_SERPENT192),
			new TOIDAlg(SB_OID_SERPENT256_CBC, SB_ALGORITHM_CNT_SERPENT256),
			new TOIDAlg(SB_OID_SEED, SB_ALGORITHM_CNT_SEED),
			new TOIDAlg(SB_OID_RABBIT, SB_ALGORITHM_CNT_RABBIT),
			new TOIDAlg(SB_OID_GOST_28147_1989, SB_ALGORITHM_CNT_GOST_28147_1989),
			new TOIDAlg(SB_OID_SHA1, SB_ALGORITHM_DGST_SHA1),
			new TOIDAlg(SB_OID_MD5, SB_ALGORITHM_DGST_MD5),
			new TOIDAlg(SB_OID_MD2, SB_ALGORITHM_DGST_MD2),
			new TOIDAlg(SB_OID_SHA256, SB_ALGORITHM_DGST_SHA256),
			new TOIDAlg(SB_OID_SHA384, SB_ALGORITHM_DGST_SHA384),
			new TOIDAlg(SB_OID_SHA512, SB_ALGORITHM_DGST_SHA512),
			new TOIDAlg(SB_OID_SHA224, SB_ALGORITHM_DGST_SHA224),
			new TOIDAlg(SB_OID_RIPEMD160, SB_ALGORITHM_DGST_RIPEMD160),
			new TOIDAlg(SB_OID_GOST_R3411_1994, SB_ALGORITHM_DGST_GOSTR3411_1994),
			new TOIDAlg(SB_OID_WHIRLPOOL, SB_ALGORITHM_DGST_WHIRLPOOL),
			new TOIDAlg(SB_OID_RSA_HMACSHA1, SB_ALGORITHM_MAC_HMACSHA1),
			new TOIDAlg(SB_OID_HMACSHA224, SB_ALGORITHM_MAC_HMACSHA224),
			new TOIDAlg(SB_OID_HMACSHA256, SB_ALGORITHM_MAC_HMACSHA256),
			new TOIDAlg(SB_OID_HMACSHA384, SB_ALGORITHM_MAC_HMACSHA384),
			new TOIDAlg(SB_OID_HMACSHA512, SB_ALGORITHM_MAC_HMACSHA512),
			new TOIDAlg(SB_OID_HMACMD5, SB_ALGORITHM_MAC_HMACMD5),
			new TOIDAlg(SB_OID_HMACRIPEMD160, SB_ALGORITHM_MAC_HMACRIPEMD),
			new TOIDAlg(SB_OID_GOST_28147_1989_MAC, SB_ALGORITHM_MAC_GOST2814789MAC),
			new TOIDAlg(SB_OID_MGF1, SB_CERT_MGF1),
		};

		// public-key algorithms in the SB_ALGORITHM_PK_* numbering; signature OIDs name the
		// public-key algorithm that makes the signature
		private static readonly TOIDAlg[] PKTable = new TOIDAlg[] {
			new TOIDAlg(SB_OID_RSAENCRYPTION, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_RSAPSS, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_RSAOAEP, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_EA_RSA, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_MD2_RSAENCRYPTION, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_MD5_RSAENCRYPTION, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_SHA1_RSAENCRYPTION, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_SHA1_RSAENCRYPTION2, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_SHA224_RSAENCRYPTION, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_SHA256_RSAENCRYPTION, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_SHA384_RSAENCRYPTION, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_SHA512_RSAENCRYPTION, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_RSASIGNATURE_RIPEMD160, SB_ALGORITHM_PK_RSA),
			new TOIDAlg(SB_OID_DSA, SB_ALGORITHM_PK_DSA),
			new TOIDAlg(SB_OID_DSA_ALT, SB_ALGORITHM_PK_DSA),
			new TOIDAlg(SB_OID_DSA_SHA1, SB_ALGORITHM_PK_DSA),
			new TOIDAlg(SB_OID_DSA_SHA1_ALT, SB_ALGORITHM_PK_DSA),
			new TOIDAlg(SB_OID_DH, SB_ALGORITHM_PK_DH),
			new TOIDAlg(SB_OID_EC_KEY, SB_ALGORITHM_PK_EC),
			new TOIDAlg(SB_OID_ECDSA_SHA1, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_RECOMMENDED, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_SPECIFIED, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_SHA224, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_SHA256, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_SHA384, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_SHA512, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_PLAIN_SHA1, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_PLAIN_SHA224, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_PLAIN_SHA256, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_PLAIN_SHA384, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_PLAIN_SHA512, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_PLAIN_RIPEMD160, SB_ALGORITHM_PK_ECDSA),
			new TOIDAlg(SB_OID_GOST_R3410_1994, SB_ALGORITHM_PK_GOST_R3410_1994),
			new TOIDAlg(SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994, SB_ALGORITHM_PK_GOST_R3410_1994),
			new TOIDAlg(SB_OID_GOST_R3410_2001, SB_ALGORITHM_PK_GOST_R3410_2001),
			new TOIDAlg(SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001, SB_ALGORITHM_PK_GOST_R3410_2001),
		};

		// certificate public-key algorithms
		private static readonly TOIDAlg[] CertPKTable = new TOIDAlg[] {
			new TOIDAlg(SB_OID_RSAENCRYPTION, SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION),
			new TOIDAlg(SB_OID_EA_RSA, SB_CERT_ALGORITHM_ID_RSA_ENCRYPTION),
			new TOIDAlg(SB_OID_DSA, SB_CERT_ALGORITHM_ID_DSA),
			new TOIDAlg(SB_OID_DSA_ALT, SB_CERT_ALGORITHM_ID_DSA),
			new TOIDAlg(SB_OID_DH, SB_CERT_ALGORITHM_DH_PUBLIC),
			new TOIDAlg(SB_OID_RSAPSS, SB_CERT_ALGORITHM_ID_RSAPSS),
			new TOIDAlg(SB_OID_RSAOAEP, SB_CERT_ALGORITHM_ID_RSAOAEP),
			new TOIDAlg(SB_OID_EC_KEY, SB_CERT_ALGORITHM_EC),
			new TOIDAlg(SB_OID_GOST_R3410_1994, SB_CERT_ALGORITHM_GOST_R3410_1994),
			new TOIDAlg(SB_OID_GOST_R3410_2001, SB_CERT_ALGORITHM_GOST_R3410_2001),
		};

		// certificate signature algorithms, with the digest each one uses
		private static readonly TOIDAlg[] CertSigTable = new TOIDAlg[] {
			new TOIDAlg(SB_OID_MD2_RSAENCRYPTION, SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION),
			new TOIDAlg(SB_OID_MD5_RSAENCRYPTION, SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION),
			new TOIDAlg(SB_OID_SHA1_RSAENCRYPTION, SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION),
			new TOIDAlg(SB_OID_SHA1_RSAENCRYPTION2, SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION),
			new TOIDAlg(SB_OID_DSA_SHA1, SB_CERT_ALGORITHM_ID_DSA_SHA1),
			new TOIDAlg(SB_OID_DSA_SHA1_ALT, SB_CERT_ALGORITHM_ID_DSA_SHA1),
			new TOIDAlg(SB_OID_SHA224_RSAENCRYPTION, SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION),
			new TOIDAlg(SB_OID_SHA256_RSAENCRYPTION, SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION),
			new TOIDAlg(SB_OID_SHA384_RSAENCRYPTION, SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION),
			new TOIDAlg(SB_OID_SHA512_RSAENCRYPTION, SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION),
			new TOIDAlg(SB_OID_RSAPSS, SB_CERT_ALGORITHM_ID_RSAPSS),
			new TOIDAlg(SB_OID_RSASIGNATURE_RIPEMD160, SB_CERT_ALGORITHM_RSASIGNATURE_RIPEMD160),
			new TOIDAlg(SB_OID_ECDSA_SHA1, SB_CERT_ALGORITHM_SHA1_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_RECOMMENDED, SB_CERT_ALGORITHM_RECOMMENDED_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_SHA224, SB_CERT_ALGORITHM_SHA224_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_SHA256, SB_CERT_ALGORITHM_SHA256_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_SHA384, SB_CERT_ALGORITHM_SHA384_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_SHA512, SB_CERT_ALGORITHM_SHA512_ECDSA),
			new TOIDAlg(SB_OID_ECDSA_SPECIFIED, SB_CERT_ALGORITHM_SPECIFIED_ECDSA),
			new TOIDAlg(SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994, SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994),
			new TOIDAlg(SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001, SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001),
			new TOIDAlg(SB_OID_ECDSA_PLAIN_SHA1, SB_CERT_ALGORITHM_SHA1_ECDSA_PLAIN),
			new TOIDAlg(SB_OID_ECDSA_PLAIN_SHA224, SB_CERT_ALGORITHM_SHA224_ECDSA_PLAIN),
			new TOIDAlg(SB_OID_ECDSA_PLAIN_SHA256, SB_CERT_ALGORITHM_SHA256_ECDSA_PLAIN),
			new TOIDAlg(SB_OID_ECDSA_PLAIN_SHA384, SB_CERT_ALGORITHM_SHA384_ECDSA_PLAIN),
			new TOIDAlg(SB_OID_ECDSA_PLAIN_SHA512, SB_CERT_ALGORITHM_SHA512_ECDSA_PLAIN),
			new TOIDAlg(SB_OID_ECDSA_PLAIN_RIPEMD160, SB_CERT_ALGORITHM_RIPEMD160_ECDSA_PLAIN),
		};

		/// <summary>
		/// Like the tables above, this one reads OID fields when the type initialises. Static
		/// readonly fields initialise in textual order within the file, so moving a table above the
		/// fields it names would store null OIDs, and SameOID never matches null.
		/// </summary>
		private static readonly TOIDAlg[] PBETable = new TOIDAlg[] {
			new TOIDAlg(SB_OID_PBE_SHA1_RC4_128, SB_ALGORITHM_PBE_SHA1_RC4_128),
			new TOIDAlg(SB_OID_PBE_SHA1_RC4_40, SB_ALGORITHM_PBE_SHA1_RC4_40),
			new TOIDAlg(SB_OID_PBE_SHA1_3DES, SB_ALGORITHM_PBE_SHA1_3DES),
			new TOIDAlg(SB_OID_PBE_SHA1_RC2_128, SB_ALGORITHM_PBE_SHA1_RC2_128),
			new TOIDAlg(SB_OID_PBE_SHA1_RC2_40, SB_ALGORITHM_PBE_SHA1_RC2_40),
			new TOIDAlg(SB_OID_PBE_MD2_DES, SB_ALGORITHM_P5_PBE_MD2_DES),
			new TOIDAlg(SB_OID_PBE_MD2_RC2, SB_ALGORITHM_P5_PBE_MD2_RC2),
			new TOIDAlg(SB_OID_PBE_MD5_DES, SB_ALGORITHM_P5_PBE_MD5_DES),
			new TOIDAlg(SB_OID_PBE_MD5_RC2, SB_ALGORITHM_P5_PBE_MD5_RC2),
			new TOIDAlg(SB_OID_PBE_SHA1_DES, SB_ALGORITHM_P5_PBE_SHA1_DES),
			new TOIDAlg(SB_OID_PBE_SHA1_RC2, SB_ALGORITHM_P5_PBE_SHA1_RC2),
			new TOIDAlg(SB_OID_PBES2, SB_ALGORITHM_P5_PBES2),
			new TOIDAlg(SB_OID_PBKDF2, SB_ALGORITHM_P5_PBKDF2),
		};

		/// <summary>
		/// Exact byte equality. Null and empty arrays count as length 0 and never match anything,
		/// not even each other.
		/// </summary>
		private static bool SameOID(byte[] A, byte[] B)
		{
			// Null is treated like an empty array, so callers may pass null without a check.
			int LA = A == null ? 0 : A.Length;
			int LB = B == null ? 0 : B.Length;
			// A length difference ends the test before any byte is read. Equal lengths of 0 return
			// false, so an empty OID finds no table entry.
			if (LA != LB || LA == 0)
				return false;
			// Compares every byte. For example, ECDSA_SPECIFIED (7 bytes) against ECDSA_SHA224 (8
			// bytes) never reaches this loop.
			for (int i = 0; i < LA; i++)
				if (A[i] != B[i])
					return false;
			// All bytes matched at the same, non-zero length.
			return true;
		}

		/// <summary>
		/// Linear scan in table order, returning the first match. Within one table every OID
		/// appears once, so order only matters when the same bytes sit in two tables.
		/// </summary>
		private static int FindAlg(TOIDAlg[] Table, byte[] OID)
		{
			// Each table holds a few dozen rows, and the scan stops at the first row whose OID
			// bytes equal the argument.
			for (int i = 0; i < Table.Length; i++)
				if (SameOID(Table[i].OID, OID))
					return Table[i].Alg;
			// A miss, including a null or empty OID, gives SB_ALGORITHM_UNKNOWN.
			return SB_ALGORITHM_UNKNOWN;
		}

		/// <summary>
		/// Reverse lookup. When several rows share an algorithm, the first row listed supplies the
		/// OID. For example, SB_ALGORITHM_PK_DSA gives SB_OID_DSA, not SB_OID_DSA_ALT.
		/// </summary>
		private static byte[] FindOID(TOIDAlg[] Table, int Alg)
		{
			// Matches the int only, so a value of the wrong numbering simply finds nothing in this
			// table.
			for (int i = 0; i < Table.Length; i++)
				if (Table[i].Alg == Alg)
					return (byte[])Table[i].OID.Clone();
			// A fresh empty array, not null, so callers can test Length. The cascading lookups
			// below depend on that.
			return new byte[0];
		}

		/// <summary>
		/// Range test on the 0x70xx block. Any value from 0x7001 to 0x70FF inclusive is accepted,
		/// named or not.
		/// </summary>
		public static bool IsSymmetricKeyAlgorithm(int Algorithm)
		{
			// Certificate values (0..33) and SB_ALGORITHM_UNKNOWN (0x7FFF) both fall outside this
			// range.
			return (Algorithm >= SB_ALGORITHM_CNT_FIRST) && (Algorithm <= SB_ALGORITHM_CNT_LAST);
		}

		/// <summary>
		/// Range test on the 0x71xx block. GetHashAlgorithmByOID and GetOIDByHashAlgorithm use it
		/// to reject non-digest values from the shared table.
		/// </summary>
		public static bool IsHashAlgorithm(int Algorithm)
		{
			// For example, 0x710B (ANYHASH) passes even though no OID exists for it.
			return (Algorithm >= SB_ALGORITHM_DGST_FIRST) && (Algorithm <= SB_ALGORITHM_DGST_LAST);
		}

		/// <summary>
		/// Range test on the 0x73xx block. SB_CERT_MGF1, despite its entry in the shared table, is
		/// 33 and does not pass.
		/// </summary>
		public static bool IsMACAlgorithm(int Algorithm)
		{
			// Inclusive on both ends, 0x7301 to 0x73FF.
			return (Algorithm >= SB_ALGORITHM_MAC_FIRST) && (Algorithm <= SB_ALGORITHM_MAC_LAST);
		}

		/// <summary>
		/// Range test on the 0x74xx block. GetOIDByPKAlgorithm uses it to choose between PKTable
		/// and CertPKTable.
		/// </summary>
		public static bool IsPublicKeyAlgorithm(int Algorithm)
		{
			// Certificate values such as SB_ALGORITHM_SIGN_ECDSA (15) fail here.
			return (Algorithm >= SB_ALGORITHM_PK_FIRST) && (Algorithm <= SB_ALGORITHM_PK_LAST);
		}

		/// <summary>
		/// Ciphers, digests and MACs map the same either way. A public-key or signature OID maps
		/// to its SB_ALGORITHM_PK_* value when UseCryptoProvConstants is set, otherwise to its
		/// SB_CERT_ALGORITHM_* value. An unknown OID gives SB_ALGORITHM_UNKNOWN.
		/// </summary>
		public static int GetAlgorithmByOID(byte[] OID, bool UseCryptoProvConstants = false)
		{
			// The shared table is searched first in both modes, so cipher, digest, MAC and MGF1
			// OIDs give the same value whatever the flag.
			int Result = FindAlg(SymmetricHashMACTable, OID);
			if (Result != SB_ALGORITHM_UNKNOWN)
				return Result;
			// With the flag set, only PKTable is searched and a miss returns SB_ALGORITHM_UNKNOWN
			// at once. For example, the ECDSA-with-SHA256 OID gives 0x7406 here.
			if (UseCryptoProvConstants)
				return FindAlg(PKTable, OID);
			// Key OIDs are tried before signature OIDs. The RSASSA-PSS OID sits in both tables and
			// gives 11 either way.
			Result = FindAlg(CertPKTable, OID);
			// Without the flag, the ECDSA-with-SHA256 OID misses CertPKTable and finds 18 in
			// CertSigTable. PBE OIDs are in none of these tables and give SB_ALGORITHM_UNKNOWN.
			if (Result == SB_ALGORITHM_UNKNOWN)
				Result = FindAlg(CertSigTable, OID);
			// A certificate value, a shared-table value, or SB_ALGORITHM_UNKNOWN.
			return Result;
		}

		/// <summary>
		/// Accepts a value of either numbering; an algorithm without an OID gives an empty array.
		/// </summary>
		public static byte[] GetOIDByAlgorithm(int Algorithm)
		{
			// Tables are tried in turn until one returns a non-empty array. Because the two
			// numberings never overlap, order matters only between the two certificate tables.
			byte[] Result = FindOID(SymmetricHashMACTable, Algorithm);
			if (Result.Length == 0)
				Result = FindOID(PKTable, Algorithm);
			if (Result.Length == 0)
				Result = FindOID(CertPKTable, Algorithm);
			if (Result.Length == 0)
				Result = FindOID(CertSigTable, Algorithm);
			// Always a copy, never one of the public SB_OID_* arrays.
			return Result;
		}

		/// <summary>
		/// Searches only the shared table and keeps the result only if it is a digest.
		/// </summary>
		public static int GetHashAlgorithmByOID(byte[] OID)
		{
			// Both MAC and cipher OIDs can match in this table, which is why the range check
			// follows.
			int Result = FindAlg(SymmetricHashMACTable, OID);
			// For example, the HMAC-SHA256 OID gives 0x7303, which is outside 0x7101..0x71FF, so
			// the result is SB_ALGORITHM_UNKNOWN.
			return IsHashAlgorithm(Result) ? Result : SB_ALGORITHM_UNKNOWN;
		}

		/// <summary>
		/// Refuses non-digest values before searching.
		/// </summary>
		public static byte[] GetOIDByHashAlgorithm(int Algorithm)
		{
			// Without the guard, SB_ALGORITHM_MAC_HMACSHA1 would find its MAC OID in the shared
			// table. With it, any non-digest value gives an empty array.
			return IsHashAlgorithm(Algorithm) ? FindOID(SymmetricHashMACTable, Algorithm) : new byte[0];
		}

		/// <summary>
		/// Searches only CertPKTable, so the result is in the certificate numbering.
		/// </summary>
		public static int GetPKAlgorithmByOID(byte[] OID)
		{
			// Signature OIDs are not in this table. The SHA-256 with RSA OID, for example, gives
			// SB_ALGORITHM_UNKNOWN.
			return FindAlg(CertPKTable, OID);
		}

		/// <summary>
		/// Takes a certificate public-key algorithm or an SB_ALGORITHM_PK_* value.
		/// </summary>
		public static byte[] GetOIDByPKAlgorithm(int Algorithm)
		{
			// For a 0x74xx value, PK_EC gives the EC key OID, but PK_ECDSA gives the first ECDSA
			// row, the SHA-1 ECDSA signature OID, and PK_RSA gives rsaEncryption.
			if (IsPublicKeyAlgorithm(Algorithm))
				return FindOID(PKTable, Algorithm);
			// Other values are taken as certificate key algorithms. A signature value such as 8 is
			// not in CertPKTable and gives an empty array.
			return FindOID(CertPKTable, Algorithm);
		}

		/// <summary>
		/// Searches only CertSigTable. A bare key OID such as rsaEncryption gives
		/// SB_ALGORITHM_UNKNOWN.
		/// </summary>
		public static int GetSigAlgorithmByOID(byte[] OID)
		{
			// Both SHA-1 with RSA OIDs read as 3, and both DSA-with-SHA1 OIDs read as 5.
			return FindAlg(CertSigTable, OID);
		}

		/// <summary>
		/// Returns the first listed OID for the value. For 3 that is the 1.2.840.113549 form, not
		/// the OIW one.
		/// </summary>
		public static byte[] GetOIDBySigAlgorithm(int Algorithm)
		{
			// A value without a row, such as 14, gives an empty array.
			return FindOID(CertSigTable, Algorithm);
		}

		/// <summary>
		/// The digest a certificate signature algorithm uses; SB_ALGORITHM_UNKNOWN for one that
		/// names none (a bare key algorithm, PSS, the ECDSA forms that carry it in parameters).
		/// </summary>
		public static int GetHashAlgorithmBySigAlgorithm(int Algorithm)
		{
			// Each case label appears once. Alias names sharing a value (RSA_SIGN_SHA1,
			// DSA_SIGN_SHA1, SB_ALGORITHM_SIGN_ECDSA) are covered by their twins.
			switch (Algorithm)
			{
				// MD2 and MD5 each belong to one RSA signature only.
				case SB_CERT_ALGORITHM_MD2_RSA_ENCRYPTION:
					return SB_ALGORITHM_DGST_MD2;
				case SB_CERT_ALGORITHM_MD5_RSA_ENCRYPTION:
					return SB_ALGORITHM_DGST_MD5;
				// Value 3 also covers RSA_SIGN_SHA1.
				case SB_CERT_ALGORITHM_SHA1_RSA_ENCRYPTION:
				// Value 5 also covers DSA_SIGN_SHA1.
				case SB_CERT_ALGORITHM_ID_DSA_SHA1:
				// Value 14 equals ID_ELGAMAL, so that key constant also returns SHA-1 here.
				case SB_CERT_ALGORITHM_ELGAMAL_SIGN_SHA1:
				// Value 15 also covers SB_ALGORITHM_SIGN_ECDSA.
				case SB_CERT_ALGORITHM_SHA1_ECDSA:
				case SB_CERT_ALGORITHM_SHA1_ECDSA_PLAIN:
					return SB_ALGORITHM_DGST_SHA1;
				// The SHA-2 groups each join the RSA, ECDSA and plain ECDSA forms of one digest
				// size.
				case SB_CERT_ALGORITHM_SHA224_RSA_ENCRYPTION:
				case SB_CERT_ALGORITHM_SHA224_ECDSA:
				case SB_CERT_ALGORITHM_SHA224_ECDSA_PLAIN:
					return SB_ALGORITHM_DGST_SHA224;
				case SB_CERT_ALGORITHM_SHA256_RSA_ENCRYPTION:
				case SB_CERT_ALGORITHM_SHA256_ECDSA:
				case SB_CERT_ALGORITHM_SHA256_ECDSA_PLAIN:
					return SB_ALGORITHM_DGST_SHA256;
				case SB_CERT_ALGORITHM_SHA384_RSA_ENCRYPTION:
				case SB_CERT_ALGORITHM_SHA384_ECDSA:
				case SB_CERT_ALGORITHM_SHA384_ECDSA_PLAIN:
					return SB_ALGORITHM_DGST_SHA384;
				case SB_CERT_ALGORITHM_SHA512_RSA_ENCRYPTION:
				case SB_CERT_ALGORITHM_SHA512_ECDSA:
				case SB_CERT_ALGORITHM_SHA512_ECDSA_PLAIN:
					return SB_ALGORITHM_DGST_SHA512;
				// RIPEMD-160 serves both the RSA signature (13) and the plain ECDSA variant (32).
				case SB_CERT_ALGORITHM_RSASIGNATURE_RIPEMD160:
				case SB_CERT_ALGORITHM_RIPEMD160_ECDSA_PLAIN:
					return SB_ALGORITHM_DGST_RIPEMD160;
				// Both GOST signature values use the one GOST R 34.11-94 digest.
				case SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_1994:
				case SB_CERT_ALGORITHM_GOST_R3411_WITH_R3410_2001:
					return SB_ALGORITHM_DGST_GOSTR3411_1994;
				// Reached for key algorithms (0, 4, 6, 12, 21, 23, 24), RSASSA-PSS (11),
				// RECOMMENDED_ECDSA (16), SPECIFIED_ECDSA (22), MGF1 (33) and any 0x7xxx value.
				default:
					return SB_ALGORITHM_UNKNOWN;
			}
		}

		/// <summary>
		/// PBE OIDs are looked up only here. GetAlgorithmByOID does not search PBETable.
		/// </summary>
		public static int GetPBEAlgorithmByOID(byte[] OID)
		{
			// Returns a 0x72xx value, or SB_ALGORITHM_UNKNOWN for any OID outside PBETable,
			// including PBKDF2-based MAC OIDs.
			return FindAlg(PBETable, OID);
		}

		/// <summary>
		/// Each PBE value has exactly one row, so the OID returned is the only one listed for it.
		/// </summary>
		public static byte[] GetOIDByPBEAlgorithm(int Algorithm)
		{
			// For example, SB_ALGORITHM_P5_PBES2 gives a copy of the PBES2 bytes, and any value
			// without a row gives an empty array.
			return FindOID(PBETable, Algorithm);
		}
	}
}
