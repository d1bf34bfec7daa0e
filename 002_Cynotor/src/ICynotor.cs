/*
 * Declares the exception handler an application registers through
 * CNg.SetUnhandledExceptionInterface.
 */
using System;
using Cynotor.Ng.LogTrace;
namespace Cynotor
{
	public interface ICynotor
	{
		void ICynotorUnhandledException(Exception exception);
	}
}
