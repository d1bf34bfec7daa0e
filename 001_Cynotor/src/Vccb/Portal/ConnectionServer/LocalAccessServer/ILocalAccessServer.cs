/*
 * Asks the local access service whether a phone number in a given country may get local access,
 * and reports the answer as a single bool to an ICheckAllowed handler. Start fills the shared
 * LocalAccessMessage.Instance with an AllowAccess request and passes it to
 * CLocalAccessServer.Start, with a new CCheckAllowed as the callback object. The answer arrives
 * through IStopped. IFailed, and every reply that lacks an explicit refusal, report true.
 */
using Messages;

namespace Cynotor.Vccb.Portal.ConnectionServer.LocalAccessServer
{
  #region Interface ICheckAllowed

  public interface ICheckAllowed
  {
    /// <summary>
    /// allowed is false only when the service explicitly denies access.
    /// </summary>
    void IResult(bool allowed);
  }
  #endregion

  public class CCheckAllowed : ILocalAccessServer
  {
    #region Instantiation

    /// <summary>
    /// Handler for this check. It is assigned once CLocalAccessServer.Start accepts the request and
    /// cleared after IResult.
    /// </summary>
    private ICheckAllowed _Interface = null;

    public static bool Start(ICheckAllowed interFace, object clientReference, out object systemReference, string phonenumber, Cynotor.Ng.Misc.NumberPlan.ECountry isocountry)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        systemReference = null;

        CCheckAllowed checkAllowed = new CCheckAllowed();

        // The request is built in the shared instance, which CLocalAccessServer.Start then embeds
        // as the payload.
        LocalAccessMessage.Instance.Clear();

        LocalAccessMessage.Instance.ieMessageType.Present = true;
        LocalAccessMessage.Instance.ieMessageType.m_eMessageType = LocalAccessMessage.MessageType.EMessageType.CcLocalAccess_AllowAccess;

        LocalAccessMessage.Instance.iePhoneNumber.Present = true;
        LocalAccessMessage.Instance.iePhoneNumber.Value = phonenumber;

        LocalAccessMessage.Instance.ieIsoCountryCode.Present = true;
        LocalAccessMessage.Instance.ieIsoCountryCode.Value = isocountry;        

        if (CLocalAccessServer.Start(checkAllowed, clientReference, out systemReference, LocalAccessMessage.Instance))
        {
          checkAllowed._Interface = interFace;

          return true;
        }
      }

      return false;
    }

    public static void Cancel(object systemReference)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        CLocalAccessServer.Cancel(systemReference);
      }
    }
    #endregion
    #region ILocalAccessServer interface

    void ILocalAccessServer.IFailed(object systemReference, object clientReference, string description)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        _Interface.IResult(true);
        _Interface = null;
      }
    }

    /// <summary>
    /// Intermediate messages are accepted and ignored; only the final reply decides the result.
    /// </summary>
    void ILocalAccessServer.IMessage(object systemReference, object clientReference, LocalAccessMessage message)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        
      }
    }

    void ILocalAccessServer.IStopped(object systemReference, object clientReference, LocalAccessMessage message)
    {
      using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0))
      {
        // Worked through: a Result that is present and successful, with LocalAccessAllowed present
        // and false, gives false. A missing Result, a failed Result or a missing
        // LocalAccessAllowed all give true.
        if (message.ieResult.Present)
        {
          if (message.ieResult.Success)
          {
            if (message.ieLocalAccessAllowed.Present)
            {
              if (message.ieLocalAccessAllowed.Allowed)
              {
                _Interface.IResult(true);
              }
              else
              {
                _Interface.IResult(false);
              }
            }
            else
            {
              _Interface.IResult(true);
            }
          }
          else
          {
            _Interface.IResult(true);
          }
        }
        else
        {
          _Interface.IResult(true);
        }

        _Interface = null;
      }
    }
    #endregion
  }
}
