/*
 * Decides how the client should connect and reports NOINTERNET, VTP or SSL through
 * IConnectionSelectorResult. The static Start creates an instance that first waits on
 * DataConnectionAvailable, then runs TestRtp, and if that passes may open a trial SSL connection
 * to the given address and port. Each helper callback becomes an EState event fed into
 * RunStateMachine, which is the only place results are reported. The object returned as
 * systemReference must be passed to the static Cancel to stop the helpers and silence further
 * results.
 */
namespace Cynotor.Vccb
{
    using System;
    using Cynotor.Vccb.Private;

    public class VtpConnectionSelector : IDataConnectionAvailable, ITestRtp, Cynotor.Ng.Connections.Ssl.IClient
    {
        /// <summary>
        /// Start selector Vtp/SSL-connection - 
        /// Result in callback in interface <see cref="Cynotor.Vccb.IVtpConnectionSelector"/>
        /// </summary>
        /// <param name="iVtpConnectionSelector"> <see cref="Cynotor.Vccb.IVtpConnectionSelector"/></param>
        /// <param name="clientReference"></param>
        /// <param name="systemReference"></param>
        /// <param name="CsAddress">Used if present together with CsPort to start ssl connection</param>
        /// <param name="CsPort">Used if present together with CsAddress to start ssl connection</param>
        public static void Start(Cynotor.Vccb.IVtpConnectionSelector iVtpConnectionSelector, 
            object clientReference, out object systemReference, 
            string CsAddress = null, int CsPort = -1)
        {
            // The instance itself serves as the system reference, so Cancel can cast it back.
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                VtpConnectionSelector iConnectionSelector = new VtpConnectionSelector();
                iConnectionSelector.Start(iVtpConnectionSelector, clientReference, CsAddress, CsPort);
                systemReference = iConnectionSelector;
            }

        }

        /// <summary>
        /// Cancels the VtpConnectionSelector asynchronously. 
        /// </summary>
        /// <param name="systemReference">System reference for current VtpConnectionSelector</param>
        public static void Cancel(ref object systemReference)
        {
            // Expects the reference returned by Start, and clears the caller's variable
            // afterwards.
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                VtpConnectionSelector iConnectionSelector = systemReference as VtpConnectionSelector;
                iConnectionSelector.Cancel();
                systemReference = null;
            }
        }


        /// <summary>
        /// Start selecting VTP/SSL-connection
        /// </summary>
        /// <param name="iVtpConnectionSelector"> <see cref="Cynotor.Vccb.IVtpConnectionSelector"/></param>
        /// <param name="clientReference"></param>
        /// <param name="CsAddress">Used if present together with CsPort to start ssl connection</param>
        /// <param name="CsPort">Used if present together with CsAddress to start ssl connection</param>
        private void Start(Cynotor.Vccb.IVtpConnectionSelector iVtpConnectionSelector, object clientReference,
            string CsAddress, int CsPort)
        {
            // A new TestRtp is created for each selection, while the DataConnectionAvailable
            // created with the object is started by the esStart event.
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                _iVtpConnectionSelector = iVtpConnectionSelector;
                _cTestRtp = new TestRtp();
                _ClientReference = clientReference;
                _CsAddress = CsAddress;
                _CsPort = CsPort;
                this.RunStateMachine(EState.esStart);
            }
        }

        /// <summary>
        /// Cancels the VtpConnectionSelector asynchronously. 
        /// </summary>
        private void Cancel()
        {
            // Sets the result interface to null first, so any callback still arriving drives the
            // state machine without any result reaching the caller. Both helpers are then
            // cancelled and dropped.
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                _iVtpConnectionSelector = null;
                if (_DataConnectionAvailable != null)
                {
                    _DataConnectionAvailable.Cancel();
                }
                _DataConnectionAvailable = null;
                if (_cTestRtp != null)
                {
                    _cTestRtp.Cancel();
                }

                _cTestRtp = null;
            }

        }
        /// <summary>
        /// Created with the object so esStart can start it; Cancel sets it to null.
        /// </summary>
        private DataConnectionAvailable _DataConnectionAvailable = new DataConnectionAvailable();
        private IVtpConnectionSelector _iVtpConnectionSelector;
        public bool testSetting;
        private TestRtp _cTestRtp;
        /// <summary>
        /// Passed back unchanged with every result.
        /// </summary>
        private object _ClientReference;
        private string _CsAddress;
        /// <summary>
        /// Start defaults it to -1, and only values above 0 enable the trial SSL connection.
        /// </summary>
        private int _CsPort;
        /// <summary>
        /// Handle of the trial SSL client, cleared in both SSL callbacks.
        /// </summary>
        private object _SystemReferenceSsl;

        /// <summary>
        /// Events fed to RunStateMachine. Events without a case there are logged and otherwise
        /// ignored.
        /// </summary>
        private enum EState
        {
            esStart,
            esRestart,
            esDataConnectionOk,
            esDataConnectionFailed,
            esTestRtpOk,
            esTestRtpFailed,
            esTcpSslConnectOk,
            esTcpSslConnectFailed,
            esTcpSslConnectionClosed,

            esTimeoutReconnectRequest,
            esTimeoutConnecting,
            esTimeoutTcpCheckWhenOnVtp,
            esVtpTransportUp,
            esVtpTransportDown,
            esVtpTransportFailed
        }

        /// <summary>
        /// Maps events to outcomes. A data timeout gives NOINTERNET, an RTP or SSL failure gives
        /// VTP, and an RTP success gives SSL, either directly or after a successful trial
        /// connection.
        /// </summary>
        private void RunStateMachine(EState state)
        {
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                cynotor.ng.logtrace.TraceFunctionParameter(Cynotor.Ng.LogTrace.EParameterType.Normal, "Event", state);

                switch (state)
                {
                    case EState.esStart:
                        cynotor.ng.logtrace.Trace("State: esStart");
                        if (this._DataConnectionAvailable != null)
                        {
                            this._DataConnectionAvailable.Start(this._iVtpConnectionSelector,this);
                        }
                        break;
                    case EState.esDataConnectionOk:
                        cynotor.ng.logtrace.Trace("State: esDataConnectionOk");

                        // With forceVtp set, VTP is reported without running the RTP test.
                        if (VtpTestParameters.forceVtp)
                        {
                            cynotor.ng.logtrace.Trace("Test settings active, switching to VTP");
                            if (_iVtpConnectionSelector != null)
                            {
                                this._iVtpConnectionSelector.IConnectionSelectorResult(
                                    this, _ClientReference, eResult.VTP);
                            }
                            return;
                        }


                        if (_cTestRtp != null)
                        {
                            _cTestRtp.Start(_iVtpConnectionSelector, this);
                        }
                        cynotor.ng.logtrace.Trace("Starting Rtp test");

                        break;
                    case EState.esDataConnectionFailed:
                        cynotor.ng.logtrace.Trace("State: esDataConnectionFailed - report no internet");
                        if (_iVtpConnectionSelector != null)
                        {
                            this._iVtpConnectionSelector.IConnectionSelectorResult(
                                this, _ClientReference, eResult.NOINTERNET);
                        }
                        break;
                    case EState.esTestRtpFailed:
                        cynotor.ng.logtrace.Trace("State: esTestRtpFailed - Rtp test failed, start vtp connection");
                        if (_iVtpConnectionSelector != null)
                        {
                            this._iVtpConnectionSelector.IConnectionSelectorResult(
                                this, _ClientReference, eResult.VTP);
                        }
                        break;
                    case EState.esTestRtpOk:
                        cynotor.ng.logtrace.Trace("State: esTestRtpOk start tcp connection");
                        // The trial connection needs both an address and a positive port. For
                        // example, port -1 skips it and reports SSL straight away.
                        if (!String.IsNullOrEmpty(_CsAddress) && _CsPort > 0)
                        {
                            cynotor.ng.connections.ssl.client.Start(this, null, out _SystemReferenceSsl, _CsAddress, _CsPort, Cynotor.Ng.Connections.DataProtocol.Cynotor, true, "", "");
                        }
                        else
                        {
                            if (_iVtpConnectionSelector != null)
                            {
                                this._iVtpConnectionSelector.IConnectionSelectorResult(
                                    this, _ClientReference, eResult.SSL);
                            }
                        }
                        break;
                    case EState.esTcpSslConnectFailed:
                        if (_iVtpConnectionSelector != null)
                        {
                            this._iVtpConnectionSelector.IConnectionSelectorResult(
                                this, _ClientReference, eResult.VTP);
                        }
                        break;
                    case EState.esTcpSslConnectOk:
                        if (_iVtpConnectionSelector != null)
                        {
                            this._iVtpConnectionSelector.IConnectionSelectorResult(
                                this, _ClientReference, eResult.SSL);
                        }
                        break;
                }

            }
        }

        void IDataConnectionAvailable.IDataConnectionAvailable_Timeout()
        {
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                this.RunStateMachine(EState.esDataConnectionFailed);
            }
        }

        void IDataConnectionAvailable.IDataConnectionAvailable_Ok()
        {
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                this.RunStateMachine(EState.esDataConnectionOk);
            }
        }

        void ITestRtp.ITestRtp_Failed()
        {
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                this.RunStateMachine(EState.esTestRtpFailed);
            }
        }

        void ITestRtp.ITestRtp_Ok()
        {
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                this.RunStateMachine(EState.esTestRtpOk);
            }
        }

        void Cynotor.Ng.Connections.Ssl.IClient.Success(object systemReferenceClient, object clientReferenceClient, object systemReferenceConnection,
                                                    out Cynotor.Ng.Connections.IConnection interfaceConnection, ref object clientReferenceConnection)
        {
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                interfaceConnection = null;   // Not return we want to close immediately
                // The SSL client is cancelled as soon as it connects; only the fact that it
                // connected is used.
                cynotor.ng.connections.ssl.client.Cancel(ref _SystemReferenceSsl);
                this.RunStateMachine(EState.esTcpSslConnectOk);
            }
        }

        void Cynotor.Ng.Connections.Ssl.IClient.Failed(object systemReferenceClient, object clientReferenceClient, string description)
        {
            using (IDisposable traceGroup = Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // The handle is cleared without a Cancel call, because the client has already
                // reported failure.
                _SystemReferenceSsl = null;
                this.RunStateMachine(EState.esTcpSslConnectFailed);
            }
        }

        /// <summary>
        /// Describes the result of a connection selection.
        /// </summary>
        public enum eResult
        {
            /// <summary>
            /// There is no working internet connection.
            /// </summary>
            NOINTERNET = 0,
            /// <summary>
            /// Use VTP connection.
            /// </summary>
            VTP = 1,
            /// <summary>
            /// Use direct ssl connection.
            /// </summary>
            SSL = 2
        }
    }


}
