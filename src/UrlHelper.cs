using System;
using System.ComponentModel;
using System.Net;

namespace Kassa
{
    /// <summary>
    /// Reads the query parameters of a request path such as "tasten?seite=1&amp;taste=3".
    /// Names match without regard to case, since the web server lowercases the whole URL.
    /// </summary>
    public static class UrlHelper
    {
        public static bool TryGetUrlParameter(string url, string name, out string value)
        {
            value = null;
            int q = url?.IndexOf('?') ?? -1;
            if (q < 0) return false;
            foreach (string part in url.Substring(q + 1).Split('&'))
            {
                int eq = part.IndexOf('=');
                string key = eq < 0 ? part : part.Substring(0, eq);
                if (!string.Equals(WebUtility.UrlDecode(key), name, StringComparison.OrdinalIgnoreCase)) continue;
                value = eq < 0 ? "" : WebUtility.UrlDecode(part.Substring(eq + 1));
                return true;
            }
            return false;
        }

        /// <summary>
        /// A missing parameter or one that does not convert to T gives false and default(T).
        /// </summary>
        public static bool TryGetUrlParameter<T>(string url, string name, out T value)
        {
            value = default(T);
            if (!TryGetUrlParameter(url, name, out string str)) return false;
            try
            {
                value = (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(str);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
