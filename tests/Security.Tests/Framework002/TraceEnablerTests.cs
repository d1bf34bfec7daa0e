using Cynotor.Ng.LogTrace;
using Xunit;

namespace Security.Tests.Framework002
{
    // The trace switches are global, so these run alone.
    [CollectionDefinition("TraceSwitches", DisableParallelization = true)]
    public class TraceSwitches { }

    [Collection("TraceSwitches")]
    public class TraceEnablerTests
    {
        // Framework General tracing set on while global tracing is off is still on after an
        // enabler's scope.
        [Fact]
        public void AnEnablerKeepsTheSwitchesThatWereOnWhileTracingWasOff()
        {
            Trace.Enable(ApplicationPart.Framework, true);
            Trace.Enable(ApplicationPart.Framework, Activity.General, true);
            cynotor.ng.logtrace.TraceEnabled = false;
            new TraceEnabler().Dispose();
            cynotor.ng.logtrace.TraceEnabled = true;
            bool kept = Trace.Enabled(ApplicationPart.Framework, Activity.General);
            Trace.Enable(ApplicationPart.Application, false);
            Trace.Enable(ApplicationPart.Framework, false);
            Trace.Enable(ApplicationPart.Framework, Activity.General, false);

            Assert.True(kept);
        }
    }
}
