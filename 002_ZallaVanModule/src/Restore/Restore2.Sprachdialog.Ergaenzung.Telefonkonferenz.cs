/*
 * Restores backed-up IVR and conference entries into a customer system through a REST API, and
 * adds missing links (inbound trunk numbers, preferred outbound trunk, devices) to targets that
 * already exist. Backup data comes from JSON text files in Tempordner. Live data comes from paged
 * GET requests whose path is handed over only through the shared field URLerweiterung, since the
 * fetch call takes no path argument. The write helpers rewrite the customer in a path, store it in
 * URLerweiterung, then call the API. Lookups such as FindeTargetServiceNumber turn a backed-up
 * name into the new system's service number before any per-target path is built.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZallaVan.Klaase;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace ZallaVan.Module.Restore
{
    public partial class Restore2 : Form
    {
        /// <summary>
        /// Writes one JSON body, trying PUT first and POST only if PUT throws. If POST succeeds the
        /// method returns at once; if PUT succeeds it simply falls through. Exceptions never leave
        /// this method. When both calls fail, textBox1 is overwritten rather than appended to, so
        /// only the most recent failure stays visible, and only the POST exception goes to the log.
        /// </summary>
        public void schreiben(string link, string json)
        {
            // When anderanlage is "Ja", the customer segment of the link is rewritten before the
            // path is stored, so every later use of URLerweiterung already points at the rewritten
            // path.
            if (anderanlage == "Ja")
            {
                link = ReplaceCustomerInHref(link);
            }

            URLerweiterung = link;
            try
            {
                ApiPut(URLerweiterung, json);
            }
            catch (Exception ex)
            {
                try
                {
                    ApiPost(URLerweiterung, json);
                    return;
                }
                catch (Exception ep)
                {
                    textBox1.Text = "JSON:" + Environment.NewLine +
                                 json + Environment.NewLine + Environment.NewLine +
                                 "URL:" + Environment.NewLine +
                                 ApiPfadErmitteln(URLerweiterung) + Environment.NewLine + Environment.NewLine +
                                 "PUT-Fehler:" + Environment.NewLine +
                                 ex.Message + Environment.NewLine + Environment.NewLine +
                                 "POST-Fehler:" + Environment.NewLine +
                                 ep.Message;

                    log.LogFehler("schreiben", "Fehler bei der Wiederherstellung " + json, ep);
                }
            }
        }

        /// <summary>
        /// Only gives a meaningful answer after Sprachdialogauslesennachkategorie has filled
        /// AlleSprachdialoge. It compares the whole name without trimming, while sprachdialogfinden
        /// trims both sides.
        /// </summary>
        private bool ExistiertInAnlageSprachdialog(string name)
        {
            return AlleSprachdialoge.Any(e => e.Item1.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Reads every IVR service of KundenAnlage page by page into AlleSprachdialoge as (name,
        /// serviceNumber) pairs. The list is cleared first, so repeated calls do not duplicate
        /// entries.
        /// </summary>
        public void Sprachdialogauslesennachkategorie()
        {
            offset = "0";
            AlleSprachdialoge.Clear();

            do
            {
                // The path is set on the shared field before each fetch, because FetchDataFromApi
                // is given no path of its own.
                URLerweiterung = "/api/customers/" + KundenAnlage + $"/targets/ivr-services?_offset={offset}&_pagesize=100";
                var data = FetchDataFromApi<ZallaVan.Klaase.Klasse1Datum.Rootobject>();

                // A failed or empty response leaves Gesamtanzahl at "0", so the loop condition
                // ends after this first pass.
                Gesamtanzahl = data?.total.ToString() ?? "0";

                if (data?.items != null)
                {
                    foreach (var item in data.items)
                    {
                        // A field missing from an item's data list becomes "", so unnamed entries
                        // are still added as ("", "").
                        string name = item.data.FirstOrDefault(d => d.name == "name")?.value ?? "";
                        string serviceNumber = item.data.FirstOrDefault(d => d.name == "serviceNumber")?.value ?? "";

                        AlleSprachdialoge.Add((name, serviceNumber));
                    }
                }

                // Offsets advance in steps of 100 to match the page size. With a total of 250,
                // pages start at 0, 100 and 200, and the loop stops when the offset reaches 300.
                offset = (Convert.ToInt32(offset) + 100).ToString();
            }
            while (Convert.ToInt32(offset) < Convert.ToInt32(Gesamtanzahl));
        }

        /// <summary>
        /// Puts the service number of the first IVR service whose trimmed name matches
        /// case-insensitively into SprachdialogServiceCode. The field is reset first, so it is ""
        /// when nothing matches rather than keeping an older result.
        /// </summary>
        public void sprachdialogfinden(string name)
        {
            offset = "0";
            SprachdialogServiceCode = "";
            do
            {
                URLerweiterung = "/api/customers/" + KundenAnlage + $"/targets/ivr-services?_offset={offset}&_pagesize=150000";
                var data = FetchDataFromApi<ZallaVan.Klaase.Klasse1Datum.Rootobject>();

                Gesamtanzahl = data?.total.ToString() ?? "0";

                if (data?.items != null)
                {
                    foreach (var item in data.items)
                    {
                        string itemName = item.data.FirstOrDefault(d => d.name == "name")?.value ?? "";
                        string itemService = item.data.FirstOrDefault(d => d.name == "serviceNumber")?.value ?? "";

                        if (itemName.Trim().Equals(name.Trim(), StringComparison.OrdinalIgnoreCase))
                        {
                            SprachdialogServiceCode = itemService;
                            return;
                        }
                    }
                }

                offset = (Convert.ToInt32(offset) + 100).ToString();
            }
            while (Convert.ToInt32(offset) < Convert.ToInt32(Gesamtanzahl));
        }

        /// <summary>
        /// Deletes the IVR service directly through ApiDelete without rewriting the customer, so
        /// any exception reaches the caller, unlike ApiDeleteOnlySafe.
        /// </summary>
        public void sprachdialogloeschen(string serviceNumber)
        {
            URLerweiterung = "/api/customers/" + KundenAnlage + $"/targets/ivr-services/{serviceNumber}";
            ApiDelete(URLerweiterung);
        }

        /// <summary>
        /// Reads each timeout backup page of the old service and sends it to the timeout resource
        /// of the new service. There is one write per file, and writing goes through schreiben, so
        /// PUT is tried before POST.
        /// </summary>
        private void WiederherstellenSprachdialogTimeout(string alterServiceCode, string neuerServiceCode)
        {
            // The pattern carries the old service code twice, once for the owning service and once
            // for the sub-resource, and matches any page number.
            string[] timeoutDateien = Directory.GetFiles(
                Tempordner,
                "*ivr-services_" + alterServiceCode + "_timeout_" + alterServiceCode + "_page_*.txt");

            foreach (string datei in timeoutDateien)
            {
                string json = File.ReadAllText(datei);
                JObject quelle = JObject.Parse(json);

                // Passes an empty list as the second argument, whereas the key-assignment restore
                // passes serviceCode, serviceNumber and type there.
                JObject body = BaueRestoreBody(quelle, new string[0]);

                string link =
                    "/api/customers/" + KundenAnlage.Trim() +
                    "/targets/ivr-services/" + neuerServiceCode + "/timeout";

                schreiben(link, body.ToString(Formatting.None));
            }
        }

        /// <summary>
        /// Restores key assignments: every element of each backup page's items array is sent on its
        /// own to the new service's key-assignments resource.
        /// </summary>
        private void WiederherstellenSprachdialogKeyAssignments(string alterServiceCode, string neuerServiceCode)
        {
            string[] keyDateien = Directory.GetFiles(
                Tempordner,
                "*ivr-services_" + alterServiceCode + "_key-assignments_" + alterServiceCode + "_page_*.txt");

            foreach (string datei in keyDateien)
            {                                     
                string json = File.ReadAllText(datei);
                JObject quelle = JObject.Parse(json);

                // Pages without an items array are skipped instead of failing the whole restore.
                JArray items = quelle["items"] as JArray;
                if (items == null)
                    continue;                

                foreach (JObject key in items)
                {
                    // Builds the body with serviceCode, serviceNumber and type passed as the
                    // second argument, so those fields are handled apart from the rest of the key
                    // data.
                    JObject body = BaueRestoreBody(key, new string[] { "serviceCode", "serviceNumber", "type" });

                    string link =
                        "/api/customers/" + KundenAnlage.Trim() +
                        "/targets/ivr-services/" + neuerServiceCode + "/key-assignments";

                    schreiben(link, body.ToString(Formatting.None));                    
                }
            }
        }

        /// <summary>
        /// Creates a hidden progress bar with a status label 30 pixels above it. Both are placed
        /// relative to the form's size at the moment of the call, so they do not move if the form
        /// is resized later.
        /// </summary>
        private void InitializeProgressBar()
        {
            // New instances replace any previous ones in these fields, so calling this method
            // again adds another pair of controls to the form.
            progressBar1 = new ProgressBar();
            labelProgress = new Label();

            // ProgressBar
            progressBar1.Location = new System.Drawing.Point(20, this.Height - 80);
            progressBar1.Size = new System.Drawing.Size(this.Width - 60, 25);
            progressBar1.Style = ProgressBarStyle.Continuous;
            progressBar1.Minimum = 0;
            progressBar1.Value = 0;
            progressBar1.Visible = false;

            // Label
            labelProgress.Location = new System.Drawing.Point(20, this.Height - 110);
            labelProgress.Size = new System.Drawing.Size(this.Width - 60, 25);
            labelProgress.Font = new System.Drawing.Font("Segoe UI", 10F);
            labelProgress.Text = "";
            labelProgress.Visible = false;

            // zum Formular hinzufügen
            this.Controls.Add(labelProgress);
            this.Controls.Add(progressBar1);
        }

        /// <summary>
        /// Any change of the check box, whether it is checked or cleared, shows the contracts of
        /// both the old and the new system and makes panel6 visible.
        /// </summary>
        private void checkBox3_CheckedChanged(object sender, EventArgs e)
        {
            VertraegeAnzeigen(alteanlage, "alte Anlage");
            VertraegeAnzeigen(KundenAnlage, "neue Anlage");
            panel6.Visible = true;
        }

        /// <summary>
        /// Looks the check box up by name through the whole control tree, because Find with true
        /// searches nested containers. A missing control, or one that is not a CheckBox, counts as
        /// not active.
        /// </summary>
        private bool IstErgaenzungsmodusAktiv()
        {
            var gefunden = this.Controls.Find("checkBox4", true);

            if (gefunden.Length == 0)
                return false;

            CheckBox cb = gefunden[0] as CheckBox;
            return cb != null && cb.Checked;
        }

        /// <summary>
        /// Adds links to targets that already exist in the new system for each checked list entry,
        /// without creating the targets themselves. Column 0 holds the old code and column 1 the
        /// name. Each entry is skipped, counted as an error, or counted as a success.
        /// </summary>
        private void ErgaenzungsmodusAusfuehren()
        {
            if (listView2.CheckedItems.Count == 0)
            {
                MessageBox.Show("Bitte mindestens einen Eintrag auswählen.", "Ergänzungsmodus", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int erfolgreich = 0;
            int fehler = 0;
            int unveraendert = 0;

            // Counters are independent. A failed inbound, trunk or device step adds to fehler but
            // does not stop the entry, so the same entry can also count toward erfolgreich.
            foreach (ListViewItem item in listView2.CheckedItems)
            {
                string alterCode = item.SubItems.Count > 0 ? item.SubItems[0].Text.Trim() : "";
                string name = item.SubItems.Count > 1 ? item.SubItems[1].Text.Trim() : "";

                try
                {
                    string targetType = "";
                    string neuerCode = "";

                    switch (kategorie)
                    {
                        // Extensions are not looked up by name. The old code is reused as the new
                        // one, which assumes the extension number is the same in both systems.
                        case "Nebenstellen":
                            targetType = "phone-extensions";
                            neuerCode = alterCode;
                            break;

                        case "Gruppen":
                            targetType = "group-services";
                            neuerCode = FindeTargetServiceNumber(targetType, name);
                            break;

                        case "Warteschlangen":
                            targetType = "queue-services";
                            neuerCode = FindeTargetServiceNumber(targetType, name);
                            break;

                        case "Skills":
                            targetType = "skill-services";
                            neuerCode = FindeTargetServiceNumber(targetType, name);
                            break;

                        case "Zeitsteuerung":
                            targetType = "time-control-services";
                            neuerCode = FindeTargetServiceNumber(targetType, name);
                            break;

                        case "Sprachdialoge":
                            // For voice dialogs the target type comes from the field
                            // SprachdialogTarget rather than a fixed string.
                            targetType = SprachdialogTarget;
                            neuerCode = FindeTargetServiceNumber(targetType, name);
                            break;

                        case "fax":
                            targetType = "virtual-fax-extensions";
                            neuerCode = FindeTargetServiceNumber(targetType, name);
                            break;

                        case "Telefonkonferenz":
                            targetType = "conference-services";
                            neuerCode = FindeTargetServiceNumber(targetType, name);
                            break;
                    }

                    // An unknown kategorie leaves targetType empty, and a failed name lookup
                    // leaves neuerCode empty. Both cases count as skipped, not as errors.
                    if (string.IsNullOrWhiteSpace(targetType) || string.IsNullOrWhiteSpace(neuerCode))
                    {
                        unveraendert++;
                        Console.WriteLine($"[SKIP] Vorhandenes Ziel nicht gefunden: {kategorie} / {name}");
                        continue;
                    }

                    string inboundLink =
                        "/api/customers/" + KundenAnlage.Trim() +
                        "/targets/" + targetType + "/" + neuerCode +
                        "/inbound-trunk-numbers";

                    try
                    {
                        WiederherstellenInboundTrunk(alterCode, inboundLink, targetType);
                    }
                    catch (Exception exInbound)
                    {
                        Console.WriteLine("[FEHLER] Inbound-Ergänzung " + name + ": " + exInbound.Message);
                        fehler++;
                    }

                    // Only extensions and fax get the preferred outbound trunk. Only extensions
                    // get their devices restored.
                    if (kategorie == "Nebenstellen")
                    {
                        try
                        {
                            // Inside this helper, PUT failures are caught by ApiPutOnlySafe and
                            // logged there. This catch only sees failures such as a file that
                            // cannot be read or parsed.
                            WiederherstellenPreferredOutboundTrunk(alterCode, neuerCode, targetType);
                        }
                        catch (Exception exOut)
                        {
                            Console.WriteLine("[FEHLER] preferredOutboundTrunk Nebenstelle " + name + ": " + exOut.Message);
                            fehler++;
                        }

                        try
                        {
                            WiederherstellenDevices(neuerCode);
                        }
                        catch (Exception exD)
                        {
                            Console.WriteLine("[FEHLER] Geräte-Ergänzung " + name + ": " + exD.Message);
                            fehler++;
                        }
                    }
                    else if (kategorie == "fax")
                    {
                        try
                        {
                            WiederherstellenPreferredOutboundTrunk(alterCode, neuerCode, targetType);
                        }
                        catch (Exception exOut)
                        {
                            Console.WriteLine("[FEHLER] preferredOutboundTrunk Fax " + name + ": " + exOut.Message);
                            fehler++;
                        }
                    }

                    erfolgreich++;
                    Console.WriteLine("[OK] Ergänzung abgeschlossen: " + kategorie + " / " + name);
                }
                catch (Exception ex)
                {
                    fehler++;
                    Console.WriteLine("[FEHLER] Ergänzungsmodus " + kategorie + " / " + name + ": " + ex.Message);
                }
            }

            MessageBox.Show(
                $"Ergänzungsmodus abgeschlossen.\r\n\r\nErfolgreich: {erfolgreich}\r\nÜbersprungen: {unveraendert}\r\nFehler: {fehler}",
                "Ergänzungsmodus",
                MessageBoxButtons.OK,
                fehler > 0 ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
        }

        /// <summary>
        /// Finds a target of the given type whose name or displayName matches case-insensitively
        /// and returns its number. It prefers serviceNumber, then extensionNumber, then the last
        /// segment of href. For example, an href of "/api/customers/k/targets/group-services/123/"
        /// yields "123". It returns "" when nothing matches or any request fails.
        /// </summary>
        private string FindeTargetServiceNumber(string targetType, string name)
        {
            try
            {
                int offset = 0;
                int pageSize = 100;

                while (true)
                {
                    URLerweiterung =
                        "/api/customers/" + KundenAnlage.Trim() +
                        "/targets/" + targetType +
                        "?_offset=" + offset +
                        "&_pagesize=" + pageSize;

                    // Uses a local offset and page size of 100 but still writes the shared
                    // URLerweiterung, so callers cannot rely on that field keeping its earlier
                    // value.
                    JObject page = FetchDataFromApi<JObject>();
                    JArray items = page?["items"] as JArray;

                    // An empty or missing page ends the search, even if the reported total would
                    // allow more pages.
                    if (items == null || items.Count == 0)
                        return "";

                    foreach (JObject item in items)
                    {
                        string itemName = GetDataValue(item, "name");
                        string displayName = GetDataValue(item, "displayName");

                        // A matching entry with none of the three identifiers falls through and
                        // the search continues with the next item.
                        if (!string.Equals(itemName, name, StringComparison.OrdinalIgnoreCase) &&
                            !string.Equals(displayName, name, StringComparison.OrdinalIgnoreCase))
                            continue;

                        string serviceNumber = GetDataValue(item, "serviceNumber");
                        if (!string.IsNullOrWhiteSpace(serviceNumber))
                            return serviceNumber;

                        string extensionNumber = GetDataValue(item, "extensionNumber");
                        if (!string.IsNullOrWhiteSpace(extensionNumber))
                            return extensionNumber;

                        string href = item["href"]?.ToString();
                        if (!string.IsNullOrWhiteSpace(href))
                            return href.TrimEnd('/').Split('/').Last();
                    }

                    // If the response has no total, the item count of this page stands in for it.
                    // A page of 40 items then gives 40, and the loop ends after offset 100.
                    int? total = page?["total"]?.Value<int>();
                    int gesamt = total.HasValue ? total.Value : items.Count;

                    offset += pageSize;

                    if (offset >= gesamt)
                        break;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[FEHLER] Ziel suchen " + targetType + "/" + name + ": " + ex.Message);
            }

            return "";
        }

        /// <summary>
        /// Copies the preferred outbound trunk link of an old extension or fax into the new target.
        /// Any other target type returns at once with nothing written.
        /// </summary>
        private void WiederherstellenPreferredOutboundTrunk(string alterCode, string neuerCode, string targetType)
        {
            string prefix;
            switch (targetType)
            {
                case "phone-extensions":
                    prefix = "Nebenstelle";
                    break;
                case "virtual-fax-extensions":
                    prefix = "Fax";
                    break;
                default:
                    return;
            }

            // Searches Tempordner including subfolders and uses the first match only. The file
            // name is built from the prefix and the old code, for example "Fax_42_page_*.txt".
            string quelldatei = Directory.GetFiles(
                Tempordner,
                prefix + "_" + alterCode + "_page_*.txt",
                SearchOption.AllDirectories)
                .FirstOrDefault();

            if (string.IsNullOrWhiteSpace(quelldatei))
            {
                Console.WriteLine("[SKIP] Keine Detaildatei für preferredOutboundTrunk: " + prefix + " " + alterCode);
                return;
            }

            JObject quelle = JObject.Parse(File.ReadAllText(quelldatei));
            JArray links = quelle["links"] as JArray;

            JObject trunkLink = links?.OfType<JObject>().FirstOrDefault(x =>
                string.Equals(x["rel"]?.ToString(), "preferredOutboundTrunk", StringComparison.OrdinalIgnoreCase));

            string href = trunkLink?["href"]?.ToString();

            // A missing link, or the value INHERIT, means there is no explicit trunk to carry
            // over, so nothing is written.
            if (string.IsNullOrWhiteSpace(href) || string.Equals(href, "INHERIT", StringComparison.OrdinalIgnoreCase))
            {
                Console.WriteLine("[SKIP] Kein preferredOutboundTrunk im Backup: " + prefix + " " + alterCode);
                return;
            }

            // The backed-up href still points at the old customer, so it is rewritten before being
            // sent.
            href = ReplaceCustomerInHref(href);

            JObject body = new JObject
            {
                ["links"] = new JArray
                {
                    new JObject
                    {
                        ["rel"] = "preferredOutboundTrunk",
                        ["href"] = href
                    }
                }
            };

            string link = "/api/customers/" + KundenAnlage.Trim() + "/targets/" + targetType + "/" + neuerCode;
            // The body contains only the links array, so this PUT sends no other data fields. A
            // failure is logged, not thrown.
            ApiPutOnlySafe(link, body.ToString(Formatting.None));
        }

        /// <summary>
        /// Restores each checked conference. The steps run in a fixed order: load the backup
        /// object, optionally delete an existing conference of the same name, create a new one, set
        /// its detail fields, then add inbound trunk numbers. Only a missing backup, a failed
        /// create or an exception counts as an error.
        /// </summary>
        private void TelefonkonferenzenWiederherstellen()
        {
            if (listView2.CheckedItems.Count == 0)
            {
                MessageBox.Show("Bitte mindestens eine Telefonkonferenz auswählen.", "Telefonkonferenz", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int erfolgreich = 0;
            int fehler = 0;

            foreach (ListViewItem item in listView2.CheckedItems)
            {
                // SubItems[0] always exists for a ListViewItem because it is the item's own text,
                // so no count check is needed here.
                string alterCode = item.SubItems[0].Text.Trim();
                string name = item.SubItems.Count > 1 ? item.SubItems[1].Text.Trim() : "";

                try
                {
                    JObject detail = LadeTelefonkonferenzDetail(alterCode, name);

                    if (detail == null)
                    {
                        Console.WriteLine("[FEHLER] Telko-Detaildatei fehlt: " + alterCode + " / " + name);
                        fehler++;
                        continue;
                    }

                    string existing = FindeTargetServiceNumber("conference-services", name);

                    if (!string.IsNullOrWhiteSpace(existing))
                    {
                        var ergebnis = MessageBox.Show(
                            "Die Telefonkonferenz '" + name + "' existiert bereits. Soll sie ersetzt werden?",
                            "Telefonkonferenz existiert",
                            MessageBoxButtons.YesNo,
                            MessageBoxIcon.Warning);

                        // Declining keeps the existing conference and skips this entry without
                        // counting it.
                        if (ergebnis != DialogResult.Yes)
                            continue;

                        // The result of the delete is ignored, so creation is attempted even if
                        // the delete failed.
                        ApiDeleteOnlySafe("/api/customers/" + KundenAnlage.Trim() + "/targets/conference-services/" + existing);
                    }

                    string neuerCode = TelefonkonferenzAnlegen(detail, name);

                    if (string.IsNullOrWhiteSpace(neuerCode))
                    {
                        Console.WriteLine("[FEHLER] Telefonkonferenz konnte nicht angelegt werden: " + name);
                        fehler++;
                        continue;
                    }

                    // The detail fields are set only after creation, because the create body
                    // carries just the display name and extension number.
                    TelefonkonferenzDetailsSetzen(neuerCode, detail);

                    try
                    {
                        string inboundLink =
                            "/api/customers/" + KundenAnlage.Trim() +
                            "/targets/conference-services/" + neuerCode +
                            "/inbound-trunk-numbers";

                        // A failure here is only a warning and does not change the counters.
                        WiederherstellenInboundTrunk(alterCode, inboundLink, "conference-services");
                    }
                    catch (Exception exIn)
                    {
                        Console.WriteLine("[WARNUNG] Telko-Inbound nicht gesetzt: " + name + ": " + exIn.Message);
                    }

                    erfolgreich++;
                    Console.WriteLine("[OK] Telefonkonferenz wiederhergestellt: " + name + " -> " + neuerCode);
                }
                catch (Exception ex)
                {
                    fehler++;
                    Console.WriteLine("[FEHLER] Telefonkonferenz " + name + ": " + ex.Message);
                    log.LogFehler("Telefonkonferenz", "Fehler beim Wiederherstellen von " + name, ex);
                }
            }

            MessageBox.Show(
                $"Telefonkonferenzen abgeschlossen.\r\n\r\nErfolgreich: {erfolgreich}\r\nFehler: {fehler}",
                "Telefonkonferenz",
                MessageBoxButtons.OK,
                fehler > 0 ? MessageBoxIcon.Warning : MessageBoxIcon.Information);
        }

        /// <summary>
        /// Returns the backup object of a conference. It prefers a dedicated detail file and
        /// otherwise uses the matching entry from an overview page. If neither exists it returns
        /// null.
        /// </summary>
        private JObject LadeTelefonkonferenzDetail(string alterServiceCode, string fallbackName)
        {
            string detailDatei = Directory.GetFiles(
                    Tempordner,
                    "Telefonkonferenz_" + alterServiceCode + "_page_*.txt",
                    SearchOption.AllDirectories)
                .FirstOrDefault();

            if (!string.IsNullOrWhiteSpace(detailDatei))
            {
                Console.WriteLine("[OK] Telko-Detaildatei: " + Path.GetFileName(detailDatei));
                return JObject.Parse(File.ReadAllText(detailDatei));
            }

            // Fallback: Originalobjekt aus der Übersichtsdatei nehmen.
            string[] uebersichten = Directory.GetFiles(
                Tempordner,
                "Telefonkonferenzen_*.txt",
                SearchOption.AllDirectories);

            foreach (string datei in uebersichten)
            {
                JObject seite = JObject.Parse(File.ReadAllText(datei));
                JArray items = seite["items"] as JArray;
                if (items == null) continue;

                // An entry matches on the old code in any of three places (last href segment,
                // serviceNumber or extensionNumber), or on the name, compared case-insensitively.
                // The first matching entry across all overview files is returned.
                foreach (JObject item in items)
                {
                    string hrefService = (item["href"]?.ToString() ?? "").TrimEnd('/').Split('/').LastOrDefault() ?? "";
                    string serviceNo = GetDataValue(item, "serviceNumber");
                    string extNo = GetDataValue(item, "extensionNumber");
                    string name = GetDataValue(item, "name");

                    if (hrefService == alterServiceCode ||
                        serviceNo == alterServiceCode ||
                        extNo == alterServiceCode ||
                        string.Equals(name, fallbackName, StringComparison.OrdinalIgnoreCase))
                    {
                        Console.WriteLine("[WARNUNG] Telko nur aus Übersicht geladen: " + name);
                        return item;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Creates an empty conference from the backup and returns its new number. The name falls
        /// back to the list entry's name, and displayName falls back to the name. Only displayName
        /// and, if present, extensionNumber are sent.
        /// </summary>
        private string TelefonkonferenzAnlegen(JObject detail, string fallbackName)
        {
            string name = GetDataValue(detail, "name");
            string displayName = GetDataValue(detail, "displayName");
            string ext = GetDataValue(detail, "extensionNumber");

            if (string.IsNullOrWhiteSpace(name))
                name = fallbackName;

            if (string.IsNullOrWhiteSpace(displayName))
                displayName = name;

            JArray data = new JArray
            {
                new JObject
                {
                    ["name"] = "displayName",
                    ["value"] = displayName
                }
            };

            if (!string.IsNullOrWhiteSpace(ext))
            {
                data.Add(new JObject
                {
                    ["name"] = "extensionNumber",
                    ["value"] = ext
                });
            }

            JObject body = new JObject
            {
                ["data"] = data
            };

            string link = "/api/customers/" + KundenAnlage.Trim() + "/targets/conference-services";
            // ApiPostOnlySafe returns "" on failure, so a failed POST also leads to the name
            // lookup below.
            string resp = ApiPostOnlySafe(link, body.ToString(Formatting.None));

            string neuerServiceCode = ExtractServiceNumberFromResponse(resp);

            if (string.IsNullOrWhiteSpace(neuerServiceCode))
            {
                // Falls die Antwort keine Servicenummer liefert: neu suchen.
                System.Threading.Thread.Sleep(1200);
                // The lookup matches name or displayName, and displayName was defaulted to the
                // name above, so a conference created without its own displayName can still be
                // found this way.
                neuerServiceCode = FindeTargetServiceNumber("conference-services", name);
            }

            return neuerServiceCode;
        }

        /// <summary>
        /// Copies only the 13 listed settings from the backup into the new conference. All other
        /// data fields of the backup are left out of the request.
        /// </summary>
        private void TelefonkonferenzDetailsSetzen(string neuerCode, JObject detail)
        {
            string[] felder = new string[]
            {
                "adminPIN",
                "userPIN",
                "language",
                "musicIfSingleUser",
                "userSignalJoinLeave",
                "userAnnounceJoinsLeaves",
                "userAnnounceUserCount",
                "permanentlyMute",
                "adminSignalJoinLeave",
                "adminAnnounceJoinsLeaves",
                "adminAnnounceUserCount",
                "closeAtExit",
                "lockUntilEntry"
            };

            // An overview entry or a backup without a data array leaves the new conference with
            // its default settings.
            JArray quell = detail["data"] as JArray;
            if (quell == null)
                return;

            JArray sauber = new JArray();

            foreach (JObject d in quell.OfType<JObject>())
            {
                string name = d["name"]?.ToString();

                if (felder.Contains(name))
                    sauber.Add(d.DeepClone());
            }

            if (sauber.Count == 0)
            {
                Console.WriteLine("[WARNUNG] Keine Telko-Detailfelder im Backup vorhanden.");
                return;
            }

            JObject body = new JObject
            {
                ["data"] = sauber
            };

            string link = "/api/customers/" + KundenAnlage.Trim() + "/targets/conference-services/" + neuerCode;

            // If the combined PUT fails, each field is sent separately, so one rejected setting
            // does not block the others. Results of the separate PUTs are not checked.
            if (!ApiPutOnlySafe(link, body.ToString(Formatting.None)))
            {
                // Fallback: einzeln setzen
                foreach (JObject d in sauber.OfType<JObject>())
                {
                    JObject einzel = new JObject
                    {
                        ["data"] = new JArray(d.DeepClone())
                    };

                    ApiPutOnlySafe(link, einzel.ToString(Formatting.None));
                }
            }
        }

        /// <summary>
        /// Runs a POST that never throws: it returns the response text, or "" after logging the
        /// error. Like the other OnlySafe helpers, it rewrites the customer in the path first and
        /// leaves that path in URLerweiterung.
        /// </summary>
        private string ApiPostOnlySafe(string link, string json)
        {
            try
            {
                link = ReplaceCustomerInHref(link);
                URLerweiterung = link;
                return ApiPost(URLerweiterung, json);
            }
            catch (Exception ex)
            {
                Console.WriteLine("[POST-FEHLER] " + ApiPfadErmitteln(link) + Environment.NewLine + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns true only if ApiPut completed without an exception. That lets
        /// TelefonkonferenzDetailsSetzen decide whether to fall back to single-field writes.
        /// </summary>
        private bool ApiPutOnlySafe(string link, string json)
        {
            try
            {
                link = ReplaceCustomerInHref(link);
                URLerweiterung = link;
                ApiPut(URLerweiterung, json);
                Console.WriteLine("[OK] PUT: " + ApiPfadErmitteln(link));
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[PUT-FEHLER] " + ApiPfadErmitteln(link) + Environment.NewLine + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns false instead of throwing when the delete fails. The error is written to the
        /// console only, not to the log.
        /// </summary>
        private bool ApiDeleteOnlySafe(string link)
        {
            try
            {
                link = ReplaceCustomerInHref(link);
                URLerweiterung = link;
                ApiDelete(URLerweiterung);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[DELETE-FEHLER] " + ApiPfadErmitteln(link) + Environment.NewLine + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Builds an error text from the exception message plus the server's response body, read as
        /// UTF-8. Without a response, or if reading it fails, only the message is returned.
        /// </summary>
        private string LeseWebExceptionAntwort(WebException ex)
        {
            try
            {
                if (ex.Response == null)
                    return ex.Message;

                using (Stream stream = ex.Response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream ?? Stream.Null, Encoding.UTF8))
                {
                    return ex.Message + Environment.NewLine + reader.ReadToEnd();
                }
            }
            catch
            {
                return ex.Message;
            }
        }

        /// <summary>
        /// Standard form disposal: the component container is released only when disposing managed
        /// resources, and the base class always runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
    }
}
