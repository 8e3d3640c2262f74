/*
 * Shows a small dialog that lists the tenant's trunks in a combo box and, on save, posts an
 * inbound trunk number (a direct-dial extension on the chosen trunk) for one phone extension. All
 * HTTP traffic goes through ApiRequest, which talks to one of two APIs, chosen by the shape of
 * ApiKey: the old API, where each request is signed with an HMAC-SHA1 over method, body MD5,
 * content type, date and path, or the new API, where a cached OAuth client-credentials bearer
 * token is used. Resource paths are written in either API's tenant form and rewritten by
 * ApiPfadErmitteln for the active API. The Load handler first checks the settings, then fills the
 * combo box and _trunkHrefNachAnzeige, and the save button reads that map to find the trunk link
 * before posting. After a successful save, other open forms are refreshed depending on herkunft.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZallaVan.Module.Zeitsteuerung;

namespace ZallaVan.Module.Nebenstellen
{
    /// <summary>
    /// Windows Forms dialog; the Load event and both button clicks are wired in
    /// InitializeComponent.
    /// </summary>
    public class Inboundhinzufuegen : Form
    {
        /// <summary>
        /// These read application settings on every access, so a changed setting takes effect on
        /// the next request without recreating the form.
        /// </summary>
        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;

        /// <summary>
        /// This exact string is part of the old API's signed text as well as the Content-Type
        /// header, so its spelling must stay identical in both places or the signature no longer
        /// matches.
        /// </summary>
        private const string AlterContentType = "application/Json";
        private const string NeuerContentType = "application/json";

        /// <summary>
        /// Sent as _pagesize by AlleItemsLaden; a page with fewer items than this is treated as the
        /// last page.
        /// </summary>
        private const int PageSize = 100;

        private ComboBox comboBox1;
        private Label label1;
        private Label label2;
        private TextBox textBox1;
        private Button button1;
        private Button button2;

        /// <summary>
        /// A key starting with "x-api-" in any letter case selects the new API; any other non-blank
        /// key selects the old signed API. Because ApiKey is a public field, changing it switches
        /// the host, the path form and the authentication of every later request.
        /// </summary>
        private bool IstNeueApi => !string.IsNullOrWhiteSpace(ApiKey) && ApiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);

        private string AktiverApiName => IstNeueApi ? "Neue Configuration API" : "Alte Portal-API";

        public string Gesamtanzahl { get; set; }
        public string offset { get; set; }
        public string herkunft { get; set; }
        public string NebenstellenName { get; set; }
        public string NebenstellenNummer { get; set; }
        public string amtsnummer { get; set; }

        public string url = AlteApiBasisUrl;
        public string contenttype = AlterContentType;
        /// <summary>
        /// contentMd5, zeit and signatur receive the results of GenerateHMAC; URLerweiterung is its
        /// input path and is also assigned by inboundschreiben before posting.
        /// </summary>
        public string contentMd5 = "";
        /// <summary>
        /// Copied from settings when the form is constructed. For the old API they are the key id
        /// and HMAC secret; for the new API they are the OAuth client id and secret.
        /// </summary>
        public string ApiKey = Properties.Settings.Default.ApiKey;
        public string SecretKey = Properties.Settings.Default.SecretKey;
        public string Anlage = "";
        public string methodeget = "GET";
        public string methodeput = "PUT";
        public string methodepost = "POST";
        public string methodedelete = "DELETE";
        public string zeit = "";
        public string URLerweiterung = "";
        public string signatur = "";
        public string SKNummer = Properties.Settings.Default.SKNummer;
        /// <summary>
        /// Tenant identifier placed into every API path; EinstellungenPruefen rejects a blank value
        /// before anything is loaded.
        /// </summary>
        public string KundenAnlage = Properties.Settings.Default.KundenAnlage;

        /// <summary>
        /// Cached bearer token for the new API. An empty token or the MinValue expiry forces
        /// AccessTokenSicherstellen to fetch a new one.
        /// </summary>
        private string _accessToken = string.Empty;
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;

        /// <summary>
        /// Maps the text shown in comboBox1 to the trunk's API path; the keys ignore letter case,
        /// so two trunks whose display text differs only in case share one entry.
        /// </summary>
        private readonly Dictionary<string, string> _trunkHrefNachAnzeige = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private IContainer components = null;

        public Inboundhinzufuegen()
        {
            InitializeComponent();
            // ServicePointManager is process-wide, so this forces TLS 1.2 for every later
            // WebRequest in the application, not only for this form.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// The MD5 wrappers only compute the old API signature into the fields for the given verb;
        /// none of them sends a request.
        /// </summary>
        public void MD5post(string hashstring)
        {
            GenerateHMAC(hashstring, methodepost);
        }

        public void MD5put(string hashstring)
        {
            GenerateHMAC(hashstring, methodeput);
        }

        public void MD5delete(string hashstring)
        {
            GenerateHMAC(hashstring, methodedelete);
        }

        /// <summary>
        /// GET requests carry no body, so the MD5 is taken over an empty string.
        /// </summary>
        public void MD5()
        {
            GenerateHMAC(string.Empty, methodeget);
        }

        /// <summary>
        /// Builds the legacy signature into contentMd5, zeit and signatur, using
        /// URLerweiterung as the signed path, so URLerweiterung must be set before calling this.
        /// </summary>
        private void GenerateHMAC(string hashstring, string methode)
        {
            contentMd5 = Md5Hex(hashstring ?? string.Empty);
            // The "R" format gives an RFC 1123 date in GMT; the same text must appear in the
            // signed string and in the date sent with the request.
            zeit = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);

            var stringToSign =
                methode.ToUpperInvariant() + "\n" +
                contentMd5 + "\n" +
                AlterContentType + "\n" +
                zeit + "\n" +
                URLerweiterung;

            using (var sha1 = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                signatur = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(stringToSign)));
            }
        }

        #region API

        private string ApiGet(string resource)
        {
            return ApiRequest("GET", resource, null, true);
        }

        private string ApiPost(string resource, string json)
        {
            return ApiRequest("POST", resource, json ?? string.Empty, true);
        }

        /// <summary>
        /// Builds the URL for the active API, adds authentication, writes the body for POST, PUT
        /// and PATCH, and returns the response text. Every failure surfaces as a plain Exception
        /// whose message carries the API name, verb, status, URL and response body, so callers only
        /// need one catch.
        /// </summary>
        private string ApiRequest(string method, string resource, string body, bool tokenRetryErlaubt)
        {
            // Hosts and path forms differ between the APIs, so the path is mapped first; for the
            // old API this same path is also the one that gets signed.
            var apiPath = ApiPfadErmitteln(resource);
            var url = IstNeueApi
                ? NeueApiHost.TrimEnd('/') + apiPath
                : AlteApiBasisUrl.TrimEnd('/') + apiPath;

            try
            {
                var request = WebRequest.CreateHttp(url);
                request.Method = method.ToUpperInvariant();
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                request.UserAgent = "ZallaVan-Inboundhinzufuegen/1.0 (" + KundenAnlage + ")";

                var hasBody =
                    string.Equals(method, "POST", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(method, "PUT", StringComparison.OrdinalIgnoreCase) ||
                    string.Equals(method, "PATCH", StringComparison.OrdinalIgnoreCase);

                // The token is ensured before each new-API request, so an expired cached token is
                // renewed here instead of failing the call.
                if (IstNeueApi)
                {
                    AccessTokenSicherstellen();
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;

                    if (hasBody)
                    {
                        request.ContentType = NeuerContentType;
                    }
                }
                else
                {
                    // For the old API a bodyless verb is signed with an empty body, matching the
                    // empty content the server receives.
                    AlteApiAuthentifizierungSetzen(request, method, apiPath, hasBody ? body : string.Empty);
                }

                if (hasBody)
                {
                    var jsonBytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    request.ContentLength = jsonBytes.Length;

                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(jsonBytes, 0, jsonBytes.Length);
                    }
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return AntwortLesen(response);
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                var statusCode = response != null ? (HttpStatusCode?)response.StatusCode : null;

                // A 401 from the new API clears the cached token and repeats the request once; the
                // repeat passes false, so a second 401 falls through to the exception instead of
                // looping.
                if (IstNeueApi && tokenRetryErlaubt && statusCode == HttpStatusCode.Unauthorized)
                {
                    response?.Close();
                    AccessTokenZuruecksetzen();
                    return ApiRequest(method, resource, body, false);
                }

                // The error response is read and closed here; left open, it would hold its
                // connection.
                var antwort = response != null ? AntwortLesenUndSchliessen(response) : string.Empty;
                var status = statusCode.HasValue ? ((int)statusCode.Value) + " " + statusCode.Value : ex.Status.ToString();

                throw new Exception(
                    "NFON-Aufruf fehlgeschlagen." + Environment.NewLine +
                    "API: " + AktiverApiName + Environment.NewLine +
                    "Methode: " + method.ToUpperInvariant() + Environment.NewLine +
                    "HTTP: " + status + Environment.NewLine +
                    "URL:" + Environment.NewLine + url + Environment.NewLine + Environment.NewLine +
                    antwort,
                    ex);
            }
        }

        /// <summary>
        /// Signs a request for the old API. The signed text is five lines: upper-case verb, hex MD5
        /// of the body, content type, RFC 1123 date and the path including any query, so the paged
        /// GET for "/api/customers/K1/trunks?_offset=0&amp;_pagesize=100" signs that whole path and
        /// query. The Authorization header becomes the API key, a colon and the Base64 HMAC-SHA1 of
        /// that text.
        /// </summary>
        private void AlteApiAuthentifizierungSetzen(HttpWebRequest request, string method, string apiPath, string body)
        {
            var dateString = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
            var md5 = Md5Hex(body ?? string.Empty);

            request.ContentType = AlterContentType;
            request.Accept = "*/*";
            // Content-MD5 and the date header must carry the same values that went into the
            // signature, which is why both are computed once above and reused.
            request.Headers.Add("Content-MD5", md5);

            var toSign =
                method.ToUpperInvariant() + "\n" +
                md5 + "\n" +
                AlterContentType + "\n" +
                dateString + "\n" +
                apiPath;

            string signature;

            using (var sha1 = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                signature = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(toSign)));
            }

            request.Headers.Add("x-nfon-date", dateString);
            request.Headers[HttpRequestHeader.Authorization] = "NFON-API " + ApiKey + ":" + signature;
        }

        /// <summary>
        /// Returns at once while a non-blank token is still inside its validity window; otherwise
        /// runs an OAuth client-credentials request and stores the new token and its expiry. A
        /// response without access_token throws with the raw JSON, and HTTP errors are rethrown
        /// with the token URL and response body.
        /// </summary>
        private void AccessTokenSicherstellen()
        {
            if (!string.IsNullOrWhiteSpace(_accessToken) && DateTime.UtcNow < _accessTokenGueltigBisUtc)
            {
                return;
            }

            var request = WebRequest.CreateHttp(OAuthTokenUrl);
            request.Method = "POST";
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            request.UserAgent = "ZallaVan-Inboundhinzufuegen/1.0 (" + KundenAnlage + ")";
            request.ContentType = "application/x-www-form-urlencoded";

            // The client credentials go in an HTTP Basic header, not in the form body, which only
            // carries the grant type.
            var basicCredentials = ApiKey + ":" + SecretKey;
            request.Headers[HttpRequestHeader.Authorization] =
                "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(basicCredentials));

            var body = Encoding.UTF8.GetBytes("grant_type=client_credentials");
            request.ContentLength = body.Length;

            try
            {
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    var tokenJson = AntwortLesen(response);
                    var root = JObject.Parse(tokenJson);

                    _accessToken = root.Value<string>("access_token") ?? string.Empty;
                    // A missing expires_in is treated as 300 seconds.
                    var expiresIn = root.Value<int?>("expires_in") ?? 300;

                    if (string.IsNullOrWhiteSpace(_accessToken))
                    {
                        throw new Exception(
                            "NFON hat keinen Access-Token geliefert." + Environment.NewLine + Environment.NewLine +
                            tokenJson);
                    }

                    // Expiry is moved forward by 60 seconds with a floor of 30: expires_in 3600
                    // gives 3540 s, 300 gives 240 s, and 60 gives max(30, 0) = 30 s.
                    _accessTokenGueltigBisUtc = DateTime.UtcNow.AddSeconds(Math.Max(30, expiresIn - 60));
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                var antwort = response != null ? AntwortLesenUndSchliessen(response) : string.Empty;

                throw new Exception(
                    "Die OAuth-Anmeldung bei NFON ist fehlgeschlagen." + Environment.NewLine +
                    "Token-URL:" + Environment.NewLine + OAuthTokenUrl + Environment.NewLine + Environment.NewLine +
                    antwort,
                    ex);
            }
        }

        /// <summary>
        /// Forces the next AccessTokenSicherstellen call to request a fresh token.
        /// </summary>
        private void AccessTokenZuruecksetzen()
        {
            _accessToken = string.Empty;
            _accessTokenGueltigBisUtc = DateTime.MinValue;
        }

        /// <summary>
        /// Rewrites a resource into the active API's tenant path. With tenant K1 and the new API,
        /// "/trunks" becomes "/configuration/v1/tenants/K1/trunks" and "/api/customers/K1/trunks/7"
        /// becomes "/configuration/v1/tenants/K1/trunks/7". With the old API the mapping runs the
        /// other way, and paths already in the active form are returned unchanged, tenant included.
        /// </summary>
        private string ApiPfadErmitteln(string resource)
        {
            var aktuellerPfad = PfadAusUrlErmitteln(resource);
            var neuerTenantPfad = "/configuration/v1/tenants/" + Uri.EscapeDataString(KundenAnlage);
            var alterTenantPfad = "/api/customers/" + Uri.EscapeDataString(KundenAnlage);

            if (IstNeueApi)
            {
                if (aktuellerPfad.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                {
                    return aktuellerPfad;
                }

                if (aktuellerPfad.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                {
                    return TenantPraefixErsetzen(aktuellerPfad, "/api/customers/", neuerTenantPfad);
                }

                return neuerTenantPfad + ResourceNormalisieren(aktuellerPfad);
            }

            if (aktuellerPfad.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
            {
                return aktuellerPfad;
            }

            if (aktuellerPfad.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
            {
                return TenantPraefixErsetzen(aktuellerPfad, "/configuration/v1/tenants/", alterTenantPfad);
            }

            return alterTenantPfad + ResourceNormalisieren(aktuellerPfad);
        }

        /// <summary>
        /// Swaps the root and tenant segment of a path while keeping everything after it.
        /// "/api/customers/K1/trunks/7" with root "/api/customers/" leaves rest "K1/trunks/7", cuts
        /// at the first slash and returns the prefix plus "/trunks/7". "/api/customers/K1?x=1" has
        /// no slash in its rest, so only "?x=1" is kept after the prefix.
        /// </summary>
        private static string TenantPraefixErsetzen(string kompletterPfad, string quellWurzel, string zielPraefix)
        {
            var rest = kompletterPfad.Substring(quellWurzel.Length);
            var trennzeichen = rest.IndexOf('/');

            if (trennzeichen < 0)
            {
                // Pfad bricht am Tenant-Ende ab, evtl. mit Query-String (z.B. "?x=1").
                var fragezeichen = rest.IndexOf('?');
                return fragezeichen >= 0
                    ? zielPraefix + rest.Substring(fragezeichen)
                    : zielPraefix;
            }

            return zielPraefix + rest.Substring(trennzeichen);
        }

        /// <summary>
        /// Absolute http or https links, such as hrefs returned by the API, are reduced to path and
        /// query so they can be remapped; any other text is returned trimmed, and blank input gives
        /// an empty string.
        /// </summary>
        private static string PfadAusUrlErmitteln(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
            {
                return string.Empty;
            }

            var text = resource.Trim();

            Uri uri;
            if (Uri.TryCreate(text, UriKind.Absolute, out uri) && uri.Scheme.StartsWith("http"))
            {
                return uri.PathAndQuery;
            }

            return text;
        }

        /// <summary>
        /// Ensures a leading slash so "trunks" and "/trunks" both append cleanly to a tenant path.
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
        /// Blank hrefs stay blank here instead of being mapped to the bare tenant root by
        /// ApiPfadErmitteln.
        /// </summary>
        private string HrefFuerAktiveApi(string href)
        {
            if (string.IsNullOrWhiteSpace(href))
            {
                return string.Empty;
            }

            return ApiPfadErmitteln(href);
        }

        /// <summary>
        /// Reads the whole body as UTF-8 without disposing the response; callers that own the
        /// response dispose it themselves.
        /// </summary>
        private static string AntwortLesen(HttpWebResponse response)
        {
            if (response == null)
            {
                return string.Empty;
            }

            using (var stream = response.GetResponseStream())
            {
                if (stream == null)
                {
                    return string.Empty;
                }

                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Used for responses taken from a WebException, which no using block owns.
        /// </summary>
        private static string AntwortLesenUndSchliessen(HttpWebResponse response)
        {
            if (response == null)
            {
                return string.Empty;
            }

            using (response)
            {
                return AntwortLesen(response);
            }
        }

        /// <summary>
        /// Returns the MD5 of the UTF-8 bytes as 32 lower-case hex characters; empty or null input
        /// is hashed as an empty string, so bodyless requests still get a value.
        /// </summary>
        private static string Md5Hex(string value)
        {
            var bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);

            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                var hash = md5.ComputeHash(bytes);
                var builder = new StringBuilder();

                foreach (var item in hash)
                {
                    builder.Append(item.ToString("x2"));
                }

                return builder.ToString();
            }
        }

        #endregion

        #region JSON-Helfer

        /// <summary>
        /// Normalizes any GET result to an object: a blank body gives an empty object, and a bare
        /// JSON array is wrapped as {"total": n, "items": [...]} so that paging and item lookup
        /// treat both shapes alike. Other JSON values also give an empty object.
        /// </summary>
        private JObject ApiGetObject(string resource)
        {
            var response = ApiGet(resource);

            if (string.IsNullOrWhiteSpace(response))
            {
                return new JObject();
            }

            var token = JToken.Parse(response);
            var obj = token as JObject;

            if (obj != null)
            {
                return obj;
            }

            var array = token as JArray;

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
        /// Fetches every page of a list resource by setting _offset and _pagesize. With total 250
        /// the pages hold 100, 100 and 50 items, the offset reaches 250 and the loop stops. Without
        /// a total it keeps going until a page is empty or shorter than PageSize.
        /// </summary>
        private List<JToken> AlleItemsLaden(string resource)
        {
            var ergebnis = new List<JToken>();
            var offset = 0;

            while (true)
            {
                var pageResource = QueryParameterSetzen(resource, "_offset", offset.ToString(CultureInfo.InvariantCulture));
                pageResource = QueryParameterSetzen(pageResource, "_pagesize", PageSize.ToString(CultureInfo.InvariantCulture));

                var root = ApiGetObject(pageResource);
                var items = ItemsErmitteln(root);

                foreach (var item in items)
                {
                    // Clones each item so the results are independent of the page's JObject tree.
                    ergebnis.Add(item.DeepClone());
                }

                // The total may be named "total" or "count"; when neither is present it is 0, and
                // only the page-size checks end the loop.
                var total = root.Value<int?>("total") ?? root.Value<int?>("count") ?? 0;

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

            return ergebnis;
        }

        /// <summary>
        /// Replaces or adds one query parameter, keeping the others in order and putting it last:
        /// "/trunks?_offset=0&amp;a=1" with _offset=100 gives "/trunks?a=1&amp;_offset=100".
        /// Without a query, "?" is added.
        /// </summary>
        private static string QueryParameterSetzen(string resource, string name, string value)
        {
            var text = resource ?? string.Empty;
            var queryIndex = text.IndexOf('?');

            var pfad = queryIndex >= 0 ? text.Substring(0, queryIndex) : text;
            var query = queryIndex >= 0 ? text.Substring(queryIndex + 1) : string.Empty;

            var parameter = query
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(x => !x.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                .ToList();

            parameter.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value));

            return pfad + "?" + string.Join("&", parameter);
        }

        /// <summary>
        /// List responses may hold their items under "items", "results" or "data"; the first of
        /// these that is an array wins, and otherwise an empty array is returned.
        /// </summary>
        private static JArray ItemsErmitteln(JObject root)
        {
            if (root == null)
            {
                return new JArray();
            }

            return root["items"] as JArray ??
                   root["results"] as JArray ??
                   root["data"] as JArray ??
                   new JArray();
        }

        /// <summary>
        /// Returns the first non-blank value among the given field names, first as direct
        /// properties (names compared ignoring case) and then, for the same names in order, in a
        /// "data" array of name/value pairs. For {"data":[{"name":"baseNumber","value":"+1 23"}]}
        /// and "baseNumber" the result is "+1 23"; if nothing matches the result is empty.
        /// </summary>
        private static string DatenwertLesen(JToken item, params string[] feldnamen)
        {
            if (item == null || feldnamen == null)
            {
                return string.Empty;
            }

            foreach (var feldname in feldnamen)
            {
                var property = item.Children<JProperty>()
                    .FirstOrDefault(x => string.Equals(x.Name, feldname, StringComparison.OrdinalIgnoreCase));

                if (property?.Value != null && property.Value.Type != JTokenType.Null)
                {
                    var wert = property.Value.ToString();

                    if (!string.IsNullOrWhiteSpace(wert))
                    {
                        return wert;
                    }
                }
            }

            var data = item["data"] as JArray;

            if (data == null)
            {
                return string.Empty;
            }

            foreach (var feldname in feldnamen)
            {
                var entry = data.FirstOrDefault(x => string.Equals(x.Value<string>("name"), feldname, StringComparison.OrdinalIgnoreCase));
                var wert = entry?["value"]?.ToString();

                if (!string.IsNullOrWhiteSpace(wert))
                {
                    return wert;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Finds the href of the first entry in "links" whose rel matches, ignoring case; an empty
        /// string if there is no such link.
        /// </summary>
        private static string LinkLesen(JToken item, string relation)
        {
            var links = item?["links"] as JArray;

            if (links == null)
            {
                return string.Empty;
            }

            var link = links.FirstOrDefault(x => string.Equals(x.Value<string>("rel"), relation, StringComparison.OrdinalIgnoreCase));

            return link?["href"]?.ToString() ?? string.Empty;
        }

        #endregion

        #region Amtsleitungen

        /// <summary>
        /// Any failure is shown in a message box and the dialog stays open with an empty trunk
        /// list.
        /// </summary>
        private void Inboundhinzufuegen_Load(object sender, EventArgs e)
        {
            try
            {
                EinstellungenPruefen();
                amtsleitung();
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Amtsleitungen konnten nicht geladen werden.", ex);
            }
        }

        /// <summary>
        /// Checked before the first request, so a missing setting gives a clear message instead of
        /// a failed signature or token request.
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
        /// Rebuilds the trunk list from the API. Each trunk is shown by its number, or by the last
        /// segment of its link when it has none. Trunks without any display text are skipped, and
        /// for repeated display texts only the first is kept. The first entry is selected.
        /// </summary>
        public void amtsleitung()
        {
            _trunkHrefNachAnzeige.Clear();
            comboBox1.Items.Clear();

            var trunks = AlleItemsLaden("/trunks");

            foreach (var trunk in trunks)
            {
                var baseNumber = DatenwertLesen(trunk, "baseNumber", "formatDisplay", "trunkNumber");
                // A direct "href" property is preferred over the "self" link; both are mapped to
                // the active API's path form.
                var href = trunk["href"]?.ToString() ?? LinkLesen(trunk, "self");
                href = HrefFuerAktiveApi(href);

                var anzeige = TrunkAnzeigeErmitteln(baseNumber, href);

                if (string.IsNullOrWhiteSpace(anzeige))
                {
                    continue;
                }

                if (_trunkHrefNachAnzeige.ContainsKey(anzeige))
                {
                    continue;
                }

                _trunkHrefNachAnzeige.Add(anzeige, href);
                comboBox1.Items.Add(anzeige);
            }

            if (comboBox1.Items.Count > 0)
            {
                comboBox1.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Prefers the reported number; otherwise takes the last path segment of the link, without
        /// query, and unescapes it. "/api/customers/K1/trunks/001.23.456?x=1" gives "001.23.456".
        /// </summary>
        private static string TrunkAnzeigeErmitteln(string baseNumber, string href)
        {
            if (!string.IsNullOrWhiteSpace(baseNumber))
            {
                return baseNumber;
            }

            var pfad = PfadAusUrlErmitteln(href);
            var queryIndex = pfad.IndexOf('?');

            if (queryIndex >= 0)
            {
                pfad = pfad.Substring(0, queryIndex);
            }

            var teile = pfad.Trim('/').Split('/');

            if (teile.Length == 0)
            {
                return string.Empty;
            }

            return Uri.UnescapeDataString(teile[teile.Length - 1]);
        }

        #endregion

        /// <summary>
        /// Checks the three inputs after trimming, resolves the trunk link and posts an inbound
        /// trunk number for the target extension. Validation problems throw
        /// InvalidOperationException and API problems throw Exception, both shown by the caller.
        /// </summary>
        public void inboundschreiben(string durchwahlText, string nebenstelle, string trunk)
        {
            var durchwahl = (durchwahlText ?? string.Empty).Trim();
            var zielnebenstelle = (nebenstelle ?? string.Empty).Trim();
            var amtsleitung = (trunk ?? string.Empty).Trim();

            if (string.IsNullOrWhiteSpace(durchwahl))
            {
                throw new InvalidOperationException("Bitte die Durchwahl eingeben.");
            }

            if (string.IsNullOrWhiteSpace(zielnebenstelle))
            {
                throw new InvalidOperationException("Es wurde keine Zielnebenstelle übergeben.");
            }

            if (string.IsNullOrWhiteSpace(amtsleitung))
            {
                throw new InvalidOperationException("Bitte eine Amtsleitung auswählen.");
            }

            string trunkHref;

            // Text typed into the combo box that matches no loaded trunk gets a link built from
            // the text itself.
            if (!_trunkHrefNachAnzeige.TryGetValue(amtsleitung, out trunkHref))
            {
                trunkHref = TrunkHrefAusAnzeigeErstellen(amtsleitung);
            }

            if (string.IsNullOrWhiteSpace(trunkHref))
            {
                throw new InvalidOperationException("Für die ausgewählte Amtsleitung konnte kein API-Link ermittelt werden.");
            }

            // The payload links the trunk by its path and carries the extension as the
            // "didExtension" data entry; the trunk href is mapped again so that a fallback link is
            // also in the active API's form.
            var json = new JObject
            {
                ["links"] = new JArray
                {
                    new JObject
                    {
                        ["rel"] = "trunk",
                        ["href"] = HrefFuerAktiveApi(trunkHref)
                    }
                },
                ["data"] = new JArray
                {
                    new JObject
                    {
                        ["name"] = "didExtension",
                        ["value"] = durchwahl
                    }
                }
            };

            // Written in the old API's form; ApiRequest maps it to the new tenant path when the
            // new API is active. Only the extension number is escaped.
            URLerweiterung =
                "/api/customers/" + KundenAnlage.Trim() +
                "/targets/phone-extensions/" +
                Uri.EscapeDataString(zielnebenstelle) +
                "/inbound-trunk-numbers";

            var jsonString = json.ToString(Formatting.None);
            ApiPost(URLerweiterung, jsonString);
        }

        /// <summary>
        /// Turns a displayed number into a trunk path segment: "+1 (23) 456" becomes "001 (23)
        /// 456", then "001.(23).456", then "001..23).456", then "001..23.456", and after collapsing
        /// dots "001.23.456". That number is appended under the tenant's trunks and mapped to the
        /// active API.
        /// </summary>
        private string TrunkHrefAusAnzeigeErstellen(string anzeige)
        {
            var nummer = anzeige.Trim()
                .Replace("+", "00")
                .Replace(" ", ".")
                .Replace("(", ".")
                .Replace(")", string.Empty);

            while (nummer.Contains(".."))
            {
                nummer = nummer.Replace("..", ".");
            }

            nummer = nummer.Trim('.');

            return HrefFuerAktiveApi("/api/customers/" + KundenAnlage + "/trunks/" + nummer);
        }

        #region Dialog

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Saves the entry, then refreshes the forms belonging to herkunft ("Nebenstellen", "Extra"
        /// or "Zeitsteuerung"), confirms and closes. On any exception the dialog stays open with
        /// its inputs, so the user can correct them and save again.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            try
            {
                inboundschreiben(textBox1.Text, NebenstellenNummer, comboBox1.Text);

                // NebenstellenNummer is the target extension for the post and for these refreshes;
                // only open, undisposed instances are refreshed.
                if (string.Equals(herkunft, "Nebenstellen", StringComparison.OrdinalIgnoreCase))
                {
                    if (NebenstellenEinstellungen.instance != null &&
                        !NebenstellenEinstellungen.instance.IsDisposed)
                    {
                        NebenstellenEinstellungen.instance.inbound(NebenstellenNummer);
                    }
                }
                else if (string.Equals(herkunft, "Extra", StringComparison.OrdinalIgnoreCase))
                {
                    if (Druchwahlextra.instance != null &&
                        !Druchwahlextra.instance.IsDisposed)
                    {
                        Druchwahlextra.instance.inbound(NebenstellenNummer);
                    }

                    if (NebenstellenEinstellungen.instance != null &&
                        !NebenstellenEinstellungen.instance.IsDisposed)
                    {
                        NebenstellenEinstellungen.instance.inbound(NebenstellenNummer);
                    }
                }
                else if (string.Equals(herkunft, "Zeitsteuerung", StringComparison.OrdinalIgnoreCase))
                {
                    // For this origin the chosen trunk text and extension are passed on, not the
                    // target extension.
                    Zeitsteuerung_kopieren.Instance.inbound(comboBox1.Text, textBox1.Text);
                }

                MessageBox.Show(
                    "Die Inbound-Leitung wurde hinzugefügt.",
                    "Erfolg",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Asterisk);

                Close();
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Inbound-Leitung konnte nicht hinzugefügt werden.", ex);
            }
        }

        #endregion

        #region Fehlerdarstellung

        /// <summary>
        /// ApiRequest and AccessTokenSicherstellen put status, URL and response body into the
        /// exception message, so those details show up here.
        /// </summary>
        private static void ZeigeFehler(string text, Exception ex)
        {
            MessageBox.Show(
                text + Environment.NewLine + Environment.NewLine + ex.Message,
                "NFON-Fehler",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        #endregion

        #region Designer

        /// <summary>
        /// Disposes designer components before the base form releases its controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls, and wires the Load handler plus Cancel (button1) and
        /// Save (button2).
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(Inboundhinzufuegen));
            comboBox1 = new ComboBox();
            label1 = new Label();
            label2 = new Label();
            textBox1 = new TextBox();
            button1 = new Button();
            button2 = new Button();
            SuspendLayout();

            comboBox1.FormattingEnabled = true;
            comboBox1.Location = new Point(28, 38);
            comboBox1.Name = "comboBox1";
            comboBox1.Size = new Size(246, 24);
            comboBox1.TabIndex = 0;

            label1.AutoSize = true;
            label1.Location = new Point(25, 19);
            label1.Name = "label1";
            label1.Size = new Size(76, 16);
            label1.TabIndex = 1;
            label1.Text = "Amtsleitung";

            label2.AutoSize = true;
            label2.Location = new Point(293, 19);
            label2.Name = "label2";
            label2.Size = new Size(67, 16);
            label2.TabIndex = 2;
            label2.Text = "Durchwahl";

            textBox1.Location = new Point(296, 38);
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(64, 22);
            textBox1.TabIndex = 3;

            button1.Location = new Point(28, 91);
            button1.Name = "button1";
            button1.Size = new Size(126, 32);
            button1.TabIndex = 4;
            button1.Text = "Abbrechen";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;

            button2.Location = new Point(234, 91);
            button2.Name = "button2";
            button2.Size = new Size(126, 32);
            button2.TabIndex = 5;
            button2.Text = "Speichern";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;

            AutoScaleDimensions = new SizeF(7F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(388, 151);
            Controls.Add(button2);
            Controls.Add(button1);
            Controls.Add(textBox1);
            Controls.Add(label2);
            Controls.Add(label1);
            Controls.Add(comboBox1);
            Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(4, 4, 4, 4);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Inboundhinzufuegen";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Inboundhinzufuegen";
            Load += Inboundhinzufuegen_Load;
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
