/*
 * Defines the pkcs#1, oaep and pss key-format names as buffer constants, plus helpers that strip
 * leading zero bytes from a parameter and pass a TLInt and a byte array on to LIntToPointer.
 */
using SBConstants;
using SBStrUtils;
using SBUtils;
using SBMath;


namespace SBCryptoProvBuiltInPKI {
public static class __Global {
internal static readonly SBConstants.TBufferTypeConst SB_KEYPROP_RSA_KEYFORMAT_PKCS1 = (SBConstants.TBufferTypeConst)"pkcs#1";
internal static readonly SBConstants.TBufferTypeConst SB_KEYPROP_RSA_KEYFORMAT_OAEP = (SBConstants.TBufferTypeConst)"oaep";
internal static readonly SBConstants.TBufferTypeConst SB_KEYPROP_RSA_KEYFORMAT_PSS = (SBConstants.TBufferTypeConst)"pss";
/// <summary>
/// Keeps the bytes from the first nonzero one onward; if none remain, the result becomes the single
/// byte 0, so {0,0,5,7} gives {5,7} and {0,0} gives {0}.
/// </summary>
internal static byte[] TrimParam(byte[] Par)
{
  int i = 0;
  while (((i < ((Par != null) ? Par.Length : 0)) && (Par[i] == 0)))
  {
    i += 1;
  }
  byte[] Result = SBStrUtils.__Global.Copy(Par, i, ((Par != null) ? Par.Length : 0) - i);
  if (((Result != null) ? Result.Length : 0) == 0)
  {
    SBUtils.__Global.SetLength(ref Result, 1);
    Result[0] = (byte)0;
  }
  return Result;
}
internal static void LIntToByteArray(SBMath.TLInt V, ref byte[] Arr)
{
  SBUtils.__Global.LIntToPointer(V, ref Arr);
}

} // __Global
} // SBCryptoProvBuiltInPKI
