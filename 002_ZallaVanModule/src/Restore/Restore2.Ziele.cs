/*
 * Reads, searches, creates and deletes telephony targets (extensions, groups, queues, skills, time
 * controls and fax lines) for one customer through a REST API, and restores saved group or queue
 * members from backup files. Every request goes through the shared URLerweiterung field: a method
 * writes the path there and then calls FetchDataFromApi, ApiGet, ApiPost or ApiDelete, so two of
 * these methods must never run interleaved. The reader methods page through one kind of target and
 * refill a cached list of name/number pairs, which the ExistiertInAnlage checks then search. The
 * finder methods walk the same endpoints but leave their result in a public property instead of
 * returning it. The shared offset and Gesamtanzahl fields are overwritten by every reader and
 * finder.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZallaVan.Klaase;
using static ZallaVan.Klaase.Klasse1Datum;

namespace ZallaVan.Module.Restore
{
    public partial class Restore2 : Form
    {
        /// <summary>
        /// These existence checks only search the cached lists. Those lists are filled by the
        /// matching *auslesennachkategorie method, so objects created after that read are missing.
        /// </summary>
        private bool ExistiertInAnlageGP(string name)
        {
            // Names are compared ordinally and case-insensitively without trimming. This differs
            // from the finder methods, which trim and use culture-aware lower-casing.
            return AlleGruppen.Any(e => e.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Same check as for groups, run against the queue list that
        /// Warteschlangenauslesennachkategorie fills.
        /// </summary>
        private bool ExistiertInAnlageWS(string name)
        {
            return Allewarteschlangen.Any(e => e.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Checks the time-control list that Zeitsteuerungauslesennachkategorie fills.
        /// </summary>
        private bool ExistiertInAnlageZeit(string name)
        {
            return Allezeit.Any(e => e.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Checks the skill list that skillauslesennachkategorie fills.
        /// </summary>
        private bool ExistiertInAnlageskill(string name)
        {
            return AlleSkills.Any(e => e.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }
        /// <summary>
        /// Rebuilds AlleNebenstellen from the phone-extension endpoint as name/extension pairs.
        /// Unlike the other readers, it keeps its offset in a local int, so the shared offset field
        /// is left untouched.
        /// </summary>
        public void NebenstellenAuslesen()
        {
            try
            {
                // Paging here follows the actual number of items returned, not a fixed step.
                // Reading stops on an empty page, when the running offset reaches total, or when a
                // page holds fewer than 100 items.
                int currentOffset = 0;
                // The list is cleared first, so a failed first request leaves it empty rather than
                // holding stale entries.
                AlleNebenstellen.Clear();

                while (true)
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/phone-extensions" +
                                     $"?_offset={currentOffset}&_pagesize={100}";


                    // FetchDataFromApi reads the path that was just written to URLerweiterung, so
                    // the assignment has to come first.
                    var root = FetchDataFromApi<Klaase.Klasse1Datum.Rootobject>();
                    // A null response ends paging the same way an empty page does. A null response
                    // comes from a request error, a blank body or a JSON null.
                    if (root?.items == null || root.items.Length == 0)
                        break;

                    // The shared total field is overwritten on every page. Other readers change it
                    // too, so read it right after this method returns.
                    Gesamtanzahl = root.total.ToString();

                    foreach (var item in root.items)
                    {
                        // The name falls back to displayName when "name" is missing, and to ""
                        // when both are missing. The extension number defaults to "".
                        var name = item.data?.FirstOrDefault(d => d.name == "name")?.value
                                   ?? item.data?.FirstOrDefault(d => d.name == "displayName")?.value
                                   ?? string.Empty;

                        var number = item.data?.FirstOrDefault(d => d.name == "extensionNumber")?.value
                                    ?? string.Empty;

                        // Duplicates are kept, and pairs are stored in the order the pages and
                        // items arrive.
                        AlleNebenstellen.Add((name, number));
                    }

                    // Example: a total of 230 gives pages of 100, 100 and 30 items. After the
                    // third page the offset is 230, and the check below stops the loop without a
                    // fourth request.
                    currentOffset += root.items.Length;

                    if (currentOffset >= root.total)
                        break;

                    // A short page ends reading even when the offset is still below total. This
                    // covers a total that claims more items than the server actually delivers.
                    if (root.items.Length < 100)
                        break;
                }
            }
            catch (Exception ex)
            {
                // Errors are only written to the console. AlleNebenstellen keeps whatever pages
                // were read before the failure.
                Console.WriteLine($"[FEHLER] Nebenstellen lesen: {ex.Message}");
            }
        }


        /// <summary>
        /// GET-and-deserialize helper used by all readers and finders. It takes no path argument
        /// and always reads from URLerweiterung, so the caller sets that field just before calling.
        /// Any exception is logged together with the path and turned into default. For the
        /// Rootobject type used here that is null, so callers have to treat null as failure.
        /// </summary>
        private T FetchDataFromApi<T>()
        {
            try
            {
                string json = ApiGet(URLerweiterung);
                // An empty or whitespace body also counts as "no data". Returning default here
                // keeps DeserializeObject from producing null or throwing on blank input.
                if (string.IsNullOrWhiteSpace(json))
                    return default;
                // Deserialization errors go to the catch below and are logged in the same way as
                // request errors.
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[GET-FEHLER] {URLerweiterung}: {ex.Message}");
                return default;
            }
        }

        /// <summary>
        /// Rebuilds AlleGruppen with name/serviceNumber pairs of all group services, 100 per
        /// request. The total is read in a null-safe way. If the first request fails, Gesamtanzahl
        /// becomes "0" and offset 100 is not below 0, so the loop stops after one pass.
        /// </summary>
        public void Gruppenauslesennachkategorie()
        {
            try
            {
                // offset is a shared string field. It is reset here so that paging state left by
                // an earlier reader or finder is not carried over.
                offset = "0";
                AlleGruppen.Clear();

                do
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/group-services" +
                                     $"?_offset={offset}&_pagesize={100}";


                    var rootobject = FetchDataFromApi<Klaase.Klasse1Datum.Rootobject>();
                    // Gesamtanzahl is read again on every page, and the loop condition below
                    // depends on it.
                    Gesamtanzahl = rootobject?.total.ToString() ?? "0";

                    if (rootobject != null && rootobject.items != null)
                    {
                        foreach (var item in rootobject.items)
                        {
                            // item.data is used without a null check. An item without data throws,
                            // and the catch then keeps only the pairs added so far.
                            string name = item.data.FirstOrDefault(d => d.name == "name")?.value ?? "";
                            string serviceNumber = item.data.FirstOrDefault(d => d.name == "serviceNumber")?.value ?? "";

                            AlleGruppen.Add((name, serviceNumber));
                        }
                    }

                    // The offset steps by the page size of 100. With a total of 250 the loop asks
                    // for offsets 0, 100 and 200.
                    offset = (Convert.ToInt32(offset) + 100).ToString(); // Nächste Seite
                }
                while (Convert.ToInt32(offset) < Convert.ToInt32(Gesamtanzahl));
            }
            catch (Exception ex)
            {
                Console.WriteLine($"[FEHLER] Gruppen lesen: {ex.Message}");
            }
        }
        //GrupppenServiceCode
        public string GPServicecode { get; set; }
        /// <summary>
        /// Searches all group services for a name and stores the service number of the first match
        /// in GPServicecode. Each request asks for up to 150000 items starting at the current
        /// offset. The method also writes offset and Gesamtanzahl, which replaces any paging state
        /// left by the readers.
        /// </summary>
        public void gruppefinden(string name)
        {
            try
            {
                offset = "0";

                do
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/group-services" +
                                     $"?_offset={offset}&_pagesize={150000}";


                    var rootobject = FetchDataFromApi<Klaase.Klasse1Datum.Rootobject>();
                    // Here the total is read without a null check. A null response throws at this
                    // point, the empty catch ends the search silently, and GPServicecode stays
                    // unchanged.
                    Gesamtanzahl = rootobject.total.ToString();

                    if (rootobject != null && rootobject.items != null)
                    {
                        foreach (var item in rootobject.items)
                        {
                            string servicename = item.data.FirstOrDefault(d => d.name == "name")?.value ?? "";
                            string servicenumber = item.data.FirstOrDefault(d => d.name == "serviceNumber")?.value ?? "";

                            // Matching trims and lower-cases both sides, using the current
                            // culture, and the first hit wins. Only the first match is kept when
                            // several groups share a name.
                            if (servicename.ToLower().Trim() == name.ToLower().Trim())
                            {
                                // The result reaches the caller only through this property. If
                                // nothing matches, the property keeps its earlier value, so
                                // callers cannot tell "not found" from an older hit.
                                GPServicecode = servicenumber;
                                // Returning inside the loop skips the remaining items and any
                                // further requests.
                                return;
                            }
                        }
                    }

                    offset = (Convert.ToInt32(offset) + 100).ToString(); // Nächste Seite
                }
                while (Convert.ToInt32(offset) < Convert.ToInt32(Gesamtanzahl));
            }
            catch (Exception)
            {
            }
        }
        //FaxServiceCode
        public string FaxServiceCode { get; set; }
        /// <summary>
        /// Holds the extension number of the fax line last found by faxfinden, or an empty string
        /// when that line has none.
        /// </summary>
        public string FaxNebenstelle { get; set; }
        /// <summary>
        /// Looks up a virtual fax extension by name, the same way gruppefinden does, and fills
        /// FaxServiceCode and FaxNebenstelle from the first match. When nothing matches or a
        /// request fails, both properties keep their earlier values.
        /// </summary>
        public void faxfinden(string name)
        {
            try
            {
                offset = "0";

                do
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/virtual-fax-extensions" +
                                     $"?_offset={offset}&_pagesize={150000}";


                    var rootobject = FetchDataFromApi<Klaase.Klasse1Datum.Rootobject>();
                    Gesamtanzahl = rootobject.total.ToString();

                    if (rootobject != null && rootobject.items != null)
                    {
                        foreach (var item in rootobject.items)
                        {
                            string servicename = item.data.FirstOrDefault(d => d.name == "name")?.value ?? "";
                            string servicenumber = item.data.FirstOrDefault(d => d.name == "serviceNumber")?.value ?? "";
                            string durchwahl = item.data.FirstOrDefault(d => d.name == "extensionNumber")?.value ?? "";

                            if (servicename.ToLower().Trim() == name.ToLower().Trim())
                            {
                                // This first assignment is always replaced below, so
                                // FaxServiceCode ends up as either the prefixed service number or
                                // the extension number.
                                FaxServiceCode = servicenumber;
                                FaxNebenstelle = durchwahl;
                                // A fax line without an extension number is stored as "_" plus its
                                // service number. With an extension number, the extension replaces
                                // the service number entirely. For example, service "F12" without
                                // an extension becomes "_F12", and with extension "205" it becomes
                                // "205".
                                if (String.IsNullOrEmpty(FaxNebenstelle))
                                {
                                    FaxServiceCode = "_" + servicenumber;
                                }
                                else
                                {
                                    FaxServiceCode = durchwahl;
                                }
                                return;
                            }
                        }
                    }

                    offset = (Convert.ToInt32(offset) + 100).ToString(); // Nächste Seite
                }
                while (Convert.ToInt32(offset) < Convert.ToInt32(Gesamtanzahl));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Deletes one group service by its service number with an HTTP DELETE. Any exception from
        /// ApiDelete is not caught here and reaches the caller.
        /// </summary>
        public void gruppeloeschen(string servicenumber)
        {
            // servicenumber is inserted into the path without escaping, so it must already be
            // URL-safe.
            URLerweiterung = $"/api/customers/{KundenAnlage}/targets/group-services/{servicenumber}";
            ApiDelete(URLerweiterung);
        }
        /// <summary>
        /// Builds the create body for a group service and posts it to the collection. The JSON is
        /// sent without indentation, and exceptions from ApiPost are not caught here.
        /// </summary>
        public void gruppeanlegen(string name)
        {
            // The new group is created with only a displayName. The service number is assigned by
            // the server, so run gruppefinden afterwards to learn it.
            var body = new JObject
            {
                ["data"] = new JArray
                {
                    new JObject
                    {
                        ["name"]  = "displayName",
                        ["value"] = name
                    }
                }
            };

            URLerweiterung = $"/api/customers/{KundenAnlage}/targets/group-services";

            ApiPost(URLerweiterung, body.ToString(Newtonsoft.Json.Formatting.None));
        }
        /// <summary>
        /// Restores the saved members of one group or queue from the page files in Tempordner. For
        /// every member that has an extension number it calls memberschreiben, which posts a link
        /// to that extension to membersUrl. Failures are logged per file and per member, so one bad
        /// entry does not stop the rest.
        /// </summary>
        public void memberwiederherstellen(string type, string serviceOldId, string membersUrl)
        {
            // The pattern expects backup pages named like
            // "<anything>queue_101_members_101_page_<anything>.txt" for type "queue" and serviceOldId
            // "101". The serviceOldId value appears twice, so both places in the file name must match.
            string pattern = $"*{type}_{serviceOldId}_members_{serviceOldId}_page_*.txt";
            // GetFiles searches only the top level of Tempordner. When no file matches, the method
            // does nothing.
            string[] pageFiles = Directory.GetFiles(Tempordner, pattern);
            foreach (var file in pageFiles)
            {
                try
                {
                    // An unreadable or malformed page file is logged and skipped. The remaining
                    // files are still processed.
                    JObject page = JObject.Parse(File.ReadAllText(file));

                    // The as cast yields null when items is missing or is not an array, and such a
                    // page is skipped.
                    var memberItems = page["items"] as JArray;
                    if (memberItems == null)
                        continue;

                    // Members without a data array, without an extensionNumber field, or with a
                    // blank value are skipped without a log entry.
                    foreach (JObject member in memberItems)
                    {
                        // An element of items that is not an object makes the foreach cast throw.
                        // The outer catch then logs the error and skips the rest of that file.
                        var dataArray = member["data"] as JArray;
                        if (dataArray == null)
                            continue;

                        // The first data entry named extensionNumber is used. Entries without a
                        // name are passed over, because the null-conditional call yields null for
                        // them.
                        var extField = dataArray
                            .FirstOrDefault(x => x["name"]?.ToString() == "extensionNumber");

                        if (extField == null)
                            continue;

                        var durchwahl = extField["value"]?.ToString();

                        if (string.IsNullOrWhiteSpace(durchwahl))
                            continue;
                        try
                        {
                            // Each member is written on its own, so one failed POST does not stop
                            // the others. Files come in the order Directory.GetFiles returns them,
                            // which is not guaranteed to be sorted.
                            memberschreiben(durchwahl, membersUrl);
                            // The success line is printed only when memberschreiben returned
                            // without throwing.
                            Console.WriteLine($"[OK] Member mit Durchwahl {durchwahl} wiederhergestellt");
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine($"[FEHLER] Member {durchwahl}: {ex.Message}");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine($"[FEHLER] Datei {file}: {ex.Message}");
                }
            }
        }
        /// <summary>
        /// Posts one phoneExtension link to the members endpoint given by membersUrl. When
        /// anderanlage is "Ja", the URL first goes through ReplaceCustomerInHref. The extension
        /// link is built for KundenAnlage and passed through HrefFuerAktiveApi. The parameter is
        /// reassigned only locally, so the caller's string is not changed.
        /// </summary>
        public void memberschreiben(string durchwahl, string membersUrl)
        {
            try
            {
                // Only the exact string "Ja" makes the target link be rewritten for another
                // customer's system.
                if (anderanlage == "Ja")
                {
                    membersUrl = ReplaceCustomerInHref(membersUrl);
                }
                // The shared URLerweiterung is overwritten here, so any path a caller stored there
                // before is lost.
                URLerweiterung = membersUrl;
                var payload = new JObject
                {
                    ["links"] = new JArray
                {
                    new JObject
                    {
                        // Example: KundenAnlage "K1" with extension "205" gives the path
                        // /api/customers/K1/targets/phone-extensions/205 before HrefFuerAktiveApi
                        // is applied.
                        ["rel"] = "phoneExtension",
                        ["href"] =HrefFuerAktiveApi($"/api/customers/{KundenAnlage}/targets/phone-extensions/{durchwahl}")
                    }
                }
                };
                ApiPost(URLerweiterung, payload.ToString(Newtonsoft.Json.Formatting.None));
            }
            catch (Exception ex)
            {
                // Errors from a member POST are written to the log here and passed up to the
                // catch in memberwiederherstellen.
                log.LogFehler("Gruppenmembers", $"Fehler beim Anlegen der Members", ex);
                // A bare throw passes the same exception on with its original stack trace.
                throw;
            }
        }
        /// <summary>
        /// Creates a queue service the same way gruppeanlegen creates a group: only a displayName
        /// is sent, and warteschlangefinden can read back the assigned number afterwards.
        /// </summary>
        public void warteschlangeanlegen(string name)
        {
            var body = new JObject
            {
                ["data"] = new JArray
                {
                    new JObject
                    {
                        ["name"]  = "displayName",
                        ["value"] = name
                    }
                }
            };

            URLerweiterung = $"/api/customers/{KundenAnlage}/targets/queue-services";

            ApiPost(URLerweiterung, body.ToString(Newtonsoft.Json.Formatting.None));
        }
        /// <summary>
        /// Deletes a queue service by number. servicenumber goes into the path without escaping,
        /// and errors are not caught here.
        /// </summary>
        public void warteschlangeloeschen(string servicenumber)
        {
            URLerweiterung = $"/api/customers/{KundenAnlage}/targets/queue-services/{servicenumber}";
            ApiDelete(URLerweiterung);
        }
        /// <summary>
        /// Rebuilds Allewarteschlangen with name/serviceNumber pairs of all queue services, 100 per
        /// request. Errors are swallowed without a log entry, so the list may end up partial or
        /// empty.
        /// </summary>
        public void Warteschlangenauslesennachkategorie()
        {
            try
            {
                offset = "0";
                Allewarteschlangen.Clear();

                do
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/queue-services" +
                                     $"?_offset={offset}&_pagesize={100}";


                    var rootobject = FetchDataFromApi<Klaase.Klasse1Datum.Rootobject>();
                    // There is no null check on the response here. A failed request throws, and
                    // reading ends through the empty catch.
                    Gesamtanzahl = rootobject.total.ToString();

                    if (rootobject != null && rootobject.items != null)
                    {
                        foreach (var item in rootobject.items)
                        {
                            string name = item.data.FirstOrDefault(d => d.name == "name")?.value ?? "";
                            string serviceNumber = item.data.FirstOrDefault(d => d.name == "serviceNumber")?.value ?? "";

                            Allewarteschlangen.Add((name, serviceNumber));
                        }
                    }

                    offset = (Convert.ToInt32(offset) + 100).ToString(); // Nächste Seite
                }
                while (Convert.ToInt32(offset) < Convert.ToInt32(Gesamtanzahl));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Holds the service number of the queue last found by warteschlangefinden. It is not
        /// cleared before a new search.
        /// </summary>
        public string WSServiceCode { get; set; }
        /// <summary>
        /// Finds a queue service by trimmed, case-insensitive name, using the same scheme as
        /// gruppefinden, and stops at the first match.
        /// </summary>
        public void warteschlangefinden(string name)
        {
            try
            {
                offset = "0";

                do
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/queue-services" +
                                     $"?_offset={offset}&_pagesize={150000}";


                    var rootobject = FetchDataFromApi<Klaase.Klasse1Datum.Rootobject>();
                    Gesamtanzahl = rootobject.total.ToString();

                    if (rootobject != null && rootobject.items != null)
                    {
                        foreach (var item in rootobject.items)
                        {
                            string servicename = item.data.FirstOrDefault(d => d.name == "name")?.value ?? "";
                            string servicenumber = item.data.FirstOrDefault(d => d.name == "serviceNumber")?.value ?? "";

                            if (servicename.ToLower().Trim() == name.ToLower().Trim())
                            {
                                WSServiceCode = servicenumber;
                                return;
                            }
                        }
                    }

                    offset = (Convert.ToInt32(offset) + 100).ToString(); // Nächste Seite
                }
                while (Convert.ToInt32(offset) < Convert.ToInt32(Gesamtanzahl));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Creates a skill service with only a displayName. skillfinden can read back its number
        /// afterwards.
        /// </summary>
        public void skillanlegen(string name)
        {
            var body = new JObject
            {
                ["data"] = new JArray
                {
                    new JObject
                    {
                        ["name"]  = "displayName",
                        ["value"] = name
                    }
                }
            };

            URLerweiterung = $"/api/customers/{KundenAnlage}/targets/skill-services";

            ApiPost(URLerweiterung, body.ToString(Newtonsoft.Json.Formatting.None));
        }
        /// <summary>
        /// Deletes a virtual fax extension. servicenumber becomes the last path segment as given,
        /// and errors are not caught here.
        /// </summary>
        public void faxloeschen(string servicenumber)
        {
            URLerweiterung = $"/api/customers/{KundenAnlage}/targets/virtual-fax-extensions/{servicenumber}";
            ApiDelete(URLerweiterung);
        }
        /// <summary>
        /// Deletes a skill service by number. Exceptions from ApiDelete are not caught here.
        /// </summary>
        public void skillloeschen(string servicenumber)
        {
            URLerweiterung = $"/api/customers/{KundenAnlage}/targets/skill-services/{servicenumber}";
            ApiDelete(URLerweiterung);
        }
        /// <summary>
        /// Rebuilds AlleFax as name/extension pairs of all virtual fax extensions, 100 per request.
        /// Errors are swallowed silently.
        /// </summary>
        public void faxauslesennachkategorie()
        {
            try
            {
                offset = "0";
                AlleFax.Clear();

                do
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/virtual-fax-extensions" +
                                     $"?_offset={offset}&_pagesize={100}";


                    var rootobject = FetchDataFromApi<Klaase.Klasse1Datum.Rootobject>();
                    // The total is read without a null check. A failed request ends the loop
                    // through the empty catch, and AlleFax keeps the pairs read so far.
                    Gesamtanzahl = rootobject.total.ToString();

                    if (rootobject != null && rootobject.items != null)
                    {
                        foreach (var item in rootobject.items)
                        {
                            string name = item.data.FirstOrDefault(d => d.name == "name")?.value ?? "";
                            // For fax lines the second field of each pair is the extension number,
                            // not the service number as with the other lists.
                            string durchwahl = item.data.FirstOrDefault(d => d.name == "extensionNumber")?.value ?? "";

                            AlleFax.Add((name, durchwahl));
                        }
                    }

                    offset = (Convert.ToInt32(offset) + 100).ToString(); // Nächste Seite
                }
                while (Convert.ToInt32(offset) < Convert.ToInt32(Gesamtanzahl));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Rebuilds AlleSkills, the list that ExistiertInAnlageskill searches, using the same
        /// paging as the group reader.
        /// </summary>
        public void skillauslesennachkategorie()
        {
            try
            {
                offset = "0";
                AlleSkills.Clear();

                do
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/skill-services" +
                                     $"?_offset={offset}&_pagesize={100}";


                    var rootobject = FetchDataFromApi<Klaase.Klasse1Datum.Rootobject>();
                    // A null response throws here, and the empty catch keeps whatever skills were
                    // already added.
                    Gesamtanzahl = rootobject.total.ToString();

                    if (rootobject != null && rootobject.items != null)
                    {
                        foreach (var item in rootobject.items)
                        {
                            string name = item.data.FirstOrDefault(d => d.name == "name")?.value ?? "";
                            string serviceNumber = item.data.FirstOrDefault(d => d.name == "serviceNumber")?.value ?? "";

                            AlleSkills.Add((name, serviceNumber));
                        }
                    }

                    offset = (Convert.ToInt32(offset) + 100).ToString(); // Nächste Seite
                }
                while (Convert.ToInt32(offset) < Convert.ToInt32(Gesamtanzahl));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Holds the service number of the skill last found. Like GPServicecode, it is not reset at
        /// the start of a search.
        /// </summary>
        public string SkillServiceCode { get; set; }
        /// <summary>
        /// Finds a skill by trimmed, case-insensitive name and stores the service number of the
        /// first match in SkillServiceCode.
        /// </summary>
        public void skillfinden(string name)
        {
            try
            {
                offset = "0";

                do
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/skill-services" +
                                     $"?_offset={offset}&_pagesize={150000}";


                    var rootobject = FetchDataFromApi<Klaase.Klasse1Datum.Rootobject>();
                    // A null response does not throw: the total falls back to "0", so the loop
                    // ends after one pass.
                    Gesamtanzahl = rootobject?.total.ToString() ?? "0";


                    if (rootobject != null && rootobject.items != null)
                    {
                        foreach (var item in rootobject.items)
                        {
                            string servicename = item.data.FirstOrDefault(d => d.name == "name")?.value ?? "";
                            string servicenumber = item.data.FirstOrDefault(d => d.name == "serviceNumber")?.value ?? "";

                            if (servicename.ToLower().Trim() == name.ToLower().Trim())
                            {
                                SkillServiceCode = servicenumber;
                                return;
                            }
                        }
                    }

                    offset = (Convert.ToInt32(offset) + 100).ToString(); // Nächste Seite
                }
                while (Convert.ToInt32(offset) < Convert.ToInt32(Gesamtanzahl));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Creates a time-control service with only a displayName, in the same way as the other
        /// create methods.
        /// </summary>
        public void zeitanlegen(string name)
        {
            var body = new JObject
            {
                ["data"] = new JArray
                {
                    new JObject
                    {
                        ["name"]  = "displayName",
                        ["value"] = name
                    }
                }
            };

            URLerweiterung = $"/api/customers/{KundenAnlage}/targets/time-control-services";

            ApiPost(URLerweiterung, body.ToString(Newtonsoft.Json.Formatting.None));
        }
        /// <summary>
        /// Deletes a time-control service by number. Exceptions from ApiDelete are not caught here.
        /// </summary>
        public void zeitloeschen(string servicenumber)
        {
            URLerweiterung = $"/api/customers/{KundenAnlage}/targets/time-control-services/{servicenumber}";
            ApiDelete(URLerweiterung);
        }
        /// <summary>
        /// Unlike the other finder results, this value is reset to "" at the start of zeitfinden.
        /// After the call, "" therefore means no match or a failed request.
        /// </summary>
        public string ZeitServiceCode { get; set; }
        /// <summary>
        /// Finds a time-control service by name. A null response ends the search after one pass,
        /// because the total falls back to "0".
        /// </summary>
        public void zeitfinden(string name)
        {
            try
            {
                offset = "0";
                // Resetting first means the value can never be left over from an earlier search.
                ZeitServiceCode = "";

                do
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/time-control-services" +
                                     $"?_offset={offset}&_pagesize={150000}";


                    var rootobject = FetchDataFromApi<Klaase.Klasse1Datum.Rootobject>();
                    Gesamtanzahl = rootobject?.total.ToString() ?? "0";

                    if (rootobject != null && rootobject.items != null)
                    {
                        foreach (var item in rootobject.items)
                        {
                            string servicename = item.data.FirstOrDefault(d => d.name == "name")?.value ?? "";
                            string servicenumber = item.data.FirstOrDefault(d => d.name == "serviceNumber")?.value ?? "";

                            // Example: the name " Nachtschaltung " matches a service named
                            // "nachtschaltung", because both sides are trimmed and lower-cased.
                            if (servicename.ToLower().Trim() == name.ToLower().Trim())
                            {
                                ZeitServiceCode = servicenumber;
                                return;
                            }
                        }
                    }

                    offset = (Convert.ToInt32(offset) + 100).ToString(); // Nächste Seite
                }
                while (Convert.ToInt32(offset) < Convert.ToInt32(Gesamtanzahl));
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Rebuilds Allezeit, the list that ExistiertInAnlageZeit searches, with name/serviceNumber
        /// pairs of all time-control services.
        /// </summary>
        public void Zeitsteuerungauslesennachkategorie()
        {
            try
            {
                offset = "0";
                Allezeit.Clear();

                do
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/time-control-services" +
                                     $"?_offset={offset}&_pagesize={100}";


                    var rootobject = FetchDataFromApi<Klaase.Klasse1Datum.Rootobject>();
                    // The total is read without a null check. A failed request throws, and the
                    // empty catch keeps only what was already read.
                    Gesamtanzahl = rootobject.total.ToString();

                    if (rootobject != null && rootobject.items != null)
                    {
                        foreach (var item in rootobject.items)
                        {
                            string name = item.data.FirstOrDefault(d => d.name == "name")?.value ?? "";
                            string serviceNumber = item.data.FirstOrDefault(d => d.name == "serviceNumber")?.value ?? "";

                            Allezeit.Add((name, serviceNumber));
                        }
                    }

                    offset = (Convert.ToInt32(offset) + 100).ToString(); // Nächste Seite
                }
                while (Convert.ToInt32(offset) < Convert.ToInt32(Gesamtanzahl));
            }
            catch (Exception)
            {
            }
        }
    }
}
