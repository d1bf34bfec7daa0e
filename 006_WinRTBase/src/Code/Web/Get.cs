/*
 * Fetches a URL over HTTP in the background and reports the body, as text or bytes, to an IGet
 * callback. The static Start builds a private instance holding the callback, client reference, URL
 * and type, launches the async fetch and hands the instance back as an opaque handle. Cancel takes
 * that handle and clears the callback, so the fetch keeps running but its result is dropped. Every
 * callback runs inside a lock on cynotor.ng.synchronization and only if the callback is still set:
 * Success for a read body, and Failed for a non-success status, an exception or an unhandled type.
 */
using System;
using System.Net.Http;

namespace WinRTBase.Code.Web
{
    public class Get
    {
        public enum TypeEnum
        {
            Text,
            Binary
        }

        /// <summary>
        /// Set by Start and cleared by Cancel; every result path checks it for null before calling
        /// back.
        /// </summary>
        private IGet _Interface = null;
        private object _ClientReference = null;
        private string _Url = null;
        private TypeEnum _Type = TypeEnum.Text;

        /// <summary>
        /// Returns at once: the async fetch runs until its first await, and systemReference
        /// receives the instance that must later be passed to Cancel.
        /// </summary>
        public static void Start(IGet itf, object clientReference, out object systemReference, string url, TypeEnum type = TypeEnum.Text)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                Get propertyInstance = new Get();
                propertyInstance._Interface = itf;
                propertyInstance._ClientReference = clientReference;
                propertyInstance._Url = url;
                propertyInstance._Type = type;

                propertyInstance.Start();

                systemReference = propertyInstance;
            }
        }

        public static void Cancel(object systemReference)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // systemReference must be the handle from Start; any other object makes pi null
                // and the next line throws. The HTTP request itself is not stopped.
                Get pi = systemReference as Get;

                pi._Interface = null;
            }
        }

        private Get()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
            }
        }

        private async void Start()
        {
            HttpResponseMessage response = null;
            try
            {
                using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                {
                    HttpClient httpClient = new HttpClient();
                    response = await httpClient.GetAsync(_Url);
                }
                // Throws HttpRequestException for a status outside 200-299, which the catch below
                // turns into a Failed callback carrying its message.
                response.EnsureSuccessStatusCode();

                switch (_Type)
                {
                    case TypeEnum.Text:
                    {
                        var res = await response.Content.ReadAsStringAsync();
                        lock (cynotor.ng.synchronization)
                        {
                            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                            {
                                if (_Interface != null)
                                {
                                    var value = res;
                                    _Interface.Success(this, _ClientReference, value);
                                }
                            }
                        }
                        break;
                    }
                    case TypeEnum.Binary:
                    {
                        var res = await response.Content.ReadAsByteArrayAsync();
                        lock (cynotor.ng.synchronization)
                        {
                            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                            {
                                if (_Interface != null)
                                {
                                    var value = res;
                                    _Interface.Success(this, _ClientReference, value);
                                }
                            }
                        }
                        break;
                    }
                    // Reached only when the type holds a value outside the two named members, such
                    // as (TypeEnum)2.
                    default:
                        lock (cynotor.ng.synchronization)
                        {
                            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                            {
                                if (_Interface != null)
                                {
                                    _Interface.Failed(this, _ClientReference, "Unknown type specified");
                                }
                            }
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Also catches exceptions thrown by Success itself, so Failed can follow a Success
                // for the same request.
                lock (cynotor.ng.synchronization)
                {
                    using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
                    {
                        if (_Interface != null)
                        {
                            _Interface.Failed(this, _ClientReference, ex.Message);
                        }
                    }
                }
            }
        }
    }
}
