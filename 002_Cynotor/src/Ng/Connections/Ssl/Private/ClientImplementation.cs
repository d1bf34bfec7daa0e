/*
 * Entry point for SSL client connections. Start creates a ClientInstance, returns it to the caller
 * as the opaque systemReference and then starts it. Cancel turns that reference back into the
 * ClientInstance and cancels it.
 */
using Cynotor.Ng.Connections.Tcp;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Ssl.Private
{
    internal class ClientImplementation : Cynotor.Ng.Connections.Ssl.Client
    {
        /// <summary>
        /// Single shared instance through which callers reach the SSL client.
        /// </summary>
        public static readonly ClientImplementation Instance = new ClientImplementation();

        public void Start(IClient interfaceClient, object clientReference, out object systemReference, string endpoint, int port, DataProtocol dataProtocol, bool allowUntrustedServerCertificate, string displayName, string useClientCertificateWithName)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                ClientInstance sslClientInstance = new ClientInstance();

                systemReference = sslClientInstance;

                sslClientInstance.Start(interfaceClient, clientReference, endpoint, port, dataProtocol, allowUntrustedServerCertificate, displayName, useClientCertificateWithName);
            }
        }

        public void Cancel(object systemReference)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
            var sslClientInstance = systemReference as ClientInstance;
                // The as cast yields null for null or for any other type, so both cases end in
                // this exception instead of a NullReferenceException.
                if (sslClientInstance == null)
                {
                    throw new System.Exception("This systemreference appears not to be a valid client systemreference");
                }

                sslClientInstance.Cancel();
            }
        }

        /// <summary>
        /// Also clears the caller's variable, so the cancelled reference cannot be passed in again.
        /// </summary>
        public void Cancel(ref object systemReference)
        {
            using (var trace = CLogTrace.FwFunctionEntry(Activity.SslClient, this))
            {
                Cancel(systemReference);
                systemReference = null;
            }
        }
    }
}
