using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

namespace ZallaVan.Module.Backup
{
    public partial class Backup : Form
    {
        string AdjustFileNameBasedOnLink(string href, string originalFilePath)
        {
            var serviceKeyToMeaningfulName = new Dictionary<string, string>
    {
        {"phone-extensions", "Nebenstelle"},
        {"queue-services", "Warteschlange"},
        {"group-services", "Gruppe"},
        {"time-control-services", "Zeitsteuerung"},
        {"virtual-fax-extensions", "Faxe"},
        {"skill-services", "Skill"},
        {"conference-services", "Telko"},
        {"ivr-services", "Sprachdialog"}
    };

            var directory = Path.GetDirectoryName(originalFilePath);
            var extension = Path.GetExtension(originalFilePath);
            // Get the base name of the original file (without any extension)
            string baseFileNameWithoutExtension = Path.GetFileNameWithoutExtension(originalFilePath);

            // The first key found in the href wins, checked in dictionary order. Example: href
            // ".../queue-services/42" and path "C:\b\x.txt" give "C:\b\Warteschlange_42_x.txt".
            foreach (var kvp in serviceKeyToMeaningfulName)
            {
                if (href.IndexOf(kvp.Key, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    // The regex match is case-sensitive while the IndexOf check is not. An href
                    // that has the key in another letter case falls to the branch without an id.
                    var match = Regex.Match(href, $@"/{kvp.Key}/(\d+)");
                    if (match.Success)
                    {
                        var id = match.Groups[1].Value;
                        // Construct the new file name with the meaningful prefix and ID
                        baseFileNameWithoutExtension = $"{kvp.Value}_{id}_{baseFileNameWithoutExtension}";
                    }
                    else
                    {
                        // Fallback or alternative naming strategy if no ID is found
                        baseFileNameWithoutExtension = $"{kvp.Value}_{baseFileNameWithoutExtension}";
                    }
                    break; // Exit the loop once a match is found
                }
            }
            // Combine the directory, the new base file name (no extension), and the original extension
            return Path.Combine(directory, $"{baseFileNameWithoutExtension}{extension}");
        }

        private T FetchDataFromApi<T>()
        {
            try
            {
                // Reads the endpoint from the URLerweiterung field rather than a parameter, with a
                // 60 s timeout, twice the 30 s used for link fetches.
                string json = ApiGetText(URLerweiterung, timeoutMs: 60000);
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (Exception ex)
            {
                Console.WriteLine("[FEHLER] NFON API " + URLerweiterung + ": " + ex.Message);
                // The error is logged and then rethrown, so the caller still sees the failure.
                throw;
            }
        }
        private void SpeichereJson(string pfad, string datei, string JsonInhalt)
        {
            // Creates the folder on first save, so callers need not prepare the backup directory.
            if (!Directory.Exists(pfad))
                Directory.CreateDirectory(pfad);

            string volleDateiPfad = Path.Combine(pfad, datei);
            // A null answer is written as an empty file, and an existing file is overwritten.
            File.WriteAllText(volleDateiPfad, JsonInhalt ?? "", Encoding.UTF8);
        }

        private void ProcessLinks(string pfad, string json, string nebenstelle, int maxDepth = 200, int currentDepth = 0)
        {
            // Every nested fetch passes currentDepth + 1. A link already fetched for this target is
            // skipped, so cyclic links end; the default of 200 bounds the depth.
            if (currentDepth >= maxDepth)
                return;

            // JSON-String in ein C#-Objekt parsen
            dynamic eintrag = JsonConvert.DeserializeObject<dynamic>(json);

            // Prüfen, ob im JSON ein 'links'-Arrays vorhanden ist
            if (eintrag == null || eintrag.links == null)
                return;

            // Durch jeden Link im 'links'-Array iterieren
            foreach (var link in eintrag.links)
            {
                // Den 'rel'- und 'href'- Wert des aktuellen Links abrufen

                string rel = link.rel != null ? link.rel.ToString() : "link";
                string href = link.href != null ? link.href.ToString() : "";

                if (string.IsNullOrWhiteSpace(href))
                    continue;

                // Errors are logged per link and the loop continues, so one failing link does not
                // stop the rest of the backup.
                try
                {
                    string apiPath = NormalisiereApiPfad(href);
                    // processedLinks is reset for each target by the callers; the prefix keeps these
                    // entries apart from the hrefs FetchAndSaveLink marks.
                    if (!processedLinks.Add("ProcessLinks:" + apiPath))
                        continue;
                    string JsonResponse = ApiGetText(apiPath, timeoutMs: 30000);

                    // Erstellen eines Dateinamens für die abzurufende Ressource
                    string DateiNameFormatiert = CleanFileName(rel + "_" + apiPath.Replace("/", "_"));
                    // The file name holds rel and the link's path, so links with the same rel do not
                    // overwrite each other.
                    string datei = DateiNameFormatiert + "_" + nebenstelle + ".txt";

                    // Speichern der abgerufenen JSON-Daten in einer Datei
                    SpeichereJson(pfad, datei, JsonResponse);

                    // Speziell für callforward-profiles: Details jedes Profils (items) separat abrufen und speichern

                    if (apiPath.IndexOf("callforward-profiles", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        // Profiles get both this dedicated walk and the generic recursion below.
                        // Profile links are therefore followed twice, once by each path.
                        ProcessProfiles(
                            pfad: pfad,
                            json: JsonResponse,
                            nebenstelle: nebenstelle,
                            maxDepth: maxDepth,
                            currentDepth: currentDepth + 1
                        );
                    }

                    // Rekursiver Aufruf derselben Verarbeitungsfunktion für die abgerufenen Daten
                    ProcessLinks(pfad, JsonResponse, nebenstelle, maxDepth, currentDepth + 1);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[FEHLER] Link " + href + ": " + ex.Message);
                }
            }
        }

        // Neue Unterfunktion: Durchläuft die 'items' eines callforward-profiles und ruft nested Links ab.
        private void ProcessProfiles(string pfad, string json, string nebenstelle, int maxDepth, int currentDepth)
        {
            var root = JObject.Parse(json);
            var items = root["items"] as JArray;
            if (items == null || items.Count == 0)
            {
                Console.WriteLine("[INFO] Keine Profile gefunden.");
                return;
            }

            // verhindert doppelte Abfragen doppelter Profil-Ids
            var ProfileIds = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            foreach (var item in items)
            {
                // Link zum Detail-/Rules-Endpunkt extrahieren
                string profileLink = item["href"] != null ? item["href"].ToString() : "";
                if (string.IsNullOrWhiteSpace(profileLink))
                continue;
                profileLink = NormalisiereApiPfad(profileLink);
                // ID
                string profileId = profileLink.Split('/').Last().Split('?').First();
                
                // The set lives only for this call, so repeated ids are skipped only within one
                // profiles answer.
                if (!ProfileIds.Add(profileId))
                {
                    continue;
                }

                try
                {
                    // Profil-Detail laden
                    string profileJson = ApiGetText(profileLink, timeoutMs: 30000);

                    // Detail speichern
                    string profileFileName = "profil_" + CleanFileName(profileId) + "_" + nebenstelle + ".txt";
                    SpeichereJson(pfad, profileFileName, profileJson);
                    Console.WriteLine("[OK] Profil gespeichert: " + profileFileName);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[FEHLER] Profil '" + profileId + "' konnte nicht gespeichert werden: " + ex.Message);
                }

                #region items von rules durchlaufen ohne endlosschleife profil-id
                // This is a separate try block, so rules are still loaded when the profile detail
                // above failed.
                try
                {
                    // Rules-URL ableiten (trailing slash sicher behandeln)
                    string rulesUrl = profileLink.TrimEnd('/') + "/rules?_offset=0&_pagesize=150000";
                    string rulesJson = ApiGetText(rulesUrl, timeoutMs: 30000);

                    // Rules speichern
                    string rulesFileName = "profil_" + CleanFileName(profileId) + "_rules_" + nebenstelle + ".txt";
                    SpeichereJson(pfad, rulesFileName, rulesJson);
                    Console.WriteLine("[OK] Rules gespeichert: " + rulesFileName);

                    // Rules der Items rekursiv verarbeiten
                    ProcessRules(pfad, rulesJson, profileId, nebenstelle, maxDepth, currentDepth + 1);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[FEHLER] Rules für Profil '" + profileId + "' konnten nicht geladen werden: " + ex.Message);
                }
                #endregion items von rules durchlaufen ohne endlosschleife profil-id
            }
        }


        private void ProcessRules(string pfad, string json, string profileId, string nebenstelle, int maxDepth, int currentDepth)
        {
            // ProcessProfiles has no depth check, so this is the first bound on the rules branch.
            if (currentDepth >= maxDepth) return;

            var rulesRoot = JObject.Parse(json);
            var ruleItems = rulesRoot["items"] as JArray;
            // An empty array returns without output. A missing "items" also returns silently,
            // unlike the profile walk, which logs it.
            if (ruleItems == null) return;

            int itemIndex = 0;
            foreach (var ruleItem in ruleItems)
            {
                // An item without "href" is skipped before the try block and does not consume an
                // index.
                string ruleLink = ruleItem["href"] != null ? ruleItem["href"].ToString() : "";
                if (string.IsNullOrWhiteSpace(ruleLink))
                    continue;

                try
                {
                    ruleLink = NormalisiereApiPfad(ruleLink);
                    string itemJson = ApiGetText(ruleLink, timeoutMs: 30000);

                    string itemFileName = "profil_" + CleanFileName(profileId) + "_rules_item_" + string.Format("{0}_{1}.txt", itemIndex, nebenstelle);
                    SpeichereJson(pfad, itemFileName, itemJson);
                    
                    // Item selbst auf 'links' prüfen und weiter verarbeiten
                    ProcessLinksInItems(pfad, itemJson, profileId, itemIndex, nebenstelle, maxDepth, currentDepth + 1);
                    // The index only advances after an item is fetched and saved. Failed or
                    // linkless items leave no gap, so the index counts saved items, not positions
                    // in the array.
                    itemIndex++;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[FEHLER] Rule-Item " + ruleLink + ": " + ex.Message);
                }
            }
        }


        private void ProcessLinksInItems(string pfad, string json, string profileId, int itemIndex, string nebenstelle, int maxDepth, int currentDepth)
        {
            // JSON parsen (wieder tolerant mit JObject)
            var itemRoot = JObject.Parse(json);
            var links = itemRoot["links"] as JArray;
            if (links == null) return;

            foreach (var link in links)
            {
                string relVal = link["rel"] != null ? link["rel"].ToString() : "link";
                string hrefVal = link["href"] != null ? link["href"].ToString() : "";
              
                if (string.IsNullOrWhiteSpace(hrefVal)) continue;

                try
                {
                    hrefVal = NormalisiereApiPfad(hrefVal);
                    string linkJson = ApiGetText(hrefVal, timeoutMs: 30000);

                    // Einheitliche Benennung: profil_<Id>_rules_item_<Index>_link_<Rel>_<Nebenstelle>.txt
                    string linkFileName = "profil_" + CleanFileName(profileId) + "_rules_item_"+ string.Format("{0}_link_{1}_{2}", itemIndex, CleanFileName(relVal), nebenstelle) + ".txt";
                    SpeichereJson(pfad, linkFileName, linkJson);
                      
                    // Auch hier rekursiv weiter verfolgen
                    ProcessLinks(pfad, linkJson, nebenstelle, maxDepth, currentDepth + 1);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[FEHLER] Rule-Link " + hrefVal + ": " + ex.Message);
                }
            }
        }

        //---------------------- Form ------------------------------------

        private void listView1_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
