/*
 * Shows the phone extensions that are not yet members of one group service and adds the ticked
 * ones to that group through a REST API. On load the settings are checked, then every extension
 * and every current member is fetched page by page, and the grid is filled with the extensions
 * whose number is not among the members. All HTTP traffic goes through ApiRequest, which picks one
 * of two APIs from the form of ApiKey: the new one uses an OAuth client-credentials bearer token,
 * the old one an HMAC-SHA1 signed header. ApiPfadErmitteln rewrites resource paths so the same
 * strings work with either API. After adding, the group list form is refreshed, and this form
 * closes if no request failed.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;

namespace ZallaVan.Module.Gruppe
{
    public partial class mitglieder : Form
    {
        /// <summary>
        /// Read from the application settings on every access, so each request uses the current
        /// setting values.
        /// </summary>
        private static string AlteApiBasisUrl => ZallaVan.Properties.Settings.Default.AlteApiBasisUrl;
        private static string NeueApiHost => ZallaVan.Properties.Settings.Default.NeueApiHost;
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;
        /// <summary>
        /// This exact spelling is sent as the Content-Type header and is also part of the signed
        /// string, so changing its case changes every old-API signature.
        /// </summary>
        private const string AlterContentType = "application/Json";
        private const string NeuerContentType = "application/json";
        /// <summary>
        /// Sent as _pagesize. AlleItemsLaden also treats a page shorter than this as the last page.
        /// </summary>
        private const int PageSize = 100;

        /// <summary>
        /// Reentrancy guard for mitglieder_Load. It is set while loading and cleared in the finally
        /// block, so it is reset even after an error.
        /// </summary>
        private bool _formularWirdGeladen;

        /// <summary>
        /// Selects the API from the key prefix. A key starting with "x-api-" in any case selects
        /// the new Configuration API. Any other key, including an empty one, selects the old portal
        /// API. ApiKey is a public field, so changing it switches the API from the next request on.
        /// </summary>
        private bool IstNeueApi
        {
            get
            {
                return !string.IsNullOrWhiteSpace(ApiKey) &&
                       ApiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Used only to label the API in error messages.
        /// </summary>
        private string AktiverApiName
        {
            get { return IstNeueApi ? "Neue Configuration API" : "Alte Portal-API"; }
        }

        /// <summary>
        /// Identifier of the group service. The caller must set it before the form loads, or
        /// EinstellungenPruefen throws. It is trimmed and URL-escaped whenever a path is built from
        /// it.
        /// </summary>
        public string service { get; set; }
        /// <summary>
        /// Set to the number of all extensions fetched, including those filtered out because they
        /// are already members.
        /// </summary>
        public string Gesamtanzahl { get; set; }
        /// <summary>
        /// After a load, these two hold the number and name of the last row added to the grid. They
        /// do not reflect what the user has ticked.
        /// </summary>
        public string NebenstellenName { get; set; }
        public string NebenstellenNummer { get; set; }
        public string offset { get; set; }
        public string memberdisplayName { get; set; }
        public string memberextension { get; set; }

        /// <summary>
        /// Credentials and tenant are copied from the settings when the form is constructed.
        /// Changes to the settings made later are not seen by this instance.
        /// </summary>
        public string ApiKey = Properties.Settings.Default.ApiKey;
        public string SecretKey = Properties.Settings.Default.SecretKey;
        public string KundenAnlage = Properties.Settings.Default.KundenAnlage;
        public string SKNummer = Properties.Settings.Default.SKNummer;

        public string url = AlteApiBasisUrl;
        public string contenttype = AlterContentType;
        /// <summary>
        /// Only LegacySignaturVorbereiten writes contentMd5, zeit and signatur, and it signs
        /// URLerweiterung. ApiRequest computes its own headers in AlteApiAuthentifizierungSetzen.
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

        /// <summary>
        /// Cached bearer token and its expiry in UTC. DateTime.MinValue forces a fetch on first use
        /// and after AccessTokenZuruecksetzen.
        /// </summary>
        private string _accessToken = string.Empty;
        private DateTime _accessTokenGueltigBisUtc = DateTime.MinValue;

        public mitglieder()
        {
            InitializeComponent();
            // Sets ServicePointManager.SecurityProtocol for the whole process. This replaces any
            // other protocol flags and affects every HttpWebRequest made afterwards, not only this
            // form's.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        private void mitglieder_Load(object sender, EventArgs e)
        {
            if (_formularWirdGeladen) return;

            try
            {
                _formularWirdGeladen = true;
                // Validation runs before any network call, so a missing setting shows as a clear
                // message instead of a failed request. NebenstellenAuslesen catches and reports
                // its own errors, so the catch here mainly reports validation failures.
                EinstellungenPruefen();
                NebenstellenAuslesen();
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die verfügbaren Nebenstellen konnten nicht geladen werden.", ex);
            }
            finally
            {
                _formularWirdGeladen = false;
            }
        }

        private void button3_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void button1_Click(object sender, EventArgs e)
        {
            // The button caption holds the toggle state. If it reads "alle auswählen", every box
            // is ticked and the caption becomes "alle abwählen". Otherwise every box is cleared
            // and the caption switches back.
            bool alleAuswaehlen = button1.Text.Trim().Equals(
                "alle auswählen", StringComparison.CurrentCultureIgnoreCase);

            button1.Text = alleAuswaehlen ? "alle abwählen" : "alle auswählen";

            foreach (DataGridViewRow row in dataGridView1.Rows)
            {
                if (row.IsNewRow) continue;
                // Column 0 is the checkbox column. Writing a bool here is what
                // MitgliederHinzufuegen later reads with Convert.ToBoolean.
                row.Cells[0].Value = alleAuswaehlen;
            }
        }

        private void button2_Click(object sender, EventArgs e)
        {
            MitgliederHinzufuegen();
        }

        private void EinstellungenPruefen()
        {
            // The checks run in this order and the first missing value throws, so only one problem
            // is reported at a time.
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

            if (string.IsNullOrWhiteSpace(service))
            {
                throw new InvalidOperationException("Es wurde keine Gruppe übergeben.");
            }
        }

        /// <summary>
        /// These wrappers sign with an empty body for GET, or with the given body for POST and PUT.
        /// A null body is signed as empty.
        /// </summary>
        public void MD5()
        {
            LegacySignaturVorbereiten("GET", string.Empty);
        }

        public void MD5post(string hashstring)
        {
            LegacySignaturVorbereiten("POST", hashstring ?? string.Empty);
        }

        public void MD5put(string hashstring)
        {
            LegacySignaturVorbereiten("PUT", hashstring ?? string.Empty);
        }

        /// <summary>
        /// This uses the same signing scheme as AlteApiAuthentifizierungSetzen, but signs
        /// URLerweiterung and leaves the MD5, date and signature in the fields contentMd5, zeit and
        /// signatur.
        /// </summary>
        private void LegacySignaturVorbereiten(string methode, string body)
        {
            // Lowercase hex MD5 of the UTF-8 body. An empty body still produces the 32-character
            // hash of zero bytes, so the field is never empty after this call.
            contentMd5 = Md5Hex(body ?? string.Empty);
            // The "R" format gives RFC 1123 text in GMT, for example "ddd, dd MMM yyyy HH:mm:ss
            // GMT" with invariant month and day names.
            zeit = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);

            // Five parts joined by newlines, with no trailing newline: method, MD5, content type,
            // date and path. The server must rebuild exactly this text to verify the signature.
            string stringToSign = methode.ToUpperInvariant() + "\n" +
                                contentMd5 + "\n" +
                                AlterContentType + "\n" +
                                zeit + "\n" +
                                URLerweiterung;

            // The key is the ASCII encoding of SecretKey. Encoding.ASCII replaces any non-ASCII
            // character with '?', which changes the key.
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                signatur = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(stringToSign)));
            }
        }

        private string ApiGet(string resource)
        {
            return ApiRequest("GET", resource, null, true);
        }

        private string ApiPost(string resource, string json)
        {
            return ApiRequest("POST", resource, json ?? string.Empty, true);
        }

        private string ApiRequest(string method, string resource, string body, bool tokenRetryErlaubt)
        {
            // The rewritten path, including its query, is appended to the base URL. For the old
            // API the same path is also signed, so query parameters become part of the signature.
            string apiPath = ApiPfadErmitteln(resource);
            string url = IstNeueApi
                ? NeueApiHost.TrimEnd('/') + apiPath
                : AlteApiBasisUrl.TrimEnd('/') + apiPath;

            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method.ToUpperInvariant();
                // Both the connect/response timeout and the stream timeout are 60 seconds, in
                // milliseconds.
                request.Timeout = 60000;
                request.ReadWriteTimeout = 60000;
                request.UserAgent = "ZallaVan-Gruppenmitglieder/1.0 (" + KundenAnlage + ")";

                // Only POST, PUT and PATCH write a body. For other methods the body is ignored and
                // the old API signs the MD5 of an empty string.
                bool mitBody = string.Equals(method, "POST", StringComparison.OrdinalIgnoreCase) ||
                               string.Equals(method, "PUT", StringComparison.OrdinalIgnoreCase) ||
                               string.Equals(method, "PATCH", StringComparison.OrdinalIgnoreCase);

                if (IstNeueApi)
                {
                    // Reuses or fetches the token before each request. An OAuth failure is thrown
                    // as a plain Exception, which the WebException handler below does not catch,
                    // so it propagates unchanged.
                    AccessTokenSicherstellen();
                    request.Headers[HttpRequestHeader.Authorization] = "Bearer " + _accessToken;

                    if (mitBody)
                    {
                        request.ContentType = NeuerContentType;
                    }
                }
                else
                {
                    // For the old API the headers are computed from the same body string that is
                    // written below as UTF-8, so the Content-MD5 header matches the bytes sent.
                    AlteApiAuthentifizierungSetzen(request, method, apiPath, mitBody ? (body ?? string.Empty) : string.Empty);
                }

                if (mitBody)
                {
                    byte[] data = Encoding.UTF8.GetBytes(body ?? string.Empty);
                    // ContentLength is the UTF-8 byte count, not the character count. For example,
                    // "ü" counts as 2 bytes. It must be set before GetRequestStream.
                    request.ContentLength = data.Length;

                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(data, 0, data.Length);
                    }
                }

                // GetResponse throws a WebException for non-success status codes, so error bodies
                // are handled only in the catch block.
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                {
                    return AntwortLesen(response);
                }
            }
            catch (WebException ex)
            {
                HttpWebResponse response = ex.Response as HttpWebResponse;
                HttpStatusCode? statusCode = response == null ? (HttpStatusCode?)null : response.StatusCode;

                // Retries once on 401 for the new API. The cached token is cleared and the call is
                // repeated with tokenRetryErlaubt false, so a second 401 produces the error
                // message instead of looping.
                if (IstNeueApi && tokenRetryErlaubt && statusCode == HttpStatusCode.Unauthorized)
                {
                    // The failed response is closed before the retry so its connection is
                    // released.
                    if (response != null) response.Close();
                    AccessTokenZuruecksetzen();
                    return ApiRequest(method, resource, body, false);
                }

                // The error body is read and the response closed, for the message. The status
                // becomes text such as "404 NotFound". Without a response, as on a timeout or a
                // name lookup failure, the WebException status is shown instead, for example
                // "Timeout".
                string responseText = response != null ? AntwortLesenUndSchliessen(response) : string.Empty;
                string statusText = statusCode.HasValue
                    ? ((int)statusCode.Value).ToString() + " " + statusCode.Value.ToString()
                    : ex.Status.ToString();

                // The original WebException is kept as the inner exception. Callers show only
                // Message, which already includes the URL and the response body.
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

        private void AlteApiAuthentifizierungSetzen(HttpWebRequest request, string method, string apiPath, string body)
        {
            // The same date string goes into the signature and into the date header added below.
            // The two must match exactly for the server to verify the signature.
            string datum = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
            string md5 = Md5Hex(body ?? string.Empty);
            // The content type is set even for GET, because it is part of the signed string.
            request.ContentType = AlterContentType;
            request.Accept = "*/*";
            request.Headers.Add("Content-MD5", md5);

            string stringToSign = method.ToUpperInvariant() + "\n" +
                                  md5 + "\n" +
                                  AlterContentType + "\n" +
                                  datum + "\n" +
                                  apiPath;

            string signature;
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.ASCII.GetBytes(SecretKey ?? string.Empty)))
            {
                signature = Convert.ToBase64String(hmac.ComputeHash(Encoding.ASCII.GetBytes(stringToSign)));
            }

            request.Headers.Add("x-nfon-date", datum);
            // The header value is the scheme name, then the API key, a colon and the Base64
            // signature.
            request.Headers[HttpRequestHeader.Authorization] = "NFON-API " + ApiKey + ":" + signature;
        }

        private void AccessTokenSicherstellen()
        {
            // The cached token is reused only while it is non-empty and the current UTC time is
            // before the stored expiry.
            if (!string.IsNullOrWhiteSpace(_accessToken) &&
                DateTime.UtcNow < _accessTokenGueltigBisUtc)
            {
                return;
            }

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(OAuthTokenUrl);
            request.Method = "POST";
            request.Timeout = 30000;
            request.ReadWriteTimeout = 30000;
            request.UserAgent = "ZallaVan-Gruppenmitglieder/1.0 (" + KundenAnlage + ")";
            request.ContentType = "application/x-www-form-urlencoded";

            // Client-credentials grant: the key and secret are joined as "key:secret", UTF-8
            // encoded and sent Base64 in a Basic Authorization header.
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

                    // If expires_in is missing, the token is assumed to last 300 seconds.
                    int expiresIn = token.Value<int?>("expires_in") ?? 300;
                    if (string.IsNullOrWhiteSpace(_accessToken))
                    {
                        // This exception is not a WebException, so the catch block below does not
                        // wrap it and it reaches the caller as is.
                        throw new Exception("NFON hat keinen Access-Token geliefert." +
                                            Environment.NewLine + Environment.NewLine + responseText);
                    }

                    // The expiry is brought forward by 60 seconds with a floor of 30. For example,
                    // 3600 gives 3540 s, 300 gives 240 s, and 60 gives max(30, 0) = 30 s.
                    _accessTokenGueltigBisUtc = DateTime.UtcNow.AddSeconds(Math.Max(30, expiresIn - 60));
                }
            }
            catch (WebException ex)
            {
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
            _accessToken = string.Empty;
            _accessTokenGueltigBisUtc = DateTime.MinValue;
        }

        /// <summary>
        /// Maps any resource to the path family of the active API, with KundenAnlage as the tenant.
        /// For example, with tenant K1 on the new API, "/targets/phone-extensions" becomes
        /// "/configuration/v1/tenants/K1/targets/phone-extensions". A path that already starts with
        /// the active API's root is returned unchanged, keeping its own tenant. A path under the
        /// other API's root has its tenant segment replaced by K1.
        /// </summary>
        private string ApiPfadErmitteln(string resource)
        {
            string path = PfadAusUrlErmitteln(resource);
            string tenant = "/configuration/v1/tenants/" + Uri.EscapeDataString(KundenAnlage);
            string legacy = "/api/customers/" + Uri.EscapeDataString(KundenAnlage);

            if (IstNeueApi)
            {
                if (path.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                {
                    return path;
                }

                if (path.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                {
                    return TenantPraefixErsetzen(path, "/api/customers/", tenant);
                }

                return tenant + ResourceNormalisieren(path);
            }

            if (path.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
            {
                return path;
            }

            if (path.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
            {
                return TenantPraefixErsetzen(path, "/configuration/v1/tenants/", legacy);
            }

            return legacy + ResourceNormalisieren(path);
        }

        /// <summary>
        /// Drops the segment after quellWurzel and puts zielPraefix in its place. For example,
        /// ("/api/customers/ABC/targets/x", "/api/customers/", P) gives P + "/targets/x".
        /// "/api/customers/ABC?y=1" gives P + "?y=1", and "/api/customers/ABC" gives P alone.
        /// </summary>
        private static string TenantPraefixErsetzen(string kompletterPfad, string quellWurzel, string zielPraefix)
        {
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

        /// <summary>
        /// An absolute http or https URL is reduced to its path and query, dropping the host, so
        /// links returned by the server can be passed back in. Any other text is trimmed and
        /// returned as is, and blank input gives an empty string.
        /// </summary>
        private static string PfadAusUrlErmitteln(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource)) return string.Empty;

            string value = resource.Trim();
            Uri uri;
            if (Uri.TryCreate(value, UriKind.Absolute, out uri) && uri.Scheme.StartsWith("http"))
            {
                return uri.PathAndQuery;
            }

            return value;
        }

        /// <summary>
        /// Adds a leading slash when missing, so "targets/x" becomes "/targets/x". Blank input
        /// yields an empty string, so the caller returns the bare tenant prefix.
        /// </summary>
        private static string ResourceNormalisieren(string resource)
        {
            if (string.IsNullOrWhiteSpace(resource)) return string.Empty;
            return resource.StartsWith("/") ? resource : "/" + resource;
        }

        /// <summary>
        /// Used to build the href inside the POST body, so the link points into the same API family
        /// as the request.
        /// </summary>
        private string HrefFuerAktiveApi(string href)
        {
            if (string.IsNullOrWhiteSpace(href)) return string.Empty;
            return ApiPfadErmitteln(href);
        }

        /// <summary>
        /// Reads the whole body as UTF-8 whatever charset the server declares. The caller still
        /// owns and must dispose the response.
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
        /// Also disposes the response. Used for error responses taken from a WebException, which
        /// are not inside a using block.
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
        /// Returns 32 lowercase hex characters, two per hash byte.
        /// </summary>
        private static string Md5Hex(string value)
        {
            byte[] data = Encoding.UTF8.GetBytes(value ?? string.Empty);

            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(data);
                StringBuilder builder = new StringBuilder();

                foreach (byte b in hash)
                {
                    builder.Append(b.ToString("x2"));
                }

                return builder.ToString();
            }
        }

        /// <summary>
        /// Normalises every response to an object. A blank body becomes an empty object. A bare
        /// array is wrapped as {"total": count, "items": array}, so the paging code sees one shape.
        /// Any other JSON value yields an empty object.
        /// </summary>
        private JObject ApiGetObject(string resource)
        {
            string response = ApiGet(resource);

            if (string.IsNullOrWhiteSpace(response))
            {
                return new JObject();
            }

            JToken token = JToken.Parse(response);
            JObject objectResult = token as JObject;

            if (objectResult != null)
            {
                return objectResult;
            }

            JArray arrayResult = token as JArray;

            if (arrayResult != null)
            {
                return new JObject
                {
                    ["total"] = arrayResult.Count,
                    ["items"] = arrayResult
                };
            }

            return new JObject();
        }

        /// <summary>
        /// Fetches every page of a list and returns all items. Each round sets _offset and
        /// _pagesize, replacing any existing values. The loop stops on an empty page, when the
        /// offset reaches a positive total, or on a page shorter than PageSize. For example, with
        /// total 250 the offsets are 0, 100 and 200, and after the third page the offset is 250 and
        /// the loop ends. Without a total, pages of 100, 100 and 0 items take three calls.
        /// </summary>
        private List<JToken> AlleItemsLaden(string resource)
        {
            List<JToken> result = new List<JToken>();
            int offset = 0;

            while (true)
            {
                string offsetResource = QueryParameterSetzen(resource, "_offset",
                    offset.ToString(CultureInfo.InvariantCulture));

                offsetResource = QueryParameterSetzen(offsetResource, "_pagesize",
                    PageSize.ToString(CultureInfo.InvariantCulture));

                JObject responseData = ApiGetObject(offsetResource);
                JArray items = ItemsErmitteln(responseData);

                foreach (JToken item in items)
                {
                    // DeepClone detaches each item from its page object, so the page can be
                    // discarded while the item stays in the result.
                    result.Add(item.DeepClone());
                }

                // Takes the total from "total" or else "count". A value of 0 means unknown, so
                // only the empty-page and short-page rules can end the loop.
                int total = responseData.Value<int?>("total")
                            ?? responseData.Value<int?>("count")
                            ?? 0;

                if (items.Count == 0)
                {
                    break;
                }

                offset += items.Count;

                if (total > 0 && offset >= total)
                {
                    break;
                }

                if (items.Count < PageSize)
                {
                    break;
                }
            }

            return result;
        }

        /// <summary>
        /// Replaces a parameter in the query string. Any pair starting with "name="
        /// (case-insensitive) is removed and the escaped new pair is appended at the end. For
        /// example, "/a?_offset=0&amp;x=1" with _offset set to 100 gives "/a?x=1&amp;_offset=100".
        /// Other pairs are kept exactly as they were, without re-escaping.
        /// </summary>
        private static string QueryParameterSetzen(string resource, string name, string value)
        {
            string text = resource ?? string.Empty;
            int fragezeichen = text.IndexOf('?');
            string pfad = fragezeichen >= 0 ? text.Substring(0, fragezeichen) : text;
            string queryText = fragezeichen >= 0 ? text.Substring(fragezeichen + 1) : string.Empty;

            List<string> parameter = queryText
                .Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries)
                .Where(x => !x.StartsWith(name + "=", StringComparison.OrdinalIgnoreCase))
                .ToList();

            parameter.Add(Uri.EscapeDataString(name) + "=" + Uri.EscapeDataString(value));
            return pfad + "?" + string.Join("&", parameter);
        }

        /// <summary>
        /// Accepts a list under "items", "results" or "data". The first of these that is an array
        /// wins, and if none is, an empty array is returned.
        /// </summary>
        private static JArray ItemsErmitteln(JObject root)
        {
            if (root == null) return new JArray();

            return root["items"] as JArray ??
                   root["results"] as JArray ??
                   root["data"] as JArray ??
                   new JArray();
        }

        /// <summary>
        /// Field names are tried in the order given, so that order is the priority. The first pass
        /// looks at top-level properties, case-insensitively, skipping null or blank values. Only
        /// if none matches, a second pass searches a "data" array of {name, value} pairs. For
        /// example, {"data":[{"name":"extension","value":"201"}]} with "extensionNumber",
        /// "extension" yields "201".
        /// </summary>
        private static string DatenwertLesen(JToken item, params string[] feldnamen)
        {
            if (item == null || feldnamen == null)
            {
                return string.Empty;
            }

            foreach (string feldname in feldnamen)
            {
                JProperty property = item.Children<JProperty>().FirstOrDefault(x =>
                    string.Equals(x.Name, feldname, StringComparison.OrdinalIgnoreCase));

                if (property != null && property.Value != null && property.Value.Type != JTokenType.Null)
                {
                    // A nested object or array value is returned as its JSON text, not as a
                    // scalar.
                    string value = property.Value.ToString();
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        return value;
                    }
                }
            }

            JArray dataList = item["data"] as JArray;

            if (dataList == null)
            {
                return string.Empty;
            }

            foreach (string feldname in feldnamen)
            {
                JToken data = dataList.FirstOrDefault(x =>
                    string.Equals(x.Value<string>("name"), feldname, StringComparison.OrdinalIgnoreCase));

                string value = data != null ? data["value"]?.ToString() : null;

                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value;
                }
            }

            return string.Empty;
        }

        public void NebenstellenAuslesen()
        {
            try
            {
                // The grid is cleared first, so every reload (after a partial failure, or via the
                // public wrappers) rebuilds it instead of appending duplicates.
                dataGridView1.Rows.Clear();

                // Both full lists are held in memory before filtering. A failure in either request
                // aborts the whole load, and the grid stays empty.
                List<JToken> extensions = AlleItemsLaden("/targets/phone-extensions");
                List<JToken> groupMembers = AlleItemsLaden(
                    "/targets/group-services/" + Uri.EscapeDataString(service.Trim()) + "/members");

                // Member numbers are stored trimmed and compared case-insensitively, so " 201" and
                // "201" count as the same extension.
                HashSet<string> vorhandeneNummern = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (JToken member in groupMembers)
                {
                    string extensionNumber = DatenwertLesen(
                        member,
                        "extensionNumber",
                        "extension",
                        "number");

                    if (!string.IsNullOrWhiteSpace(extensionNumber))
                    {
                        vorhandeneNummern.Add(extensionNumber.Trim());
                    }
                }

                foreach (JToken extension in extensions)
                {
                    string number = DatenwertLesen(
                        extension,
                        "extensionNumber",
                        "extension",
                        "number");

                    string name = DatenwertLesen(
                        extension,
                        "name",
                        "displayName");

                    if (string.IsNullOrWhiteSpace(number))
                    {
                        continue;
                    }

                    // Extensions that are already group members are left out, so the grid offers
                    // only extensions that can still be added.
                    if (vorhandeneNummern.Contains(number.Trim()))
                    {
                        continue;
                    }

                    NebenstellenNummer = number;
                    NebenstellenName = name;
                    // Values follow the column order: checkbox unticked, extension number, name.
                    dataGridView1.Rows.Add(false, number, name);
                }

                Gesamtanzahl = extensions.Count.ToString(CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                // The error is shown and swallowed, so callers continue with a grid that may be
                // empty.
                ZeigeFehler("Nebenstellen oder Gruppenmitglieder konnten nicht geladen werden.", ex);
            }
        }

        /// <summary>
        /// These public entry points each just rebuild the whole list through NebenstellenAuslesen.
        /// </summary>
        public void MehrNebenstellen()
        {
            NebenstellenAuslesen();
        }

        public void members()
        {
            NebenstellenAuslesen();
        }

        public void mehrmembers(string memberOffset, string gesamtmembers)
        {
            NebenstellenAuslesen();
        }

        public void mitgliedernichtdabei()
        {
            NebenstellenAuslesen();
        }

        private void MitgliederHinzufuegen()
        {
            if (string.IsNullOrWhiteSpace(service))
            {
                MessageBox.Show("Es wurde keine Gruppe ausgewählt.", "Mitglieder hinzufügen",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Collects the ticked rows' numbers from column 1. Each number is trimmed, blanks are
            // dropped and duplicates are removed case-insensitively, so each extension is posted
            // only once.
            List<string> extensions = dataGridView1.Rows.Cast<DataGridViewRow>()
                .Where(row => !row.IsNewRow && Convert.ToBoolean(row.Cells[0].Value ?? false))
                .Select(row => row.Cells[1].Value?.ToString().Trim() ?? string.Empty)
                .Where(nummer => !string.IsNullOrWhiteSpace(nummer))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            if (extensions.Count == 0)
            {
                MessageBox.Show("Bitte mindestens eine Nebenstelle auswählen.", "Mitglieder hinzufügen",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int hinzugefuegt = 0;
            int fehlgeschlagen = 0;
            List<string> fehlertexte = new List<string>();

            // One POST per extension. A failure is counted with its message and the loop
            // continues, so some extensions can be added while others fail.
            foreach (string extension in extensions)
            {
                try
                {
                    // The href is built in the old customer-path form and then rewritten for the
                    // active API, so on either API it carries KundenAnlage as the tenant.
                    string phoneExtensionHref = HrefFuerAktiveApi(
                        "/api/customers/" + Uri.EscapeDataString(KundenAnlage) +
                        "/targets/phone-extensions/" + Uri.EscapeDataString(extension));

                    // The body sent is {"links":[{"rel":"phoneExtension","href":"…"}]}, serialized
                    // without indentation.
                    JObject body = new JObject
                    {
                        ["links"] = new JArray
                        {
                            new JObject
                            {
                                ["rel"] = "phoneExtension",
                                ["href"] = phoneExtensionHref
                            }
                        }
                    };

                    ApiPost(
                        "/targets/group-services/" + Uri.EscapeDataString(service.Trim()) + "/members",
                        body.ToString(Formatting.None));

                    hinzugefuegt++;
                }
                catch (Exception ex)
                {
                    fehlgeschlagen++;
                    fehlertexte.Add(extension + ": " + ex.Message);
                }
            }

            // Die Gruppenliste aktualisieren, falls sie noch geöffnet ist.
            if (Gruppen.instance != null && !Gruppen.instance.IsDisposed)
            {
                Gruppen.instance.members(service);
            }

            // Shows both counts and at most the first five error texts, so a long list of failures
            // does not produce an oversized message box.
            MessageBox.Show(
                "Mitglieder wurden verarbeitet." + Environment.NewLine +
                "Erfolgreich: " + hinzugefuegt + Environment.NewLine +
                "Fehlgeschlagen: " + fehlgeschlagen +
                (fehlertexte.Count > 0
                    ? Environment.NewLine + Environment.NewLine + string.Join(Environment.NewLine, fehlertexte.Take(5))
                    : string.Empty),
                "Mitglieder hinzufügen",
                MessageBoxButtons.OK,
                fehlgeschlagen == 0 ? MessageBoxIcon.Information : MessageBoxIcon.Warning);

            // Closes only when every POST succeeded. Otherwise the list is reloaded, so extensions
            // that were added drop out and the failed ones remain ticked-free for another try.
            if (fehlgeschlagen == 0)
            {
                Close();
            }
            else
            {
                NebenstellenAuslesen();
            }
        }

        /// <summary>
        /// Shows only the top-level message. For API errors that message already contains the
        /// status, URL and response body built in ApiRequest.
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
