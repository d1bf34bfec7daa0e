/*
 * Persists three call kinds and SMS messages through overloads chosen by argument type, and
 * updates a stored SMS status by its numeric id.
 */
using System;

using CallVoip   = Cynotor.Vccb.Session.Call.Voip;
using CallCallback   = Cynotor.Vccb.Session.Call.Callback;
using CallGeoCall   = Cynotor.Vccb.Session.Call.GeoCall;
using Sms   = Cynotor.Vccb.Session.Messaging.Sms;

namespace Cynotor.Vccb
{
    public interface IStorage
    {
        void Store(CallVoip call);
        void Store(CallCallback call);
        void Store(CallGeoCall call);
        void Store(Sms sms);

        void Update(UInt32 smsid, int status);
    }
}
