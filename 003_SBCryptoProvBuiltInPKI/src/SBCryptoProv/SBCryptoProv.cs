/*
 * Defines the shared vocabulary of a crypto-provider layer: integer codes for algorithm classes,
 * symmetric modes and paddings, verification results, operation types and errors, plus
 * TBufferTypeConst identifiers that name provider, key, algorithm and context properties. __Global
 * holds every value. Unit derives from it, so each member is reachable through either class name.
 * TElCPParameters derives from TElRelativeDistinguishedName and adds no members. No method is
 * declared, so there is no call order to keep; the readonly identifiers are set once, when
 * __Global is first initialized.
 */
using SBConstants;
using SBRDN;

namespace SBCryptoProv
{
/// <summary>
/// LayoutKind.Auto lets the runtime order fields freely and keeps the type from being marshaled to
/// unmanaged code as a formatted structure. Every member here is static, so the attribute has no
/// instance fields to arrange.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class __Global
	{
	/// <summary>
	/// Algorithm class codes run without gaps from 0 to 4, with 0 reserved for no class, so a value
	/// outside 0 to 4 matches no class defined here.
	/// </summary>
	public const int SB_ALGCLASS_NONE = 0;
	public const int SB_ALGCLASS_BLOCK = 1;
	public const int SB_ALGCLASS_STREAM = 2;
	public const int SB_ALGCLASS_PUBLICKEY = 3;
	public const int SB_ALGCLASS_HASH = 4;
	/// <summary>
	/// Mode codes run without gaps from 0 to 7. Code 0 is the default entry and names no concrete
	/// mode by itself, while the block, CBC, CFB8, CTR, ECB, CCM and GCM codes each get their own
	/// number.
	/// </summary>
	public const int SB_SYMENC_MODE_DEFAULT = 0;
	public const int SB_SYMENC_MODE_BLOCK = 1;
	public const int SB_SYMENC_MODE_CBC = 2;
	public const int SB_SYMENC_MODE_CFB8 = 3;
	public const int SB_SYMENC_MODE_CTR = 4;
	public const int SB_SYMENC_MODE_ECB = 5;
	public const int SB_SYMENC_MODE_CCM = 6;
	public const int SB_SYMENC_MODE_GCM = 7;
	/// <summary>
	/// Padding codes are 0 for none and 1 for PKCS5, and the SB_CIPHER_PADDING names below reuse
	/// these two numbers.
	/// </summary>
	public const int SB_SYMENC_PADDING_NONE = 0;
	public const int SB_SYMENC_PADDING_PKCS5 = 1;
	/// <summary>
	/// These aliases take the SB_SYMENC_PADDING values at compile time, so SB_CIPHER_PADDING_NONE
	/// is 0 and SB_CIPHER_PADDING_PKCS5 is 1, and either spelling can stand for the other. Callers
	/// bake const values in when compiled, so changing a number here takes effect in other
	/// assemblies only after they are rebuilt.
	/// </summary>
	public const int SB_CIPHER_PADDING_NONE = SB_SYMENC_PADDING_NONE;
	public const int SB_CIPHER_PADDING_PKCS5 = SB_SYMENC_PADDING_PKCS5;
	/// <summary>
	/// Among these verification codes only 0 means success, so one comparison with SB_VR_SUCCESS
	/// covers bad signature, missing key and general failure together.
	/// </summary>
	public const int SB_VR_SUCCESS = 0;
	public const int SB_VR_INVALID_SIGNATURE = 1;
	public const int SB_VR_KEY_NOT_FOUND = 2;
	public const int SB_VR_FAILURE = 3;
	/// <summary>
	/// Operation codes run without gaps from 0 to 12, with 0 meaning no operation. Signing and
	/// verifying have separate detached codes (4 and 6) next to the plain ones (3 and 5). A new
	/// kind needs 13 or above to stay distinct.
	/// </summary>
	public const int SB_OPTYPE_NONE = 0;
	public const int SB_OPTYPE_ENCRYPT = 1;
	public const int SB_OPTYPE_DECRYPT = 2;
	public const int SB_OPTYPE_SIGN = 3;
	public const int SB_OPTYPE_SIGN_DETACHED = 4;
	public const int SB_OPTYPE_VERIFY = 5;
	public const int SB_OPTYPE_VERIFY_DETACHED = 6;
	public const int SB_OPTYPE_HASH = 7;
	public const int SB_OPTYPE_KEY_GENERATE = 8;
	public const int SB_OPTYPE_KEY_DECRYPT = 9;
	public const int SB_OPTYPE_RANDOM = 10;
	public const int SB_OPTYPE_KEY_CREATE = 11;
	public const int SB_OPTYPE_KEYSTORAGE_CREATE = 12;
	/// <summary>
	/// The facility base is 86016, hex 15000, whose low twelve bits are all zero. That leaves room
	/// for the flag and a per-error number to be ORed in without touching the facility bits.
	/// </summary>
	public const  int ERROR_FACILITY_CRYPTOPROV = 86016;
	/// <summary>
	/// The flag 2048 is bit 11, hex 800. It lies inside the bits the facility leaves clear and
	/// above the small per-error numbers, so ORing it in collides with neither.
	/// </summary>
	public const int ERROR_CRYPTOPROV_ERROR_FLAG = 2048;
	/// <summary>
	/// Each ERROR_CP code ORs the facility, the flag and a small number. No bits overlap, so the
	/// result equals their sum: 86016 | 2048 | 1 = 88065 for this code, 88066 for the next.
	/// </summary>
	public const int ERROR_CP_NOT_INITIALIZED = (ERROR_FACILITY_CRYPTOPROV | ERROR_CRYPTOPROV_ERROR_FLAG | 1);
	public const int ERROR_CP_FEATURE_NOT_SUPPORTED = (ERROR_FACILITY_CRYPTOPROV | ERROR_CRYPTOPROV_ERROR_FLAG | 2);
	public const int ERROR_CP_INVALID_KEY_SIZE = (ERROR_FACILITY_CRYPTOPROV | ERROR_CRYPTOPROV_ERROR_FLAG | 5);
	public const int ERROR_CP_INVALID_IV_SIZE = (ERROR_FACILITY_CRYPTOPROV | ERROR_CRYPTOPROV_ERROR_FLAG | 6);
	/// <summary>
	/// This is the largest code here: 86016 | 2048 | 7 = 88071.
	/// </summary>
	public const int ERROR_CP_BUFFER_TOO_SMALL = (ERROR_FACILITY_CRYPTOPROV | ERROR_CRYPTOPROV_ERROR_FLAG | 7);
	/// <summary>
	/// This value is a plain 1 with neither facility nor flag bits. Masking it with
	/// ERROR_FACILITY_CRYPTOPROV gives 0 rather than 86016, which sets it apart from the ERROR_CP
	/// codes.
	/// </summary>
	public const int SB_CRYPTOPROV_GENERAL_ERROR = 1;
	/// <summary>
	/// C# allows const only for primitives, strings, enums and null references, so these
	/// identifiers are static readonly. Each is built once from its text by the explicit
	/// conversion. Callers read them at run time, so a changed text needs no rebuild of callers,
	/// unlike the numeric consts above. Every text ends in the same @ suffix, so only the part
	/// before it tells one identifier from another.
	/// </summary>
	public static readonly TBufferTypeConst SB_PROVPROP_WINDOW_HANDLE = (TBufferTypeConst)"window-handle@mivazo.com";
	/// <summary>
	/// Names with the SB_KEYPROP_ prefix first cover format and scheme settings, then per-algorithm
	/// components for RSA, DSA, ElGamal, DH, EC and GOST.
	/// </summary>
	public static readonly TBufferTypeConst SB_KEYPROP_KEYFORMAT = (TBufferTypeConst)"key-format@mivazo.com";
	/// <summary>
	/// This text and the next three (hash-algorithm, mgf-algorithm, trailer-field, salt-size) are
	/// repeated word for word by SB_CTXPROP_HASH_ALGORITHM, SB_CTXPROP_MGF_ALGORITHM,
	/// SB_CTXPROP_TRAILER_FIELD and SB_CTXPROP_SALT_SIZE. A comparison by text therefore cannot
	/// tell the key and context forms of these four apart.
	/// </summary>
	public static readonly TBufferTypeConst SB_KEYPROP_HASH_ALGORITHM = (TBufferTypeConst)"hash-algorithm@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_MGF_ALGORITHM = (TBufferTypeConst)"mgf-algorithm@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_TRAILER_FIELD = (TBufferTypeConst)"trailer-field@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_SALT_SIZE = (TBufferTypeConst)"salt-size@mivazo.com";
	/// <summary>
	/// Unlike the four above, the label texts differ: strlabel here against str-label for
	/// SB_CTXPROP_STR_LABEL, so these two do not match by text.
	/// </summary>
	public static readonly TBufferTypeConst SB_KEYPROP_STRLABEL = (TBufferTypeConst)"strlabel@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_RSA_M = (TBufferTypeConst)"rsa-m@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_RSA_E = (TBufferTypeConst)"rsa-e@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_RSA_D = (TBufferTypeConst)"rsa-d@mivazo.com";
	/// <summary>
	/// The text is dsa-strict, shorter than the field name, so searching for it needs the text
	/// form.
	/// </summary>
	public static readonly TBufferTypeConst SB_KEYPROP_DSA_STRICT_VALIDATION = (TBufferTypeConst)"dsa-strict@mivazo.com";
	/// <summary>
	/// This RSA identifier sits among the DSA ones in declaration order, but its text begins with
	/// rsa-.
	/// </summary>
	public static readonly TBufferTypeConst SB_KEYPROP_RSA_RAWKEY = (TBufferTypeConst)"rsa-raw-key@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_DSA_P = (TBufferTypeConst)"dsa-p@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_DSA_Q = (TBufferTypeConst)"dsa-q@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_DSA_G = (TBufferTypeConst)"dsa-g@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_DSA_X = (TBufferTypeConst)"dsa-x@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_DSA_Y = (TBufferTypeConst)"dsa-y@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_DSA_QBITS = (TBufferTypeConst)"dsa-qbits@mivazo.com";
	/// <summary>
	/// The ElGamal texts are shortened to elg-, which matters when searching by text.
	/// </summary>
	public static readonly TBufferTypeConst SB_KEYPROP_ELGAMAL_P = (TBufferTypeConst)"elg-p@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_ELGAMAL_G = (TBufferTypeConst)"elg-g@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_ELGAMAL_X = (TBufferTypeConst)"elg-x@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_ELGAMAL_Y = (TBufferTypeConst)"elg-y@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_DH_P = (TBufferTypeConst)"dh-p@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_DH_G = (TBufferTypeConst)"dh-g@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_DH_X = (TBufferTypeConst)"dh-x@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_DH_Y = (TBufferTypeConst)"dh-y@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_DH_PEER_Y = (TBufferTypeConst)"dh-peer-y@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_WIN32_CERTCONTEXT = (TBufferTypeConst)"win32-certcontext@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_WIN32_CONTAINERNAME = (TBufferTypeConst)"win32-containername@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_WIN32_PROVIDERNAME = (TBufferTypeConst)"win32-provname@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_WIN32_KEYPROVINFO = (TBufferTypeConst)"win32-keyprovinfo@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_WIN32_KEYEXCHANGEPIN = (TBufferTypeConst)"win32-keyexchangepin@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_WIN32_SIGNATUREPIN = (TBufferTypeConst)"win32-signaturepin@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EFFECTIVE_KEY_LENGTH = (TBufferTypeConst)"effective-key-length@mivazo.com";
	/// <summary>
	/// The PKCS#11 texts all use the p11- prefix: first the key, session and public-key handles,
	/// then object settings such as label, subject, id and flags.
	/// </summary>
	public static readonly TBufferTypeConst SB_KEYPROP_PKCS11_KEY_HANDLE = (TBufferTypeConst)"p11-key-handle@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_PKCS11_SESSION_HANDLE = (TBufferTypeConst)"p11-session-handle@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_PKCS11_PUBKEY_HANDLE = (TBufferTypeConst)"p11-pubkey-handle@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_PKCS11_PERSISTENT = (TBufferTypeConst)"p11-persistent@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_PKCS11_LABEL = (TBufferTypeConst)"p11-label@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_PKCS11_SUBJECT = (TBufferTypeConst)"p11-subject@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_PKCS11_ID = (TBufferTypeConst)"p11-id@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_PKCS11_SENSITIVE = (TBufferTypeConst)"p11-sensitive@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_PKCS11_PRIVATE = (TBufferTypeConst)"p11-private@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_PKCS11_CREATE_PUBLIC = (TBufferTypeConst)"p11-create-public@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_PKCS11_ADD_PRIVATE_FLAG = (TBufferTypeConst)"p11-add-private-flag@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_PKCS11_FORCE_OBJECT_CREATION = (TBufferTypeConst)"p11-force-object-creation@mivazo.com";
	/// <summary>
	/// Curve, field type and field each come as a pair whose texts differ only by an -int suffix,
	/// ec-curve and ec-curve-int here. Each form has its own identifier, so the pair members are
	/// distinct values.
	/// </summary>
	public static readonly TBufferTypeConst SB_KEYPROP_EC_CURVE = (TBufferTypeConst)"ec-curve@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_CURVE_INT = (TBufferTypeConst)"ec-curve-int@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_FIELD_TYPE = (TBufferTypeConst)"ec-field-type@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_FIELD_TYPE_INT = (TBufferTypeConst)"ec-field-type-int@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_FIELD_BITS = (TBufferTypeConst)"ec-field-bits@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_SUBGROUP_BITS = (TBufferTypeConst)"ec-subgroup-bits@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_FIELD = (TBufferTypeConst)"ec-field@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_FIELD_INT = (TBufferTypeConst)"ec-field-int@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_P = (TBufferTypeConst)"ec-p@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_M = (TBufferTypeConst)"ec-m@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_K1 = (TBufferTypeConst)"ec-k1@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_K2 = (TBufferTypeConst)"ec-k2@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_K3 = (TBufferTypeConst)"ec-k3@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_A = (TBufferTypeConst)"ec-a@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_B = (TBufferTypeConst)"ec-b@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_N = (TBufferTypeConst)"ec-n@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_H = (TBufferTypeConst)"ec-h@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_SEED = (TBufferTypeConst)"ec-seed@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_X = (TBufferTypeConst)"ec-x@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_Y = (TBufferTypeConst)"ec-y@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_BP = (TBufferTypeConst)"ec-bp@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_D = (TBufferTypeConst)"ec-d@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_QX = (TBufferTypeConst)"ec-qx@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_QY = (TBufferTypeConst)"ec-qy@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_Q = (TBufferTypeConst)"ec-q@mivazo.com";
	/// <summary>
	/// The texts ec-compress and ec-hybrid are shorter than their field names, so a text search
	/// needs these forms.
	/// </summary>
	public static readonly TBufferTypeConst SB_KEYPROP_EC_COMPRESS_POINTS = (TBufferTypeConst)"ec-compress@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_EC_HYBRID_POINTS = (TBufferTypeConst)"ec-hybrid@mivazo.com";
	/// <summary>
	/// The GOST R 34.10-1994 texts put an underscore before the component letter, as in
	/// gost-R3410-1994_t, while the rest of the text uses hyphens. A text typed by hand has to
	/// follow that mix.
	/// </summary>
	public static readonly TBufferTypeConst SB_KEYPROP_GOST_R3410_1994_T = (TBufferTypeConst)"gost-R3410-1994_t@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_GOST_R3410_1994_P = (TBufferTypeConst)"gost-R3410-1994_p@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_GOST_R3410_1994_Q = (TBufferTypeConst)"gost-R3410-1994_q@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_GOST_R3410_1994_A = (TBufferTypeConst)"gost-R3410-1994_a@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_GOST_R3410_1994_X0 = (TBufferTypeConst)"gost-R3410-1994_x0@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_GOST_R3410_1994_C = (TBufferTypeConst)"gost-R3410-1994_c@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_GOST_R3410_1994_D = (TBufferTypeConst)"gost-R3410-1994_d@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_GOST_R3410_1994_X = (TBufferTypeConst)"gost-R3410-1994_x@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_GOST_R3410_1994_Y = (TBufferTypeConst)"gost-R3410-1994_y@mivazo.com";
	/// <summary>
	/// The three parameter-set texts drop the -1994 part and also put an underscore before paramset
	/// or its qualified forms.
	/// </summary>
	public static readonly TBufferTypeConst SB_KEYPROP_GOST_R3410_PARAMSET = (TBufferTypeConst)"gost-R3410_paramset@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_GOST_R3410_DIGEST_PARAMSET = (TBufferTypeConst)"gost-R3410_digest_paramset@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_GOST_R3410_ENCRYPTION_PARAMSET = (TBufferTypeConst)"gost-R3410_encryption_paramset@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_ENVELOPE_VALUE = (TBufferTypeConst)"envelope-value@mivazo.com";
	public static readonly TBufferTypeConst SB_KEYPROP_SBB_KEYID_BLOB = (TBufferTypeConst)"sbb-keyid@mivazo.com";
	/// <summary>
	/// The algorithm-property texts (digest-size, block-size, default-key-size) are not shared with
	/// any key or context identifier.
	/// </summary>
	public static readonly TBufferTypeConst SB_ALGPROP_DIGEST_SIZE = (TBufferTypeConst)"digest-size@mivazo.com";
	public static readonly TBufferTypeConst SB_ALGPROP_BLOCK_SIZE = (TBufferTypeConst)"block-size@mivazo.com";
	public static readonly TBufferTypeConst SB_ALGPROP_DEFAULT_KEY_SIZE = (TBufferTypeConst)"default-key-size@mivazo.com";
	/// <summary>
	/// Context properties start here. Apart from the four that repeat key-property texts, every
	/// context text is unique within this class.
	/// </summary>
	public static readonly TBufferTypeConst SB_CTXPROP_SKIP_KEYSTREAM_BYTES = (TBufferTypeConst)"skip-keystream-bytes@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_USE_ALGORITHM_PREFIX = (TBufferTypeConst)"use-algorithm-prefix@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_HASH_ALGORITHM = (TBufferTypeConst)"hash-algorithm@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_INPUT_IS_HASH = (TBufferTypeConst)"input-is-hash@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_HASH_FUNC_OID = (TBufferTypeConst)"hash-func-oid@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_ALGORITHM_SCHEME = (TBufferTypeConst)"alg-scheme@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_SALT_SIZE = (TBufferTypeConst)"salt-size@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_STR_LABEL = (TBufferTypeConst)"str-label@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_TRAILER_FIELD = (TBufferTypeConst)"trailer-field@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_MGF_ALGORITHM = (TBufferTypeConst)"mgf-algorithm@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_PADDING_TYPE = (TBufferTypeConst)"padding-type@mivazo.com";
	/// <summary>
	/// The GOST hash and cipher each have a paramset and a parameters identifier whose texts differ
	/// only in the last word. The cipher's key-meshing text leaves out the 1989 that its two
	/// siblings carry.
	/// </summary>
	public static readonly TBufferTypeConst SB_CTXPROP_GOSTR3411_1994_PARAMSET = (TBufferTypeConst)"gost-R3411-1994-paramset@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_GOSTR3411_1994_PARAMETERS = (TBufferTypeConst)"gost-R3411-1994-parameters@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_GOST28147_1989_PARAMSET = (TBufferTypeConst)"gost-28147-1989-paramset@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_GOST28147_1989_PARAMETERS = (TBufferTypeConst)"gost-28147-1989-parameters@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_GOST28147_1989_USE_KEY_MESHING = (TBufferTypeConst)"gost-28147-use-key-meshing@mivazo.com";
	/// <summary>
	/// These three texts share the gost-3410- prefix, without the R and the year that the
	/// key-property GOST texts include.
	/// </summary>
	public static readonly TBufferTypeConst SB_CTXPROP_GOST3410_UKM = (TBufferTypeConst)"gost-3410-ukm@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_GOST3410_EPHEMERAL_KEY = (TBufferTypeConst)"gost-3410-ephemeral-key@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_GOST3410_CEK_MAC = (TBufferTypeConst)"gost-3410-cek-mac@mivazo.com";
	/// <summary>
	/// The AEAD identifiers use the aead- prefix. The two CCM size identifiers below use ccm-, and
	/// the associated-data size is shortened to ccm-a-size.
	/// </summary>
	public static readonly TBufferTypeConst SB_CTXPROP_AEAD_NONCE = (TBufferTypeConst)"aead-nonce@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_AEAD_TAG_SIZE = (TBufferTypeConst)"aead-tag-size@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_AEAD_ASSOCIATED_DATA = (TBufferTypeConst)"aead-associated-data@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_CCM_ASSOCIATED_DATA_SIZE = (TBufferTypeConst)"ccm-a-size@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_CCM_PAYLOAD_SIZE = (TBufferTypeConst)"ccm-payload-size@mivazo.com";
	public static readonly TBufferTypeConst SB_CTXPROP_CTR_LITTLE_ENDIAN = (TBufferTypeConst)"ctr-little-endian@mivazo.com";
	/// <summary>
	/// The text ecdsa-plain reverses the word order of the field name SB_CTXPROP_EC_PLAIN_ECDSA,
	/// which matters when searching by text.
	/// </summary>
	public static readonly TBufferTypeConst SB_CTXPROP_EC_PLAIN_ECDSA = (TBufferTypeConst)"ecdsa-plain@mivazo.com";

	}
}


namespace SBCryptoProv
{
/// <summary>
/// Unit declares nothing, and static members are not copied into derived classes.
/// Unit.SB_VR_SUCCESS and __Global.SB_VR_SUCCESS are the same constant, and the readonly
/// identifiers reached through Unit are the very same fields.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class Unit : __Global
	{


	}
}


namespace SBCryptoProv
{
/// <summary>
/// TElCPParameters declares no members of its own, so all its state and behaviour come from
/// TElRelativeDistinguishedName in SBRDN. Since it is not sealed, it can be subclassed further.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
public class TElCPParameters : TElRelativeDistinguishedName
	{

	}
}
