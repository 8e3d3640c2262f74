// Stand-in for the NFON portal API, configuration API and sign-in token URL; serves them on 127.0.0.1 for runs and tests.
// This file: the in-memory store of the tenants' resources, keyed by canonical old-API hrefs (/api/customers/{K}/...),
// seeded from every seed/*.json except accounts.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace NfonStub
{
    public sealed class Store
    {
        public const string OldRoot = "/api/customers/";
        public const string NewRoot = "/configuration/v1/tenants/";
        static readonly string[] BinaryFields = { "contentType", "fileName", "base64" };

        readonly Dictionary<string, JObject> _objects = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);
        readonly object _lock = new object();

        public void Load(string seedDir)
        {
            foreach (string file in Directory.GetFiles(seedDir, "*.json").OrderBy(f => f, StringComparer.Ordinal))
            {
                if (Path.GetFileName(file).Equals("accounts.json", StringComparison.OrdinalIgnoreCase))
                    continue;
                foreach (JObject o in JArray.Parse(File.ReadAllText(file)).OfType<JObject>())
                    Set((string)o["href"], o);
            }
        }

        /// <summary>Path without query and trailing slash, configuration-API root turned into the portal-API root.</summary>
        public static string Canon(string href)
        {
            string p = (href ?? "").Trim();
            if (Uri.TryCreate(p, UriKind.Absolute, out Uri abs) && abs.Scheme.StartsWith("http"))
                p = abs.PathAndQuery;
            int q = p.IndexOf('?');
            if (q >= 0) p = p.Substring(0, q);
            p = SwapRoot(p, NewRoot, OldRoot);
            return p.Length > 1 ? p.TrimEnd('/') : p;
        }

        public static string SwapRoot(string s, string from, string to)
        {
            return s != null && s.StartsWith(from, StringComparison.OrdinalIgnoreCase) ? to + s.Substring(from.Length) : s;
        }

        /// <summary>Rewrites every string "href" property in the token (links, items, the object itself).</summary>
        public static void RewriteHrefs(JToken token, string from, string to)
        {
            if (token is JObject o)
            {
                foreach (JProperty p in o.Properties().ToList())
                {
                    if (p.Name == "href" && p.Value.Type == JTokenType.String)
                        p.Value = SwapRoot((string)p.Value, from, to);
                    else
                        RewriteHrefs(p.Value, from, to);
                }
            }
            else if (token is JArray a)
            {
                foreach (JToken t in a) RewriteHrefs(t, from, to);
            }
        }

        /// <summary>Tenant (K number) of a canonical href, or null when it lies outside /api/customers/.</summary>
        public static string TenantOf(string canon)
        {
            if (!canon.StartsWith(OldRoot, StringComparison.OrdinalIgnoreCase)) return null;
            string rest = canon.Substring(OldRoot.Length);
            int slash = rest.IndexOf('/');
            return slash < 0 ? rest : rest.Substring(0, slash);
        }

        static string Parent(string href)
        {
            int i = href.LastIndexOf('/');
            return i <= 0 ? "/" : href.Substring(0, i);
        }

        static string LastSegment(string href)
        {
            return href.Substring(href.LastIndexOf('/') + 1);
        }

        /// <summary>Path below the tenant segment, e.g. "/targets/phone-extensions".</summary>
        static string TenantRelative(string canon)
        {
            string tenant = TenantOf(canon);
            return tenant == null ? null : canon.Substring(OldRoot.Length + tenant.Length);
        }

        public static bool IsBinary(JObject o)
        {
            return o["base64"] != null;
        }

        /// <summary>The JSON view of an object: href, links, data and any other field except the binary ones.</summary>
        public static JObject JsonView(JObject o)
        {
            JObject view = new JObject { ["href"] = o["href"], ["links"] = o["links"] ?? new JArray(), ["data"] = o["data"] ?? new JArray() };
            foreach (JProperty p in o.Properties().Where(p => view[p.Name] == null && !BinaryFields.Contains(p.Name)))
                view[p.Name] = p.Value.DeepClone();
            return view;
        }

        public JObject Get(string href)
        {
            lock (_lock)
                return _objects.TryGetValue(Canon(href), out JObject o) ? (JObject)o.DeepClone() : null;
        }

        /// <summary>Stores (replaces) an object under href.</summary>
        public void Set(string href, JObject obj)
        {
            string key = Canon(href);
            JObject copy = (JObject)obj.DeepClone();
            RewriteHrefs(copy, NewRoot, OldRoot);
            copy["href"] = key;
            lock (_lock)
                _objects[key] = copy;
        }

        /// <summary>Removes the object and everything below it; false when nothing was there.</summary>
        public bool Delete(string href)
        {
            string key = Canon(href);
            lock (_lock)
            {
                List<string> weg = _objects.Keys.Where(k => k.Equals(key, StringComparison.OrdinalIgnoreCase)
                    || k.StartsWith(key + "/", StringComparison.OrdinalIgnoreCase)).ToList();
                foreach (string k in weg) _objects.Remove(k);
                return weg.Count > 0;
            }
        }

        /// <summary>
        /// Members of a collection: objects below it with no stored object in between (so /devices lists
        /// /devices/ip-phone/MAC but not /devices/ip-phone/MAC/site-options). Null when the href is no known
        /// collection. An "available-..." collection lists every target of the tenant.
        /// </summary>
        public List<JObject> Items(string collectionHref)
        {
            string coll = Canon(collectionHref);
            lock (_lock)
            {
                List<JObject> items;
                string tenant = TenantOf(coll);
                if (tenant != null && LastSegment(coll).StartsWith("available-", StringComparison.OrdinalIgnoreCase))
                {
                    string targets = OldRoot + tenant + "/targets/";
                    items = _objects.Values.Where(o => ((string)o["href"]).StartsWith(targets, StringComparison.OrdinalIgnoreCase)
                        && ((string)o["href"]).Substring(targets.Length).Count(c => c == '/') == 1).ToList();
                }
                else
                {
                    items = _objects.Values.Where(o => IsMember(coll, (string)o["href"])).ToList();
                    if (items.Count == 0 && !IsKnownEmpty(coll))
                        return null;
                }
                return items.OrderBy(o => LastSegment((string)o["href"]), NaturalComparer.Instance)
                    .Select(o => (JObject)o.DeepClone()).ToList();
            }
        }

        bool IsMember(string coll, string href)
        {
            if (!href.StartsWith(coll + "/", StringComparison.OrdinalIgnoreCase)) return false;
            for (string p = Parent(href); p.Length > coll.Length; p = Parent(p))
                if (_objects.ContainsKey(p)) return false;
            return true;
        }

        /// <summary>
        /// An empty collection is known when its parent object exists, when the same path holds objects in
        /// another tenant, or when some object links to it.
        /// </summary>
        bool IsKnownEmpty(string coll)
        {
            if (_objects.ContainsKey(Parent(coll))) return true;
            string rel = TenantRelative(coll);
            foreach (JObject o in _objects.Values)
            {
                string other = TenantRelative((string)o["href"]);
                if (!string.IsNullOrEmpty(rel) && other != null && other.StartsWith(rel + "/", StringComparison.OrdinalIgnoreCase))
                    return true;
                if (LinkTo(o, coll) != null)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Creates a member of a collection. The key is the extensionNumber/serviceNumber/number in data; a body
        /// with links only is keyed by the last segment of its first link and takes extensionNumber/displayName
        /// from the linked object; otherwise the next free number. Null when the key is taken.
        /// </summary>
        public JObject Create(string collectionHref, JObject body)
        {
            string coll = Canon(collectionHref);
            lock (_lock)
            {
                JObject obj = (JObject)body.DeepClone();
                RewriteHrefs(obj, NewRoot, OldRoot);
                JArray data = obj["data"] as JArray ?? new JArray();
                JArray links = obj["links"] as JArray ?? new JArray();
                string key = new[] { "extensionNumber", "serviceNumber", "number" }
                    .Select(n => data.OfType<JObject>().FirstOrDefault(d => (string)d["name"] == n)?["value"]?.ToString())
                    .FirstOrDefault(v => !string.IsNullOrWhiteSpace(v));
                if (key == null && data.Count == 0 && links.Count > 0 && !IsBinary(obj))
                {
                    string linked = Canon((string)links[0]["href"]);
                    key = Uri.UnescapeDataString(LastSegment(linked));
                    if (_objects.TryGetValue(linked, out JObject target))
                        foreach (JObject d in (target["data"] as JArray ?? new JArray()).OfType<JObject>())
                            if ((string)d["name"] == "extensionNumber" || (string)d["name"] == "displayName")
                                data.Add(d.DeepClone());
                    obj["data"] = data;
                }
                if (key == null)
                {
                    long max = 0;
                    foreach (string k in _objects.Keys.Where(k => IsMember(coll, k)))
                        if (long.TryParse(LastSegment(k), out long n) && n > max) max = n;
                    key = (max + 1).ToString();
                }
                // A target gets its name from displayName, a service also its service number, as the real API gives them.
                if (System.Text.RegularExpressions.Regex.IsMatch(TenantRelative(coll) ?? "", "^/targets/[^/]+$"))
                {
                    string anzeige = data.OfType<JObject>().FirstOrDefault(d => (string)d["name"] == "displayName")?["value"]?.ToString();
                    if (anzeige != null && !data.OfType<JObject>().Any(d => (string)d["name"] == "name"))
                        data.Add(new JObject { ["name"] = "name", ["value"] = anzeige });
                    if (coll.EndsWith("-services", StringComparison.OrdinalIgnoreCase) && !data.OfType<JObject>().Any(d => (string)d["name"] == "serviceNumber"))
                        data.Add(new JObject { ["name"] = "serviceNumber", ["value"] = key });
                    obj["data"] = data;
                }
                string href = coll + "/" + Uri.EscapeDataString(key.Trim());
                if (_objects.ContainsKey(href)) return null;
                obj["href"] = href;
                _objects[href] = obj;
                LinkFromOwner(href);
                // A new group has its timeout, as every group has one: no timeoutDelay and no destinationOnTimeout until one is written.
                if (string.Equals(TenantRelative(coll), "/targets/group-services", StringComparison.OrdinalIgnoreCase))
                    Merge(href + "/timeout", new JObject());
                return (JObject)obj.DeepClone();
            }
        }

        /// <summary>A collection: a path with members, or a known one whose last segment is a plural word (…-services, members, rules).</summary>
        public bool IsCollection(string href)
        {
            string coll = Canon(href);
            if (System.Text.RegularExpressions.Regex.IsMatch(LastSegment(coll), "^[a-z]+(-[a-z]+)*s$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                return Items(coll) != null;
            lock (_lock) return _objects.Keys.Any(k => IsMember(coll, k));
        }

        /// <summary>Merges data by name and links by rel (other fields are replaced); creates the object if missing.</summary>
        public JObject Merge(string href, JObject body)
        {
            string key = Canon(href);
            JObject src = (JObject)body.DeepClone();
            RewriteHrefs(src, NewRoot, OldRoot);
            lock (_lock)
            {
                if (!_objects.TryGetValue(key, out JObject target))
                {
                    _objects[key] = target = new JObject { ["href"] = key, ["links"] = new JArray(), ["data"] = new JArray() };
                    LinkFromOwner(key);
                }
                foreach (JProperty p in src.Properties())
                {
                    string match = p.Name == "data" ? "name" : p.Name == "links" ? "rel" : null;
                    if (p.Name == "href") continue;
                    if (match == null || !(p.Value is JArray neu))
                    {
                        target[p.Name] = p.Value.DeepClone();
                        continue;
                    }
                    JArray alt = target[p.Name] as JArray ?? (JArray)(target[p.Name] = new JArray());
                    foreach (JObject e in neu.OfType<JObject>())
                    {
                        JObject old = alt.OfType<JObject>().FirstOrDefault(x => (string)x[match] == (string)e[match]);
                        if (old != null) old.Replace(e.DeepClone());
                        else alt.Add(e.DeepClone());
                    }
                }
                return (JObject)target.DeepClone();
            }
        }

        /// <summary>
        /// A new object below a stored one is linked from it (a member of a collection below it: the collection), unless
        /// that link is there already. The rel is the one another object uses for the same sub-path below itself
        /// (rejection for destination-on-rejection), else the segment in camel case.
        /// </summary>
        void LinkFromOwner(string href)
        {
            string sub = href, owner = Parent(href);
            if (!_objects.ContainsKey(owner))
                owner = Parent(sub = owner);
            if (!_objects.TryGetValue(owner, out JObject o)) return;
            if (LinkTo(o, sub) != null) return;
            string segment = LastSegment(sub);
            string rel = _objects.Values.Select(x => (string)LinkTo(x, (string)x["href"] + "/" + segment)?["rel"]).FirstOrDefault(r => r != null)
                ?? System.Text.RegularExpressions.Regex.Replace(segment, "-([a-z])", m => m.Groups[1].Value.ToUpperInvariant());
            JArray links = o["links"] as JArray ?? (JArray)(o["links"] = new JArray());
            links.Add(new JObject { ["rel"] = rel, ["href"] = sub });
        }

        /// <summary>The object's first link to href, or null.</summary>
        static JObject LinkTo(JObject o, string href)
        {
            return (o["links"] as JArray)?.OfType<JObject>().FirstOrDefault(l => Canon((string)l["href"]).Equals(href, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>Orders numeric keys by value, all others ordinally after them.</summary>
        sealed class NaturalComparer : IComparer<string>
        {
            public static readonly NaturalComparer Instance = new NaturalComparer();

            public int Compare(string x, string y)
            {
                bool nx = long.TryParse(x, out long a), ny = long.TryParse(y, out long b);
                if (nx && ny) return a.CompareTo(b);
                if (nx != ny) return nx ? -1 : 1;
                return string.CompareOrdinal(x, y);
            }
        }
    }
}
