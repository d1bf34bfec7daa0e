/*
 * Defines the exception types for PKCS#5 code: EElPKCS5Error derives from ESecureBlackboxError,
 * and four subclasses narrow it to unsupported, internal, invalid-parameter and invalid-password
 * failures. Every constructor forwards its arguments unchanged to its base class, so catching
 * EElPKCS5Error also catches all four subclasses.
 */
namespace SBPKCS5 {
using SBSHA1 = SBSHA;
using SBUtils;

	/// <summary>
	/// Root of this hierarchy; a handler for ESecureBlackboxError also receives these errors.
	/// </summary>
	public class EElPKCS5Error:SBUtils.ESecureBlackboxError {
		public EElPKCS5Error(string Message) : base(Message) {}
		/// <summary>
		/// The Code overloads pass Code, Fake and the optional InsertCodeToErrorMessage flag
		/// straight to ESecureBlackboxError, which decides how they are used.
		/// </summary>
		public EElPKCS5Error(string Message, int Code, int Fake = 0) : 
			base(Message,Code,Fake) {}
		public EElPKCS5Error(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : 
			base(Message,Code,InsertCodeToErrorMessage,Fake) {}
	}

	public class EElPKCS5UnsupportedError:EElPKCS5Error {
		public EElPKCS5UnsupportedError(string Message) : base(Message) {}
		public EElPKCS5UnsupportedError(string Message, int Code, int Fake = 0) : 
			base(Message,Code,Fake) {}
		public EElPKCS5UnsupportedError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : 
			base(Message,Code,InsertCodeToErrorMessage,Fake) {}
	}

	public class EElPKCS5InternalError:EElPKCS5Error {
		public EElPKCS5InternalError(string Message) : base(Message) {}
		public EElPKCS5InternalError(string Message, int Code, int Fake = 0) : 
			base(Message,Code,Fake) {}
		public EElPKCS5InternalError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : 
			base(Message,Code,InsertCodeToErrorMessage,Fake) {}
	}

	public class EElPKCS5InvalidParameterError:EElPKCS5Error {
		public EElPKCS5InvalidParameterError(string Message) : base(Message) {}
		public EElPKCS5InvalidParameterError(string Message, int Code, int Fake = 0) : 
			base(Message,Code,Fake) {}
		public EElPKCS5InvalidParameterError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : 
			base(Message,Code,InsertCodeToErrorMessage,Fake) {}
	}

	public class EElPKCS5InvalidPasswordError:EElPKCS5Error {
		public EElPKCS5InvalidPasswordError(string Message) : base(Message) {}
		public EElPKCS5InvalidPasswordError(string Message, int Code, int Fake = 0) : 
			base(Message,Code,Fake) {}
		public EElPKCS5InvalidPasswordError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : 
			base(Message,Code,InsertCodeToErrorMessage,Fake) {}
	}
}
