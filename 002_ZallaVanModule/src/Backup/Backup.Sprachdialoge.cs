using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ZallaVan.Module.Backup
{
    public partial class Backup : Form
    {
        public void sprachdialogeAuslesenUndLinksVerarbeiten()
        {
            try
            {
                // Anfangswerte
                offset = "0";
                // i numbers the pages, and y counts saved dialogs across all pages.
                int i = 0;
                int y = 0;
                string Benennung = "";

                int pagesize = 100;
                // This is a relative path, resolved against the current working directory.
                string backupFolder = Path.Combine("Backup", KundenAnlage);
                if (!Directory.Exists(backupFolder))
                {
                    Directory.CreateDirectory(backupFolder);
                }

                // seitenweise durch alle Sprachdialoge durchlaufen und die auslesen
                while (true)
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/ivr-services?_offset={offset}&_pagesize={pagesize}";
                    // The call takes no URL argument; URLerweiterung has to be set before it.
                    dynamic data = FetchDataFromApi<dynamic>(); // kein await benötigt

                    // Abbruchsbedingung: Wenn keine Daten mehr vorhanden sind
                    if (data == null || data.items == null)
                    {
                        break;
                    }
                    // Berechne, wie viele Items insgesamt zu verarbeiten sind
                    int total = data.total;

                    // When the reported total is 0, the item count of this page becomes the
                    // progress bar maximum.
                    if (total == 0)
                    {
                        total = data.items.Count;
                    }

                    // alle Sprachdialog anzeigen
                    if (i == 0)
                        ShowProgress("Sprachdialoge werden gesichert...", total);


                    // ProgressBar aktualisieren
                    SafeInvoke(() =>
                    {
                        progressBar.Maximum = total;
                        progressBar.Minimum = 0;
                        progressBar.Value = 0;

                    });


                    // Datei für die aktuelle Seite speichern 
                    string fileNameSprachdialog = $"Sprachdialoge_{i}.txt";
                    // Page i has offset i*100, so page 1 covers items 100 to 199 and goes to
                    // Sprachdialoge_1.txt.
                    string filePathSprachdialog = Path.Combine(backupFolder, fileNameSprachdialog);
                    // Daten in eine Datei schreiben
                    File.WriteAllText(filePathSprachdialog, JsonConvert.SerializeObject(data));




                    // auslesen welche sprachdialog vorhanden sind
                    // Iteriere über die einzelnen Sprachdialoge im aktuellen JSON

                    // nun die Sprachdialog auslesen
                    foreach (var item in data.items)
                    {
                        string serviceNumber = null;
                        Benennung = "";
                        foreach (var detail in item.data)
                        {
                            if (detail.name == "serviceNumber")
                            {
                                serviceNumber = detail.value;
                            }

                            if (detail.name == "name")
                            {
                                Benennung = detail.value;
                            }
                        }

                        //dann direkte weiterverarbeitung
                        if (!String.IsNullOrEmpty(serviceNumber))
                        {
                            y++;
                            // Ladebanter updaten
                            UpdateProgress(y, $"Sprachdialog {serviceNumber} ({Benennung}) wird gesichert...");
                            // Reset for each dialog, so links already visited for one dialog do
                            // not block fetching them for the next.
                            processedLinks = new HashSet<string>();

                            // Endpunkt von der Sprachdialog
                            string localendpointURL = "/api/customers/" + KundenAnlage + "/targets/ivr-services/" + serviceNumber;
                            string localfileNameCallTarget = Path.Combine(backupFolder, "Sprachdialog_" + serviceNumber + ".txt");
                            zielzumabarbeiten = serviceNumber;
                            // Link abrufen und speichern
                            FetchAndSaveLink(localendpointURL, localfileNameCallTarget, 0, 5);

                        }
                    }

                    // Wenn die Anzahl der verarbeiteten Elemente kleiner als `pagesize` ist, sind wir am Ende der Daten
                    if (data.items.Count < pagesize)
                    {

                        // A page shorter than pagesize is the last one. If the last page is
                        // exactly full, one more request is made and the loop ends on a missing or
                        // empty page.
                        break;
                    }

                    // Offset erhöhen und zur nächsten Seite gehen
                    offset = (Convert.ToInt32(offset) + pagesize).ToString();


                    //nächste Seite suchen
                    i++;
                }
                // Ausblenden
                HideProgress();
            }
            catch (Exception ex)
            {
                // Any exception ends the whole backup; files already written stay on disk.
                HideProgress();
                MessageBox.Show("Nebenstellen " + ex.Message);
            }
        }
    }
}
