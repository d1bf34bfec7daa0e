/*
 * Declares a data struct for Base64 state. It holds a tail buffer with its byte count, line-length
 * and end-of-line settings, an output buffer and a count of '=' characters. Its only behaviour is
 * allocating its arrays.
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
public struct TSBBase64Context {    
  public byte[] Tail;
  public int    TailBytes;
  public int    LineWritten;
  public int    LineSize;
  public bool   TrailingEol;
  public bool   PutFirstEol;
  public bool   LiberalMode;
  public byte[] EOL;
  public int    EOLSize;
  public byte[] OutBuf;
  public int EQUCount;
  
  /// <summary>
  /// In a default struct the arrays are null. Each one gets a 4-byte array only if it is still
  /// null, so calling this again keeps the existing buffers and their contents.
  /// </summary>
  public void Initialize() {
    if (EOL == null) {
      EOL = new byte[4];
    }
    if (OutBuf == null) {
      OutBuf = new byte[4];
    }
    if (Tail == null) {
      Tail = new byte[4];
    }
  }
}

}

/* namespace SBEncoding */
