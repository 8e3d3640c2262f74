/*
 * Backs up the voicemail announcements of every phone extension of the customer in KundenAnlage
 * into Backup/<customer>/VoicemailAnsagen. It pages through the extension list from the API. For
 * each extension that has a number, it saves the JSON announcements overview as a text file and
 * downloads four announcement files. The request path goes into the shared URLerweiterung field
 * and is not passed to FetchDataFromApi. Progress is shown on the first page, advanced per
 * extension, and hidden at the end. Any exception ends the whole run with a message box.
 */
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Windows.Forms;

namespace ZallaVan.Module.Backup
{
    public partial class Backup : Form
    {
        public void voicemailAnsagenAuslesenUndSichern()
        {
            try
            {
                // Backup-Ordner erstellen, falls nicht vorhanden
                string location = Path.Combine("Backup", KundenAnlage, "VoicemailAnsagen");
                if (!Directory.Exists(location))
                    Directory.CreateDirectory(location);

                // Variablen für Paging
                offset = "0";
                int pageSize = 100; // Anzahl der Nebenstellen pro Seite
                int count = 0;
                int page = 0;

                string[] ansagen = new[] { "TEMPORARY", "BUSY", "UNAVAILABLE", "NAME" };

                while (true)
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/phone-extensions?_offset={offset}&_pagesize={pageSize}";

                    dynamic data = FetchDataFromApi<dynamic>();
                    if (data == null || data.items == null)
                        break;

                    int totalRecords = data.total;
                    // A total of 0 falls back to the item count of the current page, so the
                    // progress maximum is never zero while items exist.
                    if (totalRecords == 0)
                        totalRecords = data.items.Count;

                    if (page == 0) ShowProgress("Voicemail-Ansagen werden gesichert...", totalRecords);

                    SafeInvoke(() =>
                    {
                        progressBar.Maximum = totalRecords;
                        progressBar.Minimum = 0;
                        progressBar.Value = 0;
                    });

                    foreach (var nebenstelle in data.items)
                    {
                        string nebenstellenId = "";
                        string nebenstellenName = "";
                        // Each extension carries name/value pairs; if a name appears twice, the
                        // later value wins.
                        foreach (var item in nebenstelle.data)
                        {
                            if (item.name == "extensionNumber")
                            {
                                nebenstellenId = item.value;
                            }

                            if (item.name == "name")
                            {
                                nebenstellenName = item.value;
                            }
                        }

                        // Extensions without a number are skipped and not counted, because every
                        // URL below is built from that number.
                        if (String.IsNullOrWhiteSpace(nebenstellenId))
                            continue;


                        count++;
                        UpdateProgress(count, $"Voicemail-Ansagen {nebenstellenId} ({nebenstellenName}) werden gesichert...");



                        // Number and name are joined and passed through CleanFileName, e.g. "101"
                        // and "Sales" give "101_Sales" before cleaning.
                        string nebenstellenId_Clean = CleanFileName($"{nebenstellenId}_{nebenstellenName}");
                        string url = "/api/customers/" + KundenAnlage + "/targets/phone-extensions/" + nebenstellenId + "/voice-mail/announcements";

                        string savePath_Overview = Path.Combine(location, $"VoicemailAnsagen_{nebenstellenId_Clean}_overview.txt");

                        SaveApiResponseAndReturn(url, savePath_Overview, "application/json");

                        // Each of the four announcement types is downloaded separately and saved
                        // without a file extension.
                        foreach (var ansageName in ansagen)
                        {
                            string ansageUrl = "/api/customers/" + KundenAnlage + "/targets/phone-extensions/" + nebenstellenId + "/voice-mail/announcements/" + ansageName;
                            string savePath_Ansage = Path.Combine(location, $"VoicemailAnsage_{nebenstellenId_Clean}_{ansageName}");
                            DownloadBinaryApiFile(ansageUrl, savePath_Ansage, "*/*");
                        }
                    }

                    // Überprüfen, ob es weitere Seiten gibt
                    if (data.items.Count < pageSize)
                    {
                        // A page shorter than pageSize is the last one. When the total is an exact
                        // multiple of 100, one more request is made, and that shorter page ends
                        // the loop.
                        break; // Letzte Seite erreicht
                    }

                    // The offset moves forward by one page, e.g. "0" to "100" to "200".
                    offset = (Convert.ToInt32(offset) + pageSize).ToString();
                    page++;
                }
                HideProgress();
            }
            catch (Exception ex)
            {
                HideProgress();
                // A failure on any extension stops all remaining ones; files already written stay
                // in place.
                MessageBox.Show("Voicemail-Ansagen: " + ex.Message);
            }
        }
    }
}
