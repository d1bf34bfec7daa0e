namespace Cynotor.Vccb
{
	using System;
	using Windows.Devices.Geolocation;

	/// <summary>
	/// Provides information about the connection state.<br />
	/// </summary>
	public class State
	{
		/// <summary>
		/// Defines the connection state values.<br />
		/// </summary>
		public enum ConnectionStateEnum
		{
			/// <summary>
			/// Initial value before any connection attempt.
			/// </summary>
			Null,
			Testing,
			Connecting,
			Connected
		}

		/// <summary>
		/// Defines the account state values.<br />
		/// </summary>
		public enum AccountStateEnum
		{
			/// <summary>
			/// Initial value before any sign-in attempt.
			/// </summary>
			Null,
			SigningIn,
			SignedIn
		}

		/// <summary>
		/// Persists the connection state.<br />
		/// </summary>
		private ConnectionStateEnum _ConnectionState;

		/// <summary>
		/// Propagates the connection state event.<br />
		/// </summary>
		public event EventHandler ConnectionStateChanged;

		/// <summary>
		/// Persists the account state.<br />
		/// </summary>
		private AccountStateEnum _AccountState;

		/// <summary>
		/// Propagates the account state event.<br />
		/// </summary>
		public event EventHandler AccountStateChanged;

		/// <summary>
		/// Initialiser of the State class.<br />
		/// </summary>
		internal State()
		{
			_AccountState = AccountStateEnum.Null;
			_ConnectionState = ConnectionStateEnum.Null;
		}

		/// <summary>
		/// Gets the connection state.<br />
		/// </summary>
		/// <value>
		/// ConnectionStateEnum containing the current connection state.<br />
		/// </value>
		/// <returns>
		/// ConnectionStateEnum containing the current connection state.<br />
		/// </returns>
		public ConnectionStateEnum ConnectionState
		{
			get { return _ConnectionState; }
			// Setting the same value again raises no event; listeners only see real transitions.
			internal set
			{
				if (_ConnectionState != value)
				{
					_ConnectionState = value;
					// The sender is null, so handlers must read the new value from this object
					// rather than from the sender.
					if (ConnectionStateChanged != null) ConnectionStateChanged(null, new EventArgs());
				}
			}
		}

		/// <summary>
		/// Gets the account state.<br />
		/// </summary>
		/// <value>
		/// AccountStateEnum containing the current account sign in state.<br />
		/// </value>
		/// <returns>
		/// AccountStateEnum containing the current account sign in state.<br />
		/// </returns>
		public AccountStateEnum AccountState
		{
			get { return _AccountState; }
			internal set
			{
				if (_AccountState != value)
				{
					_AccountState = value;
					// Raised after the field is updated, so handlers reading AccountState see the
					// new value.
					if (AccountStateChanged != null) AccountStateChanged(null, new EventArgs());
				}
			}
		}
	}
}
