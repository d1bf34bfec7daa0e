/*
 * Holds one shared framework object whose fields take each subsystem's Instance, and starts and
 * stops those subsystems. Init records the application's name, instance and version, logs a
 * banner, then runs _Init. _Init starts the thread pool, log trace, DNS, both timer sets, fcr and
 * configuration, then connections, taking a separate lock on synchronization for each stage. A
 * failure stops what was already started, in reverse order. Exit does anything only after a full
 * start: it stops connections first and log trace and the thread pool last. Setting
 * ApplicationInstance also sets ApplicationInstanceNumber.
 */
using System;
using Cynotor.Ng.Synchronization1;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Timers;
using Cynotor.Ng.TimersV2;
using Cynotor.Ng.Safetickcount;
using Cynotor.Ng.Connections;
using Cynotor.Ng.Dependency;
using Cynotor.Ng.Guard;
using Cynotor.Ng.ThreadPool;
using Cynotor.Ng.MemQueue;
using Cynotor.Ng.Encryption;
using Cynotor.Ng.Dns;
using Cynotor.Ng.Configuration;
using Cynotor.Ng.Fcr;
using System.Threading;

namespace Cynotor.Ng
{
	public sealed class CNg
	{
		public CSynchronization synchronization = CSynchronization.Instance;
		[Obsolete("Please use TimersV2 - V1 will be removed in May 2013")]
		public Timers.CTimers timers = Timers.CTimers.Instance;
		public TimersV2.CTimers timersv2 = TimersV2.CTimers.Instance;
		public Config configuration = Config.Instance;
		public Connections.Connections connections = Connections.Connections.Instance;
		public CLogTrace logtrace = CLogTrace.Instance;
		public SafeTickCount safetickcount = SafeTickCount.Instance;
		public Dependency.Dependency dependency = Dependency.Dependency.Instance;
		public Guard.Guard guard = Guard.Guard.Instance;
		public MemQueue.MemQueue memqueue = MemQueue.MemQueue.Instance;
		public ThreadPool.ThreadPool threadpool = ThreadPool.ThreadPool.Instance;
		public Encryption.Encryption encryption = Encryption.Encryption.Instance;
		public Dns.Dns dns = Dns.Dns.Instance;
		
		public DnsV2.Dns dnsV2 = DnsV2.DnsImplementation.Instance;
		
		internal FcrControl fcr=FcrControl.Instance;
		/// <summary>
		/// Built once with the type and handed out by Instance, though the public constructor still
		/// lets other code build separate objects.
		/// </summary>
		private static readonly CNg instance=new CNg();
		internal static CNg Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// Starts unsignaled; an AutoResetEvent releases one waiter per Set and then resets itself.
		/// </summary>
		internal AutoResetEvent _evInitialConfigurationAvailable=new AutoResetEvent(false);
		/// <summary>
		/// Starts as an empty string, not null, so ApplicationInstance.Length can be read before
		/// any value is set.
		/// </summary>
		private string _ApplicationInstance="";
		public CNg()
		{
		}

		/// <summary>
		/// Framed banner lines are PaddLength+1 = 71 characters: each border is 71 stars, and
		/// PadString pads to 70 before adding the closing star.
		/// </summary>
		private const int PaddLength=70;
		private bool bFrameWorkInitialized=false;
		public string ApplicationName
		{
			get;
			internal set;
		}
		public string ApplicationVersion
		{
			get
			{
				// Major 3, minor 5 and build 7 give "3.05 build 007"; D2 and D3 pad with leading
				// zeros but never shorten a longer number.
				return string.Format("{0}.{1:D2} build {2:D3}", ApplicationMajorVersion,
					ApplicationMinorVersion, ApplicationBuildNumber);
			}
		}
		public string ApplicationInstance
		{
			get
			{
				return _ApplicationInstance;
			}
			internal set
			{
				// Goes through SetApplicationInstance so ApplicationInstanceNumber stays in step
				// with the stored text.
				SetApplicationInstance(value);
			}
		}
		public int ApplicationInstanceNumber
		{
			get;
			internal set;
		}
		public int ApplicationMajorVersion
		{
			get;
			internal set;
		}
		public int ApplicationMinorVersion
		{
			get;
			internal set;
		}
		public int ApplicationBuildNumber
		{
			get;
			internal set;
		}
		/// <summary>
		/// Holds the lock only while tracing; _Init runs after the lock is released and takes the
		/// lock again for each stage.
		/// </summary>
		internal bool Init()
		{
			lock (synchronization)
			{
				using(CLogTrace.FwFunctionEntry(Activity.General))
				{
					FetchProgramAttributes();
				}
			}

			return _Init();
		}
		/// <summary>
		/// Stores the caller's identity and version under the lock, then starts the framework;
		/// Instance must not be null because its setter lowercases it.
		/// </summary>
		internal bool Init(string Name, string Instance, int Major, int Minor, int Build)
		{
			lock (synchronization)
			{
				using(CLogTrace.FwFunctionEntry(Activity.General))
				{
					ApplicationName=Name;
					ApplicationInstance=Instance;
					ApplicationMajorVersion=Major;
					ApplicationMinorVersion=Minor;
					ApplicationBuildNumber=Build;
				}
			}
			return _Init();
		}

		/// <summary>
		/// Each component starts only if the one before it succeeded. On a failure, the components
		/// already started are stopped innermost first: for example, if timersv2.Init fails, Exit
		/// runs on timers, dns, logtrace and threadpool in that order.
		/// </summary>
		internal bool _Init_Step1()
		{
			using(CLogTrace.FwFunctionEntry(Activity.General))
			{
				if(threadpool.Init())
				{
					if(logtrace.Init())
					{
						if(dns.Init())
						{
							if (timers.Init())
							{
								if(timersv2.Init())
								{
									// fcr and configuration start last and their outcome is not
									// checked, so this step succeeds as soon as timersv2 is up.
									fcr.Init();
									configuration.Init();
									return true;
								}
								timers.Exit();
							}
							dns.Exit();
						}
						logtrace.Exit();
					}
					threadpool.Exit();
				}
			}
			return false;
		}
		internal void _Init_Step2()
		{
			using(CLogTrace.FwFunctionEntry(Activity.General))
			{
				// Reserved for port initialisation.
			}
		}
		internal bool _Init_Step3()
		{
			using (CLogTrace.FwFunctionEntry(Activity.General))
			{
				if(connections.Init())
				{
					// Exit checks this flag, so Exit stops nothing unless connections started.
					bFrameWorkInitialized=true;

					cynotor.ng.logtrace.Log(string.Empty.PadRight(PaddLength+1, '*'));
					cynotor.ng.logtrace.Log(PadString("C# NG Framework started"));
					cynotor.ng.logtrace.Log(string.Empty.PadRight(PaddLength+1, '*'));
					return true;
				}
			}
			return false;
		}
		private static string PadString(string Input)
		{
			// For example, "Starting C# NG Framework" becomes "* " plus the text (26 characters),
			// spaces up to 70, then "*". PadRight never cuts, so text longer than 68 characters
			// pushes the closing star past the frame.
			return("* "+Input).PadRight(PaddLength, ' ')+"*";
		}
		private static string PadString(string Input, params object[] Args)
		{
			return("* "+string.Format(Input, Args)).PadRight(PaddLength, ' ')+"*";
		}
		/// <summary>
		/// Logs the start banner, then runs the three stages, each under its own lock, so other
		/// holders of synchronization can run between stages.
		/// </summary>
		internal bool _Init()
		{
			lock (synchronization)
			{
				int AppNameLength=cynotor.ng.ApplicationName.Length;
				int AppInstanceLength=cynotor.ng.ApplicationInstance.Length;
				int AppVersionLength=cynotor.ng.ApplicationVersion.Length;
				cynotor.ng.logtrace.Log(string.Empty.PadRight(PaddLength+1, '*'));
				cynotor.ng.logtrace.Log(PadString("Starting C# NG Framework"));
				cynotor.ng.logtrace.Log(PadString(""));
				cynotor.ng.logtrace.Log(PadString("Application       : {0}[{1}]", cynotor.ng.ApplicationName, cynotor.ng.ApplicationInstance));
				cynotor.ng.logtrace.Log(PadString("App Version       : {0}", cynotor.ng.ApplicationVersion));
				cynotor.ng.logtrace.Log(string.Empty.PadRight(PaddLength+1, '*'));
			}

			lock (synchronization)
			{
				using(CLogTrace.FwFunctionEntry(Activity.General))
				{
					if(!_Init_Step1())
						return false;
				}
			}
			lock (synchronization)
			{
				using(CLogTrace.FwFunctionEntry(Activity.General))
				{
					_Init_Step2();
				}
			}
			lock (synchronization)
			{
				using(CLogTrace.FwFunctionEntry(Activity.General))
				{
					// connections is not stopped here because its own Init is the step that
					// failed.
					if (!_Init_Step3())
					{
						// Undo step 1 in reverse order so nothing stays running.
						configuration.Exit();
						fcr.Exit();
						timersv2.Exit();
						timers.Exit();
						dns.Exit();
						logtrace.Exit();
						threadpool.Exit();
						return false;
					}
				}
			}
			return true;
		}

		internal void Exit()
		{
			if(bFrameWorkInitialized)
			{
				// The border width matches the message: "*** Stopping NG Framework for " (30
				// characters) plus "[", "]", " v" and " ***" adds 38 to the three lengths. The
				// "Stopped" line is one character shorter, so it uses 37.
				int l2=cynotor.ng.ApplicationName.Length+cynotor.ng.ApplicationInstance.Length+cynotor.ng.ApplicationVersion.Length;
				using (Synchronization.Lock())
				{
					cynotor.ng.logtrace.Log(string.Empty.PadRight(l2+38, '*'));
					cynotor.ng.logtrace.Log("*** Stopping NG Framework for {0}[{1}] v{2} ***",
						cynotor.ng.ApplicationName, cynotor.ng.ApplicationInstance, cynotor.ng.ApplicationVersion);
					cynotor.ng.logtrace.Log(string.Empty.PadRight(l2 + 38, '*'));
				}


				// Cleared before anything is stopped, so a second call to Exit does nothing.
				bFrameWorkInitialized=false;
				// logtrace and threadpool are stopped last so the closing banner can still be
				// logged.
				connections.Exit();
				configuration.Exit();
				dns.Exit();

				fcr.Exit();
				timers.Exit();
				timersv2.Exit();
				using (Synchronization.Lock())
				{
					cynotor.ng.logtrace.Log(string.Empty.PadRight(l2+37, '*'));
					cynotor.ng.logtrace.Log("*** Stopped NG Framework for {0}[{1}] v{2} ***",
						cynotor.ng.ApplicationName, cynotor.ng.ApplicationInstance, cynotor.ng.ApplicationVersion);
					cynotor.ng.logtrace.Log(string.Empty.PadRight(l2 + 37, '*'));
				}
				logtrace.Exit();
				threadpool.Exit();
			}
		}

		/// <summary>
		/// Only traces the current application properties at level 0; it assigns none of them.
		/// </summary>
		internal void FetchProgramAttributes()
		{
			using(CLogTrace.FwFunctionEntry(Activity.General))
			{
				cynotor.ng.logtrace.TraceFunctionParameter(0, "ApplicationName          ", ApplicationName);
				cynotor.ng.logtrace.TraceFunctionParameter(0, "ApplicationInstance      ", ApplicationInstance);
				cynotor.ng.logtrace.TraceFunctionParameter(0, "ApplicationInstanceNumber", ApplicationInstanceNumber);
				cynotor.ng.logtrace.TraceFunctionParameter(0, "ApplicationVersion       ", ApplicationVersion);
			}
		}
        public void SetUnhandledExceptionInterface(ICynotor iCynotor)
        {
            CCynotor.Instance.SetUnhandledExceptionInterface(iCynotor);
        }

		/// <summary>
		/// Lowercases the value and uses the number if the text parses as an int, so "42" gives 42.
		/// Otherwise it adds up character codes, wrapping on overflow: "ab" and "AB" both give
		/// 97+98 = 195, and "" gives 0.
		/// </summary>
		private void SetApplicationInstance(string Value)
		{
			_ApplicationInstance=Value;
			int InstanceValue = 0;
			string applicationInstanceLowerCase=Value.ToLower();
			if (!int.TryParse(applicationInstanceLowerCase, out InstanceValue))
			{
				unchecked
				{
					foreach (char chr in applicationInstanceLowerCase)
					{
						InstanceValue += Convert.ToInt32(chr);
					}
				}
			}
			ApplicationInstanceNumber=InstanceValue;
		}
	}
}
