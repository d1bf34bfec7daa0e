/*
 * Keeps a set of small value-type elements (enums, byte, char, sbyte, short, ushort) as a bit
 * array, where element index v is bit v % 8 of byte v / 8. The static constructor chooses a pair
 * of converter delegates for T: one maps an element to its bit index and one maps an index back.
 * Every T-typed member turns its argument into an int through that pair and calls the int
 * overload. Include, Clear and the range methods copy the bytes into a new set, growing it when
 * the index lies past the end, and then set or clear bits through Put, so the receiver keeps its
 * bits. Union, intersection, difference and the comparisons work byte by byte and read missing
 * bytes or null operands as empty. Enumeration walks bit indexes upward and converts each set bit
 * back to T.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public static partial class SBSet
{
    /// <summary>
    /// Function type for the two converter fields; the static constructor fills both with method
    /// groups of matching shape.
    /// </summary>
    internal delegate TResult SetFunc<T1, TResult>(T1 value);

    public sealed partial class Set<T> : IEnumerable<T>, IEnumerable where T : struct
    {
        /// <summary>
        /// Largest bit count the size constructor accepts, 131072 bytes. Include and the range
        /// methods pass index + 1 to that constructor when growing, so an index of MaxSize or more
        /// throws there.
        /// </summary>
        public const int MaxSize = 1048576;
        /// <summary>
        /// Maps an element to its bit index. It is static, so each closed Set type has a single
        /// pair, assigned once by the static constructor.
        /// </summary>
        private static SetFunc<T, int> fConvertFrom;
        /// <summary>
        /// Maps a bit index back to an element; the enumerator's Current uses it.
        /// </summary>
        private static SetFunc<int, T> fConvertTo;
        /// <summary>
        /// Bit storage. The array may be longer than the highest set bit, and trailing zero bytes
        /// do not change equality.
        /// </summary>
        private byte[] fValue;


        public Set<T> Include(T i)
        {
            // For sbyte or short the converted index can be negative; Put then ignores it, so the
            // returned copy has the same bits.
            return Include(fConvertFrom(i));
        }

        public Set<T> Include(int i)
        {
            Set<T> set;
            // checked makes i + 1 throw OverflowException at int.MaxValue instead of wrapping to a
            // negative size.
            checked
            {
                if (ReferenceEquals(this, null))
                {
                    set = new Set<T>(i + 1);
                }
                else if (i / 8 >= (fValue?.Length ?? 0))
                {
                    // The index is past the last byte, so enough bytes are allocated for i + 1
                    // bits and the old bytes copied in. Example: i = 10 on a 1-byte set gives
                    // Set(11), (11 + 7) / 8 = 2 bytes, and Put then sets bit 2 of byte 1.
                    set = new Set<T>(i + 1);
                    Array.Copy(fValue, set.fValue, fValue.Length);
                }
                else
                {
                    // The index already fits. The byte-array constructor copies fValue, so Put
                    // below writes only to the new set.
                    set = new Set<T>(fValue);
                }
                set.Put(i, true);
            }
            return set;
        }

        public Set<T> ClearRange(T aStart, T aEnd)
        {
            return ClearRange(fConvertFrom(aStart), fConvertFrom(aEnd));
        }

        /// <summary>
        /// Returns a copy with bits aStart through aEnd inclusive cleared, sized to hold aEnd.
        /// Clearing past the old end still grows the array, so the copy can be longer than the
        /// receiver while holding the same members.
        /// </summary>
        public Set<T> ClearRange(int aStart, int aEnd)
        {
            Set<T> result;
            checked
            {
                Set<T> set;
                if (aStart > aEnd)
                {
                    // An empty range hands back the receiver itself, not a copy.
                    return this;
                }
                if (ReferenceEquals(this, null))
                {
                    set = new Set<T>(aEnd + 1);
                }
                else if (aEnd / 8 >= (fValue?.Length ?? 0))
                {
                    set = new Set<T>(aEnd + 1);
                    Array.Copy(fValue, set.fValue, fValue.Length);
                }
                else
                {
                    set = new Set<T>(fValue);
                }
                int first = aStart;
                int last = aEnd;
                int index = first;
                while (true)
                {
                    if (index > last)
                    {
                        break;
                    }
                    // Put skips indexes below zero, so a negative aStart clears only from 0
                    // upward.
                    set.Put(index, false);
                    index++;
                }
                result = set;
            }
            return result;
        }

        public Set<T> SetRange(T aStart, T aEnd)
        {
            return SetRange(fConvertFrom(aStart), fConvertFrom(aEnd));
        }

        /// <summary>
        /// Uses the same growth and copy steps as ClearRange, then sets each bit. Example:
        /// SetRange(3, 9) on an empty set allocates Set(10), two bytes, and sets bits 3 to 7 of
        /// byte 0 and bits 0 and 1 of byte 1, giving 0xF8 and 0x03.
        /// </summary>
        public Set<T> SetRange(int aStart, int aEnd)
        {
            Set<T> result;
            checked
            {
                Set<T> set;
                if (aStart > aEnd)
                {
                    // As in ClearRange, aStart > aEnd returns this unchanged.
                    return this;
                }
                if (ReferenceEquals(this, null))
                {
                    set = new Set<T>(aEnd + 1);
                }
                else if (aEnd / 8 >= (fValue?.Length ?? 0))
                {
                    set = new Set<T>(aEnd + 1);
                    Array.Copy(fValue, set.fValue, fValue.Length);
                }
                else
                {
                    set = new Set<T>(fValue);
                }
                int first = aStart;
                int last = aEnd;
                int index = first;
                while (true)
                {
                    if (index > last)
                    {
                        break;
                    }
                    set.Put(index, true);
                    index++;
                }
                result = set;
            }
            return result;
        }

        public Set<T> Clear(T i)
        {
            return Clear(fConvertFrom(i));
        }
        /// <summary>
        /// Copies and clears one index. When i lies past the end, the copy still grows to hold i,
        /// although that bit was already zero.
        /// </summary>
        public Set<T> Clear(int i)
        {
            Set<T> set;
            checked
            {
                if (ReferenceEquals(this, null))
                {
                    set = new Set<T>(i + 1);
                }
                else if (i / 8 >= (fValue?.Length ?? 0))
                {
                    set = new Set<T>(i + 1);
                    Array.Copy(fValue, set.fValue, fValue.Length);
                }
                else
                {
                    set = new Set<T>(fValue);
                }
                set.Put(i, false);
            }
            return set;
        }

        public bool Get(T i)
        {
            return Get(fConvertFrom(i));
        }

        public bool Get(int i)
        {
            // Out-of-range indexes read as absent: a negative i fails the first test, and i / 8 is
            // compared against the byte count. Example: i = 10 tests byte 1 against mask 1 << 2 =
            // 4.
            return !(i < 0 || unchecked((uint)(i / 8)) >= (fValue?.Length ?? 0)) && (fValue[i / 8] & (1 << i % 8)) != 0;
        }

        public byte[] ToArray()
        {
            if (ReferenceEquals(this, null))
            {
                return new byte[0];
            }
            // Returns a copy, so changes to the returned bytes do not reach the set.
            byte[] array = new byte[fValue.Length];
            Array.Copy(fValue, array, array.Length);
            return array;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerator<T> GetEnumerator()
        {
            // The iterator reads this set's bytes on every step.
            return new SetIterator(this);
        }

        [SpecialName]
        public static bool op_In(T aValue, Set<T> aData)
        {
            // Membership test: the element is converted to its index and that bit is read.
            return aData.Get(fConvertFrom(aValue));
        }

        public static implicit operator T[](Set<T> aData)
        {
            if (ReferenceEquals(aData, null))
            {
                return new T[0];
            }
            // Filled through the enumerator, so elements come out in rising index order, one per
            // set bit.
            List<T> list = new List<T>();
            foreach (T item in aData)
            {
                list.Add(item);
            }
            return list.ToArray();
        }

        public static implicit operator Set<T>(T[] aData)
        {
            checked
            {
                // The first pass finds the largest index so the set is allocated once. The value
                // stays -1 when the array is null or empty, which gives Set(0) with no bytes.
                int maxValue = -1;
                int first = 0;
                int last = (aData?.Length ?? 0) - 1;
                if (first <= last)
                {
                    for (int i = first; i <= last; i++)
                    {
                        maxValue = Math.Max(maxValue, fConvertFrom(aData[i]));
                    }
                }
                // Example: elements with indexes 2 and 9 give Set(10), two bytes; the second pass
                // sets bit 2 of byte 0 and bit 1 of byte 1. A largest index of MaxSize or more
                // throws here.
                Set<T> set = new Set<T>(maxValue + 1);
                first = 0;
                last = (aData?.Length ?? 0) - 1;
                if (first <= last)
                {
                    int i = first;
                    while (true)
                    {
                        // Duplicates set the same bit again; Put drops negative indexes.
                        set.Put(fConvertFrom(aData[i]), true);
                        if (i == last)
                        {
                            break;
                        }
                        i++;
                    }
                }
                return set;
            }
        }

        public static Set<T> operator *(Set<T> a, Set<T> b)
        {
            Set<T> result;
            checked
            {
                // Two nulls give null. A single null becomes an empty set, so the result is all
                // zeros sized to the other operand.
                if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
                {
                    result = null;
                }
                else
                {
                    if (ReferenceEquals(a, null))
                    {
                        a = new Set<T>();
                    }
                    if (ReferenceEquals(b, null))
                    {
                        b = new Set<T>();
                    }
                    // Intersection: the result spans the longer operand, a's bytes are copied in,
                    // and each byte is ANDed with b's. Missing bytes of b read as zero and clear
                    // a's tail. Example: a = [0x0F, 0xFF], b = [0x05] gives [0x05, 0x00].
                    Set<T> set = new Set<T>(new byte[Math.Max(a.fValue.Length, b.fValue.Length)]);
                    int first = 0;
                    int last = a.fValue.Length - 1;
                    if (first <= last)
                    {
                        for (int i = first; i <= last; i++)
                        {
                            set.fValue[i] = a.fValue[i];
                        }
                    }
                    first = 0;
                    last = set.fValue.Length - 1;
                    if (first <= last)
                    {
                        int i = first;
                        while (true)
                        {
                            set.fValue[i] = (byte)(set.fValue[i] & ((i < b.fValue.Length) ? b.fValue[i] : 0));
                            if (i == last)
                            {
                                break;
                            }
                            i++;
                        }
                    }
                    result = set;
                }
            }
            return result;
        }

        public static bool operator <=(Set<T> a, Set<T> b)
        {
            // Subset test, done as >= with the operands swapped.
            return b >= a;
        }

        public static bool operator !=(Set<T> a, Set<T> b)
        {
            return !(a == b);
        }

        /// <summary>
        /// A null operand counts as empty. The loop covers only b's bytes, and any byte past a's
        /// end reads as zero.
        /// </summary>
        public static bool operator >=(Set<T> a, Set<T> b)
        {
            checked
            {
                if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
                {
                    return true;
                }
                if (ReferenceEquals(a, null))
                {
                    a = new Set<T>();
                }
                if (ReferenceEquals(b, null))
                {
                    b = new Set<T>();
                }
                // Example: a = [0x07], b = [0x05] passes because 0x07 & 0x05 = 0x05. For b =
                // [0x05, 0x01] the test fails at byte 1, where a reads 0.
                int first = 0;
                int last = b.fValue.Length - 1;
                if (first <= last)
                {
                    for (int i = first; i <= last; i++)
                    {
                        int left;
                        if (i < a.fValue.Length)
                        {
                            left = a.fValue[i];
                        }
                        else
                        {
                            left = 0;
                        }
                        int right;
                        if (i < b.fValue.Length)
                        {
                            right = b.fValue[i];
                        }
                        else
                        {
                            right = 0;
                        }
                        // True for byte i only when every bit b has there is also set in a.
                        if ((left & right) != ((i < b.fValue.Length) ? b.fValue[i] : 0))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        public static bool operator ==(Set<T> a, Set<T> b)
        {
            checked
            {
                // Compares bits, not references or array lengths.
                if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
                {
                    return true;
                }
                int first;
                int last;
                if (ReferenceEquals(a, null))
                {
                    // A null side equals the other only when every byte of the other is zero.
                    first = 0;
                    last = b.fValue.Length - 1;
                    if (first <= last)
                    {
                        for (int i = first; i <= last; i++)
                        {
                            if (b.fValue[i] != 0)
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                }
                if (ReferenceEquals(b, null))
                {
                    first = 0;
                    last = a.fValue.Length - 1;
                    if (first <= last)
                    {
                        for (int i = first; i <= last; i++)
                        {
                            if (a.fValue[i] != 0)
                            {
                                return false;
                            }
                        }
                    }
                    return true;
                }
                first = 0;
                // Runs to the longer length with zero fill, so [0x01] equals [0x01, 0x00].
                last = Math.Max(a.fValue?.Length ?? 0, b.fValue?.Length ?? 0) - 1;
                if (first <= last)
                {
                    for (int i = first; i <= last; i++)
                    {
                        if (((i < a.fValue.Length) ? a.fValue[i] : 0) != ((i < b.fValue.Length) ? b.fValue[i] : 0))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
        }

        public static Set<T> operator -(Set<T> a, Set<T> b)
        {
            Set<T> result;
            checked
            {
                // Two nulls give null. A null operand becomes an empty set, so a null b yields a
                // copy of a, and a null a yields zeros.
                if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
                {
                    result = null;
                }
                else
                {
                    if (ReferenceEquals(a, null))
                    {
                        a = new Set<T>();
                    }
                    if (ReferenceEquals(b, null))
                    {
                        b = new Set<T>();
                    }
                    // Difference: a is copied into a buffer of the longer length, then every bit
                    // that b has is cleared. Bytes past a's end start at zero and stay zero.
                    // Example: a = [0x0F], b = [0x05, 0x01] gives [0x0A, 0x00].
                    Set<T> set = new Set<T>(new byte[Math.Max(a.fValue.Length, b.fValue.Length)]);
                    int first = 0;
                    int last = a.fValue.Length - 1;
                    if (first <= last)
                    {
                        for (int i = first; i <= last; i++)
                        {
                            set.fValue[i] = a.fValue[i];
                        }
                    }
                    first = 0;
                    last = b.fValue.Length - 1;
                    if (first <= last)
                    {
                        int i = first;
                        while (true)
                        {
                            set.fValue[i] = (byte)(set.fValue[i] & ~b.fValue[i]);
                            if (i == last)
                            {
                                break;
                            }
                            i++;
                        }
                    }
                    result = set;
                }
            }
            return result;
        }

        public static Set<T> operator +(Set<T> a, Set<T> b)
        {
            Set<T> result;
            checked
            {
                if (ReferenceEquals(a, null) && ReferenceEquals(b, null))
                {
                    result = null;
                }
                else
                {
                    if (ReferenceEquals(a, null))
                    {
                        a = new Set<T>();
                    }
                    if (ReferenceEquals(b, null))
                    {
                        b = new Set<T>();
                    }
                    // Union: a is copied, then every byte of b is ORed in, and the result has the
                    // longer length. Example: [0x01] + [0x00, 0x02] gives [0x01, 0x02].
                    Set<T> set = new Set<T>(new byte[Math.Max(a.fValue.Length, b.fValue.Length)]);
                    int first = 0;
                    int last = a.fValue.Length - 1;
                    if (first <= last)
                    {
                        for (int i = first; i <= last; i++)
                        {
                            set.fValue[i] = a.fValue[i];
                        }
                    }
                    first = 0;
                    last = b.fValue.Length - 1;
                    if (first <= last)
                    {
                        int i = first;
                        while (true)
                        {
                            set.fValue[i] = (byte)(set.fValue[i] | b.fValue[i]);
                            if (i == last)
                            {
                                break;
                            }
                            i++;
                        }
                    }
                    result = set;
                }
            }
            return result;
        }
        public static Set<T> FromData(params T[] aData)
        {
            // Goes through the implicit array conversion; with no arguments the set is empty.
            return (Set<T>)aData;
        }
        public Set(byte[] aData)
        {
            // A null argument gives a zero-length array. Otherwise the bytes are copied into a new
            // array, so the caller's array is not shared.
            fValue = new byte[aData?.Length ?? 0];
            if (fValue.Length != 0)
            {
                Array.Copy(aData, fValue, aData.Length);
            }
        }
        public Set(int aSize)
        {
            checked
            {
                // The limit is in bits and is checked before rounding to bytes.
                if (aSize > MaxSize)
                {
                    throw new IndexOutOfRangeException("aSize > " + MaxSize);
                }
                // Rounds up to whole bytes: 1 to 8 bits need 1 byte, 9 bits need 2, and 0 gives an
                // empty array.
                aSize = (aSize + 7) / 8;
                fValue = new byte[aSize];
            }
        }
        public Set() : this((byte[])null)
        {
        }

        static Set()
        {
            Type typeFromHandle = typeof(T);
            // A default instance of T boxes to Enum for every enum type, so all enums take the
            // Enum.ToObject route whatever their underlying type.
            if (Activator.CreateInstance<T>() is Enum)
            {
                fConvertTo = EnumConverter;
                fConvertFrom = EnumConverter;
                return;
            }
            // Other types are matched by full name. SByte and every name not listed below get the
            // SByte pair.
            string fullName = typeFromHandle.FullName;
            if (!string.Equals(fullName, "System.Byte"))
            {
                if (!string.Equals(fullName, "System.Char"))
                {
                    if (!string.Equals(fullName, "System.Int16"))
                    {
                        if (!string.Equals(fullName, "System.UInt16"))
                        {
                            if (!string.Equals(fullName, "System.SByte"))
                            {
                                fConvertTo = SByteConverter;
                                fConvertFrom = SByteConverter;
                                return;
                            }
                            fConvertTo = SByteConverter;
                            fConvertFrom = SByteConverter;
                            return;
                        }
                        else
                        {
                            fConvertTo = UInt16Converter;
                            fConvertFrom = UInt16Converter;
                            return;
                        }
                    }
                    else
                    {
                        fConvertTo = Int16Converter;
                        fConvertFrom = Int16Converter;
                        return;
                    }
                }
                else
                {
                    fConvertTo = CharConverter;
                    fConvertFrom = CharConverter;
                    return;
                }
            }
            else
            {
                fConvertTo = ByteConverter;
                fConvertFrom = ByteConverter;
                return;
            }
        }

        /// <summary>
        /// Boxes the value and converts through IConvertible; for an enum this yields its numeric
        /// value.
        /// </summary>
        private static int EnumConverter(T val)
        {
            return Convert.ToInt32((object)val);
        }

        private static int SByteConverter(T val)
        {
            return Convert.ToInt32((object)val);
        }

        private static int UInt16Converter(T val)
        {
            return Convert.ToInt32((object)val);
        }

        /// <summary>
        /// Negative sbyte or short values give negative indexes, which Put ignores and Get reports
        /// as absent.
        /// </summary>
        private static int Int16Converter(T val)
        {
            return Convert.ToInt32((object)val);
        }

        private static int CharConverter(T val)
        {
            return Convert.ToInt32((object)val);
        }
        private static int ByteConverter(T val)
        {
            return Convert.ToInt32((object)val);
        }

        /// <summary>
        /// The other direction of each converter above: a bit index back to the element.
        /// </summary>
        private static T EnumConverter(int val)
        {
            // Enum.ToObject also accepts an index with no named member and still returns a value
            // of type T.
            return (T)Enum.ToObject(typeof(T), val);
        }

        private static T SByteConverter(int val)
        {
            // Convert.ChangeType throws OverflowException if the index lies outside T's range.
            return (T)Convert.ChangeType(val, typeof(T));
        }

        private static T UInt16Converter(int val)
        {
            return (T)Convert.ChangeType(val, typeof(T));
        }

        private static T Int16Converter(int val)
        {
            return (T)Convert.ChangeType(val, typeof(T));
        }

        private static T CharConverter(int val)
        {
            // The char, once boxed, unboxes to T without error because the static constructor
            // picks this pair only when T is char.
            return (T)(object)(char)val;
        }

        private static T ByteConverter(int val)
        {
            return (T)(object)(byte)val;
        }

        private void Put(int i, bool aVal = true)
        {
            int length;
            // Negative indexes and indexes past the array are ignored without error; callers grow
            // the array first when the bit must land.
            if (i >= 0)
            {
                int index = i / 8;
                byte[] fValue = this.fValue;
                if (fValue != null)
                {
                    length = fValue.Length;
                }
                else
                {
                    length = 0;
                }
                if (index < length)
                {
                    if (aVal)
                    {
                        this.fValue[i / 8] |= (byte)(1 << i % 8);
                        return;
                    }
                    this.fValue[i / 8] = (byte)(this.fValue[i / 8] & ~(1 << i % 8));
                }
            }
        }

        private sealed class SetIterator : IEnumerator, IEnumerator<T>
        {
            /// <summary>
            /// Last bit index reported; it is -1 before the first MoveNext.
            /// </summary>
            private int fIndex;
            private Set<T> fOwner;

            public void Dispose()
            {
            }
            public bool MoveNext()
            {
                checked
                {
                    while (true)
                    {
                        int index = this.fIndex;
                        byte[] array = this.fOwner?.fValue;
                        int length;
                        if (array != null)
                        {
                            length = array.Length;
                        }
                        else
                        {
                            length = 0;
                        }
                        // Stops once the previous index reaches the bit count. The index tested
                        // after the increment can be one past the end, where Get returns false, so
                        // the next pass exits. Example: with one byte, fIndex runs 0 through 8,
                        // and the call returns false after testing 8.
                        if (index >= length * 8)
                        {
                            break;
                        }
                        this.fIndex++;
                        // Clear bits are skipped within the same call, so each true result leaves
                        // fIndex on a set bit.
                        if (fOwner.Get(fIndex))
                        {
                            return true;
                        }
                    }
                    return false;
                }
            }
            public void Reset()
            {
                // Set to -1 so that the first MoveNext tests index 0.
                fIndex = -1;
            }
            public SetIterator(Set<T> aValue)
            {
                fOwner = aValue;
                Reset();
            }
            object IEnumerator.Current
            {
                get
                {
                    return Current;
                }
            }

            public T Current
            {
                get
                {
                    // Converts the current bit index back to T.
                    return fConvertTo(fIndex);
                }
            }
        }
    }
}
