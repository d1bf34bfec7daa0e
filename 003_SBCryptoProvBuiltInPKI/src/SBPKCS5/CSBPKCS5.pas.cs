/*
 * Error messages and index-aligned lookup tables for password-based encryption. Each of the five
 * tables holds seven entries, and entry j lines up across all of them; for example, entry 2 pairs
 * code 29221 with SB_OID_PBE_SHA1_DES.
 */
using System.Security;

using SBUtils;
using SBConstants;
using SBTypes;
using SBTypes;

namespace SBPKCS5 {
public static class __Global
{
internal const string SUnsupportedAlgorithm = "Unsupported algorithm: {0}";

internal const string SInvalidParameters = "Invalid parameters";

internal const string SInternalError = "Internal error";

internal const string SDigestTooShort = "Digest too short";

internal const string SInvalidSaltOrIterationCount = "Invalid salt or iteration count";

/// <summary>
/// Equals the length of each of the five tables below.
/// </summary>
internal const int SB_PKCS5_SUPPORTED_COUNT = 7;
public static readonly int[] SB_PKCS5_SUPPORTED_ALGs = new int[] {29217, 29219, 29221, 29218, 29220, 29222, 29250};
public static readonly SBConstants.TBufferTypeConst[] SB_PKCS5_SUPPORTED_OIDs = new SBConstants.TBufferTypeConst[] {new SBConstants.TBufferTypeConst(SBConstants.__Global.SB_OID_PBE_MD2_DES), new SBConstants.TBufferTypeConst(SBConstants.__Global.SB_OID_PBE_MD5_DES), new SBConstants.TBufferTypeConst(SBConstants.__Global.SB_OID_PBE_SHA1_DES), new SBConstants.TBufferTypeConst(SBConstants.__Global.SB_OID_PBE_MD2_RC2), new SBConstants.TBufferTypeConst(SBConstants.__Global.SB_OID_PBE_MD5_RC2), new SBConstants.TBufferTypeConst(SBConstants.__Global.SB_OID_PBE_SHA1_RC2), new SBConstants.TBufferTypeConst(SBConstants.__Global.SB_OID_PBES2)};

/// <summary>
/// The seventh entry, on the PBES2 row, is 32767 here and in the block table. In the PBES table it
/// repeats its own ALG code, 29250, while the other six entries share 29249.
/// </summary>
public static readonly int[] SB_PKCS5_HASH_FUNCTIONS = new int[] {28931, 28930, 28929, 28931, 28930, 28929, 32767};

public static readonly int[] SB_PKCS5_BLOCK_FUNCTIONS = new int[] {28674, 28674, 28674, 28676, 28676, 28676, 32767};

public static readonly int[] SB_PKCS5_PBES_FUNCTIONS = new int[] {29249, 29249, 29249, 29249, 29249, 29249, 29250};

} // __Global

} // namespace
