/*
 * Runs Diffie-Hellman modular exponentiation through the provider's encrypt and decrypt stream
 * interface. Each Init call checks the key material (public for encrypt, secret for decrypt) and
 * empties FSpool, each Update call appends input bytes to FSpool, and Final computes a power
 * modulo P and hands the result bytes to WriteToOutput. Encrypt computes G^x mod P and decrypt
 * computes PeerY^x mod P, where x is the spooled input if any was given and otherwise the key's X
 * property. The nested MetaClass singleton answers algorithm queries and builds instances, and the
 * static members of the outer class forward to it.
 */
using System;
using SBUtils;
using SBMath;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using static SBUtils.__Global;
using static SBMath.__Global;
using static SBCryptoProv.__Global;
using static SBConstants.__Global;
namespace SBCryptoProvBuiltInPKI{
	
	// DH public key algorithm
	public class TElBuiltInDHPublicKeyCrypto: TElBuiltInPublicKeyCrypto
	{
		/// <summary>
		/// Singleton created once in the static constructor; it matches only SB_ALGORITHM_PK_DH by
		/// integer id.
		/// </summary>
		public class MetaClass: TElBuiltInPublicKeyCrypto.MetaClass 
		{
			internal static readonly MetaClass fInstance;
			public MetaClass() : base()
			{
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			public static MetaClass Instance 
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
                    return typeof(TElBuiltInDHPublicKeyCrypto); 
                }
            }
			
			
			protected internal override bool IsAlgorithmSupported(int Alg)
			{
				bool Result = Alg == SB_ALGORITHM_PK_DH;
				return Result;
			}

			/// <summary>
			/// Returns false for every OID, so this class cannot be selected by OID.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(byte[] OID)
			{
				bool Result = false;
				return Result;
			}
			protected internal override string GetName()
			{
				string Result = "DH";
				return Result;
			}

			protected internal override string GetDescription()
			{
				string Result = "Implements Diffie-Hellman key exchange algorithm";
				return Result;
			}

			/// <summary>
			/// The constructors ignore both OID and Alg, so all three factory overloads yield
			/// equivalent objects.
			/// </summary>
			public override object @new(byte[] OID)
			{
				return new TElBuiltInDHPublicKeyCrypto(OID);
			}

			public override object @new(int Alg)
			{
				return new TElBuiltInDHPublicKeyCrypto(Alg);
			}

			public override object @new()
			{
				return new TElBuiltInDHPublicKeyCrypto();
			}
		};
		
		/// <summary>
		/// Input bytes collected between Init and Final; emptied by EncryptInit, DecryptInit and
		/// Reset, and released in Destroy.
		/// </summary>
		private byte[] FSpool;

		protected override Boolean GetSupportsEncryption()
		{
			Boolean Result = true;
			return Result;
		}

		protected override Boolean GetSupportsSigning()
		{
			Boolean Result = false;
			return Result;
		}

		/// <summary>
		/// Checks only the algorithm; the public or secret requirement is enforced later by
		/// EncryptInit or DecryptInit.
		/// </summary>
		protected override void SetKeyMaterial(TElCustomCryptoKey Material)
		{
			if (Material.Algorithm != SB_ALGORITHM_PK_DH)
				throw new EElBuiltInCryptoProviderError("Bad key material");
			
			FKeyMaterial = Material;
		}

		protected internal static bool IsAlgorithmSupported(int Alg)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(Alg);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] OID)
		{
			return MetaClass.fInstance.IsAlgorithmSupported(OID);
		}
		
		protected internal static string GetName()
		{
			return MetaClass.fInstance.GetName();
		}
		
		protected internal static string GetDescription()
		{
			return MetaClass.fInstance.GetDescription();
		}
		
		protected override void WriteToOutput(byte[] Buffer, int Index, int Size)
		{
			base.WriteToOutput(Buffer, Index, Size);
		}
		
		/// <summary>
		/// Clears the spool too, so a reset object starts with no pending input.
		/// </summary>
		protected override void Reset()
		{
			base.Reset();
			SetLength(ref FSpool, 0);
		}

		public TElBuiltInDHPublicKeyCrypto(byte[] OID) : base()
		{
		}

		public TElBuiltInDHPublicKeyCrypto(int Alg) : base()
		{
		}
		
		public TElBuiltInDHPublicKeyCrypto() : base()
		{
		}


		public override void Destroy()
		{
			ReleaseArray(ref FSpool);
			base.Destroy();
		}
		
		/// <summary>
		/// Emptying the spool drops any input left over from an earlier operation.
		/// </summary>
		public override void EncryptInit()
		{
			if (FKeyMaterial == null)
				throw new EElBuiltInCryptoProviderError("Bad key material");

			if (!FKeyMaterial.IsPublic)
				throw new EElBuiltInCryptoProviderError("Bad key material");

			SetLength(ref FSpool, 0);
		}
		
		public override void EncryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int Length;

			// A spool of 3 bytes fed 5 more grows to 8, with the new bytes copied from offset 3;
			// each call reallocates.
			Length = FSpool != null ? FSpool.Length : 0;
			SetLength(ref FSpool, Length + Size);
			Move(Buffer, Index, FSpool, Length, Size);
		}
		
		public override void EncryptFinal()
		{
			
			int ByteLength;
			byte[] Buffer = null;
			byte[] ZeroArray = null;
						
			byte[] G = null;
			byte[] X = null;
			byte[] P = null;
			
			TLInt lg, lx, lp;
			TLInt lresult;
				
			try
			{
				SetLength(ref ZeroArray, 0);
				LCreate(out lg);
				LCreate(out lx);
				LCreate(out lp);
				LCreate(out lresult);
				try
				{
					// A missing property yields EmptyBuffer(), which is then converted with its
					// own length.
					G = KeyMaterial.GetKeyProp((byte[])SB_KEYPROP_DH_G, EmptyBuffer());
					X = KeyMaterial.GetKeyProp((byte[])SB_KEYPROP_DH_X, EmptyBuffer());
					P = KeyMaterial.GetKeyProp((byte[])SB_KEYPROP_DH_P, EmptyBuffer());

					PointerToLInt(ref lg, G, G != null ? G.Length : 0);
				
					// A non-empty spool overrides the key's X, so a caller can supply the exponent
					// as input data.
					if (FSpool != null && FSpool.Length != 0)
						PointerToLInt(ref lx, FSpool, FSpool.Length);
					else
						PointerToLInt(ref lx, X, X != null ? X.Length : 0);
				
					PointerToLInt(ref lp, P, P != null ? P.Length : 0);
				
					// lresult = G^x mod P.
					LMModPower(lg, lx, lp, ref lresult, null, null, false);
					// TLInt length counts 32-bit words, so 32 words give a 128-byte buffer;
					// ByteLength is passed by ref, and WriteToOutput writes the count it holds
					// afterwards.
					ByteLength = lresult.Length * 4;
					SetLength(ref Buffer, ByteLength);
					LIntToPointer(lresult, ref Buffer, ref ByteLength);
					WriteToOutput(Buffer, 0, ByteLength);
				}
				finally
				{
					// The big integers are destroyed even if the exponentiation or output step
					// throws.
					LDestroy(ref lg);
					LDestroy(ref lx);
					LDestroy(ref lp);
					LDestroy(ref lresult);	
				}
			}
			finally
			{
				// The outer finally releases the byte arrays after the integers are gone, on
				// success or failure.
				ReleaseArray(ref Buffer);
				ReleaseArray(ref ZeroArray);
				ReleaseBuffer(ref G);
				ReleaseBuffer(ref X);
				ReleaseBuffer(ref P);
			}
		}
		
		public override void DecryptInit()
		{
			if (FKeyMaterial == null)
				throw new EElBuiltInCryptoProviderError("Bad key material");
			
			// Deriving a shared value needs the private side of the key, unlike EncryptInit.
			if (!FKeyMaterial.IsSecret)
				throw new EElBuiltInCryptoProviderError("Bad key material");
			
			SetLength(ref FSpool, 0);
		}
		
		public override void DecryptUpdate(byte[] Buffer, int Index, int Size)
		{
			int Length;
			
			Length = FSpool != null ? FSpool.Length : 0;
			SetLength(ref FSpool, Length + Size);
			Move(Buffer, Index, FSpool, Length, Size);
		}
		
		public override void DecryptFinal()
		{	
			int ByteLength;
			byte[] Buffer = null;
			byte[] ZeroArray = null;
			
			byte[] P = null;
			byte[] X = null;
			byte[] PeerY = null;
			
			TLInt ly, lx, lp;
			TLInt lresult;

			try
			{
				SetLength(ref ZeroArray, 0);
				LCreate(out ly);
				LCreate(out lx);
				LCreate(out lp);
				LCreate(out lresult);
				try
				{
					P = KeyMaterial.GetKeyProp((byte[])SB_KEYPROP_DH_P, EmptyBuffer());
					// PeerY is raised to x mod P, giving the DH shared value.
					PeerY = KeyMaterial.GetKeyProp((byte[])SB_KEYPROP_DH_PEER_Y, EmptyBuffer());

					PointerToLInt(ref ly, PeerY, PeerY != null ? PeerY.Length : 0);
				
					if (FSpool != null && FSpool.Length != 0)
						PointerToLInt(ref lx, FSpool, FSpool != null ? FSpool.Length : 0);
					else
					{
						// X is read only when no exponent was spooled.
						X = KeyMaterial.GetKeyProp((byte[])SB_KEYPROP_DH_X, EmptyBuffer());
						PointerToLInt(ref lx, X, X != null ? X.Length : 0);
					}
				
					PointerToLInt(ref lp, P, P != null ? P.Length : 0);
				
					LMModPower(ly, lx, lp, ref lresult, null, null, false);
					ByteLength = lresult.Length * 4;
					SetLength(ref Buffer, ByteLength);
					LIntToPointer(lresult, ref Buffer, ref ByteLength);
					WriteToOutput(Buffer, 0, ByteLength);
				}
				finally
				{
					LDestroy(ref ly);
					LDestroy(ref lx);
					LDestroy(ref lp);
					LDestroy(ref lresult);	
				}
			}
			finally
			{
				ReleaseArray(ref Buffer);
				ReleaseArray(ref ZeroArray);
				ReleaseBuffer(ref P);
				ReleaseBuffer(ref PeerY);
				ReleaseBuffer(ref X);
			}
		}
		
		public override Int64 EstimateOutputSize(byte[] InBuffer, Int64 InIndex, Int64 InSize, TSBBuiltInPublicKeyOperation Operation)
		{
			Int64 Result;
			// Bits are converted to whole bytes: 1024 bits give 128, and 1023 bits round down to
			// 127.
			int ByteSize = KeyMaterial.Bits >> 3;
			if ((Operation == TSBBuiltInPublicKeyOperation.pkoSign) || (Operation == TSBBuiltInPublicKeyOperation.pkoVerify))
				throw new EElBuiltInCryptoProviderError("Not a signing algorithm");
			
			if (KeyMaterial.Algorithm != SB_ALGORITHM_PK_DH)
				throw new EElBuiltInCryptoProviderError("Bad key material");
			
			// Input longer than the key size is refused; otherwise the estimate is always
			// ByteSize, whatever InSize is.
			if (((Operation == TSBBuiltInPublicKeyOperation.pkoDecrypt) || (Operation == TSBBuiltInPublicKeyOperation.pkoEncrypt)) && 
				(InSize > ByteSize))
				throw new EElBuiltInCryptoProviderError("Input too long");
			
			Result = ByteSize;
			return Result;
		}
		
		public override TElBuiltInPublicKeyCrypto.MetaClass GetMetaClass()
		{
			return MetaClass.fInstance;
		}
	}
}
