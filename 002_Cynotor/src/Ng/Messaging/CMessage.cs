/*
 * Base for messages that serialise their information-element fields into a flat byte stream and
 * read them back. The constructor collects every field whose type implements IIE by reflection and
 * creates missing instances. Encode writes each present element as an 8-byte hash, a 4-byte
 * big-endian length and the element's own bytes, followed by any raw elements kept from the last
 * decode. Decode2 walks that layout, routes each record to the field with the matching hash, and
 * keeps unmatched records verbatim, so a decode followed by an encode carries unknown elements
 * through unchanged. Overridable hooks run before and after each direction.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;

namespace Cynotor.Ng.Messaging
{
    public class CMessage : IClearable, IToStringable
    {
        #region members

        private static StringBuilder ToStringBuilder = new StringBuilder();
        internal static readonly string IndentStep = "  ";
        private FieldInfo[] m_cMemberList;

        /// <summary>
        /// Default encode buffer for all instances. Until an instance grows its buffer or assigns
        /// DisableSharedEncodeBuffer, encoding any message overwrites the bytes that another
        /// message's EncodedBuffer points to.
        /// </summary>
        private static byte[] s_pbSharedBuffer = new byte[8000];

        private byte[] m_pbBuffer;

        private int m_uiEncodedMessageLength;

        /// <summary>
        /// Rebuilt on each Decode2 call; entries are removed once matched, so a second record with
        /// the same hash falls through to the unknown list.
        /// </summary>
        private Dictionary<Int64, IIE> m_cDecodeDictionary;

        private List<Byte[]> m_lstUnkownIE = new List<Byte[]>();

        #endregion

        #region construction

        public CMessage()
        {
            // Starts with room for 100 fields, grows by 100 when full and is trimmed to the exact
            // count after the scan.
            m_cMemberList = new FieldInfo[100];
            m_pbBuffer = s_pbSharedBuffer;

            Int32 iIndex = 0;
            foreach(FieldInfo cMemberVariableInfo in GetType().GetRuntimeFields())
            {
                if(typeof(IIE).GetTypeInfo().IsAssignableFrom(cMemberVariableInfo.FieldType.GetTypeInfo()))
                {
                    Object kIE = cMemberVariableInfo.GetValue(this);
                    if(kIE == null)
                    {
                        // Null IE fields get a fresh instance from the field type's parameterless
                        // constructor, so every listed member is non-null afterwards.
                        kIE = Activator.CreateInstance(cMemberVariableInfo.FieldType);
                        cMemberVariableInfo.SetValue(this, kIE);
                    }

                    if(iIndex >= m_cMemberList.Length)
                    {
                        Array.Resize<FieldInfo>(ref m_cMemberList, m_cMemberList.Length + 100);
                    }
                    m_cMemberList[iIndex++] = cMemberVariableInfo;
                }
            }

            Array.Resize<FieldInfo>(ref m_cMemberList, iIndex);
            m_cDecodeDictionary = new Dictionary<Int64, IIE>(iIndex);
        }

        #endregion

        #region functions

        public void Clone(CMessage message)
        {
            // The source is encoded into its own buffer, and those bytes are decoded into this
            // instance, replacing its elements and unknown list.
            message.Encode();

            Decode(message.EncodedBuffer, message.EncodedBufferSize);
        }

        /// <summary>
        /// Round-trips this message through its encoding into a new T; the result is typed
        /// CMessage, so callers cast to reach T's members.
        /// </summary>
        public CMessage Clone<T>()
            where T : CMessage, new()
        {
            Encode();
            T retVal = new T();
            retVal.Decode(m_pbBuffer, m_uiEncodedMessageLength);
            return retVal;
        }

        public override string ToString()
        {
            ToStringBuilder.Clear();
            (this as IToStringable).ToString(ref ToStringBuilder);
            return ToStringBuilder.ToString();
        }


        void IToStringable.ToString(ref StringBuilder sb)
        {
            sb.Append(GetType().Name);
            ToStringIndenter1.Push();
            foreach(FieldInfo cMemberVariableInfo in m_cMemberList)
            {
                IToStringable noMember = cMemberVariableInfo.GetValue(this) as IToStringable;
                if(noMember != null)
                {
                    noMember.ToString(ref sb);
                }
            }

            foreach(Byte[] pbUnknownIe in m_lstUnkownIE)
            {
                sb.Append("\r\n").Append(ToStringIndenter1.Indent).Append("Unknown IE with length ").Append(pbUnknownIe.Length);
            }
            ToStringIndenter1.Pop();
        }

        public void Clear()
        {
            m_lstUnkownIE.Clear();
            foreach(FieldInfo cMemberVariableInfo in m_cMemberList)
            {
                IClearable cIE = cMemberVariableInfo.GetValue(this) as IClearable;
                cIE.Clear();
            }
        }

        public void Encode()
        {
            PreEncode();
            PrivateEncode();
            PostEncode();
        }

        public virtual void PreEncode()
        {
        }

        public virtual void PostEncode()
        {
        }

        private void PrivateEncode()
        {
            m_uiEncodedMessageLength = 0;

            Int32 iBufferPos = 0;
            Encode(ref m_pbBuffer, ref iBufferPos);
        }

        internal void Encode(ref byte[] aBuffer, ref Int32 iBufferPos)
        {
            int iStartOfMessage = iBufferPos;
            foreach(FieldInfo cMemberVariableInfo in m_cMemberList)
            {
                IIE kMember;
                kMember = cMemberVariableInfo.GetValue(this) as IIE;

                if(kMember != null && kMember.Present)
                {
                    // Checks for room for the 12-byte header (8-byte hash plus 4-byte length) and
                    // grows the buffer once if it is short.
                    if((aBuffer.Length < iBufferPos + 8 + 4))   // Just for robustness: enough space for IE hash number and length
                    {
                        IncreaseBufferSize(ref aBuffer);
                    }
                    System.Buffer.BlockCopy(kMember.IEHashBytes, 0, aBuffer, iBufferPos, 8);
                    iBufferPos += 8;
                    int iLengthPos = iBufferPos;

                    iBufferPos += 4;

                    int iStartPos = iBufferPos;

                    // When the element reports it ran out of space, the write position is rewound
                    // to the element start, the buffer is doubled, and encoding is retried until
                    // the element fits.
                    while(kMember.Encode(ref aBuffer, ref iBufferPos) == false)
                    {
                        iBufferPos = iStartPos;
                        IncreaseBufferSize(ref aBuffer);
                    }

                    // The length counts only the element body; e.g. a 300-byte body is stored as
                    // 00 00 01 2C, most significant byte first.
                    Int32 iLength = iBufferPos - iStartPos;
                    System.Buffer.SetByte(aBuffer, iLengthPos + 0, (byte)((iLength >> 24) & 0xFF));
                    System.Buffer.SetByte(aBuffer, iLengthPos + 1, (byte)((iLength >> 16) & 0xFF));
                    System.Buffer.SetByte(aBuffer, iLengthPos + 2, (byte)((iLength >> 8) & 0xFF));
                    System.Buffer.SetByte(aBuffer, iLengthPos + 3, (byte)((iLength >> 0) & 0xFF));

                    m_uiEncodedMessageLength = iBufferPos - iStartOfMessage;
                }
            }

            //Handle Unknown IEs
            foreach(Byte[] rawData in m_lstUnkownIE)
            {
                // Stored unknown elements already include their 12-byte header, so they are copied
                // back exactly as they were read.
                while((aBuffer.Length < iBufferPos + rawData.Length))   // Just for robustness: enough space for unknown IEs
                {
                    IncreaseBufferSize(ref aBuffer);
                }
                Buffer.BlockCopy(rawData, 0, aBuffer, iBufferPos, rawData.Length);
                iBufferPos += rawData.Length;
            }
            m_uiEncodedMessageLength = iBufferPos - iStartOfMessage;
        }

        public Boolean Decode(CBinaryField cField)
        {
            if(cField != null)
            {
                return Decode(cField.Value, cField.BufferLength);
            }
            return false;
        }

        /// <summary>
        /// Full decode from offset 0: PreDecode may veto, Decode2 parses, and PostDecode decides
        /// the final result; any false along the way returns false.
        /// </summary>
        public Boolean Decode(Byte[] pbBuffer, Int32 Length)
        {
            if(PreDecode())
            {
                int iOffset = 0;
                if(Decode2(ref pbBuffer, ref iOffset, Length))
                {
                    return PostDecode();
                }
            }
            return false;
        }

        /// <summary>
        /// Length here is a byte count from offset and is turned into the end position Decode2
        /// expects; the Pre and Post hooks are not run on this path.
        /// </summary>
        public Boolean Decode(Byte[] pbBuffer, Int32 offset, Int32 Length)
        {
            return Decode2(ref pbBuffer, ref offset, Length + offset);
        }

        public virtual Boolean PreDecode()
        {
            return true;
        }

        public virtual Boolean PostDecode()
        {
            return true;
        }

        // "Internal" because m_lstUnkownIEs must be clear!
        internal Boolean Decode2(ref byte[] pbBuffer, ref Int32 offset, Int32 Length)
        {
            // Length is the end index into the buffer; below 12 not even one element header can
            // fit.
            if(Length < 12)
            {
                return false;
            }

            m_lstUnkownIE.Clear();
            m_cDecodeDictionary.Clear();

            // Every element is cleared before parsing, so fields absent from the buffer end up
            // empty. Dictionary.Add throws if two fields share a hash number.
            foreach(FieldInfo cMemberVariableInfo in m_cMemberList)
            {
                IIE ie = cMemberVariableInfo.GetValue(this) as IIE;
                IClearable cieClearable = ie as IClearable;
                if(cieClearable != null)
                {
                    cieClearable.Clear();
                }
                m_cDecodeDictionary.Add(ie.IEHashNumber, ie);
            }

            //Parse the whole message and try to find the corresponding IE in m_cDecodeDictionary
            while(offset <= Length - 12)
            {
                int iOldOffset = offset;
                // The 8-byte hash and 4-byte length are read big-endian, mirroring Encode. The
                // loop runs while a full header still fits, and trailing bytes shorter than a
                // header are ignored.
                Int64 iIEHashNumber = (((long)pbBuffer[offset++]) << 56 |
                                        ((long)pbBuffer[offset++]) << 48 |
                                        ((long)pbBuffer[offset++]) << 40 |
                                        ((long)pbBuffer[offset++]) << 32 |
                                        ((long)pbBuffer[offset++]) << 24 |
                                        ((long)pbBuffer[offset++]) << 16 |
                                        ((long)pbBuffer[offset++]) << 8 |
                                        ((long)pbBuffer[offset++]));
                Int32 iIELength = ((pbBuffer[offset++]) << 24) |
                                   ((pbBuffer[offset++]) << 16) |
                                   ((pbBuffer[offset++]) << 8) |
                                   ((pbBuffer[offset++]));

                if(offset + iIELength > Length)
                {
                    return false;
                }

                // A length with its top bit set reads as negative (bytes 80 00 00 00 give
                // Int32.MinValue) and passes the end check above, so it is rejected here.
                if(iIELength < 0)
                {
                    return false;
                }

                Boolean bKnownIE = false;
                IIE iieTemp;
                if(m_cDecodeDictionary.TryGetValue(iIEHashNumber, out iieTemp))
                {
                    IIE ie = iieTemp as IIE;
                    CIE cie = ie as CIE;
                    if(cie != null)
                    {
                        cie.CreateFieldsIfNotYetCreated();
                    }
                    if(ie.Decode(ref pbBuffer, ref offset, iIELength))
                    {
                        bKnownIE = true;
                    }

                    if(cie != null)
                    {
                        cie.Present = true;
                    }
                    m_cDecodeDictionary.Remove(iIEHashNumber);
                }
                // Unmatched records are copied with their 12-byte header from the record start,
                // e.g. a 20-byte body keeps 32 bytes, so Encode can write them back unchanged.
                if(bKnownIE == false)   // Just store unknown IE as raw in List
                {
                    offset += iIELength;
                    Byte[] rawData = new byte[iIELength + 12];
                    System.Buffer.BlockCopy(pbBuffer, iOldOffset, rawData, 0, rawData.Length);
                    m_lstUnkownIE.Add(rawData);
                }
            }

            return true;
        }

        //Encoded Buffer to be used.
        public byte[] EncodedBuffer
        {
            get
            {
                return m_pbBuffer;
            }
        }

        public int EncodedBufferSize
        {
            get
            {
                return m_uiEncodedMessageLength;
            }
        }

        /// <summary>
        /// Assigning any value gives this instance a fresh 8000-byte buffer of its own, detaching
        /// it from the shared one; bytes encoded earlier are not carried over.
        /// </summary>
        public bool DisableSharedEncodeBuffer
        {
            set
            {
                m_pbBuffer = new byte[8000];
            }
        }

        #endregion

        #region private functions

        /// <summary>
        /// Doubles the instance buffer (e.g. 8000 to 16000 bytes), keeping the existing content,
        /// and points the caller's reference at it; once resized, the instance no longer uses the
        /// shared buffer.
        /// </summary>
        protected internal void IncreaseBufferSize(ref byte[] aBuffer)
        {
            Array.Resize<byte>(ref m_pbBuffer, m_pbBuffer.Length * 2);
            aBuffer = m_pbBuffer;
        }

        #endregion
    }
}
