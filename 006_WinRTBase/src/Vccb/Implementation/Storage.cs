/*
 * Writes finished VoIP and callback calls into the call history database through
 * Dbs.History.Call.Insert.Start. When an attached Contact is present, its name and contact type
 * are used for the record. The geo call and SMS overloads only write a trace line. Callers use the
 * single Instance. The public static fields hold process-wide values that start at the defaults
 * given here.
 */
using System;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;
using Windows.Storage;
using Windows.Storage.Streams;
using VoipCommonCodeBase.Extendable;

using WinRTBase.Code;
using Dbs.History.Call;
using Cynotor.Ng.LogTrace;

namespace WinRTBase.Vccb.Implementation
{
	class Storage : Cynotor.Vccb.IStorage
    {
        internal static readonly Storage Instance = new Storage();

        /// <summary>
        /// Public static mutable fields with these starting values: tracing, network tracing and
        /// the playout scheduler on; scheduling and the echo canceller off; strings empty and the
        /// port zero.
        /// </summary>
        public static string _lastStartedVersion = "";
        public static bool _traceEnabled = true;
        public static bool _networkTrace = true;
        public static string _networkTraceAddress = "";
        public static int _networkTracePort = 0;
        public static string _username = "";
        public static string _passwordHash = "";
        public static bool _PlayoutSchedulerEnabled = true;
        public static bool _scheduling = false;
        public static bool _echoCancellerEnabled = false;

        private Storage() { }

        void Cynotor.Vccb.IStorage.Store(Cynotor.Vccb.Session.Call.Voip call)
		{
            using (cynotor.ng.logtrace.FunctionEntry())
			{
                string number = call.Number;
                Contact contact = null;
                object callId;

				if (call.ClientReference != null)
				{
					var type = call.ClientReference.GetType();
					// This is an exact type comparison, so a ClientReference whose type derives
					// from Contact is not treated as a contact, and the call is stored as unknown.
					if (type == typeof(Contact))
					{
						contact = call.ClientReference as Contact;

                        string name = contact.Name;
					}
				}

				if (contact == null)
				{
                    // Without a contact, the dialed number is passed twice, once in place of the
                    // name, and the contact type is Unknown. The final argument is the literal
                    // "0", in the position where callback calls pass the A number.
                    Dbs.History.Call.Insert.Start(null, out callId, call.CallStart, call.Number, call.Number, Convert.ToInt16(EContactType.Unknown), Convert.ToInt32(ECallType.VoipCall), Convert.ToInt32(call.EndCause), call.TotalDuration, call.TotalCharge, "0");
				}
				else
				{
                    // With a contact, its Name and eContactType replace the repeated number and
                    // the Unknown type.
                    Dbs.History.Call.Insert.Start(null, out callId, call.CallStart, call.Number, contact.Name, Convert.ToInt16(contact.eContactType), Convert.ToInt32(ECallType.VoipCall), Convert.ToInt32(call.EndCause), call.TotalDuration, call.TotalCharge, "0");
				}
			}
		}

        void Cynotor.Vccb.IStorage.Store(Cynotor.Vccb.Session.Call.Callback call)
		{
			using (cynotor.ng.logtrace.FunctionEntry())
			{
				string number = call.BNr;
				Contact contact = null;
				object callId;

				if (call.ClientReference != null)
				{
					var type = call.ClientReference.GetType();
					if (type == typeof(Contact))
					{
						contact = call.ClientReference as Contact;

						string name = contact.Name;
					}
				}

				if (contact == null)
				{
					// Callback calls store BNr as the number, tag the record as CallbackCall and
					// pass ANr as the final argument.
					Dbs.History.Call.Insert.Start(null, out callId, call.CallStart, call.BNr, call.BNr, Convert.ToInt16(EContactType.Unknown), Convert.ToInt32(ECallType.CallbackCall), Convert.ToInt32(call.EndCause), call.TotalDuration, call.TotalCharge, call.ANr);
				}
				else
				{
					Dbs.History.Call.Insert.Start(null, out callId, call.CallStart, call.BNr, contact.Name, Convert.ToInt16(contact.eContactType), Convert.ToInt32(ECallType.CallbackCall), Convert.ToInt32(call.EndCause), call.TotalDuration, call.TotalCharge, call.ANr);
				}
			}
		}

        void Cynotor.Vccb.IStorage.Store(Cynotor.Vccb.Session.Call.GeoCall call)
		{
			using (cynotor.ng.logtrace.FunctionEntry())
			{
				cynotor.ng.logtrace.Trace("Call history storage not yet implemented");
			}
		}

        void Cynotor.Vccb.IStorage.Store(Cynotor.Vccb.Session.Messaging.Sms sms)
        {
            using (cynotor.ng.logtrace.FunctionEntry())
            {
                cynotor.ng.logtrace.Trace("Nothing will be done here. Sms store into database will be handled in Compose SMS Control");
            }
        }

		void Cynotor.Vccb.IStorage.Update(uint smsid, int status)
		{
			using (cynotor.ng.logtrace.FunctionEntry())
			{
			}
		}
	}
}
