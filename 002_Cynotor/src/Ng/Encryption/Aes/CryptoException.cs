using System;

namespace Cynotor.Ng.Encryption.Aes
{
    /// <summary>
    /// Exception raised when an encryption operation fails.
    /// </summary>
    public class CryptoException : Exception
    {
        #region Constructors and Destructors

        /// <summary>Constructor that takes an error message.</summary>
        /// <param name="message">Error message.</param>
        public CryptoException(string message)
            : base(message)
        {
        }

        #endregion

        /// <summary>
        /// Keeps the underlying failure as InnerException; the one-argument form leaves it null.
        /// </summary>
        public CryptoException(string message, Exception ex) :
            base(message, ex)
        {

        }
    }
}
