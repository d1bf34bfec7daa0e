using System;

using SBUtils;

namespace SBPKCS7
{
	using SBPublicKeyCrypto;
	
    using SBCustomCertStorage;
	/// <summary>
	/// Signed-and-enveloped data owns its recipients, signers, certificate store and encrypted
	/// content, and frees them all in Destroy.
	/// </summary>
	[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
	public class TElPKCS7SignedAndEnvelopedData : TSBDisposableBase
    { 
        internal int FVersion;
        internal SBUtils.ArrayList FRecipientList; // of TElPKCS7Recipient
        internal SBUtils.ArrayList FSignerList; // of TElPKCS7Signer
        internal TElPKCS7EncryptedContent FEncryptedContent;
		internal SBCustomCertStorage.TElMemoryCertStorage FCertStorage;

        /// <summary>
        /// Constructs an object of type TElPKCS7SignedAndEnvelopedData.
        /// </summary>
        public TElPKCS7SignedAndEnvelopedData() : base() 
        {
			FEncryptedContent = new TElPKCS7EncryptedContent();
			FCertStorage = new SBCustomCertStorage.TElMemoryCertStorage(null);
			FRecipientList = new SBUtils.ArrayList();
			FSignerList = new SBUtils.ArrayList();

        }

        /// <summary>
        /// Destroys an object of type TElPKCS7SignedAndEnvelopedData.
        /// </summary>
        public override void Destroy() 
        {
			object Obj = FEncryptedContent;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FEncryptedContent = (TElPKCS7EncryptedContent)Obj;
			// Items are freed before their lists are freed, since freeing a list does not release
			// the objects it holds.
			while (FRecipientList.Count > 0)
			{
				(FRecipientList[0] as TElPKCS7Recipient).Free();
				FRecipientList.RemoveAt(0);
			}
			while (FSignerList.Count > 0)
			{
				(FSignerList[0] as TElPKCS7Signer).Free();
				FSignerList.RemoveAt(0);
			}
			Obj = FCertStorage;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FCertStorage = (SBCustomCertStorage.TElMemoryCertStorage)Obj;
			Obj = FRecipientList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FRecipientList = (SBUtils.ArrayList)Obj;
			Obj = FSignerList;
			SBUtils.__Global.FreeAndNil(ref Obj);
			FSignerList = (SBUtils.ArrayList)Obj;
			base.Destroy();
        }

        /// <summary>
        /// Gets a recipient by its index.
        /// </summary>
        /// <param name="Index">The index of the recipient.</param>
        /// <returns>A TElPKCS7Recipient object that has the index specified.</returns>
        public TElPKCS7Recipient GetRecipient(int Index) 
        {
			// Returns null for an index at or past the count rather than throwing. A negative
			// index is not checked here and reaches the list.
			TElPKCS7Recipient Result;
			if (Index < FRecipientList.Count)
				Result = FRecipientList[Index] as TElPKCS7Recipient;
			else
				Result = null;

			return Result;
        }

        /// <summary>
        /// Gets the count of recipients.
        /// </summary>
        /// <returns>The count of recipients.</returns>
        public int GetRecipientCount() 
        { 
			int Result = FRecipientList.Count;
			return Result;
        }

        /// <summary>
        /// Gets a signer by its index.
        /// </summary>
        /// <param name="Index">The index of the signer.</param>
        /// <returns>A TElPKCS7Signer object that has the index specified.</returns>
        public TElPKCS7Signer GetSigner(int Index) 
        { 
			// Returns null for an index at or past the count rather than throwing. A negative
			// index is not checked here and reaches the list.
			TElPKCS7Signer Result;
			if (Index < FSignerList.Count)
				Result = FSignerList[Index] as TElPKCS7Signer;
			else
				Result = null;

			return Result;
        }

        /// <summary>
        /// Gets the count of signers.
        /// </summary>
        public int GetSignerCount() 
        { 
			int Result = FSignerList.Count;
			return Result;
        }

        /// <summary>
        /// Adds a new recipient.
        /// </summary>
        /// <returns>The index of the added recipient.</returns>
        public int AddRecipient() 
        { 
			int Result = FRecipientList.Add(new TElPKCS7Recipient());
			return Result;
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
        /// Removes a recipient by its index.
        /// </summary>
        /// <param name="Index">The index of the recipient to remove</param>
        /// <returns>True if succeeded, otherwise False.</returns>
        public bool RemoveRecipient(int Index) 
        { 
			bool Result;
			// Returns false when the index is at or past the count. Otherwise the recipient is
			// freed before it is removed, because the list owns it.
			if (Index < FRecipientList.Count)
			{
				(FRecipientList[Index] as TElPKCS7Recipient).Free();
				FRecipientList.RemoveAt(Index);
				Result = true;
			}
			else
				Result = false;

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
        /// Gets or sets the version of the object.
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
        /// Gets a recipient by its index.
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("Recipients")]
        public TElPKCS7Recipient this[int Index] 
        {
			get
			{
			TElPKCS7Recipient Result = this.GetRecipient(Index);
			return Result;
			}
        }
        
        /// <summary>
        /// Gets a signer by its index.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName]
        public TElPKCS7Signer get_Signers(int Index)
        {
			TElPKCS7Signer Result = this.GetSigner(Index);
			return Result;
        }

        /// <summary>
        /// Gets the count of the recipients.
        /// </summary>
        public int RecipientCount 
        { 
			get
			{
			int Result = this.GetRecipientCount();
			return Result;
			}
        }
        
        /// <summary>
        /// Points to the encrypted data (and its content type).
        /// </summary>
        public TElPKCS7EncryptedContent EncryptedContent 
        { 
			get
			{
			return FEncryptedContent;
			}
        }

        /// <summary>
        /// The certificate storage for the certs of signers and recipients.
        /// </summary>
        public SBCustomCertStorage.TElMemoryCertStorage Certificates 
        { 
			get
			{
			return FCertStorage;
			}
        }

        /// <summary>
        /// Gets the count of the signers.
        /// </summary>
        public int SignerCount 
        { 
			get
			{
			int Result = this.GetSignerCount();
			return Result;
			}
        }
	}
}
