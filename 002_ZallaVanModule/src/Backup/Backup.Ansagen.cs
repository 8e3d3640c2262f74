/*
 * Backs up all announcements of the customer KundenAnlage into Backup/<KundenAnlage>/Ansagen by
 * paging through the announcements API 100 items at a time. Each page's raw JSON goes to its own
 * file, and each item with an href gets a JSON metadata file and a WAV audio file. Requests go
 * through the shared fields offset and URLerweiterung, which must be set before each
 * FetchDataFromApi call. Errors hide the progress display and show a message box.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using System.Net.Http;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Microsoft.Win32;

namespace ZallaVan.Module.Backup
{
    public partial class Backup : Form
    {
        public void ansagenAuslesenUndLinksVerarbeiten()
        {
            try
            {
                // offset is a field, so it is reset here to start from the first announcement.
                offset = "0";

                int pageCounter = 0;
                int linkCounter = 0;
                int pageSize = 100;

                string targetDir = Path.Combine("Backup", KundenAnlage, "Ansagen");
                if (!Directory.Exists(targetDir)) Directory.CreateDirectory(targetDir);

                while (true)
                {
                    // FetchDataFromApi takes no URL argument and builds its request from
                    // URLerweiterung, so this line must run before the call.
                    URLerweiterung = "/api/customers/" + KundenAnlage + "/announcements?_offset=" + offset + "&_pagesize=" + pageSize;
                    dynamic response = FetchDataFromApi<dynamic>();
                    if (response == null || response.items == null) break;

                    int total = (int)response.total;
                    // If the API reports a total of 0, the item count of the current page is used
                    // instead.
                    if (total == 0)
                    {
                        total = response.items.Count;
                    }

                    if(pageCounter == 0)
                        ShowProgress("Ansagen werden gesichert...", total);
                    SafeInvoke(new MethodInvoker(delegate ()
                    {
                        progressBar.Maximum = total;
                        progressBar.Minimum = 0;
                        progressBar.Value = 0;
                    }));

                    // One file per page, for example Ansagen_0.txt, then Ansagen_1.txt.
                    string meta_page_path = Path.Combine(targetDir, string.Format("Ansagen_{0}.txt", pageCounter));
                    File.WriteAllText(meta_page_path, JsonConvert.SerializeObject(response, Formatting.Indented));

                    foreach (var item in response.items)
                    {
                        string href = item.href != null ? item.href.ToString() : "";
                        string HrefID = "";
                        string itemName = "";
                        // The ID is the last path segment, so an href ending in /announcements/42
                        // gives "42".
                        if (!string.IsNullOrWhiteSpace(href)) HrefID = href.Split('/').Last();

                        if (item.data != null)
                        {
                            foreach (var data in item.data)
                            {
                                if ((string)data.name == "name")
                                {
                                    itemName = (string)data.value;
                                }
                            }
                        }

                        // Items without an href are skipped and do not advance linkCounter.
                        if (string.IsNullOrWhiteSpace(HrefID)) continue;
                        linkCounter++;
                        UpdateProgress(linkCounter, "Ansage " + HrefID + " ("+ itemName + ") wird gesichert...");

                        // The ID is put in front of the name, so announcements with the same name
                        // still get distinct files. For example, ID 42 with the name Begrüßung
                        // gives "42_Begrüßung" before CleanFileName.
                        itemName = CleanFileName(HrefID + "_" + itemName);
                        string path_meta = Path.Combine(targetDir, "Ansage_" + itemName + "_meta.txt");
                        string ansage_filepath = Path.Combine(targetDir, "Ansage_" + itemName);

                        string downloadUrl = "/api/customers/" + KundenAnlage + "/announcements/" + HrefID;
                        // The same URL is requested twice, once as JSON for the metadata and once
                        // as audio/x-wav for the recording.
                        SaveApiResponseAndReturn(downloadUrl, path_meta, "application/json");
                        DownloadBinaryApiFile(downloadUrl, ansage_filepath, "audio/x-wav");
                    }

                    // Weiter-Logik
                    if (response.items.Count < pageSize)
                    {
                        // A page with fewer than 100 items is the last one. A full page of exactly
                        // 100 leads to one more request.
                        break;
                    }
                    // The offset is stored as a string, for example "0" becomes "100".
                    offset = (Convert.ToInt32(offset) + pageSize).ToString();
                    pageCounter++;
                }

                HideProgress();
            }
            catch (Exception ex)
            {
                // The progress display is also hidden on failure, so it does not stay open.
                HideProgress();
                MessageBox.Show("Ansagen: " + ex.Message);
            }
        }
    }
}
