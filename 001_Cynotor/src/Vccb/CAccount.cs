/*
 * Runs an account's sign-in lifecycle as a state machine. Public calls such as Logon,
 * FacebookLogon, CancelLogon and Logoff, plus connection events, incoming account messages and the
 * keep-alive timer, are forwarded to the current singleton state object (StateNull, StateLoggingOn
 * or StateLoggedOn). That object updates the credentials, the shared vccb.state.AccountState and
 * this object's state. A password sign-in sends a logon request, answers the eAccessAllowed nonce
 * with a hashed SendLogon, and on an eOk eUserResponse copies the account data and enters
 * StateLoggedOn with its keep-alive timer. Outgoing messages are built in a shared static message
 * instance that is cleared, filled and sent at once, and the private state setter raises the
 * public state events.
 */
namespace Cynotor.Vccb
{
	using System;
	using System.Collections.Generic;
	using System.Text;
	using Cynotor.Ng.LogTrace;
	using Cynotor.Ng.Misc;
	using Cynotor.Vccb.Account.Profile;
	using Messages;

	/// <summary>
	/// Acts as the context of the state pattern: the nested State subclasses hold no per-account
	/// data and change this object's private fields directly. It also receives keep-alive timer
	/// expiry through ITimers and label query results through ILabelQuery.
	/// </summary>
	public class CAccount : Operation,
						Cynotor.Ng.TimersV2.ITimers,
						Session.Account.LabelQuery.ILabelQuery
	{
		#region Private variables
		/// <summary>
		/// Tracks whether the four connection handlers are attached, so that AddEventHandlers and
		/// RemoveEventHandlers each run their subscriptions at most once per attach cycle.
		/// </summary>
		private bool _EventHandlers;
		/// <summary>
		/// Reference returned by timersv2.Start; StopKeepAliveTimer cancels it and sets it back to
		/// null, so null means no keep-alive timer is running.
		/// </summary>
		private object _SystemReferenceKeepAliveTimer;
		/// <summary>
		/// Raw caller-id selection written by the CallerId setter; the CallerId getter re-checks it
		/// against PhoneNrs before returning it.
		/// </summary>
		private string _CallerId;
		/// <summary>
		/// Filled from ieWxxInfo in a successful user response; the logoff and disconnect paths in
		/// this class do not reset it.
		/// </summary>
		public uint WxxProductNr;
		private string _Username = "";
		private string _DisplayName = "";
		/// <summary>
		/// Combined with the lower-cased username in LogonAllowed to build the nonce response; it
		/// is blanked on cancel, logon failure and logoff.
		/// </summary>
		private string _PasswordHash = "";
		/// <summary>
		/// When both this and _UserId are non-empty, StateLoggingOn.Connected sends the
		/// social-network request instead of the password logon request.
		/// </summary>
		private string _AccessToken = "";
		private string _UserId = "";
		/// <summary>
		/// Starts in StateNull; change it only through the state property so that the events fire
		/// and contacts are cleared.
		/// </summary>
		private State _State = StateNull.Instance;
		/// <summary>
		/// Null until the first balance message arrives and again after logoff or disconnect; while
		/// null, a new BalanceChangedEvt subscriber gets no initial call.
		/// </summary>
		private decimal? Balance;
		/// <summary>
		/// All features are off until a successful response carries ieOptions; Logoff restores this
		/// all-false value.
		/// </summary>
		private CAccount.SupportedFeaturesReadonly _SupportedFeatures = new CAccount.SupportedFeaturesReadonly( false, false, false, false, false );
		#endregion

		/// <summary>
		/// The "€" default matches the value the logoff and disconnect paths restore, so
		/// CurrencySymbol is never null before a balance arrives.
		/// </summary>
		internal CAccount()
		{
			this.CurrencySymbol = "€";
			PhoneNrs = new PhonenumberList();
			VoipInPhoneNr = "";
		}

		#region Internal States

		/// <summary>
		/// Every transition goes through this setter, which logs the old and new state and raises
		/// StateChanged, SignedOut, SignedInEvent and SigningInEvent as needed. Assigning the state
		/// that is already current throws, so callers must only assign real transitions.
		/// </summary>
		private State state
		{
			get { return _State; }
			set
			{
				using (CLogTrace.FunctionEntry()) {
					cynotor.ng.logtrace.TraceFunctionParameter( 0, "Old state", _State );
					cynotor.ng.logtrace.TraceFunctionParameter( 0, "New state", value );
					// Returning to StateNull also blanks _DisplayName, so DisplayName falls back
					// to _Username.
					if( _State != value )
					{
						// Operation aborted, reset displayname
						if( value == StateNull.Instance )
							_DisplayName = string.Empty;

						// Save state
						State oldstate = _State;
						// The new state is stored before any event fires, so handlers that read
						// IsLoggedOn, IsLoggingOn or IsLoggedOff already see the new value.
						_State = value;

						// Inform people of the change
						if( this._StateChanged != null )
							this._StateChanged( this, new StateChangedEventArgs( Convert(oldstate), Convert(value) ) );

						// Leaving the logged on state? If so clear contacts
						if (oldstate == StateLoggedOn.Instance)
						{
							// Clear contacts
							if( vccb._iContacts != null )
								vccb._iContacts.ClearVoipClientContacts();

							// Inform people that we signed out
							if( this.SignedOut != null )
								SignedOut( this, new EventArgs() );
						}


						// Signin event
						if( value == StateLoggedOn.Instance && _SignedInEvent != null )
							_SignedInEvent( this, new EventArgs() );

						// SigningIn event
						if( value == StateLoggingOn.Instance && _SigningInEvent != null )
							_SigningInEvent( this, new EventArgs() );
					}
					else
						throw new Exception("Huh, a statechange without a change...");
				}
			}
		}

		/// <summary>
		/// Passes the socket error text to the current state; only StateLoggingOn overrides
		/// ConnectError and turns it into a message box.
		/// </summary>
		private void connection_ConnectError( object sender, Connection.ConnectErrorEventArgs e )
		{
			using (CLogTrace.FunctionEntry()) {
				state.ConnectError( this, e.SocketError );
			}
		}

		/// <summary>
		/// Explicit Operation.Cancel goes straight to the state and, unlike CancelLogon, neither
		/// checks for StateNull nor updates the tile.
		/// </summary>
		void Operation.Cancel()
		{
			using (CLogTrace.FunctionEntry()) {
				state.Cancel( this );
			}
		}

		/// <summary>
		/// The timer's references are ignored; only StateLoggedOn overrides KeepAliveTimerFired and
		/// sends a keep-alive message.
		/// </summary>
		void Cynotor.Ng.TimersV2.ITimers.Expired( object systemReference, object clientReference )
		{
			using (CLogTrace.FunctionEntry()) {
				state.KeepAliveTimerFired( this );
			}
		}

		/// <summary>
		/// A completed connect is where StateLoggingOn sends the pending logon request when the
		/// connection was not yet up at Logon time.
		/// </summary>
		private void Connection_Connected(object sender, EventArgs e)
		{
			using (CLogTrace.FunctionEntry()) {
				state.Connected( this );
			}
		}

		/// <summary>
		/// StateLoggingOn simply restarts the connection, while StateLoggedOn drops the account
		/// data and goes back to signing in.
		/// </summary>
		private void Connection_Disconnected(object sender, EventArgs e)
		{
			using (CLogTrace.FunctionEntry()) {
				state.Disconnected( this );
			}
		}

		#endregion

		#region Messaging
		/// <summary>
		/// Dispatches each incoming account message on its message type; messages without a
		/// UserAccountMessage or without ieMessageType are ignored.
		/// </summary>
		private void Connection_Message( object sender, MessageEventArgs e )
		{
			using (CLogTrace.FunctionEntry()) {
				if( e.UserAccountMessage != null )
				{
					if ((e.UserAccountMessage.ieMessageType.Present)) {
						// Handlers below either forward the message to the current state or throw
						// when a required element is missing.
						switch (e.UserAccountMessage.ieMessageType.m_eMessageType.Value) {
						case UserAccountMessage.EMessageType.eVoipClientContact:
							// Looks like we want it
							if( e.UserAccountMessage.ieaVoipClientContact.Present ) {
								// Each contact in the list is handed on separately; only
								// StateLoggedOn overrides VoipClientContact and adds it to
								// vccb._iContacts.
								foreach( UserAccountMessage.VoipClientContact voipclientcontact in e.UserAccountMessage.ieaVoipClientContact )
									state.VoipClientContact( this, voipclientcontact );
							}
							break;

						// These message types are accepted but handled elsewhere, so they must not
						// reach the default branch that logs an unknown message.
						case UserAccountMessage.EMessageType.eCallStateInfo:
						case UserAccountMessage.EMessageType.eContact:
						case UserAccountMessage.EMessageType.eLabelInfo:
						case UserAccountMessage.EMessageType.ePhoneNrVerification:
						case UserAccountMessage.EMessageType.eCallerIdInfo:
							// Ignored here
							break;

						// Tells the contacts component that the contact list is complete, in any
						// state, provided a contacts component exists.
						case UserAccountMessage.EMessageType.eLastVoipClientContact:
							if( vccb._iContacts != null )
								vccb._iContacts.LastContactReceived();
							break;

						// Server reply to SendLogonRequest; it must carry an eOk user response and
						// a password nonce, otherwise an exception is thrown instead of a state
						// call.
						case UserAccountMessage.EMessageType.eAccessAllowed:
							if( e.UserAccountMessage.ieUserResponse.Present )
							{
								// A non-OK response throws with the server's description text
								// rather than calling LogonFailed.
								if( e.UserAccountMessage.ieUserResponse.m_eResponse.Value == UserAccountMessage.UserResponse.EResponse.eOk )
								{
									// LogonAllowed reads the nonce value and timer tick from this
									// same message to compute the hashed password.
									if( e.UserAccountMessage.iePasswordNonce.Present )
										state.LogonAllowed( this, e.UserAccountMessage );
									else
										throw new Exception("Passwordnonce is missing");
								}
								else
									throw new Exception(e.UserAccountMessage.ieUserResponse.m_sDescription.Value);
							}
							else
								throw new Exception("No Userresponse present");
							break;

						// Reply to SendFacebookLogonRequest: an unsuccessful ieResult ends the
						// logon with the server's error text, and a missing ieResult throws.
						case UserAccountMessage.EMessageType.eSocialNetworkLogonResponse:
							if( e.UserAccountMessage.ieMessageType.m_eMessageType.Value == UserAccountMessage.EMessageType.eSocialNetworkLogonResponse )
							{
								if (e.UserAccountMessage.ieResult.Present)
								{
									// For example, m_bSuccess false with m_sError "x" calls
									// LogonFailed with "x" and skips the user-response handling
									// below.
									if( ! e.UserAccountMessage.ieResult.m_bSuccess )
									{
										state.LogonFailed (this, (e.UserAccountMessage.ieResult.m_sError));
										break;
									}
								}
								else
									throw new Exception("Result is not present");
							}
							// A successful social-network reply is handled exactly like a password
							// logon response, which also fills _Username with the name the server
							// returns.
							goto case UserAccountMessage.EMessageType.eUserResponse;

						// Final answer to a logon attempt: eOk copies the account data and
						// completes the logon, and every other response code fails it.
						case UserAccountMessage.EMessageType.eUserResponse:           
							if( e.UserAccountMessage.ieUserResponse.Present )
							{
								switch( e.UserAccountMessage.ieUserResponse.m_eResponse.Value )
								{
								// Each optional element is copied only when present, so values
								// from the request or constructor stay when the server omits them.
								case UserAccountMessage.UserResponse.EResponse.eOk:
									// For a social-network logon _Username was blanked before the
									// request, so this is where the account name comes from.
									if( e.UserAccountMessage.ieUserName.Present )
										_Username = e.UserAccountMessage.ieUserName.m_sUserName;
		
									if( e.UserAccountMessage.ieDisplayName.Present )
										_DisplayName = e.UserAccountMessage.ieDisplayName.m_sDisplayName;
                                    
									// The product number is read only when ieWxxInfo is present.
									if( e.UserAccountMessage.ieWxxInfo.Present )
										WxxProductNr = e.UserAccountMessage.ieWxxInfo.m_iWxxProductNr.Value;
									
									// Entries are appended to PhoneNrs, which the logoff and
									// disconnect paths clear; each starts with CallerId false
									// until the CallerId setter marks one.
									if( e.UserAccountMessage.iePhoneNrInfo.Present )
									{
										// The message's phone-number type is cast to the contact
										// phone-number enum and then converted to PhoneNrInfo's
										// own type.
										foreach(UserAccountMessage.PhoneNrInfo phonenrinfo in e.UserAccountMessage.iePhoneNrInfo)
											PhoneNrs.Add( new PhoneNrInfo() { 
												PhoneNr = phonenrinfo.m_sPhoneNr, 
												Verified = phonenrinfo.m_bVerified,
												PhoneNrType = ((UserAccountMessage.VoipClientContact.EPhoneNrType)phonenrinfo.m_ePhoneNrType).Convert(),
												CallerId = false } );
									}

									// An empty VoIP-in number is treated as absent and leaves the
									// current value unchanged.
									if( e.UserAccountMessage.ieVoipInNr.Present && e.UserAccountMessage.ieVoipInNr.m_sPhoneNr != "" )
										VoipInPhoneNr = e.UserAccountMessage.ieVoipInNr.m_sPhoneNr;

									// The country is reset to cUnknown when absent, so a value
									// from an earlier session does not carry over.
									if( e.UserAccountMessage.ieCountry.Present )
										eCountry = (NumberPlan.ECountry)e.UserAccountMessage.ieCountry.m_iCountry.Value;
									else
										eCountry = NumberPlan.ECountry.cUnknown;
														
									// Assigning through the SupportedFeatures property raises
									// SupportedFeaturesChanged with the new flags.
									if ( e.UserAccountMessage.ieOptions.Present )
										SupportedFeatures = new CAccount.SupportedFeaturesReadonly( e.UserAccountMessage.ieOptions.m_bVoipCall, e.UserAccountMessage.ieOptions.m_bLocalAccess,
											e.UserAccountMessage.ieOptions.m_bPhone2Phone, e.UserAccountMessage.ieOptions.m_bSMS, e.UserAccountMessage.ieOptions.m_bCallerID );

									// Runs last so that StateLoggedOn and the SignedIn events see
									// the account data already stored.
									state.LogonSuccess( this );
									break;

								// Any response code other than eOk and this one gets the generic
								// retry message in the default branch.
								case UserAccountMessage.UserResponse.EResponse.eAccountNameOrPasswordIsInvalid:
									state.LogonFailed( this, "The username/password is invalid" );
									break;

								default:
									state.LogonFailed( this, "Unknown error, try again later" );
									break;
								}
							}
							else
								throw new Exception("UserResponse is not present");
							break;

						// Balance updates can arrive in any state; a message without ieBalance
						// throws.
						case UserAccountMessage.EMessageType.eBalanceInformation:
							if( e.UserAccountMessage.ieBalance.Present )
							{
								// The raw value is in units of one hundred-thousandth, e.g. 250000
								// / (100 * 1000) gives 2.5.
								Balance = ( (decimal)e.UserAccountMessage.ieBalance.m_i64Balance.Value / (decimal)( 100 * 1000) );
								CurrencySymbol = e.UserAccountMessage.ieBalance.m_sCurrency.Value;
								// Known three-letter codes become symbols, e.g. "EUR" becomes "€"
								// and "USD" becomes "$"; other codes are kept as given.
								CurrencySymbol=CurrencySymbol.Replace("EUR","€");
								CurrencySymbol=CurrencySymbol.Replace("USD","$");
								CurrencySymbol=CurrencySymbol.Replace("GBP","£");
								// Subscribers get only the amount; CurrencySymbol has already been
								// updated for them to read.
								if( _BalanceChangedEvt != null )
									_BalanceChangedEvt( (decimal)Balance );
							}
							else
								throw new Exception("Balance info is not present");
							break;

						default:
							// Unrecognised message types are only logged, without throwing.
							cynotor.ng.logtrace.Log( "Unknown message received" );

							break;
						}
					}
				}
			}
		}
		#endregion
		#region Support methods
		/// <summary>
		/// Subscribes this account to the shared vccb.connection; the _EventHandlers guard stops a
		/// second call from adding duplicate handlers, which would double every event.
		/// </summary>
		private void AddEventHandlers()
		{
			using(CLogTrace.FunctionEntry()) {
				// Set before subscribing, so a nested call during subscription cannot attach the
				// handlers twice.
				if (!_EventHandlers) {
					_EventHandlers = true;
					vccb.connection.ConnectErrorEvent +=new Connection.ConnectErrorEventHandler(connection_ConnectError);
					vccb.connection.ConnectedEvent += new EventHandler(Connection_Connected);
					vccb.connection.DisconnectedEvent += new EventHandler(Connection_Disconnected);
					vccb.connection.MessageEvent += new MessageEventHandler(Connection_Message);
				}
			}
		}

		/// <summary>
		/// A new delegate for the same target and method compares equal, so -= here removes the
		/// handler added in AddEventHandlers.
		/// </summary>
		private void RemoveEventHandlers()
		{
			using(CLogTrace.FunctionEntry()) {
				if (_EventHandlers) {
					_EventHandlers = false;
					vccb.connection.ConnectErrorEvent -= new Connection.ConnectErrorEventHandler(connection_ConnectError);
					vccb.connection.ConnectedEvent -= new EventHandler(Connection_Connected);
					vccb.connection.DisconnectedEvent -= new EventHandler(Connection_Disconnected);
					vccb.connection.MessageEvent -= new MessageEventHandler(Connection_Message);
				}
			}
		}

		/// <summary>
		/// Sends only the message type, with no credentials; the server is expected to answer with
		/// eAccessAllowed carrying the password nonce.
		/// </summary>
		private void SendLogonRequest()
		{
			using (CLogTrace.FunctionEntry()) {
				// Clear the UserAccountMessage message
				UserAccountMessage.Instance.Clear();
				
				// Prepare ieMessageType
				UserAccountMessage.Instance.ieMessageType.Present = true;
				UserAccountMessage.Instance.ieMessageType.m_eMessageType.Value = UserAccountMessage.EMessageType.eLogRequest;

				// Send it
				vccb.connection.Send( UserAccountMessage.Instance );
			}
		}

		/// <summary>
		/// Builds the social-network logon request from the stored access token and user id
		/// together with version, device, connection and language details; the reply is
		/// eSocialNetworkLogonResponse.
		/// </summary>
		private void SendFacebookLogonRequest()
		{
			using (CLogTrace.FunctionEntry()) {
				// Clear the UserAccountMessage message
				UserAccountMessage.Instance.Clear();
				
				// Prepare ieMessageType
				UserAccountMessage.Instance.ieMessageType.Present = true;
				UserAccountMessage.Instance.ieMessageType.m_eMessageType.Value = UserAccountMessage.EMessageType.eSocialNetworkLogonRequest;

				// Prepare ieFacebookAccessProperties
				UserAccountMessage.Instance.ieFacebookAccessProperties.Present = true;
				UserAccountMessage.Instance.ieFacebookAccessProperties.m_sAccessToken = _AccessToken;
				UserAccountMessage.Instance.ieFacebookAccessProperties.m_sUserId = _UserId;

				// Prepare ieVersionInformation
				UserAccountMessage.Instance.ieVersionInformation.Present = true;
				UserAccountMessage.Instance.ieVersionInformation.m_sApplicationId = vccb.ApplicationName;
				UserAccountMessage.Instance.ieVersionInformation.m_uiMajor = (uint)vccb.ApplicationMajorVersion;
				UserAccountMessage.Instance.ieVersionInformation.m_uiMinor = (uint)vccb.ApplicationMinorVersion;
				UserAccountMessage.Instance.ieVersionInformation.m_uiBuild = (uint)vccb.ApplicationBuildNumber;
				UserAccountMessage.Instance.ieVersionInformation.m_ePlatform.Value = vccb._iMisc.Platform;

				// Prepare ieApplicationInfo
				UserAccountMessage.Instance.ieApplicationInfo.Present = true;
				UserAccountMessage.Instance.ieApplicationInfo.m_sName = vccb.ApplicationName;
				UserAccountMessage.Instance.ieApplicationInfo.m_sVersion = vccb.ApplicationVersion;

				// Prepare ieConnectionType
				string s;
				UserAccountMessage.Instance.ieConnectionType.Present = true;
				// GetConnectionType returns the type and writes a description into s, and both are
				// sent.
				UserAccountMessage.Instance.ieConnectionType.m_eConnectionType.Value = vccb._iMisc.GetConnectionType( out s );
				UserAccountMessage.Instance.ieConnectionType.m_sDescription.Value = s;

				// Prepare ieDeviceIdentifier
				UserAccountMessage.Instance.ieDeviceIdentifier.Present = true;
				// The device id, OS version and model values are cast to string, so _iMisc must
				// return strings or null here.
				UserAccountMessage.Instance.ieDeviceIdentifier.m_sDeviceIdentifier = (string)vccb._iMisc.GetDeviceId();

				// Prepare ieDevicePlatformInformation
				UserAccountMessage.Instance.ieDevicePlatformInformation.Present = true;
				UserAccountMessage.Instance.ieDevicePlatformInformation.m_sVersion = (string)vccb._iMisc.GetOsVersion();

				// Prepare ieDeviceModelInformation
				UserAccountMessage.Instance.ieDeviceModelInformation.Present = true;
				// The manufacturer and model are joined by one space, e.g. "Maker Phone1".
				UserAccountMessage.Instance.ieDeviceModelInformation.m_sModel = string.Format("{0} {1}",
					(object)vccb._iMisc.GetDeviceManufacturer(),
					(object)vccb._iMisc.GetDeviceModel() );

				// Prepare ieLanguage
				UserAccountMessage.Language.ELanguageType eLanguageType;
				string sAppLanguage, sDevLanguage;
				// The language type, application language and device language are fetched in one
				// call and copied into ieLanguage.
				vccb._iMisc.GetLanguages( out eLanguageType, out sAppLanguage, out sDevLanguage );
				UserAccountMessage.Instance.ieLanguage.Present = true;
				UserAccountMessage.Instance.ieLanguage.m_eLanguageType.Value = eLanguageType;
				UserAccountMessage.Instance.ieLanguage.m_sAppLanguage.Value = sAppLanguage;
				UserAccountMessage.Instance.ieLanguage.m_sDeviceLanguage.Value = sDevLanguage;

				// Send it
				vccb.connection.Send( UserAccountMessage.Instance );
			}
		}


		/// <summary>
		/// Answers eAccessAllowed: echoes the server's nonce and timer tick and sends the stored
		/// username with the hash computed in LogonAllowed instead of the stored password hash.
		/// </summary>
		private void SendLogon(string PasswordNonce, ulong Timertick, string CalculatedPassword)
		{
			using (CLogTrace.FunctionEntry()) {
				// Clear the UserAccountMessage message
				UserAccountMessage.Instance.Clear();
				
				// Prepare ieMessageType
				UserAccountMessage.Instance.ieMessageType.Present = true;
				UserAccountMessage.Instance.ieMessageType.m_eMessageType.Value = UserAccountMessage.EMessageType.eLoginAndPasswordResponse;

				// Prepare iePasswordNonce
				UserAccountMessage.Instance.iePasswordNonce.Present = true;
				// The nonce and tick are sent back exactly as received.
				UserAccountMessage.Instance.iePasswordNonce.m_cNonceValue = PasswordNonce;
				UserAccountMessage.Instance.iePasswordNonce.m_uc64TimerTick = Timertick;

				// Prepare ieUserInfo
				UserAccountMessage.Instance.ieUserInfo.Present = true;
				UserAccountMessage.Instance.ieUserInfo.m_cUserName = _Username;
				// CalculatedPassword is the lower-case hex result of the double hash in
				// StateLoggingOn.LogonAllowed.
				UserAccountMessage.Instance.ieUserInfo.m_cPassword = CalculatedPassword;

				// Prepare ieVersionInformation
				UserAccountMessage.Instance.ieVersionInformation.Present = true;
				UserAccountMessage.Instance.ieVersionInformation.m_sApplicationId = vccb.ApplicationName;
				UserAccountMessage.Instance.ieVersionInformation.m_uiMajor = (uint)vccb.ApplicationMajorVersion;
				UserAccountMessage.Instance.ieVersionInformation.m_uiMinor = (uint)vccb.ApplicationMinorVersion;
				UserAccountMessage.Instance.ieVersionInformation.m_uiBuild = (uint)vccb.ApplicationBuildNumber;
				UserAccountMessage.Instance.ieVersionInformation.m_ePlatform.Value = vccb._iMisc.Platform;

				// Prepare ieApplicationInfo
				UserAccountMessage.Instance.ieApplicationInfo.Present = true;
				UserAccountMessage.Instance.ieApplicationInfo.m_sName = vccb.ApplicationName;
				UserAccountMessage.Instance.ieApplicationInfo.m_sVersion = vccb.ApplicationVersion;

				// Prepare ieConnectionType
				string s;
				UserAccountMessage.Instance.ieConnectionType.Present = true;
				UserAccountMessage.Instance.ieConnectionType.m_eConnectionType.Value = vccb._iMisc.GetConnectionType( out s );
				UserAccountMessage.Instance.ieConnectionType.m_sDescription.Value = s;

				// Prepare ieDeviceIdentifier
				UserAccountMessage.Instance.ieDeviceIdentifier.Present = true;
				UserAccountMessage.Instance.ieDeviceIdentifier.m_sDeviceIdentifier = (string)vccb._iMisc.GetDeviceId();

				// Prepare ieDevicePlatformInformation
				UserAccountMessage.Instance.ieDevicePlatformInformation.Present = true;
				UserAccountMessage.Instance.ieDevicePlatformInformation.m_sVersion = (string)vccb._iMisc.GetOsVersion();

				// Prepare ieDeviceModelInformation
				UserAccountMessage.Instance.ieDeviceModelInformation.Present = true;
				UserAccountMessage.Instance.ieDeviceModelInformation.m_sModel = string.Format("{0} {1}",
					(object)vccb._iMisc.GetDeviceManufacturer(),
					(object)vccb._iMisc.GetDeviceModel() );
				
				// Prepare ieLanguage
				UserAccountMessage.Language.ELanguageType eLanguageType;
				string sAppLanguage, sDevLanguage;
				vccb._iMisc.GetLanguages( out eLanguageType, out sAppLanguage, out sDevLanguage );
				UserAccountMessage.Instance.ieLanguage.Present = true;
				UserAccountMessage.Instance.ieLanguage.m_eLanguageType.Value = eLanguageType;
				UserAccountMessage.Instance.ieLanguage.m_sAppLanguage.Value = sAppLanguage;
				UserAccountMessage.Instance.ieLanguage.m_sDeviceLanguage.Value = sDevLanguage;

				// Send it
				vccb.connection.Send( UserAccountMessage.Instance );
			}
		}

		/// <summary>
		/// The keep-alive is an otherwise empty message with only ieAckRequest set, so the
		/// connection sees traffic at each timer expiry.
		/// </summary>
		private void SendKeepAliveMessage()
		{
			using (CLogTrace.FunctionEntry()) {
				// Clear the VoipClientAndConnectionServerMessage message
				VoipClientAndConnectionServerMessage.Instance.Clear();

				// Prepare ieAckRequest
				VoipClientAndConnectionServerMessage.Instance.ieAckRequest.Present = true;

				// Send it
				vccb.connection.Send( VoipClientAndConnectionServerMessage.Instance );
			}
		}

		/// <summary>
		/// Joins two byte arrays with a separator byte 58 between them, e.g. {1,2} and {3} give
		/// {1,2,58,3}; the inputs are not changed.
		/// </summary>
		byte[] Combine(byte[] a1, byte[] a2)
		{
			List<byte> a = new List<byte>();
			a.AddRange(a1);
			a.Add(58);
			a.AddRange(a2);

			return a.ToArray();
		}

		/// <summary>
		/// Called from LogonSuccess; the reference written into _SystemReferenceKeepAliveTimer is
		/// what StopKeepAliveTimer later cancels.
		/// </summary>
		private void StartKeepAliveTimer()
		{
			using (CLogTrace.FunctionEntry()) {
				cynotor.ng.timersv2.Start( 900000, true, this, null, out _SystemReferenceKeepAliveTimer );
			}
		}

		/// <summary>
		/// Safe to call when no timer is running, because a null reference skips the Cancel call.
		/// </summary>
		private void StopKeepAliveTimer()
		{
			using (CLogTrace.FunctionEntry()) {
				if( _SystemReferenceKeepAliveTimer != null )
				{
					cynotor.ng.timersv2.Cancel( _SystemReferenceKeepAliveTimer );
				}
				// Cleared in every case so that a later Start replaces the reference instead of
				// mixing it up with the old one.
				_SystemReferenceKeepAliveTimer = null;
			}
		}
		#endregion
		#region Public variables

		/// <summary>
		/// Read-only snapshot of the server-reported options; it is replaced as a whole object
		/// rather than changed flag by flag.
		/// </summary>
		public CAccount.SupportedFeaturesReadonly SupportedFeatures
		{
			get { return _SupportedFeatures; }
			// The event fires on every assignment, even if the flags are the same, e.g. Logoff
			// fires it with all false even in StateNull.
			private set { _SupportedFeatures = value;
				if ( this.SupportedFeaturesChanged != null ) {
					this.SupportedFeaturesChanged( this, new CAccount.SupportedFeaturesEventArgs( value.VoipCall, value.LocalAccess, value.Phone2Phone, value.SMS, value.CallerId ) );
				}
			}
		}

		/// <summary>
		/// The three flags compare against the singleton instances, so exactly one of them is true
		/// at any time.
		/// </summary>
		public bool IsLoggedOff { get { return _State == StateNull.Instance; } }
		public bool IsLoggedOn { get { return _State == StateLoggedOn.Instance; } }
		public bool IsLoggingOn { get { return _State == StateLoggingOn.Instance; } }

		/// <summary>
		/// Set only from a non-empty ieVoipInNr and reset to "" on logoff and disconnect; the
		/// CallerId getter returns it when it is selected.
		/// </summary>
		public string VoipInPhoneNr { get; internal set; }

		public string CurrencySymbol { get; private set; }

		/// <summary>
		/// Formats value as currency with a fresh NumberFormatInfo whose symbol gets a trailing
		/// space, e.g. ("€", 1234.5m, 2) gives "€ 1,234.50" and -2.5 gives "(€ 2.50)" with the
		/// default patterns.
		/// </summary>
		public string CurrencyToString(string symbol, decimal value, int DecimalDigits)
		{
			System.Globalization.NumberFormatInfo formatInfo = new System.Globalization.NumberFormatInfo ();

			formatInfo.CurrencyDecimalDigits = DecimalDigits;
			formatInfo.CurrencySymbol = symbol + " ";

			return value.ToString ("C", formatInfo);
		}

		/// <summary>
		/// Set from ieCountry on a successful logon, or cUnknown when the server omits it.
		/// </summary>
		public NumberPlan.ECountry eCountry { get; internal set; }

		/// <summary>
		/// Filled by successful user responses and cleared on logoff and disconnect; the same entry
		/// objects are changed in place by SetVerified and the CallerId setter.
		/// </summary>
		public PhonenumberList PhoneNrs { get; internal set; }

		/// <summary>
		/// Returns the server display name when one was received, otherwise the username, e.g.
		/// _DisplayName "" and _Username "bob" gives "bob".
		/// </summary>
		public string DisplayName {
			get {
				if (_DisplayName != string.Empty)
					return _DisplayName;

				return _Username;
			}
		}

		/// <summary>
		/// Internal so that other parts of the library can read the stored login name without a
		/// public setter.
		/// </summary>
		internal string Username { get { return _Username; } }
		/// <summary>
		/// Counts the numbers a user owns, leaving out entries of type VoipIn, e.g. two mobile
		/// entries plus one VoipIn entry gives 2.
		/// </summary>
		public int PhoneNrCount {
			get {
				int Count = 0;

				foreach( PhoneNrInfo phonenrinfo in PhoneNrs )
					if (phonenrinfo.PhoneNrType != PhoneNrInfo.EPhoneNrType.VoipIn) Count++;

				return Count;
			}
			set {
				throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Marks every entry with a matching number as verified; an unknown number changes nothing,
		/// and the CallerId flag is not set here.
		/// </summary>
		public void SetVerified( string phonenr )
		{
			foreach( PhoneNrInfo p in PhoneNrs ) 
				if( p.PhoneNr == phonenr )
					p.Verified = true;
		}

		/// <summary>
		/// The getter only returns a number that is currently valid, and "" otherwise.
		/// </summary>
		public string CallerId 
		{
			get {
				// An empty selection and the VoIP-in number are accepted without looking in
				// PhoneNrs.
				if( _CallerId == "" || _CallerId == VoipInPhoneNr )
					return _CallerId;

				// Any other number must be present, flagged as caller id and verified, e.g. a
				// number later removed by PhoneNrs.Clear makes the getter return "".
				foreach( PhoneNrInfo p in PhoneNrs )
					if( _CallerId == p.PhoneNr && 
						p.CallerId && 
						p.Verified ) 
						return p.PhoneNr;

				return "";
			}
			// Stores the raw value and sets the CallerId flag only on verified entries with that
			// number, clearing it on all others.
			set {
				_CallerId = value;
				// For example, with entries A (verified) and B (unverified), setting B leaves both
				// flags false, so the getter returns "".
				foreach( PhoneNrInfo p in PhoneNrs )
					if( p.PhoneNr == value && p.Verified )
						p.CallerId = true;
					else
						p.CallerId = false;
			}
			}
		#endregion
		#region Event Informing the client that balance changed.

		/// <summary>
		/// Backing delegate raised from Connection_Message; the public accessor wraps it to add the
		/// initial replay.
		/// </summary>
		private event BalanceChangedEvent _BalanceChangedEvt;
		public event BalanceChangedEvent BalanceChangedEvt {
			// A new subscriber is called at once with the current balance when one is known,
			// because balance messages arrive only on change.
			add {
				_BalanceChangedEvt += value;

				// Send inital info if balance is present
				// Since balance_changed is only send when balance changed and not when the account is started we have to call direct
				if( CurrencySymbol != null && Balance != null )
					value((decimal)Balance);
			}
			remove { _BalanceChangedEvt -= value; }
		}


		#endregion
		#region Event informing the client of account states
		
		/// <summary>
		/// Raised from the state setter when StateLoggedOn is left, and from
		/// StateLoggingOn.ConnectError when the error text is non-empty.
		/// </summary>
		public event EventHandler SignedOut;
		/// <summary>
		/// Raised by every assignment to SupportedFeatures, with the five flags copied into the
		/// event args.
		/// </summary>
		public event EventHandler<CAccount.SupportedFeaturesEventArgs> SupportedFeaturesChanged;

		/// <summary>
		/// Maps the three state singletons onto the public enum; any other state object throws, so
		/// a new State subclass must be added here.
		/// </summary>
		private StateChangedEventArgs.StateEnum Convert( State internalState )
		{
			if( internalState == StateNull.Instance )
				return StateChangedEventArgs.StateEnum.Null;
			
			if( internalState == StateLoggingOn.Instance )
				return StateChangedEventArgs.StateEnum.SigningIn;
			
			if( internalState == StateLoggedOn.Instance )
				return StateChangedEventArgs.StateEnum.SignedIn;
			
			throw new Exception( string.Format("Unconvertable state {0} encountered", internalState) );
		}

		/// <summary>
		/// The private backing event lets the public accessor call only the newly added handler for
		/// its initial notification.
		/// </summary>
		private event StateChangedEventHandler _StateChanged;
		/// <summary>
		/// A new subscriber immediately gets OldState Unknown and NewState equal to the current
		/// state, so it needs no separate query.
		/// </summary>
		public  event StateChangedEventHandler StateChanged {
			add
			{
				_StateChanged += value;
				// Send inital info
				value( this, new StateChangedEventArgs( StateChangedEventArgs.StateEnum.Unknown, Convert(_State) ) );
			}

			remove { _StateChanged -= value; }
		}

		private event SignedInEventHandler _SignedInEvent;
		/// <summary>
		/// A subscriber added while already logged on is called at once, since the transition event
		/// has already passed.
		/// </summary>
		public  event SignedInEventHandler SignedInEvent {
			add
			{
				_SignedInEvent += value;
				// Send inital info
				if( _State == StateLoggedOn.Instance )
					value( this, new EventArgs() );
			}

			remove { _SignedInEvent -= value; }
		}

		private event SigningInEventHandler _SigningInEvent;
		/// <summary>
		/// A subscriber added during signing in is called at once, matching SignedInEvent's replay.
		/// </summary>
		public  event SigningInEventHandler SigningInEvent {
			add
			{
				_SigningInEvent += value;
				// Send inital info
				if( _State == StateLoggingOn.Instance )
					value( this, new EventArgs() );
			}

			remove { _SigningInEvent -= value; }
		}

		#endregion
		#region Client accessable methods (UI -> client 5405) 

		/// <summary>
		/// Only StateNull overrides Logon, so this starts a logon only from the logged-off state;
		/// the tile is updated after the state call returns.
		/// </summary>
		public void Logon ( string Username, string PasswordHash )
		{
			using (CLogTrace.FunctionEntry()) {
				state.Logon( this, Username, PasswordHash );
				vccb._iMisc.UpdateTileLogon();
			}
		}

		/// <summary>
		/// The StateNull check skips the state call when already logged off, but the tile is still
		/// set to logged off.
		/// </summary>
		public void CancelLogon()
		{
			using (CLogTrace.FunctionEntry()) {
				// Only send cancel if not in null
				if( state != StateNull.Instance )
					this.state.Cancel( this );
				vccb._iMisc.UpdateTileLogoff();
			}
		}

		/// <summary>
		/// Features are cleared before the state call, so SupportedFeaturesChanged fires even when
		/// the account is already logged off.
		/// </summary>
		public void Logoff()
		{
			using (CLogTrace.FunctionEntry()) {
				// Reset features
				SupportedFeatures = new CAccount.SupportedFeaturesReadonly(false, false, false, false, false);

				// Only send signoff if not in null
				if( state != StateNull.Instance )
					this.state.Logoff( this );

				vccb._iMisc.UpdateTileLogoff();
			}
		}

		/// <summary>
		/// The labels arrive through LabelInfoEvent.
		/// </summary>
		public void GetLabels()
		{
			// Starts a fresh LabelQuery with this account as its callback; results come back
			// through the ILabelQuery Success and Failed methods below.
			using (CLogTrace.FunctionEntry()) {
				new Session.Account.LabelQuery().Start(this);
			}
		}

		public event LabelInfoEventHandler LabelInfoEvent;

		/// <summary>
		/// Forwards the label list to LabelInfoEvent subscribers; with no subscribers the result is
		/// dropped.
		/// </summary>
		void Session.Account.LabelQuery.ILabelQuery.Success( Cynotor.Vccb.Labels.LabelList labelList )
		{
			if( LabelInfoEvent != null )
				LabelInfoEvent( this, new LabelInfoEventArgs( labelList ) );
		}

		/// <summary>
		/// A failed label query is only traced, and LabelInfoEvent is not raised.
		/// </summary>
		void Session.Account.LabelQuery.ILabelQuery.Failed( string Error )
		{
			cynotor.ng.logtrace.Trace( "GetLabels failed: " + Error );
		}
		#endregion
		#region FriendsAccounts connectivity. This is just to surpress FriendsAccounts from using the the friend directly.
		/// <summary>
		/// Same flow as Logon but with social-network credentials; only StateNull overrides
		/// FacebookLogon.
		/// </summary>
		public void FacebookLogon( string AccessToken, string UserId )
		{
			using (CLogTrace.FunctionEntry()) {
				state.FacebookLogon( this, AccessToken, UserId );
				vccb._iMisc.UpdateTileLogon();
			}
		}
		#endregion
		#region Nested Classes / Delegates
		/// <summary>
		/// This abstract class allows to set up all in states.
		/// selects implement the methods they want to replace
		/// Unmodified methods throw an exception.
		/// </summary>
		abstract class State
		{
			#region Virtual Methods
			/// <summary>
			/// Each base method throws NotImplementedException, so an event reaches a state only if
			/// that state overrides the method; which overrides exist defines the allowed
			/// transitions.
			/// </summary>
			internal virtual void Cancel( CAccount context )
			{
				throw new NotImplementedException();
			}

			internal virtual void Logon( CAccount context, string sUsername, string sPasswordHash )
			{
				throw new NotImplementedException();
			}

			internal virtual void FacebookLogon( CAccount context, string sAccessToken, string sUserId )
			{
				throw new NotImplementedException();
			}

			internal virtual void ConnectError( CAccount context, string error )
			{
				throw new NotImplementedException();
			}

			internal virtual void Connected( CAccount context )
			{
				throw new NotImplementedException();
			}

			internal virtual void Disconnected( CAccount context )
			{
				throw new NotImplementedException();
			}

			internal virtual void Logoff( CAccount context )
			{
				throw new NotImplementedException();
			}

			internal virtual void VoipClientContact( CAccount context, UserAccountMessage.VoipClientContact voipclientcontact )
			{
				throw new NotImplementedException();
			}

			internal virtual void VoipClientContact( CAccount context, List<UserAccountMessage.VoipClientContact> lstVoipClientContacts )
			{
				throw new NotImplementedException();
			}

			internal virtual void LogonFailed( CAccount context, string Error )
			{
				throw new NotImplementedException();
			}

			internal virtual void LogonAllowed( CAccount context, UserAccountMessage UserAccountMessage )
			{
				throw new NotImplementedException();
			}

			internal virtual void LogonSuccess( CAccount context )
			{
				throw new NotImplementedException();
			}

			internal virtual void GetLabels( CAccount context )
			{
				throw new NotImplementedException();
			}

			internal virtual void Labels( CAccount context, Cynotor.Vccb.Labels.LabelList lstLabels )
			{
				throw new NotImplementedException();
			}

			internal virtual void KeepAliveTimerFired( CAccount context )
			{
				throw new NotImplementedException();
			}
			#endregion
			#region Default
			/// <summary>
			/// Protected so that only the subclasses create instances, each holding one static
			/// singleton used for identity comparison.
			/// </summary>
			protected State() { }
			#endregion
		}

		/// <summary>
		/// Logged-off state: the only state that accepts Logon and FacebookLogon.
		/// </summary>
		class StateNull : State
		{
			/// <summary>
			/// Stateless singleton; all per-account data lives on the CAccount passed as context.
			/// </summary>
			private static readonly StateNull _instance = new StateNull();
			internal static StateNull Instance { get { return _instance; } }
			#region Overrides
			/// <summary>
			/// Enters signing in before attaching handlers and contacting the server, so connection
			/// events that follow are handled by StateLoggingOn.
			/// </summary>
			internal override void Logon( CAccount context, string sUsername, string sPasswordHash )
			{
				using (CLogTrace.FunctionEntry()) {
					// Save new state
					context.state = StateLoggingOn.Instance;

					// Update application state
					vccb.state.AccountState = Cynotor.Vccb.State.AccountStateEnum.SigningIn;

					// Add events handlers because state is different
					context.AddEventHandlers();

					// Save username and password
					context._Username = sUsername;
					// The credentials stay stored through reconnects and are used again in
					// LogonAllowed; they are cleared only on cancel, failure or logoff.
					context._PasswordHash = sPasswordHash;

					// If connected send logonreq else reconnect
					if( vccb.connection.IsConnected )
						context.SendLogonRequest();
					else
						vccb.connection.Start();
				}
			}

			/// <summary>
			/// Stores the token and user id and blanks _Username, so the username is later taken
			/// from the server's reply.
			/// </summary>
			internal override void FacebookLogon( CAccount context, string sAccessToken, string sUserId )
			{
				using (CLogTrace.FunctionEntry()) {
					// Save new state
					context.state = StateLoggingOn.Instance;

					// Update application state
					vccb.state.AccountState = Cynotor.Vccb.State.AccountStateEnum.SigningIn;
					
					// Add events handlers because state is different
					context.AddEventHandlers();

					// Save facebookinfo
					context._AccessToken = sAccessToken;
					// StateLoggingOn.Connected tests that both of these are non-empty to pick the
					// social-network request.
					context._UserId = sUserId;

					// Make sure the username is empty since we want to ask the alviza servers what username is associated with the id and token
					context._Username = string.Empty;

					// If connected send logonreq else reconnect
					if( vccb.connection.IsConnected )
						context.SendFacebookLogonRequest();
					else
						vccb.connection.Start();
				}
			}

			#endregion
		}

		/// <summary>
		/// Signing-in state: it waits for the connection and the server's logon replies and handles
		/// cancel, errors and logoff.
		/// </summary>
		class StateLoggingOn : State
		{
			private static readonly StateLoggingOn _instance = new StateLoggingOn();
			internal static StateLoggingOn Instance { get { return _instance; } }

			#region Overrides
			/// <summary>
			/// Cancels the connection, then blanks all credentials, so a later Connected cannot
			/// resend an old logon.
			/// </summary>
			internal override void Cancel( CAccount context )
			{
				using (CLogTrace.FunctionEntry()) {
					vccb.connection.Cancel();
					context._Username = "";
					context._PasswordHash = "";
					context._AccessToken = "";
					context._UserId = "";
					context.state = StateNull.Instance;
					// Handlers are removed after the state change, so the SignedOut and
					// StateChanged events fire while the handlers are still attached.
					context.RemoveEventHandlers();

					// State is null
					vccb.state.AccountState = Cynotor.Vccb.State.AccountStateEnum.Null;
				}
			}

			/// <summary>
			/// Returns to logged off, then shows a retry message box with a short reason derived
			/// from the socket error text.
			/// </summary>
			internal override void ConnectError( CAccount context, string error )
			{
				using (CLogTrace.FunctionEntry()) {
					context.state = StateNull.Instance;
					context.RemoveEventHandlers();
					vccb.state.AccountState = Cynotor.Vccb.State.AccountStateEnum.Null;

					// A null or empty error shows the plain retry text and does not raise
					// SignedOut.
					if (string.IsNullOrEmpty(error))
						vccb._iVisual.ConnectErrorMessageBox("Sign in failed", string.Format("Unable to connect\nPress OK to retry."));
					else {
						string emergencyError;

						// A message that contains this text anywhere maps to "System Failure"
						// before the exact-match switch is reached.
						if(error.Contains("Could not create a connection to emergency proxy") )
							emergencyError = "System Failure";

						else {
							// Exact messages are mapped, e.g. "Connect timeout" is shown as is,
							// "Tcp connection was closed" becomes "Disconnected" and anything
							// unlisted becomes "System Failure".
							switch (error) {
							case "No emergency proxies left to connect to":
							case "Could not create a connection to emergency proxy": 
								emergencyError = "System Failure";
								break;

							case "no internet":
							case "No internet connection available":
							case "Connect timeout":
							case "Disconnected":
								emergencyError = error;
								break;

							case "The connection was closed":
							case "ssl connection was closed":
							case "Tcp connection was closed":
								emergencyError = "Disconnected";
								break;

							default:
								emergencyError = "System Failure";
								break;
							}
						}

						// SignedOut is raised here because the state setter raises it only when
						// leaving StateLoggedOn.
						if( context.SignedOut != null )
							context.SignedOut( this, new EventArgs() );

						vccb._iVisual.ConnectErrorMessageBox("Sign in failed", string.Format("Unable to connect\nPress OK to retry.\n\n({0})", emergencyError.Trim()));
					}
				}
			}

			/// <summary>
			/// Picks the request type from the stored credentials: social-network when the token
			/// and user id are both non-empty, password logon otherwise.
			/// </summary>
			internal override void Connected( CAccount context )
			{
				using (CLogTrace.FunctionEntry()) {
					// Should we like send facebook or normal logon request?
					if( ! string.IsNullOrEmpty( context._AccessToken ) && ! string.IsNullOrEmpty( context._UserId ) )
						context.SendFacebookLogonRequest();
					else
						context.SendLogonRequest();

					// Set again after a reconnect so the application-wide state shows signing in.
					vccb.state.AccountState = Cynotor.Vccb.State.AccountStateEnum.SigningIn;
				}
			}

			/// <summary>
			/// Signing in keeps retrying: a dropped connection is restarted, and Connected resends
			/// the logon request.
			/// </summary>
			internal override void Disconnected( CAccount context )
			{
				using (CLogTrace.FunctionEntry()) {
					vccb.connection.Start();
				}
			}

			/// <summary>
			/// Shows the server's or fixed error text first, then clears credentials and returns to
			/// logged off.
			/// </summary>
			internal override void LogonFailed( CAccount context, string Error )
			{
				using (CLogTrace.FunctionEntry()) {
					// Show message box
					vccb._iVisual.MessageBox( "Login failed", Error );

					// Reset info
					context._Username = "";
					context._PasswordHash = "";
					context._AccessToken = "";
					context._UserId = "";

					// Back to null
					context.state = StateNull.Instance;
					context.RemoveEventHandlers();
					vccb.state.AccountState = Cynotor.Vccb.State.AccountStateEnum.Null;
					// The connection is cancelled last, after the handlers are removed, so its
					// shutdown events do not reach this account.
					vccb.connection.Cancel();
				}
			}

			/// <summary>
			/// Logging off while signing in clears the same account data as StateLoggedOn.Logoff,
			/// stops any timer and cancels the connection.
			/// </summary>
			internal override void Logoff( CAccount context )
			{
				using (CLogTrace.FunctionEntry()) {
					// Reset info
					context._Username = "";
					context._PasswordHash = "";
					context._AccessToken = "";
					context._UserId = "";
					context.PhoneNrs.Clear();
					context.VoipInPhoneNr = "";
					context.Balance = null;
					context.CurrencySymbol = "€";


					vccb.state.AccountState = Cynotor.Vccb.State.AccountStateEnum.Null;
					context.state = StateNull.Instance;
					context.RemoveEventHandlers();
					// Stopping the timer here is harmless when none is running, since
					// StopKeepAliveTimer checks for null.
					context.StopKeepAliveTimer();
					vccb.connection.Cancel();
				}
			}

			/// <summary>
			/// Turns bytes into upper-case hex without separators, e.g. {0x0A, 0xFF} gives "0AFF".
			/// </summary>
			public static string ByteArrayToString(byte[] ba)
			{
				string hex = BitConverter.ToString(ba);
				return hex.Replace("-","");
			}

			/// <summary>
			/// Builds the nonce response in three hash steps with cynotor.ng.encryption.md5 and
			/// sends it with SendLogon.
			/// </summary>
			internal override void LogonAllowed( CAccount context, UserAccountMessage UserAccountMessage )
			{
				using (CLogTrace.FunctionEntry()) {
					// AccessAllowed occured
					// Calulate logon message 
					string s = string.Format( "{0}:{1}", context._Username.ToLower(), context._PasswordHash );
					// First step: hash of "username:passwordhash" with the username lower-cased,
					// e.g. "Bob" and "h" hash the string "bob:h".
					byte[] bytesoneway = cynotor.ng.encryption.md5.Get( s ).HashBytes;

					// Combine PasswordNonce and timertick to s
					byte[] PasswordNonceInBytes = Encoding.UTF8.GetBytes( UserAccountMessage.iePasswordNonce.m_cNonceValue.Value );
					// The tick is turned into bytes with BitConverter, which uses the machine's
					// byte order.
					byte[] ConnectionTimerInBytes = BitConverter.GetBytes( UserAccountMessage.iePasswordNonce.m_uc64TimerTick.Value );
					// Second step hashes the nonce bytes, separator and tick bytes; the third step
					// hashes the first and second hashes joined by Combine and lower-cases the hex
					// result.
					byte[] bytespasswordnoncetimertickhash = cynotor.ng.encryption.md5.Get( context.Combine( PasswordNonceInBytes, ConnectionTimerInBytes ) ).HashBytes;

					// Return double hash
					string passwordnonceandtimertickhash = cynotor.ng.encryption.md5.Get( context.Combine( bytesoneway, bytespasswordnoncetimertickhash ) ).Hash.ToLower();

					// Log on
					context.SendLogon( UserAccountMessage.iePasswordNonce.m_cNonceValue.Value, UserAccountMessage.iePasswordNonce.m_uc64TimerTick.Value, passwordnonceandtimertickhash );
				}
			}

			/// <summary>
			/// Enters the logged-on state, clears contacts so that the VoipClientContact messages
			/// that follow rebuild the list, and starts the keep-alive timer.
			/// </summary>
			internal override void LogonSuccess( CAccount context )
			{
				using (CLogTrace.FunctionEntry()) {
					// Change state
					context.state = StateLoggedOn.Instance;

					// Change state
					vccb.state.AccountState = Cynotor.Vccb.State.AccountStateEnum.SignedIn;

					// Clear remaining contacts we dont want to lose them for optimalization sake
					// If we would the message that contains 1 logged on contact will only have 1 logged on contact
					// we want to keep the other already existing logged on contacts
					if( vccb._iContacts != null )
						vccb._iContacts.ClearVoipClientContacts();

					// Started only after a successful logon; StopKeepAliveTimer runs on logoff and
					// disconnect.
					context.StartKeepAliveTimer();
				}
			}

			#endregion

		};

		/// <summary>
		/// Logged-on state: it adds incoming contacts, sends keep-alives and handles logoff or a
		/// lost connection.
		/// </summary>
		class StateLoggedOn : State
		{
			private static readonly StateLoggedOn _instance = new StateLoggedOn();
			internal static StateLoggedOn Instance { get { return _instance; } }

			#region Overrides

			/// <summary>
			/// Drops the session data but keeps the username, password hash and token, so the
			/// reconnect can log on again through StateLoggingOn.Connected.
			/// </summary>
			internal override void Disconnected( CAccount context )
			{
				using (CLogTrace.FunctionEntry()) {
					context.PhoneNrs.Clear();
					context.VoipInPhoneNr = "";
					context.Balance = null;
					context.CurrencySymbol = "€";
					context.StopKeepAliveTimer();

					// Restart connection
					vccb.connection.Start();

					// State is loggingon
					context.state	= StateLoggingOn.Instance;
					// Handlers stay attached, unlike the paths back to StateNull, because the
					// reconnect needs them.
					vccb.state.AccountState = Cynotor.Vccb.State.AccountStateEnum.SigningIn;
				}
			}

			/// <summary>
			/// Clears all credentials and session data, returns to logged off and cancels the
			/// connection; leaving StateLoggedOn also raises SignedOut and clears the contacts in
			/// the state setter.
			/// </summary>
			internal override void Logoff( CAccount context )
			{
				using (CLogTrace.FunctionEntry()) {
					// Reset info
					context._Username = "";
					context._PasswordHash = "";
					context._AccessToken = "";
					context._UserId = "";
					context.PhoneNrs.Clear();
					context.VoipInPhoneNr = "";
					context.Balance = null;
					context.CurrencySymbol = "€";

					// Back to null
					vccb.state.AccountState = Cynotor.Vccb.State.AccountStateEnum.Null;
					context.state = StateNull.Instance;
					context.RemoveEventHandlers();
					context.StopKeepAliveTimer();
					// Cancelled after the handlers are removed, so the resulting disconnect does
					// not reach StateLoggedOn.Disconnected and reconnect.
					vccb.connection.Cancel();
				}
			}

			// Just add or update contacts to alviza
			internal override void VoipClientContact( CAccount context, UserAccountMessage.VoipClientContact voipclientcontact )
			{
				// Contacts are added only while logged on and only when a contacts component
				// exists; repeated contacts are left to AddContact.
				using (CLogTrace.FunctionEntry()) {
					if( vccb._iContacts != null )
						vccb._iContacts.AddContact( voipclientcontact );
				}
			}

			/// <summary>
			/// Each timer expiry while logged on sends one keep-alive message.
			/// </summary>
			internal override void KeepAliveTimerFired( CAccount context )
			{
				using (CLogTrace.FunctionEntry()) {
					context.SendKeepAliveMessage();
				}
			}
			#endregion

		};

		/// <summary>
		/// Immutable set of five feature flags; the properties can only be set through the
		/// constructor.
		/// </summary>
		public class SupportedFeaturesReadonly
		{
			public bool VoipCall { get; private set; }
			public bool LocalAccess { get; private set; }
			public bool Phone2Phone { get; private set; }
			public bool SMS { get; private set; }
			public bool CallerId { get; private set; }

			public SupportedFeaturesReadonly( bool voipCall, bool localAccess, bool phone2Phone, bool sms, bool callerId )
			{
				VoipCall = voipCall;
				LocalAccess = localAccess;
				Phone2Phone = phone2Phone;
				SMS = sms;
				CallerId = callerId;
			}
		}

		/// <summary>
		/// Same five flags as SupportedFeaturesReadonly, copied into event args for
		/// SupportedFeaturesChanged.
		/// </summary>
		public class SupportedFeaturesEventArgs : EventArgs
		{
			public bool VoipCall { get; private set; }
			public bool LocalAccess { get; private set; }
			public bool Phone2Phone { get; private set; }
			public bool SMS { get; private set; }
			public bool CallerId { get; private set; }

			public SupportedFeaturesEventArgs( bool VoipCall, bool LocalAccess, bool Phone2Phone, bool SMS, bool CallerId )
			{
				this.VoipCall = VoipCall;
				this.LocalAccess = LocalAccess;
				this.Phone2Phone = Phone2Phone;
				this.SMS = SMS;
				this.CallerId = CallerId;
			}
		}

		/// <summary>
		/// Carries the public form of a transition, as produced by CAccount.Convert.
		/// </summary>
		public class StateChangedEventArgs : EventArgs
		{
			public StateChangedEventArgs( StateEnum oldState, StateEnum newState )
			{
				OldState = oldState;
				NewState = newState;
			}

			public StateEnum OldState { get; private set; }
			public StateEnum NewState { get; private set; }

			/// <summary>
			/// Convert produces only Null, SigningIn and SignedIn; Unknown appears as OldState in
			/// the replay sent to a new StateChanged subscriber.
			/// </summary>
			public enum StateEnum
			{
				Unknown = 0,
				Null = 1,
				Started = 2,
				SigningIn = 3,
				SignedIn = 4,
			}
		}

		/// <summary>
		/// Wraps the label list passed to ILabelQuery.Success for LabelInfoEvent subscribers.
		/// </summary>
		public class LabelInfoEventArgs : EventArgs
		{
			public Cynotor.Vccb.Labels.LabelList lstLabels;

			public LabelInfoEventArgs( Cynotor.Vccb.Labels.LabelList lst )
			{
				lstLabels = lst;
			}
		}

		/// <summary>
		/// Receives only the amount; the currency is read separately from CurrencySymbol.
		/// </summary>
		public delegate void BalanceChangedEvent( decimal balance );
		public delegate void LabelInfoEventHandler( object sender, CAccount.LabelInfoEventArgs e );
		public delegate void SignedInEventHandler( object sender, EventArgs e );
		public delegate void SigningInEventHandler( object sender, EventArgs e );
		public delegate void StateChangedEventHandler( object sender, CAccount.StateChangedEventArgs e );
		#endregion
	}
}
