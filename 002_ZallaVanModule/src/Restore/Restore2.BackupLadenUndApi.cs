/*
 * Restores configuration from an encrypted .tw backup. Loading a backup decrypts and unzips it
 * into a temp folder, reads the backed-up tenant from the stored hrefs, and fills the list with
 * the entries of the chosen category. All API traffic goes through ApiRequest. It maps any path
 * onto the active API and signs each request either with an HMAC (legacy API) or with a cached
 * OAuth bearer token; the ApiKey prefix decides which. The token and its expiry are shared fields
 * that are fetched lazily and reset once after a 401. Tempordner and kategorie link loading and
 * display, so the list stays empty until a backup has been loaded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZallaVan.Module.Restore
{
    public partial class Restore2 : Form
    {
        /// <summary>
        /// These properties read Settings.Default on every access, so a changed setting takes
        /// effect on the next request.
        /// </summary>
        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;
        /// <summary>
        /// The legacy content type keeps its capital J because the same value goes into both the
        /// Content-Type header and the signed string, and the two must stay identical.
        /// </summary>
        private const string AlterContentType = "application/Json";
        private const string NeuerContentType = "application/json";

        /// <summary>
        /// ApiKey decides which API is active (see IstNeueApi) and acts as the user part of both
        /// authentication methods.
        /// </summary>
        public string ApiKey = ZallaVan.Properties.Settings.Default.ApiKey;
        public string SecretKey = ZallaVan.Properties.Settings.Default.SecretKey;
        /// <summary>
        /// KundenAnlage is the tenant every request is sent to; paths and hrefs from the backup are
        /// rewritten to it.
        /// </summary>
        public string KundenAnlage = ZallaVan.Properties.Settings.Default.KundenAnlage;
        public string URLerweiterung = "";
        public string offset = "0";
        public string Gesamtanzahl = "0";
        public string Tempordner = "";
        public string kategorie = "";
        public string alteanlage = "";
        public string anderanlage = "";
        public string schau = "";
        public string SprachdialogServiceCode = "";
        public string SprachdialogTarget = "ivr-services";
        public List<(string Name, string Nummer)> AlleNebenstellen = new List<(string Name, string Nummer)>();
        public List<(string Name, string Nummer)> AlleGruppen = new List<(string Name, string Nummer)>();
        public List<(string Name, string Nummer)> Allewarteschlangen = new List<(string Name, string Nummer)>();
        public List<(string Name, string Nummer)> Allezeit = new List<(string Name, string Nummer)>();
        public List<(string Name, string Nummer)> AlleSkills = new List<(string Name, string Nummer)>();
        public List<(string Name, string Nummer)> AlleFax = new List<(string Name, string Nummer)>();
        public List<(string Name, string Nummer)> AlleSprachdialoge = new List<(string Name, string Nummer)>();

        /// <summary>
        /// An empty token with an expiry of MinValue means no token is held, which forces a fetch
        /// on the next AccessTokenSicherstellen call.
        /// </summary>
        private string _accessToken = string.Empty;
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;

        public Restore2()
        {
            InitializeComponent();
            InitializeProgressBar();
        }

        /// <summary>
        /// Evaluated on every use, so changing ApiKey switches the base URL, path mapping and
        /// authentication together.
        /// </summary>
        private bool IstNeueApi
        {
            get
            {
                // Only keys with the "x-api-" prefix select the token method.
                return !string.IsNullOrWhiteSpace(ApiKey) &&
                       ApiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Only used to label error messages.
        /// </summary>
        private string AktiverApiName
        {
            get { return IstNeueApi ? "Neue Configuration API" : "Alte Portal-API"; }
        }

        // ======================
        // === BACKUP LADEN
        // ======================
        private void button1_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Sicherung (*.tw)|*.tw";
                dialog.Title = "Backup auswählen";
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;

                // Any failure in decryption, extraction or page parsing lands in the error box.
                // The success text quotes alteanlage, which is empty when no page held a tenant
                // href.
                try
                {
                    BackupLaden(dialog.FileName);
                    MessageBox.Show("Die Sicherung der Anlage " + alteanlage + " wurde geladen.", "Backup", MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Die Sicherung konnte nicht geladen werden: " + ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Entschlüsselt die .tw-Datei (Gegenstück zu Backup.DateiAESVerschluesseln: gleiches Passwort, gleiches Salz,
        /// die ersten 16 Bytes sind der IV) und entpackt sie nach Tempordner.
        /// </summary>
        private void BackupLaden(string datei)
        {
            // The working folder is wiped and recreated on every load so pages of an earlier
            // backup never mix with the new one.
            Tempordner = Path.Combine(Path.GetTempPath(), "ZallaVan_Restore");
            if (Directory.Exists(Tempordner))
                Directory.Delete(Tempordner, true);
            Directory.CreateDirectory(Tempordner);

            // The decrypted zip is a temporary file that the finally below deletes, even when
            // extraction fails.
            string zipDatei = Path.Combine(Path.GetTempPath(), "ZallaVan_Restore.zip");
            // The key comes from PBKDF2 with a fixed password and salt and 50000 iterations,
            // giving 32 bytes (AES-256). Password, salt, iteration count and key length must match
            // the encrypting side exactly, or decryption fails.
            byte[] salt = Encoding.UTF8.GetBytes("<SALT_PLACEHOLDER>");
            using (Aes aes = Aes.Create())
            using (var key = new Rfc2898DeriveBytes("BACKUP_PASSWORD_PLACEHOLDER", salt, 50000))
            {
                aes.Key = key.GetBytes(32);
                byte[] iv = new byte[16];
                using (var fsIn = new FileStream(datei, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    // The file starts with 16 IV bytes followed by the ciphertext. Reading the IV
                    // first leaves the stream at the ciphertext when the CryptoStream wraps it.
                    fsIn.Read(iv, 0, iv.Length);
                    aes.IV = iv;
                    using (var cs = new CryptoStream(fsIn, aes.CreateDecryptor(), CryptoStreamMode.Read))
                    using (var fsOut = new FileStream(zipDatei, FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        cs.CopyTo(fsOut);
                    }
                }
            }

            try
            {
                // Extraction goes into the folder that was just emptied, so entries cannot collide
                // with leftover files.
                ZipFile.ExtractToDirectory(zipDatei, Tempordner);
            }
            finally
            {
                File.Delete(zipDatei);
            }

            // Die Anlage der Sicherung steht in den Hrefs der gesicherten Seiten.
            alteanlage = "";
            // Every .txt page is scanned and the first match wins. For example,
            // "/configuration/v1/tenants/K%201234/targets" yields group 1 "K%201234", which
            // unescapes to "K 1234".
            foreach (string seite in Directory.GetFiles(Tempordner, "*.txt", SearchOption.AllDirectories))
            {
                Match treffer = Regex.Match(File.ReadAllText(seite), "(?:/api/customers/|/configuration/v1/tenants/)([^/\"?]+)");
                if (treffer.Success)
                {
                    alteanlage = Uri.UnescapeDataString(treffer.Groups[1].Value);
                    break;
                }
            }

            // A case-insensitive comparison: a backup tenant of "k1234" with KundenAnlage " K1234
            // " gives "Nein". An empty alteanlage gives "Ja" unless KundenAnlage is blank.
            anderanlage = string.Equals(alteanlage, KundenAnlage.Trim(), StringComparison.OrdinalIgnoreCase) ? "Nein" : "Ja";
            listView2.Items.Clear();
            // After a reload, a category chosen earlier is shown again straight away.
            if (!string.IsNullOrEmpty(kategorie))
                KategorieAnzeigen();
        }

        private void comboBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // With nothing selected, kategorie becomes empty, which hits the default branch below
            // and leaves the list empty.
            kategorie = comboBox1.SelectedItem?.ToString() ?? "";
            KategorieAnzeigen();
        }

        /// <summary>
        /// Füllt listView2 aus den Listenseiten der gewählten Kategorie in der Sicherung: Spalte 0 Nummer bzw. Code,
        /// Spalte 1 Name.
        /// </summary>
        private void KategorieAnzeigen()
        {
            // Clearing first means every early return leaves an empty list rather than rows from
            // the previous category or backup.
            listView2.Items.Clear();
            if (string.IsNullOrEmpty(Tempordner) || !Directory.Exists(Tempordner))
                return;

            string muster;
            // serviceNumber is the default number field and applies to Gruppen, Warteschlangen,
            // Skills, Zeitsteuerung and Sprachdialoge.
            string nummernfeld = "serviceNumber";
            // The cases must match the comboBox1 items exactly, including lowercase "fax". Some
            // file prefixes differ from the item text, e.g. "Zeitsteuerung" reads
            // Zeitsteuerungen_*.txt.
            switch (kategorie)
            {
                case "Nebenstellen": muster = "Nebenstellen_*.txt"; nummernfeld = "extensionNumber"; break;
                case "Gruppen": muster = "Gruppen_*.txt"; break;
                case "Warteschlangen": muster = "Warteschlangen_*.txt"; break;
                case "Skills": muster = "Skills_*.txt"; break;
                case "Zeitsteuerung": muster = "Zeitsteuerungen_*.txt"; break;
                case "Sprachdialoge": muster = "Sprachdialoge_*.txt"; break;
                case "fax": muster = "Faxe_*.txt"; nummernfeld = "extensionNumber"; break;
                case "Telefonkonferenz": muster = "Telefonkonferenzen_*.txt"; nummernfeld = "service"; break;
                case "Ansagen": muster = "Ansagen_*.txt"; nummernfeld = ""; break;
                default: return;
            }

            // Pages are sorted by their full path string so rows come out in the same order on
            // every load.
            foreach (string seite in Directory.GetFiles(Tempordner, muster, SearchOption.AllDirectories).OrderBy(d => d))
            {
                // A page that is not a JSON object makes JObject.Parse throw, and that exception
                // propagates. Pages without an "items" array are skipped.
                JArray items = JObject.Parse(File.ReadAllText(seite))["items"] as JArray;
                if (items == null) continue;

                foreach (JObject item in items.OfType<JObject>())
                {
                    // Ansagen haben keine Nummer im Datenteil, ihr Code ist der letzte Teil des Hrefs.
                    string nummer = nummernfeld == ""
                        ? (item["href"]?.ToString() ?? "").TrimEnd('/').Split('/').Last()
                        : GetDataValue(item, nummernfeld);
                    // If neither name nor displayName is present, the row is still listed with an
                    // empty name column.
                    string name = GetDataValue(item, "name");
                    if (string.IsNullOrEmpty(name))
                        name = GetDataValue(item, "displayName");

                    // Backup sichert nur Einträge mit Nummer, nur diese lassen sich wiederherstellen.
                    if (string.IsNullOrEmpty(nummer)) continue;

                    ListViewItem zeile = new ListViewItem(nummer);
                    zeile.SubItems.Add(name);
                    listView2.Items.Add(zeile);
                }
            }
        }

        // ======================
        // === API
        // ======================
        private string ApiGet(string resource)
        {
            // Each wrapper passes tokenRetryErlaubt = true, allowing one retry after a 401 on the
            // token API.
            return ApiRequest("GET", resource, null, null, null, true);
        }

        private void ApiPut(string resource, string json)
        {
            // A null JSON string becomes an empty body that still counts as a body: Content-Length
            // 0 and, on the legacy API, the MD5 of zero bytes is signed.
            ApiRequest("PUT", resource, Encoding.UTF8.GetBytes(json ?? string.Empty), null, null, true);
        }

        private string ApiPost(string resource, string json)
        {
            return ApiRequest("POST", resource, Encoding.UTF8.GetBytes(json ?? string.Empty), null, null, true);
        }

        private void ApiDelete(string resource)
        {
            ApiRequest("DELETE", resource, null, null, null, true);
        }

        /// <summary>
        /// Binary body (announcement audio); the content type and file name go into the headers.
        /// </summary>
        private void ApiPutDatei(string resource, byte[] inhalt, string inhaltstyp, string dateiname)
        {
            // The given content type replaces the JSON default under both authentication methods.
            ApiRequest("PUT", resource, inhalt, inhaltstyp, dateiname, true);
        }

        private string ApiRequest(string method, string resource, byte[] body, string inhaltstyp, string dateiname, bool tokenRetryErlaubt)
        {
            // The mapped path (with query, without host) is also what the legacy signature covers,
            // so the URL and the signature always agree.
            string apiPath = ApiPfadErmitteln(resource);
            string url = IstNeueApi
                ? NeueApiHost.TrimEnd('/') + apiPath
                : AlteApiBasisUrl.TrimEnd('/') + apiPath;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method.ToUpperInvariant();
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                request.UserAgent = "ZallaVan-Restore/1.0 (" + KundenAnlage + ")";

                bool mitBody = body != null;
                // The file name is only set for binary uploads; JSON calls pass null and send no
                // Content-Disposition.
                if (!string.IsNullOrEmpty(dateiname))
                    request.Headers["Content-Disposition"] = "attachment; filename=\"" + dateiname + "\"";

                if (IstNeueApi)
                {
                    // This may first POST to the token URL; its failure throws before the main
                    // request is sent.
                    AccessTokenSicherstellen();
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;

                    // On the token API the content type is only set when a body is sent, whereas
                    // the legacy branch always sets it because the value is part of the signature.
                    if (mitBody)
                        request.ContentType = inhaltstyp ?? NeuerContentType;
                }
                else
                {
                    // The legacy signature covers the exact body written below. GET and DELETE are
                    // signed with an empty body.
                    AlteApiAuthentifizierungSetzen(request, method, apiPath, body ?? new byte[0], inhaltstyp ?? AlterContentType);
                }

                if (mitBody)
                {
                    // ContentLength has to be set before GetRequestStream is opened.
                    request.ContentLength = body.Length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, body.Length);
                    }
                }

                // GetResponse throws a WebException for non-success statuses, which is how they
                // reach the catch below.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return AntwortLesen(response);
                }
            }
            catch (WebException ex)
            {
                // ex.Response is null for failures without an HTTP answer, such as a timeout; the
                // status text then falls back to ex.Status, e.g. "Timeout".
                HttpWebResponse response = ex.Response as HttpWebResponse;
                HttpStatusCode? statusCode = response == null ? (HttpStatusCode?)null : response.StatusCode;

                // Only the token method retries, and only once on 401.
                if (IstNeueApi && tokenRetryErlaubt && statusCode == HttpStatusCode.Unauthorized)
                {
                    // The failed response is closed to free its connection, and the cached token
                    // is dropped. The recursive call passes false, so a second 401 goes to the
                    // exception path instead of looping.
                    if (response != null) response.Close();
                    AccessTokenZuruecksetzen();
                    return ApiRequest(method, resource, body, inhaltstyp, dateiname, false);
                }

                // The error body is read and the response disposed, so the server's explanation
                // ends up in the exception message.
                string responseText = response != null ? AntwortLesenUndSchliessen(response) : string.Empty;
                // Example: a 404 produces "404 NotFound".
                string statusText = statusCode.HasValue
                    ? ((int)statusCode.Value).ToString() + " " + statusCode.Value.ToString()
                    : ex.Status.ToString();

                throw new Exception(
                    "NFON-Aufruf fehlgeschlagen." + Environment.NewLine +
                    "API: " + AktiverApiName + Environment.NewLine +
                    "Methode: " + method.ToUpperInvariant() + Environment.NewLine +
                    "HTTP: " + statusText + Environment.NewLine +
                    "URL:" + Environment.NewLine + url + Environment.NewLine + Environment.NewLine +
                    responseText,
                    ex);
            }
        }

        private void AlteApiAuthentifizierungSetzen(HttpWebRequest request, string method, string apiPath, byte[] body, string inhaltstyp)
        {
            // Format "R" gives the RFC 1123 date in GMT; the same string is signed and sent in the
            // date header.
            string zeit = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
            // The hash covers the exact bytes that ApiRequest writes afterwards, so the body must
            // not change after signing.
            string md5 = Md5Hex(body);
            // The signature uses the content type exactly as it is sent in the header.
            request.ContentType = inhaltstyp;
            request.Accept = "*/*";
            request.Headers.Add("Content-MD5", md5);

            // Five parts joined by "\n": method, body MD5, content type, date and path with query.
            // Each part must match what is actually sent in the request.
            string stringToSign = method.ToUpperInvariant() + "\n" +
                                  md5 + "\n" +
                                  inhaltstyp + "\n" +
                                  zeit + "\n" +
                                  apiPath;

            string signature;
            // HMAC-SHA1 keyed with the ASCII bytes of SecretKey; a null secret is treated as an
            // empty key.
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(stringToSign)));
            }

            request.Headers.Add("x-nfon-date", zeit);
            // The header takes the form "<scheme> ApiKey:signature", with a Base64 signature.
            request.Headers[HttpRequestHeader.Authorization] = "NFON-API " + ApiKey + ":" + signature;
        }

        private void AccessTokenSicherstellen()
        {
            // The cached token is reused until its computed expiry, so most requests make no extra
            // call.
            if (!string.IsNullOrWhiteSpace(_accessToken) &&
                DateTime.UtcNow < _accessTokenGueltigBisUtc)
            {
                return;
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(OAuthTokenUrl);
            request.Method = "POST";
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            request.UserAgent = "ZallaVan-Restore/1.0 (" + KundenAnlage + ")";
            request.ContentType = "application/x-www-form-urlencoded";

            // Client credentials go into a Basic header as base64 of "ApiKey:SecretKey"; the form
            // body only carries the grant type.
            string credentials = ApiKey + ":" + SecretKey;
            request.Headers[HttpRequestHeader.Authorization] = "Basic " +
                Convert.ToBase64String(Encoding.UTF8.GetBytes(credentials));

            byte[] data = Encoding.UTF8.GetBytes("grant_type=client_credentials");
            request.ContentLength = data.Length;

            try
            {
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    string responseText = AntwortLesen(response);
                    JObject token = JObject.Parse(responseText);
                    _accessToken = token.Value<string>("access_token") ?? string.Empty;

                    // A missing expires_in counts as 300 seconds. Worked values: 3600 keeps the
                    // token for 3540 s, and 60 gives max(30, 0) = 30 s.
                    int expiresIn = token.Value<int?>("expires_in") ?? 300;
                    if (string.IsNullOrWhiteSpace(_accessToken))
                    {
                        throw new Exception("NFON hat keinen Access-Token geliefert." +
                                            Environment.NewLine + Environment.NewLine + responseText);
                    }

                    // The token is treated as expired 60 seconds early, but never sooner than 30 seconds.
                    _accessTokenGueltigBisUtc = DateTime.UtcNow.AddSeconds(Math.Max(30, expiresIn - 60));
                }
            }
            catch (WebException ex)
            {
                // Token errors are wrapped with the token URL and the response body; the fields
                // stay unchanged, so the next call tries again.
                HttpWebResponse response = ex.Response as HttpWebResponse;
                string responseText = response != null ? AntwortLesenUndSchliessen(response) : string.Empty;

                throw new Exception(
                    "Die OAuth-Anmeldung bei NFON ist fehlgeschlagen." + Environment.NewLine +
                    "Token-URL:" + Environment.NewLine + OAuthTokenUrl + Environment.NewLine + Environment.NewLine +
                    responseText,
                    ex);
            }
        }

        private void AccessTokenZuruecksetzen()
        {
            // Both fields are reset so AccessTokenSicherstellen cannot keep a token the server has
            // rejected.
            _accessToken = string.Empty;
            _accessTokenGueltigBisUtc = DateTime.MinValue;
        }

        /// <summary>
        /// Maps a path written for either API onto the active one, with the configured KundenAnlage as tenant.
        /// Paths without either root get the active prefix put in front.
        /// </summary>
        private string ApiPfadErmitteln(string resource)
        {
            string path = PfadAusUrlErmitteln(resource);
            // The tenant is URL-escaped and trimmed, so a value such as "K 1" becomes "K%201".
            string tenant = "/configuration/v1/tenants/" + Uri.EscapeDataString(KundenAnlage.Trim());
            string legacy = "/api/customers/" + Uri.EscapeDataString(KundenAnlage.Trim());

            // Examples with KundenAnlage "K5678" on the token API: "targets/x" becomes
            // "/configuration/v1/tenants/K5678/targets/x", and "/api/customers/K1234/targets/x"
            // gets the same result with the old tenant replaced. A path already on the active root
            // is returned unchanged, tenant included.
            if (IstNeueApi)
            {
                if (path.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                    return path;

                if (path.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                    return TenantPraefixErsetzen(path, "/api/customers/", tenant);

                // An empty resource gives just the tenant root, because ResourceNormalisieren
                // returns an empty string.
                return tenant + ResourceNormalisieren(path);
            }

            if (path.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                return path;

            if (path.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                return TenantPraefixErsetzen(path, "/configuration/v1/tenants/", legacy);

            return legacy + ResourceNormalisieren(path);
        }

        private static string TenantPraefixErsetzen(string kompletterPfad, string quellWurzel, string zielPraefix)
        {
            // The tenant segment runs from the end of the root up to the next slash. Example:
            // "/api/customers/K1/x" gives zielPraefix + "/x", "/api/customers/K1?a=1" gives
            // zielPraefix + "?a=1", and "/api/customers/K1" gives zielPraefix alone.
            int start = quellWurzel.Length;
            int naechsterSlash = kompletterPfad.IndexOf('/', start);

            if (naechsterSlash < 0)
            {
                int fragezeichen = kompletterPfad.IndexOf('?', start);
                if (fragezeichen >= 0) return zielPraefix + kompletterPfad.Substring(fragezeichen);
                return zielPraefix;
            }

            return zielPraefix + kompletterPfad.Substring(naechsterSlash);
        }

        private static string PfadAusUrlErmitteln(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource)) return string.Empty;

            string value = resource.Trim();
            Uri uri;
            // Absolute http or https URLs are reduced to path and query, so hrefs that include a
            // host also work; anything else is returned trimmed as it is.
            if (Uri.TryCreate(value, UriKind.Absolute, out uri) && uri.Scheme.StartsWith("http"))
                return uri.PathAndQuery;

            return value;
        }

        private static string ResourceNormalisieren(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource)) return string.Empty;
            // Adds the missing leading slash, so "targets" and "/targets" map to the same path.
            return resource.StartsWith("/") ? resource : "/" + resource;
        }

        private string HrefFuerAktiveApi(string href)
        {
            // Empty hrefs stay empty here instead of becoming the tenant root, as ApiPfadErmitteln
            // would make them.
            if (string.IsNullOrWhiteSpace(href)) return string.Empty;
            return ApiPfadErmitteln(href);
        }

        private static string AntwortLesen(HttpWebResponse response)
        {
            if (response == null) return string.Empty;

            using (Stream stream = response.GetResponseStream())
            {
                if (stream == null) return string.Empty;

                // The body is decoded as UTF-8 whatever charset the response declares.
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private static string AntwortLesenUndSchliessen(HttpWebResponse response)
        {
            if (response == null) return string.Empty;
            // Used on error paths, where no outer using owns the response, so the response is
            // disposed here after reading.
            using (response)
            {
                return AntwortLesen(response);
            }
        }

        private static string Md5Hex(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                // Produces 32 lowercase hex characters, the form that goes into both the
                // Content-MD5 header and the signed string.
                byte[] hash = md5.ComputeHash(data ?? new byte[0]);
                StringBuilder builder = new StringBuilder();

                foreach (byte b in hash)
                    builder.Append(b.ToString("x2"));

                return builder.ToString();
            }
        }

        /// <summary>
        /// Swaps the customer of the backup for the current one, e.g. "/api/customers/K1234/targets/x" becomes
        /// "/api/customers/K5678/targets/x".
        /// </summary>
        private string ReplaceCustomerInHref(string href)
        {
            // Null or blank hrefs are returned unchanged. Unlike ApiPfadErmitteln, this keeps the
            // root, so a legacy href stays legacy, and every tenant segment in the string is
            // replaced.
            if (string.IsNullOrWhiteSpace(href)) return href;
            return Regex.Replace(href, @"(/api/customers/|/configuration/v1/tenants/)([^/?]+)", "${1}" + KundenAnlage.Trim());
        }
    }
}
