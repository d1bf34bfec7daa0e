/*
 * Declares a plain data struct for Base32 state: a Tail byte array, TailSize counting the bytes of
 * it in use, and a UseExtAlphabet flag.
 */
using System.Security.Cryptography;
using System.Runtime.CompilerServices;

using SBUtils;
using SBStrUtils;
using SBConstants;
using SBTypes;
using SBX509;
using SBRDN;
using SBHashFunction;
using SBCustomCertStorage;
using SBJSON;
using SBEncoding;
using SBASN1Tree;
using SBASN1;
using SBPublicKeyCrypto;
using SBStreams;

namespace SBEncoding {
public struct TSBBase32Context {
  public byte[] Tail;
  public int TailSize;
  public bool UseExtAlphabet;
};
}
