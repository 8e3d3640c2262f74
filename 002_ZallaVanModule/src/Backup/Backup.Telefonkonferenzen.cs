/*
 * Pages through the customer's conference-service list 100 entries at a time and writes each
 * page's raw JSON to its own file under Backup/KundenAnlage. Each entry that carries a "service"
 * value then has its detail URL saved through FetchAndSaveLink, while the progress bar tracks how
 * many entries were handled. The fields offset and URLerweiterung are set right before each
 * argument-less FetchDataFromApi call, and processedLinks and zielzumabarbeiten are set before
 * each FetchAndSaveLink call.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Windows.Forms;

namespace ZallaVan.Module.Backup
{
    public partial class Backup : Form
    {
        public void telkoAuslesenUndLinksVerarbeiten()
        {
            try
            {
                // The offset field starts at "0" so that every run begins with the first page.
                offset = "0";
                int pageIndex = 0;
                int processedCount = 0;
                string konferenzName = "";
                int pagesize = 100;
                // The customer's backup folder is created up front so that the File.WriteAllText
                // calls below have a folder to write to.
                string backupDirectory = System.IO.Path.Combine("Backup", KundenAnlage);
                if (!Directory.Exists(backupDirectory))
                {
                    Directory.CreateDirectory(backupDirectory);
                }
                while (true)
                {
                    // API-Aufruf: Telefonkonferenzen abrufen
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/conference-services?_offset={offset}&_pagesize={pagesize}";
                    // A null response, or one without items, ends the loop without an error
                    // message.
                    var response = FetchDataFromApi<dynamic>();

                    // Prüfen, ob Daten zurückgegeben wurden
                    if (response == null || response.items == null)
                    {
                        break; // Alle Daten abgeholt
                    }
                    // If the API reports a total of 0, the item count of this page is used as the
                    // progress maximum instead.
                    int total = response.total;
                    if (total == 0)
                    {
                        total = response.items.Count;
                    }
                    if (pageIndex == 0)
                        ShowProgress("Telefonkonferenzen werden gesichert...", total);

                    SafeInvoke(() =>
                    {
                        progressBar.Maximum = total;
                        progressBar.Minimum = 0;
                        progressBar.Value = 0;
                    });

                    // Daten in Datei speichern
                    var fileName = $"Telefonkonferenzen_{pageIndex}.txt";
                    var filePath = System.IO.Path.Combine(backupDirectory, fileName);
                    // Each page is saved whole, so page 0 goes to Telefonkonferenzen_0.txt, page 1
                    // to Telefonkonferenzen_1.txt, and so on.
                    File.WriteAllText(filePath, JsonConvert.SerializeObject(response));

                    foreach (var konferenz in response.items)
                    {
                        // Both values are reset per entry so that an entry with no "name" item
                        // shows an empty name rather than the previous entry's name.
                        string cstarget = null;
                        konferenzName = "";
                        foreach (var data in konferenz.data)
                        {
                            if (data.name == "service")
                            {
                                cstarget = data.value;
                            }
                            if (data.name == "name")
                            {
                                konferenzName = data.value;
                            }
                        }
                        if (!string.IsNullOrEmpty(cstarget))
                        {
                            processedCount++;
                            UpdateProgress(processedCount, $"Telefonkonferenz {cstarget} ({konferenzName}) wird gesichert...");
                            // A new set is created per conference, so links already visited for
                            // one conference do not block the same links for the next.
                            processedLinks = new HashSet<string>();
                            var konferenzUrl = "/api/customers/" + KundenAnlage + "/targets/conference-services/" + cstarget;
                            string currentFilePath = System.IO.Path.Combine(backupDirectory, $"Telefonkonferenz_{cstarget}.txt");
                            zielzumabarbeiten = cstarget;
                            FetchAndSaveLink(konferenzUrl, currentFilePath, 0, 5);

                        }
                    }

                    // A short page means it is the last one. For example, pages of 100 and 37
                    // entries stop after the second page. If the list length is an exact multiple
                    // of 100, one further request returns 0 items, writes a file, and then stops.
                    if (response.items.Count < pagesize)
                    {
                        break; 
                    }
                    // The offset is kept as a string and advanced by the page size, so "0" becomes
                    // "100", then "200", and so on.
                    offset = (Convert.ToInt32(offset)+ pagesize).ToString();
                    pageIndex++;
                }

                HideProgress();
            }
            catch (Exception ex)
            {
                // The progress display is hidden on failure as well, so it does not stay on screen
                // after the error message.
                HideProgress();
                MessageBox.Show("Nebenstellen " + ex.Message);
            }
        }
    }
}
