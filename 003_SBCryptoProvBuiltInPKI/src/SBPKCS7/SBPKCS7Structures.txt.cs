using System;
using System.ComponentModel;
using System.Linq;
using SBASN1Tree;
using SBUtils;
using SBPublicKeyCrypto;

namespace SBPKCS7
{
    using SBPKCS8;
    using SBCustomCertStorage;
    using SBCRLStorage;

    /// <summary>
    /// Signed data holds signers, certificate and CRL stores, content parts and cached encodings.
    /// Encoding itself goes through the owning message, so FOwner must be set before any save.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class TElPKCS7SignedData : TSBDisposableBase
    { 
        internal int FVersion;
        internal SBUtils.ArrayList FSignerList; // of TElPKCS7Signer
        internal SBCustomCertStorage.TElMemoryCertStorage FCertStorage;
        internal SBCRLStorage.TElMemoryCRLStorage FCRLStorage;
        internal TElPKCS7Message FOwner;
        internal byte[] FEncodedCertificates;
        internal byte[] FEncodedCRLs;
        internal byte[] FEnvelopedContentPrefix;
        internal byte[] FEnvelopedContentPostfix;
        internal byte[] FContentType;
        internal SBUtils.ArrayList FContentParts; // of TElASN1DataSource

        internal System.IO.MemoryStream FCurrContentSerializationStream;
        internal long FCurrContentSerializationStartOffset;
        internal long FCurrContentSerializationEndOffset;

        internal bool FIsMultipart;
        internal byte[] FRawMultipartContent;

        internal bool FPreserveCachedContent;
        internal bool FPreserveCachedElements;

        /// <summary>
        /// Stores a clone, so the caller keeps ownership of the source it passed in.
        /// </summary>
        internal int AddContentPart(TElASN1DataSource DataSource) 
        {
					TElASN1DataSource AuxDataSource = new TElASN1DataSource();
                    DataSource.Clone(AuxDataSource);
					int Result = FContentParts.Add(AuxDataSource);
					return Result;

        }

        internal int AddContentPart(byte[] Data) 
        {
					TElASN1DataSource DataSource = new TElASN1DataSource();
					DataSource.Init(Data);
					int Result = FContentParts.Add(DataSource);
					return Result;
        }

        internal int AddContentPart(byte[] Buffer, int StartIndex, int Size) 
        {
					TElASN1DataSource DataSource = new TElASN1DataSource();
					DataSource.Init(Buffer, StartIndex, Size);
					int Result = FContentParts.Add(DataSource);
					return Result;
        }

        public int AddContentPart() 
        { 
					int Result = FContentParts.Add(new TElASN1DataSource());
					return Result;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TElPKCS7Signer GetSigner(int Index) 
        {
					TElPKCS7Signer Result = FSignerList[Index] as TElPKCS7Signer;
					return Result;
        }

        internal int GetSignerCount() 
        {
					int Result = FSignerList.Count;
					return Result;
        }

        internal int GetContentPartCount() 
        {
					int Result = FContentParts.Count;
					return Result;
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public TElASN1DataSource GetContentPart(int Index) 
        { 
					TElASN1DataSource Result = FContentParts[Index] as TElASN1DataSource;
					return Result;
        }

        /// <summary>
        /// Concatenates all content parts in order. With no parts the result is an empty buffer.
        /// </summary>
        internal byte[] GetContent() 
        {
					byte[] Result = SBUtils.__Global.EmptyBuffer();
					{
					int stop215 = this.ContentPartCount - 1;
                	for (int i = 0; i <= stop215; i++)
					Result = (byte[]) ((SBConstants.TBufferTypeConst) Result + get_ContentParts((int) (i)).ToBuffer());
					}
					return Result;
        }

        internal void SetContent(byte[] Value) 
        {
					ClearContentParts();
					AddContentPart(Value);
        }

        /// <summary>
        /// Creates an empty first part on demand, so reading DataSource always yields part 0 and
        /// never null.
        /// </summary>
        internal TElASN1DataSource GetDataSource() 
        {
					if (GetContentPartCount() == 0)
					FContentParts.Add(new TElASN1DataSource());
					TElASN1DataSource Result = GetContentPart(0);
					return Result;
        }

        internal void SetContentType(byte[] V) 
        {
					FContentType = SBUtils.__Global.CloneBuffer(V);
        }

        /// <summary>
        /// Clears all content parts.
        /// </summary>
        public void ClearContentParts()
        {
					int stop216 = FContentParts.Count - 1;
                	for (int Counter = 0; Counter <= stop216; Counter++)
					(FContentParts[Counter] as TElASN1DataSource).Free();
					FContentParts.Clear();
        }

        /// <summary>
        /// Adds a new signer.
        /// </summary>
        /// <returns>The index of the added signer.</returns>
        public int AddSigner() 
        {
					int Result = FSignerList.Add(new TElPKCS7Signer());
					return Result;
        }

        /// <summary>
        /// Removes a signer by its index.
        /// </summary>
        /// <param name="Index">The index of the signer to remove</param>
        /// <returns>True if succeeded, otherwise False.</returns>
        public bool RemoveSigner(int Index) 
        {
					bool Result;
					// Only the upper bound is checked, so a negative index is not caught here and
					// reaches the list.
					if (Index < FSignerList.Count)
					{
						(FSignerList[Index] as TElPKCS7Signer).Free();
						FSignerList.RemoveAt(Index);
						Result = true;
					}
					else
					Result = false;

					return Result;
        }

        /// <summary>
        /// Encodes the certificate store as context tag 0 and the CRL store as context tag 1 and
        /// caches both encodings. An empty store caches an empty buffer.
        /// </summary>
        internal void SerializeCertsAndCRLs()
        {
            // If either cache is already filled and PreserveCachedElements is set, both caches are
            // kept as they are, even when the stores have changed since.
            if (((FEncodedCertificates != null && FEncodedCertificates.Length > 0) || (FEncodedCRLs != null && FEncodedCRLs.Length > 0)) && FPreserveCachedElements)
                return;

            TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
            try
            {
                {
                    byte[] Buffer = null;
                    if (FCertStorage.Count > 0)
                    {
                        FOwner.SaveCertificates(FCertStorage, Tag);

                        Tag.TagId = 160;
                        int len = 0;
                        // The first call with a null buffer only reports the required length in
                        // len. The second call writes into a buffer of that size.
                        Tag.SaveToBuffer(ref Buffer, 0, ref len);
                        SBUtils.__Global.SetLength(ref Buffer, len);
                        Tag.SaveToBuffer(ref Buffer, 0, ref len);
                        SBUtils.__Global.SetLength(ref Buffer, len);

                        FEncodedCertificates = SBUtils.__Global.CloneBuffer(Buffer);
                    }
                    else
                    {
                        FEncodedCertificates = SBUtils.__Global.EmptyBuffer();
                    }

                    // The same tag object is reused for the CRLs, so it must be cleared of the
                    // certificate fields first.
                    Tag.Clear();
                    if (FCRLStorage.Count > 0)
                    {
                        FOwner.SaveCRLs(FCRLStorage, Tag);

                        Tag.TagId = 161;
                        int len = 0;
                        Tag.SaveToBuffer(ref Buffer, 0, ref len);
                        SBUtils.__Global.SetLength(ref Buffer, len);
                        Tag.SaveToBuffer(ref Buffer, 0, ref len);
                        SBUtils.__Global.SetLength(ref Buffer, len);

                        FEncodedCRLs = SBUtils.__Global.CloneBuffer(Buffer);
                    }
                    else
                    {
                        FEncodedCRLs = SBUtils.__Global.EmptyBuffer();
                    }
                }
            }
            finally
            {
                object TagObject = Tag;
                SBUtils.__Global.FreeAndNil(ref TagObject);
            }
        }

        /// <summary>
        /// Encodes the content info sequence around the content without the content bytes
        /// themselves, keeping the bytes before them as the prefix and the bytes after them as the
        /// postfix. This lets large content be streamed between the two cached pieces rather than
        /// encoded in memory.
        /// </summary>
        internal void SerializeEnvelopedContent()
        {
            var x = this;

            TElASN1ConstrainedTag Tag = new TElASN1ConstrainedTag();
            try
            {
                Tag.TagId = 48;
                TElASN1SimpleTag STag = (Tag.GetField(Tag.AddField(false))) as TElASN1SimpleTag;
                STag.TagId = 6;

                if (FContentType != null && FContentType.Length > 0)
                    STag.Content = SBUtils.__Global.CloneBuffer(FContentType);
                else
                    STag.Content = (byte[])SBConstants.__Global.SB_OID_PKCS7_DATA;


                TElASN1ConstrainedTag ConstrTag;

                if (x.DataSource.Size > 0)
                {
                    // With implicit content the data goes straight into a context tag 0; otherwise
                    // it is an octet string inside a constructed context tag 0, which may use
                    // undefined size.
                    if (FOwner.UseImplicitContent)
                    {
                        STag = (Tag.GetField(Tag.AddField(false))) as TElASN1SimpleTag;
                        STag.TagId = 160;
                        x.DataSource.CloneVirtual(STag.DataSource);
                    }
                    else
                    {
                        ConstrTag = (Tag.GetField(Tag.AddField(true))) as TElASN1ConstrainedTag;
                        ConstrTag.TagId = 160;
                        ConstrTag.UndefSize = FOwner.UseUndefSize;
                        STag = (ConstrTag.GetField(ConstrTag.AddField(false))) as TElASN1SimpleTag;
                        STag.TagId = 4;
                        x.DataSource.CloneVirtual(STag.DataSource);
                    }

                    // These handlers record the stream positions where the content bytes begin and
                    // end. SkipVirtualData keeps the content itself out of the stream, so only the
                    // surrounding headers are written and the end offset should match the start
                    // offset.
                    STag.OnContentWriteBegin += HandleContentTagContentWriteBegin;
                    STag.OnContentWriteEnd += HandleContentTagContentWriteEnd;
                    STag.DataSource.SkipVirtualData = true;

                    Tag.UndefSize = FOwner.UseUndefSize;
                    
                    FCurrContentSerializationStartOffset = 0;
                    FCurrContentSerializationEndOffset = 0;
                    FCurrContentSerializationStream = new System.IO.MemoryStream();
                    try
                    {
                        Tag.SaveToStream(FCurrContentSerializationStream);

                        byte[] Buffer = null;

                        // The prefix is everything written before the content bytes began: the
                        // outer sequence header, the content type identifier and the header of the
                        // content wrapper. Concatenating prefix, content and postfix reproduces
                        // the full encoding.
                        SBUtils.__Global.SetLength(ref Buffer, (int)FCurrContentSerializationStartOffset);
                        FCurrContentSerializationStream.Position = 0;
                        FCurrContentSerializationStream.Read(Buffer, 0, Buffer?.Length ?? 0);
                        FEnvelopedContentPrefix = SBUtils.__Global.CloneBuffer(Buffer);

                        // The postfix runs from where the content bytes ended to the end of the
                        // stream, so it holds the closing of the content wrapper and of the outer
                        // sequence, including any end-of-contents markers when undefined sizes are
                        // used.
                        SBUtils.__Global.SetLength(ref Buffer, (int)(FCurrContentSerializationStream.Length - FCurrContentSerializationEndOffset));
                        FCurrContentSerializationStream.Position = FCurrContentSerializationEndOffset;
                        FCurrContentSerializationStream.Read(Buffer, 0, Buffer?.Length ?? 0);
                        FEnvelopedContentPostfix = SBUtils.__Global.CloneBuffer(Buffer);
                    }
                    finally
                    {
                        object StreamObject = FCurrContentSerializationStream;
                        SBUtils.__Global.FreeAndNil(ref StreamObject);
                        // FreeAndNil sets the local to null, so this writes null back to the
                        // field; the offset handlers must not run after this point.
                        FCurrContentSerializationStream = (System.IO.MemoryStream)StreamObject;
                    }
                }
                else
                {
                    Tag.UndefSize = FOwner.UseUndefSize;
                    byte[] Buffer = null;
                    int Len = 0;
                    Tag.SaveToBuffer(ref Buffer, 0, ref Len);
                    SBUtils.__Global.SetLength(ref Buffer, Len);
                    Tag.SaveToBuffer(ref Buffer, 0, ref Len);
                    SBUtils.__Global.SetLength(ref Buffer, Len);

                    FEnvelopedContentPrefix = SBUtils.__Global.CloneBuffer(Buffer);
                    FEnvelopedContentPostfix = SBUtils.__Global.EmptyBuffer();
                }
            }
            finally
            {
                object TagObject = Tag;
                SBUtils.__Global.FreeAndNil(ref TagObject);
            }
        }

        internal void HandleContentTagContentWriteBegin(object Sender)
        {
            FCurrContentSerializationStartOffset = FCurrContentSerializationStream.Position;
        }

        internal void HandleContentTagContentWriteEnd(object Sender)
        {
            FCurrContentSerializationEndOffset = FCurrContentSerializationStream.Position;
        }

        /// <summary>
        /// Saves signed data to a buffer.
        /// </summary>
        /// <param name="Buffer">Buffer to save the data to.</param>
        /// <param name="StartIndex">The index to save the data at.</param>
        /// <param name="Size">In: size of the buffer. Out: size of the saved data.</param>
        /// <returns>True if succeeded, otherwise False.</returns>
        public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) 
        {
					TElASN1ConstrainedTag Message;
					byte[] Temp = null;
					bool ret = false;
					Message = new TElASN1ConstrainedTag();
					try
					{
						FOwner.SaveSignedData(Message);
						if (Message.Count > 0)
						{
							SBUtils.__Global.SetLength(ref Temp, Size);
							ret = Message.GetField(0).SaveToBuffer(ref Temp, ref Size);
							if (ret)
							SBUtils.__Global.Move(Temp, 0, Buffer, StartIndex, Size);
							SBUtils.__Global.ReleaseArray(ref Temp);
						}
					}
					finally
					{
						object MessageObject = Message;
						SBUtils.__Global.FreeAndNil(ref MessageObject);
					}

					return ret;


        }

        /// <summary>
        /// Saves signed data to a stream.
        /// </summary>
        /// <param name="Stream">Stream to save data to.</param>
        public void SaveToStream(System.IO.Stream Stream)
        {
					TElASN1ConstrainedTag Message;
					Message = new TElASN1ConstrainedTag();
					try
					{
						FOwner.SaveSignedData(Message);
						if (Message.Count > 0)
							Message.GetField(0).SaveToStream(Stream);
					}
					finally
					{
						object MessageObject = Message;
						SBUtils.__Global.FreeAndNil(ref MessageObject);
					}
        }

        /// <summary>
        /// Prepares the object for serialization once its content and/or certificates and CRLs are loaded. 
        /// </summary>
        /// <param name="SerializeContent">True of the content parts should be serialized.</param>
        /// <param name="SerializeCertsAndCrls">True if the certs and CRLs storages should be serialized.</param>
        public void PreSerialize(bool SerializeContent, bool SerializeCertsAndCrls)
        {
					var x = this;
					if (SerializeCertsAndCrls)
					    x.SerializeCertsAndCRLs();
					if (SerializeContent)
					    x.SerializeEnvelopedContent();	
        }
        

        /// <summary>
        /// Constructs an object of type TElPKCS7SignedData.
        /// </summary>
        public TElPKCS7SignedData() : base() 
        {
					FCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
					FCRLStorage = new SBCRLStorage.TElMemoryCRLStorage();
					FSignerList = new SBUtils.ArrayList();
					FContentParts = new SBUtils.ArrayList();
					FIsMultipart = false;
					SBUtils.__Global.SetLength(ref FRawMultipartContent, 0);
					FPreserveCachedContent = false;
					FPreserveCachedElements = false;

        }

        /// <summary>
        /// Destroys an object of type TElPKCS7SignedData.
        /// </summary>
        public override void Destroy() 
        {
					var x = this;
					x.ClearContentParts();
					object Obj = FContentParts;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FContentParts = (SBUtils.ArrayList)Obj;
					Obj = FCertStorage;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)Obj;
					Obj = FCRLStorage;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FCRLStorage = (SBCRLStorage.TElMemoryCRLStorage)Obj;
					// Each signer is freed and then removed from the front until the list is
					// empty, since the list owns its signers.
					while (FSignerList.Count > 0)
					{
						(FSignerList[0] as TElPKCS7Signer).Free();
						FSignerList.RemoveAt(0);
					}
					
					Obj = FSignerList;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FSignerList = (SBUtils.ArrayList)Obj;
					SBUtils.__Global.ReleaseArrays(ref FEncodedCertificates,
						ref FEncodedCRLs,
						ref FEnvelopedContentPrefix,
						ref FEnvelopedContentPostfix,
						ref FContentType,
						ref FRawMultipartContent);
					base.Destroy();
        }

        /// <summary>
        /// Gets the count of signers.
        /// </summary>
        public int SignerCount 
        { 
					get
					{
					int Result = this.GetSignerCount();
					return Result;
					}
        }

        /// <summary>
        /// Gets or sets the version of the signed data.
        /// </summary>
        public int Version
        {
					get {
						return FVersion;
					} 
					set
					{
						FVersion = value;
					}
        }

        /// <summary>
        /// Certificates stored in the TElPKCS7SignedData instance.
        /// </summary>
        public SBCustomCertStorage.TElMemoryCertStorage Certificates 
        { 
					get
					{
					return FCertStorage;
					}
        }

        /// <summary>
        /// CRLs stored in the TElPKCS7SignedData instance.
        /// </summary>
        public SBCRLStorage.TElMemoryCRLStorage CRLs 
        { 
					get
					{
					return FCRLStorage;
					}
        }

        /// <summary>
        /// Gets or sets the enveloped data content.
        /// </summary>
        public byte[] Content
        {
					get
					{
					byte[] Result = this.GetContent();
					return Result;
					} 
					set
					{
					this.SetContent(value);
					}
        }

        /// <summary>
        /// Gets or sets the type of the content.
        /// </summary>
        public byte[] ContentType
        {
					get
					{
					return FContentType;
					} 
					set
					{
					this.SetContentType(value);
					}
        }

        /// <summary>
        /// Gets the signer by its index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Signers")]
        public TElPKCS7Signer this[int Index] 
        {
					get
					{
					TElPKCS7Signer Result = this.GetSigner(Index);
					return Result;
					}
        }

        /// <summary>
        /// Gets the count of content parts (this is usually 1).
        /// </summary>
        public int ContentPartCount 
        { 
					get
					{
					int Result = this.GetContentPartCount();
					return Result;
					}
        }

        /// <summary>
        /// Gets the content part by its index (usually this is the first one with the value of 0).
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public TElASN1DataSource get_ContentParts(int Index)
        { 
					TElASN1DataSource Result = this.GetContentPart(Index);
					return Result;
        }

        /// <summary>
        /// Gets the data source for the content.
        /// </summary>
        public TElASN1DataSource DataSource 
        { 
					get
					{
					TElASN1DataSource Result = this.GetDataSource();
					return Result;
					}
        }

        /// <summary>
        /// The encoded certificate storage.
        /// </summary>
        public byte[] EncodedCertificates 
        { 
					get
					{
					return FEncodedCertificates;
					}
        }

        /// <summary>
        /// The encoded CRLs storage.
        /// </summary>
        public byte[] EncodedCRLs 
        { 
					get
					{
					return FEncodedCRLs;
					}
        }

        /// <summary>
        /// Gets the enveloped content prefix (used in serialization).
        /// </summary>
        public byte[] EnvelopedContentPrefix 
        { 
					get
					{
					return FEnvelopedContentPrefix;
					}
        }

        /// <summary>
        /// Gets the enveloped content postfix (used in serialization).
        /// </summary>
        public byte[] EnvelopedContentPostfix 
        { 
					get
					{
					return FEnvelopedContentPostfix;
					}
        }

		/// <summary>
		/// Returns Flase if the content of the singned data object is BER-encoded or not multipart content,
		/// Returns True if the content is multipart.
		/// </summary>
		public bool IsMultipart
        { 
					get
					{
					return FIsMultipart;
					}
        }

		/// <summary>
		/// Returns the actual value of the content if the object's IsMultipart property is set. 
		/// </summary>
		public byte[] RawMultipartContent 
        { 
					get
					{
					return FRawMultipartContent;
					}
        }

        /// <summary>
        /// Specifies whether the cached content is to be preserved on serialization.
        /// </summary>
		public bool PreserveCachedContent
		{
		    get
		    {
		        return FPreserveCachedContent;
		    }
		    set
		    {
		        FPreserveCachedContent = value;
		    }
		}
		/// <summary>
		/// If set to true then the cached certificates, CRLs, and encrypted content are used as is.
		/// </summary>
		public bool PreserveCachedElements
		{
		    get
		    {		        
		        return FPreserveCachedElements;
		    }
		    set
		    {
		        FPreserveCachedElements = value;
		    }
		}
	}

    /// <summary>
    /// Digested data. Every setter stores a copy of the buffer passed in, so later changes by the
    /// caller do not affect the stored value.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class TElPKCS7DigestedData : TSBDisposableBase
    { 
        internal int FVersion;
        internal byte[] FDigestAlgorithm;
        internal byte[] FDigestAlgorithmParams;
        internal byte[] FContent;
        internal byte[] FDigest;

        internal void SetDigestAlgorithm(byte[] V) 
        {
					FDigestAlgorithm = SBUtils.__Global.CloneBuffer(V);
        }

        internal void SetDigestAlgorithmParams(byte[] V) 
        {
					FDigestAlgorithmParams = SBUtils.__Global.CloneBuffer(V);
        }

        internal void SetContent(byte[] V) 
        {
					FContent = SBUtils.__Global.CloneBuffer(V);
        }

        internal void SetDigest(byte[] V) 
        {
					FDigest = SBUtils.__Global.CloneBuffer(V);
        }

        /// <summary>
        /// Destroys an object of type TElPKCS7DigestedData.
        /// </summary>
        public override void Destroy() 
        {
					SBUtils.__Global.ReleaseArrays(ref FDigestAlgorithm,
						ref FDigestAlgorithmParams,
						ref FContent,
						ref FDigest);
					base.Destroy();
        }

        /// <summary>
        /// Gets or sets the digest algorithm.
        /// </summary>
        public byte[] DigestAlgorithm
        {
					get
					{
					return FDigestAlgorithm;
					} 
					set
					{
					this.SetDigestAlgorithm(value);
					}
        }

        /// <summary>
        /// Gets or sets the params of the digest algorithm.
        /// </summary>
        public byte[] DigestAlgorithmParams
        {
					get
					{
					return FDigestAlgorithmParams;
					} 
					set
					{
					this.SetDigestAlgorithmParams(value);
					}
        }

        /// <summary>
        /// Gets or sets the data being hashed.
        /// </summary>
        public byte[] Content
        {
					get
					{
					return FContent;
					} 
					set
					{
					this.SetContent(value);
					}
        }

        /// <summary>
        /// Gets or sets the hash of the content.
        /// </summary>
        public byte[] Digest
        {
					get
					{
					return FDigest;
					} 
					set
					{
					this.SetDigest(value);
					}
        }

        /// <summary>
        /// Gets or sets the version of the TElPKCS7DigestedData.
        /// </summary>
        public int Version
        {
					get {
						return FVersion;
					} 
					set
					{
						FVersion = value;
					}
        }
        
	}

    /// <summary>
    /// Encrypted data. Saving goes through the owning message, so FOwner must be set first.
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class TElPKCS7EncryptedData : TSBDisposableBase
    { 
        internal int FVersion;
        internal TElPKCS7EncryptedContent FEncryptedContent;
        internal TElPKCS7Message FOwner;

        /// <summary>
        /// Constructs an object of type TElPKCS7EncryptedData.
        /// </summary>
        public TElPKCS7EncryptedData() : base() 
        {
					FEncryptedContent = new TElPKCS7EncryptedContent();
        }

        /// <summary>
        /// Destroys an object of type TElPKCS7EncryptedData.
        /// </summary>
        public override void Destroy() 
        {
					object Obj = FEncryptedContent;
					SBUtils.__Global.FreeAndNil(ref Obj);
					FEncryptedContent = (TElPKCS7EncryptedContent)Obj;
					base.Destroy();
        }

        /// <summary>
        /// Saves the encrypted data to a buffer.
        /// </summary>
        /// <param name="Buffer">Buffer to save to.</param>
        /// <param name="StartIndex">Index to save at.</param>
        /// <param name="Size">In: the size of the buffer; out: the size of the saved data.</param>
        /// <returns>True if succeeded, otherwise False.</returns>
        public bool SaveToBuffer(ref byte[] Buffer, int StartIndex, ref int Size) 
        { 
					TElASN1ConstrainedTag Message;
					byte[] Temp = null;
					bool ret = false;
					Message = new TElASN1ConstrainedTag();
					try
					{
						FOwner.SaveEncryptedData(Message);
						if (Message.Count > 0)
						{
							SBUtils.__Global.SetLength(ref Temp, Size);
							ret = Message.GetField(0).SaveToBuffer(ref Temp, ref Size);
							if (ret)
							SBUtils.__Global.Move(Temp, 0, Buffer, StartIndex, Size);
							SBUtils.__Global.ReleaseArray(ref Temp);
						}
					}
					finally
					{
						object MessageObject = Message;
						SBUtils.__Global.FreeAndNil(ref MessageObject);
					}

					return ret;
        }

        /// <summary>
        /// Gets or sets the version of the data.
        /// </summary>
        public int Version {
					get {
						return FVersion;
					} 
					set {
						FVersion = value;
					}
        }

        /// <summary>
        /// The encrypted data
        /// </summary>
        public TElPKCS7EncryptedContent EncryptedContent 
        { 
					get
					{
					return FEncryptedContent;
					}
        }
    }
}
