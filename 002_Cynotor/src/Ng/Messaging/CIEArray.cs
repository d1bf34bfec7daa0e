/*
 * Holds a growable list of CIE-derived elements and writes it to, or reads it from, a byte buffer.
 * The format is a 4-byte big-endian element count followed, for each element, by a 4-byte
 * big-endian length and that element's own encoding. The constructor derives an 8-byte identifier
 * from the MD5-based hash of the element type's name and exposes it both as a number and as bytes.
 * Decode reuses element objects kept in a private list between calls. ToString writes an indented
 * dump whose indentation is a static level shared with every other caller of ToStringIndenter1.
 */
namespace Cynotor.Ng.Messaging
{
    using System;
    using System.Text;
    using System.Collections.Generic;
    using Cynotor.Ng.Encryption.Md5.Private;
    public class CIEArray<T> : List<T>, IIE, IToStringable, IClearable where T : CIE, new()
    {
        public CIEArray()
        {
            // For a T named Foo the name becomes "CIEArray<Foo>", and the same type name feeds the
            // hash below.
            Name = string.Format("CIEArray<{0}>", typeof(T).Name);
            Type CIEType = typeof(T);
            ulong ThisHash = 0;
            {
                ThisHash = Md5Implementation.Instance.Get(CIEType.Name).UHash1;
            }
            m_HashNumber = (long)ThisHash;
            // Stores the hash most significant byte first, so IEHashBytes and IEHashNumber carry
            // the same 64 bits.
            m_HashBytes[0] = (byte)(ThisHash >> 56);
            m_HashBytes[1] = (byte)(ThisHash >> 48);
            m_HashBytes[2] = (byte)(ThisHash >> 40);
            m_HashBytes[3] = (byte)(ThisHash >> 32);
            m_HashBytes[4] = (byte)(ThisHash >> 24);
            m_HashBytes[5] = (byte)(ThisHash >> 16);
            m_HashBytes[6] = (byte)(ThisHash >> 8);
            m_HashBytes[7] = (byte)(ThisHash & 0xFF);
            Clear();
        }
        private long m_HashNumber;
        public bool Present
        {
            get
            {
                return this.Count > 0;
            }
        }
        public byte[] IEHashBytes
        {
            get
            {
                return m_HashBytes;
            }
        }
        public long IEHashNumber
        {
            get
            {
                return m_HashNumber;
            }
        }
        public string Name
        {
            get;
            private set;
        }
        /// <summary>
        /// Keeps element objects from earlier Decode calls so they can be decoded into again
        /// instead of being reallocated.
        /// </summary>
        private List<T> InnerList = new List<T>();
        private byte[] m_HashBytes = new byte[8];
        /// <summary>
        /// Reading or writing past the end grows the list with new T() instances first. With Count
        /// 2, index 4 adds three elements, making Count 5.
        /// </summary>
        public T this[int index]
        {
            get
            {
                if (index >= this.Count)
                {
                    while (index >= this.Count)
                    {
                        Add(new T());
                    }
                }
                return base[index];
            }
            set
            {
                if (index >= this.Count)
                {
                    while (index >= this.Count)
                    {
                        Add(new T());
                    }
                }
                base[index] = value;
            }
        }
        /// <summary>
        /// Returns false when the buffer is too small, and by then aBuffer and iBufferPos may
        /// already be partly written and advanced.
        /// </summary>
        public bool Encode(ref byte[] aBuffer, ref int iBufferPos)
        {
            if (aBuffer.Length < iBufferPos + 4)
                return false;
            int V = this.Count;
            Buffer.SetByte(aBuffer, (iBufferPos), (byte)(V >> 24));
            Buffer.SetByte(aBuffer, (iBufferPos + 1), (byte)(V >> 16));
            Buffer.SetByte(aBuffer, (iBufferPos + 2), (byte)(V >> 8));
            Buffer.SetByte(aBuffer, (iBufferPos + 3), (byte)(V & 0xFF));
            iBufferPos = iBufferPos + 4;
            foreach (CIE item in this)
            {
                item.CreateFieldsIfNotYetCreated();
                // Needs room for the 4-byte length prefix plus at least one byte of element data
                // before encoding the element.
                if (aBuffer.Length < iBufferPos + 4 + 1)
                    return false;
                int start = iBufferPos;
                iBufferPos = iBufferPos + 4;
                int end = iBufferPos;
                // Marks each element present so its own Encode writes it even if nothing set it
                // before.
                item.Present = true;
                if (!((IIE)item).Encode(ref aBuffer, ref iBufferPos))
                    return false;
                // The length prefix is filled in after the element is encoded. If the element
                // starts at 8 and encodes 10 bytes, start is 8, end is 12, iBufferPos ends at 22,
                // and 10 goes into bytes 8 to 11.
                int length = iBufferPos - end;
                Buffer.SetByte(aBuffer, (start), (byte)(length >> 24));
                Buffer.SetByte(aBuffer, (start + 1), (byte)(length >> 16));
                Buffer.SetByte(aBuffer, (start + 2), (byte)(length >> 8));
                Buffer.SetByte(aBuffer, (start + 3), (byte)(length & 0xFF));
            }
            return true;
        }
        /// <summary>
        /// A count byte with its high bit set makes len negative, which the check below rejects.
        /// </summary>
        public bool Decode(ref byte[] pbBuffer, ref int iBufferPos, int iSize)
        {
            if (pbBuffer == null || iBufferPos < 0 || pbBuffer.Length - iBufferPos < 4)
                return false;
            int len = (((pbBuffer[iBufferPos + 0]) << 24) + ((pbBuffer[iBufferPos + 1]) << 16) + ((pbBuffer[iBufferPos + 2]) << 8) + ((pbBuffer[iBufferPos + 3])));
            iBufferPos = iBufferPos + 4;
            // Each element needs at least its 4-byte prefix, so 20 remaining bytes allow at most 5
            // elements.
            if (len < 0 || len > (pbBuffer.Length - iBufferPos) / 4)
                return false;
            // Trims cached elements beyond the new count, clearing each one before dropping it.
            while (InnerList.Count > len)
            {
                T item = InnerList[InnerList.Count - 1];
                item.Clear();
                InnerList.RemoveAt(InnerList.Count - 1);
            }
            // Empties only the visible list. The cached objects in InnerList stay and are added
            // back one by one as they decode.
            base.Clear();
            for (int Counter = 0; Counter < len; Counter++)
            {
                if (iBufferPos < 0 || pbBuffer.Length - iBufferPos < 4)
                    return false;
                int internalSize = (((pbBuffer[iBufferPos + 0]) << 24) + ((pbBuffer[iBufferPos + 1]) << 16) + ((pbBuffer[iBufferPos + 2]) << 8) + ((pbBuffer[iBufferPos + 3])));
                iBufferPos = iBufferPos + 4;
                if (internalSize < 0 || internalSize > pbBuffer.Length - iBufferPos)
                    return false;
                // Reuses the cached element at this position when one exists, and only creates a
                // new T when the cache is shorter.
                if (InnerList.Count <= Counter)
                {
                    InnerList.Add(new T());
                }
                IIE Item = InnerList[Counter];
                if (!Item.Decode(ref pbBuffer, ref iBufferPos, internalSize))
                    return false;
                if (InnerList[Counter] != null)
                {
                    InnerList[Counter].Present = true;
                }
                Add(InnerList[Counter]);
            }
            return true;
        }
        /// <summary>
        /// Writes nothing for an empty array. Otherwise it writes the name on a new indented line,
        /// then each non-null element with its index, two spaces deeper.
        /// </summary>
        public void ToString(ref StringBuilder sb)
        {
            if (!this.Present)
                return;
            sb.Append("\r\n" + ToStringIndenter1.Indent);
            sb.Append(Name);
            ToStringIndenter1.Push();
            int Counter = 0;
            foreach (T internalItem in this)
            {
                if (internalItem != null)
                {
                    CIE item = (CIE)(internalItem);
                    item.Present = true;
                    item.ToString(ref sb, Counter);
                }
                Counter = Counter + 1;
            }
            ToStringIndenter1.Pop();
        }
        /// <summary>
        /// Clears each element's own contents before emptying the list.
        /// </summary>
        public void Clear()
        {
            foreach (T internalItem in this)
            {
                internalItem.Clear();
            }
            base.Clear();
        }
    }
    /// <summary>
    /// Holds one static indentation level for all callers, so each Push must be matched by a Pop of
    /// the same count, or later output stays shifted.
    /// </summary>
    internal static class ToStringIndenter1
    {
        private static int _Level = 0;
        public static void Push()
        {
            Push(2);
        }
        public static void Push(int Count)
        {
            _Level = _Level + Count;
        }
        public static void Pop()
        {
            Pop(2);
        }
        public static void Pop(int Count)
        {
            _Level = _Level - Count;
        }
        /// <summary>
        /// Returns one space per level, so after a single default Push it is two spaces.
        /// </summary>
        public static string Indent
        {
            get
            {
                return new string(' ', _Level);
            }
        }
        public static int Level
        {
            get
            {
                return _Level;
            }
        }
    }
}
