/*
 * Backs up the time control services of the customer system in KundenAnlage into the folder
 * Backup/<KundenAnlage>. It pages through the list endpoint 100 entries at a time and saves each
 * raw page as Zeitsteuerungen_<page>.txt. It then passes each entry's detail URL to
 * FetchAndSaveLink, which gets the path Zeitsteuerung_<serviceNumber>.txt. The shared fields
 * offset and URLerweiterung carry the page position and request path into FetchDataFromApi, which
 * takes no arguments. Progress is shown while it runs and hidden when it ends or fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Windows.Forms;
using System.Drawing.Imaging;
using Newtonsoft.Json;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Application = System.Windows.Forms.Application;

namespace ZallaVan.Module.Backup
{
    public partial class Backup : Form
    {
        public void zeitsteuerungenAuslesenUndLinksVerarbeiten()
        {
            try
            {

                // offset is a shared string field, reset here so every run starts at the first
                // page.
                offset = "0";
                int counter = 0;
                // Nummer counts pages; it names each page file, and only the first page opens the
                // progress display.
                int Nummer = 0;
                string zeitsteuerungName = "";
                int pageSize = 100;

                string folderPath = Path.Combine("Backup", KundenAnlage);
                if (!Directory.Exists(folderPath))
                {
                    Directory.CreateDirectory(folderPath);
                }
                while (true)
                {
                    // FetchDataFromApi takes no arguments, so the path for the current page must
                    // be set before the call.
                    URLerweiterung = $"/api/customers/{KundenAnlage}/targets/time-control-services?_offset={offset}&_pagesize={pageSize}";

                    dynamic jsonData = FetchDataFromApi<dynamic>();


                    if (jsonData == null || jsonData.items == null)
                    {
                        break;
                    }
                    // When the response reports a total of 0, the number of items on this page is
                    // used instead.
                    int totalItems = (int)jsonData.total;
                    if (totalItems == 0)
                    {
                        totalItems = (int)jsonData.items.Count;
                    }
                    if (Nummer == 0)
                    {
                        ShowProgress("Zeitsteuerungen werden gesichert...", totalItems);
                    }

                    SafeInvoke(() =>
                    {
                        progressBar.Maximum = totalItems;
                        progressBar.Minimum = 0;
                        progressBar.Value = 0;
                    });
                    string fileName = $"Zeitsteuerungen_{Nummer}.txt";
                    string filePath = Path.Combine(folderPath, fileName);
                    File.WriteAllText(filePath, JsonConvert.SerializeObject(jsonData));


                    foreach (var item in jsonData.items)
                    {
                        string serviceNumber = null;
                        zeitsteuerungName = "";


                        foreach (var v in item.data)
                        {
                            if (v.name == "serviceNumber")
                            {
                                serviceNumber = (string)v.value;

                            }
                            if (v.name == "name")
                            {
                                zeitsteuerungName = (string)v.value;

                            }
                        }



                        if (!string.IsNullOrEmpty(serviceNumber))
                        {
                            counter++;
                            UpdateProgress(counter, "Zeitsteuerung " + serviceNumber + " (" + zeitsteuerungName + ") wird gesichert...");
                            // A fresh set for each service, so links recorded while saving one
                            // service do not carry over to the next.
                            processedLinks = new HashSet<string>();

                            string zeitsteuerungUrl = $"/api/customers/{KundenAnlage}/targets/time-control-services/{serviceNumber}";
                            string timefilePath = Path.Combine(folderPath, "Zeitsteuerung_" + serviceNumber + ".txt");
                            zielzumabarbeiten = serviceNumber;
                            FetchAndSaveLink(zeitsteuerungUrl, timefilePath, 0, 5);




                        }
                    }


                    // A short page ends the loop. With 230 services, the pages at offsets 0 and
                    // 100 hold 100 items each, and the page at 200 holds 30 and ends it after
                    // three page files.
                    if (jsonData.items.Count < pageSize)
                    {
                        break;
                    }
                    offset = (Convert.ToInt32(offset) + pageSize).ToString();
                    Nummer++;

                }


                HideProgress();
            }
            catch (Exception ex)
            {
                // Any exception ends the time control backup.
                HideProgress();
                MessageBox.Show("Nebenstellen " + ex.Message);
            }
        }
    }
}
