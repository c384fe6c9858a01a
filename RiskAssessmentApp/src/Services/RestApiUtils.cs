using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ModernHttpClient;

namespace RiskAssessmentApp
{
    /// <summary>
    /// Sends one request to the web service: baseUrl + RequestUrl, with the Authorization and
    /// App_Version headers. It never throws; a failed call is reported in ErrorException.
    /// </summary>
    public class RestApiUtils
    {
        private readonly string baseUrl;
        private readonly bool isFileUpload;

        public RestApiUtils(string baseUrl) : this(baseUrl, false) { }

        /// <param name="isFileUpload">True for attachment uploads, which get a longer timeout.</param>
        public RestApiUtils(string baseUrl, bool isFileUpload)
        {
            this.baseUrl = baseUrl;
            this.isFileUpload = isFileUpload;
        }

        public enum RequestMethodTypes { Get, Post }

        public async Task<ServiceResponseHeader> MakeServiceCall(ServiceRequest request, CancellationToken cancellationToken)
        {
            var header = new ServiceResponseHeader();
            try
            {
                using (var client = new HttpClient(new NativeMessageHandler()) { Timeout = TimeSpan.FromSeconds(isFileUpload ? 300 : 60) })
                using (var message = new HttpRequestMessage(request.RequestMethod == RequestMethodTypes.Post ? HttpMethod.Post : HttpMethod.Get, baseUrl + request.RequestUrl))
                {
                    message.Headers.TryAddWithoutValidation("Authorization", request.Authorization);
                    message.Headers.TryAddWithoutValidation("App_Version", request.App_Version);
                    // Native handlers refuse a body on GET, so only a POST carries the content.
                    if (request.RequestMethod == RequestMethodTypes.Post)
                    {
                        message.Content = request.Content;
                    }
                    using (var response = await client.SendAsync(message, cancellationToken).ConfigureAwait(false))
                    {
                        header.StatusCode = response.StatusCode;
                        header.Response = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    }
                }
            }
            catch (Exception ex)
            {
                header.ErrorException = ex;
            }
            return header;
        }
    }

    public class ServiceRequest
    {
        public string Authorization { get; set; }
        public string App_Version { get; set; }
        public HttpContent Content { get; set; }
        public RestApiUtils.RequestMethodTypes RequestMethod { get; set; }
        public string RequestUrl { get; set; }
    }

    public class ServiceResponseHeader
    {
        public HttpStatusCode StatusCode { get; set; }
        public string Response { get; set; }
        public Exception ErrorException { get; set; }
    }

    public class ResponseError
    {
        public string error { get; set; }
    }

    /// <summary>
    /// Lets a response whose charset is written "utf8" be read as UTF-8.
    /// </summary>
    public class CustomUtf8EncodingProvider : EncodingProvider
    {
        public override Encoding GetEncoding(int codepage)
        {
            return null;
        }

        public override Encoding GetEncoding(string name)
        {
            return string.Equals(name, "utf8", StringComparison.OrdinalIgnoreCase) ? Encoding.UTF8 : null;
        }
    }
}
