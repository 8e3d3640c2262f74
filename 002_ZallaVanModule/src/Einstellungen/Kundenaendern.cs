/*
 * Dialog that reads one customer installation from a remote REST API, stores the returned name in
 * the settings and passes the installation number to the main form. ApiGet picks one of two APIs
 * from the key's prefix. The new API gets a bearer token, which AccessTokenSicherstellen fetches
 * by OAuth client credentials and caches in two fields. The old API gets an HMAC-SHA1 signed
 * request built by AlteApiAuthentifizierungSetzen. A 401 from the new API clears the cache and
 * retries once, and every failure surfaces as an exception with status, URL and body, which
 * button1_Click logs and shows.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using ZallaVan.Module.Hauptmenue;
using ZallaVan.Properties;

namespace ZallaVan.Module.Einstellungen
{
    public partial class Kundenaendern : Form
    {
        /// <summary>
        /// Endpoints are read from the settings on each access, so changed settings apply to the
        /// next call without reopening the form.
        /// </summary>
        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;

        private const string AlterContentType = "application/Json";

        /// <summary>
        /// Keys are copied from the settings when the form is constructed, so keys saved later
        /// reach only forms created afterwards.
        /// </summary>
        public string ApiKey = Settings.Default.ApiKey;
        public string SecretKey = Settings.Default.SecretKey;

        // Access-Token-Cache für die neue API.
        private string _accessToken = string.Empty;
        /// <summary>
        /// Together with _accessToken this is the token cache; MinValue marks it expired, so the
        /// first new-API call always fetches a token.
        /// </summary>
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;

        private bool IstNeueApi
        {
            get
            {
                // A key starting with x-api- (any case) selects the new OAuth API; any other key,
                // including a blank one, selects the old signed API.
                return !string.IsNullOrWhiteSpace(ApiKey)
                    && ApiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);
            }
        }

        public Kundenaendern()
        {
            InitializeComponent();
            // This sets the process-wide protocol, so every later HttpWebRequest in the program
            // uses TLS 1.2, not just this form's.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // Surrounding spaces are removed before the check and before the number goes into the
            // URL.
            string anlage = (textBox1.Text ?? string.Empty).Trim();

            if (string.IsNullOrWhiteSpace(anlage))
            {
                MessageBox.Show("Bitte eine Kundenanlage (K-Nummer) eingeben.", "Kundenanlage fehlt", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                textBox1.Focus();
                return;
            }

            try
            {
                // Passing true allows ApiGet exactly one retry with a fresh token after a 401.
                JObject kunde = JObject.Parse(ApiGet(anlage, true));
                // The data array holds name/value pairs; the entry named "name" carries the
                // installation name, and a missing array or entry gives null.
                JToken name = (kunde["data"] as JArray)?.FirstOrDefault(x => x.Value<string>("name") == "name");

                // A missing name is stored as empty text, so the previous customer's name is not
                // kept.
                Settings.Default.Kundenanlagennamen = name != null ? name.Value<string>("value") : string.Empty;
                // The main form is changed only after a successful read; on any exception the old
                // installation stays selected and the dialog stays open.
                MainForm.instance.kundenanlage = anlage;
                MainForm.instance.KundenanlageUebernehmen();
                MainForm.instance.labeltext();
                Close();
            }
            catch (Exception ex)
            {
                Klaase.log.LogFehler("Kundenaendern", "Fehler beim Lesen der Kundenanlage", ex);
                MessageBox.Show("Die Kundenanlage " + anlage + " konnte nicht gelesen werden:" + Environment.NewLine + Environment.NewLine + ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        #region API-Kommunikation

        private string ApiGet(string anlage, bool tokenRetryErlaubt)
        {
            // The number is escaped as one path segment, e.g. "K 1/2" becomes "K%201%2F2"; the old
            // API signs this escaped path.
            string apiPath = (IstNeueApi ? "/configuration/v1/tenants/" : "/api/customers/") + Uri.EscapeDataString(anlage);
            // TrimEnd prevents a double slash when the configured base ends with '/'.
            string requestUrl = (IstNeueApi ? NeueApiHost : AlteApiBasisUrl).TrimEnd('/') + apiPath;

            try
            {
                HttpWebRequest request = WebRequest.CreateHttp(requestUrl);
                request.Method = "GET";
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                request.UserAgent = "ZallaVan-Kundenaendern/1.0 (" + anlage + ")";

                // An OAuth failure throws a plain Exception, not a WebException, so it passes the
                // catch below unchanged and is not retried.
                if (IstNeueApi)
                {
                    AccessTokenSicherstellen();
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;
                }
                else
                {
                    AlteApiAuthentifizierungSetzen(request, apiPath);
                }

                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return AntwortLesen(response);
                }
            }
            catch (WebException ex)
            {
                // Only protocol errors carry a response; timeouts and connection failures leave
                // statusCode null.
                HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                HttpStatusCode? statusCode = errorResponse != null ? errorResponse.StatusCode : (HttpStatusCode?)null;

                // Ein 401 der neuen API kann ein abgelaufener Token sein: einmal mit neuem Token wiederholen.
                if (IstNeueApi && tokenRetryErlaubt && statusCode.GetValueOrDefault() == HttpStatusCode.Unauthorized)
                {
                    // The error response is closed before retrying, and clearing the cache forces
                    // a new token; false blocks a further retry, so one call sends at most two
                    // requests.
                    errorResponse.Close();
                    _accessToken = string.Empty;
                    _accessTokenGueltigBisUtc = DateTime.MinValue;
                    return ApiGet(anlage, false);
                }

                // AntwortLesen also disposes the error response after reading its body.
                string fehlerInhalt = errorResponse != null ? AntwortLesen(errorResponse) : string.Empty;
                // A 404 gives "404 NotFound"; without a response the WebExceptionStatus name is
                // used, e.g. "Timeout".
                string statusText = statusCode.HasValue ? ((int)statusCode.Value).ToString() + " " + statusCode.Value.ToString() : ex.Status.ToString();
                throw new Exception(
                    "NFON-Aufruf fehlgeschlagen." + Environment.NewLine +
                    "HTTP: " + statusText + Environment.NewLine +
                    "URL:" + Environment.NewLine + requestUrl + Environment.NewLine + Environment.NewLine +
                    fehlerInhalt,
                    ex);
            }
        }

        private void AlteApiAuthentifizierungSetzen(HttpWebRequest request, string apiPath)
        {
            // RFC 1123 date in UTC; one value feeds both the signed text and the date header, so
            // they always match.
            string datum = DateTime.UtcNow.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            // A GET has no body, so the content hash is the hex MD5 of empty text, sent as a
            // header and also signed.
            string contentMd5 = Md5Hex(string.Empty);

            request.ContentType = AlterContentType;
            request.Accept = "*/*";
            request.Headers.Add("Content-MD5", contentMd5);

            // Method, content hash, content type, date and path joined by newlines; changing any
            // of them or their order here without the matching headers breaks the signature check.
            String stringToSign = "GET\n" + contentMd5 + "\n" + AlterContentType + "\n" + datum + "\n" + apiPath;
            string calculatedSignatureHashBase64;
            // The secret's ASCII bytes are the HMAC key; a null secret is treated as empty.
            using (HMACSHA1 hmacSHA1 = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                calculatedSignatureHashBase64 = Convert.ToBase64String(hmacSHA1.ComputeHash(Encoding.ASCII.GetBytes(stringToSign)));
            }

            request.Headers.Add("x-nfon-date", datum);
            // Authorization holds the API key and the Base64 signature separated by a colon.
            request.Headers[HttpRequestHeader.Authorization] = "NFON-API " + ApiKey + ":" + calculatedSignatureHashBase64;
        }

        private void AccessTokenSicherstellen()
        {
            // A non-blank token is reused until its stored expiry; otherwise a new one is
            // requested.
            if (!string.IsNullOrWhiteSpace(_accessToken)
                && DateTime.UtcNow < _accessTokenGueltigBisUtc)
            {
                return;
            }

            HttpWebRequest request = WebRequest.CreateHttp(OAuthTokenUrl);
            request.Method = "POST";
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            request.ContentType = "application/x-www-form-urlencoded";
            // Client credentials go as HTTP Basic: Base64 of the UTF-8 text key:secret.
            request.Headers[HttpRequestHeader.Authorization] = "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ApiKey + ":" + SecretKey));

            byte[] tokenBody = Encoding.UTF8.GetBytes("grant_type=client_credentials");
            // ContentLength must be set before GetRequestStream is called to write the body.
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
                    // A missing expires_in counts as 300 seconds.
                    int expiresIn = tokenAntwort.Value<int?>("expires_in") ?? 300;

                    // A response without a token throws with its body included, and the expiry
                    // field stays unchanged.
                    if (string.IsNullOrWhiteSpace(_accessToken))
                    {
                        throw new Exception("NFON hat keinen Access-Token geliefert." + Environment.NewLine + Environment.NewLine + antwort);
                    }

                    // The token is treated as expiring 60 seconds early but at least 30 seconds
                    // ahead: 3600 gives 3540, 300 gives 240, 60 gives 30.
                    _accessTokenGueltigBisUtc = DateTime.UtcNow.AddSeconds(Math.Max(30, expiresIn - 60));
                }
            }
            catch (WebException ex)
            {
                // JSON parse errors and the missing-token exception are not WebExceptions and pass
                // through without this wrapping.
                HttpWebResponse errorResponse = ex.Response as HttpWebResponse;
                string fehlerInhalt = errorResponse != null ? AntwortLesen(errorResponse) : string.Empty;

                throw new Exception(
                    "Die OAuth-Anmeldung bei NFON ist fehlgeschlagen." + Environment.NewLine +
                    "Token-URL:" + Environment.NewLine + OAuthTokenUrl + Environment.NewLine + Environment.NewLine +
                    fehlerInhalt,
                    ex);
            }
        }

        /// <summary>
        /// Takes ownership of the response and disposes it; the body is always decoded as UTF-8,
        /// whatever charset the server declares.
        /// </summary>
        private static string AntwortLesen(HttpWebResponse response)
        {
            using (response)
            using (Stream stream = response.GetResponseStream())
            using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Returns two lower-case hex digits per hash byte, 32 characters in all; null input is
        /// hashed as empty text.
        /// </summary>
        private static string Md5Hex(string value)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value ?? string.Empty));
                StringBuilder sb = new StringBuilder();
                foreach (byte b in hash)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        #endregion
    }
}
