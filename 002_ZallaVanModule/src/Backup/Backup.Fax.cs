/*
 * Pages through the virtual fax extensions of the customer in KundenAnlage, 100 at a time, and
 * writes each raw page to a Faxe_<n>.txt file under Backup/<KundenAnlage>. For every fax that has
 * an extensionNumber, it updates the progress display, assigns a new processedLinks set, stores
 * the number in zielzumabarbeiten and passes the detail URL to FetchAndSaveLink with the target
 * file Fax_<id>.txt. The paging offset and URL travel through shared fields of the class.
 */
using System;
using System.IO;
using System.Dynamic;
using System.Collections.Generic;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ZallaVan.Module.Backup
{
    public partial class Backup
    {
        public void faxAuslesenUndLinksVerarbeiten()
        {
            try
            {
                // offset is a shared string field, so it is reset here to make every run start at
                // the first page.
                offset = "0";
                int i = 0;
                int pagesize = 100;
                string name = "";
                int processedIds = 0;

                // The path is relative, so the Backup folder lands under the process's current
                // working directory.
                string fullFolderPath = Path.Combine("Backup", KundenAnlage);
                if (!Directory.Exists(fullFolderPath))
                {
                    Directory.CreateDirectory(fullFolderPath);
                }

                while (true)
                {
                    // FetchDataFromApi takes no URL argument, so this shared field is set before
                    // each call.
                    URLerweiterung =
                        $"/api/customers/{KundenAnlage}/targets/virtual-fax-extensions?_offset={offset}&_pagesize={pagesize}";

                    /* Read a "site" */
                    dynamic response = FetchDataFromApi<dynamic>();
                    // A null response or a missing items list ends paging; pages written so far
                    // stay on disk.
                    if (response == null || response.items == null)
                        break;

                    // A reported total of 0 falls back to this page's item count, e.g. 37 items
                    // gives a progress maximum of 37.
                    int total = (int)response.total;
                    if (total == 0)
                        total = (int)response.items.Count;

                    if (i == 0)
                        ShowProgress("Nebenstellen werden gesichert...", total);

                    // Fortschrittsanzeige auf 0 setzen
                    SafeInvoke(new MethodInvoker(() =>
                    {
                        progressBar.Maximum = total;
                        progressBar.Minimum = 0;
                        progressBar.Value = 0;
                    }));

                    /* Save the "site" to a file */
                    string fileName = $"Faxe_{i}.txt";
                    string filePath = Path.Combine(fullFolderPath, fileName);
                    File.WriteAllText(filePath, JsonConvert.SerializeObject(response));

                    /* Abarbeitung */
                    foreach (dynamic fax in response.items)
                    {
                        // Both values are reset per fax. A fax with no extensionNumber entry is
                        // skipped. If an entry name repeats, the last value wins.
                        string id = null;
                        name = "";
                        foreach (dynamic eintrag in fax.data)
                        {
                            if (eintrag.name == "extensionNumber")
                            {
                                id = eintrag.value;
                            }

                            if (eintrag.name == "name")
                            {
                                name = eintrag.value;
                            }
                        }

                        /* Link aufrufen */
                        if (!string.IsNullOrEmpty(id))
                        {
                            processedIds++;
                            UpdateProgress(processedIds, $"Fax {id} ({name}) wird gesichert...");
                            // A fresh set per fax keeps anything recorded for the previous fax
                            // from carrying over.
                            processedLinks = new HashSet<string>();

                            // Abarbeitung: Fax
                            string faxUrl =
                                $"/api/customers/{KundenAnlage}/targets/virtual-fax-extensions/{id}";
                            string faxDateipfad = Path.Combine(fullFolderPath, $"Fax_{id}.txt");
                            // The current number is placed in the shared field before
                            // FetchAndSaveLink runs.
                            zielzumabarbeiten = id;
                            FetchAndSaveLink(faxUrl, faxDateipfad, 0, 5);
                        }
                    }

                    // A page shorter than pagesize is the last one. Offsets run "0", "100", "200";
                    // if the final page holds exactly 100 items, one more request follows.
                    if (response.items.Count < pagesize)
                        break;
                    offset = (Convert.ToInt32(offset) + pagesize).ToString();
                    i++;
                }

                HideProgress();
            }
            catch (Exception ex)
            {
                // Any exception ends the whole run after hiding the progress display; files
                // already written are kept.
                HideProgress();
                MessageBox.Show("Nebenstellen " + ex.Message);
            }
        }
    }
}
