/*
 * Declares three channel kinds that run on an existing VTP client: ConnectionServer, Media and
 * WebGateway. Each Start takes the client's system reference, a callback interface and a client
 * reference, returns the channel's system reference through an out parameter, and returns a bool.
 * Each channel also offers Cancel by ref and Send of a whole array or a slice. Each callback
 * interface has Failed with a description.
 */
using Cynotor.Ng.Connections.Vtp.proxy;

namespace Cynotor.Ng.Connections.Vtp
{
    public interface ConnectionServer
    {
        bool Start(object systemReferenceClient, IConnectionServer interFace, object clientReferenceConnection, out object systemReferenceConnection);
        void Cancel(ref object systemReferenceConnection);
        void Send(object systemReference, byte[] data);
        void Send(object systemReference, byte[] data, int offset, int count);
    }
    public interface IConnectionServer
    {
        void Connected(object systemReference, object clientReference);
        void Data(object systemReference, object clientReference, byte[] data, int offset, int count);
        void Failed(object systemReference, object clientReference, string description);
    }
    public interface Media
    {
        /// <summary>
        /// Media.Start also takes the remote host and port, the RTP payload type, samples per frame
        /// and the payload size.
        /// </summary>
        bool Start(object systemReferenceClient, IMedia interFace, object clientReferenceConnection, out object systemReferenceConnection, string host, int port, byte payloadType, int samplesPerFrame, int payloadSize);
        void Cancel(ref object systemReferenceConnection);
        void Send(object systemReference, byte[] data);
        void Send(object systemReference, byte[] data, int offset, int count);
    }
    public interface IMedia
    {
        /// <summary>
        /// Each RTP delivery passes a payload slice together with its sequence number and
        /// timestamp.
        /// </summary>
        void RtpData(object systemReference, object clientReference, byte[] data, int offset, int count, short sequenceNumber, int timestamp);
        void Failed(object systemReference, object clientReference, string description);
    }
    public interface WebGateway
    {
        /// <summary>
        /// WebGateway.Start is given a URL instead of a host and port.
        /// </summary>
        bool Start(object systemReferenceClient, IWebGateway interFace, object clientReferenceWebGateway, out object systemReferenceWebGateway, string url);
        void Cancel(ref object systemReference);
        void Send(object systemReference, byte[] data);
        void Send(object systemReference, byte[] data, int offset, int count);
    }
    public interface IWebGateway
    {
        /// <summary>
        /// Data is passed as an untyped object, and endOfData marks the end of the data.
        /// </summary>
        void Data(object systemReference, object clientReference, object data, bool endOfData);
        void Failed(object systemReference, object clientReference, string description);
    }
}
