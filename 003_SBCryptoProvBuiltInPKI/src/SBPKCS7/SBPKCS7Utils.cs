/*
 * Holds the data objects for a PKCS#7 issuer reference, a recipient's key-encryption details and
 * the encrypted content. Byte-array properties write through setters that pass the value through
 * CloneBuffer. Each class frees the objects it creates in Destroy. Encrypted content is a list of
 * TElASN1DataSource parts that this object owns, and they are joined in list order when the whole
 * content is read. TElPKCS7ContentPart reads either from an in-memory buffer or from a window of a
 * stream, and it puts the stream position back afterwards.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;

using System.IO;

using SBUtils;
using SBStrUtils;
using SBSharedResource;
using SBConstants;
using SBRDN;
using SBAlgorithmIdentifier;
using SBASN1Tree;
using SBX509 ;
using static SBUtils.__Global;

namespace SBPKCS7
{
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class Unit : __Global
	{
	}
	
	/// <summary>
	/// Names an issuer either by distinguished name plus serial number or by subject key
	/// identifier. IssuerType records which form is meant, and the constructor defaults it to
	/// issuer and serial number.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElPKCS7Issuer : TSBDisposableBase
	{
		protected internal TElRelativeDistinguishedName FIssuer;
		protected internal byte[] FSerialNumber;
		protected internal byte[] FSubjectKeyIdentifier;
		protected internal TSBPKCS7IssuerType FIssuerType;
		
		protected internal void SetSerialNumber(byte[] V)
		{
			FSerialNumber = CloneBuffer(V);
		}
		
		protected internal void SetSubjectKeyIdentifier(byte[] V)
		{
			FSubjectKeyIdentifier = CloneBuffer(V);
		}
		
		public TElPKCS7Issuer() : base()
		{
			FIssuer = new TElRelativeDistinguishedName();
			FIssuerType = TSBPKCS7IssuerType.itIssuerAndSerialNumber;
		}
		
		/// <summary>
		/// FreeAndNil takes a ref object, so FIssuer goes through a temporary variable. The cast
		/// back then stores the resulting value in the field.
		/// </summary>
		public override void Destroy()
		{
			object TempObj;
			TempObj = FIssuer;
			FreeAndNil(ref TempObj);
			FIssuer = (TElRelativeDistinguishedName)TempObj;
			ReleaseArrays(ref FSerialNumber, ref FSubjectKeyIdentifier);
			base.Destroy();
		}
		
		/// <summary>
		/// The issuer name is copied with FIssuer.Assign into the existing object rather than by
		/// swapping references, so a reference taken earlier from Issuer still points at this
		/// issuer. SubjectKeyIdentifier is passed through CloneBuffer here and then again by its
		/// setter.
		/// </summary>
		public void Assign(TElPKCS7Issuer Source)
		{
			FSerialNumber = CloneBuffer(Source.FSerialNumber);
			FIssuer.Assign(Source.FIssuer);
			IssuerType = Source.IssuerType;
			SubjectKeyIdentifier = CloneBuffer(Source.SubjectKeyIdentifier);
		}
		
		public TElRelativeDistinguishedName Issuer
		{
			get
			{
				return FIssuer;
			}
		}
		
		public byte[] SerialNumber
		{
			get
			{
				return FSerialNumber;
			}
			set
			{
				SetSerialNumber(value);
			}
		}
		
		public byte[] SubjectKeyIdentifier
		{
			get
			{
				return FSubjectKeyIdentifier;
			}
			set
			{
				SetSubjectKeyIdentifier(value);
			}
		}
		
		public TSBPKCS7IssuerType IssuerType
		{
			get
			{
				return FIssuerType;
			}
			set
			{
				FIssuerType = value;
			}
		}
	}
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElPKCS7Recipient : TSBDisposableBase
	{
		internal int FVersion;
		internal TElPKCS7Issuer FIssuer;
		internal byte[] FKeyEncryptionAlgorithm;
		internal byte[] FKeyEncryptionAlgorithmParams;
		internal TElAlgorithmIdentifier FKeyEncryptionAlgorithmIdentifier;
		internal byte[] FEncryptedKey;
		
		internal void SetKeyEncryptionAlgorithm(byte[] V)
		{
			FKeyEncryptionAlgorithm = CloneBuffer(V);
		}
		
		internal void SetKeyEncryptionAlgorithmParams(byte[] V)
		{
			FKeyEncryptionAlgorithmParams = CloneBuffer(V);
		}
		
		internal void SetEncryptedKey(byte[] V)
		{
			FEncryptedKey = CloneBuffer(V);
		}
		
		/// <summary>
		/// The key-encryption algorithm identifier starts null. Its setter stores the given object
		/// reference as is, and Destroy frees whatever object is held at that time, but only if it
		/// is not null.
		/// </summary>
		public TElPKCS7Recipient() : base()
		{
			FIssuer = new TElPKCS7Issuer();
			FKeyEncryptionAlgorithmIdentifier = null;
		}
		
		public override void Destroy()
		{
			object TempObj;
			TempObj = FIssuer;
			FreeAndNil(ref TempObj);
			FIssuer = (TElPKCS7Issuer)TempObj;
			if (FKeyEncryptionAlgorithmIdentifier != null)
			{
				TempObj = FKeyEncryptionAlgorithmIdentifier;
				FreeAndNil(ref TempObj);
				FKeyEncryptionAlgorithmIdentifier = (TElAlgorithmIdentifier)TempObj;
			}
			
			ReleaseArrays(ref FKeyEncryptionAlgorithm, ref FKeyEncryptionAlgorithmParams, ref FEncryptedKey);
			base.Destroy();
		}
		
		public int Version
		{
			get
			{
				return FVersion;
			}
			set
			{
				FVersion = value;
			}
		}
		
		public TElPKCS7Issuer Issuer
		{
			get
			{
				return FIssuer;
			}
		}
		
		public byte[] KeyEncryptionAlgorithm
		{
			get
			{
				return FKeyEncryptionAlgorithm;
			}
			set
			{
				SetKeyEncryptionAlgorithm(value);
			}
		}
		
		public byte[] KeyEncryptionAlgorithmParams
		{
			get
			{
				return FKeyEncryptionAlgorithmParams;
			}
			set
			{
				SetKeyEncryptionAlgorithmParams(value);
			}
		}
		
		public TElAlgorithmIdentifier KeyEncryptionAlgorithmIdentifier
		{
			get
			{
				return FKeyEncryptionAlgorithmIdentifier;
			}
			set
			{
				FKeyEncryptionAlgorithmIdentifier = value;
			}
		}
		
		public byte[] EncryptedKey
		{
			get
			{
				return FEncryptedKey;
			}
			set
			{
				SetEncryptedKey(value);
			}
		}
	}
	
	/// <summary>
	/// A slice of content. When FStream is null the bytes come from FContent. Otherwise they are
	/// FSize bytes that start at FOffset inside FStream.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	internal class TElPKCS7ContentPart : TSBDisposableBase
	{
		private Stream FStream;
		private int FOffset;
		private int FSize;
		private byte[] FContent;
		
		/// <summary>
		/// In buffer mode a null FContent counts as size 0. In stream mode FSize is returned
		/// without looking at the stream.
		/// </summary>
		private int GetSize()
		{
			int result;
			if (FStream == null)
				result = (FContent != null ? FContent.Length : 0);
			else
				result = FSize;
			return result;
		}
		
		public override void Destroy()
		{
			ReleaseArray(ref FContent);
			base.Destroy();
		}
		
		/// <summary>
		/// Copies up to Count bytes, taken from StartOffset within the part, into Buffer at
		/// StartIndex, and returns how many bytes were copied. In buffer mode, a 100-byte FContent
		/// with StartOffset 90 and Count 20 gives Min(20, 10) = 10 bytes.
		/// </summary>
		public int Read(ref byte[] Buffer, int StartIndex, int Count, int StartOffset = 0)
		{
			int result;
			if (FStream == null)
			{
				result = (int)Min((long)(Count), (long)((FContent != null ? FContent.Length : 0) - StartOffset));
				Move(FContent, StartOffset, Buffer, StartIndex, result);
			}
			else
			{
				// The caller's stream position is saved and restored in the finally block, so
				// reading a part leaves the position unchanged even if the read throws.
				int OldPosition = (int)(FStream.Position);
				try 
				{
					// FOffset is where this part begins inside the stream, so offset 10 into a
					// part at 500 seeks to 510. The stream read is clamped to what remains of FSize.
					FStream.Position = (long)(StartOffset + FOffset);
					result = FStream.Read(Buffer, StartIndex, (int)Min((long)(Count), (long)(FSize - StartOffset)));
				}
				finally
				{
					FStream.Position = (long)OldPosition;
				}
			}
			return result;
		}
		
		public int Size
		{
			get
			{
				int result = GetSize();
				return result;
			}
		}
	}
	
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElPKCS7EncryptedContent : TSBDisposableBase
	{
		internal byte[] FContentType;
		internal byte[] FContentEncryptionAlgorithm;
		internal byte[] FContentEncryptionAlgorithmParams;
		internal bool FUseImplicitContentEncoding;
		/// <summary>
		/// Every element is a TElASN1DataSource that this object frees in ClearContentParts, which
		/// is also called from Destroy.
		/// </summary>
		internal ArrayList FEncryptedContentParts;
		
		/// <summary>
		/// The given source is cloned into a new data source that the list owns, so the caller
		/// keeps and frees its own object. The index of the new part is returned.
		/// </summary>
		internal int AddContentPart(TElASN1DataSource DataSource)
		{
			int result;
			TElASN1DataSource EncryptedContentPart ;
			EncryptedContentPart = new TElASN1DataSource();
			DataSource.Clone(EncryptedContentPart);
			result = FEncryptedContentParts.Add(EncryptedContentPart);
			return result;
		}
		
		internal int AddContentPart(byte[] Value)
		{
			int result;
			TElASN1DataSource DataSource ;
			DataSource = new TElASN1DataSource();
			DataSource.Init(Value);
			result = FEncryptedContentParts.Add(DataSource);
			return result;
		}
		
		/// <summary>
		/// Each part is freed before the list is cleared, so dropping parts does not leave them
		/// unfreed.
		/// </summary>
		internal void ClearContentParts()
		{
			int I = 0;
			int stop = FEncryptedContentParts.Count - 1;
			if (I <= stop)
			    do 
			    {
					((TElASN1DataSource)FEncryptedContentParts[I]).Free();
					++I;
				} while (I != stop + 1);
			FEncryptedContentParts.Clear();
		}
		
		internal int GetEncryptedContentPartCount()
		{
			int result ;
			result = FEncryptedContentParts.Count;
			return result;
		}
		
		/// <summary>
		/// Concatenates ToBuffer of every part in list order. For example, parts of 3 and 5 bytes
		/// give an 8-byte result. With no parts the result is EmptyBuffer().
		/// </summary>
		internal byte[] GetEncryptedContent()
		{
			byte[] result;
			int I = 0;
			result = EmptyBuffer();
			int stop = FEncryptedContentParts.Count - 1;
			if (I <= stop)
			    do 
			    {
					result = (byte[])((TBufferTypeConst)result + (((TElASN1DataSource)FEncryptedContentParts[I]).ToBuffer()));
					++I;
				} while (I != stop + 1);
			return result;
		}
		
		/// <summary>
		/// Replaces every existing part with a single part that holds Value.
		/// </summary>
		internal void SetEncryptedContent(byte[] Value)
		{
			ClearContentParts();
			AddContentPart(Value);
		}
		
		/// <summary>
		/// If there are no parts, an empty data source is added first so that part 0 exists. Only
		/// part 0 is ever returned, so further parts are not reached through DataSource.
		/// </summary>
		internal TElASN1DataSource GetDataSource()
		{
			TElASN1DataSource result;
			if (GetEncryptedContentPartCount() == 0)
			{
				FEncryptedContentParts.Add(new TElASN1DataSource());
			}
			result = GetEncryptedContentPart(0);
			return result;
		}
		
		internal void SetContentType(byte[] V)
		{
			FContentType = CloneBuffer(V);
		}
		
		internal void SetContentEncryptionAlgorithm(byte[] V)
		{
			FContentEncryptionAlgorithm = CloneBuffer(V);
		}
		
		internal void SetContentEncryptionAlgorithmParams(byte[] V)
		{
			FContentEncryptionAlgorithmParams = CloneBuffer(V);
		}
		
		/// <summary>
		/// There is no range check here. An index outside 0..Count-1 makes the ArrayList indexer
		/// throw ArgumentOutOfRangeException.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElASN1DataSource GetEncryptedContentPart(int Index)
		{
			TElASN1DataSource result;
			result = ((TElASN1DataSource)FEncryptedContentParts[Index]);
			return result;
		}
		
		/// <summary>
		/// Implicit content encoding is off by default.
		/// </summary>
		public TElPKCS7EncryptedContent() : base()
		{
			FEncryptedContentParts = new ArrayList();
			FUseImplicitContentEncoding = false;
		}
		
		/// <summary>
		/// ClearContentParts must run before the list itself is freed, otherwise the parts it holds
		/// would never be freed.
		/// </summary>
		public override void Destroy()
		{
			ClearContentParts();
			object TempObj;
			TempObj = FEncryptedContentParts;
			FreeAndNil(ref TempObj);
			FEncryptedContentParts = (ArrayList)TempObj;
			ReleaseArrays(ref FContentType, ref FContentEncryptionAlgorithm, ref FContentEncryptionAlgorithmParams);
			base.Destroy();
		}
		
		public byte[] ContentType
		{
			get
			{
				return FContentType;
			}
			set
			{
				SetContentType(value);
			}
		}
		
		public byte[] ContentEncryptionAlgorithm
		{
			get
			{
				return FContentEncryptionAlgorithm;
			}
			set
			{
				SetContentEncryptionAlgorithm(value);
			}
		}
		
		public byte[] ContentEncryptionAlgorithmParams
		{
			get
			{
				return FContentEncryptionAlgorithmParams;
			}
			set
			{
				SetContentEncryptionAlgorithmParams(value);
			}
		}
		
		public byte[] EncryptedContent
		{
			get
			{
				byte[] result = GetEncryptedContent();
				return result;
			}
			set
			{
				SetEncryptedContent(value);
			}
		}
		
		/// <summary>
		/// Exposed under the name EncryptedContentParts, with EncryptedContentPartCount as its
		/// bound.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("EncryptedContentParts")]
		public TElASN1DataSource this[int Index]
		{
			get
			{
				TElASN1DataSource result = GetEncryptedContentPart(Index);
				return result;
			}
		}
		
		public int EncryptedContentPartCount
		{
			get
			{
				int result = GetEncryptedContentPartCount();
				return result;
			}
		}
		
		public TElASN1DataSource DataSource
		{
			get
			{
				TElASN1DataSource result = GetDataSource();
				return result;
			}
		}
		
		public bool UseImplicitContentEncoding
		{
			get
			{
				return FUseImplicitContentEncoding;
			}
			set
			{
				FUseImplicitContentEncoding = value;
			}
		}
	}
}
