using System;
using System.ComponentModel;
using SBConstants;
using System.Runtime.InteropServices;
using SBUtils;
using SBASN1Tree;
using SBSharedResource;

namespace SBPKCS7
{
	/// <summary>
	/// Authenticated data.
	/// </summary>
	/// <remarks>
	/// Type stores the authenticated data object.
	/// </remarks>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] public class TElPKCS7AuthenticatedData : TSBDisposableBase
	{
		internal Int32 FVersion;
		internal SBCustomCertStorage.TElCustomCertStorage FOriginatorCerts;
		internal byte []FMacAlgorithm;
		internal byte []FMacAlgorithmParams;
		internal byte []FDigestAlgorithm;
		internal byte []FDigestAlgorithmParams;
		internal byte []FContentType;
		internal ArrayList FContentParts;
		internal SBPKCS7Utils.TElPKCS7Attributes FAuthenticatedAttributes;
		internal SBPKCS7Utils.TElPKCS7Attributes FUnauthenticatedAttributes;
		internal byte []FMac;
		internal ArrayList FRecipientList;
		internal byte []FAuthenticatedAttributesPlain;
		
		/// <summary>
		/// Sets hashing algorithm for content.
		/// </summary>
		/// <param name="V">DER-encoded AlgorithmIdentifier.</param>
		internal void SetMacAlgorithm(byte []V)
		{
			FMacAlgorithm = SBUtils.__Global.CloneBuffer(V);
		}
		
		/// <summary>
		/// Sets algorithm or hashing parameters for the content.
		/// </summary>
		/// <remarks>
		/// Use this method to set the handling algorithm parameters for content. The parameters
		/// depend on the chosen algorithm.
		/// </remarks>
		/// <param name="V">DER-encoded RHS of the AlgorithmIdentifier structure, equal to array of octets.</param>
		internal void SetMacAlgorithmParams(byte []V)
		{
			FMacAlgorithmParams = SBUtils.__Global.CloneBuffer(V);
		}
		
		/// <summary>
		/// Sets hashing algorithm for authenticated attributes.
		/// </summary>
		/// <param name="V">DER-encoded AlgorithmIdentifier structure.</param>
		internal void SetDigestAlgorithm(byte []V)
		{
			FDigestAlgorithm = SBUtils.__Global.CloneBuffer(V);
		}
		
		/// <summary>
		/// Sets algorithm or hashing parameters for the authenticated attributes.
		/// </summary>
		/// <param name="V">DER-encoded RHS of the AlgorithmIdentifier structure, equal to array of octets.</param>
		internal void SetDigestAlgorithmParams(byte []V)
		{
			FDigestAlgorithmParams = SBUtils.__Global.CloneBuffer(V);
		}
		
		/// <summary>
		/// Used to set ContentType attribute of the structure.
		/// </summary>
		/// <remarks>Optional Content type attribute indicates the kind of content being signed in
		/// the encapContentInfo. If this attribute is absent, the data is assumed to be DER-encoded
		/// attribute.</remarks>
		/// <param name="V">DER-encoded ContentType value.</param>
		internal void SetContentType(byte []V)
		{
			FContentType = SBUtils.__Global.CloneBuffer(V);
		}
		
		/// <summary>
		/// Sets message authentication code (MAC) for content authentication.
		/// </summary>
		/// <param name="V">MAC of the content data.</param>
		internal void SetMac(byte []V)
		{
			FMac = SBUtils.__Global.CloneBuffer(V);
		}
		
		/// <summary>
		/// Used to get a number of recipients.
		/// </summary>
		/// <returns>The number of recipients.</returns>
		internal Int32 GetRecipientCount()
		{
			return FRecipientList.Count;
		}
		
		/// <summary>
		/// Returns the plain (that is, not encoded and not included into an EnvelopedData) authenticated attributes data.
		/// </summary>
		/// <returns>A copy of the encoded authenticated attributes.</returns>
		internal byte []GetAuthenticatedAttributesPlain()
		{
			// The encoded attributes are cached, and a non-empty cache is returned without
			// re-encoding. Changes to AuthenticatedAttributes after the first call are not
			// reflected until RecalculateAuthenticatedAttributes empties the cache.
			int Len = (FAuthenticatedAttributesPlain != null) ? FAuthenticatedAttributesPlain.Length : 0;
			if (Len <= 0)
			{
				TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
				try
				{
					// Tag 49 is the ASN.1 SET tag. The attributes are encoded as a SET, which is
					// the form that is hashed or MACed.
					SBPKCS7Utils.__Global.SaveAttributes(Tag, FAuthenticatedAttributes, 49);
					// Two-pass encoding. The first SaveToBuffer call runs with a zero-length
					// buffer and only reports the required size in Size. The buffer is then sized
					// to fit, and the second call writes the bytes. For example, a 74-byte
					// encoding reports Size = 74 on the first pass and fills all 74 bytes on the
					// second.
					int Size = 0;
					SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, Size);
					Tag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref Size);
					SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, Size);
					Tag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref Size);
				}
				finally
				{
					object Obj = Tag;
					SBUtils.__Global.FreeAndNil(ref Obj);
					Tag = (TElASN1ConstrainedTag)Obj;
				}
			}
			// A copy is returned, so callers cannot change the cached encoding.
			return SBUtils.__Global.CloneBuffer(FAuthenticatedAttributesPlain);
		}
		
		/// <summary>
		/// Adds the content information to the authenticated data structure.
		/// </summary>
		/// <param name="DataSource">The DataSource to be added</param>
		/// <returns>The index of new element in ContentParts list</returns>
		internal Int32 AddContentPart(TElASN1DataSource DataSource)
		{
			TElASN1DataSource Part = new TElASN1DataSource();
			// The caller's source is cloned into a part owned by this object, which frees it in
			// ClearContentParts. The caller keeps ownership of the source it passed in.
			DataSource.Clone(Part);
			return FContentParts.Add(Part);
		}
		
		/// <summary>
		/// Adds the content information to the authenticated data structure.
		/// </summary>
		/// <param name="Value">Content information.</param>
		/// <returns>The index of new element in ContentParts list</returns>
		internal Int32 AddContentPart(byte []Value)
		{
			TElASN1DataSource Part = new TElASN1DataSource();
			Part.Init(Value);
			return FContentParts.Add(Part);
		}
		
		/// <summary>
		/// Adds authenticated data content.
		/// </summary>
		/// <param name="Buffer">Buffer contains content.</param>
		/// <param name="StartIndex">Starting index of the content in the buffer.</param>
		/// <param name="Size">Size of the content in bytes to be extracted.</param>
		/// <returns>The index of new element in ContentParts list.</returns>
		internal Int32 AddContentPart(byte []Buffer, Int32 StartIndex, Int32 Size)
		{
			TElASN1DataSource Part = new TElASN1DataSource();
			Part.Init(Buffer, StartIndex, Size);
			return FContentParts.Add(Part);
		}
		
		/// <summary>
		/// Clears authenticated content. 
		/// </summary>
		internal void ClearContentParts()
		{
			// Each part is freed before the list is cleared, because the list holds the only
			// references this object keeps to them.
			for (int i = 0; i < FContentParts.Count; i++)
			{
				(FContentParts[i] as TElASN1DataSource).Free();
			}
			FContentParts.Clear();
		}
		
		/// <internalonly/>
		internal Int32 GetContentPartCount()
		{
			return FContentParts.Count;
		}
		
		/// <internalonly/>
		internal byte []GetContent()
		{
			// The parts are joined in list order into one buffer. For example, parts of 3 and 5
			// bytes give an 8-byte result, and with no parts the result is the empty buffer.
			byte[] Result = SBUtils.__Global.EmptyBuffer();
			for (int i = 0; i < ContentPartCount; i++)
			{
				Result = (byte[])((TBufferTypeConst)Result + get_ContentParts(i).ToBuffer());
			}
			return Result;
		}
		
		/// <internalonly/>
		internal void SetContent(byte []Value)
		{
			// Setting content replaces all existing parts with a single part that holds Value.
			ClearContentParts();
			AddContentPart(Value);
		}
		
		/// <internalonly/>
		internal TElASN1DataSource GetDataSource()
		{
			// A part is created on demand, so index 0 always exists when the content is empty.
			// Because of this, reading DataSource changes ContentPartCount from 0 to 1.
			if (GetContentPartCount() == 0)
			{
				FContentParts.Add(new TElASN1DataSource());
			}
			return GetContentPart(0);
		}
		
		/// <summary>
		/// Used to get a recipient by its index.
		/// </summary>
		/// <param name="Index">The index of the recipient.</param>
		/// <returns>The recipient with the given index.</returns>
		[EditorBrowsable(EditorBrowsableState.Never)]public TElPKCS7Recipient GetRecipient(Int32 Index)
		{
			// An out-of-range index returns null rather than throwing. GetContentPart, by
			// contrast, indexes the list directly.
			if ((Index >= 0) && (Index < FRecipientList.Count))
			{
				return (FRecipientList[Index] as TElPKCS7Recipient);
			}
			return null;
		}
		
		/// <summary>
		/// Gets a content part by its index from the authenticated data content.
		/// </summary>
		/// <remarks>
		/// Use this method to read the content of the authenticated data structure.
		/// </remarks>
		/// <param name="Index">Index of the content part to return.</param>
		/// <returns>
		/// Content part of the structure addressed by the index, NOT null in case of success
		/// and null when the index exceeds the number of the content parts in the content.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]public TElASN1DataSource GetContentPart(Int32 Index)
		{
			return (FContentParts[Index] as TElASN1DataSource);
		}
		
		/// <summary>
		/// Creates an instance of the authenticated data class.
		/// </summary>
		public TElPKCS7AuthenticatedData()
		{
			FRecipientList = new ArrayList();
			FAuthenticatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			FUnauthenticatedAttributes = new SBPKCS7Utils.TElPKCS7Attributes();
			// The originator store is created without an owning component, so this object frees it
			// in Destroy.
			FOriginatorCerts = new SBCustomCertStorage.TElMemoryCertStorage((SBUtils.Component)null);
			FContentParts = new ArrayList();
			FVersion = 0;
		}
		
		/// <summary>
		/// Destroys an instance of the authenticated data class.
		/// </summary>
		public override void Destroy()
		{
			// Recipients are removed and freed one by one from index 0 before the list itself is
			// freed. Freeing only the list would leave the recipient objects unreleased.
			while (RecipientCount > 0)
			{
				RemoveRecipient(0);
			}
			// Content parts are freed before their list for the same reason.
			ClearContentParts();
			object Obj = FContentParts;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FContentParts = (ArrayList)Obj;
			Obj = FRecipientList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FRecipientList = (ArrayList)Obj;
			Obj = FAuthenticatedAttributes;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FAuthenticatedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)Obj;
			Obj = FUnauthenticatedAttributes;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FUnauthenticatedAttributes = (SBPKCS7Utils.TElPKCS7Attributes)Obj;
			Obj = FOriginatorCerts;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FOriginatorCerts = (SBCustomCertStorage.TElCustomCertStorage)Obj;
			SBUtils.__Global.ReleaseArrays(ref FMacAlgorithm, ref FMacAlgorithmParams, ref FDigestAlgorithm, ref FDigestAlgorithmParams, ref FContentType, ref FMac, ref FAuthenticatedAttributesPlain);
			base.Destroy();
		}
		
		/// <summary>
		/// Creates a new recipient for authenticated data.
		/// </summary>
		/// <returns>A number of a new created attribute.</returns>
		public Int32 AddRecipient()
		{
			return FRecipientList.Add(new TElPKCS7Recipient());
		}
		
		/// <summary>
		/// Used to remove a recipient of the authenticated data.
		/// </summary>
		/// <param name="Index">The index of the recipient to be removed.</param>
		/// <returns>True if the recipient was removed, or false otherwise.</returns>
		public Boolean RemoveRecipient(Int32 Index)
		{
			if ((Index >= 0) && (Index < FRecipientList.Count))
			{
				(FRecipientList[Index] as TElPKCS7Recipient).Free();
				FRecipientList.RemoveAt(Index);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Calculates the authenticated attributes plain value.
		/// </summary>
		/// <remarks>You may need to call this method before CalcMac if you've changed
		/// any of the authenticated attributes.</remarks>
		public void RecalculateAuthenticatedAttributes()
		{
			// The cache is emptied so that the next call re-encodes the current attributes. Call
			// this after changing AuthenticatedAttributes and before the MAC is computed over
			// them.
			SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, 0);
			GetAuthenticatedAttributesPlain();
		}
		
		/// <summary>
		/// Used to get or set the version of the authenticated data structure.
		/// </summary>
		public Int32 Version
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
		
		/// <summary>
		/// Contains a set of certificates, which, along with the certificates included in
		/// certificates component of SignedData type, can be used for verifying the signature of
		/// the authenticated data.
		/// </summary>
		public SBCustomCertStorage.TElCustomCertStorage OriginatorCerts
		{
			get
			{
				return FOriginatorCerts;
			}
		}
		
		/// <summary>
		/// Used to access a recipient by its index.
		/// </summary>
		/// <remarks>
		/// Use this property to access the recipients of authenticated data.
		/// This property follows a 0-based indexing system, so the first signer has the index of
		/// 0 and the last signer has the index of result of <see cref="T:SBPKCS7.TElPKCS7AuthenticatedData.RecipientCount">RecipientCount</see> - 1.
		/// </remarks>
		[System.Runtime.CompilerServices.IndexerName("Recipients")]
		public TElPKCS7Recipient this[Int32 Index]
		{
			get
			{
				return GetRecipient(Index);
			}
		}
		
		/// <summary>
		/// Gets a content part by its index from the authenticated data content.
		/// </summary>
		/// <remarks>
		/// Use this property to read the content of the authenticated data structure.
		/// </remarks>
		/// <param name="Index">Index of the content part to return.</param>
		/// <returns>Content part of the structure addressed by the index, NOT null in case of success.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public TElASN1DataSource get_ContentParts(Int32 Index)
		{
			return GetContentPart(Index);
		}
		
		/// <summary>
		/// Used to get a number of recipients in the authenticated data object.
		/// </summary>
		/// <remarks>
		/// Use this property to get a number of recipients of the authenticated data.
		/// </remarks>
		public Int32 RecipientCount
		{
			get
			{
				return GetRecipientCount();
			}
		}
		
		/// <summary>
		/// Used to set hashing algorithm for content.
		/// </summary>
		/// <remarks>AlgorithmIdentifier structure (see RFC2459)
		/// defining hashing algorithm, used by the authenticated data.</remarks>
		public byte []MacAlgorithm
		{
			get
			{
				return FMacAlgorithm;
			}
			set
			{
				SetMacAlgorithm(value);
			}
		}
		
		/// <summary>
		/// Used to set algorithm or hashing parameters for authenticated attributes.
		/// </summary>
		/// <remarks>AlgorithmIdentifier structure (see RFC2459)
		/// defining hashing algorithm, used for the authenticated attributes.</remarks>
		public byte []DigestAlgorithm
		{
			get
			{
				return FDigestAlgorithm;
			}
			set
			{
				SetDigestAlgorithm(value);
			}
		}
		
		/// <summary>
		/// Used to set ContentType attribute of the structure.
		/// </summary>
		/// <remarks>ASN.1 encoded value of the attribute.
		/// Optional Content type attribute indicates the kind of content being signed in
		/// the encapContentInfo. If this attribute is absent, the data is assumed to be DER-encoded
		/// attribute.</remarks>
		public byte []ContentType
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
		
		/// <summary>
		/// Data to be authenticated.
		/// </summary>
		public byte []Content
		{
			get
			{
				return GetContent();
			}
			set
			{
				SetContent(value);
			}
		}
		
		/// <summary>
		/// Used to get or set the authenticated attributes.
		/// </summary>
		/// <remarks>
		/// Use this object to get the authenticated attributes.
		/// </remarks>
		public SBPKCS7Utils.TElPKCS7Attributes AuthenticatedAttributes
		{
			get
			{
				return FAuthenticatedAttributes;
			}
		}
		
		/// <summary>
		/// Used to get or set the unauthenticated attributes.
		/// </summary>
		/// <remarks>
		/// Use this object to get the unauthenticated attributes.
		/// </remarks>
		public SBPKCS7Utils.TElPKCS7Attributes UnauthenticatedAttributes
		{
			get
			{
				return FUnauthenticatedAttributes;
			}
		}
		
		/// <summary>
		/// Used to set message authentication code (MAC) for content authentication.
		/// </summary>
		/// <remarks>Use this property to supply the MAC for the content.</remarks>
		public byte []Mac
		{
			get
			{
				return FMac;
			}
			set
			{
				SetMac(value);
			}
		}
		
		/// <summary>
		/// Returns the plain (that is, not encoded and not included into an EnvelopedData) authenticated attributes data.
		/// </summary>
		public byte []AuthenticatedAttributesPlain
		{
			get
			{
				return GetAuthenticatedAttributesPlain();
			}
		}
		
		/// <summary>
		/// Used to get a number of content parts in the authenticated data content.
		/// </summary>
		/// <remarks>
		/// Use this property get the number of content parts in the authenticated data content.
		/// </remarks>
		public Int32 ContentPartCount
		{
			get
			{
				return GetContentPartCount();
			}
		}
		
		/// <summary>
		/// Used to get a data source object for content.
		/// </summary>
		/// <remarks>
		/// Use this property to get a data source object for this structure content.
		/// </remarks>
		public TElASN1DataSource DataSource
		{
			get
			{
				return GetDataSource();
			}
		}
		
	}
	
	
	
	/// <summary>
	/// Timestamp and CRL from PKCS #7 TimeStampedData structure.
	/// </summary>
	/// <remarks>
	/// Type stores a Timestamp and CRL from PKCS #7 TimeStampedData structure.
	/// </remarks>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] public class TElPKCS7TimestampAndCRL : TSBDisposableBase
	{
		internal byte []FEncodedTimestamp;
		internal byte []FEncodedCRL;
		internal byte []FEncodedValue;
		/// <summary>
		/// All three setters store a copy of the value, so later changes to the caller's array do
		/// not affect this object.
		/// </summary>
		internal void SetEncodedTimestamp(byte []V)
		{
			FEncodedTimestamp = SBUtils.__Global.CloneBuffer(V);
		}
		
		internal void SetEncodedCRL(byte []V)
		{
			FEncodedCRL = SBUtils.__Global.CloneBuffer(V);
		}
		
		internal void SetEncodedValue(byte []V)
		{
			FEncodedValue = SBUtils.__Global.CloneBuffer(V);
		}
		
		/// <summary>
		/// Creates an instancs of the TimestampAndCRL class.
		/// </summary>
		public TElPKCS7TimestampAndCRL()
		{
			// The fields start as empty buffers rather than null. This lets readers take Length
			// without a null check until a setter assigns null.
			FEncodedCRL = SBUtils.__Global.EmptyBuffer();
			FEncodedTimestamp = SBUtils.__Global.EmptyBuffer();
			FEncodedValue = SBUtils.__Global.EmptyBuffer();
		}
		
		/// <summary>
		/// Destroys an instance of the TimestampAndCRL class.
		/// </summary>
		public override void Destroy()
		{
			SBUtils.__Global.ReleaseArrays(ref FEncodedCRL, ref FEncodedTimestamp, ref FEncodedValue);
			base.Destroy();
		}
		
		/// <summary>
		/// Used to get or set an encoded timestamp.
		/// </summary>
		/// <remarks>Use this property to get or set an encoded timestamp.</remarks>
		public byte []EncodedTimestamp
		{
			get
			{
				return FEncodedTimestamp;
			}
			set
			{
				SetEncodedTimestamp(value);
			}
		}
		
		/// <summary>
		/// Used to get or set an encoded CRL value.
		/// </summary>
		/// <remarks>Use this property to get or set an encoded CRL value.</remarks>
		public byte []EncodedCRL
		{
			get
			{
				return FEncodedCRL;
			}
			set
			{
				SetEncodedCRL(value);
			}
		}
		
		/// <summary>
		/// Used to get or set an encoded TimestampAndCRL value.
		/// </summary>
		/// <remarks>Use this property to get or set an encoded TimestampAndCRL value.</remarks>
		public byte []EncodedValue
		{
			get
			{
				return FEncodedValue;
			}
			set
			{
				SetEncodedValue(value);
			}
		}
		
	}
	
	
	
	/// <summary>
	/// Timestamped data.
	/// </summary>
	/// <remarks>
	/// Type stores the timestamped data object.
	/// </remarks>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] public class TElPKCS7TimestampedData : TSBDisposableBase
	{
		/// <summary>
		/// Byte-array fields are set through setters that copy the value. The getters return the
		/// stored arrays themselves.
		/// </summary>
		internal byte []FContentType;
		internal byte []FDataURI;
		internal bool FHashProtected;
		internal byte []FFileName;
		internal byte []FMediaType;
		internal bool FMetaDataAvailable;
		internal ArrayList FTimestamps;
		internal ArrayList FContentParts;
		internal void SetDataURI(byte []V)
		{
			FDataURI = SBUtils.__Global.CloneBuffer(V);
		}
		
		internal void SetFileName(byte []V)
		{
			FFileName = SBUtils.__Global.CloneBuffer(V);
		}
		
		internal void SetMediaType(byte []V)
		{
			FMediaType = SBUtils.__Global.CloneBuffer(V);
		}
		
		/// <summary>
		/// Used to get a number of Timestamps.
		/// </summary>
		/// <returns>The number of Timestamps.</returns>
		internal Int32 GetTimestampCount()
		{
			return FTimestamps.Count;
		}
		
		/// <summary>
		/// Adds the content information to the timestamped data structure.
		/// </summary>
		/// <param name="DataSource">The DataSource to be added</param>
		/// <returns>The index of new element in ContentParts list</returns>
		internal Int32 AddContentPart(TElASN1DataSource DataSource)
		{
			TElASN1DataSource Part = new TElASN1DataSource();
			DataSource.Clone(Part);
			return FContentParts.Add(Part);
		}
		
		/// <summary>
		/// Adds the content information to the timestamped data structure.
		/// </summary>
		/// <param name="Value">Content information.</param>
		/// <returns>The index of new element in ContentParts list</returns>
		internal Int32 AddContentPart(byte []Value)
		{
			TElASN1DataSource Part = new TElASN1DataSource();
			Part.Init(Value);
			return FContentParts.Add(Part);
		}
		
		/// <summary>
		/// Adds timestamped data content.
		/// </summary>
		/// <param name="Buffer">Buffer contains content.</param>
		/// <param name="StartIndex">Starting index of the content in the buffer.</param>
		/// <param name="Size">Size of the content in bytes to be extracted.</param>
		/// <returns>The index of new element in ContentParts list.</returns>
		internal Int32 AddContentPart(byte []Buffer, Int32 StartIndex, Int32 Size)
		{
			TElASN1DataSource Part = new TElASN1DataSource();
			Part.Init(Buffer, StartIndex, Size);
			return FContentParts.Add(Part);
		}
		
		/// <summary>
		/// Clears timestamped content. 
		/// </summary>
		internal void ClearContentParts()
		{
			for (int i = 0; i < FContentParts.Count; i++)
			{
				(FContentParts[i] as TElASN1DataSource).Free();
			}
			FContentParts.Clear();
		}
		
		/// <internalonly/>
		internal Int32 GetContentPartCount()
		{
			return FContentParts.Count;
		}
		
		/// <internalonly/>
		internal byte []GetContent()
		{
			byte[] Result = SBUtils.__Global.EmptyBuffer();
			for (int i = 0; i < ContentPartCount; i++)
			{
				Result = (byte[])((TBufferTypeConst)Result + get_ContentParts(i).ToBuffer());
			}
			return Result;
		}
		
		/// <internalonly/>
		internal void SetContent(byte []Value)
		{
			ClearContentParts();
			AddContentPart(Value);
		}
		
		/// <internalonly/>
		internal TElASN1DataSource GetDataSource()
		{
			if (GetContentPartCount() == 0)
			{
				// The same on-demand part creation applies here: reading DataSource on empty
				// content adds one empty part.
				FContentParts.Add(new TElASN1DataSource());
			}
			return GetContentPart(0);
		}
		
		/// <summary>
		/// Returns a timestamp by its index.
		/// </summary>
		/// <param name="Index">The index of the timestamp.</param>
		/// <returns>Timestamp and CRL encoded value, not null in case of success.</returns>
		internal TElPKCS7TimestampAndCRL GetTimestamps(Int32 Index)
		{
			if ((Index >= 0) && (Index < FTimestamps.Count))
			{
				return (FTimestamps[Index] as TElPKCS7TimestampAndCRL);
			}
			return null;
		}
		
		/// <summary>
		/// Gets a content part by its index from the timestamped data content.
		/// </summary>
		/// <remarks>
		/// Use this method to read the content of the timestamped data structure.
		/// </remarks>
		/// <param name="Index">Index of the content part to return.</param>
		/// <returns>
		/// Content part of the structure addressed by the index, NOT null in case of success
		/// and null when the index exceeds the number of the content parts in the content.
		/// </returns>
		[EditorBrowsable(EditorBrowsableState.Never)]public TElASN1DataSource GetContentPart(Int32 Index)
		{
			return (FContentParts[Index] as TElASN1DataSource);
		}
		
		/// <summary>
		/// Creates an instance of the timestamped data class.
		/// </summary>
		public TElPKCS7TimestampedData()
		{
			FTimestamps = new ArrayList();
			FContentParts = new ArrayList();
			FContentType = SBUtils.__Global.EmptyBuffer();
			FDataURI = SBUtils.__Global.EmptyBuffer();
			FHashProtected = false;
			FFileName = SBUtils.__Global.EmptyBuffer();
			FMediaType = SBUtils.__Global.EmptyBuffer();
			FMetaDataAvailable = false;
		}
		
		/// <summary>
		/// Destroys an instance of the timestamped data class.
		/// </summary>
		public override void Destroy()
		{
			// Timestamps are freed one at a time through RemoveTimestamp before their list is
			// freed.
			while (TimestampCount > 0)
			{
				RemoveTimestamp(0);
			}
			ClearContentParts();
			object Obj = FContentParts;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FContentParts = (ArrayList)Obj;
			Obj = FTimestamps;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FTimestamps = (ArrayList)Obj;
			SBUtils.__Global.ReleaseArrays(ref FContentType, ref FDataURI, ref FFileName, ref FMediaType, ref FContentType);
			base.Destroy();
		}
		
		/// <summary>
		/// Adds a timestamp to the timestamped data. 
		/// </summary>
		/// <returns>The index of the appended timestamp.</returns>
		public Int32 AddTimestamp()
		{
			return FTimestamps.Add(new TElPKCS7TimestampAndCRL());
		}
		
		/// <summary>
		/// Removes a timestamp from the timestamped data.
		/// </summary>
		/// <remarks>Use this method to remove a timestamp at specified index.</remarks>
		/// <param name="Index">The index of the timestamp to be removed.</param>
		/// <returns>False in case of failure (when the index exceeds the number of the counter signature attributes, for example) to remove a timestamp at specified index.</returns>
		public Boolean RemoveTimestamp(Int32 Index)
		{
			if ((Index < FTimestamps.Count) && (Index >= 0))
			{
				// The entry is taken out of the list before it is freed, so the list never holds a
				// freed object.
				object Obj = FTimestamps[Index] as TElPKCS7TimestampAndCRL;
				FTimestamps.RemoveAt(Index);
				SBUtils.__Global.FreeAndNil(ref Obj);
				return true;
			}
			return false;
		}
		
		/// <summary>
		/// Removes all timestamps from the timestamped data section.
		/// </summary>
		/// <remarks>Use this method to remove all timestamps from the timestamped data section at once.</remarks>
		public void ClearTimestamps()
		{
			// Every timestamp is freed first, and only then is the list cleared. Clearing first
			// would lose the references needed to free them.
			for (int i = 0; i < FTimestamps.Count; i++)
			{
				object Obj = FTimestamps[i] as TElPKCS7TimestampAndCRL;
				SBUtils.__Global.FreeAndNil(ref Obj);
			}
			FTimestamps.Clear();
		}
		
		/// <summary>
		/// Encodes the metadata as an ASN.1 SEQUENCE (tag 48). The hash-protected flag always comes
		/// first. The file name (UTF8String, tag 12) and the media type (IA5String, tag 22) are
		/// appended only when they are non-empty, so an empty value is left out rather than written
		/// as an empty string.
		/// </summary>
		public byte []WriteMetadata()
		{
			byte[] Result = null;
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			try
			{
				Tag.TagId = 48;
				TElASN1SimpleTag STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
				SBASN1Tree.__Global.ASN1WriteBoolean(STag, HashProtected);
				if ((FileName != null) && (FileName.Length > 0))
				{
					STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
					STag.TagId = 12;
					STag.Content = FileName;
				}
				if ((MediaType != null) && (MediaType.Length > 0))
				{
					STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
					STag.TagId = 22;
					STag.Content = MediaType;
				}
				// The same two-pass sizing is used here: the first call reports Size, the buffer
				// is sized to it, and the second call writes the bytes. The final SetLength trims
				// the buffer to the written length.
				int Size = 0;
				Tag.SaveToBuffer(ref Result, 0, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
				Tag.SaveToBuffer(ref Result, 0, ref Size);
				SBUtils.__Global.SetLength(ref Result, Size);
				return Result;
			}
			finally
			{
				object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Tag = (TElASN1ConstrainedTag)Obj;
			}
		}
		
		/// <summary>
		/// Builds a SEQUENCE. Its first field is the timestamp, loaded as a single encoded element,
		/// and its optional second field holds the CRL encoding. The CRL field is added only when
		/// EncodedCRL is non-empty, so a timestamp with no CRL yields a one-field sequence.
		/// </summary>
		public byte []WriteTimestampAndCRL(TElPKCS7TimestampAndCRL Ts)
		{
			TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
			Tag.TagId = 48;
			try
			{
				TElASN1ConstrainedTag CTag = Tag.GetField(Tag.AddField(true)) as TElASN1ConstrainedTag;
				CTag.TagId = 48;
				byte[] Buf = Ts.EncodedTimestamp;
				// A null timestamp is passed as a zero-length buffer rather than dereferenced.
				CTag.LoadFromBufferSingle(Buf, 0, (Buf != null) ? Buf.Length : 0);
				if ((Ts.EncodedCRL != null) && (Ts.EncodedCRL.Length > 0))
				{
					// The CRL is a whole DER element, so it is written as it is, without a header.
					TElASN1SimpleTag STag = Tag.GetField(Tag.AddField(false)) as TElASN1SimpleTag;
					STag.WriteHeader = false;
					STag.Content = Ts.EncodedCRL;
				}
				int Size = 0;
				// Buf is reused here as the output buffer. Its earlier contents have already been
				// loaded into the tree, and the two calls size it and then fill it.
				Tag.SaveToBuffer(ref Buf, 0, ref Size);
				SBUtils.__Global.SetLength(ref Buf, Size);
				Tag.SaveToBuffer(ref Buf, 0, ref Size);
				SBUtils.__Global.SetLength(ref Buf, Size);
				return Buf;
			}
			finally
			{
				object Obj = Tag;
				SBUtils.__Global.FreeAndNil(ref Obj);
				Tag = (TElASN1ConstrainedTag)Obj;
			}
		}
		
		/// <summary>
		/// Used to get or set data URI from the timestamped data metadata structure.
		/// </summary>
		/// <remarks>Use this property to get or set data URI value for the timestamped data.</remarks>
		public byte []DataURI
		{
			get
			{
				return FDataURI;
			}
			set
			{
				SetDataURI(value);
			}
		}
		
		/// <summary>
		/// Used to get or set hash protected flag for the timestamped data.
		/// </summary>
		/// <remarks>Use this property to get or set hash protected flag value.</remarks>
		public bool HashProtected
		{
			get
			{
				return FHashProtected;
			}
			set
			{
				FHashProtected = value;
			}
		}
		
		/// <summary>
		/// Used to get or set optional file name value for the timestamped data.
		/// </summary>
		/// <remarks>Use this property to get or set file name for the timestamped data.</remarks>
		public byte []FileName
		{
			get
			{
				return FFileName;
			}
			set
			{
				SetFileName(value);
			}
		}
		
		/// <summary>
		/// Used to get or set optional media type for the timestamped data.
		/// </summary>
		/// <remarks>Use this property to get or set media type for the timestamped data.</remarks>
		public byte []MediaType
		{
			get
			{
				return FMediaType;
			}
			set
			{
				SetMediaType(value);
			}
		}
		
		/// <summary>
		/// Used to get or set a flag to whether metadata is included into the resulting timestamped data object.
		/// </summary>
		/// <remarks>
		/// Use this property to pick whether to include the metadata (other than just the content type) into the resulting timestamped data object.
		/// By default, metadata is not included.
		/// </remarks>
		public bool MetaDataAvailable
		{
			get
			{
				return FMetaDataAvailable;
			}
			set
			{
				FMetaDataAvailable = value;
			}
		}
		
		/// <summary>
		/// Returns the timestamp and CRL encoded value at the specified index.
		/// </summary>
		/// <value>The Timestamp and CRL encoded value at the specified index.</value>
		[System.Runtime.CompilerServices.IndexerName("Timestamps")]
		public TElPKCS7TimestampAndCRL this[Int32 Index]
		{
			get
			{
				// An out-of-range index returns null, because GetTimestamps checks bounds.
				return GetTimestamps(Index);
			}
		}
		
		/// <summary>
		/// Used to get a number of timestamps in the timestamped data.
		/// </summary>
		/// <remarks>
		/// Use this property to get a number of the timestamps of the timestamped data.
		/// </remarks>
		public Int32 TimestampCount
		{
			get
			{
				return GetTimestampCount();
			}
		}
		
		/// <summary>
		/// Data to be timestamped.
		/// </summary>
		public byte []Content
		{
			get
			{
				return GetContent();
			}
			set
			{
				SetContent(value);
			}
		}
		
		/// <summary>
		/// Gets a content part by its index from the timestamped data content.
		/// </summary>
		/// <remarks>
		/// Use this method to read the content of the timestamped data structure.
		/// </remarks>
		/// <param name="Index">Index of the content part to return.</param>
		/// <returns>Content part of the structure addressed by the index, NOT null in case of success.</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public TElASN1DataSource get_ContentParts(Int32 Index)
		{
			return GetContentPart(Index);
		}
		
		/// <summary>
		/// Used to get a number of content parts in the timestamped data content.
		/// </summary>
		/// <remarks>
		/// Use this property get the number of content parts in the timestamped data content.
		/// </remarks>
		public Int32 ContentPartCount
		{
			get
			{
				return GetContentPartCount();
			}
		}
		
		/// <summary>
		/// Used to get a data source object for content.
		/// </summary>
		/// <remarks>
		/// Use this property to get a data source object for this structure content.
		/// </remarks>
		public TElASN1DataSource DataSource
		{
			get
			{
				return GetDataSource();
			}
		}
		
	}
	
}

namespace SBPKCS7
{
	/// <summary>
	/// PKCS#7-related error.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet=CharSet.Auto)] public class EElPKCS7Error : SBUtils.ESecureBlackboxError
	{
		
		public EElPKCS7Error(String Message) : base(Message)
		{
		}
		
		/// <summary>
		/// Code is passed through to the base error. Fake only selects a distinct overload
		/// signature and is forwarded unchanged.
		/// </summary>
		public EElPKCS7Error(String Message, Int32 Code, Int32 Fake = 0) : base(Message, Code, Fake)
		{
		}
		
		public EElPKCS7Error(String Message, Int32 Code, Boolean InsertCodeToErrorMessage, Int32 Fake = 0) : base(Message, Code, InsertCodeToErrorMessage, Fake)
		{
		}
	}
}
