/*
 * Process-wide diagnostic record of why a connection path was chosen, kept in static fields so any
 * class can write to it without a reference. TestRtp fills the DNS attempt and UDP test fields as
 * its test runs. Clear resets every field to false, zero or an empty string, so it must run before
 * a new selection or the counts carry over.
 */
using System;

namespace Cynotor.Vccb
{
    class VtpReasonMeasurement
    {
        public static bool selectedByTestSettings;
        public static bool selectedByWifiSsid;
        public static bool dnsQueryReturnedFalse;
        public static bool dnsQueryFailed;
        public static bool dnsQueryTimedOut;
        public static int dnsNumberOfQueryAttempts;
        public static int dnsNumberOfQueryAttemptsFailedImmediately;
        public static int dnsNumberOfQueryAttemptsFailedThroughInterface;

        public static bool startUdpConnectionReturnedFalse;
        public static bool udpTestFailed;
        public static int udpTestRxCount;

        public static string groupNameForVtpReasonOverview;
        public static string emergencyProxyMethod;
        public static int reasonCode;
        public static string reasonInfo;

        /// <summary>
        /// Strings are reset to String.Empty, not null.
        /// </summary>
        public static void Clear()
        {
            selectedByTestSettings = false;
            selectedByWifiSsid = false;
            dnsQueryReturnedFalse = false;
            dnsQueryFailed = false;
            dnsQueryTimedOut = false;
            dnsNumberOfQueryAttempts = 0;
            dnsNumberOfQueryAttemptsFailedImmediately = 0;
            dnsNumberOfQueryAttemptsFailedThroughInterface = 0;
            startUdpConnectionReturnedFalse = false;
            udpTestFailed = false;
            udpTestRxCount = 0;
            groupNameForVtpReasonOverview = String.Empty;
            emergencyProxyMethod = String.Empty;
            reasonCode = 0;
            reasonInfo = String.Empty;
        }

    }
}
