/*
 * Shows the time-control services of a customer account from a remote configuration API, lets the
 * user pick one, lists its future referral dates for the chosen mode, and writes a range of days
 * back to it. Loading runs manuell_Load, then EinstellungenPruefen, then ZeitsteuerungenLaden,
 * which pages through the service list with AlleItemsLaden. Every HTTP call goes through
 * ApiRequest. It picks one of two APIs from the ApiKey prefix and rewrites the resource path to
 * suit: a bearer token cached in _accessToken for one, an HMAC-SHA1 signed header for the other.
 * Double-clicking a service stores its number in Zeitsteuerung, which aktualisieren,
 * datenschreiben and zeitsteuerungleerenvon all need before they can work; button1_Click merges
 * days into listView2, PUTs them and reloads.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;

// Dieses Projekt verwendet JSON.NET.

namespace ZallaVan.Module.Zeitsteuerung
{
    public partial class manuell : System.Windows.Forms.Form
    {
        /// <summary>
        /// Endpoint settings are read from the application settings on every access instead of
        /// being cached in fields.
        /// </summary>
        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;
        private const string AlterContentType = "application/Json";
        private const string NeuerContentType = "application/json";
        /// <summary>
        /// Page size that AlleItemsLaden requests; a page that returns fewer items than this ends
        /// the paging loop.
        /// </summary>
        private const int PageSize = 100;
        /// <summary>
        /// Upper limit on stored dates, enforced in button1_Click and DatumswerteAusListView; lists
        /// are sorted ascending before Take, so any surplus is cut from the latest dates.
        /// </summary>
        private const int MaximaleDatumsEintraege = 50;

        /// <summary>
        /// The key prefix selects the API for every request: a key starting with "x-api-" (any
        /// case) uses the new host with OAuth, and anything else, including an empty key, uses the
        /// old signed API.
        /// </summary>
        private bool IstNeueApi => !string.IsNullOrWhiteSpace(ApiKey) && ApiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Only used to label error messages built in ApiRequest.
        /// </summary>
        private string AktiverApiName => IstNeueApi ? "Neue Configuration API" : "Alte Portal-API";


        public string Herkunft { get; set; }
        public string Gesamtanzahl { get; set; }
        public string zeitname { get; set; }
        public string zeitnummer { get; set; }
        public string offset { get; set; }
        public string url = AlteApiBasisUrl;
        public string contenttype = AlterContentType;
        public string contentMd5 = "";
        /// <summary>
        /// ApiKey, SecretKey, SKNummer and KundenAnlage are copied from settings once, when the
        /// form is constructed, so later settings changes do not reach an existing instance.
        /// </summary>
        public string ApiKey = ZallaVan.Properties.Settings.Default.ApiKey;
        public string SecretKey = ZallaVan.Properties.Settings.Default.SecretKey;
        public string Anlage = "";
        public string Zeitsteuerung { get; set; }
        public string methodeget = "GET";
        public string methodeput = "PUT";
        public string methodepost = "POST";
        public string datenwandeln { get; set; }
        public string zeit = "";
        /// <summary>
        /// GenerateHmac signs whatever path is stored here, so it has to hold the request path
        /// before MD5, MD5put or MD5post runs.
        /// </summary>
        public string URLerweiterung = "";
        public string signatur = "";
        public string SKNummer = ZallaVan.Properties.Settings.Default.SKNummer;
        public string KundenAnlage = ZallaVan.Properties.Settings.Default.KundenAnlage;
        public manuell()
        {
            this.InitializeComponent();

            // Sets TLS 1.2 process-wide, so it affects every later ServicePointManager-based
            // request in the application, not just the ones made by this form.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

        }

        public void MD5post(string hashstring)
        {
            GenerateHmac(methodepost, hashstring ?? string.Empty);
        }

        public void MD5put(string hashstring)
        {
            GenerateHmac(methodeput, hashstring ?? string.Empty);
        }

        public void MD5()
        {
            GenerateHmac(methodeget, string.Empty);
        }

        /// <summary>
        /// Results are left in the shared fields contentMd5, zeit and signatur rather than
        /// returned, so callers read those fields afterwards. The signed text is the upper-case
        /// method, the lowercase hex MD5 of the body, the fixed content type, the date and
        /// URLerweiterung, joined by newlines; AlteApiAuthentifizierungSetzen builds the same
        /// layout.
        /// </summary>
        private void GenerateHmac(string methode, string body)
        {
            contentMd5 = Md5Hex(body ?? string.Empty);
            // "R" is the RFC 1123 pattern; the invariant culture keeps weekday and month names in
            // English whatever the machine locale is.
            zeit = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);

            string tosign =
                methode.ToUpperInvariant() + "\n" +
                contentMd5 + "\n" +
                AlterContentType + "\n" +
                zeit + "\n" +
                URLerweiterung;

            using (HMACSHA1 mac = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                signatur = Convert.ToBase64String(mac.ComputeHash(Encoding.ASCII.GetBytes(tosign)));
            }
        }


        /// <summary>
        /// Cached bearer token for the new API. An empty token or a MinValue expiry means none is
        /// held, and AccessTokenZuruecksetzen restores exactly that state to force a new fetch.
        /// </summary>
        private string _accessToken = string.Empty;
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;

        private string ApiGet(string resource)
        {
            return ApiRequest("GET", resource, null, true);
        }

        private string ApiPut(string resource, string json)
        {
            return ApiRequest("PUT", resource, json ?? string.Empty, true);
        }

        /// <summary>
        /// Builds the absolute URL from the active base and a path normalised by ApiPfadErmitteln.
        /// Only POST, PUT and PATCH send a body. On a 401 from the new API with tokenRetryErlaubt
        /// set, it drops the cached token and calls itself once with the flag false, so a second
        /// 401 falls through to the error path. Every other WebException becomes an
        /// InvalidOperationException carrying method, status, URL, sent JSON and the server's
        /// response body.
        /// </summary>
        private string ApiRequest(string method, string resource, string body, bool tokenRetryErlaubt)
        {
            string apiPath = ApiPfadErmitteln(resource);
            string basis = IstNeueApi ? NeueApiHost : AlteApiBasisUrl;
            // Every path from ApiPfadErmitteln begins with '/', so trimming the base's trailing
            // slash avoids a double slash.
            string absoluteUrl = basis.TrimEnd('/') + apiPath;
            bool schreibend = string.Equals(method, "POST", StringComparison.OrdinalIgnoreCase)
                              || string.Equals(method, "PUT", StringComparison.OrdinalIgnoreCase)
                              || string.Equals(method, "PATCH", StringComparison.OrdinalIgnoreCase);
            // The payload is fixed once, before signing, so the MD5 in the old API's headers is
            // computed over exactly the UTF-8 text written below.
            string payload = schreibend ? PayloadFuerAktiveApi(body ?? string.Empty) : string.Empty;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(absoluteUrl);
                request.Method = method.ToUpperInvariant();
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                request.UserAgent = "ZallaVan-Zeitsteuerung-Manuell/1.0 (" + KundenAnlage + ")";

                if (IstNeueApi)
                {
                    // A failed token fetch throws InvalidOperationException, which the
                    // WebException handler below does not catch, so it reaches the caller
                    // unchanged.
                    AccessTokenSicherstellen();
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;

                    if (schreibend)
                    {
                        request.ContentType = NeuerContentType;
                    }
                }
                else
                {
                    // Headers must be complete before GetRequestStream is called, which is why
                    // authentication is set here, ahead of writing the body.
                    AlteApiAuthentifizierungSetzen(request, method, apiPath, payload);
                }

                if (schreibend)
                {
                    byte[] data = Encoding.UTF8.GetBytes(payload);
                    // The length comes from the encoded bytes, not the string length, so
                    // multi-byte characters such as umlauts are counted correctly.
                    request.ContentLength = data.Length;

                    using (Stream requestStream = request.GetRequestStream())
                    {
                        requestStream.Write(data, 0, data.Length);
                    }
                }

                // GetResponse throws WebException for non-success statuses, so only successful
                // bodies are read here.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return AntwortLesen(response);
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                HttpStatusCode? statusCode = errorResponse?.StatusCode;

                if (IstNeueApi
                    && tokenRetryErlaubt
                    && statusCode.GetValueOrDefault() == HttpStatusCode.Unauthorized)
                {
                    // The failed response is closed before the retry so its connection is
                    // released.
                    errorResponse?.Close();
                    AccessTokenZuruecksetzen();
                    return ApiRequest(method, resource, body, false);
                }

                string errorBody = errorResponse != null
                    ? AntwortLesenUndSchliessen(errorResponse)
                    : string.Empty;

                // With no HTTP response at all (a timeout or a failed name lookup, for example)
                // the WebExceptionStatus name is shown instead; a 404 shows as "404 NotFound".
                string http = statusCode.HasValue
                    ? ((int)statusCode.Value).ToString() + " " + statusCode.Value.ToString()
                    : ex.Status.ToString();

                throw new InvalidOperationException(
                    "NFON-Aufruf fehlgeschlagen." + Environment.NewLine
                    + "API: " + AktiverApiName + Environment.NewLine
                    + "Methode: " + method.ToUpperInvariant() + Environment.NewLine
                    + "HTTP: " + http + Environment.NewLine
                    + "URL:" + Environment.NewLine + absoluteUrl
                    + (schreibend ? Environment.NewLine + Environment.NewLine + "Gesendetes JSON:" + Environment.NewLine + payload : string.Empty)
                    + Environment.NewLine + Environment.NewLine
                    + "NFON-Antwort:" + Environment.NewLine + errorBody,
                    ex);
            }
        }

        /// <summary>
        /// The signed text is the method, the MD5 of the body, the content type, the date and
        /// apiPath including any query string. For a GET the body is empty, so the hash is that of
        /// the empty string. The date travels in a custom header, and the Authorization header
        /// carries ApiKey plus the Base64 HMAC-SHA1 keyed with SecretKey.
        /// </summary>
        private void AlteApiAuthentifizierungSetzen(HttpWebRequest request, string method, string apiPath, string body)
        {
            string datum = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
            string md5 = Md5Hex(body ?? string.Empty);

            // The content type is set even on GET requests because the same constant is part of
            // the signed text.
            request.ContentType = AlterContentType;
            request.Accept = "*/*";
            request.Headers.Add("Content-MD5", md5);

            string toSign = method.ToUpperInvariant() + "\n"
                            + md5 + "\n"
                            + AlterContentType + "\n"
                            + datum + "\n"
                            + apiPath;

            string signature;
            using (HMACSHA1 mac = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                signature = Convert.ToBase64String(mac.ComputeHash(Encoding.ASCII.GetBytes(toSign)));
            }

            request.Headers.Add("x-nfon-date", datum);
            request.Headers[HttpRequestHeader.Authorization] = "NFON-API " + ApiKey + ":" + signature;
        }

        /// <summary>
        /// Returns at once while a non-empty token is still within its validity. Otherwise it runs
        /// a client-credentials grant with Basic authentication from ApiKey:SecretKey. The stored
        /// expiry is expires_in minus 60 seconds, with 30 seconds as the minimum: 3600 gives 3540
        /// seconds, 45 gives 30, and a missing expires_in defaults to 300 and so gives 240.
        /// </summary>
        private void AccessTokenSicherstellen()
        {
            if (!string.IsNullOrWhiteSpace(_accessToken)
                && DateTime.UtcNow < _accessTokenGueltigBisUtc)
            {
                return;
            }

            HttpWebRequest tokenRequest = (HttpWebRequest)WebRequest.Create(OAuthTokenUrl);
            tokenRequest.Method = "POST";
            tokenRequest.Timeout = 30000;
            tokenRequest.ReadWriteTimeout = 30000;
            tokenRequest.UserAgent = "ZallaVan-Zeitsteuerung-Manuell/1.0 (" + KundenAnlage + ")";
            tokenRequest.ContentType = "application/x-www-form-urlencoded";

            string credentials = ApiKey + ":" + SecretKey;
            tokenRequest.Headers[HttpRequestHeader.Authorization] = "Basic "
                + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));

            byte[] tokenBody = Encoding.UTF8.GetBytes("grant_type=client_credentials");
            tokenRequest.ContentLength = tokenBody.Length;

            try
            {
                using (Stream requestStream = tokenRequest.GetRequestStream())
                {
                    requestStream.Write(tokenBody, 0, tokenBody.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)tokenRequest.GetResponse())
                {
                    string raw = AntwortLesen(response);
                    JObject json = JObject.Parse(raw);
                    // A missing access_token becomes an empty string, which triggers the exception
                    // below with the raw response attached.
                    _accessToken = json.Value<string>("access_token") ?? string.Empty;

                    int lifetimeSeconds = json.Value<int?>("expires_in") ?? 300;
                    if (string.IsNullOrWhiteSpace(_accessToken))
                    {
                        throw new InvalidOperationException("NFON hat keinen Access-Token geliefert." + Environment.NewLine + Environment.NewLine + raw);
                    }

                    _accessTokenGueltigBisUtc = DateTime.UtcNow.AddSeconds(Math.Max(30, lifetimeSeconds - 60));
                }
            }
            catch (WebException ex)
            {
                // Only transport and HTTP errors are wrapped here; JSON parse errors and the
                // missing-token exception propagate as thrown.
                HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                string raw = errorResponse != null
                    ? AntwortLesenUndSchliessen(errorResponse)
                    : string.Empty;

                throw new InvalidOperationException(
                    "Die OAuth-Anmeldung bei NFON ist fehlgeschlagen."
                    + Environment.NewLine + "Token-URL:" + Environment.NewLine + OAuthTokenUrl
                    + Environment.NewLine + Environment.NewLine + raw,
                    ex);
            }
        }

        private void AccessTokenZuruecksetzen()
        {
            _accessToken = string.Empty;
            _accessTokenGueltigBisUtc = DateTime.MinValue;
        }

        /// <summary>
        /// Accepts a relative resource, a path under either API's tenant prefix, or an absolute
        /// http(s) URL, and returns the path for the active API with the configured tenant. With
        /// KundenAnlage "K1" on the new API, "targets/x" becomes
        /// "/configuration/v1/tenants/K1/targets/x", and "/api/customers/OTHER/targets/x" becomes
        /// the same, because the foreign tenant segment is replaced. An empty resource yields the
        /// bare prefix.
        /// </summary>
        private string ApiPfadErmitteln(string resource)
        {
            string pfad = PfadAusUrlErmitteln(resource);
            string tenantPraefix = "/configuration/v1/tenants/" + Uri.EscapeDataString(KundenAnlage);
            string alterPraefix = "/api/customers/" + Uri.EscapeDataString(KundenAnlage);

            if (IstNeueApi)
            {
                if (pfad.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                {
                    return pfad;
                }

                if (pfad.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                {
                    return TenantPraefixErsetzen(pfad, "/api/customers/", tenantPraefix);
                }

                return tenantPraefix + ResourceNormalisieren(pfad);
            }

            if (pfad.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
            {
                return pfad;
            }

            if (pfad.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
            {
                return TenantPraefixErsetzen(pfad, "/configuration/v1/tenants/", alterPraefix);
            }

            return alterPraefix + ResourceNormalisieren(pfad);
        }

        /// <summary>
        /// Skips the tenant segment that follows quellWurzel and keeps everything after it. For
        /// example, "/api/customers/K1/a" becomes zielPraefix + "/a", "/api/customers/K1?x=1"
        /// becomes zielPraefix + "?x=1", and "/api/customers/K1" becomes zielPraefix alone.
        /// </summary>
        private static string TenantPraefixErsetzen(string kompletterPfad, string quellWurzel, string zielPraefix)
        {
            int tenantAnfang = quellWurzel.Length;
            int trennstelle = kompletterPfad.IndexOf('/', tenantAnfang);

            if (trennstelle < 0)
            {
                int fragezeichen = kompletterPfad.IndexOf('?', tenantAnfang);
                if (fragezeichen >= 0)
                {
                    return zielPraefix + kompletterPfad.Substring(fragezeichen);
                }

                return zielPraefix;
            }

            return zielPraefix + kompletterPfad.Substring(trennstelle);
        }

        /// <summary>
        /// Only http and https absolute URLs are reduced to PathAndQuery, so the host is dropped
        /// and the active base always applies; other strings, including absolute forms such as file
        /// URIs, are returned trimmed.
        /// </summary>
        private static string PfadAusUrlErmitteln(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
            {
                return string.Empty;
            }

            string wert = resource.Trim();
            Uri uri;
            if (Uri.TryCreate(wert, UriKind.Absolute, out uri) && uri.Scheme.StartsWith("http"))
            {
                return uri.PathAndQuery;
            }

            return wert;
        }

        /// <summary>
        /// Adds a leading slash so "targets/x" and "/targets/x" produce the same path.
        /// </summary>
        private static string ResourceNormalisieren(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
            {
                return string.Empty;
            }

            return resource.StartsWith("/") ? resource : "/" + resource;
        }

        /// <summary>
        /// Valid JSON is re-serialised without whitespace; blank or unparsable text is sent
        /// unchanged. Because this runs before signing, the MD5 covers the compacted text.
        /// </summary>
        private string PayloadFuerAktiveApi(string json)
        {
            if (string.IsNullOrWhiteSpace(json))
            {
                return json;
            }

            try
            {
                JToken token = JToken.Parse(json);
                return token.ToString(Newtonsoft.Json.Formatting.None);
            }
            catch
            {
                return json;
            }
        }

        /// <summary>
        /// Always decodes as UTF-8, whatever charset the response declares. Only the stream is
        /// disposed here; the caller owns the response.
        /// </summary>
        private static string AntwortLesen(HttpWebResponse response)
        {
            if (response == null) return string.Empty;

            using (Stream stream = response.GetResponseStream())
            {
                if (stream == null) return string.Empty;

                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Also disposes the response; it is used for error responses taken out of a WebException,
        /// which have no other owner.
        /// </summary>
        private static string AntwortLesenUndSchliessen(HttpWebResponse response)
        {
            if (response == null) return string.Empty;
            using (response) { return AntwortLesen(response); }
        }

        /// <summary>
        /// Returns the 32-character lowercase hex MD5 of the UTF-8 bytes; null is hashed as the
        /// empty string.
        /// </summary>
        private static string Md5Hex(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(bytes);
                StringBuilder builder = new StringBuilder();
                foreach (byte item in hash)
                {
                    builder.Append(item.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Gives callers one shape for any reply. An empty body becomes an empty object, a
        /// top-level array is wrapped as {"total": count, "items": array}, and any other token,
        /// such as a bare string, becomes an empty object. Invalid JSON makes JToken.Parse throw.
        /// </summary>
        private JObject ApiGetObject(string resource)
        {
            string raw = ApiGet(resource);
            if (string.IsNullOrWhiteSpace(raw))
            {
                return new JObject();
            }

            JToken token = JToken.Parse(raw);
            JObject obj = token as JObject;
            if (obj != null) return obj;

            JArray array = token as JArray;
            if (array != null)
            {
                return new JObject
                {
                    ["total"] = array.Count,
                    ["items"] = array
                };
            }

            return new JObject();
        }

        /// <summary>
        /// Requests pages with _offset and _pagesize and stops on an empty page, when the offset
        /// reaches total (or count), or after a short page. With total 250 it requests offsets 0,
        /// 100 and 200; the third page holds 50, the offset becomes 250 and the loop ends. Without
        /// any total, a list of exactly 200 needs a third request that comes back empty.
        /// </summary>
        private List<JToken> AlleItemsLaden(string resource)
        {
            List<JToken> result = new List<JToken>();
            int offset = 0;

            while (true)
            {
                string pagedResource = QueryParameterSetzen(resource, "_offset", offset.ToString(CultureInfo.InvariantCulture));
                pagedResource = QueryParameterSetzen(pagedResource, "_pagesize", PageSize.ToString(CultureInfo.InvariantCulture));

                JObject root = ApiGetObject(pagedResource);
                JArray items = ItemsErmitteln(root);

                foreach (JToken item in items)
                {
                    result.Add(item.DeepClone());
                }

                // A reply with neither total nor count yields 0, which disables the total check so
                // only the empty-page and short-page checks end the loop.
                int total = root.Value<int?>("total")
                           ?? root.Value<int?>("count")
                           ?? 0;

                if (items.Count == 0)
                {
                    break;
                }

                offset += items.Count;
                if (total > 0 && offset >= total)
                {
                    break;
                }

                if (items.Count < PageSize)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Removes any existing parameter of that name (the comparison is case-insensitive, on the
        /// unescaped name) and appends the escaped pair at the end. For example,
        /// "/a?_offset=0&amp;x=1" with _offset 100 becomes "/a?x=1&amp;_offset=100". A "?" is
        /// always written, even when the new pair is the only parameter.
        /// </summary>
        private static string QueryParameterSetzen(string resource, string name, string value)
        {
            string normalized = resource ?? string.Empty;
            int fragezeichen = normalized.IndexOf('?');
            string pfad = fragezeichen >= 0 ? normalized.Substring(0, fragezeichen) : normalized;
            string query = fragezeichen >= 0 ? normalized.Substring(fragezeichen + 1) : string.Empty;

            List<string> values = query
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(x => !x.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                .ToList();

            values.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value));
            return pfad + "?" + string.Join("&", values);
        }

        /// <summary>
        /// Takes the first of items, results or data that is an array, otherwise an empty array.
        /// </summary>
        private static JArray ItemsErmitteln(JObject root)
        {
            if (root == null) return new JArray();

            return root["items"] as JArray
                   ?? root["results"] as JArray
                   ?? root["data"] as JArray
                   ?? new JArray();
        }

        private static string DatenwertLesen(JToken item, params string[] feldnamen)
        {
            JToken token = DatenTokenLesen(item, feldnamen);
            return TokenAlsText(token);
        }

        /// <summary>
        /// Checks three layouts in order: a direct property of item, then a property of a "data"
        /// object, then an entry of a "data" array shaped {name, value}. Names match
        /// case-insensitively, and within each layout the earlier name in feldnamen wins, but an
        /// earlier layout beats name order. {"data":[{"name":"referralDenied","value":[...]}]} with
        /// "referralDenied" yields the inner array. Returns null when nothing matches.
        /// </summary>
        private static JToken DatenTokenLesen(JToken item, params string[] feldnamen)
        {
            if (item == null || feldnamen == null)
            {
                return null;
            }

            foreach (string feldname in feldnamen)
            {
                JProperty property = item.Children<JProperty>()
                    .FirstOrDefault(x => string.Equals(x.Name, feldname, StringComparison.OrdinalIgnoreCase));

                if (property != null)
                {
                    return WrapperEntpacken(property.Value);
                }
            }

            JObject data = item["data"] as JObject;
            if (data != null)
            {
                foreach (string feldname in feldnamen)
                {
                    JProperty property = data.Properties()
                        .FirstOrDefault(x => string.Equals(x.Name, feldname, StringComparison.OrdinalIgnoreCase));

                    if (property != null)
                    {
                        return WrapperEntpacken(property.Value);
                    }
                }
            }

            JArray dataArray = item["data"] as JArray;
            if (dataArray != null)
            {
                foreach (string feldname in feldnamen)
                {
                    JToken match = dataArray.FirstOrDefault(x => string.Equals(x.Value<string>("name"), feldname, StringComparison.OrdinalIgnoreCase));
                    if (match != null)
                    {
                        return WrapperEntpacken(match["value"]);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Unwraps a single level of {"value": ...}; objects without a value property, and
        /// non-objects, come back as they are.
        /// </summary>
        private static JToken WrapperEntpacken(JToken token)
        {
            if (token == null) return null;

            JObject obj = token as JObject;
            if (obj != null && obj["value"] != null)
            {
                return obj["value"];
            }

            return token;
        }

        /// <summary>
        /// Null and JSON null become empty text; a string value is returned without JSON quotes.
        /// </summary>
        private static string TokenAlsText(JToken token)
        {
            JToken actual = WrapperEntpacken(token);
            if (actual == null || actual.Type == JTokenType.Null)
            {
                return string.Empty;
            }

            return actual.ToString();
        }

        /// <summary>
        /// Accepts an array of strings, a string that itself contains a JSON array, or a plain
        /// comma-separated text. Each entry is parsed with DatumVersuchen and reduced to its date;
        /// unparsable entries are skipped silently, and the order and any duplicates are kept.
        /// </summary>
        private static List<DateTime> DatumswerteLesen(JToken token)
        {
            List<DateTime> result = new List<DateTime>();
            JToken actual = WrapperEntpacken(token);

            if (actual == null || actual.Type == JTokenType.Null)
            {
                return result;
            }

            JArray array = actual as JArray;
            if (array != null)
            {
                foreach (JToken child in array)
                {
                    DateTime date;
                    if (DatumVersuchen(child.ToString(), out date))
                    {
                        result.Add(date.Date);
                    }
                }
                return result;
            }

            string raw = actual.ToString().Trim();
            if (string.IsNullOrWhiteSpace(raw))
            {
                return result;
            }

            try
            {
                JArray json = JArray.Parse(raw);
                foreach (JToken child in json)
                {
                    DateTime date;
                    if (DatumVersuchen(child.ToString(), out date))
                    {
                        result.Add(date.Date);
                    }
                }
                return result;
            }
            catch
            {
            }

            // Last fallback: brackets, quotes and line breaks are stripped and the text is split
            // on commas. Because the "MMM dd, yyyy" format contains a comma, each date splits into
            // two pieces, so pieces are rejoined in pairs: two dates give four pieces and are
            // rebuilt as two. With an odd count, the final piece is tried on its own.
            string cleaned = raw
                .Replace("[", string.Empty)
                .Replace("]", string.Empty)
                .Replace("\"", string.Empty)
                .Replace("\r", string.Empty)
                .Replace("\n", string.Empty);

            string[] split = cleaned.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < split.Length; i++)
            {
                string wert = split[i].Trim();
                if (i + 1 < split.Length)
                {
                    wert = wert + ", " + split[i + 1].Trim();
                    i++;
                }

                DateTime date;
                if (DatumVersuchen(wert, out date))
                {
                    result.Add(date.Date);
                }
            }

            return result;
        }

        /// <summary>
        /// German month abbreviations (Mrz, Mär, Mai, Okt, Dez) are replaced anywhere in the text
        /// with English ones. Parsing then tries the exact en-US "MMM dd, yyyy" format, then
        /// general en-US parsing, and finally the current culture.
        /// </summary>
        private static bool DatumVersuchen(string wert, out DateTime datum)
        {
            string normalized = (wert ?? string.Empty).Trim();

            normalized = normalized.Replace("Mrz", "Mar").Replace("Mär", "Mar");
            normalized = normalized.Replace("Mai", "May");
            normalized = normalized.Replace("Okt", "Oct");
            normalized = normalized.Replace("Dez", "Dec");

            CultureInfo us = CultureInfo.GetCultureInfo("en-US");

            if (DateTime.TryParseExact(normalized, "MMM dd, yyyy", us, DateTimeStyles.AllowWhiteSpaces, out datum))
            {
                return true;
            }

            if (DateTime.TryParse(normalized, us, DateTimeStyles.AllowWhiteSpaces, out datum))
            {
                return true;
            }

            return DateTime.TryParse(normalized, CultureInfo.CurrentCulture, DateTimeStyles.AllowWhiteSpaces, out datum);
        }

        /// <summary>
        /// The same form is shown in listView2 and sent in PUT bodies, and DatumVersuchen tries it
        /// first when reading it back.
        /// </summary>
        private static string DatumFuerNfon(DateTime datum)
        {
            return datum.ToString("MMM dd, yyyy", CultureInfo.GetCultureInfo("en-US"));
        }

        /// <summary>
        /// Any failure is shown in a message box; the form stays open with an empty list.
        /// </summary>
        private void manuell_Load(object sender, EventArgs e)
        {
            try
            {
                EinstellungenPruefen();
                ZeitsteuerungenLaden();
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Zeitsteuerungen konnten nicht geladen werden.", ex);
            }
        }

        /// <summary>
        /// The settings are checked in this order, and the first missing one throws.
        /// </summary>
        private void EinstellungenPruefen()
        {
            if (string.IsNullOrWhiteSpace(KundenAnlage))
            {
                throw new InvalidOperationException("In den Einstellungen fehlt die Kundenanlage.");
            }
            if (string.IsNullOrWhiteSpace(ApiKey))
            {
                throw new InvalidOperationException("In den Einstellungen fehlt der API-Key.");
            }
            if (string.IsNullOrWhiteSpace(SecretKey))
            {
                throw new InvalidOperationException("In den Einstellungen fehlt der Secret-Key.");
            }
        }

        /// <summary>
        /// Both lists are filled identically: the hidden suchlist is the unfiltered source that
        /// SucheStarten copies from, and the service number sits in listView1's zero-width second
        /// column.
        /// </summary>
        private void ZeitsteuerungenLaden()
        {
            listView1.Items.Clear();
            suchlist.Items.Clear();

            List<JToken> services = AlleItemsLaden("/targets/time-control-services");
            Gesamtanzahl = services.Count.ToString(CultureInfo.InvariantCulture);

            foreach (JToken service in services)
            {
                string name = DatenwertLesen(service, "name", "displayName");
                string serviceKennung = DatenwertLesen(service, "serviceNumber", "serviceCode");

                // Services without a service number are skipped because that number is the key for
                // all later calls. Gesamtanzahl still counts them.
                if (string.IsNullOrWhiteSpace(serviceKennung))
                {
                    continue;
                }

                listView1.Items.Add(new ListViewItem(new[] { name, serviceKennung }));
                suchlist.Items.Add(new ListViewItem(new[] { name, serviceKennung }));
            }
        }

        public void mehrzeitsteuerung()
        {
            ZeitsteuerungenLaden();
        }

        /// <summary>
        /// Rebuilds listView1 from suchlist, keeping the rows whose name or number contains the
        /// pattern, ignoring case; an empty pattern keeps every row, because IndexOf of the empty
        /// string is 0.
        /// </summary>
        private void SucheStarten(string pattern)
        {
            string muster = pattern ?? string.Empty;
            listView1.Items.Clear();

            foreach (ListViewItem item in suchlist.Items)
            {
                string name = item.SubItems.Count > 0 ? item.SubItems[0].Text : string.Empty;
                string kennung = item.SubItems.Count > 1 ? item.SubItems[1].Text : string.Empty;

                if (name.IndexOf(muster, StringComparison.CurrentCultureIgnoreCase) >= 0 ||
                    kennung.IndexOf(muster, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    listView1.Items.Add(new ListViewItem(new[] { name, kennung }));
                }
            }
        }

        /// <summary>
        /// The service number is read from the hidden second column; showing panel3 and panel4
        /// before aktualisieren makes the date controls usable.
        /// </summary>
        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0) return;
            if (listView1.SelectedItems[0].SubItems.Count < 2) return;

            Zeitsteuerung = listView1.SelectedItems[0].SubItems[1].Text.Trim();
            if (string.IsNullOrWhiteSpace(Zeitsteuerung))
            {
                return;
            }

            panel3.Visible = true;
            panel4.Visible = true;
            aktualisieren();
        }

        /// <summary>
        /// Reads referralDenied when the mode is "ausserhalb" and referralAllowed otherwise, then
        /// lists only dates from today on, without duplicates and in ascending order. Errors are
        /// shown, not thrown, so callers continue afterwards.
        /// </summary>
        public void aktualisieren()
        {
            try
            {
                listView2.Items.Clear();

                if (string.IsNullOrWhiteSpace(Zeitsteuerung))
                {
                    return;
                }

                JObject service = ApiGetObject("/targets/time-control-services/" + Uri.EscapeDataString(Zeitsteuerung.Trim()));
                string feld = IstAusserhalb() ? "referralDenied" : "referralAllowed";

                JToken daten = DatenTokenLesen(service, feld);
                List<DateTime> datum = DatumswerteLesen(daten);

                foreach (DateTime tag in datum.Where(x => x.Date >= DateTime.Today).Distinct().OrderBy(x => x))
                {
                    string anzeige = DatumFuerNfon(tag);
                    // An extra guard against adding a string that is already listed.
                    if (listView2.FindItemWithText(anzeige) == null)
                    {
                        listView2.Items.Add(anzeige);
                    }
                }

                listView2.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Datumswerte der Zeitsteuerung konnten nicht geladen werden.", ex);
            }
        }

        /// <summary>
        /// Any other text, "innerhalb" or something typed into the editable box, selects
        /// referralAllowed.
        /// </summary>
        private bool IstAusserhalb()
        {
            return string.Equals((comboBox1.Text ?? string.Empty).Trim(), "ausserhalb", StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Sends a PUT whose body names only the current mode's field with an empty array. Failures
        /// throw, because nothing here catches them.
        /// </summary>
        public void zeitsteuerungleerenvon()
        {
            if (string.IsNullOrWhiteSpace(Zeitsteuerung))
            {
                throw new InvalidOperationException("Es wurde keine Zeitsteuerung ausgewählt.");
            }

            string feld = IstAusserhalb() ? "referralDenied" : "referralAllowed";

            JObject body = new JObject
            {
                ["data"] = new JArray
                {
                    new JObject
                    {
                        ["name"] = feld,
                        ["value"] = new JArray()
                    }
                }
            };

            ApiPut("/targets/time-control-services/" + Uri.EscapeDataString(Zeitsteuerung.Trim()), body.ToString(Newtonsoft.Json.Formatting.None));
        }

        /// <summary>
        /// Sends the filtered dates from listView2 as the value of the current mode's field.
        /// datenwandeln keeps the same dates quoted and joined with " , " for other callers.
        /// Failures throw, and button1_Click catches them.
        /// </summary>
        public void datenschreiben()
        {
            if (string.IsNullOrWhiteSpace(Zeitsteuerung))
            {
                throw new InvalidOperationException("Es wurde keine Zeitsteuerung ausgewählt.");
            }

            List<string> datumswerte = DatumswerteAusListView();
            string feld = IstAusserhalb() ? "referralDenied" : "referralAllowed";

            // Format:
            // {"data":[{"name":"referralAllowed","value":["Aug 08, 2026","Aug 09, 2026"]}]}
            JArray values = new JArray();
            foreach (string datum in datumswerte)
            {
                values.Add(datum);
            }

            JObject body = new JObject
            {
                ["data"] = new JArray
                {
                    new JObject
                    {
                        ["name"] = feld,
                        ["value"] = values
                    }
                }
            };

            datenwandeln = string.Join(" , ", datumswerte.Select(x => "\"" + x + "\""));
            ApiPut("/targets/time-control-services/" + Uri.EscapeDataString(Zeitsteuerung.Trim()), body.ToString(Newtonsoft.Json.Formatting.None));
        }

        /// <summary>
        /// Unparsable and past entries are dropped, duplicates are removed, and the rest is sorted
        /// and cut to the limit; 60 future dates leave the 50 earliest.
        /// </summary>
        private List<string> DatumswerteAusListView()
        {
            List<DateTime> datum = new List<DateTime>();

            foreach (ListViewItem item in listView2.Items)
            {
                DateTime wert;
                if (!DatumVersuchen(item.Text, out wert))
                {
                    continue;
                }

                if (wert.Date < DateTime.Today)
                {
                    continue;
                }

                if (!datum.Contains(wert.Date))
                {
                    datum.Add(wert.Date);
                }
            }

            List<string> result = datum
                .OrderBy(x => x)
                .Take(MaximaleDatumsEintraege)
                .Select(DatumFuerNfon)
                .ToList();

            return result;
        }

        /// <summary>
        /// Merges each day from von to bis into the dates already listed, skipping past and
        /// existing days, then rewrites listView2, PUTs the result and reloads it from the server.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(Zeitsteuerung))
                {
                    MessageBox.Show("Bitte zuerst eine Zeitsteuerung auswählen.", "Keine Zeitsteuerung", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                DateTime von = dateTimePicker1.Value.Date;
                DateTime bis = dateTimePicker2.Value.Date;
                if (bis < von)
                {
                    MessageBox.Show("Das Bis-Datum darf nicht vor dem Von-Datum liegen.", "Ungültiger Zeitraum", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }

                HashSet<DateTime> bestehendeDaten = new HashSet<DateTime>();
                foreach (ListViewItem item in listView2.Items)
                {
                    DateTime datum;
                    if (DatumVersuchen(item.Text, out datum))
                    {
                        bestehendeDaten.Add(datum.Date);
                    }
                }

                int hinzugefuegt = 0;
                bool kuerzenNotwendig = false;

                for (DateTime tag = von; tag <= bis; tag = tag.AddDays(1))
                {
                    if (tag.Date < DateTime.Today)
                    {
                        continue;
                    }

                    if (bestehendeDaten.Contains(tag.Date))
                    {
                        continue;
                    }

                    // The limit counts the dates already present: with 45 existing and a ten-day
                    // range, 5 are added and kuerzenNotwendig is set.
                    if (bestehendeDaten.Count >= MaximaleDatumsEintraege)
                    {
                        kuerzenNotwendig = true;
                        break;
                    }

                    bestehendeDaten.Add(tag.Date);
                    hinzugefuegt++;
                }

                listView2.Items.Clear();
                // Past dates are filtered again here, because bestehendeDaten may contain parsed
                // entries earlier than today.
                foreach (DateTime datum in bestehendeDaten.Where(x => x >= DateTime.Today).OrderBy(x => x).Take(MaximaleDatumsEintraege))
                {
                    listView2.Items.Add(DatumFuerNfon(datum));
                }
                listView2.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);

                // datenschreiben reads listView2, so the list has to be rebuilt first;
                // aktualisieren then shows what the server returns.
                datenschreiben();
                aktualisieren();

                MessageBox.Show(
                    "Die Tage wurden erfolgreich eingespielt."
                    + Environment.NewLine + "Neu hinzugefügt: " + hinzugefuegt
                    + (kuerzenNotwendig ? Environment.NewLine + Environment.NewLine + "Die Liste wurde auf maximal " + MaximaleDatumsEintraege + " Einträge begrenzt." : string.Empty),
                    "Erfolgreich",
                    MessageBoxButtons.OK,
                    kuerzenNotwendig ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Datumswerte konnten nicht gespeichert werden.", ex);
            }
        }

        /// <summary>
        /// Switching the mode reloads the other field's dates, but only once a service is chosen.
        /// </summary>
        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrWhiteSpace(Zeitsteuerung))
            {
                aktualisieren();
            }
        }

        private void label3_Click(object sender, EventArgs e)
        {
        }

        private void dateTimePicker2_ValueChanged(object sender, EventArgs e)
        {
        }

        private void dateTimePicker1_ValueChanged(object sender, EventArgs e)
        {
        }

        private void label2_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Only ex.Message is shown; for ApiRequest failures that message already contains the URL,
        /// the payload and the response body.
        /// </summary>
        private static void ZeigeFehler(string text, Exception ex)
        {
            MessageBox.Show(
                text + Environment.NewLine + Environment.NewLine + ex.Message,
                "NFON-Fehler",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }
}
