/*
 * Translates a process name into the matching EProcess member through one static lookup,
 * GetProcessEnumerator, which uses only local variables, so calls do not affect each other. The
 * input is compared against a long chain of fixed lowercase literals, each as a whole string and
 * case-insensitively by ordinal rules, and the first exact match decides the result. The chain is
 * cut into blocks. After each block a check returns at once if the working value has left its
 * starting member EProcess.eProcess, so later blocks are skipped. Text that matches no literal,
 * including null or empty input, comes back as EProcess.eProcess, and callers can test for that
 * value to mean "not found".
 */
using System;




using System.Net.Http;
using System.Net.Http.Headers;




namespace Cynotor.Ng.Fcr
{
    public partial class StatusInterfaceData
    {
        
        /// <summary>
        /// Maps one name to its EProcess member by comparing it with each literal in turn. There is
        /// no dictionary or hash, so the cost grows with how far down the chain the name sits: a
        /// name in the first block returns after a few comparisons, while an unknown name is
        /// compared against every literal before the default comes back. The argument is not
        /// trimmed or normalised, so callers must pass the bare name spelled exactly as the
        /// literals spell it, apart from letter case.
        /// </summary>
        public static EProcess GetProcessEnumerator(string cProcess)
        {
            // Seeds the result with EProcess.eProcess, the member every block-end check compares
            // against. This seed must stay distinct from all mapped members, because that is how
            // each check tells "found" from "not yet found". If a literal were mapped to
            // EProcess.eProcess itself, a hit on it would not trigger the early return, and the
            // search would run on to the final return with that same value.
            EProcess eProcess = EProcess.eProcess;

            // String.Compare with StringComparison.OrdinalIgnoreCase returns 0 only for a string
            // of equal length whose characters match after simple case folding, without using the
            // current culture. So 'APC', 'Apc' and 'apc' all reach the assignment below, while '
            // apc' with a leading space, 'apc.exe' or 'apc1' do not. A null argument compares as
            // less than any string instead of throwing, so null fails every test and ends as
            // EProcess.eProcess; an empty string likewise matches nothing.
            if (String.Compare(cProcess, "apc", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The first hit in an else-if chain wins and the rest of the block is skipped;
                // control goes straight to the check after the block, which returns this value.
                // Because each comparison is on the whole string, the order of branches within a
                // block does not change which member an input yields unless the same literal
                // appears twice. With a duplicate, only the earlier branch could ever be reached.
                eProcess = EProcess.eProcessAPC;
            }
            else if (String.Compare(cProcess, "arac", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessARAC;
            }
            else if (String.Compare(cProcess, "arinfileprocessor", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessARINFileProcessor;
            }
            else if (String.Compare(cProcess, "arinfileretriever", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessARINFileRetriever;
            }
            else if (String.Compare(cProcess, "asteriskdialout", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessASTERISKDIALOUT;
            }
            else if (String.Compare(cProcess, "accountprofilecacheserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Literals sharing a prefix stay apart because whole-string ordinal comparison
                // also requires equal length. Example: 'AccountServer' has 13 characters, fails
                // against this 25-character literal, and matches only at the next branch.
                eProcess = EProcess.eProcessAccountProfileCacheServer;
            }
            else if (String.Compare(cProcess, "accountserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessAccountServer;
            }
            else if (String.Compare(cProcess, "accountstatusserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessAccountStatusServer;
            }
            else if (String.Compare(cProcess, "activeapplicationchecker", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessActiveApplicationChecker;
            }
            else if (String.Compare(cProcess, "adac", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessAdac;
            }
            else if (String.Compare(cProcess, "alarmingmodelserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessAlarmingModelServer;
            }
            else if (String.Compare(cProcess, "alarmingportalserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessAlarmingPortalServer;
            }
            else if (String.Compare(cProcess, "aliveservice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessAliveService;
            }
            else if (String.Compare(cProcess, "altheonpoller", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessAltheonPoller;
            }
            else if (String.Compare(cProcess, "apkbuilder", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessApkBuilder;
            }
            else if (String.Compare(cProcess, "applegateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessAppleGateway;
            }
            else if (String.Compare(cProcess, "arbitrator", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessArbitrator;
            }
            else if (String.Compare(cProcess, "atmpoller", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessAtmPoller;
            }
            else if (String.Compare(cProcess, "atmrouteloader", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessAtmRouteLoader;
            }
            else if (String.Compare(cProcess, "autologinserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessAutoLoginServer;
            }
            else if (String.Compare(cProcess, "autorechargeserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessAutoRechargeServer;
            }
            else if (String.Compare(cProcess, "autorechargesettingsserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'AutoRechargeSettingsServer' is not taken by the earlier 'autorechargeserver'
                // branch: both start with the same fourteen characters, and at the fifteenth an
                // 'r' meets a 't', so that compare is nonzero and the search goes on to this
                // branch.
                eProcess = EProcess.eProcessAutoRechargeSettingsServer;
            }
            else if (String.Compare(cProcess, "bbqviewer", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessBBQViewer;
            }
            else if (String.Compare(cProcess, "btaserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessBTAServer;
            }
            else if (String.Compare(cProcess, "btav2", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessBTAV2;
            }
            else if (String.Compare(cProcess, "backofficeschedulerserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessBackOfficeSchedulerServer;
            }
            else if (String.Compare(cProcess, "bandwidthpoller", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessBandwidthPoller;
            }
            else if (String.Compare(cProcess, "bankingarchivemanager", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessBankingArchiveManager;
            }
            else if (String.Compare(cProcess, "bankingtoolservice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessBankingToolService;
            }
            else if (String.Compare(cProcess, "bankingtoolwebsite", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessBankingToolWebsite;
            }
            else if (String.Compare(cProcess, "bibitproc", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessBibitProc;
            }
            else if (String.Compare(cProcess, "blsmod", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessBlsMod;
            }
            else if (String.Compare(cProcess, "buis", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessBuis;
            }
            else if (String.Compare(cProcess, "bulksmsserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessBulkSMSServer;
            }
            else if (String.Compare(cProcess, "ccrviewer", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCCRViewer;
            }
            else if (String.Compare(cProcess, "cdrlegacytong", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Matching uses only the quoted literal. The spelling of the enum member plays no
                // part, so renaming the member does not change which input reaches it, while
                // editing the literal does.
                eProcess = EProcess.eProcessCDRLegacyToNg;
            }
            else if (String.Compare(cProcess, "chartsviewer", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessCHARTSVIEWER;
            }
            else if (String.Compare(cProcess, "clusterserverngx64", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                // 'clusterserverngx64' is tested here in the first block, well before
                // 'clusterserver' and 'clusterserverng' further down. Since matching is on the
                // whole string, 'ClusterServerNGx64' returns at the first block-end check.
                // 'ClusterServerNG' falls through this block and is found in the second, and
                // neither can be taken for the other.
                eProcess = EProcess.eProcessCLUSTERSERVERNGX64;
            }
            else if (String.Compare(cProcess, "connectionserver32", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                // 'connectionserver32' and 'connectionserver64' sit in this block, but the bare
                // 'connectionserver' is only in the second block. Input 'ConnectionServer64'
                // therefore returns after the first check. 'ConnectionServer' goes through every
                // comparison of the first block before it matches. A name with any other numeric
                // suffix matches none of the three.
                eProcess = EProcess.eProcessCONNECTIONSERVER32;
            }
            else if (String.Compare(cProcess, "connectionserver64", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessCONNECTIONSERVER64;
            }
            else if (String.Compare(cProcess, "cspaymentservice", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessCSPaymentservice;
            }
            else if (String.Compare(cProcess, "csqueryserver", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessCSQueryServer;
            }
            else if (String.Compare(cProcess, "cachematching", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCacheMatching;
            }
            else if (String.Compare(cProcess, "cardexpired", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCardExpired;
            }
            else if (String.Compare(cProcess, "carriertestserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCarrierTestServer;
            }
            else if (String.Compare(cProcess, "cashugateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCashUGateway;
            }
            else if (String.Compare(cProcess, "cashier", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'cashier' is tested before 'cashierinterfacetest', 'cashierserver' and
                // 'cashierxp'. Even so, 'CashierServer' does not stop here: its 13 characters
                // against 7 make the ordinal compare nonzero, and it goes on to its own branch.
                eProcess = EProcess.eProcessCashier;
            }
            else if (String.Compare(cProcess, "cashierinterfacetest", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCashierInterfaceTest;
            }
            else if (String.Compare(cProcess, "cashierserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCashierServer;
            }
            else if (String.Compare(cProcess, "cashierxp", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // This is the last branch of the first block. An input that gets past it without a
                // match leaves eProcess at its seed and drops to the check below.
                eProcess = EProcess.eProcessCashierXP;
            }
            // Block-end check: once any branch above has assigned a member, it differs from the
            // seed and the method returns immediately, skipping every later comparison. Worked
            // through for 'apc': the first branch assigns EProcess.eProcessAPC, the chain ends,
            // this test is true and the return is taken. For 'cataloghost' no branch above
            // matches, the test is false, and control moves on to the else branch that follows.
            if (eProcess != EProcess.eProcess)
            {
                // Returning here ends the search for every name found in the first block, so none
                // of the later comparisons run for them.
                return eProcess;
            }

            else if (String.Compare(cProcess, "cataloghost", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // This branch and the rest of its block are written as the else of the check
                // above, so they are evaluated only while eProcess still holds the seed. A new
                // name can be added to any block without touching the checks, as long as it is
                // joined with else if inside that block's chain.
                eProcess = EProcess.eProcessCatalogHost;
            }
            else if (String.Compare(cProcess, "catalogservice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCatalogService;
            }
            else if (String.Compare(cProcess, "checkdbstables", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCheckDbsTables;
            }
            else if (String.Compare(cProcess, "checkpartitions", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCheckPartitions;
            }
            else if (String.Compare(cProcess, "checksmtpserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCheckSmtpServer;
            }
            else if (String.Compare(cProcess, "cismod", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCisMod;
            }
            else if (String.Compare(cProcess, "clickandbuyoffice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessClickAndBuyOffice;
            }
            else if (String.Compare(cProcess, "clientsettingsserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessClientSettingsServer;
            }
            else if (String.Compare(cProcess, "clustercrypter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessClusterCrypter;
            }
            else if (String.Compare(cProcess, "clustermanager", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessClusterManager;
            }
            else if (String.Compare(cProcess, "clusterserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessClusterServer;
            }
            else if (String.Compare(cProcess, "clusterserverng", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The trailing 'ng' is part of the literal, so 'clusterserverng' and the preceding
                // 'clusterserver' select different members. Input with a space, such as
                // 'ClusterServer NG', matches neither and falls through to the default.
                eProcess = EProcess.eProcessClusterServerNG;
            }
            else if (String.Compare(cProcess, "clustering", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessClustering;
            }
            else if (String.Compare(cProcess, "clustering2009", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'clustering2009' differs from 'clustering' only by its digits. Digits have no
                // case and are compared by code, so the input must carry exactly these four digits
                // to land here; 'Clustering' alone stops at the branch before.
                eProcess = EProcess.eProcessClustering2009;
            }
            else if (String.Compare(cProcess, "cmsmod", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCmsMod;
            }
            else if (String.Compare(cProcess, "coinserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCoinServer;
            }
            else if (String.Compare(cProcess, "connectionserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessConnectionServer;
            }
            else if (String.Compare(cProcess, "contraguard", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessContraGuard;
            }
            else if (String.Compare(cProcess, "costcalculator", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCostCalculator;
            }
            else if (String.Compare(cProcess, "crashfcrdump", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCrashFcrDump;
            }
            else if (String.Compare(cProcess, "cyclecontrol", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCycleControl;
            }
            else if (String.Compare(cProcess, "db2portalserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessDB2PortalServer;
            }
            else if (String.Compare(cProcess, "dbsengv3", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessDBSENGV3;
            }
            else if (String.Compare(cProcess, "ddatproc", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessDDATPROC;
            }
            else if (String.Compare(cProcess, "displauncher_testversion", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'displauncher_testversion' is tested before 'displauncher'. The underscore is an
                // ordinary character to an ordinal compare, so 'displauncher-testversion' with a
                // hyphen, or 'displauncher testversion' with a space, matches neither literal and
                // ends at the default.
                eProcess = EProcess.eProcessDISPLAUNCHER_TESTVERSION;
            }
            else if (String.Compare(cProcess, "dtausgateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessDTAUSGateway;
            }
            else if (String.Compare(cProcess, "datacontrolprocessor", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessDataControlProcessor;
            }
            else if (String.Compare(cProcess, "datanode", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessDataNode;
            }
            else if (String.Compare(cProcess, "db2sync", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'db2sync' and 'db2portalserver' share the 'db2' start but are separate exact
                // keys. 'DB2Sync' folds to the same letters, keeps its digit unchanged, and
                // matches here only.
                eProcess = EProcess.eProcessDb2Sync;
            }
            else if (String.Compare(cProcess, "dbseng", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'dbsengv3' appears earlier in this block than 'dbseng'. As with every such pair,
                // the whole-string compare makes their order irrelevant: 'DbsEng' passes the
                // longer literal on length and reaches only this branch.
                eProcess = EProcess.eProcessDbseng;
            }
            else if (String.Compare(cProcess, "delaymeasurementrecorder", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessDelayMeasurementRecorder;
            }
            else if (String.Compare(cProcess, "displauncher", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessDispLauncher;
            }
            else if (String.Compare(cProcess, "dnsguard", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessDnsGuard;
            }
            else if (String.Compare(cProcess, "dnsportal", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessDnsPortal;
            }
            else if (String.Compare(cProcess, "e1control", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessE1Control;
            }
            else if (String.Compare(cProcess, "errorserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessERRORSERVER;
            }
            else if (String.Compare(cProcess, "ev_aspdotnet", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The 'ev_' literals run through the rest of this block and into the next. The
                // underscore must be present in the input, so 'EV_DotNetRuntime' matches the
                // literal below, but 'EV DotNetRuntime' or 'evdotnetruntime' do not.
                eProcess = EProcess.eProcessEV_ASPDOTNET;
            }
            else if (String.Compare(cProcess, "ev_checktime", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_CheckTime;
            }
            else if (String.Compare(cProcess, "ev_dotnetruntime", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_DOTNETRuntime;
            }
            else if (String.Compare(cProcess, "ev_iaantmon", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_IAANTMON;
            }
            else if (String.Compare(cProcess, "ev_msmq", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_MSMQ;
            }
            else if (String.Compare(cProcess, "ev_meinberg", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_Meinberg;
            }
            else if (String.Compare(cProcess, "ev_nps", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_NPS;
            }
            else if (String.Compare(cProcess, "ev_ntp", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_NTP;
            }
            else if (String.Compare(cProcess, "ev_quancom", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_Quancom;
            }
            else if (String.Compare(cProcess, "ev_restartmanager", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_RestartManager;
            }
            else if (String.Compare(cProcess, "ev_servicecontrolmanager", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_ServiceControlManager;
            }
            else if (String.Compare(cProcess, "ev_softwaremirror", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_SoftwareMirror;
            }
            else if (String.Compare(cProcess, "ev_srv", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_Srv;
            }
            else if (String.Compare(cProcess, "ev_supportss7", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // This is the last branch of the second block. An input that has passed it without
                // a match still holds the seed and goes to the second check.
                eProcess = EProcess.eProcessEV_SupportSS7;
            }
            // Second block-end check, with the same logic as after the first block. Example:
            // 'EV_Srv' matches in the block above, makes this test true and returns, so
            // 'ev_termservice' and every later literal are never compared.
            if (eProcess != EProcess.eProcess)
            {
                return eProcess;
            }

            else if (String.Compare(cProcess, "ev_termservice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The 'ev_' group continues into this third block. Splitting a family of names
                // across blocks does not change any result; it only changes how many comparisons
                // run before a given name is reached.
                eProcess = EProcess.eProcessEV_TermService;
            }
            else if (String.Compare(cProcess, "ev_vsnatmvoice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_VSNATMVoice;
            }
            else if (String.Compare(cProcess, "ev_vsne3", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_VSNE3;
            }
            else if (String.Compare(cProcess, "ev_vsnmsvoip", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'ev_vsnmsvoip' and the next literal, 'ev_vsnzlvoip', are the same length and
                // differ only in two middle letters. The ordinal compare checks each position, so
                // either input selects only its own branch.
                eProcess = EProcess.eProcessEV_CYNOTORMsVoip;
            }
            else if (String.Compare(cProcess, "ev_vsnzlvoip", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_CYNOTORZlVoip;
            }
            else if (String.Compare(cProcess, "ev_w32time", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_W32Time;
            }
            else if (String.Compare(cProcess, "ev_was", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_WAS;
            }
            else if (String.Compare(cProcess, "ev_windowstimeservice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEV_WindowsTimeService;
            }
            else if (String.Compare(cProcess, "engine", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'engine' and 'enginec' differ by one trailing letter. 'EngineC' has seven
                // characters, so it is unequal to the six-character 'engine' here and matches the
                // next branch.
                eProcess = EProcess.eProcessEngine;
            }
            else if (String.Compare(cProcess, "enginec", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEnginec;
            }
            else if (String.Compare(cProcess, "envoygateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEnvoyGateway;
            }
            else if (String.Compare(cProcess, "eventlog", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEventLog;
            }
            else if (String.Compare(cProcess, "eventlogguard", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessEventLogGuard;
            }
            else if (String.Compare(cProcess, "fcrtests", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFCRTests;
            }
            else if (String.Compare(cProcess, "frdserverproxy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFRDServerProxy;
            }
            else if (String.Compare(cProcess, "frtestapp", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFRTestApp;
            }
            else if (String.Compare(cProcess, "fcr2ccr", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFcr2Ccr;
            }
            else if (String.Compare(cProcess, "feedbackparser", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFeedbackParser;
            }
            else if (String.Compare(cProcess, "filedistributer", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFileDistributer;
            }
            else if (String.Compare(cProcess, "fileloader", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFileLoader;
            }
            else if (String.Compare(cProcess, "filemultiplexer", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFileMultiplexer;
            }
            else if (String.Compare(cProcess, "flowboundsprocessor", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFlowBoundsProcessor;
            }
            else if (String.Compare(cProcess, "flowcontrolviewer", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFlowControlViewer;
            }
            else if (String.Compare(cProcess, "floweventsprocessor", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFlowEventsProcessor;
            }
            else if (String.Compare(cProcess, "flowhost", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFlowHost;
            }
            else if (String.Compare(cProcess, "flowmaster", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFlowMaster;
            }
            else if (String.Compare(cProcess, "frd_db2", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessFrd_Db2;
            }
            else if (String.Compare(cProcess, "gci2", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGCI2;
            }
            else if (String.Compare(cProcess, "gcinterface", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGCInterface;
            }
            else if (String.Compare(cProcess, "gcoffice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGCOffice;
            }
            else if (String.Compare(cProcess, "gcserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGCServer;
            }
            else if (String.Compare(cProcess, "gcserver(cs)", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'gcserver', 'gcserver(cs)' and 'gcserver(voip)' are separate literals. The
                // parentheses are plain characters in an ordinal compare, not pattern syntax.
                // Input 'GCServer(CS)' matches this branch, while 'GCServer (CS)' with a space
                // matches none of the three and returns the default.
                eProcess = EProcess.eProcessGCServer_CS_;
            }
            else if (String.Compare(cProcess, "gcserver(voip)", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Letters inside the parentheses are case-folded like any others, so
                // 'gcserver(VoIP)' lands on this branch as well.
                eProcess = EProcess.eProcessGCServer_VOIP_;
            }
            else if (String.Compare(cProcess, "gms_bach", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGMS_BACH;
            }
            else if (String.Compare(cProcess, "gms_pet", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGMS_PET;
            }
            else if (String.Compare(cProcess, "gms_pim", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The 'gms_' literals differ only after the underscore, so each compare has to
                // reach those letters before it can fail. Example: 'GMS_PIM' fails against
                // 'gms_bach' by length and against 'gms_pet' at the sixth character, then matches
                // here.
                eProcess = EProcess.eProcessGMS_PIM;
            }
            else if (String.Compare(cProcess, "gms_pom", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGMS_POM;
            }
            else if (String.Compare(cProcess, "genericbulkloader", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGenericBulkLoader;
            }
            else if (String.Compare(cProcess, "geocallserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGeoCallServer;
            }
            else if (String.Compare(cProcess, "getcurrencies2008", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGetCurrencies2008;
            }
            else if (String.Compare(cProcess, "globalcollectgateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGlobalCollectGateway;
            }
            else if (String.Compare(cProcess, "glosmod", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGlosMod;
            }
            else if (String.Compare(cProcess, "googlegateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGoogleGateway;
            }
            else if (String.Compare(cProcess, "graphalarming", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGraphAlarming;
            }
            else if (String.Compare(cProcess, "gsmproxy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessGsmProxy;
            }
            else if (String.Compare(cProcess, "guard", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'guard' is also the tail of other literals such as 'pingguard' and 'webguard'.
                // Only whole-string equality counts, so 'Guard' matches here, and 'PingGuard' is
                // left for its own branch in a later block.
                eProcess = EProcess.eProcessGuard;
            }
            else if (String.Compare(cProcess, "httpsubsysteminterface", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessHTTPSUBSYSTEMINTERFACE;
            }
            else if (String.Compare(cProcess, "hardware / driver vsnmsvoip", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The three 'hardware / driver ...' literals contain a slash with a space on each
                // side. The input must reproduce that spacing exactly, since neither side is
                // trimmed or collapsed. 'Hardware / Driver VsnSdh' matches the next literal, while
                // 'Hardware/Driver VsnSdh' matches nothing.
                eProcess = EProcess.eProcessHardware_DriverCynotorMsVoip;
            }
            else if (String.Compare(cProcess, "hardware / driver vsnsdh", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessHardware_DriverCynotorSdh;
            }
            else if (String.Compare(cProcess, "hardware / driver vsnzlvoip", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessHardware_DriverCynotorZlVoip;
            }
            // Third block-end check. Worked example: 'HtmlVoipClient' fails every comparison in
            // the first three blocks and reaches this test with eProcess still at the seed. It
            // goes on to the next block, where it matches on the second branch.
            if (eProcess != EProcess.eProcess)
            {
                return eProcess;
            }

            else if (String.Compare(cProcess, "hitlistrequester", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessHitListRequester;
            }
            else if (String.Compare(cProcess, "htmlvoipclient", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessHtmlVoipClient;
            }
            else if (String.Compare(cProcess, "idealgateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessIDealGateway;
            }
            else if (String.Compare(cProcess, "ideal", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessIdeal;
            }
            else if (String.Compare(cProcess, "incassoprocessingguard", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessIncassoProcessingGuard;
            }
            else if (String.Compare(cProcess, "incassoprocessinginterface", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessIncassoProcessingInterface;
            }
            else if (String.Compare(cProcess, "ind", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Short literals such as 'ind' and 'insp' match only those exact three or four
                // letters. 'Index' or 'Inspector' are longer, fail by length, and fall through to
                // whatever follows.
                eProcess = EProcess.eProcessInd;
            }
            else if (String.Compare(cProcess, "insp", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Ordinal ignore-case folding does not use the current culture, so 'INSP' matches
                // this literal even under a culture whose casing rules treat dotted and dotless i
                // differently. The same holds for every other literal containing an i.
                eProcess = EProcess.eProcessInsp;
            }
            else if (String.Compare(cProcess, "instantbot", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessInstantBot;
            }
            else if (String.Compare(cProcess, "instantbot_rdc", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessInstantBot_RDC;
            }
            else if (String.Compare(cProcess, "intel raid controller", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessIntelRaidController;
            }
            else if (String.Compare(cProcess, "invoiceserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessInvoiceServer;
            }
            else if (String.Compare(cProcess, "ipenginecontrol", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessIpEngineControl;
            }
            else if (String.Compare(cProcess, "ipenginesite", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessIpEngineSite;
            }
            else if (String.Compare(cProcess, "iptoasn", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessIpToAsn;
            }
            else if (String.Compare(cProcess, "isup", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessIsup;
            }
            else if (String.Compare(cProcess, "junxion", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessJunXion;
            }
            else if (String.Compare(cProcess, "kongsharecheck", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessKongShareCheck;
            }
            else if (String.Compare(cProcess, "loadbalancermonitoragent", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessLOADBALANCERMONITORAGENT;
            }
            else if (String.Compare(cProcess, "localaccessserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessLocalAccessServer;
            }
            else if (String.Compare(cProcess, "lsr", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessLsr;
            }
            else if (String.Compare(cProcess, "managementserviceng64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'managementserviceng64' is tested here and 'managementserviceng' several
                // branches later. 'ManagementServiceNG' has 19 characters, so it is unequal to
                // this 21-character literal and continues down to its own branch.
                eProcess = EProcess.eProcessMANAGEMENTSERVICENG64;
            }
            else if (String.Compare(cProcess, "mboffice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMBOffice;
            }
            else if (String.Compare(cProcess, "mpf", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMPF;
            }
            else if (String.Compare(cProcess, "mt940splitter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMT940Splitter;
            }
            else if (String.Compare(cProcess, "mtp3", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMTP3;
            }
            else if (String.Compare(cProcess, "machineguard", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMachineGuard;
            }
            else if (String.Compare(cProcess, "mailproxy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMailProxy;
            }
            else if (String.Compare(cProcess, "managementserviceng", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessManagementServiceNG;
            }
            else if (String.Compare(cProcess, "mbsmod", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMbsMod;
            }
            else if (String.Compare(cProcess, "message2database", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMessage2Database;
            }
            else if (String.Compare(cProcess, "messagequeueserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMessageQueueServer;
            }
            else if (String.Compare(cProcess, "mobilepushserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMobilePushServer;
            }
            else if (String.Compare(cProcess, "mobileusermanagement", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMobileUserManagement;
            }
            else if (String.Compare(cProcess, "moneybookersproc", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMoneyBookersProc;
            }
            else if (String.Compare(cProcess, "moneyservice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // The branches here are not in alphabetical order, as this literal sits between
                // two that share another prefix. That does not affect any result, because each
                // literal is an exact key; only the number of comparisons before a match depends
                // on position.
                eProcess = EProcess.eProcessMoneyService;
            }
            else if (String.Compare(cProcess, "moneybookersgateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMoneybookersGateway;
            }
            else if (String.Compare(cProcess, "monitorserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMonitorServer;
            }
            else if (String.Compare(cProcess, "mosfrontend", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMosFrontEnd;
            }
            else if (String.Compare(cProcess, "mosmqdb2save", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMosMqDb2Save;
            }
            else if (String.Compare(cProcess, "mosnodelib", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMosNodeLib;
            }
            else if (String.Compare(cProcess, "mosprocessor", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMosProcessor;
            }
            else if (String.Compare(cProcess, "mqtodb2", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessMqToDb2;
            }
            else if (String.Compare(cProcess, "nsafileloader", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessNSAFileLoader;
            }
            else if (String.Compare(cProcess, "ngserviceconfigportal", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessNgServiceConfigPortal;
            }
            else if (String.Compare(cProcess, "nikkicream", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessNikkiCream;
            }
            else if (String.Compare(cProcess, "normalizedstatisticsapplication", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessNormalizedStatisticsApplication;
            }
            else if (String.Compare(cProcess, "notification", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'notification' is followed, here and in the next block, by several longer
                // literals that start with the same word. 'Notification' matches only this branch,
                // and 'NotificationServer' passes it by length.
                eProcess = EProcess.eProcessNotification;
            }
            else if (String.Compare(cProcess, "notificationarchiver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessNotificationArchiver;
            }
            else if (String.Compare(cProcess, "notificationpostprocessor", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessNotificationPostProcessor;
            }
            // Fourth block-end check. 'NotificationProvider' fails every branch of the four blocks
            // above; against 'notificationpostprocessor', for instance, it first differs at the
            // fourteenth character. The test is therefore false, and the search resumes with the
            // next block, whose first branch matches it.
            if (eProcess != EProcess.eProcess)
            {
                return eProcess;
            }

            else if (String.Compare(cProcess, "notificationprovider", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessNotificationProvider;
            }
            else if (String.Compare(cProcess, "notificationserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessNotificationServer;
            }
            else if (String.Compare(cProcess, "notificationserverng", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessNotificationServerNG;
            }
            else if (String.Compare(cProcess, "onnetserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessONNETSERVER;
            }
            else if (String.Compare(cProcess, "objectsafe", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessObjectSafe;
            }
            else if (String.Compare(cProcess, "ochestrator", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessOchestrator;
            }
            else if (String.Compare(cProcess, "ocismod", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessOcisMod;
            }
            else if (String.Compare(cProcess, "openmanagemonitor", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessOpenManageMonitor;
            }
            else if (String.Compare(cProcess, "opsview", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessOpsview;
            }
            else if (String.Compare(cProcess, "oqsmod", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessOqsMod;
            }
            else if (String.Compare(cProcess, "orderhost", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessOrderHost;
            }
            else if (String.Compare(cProcess, "orderservice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessOrderService;
            }
            else if (String.Compare(cProcess, "pas", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPAS;
            }
            else if (String.Compare(cProcess, "pda", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPDA;
            }
            else if (String.Compare(cProcess, "pdfinvoicegenerator", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'pdfinvoicegenerator' and 'pdfinvoices' share their first ten characters and
                // then diverge. 'PDFInvoices' has 11 characters, fails against this 19-character
                // literal, and matches the next branch.
                eProcess = EProcess.eProcessPDFINVOICEGENERATOR;
            }
            else if (String.Compare(cProcess, "pdfinvoices", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPDFInvoices;
            }
            else if (String.Compare(cProcess, "processowner", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPROCESSOWNER;
            }
            else if (String.Compare(cProcess, "prototypeodbctextdriver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPROTOTYPEODBCTEXTDRIVER;
            }
            else if (String.Compare(cProcess, "pswincomoffice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPSWinComOffice;
            }
            else if (String.Compare(cProcess, "partyhost", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPartyHost;
            }
            else if (String.Compare(cProcess, "partyservice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPartyService;
            }
            else if (String.Compare(cProcess, "paybycashgateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPayByCashGateway;
            }
            else if (String.Compare(cProcess, "paydistributer", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPayDistributer;
            }
            else if (String.Compare(cProcess, "payongateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPayOnGateway;
            }
            else if (String.Compare(cProcess, "paypal backoffice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPayPalBackOffice;
            }
            else if (String.Compare(cProcess, "paypal server", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPayPalServer;
            }
            else if (String.Compare(cProcess, "paypalgateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPayPalGateway;
            }
            else if (String.Compare(cProcess, "paypaltransactions", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPayPalTransactions;
            }
            else if (String.Compare(cProcess, "paymentalarm", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPaymentAlarm;
            }
            else if (String.Compare(cProcess, "paymentdataserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPaymentDataServer;
            }
            else if (String.Compare(cProcess, "paymenteventsprocessor", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPaymentEventsProcessor;
            }
            else if (String.Compare(cProcess, "paymentguardautomail", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPaymentGuardAutoMail;
            }
            else if (String.Compare(cProcess, "paymentservice", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPaymentService;
            }
            else if (String.Compare(cProcess, "paymentservicefileretriever", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPaymentServiceFileRetriever;
            }
            else if (String.Compare(cProcess, "paymentserviceng", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPaymentServiceNG;
            }
            else if (String.Compare(cProcess, "paymentstatusserver", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPaymentStatusServer;
            }
            else if (String.Compare(cProcess, "paymentstatusservice", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPaymentStatusService;
            }
            else if (String.Compare(cProcess, "payzus", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPayzus;
            }
            else if (String.Compare(cProcess, "payzusfilemanager", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPayzusFileManager;
            }
            else if (String.Compare(cProcess, "payzusfrontend", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPayzusFrontEnd;
            }
            else if (String.Compare(cProcess, "peyzogateway", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPeyzoGateway;
            }
            else if (String.Compare(cProcess, "peyzogatewayng", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPeyzoGatewayNG;
            }
            else if (String.Compare(cProcess, "pingguard", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPingGuard;
            }
            else if (String.Compare(cProcess, "policyserver", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPolicyServer;
            }
            else if (String.Compare(cProcess, "portalclienttest", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPortalClientTest;
            }
            else if (String.Compare(cProcess, "portalservertest", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPortalServerTest;
            }
            else if (String.Compare(cProcess, "pricingserver", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPricingServer;
            }
            else if (String.Compare(cProcess, "processreporter", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessProcessReporter;
            }
            else if (String.Compare(cProcess, "protoruleserver", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessProtoRuleServer;
            }
            else if (String.Compare(cProcess, "purchasefrauddetector", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPurchaseFraudDetector;
            }
            // Fifth block-end check. 'PurchaseFraudDetector' matches the last branch above, so
            // this test returns it. 'PurchaseServer' is not found above and is taken by the first
            // comparison after this check.
            if (eProcess != EProcess.eProcess) 
            {
                return eProcess;
            }

            else if (String.Compare(cProcess, "purchaseserver", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessPurchaseServer;
            }
            else if (String.Compare(cProcess, "queueguardlib", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                // 'queueguardlib' is tested ahead of 'queueguard'. Only exact equality counts, so
                // 'QueueGuard' is not caught by this longer, earlier literal and matches four
                // branches later.
                eProcess = EProcess.eProcessQUEUEGUARDLIB;
            }
            else if (String.Compare(cProcess, "qsstats", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessQsStats;
            }
            else if (String.Compare(cProcess, "queryserver", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessQueryServer;
            }
            else if (String.Compare(cProcess, "queryserveremulator", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessQueryServerEmulator;
            }
            else if (String.Compare(cProcess, "queueguard", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessQueueGuard;
            }
            else if (String.Compare(cProcess, "radsdh", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessRADSDH;
            }
            else if (String.Compare(cProcess, "rdcsms64", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                // 'rdcsms64' is tested here, while 'rdcsms' sits further down the same block. The
                // literals in this run come in pairs with and without a trailing '64', and each is
                // its own key. So 'RdcTap64' yields only the member under its own branch and
                // 'RdcTap' the other, with no fallback from one to the other.
                eProcess = EProcess.eProcessRDCSMS64;
            }
            else if (String.Compare(cProcess, "rdctap", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessRDCTAP;
            }
            else if (String.Compare(cProcess, "rdctap64", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessRDCTAP64;
            }
            else if (String.Compare(cProcess, "rdcusi", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessRDCUSI;
            }
            else if (String.Compare(cProcess, "rdcusi64", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessRDCUSI64;
            }
            else if (String.Compare(cProcess, "rdcwan", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessRDCWAN;
            }
            else if (String.Compare(cProcess, "rdcwan64", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessRDCWAN64;
            }
            else if (String.Compare(cProcess, "researchserver", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessRESEARCHSERVER;
            }
            else if (String.Compare(cProcess, "rpdop", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessRPDOP;
            }
            else if (String.Compare(cProcess, "rcbasedevelop", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRcBaseDevelop;
            }
            else if (String.Compare(cProcess, "rdis", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRdIS;
            }
            else if (String.Compare(cProcess, "rdcsms", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRdcSms;
            }
            else if (String.Compare(cProcess, "resellercacheserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessResellerCacheServer;
            }
            else if (String.Compare(cProcess, "resellermodule", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessResellerModule;
            }
            else if (String.Compare(cProcess, "resellersite", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessResellerSite;
            }
            else if (String.Compare(cProcess, "resourcecontrollerng", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessResourceControllerNG;
            }
            else if (String.Compare(cProcess, "retrytransmodule", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRetryTransModule;
            }
            else if (String.Compare(cProcess, "ruleprocessor", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // Five literals begin with 'ruleprocessor', and the bare one is tested first.
                // 'RuleProcessorNg' passes it because its two extra letters make the lengths
                // unequal, and it matches two branches later.
                eProcess = EProcess.eProcessRuleProcessor;
            }
            else if (String.Compare(cProcess, "ruleprocessorattributeconfigurator", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRuleProcessorAttributeConfigurator;
            }
            else if (String.Compare(cProcess, "ruleprocessorng", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRuleProcessorNg;
            }
            else if (String.Compare(cProcess, "ruleprocessorportal", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRuleProcessorPortal;
            }
            else if (String.Compare(cProcess, "ruleprocessortestclient", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRuleProcessorTestClient;
            }
            else if (String.Compare(cProcess, "ruleserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRuleServer;
            }
            else if (String.Compare(cProcess, "saldoreader", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSALDOREADER;
            }
            else if (String.Compare(cProcess, "sdhcontrol", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSDHControl;
            }
            else if (String.Compare(cProcess, "serviceprocessorng build902", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'serviceprocessorng build902' contains a space followed by 'build902', and
                // 'serviceprocessorng' is a separate branch further down. Input
                // 'ServiceProcessorNG' matches only that later branch. 'ServiceProcessorNG
                // Build902' matches here, because the letters are case-folded and the digits are
                // compared unchanged.
                eProcess = EProcess.eProcessSERVICEPROCESSORNGBUILD902;
            }
            else if (String.Compare(cProcess, "smsproxy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSMSPROXY;
            }
            else if (String.Compare(cProcess, "smssender", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSMSSender;
            }
            else if (String.Compare(cProcess, "smstopupgateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSMSTopUpGateway;
            }
            else if (String.Compare(cProcess, "socialmediaproxy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSOCIALMEDIAPROXY;
            }
            else if (String.Compare(cProcess, "solcontrol", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSOLcontrol;
            }
            else if (String.Compare(cProcess, "spb", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSPB;
            }
            else if (String.Compare(cProcess, "servtime", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessServTime;
            }
            else if (String.Compare(cProcess, "serviceprocessorng", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessServiceProcessorNG;
            }
            else if (String.Compare(cProcess, "serviceproxy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessServiceProxy;
            }
            else if (String.Compare(cProcess, "setsubscription", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSetSubScription;
            }
            else if (String.Compare(cProcess, "shippinghost", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessShippingHost;
            }
            else if (String.Compare(cProcess, "shippingservice", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessShippingService;
            }
            else if (String.Compare(cProcess, "smsdrh", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSmsDRH;
            }
            else if (String.Compare(cProcess, "smsqualityprocessor", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSmsQualityProcessor;
            }
            else if (String.Compare(cProcess, "smsroutingportal", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSmsRoutingPortal;
            }
            else if (String.Compare(cProcess, "smtpguard", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSmtpGuard;
            }
            else if (String.Compare(cProcess, "snapshotcoordinator", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSnapShotCoordinator;
            }
            // Sixth block-end check. 'SnapShotCoordinator' matches the branch just above and
            // returns here. 'SnmpTp' falls through and matches the first branch after this check.
            if (eProcess != EProcess.eProcess)
            {
                return eProcess;
            }

            else if (String.Compare(cProcess, "snmptp", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSnmpTp;
            }
            else if (String.Compare(cProcess, "spc.framework", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                // 'spc.framework' contains a literal dot. String.Compare does no pattern matching,
                // so 'spcXframework' or 'spcframework' do not match; only a dot in that position
                // does.
                eProcess = EProcess.eProcessSpcFramework;
            }
            else if (String.Compare(cProcess, "spcoutboundcarrier", StringComparison.OrdinalIgnoreCase) == 0) 
            {
                eProcess = EProcess.eProcessSpcOutboundCarrier;
            }
            else if (String.Compare(cProcess, "sqlfileloader", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSqlFileLoader;
            }
            else if (String.Compare(cProcess, "sr", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'sr' is a two-letter literal. It matches only a two-character input 'sr' in
                // either case, and longer names that begin with 'sr' are unaffected by it.
                eProcess = EProcess.eProcessSr;
            }
            else if (String.Compare(cProcess, "sslproxycontrol", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSslProxyControl;
            }
            else if (String.Compare(cProcess, "stalemanager", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessStaleManager;
            }
            else if (String.Compare(cProcess, "statguard", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessStatGuard;
            }
            else if (String.Compare(cProcess, "statloader", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessStatLoader;
            }
            else if (String.Compare(cProcess, "statmultiplex", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessStatMultiplex;
            }
            else if (String.Compare(cProcess, "streamcollector", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessStreamCollector;
            }
            else if (String.Compare(cProcess, "streamqueryserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessStreamQueryServer;
            }
            else if (String.Compare(cProcess, "streamwriter", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessStreamWriter;
            }
            else if (String.Compare(cProcess, "stunserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessStunServer;
            }
            else if (String.Compare(cProcess, "stunserverguard", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessStunServerGuard;
            }
            else if (String.Compare(cProcess, "surestoremirrortest", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSureStoreMirrorTest;
            }
            else if (String.Compare(cProcess, "surestoretest", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSureStoreTest;
            }
            else if (String.Compare(cProcess, "surestorestepcontrol", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSurestoreStepControl;
            }
            else if (String.Compare(cProcess, "switchbackup", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSwitchBackup;
            }
            else if (String.Compare(cProcess, "symlinker", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSymLinker;
            }
            else if (String.Compare(cProcess, "tcpforwarder", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessTCPFORWARDER;
            }
            else if (String.Compare(cProcess, "tfv", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessTFV;
            }
            else if (String.Compare(cProcess, "tsdoffloadercontroller", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessTSDOffloaderController;
            }
            else if (String.Compare(cProcess, "tapmanager", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessTapManager;
            }
            else if (String.Compare(cProcess, "tapserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessTapServer;
            }
            else if (String.Compare(cProcess, "trafficanalyzer", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessTrafficAnalyzer;
            }
            else if (String.Compare(cProcess, "tsproute", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessTsproute;
            }
            else if (String.Compare(cProcess, "twovisionagent", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessTwoVisionAgent;
            }
            else if (String.Compare(cProcess, "ubsgateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessUBSGateway;
            }
            else if (String.Compare(cProcess, "udpecho", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessUdpEcho;
            }
            else if (String.Compare(cProcess, "ukashfixer", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessUkashFixer;
            }
            else if (String.Compare(cProcess, "ukashgateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessUkashGateway;
            }
            else if (String.Compare(cProcess, "useraccountviewer", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessUserAccountViewer;
            }
            else if (String.Compare(cProcess, "usernotificationserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessUserNotificationServer;
            }
            else if (String.Compare(cProcess, "userpaymentnotificationserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessUserPaymentNotificationServer;
            }
            else if (String.Compare(cProcess, "userserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'userserver' is followed by three longer literals with the same start.
                // 'UserServerMobile' fails here on length and reaches its own branch two
                // comparisons later.
                eProcess = EProcess.eProcessUserServer;
            }
            else if (String.Compare(cProcess, "userserveremulator", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessUserServerEmulator;
            }
            else if (String.Compare(cProcess, "userservermobile", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessUserServerMobile;
            }
            else if (String.Compare(cProcess, "userserverrequesthandler", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessUserServerRequestHandler;
            }
            else if (String.Compare(cProcess, "v-stun", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'v-stun' contains a hyphen. An underscore or space in its place, as in 'v_stun',
                // is a different character to the ordinal compare and misses this branch.
                eProcess = EProcess.eProcessV_Stun;
            }
            else if (String.Compare(cProcess, "vatnumberserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVATNumberServer;
            }
            else if (String.Compare(cProcess, "vattablechecker", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVATTableChecker;
            }
            else if (String.Compare(cProcess, "vbs_lfm", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVBS_lfm;
            }
            else if (String.Compare(cProcess, "velocityserverngmanager", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVELOCITYSERVERNGMANAGER;
            }
            else if (String.Compare(cProcess, "velocitytool", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVELOCITYTOOL;
            }
            else if (String.Compare(cProcess, "vpvserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVPVServer;
            }
            else if (String.Compare(cProcess, "vrs", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVRS;
            }
            else if (String.Compare(cProcess, "cynotor_db2", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCYNOTOR_DB2;
            }
            else if (String.Compare(cProcess, "cynotor_unix", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCYNOTOR_Unix;
            }
            else if (String.Compare(cProcess, "vtpipenginecontrol", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVTPIPENGINECONTROL;
            }
            // Seventh block-end check. 'VtpIpEngineControl' is the last name that can return here.
            // 'VdfToDb2' falls through to the next block and matches its first branch.
            if (eProcess != EProcess.eProcess)
            {
                return eProcess;
            }

            else if (String.Compare(cProcess, "vdftodb2", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVdfToDb2;
            }
            else if (String.Compare(cProcess, "velocityserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'velocityserver', 'velocityserver2007' and 'velocityserverng' are tested here,
                // but 'velocityserverngmanager' was already tested in the previous block.
                // 'VelocityServerNGManager' therefore returns at the seventh check without
                // reaching these branches.
                eProcess = EProcess.eProcessVelocityServer;
            }
            else if (String.Compare(cProcess, "velocityserver2007", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVelocityServer2007;
            }
            else if (String.Compare(cProcess, "velocityserverng", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVelocityServerNG;
            }
            else if (String.Compare(cProcess, "verificationserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVerificationServer;
            }
            else if (String.Compare(cProcess, "verificationserverv2", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVerificationServerV2;
            }
            else if (String.Compare(cProcess, "versiondocserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVersionDocServer;
            }
            else if (String.Compare(cProcess, "versiondocweb", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVersionDocWeb;
            }
            else if (String.Compare(cProcess, "versionserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVersionServer;
            }
            else if (String.Compare(cProcess, "versionserverfw", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVersionServerFw;
            }
            else if (String.Compare(cProcess, "virtualcardserverallinone", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVirtualCardServerAllInOne;
            }
            else if (String.Compare(cProcess, "vmware", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVmware;
            }
            else if (String.Compare(cProcess, "voicetrading", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVoiceTrading;
            }
            else if (String.Compare(cProcess, "voipaccounttool", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVoipAccountTool;
            }
            else if (String.Compare(cProcess, "voipgateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVoipGateway;
            }
            else if (String.Compare(cProcess, "voipguard", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVoipGuard;
            }
            else if (String.Compare(cProcess, "voipnodeproxy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVoipNodeProxy;
            }
            else if (String.Compare(cProcess, "voipproxy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'voipproxy' and 'voipproxyng' come right after 'voipnodeproxy'. 'VoipProxyNG'
                // passes this branch on length and matches the next one.
                eProcess = EProcess.eProcessVoipProxy;
            }
            else if (String.Compare(cProcess, "voipproxyng", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVoipProxyNG;
            }
            else if (String.Compare(cProcess, "voipstatconv", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVoipStatConv;
            }
            else if (String.Compare(cProcess, "voipstatstofile", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVoipStatsToFile;
            }
            else if (String.Compare(cProcess, "cynotor.ng.framework.default", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // This literal contains three dots that are matched as plain characters. A caller
                // passing the name without the dots, or with anything different after 'default',
                // gets the seed value back.
                eProcess = EProcess.eProcessCynotorNgFrameworkDefault;
            }
            else if (String.Compare(cProcess, "vsnframeworktest", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCynotorFrameworkTest;
            }
            else if (String.Compare(cProcess, "vsnhelloserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCynotorHelloServer;
            }
            else if (String.Compare(cProcess, "vsnsync", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessCynotorSync;
            }
            else if (String.Compare(cProcess, "vtpproxycontrol", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVtpProxyControl;
            }
            else if (String.Compare(cProcess, "vtptcpproxy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVtpTcpProxy;
            }
            else if (String.Compare(cProcess, "wcflibrary", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWCFLibrary;
            }
            else if (String.Compare(cProcess, "wugateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWUGateway;
            }
            else if (String.Compare(cProcess, "walletonegateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWalletOneGateway;
            }
            else if (String.Compare(cProcess, "wanfire", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWanFire;
            }
            else if (String.Compare(cProcess, "webcallserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWebCallServer;
            }
            else if (String.Compare(cProcess, "webdeliveryreports", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWebDeliveryReports;
            }
            else if (String.Compare(cProcess, "webgateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWebGateway;
            }
            else if (String.Compare(cProcess, "webguard", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWebGuard;
            }
            else if (String.Compare(cProcess, "webguardng", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWebGuardNG;
            }
            else if (String.Compare(cProcess, "webmoneygateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWebMoneyGateway;
            }
            else if (String.Compare(cProcess, "webmoneygatewayng", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWebMoneyGatewayNG;
            }
            else if (String.Compare(cProcess, "webproxy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWebProxy;
            }
            else if (String.Compare(cProcess, "windowsformsapplication2", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWindowsFormsApplication2;
            }
            else if (String.Compare(cProcess, "wuproc", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWuProc;
            }
            else if (String.Compare(cProcess, "wxxalarm", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessWxxAlarm;
            }
            else if (String.Compare(cProcess, "wxxgateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess =EProcess.eProcessWxxGateway;
            }
            else if (String.Compare(cProcess, "zms", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessZms;
            }
            else if (String.Compare(cProcess, "zonggateway", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessZongGateway ;
            }
            else if (String.Compare(cProcess, "dbsclient", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessDbsclient;
            }
            else if (String.Compare(cProcess, "dbstore", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessDbstore;
            }
            else if (String.Compare(cProcess, "interconnectstatsserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessInterconnectstatsserver;
            }
            else if (String.Compare(cProcess, "itemoperator", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessItemoperator;
            }
            else if (String.Compare(cProcess, "loadbalancermonitorserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'loadbalancermonitorserver' is distinct from 'loadbalancermonitoragent' in the
                // fourth block. The two share their first 19 characters and then differ in both
                // content and length, so each input returns only its own member.
                eProcess = EProcess.eProcessLoadbalancermonitorserver;
            }
            // Eighth and last block-end check. The block that follows has no check of its own; its
            // outcome, whether a match or the untouched seed, is returned by the final statement.
            if (eProcess != EProcess.eProcess)
            {
                return eProcess;
            }

            else if (String.Compare(cProcess, "pcontrol", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'pcontrol' and 'pcontrolnt' differ only by the trailing 'nt'. 'PControlNT'
                // passes this branch on length and matches the next.
                eProcess = EProcess.eProcessPControl;
            }
            else if (String.Compare(cProcess, "pcontrolnt", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessPControlNT;
            }
            else if (String.Compare(cProcess, "rdcng_config", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRdcng_config;
            }
            else if (String.Compare(cProcess, "rdcng_config64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRdcng_config64;
            }
            else if (String.Compare(cProcess, "alextest", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRoberttest;
            }
            else if (String.Compare(cProcess, "alextest2", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessRoberttest2;
            }
            else if (String.Compare(cProcess, "rpdopng", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'rpdopng' is reached only after 'rpdop' was tested in the sixth block. 'RPDOP'
                // returns there, while 'RpdopNg' passes that branch on length and lands here.
                eProcess = EProcess.eProcessRpdopng;
            }
            else if (String.Compare(cProcess, "sflowcollector", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSFlowCollector;
            }
            else if (String.Compare(cProcess, "sflowpoller", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSFlowPoller;
            }
            else if (String.Compare(cProcess, "subscriptionserver", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessSubscriptionserver;
            }
            else if (String.Compare(cProcess, "udpmultiplier", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessUdpmultiplier;
            }
            else if (String.Compare(cProcess, "vsnbls64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVsnbls64;
            }
            else if (String.Compare(cProcess, "vsncis64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVsncis64;
            }
            else if (String.Compare(cProcess, "vsncms64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVsncms64;
            }
            else if (String.Compare(cProcess, "vsnglos64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVsnglos64;
            }
            else if (String.Compare(cProcess, "vsnind64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVsnind64;
            }
            else if (String.Compare(cProcess, "vsnmbs64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVsnmbs64;
            }
            else if (String.Compare(cProcess, "vsnoqs64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVsnoqs64;
            }
            else if (String.Compare(cProcess, "vsnorf", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // 'vsnorf' and 'vsnorf64' are adjacent. 'VsnOrf64' fails the first on length and
                // matches the next branch.
                eProcess = EProcess.eProcessVsnorf;
            }
            else if (String.Compare(cProcess, "vsnorf64", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessVsnorf64;
            }
            else if (String.Compare(cProcess, "zmrdb", StringComparison.OrdinalIgnoreCase) == 0)
            {
                eProcess = EProcess.eProcessZMRDB;
            }
            else if (String.Compare(cProcess, "rpguard", StringComparison.OrdinalIgnoreCase) == 0)
            {
                // This is the last branch in the chain. An input that fails this compare has been
                // tested against every literal in all blocks, and it leaves the method with
                // eProcess still at its seed.
                eProcess = EProcess.eProcessRpGuard;
            }
            // Returns either a member set in this final block or, when nothing matched anywhere,
            // the EProcess.eProcess seed. For input such as 'unknownname', null or an empty
            // string, the seed is the result. Callers therefore detect an unrecognised name by
            // comparing against EProcess.eProcess, not by expecting an exception.
            return eProcess;
        }
        
    }
}
