/*
 * A Windows Forms dialog that loads every time-control service of the configured customer
 * installation from a remote REST API and lists each one's name and service number. When the user
 * double-clicks a row, it hands that service number to the open Zeitsteuerung_kopieren window. On
 * load the settings are checked, then zeitsteuerungenauslesen pages through the results via
 * AlleItemsLaden, ApiGetObject and ApiRequest, which maps the resource onto a tenant path and
 * authenticates it. An ApiKey starting with "x-api-" selects the newer API, using an OAuth
 * client-credentials bearer token cached until shortly before it expires; any other key selects
 * the older API, where each request carries an HMAC-SHA1 signature. The herkunft property must be
 * "kopieren" or "bearbeiten" before a double-click, or the selection is refused.
 */
using Newtonsoft.Json.Linq;
using ZallaVan.Properties;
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

namespace ZallaVan.Module.Zeitsteuerung                             
{
    public class zeitsteuerungauswahl : Form                             
    {
        /// <summary>
        /// These three are read from application settings on every access, so a changed setting
        /// takes effect on the next request.
        /// </summary>
        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;
        private const string AlterContentType = "application/Json";
        /// <summary>
        /// Number of items requested per page by AlleItemsLaden; a page shorter than this ends the
        /// paging loop.
        /// </summary>
        private const int PageSize = 100;

        private Panel panel1;
        private Panel panel2;
        private Panel panel3;
        private ListView listView1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private Button button1;

        private bool IstNeueApi
        {
            // Evaluated on every access against the current ApiKey field, so assigning a different
            // key switches both the host and the authentication scheme for the next request.
            get { return !string.IsNullOrWhiteSpace(ApiKey) && ApiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase); }
        }

        private string AktiverApiName
        {
            get { return IstNeueApi ? "Neue Configuration API" : "Alte Portal-API"; }
        }

        /// <summary>
        /// Set to the number of items fetched, which includes items that were skipped for lacking a
        /// service number.
        /// </summary>
        public string Gesamtanzahl { get; set; }
        public string offset { get; set; }
        /// <summary>
        /// Decides what a double-click does: "kopieren" or "bearbeiten", compared
        /// case-insensitively; any other value is rejected with a warning.
        /// </summary>
        public string herkunft { get; set; }
        public string NebenstellenName { get; set; }
        public string NebenstellenNummer { get; set; }
        public string amtsnummer { get; set; }
        public string gesamtgruppen { get; set; }
        public string zeitname { get; set; }
        public string zeitnummer { get; set; }

        /// <summary>
        /// Public fields initialised once at construction; the credentials and KundenAnlage are
        /// copied from settings here, and later changes to these fields override the settings for
        /// this instance.
        /// </summary>
        public string url = AlteApiBasisUrl;
        public string contenttype = AlterContentType;
        public string contentMd5 = "";
        public string ApiKey = Settings.Default.ApiKey;
        public string SecretKey = Settings.Default.SecretKey;
        public string Anlage = "";
        public string methodeget = "GET";
        public string methodeput = "PUT";
        public string methodepost = "POST";
        public string methodedelete = "DELETE";
        public string zeit = "";
        public string URLerweiterung = "";
        public string signatur = "";
        public string SKNummer = Settings.Default.SKNummer;
        public string KundenAnlage = Settings.Default.KundenAnlage;

        /// <summary>
        /// Cached bearer token for the newer API; together with _accessTokenGueltigBisUtc it lets
        /// AccessTokenSicherstellen skip the token request while the token is still valid. MinValue
        /// forces a fetch on first use.
        /// </summary>
        private string _accessToken = string.Empty;
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;
        private readonly List<string> alleNebenstellenEintraege = new List<string>();

        private IContainer components = null;

        public zeitsteuerungauswahl()                             
        {
            InitializeComponent();
            // This assignment is process-wide through ServicePointManager, so it applies to every
            // later WebRequest in the application, not just to this form's calls.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// The MD5 methods differ only in the HTTP verb they pass on; MD5() signs a GET with an
        /// empty body. Each one overwrites contentMd5, zeit and signatur.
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

        public void MD5()
        {
            GenerateHMAC(string.Empty, methodeget);
        }

        /// <summary>
        /// Stores the body digest, date and signature in contentMd5, zeit and signatur. It
        /// signs URLerweiterung as the path, so that field must be set before calling. ApiRequest
        /// builds its own signature and does not read these fields.
        /// </summary>
        private void GenerateHMAC(string hashstring, string methode)
        {
            contentMd5 = Md5Hex(hashstring ?? string.Empty);
            // "R" produces an RFC 1123 date in GMT, which is the form the signature and date
            // header expect.
            zeit = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);

            // Same line layout as AlteApiAuthentifizierungSetzen, except that the digest here is
            // taken over the supplied body rather than an empty one.
            string stringToSign = methode.ToUpperInvariant() + "\n" +
                                      contentMd5 + "\n" +
                                      AlterContentType + "\n" +
                                      zeit + "\n" +
                                      URLerweiterung;

            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                signatur = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(stringToSign)));
            }
        }

        private string ApiGet(string resource)
        {
            return ApiRequest("GET", resource, true);
        }

        /// <summary>
        /// tokenRetryErlaubt is true on the first attempt and false on the retry, so a 401 from the
        /// newer API causes at most one repeat, made with a freshly fetched token.
        /// </summary>
        private string ApiRequest(string method, string resource, bool tokenRetryErlaubt)
        {
            // The mapped path is used both to build the URL and as the string the older API signs,
            // so both always agree. With KundenAnlage "K1" and the older API, "/targets/x" becomes
            // "/api/customers/K1/targets/x".
            string apiPath = ApiPfadErmitteln(resource);
            string url = (IstNeueApi ? NeueApiHost : AlteApiBasisUrl).TrimEnd('/') + apiPath;

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method.ToUpperInvariant();
                // Timeout covers connecting and getting the response; ReadWriteTimeout covers
                // reading the body. Each is 60 seconds.
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                request.UserAgent = "ZallaVan-ZeitsteuerungAuswahl/1.0 (" + KundenAnlage + ")";

                if (IstNeueApi)
                {
                    // This may perform a blocking token request first, and it throws
                    // InvalidOperationException if that request fails.
                    AccessTokenSicherstellen();
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;
                }
                else
                {
                    AlteApiAuthentifizierungSetzen(request, method, apiPath);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return AntwortLesen(response);
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                var statuscode = response?.StatusCode;
                // The failed response is closed before retrying, and the token cache is cleared,
                // so AccessTokenSicherstellen is forced to fetch a new token.
                if (IstNeueApi && tokenRetryErlaubt && statuscode == HttpStatusCode.Unauthorized)
                {
                    response?.Close();
                    AccessTokenZuruecksetzen();
                    return ApiRequest(method, resource, false);
                }

                string errorBody = response != null ? AntwortLesenUndSchliessen(response) : string.Empty;
                // Without an HTTP response, for example on a timeout or name-resolution failure,
                // the WebException status is reported instead of a status code.
                string statusInfo = statuscode.HasValue ? ((int)statuscode.Value).ToString() + " " + statuscode.Value : ex.Status.ToString();

                // Any transport or HTTP failure is rethrown as InvalidOperationException carrying
                // the API, method, status, URL and server body, with the original exception as
                // inner exception.
                throw new InvalidOperationException(
                    "NFON-Aufruf fehlgeschlagen." + Environment.NewLine +
                    "API: " + AktiverApiName + Environment.NewLine +
                    "Methode: " + method.ToUpperInvariant() + Environment.NewLine +
                    "HTTP: " + statusInfo + Environment.NewLine +
                    "URL:" + Environment.NewLine +
                    url + Environment.NewLine + Environment.NewLine +
                    "NFON-Antwort:" + Environment.NewLine +
                    errorBody,
                    ex);
            }
        }

        /// <summary>
        /// GET requests have no body, so the MD5 of an empty string is sent as Content-MD5 and also
        /// signed. The signed date and path must match the x-nfon-date header and request path
        /// exactly, or the server's recomputed signature will differ.
        /// </summary>
        private void AlteApiAuthentifizierungSetzen(HttpWebRequest request, string method, string apiPath)
        {
            string datum = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
            string leererBodyMd5 = Md5Hex(string.Empty);

            request.ContentType = AlterContentType;
            request.Accept = "*/*";
            request.Headers.Add("Content-MD5", leererBodyMd5);

            // Canonical string: upper-case verb, body MD5 hex, content type, date and path
            // including any query string, separated by newlines.
            string canonical = method.ToUpperInvariant() + "\n" +
                               leererBodyMd5 + "\n" +
                               AlterContentType + "\n" +
                               datum + "\n" +
                               apiPath;

            string signature;
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(canonical)));
            }

            request.Headers.Add("x-nfon-date", datum);
            request.Headers[HttpRequestHeader.Authorization] = "NFON-API " + ApiKey + ":" + signature;
        }

        /// <summary>
        /// Returns at once while a non-blank token is cached and unexpired; otherwise it POSTs a
        /// client-credentials grant, authenticating with ApiKey and SecretKey as HTTP Basic
        /// credentials.
        /// </summary>
        private void AccessTokenSicherstellen()
        {
            if (!string.IsNullOrWhiteSpace(_accessToken) && DateTime.UtcNow < _accessTokenGueltigBisUtc)
            {
                return;
            }

            var request = (HttpWebRequest)WebRequest.Create(OAuthTokenUrl);
            request.Method = "POST";
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            request.UserAgent = "ZallaVan-ZeitsteuerungAuswahl/1.0 (" + KundenAnlage + ")";
            request.ContentType = "application/x-www-form-urlencoded";

            string credentials = ApiKey + ":" + SecretKey;
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));

            byte[] body = Encoding.UTF8.GetBytes("grant_type=client_credentials");
            request.ContentLength = body.Length;
            try
            {
                using (var stream = request.GetRequestStream())
                {
                    stream.Write(body, 0, body.Length);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    string antwort = AntwortLesen(response);
                    JObject tokenJson = JObject.Parse(antwort);
                    _accessToken = tokenJson.Value<string>("access_token") ?? string.Empty;
                    // A missing expires_in is treated as 300 seconds.
                    int expiresIn = tokenJson.Value<int?>("expires_in") ?? 300;

                    if (string.IsNullOrWhiteSpace(_accessToken))
                    {
                        throw new InvalidOperationException(
                            "NFON hat keinen Access-Token geliefert." + Environment.NewLine + Environment.NewLine + antwort);
                    }

                    // Expiry is moved 60 seconds earlier to leave headroom, but is kept to at
                    // least 30 seconds. For example, 3600 gives 3540 s, 60 gives max(30, 0) = 30
                    // s, and a missing value gives 300 − 60 = 240 s.
                    _accessTokenGueltigBisUtc = DateTime.UtcNow.AddSeconds(Math.Max(30, expiresIn - 60));
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                string errorBody = response != null ? AntwortLesenUndSchliessen(response) : string.Empty;
                throw new InvalidOperationException(
                    "Die OAuth-Anmeldung bei NFON ist fehlgeschlagen." + Environment.NewLine +
                    "Token-URL:" + Environment.NewLine + OAuthTokenUrl + Environment.NewLine + Environment.NewLine +
                    errorBody,
                    ex);
            }
        }

        private void AccessTokenZuruecksetzen()
        {
            _accessToken = string.Empty;
            _accessTokenGueltigBisUtc = DateTime.MinValue;
        }

        /// <summary>
        /// Accepts a relative resource, a path that already carries either API's tenant root, or an
        /// absolute http(s) URL. The result always starts with the active API's root for the
        /// configured KundenAnlage, which is URL-escaped.
        /// </summary>
        private string ApiPfadErmitteln(string resource)
        {
            string kompletterPfad = PfadAusUrlErmitteln(resource);

            string newApiTenantRoot = "/configuration/v1/tenants/" + Uri.EscapeDataString(KundenAnlage);
            string oldApiTenantRoot = "/api/customers/" + Uri.EscapeDataString(KundenAnlage);

            if (IstNeueApi)
            {
                if (kompletterPfad.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                    return kompletterPfad;
                // A path rooted for the other API keeps its remainder, but its tenant segment is
                // replaced with the configured one.
                if (kompletterPfad.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                    return TenantPraefixErsetzen(kompletterPfad, "/api/customers/", newApiTenantRoot);
                return newApiTenantRoot + ResourceNormalisieren(kompletterPfad);
            }

            if (kompletterPfad.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                return kompletterPfad;
            if (kompletterPfad.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                return TenantPraefixErsetzen(kompletterPfad, "/configuration/v1/tenants/", oldApiTenantRoot);
            return oldApiTenantRoot + ResourceNormalisieren(kompletterPfad);
        }

        /// <summary>
        /// Drops the tenant segment after quellWurzel and puts zielPraefix in its place. Example:
        /// "/api/customers/K9/targets?a=1" with target "/configuration/v1/tenants/K1" gives
        /// "/configuration/v1/tenants/K1/targets?a=1". With nothing after the tenant, only
        /// zielPraefix is returned.
        /// </summary>
        private static string TenantPraefixErsetzen(string kompletterPfad, string quellWurzel, string zielPraefix)
        {
            int tenantStart = quellWurzel.Length;
            int naechsterSchraegstrich = kompletterPfad.IndexOf('/', tenantStart);
            // There is no further slash, so the path ends at the tenant segment; only a query
            // string, if present, is carried over.
            if (naechsterSchraegstrich < 0)
            {
                int queryStart = kompletterPfad.IndexOf('?', tenantStart);
                if (queryStart >= 0)
                {
                    return zielPraefix + kompletterPfad.Substring(queryStart);
                }
                return zielPraefix;
            }
            return zielPraefix + kompletterPfad.Substring(naechsterSchraegstrich);
        }

        private static string PfadAusUrlErmitteln(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
                return string.Empty;

            string wert = resource.Trim();
            Uri absoluteUri;
            // The scheme check accepts http and https only, so absolute URIs of other schemes,
            // such as file URIs on some platforms for a leading-slash path, are passed through as
            // plain text.
            if (Uri.TryCreate(wert, UriKind.Absolute, out absoluteUri) && absoluteUri.Scheme.StartsWith("http"))
            {
                return absoluteUri.PathAndQuery;
            }

            return wert;
        }

        private static string ResourceNormalisieren(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
                return string.Empty;

            return resource.StartsWith("/") ? resource : "/" + resource;
        }

        /// <summary>
        /// Always decodes as UTF-8, whatever charset the response declares. The response itself is
        /// left open for the caller's using block to close.
        /// </summary>
        private static string AntwortLesen(HttpWebResponse response)
        {
            if (response == null)
                return string.Empty;

            using (var stream = response.GetResponseStream())
            {
                if (stream == null)
                    return string.Empty;

                using (var reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Used for the responses carried by WebException, which no using block covers, so they are
        /// disposed here after their body is read.
        /// </summary>
        private static string AntwortLesenUndSchliessen(HttpWebResponse response)
        {
            if (response == null)
                return string.Empty;

            using (response)
            {
                return AntwortLesen(response);
            }
        }

        /// <summary>
        /// Returns the UTF-8 MD5 digest as 32 lowercase hex characters; null is hashed as an empty
        /// string.
        /// </summary>
        private static string Md5Hex(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(bytes);
                var sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Normalises every reply to a JObject: an empty body or a scalar gives an empty object,
        /// and a bare array is wrapped as {total, items}. Invalid JSON makes JToken.Parse throw.
        /// </summary>
        private JObject ApiGetObject(string resource)
        {
            string result = ApiGet(resource);
            if (string.IsNullOrWhiteSpace(result))
            {
                return new JObject();
            }

            JToken token = JToken.Parse(result);
            JObject obj = token as JObject;
            if (obj != null)
                return obj;

            JArray array = token as JArray;
            if (array != null)
            {
                return new JObject { ["total"] = array.Count, ["items"] = array };
            }

            return new JObject();
        }

        /// <summary>
        /// Pages with _offset and _pagesize until a page is empty, the reported total is reached,
        /// or a page is shorter than PageSize. Example: total 250 gives pages of 100, 100 and 50 at
        /// offsets 0, 100 and 200, and the loop stops at 250.
        /// </summary>
        private List<JToken> AlleItemsLaden(string resource)
        {
            var alleItems = new List<JToken>();
            int offsetWert = 0;

            while (true)
            {
                string seitenRessource = QueryParameterSetzen(resource, "_offset", offsetWert.ToString(CultureInfo.InvariantCulture));
                seitenRessource = QueryParameterSetzen(seitenRessource, "_pagesize", PageSize.ToString(CultureInfo.InvariantCulture));
                JObject seite = ApiGetObject(seitenRessource);
                JArray items = ItemsErmitteln(seite);

                foreach (JToken item in items)
                {
                    // Items are cloned so they no longer belong to the page object that the next
                    // iteration replaces.
                    alleItems.Add(item.DeepClone());
                }

                // A missing total or count gives 0, so only the empty-page and short-page checks
                // end the loop. A bare array reply gets its total from that page's own count, so
                // the loop stops after the first page.
                int total = seite.Value<int?>("total") ?? seite.Value<int?>("count") ?? 0;

                if (items.Count == 0)
                    break;

                offsetWert += items.Count;

                if (total > 0 && offsetWert >= total)
                    break;

                if (items.Count < PageSize)
                    break;
            }

            return alleItems;
        }

        /// <summary>
        /// Replaces any existing parameter of that name, compared case-insensitively, and appends
        /// the new one at the end. Example: "/t?a=1&amp;_offset=0" with _offset=100 gives
        /// "/t?a=1&amp;_offset=100".
        /// </summary>
        private static string QueryParameterSetzen(string resource, string name, string value)
        {
            string cleanResource = resource ?? string.Empty;
            int queryStart = cleanResource.IndexOf('?');
            string basis = queryStart >= 0 ? cleanResource.Substring(0, queryStart) : cleanResource;
            string queryTeil = queryStart >= 0 ? cleanResource.Substring(queryStart + 1) : string.Empty;

            var parameter = queryTeil
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(x => !x.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                .ToList();

            parameter.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value));
            return basis + "?" + string.Join("&", parameter);
        }
        
        /// <summary>
        /// Tries items, results and then data. A data array is used only when every element is an
        /// object without a "name" key, which keeps a name/value field list of the kind
        /// DatenwertLesen reads from being taken as records.
        /// </summary>
        private static JArray ItemsErmitteln(JObject root)
        {
            if (root == null)
                return new JArray();

            JArray items = root["items"] as JArray;
            if (items != null) return items;

            JArray results = root["results"] as JArray;
            if (results != null) return results;

            JArray data = root["data"] as JArray;
            if (data != null && data.All(x => x.Type == JTokenType.Object && x["name"] == null))
                return data;

            return new JArray();
        }

        /// <summary>
        /// Searches three places in order: the item's own properties, properties of a "data"
        /// object, and then entries of a "data" array of {name, value} pairs. Each stage tries all
        /// names in the given order before the next stage begins; the first non-blank value wins,
        /// and field names are matched case-insensitively.
        /// </summary>
        private static string DatenwertLesen(JToken item, params string[] feldnamen)
        {
            if (item == null || feldnamen == null)
                return string.Empty;

            foreach (string feldname in feldnamen)
            {
                JProperty property = item
                    .Children<JProperty>()
                    .FirstOrDefault(x => string.Equals(x.Name, feldname, StringComparison.OrdinalIgnoreCase));
                string direktWert = TokenAlsText(property != null ? property.Value : null);
                if (!string.IsNullOrWhiteSpace(direktWert))
                    return direktWert;
            }

            JObject objektData = item["data"] as JObject;
            if (objektData != null)
            {
                foreach (string feldname in feldnamen)
                {
                    JProperty property = objektData
                        .Properties()
                        .FirstOrDefault(x => string.Equals(x.Name, feldname, StringComparison.OrdinalIgnoreCase));
                    string wert = TokenAlsText(property != null ? property.Value : null);
                    if (!string.IsNullOrWhiteSpace(wert))
                        return wert;
                }
            }

            JArray data = item["data"] as JArray;
            if (data == null)
                return string.Empty;

            foreach (string feldname in feldnamen)
            {
                JToken feld = data.FirstOrDefault(x => string.Equals(x.Value<string>("name"), feldname, StringComparison.OrdinalIgnoreCase));
                string wert = TokenAlsText(feld != null ? feld["value"] : null);
                if (!string.IsNullOrWhiteSpace(wert))
                    return wert;
            }

            return string.Empty;
        }

        /// <summary>
        /// Unwraps an object that has a "value" key to that value, so {"value": "123"} yields
        /// "123". Null tokens give an empty string; other tokens use Json.NET's ToString.
        /// </summary>
        private static string TokenAlsText(JToken token)
        {
            if (token == null || token.Type == JTokenType.Null)
                return string.Empty;

            JObject obj = token as JObject;
            if (obj != null && obj["value"] != null)
            {
                JToken value = obj["value"];
                if (value.Type == JTokenType.Null)
                    return string.Empty;
                return value.ToString();
            }

            return token.ToString();
        }

        public void zeitsteuerungenauslesen()
        {
            try
            {
                // The list is cleared before the request, so a failed load leaves it empty rather
                // than showing stale rows.
                listView1.Items.Clear();

                List<JToken> alleItems = AlleItemsLaden("/targets/time-control-services");
                Gesamtanzahl = alleItems.Count.ToString(CultureInfo.InvariantCulture);
                offset = Gesamtanzahl;

                foreach (JToken item in alleItems)
                {
                    string zeitsteuerungsname = DatenwertLesen(item, "name", "displayName");
                    string servicenummer = DatenwertLesen(item, "serviceNumber", "serviceCode", "extensionNumber");

                    // Rows without a service number are skipped because a double-click reads the
                    // selection from the second column.
                    if (string.IsNullOrWhiteSpace(servicenummer))
                        continue;

                    var zeile = new ListViewItem(zeitsteuerungsname);
                    zeile.SubItems.Add(servicenummer);   
                    listView1.Items.Add(zeile);
                }

                if (listView1.Columns.Count > 0)
                {
                    // Resizes every column to its content width, replacing the designer widths
                    // after each load.
                    listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
                }
            }
            catch (Exception ex)
            {
                // Any failure, including settings, network, token or JSON errors, ends up here and
                // is shown in a message box, not rethrown.
                ZeigeFehler("Die Zeitsteuerungen konnten nicht geladen werden.", ex);
            }
        }

        public void mehrzeitsteuerung()
        {
            zeitsteuerungenauslesen();
        }

        private void button1_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Reads the service number from the selected row's second column and passes it to the open
        /// Zeitsteuerung_kopieren window, choosing kopierenladen or bearbeitenladen by herkunft.
        /// This form closes only after a successful hand-off.
        /// </summary>
        private void listView1_DoubleClick(object sender, EventArgs e)
        {
            if (listView1.SelectedItems.Count == 0)
                return;

            if (listView1.SelectedItems[0].SubItems.Count < 2)
            {
                return;
            }

            string auswahl = listView1.SelectedItems[0].SubItems[1].Text.Trim();
            if (string.IsNullOrWhiteSpace(auswahl))
            {
                return;
            }

            // A missing or disposed target window leaves this form open, so the user can pick
            // again after opening that window.
            if (Zeitsteuerung_kopieren.Instance == null || Zeitsteuerung_kopieren.Instance.IsDisposed)
            {
                MessageBox.Show(
                    "Das Fenster „Zeitsteuerung kopieren“ ist nicht geöffnet.",
                    "Zielfenster nicht verfügbar",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            if (string.Equals(herkunft, "kopieren", StringComparison.OrdinalIgnoreCase))
            {
                Zeitsteuerung_kopieren.Instance.kopierenladen(auswahl);
                Close();
                return;
            }

            if (string.Equals(herkunft, "bearbeiten", StringComparison.OrdinalIgnoreCase))
            {
                Zeitsteuerung_kopieren.Instance.bearbeitenladen(auswahl);
                Close();
                return;
            }

            MessageBox.Show(
                "Die Herkunft wurde nicht gesetzt. Öffnen Sie die Auswahl über „Kopieren“ oder „Bearbeiten“.",
                "Auswahl nicht möglich",
                MessageBoxButtons.OK,
                MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Settings are validated first; if one is blank, the error is shown and nothing is loaded.
        /// </summary>
        private void zeitsteuerungauswahl_Load(object sender, EventArgs e)
        {
            try
            {
                EinstellungenPruefen();
            }
            catch (InvalidOperationException ex)
            {
                ZeigeFehler("Die Zeitsteuerungen konnten nicht geladen werden.", ex);
                return;
            }
            zeitsteuerungenauslesen();
        }

        /// <summary>
        /// Checks the instance fields, not the settings directly, so values assigned after
        /// construction are the ones validated.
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
        /// Shows only ex.Message, so the details ApiRequest puts into its message (API, status,
        /// URL, server body) reach the user, while inner exceptions do not.
        /// </summary>
        private static void ZeigeFehler(string text, Exception ex)
        {
            MessageBox.Show(
                text + Environment.NewLine + Environment.NewLine + ex.Message,
                "NFON-Fehler",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a top panel, a bottom panel holding button1 and a filling panel with a
        /// details-view list of two columns; the second column holds the service number that the
        /// double-click handler reads.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(zeitsteuerungauswahl));
            panel1 = new Panel();
            panel2 = new Panel();
            button1 = new Button();
            panel3 = new Panel();
            listView1 = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            panel2.SuspendLayout();
            panel3.SuspendLayout();
            SuspendLayout();

            panel1.Dock = DockStyle.Top;
            panel1.Location = new Point(0, 0);
            panel1.Margin = new Padding(4);
            panel1.Name = "panel1";
            panel1.Size = new Size(742, 53);
            panel1.TabIndex = 0;

            panel2.Controls.Add(button1);
            panel2.Dock = DockStyle.Bottom;
            panel2.Location = new Point(0, 399);
            panel2.Margin = new Padding(4);
            panel2.Name = "panel2";
            panel2.Size = new Size(742, 53);
            panel2.TabIndex = 1;

            button1.Location = new Point(588, 8);
            button1.Margin = new Padding(4);
            button1.Name = "button1";
            button1.Size = new Size(120, 39);
            button1.TabIndex = 0;
            button1.Text = "auswählen";
            button1.UseVisualStyleBackColor = true;
            button1.Click += new EventHandler(button1_Click);

            panel3.Controls.Add(listView1);
            panel3.Dock = DockStyle.Fill;
            panel3.Location = new Point(0, 53);
            panel3.Margin = new Padding(4);
            panel3.Name = "panel3";
            panel3.Size = new Size(742, 346);
            panel3.TabIndex = 2;

            listView1.Columns.AddRange(new ColumnHeader[] { columnHeader1, columnHeader2 });
            listView1.Dock = DockStyle.Fill;
            listView1.HideSelection = false;
            listView1.Location = new Point(0, 0);
            listView1.Margin = new Padding(4);
            listView1.Name = "listView1";
            listView1.Size = new Size(742, 346);
            listView1.TabIndex = 0;
            listView1.UseCompatibleStateImageBehavior = false;
            listView1.View = View.Details;
            listView1.DoubleClick += new EventHandler(listView1_DoubleClick);

            columnHeader1.Text = "Zeitsteuerung";
            columnHeader1.Width = 214;

            columnHeader2.Text = "Serviccenummer";
            columnHeader2.Width = 176;

            AutoScaleDimensions = new SizeF(7F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(742, 452);
            Controls.Add(panel3);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(4);
            Name = "zeitsteuerungauswahl";
            Text = "zeitsteuerungauswahl";
            Load += new EventHandler(zeitsteuerungauswahl_Load);
            panel2.ResumeLayout(false);
            panel3.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
