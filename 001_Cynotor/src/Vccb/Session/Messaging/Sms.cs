/*
 * Sends one SMS over a Connection on behalf of a CAccount and reports the result. Start runs only
 * while the account is signed in and supports SMS; it then fills the shared SmsMessage instance
 * with a send request tagged with this object's hash code and sends it. A matching
 * MESSAGE_SEND_SMS_RESPONSE, a disconnect or the account falling back to Null moves the object
 * from StateSendingSmsRequest to StateEnded, sets SmsResult and informs the ISms callback if one
 * is set. Each state change is mirrored into CurrentState and raises StateChanged. New messages
 * are stored through vccb._iStorage, and stored records are later updated with the result code.
 */
using System;

using logtrace = Cynotor.Ng.LogTrace;

namespace Cynotor.Vccb.Session.Messaging
{
	public class Sms
	{
		public enum StateEnum
		{
			Null,
			SendingSmsRequest,
			Ended
		}

		public Sms(Connection connection, CAccount account)
		{
			using (logtrace.CLogTrace.FunctionEntry(0))
			{
				_Connection = connection;
				_Account = account;
			}
		}

		public string Number { get; private set; }
		public StateEnum CurrentState { get; private set; }
		public event EventHandler StateChanged;

		public enum SmsResultEnum
		{
			NoError,
			Unknown,
			SystemError,
			ConnectionFail,
			OperatorFail,
			UnsupportedOperator,
			ExtractResultError,
			DatabaseError,
			NoRoute,
			MissingMandatoryParameter,
			SystemInMaintenance,
			InvalidTimezone,
			MaxScheduleTimeExceeded,
			CarrierNotSupported,
			OperatorDeliveryReportFail,
			ServerError,
			BalanceTooLow,
			ServiceNotAllowdForThisLabel
		}

		public SmsResultEnum SmsResult { get; private set; }

		public object ClientReference { get { return _ClientReference; } }
		/// <summary>
		/// Reads the nullable _Sent with .Value, so it throws InvalidOperationException until a
		/// successful Start has stamped the send time.
		/// </summary>
		public DateTime Sent { get { return _Sent.Value; } }

		public string Text { get { return _Text; } }
		public bool Resend { get; set; }
		public UInt32 SmsId { get; set; }


		/// <summary>
		/// Neither this nor the two overloads taking isResend report a refused start; only the ISms
		/// overload turns a false return into a Failed callback.
		/// </summary>
		public void Start(string BNr, string Text)
		{
			using (logtrace.CLogTrace.FunctionEntry(0))
			{
				Resend = false;
				_State.Start(this, BNr, Text);
			}
		}
		public void Start(object clientReference, string BNr, string Text, ISms itf)
		{
			using (logtrace.CLogTrace.FunctionEntry(0))
			{
				Resend = false;
				_Interface = itf;
				// A false return means not signed in or SMS unsupported; only the latter is passed
				// through as ServiceNotAllowdForThisLabel, anything else is reported as
				// SystemError.
				if (!_State.Start(this, BNr, Text, clientReference) && _Interface != null)
				{
					_Interface.Failed(clientReference, "SMS could not be started", SmsResult == SmsResultEnum.ServiceNotAllowdForThisLabel ? SmsResult : SmsResultEnum.SystemError);
				}
			}
		}

		public void Start(string BNr, string Text, bool isResend, UInt32 uiSmsId)
		{
			using (logtrace.CLogTrace.FunctionEntry(0))
			{
				if (true == isResend)
				{
					SmsId = uiSmsId;
				}

				// With Resend true, StateNull.Start skips storing a new record and a later success
				// updates record SmsId instead.
				Resend = isResend;
				_State.Start(this, BNr, Text);
			}
		}

		public void Start(string BNr, string Text, bool isResend, UInt32 uiSmsId, object ClientReference)
		{
			using (logtrace.CLogTrace.FunctionEntry(0))
			{
				if (true == isResend)
				{
					SmsId = uiSmsId;
				}

				Resend = isResend;
				_State.Start(this, BNr, Text, ClientReference);
			}
		}

		/// <summary>
		/// Only the callback is cleared; event handlers and state stay, so the SMS still runs to
		/// StateEnded and storage is still updated, just without Success or Failed calls.
		/// </summary>
		public void Cancel()
		{
			using (logtrace.CLogTrace.FunctionEntry(0))
			{
				_Interface = null;
			}
		}

		/// <summary>
		/// Every event defaults to throwing NotImplementedException, so each state overrides only
		/// what it expects to receive.
		/// </summary>
		private abstract class State
		{
			internal virtual bool Start(Sms context, string bnr, string text, object clientreference = null)
			{
				throw new NotImplementedException();
			}
			internal virtual void SmsSent(Sms context)
			{
				throw new NotImplementedException();
			}
			internal virtual void SmsFailed(Sms context, SmsResultEnum result, string additionalinfo)
			{
				throw new NotImplementedException();
			}
			internal virtual void Disconnected(Sms context)
			{
				throw new NotImplementedException();
			}
			internal virtual void SignedOut(Sms context)
			{
				throw new NotImplementedException();
			}
		}

		private class StateNull : State
		{
			internal static StateNull Instance { get { return _instance; } }
			private static StateNull _instance = new StateNull();
			// Nothing is pending before a successful Start; the sign-out reported while the
			// handlers are added to a signed-out account is ignored.
			internal override void SignedOut(Sms context)
			{
			}
			/// <summary>
			/// Returns true only after the request is sent; on false the handlers are detached
			/// again and the state stays StateNull, so Start can be retried.
			/// </summary>
			internal override bool Start(Sms context, string bnr, string text, object clientreference)
			{
				using (logtrace.CLogTrace.FunctionEntry(0))
				{
					context.AddEventHandlers();
					// AccountState is written only by _Account_StateChanged, so this sees SignedIn
					// only if the account raised StateChanged after AddEventHandlers subscribed.
					if (context.AccountState == CAccount.StateChangedEventArgs.StateEnum.SignedIn)
					{
						if (context._Account.SupportedFeatures.SMS)
						{
							context.Number = bnr;
							context._Sent = DateTime.Now;
							context._Text = text;
							// The request goes out before _ClientReference and the state are set.
							context.SendSmsRequestMessage(bnr, text);
							context._ClientReference = clientreference;
							context.state = StateSendingSmsRequest.Instance;
							if (false == context.Resend)
								vccb._iStorage.Store(context);

							return true;
						}
						else
						{
							context.SmsResult = SmsResultEnum.ServiceNotAllowdForThisLabel;
						}
					}
					context.RemoveEventHandlers();
					return false;
				}
			}
		}

		private class StateSendingSmsRequest : State
		{
			internal static StateSendingSmsRequest Instance { get { return _instance; } }
			private static StateSendingSmsRequest _instance = new StateSendingSmsRequest();
			/// <summary>
			/// SmsResult and the move to StateEnded come before the callback, so StateChanged
			/// listeners already see NoError.
			/// </summary>
			internal override void SmsSent(Sms context)
			{
				using (logtrace.CLogTrace.FunctionEntry(0))
				{
					context.SmsResult = SmsResultEnum.NoError;
					context.RemoveEventHandlers();
					context.state = StateEnded.Instance;

					if (true == context.Resend)
						vccb._iStorage.Update(context.SmsId, 0);


					if (context._Interface != null)
					{
						context._Interface.Success(context.ClientReference, SmsResultEnum.NoError);
					}
				}
			}
			internal override void SmsFailed(Sms context, SmsResultEnum result, string additionalinfo)
			{
				using (logtrace.CLogTrace.FunctionEntry(0))
				{
					// Runs for every failure, resend or not, with the result's enum position; for
					// example BalanceTooLow is stored as 16.
					vccb._iStorage.Update(context.SmsId, (int)result);

					context.SmsResult = result;
					context.RemoveEventHandlers();
					context.state = StateEnded.Instance;
					if (context._Interface != null)
					{
						context._Interface.Failed(context.ClientReference, additionalinfo, result);
					}
				}
			}
			internal override void Disconnected(Sms context)
			{
				using (logtrace.CLogTrace.FunctionEntry(0))
				{
					context.SmsResult = SmsResultEnum.ConnectionFail;
					context.RemoveEventHandlers();
					context.state = StateEnded.Instance;
					if (context._Interface != null)
					{
						context._Interface.Failed(context.ClientReference, "Connection was broken", SmsResultEnum.ConnectionFail);
					}
				}
			}
			/// <summary>
			/// SmsResult is left as it was, while the callback reports SystemError.
			/// </summary>
			internal override void SignedOut(Sms context)
			{
				using (logtrace.CLogTrace.FunctionEntry(0))
				{
					context.RemoveEventHandlers();
					context.state = StateEnded.Instance;
					if (context._Interface != null)
					{
						context._Interface.Failed(context.ClientReference, "User signed out", SmsResultEnum.SystemError);
					}
				}
			}
		}
		private class StateEnded : State
		{
			internal static StateEnded Instance { get { return _instance; } }
			private static StateEnded _instance = new StateEnded();
		}

		private State state
		{
			get
			{
				return _State;
			}
			// Assigning the current state again throws; otherwise CurrentState is refreshed before
			// StateChanged is raised.
			set
			{
				using (logtrace.CLogTrace.FunctionEntry(0))
				{
					cynotor.ng.logtrace.TraceFunctionParameter(0, "Old state", _State);
					cynotor.ng.logtrace.TraceFunctionParameter(0, "New state", value);
					if (_State != value)
					{
						_State = value;
						CurrentState = Convert(value);

						if (StateChanged != null)
						{
							StateChanged(this, new EventArgs());
						}
					}
					else
					{
						throw new Exception("Huh, a statechange without a change...");
					}
				}
			}
		}

		void _Account_StateChanged(object sender, CAccount.StateChangedEventArgs e)
		{
			using (logtrace.CLogTrace.FunctionEntry(0))
			{
				AccountState = e.NewState;
				// Only a drop to Null counts as signing out; other account states are just
				// recorded for the check in StateNull.Start.
				if (e.NewState == CAccount.StateChangedEventArgs.StateEnum.Null)
				{
					_State.SignedOut(this);
				}
			}
		}

		private void _Connection_Disconnected(object sender, EventArgs e)
		{
			using (logtrace.CLogTrace.FunctionEntry(0))
			{
				_State.Disconnected(this);
			}
		}

		private void _Connection_Message(object sender, MessageEventArgs e)
		{
			using (logtrace.CLogTrace.FunctionEntry(0))
			{
				if (e.SmsMessage != null && e.SmsMessage.ieMessageType.Present)
				{
					switch (e.SmsMessage.ieMessageType.m_eMessageType.Value)
					{
						case Messages.SmsMessage.MessageType.EMessageType.MESSAGE_SEND_SMS_RESPONSE:
							{
								// A response whose guid is present but not this object's hash-code
								// string belongs to another Sms and is skipped; a response without
								// a guid is accepted.
								if (e.SmsMessage.ieGuid.Present && e.SmsMessage.ieGuid.m_sGuid != GetHashCode().ToString()) break;
								// A response with no result element changes nothing and the SMS
								// keeps waiting.
								if (e.SmsMessage.ieResult.Present)
								{
									if (e.SmsMessage.ieResult.m_eResult == Messages.SmsMessage.Result.ESmsResult.RESULT_OK)
									{
										state.SmsSent(this);
									}
									else
									{
										state.SmsFailed(this, Convert(e.SmsMessage.ieResult.m_eResult), e.SmsMessage.ieResult.m_sOptionalError);
									}
								}
							}
							break;
					}
				}
			}
		}

		/// <summary>
		/// The five system, extract, database, missing-parameter and server codes all collapse to
		/// SystemError; any code without a case, including RESULT_OK, becomes Unknown.
		/// </summary>
		private static SmsResultEnum Convert(Messages.SmsMessage.Result.ESmsResult result)
		{
			switch (result)
			{
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_SYSTEM:
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_EXTRACT_RESULT:
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_DATABASE:
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_MISSING_MANDATORY_PARAMETER:
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_SERVER_ERROR:
					return SmsResultEnum.SystemError;
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_BALANCE_TOO_LOW:
					return SmsResultEnum.BalanceTooLow;
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_CONNECTION_FAIL:
					return SmsResultEnum.ConnectionFail;
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_OPERATOR_FAIL:
					return SmsResultEnum.OperatorFail;
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_UNSUPPORTED_OPERATOR:
					return SmsResultEnum.UnsupportedOperator;
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_NO_ROUTE:
					return SmsResultEnum.NoRoute;
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_OPERATOR_DELIVERY_REPORT_FAIL:
					return SmsResultEnum.OperatorDeliveryReportFail;
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_SYSTEM_IN_MAINTENANCE:
					return SmsResultEnum.SystemInMaintenance;
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_INVALID_TIMEZONE:
					return SmsResultEnum.InvalidTimezone;
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_MAX_SCHEDULE_TIME_EXCEEDED:
					return SmsResultEnum.MaxScheduleTimeExceeded;
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_CARRIER_NOT_SUPPORTED:
					return SmsResultEnum.CarrierNotSupported;
				case Messages.SmsMessage.Result.ESmsResult.RESULT_ERROR_SERVICE_NOT_ALLOWD_FOR_THIS_LABEL:
					return SmsResultEnum.ServiceNotAllowdForThisLabel;
				default:
					return SmsResultEnum.Unknown;
			}
		}

		private void AddEventHandlers()
		{
			using (logtrace.CLogTrace.FunctionEntry(0))
			{
				_Account.StateChanged += new CAccount.StateChangedEventHandler(_Account_StateChanged);
				_Connection.MessageEvent += new MessageEventHandler(_Connection_Message);
				_Connection.DisconnectedEvent += new EventHandler(_Connection_Disconnected);
			}
		}

		private void RemoveEventHandlers()
		{
			using (logtrace.CLogTrace.FunctionEntry(0))
			{
				_Account.StateChanged -= new CAccount.StateChangedEventHandler(_Account_StateChanged);
				_Connection.MessageEvent -= new MessageEventHandler(_Connection_Message);
				_Connection.DisconnectedEvent -= new EventHandler(_Connection_Disconnected);
			}
		}

		/// <summary>
		/// Called from the state setter, so only the three singleton states may ever be assigned;
		/// any other object throws there.
		/// </summary>
		private static StateEnum Convert(State state)
		{
			if (state == StateNull.Instance)
			{
				return StateEnum.Null;
			}
			else if (state == StateSendingSmsRequest.Instance)
			{
				return StateEnum.SendingSmsRequest;
			}
			else if (state == StateEnded.Instance)
			{
				return StateEnum.Ended;
			}
			else
			{
				throw new Exception(String.Format("No conversion from state {0} to StateEnum", state));
			}
		}

		private void SendSmsRequestMessage(string bnr, string text)
		{
			using (logtrace.CLogTrace.FunctionEntry(0))
			{
				// SmsMessage.Instance is shared, so it is cleared before the new request's fields
				// are set.
				Messages.SmsMessage.Instance.Clear();
				Messages.SmsMessage.Instance.ieMessageType.Present = true;
				Messages.SmsMessage.Instance.ieMessageType.m_eMessageType.Value = Messages.SmsMessage.MessageType.EMessageType.MESSAGE_SEND_SMS_REQUEST;
				// The caller's A-number goes out only when CallerId is non-empty.
				if (_Account.CallerId.Length > 0)
				{
					Messages.SmsMessage.Instance.ieANr.Present = true;
					Messages.SmsMessage.Instance.ieANr.m_sNumber = _Account.CallerId;
				}
				Messages.SmsMessage.Instance.ieBNr.Present = true;
				Messages.SmsMessage.Instance.ieBNr.m_sNumber = bnr;
				Messages.SmsMessage.Instance.ieText.Present = true;
				Messages.SmsMessage.Instance.ieText.m_sText = text;
				Messages.SmsMessage.Instance.ieCharacterCount.Present = true;
				// Counts UTF-16 code units, so "Hi!" gives 3; text must not be null because its
				// Length is read here.
				Messages.SmsMessage.Instance.ieCharacterCount.m_uiCharacterCount = (UInt32)text.Length;
				Messages.SmsMessage.Instance.ieGuid.Present = true;
				// The same hash-code string is compared in _Connection_Message to pick out this
				// object's response.
				Messages.SmsMessage.Instance.ieGuid.m_sGuid = GetHashCode().ToString();
				_Connection.Send(Messages.SmsMessage.Instance);
			}
		}

		private State _State = StateNull.Instance;
		private DateTime? _Sent = null;
		/// <summary>
		/// Starts at the enum's default value and changes only through _Account_StateChanged.
		/// </summary>
		private CAccount.StateChangedEventArgs.StateEnum AccountState;
		private Connection _Connection;
		private ISms _Interface;
		private CAccount _Account;
		private object _ClientReference;
		private string _Text;
	}
}
