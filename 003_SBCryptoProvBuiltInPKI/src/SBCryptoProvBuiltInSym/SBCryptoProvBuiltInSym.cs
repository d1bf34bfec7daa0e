/*
 * Builds symmetric cipher objects on request from a list of per-algorithm metaclass singletons,
 * and supplies two such ciphers: a pass-through identity cipher and an RC4 stream cipher. The
 * factory fills its list on construction, then answers each request by asking every metaclass in
 * registration order whether it handles a numeric algorithm ID or an OID byte array. The first
 * metaclass that answers yes either builds the instance through its @new method or reports default
 * key and block lengths. Each cipher class exposes static helpers that forward to its metaclass
 * singleton, so class-level and metaclass-level queries give the same answers.
 */
using System;
using System.Collections;
using System.Security;
using System.Runtime.InteropServices;

#pragma warning disable 3021, 219, 108, 162, 109, 169, 649, 414

namespace SBCryptoProvBuiltInSym
{
	/// <summary>
	/// Keeps an ordered list of cipher metaclasses and resolves algorithm IDs or OIDs against it,
	/// so callers never name a concrete cipher class.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElBuiltInSymmetricCryptoFactory : SBUtils.TSBDisposableBase
	{
		/// <summary>
		/// Holds TElBuiltInSymmetricCrypto.MetaClass entries only. The search methods cast each
		/// entry back to that type, and list order decides which class wins when two classes claim
		/// the same algorithm.
		/// </summary>
		protected internal SBUtils.ArrayList FRegisteredClasses;
		
		/// <summary>
		/// Called once from the constructor. Its order of calls fixes the search order for every
		/// lookup.
		/// </summary>
		protected internal virtual void RegisterDefaultClasses()
		{
			TElBuiltInSymmetricCryptoFactory Self = this;
			// AES is registered first, so it is asked before every other class. The `as` cast to
			// the base metaclass type is what lets the subclass singletons share one list.
			Self.RegisterClass((TElBuiltInAESSymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltInIdentitySymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltInBlowfishSymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltInTwofishSymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltInCAST128SymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltInRC2SymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltInRC4SymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltInSEEDSymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltInRabbitSymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltInDESSymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltIn3DESSymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltInCamelliaSymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltInSerpentSymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
			Self.RegisterClass((TElBuiltInGOST28147SymmetricCrypto.MetaClass.Instance as TElBuiltInSymmetricCrypto.MetaClass));
		}

		/// <summary>
		/// Reads the list by position with no bounds check of its own. Valid indexes run from 0 to
		/// GetRegisteredClassCount() - 1.
		/// </summary>
		protected internal TElBuiltInSymmetricCrypto.MetaClass GetRegisteredClass(int Index)
		{
			 TElBuiltInSymmetricCrypto.MetaClass result = FRegisteredClasses[Index] as TElBuiltInSymmetricCrypto.MetaClass;
			return result;
		}

		protected internal int GetRegisteredClassCount()
		{
			 int result = FRegisteredClasses.Count;
			return result;
		}

		/// <summary>
		/// The list must exist before RegisterDefaultClasses adds to it, which is why the
		/// allocation comes first.
		/// </summary>
		public TElBuiltInSymmetricCryptoFactory() : base()
		{
			FRegisteredClasses = new SBUtils.ArrayList();
			RegisterDefaultClasses();
		}
		
		public override void  Destroy()
		{
			// FreeAndNil takes an object by ref, so the field goes through a temporary variable
			// and is assigned back, leaving FRegisteredClasses null afterward.
			object temp_object = FRegisteredClasses; SBUtils.__Global.FreeAndNil(ref temp_object); FRegisteredClasses = (SBUtils.ArrayList)temp_object;
			base.Destroy();
		}
		
		/// <summary>
		/// Appends with no duplicate check. A class registered after the defaults is searched last,
		/// so it cannot take over an ID that a default class already accepts.
		/// </summary>
		public void  RegisterClass(TElBuiltInSymmetricCrypto.MetaClass Cls)
		{
			FRegisteredClasses.Add(Cls as object);
		}
		
		public TElBuiltInSymmetricCrypto CreateInstance(byte[] OID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			int I;
			TElBuiltInSymmetricCrypto.MetaClass MC;
			TElBuiltInSymmetricCrypto Result = null;
			I = 0;
			int stop = FRegisteredClasses.Count - 1;
			if (I <= stop)
				do
				{
					MC = FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass;
					if (MC.IsAlgorithmSupported(OID))
					{
						Result = MC.@new(OID, Mode) as TElBuiltInSymmetricCrypto;
						break;
					}
					I++;
				} while(!(I == stop + 1));
			return Result;
		}
		
		/// <summary>
		/// Same first-match search as the OID overload, keyed on the numeric algorithm ID, and null
		/// is returned when nothing matches.
		/// </summary>
		public TElBuiltInSymmetricCrypto CreateInstance(int Alg, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
		{
			int I;
			TElBuiltInSymmetricCrypto.MetaClass MC;
			TElBuiltInSymmetricCrypto Result = null;
			I = 0;
			int stop = FRegisteredClasses.Count - 1;
			if (I <= stop)
				do
				{
					MC = FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass;
					if (MC.IsAlgorithmSupported(Alg))
					{
						Result = MC.@new(Alg, Mode) as TElBuiltInSymmetricCrypto;
						break;
					}
					I++;
				} while(!(I == stop + 1));
			return Result;
		}
		
		/// <summary>
		/// True as soon as any registered metaclass accepts the OID. An empty list yields false.
		/// </summary>
		public bool IsAlgorithmSupported(byte[] OID)
		{
			int I;
			bool Result = false;
			I = 0;
			int stop = FRegisteredClasses.Count - 1;
			if (I <= stop)
				do
				{
					if ((FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).IsAlgorithmSupported(OID))
					{
						Result = true;
						break;
					}
					I++;
				} while(!(I == stop + 1));
			return Result;
		}
		
		public bool IsAlgorithmSupported(int Alg)
		{
			int I;
			bool Result = false;
			I = 0;
			int stop = FRegisteredClasses.Count - 1;
			if (I <= stop)
				do
				{
					if ((FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).IsAlgorithmSupported(Alg))
					{
						Result = true;
						break;
					}
					I++;
				} while(!(I == stop + 1));
			return Result;
		}
		
		/// <summary>
		/// Only the first matching metaclass writes KeyLen and BlockLen. When nothing matches, both
		/// ref values keep what the caller passed in and the result is false.
		/// </summary>
		public bool GetDefaultKeyAndBlockLengths(int Alg, ref int KeyLen, ref int BlockLen)
		{
			int I;
			bool Result = false;
			I = 0;
			int stop = FRegisteredClasses.Count - 1;
			if (I <= stop)
				do
				{
					if ((FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).IsAlgorithmSupported(Alg))
					{
						(FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).GetDefaultKeyAndBlockLengths(Alg, ref KeyLen, ref BlockLen);
						Result = true;
						break;
					}
					I++;
				} while(!(I == stop + 1));
			return Result;
		}
		
		/// <summary>
		/// OID counterpart of the ID overload, with the same first-match rule and the same
		/// untouched outputs on failure.
		/// </summary>
		public bool GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			int I;
			bool Result = false;
			I = 0;
			int stop = FRegisteredClasses.Count - 1;
			if (I <= stop)
				do
				{
					if ((FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).IsAlgorithmSupported(OID))
					{
						(FRegisteredClasses[I] as TElBuiltInSymmetricCrypto.MetaClass).GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
						Result = true;
						break;
					}
					I++;
				} while(!(I == stop + 1));
			return Result;
		}

		/// <summary>
		/// IndexerName makes this indexer visible as RegisteredClasses to other .NET languages. It
		/// shares GetRegisteredClass's lack of bounds checking.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("RegisteredClasses")]
		public TElBuiltInSymmetricCrypto.MetaClass this[int Index]
		{
			get { return GetRegisteredClass(Index); }
		}

		public int RegisteredClassCount
		{
			get { return GetRegisteredClassCount(); }
		}
		
    }

	/// <summary>
	/// A cipher that copies input to output unchanged, treated as a stream cipher with a one-byte
	/// block.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElBuiltInIdentitySymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Stores the key as given, without checking its length, because no key is used.
		/// </summary>
		protected override void  SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			FKeyMaterial = Material;
		}
		
		/// <summary>
		/// Moves Size bytes from Buffer at Index to OutBuffer at OutIndex. Decryption does the same
		/// move, so the two operations invert each other trivially.
		/// </summary>
		protected override void  EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			SBUtils.__Global.Move(Buffer, Index, OutBuffer, OutIndex, Size);
		}
		
		protected override void  DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			SBUtils.__Global.Move(Buffer, Index, OutBuffer, OutIndex, Size);
		}
		
		/// <summary>
		/// There is no key schedule, so both expansion hooks are left empty.
		/// </summary>
		protected override void  ExpandKeyForEncryption()
		{
		}
		
		protected override void  ExpandKeyForDecryption()
		{
		}
		
		/// <summary>
		/// Static forwarders let code query the cipher class without an instance, and they give the
		/// same answers as the metaclass singleton.
		/// </summary>
		protected internal static bool StreamCipher()
		{
			return TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance.StreamCipher();
		}
		
		protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}
		
		/// <summary>
		/// All three constructors set the same sizes: key size 0 and block size 1, so data of any
		/// length can be processed.
		/// </summary>
		public TElBuiltInIdentitySymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			FKeySize = 0;
			FBlockSize = 1;
		}
		
		public TElBuiltInIdentitySymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			FKeySize = 0;
			FBlockSize = 1;
		}
		
		public TElBuiltInIdentitySymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			FKeySize = 0;
			FBlockSize = 1;
		}
		
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInIdentitySymmetricCrypto.MetaClass.fInstance;
		}

		/// <summary>
		/// Singleton metaclass for the identity cipher, registered in the factory, and the only way
		/// the factory creates identity instances.
		/// </summary>
		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		new public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			static internal readonly MetaClass fInstance;

			public static MetaClass Instance
			{
				get { return fInstance; }
			}

			override public Type ActualType
			{
				get { return typeof(TElBuiltInIdentitySymmetricCrypto); }
			}
			
			/// <summary>
			/// The static constructor creates the singleton, so Instance and fInstance are non-null
			/// before the first use of either.
			/// </summary>
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			protected internal override bool StreamCipher()
			{
				 bool result = true;
				return result;
			}
			
			protected internal override bool IsAlgorithmSupported(int AlgID)
			{
				 // Only the numeric ID 28682 is accepted. OIDs are matched byte for byte against
				 // SB_OID_IDENTITY.
				 bool result = AlgID == 28682;
				return result;
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				 bool result = SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_IDENTITY);
				return result;
			}
			
			/// <summary>
			/// Both overloads report 0 for both lengths, whatever ID or OID is passed.
			/// </summary>
			protected internal override void  GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
                KeyLen = 0;
				BlockLen = 0;
			}
			
			protected internal override void  GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 0;
				BlockLen = 0;
			}
			
			/// <summary>
			/// Factory hook: each overload calls the matching constructor, passing the ID or OID
			/// and the mode.
			/// </summary>
			public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInIdentitySymmetricCrypto(AlgID, Mode);
			}
			
			public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInIdentitySymmetricCrypto(AlgOID, Mode);
			}
			
			public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInIdentitySymmetricCrypto(Mode);
			}
			
		}
	}

	/// <summary>
	/// RC4 stream cipher over an SBRC4 context, with an option to throw away leading keystream
	/// bytes after each initialisation.
	/// </summary>
	[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
	public class TElBuiltInRC4SymmetricCrypto : TElBuiltInSymmetricCrypto
	{
		/// <summary>
		/// Number of keystream bytes discarded in InitializeEncryption or InitializeDecryption.
		/// Zero or negative means nothing is skipped.
		/// </summary>
		protected int FSkipKeyStreamBytes;
		/// <summary>
		/// RC4 state that advances with every byte processed, so encrypt and decrypt calls must run
		/// in stream order.
		/// </summary>
		protected SBRC4.TRC4Context FContext;
		/// <summary>
		/// Accepts keys of 1 to 32 bytes, and a null value counts as length 0. A 16-byte key
		/// passes, while an empty or 33-byte key raises "Invalid key material" before the base
		/// class stores it.
		/// </summary>
		protected override void  SetKeyMaterial(SBCryptoProv.TElCustomCryptoKey Material)
		{
			if ((Material.Value == null ? 0 : ((Array)Material.Value).Length) < 1 || (Material.Value == null ? 0 : ((Array)Material.Value).Length) > 32)
				throw new EElSymmetricCryptoError("Invalid key material");
			base.SetKeyMaterial(Material);
		}
		
		/// <summary>
		/// RC4 Encrypt is always called on copies starting at offset 0. Input is copied into Tmp,
		/// the output is produced in TmpOut, and the result is moved to OutBuffer at OutIndex.
		/// </summary>
		protected override void  EncryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			byte[] Tmp = null;
			byte[] TmpOut = null;
			try
			{
				SBUtils.__Global.SetLength(ref Tmp, Size);
				SBUtils.__Global.SetLength(ref TmpOut, Size);
				SBUtils.__Global.Move(Buffer, Index, Tmp, 0, Size);
				SBRC4.__Global.Encrypt(ref FContext, Tmp, ref TmpOut, (uint)Size);
				SBUtils.__Global.Move(TmpOut, 0, OutBuffer, OutIndex, Size);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Tmp, ref TmpOut);
			}
		}
		
		protected override void  DecryptStreamBlock(byte[] Buffer, int Index, ref byte[] OutBuffer, int OutIndex, int Size)
		{
			byte[] Tmp = null;
			byte[] TmpOut = null;
			try
			{
				// When either offset is non-zero, the data goes through temporary buffers as in
				// encryption. When both are 0, Buffer and OutBuffer go straight to Decrypt and no
				// copies are made.
				if (Index != 0 || OutIndex != 0)
				{
					SBUtils.__Global.SetLength(ref Tmp, Size);
					SBUtils.__Global.SetLength(ref TmpOut, Size);
					SBUtils.__Global.Move(Buffer, Index, Tmp, 0, Size);
					SBRC4.__Global.Decrypt(ref FContext, Tmp, ref TmpOut, (uint)Size);
					SBUtils.__Global.Move(TmpOut, 0, OutBuffer, OutIndex, Size);
				}
				else
					SBRC4.__Global.Decrypt(ref FContext, Buffer, ref OutBuffer, (uint)Size);
			}
			finally
			{
				SBUtils.__Global.ReleaseArrays(ref Tmp, ref TmpOut);
			}
		}
		
		/// <summary>
		/// Rebuilds the RC4 state from the key, restarting the keystream. Decryption uses the same
		/// setup because RC4 encrypts and decrypts with the same keystream.
		/// </summary>
		protected override void  ExpandKeyForEncryption()
		{
			SBRC4.__Global.Initialize(ref FContext, FKeyMaterial.Value);
		}
		
		protected override void  ExpandKeyForDecryption()
		{
			SBRC4.__Global.Initialize(ref FContext, FKeyMaterial.Value);
		}
		
		protected internal static bool StreamCipher()
		{
			return TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance.StreamCipher();
		}
		
		protected internal static bool IsAlgorithmSupported(int AlgID)
		{
			return TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgID);
		}
		
		protected internal static bool IsAlgorithmSupported(byte[] AlgOID)
		{
			return TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
		}
		
		protected internal static void GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
		{
			TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
		}
		
		/// <summary>
		/// Accepts only the numeric ID 28673 with mode cmDefault. Any other mode raises "Invalid
		/// cipher mode of operation", and any other ID raises "Unsupported algorithm".
		/// </summary>
		public TElBuiltInRC4SymmetricCrypto(int AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(Mode)
		{
			if (AlgID == 28673)
			{
				if (Mode != TSBBuiltInSymmetricCryptoMode.cmDefault)
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
				FBlockSize = 1;
				FSkipKeyStreamBytes = 0;
			}
			else
				throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm ({0})", AlgID));
		}
		
		/// <summary>
		/// Passes the OID to the base constructor, then rejects any OID other than SB_OID_RC4 and
		/// any non-default mode. A matching OID is stored in FOID.
		/// </summary>
		public TElBuiltInRC4SymmetricCrypto(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : base(AlgOID, Mode)
		{
			if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RC4))
			{
				if ((Mode == TSBBuiltInSymmetricCryptoMode.cmDefault ? 1 : 0) == 0)
					throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
				FOID = AlgOID;
			}
			else
				throw new EElSymmetricCryptoError(String.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(AlgOID)));
		}
		
		/// <summary>
		/// Delegates to the numeric constructor with ID 28673, so the same mode check applies.
		/// </summary>
		public TElBuiltInRC4SymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault) : 
				this(28673, Mode)
		{
		}
		
		/// <summary>
		/// The skip runs after base.InitializeEncryption, so SkipKeystreamBytes must be set before
		/// this call to take effect.
		/// </summary>
		public override void  InitializeEncryption()
		{
			byte[] Tmp = null;
			byte[] TmpOut = null;
			base.InitializeEncryption();
			// A scratch buffer of FSkipKeyStreamBytes bytes is run through the cipher and the
			// output thrown away, which only moves the keystream forward. For example, 768 means
			// the first real byte uses keystream byte 769.
			if (FSkipKeyStreamBytes > 0)
			{
				SBUtils.__Global.SetLength(ref Tmp, FSkipKeyStreamBytes);
				SBUtils.__Global.SetLength(ref TmpOut, FSkipKeyStreamBytes);
				try
				{
					SBRC4.__Global.Encrypt(ref FContext, Tmp, ref TmpOut, (uint)FSkipKeyStreamBytes);
				}
				finally
				{
					SBUtils.__Global.ReleaseArrays(ref Tmp, ref TmpOut);
				}
			}
		}
		
		/// <summary>
		/// Mirrors InitializeEncryption through Decrypt. Both sides need the same
		/// SkipKeystreamBytes value, or their keystreams will not line up.
		/// </summary>
		public override void  InitializeDecryption()
		{
			byte[] Tmp = null;
			byte[] TmpOut = null;
			base.InitializeDecryption();
			if (FSkipKeyStreamBytes > 0)
			{
				SBUtils.__Global.SetLength(ref Tmp, FSkipKeyStreamBytes);
				SBUtils.__Global.SetLength(ref TmpOut, FSkipKeyStreamBytes);
				try
				{
					SBRC4.__Global.Decrypt(ref FContext, Tmp, ref TmpOut, (uint)FSkipKeyStreamBytes);
				}
				finally
				{
					SBUtils.__Global.ReleaseArrays(ref Tmp, ref TmpOut);
				}
			}
		}

		/// <summary>
		/// Plain field access with no range check. A new value only matters at the next
		/// InitializeEncryption or InitializeDecryption.
		/// </summary>
		public int SkipKeystreamBytes
		{
			get { return FSkipKeyStreamBytes; }
			set { FSkipKeyStreamBytes = value; }
		}
		
		public override TElBuiltInSymmetricCrypto.MetaClass GetMetaClass()
		{
			return TElBuiltInRC4SymmetricCrypto.MetaClass.fInstance;
		}

		[StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
		new public class MetaClass : TElBuiltInSymmetricCrypto.MetaClass
		{
			static internal readonly MetaClass fInstance;

			public static MetaClass Instance
			{
				get { return fInstance; }
			}

			override public Type ActualType
			{
				get { return typeof(TElBuiltInRC4SymmetricCrypto); }
			}
			
			static MetaClass()
			{
				fInstance = new MetaClass();
			}

			protected internal override bool StreamCipher()
			{
				 bool result = true;
				return result;
			}
			
			/// <summary>
			/// Only the numeric ID 28673 is accepted, matching the check in the numeric
			/// constructor.
			/// </summary>
			protected internal override bool IsAlgorithmSupported(int AlgID)
			{
				bool result = false;
				if (AlgID == 28673)
					result = true;
				else
					result = false;
				return result;
			}
			
			protected internal override bool IsAlgorithmSupported(byte[] AlgOID)
			{
				bool result = false;
				if (SBUtils.__Global.CompareContent(AlgOID, SBConstants.__Global.SB_OID_RC4))
					result = true;
				else
					result = false;
				return result;
			}
			
			/// <summary>
			/// Reports a 16-byte default key and block length 0 for any ID or OID. The factory
			/// passes these values on to its callers.
			/// </summary>
			protected internal override void  GetDefaultKeyAndBlockLengths(int AlgID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 16;
				BlockLen = 0;
			}
			
			protected internal override void  GetDefaultKeyAndBlockLengths(byte[] OID, ref int KeyLen, ref int BlockLen)
			{
				KeyLen = 16;
				BlockLen = 0;
			}
			
			/// <summary>
			/// Each overload runs the matching constructor, so an unsupported ID or OID, or a
			/// non-default mode, throws from here instead of returning null.
			/// </summary>
			public override object @new(int AlgID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInRC4SymmetricCrypto(AlgID, Mode);
			}
			
			public override object @new(byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInRC4SymmetricCrypto(AlgOID, Mode);
			}
			
			public override object @new(TSBBuiltInSymmetricCryptoMode Mode)
			{
				return new TElBuiltInRC4SymmetricCrypto(Mode);
			}
		}
	}
}
