/*
 * Provides bounds-checked array wrappers for the bzip2 code. TSBByteDataArray keeps bytes in a
 * System.Array and throws ERangeError for any index outside 0..Len-1, while the typed TSB*Array
 * classes narrow values read through the TSBDataArray base to their own element type.
 * TSBUInt16onByteArray reads a byte array as little-endian 16-bit values. The TSBArrayPointer
 * family adds a movable offset to a shared base array, so callers can index relative to a cursor.
 * Destroy in the pointer and view classes only calls the base Destroy and does not release
 * Base_Array itself, so the base array must outlive them.
 */
#pragma warning disable 1591

using System;
using System.IO;
using System.Runtime.InteropServices;
using SBUtils;
using SBBzip2Utils;
using SBBzip2Types;

namespace SBBzip2Utils
{
  #region Definition: TSBByteDataArray

  // Represents a 1-byte array of a given length with checked access
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TSBByteDataArray : TSBDisposableBase
  {
    /// <summary>
    /// Created through Array.CreateInstance, so every read and write goes through GetValue/SetValue
    /// and passes the byte as an object.
    /// </summary>
    private System.Array Data_Array;
    /// <summary>
    /// Fixed at construction, and it is the only bound the range checks use.
    /// </summary>
    private Int32 Data_Length;

    /// <summary>
    /// Len must not be negative, because CreateInstance rejects a negative length. With Len 0 the
    /// fill loop never runs and every later access throws.
    /// </summary>
    public TSBByteDataArray(Int32 Len)
      : base()
    {
      Int32 i;


      Data_Array = System.Array.CreateInstance(typeof(System.Byte), new int[] { Len });
      Data_Length = Len;

      // Each slot is zeroed through the checked setter, so Data_Length must be assigned before
      // this loop. Otherwise it would still be 0 and the first call would fail the range check.
      for (i = 0; i <= Len - 1; i++)
      {
        SetArrayData(0, i);
      }
    }

    public override void Destroy()
    {
      // The storage is handed to ReleaseArray by reference before the base class teardown runs.
      SBUtils.__Global.ReleaseArray(ref Data_Array);
      
      base.Destroy();
    }

    public System.Byte GetArrayData(Int32 Index)
    {
      System.Byte Result;
      

      // Valid indexes run from 0 to Data_Length-1. For Len 4, index 4 or -1 throws ERangeError.
      if ((Index >= Data_Length) || (Index < 0))
      {
        throw new ERangeError("Out of index!");
        Result = 0;
      }
      else
        Result = (System.Byte)Data_Array.GetValue(new int[]{Index});

      return Result;
    }

    public void SetArrayData(System.Byte Data, Int32 Index)
    {
      // Uses the same bounds as the getter, so an out-of-range index throws before anything is
      // written.
      if ((Index >= Data_Length) || (Index < 0))
      {
        throw new ERangeError("Out of index!");
        return;
      }

      Data_Array.SetValue(Data, new int[]{Index});
    }
  }

  #endregion



  #region Definition: TSBByteArray

  /// <summary>
  /// GetData narrows whatever TSBDataArray.GetArrayData returns to a byte, and SetData passes the
  /// value straight through.
  /// </summary>
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TSBByteArray : TSBDataArray
  {
    public System.Byte GetData(Int32 Index)
    {
      System.Byte Result;
      

      Result = (byte)GetArrayData(Index);
      return Result;
    }

    public void SetData(System.Byte Data, Int32 Index)
    {
      SetArrayData(Data, Index);
    }

    public TSBByteArray(Int32 Len)
      : base(Len)
    {
      
    }
  }

  #endregion



  #region Definition: TSBInt16Array

  /// <summary>
  /// A signed 16-bit view over the same TSBDataArray accessors, where reads are narrowed with a
  /// short cast.
  /// </summary>
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TSBInt16Array : TSBDataArray
  {
    public Int16 GetData(Int32 Index)
    {
      Int16 Result;
      

      Result = (short)GetArrayData(Index);
      return Result;
    }

    public void SetData(Int16 Data, Int32 Index)
    {
      SetArrayData(Data, Index);
    }

    public TSBInt16Array(Int32 Len)
      : base(Len)
    {
      
    }
  }

  #endregion



  #region Definition: TSBUInt16Array

  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TSBUInt16Array : TSBDataArray
  {
    public UInt16 GetData(Int32 Index)
    {
      UInt16 Result;
      

      Result = (ushort)GetArrayData(Index);
      return Result;
    }

    public void SetData(UInt16 Data, Int32 Index)
    {
      SetArrayData(Data, Index);
    }

    public TSBUInt16Array(Int32 Len)
      : base(Len)
    {
      
    }
  }

  #endregion



  #region Definition: TSBInt32Array

  /// <summary>
  /// The constructor only forwards Len, so storage and bounds checking come from TSBDataArray.
  /// </summary>
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TSBInt32Array : TSBDataArray
  {
    public Int32 GetData(Int32 Index)
    {
      Int32 Result;
      

      Result = (int)GetArrayData(Index);
      return Result;
    }

    public void SetData(Int32 Data, Int32 Index)
    {
      SetArrayData(Data, Index);
    }

    public TSBInt32Array(Int32 Len)
      : base(Len)
    {

    }
  }

  #endregion



  #region Definition: TSBUInt32Array

  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TSBUInt32Array : TSBDataArray
  {
    public UInt32 GetData(Int32 Index)
    {
      UInt32 Result;
      

      Result = (uint)GetArrayData(Index);
      return Result;
    }

    public void SetData(UInt32 Data, Int32 Index)
    {
      SetArrayData(Data, Index);
    }

    public TSBUInt32Array(Int32 Len)
      : base(Len)
    {
      
    }
  }

  #endregion



  #region Definition: TSBUInt16onByteArray

  // Represents a 2-byte array on top of a base 1-byte array
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TSBUInt16onByteArray : TSBDisposableBase
  {
    /// <summary>
    /// This view reads and writes through Base_Array but does not release it.
    /// </summary>
    public TSBByteArray Base_Array;
    /// <summary>
    /// The byte position in Base_Array where element 0 starts. It stays 0 unless a caller assigns
    /// it.
    /// </summary>
    public Int64 Offset;

    public TSBUInt16onByteArray(TSBByteArray Base, string ParentName)
      : base()
    {
      
      Base_Array = Base;
    }

    public override void Destroy()
    {
      
      base.Destroy();
    }

    public UInt16 GetData(Int32 Index)
    {
      

      if (Base_Array == null)
      {
        new Exception("Child byte array not defined!");
      }

      // Element Index takes the low byte at Offset+2*Index and the high byte at the next position.
      // With Offset 0, index 3 reads bytes 6 and 7, and values 0x34 and 0x12 give 0x1234. Bounds
      // are enforced by the byte array.
      return (ushort)(Base_Array.GetData((Int32)(Index * 2 + Offset)) + Base_Array.GetData((Int32)(Index * 2 + 1 + Offset))*256);
    }

    public void SetData(UInt16 Data, Int32 Index)
    {
      // With no base array the write does nothing.
      if (Base_Array == null)
        return;

      // The low byte is written first, then the high byte, so 0x1234 stores 0x34 and then 0x12. If
      // the second position is out of range, the first byte has already been changed.
      Base_Array.SetData((byte)(Data % 256), (Int32)(Index * 2 + Offset));
      Base_Array.SetData((byte)(Data / 256), (Int32)(Index * 2 + 1 + Offset));
    }    
  }

  #endregion



  #region Definition: TSBArrayPointer

  // Represents a reference to a base data array with a given offset
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TSBArrayPointer : TSBDisposableBase
  {
    /// <summary>
    /// The array the pointer indexes into. Several pointers can refer to the same base, each with
    /// its own Offset.
    /// </summary>
    public TSBDataArray Base_Array;
    /// <summary>
    /// A cursor added to every relative index. It is not range-checked itself, only when an access
    /// reaches Base_Array.
    /// </summary>
    public Int32 Offset;

    public TSBArrayPointer(TSBDataArray Base, string ParentName)
      : base()
    {
      
      Base_Array = Base;
      Offset = 0;
    }

    public override void Destroy()
    {
      
      base.Destroy();
    }

    /// <summary>
    /// Writes Index positions past the cursor, so with Offset 10, Index 2 writes element 12.
    /// </summary>
    public void SetData(Int64 Data, Int32 Index)
    {      
      Base_Array.SetArrayData(Data, Index + Offset);
    }

    /// <summary>
    /// Moves the cursor relative to where it is now, and a negative value moves it back.
    /// </summary>
    public void IncOffset(Int32 Index)
    {
      Offset += Index;
    }

    /// <summary>
    /// Sets an absolute cursor position, unlike IncOffset.
    /// </summary>
    public void SetOffset(Int32 Index)
    {
      Offset = (int)Index;
    }

    public Int64 GetData(Int32 Index)
    {
      Int64 Result;
      

      Result = Base_Array.GetArrayData(Index + Offset);
      return Result;
    }

    /// <summary>
    /// Reads the element under the cursor, the same as GetData(0).
    /// </summary>
    public Int64 GetAtPtr()
    {
      return Base_Array.GetArrayData(Offset);
    }

    public void SetAtPtr(Int64 Data)
    {
      Base_Array.SetArrayData(Data, Offset);
    }
  }

  #endregion



  #region Definition: TSBInt32ArrayPointer

  /// <summary>
  /// GetData and GetAtPtr hide the Int64 members of TSBArrayPointer rather than override them. A
  /// call through a TSBArrayPointer reference therefore reaches the Int64 versions.
  /// </summary>
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TSBInt32ArrayPointer : TSBArrayPointer
  {
    public void SetData(Int32 Data, Int32 Index)
    {
      base.SetData(Data, Index);
    }

    public Int32 GetData(Int32 Index)
    {
      Int32 Result;


      // Narrows the Int64 base read to Int32.
      Result = (int)base.GetData(Index);
      return Result;
    }

    public Int32 GetAtPtr()
    {
      return (int)base.GetAtPtr();
    }

    public void SetAtPtr(Int32 Data)
    {
      base.SetAtPtr(Data);
    }

    public TSBInt32ArrayPointer(TSBDataArray Base, string ParentName)
      : base(Base, ParentName)
    {
      
    }
  }

  #endregion



  #region Definition: TSBUInt32ArrayPointer

  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TSBUInt32ArrayPointer : TSBArrayPointer
  {
    public void SetData(UInt32 Data, Int32 Index)
    {
      base.SetData(Data, Index);
    }

    public UInt32 GetData(Int32 Index)
    {
      UInt32 Result;


      // Narrows the Int64 base read to UInt32.
      Result = (uint)base.GetData(Index);
      return Result;
    }

    public UInt32 GetAtPtr()
    {
      return (uint)base.GetAtPtr();
    }

    public void SetAtPtr(UInt32 Data)
    {
      base.SetAtPtr(Data);
    }

    public TSBUInt32ArrayPointer(TSBDataArray Base, string ParentName)
      : base(Base, ParentName)
    {
      
    }
  }

  #endregion



  #region Definition: TSBByteArrayPointer

  /// <summary>
  /// Has no SetAtPtr of its own, so the inherited Int64 SetAtPtr is used.
  /// </summary>
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class TSBByteArrayPointer : TSBArrayPointer
  {
    public void SetData(Byte Data, Int32 Index)
    {
      base.SetData(Data, Index);
    }

    public Byte GetData(Int32 Index)
    {
      Byte Result;


      Result = (byte)base.GetData(Index);
      return Result;
    }

    public Byte GetAtPtr()
    {
      return (byte)base.GetAtPtr();
    }

    public TSBByteArrayPointer(TSBDataArray Base, string ParentName)
      : base(Base, ParentName)
    {
      
    }
  }

  #endregion

}

namespace SBBzip2Types
{
  /// <summary>
  /// Holds the numeric constants shared by the bzip2 code: header bytes, coding limits, action and
  /// status codes, and state identifiers.
  /// </summary>
  [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
  public class __Global
  {
    public const string CRLF = "\r\n";

    public const int BZ_HDR_B = 66;
    public const int BZ_HDR_Z = 90;
    public const int BZ_HDR_h = 104;
    public const int BZ_HDR_0 = 48;
    public const int BZ_MAX_ALPHA_SIZE = 258;
    public const int BZ_MAX_CODE_LEN = 23;
    public const int BZ_RUNA = 0;
    public const int BZ_RUNB = 1;
    public const int BZ_N_GROUPS = 6;
    public const int BZ_G_SIZE = 50;
    public const int BZ_N_ITERS = 4;
    /// <summary>
    /// 900000 / 50 = 18000 groups, plus 2, gives 18002.
    /// </summary>
    public const int BZ_MAX_SELECTORS = (2 + (900000 / BZ_G_SIZE));
    public const int BZ_LESSER_ICOST = 0;
    public const int BZ_GREATER_ICOST = 15;

    public const int BZ_RUN = 0;
    public const int BZ_FLUSH = 1;
    public const int BZ_FINISH = 2;

    /// <summary>
    /// Zero and positive values are the non-error results, and negative values are errors.
    /// </summary>
    public const int BZ_OK = 0;
    public const int BZ_RUN_OK = 1;
    public const int BZ_FLUSH_OK = 2;
    public const int BZ_FINISH_OK = 3;
    public const int BZ_STREAM_END = 4;
    public const int BZ_SEQUENCE_ERROR = (-1);
    public const int BZ_PARAM_ERROR = (-2);
    public const int BZ_MEM_ERROR = (-3);
    public const int BZ_DATA_ERROR = (-4);
    public const int BZ_DATA_ERROR_MAGIC = (-5);
    public const int BZ_IO_ERROR = (-6);
    public const int BZ_UNEXPECTED_EOF = (-7);
    public const int BZ_OUTBUFF_FULL = (-8);
    public const int BZ_CONFIG_ERROR = (-9);
    public const int BZ_NULL = (-999);

    public const int BZ_M_IDLE = 1;
    public const int BZ_M_RUNNING = 2;
    public const int BZ_M_FLUSHING = 3;
    public const int BZ_M_FINISHING = 4;

    public const int BZ_S_OUTPUT = 1;
    public const int BZ_S_INPUT = 2;

    public const int BZ_N_RADIX = 2;
    public const int BZ_N_QSORT = 12;
    public const int BZ_N_SHELL = 18;
    /// <summary>
    /// 2 + 12 + 18 + 2 = 34.
    /// </summary>
    public const int BZ_N_OVERSHOOT = (BZ_N_RADIX + BZ_N_QSORT + BZ_N_SHELL + 2);

    public const int BZ_X_IDLE = 1;
    public const int BZ_X_OUTPUT = 2;

    public const int BZ_X_MAGIC_1 = 10;
    public const int BZ_X_MAGIC_2 = 11;
    public const int BZ_X_MAGIC_3 = 12;
    public const int BZ_X_MAGIC_4 = 13;
    public const int BZ_X_BLKHDR_1 = 14;
    public const int BZ_X_BLKHDR_2 = 15;
    public const int BZ_X_BLKHDR_3 = 16;
    public const int BZ_X_BLKHDR_4 = 17;
    public const int BZ_X_BLKHDR_5 = 18;
    public const int BZ_X_BLKHDR_6 = 19;
    public const int BZ_X_BCRC_1 = 20;
    public const int BZ_X_BCRC_2 = 21;
    public const int BZ_X_BCRC_3 = 22;
    public const int BZ_X_BCRC_4 = 23;
    public const int BZ_X_RANDBIT = 24;
    public const int BZ_X_ORIGPTR_1 = 25;
    public const int BZ_X_ORIGPTR_2 = 26;
    public const int BZ_X_ORIGPTR_3 = 27;
    public const int BZ_X_MAPPING_1 = 28;
    public const int BZ_X_MAPPING_2 = 29;
    public const int BZ_X_SELECTOR_1 = 30;
    public const int BZ_X_SELECTOR_2 = 31;
    public const int BZ_X_SELECTOR_3 = 32;
    public const int BZ_X_CODING_1 = 33;
    public const int BZ_X_CODING_2 = 34;
    public const int BZ_X_CODING_3 = 35;
    public const int BZ_X_MTF_1 = 36;
    public const int BZ_X_MTF_2 = 37;
    public const int BZ_X_MTF_3 = 38;
    public const int BZ_X_MTF_4 = 39;
    public const int BZ_X_MTF_5 = 40;
    public const int BZ_X_MTF_6 = 41;
    public const int BZ_X_ENDHDR_2 = 42;
    public const int BZ_X_ENDHDR_3 = 43;
    public const int BZ_X_ENDHDR_4 = 44;
    public const int BZ_X_ENDHDR_5 = 45;
    public const int BZ_X_ENDHDR_6 = 46;
    public const int BZ_X_CCRC_1 = 47;
    public const int BZ_X_CCRC_2 = 48;
    public const int BZ_X_CCRC_3 = 49;
    public const int BZ_X_CCRC_4 = 50;

    public const int MTFA_SIZE = 4096;
    public const int MTFL_SIZE = 16;
    public const int BZ_MAX_UNUSED = 5000;

    /// <summary>
    /// A static field rather than a const, so it holds null until code assigns it.
    /// </summary>
    public static Stream NOFILE = null;
    
  }

}
