/*
 * A Windows Forms dialog that creates a group service over an HTTP API. The user enters a name, a
 * digits-only extension and an optional pickup flag; the create button checks settings and input,
 * builds a JSON body and posts it. The backend is chosen by whether ApiKey starts with "x-api-".
 * The old API signs each request with an HMAC-SHA1 over method, body MD5, content type, date and
 * path. The new API sends a bearer token fetched with client credentials and cached in two fields,
 * and resource paths are rewritten between the two tenant prefixes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZallaVan.Module.Gruppe;
using ZallaVan.Properties;

namespace ZallaVan.Module.Gruppe
{
    public class Gruppenerstellen : Form
    {
        /// <summary>
        /// Expression-bodied, so Settings.Default is read again on every access rather than
        /// captured once.
        /// </summary>
        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;

        /// <summary>
        /// This exact spelling goes both into the Content-Type header and into the signed string,
        /// so any change alters every old-API signature.
        /// </summary>
        private const string AlterContentType = "application/Json";

        // Diese Konstante wird ausschließlich für die neue Configuration API verwendet.
        private const string NeuerContentType = "application/json";

        /// <summary>
        /// Holds the last serialized request body, set by GruppeErstellen just before posting.
        /// </summary>
        public string Json { get; set; }

        /// <summary>
        /// Re-evaluated from the current ApiKey on every access, so changing ApiKey switches host,
        /// path prefix and authentication together; a null or blank key selects the old API.
        /// </summary>
        private bool IstNeueApi
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ApiKey)
                    && ApiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);
            }
        }

        private string AktiverApiName
        {
            get { return IstNeueApi ? "Neue Configuration API" : "Alte Portal-API"; }
        }

        #region Variables

        /// <summary>
        /// Copied from Settings.Default when the form is constructed; later settings changes are
        /// not seen by an open instance.
        /// </summary>
        public string ApiKey = Settings.Default.ApiKey;
        public string SecretKey = Settings.Default.SecretKey;
        public string KundenAnlage = Settings.Default.KundenAnlage;
        public string SKNummer = Settings.Default.SKNummer;

        public string url = AlteApiBasisUrl;
        public string contenttype = AlterContentType;
        /// <summary>
        /// contentMd5, zeit and signatur are outputs of LegacySignaturVorbereiten, and
        /// URLerweiterung is its path input.
        /// </summary>
        public string contentMd5 = "";
        public string Anlage = "";
        public string methodeget = "GET";
        public string methodeput = "PUT";
        public string methodepost = "POST";
        public string methodedel = "DELETE";
        public string zeit = "";
        public string URLerweiterung = "";
        public string signatur = "";

        // Access-Token-Cache für die neue API.
        private string _accessToken = string.Empty;
        /// <summary>
        /// MinValue together with an empty _accessToken means no usable token, which forces
        /// AccessTokenSicherstellen to fetch one.
        /// </summary>
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;

        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Erstellung der MD5-Signatur

        /// <summary>
        /// GET and DELETE sign an empty body, so the MD5 is that of the empty string.
        /// </summary>
        public void MD5()
        {
            LegacySignaturVorbereiten("GET", string.Empty);
        }

        public void MD5del()
        {
            LegacySignaturVorbereiten("DELETE", string.Empty);
        }

        /// <summary>
        /// A null body is treated as empty, giving the same hash as MD5().
        /// </summary>
        public void MD5post(string hashstring)
        {
            LegacySignaturVorbereiten("POST", hashstring ?? string.Empty);
        }

        public void MD5put(string hashstring)
        {
            LegacySignaturVorbereiten("PUT", hashstring ?? string.Empty);
        }

        /// <summary>
        /// The results land in contentMd5, zeit and signatur. URLerweiterung is signed as the
        /// path, so it must be set before this is called.
        /// </summary>
        private void LegacySignaturVorbereiten(string methode, string body)
        {
            contentMd5 = Md5Hex(body ?? string.Empty);
            // "R" is the RFC 1123 GMT format; the invariant culture keeps day and month names
            // English on any locale.
            zeit = DateTime.UtcNow.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            // Fields are joined by "\n" in a fixed order: method, body MD5, content type, date,
            // path. The server must rebuild exactly this string for the signature to match.
            String stringToSign = methode.ToUpperInvariant() + "\n" + contentMd5 + "\n" + AlterContentType + "\n" + zeit + "\n" + URLerweiterung;

            // Berechnung des Signatures (Hash) mit HMACSHA1
            using (HMACSHA1 hmacSHA1 = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                // Key and string are ASCII-encoded, so any non-ASCII character becomes '?' before
                // hashing.
                signatur = Convert.ToBase64String(hmacSHA1.ComputeHash(Encoding.ASCII.GetBytes(stringToSign)));
            }
        }

        #endregion

        #region API-Kommunikation

        private string ApiPost(string resource, string json)
        {
            return ApiRequest("POST", resource, json ?? string.Empty, true);
        }

        /// <summary>
        /// Builds the path, picks the host, authenticates, writes a body for POST/PUT/PATCH and
        /// returns the response body as text. With tokenRetryErlaubt true, a 401 from the new API
        /// resets the token and repeats the call once with false, so there are at most two
        /// attempts.
        /// </summary>
        private string ApiRequest(string method, string resource, string body, bool tokenRetryErlaubt)
        {
            string apiPath = ApiPfadErmitteln(resource);
            string requestUrl = IstNeueApi
                ? NeueApiHost.TrimEnd('/') + apiPath
                : AlteApiBasisUrl.TrimEnd('/') + apiPath;

            try
            {
                HttpWebRequest request = WebRequest.CreateHttp(requestUrl);
                request.Method = method.ToUpperInvariant();
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                request.UserAgent = "ZallaVan-Gruppenerstellen/1.0 (" + KundenAnlage + ")";

                // Only these verbs get a body and ContentLength; GET and DELETE send none.
                bool schreibenderAufruf = string.Equals(method, "POST", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(method, "PUT", StringComparison.OrdinalIgnoreCase)
                    || string.Equals(method, "PATCH", StringComparison.OrdinalIgnoreCase);

                if (IstNeueApi)
                {
                    // May throw a plain Exception (or a JSON parse error), which the WebException
                    // handler below does not catch, so token failures bypass the retry.
                    AccessTokenSicherstellen();
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;

                    if (schreibenderAufruf)
                    {
                        request.ContentType = NeuerContentType;
                    }
                }
                else
                {
                    // The old API signs apiPath (path plus query) rather than the full URL, and
                    // the same body string that is written below.
                    AlteApiAuthentifizierungSetzen(request, method, apiPath, body ?? string.Empty);
                }

                if (schreibenderAufruf)
                {
                    byte[] daten = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    // ContentLength is set before the request stream is opened, as HttpWebRequest
                    // requires.
                    request.ContentLength = daten.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(daten, 0, daten.Length);
                    }
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    // Error statuses make GetResponse throw a WebException, so reaching this line
                    // means a success status.
                    return AntwortLesen(response);
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                // Null when no response arrived, e.g. a timeout or name-resolution failure.
                HttpStatusCode? statusCode = errorResponse != null ? errorResponse.StatusCode : (HttpStatusCode?)null;

                // Only a 401 on the new API is retried; the retried call passes false, so a second
                // 401 is reported instead of looping.
                if (IstNeueApi
                    && tokenRetryErlaubt
                    && statusCode.GetValueOrDefault() == HttpStatusCode.Unauthorized)
                {
                    // The error response is closed before retrying so its connection is released.
                    if (errorResponse != null) errorResponse.Close();
                    AccessTokenZuruecksetzen();
                    return ApiRequest(method, resource, body, false);
                }

                string fehlerInhalt = errorResponse != null ? AntwortLesenUndSchliessen(errorResponse) : string.Empty;
                // Gives e.g. "401 Unauthorized", or the WebExceptionStatus name such as Timeout
                // when there was no response.
                string statusText = statusCode.HasValue ? ((int)statusCode.Value).ToString() + " " + statusCode.Value.ToString() : ex.Status.ToString();
                throw new Exception(
                    "NFON-Aufruf fehlgeschlagen." + Environment.NewLine +
                    "API: " + AktiverApiName + Environment.NewLine +
                    "Methode: " + method.ToUpperInvariant() + Environment.NewLine +
                    "HTTP: " + statusText + Environment.NewLine +
                    "URL:" + Environment.NewLine + requestUrl + Environment.NewLine + Environment.NewLine +
                    fehlerInhalt,
                    ex);
            }
        }

        /// <summary>
        /// Same signing scheme as LegacySignaturVorbereiten but with a local date and MD5, so the
        /// shared fields stay untouched. Content-Type is set even on GET and DELETE because it is
        /// part of the signature.
        /// </summary>
        private void AlteApiAuthentifizierungSetzen(HttpWebRequest request, string method, string apiPath, string body)
        {
            string datum = DateTime.UtcNow.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            string contentMd5 = Md5Hex(body ?? string.Empty);

            request.ContentType = AlterContentType;
            request.Accept = "*/*";
            request.Headers.Add("Content-MD5", contentMd5);

            String stringToSign = method.ToUpperInvariant() + "\n" + contentMd5 + "\n" + AlterContentType + "\n" + datum + "\n" + apiPath;
            string calculatedSignatureHashBase64;
            using (HMACSHA1 hmacSHA1 = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                calculatedSignatureHashBase64 = Convert.ToBase64String(hmacSHA1.ComputeHash(Encoding.ASCII.GetBytes(stringToSign)));
            }

            // The date header must carry exactly the string that was signed.
            request.Headers.Add("x-nfon-date", datum);
            request.Headers[HttpRequestHeader.Authorization] = "NFON-API " + ApiKey + ":" + calculatedSignatureHashBase64;
        }

        /// <summary>
        /// Returns at once while a cached token is still inside its lifetime. Otherwise it POSTs a
        /// client-credentials grant with Basic auth built from ApiKey and SecretKey and stores
        /// access_token and its expiry.
        /// </summary>
        private void AccessTokenSicherstellen()
        {
            if (!string.IsNullOrWhiteSpace(_accessToken)
                && DateTime.UtcNow < _accessTokenGueltigBisUtc)
            {
                return;
            }

            HttpWebRequest request = WebRequest.CreateHttp(OAuthTokenUrl);
            request.Method = "POST";
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            request.UserAgent = "ZallaVan-Gruppenerstellen/1.0 (" + KundenAnlage + ")";
            request.ContentType = "application/x-www-form-urlencoded";

            string basicCredentials = ApiKey + ":" + SecretKey;
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(basicCredentials));

            byte[] tokenBody = Encoding.UTF8.GetBytes("grant_type=client_credentials");
            request.ContentLength = tokenBody.Length;

            try
            {
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(tokenBody, 0, tokenBody.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    string antwort = AntwortLesen(response);
                    JObject tokenAntwort = JObject.Parse(antwort);

                    _accessToken = tokenAntwort.Value<string>("access_token") ?? string.Empty;
                    // A missing expires_in defaults to 300 seconds.
                    int expiresIn = tokenAntwort.Value<int?>("expires_in") ?? 300;

                    // The expiry field is not updated here, and the token is empty, so the next
                    // call fetches again.
                    if (string.IsNullOrWhiteSpace(_accessToken))
                    {
                        throw new Exception("NFON hat keinen Access-Token geliefert." + Environment.NewLine + Environment.NewLine + antwort);
                    }

                    // Renews a minute early with a 30-second floor: expires_in 3600 gives 3540 s,
                    // 300 gives 240 s, 60 gives 30 s.
                    _accessTokenGueltigBisUtc = DateTime.UtcNow.AddSeconds(Math.Max(30, expiresIn - 60));
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                string fehlerInhalt = errorResponse != null ? AntwortLesenUndSchliessen(errorResponse) : string.Empty;

                throw new Exception(
                    "Die OAuth-Anmeldung bei NFON ist fehlgeschlagen." + Environment.NewLine +
                    "Token-URL:" + Environment.NewLine + OAuthTokenUrl + Environment.NewLine + Environment.NewLine +
                    fehlerInhalt,
                    ex);
            }
        }

        /// <summary>
        /// Clearing both fields forces the next AccessTokenSicherstellen to fetch a new token.
        /// </summary>
        private void AccessTokenZuruecksetzen()
        {
            _accessToken = string.Empty;
            _accessTokenGueltigBisUtc = DateTime.MinValue;
        }

        /// <summary>
        /// Accepts an absolute URL, a full path under either tenant prefix, or a tenant-relative
        /// resource. Example on the new API: "/api/customers/K1/targets/x" becomes
        /// "/configuration/v1/tenants/{KundenAnlage}/targets/x". A path already under the matching
        /// prefix is returned unchanged, customer segment included.
        /// </summary>
        private string ApiPfadErmitteln(string resource)
        {
            string resourcePath = PfadAusUrlErmitteln(resource);
            // KundenAnlage is escaped so spaces or slashes in it cannot split the path.
            string neueTenantBasis = "/configuration/v1/tenants/" + Uri.EscapeDataString(KundenAnlage);
            string alteTenantBasis = "/api/customers/" + Uri.EscapeDataString(KundenAnlage);

            if (IstNeueApi)
            {
                if (resourcePath.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                {
                    return resourcePath;
                }

                if (resourcePath.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                {
                    return TenantPraefixErsetzen(resourcePath, "/api/customers/", neueTenantBasis);
                }

                // An empty resource yields just the tenant base.
                return neueTenantBasis + ResourceNormalisieren(resourcePath);
            }

            if (resourcePath.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
            {
                return resourcePath;
            }

            if (resourcePath.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
            {
                return TenantPraefixErsetzen(resourcePath, "/configuration/v1/tenants/", alteTenantBasis);
            }

            return alteTenantBasis + ResourceNormalisieren(resourcePath);
        }

        /// <summary>
        /// Skips the source root and the customer segment up to the next '/', keeping the rest.
        /// Example: "/api/customers/K1/targets/x" becomes zielPraefix + "/targets/x". With no
        /// further slash only a query survives: "/api/customers/K1?a=1" becomes zielPraefix +
        /// "?a=1".
        /// </summary>
        private static string TenantPraefixErsetzen(string kompletterPfad, string quellWurzel, string zielPraefix)
        {
            int kundenStart = quellWurzel.Length;
            int kundenEnde = kompletterPfad.IndexOf('/', kundenStart);

            if (kundenEnde < 0)
            {
                int abfrageStart = kompletterPfad.IndexOf('?', kundenStart);
                if (abfrageStart >= 0)
                {
                    return zielPraefix + kompletterPfad.Substring(abfrageStart);
                }

                return zielPraefix;
            }

            return zielPraefix + kompletterPfad.Substring(kundenEnde);
        }

        private static string PfadAusUrlErmitteln(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
            {
                return string.Empty;
            }

            string wert = resource.Trim();
            Uri absoluteUri;
            // Only http and https URLs are reduced; PathAndQuery drops scheme, host and fragment.
            // Anything else is returned trimmed as given.
            if (Uri.TryCreate(wert, UriKind.Absolute, out absoluteUri) && absoluteUri.Scheme.StartsWith("http"))
            {
                return absoluteUri.PathAndQuery;
            }

            return wert;
        }

        private static string ResourceNormalisieren(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
            {
                return string.Empty;
            }

            // "targets" becomes "/targets"; an existing leading slash is kept.
            return resource.StartsWith("/") ? resource : "/" + resource;
        }

        /// <summary>
        /// Reads the whole body as UTF-8 regardless of the response's declared charset; disposes
        /// the stream but leaves closing the response to the caller.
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
        /// Used for error responses taken from a WebException, which no using block elsewhere
        /// closes.
        /// </summary>
        private static string AntwortLesenUndSchliessen(HttpWebResponse response)
        {
            if (response == null) return string.Empty;

            using (response)
            {
                return AntwortLesen(response);
            }
        }

        /// <summary>
        /// Lowercase two-digit hex per byte, giving 32 characters; e.g. byte 0x0A becomes "0a".
        /// </summary>
        private static string Md5Hex(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(bytes);
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        #endregion

        public Gruppenerstellen()
        {
            InitializeComponent();
            // SecurityProtocol is process-wide, so this limits every later connection in the
            // process to TLS 1.2 each time the form is built.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        private void button2_Click(object sender, EventArgs e)
        {
            GruppeErstellen();
        }

        /// <summary>
        /// Checks settings first, then input. Input errors show a message and return without a
        /// request; thrown errors are caught below, logged and shown.
        /// </summary>
        private void GruppeErstellen()
        {
            try
            {
                EinstellungenPruefen();

                string gruppenname = (textBox1.Text ?? string.Empty).Trim();
                string nebenstelle = (textBox2.Text ?? string.Empty).Trim();

                if (string.IsNullOrWhiteSpace(gruppenname))
                {
                    MessageBox.Show(
                        "Bitte einen Gruppennamen eingeben.",
                        "Gruppenname fehlt",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                    textBox1.Focus();
                    return;
                }

                if (string.IsNullOrWhiteSpace(nebenstelle))
                {
                    MessageBox.Show(
                        "Bitte eine interne Rufnummer eingeben.",
                        "Nebenstelle fehlt",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                    textBox2.Focus();
                    return;
                }

                // The KeyPress filter blocks typed non-digits, but pasted text can still reach
                // here. char.IsDigit also accepts non-ASCII Unicode digits.
                if (!nebenstelle.All(char.IsDigit))
                {
                    MessageBox.Show(
                        "Die interne Rufnummer darf nur aus Zahlen bestehen.",
                        "Ungültige Nebenstelle",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                    textBox2.Focus();
                    return;
                }

                // Body is a "data" array of name/value pairs; pickUpGroup is sent as a JSON
                // boolean.
                JObject createJson = new JObject
                {
                    ["data"] = new JArray
                    {
                        new JObject { ["name"] = "displayName", ["value"] = gruppenname },
                        new JObject { ["name"] = "extensionNumber", ["value"] = nebenstelle },
                        new JObject { ["name"] = "pickUpGroup", ["value"] = checkBox1.Checked }
                    }
                };

                // Compact form; the same string is hashed for the old-API signature and sent, so
                // it must not change in between.
                Json = createJson.ToString(Formatting.None);
                // An old-style path; ApiPfadErmitteln rewrites it to the new prefix when the new
                // API is active.
                URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/group-services";

                // The response body is discarded; any failure arrives as an exception.
                ApiPost(URLerweiterung, Json);

                // Refreshes the group list only when that window exists and has not been disposed.
                if (Gruppen.instance != null && !Gruppen.instance.IsDisposed)
                {
                    Gruppen.instance.gruppenauslesen();
                }

                MessageBox.Show("Gruppe erfolgreich erstellt!", "Erfolg", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Close();
            }
            catch (Exception ex)
            {
                // The form stays open after an error so the user can correct input and try again.
                Klaase.log.LogFehler("Gruppenerstellen", "Fehler beim Erstellen der Gruppe", ex);

                MessageBox.Show(
                    "Fehler beim Erstellen der Gruppe:" + Environment.NewLine + Environment.NewLine + ex.Message,
                    "Fehler",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Blank counts as missing; runs before any request is built.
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

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void textBox2_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Setting Handled discards the key; control characters such as Backspace pass through.
            if (!char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar))
            {
                e.Handled = true;
            }
        }

        #region Code-Managed Comparision

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout: wires textBox2's KeyPress to the digit filter, "Abbrechen" to closing
        /// the dialog and "Anlegen" to creating the group.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Gruppenerstellen));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(27, 30);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(88, 16);
            this.label1.TabIndex = 0;
            this.label1.Text = "Gruppenname";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(27, 77);
            this.label2.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(116, 16);
            this.label2.TabIndex = 1;
            this.label2.Text = "Interne Rufnummer";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(176, 27);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(227, 22);
            this.textBox1.TabIndex = 2;
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(176, 74);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(227, 22);
            this.textBox2.TabIndex = 3;
            this.textBox2.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox2_KeyPress);
            // 
            // checkBox1
            // 
            this.checkBox1.AutoSize = true;
            this.checkBox1.Location = new System.Drawing.Point(30, 115);
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.Size = new System.Drawing.Size(112, 20);
            this.checkBox1.TabIndex = 4;
            this.checkBox1.Text = "Pickup Gruppe";
            this.checkBox1.UseVisualStyleBackColor = true;
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(30, 150);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(85, 23);
            this.button1.TabIndex = 5;
            this.button1.Text = "Abbrechen";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(318, 150);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(85, 23);
            this.button2.TabIndex = 6;
            this.button2.Text = "Anlegen";
            this.button2.UseVisualStyleBackColor = true;
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // Gruppenerstellen
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(441, 195);
            this.Controls.Add(this.button2);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.checkBox1);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "Gruppenerstellen";
            this.Text = "Gruppenerstellen";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private Label label1;
        private Label label2;
        private TextBox textBox1;
        private TextBox textBox2;
        private CheckBox checkBox1;
        private Button button1;
        private Button button2;

        #endregion
    }
}
