using System;

using SBUtils;
using SBCryptoProv;
using SBCryptoProvBuiltIn;
using static SBUtils.__Global;

namespace SBCryptoProvBuiltInSym
{
    // The ECB, CBC and CFB processing functions and the GCM/CCM set-up that
    // InternalEncryptInit and InternalDecryptInit select. ECB and CBC work on whole blocks, CFB
    // on any number of bytes; FVector is the chaining value and is kept between calls.
    public partial class TElBuiltInSymmetricCrypto
    {
        void ProcessECB(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size, bool Encryption)
        {
            byte[] Block = new byte[FBlockSize];
            for (int Pos = 0; Pos + FBlockSize <= Size; Pos += FBlockSize)
            {
                Move(Buffer, InIndex + Pos, Block, 0, FBlockSize);
                if (Encryption)
                    EncryptBlockArr(Block, ref Block);
                else
                    DecryptBlockArr(Block, ref Block);
                Move(Block, 0, OutBuffer, OutIndex + Pos, FBlockSize);
            }
        }

        void CheckVector()
        {
            if ((FVector == null ? 0 : FVector.Length) != FBlockSize)
                throw new EElSymmetricCryptoError("Invalid key material");
        }

        /// <summary>
        /// CBC encryption: each plaintext block is XORed with the previous ciphertext block
        /// (the IV for the first) before it is encrypted.
        /// </summary>
        void EncryptCBC(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            CheckVector();
            byte[] Block = new byte[FBlockSize];
            for (int Pos = 0; Pos + FBlockSize <= Size; Pos += FBlockSize)
            {
                for (int J = 0; J < FBlockSize; J++)
                    Block[J] = (byte)(Buffer[InIndex + Pos + J] ^ FVector[J]);
                EncryptBlockArr(Block, ref Block);
                Move(Block, 0, FVector, 0, FBlockSize);
                Move(Block, 0, OutBuffer, OutIndex + Pos, FBlockSize);
            }
        }

        void DecryptCBC(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            CheckVector();
            byte[] Block = new byte[FBlockSize];
            byte[] Cipher = new byte[FBlockSize];
            for (int Pos = 0; Pos + FBlockSize <= Size; Pos += FBlockSize)
            {
                Move(Buffer, InIndex + Pos, Cipher, 0, FBlockSize);
                DecryptBlockArr(Cipher, ref Block);
                for (int J = 0; J < FBlockSize; J++)
                    OutBuffer[OutIndex + Pos + J] = (byte)(Block[J] ^ FVector[J]);
                Move(Cipher, 0, FVector, 0, FBlockSize);
            }
        }

        /// <summary>
        /// CFB with whole-block feedback: each byte is XORed with the encrypted register, whose
        /// block (in FTail) is made when the previous one is used up; the ciphertext byte takes
        /// its place in the register. FBytesLeft counts the unused bytes of FTail, so pieces of
        /// any size continue one stream.
        /// </summary>
        void ProcessCFB8(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size, bool Encryption)
        {
            CheckVector();
            if ((FTail == null ? 0 : FTail.Length) != FBlockSize)
                SetLength(ref FTail, FBlockSize);
            for (int I = 0; I < Size; I++)
            {
                if (FBytesLeft == FBlockSize)
                    EncryptBlockArr(FVector, ref FTail);
                int P = FBlockSize - FBytesLeft;
                byte In = Buffer[InIndex + I];
                byte Out = (byte)(In ^ FTail[P]);
                OutBuffer[OutIndex + I] = Out;
                FVector[P] = Encryption ? Out : In;
                FBytesLeft--;
                if (FBytesLeft == 0)
                    FBytesLeft = FBlockSize;
            }
        }

        protected virtual void InternalEncryptECB8(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            ProcessECB(Buffer, InIndex, ref OutBuffer, OutIndex, Size, true);
        }

        protected virtual void InternalEncryptECB16(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            ProcessECB(Buffer, InIndex, ref OutBuffer, OutIndex, Size, true);
        }

        protected virtual void InternalDecryptECB8(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            ProcessECB(Buffer, InIndex, ref OutBuffer, OutIndex, Size, false);
        }

        protected virtual void InternalDecryptECB16(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            ProcessECB(Buffer, InIndex, ref OutBuffer, OutIndex, Size, false);
        }

        protected virtual void InternalEncryptCBC8(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            EncryptCBC(Buffer, InIndex, ref OutBuffer, OutIndex, Size);
        }

        protected virtual void InternalEncryptCBC16(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            EncryptCBC(Buffer, InIndex, ref OutBuffer, OutIndex, Size);
        }

        protected virtual void InternalDecryptCBC8(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            DecryptCBC(Buffer, InIndex, ref OutBuffer, OutIndex, Size);
        }

        protected virtual void InternalDecryptCBC16(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            DecryptCBC(Buffer, InIndex, ref OutBuffer, OutIndex, Size);
        }

        protected virtual void InternalEncryptCFB88(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            ProcessCFB8(Buffer, InIndex, ref OutBuffer, OutIndex, Size, true);
        }

        protected virtual void InternalEncryptCFB816(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            ProcessCFB8(Buffer, InIndex, ref OutBuffer, OutIndex, Size, true);
        }

        protected virtual void InternalDecryptCFB88(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            ProcessCFB8(Buffer, InIndex, ref OutBuffer, OutIndex, Size, false);
        }

        protected virtual void InternalDecryptCFB816(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            ProcessCFB8(Buffer, InIndex, ref OutBuffer, OutIndex, Size, false);
        }

        /// <summary>
        /// GCM set-up (NIST SP 800-38D): H = E(0), the pre-counter block J0 from the nonce (a
        /// 12-byte nonce gives nonce || 0^31 || 1, another length its GHASH), the first counter
        /// inc32(J0) in FVector and a zero hash state. Both modes start in the associated-data
        /// phase, which setting AssociatedData to false ends.
        /// </summary>
        protected void InitializeGCM()
        {
            FGCMH = new byte[16];
            EncryptBlockArr(new byte[16], ref FGCMH);
            byte[] Nonce = FNonce != null && FNonce.Length > 0 ? FNonce : FVector;
            byte[] J0 = new byte[16];
            if (Nonce != null && Nonce.Length == 12)
            {
                Move(Nonce, 0, J0, 0, 12);
                J0[15] = 1;
            }
            else
            {
                int N = Nonce == null ? 0 : Nonce.Length;
                byte[] Y = new byte[16];
                byte[] Block = new byte[16];
                for (int Pos = 0; Pos < N; Pos += 16)
                {
                    Array.Clear(Block, 0, 16);
                    Move(Nonce, Pos, Block, 0, Math.Min(16, N - Pos));
                    __Global.GHASH(Y, Block, FGCMH, ref Y);
                }
                Array.Clear(Block, 0, 16);
                ulong Bits = (ulong)N * 8;
                for (int I = 0; I < 8; I++)
                    Block[15 - I] = (byte)(Bits >> (8 * I));
                __Global.GHASH(Y, Block, FGCMH, ref Y);
                J0 = Y;
            }
            FAEADCtr0 = CloneArray(J0);
            FVector = CloneArray(J0);
            __Global.GCMInc32(ref FVector, ref FVector);
            FAEADY = new byte[16];
            FAEADASize = 0;
            FAEADPSize = 0;
            FAssociatedData = true;
        }

        /// <summary>
        /// CCM set-up (NIST SP 800-38C): B0 from the flags, nonce and payload length is run
        /// through the CBC-MAC into FAEADY, the encoded associated-data length is queued in FTail
        /// ahead of the associated data, FAEADCtr0 is counter block 0 and FVector counter 1.
        /// </summary>
        protected void InitializeCCM()
        {
            byte[] Nonce = FNonce != null && FNonce.Length > 0 ? FNonce : FVector;
            int N = Nonce == null ? 0 : Nonce.Length;
            if (N < 7 || N > 13 || FBlockSize != 16)
                throw new EElSymmetricCryptoError("Invalid key material");
            int Q = 15 - N;
            byte[] B0 = new byte[16];
            B0[0] = (byte)((FAssociatedDataSize > 0 ? 0x40 : 0) | (((FTagSize - 2) / 2) << 3) | (Q - 1));
            Move(Nonce, 0, B0, 1, N);
            for (int I = 0; I < Q; I++)
                B0[15 - I] = (byte)(FPayloadSize >> (8 * I));
            FAEADY = new byte[16];
            EncryptBlockArr(B0, ref FAEADY);

            FAEADCtr0 = new byte[16];
            FAEADCtr0[0] = (byte)(Q - 1);
            Move(Nonce, 0, FAEADCtr0, 1, N);
            FVector = CloneArray(FAEADCtr0);
            __Global.CCMInc24(ref FVector, ref FVector);

            if (FAssociatedDataSize > 0)
            {
                if (FAssociatedDataSize < 0xFF00)
                    FTail = new byte[] { (byte)(FAssociatedDataSize >> 8), (byte)FAssociatedDataSize };
                else
                {
                    FTail = new byte[6];
                    FTail[0] = 0xFF;
                    FTail[1] = 0xFE;
                    for (int I = 0; I < 4; I++)
                        FTail[5 - I] = (byte)(FAssociatedDataSize >> (8 * I));
                }
            }
            FAEADASize = 0;
            FAEADPSize = 0;
            FAssociatedData = true;
        }

        /// <summary>
        /// CCM encryption of whole blocks: the plaintext goes through the CBC-MAC in FAEADY and is
        /// XORed with the counter key stream; associated data only goes through the CBC-MAC.
        /// </summary>
        protected virtual void InternalEncryptCCM(byte[] Buffer, int InIndex, ref byte[] OutBuffer, int OutIndex, int Size)
        {
            byte[] Block = new byte[FBlockSize];
            byte[] Stream = new byte[FBlockSize];
            for (int Pos = 0; Pos + FBlockSize <= Size; Pos += FBlockSize)
            {
                for (int J = 0; J < FBlockSize; J++)
                    Block[J] = (byte)(FAEADY[J] ^ Buffer[InIndex + Pos + J]);
                EncryptBlockArr(Block, ref FAEADY);
                if (!FAssociatedData)
                {
                    EncryptBlockArr(FVector, ref Stream);
                    for (int J = 0; J < FBlockSize; J++)
                        OutBuffer[OutIndex + Pos + J] = (byte)(Buffer[InIndex + Pos + J] ^ Stream[J]);
                    __Global.CCMInc24(ref FVector, ref FVector);
                }
            }
        }
    }

    /// <summary>
    /// The counter and hash steps of the GCM and CCM modes.
    /// </summary>
    public class __Global
    {
        /// <summary>
        /// One GHASH step: Result = (Y xor X) * H in GF(2^128) with the GCM bit order.
        /// </summary>
        public static void GHASH(byte[] Y, byte[] X, byte[] H, ref byte[] Result)
        {
            byte[] Z = new byte[16];
            byte[] V = new byte[16];
            for (int I = 0; I < 16; I++)
                V[I] = (byte)(Y[I] ^ X[I]);
            byte[] W = (byte[])H.Clone();
            for (int I = 0; I < 128; I++)
            {
                if ((V[I >> 3] & (0x80 >> (I & 7))) != 0)
                    for (int J = 0; J < 16; J++)
                        Z[J] ^= W[J];
                bool Lsb = (W[15] & 1) != 0;
                for (int J = 15; J > 0; J--)
                    W[J] = (byte)((W[J] >> 1) | (W[J - 1] << 7));
                W[0] >>= 1;
                if (Lsb)
                    W[0] ^= 0xE1;
            }
            Result = Z;
        }

        /// <summary>
        /// Result = Ctr with its last 32 bits (big-endian) increased by one.
        /// </summary>
        public static void GCMInc32(ref byte[] Ctr, ref byte[] Result)
        {
            byte[] R = (byte[])Ctr.Clone();
            for (int I = 15; I >= 12; I--)
                if (++R[I] != 0)
                    break;
            Result = R;
        }

        /// <summary>
        /// Result = Ctr with its last 24 bits (big-endian) increased by one.
        /// </summary>
        public static void CCMInc24(ref byte[] Ctr, ref byte[] Result)
        {
            byte[] R = (byte[])Ctr.Clone();
            for (int I = 15; I >= 13; I--)
                if (++R[I] != 0)
                    break;
            Result = R;
        }
    }
}
