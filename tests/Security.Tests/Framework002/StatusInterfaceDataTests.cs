/*
 * Checks how a process name maps to a StatusInterfaceData.EProcess value, and how ToString names a
 * process value, including one that is not in the enum.
 */
using Cynotor.Ng.Fcr;
using Xunit;

namespace Security.Tests.Framework002
{
    public class StatusInterfaceDataTests
    {
        /// <summary>
        /// Case may differ, but a suffix, a leading space or null all fall back to eProcess.
        /// </summary>
        [Theory]
        [InlineData("apc", StatusInterfaceData.EProcess.eProcessAPC)]
        [InlineData("ApC", StatusInterfaceData.EProcess.eProcessAPC)]
        [InlineData("apc.exe", StatusInterfaceData.EProcess.eProcess)]
        [InlineData(" apc", StatusInterfaceData.EProcess.eProcess)]
        [InlineData(null, StatusInterfaceData.EProcess.eProcess)]
        public void ProcessNameMapsOnlyOnAWholeCaseInsensitiveMatch(string name, StatusInterfaceData.EProcess expected)
        {
            Assert.Equal(expected, StatusInterfaceData.GetProcessEnumerator(name));
        }

        [Fact]
        public void ProcessDisplayNameAndUnknownNumber()
        {
            var data = new StatusInterfaceData();
            Assert.Equal("APC", data.ToString(StatusInterfaceData.EProcess.eProcessAPC));
            // A value with no name yields "Unknown process" followed by its number.
            Assert.Equal("Unknown process 99999", data.ToString((StatusInterfaceData.EProcess)99999));
        }
    }
}
