using System;

namespace Dinghy.Common
{
    /// <summary>
    /// Appends name=value pairs to a Uri; values are escaped, so characters such as +, &amp; or =
    /// in a value reach the server as they are.
    /// </summary>
    internal class QueryStringBuilder
    {
        private UriBuilder uri;

        public QueryStringBuilder() : this(null)
        {
        }

        public QueryStringBuilder(Uri raw)
        {
            uri = new UriBuilder(raw);
        }

        private string BuildQueryPair(string param, string value)
        {
            return string.Format("{0}={1}", param, Uri.EscapeDataString(value ?? ""));
        }

        public Uri AddQueryParameter(string param, string value)
        {
            var pair = BuildQueryPair(param, value);

            if (uri.Query == null || uri.Query.Length == 0)
            {
                uri.Query = pair;
            }
            else
            {
                // UriBuilder.Query returns the text with its leading "?", which is dropped here
                // before the new pair is appended, e.g. "?a=1" becomes "a=1&b=2".
                uri.Query = uri.Query.Substring(1) + "&" + pair;
            }

            return uri.Uri;
        }
    }
}
