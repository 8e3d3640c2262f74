/*
 * Backs up an HTTP API by following links recursively and writing each fetched JSON page to a text
 * file. FetchAndSaveLink fetches one link page by page and saves every page. It then hands each
 * item, or the whole response, to ProcessItemLinksIterativ. That method collects the item's
 * "links" entries and calls FetchAndSaveLink again for each one. The two methods share the
 * processedLinks set, so each normalized link is fetched at most once, and they share a depth
 * counter that limits how far the recursion goes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ZallaVan.Module.Backup
{
    public partial class Backup : Form
    {
        /// <summary>
        /// Fetches one API path in pages of 100, saves each page and follows the links found in it.
        /// Links not accepted by IstZulaessigerBackupLink, or already in processedLinks, are
        /// skipped without a request.
        /// </summary>
        private void FetchAndSaveLink(string href, string filePath,  int currentDepth = 0, int maxDepth = 5)
        {
            try
            {
                href = NormalisiereApiPfad(href);


                if (!IstZulaessigerBackupLink(href))
                {
                    Console.WriteLine($"[SKIP] Nicht relevant für Element {zielzumabarbeiten}: {href}");
                    return;
                }
                if (processedLinks.Contains(href))
                {
                    Console.WriteLine($"[SKIP] Bereits verarbeitet: {href}");
                    return;
                }

                Console.WriteLine($"[VERARBEITE] {href}");
                // The link is marked before anything is fetched. A link that later fails stays
                // marked and is not retried, and a link that points back to one of its ancestors
                // stops here.
                processedLinks.Add(href);

                int offset = 0;
                int pagesize = 100;
                int pageCount = 0;
                int processedItems = 0;

                while (true)
                {
                    // Paging parameters are appended with "&" if the path already has a query
                    // string, otherwise with "?".
                    string fullUrl = href.Contains("?")
                        ? $"{href}&_offset={offset}&_pagesize={pagesize}"
                        : $"{href}?_offset={offset}&_pagesize={pagesize}";


                    string jsonResponse = ApiGetText(
    fullUrl,
    timeoutMs: 30000               );

                    string pageDirectory = Path.GetDirectoryName(filePath);
                    string pageFileName = Path.GetFileNameWithoutExtension(filePath);

                    // A target path with no directory part falls back to Backup/KundenAnlage.
                    if (string.IsNullOrWhiteSpace(pageDirectory))
                        pageDirectory = Path.Combine("Backup", KundenAnlage);

                    if (!Directory.Exists(pageDirectory))
                        Directory.CreateDirectory(pageDirectory);

                    // Pages share the target file's base name with a page index, e.g.
                    // x_page_0.txt, x_page_1.txt.
                    string pageFilePath = Path.Combine(
                        pageDirectory,
                        $"{pageFileName}_page_{pageCount}.txt"
                    );

                    File.WriteAllText(
                        pageFilePath,
                        jsonResponse,
                        Encoding.UTF8
                    );

                    Console.WriteLine($"[OK] Gespeichert: {pageFilePath}");

                    dynamic parsedJson = JsonConvert.DeserializeObject(jsonResponse);

                    // ------------------------------------------------------------
                    // SPEZIALFALL: callforward-profiles MUSS vor items-Prüfung kommen
                    // ------------------------------------------------------------
                    if (href.IndexOf("callforward-profiles", StringComparison.OrdinalIgnoreCase) >= 0 &&
                        href.IndexOf("/phone-extensions/", StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        Console.WriteLine("[SPEZIAL] callforward-profiles erkannt – Übergabe an ProcessProfiles()");

                        // This is not an else branch: the same page is also checked for items
                        // below, so profile pages go through both paths.
                        ProcessProfiles(
                            pageDirectory,
                            jsonResponse,
                            zielzumabarbeiten,
                            maxDepth,
                            currentDepth + 1
                        );
                    }

                    JToken jsonObj = JToken.Parse(jsonResponse);

                    JArray items = jsonObj["items"] as JArray;

                    if (items != null && items.Count > 0)
                    {
                        foreach (var item in items)
                        {
                            ProcessItemLinksIterativ(
                                item,
                                zielzumabarbeiten,
                                pageDirectory,
                                maxDepth,
                                currentDepth + 1
                            );
                        }

                        processedItems += items.Count;

                        // If "total" is missing, it equals the count seen so far, so the check
                        // below stops after the first page.
                        int totalRecords = jsonObj.Value<int?>("total") ?? processedItems;

                        // Example with total 250: after the first page processed is 100 and offset
                        // becomes 100, after the second it is 200. The third page returns 50
                        // items, fewer than 100, so the loop ends.
                        if (items.Count < pagesize || processedItems >= totalRecords)
                            break;

                        offset += items.Count;
                        pageCount++;
                    }
                    else
                    {
                        // A response without a non-empty "items" array is treated as a single
                        // object, and its own links are followed once.
                        ProcessItemLinksIterativ(
                            parsedJson,
                            zielzumabarbeiten,
                            pageDirectory,
                            maxDepth,
                            currentDepth + 1
                        );

                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any request, parse or file error ends paging for this link, but pages already
                // written stay on disk.
                Console.WriteLine($"[FEHLER] Allgemein für {href}: {ex.Message}");
            }
        }


        private void ProcessItemLinksIterativ(
    dynamic jsonObj,
    string nebenstelle,
    string basePath,
    int maxDepth = 5,
    int currentDepth = 0)
        {
            // Depth grows by one in each method, so each hop adds two. With the defaults,
            // FetchAndSaveLink runs at depths 0, 2 and 4, and this method stops at 5.
            if (currentDepth >= maxDepth)
            {
                Console.WriteLine($"[ABBRUCH] Maximale Tiefe erreicht bei {nebenstelle}");
                return;
            }

            if (jsonObj == null)
                return;

            // Only the starting object is pushed. Links found here are followed through recursive
            // FetchAndSaveLink calls, not pushed onto the stack.
            var stack = new Stack<(object jsonObj, int depth)>();

            stack.Push((jsonObj, currentDepth));

            while (stack.Count > 0)
            {
                var current = stack.Pop();

                dynamic obj = current.jsonObj;
                var depth = current.depth;

                if (obj == null)
                    continue;

                if (obj.links == null)
                    continue;

                foreach (var link in obj.links)
                {
                    if (link.href == null)
                        continue;

                    string href = link.href.ToString();

                    if (string.IsNullOrWhiteSpace(href))
                        continue;

                    // Any href containing "INHERIT" in any letter case is never followed.
                    if (href.IndexOf("INHERIT", StringComparison.OrdinalIgnoreCase) >= 0)
                        continue;

                    string normalizedHref;

                    try
                    {
                        // A path that cannot be normalized is skipped, so one bad link does not
                        // stop the rest.
                        normalizedHref = NormalisiereApiPfad(href);
                    }
                    catch
                    {
                        continue;
                    }

                    if (processedLinks.Contains(normalizedHref))
                        continue;

                    Console.WriteLine($"[LINK] {normalizedHref}");

                    // Example: "/a/b?c=1" becomes "_a_b_c_1" before CleanFileName. The extension
                    // number is then appended, so the same path gets a separate file per
                    // extension.
                    string safeFileName = CleanFileName(
                        normalizedHref
                            .Replace("/", "_")
                            .Replace("?", "_")
                            .Replace("&", "_")
                            .Replace("=", "_")
                    );

                    string fileName = $"{safeFileName}_{nebenstelle}.txt";

                    string fullPath = Path.Combine(basePath, fileName);

                    // FetchAndSaveLink repeats the permission and duplicate checks on the
                    // normalized path.
                    FetchAndSaveLink(
                        normalizedHref,
                        fullPath,
                        depth + 1,
                        maxDepth
                    );
                }
            }
        }
    }

}
