using WinRTBase.Code;
using Xunit;

namespace Security.Tests.Ui006
{
    public class SmsTextTests
    {
        // The euro sign is in the GSM 7-bit extension table: a text with it is sized as GSM
        // (160 per message, the euro taking two places), not as UTF-16.
        [Fact]
        public void EuroSignKeepsTextInGsmAlphabet()
        {
            int messages, position, size;
            Misc.SmsInfo("Price 5€", out messages, out position, out size);

            Assert.False(Misc.IsSmSUTF16("Price 5€"));
            Assert.Equal(1, messages);
            Assert.Equal(9, position);
            Assert.Equal(160, size);
        }
    }
}
