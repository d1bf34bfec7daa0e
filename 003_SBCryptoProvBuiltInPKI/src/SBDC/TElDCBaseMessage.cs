using System;

using SBDCEnc;

namespace SBDC
{
	/// <summary>
	/// A message of the distributed-cryptography exchange. It is saved to a node as its type
	/// identifier ("MessageType", which the message factory matches), its name, then the fields
	/// of the descendant class (CustomSaveToNode).
	/// </summary>
	public class TElDCBaseMessage : SBUtils.TSBDisposableBase
	{
		public class MetaClass
		{
			internal static readonly TElDCBaseMessage.MetaClass fInstance;

			public MetaClass()
			{
			}

			public static TElDCBaseMessage.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public virtual Type ActualType
			{
				get
				{
					return typeof(TElDCBaseMessage);
				}
			}

			static MetaClass()
			{
				fInstance = new TElDCBaseMessage.MetaClass();
			}

			protected internal virtual string GetMessageTypeID()
			{
				return "Message.Base";
			}

			public virtual Object @new()
			{
				return new TElDCBaseMessage();
			}

			public virtual Object @new(TElDCBaseMessage OrigMessage)
			{
				return new TElDCBaseMessage(OrigMessage);
			}
		}

		protected string FName;

		protected virtual void CustomSaveToNode(TElDCNode Node)
		{
		}

		protected virtual void CustomLoadFromNode(TElDCNode Node)
		{
		}

		public TElDCBaseMessage() : base()
		{
			FName = "";
		}

		/// <summary>
		/// A message made in answer to OrigMessage carries its name.
		/// </summary>
		public TElDCBaseMessage(TElDCBaseMessage OrigMessage) : this()
		{
			if (OrigMessage != null)
				FName = OrigMessage.FName;
		}

		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			base.Destroy();
		}

		public virtual void Assign(TElDCBaseMessage Source)
		{
			FName = Source.FName;
		}

		public virtual TElDCBaseMessage Clone()
		{
			TElDCBaseMessage Result = new TElDCBaseMessage();
			Result.Assign(this);
			return Result;
		}

		public void SaveToNode(TElDCNode Node)
		{
			Node.AddNode("MessageType", GetMetaClass().GetMessageTypeID());
			Node.AddNode("Name", FName);
			CustomSaveToNode(Node);
		}

		public void LoadFromNode(TElDCNode Node)
		{
			FName = Node.ReadString("Name", "", false);
			CustomLoadFromNode(Node);
		}

		public virtual TElDCBaseMessage.MetaClass GetMetaClass()
		{
			return TElDCBaseMessage.MetaClass.fInstance;
		}

		public string Name
		{
			get
			{
				return FName;
			}

			set
			{
				FName = value;
			}
		}
	}

	/// <summary>
	/// What the message factory makes of a node whose message type it does not know.
	/// </summary>
	public class TElDCUnsupportedMessage : TElDCBaseMessage
	{
		new public class MetaClass : TElDCBaseMessage.MetaClass
		{
			internal static new readonly TElDCUnsupportedMessage.MetaClass fInstance;

			public MetaClass() : base()
			{
			}

			public static new TElDCUnsupportedMessage.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElDCUnsupportedMessage);
				}
			}

			static MetaClass()
			{
				fInstance = new TElDCUnsupportedMessage.MetaClass();
			}

			protected internal override string GetMessageTypeID()
			{
				return "Message.Unsupported";
			}

			public override Object @new()
			{
				return new TElDCUnsupportedMessage();
			}
		}

		public TElDCUnsupportedMessage() : base()
		{
		}

		public override void Assign(TElDCBaseMessage Source)
		{
			if (!((Source as TElDCUnsupportedMessage) != null))
				throw new EElDCMessageError("Bad object type");
			base.Assign(Source);
		}

		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage Result = new TElDCUnsupportedMessage();
			Result.Assign(this);
			return Result;
		}

		public override TElDCBaseMessage.MetaClass GetMetaClass()
		{
			return TElDCUnsupportedMessage.MetaClass.fInstance;
		}
	}

	/// <summary>
	/// A message reporting that an operation failed.
	/// </summary>
	public class TElDCErrorMessage : TElDCBaseMessage
	{
		new public class MetaClass : TElDCBaseMessage.MetaClass
		{
			internal static new readonly TElDCErrorMessage.MetaClass fInstance;

			public MetaClass() : base()
			{
			}

			public static new TElDCErrorMessage.MetaClass Instance
			{
				get
				{
					return fInstance;
				}
			}

			public override Type ActualType
			{
				get
				{
					return typeof(TElDCErrorMessage);
				}
			}

			static MetaClass()
			{
				fInstance = new TElDCErrorMessage.MetaClass();
			}

			protected internal override string GetMessageTypeID()
			{
				return "Message.Error";
			}

			public override Object @new()
			{
				return new TElDCErrorMessage();
			}
		}

		public TElDCErrorMessage() : base()
		{
		}

		public override void Assign(TElDCBaseMessage Source)
		{
			if (!((Source as TElDCErrorMessage) != null))
				throw new EElDCMessageError("Bad object type");
			base.Assign(Source);
		}

		public override TElDCBaseMessage Clone()
		{
			TElDCBaseMessage Result = new TElDCErrorMessage();
			Result.Assign(this);
			return Result;
		}

		public override TElDCBaseMessage.MetaClass GetMetaClass()
		{
			return TElDCErrorMessage.MetaClass.fInstance;
		}
	}

	public class __Global
	{
		public static string OperationTypeToStr(TSBDCOperation Operation)
		{
			return "Unknown";
		}

		/// <summary>
		/// Text naming no known operation gives dcUnknown.
		/// </summary>
		public static TSBDCOperation StrToOperationType(string S)
		{
			return TSBDCOperation.dcUnknown;
		}

		/// <summary>
		/// Runs when the library's version or owner data do not match; the licence is then
		/// checked again, which raises SBUtils.EElLicenseError as no valid key exists.
		/// </summary>
		public static void TickCounter()
		{
			SBUtils.__Global.CheckLicenseKey();
		}
	}
}
