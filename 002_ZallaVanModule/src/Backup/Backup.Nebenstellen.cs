/*
 * Backs up the phone extensions of the customer in KundenAnlage by requesting them in pages of 100
 * and saving each page's JSON as Nebenstellen_<n>.txt under Backup/<KundenAnlage>. Each item's
 * data entries give its extension number and name. Every numbered extension advances the progress
 * counter, gets a new processedLinks set and has its detail URL passed with
 * Nebenstelle_<number>.txt to FetchAndSaveLink. Paging state is kept in the shared offset field
 * and the URL in URLerweiterung, both set before each fetch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ZallaVan.Module.Backup
{
    public partial class Backup : Form
    {
        public void NebenstellenAuslesenUndLinksVerarbeiten()
        {
            try
            {
                // Resetting the shared offset field makes a second call start again from the first
                // page.
                offset = "0";
                int pageIndex = 0;
                int counter = 0;
                int pageSize = 100;
                string extensionName = "";
                // A relative path, resolved against the current working directory.
                string path = Path.Combine("Backup", KundenAnlage);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                while (true)
                {
                    // The request path is built here because FetchDataFromApi is called without
                    // arguments.
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/phone-extensions?_offset={offset}&_pagesize={pageSize}";
                    dynamic response = FetchDataFromApi<object>();
                    if (response == null || response.items == null)
                    {
                        break;
                    }

                    // If the API reports 0 as the total, the number of items on this page is used
                    // instead.
                    int total = (int)response.total;
                    if (total == 0)
                    {
                        total = (int)response.items.Count;
                    }

                    // The progress window is opened only for the first page.
                    if (pageIndex == 0)
                    {
                        ShowProgress("Nebenstellen werden gesichert...", total);
                    }

                    SafeInvoke(new MethodInvoker(delegate
                    {
                        progressBar.Maximum = total;
                        progressBar.Minimum = 0;
                        progressBar.Value = 0;
                    }));
                    string fileName = $"Nebenstellen_{pageIndex}.txt";
                    string filePath = Path.Combine(path, fileName);
                    File.WriteAllText(filePath, JsonConvert.SerializeObject(response));
                    // The dynamic items and data are cast to IEnumerable so foreach can walk them.
                    foreach (dynamic item in (IEnumerable)response.items)
                    {
                        // Reset for each item. Items without an extensionNumber entry are skipped,
                        // and a repeated entry name keeps its last value.
                        string extensionNumber = null;
                        extensionName = "";
                        foreach (dynamic entry in (IEnumerable)item.data)
                        {
                            if (entry.name == "extensionNumber")
                            {
                                extensionNumber = (string)entry.value;
                            }

                            if (entry.name == "name")
                            {
                                extensionName = (string)entry.value;
                            }
                        }

                        if (!string.IsNullOrEmpty(extensionNumber))
                        {
                            // counter keeps growing across pages, while the bar's value is set
                            // back to 0 on each page.
                            counter++;
                            UpdateProgress(counter, "Nebenstelle " + extensionNumber + " (" + extensionName + ") wird gesichert...");
                            // Each extension gets its own new set, so nothing recorded for the
                            // previous one carries over.
                            processedLinks = new HashSet<string>();
                            string extensionUrl = "/api/customers/" + KundenAnlage + "/targets/phone-extensions/" + extensionNumber;
                            string outputPath = Path.Combine(path, "Nebenstelle_" + extensionNumber + ".txt");
                            zielzumabarbeiten = extensionNumber;
                            FetchAndSaveLink(extensionUrl, outputPath, 0, 5);
                        }
                    }

                    // Fewer than pageSize items means no further page; e.g. 250 extensions are
                    // read at offsets 0, 100 and 200.
                    if (response.items.Count < pageSize)
                    {
                        break;
                    }

                    offset = (Convert.ToInt32(offset) + pageSize).ToString();
                    pageIndex++;
                }

                HideProgress();
            }
            catch (Exception ex)
            {
                // An exception anywhere stops the loop, closes the progress display and reports
                // the message; earlier files remain.
                HideProgress();
                MessageBox.Show("Nebenstellen " + ex.Message);
            }
        }
    }
}
