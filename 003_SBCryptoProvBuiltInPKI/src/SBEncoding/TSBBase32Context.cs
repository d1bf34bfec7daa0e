using System.Security.Cryptography;
using System.Runtime.CompilerServices;

using SBUtils;
using SBStrUtils;
using SBStrUtils_E;
using SBConstants;
using SBTypes;
using SBX509;
using SBLDAP;
using SBRDN;
using SBSigCommon;
using SBPEFormat;
using SBHashFunction;
using SBCustomCertStorage;
using SBCRLCommon;
using SBVCLUtils;
using SBPDFCore;
using SBCertInt;
using SBJSON;
using SBEncoding;
using SBRMASN1;
using SBRTTI;
using SBASN1Tree;
using SBASN1;
using SBPublicKeyCrypto;
using SBPDFSignature;
using SBJWT;
using SBStreams;

namespace SBEncoding {
/// <summary>
/// State carried between calls of an incremental Base32 coder; Tail and TailSize hold input left
/// over from the previous call.
/// </summary>
public struct TSBBase32Context {
  public byte[] Tail;
  public int TailSize;
  public bool UseExtAlphabet;
};
}
