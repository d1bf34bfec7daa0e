/*
 * Encodes and decodes the 12-byte fixed RTP header followed by a raw payload. The public fields
 * hold the header values; Clear resets them to version 2, payload type G729, sequence and
 * timestamp 0 and source id 1. Encode checks for room, writes the header through EncodeHeader and
 * appends the payload. Decode reads the header fields back and copies the rest of the buffer into
 * a new payload array.
 */
using System;

namespace Cynotor.Vccb.Private
{
    internal class RtpHeader
    {
        private enum EPayLoadType
        {
            PT_UNKNOWN = -1,

            PT_PCMU    =  0,
            PT_1016    =  1,
            PT_G726_32 =  2,
            PT_GSM     =  3,
            PT_G723    =  4,
            PT_DVI4_8000  =  5, 
            PT_DVI4_16000 =  6, 
            PT_LPC     =  7,
            PT_PCMA    =  8,
            PT_G722    =  9,
            PT_L16_44100_2 = 10,
            PT_L16_44100_1 = 11,
            PT_QCELP   = 12,
            PT_CN      = 13,
            PT_MPA     = 14,
            PT_G728    = 15,
            PT_DVI4_11025 = 16,
            PT_DVI4_22050 = 17,
            PT_G729    = 18,

            PT_ILBC    = 97,
            PT_CYNOTOR_G729 = 118,
            PT_AMR = 114,
            PT_GSM_EFR = 115
        }

        private enum ERtpHeader
        {
            eRtpHeaderSize = 12
        }

        public int m_iVersion;
        public bool m_bExtension;
        public int m_iContSrcIDCount;
        public bool m_bMarker;
        public int m_iPayLoadType;
        public UInt16 m_usSequenceNumber;
        public UInt32 m_uiTimestamp;
        public UInt32 m_uiSyncSrcID;
        public bool m_bPadding;
        public byte[] m_pPayLoad;
        public UInt32 m_uiPayLoadLength;

        public RtpHeader()
        {
            Clear();
        }
        
        public void Clear()
        {
            m_iVersion = 2;
            m_bPadding = false;
            m_bExtension = false;
            m_iContSrcIDCount = 0;
            m_bMarker = false;
            m_iPayLoadType = (int)EPayLoadType.PT_G729;
            m_usSequenceNumber = 0;
            m_uiTimestamp = 0;
            m_uiSyncSrcID = 1;
            m_pPayLoad = null;
            m_uiPayLoadLength = 0;
        }

        public bool Encode(byte[] pBuff, UInt32 uiMaxLength, UInt32 uiLength)
        {
            // The buffer must hold the 12 header bytes plus the payload: a 20-byte payload needs a
            // uiMaxLength of at least 32. Only uiMaxLength is checked, so pBuff itself must really
            // be that long.
            if (uiMaxLength < (uint)ERtpHeader.eRtpHeaderSize + m_uiPayLoadLength)
            {
                return false;
            }
            
            EncodeHeader(pBuff);
            
            if (m_uiPayLoadLength > 0)
            {
                Buffer.BlockCopy(m_pPayLoad, 0, pBuff, (int)ERtpHeader.eRtpHeaderSize, (int)m_uiPayLoadLength);
            }

			uiLength = ((uint)ERtpHeader.eRtpHeaderSize + m_uiPayLoadLength);

            return true;
        }

        public void EncodeHeader(byte[] pBuff)
        {
            // Zeroing first lets the flag bits below be set with |= without leftovers from an
            // earlier use of the buffer.
            for (int i = 0; i < (int)ERtpHeader.eRtpHeaderSize; i++)
            {
                pBuff[i] = 0;
            }

            // Each value is masked to its bit width, so out-of-range values are truncated. Version
            // 2 gives 0x80, while a CSRC count of 17 would end up as 1.
            pBuff[0] = (byte)((m_iVersion & 3) << 6);

            if (m_bPadding)
            {
                pBuff[0] |= 0x20;
            }

            if (m_bExtension)
            {
                pBuff[0] |= 0x10;
            }

            pBuff[0] |= (byte)(m_iContSrcIDCount & 0xF);

            if (m_bMarker)
            {
                pBuff[1] |= 0x80;
            }

            // The payload type keeps only its low seven bits. With the marker set, G729 (18) gives
            // byte 1 = 0x92.
            pBuff[1] |= (byte)(m_iPayLoadType & 0x7F);

            // Multi-byte fields are written most significant byte first: sequence 0x1234 becomes
            // bytes 0x12, 0x34.
            pBuff[2] = (byte)(((m_usSequenceNumber >> 8) & 0xFF));
            pBuff[3] = (byte)(m_usSequenceNumber & 0xFF);
            pBuff[4] = (byte)(((m_uiTimestamp >> 24) & 0xFF));
            pBuff[5] = (byte)(((m_uiTimestamp >> 16) & 0xFF));
            pBuff[6] = (byte)(((m_uiTimestamp >> 8) & 0xFF));
            pBuff[7] = (byte)(m_uiTimestamp & 0xFF);

            pBuff[8] = (byte)(((m_uiSyncSrcID >> 24) & 0xFF));
            pBuff[9] = (byte)(((m_uiSyncSrcID >> 16) & 0xFF));
            pBuff[10] = (byte)(((m_uiSyncSrcID >> 8) & 0xFF));
            pBuff[11] = (byte)(m_uiSyncSrcID & 0xFF);
        }

        public bool Decode(byte[] pBuff, UInt32 uiLength)
        {
            // Input shorter than the fixed header is rejected before any field is touched, so the
            // previous values stay in place.
            if (uiLength < (uint)ERtpHeader.eRtpHeaderSize)
            {
                return false;
            }

            m_iVersion = (pBuff[0] >> 6) & 3;
            m_bPadding = ((pBuff[0] >> 5) & 1) == 1 ? true : false;
            m_bExtension = ((pBuff[0] >> 4) & 1) == 1 ? true : false;
            m_iContSrcIDCount = pBuff[0] & 0xF;
            m_bMarker = ((pBuff[1] >> 7) & 1) == 1 ? true : false;
            m_iPayLoadType = (pBuff[1] & 0x7F);

            // Bytes are reassembled most significant byte first, the reverse of EncodeHeader.
            m_usSequenceNumber = (UInt16)(((pBuff[2] << 8) & 0xFF00) + (pBuff[3] & 0xFF));

            m_uiTimestamp = (UInt32)(((pBuff[4] << 24) & 0xFF000000) + ((pBuff[5] << 16) & 0xFF0000) + ((pBuff[6] << 8) & 0xFF00) + (pBuff[7] & 0xFF));
            m_uiSyncSrcID = (UInt32)(((pBuff[8] << 24) & 0xFF000000) + ((pBuff[9] << 16) & 0xFF0000) + ((pBuff[10] << 8) & 0xFF00) + (pBuff[11] & 0xFF));

            // Everything after byte 12 is taken as payload, and CSRC entries, a header extension
            // or padding are not stripped even when flagged. A 32-byte packet gives 20 payload
            // bytes; exactly 12 bytes gives no payload and a null array.
            m_uiPayLoadLength = uiLength - (uint)ERtpHeader.eRtpHeaderSize;

            if (m_uiPayLoadLength > 0)
            {
                m_pPayLoad = new byte[m_uiPayLoadLength];
                Buffer.BlockCopy(pBuff, (int)ERtpHeader.eRtpHeaderSize, m_pPayLoad, 0, (int)m_uiPayLoadLength);
            }
            else
			{
                m_pPayLoad = null;
			}

            return true;
        }
    }
}
