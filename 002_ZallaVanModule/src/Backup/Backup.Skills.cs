/*
 * Backs up a customer's skill services by paging through the API, saving each raw page as JSON
 * under Backup/<customer> and, for each skill that has a service number, handing its detail path
 * to FetchAndSaveLink along with a Skill_<number>.txt target. Paging state is kept in the offset
 * field and advances by the page size after each full page. The progress display is shown on the
 * first page, reset on every page and hidden when the loop ends or an exception is caught.
 */
using Newtonsoft.Json;
using ZallaVan.Module;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Windows.Forms;
using System.Linq;
using System.Security.Cryptography;
using Microsoft.SqlServer.Server;
using System.Media;

namespace ZallaVan.Module.Backup
{
    public partial class Backup : System.Windows.Forms.Form
    {
        //SKILLS
        public void skillAuslesenUndLinksVerarbeiten()
        {
            try
            {
                // Offset is a string field, so it is reset here to start every backup from the
                // first page.
                offset = "0";
                int counter = 0;
                int pageSize = 100;
                string skillname = "";
                int skillCounter = 0;

                // Überprüfen, ob der Ordner für die Kundendaten existiert, und ggf. erstellen
                string backupFolder = Path.Combine("Backup", KundenAnlage);
                if (!Directory.Exists(backupFolder))
                {
                    Directory.CreateDirectory(backupFolder);
                }

                while (true)
                {
                    // FetchDataFromApi takes no arguments, so the page to fetch is passed by
                    // setting URLerweiterung before the call.
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/skill-services?_offset={offset}&_pagesize={pageSize}";
                    dynamic result = FetchDataFromApi<dynamic>();

                    if (result == null || result.items == null)
                        break;

                    // Falls Total = 0, versuche `Count` als Alternative
                    int total = result.total;
                    // A total of zero would leave the progress bar with no range, so the item
                    // count of this page is used instead.
                    if (total == 0)
                    {
                        total = result.items.Count;
                    }

                    // ShowProgress nur beim ersten Durchlauf, ProgressBar für jede Seite zurücksetzen
                    if (counter == 0) ShowProgress("Skills werden gesichert...", total);
                    SafeInvoke(new MethodInvoker(() =>
                    {
                        progressBar.Maximum = total;
                        progressBar.Minimum = 0;
                        progressBar.Value = 0;
                    }));

                    // JSON-Datei für die aktuelle Seite speichern
                    var filename = $"Skills_{counter}.txt";
                    var skillFilePath = Path.Combine(backupFolder, filename);
                    File.WriteAllText(skillFilePath, JsonConvert.SerializeObject(result));

                    // Extrahiere Links aus den abgerufenen Daten
                    foreach (var skill in result.items)
                    {
                        string serviceNumber = null;
                        skillname = "";
                        // If an entry repeats, its last value wins.
                        foreach (var item in skill.data)
                        {
                            if (item.name == "serviceNumber")
                            {
                                serviceNumber = item.value;
                            }
                            if (item.name == "name")
                            {
                                skillname = item.value;
                            }
                        }

                        // Skills without a service number are kept only in the page file and
                        // neither counted nor fetched in detail.
                        if (!string.IsNullOrEmpty(serviceNumber))
                        {
                            skillCounter++;
                            UpdateProgress(skillCounter, $"Skill {serviceNumber} ({skillname}) wird gesichert...");

                            // Link-Set bei jedem neuen Skill zurücksetzen
                            processedLinks = new HashSet<string>();

                            // Linkpfad für Backup aufbauen
                            string linkUrl = $"/api/customers/{KundenAnlage}/targets/skill-services/{serviceNumber}";
                            string linkFilePath = Path.Combine(backupFolder, $"Skill_{serviceNumber}.txt");

                            // Set to the current service number just before its detail is fetched.
                            zielzumabarbeiten = serviceNumber;

                            // Link abrufen und in den API-Link_Storage speichern
                            FetchAndSaveLink(linkUrl, linkFilePath, 0, 5);
                        }
                    }

                    // A short page is the last one: with 250 skills the pages hold 100, 100 and
                    // 50, and the third ends the loop.
                    if (result.items.Count < pageSize)
                        break;

                    // Parses the string offset and adds the page size, turning "0" into "100" and
                    // then "200".
                    offset = "" + (Convert.ToInt32(offset) + pageSize);
                    counter++;
                }
                HideProgress();
            }
            catch (Exception ex)
            {
                // Any exception ends the skill backup. Files already written stay on disk.
                HideProgress();
                MessageBox.Show("Nebenstellen " + ex.Message);
            }
        }

    }
}
