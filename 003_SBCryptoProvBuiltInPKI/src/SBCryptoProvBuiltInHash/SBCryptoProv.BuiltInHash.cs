/*
 * Computes message digests, HMACs, UMACs, GOST hashes and MACs, and CRC32 through one stateful
 * object whose behaviour is chosen by an integer algorithm code. The constructor checks the code,
 * decides whether the HMAC pad steps apply and calls InitializeDigest. Update passes data to
 * UpdateDigest, and Finish runs FinalizeDigest and returns the stored result. Running state lives
 * in per-family context fields, and the digest and HMAC variants of one hash share the same field.
 * After Finish, Reset must run before new data is hashed, because only InitializeDigest rebuilds
 * the contexts and the HMAC inner pad.
 */
using System.Linq;
using SBCryptoProv;
using SBTypes;
using SBMD;
using SBSHA;
using SBSHA2;
using SBRIPEMD;
using SBWhirlpool;
using SBUMAC;
using static SBConstants.__Global;
using SBGOSTCommon;
using SBGOST2814789;
using SBGOST341194;

namespace SBCryptoProvBuiltInHash;

public partial class TElBuiltInHashFunction : SBUtils.TSBDisposableBase
{

	/// <summary>
	/// Algorithm code fixed at construction; every switch below dispatches on it, and codes without
	/// a case throw.
	/// </summary>
	private int FAlgorithm;
	private TMD2Context FCtxMD2;
	private TMD5Context FCtxMD5;
	private TSHA1Context FCtxSHA1;
	/// <summary>
	/// Shared by SHA-224 and SHA-256, both digest and HMAC; which hash is running depends only on
	/// which Initialize call set it up.
	/// </summary>
	private TSHA256Context FCtxSHA256;
	/// <summary>
	/// Shared by SHA-384 and SHA-512 in the same way.
	/// </summary>
	private TSHA512Context FCtxSHA512;
	private TRMD160Context FCtxRMD160;
	private TWhirlpoolContext FCtxWhirlpool;
	/// <summary>
	/// Running CRC32 value; InitializeDigest sets it to zero and each update folds more bytes into
	/// it.
	/// </summary>
	private uint FCRC32;
	/// <summary>
	/// Result of the last FinalizeDigest. Finish returns this array itself, so a later Finish
	/// replaces it and Destroy releases it.
	/// </summary>
	private byte[] FDigest;
	private TElCustomCryptoKey FKeyMaterial;
	/// <summary>
	/// True for MAC codes other than the four UMAC sizes; it turns on the ipad and opad steps in
	/// InitializeDigest and FinalizeDigest.
	/// </summary>
	private bool FUseHMAC;
	/// <summary>
	/// HMAC block length in bytes: 128 for SHA-384 and SHA-512, 64 for the rest. Keys longer than
	/// this are hashed first, and both pads are this long.
	/// </summary>
	private int FHMACBlockSize;
	/// <summary>
	/// Rebuilt on every InitializeDigest for UMAC codes; its constructor receives the tag length in
	/// bytes.
	/// </summary>
	private TElUMAC FCtxUMAC;
	/// <summary>
	/// Holds either a TElGOSTMD or a TElGOST, depending on the algorithm; UpdateDigest and
	/// FinalizeDigest cast it to the type that algorithm needs.
	/// </summary>
	private TElGOSTBase FCtxGOST;

	/// <summary>
	/// The library FreeAndNil takes an object by ref, so the instance is boxed into an object
	/// variable. Whatever the call leaves there is cast back, and callers store that result in
	/// their field.
	/// </summary>
	private static T FreeAndNil<T>(T Instance) where T : class
	{
		object Obj = Instance;
		SBUtils.__Global.FreeAndNil(ref Obj);
		return (T)Obj;
	}

	/// <summary>
	/// Puts the object into the start state for FAlgorithm. For HMAC codes it first builds the
	/// inner pad and hashes it into a fresh context, so later Update data follows the pad. UMAC and
	/// GOST MAC contexts are set up from FKeyMaterial. An algorithm code with no case here throws.
	/// </summary>
	private void InitializeDigest(TElCPParameters Parameters = null)
	{
		byte[] Buffer = null;
		byte[] Key = null;
		TMessageDigest128 D128;
		TMessageDigest160 D160;
		TMessageDigest224 D224;
		TMessageDigest256 D256;
		TMessageDigest384 D384;
		TMessageDigest512 D512;
		int index;
		try
		{
			if (this.FUseHMAC)
			{
				if ((this.FAlgorithm == SB_ALGORITHM_MAC_HMACSHA384) || (this.FAlgorithm == SB_ALGORITHM_MAC_HMACSHA512))
					this.FHMACBlockSize = 128;
				else
					this.FHMACBlockSize = 64;
				// HMAC needs the key bytes of a TElBuiltInMACKey; a null key or any other key type
				// stops here before any context is touched.
				if (!(this.FKeyMaterial is TElBuiltInMACKey))
					throw new EElHashFunctionError("Invalid key material");
				// A key longer than the block is replaced by its digest. For example, a 100-byte
				// key with HMAC-SHA256 exceeds 64, so it becomes its 32-byte SHA-256 hash; a
				// 64-byte key is used as it is.
				if ((this.FKeyMaterial.Value?.Length ?? 0) > this.FHMACBlockSize)
				{
					Key = SBUtils.__Global.CloneArray(this.FKeyMaterial.Value);
					switch (this.FAlgorithm)
					{
						case SB_ALGORITHM_MAC_HMACMD5:
							D128 = SBMD.__Global.HashMD5(Key, (uint)(Key?.Length ?? 0));
							Key = SBUtils.__Global.DigestToByteArray128(D128);
							break;
						case SB_ALGORITHM_MAC_HMACSHA1:
							D160 = SBSHA.__Global.HashSHA1(Key, (uint)(Key?.Length ?? 0));
							Key = SBUtils.__Global.DigestToByteArray160(D160);
							break;
						case SB_ALGORITHM_MAC_HMACSHA224:
							D224 = SBSHA2.__Global.HashSHA224(Key, 0, (uint)(Key?.Length ?? 0));
							Key = SBUtils.__Global.DigestToByteArray224(D224);
							break;
						case SB_ALGORITHM_MAC_HMACSHA256:
							D256 = SBSHA2.__Global.HashSHA256(Key, 0, (uint)(Key?.Length ?? 0));
							Key = SBUtils.__Global.DigestToByteArray256(D256);
							break;
						case SB_ALGORITHM_MAC_HMACSHA384:
							D384 = SBSHA2.__Global.HashSHA384(Key, 0, (uint)(Key?.Length ?? 0));
							Key = SBUtils.__Global.DigestToByteArray384(D384);
							break;
						case SB_ALGORITHM_MAC_HMACSHA512:
							D512 = SBSHA2.__Global.HashSHA512(Key, 0, (uint)(Key?.Length ?? 0));
							Key = SBUtils.__Global.DigestToByteArray512(D512);
							break;
						case SB_ALGORITHM_MAC_HMACRIPEMD:
							D160 = SBRIPEMD.__Global.HashRMD160(Key, (uint)(Key?.Length ?? 0));
							Key = SBUtils.__Global.DigestToByteArray160(D160);
							break;
						default:
							throw new EElHashFunctionUnsupportedError(string.Format("Unsupported algorithm ({0})", this.FAlgorithm));
					}

					// The hashed key is written back into the key object because FinalizeDigest
					// builds the outer pad from FKeyMaterial.Value. Without this step the outer
					// pad would use the long original key, which would not match the inner pad.
					this.FKeyMaterial.Value = SBUtils.__Global.CloneArray(Key);
				}
				else
					Key = SBUtils.__Global.CloneArray(this.FKeyMaterial.Value);

				// Inner pad: block-size bytes of 0x36 with the key XORed over the leading bytes,
				// and any bytes past the key length stay 0x36. For example, a key byte of 0x01
				// gives 0x37.
				SBUtils.__Global.SetLength(ref Buffer, this.FHMACBlockSize);
				SBUtils.__Global.FillChar(Buffer, this.FHMACBlockSize, 0x36, 0);
				for (index = 0; index < (Key?.Length ?? 0); index++)
					Buffer[index] = (byte)(Buffer[index] ^ Key[index]);
			}

			switch (this.FAlgorithm)
			{
				case SB_ALGORITHM_DGST_MD2:
					SBMD.__Global.InitializeMD2(ref this.FCtxMD2);
					break;
				case SB_ALGORITHM_DGST_MD5:
					SBMD.__Global.InitializeMD5(ref this.FCtxMD5);
					break;
				case SB_ALGORITHM_DGST_SHA1:
					SBSHA.__Global.InitializeSHA1(out this.FCtxSHA1);
					break;
				case SB_ALGORITHM_DGST_SHA224:
					SBSHA2.__Global.InitializeSHA224(ref this.FCtxSHA256);
					break;
				case SB_ALGORITHM_DGST_SHA256:
					SBSHA2.__Global.InitializeSHA256(ref this.FCtxSHA256);
					break;
				case SB_ALGORITHM_DGST_SHA512:
					SBSHA2.__Global.InitializeSHA512(ref this.FCtxSHA512);
					break;
				case SB_ALGORITHM_DGST_SHA384:
					SBSHA2.__Global.InitializeSHA384(ref this.FCtxSHA512);
					break;
				case SB_ALGORITHM_DGST_RIPEMD160:
					SBRIPEMD.__Global.InitializeRMD160(ref this.FCtxRMD160);
					break;
				case SB_ALGORITHM_DGST_WHIRLPOOL:
					SBWhirlpool.__Global.InitializeWhirlpool(ref this.FCtxWhirlpool);
					break;
				// Each HMAC variant initializes the same context as its plain digest and hashes
				// the inner pad first, so UpdateDigest can serve both through one case.
				case SB_ALGORITHM_MAC_HMACMD5:
					SBMD.__Global.InitializeMD5(ref this.FCtxMD5);
					SBMD.__Global.HashMD5(ref this.FCtxMD5, Buffer, (uint)this.FHMACBlockSize);
					break;
				case SB_ALGORITHM_MAC_HMACSHA1:
					SBSHA.__Global.InitializeSHA1(out this.FCtxSHA1);
					SBSHA.__Global.HashSHA1(ref this.FCtxSHA1, Buffer, (uint)this.FHMACBlockSize);
					break;
				case SB_ALGORITHM_MAC_HMACSHA224:
					SBSHA2.__Global.InitializeSHA224(ref this.FCtxSHA256);
					SBSHA2.__Global.HashSHA224(ref this.FCtxSHA256, Buffer, 0, (uint)this.FHMACBlockSize);
					break;
				case SB_ALGORITHM_MAC_HMACSHA256:
					SBSHA2.__Global.InitializeSHA256(ref this.FCtxSHA256);
					SBSHA2.__Global.HashSHA256(ref this.FCtxSHA256, Buffer, 0, (uint)this.FHMACBlockSize);
					break;
				case SB_ALGORITHM_MAC_HMACSHA384:
					SBSHA2.__Global.InitializeSHA384(ref this.FCtxSHA512);
					SBSHA2.__Global.HashSHA384(ref this.FCtxSHA512, Buffer, 0, (uint)this.FHMACBlockSize);
					break;
				case SB_ALGORITHM_MAC_HMACSHA512:
					SBSHA2.__Global.InitializeSHA512(ref this.FCtxSHA512);
					SBSHA2.__Global.HashSHA512(ref this.FCtxSHA512, Buffer, 0, (uint)this.FHMACBlockSize);
					break;
				case SB_ALGORITHM_MAC_HMACRIPEMD:
					SBRIPEMD.__Global.InitializeRMD160(ref this.FCtxRMD160);
					SBRIPEMD.__Global.HashRMD160(ref this.FCtxRMD160, Buffer, (uint)this.FHMACBlockSize);
					break;
				// A UMAC object left from an earlier Reset is freed before a new one is built from
				// the current key. The second argument is the tag length in bytes: 4, 8, 12 or 16
				// across these cases.
				case SB_ALGORITHM_MAC_UMAC32:
					if (this.FCtxUMAC != null)
						this.FCtxUMAC = FreeAndNil(this.FCtxUMAC);

					this.FCtxUMAC = new TElUMAC(this.FKeyMaterial.Value, 4);
					break;
				case SB_ALGORITHM_MAC_UMAC64:
					if (this.FCtxUMAC != null)
						this.FCtxUMAC = FreeAndNil(this.FCtxUMAC);

					this.FCtxUMAC = new TElUMAC(this.FKeyMaterial.Value, 8);
					break;
				case SB_ALGORITHM_MAC_UMAC96:
					if (this.FCtxUMAC != null)
						this.FCtxUMAC = FreeAndNil(this.FCtxUMAC);

					this.FCtxUMAC = new TElUMAC(this.FKeyMaterial.Value, 12);
					break;
				case SB_ALGORITHM_MAC_UMAC128:
					if (this.FCtxUMAC != null)
						this.FCtxUMAC = FreeAndNil(this.FCtxUMAC);

					this.FCtxUMAC = new TElUMAC(this.FKeyMaterial.Value, 16);
					break;
				// ANYHASH runs MD5 and SHA-1 side by side over the same data.
				case SB_ALGORITHM_DGST_ANYHASH:
					SBSHA.__Global.InitializeSHA1(out this.FCtxSHA1);
					SBMD.__Global.InitializeMD5(ref this.FCtxMD5);
					break;
				// The GOST hash object is created on the first initialization and kept afterwards,
				// so an object set up through SetHashFunctionProp is not replaced here.
				case SB_ALGORITHM_DGST_GOSTR3411_1994:
					if (this.FCtxGOST == null)
						this.FCtxGOST = new TElGOSTMD();
					break;
				// The GOST MAC object takes its key and IV from the key material and is reset, so
				// each initialization starts a new MAC.
				case SB_ALGORITHM_MAC_GOST2814789MAC:
					if (this.FCtxGOST == null)
						this.FCtxGOST = new TElGOST();

					(this.FCtxGOST as TElGOST).IV = this.FKeyMaterial.IV;
					(this.FCtxGOST as TElGOST).Key = this.FKeyMaterial.Value;
					this.FCtxGOST.Reset();
					break;
				case SB_ALGORITHM_DGST_CRC32:
					this.FCRC32 = 0;
					break;
				default:
					throw new EElHashFunctionUnsupportedError(string.Format("Unsupported algorithm ({0})", this.FAlgorithm));
			}
		}
		finally
		{
			// The pad and the key copy are released whether or not a case threw.
			SBUtils.__Global.ReleaseArray(ref Buffer);
			SBUtils.__Global.ReleaseArray(ref Key);
		}
	}

	/// <summary>
	/// Feeds Count bytes of Buffer, starting at StartIndex, into the running context for
	/// FAlgorithm. HMAC codes share the plain digest case because InitializeDigest has already
	/// hashed the inner pad.
	/// </summary>
	private void UpdateDigest(byte[] Buffer, int StartIndex, int Count)
	{
		byte[] Buf = null;

		try
		{
			switch (this.FAlgorithm)
			{
				case SB_ALGORITHM_DGST_MD2:
					SBMD.__Global.HashMD2(ref this.FCtxMD2, Buffer, StartIndex, Count);
					break;
				case SB_ALGORITHM_DGST_MD5:
				case SB_ALGORITHM_MAC_HMACMD5:
					// The MD5, SHA-1 and RIPEMD-160 calls here take no start offset, so the slice
					// is first copied into Buf. The SHA-2, Whirlpool, GOST, CRC and UMAC calls
					// receive the offset directly.
					Buf = SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Count);
					SBMD.__Global.HashMD5(ref this.FCtxMD5, Buf, (uint)Count);
					break;
				case SB_ALGORITHM_DGST_SHA1:
				case SB_ALGORITHM_MAC_HMACSHA1:
					Buf = SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Count);
					SBSHA.__Global.HashSHA1(ref this.FCtxSHA1, Buf, (uint)Count);
					break;
				case SB_ALGORITHM_DGST_SHA224:
				case SB_ALGORITHM_MAC_HMACSHA224:
					SBSHA2.__Global.HashSHA224(ref this.FCtxSHA256, Buffer, StartIndex, (uint)Count);
					break;
				case SB_ALGORITHM_DGST_SHA256:
				case SB_ALGORITHM_MAC_HMACSHA256:
					SBSHA2.__Global.HashSHA256(ref this.FCtxSHA256, Buffer, StartIndex, (uint)Count);
					break;
				case SB_ALGORITHM_DGST_SHA512:
				case SB_ALGORITHM_MAC_HMACSHA512:
					SBSHA2.__Global.HashSHA512(ref this.FCtxSHA512, Buffer, StartIndex, (uint)Count);
					break;
				case SB_ALGORITHM_DGST_SHA384:
				case SB_ALGORITHM_MAC_HMACSHA384:
					SBSHA2.__Global.HashSHA384(ref this.FCtxSHA512, Buffer, StartIndex, (uint)Count);
					break;
				case SB_ALGORITHM_DGST_RIPEMD160:
				case SB_ALGORITHM_MAC_HMACRIPEMD:
					Buf = SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Count);
					SBRIPEMD.__Global.HashRMD160(ref this.FCtxRMD160, Buf, (uint)Count);
					break;
				case SB_ALGORITHM_DGST_WHIRLPOOL:
					SBWhirlpool.__Global.HashWhirlpool(ref this.FCtxWhirlpool, Buffer, (uint)StartIndex, (uint)Count);
					break;
				case SB_ALGORITHM_DGST_ANYHASH:
					// Each of the two hashes gets its own copy of the slice.
					Buf = SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Count);
					SBSHA.__Global.HashSHA1(ref this.FCtxSHA1, Buf, (uint)Count);
					Buf = SBUtils.__Global.CloneBuffer(Buffer, StartIndex, Count);
					SBMD.__Global.HashMD5(ref this.FCtxMD5, Buf, (uint)Count);
					break;
				case SB_ALGORITHM_DGST_GOSTR3411_1994:
					(this.FCtxGOST as TElGOSTMD).Update(Buffer, (uint)StartIndex, (uint)Count);
					break;
				case SB_ALGORITHM_DGST_CRC32:
					// The previous CRC value is passed in and the result is stored, so chunked
					// updates give one CRC over all the bytes.
					this.FCRC32 = SBCRC.__Global.CRC32(Buffer, StartIndex, Count, this.FCRC32);
					break;
				case SB_ALGORITHM_MAC_UMAC32:
				case SB_ALGORITHM_MAC_UMAC64:
				case SB_ALGORITHM_MAC_UMAC96:
				case SB_ALGORITHM_MAC_UMAC128:
					this.FCtxUMAC.Update(Buffer, (uint)StartIndex, (uint)Count);
					break;
				case SB_ALGORITHM_MAC_GOST2814789MAC:
					(this.FCtxGOST as TElGOST).MAC_Block(Buffer, StartIndex, Count);
					break;
				default:
					throw new EElHashFunctionUnsupportedError(string.Format("Unsupported algorithm ({0})", this.FAlgorithm));
			}
		}
		finally
		{
			// Releases the slice copy; cases that pass Buffer directly leave Buf null.
			SBUtils.__Global.ReleaseArray(ref Buf);
		}
	}

	/// <summary>
	/// Turns the running context into FDigest. For HMAC codes the inner digest is finished first. A
	/// new context then hashes the outer pad followed by that inner digest, giving H(K xor opad,
	/// H(K xor ipad, data)).
	/// </summary>
	private void FinalizeDigest()
	{
		byte[] Key = null;
		TMessageDigest128 D128;
		TMessageDigest160 D160;
		TMessageDigest224 D224;
		TMessageDigest256 D256;
		TMessageDigest384 D384;
		TMessageDigest512 D512;
		int index;

		try
		{
			if (this.FUseHMAC)
			{
				// The outer pad is block-size bytes of 0x5C XORed with FKeyMaterial.Value.
				// InitializeDigest has already shortened that value to a digest when the key was
				// longer than the block.
				SBUtils.__Global.SetLength(ref Key, this.FHMACBlockSize);
				SBUtils.__Global.FillChar(Key, this.FHMACBlockSize, 0x5C, 0);
				for (index = 0; index < (this.FKeyMaterial.Value?.Length ?? 0); index++)
					Key[index] = (byte)(Key[index] ^ this.FKeyMaterial.Value[index]);
			}

			switch (this.FAlgorithm)
			{
				case SB_ALGORITHM_DGST_MD2:
					D128 = SBMD.__Global.FinalizeMD2(ref this.FCtxMD2);
					this.FDigest = SBUtils.__Global.DigestToByteArray128(D128);
					break;
				case SB_ALGORITHM_DGST_MD5:
					D128 = SBMD.__Global.FinalizeMD5(ref this.FCtxMD5);
					this.FDigest = SBUtils.__Global.DigestToByteArray128(D128);
					break;
				case SB_ALGORITHM_DGST_SHA1:
					D160 = SBSHA.__Global.FinalizeSHA1(ref this.FCtxSHA1);
					this.FDigest = SBUtils.__Global.DigestToByteArray160(D160);
					break;
				case SB_ALGORITHM_DGST_SHA224:
					D224 = SBSHA2.__Global.FinalizeSHA224(ref this.FCtxSHA256);
					this.FDigest = SBUtils.__Global.DigestToByteArray224(D224);
					break;
				case SB_ALGORITHM_DGST_SHA256:
					D256 = SBSHA2.__Global.FinalizeSHA256(ref this.FCtxSHA256);
					this.FDigest = SBUtils.__Global.DigestToByteArray256(D256);
					break;
				case SB_ALGORITHM_DGST_SHA512:
					D512 = SBSHA2.__Global.FinalizeSHA512(ref this.FCtxSHA512);
					this.FDigest = SBUtils.__Global.DigestToByteArray512(D512);
					break;
				case SB_ALGORITHM_DGST_SHA384:
					D384 = SBSHA2.__Global.FinalizeSHA384(ref this.FCtxSHA512);
					this.FDigest = SBUtils.__Global.DigestToByteArray384(D384);
					break;
				case SB_ALGORITHM_DGST_RIPEMD160:
					D160 = SBRIPEMD.__Global.FinalizeRMD160(ref this.FCtxRMD160);
					this.FDigest = SBUtils.__Global.DigestToByteArray160(D160);
					break;
				case SB_ALGORITHM_DGST_WHIRLPOOL:
					D512 = SBWhirlpool.__Global.FinalizeWhirlpool(ref this.FCtxWhirlpool);
					this.FDigest = SBUtils.__Global.DigestToByteArray512(D512);
					break;
				// The inner result goes into FDigest first and is then hashed after the outer pad,
				// and FDigest is overwritten with the final tag. For HMAC-MD5 this means 64 pad
				// bytes plus the 16-byte inner digest are hashed into a 16-byte tag.
				case SB_ALGORITHM_MAC_HMACMD5:
					D128 = SBMD.__Global.FinalizeMD5(ref this.FCtxMD5);
					this.FDigest = SBUtils.__Global.DigestToByteArray128(D128);
					SBMD.__Global.InitializeMD5(ref this.FCtxMD5);
					SBMD.__Global.HashMD5(ref this.FCtxMD5, Key, (uint)this.FHMACBlockSize);
					SBMD.__Global.HashMD5(ref this.FCtxMD5, this.FDigest, (uint)(this.FDigest?.Length ?? 0));
					D128 = SBMD.__Global.FinalizeMD5(ref this.FCtxMD5);
					this.FDigest = SBUtils.__Global.DigestToByteArray128(D128);
					break;
				case SB_ALGORITHM_MAC_HMACSHA1:
					D160 = SBSHA.__Global.FinalizeSHA1(ref this.FCtxSHA1);
					this.FDigest = SBUtils.__Global.DigestToByteArray160(D160);
					SBSHA.__Global.InitializeSHA1(out this.FCtxSHA1);
					SBSHA.__Global.HashSHA1(ref this.FCtxSHA1, Key, (uint)this.FHMACBlockSize);
					SBSHA.__Global.HashSHA1(ref this.FCtxSHA1, this.FDigest, (uint)(this.FDigest?.Length ?? 0));
					D160 = SBSHA.__Global.FinalizeSHA1(ref this.FCtxSHA1);
					this.FDigest = SBUtils.__Global.DigestToByteArray160(D160);
					break;
				case SB_ALGORITHM_MAC_HMACSHA224:
					D224 = SBSHA2.__Global.FinalizeSHA224(ref this.FCtxSHA256);
					this.FDigest = SBUtils.__Global.DigestToByteArray224(D224);
					SBSHA2.__Global.InitializeSHA224(ref this.FCtxSHA256);
					SBSHA2.__Global.HashSHA224(ref this.FCtxSHA256, Key, 0, (uint)this.FHMACBlockSize);
					SBSHA2.__Global.HashSHA224(ref this.FCtxSHA256, this.FDigest, 0, (uint)(this.FDigest?.Length ?? 0));
					D224 = SBSHA2.__Global.FinalizeSHA224(ref this.FCtxSHA256);
					this.FDigest = SBUtils.__Global.DigestToByteArray224(D224);
					break;
				case SB_ALGORITHM_MAC_HMACSHA256:
					D256 = SBSHA2.__Global.FinalizeSHA256(ref this.FCtxSHA256);
					this.FDigest = SBUtils.__Global.DigestToByteArray256(D256);
					SBSHA2.__Global.InitializeSHA256(ref this.FCtxSHA256);
					SBSHA2.__Global.HashSHA256(ref this.FCtxSHA256, Key, 0, (uint)this.FHMACBlockSize);
					SBSHA2.__Global.HashSHA256(ref this.FCtxSHA256, this.FDigest, 0, (uint)(this.FDigest?.Length ?? 0));
					D256 = SBSHA2.__Global.FinalizeSHA256(ref this.FCtxSHA256);
					this.FDigest = SBUtils.__Global.DigestToByteArray256(D256);
					break;
				case SB_ALGORITHM_MAC_HMACSHA512:
					D512 = SBSHA2.__Global.FinalizeSHA512(ref this.FCtxSHA512);
					this.FDigest = SBUtils.__Global.DigestToByteArray512(D512);
					SBSHA2.__Global.InitializeSHA512(ref this.FCtxSHA512);
					SBSHA2.__Global.HashSHA512(ref this.FCtxSHA512, Key, 0, (uint)this.FHMACBlockSize);
					SBSHA2.__Global.HashSHA512(ref this.FCtxSHA512, this.FDigest, 0, (uint)(this.FDigest?.Length ?? 0));
					D512 = SBSHA2.__Global.FinalizeSHA512(ref this.FCtxSHA512);
					this.FDigest = SBUtils.__Global.DigestToByteArray512(D512);
					break;
				case SB_ALGORITHM_MAC_HMACSHA384:
					D384 = SBSHA2.__Global.FinalizeSHA384(ref this.FCtxSHA512);
					this.FDigest = SBUtils.__Global.DigestToByteArray384(D384);
					SBSHA2.__Global.InitializeSHA384(ref this.FCtxSHA512);
					SBSHA2.__Global.HashSHA384(ref this.FCtxSHA512, Key, 0, (uint)this.FHMACBlockSize);
					SBSHA2.__Global.HashSHA384(ref this.FCtxSHA512, this.FDigest, 0, (uint)(this.FDigest?.Length ?? 0));
					D384 = SBSHA2.__Global.FinalizeSHA384(ref this.FCtxSHA512);
					this.FDigest = SBUtils.__Global.DigestToByteArray384(D384);
					break;
				case SB_ALGORITHM_MAC_HMACRIPEMD:
					D160 = SBRIPEMD.__Global.FinalizeRMD160(ref this.FCtxRMD160);
					this.FDigest = SBUtils.__Global.DigestToByteArray160(D160);
					SBRIPEMD.__Global.InitializeRMD160(ref this.FCtxRMD160);
					SBRIPEMD.__Global.HashRMD160(ref this.FCtxRMD160, Key, (uint)this.FHMACBlockSize);
					SBRIPEMD.__Global.HashRMD160(ref this.FCtxRMD160, this.FDigest, (uint)(this.FDigest?.Length ?? 0));
					D160 = SBRIPEMD.__Global.FinalizeRMD160(ref this.FCtxRMD160);
					this.FDigest = SBUtils.__Global.DigestToByteArray160(D160);
					break;
				case SB_ALGORITHM_MAC_UMAC32:
				case SB_ALGORITHM_MAC_UMAC64:
				case SB_ALGORITHM_MAC_UMAC96:
				case SB_ALGORITHM_MAC_UMAC128:
					// The UMAC tag is produced with the IV of the key material. Key receives the
					// tag, which is copied into FDigest and then released in finally.
					this.FCtxUMAC.Final(this.FKeyMaterial.IV, out Key);
					this.FDigest = SBUtils.__Global.CloneBuffer(Key);
					break;
				// The output is the 16-byte MD5 digest followed by the 20-byte SHA-1 digest, 36
				// bytes in all.
				case SB_ALGORITHM_DGST_ANYHASH:
					D128 = SBMD.__Global.FinalizeMD5(ref this.FCtxMD5);
					this.FDigest = SBUtils.__Global.DigestToByteArray128(D128);
					D160 = SBSHA.__Global.FinalizeSHA1(ref this.FCtxSHA1);
					this.FDigest = this.FDigest.Concat(SBUtils.__Global.DigestToByteArray160(D160)).ToArray();
					break;
				case SB_ALGORITHM_DGST_GOSTR3411_1994:
					(this.FCtxGOST as TElGOSTMD).Final(out Key);
					this.FDigest = SBUtils.__Global.CloneBuffer(Key);
					break;
				case SB_ALGORITHM_MAC_GOST2814789MAC:
					(this.FCtxGOST as TElGOST).MAC_Finalize(GetDigestSizeBits(this.FAlgorithm), out Key);
					this.FDigest = SBUtils.__Global.CloneBuffer(Key);
					break;
				case SB_ALGORITHM_DGST_CRC32:
					// CRC32 is written least significant byte first; for example, 0x12345678
					// becomes the bytes 78 56 34 12.
					SBUtils.__Global.SetLength(ref this.FDigest, 4);
					this.FDigest[0] = (byte)this.FCRC32;
					this.FDigest[1] = (byte)(this.FCRC32 >> 8);
					this.FDigest[2] = (byte)(this.FCRC32 >> 16);
					this.FDigest[3] = (byte)(this.FCRC32 >> 24);
					break;
				default:
					throw new EElHashFunctionUnsupportedError(string.Format("Unsupported algorithm ({0})", this.FAlgorithm));
			}
		}
		finally
		{
			SBUtils.__Global.ReleaseArray(ref Key);
		}
	}

	/// <summary>
	/// Codes whose digest size is zero are rejected before any state is set. The constructor then
	/// decides whether the HMAC path applies, keeps a reference to Key rather than a copy, and
	/// initializes the contexts. For HMAC codes Key must be a TElBuiltInMACKey, or InitializeDigest
	/// throws.
	/// </summary>
	public TElBuiltInHashFunction(int Algorithm, TElCPParameters Parameters = null, TElCustomCryptoKey Key = null)
	{
		if (IsAlgorithmSupported(Algorithm))
		{
			this.FAlgorithm = Algorithm;
			this.FUseHMAC = SBConstants.__Global.IsMACAlgorithm(this.FAlgorithm) && (this.FAlgorithm != SB_ALGORITHM_MAC_UMAC32) &&
				(this.FAlgorithm != SB_ALGORITHM_MAC_UMAC64) && (this.FAlgorithm != SB_ALGORITHM_MAC_UMAC96) &&
				(this.FAlgorithm != SB_ALGORITHM_MAC_UMAC128);
			this.FKeyMaterial = Key;
			this.FCtxGOST = null;
			this.FCtxUMAC = null;
			this.InitializeDigest(Parameters);
		}
		else
			throw new EElHashFunctionUnsupportedError(string.Format("Unsupported algorithm ({0})", Algorithm));
	}

	/// <summary>
	/// Only the GOST R 34.11-94 hash reacts to properties; for other algorithms, and for unknown
	/// property IDs, the call does nothing. PARAMSET picks one of two built-in blocks by OID and
	/// throws on any other value. PARAMETERS takes a raw block.
	/// </summary>
	public void SetHashFunctionProp(byte[] PropID, byte[] Value)
	{
		if (this.FAlgorithm == SB_ALGORITHM_DGST_GOSTR3411_1994)
		{
			if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMSET))
			{
				if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP_TEST))
					FCtxGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock("4E5764D1AB8DCBBF941A7A4D2CD11010D6A057358D38F2F70F49D15AEA2F8D9462EE4309B3F4A6A218C698E3C17CE57E706B0966F7023C8B5595BF2839B32ECC"));
				else if (SBUtils.__Global.CompareContent(Value, SBConstants.__Global.SB_OID_GOST_R3411_1994_PARAM_CP))
					FCtxGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock("A57477D14FFA66E354C7424A60ECB41982909D751D4FC90B3B122F547908A0AFD13E1A38C7B181C6E65605870325EBFE9C6DF86D2EABDE20BA893C92F8D353BC"));
				else
					throw new EElHashFunctionError("Invalid property value");
			}
			else if (SBUtils.__Global.CompareContent(PropID, SBCryptoProv.__Global.SB_CTXPROP_GOSTR3411_1994_PARAMETERS))
			{
				// The raw parameter block must be exactly 128 bytes. It is turned into a string of
				// bytes before MakeSubstBlock reads it.
				if ((Value?.Length ?? 0) != 128)
					throw new EElHashFunctionError("Invalid property value");

				FCtxGOST.Init(TElGOST.MetaClass.Instance.MakeSubstBlock(SBUtils.__Global.StringOfBytes(Value)));
			}
		}
	}

	/// <summary>
	/// Always returns Default, so no property can be read back.
	/// </summary>
	public byte[] GetHashFunctionProp(byte[] PropID, byte[] Default = null)
	{
		return Default;
	}

	/// <summary>
	/// Frees the UMAC and GOST objects and releases the stored digest. The key object is only
	/// dereferenced here, not freed.
	/// </summary>
	public override void Destroy()
	{
		if (this.FCtxUMAC != null)
			this.FCtxUMAC = FreeAndNil(this.FCtxUMAC);

		if (this.FCtxGOST != null)
			this.FCtxGOST = FreeAndNil(this.FCtxGOST);

		SBUtils.__Global.ReleaseArray(ref this.FDigest);
		this.FKeyMaterial = null;
		base.Destroy();
	}

	/// <summary>
	/// Starts a new message with the same algorithm and key; call it after Finish before hashing
	/// more data.
	/// </summary>
	public void Reset()
	{
		InitializeDigest();
	}

	public void Update(byte[] Buffer, int StartIndex, int Count)
	{
		UpdateDigest(Buffer, StartIndex, Count);
	}

	/// <summary>
	/// Hashes from the stream's current position, using Stream.Length and Position, so the stream
	/// must support them. A Count of 0 means all remaining bytes, and a larger Count is cut to what
	/// remains. Data is read in 32768-byte chunks, so 70000 bytes are fed as 32768, 32768 and 4464.
	/// </summary>
	public void Update(System.IO.Stream Stream, long Count = 0)
	{
		byte[] Buffer = null;
		int BytesRead;

		SBUtils.__Global.SetLength(ref Buffer, 32768);
		if (Count == 0)
			Count = Stream.Length - Stream.Position;
		else
			Count = SBUtils.__Global.Min(Count, Stream.Length - Stream.Position);
		while (Count > 0)
		{
			BytesRead = Stream.Read(Buffer, 0, (int)SBUtils.__Global.Min(Count, (long)(Buffer?.Length ?? 0)));
			this.UpdateDigest(Buffer, 0, BytesRead);
			Count -= BytesRead;
		}

		SBUtils.__Global.ReleaseArray(ref Buffer);
	}

	/// <summary>
	/// Finalizes the digest and returns the internal FDigest array itself, not a copy.
	/// </summary>
	public byte[] Finish()
	{
		this.FinalizeDigest();
		return this.FDigest;
	}

	/// <summary>
	/// Builds a new object with the same algorithm and key. It then overwrites the MD2, MD5, SHA-1,
	/// RIPEMD-160, SHA-256, SHA-512 and Whirlpool contexts with this object's running state, so the
	/// two objects can continue separately. Each context is initialized first so its arrays exist
	/// before the Move calls copy into them.
	/// </summary>
	public TElBuiltInHashFunction Clone()
	{
        TElBuiltInHashFunction result = new TElBuiltInHashFunction(this.FAlgorithm, null, this.FKeyMaterial)
        {
            FAlgorithm = this.FAlgorithm,
            FUseHMAC = this.FUseHMAC,
            FHMACBlockSize = this.FHMACBlockSize
        };
		SBMD.__Global.InitializeMD2(ref result.FCtxMD2);
		SBMD.__Global.InitializeMD5(ref result.FCtxMD5);
		SBSHA.__Global.InitializeSHA1(out result.FCtxSHA1);
		SBSHA2.__Global.InitializeSHA224(ref result.FCtxSHA256);
		SBSHA2.__Global.InitializeSHA256(ref result.FCtxSHA256);
		SBSHA2.__Global.InitializeSHA512(ref result.FCtxSHA512);
		SBSHA2.__Global.InitializeSHA384(ref result.FCtxSHA512);
		SBRIPEMD.__Global.InitializeRMD160(ref result.FCtxRMD160);
		result.FCtxMD2.Size = this.FCtxMD2.Size;
		SBUtils.__Global.Move(this.FCtxMD2.Buffer, 0, result.FCtxMD2.Buffer, 0, 16);
		result.FCtxMD2.BufSize = this.FCtxMD2.BufSize;
		SBUtils.__Global.Move(this.FCtxMD2.Checksum, 0, result.FCtxMD2.Checksum, 0, 16);
		SBUtils.__Global.Move(this.FCtxMD2.State, 0, result.FCtxMD2.State, 0, 16);
		result.FCtxMD5.Size = this.FCtxMD5.Size;
		SBUtils.__Global.Move(this.FCtxMD5.Buffer, 0, result.FCtxMD5.Buffer, 0, 64);
		result.FCtxMD5.BufSize = this.FCtxMD5.BufSize;
		result.FCtxMD5.A = this.FCtxMD5.A;
		result.FCtxMD5.B = this.FCtxMD5.B;
		result.FCtxMD5.C = this.FCtxMD5.C;
		result.FCtxMD5.D = this.FCtxMD5.D;
		result.FCtxSHA1.Size = this.FCtxSHA1.Size;
		SBUtils.__Global.Move(this.FCtxSHA1.Buffer, 0, result.FCtxSHA1.Buffer, 0, 64);
		result.FCtxSHA1.BufSize = this.FCtxSHA1.BufSize;
		result.FCtxSHA1.A = this.FCtxSHA1.A;
		result.FCtxSHA1.B = this.FCtxSHA1.B;
		result.FCtxSHA1.C = this.FCtxSHA1.C;
		result.FCtxSHA1.D = this.FCtxSHA1.D;
		result.FCtxSHA1.E = this.FCtxSHA1.E;
		SBUtils.__Global.Move(this.FCtxRMD160.Buffer, 0, result.FCtxRMD160.Buffer, 0, 64);
		result.FCtxRMD160.BufSize = this.FCtxRMD160.BufSize;
		result.FCtxRMD160.MessageSizeLo = this.FCtxRMD160.MessageSizeLo;
		result.FCtxRMD160.MessageSizeHi = this.FCtxRMD160.MessageSizeHi;
		result.FCtxRMD160.h1 = this.FCtxRMD160.h1;
		result.FCtxRMD160.h2 = this.FCtxRMD160.h2;
		result.FCtxRMD160.h3 = this.FCtxRMD160.h3;
		result.FCtxRMD160.h4 = this.FCtxRMD160.h4;
		result.FCtxRMD160.h5 = this.FCtxRMD160.h5;
		SBUtils.__Global.Move(this.FCtxSHA256.Buffer, 0, result.FCtxSHA256.Buffer, 0, 64);
		result.FCtxSHA256.Size = this.FCtxSHA256.Size;
		result.FCtxSHA256.BufSize = this.FCtxSHA256.BufSize;
		result.FCtxSHA256.A = this.FCtxSHA256.A;
		result.FCtxSHA256.B = this.FCtxSHA256.B;
		result.FCtxSHA256.C = this.FCtxSHA256.C;
		result.FCtxSHA256.D = this.FCtxSHA256.D;
		result.FCtxSHA256.E = this.FCtxSHA256.E;
		result.FCtxSHA256.F = this.FCtxSHA256.F;
		result.FCtxSHA256.G = this.FCtxSHA256.G;
		result.FCtxSHA256.H = this.FCtxSHA256.H;
		SBUtils.__Global.Move(this.FCtxSHA512.Buffer, 0, result.FCtxSHA512.Buffer, 0, 128);
		result.FCtxSHA512.Size = this.FCtxSHA512.Size;
		result.FCtxSHA512.BufSize = this.FCtxSHA512.BufSize;
		result.FCtxSHA512.A = this.FCtxSHA512.A;
		result.FCtxSHA512.B = this.FCtxSHA512.B;
		result.FCtxSHA512.C = this.FCtxSHA512.C;
		result.FCtxSHA512.D = this.FCtxSHA512.D;
		result.FCtxSHA512.E = this.FCtxSHA512.E;
		result.FCtxSHA512.F = this.FCtxSHA512.F;
		result.FCtxSHA512.G = this.FCtxSHA512.G;
		result.FCtxSHA512.H = this.FCtxSHA512.H;
		SBWhirlpool.__Global.InitializeWhirlpool(ref result.FCtxWhirlpool);
		SBUtils.__Global.Move(this.FCtxWhirlpool.BitsHashed, 0, result.FCtxWhirlpool.BitsHashed, 0, this.FCtxWhirlpool.BitsHashed?.Length ?? 0);
		SBUtils.__Global.Move(this.FCtxWhirlpool.Buffer, 0, result.FCtxWhirlpool.Buffer, 0, this.FCtxWhirlpool.Buffer?.Length ?? 0);
		SBUtils.__Global.Move(this.FCtxWhirlpool.State, 0, result.FCtxWhirlpool.State, 0, (this.FCtxWhirlpool.State?.Length ?? 0) * 8);
		result.FCtxWhirlpool.BufferSize = this.FCtxWhirlpool.BufferSize;
		// The UMAC object made by the constructor is replaced with a clone of this object's UMAC
		// object.
		if (this.FCtxUMAC != null)
		{
			if (result.FCtxUMAC != null)
				result.FCtxUMAC = FreeAndNil(result.FCtxUMAC);

			result.FCtxUMAC = this.FCtxUMAC.Clone();
		}

		if (this.FCtxGOST != null)
		{
			if (result.FCtxGOST != null)
				result.FCtxGOST = FreeAndNil(result.FCtxGOST);

			// A new object of the same concrete GOST type receives this object's state through its
			// Clone method.
			if (this.FCtxGOST is TElGOSTMD)
				result.FCtxGOST = new TElGOSTMD();
			else
				result.FCtxGOST = new TElGOST();
			result.FCtxGOST.Clone(this.FCtxGOST);
		}

		return result;
	}

	/// <summary>
	/// A code counts as supported when its digest size is positive. If the size lookup gives a
	/// negative value, GetDigestSizeBits throws instead of this method returning false.
	/// </summary>
	public static bool IsAlgorithmSupported(int Algorithm)
	{
        return GetDigestSizeBits(Algorithm) > 0;
    }

	/// <summary>
	/// Maps the OID to an algorithm code first; an unknown OID yields whatever code the lookup
	/// returns for it.
	/// </summary>
	public static bool IsAlgorithmSupported(byte[] OID)
	{
        return IsAlgorithmSupported(SBConstants.__Global.GetHashAlgorithmByOID(OID));
    }

	/// <summary>
	/// Wraps the library size lookup and throws for negative sizes. A size of 0 is returned as it
	/// is, and IsAlgorithmSupported reads it as unsupported.
	/// </summary>
	public static int GetDigestSizeBits(int Algorithm)
	{
        int result = SBUtils.__Global.GetDigestSizeBits(Algorithm);
        if (result < 0)
            throw new EElHashFunctionUnsupportedError(string.Format("Unsupported algorithm ({0})", Algorithm));

        return result;
	}

	public static int GetDigestSizeBits(byte[] OID)
	{
        int Alg;

        // An OID that maps to SB_ALGORITHM_UNKNOWN throws with the OID's text form; any other code
        // goes through the integer overload.
        Alg = SBConstants.__Global.GetHashAlgorithmByOID(OID);
        if (Alg != SB_ALGORITHM_UNKNOWN)
            return GetDigestSizeBits(Alg);
        else
            throw new EElHashFunctionUnsupportedError(string.Format("Unsupported algorithm ({0})", SBStrUtils.__Global.OIDToStr(OID)));
    }
}
