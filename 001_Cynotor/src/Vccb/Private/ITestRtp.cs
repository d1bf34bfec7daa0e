/*
 * Outcome of an RTP test: failed or ok.
 */
using Cynotor.Vccb;

namespace Cynotor.Vccb.Private
{
    public interface ITestRtp
    {
        void ITestRtp_Failed();
        void ITestRtp_Ok();
    }
}
