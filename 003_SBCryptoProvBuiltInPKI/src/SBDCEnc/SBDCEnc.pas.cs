/*
 * Builds a tree of nodes, each with a string name, a string value, "key=value" params and child
 * nodes, and hands the whole tree to an encoding object that writes it to or reads it from a
 * stream. The AddNode overloads turn integers, booleans, relative distinguished names and string
 * lists into string values and sub-nodes. The matching Read methods turn them back. SaveToStream
 * and LoadFromStream use the encoding passed in, or else the one kept in a static field by
 * SetDefaultDCEncoding. The base encoding class only throws, so a derived class must supply Encode
 * and Decode.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace SBDCEnc
{
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class __Global
	{
		internal const string SNotImplementedUseDerivedClasses = "Method not implemented. Use derived classes.";

		internal const string SBadBooleanValue = "Bad boolean value";

		internal const string SRequiredNodeNotFound = "Required node not found";

		internal const string SEncodingObjectNotFound = "Encoding object not found";

		/// <summary>
		/// Starts null, so LoadFromStream and SaveToStream called without an encoding throw until
		/// SetDefaultDCEncoding stores one.
		/// </summary>
		internal static TElDCEncoding G_DCDefaultEncoding = null;

		public static void SetDefaultDCEncoding(TElDCEncoding Value)
		{
			SBDCEnc.__Global.G_DCDefaultEncoding = Value;
		}
		
		public static TElDCEncoding GetDefaultDCEncoding()
		{
			TElDCEncoding result = SBDCEnc.__Global.G_DCDefaultEncoding;
			return result;
		}
		
		/// <summary>
		/// Takes entry 1 of BooleanStrings for true and entry 0 for false. ReadBoolean parses this
		/// text back, so a default round-trips only if those entries lower-case to "true" and
		/// "false".
		/// </summary>
		internal static string BooleanToStr(bool V)
		{
			string result = SBConstants.__Global.BooleanStrings[(!V) ? 0 : 1];
			return result;
		}
		
		/// <summary>
		/// The input is lower-cased first, so "TRUE" and "False" both parse. Any other text, such
		/// as "yes" or "1", raises EElDCEncodingError.
		/// </summary>
		internal static bool StrToBoolean(string S)
		{
			string Value = SBStrUtils.__Global.LowerCase(S);
			bool result;
			if (Value == "true")
			{
				result = true;
			}
			else
			{
				if (Value == "false")
				{
					result = false;
				}
				else
				{
					throw new EElDCEncodingError(SBDCEnc.__Global.SBadBooleanValue);
				}
			}
			return result;
		}
	}
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : SBDCEnc.__Global
	{
	}
	
	/// <summary>
	/// Encode and Decode only throw here, so saving or loading works only with a derived class that
	/// overrides them.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElDCEncoding : SBUtils.TSBDisposableBase
	{
		public virtual void Encode([In] TElDCNode Root, [In] Stream Stream)
		{
			throw new EElDCEncodingError(SBDCEnc.__Global.SNotImplementedUseDerivedClasses);
		}
		
		public virtual void Decode([In] TElDCNode Root, [In] Stream Stream, [In] int Count)
		{
			throw new EElDCEncodingError(SBDCEnc.__Global.SNotImplementedUseDerivedClasses);
		}
		
		public virtual string GetName()
		{
			string result = "Base";
			return result;
		}
		
		public virtual string GetDescription()
		{
			string result = "A prototype class for all DC encodings. Please do not use this class explicitly, use descendant classes instead.";
			return result;
		}
	}
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElDCNode : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Children in insertion order. Indexes returned by AddNode point into this list and shift
		/// down after RemoveNode.
		/// </summary>
		protected SBUtils.ArrayList FNodes;

		protected string FName;

		protected string FValue;

		protected SBStringList.TElStringList FParams;

		protected int GetNodeCount()
		{
			int result = FNodes.Count;
			return result;
		}
		
		protected TElDCEncoding GetDefaultEncoding()
		{
			TElDCEncoding result = SBDCEnc.__Global.GetDefaultDCEncoding();
			return result;
		}
		
		protected TElDCNode GetNode(int Index)
		{
			TElDCNode result = FNodes[Index] as TElDCNode;
			return result;
		}

		public TElDCNode() : base()
		{
			FName = SBStrUtils.__Global.EmptyString;
			FNodes = new SBUtils.ArrayList();
			FParams = new SBStringList.TElStringList();
			FValue = SBStrUtils.__Global.EmptyString;
		}
		
		/// <summary>
		/// Children are freed through Clear before FNodes is released, since Clear walks FNodes and
		/// would fail on the released list.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseString(ref FName);
			SBUtils.__Global.ReleaseString(ref FValue);
			this.Clear();
			object TempObj = FNodes;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FNodes = (SBUtils.ArrayList) TempObj;
			object TempObj1 = FParams;
			SBUtils.__Global.FreeAndNil(ref TempObj1);
			FParams = (SBStringList.TElStringList) TempObj1;
			base.Destroy();
		}
		
		/// <summary>
		/// Appends a child with an empty name and value and returns its index, which the overloads
		/// below use to fill it in.
		/// </summary>
		public int AddNode()
		{
			int result = FNodes.Add(new TElDCNode());
			return result;
		}
		
		public int AddNode(string Name, string Value)
		{
			int result;
			int i;
			i = this.AddNode();
			this[i].Name = Name;
			this[i].Value = Value;
			result = i;
			return result;
		}
		
		/// <summary>
		/// Stores the number as decimal text, so 42 becomes "42"; ReadInteger parses it back with
		/// StrToInt.
		/// </summary>
		public int AddNode(string Name, int Value)
		{
			int result;
			int i;
			i = this.AddNode();
			this[i].Name = Name;
			this[i].Value = SBStrUtils.__Global.IntToStr(Value);
			result = i;
			return result;
		}
		
		public int AddNode(string Name, bool Value)
		{
			int result;
			int i;
			i = this.AddNode();
			this[i].Name = Name;
			this[i].Value = SBDCEnc.__Global.BooleanToStr(Value);
			result = i;
			return result;
		}
		
		/// <summary>
		/// Adds one child named Name with one grandchild per RDN entry. Each grandchild is named
		/// ElemName, carries "oid=" and "tag=" params and holds the entry's value as text. An RDN
		/// with two entries gives two grandchildren. An empty RDN gives a child with none. ReadRDN
		/// reads this layout back.
		/// </summary>
		public int AddNode(string Name, SBRDN.TElRelativeDistinguishedName Value, string ElemName)
		{
			int result;
			int i;
			int j;
			int Node;
			TElDCNode ElemNode;
			i = this.AddNode();
			this[i].Name = Name;
			for (j = 0; j <= Value.Count - 1; j++)
			{
				Node = this[i].AddNode();
				ElemNode = this[i][Node];
				ElemNode.Name = ElemName;
				ElemNode.Params.Add("oid=" + SBUtils.__Global.BinaryToString(Value.get_OIDs(j)));
				ElemNode.Params.Add("tag=" + SBStrUtils.__Global.IntToStr((int) Value.get_Tags(j)));
				ElemNode.Value = SBUtils.__Global.BinaryToString(Value[j]);
			}
			result = i;
			return result;
		}
		
		/// <summary>
		/// Same layout as the RDN overload but with values only: a list of three strings gives one
		/// child with three grandchildren, all named ElemName.
		/// </summary>
		public int AddNode(string Name, SBStringList.TElStringList Value, string ElemName)
		{
			int result;
			int i;
			int j;
			int Node;
			TElDCNode ElemNode;
			i = this.AddNode();
			this[i].Name = Name;
			for (j = 0; j <= Value.Count - 1; j++)
			{
				Node = this[i].AddNode();
				ElemNode = this[i][Node];
				ElemNode.Name = ElemName;
				ElemNode.Value = Value[j];
			}
			result = i;
			return result;
		}
		
		/// <summary>
		/// Every later index moves down by one, so indexes kept from AddNode become stale.
		/// </summary>
		public void RemoveNode(int Index)
		{
			(FNodes[Index] as TElDCNode).Free();
			FNodes.RemoveAt(Index);
		}
		
		public void Clear()
		{
			int i;
			for (i = 0; i <= FNodes.Count - 1; i++)
			{
				(FNodes[i] as TElDCNode).Free();
			}
			FNodes.Clear();
		}
		
		/// <summary>
		/// Searches direct children only. The first child whose name matches exactly, with case
		/// counted, wins, so later duplicates are never read.
		/// </summary>
		public string ReadString(string Name, string Default, bool RaiseExceptionIfNotFound)
		{
			string result;
			int i;
			string Buffer = default;
			bool WasSet;
			WasSet = false;
			for (i = 0; i <= this.NodeCount - 1; i++)
			{
				if (this[i].Name == Name)
				{
					Buffer = this[i].Value;
					WasSet = true;
					break;
				}
			}
			if (!WasSet)
			{
				if (RaiseExceptionIfNotFound)
				{
					throw new EElDCEncodingError(SBDCEnc.__Global.SRequiredNodeNotFound);
				}
				else
				{
					Buffer = Default;
				}
			}
			result = Buffer;
			return result;
		}
		
		/// <summary>
		/// The default also goes through text: Default 5 becomes "5" and is parsed back to 5 when
		/// no child matches.
		/// </summary>
		public int ReadInteger(string Name, int Default, bool RaiseExceptionIfNotFound)
		{
			int result;
			string S;
			S = this.ReadString(Name, SBStrUtils.__Global.IntToStr(Default), RaiseExceptionIfNotFound);
			result = SBStrUtils.__Global.StrToInt(S);
			return result;
		}
		
		public bool ReadBoolean(string Name, bool Default, bool RaiseExceptionIfNotFound)
		{
			bool result;
			string S;
			S = this.ReadString(Name, SBDCEnc.__Global.BooleanToStr(Default), RaiseExceptionIfNotFound);
			result = SBDCEnc.__Global.StrToBoolean(S);
			return result;
		}
		
		/// <summary>
		/// Reads only the first child named Name and appends its entries to Rdn without clearing
		/// it. Each param is split at its first '='. Only "oid" and "tag" are used. A missing oid
		/// gives an empty buffer, a missing or non-numeric tag gives 0, and the value is
		/// Base16-decoded.
		/// </summary>
		public void ReadRDN(string Name, SBRDN.TElRelativeDistinguishedName Rdn, bool RaiseExceptionIfNotFound)
		{
			int i;
			int j;
			int k;
			int l;
			bool WasSet = default;
			byte[] OID;
			byte[] Value;
			string Tag = default;
			TElDCNode Node;
			string ReadParam = default;
			string ReadParamValue = default;
			WasSet = false;
			for (i = 0; i <= this.NodeCount - 1; i++)
			{
				if (this[i].Name == Name)
				{
					WasSet = true;
					for (j = 0; j <= this[i].NodeCount - 1; j++)
					{
						// Reset for each entry so an oid or tag from the previous grandchild never
						// carries over.
						OID = SBUtils.__Global.EmptyBuffer();
						Tag = "";
						Node = this[i][j];
						for (k = 0; k <= Node.Params.Count - 1; k++)
						{
							l = Node.Params[k].IndexOf('=');
							ReadParam = Node.Params[k].Substring(0, l);
							ReadParamValue = Node.Params[k].Substring(l + 1);
							if (ReadParam == "oid")
							{
								OID = SBEncoding.__Global.Base16DecodeString(ReadParamValue);
							}
							else
							{
								if (ReadParam == "tag")
								{
									Tag = ReadParamValue;
								}
							}
						}
						Value = SBEncoding.__Global.Base16DecodeString(Node.Value);
						Rdn.Add(OID, Value, (byte) SBStrUtils.__Global.StrToIntDef(Tag, 0));
					}
					break;
				}
			}
			if (!WasSet)
			{
				if (RaiseExceptionIfNotFound)
				{
					throw new EElDCEncodingError(SBDCEnc.__Global.SRequiredNodeNotFound);
				}
			}
		}
		
		/// <summary>
		/// Appends grandchild values of the first matching child to Lst, keeping what Lst already
		/// held; grandchild names are not checked.
		/// </summary>
		public void ReadStringList(string Name, SBStringList.TElStringList Lst, bool RaiseExceptionIfNotFound)
		{
			int i;
			int j;
			bool WasSet;
			WasSet = false;
			for (i = 0; i <= this.NodeCount - 1; i++)
			{
				if (this[i].Name == Name)
				{
					for (j = 0; j <= this[i].NodeCount - 1; j++)
					{
						Lst.Add(this[i][j].Value);
					}
					WasSet = true;
					break;
				}
			}
			if (!WasSet)
			{
				if (RaiseExceptionIfNotFound)
				{
					throw new EElDCEncodingError(SBDCEnc.__Global.SRequiredNodeNotFound);
				}
			}	
		}
		
		/// <summary>
		/// A null Encoding falls back to the shared default. If that is null too, the error is
		/// raised before the stream is touched.
		/// </summary>
		public void LoadFromStream(Stream Stream, int Count, TElDCEncoding Encoding)
		{
			if (Encoding == null)
			{
				Encoding = this.GetDefaultEncoding();
			}
			if (Encoding == null)
			{
				throw new EElDCEncodingError(SBDCEnc.__Global.SEncodingObjectNotFound);
			}
			Encoding.Decode(this, Stream, Count);
		}
		
		public void SaveToStream(Stream Stream, TElDCEncoding Encoding)
		{
			if (Encoding == null)
			{
				Encoding = this.GetDefaultEncoding();
			}
			if (Encoding == null)
			{
				throw new EElDCEncodingError(SBDCEnc.__Global.SEncodingObjectNotFound);
			}
			Encoding.Encode(this, Stream);
		}
		
		[System.Runtime.CompilerServices.IndexerName("Nodes")]
		public TElDCNode this[int Index]
		{
			get
			{
				TElDCNode result = this.GetNode(Index);
				return result;
			}
		}

		public int NodeCount
		{
			get
			{
				int result = this.GetNodeCount();
				return result;
			}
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

		public string Value
		{
			get
			{
				return FValue;
			}
			set
			{
				FValue = value;
			}
		}

		/// <summary>
		/// Returns the live list with no setter, so callers add params directly, as the RDN
		/// overload of AddNode does.
		/// </summary>
		public SBStringList.TElStringList Params
		{
			get
			{
				return FParams;
			}
		}
	}

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class EElDCEncodingError : SBUtils.ESecureBlackboxError
	{
		public EElDCEncodingError(string Message) : base(Message)
		{
		}

		public EElDCEncodingError(string Message, int Code, int Fake = 0) : base(Message, Code, Fake)
		{
		}

		public EElDCEncodingError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}
}
