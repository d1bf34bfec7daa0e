/*
 * Keeps the VTP proxy list, client options and DNS records, and picks which normal proxy to try
 * next. The constructor loads proxies, options and search positions from ISettings. getProxy then
 * walks the list in groups of groupSize, returning one proxy per call; once a group is used up, it
 * either waits out slowdownTimeSec or moves to the next group. proxyAppearsUsable and
 * getFailedProxies report back after a connection, and savePasResponse merges a policy server
 * response into the settings through readAndCompare. timedStartTime, timedStartPosition and the
 * search reset time are written back to ISettings as the search moves, so the position can be
 * restored on the next construction.
 */
using System;
using System.Collections.Generic;
using Windows.System;

using Cynotor.Ng.Connections.Vtp.messages;
using Cynotor.Ng.Connections.Vtp.Private;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Ng.Connections.Vtp.proxy {
    /// <summary>
    /// handles the settings and proxy selection
    /// </summary>
    public class ProxySelection
    {
        /// <summary>
        /// True only after the latest getProxy returned null because the next group is still inside
        /// its slowdown window; every getProxy call clears it first.
        /// </summary>
        public bool TimeLimited { get; private set; }

        public VtpSettings VtpSettings { get; private set; }


        private  const string KEY_DNS = "VTP_DNS";
        private  const string KEY_SETTINGS = "VTP_Settings";
        private  const int PROXY_SLOWDOWN_TIME_SEC = 14400;        // This is the default value of  [proxy_SlowDownTimeSec]
        private  const int PROXY_GROUP_SIZE = 2;                   // This is the default value of [PROXY_GROUP_SIZE]
        private  const int PROXY_RESET_SEARCH_POSITION_TIMEOUT_SEC = 120;
        
        /// <summary>
        /// Proxies tried per group before getProxy moves on; read from the Proxy_GroupSize option,
        /// with the default when it is absent or "-1".
        /// </summary>
        private int groupSize = PROXY_GROUP_SIZE;
        /// <summary>
        /// Seconds a finished group must have been active, counted from timedStartTime, before
        /// getProxy enters the next group.
        /// </summary>
        private int slowdownTimeSec = PROXY_SLOWDOWN_TIME_SEC; 
        /// <summary>
        /// Seconds between getProxy calls after which the search restarts at the first proxy of the
        /// current group.
        /// </summary>
        private int resetSearchPositionTimeoutSec = PROXY_RESET_SEARCH_POSITION_TIMEOUT_SEC;

        
        /// <summary>
        /// Index in the normal list of the last usable proxy; 0 after an emergency proxy and -1
        /// after one that is not in the list.
        /// </summary>
        private int connectedPosition;
        
        /// <summary>
        /// Time at which the current group was entered; getProxy divides time differences by 1000
        /// to compare them with the second-based limits, so times are in milliseconds.
        /// </summary>
        private long timedStartTime;
        /// <summary>
        /// Index in lNormalProxies of the first proxy of the current group; persisted through
        /// ISettings.
        /// </summary>
        private int timedStartPosition;
        /// <summary>
        /// Offset within the current group of the proxy the next getProxy call reads; kept in
        /// memory only.
        /// </summary>
        private int selectPosition;

        /// <summary>
        /// Set when the last usable proxy was an emergency one; getFailedProxies then reports the
        /// proxies before timedStartPosition.
        /// </summary>
        private bool emergencyConnected = false;
        /// <summary>
        /// Time of the latest getProxy call, used to detect a long pause; 0 when nothing was
        /// stored.
        /// </summary>
        private long resetSearchPositionTime;
        private ISettings iSetting;

        /// <summary>
        /// When ISettings returns null and -1 for everything, the result is an empty proxy list,
        /// default tuning values, position 0 and a slowdown window that starts now.
        /// </summary>
        public ProxySelection(ISettings iSetting)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this))
            {
                VtpSettings = new VtpSettings();
                this.iSetting = iSetting;

                TimeLimited = false;

                List<VtpSettings.Proxy> savedProxies = null;
                Dictionary<String, String> savedOptions = null;
                savedProxies = iSetting.GetProxies();
                if (savedProxies != null)
                {
                    foreach (VtpSettings.Proxy p in savedProxies)
                    {
                        VtpSettings.lNormalProxies.Add(p);
                    }
                }

                savedOptions = iSetting.GetOptions();
                if (savedOptions != null)
                {
                    // The loaded options replace the dictionary only when it is missing or smaller
                    // than the stored set; otherwise they are added to the existing one, and Add
                    // throws ArgumentException on a key it already holds.
                    if ((VtpSettings.lOptions == null) || savedOptions.Count > VtpSettings.lOptions.Count)
                        VtpSettings.lOptions = new Dictionary<String, String>();

                    foreach (String k in savedOptions.Keys)
                    {
                        String v = savedOptions[k];
                        VtpSettings.lOptions.Add(k, v);
                    }
                }

                // getClientSetting returns "-1" for a missing key, so "-1" and a stored null value
                // both select the default; any other non-numeric text makes Int32.Parse throw
                // FormatException.
                String sGroupSize = getClientSetting("Proxy_GroupSize");
                groupSize = sGroupSize != null && sGroupSize != "-1"?
                    Int32.Parse(sGroupSize) : PROXY_GROUP_SIZE;

                String sSlowdownTimeSec = getClientSetting("Proxy_SlowDownTimeSeconds");
                slowdownTimeSec = sSlowdownTimeSec != null && sSlowdownTimeSec != "-1"?
                    Int32.Parse(sSlowdownTimeSec) : PROXY_SLOWDOWN_TIME_SEC;

                String sResetSearchPositionTimeoutSec = getClientSetting("Proxy_ResetSearchPositionTimeoutSeconds");
                resetSearchPositionTimeoutSec = sResetSearchPositionTimeoutSec != null && sResetSearchPositionTimeoutSec != "-1"?
                    Int32.Parse(sResetSearchPositionTimeoutSec) : PROXY_RESET_SEARCH_POSITION_TIMEOUT_SEC;


                // -1 means no stored group start, so the slowdown window is counted from
                // construction.
                timedStartTime = iSetting.GetTimedStartTime();
                if (timedStartTime == -1)
                {
                    timedStartTime = iSetting.GetTime();
                }

                int s = iSetting.GetTimedStartPosition();
                timedStartPosition = (s > -1)? s : 0;

                // With 0, the first getProxy call sees a long pause and starts at the first proxy
                // of the group.
                resetSearchPositionTime = iSetting.GetSearchPositionTime();
                if (resetSearchPositionTime == -1) resetSearchPositionTime = 0;
            }

            return;
        }


        /// <summary>
        /// Writes the in-memory options and normal proxy list back to ISettings; emergency proxies
        /// and DNS records are not written here.
        /// </summary>
        public void persistSettings()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this))
            {
                iSetting.SetOptions(VtpSettings.lOptions);
                iSetting.SetProxies(VtpSettings.lNormalProxies);
            }
        }



        /// <summary>
        /// Restarts the search at the first proxy of the current group without touching
        /// timedStartPosition or its time.
        /// </summary>
        public void proxySearchReset()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this))
            {
                selectPosition = 0;
            }
        }

        /// <summary>
        /// Returns the next proxy to try, or null. Example with groupSize 2, timedStartPosition 0
        /// and four proxies: calls one and two return indices 0 and 1. Call three reads index 2 and
        /// raises selectPosition to 3. Inside slowdownTimeSec it returns null with TimeLimited set,
        /// and the next call starts again at index 0. Otherwise timedStartPosition becomes 2, index
        /// 2 is returned, and the following call returns index 2 once more.
        /// </summary>
        public VtpSettings.Proxy getProxy()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this))
            {
                TimeLimited = false;

                VtpSettings.Proxy selectedProxy = null;

                //If our list is zero - just return null - we should attempt to use the policy server.
                if (VtpSettings != null && VtpSettings.lNormalProxies != null && VtpSettings.lNormalProxies.Count == 0)
                {
                    cynotor.ng.logtrace.Log("No known proxies");
                    return null;
                }

                // A pause of at least resetSearchPositionTimeoutSec since the previous call (120 s
                // by default) sends selectPosition back to 0, so the group is tried again from its
                // start.
                Int64 currentTime = iSetting.GetTime();
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "CurrentTime             = {0}", currentTime);
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "ResetSearchPositionTime = {0}", resetSearchPositionTime);

                // time in seconds since the last search time
                if ((currentTime - resetSearchPositionTime)/1000 >= resetSearchPositionTimeoutSec)
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "ResetSearchPositionTimeout. Too much time has passed since the previous attempt. Reset to SelectPosition 0.");
                    selectPosition = 0;
                }
                // The pause is measured from every call, not only from successful ones, and stored
                // through ISettings.
                resetSearchPositionTime = currentTime;
                iSetting.ResetSearchPositionTime(resetSearchPositionTime);

                // When the group reaches past the end of the list, selectedProxy stays null but
                // selectPosition still advances, so the group check below still runs.
                if (VtpSettings.lNormalProxies != null && (timedStartPosition + selectPosition) < VtpSettings.lNormalProxies.Count)
                {
                    selectedProxy = VtpSettings.lNormalProxies[timedStartPosition + selectPosition];
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Selected Proxy: {0}", selectedProxy.toString());
                }
                else
                {
                    cynotor.ng.logtrace.Log("No proxy selected because we are at the end of the list");
                }


                selectPosition++;


                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "SelectPosition: {0}; TimedStartPosition: {1}; GroupSize: {2};", selectPosition, timedStartPosition, groupSize);

                // selectPosition now counts the proxies read in this group, so the first groupSize
                // calls after a reset pass here.
                if (selectPosition <= groupSize)
                {
                    // Within the selection group
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Selection is OK");
                    return selectedProxy;
                }
                else
                {
                    // Elapsed seconds since the group was entered; with the default 14400, a group
                    // entered less than four hours ago blocks the move to the next one.
                    if ((currentTime - timedStartTime)/1000 < slowdownTimeSec)
                    {
                        // Wait before selecting the next group
                        cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Reached TimedStartPosition but we have to wait to enter this area (Elapsed: {0}sec Waittime: {1}sec)", (currentTime - timedStartTime)/1000, slowdownTimeSec);
                        // The proxy read by this call is discarded, and the next call restarts at
                        // the first proxy of the group.
                        selectPosition = 0;
                        TimeLimited = true;

                        return null;
                    }
                    else
                    {
                        // Jump to the next group
                        cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Enough time has passed. Enter the new group of proxies");
                        selectPosition = 0;
                        timedStartTime = currentTime;
                        // The new group starts right after the old one, capped at the list length,
                        // so a later call finds no proxy instead of indexing past the end.
                        timedStartPosition = timedStartPosition + groupSize;

                        if (VtpSettings.lNormalProxies != null)
                        {
                            timedStartPosition = Math.Min(timedStartPosition, VtpSettings.lNormalProxies.Count);
                        }
                        else
                        {
                            timedStartPosition = Math.Min(timedStartPosition, 0);
                        }
                        // Persisted so the search can resume in the new group with its fresh
                        // slowdown window.
                        iSetting.SetTimedStartTime(timedStartTime);
                        iSetting.SetTimedStartPosition(timedStartPosition);

                        if (VtpSettings.lNormalProxies == null || selectPosition > VtpSettings.lNormalProxies.Count)
                        {
                            // At the end of list & none ok
                            cynotor.ng.logtrace.Log("We're at the end of the proxy list and none of them appear to be working");
                            return null;
                        }

                        // selectedProxy was read at timedStartPosition + selectPosition before the
                        // jump. In the usual case, where selectPosition had reached groupSize,
                        // that is the first proxy of the new group. It is null when that index was
                        // past the end of the list.
                        if (selectedProxy == null)
                        {
                            cynotor.ng.logtrace.Log("No valid proxy found");
                            return null;
                        }
                        cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Return proxy at {0} with servicename {1}", IpAddress.IntToString(selectedProxy.Address), selectedProxy.ServiceName);

                        return selectedProxy;
                    }
                }
            }
        }


        /// <summary>
        /// Returns the option value, or "-1" when the key or the option table is missing; callers
        /// treat "-1" as use-the-default.
        /// </summary>
        public String getClientSetting(string key)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this))
            {
                if (VtpSettings != null && VtpSettings.lOptions != null)
                {
                    if (VtpSettings.lOptions.ContainsKey(key) == true)
                        return VtpSettings.lOptions[key];
                }

                return "-1";
            }
        }


        /// <summary>
        /// Returns the first DNS record whose Name equals host lowercased; stored names are
        /// compared as they are, so a name containing capitals never matches.
        /// </summary>
        public VtpSettings.Dns getDnsRecord(string host)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this))
            {
                if (VtpSettings != null && VtpSettings.lDns != null)
                {
                    for (int dns = 0; dns < VtpSettings.lDns.Count; dns++)
                    {
                        if (VtpSettings.lDns[dns].Name.Equals(host.ToLower()))
                        {
                            return VtpSettings.lDns[dns];
                        }
                    }
                }

                return null;
            }
        }

        

        /// <summary>
        /// Records which proxy worked so the next search starts from its group. Example with
        /// groupSize 2 and connectedPosition 3: the loop checks i = 0, then i = 2, and 3 lies in
        /// [2, 4), so timedStartPosition becomes 2 and its time restarts now. An emergency proxy
        /// leaves the search position alone. An unlisted proxy (-1) matches no group, yet
        /// selectPosition is still reset and the unchanged values are persisted.
        /// </summary>
        public void proxyAppearsUsable(VtpSettings.Proxy proxy)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this))
            {
                if(proxy.Emergency)
                {
                    emergencyConnected = true;
                    connectedPosition = 0;
                }
                else
                {
                    emergencyConnected = false;

                    // The index in the list, also after getProxy has already moved on to the next
                    // group; -1 for an enforced or manual proxy, which is not in the list.
                    connectedPosition = VtpSettings.lNormalProxies.IndexOf(proxy);

                    // timedStartPosition becomes the start of the group that holds
                    // connectedPosition.
                    for (int i = 0; i < VtpSettings.lNormalProxies.Count; i += groupSize)
                    {
                        if (connectedPosition >= i && connectedPosition < i + groupSize)
                        {
                            timedStartPosition = i;
                            timedStartTime = iSetting.GetTime();
                            break;
                        }
                    }
                    selectPosition = 0; // Set back
                    iSetting.SetTimedStartTime(timedStartTime);
                    iSetting.SetTimedStartPosition(timedStartPosition);
                }
            }
        }


        // Extract proxy, emergency proxy and options from response
        public void savePasResponse(PasClientMessage message)
        {
            // Only a PasInfoResponse is used. Each list present in the message is built into
            // tmpSettings, non-empty lists are persisted, and readAndCompare then decides whether
            // tmpSettings replaces the live settings. If it does, any list the message left out
            // becomes whatever a new VtpSettings holds.
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this))
            {
                if ((message.ieMessageType.Present == false))
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Missing IE: MessageType. Will not save response.");
                    return;
                }
                if (message.ieMessageType.m_eMessageType.Value != PasClientMessage.MessageType.EMessageType.PasInfoResponse)
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Invalid MessageType. Cannot save response.");
                    return;
                }

                bool updated = false;

                VtpSettings tmpSettings = new VtpSettings();

                if (message.ieProxyList.Present)
                {
                    // A present proxy list marks the response as updated even when it is empty,
                    // but an empty list is neither persisted nor adopted.
                    updated = true;
                    tmpSettings.lNormalProxies.Clear();

                    for (int p = 0; p < message.ieProxyList.Count; p++)
                    {
                        uint proxyAddress = IpAddress.StringToInt(message.ieProxyList[p].Address.Value);
                        cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Supplied a proxy at [{0}] with service name [{1}]", message.ieProxyList[p].Address.Value,
                             message.ieProxyList[p].ServiceName.Value);

                        VtpSettings.Proxy newProxy = new VtpSettings.Proxy();
                        newProxy.Emergency = false;
                        newProxy.Address = proxyAddress;
                        newProxy.ServiceName = message.ieProxyList[p].ServiceName.Value;

                        tmpSettings.lNormalProxies.Add(newProxy);
                    }
                }
                if (message.ieEmergencyList.Present)
                {
                    tmpSettings.lEmergencyProxies.Clear();

                    for (int p = 0; p < message.ieEmergencyList.Count; p++)
                    {
                        // updated is set inside the loop, so an empty emergency list alone does
                        // not count as an update.
                        updated = true;
                        uint proxyAddress = IpAddress.StringToInt(message.ieEmergencyList[p].Address.Value);
                        cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Supplied an emergency proxy at [{0}] with service name [{1}]", message.ieEmergencyList[p].Address.Value,
                             message.ieEmergencyList[p].ServiceName.Value);

                        VtpSettings.Proxy newProxy = new VtpSettings.Proxy();
                        newProxy.Emergency = true;
                        newProxy.Address = proxyAddress;
                        newProxy.ServiceName = message.ieEmergencyList[p].ServiceName.Value;

                        tmpSettings.lEmergencyProxies.Add(newProxy);
                    }
                }
                if (message.ieDnsResponse.Present)
                {
                    // save is never set back to true, so after one invalid address or port no
                    // later entry in this response is stored. DNS entries are collected in
                    // tmpSettings, then replace the live entries of the same name; they are never
                    // persisted.
                    bool save = true;

                    for (int c = 0; c < message.ieDnsResponse.Count; c++)
                    {
                        cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Supplied DNS name [{0}]", message.ieDnsResponse[c].Name.Value);

                        DnsRecord record = new DnsRecord(message.ieDnsResponse[c].Name.Value, iSetting);

                        foreach (PasClientMessage.CDnsResponse.Address address in message.ieDnsResponse[c].Addresses)
                        {
                            UInt32 ip = IpAddress.StringToInt(address.IpAddress.Value);
                            // The top byte and the low byte of the address are checked. A low byte
                            // of 0 or of 224 and above, or a top byte of 0, is rejected; for
                            // example, an address whose low byte is 255 fails.
                            Int16 firstOctet = (byte)((ip & 0xFF000000) >> 24);
                            Int16 lastOctet = (byte)(ip & 0xFF);

                            if ((lastOctet <= 0) || (lastOctet >= 224) || firstOctet == 0)
                            {
                                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Supplied address '{0}' for DNS name '{1}'. Invalid, do not update.", address.IpAddress.Value, message.ieDnsResponse[c].Name.Value);
                                save = false;
                            }

                            // Port 0, negative ports and ports from 65535 up are rejected, so
                            // accepted ports run from 1 to 65534.
                            if ((address.Port.Value <=0) || (address.Port.Value >= 65535))
                            {
                                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Supplied port '{0}' for DNS name '{1}'. Invalid, do not update.", address.Port.Value, message.ieDnsResponse[c].Name.Value);
                                save = false;
                            }

                            if (save)
                            {
                                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "  {0}:{1}", address.IpAddress.Value, address.Port.Value);
                                tmpSettings.lDns.Add(new VtpSettings.Dns(message.ieDnsResponse[c].Name.Value, new VtpSettings.Dns.EndPoint(ip, (uint)address.Port.Value )));
                            }
                        }
                    }
                    // Every live record that shares a name with an accepted new record is dropped
                    // before the new ones are appended, so a name whose addresses were all
                    // rejected keeps its old records. DNS changes apply at once and do not set
                    // updated.
                    VtpSettings.lDns.RemoveAll(d => tmpSettings.lDns.Exists(n => n.Name.Equals(d.Name)));
                    VtpSettings.lDns.AddRange(tmpSettings.lDns);
                }
                if (message.ieOptionsList.Present)
                {
                    updated = true;

                    tmpSettings.lOptions.Clear();
                    for (int o = 0; o < message.ieOptionsList.Count; o++)
                    {
                        cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Supplied option: {0} = {1}", message.ieOptionsList[o].Name.Value, message.ieOptionsList[o].Value.Value);

                        // Add throws ArgumentException if the response names the same option
                        // twice.
                        tmpSettings.lOptions.Add(message.ieOptionsList[o].Name.Value, message.ieOptionsList[o].Value.Value);
                    }
                }

                if (updated)
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Settings: {0}", tmpSettings.ToString());

                    // Only non-empty lists are persisted, so an empty list in the response leaves
                    // the stored one in place.
                    if (tmpSettings.lEmergencyProxies != null && tmpSettings.lEmergencyProxies.Count > 0)
                    {
                        iSetting.SetEmergencyProxies(tmpSettings.lEmergencyProxies);
                    }
                    if (tmpSettings.lNormalProxies != null && tmpSettings.lNormalProxies.Count > 0)
                    {
                        iSetting.SetProxies(tmpSettings.lNormalProxies);
                    }
                    if (tmpSettings.lOptions != null && tmpSettings.lOptions.Count > 0)
                    {
                        iSetting.SetOptions(tmpSettings.lOptions);
                    }

                    // true asks readAndCompare to restart the search from the start of the list
                    // when the proxy list differs.
                    readAndCompare(true, tmpSettings);
                }
            }
        }

        /// <summary>
        /// Adopts newSettings when its normal proxy list is non-empty and differs from the live one
        /// in length or in any Address or ServiceName at the same index, carrying over the live DNS
        /// records. It then rereads the group size and slowdown time from whichever options are
        /// live. An identical or empty new list leaves the live settings, including their options,
        /// in place.
        /// </summary>
        private void readAndCompare(bool resetSearchWhenNew, VtpSettings newSettings)
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this))
            {
                cynotor.ng.logtrace.FwTrace(Activity.Vtp, "ResetSearchWhenNew = {0}", resetSearchWhenNew);

                // if the proxy list is different than the current list of proxies
                bool updatedProxies = true;
                // updatedProxies being true here means unchanged; it drops to false on a length
                // difference or on the first mismatched entry.
                if (newSettings.lNormalProxies.Count == VtpSettings.lNormalProxies.Count)
                {
                    for (int i = 0; i < VtpSettings.lNormalProxies.Count; i++)
                    {
                        VtpSettings.Proxy n = newSettings.lNormalProxies[i];
                        VtpSettings.Proxy c = VtpSettings.lNormalProxies[i];

                        if ((n.Address != c.Address) || ! n.ServiceName.Equals(c.ServiceName))
                        {
                            updatedProxies = false;
                            cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Proxy list is updated");
                            break;
                        }
                    }
                }
                else
                {
                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Proxy list is updated (size is different)");
                    updatedProxies = false;
                }
                if((! updatedProxies) && newSettings.lNormalProxies.Count > 0)
                {
                    if(resetSearchWhenNew)
                    {
                        // A timedStartTime of 0 puts the slowdown window far in the past, so
                        // getProxy can enter the next group without waiting.
                        timedStartPosition = 0;
                        timedStartTime = 0;
                        selectPosition = 0;
                        iSetting.SetTimedStartTime(timedStartTime);
                        iSetting.SetTimedStartPosition(timedStartPosition);
                        cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Reset timedStartPos to 0. New total proxies: {0}", newSettings.lNormalProxies.Count);
                    }

                    cynotor.ng.logtrace.FwTrace(Activity.Vtp, "Using new proxy list for next request");
                    // Keeps the live DNS records, already merged by savePasResponse, when
                    // newSettings takes over.
                    newSettings.lDns = VtpSettings.lDns;
                    VtpSettings = newSettings;
                }

                // Update group size and slowdown time
                int iGroupSize = Int32.Parse(getClientSetting("Proxy_GroupSize"));
                // A non-numeric option value makes Int32.Parse throw; the reset-search timeout is
                // not reread here.
                groupSize = iGroupSize != -1?
                    iGroupSize : PROXY_GROUP_SIZE;

                int iSlowdownTimeSec = Int32.Parse(getClientSetting("Proxy_SlowDownTimeSeconds"));
                slowdownTimeSec = iSlowdownTimeSec != -1?
                    iSlowdownTimeSec : PROXY_SLOWDOWN_TIME_SEC;
            }
        }

        /// <summary>
        /// Lists the normal proxies counted as failed before the connection: the groupSize proxies
        /// just before the connected one when it lies beyond the first group, or, after an
        /// emergency connection, every proxy before timedStartPosition.
        /// </summary>
        public List<VtpSettings.Proxy> getFailedProxies()
        {
            using (CLogTrace.FwFunctionEntry(Activity.Vtp, this))
            {
                List<VtpSettings.Proxy> failedProxies = new List<VtpSettings.Proxy>();

                // When neither branch below applies, such as a connection inside the first group
                // or an unlisted proxy, both values stay 0 and the list is empty.
                int numberOfFailures = 0;
                int firstFailure = 0;
                // Example: groupSize 2 and connectedPosition 3 reports the proxies at indices 1
                // and 2.
                if (connectedPosition >= groupSize)
                {
                    // If connected position is in a different group then the groupSize proxies tried
                    // before it failed
                    numberOfFailures = groupSize;
                    firstFailure = connectedPosition - groupSize;
                }
                else if (emergencyConnected == true)
                {
                    // Only add to the failed list if we failed on the normal proxies
                    if (VtpSettings.lNormalProxies != null)
                    {
                        // firstFailure stays 0, so this reports indices 0 up to timedStartPosition
                        // - 1; for example, timedStartPosition 4 reports four proxies.
                        numberOfFailures = Math.Min(timedStartPosition, VtpSettings.lNormalProxies.Count);
                    }
                    else
                    {
                        numberOfFailures = timedStartPosition;
                    }
                }

                for (int i = 0; i < numberOfFailures; i++)
                {
                    if (VtpSettings.lNormalProxies != null)
                    {
                        failedProxies.Add(VtpSettings.lNormalProxies[firstFailure + i]);
                    }
                }

                return failedProxies;
            }
        }
    }
}
