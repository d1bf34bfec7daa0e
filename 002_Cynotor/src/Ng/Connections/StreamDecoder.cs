/*
 * Splits a TCP byte stream into framed messages for an IDataProcessor. It alternates between
 * collecting a header of DataProtocolHeader.Size bytes and collecting the body length that header
 * announced, and _CountRequiredToProcess says how many bytes the current step needs. A chunk with
 * enough bytes is decoded straight from the caller's buffer. A partial header or body is copied
 * into _StoredData and completed by later Decode calls. Watchdog headers are handled without a
 * body. An unknown type or an out-of-range size switches to ProtocolError, after which all further
 * input is ignored.
 */
using System;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections
{
    internal class StreamDecoder
    {
        /// <summary>
        /// 100 × 1024 × 1024 = 104857600 bytes, the largest body accepted.
        /// </summary>
        private const int MaxMessageSize = 100 * 1024 * 1024;

        private DataProtocol _Protocol;
        private IDataProcessor _IProcessor;

        private int _HeaderSize;

        private int _MessageSize;

        /// <summary>
        /// Equals the header size while ProcessingHeader and the announced body size while
        /// ProcessingData.
        /// </summary>
        private int _CountRequiredToProcess;
        

        /// <summary>
        /// A window into a byte array. Setting ProcessedCount consumes bytes from its front: with
        /// offset 10 and count 50, ProcessedCount = 5 gives offset 15 and count 45.
        /// </summary>
        private class Data
        {
            public byte[] data { get; set; }
            public int offset { get; set; }
            public int count { get; set; }

            public int ProcessedCount
            {
                set
                {
                    offset += value;
                    count -= value;
                }
            }
        }

        private Data _StreamData;
        /// <summary>
        /// Holds a header or body that arrived split across Decode calls. Its buffer is reused and
        /// only grows.
        /// </summary>
        private Data _StoredData;


        enum EStatus
        {
            ProcessingHeader = 1,
            ProcessingData,
            ProtocolError
        }
        private EStatus _Status;

        // Methods.
        internal StreamDecoder(DataProtocol Protocol, IDataProcessor IProcessor)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.StreamDecoder, null))
            {
                _StreamData = new Data();
                _StoredData = new Data();

                _Protocol = Protocol;
                _IProcessor = IProcessor;

                _HeaderSize = DataProtocolHeader.Size(_Protocol);

                _Status = EStatus.ProcessingHeader;

                _CountRequiredToProcess = _HeaderSize;
            }
        }

        internal void Decode(byte[] Data, int Offset, int Count)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.StreamDecoder, null))
            {

                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.StreamDecoder, "Offset", Offset);
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.StreamDecoder, "Count ", Count);

                _StreamData.data = Data;
                _StreamData.offset = Offset;
                _StreamData.count = Count;

                if (_Status == EStatus.ProtocolError)
                {
                    return;
                }

                // A stored partial unit must be completed first so that bytes are processed in
                // arrival order.
                if (_StoredData.count > 0)
                {
                    AppendStreamDataToStoredStreamData(_StreamData);
                    // If the chunk is still too short, the whole chunk has been appended and
                    // _StreamData.count is 0, so the loop and the store below do nothing. Example
                    // for Cynotor: 3 bytes are stored, a 10-byte chunk arrives, 2 of them finish
                    // the header, and the other 8 are left for the loop.
                    if (_StoredData.count == _CountRequiredToProcess)
                    {
                        ProcessStoredStreamData();

                        if (_Status == EStatus.ProtocolError)
                        {
                            return;
                        }
                    }
                }

                // Each pass consumes one header or one body directly from the caller's buffer. For
                // example, after a header announcing 6 bytes, 8 remaining bytes yield one body and
                // leave 2 bytes.
                while (_StreamData.count >= _CountRequiredToProcess)
                {
                    ProcessStream(_StreamData);

                    if (_Status == EStatus.ProtocolError)
                    {
                        return;
                    }
                }

                // Fewer bytes than the next step needs, so they are kept for the next Decode.
                if (_StreamData.count > 0)
                {
                    StoreRemainingStreamData(_StreamData);
                }
            }
        }

        private void ProcessStream(Data data)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.StreamDecoder, null))
            {
                switch (_Status)
                {
                    case EStatus.ProcessingHeader:
                        {
                            ProcessHeader(data);
                            break;
                        }

                    case EStatus.ProcessingData:
                        {
                            ProcessData(data);
                            break;
                        }

                    default:
                        {
                            throw new System.Exception("Invalid status");
                        }
                }
            }
        }

        private void ProcessHeader(Data data)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.StreamDecoder, null))
            {
                // Watchdog headers have no body, so the state stays ProcessingHeader and only the
                // header is consumed.
                switch (DataProtocolHeader.MessageType(_Protocol, data.data, data.offset))
                {
                    case DataProtocolHeader.EMessageType.WatchdogDisable:
                        {
                            _IProcessor.WatchdogDisable();
                            break;
                        }
                    case DataProtocolHeader.EMessageType.WatchdogRequest:
                        {
                            _IProcessor.WatchdogRequest();
                            break;
                        }
                    case DataProtocolHeader.EMessageType.WatchdogResponse:
                        {
                            _IProcessor.WatchdogResponse();
                            break;
                        }
                    case DataProtocolHeader.EMessageType.Data:
                        {
                            _MessageSize = DataProtocolHeader.MessageSize(_Protocol, data.data, data.offset);
                            // Zero or negative sizes, including those from a signed four-byte
                            // read, and sizes above MaxMessageSize stop decoding for good.
                            if (_MessageSize <= 0 || _MessageSize > MaxMessageSize)
                            {
                                _Status = EStatus.ProtocolError;
                                _IProcessor.Error(string.Format("Rx'd MessageSize:{0} is not within limit [1..{1}] bytes", _MessageSize, MaxMessageSize));
                                return;
                            }

                            _CountRequiredToProcess = _MessageSize;
                            _Status = EStatus.ProcessingData;
                            break;
                        }
                    default:
                        {
                            _IProcessor.Error("Invalid messagetype");
                            _Status = EStatus.ProtocolError;
                            return;
                        }
                }

                // The header is consumed only after a valid type. The error paths return before
                // this line.
                data.ProcessedCount = _HeaderSize;
            }
        }

        private void ProcessData(Data data)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.StreamDecoder, null))
            {
                // The body is passed as a window into the current buffer, which is either the
                // caller's chunk or _StoredData.data.
                _IProcessor.Data(data.data, data.offset, _CountRequiredToProcess);

                _CountRequiredToProcess = _HeaderSize;
                _Status = EStatus.ProcessingHeader;

                // _MessageSize is the same value _CountRequiredToProcess held before the reset
                // above.
                data.ProcessedCount = _MessageSize;
            }
        }

        /// <summary>
        /// Replaces the store with the leftover bytes. The leftover is always shorter than
        /// _CountRequiredToProcess, so a buffer of that size, which is allocated only when too
        /// small, also has room for the rest of the unit later.
        /// </summary>
        private void StoreRemainingStreamData(Data data)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.StreamDecoder, null))
            {
                _StoredData.count = 0;
                _StoredData.offset = 0;

                if (_StoredData.data == null || _StoredData.data.Length < _CountRequiredToProcess)
                {
                    _StoredData.data = new byte[_CountRequiredToProcess];
                }

                Buffer.BlockCopy(data.data, data.offset, _StoredData.data, 0, data.count);
                _StoredData.count += data.count;

                data.ProcessedCount = data.count;
            }
        }

        /// <summary>
        /// The store was sized for the current _CountRequiredToProcess, and the state does not
        /// change between storing and appending, so every copy fits.
        /// </summary>
        private void AppendStreamDataToStoredStreamData(Data data)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.StreamDecoder, null))
            {
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.StreamDecoder, "_StoredData.Count      ", _StoredData.count);
                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.StreamDecoder, "_CountRequiredToProcess", _CountRequiredToProcess);

                if (data.count + _StoredData.count < _CountRequiredToProcess)
                {
                    //Insufficient data, append all of it to the store
                    cynotor.ng.logtrace.FwTrace(Activity.StreamDecoder, "Data not sufficient, append it all to storage");

                    Buffer.BlockCopy(data.data, data.offset, _StoredData.data, _StoredData.count, data.count);
                    _StoredData.count += data.count;

                    data.ProcessedCount = data.count;
                }
                else
                {
                    //Sufficient data, append the required part to the store
                    cynotor.ng.logtrace.FwTrace(Activity.StreamDecoder, "Sufficient data, append the required data to storage");

                    // Copies only what is missing. For example, with 3 bytes stored, 5 required
                    // and a 10-byte chunk, 2 bytes are copied and the chunk advances by 2.
                    Buffer.BlockCopy(data.data, data.offset, _StoredData.data, _StoredData.count, _CountRequiredToProcess - _StoredData.count);

                    data.ProcessedCount = _CountRequiredToProcess - _StoredData.count;
                    _StoredData.count = _CountRequiredToProcess;
                }
            }
        }

        /// <summary>
        /// Called only when the store holds exactly _CountRequiredToProcess bytes. Processing
        /// consumes all of them, which leaves _StoredData.count at 0.
        /// </summary>
        private void ProcessStoredStreamData()
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.StreamDecoder, null))
            {

                cynotor.ng.logtrace.FwTraceFunctionParameter(Activity.StreamDecoder, "_StoredData.Count", _StoredData.count);

                ProcessStream(_StoredData);
            }
        }
    }
}
