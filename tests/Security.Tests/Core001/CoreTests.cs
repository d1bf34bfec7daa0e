using System.Globalization;
using Cynotor.Vccb;
using Messages;
using Xunit;

namespace Security.Tests.Core001
{
    // The stored message is the core's one; a reply the connection tests feed clears it: one at a time with them.
    [Collection("SharedEncodeBuffer")]
    public class ErrorServerInfoTests
    {
        [Fact]
        public void TextsComeFromTheStoredMessageAndAreMarkedUsed()
        {
            var m = new ErrorServerMessage();
            m.ieErrorInfo.Present = true;
            m.ieErrorInfo.sHeader = "No credit";
            m.ieErrorInfo.sShortText = "Top up";
            m.ieErrorInfo.ieLongText.Present = true;
            m.ieErrorInfo.ieLongText.sLongText = "Your balance is too low for this call.";
            m.ieStatisticsInfo.Present = true;

            ErrorServerInfo.Instance.StoreErrorServerMessage(m);

            Assert.Equal("No credit", ErrorServerInfo.Instance.GetHeader("Error"));
            Assert.Equal("Top up", ErrorServerInfo.Instance.GetShortText("x"));
            // The medium text is optional inside the error info: the default is given back.
            Assert.Equal("default medium", ErrorServerInfo.Instance.GetMediumText("default medium"));
            Assert.Equal("Your balance is too low for this call.", ErrorServerInfo.Instance.GetLongText("x"));
            Assert.True(m.ieUsedInfo.Present);
            Assert.True(m.ieUsedInfo.bHeaderUsed);
            Assert.True(m.ieUsedInfo.bMediumTextUsed);
            Assert.Equal(ErrorServerMessage.ErrorInfo.EErrorType.Undefined, ErrorServerInfo.Instance.GetErrorType());
        }

        [Fact]
        public void MessageWithoutErrorInfoGivesTheDefaults()
        {
            var m = new ErrorServerMessage();
            m.ieRuleProcessorMessage.Present = true;

            ErrorServerInfo.Instance.StoreErrorServerMessage(m);

            Assert.Equal("Error", ErrorServerInfo.Instance.GetHeader("Error"));
            Assert.Equal("y", ErrorServerInfo.Instance.GetLongText("y"));
            Assert.False(m.ieStatisticsInfo.Present);
        }
    }
}

namespace Security.Tests.Core001
{
    // vccb.Start sets the host interfaces and audio the connection tests sign in and call through: one at a time with them.
    [Collection("SharedEncodeBuffer")]
    public class VccbTests
    {
        [Fact]
        public void VersionStringPadsMinorAndBuild()
        {
            vccb.extensions.audio = new VoipCommonCodeBase.Extension.AudioExtension();
            vccb.Start("cs.example.invalid", null, null, null, null, null, false, "softdialer", 3, 7, 42);

            Assert.Equal("3.07 build 042", vccb.ApplicationVersion);
            Assert.Equal("softdialer", vccb.ApplicationName);
        }

        [Fact]
        public void AccountFormatsAmountsInItsCurrency()
        {
            // Before any balance arrives the account shows euros.
            Assert.Equal("€", vccb.account.CurrencySymbol);
            Assert.Equal("€ 1,234.50", vccb.account.CurrencyToString(vccb.account.CurrencySymbol, 1234.5m, 2));
            Assert.Equal("$ 0.0120", vccb.account.CurrencyToString("$", 0.012m, 4));
            Assert.Equal("(£ 2)", vccb.account.CurrencyToString("£", -2m, 0));
        }
    }
}
