namespace SBASN1
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.InteropServices;
	using System.Reflection;
	using System.Resources;
	using System.Security;


	using SBASN1Tree;
	using SBConstants;
	using SBUtils;
	using static SBUtils.__Global;

	/// <summary>
	/// Represents an ASN.1 parser.
	/// </summary>
	/// <remarks>
	/// The component's primary task is to generate events based on encountered
	/// fields. Each event carries information on the parsed field, enabling developers to
	/// perform further processing of the underlying data.
	/// </remarks>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public partial class TElASN1Parser
	{
		// Private Fields

		private TSBASN1ReadEvent FOnRead;
		/// <summary>
		/// Occurs when the parser tries to read from the underlying stream.
		/// </summary>
		/// <remarks>
		/// Buffer receives the requested number of bytes. On input, Size holds the
		/// number of bytes to read; the handler may modify Size to reflect the actual
		/// number of returned bytes.
		/// </remarks>
		public event TSBASN1ReadEvent OnRead
		{
			add
			{
				// Delegate.Remove gives null once the last handler is removed, and DoRead checks
				// for that null.
				FOnRead = (TSBASN1ReadEvent)Delegate.Combine(FOnRead, value) as TSBASN1ReadEvent;
			}
			remove
			{
				FOnRead = (TSBASN1ReadEvent)Delegate.Remove(FOnRead, value) as TSBASN1ReadEvent;
			}
		}
		
		private TSBASN1TagEvent FOnTag;
		/// <summary>
		/// Occurs when a field has been parsed.
		/// </summary>
		/// <remarks>
		/// The Valid parameter should be set to False if the specified field is invalid.
		/// </remarks>
		public event TSBASN1TagEvent OnTag
		{
			add
			{
				FOnTag = (TSBASN1TagEvent)Delegate.Combine(FOnTag, value) as TSBASN1TagEvent;
			}
			remove
			{
				FOnTag = (TSBASN1TagEvent)Delegate.Remove(FOnTag, value) as TSBASN1TagEvent;
			}
		}
		
		private TSBASN1TagHeaderEvent FOnTagHeader;
		/// <summary>
		/// Occurs after successful read of an ASN.1 tag header from the
		/// sequence.
		/// </summary>
		public event TSBASN1TagHeaderEvent OnTagHeader
		{
			add
			{
				FOnTagHeader = (TSBASN1TagHeaderEvent)Delegate.Combine(FOnTagHeader, value) as TSBASN1TagHeaderEvent;
			}
			remove
			{
				FOnTagHeader = (TSBASN1TagHeaderEvent)Delegate.Remove(FOnTagHeader, value) as TSBASN1TagHeaderEvent;
			}
		}
		
		private TSBASN1SkipEvent FOnSkip;
		/// <summary>
		/// Occurs when the parser skips over data.
		/// </summary>
		/// <remarks>
		/// The handler should move the read cursor (i.e. the position from which
		/// Read() reads the next chunk of input data) Count bytes
		/// forward.
		/// </remarks>
		public event TSBASN1SkipEvent OnSkip
		{
			add
			{
				FOnSkip = (TSBASN1SkipEvent)Delegate.Combine(FOnSkip, value) as TSBASN1SkipEvent;
			}
			remove
			{
				FOnSkip = (TSBASN1SkipEvent)Delegate.Remove(FOnSkip, value) as TSBASN1SkipEvent;
			}
		}
		
		private long FReadSize;
		
		private bool FRaiseOnEOC;
		/// <summary>
		/// Controls component's behavior when encountering the <i>End of Contents</i> tag.
		/// </summary>
		public bool RaiseOnEOC
		{
			get
			{
				return FRaiseOnEOC;
			}
			set
			{
				FRaiseOnEOC = value;
			}
		}
		
		private long FMaxDataLength;
		/// <summary>
		/// Limits the maximum possible length of an ASN.1 content value.
		/// </summary>
		public long MaxDataLength
		{
			get
			{
				return FMaxDataLength;
			}
			set
			{
				FMaxDataLength = value;
			}
		}
		
		private int FMaxSimpleTagLength;
		/// <summary>
		/// Gets or sets the value of the MaxSimpleTagLength property.
		/// </summary>
		public int MaxSimpleTagLength
		{
			get
			{
				return FMaxSimpleTagLength;
			}
			set
			{
				FMaxSimpleTagLength = value;
			}
		}
		
		private int FCurrDepth;

		/// <summary>
		/// The read handler must return exactly Size bytes, and any other count throws. FReadSize
		/// adds up every byte read or skipped.
		/// </summary>
		protected void asn1Read(ref byte[] Data, int Size, int FromIndex = 0)
		{
			int ToRead = Size;
			DoRead(ref Data, ref ToRead);
			if (ToRead != Size)
				throw new EElASN1ReadError("Invalid ASN1 sequence");
			FReadSize += ToRead;
		}

		/// <summary>
		/// Reads Size bytes one at a time and stores them from Data[Size - 1] down to Data[0], so
		/// the stored order is the reverse of the input order. Data must hold at least Size bytes.
		/// </summary>
		protected void ReadRevertBytes(ref byte[] Data, int Size)
		{
			while (Size > 0)
			{
				int I;
				I = Size - 1;
				byte[] Value;
				Value = new byte[1];
				asn1Read(ref Value, 1, I);
				Data[I] = Value[0];
				Size--;
			}
		}

		/// <summary>
		/// Reads one variable-length number: each input byte gives 7 bits and a set high bit means
		/// another byte follows. The bits are repacked into 8-bit bytes in Tag, least significant
		/// byte first, and TagSize is set to the bytes kept. For example, input 0x81 0x00 (1*128 +
		/// 0 = 128) gives Tag[0] = 0x80 and TagSize = 1.
		/// </summary>
		protected void ReadRepackedBits(
				  byte[] Tag,
				  ref int TagSize,
				  int MaxTagSize,
				  bool Revert = true)
		{
			byte[] RTag;
			int I;
			int J;
			byte[] RRTag = null;
			{
				RTag = new byte[MaxTagSize];
				I = 0;
				int Rest;
				byte TagByte;
				int ByteCount;
				byte[] ReadBuf = null;
				ByteCount = 1;
				Rest = 8;
				do
				{
					ReadBuf = new byte[1];
					asn1Read(ref ReadBuf, 1);
					TagByte = ReadBuf[0];
					// Once Rest drops below 7, the new 7-bit group straddles two output bytes. Its
					// top bits are OR-ed into the current byte and the rest start the next one.
					// Rest grows by one for each extra input byte.
					if (Rest < 7)
					{
						RTag[I] |= (byte)((TagByte & 127) >> (7 - Rest));
						ByteCount++;
						I++;
						// Throws once the input needs more than MaxTagSize packed bytes, so RTag
						// and RRTag are never indexed past their length.
						if (ByteCount > MaxTagSize)
							throw new EElASN1Error("Tag size too large");
						Rest++;
					}
					else
						Rest -= 7;
					RTag[I] = (byte)((TagByte & 0x7F) << Rest);
				}
				while ((TagByte & 0x80) != 0);
				// The output order is the same either way. Revert only decides whether RRTag
				// writes straight into Tag or goes through a scratch buffer that is copied
				// afterwards.
				if (!Revert)
					RRTag = new byte[MaxTagSize];
				else
					RRTag = Tag;
				J = 0;
				TagSize = 1;
				// Walks RTag from its last filled byte back to the first, shifting by Rest so that
				// the output starts with the least significant byte.
				for (int K = 1; K <= ByteCount; K++)
				{
					if (TagSize > MaxTagSize)
						throw new EElASN1Error("Tag size too large");
					RRTag[J] = (byte)((uint)RTag[I] >> Rest);
					if (K < ByteCount)
					{
						I--;
						RRTag[J] |= (byte)(RTag[I] << (8 - Rest));
					}
					TagSize++;
					J++;
				}
				// Drops zero high-order bytes from the end but keeps at least one, so a value of
				// zero comes back as one byte with TagSize 1. The length test keeps J inside RRTag
				// when all MaxTagSize bytes are used.
				while ((J > 0) && ((J >= RRTag.Length) || (RRTag[J] == 0)))
				{
					J--;
					TagSize--;
				}
				if (!Revert)
					Move(RRTag, 0, Tag, 0, TagSize);
				ReleaseArray(ref RTag);
				ReleaseArray(ref ReadBuf);
			}
		}

		/// <summary>
		/// With no handler attached, Size is left unchanged and Buffer is not touched.
		/// </summary>
		protected void DoRead(ref byte[] Buffer, ref int Size)
		{
			if (FOnRead != null)
				FOnRead(this, Buffer, ref Size);
		}

		protected void DoTag(
				  short TagType,
				  bool TagConstrained,
				  byte[] Tag,
				  int TagSize,
				  long Size,
				  byte[] Data,
				  int BitRest,
				  ref bool Valid)
		{
			if (FOnTag != null)
				FOnTag(this, TagType, TagConstrained, Tag, TagSize, Size, Data, BitRest, ref Valid);
		}

		/// <summary>
		/// The skip handler must leave Count unchanged, and any change throws. FReadSize grows by
		/// the requested count.
		/// </summary>
		protected void asn1Skip(ref long Count)
		{
			long Saved;
			Saved = Count;
			if (FOnSkip != null)
				FOnSkip(this, ref Count);
			if (Saved != Count)
				throw new EElASN1ReadError("Invalid ASN1 sequence");
			FReadSize += Saved;
		}

		// Public Methods

		/// <summary>
		/// Performs the parsing operation.
		/// </summary>
		/// <remarks>
		/// <para>Parse controls the parser component and invokes the
		/// event handlers declared in previous stages.</para>
		/// <para>Parse is synchronous and returns when processing is finished.</para>
		/// </remarks>
		public void Parse()
		{
			// Only the depth is reset, so FReadSize keeps adding up across calls. Fields are
			// decoded until DecodeField returns a negative value.
			FCurrDepth = 0;
			while (DecodeField(true) >= 0)
			{
			}
		}

		/// <summary>
		/// Constructs a new instance of TElASN1Parser.
		/// </summary>
		public TElASN1Parser()
		{
		}
	}
}

namespace SBASN1
{
	using System;
	using System.Runtime.InteropServices;

	using SBASN1Tree;
	using SBUtils;
	using static SBUtils.__Global;

	/// <summary>
	/// Represents interrelated ASN.1 tag types.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	internal class TTypeEqu
	{
		public short TagType1;

		public short TagType2;

		public byte[] Tag1;

		public byte[] Tag2;

		public int TagSize1;

		public int TagSize2;

		/// <summary>
		/// Initializes an instance of class TTypeEqu.
		/// </summary>
		public TTypeEqu(short aTagType1, byte[] aTag1, int aTagSize1, short aTagType2, byte[] aTag2, int aTagSize2)
		{
			TagType1 = aTagType1;
			TagType2 = aTagType2;
			TagSize1 = aTagSize1;
			TagSize2 = aTagSize2;
			// Both tags are copied into arrays owned by this object, so the caller may reuse its
			// buffers. Each source array must hold at least its TagSize bytes.
			Tag1 = new byte[TagSize1];
			Tag2 = new byte[TagSize2];
			Move(aTag1, 0, Tag1, 0, TagSize1);
			Move(aTag2, 0, Tag2, 0, TagSize2);
		}
	}
}

namespace SBAlgorithmIdentifier
{
	using System;
	using System.Runtime.InteropServices;

	using SBASN1Tree;
	using SBConstants;
	using SBUtils;
	using static SBUtils.__Global;
	using static SBConstants.__Global;

	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public partial class __Global
	{
		internal const string SInvalidAlgorithmIdentifer  = "Invalid algorithm identifier";
		internal const string SUnknownAlgorithmIdentifier = "Unknown algorithm identifier";
		internal const string SInvalidAlgorithmParameters = "Invalid algorithm identifier parameters";
		internal const string SUnsupportedAlgorithmParameters = "Unsupported algorithm parameters";
		internal const string SInvalidParameter = "Invalid parameter";

		internal static byte[] ReadASN1TagData(TElASN1SimpleTag Tag)
		{
			byte[] Content = Tag.Content;
			int ContentLength;
			if (Content != null)
			  ContentLength = Content.Length;
			else
			  ContentLength = 0;
			byte[] Result = null;
			if (ContentLength == 0)
			{
			  Result =  EmptyArray();
			  return Result;
			}
			// For INTEGER (tag 2), one leading zero byte is stripped. For example, content 00 80
			// gives 80, and content 00 alone gives an empty array. Other tags are returned as a
			// copy.
			if ((Tag.TagId == 2) && (Tag.Content[0] == 0))
			{
			  Content = Tag.Content;
			  SetLength(ref Result, (Content != null ? Content.Length : 0) - 1);
			  if ((Result != null ? Result.Length : 0) > 0)
			  {
				Move(Tag.Content, 1, Result, 0, Result.Length);
			  }
			}
			else
			  Result = CloneArray(Tag.Content);
			return Result;
		}

		internal static void WriteASN1TagData(TElASN1SimpleTag Tag,byte[] Value)
		{
			byte[] CopyBuf = null;
			int ValueLength;
			if (Value != null)
			  ValueLength = Value.Length;
			else
			  ValueLength = 0;
			if (ValueLength == 0)
			{
			  Tag.Content =  EmptyBuffer();
			  return;
			}
			try
			{
			  // This is the reverse of ReadASN1TagData for INTEGER. A value whose first byte has
			  // the high bit set gets a zero byte in front, so 80 01 is stored as 00 80 01.
			  if ((Tag.TagId == 2) && (Value[0] >= 128))
			  {
				SetLength(ref CopyBuf, Value.Length + 1);
				CopyBuf[0] = (byte)0;
				Move(Value, 0, CopyBuf, 1, Value.Length);
				Tag.Content = CopyBuf;
			  }
			  else
				Tag.Content = CloneArray(Value);
			}
			finally
			{
			  ReleaseArray(ref CopyBuf);
			}
		}

		public __Global()
		{
		}
	}

	/// <summary>
	/// This class contains assorted auxiliary functions for processing algorithm
	/// identifiers.
	/// </summary>
	/// <remarks>
	/// Normally, the unit is provided for internal use only, and is documented for
	/// reference purposes only.
	/// </remarks>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class Unit : __Global
	{
		public Unit()
		{
		}
	}

	/// <summary>
	/// Represents an algorithm identifier.
	/// </summary>
	/// <remarks>
	/// <para><b>Note: </b> Please note that the class does not implement the actual
	/// underlying algorithms, and does not provide encryption capabilities.
	/// The class assigns unique identifiers to assorted cryptographic algorithms.
	/// </para></remarks>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)]
	public class TElAlgorithmIdentifier : TSBDisposableBase
	{
		/// <summary>
		/// Stands for an algorithm that is not known. The constructor starts with it, and an
		/// unmatched public-key lookup is checked against it.
		/// </summary>
		private const int UnknownAlgorithm = 32767;

		// Private Fields

		internal byte[] FAlgorithmOID;
		/// <summary>
		/// The ASN.1 OID designating an algorithm.
		/// </summary>
		public byte[] AlgorithmOID
		{
			get
			{
				return FAlgorithmOID;
			}
			set
			{
				SetAlgorithmOID(value);
			}
		}
		
		internal int FAlgorithm;
		/// <summary>
		/// One of the Algorithm* constants identifying an algorithm.
		/// </summary>
		/// <remarks>
		/// <para><b>Note: </b> Please note that the class does not implement the actual
		/// underlying algorithms, and does not provide encryption capabilities.
		/// The class assigns unique identifiers to assorted cryptographic algorithms.
		/// </para></remarks>
		public int Algorithm
		{
			get
			{
				return FAlgorithm;
			}
			set
			{
				SetAlgorithm(value);
			}
		}

		/// <summary>
		/// Gets the parameters for the algorithm from the ASN.1 structure
		/// supplied by Tag.
		/// </summary>
		/// <remarks>
		/// <para>The base implementation expects a NULL field as the parameters.</para>
		/// <para>Subclasses may override and extend this
		/// method in case if they need to load their identifier parameters,
		/// if applicable.</para></remarks>
		internal virtual void LoadParameters(TElASN1ConstrainedTag Tag)
		{
			// The base format must be a SEQUENCE of exactly two fields with a NULL (tag 5) second
			// field. An identifier without parameters is rejected here.
			if ((Tag.Count != 2) || (!Tag.GetField(1).CheckType(5, false)))
			  throw new EElAlgorithmIdentifierError("Invalid algorithm identifier parameters");
		}

		/// <summary>
		/// Generates the appropriate ASN.1 tag structure containing encoded parameters
		/// of the algorithm.
		/// </summary>
		/// <remarks>
		/// The base implementation writes a NULL field as the parameters.
		/// <para>Subclasses may override and extend this
		/// method in case if they need to save their identifier parameters,
		/// if applicable.</para></remarks>
		internal virtual void SaveParameters(TElASN1ConstrainedTag Tag)
		{
			// SaveToTag has already put the OID at index 0, so the NULL added here lands at index
			// 1.
			Tag.AddField(false);
			Tag.GetField(1).TagId = 5;
		}

		internal virtual bool CheckAlgorithmOID(byte[] OID)
		{
			bool Result;
			Result = false;
			return Result;
		}

		internal virtual void SetAlgorithm(int Value)
		{
			byte[] Oid;
			// The public-key table is tried before the signature table. The OID then goes through
			// SetAlgorithmOID, which may ignore it.
			Oid =  GetOIDByPKAlgorithm(Value);
			if ((Oid == null ? 0 : Oid.Length) == 0)
			  Oid =  GetOIDBySigAlgorithm(Value);
			SetAlgorithmOID(Oid);
		}

		internal virtual void SetAlgorithmOID(byte[] Value)
		{
			// An OID rejected by CheckAlgorithmOID is ignored without an error, and the stored OID
			// and Algorithm stay as they were. The base CheckAlgorithmOID always returns false, so
			// only subclasses accept anything.
			if (!CheckAlgorithmOID(Value))
			  return;
			int Alg;
			// The public-key table is tried before the signature table, so an OID found in both
			// maps to its public-key value.
			Alg =  GetPKAlgorithmByOID(Value);
			if (Alg == UnknownAlgorithm)
			  Alg =  GetSigAlgorithmByOID(Value);
			// The OID is cloned, so later changes to the caller's array do not reach this object.
			FAlgorithmOID = CloneBuffer(Value);
			FAlgorithm = Alg;
		}

		internal virtual bool GetIsSignatureAlgorithm()
		{
			bool Result;
			Result = false;
			return Result;
		}

		internal virtual bool GetIsPublicKeyAlgorithm()
		{
			bool Result;
			Result = false;
			return Result;
		}

		internal virtual bool GetIsEncryptionAlgorithm()
		{
			bool Result;
			Result = false;
			return Result;
		}

		internal virtual bool GetIsHashAlgorithm()
		{
			bool Result;
			Result = false;
			return Result;
		}

		internal virtual int GetSignatureHashAlgorithm()
		{
			int Result;
			Result = UnknownAlgorithm;
			return Result;
		}

		// PropertyGetters and PropertySetters

		/// <summary>
		/// <b>TRUE</b>, in case the algorithm is a signature algorithm.
		/// </summary>
		public bool IsSignatureAlgorithm
		{
			get
			{
				bool Result = GetIsSignatureAlgorithm();
				return Result;
			}
		}
		
		/// <summary>
		/// <b>TRUE</b> in case the algorithm is an algorithm for a public key.
		/// </summary>
		public bool IsPublicKeyAlgorithm
		{
			get
			{
				bool Result = GetIsPublicKeyAlgorithm();
				return Result;
			}
		}
		
		/// <summary>
		/// <b>TRUE</b> in case the algorithm is an encryption algorithm.
		/// </summary>
		public bool IsEncryptionAlgorithm
		{
			get
			{
				bool Result = GetIsEncryptionAlgorithm();
				return Result;
			}
		}
		
		/// <summary>
		/// <b>TRUE</b> in case the algorithm is a hash algorithm identifier.
		/// </summary>
		public bool IsHashAlgorithm
		{
			get
			{
				bool Result = GetIsHashAlgorithm();
				return Result;
			}
		}
		
		/// <summary>
		/// One of the identifiers specifying the digest algorithm which must be used
		/// to create a digital signature for the stored public key.
		/// </summary>
		public int SignatureHashAlgorithm
		{
			get
			{
				int Result = GetSignatureHashAlgorithm();
				return Result;
			}
		}

		// Public Methods

		/// <summary>
		/// The constructor for the class.
		/// </summary>
		public TElAlgorithmIdentifier()
		{
			FAlgorithmOID =  EmptyBuffer();
			FAlgorithm = UnknownAlgorithm;
		}

		/// <summary>
		/// The function copies the instance of TElAlgorithmIdentifier from source Source.
		/// </summary>
		public virtual void Assign(TElAlgorithmIdentifier Source)
		{
			// This test fails only when Source is null.
			if (!(Source is TElAlgorithmIdentifier))
			  throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			FAlgorithmOID = CloneBuffer(Source.FAlgorithmOID);
			FAlgorithm = Source.FAlgorithm;
		}

		public virtual TElAlgorithmIdentifier Clone()
		{
			TElAlgorithmIdentifier Result;
			// The subclass is chosen from the OID so that Assign, which is virtual, can copy the
			// subclass's own state. An unknown OID throws.
			Result =  CreateByAlgorithmOID(FAlgorithmOID);
			Result.Assign(this);
			return Result;
		}

		/// <summary>
		/// Compares two algorithm identifiers.
		/// </summary>
		/// <remarks>
		/// <para>Equals returns <b>True</b> if and only if the two identifiers are
		/// identical.</para>
		/// </remarks>
		public virtual bool Equals(TElAlgorithmIdentifier Algorithm)
		{
			bool Result;
			byte[] Buf1 = null;
			byte[] Buf2 = null;
			int Size1;
			int Size2;
			try
			{
				Size1 = 0;
				Size2 = 0;
				// Each buffer is encoded twice: the first call reports the size needed, then the
				// buffer is sized and filled. Two identifiers that both encode to zero bytes
				// compare as not equal.
				SaveToBuffer(ref Buf1, ref Size1);
				Algorithm.SaveToBuffer(ref Buf2, ref Size2);
				SetLength(ref Buf1, Size1);
				SetLength(ref Buf2, Size2);
				SaveToBuffer(ref Buf1, ref Size1);
				Algorithm.SaveToBuffer(ref Buf2, ref Size2);
				SetLength(ref Buf1, Size1);
				SetLength(ref Buf2, Size2);
				if (Size1 != Size2)
				{
					Result = false;
					return Result;
				}
				// Identifiers are equal only when their full DER encodings match, so parameters
				// count as well as the OID.
				if ((Size1 > 0) && CompareMem(Buf1, 0, Buf2, 0, Size1))
				  Result = true;
				else
				  Result = false;
			}
			finally
			{
				Buf1 = null;
				Buf2 = null;
			}
			return Result;
		}

		/// <summary>
		/// Creates an appropriate TElAlgorithmIdentifier from an encoded
		/// algorithm identifier.
		/// </summary>
		public static TElAlgorithmIdentifier CreateFromBuffer(byte[] Buffer)
		{
			TElAlgorithmIdentifier Result;
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			Result = null;
			try
			{
				if (!Tag.LoadFromBuffer(Buffer))
				  throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
				// The buffer must hold exactly one top-level element, and it must be constructed.
				if ((Tag.Count != 1) || (!Tag.GetField(0).IsConstrained))
				  throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
				Result =  CreateFromTag(Tag.GetField(0) as TElASN1ConstrainedTag);
			}
			finally
			{
				object TagObject = Tag;
				FreeAndNil(ref TagObject);
				Tag = (TElASN1ConstrainedTag)(TagObject);
			}
			return Result;
		}

		/// <summary>
		/// Creates an appropriate TElAlgorithmIdentifier from the ASN.1 structure
		/// denoted by Tag.
		/// </summary>
		public static TElAlgorithmIdentifier CreateFromTag(TElASN1ConstrainedTag Tag)
		{
			// Field 0 must be an OBJECT IDENTIFIER (tag 6), with at most one parameters field
			// after it.
			if ((Tag.Count < 1) || (Tag.Count > 2) || (!Tag.GetField(0).CheckType(6, false)))
			  throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			byte[] Oid = (Tag.GetField(0) as TElASN1SimpleTag).Content;
			TElAlgorithmIdentifier Result;

			// This list also maps SB_OID_MD5 to the RSA class, which CreateByAlgorithmOID does
			// not. Keep both lists in step when adding OIDs.
			if (CompareContent(Oid, SB_OID_RSAENCRYPTION) ||
			  CompareContent(Oid, SB_OID_RSASIGNATURE_RIPEMD160) ||
			  CompareContent(Oid, SB_OID_MD2_RSAENCRYPTION) ||
			  CompareContent(Oid, SB_OID_MD5_RSAENCRYPTION) ||
			  CompareContent(Oid, SB_OID_SHA1_RSAENCRYPTION) ||
			  CompareContent(Oid, SB_OID_SHA1_RSAENCRYPTION2) ||
			  CompareContent(Oid, SB_OID_SHA1_RSA) ||
			  CompareContent(Oid, SB_OID_SHA224_RSAENCRYPTION) ||
			  CompareContent(Oid, SB_OID_SHA256_RSAENCRYPTION) ||
			  CompareContent(Oid, SB_OID_SHA384_RSAENCRYPTION) ||
			  CompareContent(Oid, SB_OID_SHA512_RSAENCRYPTION) ||
			  CompareContent(Oid, SB_OID_EA_RSA) ||
			  CompareContent(Oid, SB_OID_MD5))
			  Result = new TElRSAAlgorithmIdentifier();
			else if (CompareContent(Oid, SB_OID_RSAPSS))
			  Result = new TElRSAPSSAlgorithmIdentifier();
			else if (CompareContent(Oid, SB_OID_RSAOAEP))
			  Result = new TElRSAOAEPAlgorithmIdentifier();
			else if (CompareContent(Oid, SB_OID_DSA) ||
			  CompareContent(Oid, SB_OID_DSA_SHA1) ||
			  CompareContent(Oid, SB_OID_DSA_ALT) ||
			  CompareContent(Oid, SB_OID_DSA_SHA1_ALT))
			  Result = new TElDSAAlgorithmIdentifier();
			else if (CompareContent(Oid, SB_OID_DH))
			  Result = new TElDHAlgorithmIdentifier();
			else if (CompareContent(Oid, SB_OID_EC_KEY))
			  Result = new TElECAlgorithmIdentifier();
			else if (CompareContent(Oid, SB_OID_ECDSA_SHA1) ||
			  CompareContent(Oid, SB_OID_ECDSA_RECOMMENDED) ||
			  CompareContent(Oid, SB_OID_ECDSA_SHA224) ||
			  CompareContent(Oid, SB_OID_ECDSA_SHA256) ||
			  CompareContent(Oid, SB_OID_ECDSA_SHA384) ||
			  CompareContent(Oid, SB_OID_ECDSA_SHA512) ||
			  CompareContent(Oid, SB_OID_ECDSA_SPECIFIED))
			  Result = new TElECDSAAlgorithmIdentifier();
			else if (CompareContent(Oid, SB_OID_GOST_R3410_1994) ||
			  CompareContent(Oid, SB_OID_GOST_R3410_2001))
			  Result = new TElGOST3410AlgorithmIdentifier();
			else if (CompareContent(Oid, SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994) ||
			  CompareContent(Oid, SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001))
			  Result = new TElGOST3411WithGOST3410AlgorithmIdentifier();
			else
			  throw new EElAlgorithmIdentifierError("Unknown algorithm identifier");
			if (Result != null)
			  Result.LoadFromTag(Tag);
			return Result;
		}

		/// <summary>
		/// Creates an appropriate TElAlgorithmIdentifier from a numeric
		/// algorithm identifier.
		/// </summary>
		public static TElAlgorithmIdentifier CreateByAlgorithm(int Algorithm)
		{
			byte[] Oid;
			TElAlgorithmIdentifier Result;
			Oid =  GetOIDByPKAlgorithm(Algorithm);
			if ((Oid == null ? 0 : Oid.Length) == 0)
			  Oid =  GetOIDBySigAlgorithm(Algorithm);
			Result =  CreateByAlgorithmOID(Oid);
			ReleaseArray(ref Oid);
			return Result;
		}

		/// <summary>
		/// Creates an appropriate TElAlgorithmIdentifier from an algorithm OID.
		/// </summary>
		public static TElAlgorithmIdentifier CreateByAlgorithmOID(byte[] OID)
		{
			TElAlgorithmIdentifier Result;
			if (CompareContent(OID, SB_OID_RSAENCRYPTION) ||
			  CompareContent(OID, SB_OID_RSASIGNATURE_RIPEMD160) ||
			  CompareContent(OID, SB_OID_MD2_RSAENCRYPTION) ||
			  CompareContent(OID, SB_OID_MD5_RSAENCRYPTION) ||
			  CompareContent(OID, SB_OID_SHA1_RSAENCRYPTION) ||
			  CompareContent(OID, SB_OID_SHA1_RSAENCRYPTION2) ||
			  CompareContent(OID, SB_OID_SHA1_RSA) ||
			  CompareContent(OID, SB_OID_SHA224_RSAENCRYPTION) ||
			  CompareContent(OID, SB_OID_SHA256_RSAENCRYPTION) ||
			  CompareContent(OID, SB_OID_SHA384_RSAENCRYPTION) ||
			  CompareContent(OID, SB_OID_SHA512_RSAENCRYPTION) ||
			  CompareContent(OID, SB_OID_EA_RSA))
				Result = new TElRSAAlgorithmIdentifier();
			else if (CompareContent(OID, SB_OID_RSAPSS))
				Result = new TElRSAPSSAlgorithmIdentifier();
			else if (CompareContent(OID, SB_OID_RSAOAEP))
				Result = new TElRSAOAEPAlgorithmIdentifier();
			else if (CompareContent(OID, SB_OID_DSA) ||
			  CompareContent(OID, SB_OID_DSA_SHA1) ||
			  CompareContent(OID, SB_OID_DSA_ALT) ||
			  CompareContent(OID, SB_OID_DSA_SHA1_ALT))
				Result = new TElDSAAlgorithmIdentifier();
			else if (CompareContent(OID, SB_OID_DH))
				Result = new TElDHAlgorithmIdentifier();
			else if (CompareContent(OID, SB_OID_EC_KEY))
				Result = new TElECAlgorithmIdentifier();
			else if (CompareContent(OID, SB_OID_ECDSA_SHA1) ||
			  CompareContent(OID, SB_OID_ECDSA_RECOMMENDED) ||
			  CompareContent(OID, SB_OID_ECDSA_SHA224) ||
			  CompareContent(OID, SB_OID_ECDSA_SHA256) ||
			  CompareContent(OID, SB_OID_ECDSA_SHA384) ||
			  CompareContent(OID, SB_OID_ECDSA_SHA512) ||
			  CompareContent(OID, SB_OID_ECDSA_SPECIFIED))
				Result = new TElECDSAAlgorithmIdentifier();
			else if (CompareContent(OID, SB_OID_GOST_R3410_1994) ||
			  CompareContent(OID, SB_OID_GOST_R3410_2001))
				Result = new TElGOST3410AlgorithmIdentifier();
			else if (CompareContent(OID, SB_OID_GOST_R3411_1994_WITH_GOST_R3410_1994) ||
			  CompareContent(OID, SB_OID_GOST_R3411_1994_WITH_GOST_R3410_2001))
				Result = new TElGOST3411WithGOST3410AlgorithmIdentifier();
			else
			  throw new EElAlgorithmIdentifierError("Unknown algorithm identifier");
			// The property setter runs SetAlgorithmOID, so the new subclass's CheckAlgorithmOID
			// decides whether the OID is stored.
			Result.AlgorithmOID = OID;
			return Result;
		}

		/// <summary>
		/// Returns <b>True</b> in case Algorithm is a valid algorithm identifier.
		/// </summary>
		public virtual bool IsAlgorithmSupported(int Algorithm)
		{
			bool Result;
			byte[] Oid;
			Oid =  GetOIDByAlgorithm(Algorithm);
			if ((Oid == null ? 0 : Oid.Length) == 0)
			  Oid =  GetOIDBySigAlgorithm(Algorithm);
			Result =  CheckAlgorithmOID(Oid);
			ReleaseArray(ref Oid);
			return Result;
		}

		/// <summary>
		/// Loads the algorithm identifier from the buffer.
		/// </summary>
		public virtual void LoadFromBuffer(byte[] Buffer)
		{
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			try
			{
				if (!Tag.LoadFromBuffer(Buffer))
				  throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
				// Unlike CreateFromBuffer, extra top-level elements are allowed here and only the
				// first is used.
				if ((Tag.Count < 1) || (!Tag.GetField(0).IsConstrained))
				  throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
				LoadFromTag(Tag.GetField(0) as TElASN1ConstrainedTag);
			}
			finally
			{
				object TagObject = Tag;
				FreeAndNil(ref TagObject);
				Tag = (TElASN1ConstrainedTag)(TagObject);
			}
		}

		/// <summary>
		/// Saves the algorithm identifier to the buffer.
		/// </summary>
		public virtual void SaveToBuffer(ref byte[] Buffer, ref int Size)
		{
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			try
			{
				SaveToTag(Tag);
				Tag.SaveToBuffer(ref Buffer, ref Size);
			}
			finally
			{
				object TagObject = Tag;
				FreeAndNil(ref TagObject);
				Tag = (TElASN1ConstrainedTag)(TagObject);
			}
		}

		/// <summary>
		/// Loads the algorithm identifier from the ASN.1 structure denoted by Tag.
		/// </summary>
		public virtual void LoadFromTag(TElASN1ConstrainedTag Tag)
		{
			if ((Tag.Count < 1) || (Tag.Count > 2) || (!Tag.GetField(0).CheckType(6, false)))
			  throw new EElAlgorithmIdentifierError("Invalid algorithm identifier");
			// The OID is checked here first so that an unsupported OID raises an error instead of
			// being ignored by SetAlgorithmOID. Parameters are loaded only after the OID is
			// stored.
			if (!CheckAlgorithmOID((Tag.GetField(0) as TElASN1SimpleTag).Content))
			  throw new EElAlgorithmIdentifierError("Unknown algorithm identifier");
			AlgorithmOID = (Tag.GetField(0) as TElASN1SimpleTag).Content;
			LoadParameters(Tag);
		}

		/// <summary>
		/// Saves the algorithm identifier to the ASN.1 structure.
		/// </summary>
		public virtual void SaveToTag(TElASN1ConstrainedTag Tag)
		{
			// Clearing the tag first means a reused tag ends up with only the SEQUENCE (48), the
			// OID and whatever SaveParameters adds.
			Tag.Clear();
			Tag.TagId = 48;
			Tag.AddField(false);
			Tag.GetField(0).TagId = 6;
			(Tag.GetField(0) as TElASN1SimpleTag).Content = FAlgorithmOID;
			SaveParameters(Tag);
		}

		/// <summary>
		/// Saves algorithm parameters to a buffer.
		/// </summary>
		public virtual byte[] WriteParameters()
		{
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			int Size;
			byte[] Result = null;
			try
			{
				SaveToTag(Tag);
				// A count of one means no parameters were written, and an empty buffer is
				// returned. Otherwise only field 1 is encoded, using the same size-then-fill
				// pattern as Equals.
				if (Tag.Count == 1)
				  Result =  EmptyBuffer();
				else
				{
					Size = 0;
					Tag.GetField(1).SaveToBuffer(ref Result, ref Size);
					SetLength(ref Result, Size);
					Tag.GetField(1).SaveToBuffer(ref Result, ref Size);
				}
			}
			finally
			{
				object TagObject = Tag;
				FreeAndNil(ref TagObject);
				Tag = (TElASN1ConstrainedTag)(TagObject);
			}
			return Result;
		}
	}
}
