/*
 * Callback that receives a single allowed or not allowed answer.
 */
using Messages = cynotor.messages.WinRT;

namespace Cynotor.Vccb.Portal.ConnectionServer.LocalAccessServer
{
    public interface ICheckAllowed
    {
        void IResult(bool Allowed);
    }
}
