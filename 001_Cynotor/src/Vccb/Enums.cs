
/*
 * Stop reasons that capture callbacks receive, and an internal message-event delegate.
 */
namespace Cynotor.Vccb
{
    public enum EStopReason
    {
        Unknown,
        NoAccess,
        UnAvailable
    }

    internal delegate void MessageEventHandler(object sender, MessageEventArgs e);
}
