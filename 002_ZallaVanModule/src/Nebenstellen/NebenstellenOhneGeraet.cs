/*
 * Loads phone extensions page by page from a remote configuration API, requests the devices of
 * each extension in turn, and lists the extensions that have no devices. When the checkbox is
 * ticked, it also lists extensions whose devices all carry the marker text checked in
 * IstXcapiGeraet. The API key prefix chooses between two request paths: a bearer-token API with a
 * cached token and one retry on 401, or an older API with HMAC-signed requests. Every response is
 * normalised into a JObject, from which items and field values are read by trying several
 * alternative property names. Loading runs on form load and on each checkbox change, guarded by
 * the _wirdGeladen flag.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZallaVan.Module.Nebenstellen
{
    public partial class NebenstellenOhneGeraet : Form
    {
        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiBasisUrl => ZallaVan.Properties.Settings.Default.NeueApiHost + "/configuration/v1";
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;
        private const string AlterContentType = "application/Json";
        /// <summary>
        /// Page size sent as _pagesize. When the server reports no total, a page shorter than this
        /// also marks the last page.
        /// </summary>
        private const int PageSize = 100;

        private readonly string _apiKey = Properties.Settings.Default.ApiKey;
        private readonly string _secretKey = Properties.Settings.Default.SecretKey;
        /// <summary>
        /// The tenant identifier, escaped into the URL path of both APIs and sent in the old API's
        /// User-Agent.
        /// </summary>
        private readonly string _kundenAnlage = Properties.Settings.Default.KundenAnlage;

        private readonly HttpClient _httpClient;

        /// <summary>
        /// Reentrancy guard. NebenstellenLadenAsync sets it for the whole load, and both it and the
        /// checkbox handler return early while it is true.
        /// </summary>
        private bool _wirdGeladen;

        private string _accessToken = string.Empty;
        /// <summary>
        /// MinValue marks "no valid token", so the first call to AccessTokenSicherstellenAsync
        /// always requests one.
        /// </summary>
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;

        public NebenstellenOhneGeraet()
        {
            InitializeComponent();

            // ServicePointManager is process-wide, so this limits every HttpWebRequest-based
            // connection in the process to TLS 1.2, not just this form's connections.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // One client is shared by all requests of this form and is disposed in OnFormClosed.
            // The timeout applies to each single request.
            _httpClient = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(90)
            };

            // With no default Accept header, only the token request sets Accept explicitly.
            _httpClient.DefaultRequestHeaders.Accept.Clear();
        }

        /// <summary>
        /// Exceptions from loading are caught inside NebenstellenLadenAsync, so none escape this
        /// async void handler.
        /// </summary>
        private async void NebenstellenOhneGeraet_Load(object sender, EventArgs e)
        {
            await NebenstellenLadenAsync();
        }

        private async void checkBoxXCAPI_CheckedChanged(object sender, EventArgs e)
        {
            if (_wirdGeladen)
                return;

            // A full reload is needed because NebenstelleSollAngezeigtWerdenAsync reads the
            // checkbox state during filtering.
            await NebenstellenLadenAsync();
        }

        private void panel2_Paint(object sender, PaintEventArgs e)
        {

        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _httpClient.Dispose();

            base.OnFormClosed(e);
        }

        /* =========================================================
         * HAUPTABLAUF
         * ========================================================= */

        private async Task NebenstellenLadenAsync()
        {
            if (_wirdGeladen)
                return;

            try
            {
                // The flag is set inside try so that finally always clears it, even when
                // validation or a request throws.
                _wirdGeladen = true;
                LadezustandSetzen(laden: true);

                // The list is cleared before validation, so a settings error leaves the list empty
                // instead of stale.
                listView1.Items.Clear();

                EinstellungenPruefen();

                List<PhoneExtensionInfo> nebenstellen =
                    await AlleNebenstellenLadenAsync();

                // Extensions are checked one after another, with one device request each. For
                // example, 250 extensions mean three page requests plus 250 device requests.
                foreach (PhoneExtensionInfo nebenstelle in nebenstellen)
                {
                    bool anzeigen =
                        await NebenstelleSollAngezeigtWerdenAsync(nebenstelle);

                    if (!anzeigen)
                        continue;

                    ListViewItem listItem = new ListViewItem(
                        new[]
                        {
                            nebenstelle.ExtensionNumber,
                            nebenstelle.Name
                        });

                    listView1.Items.Add(listItem);
                }

                // The count reflects only the extensions that passed the device filter.
                label1.Text =
                    "Es wurden " +
                    listView1.Items.Count +
                    " Nebenstellen ohne Geräte gefunden" +
                    " – " +
                    AktiverApiName;
            }
            catch (Exception ex)
            {
                // Items added before a later request failed stay in the list; only the label shows
                // the error.
                label1.Text = "Fehler beim Abrufen der Nebenstellen";

                MessageBox.Show(
                    "Fehler beim Abrufen der Nebenstellen:" +
                    Environment.NewLine +
                    Environment.NewLine +
                    ex.Message,
                    "NFON-Fehler",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }
            finally
            {
                // Runs on success and failure, re-enabling the checkbox and clearing the wait
                // cursor before the guard is released.
                LadezustandSetzen(laden: false);

                _wirdGeladen = false;
            }
        }

        /// <summary>
        /// The controls are null-checked before use. The "loading" text is written only when
        /// loading starts; the caller sets the final text.
        /// </summary>
        private void LadezustandSetzen(bool laden)
        {
            UseWaitCursor = laden;

            if (checkBoxXCAPI != null)
            {
                checkBoxXCAPI.Enabled = !laden;
            }

            if (laden && label1 != null)
            {
                label1.Text = IstNeueApi
                    ? "Nebenstellen werden über die neue API geladen ..."
                    : "Nebenstellen werden über die alte API geladen ...";
            }
        }

        /// <summary>
        /// Runs before any request. Its exceptions surface through the catch block in
        /// NebenstellenLadenAsync as a message box.
        /// </summary>
        private void EinstellungenPruefen()
        {
            if (string.IsNullOrWhiteSpace(_kundenAnlage))
            {
                throw new InvalidOperationException(
                    "In den Einstellungen fehlt die Kundenanlage.");
            }

            if (string.IsNullOrWhiteSpace(_apiKey))
            {
                throw new InvalidOperationException(
                    "In den Einstellungen fehlt der API-Key.");
            }

            if (string.IsNullOrWhiteSpace(_secretKey))
            {
                throw new InvalidOperationException(
                    "In den Einstellungen fehlt der Secret-Key.");
            }
        }

        private async Task<List<PhoneExtensionInfo>> AlleNebenstellenLadenAsync()
        {
            List<PhoneExtensionInfo> ergebnis =
                new List<PhoneExtensionInfo>();

            // gesamt stays null until a response reports a positive total. Until then, the loop
            // ends only on an empty page or a short page.
            int offset = 0;
            int? gesamt = null;

            // Example with total 250: requests at offsets 0, 100 and 200 return 100, 100 and 50
            // items; offset reaches 250 and the loop ends. Without a total: pages of 100, 100 and
            // 37 items stop after the 37-item page.
            while (gesamt == null || offset < gesamt.Value)
            {
                string resource =
                    "/targets/phone-extensions" +
                    "?_offset=" + offset +
                    "&_pagesize=" + PageSize;

                JObject json =
                    await ResourceAbrufenAsync(resource);

                JArray items = ItemsErmitteln(json);

                // The total is read from "total", then "count". A missing or zero value counts as
                // unknown, not as zero results.
                int gemeldeteGesamtzahl =
                    json.Value<int?>("total") ??
                    json.Value<int?>("count") ??
                    0;

                // Only the first positive total is kept; totals reported on later pages are
                // ignored.
                if (gesamt == null && gemeldeteGesamtzahl > 0)
                {
                    gesamt = gemeldeteGesamtzahl;
                }

                foreach (JToken item in items)
                {
                    PhoneExtensionInfo nebenstelle =
                        NebenstelleAusJsonLesen(item);

                    if (nebenstelle == null)
                        continue;

                    // Entries without a number are dropped because the number is the key for the
                    // device lookup and for deduplication.
                    if (string.IsNullOrWhiteSpace(
                        nebenstelle.ExtensionNumber))
                    {
                        continue;
                    }

                    ergebnis.Add(nebenstelle);
                }

                // An empty page ends paging even below the reported total, so a short total cannot
                // cause an endless loop.
                if (items.Count == 0)
                    break;

                // The offset advances by the number of items actually received, not by PageSize.
                offset += items.Count;

                if (gesamt == null && items.Count < PageSize)
                    break;
            }

            // Duplicates are merged case-insensitively, keeping the first occurrence. Numeric
            // numbers sort by value; non-numeric ones map to int.MaxValue and then sort by text.
            // Example: "10", "9", "A1" become 9, 10, A1.
            return ergebnis
                .GroupBy(
                    x => x.ExtensionNumber,
                    StringComparer.OrdinalIgnoreCase)
                .Select(x => x.First())
                .OrderBy(x => NebenstelleAlsZahl(x.ExtensionNumber))
                .ThenBy(
                    x => x.ExtensionNumber,
                    StringComparer.OrdinalIgnoreCase)
                .ToList();
        }

        /// <summary>
        /// Each field takes the first non-empty value among its alternative names. The returned
        /// strings are never null, so callers can check with IsNullOrWhiteSpace only.
        /// </summary>
        private static PhoneExtensionInfo NebenstelleAusJsonLesen(
            JToken item)
        {
            string extensionNumber = WertLesen(
                item,
                "extensionNumber",
                "extension",
                "number");

            string name = WertLesen(
                item,
                "name",
                "displayName");

            if (string.IsNullOrWhiteSpace(name))
            {
                string vorname = WertLesen(
                    item,
                    "firstName",
                    "firstname");

                string nachname = WertLesen(
                    item,
                    "lastName",
                    "lastname");

                // First and last name are joined only when both "name" and "displayName" are
                // empty. If all are missing, Trim turns the single space into an empty string.
                name = (vorname + " " + nachname).Trim();
            }

            return new PhoneExtensionInfo
            {
                ExtensionNumber = extensionNumber ?? string.Empty,
                Name = name ?? string.Empty
            };
        }

        /// <summary>
        /// Used only as a sort key; any text that is not an int, including overflowing digits,
        /// sorts after all numeric numbers.
        /// </summary>
        private static int NebenstelleAlsZahl(string nebenstelle)
        {
            int zahl;

            return int.TryParse(nebenstelle, out zahl)
                ? zahl
                : int.MaxValue;
        }

        /// <summary>
        /// An extension is shown when it has no devices. Otherwise it is shown only if the checkbox
        /// is ticked and every returned device matches IstXcapiGeraet.
        /// </summary>
        private async Task<bool> NebenstelleSollAngezeigtWerdenAsync(
            PhoneExtensionInfo nebenstelle)
        {
            string resource =
                "/targets/phone-extensions/" +
                Uri.EscapeDataString(nebenstelle.ExtensionNumber) +
                "/devices";

            JObject json =
                await ResourceAbrufenAsync(resource);

            JArray items = ItemsErmitteln(json);

            // Without "total" or "count", the item count serves as the total. Either value being
            // zero counts as "no devices".
            int total =
                json.Value<int?>("total") ??
                json.Value<int?>("count") ??
                items.Count;

            if (total == 0 || items.Count == 0)
            {
                return true;
            }

            // While the checkbox is unticked, any device hides the extension.
            if (!checkBoxXCAPI.Checked)
                return false;

            // items is non-empty here, so All is not vacuously true. One non-matching device hides
            // the extension.
            return items.All(IstXcapiGeraet);
        }

        /// <summary>
        /// The fields are checked in the listed order. The first whose value contains the marker
        /// text, ignoring case, decides true; a device without any match gives false.
        /// </summary>
        private static bool IstXcapiGeraet(JToken item)
        {
            string[] feldnamen = new[]
            {
                "deviceId",
                "deviceType",
                "deviceTypeName",
                "name",
                "model",
                "manufacturer"
            };

            foreach (string feldname in feldnamen)
            {
                string wert = WertLesen(
                    item,
                    feldname);

                if (string.IsNullOrWhiteSpace(wert))
                {
                    continue;
                }

                if (wert.IndexOf(
                    "XCAPI",
                    StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    return true;
                }
            }

            return false;
        }

        /* =========================================================
         * API: RESSOURCEN LESEN
         * ========================================================= */

        private async Task<JObject> ResourceAbrufenAsync(
            string resource)
        {
            ApiResponse response;

            // The API mode is decided per call from the configured key, so every request of one
            // load uses the same API.
            if (IstNeueApi)
            {
                response = await NeueApiGetAsync(resource);

                // A 401 discards the cached token, and the retry then fetches a new one. If the
                // retry fails too, it falls through to the error below.
                if (response.StatusCode ==
                    HttpStatusCode.Unauthorized)
                {
                    AccessTokenZuruecksetzen();

                    response = await NeueApiGetAsync(resource);
                }
            }
            else
            {
                response = await AlteApiGetAsync(resource);
            }

            // Any status outside 200–299 becomes an exception that carries the API name, the URL
            // and the response body.
            if (!response.IsSuccessStatusCode)
            {
                throw ApiFehlerErstellen(AktiverApiName, response);
            }

            return AntwortAlsJObject(response.Content);
        }

        /// <summary>
        /// Builds base URL + "/tenants/" + escaped tenant + resource. For example, tenant "K 1" and
        /// resource "/targets/phone-extensions?..." give
        /// ".../configuration/v1/tenants/K%201/targets/phone-extensions?...".
        /// </summary>
        private async Task<ApiResponse> NeueApiGetAsync(
            string resource)
        {
            // This must run first, because the Authorization header below reads _accessToken.
            await AccessTokenSicherstellenAsync();

            string requestUrl =
                NeueApiBasisUrl.TrimEnd('/') +
                "/tenants/" +
                Uri.EscapeDataString(_kundenAnlage) +
                ResourceNormalisieren(resource);

            using (HttpRequestMessage request =
                new HttpRequestMessage(
                    HttpMethod.Get,
                    requestUrl))
            {
                request.Headers.Authorization =
                    new AuthenticationHeaderValue(
                        "Bearer",
                        _accessToken);

                request.Headers.TryAddWithoutValidation(
                    "User-Agent",
                    "nfon-user-agent");

                using (HttpResponseMessage response =
                    await _httpClient.SendAsync(request))
                {
                    // The body is read before the response is disposed. Status, body and URL are
                    // copied into ApiResponse for the caller.
                    string content =
                        await response.Content.ReadAsStringAsync();

                    return new ApiResponse
                    {
                        StatusCode = response.StatusCode,
                        Content = content,
                        RequestUrl = requestUrl
                    };
                }
            }
        }

        /// <summary>
        /// A cached token is reused while it is non-empty and not past its stored expiry. Otherwise
        /// a client-credentials token is requested with Basic authentication over
        /// "apiKey:secretKey" in Base64.
        /// </summary>
        private async Task AccessTokenSicherstellenAsync()
        {
            if (!string.IsNullOrWhiteSpace(_accessToken) &&
                DateTime.UtcNow < _accessTokenGueltigBisUtc)
            {
                return;
            }

            string credentials =
                _apiKey + ":" + _secretKey;

            string basicCredentials =
                Convert.ToBase64String(
                    Encoding.UTF8.GetBytes(credentials));

            using (HttpRequestMessage request =
                new HttpRequestMessage(
                    HttpMethod.Post,
                    OAuthTokenUrl))
            {
                request.Headers.Authorization =
                    new AuthenticationHeaderValue(
                        "Basic",
                        basicCredentials);

                request.Headers.Accept.Add(
                    new MediaTypeWithQualityHeaderValue(
                        "application/json"));

                request.Headers.TryAddWithoutValidation(
                    "User-Agent",
                    "ZallaVan-NFON-Client");

                request.Content =
                    new FormUrlEncodedContent(
                        new Dictionary<string, string>
                        {
                            {
                                "grant_type",
                                "client_credentials"
                            }
                        });

                using (HttpResponseMessage response =
                    await _httpClient.SendAsync(request))
                {
                    string content =
                        await response.Content.ReadAsStringAsync();

                    // A failed token request throws with the status and body. The cached token is
                    // left unchanged.
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new Exception(
                            "NFON OAuth-Anmeldung fehlgeschlagen." +
                            Environment.NewLine +
                            "HTTP: " +
                            (int)response.StatusCode +
                            " " +
                            response.StatusCode +
                            Environment.NewLine +
                            "Token-URL: " +
                            OAuthTokenUrl +
                            Environment.NewLine +
                            Environment.NewLine +
                            content);
                    }

                    JObject json;

                    try
                    {
                        json = JObject.Parse(content);
                    }
                    catch (Exception ex)
                    {
                        throw new Exception(
                            "Die NFON OAuth-Antwort enthält kein gültiges JSON." +
                            Environment.NewLine +
                            Environment.NewLine +
                            content,
                            ex);
                    }

                    // The token is stored before it is checked. An empty value throws, and because
                    // the token stays empty, the next call requests a new one.
                    _accessToken =
                        json.Value<string>("access_token") ?? string.Empty;

                    // Without "expires_in", a lifetime of 300 seconds is assumed.
                    int expiresIn =
                        json.Value<int?>("expires_in") ?? 300;

                    if (string.IsNullOrWhiteSpace(_accessToken))
                    {
                        throw new Exception(
                            "NFON hat keinen Access-Token geliefert." +
                            Environment.NewLine +
                            Environment.NewLine +
                            content);
                    }

                    // The token expires 60 seconds early, with a floor of 30 seconds. Example:
                    // expires_in 3600 gives 3540 seconds; 60 gives max(30, 0) = 30.
                    int gueltigkeitsdauer =
                        Math.Max(30, expiresIn - 60);

                    _accessTokenGueltigBisUtc =
                        DateTime.UtcNow.AddSeconds(gueltigkeitsdauer);
                }
            }
        }

        /// <summary>
        /// Both fields are cleared, so the next AccessTokenSicherstellenAsync call has to fetch a
        /// new token.
        /// </summary>
        private void AccessTokenZuruecksetzen()
        {
            _accessToken = string.Empty;
            _accessTokenGueltigBisUtc = DateTime.MinValue;
        }

        /// <summary>
        /// Builds "/api/customers/" + escaped tenant + resource. This path, including any query
        /// string, is what gets signed; the base URL is prepended only for the request.
        /// </summary>
        private async Task<ApiResponse> AlteApiGetAsync(
            string resource)
        {
            string apiPath =
                "/api/customers/" +
                Uri.EscapeDataString(_kundenAnlage) +
                ResourceNormalisieren(resource);

            string requestUrl =
                AlteApiBasisUrl.TrimEnd('/') +
                apiPath;

            // The signature is made right before sending, so its embedded timestamp is current.
            AlteApiSignatur signatur =
                AlteGetSignaturErstellen(apiPath);

            using (HttpRequestMessage request =
                new HttpRequestMessage(
                    HttpMethod.Get,
                    requestUrl))
            {
                // The header has the form "NFON-API " + key + ":" + Base64 signature and is added
                // without header validation.
                request.Headers.TryAddWithoutValidation(
                    "Authorization",
                    "NFON-API " +
                    _apiKey +
                    ":" +
                    signatur.Signature);

                // This must be the exact date string that was signed; a different value breaks the
                // signature check.
                request.Headers.TryAddWithoutValidation(
                    "x-nfon-date",
                    signatur.Date);

                request.Headers.TryAddWithoutValidation(
                    "User-Agent",
                    "ZallaVan/1.0 (" +
                    _kundenAnlage +
                    ")");

                using (HttpResponseMessage response =
                    await _httpClient.SendAsync(request))
                {
                    string content =
                        await response.Content.ReadAsStringAsync();

                    return new ApiResponse
                    {
                        StatusCode = response.StatusCode,
                        Content = content,
                        RequestUrl = requestUrl
                    };
                }
            }
        }

        /// <summary>
        /// Signs "GET\n" + an RFC 1123 UTC date + "\n" + path with HMAC-SHA1, keyed with the UTF-8
        /// secret, and returns the Base64 signature together with the date it used.
        /// </summary>
        private AlteApiSignatur AlteGetSignaturErstellen(
            string apiPath)
        {
            string datum =
                DateTime.UtcNow.ToString(
                    "R",
                    CultureInfo.InvariantCulture);

            string stringToSign =
                "GET\n" +
                datum + "\n" +
                apiPath;

            byte[] keyBytes =
                Encoding.UTF8.GetBytes(_secretKey ?? string.Empty);

            byte[] dataBytes =
                Encoding.UTF8.GetBytes(stringToSign);

            using (HMACSHA1 hmac = new HMACSHA1(keyBytes))
            {
                string signature =
                    Convert.ToBase64String(
                        hmac.ComputeHash(dataBytes));

                return new AlteApiSignatur
                {
                   Date = datum,   // muss mit header.x-nfon-date identisch sein
                   Signature = signature
                };
            }
        }

        /// <summary>
        /// Returns the lowercase hex MD5 of the UTF-8 text, 32 characters; null is hashed as an
        /// empty string.
        /// </summary>
        private static string Md5Hex(string text)
        {
            byte[] bytes =
                Encoding.UTF8.GetBytes(text ?? string.Empty);

            using (MD5 md5 = MD5.Create())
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

        /* =========================================================
         * JSON / HILFSFUNKTIONEN
         * ========================================================= */

        private static JObject AntwortAlsJObject(
            string content)
        {
            // An empty body gives an empty object, so ItemsErmitteln returns no items and totals
            // fall back to their defaults.
            if (string.IsNullOrWhiteSpace(content))
            {
                return new JObject();
            }

            try
            {
                JToken token = JToken.Parse(content);

                if (token is JObject obj)
                    return obj;

                // Falls eine API ausnahmsweise ein JSON-Array liefert.
                if (token is JArray arr)
                {
                    // A top-level array is wrapped so that callers can read "items" and "total"
                    // the same way as from an object response.
                    return new JObject
                    {
                        ["total"] = arr.Count,
                        ["items"] = arr
                    };
                }

                // Scalar JSON values, such as a bare string or number, are treated as an empty
                // object.
                return new JObject();
            }
            catch (Exception ex)
            {
                // Unparseable bodies throw, and the raw content is included in the message.
                throw new Exception(
                    "NFON hat keine gültige JSON-Antwort geliefert." +
                    Environment.NewLine +
                    Environment.NewLine +
                    content,
                    ex);
            }
        }

        /// <summary>
        /// Checks "items", then "results", then "data", and returns the first one that is an array;
        /// otherwise it returns an empty array.
        /// </summary>
        private static JArray ItemsErmitteln(JObject json)
        {
            if (json == null)
                return new JArray();

            if (json["items"] is JArray items)
                return items;

            if (json["results"] is JArray results)
                return results;

            if (json["data"] is JArray data)
                return data;

            return new JArray();
        }

        /// <summary>
        /// Two passes. First, each name is tried as a direct property, skipping JSON null and
        /// whitespace; non-string values are turned into text with ToString. Then each name is
        /// looked up case-insensitively in a "data" array of name/value pairs. The first non-empty
        /// value wins.
        /// </summary>
        private static string WertLesen(
            JToken item,
            params string[] feldnamen)
        {
            if (item == null || feldnamen == null)
            {
                return string.Empty;
            }

            foreach (string feldname in feldnamen)
            {
                JToken direktwert = item[feldname];

                if (direktwert == null ||
                    direktwert.Type == JTokenType.Null)
                {
                    continue;
                }

                string text = direktwert.ToString();

                if (!string.IsNullOrWhiteSpace(text))
                    return text;
            }

            // Alte API liefert je nach Abfrage teils ein data-Array:
            // [{ "name": "extensionNumber", "value": "101" }, ...]
            if (!(item["data"] is JArray dataArray))
                return string.Empty;

            foreach (string feldname in feldnamen)
            {
                JToken dataField =
                    dataArray.FirstOrDefault(x =>
                        string.Equals(
                            x.Value<string>("name"),
                            feldname,
                            StringComparison.OrdinalIgnoreCase));

                // A pair without a "value" property yields null, and the next name is tried.
                string text = dataField?["value"]?.ToString();

                if (!string.IsNullOrWhiteSpace(text))
                    return text;
            }

            return string.Empty;
        }

        /// <summary>
        /// Ensures a leading slash so the resource joins the base path correctly. Example:
        /// "targets" becomes "/targets". Empty input gives an empty string.
        /// </summary>
        private static string ResourceNormalisieren(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
                return string.Empty;

            return resource.StartsWith("/")
                ? resource
                : "/" + resource;
        }

        private static Exception ApiFehlerErstellen(
            string apiName,
            ApiResponse response)
        {
            return new Exception(
                "NFON-Aufruf fehlgeschlagen." +
                Environment.NewLine +
                "API: " +
                apiName +
                Environment.NewLine +
                "HTTP: " +
                (int)response.StatusCode +
                " " +
                response.StatusCode +
                Environment.NewLine +
                "URL:" +
                Environment.NewLine +
                response.RequestUrl +
                Environment.NewLine +
                Environment.NewLine +
                response.Content);
        }

        /// <summary>
        /// Keys starting with "x-api-" (ignoring case) select the bearer-token API; every other
        /// key, including an empty one, selects the signed older API.
        /// </summary>
        private bool IstNeueApi
        {
            get
            {
                return
                    !string.IsNullOrWhiteSpace(_apiKey) &&
                    _apiKey.StartsWith(
                        "x-api-",
                        StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Follows IstNeueApi; the name appears in the result label and in error messages.
        /// </summary>
        private string AktiverApiName
        {
            get
            {
                return IstNeueApi
                    ? "Neue Configuration API"
                    : "Alte Portal-API";
            }
        }

        /* =========================================================
         * HILFSTYPEN
         * ========================================================= */

        private sealed class PhoneExtensionInfo
        {
            public string ExtensionNumber { get; set; }
            public string Name { get; set; }
        }

        /// <summary>
        /// Holds the status, body and URL after the HttpResponseMessage is disposed. Success means
        /// codes 200–299, the same range as HttpResponseMessage.IsSuccessStatusCode.
        /// </summary>
        private sealed class ApiResponse
        {
            public HttpStatusCode StatusCode { get; set; }
            public string Content { get; set; }
            public string RequestUrl { get; set; }

            public bool IsSuccessStatusCode
            {
                get
                {
                    int code = (int)StatusCode;

                    return code >= 200 &&
                           code <= 299;
                }
            }
        }

        /// <summary>
        /// Filled by AlteGetSignaturErstellen; AlteApiGetAsync sends Date as the date header and
        /// Signature inside Authorization.
        /// </summary>
        private sealed class AlteApiSignatur
        {
            public string Date { get; set; }
            public string ContentMd5 { get; set; }
            public string Signature { get; set; }
        }
    }
}
