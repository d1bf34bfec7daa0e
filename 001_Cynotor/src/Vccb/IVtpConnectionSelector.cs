
/*
 * Takes a connection selector result with two references, and reports data connection
 * availability.
 */
namespace Cynotor.Vccb
{
    public interface IVtpConnectionSelector
    {
        void IConnectionSelectorResult( object systemReference, object clientReference, VtpConnectionSelector.eResult result );

        bool IConnectionsIsDataConnectionAvailable();
    }
}
