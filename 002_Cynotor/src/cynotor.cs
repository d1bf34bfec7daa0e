using System;
using Cynotor.Ng;


public class cynotor
{
    // Implement singleton functionality
    public static CNg ng = CNg.Instance;

    /// <summary>
    /// On WindowsPhone there is no public way to detect emulator
    /// and this vaariable is per default set to false, but can be set
    /// externaslly.
    /// 
    /// There is currently no way to detect that the program runs on
    /// emulator, so it must be set externally (8.1).
    /// </summary>
    public static bool WindowsPhoneEmulator = false;

    public static void DebugBreak()
    {
    }



    /// <summary>
    /// Static front door to the CCynotor singleton; the result is that of ng.Init.
    /// </summary>
    public static bool InitCynotorFramework(string Name, string Instance, int Major, int Minor, int Build)
    {
        return Cynotor.CCynotor.Instance.InitCynotorFramework(Name, Instance, Major, Minor, Build);
    }

    public static void ExitCynotorFramework()
    {
        Cynotor.CCynotor.Instance.ExitCynotorFramework();
    }







    /// <summary>
    /// Stores the text that GetLastError later returns to the application.
    /// </summary>
    internal static void SetInitError(string sError)
    {
        Cynotor.CCynotor.Instance.SetLastError(sError);
    }





    /// <summary>
    /// This is the same object as the singleton's _InitCynotorFrameworkParams, so settings made
    /// here are the ones the framework reads.
    /// </summary>
    public static InitCynotorFrameworkParams InitParameters = Cynotor.CCynotor.Instance._InitCynotorFrameworkParams;
    


    /// <summary>
    /// The setters are public but the getters are internal, so an application can set these values
    /// and only the framework can read them back.
    /// </summary>
    public class InitCynotorFrameworkParams
    {

        public InitCynotorFrameworkParams()
        {
            Environment = EEnvironment.eAutomatic;

            TraceNothingOnEndOfEventBlock = false;
            // The default dumps 500 trace lines when a fatal exception occurs.
            NrOfTraceLinesToDumpOnFatalException = 500;

            // Null means no application-specific activity enum type is registered.
            ApplicationTraceActivityEnumType = null;
        }


        public EEnvironment Environment { internal get; set; }

            
        public bool TraceNothingOnEndOfEventBlock { internal get; set; }

        public int NrOfTraceLinesToDumpOnFatalException { internal get; set; }

        public System.Type ApplicationTraceActivityEnumType { internal get; set; }

        
    }






    public enum EEnvironment
    {
        eAutomatic,
        eProduction,
        eTest
    }








}
