using System;
using System.Runtime.InteropServices;

namespace SBBzip2Utils
{
	/// <summary>
	/// An index outside the bounds of one of the unit's checked arrays (Delphi's range error).
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class ERangeError : Exception
	{
		public ERangeError(string message) : base(message)
		{
		}
	}
}
