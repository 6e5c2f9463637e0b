/*
 * Wraps one HTTP endpoint with blocking form-post, query-string GET and file-upload calls, plus a
 * streamed asynchronous download. Each successful body is deserialized into T. The constructor
 * checks connectivity, resolves a relative path against the configured API base URL and builds one
 * HttpClient. That client goes through the global ProxyModel settings when they are enabled, is
 * reused by every call and is released by Dispose. Responses that are neither 200 nor 407 are
 * logged, and the synchronous calls then return default(T).
 */
using SydaTia.Models.Response;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace SydaTia.Service
{
    /// <summary>
    /// Typed HTTP client for one endpoint; every response body is deserialized as T, which must
    /// derive from RemaindTimeResult.
    /// </summary>
    public class RemaindTimeService<T> : IDisposable where T : RemaindTimeResult
    {
        /// <summary>
        /// One client is created per service instance and lives until Dispose.
        /// </summary>
        protected HttpClient httpClient;

        #region Properties

        public const string SuccessResult = "success";

        protected string Url;
        protected Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Every deserialization in this class passes these settings, so TypeNameHandling is None
        /// for responses. This replaces the Objects value that Bootstrap installs as the default.
        /// </summary>
        private static readonly JsonSerializerSettings ResponseSettings = new JsonSerializerSettings
        {
            TypeNameHandling = TypeNameHandling.None
        };

        #endregion

        private RemaindTimeService()
        {

        }

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="url"></param>
        public RemaindTimeService(string url)
        {
            // Construction fails fast with RalbeVikNetworkException when the machine reports no
            // connection, so no request is ever attempted offline.
            if (!InternetCheck.IsConnectInternet()) { throw new RalbeVikNetworkException(); }
            Config config = Config.GetInstance();
            if (!url.StartsWith("http"))
            {
                //将来可能会有其他的API，可以根据协议格式来确定url的格式
                url = string.Format("{0}/{1}", config.APIBaseUrl, url);
            }
            Url = url;
            //判断是否存在代理
            if (null != ProxyModel.Instance && ProxyModel.Instance.UseProxy && !String.IsNullOrEmpty(ProxyModel.Instance.Address))
            {
                System.Net.WebProxy webProxy = new System.Net.WebProxy();
                webProxy.Address = new Uri(ProxyModel.Instance.Address);
                webProxy.Credentials = new System.Net.NetworkCredential(ProxyModel.Instance.UserName, ProxyModel.Instance.Password);

                HttpClientHandler httpClientHandler = new HttpClientHandler();
                httpClientHandler.Proxy = webProxy;
                httpClient = new System.Net.Http.HttpClient(httpClientHandler);
            }
            else
            {
                httpClient = new HttpClient();
            }
        }

        /// <summary>
        /// The returned task completes when the whole body is written; the rethrown exception
        /// reaches the caller that awaits it.
        /// </summary>
        public async Task Download(string url, IProgress<double> progress, Stream writer, CancellationToken token)
        {
            try
            {
                // ResponseHeadersRead makes GetAsync return once the headers arrive, so the body
                // is streamed in chunks instead of being buffered whole.
                var response = await httpClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, token);
                // The 407 check must come before the general success check, or a
                // proxy-authentication failure would surface as the generic
                // InvalidOperationException.
                if (response.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired) { response.Dispose(); throw new RalbeVikProxyServerException(); }
                if (!response.IsSuccessStatusCode) { response.Dispose(); throw new InvalidOperationException("Download file failed"); }
                // Without a Content-Length header, total is -1 and no progress is reported at all.
                var total = response.Content.Headers.ContentLength ?? -1L;
                var canReportProgress = total != -1 && progress != null;

                using (var stream = await response.Content.ReadAsStreamAsync())
                {
                    var totalRead = 0L;
                    var buffer = new byte[4096];
                    var moveOn = true;
                    while (moveOn)
                    {
                        // Cancellation is checked between chunks. The token also goes to GetAsync
                        // but not to ReadAsync, so a read already in progress finishes first.
                        token.ThrowIfCancellationRequested();
                        var read = await stream.ReadAsync(buffer, 0, buffer.Length);

                        // A read of 0 bytes marks the end of the body.
                        if (read == 0)
                        {
                            moveOn = false;
                        }
                        else
                        {
                            var data = new byte[read];
                            buffer.ToList().CopyTo(0, data, 0, read);

                            // Only the bytes actually read are written. The writer is neither
                            // flushed nor closed here, so the caller still owns it.
                            await writer.WriteAsync(data, 0, read);

                            totalRead += read;

                            if (canReportProgress)
                            {
                                // Progress is a percentage of the declared length. For example,
                                // 2048 of 8192 bytes gives 25.
                                progress.Report((totalRead * 1d) / (total * 1d) * 100);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Error in download:");
                // The bare throw keeps the original exception and its stack trace for the awaiting
                // caller.
                throw;
            }
        }

        /// <summary>
        /// Sends the object's properties as multipart form fields; a proxy 407 surfaces as
        /// RalbeVikProxyServerException, any other failure as RalbeVikNetworkException.
        /// </summary>
        public T PostData(object data)
        {
            try
            {
                // The object is serialized with the global defaults, so once Bootstrap.Initialize
                // has run, keys are camelCase and each object carries a "$type" entry. A null data
                // serializes to "null", which JObject.Parse rejects, and that error ends as
                // RalbeVikNetworkException.
                var newData = JObject.Parse(JsonConvert.SerializeObject(data));
                //将Json数据转换为MultipartFormDataContent
                //这样做的原因是后台接口都是通过Form表单提交的，后台API无法接收Content-Type为application/json的数据
                MultipartFormDataContent content = new MultipartFormDataContent();
                logger.Info(new { data, Url, Method = "POST" });
                foreach (var item in newData)
                {
                    if (item.Key == "$type") continue;
                    // String values are sent without JSON quotes, while nested objects or arrays
                    // are sent as their JSON text.
                    content.Add(new StringContent(item.Value.ToString()), item.Key);
                }


                // .Result blocks the calling thread until the request completes.
                var response = httpClient.PostAsync(Url, content).Result;
                if (response is null) throw new ApplicationException("Unknown error");
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    var jResult = JsonConvert.DeserializeObject<T>(result, ResponseSettings);
                    logger.Info(result);
                    return jResult;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                {
                    //需要代理服务器授权认证
                    throw new RalbeVikProxyServerException();
                }
                else
                {
                    // Any status other than 200 or 407 is only logged, and control falls through
                    // to return default(T).
                    logger.Error(response);
                }
            }
            catch (RalbeVikProxyServerException)
            {
                // Rethrown as is, so the general handler below does not turn it into a network
                // exception.
                throw;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw new RalbeVikNetworkException();
            }

            return default(T);
        }

        public T GetData(object data)
        {
            try
            {
                string jsData = ConvertInstanceToUrlParameters(data);
                // The values are URL-encoded, so '&', '=' or spaces inside a value stay in it.
                string url = string.Format("{0}?{1}", Url, jsData);
                logger.Info(url);
                var response = httpClient.GetAsync(url).Result;
                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    var result = response.Content.ReadAsStringAsync().Result;
                    if (!string.IsNullOrEmpty(result))
                    {
                        // Renames a key written with a trailing space. For example, {"duration
                        // ":5} becomes {"duration":5}, so the value can bind to a duration
                        // property of T.
                        result = result.Replace("\"duration \":", "\"duration\":");
                    }
                    var jResult = JsonConvert.DeserializeObject<T>(result, ResponseSettings);
                    logger.Info(result);
                    return jResult;
                }
                else if (response.StatusCode == System.Net.HttpStatusCode.ProxyAuthenticationRequired)
                {
                    //需要代理服务器授权认证
                    throw new RalbeVikProxyServerException();
                }
                else
                {
                    // The full request URL is logged together with the response for a failed
                    // status.
                    logger.Error("request url:" + url);
                    logger.Error(response);
                }
            }
            catch (RalbeVikProxyServerException)
            {
                throw;
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                throw new RalbeVikNetworkException();
            }

            return default(T);
        }

        public T UploadFile(string fieldName, Stream uploadFile, object tokenData)
        {
            // Field names come from the same serialization as in PostData. Unlike PostData and
            // GetData, this method wraps no exception, and a 407 is not singled out, so it returns
            // default(T).
            var newTokenData = JObject.Parse(JsonConvert.SerializeObject(tokenData));
            MultipartFormDataContent content = new MultipartFormDataContent();
            logger.Info(new { tokenData, Url, Method = "POST" });
            foreach (var item in newTokenData)
            {
                //移除掉TYPE字段
                if (item.Key == "$type") continue;
                content.Add(new StringContent(item.Value.ToString()), item.Key);
            }

            // The upload stream is read from its current position when the request is sent.
            StreamContent stream = new StreamContent(uploadFile);
            stream.Headers.Add("Content-Type", "application/octet-stream");
            // The filename is always the field name plus ".png". For example, "avatar" gives
            // name="avatar"; filename="avatar.png".
            stream.Headers.Add("Content-Disposition", string.Format("form-data; name=\"{0}\"; filename=\"{1}.png\"", fieldName, fieldName));
            content.Add(stream);

            var response = httpClient.PostAsync(Url, content).Result;

            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                var result = response.Content.ReadAsStringAsync().Result;
                var jResult = JsonConvert.DeserializeObject<T>(result, ResponseSettings);
                logger.Info(result);
                return jResult;
            }
            else
            {
                logger.Error(response);
            }
            return default(T);
        }

        /// <summary>
        /// 将Json数据转换为Http Form 参数
        /// </summary>
        /// <param name="instance"></param>
        /// <returns></returns>
        private string ConvertInstanceToUrlParameters(object instance)
        {
            StringBuilder sb = new StringBuilder(100);
            // Reads the public instance properties by reflection, so anonymous objects work as
            // well. A null instance throws here, and GetData reports that as
            // RalbeVikNetworkException.
            var properties = instance.GetType().GetProperties();
            foreach (var property in properties)
            {
                var propertyValue = property.GetValue(instance, null);
                if (propertyValue is null) continue;
                if (string.IsNullOrEmpty(propertyValue.ToString())) continue;

                // Skips null values, values whose text is empty, and int properties equal to
                // int.MinValue.
                if (propertyValue.GetType() == typeof(int) && (int)propertyValue == int.MinValue) continue;
                // Lowercases only the first letter, so "MeetingNo" becomes "meetingNo".
                var name = property.Name.Substring(0, 1).ToLower() + property.Name.Substring(1);
                sb.AppendFormat("&{0}={1}", name, Uri.EscapeDataString(propertyValue.ToString()));
            }
            // Each pair is prefixed with '&' and the outer ones are trimmed. For example,
            // {MeetingNo = "12 3", Count = int.MinValue} gives "meetingNo=12%203".
            return sb.ToString().Trim('&');
        }

        public void Dispose()
        {

            if (httpClient != null) { httpClient.Dispose(); }
        }
    }
}
