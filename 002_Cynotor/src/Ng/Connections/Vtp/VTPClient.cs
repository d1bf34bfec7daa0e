/*
 * Declares how a VTP client is started. Start takes an IClient, a client reference, an ISettings
 * and an optional proxy string that defaults to null, and returns a system reference through an
 * out parameter. IClient receives Connected or Failed with both references, and IsConnected
 * reports the current state for a system reference.
 */
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.Connections.Vtp.proxy;
using System.Collections.Generic;

namespace Cynotor.Ng.Connections.Vtp
{
    public interface Client
    {
        void Start(IClient interFace, object clientReference, out object systemReference, ISettings settings, string vtpProxy = null);
        void Cancel(ref object systemReference);
        bool IsConnected(object systemReference);
    }

    public interface IClient
    {
        void Connected(object systemReference, object clientReference);
        void Failed(object systemReference, object clientReference, string description);
    }

    /// <summary>
    /// Settings hold separate normal and emergency proxy lists, string options, a position index
    /// with its timed start position and time, a search position time, and a device id.
    /// </summary>
    public interface ISettings
    {
        List<VtpSettings.Proxy> GetEmergencyProxies();
        void SetEmergencyProxies(List<VtpSettings.Proxy> emergencyProxies);
        List<VtpSettings.Proxy> GetProxies();
        void SetProxies(List<VtpSettings.Proxy> proxies);
        Dictionary<string, string> GetOptions();
        void SetOptions(Dictionary<string, string> dtOptions);
        long GetSearchPositionTime();
        void ResetSearchPositionTime(long time);
        int GetTimedStartPosition();
        void SetTimedStartPosition(int position);
        long GetTimedStartTime();
        void SetTimedStartTime(long time);
        int GetPosition();
        void SetPosition(int index);
        long GetTime();
        string GetDeviceId();
    }
}
