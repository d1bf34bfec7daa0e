/*
 * Static entry point that owns the library's singletons and starts and stops it. The static
 * constructor, under the cynotor.ng.synchronization lock, creates the state, connection, account,
 * debug and extensions objects once. Either Start overload records the application name and
 * version and keeps the host's interfaces in internal static fields. It then initialises the
 * connection with the server address, followed by the audio extension. Cancel stops audio capture
 * and rendering and logs the account off.
 */
namespace Cynotor.Vccb
{
    using Cynotor.Ng;
    using Cynotor.Vccb.Account.Profile;
    using VoipCommonCodeBase.Extendable;

    public class vccb
    {
        internal static IMisc _iMisc;
        internal static IStorage _iStorage;
        internal static IVisual _iVisual;
        internal static IContacts _iContacts;
        internal static Cynotor.Ng.Connections.Vtp.ISettings _iVtpSettings;
        

        static vccb()
        {
            // Holding the shared lock keeps this creation from interleaving with other code that
            // takes the same lock.
            lock (cynotor.ng.synchronization)
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, ".cctor"))
                {
                    state = new State();
                    connection = new Connection();
                    account = new CAccount();
                    debug = new Debug();
                    extensions = new Extensions();
                }
            }
        }

        public enum EVCCBVersion
        {
            VersionMax = 1,
            VersionMin = 4
        }

        /// <summary>
        /// This overload takes the application name and version from cynotor.ng, and it leaves the
        /// error-server statistics setting unchanged.
        /// </summary>
        public static void Start(string sConnectionServerAddress, IMisc iMisc, IStorage iStorage, IVisual iVisual, IContacts iContacts, Cynotor.Ng.Connections.Vtp.ISettings iVtpSettings)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Start"))
            {
                vccb.ApplicationName = cynotor.ng.ApplicationName;
                vccb.ApplicationMajorVersion = cynotor.ng.ApplicationMajorVersion;
                vccb.ApplicationMinorVersion = cynotor.ng.ApplicationMinorVersion;
                vccb.ApplicationBuildNumber = cynotor.ng.ApplicationBuildNumber;

                _iMisc = iMisc;
                _iStorage = iStorage;
                _iVisual = iVisual;
                _iContacts = iContacts;
                _iVtpSettings = iVtpSettings;

                // The connection is initialised only after the interfaces are stored, and before
                // audio.
                connection.Init(sConnectionServerAddress);

                extensions.audio.Init();
            }
        }

        public static void Start(string sConnectionServerAddress, IMisc iMisc, IStorage iStorage, IVisual iVisual, IContacts iContacts, Cynotor.Ng.Connections.Vtp.ISettings iVtpSettings, bool SendErrorServerStatistics, string ApplicationName, int ApplicationMajorVersion, int ApplicationMinorVersion, int ApplicationBuildNumber)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "Start"))
            {
                // Only this overload changes the error-server statistics setting, and it does so
                // before anything else.
                ErrorServerInfo.Instance.SendStatistics = SendErrorServerStatistics;

                vccb.ApplicationName = ApplicationName;
                vccb.ApplicationMajorVersion = ApplicationMajorVersion;
                vccb.ApplicationMinorVersion = ApplicationMinorVersion;
                vccb.ApplicationBuildNumber = ApplicationBuildNumber;

                _iMisc = iMisc;
                _iStorage = iStorage;
                _iVisual = iVisual;
                _iContacts = iContacts;
                _iVtpSettings = iVtpSettings;

                connection.Init(sConnectionServerAddress);

                extensions.audio.Init();
            }
        }

        public static void Cancel()
        {
            // Audio is stopped before logoff, and audio is skipped entirely when extensions.audio
            // is null.
            if (extensions.audio != null)
            {
                extensions.audio.StopCapture();
                extensions.audio.StopRender();
            }

            account.Logoff();
        }

        /// <summary>
        /// Set once by the static constructor; the private setter means no other class can replace
        /// it.
        /// </summary>
        public static State state
        {
            get;
            private set;
        }

        public static Connection connection
        {
            get;
            private set;
        }

        public static CAccount account
        {
            get;
            private set;
        }

        public static Debug debug
        {
            get;
            private set;
        }

        public static Extensions extensions
        {
            get;
            private set;
        }

        public static string ApplicationName
        {
            get;
            private set;
        }

        public static int ApplicationMajorVersion
        {
            get;
            private set;
        }

        public static int ApplicationMinorVersion
        {
            get;
            private set;
        }

        public static int ApplicationBuildNumber
        {
            get;
            private set;
        }
        
        /// <summary>
        /// The minor number is padded to at least two digits and the build to three: major 1, minor
        /// 5, build 7 gives "1.05 build 007". Larger numbers are not cut, so minor 123 prints as
        /// 123.
        /// </summary>
        public static string ApplicationVersion
        {
            get
            {
                return string.Format("{0}.{1:D2} build {2:D3}", 
                        ApplicationMajorVersion, ApplicationMinorVersion, ApplicationBuildNumber);
            }
        }
    }
}
