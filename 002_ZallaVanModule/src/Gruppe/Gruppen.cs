/*
 * Lists the group services of one tenant from a remote telephony configuration API, shows the
 * members, pickup flag and timeout settings of the group the user double-clicks, and writes
 * changes back with PUT and DELETE requests. Every request goes through ApiRequest, which picks
 * the API from the form of the key: keys starting with "x-api-" use a cached OAuth bearer token,
 * others get an HMAC-SHA1 signed header. ApiPfadErmitteln rewrites each relative path or href into
 * the tenant prefix of the active API, and AlleItemsLaden pages through list endpoints with
 * _offset and _pagesize. Timeout destinations are loaded on a worker thread into a hidden ListView
 * that keeps their hrefs, and the combo box shows "number||name||type" keys that are matched back
 * against it on save. The flag _gruppenWerdenGeladen stops gruppenauslesen from running twice at
 * once, and it and _pickupWirdProgrammgesteuertGeaendert both make the grid's pickup handler skip
 * saving.
 */
using Newtonsoft.Json;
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
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZallaVan.Module.Gruppe
{
    public class Gruppen : Form
    {
        /// <summary>
        /// Set by the constructor, so it refers to the most recently created form of this type.
        /// </summary>
        public static Gruppen instance;

        // Alle vorhandenen Variablen bleiben für bestehende Aufrufe im Programm erhalten.
        public string gesamtgruppen { get; set; }
        public string offset { get; set; }
        /// <summary>
        /// GruppenName and serviceNumber are overwritten for each listed group, so after
        /// gruppenauslesen they hold the last group that had a service number.
        /// </summary>
        public string GruppenName { get; set; }
        public string serviceNumber { get; set; }
        /// <summary>
        /// Service number of the group opened by double-click; the save, member and timeout actions
        /// all use it, and they refuse to run while it is blank.
        /// </summary>
        public string service { get; set; }
        /// <summary>
        /// Filled by pickupauslesen with the text "true" or "false".
        /// </summary>
        public string gppickUpGroup { get; set; }
        /// <summary>
        /// Filled by pickup with the text "true" or "false" for the opened group.
        /// </summary>
        public string pickupgruppe { get; set; }
        public string memberdisplayName { get; set; }
        public string memberextension { get; set; }
        public string timeoutdestinationname { get; set; }
        public string timeoutdestinationtype { get; set; }
        public string timeoutdestinationextension { get; set; }
        /// <summary>
        /// Href of the opened group's timeout destination, already rewritten by HrefFuerAktiveApi
        /// so it can be compared with the hrefs kept in listView1.
        /// </summary>
        public string destinationonTimeout { get; set; }

        /// <summary>
        /// Copied from the settings once, when the form is created; EinstellungenPruefen rejects
        /// blank values for the key, the secret and the tenant.
        /// </summary>
        public string ApiKey = Settings.Default.ApiKey;
        public string SecretKey = Settings.Default.SecretKey;
        public string KundenAnlage = Settings.Default.KundenAnlage;
        public string SKNummer = Settings.Default.SKNummer;

        /// <summary>
        /// Expression-bodied, so each access reads the current setting instead of a copy taken at
        /// construction.
        /// </summary>
        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;
        /// <summary>
        /// The legacy value differs from the new one only in letter case; it is both sent as the
        /// Content-Type header and placed in the signed string, so the two must stay identical.
        /// </summary>
        private const string AlterContentType = "application/Json";
        private const string NeuerContentType = "application/json";
        /// <summary>
        /// Page size sent as _pagesize; AlleItemsLaden also treats a page with fewer items than
        /// this as the last page.
        /// </summary>
        private const int PageSize = 100;

        /// <summary>
        /// Selects the API for every request. For example "x-api-abc" or "X-API-abc" selects the
        /// new API, while "abc", blank or null selects the legacy API.
        /// </summary>
        private bool IstNeueApi => !String.IsNullOrWhiteSpace(ApiKey) && ApiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);
        private string AktiverApiName => IstNeueApi ? "Neue Configuration API" : "Alte Portal-API";

        public string url = AlteApiBasisUrl;
        public string contenttype = AlterContentType;
        public string contentMd5 = "";
        public string Anlage = "";
        public string methodeget = "GET";
        public string methodeput = "PUT";
        public string methodepost = "POST";
        public string methodedel = "DELETE";
        /// <summary>
        /// URLerweiterung must be set before one of the MD5 methods is called;
        /// LegacySignaturVorbereiten then fills contentMd5, zeit and signatur from it.
        /// </summary>
        public string zeit = "";
        public string URLerweiterung = "";
        public string signatur = "";

        /// <summary>
        /// Bearer token cache for the new API; AccessTokenSicherstellen refills both fields and
        /// AccessTokenZuruecksetzen clears them.
        /// </summary>
        private string _accessToken = string.Empty;
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;
        /// <summary>
        /// One-shot guard: the first call of FormularInitialisieren sets it, so later Load events
        /// do nothing.
        /// </summary>
        private bool _formularInitialisiert;
        /// <summary>
        /// Set while gruppenauslesen runs; blocks re-entry into it and makes PickupAusGridSpeichern
        /// ignore grid changes.
        /// </summary>
        private bool _gruppenWerdenGeladen;
        /// <summary>
        /// Set by pickup while it writes chkPickup; PickupAusGridSpeichern returns early while it
        /// is set.
        /// </summary>
        private bool _pickupWirdProgrammgesteuertGeaendert;

        public Gruppen()
        {
            InitializeComponent();
            instance = this;
            // This setting is process-wide and applies to every later HttpWebRequest, including
            // the token request, not only to this form.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        private void Gruppen_Load(object sender, EventArgs e)
        {
            FormularInitialisieren(false);
        }

        /// <summary>
        /// Handler attached to Load in InitializeComponent; the timeout destinations are loaded
        /// only after the group list succeeded and only on the first Load.
        /// </summary>
        private async void Gruppen_Load_1(object sender, EventArgs e)
        {
            if (!FormularInitialisieren(false))
                return;

            // Runs the network calls on a pool thread; LoadAllTimeoutDestinations catches its own
            // errors and marshals all control updates back with Invoke.
            await Task.Run(() => LoadAllTimeoutDestinations());
        }

        /// <summary>
        /// Returns true only on the first successful run. The guard flag is set before the try, so
        /// a run that failed is not retried on a later call.
        /// </summary>
        private bool FormularInitialisieren(bool timeoutZieleImHintergrundLaden)
        {
            if (_formularInitialisiert)
                return false;

            _formularInitialisiert = true;

            try
            {
                // Throws for blank settings; the catch below turns that into a message box and a
                // false result.
                EinstellungenPruefen();

                panelMitgliederTop.Visible = false;
                panelOptionen.Visible = false;

                // Only the delete checkbox (column 0) and the pickup checkbox (column 3) stay
                // editable; name and service number are read-only.
                gridGruppen.Columns[0].ReadOnly = false;
                gridGruppen.Columns[1].ReadOnly = true;
                gridGruppen.Columns[2].ReadOnly = true;
                gridGruppen.Columns[3].ReadOnly = false;
                gridGruppen.SelectionMode = DataGridViewSelectionMode.FullRowSelect;

                // Runs synchronously on the UI thread and makes one extra GET per group for its
                // pickup flag.
                gruppenauslesen();

                if (timeoutZieleImHintergrundLaden)
                {
                    // Fire-and-forget; the task is not awaited, so the method returns before the
                    // destinations arrive.
                    Task.Run(() => LoadAllTimeoutDestinations());
                }

                return true;
            }
            catch (Exception ex)
            {
                ZeigeFehler("Das Gruppenmodul konnte nicht geladen werden.", ex);
                return false;
            }
        }

        /// <summary>
        /// Checks the tenant, then the key, then the secret, and throws for the first blank one.
        /// </summary>
        private void EinstellungenPruefen()
        {
            if (String.IsNullOrWhiteSpace(KundenAnlage))
            {
                throw new InvalidOperationException("In den Einstellungen fehlt die Kundenanlage.");
            }

            if (String.IsNullOrWhiteSpace(ApiKey))
            {
                throw new InvalidOperationException("In den Einstellungen fehlt der API-Key.");
            }

            if (String.IsNullOrWhiteSpace(SecretKey))
            {
                throw new InvalidOperationException("In den Einstellungen fehlt der Secret-Key.");
            }
        }

        /// <summary>
        /// MD5, MD5del, MD5post and MD5put only pick the HTTP method and body for
        /// LegacySignaturVorbereiten; a null body is signed as an empty one.
        /// </summary>
        public void MD5()
        {
            LegacySignaturVorbereiten("GET", String.Empty);
        }

        public void MD5del()
        {
            LegacySignaturVorbereiten("DELETE", String.Empty);
        }

        public void MD5post(string hashstring)
        {
            LegacySignaturVorbereiten("POST", hashstring ?? String.Empty);
        }

        public void MD5put(string hashstring)
        {
            LegacySignaturVorbereiten("PUT", hashstring ?? String.Empty);
        }

        /// <summary>
        /// Fills contentMd5, zeit and signatur using the same scheme as
        /// AlteApiAuthentifizierungSetzen, but signs the URLerweiterung field instead of a path
        /// that is passed in.
        /// </summary>
        private void LegacySignaturVorbereiten(string methode, string body)
        {
            contentMd5 = Md5Hex(body ?? String.Empty);
            // The "R" format yields an RFC 1123 date in GMT, the same form
            // AlteApiAuthentifizierungSetzen sends in its date header.
            zeit = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);

            // Lines are method, lowercase MD5 hex of the body, content type, date and resource
            // path, joined by "\n" with no trailing newline.
            string stringToSign = methode.ToUpperInvariant() + "\n"
                + contentMd5 + "\n"
                + AlterContentType + "\n"
                + zeit + "\n"
                + URLerweiterung;

            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? String.Empty)))
            {
                signatur = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(stringToSign)));
            }
        }

        /// <summary>
        /// The three wrappers allow one token retry; only ApiRequest's recursive call passes false.
        /// </summary>
        private string ApiGet(string resource)
        {
            return ApiRequest("GET", resource, null, true);
        }

        private string ApiPut(string resource, string json)
        {
            return ApiRequest("PUT", resource, json ?? String.Empty, true);
        }

        private string ApiDelete(string resource)
        {
            return ApiRequest("DELETE", resource, null, true);
        }

        /// <summary>
        /// Builds the full URL, authenticates for the active API, sends an optional UTF-8 body and
        /// returns the response text. A WebException becomes an Exception whose message lists API,
        /// method, status, URL and the server's error body; other exceptions, such as those thrown
        /// by AccessTokenSicherstellen itself, pass through unchanged.
        /// </summary>
        private string ApiRequest(string method, string resource, string body, bool tokenRetryErlaubt)
        {
            string apiPath = ApiPfadErmitteln(resource);
            // apiPath already starts with the tenant prefix, so only the host is prepended; a
            // trailing slash on the configured host is removed to avoid "//".
            string url = IstNeueApi
                ? NeueApiHost.TrimEnd('/') + apiPath
                : AlteApiBasisUrl.TrimEnd('/') + apiPath;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method.ToUpperInvariant();
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                request.UserAgent = "ZallaVan-Gruppen/1.0 (" + KundenAnlage + ")";

                // Only these methods send a body. For GET and DELETE the body is ignored, and the
                // legacy signature then hashes an empty string.
                bool hatBody = string.Equals(method, "PUT", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(method, "POST", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(method, "PATCH", StringComparison.OrdinalIgnoreCase);

                if (IstNeueApi)
                {
                    // May itself send a token request before this one is sent; it must run before
                    // the header is read from _accessToken.
                    AccessTokenSicherstellen();
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;

                    if (hatBody)
                    {
                        request.ContentType = NeuerContentType;
                    }
                }
                else
                {
                    // The legacy API signs apiPath, including any query, not the full URL.
                    AlteApiAuthentifizierungSetzen(request, method, apiPath, hatBody ? (body ?? String.Empty) : String.Empty);
                }

                if (hatBody)
                {
                    byte[] payload = Encoding.UTF8.GetBytes(body ?? String.Empty);
                    // ContentLength is the byte count, not the character count: "ü" is one
                    // character but two UTF-8 bytes.
                    request.ContentLength = payload.Length;

                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(payload, 0, payload.Length);
                    }
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return AntwortLesen(response);
                }
            }
            catch (WebException webException)
            {
                HttpWebResponse response = webException.Response as HttpWebResponse;
                var status = response?.StatusCode;

                // A 401 from the new API clears the cached token and retries once with
                // tokenRetryErlaubt false, so a second 401 is reported instead of looping.
                if (IstNeueApi && tokenRetryErlaubt && status == HttpStatusCode.Unauthorized)
                {
                    // Closing the error response releases its connection before the retry opens a
                    // new one.
                    if (response != null)
                        response.Close();

                    AccessTokenZuruecksetzen();
                    return ApiRequest(method, resource, body, false);
                }

                string fehlertext = response != null ? AntwortLesenUndSchliessen(response) : String.Empty;
                // With a response, status 404 gives "404 NotFound"; without one, for example on a
                // timeout, the WebException status name is used instead.
                string status_string = status != null ? ((int)status.Value) + " " + status.Value : webException.Status.ToString();
                throw new Exception("NFON-Aufruf fehlgeschlagen." + Environment.NewLine +
                                    "API: " + AktiverApiName + Environment.NewLine +
                                    "Methode: " + method.ToUpperInvariant() + Environment.NewLine +
                                    "HTTP: " + status_string + Environment.NewLine +
                                    "URL:" + Environment.NewLine + url +
                                    Environment.NewLine + Environment.NewLine +
                                    fehlertext,
                                    webException);
            }
        }

        /// <summary>
        /// Sets Content-Type, Accept, the Content-MD5 and date headers, and an Authorization header
        /// that carries the API key and the Base64 HMAC-SHA1 signature joined by a colon.
        /// </summary>
        private void AlteApiAuthentifizierungSetzen(HttpWebRequest request, string method, string apiPath, string body)
        {
            string datum = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
            // The hash is of the UTF-8 body, and the same hex string goes into both the header and
            // the signed string, so the two agree.
            string md5 = Md5Hex(body ?? String.Empty);

            request.ContentType = AlterContentType;
            request.Accept = "*/*";
            request.Headers.Add("Content-MD5", md5);

            string stringToSign = method.ToUpperInvariant() + "\n"
                + md5 + "\n"
                + AlterContentType + "\n"
                + datum + "\n"
                + apiPath;

            string signatur;
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? String.Empty)))
            {
                signatur = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(stringToSign)));
            }

            request.Headers.Add("x-nfon-date", datum);
            request.Headers[HttpRequestHeader.Authorization] = "NFON-API " + ApiKey + ":" + signatur;
        }

        /// <summary>
        /// Uses the client-credentials grant: key and secret go in a Basic header, and the form
        /// body holds only grant_type.
        /// </summary>
        private void AccessTokenSicherstellen()
        {
            // A non-blank token is reused until its stored expiry time passes.
            if (!String.IsNullOrWhiteSpace(_accessToken) && DateTime.UtcNow < _accessTokenGueltigBisUtc)
                return;

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(OAuthTokenUrl);
            request.Method = "POST";
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            request.UserAgent = "ZallaVan-Gruppen/1.0 (" + KundenAnlage + ")";
            request.ContentType = "application/x-www-form-urlencoded";

            string credentials = ApiKey + ":" + SecretKey;
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));

            byte[] payload = Encoding.UTF8.GetBytes("grant_type=client_credentials");
            request.ContentLength = payload.Length;

            try
            {
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(payload, 0, payload.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    string antwort = AntwortLesen(response);
                    JObject token = JObject.Parse(antwort);
                    _accessToken = token.Value<string>("access_token") ?? String.Empty;

                    // A missing expires_in counts as 300 seconds.
                    int expiresIn = token.Value<int?>("expires_in") ?? 300;
                    // This throw is not a WebException, so the catch below does not handle it and
                    // the caller receives it unchanged.
                    if (String.IsNullOrWhiteSpace(_accessToken))
                    {
                        throw new Exception("NFON hat keinen Access-Token geliefert." + Environment.NewLine + Environment.NewLine + antwort);
                    }

                    // Kleiner Sicherheitsabstand, damit der Token nicht kurz vor Ablauf verwendet wird.
                    _accessTokenGueltigBisUtc = DateTime.UtcNow.AddSeconds(Math.Max(30, expiresIn - 60));
                }
            }
            catch (WebException webException)
            {
                HttpWebResponse response = webException.Response as HttpWebResponse;
                string fehlertext = response != null ? AntwortLesenUndSchliessen(response) : String.Empty;
                throw new Exception("Die OAuth-Anmeldung bei NFON ist fehlgeschlagen." + Environment.NewLine +
                                    "Token-URL:" + Environment.NewLine + OAuthTokenUrl + Environment.NewLine + Environment.NewLine + fehlertext,
                                    webException);
            }
        }

        /// <summary>
        /// Makes the next AccessTokenSicherstellen call request a new token.
        /// </summary>
        private void AccessTokenZuruecksetzen()
        {
            _accessToken = String.Empty;
            _accessTokenGueltigBisUtc = DateTime.MinValue;
        }

        /// <summary>
        /// Wandelt Pfade und Hrefs in eine zur aktiven API passende Ressource um.
        /// </summary>
        private string ApiPfadErmitteln(string resource)
        {
            // Examples with tenant T1 on the new API: "/targets/group-services" gives
            // "/configuration/v1/tenants/T1/targets/group-services", and
            // "/api/customers/X/targets/a" gives "/configuration/v1/tenants/T1/targets/a". On the
            // legacy API, "targets/a" gives "/api/customers/T1/targets/a".
            string pfadUndQuery = PfadAusUrlErmitteln(resource);
            string neueBasis = "/configuration/v1/tenants/" + Uri.EscapeDataString(KundenAnlage);
            string alteBasis = "/api/customers/" + Uri.EscapeDataString(KundenAnlage);

            if (IstNeueApi)
            {
                // A path that already has the active prefix is returned unchanged, keeping
                // whatever tenant it names.
                if (pfadUndQuery.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                    return pfadUndQuery;

                // A path with the other API's prefix gets its tenant segment replaced by the
                // configured tenant.
                if (pfadUndQuery.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                    return TenantPraefixErsetzen(pfadUndQuery, "/api/customers/", neueBasis);

                return neueBasis + ResourceNormalisieren(pfadUndQuery);
            }

            if (pfadUndQuery.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                return pfadUndQuery;

            if (pfadUndQuery.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                return TenantPraefixErsetzen(pfadUndQuery, "/configuration/v1/tenants/", alteBasis);

            return alteBasis + ResourceNormalisieren(pfadUndQuery);
        }

        /// <summary>
        /// Drops the root and the tenant segment and keeps the rest. Example:
        /// "/api/customers/K1/targets/x?a=1" gives zielPraefix + "/targets/x?a=1";
        /// "/api/customers/K1?a=1" gives zielPraefix + "?a=1"; "/api/customers/K1" gives
        /// zielPraefix alone.
        /// </summary>
        private static string TenantPraefixErsetzen(string kompletterPfad, string quellWurzel, string zielPraefix)
        {
            int tenantStart = quellWurzel.Length;
            int restStart = kompletterPfad.IndexOf('/', tenantStart);
            if (restStart < 0)
            {
                int query = kompletterPfad.IndexOf('?', tenantStart);
                return query < 0 ? zielPraefix : zielPraefix + kompletterPfad.Substring(query);
            }

            return zielPraefix + kompletterPfad.Substring(restStart);
        }

        /// <summary>
        /// Absolute http or https URLs are reduced to path and query, so hrefs from either host map
        /// to a resource. Other input, including a rooted path that the runtime parses as a file
        /// URI, is only trimmed.
        /// </summary>
        private static string PfadAusUrlErmitteln(string resource)
        {
            if (String.IsNullOrWhiteSpace(resource))
                return String.Empty;

            string wert = resource.Trim();
            Uri uri;

            if (Uri.TryCreate(wert, UriKind.Absolute, out uri) && uri.Scheme.StartsWith("http"))
            {
                return uri.PathAndQuery;
            }

            return wert;
        }

        private static string ResourceNormalisieren(string resource)
        {
            if (String.IsNullOrWhiteSpace(resource))
                return String.Empty;

            // Blank input gives an empty string, so ApiPfadErmitteln returns just the tenant
            // prefix.
            return resource.StartsWith("/") ? resource : "/" + resource;
        }

        /// <summary>
        /// Blank stays blank here, because ApiPfadErmitteln would turn it into the bare tenant
        /// prefix and make a missing href look like a real one.
        /// </summary>
        private string HrefFuerAktiveApi(string href)
        {
            if (String.IsNullOrWhiteSpace(href))
                return String.Empty;

            return ApiPfadErmitteln(href);
        }

        /// <summary>
        /// Decodes as UTF-8 whatever charset the response declares; it disposes the stream but not
        /// the response.
        /// </summary>
        private static string AntwortLesen(HttpWebResponse response)
        {
            if (response == null)
                return String.Empty;

            Stream stream = response.GetResponseStream();
            if (stream == null)
                return String.Empty;

            using (stream)
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Used in the catch blocks, where no using statement owns the error response, so this
        /// method disposes it.
        /// </summary>
        private static string AntwortLesenUndSchliessen(HttpWebResponse response)
        {
            if (response == null)
                return String.Empty;

            using (response)
            {
                return AntwortLesen(response);
            }
        }

        /// <summary>
        /// Returns 32 lowercase hex digits, two per byte: the byte 0x0A becomes "0a".
        /// </summary>
        private static string Md5Hex(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? String.Empty);
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hashBytes = md5.ComputeHash(bytes);
                StringBuilder builder = new StringBuilder();
                foreach (byte b in hashBytes)
                {
                    builder.Append(b.ToString("x2"));
                }
                return builder.ToString();
            }
        }

        /// <summary>
        /// Always returns an object: an empty body or a scalar gives an empty object, and a bare
        /// array is wrapped with "total" set to its length, so AlleItemsLaden reads it as one
        /// complete page.
        /// </summary>
        private JObject ApiGetObject(string resource)
        {
            string antwort = ApiGet(resource);

            if (String.IsNullOrWhiteSpace(antwort))
                return new JObject();

            JToken token = JToken.Parse(antwort);
            JObject objekt = token as JObject;
            if (objekt != null)
                return objekt;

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
        /// Requests pages until one is empty, the running offset reaches the reported total, or a
        /// page is shorter than PageSize. Example with total 250: pages of 100, 100 and 50 bring
        /// the offset to 100, 200 and 250, and the loop stops. Without a total, the short page of
        /// 50 ends it; if exactly 100 items exist, a further request returns an empty page.
        /// </summary>
        private List<JToken> AlleItemsLaden(string resource)
        {
            List<JToken> ergebnis = new List<JToken>();
            int offsetAktuell = 0;

            while (true)
            {
                string mitParametern = QueryParameterSetzen(resource, "_offset", offsetAktuell.ToString(CultureInfo.InvariantCulture));
                mitParametern = QueryParameterSetzen(mitParametern, "_pagesize", PageSize.ToString(CultureInfo.InvariantCulture));

                JObject root = ApiGetObject(mitParametern);
                JArray items = ItemsErmitteln(root);

                foreach (JToken item in items)
                {
                    // Cloned so the stored items no longer hang off the page object they came
                    // from.
                    ergebnis.Add(item.DeepClone());
                }

                // Falls back from "total" to "count"; with neither, 0 disables the total check and
                // only the other two conditions end the loop.
                int total = root.Value<int?>("total") ?? root.Value<int?>("count") ?? 0;

                if (items.Count == 0)
                {
                    break;
                }

                offsetAktuell += items.Count;

                if (total > 0 && offsetAktuell >= total)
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
        /// Removes any existing parameter with the same name (ignoring case) and appends the new
        /// one at the end. Example: "/x?_offset=0&amp;a=1" with _offset=100 gives
        /// "/x?a=1&amp;_offset=100"; a path without a query gains "?".
        /// </summary>
        private static string QueryParameterSetzen(string resource, string name, string value)
        {
            string basis = resource ?? String.Empty;
            int queryStart = basis.IndexOf('?');
            string pfad = queryStart >= 0 ? basis.Substring(0, queryStart) : basis;
            string query = queryStart >= 0 ? basis.Substring(queryStart + 1) : String.Empty;

            List<string> parameter = query
                .Split(new char[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(x => !x.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                .ToList();

            parameter.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value));
            return pfad + "?" + String.Join("&", parameter);
        }

        private static JArray ItemsErmitteln(JObject root)
        {
            if (root == null)
                return new JArray();

            // The first of "items", "results" and "data" that is a JSON array wins; anything else
            // gives an empty array.
            return root["items"] as JArray
                ?? root["results"] as JArray
                ?? root["data"] as JArray
                ?? new JArray();
        }

        /// <summary>
        /// All given names are first tried as top-level properties, case-insensitively, skipping
        /// null and blank values; only then are the same names looked up in a "data" array of
        /// name/value pairs. Example: {"data":[{"name":"pickUpGroup","value":true}]} gives "True".
        /// </summary>
        private static string DatenwertLesen(JToken item, params string[] feldnamen)
        {
            if (item == null || feldnamen == null)
                return String.Empty;

            foreach (string feldname in feldnamen)
            {
                JProperty property = item.Children<JProperty>()
                    .FirstOrDefault(x => String.Equals(x.Name, feldname, StringComparison.OrdinalIgnoreCase));

                if (property != null && property.Value != null && property.Value.Type != JTokenType.Null)
                {
                    string wert = property.Value.ToString();
                    if (!String.IsNullOrWhiteSpace(wert))
                        return wert;
                }
            }

            // Format der alten API: "data": [ { "name": "...", "value": "..." } ]
            JArray daten = item["data"] as JArray;
            if (daten == null)
                return String.Empty;

            foreach (string feldname in feldnamen)
            {
                JToken treffer = daten.FirstOrDefault(x => String.Equals(x.Value<string>("name"), feldname, StringComparison.OrdinalIgnoreCase));
                string wert = treffer?["value"]?.ToString();
                if (!String.IsNullOrWhiteSpace(wert))
                    return wert;
            }

            return String.Empty;
        }

        /// <summary>
        /// Returns the href of the first "links" entry whose rel matches, ignoring case, or an
        /// empty string.
        /// </summary>
        private static string LinkLesen(JToken item, string relation)
        {
            JArray links = item?["links"] as JArray;
            if (links == null)
                return String.Empty;

            JToken treffer = links.FirstOrDefault(x => String.Equals(x.Value<string>("rel"), relation, StringComparison.OrdinalIgnoreCase));
            return treffer?["href"]?.ToString() ?? String.Empty;
        }

        /// <summary>
        /// "true" and "True" give true; "1", "yes", blank or null give false.
        /// </summary>
        private static bool BooleanLesen(string value)
        {
            bool ergebnis;
            return Boolean.TryParse(value, out ergebnis) && ergebnis;
        }

        /// <summary>
        /// Rebuilds the group grid from scratch. Groups without a service number are skipped, but
        /// gesamtgruppen still counts them.
        /// </summary>
        public void gruppenauslesen()
        {
            if (_gruppenWerdenGeladen)
                return;

            try
            {
                _gruppenWerdenGeladen = true;
                // The flag is set before the rows are cleared and added, so PickupAusGridSpeichern
                // ignores those changes.
                gridGruppen.Rows.Clear();

                List<JToken> items = AlleItemsLaden("/targets/group-services");
                gesamtgruppen = items.Count.ToString(CultureInfo.InvariantCulture);

                foreach (JToken item in items)
                {
                    string name = DatenwertLesen(item, "name", "displayName");
                    string code = DatenwertLesen(item, "serviceNumber", "extensionNumber", "serviceCode");
                    if (String.IsNullOrWhiteSpace(code))
                        continue;

                    GruppenName = name;
                    serviceNumber = code;

                    // One extra GET per group, so 50 groups cost one list page plus 50 detail
                    // requests.
                    bool pickup = PickupStatusLesen(code);
                    // Cell order matches the grid columns: delete flag, name, service number,
                    // pickup.
                    gridGruppen.Rows.Add(false, name, code, pickup);
                }
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Gruppen konnten nicht geladen werden.", ex);
            }
            finally
            {
                // Cleared even after an error, or the grid could never be loaded again.
                _gruppenWerdenGeladen = false;
            }
        }

        /// <summary>
        /// Reloads the whole list; paging happens inside AlleItemsLaden.
        /// </summary>
        public void MehrGruppen()
        {
            gruppenauslesen();
        }

        public void pickupauslesen(string code)
        {
            gppickUpGroup = PickupStatusLesen(code).ToString().ToLowerInvariant();
        }

        /// <summary>
        /// Reads pickUpGroup from the group's detail resource; a null code is sent as empty, and
        /// the code is trimmed and URL-escaped.
        /// </summary>
        private bool PickupStatusLesen(string code)
        {
            JObject item = ApiGetObject("/targets/group-services/" + Uri.EscapeDataString((code ?? String.Empty).Trim()));
            string wert = DatenwertLesen(item, "pickUpGroup");

            return BooleanLesen(wert);
        }

        private void gridGruppen_DoubleClick(object sender, EventArgs e)
        {
            AusgewaehlteGruppeOeffnen();
        }

        private void gridGruppen_DoubleClick_1(object sender, EventArgs e)
        {
            AusgewaehlteGruppeOeffnen();
        }

        private void AusgewaehlteGruppeOeffnen()
        {
            if (gridGruppen.SelectedRows.Count == 0)
                return;

            // Column 2 holds the service number that all later calls use.
            object code = gridGruppen.SelectedRows[0].Cells[2].Value;
            if (code == null)
                return;

            service = code.ToString().Trim();
            if (String.IsNullOrWhiteSpace(service))
                return;

            panelMitgliederTop.Visible = true;
            panelOptionen.Visible = true;

            gridMitglieder.Rows.Clear();
            // Pickup and timeout share one try, so a failure in pickup skips timeout; members
            // stays outside it and has its own catch, so members still load.
            try
            {
                pickup(service);
                // Needs listView1 to be filled already; before the background load finishes, no
                // destination matches and the combo box stays empty.
                timeout(service);
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Gruppeneinstellungen konnten nicht geladen werden.", ex);
            }
            members(service);
        }

        /// <summary>
        /// Skips members without an extension number; memberdisplayName and memberextension end up
        /// holding the last member read.
        /// </summary>
        public void members(string gruppenService)
        {
            try
            {
                gridMitglieder.Rows.Clear();

                List<JToken> items = AlleItemsLaden("/targets/group-services/" + Uri.EscapeDataString((gruppenService ?? String.Empty).Trim()) + "/members");

                foreach (JToken item in items)
                {
                    memberdisplayName = DatenwertLesen(item, "displayName", "name");
                    memberextension = DatenwertLesen(item, "extensionNumber", "extension");

                    if (String.IsNullOrWhiteSpace(memberextension))
                        continue;

                    // Cell order: extension, name, delete checkbox unchecked.
                    gridMitglieder.Rows.Add(memberextension, memberdisplayName, false);
                }
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Gruppenmitglieder konnten nicht geladen werden.", ex);
            }
        }

        /// <summary>
        /// Both parameters are ignored; it reloads all members of the current service.
        /// </summary>
        public void mehrmembers(string memberOffset, string gesamtmembers)
        {
            members(service);
        }

        /// <summary>
        /// Lädt alle zulässigen Timeout-Ziele.
        /// </summary>
        public void LoadAllTimeoutDestinations()
        {
            try
            {
                // Runs on the calling thread, which is a pool thread when started from Load; only
                // the control updates are marshalled.
                List<JToken> ziele = AlleItemsLaden("/targets/group-services/available-destinations-on-timeout");

                Action aktualisieren = new Action(
                    () =>
                    {
                        cmbZiel.Items.Clear();
                        listView1.Items.Clear();
                        foreach (JToken item in ziele)
                        {
                        // Takes a top-level "href" first and falls back to the "self" link.
                        string href = item["href"]?.ToString() ?? LinkLesen(item, "self");
                        string name = DatenwertLesen(item, "name", "displayName");
                        string nummer = DatenwertLesen(item, "extensionNumber", "serviceNumber", "serviceCode");
                        string typ = DatenwertLesen(item, "type");
                        href = HrefFuerAktiveApi(href);

                        // The "||"-joined key shown in the combo box; AusgewaehltenHrefErmitteln
                        // splits it again to find the href.
                        string anzeige = nummer + "||" + name + "||" + typ;
                        cmbZiel.Items.Add(anzeige);

                        // Hidden list columns are number, name, type and href; two destinations
                        // with the same first three share a key, and the first one is used on
                        // save.
                        ListViewItem listItem = new ListViewItem(nummer);
                        listItem.SubItems.Add(name);
                        listItem.SubItems.Add(typ);
                        listItem.SubItems.Add(href);
                        listView1.Items.Add(listItem);
                        }
                    });

                if (this.InvokeRequired)
                {
                    // Invoke blocks the worker until the UI thread has rebuilt both lists.
                    this.Invoke(aktualisieren);
                }
                else
                {
                    aktualisieren();
                }
            }
            catch (Exception ex)
            {
                // A form closed meanwhile has nothing left to show the error on.
                if (this.IsDisposed)
                    return;

                // The error box is also shown on the UI thread.
                Action fehlerAnzeigen = new Action(() => ZeigeFehler("Die verfügbaren Timeout-Ziele konnten nicht geladen werden.", ex));

                if (this.InvokeRequired)
                    this.Invoke(fehlerAnzeigen);
                else
                    fehlerAnzeigen();
            }
        }

        /// <summary>
        /// Both parameters are ignored; it reloads the full destination list.
        /// </summary>
        public void mehravailable(string zielOffset, string gesamtavailable)
        {
            LoadAllTimeoutDestinations();
        }

        public void pickup(string gruppenService)
        {
            try
            {
                bool pickup = PickupStatusLesen(gruppenService);
                pickupgruppe = pickup.ToString().ToLowerInvariant();

                // Raised only around the checkbox write and lowered in finally, also when the GET
                // throws.
                _pickupWirdProgrammgesteuertGeaendert = true;
                chkPickup.Checked = pickup;
            }
            finally
            {
                _pickupWirdProgrammgesteuertGeaendert = false;
            }
        }

        /// <summary>
        /// Reads the delay and destination link from the group's timeout resource and selects the
        /// matching combo entry; exceptions pass to the caller.
        /// </summary>
        public void timeout(string gruppenService)
        {
            JObject timeout = ApiGetObject("/targets/group-services/" + Uri.EscapeDataString((gruppenService ?? String.Empty).Trim()) + "/timeout");

            destinationonTimeout = LinkLesen(timeout, "destinationOnTimeout");
            destinationonTimeout = HrefFuerAktiveApi(destinationonTimeout);
            txtTimeout.Text = DatenwertLesen(timeout, "timeoutDelay");

            // A blank delay is shown as "0", which also skips the destination lookup below.
            if (String.IsNullOrWhiteSpace(txtTimeout.Text))
                txtTimeout.Text = "0";

            // Cleared first, so a destination shown for the previously opened group never remains.
            cmbZiel.SelectedIndex = -1;
            cmbZiel.Text = String.Empty;

            if (txtTimeout.Text == "0" || String.IsNullOrWhiteSpace(destinationonTimeout))
                return;

            foreach (ListViewItem item in listView1.Items)
            {
                if (item.SubItems.Count < 4)
                    continue;

                // Vorhandene Items werden vor dem Vergleich ebenfalls an die aktive API angepasst.
                string href = HrefFuerAktiveApi(item.SubItems[3].Text);
                if (!String.Equals(href, destinationonTimeout, StringComparison.OrdinalIgnoreCase))
                    continue;

                string nummer = item.SubItems[0].Text;
                string name = item.SubItems[1].Text;
                string typ = item.SubItems[2].Text;

                cmbZiel.Text = nummer + "||" + name + "||" + typ;
                break;
            }
        }

        /// <summary>
        /// Sends the JSON as-is in a PUT to the group's own resource.
        /// </summary>
        public void Pickupschreiben(string Json, string code)
        {
            ApiPut("/targets/group-services/" + Uri.EscapeDataString((code ?? String.Empty).Trim()), Json ?? String.Empty);
        }

        private void PickupSpeichern(string gruppenService, bool aktiviert)
        {
            // Uses the same name/value "data" form that DatenwertLesen reads, with a JSON boolean
            // value.
            JObject body = new JObject
            {
                ["data"] = new JArray
                {
                    new JObject
                    {
                        ["name"] = "pickUpGroup",
                        ["value"] = aktiviert
                    }
                }
            };

            Pickupschreiben(body.ToString(Formatting.None), gruppenService);
        }
        private void gridGruppen_CellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            PickupAusGridSpeichern(e);
        }

        private void gridGruppen_CellValueChanged_1(object sender, DataGridViewCellEventArgs e)
        {
            PickupAusGridSpeichern(e);
        }

        /// <summary>
        /// Saves one group's pickup flag as soon as its checkbox changes; the dirty-state handler
        /// commits the edit so this runs on each click.
        /// </summary>
        private void PickupAusGridSpeichern(DataGridViewCellEventArgs e)
        {
            if (_gruppenWerdenGeladen || _pickupWirdProgrammgesteuertGeaendert)
                return;

            // Only the pickup column counts; a row index of -1 is the header.
            if (e.ColumnIndex != 3 || e.RowIndex < 0)
                return;

            DataGridViewRow zeile = gridGruppen.Rows[e.RowIndex];
            if (zeile.IsNewRow)
                return;

            // A null cell counts as false.
            bool pickup = Convert.ToBoolean(zeile.Cells[3].Value ?? false);
            string code = zeile.Cells[2].Value?.ToString() ?? String.Empty;

            if (String.IsNullOrWhiteSpace(code))
                return;

            try
            {
                PickupSpeichern(code, pickup);
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Pickup-Einstellung konnte nicht gespeichert werden.", ex);
            }
        }

        /// <summary>
        /// Saves the pickup flag, then the timeout delay and, for a positive delay, the destination
        /// link, and then reloads the group list.
        /// </summary>
        private void btnSpeichern_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrWhiteSpace(service))
            {
                MessageBox.Show(
                    "Bitte zuerst eine Gruppe auswählen.",
                    "Gruppe speichern",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            try
            {
                // Pickup is written before the timeout text is checked, so a rejected timeout
                // still leaves the pickup change saved.
                PickupSpeichern(service, chkPickup.Checked);

                int timeout;
                // Needs a non-negative integer: "20" and "0" pass, "-5" and "abc" show a warning.
                if (!Int32.TryParse(txtTimeout.Text, out timeout) || timeout < 0)
                {
                    MessageBox.Show(
                        "Bitte einen gültigen Timeout-Wert eingeben.",
                        "Ungültiger Timeout",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning);
                    return;
                }

                JObject body = new JObject
                {
                    ["data"] = new JArray
                    {
                        new JObject
                        {
                            ["name"] = "timeoutDelay",
                            ["value"] = timeout
                        }
                    }
                };

                // A delay of 0 is sent without links; any positive delay requires a destination
                // found in the hidden list.
                if (timeout > 0)
                {
                    string href = AusgewaehltenHrefErmitteln();
                    if (String.IsNullOrWhiteSpace(href))
                    {
                        MessageBox.Show(
                            "Bitte ein gültiges Timeout-Ziel auswählen.",
                            "Timeout-Ziel fehlt",
                            MessageBoxButtons.OK,
                            MessageBoxIcon.Warning);
                        return;
                    }

                    body["links"] = new JArray
                    {
                        new JObject
                        {
                            ["rel"] = "destinationOnTimeout",
                            ["href"] = HrefFuerAktiveApi(href)
                        }
                    };
                }

                // Dropdown choice, delay and link go out in one PUT to the group's timeout
                // resource.
                ApiPut("/targets/group-services/" + Uri.EscapeDataString(service.Trim()) + "/timeout", body.ToString(Formatting.None));

                panelMitgliederTop.Visible = false;
                panelOptionen.Visible = false;
                gridMitglieder.Rows.Clear();
                // Also re-reads every group's pickup flag, since gruppenauslesen fetches each one
                // again.
                gruppenauslesen();

                MessageBox.Show(
                    "Die Gruppeneinstellungen wurden gespeichert.",
                    "Gespeichert",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Gruppeneinstellungen konnten nicht gespeichert werden.", ex);
            }
        }

        /// <summary>
        /// Maps the combo text back to an href. Example: "200||Sales||QUEUE" splits into three
        /// parts that must all match a hidden row, ignoring case; fewer than three parts give an
        /// empty string.
        /// </summary>
        private string AusgewaehltenHrefErmitteln()
        {
            // SelectedItem wins over typed text, so a typed key only counts when nothing is
            // selected.
            string anzeige = cmbZiel.SelectedItem?.ToString() ?? cmbZiel.Text ?? String.Empty;
            if (String.IsNullOrWhiteSpace(anzeige))
                return String.Empty;

            string[] teile = anzeige.Split(new string[] { "||" }, StringSplitOptions.None);
            if (teile.Length < 3)
                return String.Empty;

            string nummer = teile[0];
            string name = teile[1];
            string typ = teile[2];

            foreach (ListViewItem item in listView1.Items)
            {
                if (item.SubItems.Count < 4)
                    continue;

                if (String.Equals(item.SubItems[0].Text, nummer, StringComparison.OrdinalIgnoreCase)
                    && String.Equals(item.SubItems[1].Text, name, StringComparison.OrdinalIgnoreCase)
                    && String.Equals(item.SubItems[2].Text, typ, StringComparison.OrdinalIgnoreCase))
                {
                    return item.SubItems[3].Text;
                }
            }

            return String.Empty;
        }

        /// <summary>
        /// Sends one DELETE per checked member row, counts successes and failures without showing
        /// individual errors, then reloads the member list.
        /// </summary>
        private void btnMitgliederRemove_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrWhiteSpace(service))
            {
                MessageBox.Show(
                    "Bitte zuerst eine Gruppe auswählen.",
                    "Mitglieder entfernen",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Information);
                return;
            }

            int erfolgreich = 0;
            int fehlgeschlagen = 0;

            foreach (DataGridViewRow row in gridMitglieder.Rows)
            {
                if (row.IsNewRow)
                    continue;

                // Column 2 is the delete checkbox; a null value counts as unchecked.
                bool ausgewaehlt = row.Cells.Count > 2 && Convert.ToBoolean(row.Cells[2].Value ?? false);
                if (!ausgewaehlt)
                    continue;

                string nebenstelle = row.Cells[0].Value?.ToString() ?? String.Empty;
                if (String.IsNullOrWhiteSpace(nebenstelle))
                    continue;

                try
                {
                    ApiDelete("/targets/group-services/" + Uri.EscapeDataString(service.Trim()) + "/members/" + Uri.EscapeDataString(nebenstelle.Trim()));
                    erfolgreich++;
                }
                catch
                {
                    fehlgeschlagen++;
                }
            }

            members(service);
            MessageBox.Show(
                "Entfernt: " + erfolgreich + Environment.NewLine +
                "Fehlgeschlagen: " + fehlgeschlagen,
                "Mitglieder entfernen",
                MessageBoxButtons.OK,
                fehlgeschlagen == 0 ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        private void gridGruppen_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // Damit die Checkbox-Änderung sofort CellValueChanged auslöst.
            if (gridGruppen.IsCurrentCellDirty)
            {
                gridGruppen.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        private void btnMitgliederAdd_Click(object sender, EventArgs e)
        {
            // Opens the add-member dialog modally with the current service number.
            mitglieder form = new mitglieder
            {
                service = this.service
            };

            form.ShowDialog();
        }

        private void btnNeueGruppe_Click(object sender, EventArgs e)
        {
            Gruppenerstellen gruppenerstellen = new Gruppenerstellen();
            gruppenerstellen.ShowDialog();
        }

        private void label4_Click(object sender, EventArgs e) { }
        private void button1_Click(object sender, EventArgs e) { }
        private void button2_Click(object sender, EventArgs e) { }
        private void button3_Click(object sender, EventArgs e) { }
        private void gridGruppen_CellContentClick(object sender, DataGridViewCellEventArgs e) { }
        private void panelMitgliederTop_Paint(object sender, PaintEventArgs e) { }

        /// <summary>
        /// Shows only the exception's Message; ApiRequest puts the status, URL and server body into
        /// that message, so they are shown too.
        /// </summary>
        private static void ZeigeFehler(string text, Exception ex)
        {
            MessageBox.Show(
                text + Environment.NewLine + Environment.NewLine + ex.Message,
                "NFON-Fehler",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }

        private IContainer components = null;

        private Panel panelHeader;
        private Label lblHeader;
        private Button btnNeueGruppe;
        private Panel panelGruppen;
        private DataGridView gridGruppen;
        private Panel panelMitgliederTop;
        private Button btnMitgliederAdd;
        private Button btnMitgliederRemove;
        private Label lblMitglieder;
        private DataGridView gridMitglieder;
        private Panel panelOptionen;
        private Label lblOptionen;
        private CheckBox chkPickup;
        private Label lblTimeout;
        private TextBox txtTimeout;
        private Label lblZiel;
        private ComboBox cmbZiel;
        private Button btnSpeichern;
        private ListView listView1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        /// <summary>
        /// gridGruppen columns are delete, name, service number and pickup (indices 0 to 3);
        /// gridMitglieder columns are extension, name and delete (0 to 2).
        /// </summary>
        private DataGridViewCheckBoxColumn Column1;
        /// <summary>
        /// Inside this class, this.Name refers to this column field, which hides the form's
        /// inherited Name property.
        /// </summary>
        private DataGridViewTextBoxColumn Name;
        private DataGridViewTextBoxColumn Column3;
        private DataGridViewCheckBoxColumn Column4;
        private DataGridViewTextBoxColumn Column5;
        private DataGridViewTextBoxColumn Column6;
        private DataGridViewCheckBoxColumn Column2;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires Load, CellValueChanged and DoubleClick to the handlers
        /// ending in _1. Docked controls are laid out in reverse order of adding, so the header
        /// sits on top, followed by the group panel, the member toolbar and member grid, and
        /// panelOptionen fills the rest; listView1 starts hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.panelHeader = new Panel();
            this.btnNeueGruppe = new Button();
            this.lblHeader = new Label();
            this.gridGruppen = new DataGridView();
            this.Column1 = new DataGridViewCheckBoxColumn();
            this.Name = new DataGridViewTextBoxColumn();
            this.Column3 = new DataGridViewTextBoxColumn();
            this.Column4 = new DataGridViewCheckBoxColumn();
            this.gridMitglieder = new DataGridView();
            this.Column5 = new DataGridViewTextBoxColumn();
            this.Column6 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewCheckBoxColumn();
            this.panelGruppen = new Panel();
            this.panelMitgliederTop = new Panel();
            this.btnMitgliederAdd = new Button();
            this.btnMitgliederRemove = new Button();
            this.lblMitglieder = new Label();
            this.panelOptionen = new Panel();
            this.listView1 = new ListView();
            this.columnHeader1 = new ColumnHeader();
            this.columnHeader2 = new ColumnHeader();
            this.columnHeader3 = new ColumnHeader();
            this.columnHeader4 = new ColumnHeader();
            this.lblOptionen = new Label();
            this.chkPickup = new CheckBox();
            this.lblTimeout = new Label();
            this.txtTimeout = new TextBox();
            this.lblZiel = new Label();
            this.cmbZiel = new ComboBox();
            this.btnSpeichern = new Button();
            this.panelHeader.SuspendLayout();
            ((ISupportInitialize)this.gridGruppen).BeginInit();
            ((ISupportInitialize)this.gridMitglieder).BeginInit();
            this.panelGruppen.SuspendLayout();
            this.panelMitgliederTop.SuspendLayout();
            this.panelOptionen.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelHeader
            // 
            this.panelHeader.BackColor = Color.SteelBlue;
            this.panelHeader.Controls.Add(this.btnNeueGruppe);
            this.panelHeader.Controls.Add(this.lblHeader);
            this.panelHeader.Dock = DockStyle.Top;
            this.panelHeader.Location = new Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new Size(1215, 50);
            this.panelHeader.TabIndex = 4;
            // 
            // btnNeueGruppe
            // 
            this.btnNeueGruppe.BackColor = Color.White;
            this.btnNeueGruppe.FlatStyle = FlatStyle.Flat;
            this.btnNeueGruppe.Font = new Font("Segoe UI", 10F);
            this.btnNeueGruppe.Location = new Point(200, 10);
            this.btnNeueGruppe.Name = "btnNeueGruppe";
            this.btnNeueGruppe.Size = new Size(150, 28);
            this.btnNeueGruppe.TabIndex = 0;
            this.btnNeueGruppe.Text = "Neue Gruppe";
            this.btnNeueGruppe.UseVisualStyleBackColor = false;
            this.btnNeueGruppe.Click += new EventHandler(this.btnNeueGruppe_Click);
            // 
            // lblHeader
            // 
            this.lblHeader.Font = new Font("Segoe UI", 13F, FontStyle.Bold);
            this.lblHeader.ForeColor = Color.White;
            this.lblHeader.Location = new Point(15, 12);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new Size(100, 23);
            this.lblHeader.TabIndex = 1;
            this.lblHeader.Text = "Gruppen verwalten";
            // 
            // gridGruppen
            // 
            this.gridGruppen.AllowUserToAddRows = false;
            this.gridGruppen.AllowUserToDeleteRows = false;
            this.gridGruppen.BackgroundColor = Color.White;
            this.gridGruppen.BorderStyle = BorderStyle.None;
            this.gridGruppen.Columns.AddRange(new DataGridViewColumn[] { this.Column1, this.Name, this.Column3, this.Column4 });
            this.gridGruppen.Dock = DockStyle.Fill;
            this.gridGruppen.Location = new Point(10, 10);
            this.gridGruppen.Name = "gridGruppen";
            this.gridGruppen.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.gridGruppen.Size = new Size(1195, 200);
            this.gridGruppen.TabIndex = 0;
            this.gridGruppen.CellValueChanged += new DataGridViewCellEventHandler(this.gridGruppen_CellValueChanged_1);
            this.gridGruppen.CurrentCellDirtyStateChanged += new EventHandler(this.gridGruppen_CurrentCellDirtyStateChanged);
            this.gridGruppen.DoubleClick += new EventHandler(this.gridGruppen_DoubleClick_1);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "Löschen";
            this.Column1.Name = "Column1";
            // 
            // Name
            // 
            this.Name.HeaderText = "Name";
            this.Name.Name = "Name";
            // 
            // Column3
            // 
            this.Column3.HeaderText = "Servicenummer";
            this.Column3.Name = "Column3";
            this.Column3.Width = 110;
            // 
            // Column4
            // 
            this.Column4.HeaderText = "Pickup";
            this.Column4.Name = "Column4";
            // 
            // gridMitglieder
            // 
            this.gridMitglieder.AllowUserToAddRows = false;
            this.gridMitglieder.AllowUserToDeleteRows = false;
            this.gridMitglieder.BackgroundColor = Color.White;
            this.gridMitglieder.BorderStyle = BorderStyle.None;
            this.gridMitglieder.Columns.AddRange(new DataGridViewColumn[] { this.Column5, this.Column6, this.Column2 });
            this.gridMitglieder.Dock = DockStyle.Top;
            this.gridMitglieder.Location = new Point(0, 315);
            this.gridMitglieder.Name = "gridMitglieder";
            this.gridMitglieder.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.gridMitglieder.Size = new Size(1215, 200);
            this.gridMitglieder.TabIndex = 1;
            // 
            // Column5
            // 
            this.Column5.HeaderText = "Nebenstelle";
            this.Column5.Name = "Column5";
            // 
            // Column6
            // 
            this.Column6.HeaderText = "Name";
            this.Column6.Name = "Column6";
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Löschen";
            this.Column2.Name = "Column2";
            // 
            // panelGruppen
            // 
            this.panelGruppen.BackColor = Color.WhiteSmoke;
            this.panelGruppen.Controls.Add(this.gridGruppen);
            this.panelGruppen.Dock = DockStyle.Top;
            this.panelGruppen.Location = new Point(0, 50);
            this.panelGruppen.Name = "panelGruppen";
            this.panelGruppen.Padding = new Padding(10);
            this.panelGruppen.Size = new Size(1215, 220);
            this.panelGruppen.TabIndex = 3;
            // 
            // panelMitgliederTop
            // 
            this.panelMitgliederTop.BackColor = Color.White;
            this.panelMitgliederTop.Controls.Add(this.btnMitgliederAdd);
            this.panelMitgliederTop.Controls.Add(this.btnMitgliederRemove);
            this.panelMitgliederTop.Controls.Add(this.lblMitglieder);
            this.panelMitgliederTop.Dock = DockStyle.Top;
            this.panelMitgliederTop.Location = new Point(0, 270);
            this.panelMitgliederTop.Name = "panelMitgliederTop";
            this.panelMitgliederTop.Padding = new Padding(10);
            this.panelMitgliederTop.Size = new Size(1215, 45);
            this.panelMitgliederTop.TabIndex = 2;
            this.panelMitgliederTop.Paint += new PaintEventHandler(this.panelMitgliederTop_Paint);
            // 
            // btnMitgliederAdd
            // 
            this.btnMitgliederAdd.BackColor = Color.WhiteSmoke;
            this.btnMitgliederAdd.FlatStyle = FlatStyle.Flat;
            this.btnMitgliederAdd.Font = new Font("Segoe UI", 9.5F);
            this.btnMitgliederAdd.Location = new Point(180, 8);
            this.btnMitgliederAdd.Name = "btnMitgliederAdd";
            this.btnMitgliederAdd.Size = new Size(120, 28);
            this.btnMitgliederAdd.TabIndex = 0;
            this.btnMitgliederAdd.Text = "Hinzufügen";
            this.btnMitgliederAdd.UseVisualStyleBackColor = false;
            this.btnMitgliederAdd.Click += new EventHandler(this.btnMitgliederAdd_Click);
            // 
            // btnMitgliederRemove
            // 
            this.btnMitgliederRemove.BackColor = Color.WhiteSmoke;
            this.btnMitgliederRemove.FlatStyle = FlatStyle.Flat;
            this.btnMitgliederRemove.Font = new Font("Segoe UI", 9.5F);
            this.btnMitgliederRemove.Location = new Point(320, 8);
            this.btnMitgliederRemove.Name = "btnMitgliederRemove";
            this.btnMitgliederRemove.Size = new Size(120, 28);
            this.btnMitgliederRemove.TabIndex = 1;
            this.btnMitgliederRemove.Text = "Entfernen";
            this.btnMitgliederRemove.UseVisualStyleBackColor = false;
            this.btnMitgliederRemove.Click += new EventHandler(this.btnMitgliederRemove_Click);
            // 
            // lblMitglieder
            // 
            this.lblMitglieder.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            this.lblMitglieder.Location = new Point(10, 12);
            this.lblMitglieder.Name = "lblMitglieder";
            this.lblMitglieder.Size = new Size(150, 23);
            this.lblMitglieder.TabIndex = 2;
            this.lblMitglieder.Text = "Gruppenmitglieder";
            // 
            // panelOptionen
            // 
            this.panelOptionen.BackColor = Color.WhiteSmoke;
            this.panelOptionen.Controls.Add(this.listView1);
            this.panelOptionen.Controls.Add(this.lblOptionen);
            this.panelOptionen.Controls.Add(this.chkPickup);
            this.panelOptionen.Controls.Add(this.lblTimeout);
            this.panelOptionen.Controls.Add(this.txtTimeout);
            this.panelOptionen.Controls.Add(this.lblZiel);
            this.panelOptionen.Controls.Add(this.cmbZiel);
            this.panelOptionen.Controls.Add(this.btnSpeichern);
            this.panelOptionen.Dock = DockStyle.Fill;
            this.panelOptionen.Location = new Point(0, 515);
            this.panelOptionen.Name = "panelOptionen";
            this.panelOptionen.Padding = new Padding(10);
            this.panelOptionen.Size = new Size(1215, 193);
            this.panelOptionen.TabIndex = 0;
            // 
            // listView1
            // 
            this.listView1.Columns.AddRange(new ColumnHeader[] { this.columnHeader1, this.columnHeader2, this.columnHeader3, this.columnHeader4 });
            this.listView1.HideSelection = false;
            this.listView1.Location = new Point(994, 70);
            this.listView1.Name = "listView1";
            this.listView1.Size = new Size(121, 97);
            this.listView1.TabIndex = 7;
            this.listView1.UseCompatibleStateImageBehavior = false;
            this.listView1.View = View.Details;
            this.listView1.Visible = false;
            // 
            // lblOptionen
            // 
            this.lblOptionen.Font = new Font("Segoe UI", 11F, FontStyle.Bold);
            this.lblOptionen.Location = new Point(10, 10);
            this.lblOptionen.Name = "lblOptionen";
            this.lblOptionen.Size = new Size(162, 23);
            this.lblOptionen.TabIndex = 0;
            this.lblOptionen.Text = "Gruppenoptionen";
            // 
            // chkPickup
            // 
            this.chkPickup.Font = new Font("Segoe UI", 10F);
            this.chkPickup.Location = new Point(15, 45);
            this.chkPickup.Name = "chkPickup";
            this.chkPickup.Size = new Size(104, 24);
            this.chkPickup.TabIndex = 1;
            this.chkPickup.Text = "Pickup Gruppe";
            // 
            // lblTimeout
            // 
            this.lblTimeout.Font = new Font("Segoe UI", 10F);
            this.lblTimeout.Location = new Point(160, 45);
            this.lblTimeout.Name = "lblTimeout";
            this.lblTimeout.Size = new Size(100, 23);
            this.lblTimeout.TabIndex = 2;
            this.lblTimeout.Text = "Timeout (Sek.)";
            // 
            // txtTimeout
            // 
            this.txtTimeout.Font = new Font("Segoe UI", 10F);
            this.txtTimeout.Location = new Point(260, 42);
            this.txtTimeout.Name = "txtTimeout";
            this.txtTimeout.Size = new Size(80, 25);
            this.txtTimeout.TabIndex = 3;
            // 
            // lblZiel
            // 
            this.lblZiel.Font = new Font("Segoe UI", 10F);
            this.lblZiel.Location = new Point(360, 45);
            this.lblZiel.Name = "lblZiel";
            this.lblZiel.Size = new Size(100, 23);
            this.lblZiel.TabIndex = 4;
            this.lblZiel.Text = "Ziel nach Timeout";
            // 
            // cmbZiel
            // 
            this.cmbZiel.Font = new Font("Segoe UI", 10F);
            this.cmbZiel.Location = new Point(500, 42);
            this.cmbZiel.Name = "cmbZiel";
            this.cmbZiel.Size = new Size(300, 25);
            this.cmbZiel.TabIndex = 5;
            // 
            // btnSpeichern
            // 
            this.btnSpeichern.BackColor = Color.SteelBlue;
            this.btnSpeichern.FlatStyle = FlatStyle.Flat;
            this.btnSpeichern.Font = new Font("Segoe UI", 10F);
            this.btnSpeichern.ForeColor = Color.White;
            this.btnSpeichern.Location = new Point(15, 80);
            this.btnSpeichern.Name = "btnSpeichern";
            this.btnSpeichern.Size = new Size(130, 32);
            this.btnSpeichern.TabIndex = 6;
            this.btnSpeichern.Text = "Speichern";
            this.btnSpeichern.UseVisualStyleBackColor = false;
            this.btnSpeichern.Click += new EventHandler(this.btnSpeichern_Click);
            // 
            // Gruppen
            // 
            this.ClientSize = new Size(1215, 708);
            this.Controls.Add(this.panelOptionen);
            this.Controls.Add(this.gridMitglieder);
            this.Controls.Add(this.panelMitgliederTop);
            this.Controls.Add(this.panelGruppen);
            this.Controls.Add(this.panelHeader);
            this.Font = new Font("Segoe UI", 10F);
            this.FormBorderStyle = FormBorderStyle.None;
            this.WindowState = FormWindowState.Maximized;
            this.Load += new EventHandler(this.Gruppen_Load_1);
            this.panelHeader.ResumeLayout(false);
            ((ISupportInitialize)this.gridGruppen).EndInit();
            ((ISupportInitialize)this.gridMitglieder).EndInit();
            this.panelGruppen.ResumeLayout(false);
            this.panelMitgliederTop.ResumeLayout(false);
            this.panelOptionen.ResumeLayout(false);
            this.panelOptionen.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
