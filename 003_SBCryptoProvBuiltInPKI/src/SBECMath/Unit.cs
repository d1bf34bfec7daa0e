/*
 * Declares the unit class Unit and two exception types, EElECError and EElECMathError, both
 * derived from ESecureBlackboxError. Each exception forwards its three constructor shapes to the
 * matching base constructor and adds nothing else. The two differ from the base and from each
 * other only by type, so a catch block can tell them apart.
 */
#region Using directives

using System;

using System . Text;

using System . IO;

using SBUtils;

using System . Runtime . InteropServices;

#endregion Using directives
#pragma warning disable
namespace SBECMath
{
	#region Global
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit
		: __Global
	{
	}
	#endregion Global

	#region ExceptionClasses
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElECError
		: ESecureBlackboxError
	{
		public EElECError
			(
				System . String Message
			)
		: base(Message)
		{
		}

		/// <summary>
		/// Fake defaults to 0 and reaches the base constructor unchanged. No code here reads it.
		/// </summary>
		public EElECError
			(
				System . String Message,
				System . Int32 Code,
				System . Int32 Fake = 0
			)
		: base(Message, Code, Fake)
		{
		}

		public EElECError
			(
				System . String Message,
				System . Int32 Code,
				System . Boolean InsertCodeToErrorMessage,
				System . Int32 Fake = 0
			)
		: base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElECMathError
		: ESecureBlackboxError
	{
		public EElECMathError
			(
				System . String Message
			)
		: base(Message)
		{
		}

		public EElECMathError
			(
				System . String Message,
				System . Int32 Code,
				System . Int32 Fake = 0
			)
		: base(Message, Code, Fake)
		{
		}

		public EElECMathError
			(
				System . String Message,
				System . Int32 Code,
				System . Boolean InsertCodeToErrorMessage,
				System . Int32 Fake = 0
			)
		: base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}
	#endregion ExceptionClasses
}
