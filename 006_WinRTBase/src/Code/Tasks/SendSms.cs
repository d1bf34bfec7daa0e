/*
 * Sends an SMS while keeping a history record of it. The message is first inserted into the SMS
 * history table, then sent through the messaging session once the insert returns an id, and then
 * the row's status is updated with the send result. One instance is the callback for the insert,
 * the send and the update, and it carries the record and the failure text between these
 * asynchronous steps. The caller hears a single outcome, either from the insert failure or from
 * the final update.
 */
using System;
using Windows.UI.Xaml.Controls;

namespace WinRTBase.Code.Tasks
{
    public class SendSms : Dbs.History.Sms.IInsert, 
                  Dbs.History.Sms.IUpdate, 
                  Cynotor.Vccb.Session.Messaging.ISms
    {
        /// <summary>
        /// Returns the new instance through systemReference so it can later be passed to Cancel;
        /// clientReference is handed along unchanged through each step and back to the caller.
        /// </summary>
        public static void Start(ISendSms interFace,
                                   Object clientReference,
                                   out Object systemReference,
                                   Contact contact,
                                   string  Destination,
                                   string  SmsBody)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Start"))
            {
                SendSms sendSms = new SendSms();
                Object insertReference;

                sendSms._InterFace = interFace;
                // The record is filled before the insert because later steps read OtherParty, Text
                // and SmsId from it rather than from parameters.
                sendSms._smsRecord.Sent = DateTime.Now;
                sendSms._smsRecord.OtherParty = Destination;
                sendSms._smsRecord.OtherPartyId = contact.Name;
                sendSms._smsRecord.OtherPartyType = Convert.ToInt16(contact.eContactType);
                sendSms._smsRecord.CallType = Convert.ToInt32(VoipCommonCodeBase.Extendable.ECallType.Sms);
                // Starts at 0; once the update finishes, a non-zero status is what makes the
                // caller see a failure.
                sendSms._smsRecord.Status = 0;
                sendSms._smsRecord.Text = SmsBody;

                Dbs.History.Sms.Insert.Start(
                    sendSms,
                    clientReference,
                    out insertReference,
                    sendSms._smsRecord.Sent,
                    sendSms._smsRecord.OtherParty,
                    sendSms._smsRecord.OtherPartyId,
                    sendSms._smsRecord.OtherPartyType,
                    sendSms._smsRecord.CallType,
                    sendSms._smsRecord.Status,
                    sendSms._smsRecord.Text);

                systemReference = sendSms;
            }
        }

        /// <summary>
        /// Expects the object Start returned. It only stops results from reaching the caller; a
        /// pending insert, send or update keeps running.
        /// </summary>
        public static void Cancel(Object systemReference)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Cancel"))
            {
                SendSms sendSms = systemReference as SendSms;

                sendSms._InterFace = null;
            }
        }

        /// <summary>
        /// Shared by all callbacks of one send; SmsId is only filled after a successful insert.
        /// </summary>
        Dbs.History.Sms.Record _smsRecord = new Dbs.History.Sms.Record();
        String _FailedDescription;

        ISendSms _InterFace = null;

        private SendSms()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, ".ctor"))
            {
            }
        }

        /// <summary>
        /// An insert failure ends the chain: nothing is sent, and the caller gets the database
        /// error.
        /// </summary>
        void Dbs.History.Sms.IInsert.Failed(Object systemReference, Object clientReference, String error)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Failed"))
            {
                if (this._InterFace != null)
                    this._InterFace.Failed(this, clientReference, error, _smsRecord);
            }
        }

        void Dbs.History.Sms.IInsert.Success(Object systemReference, Object clientReference, int smsId)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Success"))
            {
                // Keeps the id so the status update after sending targets this row.
                _smsRecord.SmsId = smsId;

                Cynotor.Vccb.Session.Messaging.Sms sms = new Cynotor.Vccb.Session.Messaging.Sms(
                    Cynotor.Vccb.vccb.connection,
                    Cynotor.Vccb.vccb.account);

                sms.Start(
                    clientReference,
                    _smsRecord.OtherParty,
                    _smsRecord.Text,
                    this);
            }
        }

        /// <summary>
        /// The result is written to both the record and the row; the caller is told only after the
        /// update completes.
        /// </summary>
        void Cynotor.Vccb.Session.Messaging.ISms.Failed(Object clientReference, string description, Cynotor.Vccb.Session.Messaging.Sms.SmsResultEnum smsResult)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Failed"))
            {
                Object updateReference;

                _smsRecord.Status = Convert.ToInt32(smsResult);
                _FailedDescription = description;

                Dbs.History.Sms.Update.Start(
                            this,
                            clientReference,
                            out updateReference,
                            _smsRecord.SmsId,
                            Convert.ToInt32(smsResult));
            }
        }

        void Cynotor.Vccb.Session.Messaging.ISms.Success(Object clientReference, Cynotor.Vccb.Session.Messaging.Sms.SmsResultEnum smsResult)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Success"))
            {
                Object updateReference;

                _smsRecord.Status = Convert.ToInt32(smsResult);

                Dbs.History.Sms.Update.Start(
                            this,
                            clientReference,
                            out updateReference,
                            _smsRecord.SmsId,
                            Convert.ToInt32(smsResult));
            }
        }

        /// <summary>
        /// The database error is reported even if the message itself was sent.
        /// </summary>
        void Dbs.History.Sms.IUpdate.Failed(Object systemReference, Object clientReference, String error)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Failed"))
            {
                if (this._InterFace != null)
                    this._InterFace.Failed(this, clientReference, error, _smsRecord);
            }
        }

        void Dbs.History.Sms.IUpdate.Success(Object systemReference, Object clientReference)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Success"))
            {
                if (this._InterFace != null)
                {
                    // Example: if the send succeeded with a result that converts to 0, the caller
                    // gets Success. Any other stored result gives Failed with _FailedDescription,
                    // and only ISms.Failed sets that description.
                    if (_smsRecord.Status != 0)
                        this._InterFace.Failed(this, clientReference, _FailedDescription, _smsRecord);
                    else
                        this._InterFace.Success(this, clientReference);
                }
            }
        }
    }
}
