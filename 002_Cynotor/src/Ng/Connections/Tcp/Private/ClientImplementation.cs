/*
 * Stateless singleton that starts outbound TCP connects and cancels them through opaque handles;
 * each handle is the ClientInstance created for that connect.
 */
namespace Cynotor.Ng.Connections.Tcp.Private
{
    public class ClientImplementation : Client
    {
        private ClientImplementation()
        {
        }

        /// <summary>
        /// Because ClientInstance.Start is async void, it can return before the connect finishes.
        /// The handle is therefore returned while the attempt is still running and can be passed to
        /// Cancel.
        /// </summary>
        public void Start(IClient interFace, object clientReference, out object systemReference, 
            string endPoint, int port, DataProtocol dataprotocol, string displayName)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpClient, this, "Start"))
            {
                ClientInstance inst = new ClientInstance();
                inst.Start(endPoint, port, dataprotocol, interFace, clientReference, displayName);
                systemReference = inst;
            }
        }

        public void Cancel(object systemReference)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpClient, this, "Cancel"))
            {
                // A handle that is not a ClientInstance becomes null through the as cast, and the
                // call then throws NullReferenceException.
                ClientInstance inst = systemReference as ClientInstance;
                inst.Cancel();
            }
        }

        /// <summary>
        /// Also sets the caller's handle to null, so a stale handle is not reused.
        /// </summary>
        public void Cancel(ref object systemReference)
        {
            using (LogTrace.CLogTrace.FwFunctionEntry(LogTrace.Activity.TcpClient, this, "Cancel"))
            {
                Cancel(systemReference);
                systemReference = null;
            }
        }

        internal static readonly ClientImplementation Instance = new ClientImplementation();
    }
}
