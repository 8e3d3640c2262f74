/*
 * Wraps a tenant-scoped REST API for member records and picks one of two authentication schemes
 * per instance from the API key. Keys starting with "x-api-" get an OAuth2 client-credentials
 * bearer token against the configuration API. Any other key signs each request with an HMAC-SHA1
 * header. GetItems, Post and ConvertHref all go through BuildApiPath, which maps a resource or
 * absolute URL onto the active API's tenant path; Request additionally rewrites "href" values in
 * outgoing JSON the same way. The cached bearer token and its expiry are instance fields that are
 * read and written without locking.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZallaVan.Module.Skills
{
    /// <summary>
    /// Spezialisierter NFON-Client für die Mitgliederverwaltung.
    ///
    /// Bei x-api-Keys wird OAuth2 + Bearer gegen das Configuration-API genutzt,
    /// sonst die alte Portal-HMAC-Signatur.
    /// </summary>
    internal sealed class SkillMitgliederApiClient
    {
        /// <summary>
        /// These getters read the application settings on every access, so a changed setting takes
        /// effect on the next request.
        /// </summary>
        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;
        /// <summary>
        /// The same constant goes into the Content-Type header and the signed string, so both must
        /// use it unchanged.
        /// </summary>
        private const string AlterContentType = "application/Json";
        private const string NeuerContentType = "application/json";
        /// <summary>
        /// Sent as _pagesize; a page shorter than this also ends paging in GetItems.
        /// </summary>
        private const int PageSize = 100;

        private readonly string _apiKey;
        private readonly string _secretKey;
        private readonly string _tenant;
        private string _accessToken = string.Empty;
        /// <summary>
        /// MinValue makes the first new-API request fetch a token.
        /// </summary>
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;

        /// <summary>
        /// Null arguments become empty strings and all are trimmed, so later string operations
        /// never see null.
        /// </summary>
        public SkillMitgliederApiClient(string apiKey, string secretKey, string tenant)
        {
            _apiKey = (apiKey ?? string.Empty).Trim();
            _secretKey = (secretKey ?? string.Empty).Trim();
            _tenant = (tenant ?? string.Empty).Trim();
        }

        /// <summary>
        /// The key prefix alone selects the API: "x-api-abc" uses the new API, while any other key,
        /// including an empty one, uses the legacy API.
        /// </summary>
        private bool IsNewApi
        {
            get
            {
                return _apiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Reads every page by rewriting _offset and _pagesize on each request. It stops on an
        /// empty body, an empty page, an offset reaching "total" (or "count"), or a short page.
        /// Example: with total 250, it requests offsets 0, 100 and 200, and after the third page
        /// the offset is 250, so it stops.
        /// </summary>
        public List<JToken> GetItems(string resource)
        {
            List<JToken> result = new List<JToken>();
            int offset = 0;

            while (true)
            {
                string pagedResource = SetQueryParameter(resource, "_offset", offset.ToString(CultureInfo.InvariantCulture));
                pagedResource = SetQueryParameter(pagedResource, "_pagesize", PageSize.ToString(CultureInfo.InvariantCulture));

                string body = Request("GET", pagedResource, null, true);
                if (string.IsNullOrWhiteSpace(body))
                    break;

                JToken root = JToken.Parse(body);
                JArray items = ExtractItems(root);

                // DeepClone gives each collected item its own copy, detached from the parsed page.
                foreach (JToken item in items)
                    result.Add(item.DeepClone());

                int total = 0;
                JObject rootObject = root as JObject;
                if (rootObject != null)
                    total = rootObject.Value<int?>("total") ?? rootObject.Value<int?>("count") ?? 0;

                if (items.Count == 0)
                    break;

                offset += items.Count;

                if (total > 0 && offset >= total)
                    break;

                // Ends paging when the server reports no total and sends a partial page.
                if (items.Count < PageSize)
                    break;
            }

            return result;
        }

        public string Post(string resource, string json)
        {
            // A null body is sent as an empty string, and any "href" values in the JSON are
            // rewritten for the active API.
            return Request("POST", resource, json ?? string.Empty, true);
        }

        public string ConvertHref(string href)
        {
            if (string.IsNullOrWhiteSpace(href))
                return string.Empty;

            string result = href.Trim();
            Uri absolute;
            if (Uri.TryCreate(result, UriKind.Absolute, out absolute) && absolute.Scheme.StartsWith("http"))
            {
                if (absolute.Scheme.Equals(Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase) ||
                    absolute.Scheme.Equals(Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase))
                {
                    result = absolute.PathAndQuery;
                }
                else
                {
                    // A scheme that starts with "http" but is neither http nor https is returned
                    // unchanged, without mapping.
                    return result;
                }
            }

            return BuildApiPath(result);
        }

        /// <summary>
        /// Sends one HTTP call and returns the response body. On the new API, a 401 discards the
        /// cached token and retries once with allowTokenRetry false, so a second 401 throws. Every
        /// other WebException is wrapped with method, status, URL, payload and server text.
        /// </summary>
        private string Request(string method, string resource, string body, bool allowTokenRetry)
        {
            string apiPath = BuildApiPath(resource);
            // apiPath always begins with "/", so trimming the base avoids a double slash.
            string basisUrl = IsNewApi ? NeueApiHost.TrimEnd('/') : AlteApiBasisUrl.TrimEnd('/');
            string url = basisUrl + apiPath;
            bool hasBody = string.Equals(method, "POST", StringComparison.OrdinalIgnoreCase) ||
                           string.Equals(method, "PUT", StringComparison.OrdinalIgnoreCase) ||
                           string.Equals(method, "PATCH", StringComparison.OrdinalIgnoreCase);
            // Only POST, PUT and PATCH carry a payload; for other methods the legacy signature
            // hashes an empty string.
            string payload = hasBody ? ConvertPayloadHrefs(body ?? string.Empty) : string.Empty;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method.ToUpperInvariant();
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                request.UserAgent = "ZallaVan-SkillMitglieder/1.0 (" + _tenant + ")";

                if (IsNewApi)
                {
                    // Token failures throw a plain Exception, which the WebException handler below
                    // does not catch, so they propagate unchanged.
                    EnsureAccessToken();
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;
                    if (hasBody)
                        request.ContentType = NeuerContentType;
                }
                else
                {
                    // Signs the converted payload, which is the exact text written to the stream
                    // below.
                    SetLegacyAuthentication(request, method, apiPath, payload);
                }

                if (hasBody)
                {
                    byte[] data = Encoding.UTF8.GetBytes(payload);
                    // The length is the UTF-8 byte count, not the character count.
                    request.ContentLength = data.Length;
                    using (Stream stream = request.GetRequestStream())
                        stream.Write(data, 0, data.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                    return ReadResponse(response);
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                HttpStatusCode? status = response != null ? response.StatusCode : (HttpStatusCode?)null;

                if (IsNewApi && allowTokenRetry && status == HttpStatusCode.Unauthorized)
                {
                    // Closes the failed response before retrying, which releases its connection.
                    if (response != null)
                        response.Close();
                    _accessToken = string.Empty;
                    _accessTokenGueltigBisUtc = DateTime.MinValue;
                    return Request(method, resource, body, false);
                }

                string error = response != null ? ReadAndClose(response) : string.Empty;
                // Without an HTTP response, for example on a timeout, the WebExceptionStatus name
                // stands in for the status code.
                string statusText = status.HasValue ? ((int)status.Value) + " " + status.Value.ToString() : ex.Status.ToString();
                throw new Exception(
                    "NFON-Aufruf fehlgeschlagen." + Environment.NewLine +
                    "API: " + (IsNewApi ? "Neue Configuration API" : "Alte Portal-API") + Environment.NewLine +
                    "Methode: " + method.ToUpperInvariant() + Environment.NewLine +
                    "HTTP: " + statusText + Environment.NewLine +
                    "URL:" + Environment.NewLine + url +
                    (hasBody ? Environment.NewLine + Environment.NewLine + "Gesendetes JSON:" + Environment.NewLine + payload : string.Empty) +
                    Environment.NewLine + Environment.NewLine + "NFON-Antwort:" + Environment.NewLine + error,
                    ex);
            }
        }

        /// <summary>
        /// Signs method, Content-MD5, content type, RFC 1123 date and API path, one per line. The
        /// HMAC key is the ASCII bytes of the secret, and the date goes out in x-nfon-date so the
        /// server can rebuild the signed string.
        /// </summary>
        private void SetLegacyAuthentication(HttpWebRequest request, string method, string apiPath, string body)
        {
            string date = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
            string contentMd5 = Md5Hex(body ?? string.Empty);
            request.ContentType = AlterContentType;
            request.Accept = "*/*";
            request.Headers.Add("Content-MD5", contentMd5);

            // apiPath includes the query, for example "?_offset=0&_pagesize=100", so paging
            // parameters are covered by the signature.
            string stringToSign = method.ToUpperInvariant() + "\n" + contentMd5 + "\n" + AlterContentType + "\n" + date + "\n" + apiPath;
            string signature;
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(_secretKey)))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(stringToSign)));
            }

            request.Headers.Add("x-nfon-date", date);
            request.Headers[HttpRequestHeader.Authorization] = "NFON-API " + _apiKey + ":" + signature;
        }

        /// <summary>
        /// Keeps a non-empty token until its stored expiry, otherwise fetches a new one with
        /// key:secret as Basic credentials. The expiry is expires_in minus 60 seconds, but at least
        /// 30. Examples: 3600 gives 3540 s, 45 gives 30 s, and a missing value means 300, which
        /// gives 240 s.
        /// </summary>
        private void EnsureAccessToken()
        {
            if (!string.IsNullOrWhiteSpace(_accessToken) && DateTime.UtcNow < _accessTokenGueltigBisUtc)
                return;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(OAuthTokenUrl);
            request.Method = "POST";
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            request.ContentType = "application/x-www-form-urlencoded";
            request.UserAgent = "ZallaVan-SkillMitglieder/1.0 (" + _tenant + ")";

            string credentials = _apiKey + ":" + _secretKey;
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));

            byte[] data = Encoding.UTF8.GetBytes("grant_type=client_credentials");
            request.ContentLength = data.Length;
            try
            {
                using (Stream stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    JObject token = JObject.Parse(ReadResponse(response));
                    _accessToken = token.Value<string>("access_token") ?? string.Empty;
                    int expiresIn = token.Value<int?>("expires_in") ?? 300;
                    // The expiry is not updated on this path, so the next call tries to fetch
                    // again.
                    if (string.IsNullOrWhiteSpace(_accessToken))
                        throw new Exception("NFON hat keinen Access-Token geliefert.");
                    _accessTokenGueltigBisUtc = DateTime.UtcNow.AddSeconds(Math.Max(30, expiresIn - 60));
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                string error = response != null ? ReadAndClose(response) : string.Empty;
                throw new Exception(
                    "Die OAuth-Anmeldung bei NFON ist fehlgeschlagen." + Environment.NewLine +
                    "Token-URL:" + Environment.NewLine + OAuthTokenUrl + Environment.NewLine + Environment.NewLine + error,
                    ex);
            }
        }

        /// <summary>
        /// Returns a path under the active API's tenant root. Paths already under that root are
        /// kept as they are, including their tenant segment. Paths under the other root get their
        /// tenant segment swapped, and anything else is prefixed. Example with legacy and tenant
        /// "t1": "users" becomes "/api/customers/t1/users". The tenant is escaped with
        /// Uri.EscapeDataString.
        /// </summary>
        private string BuildApiPath(string resource)
        {
            string path = PathFromUrl(resource);
            string newPrefix = "/configuration/v1/tenants/" + Uri.EscapeDataString(_tenant);
            string oldPrefix = "/api/customers/" + Uri.EscapeDataString(_tenant);

            if (IsNewApi)
            {
                if (path.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                {
                    return path;
                }

                if (path.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                {
                    return ReplaceTenantPrefix(path, "/api/customers/", newPrefix);
                }

                return newPrefix + NormalizeResource(path);
            }

            if (path.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }

            if (path.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
            {
                return ReplaceTenantPrefix(path, "/configuration/v1/tenants/", oldPrefix);
            }

            return oldPrefix + NormalizeResource(path);
        }

        /// <summary>
        /// Drops sourceRoot and the segment after it and keeps the rest. Example:
        /// "/api/customers/x/users?a=1" becomes targetPrefix + "/users?a=1", "/api/customers/x?a=1"
        /// becomes targetPrefix + "?a=1", and "/api/customers/x" becomes targetPrefix alone.
        /// </summary>
        private static string ReplaceTenantPrefix(string completePath, string sourceRoot, string targetPrefix)
        {
            int start = sourceRoot.Length;
            int slash = completePath.IndexOf('/', start);
            if (slash < 0)
            {
                int question = completePath.IndexOf('?', start);
                return question >= 0 ? targetPrefix + completePath.Substring(question) : targetPrefix;
            }

            return targetPrefix + completePath.Substring(slash);
        }

        private static string PathFromUrl(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
                return string.Empty;

            string result = resource.Trim();
            Uri absolute;
            // Unlike ConvertHref, any scheme starting with "http" is reduced to path and query
            // here.
            return Uri.TryCreate(result, UriKind.Absolute, out absolute) && absolute.Scheme.StartsWith("http") ? absolute.PathAndQuery : result;
        }

        /// <summary>
        /// An empty resource yields an empty string, so BuildApiPath returns the bare tenant
        /// prefix.
        /// </summary>
        private static string NormalizeResource(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
                return string.Empty;
            return resource.StartsWith("/") ? resource : "/" + resource;
        }

        /// <summary>
        /// Invalid JSON is returned untouched and sent as given. Valid JSON is reserialized without
        /// indentation, which also changes the bytes that get hashed and signed.
        /// </summary>
        private string ConvertPayloadHrefs(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
                return json;

            try
            {
                JToken token = JToken.Parse(json);
                ConvertHrefs(token);
                return token.ToString(Formatting.None);
            }
            catch
            {
                return json;
            }
        }

        /// <summary>
        /// Walks objects and arrays recursively and rewrites each string-valued property named
        /// "href" (any case) through ConvertHref.
        /// </summary>
        private void ConvertHrefs(JToken token)
        {
            JObject obj = token as JObject;
            if (obj != null)
            {
                // ToList takes a snapshot, since property values are replaced during the loop.
                foreach (JProperty property in obj.Properties().ToList())
                {
                    if (string.Equals(property.Name, "href", StringComparison.OrdinalIgnoreCase) && property.Value.Type == JTokenType.String)
                    {
                        property.Value = ConvertHref(property.Value.ToString());
                        continue;
                    }

                    ConvertHrefs(property.Value);
                }
                return;
            }

            JArray array = token as JArray;
            if (array != null)
                foreach (JToken child in array)
                    ConvertHrefs(child);
        }

        /// <summary>
        /// Accepts a bare array, or an object holding "items", "results" or "data" as an array,
        /// checked in that order. Any other shape yields an empty array, which ends paging.
        /// </summary>
        private static JArray ExtractItems(JToken root)
        {
            JArray direct = root as JArray;
            if (direct != null)
                return direct;

            JObject obj = root as JObject;
            if (obj == null)
                return new JArray();

            return
                obj["items"] as JArray ??
                obj["results"] as JArray ??
                obj["data"] as JArray ??
                new JArray();
        }

        /// <summary>
        /// Removes existing entries for the name (case-insensitive), then appends the escaped pair.
        /// Example: "users?_offset=100&amp;x=1" with _offset=200 becomes
        /// "users?x=1&amp;_offset=200".
        /// </summary>
        private static string SetQueryParameter(string resource, string name, string value)
        {
            string raw = resource ?? string.Empty;
            int q = raw.IndexOf('?');
            string path = q >= 0 ? raw.Substring(0, q) : raw;
            string query = q >= 0 ? raw.Substring(q + 1) : string.Empty;
            List<string> parts = query.Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(x => !x.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                .ToList();
            parts.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value));
            return path + "?" + string.Join("&", parts);
        }

        /// <summary>
        /// Always decodes as UTF-8, whatever charset the response declares, and disposes the
        /// stream.
        /// </summary>
        private static string ReadResponse(HttpWebResponse response)
        {
            if (response == null)
                return string.Empty;

            Stream stream = response.GetResponseStream();
            if (stream == null)
                return string.Empty;

            using (stream)
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                return reader.ReadToEnd();
        }

        /// <summary>
        /// Also disposes the response itself, which the error paths need because nothing else
        /// closes it.
        /// </summary>
        private static string ReadAndClose(HttpWebResponse response)
        {
            if (response == null)
                return string.Empty;
            using (response)
                return ReadResponse(response);
        }

        /// <summary>
        /// Returns 32 lowercase hex characters of the MD5 of the UTF-8 bytes, as used in the
        /// Content-MD5 header and the signed string.
        /// </summary>
        private static string Md5Hex(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                    sb.Append(b.ToString("x2"));
                return sb.ToString();
            }
        }
    }
}
