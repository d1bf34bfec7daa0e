using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using Cynotor.Ng.Encryption.Md5.Private;

namespace Cynotor.Ng.Messaging
{
    /// <summary>
    /// Default class for creating information elements (IE). Specialized IE classes
    /// should be derived from this default class
    /// </summary>
    public abstract class CIE : IIE, IClearable, IToStringable
    {
        // Does IE contain valid information
        bool _Present;

        // Maximum length of class member name, used for formatting a string representing the IE
        //
        internal int _MaxFieldNameLength;

        // Information elements fields only need to be created on demand
        bool _FieldsHaveBeenCreated;

        // Constructor, creates all fields that the IE consists of
        //

        public CIE()
        {
            // Reserve one hundred fields for each instance of a class (reflection is slow)
            m_cMemberList = new FieldInfo[100];
                   
            // Only fields typed as IField, IIE, or a direct subclass of CIE are kept. Encode and
            // Decode walk them in the order kept here, so sender and receiver rely on the same
            // field order.
            IEnumerable<FieldInfo> flds = this.GetType().GetRuntimeFields();                  

            int fieldAmt = 0;
            foreach (FieldInfo fi in flds)
            {
                if (typeof(IField).GetTypeInfo().IsAssignableFrom(fi.FieldType.GetTypeInfo()) == true
               || fi.FieldType.GetTypeInfo().BaseType == typeof(CIE)
               || typeof(IIE).GetTypeInfo().IsAssignableFrom(fi.FieldType.GetTypeInfo()) == true) // Nested IEs are not created but only allocated
                {
                    // The list grows in steps of 100. It is trimmed to the exact count afterwards
                    // and is empty for a class with no matching fields.
                    if (fieldAmt >= m_cMemberList.Length)
                    {
                        Array.Resize(ref m_cMemberList, m_cMemberList.Length + 100);
                    }
                    m_cMemberList[fieldAmt++] = fi;

                    // The widest member name, used to align the "name = value" columns in
                    // ToString.
                    if (fi.Name.Length > this._MaxFieldNameLength)
                    {
                        this._MaxFieldNameLength = fi.Name.Length;
                    }
                }
            }

            

            Array.Resize(ref m_cMemberList, fieldAmt);

            // GetType returns the runtime type, so this is the derived class's name. Renaming a
            // derived class changes its hash and so the identity it is sent under.
            _Name = base.GetType().Name;

            // Create hash for the ie name, to be used when sending the IE
            ulong hashNumber = Md5Implementation.Instance.Get(_Name).UHash1;
            // The hash is stored most significant byte first, so 0x0102030405060708 becomes 01 02
            // 03 04 05 06 07 08. m_HashNumber holds the same 64 bits as a signed value, so hashes
            // at or above 2^63 are negative.
            m_HashNumber = (long)hashNumber;
            m_HashBytes[0] = (byte)(hashNumber >> 56);
            m_HashBytes[1] = (byte)(hashNumber >> 48);
            m_HashBytes[2] = (byte)(hashNumber >> 40);
            m_HashBytes[3] = (byte)(hashNumber >> 32);
            m_HashBytes[4] = (byte)(hashNumber >> 24);
            m_HashBytes[5] = (byte)(hashNumber >> 16);
            m_HashBytes[6] = (byte)(hashNumber >> 8);
            m_HashBytes[7] = (byte)(hashNumber & 0xff);
            Present = false;
        }


        public bool Present
        {
            get { return _Present; }
            set
            {
                // Setting false keeps allocated fields; only true triggers allocation.
                if (value == true)
                {
                    // Create fields if they haven't been allocated already
                    CreateFieldsIfNotYetCreated();
                }

                _Present = value;
            }
        }

        internal void CreateFieldsIfNotYetCreated()
        {
            if (_FieldsHaveBeenCreated == false)
            {
                // The flag is set before the loop, so allocation runs at most once per instance.
                // Null members are built with Activator.CreateInstance and need a parameterless
                // constructor. Nested IEs created here keep their own Present false until it is
                // set.
                _FieldsHaveBeenCreated = true;

                // Create all fields if they haven't been allocated already
                foreach (var fld in m_cMemberList)
                {
                    object pObj = fld.GetValue(this);
                    if (pObj == null)
                    {
                        // Create an instance of the field
                        pObj = Activator.CreateInstance(fld.FieldType);

                        // Store instance as a field 
                        fld.SetValue(this, pObj);
                    }
                }
            }
        }

        #region IIE interface
        byte[] IIE.IEHashBytes
        {
            get { return m_HashBytes; }
        }

        // Reading the hash numbers such as "CIE.IEHashNumber"  will result in invalid casting exceptions 
        long IIE.IEHashNumber
        {
            get { return m_HashNumber; }
        }

        public override string ToString()
        {
            return _Name;
        }       

        internal void ToString(ref StringBuilder sb, int? index)
        {
            // Absent IEs add nothing to the output.
            if (Present == false)
            {
                return;
            }
            sb.Append("\r\n").Append(ToStringIndenter1.Indent);
            sb.Append(_Name);
            if (index != null)
            {
                sb.Append("[").Append(index.Value).Append("]");
            }
            // The Pop at the end balances this Push. A return between them would leave all later
            // output indented one level too deep.
            ToStringIndenter1.Push();
            foreach (var fld in m_cMemberList)
            {
                object pObj = fld.GetValue(this);
                if (pObj != null)
                {
                    if (pObj is IToStringable)
                    {
                        ((IToStringable)pObj).ToString(ref sb);
                    }
                    else
                    {
                        // Adds indentation 
                        sb.Append("\r\n").Append(ToStringIndenter1.Indent);

                        // This is an exact type match, so a subclass of CStringField takes the
                        // plain branch below. The split counts CRLF as one break, and continuation
                        // lines are indented by the name width.
                        if (pObj.GetType() == typeof(CStringField))
                        {
                            // Strings are special
                            // Make sure all lines are indented properly
                            string[] substrings = Regex.Split(pObj.ToString(), "\r\n|\r|\n");
                            sb.Append(fld.Name.PadRight(this._MaxFieldNameLength)).Append("= ").Append(substrings[0]);
                            for (var s = 1; s < substrings.Length; s++)
                            {
                                sb.Append("\r\n").Append(ToStringIndenter1.Indent).Append(string.Empty.PadLeft(this._MaxFieldNameLength)).Append(substrings[s]);
                            }
                        }
                        else
                        {
                            sb.Append(fld.Name.PadRight(this._MaxFieldNameLength)).Append("= ").Append(pObj);
                        }
                    }
                }
            }
            ToStringIndenter1.Pop();
        }

        void IToStringable.ToString(ref StringBuilder sb)
        {
            ToString(ref sb, null);
        }

        public void Clear()
        {
            // Only a present IE clears its members. The instances stay allocated and are reused
            // when Present is set again.
            if (Present == true)
            {
                foreach (var fld in m_cMemberList)
                {

                    object pObj = fld.GetValue(this) as IClearable;
                    if (pObj != null)
                    {
                        ((IClearable)pObj).Clear();
                    }
                }
                Present = false;
            }
        }

        // Runtime name of the message element 
        string _Name { get; set; }

        bool IIE.Encode(ref byte[] aBuffer, ref int iBufferPos)
        {
            if (aBuffer.Length < iBufferPos + 1)
            {
                return false;  // Rollback
            }

            // Layout: one byte 1, then each allocated member in list order. A field encodes
            // itself. A nested IE writes a flag byte and, when present, a 4-byte length followed
            // by its body.
            aBuffer[iBufferPos] = (byte)1; //  First byte in the IE is always "Present" = 1
            iBufferPos++;            

            foreach (var fld in m_cMemberList)
            {
                object pObj = fld.GetValue(this);
                if (pObj != null) // IEs are created on demand
                {
                    var pIfAlfString = pObj as IField;
                    var pIfMessageElementType = pObj as IIE;
                    if (pIfAlfString != null)
                    {
                        if (!pIfAlfString.Encode(ref aBuffer, ref iBufferPos))
                        {
                            return false;  // Rollback
                        }
                    }
                    if (pIfMessageElementType != null)
                    {
                        if (aBuffer.Length < iBufferPos + 1)
                        {
                            return false;  // Rollback
                        }

                        aBuffer[iBufferPos] = pIfMessageElementType.Present==true ? (byte)1 : (byte)0;
                        iBufferPos++;

                        if (pIfMessageElementType.Present == true)
                        {
                            // Reserve for length
                            if (aBuffer.Length < iBufferPos + 4)
                            {
                                return false;  // Rollback
                            }
                            // The length slot is reserved before the body and filled in
                            // afterwards, because the body size is known only then.
                            var iLengthPos = iBufferPos;
                            iBufferPos += 4;

                            // Ie start
                            var iStart = iBufferPos;
                            if (!pIfMessageElementType.Encode(ref aBuffer, ref iBufferPos))
                            {
                                return false;  // Rollback
                            }

                            // Length
                            var iLen = iBufferPos - iStart;

                            // This is the big-endian length of the nested body, including the
                            // body's own leading 1 byte. A 300-byte body is written as 00 00 01
                            // 2C.
                            Buffer.SetByte(aBuffer, iLengthPos, (byte)(iLen >> 24));
                            Buffer.SetByte(aBuffer, iLengthPos + 1, (byte)(iLen >> 16));
                            Buffer.SetByte(aBuffer, iLengthPos + 2, (byte)(iLen >> 8));
                            Buffer.SetByte(aBuffer, iLengthPos + 3, (byte)(iLen & 0xff));

                        }
                    }
                }
            }
            return true;
        }
        bool IIE.Decode(ref byte[] pbBuffer, ref int iBufferPos, int iSize)
        {
            // Make sure all fields are created
            CreateFieldsIfNotYetCreated();

            // iSize covers this IE starting from its leading flag byte. Everything decoded must
            // end before iEnd.
            var iEnd = iBufferPos + iSize;

            // First flag is "valid" -flag - dont decode it - just skip it
            iBufferPos++;

            foreach (var fld in m_cMemberList)
            {
                object pObj = fld.GetValue(this);
                if (pObj == null)
                {
                    // Create an instance of the field
                    pObj = Activator.CreateInstance(fld.FieldType);

                    // Store instance as a field 
                    fld.SetValue(this, pObj);
                }
                if (iBufferPos >= iEnd)
                {
                    // Messages may be appended with new fields as the protocol gets updated. Make sure the fields are cleared in this case
                    var pClearable = pObj as IClearable;
                    pClearable.Clear();
                }
                else
                {

                    var pIfAlfString = pObj as IField;
                    var pIfMessageElementType = pObj as IIE;



                    if (pIfAlfString != null)
                    {
                        if (!pIfAlfString.Decode(ref pbBuffer, ref iBufferPos))
                        {
                            return false;
                        }
                    }
                    if (pIfMessageElementType != null)
                    {

                        // Only the value 1 means present; any other byte reads as absent. Present
                        // is set only on CIE members, and setting it true allocates their fields
                        // before they are decoded.
                        var iFlag = (pbBuffer[iBufferPos] == 1 ? true : false);
                        if (pIfMessageElementType is CIE)
                        {
                            ((CIE)pIfMessageElementType).Present = iFlag;
                        }
                        iBufferPos++;

                        if (iFlag == true)
                        {
                            // Read length
                            if (iBufferPos + 4 > pbBuffer.Length)
                            {
                                // Length of sub-message is not completely received
                                return false;
                            }
                            // Big-endian, as written by Encode. A first byte of 0x80 or more gives
                            // a negative int, which is rejected below.
                            int iLen = (pbBuffer[iBufferPos] << 24)
                                 + (pbBuffer[iBufferPos + 1] << 16)
                                 + (pbBuffer[iBufferPos + 2] << 8)
                                 + (pbBuffer[iBufferPos + 3]);
                            iBufferPos += 4;

                            if (iLen < 0)
                            {
                                // Invalid length for submessage decoding
                                return false;
                            }
                            // Keeps the nested IE inside its parent's bounds.
                            if (iBufferPos + iLen > iEnd)
                            {
                                // Sub-message is not completely received
                                return false;
                            }

                            if (!pIfMessageElementType.Decode(ref pbBuffer, ref iBufferPos, iLen))
                            {
                                return false;
                            }
                        }
                    }

                }
            }

            // Unread trailing bytes are skipped, so the caller resumes right after this IE.
            if (iBufferPos < iEnd)
            {
                // Padding
                iBufferPos = iEnd;
            }

            return true;
        }
        #endregion


        // Class member variables, fetched with reflection
        FieldInfo[] m_cMemberList;

        // Byte representation of the message element, used for hashing purpose
        byte[] m_HashBytes = new byte[8];
       
        long m_HashNumber;
    }
}
