/*
 * A debug panel for starting and cancelling VTP sessions by hand and for setting test flags. It
 * covers the VTP client, the connection-server session, the web-gateway HTTP session, the RTP
 * media session and the connection selector. The control implements the library's callback
 * interfaces itself and passes `this` to each Start call, so results and failures come back to it.
 * Every button handler takes cynotor.ng.synchronization, calls Start or Cancel to update a stored
 * handle, then refreshes the buttons. Failure and completion callbacks clear the handle and post
 * the refresh to the UI thread. The connection-server and HTTP buttons stay disabled until the
 * client reports connected.
 */
using System;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading;
using Windows.Foundation;
using Windows.Foundation.Collections;
using Windows.UI.Popups;
using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;
using Windows.UI.Xaml.Controls.Primitives;
using Windows.UI.Xaml.Data;
using Windows.UI.Xaml.Input;
using Windows.UI.Xaml.Media;
using Windows.UI.Xaml.Navigation;
using Cynotor.Ng.LogTrace;
using Cynotor.Vccb;
using WinRTBase.Code;
using WinRTBase.Vccb.Implementation;

namespace WinRTBase.Controls.Debug
{
    public sealed partial class VtpControl : UserControl, Cynotor.Ng.Connections.Vtp.IClient, Cynotor.Ng.Connections.Vtp.IConnectionServer,Cynotor.Ng.Connections.Vtp.IWebGateway,Cynotor.Ng.Connections.Vtp.IMedia, Cynotor.Vccb.IVtpConnectionSelector, Cynotor.Ng.Dns.IDns
    {
        #region declarations,...
        /// <summary>
        /// Each of these five fields holds the handle that a library Start call returns through
        /// out. UpdateGui treats null as "no session of this kind is running", so these fields
        /// alone decide which buttons are enabled.
        /// </summary>
        private object _SystemReferenceVtpClient = null;
        private object _SystemReferenceVtpConnectionServer = null;
        private object _SystemReferenceVtpWebGateway = null;
        private object _SystemReferenceMedia = null;
        private object _SystemReferenceVtpSelector = null;

        /// <summary>
        /// When set from its checkbox, IConnectionsIsDataConnectionAvailable reports no data
        /// connection, whatever the real network state is.
        /// </summary>
        private bool bIsDataConnectionAvailableOverwrite = false;
        private bool DnsQueriesCancelled = false;

    #endregion






        #region onstruction

        public VtpControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Touches controls, so it must run on the UI thread. Every caller holds
        /// cynotor.ng.synchronization while calling it.
        /// </summary>
        private void UpdateGui()
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
                // Enabled states follow each handle. For example, after the client starts but
                // before Connected, the RTP Start button is enabled because it needs only a
                // non-null client. Connection-server and HTTP Start stay disabled until
                // IsConnected is true. The selector buttons do not depend on the client at all.
                btnVtpClientStart.IsEnabled = _SystemReferenceVtpClient == null && true;
                btnVtpClientCancel.IsEnabled = _SystemReferenceVtpClient == null ? false : true;
                btnVtpConnectionServerStart.IsEnabled = _SystemReferenceVtpClient != null && cynotor.ng.connections.vtp.client.IsConnected(_SystemReferenceVtpClient) && _SystemReferenceVtpConnectionServer == null;
                btnVtpConnectionServerCancel.IsEnabled = _SystemReferenceVtpConnectionServer == null ? false : true;
                btnVtpHttpSessionStart.IsEnabled = _SystemReferenceVtpClient != null && cynotor.ng.connections.vtp.client.IsConnected(_SystemReferenceVtpClient) && _SystemReferenceVtpWebGateway == null;
                btnVtpHttpSessionCancel.IsEnabled = _SystemReferenceVtpWebGateway == null ? false : true;
                btnStartRtpSession.IsEnabled = _SystemReferenceVtpClient != null && _SystemReferenceMedia == null;
                btnCancelRtpSession.IsEnabled = _SystemReferenceMedia == null ? false : true;
                btnVtpConnectionSelectorStart.IsEnabled = _SystemReferenceVtpSelector == null ;
                btnVtpConnectionSelectorCancel.IsEnabled = _SystemReferenceVtpSelector == null ? false : true;
            }
        }


        public void Reconnect()
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                }
            }
        }


        public void StartSessionToConnectionServer()
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                }
            }
        }

        private void SetConnectionTypeVtpButton_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                    // Only the connection type is passed; all other parameters are null.
                    Cynotor.Vccb.vccb.connection.SetConnectionParameters(null, null, Cynotor.Vccb.Connection.ConnectionTypeEnum.Vtp, null, null);
                    tbStatus.Text = "Set to VTP";
                }
            }
        }

        private void SetConnectionTypeSslButton_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                    Cynotor.Vccb.vccb.connection.SetConnectionParameters(null, null, Cynotor.Vccb.Connection.ConnectionTypeEnum.Ssl, null, null);
                    tbStatus.Text = "Set to Ssl";
                }
            }
        }
        #endregion


        #region ...
        private void btnVtpClientStart_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                    // The client handle comes back through out and is stored before UpdateGui
                    // runs, so the Cancel button becomes enabled in the same click.
                    cynotor.ng.connections.vtp.client.Start(this, null, out _SystemReferenceVtpClient, VTPSettings.Instance,null);
                    UpdateGui();
                }
            }
        }

        private void btnVtpClientCancel_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                   // The handle is passed by ref so the call can update the stored field;
                   // UpdateGui then reflects whatever value it leaves.
                   cynotor.ng.connections.vtp.client.Cancel(ref this._SystemReferenceVtpClient);
                    UpdateGui();
                }
            }
        }

        /// <summary>
        /// Library callbacks are not assumed to arrive on the UI thread. The refresh is posted
        /// through UIDispatcher and takes the lock there, as UpdateGui requires both.
        /// </summary>
        void Cynotor.Ng.Connections.Vtp.IClient.Connected(object systemReferenceClient, object clientReferenceClient)
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
                UIDispatcher.ExecuteAsync(() =>
                {
                    lock (cynotor.ng.synchronization)
                    {
                        UpdateGui();
                    }
                });
            }
        }
        void Cynotor.Ng.Connections.Vtp.IClient.Failed(object systemReferenceClient, object clientReferenceClient, string description)
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
                // The handle is cleared before the refresh is posted, so the queued UpdateGui sees
                // no client and re-enables Start.
                _SystemReferenceVtpClient = null;
                UIDispatcher.ExecuteAsync(() =>
                {
                    lock (cynotor.ng.synchronization)
                    {
                        UpdateGui();
                    }
                });
            }
        }


        private void btnVtpConnectionServerStart_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                    // Needs the client handle as the parent session. UpdateGui enables this button
                    // only while that client is connected and no connection-server session exists.
                    cynotor.ng.connections.vtp.connectionserver.Start(this._SystemReferenceVtpClient, this, null, out _SystemReferenceVtpConnectionServer);
                    UpdateGui();
                }
            }
        }

        private void btnVtpConnectionServerCancel_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                    cynotor.ng.connections.vtp.connectionserver.Cancel(ref this._SystemReferenceVtpConnectionServer);
                    UpdateGui();
                }
            }
        }

        private void btnVtpHttpSessionStart_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                    // The URL is read from the text box at click time. The gateway handle comes
                    // back through out.
                    cynotor.ng.connections.vtp.webgateway.Start(_SystemReferenceVtpClient, this, null, out _SystemReferenceVtpWebGateway, tbUrl.Text);
                    UpdateGui();
                }
            }
        }

        private void btnVtpHttpSessionCancel_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                    cynotor.ng.connections.vtp.webgateway.Cancel(ref _SystemReferenceVtpWebGateway);
                    UpdateGui();
                }
            }
        }

        private void btnVtpConnectionSelectorStart_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                   // Resets the flag before a new selector run starts.
                   DnsQueriesCancelled = false;

                    // The selector reports back through IConnectionSelectorResult on this control,
                    // which clears the handle when the run ends.
                    VtpConnectionSelector.Start(this, null, out _SystemReferenceVtpSelector, null, -1);
                    UpdateGui();
                }
            }
        }

        private void btnVtpConnectionSelectorCancel_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                    VtpConnectionSelector.Cancel(ref _SystemReferenceVtpSelector);
                    UpdateGui();
                }
            }
        }

        /// <summary>
        /// The payload is ignored; only endOfData matters here. A true value ends the session, and
        /// the cleared handle re-enables the HTTP Start button.
        /// </summary>
        void Cynotor.Ng.Connections.Vtp.IWebGateway.Data(object systemReference, object clientReference, object data, bool endOfData)
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
                if (endOfData)
                {
                    _SystemReferenceVtpWebGateway = null;
                    UIDispatcher.ExecuteAsync(() =>
                   {
                       lock (cynotor.ng.synchronization)
                       {
                           UpdateGui();
                       }
                   });
                }
            }
        }

        void Cynotor.Ng.Connections.Vtp.IWebGateway.Failed(object systemReference, object clientReference, string description)
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
                _SystemReferenceVtpWebGateway = null;
                UIDispatcher.ExecuteAsync(() =>
                {
                    lock (cynotor.ng.synchronization)
                    {
                        UpdateGui();
                    }
                });
            }
        }

        /// <summary>
        /// As soon as the connection-server session connects, a user-account request is sent. It is
        /// wrapped in a VoipClientAndConnectionServerMessage that advertises VCCB versions 2 to 3.
        /// Encode must run before EncodedBuffer and EncodedBufferSize are read, and all
        /// EncodedBufferSize bytes from offset 0 are sent over the stored connection-server handle.
        /// </summary>
        void Cynotor.Ng.Connections.Vtp.IConnectionServer.Connected(object systemReference, object clientReference)
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
                Messages.UserAccountMessage uaMsg = new Messages.UserAccountMessage();
                uaMsg.ieMessageType.Present = true;
                uaMsg.ieMessageType.m_eMessageType.Value = Messages.UserAccountMessage.EMessageType.UserAccount;

                Messages.VoipClientAndConnectionServerMessage msg = new Messages.VoipClientAndConnectionServerMessage();
                msg.ieVCCBVersion.Present = true;
                msg.ieVCCBVersion.m_iVersionMax = 3;
                msg.ieVCCBVersion.m_iVersionMin = 2;
                msg.ieUserAccountMessage.Present = true;
                msg.ieUserAccountMessage.Message = uaMsg;

                msg.Encode();
                cynotor.ng.connections.vtp.connectionserver.Send(_SystemReferenceVtpConnectionServer, msg.EncodedBuffer, 0, msg.EncodedBufferSize);
            }
        }

        void Cynotor.Ng.Connections.Vtp.IConnectionServer.Data(object systemReference, object clientReference, byte[] data, int offset, int count)
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
                // Replies are only decoded and traced, field by field on success or as a single
                // line on failure; nothing else acts on them.
                Messages.VoipClientAndConnectionServerMessage msg = new Messages.VoipClientAndConnectionServerMessage();
                if (msg.Decode(data , offset , count))
                {
                    cynotor.ng.logtrace.TraceMultiLineFunctionParameter(cynotor.ng.logtrace.eTraceLevels.Method, "VoipClientAndConnectionServerMessage", msg);
                }
                else
                {
                    cynotor.ng.logtrace.Trace("Undecodable message received");
                }
            }
        }

        void Cynotor.Ng.Connections.Vtp.IConnectionServer.Failed(object systemReference, object clientReference, string description)
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
                _SystemReferenceVtpConnectionServer = null;
                UIDispatcher.ExecuteAsync(() =>
               {
                   lock (cynotor.ng.synchronization)
                   {
                       UpdateGui();
                   }
               });
            }
        }

        void Cynotor.Vccb.IVtpConnectionSelector.IConnectionSelectorResult(object systemReference, object clientReference, Cynotor.Vccb.VtpConnectionSelector.eResult result)
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
                // A result means the selector run is over, so the handle is cleared before the
                // refresh.
                _SystemReferenceVtpSelector = null;
                UIDispatcher.ExecuteAsync(() =>
                {
                    lock (cynotor.ng.synchronization)
                    {
                        UpdateGui();
                    }
                    // The message box is shown after the lock block, on the UI thread, and shows
                    // the result enum's name.
                    Code.Misc.MessageBoxRT("Vtp connection selector", result.ToString());
                });
            }
        }


        bool Cynotor.Vccb.IVtpConnectionSelector.IConnectionsIsDataConnectionAvailable()
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
                #region
                // The checkbox forces "unavailable": when it is checked this returns false.
                // Otherwise the answer comes from the platform's network-availability check.
                if (bIsDataConnectionAvailableOverwrite)
                {
                    return false;
                }
                return NetworkInterface.GetIsNetworkAvailable();
                #endregion
            }
        }

        #endregion


        #region media
        private void btnVtpStartRtpSession_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                    // The reference is filled through out before the send thread starts. The
                    // thread reads it on its first pass, so these two steps must stay in this
                    // order.
                    cynotor.ng.connections.vtp.media.Start(this._SystemReferenceVtpClient, this, null, out _SystemReferenceMedia, "", 0, 8, 160, 160);
                    // The send thread keeps running until the media handle becomes null, through
                    // Cancel or IMedia.Failed. It checks the handle under the same lock that those
                    // paths use, so it never sends on a handle that is being cleared.
                    cynotor.ng.threadpool.StartThread(string.Format("Media send thread"), () =>
                        {
                            // This event is never signalled, so WaitOne(20) always times out and
                            // works as a 20 ms pause.
                            ManualResetEvent dontcare = new ManualResetEvent(false);
                            while (true)
                            {
                                lock (cynotor.ng.synchronization)
                                {
                                    if (_SystemReferenceMedia == null)
                                        break;
                                    // A 160-byte frame every 20 ms gives about 8000 bytes per
                                    // second, plus the time spent holding the lock.
                                    byte[] ulawBuffer = new Byte[160];
                                    String testBitStr = "a";

                                    for (int i = 0; i < 160; i += 1)
                                    {
                                        Byte bTest;
                                        Byte.TryParse(testBitStr, out bTest);
                                        ulawBuffer[i] = bTest;
                                    }
    
                                    cynotor.ng.connections.vtp.media.Send(_SystemReferenceMedia, ulawBuffer);
                                    
                                }
                                // The pause happens outside the lock, so button handlers and
                                // callbacks can take it between frames.
                                dontcare.WaitOne(20);
                            }
                        });
                    // UpdateGui runs after the thread has started; the RTP Cancel button is
                    // enabled because the handle is already set.
                    UpdateGui();
                }
            }
        }

        private void btnVtpCancelRtpSession_Click(object sender, RoutedEventArgs e)
        {
            lock (cynotor.ng.synchronization)
            {
                using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
                {
                    // Clearing this handle also stops the send thread on its next pass.
                    cynotor.ng.connections.vtp.media.Cancel(ref _SystemReferenceMedia);
                    UpdateGui();
                }
            }
        }

        void Cynotor.Ng.Connections.Vtp.IMedia.Failed(object systemReference, object clientReference, string description)
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
                // Nulling the handle here also ends the send thread loop, since that loop exits
                // once it sees null.
                _SystemReferenceMedia = null;
                UIDispatcher.ExecuteAsync(() =>
                {
                    lock (cynotor.ng.synchronization)
                    {
                        UpdateGui();
                    }
                });
            }
        }

        void Cynotor.Ng.Dns.IDns.HostResolved(string IPAddress, Object UserRef)
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
            }
        }

        void Cynotor.Ng.Dns.IDns.Failed(Object UserRef)
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
            }
        }

        void Cynotor.Ng.Connections.Vtp.IMedia.RtpData(object systemReference, object clientReference, byte[] data, int offset, int count, short sequenceNumber, int timestamp)
        {
            using (CLogTrace.FunctionEntry(cynotor.ng.logtrace.eTraceLevels.Method))
            {
            }
        }

        #endregion


        #region ...
        private void cbUseVtp_Click(object sender, RoutedEventArgs e)
        {
            // Each checkbox handler defers its work through UIDispatcher and then reads
            // IsChecked.Value under the lock. Value requires that the checkbox is not in the
            // indeterminate state.
            UIDispatcher.ExecuteAsync(() =>
            {
                lock (cynotor.ng.synchronization)
                {
                    // VtpTestParameters fields are static, so this flag outlives the control;
                    // Loaded reads it back.
                    VtpTestParameters.forceVtp = cbUseVtp.IsChecked.Value;
                }
            });
        }


        private void cbIsDataConnectionAvailable_Click(object sender, RoutedEventArgs e)
        {
            UIDispatcher.ExecuteAsync(() =>
            {
                lock (cynotor.ng.synchronization)
                {
                    // Unlike the other flags, this one lives only in this control instance and is
                    // read by IConnectionsIsDataConnectionAvailable.
                    bIsDataConnectionAvailableOverwrite = cbIsDataConnectionAvailable.IsChecked.Value;
                }
            });
        }


        private void cbFailDNS_Click(object sender, RoutedEventArgs e)
        {
            UIDispatcher.ExecuteAsync(() =>
            {
                lock (cynotor.ng.synchronization)
                {
                    VtpTestParameters.failDNS = cbFailDNS.IsChecked.Value;
                }
            });
        }

        private void cbFailUDP_Click(object sender, RoutedEventArgs e)
        {
            UIDispatcher.ExecuteAsync(() =>
            {
                lock (cynotor.ng.synchronization)
                {
                    VtpTestParameters.failUDP = cbFailUDP.IsChecked.Value;
                }
            });
        }
        #endregion

        /// <summary>
        /// Copies the current flag values into the checkboxes on every load, so the boxes match the
        /// state that the handlers change. Three flags come from static VtpTestParameters, and one
        /// comes from this instance's field.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            cbUseVtp.IsChecked = VtpTestParameters.forceVtp;
            cbFailUDP.IsChecked = VtpTestParameters.failUDP;
            cbFailDNS.IsChecked = VtpTestParameters.failDNS;
            cbIsDataConnectionAvailable.IsChecked = bIsDataConnectionAvailableOverwrite;
        }
    }
}
