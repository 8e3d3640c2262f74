/*
 * Backs up all group services of the customer in KundenAnlage by paging through the group-services
 * API, saving each page's raw JSON and then each group's linked data. Pages are requested with the
 * shared offset field and a page size of 100. For every group that has a serviceNumber, the shared
 * processedLinks and zielzumabarbeiten fields are set and FetchAndSaveLink follows its links.
 * Progress is shown while running and hidden both on normal end and on error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using File = System.IO.File;
using System.Net.Http;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Net.Http.Headers;
using Button = System.Windows.Forms.Button;
using Label = System.Windows.Forms.Label;
using ListBox = System.Windows.Forms.ListBox;
using Panel = System.Windows.Forms.Panel;
using TextBox = System.Windows.Forms.TextBox;
using System.Data.SqlClient;
using System.Data.Common;
using System.Security.Cryptography;
using DayOfWeek = System.DayOfWeek;
using ArgumentException = System.ArgumentException;

namespace ZallaVan.Module.Backup
{
    public partial class Backup : Form
    {



       
        public void GruppenAuslesenUndLinksVerarbeiten()
        {
            try
            {
                // offset is a string field, so it restarts at "0" on every call and is converted
                // to int each time it advances.
                offset = "0";
                int pageIndex = 0;
                int pageSize = 100;
                string gruppenName = "";

                // counter runs across all pages and drives UpdateProgress, while pageIndex only
                // numbers the page files and gates the one-time ShowProgress.
                int counter = 0;

                // Gruppen Ordner erstellen
                string Gruppenordner = Path.Combine("Backup", KundenAnlage);
                if (!Directory.Exists(Gruppenordner))
                {
                    Directory.CreateDirectory(Gruppenordner);
                }

               
                while (true)
                {
                    // Stand 12.12.2025: API den offset und pagesize hinzufügen
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/group-services?_offset={offset}&_pagesize={pageSize}";

                    // FetchDataFromApi gets no arguments and is called right after URLerweiterung
                    // is set for this page. A null result or missing items ends the loop without
                    // an error.
                    dynamic response = FetchDataFromApi<dynamic>();


                    // Prüfen, ob "items" existiert und nicht null ist
                    if (response == null || response.items == null)
                    {
                        break;
                    }
                    // When the API reports a total of 0, this page's item count is used instead.
                    int total = response.total;
                    if (total == 0)
                    {
                        // Anzahl zählen:
                        total = response.items.Count;
                    }


                    // Progressbar einmalig initialisieren
                    if (pageIndex == 0)
                        ShowProgress("Gruppen werden gesichert...", total);
                    // Runs on every page, so the bar is reset to 0 with the current total before
                    // that page's groups are counted.
                    SafeInvoke(new MethodInvoker(() =>
                    {
                        progressBar.Maximum = total;
                        progressBar.Minimum = 0;
                        progressBar.Value = 0;
                    }));

                    // Gruppen in TXT-Dateien speichern (eine Datei pro Seite)
                    string gruppenDateiname = $"Gruppen_{pageIndex}.txt";
                    string gruppenDateipfad = Path.Combine(Gruppenordner, gruppenDateiname);
                    // Page files are numbered by pageIndex, so offsets 0 and 100 are written to
                    // Gruppen_0.txt and Gruppen_1.txt.
                    File.WriteAllText(gruppenDateipfad, JsonConvert.SerializeObject(response));

                    foreach (var group in response.items)
                    {
                        string servicenummer = null;
                        gruppenName = "";

                        // Datenfelder der Gruppe verarbeiten
                        foreach (var service in group.data)
                        {


                            if (service.name == "serviceNumber")
                            {
                                servicenummer = service.value;
                            }
                            if (service.name == "name")
                            {
                                gruppenName = service.value;
                            }
                        }


                        // Groups without a serviceNumber are skipped entirely and do not advance
                        // counter.
                        if (!string.IsNullOrEmpty(servicenummer))
                        {
                            counter++;
                            // falls Name leer ist (passiert manchmal)
                            if (string.IsNullOrEmpty(gruppenName))
                            {
                                gruppenName = "";
                            }

                            UpdateProgress(counter, "Gruppe " + servicenummer + " " + gruppenName + " wird gesichert...");

                            // A fresh set for each group, so links already followed for one group
                            // are followed again for the next.
                            processedLinks = new HashSet<string>();

                            string apiUrl = "/api/customers/" + KundenAnlage + "/targets/group-services/" + servicenummer;

                            string dateipfadGruppe = Path.Combine(Gruppenordner, $"Gruppe_{servicenummer}.txt");
                            zielzumabarbeiten = servicenummer;
                            FetchAndSaveLink(apiUrl, dateipfadGruppe, 0, 5); // Max. 5 Ebenen tief


                        }
                    }


                    // Example: a page of 100 items moves offset from "0" to "100", and a following
                    // page of 37 ends the loop. An empty page also stops here, since 0 is less
                    // than 100.
                    if (response.items.Count < pageSize)
                    {
                        break; // Falls weniger Einträge als pageSize, letzte Seite erreicht
                    }

                    offset = (Convert.ToInt32(offset) + pageSize).ToString();

                    pageIndex++;
                }
                HideProgress();

            }
            catch (Exception ex)
            {
                // Any exception, even from a single group, ends the whole backup, and files
                // already written stay in place.
                HideProgress();
                MessageBox.Show("Nebenstellen " + ex.Message);
            }
        }
    }
}
