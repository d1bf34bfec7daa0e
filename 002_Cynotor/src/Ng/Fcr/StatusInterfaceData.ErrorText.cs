/*
 * Maps each EError value to a fixed, human-readable text through one switch that assigns a string
 * literal per listed member. A formatted fallback names the numeric value when no case matches.
 * The method reads and writes no instance fields, so the result depends only on its argument and
 * there is no call order to follow. The texts are written by hand rather than derived from member
 * names. An enum member with no case here still gets a result, but only through the fallback text.
 */
using System;
using System.Collections;

namespace Cynotor.Ng.Fcr
{
	/// <summary>
	/// Real time status interface constants
	/// </summary>
	public partial class StatusInterfaceData
	{
        /// <summary>
        /// Returns string value for desired error code
        /// </summary>
        /// <param name="eError"> error code </param>
        /// <returns> string value for error code</returns>
        public String ToString(EError eError)
        {
            // Declared without an initializer on purpose: every case and the default branch assign
            // it before leaving the switch, so C# definite-assignment rules accept the return
            // below. A new case that forgets the assignment becomes a compile error instead of a
            // path that returns null.
            String strRet;

            // Matching is by the enum's underlying numeric value, so the position of a case has no
            // effect on the result. C# rejects two case labels with the same constant value, so if
            // two EError members ever share a value, only one of them can appear here. This method
            // takes an argument, so it is an overload and does not replace the parameterless
            // object.ToString().
            switch (eError)
            {
                // The cases are laid out by their returned text in ordinal (character code) order,
                // which puts upper-case acronyms first. For example, "ATM signalling failure"
                // comes before "Abnormal Condition" because 'T' (0x54) is lower than 'b' (0x62).
                // Keeping that layout only helps readers find an entry; the switch result does not
                // depend on it.
                case EError.eErrorAIS:
                    strRet = "AIS";
                    break;
                // Each member in these cases starts with "eError", and that prefix never appears
                // in the text. The remainder is sometimes reproduced with spaces added and
                // sometimes changed further, as the following cases show, so a text cannot be
                // computed from the member name mechanically.
                case EError.eErrorAPCEmbeddedPoweNetSNMPAgent:
                    strRet = "APC Embedded PoweNet SNMP agent";
                    break;
                // A trailing underscore pair in a member name stands for parentheses in the text
                // here: _WarmStart_ becomes "(Warm Start)". The same pattern appears in the voice
                // app, inbound calls and replication members further down.
                case EError.eErrorAPCManagementCard_WarmStart_:
                    strRet = "APC Management Card (Warm Start)";
                    break;
                // The "Threshold detected" family (ARP, DHCP, DNS, ICMP, IP, IPX, TCP, UDP, RTP
                // and others) ends in a lower-case "detected". In contrast, "Leap Second Detected"
                // and "Time Difference Detected" use a capital D. Any case-sensitive comparison
                // against these texts must copy the exact casing from the literal.
                case EError.eErrorARPThresholdDetected:
                    strRet = "ARP Threshold detected";
                    break;
                // The four ATM members keep "ATM" in capitals but mix word casing after it ("Link
                // Down" against "signalling failure"). Two related texts starting with "Atm" sit
                // further down rather than in this group, because ordinal order separates "AT"
                // from "At".
                case EError.eErrorATMAdapterError:
                    strRet = "ATM Adapter Error";
                    break;
                case EError.eErrorATMLinkDown:
                    strRet = "ATM Link Down";
                    break;
                case EError.eErrorATMOverloadProtectionLimiting:
                    strRet = "ATM overload protection limiting";
                    break;
                case EError.eErrorATMSignallingFailure:
                    strRet = "ATM signalling failure";
                    break;
                // Sorted after all the "ATM" texts because its second character 'b' has a higher
                // code than any capital letter.
                case EError.eErrorAbnormalCondition:
                    strRet = "Abnormal Condition";
                    break;
                case EError.eErrorAckTimerError:
                    strRet = "AckTimer Error";
                    break;
                case EError.eErrorAcknowlegdeError:
                    strRet = "Acknowlegde Error";
                    break;
                // Some texts keep the member's camel case with no spaces, as here. Others insert
                // spaces, such as "Acknowlegde Error" just above. Display code cannot assume a
                // single word-spacing style across the returned values.
                case EError.eErrorAcquireAndDeliverError:
                    strRet = "AcquireAndDeliverError";
                    break;
                case EError.eErrorActionDelay:
                    strRet = "Action Delay";
                    break;
                // Not every member describes a failure. "Active Calls" here, and later
                // "Application Running", "Raid OK" or "Power Restored", name normal or recovered
                // states. The text alone does not tell a reader whether a status is bad.
                case EError.eErrorActiveCalls:
                    strRet = "Active Calls";
                    break;
                case EError.eErrorActiveUseCasesThresholdReached:
                    strRet = "Active UseCases Threshold reached";
                    break;
                case EError.eErrorAdministration:
                    strRet = "Administration";
                    break;
                case EError.eErrorAlarm:
                    strRet = "Alarm";
                    break;
                case EError.eErrorAllWansFull:
                    strRet = "All Wans Full";
                    break;
                // Ordinal order places "All Wans Full" before this text because 'l' (0x6C) sorts
                // below 't' (0x74) at the third character.
                case EError.eErrorAltheonStatus:
                    strRet = "AltheonStatus";
                    break;
                // This text and the one in the next case differ only by the word "Not". A
                // substring test for "Running" therefore matches both, and a caller separating the
                // two states has to compare the full text.
                case EError.eErrorApplicationNotRunning:
                    strRet = "Application Not Running";
                    break;
                case EError.eErrorApplicationRunning:
                    strRet = "Application Running";
                    break;
                case EError.eErrorArbitratorAlreadyRegistered:
                    strRet = "Arbitrator Already Registered";
                    break;
                // "Arbitrator", "Archive" and "Array" follow one another because 'b' < 'c' < 'r'
                // at the third character. This is the same ordinal rule that governs the whole
                // list.
                case EError.eErrorArchiveError:
                    strRet = "Archive Error";
                    break;
                case EError.eErrorArrayError:
                    strRet = "Array Error";
                    break;
                // Starts with "Atm" rather than "ATM", so it sorts after "Array Error" ('r' 0x72
                // before 't' 0x74) instead of joining the ATM group near the top. The next case,
                // "AtmRouteTableReload", follows it because a space (0x20) sorts before 'R'.
                case EError.eErrorAtmRouteLoadError:
                    strRet = "Atm Route Load Error";
                    break;
                case EError.eErrorAtmRouteTableReload:
                    strRet = "AtmRouteTableReload";
                    break;
                case EError.eErrorAuditFailure:
                    strRet = "Audit Failure";
                    break;
                // The text keeps the member name exactly, with no spaces inserted, so the display
                // form and the member name read the same.
                case EError.eErrorAvgSMSVerificationAttempThreshold:
                    strRet = "AvgSMSVerificationAttempThreshold";
                    break;
                // Backup-related members are spread across the list by their texts: "Backup ..."
                // here, "CDB backup failed", "Copy File On Backup Failed" and "Create Backup Dir
                // Failed" further down. Searching by text prefix does not gather them.
                case EError.eErrorBackupDTCUnavailable:
                    strRet = "Backup DTC Unavailable";
                    break;
                case EError.eErrorBackupFailed:
                    strRet = "Backup Failed";
                    break;
                case EError.eErrorBackupRemoveFailed:
                    strRet = "Backup Remove Failed";
                    break;
                case EError.eErrorBadICA:
                    strRet = "Bad ICA";
                    break;
                case EError.eErrorBadLine:
                    strRet = "Bad Line";
                    break;
                case EError.eErrorBandWidthDrop:
                    strRet = "BandWidthDrop";
                    break;
                // This member and the one in the next case are a raise/clear pair. The clearing
                // text begins with the full raising text and appends " cleared", so a StartsWith
                // or Contains test on "Battery Over Temperature" matches both.
                case EError.eErrorBatteryOverTemperature:
                    strRet = "Battery Over Temperature";
                    break;
                case EError.eErrorBatteryOverTemperatureCleared:
                    strRet = "Battery Over Temperature cleared";
                    break;
                // This text and the one in the next case differ in how the interface part is
                // spaced ("Bibit Connection" against "BibitWebInterface Connection"). Each is a
                // separate literal.
                case EError.eErrorBibitConnection:
                    strRet = "Bibit Connection";
                    break;
                case EError.eErrorBibitWebInterfaceConnection:
                    strRet = "BibitWebInterface Connection";
                    break;
                // "BlackList" here uses a capital L, while "Blacklist in Use" and "Items on
                // Blacklist" further down use a lower-case l. An ordinal comparison on "Blacklist"
                // does not match this text.
                case EError.eErrorBlackListDrops:
                    strRet = "BlackList Drops";
                    break;
                case EError.eErrorBlacklistInUse:
                    strRet = "Blacklist in Use";
                    break;
                // A one-word text; several members map to bare single words such as "Block",
                // "Close", "Create", "Open" and "Save". These carry no indication of success or
                // failure by themselves.
                case EError.eErrorBlock:
                    strRet = "Block";
                    break;
                case EError.eErrorBlockRiskPayments:
                    strRet = "Block Risk Payments";
                    break;
                case EError.eErrorBoardInfo:
                    strRet = "Board Info";
                    break;
                case EError.eErrorBoardOpen:
                    strRet = "Board Open";
                    break;
                // Time-server texts are written three ways across the list: "Timeservers" here,
                // "TimeServer" in "No TimeServer Available" and "timeservice" in "Local
                // timeservice not available". Matching them needs the exact literal, not a
                // normalized word.
                case EError.eErrorBothTimeserversNotAvailable:
                    strRet = "Both Timeservers not available";
                    break;
                case EError.eErrorBouncingPort:
                    strRet = "Bouncing Port";
                    break;
                case EError.eErrorBroadcastDrops:
                    strRet = "Broadcast Drops";
                    break;
                // "CDB" texts appear here and again as "No CDB backup present" under the N
                // entries, because ordering follows the text's first word.
                case EError.eErrorCDBBackupFailed:
                    strRet = "CDB backup failed";
                    break;
                case EError.eErrorCGServerUnavailable:
                    strRet = "CG Server Unavailable";
                    break;
                // Upper-case "CIC" keeps this entry among the capital acronyms. A separate member
                // with the text "Cic Error" sits much further down, after "CheckingStopped",
                // because 'i' (0x69) sorts after 'I' (0x49).
                case EError.eErrorCICErrorInfo:
                    strRet = "CIC Error Info";
                    break;
                // This text and the one in the next case are distinct members for CPU state; "CPU
                // Load" carries no severity word, unlike "CPU usage too high".
                case EError.eErrorCPULoad:
                    strRet = "CPU Load";
                    break;
                case EError.eErrorCPUUsageTooHigh:
                    strRet = "CPU usage too high";
                    break;
                // Here an underscore in the member name is kept as an underscore in the text
                // ("CS_DE"). Elsewhere underscores become parentheses, hyphens or " / ", so the
                // conversion differs from case to case.
                case EError.eErrorCS_DECashierConnection:
                    strRet = "CS_DE Cashier Connection";
                    break;
                case EError.eErrorCS_NLCashierConnection:
                    strRet = "CS_NL Cashier Connection";
                    break;
                // The member name reads "CacheDataFileError", but the text splits off only the
                // last word: "CacheDataFile Error". Spacing in these texts is chosen per member,
                // not by a rule.
                case EError.eErrorCacheDataFileError:
                    strRet = "CacheDataFile Error";
                    break;
                case EError.eErrorCacheLoadFailed:
                    strRet = "CacheLoadFailed";
                    break;
                case EError.eErrorCallFailures:
                    strRet = "Call Failures";
                    break;
                case EError.eErrorCallSetupTimeout:
                    strRet = "CallSetup Timeout";
                    break;
                // "Workingpath" is written as a single word in the text even though the member
                // capitalizes it as "Workingpath" too; the text adds spaces only between "Can",
                // "not" and "create".
                case EError.eErrorCanNotCreateWorkingpath:
                    strRet = "Can not create Workingpath";
                    break;
                case EError.eErrorCashierAction:
                    strRet = "Cashier Action";
                    break;
                case EError.eErrorCashierConnection:
                    strRet = "Cashier Connection";
                    break;
                case EError.eErrorCashierError:
                    strRet = "Cashier Error";
                    break;
                // The returned text ends with a space, giving 17 characters. It is not equal to
                // "Cashu Connection" under ordinal or case-insensitive comparison, and trimming it
                // changes the value.
                case EError.eErrorCashuConnection:
                    strRet = "Cashu Connection ";
                    break;
                case EError.eErrorChangeInDestination:
                    strRet = "Change in Destination";
                    break;
                case EError.eErrorChangesConstipation:
                    strRet = "Changes Constipation";
                    break;
                // The Channel entries step from the bare word to "Channel Failed" to "Channel load
                // too high"; the lower-case word after the space keeps the last one after the
                // capitalized "Failed" ('F' 0x46 before 'l' 0x6C).
                case EError.eErrorChannel:
                    strRet = "Channel";
                    break;
                case EError.eErrorChannelFailed:
                    strRet = "Channel Failed";
                    break;
                case EError.eErrorChannelLoadTooHigh:
                    strRet = "Channel load too high";
                    break;
                case EError.eErrorCheckDbsError:
                    strRet = "CheckDbs Error";
                    break;
                // The text keeps the camel-case member name without a space, so it reads
                // differently from the spaced "Processing stopped" and "PollProcess stopped" texts
                // further down.
                case EError.eErrorCheckingStopped:
                    strRet = "CheckingStopped";
                    break;
                // This is the lower-case spelling referred to at the "CIC Error Info" entry. Both
                // members exist and return different texts, so callers must not treat them as one
                // status.
                case EError.eErrorCicError:
                    strRet = "Cic Error";
                    break;
                case EError.eErrorClaimResource:
                    strRet = "Claim Resource";
                    break;
                case EError.eErrorClaimServiceProcessor:
                    strRet = "Claim ServiceProcessor";
                    break;
                // The queue-size texts for payment interfaces follow a "<Name> Queue Size" form
                // (ClickAndBuy here, MoneyBookers and PeyPal later). "Server Queue Size" and
                // "Queue Size" use the same wording without a provider name.
                case EError.eErrorClickAndBuyQueueSize:
                    strRet = "ClickAndBuy Queue Size";
                    break;
                case EError.eErrorClientListenPortFailure:
                    strRet = "Client ListenPort Failure";
                    break;
                case EError.eErrorClockError:
                    strRet = "Clock Error";
                    break;
                case EError.eErrorClockInconsistencyDetected:
                    strRet = "Clock inconsistency detected";
                    break;
                case EError.eErrorClose:
                    strRet = "Close";
                    break;
                // The three "Cmd" texts keep their member names unchanged, with the last adding
                // only " Failed". They sort before "Codebase" because 'm' (0x6D) sorts after 'l'
                // and before 'o'.
                case EError.eErrorCmdGetChannelInfo:
                    strRet = "CmdGetChannelInfo";
                    break;
                case EError.eErrorCmdSetIPAddressList:
                    strRet = "CmdSetIPAddressList";
                    break;
                case EError.eErrorCmdSndDtmfFailed:
                    strRet = "CmdSndDtmf Failed";
                    break;
                case EError.eErrorCodebasePathNotFound:
                    strRet = "Codebase Path Not Found";
                    break;
                // "Command Echo Error", "Command Executed" and "Command Queue to big" sort as
                // 'E','E','Q' after the space, with "Ec" before "Ex" because 'c' < 'x'.
                case EError.eErrorCommandEchoError:
                    strRet = "Command Echo Error";
                    break;
                case EError.eErrorCommandExecuted:
                    strRet = "Command Executed";
                    break;
                case EError.eErrorCommandQueueToBig:
                    strRet = "Command Queue to big";
                    break;
                // Sits after every "Command ..." text because a space (0x20) sorts below 'C'
                // (0x43) at the eighth character. That is the same effect that moves the unspaced
                // "ConfigurationError" below "Configuration Invalid".
                case EError.eErrorCommandClass:
                    strRet = "CommandClass";
                    break;
                case EError.eErrorCommitFailure:
                    strRet = "Commit Failure";
                    break;
                case EError.eErrorCommunication:
                    strRet = "Communication";
                    break;
                case EError.eErrorCommunicationEstablished:
                    strRet = "Communication Established";
                    break;
                // "Communication Lost" here and "Connection Lost" a little further down are
                // separate members with separate texts, so code reacting to lost links has to
                // handle both values.
                case EError.eErrorCommunicationLost:
                    strRet = "Communication Lost";
                    break;
                // Configuration problems are spread over several distinct members: "Config Error",
                // "Configuration Failure", "Configuration Invalid", "ConfigurationError",
                // "MissingConfiguration", "Unknown Configuration" and "config Files Missing". Each
                // one returns its own text and none falls back to another.
                case EError.eErrorConfigChangeSNMP:
                    strRet = "Config Change SNMP";
                    break;
                case EError.eErrorConfigError:
                    strRet = "Config Error";
                    break;
                case EError.eErrorConfigurationChanged:
                    strRet = "Configuration Changed";
                    break;
                case EError.eErrorConfigurationConnection:
                    strRet = "Configuration Connection";
                    break;
                case EError.eErrorConfigurationConnectionDisabled:
                    strRet = "Configuration Connection Disabled";
                    break;
                case EError.eErrorConfigurationFailure:
                    strRet = "Configuration Failure";
                    break;
                // "Configuration Invalid" precedes "ConfigurationError" in the next case because
                // the space after "Configuration" sorts before 'E'.
                case EError.eErrorConfigurationInvalid:
                    strRet = "Configuration Invalid";
                    break;
                case EError.eErrorConfigurationError:
                    strRet = "ConfigurationError";
                    break;
                case EError.eErrorCongestion:
                    strRet = "Congestion";
                    break;
                case EError.eErrorConnectError:
                    strRet = "Connect Error";
                    break;
                // The generic text, then the same text plus " Inbound", then plus " Outbound". The
                // same three-member pattern repeats for the Failed, GGD and Refused calls alarms.
                // For example, eErrorFailedCallsAlarmOutbound yields "Failed Calls Alarm
                // Outbound".
                case EError.eErrorConnectedCallsAlarm:
                    strRet = "Connected Calls Alarm";
                    break;
                case EError.eErrorConnectedCallsAlarmInbound:
                    strRet = "Connected Calls Alarm Inbound";
                    break;
                case EError.eErrorConnectedCallsAlarmOutbound:
                    strRet = "Connected Calls Alarm Outbound";
                    break;
                // The bare word "Connection" is its own member, separate from the nine other
                // "Connection ..." texts that follow. A prefix test on "Connection" matches all of
                // them.
                case EError.eErrorConnection:
                    strRet = "Connection";
                    break;
                case EError.eErrorConnectionClosed:
                    strRet = "Connection Closed";
                    break;
                case EError.eErrorConnectionError:
                    strRet = "Connection Error";
                    break;
                case EError.eErrorConnectionLost:
                    strRet = "Connection Lost";
                    break;
                case EError.eErrorConnectionStatusError:
                    strRet = "Connection Status Error";
                    break;
                case EError.eErrorConnectionTimeout:
                    strRet = "Connection Timeout";
                    break;
                // The lower-case "lost" puts this entry after "Connection Timeout": 'T' (0x54)
                // sorts before 'l' (0x6C), so casing, not meaning, decides the position.
                case EError.eErrorConnectionLostLocal:
                    strRet = "Connection lost local";
                    break;
                case EError.eErrorCopyFileOnBackupFailed:
                    strRet = "Copy File On Backup Failed";
                    break;
                case EError.eErrorCorrelationError:
                    strRet = "Correlation Error";
                    break;
                case EError.eErrorCorruptQueueFiles:
                    strRet = "Corrupt Queue Files";
                    break;
                // Voice application texts are scattered by their first word: "Could not ..." here,
                // and later "No channel free for voice app.", "Voice app. not found" and "Voice
                // play Error". Several of them contain "app." with a period.
                case EError.eErrorCouldNotClaimVoiceResource:
                    strRet = "Could not claim voice resource";
                    break;
                case EError.eErrorCouldNotFindMainEntryPoint:
                    strRet = "Could not find main entry point";
                    break;
                // As with the warm-start entry, the trailing "_DLL_" becomes "(DLL)". The "_EXE_"
                // member two cases down becomes "(EXE)" the same way.
                case EError.eErrorCouldNotLoadVoiceApp_DLL_:
                    strRet = "Could not load voice app. (DLL)";
                    break;
                case EError.eErrorCouldNotStart:
                    strRet = "Could not start";
                    break;
                case EError.eErrorCouldNotStartVoiceApp_EXE_:
                    strRet = "Could not start voice app. (EXE)";
                    break;
                case EError.eErrorCreate:
                    strRet = "Create";
                    break;
                case EError.eErrorCreateBackupDirFailed:
                    strRet = "Create Backup Dir Failed";
                    break;
                // Uses the plain "<Topic> Error" form with a space. Other entries, such as
                // "DeleteFile Error", "RenameFileError" and "ParseError", join the words
                // differently.
                case EError.eErrorCryptoError:
                    strRet = "Crypto Error";
                    break;
                // The upper-case "DB2" texts come before "Data Corrupted" because 'B' (0x42) sorts
                // below 'a' (0x61). The mixed-case "Db2 Cannot Store" and "Db2ConnectionPoolSize"
                // therefore land after the "Daylightsaving" entry, not in this group.
                case EError.eErrorDB2:
                    strRet = "DB2";
                    break;
                case EError.eErrorDB2LoadError:
                    strRet = "DB2 Load Error";
                    break;
                // "DB2 Retrieve NoData" keeps "NoData" joined, while "No Data Received" further
                // down spaces it; these are different members.
                case EError.eErrorDB2RetrieveNoData:
                    strRet = "DB2 Retrieve NoData";
                    break;
                case EError.eErrorDB2SavingProblem:
                    strRet = "DB2 Saving Problem";
                    break;
                case EError.eErrorDB2TableCreationError:
                    strRet = "DB2 Table Creation Error";
                    break;
                // DHCP, DLL, DNS and DOP follow the DB2 texts in letter order of their second
                // character (H, L, N, O). All of them precede the lower-case "Data" group.
                case EError.eErrorDHCPThresholdDetected:
                    strRet = "DHCP Threshold detected";
                    break;
                case EError.eErrorDLLNotFound:
                    strRet = "DLL not found";
                    break;
                case EError.eErrorDNSCheck:
                    strRet = "DNS Check";
                    break;
                case EError.eErrorDNSLookupFailed:
                    strRet = "DNS Lookup Failed";
                    break;
                // "DNS Check", "DNS Lookup Failed" and this threshold text are three distinct
                // members, and a fourth DNS-like lookup text appears later as "ODN lookup failed".
                case EError.eErrorDNSThresholdDetected:
                    strRet = "DNS Threshold detected";
                    break;
                case EError.eErrorDOPCacheConfiguration:
                    strRet = "DOPCacheConfiguration";
                    break;
                // "Data", "Database", "DatabaseProblem", "DatabaseTimeOut" and
                // "DatabaseTypeUnknown" show a prefix chain. The bare "Database" must precede the
                // longer forms because a shorter prefix always sorts first.
                case EError.eErrorDataCorrupted:
                    strRet = "Data Corrupted";
                    break;
                case EError.eErrorDatabase:
                    strRet = "Database";
                    break;
                case EError.eErrorDatabaseProblem:
                    strRet = "DatabaseProblem";
                    break;
                case EError.eErrorDatabaseTimeOut:
                    strRet = "DatabaseTimeOut";
                    break;
                case EError.eErrorDatabaseTypeUnknown:
                    strRet = "DatabaseTypeUnknown";
                    break;
                // The lower-case words after "Date" sort after "Database..." because 'e' (0x65) at
                // the fourth character is higher than 'a'.
                case EError.eErrorDateOrTimeNotationOfScript:
                    strRet = "Date or Time notation of script";
                    break;
                case EError.eErrorDaylightsavingNotRightConfigured:
                    strRet = "Daylightsaving not right configured";
                    break;
                // This is the mixed-case "Db2" entry separated from the upper-case "DB2" group at
                // the start of the D texts. The next case follows it because a space sorts below
                // 'C'.
                case EError.eErrorDb2CannotStore:
                    strRet = "Db2 Cannot Store";
                    break;
                case EError.eErrorDb2ConnectionPoolSize:
                    strRet = "Db2ConnectionPoolSize";
                    break;
                case EError.eErrorDbqUpdateQueueToBig:
                    strRet = "Dbq Update Queue to big";
                    break;
                // The "Dbs" texts first list the spaced forms, then "DbsConnectionPool" and
                // "DbsMissingConfiguration". The unspaced forms sit last because a space sorts
                // below every letter.
                case EError.eErrorDbsConnection:
                    strRet = "Dbs Connection";
                    break;
                case EError.eErrorDbsConnectionLost:
                    strRet = "Dbs Connection Lost";
                    break;
                case EError.eErrorDbsError:
                    strRet = "Dbs Error";
                    break;
                case EError.eErrorDbsExecute:
                    strRet = "Dbs Execute";
                    break;
                case EError.eErrorDbsPortal:
                    strRet = "Dbs Portal";
                    break;
                // "Dbs Queue to big" mirrors the wording of "Command Queue to big" and "Dbq Update
                // Queue to big"; all three are separate members.
                case EError.eErrorDbsQueueToBig:
                    strRet = "Dbs Queue to big";
                    break;
                case EError.eErrorDbsTimeout:
                    strRet = "Dbs Timeout";
                    break;
                case EError.eErrorDbsUnavailable:
                    strRet = "Dbs Unavailable";
                    break;
                case EError.eErrorDbsConnectionPool:
                    strRet = "DbsConnectionPool";
                    break;
                case EError.eErrorDbsMissingConfiguration:
                    strRet = "DbsMissingConfiguration";
                    break;
                // "Dead Files" and "Dead message" use a space, while "DeadLetter" in the second
                // case down does not. The space again puts the first two ahead.
                case EError.eErrorDeadFiles:
                    strRet = "Dead Files";
                    break;
                case EError.eErrorDeadMessage:
                    strRet = "Dead message";
                    break;
                case EError.eErrorDeadLetter:
                    strRet = "DeadLetter";
                    break;
                // The first text is a prefix of the second, so a StartsWith("Debug Assertion")
                // test cannot tell the two members apart.
                case EError.eErrorDebugAssertion:
                    strRet = "Debug Assertion";
                    break;
                case EError.eErrorDebugAssertionFailed:
                    strRet = "Debug Assertion Failed";
                    break;
                // "Decode" and "Decoding" are two members with related but unequal texts; "Encode"
                // under the E entries is the only encode-side counterpart in the list.
                case EError.eErrorDecode:
                    strRet = "Decode";
                    break;
                case EError.eErrorDecoding:
                    strRet = "Decoding";
                    break;
                case EError.eErrorDelayOnLabel:
                    strRet = "Delay on Label";
                    break;
                // "Delay on Label", "Delay on Payment Processing" and "Delay on Payment Type"
                // share the "Delay on " prefix. "Delayed Release Cause" sorts after them because
                // 'e' (0x65) follows the space.
                case EError.eErrorDelayOnPaymentProcessing:
                    strRet = "Delay on Payment Processing";
                    break;
                case EError.eErrorDelayOnPaymentType:
                    strRet = "Delay on Payment Type";
                    break;
                case EError.eErrorDelayedReleaseCause:
                    strRet = "Delayed Release Cause";
                    break;
                case EError.eErrorDeleteFileError:
                    strRet = "DeleteFile Error";
                    break;
                case EError.eErrorDependecies:
                    strRet = "Dependecies";
                    break;
                case EError.eErrorDependencyError:
                    strRet = "Dependency Error";
                    break;
                // "Dependency Error" and "Dependency Unstartable" share a prefix and differ only
                // in their last word.
                case EError.eErrorDependencyUnstartable:
                    strRet = "Dependency Unstartable";
                    break;
                case EError.eErrorDepricatedRequest:
                    strRet = "Depricated Request";
                    break;
                case EError.eErrorDestinationAddress:
                    strRet = "Destination Address";
                    break;
                case EError.eErrorDestinationPathNotFound:
                    strRet = "Destination Path Not Found";
                    break;
                case EError.eErrorDeviceInError:
                    strRet = "DeviceInError";
                    break;
                case EError.eErrorDiCleanError:
                    strRet = "DiClean Error";
                    break;
                case EError.eErrorDialServerError:
                    strRet = "DialServer Error";
                    break;
                case EError.eErrorDirectoryError:
                    strRet = "Directory Error";
                    break;
                // A status word with no noun. "Interface Disabled", "Node Disable", "Service
                // Disabled", "Wan Disabled" and "ResourceControllerDisabled" are separate members
                // with their own texts.
                case EError.eErrorDisabled:
                    strRet = "Disabled";
                    break;
                case EError.eErrorDiscontinuousChange:
                    strRet = "Discontinuous Change";
                    break;
                case EError.eErrorDiskError:
                    strRet = "Disk Error";
                    break;
                // "Disk Error" and "Diskspace Error" are distinct; the second is not "Disk space"
                // with a space.
                case EError.eErrorDiskspaceError:
                    strRet = "Diskspace Error";
                    break;
                // "DispClose", "DispOpen" and "DispOpen_Part2" keep their member names as the
                // text. The "_Part2" suffix stays literally, which is the only thing separating
                // the second and third texts.
                case EError.eErrorDispClose:
                    strRet = "DispClose";
                    break;
                case EError.eErrorDispOpen:
                    strRet = "DispOpen";
                    break;
                case EError.eErrorDispOpen_Part2:
                    strRet = "DispOpen_Part2";
                    break;
                case EError.eErrorDpcError:
                    strRet = "Dpc Error";
                    break;
                // The text adds a period and a space ("Dr. Watson") that the member name lacks.
                // Punctuation such as '.', '(', '-' and '/' occurs in many of these texts, so code
                // that splits or builds identifiers from them must allow for it.
                case EError.eErrorDrWatson:
                    strRet = "Dr. Watson";
                    break;
                case EError.eErrorDriveCritical:
                    strRet = "DriveCritical";
                    break;
                case EError.eErrorDriveWarning:
                    strRet = "DriveWarning";
                    break;
                // "Driver Reset" sorts after "DriveWarning" because at the sixth character 'r'
                // (0x72) is higher than 'W' (0x57).
                case EError.eErrorDriverReset:
                    strRet = "Driver Reset";
                    break;
                case EError.eErrorDroppedIsupPackets:
                    strRet = "Dropped Isup packets";
                    break;
                case EError.eErrorDuplicateNode:
                    strRet = "DuplicateNode";
                    break;
                // The "Encode" text is a bare verb like "Decode"; neither says whether the
                // operation failed.
                case EError.eErrorEncode:
                    strRet = "Encode";
                    break;
                // "End Alarm" pairs with "Start Alarm" under the S entries; they are separate
                // members and are ordered far apart by their first letters.
                case EError.eErrorEndAlarm:
                    strRet = "End Alarm";
                    break;
                case EError.eErrorEngineError:
                    strRet = "Engine Error";
                    break;
                case EError.eErrorEnvoyError:
                    strRet = "EnvoyError";
                    break;
                // For members whose name continues with "Error" after the prefix, the text starts
                // with "Error": eErrorErrorDrops gives "Error Drops" and eErrorErrorInScript gives
                // "Error in script". "Error Occurrence" precedes "Error in script" since 'O' <
                // 'i'.
                case EError.eErrorErrorDrops:
                    strRet = "Error Drops";
                    break;
                case EError.eErrorErrorOccurrence:
                    strRet = "Error Occurrence";
                    break;
                case EError.eErrorErrorInScript:
                    strRet = "Error in script";
                    break;
                case EError.eErrorEthernetThresholdDetected:
                    strRet = "Ethernet Threshold detected";
                    break;
                // Here an underscore becomes a hyphen: "Ethernet_other" gives "Ethernet-other".
                // The same mapping applies to IP_other, LLC_other, UDP_other, MS_voip, ZL_voip,
                // Spanning_tree and Logical_link_control.
                case EError.eErrorEthernet_otherThresholdDetected:
                    strRet = "Ethernet-other Threshold detected";
                    break;
                case EError.eErrorEventLog:
                    strRet = "EventLog";
                    break;
                case EError.eErrorExternalProcessConnection:
                    strRet = "External Process Connection";
                    break;
                // Upper-case "FRD" entries stay here, while "Frd Error" is placed after "Fraude
                // Alert" by ordinal order. Several "cannot ... FRD ..." texts sit at the very end
                // because they begin with a lower-case letter.
                case EError.eErrorFRD:
                    strRet = "FRD";
                    break;
                case EError.eErrorFRDConnectionNotOk:
                    strRet = "FRD Connection Not Ok";
                    break;
                case EError.eErrorFTPTransfer:
                    strRet = "FTP transfer";
                    break;
                // This triple follows the generic/Inbound/Outbound pattern described at the
                // connected calls alarm.
                case EError.eErrorFailedCallsAlarm:
                    strRet = "Failed Calls Alarm";
                    break;
                case EError.eErrorFailedCallsAlarmInbound:
                    strRet = "Failed Calls Alarm Inbound";
                    break;
                case EError.eErrorFailedCallsAlarmOutbound:
                    strRet = "Failed Calls Alarm Outbound";
                    break;
                case EError.eErrorFailedLogonAttemptsExceeded:
                    strRet = "Failed Logon Attempts Exceeded";
                    break;
                // "Failed To Get Rules" and "Failed To Retrieve Subscription Events" use capitals.
                // "Failed to insert subscription event" follows them because 't' (0x74) sorts
                // after 'T' (0x54), and the three unspaced "FailedTo..." texts come last.
                case EError.eErrorFailedToGetRules:
                    strRet = "Failed To Get Rules";
                    break;
                case EError.eErrorFailedToRetrieveSubscriptionEvents:
                    strRet = "Failed To Retrieve Subscription Events";
                    break;
                case EError.eErrorFailedToInsertSubscriptionEvent:
                    strRet = "Failed to insert subscription event";
                    break;
                case EError.eErrorFailedToClaimEventSetting:
                    strRet = "FailedToClaimEventSetting";
                    break;
                case EError.eErrorFailedToReleaseEventSetting:
                    strRet = "FailedToReleaseEventSetting";
                    break;
                case EError.eErrorFailedToRetrieveEventsSettings:
                    strRet = "FailedToRetrieveEventsSettings";
                    break;
                // "Failover CPU" and "Failover Threshold Error" precede "Failover active" because
                // both start with a capital after the space.
                case EError.eErrorFailoverCPU:
                    strRet = "Failover CPU";
                    break;
                case EError.eErrorFailoverThresholdError:
                    strRet = "Failover Threshold Error";
                    break;
                case EError.eErrorFailoverActive:
                    strRet = "Failover active";
                    break;
                case EError.eErrorFanAlarm:
                    strRet = "Fan Alarm";
                    break;
                case EError.eErrorFifoTimeout:
                    strRet = "Fifo Timeout";
                    break;
                case EError.eErrorFileCopy:
                    strRet = "File Copy";
                    break;
                case EError.eErrorFileError:
                    strRet = "File Error";
                    break;
                case EError.eErrorFileProcessingError:
                    strRet = "File Processing Error";
                    break;
                case EError.eErrorFileWriteError:
                    strRet = "File Write Error";
                    break;
                // The two "File in ... File not found" texts differ only in the list name
                // ("Inlist" against "Rule"). Each is a separate member.
                case EError.eErrorFileInInlistFileNotFound:
                    strRet = "File in Inlist File not found";
                    break;
                case EError.eErrorFileInRuleFileNotFound:
                    strRet = "File in Rule File not found";
                    break;
                case EError.eErrorFileIOError:
                    strRet = "FileIO Error";
                    break;
                case EError.eErrorFilesWaiting:
                    strRet = "Files Waiting";
                    break;
                case EError.eErrorFirewallError:
                    strRet = "Firewall Error";
                    break;
                // The returned text ends with a space and has 21 characters; exact comparisons
                // against it must include that space.
                case EError.eErrorFirstInitSignaling:
                    strRet = "First Init Signaling ";
                    break;
                case EError.eErrorFixedPayment:
                    strRet = "Fixed Payment";
                    break;
                case EError.eErrorFlowAlarm:
                    strRet = "Flow Alarm";
                    break;
                // The FlowMaster texts are spaced before their last word, while "FlowMonitorAlarm"
                // in the third case down is fully joined. "Flow Alarm" and "Unknown Flow Alarm"
                // are further related members.
                case EError.eErrorFlowMasterConnection:
                    strRet = "FlowMaster Connection";
                    break;
                case EError.eErrorFlowMasterError:
                    strRet = "FlowMaster Error";
                    break;
                case EError.eErrorFlowMonitorAlarm:
                    strRet = "FlowMonitorAlarm";
                    break;
                case EError.eErrorFlushQueue:
                    strRet = "Flush queue";
                    break;
                // "Found New Bank" and "Found New Country" are separate members that share a
                // prefix.
                case EError.eErrorFoundNewBank:
                    strRet = "Found New Bank";
                    break;
                case EError.eErrorFoundNewCountry:
                    strRet = "Found New Country";
                    break;
                case EError.eErrorFramingError:
                    strRet = "Framing Error";
                    break;
                case EError.eErrorFraudeAlert:
                    strRet = "Fraude Alert";
                    break;
                case EError.eErrorFrdError:
                    strRet = "Frd Error";
                    break;
                case EError.eErrorFrequencyCheck:
                    strRet = "Frequency Check";
                    break;
                case EError.eErrorG729:
                    strRet = "G729";
                    break;
                // "GBL Copy Error" and "GBL Write Error" keep the acronym capitalized, which
                // places them before "GGD" entries ('B' < 'G').
                case EError.eErrorGBLCopyError:
                    strRet = "GBL Copy Error";
                    break;
                case EError.eErrorGBLWriteError:
                    strRet = "GBL Write Error";
                    break;
                // The GGD calls alarm follows the generic/Inbound/Outbound triple pattern.
                // "GGDCallGuard" comes after the triple because a space sorts below 'C'.
                case EError.eErrorGGDCallsAlarm:
                    strRet = "GGD Calls Alarm";
                    break;
                case EError.eErrorGGDCallsAlarmInbound:
                    strRet = "GGD Calls Alarm Inbound";
                    break;
                case EError.eErrorGGDCallsAlarmOutbound:
                    strRet = "GGD Calls Alarm Outbound";
                    break;
                case EError.eErrorGGDCallGuard:
                    strRet = "GGDCallGuard";
                    break;
                // "GMS Action" precedes "GMSDetailAction" for the same space-before-letter reason,
                // even though the second is not a spaced variant of the first.
                case EError.eErrorGMSAction:
                    strRet = "GMS Action";
                    break;
                case EError.eErrorGMSDetailAction:
                    strRet = "GMSDetailAction";
                    break;
                case EError.eErrorGatewayConnectionLost:
                    strRet = "GatewayConnectionLost";
                    break;
                case EError.eErrorGeneralError:
                    strRet = "General Error";
                    break;
                case EError.eErrorGeoNumberError:
                    strRet = "Geo Number Error";
                    break;
                // These two texts keep full camel-case member names and differ only by "Free"
                // against "Paid".
                case EError.eErrorGetCurrenciesErrorFreeWebservice:
                    strRet = "GetCurrenciesErrorFreeWebservice";
                    break;
                case EError.eErrorGetCurrenciesErrorPaidWebservice:
                    strRet = "GetCurrenciesErrorPaidWebservice";
                    break;
                // Another case where the member's underscore stays in the text: "Graph_HighAlarm",
                // "Graph_LowAlarm" and "Graph_NoActivity" are returned exactly as named.
                case EError.eErrorGraph_HighAlarm:
                    strRet = "Graph_HighAlarm";
                    break;
                case EError.eErrorGraph_LowAlarm:
                    strRet = "Graph_LowAlarm";
                    break;
                case EError.eErrorGraph_NoActivity:
                    strRet = "Graph_NoActivity";
                    break;
                case EError.eErrorGuardNoCallAlams:
                    strRet = "Guard No Call Alams";
                    break;
                case EError.eErrorGuardStatisticsAlarm:
                    strRet = "Guard Statistics Alarm";
                    break;
                // The two H323 texts share the "H323 " prefix and differ in the rest.
                case EError.eErrorH323PacketCorruption:
                    strRet = "H323 Packet Corruption";
                    break;
                case EError.eErrorH323TcpConnectionError:
                    strRet = "H323 Tcp Connection Error";
                    break;
                case EError.eErrorHandle:
                    strRet = "Handle";
                    break;
                case EError.eErrorHandlerNotImplemented:
                    strRet = "Handler not implemented";
                    break;
                // Here an underscore in the member becomes " / " in the text. This is one of four
                // different underscore treatments in this switch, alongside parentheses, hyphens
                // and literal underscores.
                case EError.eErrorHardware_Driver:
                    strRet = "Hardware / Driver";
                    break;
                // "HotSpare Listenport Failure" and "HotSpare Update Failure" share a prefix;
                // "Client ListenPort Failure" higher up spells the port word with a capital P.
                case EError.eErrorHotSpareListenportFailure:
                    strRet = "HotSpare Listenport Failure";
                    break;
                case EError.eErrorHotSpareUpdateFailure:
                    strRet = "HotSpare Update Failure";
                    break;
                case EError.eErrorHttpDurationExceeded:
                    strRet = "Http Duration Exceeded";
                    break;
                case EError.eErrorICMPThresholdDetected:
                    strRet = "ICMP Threshold detected";
                    break;
                case EError.eErrorICRSpam:
                    strRet = "ICR Spam";
                    break;
                // The iDEAL texts consist of a common "IDeal Error" prefix with a code or
                // "Unknown" appended. "IDeal Error Unknown" is an ordinary member here, not the
                // default branch, so it never contains a number.
                case EError.eErrorIDealError:
                    strRet = "IDeal Error";
                    break;
                case EError.eErrorIDealErrorSE2000:
                    strRet = "IDeal Error SE2000";
                    break;
                case EError.eErrorIDealErrorSO1000:
                    strRet = "IDeal Error SO1000";
                    break;
                case EError.eErrorIDealErrorSO1200:
                    strRet = "IDeal Error SO1200";
                    break;
                case EError.eErrorIDealErrorSO1400:
                    strRet = "IDeal Error SO1400";
                    break;
                case EError.eErrorIDealErrorUnknown:
                    strRet = "IDeal Error Unknown";
                    break;
                // "IO Error" sorts before the "IP" texts because 'O' (0x4F) is lower than 'P'
                // (0x50).
                case EError.eErrorIOError:
                    strRet = "IO Error";
                    break;
                // These four show ordinal order on punctuation: "IP Threshold detected" (space
                // 0x20), then "IP-other ..." (hyphen 0x2D), then "IPBuffs" ('B'), then "IPX ..."
                // ('X').
                case EError.eErrorIPThresholdDetected:
                    strRet = "IP Threshold detected";
                    break;
                case EError.eErrorIP_otherThresholdDetected:
                    strRet = "IP-other Threshold detected";
                    break;
                case EError.eErrorIPBuffs:
                    strRet = "IPBuffs";
                    break;
                case EError.eErrorIPXThresholdDetected:
                    strRet = "IPX Threshold detected";
                    break;
                // "ISDN30 Port" keeps the digits in the text and sorts before "Illegal" because
                // 'S' (0x53) is lower than 'l' (0x6C).
                case EError.eErrorISDN30Port:
                    strRet = "ISDN30 Port";
                    break;
                // "Illegal Drops" and "Illegal Udp Port Drops" belong to the "Drops" family, which
                // also includes Broadcast, BlackList, Error, Odd Udp Port, Tcp, TooLarge and
                // Unknown drops.
                case EError.eErrorIllegalDrops:
                    strRet = "Illegal Drops";
                    break;
                case EError.eErrorIllegalUdpPortDrops:
                    strRet = "Illegal Udp Port Drops";
                    break;
                case EError.eErrorInspDown:
                    strRet = "Insp Down";
                    break;
                case EError.eErrorInterfaceDisabled:
                    strRet = "Interface Disabled";
                    break;
                case EError.eErrorInternalError:
                    strRet = "Internal Error";
                    break;
                case EError.eErrorInternalQueueError:
                    strRet = "Internal Queue Error";
                    break;
                // The text keeps the wording "triggerd" exactly as written in the literal, which
                // any exact comparison must reproduce.
                case EError.eErrorInternalWatchdogNotTriggerd:
                    strRet = "Internal watchdog not triggerd";
                    break;
                // This text and "NodePacketsPerSecPerCallToLow" under the N entries are separate
                // members with the same unspaced form.
                case EError.eErrorInternetPacketsPerSecPerCallToLow:
                    strRet = "InternetPacketsPerSecPerCallToLow";
                    break;
                // The "InterruptHandler <Reason>" texts add one space after the handler word and
                // keep the reason joined. "Overflow_Part2" keeps the underscore, the same way as
                // the "DispOpen_Part2" entry.
                case EError.eErrorInterruptHandlerEmptyChannel:
                    strRet = "InterruptHandler EmptyChannel";
                    break;
                case EError.eErrorInterruptHandlerEmptyChipBuffs:
                    strRet = "InterruptHandler EmptyChipBuffs";
                    break;
                case EError.eErrorInterruptHandlerEthernetPreambleError:
                    strRet = "InterruptHandler EthernetPreambleError";
                    break;
                case EError.eErrorInterruptHandlerFatalGeneral:
                    strRet = "InterruptHandler FatalGeneral";
                    break;
                case EError.eErrorInterruptHandlerOverflow:
                    strRet = "InterruptHandler Overflow";
                    break;
                case EError.eErrorInterruptHandlerOverflow_Part2:
                    strRet = "InterruptHandler Overflow_Part2";
                    break;
                case EError.eErrorInterruptHandlerParsingLinkNotDone:
                    strRet = "InterruptHandler ParsingLinkNotDone";
                    break;
                // The "Invalid ..." texts are spaced, while "InvalidConnectionString" and
                // "InvalidSettings" at the end of the group are not, which is why those two sort
                // last.
                case EError.eErrorInvalidChangeRequest:
                    strRet = "Invalid Change Request";
                    break;
                case EError.eErrorInvalidDB2Statement:
                    strRet = "Invalid DB2 Statement";
                    break;
                case EError.eErrorInvalidDatabaseHandle:
                    strRet = "Invalid Database Handle";
                    break;
                case EError.eErrorInvalidExitcode:
                    strRet = "Invalid Exitcode";
                    break;
                case EError.eErrorInvalidState:
                    strRet = "Invalid State";
                    break;
                // Contains "Sync." with a period, as does "Sync. Handshake Failed" under the S
                // entries.
                case EError.eErrorInvalidSyncConnection:
                    strRet = "Invalid Sync. Connection";
                    break;
                case EError.eErrorInvalidTimestamp:
                    strRet = "Invalid Timestamp";
                    break;
                case EError.eErrorInvalidConnectionString:
                    strRet = "InvalidConnectionString";
                    break;
                case EError.eErrorInvalidSettings:
                    strRet = "InvalidSettings";
                    break;
                case EError.eErrorIpcLinkFailure:
                    strRet = "Ipc link failure";
                    break;
                // The digit stays in the text as its own word: "Isup Timer 7 Error".
                case EError.eErrorIsupTimer7Error:
                    strRet = "Isup Timer 7 Error";
                    break;
                // "Items on Blacklist", "Items on Blocklist" and "Items on Whitelist" differ only
                // in the list name and sort by its second and later letters.
                case EError.eErrorItemsOnBlacklist:
                    strRet = "Items on Blacklist";
                    break;
                case EError.eErrorItemsOnBlocklist:
                    strRet = "Items on Blocklist";
                    break;
                case EError.eErrorItemsOnWhitelist:
                    strRet = "Items on Whitelist";
                    break;
                // "JunXion Got A Timeout" and "JunXion Timeout" are two members with overlapping
                // meaning. "JunXion problem" is placed third because its lower-case 'p' sorts
                // after the capitals.
                case EError.eErrorJunXionGotATimeout:
                    strRet = "JunXion Got A Timeout";
                    break;
                case EError.eErrorJunXionTimeout:
                    strRet = "JunXion Timeout";
                    break;
                case EError.eErrorJunXionProblem:
                    strRet = "JunXion problem";
                    break;
                // "Kernel Cannot Start" precedes "Kernel dead" because 'C' sorts below 'd'.
                case EError.eErrorKernelCannotStart:
                    strRet = "Kernel Cannot Start";
                    break;
                case EError.eErrorKernelDead:
                    strRet = "Kernel dead";
                    break;
                case EError.eErrorKeyExchangeRateBlock:
                    strRet = "KeyExchange RateBlock";
                    break;
                case EError.eErrorKongshareCheckProblem:
                    strRet = "KongshareCheckProblem";
                    break;
                case EError.eErrorLLC_otherThresholdDetected:
                    strRet = "LLC-other Threshold detected";
                    break;
                case EError.eErrorLackOfProxies:
                    strRet = "Lack of proxies";
                    break;
                case EError.eErrorLast100CallAvgDurationToLow:
                    strRet = "Last100CallAvgDurationToLow";
                    break;
                case EError.eErrorLauncherNotResponding:
                    strRet = "Launcher not responding";
                    break;
                // The leap-second texts share "Leap Second " and end in a capitalized verb:
                // Announced, Detected or Inserted.
                case EError.eErrorLeapSecondAnnounced:
                    strRet = "Leap Second Announced";
                    break;
                case EError.eErrorLeapSecondDetected:
                    strRet = "Leap Second Detected";
                    break;
                case EError.eErrorLeapSecondInserted:
                    strRet = "Leap Second Inserted";
                    break;
                // The three level texts end in a digit with no space and are distinct members, not
                // a numeric parameter.
                case EError.eErrorLevel1:
                    strRet = "Level1";
                    break;
                case EError.eErrorLevel2:
                    strRet = "Level2";
                    break;
                case EError.eErrorLevel3:
                    strRet = "Level3";
                    break;
                case EError.eErrorLinesError:
                    strRet = "Lines Error";
                    break;
                case EError.eErrorLinkError:
                    strRet = "Link Error";
                    break;
                case EError.eErrorLoad:
                    strRet = "Load";
                    break;
                case EError.eErrorLoadInitialConfiguration:
                    strRet = "Load Initial Configuration";
                    break;
                // The two load-balancer texts are fully joined and differ only in "Server" against
                // "Service". "Process not responsive by LoadBalancer" also refers to the balancer
                // but is a separate member.
                case EError.eErrorLoadBalancerServer:
                    strRet = "LoadBalancerServer";
                    break;
                case EError.eErrorLoadBalancerService:
                    strRet = "LoadBalancerService";
                    break;
                // "Local time differs to much" and "Local timeservice not available" both sort
                // after "LoadBalancer..." because 'c' > 'a' at the third character.
                case EError.eErrorLocalTimeDiffersToMuch:
                    strRet = "Local time differs to much";
                    break;
                case EError.eErrorLocalTimeserviceNotAvailable:
                    strRet = "Local timeservice not available";
                    break;
                case EError.eErrorLockError:
                    strRet = "Lock Error";
                    break;
                // "Lock Error" precedes "LockDurationTooLong" (space before 'D'). "Locked Files"
                // comes after both because 'e' sorts after 'D'.
                case EError.eErrorLockDurationTooLong:
                    strRet = "LockDurationTooLong";
                    break;
                case EError.eErrorLockedFiles:
                    strRet = "Locked Files";
                    break;
                // "LogError" and "LogWarning" are joined forms, while "Logger" and "Logging"
                // follow because 'g' sorts after 'E' and 'W'.
                case EError.eErrorLogError:
                    strRet = "LogError";
                    break;
                case EError.eErrorLogWarning:
                    strRet = "LogWarning";
                    break;
                case EError.eErrorLogger:
                    strRet = "Logger";
                    break;
                case EError.eErrorLogging:
                    strRet = "Logging";
                    break;
                // The member name's two underscores become two hyphens: "Logical-link-control".
                case EError.eErrorLogical_link_controlThresholdDetected:
                    strRet = "Logical-link-control Threshold detected";
                    break;
                case EError.eErrorLossOfPointer:
                    strRet = "Loss of Pointer";
                    break;
                // "Low Battery" here and "Return From Low Battery" under the R entries form a
                // raise/recover pair of members.
                case EError.eErrorLowBattery:
                    strRet = "Low Battery";
                    break;
                case EError.eErrorLowOnThreads:
                    strRet = "Low on Threads";
                    break;
                case EError.eErrorLowOnCredit:
                    strRet = "LowOnCredit";
                    break;
                // "MPFConnectionLost" is fully joined, while "Communication Lost" and "Connection
                // Lost" are spaced. Code listening for lost connections must match each text
                // separately.
                case EError.eErrorMPFConnectionLost:
                    strRet = "MPFConnectionLost";
                    break;
                // The three "MQ" texts share the prefix; "MQ Write Failure" follows "MQ Size
                // Threshold reached" because 'W' > 'S'.
                case EError.eErrorMQProblem:
                    strRet = "MQ Problem";
                    break;
                case EError.eErrorMQSizeThresholdReached:
                    strRet = "MQ Size Threshold reached";
                    break;
                case EError.eErrorMQWriteFailure:
                    strRet = "MQ Write Failure";
                    break;
                case EError.eErrorMRDBError:
                    strRet = "MRDB Error";
                    break;
                // Three neighbouring texts show how a space, a hyphen and a letter sort in that
                // order: "MS MessageQueue Inaccessible", then "MS-voip ...", then "MSMQ storage
                // quota".
                case EError.eErrorMSMessageQueueInaccessible:
                    strRet = "MS MessageQueue Inaccessible";
                    break;
                case EError.eErrorMS_voipThresholdDetected:
                    strRet = "MS-voip Threshold detected";
                    break;
                case EError.eErrorMSMQStorageQuota:
                    strRet = "MSMQ storage quota";
                    break;
                // "MacConvert FullRx" follows all the "MS" texts because 'a' (0x61) is higher than
                // 'S' (0x53).
                case EError.eErrorMacConvertFullRx:
                    strRet = "MacConvert FullRx";
                    break;
                case EError.eErrorMailQueueError:
                    strRet = "MailQueue Error";
                    break;
                // "No Messages Received" and "No Messages Send" both begin with "MailServer ";
                // they sort by 'R' before 'S'.
                case EError.eErrorMailServerNoMessagesReceived:
                    strRet = "MailServer No Messages Received";
                    break;
                case EError.eErrorMailServerNoMessagesSend:
                    strRet = "MailServer No Messages Send";
                    break;
                case EError.eErrorMailboxTimeout:
                    strRet = "Mailbox Timeout";
                    break;
                case EError.eErrorMaintenance:
                    strRet = "Maintenance";
                    break;
                case EError.eErrorManagementServerConnection:
                    strRet = "ManagementServer Connection";
                    break;
                case EError.eErrorMasterDirectoryNotFound:
                    strRet = "Master Directory not found";
                    break;
                case EError.eErrorMasterReadFailure:
                    strRet = "Master Read Failure";
                    break;
                case EError.eErrorMatch:
                    strRet = "Match";
                    break;
                // Four ordering rules meet here. "Max Packet TimeDif" comes first ('P' < 'i'),
                // then "Max inb. calls exceed", then its "(report)" variant (a text sorts before
                // any longer text it is a prefix of), then "Max." (space before '.'), then
                // "MaxCalls...".
                case EError.eErrorMaxPacketTimeDif:
                    strRet = "Max Packet TimeDif";
                    break;
                case EError.eErrorMaxInbCallsExceed:
                    strRet = "Max inb. calls exceed";
                    break;
                // The member's "_report_" suffix becomes "(report)" in the text, following the
                // same parenthesis convention as the warm-start and DLL entries.
                case EError.eErrorMaxInbCallsExceed_report_:
                    strRet = "Max inb. calls exceed (report)";
                    break;
                case EError.eErrorMaxClientConnectionsReached:
                    strRet = "Max. Client Connections Reached";
                    break;
                case EError.eErrorMaxCallsPerSecondReached:
                    strRet = "MaxCallsPerSecondReached";
                    break;
                case EError.eErrorMaxInternetDroppedPacketsReached:
                    strRet = "MaxInternetDroppedPacketsReached";
                    break;
                // "MemCachedClient" and "MemDBS Error" come before "Memory Error" because the
                // capitals 'C' and 'D' sort below 'o'.
                case EError.eErrorMemCachedClient:
                    strRet = "MemCachedClient";
                    break;
                case EError.eErrorMemDBSError:
                    strRet = "MemDBS Error";
                    break;
                case EError.eErrorMemoryError:
                    strRet = "Memory Error";
                    break;
                case EError.eErrorMemoryThreshold:
                    strRet = "Memory Threshold";
                    break;
                // "Message Coding Failure" precedes the joined "MessageIncomplete",
                // "MessageTimeout" and "MessagetypeMissing"; in the last one the lower-case 't'
                // places it after "MessageTimeout".
                case EError.eErrorMessageCodingFailure:
                    strRet = "Message Coding Failure";
                    break;
                case EError.eErrorMessageIncomplete:
                    strRet = "MessageIncomplete";
                    break;
                case EError.eErrorMessageTimeout:
                    strRet = "MessageTimeout";
                    break;
                case EError.eErrorMessagetypeMissing:
                    strRet = "MessagetypeMissing";
                    break;
                // The five mirrored-database texts are joined camel case and ordered by the word
                // after "MirroredDatabase": Down, LogWriteFailure, PoolDown, PoolIsRecovering,
                // RecoveryStuck.
                case EError.eErrorMirroredDatabaseDown:
                    strRet = "MirroredDatabaseDown";
                    break;
                case EError.eErrorMirroredDatabaseLogWriteFailure:
                    strRet = "MirroredDatabaseLogWriteFailure";
                    break;
                case EError.eErrorMirroredDatabasePoolDown:
                    strRet = "MirroredDatabasePoolDown";
                    break;
                case EError.eErrorMirroredDatabasePoolIsRecovering:
                    strRet = "MirroredDatabasePoolIsRecovering";
                    break;
                case EError.eErrorMirroredDatabaseRecoveryStuck:
                    strRet = "MirroredDatabaseRecoveryStuck";
                    break;
                // "Missing Table" is spaced, while "MissingConfiguration" and
                // "MissingInformationElement" are not; the configuration one overlaps in meaning
                // with several other configuration members.
                case EError.eErrorMissingTable:
                    strRet = "Missing Table";
                    break;
                case EError.eErrorMissingConfiguration:
                    strRet = "MissingConfiguration";
                    break;
                case EError.eErrorMissingInformationElement:
                    strRet = "MissingInformationElement";
                    break;
                case EError.eErrorModuleAlarm:
                    strRet = "Module Alarm";
                    break;
                case EError.eErrorModuleQueryFailed:
                    strRet = "Module Query Failed";
                    break;
                // The MoneyBookers triple (Connection, Error, Queue Size) has the same shape as
                // the PayPal and ClickAndBuy texts, but each is a separate literal with its own
                // spacing.
                case EError.eErrorMoneyBookersConnection:
                    strRet = "MoneyBookers Connection";
                    break;
                case EError.eErrorMoneyBookersError:
                    strRet = "MoneyBookers Error";
                    break;
                case EError.eErrorMoneyBookersQueueSize:
                    strRet = "MoneyBookers Queue Size";
                    break;
                case EError.eErrorMosSampleDeliveryProblem:
                    strRet = "Mos Sample delivery problem";
                    break;
                case EError.eErrorMovingFileFailed:
                    strRet = "Moving file failed";
                    break;
                // "Ms VoipFcr" and "MsVoip Error" split differently around the space, so the two
                // texts share no common prefix beyond "Ms".
                case EError.eErrorMsVoipFcr:
                    strRet = "Ms VoipFcr";
                    break;
                case EError.eErrorMsVoipError:
                    strRet = "MsVoip Error";
                    break;
                case EError.eErrorMtp3Timer:
                    strRet = "Mtp3 Timer";
                    break;
                // The text keeps the whole member name joined, including "TooHigh", unlike "CPU
                // usage too high", which spells the phrase out.
                case EError.eErrorNGFrameworkLockUsageTooHigh:
                    strRet = "NGFrameworkLockUsageTooHigh";
                    break;
                case EError.eErrorNTSI640Extension:
                    strRet = "NTSI640 Extension";
                    break;
                case EError.eErrorNetAdapterActivity:
                    strRet = "Net Adapter Activity";
                    break;
                case EError.eErrorNetUseFailure:
                    strRet = "Net use failure";
                    break;
                case EError.eErrorNetbiosThresholdDetected:
                    strRet = "Netbios Threshold detected";
                    break;
                // "New Error Received from PSP" and "New System Time" share only the word "New".
                case EError.eErrorNewErrorReceivedFromPSP:
                    strRet = "New Error Received from PSP";
                    break;
                case EError.eErrorNewSystemTime:
                    strRet = "New System Time";
                    break;
                // The "No ..." texts begin here and run to "No file for a while". The joined
                // "NoCall"/"NoCalls"/"NoCarrier"/"NoLogon" texts come after them because a space
                // sorts below every letter.
                case EError.eErrorNoArbitrator:
                    strRet = "No Arbitrator";
                    break;
                case EError.eErrorNoCDBBackupPresent:
                    strRet = "No CDB backup present";
                    break;
                case EError.eErrorNoCDRs:
                    strRet = "No CDRs";
                    break;
                case EError.eErrorNoCall:
                    strRet = "No Call";
                    break;
                // "No Calls Alarm", "No Calls alarm peer forwarding" and "Nocall alarm" further
                // down are three members. The second differs from the first in the casing of
                // "alarm", which is why it sorts right after it.
                case EError.eErrorNoCallsAlarm:
                    strRet = "No Calls Alarm";
                    break;
                case EError.eErrorNoCallsAlarmPeerForwarding:
                    strRet = "No Calls alarm peer forwarding";
                    break;
                case EError.eErrorNoConnection:
                    strRet = "No Connection";
                    break;
                case EError.eErrorNoDB2Connection:
                    strRet = "No DB2 Connection";
                    break;
                case EError.eErrorNoDataReceived:
                    strRet = "No Data Received";
                    break;
                case EError.eErrorNoHitlistServer:
                    strRet = "No HitlistServer";
                    break;
                case EError.eErrorNoJunXionFound:
                    strRet = "No JunXion Found";
                    break;
                case EError.eErrorNoLauncherResponse:
                    strRet = "No Launcher Response";
                    break;
                case EError.eErrorNoPurchaseServerFound:
                    strRet = "No PurchaseServer Found";
                    break;
                case EError.eErrorNoResponseFromServer:
                    strRet = "No Response from Server";
                    break;
                case EError.eErrorNoSlave:
                    strRet = "No Slave";
                    break;
                case EError.eErrorNoSpcResponse:
                    strRet = "No Spc Response";
                    break;
                case EError.eErrorNoTapserverConnected:
                    strRet = "No Tapserver Connected";
                    break;
                case EError.eErrorNoTimeServerAvailable:
                    strRet = "No TimeServer Available";
                    break;
                case EError.eErrorNoUsableTime:
                    strRet = "No Usable time";
                    break;
                case EError.eErrorNoWanQualityActivity:
                    strRet = "No Wan Quality Activity";
                    break;
                case EError.eErrorNoWebProxyFound:
                    strRet = "No WebProxy Found";
                    break;
                // "No channel free for voice app." ends with a period. The lower-case words after
                // "No " place this entry and the next two after all the capitalized "No ..."
                // entries.
                case EError.eErrorNoChannelFreeForVoiceApp:
                    strRet = "No channel free for voice app.";
                    break;
                case EError.eErrorNoConnectsAlarmPeerForwarding:
                    strRet = "No connects alarm peer forwarding";
                    break;
                case EError.eErrorNoFileForAWhile:
                    strRet = "No file for a while";
                    break;
                // "NoCall Connect ..." precedes "NoCall PeerForwarding ..." and both precede
                // "NoCalls ..." because the space after "NoCall" sorts below 's'.
                case EError.eErrorNoCallConnectPeerForwardingClient:
                    strRet = "NoCall Connect Peer Forwarding Client";
                    break;
                case EError.eErrorNoCallPeerForwardingClients:
                    strRet = "NoCall PeerForwarding Clients";
                    break;
                // The inbound and outbound variants drop the space ("NoCalls Alarm Inbound"),
                // unlike the generic "No Calls Alarm". This breaks the generic/Inbound/Outbound
                // text pattern seen in the other call alarms, so a text built by appending "
                // Inbound" to the generic one does not match.
                case EError.eErrorNoCallsAlarmInbound:
                    strRet = "NoCalls Alarm Inbound";
                    break;
                case EError.eErrorNoCallsAlarmOutbound:
                    strRet = "NoCalls Alarm Outbound";
                    break;
                case EError.eErrorNoCarrierLinesFree:
                    strRet = "NoCarrierLinesFree";
                    break;
                case EError.eErrorNoLogon:
                    strRet = "NoLogon";
                    break;
                // Sits after "NoLogon" because 'L' (0x4C) sorts below 'c' (0x63). It comes before
                // "Node ..." because "Noc" precedes "Nod".
                case EError.eErrorNocallAlarm:
                    strRet = "Nocall alarm";
                    break;
                case EError.eErrorNodeDisable:
                    strRet = "Node Disable";
                    break;
                case EError.eErrorNodeDown:
                    strRet = "Node Down";
                    break;
                // "Node connection Error" uses lower case in the middle word, which places it
                // after "Node Down".
                case EError.eErrorNodeConnectionError:
                    strRet = "Node connection Error";
                    break;
                case EError.eErrorNodePacketsPerSecPerCallToLow:
                    strRet = "NodePacketsPerSecPerCallToLow";
                    break;
                case EError.eErrorNonPagedPoolEmpty:
                    strRet = "NonPaged Pool Empty";
                    break;
                case EError.eErrorNotExpected:
                    strRet = "Not Expected";
                    break;
                case EError.eErrorNotOperational:
                    strRet = "Not Operational";
                    break;
                case EError.eErrorNotAllSs7LinesAvailable:
                    strRet = "NotAllSs7LinesAvailable";
                    break;
                case EError.eErrorNotificationException:
                    strRet = "Notification Exception";
                    break;
                // "ODN lookup failed" sorts first among the O entries because 'D' is lower than
                // 'b'.
                case EError.eErrorODNLookupFailed:
                    strRet = "ODN lookup failed";
                    break;
                case EError.eErrorObjectSafeTimeout:
                    strRet = "Object Safe Timeout";
                    break;
                case EError.eErrorOddUdpPortDrops:
                    strRet = "Odd Udp Port Drops";
                    break;
                case EError.eErrorOfficeConnection:
                    strRet = "Office Connection";
                    break;
                // "Old Files", "Old Records" and "OldData" are separate members; the joined form
                // again sorts last.
                case EError.eErrorOldFiles:
                    strRet = "Old Files";
                    break;
                case EError.eErrorOldRecords:
                    strRet = "Old Records";
                    break;
                case EError.eErrorOldData:
                    strRet = "OldData";
                    break;
                // "One TimeServer not available" pairs with "Both Timeservers not available"
                // higher up; the two spell the server word differently.
                case EError.eErrorOneTimeServerNotAvailable:
                    strRet = "One TimeServer not available";
                    break;
                case EError.eErrorOnlyGCI2Running:
                    strRet = "Only GCI2 Running";
                    break;
                // "Open" and "Open Channel", "Open Document", "Open Invalid Value" form a prefix
                // chain; "OpenFile Error" follows them because a space sorts below 'F'.
                case EError.eErrorOpen:
                    strRet = "Open";
                    break;
                case EError.eErrorOpenChannel:
                    strRet = "Open Channel";
                    break;
                case EError.eErrorOpenDocument:
                    strRet = "Open Document";
                    break;
                case EError.eErrorOpenInvalidValue:
                    strRet = "Open Invalid Value";
                    break;
                case EError.eErrorOpenFileError:
                    strRet = "OpenFile Error";
                    break;
                case EError.eErrorOperatorError:
                    strRet = "Operator Error";
                    break;
                case EError.eErrorOrderServiceConnectError:
                    strRet = "OrderService Connect Error";
                    break;
                case EError.eErrorOutpaymentDifference:
                    strRet = "OutpaymentDifference";
                    break;
                // The member name is joined, but the text spells out "out of acceptable range" in
                // lower case.
                case EError.eErrorOutputVoltageOutOfAcceptableRange:
                    strRet = "Output Voltage out of acceptable range";
                    break;
                case EError.eErrorOutstandingCallsThresholdReached:
                    strRet = "Outstanding Calls Threshold Reached";
                    break;
                case EError.eErrorParseError:
                    strRet = "ParseError";
                    break;
                // "Partition Does Not Exists" and "PartitionNotActive" are separate members with
                // different spacing.
                case EError.eErrorPartitionDoesNotExists:
                    strRet = "Partition Does Not Exists";
                    break;
                case EError.eErrorPartitionNotActive:
                    strRet = "PartitionNotActive";
                    break;
                // Payment provider texts are mostly joined ("PayByCashError", "PayOnError",
                // "PayPalError") with "PayPal Connection" as the spaced exception.
                case EError.eErrorPayByCashError:
                    strRet = "PayByCashError";
                    break;
                case EError.eErrorPayOnError:
                    strRet = "PayOnError";
                    break;
                case EError.eErrorPayPalConnection:
                    strRet = "PayPal Connection";
                    break;
                case EError.eErrorPayPalError:
                    strRet = "PayPalError";
                    break;
                // The "Payment ..." texts precede "PaymentService ..." because a space sorts below
                // 'S'. "PaymentService down" uses a lower-case status word.
                case EError.eErrorPaymentInquireFailed:
                    strRet = "Payment Inquire Failed";
                    break;
                case EError.eErrorPaymentSelectionError:
                    strRet = "Payment Selection Error";
                    break;
                case EError.eErrorPaymentServiceConnectError:
                    strRet = "PaymentService Connect Error";
                    break;
                case EError.eErrorPaymentServiceDown:
                    strRet = "PaymentService down";
                    break;
                case EError.eErrorPaymentServiceError:
                    strRet = "PaymentServiceError";
                    break;
                case EError.eErrorPeerForwardingCallsCompLastweek:
                    strRet = "Peer forwarding calls comp lastweek";
                    break;
                case EError.eErrorPerformanceCounterFrequency:
                    strRet = "Performance Counter Frequency";
                    break;
                case EError.eErrorPeyPalQueueSize:
                    strRet = "PeyPal Queue Size";
                    break;
                case EError.eErrorPhoneverifyError:
                    strRet = "Phoneverify Error";
                    break;
                // "Ping Delay" and "Ping Timeout ClientHost" share "Ping "; they are the only
                // ping-related members in the list.
                case EError.eErrorPingDelay:
                    strRet = "Ping Delay";
                    break;
                case EError.eErrorPingTimeoutClientHost:
                    strRet = "Ping Timeout ClientHost";
                    break;
                case EError.eErrorPollFailed:
                    strRet = "Poll failed";
                    break;
                case EError.eErrorPollProcessStopped:
                    strRet = "PollProcess stopped";
                    break;
                // The "Port ..." entries cover several link types. Each link-type variant with and
                // without "Counters" is its own member: E1 Signaling, E3 and STM1, for example
                // "Port Error Counters E3" against "Port Error E3".
                case EError.eErrorPortDuplex:
                    strRet = "Port Duplex";
                    break;
                case EError.eErrorPortError:
                    strRet = "Port Error";
                    break;
                case EError.eErrorPortErrorCountersE1Signaling:
                    strRet = "Port Error Counters E1 Signaling";
                    break;
                case EError.eErrorPortErrorCountersE3:
                    strRet = "Port Error Counters E3";
                    break;
                case EError.eErrorPortErrorCountersSTM1:
                    strRet = "Port Error Counters STM1";
                    break;
                case EError.eErrorPortErrorE1Signaling:
                    strRet = "Port Error E1 Signaling";
                    break;
                case EError.eErrorPortErrorE3:
                    strRet = "Port Error E3";
                    break;
                case EError.eErrorPortErrorSTM1:
                    strRet = "Port Error STM1";
                    break;
                case EError.eErrorPortLink:
                    strRet = "Port Link";
                    break;
                case EError.eErrorPortSpeed:
                    strRet = "Port Speed";
                    break;
                case EError.eErrorPortStatus:
                    strRet = "Port Status";
                    break;
                // "Port Status", "Port Status Full" and "Port Status on Traffic" form a prefix
                // chain. The lower-case "on" places the last one after "Full".
                case EError.eErrorPortStatusFull:
                    strRet = "Port Status Full";
                    break;
                case EError.eErrorPortStatusOnTraffic:
                    strRet = "Port Status on Traffic";
                    break;
                case EError.eErrorPortWarning:
                    strRet = "Port Warning";
                    break;
                // Sorted after "Port Warning" because the lower-case 'e' follows every capital
                // letter. The more specific "Port Error Counters ..." texts use a capital E and
                // sit higher up.
                case EError.eErrorPortErrorCounters:
                    strRet = "Port error counters";
                    break;
                case EError.eErrorPortalClient:
                    strRet = "PortalClient";
                    break;
                // "Power Restored" and "Power Supply" sit next to each other by text only; the
                // first names a recovery and the second names no state.
                case EError.eErrorPowerRestored:
                    strRet = "Power Restored";
                    break;
                case EError.eErrorPowerSupply:
                    strRet = "Power Supply";
                    break;
                // The hour counts from "_1Hour_", "_12Hours_" and "_2Hours_" become "(1 hour)",
                // "(12 hours)" and "(2 hours)". Ordinal order puts "(12" between "(1 " and "(2"
                // because characters are compared one by one, not as numbers.
                case EError.eErrorProblemReplication_1Hour_:
                    strRet = "Problem Replication (1 hour)";
                    break;
                case EError.eErrorProblemReplication_12Hours_:
                    strRet = "Problem Replication (12 hours)";
                    break;
                case EError.eErrorProblemReplication_2Hours_:
                    strRet = "Problem Replication (2 hours)";
                    break;
                case EError.eErrorProcessError:
                    strRet = "Process Error";
                    break;
                case EError.eErrorProcessExceededStartuptime:
                    strRet = "Process Exceeded Startuptime";
                    break;
                case EError.eErrorProcessMemoryError:
                    strRet = "Process Memory Error";
                    break;
                // "Process Started" is a normal-state text within a group that otherwise reports
                // process problems.
                case EError.eErrorProcessStarted:
                    strRet = "Process Started";
                    break;
                // "Process not responsive" is a prefix of "Process not responsive by
                // LoadBalancer", so a StartsWith test on the shorter text matches both members.
                case EError.eErrorProcessNotResponsive:
                    strRet = "Process not responsive";
                    break;
                case EError.eErrorProcessNotResponsiveByLoadBalancer:
                    strRet = "Process not responsive by LoadBalancer";
                    break;
                case EError.eErrorProcessNotRunningAnymore:
                    strRet = "Process not running anymore";
                    break;
                // "ProcessCommand" is fully joined; "Processing stopped" in the next case follows
                // it because 'C' sorts below 'i'.
                case EError.eErrorProcessCommand:
                    strRet = "ProcessCommand";
                    break;
                case EError.eErrorProcessingStopped:
                    strRet = "Processing stopped";
                    break;
                case EError.eErrorProductBrandWXXClientMismatch:
                    strRet = "Product Brand WXXClient Mismatch";
                    break;
                case EError.eErrorProductNotLoaded:
                    strRet = "Product Not Loaded";
                    break;
                // "Proxy Error", "Proxy No Valid Connection" and "Proxy Timeout" are spaced, while
                // "ProxyConnect" and "ProxyState" are joined. "WebProxy ..." texts under W are
                // separate members.
                case EError.eErrorProxyError:
                    strRet = "Proxy Error";
                    break;
                case EError.eErrorProxyNoValidConnection:
                    strRet = "Proxy No Valid Connection";
                    break;
                case EError.eErrorProxyTimeout:
                    strRet = "Proxy Timeout";
                    break;
                case EError.eErrorProxyConnect:
                    strRet = "ProxyConnect";
                    break;
                case EError.eErrorProxyState:
                    strRet = "ProxyState";
                    break;
                case EError.eErrorPsPShopConfigMissing:
                    strRet = "PsPShopConfig Missing";
                    break;
                case EError.eErrorPushEventQueue:
                    strRet = "PushEventQueue";
                    break;
                case EError.eErrorQueryError:
                    strRet = "Query Error";
                    break;
                case EError.eErrorQueryTimeout:
                    strRet = "QueryTimeout";
                    break;
                // "Queue" and "Queue Connection", "Queue Error", "Queue Size" and "Queue Threshold
                // Reached" form a prefix chain. "QueryTimeout" and "Query Error" above are
                // different members despite the similar spelling.
                case EError.eErrorQueue:
                    strRet = "Queue";
                    break;
                case EError.eErrorQueueConnection:
                    strRet = "Queue Connection";
                    break;
                case EError.eErrorQueueError:
                    strRet = "Queue Error";
                    break;
                case EError.eErrorQueueSize:
                    strRet = "Queue Size";
                    break;
                case EError.eErrorQueueThresholdReached:
                    strRet = "Queue Threshold Reached";
                    break;
                // "RAD Mux Error", "RDC Connection", "RDI on STM1" and "RTP Threshold detected"
                // sort before "Raid" because their second letters are capitals.
                case EError.eErrorRADMuxError:
                    strRet = "RAD Mux Error";
                    break;
                case EError.eErrorRDCConnection:
                    strRet = "RDC Connection";
                    break;
                case EError.eErrorRDIOnSTM1:
                    strRet = "RDI on STM1";
                    break;
                case EError.eErrorRTPThresholdDetected:
                    strRet = "RTP Threshold detected";
                    break;
                // "Raid Failed" and "Raid OK" are a failure/recovery pair of members, so the text
                // alone must be read to know the disk state.
                case EError.eErrorRaidFailed:
                    strRet = "Raid Failed";
                    break;
                case EError.eErrorRaidOK:
                    strRet = "Raid OK";
                    break;
                // "Rdc Interface" uses mixed case and sorts after "Raid" entries, away from "RDC
                // Connection".
                case EError.eErrorRdcInterface:
                    strRet = "Rdc Interface";
                    break;
                case EError.eErrorRealtimeClockDead:
                    strRet = "Realtime clock dead";
                    break;
                case EError.eErrorReceivedTime:
                    strRet = "Received Time";
                    break;
                case EError.eErrorRecordFound:
                    strRet = "Record Found";
                    break;
                case EError.eErrorRecording:
                    strRet = "Recording";
                    break;
                // "Recording Started" extends "Recording"; a prefix test on "Recording" matches
                // both.
                case EError.eErrorRecordingStarted:
                    strRet = "Recording Started";
                    break;
                case EError.eErrorRedundantWebRequestError:
                    strRet = "Redundant Web Request Error";
                    break;
                case EError.eErrorReferenceTimeSourceNotSynchronized:
                    strRet = "Reference time source not synchronized";
                    break;
                case EError.eErrorRefund:
                    strRet = "Refund";
                    break;
                // The refused calls alarm follows the generic/Inbound/Outbound triple pattern.
                case EError.eErrorRefusedCallsAlarm:
                    strRet = "Refused Calls Alarm";
                    break;
                case EError.eErrorRefusedCallsAlarmInbound:
                    strRet = "Refused Calls Alarm Inbound";
                    break;
                case EError.eErrorRefusedCallsAlarmOutbound:
                    strRet = "Refused Calls Alarm Outbound";
                    break;
                case EError.eErrorRegenerating:
                    strRet = "Regenerating";
                    break;
                case EError.eErrorRegistryError:
                    strRet = "Registry Error";
                    break;
                // "Release Cause" is a prefix of "Release Cause Alarm", and "Delayed Release
                // Cause" under D is a third related member.
                case EError.eErrorReleaseCause:
                    strRet = "Release Cause";
                    break;
                case EError.eErrorReleaseCauseAlarm:
                    strRet = "Release Cause Alarm";
                    break;
                case EError.eErrorReloadError:
                    strRet = "Reload Error";
                    break;
                case EError.eErrorRemoteHostError:
                    strRet = "Remote Host Error";
                    break;
                case EError.eErrorRemoteInternalServerError:
                    strRet = "Remote Internal Server Error";
                    break;
                case EError.eErrorRemotingObjectDead:
                    strRet = "Remoting Object Dead";
                    break;
                case EError.eErrorRenameFileError:
                    strRet = "RenameFileError";
                    break;
                // The three replication texts follow "<Topic> Error" wording, while "Problem
                // Replication (...)" under P reports replication by duration instead.
                case EError.eErrorReplicationCheckingError:
                    strRet = "Replication Checking Error";
                    break;
                case EError.eErrorReplicationConfigurationError:
                    strRet = "Replication Configuration Error";
                    break;
                case EError.eErrorReplicationConnectError:
                    strRet = "Replication Connect Error";
                    break;
                case EError.eErrorRequestThresholdDetected:
                    strRet = "Request Threshold detected";
                    break;
                // "Resource Controller Error" is spaced, "ResourceController Connection down"
                // joins the first two words, and "ResourceControllerDisabled" joins all three. The
                // spacing decides their order.
                case EError.eErrorResourceControllerError:
                    strRet = "Resource Controller Error";
                    break;
                case EError.eErrorResourceControllerConnectionDown:
                    strRet = "ResourceController Connection down";
                    break;
                case EError.eErrorResourceControllerDisabled:
                    strRet = "ResourceControllerDisabled";
                    break;
                case EError.eErrorRestartPending:
                    strRet = "Restart Pending";
                    break;
                case EError.eErrorRetrievingFileError:
                    strRet = "Retrieving File Error";
                    break;
                // This text is the recovery counterpart of "Low Battery"; the two are separate
                // members.
                case EError.eErrorReturnFromLowBattery:
                    strRet = "Return From Low Battery";
                    break;
                case EError.eErrorReverseCreditFound:
                    strRet = "Reverse Credit Found";
                    break;
                case EError.eErrorRotateFiletransferError:
                    strRet = "Rotate Filetransfer Error";
                    break;
                case EError.eErrorRouteError:
                    strRet = "Route Error";
                    break;
                case EError.eErrorRoutingError:
                    strRet = "Routing Error";
                    break;
                // Rule-related texts split into "Rule ...", "RuleProcessorPortalTimeout",
                // "RuleServer ..." and "RuleTimeout", ordered by what follows "Rule".
                case EError.eErrorRuleException:
                    strRet = "Rule Exception";
                    break;
                case EError.eErrorRuleOverruled:
                    strRet = "Rule Overruled";
                    break;
                case EError.eErrorRuleProcessorPortalTimeout:
                    strRet = "RuleProcessorPortalTimeout";
                    break;
                case EError.eErrorRuleServerConnection:
                    strRet = "RuleServer Connection";
                    break;
                case EError.eErrorRuleServerProblem:
                    strRet = "RuleServer Problem";
                    break;
                case EError.eErrorRuleServerTimeout:
                    strRet = "RuleServer Timeout";
                    break;
                case EError.eErrorRuleTimeout:
                    strRet = "RuleTimeout";
                    break;
                // "Run Timeout", "Runtime Error", "Runtime Error Failed" and "Runtime Exceeded"
                // differ by small changes in spacing and case; each is a separate member.
                case EError.eErrorRunTimeout:
                    strRet = "Run Timeout";
                    break;
                case EError.eErrorRuntimeError:
                    strRet = "Runtime Error";
                    break;
                case EError.eErrorRuntimeErrorFailed:
                    strRet = "Runtime Error Failed";
                    break;
                case EError.eErrorRuntimeExceeded:
                    strRet = "Runtime Exceeded";
                    break;
                // "SCTP", "SNMP" and "SSL" texts come before "SaferPay" because capitals sort
                // below 'a'. "Snmp Failure" and "SnmpTrap.exe not running" use mixed case and sit
                // further down.
                case EError.eErrorSCTPConnectionLost:
                    strRet = "SCTP Connection Lost";
                    break;
                case EError.eErrorSNMPError:
                    strRet = "SNMP Error";
                    break;
                case EError.eErrorSNMPTrapTestBuitendienst:
                    strRet = "SNMP Trap Test buitendienst";
                    break;
                case EError.eErrorSNMPTest:
                    strRet = "SNMPTest";
                    break;
                case EError.eErrorSSLConnect:
                    strRet = "SSL Connect";
                    break;
                case EError.eErrorSaferPayInterfaceConnection:
                    strRet = "SaferPayInterface Connection";
                    break;
                case EError.eErrorSampleRequestError:
                    strRet = "Sample Request Error";
                    break;
                case EError.eErrorSamplesLostCallGuard:
                    strRet = "SamplesLostCallGuard";
                    break;
                // "Save" and "Save Queues Not Empty" are a prefix chain; the shorter text sorts
                // first.
                case EError.eErrorSave:
                    strRet = "Save";
                    break;
                case EError.eErrorSaveQueuesNotEmpty:
                    strRet = "Save Queues Not Empty";
                    break;
                case EError.eErrorSendError:
                    strRet = "Send Error";
                    break;
                case EError.eErrorSendMailToProgrammer:
                    strRet = "Send Mail To Programmer";
                    break;
                case EError.eErrorSendToQueueProblem:
                    strRet = "Send to Queue Problem";
                    break;
                case EError.eErrorSeriousCapacityDegradation:
                    strRet = "Serious Capacity Degradation";
                    break;
                // The "Server ..." texts include both "Server Not Running" and "Server Running",
                // which differ only by "Not", like the application pair near the start.
                case EError.eErrorServerConnection:
                    strRet = "Server Connection";
                    break;
                case EError.eErrorServerError:
                    strRet = "Server Error";
                    break;
                case EError.eErrorServerNotRunning:
                    strRet = "Server Not Running";
                    break;
                case EError.eErrorServerQueueSize:
                    strRet = "Server Queue Size";
                    break;
                case EError.eErrorServerRunning:
                    strRet = "Server Running";
                    break;
                case EError.eErrorServerThread:
                    strRet = "Server Thread";
                    break;
                case EError.eErrorServerTimeout:
                    strRet = "Server Timeout";
                    break;
                // "Service ..." texts come before "ServiceProcessor Error" and "Servicehost Not
                // Running"; the lower-case 'h' puts the last one after the capital 'P'.
                case EError.eErrorServiceDisabled:
                    strRet = "Service Disabled";
                    break;
                case EError.eErrorServiceError:
                    strRet = "Service Error";
                    break;
                case EError.eErrorServiceInvocationException:
                    strRet = "Service Invocation Exception";
                    break;
                case EError.eErrorServiceNotOperational:
                    strRet = "Service Not Operational";
                    break;
                case EError.eErrorServiceStopped:
                    strRet = "Service Stopped";
                    break;
                case EError.eErrorServiceParametersChanged:
                    strRet = "Service parameters changed";
                    break;
                case EError.eErrorServiceProcessorError:
                    strRet = "ServiceProcessor Error";
                    break;
                case EError.eErrorServicehostNotRunning:
                    strRet = "Servicehost Not Running";
                    break;
                case EError.eErrorSessionTooSlow:
                    strRet = "SessionTooSlow";
                    break;
                // "Set Time", "Setting System Local Time" and "Setting System Time" are three
                // members about setting the clock. "New System Time" and "System Time is Wrong"
                // are related texts elsewhere.
                case EError.eErrorSetTime:
                    strRet = "Set Time";
                    break;
                case EError.eErrorSettingSystemLocalTime:
                    strRet = "Setting System Local Time";
                    break;
                case EError.eErrorSettingSystemTime:
                    strRet = "Setting System Time";
                    break;
                // "Shutdown", "Shutdown Error" and "Shutdown Initated" form a prefix chain.
                // "Shutdowntime Exceeded" sorts after them because a space is lower than 't'.
                case EError.eErrorShutdown:
                    strRet = "Shutdown";
                    break;
                case EError.eErrorShutdownError:
                    strRet = "Shutdown Error";
                    break;
                case EError.eErrorShutdownInitated:
                    strRet = "Shutdown Initated";
                    break;
                case EError.eErrorShutdowntimeExceeded:
                    strRet = "Shutdowntime Exceeded";
                    break;
                case EError.eErrorSignalDegraded:
                    strRet = "Signal Degraded";
                    break;
                case EError.eErrorSignalLabelMismatch:
                    strRet = "Signal Label Mismatch";
                    break;
                case EError.eErrorSlaveDirectoryUnreachable:
                    strRet = "Slave Directory unreachable";
                    break;
                case EError.eErrorSlaveChanged:
                    strRet = "Slave changed";
                    break;
                case EError.eErrorSlowLauncherResponse:
                    strRet = "Slow Launcher Response";
                    break;
                // "Slow Response" and "Slow response time " are distinct. The second ends with a
                // space (19 characters), so trimming it or comparing without the space gives a
                // different string.
                case EError.eErrorSlowResponse:
                    strRet = "Slow Response";
                    break;
                case EError.eErrorSlowResponseTime:
                    strRet = "Slow response time ";
                    break;
                case EError.eErrorSmartBoostOn:
                    strRet = "Smart Boost On";
                    break;
                case EError.eErrorSmppLink:
                    strRet = "Smpp Link";
                    break;
                case EError.eErrorSnapshotFailed:
                    strRet = "Snapshot Failed";
                    break;
                case EError.eErrorSnmpFailure:
                    strRet = "Snmp Failure";
                    break;
                // The member name has no period, but the text inserts one to form "SnmpTrap.exe".
                // This is another case where the text is not a spaced copy of the name.
                case EError.eErrorSnmpTrapexeNotRunning:
                    strRet = "SnmpTrap.exe not running";
                    break;
                // "Socket" and "Socket Error" are separate members; "UDP Socket Error" under U is
                // a third.
                case EError.eErrorSocket:
                    strRet = "Socket";
                    break;
                case EError.eErrorSocketError:
                    strRet = "Socket Error";
                    break;
                case EError.eErrorSourcePathNotFound:
                    strRet = "Source Path Not Found";
                    break;
                // The underscore becomes a hyphen ("Spanning-tree"), following the same convention
                // as the Ethernet and IP "other" entries.
                case EError.eErrorSpanning_treeThresholdDetected:
                    strRet = "Spanning-tree Threshold detected";
                    break;
                case EError.eErrorSplittingFileError:
                    strRet = "Splitting File Error";
                    break;
                case EError.eErrorStartAdvertising:
                    strRet = "Start Advertising";
                    break;
                // "Start Alarm" pairs with "End Alarm" under E. "Start Advertising" precedes it
                // because 'd' sorts below 'l'.
                case EError.eErrorStartAlarm:
                    strRet = "Start Alarm";
                    break;
                case EError.eErrorStarting:
                    strRet = "Starting";
                    break;
                case EError.eErrorStartingVerificationModule:
                    strRet = "Starting Verification Module";
                    break;
                case EError.eErrorStartupError:
                    strRet = "Startup Error";
                    break;
                case EError.eErrorStateChange:
                    strRet = "State Change";
                    break;
                case EError.eErrorStateMachine:
                    strRet = "StateMachine";
                    break;
                // The station texts cover both "Station Alive" and "Station Dead", again a
                // normal/failure pair, plus three rate and threshold texts.
                case EError.eErrorStationAlive:
                    strRet = "Station Alive";
                    break;
                case EError.eErrorStationDead:
                    strRet = "Station Dead";
                    break;
                case EError.eErrorStationHighFailrate:
                    strRet = "Station High Failrate";
                    break;
                case EError.eErrorStationLowConnectRate:
                    strRet = "Station Low Connect Rate";
                    break;
                case EError.eErrorStationLowGGD:
                    strRet = "Station Low GGD";
                    break;
                // The four statistics texts differ in whether "RequestType" is split; "Statistics
                // First Timeout Request Type" splits it and the user-request texts do not.
                case EError.eErrorStatisticsFirstTimeoutRequestType:
                    strRet = "Statistics First Timeout Request Type";
                    break;
                case EError.eErrorStatisticsTimeoutHitTooOften:
                    strRet = "Statistics Timeout Hit Too Often";
                    break;
                case EError.eErrorStatisticsTimeoutUserRequestType:
                    strRet = "Statistics Timeout User RequestType";
                    break;
                case EError.eErrorStatisticsUserRequestTypeBlocked:
                    strRet = "Statistics User RequestType Blocked";
                    break;
                case EError.eErrorStatusReceiverTest:
                    strRet = "StatusReceiverTest";
                    break;
                // The three "StepControl" texts are joined camel case and sort by the word after
                // the prefix.
                case EError.eErrorStepControlCancelled:
                    strRet = "StepControlCancelled";
                    break;
                case EError.eErrorStepControlMaxSequenceReached:
                    strRet = "StepControlMaxSequenceReached";
                    break;
                case EError.eErrorStepControlStepTimeout:
                    strRet = "StepControlStepTimeout";
                    break;
                case EError.eErrorStorageControllerPairNotActive:
                    strRet = "Storage Controller Pair Not Active";
                    break;
                case EError.eErrorStorageProblem:
                    strRet = "Storage problem";
                    break;
                case EError.eErrorStunServerTestFailure:
                    strRet = "StunServerTestFailure";
                    break;
                case EError.eErrorStunWmiQuery:
                    strRet = "StunWmiQuery";
                    break;
                // "Subscription Event" relates to the "Failed ... subscription event" texts under
                // F, which are separate members.
                case EError.eErrorSubscriptionEvent:
                    strRet = "Subscription Event";
                    break;
                // "SureStore", "SureStoreClient" and "SurestoreCrashEntriesPresent" differ in the
                // casing of "store". The lower-case 's' places the third after "SureStoreClient".
                case EError.eErrorSureStore:
                    strRet = "SureStore";
                    break;
                case EError.eErrorSureStoreClient:
                    strRet = "SureStoreClient";
                    break;
                case EError.eErrorSurestoreCrashEntriesPresent:
                    strRet = "SurestoreCrashEntriesPresent";
                    break;
                case EError.eErrorSuspiciousPaymentTransition:
                    strRet = "Suspicious Payment Transition";
                    break;
                // These two texts are separate literals from the "SureStore" group above and are
                // returned as written.
                case EError.eErrorSuteStoreClient:
                    strRet = "SuteStoreClient";
                    break;
                case EError.eErrorSuteStoreServer:
                    strRet = "SuteStoreServer";
                    break;
                // "Sync. Handshake Failed" contains a period; "SynchronisationError" follows it
                // because '.' (0x2E) sorts below 'h'.
                case EError.eErrorSyncHandshakeFailed:
                    strRet = "Sync. Handshake Failed";
                    break;
                case EError.eErrorSynchronisationError:
                    strRet = "SynchronisationError";
                    break;
                case EError.eErrorSystemStatus:
                    strRet = "System Status";
                    break;
                case EError.eErrorSystemTimeIsWrong:
                    strRet = "System Time is Wrong";
                    break;
                // "TCP Threshold detected" precedes "Table Read Error" by the capital-first rule.
                // "Tcp Drops" and the joined "TcpIp..." texts come after "Tap Error" in mixed
                // case.
                case EError.eErrorTCPThresholdDetected:
                    strRet = "TCP Threshold detected";
                    break;
                case EError.eErrorTableReadError:
                    strRet = "Table Read Error";
                    break;
                case EError.eErrorTableMayBeCorrupt:
                    strRet = "TableMayBeCorrupt";
                    break;
                case EError.eErrorTakeover:
                    strRet = "Takeover";
                    break;
                case EError.eErrorTapError:
                    strRet = "Tap Error";
                    break;
                // "Tcp Drops" is spaced and sorts before the joined "TcpIpConnectFailed",
                // "TcpIpConnectionLost", "TcpIpServerListenFailed" and "TcpWriteError".
                case EError.eErrorTcpDrops:
                    strRet = "Tcp Drops";
                    break;
                case EError.eErrorTcpIpConnectFailed:
                    strRet = "TcpIpConnectFailed";
                    break;
                case EError.eErrorTcpIpConnectionLost:
                    strRet = "TcpIpConnectionLost";
                    break;
                case EError.eErrorTcpIpServerListenFailed:
                    strRet = "TcpIpServerListenFailed";
                    break;
                case EError.eErrorTcpWriteError:
                    strRet = "TcpWriteError";
                    break;
                case EError.eErrorTempSchedulerError:
                    strRet = "Temp Scheduler Error";
                    break;
                case EError.eErrorTemperature:
                    strRet = "Temperature";
                    break;
                // A literal "Test" text; "SNMPTest", "StatusReceiverTest" and "Wan Test" are other
                // test-named members with their own texts.
                case EError.eErrorTest:
                    strRet = "Test";
                    break;
                case EError.eErrorTheProcessWillNotBeStarted:
                    strRet = "The process will not be started";
                    break;
                // "Thread", "ThreadCreation Error", "Threadpool Exception" and the two
                // "ThrottleStatistics" texts sort by the letters after "Thr"/"Thread".
                case EError.eErrorThread:
                    strRet = "Thread";
                    break;
                case EError.eErrorThreadCreationError:
                    strRet = "ThreadCreation Error";
                    break;
                case EError.eErrorThreadpoolException:
                    strRet = "Threadpool Exception";
                    break;
                // "ThrottleStatistics Started" and "ThrottleStatistics Stopped" are a start/stop
                // pair, each a separate member.
                case EError.eErrorThrottleStatisticsStarted:
                    strRet = "ThrottleStatistics Started";
                    break;
                case EError.eErrorThrottleStatisticsStopped:
                    strRet = "ThrottleStatistics Stopped";
                    break;
                // Time-related texts are split between "Time Difference Detected" (capital D),
                // lower-case forms such as "Time adjustment in range", and "TimeServer ..." forms.
                // The lower-case and joined forms sort after the capitalized ones.
                case EError.eErrorTimeDifferenceDetected:
                    strRet = "Time Difference Detected";
                    break;
                case EError.eErrorTimeJumpNotificationError:
                    strRet = "Time Jump notification Error";
                    break;
                case EError.eErrorTimeAdjustmentInRange:
                    strRet = "Time adjustment in range";
                    break;
                case EError.eErrorTimeModifiedByAnotherProgram:
                    strRet = "Time modified by another program";
                    break;
                // "TimeServer ..." texts precede "TimeServerService NotStarted" and "TimeServers
                // Difference" because a space sorts below 'S' and 's'.
                case EError.eErrorTimeServerInvRespOrUnreachable:
                    strRet = "TimeServer Inv Resp or Unreachable";
                    break;
                case EError.eErrorTimeServerNoValidResponse:
                    strRet = "TimeServer No Valid Response";
                    break;
                case EError.eErrorTimeServerServiceNotStarted:
                    strRet = "TimeServerService NotStarted";
                    break;
                case EError.eErrorTimeServersDifference:
                    strRet = "TimeServers Difference";
                    break;
                case EError.eErrorTimeoutFetchingPaymentRules:
                    strRet = "Timeout fetching PaymentRules";
                    break;
                case EError.eErrorTimeoutOnAction:
                    strRet = "Timeout on action";
                    break;
                // "Too Many Pending Requests" and "Too Much CDRs" precede "TooLarge Drops" and
                // "TooManyCapabilities" because of the space after "Too".
                case EError.eErrorTooManyPendingRequests:
                    strRet = "Too Many Pending Requests";
                    break;
                case EError.eErrorTooMuchCDRs:
                    strRet = "Too Much CDRs";
                    break;
                case EError.eErrorTooLargeDrops:
                    strRet = "TooLarge Drops";
                    break;
                case EError.eErrorTooManyCapabilities:
                    strRet = "TooManyCapabilities";
                    break;
                case EError.eErrorTopUpEvent:
                    strRet = "TopUp Event";
                    break;
                case EError.eErrorTotalCallAvgDurationToLow:
                    strRet = "TotalCallAvgDurationToLow";
                    break;
                case EError.eErrorTrailMessage:
                    strRet = "TrailMessage";
                    break;
                case EError.eErrorTransactionTimeout:
                    strRet = "Transaction Timeout";
                    break;
                case EError.eErrorTransactionTypeNotFound:
                    strRet = "TransactionType not found";
                    break;
                // "Transcoder Down" comes first because 'D' sorts below 'e'. The six following
                // texts use lower-case words such as "error" and "port".
                case EError.eErrorTranscoderDown:
                    strRet = "Transcoder Down";
                    break;
                case EError.eErrorTranscoderError:
                    strRet = "Transcoder error";
                    break;
                // "Transcoder error response" extends "Transcoder error" from the previous case; a
                // StartsWith test on the shorter one matches both.
                case EError.eErrorTranscoderErrorResponse:
                    strRet = "Transcoder error response";
                    break;
                case EError.eErrorTranscoderLogMessageWarning:
                    strRet = "Transcoder log message warning";
                    break;
                case EError.eErrorTranscoderPortDuplex:
                    strRet = "Transcoder port duplex";
                    break;
                case EError.eErrorTranscoderPortLink:
                    strRet = "Transcoder port link";
                    break;
                case EError.eErrorTranscoderPortSpeed:
                    strRet = "Transcoder port speed";
                    break;
                case EError.eErrorTransmissionDelay:
                    strRet = "Transmission delay";
                    break;
                // Four UDP texts end with "UDPStop", which comes after "UDP-other ..." because '-'
                // sorts below 'S'. "UNC transfer" follows since 'D' sorts below 'N'.
                case EError.eErrorUDPSocketError:
                    strRet = "UDP Socket Error";
                    break;
                case EError.eErrorUDPThresholdDetected:
                    strRet = "UDP Threshold detected";
                    break;
                case EError.eErrorUDP_otherThresholdDetected:
                    strRet = "UDP-other Threshold detected";
                    break;
                case EError.eErrorUDPStop:
                    strRet = "UDPStop";
                    break;
                case EError.eErrorUNCTransfer:
                    strRet = "UNC transfer";
                    break;
                // The UPS texts mix failure and recovery states: "Diagnostics Failed" against
                // "Diagnostics Passed", "On Battery", "Sleeping" against "WokeUp", and "Turned
                // Off". Each state is its own member.
                case EError.eErrorUPSBatteryNeedsReplacement:
                    strRet = "UPS Battery Needs Replacement";
                    break;
                case EError.eErrorUPSDiagnosticsFailed:
                    strRet = "UPS Diagnostics Failed";
                    break;
                case EError.eErrorUPSDiagnosticsPassed:
                    strRet = "UPS Diagnostics Passed";
                    break;
                case EError.eErrorUPSDipSwitchChanged:
                    strRet = "UPS Dip Switch Changed";
                    break;
                case EError.eErrorUPSDischarged:
                    strRet = "UPS Discharged";
                    break;
                case EError.eErrorUPSOnBattery:
                    strRet = "UPS On Battery";
                    break;
                case EError.eErrorUPSRebootStarted:
                    strRet = "UPS Reboot Started";
                    break;
                case EError.eErrorUPSSleeping:
                    strRet = "UPS Sleeping";
                    break;
                case EError.eErrorUPSTurnedOff:
                    strRet = "UPS Turned Off";
                    break;
                case EError.eErrorUPSWokeUp:
                    strRet = "UPS WokeUp";
                    break;
                case EError.eErrorUSBConnectionError:
                    strRet = "USB Connection Error";
                    break;
                // "UdpRouterRelease" and "UdpRouterVersion" are joined; they sort after the "USB"
                // text because 'd' follows 'S'.
                case EError.eErrorUdpRouterRelease:
                    strRet = "UdpRouterRelease";
                    break;
                case EError.eErrorUdpRouterVersion:
                    strRet = "UdpRouterVersion";
                    break;
                case EError.eErrorUkashError:
                    strRet = "UkashError";
                    break;
                // The four "Unable to ..." texts use lower-case words after "Unable", which keeps
                // them together and sorted by the verb.
                case EError.eErrorUnableToAttachToProcess:
                    strRet = "Unable to attach to process";
                    break;
                case EError.eErrorUnableToGetTheUptimeOfTheSystem:
                    strRet = "Unable to get the uptime of the system";
                    break;
                case EError.eErrorUnableToStartProcess:
                    strRet = "Unable to start process";
                    break;
                case EError.eErrorUnableToVerifyTheSystemClockTime:
                    strRet = "Unable to verify the system clock time";
                    break;
                case EError.eErrorUnconfigured:
                    strRet = "Unconfigured";
                    break;
                case EError.eErrorUnexpectedError:
                    strRet = "Unexpected Error";
                    break;
                // "Unhandled Enum" is a real member text. It is separate from the default branch
                // below, which produces "Unknown error <n>" for values without a case.
                case EError.eErrorUnhandledEnum:
                    strRet = "Unhandled Enum";
                    break;
                case EError.eErrorUnhandledException:
                    strRet = "Unhandled Exception";
                    break;
                case EError.eErrorUnitStatus:
                    strRet = "Unit Status";
                    break;
                // Several members start with "Unknown " (Configuration, Drops, Flow Alarm) and use
                // a capital after the space. The default branch's "Unknown error" has a lower-case
                // 'e', so code telling a listed member from an unlisted value should not rely on
                // the prefix "Unknown".
                case EError.eErrorUnknownConfiguration:
                    strRet = "Unknown Configuration";
                    break;
                case EError.eErrorUnknownDrops:
                    strRet = "Unknown Drops";
                    break;
                case EError.eErrorUnknownFlowAlarm:
                    strRet = "Unknown Flow Alarm";
                    break;
                case EError.eErrorUnprocessedXMLRequest:
                    strRet = "Unprocessed XML Request";
                    break;
                case EError.eErrorUnrecoverablePaymentEvent:
                    strRet = "Unrecoverable Payment Event";
                    break;
                case EError.eErrorUnsupportedOperator:
                    strRet = "Unsupported Operator";
                    break;
                case EError.eErrorUnsupportedProtocol:
                    strRet = "Unsupported protocol";
                    break;
                // "Update Error" and "Update but config dont update" share "Update ";
                // "UpdateThreadHanging" follows them because a space sorts below 'T'.
                case EError.eErrorUpdateError:
                    strRet = "Update Error";
                    break;
                case EError.eErrorUpdateButConfigDontUpdate:
                    strRet = "Update but config dont update";
                    break;
                case EError.eErrorUpdateThreadHanging:
                    strRet = "UpdateThreadHanging";
                    break;
                case EError.eErrorUserAccountProblem:
                    strRet = "UserAccount Problem";
                    break;
                case EError.eErrorUserServerConnection:
                    strRet = "UserServer Connection";
                    break;
                // "VDF Queue Not Empty" is one of several queue-state texts ("Save Queues Not
                // Empty" under S), each its own member.
                case EError.eErrorVDFQueueNotEmpty:
                    strRet = "VDF Queue Not Empty";
                    break;
                // The text's first word does not come from the member name, so searching the code
                // for the displayed text will not lead to this member by its name.
                case EError.eErrorVSNKSH:
                    strRet = "CYNOTOR KSH";
                    break;
                // "VSNE3 GetID" and "VSNE3 GetID_Part2" are distinguished only by the literal
                // "_Part2" suffix, like the other "_Part2" entries.
                case EError.eErrorVSNE3GetID:
                    strRet = "VSNE3 GetID";
                    break;
                case EError.eErrorVSNE3GetID_Part2:
                    strRet = "VSNE3 GetID_Part2";
                    break;
                case EError.eErrorVersionError:
                    strRet = "Version Error";
                    break;
                // "Virtual Client Dead" and "Remoting Object Dead" are separate "Dead" texts
                // alongside "Kernel dead" and "Station Dead", with differing case on "dead".
                case EError.eErrorVirtualClientDead:
                    strRet = "Virtual Client Dead";
                    break;
                case EError.eErrorVoiceDetached:
                    strRet = "Voice Detached";
                    break;
                // "Voice app. not found" keeps the period after "app"; exact comparisons must
                // include it.
                case EError.eErrorVoiceAppNotFound:
                    strRet = "Voice app. not found";
                    break;
                case EError.eErrorVoicePlayError:
                    strRet = "Voice play Error";
                    break;
                case EError.eErrorVoicePayLoad:
                    strRet = "VoicePayLoad";
                    break;
                case EError.eErrorVoipJunXionConnection:
                    strRet = "Voip JunXion Connection";
                    break;
                case EError.eErrorVolumeError:
                    strRet = "Volume Error";
                    break;
                // "WCF Error" is spaced and sorts before the four joined "WCFConnectionLost..."
                // and "WCFSendFailed" texts.
                case EError.eErrorWCFError:
                    strRet = "WCF Error";
                    break;
                // "WCFConnectionLost" is a prefix of the client and server variants below, so a
                // StartsWith test on it matches all three members.
                case EError.eErrorWCFConnectionLost:
                    strRet = "WCFConnectionLost";
                    break;
                case EError.eErrorWCFConnectionLostClient:
                    strRet = "WCFConnectionLostClient";
                    break;
                case EError.eErrorWCFConnectionLostServer:
                    strRet = "WCFConnectionLostServer";
                    break;
                case EError.eErrorWCFSendFailed:
                    strRet = "WCFSendFailed";
                    break;
                // "Wait For Lan Match" and "Wait For Wan Match" differ by one letter;
                // "WaitingForData" follows them because a space sorts below 'i'.
                case EError.eErrorWaitForLanMatch:
                    strRet = "Wait For Lan Match";
                    break;
                case EError.eErrorWaitForWanMatch:
                    strRet = "Wait For Wan Match";
                    break;
                case EError.eErrorWaitingForData:
                    strRet = "WaitingForData";
                    break;
                case EError.eErrorWalletOneError:
                    strRet = "WalletOne Error";
                    break;
                // The "Wan ..." texts (Count, Disabled, Test) are separate members; "All Wans
                // Full" and "No Wan Quality Activity" appear under other letters.
                case EError.eErrorWanCount:
                    strRet = "Wan Count";
                    break;
                case EError.eErrorWanDisabled:
                    strRet = "Wan Disabled";
                    break;
                case EError.eErrorWanTest:
                    strRet = "Wan Test";
                    break;
                case EError.eErrorWatchdogFcr:
                    strRet = "Watchdog Fcr";
                    break;
                case EError.eErrorWatchdogTimeout:
                    strRet = "Watchdog Timeout";
                    break;
                // "Web Request Error" precedes "WebMoneyError" and the "WebProxy" texts because of
                // the space. "Redundant Web Request Error" under R is a separate member.
                case EError.eErrorWebRequestError:
                    strRet = "Web Request Error";
                    break;
                case EError.eErrorWebMoneyError:
                    strRet = "WebMoneyError";
                    break;
                // "WebProxy Problem" and "WebProxy Timeout" are spaced, while "WebProxyError" in
                // the third case down is joined. "No WebProxy Found" is a fourth proxy text
                // elsewhere.
                case EError.eErrorWebProxyProblem:
                    strRet = "WebProxy Problem";
                    break;
                case EError.eErrorWebProxyTimeout:
                    strRet = "WebProxy Timeout";
                    break;
                case EError.eErrorWebProxyError:
                    strRet = "WebProxyError";
                    break;
                case EError.eErrorWebsiteOffline:
                    strRet = "Website Offline";
                    break;
                // "WorkerObjects Error" and "WriteFile Error" place the space before "Error", like
                // "DeleteFile Error" and "OpenFile Error".
                case EError.eErrorWorkerObjectsError:
                    strRet = "WorkerObjects Error";
                    break;
                case EError.eErrorWriteFileError:
                    strRet = "WriteFile Error";
                    break;
                case EError.eErrorWrongTspAppVersion:
                    strRet = "Wrong TspApp version";
                    break;
                // "XML Parse Exception" precedes "Xml Configuration" because 'M' sorts below 'm'.
                case EError.eErrorXMLParseException:
                    strRet = "XML Parse Exception";
                    break;
                case EError.eErrorXmlConfiguration:
                    strRet = "Xml Configuration";
                    break;
                // "ZL-voip Threshold detected" comes first because '-' sorts below 'V' and 'v'.
                // "ZLVoip Error" precedes "ZLvoip Connect Error" because 'V' sorts below 'v'.
                case EError.eErrorZL_voipThresholdDetected:
                    strRet = "ZL-voip Threshold detected";
                    break;
                case EError.eErrorZLVoipError:
                    strRet = "ZLVoip Error";
                    break;
                case EError.eErrorZLvoipConnectError:
                    strRet = "ZLvoip Connect Error";
                    break;
                // From here the texts start with a lower-case letter even though the member names
                // are capitalized (eErrorBaseFanFailure gives "base Fan Failure"). Lower-case
                // letters sort after every capital, so this group sits last. Display code that
                // expects a leading capital has to handle these.
                case EError.eErrorBaseFanFailure:
                    strRet = "base Fan Failure";
                    break;
                // The "cannot ..." texts pair DB2 and FRD variants of the same operation (Open,
                // Ping, Read Config, Retrieve Record, Insert Record). Each variant is a separate
                // member.
                case EError.eErrorCannotConnectDB2Alias:
                    strRet = "cannot Connect DB2 Alias";
                    break;
                case EError.eErrorCannotConnectDB2Server:
                    strRet = "cannot Connect DB2 Server";
                    break;
                case EError.eErrorCannotDeleteDB2Record:
                    strRet = "cannot Delete DB2 Record";
                    break;
                // The text repeats "Delete" twice and joins "DeleteFCRRecord" in the next case;
                // each wording is returned exactly as written.
                case EError.eErrorCannotDeleteAfterDeleteFRDRecord:
                    strRet = "cannot Delete after Delete FRD Record";
                    break;
                case EError.eErrorCannotDeleteFCRRecord:
                    strRet = "cannot DeleteFCRRecord";
                    break;
                case EError.eErrorCannotInsertDB2Record:
                    strRet = "cannot Insert DB2 Record";
                    break;
                case EError.eErrorCannotInsertFRDRecord:
                    strRet = "cannot Insert FRD Record";
                    break;
                case EError.eErrorCannotOpenDB2:
                    strRet = "cannot Open DB2";
                    break;
                case EError.eErrorCannotOpenFRD:
                    strRet = "cannot Open FRD";
                    break;
                case EError.eErrorCannotPingDB2:
                    strRet = "cannot Ping DB2";
                    break;
                case EError.eErrorCannotPingFRD:
                    strRet = "cannot Ping FRD";
                    break;
                case EError.eErrorCannotReadDB2Config:
                    strRet = "cannot Read DB2 Config";
                    break;
                case EError.eErrorCannotReadFRDConfig:
                    strRet = "cannot Read FRD Config";
                    break;
                case EError.eErrorCannotRetrieveDB2Record:
                    strRet = "cannot Retrieve DB2 Record";
                    break;
                case EError.eErrorCannotRetrieveFRDRecord:
                    strRet = "cannot Retrieve FRD Record";
                    break;
                // "config Files Missing" is lower-case, unlike the many
                // "Config..."/"Configuration..." texts near the top; it is a separate member.
                case EError.eErrorConfigFilesMissing:
                    strRet = "config Files Missing";
                    break;
                // The text starts with a lower-case verb; "Invalid DB2 Statement" and "Query
                // Error" are separate members about queries.
                case EError.eErrorExecuteDB2Query:
                    strRet = "execute DB2 Query";
                    break;
                case EError.eErrorPiet:
                    strRet = "piet";
                    break;
                // The text inserts periods between words that the member name runs together. Since
                // switch matching ignores position, this entry's place after the "p" text has no
                // effect on any result.
                case EError.eErrorVsnngframeworkinit:
                    strRet = "cynotor.ng.framework.init";
                    break;

                // Reached for any value matching none of the listed members, including any value
                // cast to EError from an integer. For example, a value of 5000 with no case above
                // gives "Unknown error 5000". String.Format formats the number with the current
                // culture, which decides the negative sign for a value such as -1.
                default:
                    strRet = String.Format("Unknown error {0}", (int)eError);
                    break;
            }
            // The method has a single exit. The result is never null, since every branch assigns
            // either a non-null literal or the formatted fallback text.
            return strRet;
        }
	}
}
