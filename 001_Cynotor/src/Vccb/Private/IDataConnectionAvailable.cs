
/*
 * Outcome of a data connection check: timed out or ok.
 */
namespace Cynotor.Vccb.Private
{
    public interface IDataConnectionAvailable
    {
        void IDataConnectionAvailable_Timeout();
        void IDataConnectionAvailable_Ok();
    }
}
