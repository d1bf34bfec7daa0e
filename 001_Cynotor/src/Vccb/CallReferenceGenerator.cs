/*
 * Hands out ascending call reference numbers from one static counter, starting at 1, through the
 * single shared Instance.
 */
using Cynotor.Ng.LogTrace;

namespace Cynotor.Vccb {
  internal class CallReferenceGenerator {
    private CallReferenceGenerator() { }

    public static readonly CallReferenceGenerator Instance = new CallReferenceGenerator();

    private static uint reference = 1;
    public uint GetCallReference() {
      using (CLogTrace.FunctionEntry()) {
        return reference++;
      }
    }
  }
}
