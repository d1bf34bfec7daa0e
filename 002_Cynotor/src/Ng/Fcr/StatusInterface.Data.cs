/*
 * Maps a process identifier from the EProcess enumeration to the text that names that process,
 * using one switch with a case for each member it knows. Every case returns a fixed string
 * literal, so the result depends only on the argument and never on fields of the
 * StatusInterfaceData instance. A value without a case, including an integer cast to EProcess,
 * reaches a default branch that reports the number instead of a name. The method needs no setup
 * and no earlier call, and it can be called at any time on any instance.
 */
namespace Cynotor.Ng.Fcr
{
    public partial class StatusInterfaceData
    {
        /// <summary>
        /// This overload takes the enumeration value as a parameter, so it sits beside the
        /// parameterless object.ToString rather than replacing it. A call of ToString() with no
        /// argument on this class never reaches this code. It is an instance method that reads no
        /// instance state, so a caller needs an object only to reach it. Every path returns a
        /// non-null string, and no path can throw, since there is no table, index or parse that
        /// could fail.
        /// </summary>
        public string ToString(EProcess eProcess)
        {
            // C# rejects two case labels with the same constant value, so each member named in
            // this switch has an underlying value of its own. A member added to EProcess as an
            // alias of a value already listed cannot get its own case. Calling this method with
            // such an alias returns the text of the member that already owns that value.
            switch (eProcess)
            {
                // The usual rule is to drop the eProcess prefix and return the rest of the member
                // name unchanged, capitals included: eProcessAPC gives "APC". Enum.ToString on the
                // same value would give the full member name with the prefix, so the two cannot be
                // swapped wherever text is compared. Enum.Parse cannot turn this text back into a
                // value either, since no member is named "APC". A reverse lookup has to go through
                // these same pairs.
                case EProcess.eProcessAPC: return "APC";
                case EProcess.eProcessARAC: return "ARAC";
                case EProcess.eProcessARINFileProcessor: return "ARINFileProcessor";
                case EProcess.eProcessARINFileRetriever: return "ARINFileRetriever";
                case EProcess.eProcessASTERISKDIALOUT: return "ASTERISKDIALOUT";
                // Several texts share a leading word, here "Account", and the same holds further
                // down for "Cashier", "Cluster", "Notification", "Payment" and others. Matching
                // these texts by prefix picks up more than one process, so a comparison is exact
                // only when the whole string is compared.
                case EProcess.eProcessAccountProfileCacheServer: return "AccountProfileCacheServer";
                case EProcess.eProcessAccountServer: return "AccountServer";
                case EProcess.eProcessAccountStatusServer: return "AccountStatusServer";
                case EProcess.eProcessActiveApplicationChecker: return "ActiveApplicationChecker";
                case EProcess.eProcessAdac: return "Adac";
                case EProcess.eProcessAlarmingModelServer: return "AlarmingModelServer";
                case EProcess.eProcessAlarmingPortalServer: return "AlarmingPortalServer";
                case EProcess.eProcessAliveService: return "AliveService";
                case EProcess.eProcessAltheonPoller: return "AltheonPoller";
                case EProcess.eProcessApkBuilder: return "ApkBuilder";
                case EProcess.eProcessAppleGateway: return "AppleGateway";
                case EProcess.eProcessArbitrator: return "Arbitrator";
                case EProcess.eProcessAtmPoller: return "AtmPoller";
                case EProcess.eProcessAtmRouteLoader: return "AtmRouteLoader";
                case EProcess.eProcessAutoLoginServer: return "AutoLoginServer";
                case EProcess.eProcessAutoRechargeServer: return "AutoRechargeServer";
                case EProcess.eProcessAutoRechargeSettingsServer: return "AutoRechargeSettingsServer";
                case EProcess.eProcessBBQViewer: return "BBQViewer";
                // eProcessBTAServer and eProcessBTAV2 are separate members with separate texts.
                // The V2 suffix is part of the member name and is copied into the text; no logic
                // in this method adds it.
                case EProcess.eProcessBTAServer: return "BTAServer";
                case EProcess.eProcessBTAV2: return "BTAV2";
                case EProcess.eProcessBackOfficeSchedulerServer: return "BackOfficeSchedulerServer";
                case EProcess.eProcessBandwidthPoller: return "BandwidthPoller";
                case EProcess.eProcessBankingArchiveManager: return "BankingArchiveManager";
                case EProcess.eProcessBankingToolService: return "BankingToolService";
                case EProcess.eProcessBankingToolWebsite: return "BankingToolWebsite";
                case EProcess.eProcessBibitProc: return "BibitProc";
                case EProcess.eProcessBlsMod: return "BlsMod";
                case EProcess.eProcessBuis: return "Buis";
                case EProcess.eProcessBulkSMSServer: return "BulkSMSServer";
                // Digits inside a name are copied as they are, here and in "Fcr2Ccr",
                // "Message2Database" and "GetCurrencies2008". Nothing in the method normalises
                // numbers or separators.
                case EProcess.eProcessCCRViewer: return "CCRViewer";
                case EProcess.eProcessCDRLegacyToNg: return "CDRLegacyToNg";
                case EProcess.eProcessCHARTSVIEWER: return "CHARTSVIEWER";
                // All-capital member names keep their capitals in the text:
                // eProcessCLUSTERSERVERNGX64 returns "CLUSTERSERVERNGX64", not a mixed-case form.
                // It stays distinct from eProcessClusterServerNG, which returns "ClusterServerNG"
                // further down.
                case EProcess.eProcessCLUSTERSERVERNGX64: return "CLUSTERSERVERNGX64";
                // eProcessCONNECTIONSERVER32, eProcessCONNECTIONSERVER64 and
                // eProcessConnectionServer are three members with three texts. Even a comparison
                // that ignores case tells them apart only by the 32 and 64 suffixes.
                case EProcess.eProcessCONNECTIONSERVER32: return "CONNECTIONSERVER32";
                case EProcess.eProcessCONNECTIONSERVER64: return "CONNECTIONSERVER64";
                case EProcess.eProcessCSPaymentservice: return "CSPaymentservice";
                case EProcess.eProcessCSQueryServer: return "CSQueryServer";
                case EProcess.eProcessCacheMatching: return "CacheMatching";
                case EProcess.eProcessCardExpired: return "CardExpired";
                case EProcess.eProcessCarrierTestServer: return "CarrierTestServer";
                case EProcess.eProcessCashUGateway: return "CashUGateway";
                case EProcess.eProcessCashier: return "Cashier";
                // Four members have texts that start with "Cashier": "Cashier",
                // "CashierInterfaceTest", "CashierServer" and "CashierXP". Each maps to its own
                // text, but the shortest is a prefix of the other three, so a StartsWith test on
                // "Cashier" matches all four.
                case EProcess.eProcessCashierInterfaceTest: return "CashierInterfaceTest";
                case EProcess.eProcessCashierServer: return "CashierServer";
                case EProcess.eProcessCashierXP: return "CashierXP";
                case EProcess.eProcessCatalogHost: return "CatalogHost";
                case EProcess.eProcessCatalogService: return "CatalogService";
                case EProcess.eProcessCheckDbsTables: return "CheckDbsTables";
                case EProcess.eProcessCheckPartitions: return "CheckPartitions";
                case EProcess.eProcessCheckSmtpServer: return "CheckSmtpServer";
                case EProcess.eProcessCisMod: return "CisMod";
                case EProcess.eProcessClickAndBuyOffice: return "ClickAndBuyOffice";
                case EProcess.eProcessClientSettingsServer: return "ClientSettingsServer";
                case EProcess.eProcessClusterCrypter: return "ClusterCrypter";
                case EProcess.eProcessClusterManager: return "ClusterManager";
                case EProcess.eProcessClusterServer: return "ClusterServer";
                case EProcess.eProcessClusterServerNG: return "ClusterServerNG";
                case EProcess.eProcessClustering: return "Clustering";
                // "Clustering2009" keeps the trailing digits from the member name, and
                // "Clustering" on the line above is a prefix of it. Only a full-string comparison
                // tells the two apart.
                case EProcess.eProcessClustering2009: return "Clustering2009";
                case EProcess.eProcessCmsMod: return "CmsMod";
                case EProcess.eProcessCoinServer: return "CoinServer";
                case EProcess.eProcessConnectionServer: return "ConnectionServer";
                case EProcess.eProcessContraGuard: return "ContraGuard";
                case EProcess.eProcessCostCalculator: return "CostCalculator";
                case EProcess.eProcessCrashFcrDump: return "CrashFcrDump";
                case EProcess.eProcessCycleControl: return "CycleControl";
                case EProcess.eProcessDB2PortalServer: return "DB2PortalServer";
                case EProcess.eProcessDBSENGV3: return "DBSENGV3";
                case EProcess.eProcessDDATPROC: return "DDATPROC";
                // The underscore is copied into the text here, giving "DISPLAUNCHER_TESTVERSION",
                // whereas the Hardware / Driver cases turn their underscore into " / ".
                // Underscores in member names are not handled by one rule.
                case EProcess.eProcessDISPLAUNCHER_TESTVERSION: return "DISPLAUNCHER_TESTVERSION";
                case EProcess.eProcessDTAUSGateway: return "DTAUSGateway";
                case EProcess.eProcessDataControlProcessor: return "DataControlProcessor";
                case EProcess.eProcessDataNode: return "DataNode";
                // The text keeps the member's own casing, "Db2", while eProcessDB2PortalServer
                // above keeps "DB2". A case-sensitive search for either spelling finds only the
                // process written that way.
                case EProcess.eProcessDb2Sync: return "Db2Sync";
                case EProcess.eProcessDbseng: return "Dbseng";
                case EProcess.eProcessDelayMeasurementRecorder: return "DelayMeasurementRecorder";
                case EProcess.eProcessDispLauncher: return "DispLauncher";
                case EProcess.eProcessDnsGuard: return "DnsGuard";
                case EProcess.eProcessDnsPortal: return "DnsPortal";
                case EProcess.eProcessE1Control: return "E1Control";
                case EProcess.eProcessERRORSERVER: return "ERRORSERVER";
                // Members starting with EV_ keep the underscore, so eProcessEV_ASPDOTNET returns
                // "EV_ASPDOTNET". Within this method, the texts beginning with "EV_" come only
                // from the run of cases from here through eProcessEV_WindowsTimeService. That
                // prefix therefore picks out exactly this group among the returned strings.
                case EProcess.eProcessEV_ASPDOTNET: return "EV_ASPDOTNET";
                case EProcess.eProcessEV_CheckTime: return "EV_CheckTime";
                case EProcess.eProcessEV_DOTNETRuntime: return "EV_DOTNETRuntime";
                case EProcess.eProcessEV_IAANTMON: return "EV_IAANTMON";
                case EProcess.eProcessEV_MSMQ: return "EV_MSMQ";
                case EProcess.eProcessEV_Meinberg: return "EV_Meinberg";
                case EProcess.eProcessEV_NPS: return "EV_NPS";
                case EProcess.eProcessEV_NTP: return "EV_NTP";
                case EProcess.eProcessEV_Quancom: return "EV_Quancom";
                case EProcess.eProcessEV_RestartManager: return "EV_RestartManager";
                case EProcess.eProcessEV_ServiceControlManager: return "EV_ServiceControlManager";
                case EProcess.eProcessEV_SoftwareMirror: return "EV_SoftwareMirror";
                case EProcess.eProcessEV_Srv: return "EV_Srv";
                case EProcess.eProcessEV_SupportSS7: return "EV_SupportSS7";
                case EProcess.eProcessEV_TermService: return "EV_TermService";
                case EProcess.eProcessEV_VSNATMVoice: return "EV_VSNATMVoice";
                case EProcess.eProcessEV_VSNE3: return "EV_VSNE3";
                // The casing here matches the member name, with CYNOTOR in capitals. Compare the
                // lowercase-tail CYNOTOR forms in the Hardware / Driver entries, which are written
                // differently.
                case EProcess.eProcessEV_CYNOTORMsVoip: return "EV_CYNOTORMsVoip";
                case EProcess.eProcessEV_CYNOTORZlVoip: return "EV_CYNOTORZlVoip";
                case EProcess.eProcessEV_W32Time: return "EV_W32Time";
                case EProcess.eProcessEV_WAS: return "EV_WAS";
                case EProcess.eProcessEV_WindowsTimeService: return "EV_WindowsTimeService";
                // "Engine" and "Enginec" differ by one trailing letter, and both are kept exactly
                // as in the member names.
                case EProcess.eProcessEngine: return "Engine";
                case EProcess.eProcessEnginec: return "Enginec";
                case EProcess.eProcessEnvoyGateway: return "EnvoyGateway";
                case EProcess.eProcessEventLog: return "EventLog";
                case EProcess.eProcessEventLogGuard: return "EventLogGuard";
                case EProcess.eProcessFCRTests: return "FCRTests";
                case EProcess.eProcessFRDServerProxy: return "FRDServerProxy";
                case EProcess.eProcessFRTestApp: return "FRTestApp";
                case EProcess.eProcessFcr2Ccr: return "Fcr2Ccr";
                case EProcess.eProcessFeedbackParser: return "FeedbackParser";
                case EProcess.eProcessFileDistributer: return "FileDistributer";
                case EProcess.eProcessFileLoader: return "FileLoader";
                case EProcess.eProcessFileMultiplexer: return "FileMultiplexer";
                case EProcess.eProcessFlowBoundsProcessor: return "FlowBoundsProcessor";
                case EProcess.eProcessFlowControlViewer: return "FlowControlViewer";
                case EProcess.eProcessFlowEventsProcessor: return "FlowEventsProcessor";
                case EProcess.eProcessFlowHost: return "FlowHost";
                case EProcess.eProcessFlowMaster: return "FlowMaster";
                // The underscore survives in "Frd_Db2", as in the EV_ and GMS_ entries, while
                // eProcessFRDServerProxy above writes the same leading letters in capitals.
                case EProcess.eProcessFrd_Db2: return "Frd_Db2";
                case EProcess.eProcessGCI2: return "GCI2";
                case EProcess.eProcessGCInterface: return "GCInterface";
                case EProcess.eProcessGCOffice: return "GCOffice";
                case EProcess.eProcessGCServer: return "GCServer";
                // The underscore pair around CS in the member name becomes parentheses in the
                // text, so eProcessGCServer_CS_ gives "GCServer(CS)" and the next case gives
                // "GCServer(VOIP)". The plain eProcessGCServer member returns "GCServer", which is
                // a prefix of both. Only a full-string comparison separates the three.
                case EProcess.eProcessGCServer_CS_: return "GCServer(CS)";
                case EProcess.eProcessGCServer_VOIP_: return "GCServer(VOIP)";
                // The GMS_ members keep their underscore, so the four texts "GMS_BACH", "GMS_PET",
                // "GMS_PIM" and "GMS_POM" all share the prefix "GMS_".
                case EProcess.eProcessGMS_BACH: return "GMS_BACH";
                case EProcess.eProcessGMS_PET: return "GMS_PET";
                case EProcess.eProcessGMS_PIM: return "GMS_PIM";
                case EProcess.eProcessGMS_POM: return "GMS_POM";
                case EProcess.eProcessGenericBulkLoader: return "GenericBulkLoader";
                case EProcess.eProcessGeoCallServer: return "GeoCallServer";
                case EProcess.eProcessGetCurrencies2008: return "GetCurrencies2008";
                case EProcess.eProcessGlobalCollectGateway: return "GlobalCollectGateway";
                case EProcess.eProcessGlosMod: return "GlosMod";
                case EProcess.eProcessGoogleGateway: return "GoogleGateway";
                case EProcess.eProcessGraphAlarming: return "GraphAlarming";
                case EProcess.eProcessGsmProxy: return "GsmProxy";
                case EProcess.eProcessGuard: return "Guard";
                case EProcess.eProcessHTTPSUBSYSTEMINTERFACE: return "HTTPSUBSYSTEMINTERFACE";
                // The underscore in the member name stands for " / " in the output, giving
                // "Hardware / Driver CynotorMsVoip". The next two cases follow the same pattern.
                case EProcess.eProcessHardware_DriverCynotorMsVoip: return "Hardware / Driver CynotorMsVoip";
                case EProcess.eProcessHardware_DriverCynotorSdh: return "Hardware / Driver CynotorSdh";
                case EProcess.eProcessHardware_DriverCynotorZlVoip: return "Hardware / Driver CynotorZlVoip";
                case EProcess.eProcessHitListRequester: return "HitListRequester";
                case EProcess.eProcessHtmlVoipClient: return "HtmlVoipClient";
                case EProcess.eProcessIDealGateway: return "IDealGateway";
                case EProcess.eProcessIdeal: return "Ideal";
                case EProcess.eProcessIncassoProcessingGuard: return "IncassoProcessingGuard";
                case EProcess.eProcessIncassoProcessingInterface: return "IncassoProcessingInterface";
                case EProcess.eProcessInd: return "Ind";
                case EProcess.eProcessInsp: return "Insp";
                case EProcess.eProcessInstantBot: return "InstantBot";
                case EProcess.eProcessInstantBot_RDC: return "InstantBot_RDC";
                // The text puts spaces between words that the member name runs together. It is one
                // of the cases whose output contains spaces.
                case EProcess.eProcessIntelRaidController: return "Intel Raid Controller";
                case EProcess.eProcessInvoiceServer: return "InvoiceServer";
                case EProcess.eProcessIpEngineControl: return "IpEngineControl";
                case EProcess.eProcessIpEngineSite: return "IpEngineSite";
                case EProcess.eProcessIpToAsn: return "IpToAsn";
                case EProcess.eProcessIsup: return "Isup";
                case EProcess.eProcessJunXion: return "JunXion";
                case EProcess.eProcessKongShareCheck: return "KongShareCheck";
                case EProcess.eProcessLOADBALANCERMONITORAGENT: return "LOADBALANCERMONITORAGENT";
                case EProcess.eProcessLocalAccessServer: return "LocalAccessServer";
                case EProcess.eProcessLsr: return "Lsr";
                // "MANAGEMENTSERVICENG64" and "ManagementServiceNG" a few lines below belong to
                // separate members. Each text keeps its member's casing, and only this one has the
                // 64 suffix.
                case EProcess.eProcessMANAGEMENTSERVICENG64: return "MANAGEMENTSERVICENG64";
                case EProcess.eProcessMBOffice: return "MBOffice";
                case EProcess.eProcessMPF: return "MPF";
                case EProcess.eProcessMT940Splitter: return "MT940Splitter";
                case EProcess.eProcessMTP3: return "MTP3";
                case EProcess.eProcessMachineGuard: return "MachineGuard";
                case EProcess.eProcessMailProxy: return "MailProxy";
                case EProcess.eProcessManagementServiceNG: return "ManagementServiceNG";
                case EProcess.eProcessMbsMod: return "MbsMod";
                case EProcess.eProcessMessage2Database: return "Message2Database";
                case EProcess.eProcessMessageQueueServer: return "MessageQueueServer";
                case EProcess.eProcessMobilePushServer: return "MobilePushServer";
                case EProcess.eProcessMobileUserManagement: return "MobileUserManagement";
                case EProcess.eProcessMoneyBookersProc: return "MoneyBookersProc";
                case EProcess.eProcessMoneyService: return "MoneyService";
                case EProcess.eProcessMoneybookersGateway: return "MoneybookersGateway";
                case EProcess.eProcessMonitorServer: return "MonitorServer";
                case EProcess.eProcessMosFrontEnd: return "MosFrontEnd";
                case EProcess.eProcessMosMqDb2Save: return "MosMqDb2Save";
                case EProcess.eProcessMosNodeLib: return "MosNodeLib";
                case EProcess.eProcessMosProcessor: return "MosProcessor";
                case EProcess.eProcessMqToDb2: return "MqToDb2";
                case EProcess.eProcessNSAFileLoader: return "NSAFileLoader";
                case EProcess.eProcessNgServiceConfigPortal: return "NgServiceConfigPortal";
                case EProcess.eProcessNikkiCream: return "NikkiCream";
                case EProcess.eProcessNormalizedStatisticsApplication: return "NormalizedStatisticsApplication";
                case EProcess.eProcessNotification: return "Notification";
                case EProcess.eProcessNotificationArchiver: return "NotificationArchiver";
                case EProcess.eProcessNotificationPostProcessor: return "NotificationPostProcessor";
                case EProcess.eProcessNotificationProvider: return "NotificationProvider";
                case EProcess.eProcessNotificationServer: return "NotificationServer";
                // The NG suffix is copied from the member name, so "NotificationServer" above is a
                // prefix of this text. Six texts in this run start with "Notification", so a
                // prefix match on that word returns all six.
                case EProcess.eProcessNotificationServerNG: return "NotificationServerNG";
                case EProcess.eProcessONNETSERVER: return "ONNETSERVER";
                case EProcess.eProcessObjectSafe: return "ObjectSafe";
                case EProcess.eProcessOchestrator: return "Ochestrator";
                case EProcess.eProcessOcisMod: return "OcisMod";
                case EProcess.eProcessOpenManageMonitor: return "OpenManageMonitor";
                case EProcess.eProcessOpsview: return "Opsview";
                case EProcess.eProcessOqsMod: return "OqsMod";
                case EProcess.eProcessOrderHost: return "OrderHost";
                case EProcess.eProcessOrderService: return "OrderService";
                case EProcess.eProcessPAS: return "PAS";
                case EProcess.eProcessPDA: return "PDA";
                // "PDFINVOICEGENERATOR" and "PDFInvoices" are separate members, and neither text
                // is a case variant of the other.
                case EProcess.eProcessPDFINVOICEGENERATOR: return "PDFINVOICEGENERATOR";
                case EProcess.eProcessPDFInvoices: return "PDFInvoices";
                case EProcess.eProcessPROCESSOWNER: return "PROCESSOWNER";
                case EProcess.eProcessPROTOTYPEODBCTEXTDRIVER: return "PROTOTYPEODBCTEXTDRIVER";
                case EProcess.eProcessPSWinComOffice: return "PSWinComOffice";
                case EProcess.eProcessPartyHost: return "PartyHost";
                case EProcess.eProcessPartyService: return "PartyService";
                case EProcess.eProcessPayByCashGateway: return "PayByCashGateway";
                case EProcess.eProcessPayDistributer: return "PayDistributer";
                case EProcess.eProcessPayOnGateway: return "PayOnGateway";
                // The text puts a space between the two parts of the member name, and the next
                // case does the same. The gateway and transactions cases after them keep their
                // parts joined, so the spacing has to be copied case by case.
                case EProcess.eProcessPayPalBackOffice: return "PayPal BackOffice";
                case EProcess.eProcessPayPalServer: return "PayPal Server";
                case EProcess.eProcessPayPalGateway: return "PayPalGateway";
                case EProcess.eProcessPayPalTransactions: return "PayPalTransactions";
                case EProcess.eProcessPaymentAlarm: return "PaymentAlarm";
                case EProcess.eProcessPaymentDataServer: return "PaymentDataServer";
                case EProcess.eProcessPaymentEventsProcessor: return "PaymentEventsProcessor";
                case EProcess.eProcessPaymentGuardAutoMail: return "PaymentGuardAutoMail";
                case EProcess.eProcessPaymentService: return "PaymentService";
                case EProcess.eProcessPaymentServiceFileRetriever: return "PaymentServiceFileRetriever";
                // "PaymentService" two lines up is a prefix of this text and of
                // "PaymentServiceFileRetriever". The three are separate members, so they are told
                // apart only by comparing the whole string.
                case EProcess.eProcessPaymentServiceNG: return "PaymentServiceNG";
                case EProcess.eProcessPaymentStatusServer: return "PaymentStatusServer";
                case EProcess.eProcessPaymentStatusService: return "PaymentStatusService";
                case EProcess.eProcessPayzus: return "Payzus";
                case EProcess.eProcessPayzusFileManager: return "PayzusFileManager";
                case EProcess.eProcessPayzusFrontEnd: return "PayzusFrontEnd";
                case EProcess.eProcessPeyzoGateway: return "PeyzoGateway";
                case EProcess.eProcessPeyzoGatewayNG: return "PeyzoGatewayNG";
                case EProcess.eProcessPingGuard: return "PingGuard";
                case EProcess.eProcessPolicyServer: return "PolicyServer";
                case EProcess.eProcessPortalClientTest: return "PortalClientTest";
                case EProcess.eProcessPortalServerTest: return "PortalServerTest";
                case EProcess.eProcessPricingServer: return "PricingServer";
                case EProcess.eProcessProcessReporter: return "ProcessReporter";
                case EProcess.eProcessProtoRuleServer: return "ProtoRuleServer";
                case EProcess.eProcessPurchaseFraudDetector: return "PurchaseFraudDetector";
                case EProcess.eProcessPurchaseServer: return "PurchaseServer";
                // "QUEUEGUARDLIB" and "QueueGuard" below are distinct members. A comparison that
                // ignores case still separates them through the LIB suffix.
                case EProcess.eProcessQUEUEGUARDLIB: return "QUEUEGUARDLIB";
                case EProcess.eProcessQsStats: return "QsStats";
                case EProcess.eProcessQueryServer: return "QueryServer";
                case EProcess.eProcessQueryServerEmulator: return "QueryServerEmulator";
                case EProcess.eProcessQueueGuard: return "QueueGuard";
                case EProcess.eProcessRADSDH: return "RADSDH";
                // Each RDC text with a 64 suffix belongs to its own member, next to an unsuffixed
                // one where there is one. "RDCSMS64" has its counterpart spelled "RdcSms" a few
                // lines below, so that pair differs in casing as well as in the suffix.
                case EProcess.eProcessRDCSMS64: return "RDCSMS64";
                case EProcess.eProcessRDCTAP: return "RDCTAP";
                case EProcess.eProcessRDCTAP64: return "RDCTAP64";
                case EProcess.eProcessRDCUSI: return "RDCUSI";
                case EProcess.eProcessRDCUSI64: return "RDCUSI64";
                case EProcess.eProcessRDCWAN: return "RDCWAN";
                case EProcess.eProcessRDCWAN64: return "RDCWAN64";
                case EProcess.eProcessRESEARCHSERVER: return "RESEARCHSERVER";
                case EProcess.eProcessRPDOP: return "RPDOP";
                case EProcess.eProcessRcBaseDevelop: return "RcBaseDevelop";
                case EProcess.eProcessRdIS: return "RdIS";
                case EProcess.eProcessRdcSms: return "RdcSms";
                case EProcess.eProcessResellerCacheServer: return "ResellerCacheServer";
                case EProcess.eProcessResellerModule: return "ResellerModule";
                case EProcess.eProcessResellerSite: return "ResellerSite";
                case EProcess.eProcessResourceControllerNG: return "ResourceControllerNG";
                case EProcess.eProcessRetryTransModule: return "RetryTransModule";
                case EProcess.eProcessRuleProcessor: return "RuleProcessor";
                case EProcess.eProcessRuleProcessorAttributeConfigurator: return "RuleProcessorAttributeConfigurator";
                // The text keeps "Ng" in mixed case, as the member name has it. Other members such
                // as eProcessClusterServerNG, eProcessServiceProcessorNG and
                // eProcessVelocityServerNG return "NG" in capitals.
                case EProcess.eProcessRuleProcessorNg: return "RuleProcessorNg";
                case EProcess.eProcessRuleProcessorPortal: return "RuleProcessorPortal";
                case EProcess.eProcessRuleProcessorTestClient: return "RuleProcessorTestClient";
                case EProcess.eProcessRuleServer: return "RuleServer";
                case EProcess.eProcessSALDOREADER: return "SALDOREADER";
                case EProcess.eProcessSDHControl: return "SDHControl";
                // The text has a space before BUILD902 although the member name has none, so
                // stripping the prefix cannot produce it. eProcessServiceProcessorNG below is a
                // separate member that returns "ServiceProcessorNG".
                case EProcess.eProcessSERVICEPROCESSORNGBUILD902: return "SERVICEPROCESSORNG BUILD902";
                case EProcess.eProcessSMSPROXY: return "SMSPROXY";
                case EProcess.eProcessSMSSender: return "SMSSender";
                case EProcess.eProcessSMSTopUpGateway: return "SMSTopUpGateway";
                case EProcess.eProcessSOCIALMEDIAPROXY: return "SOCIALMEDIAPROXY";
                // Lowercase letters inside the name are kept, so the text is "SOLcontrol" with a
                // lowercase c. This matches the member name exactly once the prefix is removed.
                case EProcess.eProcessSOLcontrol: return "SOLcontrol";
                case EProcess.eProcessSPB: return "SPB";
                case EProcess.eProcessServTime: return "ServTime";
                case EProcess.eProcessServiceProcessorNG: return "ServiceProcessorNG";
                case EProcess.eProcessServiceProxy: return "ServiceProxy";
                case EProcess.eProcessSetSubScription: return "SetSubScription";
                case EProcess.eProcessShippingHost: return "ShippingHost";
                case EProcess.eProcessShippingService: return "ShippingService";
                case EProcess.eProcessSmsDRH: return "SmsDRH";
                case EProcess.eProcessSmsQualityProcessor: return "SmsQualityProcessor";
                case EProcess.eProcessSmsRoutingPortal: return "SmsRoutingPortal";
                case EProcess.eProcessSmtpGuard: return "SmtpGuard";
                case EProcess.eProcessSnapShotCoordinator: return "SnapShotCoordinator";
                case EProcess.eProcessSnmpTp: return "SnmpTp";
                // A dot is inserted between the two words, giving "Spc.Framework".
                // eProcessSpcOutboundCarrier on the next line returns its name without a dot.
                case EProcess.eProcessSpcFramework: return "Spc.Framework";
                case EProcess.eProcessSpcOutboundCarrier: return "SpcOutboundCarrier";
                case EProcess.eProcessSqlFileLoader: return "SqlFileLoader";
                case EProcess.eProcessSr: return "Sr";
                case EProcess.eProcessSslProxyControl: return "SslProxyControl";
                case EProcess.eProcessStaleManager: return "StaleManager";
                case EProcess.eProcessStatGuard: return "StatGuard";
                case EProcess.eProcessStatLoader: return "StatLoader";
                case EProcess.eProcessStatMultiplex: return "StatMultiplex";
                case EProcess.eProcessStreamCollector: return "StreamCollector";
                case EProcess.eProcessStreamQueryServer: return "StreamQueryServer";
                case EProcess.eProcessStreamWriter: return "StreamWriter";
                case EProcess.eProcessStunServer: return "StunServer";
                case EProcess.eProcessStunServerGuard: return "StunServerGuard";
                case EProcess.eProcessSureStoreMirrorTest: return "SureStoreMirrorTest";
                case EProcess.eProcessSureStoreTest: return "SureStoreTest";
                case EProcess.eProcessSurestoreStepControl: return "SurestoreStepControl";
                case EProcess.eProcessSwitchBackup: return "SwitchBackup";
                case EProcess.eProcessSymLinker: return "SymLinker";
                case EProcess.eProcessTCPFORWARDER: return "TCPFORWARDER";
                case EProcess.eProcessTFV: return "TFV";
                case EProcess.eProcessTSDOffloaderController: return "TSDOffloaderController";
                case EProcess.eProcessTapManager: return "TapManager";
                case EProcess.eProcessTapServer: return "TapServer";
                case EProcess.eProcessTrafficAnalyzer: return "TrafficAnalyzer";
                case EProcess.eProcessTsproute: return "Tsproute";
                case EProcess.eProcessTwoVisionAgent: return "TwoVisionAgent";
                case EProcess.eProcessUBSGateway: return "UBSGateway";
                case EProcess.eProcessUdpEcho: return "UdpEcho";
                case EProcess.eProcessUkashFixer: return "UkashFixer";
                case EProcess.eProcessUkashGateway: return "UkashGateway";
                case EProcess.eProcessUserAccountViewer: return "UserAccountViewer";
                case EProcess.eProcessUserNotificationServer: return "UserNotificationServer";
                case EProcess.eProcessUserPaymentNotificationServer: return "UserPaymentNotificationServer";
                case EProcess.eProcessUserServer: return "UserServer";
                case EProcess.eProcessUserServerEmulator: return "UserServerEmulator";
                case EProcess.eProcessUserServerMobile: return "UserServerMobile";
                case EProcess.eProcessUserServerRequestHandler: return "UserServerRequestHandler";
                // Here the underscore becomes a hyphen, giving "V-Stun". Across this method, an
                // underscore in a member name is kept, turned into " / ", turned into parentheses
                // or turned into a hyphen, depending on the case. The text for a new member
                // therefore has to be written out rather than derived from its name.
                case EProcess.eProcessV_Stun: return "V-Stun";
                case EProcess.eProcessVATNumberServer: return "VATNumberServer";
                case EProcess.eProcessVATTableChecker: return "VATTableChecker";
                // The underscore and the lowercase tail are both kept, giving "VBS_lfm".
                case EProcess.eProcessVBS_lfm: return "VBS_lfm";
                case EProcess.eProcessVELOCITYSERVERNGMANAGER: return "VELOCITYSERVERNGMANAGER";
                case EProcess.eProcessVELOCITYTOOL: return "VELOCITYTOOL";
                case EProcess.eProcessVPVServer: return "VPVServer";
                case EProcess.eProcessVRS: return "VRS";
                // Capitalised CYNOTOR_ entries sit under V in the list but still map to text
                // beginning with "CYNOTOR". Alphabetical placement is not something any other code
                // depends on.
                case EProcess.eProcessCYNOTOR_DB2: return "CYNOTOR_DB2";
                case EProcess.eProcessCYNOTOR_Unix: return "CYNOTOR_Unix";
                // "VTPIPENGINECONTROL" belongs to a separate member from eProcessIpEngineControl,
                // which returns "IpEngineControl". The two texts share letters but differ in
                // casing and in their leading part.
                case EProcess.eProcessVTPIPENGINECONTROL: return "VTPIPENGINECONTROL";
                case EProcess.eProcessVdfToDb2: return "VdfToDb2";
                case EProcess.eProcessVelocityServer: return "VelocityServer";
                case EProcess.eProcessVelocityServer2007: return "VelocityServer2007";
                case EProcess.eProcessVelocityServerNG: return "VelocityServerNG";
                case EProcess.eProcessVerificationServer: return "VerificationServer";
                case EProcess.eProcessVerificationServerV2: return "VerificationServerV2";
                case EProcess.eProcessVersionDocServer: return "VersionDocServer";
                case EProcess.eProcessVersionDocWeb: return "VersionDocWeb";
                case EProcess.eProcessVersionServer: return "VersionServer";
                case EProcess.eProcessVersionServerFw: return "VersionServerFw";
                case EProcess.eProcessVirtualCardServerAllInOne: return "VirtualCardServerAllInOne";
                case EProcess.eProcessVmware: return "Vmware";
                case EProcess.eProcessVoiceTrading: return "VoiceTrading";
                case EProcess.eProcessVoipAccountTool: return "VoipAccountTool";
                case EProcess.eProcessVoipGateway: return "VoipGateway";
                case EProcess.eProcessVoipGuard: return "VoipGuard";
                case EProcess.eProcessVoipNodeProxy: return "VoipNodeProxy";
                case EProcess.eProcessVoipProxy: return "VoipProxy";
                case EProcess.eProcessVoipProxyNG: return "VoipProxyNG";
                case EProcess.eProcessVoipStatConv: return "VoipStatConv";
                case EProcess.eProcessVoipStatsToFile: return "VoipStatsToFile";
                // This shows a dotted name, "Cynotor.Ng.Framework.Default", while the member name
                // is written as one run of words.
                case EProcess.eProcessCynotorNgFrameworkDefault: return "Cynotor.Ng.Framework.Default";
                // "CynotorFrameworkTest" keeps its words joined with no dots, unlike the
                // Cynotor.Ng.Framework.Default text just above.
                case EProcess.eProcessCynotorFrameworkTest: return "CynotorFrameworkTest";
                case EProcess.eProcessCynotorHelloServer: return "CynotorHelloServer";
                case EProcess.eProcessCynotorSync: return "CynotorSync";
                case EProcess.eProcessVtpProxyControl: return "VtpProxyControl";
                case EProcess.eProcessVtpTcpProxy: return "VtpTcpProxy";
                case EProcess.eProcessWCFLibrary: return "WCFLibrary";
                case EProcess.eProcessWUGateway: return "WUGateway";
                case EProcess.eProcessWalletOneGateway: return "WalletOneGateway";
                case EProcess.eProcessWanFire: return "WanFire";
                case EProcess.eProcessWebCallServer: return "WebCallServer";
                case EProcess.eProcessWebDeliveryReports: return "WebDeliveryReports";
                case EProcess.eProcessWebGateway: return "WebGateway";
                case EProcess.eProcessWebGuard: return "WebGuard";
                case EProcess.eProcessWebGuardNG: return "WebGuardNG";
                case EProcess.eProcessWebMoneyGateway: return "WebMoneyGateway";
                case EProcess.eProcessWebMoneyGatewayNG: return "WebMoneyGatewayNG";
                case EProcess.eProcessWebProxy: return "WebProxy";
                case EProcess.eProcessWindowsFormsApplication2: return "WindowsFormsApplication2";
                case EProcess.eProcessWuProc: return "WuProc";
                case EProcess.eProcessWxxAlarm: return "WxxAlarm";
                case EProcess.eProcessWxxGateway: return "WxxGateway";
                case EProcess.eProcessZms: return "Zms";
                case EProcess.eProcessZongGateway: return "ZongGateway";
                // Every text from here to eProcessZMRDB starts with a lowercase letter, although
                // the member name after the prefix starts with a capital. For example,
                // eProcessDbsclient returns "dbsclient" and eProcessPControl returns "pControl". A
                // case-sensitive comparison with "Dbsclient" does not match.
                case EProcess.eProcessDbsclient: return "dbsclient";
                case EProcess.eProcessDbstore: return "dbstore";
                case EProcess.eProcessInterconnectstatsserver: return "interconnectstatsserver";
                case EProcess.eProcessItemoperator: return "itemoperator";
                // "loadbalancermonitorserver" is all lowercase, while
                // eProcessLOADBALANCERMONITORAGENT returns "LOADBALANCERMONITORAGENT" in capitals.
                // The two texts differ in casing and in their last word.
                case EProcess.eProcessLoadbalancermonitorserver: return "loadbalancermonitorserver";
                case EProcess.eProcessPControl: return "pControl";
                case EProcess.eProcessPControlNT: return "pControlNT";
                // The underscore is copied, and the 64 variant on the next line is its own member.
                // As a result, "rdcng_config" is a prefix of "rdcng_config64".
                case EProcess.eProcessRdcng_config: return "rdcng_config";
                case EProcess.eProcessRdcng_config64: return "rdcng_config64";
                case EProcess.eProcessRoberttest: return "sampletest";
                case EProcess.eProcessRoberttest2: return "sampletest2";
                // "rpdopng" and "RPDOP" above belong to different members. One is lowercase with
                // an "ng" tail, and the other is all capitals.
                case EProcess.eProcessRpdopng: return "rpdopng";
                case EProcess.eProcessSFlowCollector: return "sFlowCollector";
                case EProcess.eProcessSFlowPoller: return "sFlowPoller";
                case EProcess.eProcessSubscriptionserver: return "subscriptionserver";
                case EProcess.eProcessUdpmultiplier: return "udpmultiplier";
                case EProcess.eProcessVsnbls64: return "vsnbls64";
                case EProcess.eProcessVsncis64: return "vsncis64";
                case EProcess.eProcessVsncms64: return "vsncms64";
                case EProcess.eProcessVsnglos64: return "vsnglos64";
                case EProcess.eProcessVsnind64: return "vsnind64";
                case EProcess.eProcessVsnmbs64: return "vsnmbs64";
                case EProcess.eProcessVsnoqs64: return "vsnoqs64";
                // "vsnorf" and "vsnorf64" are separate members. Unlike the other vsn entries in
                // this run, "vsnorf" also has a form without the 64 suffix.
                case EProcess.eProcessVsnorf: return "vsnorf";
                case EProcess.eProcessVsnorf64: return "vsnorf64";
                // Only the first letter is lowered: the member eProcessZMRDB becomes "zMRDB", and
                // the remaining capitals are kept.
                case EProcess.eProcessZMRDB: return "zMRDB";
                // This case sits after the lowercase group but works like any other. The switch
                // picks a label by value, so moving the case changes nothing.
                case EProcess.eProcessRpGuard: return "RpGuard";
                // Reached for any value that has no case above. That includes an integer outside
                // the declared members cast to EProcess, and an EProcess member for which no case
                // has been written. Such values are not rejected; they still produce text.
                default:
                    // The cast to int gives the underlying number, so a value of 9999 that matched
                    // no case returns "Unknown process 9999". string.Format writes the number with
                    // the current culture's number format, which decides the sign shown for a
                    // negative value. No case text starts with "Unknown process", so a caller can
                    // tell this fallback from a known name by that prefix.
                    return string.Format("Unknown process {0}", (int)eProcess);
            }
        }
    }
}
