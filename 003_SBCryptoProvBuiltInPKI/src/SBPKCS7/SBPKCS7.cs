/*
 * Holds three PKCS#7/CMS structures: enveloped data with its recipients and originator info,
 * compressed data kept as an ordered list of content parts, and a signer record with digest
 * settings, attributes and encoded values. Each class owns the child objects it creates in its
 * constructor and frees them in Destroy, so callers reach them through read-only properties
 * instead of replacing them. Byte-array setters store a copy of the value they are given, while
 * getters hand back the stored array itself. Enveloped data is serialized through its owning
 * message, and a signer is re-encoded through the namespace's SaveSignerInfo and ProcessSignerInfo
 * helpers.
 */
using System;



using System.Collections;



using System.ComponentModel;

using System.Runtime.InteropServices;



namespace SBPKCS7

{
	using SBUtils; 
	using SBPKCS7Utils;
	using SBCustomCertStorage;
	using SBCRLStorage;
	using SBASN1Tree;
	using SBConstants;

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class TElPKCS7EnvelopedData : TSBDisposableBase
    {
    	/// <summary>
    	/// Holds whatever the caller assigns; nothing in this class derives or validates it.
    	/// </summary>
    	internal Int32 FVersion;

        /// <summary>
        /// Owned list of TElPKCS7Recipient objects, created by AddRecipient and freed by
        /// RemoveRecipient, Clear or Destroy.
        /// </summary>
        internal ArrayList FRecipientList;
        internal TElPKCS7EncryptedContent FEncryptedContent;
        internal Int32 FContentEncryptionAlgorithm;

        // Are we CMS or PKCS#7 compliant?
        internal Boolean FCMSFormat;

        internal TElMemoryCertStorage FOriginatorCertificates;
        internal TElMemoryCRLStorage FOriginatorCRLs;
        internal TElPKCS7Attributes FUnprotectedAttributes;
        /// <summary>
        /// The message that serializes this structure; SaveToBuffer calls into it, so it must be
        /// assigned before saving.
        /// </summary>
        internal TElPKCS7Message FOwner;

        internal Int32 GetRecipientCount()
        {
            Int32 Result;
			Result = FRecipientList.Count;
            return Result;
        }

        /// <summary>
        /// Frees each recipient by taking from the front until the list is empty, so the list never
        /// holds a freed object. Originator certificates, CRLs and unprotected attributes are
        /// emptied as well. Version, algorithm and encrypted content are left untouched.
        /// </summary>
        internal void Clear()
        {
			while(FRecipientList.Count > 0)
            {
				TElPKCS7Recipient TempObj = (TElPKCS7Recipient)FRecipientList[0];
                FRecipientList.RemoveAt(0);
				object TempObj1 = TempObj;
				SBUtils.__Global.FreeAndNil(ref TempObj1);
				TempObj = (TElPKCS7Recipient)TempObj1;
            }

            FOriginatorCertificates.Clear();
            FOriginatorCRLs.Clear();
            FUnprotectedAttributes.Count = 0;
        }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public TElPKCS7Recipient GetRecipient(Int32 Index)
        {
            TElPKCS7Recipient Result;
            // Indexes at or past the end yield null rather than an exception, so the Recipients
            // indexer returns null, for example for index 3 when there are 3 recipients.
            if (Index < FRecipientList.Count)
				Result = (TElPKCS7Recipient)(FRecipientList[Index]);
            else
                Result = null;
            return Result;
        }

        public TElPKCS7EnvelopedData()
        {
            FEncryptedContent = new TElPKCS7EncryptedContent();
            FRecipientList = new ArrayList();
            FCMSFormat = false;
            FOriginatorCertificates = new TElMemoryCertStorage((Component)null);
            FOriginatorCRLs = new TElMemoryCRLStorage();
            FUnprotectedAttributes = new TElPKCS7Attributes();
        }

		/// <summary>
		/// Clear runs first so the recipient objects are freed before the list that holds them.
		/// Each owned object is then freed and its field set to null.
		/// </summary>
		public override void Destroy()
        {
            Clear();
			object TempObj = FRecipientList;
			SBUtils.__Global.FreeAndNil(ref TempObj);
            FRecipientList = (ArrayList)TempObj;

			object TempObj3 = FEncryptedContent;
			SBUtils.__Global.FreeAndNil(ref TempObj3);
			FEncryptedContent = (TElPKCS7EncryptedContent)TempObj3;
			object TempObj4 = FOriginatorCertificates;
			SBUtils.__Global.FreeAndNil(ref TempObj4);
			FOriginatorCertificates = (TElMemoryCertStorage)TempObj4;
			object TempObj5 = FOriginatorCRLs;
			SBUtils.__Global.FreeAndNil(ref TempObj5);
			FOriginatorCRLs = (TElMemoryCRLStorage)TempObj5;
			object TempObj6 = FUnprotectedAttributes;
			SBUtils.__Global.FreeAndNil(ref TempObj6);
			FUnprotectedAttributes = (TElPKCS7Attributes)TempObj6;
			base.Destroy();
		}

        /// <summary>
        /// Returns the new recipient's index, which is the count before the add. The caller then
        /// fetches it through the indexer and fills it in.
        /// </summary>
        public Int32 AddRecipient()
        {
            Int32 Result = FRecipientList.Add(new TElPKCS7Recipient());
            return Result;
        }

        /// <summary>
        /// Returns false and changes nothing when Index is at or past the end. Otherwise the
        /// recipient is removed and freed, and later recipients shift down by one index.
        /// </summary>
        public Boolean RemoveRecipient(Int32 Index)
        {
            Boolean Result;
            if (Index < FRecipientList.Count)
			{
                TElPKCS7Recipient TempObj = (TElPKCS7Recipient)(FRecipientList[Index]);
                FRecipientList.RemoveAt(Index);
				object TempObj1 = TempObj;
                SBUtils.__Global.FreeAndNil(ref TempObj1);
				TempObj = (TElPKCS7Recipient)TempObj1;
                Result = true;
			}
            else
                Result = false;

            return Result;
        }

        /// <summary>
        /// On entry Size is the space available. The owner writes the structure into a temporary
        /// tag, and only its first field is encoded. That encoding goes into a scratch buffer of
        /// Size bytes; on success Size becomes the encoded length and those bytes are copied into
        /// Buffer at StartIndex, so Buffer must have room for StartIndex plus Size.
        /// </summary>
        public Boolean SaveToBuffer(ref byte[] Buffer, Int32 StartIndex, ref Int32 Size)
		{
			Boolean result = false;
		    TElASN1ConstrainedTag Data = new TElASN1ConstrainedTag();
		    try
		    {
				FOwner.SaveEnvelopedData(Data);
                // When the owner added nothing, the result stays false and Size is left as passed
                // in.
                if (Data.Count > 0)
                {
                    byte[] TempBuffer = null;
                    SBUtils.__Global.SetLength(ref TempBuffer, Size);
                    result = Data.GetField(0).SaveToBuffer(ref TempBuffer, ref Size);
                    // A failed encode leaves Buffer untouched; Size then holds whatever the
                    // encoder reported.
                    if (result)
						SBUtils.__Global.Move(TempBuffer, 0, Buffer, StartIndex, Size);

                    SBUtils.__Global.ReleaseArray(ref TempBuffer);
                }
                
		    }
		    finally
		    {
				// The temporary tag is freed even when saving throws.
				object TempObj = Data;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Data = (TElASN1ConstrainedTag)TempObj;
		    }
		    
		    return result;
		}

		public Int32 Version
        {
            get { return FVersion; }
            set { FVersion = value; }
        }

        
		[System.Runtime.CompilerServices.IndexerName("Recipients")]
		public TElPKCS7Recipient this[Int32 Index]
        {
            get
            {
                TElPKCS7Recipient Result = GetRecipient(Index);
                return Result;
            }
        }

        
		public Int32 RecipientCount
        {
            get
            {
                Int32 Result = GetRecipientCount();
                return Result;
            }
        }
        
		/// <summary>
		/// Unlike the storages, the encrypted content object can be replaced. Destroy frees
		/// whatever object is held at that time.
		/// </summary>
		public TElPKCS7EncryptedContent EncryptedContent
        {
            get { return FEncryptedContent;  }
            set { FEncryptedContent = value; }
        }

		public Int32 ContentEncryptionAlgorithm
        {
            get { return FContentEncryptionAlgorithm; }
            set { FContentEncryptionAlgorithm = value; }
        }

        
		public Boolean CMSFormat
        {
            get { return FCMSFormat;  }
            set { FCMSFormat = value; }
        }

        
		public TElMemoryCertStorage OriginatorCertificates
        {
            get { return FOriginatorCertificates; }
        }

        
        public TElMemoryCRLStorage OriginatorCRLs
        {
            get { return FOriginatorCRLs; }
        }

        
		public TElPKCS7Attributes UnprotectedAttributes
        {
            get { return FUnprotectedAttributes; }
        }
    

    } // class TElPKCS7EnvelopedData

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class TElPKCS7CompressedData : TSBDisposableBase
    {
        internal Int32 FVersion;
        internal byte[] FContentType;
        /// <summary>
        /// Ordered list of TElASN1DataSource parts whose concatenation is the compressed content.
        /// Each part is owned by this list.
        /// </summary>
        internal ArrayList FCompressedContentParts;
		internal TElPKCS7Message FOwner;
        internal Int32 FFragmentSize;

        /// <summary>
        /// The source is cloned into a fresh part, so the caller keeps ownership of the object
        /// passed in.
        /// </summary>
        internal Int32 AddContentPart(TElASN1DataSource DataSource)
        {
            TElASN1DataSource Part = new TElASN1DataSource();
            DataSource.Clone(Part);
            Int32 Result = FCompressedContentParts.Add(Part);
            return Result;
        }

        internal Int32 AddContentPart(byte[] Value)
        {
            TElASN1DataSource Part = new TElASN1DataSource();
            Part.Init(Value);
			Int32 Result = FCompressedContentParts.Add(Part);
            return Result;
        }

        /// <summary>
        /// Frees each part and then empties the list; with no parts the loop body never runs.
        /// </summary>
        internal void ClearContentParts()
        {
			Int32 i = 0;
			Int32 stop__1 = FCompressedContentParts.Count - 1;
			if (i <= stop__1)
			{
				stop__1 = stop__1 + 1;
				do
				{
					((TElASN1DataSource)FCompressedContentParts[i]).Free();
				    i = i + 1;
				} while (i != stop__1);
			}
            
			FCompressedContentParts.Clear();
        }

        internal Int32 GetCompressedContentPartCount()
        {
            Int32 Result;
			Result = FCompressedContentParts.Count;
            return Result;
        }

        /// <summary>
        /// Concatenates the parts in list order into a new buffer; for example, parts of 3 and 5
        /// bytes give one 8-byte result. With no parts the result is the empty buffer.
        /// </summary>
        internal byte[] GetCompressedContent()
        {
            byte[] Result = SBUtils.__Global.EmptyBuffer();
			Int32 i = 0;
			Int32 stop__1 = FCompressedContentParts.Count - 1;
			if (i <= stop__1)
			{
				stop__1 = stop__1 + 1;
				do
				{
					Result = (byte[])((TBufferTypeConst)Result + ((TElASN1DataSource)FCompressedContentParts[i]).ToBuffer());
					i = i + 1;
				} while (i != stop__1);
			}
			return Result;
        }

        /// <summary>
        /// Replaces every existing part with a single part built from Value.
        /// </summary>
        internal void SetCompressedContent(byte[] Value)
        {
            ClearContentParts();
            AddContentPart(Value);
        }

        /// <summary>
        /// Creates an empty part when none exists, so the result is never null and is always part
        /// 0. Further parts are not merged into it.
        /// </summary>
        internal TElASN1DataSource GetDataSource()
        {
            if (GetCompressedContentPartCount() == 0)
				FCompressedContentParts.Add(new TElASN1DataSource());

            TElASN1DataSource Result = GetCompressedContentPart(0);
            return Result;
        }

        internal void SetContentType(byte[] V)
		{
			FContentType = SBUtils.__Global.CloneBuffer(V);
		}

        /// <summary>
        /// Unlike the recipient lookup, this check also rejects negative indexes, so any index
        /// outside the list yields null.
        /// </summary>
        internal TElASN1DataSource GetCompressedContentPart(Int32 Index)
        {
            TElASN1DataSource Result;
            if ((Index >= 0) && (Index < FCompressedContentParts.Count))
				Result = (TElASN1DataSource)(FCompressedContentParts[Index]);
            else
                Result = null;

            return Result;
        }

        /// <summary>
        /// Starts with no parts, an empty content type, no owner and a fragment size of 65536.
        /// </summary>
        public TElPKCS7CompressedData()
        {
            FVersion = (Int32)0;
            FContentType = SBUtils.__Global.EmptyBuffer();
            FCompressedContentParts = new ArrayList();
            FFragmentSize = (Int32)65536;
            FOwner = null;
        }

		/// <summary>
		/// Parts are freed before the list that holds them; the content type array is then
		/// released.
		/// </summary>
		public override void Destroy()
        {
            ClearContentParts();
			object TempObj = FCompressedContentParts;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FCompressedContentParts = (ArrayList)TempObj;
			SBUtils.__Global.ReleaseArray(ref FContentType);
			base.Destroy();
        }

        public Boolean SaveToBuffer(ref byte[] Buffer, Int32 StartIndex, ref Int32 Size)
        {
            Boolean result = false;
			return result;
        }

        public Int32 Version
        {
            get { return FVersion; }
            set { FVersion = value; }
        }

        /// <summary>
        /// The getter returns the stored array, so changes to it alter this object; the setter
        /// stores a copy.
        /// </summary>
        public byte[] ContentType
        {
            get { return FContentType; }
            set 
            { 
                SetContentType(value);
            }
        }

        
        public byte[] CompressedContent
        {
            get
            {
                byte[] Result = GetCompressedContent();
                return Result;
            }
            set
            {
                SetCompressedContent(value);
            }
        }

        [System.Runtime.CompilerServices.IndexerName("CompressedContentParts")]
        public TElASN1DataSource this[Int32 Index]
        {
            get
            {
				TElASN1DataSource Result = GetCompressedContentPart(Index);
                return Result;
            }
        }

        
        public Int32 CompressedContentPartCount
        {
            get
            {
                Int32 Result = GetCompressedContentPartCount();
                return Result;
            }
        }

        public Int32 FragmentSize
        {
            get { return FFragmentSize;  }
            set { FFragmentSize = value; }
        }
        
        public TElASN1DataSource DataSource
        {
            get
            {
				TElASN1DataSource Result = GetDataSource();
                return Result;
            }
        }

    } // class TElPKCS7CompressedData

	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public class TElPKCS7Signer : TSBDisposableBase
	{
		internal Int32 FVersion;
		/// <summary>
		/// Owned and never replaced; Assign copies into it in place, so references taken through
		/// Issuer stay valid.
		/// </summary>
		internal TElPKCS7Issuer FIssuer;
		internal byte[] FDigestAlgorithm;
		internal byte[] FDigestAlgorithmParams;
		internal TElPKCS7Attributes FAuthenticatedAttributes;
		internal TElPKCS7Attributes FUnauthenticatedAttributes;
		internal byte[] FDigestEncryptionAlgorithm;
		internal byte[] FDigestEncryptionAlgorithmParams;
		internal byte[] FEncryptedDigest;
		/// <summary>
		/// Cached encoding of the authenticated attributes. When it is non-empty it is returned as
		/// is, without re-encoding.
		/// </summary>
		internal byte[] FAuthenticatedAttributesPlain;
		internal byte[] FContent;
		internal byte[] FEncodedValue;
		internal byte[] FArchivalEncodedValue;

		/// <summary>
		/// Defaults to true and is carried over by Assign.
		/// </summary>
		internal Boolean FWriteNullInDigestEncryptionAlgID;

		/// <summary>
		/// Returns a copy of the cache when it holds data. Otherwise the attributes are encoded
		/// under tag 0x31, the ASN.1 SET tag, and the cache is filled before a copy of it is
		/// returned.
		/// </summary>
		protected byte[] GetAuthenticatedAttributesPlain()
		{
		    Int32 L = FAuthenticatedAttributesPlain?.Length ?? 0;
            if (L > 0)
            {
		        return SBUtils.__Global.CloneBuffer(FAuthenticatedAttributesPlain);
            }
		    else
		    {
				TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
                try
                {
                    SBPKCS7Utils.__Global.SaveAttributes(Tag, FAuthenticatedAttributes, 0x31);
                    var len = 0;
                    // Two passes: the first save, into an empty buffer, leaves the needed size in
                    // len; the buffer is then sized to len and the second save writes the bytes.
                    SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, len);
					Tag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref len);
					SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, len);
					Tag.SaveToBuffer(ref FAuthenticatedAttributesPlain, ref len);
		        }
				finally 
				{
				    object TempObj = Tag;
                    SBUtils.__Global.FreeAndNil(ref TempObj);
					Tag = (TElASN1ConstrainedTag)TempObj;
				}
            	return SBUtils.__Global.CloneBuffer(FAuthenticatedAttributesPlain);
            }
		}

		/// <summary>
		/// Each of these setters stores a copy, so later changes to the caller's array do not reach
		/// the signer.
		/// </summary>
		protected void SetDigestAlgorithm(byte[] V)
		{
			FDigestAlgorithm = SBUtils.__Global.CloneBuffer(V);
		}

		protected void SetDigestAlgorithmParams(byte[] V)
		{
			FDigestAlgorithmParams = SBUtils.__Global.CloneBuffer(V);
		}

		protected void SetDigestEncryptionAlgorithm(byte[] V)
		{
			FDigestEncryptionAlgorithm = SBUtils.__Global.CloneBuffer(V);
		}

		protected void SetDigestEncryptionAlgorithmParams(byte[] V)
		{
			FDigestEncryptionAlgorithmParams = SBUtils.__Global.CloneBuffer(V);
		}

		protected void SetEncryptedDigest(byte[] V)
		{
			FEncryptedDigest = SBUtils.__Global.CloneBuffer(V);
		}

		/// <summary>
		/// The attribute sets and the issuer are created here and owned for the signer's lifetime.
		/// The byte-array fields start null until set or assigned.
		/// </summary>
		public TElPKCS7Signer()
		{
			FAuthenticatedAttributes = new TElPKCS7Attributes();
			FUnauthenticatedAttributes = new TElPKCS7Attributes();
			FIssuer = new TElPKCS7Issuer();
			FWriteNullInDigestEncryptionAlgID = true;
		}

		/// <summary>
		/// Frees the owned attribute sets and issuer, then releases every byte-array field,
		/// including the cached encodings.
		/// </summary>
		public override void Destroy()
		{
			object TempObj = FAuthenticatedAttributes;
			SBUtils.__Global.FreeAndNil(ref TempObj);
			FAuthenticatedAttributes = (TElPKCS7Attributes)TempObj;
			object TempObj1 = FUnauthenticatedAttributes;
			SBUtils.__Global.FreeAndNil(ref TempObj1);
			FUnauthenticatedAttributes = (TElPKCS7Attributes)TempObj1;
			object TempObj2 = FIssuer;
			SBUtils.__Global.FreeAndNil(ref TempObj2);
			FIssuer = (TElPKCS7Issuer)TempObj2;
			SBUtils.__Global.ReleaseArrays(ref FDigestAlgorithm, ref FDigestAlgorithmParams, ref FDigestEncryptionAlgorithm, ref FDigestEncryptionAlgorithmParams, ref FEncryptedDigest, ref FAuthenticatedAttributesPlain, ref FContent, ref FEncodedValue, ref FArchivalEncodedValue);
			base.Destroy();
		}

		/// <summary>
		/// Shorthand for RecalculateAuthenticatedAttributes(false), which keeps the current
		/// attribute order.
		/// </summary>
		public void RecalculateAuthenticatedAttributes()
		{
			RecalculateAuthenticatedAttributes(false);
		}

		/// <summary>
		/// Changing AuthenticatedAttributes does not refresh the cache by itself, so this must run
		/// before AuthenticatedAttributesPlain is read again. Reorder sorts the attributes before
		/// they are encoded. The cache is emptied first so that GetAuthenticatedAttributesPlain
		/// encodes afresh.
		/// </summary>
		public void RecalculateAuthenticatedAttributes(Boolean Reorder)
		{
			if (Reorder)
				FAuthenticatedAttributes.SortLexicographically();

			SBUtils.__Global.SetLength(ref FAuthenticatedAttributesPlain, 0);
			GetAuthenticatedAttributesPlain();
		}

		/// <summary>
		/// Encodes this signer into a temporary tag and then passes that same tag to
		/// ProcessSignerInfo with this signer. The save must come first, since processing reads
		/// what it wrote. The tag is freed even if either step throws.
		/// </summary>
		public void Recalculate()
		{
			var Tag = new TElASN1ConstrainedTag();
			try
			{
				__Global.SaveSignerInfo(Tag, this);
				__Global.ProcessSignerInfo(Tag, this);
			}
			finally
			{
				object TempObj = Tag;
				SBUtils.__Global.FreeAndNil(ref TempObj);
				Tag = (TElASN1ConstrainedTag)TempObj;
			}
		}

		/// <summary>
		/// Deep copy: byte arrays are cloned, the issuer is assigned in place, and attributes are
		/// copied from the source into this signer's own sets. Source must not be null.
		/// </summary>
		public void Assign(TElPKCS7Signer Source)
		{
			FVersion = Source.FVersion;
			FIssuer.Assign(Source.FIssuer);	
			FDigestAlgorithm = SBUtils.__Global.CloneBuffer(Source.FDigestAlgorithm);
			FDigestAlgorithmParams = SBUtils.__Global.CloneBuffer(Source.FDigestAlgorithmParams);
			Source.FAuthenticatedAttributes.Copy(FAuthenticatedAttributes);
			Source.FUnauthenticatedAttributes.Copy(FUnauthenticatedAttributes);
			FDigestEncryptionAlgorithm = SBUtils.__Global.CloneBuffer(Source.FDigestEncryptionAlgorithm);
			FDigestEncryptionAlgorithmParams = SBUtils.__Global.CloneBuffer(Source.FDigestEncryptionAlgorithmParams);
			FEncryptedDigest = SBUtils.__Global.CloneBuffer(Source.FEncryptedDigest);
			FAuthenticatedAttributesPlain = SBUtils.__Global.CloneBuffer(Source.FAuthenticatedAttributesPlain);
			// Content is copied with CloneArray, unlike the other arrays, which use CloneBuffer.
			FContent = SBUtils.__Global.CloneArray(Source.FContent);
			FEncodedValue = SBUtils.__Global.CloneBuffer(Source.FEncodedValue);
			FArchivalEncodedValue = SBUtils.__Global.CloneBuffer(Source.FArchivalEncodedValue);
			FWriteNullInDigestEncryptionAlgID = Source.FWriteNullInDigestEncryptionAlgID;
		}

		public Int32 Version
		{
			get { return FVersion; }
			set { FVersion = value; }
		}

		public TElPKCS7Issuer Issuer
		{
			get { return FIssuer; }
		}

		public byte[] DigestAlgorithm
		{
			get { return FDigestAlgorithm; }
			set 
			{ 
				SetDigestAlgorithm(value);
			}
		}

		public byte[] DigestAlgorithmParams
		{
			get { return FDigestAlgorithmParams; }
			set 
			{ 
				SetDigestAlgorithmParams(value);
			}
		}
		
		public byte[] DigestEncryptionAlgorithm
		{
			get { return FDigestEncryptionAlgorithm; }
			set 
			{
				SetDigestEncryptionAlgorithm(value);
			}
		}

		public byte[] DigestEncryptionAlgorithmParams
		{
			get { return FDigestEncryptionAlgorithmParams; }
			set 
			{ 
				SetDigestEncryptionAlgorithmParams(value);
			}
		}
		
		/// <summary>
		/// Read-only because the set is owned here. Its items are edited in place, followed by
		/// RecalculateAuthenticatedAttributes.
		/// </summary>
		public TElPKCS7Attributes AuthenticatedAttributes
		{
			get { return FAuthenticatedAttributes; }
		}
		
		public TElPKCS7Attributes UnauthenticatedAttributes
		{
			get { return FUnauthenticatedAttributes;}
		}
		
		public byte[] EncryptedDigest
		{
			get { return FEncryptedDigest; }
			set
			{
				SetEncryptedDigest(value);
			}
		}
		
		/// <summary>
		/// Each read returns a fresh copy, building the encoding first when the cache is empty.
		/// </summary>
		public byte[] AuthenticatedAttributesPlain
		{
			get
			{
				byte[] Result = GetAuthenticatedAttributesPlain();
				return Result;
			}
		}

		/// <summary>
		/// Content, EncodedValue and ArchivalEncodedValue have no public setters; within this class
		/// they change only through Assign and Destroy.
		/// </summary>
		public byte[] Content
		{
			get { return FContent; }
		}
		
		public byte[] EncodedValue
		{
			get { return FEncodedValue; }
		}
		
		public byte[] ArchivalEncodedValue
		{
			get { return FArchivalEncodedValue; }
		}
		
	} // class TElPKCS7Signer

} // namespace SBPKCS7
