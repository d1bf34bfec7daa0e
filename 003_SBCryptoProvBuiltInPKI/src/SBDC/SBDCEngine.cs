/*
 * Defines messages that are stored as node trees: an operation request, an operation response and
 * a batch. It also defines a factory that rebuilds the right message class from a node or stream,
 * and an async state container that persists a batch plus metadata. Each message class pairs with
 * a nested MetaClass singleton that reports its type ID and creates instances. The factory keeps a
 * list of these singletons and picks the one whose ID matches a node's MessageType value. A batch
 * nests its children under BatchElement nodes. An async state wraps its batch under RootMessage
 * and may nest another state under InnerState.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

using SBDCEnc;
using SBRDN;

namespace SBDC
{
/// <summary>
/// Request message carrying an operation kind, an ID, a source buffer, a hash algorithm buffer and
/// a flag. Both buffers are copied on set and on Assign, so callers keep control of the arrays they
/// pass in.
/// </summary>
public class TElDCOperationRequestMessage : TElDCBaseMessage
{
	new public class MetaClass : TElDCBaseMessage.MetaClass
	{
		/// <summary>
		/// Created once by the static constructor; Instance and GetMetaClass both return this same
		/// object.
		/// </summary>
		internal static readonly TElDCOperationRequestMessage.MetaClass fInstance;
		
		public MetaClass() : base()
		{
		}
		
		public static TElDCOperationRequestMessage.MetaClass Instance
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
				return typeof(TElDCOperationRequestMessage);
			}
		}
		
		static MetaClass()
		{
			fInstance = new TElDCOperationRequestMessage.MetaClass();
		}
		
		/// <summary>
		/// The factory matches this ID case-insensitively against a node's MessageType value to
		/// choose this class.
		/// </summary>
		protected internal override string GetMessageTypeID()
		{
			string Result;
			Result = "Message.OperationRequest";
			return Result;
		}
		
		public override Object @new()
		{
			return new TElDCOperationRequestMessage();
		}
		
		public override Object @new(TElDCBaseMessage OrigMessage)
		{
			return new TElDCOperationRequestMessage(OrigMessage);
		}
	}
	
	
	protected TSBDCOperation FOperation;
	protected string FOperationID;
	protected byte[] FSource;
	protected byte[] FHashAlgorithm;
	protected bool FIncludeKeysInResponse;
	/// <summary>
	/// Static shortcut returning the singleton's ID, so code without an instance can name this
	/// message type.
	/// </summary>
	protected internal new static string GetMessageTypeID()
	{
		string Result;
		Result = TElDCOperationRequestMessage.MetaClass.fInstance.GetMessageTypeID();
		return Result;
	}
	
	/// <summary>
	/// Writes the five fields as child nodes. The buffers are turned into text with BinaryToString,
	/// and CustomLoadFromNode reads them back with Base16DecodeString, so the two conversions must
	/// stay compatible.
	/// </summary>
	protected override void CustomSaveToNode(TElDCNode Node)
	{
		Node.AddNode ("Operation", __Global.OperationTypeToStr (FOperation));
		Node.AddNode ("OperationID", FOperationID);
		Node.AddNode ("Source", SBUtils.__Global.BinaryToString (FSource));
		Node.AddNode ("HashAlgorithm", SBUtils.__Global.BinaryToString (FHashAlgorithm));
		Node.AddNode ("IncludeKeys", FIncludeKeysInResponse);
	}
	
	protected override void CustomLoadFromNode(TElDCNode Node)
	{
		string S;
		// Missing fields fall back to the constructor defaults: Operation "Unknown", empty ID,
		// empty buffers and IncludeKeys true.
		S = Node.ReadString ("Operation", "Unknown", false);
		FOperation = __Global.StrToOperationType ((string) S);
		FOperationID = Node.ReadString ("OperationID", "", false);
		S = Node.ReadString ("Source", "", false);
		FSource = SBEncoding.__Global.Base16DecodeString (S);
		S = Node.ReadString ("HashAlgorithm", "", false);
		FHashAlgorithm = SBEncoding.__Global.Base16DecodeString (S);
		FIncludeKeysInResponse = Node.ReadBoolean ("IncludeKeys", true, false);
	}
	
	/// <summary>
	/// Stores a copy, so the caller changing V afterwards does not affect the message.
	/// </summary>
	protected void SetSource(byte[] V)
	{
		FSource = SBUtils.__Global.CloneBuffer (V);
	}
	
	protected void SetHashAlgorithm(byte[] V)
	{
		FHashAlgorithm = SBUtils.__Global.CloneBuffer (V);
	}
	
	public TElDCOperationRequestMessage() : base()
	{
		FOperation = TSBDCOperation.dcUnknown;
		FOperationID = "";
		FSource = SBUtils.__Global.EmptyBuffer ();
		FHashAlgorithm = SBUtils.__Global.EmptyBuffer ();
		FIncludeKeysInResponse = true;
	}
	
	public TElDCOperationRequestMessage(TElDCBaseMessage OrigMessage) : base(OrigMessage)
	{
		FOperation = TSBDCOperation.dcUnknown;
		FSource = SBUtils.__Global.EmptyBuffer ();
		FHashAlgorithm = SBUtils.__Global.EmptyBuffer ();
		FIncludeKeysInResponse = true;
	}
	
	/// <summary>
	/// Releases the string and both buffers before the base cleanup runs.
	/// </summary>
	public override void Destroy()
	{
		SBUtils.__Global.ReleaseString (ref FOperationID);
		SBUtils.__Global.ReleaseArrays (ref FSource, ref FHashAlgorithm);
		base.Destroy();
	}
	
	/// <summary>
	/// Accepts only a TElDCOperationRequestMessage or a subclass of it, and throws
	/// EElDCMessageError before anything is copied. Base fields are copied first, then the buffers
	/// are cloned, so the two messages share no arrays.
	/// </summary>
	public override void Assign(TElDCBaseMessage Source)
	{
		if (!((Source as TElDCOperationRequestMessage) != null))
			throw new EElDCMessageError("Bad object type");
		base.Assign((TElDCBaseMessage) Source);
		FOperation = (Source as TElDCOperationRequestMessage).FOperation;
		FOperationID = (Source as TElDCOperationRequestMessage).FOperationID;
		FSource = SBUtils.__Global.CloneBuffer ((Source as TElDCOperationRequestMessage).FSource);
		FHashAlgorithm = SBUtils.__Global.CloneBuffer ((Source as TElDCOperationRequestMessage).FHashAlgorithm);
		FIncludeKeysInResponse = (Source as TElDCOperationRequestMessage).FIncludeKeysInResponse;
	}
	
	/// <summary>
	/// Clone is a fresh instance filled by Assign, so its depth is whatever Assign copies.
	/// </summary>
	public override TElDCBaseMessage Clone()
	{
		TElDCBaseMessage Result;
		Result = new TElDCOperationRequestMessage ();
		Result.Assign (this);
		return Result;
	}
	
	public TSBDCOperation Operation
	{
		get
		{
			TSBDCOperation Result;
			Result = FOperation;
			return Result;
		}
		
		set
		{
			FOperation = value;
		}
	}
	
	public string OperationID
	{
		get
		{
			string Result;
			Result = FOperationID;
			return Result;
		}
		
		set
		{
			FOperationID = value;
		}
	}
	
	/// <summary>
	/// The getter hands out the stored array itself, so edits through it change the message; only
	/// the setter copies.
	/// </summary>
	public byte[] Source
	{
		get
		{
			byte[] Result;
			Result = FSource;
			return Result;
		}
		
		set
		{
			SetSource ((byte[]) value);
		}
	}
	
	public byte[] HashAlgorithm
	{
		get
		{
			byte[] Result;
			Result = FHashAlgorithm;
			return Result;
		}
		
		set
		{
			SetHashAlgorithm ((byte[]) value);
		}
	}
	
	public bool IncludeKeysInResponse
	{
		get
		{
			bool Result;
			Result = FIncludeKeysInResponse;
			return Result;
		}
		
		set
		{
			FIncludeKeysInResponse = value;
		}
	}
	
	/// <summary>
	/// Returns the shared singleton rather than a new metaclass object.
	/// </summary>
	public override TElDCBaseMessage.MetaClass GetMetaClass()
	{
		TElDCBaseMessage.MetaClass Result;
		Result = TElDCOperationRequestMessage.MetaClass.fInstance;
		return Result;
	}
}


/// <summary>
/// Response message holding the operation kind, a result buffer and an RDN of keys that the message
/// owns and frees in Destroy.
/// </summary>
public class TElDCOperationResponseMessage : TElDCBaseMessage
{
	new public class MetaClass : TElDCBaseMessage.MetaClass
	{
		internal static readonly TElDCOperationResponseMessage.MetaClass fInstance;
		
		public MetaClass() : base()
		{
		}
		
		public static TElDCOperationResponseMessage.MetaClass Instance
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
				return typeof(TElDCOperationResponseMessage);
			}
		}
		
		static MetaClass()
		{
			fInstance = new TElDCOperationResponseMessage.MetaClass();
		}
		
		protected internal override string GetMessageTypeID()
		{
			string Result;
			Result = "Message.OperationResponse";
			return Result;
		}
		
		public override Object @new()
		{
			return new TElDCOperationResponseMessage();
		}
		
		public override Object @new(TElDCBaseMessage OrigMessage)
		{
			return new TElDCOperationResponseMessage(OrigMessage);
		}
	}
	
	
	protected TSBDCOperation FOperation;
	protected byte[] FOperationResult;
	/// <summary>
	/// Created in both constructors and exposed read-only through KeysRDN. Callers fill it in
	/// place; they cannot replace it.
	/// </summary>
	protected TElRelativeDistinguishedName FKeysRDN;
	protected internal new static string GetMessageTypeID()
	{
		string Result;
		Result = TElDCOperationResponseMessage.MetaClass.fInstance.GetMessageTypeID();
		return Result;
	}
	
	protected override void CustomSaveToNode(TElDCNode Node)
	{
		Node.AddNode ("Operation", __Global.OperationTypeToStr (FOperation));
		Node.AddNode ("OperationResult", SBUtils.__Global.BinaryToString (FOperationResult));
		// Writes the RDN under "Keys" and names each entry "Key".
		Node.AddNode ("Keys", FKeysRDN, "Key");
	}
	
	protected override void CustomLoadFromNode(TElDCNode Node)
	{
		string S;
		S = Node.ReadString ("Operation", "Unknown", false);
		FOperation = __Global.StrToOperationType ((string) S);
		S = Node.ReadString ("OperationResult", "", false);
		FOperationResult = SBEncoding.__Global.Base16DecodeString (S);
		// Cleared first, so loading into a reused message replaces the keys instead of appending
		// to them.
		FKeysRDN.Clear();
		Node.ReadRDN ("Keys", FKeysRDN, false);
	}
	
	protected void SetOperationResult(byte[] V)
	{
		FOperationResult = SBUtils.__Global.CloneBuffer (V);
	}
	
	public TElDCOperationResponseMessage() : base()
	{
		FOperation = TSBDCOperation.dcUnknown;
		FOperationResult = SBUtils.__Global.EmptyBuffer ();
		FKeysRDN = new TElRelativeDistinguishedName();
	}
	
	public TElDCOperationResponseMessage(TElDCBaseMessage OrigMessage) : base(OrigMessage)
	{
		FOperation = TSBDCOperation.dcUnknown;
		FOperationResult = SBUtils.__Global.EmptyBuffer ();
		FKeysRDN = new TElRelativeDistinguishedName();
	}
	
	/// <summary>
	/// FreeAndNil takes an object by ref, so the field goes through a local and is written back,
	/// leaving FKeysRDN null afterwards.
	/// </summary>
	public override void Destroy()
	{
		object o;
		SBUtils.__Global.ReleaseArray (ref FOperationResult);
		o = (object) FKeysRDN;
		SBUtils.__Global.FreeAndNil (ref o);
		FKeysRDN = (TElRelativeDistinguishedName) o;
		base.Destroy();
	}
	
	public override void Assign(TElDCBaseMessage Source)
	{
		if (!((Source as TElDCOperationResponseMessage) != null))
			throw new EElDCMessageError("Bad object type");
		base.Assign((TElDCBaseMessage) Source);
		FOperation = (Source as TElDCOperationResponseMessage).FOperation;
		FOperationResult = SBUtils.__Global.CloneBuffer ((Source as TElDCOperationResponseMessage).FOperationResult);
		// Copies the RDN contents into this message's own object instead of sharing the source's
		// instance.
		FKeysRDN.Assign((Source as TElDCOperationResponseMessage).FKeysRDN);
	}
	
	public override TElDCBaseMessage Clone()
	{
		TElDCBaseMessage Result;
		Result = new TElDCOperationResponseMessage ();
		Result.Assign (this);
		return Result;
	}
	
	public TSBDCOperation Operation
	{
		get
		{
			TSBDCOperation Result;
			Result = FOperation;
			return Result;
		}
		
		set
		{
			FOperation = value;
		}
	}
	
	public byte[] OperationResult
	{
		get
		{
			byte[] Result;
			Result = FOperationResult;
			return Result;
		}
		
		set
		{
			SetOperationResult ((byte[]) value);
		}
	}
	
	public TElRelativeDistinguishedName KeysRDN
	{
		get
		{
			TElRelativeDistinguishedName Result;
			Result = FKeysRDN;
			return Result;
		}
	}
	
	public override TElDCBaseMessage.MetaClass GetMetaClass()
	{
		TElDCBaseMessage.MetaClass Result;
		Result = TElDCOperationResponseMessage.MetaClass.fInstance;
		return Result;
	}
}


/// <summary>
/// Ordered list of child messages owned by the batch: Clear, Remove and Destroy free the children
/// they drop.
/// </summary>
public class TElDCBatchMessage : TElDCBaseMessage
{
	new public class MetaClass : TElDCBaseMessage.MetaClass
	{
		internal static readonly TElDCBatchMessage.MetaClass fInstance;
		
		public MetaClass() : base()
		{
		}
		
		public static TElDCBatchMessage.MetaClass Instance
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
				return typeof(TElDCBatchMessage);
			}
		}
		
		static MetaClass()
		{
			fInstance = new TElDCBatchMessage.MetaClass();
		}
		
		protected internal override string GetMessageTypeID()
		{
			string Result;
			Result = "Message.Batch";
			return Result;
		}
		
		public override Object @new()
		{
			return new TElDCBatchMessage();
		}
		
		public override Object @new(TElDCBaseMessage OrigMessage)
		{
			return new TElDCBatchMessage(OrigMessage);
		}
	}
	
	
	protected SBUtils.ArrayList FMessages;
	protected internal new static string GetMessageTypeID()
	{
		string Result;
		Result = TElDCBatchMessage.MetaClass.fInstance.GetMessageTypeID();
		return Result;
	}
	
	/// <summary>
	/// Writes each child under its own "BatchElement" node in list order. With Count 0, stop is -1
	/// and the body is skipped. With Count 3, stop is 2 and Index runs 0, 1, 2.
	/// </summary>
	protected override void CustomSaveToNode(TElDCNode Node)
	{
		int Index;
		int I;
		Index = 0;
		{
			int stop = FMessages.Count - 1;
			if (Index <= stop)
				do 
				{
					I = Node.AddNode();
					Node[I].Name = "BatchElement";
					(FMessages[Index] as TElDCBaseMessage).SaveToNode(Node[I]);
					Index++;
				}
				while (Index != stop + 1);
		}
	}
	
	/// <summary>
	/// Frees the current children, then rebuilds them from child nodes whose name is exactly
	/// "BatchElement"; == is case-sensitive, and other children are skipped. A private factory is
	/// created per call and freed in finally, even if a child fails to load.
	/// </summary>
	protected override void CustomLoadFromNode(TElDCNode Node)
	{
		int Index;
		TElDCBaseMessage M;
		object o;
		Clear();
		TElDCMessageFactory Factory = new TElDCMessageFactory();
		try
		{
			Index = 0;
			{
				int stop = Node.NodeCount - 1;
				if (Index <= stop)
					do 
					{
						if (Node[Index].Name == "BatchElement")
						{
							// An unknown type ID yields a TElDCUnsupportedMessage rather than an
							// exception, so every BatchElement node still produces one entry.
							M = Factory.CreateInstance(Node[Index]);
							FMessages.Add(M);
						}
						Index++;
					}
					while (Index != stop + 1);
			}
		}
		finally
		{
			o = (object) Factory;
			SBUtils.__Global.FreeAndNil (ref o);
			Factory = (TElDCMessageFactory) o;
		}
	}
	
	protected TElDCBaseMessage GetMessage(int Index)
	{
		TElDCBaseMessage Result;
		// The as cast yields null for an item that is not a TElDCBaseMessage.
		Result = FMessages[Index] as TElDCBaseMessage;
		return Result;
	}
	
	protected int GetCount()
	{
		int Result;
		Result = FMessages.Count;
		return Result;
	}
	
	public TElDCBatchMessage() : base()
	{
		FMessages = new SBUtils.ArrayList();
	}
	
	public TElDCBatchMessage(TElDCBaseMessage OrigMessage) : base(OrigMessage)
	{
		FMessages = new SBUtils.ArrayList();
	}
	
	public override void Destroy()
	{
		object o;
		Clear();
		o = (object) FMessages;
		SBUtils.__Global.FreeAndNil (ref o);
		FMessages = (SBUtils.ArrayList) o;
		base.Destroy();
	}
	
	/// <summary>
	/// Throws for a non-batch source. Otherwise it rebuilds the list from clones of each source
	/// child, so the two batches share no message objects.
	/// </summary>
	public override void Assign(TElDCBaseMessage Source)
	{
		int I;
		if (!((Source as TElDCBatchMessage) != null))
			throw new EElDCMessageError("Bad object type");
		base.Assign((TElDCBaseMessage) Source);
		FMessages.Clear();
		I = 0;
		{
			int stop = (Source as TElDCBatchMessage).FMessages.Count - 1;
			if (I <= stop)
				do 
				{
					FMessages.Add(((Source as TElDCBatchMessage).FMessages[I] as TElDCBaseMessage).Clone());
					I++;
				}
				while (I != stop + 1);
		}
	}
	
	public override TElDCBaseMessage Clone()
	{
		TElDCBaseMessage Result;
		Result = new TElDCBatchMessage ();
		Result.Assign (this);
		return Result;
	}
	
	/// <summary>
	/// With CreateCopy true, the batch stores a clone and the caller keeps its message. With false,
	/// the batch keeps the caller's object and will free it in Clear, Remove or Destroy. Returns
	/// the index of the new item.
	/// </summary>
	public int Add(TElDCBaseMessage Message, bool CreateCopy)
	{
		int Result;
		TElDCBaseMessage LMsg;
		if (CreateCopy)
			LMsg = Message.Clone();
		else
			LMsg = Message;
		Result = FMessages.Add((object) LMsg);
		return Result;
	}
	
	/// <summary>
	/// Frees the message before unlisting it, so any reference the caller still holds points to a
	/// freed object.
	/// </summary>
	public void Remove(int Index)
	{
		(FMessages[Index] as TElDCBaseMessage).Free();
		FMessages.RemoveAt(Index);
	}
	
	/// <summary>
	/// Frees every child, then empties the list; CustomLoadFromNode and Destroy rely on this before
	/// reloading or tearing down.
	/// </summary>
	public void Clear()
	{
		int I;
		I = 0;
		{
			int stop = FMessages.Count - 1;
			if (I <= stop)
				do 
				{
					(FMessages[I] as TElDCBaseMessage).Free();
					I++;
				}
				while (I != stop + 1);
		}
		FMessages.Clear();
	}
	
	/// <summary>
	/// IndexerName exposes the indexer under the name Messages to other .NET languages.
	/// </summary>
	[System.Runtime.CompilerServices.IndexerName("Messages")]
	public TElDCBaseMessage this[int Index]
	{
		get
		{
			TElDCBaseMessage Result;
			Result = GetMessage(Index);
			return Result;
		}
	}
	
	public int Count
	{
		get
		{
			int Result;
			Result = GetCount();
			return Result;
		}
	}
	
	public override TElDCBaseMessage.MetaClass GetMetaClass()
	{
		TElDCBaseMessage.MetaClass Result;
		Result = TElDCBatchMessage.MetaClass.fInstance;
		return Result;
	}
}


/// <summary>
/// Maps message type IDs to metaclasses. Six classes are registered at construction, and
/// RegisterClass appends further ones.
/// </summary>
public class TElDCMessageFactory : SBUtils.TSBDisposableBase
{
	protected SBUtils.ArrayList FRegisteredClasses;
	protected void RegisterDefaultMessageClasses()
	{
        TElDCMessageFactory self = this;
		// Order matters: CreateInstance takes the first metaclass whose ID matches, so a later
		// class registered with the same ID is never chosen.
		self.RegisterClass(TElDCBaseMessage.MetaClass.Instance);
		self.RegisterClass((TElDCBaseMessage.MetaClass)(TElDCOperationRequestMessage.MetaClass.Instance as object));
		self.RegisterClass((TElDCBaseMessage.MetaClass)(TElDCOperationResponseMessage.MetaClass.Instance as object));
		self.RegisterClass((TElDCBaseMessage.MetaClass)(TElDCBatchMessage.MetaClass.Instance as object));
		self.RegisterClass((TElDCBaseMessage.MetaClass)(TElDCUnsupportedMessage.MetaClass.Instance as object));
		self.RegisterClass((TElDCBaseMessage.MetaClass)(TElDCErrorMessage.MetaClass.Instance as object));
	}
	
	public TElDCMessageFactory() : base()
	{
		TElDCMessageFactory self = this;
		FRegisteredClasses = new SBUtils.ArrayList();
		self.RegisterDefaultMessageClasses();
	}
	
	public override void Destroy()
	{
		object o;
		o = (object) FRegisteredClasses;
		SBUtils.__Global.FreeAndNil (ref o);
		FRegisteredClasses = (SBUtils.ArrayList) o;
		base.Destroy();
	}
	
	/// <summary>
	/// Parses the stream from offset 0 into a temporary node and builds the message from it. The
	/// node is freed in finally, even when parsing or loading throws.
	/// </summary>
	public TElDCBaseMessage CreateInstance(Stream Stream, TElDCEncoding Encoding)
	{
		TElDCBaseMessage Result;
		TElDCNode N;
		object o;
		TElDCMessageFactory self = this;
		N = new TElDCNode();
		try
		{
			N.LoadFromStream(Stream, 0, Encoding);
			Result = self.CreateInstance(N);
		}
		finally
		{
			o = (object) N;
			SBUtils.__Global.FreeAndNil (ref o);
			N = (TElDCNode) o;
		}

		return Result;
	}
	
	public TElDCBaseMessage CreateInstance(TElDCNode Node)
	{
		TElDCBaseMessage Result;
		string MT;
		int I;
		TElDCBaseMessage.MetaClass Cls;
		Result = null;
		MT = Node.ReadString("MessageType", "", true);
		I = 0;
		{
			int stop = FRegisteredClasses.Count - 1;
			if (I <= stop)
				do 
				{
					Cls = FRegisteredClasses[I] as TElDCBaseMessage.MetaClass;
					if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Cls.GetMessageTypeID()), SBStrUtils.__Global.LowerCase((string)  MT)) == 0)
					{
						Result = Cls.@new() as TElDCBaseMessage;
						Result.LoadFromNode((TElDCNode) Node);
						break;
					}
					I++;
				}
				while (I != stop + 1);
		}
		// With no match, the result is a new TElDCUnsupportedMessage that is not loaded from the
		// node.
		if (Result == null)
			Result = new TElDCUnsupportedMessage();

		return Result;
	}
	
	/// <summary>
	/// Appends without checking for duplicates; see the first-match rule in CreateInstance.
	/// </summary>
	public void RegisterClass(TElDCBaseMessage.MetaClass Cls)
	{
		FRegisteredClasses.Add((object) (object) Cls);
	}
}


/// <summary>
/// Persistable container for a message batch plus a state type, subtype list, generator text and
/// user bytes. It can also chain to an inner state, and FReleaseInnerState records whether this
/// object owns and frees that inner state.
/// </summary>
public class TElDCAsyncState : SBUtils.TSBDisposableBase
{
	protected TElDCBatchMessage FMessages;
	protected string FStateType;
	protected SBStringList.TElStringList FStateSubtypes;
	protected string FGenerator;
	protected byte[] FUserData;
	protected TElDCAsyncState FInnerState;
	protected bool FReleaseInnerState;
	/// <summary>
	/// Stores a copy made by CloneArray.
	/// </summary>
	protected void SetUserData(byte[] V)
	{
		FUserData = SBUtils.__Global.CloneArray (V);
	}
	
	public TElDCAsyncState() : base()
	{
		FMessages = new TElDCBatchMessage();
		FStateType = "State.Generic";
		FGenerator = "ZalreNo 11.0.250.0 (.NET edition)";
		FStateSubtypes = new SBStringList.TElStringList();
		FUserData = SBUtils.__Global.EmptyArray ();
		FInnerState = null;
		FReleaseInnerState = false;
	}
	
	/// <summary>
	/// Runs the parameterless constructor for the defaults, then attaches InnerState.
	/// ReleaseOnDestruction true hands ownership of it to this object.
	/// </summary>
	public TElDCAsyncState(TElDCAsyncState InnerState, bool ReleaseOnDestruction) : this ()
	{
		FInnerState = InnerState;
		FReleaseInnerState = ReleaseOnDestruction;
	}
	
	/// <summary>
	/// The inner state is freed only when owned; otherwise whoever supplied it stays responsible
	/// for it.
	/// </summary>
	public override void Destroy()
	{
		object o;
		SBUtils.__Global.ReleaseString (ref FStateType);
		SBUtils.__Global.ReleaseString (ref FGenerator);
		SBUtils.__Global.ReleaseArray (ref FUserData);
		o = (object) FMessages;
		SBUtils.__Global.FreeAndNil (ref o);
		FMessages = (TElDCBatchMessage) o;
		o = (object) FStateSubtypes;
		SBUtils.__Global.FreeAndNil (ref o);
		FStateSubtypes = (SBStringList.TElStringList) o;
		if (FReleaseInnerState)
		{
			o = (object) FInnerState;
			SBUtils.__Global.FreeAndNil (ref o);
			FInnerState = (TElDCAsyncState) o;
		}
		base.Destroy();
	}
	
	/// <summary>
	/// Writes children in the order Type, Subtypes, Generator, UserData, RootMessage, then
	/// InnerState when present. Nested states are saved recursively through this same method.
	/// </summary>
	public void SaveToNode(TElDCNode Node)
	{
		int I;
		if ((SBUtils.__Global.GetVersion() != 0) || (SBUtils.__Global.GetUserName() != SBUtils.__Global.GetCompanyName()))
			__Global.TickCounter();
		Node.AddNode("Type", (string)  FStateType);
		Node.AddNode("Subtypes", FStateSubtypes, "Subtype");
		Node.AddNode("Generator", (string)  FGenerator);
		Node.AddNode("UserData", SBUtils.__Global.BinaryToString (FUserData));
		I = Node.AddNode();
		Node[I].Name = "RootMessage";
		FMessages.SaveToNode(Node[I]);
		if (FInnerState != null)
		{
			I = Node.AddNode();
			Node[I].Name = "InnerState";
			FInnerState.SaveToNode(Node[I]);
		}
	}
	
	/// <summary>
	/// Names the root node before saving, because LoadFromNode rejects any other root name. The
	/// temporary node is freed in finally.
	/// </summary>
	public void SaveToStream(Stream Stream, TElDCEncoding Encoding)
	{
		TElDCNode N;
		object o;
		TElDCAsyncState self = this;
		N = new TElDCNode();
		try
		{
			N.Name = "ZalreNoAsyncState";
			self.SaveToNode((TElDCNode) N);
			N.SaveToStream(Stream, Encoding);
		}
		finally
		{
			o = (object) N;
			SBUtils.__Global.FreeAndNil (ref o);
			N = (TElDCNode) o;
		}

	}
	
	public void LoadFromNode(TElDCNode Node)
	{
		int I;
		object o;
		if ((SBUtils.__Global.GetVersion() != 0) || (SBUtils.__Global.GetUserName() != SBUtils.__Global.GetCompanyName()))
			__Global.TickCounter();
		// The root node name is compared case-insensitively, so a node named "ZALRENOASYNCSTATE"
		// loads too; any other name throws before a single field is touched, leaving this state
		// unchanged.
		if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node.Name), "zalrenoasyncstate") != 0)
			throw new EElDCAsyncStateError("Bad asynchronous state format");
		// Frees an owned inner state before reading, since a new one may be built below.
		if (FReleaseInnerState)
		{
			o = (object) FInnerState;
			SBUtils.__Global.FreeAndNil (ref o);
			FInnerState = (TElDCAsyncState) o;
		}
		// Missing values default to type "State.Generic" as in the constructor, an empty generator
		// and empty user data.
		FStateType = Node.ReadString("Type", "State.Generic", false);
		Node.ReadStringList("Subtypes", FStateSubtypes, false);
		FGenerator = Node.ReadString("Generator", "", false);
		FUserData = SBEncoding.__Global.Base16DecodeString(Node.ReadString("UserData", "", false));
		// Loads only the first child named RootMessage, in any case; later ones are ignored, and
		// with none the current batch is kept unchanged.
		I = 0;
		{
			int stop = Node.NodeCount - 1;
			if (I <= stop)
				do 
				{
					if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node[I].Name), "rootmessage") == 0)
					{
						FMessages.LoadFromNode((TElDCNode) Node[I]);
						break;
					}
					I++;
				}
				while (I != stop + 1);
		}
		// Likewise reads only the first InnerState child. It becomes a fresh state owned by this
		// one and loads recursively, so chains load as deep as the node tree goes.
		I = 0;
		{
			int stop = Node.NodeCount - 1;
			if (I <= stop)
				do 
				{
					if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase(Node[I].Name), "innerstate") == 0)
					{
						FInnerState = new TElDCAsyncState();
						FReleaseInnerState = true;
						FInnerState.LoadFromNode((TElDCNode) Node[I]);
						break;
					}
					I++;
				}
				while (I != stop + 1);
		}
	}
	
	/// <summary>
	/// Parses from offset 0 into a temporary node, loads from it, and frees the node in finally.
	/// </summary>
	public void LoadFromStream(Stream Stream, TElDCEncoding Encoding)
	{
		TElDCNode N;
		object o;
		TElDCAsyncState self = this;
		N = new TElDCNode();
		try
		{
			N.LoadFromStream(Stream, 0, Encoding);
			self.LoadFromNode((TElDCNode) N);
		}
		finally
		{
			o = (object) N;
			SBUtils.__Global.FreeAndNil (ref o);
			N = (TElDCNode) o;
		}

	}
	
	/// <summary>
	/// Case-insensitive linear search that stops at the first hit; an empty subtype list gives
	/// false.
	/// </summary>
	public bool SubtypePresent(string Subtype)
	{
		bool Result;
		int I;
		Result = false;
		I = 0;
		{
			int stop = FStateSubtypes.Count - 1;
			if (I <= stop)
				do 
				{
					if (SBUtils.__Global.CompareStr(SBStrUtils.__Global.LowerCase((string)  FStateSubtypes[I]), SBStrUtils.__Global.LowerCase((string)  Subtype)) == 0)
					{
						Result = true;
						break;
					}
					I++;
				}
				while (I != stop + 1);
		}
		return Result;
	}
	
	/// <summary>
	/// Compares the exact runtime type with MsgType.ActualType, so a subclass instance does not
	/// match its parent's metaclass. Returns the first match or null.
	/// </summary>
	public TElDCBaseMessage FindMessageByType(TElDCBaseMessage.MetaClass MsgType)
	{
		TElDCBaseMessage Result;
		int I;
		TElDCAsyncState self = this;
		Result = null;
		I = 0;
		{
			int stop = self.Messages.Count - 1;
			if (I <= stop)
				do 
				{
					if ((self.Messages[I] as object)?.GetType() == MsgType.ActualType)
					{
						Result = self.Messages[I];
						break;
					}
					I++;
				}
				while (I != stop + 1);
		}
		return Result;
	}
	
	/// <summary>
	/// Case-insensitive name comparison over the batch; returns the first match or null.
	/// </summary>
	public TElDCBaseMessage FindMessageByName(string Name)
	{
		TElDCBaseMessage Result;
		int I;
		TElDCAsyncState self = this;
		Result = null;
		I = 0;
		{
			int stop = self.Messages.Count - 1;
			if (I <= stop)
				do 
				{
					if (SBStrUtils.__Global.LowerCase((string)  self.Messages[I].Name) == SBStrUtils.__Global.LowerCase(Name))
					{
						Result = self.Messages[I];
						break;
					}
					I++;
				}
				while (I != stop + 1);
		}
		return Result;
	}
	
	/// <summary>
	/// The batch belongs to this state and is freed in Destroy; callers add messages to it rather
	/// than replacing it.
	/// </summary>
	public TElDCBatchMessage Messages
	{
		get
		{
			TElDCBatchMessage Result;
			Result = FMessages;
			return Result;
		}
	}
	
	public string StateType
	{
		get
		{
			string Result;
			Result = FStateType;
			return Result;
		}
		
		set
		{
			FStateType = value;
		}
	}
	
	public SBStringList.TElStringList StateSubtypes
	{
		get
		{
			SBStringList.TElStringList Result;
			Result = FStateSubtypes;
			return Result;
		}
	}
	
	public byte[] UserData
	{
		get
		{
			byte[] Result;
			Result = FUserData;
			return Result;
		}
		
		set
		{
			SetUserData((byte[]) value);
		}
	}
	
	/// <summary>
	/// Read-only: set by the constructor and overwritten by LoadFromNode.
	/// </summary>
	public string Generator
	{
		get
		{
			string Result;
			Result = FGenerator;
			return Result;
		}
	}
	
	/// <summary>
	/// Set by the constructor or by LoadFromNode; whether this state frees it follows
	/// FReleaseInnerState.
	/// </summary>
	public TElDCAsyncState InnerState
	{
		get
		{
			TElDCAsyncState Result;
			Result = FInnerState;
			return Result;
		}
	}
}


/// <summary>
/// Raised by the Assign overrides in this file when the source message has the wrong type.
/// </summary>
public class EElDCMessageError : SBUtils.EZalreNoError
{
	public EElDCMessageError(string Message) : base(Message)
	{
	}
	
	public EElDCMessageError(string Message, Int32 Code, Int32 Fake = 0) : base(Message, Code, Fake)
	{
	}
	
	public EElDCMessageError(string Message, Int32 Code, bool InsertCodeToErrorMessage, Int32 Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
	{
	}
}


/// <summary>
/// Raised by LoadFromNode when the root node has the wrong name.
/// </summary>
public class EElDCAsyncStateError : SBUtils.EZalreNoError
{
	public EElDCAsyncStateError(string Message) : base(Message)
	{
	}
	
	public EElDCAsyncStateError(string Message, Int32 Code, Int32 Fake = 0) : base(Message, Code, Fake)
	{
	}
	
	public EElDCAsyncStateError(string Message, Int32 Code, bool InsertCodeToErrorMessage, Int32 Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
	{
	}
}

}

namespace SBComprStream
{
/// <summary>
/// Holds two internal error-text constants for stream handling.
/// </summary>
public class __Global
{
	internal const string SNonZeroOffsetsNotSupported = "Non-zero offsets are not supported";
	internal const string SStreamNotReadable = "Stream does not support reading";
	
	public __Global()
	{
	}
}


/// <summary>
/// Empty subclass of __Global that adds no members.
/// </summary>
public class Unit : __Global
{
	public Unit()
	{
	}
}

}
