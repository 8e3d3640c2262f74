using System;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace ZallaVan.Module.CallFlow
{
    public class NfonApiClient
    {
        public Task<JArray> GetItemsAsync(string path)
        {
            throw new NotImplementedException("Issue 12: Callflow");
        }

        public Task<JObject> GetObjectAsync(string path)
        {
            throw new NotImplementedException("Issue 12: Callflow");
        }
    }
}
