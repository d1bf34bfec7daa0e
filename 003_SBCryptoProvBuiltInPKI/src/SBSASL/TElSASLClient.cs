using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace SBSASL
{
	/// <summary>
	/// The client side of one SASL mechanism. The values a mechanism needs (user name, password,
	/// ...) are held by name through the indexer; ProcessChallenge answers each server challenge
	/// until the exchange is complete.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public abstract class TElSASLClient : SBUtils.TSBDisposableBase
	{
		private Dictionary<string, string> FValues;

		protected TElSASLClient() : base()
		{
			FValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		}

		public override void Destroy()
		{
			FValues.Clear();
			base.Destroy();
		}

		protected internal abstract bool GetComplete();

		protected internal abstract string GetMechanismName();

		public abstract void ProcessChallenge(byte[] Challenge, out byte[] Response);

		/// <summary>
		/// The value set under Name, or an empty string when none is set.
		/// </summary>
		protected string RequestValue(string Name)
		{
			return this[Name];
		}

		public string this[string Name]
		{
			get
			{
				string Result;
				if (!FValues.TryGetValue(Name, out Result))
					Result = "";
				return Result;
			}
			set
			{
				FValues[Name] = value;
			}
		}

		public virtual TElSASLClient.MetaClass GetMetaClass()
		{
			return TElSASLClient.MetaClass.fInstance;
		}

		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		public class MetaClass
		{
			static internal readonly MetaClass fInstance;

			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public MetaClass()
			{
			}

			public virtual Type ActualType
			{
				get { return typeof(TElSASLClient); }
			}

			public virtual Object @new()
			{
				throw new Exception("abstract method");
			}
		}
	}

	public class EElSASLError : SBUtils.ESecureBlackboxError
	{
		public EElSASLError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}
	}
}
