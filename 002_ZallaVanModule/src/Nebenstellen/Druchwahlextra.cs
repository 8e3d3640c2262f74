/*
 * Shows, in one list, the inbound numbers of a single extension, fetched from a telephony REST
 * API. inbound builds the resource path, AlleItemsLaden pages through it with ApiGet, and
 * DatenwertLesen extracts the two columns from each item. ApiGet chooses between two APIs by the
 * format of the key: the new one uses a cached OAuth bearer token, and the old one uses an HMAC
 * signature on every request. The token and its expiry are state of each form instance, and
 * failures end up in a message box.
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

namespace ZallaVan.Module.Nebenstellen
{
    public partial class Druchwahlextra : Form
    {
        /// <summary>
        /// Set by every constructor call, so it refers to the most recently created form of this
        /// type.
        /// </summary>
        public static Druchwahlextra instance;

        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;
        private const int PageSize = 100;

        /// <summary>
        /// Public, and read on every request through IstNeueApi. Assigning it after construction
        /// therefore changes which API the next call uses.
        /// </summary>
        public string ApiKey = Properties.Settings.Default.ApiKey;
        public string SecretKey = Properties.Settings.Default.SecretKey;
        public string KundenAnlage = Properties.Settings.Default.KundenAnlage;

        private string _accessToken = string.Empty;
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;

        /// <summary>
        /// Ein API-Key mit "x-api-" (beliebige Schreibweise) nutzt die neue API mit Bearer-Token,
        /// jeder andere die signierten Aufrufe der alten API.
        /// </summary>
        private bool IstNeueApi => !string.IsNullOrWhiteSpace(ApiKey) && ApiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);

        private string AktiverApiName => IstNeueApi ? "Neue Configuration API" : "Alte Portal-API";

        public Druchwahlextra()
        {
            InitializeComponent();
            instance = this;
            // This assigns rather than adds a protocol. It replaces the process-wide setting, so
            // every later HttpWebRequest in the process negotiates TLS 1.2 only.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Zeigt die Inbound-Rufnummern der Nebenstelle nr; Inboundhinzufuegen ruft das nach dem
        /// Speichern auf.
        /// </summary>
        public void inbound(string nr)
        {
            // The list is cleared before loading. On failure it stays empty and the label keeps
            // its previous text.
            listView1.Items.Clear();

            try
            {
                // nr is escaped into the path. A null nr becomes an empty segment between
                // "phone-extensions/" and "/inbound-trunk-numbers".
                var items = AlleItemsLaden("/targets/phone-extensions/" + Uri.EscapeDataString(nr ?? string.Empty) + "/inbound-trunk-numbers");

                foreach (var item in items)
                {
                    // Each item yields two cells in column order, Durchwahl then Rufnummer. A
                    // value found neither directly nor in "data" becomes an empty cell.
                    listView1.Items.Add(new ListViewItem(new[] { DatenwertLesen(item, "didExtension"), DatenwertLesen(item, "trunkNumber") }));
                }

                label1.Text = "Inbound-Rufnummern der Nebenstelle " + nr + " – " + AktiverApiName;
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Inbound-Rufnummern konnten nicht geladen werden.", ex);
            }
        }

        #region API

        private string ApiGet(string resource, bool tokenRetryErlaubt = true)
        {
            // resource already carries the paging query, and for the old API this same apiPath is
            // what gets signed. The signature therefore covers the query string as well.
            var apiPath = IstNeueApi
                ? "/configuration/v1/tenants/" + Uri.EscapeDataString(KundenAnlage) + resource
                : "/api/customers/" + Uri.EscapeDataString(KundenAnlage) + resource;
            var url = (IstNeueApi ? NeueApiHost : AlteApiBasisUrl).TrimEnd('/') + apiPath;

            try
            {
                var request = WebRequest.CreateHttp(url);
                request.Method = "GET";
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                request.UserAgent = "ZallaVan-Druchwahlextra/1.0 (" + KundenAnlage + ")";

                if (IstNeueApi)
                {
                    // This call sits inside the try, but it throws plain Exception rather than
                    // WebException. Token failures therefore reach the caller without the status
                    // and URL wrapping below.
                    AccessTokenSicherstellen();
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;
                }
                else
                {
                    AlteApiAuthentifizierungSetzen(request, apiPath);
                }

                using (var response = (HttpWebResponse)request.GetResponse())
                {
                    return AntwortLesen(response);
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                // Null when no HTTP response arrived, for example on a timeout or a refused
                // connection. The message then uses ex.Status instead of a status code.
                var statusCode = response != null ? (HttpStatusCode?)response.StatusCode : null;

                // Ein 401 verwirft den Token und wiederholt den Aufruf genau einmal.
                if (IstNeueApi && tokenRetryErlaubt && statusCode == HttpStatusCode.Unauthorized)
                {
                    // The failed response is closed so it does not hold a connection while the
                    // repeated request runs.
                    response?.Close();
                    AccessTokenZuruecksetzen();
                    // The recursive call passes false. A second 401, even with a fresh token,
                    // falls through to the error below instead of looping.
                    return ApiGet(resource, false);
                }

                var antwort = response != null ? AntwortLesenUndSchliessen(response) : string.Empty;
                var status = statusCode.HasValue ? ((int)statusCode.Value) + " " + statusCode.Value : ex.Status.ToString();

                throw new Exception(
                    "NFON-Aufruf fehlgeschlagen." + Environment.NewLine +
                    "API: " + AktiverApiName + Environment.NewLine +
                    "HTTP: " + status + Environment.NewLine +
                    "URL:" + Environment.NewLine + url + Environment.NewLine + Environment.NewLine +
                    antwort,
                    ex);
            }
        }

        /// <summary>
        /// Signiert Methode, Datum (RFC 1123) und Pfad samt Query; dasselbe Datum geht in den
        /// Header x-nfon-date.
        /// </summary>
        private void AlteApiAuthentifizierungSetzen(HttpWebRequest request, string apiPath)
        {
            var dateString = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
            // The separators are bare "\n" and the host is not included. The date string is
            // computed once so that the signed text and the header carry exactly the same value.
            var toSign = "GET\n" + dateString + "\n" + apiPath;

            string signature;

            using (var sha1 = new HMACSHA1(Encoding.UTF8.GetBytes(SecretKey ?? string.Empty)))
            {
                signature = Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(toSign)));
            }

            request.Accept = "*/*";
            request.Headers.Add("x-nfon-date", dateString);
            request.Headers[HttpRequestHeader.Authorization] = "NFON-API " + ApiKey + ":" + signature;
        }

        private void AccessTokenSicherstellen()
        {
            // The token is reused only while it is non-blank and before its computed expiry.
            // Otherwise a new one is requested with the client-credentials grant.
            if (!string.IsNullOrWhiteSpace(_accessToken) && DateTime.UtcNow < _accessTokenGueltigBisUtc)
            {
                return;
            }

            var request = WebRequest.CreateHttp(OAuthTokenUrl);
            request.Method = "POST";
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            request.ContentType = "application/x-www-form-urlencoded";
            // Basic authentication with the API key as user and the secret as password, sent as
            // Base64 of "key:secret" in UTF-8.
            request.Headers[HttpRequestHeader.Authorization] =
                "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(ApiKey + ":" + SecretKey));

            var body = Encoding.UTF8.GetBytes("grant_type=client_credentials");
            // ContentLength must be set before GetRequestStream. The body is the 29-byte form
            // string.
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
                    // A missing expires_in counts as 300 seconds. Worked example: 3600 keeps the
                    // token for 3540 s, 60 gives max(30, 0) = 30 s, and a missing value gives 240
                    // s.
                    var expiresIn = root.Value<int?>("expires_in") ?? 300;

                    if (string.IsNullOrWhiteSpace(_accessToken))
                    {
                        // This is not a WebException, so it escapes the catch below unwrapped,
                        // with the raw token response in its message. The blank token stays
                        // stored, and the blank check at the top forces a new fetch on the next
                        // call.
                        throw new Exception("NFON hat keinen Access-Token geliefert." + Environment.NewLine + Environment.NewLine + tokenJson);
                    }

                    // 60 s vor Ablauf erneuern, aber mindestens 30 s behalten.
                    _accessTokenGueltigBisUtc = DateTime.UtcNow.AddSeconds(Math.Max(30, expiresIn - 60));
                }
            }
            catch (WebException ex)
            {
                var response = ex.Response as HttpWebResponse;
                // The server's error body, if any, goes into the message, and the response is
                // disposed. Without a response the body text stays empty.
                var antwort = response != null ? AntwortLesenUndSchliessen(response) : string.Empty;

                throw new Exception(
                    "Die OAuth-Anmeldung bei NFON ist fehlgeschlagen." + Environment.NewLine +
                    "Token-URL:" + Environment.NewLine + OAuthTokenUrl + Environment.NewLine + Environment.NewLine +
                    antwort,
                    ex);
            }
        }

        /// <summary>
        /// ApiGet calls this after a 401. The next AccessTokenSicherstellen must then request a
        /// fresh token.
        /// </summary>
        private void AccessTokenZuruecksetzen()
        {
            _accessToken = string.Empty;
            _accessTokenGueltigBisUtc = DateTime.MinValue;
        }

        private static string AntwortLesen(HttpWebResponse response)
        {
            using (var stream = response.GetResponseStream())
            using (var reader = new StreamReader(stream, Encoding.UTF8))
            {
                return reader.ReadToEnd();
            }
        }

        private static string AntwortLesenUndSchliessen(HttpWebResponse response)
        {
            // For responses taken from a WebException, which no using block owns. The response is
            // disposed after its body has been read.
            using (response)
            {
                return AntwortLesen(response);
            }
        }

        #endregion

        #region JSON-Helfer

        /// <summary>
        /// Liest Seite für Seite, bis eine Seite leer oder kurz ist oder total erreicht ist.
        /// </summary>
        private List<JToken> AlleItemsLaden(string resource)
        {
            var ergebnis = new List<JToken>();
            var offset = 0;

            while (true)
            {
                var antwort = ApiGet(resource + "?_offset=" + offset + "&_pagesize=" + PageSize);
                // A blank body, or one without an "items" array, counts as a page with zero items.
                // That always ends the loop.
                var root = string.IsNullOrWhiteSpace(antwort) ? new JObject() : JObject.Parse(antwort);
                var items = root["items"] as JArray ?? new JArray();

                ergebnis.AddRange(items);

                var total = root.Value<int?>("total") ?? 0;
                offset += items.Count;

                // Example with total 250: pages of 100, 100 and 50, and the short last page stops
                // the loop. With total 200, the loop stops after two full pages without a third
                // request. Without a total (0) and exactly 200 items, a third, empty page is
                // fetched before stopping.
                if (items.Count < PageSize || (total > 0 && offset >= total))
                {
                    break;
                }
            }

            return ergebnis;
        }

        /// <summary>
        /// Liefert den ersten nicht leeren Wert: erst direkte Felder, dann name/value-Paare in "data".
        /// </summary>
        private static string DatenwertLesen(JToken item, params string[] feldnamen)
        {
            foreach (var feldname in feldnamen)
            {
                // Field names are tried in the given order. A direct field wins even if the "data"
                // array also holds that name.
                var wert = item[feldname]?.ToString();

                if (!string.IsNullOrWhiteSpace(wert))
                {
                    return wert;
                }
            }

            var data = item["data"] as JArray ?? new JArray();

            foreach (var feldname in feldnamen)
            {
                // Names compare case-insensitively and only the first matching entry is read. For
                // data [{"name":"trunkNumber","value":"123"}], asking for "trunkNumber" gives
                // "123".
                var wert = data.FirstOrDefault(x => string.Equals(x.Value<string>("name"), feldname, StringComparison.OrdinalIgnoreCase))?["value"]?.ToString();

                if (!string.IsNullOrWhiteSpace(wert))
                {
                    return wert;
                }
            }

            return string.Empty;
        }

        #endregion

        private static void ZeigeFehler(string text, Exception ex)
        {
            // Only the outer message is shown. For API failures that text already holds the
            // status, URL and response body.
            MessageBox.Show(
                text + Environment.NewLine + Environment.NewLine + ex.Message,
                "NFON-Fehler",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }
}
