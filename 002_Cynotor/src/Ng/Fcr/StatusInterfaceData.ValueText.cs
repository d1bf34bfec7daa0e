/*
 * Turns each EValue into a fixed display label through one switch, as part of the partial
 * StatusInterfaceData class. Most labels are a group prefix followed directly by the value text.
 * Often there is no space between them, and the wording drifts from the member name, so the labels
 * cannot be rebuilt from the names and must be read here. A value with no case gets a generic text
 * carrying its integer, so the method returns a string for any input. It reads no fields, so its
 * result depends only on its argument.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Cynotor.Ng.Fcr
{
	public partial class StatusInterfaceData
	{
		/// <summary>
		/// This overloads ToString with an EValue parameter rather than overriding object.ToString,
		/// so it is only called explicitly. The instance is not used; the text comes from the
		/// argument alone. The result is found by jumping to the one case whose constant equals
		/// eValue. Each case assigns a string literal and breaks, so the lookup is a direct
		/// constant match. There is no table to keep in step with the enum.
		/// </summary>
		public string ToString(EValue eValue)
		{
			// Left unassigned on purpose. C# definite assignment makes every path through the
			// switch assign it before the return below. A new case that forgets to set it
			// therefore fails to compile instead of returning an empty or stale label.
			string Message;

			// Case labels are compile-time EValue constants, and their order does not affect which
			// one matches. If two enum members ever share one underlying number, listing both here
			// is a compile error, because a switch cannot hold two labels with the same value.
			switch (eValue)
			{
				// Although it is written first, default runs only when no case constant equals
				// eValue; C# does not try cases in source order. This covers any integer cast to
				// EValue that has no case, including future members added to the enum but not to
				// this switch. For example, (EValue)9999, if no member uses 9999, yields "Unknown
				// value 9999".
				default:
					{
						// The int cast makes the text show the raw number. Without it,
						// string.Format would format the enum itself, which can give a member name
						// or a combined name instead of the number. The number is formatted with
						// the current culture, so a negative value keeps its minus sign.
						Message = string.Format("Unknown value {0}", (int)eValue);
						break;
					}

				// The ActionRequired group glues its prefix straight onto the value text. An
				// underscore in the member name becomes a slash here: "ActionRequired" +
				// "Inform/contact globalcall". Code that compares labels must use this exact text,
				// not one built from the member name.
				case EValue.eValueActionRequiredInform_contactGlobalcall:
					{
						Message = "ActionRequiredInform/contact globalcall";
						break;
					}

				case EValue.eValueActionRequiredInvestigateProblemAndFixIt:
					{
						Message = "ActionRequiredInvestigate problem and fix it";
						break;
					}

				// Unlike the case above, the underscore in the member name stays an underscore in
				// this label, so no single rule maps member names to text across the file.
				case EValue.eValueIpEngineControlLink_Main:
					{
						Message = "IpEngineControlLink_Main";
						break;
					}

				case EValue.eValueIpEngineControlLink_Wan:
					{
						Message = "IpEngineControlLink_Wan";
						break;
					}

				// Labels here copy the member name after the "eValue" part letter for letter,
				// including its spelling. Any caller matching on these strings has to use exactly
				// the same characters.
				case EValue.eValueSpecifierOutgoing:
					{
						Message = "SpecifierOutgoing";
						break;
					}

				case EValue.eValueSpecifierIncomming:
					{
						Message = "SpecifierIncomming";
						break;
					}

				// The Direction group has the same two meanings as the Specifier group above but a
				// different prefix. The two sets of labels never compare equal:
				// "DirectionIncoming" is not "SpecifierIncomming".
				case EValue.eValueDirectionIncoming:
					{
						Message = "DirectionIncoming";
						break;
					}

				case EValue.eValueDirectionOutgoing:
					{
						Message = "DirectionOutgoing";
						break;
					}

				// The three Status labels are the member name without its "eValue" part. They are
				// distinct from "Physical Port Status…" and "Port Status on Traffic…" further
				// down, which carry longer prefixes.
				case EValue.eValueStatusUp:
					{
						Message = "StatusUp";
						break;
					}

				case EValue.eValueStatusDown:
					{
						Message = "StatusDown";
						break;
					}

				case EValue.eValueStatusFull:
					{
						Message = "StatusFull";
						break;
					}

				// Speed labels keep the unit letters exactly as in the member name, such as
				// "Speed1Gb". Text parsing of these labels must not expect a space between number
				// and unit.
				case EValue.eValueSpeed10Mb:
					{
						Message = "Speed10Mb";
						break;
					}

				case EValue.eValueSpeed100Mb:
					{
						Message = "Speed100Mb";
						break;
					}

				case EValue.eValueSpeed1Gb:
					{
						Message = "Speed1Gb";
						break;
					}

				case EValue.eValueSpeedUnknown:
					{
						Message = "SpeedUnknown";
						break;
					}

				// This suffix gains an inner space the member name lacks: "Speed" + "Wrong
				// Config". The same suffix text recurs in the Mode, Mode in Config and Speed in
				// Config groups.
				case EValue.eValueSpeedWrongConfig:
					{
						Message = "SpeedWrong Config";
						break;
					}

				case EValue.eValueModeUnknown:
					{
						Message = "ModeUnknown";
						break;
					}

				// Here too the suffix gains a space ("Full Duplex"), while the prefix "Mode" is
				// still joined to it without one, giving "ModeFull Duplex".
				case EValue.eValueModeFullDuplex:
					{
						Message = "ModeFull Duplex";
						break;
					}

				case EValue.eValueModeHalfDuplex:
					{
						Message = "ModeHalf Duplex";
						break;
					}

				case EValue.eValueModeWrongConfig:
					{
						Message = "ModeWrong Config";
						break;
					}

				// The prefix "Dbs Alias" has an inner space but is still glued to its suffix, for
				// example "Dbs Alias" + "Not present" gives "Dbs AliasNot present".
				case EValue.eValueDbsAliasDB2:
					{
						Message = "Dbs AliasDB2";
						break;
					}

				case EValue.eValueDbsAliasNotPresent:
					{
						Message = "Dbs AliasNot present";
						break;
					}

				case EValue.eValueDbsAliasNotStandby:
					{
						Message = "Dbs AliasNot standby";
						break;
					}

				// This is a separate group from the plain Mode group above, with the longer prefix
				// "Mode in Config". The same duplex setting yields two different labels. "ModeFull
				// Duplex" and "Mode in ConfigFull Duplex" come from different members, so matching
				// on one will not find the other.
				case EValue.eValueModeInConfigFullDuplex:
					{
						Message = "Mode in ConfigFull Duplex";
						break;
					}

				case EValue.eValueModeInConfigHalfDuplex:
					{
						Message = "Mode in ConfigHalf Duplex";
						break;
					}

				case EValue.eValueModeInConfigWrongConfig:
					{
						Message = "Mode in ConfigWrong Config";
						break;
					}

				// This mirrors the plain Speed group with the prefix "Speed in Config". It has no
				// Unknown entry, so the two groups do not cover the same set of values.
				case EValue.eValueSpeedInConfig10Mb:
					{
						Message = "Speed in Config10Mb";
						break;
					}

				case EValue.eValueSpeedInConfig100Mb:
					{
						Message = "Speed in Config100Mb";
						break;
					}

				case EValue.eValueSpeedInConfig1Gb:
					{
						Message = "Speed in Config1Gb";
						break;
					}

				case EValue.eValueSpeedInConfigWrongConfig:
					{
						Message = "Speed in ConfigWrong Config";
						break;
					}

				// The physical port pair and the traffic pair below both end in "Up"/"Down" but
				// carry different prefixes. A caller can tell which check produced the state from
				// the label alone.
				case EValue.eValuePhysicalPortStatusUp:
					{
						Message = "Physical Port StatusUp";
						break;
					}

				case EValue.eValuePhysicalPortStatusDown:
					{
						Message = "Physical Port StatusDown";
						break;
					}

				// The prefix "Port Status on Traffic" runs straight into "Up" or "Down", giving
				// "Port Status on TrafficUp".
				case EValue.eValuePortStatusOnTrafficUp:
					{
						Message = "Port Status on TrafficUp";
						break;
					}

				case EValue.eValuePortStatusOnTrafficDown:
					{
						Message = "Port Status on TrafficDown";
						break;
					}

				// The Dbs Action group uses the prefix "Dbs Action" with no trailing space. The
				// suffix keeps whatever casing and spacing it has, for example "Dbs Action" +
				// "Read hvg_ip", where the lower-case part and its underscore are kept.
				case EValue.eValueDbsActionStoreData:
					{
						Message = "Dbs ActionStore Data";
						break;
					}

				case EValue.eValueDbsActionCheckItOut:
					{
						Message = "Dbs ActionCheckItOut";
						break;
					}

				case EValue.eValueDbsActionCheckItIn:
					{
						Message = "Dbs ActionCheckItIn";
						break;
					}

				case EValue.eValueDbsActionReadHvg_ip:
					{
						Message = "Dbs ActionRead hvg_ip";
						break;
					}

				case EValue.eValueDbsActionReadPortdesc:
					{
						Message = "Dbs ActionRead portdesc";
						break;
					}

				case EValue.eValueDbsActionCheckItStatistics:
					{
						Message = "Dbs ActionCheckItStatistics";
						break;
					}

				case EValue.eValueDbsActionClearFromSetup:
					{
						Message = "Dbs ActionClear from setup";
						break;
					}

				case EValue.eValueDbsActionGuardDatabase:
					{
						Message = "Dbs ActionGuard database";
						break;
					}

				// The suffix here is three words with spaces, while the member name joins them.
				// The label is longer than a simple split of the name would give.
				case EValue.eValueDbsActionHistoryUpdateFailed:
					{
						Message = "Dbs ActionHistory Update Failed";
						break;
					}

				case EValue.eValueDbsActionOdnLookup:
					{
						Message = "Dbs ActionOdn Lookup";
						break;
					}

				case EValue.eValueDbsActionReadLastpacketFailed:
					{
						Message = "Dbs ActionRead lastpacket failed";
						break;
					}

				// Suffix wording is copied as written, so the label carries this exact spelling.
				// Searches over stored labels must use it character for character.
				case EValue.eValueDbsActionReadingTresholds:
					{
						Message = "Dbs ActionReading tresholds";
						break;
					}

				// This single-entry group has no partner value; its label is just the member name
				// without "eValue".
				case EValue.eValueDescriptionInfo:
					{
						Message = "DescriptionInfo";
						break;
					}

				// This begins the largest group. Each label is "Process descriptor" followed
				// directly by a process name with no space. For example, "Process descriptor" +
				// "Engine" gives "Process descriptorEngine". The process name keeps the member's
				// own casing, so "pControl" and "zMRDB" stay lower-case at the start.
				case EValue.eValueProcessDescriptorDbsEng:
					{
						Message = "Process descriptorDbsEng";
						break;
					}

				case EValue.eValueProcessDescriptorIND:
					{
						Message = "Process descriptorIND";
						break;
					}

				case EValue.eValueProcessDescriptorINSP:
					{
						Message = "Process descriptorINSP";
						break;
					}

				case EValue.eValueProcessDescriptorISUP:
					{
						Message = "Process descriptorISUP";
						break;
					}

				case EValue.eValueProcessDescriptorLauncher:
					{
						Message = "Process descriptorLauncher";
						break;
					}

				case EValue.eValueProcessDescriptorTspRoute:
					{
						Message = "Process descriptorTspRoute";
						break;
					}

				case EValue.eValueProcessDescriptorEngine:
					{
						Message = "Process descriptorEngine";
						break;
					}

				case EValue.eValueProcessDescriptorBlsMod:
					{
						Message = "Process descriptorBlsMod";
						break;
					}

				case EValue.eValueProcessDescriptorCisMod:
					{
						Message = "Process descriptorCisMod";
						break;
					}

				case EValue.eValueProcessDescriptorCmsMod:
					{
						Message = "Process descriptorCmsMod";
						break;
					}

				case EValue.eValueProcessDescriptorGlosMod:
					{
						Message = "Process descriptorGlosMod";
						break;
					}

				case EValue.eValueProcessDescriptorMbsMod:
					{
						Message = "Process descriptorMbsMod";
						break;
					}

				case EValue.eValueProcessDescriptorOcisMod:
					{
						Message = "Process descriptorOcisMod";
						break;
					}

				case EValue.eValueProcessDescriptorOqsMod:
					{
						Message = "Process descriptorOqsMod";
						break;
					}

				case EValue.eValueProcessDescriptorRdcModCis:
					{
						Message = "Process descriptorRdcModCis";
						break;
					}

				case EValue.eValueProcessDescriptorRdcModCms:
					{
						Message = "Process descriptorRdcModCms";
						break;
					}

				case EValue.eValueProcessDescriptorRdcModGlos:
					{
						Message = "Process descriptorRdcModGlos";
						break;
					}

				case EValue.eValueProcessDescriptorLsr:
					{
						Message = "Process descriptorLsr";
						break;
					}

				// This name also appears in the Queue Type and A. Process groups below, each time
				// with a different prefix. The label shows which group a value came from even when
				// the final word is the same.
				case EValue.eValueProcessDescriptorCashier:
					{
						Message = "Process descriptorCashier";
						break;
					}

				case EValue.eValueProcessDescriptorMTP3:
					{
						Message = "Process descriptorMTP3";
						break;
					}

				case EValue.eValueProcessDescriptorVoipGateway:
					{
						Message = "Process descriptorVoipGateway";
						break;
					}

				case EValue.eValueProcessDescriptorVoipNodeProxy:
					{
						Message = "Process descriptorVoipNodeProxy";
						break;
					}

				case EValue.eValueProcessDescriptorResourceControllerNG:
					{
						Message = "Process descriptorResourceControllerNG";
						break;
					}

				case EValue.eValueProcessDescriptorServiceProcessorNG:
					{
						Message = "Process descriptorServiceProcessorNG";
						break;
					}

				case EValue.eValueProcessDescriptorQueryServer:
					{
						Message = "Process descriptorQueryServer";
						break;
					}

				case EValue.eValueProcessDescriptorConnectionServer:
					{
						Message = "Process descriptorConnectionServer";
						break;
					}

				// The member name already starts with a lower-case letter after "Descriptor". The
				// label keeps that letter as written, giving "Process descriptorpControl".
				case EValue.eValueProcessDescriptorpControl:
					{
						Message = "Process descriptorpControl";
						break;
					}

				case EValue.eValueProcessDescriptorZms:
					{
						Message = "Process descriptorZms";
						break;
					}

				case EValue.eValueProcessDescriptorStatLoader:
					{
						Message = "Process descriptorStatLoader";
						break;
					}

				case EValue.eValueProcessDescriptorStatMultiplex:
					{
						Message = "Process descriptorStatMultiplex";
						break;
					}

				case EValue.eValueProcessDescriptorSr:
					{
						Message = "Process descriptorSr";
						break;
					}

				case EValue.eValueProcessDescriptorAtmPoller:
					{
						Message = "Process descriptorAtmPoller";
						break;
					}

				case EValue.eValueProcessDescriptorTwoVisionAgent:
					{
						Message = "Process descriptorTwoVisionAgent";
						break;
					}

				case EValue.eValueProcessDescriptorzMRDB:
					{
						Message = "Process descriptorzMRDB";
						break;
					}

				case EValue.eValueProcessDescriptorFileDistributer:
					{
						Message = "Process descriptorFileDistributer";
						break;
					}

				case EValue.eValueProcessDescriptorGuard:
					{
						Message = "Process descriptorGuard";
						break;
					}

				case EValue.eValueProcessDescriptorSDHControl:
					{
						Message = "Process descriptorSDHControl";
						break;
					}

				case EValue.eValueProcessDescriptorVoipProxy:
					{
						Message = "Process descriptorVoipProxy";
						break;
					}

				case EValue.eValueProcessDescriptorMessageQueueServer:
					{
						Message = "Process descriptorMessageQueueServer";
						break;
					}

				case EValue.eValueProcessDescriptorTapServer:
					{
						Message = "Process descriptorTapServer";
						break;
					}

				case EValue.eValueProcessDescriptorStatGuard:
					{
						Message = "Process descriptorStatGuard";
						break;
					}

				case EValue.eValueProcessDescriptorRDCTAP:
					{
						Message = "Process descriptorRDCTAP";
						break;
					}

				case EValue.eValueProcessDescriptorFcr2Ccr:
					{
						Message = "Process descriptorFcr2Ccr";
						break;
					}

				case EValue.eValueProcessDescriptorTapManager:
					{
						Message = "Process descriptorTapManager";
						break;
					}

				case EValue.eValueProcessDescriptorGsmProxy:
					{
						Message = "Process descriptorGsmProxy";
						break;
					}

				case EValue.eValueProcessDescriptorInstantBot:
					{
						Message = "Process descriptorInstantBot";
						break;
					}

				case EValue.eValueProcessDescriptorAPC:
					{
						Message = "Process descriptorAPC";
						break;
					}

				case EValue.eValueProcessDescriptorStunServer:
					{
						Message = "Process descriptorStunServer";
						break;
					}

				case EValue.eValueProcessDescriptorRdIS:
					{
						Message = "Process descriptorRdIS";
						break;
					}

				case EValue.eValueProcessDescriptorPayPalBackOffice:
					{
						// Unlike most entries in this group, the process name in the text has an
						// inner space the member name lacks. The label cannot be rebuilt by
						// stripping the prefix from the member name.
						Message = "Process descriptorPayPal BackOffice";
						break;
					}

				case EValue.eValueProcessDescriptorGlobalCollectServer:
					{
						Message = "Process descriptorGlobalCollectServer";
						break;
					}

				case EValue.eValueProcessDescriptorClusterManager:
					{
						Message = "Process descriptorClusterManager";
						break;
					}

				case EValue.eValueProcessDescriptorCSQueryServer:
					{
						Message = "Process descriptorCSQueryServer";
						break;
					}

				case EValue.eValueProcessDescriptorJunXion:
					{
						Message = "Process descriptorJunXion";
						break;
					}

				case EValue.eValueProcessDescriptorGCInterface:
					{
						Message = "Process descriptorGCInterface";
						break;
					}

				case EValue.eValueProcessDescriptorCashierInterfaceTest:
					{
						Message = "Process descriptorCashierInterfaceTest";
						break;
					}

				case EValue.eValueProcessDescriptorBulkSMSServer:
					{
						Message = "Process descriptorBulkSMSServer";
						break;
					}

				case EValue.eValueProcessDescriptorE1Control:
					{
						Message = "Process descriptorE1Control";
						break;
					}

				case EValue.eValueProcessDescriptorRetryTransModule:
					{
						Message = "Process descriptorRetryTransModule";
						break;
					}

				case EValue.eValueProcessDescriptorMoneyBookersProc:
					{
						Message = "Process descriptorMoneyBookersProc";
						break;
					}

				case EValue.eValueProcessDescriptorBibitProc:
					{
						Message = "Process descriptorBibitProc";
						break;
					}

				case EValue.eValueProcessDescriptorVPVServer:
					{
						Message = "Process descriptorVPVServer";
						break;
					}

				case EValue.eValueProcessDescriptorOchestrator:
					{
						Message = "Process descriptorOchestrator";
						break;
					}

				case EValue.eValueProcessDescriptorServTime:
					{
						Message = "Process descriptorServTime";
						break;
					}

				case EValue.eValueProcessDescriptorCynotorSync:
					{
						Message = "Process descriptorCynotorSync";
						break;
					}

				case EValue.eValueProcessDescriptorCycleControl:
					{
						Message = "Process descriptorCycleControl";
						break;
					}

				case EValue.eValueProcessDescriptorCardExpired:
					{
						Message = "Process descriptorCardExpired";
						break;
					}

				case EValue.eValueProcessDescriptorCheckDbsTables:
					{
						Message = "Process descriptorCheckDbsTables";
						break;
					}

				case EValue.eValueProcessDescriptorDB2PortalServer:
					{
						Message = "Process descriptorDB2PortalServer";
						break;
					}

				case EValue.eValueProcessDescriptorRdcSms:
					{
						Message = "Process descriptorRdcSms";
						break;
					}

				case EValue.eValueProcessDescriptorCYNOTOR_DB2:
					{
						Message = "Process descriptorCYNOTOR_DB2";
						break;
					}

				case EValue.eValueProcessDescriptorCoinServer:
					{
						Message = "Process descriptorCoinServer";
						break;
					}

				case EValue.eValueProcessDescriptorClustering:
					{
						Message = "Process descriptorClustering";
						break;
					}

				case EValue.eValueProcessDescriptorFRDServerProxy:
					{
						Message = "Process descriptorFRDServerProxy";
						break;
					}

				case EValue.eValueProcessDescriptorVelocityServer:
					{
						Message = "Process descriptorVelocityServer";
						break;
					}

				// The underscore in the member name stays in the label, unlike the Hardware
				// entries below, where underscores turn into " / ".
				case EValue.eValueProcessDescriptorInstantBot_RDC:
					{
						Message = "Process descriptorInstantBot_RDC";
						break;
					}

				case EValue.eValueProcessDescriptorUserServer:
					{
						Message = "Process descriptorUserServer";
						break;
					}

				case EValue.eValueProcessDescriptorRuleServer:
					{
						Message = "Process descriptorRuleServer";
						break;
					}

				case EValue.eValueProcessDescriptorAltheonPoller:
					{
						Message = "Process descriptorAltheonPoller";
						break;
					}

				case EValue.eValueProcessDescriptorSmtpGuard:
					{
						Message = "Process descriptorSmtpGuard";
						break;
					}

				case EValue.eValueProcessDescriptorBandwidthPoller:
					{
						Message = "Process descriptorBandwidthPoller";
						break;
					}

				case EValue.eValueProcessDescriptorSnmpTp:
					{
						Message = "Process descriptorSnmpTp";
						break;
					}

				case EValue.eValueProcessDescriptorSMSSender:
					{
						Message = "Process descriptorSMSSender";
						break;
					}

				case EValue.eValueProcessDescriptorHardware_DriverCynotorSdh:
					{
						// Here the underscore between "Hardware" and "Driver" in the member name
						// becomes " / ", and a space follows "Driver". For example, "Process
						// descriptor" + "Hardware / Driver " + the device name.
						Message = "Process descriptorHardware / Driver CynotorSdh";
						break;
					}

				case EValue.eValueProcessDescriptorHardware_DriverCynotorZlVoip:
					{
						Message = "Process descriptorHardware / Driver CynotorZlVoip";
						break;
					}

				case EValue.eValueProcessDescriptorHardware_DriverCynotorMsVoip:
					{
						Message = "Process descriptorHardware / Driver CynotorMsVoip";
						break;
					}

				case EValue.eValueProcessDescriptorEventLog:
					{
						Message = "Process descriptorEventLog";
						break;
					}

				case EValue.eValueProcessDescriptorMosProcessor:
					{
						Message = "Process descriptorMosProcessor";
						break;
					}

				case EValue.eValueProcessDescriptorMosFrontEnd:
					{
						Message = "Process descriptorMosFrontEnd";
						break;
					}

				case EValue.eValueProcessDescriptorMosNodeLib:
					{
						Message = "Process descriptorMosNodeLib";
						break;
					}

				case EValue.eValueProcessDescriptorCrashFcrDump:
					{
						Message = "Process descriptorCrashFcrDump";
						break;
					}

				case EValue.eValueProcessDescriptorRADSDH:
					{
						Message = "Process descriptorRADSDH";
						break;
					}

				case EValue.eValueProcessDescriptorUserServerEmulator:
					{
						Message = "Process descriptorUserServerEmulator";
						break;
					}

				case EValue.eValueProcessDescriptorRDCWAN:
					{
						Message = "Process descriptorRDCWAN";
						break;
					}

				case EValue.eValueProcessDescriptorRDCUSI:
					{
						Message = "Process descriptorRDCUSI";
						break;
					}

				case EValue.eValueProcessDescriptorPingGuard:
					{
						Message = "Process descriptorPingGuard";
						break;
					}

				case EValue.eValueProcessDescriptorPayPalServer:
					{
						Message = "Process descriptorPayPal Server";
						break;
					}

				case EValue.eValueProcessDescriptorMPF:
					{
						Message = "Process descriptorMPF";
						break;
					}

				case EValue.eValueProcessDescriptorPDA:
					{
						Message = "Process descriptorPDA";
						break;
					}

				case EValue.eValueProcessDescriptorNgModConfig:
					{
						Message = "Process descriptorNgModConfig";
						break;
					}

				case EValue.eValueProcessDescriptorOrfMod:
					{
						Message = "Process descriptorOrfMod";
						break;
					}

				// From here on, many groups are No/Yes pairs. The prefix ends without a space and
				// "No" or "Yes" is appended, as in "Alarm Indication Signal" + "Yes". Each pair
				// has exactly two members, so any other number for the same signal lands in
				// default.
				case EValue.eValueAlarmIndicationSignalNo:
					{
						Message = "Alarm Indication SignalNo";
						break;
					}

				case EValue.eValueAlarmIndicationSignalYes:
					{
						Message = "Alarm Indication SignalYes";
						break;
					}

				// Connection type labels join "Connection type" to the kind, giving for example
				// "Connection typeNamed Pipe". The hyphen in "TCP-IP" replaces the member name's
				// underscore.
				case EValue.eValueConnectionTypeNamedPipe:
					{
						Message = "Connection typeNamed Pipe";
						break;
					}

				case EValue.eValueConnectionTypeSharedMemory:
					{
						Message = "Connection typeShared Memory";
						break;
					}

				case EValue.eValueConnectionTypeTCP_IP:
					{
						Message = "Connection typeTCP-IP";
						break;
					}

				case EValue.eValueConnectionTypeServer:
					{
						Message = "Connection typeServer";
						break;
					}

				case EValue.eValueConnectionTypeClient:
					{
						Message = "Connection typeClient";
						break;
					}

				// The lower-case "false"/"true" follow the member names. They are not produced by
				// bool.ToString, which would give "False"/"True", so these labels cannot be
				// compared against a formatted bool.
				case EValue.eValueLastConnectionfalse:
					{
						Message = "Last connectionfalse";
						break;
					}

				case EValue.eValueLastConnectiontrue:
					{
						Message = "Last connectiontrue";
						break;
					}

				// Port type labels join "Port Type" to the technology name. The text spaces out
				// some names the member joins, for example "Port Type" + "ISDN Aculab" and "SS7
				// NoCo".
				case EValue.eValuePortTypeATM:
					{
						Message = "Port TypeATM";
						break;
					}

				case EValue.eValuePortTypeGSM:
					{
						Message = "Port TypeGSM";
						break;
					}

				case EValue.eValuePortTypeISDNAculab:
					{
						Message = "Port TypeISDN Aculab";
						break;
					}

				// The label text here differs from the suffix of the member name. Callers that
				// match on the label see the text below, not "CYNOTOR".
				case EValue.eValuePortTypeISDNVSN:
					{
						Message = "Port TypeISDN CYNOTOR";
						break;
					}

				case EValue.eValuePortTypeSS7:
					{
						Message = "Port TypeSS7";
						break;
					}

				case EValue.eValuePortTypeSS7NoCo:
					{
						Message = "Port TypeSS7 NoCo";
						break;
					}

				case EValue.eValuePortTypeVOIP:
					{
						Message = "Port TypeVOIP";
						break;
					}

				case EValue.eValuePortTypeUni:
					{
						Message = "Port TypeUni";
						break;
					}

				case EValue.eValuePortTypeWan:
					{
						Message = "Port TypeWan";
						break;
					}

				case EValue.eValuePortTypeZlVoip:
					{
						Message = "Port TypeZlVoip";
						break;
					}

				case EValue.eValuePortTypeMsVoip:
					{
						Message = "Port TypeMsVoip";
						break;
					}

				case EValue.eValuePortTypeEthernet:
					{
						Message = "Port TypeEthernet";
						break;
					}

				case EValue.eValueAProcessDbsEng:
					{
						// The member name drops the period that the label has after "A". The
						// prefix here is "A. Process", distinct from "Process descriptor" even
						// where the process names match, such as DbsEng or Engine.
						Message = "A. ProcessDbsEng";
						break;
					}

				case EValue.eValueAProcessIND:
					{
						Message = "A. ProcessIND";
						break;
					}

				case EValue.eValueAProcessINSP:
					{
						Message = "A. ProcessINSP";
						break;
					}

				case EValue.eValueAProcessISUP:
					{
						Message = "A. ProcessISUP";
						break;
					}

				case EValue.eValueAProcessLauncher:
					{
						Message = "A. ProcessLauncher";
						break;
					}

				case EValue.eValueAProcessTspRoute:
					{
						Message = "A. ProcessTspRoute";
						break;
					}

				case EValue.eValueAProcessEngine:
					{
						Message = "A. ProcessEngine";
						break;
					}

				case EValue.eValueAProcessRDC:
					{
						Message = "A. ProcessRDC";
						break;
					}

				case EValue.eValueAProcessItemOperator:
					{
						Message = "A. ProcessItemOperator";
						break;
					}

				// This is a No/Yes pair like the alarm indication signal pair above, but with the
				// prefix "Remote Alarm Indication"; the two pairs never share a label.
				case EValue.eValueRemoteAlarmIndicationNo:
					{
						Message = "Remote Alarm IndicationNo";
						break;
					}

				case EValue.eValueRemoteAlarmIndicationYes:
					{
						Message = "Remote Alarm IndicationYes";
						break;
					}

				case EValue.eValueSignalNo:
					{
						Message = "SignalNo";
						break;
					}

				case EValue.eValueSignalYes:
					{
						Message = "SignalYes";
						break;
					}

				case EValue.eValueSynchronisationNo:
					{
						Message = "SynchronisationNo";
						break;
					}

				case EValue.eValueSynchronisationYes:
					{
						Message = "SynchronisationYes";
						break;
					}

				// The VOIP connection type labels have three options rather than a No/Yes pair,
				// each appended straight after "VOIP Connection Type".
				case EValue.eValueVOIPConnectionTypeMOS:
					{
						Message = "VOIP Connection TypeMOS";
						break;
					}

				case EValue.eValueVOIPConnectionTypeNormal:
					{
						Message = "VOIP Connection TypeNormal";
						break;
					}

				case EValue.eValueVOIPConnectionTypeTAP:
					{
						Message = "VOIP Connection TypeTAP";
						break;
					}

				// Query labels are the statement kind joined to "Query" and then a space and the
				// target, for example "Query" + "Select CheckThread". So two labels can share a
				// target and differ only in the statement.
				case EValue.eValueQuerySelectCheckThread:
					{
						Message = "QuerySelect CheckThread";
						break;
					}

				case EValue.eValueQueryDeleteRemoveThread:
					{
						Message = "QueryDelete RemoveThread";
						break;
					}

				case EValue.eValueQueryDeleteOldRecords:
					{
						Message = "QueryDelete old Records";
						break;
					}

				case EValue.eValueQueryInsertStorageThread:
					{
						Message = "QueryInsert StorageThread";
						break;
					}

				case EValue.eValueQuerySelectStorageThread:
					{
						Message = "QuerySelect StorageThread";
						break;
					}

				case EValue.eValueQueryCheckPayPerCall:
					{
						Message = "QueryCheck PayPerCall";
						break;
					}

				// Queue type labels join "Queue Type" to a name. Several names repeat ones from
				// the Process descriptor group, but the prefixes keep the labels distinct.
				case EValue.eValueQueueTypeEngine:
					{
						Message = "Queue TypeEngine";
						break;
					}

				case EValue.eValueQueueTypeDB2:
					{
						Message = "Queue TypeDB2";
						break;
					}

				case EValue.eValueQueueTypeCashier:
					{
						Message = "Queue TypeCashier";
						break;
					}

				case EValue.eValueQueueTypeFrd:
					{
						Message = "Queue TypeFrd";
						break;
					}

				case EValue.eValueQueueTypeIO:
					{
						Message = "Queue TypeIO";
						break;
					}

				case EValue.eValueQueueTypeMisq:
					{
						Message = "Queue TypeMisq";
						break;
					}

				case EValue.eValueQueueTypeService:
					{
						Message = "Queue TypeService";
						break;
					}

				case EValue.eValueQueueTypeServiceProcessor:
					{
						Message = "Queue TypeServiceProcessor";
						break;
					}

				case EValue.eValueQueueTypeWait:
					{
						Message = "Queue TypeWait";
						break;
					}

				case EValue.eValueQueueTypeResourceController:
					{
						Message = "Queue TypeResourceController";
						break;
					}

				// Threshold errors come as Maximum/Minimum/Total for Rx and for Tx. Each is "Error
				// description" glued to a sentence, such as "Error description" + "Maximum Rx
				// threshold reached".
				case EValue.eValueErrorDescriptionMaximumRxThresholdReached:
					{
						Message = "Error descriptionMaximum Rx threshold reached";
						break;
					}

				case EValue.eValueErrorDescriptionMinimumRxThresholdReached:
					{
						Message = "Error descriptionMinimum Rx threshold reached";
						break;
					}

				case EValue.eValueErrorDescriptionMaximumTxThresholdReached:
					{
						Message = "Error descriptionMaximum Tx threshold reached";
						break;
					}

				case EValue.eValueErrorDescriptionMinimumTxThresholdReached:
					{
						Message = "Error descriptionMinimum Tx threshold reached";
						break;
					}

				case EValue.eValueErrorDescriptionTotalRxThresholdReached:
					{
						Message = "Error descriptionTotal Rx threshold reached";
						break;
					}

				case EValue.eValueErrorDescriptionTotalTxThresholdReached:
					{
						Message = "Error descriptionTotal Tx threshold reached";
						break;
					}

				case EValue.eValueMemoryUsageActive:
					{
						Message = "MemoryUsageActive";
						break;
					}

				case EValue.eValueMemoryUsageStandby:
					{
						Message = "MemoryUsageStandby";
						break;
					}

				// The priority labels are the member names without "eValue". Their order in this
				// switch says nothing about severity; ranking, if any, has to come from somewhere
				// other than this method.
				case EValue.eValuePrioCritical:
					{
						Message = "PrioCritical";
						break;
					}

				case EValue.eValuePrioMajor:
					{
						Message = "PrioMajor";
						break;
					}

				case EValue.eValuePrioMinor:
					{
						Message = "PrioMinor";
						break;
					}

				case EValue.eValuePrioDead:
					{
						Message = "PrioDead";
						break;
					}

				case EValue.eValuePrioInfo:
					{
						Message = "PrioInfo";
						break;
					}

				// These three availability values append lower-case words after
				// "AvailabilityRoute", giving "AvailabilityRoute restricted".
				case EValue.eValueAvailabilityRouteAvailable:
					{
						Message = "AvailabilityRoute available";
						break;
					}

				case EValue.eValueAvailabilityRouteRestricted:
					{
						Message = "AvailabilityRoute restricted";
						break;
					}

				case EValue.eValueAvailabilityRouteUnavailable:
					{
						Message = "AvailabilityRoute unavailable";
						break;
					}

				// The prefix here is "Type" with no space, which is different from the "Type "
				// prefix with a space used by the DeadNode and Statistics groups further down.
				case EValue.eValueTypeDB2:
					{
						Message = "TypeDB2";
						break;
					}

				case EValue.eValueTypeStm1:
					{
						Message = "TypeStm1";
						break;
					}

				case EValue.eValueTypeE3:
					{
						Message = "TypeE3";
						break;
					}

				case EValue.eValueTypeE3E1:
					{
						Message = "TypeE3 E1";
						break;
					}

				case EValue.eValueTypeE1Signalling:
					{
						Message = "TypeE1 Signalling";
						break;
					}

				case EValue.eValueTypeSip:
					{
						Message = "TypeSip";
						break;
					}

				case EValue.eValueTypeH323:
					{
						// The label adds a period that the member name cannot hold, so "H323" in
						// the name becomes "H.323" in the text.
						Message = "TypeH.323";
						break;
					}

				case EValue.eValueTypeSnmpEngine:
					{
						Message = "TypeSnmpEngine";
						break;
					}

				case EValue.eValueTypeDbsStore:
					{
						Message = "TypeDbsStore";
						break;
					}

				case EValue.eValueTypeTrapProcessing:
					{
						Message = "TypeTrapProcessing";
						break;
					}

				case EValue.eValueTypeRunCommand:
					{
						Message = "TypeRunCommand";
						break;
					}

				case EValue.eValueTypeMailThread:
					{
						Message = "TypeMailThread";
						break;
					}

				case EValue.eValueTypeDbsUpdate:
					{
						Message = "TypeDbsUpdate";
						break;
					}

				case EValue.eValueTypeEventEngine:
					{
						Message = "TypeEventEngine";
						break;
					}

				case EValue.eValueTypeMaster:
					{
						Message = "TypeMaster";
						break;
					}

				case EValue.eValueTypeSlave:
					{
						Message = "TypeSlave";
						break;
					}

				case EValue.eValueTypeRecycler:
					{
						Message = "TypeRecycler";
						break;
					}

				case EValue.eValueCpuInfoNotPresent:
					{
						Message = "Cpu infoNot present";
						break;
					}

				case EValue.eValueCpuInfoNotStandby:
					{
						Message = "Cpu infoNot standby";
						break;
					}

				// Port error labels join "Port Error info" to a lower-case phrase, for example
				// "Port Error info" + "Admin down".
				case EValue.eValuePortErrorInfoAdminDown:
					{
						Message = "Port Error infoAdmin down";
						break;
					}

				case EValue.eValuePortErrorInfoAllCallsFail:
					{
						Message = "Port Error infoAll calls fail";
						break;
					}

				case EValue.eValuePortErrorInfoDeltaDroppedCBRCells:
					{
						Message = "Port Error infoDelta dropped CBR cells";
						break;
					}

				case EValue.eValuePortErrorInfoDeltaSignalRestart_s_:
					{
						// The member's "_s_" ending stands for the parenthesised "(s)" in the
						// label, because an identifier cannot contain parentheses.
						Message = "Port Error infoDelta signal restart(s)";
						break;
					}

				case EValue.eValuePortErrorInfoNoCarrierPresent:
					{
						Message = "Port Error infoNo carrier present";
						break;
					}

				case EValue.eValuePortErrorInfoSignalingDown:
					{
						Message = "Port Error infoSignaling down";
						break;
					}

				// The Reason group suffixes are short sentences with spaces, appended with no
				// separator after "Reason".
				case EValue.eValueReasonFileNotFound:
					{
						Message = "ReasonFile not found";
						break;
					}

				case EValue.eValueReasonFileStillThere:
					{
						Message = "ReasonFile still there";
						break;
					}

				case EValue.eValueReasonNoDbsName:
					{
						Message = "ReasonNo DbsName";
						break;
					}

				case EValue.eValueReasonNoUserName:
					{
						Message = "ReasonNo UserName";
						break;
					}

				case EValue.eValueReasonNoPassword:
					{
						Message = "ReasonNo Password";
						break;
					}

				case EValue.eValueReasonIniFileNotFound:
					{
						Message = "ReasonIni file not found";
						break;
					}

				case EValue.eValueReasonWrongPortnumber:
					{
						Message = "ReasonWrong portnumber";
						break;
					}

				// Error state labels name the file or process step that failed, each appended to
				// "Error State". They include an Unknown entry that is separate from the default
				// branch: a defined member yields "Error StateUnknown", while an undefined number
				// yields "Unknown value …".
				case EValue.eValueErrorStateUnknown:
					{
						Message = "Error StateUnknown";
						break;
					}

				case EValue.eValueErrorStateClose:
					{
						Message = "Error StateClose";
						break;
					}

				case EValue.eValueErrorStateCopy:
					{
						Message = "Error StateCopy";
						break;
					}

				case EValue.eValueErrorStateDelete:
					{
						Message = "Error StateDelete";
						break;
					}

				case EValue.eValueErrorStateMove:
					{
						Message = "Error StateMove";
						break;
					}

				case EValue.eValueErrorStateOpen:
					{
						Message = "Error StateOpen";
						break;
					}

				case EValue.eValueErrorStateRead:
					{
						Message = "Error StateRead";
						break;
					}

				case EValue.eValueErrorStateStart:
					{
						Message = "Error StateStart";
						break;
					}

				case EValue.eValueErrorStateStop:
					{
						Message = "Error StateStop";
						break;
					}

				case EValue.eValueErrorStateValidate:
					{
						Message = "Error StateValidate";
						break;
					}

				case EValue.eValueErrorStateWrite:
					{
						Message = "Error StateWrite";
						break;
					}

				// This group's Unknown entry is another defined member with its own text. It is
				// not the same as the default branch's "Unknown value" text.
				case EValue.eValueItemTypeUnknown:
					{
						Message = "Item TypeUnknown";
						break;
					}

				case EValue.eValueItemTypeFilelocation:
					{
						Message = "Item TypeFilelocation";
						break;
					}

				case EValue.eValueItemTypeSegment:
					{
						Message = "Item TypeSegment";
						break;
					}

				case EValue.eValueItemTypeServer:
					{
						Message = "Item TypeServer";
						break;
					}

				// The number in this label is part of the text, not a formatted value. It reads
				// "Ignore release 34" + "false" or "true", again in lower case.
				case EValue.eValueIgnoreRelease34false:
					{
						Message = "Ignore release 34false";
						break;
					}

				case EValue.eValueIgnoreRelease34true:
					{
						Message = "Ignore release 34true";
						break;
					}

				// The prefix is "Type " with a trailing space, unlike the earlier "Type" group, so
				// "Type DeadNode" and "TypeDB2" differ in spacing as well as content.
				case EValue.eValueTypeDeadNode:
					{
						Message = "Type DeadNode";
						break;
					}

				case EValue.eValueTypeDeadNode_Opc_Dpc:
					{
						// Underscores in the member name become slashes in the text, giving "Type
						// DeadNode/Opc/Dpc".
						Message = "Type DeadNode/Opc/Dpc";
						break;
					}

				case EValue.eValueTypeStatisticsConnectedCallsInb:
					{
						// Statistics labels end with "Inb." or "Outb.", including the period. Each
						// call kind has one inbound and one outbound member, plus a separate entry
						// for thresholds not found.
						Message = "Type StatisticsConnected Calls Inb.";
						break;
					}

				case EValue.eValueTypeStatisticsConnectedCallsOutb:
					{
						Message = "Type StatisticsConnected Calls Outb.";
						break;
					}

				case EValue.eValueTypeStatisticsFailedCallsInb:
					{
						Message = "Type StatisticsFailed Calls Inb.";
						break;
					}

				case EValue.eValueTypeStatisticsFailedCallsOutb:
					{
						Message = "Type StatisticsFailed Calls Outb.";
						break;
					}

				case EValue.eValueTypeStatisticsGGDInb:
					{
						Message = "Type StatisticsGGD Inb.";
						break;
					}

				case EValue.eValueTypeStatisticsGGDOutb:
					{
						Message = "Type StatisticsGGD Outb.";
						break;
					}

				case EValue.eValueTypeStatisticsNocallsInb:
					{
						Message = "Type StatisticsNocalls Inb.";
						break;
					}

				case EValue.eValueTypeStatisticsNocallsOutb:
					{
						Message = "Type StatisticsNocalls Outb.";
						break;
					}

				case EValue.eValueTypeStatisticsRefusedCallsInb:
					{
						Message = "Type StatisticsRefused Calls Inb.";
						break;
					}

				case EValue.eValueTypeStatisticsRefusedCallsOutb:
					{
						Message = "Type StatisticsRefused Calls Outb.";
						break;
					}

				case EValue.eValueTypeStatisticsThresholdsNotFound:
					{
						Message = "Type StatisticsThresholds not found";
						break;
					}

				// The server number is appended after a doubled word: "Concerning Server" +
				// "Server1".
				case EValue.eValueConcerningServerServer1:
					{
						Message = "Concerning ServerServer1";
						break;
					}

				case EValue.eValueConcerningServerServer2:
					{
						Message = "Concerning ServerServer2";
						break;
					}

				// This frame pair differs from "Loss of Frame" further down and from "Loss of
				// MultiFrame". Each is its own No/Yes pair with its own prefix.
				case EValue.eValueOutOfFrameNo:
					{
						Message = "Out of FrameNo";
						break;
					}

				case EValue.eValueOutOfFrameYes:
					{
						Message = "Out of FrameYes";
						break;
					}

				case EValue.eValueLossOfSignalNo:
					{
						Message = "Loss of SignalNo";
						break;
					}

				case EValue.eValueLossOfSignalYes:
					{
						Message = "Loss of SignalYes";
						break;
					}

				case EValue.eValueLossOfMultiFrameNo:
					{
						Message = "Loss of MultiFrameNo";
						break;
					}

				case EValue.eValueLossOfMultiFrameYes:
					{
						Message = "Loss of MultiFrameYes";
						break;
					}

				case EValue.eValueMsRemoteDeflectIdentificationNo:
					{
						// The prefix starts with lower-case "ms", while the member name uses "Ms".
						// The same holds for "au" and "hp" in the pairs that follow.
						Message = "ms Remote Deflect IdentificationNo";
						break;
					}

				case EValue.eValueMsRemoteDeflectIdentificationYes:
					{
						Message = "ms Remote Deflect IdentificationYes";
						break;
					}

				case EValue.eValueAuLossOfPointerNo:
					{
						Message = "au Loss of PointerNo";
						break;
					}

				case EValue.eValueAuLossOfPointerYes:
					{
						Message = "au Loss of PointerYes";
						break;
					}

				case EValue.eValueHpUnequippedNo:
					{
						Message = "hp UnequippedNo";
						break;
					}

				case EValue.eValueHpUnequippedYes:
					{
						Message = "hp UnequippedYes";
						break;
					}

				case EValue.eValueHpRemoteDeflectIdentificationNo:
					{
						Message = "hp Remote Deflect IdentificationNo";
						break;
					}

				case EValue.eValueHpRemoteDeflectIdentificationYes:
					{
						Message = "hp Remote Deflect IdentificationYes";
						break;
					}

				case EValue.eValueMsAlarmIndicationSignalNo:
					{
						Message = "ms Alarm Indication SignalNo";
						break;
					}

				case EValue.eValueMsAlarmIndicationSignalYes:
					{
						Message = "ms Alarm Indication SignalYes";
						break;
					}

				case EValue.eValueAuAlarmIndicationSignalNo:
					{
						Message = "au Alarm Indication SignalNo";
						break;
					}

				case EValue.eValueAuAlarmIndicationSignalYes:
					{
						Message = "au Alarm Indication SignalYes";
						break;
					}

				// The network side labels append "Internet" or "Intranet" to "Network Side" with
				// no space.
				case EValue.eValueNetworkSideInternet:
					{
						Message = "Network SideInternet";
						break;
					}

				case EValue.eValueNetworkSideIntranet:
					{
						Message = "Network SideIntranet";
						break;
					}

				case EValue.eValueUserServerInstanceIncoming:
					{
						Message = "UserServer InstanceIncoming";
						break;
					}

				case EValue.eValueUserServerInstanceOutgoing:
					{
						Message = "UserServer InstanceOutgoing";
						break;
					}

				// This begins the MessageQueue Type group. Each label is "MessageQueue Type"
				// followed directly by the data kind, for example "MessageQueue Type" +
				// "UserData". The prefix has no space inside "MessageQueue", unlike the "Message
				// Queue Name" label further down.
				case EValue.eValueMessageQueueTypeUserData:
					{
						Message = "MessageQueue TypeUserData";
						break;
					}

				case EValue.eValueMessageQueueTypeRegistrationData:
					{
						Message = "MessageQueue TypeRegistrationData";
						break;
					}

				case EValue.eValueMessageQueueTypeContactData:
					{
						Message = "MessageQueue TypeContactData";
						break;
					}

				case EValue.eValueMessageQueueTypeVersionStats:
					{
						Message = "MessageQueue TypeVersionStats";
						break;
					}

				case EValue.eValueMessageQueueTypeUserServerStats:
					{
						Message = "MessageQueue TypeUserServerStats";
						break;
					}

				case EValue.eValueMessageQueueTypeClientStats:
					{
						Message = "MessageQueue TypeClientStats";
						break;
					}

				case EValue.eValueMessageQueueTypeCallStats:
					{
						Message = "MessageQueue TypeCallStats";
						break;
					}

				case EValue.eValueMessageQueueTypePhoneNrData:
					{
						Message = "MessageQueue TypePhoneNrData";
						break;
					}

				case EValue.eValueMessageQueueTypeBandwidthStats:
					{
						Message = "MessageQueue TypeBandwidthStats";
						break;
					}

				case EValue.eValueMessageQueueTypeWordData:
					{
						Message = "MessageQueue TypeWordData";
						break;
					}

				case EValue.eValueMessageQueueTypeSmsSmsdr:
					{
						Message = "MessageQueue TypeSmsSmsdr";
						break;
					}

				case EValue.eValueMessageQueueTypeSmsdrStack:
					{
						Message = "MessageQueue TypeSmsdrStack";
						break;
					}

				case EValue.eValueMessageQueueTypeCumSms:
					{
						Message = "MessageQueue TypeCumSms";
						break;
					}

				case EValue.eValueMessageQueueTypeCommitment:
					{
						Message = "MessageQueue TypeCommitment";
						break;
					}

				case EValue.eValueMessageQueueTypeSmsVerifyStatistics:
					{
						Message = "MessageQueue TypeSmsVerifyStatistics";
						break;
					}

				case EValue.eValueMessageQueueTypeGmsData:
					{
						Message = "MessageQueue TypeGmsData";
						break;
					}

				case EValue.eValueMessageQueueTypeIpMacData:
					{
						Message = "MessageQueue TypeIpMacData";
						break;
					}

				case EValue.eValueMessageQueueTypeIpCumData:
					{
						Message = "MessageQueue TypeIpCumData";
						break;
					}

				case EValue.eValueMessageQueueTypePhoneVerifyStatistics:
					{
						Message = "MessageQueue TypePhoneVerifyStatistics";
						break;
					}

				case EValue.eValueMessageQueueTypeEmailVerified:
					{
						Message = "MessageQueue TypeEmailVerified";
						break;
					}

				case EValue.eValueMessageQueueTypeLastLoginData:
					{
						Message = "MessageQueue TypeLastLoginData";
						break;
					}

				case EValue.eValueMessageQueueTypeFlowEvents:
					{
						Message = "MessageQueue TypeFlowEvents";
						break;
					}

				case EValue.eValueMessageQueueTypePasswordData:
					{
						Message = "MessageQueue TypePasswordData";
						break;
					}

				case EValue.eValueMessageQueueTypeEmailAddressData:
					{
						Message = "MessageQueue TypeEmailAddressData";
						break;
					}

				case EValue.eValueMessageQueueTypePhoneByNarratorStatistics:
					{
						Message = "MessageQueue TypePhoneByNarratorStatistics";
						break;
					}

				case EValue.eValueMessageQueueTypeRuleStatistics:
					{
						Message = "MessageQueue TypeRuleStatistics";
						break;
					}

				case EValue.eValueMessageQueueTypeAccountStatusData:
					{
						Message = "MessageQueue TypeAccountStatusData";
						break;
					}

				case EValue.eValueMessageQueueTypeVerifyNotifications:
					{
						Message = "MessageQueue TypeVerifyNotifications";
						break;
					}

				// These four values pair a direction, Input or Output, with Valid or Invalid. The
				// labels are the member names without "eValue".
				case EValue.eValueInputValid:
					{
						Message = "InputValid";
						break;
					}

				case EValue.eValueInputInvalid:
					{
						Message = "InputInvalid";
						break;
					}

				case EValue.eValueOutputValid:
					{
						Message = "OutputValid";
						break;
					}

				case EValue.eValueOutputInvalid:
					{
						Message = "OutputInvalid";
						break;
					}

				// The timeout label repeats "Time": "Ping Time" + "TimeOut".
				case EValue.eValuePingTimeSlow:
					{
						Message = "Ping TimeSlow";
						break;
					}

				case EValue.eValuePingTimeTimeOut:
					{
						Message = "Ping TimeTimeOut";
						break;
					}

				// App type labels include an Unknown member with its own text, which is separate
				// from the default branch.
				case EValue.eValueAppTypeUnknown:
					{
						Message = "App TypeUnknown";
						break;
					}

				case EValue.eValueAppTypeServer:
					{
						Message = "App TypeServer";
						break;
					}

				case EValue.eValueAppTypeNode:
					{
						Message = "App TypeNode";
						break;
					}

				case EValue.eValueAppTypeDataController:
					{
						Message = "App TypeDataController";
						break;
					}

				case EValue.eValueAppTypeClient:
					{
						Message = "App TypeClient";
						break;
					}

				case EValue.eValueAppTypeLibrary:
					{
						Message = "App TypeLibrary";
						break;
					}

				// Exception labels are "Exception" glued to an operation phrase. Casing inside the
				// phrase differs between entries, such as "TopUpEvent" versus "Topup Event", so
				// comparisons must match case exactly.
				case EValue.eValueExceptionGetNotification:
					{
						Message = "ExceptionGet Notification";
						break;
					}

				case EValue.eValueExceptionClaimNotification:
					{
						Message = "ExceptionClaim Notification";
						break;
					}

				case EValue.eValueExceptionDeleteNotification:
					{
						Message = "ExceptionDelete Notification";
						break;
					}

				case EValue.eValueExceptionSubscriptionEvent:
					{
						Message = "ExceptionSubscription Event";
						break;
					}

				case EValue.eValueExceptionGetTopUpEvent:
					{
						Message = "ExceptionGet TopUpEvent";
						break;
					}

				case EValue.eValueExceptionClaimTopUpEvent:
					{
						Message = "ExceptionClaim TopUpEvent";
						break;
					}

				case EValue.eValueExceptionUnClaimTopUpEvent:
					{
						Message = "ExceptionUnClaim TopUpEvent";
						break;
					}

				case EValue.eValueExceptionTopupEvent:
					{
						Message = "ExceptionTopup Event";
						break;
					}

				case EValue.eValueExceptionProcessTopupEvent:
					{
						Message = "ExceptionProcess TopupEvent";
						break;
					}

				case EValue.eValueActionCopy:
					{
						// This Action group uses the bare prefix "Action". It is distinct from
						// "ActionRequired" near the top, whose labels also start with "Action".
						Message = "ActionCopy";
						break;
					}

				case EValue.eValueActionDelete:
					{
						Message = "ActionDelete";
						break;
					}

				case EValue.eValueActionMove:
					{
						Message = "ActionMove";
						break;
					}

				case EValue.eValueActionChange:
					{
						Message = "ActionChange";
						break;
					}

				case EValue.eValueActionCreate:
					{
						Message = "ActionCreate";
						break;
					}

				case EValue.eValueActionRename:
					{
						Message = "ActionRename";
						break;
					}

				// The two state info labels append "Active" or "Standby" to "State Info". The same
				// two words also appear in the MemoryUsage labels, with a different prefix.
				case EValue.eValueStateInfoActive:
					{
						Message = "State InfoActive";
						break;
					}

				case EValue.eValueStateInfoStandby:
					{
						Message = "State InfoStandby";
						break;
					}

				case EValue.eValueItemInvolvedgci2_failoverqueue:
					{
						// The suffix keeps its lower-case letters and underscore exactly as in the
						// member name.
						Message = "Item Involvedgci2_failoverqueue";
						break;
					}

				case EValue.eValueItemInvolvedFormatName_DIRECT_TCP_10146654:
					{
						Message = "Item InvolvedFormatName:DIRECT=TCP:10.146.6.54";
						break;
					}

				// The coding type labels append "Encoding" or "Decoding" to "Coding Type" with no
				// separator.
				case EValue.eValueCodingTypeEncoding:
					{
						Message = "Coding TypeEncoding";
						break;
					}

				case EValue.eValueCodingTypeDecoding:
					{
						Message = "Coding TypeDecoding";
						break;
					}

				case EValue.eValueTableGeoNumbers:
					{
						Message = "TableGeoNumbers";
						break;
					}

				case EValue.eValueTableMobileForward:
					{
						Message = "TableMobileForward";
						break;
					}

				case EValue.eValueDatasourceQryExecFailed:
					{
						// The Datasource labels share their suffixes with the "Data Action" group
						// below. For example, "DatasourceQryExecFailed" and "Data
						// ActionQryExecFailed" come from different members and never compare
						// equal.
						Message = "DatasourceQryExecFailed";
						break;
					}

				case EValue.eValueDatasourceNoConnectionAvailable:
					{
						Message = "DatasourceNoConnectionAvailable";
						break;
					}

				case EValue.eValueDatasourceQryOpenFailed:
					{
						Message = "DatasourceQryOpenFailed";
						break;
					}

				// This pair sits apart from "Out of Frame" and "Loss of MultiFrame" earlier. Each
				// pair has its own members and labels.
				case EValue.eValueLossOfFrameNo:
					{
						Message = "Loss of FrameNo";
						break;
					}

				case EValue.eValueLossOfFrameYes:
					{
						Message = "Loss of FrameYes";
						break;
					}

				// Result labels append a phrase with spaces after "Result", for example "Result" +
				// "Duplicate Query Id".
				case EValue.eValueResultDuplicateQueryId:
					{
						Message = "ResultDuplicate Query Id";
						break;
					}

				case EValue.eValueResultUnknownQueryType:
					{
						Message = "ResultUnknown Query type";
						break;
					}

				case EValue.eValueDataActionQryExecFailed:
					{
						Message = "Data ActionQryExecFailed";
						break;
					}

				case EValue.eValueDataActionNoConnectionAvailable:
					{
						Message = "Data ActionNoConnectionAvailable";
						break;
					}

				case EValue.eValueDataActionQryOpenFailed:
					{
						Message = "Data ActionQryOpenFailed";
						break;
					}

				// Verification module labels join "Verification Module Type" to a module name with
				// no space.
				case EValue.eValueVerificationModuleTypeSmsModule:
					{
						Message = "Verification Module TypeSmsModule";
						break;
					}

				case EValue.eValueVerificationModuleTypePhoneModule:
					{
						Message = "Verification Module TypePhoneModule";
						break;
					}

				case EValue.eValueVerificationModuleTypeEmailModule:
					{
						Message = "Verification Module TypeEmailModule";
						break;
					}

				case EValue.eValueVerificationModuleTypePhoneByNarratorModule:
					{
						Message = "Verification Module TypePhoneByNarratorModule";
						break;
					}

				case EValue.eValueMessageQueueNameFlowEvents:
					{
						// This single entry uses "Message Queue Name" with spaces. The alarm name
						// entry below has no spaces at all, so the two cannot be matched with one
						// pattern.
						Message = "Message Queue NameFlowEvents";
						break;
					}

				case EValue.eValueAlarmNameFlowEvents:
					{
						Message = "AlarmNameFlowEvents";
						break;
					}

				// Queue alarm labels join "Queue AlarmType" to a condition written as one word,
				// with no space between "Alarm" and "Type".
				case EValue.eValueQueueAlarmTypeTotalQueueSizeTooLarge:
					{
						Message = "Queue AlarmTypeTotalQueueSizeTooLarge";
						break;
					}

				case EValue.eValueQueueAlarmTypeQueueSizeTooLarge:
					{
						Message = "Queue AlarmTypeQueueSizeTooLarge";
						break;
					}

				case EValue.eValueQueueAlarmTypeLocalQueueNotServiced:
					{
						Message = "Queue AlarmTypeLocalQueueNotServiced";
						break;
					}

				case EValue.eValueQueueAlarmTypeQueueContinuesGrowing:
					{
						Message = "Queue AlarmTypeQueueContinuesGrowing";
						break;
					}

				case EValue.eValueQueueAlarmTypeRemoteQueueNotAccesable:
					{
						Message = "Queue AlarmTypeRemoteQueueNotAccesable";
						break;
					}

				case EValue.eValueQueueAlarmTypeTransactionalDeadletterQueueNotEmpty:
					{
						Message = "Queue AlarmTypeTransactionalDeadletterQueueNotEmpty";
						break;
					}

				case EValue.eValueIsWCFServerfalse:
					{
						// The prefix keeps its lower-case "is", as in the member name, and ends in
						// lower-case "false"/"true", unlike bool.ToString.
						Message = "isWCFServerfalse";
						break;
					}

				case EValue.eValueIsWCFServertrue:
					{
						Message = "isWCFServertrue";
						break;
					}

				case EValue.eValueTransactionTypeVicOutboundCarrierCall:
					{
						Message = "TransactionTypeVicOutboundCarrierCall";
						break;
					}

				// Parent type labels include an Unknown member. Like the other defined Unknown
				// entries, it is separate from the default branch's "Unknown value" text.
				case EValue.eValueParentTypeUnknown:
					{
						Message = "ParentTypeUnknown";
						break;
					}

				case EValue.eValueParentTypeResourceController:
					{
						Message = "ParentTypeResourceController";
						break;
					}

				case EValue.eValueParentTypeSPC:
					{
						Message = "ParentTypeSPC";
						break;
					}
			}

			// Every branch assigns either a string literal or the result of string.Format, so this
			// never returns null and callers can use the text without a null check.
			return Message;
		}
	}
}
