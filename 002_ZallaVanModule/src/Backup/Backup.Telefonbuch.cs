using System;
using System.Linq;
using System.Windows.Forms;
using System.Reflection.Emit;
using Newtonsoft.Json;
using System.Net.Http;
using System.IO;
using System.Text.Json.Nodes;
using System.Text.Json;
using Newtonsoft.Json.Linq;
using System.Runtime.CompilerServices;
using PdfSharp.Pdf;
using PdfSharp.Drawing;
using PdfSharp.Fonts;
using System.Security.Policy;

namespace ZallaVan.Module.Backup
{
    public partial class Backup : Form
    {
        /// <summary>
        /// Pages through all phone books of KundenAnlage and writes each page, its links and each
        /// entry's linked data under Backup/KundenAnlage.
        /// </summary>
        public void telefonbuchAuslesenUndLinksVerarbeiten()
        {
            try
            {
                // Setze Offset auf 0, um sicherzustellen, dass wir die Telefonbucheinträge von Anfang an laden
                offset = "0";

                int telefonbuchZaehler = 0;
                string telefonbuchName = "";
                int count = 0;
                int fetchsize = 100;

                // Erstelle den Ordner, falls er nicht existiert
                string path = Path.Combine("Backup", KundenAnlage);
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                while (true)
                {
                    // 1. Lade Telefonbucheinträge von der API
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/phone-books?_offset={offset}&_pagesize={fetchsize}";
                    dynamic phoneBooks = FetchDataFromApi<dynamic>();

                    // Abbruch wenn keine Einträge vorhanden sind
                    if (phoneBooks == null || phoneBooks.items == null)
                    {
                        break;
                    }

                    int total = phoneBooks.total;

                    // If the API reports no total, the bar is sized to the items on this page.
                    if(total == 0)
                    {
                        total = phoneBooks.items.Count;
                    }

                    // Fortschritt anzeigen
                    if (count == 0)
                        ShowProgress("Telefonbuch wird gesichert...", total);
                    // This runs for every page and resets the bar, while telefonbuchZaehler
                    // keeps counting across pages.
                    SafeInvoke(() =>
                    {
                        progressBar.Maximum = total;
                        progressBar.Minimum = 0;
                        progressBar.Value = 0;
                    });

                    // 2. Alle Telefonbucheinträge in eine Datei schreiben.txt
                    string outputFile = $"Telefonbucher_{count}.txt";
                    string outputFilePath = Path.Combine(path, outputFile);

                    File.WriteAllText(outputFilePath, JsonConvert.SerializeObject(phoneBooks));

                    // 3. Holen der Links aus der API Response
                    dynamic linksArray = phoneBooks.links;

                    // Alle Links abrufen und jeweils in eine eigene Datei speichern
                    if (linksArray != null)
                    {
                        foreach (var link in linksArray)
                        {
                            string rel = link.rel;
                            string linkUrl = link.href;

                            if (!string.IsNullOrEmpty(linkUrl))
                            {
                                try
                                {
                                    // Erstelle eine eindeutige Datei für jede Link-Response
                                    string linkFilename = $"{rel}_{count}.txt";
                                    string linkFilePath = Path.Combine(path, linkFilename);

                                    // Rufe den Link mit der FetchAndSaveLink Methode auf
                                    FetchAndSaveLink(linkUrl, linkFilePath, 0, 5);
                                }
                                catch { }
                            }
                        }
                    }

                    // 4. Durchlaufe das items array und extrahiere Telefonbuch-Links
                    // Telefonbücher auslesen und Telefonbuch anhand der ID herausnehmen und Dateinamen bilden
                    foreach (var telefonbuch in phoneBooks.items)
                    {
                        string phonebookID = null;
                        telefonbuchName = "";
                        foreach (var data in telefonbuch.data)
                        {
                            if (data.name == "serviceNumber")
                            {
                                phonebookID = data.value;
                            }
                            if (data.name == "name")
                            {
                                telefonbuchName = data.value;
                            }
                        }

                        // A failing phone book is skipped so the remaining entries are still
                        // backed up.
                        try
                        {
                            telefonbuchZaehler++;
                            UpdateProgress(telefonbuchZaehler, "Telefonbuch " + phonebookID + " (" + telefonbuchName + ") wird gesichert...");

                            // Durchlaufe alle Phonebook-Einträge und hinterlege Links
                            ProcessItemLinksIterativ(telefonbuch, phonebookID, path);
                        }
                        catch { }
                    }

                    // A page with fewer than 100 items is the last one. If the entries fill whole
                    // pages, one more request follows, and its empty page ends the loop here.
                    if (phoneBooks.items.Count < fetchsize)
                    {
                        break;
                    }
                    // The offset is kept as a string and grows by the page size (0, 100, 200,
                    // ...). count numbers the page files, so the third page is written to
                    // Telefonbucher_2.txt.
                    offset = (Convert.ToInt32(offset) + fetchsize).ToString();
                    count++;
                }

                HideProgress();
            }
            catch (Exception ex)
            {
                HideProgress();
                MessageBox.Show("Telefonbuch: " + ex.Message);
            }
        }
    }
}
