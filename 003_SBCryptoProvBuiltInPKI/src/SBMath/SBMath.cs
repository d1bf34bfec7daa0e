namespace SBMath
{
	public class Unit : __Global
	{

		public Unit()
		{
		}

	}

	public struct TRC4Random
	{
		public byte[] S;
		public int I;
		public int J;

		/// <summary>
		/// A struct's S starts out null, so Initialize must run before S is used.
		/// </summary>
		public void Initialize()
		{
			S = new byte[256];
		}
	}

	public struct TRC4RandomContext
	{
		public byte[] S;
		public int I;
		public int J;
		public bool RandomInit;

		public void Initialize()
		{
			S = new byte[256];
		}
	}

	public class EElMathException : System.Exception
	{

		public EElMathException()
		{
		}

		public EElMathException(System.String message) :
			base(message)
		{
		}

		public EElMathException(System.String message, System.Exception innerException) :
			base(message, innerException)
		{
		}
	}
	#pragma warning disable 1591

	public class TLInt 
	{
		public int Length;
		public bool Sign;
		public uint[] Digits=new uint[768]; // LongWord

	}

	#pragma warning restore 1591
}
