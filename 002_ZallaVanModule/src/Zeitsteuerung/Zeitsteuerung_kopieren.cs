/*
 * Loads one time-control service from a remote configuration API, lists its data fields and links,
 * and saves it either as a new copy or as a renamed version of itself. The two top buttons open a
 * picker dialog modally; a load through kopierenladen or bearbeitenladen fills the list and stores
 * the parsed object and the mode, which button3_Click later reads to choose between POST and PUT.
 * Every call goes through ApiRequest, which maps the resource onto a tenant path, picks host and
 * authentication from the API key prefix, and either signs the request with HMAC-SHA1 or attaches
 * a cached OAuth bearer token. Failures become InvalidOperationException texts that are shown in a
 * message box.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZallaVan.Properties;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace ZallaVan.Module.Zeitsteuerung
{
    public partial class Zeitsteuerung_kopieren : Form
    {
        /// <summary>
        /// Shared by all instances of this form; constructing a second form replaces the reference,
        /// so callers using this field reach only the newest one.
        /// </summary>
        public static Zeitsteuerung_kopieren Instance;

        /// <summary>
        /// These read the settings on every access, so a changed setting takes effect at the next
        /// request without reopening the form.
        /// </summary>
        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;
        /// <summary>
        /// Sent as Content-Type and also written into the signed canonical string, so both uses
        /// must stay identical or the old API's signature check fails.
        /// </summary>
        private const string AlterContentType = "application/Json";

        /// <summary>
        /// The key prefix alone decides between the new and the old API. That choice sets the host,
        /// the path shape and the authentication method.
        /// </summary>
        private bool IstNeueApi => !string.IsNullOrWhiteSpace(ApiKey) && ApiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// Used only to label error messages with the API that was in use.
        /// </summary>
        private string AktiverApiName => IstNeueApi ? "Neue Configuration API" : "Alte Portal-API";

        /// <summary>
        /// Public and read on every request; changing ApiKey after construction switches between
        /// the two APIs from the next call on.
        /// </summary>
        public string ApiKey = Settings.Default.ApiKey;
        public string SecretKey = Settings.Default.SecretKey;
        /// <summary>
        /// Escaped into the tenant segment of every resolved path and appended to the User-Agent.
        /// </summary>
        public string KundenAnlage = Settings.Default.KundenAnlage;

        /// <summary>
        /// Token cache for the new API, shared by all requests of this form; an empty string means
        /// no token is held.
        /// </summary>
        private string _accessToken = string.Empty;
        /// <summary>
        /// MinValue makes the first AccessTokenSicherstellen call fetch a token.
        /// </summary>
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;

        /// <summary>
        /// Null until a load succeeds; each load clears it first, so after a failed load
        /// button3_Click refuses to save.
        /// </summary>
        private JObject geladeneZeitsteuerung;
        /// <summary>
        /// Set only after a successful load; any value other than "kopieren" makes button3_Click
        /// send a PUT.
        /// </summary>
        private string geladenerModus;

        public Zeitsteuerung_kopieren()
        {
            InitializeComponent();
            // The static field always points to the most recently constructed form; the picker
            // hands its choice to it.
            Instance = this;
            // ServicePointManager is process-wide, so this setting also applies to every later
            // request made elsewhere in the application.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Opens the picker modally, tagged with "kopieren" as herkunft.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            zeitsteuerungauswahl auswahl = new zeitsteuerungauswahl { herkunft = "kopieren" };
            auswahl.ShowDialog();
        }

        /// <summary>
        /// Same picker, tagged with "bearbeiten" instead.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            zeitsteuerungauswahl auswahl = new zeitsteuerungauswahl { herkunft = "bearbeiten" };
            auswahl.ShowDialog();
        }

        /// <summary>
        /// Public entry point; loads the time control so that a later save creates a copy.
        /// </summary>
        public void kopierenladen(string nr)
        {
            zeitsteuerungladen(nr, "kopieren");
        }

        /// <summary>
        /// Same load, but a later save edits the loaded time control in place.
        /// </summary>
        public void bearbeitenladen(string nr)
        {
            zeitsteuerungladen(nr, "bearbeiten");
        }

        /// <summary>
        /// Shows the time control's name, number, data fields and links, and the mode it was
        /// chosen for.
        /// </summary>
        private void zeitsteuerungladen(string nr, string modus)
        {
            try
            {
                // Clearing before the request means a failed load leaves an empty list instead of
                // the previous service's fields.
                listView1.Items.Clear();
                geladeneZeitsteuerung = null;
                // The number is trimmed and escaped as one path segment, so " 12 " requests
                // "/targets/time-control-services/12", which ApiPfadErmitteln then places under
                // the tenant root.
                JObject service = ApiGetObject("/targets/time-control-services/" + Uri.EscapeDataString(nr.Trim()));
                // Assigned only after the request and parse succeed; an exception skips this and
                // the mode line.
                geladeneZeitsteuerung = service;
                geladenerModus = modus;

                label1.Text = "Modus: " + modus;
                textBox1.Text = DatenwertLesen(service, "name", "displayName");
                // Fills the number box from the first non-blank of serviceNumber, serviceCode or
                // extensionNumber, following DatenwertLesen's stage order.
                textBox2.Text = DatenwertLesen(service, "serviceNumber", "serviceCode", "extensionNumber");

                // A missing or non-array "data" produces no rows, and entries that are not objects
                // are skipped.
                foreach (JObject feld in (service["data"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    JToken wert = feld["value"];
                    // Scalars are shown as plain text, so a string value appears without quotes;
                    // objects and arrays appear as single-line JSON.
                    listView1.Items.Add(new ListViewItem(new[] { feld.Value<string>("name"), wert is JValue ? wert.ToString() : wert?.ToString(Formatting.None) }));
                }

                foreach (JObject link in (service["links"] as JArray ?? new JArray()).OfType<JObject>())
                {
                    // Links go into the same list after the data rows, with rel in the field
                    // column and href in the value column.
                    listView1.Items.Add(new ListViewItem(new[] { link.Value<string>("rel"), link.Value<string>("href") }));
                }

                listView1.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Zeitsteuerung konnte nicht geladen werden.", ex);
            }
        }

        /// <summary>
        /// "kopieren" creates a new time control with the loaded one's data fields and links under
        /// the name and number in the boxes; "bearbeiten" writes the edited name back to the loaded
        /// one.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            string name = textBox1.Text.Trim();
            string nummer = textBox2.Text.Trim();

            // Saving needs a loaded time control and non-blank name and number, even in edit mode
            // where the number is not sent.
            if (geladeneZeitsteuerung == null || name == "" || nummer == "")
            {
                MessageBox.Show("Bitte zuerst eine Zeitsteuerung laden und Name und Nummer eingeben.", "Zeitsteuerung", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            try
            {
                // Exact, case-sensitive comparison with the mode stored at load time.
                if (geladenerModus == "kopieren")
                {
                    // Drops the identity fields from the copied data so the values typed into the
                    // boxes replace them instead of appearing twice; this filter compares names
                    // exactly.
                    var daten = new JArray((geladeneZeitsteuerung["data"] as JArray ?? new JArray()).OfType<JObject>()
                        .Where(f => !new[] { "name", "displayName", "serviceNumber", "extensionNumber" }.Contains(f.Value<string>("name"))));
                    daten.Add(new JObject { ["name"] = "name", ["value"] = name });
                    daten.Add(new JObject { ["name"] = "displayName", ["value"] = name });
                    daten.Add(new JObject { ["name"] = "serviceNumber", ["value"] = nummer });
                    // extensionNumber is written only when the source had a non-blank one, and it
                    // then gets the same value as serviceNumber.
                    if (DatenwertLesen(geladeneZeitsteuerung, "extensionNumber") != "")
                        daten.Add(new JObject { ["name"] = "extensionNumber", ["value"] = nummer });

                    // The new service keeps the source's links; a source without links sends an
                    // empty array.
                    var kopie = new JObject { ["links"] = geladeneZeitsteuerung["links"] ?? new JArray(), ["data"] = daten };
                    // POST to the collection path creates the copy; the response body is not used.
                    ApiRequest("POST", "/targets/time-control-services", kopie.ToString(Formatting.None), true);
                }
                else
                {
                    // Only name and displayName are sent, so the number box has no effect in this
                    // branch.
                    var aenderung = new JObject { ["data"] = new JArray(new JObject { ["name"] = "name", ["value"] = name }, new JObject { ["name"] = "displayName", ["value"] = name }) };
                    // The loaded object's own href is the target; an absolute href loses its host
                    // in PfadAusUrlErmitteln, and a missing href resolves to the tenant root path.
                    ApiRequest("PUT", geladeneZeitsteuerung.Value<string>("href"), aenderung.ToString(Formatting.None), true);
                }

                MessageBox.Show("Die Zeitsteuerung wurde gespeichert.", "Zeitsteuerung", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Zeitsteuerung konnte nicht gespeichert werden.", ex);
            }
        }

        /// <summary>
        /// Appends one row per call to the right-hand list; duplicate pairs are kept.
        /// </summary>
        public void inbound(string trunk, string durchwahl)
        {
            listView2.Items.Add(new ListViewItem(new[] { trunk, durchwahl }));
        }

        /// <summary>
        /// GET without body, with one token retry allowed.
        /// </summary>
        private string ApiGet(string resource)
        {
            return ApiRequest("GET", resource, null, true);
        }

        /// <summary>
        /// Resolves the tenant path, picks host and authentication, sends the optional body and
        /// returns the response body as text; tokenRetryErlaubt limits the 401 retry to one.
        /// </summary>
        private string ApiRequest(string method, string resource, string body, bool tokenRetryErlaubt)
        {
            string apiPath = ApiPfadErmitteln(resource);
            string url = (IstNeueApi ? NeueApiHost : AlteApiBasisUrl).TrimEnd('/') + apiPath;

            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method.ToUpperInvariant();
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                request.UserAgent = "ZallaVan-ZeitsteuerungKopieren/1.0 (" + KundenAnlage + ")";

                if (IstNeueApi)
                {
                    // May issue a separate POST to the token URL before this request is sent.
                    AccessTokenSicherstellen();
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;
                    // The new API gets a Content-Type only when a body exists; the old API always
                    // gets one while signing.
                    if (body != null)
                        request.ContentType = "application/json";
                }
                else
                {
                    // The signature covers the same resolved path that forms the URL, so the host
                    // is not part of it.
                    AlteApiAuthentifizierungSetzen(request, method, apiPath, body);
                }

                if (body != null)
                {
                    // ContentLength is the UTF-8 byte count, not the character count; "ä" counts
                    // as 2 bytes.
                    byte[] daten = Encoding.UTF8.GetBytes(body);
                    request.ContentLength = daten.Length;
                    using (var stream = request.GetRequestStream())
                    {
                        stream.Write(daten, 0, daten.Length);
                    }
                }

                // Non-success statuses arrive as WebException and are handled in the catch block.
                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return AntwortLesen(response);
                }
            }
            catch (WebException ex)
            {
                // Response is null when no server reply exists, for example on a timeout; the
                // status text then comes from ex.Status.
                var response = ex.Response as HttpWebResponse;
                var statuscode = response?.StatusCode;
                // On a 401 from the new API, the cached token is dropped and the call is repeated
                // once with retry disabled. A second 401 therefore falls through and is thrown.
                if (IstNeueApi && tokenRetryErlaubt && statuscode == HttpStatusCode.Unauthorized)
                {
                    // Closing the failed response before the retry releases its connection.
                    response?.Close();
                    AccessTokenZuruecksetzen();
                    return ApiRequest(method, resource, body, false);
                }

                string errorBody = response != null ? AntwortLesenUndSchliessen(response) : string.Empty;
                // Yields text such as "404 NotFound", or the WebException status like "Timeout"
                // when there is no response.
                string statusInfo = statuscode.HasValue ? ((int)statuscode.Value).ToString() + " " + statuscode.Value : ex.Status.ToString();

                // Only WebException is translated; other exceptions leave this method unchanged,
                // and the original exception is kept as the inner exception.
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
        /// Adds the date, body hash and HMAC signature headers the old API checks against its own
        /// rebuild of the request.
        /// </summary>
        private void AlteApiAuthentifizierungSetzen(HttpWebRequest request, string method, string apiPath, string body)
        {
            // "R" yields the RFC 1123 date. The invariant culture keeps the day and month names in
            // English regardless of system settings.
            string datum = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
            // Hashed once and reused for both the header and the canonical string, so the two can
            // never differ.
            string bodyMd5 = Md5Hex(body ?? string.Empty);

            request.ContentType = AlterContentType;
            request.Accept = "*/*";
            // The header carries the 32-character lowercase hex digest from Md5Hex, not Base64.
            request.Headers.Add("Content-MD5", bodyMd5);

            // The server rebuilds this string from the request, so each part must match what is
            // sent; a request without a body hashes the empty string.
            string canonical = method.ToUpperInvariant() + "\n" +
                               bodyMd5 + "\n" +
                               AlterContentType + "\n" +
                               datum + "\n" +
                               apiPath;

            string signature;
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                // SHA-1 produces 20 bytes, which Base64 turns into a 28-character signature.
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(canonical)));
            }

            // The date header and the signed date come from the same single clock read.
            request.Headers.Add("x-nfon-date", datum);
            request.Headers[HttpRequestHeader.Authorization] = "NFON-API " + ApiKey + ":" + signature;
        }

        /// <summary>
        /// Returns at once while a non-blank cached token is still inside its validity window;
        /// otherwise it fetches a new token and updates both cache fields.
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
            request.UserAgent = "ZallaVan-ZeitsteuerungKopieren/1.0 (" + KundenAnlage + ")";
            request.ContentType = "application/x-www-form-urlencoded";

            // Client-credentials grant, with the API key and secret sent as HTTP Basic
            // credentials.
            string credentials = ApiKey + ":" + SecretKey;
            // Key and secret are joined with a colon and Base64-encoded over their UTF-8 bytes.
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
                    // A missing access_token becomes empty and triggers the exception below, which
                    // is not a WebException and therefore passes the catch block unchanged.
                    _accessToken = tokenJson.Value<string>("access_token") ?? string.Empty;
                    // With expires_in 3600 the token is kept for 3540 seconds; with 80 the
                    // 20-second result is raised to the 30-second minimum.
                    int expiresIn = tokenJson.Value<int?>("expires_in") ?? 300;

                    if (string.IsNullOrWhiteSpace(_accessToken))
                    {
                        throw new InvalidOperationException(
                            "NFON hat keinen Access-Token geliefert." + Environment.NewLine + Environment.NewLine + antwort);
                    }

                    // The token is treated as expired 60 seconds early, but kept for at least 30
                    // seconds. A missing expires_in counts as 300.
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

        /// <summary>
        /// Clearing both fields forces the next AccessTokenSicherstellen call to fetch a fresh
        /// token.
        /// </summary>
        private void AccessTokenZuruecksetzen()
        {
            _accessToken = string.Empty;
            _accessTokenGueltigBisUtc = DateTime.MinValue;
        }

        /// <summary>
        /// Always returns a path under the configured tenant for the API in use. With KundenAnlage
        /// "K1", the path "/targets/t" becomes "/configuration/v1/tenants/K1/targets/t" on the new
        /// API and "/api/customers/K1/targets/t" on the old one.
        /// </summary>
        private string ApiPfadErmitteln(string resource)
        {
            // Absolute URLs are first reduced to path and query, so hrefs returned by either API
            // can be passed in directly.
            string kompletterPfad = PfadAusUrlErmitteln(resource);

            // The tenant name is escaped, so "A B" becomes "A%20B" in both roots.
            string newApiTenantRoot = "/configuration/v1/tenants/" + Uri.EscapeDataString(KundenAnlage);
            string oldApiTenantRoot = "/api/customers/" + Uri.EscapeDataString(KundenAnlage);

            if (IstNeueApi)
            {
                // A path already under the new root is returned as it stands, tenant segment
                // included.
                if (kompletterPfad.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                    return kompletterPfad;
                // For example "/api/customers/X/targets/t" becomes the new root followed by
                // "/targets/t".
                if (kompletterPfad.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                    return TenantPraefixErsetzen(kompletterPfad, "/api/customers/", newApiTenantRoot);
                return newApiTenantRoot + ResourceNormalisieren(kompletterPfad);
            }

            // The old-API branch mirrors the new one: own-root paths pass through, new-API paths
            // get their tenant prefix swapped, and everything else is prefixed.
            if (kompletterPfad.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                return kompletterPfad;
            if (kompletterPfad.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                return TenantPraefixErsetzen(kompletterPfad, "/configuration/v1/tenants/", oldApiTenantRoot);
            return oldApiTenantRoot + ResourceNormalisieren(kompletterPfad);
        }

        /// <summary>
        /// Swaps the tenant segment after quellWurzel for zielPraefix and keeps the rest of the
        /// path.
        /// </summary>
        private static string TenantPraefixErsetzen(string kompletterPfad, string quellWurzel, string zielPraefix)
        {
            // The tenant segment starts right after the source root.
            int tenantStart = quellWurzel.Length;
            int naechsterSchraegstrich = kompletterPfad.IndexOf('/', tenantStart);
            // With no slash after the tenant, "/api/customers/K1?x=1" keeps only "?x=1" behind the
            // target prefix, and "/api/customers/K1" becomes the prefix alone.
            if (naechsterSchraegstrich < 0)
            {
                int queryStart = kompletterPfad.IndexOf('?', tenantStart);
                if (queryStart >= 0)
                {
                    return zielPraefix + kompletterPfad.Substring(queryStart);
                }
                return zielPraefix;
            }
            // For "/api/customers/K9/targets/t" the root has length 15, the next slash sits at
            // index 17, and the result is the target prefix plus "/targets/t".
            return zielPraefix + kompletterPfad.Substring(naechsterSchraegstrich);
        }

        private static string PfadAusUrlErmitteln(string resource)
        {
            // Blank input yields an empty path, which callers turn into the bare tenant root.
            if (string.IsNullOrWhiteSpace(resource))
                return string.Empty;

            string wert = resource.Trim();
            Uri absoluteUri;
            // An absolute URL is reduced to its path and query, so its host is dropped. The host
            // is always chosen by IstNeueApi.
            if (Uri.TryCreate(wert, UriKind.Absolute, out absoluteUri) && absoluteUri.Scheme.StartsWith("http"))
            {
                return absoluteUri.PathAndQuery;
            }

            // Relative or non-http values are returned only trimmed.
            return wert;
        }

        private static string ResourceNormalisieren(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
                return string.Empty;

            // "targets/t" becomes "/targets/t"; a value already starting with "/" is left as it
            // is.
            return resource.StartsWith("/") ? resource : "/" + resource;
        }

        /// <summary>
        /// Reads the whole body as UTF-8 regardless of the declared charset; the response itself
        /// stays open, so disposing it remains the caller's job.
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
        /// Reads the body and then disposes the response, for error paths where nobody else owns
        /// it.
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
        /// Returns the lowercase hex of the MD5 over the UTF-8 bytes, 32 characters long.
        /// </summary>
        private static string Md5Hex(string value)
        {
            // Null is hashed as the empty string.
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(bytes);
                var sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    // Two lowercase hex digits per byte; MD5's 16 bytes give 32 characters.
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Never returns null: an empty body, or a top-level array or scalar, becomes an empty
        /// JObject, while malformed JSON throws from the parser.
        /// </summary>
        private JObject ApiGetObject(string resource)
        {
            string result = ApiGet(resource);
            if (string.IsNullOrWhiteSpace(result))
            {
                return new JObject();
            }

            return JToken.Parse(result) as JObject ?? new JObject();
        }

        /// <summary>
        /// Lookup order is: direct properties, then a "data" object, then a "data" array of {name,
        /// value} entries. Within each stage the field names are tried in the order given, and the
        /// first non-blank value wins. Names are compared case-insensitively.
        /// </summary>
        private static string DatenwertLesen(JToken item, params string[] feldnamen)
        {
            // Null input or a null name list gives an empty string rather than an exception.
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

            // With data [{"name":"serviceNumber","value":"100"}] and names
            // ("serviceNumber","serviceCode"), the result is "100" unless one of those names
            // already gave a non-blank direct or data-object value.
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
        /// An object with a "value" field is unwrapped to that value. Any other object or array
        /// comes back as its JSON text.
        /// </summary>
        private static string TokenAlsText(JToken token)
        {
            // A JSON null counts as empty, just like a missing token.
            if (token == null || token.Type == JTokenType.Null)
                return string.Empty;

            JObject obj = token as JObject;
            if (obj != null && obj["value"] != null)
            {
                JToken value = obj["value"];
                if (value.Type == JTokenType.Null)
                    return string.Empty;
                // {"value":42} gives "42", and {"value":null} gives "".
                return value.ToString();
            }

            // A string value comes back without quotes; objects and arrays come back as indented
            // JSON.
            return token.ToString();
        }

        /// <summary>
        /// Shows only the top-level message; the detailed texts built in ApiRequest and
        /// AccessTokenSicherstellen therefore appear in full, but inner exceptions do not.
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
