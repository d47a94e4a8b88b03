using System.Net;

namespace Dinghy.Common
{
    /// <summary>
    /// The answer to one API call: the HTTP status, an error body's custom status code and message,
    /// and the deserialized body.
    /// </summary>
    public class Response<T>
    {
        public HttpStatusCode StatusCode { get; set; }
        public HttpStatusCode HttpStatusCode { get; set; }
        public string CustomStatusCode { get; set; }
        public string Message { get; set; }
        public T Data { get; set; }
        public bool IsSuccessful => StatusCode == HttpStatusCode.OK;
    }
}
