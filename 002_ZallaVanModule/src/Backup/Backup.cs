/*
 * Builds an encrypted backup of one customer's configuration from a remote telephony API, choosing
 * between two API generations by the form of the configured API key. Each request path is first
 * mapped onto the active API's tenant base. The request is then signed either with a cached OAuth
 * bearer token or with an HMAC-SHA1 signature over method, date and path. ApiGetResponse retries
 * once after a 401 on the new API by dropping the cached token, and ApiWebExceptionErstellen puts
 * status, URL and response body into the thrown exception. The button handler runs the backup on a
 * worker thread: it creates a fresh working folder, runs the collection steps, zips the folder
 * into the chosen target, encrypts the zip and removes the intermediate files.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.IO.Compression;
using System.Security.Policy;
using System.Security.Cryptography.X509Certificates;
using System.Net;
using System.Xml.Serialization;
using System.Reflection;
using System.Linq.Expressions;
using System.Security.Policy;
using System.Net.Http;
using System.Security.Cryptography;
using System.Net;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Properties = ZallaVan.Properties;
using System.IO;
using System.Net;
using System.Text;
using System.Linq;
using static System.Windows.Forms.VisualStyles.VisualStyleElement.ToolTip;
using System.Net;
using System.Data;
using System.Security.Policy;
using System.Net.Http;
using Newtonsoft.Json.Linq;

namespace ZallaVan.Module.Backup
{
    public partial class Backup : System.Windows.Forms.Form
    {
        // Alt: Portal-API (/api/... / HMAC-Signatur)
        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        // Neu: Configuration API (Bearer Access-Token / /configuration/v1/...)
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        /// <summary>
        /// Token endpoint; AccessTokenHolen posts to it, and only while the new API is active.
        /// </summary>
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;

        // ProgressBar UI controls
        private Panel progressPanel;
        private Label lblProgressTitle;
        private Label lblProgressStatus;
        private Label lblProgressCount;
        private ProgressBar progressBar;
        private Panel panel1;
        private Panel panel3;
        private Button button1;
        private FolderBrowserDialog folderBrowserDialog1;
        private ProgressBar progressBar1;

        /// <summary>
        /// ID of the target currently being processed, which IstZulaessigerBackupLink uses to
        /// restrict accepted links.
        /// </summary>
        public string zielzumabarbeiten { get; set; }
        /// <summary>
        /// Its prefix decides which API is active (see IstNeueApi). On the new API it is the client
        /// ID in the Basic credentials of the token request. On the old API it is sent in clear
        /// beside the HMAC in the Authorization header.
        /// </summary>
        public string ApiKey = ZallaVan.Properties.Settings.Default.ApiKey;
        /// <summary>
        /// On the new API it is the client secret in the token request's Basic credentials; on the
        /// old API it is the HMAC key.
        /// </summary>
        public string SecretKey = ZallaVan.Properties.Settings.Default.SecretKey;
        public string Anlage = "";
        public string URLerweiterung = "";
        /// <summary>
        /// It is trimmed and URL-escaped into every tenant path, but used unescaped in the working
        /// folder and backup file names.
        /// </summary>
        public string KundenAnlage = ZallaVan.Properties.Settings.Default.KundenAnlage;
        public string SKNummer = ZallaVan.Properties.Settings.Default.SKNummer;

        /// <summary>
        /// Guards _accessToken and its expiry together. The token fetch itself runs while this lock
        /// is held, so concurrent callers wait for one fetch.
        /// </summary>
        private readonly object _tokenLock = new object();
        private string _accessToken = "";
        /// <summary>
        /// UTC instant after which the cached token counts as expired; MinValue forces the next
        /// call to fetch.
        /// </summary>
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;

        // Fortschrittsanzeige
        int totalSteps = 100;
        HashSet<string> verarbeiteteItems = new HashSet<string>();
        HashSet<string> processedLinks = new HashSet<string>();

        private System.ComponentModel.IContainer components = null;

        public Backup()
        {
            InitializeComponent();
            // Sets the protocol process-wide, replacing the previous set, so it also applies to
            // the token request and every later HttpWebRequest.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        private bool IstNeueApi
        {
            get
            {
                // Example: " X-API-abc" is trimmed and matches the prefix case-insensitively, so
                // it selects the new API. A blank key selects the old one.
                return !string.IsNullOrWhiteSpace(ApiKey)
                    && ApiKey.Trim().StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);
            }
        }

        private string TenantBasisPfad
        {
            get
            {
                // Null becomes empty and the trimmed value is escaped, so an ID "K 1" appears as
                // "K%201" in the path.
                string kunde = Uri.EscapeDataString((KundenAnlage ?? "").Trim());
                return IstNeueApi
                    ? "/configuration/v1/tenants/" + kunde
                    : "/api/customers/" + kunde;
            }
        }

        private string AktiveApiBasisUrl
        {
            get { return IstNeueApi ? NeueApiHost : AlteApiBasisUrl; }
        }

        private string AktiverApiName
        {
            get { return IstNeueApi ? "Neue Configuration API" : "Alte Portal-API"; }
        }

        private string NormalisiereApiPfad(string href)
        {
            if (string.IsNullOrWhiteSpace(href))
                throw new ArgumentException("Der NFON-API-Pfad ist leer.", "href");

            string pfad = href.Trim();
            Uri ausLink;
            // Only absolute http or https links are cut down to path and query. Their host is
            // dropped, so the active base URL is used instead.
            if (Uri.TryCreate(pfad, UriKind.Absolute, out ausLink) && ausLink.Scheme.StartsWith("http"))
                pfad = ausLink.PathAndQuery;

            if (!pfad.StartsWith("/"))
                pfad = "/" + pfad;

            // Pfade der alten und der neuen API sowie tenant-relative Pfade werden
            // auf die Tenant-Basis der aktiven API abgebildet.
            string kunde = Uri.EscapeDataString((KundenAnlage ?? "").Trim());
            string alteBasis = "/api/customers/" + kunde;
            string neueBasis = "/configuration/v1/tenants/" + kunde;
            string nachfolgendeRoute = "/tenants/" + kunde;

            // The three bases are tried in this order, case-insensitively. The rest after the
            // matched base, including any query, is appended to the active base.
            if (pfad.StartsWith(alteBasis, StringComparison.OrdinalIgnoreCase))
                return TenantBasisPfad + pfad.Substring(alteBasis.Length);
            if (pfad.StartsWith(neueBasis, StringComparison.OrdinalIgnoreCase))
                return TenantBasisPfad + pfad.Substring(neueBasis.Length);
            if (pfad.StartsWith(nachfolgendeRoute, StringComparison.OrdinalIgnoreCase))
                return TenantBasisPfad + pfad.Substring(nachfolgendeRoute.Length);

            // Matching is by prefix only, so "/devices" also accepts "/devices-x", while
            // "/targets/" needs its trailing slash.
            string[] tenantRelativ = new string[]
            {
                "/targets/",
                "/announcements",
                "/phone-books",
                "/speed-dials",
                "/devices",
                "/call-recording",
                "/ip-whitelist",
                "/basic-data",
                "/licenses",
                "/references",
                "/queue-profiles",
                "/jobs"
            };

            foreach (string praefix in tenantRelativ)
            {
                if (pfad.StartsWith(praefix, StringComparison.OrdinalIgnoreCase))
                    return TenantBasisPfad + pfad;
            }

            // Alle übrigen Pfade bleiben unverändert.
            return pfad;
        }

        /// <summary>
        /// Yields the same URL that ApiGetRequestErstellen requests. ApiGetResponse uses it for
        /// error messages. Trailing slashes of the base are trimmed because the normalized path
        /// always starts with "/".
        /// </summary>
        private string ApiUrlErstellen(string href)
        {
            return AktiveApiBasisUrl.TrimEnd('/') + NormalisiereApiPfad(href);
        }

        /// <summary>
        /// Returns the cached token while it is still valid, an empty string on the old API, or a
        /// new token from a client-credentials grant with Basic auth of the trimmed key and secret.
        /// A non-blank cached token is returned before the API check.
        /// </summary>
        private string AccessTokenHolen()
        {
            lock (_tokenLock)
            {
                if (!string.IsNullOrWhiteSpace(_accessToken) && DateTime.UtcNow < _accessTokenGueltigBisUtc)
                    return _accessToken;
                if (!IstNeueApi)
                    return "";
                if (string.IsNullOrWhiteSpace(ApiKey) || string.IsNullOrWhiteSpace(SecretKey))
                    throw new InvalidOperationException("API-Key oder Secret-Key für die neue NFON API fehlt.");

                string body = "grant_type=client_credentials";
                byte[] bodyBytes = Encoding.UTF8.GetBytes(body);

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(OAuthTokenUrl);
                req.Method = "POST";
                req.ContentType = "application/x-www-form-urlencoded";
                req.Accept = "application/json";
                req.UserAgent = "ZallaVan/1.0 (" + KundenAnlage + ")";
                req.Timeout = 30000;
                req.ReadWriteTimeout = 30000;
                req.ContentLength = bodyBytes.Length;

                string rohzeichenfolge = ApiKey.Trim() + ":" + SecretKey.Trim();
                req.Headers[System.Net.HttpRequestHeader.Authorization] =
                    "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(rohzeichenfolge));

                using (Stream stream = req.GetRequestStream())
                {
                    stream.Write(bodyBytes, 0, bodyBytes.Length);
                }

                try
                {
                    using (HttpWebResponse response = (HttpWebResponse)req.GetResponse())
                    using (Stream stream = response.GetResponseStream())
                    using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                    {
                        string json = reader.ReadToEnd();
                        JObject token = JObject.Parse(json);
                        // The token is stored before the blank check. A blank value can never be
                        // served from the cache, because the validity test also requires a
                        // non-blank token.
                        _accessToken = token.Value<string>("access_token") ?? "";
                        // A missing expires_in falls back to 300 seconds.
                        int ablauf = token.Value<int?>("expires_in") ?? 300;
                        if (string.IsNullOrWhiteSpace(_accessToken))
                            throw new InvalidOperationException("NFON hat keinen Access-Token geliefert. Antwort: " + json);
                        // Expiry is moved 60 seconds early but kept at least 30 seconds.
                        // expires_in 3600 gives 3540 s, 300 gives 240 s, and 50 gives max(30, -10)
                        // = 30 s.
                        _accessTokenGueltigBisUtc = DateTime.UtcNow.AddSeconds(Math.Max(30, ablauf - 60));
                        return _accessToken;
                    }
                }
                catch (WebException ex)
                {
                    // Transport failures and HTTP error statuses are both wrapped with the token
                    // URL; JSON parse errors pass through unwrapped.
                    throw ApiWebExceptionErstellen("OAuth-Anmeldung", OAuthTokenUrl, ex);
                }
            }
        }

        /// <summary>
        /// Forces the next AccessTokenHolen call to fetch again; ApiGetResponse calls this after a
        /// 401.
        /// </summary>
        private void AccessTokenZuruecksetzen()
        {
            lock (_tokenLock)
            {
                _accessToken = "";
                _accessTokenGueltigBisUtc = DateTime.MinValue;
            }
        }

        /// <summary>
        /// Creates, but does not send, a signed GET for the normalized path. The timeout covers
        /// both the connection and the reading of the response. On the new API this may block on,
        /// or throw from, a token fetch.
        /// </summary>
        private HttpWebRequest ApiGetRequestErstellen(string href, int timeout, string acceptHeader = null)
        {
            string apiPfad = NormalisiereApiPfad(href);
            string url = AktiveApiBasisUrl.TrimEnd('/') + apiPfad;

            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
            req.Method = "GET";
            req.Timeout = timeout;
            req.ReadWriteTimeout = timeout;
            req.UserAgent = "ZallaVan/1.0 (" + KundenAnlage + ")";
            req.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            // Accept wird gesetzt, außer bei der neuen API mit application/json.
            if (!string.IsNullOrWhiteSpace(acceptHeader) &&
                (!IstNeueApi || !string.Equals(acceptHeader, "application/json", StringComparison.OrdinalIgnoreCase)))
            {
                req.Accept = acceptHeader;
            }

            if (IstNeueApi)
            {
                req.Headers[System.Net.HttpRequestHeader.Authorization] =
                    "Bearer " + AccessTokenHolen();
            }
            else
            {
                // The same RFC 1123 string is signed and also sent in the date header below, so
                // both must come from this one value.
                string gmt = DateTime.UtcNow.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
                // The signed string holds method, date and the normalized path with any query, one
                // per line; the host is not covered.
                string signString = "GET" + "\n" + gmt + "\n" + apiPfad;

                byte[] keyBytes = Encoding.UTF8.GetBytes(SecretKey ?? "");
                byte[] msgBytes = Encoding.UTF8.GetBytes(signString);
                byte[] hash;
                using (HMACSHA1 hmacSha1 = new HMACSHA1(keyBytes))
                {
                    hash = hmacSha1.ComputeHash(msgBytes);
                }
                string hash64 = Convert.ToBase64String(hash);

                req.Headers.Add("x-nfon-date", gmt);
                req.Headers[System.Net.HttpRequestHeader.Authorization] =
                    "NFON-API " + ApiKey + ":" + hash64;
            }

            return req;
        }

        /// <summary>
        /// Returns the open response, which the caller must dispose. The second attempt runs only
        /// after a 401 on the new API in the first attempt. Every other WebException, and a 401 on
        /// the second attempt, is wrapped and thrown at once.
        /// </summary>
        private HttpWebResponse ApiGetResponse(string href, int timeout = 30000, string acceptHeader = null)
        {
            string apiUrl = ApiUrlErstellen(href);
            int maxVersuche = 2;

            for (int versuch = 0; versuch < maxVersuche; versuch++)
            {
                HttpWebRequest req = ApiGetRequestErstellen(href, timeout, acceptHeader);

                try
                {
                    return (HttpWebResponse)req.GetResponse();
                }
                catch (WebException ex)
                {
                    HttpWebResponse response = ex.Response as HttpWebResponse;

                    // Bei 401 ein neues Token holen und genau einmal wiederholen.
                    // Kein blindes Wiederholen anderer Fehler.
                    if (IstNeueApi && versuch == 0 && response != null && response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        // The failed response is closed before retrying, which releases its
                        // connection.
                        response.Close();
                        AccessTokenZuruecksetzen();
                        continue;
                    }

                    throw ApiWebExceptionErstellen(AktiverApiName, apiUrl, ex);
                }
            }

            // Every path must end in a return or throw. The second attempt itself always returns
            // or throws, so this only guards the loop's end.
            throw new InvalidOperationException("Der NFON-Aufruf konnte nicht ausgeführt werden: " + apiUrl);
        }

        /// <summary>
        /// Reads the whole body as UTF-8 and disposes the response. Errors arrive already wrapped
        /// by ApiGetResponse, and no Accept header is sent.
        /// </summary>
        private string ApiGetText(string href, int timeoutMs = 30000)
        {
            using (HttpWebResponse response = ApiGetResponse(href, timeoutMs))
            using (Stream stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Keeps the WebException as InnerException. Example: a 404 gives a message
        /// "&lt;bereich&gt; fehlgeschlagen.", then "HTTP: 404 NotFound", then the URL, a blank line
        /// and the response body.
        /// </summary>
        private Exception ApiWebExceptionErstellen(string bereich, string requestUrl, WebException ex)
        {
            HttpWebResponse response = ex.Response as HttpWebResponse;
            if (response == null)
            {
                return new Exception(
                    bereich + " fehlgeschlagen." + Environment.NewLine +
                    "URL: " + requestUrl + Environment.NewLine +
                    ex.Message,
                    ex);
            }

            string responseBody = "";
            // The status is read before the body, so it is still reported if reading the body
            // fails.
            HttpStatusCode statusCode = response.StatusCode;
            try
            {
                // Disposing the response here consumes it. Read failures are swallowed, so the
                // message still carries the status and URL, with an empty body.
                using (response)
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    responseBody = reader.ReadToEnd();
                }
            }
            catch
            {
            }

            return new Exception(
                bereich + " fehlgeschlagen." + Environment.NewLine +
                "HTTP: " + (int)statusCode + " " + statusCode.ToString() + Environment.NewLine +
                "URL: " + requestUrl + Environment.NewLine +
                Environment.NewLine + responseBody,
                ex);
        }

        /// <summary>
        /// Example with K1, target 10 and the new API:
        /// ".../tenants/K1/targets/phone-extensions/10/x" and ".../phone-extensions/10" pass.
        /// ".../phone-extensions/100" and a link in an unlisted area fail, because the path must
        /// lie under one of the listed service areas.
        /// </summary>
        private bool IstZulaessigerBackupLink(string href)
        {
            string apiPfad = NormalisiereApiPfad(href);
            string basislinie = TenantBasisPfad + "/targets/";
            string aktuellesZiel = zielzumabarbeiten ?? "";

            // Der Service-Bereich, in dem das aktuell verarbeitete Ziel erwartet wird.
            string[] servicePfade = new string[]
            {
                "phone-extensions",
                "group-services",
                "queue-services",
                "time-control-services",
                "ivr-services",
                "virtual-fax-extensions",
                "skill-services",
                "conference-services"
            };

            foreach (string servicePfad in servicePfade)
            {
                // The path must lie under one of the listed service areas followed by the current
                // target ID and then its end, '/' or '?', so ID 10 does not take 100. If
                // zielzumabarbeiten is null or empty, every target in those areas is accepted.
                string erwarteterPrefix = basislinie + servicePfad + "/" + aktuellesZiel;
                if (apiPfad.StartsWith(erwarteterPrefix, StringComparison.OrdinalIgnoreCase)
                    && (aktuellesZiel == "" || apiPfad.Length == erwarteterPrefix.Length || "/?".IndexOf(apiPfad[erwarteterPrefix.Length]) >= 0))
                    return true;
            }
            return false;
        }

        private void Backup_Load(object sender, EventArgs e)
        {
        }

        public string zipdatei { get; set; }

        /// <summary>
        /// The async void handler runs the backup on the thread pool so the window keeps
        /// responding. Code after the await resumes on the UI thread, which is where the message
        /// boxes and the finally block touch the controls.
        /// </summary>
        private async void button1_Click(object sender, EventArgs e)
        {
            if (folderBrowserDialog1.ShowDialog() != DialogResult.OK)
                return;

            ShowProgress("Erstelle und verschlüssele Backup...", 1);
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            button1.Enabled = false;

            try
            {
                // SelectedPath is read inside the lambda on the worker thread, after the dialog
                // has closed.
                await Task.Run(() => BackupErstellenUndVerschluesseln(folderBrowserDialog1.SelectedPath));
                MessageBox.Show("Sicherung wurde erfolgreich gespeichert und verschlüsselt.",
                    "Sicherung abgeschlossen",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fehler bei der Sicherung: " + ex.Message,
                    "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on success and failure alike, so the button is re-enabled after every
                // attempt.
                progressBar1.Visible = false;
                button1.Enabled = true;
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
        }

        /// <summary>
        /// All preconditions are checked before anything on disk changes.
        /// </summary>
        private void BackupErstellenUndVerschluesseln(string zielPfad)
        {
            if (string.IsNullOrWhiteSpace(zielPfad))
                throw new ArgumentException("Der Zielpfad ist leer.", "zielPfad");
            if (string.IsNullOrWhiteSpace(KundenAnlage))
                throw new InvalidOperationException("Die Kundenanlage ist nicht eingestellt.");
            if (string.IsNullOrWhiteSpace(ApiKey) || string.IsNullOrWhiteSpace(SecretKey))
                throw new InvalidOperationException("API-Key oder Secret-Key ist nicht eingestellt.");

            // The working folder path is relative, so it resolves against the process's current
            // directory. An existing folder is deleted first, so leftovers from an earlier run do
            // not end up in the zip.
            string tempBackupOrdner = Path.Combine("Backup", KundenAnlage);
            // Local time is written with dots and an underscore, which keeps characters such as
            // ':' out of the file name. The .zip and .tw files share this stem.
            string zeitstempel = DateTime.Now.ToString("dd.MM.yyyy_HH.mm.ss");
            string temporaereZipDatei = Path.Combine(
                zielPfad, "Backup-" + KundenAnlage + "-" + zeitstempel + ".zip");
            string endgueltigeDatei = Path.Combine(
                zielPfad, "Backup-" + KundenAnlage + "-" + zeitstempel + ".tw");

            if (Directory.Exists(tempBackupOrdner))
                Directory.Delete(tempBackupOrdner, true);
            Directory.CreateDirectory(tempBackupOrdner);

            try
            {
                // The collection steps run in this fixed order on the worker thread. An exception
                // in any of them skips zipping and encryption, but the finally block still removes
                // the working folder.
                NebenstellenAuslesenUndLinksVerarbeiten();
                GruppenAuslesenUndLinksVerarbeiten();
                WarteschlangenAuslesenUndLinksVerarbeiten();
                faxAuslesenUndLinksVerarbeiten();
                skillAuslesenUndLinksVerarbeiten();
                telkoAuslesenUndLinksVerarbeiten();
                zeitsteuerungenAuslesenUndLinksVerarbeiten();
                sprachdialogeAuslesenUndLinksVerarbeiten();

                ansagenAuslesenUndLinksVerarbeiten();
                voicemailAnsagenAuslesenUndSichern();
                telefonbuchAuslesenUndLinksVerarbeiten();

                // Same-named outputs are removed first, because CreateFromDirectory throws if the
                // zip already exists.
                if (File.Exists(temporaereZipDatei))
                    File.Delete(temporaereZipDatei);
                if (File.Exists(endgueltigeDatei))
                    File.Delete(endgueltigeDatei);

                // With false, the folder's contents go to the zip root without the folder name as
                // an entry.
                ZipFile.CreateFromDirectory(
                    tempBackupOrdner,
                    temporaereZipDatei,
                    CompressionLevel.Optimal,
                    false);

                // The zip is encrypted into the .tw file with a fixed password. The finally block
                // then deletes the plain zip, so only the .tw output remains in the target folder.
                DateiAESVerschluesseln(
                    temporaereZipDatei,
                    endgueltigeDatei,
                    "BACKUP_PASSWORD_PLACEHOLDER");
            }
            finally
            {
                // Runs on failure too, removing any partial zip and the working folder.
                if (File.Exists(temporaereZipDatei))
                    File.Delete(temporaereZipDatei);
                if (Directory.Exists(tempBackupOrdner))
                    Directory.Delete(tempBackupOrdner, true);
            }
        }

    }
}
