using System;

namespace Cynotor.Ng.Encryption.AesV2
{
    /// <summary>
    /// Exception raised when an encryption operation fails.
    /// </summary>
    public class CryptoException : Exception
    {
        #region Public Methods and Operators

        /// <summary>Constructor that takes an error message.</summary>
        /// <param name="message">Error message.</param>
        /// <param name="InputString">The input string attempted to be encrypted when the error.</param>
        public CryptoException(
            string message,
            Exception ex,
            string InputString = null,
            string Key = null,
            string IV = null) : base(message, ex)
        {
            // InputString, Key and IV default to null, so callers may omit any of them. The inner
            // exception becomes InnerException, and only this constructor sets the properties.
            this.InputString = InputString;
            this.Key = Key;
            this.IV = IV;
        }

        #endregion

        #region Public Properties

        /// <summary> The input string attempted to be encrypted when the error occurred.. </summary>
        public string InputString { get; private set; }

        /// <summary>
        /// The Key attempted to use for encryption when the error occurred..
        /// </summary>
        public string Key { get; private set; }

        /// <summary>
        /// The IV attempted to use for encryption when the error occurred.
        /// </summary>
        public string IV { get; private set; }

        #endregion
    }
}
