/*
 * Exception type for socket failures that derives from ESecureBlackboxError; each constructor
 * passes its message, code and flags unchanged to the matching base constructor.
 */
using SBUtils;

namespace SBSocket
{
/// <exclude />
public class SocketException : ESecureBlackboxError
{
  public SocketException(string Message)
  : base(Message)
  {
  }

  public SocketException(string Message, int Code, int Fake = 0)
  : base(Message, Code, Fake)
  {
  }

  public SocketException(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0)
  : base(Message, Code, InsertCodeToErrorMessage, Fake)
  {
  }
}/* class SocketException */
}
