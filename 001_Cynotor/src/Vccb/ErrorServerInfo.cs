/*
 * Keeps one shared error server message for the process and records which of its texts were shown.
 * StoreErrorServerMessage sets the message and, when it carries error info, resets the usage flags
 * and fills in statistics. Each Get call then marks its flag and returns the server text or the
 * caller's default. ClearErrorServerMessage reports the recorded usage and drops the message, so
 * usage is only gathered between a Store and the next Clear, and a Clear with no Get in between
 * reports every flag false.
 */
namespace Cynotor.Vccb
{
    public class ErrorServerInfo
    {
        
        /// <summary>
        /// Created once at type initialization; the private constructor keeps Instance the only
        /// object.
        /// </summary>
        private static readonly ErrorServerInfo _Instance = new ErrorServerInfo();
        public static ErrorServerInfo Instance { get { return _Instance; } }

        public Messages.ErrorServerMessage ErrorServerMessage { get; private set; }

        /// <summary>
        /// Starts true; when false, ClearErrorServerMessage drops the message without reporting
        /// usage.
        /// </summary>
        internal bool SendStatistics { get; set; }

        //=============================================================================

        private ErrorServerInfo()
        {
            this.ErrorServerMessage = null;
            this.SendStatistics = true;
        }

        //=============================================================================

        public void StoreErrorServerMessage(Messages.ErrorServerMessage message)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "StoreErrorServerMessage"))
            {
                this.ErrorServerMessage = message;                                                       // store the new error server message

                // message must not be null, since its ieErrorInfo is read here. Without error info
                // the message is stored but no usage block is set up, so Clear will not report it.
                if (this.ErrorServerMessage.ieErrorInfo.Present)                                            // an error server message instead of an error code
                {
                    // errorserver statistics
                    this.ErrorServerMessage.ieUsedInfo.Present = true;
                    this.ErrorServerMessage.ieUsedInfo.bHeaderUsed = false;
                    this.ErrorServerMessage.ieUsedInfo.bShortTextUsed = false;
                    this.ErrorServerMessage.ieUsedInfo.bMediumTextUsed = false;
                    this.ErrorServerMessage.ieUsedInfo.bLongTextUsed = false;

                    // Statistics sent by the server are kept; only when they are absent are they
                    // filled with the current account's user name and platform.
                    if (!this.ErrorServerMessage.ieStatisticsInfo.Present)
                    {
                        this.ErrorServerMessage.ieStatisticsInfo.Present = true;
                        this.ErrorServerMessage.ieStatisticsInfo.sUsername = vccb.account.Username;
                        this.ErrorServerMessage.ieStatisticsInfo.iPlatform = (int)vccb._iMisc.Platform;
                    }
                }
            }
        }

        //=============================================================================

        public void ClearErrorServerMessage()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry(0, null, "ClearErrorServerMessage"))
            {
                // Reporting needs both error info and a usage block, which StoreErrorServerMessage
                // sets up together; the message is cleared either way.
                if (this.SendStatistics && this.ErrorServerMessage != null && this.ErrorServerMessage.ieErrorInfo.Present && this.ErrorServerMessage.ieUsedInfo.Present)
                {
                    // report usage
                    Cynotor.Vccb.Portal.ConnectionServer.ErrorServer.ReportUsage.Start(this.ErrorServerMessage);
                }

                this.ErrorServerMessage = null;
            }
        }

        //=============================================================================

        public string GetHeader(string defaultText)
        {
            if (this.ErrorServerMessage != null)
            {
                // The flag is set even when the result falls back to the default, as long as a
                // message is stored.
                this.ErrorServerMessage.ieUsedInfo.bHeaderUsed = true;

                if (this.ErrorServerMessage.ieErrorInfo.Present)
                {
                    return this.ErrorServerMessage.ieErrorInfo.sHeader;
                }
            }

            return defaultText;
        }

        //=============================================================================

        public string GetShortText(string defaultText)
        {
            if (this.ErrorServerMessage != null)
            {
                this.ErrorServerMessage.ieUsedInfo.bShortTextUsed = true;

                if (this.ErrorServerMessage.ieErrorInfo.Present)
                {
                    return this.ErrorServerMessage.ieErrorInfo.sShortText;
                }
            }

            return defaultText;
        }

        //=============================================================================

        public string GetMediumText(string defaultText)
        {
            if (this.ErrorServerMessage != null)
            {
                this.ErrorServerMessage.ieUsedInfo.bMediumTextUsed = true;

                // Both the error info and its optional medium text block must be present;
                // otherwise defaultText is returned.
                if (this.ErrorServerMessage.ieErrorInfo.Present && this.ErrorServerMessage.ieErrorInfo.ieMediumText.Present)
                {
                    return this.ErrorServerMessage.ieErrorInfo.ieMediumText.sMediumText;
                }
            }

            return defaultText;
        }

        //=============================================================================

        public string GetLongText(string defaultText)
        {
            if (this.ErrorServerMessage != null)
            {
                this.ErrorServerMessage.ieUsedInfo.bLongTextUsed = true;

                if (this.ErrorServerMessage.ieErrorInfo.Present && this.ErrorServerMessage.ieErrorInfo.ieLongText.Present)
                {
                    return this.ErrorServerMessage.ieErrorInfo.ieLongText.sLongText;
                }
            }

            return defaultText;
        }

        //=============================================================================

        public Messages.ErrorServerMessage.ErrorInfo.EErrorType GetErrorType()
        {
            // With no message or no error info, Undefined is returned.
            if (this.ErrorServerMessage != null && this.ErrorServerMessage.ieErrorInfo.Present)
            {
                return this.ErrorServerMessage.ieErrorInfo.eErrorType.Value;
            }

            return Messages.ErrorServerMessage.ErrorInfo.EErrorType.Undefined;
        }
    }
}
