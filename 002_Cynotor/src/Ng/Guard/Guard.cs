namespace Cynotor.Ng.Guard
{
    /// <summary>
    /// singleton class to handle errors and let messages send to programmer guard 
    /// </summary>
    public class Guard
    {
        public Guard()
        {
        }

        /// <summary>
        /// Returns the instance built by the static initializer below. It is never null once the
        /// type is initialized.
        /// </summary>
        public static Guard Instance
        {
            get 
            {
                return instance;
            }
        }

        private static readonly Guard instance = new Guard();

        /// <summary>
        /// Writes one fixed trace line and returns; no mail leaves this build.
        /// </summary>
        public void SendMailToProgrammer(string Description, params object[] args)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.Fcr, null, "SendMailToProgrammer"))
            {
                // Can't be implemented in the Windows 8 library
                cynotor.ng.logtrace.Trace("Not implemented in the Windows 8 framework");
            }
        }

        /// <summary>
        /// Traces under the same function name as the other overload, so their log entries look
        /// identical.
        /// </summary>
        public void SendMailToProgrammer(string sConcerningProcess, string Description, params object[] args)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.Fcr, null, "SendMailToProgrammer"))
            {
                // Can't be implemented in the Windows 8 library
                cynotor.ng.logtrace.Trace("Not implemented in the Windows 8 framework");
            }
        }

    }
}
