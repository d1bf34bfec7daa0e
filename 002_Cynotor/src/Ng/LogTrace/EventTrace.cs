namespace Cynotor.Ng.LogTrace
{
	/* Only add items to this enum, and only at the end, 
	 * insertion or deletion would invalidate the numbers
	 * that external resouses identifies activities with */
	public enum Activity
	{
		/// <summary>
		/// Values are fixed numbers and gaps are allowed. 102 is unused, so ConfiguredConnection
		/// stays 103.
		/// </summary>
		General=0,			// Default entry is for function entry/exit that has not added.
		Timers=1,           // Functions within the Timers environment
		Udp=2,              // Functions within the UDP environment
		TcpClient=3,        // Functions within the Tcp Client
		TcpConnection=4,    // Functions within the Tcp Connection
		SslClient=5,        // Functions within the Ssl Client
		SslConnection=6,    // Functions within the Ssl Connection
		Fcr=7,				// Fcr Control and Command
		Portal=8,			// NPortal
		StreamDecoder=9,	// StreamDecoder
		Dependency=10,		// Dependency
		ConnectionWatchdog=11,	// Watchdog in the connection
		VersionServer=12,	// Version Server
		Config=13,				// Type Safe Configuration
		Database=14,			// Type Safe Database Access
		MsMQ=15,				// Microsoft Message Queue Access
		TcpServer=16,			// Tcp Listen Socket/Accept Socket
		SureStore=17,			// Ng Framework SureStore Support
		SureStoreClient=18,		// SureStore Client
		SureStoreServer=19,		// SureStore Server
		StepControl=20,			// Step Control
		Mirror=21,				// Mirror Server
		MirrorDatabase=22,		// Mirror Database
		Cache=23,				// Cache
		MirrorRecovery=24,		// Mirror Recovery
		StepControlGetWork=25,	// Step Control GetWork
		Velocity=26,			// Velocity counters    - Not public -
		HttpPost=27,			// Http Post support
		HttpGet=28,				// Http Get support
		HttpServer=29,			// Http Server support
		Vtp=30,					// Vtp Communication

		/// <summary>
		/// Jump to 100 starts a separate block; the 0 to 30 block can grow without clashing.
		/// </summary>
		ThreadPool=100,     // Functions within the ThreadPool environment
		Dns=101,			    // Functions within the DNS API
		ConfiguredConnection=103,	// Functions within the Configured Connection

		SslServer=104,                  // Ssl server - SSL Tunnel
		Synchronization=105,            // Synchronization
		EventAnalysis=106,              // Event Analysis API

		/// <summary>
		/// Wrapper activities start at 200.
		/// </summary>
		Couchbase=200,			// Couchbase Wrapper
	}

	/// <summary>
	/// Tells whether a log entry came from the application or the framework.
	/// </summary>
	public enum ApplicationPart
	{
		Application=1,
		Framework=2
	}
}
