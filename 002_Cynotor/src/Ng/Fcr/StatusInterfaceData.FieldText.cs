/*
 * Maps each value of the nested EField enumeration of StatusInterfaceData to a fixed,
 * human-readable label through one large switch statement in a single ToString overload. The
 * mapping reads no instance state, keeps no cache and has no side effects, so the result depends
 * only on the argument. The labels cannot be computed from the member names, because spacing,
 * casing, abbreviations and punctuation vary from entry to entry, which makes this switch the only
 * place the text is defined. A value without a case gets a generic text that holds its numeric
 * value, and no exception is raised.
 */
using System;
using System.Collections.Generic;

namespace Cynotor.Ng.Fcr
{
  #pragma warning disable 1591

  public partial class StatusInterfaceData
  {


    /// <summary>
    /// This overloads the inherited parameterless ToString rather than overriding it, so calling
    /// ToString() with no argument never reaches this table. For any input exactly one branch runs,
    /// and it returns either a string literal or the formatted fallback, so the method never
    /// returns null.
    /// </summary>
    public string
    ToString(StatusInterfaceData.EField eField)
    {
      // C# requires every case constant in one switch to be distinct, so two EField members that
      // share a numeric value cannot both be listed here, and the build fails if they are. The
      // cases are mostly arranged by ordinal comparison of the returned label, with uppercase
      // before lowercase, which tells you where a new entry belongs.
      switch (eField)
      {
        // This label sorts first because the period in "A. Process" (character code 46) is lower
        // than any letter, so it comes before "AccountName". The member name drops the period and
        // the space, one of many places where the label cannot be rebuilt from the identifier.
        case EField.eFieldAProcess:
          return "A. Process";
        // Here the label is the member name without the eField prefix and with no spaces added,
        // while neighbours such as "Action ID" insert a space. No rule relates the two forms, so
        // each new member needs its text written out explicitly.
        case EField.eFieldAccountName:
          return "AccountName";
        case EField.eFieldAccountType:
          return "AccountType";
        // This shows the ordinal order at work: "Action" is a prefix of the next entries and comes
        // first. "Action ID" and "Action Name" follow, ahead of "ActionRequired", because a space
        // (code 32) is lower than the uppercase R.
        case EField.eFieldAction:
          return "Action";
        case EField.eFieldActionID:
          return "Action ID";
        case EField.eFieldActionName:
          return "Action Name";
        case EField.eFieldActionRequired:
          return "ActionRequired";
        case EField.eFieldActualValue:
          return "Actual Value";
        case EField.eFieldAdapter:
          return "Adapter";
        case EField.eFieldAdditionalInfo1:
          return "Additional Info 1";
        case EField.eFieldAdditionalInfo2:
          return "Additional Info 2";
        case EField.eFieldAdditionalInfo3:
          return "Additional Info 3";
        case EField.eFieldAdditionalInfo4:
          return "Additional Info 4";
        case EField.eFieldAdditionalInfo5:
          return "Additional Info 5";
        case EField.eFieldAddress:
          return "Address";
        case EField.eFieldAlarmIndicationSignal:
          return "Alarm Indication Signal";
        case EField.eFieldAlarmThreshold:
          return "Alarm Threshold";
        // This label comes after "Alarm Threshold" even though D comes before T in the alphabet.
        // Ordinal comparison looks at the character after "Alarm", and a space sorts below an
        // uppercase D.
        case EField.eFieldAlarmDescription:
          return "AlarmDescription";
        case EField.eFieldAlarmName:
          return "AlarmName";
        // "Alarmclass" follows "AlarmName" because uppercase letters have lower codes than
        // lowercase ones. The same rule puts "CMS Server" and "CRC errors" ahead of "CacheName"
        // further down.
        case EField.eFieldAlarmclass:
          return "Alarmclass";
        case EField.eFieldAlarmclassName:
          return "Alarmclass Name";
        case EField.eFieldAmount:
          return "Amount";
        case EField.eFieldAnr:
          return "Anr";
        // "App Type" has a space and comes before "AppName", which has none, because the space is
        // lower than the uppercase N.
        case EField.eFieldAppType:
          return "App Type";
        case EField.eFieldAppName:
          return "AppName";
        case EField.eFieldArchivePath:
          return "Archive Path";
        case EField.eFieldAttemps:
          return "Attemps";
        case EField.eFieldAvailability:
          return "Availability";
        case EField.eFieldAvailableConnections:
          return "Available Connections";
        case EField.eFieldAverageProcessingTime:
          return "Average Processing Time";
        // Digits inside labels are kept as written. "B1 Errors" comes after "Average Processing
        // Time" by its first character, and before "BatteryStatus" because the digit 1 is lower
        // than the letter a.
        case EField.eFieldB1Errors:
          return "B1 Errors";
        case EField.eFieldBatteryStatus:
          return "BatteryStatus";
        case EField.eFieldBipolarViolations:
          return "Bipolar Violations";
        case EField.eFieldBnr:
          return "Bnr";
        case EField.eFieldBoard:
          return "Board";
        case EField.eFieldBoardNumber:
          return "Board Number";
        // The second word is lowercase here, unlike "Board Number" just above. String equality in
        // .NET is case-sensitive by default, so any comparison against these labels must use the
        // exact casing returned.
        case EField.eFieldBoardType:
          return "Board type";
        case EField.eFieldBody:
          return "Body";
        case EField.eFieldBookTime:
          return "Book Time";
        case EField.eFieldBrandNumber:
          return "BrandNumber";
        case EField.eFieldBuildVersion:
          return "Build Version";
        case EField.eFieldCMSServer:
          return "CMS Server";
        case EField.eFieldCRCErrors:
          return "CRC errors";
        case EField.eFieldCacheName:
          return "CacheName";
        case EField.eFieldCacheVersion:
          return "CacheVersion";
        // The abbreviation keeps its period in the label, while the identifier, which cannot
        // contain a period, just runs the words together.
        case EField.eFieldCalcPercentage:
          return "Calc. percentage";
        case EField.eFieldCallWindow:
          return "Call Window";
        case EField.eFieldCalls:
          return "Calls";
        // GGD is uppercase in both the identifier and the label. The inbound and outbound pair
        // recurs later as "GGD inbound", "GGD outbound" and the matching threshold entries.
        case EField.eFieldCallsGGDInbound:
          return "Calls GGD inbound";
        case EField.eFieldCallsGGDOutbound:
          return "Calls GGD outbound";
        case EField.eFieldCallsThisHour:
          return "Calls this hour";
        // "Calls this hour prev week" comes after "Calls this hour" because the shorter string is
        // a prefix of the longer one, and ordinal comparison ranks a prefix first.
        case EField.eFieldCallsThisHourPrevWeek:
          return "Calls this hour prev week";
        case EField.eFieldCallsWithError:
          return "Calls with Error";
        case EField.eFieldCannotStartReason:
          return "Cannot Start Reason";
        case EField.eFieldCapability:
          return "Capability";
        case EField.eFieldCarrier:
          return "Carrier";
        case EField.eFieldCarrierName:
          return "Carrier Name";
        case EField.eFieldCarrierNumber:
          return "Carrier Number";
        case EField.eFieldCashierID:
          return "Cashier ID";
        case EField.eFieldCategory:
          return "Category";
        case EField.eFieldChannel:
          return "Channel";
        case EField.eFieldChannelsInUse:
          return "ChannelsInUse";
        // "Cics OOS" keeps the uppercase OOS abbreviation from the identifier, and "Links OOS"
        // later follows the same form. The matching totals appear near the end as "Total cics" and
        // "Total links", with lowercase second words.
        case EField.eFieldCicsOOS:
          return "Cics OOS";
        case EField.eFieldCircuitMap:
          return "Circuit map";
        case EField.eFieldClientInfo:
          return "ClientInfo";
        case EField.eFieldClientInfoId:
          return "ClientInfoId";
        case EField.eFieldCodingType:
          return "Coding Type";
        case EField.eFieldCompanyId:
          return "CompanyId";
        case EField.eFieldCompanyName:
          return "CompanyName";
        case EField.eFieldComputerName:
          return "ComputerName";
        case EField.eFieldConcerningProcess:
          return "Concerning Process";
        case EField.eFieldConcerningServer:
          return "Concerning Server";
        case EField.eFieldConcerningWan:
          return "Concerning Wan";
        case EField.eFieldConfiguration:
          return "Configuration";
        case EField.eFieldConfigurationBindingClass:
          return "Configuration BindingClass";
        case EField.eFieldConfigurationKey:
          return "Configuration Key";
        case EField.eFieldConfiguredChannels:
          return "ConfiguredChannels";
        // The Inb and Outb suffixes of the identifiers become "inb." and "outb." with a trailing
        // period. The connected, failed and refused call counts and percentages all follow this
        // four-entry pattern.
        case EField.eFieldConnectedCallsInb:
          return "Connected calls inb.";
        case EField.eFieldConnectedCallsOutb:
          return "Connected calls outb.";
        case EField.eFieldConnectedPercInb:
          return "Connected perc. inb.";
        case EField.eFieldConnectedPercOutb:
          return "Connected perc. outb.";
        case EField.eFieldConnectionFailed:
          return "Connection Failed";
        case EField.eFieldConnectionName:
          return "Connection Name";
        case EField.eFieldConnectionString:
          return "Connection String";
        case EField.eFieldConnectionType:
          return "Connection type";
        case EField.eFieldConnectionId:
          return "ConnectionId";
        case EField.eFieldContext:
          return "Context";
        case EField.eFieldContractCurrency:
          return "Contract Currency";
        case EField.eFieldContractId:
          return "ContractId";
        case EField.eFieldCount:
          return "Count";
        // A number that is part of a name, such as 34 here, stays as digits in the label. The same
        // number appears again in "Ignore release 34".
        case EField.eFieldCountRelease34:
          return "Count release 34";
        case EField.eFieldCountry:
          return "Country";
        case EField.eFieldCpuInfo:
          return "Cpu info";
        case EField.eFieldCpuPercentage:
          return "Cpu percentage";
        case EField.eFieldCrash:
          return "Crash";
        case EField.eFieldCurrency:
          return "Currency";
        case EField.eFieldCurrentDelay:
          return "Current Delay";
        case EField.eFieldCurrentQueuesize:
          return "Current Queuesize";
        case EField.eFieldCurrentRate:
          return "Current Rate";
        case EField.eFieldCurrentState:
          return "Current State";
        case EField.eFieldCurrentTraffic:
          return "Current Traffic";
        case EField.eFieldCustomerNumber:
          return "Customer Number";
        case EField.eFieldCustomerNr:
          return "CustomerNr";
        case EField.eFieldDB2SaveProblemDetails:
          return "DB2 Save Problem Details";
        case EField.eFieldDLL:
          return "DLL";
        case EField.eFieldDNS:
          return "DNS";
        case EField.eFieldDPC:
          return "DPC";
        // "DPC" is followed by "DPC Idx" and "DPC Name", and the same trio appears later for OPC,
        // so the wording of the two groups stays parallel.
        case EField.eFieldDPCIdx:
          return "DPC Idx";
        case EField.eFieldDPCName:
          return "DPC Name";
        case EField.eFieldDataAction:
          return "Data Action";
        case EField.eFieldDataTrafficThreshold:
          return "DataTrafficThreshold";
        case EField.eFieldDatabaseID:
          return "Database ID";
        case EField.eFieldDatasource:
          return "Datasource";
        case EField.eFieldDate:
          return "Date";
        // Every Dbs label starts with "Dbs" and a space, so the group stays in one block. It comes
        // after "Date" because a is lower than b, and before "Ddi" because b is lower than d.
        case EField.eFieldDbsAction:
          return "Dbs Action";
        case EField.eFieldDbsAlias:
          return "Dbs Alias";
        case EField.eFieldDbsError:
          return "Dbs Error";
        case EField.eFieldDbsExecute:
          return "Dbs Execute";
        case EField.eFieldDbsFetch:
          return "Dbs Fetch";
        case EField.eFieldDbsPassword:
          return "Dbs Password";
        case EField.eFieldDbsPoolName:
          return "Dbs PoolName";
        case EField.eFieldDbsProblemDescription:
          return "Dbs Problem Description";
        case EField.eFieldDbsProblemKey:
          return "Dbs Problem Key";
        case EField.eFieldDbsProblemTable:
          return "Dbs Problem Table";
        case EField.eFieldDbsStatement:
          return "Dbs Statement";
        case EField.eFieldDbsTableProblemDescription:
          return "Dbs Table Problem Description";
        case EField.eFieldDbsType:
          return "Dbs Type";
        case EField.eFieldDbsUser:
          return "Dbs User";
        case EField.eFieldDdi:
          return "Ddi";
        case EField.eFieldDecoder:
          return "Decoder";
        case EField.eFieldDelay:
          return "Delay";
        case EField.eFieldDelayPercentage:
          return "Delay Percentage";
        case EField.eFieldDelta:
          return "Delta";
        // The words after "Delta " are kept run together, exactly as in the identifier. Only the
        // space after the first word is added.
        case EField.eFieldDeltaBandWidthIn:
          return "Delta BandWidthIn";
        case EField.eFieldDeltaBandWidthOut:
          return "Delta BandWidthOut";
        case EField.eFieldDependeciesProblem:
          return "DependeciesProblem";
        case EField.eFieldDependeciesProblemDescription:
          return "DependeciesProblemDescription";
        case EField.eFieldDependencyName:
          return "DependencyName";
        case EField.eFieldDescription:
          return "Description";
        case EField.eFieldDestination:
          return "Destination";
        // "Destination MAC address" comes before "DestinationAddress" because the space after
        // Destination sorts below the uppercase A. The Rx and Tx address and port entries that
        // follow have no spaces at all, and the Source entries later mirror this whole group.
        case EField.eFieldDestinationMACAddress:
          return "Destination MAC address";
        case EField.eFieldDestinationAddress:
          return "DestinationAddress";
        case EField.eFieldDestinationPort:
          return "DestinationPort";
        case EField.eFieldDestinationRxAddress:
          return "DestinationRxAddress";
        case EField.eFieldDestinationRxPort:
          return "DestinationRxPort";
        case EField.eFieldDestinationTxAddress:
          return "DestinationTxAddress";
        case EField.eFieldDestinationTxPort:
          return "DestinationTxPort";
        case EField.eFieldDetails:
          return "Details";
        case EField.eFieldDevice:
          return "Device";
        case EField.eFieldDifference:
          return "Difference";
        case EField.eFieldDirection:
          return "Direction";
        case EField.eFieldDirectory:
          return "Directory";
        case EField.eFieldDisposable:
          return "Disposable";
        case EField.eFieldDomainName:
          return "Domain Name";
        case EField.eFieldDriveLetter:
          return "DriveLetter";
        case EField.eFieldDroppedPackets:
          return "Dropped packets";
        case EField.eFieldDumpCacheFile:
          return "DumpCacheFile";
        case EField.eFieldDuplicateNode:
          return "DuplicateNode";
        case EField.eFieldDuration:
          return "Duration";
        // "E1" and "E1 Number" come before the "End ..." labels because the digit 1 is lower than
        // the letter n.
        case EField.eFieldE1:
          return "E1";
        case EField.eFieldE1Number:
          return "E1 Number";
        case EField.eFieldEndAlarmPaymentType:
          return "End Alarm Payment Type";
        case EField.eFieldEndCircuitNr:
          return "End circuit nr";
        case EField.eFieldEndCacheFile:
          return "EndCacheFile";
        case EField.eFieldEndPointUri:
          return "EndPoint Uri";
        case EField.eFieldEndPointName:
          return "EndPointName";
        case EField.eFieldEndTime:
          return "EndTime";
        case EField.eFieldEnterpriceAndTrapID:
          return "Enterprice and Trap ID";
        case EField.eFieldError:
          return "Error";
        case EField.eFieldErrorMsg:
          return "Error Msg";
        case EField.eFieldErrorName:
          return "Error Name";
        case EField.eFieldErrorNumber:
          return "Error Number";
        case EField.eFieldErrorState:
          return "Error State";
        case EField.eFieldErrorString:
          return "Error String";
        case EField.eFieldErrorDescription:
          return "Error description";
        case EField.eFieldErrorOpenDatabase:
          return "Error open database";
        case EField.eFieldErrorSavingData:
          return "Error saving data";
        // "Error server 1" and "Error server 2" keep their numbers as suffixes. Both come after
        // "Error saving data" because "se" follows "sa".
        case EField.eFieldErrorServer1:
          return "Error server 1";
        case EField.eFieldErrorServer2:
          return "Error server 2";
        case EField.eFieldErrorID:
          return "ErrorID";
        case EField.eFieldErrorNr:
          return "ErrorNr";
        case EField.eFieldEventID:
          return "Event ID";
        case EField.eFieldEventIdentifier:
          return "Event Identifier";
        case EField.eFieldEventType:
          return "Event Type";
        case EField.eFieldEventInstanceId:
          return "EventInstanceId";
        case EField.eFieldException:
          return "Exception";
        case EField.eFieldExecutable:
          return "Executable";
        case EField.eFieldExitcode:
          return "Exitcode";
        case EField.eFieldFabricName:
          return "Fabric Name";
        case EField.eFieldFailedCallsInb:
          return "Failed calls inb.";
        case EField.eFieldFailedCallsOutb:
          return "Failed calls outb.";
        case EField.eFieldFailedPercInb:
          return "Failed perc. inb.";
        case EField.eFieldFailedPercOutb:
          return "Failed perc. outb.";
        case EField.eFieldFieldQueueSize:
          return "Field Queue Size";
        // "File Name" comes before "FileCheck Timeout" because the space after File is lower than
        // the uppercase C.
        case EField.eFieldFileName:
          return "File Name";
        case EField.eFieldFileCheckTimeout:
          return "FileCheck Timeout";
        case EField.eFieldFilesCount:
          return "Files Count";
        case EField.eFieldFirstErrorOccurence:
          return "First Error Occurence";
        case EField.eFieldFlowGuid:
          return "Flow Guid";
        case EField.eFieldFlowProblem1:
          return "Flow Problem 1";
        // "Flow Problem 10" sits between 1 and 2 because the labels are compared as text, not as
        // numbers. After the shared "Flow Problem 1", the extra "0" puts it after the shorter
        // label, and "10" comes before "2" because the character 1 is lower than 2.
        case EField.eFieldFlowProblem10:
          return "Flow Problem 10";
        case EField.eFieldFlowProblem2:
          return "Flow Problem 2";
        case EField.eFieldFlowProblem3:
          return "Flow Problem 3";
        case EField.eFieldFlowProblem4:
          return "Flow Problem 4";
        case EField.eFieldFlowProblem5:
          return "Flow Problem 5";
        case EField.eFieldFlowProblem6:
          return "Flow Problem 6";
        case EField.eFieldFlowProblem7:
          return "Flow Problem 7";
        case EField.eFieldFlowProblem8:
          return "Flow Problem 8";
        case EField.eFieldFlowProblem9:
          return "Flow Problem 9";
        case EField.eFieldFlowType:
          return "Flow Type";
        // The identifier writes the parentheses and period of "For (sec.)" as underscores, because
        // none of those characters is allowed in a C# name. "Min. Traffic (setpoint)" is handled
        // the same way further down.
        case EField.eFieldFor_sec_:
          return "For (sec.)";
        case EField.eFieldFormat:
          return "Format";
        case EField.eFieldForwardClientName:
          return "Forward ClientName";
        case EField.eFieldFrameErrors:
          return "Frame Errors";
        case EField.eFieldFrequency:
          return "Frequency";
        case EField.eFieldFromFile:
          return "From File";
        case EField.eFieldFunctionCall:
          return "FunctionCall";
        case EField.eFieldGBLFile:
          return "GBL File";
        case EField.eFieldGBLPath:
          return "GBL Path";
        case EField.eFieldGGD:
          return "GGD";
        case EField.eFieldGGDInbound:
          return "GGD inbound";
        case EField.eFieldGGDOutbound:
          return "GGD outbound";
        case EField.eFieldGateWayIpaddress:
          return "GateWayIpaddress";
        // This label is the one above it with " Long" appended, and the identifier differs the
        // same way.
        case EField.eFieldGateWayIpaddressLong:
          return "GateWayIpaddress Long";
        case EField.eFieldGeneralDescription:
          return "General description";
        case EField.eFieldGeoNumber:
          return "Geo Number";
        case EField.eFieldGraphActualValue:
          return "GraphActualValue";
        case EField.eFieldGraphCategory:
          return "GraphCategory";
        case EField.eFieldGraphId:
          return "GraphId";
        case EField.eFieldGraphIdentifier:
          return "GraphIdentifier";
        case EField.eFieldGraphName:
          return "GraphName";
        case EField.eFieldGraphThreshold:
          return "GraphThreshold";
        case EField.eFieldGraphUtcInterval:
          return "GraphUtcInterval";
        case EField.eFieldHandle:
          return "Handle";
        case EField.eFieldHandleCMSCall:
          return "Handle CMS Call";
        case EField.eFieldHandleCall:
          return "Handle Call";
        case EField.eFieldHandlerType:
          return "Handler type";
        // The five history entries write the day count as digits, with the singular "day" only for
        // 1. "History Today" comes after them because digits sort below the letter T.
        case EField.eFieldHistory1DayAgo:
          return "History 1 day ago";
        case EField.eFieldHistory2DaysAgo:
          return "History 2 days ago";
        case EField.eFieldHistory3DaysAgo:
          return "History 3 days ago";
        case EField.eFieldHistory4DaysAgo:
          return "History 4 days ago";
        case EField.eFieldHistory5DaysAgo:
          return "History 5 days ago";
        case EField.eFieldHistoryToday:
          return "History Today";
        case EField.eFieldHostname:
          return "Hostname";
        case EField.eFieldHour:
          return "Hour";
        // A worked case of ordinal order: "ID" is a prefix of the next two labels and comes first.
        // "ID Raw" then comes before "IDeal Error Action" because the space is lower than the
        // lowercase e.
        case EField.eFieldID:
          return "ID";
        case EField.eFieldIDRaw:
          return "ID Raw";
        case EField.eFieldIDealErrorAction:
          return "IDeal Error Action";
        case EField.eFieldIDealErrorCode:
          return "IDeal Error Code";
        case EField.eFieldIDealErrorDescription:
          return "IDeal Error Description";
        case EField.eFieldIgnoreRelease34:
          return "Ignore release 34";
        // These two table-comparison labels keep an underscore inside the text, copied from the
        // identifier. They differ only in which table name comes first, so check both when editing
        // either one.
        case EField.eFieldInFcrTableAndNotInFcr_Id:
          return "In Fcr table and not in Fcr_Id";
        case EField.eFieldInFcr_IdTableAndNotInFcr:
          return "In Fcr_Id Table and not in Fcr";
        case EField.eFieldInfo1:
          return "Info 1";
        case EField.eFieldInformationElement:
          return "InformationElement";
        case EField.eFieldInnerErrors:
          return "Inner Errors";
        case EField.eFieldInput:
          return "Input";
        case EField.eFieldInputTable:
          return "Input Table";
        case EField.eFieldInspInstance:
          return "InspInstance";
        case EField.eFieldInstance:
          return "Instance";
        case EField.eFieldInterconnectName:
          return "InterconnectName";
        case EField.eFieldInterface:
          return "Interface";
        case EField.eFieldInvalidHandle:
          return "Invalid Handle";
        case EField.eFieldIpAddress:
          return "IpAddress";
        case EField.eFieldIpEngine:
          return "IpEngine";
        case EField.eFieldItemId:
          return "Item Id";
        case EField.eFieldItemInvolved:
          return "Item Involved";
        case EField.eFieldItemType:
          return "Item Type";
        case EField.eFieldLabelName:
          return "Label Name";
        case EField.eFieldLastConnection:
          return "Last connection";
        // "LastPoll" comes after "Last connection" because the space in the earlier label sorts
        // below the uppercase P.
        case EField.eFieldLastPoll:
          return "LastPoll";
        case EField.eFieldLastSeenTime:
          return "LastSeenTime";
        case EField.eFieldLibName:
          return "LibName";
        case EField.eFieldLibVersion:
          return "LibVersion";
        case EField.eFieldLifeTimeSec:
          return "LifeTimeSec";
        case EField.eFieldLimitType:
          return "Limit Type";
        case EField.eFieldLine:
          return "Line";
        case EField.eFieldLinkName:
          return "Link Name";
        case EField.eFieldLinkSetNr:
          return "Link set nr";
        case EField.eFieldLinksOOS:
          return "Links OOS";
        case EField.eFieldLoadBalancerIp:
          return "LoadBalancerIp";
        case EField.eFieldLoadBalancerName:
          return "LoadBalancerName";
        case EField.eFieldLocalCurrency:
          return "Local Currency";
        case EField.eFieldLocationName:
          return "Location Name";
        case EField.eFieldLockedBy:
          return "Locked by";
        case EField.eFieldLockedFrom:
          return "Locked from";
        case EField.eFieldLongestDelay:
          return "Longest Delay";
        case EField.eFieldLongestProcessingTime:
          return "Longest Processing Time";
        case EField.eFieldLossOfFrame:
          return "Loss of Frame";
        case EField.eFieldLossOfMultiFrame:
          return "Loss of MultiFrame";
        case EField.eFieldLossOfSignal:
          return "Loss of Signal";
        case EField.eFieldLostConnection:
          return "Lost connection";
        case EField.eFieldMQdestination:
          return "MQdestination";
        case EField.eFieldMailAddress:
          return "Mail Address";
        case EField.eFieldMailAlreadySendBySR:
          return "Mail Already Send by SR";
        case EField.eFieldMailsInQueue:
          return "Mails in queue";
        case EField.eFieldMajorVersion:
          return "Major Version";
        case EField.eFieldMasterName:
          return "Master Name";
        // The "Max." labels carry a period and come before "MaxDelay", because the period is lower
        // than the uppercase D.
        case EField.eFieldMaxAvailableThreads:
          return "Max. Available Threads";
        case EField.eFieldMaxRate:
          return "Max. Rate";
        case EField.eFieldMaxTotalTraffic:
          return "Max. Total Traffic";
        case EField.eFieldMaxValue:
          return "Max. Value";
        case EField.eFieldMaxDelay:
          return "MaxDelay";
        // The returned text has two spaces after "Measured". Because a space is lower than r, that
        // second space puts it before "Measured response time", and any exact-text comparison must
        // include both spaces.
        case EField.eFieldMeasuredTimeDifferenceServerTime:
          return "Measured  time difference server time";
        case EField.eFieldMeasuredResponseTime:
          return "Measured response time";
        case EField.eFieldMeasuredTimeDifferenceLocalTime:
          return "Measured time difference local time";
        case EField.eFieldMemory:
          return "Memory";
        case EField.eFieldMemoryThreshold:
          return "MemoryThreshold";
        case EField.eFieldMemoryUsage:
          return "MemoryUsage";
        case EField.eFieldMerchantId:
          return "MerchantId";
        case EField.eFieldMessage:
          return "Message";
        case EField.eFieldMessageQueueErrorDescription:
          return "Message Queue Error Description";
        case EField.eFieldMessageQueueName:
          return "Message Queue Name";
        case EField.eFieldMessageType:
          return "Message Type";
        case EField.eFieldMessageQueueType:
          return "MessageQueue Type";
        case EField.eFieldMessageQueueConfigurationInvolved:
          return "MessageQueue configuration involved";
        // As with "For (sec.)", the identifier writes the period and the parentheses as
        // underscores, so the label has to be written out here.
        case EField.eFieldMinTraffic_setpoint_:
          return "Min. Traffic (setpoint)";
        case EField.eFieldMinimumCalls:
          return "Minimum Calls";
        case EField.eFieldMinorVersion:
          return "Minor Version";
        case EField.eFieldMirrorName:
          return "MirrorName";
        case EField.eFieldMirrorPoolName:
          return "MirrorPoolName";
        case EField.eFieldMirrorQueueName:
          return "MirrorQueueName";
        case EField.eFieldMissingConnections:
          return "Missing Connections";
        case EField.eFieldMissingServiceDLL:
          return "Missing ServiceDLL";
        case EField.eFieldMode:
          return "Mode";
        case EField.eFieldModeInConfig:
          return "Mode in Config";
        case EField.eFieldModel:
          return "Model";
        case EField.eFieldModelID:
          return "ModelID";
        case EField.eFieldModule:
          return "Module";
        case EField.eFieldModuleInfo:
          return "Module Info";
        case EField.eFieldName:
          return "Name";
        case EField.eFieldNamedPipeServer:
          return "Named Pipe Server";
        case EField.eFieldNetAdapter:
          return "Net Adapter";
        case EField.eFieldNetShare:
          return "Net Share";
        case EField.eFieldNetworkSide:
          return "Network Side";
        case EField.eFieldNewAmount:
          return "New Amount";
        case EField.eFieldNewFileName:
          return "New File Name";
        case EField.eFieldNewOutPayment:
          return "New OutPayment";
        // "No Response" with a space comes first among the No labels.
        // "NoSuitableSslCertificateFound" comes before "NocallMinute" because the uppercase S is
        // lower than the lowercase c.
        case EField.eFieldNoResponse:
          return "No Response";
        case EField.eFieldNoWanQualityActivityDescription:
          return "No Wan Quality Activity Description";
        case EField.eFieldNoSuitableSslCertificateFound:
          return "NoSuitableSslCertificateFound";
        case EField.eFieldNocallMinute:
          return "NocallMinute";
        case EField.eFieldNode:
          return "Node";
        case EField.eFieldNodeName:
          return "Node Name";
        case EField.eFieldNodeNumber:
          return "Node number";
        case EField.eFieldNormalDelay:
          return "Normal Delay";
        case EField.eFieldNotificationIdentifier:
          return "Notification Identifier";
        case EField.eFieldNrOfConnectedDTCs:
          return "Nr Of Connected DTCs";
        case EField.eFieldNrOfPendingRequests:
          return "Nr Of Pending Requests";
        case EField.eFieldNrOfClients:
          return "Nr of Clients";
        // "OK" comes before "OPC" because K is lower than P. The OPC trio mirrors the DPC labels
        // earlier.
        case EField.eFieldOK:
          return "OK";
        case EField.eFieldOPC:
          return "OPC";
        case EField.eFieldOPCIdx:
          return "OPC Idx";
        case EField.eFieldOPCName:
          return "OPC Name";
        case EField.eFieldOldAmount:
          return "Old Amount";
        case EField.eFieldOldOutPayment:
          return "Old OutPayment";
        case EField.eFieldOperatorID:
          return "Operator ID";
        case EField.eFieldOperatorString:
          return "Operator String";
        case EField.eFieldOrderNumber:
          return "Order Number";
        case EField.eFieldOrderTime:
          return "Order Time";
        case EField.eFieldOutOfFrame:
          return "Out of Frame";
        // "OutPaymentGuardPercentage" comes before "Output" because the uppercase P is lower than
        // the lowercase p that follows "Out" in the shorter word.
        case EField.eFieldOutPaymentGuardPercentage:
          return "OutPaymentGuardPercentage";
        case EField.eFieldOutput:
          return "Output";
        case EField.eFieldOutservicePercentage:
          return "Outservice Percentage";
        case EField.eFieldOutstandingProcedureCalls:
          return "Outstanding Procedure Calls";
        case EField.eFieldPacketLength:
          return "PacketLength";
        case EField.eFieldPacketsIn:
          return "Packets In";
        case EField.eFieldPacketsOut:
          return "Packets Out";
        case EField.eFieldParentType:
          return "ParentType";
        case EField.eFieldPartition:
          return "Partition";
        case EField.eFieldPartitionSize:
          return "PartitionSize";
        case EField.eFieldPassword:
          return "Password";
        case EField.eFieldPayType:
          return "PayType";
        case EField.eFieldPaymentCount:
          return "Payment Count";
        case EField.eFieldPaymentIdentifier:
          return "Payment Identifier";
        case EField.eFieldPaymentTypeDescription:
          return "Payment Type Description";
        case EField.eFieldPaymentMethod:
          return "PaymentMethod";
        case EField.eFieldPayments:
          return "Payments";
        case EField.eFieldPercentage:
          return "Percentage";
        // The numbered percentage labels only add a space and a digit to "Percentage", so the
        // plain label comes first as their common prefix.
        case EField.eFieldPercentage1:
          return "Percentage 1";
        case EField.eFieldPercentage2:
          return "Percentage 2";
        case EField.eFieldPercentage3:
          return "Percentage 3";
        case EField.eFieldPercentageOfLinesUsed:
          return "Percentage of lines used";
        case EField.eFieldPhysicalPortNumber:
          return "Physical Port Number";
        case EField.eFieldPhysicalPortStatus:
          return "Physical Port Status";
        case EField.eFieldPingTime:
          return "Ping Time";
        case EField.eFieldPipe:
          return "Pipe";
        case EField.eFieldPlatform:
          return "Platform";
        case EField.eFieldPointcode:
          return "Pointcode";
        case EField.eFieldPointcodeName:
          return "Pointcode Name";
        case EField.eFieldPort:
          return "Port";
        case EField.eFieldPortErrorInfo:
          return "Port Error info";
        case EField.eFieldPortName:
          return "Port Name";
        case EField.eFieldPortNumber:
          return "Port Number";
        case EField.eFieldPortStatusOnTraffic:
          return "Port Status on Traffic";
        case EField.eFieldPortType:
          return "Port Type";
        case EField.eFieldPortalname:
          return "Portalname";
        case EField.eFieldPreferredGGD:
          return "Preferred GGD";
        case EField.eFieldPreferredSamplesLost:
          return "Preferred SamplesLost";
        case EField.eFieldPrio:
          return "Prio";
        case EField.eFieldProcessInstance:
          return "Process Instance";
        case EField.eFieldProcessName:
          return "Process Name";
        case EField.eFieldProcessDescriptor:
          return "Process descriptor";
        case EField.eFieldProcessNumber:
          return "Process number";
        case EField.eFieldProduct:
          return "Product";
        case EField.eFieldProductNumber:
          return "Product Number";
        case EField.eFieldProgrammer:
          return "Programmer";
        case EField.eFieldQuarantinePath:
          return "Quarantine Path";
        case EField.eFieldQuery:
          return "Query";
        case EField.eFieldQueryId:
          return "Query Id";
        case EField.eFieldQueryType:
          return "Query Type";
        case EField.eFieldQueue:
          return "Queue";
        case EField.eFieldQueueAlarmType:
          return "Queue AlarmType";
        case EField.eFieldQueueLoad:
          return "Queue Load";
        case EField.eFieldQueueManager:
          return "Queue Manager";
        case EField.eFieldQueueName:
          return "Queue Name";
        case EField.eFieldQueueNumber:
          return "Queue Number";
        case EField.eFieldQueueSendProblem:
          return "Queue Send Problem";
        case EField.eFieldQueueSize:
          return "Queue Size";
        case EField.eFieldQueueType:
          return "Queue Type";
        case EField.eFieldRELInA:
          return "REL In A";
        case EField.eFieldRELInB:
          return "REL In B";
        case EField.eFieldRELInC:
          return "REL In C";
        case EField.eFieldRELInD:
          return "REL In D";
        case EField.eFieldRELInE:
          return "REL In E";
        case EField.eFieldRELInF:
          return "REL In F";
        case EField.eFieldRELInG:
          return "REL In G";
        case EField.eFieldRELInH:
          return "REL In H";
        case EField.eFieldRELInI:
          return "REL In I";
        case EField.eFieldRELInJ:
          return "REL In J";
        // The outgoing series mirrors the incoming one letter for letter, so adding a letter means
        // adding one case to each series.
        case EField.eFieldRELOutA:
          return "REL Out A";
        case EField.eFieldRELOutB:
          return "REL Out B";
        case EField.eFieldRELOutC:
          return "REL Out C";
        case EField.eFieldRELOutD:
          return "REL Out D";
        case EField.eFieldRELOutE:
          return "REL Out E";
        case EField.eFieldRELOutF:
          return "REL Out F";
        case EField.eFieldRELOutG:
          return "REL Out G";
        case EField.eFieldRELOutH:
          return "REL Out H";
        case EField.eFieldRELOutI:
          return "REL Out I";
        case EField.eFieldRELOutJ:
          return "REL Out J";
        // The cache-file labels (Start, End, Dump and Read) are spread across the list by their
        // first word, not kept together, so look for each one under its own letter.
        case EField.eFieldReadCacheFile:
          return "ReadCacheFile";
        case EField.eFieldReason:
          return "Reason";
        case EField.eFieldRecordsLoaded:
          return "Records Loaded";
        case EField.eFieldRedirect:
          return "Redirect";
        case EField.eFieldReferenceNumber:
          return "Reference number";
        case EField.eFieldRefusedCallsInb:
          return "Refused calls inb.";
        case EField.eFieldRefusedCallsOutb:
          return "Refused calls outb.";
        case EField.eFieldRefusedPercInb:
          return "Refused perc. inb.";
        case EField.eFieldRefusedPercOutb:
          return "Refused perc. outb.";
        case EField.eFieldRegKey:
          return "RegKey";
        case EField.eFieldRegistryKeyname:
          return "Registry keyname";
        // "Release Cause" is followed by its numbered variants 1 to 3 and then "Release Cause
        // Description". After the shared "Release Cause ", the digits sort below the uppercase D.
        case EField.eFieldReleaseCause:
          return "Release Cause";
        case EField.eFieldReleaseCause1:
          return "Release Cause 1";
        case EField.eFieldReleaseCause2:
          return "Release Cause 2";
        case EField.eFieldReleaseCause3:
          return "Release Cause 3";
        case EField.eFieldReleaseCauseDescription:
          return "Release Cause Description";
        case EField.eFieldRemoteAlarmIndication:
          return "Remote Alarm Indication";
        case EField.eFieldRemoteAlias:
          return "Remote Alias";
        case EField.eFieldRemoteConnectionHost:
          return "Remote Connection Host";
        case EField.eFieldRemoteConnectionPort:
          return "Remote Connection Port";
        case EField.eFieldRemoteConnectionSpecifier:
          return "Remote Connection Specifier";
        case EField.eFieldRemoteServer:
          return "RemoteServer";
        case EField.eFieldReportTitle:
          return "Report Title";
        case EField.eFieldRequest:
          return "Request";
        case EField.eFieldRequestType:
          return "RequestType";
        case EField.eFieldRequesterHostName:
          return "Requester host Name";
        case EField.eFieldRequesterIpAddress:
          return "Requester ip address";
        case EField.eFieldResourceSpecifier:
          return "ResourceSpecifier";
        case EField.eFieldResourceType:
          return "ResourceType";
        case EField.eFieldResponse:
          return "Response";
        case EField.eFieldResult:
          return "Result";
        case EField.eFieldRetryCount:
          return "Retry Count";
        case EField.eFieldRuleID:
          return "Rule ID";
        case EField.eFieldRuleSet:
          return "RuleSet";
        case EField.eFieldSamplesLost:
          return "SamplesLost";
        case EField.eFieldSendCount:
          return "Send Count";
        case EField.eFieldSendQuery:
          return "SendQuery";
        case EField.eFieldSentTime:
          return "SentTime";
        case EField.eFieldSerialNumber:
          return "Serial Number";
        case EField.eFieldServer:
          return "Server";
        case EField.eFieldServerIp:
          return "ServerIp";
        case EField.eFieldServerName:
          return "ServerName";
        case EField.eFieldServerPort:
          return "ServerPort";
        case EField.eFieldServerState:
          return "ServerState";
        case EField.eFieldServerType:
          return "ServerType";
        case EField.eFieldServiceName:
          return "Service Name";
        case EField.eFieldServicePort:
          return "ServicePort";
        case EField.eFieldServiceState:
          return "ServiceState";
        case EField.eFieldSetpoint:
          return "Setpoint";
        case EField.eFieldSetpointBandWidthDrop:
          return "Setpoint BandWidthDrop";
        case EField.eFieldSetpointMailqueue:
          return "Setpoint Mailqueue";
        // These setpoint labels continue with a lowercase word, so they come after "Setpoint
        // Mailqueue". Together with the measured labels above, they form matching measured and
        // setpoint pairs for response time and both time differences.
        case EField.eFieldSetpointResponseTime:
          return "Setpoint response time";
        case EField.eFieldSetpointTimeDifferenceLocalTime:
          return "Setpoint time difference local time";
        case EField.eFieldSetpointTimeDifferenceServerTime:
          return "Setpoint time difference server time";
        case EField.eFieldSetting:
          return "Setting";
        case EField.eFieldShippingModule:
          return "ShippingModule";
        case EField.eFieldShopId:
          return "ShopId";
        case EField.eFieldShortestProcessingTime:
          return "Shortest Processing Time";
        case EField.eFieldSignal:
          return "Signal";
        case EField.eFieldSite:
          return "Site";
        case EField.eFieldSize:
          return "Size";
        case EField.eFieldSizeOnAlarm:
          return "Size On Alarm";
        case EField.eFieldSlaveName:
          return "Slave Name";
        case EField.eFieldSlipErrors:
          return "Slip errors";
        case EField.eFieldSmsGuid:
          return "Sms Guid";
        case EField.eFieldSource:
          return "Source";
        case EField.eFieldSourceDir:
          return "Source Dir";
        case EField.eFieldSourceMACAddress:
          return "Source MAC address";
        case EField.eFieldSourceAddress:
          return "SourceAddress";
        case EField.eFieldSourceID:
          return "SourceID";
        case EField.eFieldSourcePort:
          return "SourcePort";
        case EField.eFieldSourceRxAddress:
          return "SourceRxAddress";
        case EField.eFieldSourceRxPort:
          return "SourceRxPort";
        case EField.eFieldSourceTxAddress:
          return "SourceTxAddress";
        case EField.eFieldSourceTxPort:
          return "SourceTxPort";
        case EField.eFieldSpecifier:
          return "Specifier";
        case EField.eFieldSpeed:
          return "Speed";
        case EField.eFieldSpeedInPerc:
          return "Speed In perc";
        case EField.eFieldSpeedOutPerc:
          return "Speed Out perc";
        case EField.eFieldSpeedInConfig:
          return "Speed in Config";
        case EField.eFieldStartAlarmPaymentType:
          return "Start Alarm Payment Type";
        case EField.eFieldStartDate:
          return "Start Date";
        case EField.eFieldStartCircuitNr:
          return "Start circuit nr";
        case EField.eFieldStartCacheFile:
          return "StartCacheFile";
        case EField.eFieldStartCheckTime:
          return "StartCheckTime";
        case EField.eFieldStartTime:
          return "StartTime";
        case EField.eFieldStartupProblemDescription:
          return "Startup Problem Description";
        case EField.eFieldState:
          return "State";
        case EField.eFieldStateInfo:
          return "State Info";
        case EField.eFieldStateMachineId:
          return "State Machine Id";
        case EField.eFieldStateMachineInstance:
          return "State Machine Instance";
        // "State name" comes before "StateMachine name" because the space after State is lower
        // than the uppercase M, so the state-machine labels are not contiguous.
        case EField.eFieldStateName:
          return "State name";
        case EField.eFieldStateMachineName:
          return "StateMachine name";
        case EField.eFieldStatus:
          return "Status";
        case EField.eFieldStepHash1:
          return "StepHash1";
        case EField.eFieldStepHash2:
          return "StepHash2";
        case EField.eFieldStepName:
          return "StepName";
        case EField.eFieldStepSetId:
          return "StepSetId";
        case EField.eFieldSubject:
          return "Subject";
        case EField.eFieldSubnet:
          return "Subnet";
        case EField.eFieldSubnetLastDiscoveredOn:
          return "SubnetLastDiscoveredOn";
        case EField.eFieldSureStoreName:
          return "SureStoreName";
        case EField.eFieldSwitch:
          return "Switch";
        case EField.eFieldSwitchServer:
          return "Switch Server";
        case EField.eFieldSynchronisation:
          return "Synchronisation";
        case EField.eFieldTable:
          return "Table";
        case EField.eFieldTableName:
          return "Table Name";
        case EField.eFieldTableSpace:
          return "Table Space";
        case EField.eFieldTargetDir:
          return "Target Dir";
        case EField.eFieldTemperature:
          return "Temperature";
        case EField.eFieldTestID:
          return "TestID";
        case EField.eFieldText:
          return "Text";
        case EField.eFieldThreshold:
          return "Threshold";
        case EField.eFieldThresholdDeadMessage:
          return "Threshold Dead Message";
        case EField.eFieldThresholdGGDInbound:
          return "Threshold GGD inbound";
        case EField.eFieldThresholdGGDOutbound:
          return "Threshold GGD outbound";
        case EField.eFieldThresholdNocallInbound:
          return "Threshold Nocall Inbound";
        case EField.eFieldThresholdNocallOutbound:
          return "Threshold Nocall Outbound";
        case EField.eFieldThresholdTimeDiff:
          return "Threshold Time Diff";
        case EField.eFieldThresholdTimeout:
          return "Threshold Timeout";
        // "Threshold Value" comes before "Threshold con. perc. inb." because every uppercase
        // letter sorts below every lowercase one. This splits the threshold labels into a
        // capitalised block and a lowercase block.
        case EField.eFieldThresholdValue:
          return "Threshold Value";
        // The threshold percentages use the same "inb." and "outb." suffixes as the call-count
        // labels, giving one threshold for each connected, failed and refused percentage in each
        // direction.
        case EField.eFieldThresholdConPercInb:
          return "Threshold con. perc. inb.";
        case EField.eFieldThresholdConPercOutb:
          return "Threshold con. perc. outb.";
        case EField.eFieldThresholdFailedPercInb:
          return "Threshold failed perc. inb.";
        case EField.eFieldThresholdFailedPercOutb:
          return "Threshold failed perc. outb.";
        case EField.eFieldThresholdRefusedPercInb:
          return "Threshold refused perc. inb.";
        case EField.eFieldThresholdRefusedPercOutb:
          return "Threshold refused perc. outb.";
        case EField.eFieldTime:
          return "Time";
        case EField.eFieldTimeDiff:
          return "Time Diff";
        case EField.eFieldTimeLastCallInbound:
          return "Time Last Call Inbound";
        case EField.eFieldTimeLastCallOutbound:
          return "Time Last Call Outbound";
        case EField.eFieldTimeout:
          return "Timeout";
        case EField.eFieldTimerValue:
          return "Timer Value";
        case EField.eFieldTimerNumber:
          return "Timer number";
        case EField.eFieldTimeserver1:
          return "Timeserver1";
        case EField.eFieldTimeserver2:
          return "Timeserver2";
        case EField.eFieldTimeslot:
          return "Timeslot";
        case EField.eFieldTimestamp:
          return "Timestamp";
        // "To File" pairs with "From File" earlier in the list, and each is placed under its own
        // first letter.
        case EField.eFieldToFile:
          return "To File";
        case EField.eFieldTotalCount:
          return "Total Count";
        case EField.eFieldTotalTraffic:
          return "Total Traffic";
        case EField.eFieldTotalCalls:
          return "Total calls";
        case EField.eFieldTotalCics:
          return "Total cics";
        case EField.eFieldTotalLinks:
          return "Total links";
        case EField.eFieldTrafficRate:
          return "Traffic Rate";
        case EField.eFieldTransactionNr:
          return "Transaction Nr";
        case EField.eFieldTransactionTypeName:
          return "Transaction TypeName";
        case EField.eFieldTransactionType:
          return "TransactionType";
        case EField.eFieldTransactionTypeAlias:
          return "TransactionType alias";
        case EField.eFieldTrapId:
          return "TrapId";
        case EField.eFieldTries:
          return "Tries";
        case EField.eFieldTrunkId:
          return "TrunkId";
        case EField.eFieldTrunkIdName:
          return "TrunkId Name";
        case EField.eFieldType:
          return "Type";
        case EField.eFieldTypeDead:
          return "Type Dead";
        case EField.eFieldTypeStatistics:
          return "Type Statistics";
        case EField.eFieldUTCTime:
          return "UTC Time";
        // eFieldUndefined is a named member with its own text, "Undefined". It never reaches the
        // default branch, which only handles values that no case names.
        case EField.eFieldUndefined:
          return "Undefined";
        case EField.eFieldUnhandledTests:
          return "Unhandled Tests";
        case EField.eFieldUrl:
          return "Url";
        case EField.eFieldUrlIdentifier:
          return "Url Identifier";
        case EField.eFieldUsedAlarmclass:
          return "Used alarmclass";
        case EField.eFieldUser:
          return "User";
        case EField.eFieldUserServerInstance:
          return "UserServer Instance";
        case EField.eFieldUsername:
          return "Username";
        // The VOIP labels come before "Value" because the uppercase O is lower than the lowercase
        // a.
        case EField.eFieldVOIPConnectionType:
          return "VOIP Connection Type";
        case EField.eFieldVOIPPortIndex:
          return "VOIP Port Index";
        case EField.eFieldVOIPPortNotUsableErrors:
          return "VOIP Port Not Usable Errors";
        case EField.eFieldValue:
          return "Value";
        case EField.eFieldVerificationModuleType:
          return "Verification Module Type";
        case EField.eFieldVersion:
          return "Version";
        case EField.eFieldVirtualClient:
          return "VirtualClient";
        case EField.eFieldVoxboneNumber:
          return "Voxbone Number";
        // This entry sits between the V and W labels rather than among the C labels, so the order
        // of the list is only a convention. C# matches case labels by value regardless of where
        // they appear.
        case EField.eFieldCynotorPortNumber:
          return "Cynotor port number";
        case EField.eFieldWanNr:
          return "Wan Nr";
        case EField.eFieldWarningValue:
          return "Warning Value";
        // "WatchDog Count" and "Watchdog ID" differ in the case of the D, and the uppercase D puts
        // "WatchDog Count" first. Comparisons must keep each spelling exactly as returned.
        case EField.eFieldWatchDogCount:
          return "WatchDog Count";
        case EField.eFieldWatchdogID:
          return "Watchdog ID";
        case EField.eFieldWindowCallsInb:
          return "Window calls inb.";
        case EField.eFieldWindowCallsOutb:
          return "Window calls outb.";
        case EField.eFieldWorkerName:
          return "Worker Name";
        case EField.eFieldWorkersConfigured:
          return "Workers Configured";
        case EField.eFieldWorkersRunning:
          return "Workers Running";
        case EField.eFieldWorkingPrice:
          return "WorkingPrice";
        case EField.eFieldWriteToFileThread:
          return "Write To File Thread";
        case EField.eFieldWxxClientNumber:
          return "WxxClientNumber";
        // Labels that start with a lowercase letter come last, because lowercase letters have
        // higher codes than any uppercase letter. Their identifiers still capitalise the first
        // letter, as in eFieldAuAlarmIndicationSignal.
        case EField.eFieldAuAlarmIndicationSignal:
          return "au Alarm Indication Signal";
        case EField.eFieldAuLossOfPointer:
          return "au Loss of Pointer";
        // The hp and ms prefixes stay lowercase in the labels, forming two groups whose members
        // differ only in the error or indication named after the prefix.
        case EField.eFieldHpB3Errors:
          return "hp B3 Errors";
        case EField.eFieldHpRemoteDeflectIdentification:
          return "hp Remote Deflect Identification";
        case EField.eFieldHpRemoteErrorIndicator:
          return "hp Remote Error Indicator";
        case EField.eFieldHpUnequipped:
          return "hp Unequipped";
        // The label starts with a lowercase letter while the identifier uses IsWCFServer. Here
        // only the case of the first letter differs between the two forms.
        case EField.eFieldIsWCFServer:
          return "isWCFServer";
        case EField.eFieldMsAlarmIndicationSignal:
          return "ms Alarm Indication Signal";
        case EField.eFieldMsB2Errors:
          return "ms B2 Errors";
        case EField.eFieldMsRemoteDeflectIdentification:
          return "ms Remote Deflect Identification";
        case EField.eFieldMsRemoteErrorIndicator:
          return "ms Remote Error Indicator";
        // "position" and "traffic Time" start with lowercase letters and therefore close the list.
        case EField.eFieldPosition:
          return "position";
        case EField.eFieldTrafficTime:
          return "traffic Time";
        // This branch is reached for any value without a case, including integers cast to EField
        // that match no member and members added to the enum without a case here. C# does not
        // require a switch statement to cover every enum member, so such an omission compiles.
        default:
          // The fallback formats the underlying numeric value rather than a member name, so
          // (EField)9999 yields "Unknown field 9999". Unexpected input never makes the method
          // throw or return null, but the result may not be one of the labels above.
          return string.Format("Unknown field {0}", (int)eField);
      }
    }




  }


  #pragma warning restore 1591
}
