using System;
#if !NETFX_CORE
#endif
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;


using Cynotor.Ng.Connections.Http.Client.Get;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.ThreadPool;

using Windows.Storage;

using Windows.ApplicationModel;
using Cynotor.Ng.Connections.Http.Client;

namespace Cynotor.Ng.Connections.Http.Client.Get.Private
{
    internal class HttpGetImplementation : HttpGet
    {
        protected HttpGetImplementation()
        {
        }
        public void Start(IHttpGet interfaceHttpGet, Object clientReference, out Object systemReferenceGet, string uriRequest, string contentType = "text/html")
        {
            HttpGetInstance get = new HttpGetInstance();

            systemReferenceGet = get;
            get.Start(interfaceHttpGet, clientReference, uriRequest, contentType, null);
        }
        public void Cancel(Object systemReferencePost)
        {
            HttpGetInstance get = systemReferencePost as HttpGetInstance;
            if (get == null)
            {
                throw new Exception("The supplied systemreference is not a HttpGet systemreference");
            }
            get.Cancel();
        }
        public void Cancel(ref Object systemReferencePost)
        {
            this.Cancel(systemReferencePost);
            systemReferencePost = null;
        }
        public static readonly HttpGetImplementation Instance = new HttpGetImplementation();
    }

    /// <summary>
    /// Http implementation
    /// </summary>
    internal class HttpGetInstance
    {
        IHttpGet _Interface;
        Object _ClientReference;

        string _UriRequest;
        string _ContentType;
        string _UseClientCertificate;
        int _Redirects;

        public void Start(IHttpGet interfaceHttpGet, Object clientReference, string uriRequest, string contentType = "text/html", string useClientCertificate = "")
        {         
            using (CLogTrace.FwFunctionEntry(Activity.HttpGet, this, "Start"))
            {
                CLogTrace.Instance.FwTrace(Activity.HttpPost, "Get request to:{0}", uriRequest);
                // Save parameters
                _Interface = interfaceHttpGet;
                _ClientReference = clientReference;
                _UriRequest = uriRequest;
                _ContentType = contentType;
                _UseClientCertificate = useClientCertificate;
                _Redirects = 0;
                cynotor.ng.threadpool.StartThread("Http Get request", () => StartInternalThread());
            }
        }
        public void Cancel()
        {          
            using (CLogTrace.FwFunctionEntry(Activity.HttpGet, this, "Cancel"))
            {
                _Interface = null;
            }
        }
        private void StartInternalThread()
        {
            HttpWebRequest objHwr = null;
            HttpWebResponse objHpr = null;
            byte[] data = null;
            try
            {
                objHwr = (HttpWebRequest) HttpWebRequest.Create(_UriRequest);
            }
            catch (Exception e)
            {               
                lock (cynotor.ng.synchronization)
                {
                    if (_Interface != null)
                    {
                        using (CLogTrace.FwFunctionEntry(Activity.HttpGet, this, "StartInternalThread"))
                        {
                            CLogTrace.Instance.FwTrace(Activity.HttpGet, "Get returned error:{0}", e.Message);
                            _Interface.IHttpGet_Fail(this, _ClientReference, e.Message);
                        }
                    }
                }
                return;
            }
            objHwr.Method = "GET";
            objHwr.ContentType = _ContentType;

            HttpStatusCode result;
            try
            {
                // No async call with await and async, because it doesn't work in .NET
                // -----------------------------------------------------------------
                ManualResetEvent WaitHandle = new ManualResetEvent(false);
                IAsyncResult ar = objHwr.BeginGetResponse(ar_ => {
                    WaitHandle.Set();
                }, this);
                WaitHandle.WaitOne();
                WaitHandle.Dispose();
                WaitHandle = null;
                objHpr = (HttpWebResponse)objHwr.EndGetResponse(ar);
                result = objHpr.StatusCode;
                // -----------------------------------------------------------------

                switch (result)
                {
                    case HttpStatusCode.OK:
                        bool chunked = false;
                        if (objHpr.Headers.Count > 0)
                        {
                            // Chunked ?
                            var headerStr = objHpr.Headers["transfer-encoding"];
                            if (!string.IsNullOrEmpty(headerStr) && (string.CompareOrdinal(headerStr, "chunked") == 0))
                            {
                                chunked = true;
                                using (Stream responseStream = objHpr.GetResponseStream())
                                {
                                    HandleChunked(responseStream, out data);
                                }
                            }
                        }
                        if (chunked == false)
                        {
                            using (Stream responseStream = objHpr.GetResponseStream())
                            {
                                HandleRaw(responseStream, objHpr.ContentLength, out data);
                            }
                        }
                        break;
                    case HttpStatusCode.Redirect:
                        if (_Redirects < 5)
                        {
                            _Redirects++;
                            if (objHpr.Headers.Count > 0)
                            {
                                string redirectUrl = objHpr.Headers["location"];
                                if (string.IsNullOrEmpty(redirectUrl))
                                {
                                    break;
                                }

                                _UriRequest = redirectUrl;
                                this.StartInternalThread();
                                return;
                            }
                            else
                            {
                                lock (cynotor.ng.synchronization)
                                {
                                    if (_Interface != null)
                                    {
                                        using (CLogTrace.FwFunctionEntry(Activity.HttpGet, this, "StartInternalThread"))
                                        {
                                            _Interface.IHttpGet_Fail(this, _ClientReference, "Missing location header for redirect");
                                        }
                                    }
                                }
                                return;
                            }
                        }
                        lock (cynotor.ng.synchronization)
                        {
                            if (_Interface != null)
                            {
                                using (CLogTrace.FwFunctionEntry(Activity.HttpGet, this, "StartInternalThread"))
                                {
                                    _Interface.IHttpGet_Fail(this, _ClientReference, "Maximum redirects reached");
                                }
                            }
                        }
                        return;                    
                }
            }
            catch (Exception e)
            {
                lock (cynotor.ng.synchronization)
                {
                    if (_Interface != null)
                    {
                        using (CLogTrace.FwFunctionEntry(Activity.HttpGet, this, "StartInternalThread"))
                        {
                            CLogTrace.Instance.FwTrace(Activity.HttpGet, "Get returned error:{0}", e.Message);
                            _Interface.IHttpGet_Fail(this, _ClientReference, e.Message);
                        }
                    }
                }
                return;
            }

            lock (cynotor.ng.synchronization)
            {
                if (_Interface != null)
                {
                    using (CLogTrace.FwFunctionEntry(Activity.HttpGet, this, "StartInternalThread"))
                    {
                        CLogTrace.Instance.FwTrace(Activity.HttpPost, "Get returned success");
                        _Interface.IHttpGet_Success(this, _ClientReference, data, objHpr.Headers);
                    }
                }
            }
        }
        private void HandleRaw(Stream responseStream, long contentLength, out byte[] responseContent)
        {
            if (contentLength < 0)
            {
                // No content length given, read until the end of the stream
                HandleChunked(responseStream, out responseContent);
                return;
            }

            using (MemoryStream destinationStream = new MemoryStream())
            {
                byte[] buffer = new byte[4096];
                long remaining = contentLength;

                int iRead;
                while (remaining > 0 && (iRead = responseStream.Read(buffer, 0, (int)Math.Min(buffer.Length, remaining))) > 0)
                {
                    destinationStream.Write(buffer, 0, iRead);
                    remaining -= iRead;
                }

                responseContent = destinationStream.ToArray();
            }
        }
        private void HandleChunked(Stream responseStream, out byte[] responseContent)
        {
            using (MemoryStream destinationStream = new MemoryStream())
            {
                int iRead;
                while ((iRead = responseStream.ReadByte()) != -1)
                {
                    destinationStream.WriteByte((byte)iRead);
                }

                responseContent = destinationStream.ToArray();
            }
        }
    }
}
