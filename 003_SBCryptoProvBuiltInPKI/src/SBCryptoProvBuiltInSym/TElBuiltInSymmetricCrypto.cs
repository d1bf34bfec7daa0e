/*
 * Runs a symmetric cipher across many calls. Subclasses supply the raw block transform
 * (EncryptBlock8/16, DecryptBlock8/16), the stream transform and the key schedule, while this
 * class handles modes of operation, buffering, padding and sizes. InitializeEncryption or
 * InitializeDecryption copies the key material's IV into FVector, expands the key and binds
 * FInternalEncryptFunction or FInternalDecryptFunction to the routine for the current mode and
 * block size. EncryptUpdate and DecryptUpdate then pass data through that delegate. Between calls
 * they keep partial blocks in FTail, held-back plaintext in FPadBytes and the CTR keystream
 * position in FBytesLeft. The one-shot Encrypt and Decrypt overloads wrap this sequence with size
 * queries, chunking, progress callbacks and a finalize step, while GCM and CCM build an
 * authentication value in FAEADY from associated data and then payload.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using SBUtils;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using static SBUtils.__Global;

namespace SBCryptoProvBuiltInSym
{
    /// <summary>
    ///  The 
    /// TElBuiltInSymmetricCrypto
    ///  class implements symmetric
    ///  encryption/decryption/MAC calculation.
    /// </summary>
    [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public partial class TElBuiltInSymmetricCrypto : TSBDisposableBase
    {
        #region Field Definitions
        /// <summary>
        /// Key and IV source, accepted only through SetKeyMaterial. Both Initialize methods read
        /// its IV, so it must be set before either of them is called.
        /// </summary>
        protected internal TElCustomCryptoKey FKeyMaterial;
        /// <summary>
        /// Fixed by the constructor. A block cipher created with cmDefault runs as cmCBC, and a
        /// stream cipher always holds cmDefault.
        /// </summary>
        protected internal TSBBuiltInSymmetricCryptoMode FMode;
        /// <summary>
        /// While true, GCM/CCM input counts as associated data: the mode routines only advance
        /// FAEADY and write no output. SetAssociatedData clears it after flushing any partial
        /// block.
        /// </summary>
        protected internal Boolean FAssociatedData;
        protected internal Byte[] FNonce;
        /// <summary>
        /// GHASH key, passed to every GHASH call in the GCM routines.
        /// </summary>
        protected internal Byte[] FGCMH;
        /// <summary>
        /// Running GCM hash or CCM CBC-MAC value, replaced block by block by the mode routines.
        /// </summary>
        protected internal Byte[] FAEADY;
        protected internal Byte[] FAEADCtr0;
        /// <summary>
        /// Byte counts of associated data and payload handed to EncryptUpdate/DecryptUpdate in
        /// GCM/CCM. They are added before any processing, including bytes that only go into FTail.
        /// </summary>
        protected internal Int64 FAEADASize;
        protected internal Int64 FAEADPSize;
        protected internal Int64 FAssociatedDataSize;
        protected internal Int64 FPayloadSize;
        /// <summary>
        /// Set to FBlockSize in the constructor, which makes it 1 for a stream cipher and 0 for a
        /// block cipher until it is changed through TagSize.
        /// </summary>
        protected internal Int32 FTagSize;
        /// <summary>
        /// coNone until an Initialize method runs. SetAssociatedData uses it to choose the routine
        /// that flushes leftover associated data.
        /// </summary>
        protected internal TSBBuiltInSymmetricCryptoOperation FOperation;
        /// <summary>
        /// Chooses the counter arithmetic. False treats the IV bytes as one big-endian integer
        /// incremented at its last byte. True treats the 32-bit words as a little-endian integer
        /// that starts at word 0.
        /// </summary>
        protected internal Boolean FCTRLittleEndian;
        /// <summary>
        /// Bound by InternalEncryptInit and InternalDecryptInit. Every routine takes input array,
        /// input offset, ref output array, output offset and byte count.
        /// </summary>
        protected internal TSBSymmetricCryptoProcessingFunction FInternalEncryptFunction;
        protected internal TSBSymmetricCryptoProcessingFunction FInternalDecryptFunction;
        protected internal Int32 FKeySize;                                      //set in constructor, KeyMaterial.set; 
        protected internal Int32 FBlockSize;                                    //set in constructor, KeyMaterial.set; 
        /// <summary>
        /// Only cpNone and cpPKCS5 are handled; any other value makes AddPadding and
        /// EstimatedOutputSize throw.
        /// </summary>
        protected internal TSBBuiltInSymmetricCipherPadding FPadding;
        /// <summary>
        /// Working IV or counter, refilled from the key material on each Initialize call. The CTR
        /// and GCM routines leave the next counter value here.
        /// </summary>
        protected internal Byte[] FVector;
        /// <summary>
        /// CTR only: how many keystream bytes of the block held in FTail are still unused. It
        /// equals FBlockSize when none are pending.
        /// </summary>
        protected internal Int32 FBytesLeft;
        /// <summary>
        /// Input bytes short of a whole block, carried over to the next update. In CTR mode it
        /// holds the current keystream block instead.
        /// </summary>
        protected internal Byte[] FTail;
        /// <summary>
        /// With padding on, the last decrypted block is withheld here. It is released only at the
        /// start of a later update that decrypts more blocks, so an update never outputs the final
        /// block.
        /// </summary>
        protected internal Byte[] FPadBytes;
        protected internal Byte[] FOID;

        /// <summary>
        /// Called through DoProgress. A handler stops the running operation by setting its Cancel
        /// argument.
        /// </summary>
        protected internal TSBProgressEvent FOnProgress;
        #endregion
        #region Protected methods
        /// <summary>
        /// Returns false only when a handler set Cancel, and true when no handler is attached.
        /// Callers turn false into an "Interrupted by user" error.
        /// </summary>
        protected Boolean DoProgress(Int64 Total, Int64 Current)
        {
            Boolean Cancel = false;
            if (FOnProgress != null)
                FOnProgress(this, Total, Current, ref Cancel);
            return !Cancel;
        }
        /// <summary>
        /// Checks before storing. Once FKeySize is known the key must match it exactly: with
        /// FKeySize 16, a 24-byte value throws. A key size of 0 skips this check.
        /// </summary>
        protected virtual void SetKeyMaterial(TElCustomCryptoKey Material)
        {
            if (FKeySize > 0)
                if ((Material.Value == null ? 0 : Material.Value.Length) != FKeySize)
                    throw new EElSymmetricCryptoError("Invalid key material");

            // Stream ciphers skip all IV checks. For block ciphers the IV must be empty or exactly
            // FBlockSize long, and may be empty only in GCM, CCM, ECB or cmDefault.
            if (!IsStreamCipher)
            {
                // While FBlockSize is still 0, any IV length passes this check.
                if (FBlockSize > 0)
                    if ((Material.IV == null ? 0 : Material.IV.Length) != FBlockSize &&
                        (Material.IV == null ? 0 : Material.IV.Length) != 0)
                        throw new EElSymmetricCryptoError("Required IV not set in key material");

                if ((Material.IV == null ? 0 : Material.IV.Length) == 0 &&
                  !(FMode == TSBBuiltInSymmetricCryptoMode.cmGCM ||
                   FMode == TSBBuiltInSymmetricCryptoMode.cmCCM ||
                   FMode == TSBBuiltInSymmetricCryptoMode.cmDefault ||
                   FMode == TSBBuiltInSymmetricCryptoMode.cmECB))
                    throw new EElSymmetricCryptoError("Required IV not set in key material");
            }

            // Once accepted, a non-empty IV length becomes the block size and a non-empty key
            // length becomes the key size. The first key material on a new block-cipher object
            // therefore sets both.
            FKeyMaterial = Material;
            if (!IsStreamCipher && (Material.IV == null ? 0 : Material.IV.Length) > 0)
                FBlockSize = Material.IV == null ? 0 : Material.IV.Length;

            if ((Material.Value == null ? 0 : Material.Value.Length) > 0)
                FKeySize = Material.Value == null ? 0 : Material.Value.Length; 
                
        }
        /// <summary>
        /// Only GCM and CCM accept this property; other modes throw. Changing it from true to false
        /// flushes buffered associated bytes, changing it from false to true throws, and writing
        /// the current value again does nothing.
        /// </summary>
        protected void SetAssociatedData(Boolean Value)
        {
            if ((FMode == TSBBuiltInSymmetricCryptoMode.cmGCM) || (FMode == TSBBuiltInSymmetricCryptoMode.cmCCM))
            {
                if (FAssociatedData && !Value) //end of associated data
                {
                    // A partial associated-data block is zero-filled to the block size and passed
                    // to the mode routine while FAssociatedData is still true, so it only updates
                    // FAEADY. For example, 5 leftover bytes with block 16 become one 16-byte block
                    // ending in 11 zero bytes.
                    if ((FTail == null ? 0 : FTail.Length) > 0)
                    {
                        Int32 I, L, J;
                        if (FOperation == TSBBuiltInSymmetricCryptoOperation.coEncryption)
                        {
                            L = FTail == null ? 0 : FTail.Length;
                            SetLength(ref FTail, FBlockSize);
                            for (I = L, J = FBlockSize - 1; I <= J; I++)
                                FTail[I] = 0;
                            FInternalEncryptFunction(FTail, 0, ref FTail, 0, FBlockSize);
                            SetLength(ref FTail, 0);
                        }
                        else
                            if (FOperation == TSBBuiltInSymmetricCryptoOperation.coDecryption)
                            {
                                L = FTail == null ? 0 : FTail.Length;
                                // DecryptUpdate keeps all GCM/CCM input in FTail, so the tail may
                                // span several blocks. P rounds its length up to whole blocks: 40
                                // bytes with block 16 gives 48.
                                Int32 P = ((FTail == null ? 0 : FTail.Length) + FBlockSize - 1) / FBlockSize * FBlockSize;
                                SetLength(ref FTail, P);
                                for (I = L, J = P - 1; I <= J; I++)
                                    FTail[I] = 0;
                                FInternalDecryptFunction(FTail, 0, ref FTail, 0, P);
                                SetLength(ref FTail, 0);
                            }
                    }
                    // Cleared only after the flush, because the routines branch on this flag.
                    // Clearing it first would run the padded tail as payload.
                    FAssociatedData = false;
                }
                else
                    if (!FAssociatedData && Value) //starting associated data
                        throw new EElBuiltInCryptoProviderError("Invalid property value");

            }
            else
                throw new EElBuiltInCryptoProviderError("Invalid cipher mode of operation");
        }
        /// <summary>
        /// Builds the final block from Size leftover bytes, where Size must be below FBlockSize.
        /// cpNone returns just those bytes. cpPKCS5 fills the rest of the block with bytes equal to
        /// the pad length: Size 5 with block 8 gives 5 data bytes and three 0x03 bytes, and Size 0
        /// gives a whole block of FBlockSize-valued bytes.
        /// </summary>
        protected Byte[] AddPadding(Byte[] Block, Int32 BlockIndex, Int32 Size)
        {
            if (Size >= FBlockSize)
                throw new EElSymmetricCryptoError("Internal error");

            Int32 I;
            Byte[] Result = null;

            if (FPadding == TSBBuiltInSymmetricCipherPadding.cpNone)
            {
                SetLength(ref Result, Size);
                if (Size > 0)
                    Move(Block, BlockIndex, Result, 0, Size);
            }
            else
                if (FPadding == TSBBuiltInSymmetricCipherPadding.cpPKCS5)
                {
                    SetLength(ref Result, FBlockSize);
                    Move(Block, BlockIndex, Result, 0, Size);
                    for (I = Size; I <= FBlockSize - 1; I++)
                        Result[I] = (Byte)(FBlockSize - Size);
                }
                else
                    throw new EElSymmetricCryptoError("Internal error");

            return Result;
        }
        /// <summary>
        /// Space a whole Encrypt or Decrypt needs. Stream, CTR and CFB keep the input length. PKCS5
        /// encryption always adds 1 to FBlockSize bytes: 20 bytes with block 16 gives 32, and 32
        /// gives 48. Decryption returns the input length, which covers the output because padding
        /// only shrinks it.
        /// </summary>
        protected Int32 EstimatedOutputSize(Int32 InputSize, Boolean Encrypt)
        {
            Int32 Result;

            if (IsStreamCipher)
            {
                Result = InputSize;
                return Result;
            }
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmCTR || FMode == TSBBuiltInSymmetricCryptoMode.cmCFB)
            {
                Result = InputSize;
                return Result;
            }
            if (Encrypt)
                if (FPadding == TSBBuiltInSymmetricCipherPadding.cpPKCS5)
                    Result = InputSize + FBlockSize - InputSize % FBlockSize;
                else
                    if (FPadding == TSBBuiltInSymmetricCipherPadding.cpNone)
                        Result = InputSize;
                    else
                        throw new EElSymmetricCryptoError("Internal exception");
            else
                if (FPadding == TSBBuiltInSymmetricCipherPadding.cpPKCS5)
                    Result = InputSize;
                else
                    if (FPadding == TSBBuiltInSymmetricCipherPadding.cpNone)
                        Result = InputSize;
                    else
                        throw new EElSymmetricCryptoError("Internal exception");

            return Result;
        }
        /// <summary>
        /// Stores the result of CloneArray on the value passed in.
        /// </summary>
        protected void SetNonce(Byte[] V)
        {
            FNonce = CloneArray(V);
        }
        /// <summary>
        /// Writes two words little-endian into the first 8 bytes of Buf, so B0 = 0x04030201 gives
        /// bytes 01 02 03 04. Buf must hold at least 8 bytes.
        /// </summary>
        protected void UIntsToBlock8(UInt32 B0, UInt32 B1, Byte[] Buf)
        {
            Buf[0] = (Byte)(B0 & 0xFF);
            Buf[1] = (Byte)((B0 >> 8) & 0xFF);
            Buf[2] = (Byte)((B0 >> 16) & 0xFF);
            Buf[3] = (Byte)((B0 >> 24) & 0xFF);
            Buf[4] = (Byte)(B1 & 0xFF);
            Buf[5] = (Byte)((B1 >> 8) & 0xFF);
            Buf[6] = (Byte)((B1 >> 16) & 0xFF);
            Buf[7] = (Byte)((B1 >> 24) & 0xFF);
        }

        /// <summary>
        /// Same little-endian layout for four words in 16 bytes. The mode routines use this byte
        /// order for both the IV/counter and each cipher block.
        /// </summary>
        protected void UIntsToBlock16(UInt32 B0, UInt32 B1, UInt32 B2, UInt32 B3, Byte[] Buf)
        {
            Buf[0] = (Byte)(B0 & 0xFF);
            Buf[1] = (Byte)((B0 >> 8) & 0xFF);
            Buf[2] = (Byte)((B0 >> 16) & 0xFF);
            Buf[3] = (Byte)((B0 >> 24) & 0xFF);
            Buf[4] = (Byte)(B1 & 0xFF);
            Buf[5] = (Byte)((B1 >> 8) & 0xFF);
            Buf[6] = (Byte)((B1 >> 16) & 0xFF);
            Buf[7] = (Byte)((B1 >> 24) & 0xFF);
            Buf[8] = (Byte)(B2 & 0xFF);
            Buf[9] = (Byte)((B2 >> 8) & 0xFF);
            Buf[10] = (Byte)((B2 >> 16) & 0xFF);
            Buf[11] = (Byte)((B2 >> 24) & 0xFF);
            Buf[12] = (Byte)(B3 & 0xFF);
            Buf[13] = (Byte)((B3 >> 8) & 0xFF);
            Buf[14] = (Byte)((B3 >> 16) & 0xFF);
            Buf[15] = (Byte)((B3 >> 24) & 0xFF);
        }
        /// <summary>
        /// Big-endian mode lays the words out as bytes and adds one from byte 7 down with carry.
        /// Bytes ending 01 FF FF become 02 00 00, and all-FF wraps to all zero. Little-endian mode
        /// treats C0 as the low word and carries into C1.
        /// </summary>
        protected void IncrementCounter8(ref UInt32 C0, ref UInt32 C1)
        {
            Int32 I;
            Byte[] Bx = null;

            if (!FCTRLittleEndian)
            {
                SetLength(ref Bx, 8);
                UIntsToBlock8(C0, C1, Bx);
                for (I = 7; I >= 0; I--)
                {
                    if (Bx[I] == 0xFF)
                        Bx[I] = 0;
                    else
                    {
                        Bx[I]++;
                        break;
                    }
                }
                BlockToUInts8(Bx, ref C0, ref C1);
                ReleaseArray(ref Bx);
            }
            else
                if (C0 < 0xFFFFFFFF) { C0++; }
                else
                {
                    C0 = 0;
                    C1++;
                }
        }
        /// <summary>
        /// 16-byte version of IncrementCounter8. In big-endian mode the carry runs from byte 15
        /// down to byte 0.
        /// </summary>
        protected void IncrementCounter16(ref UInt32 C0, ref UInt32 C1, ref UInt32 C2, ref UInt32 C3)
        {
            Int32 I;
            Byte[] Bx = null;

            if (!FCTRLittleEndian)
            {
                SetLength(ref Bx, 16);
                UIntsToBlock16(C0, C1, C2, C3, Bx);
                for (I = 15; I >= 0; I--)
                {
                    if (Bx[I] == 0xFF)
                        Bx[I] = 0;
                    else
                    {
                        Bx[I]++;
                        break;
                    }
                }
                BlockToUints16(Bx, ref C0, ref C1, ref C2, ref C3);
                ReleaseArray(ref Bx);
            }
            else
            {
                // In the default unchecked context each word wraps to 0 on overflow, and that zero
                // triggers the carry into the next word.
                C0++;
                if (C0 == 0)
                {
                    C1++;
                    if (C1 == 0)
                    {
                        C2++;
                        if (C2 == 0)
                            C3++;
                    }
                }
            }
        }
        /// <summary>
        /// Hooks that a concrete cipher overrides to transform one block held as words in the
        /// UIntsToBlock layout. Here they leave the words unchanged.
        /// </summary>
        protected virtual void EncryptBlock8(ref UInt32 B0, ref UInt32 B1)
        {
        }
        protected virtual void EncryptBlock16(ref UInt32 B0, ref UInt32 B1, ref UInt32 B2, ref UInt32 B3)
        {
        }
        protected virtual void DecryptBlock8(ref UInt32 B0, ref UInt32 B1)
        {
        }
        protected virtual void DecryptBlock16(ref UInt32 B0, ref UInt32 B1, ref UInt32 B2, ref UInt32 B3)
        { 
        }
        /// <summary>
        /// Runs one block through the cipher, choosing the 8- or 16-byte path from BlockSize. Any
        /// other block size leaves Dest as it was.
        /// </summary>
        protected void EncryptBlockArr(Byte[] Src, ref Byte[] Dest)
        {
            UInt32 B0 = 0, B1 = 0, B2 = 0, B3 = 0; //8 & 16
            if (BlockSize == 8)
            {
                BlockToUInts8(Src, ref B0, ref B1);
                EncryptBlock8(ref B0, ref B1);
                UIntsToBlock8(B0, B1, Dest);
            }
            else
                if (BlockSize == 16)
                {
                    BlockToUints16(Src, ref B0, ref B1, ref B2, ref B3);
                    EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
                    UIntsToBlock16(B0, B1, B2, B3, Dest);
                }
        }

        /// <summary>
        /// Inverse of EncryptBlockArr using the DecryptBlock hooks. Any block size other than 8 or
        /// 16 leaves Dest as it was.
        /// </summary>
        protected void DecryptBlockArr(Byte[] Src, ref Byte[] Dest)
        {
            UInt32 B0 = 0, B1 = 0, B2 = 0, B3 = 0; //8 & 16
            if (BlockSize == 8)
            {
                BlockToUInts8(Src, ref B0, ref B1);
                DecryptBlock8(ref B0, ref B1);
                UIntsToBlock8(B0, B1, Dest);
            }
            else
                if (BlockSize == 16)
                {
                    BlockToUints16(Src, ref B0, ref B1, ref B2, ref B3);
                    DecryptBlock16(ref B0, ref B1, ref B2, ref B3);
                    UIntsToBlock16(B0, B1, B2, B3, Dest);
                }
        }

        /// <summary>
        /// Binds the encryption routine for the mode and block size. GCM requires 16-byte blocks
        /// and also runs InitializeGCM; CCM takes any block size and runs InitializeCCM; any other
        /// combination throws. Stream ciphers return before binding, because EncryptUpdate sends
        /// their data to EncryptStreamBlock.
        /// </summary>
        protected void InternalEncryptInit()
        {
 	        if (IsStreamCipher) { return; }

            if (FMode == TSBBuiltInSymmetricCryptoMode.cmECB && FBlockSize == 8) 
            {
                FInternalEncryptFunction = InternalEncryptECB8;
            }
            else 
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmECB && FBlockSize == 16) 
            {
                FInternalEncryptFunction = InternalEncryptECB16;
            }
            else 
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmCBC && FBlockSize == 8) 
            {
                FInternalEncryptFunction = InternalEncryptCBC8;
            }
            else 
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmCBC && FBlockSize == 16) 
            {
                FInternalEncryptFunction = InternalEncryptCBC16;
            }
            else 
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmCTR && FBlockSize == 8) 
            {
                FInternalEncryptFunction = InternalEncryptCTR8;
            }
            else 
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmCTR && FBlockSize == 16)
            {
                FInternalEncryptFunction = InternalEncryptCTR16;
            }
            else 
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmCFB && FBlockSize == 8)  
            {
                FInternalEncryptFunction = InternalEncryptCFB88;
            }
            else 
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmCFB && FBlockSize == 16) 
            {
                FInternalEncryptFunction = InternalEncryptCFB816;
            }
            else 
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM && FBlockSize == 16) 
            {
                FInternalEncryptFunction = InternalEncryptGCM;
                InitializeGCM();
            }
            else
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmCCM) 
            {
                FInternalEncryptFunction = InternalEncryptCCM;
                InitializeCCM();
            }
            else
                throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
        }
        /// <summary>
        /// CTR keystream XOR across calls, used for both directions. FVector holds the counter of
        /// the current keystream block, and FTail with FBytesLeft keeps its unused bytes. With
        /// block 8, a 5-byte call uses 5 keystream bytes, leaves FBytesLeft 3 and keeps the
        /// counter. A following 10-byte call uses those 3 bytes, advances the counter, encrypts the
        /// new counter for the last 7 bytes and leaves FBytesLeft 1.
        /// </summary>
        protected virtual void InternalEncryptCTR8(Byte[] Buffer, Int32 InIndex, ref Byte[] OutBuffer, Int32 OutIndex, Int32 Size)
        {
            Int32 I, Sz;
            UInt32 B0 = 0, B1 = 0;
            UInt32 X0, X1;

            // FVector is sized from the IV, so missing or wrong-length IV material fails here.
            if ((FVector == null ? 0 : FVector.Length) != FBlockSize)
                throw new EElSymmetricCryptoError("Invalid key material");
            
            BlockToUInts8(FVector, ref B0, ref B1);
            // First uses up keystream left over from the previous call; the counter advances only
            // once that block is used up.
            if (FBytesLeft < FBlockSize)
            {
                Sz = (Int32)Min(FBytesLeft, Size);
                for (I = 0; I <= Sz - 1; I++)
                    OutBuffer[OutIndex + I] = (Byte)(Buffer[InIndex + I] ^ FTail[FBlockSize - FBytesLeft + I]);

                FBytesLeft -= Sz;
                OutIndex += Sz;
                InIndex += Sz;
                Size -= Sz;

                if (FBytesLeft == 0)
                {
                    // Fast increment without a carry. Little-endian adds 1 to the low word.
                    // Big-endian adds 0x01000000 to B1, which is byte 7, the last counter byte,
                    // and is carry-free while that byte is below 0xFF. Otherwise IncrementCounter8
                    // does the full carry.
                    if (FCTRLittleEndian && (B0 < 0xFFFFFFFF))
                        B0++;
                    else
                        if (!FCTRLittleEndian && (B1 < 0xFF000000))
                            B1 += 0x01000000;
                        else
                            IncrementCounter8(ref B0, ref B1);
                    FBytesLeft = FBlockSize;
                }
            }
            // Whole blocks: a copy of the counter is encrypted and its bytes, in UIntsToBlock8
            // order, are XORed with the input.
            Sz = Size / FBlockSize;
            for (I = 0; I <= Sz - 1; I++)
            {
                X0 = B0;
                X1 = B1;
                EncryptBlock8(ref X0, ref X1);
                OutBuffer[OutIndex] = (Byte)(X0 ^ Buffer[InIndex]);
                OutBuffer[OutIndex + 1] = (Byte)((X0 >> 8) ^ Buffer[InIndex + 1]);
                OutBuffer[OutIndex + 2] = (Byte)((X0 >> 16) ^ Buffer[InIndex + 2]);
                OutBuffer[OutIndex + 3] = (Byte)((X0 >> 24) ^ Buffer[InIndex + 3]);
                OutBuffer[OutIndex + 4] = (Byte)(X1 ^ Buffer[InIndex + 4]);
                OutBuffer[OutIndex + 5] = (Byte)((X1 >> 8) ^ Buffer[InIndex + 5]);
                OutBuffer[OutIndex + 6] = (Byte)((X1 >> 16) ^ Buffer[InIndex + 6]);
                OutBuffer[OutIndex + 7] = (Byte)((X1 >> 24) ^ Buffer[InIndex + 7]);
                InIndex += 8;
                OutIndex += 8;

                if (FCTRLittleEndian && (B0 < 0xFFFFFFFF))
                    B0++;
                else
                    if (!FCTRLittleEndian && (B1 < 0xFF000000))
                        B1 += 0x01000000;
                    else
                        IncrementCounter8(ref B0, ref B1);
            }

            Size -= Sz * FBlockSize;
            // A partial last block keeps its full keystream in FTail and does not advance the
            // counter, so the next call resumes at byte Size of that block.
            if (Size > 0)
            {

                X0 = B0;
                X1 = B1;

                EncryptBlock8(ref X0, ref X1);

                SetLength(ref FTail, FBlockSize);
                UIntsToBlock8(X0, X1, FTail);

                for (I = 0; I <= Size - 1; I++)
                    OutBuffer[OutIndex + I] = (Byte)(Buffer[InIndex + I] ^ FTail[I]);

                FBytesLeft = FBlockSize - Size;

                if (FBytesLeft == 0)
                {
                    if (FCTRLittleEndian && (B0 < 0xFFFFFFFF))
                        B0++;
                    else
                        if (!FCTRLittleEndian && (B1 < 0xFF000000))
                            B1 += 0x01000000;
                        else
                            IncrementCounter8(ref B0, ref B1);
                    FBytesLeft = FBlockSize;
                }
            }

            // Writes the counter back so the next call continues from it.
            UIntsToBlock8(B0, B1, FVector);
	    }

        /// <summary>
        /// 16-byte version of InternalEncryptCTR8. A3 holds bytes 12 to 15, so adding 0x01000000 to
        /// A3 increments byte 15, the last byte of a big-endian counter.
        /// </summary>
        protected virtual void InternalEncryptCTR16(Byte[] Buffer, Int32 InIndex, ref Byte[] OutBuffer, Int32 OutIndex, Int32 Size)
        {
            Int32 I, Sz;
            UInt32 A0 = 0, A1 = 0, A2 = 0, A3 = 0;        //Src CTR vector. An integer in 128 bits value. One whole copy for whole route
            UInt32 X0, X1, X2, X3;     //Copy in 128 bits value of A0, A1, A2, A3, used for calculations

            if ((FVector == null ? 0 : FVector.Length) != FBlockSize)
                throw new EElSymmetricCryptoError("Invalid key material");
            
            BlockToUints16(FVector, ref A0, ref A1, ref A2, ref A3); //No need to increment here. It does inside of the cycle when necessary

            if (FBytesLeft < FBlockSize)
            {
                Sz = (Int32)Min(FBytesLeft, Size);
                for (I = 0; I <= Sz - 1; I++)
                    OutBuffer[OutIndex + I] = (Byte)(Buffer[InIndex + I] ^ FTail[FBlockSize - FBytesLeft + I]);

                FBytesLeft -= Sz;
                OutIndex += Sz;
                InIndex += Sz;
                Size -= Sz;

                if (FBytesLeft == 0)
                {
                    if (FCTRLittleEndian && (A0 < 0xFFFFFFFF))
                        A0++;
                    else
                        if (!FCTRLittleEndian && (A3 < 0xFF000000))
                            A3 += 0x01000000;
                        else
                            IncrementCounter16(ref A0, ref A1, ref A2, ref A3);

                    FBytesLeft = FBlockSize;
                }
            }

            Sz = Size / FBlockSize;
            for (I = 0; I <= Sz - 1; I++)
            {
                X0 = A0;
                X1 = A1;
                X2 = A2;
                X3 = A3;
                EncryptBlock16(ref X0, ref X1, ref X2, ref X3);
                OutBuffer[OutIndex   ] = (Byte)(X0 ^ Buffer[InIndex   ]);
                OutBuffer[OutIndex +  1] = (Byte)((X0 >> 8) ^ Buffer[InIndex +  1]);
                OutBuffer[OutIndex +  2] = (Byte)((X0 >> 16) ^ Buffer[InIndex +  2]);
                OutBuffer[OutIndex +  3] = (Byte)((X0 >> 24) ^ Buffer[InIndex +  3]);
                OutBuffer[OutIndex +  4] = (Byte)(X1 ^ Buffer[InIndex +  4]);
                OutBuffer[OutIndex +  5] = (Byte)((X1 >> 8) ^ Buffer[InIndex +  5]);
                OutBuffer[OutIndex +  6] = (Byte)((X1 >> 16) ^ Buffer[InIndex +  6]);
                OutBuffer[OutIndex +  7] = (Byte)((X1 >> 24) ^ Buffer[InIndex +  7]);
                OutBuffer[OutIndex +  8] = (Byte)(X2 ^ Buffer[InIndex +  8]);
                OutBuffer[OutIndex +  9] = (Byte)((X2 >> 8) ^ Buffer[InIndex +  9]);
                OutBuffer[OutIndex + 10] = (Byte)((X2 >> 16) ^ Buffer[InIndex + 10]);
                OutBuffer[OutIndex + 11] = (Byte)((X2 >> 24) ^ Buffer[InIndex + 11]);
                OutBuffer[OutIndex + 12] = (Byte)(X3 ^ Buffer[InIndex + 12]);
                OutBuffer[OutIndex + 13] = (Byte)((X3 >> 8) ^ Buffer[InIndex + 13]);
                OutBuffer[OutIndex + 14] = (Byte)((X3 >> 16) ^ Buffer[InIndex + 14]);
                OutBuffer[OutIndex + 15] = (Byte)((X3 >> 24) ^ Buffer[InIndex + 15]);
                InIndex += 16;
                OutIndex += 16;

                if (FCTRLittleEndian && (A0 < 0xFFFFFFFF))
                    A0++;
                else
                    if (!FCTRLittleEndian && (A3 < 0xFF000000))
                        A3 += 0x01000000;
                    else
                        IncrementCounter16(ref A0, ref A1, ref A2, ref A3);
            }

            Size -= Sz * FBlockSize;
            if (Size > 0)
            {
                X0 = A0;
                X1 = A1;
                X2 = A2;
                X3 = A3;
                EncryptBlock16(ref X0, ref X1, ref X2, ref X3);

                SetLength(ref FTail, FBlockSize);
                UIntsToBlock16(X0, X1, X2, X3, FTail);

                for (I = 0; I <= Size - 1; I++)
                    OutBuffer[OutIndex + I] = (Byte)(Buffer[InIndex + I] ^ FTail[I]);

                FBytesLeft = FBlockSize - Size;

                if (FBytesLeft == 0)
                {
                    if (FCTRLittleEndian && (A0 < 0xFFFFFFFF))
                        A0++;
                    else
                        if (!FCTRLittleEndian && (A3 < 0xFF000000))
                            A3 += 0x01000000;
                        else
                            IncrementCounter16(ref A0, ref A1, ref A2, ref A3);

                    FBytesLeft = FBlockSize;
                }
            }

            UIntsToBlock16(A0, A1, A2, A3, FVector);
        }

        /// <summary>
        /// GCM for whole blocks only; any remainder of Size is not processed here. Each payload
        /// block is XORed with the encrypted counter, the ciphertext is folded into FAEADY by GHASH
        /// under FGCMH, and FVector goes through GCMInc32. Associated-data blocks are only hashed,
        /// and nothing is written to OutBuffer.
        /// </summary>
        protected virtual void InternalEncryptGCM(Byte[] Buffer, Int32 InIndex, ref Byte[] OutBuffer, Int32 OutIndex, Int32 Size)
        {
            Int32 I, Sz, J;

            Byte[] Block = null;
            UInt32 B0 = 0, B1 = 0, B2 = 0, B3 = 0;

            Sz = Size / FBlockSize;
            SetLength(ref Block, FBlockSize);
            if (!FAssociatedData)
                for (I = 0; I <= Sz - 1; I++)
                {
                    BlockToUints16(FVector, ref B0, ref B1, ref B2, ref B3);
                    EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
                    UIntsToBlock16(B0, B1, B2, B3, Block);
                    for (J = 0; J <= FBlockSize - 1; J++)
                        OutBuffer[OutIndex + J] = (Byte)(Block[J] ^ Buffer[InIndex + J]);

                    // The hash takes the ciphertext, so the output bytes are copied back into
                    // Block after the XOR.
                    Move(OutBuffer, OutIndex, Block, 0, FBlockSize);
                    OutIndex += FBlockSize;
                    InIndex += FBlockSize;

                    __Global.GCMInc32(ref FVector, ref FVector);
                    __Global.GHASH(FAEADY, Block, FGCMH, ref FAEADY);
                }
            else
                for (I = 0; I <= Sz - 1; I++)
                {
                    Move(Buffer, InIndex, Block, 0, FBlockSize);
                    __Global.GHASH(FAEADY, Block, FGCMH, ref FAEADY);
                    InIndex += FBlockSize;
                }

            ReleaseArray(ref Block);
        }

        #region decryption
        /// <summary>
        /// Mirrors InternalEncryptInit. CTR reuses the encryption routines because CTR decryption
        /// is the same keystream XOR.
        /// </summary>
        protected void InternalDecryptInit()
        {
            if (IsStreamCipher) { return; }

            if (FMode == TSBBuiltInSymmetricCryptoMode.cmECB  && FBlockSize == 8) 
            {
            FInternalDecryptFunction = InternalDecryptECB8;
        }
       else 
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmECB  && FBlockSize == 16) 
            {
	        FInternalDecryptFunction = InternalDecryptECB16;
        }
       else 
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmCBC  && FBlockSize == 8) 
            {
	        FInternalDecryptFunction = InternalDecryptCBC8;
        }
        else 
              if (FMode == TSBBuiltInSymmetricCryptoMode.cmCBC  && FBlockSize == 16) 
            {
	        FInternalDecryptFunction = InternalDecryptCBC16;
        }
        else 
              if (FMode == TSBBuiltInSymmetricCryptoMode.cmCTR  && FBlockSize == 8) 
            {
	        FInternalDecryptFunction = InternalEncryptCTR8;
        }
        else 
              if (FMode == TSBBuiltInSymmetricCryptoMode.cmCTR  && FBlockSize == 16) 
            {
	        FInternalDecryptFunction = InternalEncryptCTR16;
        }
        else 
              if (FMode == TSBBuiltInSymmetricCryptoMode.cmCFB  && FBlockSize == 8) 
            {
	        FInternalDecryptFunction = InternalDecryptCFB88;
        }
        else 
              if (FMode == TSBBuiltInSymmetricCryptoMode.cmCFB  && FBlockSize == 16) 
            {
	        FInternalDecryptFunction = InternalDecryptCFB816;
        }
        else 
              if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM  && FBlockSize == 16) 
            {
	        FInternalDecryptFunction = InternalDecryptGCM;
	        InitializeGCM();
        }
        else 
              if (FMode == TSBBuiltInSymmetricCryptoMode.cmCCM) 
            {
	        FInternalDecryptFunction = InternalDecryptCCM;
	        InitializeCCM();
        }
        else
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmDefault && IsStreamCipher)
                FInternalDecryptFunction = null;
        else
        throw new EElSymmetricCryptoError("Invalid cipher mode of operation");
        }

        /// <summary>
        /// GCM decryption of whole blocks. Each ciphertext block is hashed into FAEADY before the
        /// XOR, matching the encrypt side that hashes its output, and then the counter advances.
        /// Only the encrypt block hook is used. Associated-data blocks are only hashed.
        /// </summary>
        protected virtual void InternalDecryptGCM(Byte[] Buffer, Int32 InIndex, ref Byte[] OutBuffer, Int32 OutIndex, Int32 Size)
        {
            Int32 I, Sz, J;

            Byte[] Block = null;
            UInt32 B0 = 0, B1 = 0, B2 = 0, B3 = 0;

            Sz = Size / FBlockSize;
            SetLength(ref Block, FBlockSize);

            if (!FAssociatedData)
                for (I = 0; I <= Sz - 1; I++)
                {
                    Move(Buffer, InIndex, Block, 0, FBlockSize);
                    __Global.GHASH(FAEADY, Block, FGCMH, ref FAEADY);
                    BlockToUints16(FVector, ref B0, ref B1, ref B2, ref B3);
                    EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
                    UIntsToBlock16(B0, B1, B2, B3, Block);
                    for (J = 0; J <= FBlockSize - 1; J++)
                        OutBuffer[OutIndex + J] = (Byte)(Block[J] ^ Buffer[InIndex + J]);

                    OutIndex += FBlockSize;
                    InIndex += FBlockSize;

                    __Global.GCMInc32(ref FVector, ref FVector);
                }
            else
                for (I = 0; I <= Sz - 1; I++)
                {
                    Move(Buffer, InIndex, Block, 0, FBlockSize);
                    __Global.GHASH(FAEADY, Block, FGCMH, ref FAEADY);
                    InIndex += 16;
                }
            
            ReleaseArray(ref Block);
        }

        /// <summary>
        /// CCM decryption: each block is XORed with the encrypted counter from FVector. The
        /// recovered plaintext is then XORed into FAEADY and encrypted to form the next CBC-MAC
        /// value, and CCMInc24 advances the counter. Associated-data blocks only update the MAC and
        /// write no output.
        /// </summary>
        protected virtual void InternalDecryptCCM(Byte[] Buffer, Int32 InIndex, ref Byte[] OutBuffer, Int32 OutIndex, Int32 Size)
        {
            Int32 I, Sz, J;

            Byte[] Block = null;
            UInt32 B0 = 0, B1 = 0, B2 = 0, B3 = 0;

            Sz = Size / FBlockSize;
            SetLength(ref Block, FBlockSize);
            if (!FAssociatedData)
                for (I = 0; I <= Sz - 1; I++)
                {
                    BlockToUints16(FVector, ref B0, ref B1, ref B2, ref B3);
                    EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
                    UIntsToBlock16(B0, B1, B2, B3, Block);
                    for (J = 0; J <= FBlockSize - 1; J++)
                    {
                        OutBuffer[OutIndex + J] = (Byte)(Block[J] ^ Buffer[InIndex + J]);
                        Block[J] = (Byte)(OutBuffer[OutIndex + J] ^ FAEADY[J]);
                    }

                    InIndex += FBlockSize;
                    OutIndex += FBlockSize;

                    BlockToUints16(Block, ref B0, ref B1, ref B2, ref B3);
                    EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
                    UIntsToBlock16(B0, B1, B2, B3, FAEADY);

                    __Global.CCMInc24(ref FVector, ref FVector);
                }
            else
                for (I = 0; I <= Sz - 1; I++)
                {
                    for (J = 0; J <= FBlockSize - 1; J++)
                        Block[J] = (Byte)(FAEADY[J] ^ Buffer[InIndex + J]);

                    BlockToUints16(Block, ref B0, ref B1, ref B2, ref B3);
                    InIndex += FBlockSize;
                    EncryptBlock16(ref B0, ref B1, ref B2, ref B3);
                    UIntsToBlock16(B0, B1, B2, B3, FAEADY);
                }

            ReleaseArray(ref Block);
        }
        #endregion //decryption
        
        /// <summary>
        /// Stream-cipher hooks that EncryptUpdate and DecryptUpdate call instead of the mode
        /// routines. They are empty here.
        /// </summary>
        protected virtual void EncryptStreamBlock(Byte[] Buffer, Int32 Index, ref Byte[] OutBuffer, Int32 OutIndex, Int32 Size) {
        }

        protected virtual void DecryptStreamBlock(Byte[] Buffer, Int32 Index, ref Byte[] OutBuffer, Int32 OutIndex, Int32 Size) {
        }

        /// <summary>
        /// Key-schedule hooks, called by the Initialize methods before the mode routine is bound.
        /// </summary>
        protected virtual void ExpandKeyForEncryption() {
        }

        protected virtual void ExpandKeyForDecryption() {
        }

        /// <summary>
        /// These static queries go to this class's own MetaClass instance, whose answers are false
        /// or zero lengths. The instance method GetIsStreamCipher goes through the virtual
        /// GetMetaClass instead.
        /// </summary>
        protected internal static Boolean IsAlgorithmSupported(Int32 AlgID)
        {
            return MetaClass.fInstance.IsAlgorithmSupported(AlgID);
        }

        protected internal static Boolean IsAlgorithmSupported(Byte[] AlgOID)
        {
            return MetaClass.fInstance.IsAlgorithmSupported(AlgOID);
        }

        protected internal static Boolean StreamCipher()
        {
 	         return MetaClass.fInstance.StreamCipher();
        }

        /// <summary>
        /// Asked on every read of IsStreamCipher, so a subclass changes the answer by overriding
        /// this or GetMetaClass.
        /// </summary>
        protected virtual Boolean GetIsStreamCipher()
        {
            return GetMetaClass().StreamCipher();
        }
        #endregion
        #region Public methods
        protected internal static void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
        {
            MetaClass.fInstance.GetDefaultKeyAndBlockLengths(AlgID, ref KeyLen, ref BlockLen);
        }

        protected internal static void GetDefaultKeyAndBlockLengths(Byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
        {
            MetaClass.fInstance.GetDefaultKeyAndBlockLengths(OID, ref KeyLen, ref BlockLen);
        }

        /// <summary>
        /// Both constructors that pick an algorithm throw for every AlgID or OID and report the
        /// value in the message.
        /// </summary>
        public TElBuiltInSymmetricCrypto(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
        {
            throw new EElSymmetricCryptoError("Unsupported algorithm (" +
            Convert.ToString(AlgID) + ")");
        }

        public TElBuiltInSymmetricCrypto(Byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
        {
            throw new EElSymmetricCryptoError("Unsupported algorithm (" +
            SBStrUtils.__Global.OIDToStr(AlgOID) + ")");
        }

        /// <summary>
        /// Because IsStreamCipher goes through the virtual GetMetaClass, a subclass override
        /// already takes effect here. Stream ciphers get block size 1 and cmDefault. Block ciphers
        /// default to CBC and keep block size 0 until key material with an IV sets it.
        /// </summary>
        public TElBuiltInSymmetricCrypto(TSBBuiltInSymmetricCryptoMode Mode = TSBBuiltInSymmetricCryptoMode.cmDefault)
        {
            if (IsStreamCipher)
            {
                FMode = TSBBuiltInSymmetricCryptoMode.cmDefault;
                FBlockSize = 1;
            }
            else
            {
                if (Mode == TSBBuiltInSymmetricCryptoMode.cmDefault)
                    Mode = TSBBuiltInSymmetricCryptoMode.cmCBC;

                FMode = Mode;
                FBlockSize = 0;
            }

            FAssociatedData = false;
            // The tag size copies the block size at this point: 1 for a stream cipher, 0 for a
            // block cipher.
            FTagSize = FBlockSize;
            FKeyMaterial = null;
            FOID = EmptyBuffer();
            // A key size of 0 turns off the key-length check in SetKeyMaterial until the first key
            // sets it.
            FKeySize = 0;
            FCTRLittleEndian = false; //false by default
            FOperation = TSBBuiltInSymmetricCryptoOperation.coNone;
        }

        /// <summary>
        /// Releases all working buffers and drops the key reference before the base teardown runs.
        /// </summary>
        public override void Destroy()
        {
            ReleaseArray(ref FNonce);
            ReleaseArray(ref FGCMH);
            ReleaseArray(ref FAEADY);
            ReleaseArray(ref FAEADCtr0);
            ReleaseArray(ref FVector);
            ReleaseArray(ref FTail);
            ReleaseArray(ref FPadBytes);
            ReleaseArray(ref FOID);
            FKeyMaterial = null;
            base.Destroy();
        }

        /// <summary>
        /// Resets per-operation state so each encryption starts again from the key's IV. FVector
        /// copies the IV, FTail is emptied, and CTR/CFB start with no pending keystream. The key is
        /// expanded before InternalEncryptInit binds the routine and runs any GCM/CCM setup.
        /// </summary>
        public virtual void InitializeEncryption()
        {
            SetLength(ref FVector, FKeyMaterial.IV == null ? 0 : FKeyMaterial.IV.Length);
            if ((FVector == null ? 0 : FVector.Length) > 0)
                Move(FKeyMaterial.IV, 0, FVector, 0, FVector == null ? 0 : FVector.Length);
            
           SetLength(ref FTail, 0);

            if (FMode == TSBBuiltInSymmetricCryptoMode.cmCTR || FMode == TSBBuiltInSymmetricCryptoMode.cmCFB)
                FBytesLeft = FBlockSize;

            ExpandKeyForEncryption();
            InternalEncryptInit();

            FOperation = TSBBuiltInSymmetricCryptoOperation.coEncryption;
        }

        /// <summary>
        /// Same resets as InitializeEncryption, plus FPadBytes. Only ECB and CBC get the inverse
        /// key schedule; the CTR, GCM and CCM routines here call only EncryptBlock.
        /// </summary>
        public virtual void InitializeDecryption()
        {
            SetLength(ref FVector, FKeyMaterial.IV == null ? 0 : FKeyMaterial.IV.Length);
            if ((FVector == null ? 0 : FVector.Length) > 0)
                Move(FKeyMaterial.IV, 0, FVector, 0, FVector == null ? 0 : FVector.Length);

            if ((FMode == TSBBuiltInSymmetricCryptoMode.cmCTR) || FMode == TSBBuiltInSymmetricCryptoMode.cmCFB)
                FBytesLeft = FBlockSize;

            SetLength(ref FTail, 0);
            SetLength(ref FPadBytes, 0);

            if (FMode == TSBBuiltInSymmetricCryptoMode.cmECB || FMode == TSBBuiltInSymmetricCryptoMode.cmCBC)
                ExpandKeyForDecryption();
            else
                ExpandKeyForEncryption();

            InternalDecryptInit();
            FOperation = TSBBuiltInSymmetricCryptoOperation.coDecryption;
        }

        /// <summary>
        /// One-shot encryption. With a null OutBuffer or OutSize 0 it only reports the size needed,
        /// at least 1, and returns. Otherwise it restarts encryption, feeds the input through
        /// EncryptUpdate in 64 KiB chunks with progress after each, and lets FinalizeEncryption
        /// write after the last output. OutSize ends as the total written.
        /// </summary>
        public void Encrypt(Byte[] InBuffer, Int32 InIndex, Int32 InSize, ref Byte[] OutBuffer, Int32 OutIndex, ref Int32 OutSize)
        {
            Int32 Sz, CSz;
            Int32 B, L;
            Int32 InPos, OutPos;
            
            // ECB or CBC without padding cannot encode a partial last block, so the input must be
            // whole blocks; 20 bytes with block 16 throws.
            if ((!IsStreamCipher && InSize % FBlockSize != 0) && FPadding == TSBBuiltInSymmetricCipherPadding.cpNone &&
                (FMode == TSBBuiltInSymmetricCryptoMode.cmECB || FMode == TSBBuiltInSymmetricCryptoMode.cmCBC))
                    throw new EElSymmetricCryptoError("Invalid symmetric cipher padding");

            Sz = EstimatedOutputSize(InSize, true);
            if (OutBuffer == null || OutSize == 0)
            {
                if (Sz == 0)
                    OutSize = 1;
                else
                    OutSize = Sz;
                return;
            }

            if (OutSize < Sz)
                throw new EElSymmetricCryptoError("Buffer too small");

            InitializeEncryption();
            InPos = InIndex;
            OutPos = OutIndex;
            L = InSize;

            while (InSize > 0)
            {
                B = (Int32)Min(65536, InSize);
                // Each chunk may use all remaining space, and OutSize shrinks by what it wrote, so
                // the finalize step sees only the space left.
                CSz = OutSize;
                EncryptUpdate(InBuffer, InPos, B, ref OutBuffer, OutPos, ref CSz);
                InPos += B;
                OutPos += CSz;
                InSize -= B;
                OutSize = OutSize - CSz;
                if (!DoProgress(L, L - InSize))
                    throw new EElSymmetricCryptoError("Interrupted by user");

            }
            FinalizeEncryption(ref OutBuffer, OutPos, ref OutSize);
            // OutSize now holds the finalize output. The total is its end offset minus the
            // starting offset.
            OutPos += OutSize;
            OutSize = OutPos - OutIndex;
        }

        /// <summary>
        /// Stream version that reads up to 16384 bytes at a time and writes each update's output at
        /// once; it reports no progress. The 16384-byte output buffer suffices because 16384 is a
        /// multiple of 8 and 16: a chunk plus a tail shorter than one block rounds down to at most
        /// 16384 bytes.
        /// </summary>
        public void Encrypt(Stream InStream, Stream OutStream)
        {
            Int32 L, B, CSz;
            Byte[] Buffer, OutBuffer;

            Buffer = null;
            OutBuffer = null;

            try
            {
                // The byte count is taken once, from the current position to the end of the
                // stream.
                L = (Int32)(InStream.Length - InStream.Position);
                if (!IsStreamCipher)
                    if (L % FBlockSize != 0 && FPadding == TSBBuiltInSymmetricCipherPadding.cpNone &&
                       (FMode == TSBBuiltInSymmetricCryptoMode.cmECB || FMode == TSBBuiltInSymmetricCryptoMode.cmCBC))
                        throw new EElSymmetricCryptoError("Invalid symmetric cipher padding");

                SetLength(ref Buffer, 16384);
                SetLength(ref OutBuffer, 16384);

                InitializeEncryption();

                while (L > 0)
                {
                    // Read may return fewer bytes than asked, so L counts down by what was
                    // actually read.
                    B = InStream.Read(Buffer, 0, (Int32)Min(16384, L));
                    L -= B;
                    CSz = 16384;
                    EncryptUpdate(Buffer, 0, B, ref OutBuffer, 0, ref CSz);
                    OutStream.Write(OutBuffer, 0, CSz);
                }
                CSz = 16384;
                FinalizeEncryption(ref OutBuffer, 0, ref CSz);
                if (CSz > 0)
                    OutStream.Write(OutBuffer, 0, CSz);
            }
            finally
            {
                ReleaseArray(ref Buffer);
                ReleaseArray(ref OutBuffer);
            }
        }

        /// <summary>
        /// Accepts input in pieces and, for ECB/CBC/GCM/CCM, emits only whole blocks, keeping the
        /// rest in FTail. Sz is the output this call will write: the input length for stream, CTR
        /// and CFB; 0 while GCM/CCM associated data is fed; otherwise input plus tail rounded down
        /// to whole blocks. A 5-byte tail plus 30 bytes with block 16 gives 32.
        /// </summary>
        public void EncryptUpdate(Byte[] InBuffer, Int32 InIndex, Int32 InSize, ref Byte[] OutBuffer, Int32 OutIndex, ref Int32 OutSize)
        {
            Int32 Sz;
            Int32 S;
            Int32 Cnt;
            UInt32 Bs;
            Int32 S2;

            // Empty input writes nothing and changes no state, even when OutBuffer is null.
            if (InSize == 0)
            {
                OutSize = 0;
                return;
            }

            if (IsStreamCipher || FMode == TSBBuiltInSymmetricCryptoMode.cmCFB || FMode == TSBBuiltInSymmetricCryptoMode.cmCTR)
                Sz = InSize;
            else
                if ((FMode == TSBBuiltInSymmetricCryptoMode.cmGCM || FMode == TSBBuiltInSymmetricCryptoMode.cmCCM) && FAssociatedData)
                    Sz = 0;
                else
                {
                    S2 = InSize + (FTail == null ? 0 : FTail.Length);
                    Sz = S2 - S2 % FBlockSize;
                }
            // Size query: a null buffer or OutSize 0 only reports Sz, or 1 when Sz is 0. While
            // associated data is fed, the caller must pass a nonzero OutSize for the bytes to be
            // taken.
            if (OutBuffer == null || OutSize == 0)
            {
                if (Sz == 0)
                    OutSize = 1;
                else
                    OutSize = Sz;
                return;
            }

            if (OutSize < Sz)
                throw new EElSymmetricCryptoError("Buffer too small");

            if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM || FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
                if (FAssociatedData)
                    FAEADASize += InSize;
                else
                    FAEADPSize += InSize;

            // Stream ciphers, CTR and CFB keep no block tail here; whatever state they carry lives
            // in the routines they call.
            if (IsStreamCipher)
            {
                EncryptStreamBlock(InBuffer, InIndex, ref OutBuffer, OutIndex, InSize);
                OutSize = InSize;
                return;
            }
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmCFB || FMode == TSBBuiltInSymmetricCryptoMode.cmCTR)
            { 
                FInternalEncryptFunction(InBuffer, InIndex, ref OutBuffer, OutIndex, InSize);
                OutSize = InSize;
                return;
            }
            uint F = (uint)InIndex, T = (uint)OutIndex;
            S = FTail == null ? 0 : FTail.Length;

            // Still short of a block: the input is appended to the tail and nothing is written.
            if (InSize + S < FBlockSize)
            {
                SetLength(ref FTail, S + InSize);
                Move(InBuffer, (int)F, FTail, S, InSize);
                Cnt = 0;
            }
            else
            {
                // The tail is completed from the new input and encrypted first. Continuing the
                // example, 11 bytes fill the tail and one block is written. The 19 bytes left give
                // one more block and a new 3-byte tail taken from after that block.
                if (S > 0)
                {
                    SetLength(ref FTail, FBlockSize);
                    Bs = (UInt32)(FBlockSize - S);
                    Move(InBuffer, (int)F, FTail, S, (Int32)Bs);
                    FInternalEncryptFunction(FTail, 0, ref OutBuffer, (int)T, FBlockSize);
                    
                    F += Bs;
                    T += (uint)FBlockSize;
                    Cnt = (Int32)((InSize - Bs) / FBlockSize);
                    SetLength(ref FTail, (Int32)((InSize - Bs) % FBlockSize));
                    if ((FTail == null ? 0 : FTail.Length) > 0)
                        Move(InBuffer, (int)F + Cnt * FBlockSize, FTail, 0, FTail == null ? 0 : FTail.Length);
                }
                else
                {
                    // Sz is 0 during associated data, so the block count comes from InSize
                    // instead; the routine only hashes those blocks.
                    if (FAssociatedData)
                        Cnt = (Int32)(InSize / FBlockSize);
                    else
                        Cnt = (Int32)(Sz / FBlockSize);

                    SetLength(ref FTail, (Int32)(InSize % FBlockSize));
                    if ((FTail == null ? 0 : FTail.Length) > 0)
                        Move(InBuffer, (int)F + Cnt * FBlockSize, FTail, 0, FTail == null ? 0 : FTail.Length);
                }
            }

            // All remaining whole blocks go to the mode routine in one call.
            if (Cnt > 0) 
                FInternalEncryptFunction(InBuffer, (int)F, ref OutBuffer, (int)T, Cnt * FBlockSize);
            
            OutSize = Sz;
        }

        /// <summary>
        /// One-shot decryption with the same size-query rule as Encrypt. It runs DecryptUpdate over
        /// the whole input in one call, then FinalizeDecryption writes right after that output into
        /// the remaining space.
        /// </summary>
        public void Decrypt(Byte[] InBuffer, Int32 InIndex, Int32 InSize, ref Byte[] OutBuffer, Int32 OutIndex, ref Int32 OutSize)
        {
            Int32 Sz, CSz;

            // ECB and CBC ciphertext must be whole blocks, whether or not padding is on.
            if ((!IsStreamCipher && InSize % FBlockSize != 0) && (FMode == TSBBuiltInSymmetricCryptoMode.cmECB || 
                 FMode == TSBBuiltInSymmetricCryptoMode.cmCBC))
                    throw new EElSymmetricCryptoError("Invalid input block size");

            Sz = EstimatedOutputSize(InSize, false);
            if (OutBuffer == null || OutSize == 0)
            {
                if (Sz == 0)
                    OutSize = 1;
                else
                    OutSize = Sz;
                return;
            }

            if (OutSize < Sz)
                 throw new EElSymmetricCryptoError("Buffer too small");

            InitializeDecryption();
            CSz = OutSize;

            DecryptUpdate(InBuffer, InIndex, InSize, ref OutBuffer, OutIndex, ref CSz);
            // Only the space left after the update's output goes to the finalize step, and the two
            // counts are added back together.
            OutSize = OutSize - CSz;
            FinalizeDecryption(ref OutBuffer, OutIndex + CSz, ref OutSize);
            OutSize = OutSize + CSz;
        }

        /// <summary>
        /// InCount 0 means the rest of the stream; otherwise at most InCount bytes are read.
        /// Progress is reported before the loop, after each chunk with total L + P (remaining plus
        /// done), and once more after the finalize step.
        /// </summary>
        public void Decrypt(Stream InStream, Stream OutStream, Int32 InCount = 0) //InCount = size of input bytes to decrypt
        {
            Int32 L, B, P, CSz;

            Byte[] Buffer, OutBuffer;
            Buffer = null;
            OutBuffer = null;

            try
            {
                if (InCount == 0)
                    L = (Int32)(InStream.Length - InStream.Position);
                else
                    L = (Int32)Min(InCount, InStream.Length - InStream.Position);

                if ((!IsStreamCipher && L % FBlockSize != 0) && (FMode == TSBBuiltInSymmetricCryptoMode.cmECB ||
                     FMode == TSBBuiltInSymmetricCryptoMode.cmCBC))
                        throw new EElSymmetricCryptoError("Invalid symmetric cipher padding");

                SetLength(ref Buffer, 16384);
                SetLength(ref OutBuffer, 16384);
  
                P = 0;
                InitializeDecryption();
                if (!DoProgress(L + P, P))
                    throw new EElSymmetricCryptoError("Interrupted by user");

                while (L > 0)
                {
                    B = InStream.Read(Buffer, 0, (Int32)Min(16384, L));
                    L -= B;
                    CSz = 16384;
                    DecryptUpdate(Buffer, 0, B, ref OutBuffer, 0, ref CSz);
                    OutStream.Write(OutBuffer, 0, CSz);
                    P += B;
                    if (!DoProgress(L + P, P))
                        throw new EElSymmetricCryptoError("Interrupted by user");
                }

                CSz = 16384;
                // The finalize output goes into the same 16384-byte buffer and is written only
                // when non-empty.
                FinalizeDecryption(ref OutBuffer, 0, ref CSz);
                if (CSz > 0)
                    OutStream.Write(OutBuffer, 0, CSz);
                if (!DoProgress(P, P))
                    throw new EElSymmetricCryptoError("Interrupted by user");
            }
            finally
            {
                ReleaseArray(ref Buffer);
                ReleaseArray(ref OutBuffer);
            }
        }

        /// <summary>
        /// Decryption counterpart of EncryptUpdate. Sz here is only the space the caller must
        /// supply up front. With ECB/CBC padding the output can be one block smaller because the
        /// last block goes to FPadBytes, so OutSize returns PSize, the bytes actually written.
        /// </summary>
        public void DecryptUpdate(Byte[] InBuffer, Int32 InIndex, Int32 InSize, ref Byte[] OutBuffer, Int32 OutIndex, ref Int32 OutSize)
        {
                Int32 Sz, S;
                Int32 I;
                Int32 S2;

                if (InSize == 0)
                {
                    OutSize = 0;
                    return;
                }

                // Stream, CTR and CFB output the input length. GCM and CCM output nothing here;
                // ECB and CBC output input plus tail rounded down to whole blocks.
                if (IsStreamCipher)
                    Sz = InSize;
                else
                    if (FMode == TSBBuiltInSymmetricCryptoMode.cmCFB)
                        Sz = InSize;
                    else
                        if (FMode == TSBBuiltInSymmetricCryptoMode.cmCTR)
                            Sz = InSize;
                        else
                            if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM)
                                Sz = 0;
                            else
                                if (FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
                                    Sz = 0;
                                else
                                {
                                    S2 = InSize + (FTail == null ? 0 : FTail.Length);
                                    Sz = S2 - S2 % FBlockSize;
                                }

                if (OutBuffer == null || OutSize == 0)
                {
                    if (Sz == 0)
                        OutSize = 1;
                    else
                        OutSize = Sz;
                    return;
                }

                if (OutSize < Sz)
                    throw new EElSymmetricCryptoError("Buffer too small");

                if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM || FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
                    if (FAssociatedData)
                        FAEADASize += InSize;
                    else
                        FAEADPSize += InSize;

                if(IsStreamCipher)
                {
                    DecryptStreamBlock(InBuffer, InIndex, ref OutBuffer, OutIndex, InSize);
                    OutSize = InSize;
                    return;
                }
                if (FMode == TSBBuiltInSymmetricCryptoMode.cmCFB || FMode == TSBBuiltInSymmetricCryptoMode.cmCTR)
                {
                    FInternalDecryptFunction(InBuffer, InIndex, ref OutBuffer, OutIndex, InSize);
                    OutSize = InSize;
                    return;
                }
                // GCM and CCM decryption append all input to FTail and write nothing here, which
                // is why Sz is 0 for them.
                if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM || FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
                {
                    S = FTail == null ? 0 : FTail.Length;
                    SetLength(ref FTail, S + InSize);
                    Move(InBuffer, InIndex, FTail, S, InSize);
                    OutSize = 0;
                    return;
                }

                S = FTail == null ? 0 : FTail.Length;

                Int32 PSize = 0;
                UInt32 F = (uint)InIndex, T = (uint)OutIndex;

                // Still short of a block: the input is added to the tail and nothing is written.
                if (InSize + S < FBlockSize)
                {
                    SetLength(ref FTail, S + InSize);
                    Move(InBuffer, (int)F, FTail, S, InSize);
                    Sz = 0;
                }
                else
                {
                    // Completes and decrypts the tail block. With padding, any block held in
                    // FPadBytes is written first and the new block takes its place, so an update
                    // never releases the final block.
                    if (S > 0)
                    {
                        SetLength(ref FTail, FBlockSize);
                        I = FBlockSize - S;
                        Move(InBuffer, (int)F, FTail, S, I);

                        if (FPadding != TSBBuiltInSymmetricCipherPadding.cpNone)
                        {
                            if ((FPadBytes == null ? 0 : FPadBytes.Length) > 0)
                            {
                                Move(FPadBytes, 0, OutBuffer, (int)T, FBlockSize);
                                PSize += FBlockSize;
                            }
                            else
                                SetLength(ref FPadBytes, FBlockSize);

                            FInternalDecryptFunction(FTail, 0, ref FPadBytes, 0, FBlockSize);
                        }
                        else
                        {
                            FInternalDecryptFunction(FTail, 0, ref OutBuffer, (int)T, FBlockSize);
                            PSize += FBlockSize;
                        }

                        F += (UInt32)I;
                        // The output offset moves only by what was actually written; the input
                        // offset skips the bytes used to fill the tail.
                        T += (UInt32)PSize;

                        Sz = (Int32)((InSize - I) / FBlockSize);
                        SetLength(ref FTail, (Int32)((InSize - I) % FBlockSize));
                        if ((FTail == null ? 0 : FTail.Length) > 0)
                            Move(InBuffer, (int)F + Sz * FBlockSize, FTail, 0, FTail == null ? 0 : FTail.Length);
                    }
                    else
                    {
                        F = (uint)InIndex; 
                        T = (uint)OutIndex;
                        // Sz held a byte count already rounded to whole blocks; it becomes the
                        // number of blocks here.
                        Sz = (Int32)(Sz / FBlockSize);
                        SetLength(ref FTail, (Int32)(InSize % FBlockSize));
                        if ((FTail == null ? 0 : FTail.Length) > 0)
                            Move(InBuffer, (int)F + Sz * FBlockSize, FTail, 0, FTail == null ? 0 : FTail.Length);
                    }
                }
                
                // Example with block 8, padding on and a fresh state, fed 24 bytes: FPadBytes is
                // allocated, the first two blocks (16 bytes) are written and the third goes to
                // FPadBytes, so OutSize is 16. A following 8-byte call writes the held block,
                // decrypts the new one into FPadBytes and returns 8.
                if (Sz > 0)
                {
                    if (FPadding != TSBBuiltInSymmetricCipherPadding.cpNone)
                    {
                        if ((FPadBytes == null ? 0 : FPadBytes.Length) > 0)
                        {
                            Move(FPadBytes, 0, OutBuffer, (int)T, FBlockSize);
                            T += (uint)FBlockSize;
                            PSize += FBlockSize;
                        }
                        else
                            SetLength(ref FPadBytes, FBlockSize);

                        // All blocks except the last go straight to the output; the last one
                        // replaces the held block.
                        if (Sz > 1)
                        {
                            FInternalDecryptFunction(InBuffer, (int)F, ref OutBuffer, (int)T, ((Sz - 1) * FBlockSize));
                            F += (uint)((Sz - 1) * FBlockSize);
                            PSize += ((Sz - 1) * FBlockSize);
                        }

                        FInternalDecryptFunction(InBuffer, (int)F, ref FPadBytes, 0, FBlockSize);
                    }
                    else 
                    {
                        FInternalDecryptFunction(InBuffer, (int)F, ref OutBuffer, (int)T, Sz * FBlockSize);
                        PSize += Sz * FBlockSize;
                    }
                }

                OutSize = PSize;
        }

        /// <summary>
        /// Virtual, so a subclass can return its own MetaClass; IsStreamCipher asks this one.
        /// </summary>
        public virtual MetaClass GetMetaClass()
        {
            {
                return MetaClass.fInstance;
            }
        }

        #endregion
        #region Properties
        /// <summary>
        /// Setting it validates the material and takes the IV and key lengths through
        /// SetKeyMaterial.
        /// </summary>
        public TElCustomCryptoKey KeyMaterial { get { return FKeyMaterial; } set { SetKeyMaterial(value); } }
        /// <summary>
        /// Writes go through SetAssociatedData, which accepts them only in GCM or CCM.
        /// </summary>
        public Boolean AssociatedData { get { return FAssociatedData; } set { SetAssociatedData(value); } }
        public Int64 AssociatedDataSize { get { return FAssociatedDataSize; } set { FAssociatedDataSize = value; } }
        public Int64 PayloadSize { get { return FPayloadSize; } set { FPayloadSize = value; } }
        public Byte[] Nonce { get { return FNonce; } set { SetNonce(value); } }
        /// <summary>
        /// Stored without any check.
        /// </summary>
        public Int32 TagSize { get { return FTagSize; } set { FTagSize = value; } }
        /// <summary>
        /// Mode, BlockSize and KeySize are read-only. BlockSize and KeySize change only in the
        /// constructor and when KeyMaterial is set.
        /// </summary>
        public TSBBuiltInSymmetricCryptoMode Mode { get { return FMode; } }
        public Int32 BlockSize { get { return FBlockSize; } }
        public Int32 KeySize { get { return FKeySize; } }
        /// <summary>
        /// Read by Encrypt, EncryptUpdate, DecryptUpdate and the size estimate on every call, so
        /// changing it between Initialize and the updates changes how blocks are held back.
        /// </summary>
        public TSBBuiltInSymmetricCipherPadding Padding { get { return FPadding; } set { FPadding = value; } }
        /// <summary>
        /// Read by the CTR routines at every increment, so changing it mid-stream changes the
        /// counter arithmetic for the rest of the stream.
        /// </summary>
        public Boolean CTRLittleEndian { get { return FCTRLittleEndian; } set { FCTRLittleEndian = value; } }
        /// <summary>
        /// Worked out on every read through the virtual GetIsStreamCipher.
        /// </summary>
        public Boolean IsStreamCipher { get { return GetIsStreamCipher(); } }
        #endregion

        #region Definition of MetaClass

        /// <summary>
        /// Per-class descriptor that answers algorithm questions and creates instances. This base
        /// answers no algorithm support, not a stream cipher, and zero key and block lengths.
        /// </summary>
        [StructLayout(LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        public class MetaClass
        {
            /// <summary>
            /// Created once by the static constructor and shared; Instance returns it.
            /// </summary>
            internal static readonly MetaClass fInstance;

            public MetaClass()
            {
            }

            public static MetaClass Instance
            {
                get { return fInstance; }
            }

            public virtual Type ActualType
            { get { return typeof(TElBuiltInSymmetricCrypto); } }

            static MetaClass()
            {
                fInstance = new MetaClass();
            }

            protected internal virtual Boolean IsAlgorithmSupported(Int32 AlgID)
            {
                Boolean result;
                result = false;
                return result;
            }

            protected internal virtual Boolean IsAlgorithmSupported(Byte[] AlgOID)
            {
                Boolean result;
                result = false;
                return result;
            }

            protected internal virtual Boolean StreamCipher()
            {
                Boolean result;
                result = false;
                return result;
            }

            protected internal virtual void GetDefaultKeyAndBlockLengths(Int32 AlgID, ref Int32 KeyLen, ref Int32 BlockLen)
            {
                KeyLen = 0;
                BlockLen = 0;
            }

            protected internal virtual void GetDefaultKeyAndBlockLengths(Byte[] OID, ref Int32 KeyLen, ref Int32 BlockLen)
            {
                KeyLen = 0;
                BlockLen = 0;
            }

            /// <summary>
            /// Factories forward to the matching constructor, so the AlgID and OID versions throw
            /// just as those constructors do.
            /// </summary>
            public virtual object @new(Int32 AlgID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInSymmetricCrypto(AlgID, Mode);
            }

            public virtual object @new(Byte[] AlgOID, TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInSymmetricCrypto(AlgOID, Mode);
            }

            public virtual object @new(TSBBuiltInSymmetricCryptoMode Mode)
            {
                return new TElBuiltInSymmetricCrypto(Mode);
            }
        }
        
        #endregion

        #region events
        /// <summary>
        /// Combine and Remove keep one multicast delegate in FOnProgress. Removing the last handler
        /// leaves it null, which DoProgress treats as no handler.
        /// </summary>
        public event TSBProgressEvent OnProgress
        {
            add
            {
                FOnProgress = (TSBProgressEvent)Delegate.Combine(FOnProgress, value);
            }
            remove
            {
                FOnProgress = (TSBProgressEvent)Delegate.Remove(FOnProgress, value);
            }
        }
        #endregion
    }
}
