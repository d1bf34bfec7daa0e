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
        /// nothing left to write.
        /// </summary>
        public void FinalizeEncryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            if (IsStreamCipher || FMode == TSBBuiltInSymmetricCryptoMode.cmCFB || FMode == TSBBuiltInSymmetricCryptoMode.cmCTR)
            {
                OutSize = 0;
                return;
            }
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM || FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
                throw new EElSymmetricCryptoError("Invalid cipher mode of operation");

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
        /// boundary, or a bad padding, is refused. A null OutBuffer only asks for the size.
        /// </summary>
        public void FinalizeDecryption(ref byte[] OutBuffer, int OutIndex, ref int OutSize)
        {
            if (IsStreamCipher || FMode == TSBBuiltInSymmetricCryptoMode.cmCFB || FMode == TSBBuiltInSymmetricCryptoMode.cmCTR)
            {
                OutSize = 0;
                return;
            }
            if (FMode == TSBBuiltInSymmetricCryptoMode.cmGCM || FMode == TSBBuiltInSymmetricCryptoMode.cmCCM)
                throw new EElSymmetricCryptoError("Invalid cipher mode of operation");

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
    }
}
