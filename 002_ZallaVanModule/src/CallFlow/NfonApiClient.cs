using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using ZallaVan.Module.Geraete;

namespace ZallaVan.Module.CallFlow
{
    /// <summary>
    /// Liest für den Callflow-Aufbau über NFONApiHelper. Der Key-Präfix wählt die Basisadresse;
    /// bei einem x-api-Key werden die Pfade der alten API auf die Tenant-Pfade der neuen API umgeschrieben.
    /// </summary>
    public class NfonApiClient
    {
        private const int PageSize = 100;
        private readonly NFONApiHelper _api;

        public NfonApiClient(string apiKey, string secretKey)
        {
            bool neueApi = (apiKey ?? string.Empty).Trim().StartsWith("x-api-", StringComparison.OrdinalIgnoreCase);
            _api = new NFONApiHelper(apiKey, secretKey, neueApi
                ? ZallaVan.Properties.Settings.Default.NeueApiHost
                : ZallaVan.Properties.Settings.Default.AlteApiBasisUrl);
        }

        public async Task<JArray> GetItemsAsync(string path)
        {
            JArray result = new JArray();
            int offset = 0;

            while (true)
            {
                JObject seite = await GetObjectAsync(path + (path.Contains("?") ? "&" : "?") + "_offset=" + offset + "&_pagesize=" + PageSize);
                JArray items = seite["items"] as JArray ?? new JArray();

                foreach (JToken item in items)
                    result.Add(item);

                offset += items.Count;
                if (items.Count < PageSize || offset >= (seite.Value<int?>("total") ?? 0))
                    break;
            }

            return result;
        }

        public async Task<JObject> GetObjectAsync(string path)
        {
            if (_api.UsesNewApi && path.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase))
                path = "/configuration/v1/tenants/" + path.Substring("/api/customers/".Length);

            return JObject.Parse(await _api.GetAsync(path));
        }
    }
}
