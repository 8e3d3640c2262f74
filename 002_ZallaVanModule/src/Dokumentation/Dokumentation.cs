/*
 * Builds authenticated GET requests for one of two configuration APIs and reshapes their JSON into
 * one common layout for a Windows Forms documentation form. Whether the configured key starts with
 * "x-api-" decides the whole path. The resource is rewritten to that API's path style and the host
 * is chosen. The request is then signed either with a bearer token from an OAuth
 * client-credentials call or with an HMAC-SHA1 header signature. The token and its expiry are
 * shared fields, fetched on first use and reused until shortly before they expire.
 * NormalizeJsonForLegacyModels turns lists and single objects into items, total and name/value
 * data arrays.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZallaVan.Properties;
using AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode;

namespace ZallaVan.Module.Dokumentation
{
    public partial class Dokumentation : Form
    {
        /// <summary>
        /// Field initializers copy these settings values once, when the form is constructed, so a
        /// later settings change does not reach an existing instance; the static endpoint
        /// properties below read the settings on every access instead.
        /// </summary>
        public string url = ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        public string contenttype = "application/Json";
        public string contentMd5 = "";
        /// <summary>
        /// The key plays two roles: its prefix selects the API through IstNeueApi, and it is the
        /// client id in the Basic credentials or the key id in the legacy Authorization header.
        /// </summary>
        public string ApiKey = Properties.Settings.Default.ApiKey;
        /// <summary>
        /// Used as the HMAC-SHA1 key for the legacy signature and as the password half of the Basic
        /// credentials in the token request.
        /// </summary>
        public string SecretKey = Properties.Settings.Default.SecretKey;
        public string Anlage = "";
        public string methodeget = "GET";
        public string methodeput = "PUT";
        public string methodepost = "POST";
        public string zeit = "";
        public string URLerweiterung = "";
        public string signatur = "";
        public string SKNummer = Properties.Settings.Default.SKNummer;
        /// <summary>
        /// Guards the token refresh so only one thread posts to the token endpoint at a time.
        /// </summary>
        private readonly object _tokenLock = new object();
        /// <summary>
        /// Cached bearer token; empty means none has been fetched yet or the last response had
        /// none.
        /// </summary>
        private string _accessToken = string.Empty;
        /// <summary>
        /// MinValue makes the cached token count as expired, so the first new-API request always
        /// fetches one.
        /// </summary>
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;
        /// <summary>
        /// Goes into the User-Agent of both API requests and token requests.
        /// </summary>
        public string KundenAnlage = Properties.Settings.Default.KundenAnlage;


        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        /// <summary>
        /// Path prefix that ApiPfadErmitteln puts before "/tenants/" when it converts legacy
        /// customer paths for the new API.
        /// </summary>
        private const string NeueApiPfad = "/configuration/v1";
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;


        /// <summary>
        /// True when ApiKey, ignoring case, starts with "x-api-": "x-api-abc" and "X-API-abc"
        /// select the new API. Null, blank or other keys select the legacy API with its signed
        /// headers.
        /// </summary>
        private bool IstNeueApi
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ApiKey)
                    && ApiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Display label for the selected API; it only mirrors IstNeueApi.
        /// </summary>
        private string AktiverApiName
        {
            get { return IstNeueApi ? "Neue Configuration API" : "Alte Portal-API"; }
        }

        /// <summary>
        /// Returns an unsent GET request for a resource given either as a full http(s) URL or as a
        /// path. The resource's own host is dropped and replaced by the host of the selected API.
        /// The local url built here is independent of the url field.
        /// </summary>
        private HttpWebRequest CreateApiGetRequest(string resource)
        {
            string apiPath = ApiPfadErmitteln(resource);
            string url = (IstNeueApi ? NeueApiHost : AlteApiBasisUrl) + apiPath;

            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Method = "GET";
            // Both the connect/response timeout and the stream read/write timeout are 60 seconds,
            // in milliseconds.
            request.Timeout = 60000;
            request.ReadWriteTimeout = 60000;
            request.UserAgent = "ZallaVan-Dokumentation/1.0 (" + KundenAnlage + ")";

            if (IstNeueApi)
            {
                // Runs before the header is set, because it may POST to the token endpoint and
                // replace _accessToken. It throws InvalidOperationException on failure, so
                // building a request can fail before anything is sent.
                AccessTokenSicherstellen();
                request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;
            }
            else
            {
                // The signature covers apiPath, meaning the rewritten path including any query
                // string, not the host.
                AlteGetAuthentifizierungSetzen(request, apiPath);
            }

            return request;
        }

        /// <summary>
        /// Adds the legacy authentication headers. It signs a newline-joined string of method, body
        /// hash, content type, date and path with HMAC-SHA1 keyed by SecretKey, then sends the
        /// Base64 signature with ApiKey in the Authorization header.
        /// </summary>
        private void AlteGetAuthentifizierungSetzen(HttpWebRequest request, string apiPath)
        {
            // A GET has no body, so the hash is the hex MD5 of an empty string, and the same value
            // is sent in the Content-MD5 header.
            string md5 = Md5Hex(string.Empty);
            // The "R" format gives an RFC 1123 date in GMT. The invariant culture keeps day and
            // month names in English whatever the machine's locale is.
            string date = DateTime.UtcNow.ToString("R", System.Globalization.CultureInfo.InvariantCulture);
            // Layout with no trailing newline:
            // "GET\n<md5>\napplication/Json\n<date>\n/api/customers/K1/devices". The content type
            // here must be the same string as the ContentType header set below.
            string stringToSign = "GET\n" + md5 + "\n" + contenttype + "\n" + date + "\n" + apiPath;

            string signature;
            // A null SecretKey signs with an empty key. ASCII encoding turns any non-ASCII
            // character in the key or the signed string into '?'.
            using (var hmac = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(stringToSign)));
            }

            // The header carries the exact date string that was signed, so both must come from the
            // single date variable.
            request.Headers.Add("x-nfon-date", date);
            request.ContentType = contenttype;
            request.Accept = "*/*";
            request.Headers.Add("Content-MD5", md5);
            // The header value has the form "<scheme> <ApiKey>:<Base64 signature>".
            request.Headers[HttpRequestHeader.Authorization] = "NFON-API " + ApiKey + ":" + signature;
        }

        /// <summary>
        /// Makes sure _accessToken holds an unexpired token, using double-checked locking. The
        /// first test avoids the lock when the cache is valid. The second test, inside the lock,
        /// stops a thread that waited from fetching a token another thread has just stored.
        /// </summary>
        private void AccessTokenSicherstellen()
        {
            if (!string.IsNullOrWhiteSpace(_accessToken) && DateTime.UtcNow < _accessTokenGueltigBisUtc)
            {
                return;
            }

            lock (_tokenLock)
            {
                if (!string.IsNullOrWhiteSpace(_accessToken) && DateTime.UtcNow < _accessTokenGueltigBisUtc)
                {
                    return;
                }

                var tokenRequest = (HttpWebRequest)WebRequest.Create(OAuthTokenUrl);
                tokenRequest.Method = "POST";
                tokenRequest.Timeout = 30000;
                tokenRequest.ReadWriteTimeout = 30000;
                tokenRequest.UserAgent = "ZallaVan-Dokumentation/1.0 (" + KundenAnlage + ")";
                tokenRequest.ContentType = "application/x-www-form-urlencoded";

                // Basic credentials are "ApiKey:SecretKey" in UTF-8, Base64-encoded.
                string basicCredentials = ApiKey + ":" + SecretKey;
                string basicAuthentication = Convert.ToBase64String(Encoding.UTF8.GetBytes(basicCredentials));
                tokenRequest.Headers[HttpRequestHeader.Authorization] = "Basic " + basicAuthentication;

                // Client-credentials grant as a form body. ContentLength has to be set before
                // GetRequestStream opens the body stream.
                byte[] form = Encoding.UTF8.GetBytes("grant_type=client_credentials");
                tokenRequest.ContentLength = form.Length;

                try
                {
                    using (Stream requestStream = tokenRequest.GetRequestStream())
                    {
                        requestStream.Write(form, 0, form.Length);
                    }

                    using (var response = (HttpWebResponse)tokenRequest.GetResponse())
                    using (Stream responseStream = response.GetResponseStream())
                    using (var reader = new StreamReader(responseStream, Encoding.UTF8))
                    {
                        string json = reader.ReadToEnd();
                        // Any JSON parse error here is not a WebException, so it leaves the method
                        // without being wrapped.
                        JObject token = JObject.Parse(json);
                        _accessToken = token.Value<string>("access_token") ?? string.Empty;
                        // Without an "expires_in" field the token is treated as valid for 300
                        // seconds.
                        int expiresInSeconds = token.Value<int?>("expires_in") ?? 300;

                        // This InvalidOperationException is not caught by the WebException handler
                        // below, so it reaches the caller with the raw response text attached.
                        if (string.IsNullOrWhiteSpace(_accessToken))
                        {
                            throw new InvalidOperationException(
                                "NFON hat keinen Access-Token geliefert." + Environment.NewLine + Environment.NewLine + json);
                        }

                        // Expiry is pulled forward by 60 seconds, but the lifetime never drops
                        // below 30. With expires_in 3600 the token is reused for 3540 seconds,
                        // with the 300 default for 240, and with 60 for max(30, 0) = 30.
                        _accessTokenGueltigBisUtc = DateTime.UtcNow.AddSeconds(Math.Max(30, expiresInSeconds - 60));
                    }
                }
                catch (WebException ex)
                {
                    string errorText = WebExceptionAntwortLesen(ex);
                    throw new InvalidOperationException(
                        "Die OAuth-Anmeldung bei NFON ist fehlgeschlagen." + Environment.NewLine +
                        "Token-URL:" + Environment.NewLine + OAuthTokenUrl + Environment.NewLine + Environment.NewLine +
                        errorText,
                        ex);
                }
            }
        }

        /// <summary>
        /// Returns the body of the HTTP error response when there is one, otherwise the exception
        /// message. It disposes the error response, so the body can be read only once.
        /// </summary>
        private static string WebExceptionAntwortLesen(WebException ex)
        {
            var errorResponse = ex.Response as HttpWebResponse;
            if (errorResponse == null) return ex.Message;

            using (errorResponse)
            using (Stream responseStream = errorResponse.GetResponseStream())
            {
                if (responseStream == null) return ex.Message;
                using (var reader = new StreamReader(responseStream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        private string ApiPfadErmitteln(string resource)
        {
            string pfad = PfadAusUrlErmitteln(resource);

            if (IstNeueApi)
            {
                if (pfad.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                {
                    return pfad;
                }

                if (pfad.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                {
                    string kunde = pfad.Substring("/api/customers/".Length);
                    // trenner is the index of the first '/' or '?' after the customer id, or -1
                    // when the id is the whole remainder.
                    int trenner = ErstePfadOderQueryPosition(kunde);
                    if (trenner < 0)
                    {
                        // No separator, so the whole remainder is the id: "/api/customers/K1"
                        // becomes "/configuration/v1/tenants/K1".
                        return NeueApiPfad + "/tenants/" + kunde;
                    }

                    string kundenAnlage = kunde.Substring(0, trenner);
                    // reststueck keeps the separator itself, so "K1?x=1" becomes "K1" plus "?x=1",
                    // and the query string survives.
                    string reststueck = kunde.Substring(trenner);
                    return NeueApiPfad + "/tenants/" + kundenAnlage + reststueck;
                }

                return pfad;
            }
            else
            {
                if (pfad.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                {
                    return pfad;
                }

                if (pfad.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                {
                    // mandant is everything after the tenants prefix, for example "K1/devices"
                    // from "/configuration/v1/tenants/K1/devices".
                    string mandant = pfad.Substring("/configuration/v1/tenants/".Length);
                    int trenner = ErstePfadOderQueryPosition(mandant);
                    if (trenner < 0)
                    {
                        return "/api/customers/" + mandant;
                    }

                    string kundenAnlage = mandant.Substring(0, trenner);
                    string reststueck = mandant.Substring(trenner);
                    return "/api/customers/" + kundenAnlage + reststueck;
                }

                return pfad;
            }
        }

        /// <summary>
        /// Gives the smaller index of '/' and '?', or -1 when neither occurs. For "K1?a=/b" the
        /// slash is at 5 and the query at 2, so it returns 2. For "K1" it returns -1.
        /// </summary>
        private static int ErstePfadOderQueryPosition(string value)
        {
            int slash = value.IndexOf('/');
            int query = value.IndexOf('?');
            if (slash < 0) return query;
            if (query < 0) return slash;
            return Math.Min(slash, query);
        }

        /// <summary>
        /// Reduces a resource to a rooted path. Null or blank gives an empty string, an absolute
        /// http or https URL gives its PathAndQuery, and anything else is trimmed and gets a
        /// leading '/' if it lacks one.
        /// </summary>
        private static string PfadAusUrlErmitteln(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource))
            {
                return string.Empty;
            }

            string normalized = resource.Trim();
            Uri uri;
            // The scheme test keeps absolute URIs of other schemes, such as file URIs, out of this
            // branch, so they are treated as plain text paths.
            if (Uri.TryCreate(normalized, UriKind.Absolute, out uri) && uri.Scheme.StartsWith("http"))
            {
                return uri.PathAndQuery;
            }

            // "api/customers/K1" becomes "/api/customers/K1", and " /x " becomes "/x" after
            // trimming.
            return normalized.StartsWith("/") ? normalized : "/" + normalized;
        }

        /// <summary>
        /// Hashes the UTF-8 bytes with MD5 and writes each of the 16 bytes as two lowercase hex
        /// digits, giving 32 characters. A null value hashes like an empty string.
        /// </summary>
        private static string Md5Hex(string value)
        {
            byte[] data = Encoding.UTF8.GetBytes(value ?? string.Empty);
            using (var md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hashData = md5.ComputeHash(data);
                var sb = new StringBuilder();
                foreach (byte b in hashData)
                {
                    sb.Append(b.ToString("x2"));
                }
                return sb.ToString();
            }
        }

        /// <summary>
        /// Blank input comes back as it is. Otherwise the parsed JSON is normalized and written out
        /// compactly, without indentation.
        /// </summary>
        private static string NormalizeJsonForLegacyModels(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return json;

            try
            {
                JToken token = JToken.Parse(json);
                // Only the top-level call passes true, so only a top-level array gets wrapped in
                // an object.
                JToken normalized = NormalizeNfonToken(token, true);
                return normalized.ToString(Formatting.None);
            }
            catch
            {
                // Any parse or normalization failure returns the original text unchanged instead
                // of throwing.
                return json;
            }
        }

        /// <summary>
        /// Rewrites a token into the items/total/data layout. Objects are changed in place, not
        /// copied. Inside an object only the elements of its items array are normalized
        /// recursively; other nested values are left as they are.
        /// </summary>
        private static JToken NormalizeNfonToken(JToken token, bool isRoot)
        {
            JArray rootArray = token as JArray;
            if (rootArray != null)
            {
                var converted = new JArray();
                foreach (JToken item in rootArray)
                {
                    converted.Add(NormalizeNfonToken(item, false));
                }

                // A top-level array of 3 elements becomes {"total":3,"items":[…]}; a nested array
                // stays an array.
                if (isRoot)
                {
                    return new JObject
                    {
                        ["total"] = converted.Count,
                        ["items"] = converted
                    };
                }

                return converted;
            }

            JObject obj = token as JObject;
            // Strings, numbers and other non-object values are returned as deep copies.
            if (obj == null) return token.DeepClone();

            // The list is looked for in this order: "items", then "results", then a "data" array
            // not in name/value form. A copied source array stays in the object next to the new
            // items array.
            JArray items = obj["items"] as JArray;
            if (items == null)
            {
                JArray results = obj["results"] as JArray;
                if (results != null)
                {
                    items = (JArray)results.DeepClone();
                    obj["items"] = items;
                }
            }

            if (items == null)
            {
                JArray dataArray = obj["data"] as JArray;
                // An empty data array fails IstLegacyDataArray, so {"data":[]} gains "items":[]
                // and "total":0.
                if (dataArray != null && !IstLegacyDataArray(dataArray))
                {
                    items = (JArray)dataArray.DeepClone();
                    obj["items"] = items;
                    if (obj["total"] == null)
                    {
                        obj["total"] = items.Count;
                    }
                }
            }

            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    items[i] = NormalizeNfonToken(items[i], false);
                }

                // An existing total is never overwritten, whatever the number of items.
                if (obj["total"] == null)
                {
                    obj["total"] = items.Count;
                }

                return obj;
            }

            // An object without a list and without a name/value data array gets its own properties
            // flattened into a new data array.
            JArray data = obj["data"] as JArray;
            if (data == null || !IstLegacyDataArray(data))
            {
                var transformed = new JArray();
                foreach (JProperty prop in obj.Properties().ToList())
                {
                    // Structural names are skipped, so links, counts and list containers never
                    // appear as name/value rows.
                    if (IstStrukturFeld(prop.Name)) continue;

                    // {"id":5,"name":"A"} gains data
                    // [{"name":"id","value":"5"},{"name":"name","value":"A"}]. String values are
                    // copied as they are, and other values become their compact JSON text, so an
                    // object value becomes a string like "{\"a\":1}".
                    transformed.Add(new JObject
                    {
                        ["name"] = prop.Name,
                        ["value"] = prop.Value.Type == JTokenType.String
                            ? prop.Value.DeepClone()
                            : new JValue(prop.Value.ToString(Formatting.None))
                    });
                }

                // When every property is structural, no data array is added and the object stays
                // as it was.
                if (transformed.Count > 0)
                {
                    obj["data"] = transformed;
                }
            }

            return obj;
        }

        /// <summary>
        /// True only for a non-empty array whose every element is an object with both a "name" and
        /// a "value" key. Null or empty gives false.
        /// </summary>
        private static bool IstLegacyDataArray(JArray data)
        {
            if (data == null || data.Count == 0) return false;
            return data.All(item =>
            {
                JObject o = item as JObject;
                return o != null && o["name"] != null && o["value"] != null;
            });
        }

        /// <summary>
        /// Matches seven property names, ignoring case: href, links, items, results, data, total
        /// and count.
        /// </summary>
        private static bool IstStrukturFeld(string name)
        {
            return string.Equals(name, "href", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "links", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "items", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "results", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "data", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "total", StringComparison.OrdinalIgnoreCase)
                || string.Equals(name, "count", StringComparison.OrdinalIgnoreCase);
        }


        /// <summary>
        /// Plain string auto-properties with no validation, so a flag such as "true" stays as text
        /// until ToJaNein formats it.
        /// </summary>
        public string tempoansage { get; set; }
        public string busyansage { get; set; }
        public string unavailansage { get; set; }
        public string nameansage { get; set; }
        public string linkregion { get; set; }
        public string ort { get; set; }
        public string region { get; set; }
        public string gesamtgeraete { get; set; }
        public string offset { get; set; }
        public string macidzumweiterbearbeiten { get; set; }
        public string deviceId { get; set; }
        public string deviceType { get; set; }
        public string extension { get; set; }
        public string Mobilteilkennung { get; set; }
        public string site { get; set; }
        public string dialPrefix { get; set; }
        public string language { get; set; }
        public string canReinvite { get; set; }
        public string nat { get; set; }
        public string stun { get; set; }
        public string sipTransport { get; set; }
        public string vlanTagging { get; set; }
        public string voiceVlan { get; set; }
        public string dataVlan { get; set; }
        public string portSpeed { get; set; }

        public string ntpServer { get; set; }
        public string autoHotDesking { get; set; }
        public string monitoringServer { get; set; }
        public string monitoringLevel { get; set; }
        public string monitoringUntil { get; set; }
        public string codecProfile { get; set; }
        public string uacstaActive { get; set; }
        public string uacstaServer { get; set; }
        public string uacstaPort { get; set; }
        public string uacstaProtocol { get; set; }
        public string deviceMasterCategory { get; set; }
        public string deviceextension { get; set; }
        public string sipUsername { get; set; }
        public string created { get; set; }
        public string active { get; set; }
        public string deactivated { get; set; }
        public string deviceCategory { get; set; }
        public string geraetesite { get; set; }
        public string uniqueIdentifier { get; set; }
        public string ringtoneInternal { get; set; }
        public string ringtoneExternal { get; set; }
        public string groupQueueSkillRingtone { get; set; }
        public string useSiteOptionsFromSite { get; set; }
        public string webguiHttpsonly { get; set; }
        public string firmware { get; set; }
        public string devicelinksite { get; set; }
        public string timezonegeraete { get; set; }
        public string regiongeraete { get; set; }
        public string Gesamtanzahl { get; set; }
        public string NebenstellenName { get; set; }
        public string NebenstellenNummer { get; set; }
        public string arbeitendenebenstelle { get; set; }
        public string arbeitnebenstelle { get; set; }
        public string arbeitname { get; set; }
        public string arbeitaccessCentralPhoneBook { get; set; }
        public string arbeitautodialTimeout { get; set; }
        public string arbeitintercomEnabled { get; set; }
        public string arbeitnumberguessingLength { get; set; }
        public string arbeitcallWaitingIndication { get; set; }
        public string arbeitreplicateAgent { get; set; }
        public string arbeitclirEnabled { get; set; }
        public string arbeitlanguage { get; set; }
        public string arbeitncontrolEnabled { get; set; }
        public string arbeitccbs { get; set; }
        public string arbeitphoneBookHide { get; set; }
        public string arbeittimeoutAfterSipTransfer { get; set; }
        public string arbeitcostCenter { get; set; }
        public string arbeitabandonOtherSoftphones { get; set; }
        public string arbeitclickToDialState { get; set; }
        public string arbeitmediaGatewayEmergencyDialplanPriority { get; set; }
        public string arbeitrecordingMode { get; set; }
        public string arbeitdialPrefix { get; set; }
        public string arbeitnMeeting { get; set; }
        public string arbeitnhospitalityRoom { get; set; }
        public string arbeitctiInfo { get; set; }
        public string arbeitauthorizeExternalByPin { get; set; }
        public string inboundtrunknumber { get; set; }
        public string inboundtrunkextension { get; set; }
        public string devicemac { get; set; }
        public string devicestandort { get; set; }
        public string devicetype { get; set; }
        public string devicemaster { get; set; }
        public string timeoutdelay { get; set; }
        public string joinemptydestination { get; set; }
        public string destinationtimeout { get; set; }
        public string wartetrunk { get; set; }
        public string ansage2 { get; set; }
        public string ansage3 { get; set; }
        public string ansage4 { get; set; }
        public string ansage1 { get; set; }
        public string joinempty { get; set; }
        public string wartetrunkexten { get; set; }

        public string gesamtpenalty { get; set; }
        public string gesamtexten { get; set; }
        public string gesamtdisplay { get; set; }
        public string memberpenalty { get; set; }
        public string memberextension { get; set; }
        public string memberdisplayname { get; set; }
        public string wartename { get; set; }
        public string wartedirection { get; set; }
        public string warteweight { get; set; }
        public string warteringType { get; set; }
        public string warteselectionStrategy { get; set; }
        public string warteretryTimeout { get; set; }
        public string wartereportHoldTime { get; set; }
        public string wartememberTimeout { get; set; }
        public string wartenebenstelle { get; set; }
        public string wartememberWrapUpTime { get; set; }
        public string warteperiodicAnnouncementInterval { get; set; }
        public string wartepositionAnnouncementInterval { get; set; }
        public string tastentarget { get; set; }
        public string tastennr { get; set; }
        public string tastentyp { get; set; }
        public string tastendisplay { get; set; }
        public string funktionstastetyp { get; set; }
        public string funktionstastelink { get; set; }
        public string funktionstastenr { get; set; }
        public string funktionstastefunctioncode { get; set; }
        public string funktionstastedisplay { get; set; }
        public string funktionstastetarget { get; set; }
        public string funktionstastetype { get; set; }
        public string deviceslink { get; set; }
        public string functionKeyAssignmentslink { get; set; }
        public string inboundTrunkNumberslink { get; set; }
        public string outboundTrunkNumberAvailableTrunkslink { get; set; }
        public string outboundTrunkNumberslink { get; set; }
        public string callForwardslink { get; set; }

        public string primaryDevicelink { get; set; }
        public string blacklistProfilelink { get; set; }
        public string lynclink { get; set; }
        public string skillslink { get; set; }
        public string internalOutgoinglink { get; set; }
        public string availableInternalOutgoingslink { get; set; }
        public string availableBlacklistProfileslink { get; set; }
        public string preferredOutboundTrunklink { get; set; }
        public string availableCustomerContractslink { get; set; }
        public string availableEmergencySiteslink { get; set; }
        public string emergencySitelink { get; set; }
        public string ctiInfolink { get; set; }
        public string voicemaillink { get; set; }
        public string accessCentralPhoneBook { get; set; }
        public string autodialTimeout { get; set; }
        public string intercomEnabled { get; set; }
        public string numberguessingLength { get; set; }
        public string callWaitingIndication { get; set; }
        public string replicateAgent { get; set; }
        public string ncontrolEnabled { get; set; }
        public string ccbs { get; set; }
        public string phoneBookHide { get; set; }
        public string timeoutAfterSipTransfer { get; set; }
        public string abandonOtherSoftphones { get; set; }
        public string clickToDialState { get; set; }
        public string mediaGatewayEmergencyDialplanPriority { get; set; }
        public string recordingMode { get; set; }
        public string nMeeting { get; set; }
        public string nhospitalityRoom { get; set; }
        public string useTps { get; set; }
        public string ctiInfonebe { get; set; }
        public string primarmac { get; set; }


        /// <summary>
        /// InitializeComponent has to run here, before any control field is used.
        /// </summary>
        public Dokumentation()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Trims and lowercases the input and compares it with "true". " TRUE " gives "Ja", while
        /// null, "false", "1" or "yes" give "Nein".
        /// </summary>
        public string ToJaNein(string input)
        {
            if ((input?.Trim().ToLower() ?? "") == "true")
                return "Ja";
            else
                return "Nein";
        }

        private int totalSteps = 100;
        /// <summary>
        /// Windows Forms container for designer components; it starts as null.
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Control fields: a progress panel with title, status and count labels and a progress bar,
        /// followed by ListView controls, each with its column headers declared right after it.
        /// </summary>
        private Panel progressPanel;
        private Label lblProgressTitle;
        private Label lblProgressStatus;
        private Label lblProgressCount;
        private ProgressBar progressBar;
        private Panel panel1;
        private ListView listView1;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private Button button1;
        private Panel panel2;
        private Panel panel3;
        private Label label1;
        private Button button2;
        private ListView geraetelist;
        private ColumnHeader columnHeader3;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private ColumnHeader columnHeader7;
        private ListView devicefunktionenlist;
        private ColumnHeader columnHeader8;
        private ColumnHeader columnHeader9;
        private ColumnHeader columnHeader10;
        private ColumnHeader columnHeader11;
        private ColumnHeader columnHeader12;
        private ColumnHeader columnHeader13;
        private ColumnHeader columnHeader14;
        private ColumnHeader columnHeader15;
        private ListView Nebenstellenlistview;
        private ColumnHeader columnHeader16;
        private ColumnHeader columnHeader17;
        private ListView lv1;
        private ColumnHeader columnHeader18;
        private ColumnHeader columnHeader19;
        private ColumnHeader columnHeader20;
        private ColumnHeader columnHeader21;
        private TextBox textBox1;
        private ListView listView2;
        private ColumnHeader columnHeader22;
        private ColumnHeader columnHeader23;
        private ColumnHeader columnHeader24;
        private ColumnHeader columnHeader25;
        private ColumnHeader columnHeader26;
        private ListView listView3;
        private ColumnHeader columnHeader27;
        private ColumnHeader columnHeader28;
        private ColumnHeader columnHeader29;
        private ColumnHeader columnHeader30;
        private ColumnHeader columnHeader31;
        private ListView listView4;
        private ColumnHeader columnHeader32;
        private ColumnHeader columnHeader33;
        private ColumnHeader columnHeader34;
        private ColumnHeader columnHeader35;
        private ColumnHeader columnHeader36;
        private ListView listView5;
        private ColumnHeader columnHeader37;
        private ColumnHeader columnHeader38;
        private ColumnHeader columnHeader39;
        private ColumnHeader columnHeader40;
        private ColumnHeader columnHeader41;
        private ListView listView6;
        private ColumnHeader columnHeader42;
        private ColumnHeader columnHeader43;
        private ColumnHeader columnHeader44;
        private ListView listView7;
        private ColumnHeader columnHeader45;
        private ColumnHeader columnHeader46;
        private ListView listView8;
        private ColumnHeader columnHeader47;
        private ColumnHeader columnHeader48;
        private ListView listView9;
        private ColumnHeader columnHeader49;
        private ColumnHeader columnHeader50;
        private ColumnHeader columnHeader51;
        private ColumnHeader columnHeader52;
        private ColumnHeader columnHeader53;
        private ListView listView10;
        private ColumnHeader columnHeader54;
        private ColumnHeader columnHeader55;
        private ColumnHeader columnHeader56;
        private ColumnHeader columnHeader57;
        private ColumnHeader columnHeader58;
    }
}
