/*
 * Holds the framework's start-up attributes in one process-wide instance and runs the start-up
 * sequence. InitCynotorFramework stores the name, instance and three version numbers and raises a
 * flag. It then calls Init, which sets the crypto library licence, seeds that library's random
 * generator and passes the stored values to cynotor.ng.Init. ExitCynotorFramework drops the
 * registered exception handler and calls cynotor.ng.Exit. The last-error text starts as "No error"
 * and is replaced only through SetLastError.
 */
using System;
using System.Linq;

namespace Cynotor
{
    sealed class CCynotor
    {


        // Implement singleton functionality
        static readonly CCynotor instance = new CCynotor();
        /// <summary>
        /// The static readonly field is built once by the type initializer, so every caller shares
        /// this instance.
        /// </summary>
        public static CCynotor Instance { get { return instance; } }


        private ICynotor _iCynotor = null;

        /// <summary>
        /// cynotor.InitParameters refers to this same object, so settings made there are the ones
        /// held here.
        /// </summary>
        internal cynotor.InitCynotorFrameworkParams _InitCynotorFrameworkParams = new cynotor.InitCynotorFrameworkParams();



        /// <summary>
        /// Chooses which ng.Init overload Init calls; once InitCynotorFramework sets it, nothing
        /// here resets it.
        /// </summary>
        private bool _ManualAttributesSet = false;

        private string _Name = null;
        private string _Instance = null;
        private int _Major = 0;
        private int _Minor = 0;
        private int _Build = 0;
        

        private CCynotor()
        {
        }

        
        ~CCynotor()
        {
        }


        /// <summary>
        /// Note:
        /// All settings and attributes must be set prior to this call
        /// </summary>
        internal bool InitCynotorFramework(string Name, string Instance, int Major, int Minor, int Build)
        {
            _ManualAttributesSet = true;

            _Name = Name;
            _Instance = Instance;
            _Major = Major;
            _Minor = Minor;
            _Build = Build;

            // The bool returned is whatever ng.Init returns.
            return Init();
        }



        internal void ExitCynotorFramework()
        {
            // Drops the handler given to SetUnhandledExceptionInterface before ng shuts down.
            _iCynotor = null;
            cynotor.ng.Exit();
        }




        public void SetUnhandledExceptionInterface(ICynotor iCynotor)
        {
            _iCynotor = iCynotor;
        }




        /// <summary>
        /// cynotor.SetInitError writes here through SetLastError.
        /// </summary>
        string _sLastError = "No error";


        /// <summary>
        /// Get last error from InitCynotorFramework() that failed.
        /// </summary>
        /// <returns></returns>
        public string GetLastError()
        {
            return _sLastError;
        }




        public void SetLastError(string sLastError)
        {
            _sLastError = sLastError;
        }








        private bool Init()
        {
            try
            {
                // Any exception from setting the licence is swallowed, so seeding and ng.Init
                // still run.
                SBUtils.__Global.SetLicenseKey("YOUR_SECUREBLACKBOX_LICENSE_KEY");
            }
            catch (System.Exception)
            {
            }
            // The crypto library's random generator: seeded here, at start, from the system.
            SBRandom.__Global.SBRndInit();



            // When the flag is set, the five stored values are passed to ng.Init.
            if (_ManualAttributesSet)
                return cynotor.ng.Init(_Name, _Instance, _Major, _Minor, _Build);
            else
                return cynotor.ng.Init();
        }










    }
}
