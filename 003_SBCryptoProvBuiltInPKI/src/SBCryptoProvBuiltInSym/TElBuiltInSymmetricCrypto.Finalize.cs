using System;

using SBUtils;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using static SBUtils.__Global;

namespace SBCryptoProvBuiltInSym
{
    public partial class TElBuiltInSymmetricCrypto
    {
        /// <summary>
        /// Ends an encryption: the bytes left in FTail are padded (PKCS#5) and encrypted as the
        /// last block and written at OutIndex. A null OutBuffer only asks for the size; OutSize
        /// becomes the bytes written (0 when nothing is left). Stream ciphers, CTR and CFB have
        /// nothing left to write; GCM and CCM write the last part block and the tag.
        /// </summary>
        public void FinalizeEncryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            if (IsStreamCipher || FMode == TSBBuiltInSymmetricCryptoMode.cmCFB || FMode == TSBBuiltInSymmetricCryptoMode.cmCTR)
            {
                OutSize = 0;
                return;
            }
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM || FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
            {
                int Left = FTail == null ? 0 : FTail.Length;
                if (OutBuffer == null)
                {
                    OutSize = Left + FTagSize;
                    return;
                }
                if (OutSize < Left + FTagSize)
                    throw new EElSymmetricCryptoError("Buffer too small");
                byte[] Tag = FinishAEAD(FTail, 0, Left, OutBuffer, OutIndex, true);
                Move(Tag, 0, OutBuffer, OutIndex + Left, FTagSize);
                SetLength(ref FTail, 0);
                OutSize = Left + FTagSize;
                return;
            }

            int TailSize = FTail == null ? 0 : FTail.Length;
            if (FPadding == TSBBuiltInSymmetricCipherPadding.cpNone && TailSize > 0)
                throw new EElSymmetricCryptoError("Invalid symmetric cipher padding");
            int Size = FPadding == TSBBuiltInSymmetricCipherPadding.cpNone ? 0 : FBlockSize;
            if (OutBuffer == null)
            {
                OutSize = Size;
                return;
            }
            if (OutSize < Size)
                throw new EElSymmetricCryptoError("Buffer too small");
            if (Size > 0)
            {
                byte[] Last = AddPadding(FTail, 0, TailSize);
                FInternalEncryptFunction(Last, 0, ref OutBuffer, OutIndex, FBlockSize);
                ReleaseArray(ref Last);
            }
            SetLength(ref FTail, 0);
            OutSize = Size;
        }

        /// <summary>
        /// Ends a decryption: with PKCS#5 padding the block held back in FPadBytes is checked
        /// and written without its padding at OutIndex. Input that did not end on a block
        /// boundary, or a bad padding, is refused. A null OutBuffer only asks for the size. GCM
        /// and CCM hold all their input in FTail: the last TagSize bytes are the tag, which must
        /// match the one made over the rest before the plaintext is written.
        /// </summary>
        public void FinalizeDecryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            if (IsStreamCipher || FMode == TSBBuiltInSymmetricCryptoMode.cmCFB || FMode == TSBBuiltInSymmetricCryptoMode.cmCTR)
            {
                OutSize = 0;
                return;
            }
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM || FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
            {
                int PlainSize = (FTail == null ? 0 : FTail.Length) - FTagSize;
                if (PlainSize < 0)
                    throw new EElSymmetricCryptoError("Invalid input block size");
                if (OutBuffer == null)
                {
                    OutSize = PlainSize;
                    return;
                }
                if (OutSize < PlainSize)
                    throw new EElSymmetricCryptoError("Buffer too small");
                byte[] Plain = new byte[PlainSize];
                int Whole = PlainSize - PlainSize % FBlockSize;
                FAEADPSize -= FTagSize;
                if (Whole > 0)
                    FInternalDecryptFunction(FTail, 0, ref Plain, 0, Whole);
                byte[] Tag = FinishAEAD(FTail, Whole, PlainSize - Whole, Plain, Whole, false);
                if (!CompareMem(Tag, 0, FTail, PlainSize, FTagSize))
                    throw new EElSymmetricCryptoError("Invalid MAC");
                Move(Plain, 0, OutBuffer, OutIndex, PlainSize);
                SetLength(ref FTail, 0);
                OutSize = PlainSize;
                return;
            }

            if ((FTail == null ? 0 : FTail.Length) > 0)
                throw new EElSymmetricCryptoError("Invalid input block size");
            int Size = 0;
            if (FPadding != TSBBuiltInSymmetricCipherPadding.cpNone)
            {
                if ((FPadBytes == null ? 0 : FPadBytes.Length) != FBlockSize)
                    throw new EElSymmetricCryptoError("Invalid symmetric cipher padding");
                int PadCount = FPadBytes[FBlockSize - 1];
                if (PadCount < 1 || PadCount > FBlockSize)
                    throw new EElSymmetricCryptoError("Invalid symmetric cipher padding");
                for (int I = FBlockSize - PadCount; I < FBlockSize; I++)
                    if (FPadBytes[I] != PadCount)
                        throw new EElSymmetricCryptoError("Invalid symmetric cipher padding");
                Size = FBlockSize - PadCount;
            }
            if (OutBuffer == null)
            {
                OutSize = Size;
                return;
            }
            if (OutSize < Size)
                throw new EElSymmetricCryptoError("Buffer too small");
            if (Size > 0)
                Move(FPadBytes, 0, OutBuffer, OutIndex, Size);
            SetLength(ref FPadBytes, 0);
            OutSize = Size;
        }

        /// <summary>
        /// The last GCM or CCM payload bytes (Size, less than a block, from Data at Index) are
        /// XORed with the counter key stream into Out at OutIndex and taken into the hash (GCM:
        /// the ciphertext, then the bit lengths of associated data and payload) or the CBC-MAC
        /// (CCM: the plaintext), each padded with zeros; the tag is that value XORed with the
        /// encrypted counter block 0.
        /// </summary>
        byte[] FinishAEAD(byte[] Data, int Index, int Size, byte[] Out, int OutIndex, bool Encryption)
        {
            byte[] Block = new byte[16];
            byte[] Stream = new byte[16];
            EncryptBlockArr(FVector, ref Stream);
            for (int I = 0; I < Size; I++)
                Out[OutIndex + I] = (byte)(Data[Index + I] ^ Stream[I]);
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM)
            {
                if (Size > 0)
                {
                    Move(Encryption ? Out : Data, Encryption ? OutIndex : Index, Block, 0, Size);
                    __Global.GHASH(FAEADY, Block, FGCMH, ref FAEADY);
                }
                byte[] Lengths = new byte[16];
                for (int I = 0; I < 8; I++)
                {
                    Lengths[7 - I] = (byte)((FAEADASize * 8) >> (8 * I));
                    Lengths[15 - I] = (byte)((FAEADPSize * 8) >> (8 * I));
                }
                __Global.GHASH(FAEADY, Lengths, FGCMH, ref FAEADY);
            }
            else if (Size > 0)
            {
                Move(Encryption ? Data : Out, Encryption ? Index : OutIndex, Block, 0, Size);
                for (int I = 0; I < 16; I++)
                    Block[I] ^= FAEADY[I];
                EncryptBlockArr(Block, ref FAEADY);
            }
            byte[] Tag = new byte[16];
            EncryptBlockArr(FAEADCtr0, ref Tag);
            for (int I = 0; I < 16; I++)
                Tag[I] ^= FAEADY[I];
            return Tag;
        }
    }
}
