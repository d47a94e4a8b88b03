/*
 * Sends GET and PUT requests through one shared HttpClient and wraps each answer in a Response<T>.
 * Get may answer from CacheManager, keyed by the full URI string, and then falls back to Send.
 * Send deserializes a successful JSON body into Data. On a failed answer it hands the body to
 * ReadError, which fills CustomStatusCode and Message instead.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Dinghy.Utils.Caching;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Dinghy.Common
{
    /// <summary>
    /// Sends the app's JSON requests. Successful GET answers are kept in CacheManager under their URI;
    /// useCached answers from there when present. A connection failure throws HttpRequestException.
    /// </summary>
    public static class RequestManager
    {
        /// <summary>
        /// One client serves every call. Send puts the header on each request message, not on the
        /// client's defaults, so calls with different headers stay apart.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        public static async Task<Response<T>> Get<T>(Uri uri, AuthenticationHeaderValue authHeader, bool useCached)
        {
            // The key is the whole URI, query included, so URIs that differ only in their query
            // are cached separately.
            var key = uri.ToString();
            if (useCached)
            {
                // A null here falls through to a network request, as it does when useCached is
                // false.
                var cached = CacheManager.Get<Response<T>>(key);
                if (cached != null)
                {
                    return cached;
                }
            }

            var response = await Send<T>(new HttpRequestMessage(HttpMethod.Get, uri), authHeader);
            // Only exactly 200 is stored, so other 2xx answers such as 204 are never cached. A 200
            // replaces the cached answer even when useCached was false.
            if (response.StatusCode == System.Net.HttpStatusCode.OK)
            {
                CacheManager.Insert(key, response);
            }
            return response;
        }

        /// <summary>
        /// The data string is sent unchanged as a UTF-8 JSON body. Put never calls CacheManager, so
        /// a cached GET of the same URI keeps its old answer.
        /// </summary>
        public static Task<Response<T>> Put<T>(Uri uri, string data, AuthenticationHeaderValue authHeader)
        {
            var request = new HttpRequestMessage(HttpMethod.Put, uri)
            {
                Content = new StringContent(data, Encoding.UTF8, "application/json")
            };
            return Send<T>(request, authHeader);
        }

        private static async Task<Response<T>> Send<T>(HttpRequestMessage request, AuthenticationHeaderValue authHeader)
        {
            // A null authHeader leaves the request with no Authorization header.
            request.Headers.Authorization = authHeader;
            using (var message = await Client.SendAsync(request))
            {
                var body = await message.Content.ReadAsStringAsync();
                var response = new Response<T>
                {
                    StatusCode = message.StatusCode,
                    HttpStatusCode = message.StatusCode
                };
                if (message.IsSuccessStatusCode)
                {
                    // An empty or whitespace body on a success gives default(T), which is null for
                    // reference types, instead of a parse.
                    response.Data = string.IsNullOrWhiteSpace(body) ? default(T) : JsonConvert.DeserializeObject<T>(body);
                }
                else
                {
                    ReadError(body, response);
                }
                return response;
            }
        }

        private static void ReadError<T>(string body, Response<T> response)
        {
            try
            {
                // A body that is not a JSON object, such as plain text or an empty string, makes
                // Parse throw. The raw body then becomes Message. A missing key leaves its field
                // null.
                var error = JObject.Parse(body);
                response.CustomStatusCode = (string)error["customStatusCode"];
                response.Message = (string)error["message"];
            }
            catch (JsonException)
            {
                response.Message = body;
            }
        }
    }
}
