/*
 * Declares result interfaces for proxy lookups, each called with a system reference and a client
 * reference. IFixedRetriever and IProxyRetrieverInterface deliver a VtpSettings.Proxy, while
 * IDnsRetriever and the other two string-based retrievers deliver the proxy as text. All of them
 * except IProxyRetrieverInterface report errors with a description; that one has Finished instead.
 * IVtpSession, in the outer namespace, reports the end of a ChannelInfo session with an optional
 * reason.
 */
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.Connections.Vtp.proxy;

namespace Cynotor.Ng.Connections.Vtp.Private
{
    public interface IProxyRetrieverInterface
    {
        void Success(object systemReference, object clientReference, VtpSettings.Proxy proxy);
        void Finished(object systemReference, object clientReference);
    }
    public interface IFixedRetriever
    {
        void Success(object systemReference, object clientReference, VtpSettings.Proxy address);
        void Error(object systemReference, object clientReference, string description);
    }
    public interface IDnsRetriever
    {
        void Success(object systemReference, object clientReference, string proxy);
        void Error(object systemReference, object clientReference, string description);
    }
    public interface IGoogleDocsRetriever
    {
        void Success(object systemReference, object clientReference, string proxy);
        void Error(object systemReference, object clientReference, string description);
    }
    public interface IDropboxRetriever
    {
        void Success(object systemReference, object clientReference, string proxy);
        void Error(object systemReference, object clientReference, string description);
    }
}

namespace Cynotor.Ng.Connections.Vtp
{
    public interface IVtpSession
    {
        void vtpSessionEnded(ChannelInfo channel, string reason = "");
    }
}
