/*
 * Helpers for reading and writing tar header fields: octal text conversion for numeric fields,
 * copying an entry's base and ustar field arrays to and from flat byte buffers at fixed offsets,
 * sizing those arrays, trimming trailing NUL bytes, and splitting or building DateTime values.
 * FillItem has to size an entry's arrays first, because both byte-to-header copies take each
 * field's length from its destination array. EElTarError is the error thrown when octal text holds
 * an invalid character, and Unit exposes the same static members through inheritance.
 */
using System;
using System.IO;
using SBUtils;
using SBStrUtils;


namespace SBTar
{
    /// <summary>
    /// simple helpfull class for working with TAR files
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]
    public class __Global
    {
        /// <summary>Raised when tar file already exists.  </summary>
        public const string SErrorCreateTarFile = "TAR file can't be created";
        /// <summary>Raised when file exists.  </summary>
        public const string SErrorCreateFile = "File can't be created";
        /// <summary>Raised when tar file is absent in path.  </summary>
        public const string SErrorOpenFile = "TAR file can't be open";
        /// <summary>Raised when index is out of range.  </summary>
        public const string SErrorIndexFile = "Out of TAR library index";
        /// <summary>Raised when tar item has no free space in buffer.  </summary>
        public const string SErrorRepos = "Out of TAR";
        /// <summary>Raised when date is corrupted.  </summary>
        public const string SErrorCorrupted = "Corrupted data";
        /// <summary>Raised when some file can't be readed.  </summary>
        public const string SErrorRead = "Error while reading file";
        /// <summary>Raised when something writed to closed file.  </summary>
        public const string SErrorWrite = "Error while writing file";
        /// <summary>Raised when attributes of the file can't be changed.  </summary>
        public const string SErrorAttr = "Error while setting file attributes";

        /// <summary>
        /// тип строка
        /// </summary>
        public const string TarMagic = "ustar   ";
        /// <summary>
        /// Byte length of the base header part: the nine fields sized by FillItem add up to
        /// 100+8+8+8+12+12+8+1+100 = 257, which is also the offset just past LinkName (157 + 100).
        /// </summary>
        public const int BaseSize = 257;
        /// <summary>
        /// размер
        /// </summary>
        public const int UStarSize = 88;

        internal const int TAR_BUFFER_SIZE = 10240;

        /// <summary>
        /// Length of an array with null counted as 0, so callers can ask about a field that was
        /// never allocated without a null check.
        /// </summary>
        internal static int SafeLength(byte[] A)
        {
            return A != null ? A.Length : 0;
        }

        /// <summary>
        /// chouse time
        /// </summary>
        internal static void DecodeTime(DateTime TD, ref UInt16 H, ref UInt16 M, ref UInt16 S, ref UInt16 MS)
        {
            // Copies only the time-of-day parts of TD and drops the date; each part fits a UInt16
            // (hour 0–23, millisecond 0–999).
            H = (ushort)TD.Hour;
            M = (ushort)TD.Minute;
            S = (ushort)TD.Second;
            MS = (ushort)TD.Millisecond;
        }

        /// <summary>
        /// время
        /// </summary>
        internal static DateTime EncodeTime(UInt16 H, UInt16 M, UInt16 S, UInt16 MS)
        {
            // Puts the time on 1 January of year 1; the DateTime constructor throws
            // ArgumentOutOfRangeException for values such as hour 24 or minute 60.
            DateTime Result = new DateTime(1, 1, 1, H, M, S, MS);


            return Result;
        }

        /// <summary>
        /// дата.
        /// </summary>
        internal static DateTime EncodeDate(UInt16 Y, UInt16 M, UInt16 D)
        {
            // Builds midnight of the given day; an invalid combination such as month 13 or 30
            // February makes the DateTime constructor throw.
            DateTime Result = new DateTime(Y, M, D);

            return Result;
        }

        /// <summary>
        /// Parses an octal header field: reading stops at the first NUL character, spaces anywhere
        /// are skipped, and any other character outside 0–7 throws EElTarError. Example: two
        /// spaces, "755", then a NUL gives 7*64 + 5*8 + 5 = 493; null or empty text gives 0.
        /// </summary>
        internal static Int64 Oct2Dec(string Oct)
        {
            int I;
            Int64 Result = 0;

            int Len = Oct != null ? Oct.Length : 0;

            for (I = 0; I <= Len - 1; I++)
            {
                if (Oct[I] == (char)0)
                    break;
                if ((Oct[I] != ' ') && (((uint)Oct[I] < '0') || ((uint)Oct[I] > '7')))
                {
                    // The message has no format placeholders, so String.Format returns it
                    // unchanged.
                    throw new EElTarError(String.Format(SErrorCorrupted, ""));
                }
                if (Oct[I] == ' ')
                    continue;
                Result = Result * 8 + Oct[I] - '0';
            }

            return Result;
        }
        /// <summary>
        /// Writes Dec in octal, left-padded with spaces to Len characters; a longer result is
        /// returned whole, not cut to Len. Zero yields Len spaces and no digit, which Oct2Dec reads
        /// back as 0. Example: Dec2Oct(493, 7) gives four spaces then "755".
        /// </summary>
        internal static string Dec2Oct(Int64 Dec, int Len)
        {
            string Result = "";

            while (Dec != 0)
            {
                Result = (Dec % 8).ToString() + Result;
                Dec = Dec / 8;
            }

            while (Result.Length < Len)
            {
                Result = " " + Result;
            }

            return Result;
        }
        /// <summary>
        /// Fills the nine base fields from B at fixed offsets (Name 0, Mode 100, UID 108, GID 116,
        /// Size 124, MTime 136, CheckSum 148, Link 156, LinkName 157). Copy lengths come from the
        /// destination fields, so FillItem must run first, and B then needs at least BaseSize
        /// bytes.
        /// </summary>
        internal static void ByteToBaseHeader(byte[] B, ref TElBaseTarHeader Base)
        {
            SBUtils.__Global.Move(B, 0, Base.Name, 0, SafeLength(Base.Name));
            SBUtils.__Global.Move(B, 100, Base.Mode, 0, SafeLength(Base.Mode));
            SBUtils.__Global.Move(B, 108, Base.UID, 0, SafeLength(Base.UID));
            SBUtils.__Global.Move(B, 116, Base.GID, 0, SafeLength(Base.GID));
            SBUtils.__Global.Move(B, 124, Base.Size, 0, SafeLength(Base.Size));
            SBUtils.__Global.Move(B, 136, Base.MTime, 0, SafeLength(Base.MTime));
            SBUtils.__Global.Move(B, 148, Base.CheckSum, 0, SafeLength(Base.CheckSum));
            SBUtils.__Global.Move(B, 156, Base.Link, 0, SafeLength(Base.Link));
            SBUtils.__Global.Move(B, 157, Base.LinkName, 0, SafeLength(Base.LinkName));

        }
        /// <summary>
        /// Inverse of ByteToBaseHeader: lays each field into a new BaseSize buffer at the same
        /// offset, contributing as many bytes as the field holds.
        /// </summary>
        internal static byte[] BaseHeaderToByte(TElBaseTarHeader Base)
        {
            byte[] Result = new byte[0];

            SBUtils.__Global.SetLength(ref Result,BaseSize);
            SBUtils.__Global.Move(Base.Name, 0, Result, 0, SafeLength(Base.Name));
            SBUtils.__Global.Move(Base.Mode, 0, Result, 100, SafeLength(Base.Mode));
            SBUtils.__Global.Move(Base.UID, 0, Result, 108, SafeLength(Base.UID));
            SBUtils.__Global.Move(Base.GID, 0, Result, 116, SafeLength(Base.GID));
            SBUtils.__Global.Move(Base.Size, 0, Result, 124, SafeLength(Base.Size));
            SBUtils.__Global.Move(Base.MTime, 0, Result, 136, SafeLength(Base.MTime));
            SBUtils.__Global.Move(Base.CheckSum, 0, Result, 148, SafeLength(Base.CheckSum));
            SBUtils.__Global.Move(Base.Link, 0, Result, 156, SafeLength(Base.Link));
            SBUtils.__Global.Move(Base.LinkName, 0, Result, 157, SafeLength(Base.LinkName));

            return Result;
        }
        /// <summary>
        /// Same pattern for the ustar part: Magic 0, UName 8, GName 40, DevMajor 72, DevMinor 80,
        /// offsets counted from the start of B, lengths from the sized destination fields.
        /// </summary>
        internal static void ByteToUStarHeader(byte[] B, ref TElUStarTarHeader UStar)
        {
            SBUtils.__Global.Move(B, 0, UStar.Magic, 0, SafeLength(UStar.Magic));
            SBUtils.__Global.Move(B, 8, UStar.UName, 0, SafeLength(UStar.UName));
            SBUtils.__Global.Move(B, 40, UStar.GName, 0, SafeLength(UStar.GName));
            SBUtils.__Global.Move(B, 72, UStar.DevMajor, 0, SafeLength(UStar.DevMajor));
            SBUtils.__Global.Move(B, 80, UStar.DevMinor, 0, SafeLength(UStar.DevMinor));
        }
        /// <summary>
        /// Packs the five ustar fields into a UStarSize buffer at the offsets ByteToUStarHeader
        /// reads, so the two are inverses for fields sized by FillItem.
        /// </summary>
        internal static byte[] UStarHeaderToByte(TElUStarTarHeader UStar)
        {
            byte[] Result = new byte[0];

            SBUtils.__Global.SetLength(ref Result,UStarSize);
            SBUtils.__Global.Move(UStar.Magic, 0, Result, 0, SafeLength(UStar.Magic));
            SBUtils.__Global.Move(UStar.UName, 0, Result, 8, SafeLength(UStar.UName));
            SBUtils.__Global.Move(UStar.GName, 0, Result, 40, SafeLength(UStar.GName));
            SBUtils.__Global.Move(UStar.DevMajor, 0, Result, 72, SafeLength(UStar.DevMajor));
            SBUtils.__Global.Move(UStar.DevMinor, 0, Result, 80, SafeLength(UStar.DevMinor));

            return Result;
        }
        /// <summary>
        /// Gives every header field its fixed width; the base widths sum to BaseSize (257) and the
        /// ustar widths 8+32+32+8+8 to UStarSize (88), matching the offsets used by the copy
        /// routines.
        /// </summary>
        internal static void FillItem(ref TElTarEntry Item)
        {
            SBUtils.__Global.SetLength(ref Item.Base.Name, 100);
            SBUtils.__Global.SetLength(ref Item.Base.Mode, 8);
            SBUtils.__Global.SetLength(ref Item.Base.UID, 8);
            SBUtils.__Global.SetLength(ref Item.Base.GID, 8);
            SBUtils.__Global.SetLength(ref Item.Base.Size, 12);
            SBUtils.__Global.SetLength(ref Item.Base.MTime, 12);
            SBUtils.__Global.SetLength(ref Item.Base.CheckSum, 8);
            SBUtils.__Global.SetLength(ref Item.Base.Link, 1);
            SBUtils.__Global.SetLength(ref Item.Base.LinkName, 100);

            SBUtils.__Global.SetLength(ref Item.UStar.Magic, 8);
            SBUtils.__Global.SetLength(ref Item.UStar.UName, 32);
            SBUtils.__Global.SetLength(ref Item.UStar.GName, 32);
            SBUtils.__Global.SetLength(ref Item.UStar.DevMajor, 8);
            SBUtils.__Global.SetLength(ref Item.UStar.DevMinor, 8);
        }

        /// <summary>
        /// Returns a copy of B without trailing NUL bytes, e.g. {'a','b',0,0} becomes {'a','b'};
        /// NULs inside the data stay, and an all-NUL array gives an empty one.
        /// </summary>
        internal static byte[] TruncArray(byte[] B)
        {
            int L = SafeLength(B) - 1;
            while ((L >= 0) && (B[L] == (byte)'\0'))
                L--;

            byte[] Result = new byte[0];
            SBUtils.__Global.SetLength(ref Result,L + 1);
            SBUtils.__Global.Move(B, 0, Result, 0, L + 1);

            return Result;
        }

    }




    /// <summary>
    /// errors handler
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet = System.Runtime.InteropServices.CharSet.Auto)]

    internal class EElTarError : ESecureBlackboxError
    {
        /// <summary>
        /// Error type of the tar helpers, thrown by Oct2Dec with SErrorCorrupted; the constructors
        /// only forward to ESecureBlackboxError.
        /// </summary>
        public EElTarError(string Message)
            : base(Message)
        {
        }
        public EElTarError(string Message, int Code, int Fake = 0)
            : base(Message, Code, Fake)
        {
        }

        public EElTarError(string Message, int Code, bool InsertCodeToErrorMessage, int Fake = 0)
            : base(Message, Code, InsertCodeToErrorMessage, Fake)
        {
        }
    };

    /// <summary>
    /// common parametrs
    /// </summary>
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
    public class Unit : __Global
    {


    }

}
