using System.Runtime.InteropServices;

using SBECMath;

namespace SBECCommon {
    /// <summary>
    /// The exception raised on elliptic curve point compression errors.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class EElECPointCompressionError : EElECError
    {
        /// <summary>
        /// Initializes the exception object.
        /// </summary>
        /// <param name="Message">The message text.</param>
        public EElECPointCompressionError(string Message)
            : base(Message)
        {
        }

        /// <summary>
        /// Initializes the exception object.
        /// </summary>
        /// <param name="Message">The message text.</param>
        /// <param name="Code">The error code.</param>
        /// <param name="Fake">The parameter is not used.</param>
        public EElECPointCompressionError(string Message, int Code, int Fake = 0)
            : base(Message, Code, Fake)
        {
        }

        /// <summary>
        /// Initializes the exception object.
        /// </summary>
        /// <param name="Message">The message text.</param>
        /// <param name="Code">The error code.</param>
        /// <param name="InsertCodeToErrorMessage">Inserts the code text representation into the message.</param>
        /// <param name="Fake">The parameter is not used.</param>
        public EElECPointCompressionError(string Message, int Code, bool InsertCodeToErrorMessage,
            int Fake = 0)
            : base(Message, Code, InsertCodeToErrorMessage, Fake)
        {
        }
    }
}
