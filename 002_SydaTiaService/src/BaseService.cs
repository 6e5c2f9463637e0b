/*
 * Wraps one HttpClient bound to a single endpoint URL and turns replies into T objects read from
 * JSON. The constructor checks connectivity, resolves a relative URL against the configured API
 * base, and routes traffic through the shared proxy settings when they are enabled. The post, get
 * and upload calls flatten a request object's top-level properties into form fields, multipart
 * parts or query parameters, block on the HTTP call, and check the reply's Message against
 * SuccessResult. The post and get calls map HTTP 500, HTTP 407 and transport errors to the
 * RalbeVik exceptions. Download streams a body asynchronously into a caller-supplied stream, and
 * Dispose releases the client.
 */
using System;
using NLog;
using System.Net.Http;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;
using SydaTia.Models.Request;
using Newtonsoft.Json.Linq;
using SydaTia.Models.Response;
using System.Reflection;
using System.Text;
using SydaTia.Models;
using System.Threading;
using System.Threading.Tasks;
using System.Linq;
using System.Net;

namespace SydaTia.Service
{
    /// <summary>
    /// Generic over the reply type, which must derive from SimpleResult so that each JSON reply's
    /// Message can be checked.
    /// </summary>
    public class BaseService<T> : IDisposable where T : SimpleResult
    {
        #region Private Fields

        /// <summary>
        /// Created once in the constructor and shared by every request of the instance until
        /// Dispose.
        /// </summary>
        protected HttpClient httpClient;
        #endregion

        /// <summary>
        /// Being private, it keeps derived types from skipping the URL constructor and its
        /// connectivity and proxy setup.
        /// </summary>
        private BaseService()
        {
        }

        #region Fields
        public const string SuccessResult = "success";
        #endregion

        #region Properties
        protected String Url;
        protected Logger logger = LogManager.GetCurrentClassLogger();
        #endregion

        #region Constructor

        /// <summary>
        /// Accepts an absolute URL or a path relative to Config.APIBaseUrl.
        /// </summary>
        public BaseService(string url)
        {
            // Throws before any HttpClient exists, so nothing needs disposing when the check
            // fails.
            if (!InternetCheck.IsConnectInternet())
            {
                throw new RalbeVikNetworkException();
            }

            var config = Config.GetInstance();
            // Any URL starting with "http", including "https", is kept as given. A path such as
            // "rooms/list" becomes "{APIBaseUrl}/rooms/list".
            if (!url.StartsWith("http"))
            {
                url = string.Format("{0}/{1}", config.APIBaseUrl, url);
            }
            Url = url;
            // A proxy is used only when the shared ProxyModel exists, is switched on and has a
            // non-empty address. An address that is not a valid URI makes the Uri constructor
            // throw here.
            if (ProxyModel.Instance != null && ProxyModel.Instance.UseProxy && !string.IsNullOrEmpty(ProxyModel.Instance.Address))
            {
                var proxy = new WebProxy()
                {
                    Address = new Uri(ProxyModel.Instance.Address),
                    Credentials = new NetworkCredential(ProxyModel.Instance.UserName, ProxyModel.Instance.Password)
                };
                var httpClientHandler = new HttpClientHandler()
                {
                    Proxy = proxy
                };
                httpClient = new HttpClient(httpClientHandler);
            }
            else
            {
                httpClient = new HttpClient();
            }
        }

        #endregion

        /// <summary>
        /// The returned task completes when the whole body is written; a failure or cancellation
        /// is logged and rethrown to the caller that awaits it.
        /// </summary>
        public async Task Download(string url, IProgress<double> progress, Stream writer, CancellationToken token)
        {
            try
            {
                // ResponseHeadersRead lets the body be streamed in chunks instead of buffered
                // whole before the loop starts.
                var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);
                if (response.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                {
                    response.Dispose();
                    throw new RalbeVikProxyServerException();
                }
                if (!response.IsSuccessStatusCode)
                {
                    response.Dispose();
                    throw new InvalidOperationException("Download file failed");
                }
                // A missing Content-Length becomes -1, which turns progress reporting off while
                // the body is still written.
                var contentLength = response.Content.Headers.ContentLength ?? -1;
                var canReportProgress = contentLength != -1 && progress != null;
                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    long total = 0;
                    var buffer = new byte[4096];
                    var isMoreToRead = true;
                    do
                    {
                        // Cancellation is checked once per chunk, before each read.
                        token.ThrowIfCancellationRequested();
                        // A read may return fewer than 4096 bytes. Only read_count bytes are
                        // copied and counted, and zero marks the end of the body.
                        var read_count = await stream.ReadAsync(buffer, 0, buffer.Length);
                        if (read_count == 0)
                        {
                            isMoreToRead = false;
                        }
                        else
                        {
                            var data = new byte[read_count];
                            buffer.ToList().CopyTo(0, data, 0, read_count);

                            await writer.WriteAsync(data, 0, read_count);

                            total += read_count;
                            if (canReportProgress)
                            {
                                // Reports a percentage: with a Content-Length of 8192, the first
                                // full 4096-byte chunk reports 50.
                                progress.Report((total * 1.0) / (contentLength * 1.0) * 100);
                            }
                        }
                    } while (isMoreToRead);
                }
            }
            catch (System.Exception ex)
            {
                // Logs every failure, including the proxy and status exceptions thrown above, then
                // rethrows it unchanged.
                logger.Error(ex, "Error in download:");
                throw;
            }
        }


        #region Public API
        /// <summary>
        /// Post data to server
        /// </summary>
        public T PostData(object data)
        {
            try
            {
                // Round-trips the object through JSON so that only its top-level properties become
                // form fields, under their serialized names.
                JObject jobject = JObject.Parse(JsonConvert.SerializeObject(data));
                logger.Info(new { RequestData = data, Url = Url, Method = "POST" });
                var dataList = new List<KeyValuePair<string, string>>();
                foreach (KeyValuePair<string, JToken> token in jobject)
                {
                    // Leaves out the "$type" entry, which appears when the serializer emits type
                    // metadata.
                    if (token.Key != "$type")
                    {
                        // Strings pass as their raw text. Nested objects and arrays are sent as
                        // their JSON text.
                        dataList.Add(new KeyValuePair<string, string>(token.Key, token.Value.ToString()));
                    }
                }

                var content = new FormUrlEncodedContent(dataList);
                // Blocks on the task. A transport failure arrives as an exception caught by the
                // general handler below and surfaces as RalbeVikNetworkException.
                var result = httpClient.PostAsync(Url, content).Result;
                if (result == null)
                    throw new ApplicationException("Unknown error");
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var message = result.Content.ReadAsStringAsync().Result;
                    var response = JsonConvert.DeserializeObject<T>(message);
                    // A reply whose Message is not "success" is logged but still returned, so
                    // callers must check Message themselves.
                    if (response.Message != SuccessResult)
                    {
                        logger.Error(message);
                    }
                    return response;
                }
                else if (result.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    logger.Error(result);
                    throw new RalbeVikInternalServerException();
                }
                else if (result.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                {
                    throw new RalbeVikProxyServerException();
                }
                else
                {
                    // Other statuses are only logged, and control falls through to return
                    // default(T).
                    logger.Error(result);
                }

            }
            catch (RalbeVikInternalServerException ex)
            {
                throw ex;
            }
            catch (RalbeVikProxyServerException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                // Any other failure, including bad JSON or a null reply, is logged and replaced by
                // RalbeVikNetworkException, so the caller sees only the three RalbeVik exception
                // types.
                logger.Error(ex);
                throw new RalbeVikNetworkException();
            }

            return default(T);
        }

        /// <summary>
        /// Post data to server
        /// </summary>
        public string PostDataEx(object data)
        {
            try
            {
                // Builds the same form body as PostData, but returns the raw reply text without
                // deserializing it.
                JObject jobject = JObject.Parse(JsonConvert.SerializeObject(data));
                logger.Info(new { RequestData = data, Url = Url, Method = "POST" });
                var dataList = new List<KeyValuePair<string, string>>();
                foreach (KeyValuePair<string, JToken> token in jobject)
                {
                    if (token.Key != "$type")
                    {
                        dataList.Add(new KeyValuePair<string, string>(token.Key, token.Value.ToString()));
                    }
                }

                var content = new FormUrlEncodedContent(dataList);
                var result = httpClient.PostAsync(Url, content).Result;
                if (result == null)
                    throw new ApplicationException("Unknown error");
                // On 200 the body is returned whether or not it contains a success message.
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var message = result.Content.ReadAsStringAsync().Result;
                    return message;
                }
                else if (result.StatusCode == System.Net.HttpStatusCode.InternalServerError)
                {
                    logger.Error(result);
                    throw new RalbeVikInternalServerException();
                }
                else
                {
                    logger.Error(result);
                }

                // This check runs only after the else branch above has logged; the proxy exception
                // it throws reaches the caller as it is.
                if (result.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                {
                    throw new RalbeVikProxyServerException();
                }
            }
            catch (RalbeVikInternalServerException ex)
            {
                throw ex;
            }
            catch (RalbeVikProxyServerException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                logger.Error(ex);
                throw new RalbeVikNetworkException();
            }

            // Returned for status codes that are neither OK, 500 nor 407.
            return null;
        }

        /// <summary>
        /// Get data from server
        /// </summary>
        public T GetData(object data)
        {
            try
            {
                // With RoomId=5 and Name="a b", the request URL becomes
                // "{Url}?roomId=5&name=a%20b". An object with no usable values leaves a bare
                // trailing "?".
                var parameters = ConvertInstanceToUrlParameters(data);
                var fullUrl = string.Format("{0}?{1}", Url, parameters);
                logger.Info(fullUrl);
                var result = httpClient.GetAsync(fullUrl).Result;
                if (result.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var message = result.Content.ReadAsStringAsync().Result;
                    if (!String.IsNullOrEmpty(message))
                    {
                        // Rewrites the JSON key "duration " with its trailing space to "duration",
                        // so that the key can bind during deserialization.
                        message = message.Replace("\"duration \":", "\"duration\":");
                    }

                    var response = JsonConvert.DeserializeObject<T>(message);
                    if (response.Message != SuccessResult)
                    {
                        logger.Error(message);
                    }
                    return response;
                }
                // Reached only for non-OK statuses, because the 200 branch has already returned.
                if (result.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                {
                    throw new RalbeVikProxyServerException();
                }
                else
                {

                    logger.Error("request url:" + fullUrl);
                    logger.Error(result);
                }
            }
            catch (RalbeVikProxyServerException)
            {
                throw;
            }
            catch (System.Exception ex)
            {
                logger.Error(ex);
                throw new RalbeVikNetworkException();
            }
            // Reached for non-OK statuses other than 407; a 407 reaches the caller as a proxy
            // exception.
            return default(T);
        }

        public T UploadFile(string fieldName, System.IO.Stream uploadFile, object tokenData)
        {
            // Unlike the post and get calls, this method has no try/catch, so serialization and
            // transport exceptions reach the caller as thrown.
            JObject jobject = JObject.Parse(JsonConvert.SerializeObject(tokenData));
            var formContent = new MultipartFormDataContent();
            logger.Info(new { RequestData = tokenData, Url = Url, Method = "POST" });
            foreach (KeyValuePair<string, JToken> token in jobject)
            {
                if (token.Key != "$type")
                {
                    formContent.Add(new StringContent(token.Value.ToString()), token.Key);
                }
            }
            var stream = new StreamContent(uploadFile);
            stream.Headers.Add("Content-Type", "application/octet-stream");
            // With fieldName "avatar", the part header reads form-data; name="avatar";
            // filename="avatar.png", whatever the stream holds.
            stream.Headers.Add("Content-Disposition", string.Format("form-data; name=\"{0}\"; filename=\"{0}.png\"",fieldName));
            formContent.Add(stream);
            var result = httpClient.PostAsync(Url, formContent).Result;
            if (result.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var message = result.Content.ReadAsStringAsync().Result;
                var response = JsonConvert.DeserializeObject<T>(message);
                if (response.Message != SuccessResult)
                {
                    logger.Error(message);
                }
                // Unlike PostData, a reply whose Message is not "success" is discarded and
                // default(T) is returned instead.
                if (response.Message == SuccessResult)
                {
                    return response;
                }
            }
            else
            {
                // Non-OK statuses, 407 and 500 included, are logged and produce default(T) rather
                // than an exception.
                logger.Error(result);
            }
            return default(T);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Reads public instance properties by reflection, skipping null values, values whose
        /// ToString() is empty, and int properties equal to int.MinValue.
        /// </summary>
        private string ConvertInstanceToUrlParameters(object instance)
        {
            var builder = new StringBuilder(100);
            foreach (PropertyInfo propertyInfo in instance.GetType().GetProperties())
            {
                var value = propertyInfo.GetValue(instance, null);
                if (value != null && !string.IsNullOrEmpty(value.ToString()))
                {
                    if (value.GetType() == typeof(int) && (int)value == int.MinValue)
                    {
                        continue;
                    }
                    // Lower-cases only the first letter of the property name, e.g. RoomId becomes
                    // roomId. Values are appended as ToString(), URL-encoded.
                    var propertyName = propertyInfo.Name.Substring(0, 1).ToLower() + propertyInfo.Name.Substring(1);
                    builder.AppendFormat("&{0}={1}", propertyName, Uri.EscapeDataString(value.ToString()));
                }
            }
            // Every pair is written with a leading "&", so trimming removes the first one.
            // Trailing ampersands cannot occur because each pair ends in its value.
            return builder.ToString().Trim(new char[] { '&' });
        }
        #endregion
        #region IDisposable Members

        /// <summary>
        /// Only the HttpClient is released, and with it the handler and proxy it was given.
        /// </summary>
        public void Dispose()
        {
            if (httpClient != null)
                httpClient.Dispose();
        }

        #endregion
    }
}
