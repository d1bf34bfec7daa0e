/*
 * Declares platform VoIP entry points for setup, UI connect and disconnect, and outgoing calls,
 * plus the call type and other-party type enums.
 */
namespace VoipCommonCodeBase.Extendable
{
    public interface Voip
    {
        void Init();
        void ConnectUi();
        void DisconnectUi();
        void StartOutgoingCall(string name, string number);
        void EndOutgoingCall();
    }

    /// <summary>
    /// Values are explicit and not contiguous; Unknown is 10.
    /// </summary>
    public enum EOtherPartyType
    {
        VoipContact = 1,
        Unknown = 10
    }

    public enum ECallType
    {
        VoipCall = 1,
        CallbackCall = 2,
        LocalAccess = 3,
        Sms = 4
    }
}
