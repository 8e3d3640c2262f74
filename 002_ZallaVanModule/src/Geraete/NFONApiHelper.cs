/*
 * Sends REST calls and returns each response body as a string, using one of two transports chosen
 * once from the API key. Keys starting with "x-api-" use HttpClient with an OAuth
 * client-credentials bearer token, which is cached, refreshed under a semaphore and fetched again
 * once after a 401. Other keys use HttpWebRequest, and each request is signed with an HMAC-SHA1
 * over the method, the body MD5, the content type, the date and the path. On both paths the path
 * is normalized and appended to the base URL, and failures become InvalidOperationException
 * messages naming the method, URL, status and response text. After Dispose, every public method
 * throws.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ZallaVan.Module.Geraete
{
    public sealed class NFONApiHelper : IDisposable
    {
        /// <summary>
        /// Serves both as the Content-Type header and as a line of the signed string in
        /// AddOldApiAuthentication, so sharing this constant keeps the sent and the signed values
        /// identical.
        /// </summary>
        private const string OldContentType = "application/Json";
        /// <summary>
        /// Read from application settings on every access, so a changed setting takes effect at the
        /// next token fetch.
        /// </summary>
        private static string OAuthTokenUrl => ZallaVan.Properties.Settings.Default.OAuthTokenUrl;

        private readonly string _apiKey;
        private readonly string _secretKey;
        private readonly string _baseUrl;
        private readonly bool _newApi;
        private readonly HttpClient _httpClient;
        /// <summary>
        /// Count 1 lets only one caller fetch a token at a time, so concurrent requests that find
        /// the token expired cause a single POST to the token endpoint.
        /// </summary>
        private readonly SemaphoreSlim _tokenLock = new SemaphoreSlim(1, 1);
        /// <summary>
        /// An empty token together with DateTime.MinValue means no token is cached;
        /// ResetAccessToken returns both fields to this state.
        /// </summary>
        private string _accessToken = string.Empty;
        private DateTime _accessTokenValidUntilUtc = DateTime.MinValue;
        private bool _disposed;

        public bool UsesNewApi => _newApi;

        public NFONApiHelper(
            string apiKey,
            string secretKey,
            string baseUrl)
        {
            _apiKey = (apiKey ?? string.Empty).Trim();
            _secretKey = (secretKey ?? string.Empty).Trim();
            _baseUrl = (baseUrl ?? string.Empty).Trim().TrimEnd('/');
            // The mode is fixed here for the object's lifetime; for example "X-API-abc" selects
            // the new API because the check ignores case, while "abc" selects the old one.
            _newApi = _apiKey.StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);

            // Runs on the trimmed values, so whitespace-only input is rejected too, and it throws
            // before any HttpClient is created.
            ValidateConfiguration();

            if (_newApi)
            {
                // This assignment is process-wide and replaces the enabled protocol set, so it
                // also applies to other ServicePointManager connections in the process.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // In old-API mode no client is created and _httpClient stays null, which is why
                // Dispose checks for null.
                _httpClient = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(120)
                };
                _httpClient.DefaultRequestHeaders.Accept.Clear();
            }
        }

        public Task<string> GetAsync(string path)
        {
            ThrowIfDisposed();

            if (_newApi)
            {
                // retryToken true allows exactly one repeat after a 401 with a freshly fetched
                // token.
                return SendNewApiAsync(
                    HttpMethod.Get,
                    path,
                    null,
                    retryToken: true);
            }

            // The old path takes no bearer token; each request is signed on its own.
            return SendOldApiAsync("GET", path, null);
        }

        public Task<string> PutAsync(string path, string jsonBody)
        {
            ThrowIfDisposed();

            if (_newApi)
            {
                return SendNewApiAsync(
                    HttpMethod.Put,
                    path,
                    jsonBody ?? string.Empty,
                    retryToken: true);
            }

            return SendOldApiAsync("PUT", path, jsonBody ?? string.Empty);
        }

        public Task<string> PostAsync(string path, string jsonBody)
        {
            ThrowIfDisposed();

            if (_newApi)
            {
                return SendNewApiAsync(
                    HttpMethod.Post,
                    path,
                    jsonBody ?? string.Empty,
                    retryToken: true);
            }

            return SendOldApiAsync("POST", path, jsonBody ?? string.Empty);
        }

        public Task<string> DeleteAsync(string path)
        {
            ThrowIfDisposed();

            if (_newApi)
            {
                return SendNewApiAsync(
                    HttpMethod.Delete,
                    path,
                    null,
                    retryToken: true);
            }

            return SendOldApiAsync("DELETE", path, null);
        }

        private async Task<string> SendNewApiAsync(
            HttpMethod method,
            string path,
            string jsonBody,
            bool retryToken)
        {
            // The token has to be valid before the request is built, because its value is copied
            // into the Authorization header below.
            await EnsureAccessTokenAsync().ConfigureAwait(false);

            string normalizedPath = NormalizePath(path);
            string requestUrl = BuildUrl(normalizedPath);

            using (HttpRequestMessage request = new HttpRequestMessage(method, requestUrl))
            {
                // A local copy keeps the exact token that was sent, so the 401 handling can tell
                // whether the shared field has changed since.
                string accessToken = _accessToken;
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                request.Headers.TryAddWithoutValidation("User-Agent", "ZallaVan-Geraete/1.0");

                if (jsonBody != null)
                {
                    request.Content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                }

                using (HttpResponseMessage response = await _httpClient.SendAsync(request).ConfigureAwait(false))
                {
                    // The body is read before the status check so that it can go into the
                    // exception message.
                    string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                    // A 401 drops the cached token and repeats the request exactly once with
                    // retryToken false, so a second 401 falls through to the exception instead of
                    // recursing. Only the token this request sent is dropped, not one another
                    // request has fetched meanwhile.
                    if (response.StatusCode == HttpStatusCode.Unauthorized && retryToken)
                    {
                        if (_accessToken == accessToken)
                            ResetAccessToken();
                        // The original path is passed, so it is normalized again; false blocks any
                        // further retry.
                        return await SendNewApiAsync(method, path, jsonBody, false).ConfigureAwait(false);
                    }

                    if (!response.IsSuccessStatusCode)
                    {
                        throw CreateNewApiException(method.Method, requestUrl, response.StatusCode, content);
                    }

                    return content;
                }
            }
        }

        /// <summary>
        /// Uses double-checked locking: the first test skips the lock while the token is valid, and
        /// the second test, made after the lock is held, lets a caller whose peer has just
        /// refreshed return without another POST.
        /// </summary>
        private async Task EnsureAccessTokenAsync()
        {
            if (!string.IsNullOrWhiteSpace(_accessToken) &&
                DateTime.UtcNow < _accessTokenValidUntilUtc)
            {
                return;
            }

            await _tokenLock.WaitAsync().ConfigureAwait(false);

            try
            {
                if (!string.IsNullOrWhiteSpace(_accessToken) &&
                    DateTime.UtcNow < _accessTokenValidUntilUtc)
                {
                    return;
                }

                // Key and secret are joined with a colon and Base64-encoded from UTF-8 bytes to
                // form the Basic credentials for the token request.
                string credentials = _apiKey + ":" + _secretKey;
                string basic = Convert.ToBase64String(
                    Encoding.UTF8.GetBytes(credentials));

                using (HttpRequestMessage request = new HttpRequestMessage(
                    HttpMethod.Post,
                    OAuthTokenUrl))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", basic);
                    request.Headers.TryAddWithoutValidation("User-Agent", "ZallaVan-Geraete/1.0");
                    request.Content = new FormUrlEncodedContent(
                        new Dictionary<string, string>
                        {
                            { "grant_type", "client_credentials" }
                        });

                    using (HttpResponseMessage response = await _httpClient.SendAsync(request).ConfigureAwait(false))
                    {
                        string content = await response.Content.ReadAsStringAsync().ConfigureAwait(false);

                        if (!response.IsSuccessStatusCode)
                        {
                            throw new InvalidOperationException(
                                "Die OAuth-Anmeldung bei NFON ist fehlgeschlagen." +
                                Environment.NewLine +
                                "HTTP: " + ((int)response.StatusCode).ToString() + " " + response.StatusCode +
                                Environment.NewLine +
                                "Token-URL:" + Environment.NewLine + OAuthTokenUrl +
                                Environment.NewLine + Environment.NewLine +
                                content);
                        }

                        // A body that is not JSON makes Parse throw; the finally block still
                        // releases the lock.
                        JObject tokenResponse = JObject.Parse(content);
                        // The field is written before the emptiness check, so when that check
                        // throws, the cached token stays empty and the next call tries again.
                        _accessToken = tokenResponse.Value<string>("access_token") ?? string.Empty;
                        // If expires_in is missing, a lifetime of 300 seconds is assumed.
                        int expiresIn = tokenResponse.Value<int?>("expires_in") ?? 300;

                        if (string.IsNullOrWhiteSpace(_accessToken))
                        {
                            throw new InvalidOperationException(
                                "NFON hat keinen Access-Token geliefert." +
                                Environment.NewLine + Environment.NewLine + content);
                        }

                        // The token is treated as expired 60 seconds early, but its lifetime is
                        // never set below 30 seconds: expires_in 3600 gives 3540 s, 300 gives 240
                        // s, and 60 gives max(30, 0) = 30 s.
                        _accessTokenValidUntilUtc = DateTime.UtcNow.AddSeconds(
                            Math.Max(30, expiresIn - 60));
                    }
                }
            }
            finally
            {
                // Runs on every exit, including failed logins and parse errors, so later callers
                // are never left waiting on the lock.
                _tokenLock.Release();
            }
        }

        /// <summary>
        /// Called without holding the lock; the next EnsureAccessTokenAsync then fetches a new
        /// token.
        /// </summary>
        private void ResetAccessToken()
        {
            _accessToken = string.Empty;
            _accessTokenValidUntilUtc = DateTime.MinValue;
        }

        /// <summary>
        /// The response body is added only when it is not blank, so an empty error reply gives just
        /// the method, URL and status lines.
        /// </summary>
        private static Exception CreateNewApiException(
            string method,
            string url,
            HttpStatusCode statusCode,
            string responseContent)
        {
            StringBuilder message = new StringBuilder();
            message.AppendLine("NFON-Anfrage fehlgeschlagen.");
            message.AppendLine();
            message.AppendLine("API: Neue Configuration API");
            message.AppendLine("Methode: " + method);
            message.AppendLine("URL: " + url);
            message.AppendLine("HTTP-Status: " + ((int)statusCode).ToString() + " " + statusCode);

            if (!string.IsNullOrWhiteSpace(responseContent))
            {
                message.AppendLine();
                message.AppendLine("API-Antwort:");
                message.AppendLine(responseContent);
            }

            return new InvalidOperationException(message.ToString());
        }

        /* ---------------------------------------------------------------
         * Fallback auf alte Portal API mit altem NFON-Login
         * --------------------------------------------------------------- */

        private async Task<string> SendOldApiAsync(
            string method,
            string path,
            string jsonBody)
        {
            string normalizedPath = NormalizePath(path);
            string requestUrl = BuildUrl(normalizedPath);
            string body = jsonBody ?? string.Empty;
            // The same bytes are hashed for the signature and written to the request stream, so
            // what is signed matches what is sent.
            byte[] bodyBytes = Encoding.UTF8.GetBytes(body);

            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(requestUrl);
            request.Method = method;
            request.Accept = "*/*";
            request.ContentType = OldContentType;
            // Timeout and ReadWriteTimeout hold only for the synchronous calls, so the request is
            // sent and read with those, on the thread pool.
            request.Timeout = 120000;
            request.ReadWriteTimeout = 120000;
            // Responses compressed with gzip or deflate are unpacked before the StreamReader below
            // reads them.
            request.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            // Signing has to come before GetRequestStream, because HttpWebRequest does not allow
            // header changes once the request stream has been obtained.
            AddOldApiAuthentication(request, method, normalizedPath, bodyBytes);

            if (bodyBytes.Length > 0)
            {
                request.ContentLength = bodyBytes.Length;

                using (var requestStream = await Task.Run(() => request.GetRequestStream()))
                {
                    await Task.Run(() => requestStream.Write(bodyBytes, 0, bodyBytes.Length));
                }
            }
            else if (
                method.Equals("PUT", StringComparison.OrdinalIgnoreCase) ||
                method.Equals("POST", StringComparison.OrdinalIgnoreCase))
            {
                // PUT and POST with an empty body get an explicit zero length; GET and DELETE are
                // left without one.
                request.ContentLength = 0;
            }

            try
            {
                // For HttpWebRequest, an error status code surfaces as a WebException from
                // GetResponse, which the catch below turns into a descriptive exception.
                using (HttpWebResponse response = (HttpWebResponse)await Task.Run(() => request.GetResponse()))
                using (var stream = response.GetResponseStream())
                using (var reader = new System.IO.StreamReader(stream, Encoding.UTF8))
                {
                    return await Task.Run(() => reader.ReadToEnd());
                }
            }
            catch (WebException ex)
            {
                // Only failures inside this try are wrapped; a WebException thrown while the body
                // is written above propagates as it is.
                throw await CreateOldApiExceptionAsync(
                    ex,
                    method,
                    requestUrl,
                    normalizedPath);
            }
        }

        /// <summary>
        /// The string to sign is five lines joined by "\n": method, body MD5 in lowercase hex,
        /// content type, date and the normalized path without the base URL. The HMAC-SHA1 of that
        /// string, keyed with the secret, travels in the Authorization header after the API key.
        /// </summary>
        private void AddOldApiAuthentication(
            HttpWebRequest request,
            string method,
            string path,
            byte[] bodyBytes)
        {
            // The "r" format gives an RFC 1123 date in GMT; the same string goes into the
            // x-nfon-date header and into the signature, so the receiver can rebuild the signed
            // text.
            string date = DateTime.UtcNow.ToString("r");
            // For GET and DELETE this is the MD5 of zero bytes, since their body is empty.
            string md5 = CalculateMd5Hex(bodyBytes);

            string stringToSign =
                method + "\n" +
                md5 + "\n" +
                OldContentType + "\n" +
                date + "\n" +
                path;

            // Encoding.ASCII replaces every non-ASCII character with '?', both in the key and in
            // the signed string.
            byte[] keyBytes = Encoding.ASCII.GetBytes(_secretKey);
            byte[] messageBytes = Encoding.ASCII.GetBytes(stringToSign);

            string hmac;

            using (var sha1 = new HMACSHA1(keyBytes))
            {
                hmac = Convert.ToBase64String(sha1.ComputeHash(messageBytes));
            }

            request.Headers["x-nfon-date"] = date;
            request.Headers["Content-MD5"] = md5;
            request.Headers["Authorization"] = "NFON-API " + _apiKey + ":" + hmac;
        }

        /// <summary>
        /// Null input is treated as zero bytes, and the result is lowercase hex.
        /// </summary>
        private static string CalculateMd5Hex(byte[] data)
        {
            if (data == null)
            {
                data = new byte[0];
            }

            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(data);
                StringBuilder b = new StringBuilder(hash.Length * 2);

                foreach (byte value in hash)
                {
                    // "x2" writes each byte as two lowercase hex digits, so the 16-byte MD5 hash
                    // becomes 32 characters.
                    b.Append(value.ToString("x2"));
                }

                return b.ToString();
            }
        }

        private static async Task<Exception> CreateOldApiExceptionAsync(
            WebException ex,
            string method,
            string requestUrl,
            string path)
        {
            string responseText = string.Empty;
            string statusText = string.Empty;

            // Failures without an HTTP response, such as timeouts or name-resolution errors, have
            // no Response, so only ex.Message ends up in the text.
            if (ex.Response is HttpWebResponse response)
            {
                statusText =
                    ((int)response.StatusCode).ToString() +
                    " " +
                    response.StatusDescription;

                // A failed read leaves responseText empty, so the message below falls back to
                // ex.Message.
                try
                {
                    using (var stream = response.GetResponseStream())
                    using (var reader = new System.IO.StreamReader(stream, Encoding.UTF8))
                    {
                        responseText = await reader.ReadToEndAsync();
                    }
                }
                catch
                {
                    // Stream schon geschlossen oder nicht lesbar.
                }
            }

            StringBuilder message = new StringBuilder();
            message.AppendLine("NFON-Anfrage fehlgeschlagen.");
            message.AppendLine();
            message.AppendLine("API: Alte Portal API");
            message.AppendLine("Methode: " + method);
            message.AppendLine("URL: " + requestUrl);
            message.AppendLine("Pfad: " + path);

            if (!string.IsNullOrWhiteSpace(statusText))
            {
                message.AppendLine("HTTP-Status: " + statusText);
            }

            if (!string.IsNullOrWhiteSpace(responseText))
            {
                message.AppendLine();
                message.AppendLine("API-Antwort:");
                message.AppendLine(responseText);
            }
            else
            {
                message.AppendLine();
                message.AppendLine(ex.Message);
            }

            // The original WebException is kept as the inner exception, so its status and stack
            // remain available.
            return new InvalidOperationException(message.ToString(), ex);
        }

        private string BuildUrl(string normalizedPath)
        {
            // Works because the constructor trims trailing slashes from the base and NormalizePath
            // always returns a leading slash: a base ending in "/api/" and the path "x" give a
            // base ending in "/api/x".
            return _baseUrl + normalizedPath;
        }

        private static string NormalizePath(string path)
        {
            // A null or blank path means the base URL itself, with a single trailing slash.
            if (string.IsNullOrWhiteSpace(path))
            {
                return "/";
            }

            string normalized = path.Trim();

            // An absolute http or https URL is reduced to its path and query, so its host is
            // replaced by the base URL. The scheme test keeps strings like "/items", which some
            // platforms parse as absolute file URIs, on the relative branch.
            if (Uri.TryCreate(normalized, UriKind.Absolute, out var absoluteUri) && absoluteUri.Scheme.StartsWith("http"))
            {
                return absoluteUri.PathAndQuery;
            }

            if (!normalized.StartsWith("/"))
            {
                normalized = "/" + normalized;
            }

            return normalized;
        }

        /// <summary>
        /// Each check names the constructor parameter that caused it, so
        /// ArgumentException.ParamName points to the bad argument.
        /// </summary>
        private void ValidateConfiguration()
        {
            if (string.IsNullOrWhiteSpace(_apiKey))
            {
                throw new ArgumentException("Der NFON-API-Key ist leer.", "apiKey");
            }

            if (string.IsNullOrWhiteSpace(_secretKey))
            {
                throw new ArgumentException("Der NFON-Secret-Key ist leer.", "secretKey");
            }

            if (string.IsNullOrWhiteSpace(_baseUrl))
            {
                throw new ArgumentException("Die NFON-Basisadresse ist leer.", "baseUrl");
            }
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(NFONApiHelper));
            }
        }

        /// <summary>
        /// Repeated calls do nothing; the flag is set first, so every public method throws
        /// ObjectDisposedException from then on.
        /// </summary>
        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            if (_httpClient != null)
            {
                _httpClient.Dispose();
            }

            _tokenLock.Dispose();
        }
    }
}
