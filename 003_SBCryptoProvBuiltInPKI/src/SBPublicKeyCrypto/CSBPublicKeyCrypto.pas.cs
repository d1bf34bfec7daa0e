/*
 * Scheme names, error texts, XML element name tables, Base64 helpers and a small XML reader.
 * ParseXmlString strips comments with mc, reads the outer element with md, then calls md again
 * over the inner text and decodes each known child with ConvertFromBase64String.
 * ConvertToBase64String encodes one value after dropping its leading zero bytes. Errors detected
 * here throw EElPublicKeyCryptoError.
 */
using SBConstants;
using SBStrUtils;
using SBUtils;

using System;

namespace SBPublicKeyCrypto {
public static class __Global {
internal static readonly SBConstants.TBufferTypeConst SB_ALGSCHEME_PKCS1 = (SBConstants.TBufferTypeConst)"pkcs#1";
internal static readonly SBConstants.TBufferTypeConst SB_ALGSCHEME_OAEP = (SBConstants.TBufferTypeConst)"oaep";
internal static readonly SBConstants.TBufferTypeConst SB_ALGSCHEME_PSS = (SBConstants.TBufferTypeConst)"pss";
/// <summary>
/// 0x00040000 is 262144; the field is not readonly, so code can change it at run time.
/// </summary>
internal static int SB_PKC_BUFFER_SIZE = 0x00040000;

internal const string SUnsupportedOperation = "Unsupported operation";

internal const string SBufferTooSmall = "Output buffer is too small";

internal const string SInternalError = "Internal error";

internal const string SUnsupportedAlgorithm = "Unsupported algorithm: {0}";

internal const string SUnsupportedAlgorithmInt = "Unsupported algorithm: {0}";

internal const string SNotASigningAlgorithm = "Algorithm does not support signing";

internal const string SFailedBase64Encode = "Encode to Base64 failed.";

internal const string SFailedBase64Decode = "Decode from Base64 failed.";

internal const string SInvalidPEM = "Invalid PEM data";

internal const string SInvalidXML = "Invalid XML string";

internal const string SPEMWriteError = "PEM write error";

internal const string SInvalidKeyMaterialType = "Invalid key material type";

internal const string SInvalidPublicKey = "Invalid public key";

internal const string SInvalidSecretKey = "Invalid secret key";

internal const string SInvalidPassphrase = "Invalid passphrase";

internal const string SInputTooLong = "Input is too long";

internal const string SPublicKeyNotFound = "Public key not found";

internal const string SSecretKeyNotFound = "Secret key not found";

internal const string SBadKeyMaterial = "Bad key material";

internal const string SOnlyDetachedSigningSupported = "Only detached signatures are supported";

internal const string SInvalidBase64Encoding = "Invalid Base64 encoding";

internal const string SUnsupportedKeyMaterial = "Unsupported key material";

internal const string SAsyncOperationFailed = "Async operation failed";

internal const string SAsyncOperationPending = "Async operation pending";

internal const string SNoAsyncOperationPending = "No async operation pending";

internal const string SIncorrectFunctionCall = "Incorrect function call";

internal const string SInvalidKeyParameters = "Invalid key parameters";

internal const string SInvalidAlgorithmIdentifier = "Invalid algorithm identifier";
/// <summary>
/// ParseXmlString puts each decoded value at its name's index in the table passed in, so with this
/// table Result[0] is Modulus and Result[7] is InverseQ.
/// </summary>
public static readonly string[] xmlRSAParamNames = new string[] {"Modulus", "Exponent", "D", "P", "Q", "DP", "DQ", "InverseQ"};
public static readonly string[] xmlDSAParamNames = new string[] {"P", "Q", "G", "Y", "X"};
public static readonly string[] xmlDHParamNames = new string[] {"P", "G", "Y", "X", "Generator", "Public"};
public static readonly string[] xmlElGamalParamNames = new string[] {"P", "G", "Y", "X", "Generator", "Public"};
/// <summary>
/// Returns an empty string for null, empty or all-zero input. Otherwise it encodes what follows the
/// leading zeros, so {0,0,1} encodes exactly like {1}.
/// </summary>
internal static string ConvertToBase64String(byte[] Buf)
{
  byte[] buffer = null;
  byte[] outBuf = null;
  int cnt = 0;
  int len = 0;
  int skip = 0;
  len = ((Buf != null) ? Buf.Length : 0);
  // skip leading zero bytes
  while (((skip < len) && (Buf[skip] == 0)))
  {
    skip++;
  }
  if (skip > 0)
  {
    len -= skip;
    SBUtils.__Global.SetLength(ref buffer, len);
    if (len > 0)
      SBUtils.__Global.Move(Buf, skip, buffer, 0, len);
  }
  else
  {
    buffer = SBUtils.__Global.CloneArray(Buf);
  }
  if (((buffer != null) ? buffer.Length : 0) == 0)
  {
    return "";
  }
  cnt = 0;
  // The first call's result is unchecked; the cnt it leaves sizes outBuf for the second, checked
  // call.
  SBEncoding.__Global.Base64Encode(buffer, ref outBuf, ref cnt, false);
  SBUtils.__Global.SetLength(ref outBuf, cnt);
  if (!SBEncoding.__Global.Base64Encode(buffer, ref outBuf, ref cnt, false))
  {
    throw new EElPublicKeyCryptoError(SFailedBase64Encode);
  }
  SBUtils.__Global.SetLength(ref outBuf, cnt);
  String Result = SBUtils.__Global.StringOfBytes(outBuf);
  SBUtils.__Global.ReleaseArrays(ref buffer, ref outBuf);
  return Result;
}
/// <summary>
/// Null or empty input gives an empty array. Whitespace and characters whose byte cast is 32 or
/// less are dropped first, so a leading space or trailing newline around "QQ==" does not change the
/// result.
/// </summary>
internal static byte[] ConvertFromBase64String(string S)
{
  byte[] Buf = null;
  byte[] outBuf = null;
  if (((S != null) ? S.Length : 0) == 0)
  {
    SBUtils.__Global.SetLength(ref outBuf, 0);
    return outBuf;
  }
  SBUtils.__Global.SetLength(ref Buf, ((S != null) ? S.Length : 0));
  int cnt = 0;
  int i = 0;
  // chars to bytes
  for (int _to = ((S != null) ? S.Length : 0) - 1, stop_ = _to; i <= stop_; i++)
  {
    if ((((byte)S[i] > 32) && !Char.IsWhiteSpace(S[i])))
    {
      Buf[cnt] = (byte)S[i];
      cnt++;
    }
  }
  SBUtils.__Global.SetLength(ref Buf, cnt);
  int outLen = 0;
  // Sized as in the encoder: the first call sets outLen, and only the second call's result is
  // checked.
  SBEncoding.__Global.Base64Decode(Buf, ref outBuf, ref outLen);
  SBUtils.__Global.SetLength(ref outBuf, outLen);
  if (SBEncoding.__Global.Base64Decode(Buf, ref outBuf, ref outLen) != 0)
  {
    throw new EElPublicKeyCryptoError(SFailedBase64Decode);
  }
  SBUtils.__Global.SetLength(ref outBuf, outLen);
  SBUtils.__Global.ReleaseArray(ref Buf);
  return outBuf;
}
/// <summary>
/// Result gets one slot per entry of ParamNames. A child whose local name equals ParamNames[j] is
/// decoded into Result[j], other children are skipped, and a repeated name overwrites the earlier
/// value. Example:
/// "&lt;RSAKeyValue&gt;&lt;Modulus&gt;AQ==&lt;/Modulus&gt;&lt;Exponent&gt;AQAB&lt;/Exponent&gt;&lt;/RSAKeyValue&gt;"
/// with KeyValueName "RSAKeyValue" and xmlRSAParamNames gives Result[0] = {1} and Result[1] =
/// {1,0,1}.
/// </summary>
internal static byte[][] ParseXmlString(string Str, string KeyValueName, string[] ParamNames)
{
  string ss = mc(Str);
  string EName;
  int i = 0;
  ss = md(ss, out EName, ref i);
  // Compared by local name, so a prefixed outer tag such as ds:RSAKeyValue also matches.
  if (EName != KeyValueName)
  {
    throw new EElPublicKeyCryptoError(SInvalidXML);
  }
  byte[][] Result = null;
  SBUtils.__Global.SetLength(ref Result, ((ParamNames != null) ? ParamNames.Length : 0));
  i = 0;
  // Once no '<' remains, md returns an empty name and moves i to the end, which stops the loop.
  while (i < ((ss != null) ? ss.Length : 0) - 1)
  {
    string w = md(ss, out EName, ref i);
    int j = 0;
    for (int _to = ((ParamNames != null) ? ParamNames.Length : 0) - 1, stop_ = _to; j <= stop_; j++)
    {
      if (EName == ParamNames[j])
      {
        Result[j] = __Global.ConvertFromBase64String(w);
        break;
      }
    }
  }
  return Result;
}

/// <summary>
/// Repeatedly cuts from the first "&lt;!--" through the first "--&gt;", so "a&lt;!--x--&gt;b"
/// becomes "ab". A missing "--&gt;", or one placed before the "&lt;!--", throws.
/// </summary>
private static string mc(string Str)
{
  string Result = Str;
  int startPos = Result.IndexOf("<!--");
  while ((startPos >= 0))
  {
    int endPos = Result.IndexOf("-->");
    if (((endPos < 0) || (endPos < startPos)))
    {
      throw new EElPublicKeyCryptoError(SInvalidXML);
    }
    Result = Result.Substring(0, startPos) + Result.Substring(endPos + 3);
    startPos = Result.IndexOf("<!--");
  }
  return Result;
}

/// <summary>
/// Reads the element that starts at the first '&lt;' from CurPos. It returns the element's text,
/// sets LocalName to the tag name minus a single prefix, and moves CurPos past the closing tag. A
/// self-closing tag that is not at the very end of Str returns empty text. If no '&lt;' occurs
/// before the last character, both the text and the name are empty.
/// </summary>
private static string md(string Str, out string LocalName, ref int CurPos)
{
  int tagPos = CurPos;
  while ((tagPos < ((Str != null) ? Str.Length : 0) - 1) && (Str[tagPos] != '<'))
    tagPos++;
  if (tagPos >= ((Str != null) ? Str.Length : 0) - 1)
  {
    CurPos = tagPos;
    LocalName = "";
    return "";
  }
  tagPos++;
  CurPos = tagPos;
  int colonPos = -1;
  // The name ends at whitespace or a control character, '>' or '/'. A second ':' or an empty name,
  // as in "<>", throws.
  while ((tagPos < ((Str != null) ? Str.Length : 0) - 1) && (Str[tagPos] > 32) && (Str[tagPos] != '>') && (Str[tagPos] != '/'))
  {
    tagPos++;
    if (Str[tagPos] == ':')
    {
      if (colonPos >= 0)
      {
        throw new EElPublicKeyCryptoError(SInvalidXML);
      }
      colonPos = tagPos;
    }
  }
  if (tagPos == CurPos)
  {
    throw new EElPublicKeyCryptoError(SInvalidXML);
  }
  string QName = Str.Substring(CurPos, tagPos - CurPos);
  if (colonPos >= 0)
  {
    LocalName = Str.Substring(colonPos + 1, tagPos - colonPos - 1);
  }
  else
  {
    LocalName = QName;
  }
  while ((tagPos < ((Str != null) ? Str.Length : 0) - 1) && (Str[tagPos] != '>') && (Str[tagPos] != '/'))
  {
    tagPos++;
  }
  if (tagPos >= ((Str != null) ? Str.Length : 0) - 1)
  {
    throw new EElPublicKeyCryptoError(SInvalidXML);
  }
  if (Str[tagPos] == '/')
  {
    tagPos++;
    if ((tagPos >= ((Str != null) ? Str.Length : 0) - 1) || (Str[tagPos] != '>'))
    {
      throw new EElPublicKeyCryptoError(SInvalidXML);
    }
    CurPos = tagPos + 1;
    return "";
  }
  // The closing tag is looked up by the full prefixed name from the start of Str and must lie
  // after the opening tag.
  int strEnd = Str.IndexOf("</" + QName + ">");
  if (strEnd < tagPos)
  {
    throw new EElPublicKeyCryptoError(SInvalidXML);
  }
  String Result = Str.Substring(tagPos + 1, strEnd - tagPos - 1);
  // The 3 covers "</" and ">", so CurPos lands just after the closing tag.
  CurPos = strEnd + ((QName != null) ? QName.Length : 0) + 3;
  return Result;
}
} // __Global
} // SBPublicKeyCrypto
