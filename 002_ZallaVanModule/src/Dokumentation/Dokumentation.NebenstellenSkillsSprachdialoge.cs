/*
 * Builds PDF documentation of a customer's phone extensions, skill services and voice dialogues
 * from the provisioning API. Each reader first lists items into a list view, then walks that list
 * one entry at a time. For each entry it fetches details into shared form fields such as
 * URLerweiterung, inboundtrunk and timeoutdelay, then hands them to a writer that fills a
 * template's form fields. Because those fields are shared, each item is read and written before
 * the next one starts, and per-item values are reset at the start of each read. The listing must
 * run before the detail pass, since the detail loops and the overview PDFs read only the list
 * views.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iText.Kernel.Pdf;
using iText.Forms;
using ZallaVan.Klaase;


namespace ZallaVan.Module.Dokumentation
{
    public partial class Dokumentation : System.Windows.Forms.Form
    {
        #region Nebenstellen

        // Settings of an extension shown on its page. The template has one field for each name.
        private static readonly string[] nebenstellenoptionen = { "language", "clirEnabled", "costCenter", "dialPrefix", "recordingMode",
            "callWaitingIndication", "intercomEnabled", "accessCentralPhoneBook", "phoneBookHide", "autodialTimeout", "numberguessingLength",
            "timeoutAfterSipTransfer", "ccbs", "ncontrolEnabled", "replicateAgent", "abandonOtherSoftphones", "clickToDialState",
            "nMeeting", "nhospitalityRoom", "authorizeExternalByPin", "mediaGatewayEmergencyDialplanPriority" };

        /// <summary>
        /// Raw settings of the extension being read, keyed by the API field name. Cleared for each
        /// extension, and only the names in nebenstellenoptionen are copied to the PDF.
        /// </summary>
        private Dictionary<string, string> nebenstellenwerte = new Dictionary<string, string>();
        /// <summary>
        /// Device lines of the current extension, one "type (id)" per line, built in
        /// nebenstelleauslesen.
        /// </summary>
        public string nebenstellengeraete { get; set; }

        /// <summary>
        /// Lists the phone extensions into Nebenstellenlistview (number, name), then reads each
        /// extension's settings, inbound and outbound numbers and devices and writes its PDF and
        /// the overview. An error ends the loop with a message.
        /// </summary>
        public void Nebenstellenauslesen()
        {
            try
            {
                // FetchDataFromApi takes no path argument, so every call here is preceded by
                // setting URLerweiterung to the request path and query. The large page size
                // requests the whole list in one page.
                URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/phone-extensions?_offset=0&_pagesize=150000";
                Klasse1Datum.Rootobject liste = FetchDataFromApi<Klasse1Datum.Rootobject>();
                foreach (Klasse1Datum.Item item in liste.items)
                {
                    // Reset per item, so an item without extensionNumber or displayName shows an
                    // empty cell instead of the previous item's value.
                    NebenstellenNummer = "";
                    NebenstellenName = "";
                    foreach (Klasse1Datum.Datum datum in item.data)
                    {
                        if (datum.name == "extensionNumber")
                        {
                            NebenstellenNummer = datum.value;
                        }
                        if (datum.name == "displayName")
                        {
                            NebenstellenName = datum.value;
                        }
                    }
                    // Column 0 is the number and column 1 the name. The detail loop and the
                    // overview PDF read these same indexes.
                    Nebenstellenlistview.Items.Add(new ListViewItem(new[] { NebenstellenNummer, NebenstellenName }));
                }

                // The list is complete before any PDF is written, so every overview write sees all
                // extensions.
                ShowProgress("Nebenstellen werden ausgelesen...", Nebenstellenlistview.Items.Count);
                for (int i = 0; i < Nebenstellenlistview.Items.Count; i++)
                {
                    arbeitendenebenstelle = Nebenstellenlistview.Items[i].SubItems[0].Text.Trim();
                    // i + 1 makes the progress run from 1 to Count.
                    UpdateProgress(i + 1, $"Verarbeite Nebenstelle: {Nebenstellenlistview.Items[i].SubItems[1].Text} (Nummer: {arbeitendenebenstelle})");
                    nebenstelleauslesen(arbeitendenebenstelle);
                }
                HideProgress();
            }
            catch (Exception ex)
            {
                // Also hidden here, because an exception skips the HideProgress above. The
                // remaining extensions are then not read.
                HideProgress();
                MessageBox.Show(ex.Message + " (Nebenstellen)");
            }
        }

        /// <summary>
        /// Reads one extension and its linked inbound numbers, outbound numbers and devices, then
        /// writes its PDF. Everything is cleared first, so a missing link leaves its field empty.
        /// </summary>
        public void nebenstelleauslesen(string nr)
        {
            // Clearing first keeps the previous extension's values out of this one's PDF when a
            // field or link is absent.
            nebenstellenwerte.Clear();
            arbeitname = "";
            inboundtrunk = "";
            inboundext = "";
            outboundtrunk = "";
            outboundextension = "";
            nebenstellengeraete = "";

            URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/phone-extensions/" + nr + "?_offset=0&_pagesize=150000";
            Klasse2.Rootobject nebenstelle = FetchDataFromApi<Klasse2.Rootobject>();
            foreach (Klasse2.Datum datum in nebenstelle.data)
            {
                if (datum.name == "displayName")
                {
                    arbeitname = datum.value;
                }
                // The indexer overwrites, so a repeated name keeps its last value instead of
                // throwing.
                nebenstellenwerte[datum.name] = datum.value;
            }

            foreach (Klasse2.Link link in nebenstelle.links)
            {
                if (link.rel == "inboundTrunkNumbers")
                {
                    // inboundtrunk and inboundext are taken from the shared fields after this
                    // call, for the PDF.
                    inboundfax(link.href.Trim());
                }
                if (link.rel == "outboundTrunkNumbers")
                {
                    // outboundTrunkNumbers takes no argument, so the href reaches it through this
                    // shared field and must be set first.
                    outboundTrunkNumberslink = link.href.Trim();
                    outboundTrunkNumbers();
                }
                if (link.rel == "devices")
                {
                    // One line per device: type and id.
                    URLerweiterung = link.href.Trim() + "?_offset=0&_pagesize=150000";
                    Klasse1Datum.Rootobject geraeteliste = FetchDataFromApi<Klasse1Datum.Rootobject>();
                    foreach (Klasse1Datum.Item item in geraeteliste.items)
                    {
                        string id = item.data.FirstOrDefault(d => d.name == "deviceId")?.value;
                        string typ = item.data.FirstOrDefault(d => d.name == "deviceType")?.value;
                        // Trim drops the leading line break of the first device. Example: devices
                        // SIP/7 then DECT/9 give "SIP (7)" and then "SIP (7)" and "DECT (9)" on
                        // two lines. A missing id or type concatenates as empty, as in "SIP ()".
                        nebenstellengeraete = (nebenstellengeraete + Environment.NewLine + typ + " (" + id + ")").Trim();
                    }
                }
            }

            // Runs once per extension, after all links are read, so the PDF sees the final values.
            pdferstellennebenstelle(nr);
        }

        /// <summary>
        /// Fills Nebenstelle.pdf for one extension and rewrites the overview from
        /// Nebenstellenlistview. Field names end in "_" plus the extension number.
        /// </summary>
        public void pdferstellennebenstelle(string nr)
        {
            try
            {
                // Both templates are read from the working directory. If either is missing,
                // nothing is written for this extension.
                if (!File.Exists("Nebenstelle.pdf") || !File.Exists("nebenstellenuebersicht.pdf"))
                {
                    MessageBox.Show("Eine der benötigten PDF-Dateien wurde nicht gefunden.");
                    return;
                }

                string directory = Path.Combine("PDF", "Nebenstellen", KundenAnlage);
                // CreateDirectory does nothing when the folder already exists, so it can run for
                // every extension.
                Directory.CreateDirectory(directory);

                using (PdfReader reader = new PdfReader("Nebenstelle.pdf"))
                using (PdfWriter writer = new PdfWriter(Path.Combine(directory, $"Nebenstelle_{nr}.pdf")))
                using (PdfDocument pdfDoc = new PdfDocument(reader, writer))
                {
                    // Passing true makes iText create an empty form when the template has none.
                    PdfAcroForm form = PdfAcroForm.GetAcroForm(pdfDoc, true);
                    if (form != null)
                    {
                        SetFieldWithRename(form, "Nebenstelle", nr, nr);
                        SetFieldWithRename(form, "Name", arbeitname, nr);
                        SetFieldWithRename(form, "Rufnummern", inboundtrunk, nr);
                        SetFieldWithRename(form, "Durchwahlen", inboundext, nr);
                        SetFieldWithRename(form, "AusgehendeRufnummern", outboundtrunk, nr);
                        SetFieldWithRename(form, "Geraete", nebenstellengeraete, nr);
                        foreach (string option in nebenstellenoptionen)
                        {
                            // An option missing from the API leaves wert null, and that null is
                            // passed on unchanged.
                            nebenstellenwerte.TryGetValue(option, out string wert);
                            SetFieldWithRename(form, option, wert, nr);
                        }
                    }
                }

                // The overview is rewritten to the same file for every extension. Since the list
                // view is filled beforehand, each write has the same list and the last one
                // remains.
                using (PdfReader readerOverview = new PdfReader("nebenstellenuebersicht.pdf"))
                using (PdfWriter writerOverview = new PdfWriter(Path.Combine(directory, "Nebenstellenuebersicht.pdf")))
                using (PdfDocument pdfDocOverview = new PdfDocument(readerOverview, writerOverview))
                {
                    PdfAcroForm formOverview = PdfAcroForm.GetAcroForm(pdfDocOverview, true);
                    if (formOverview != null)
                    {
                        string names = "", numbers = "";
                        foreach (ListViewItem item in Nebenstellenlistview.Items)
                        {
                            names += item.SubItems[1].Text + Environment.NewLine;
                            numbers += item.SubItems[0].Text + Environment.NewLine;
                        }

                        // Names and numbers are built in the same order, so line n of Text16
                        // belongs to line n of Text17. Trim removes the final line break.
                        SetFieldWithRename(formOverview, "Text16", names.Trim(), nr);
                        SetFieldWithRename(formOverview, "Text17", numbers.Trim(), nr);
                        SetFieldWithRename(formOverview, "Text27", "Nebenstellen", nr);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " (Nebenstellen)");
            }
        }

        #endregion

        #region Skills und Sprachdialoge

        /// <summary>
        /// Lists the services of one kind ("skill-services", "ivr-services") into the list view:
        /// name, extension (else the service code), type and service number.
        /// </summary>
        public void dienste(string art, ListView liste)
        {
            // Cleared before the fetch, so rows from an earlier run never mix with the new ones.
            liste.Items.Clear();
            try
            {
                URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/" + art + "?_offset=0&_pagesize=150000";
                Klasse1Datum.Rootobject daten = FetchDataFromApi<Klasse1Datum.Rootobject>();
                foreach (Klasse1Datum.Item item in daten.items)
                {
                    // A missing field and a null value both become "", and surrounding spaces are
                    // dropped.
                    string wert(string feld) => item.data.FirstOrDefault(d => d.name == feld)?.value?.Trim() ?? "";
                    string nebenstelle = wert("extensionNumber");
                    // Example: a service without extensionNumber but with serviceCode 55 shows 55
                    // in the second column.
                    if (nebenstelle == "")
                    {
                        nebenstelle = wert("serviceCode");
                    }
                    // The column order is name, extension, type, number. wartefunktionskill and
                    // sprachendaten rely on it, taking the code from index 3 and the extension
                    // from index 1.
                    liste.Items.Add(new ListViewItem(new[] { wert("name"), nebenstelle, wert("type"), wert("serviceNumber") }));
                }
            }
            catch
            {

            }
        }

        public void Skill()
        {
            dienste("skill-services", listView9);
        }

        public void sprach()
        {
            dienste("ivr-services", listView10);
        }

        /// <summary>
        /// Name (or displayName) of the target an href points to; the last path segment when the
        /// target has neither.
        /// </summary>
        public string zielname(string href)
        {
            // zielname overwrites URLerweiterung, so a caller must set it again before its own
            // next fetch.
            URLerweiterung = href.Trim();
            Klasse2.Rootobject ziel = FetchDataFromApi<Klasse2.Rootobject>();
            // name is preferred over displayName. A null response or data list also falls through
            // to the fallback.
            string name = ziel?.data?.FirstOrDefault(d => d.name == "name")?.value ?? ziel?.data?.FirstOrDefault(d => d.name == "displayName")?.value;
            // Example: a target at .../announcements/12 without either field returns "12". The
            // split uses the untrimmed href.
            return name ?? href.Split('/').Last();
        }

        /// <summary>
        /// Reads the timeout of a service (delay and the name of the destination on timeout) into
        /// timeoutdelay and destinationontimeout2.
        /// </summary>
        public void diensttimeout(string art, string code)
        {
            // Reset so that a service without timeout data does not keep the previous service's
            // values.
            timeoutdelay = "";
            destinationontimeout2 = "";
            URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/" + art + "/" + code + "/timeout";
            Klasse2.Rootobject daten = FetchDataFromApi<Klasse2.Rootobject>();
            timeoutdelay = daten.data.FirstOrDefault(d => d.name == "timeoutDelay")?.value ?? "";
            // With several such links the last one wins. With none, the destination stays empty.
            foreach (Klasse2.Link link in daten.links.Where(l => l.rel == "destinationOnTimeout"))
            {
                destinationontimeout2 = zielname(link.href);
            }
        }

        /// <summary>
        /// For every skill in listView9, reads its settings, members, timeout and inbound numbers
        /// as wartefunktion does for queues, and writes one PDF per skill plus the overview.
        /// </summary>
        public void wartefunktionskill()
        {
            try
            {
                ShowProgress("Skills werden ausgelesen...", listView9.Items.Count);

                for (int index = 0; index < listView9.Items.Count; index++)
                {
                    // The service number in column 3 identifies the skill in every request below.
                    string code = listView9.Items[index].SubItems[3].Text.Trim();
                    wartename = listView9.Items[index].SubItems[0].Text.Trim();
                    wartenebenstelle = listView9.Items[index].SubItems[1].Text.Trim();
                    UpdateProgress(index + 1, $"Verarbeite Skill: {wartename} (Code: {code})");

                    URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/skill-services/" + code + "?_offset=0&_pagesize=150000";
                    Klasse2.Rootobject skill = FetchDataFromApi<Klasse2.Rootobject>();
                    // Local helper that reads one field of this skill, trimmed, or "" when absent.
                    string wert(string feld) => skill.data.FirstOrDefault(d => d.name == feld)?.value?.Trim() ?? "";
                    warteselectionStrategy = wert("selectionStrategy");
                    wartememberTimeout = wert("memberTimeout");
                    wartememberWrapUpTime = wert("memberWrapUpTime");

                    // Members, one line each in both columns.
                    gesamtdisplay = "";
                    gesamtexten = "";
                    URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/skill-services/" + code + "/members?_offset=0&_pagesize=150000";
                    Klasse1Datum.Rootobject mitglieder = FetchDataFromApi<Klasse1Datum.Rootobject>();
                    foreach (Klasse1Datum.Item item in mitglieder.items)
                    {
                        // Same pattern as the device list: Trim removes the leading line break,
                        // and a missing value adds only a line break.
                        gesamtdisplay = (gesamtdisplay + Environment.NewLine + item.data.FirstOrDefault(d => d.name == "displayName")?.value).Trim();
                        gesamtexten = (gesamtexten + Environment.NewLine + item.data.FirstOrDefault(d => d.name == "extensionNumber")?.value).Trim();
                    }

                    // Fills timeoutdelay and destinationontimeout2, which the dictionary below
                    // reads.
                    diensttimeout("skill-services", code);
                    // The inbound numbers path is built here instead of taken from a link.
                    // inboundtrunk and inboundext are read after this call.
                    inboundfax("/api/customers/" + KundenAnlage + "/targets/skill-services/" + code + "/inbound-trunk-numbers?_offset=0&_pagesize=150000");

                    // Skill.pdf is the template. With the default columns, the overview lists the
                    // names and extensions from listView9.
                    pdferstellendienst("Skill", code, listView9, "Skills", new Dictionary<string, string>
                    {
                        { "Name", wartename },
                        { "Nebenstelle", wartenebenstelle },
                        { "Rufnummern", inboundtrunk },
                        { "Durchwahlen", inboundext },
                        { "Mitglieder", gesamtdisplay },
                        { "MitgliederNebenstellen", gesamtexten },
                        { "Strategie", warteselectionStrategy },
                        { "Klingelzeit", wartememberTimeout },
                        { "Nachbearbeitungszeit", wartememberWrapUpTime },
                        { "Timeout", timeoutdelay },
                        { "ZielTimeout", destinationontimeout2 },
                    });
                }
                HideProgress();
            }
            catch
            {
                // Any exception ends the loop without a message, and only the progress display is
                // closed.
                HideProgress();
            }
        }

        /// <summary>
        /// For every voice dialogue in listView10, reads its announcement, key assignments, timeout
        /// and inbound numbers and writes one PDF per dialogue plus the overview.
        /// </summary>
        public void sprachendaten()
        {
            try
            {
                ShowProgress("Sprachdialoge werden ausgelesen...", listView10.Items.Count);

                for (int index = 0; index < listView10.Items.Count; index++)
                {
                    string code = listView10.Items[index].SubItems[3].Text.Trim();
                    string sprachname = listView10.Items[index].SubItems[0].Text.Trim();
                    UpdateProgress(index + 1, $"Verarbeite Sprachdialog: {sprachname} (Code: {code})");

                    URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/ivr-services/" + code + "?_offset=0&_pagesize=150000";
                    Klasse2.Rootobject ivr = FetchDataFromApi<Klasse2.Rootobject>();
                    string ansage = "";
                    // The announcement target's name takes a separate request. With several links
                    // the last one wins.
                    foreach (Klasse2.Link link in ivr.links.Where(l => l.rel == "announcement"))
                    {
                        ansage = zielname(link.href);
                    }

                    // One line per key: "1: <Ziel>".
                    string tasten = "";
                    URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/ivr-services/" + code + "/key-assignments?_offset=0&_pagesize=150000";
                    Klasse1Datum.Rootobject belegung = FetchDataFromApi<Klasse1Datum.Rootobject>();
                    foreach (Klasse1Datum.Item item in belegung.items)
                    {
                        string taste = item.data.FirstOrDefault(d => d.name == "key")?.value;
                        foreach (Klasse1Datum.Link link in item.links.Where(l => l.rel == "destination"))
                        {
                            // Each destination costs one extra request through zielname. Example:
                            // key 1 to "Vertrieb" and key 2 to "Support" give "1: Vertrieb" and
                            // "2: Support" on separate lines.
                            tasten = (tasten + Environment.NewLine + taste + ": " + zielname(link.href)).Trim();
                        }
                    }

                    // Called after the key loop, because zielname and diensttimeout both overwrite
                    // URLerweiterung.
                    diensttimeout("ivr-services", code);
                    inboundfax("/api/customers/" + KundenAnlage + "/targets/ivr-services/" + code + "/inbound-trunk-numbers?_offset=0&_pagesize=150000");

                    pdferstellendienst("Sprachdialog", code, listView10, "Sprachdialoge", new Dictionary<string, string>
                    {
                        { "Name", sprachname },
                        { "Nebenstelle", listView10.Items[index].SubItems[1].Text.Trim() },
                        { "Rufnummern", inboundtrunk },
                        { "Durchwahlen", inboundext },
                        { "Ansage", ansage },
                        { "Tasten", tasten },
                        { "Timeout", timeoutdelay },
                        { "ZielTimeout", destinationontimeout2 },
                    });
                }
                HideProgress();
            }
            catch
            {
                // As for skills, an exception ends the loop silently after closing the progress
                // display.
                HideProgress();
            }
        }

        /// <summary>
        /// Fills &lt;vorlage&gt;.pdf with the given fields for one service, written to
        /// PDF\&lt;vorlage&gt;\&lt;customer&gt;\&lt;vorlage&gt;_&lt;code&gt;.pdf, and rewrites the overview from the
        /// list view's name and number columns. Field names end in "_" plus the code.
        /// </summary>
        public void pdferstellendienst(string vorlage, string code, ListView liste, string titel, Dictionary<string, string> felder,
            int spalteName = 0, int spalteNummer = 1)
        {
            try
            {
                // The per-service template is <vorlage>.pdf, while the overview always uses
                // nebenstellenuebersicht.pdf as its template.
                if (!File.Exists(vorlage + ".pdf") || !File.Exists("nebenstellenuebersicht.pdf"))
                {
                    MessageBox.Show("Eine der benötigten PDF-Dateien wurde nicht gefunden.");
                    return;
                }

                string directory = Path.Combine("PDF", vorlage, KundenAnlage);
                Directory.CreateDirectory(directory);

                using (PdfReader reader = new PdfReader(vorlage + ".pdf"))
                using (PdfWriter writer = new PdfWriter(Path.Combine(directory, vorlage + "_" + code + ".pdf")))
                using (PdfDocument pdfDoc = new PdfDocument(reader, writer))
                {
                    PdfAcroForm form = PdfAcroForm.GetAcroForm(pdfDoc, true);
                    if (form != null)
                    {
                        foreach (KeyValuePair<string, string> feld in felder)
                        {
                            // Every entry is written with the code as suffix, so the dictionary
                            // keys must match the template's field names.
                            SetFieldWithRename(form, feld.Key, feld.Value, code);
                        }
                    }
                }

                // Rewritten for each service. Every write sees the same fully listed view, and the
                // output name is vorlage plus "uebersicht".
                using (PdfReader readerOverview = new PdfReader("nebenstellenuebersicht.pdf"))
                using (PdfWriter writerOverview = new PdfWriter(Path.Combine(directory, vorlage + "uebersicht.pdf")))
                using (PdfDocument pdfDocOverview = new PdfDocument(readerOverview, writerOverview))
                {
                    PdfAcroForm formOverview = PdfAcroForm.GetAcroForm(pdfDocOverview, true);
                    if (formOverview != null)
                    {
                        string names = "", numbers = "";
                        foreach (ListViewItem item in liste.Items)
                        {
                            // spalteName and spalteNummer default to the name and extension
                            // columns that dienste fills.
                            names += item.SubItems[spalteName].Text + Environment.NewLine;
                            numbers += item.SubItems[spalteNummer].Text + Environment.NewLine;
                        }

                        SetFieldWithRename(formOverview, "Text16", names.Trim(), code);
                        SetFieldWithRename(formOverview, "Text17", numbers.Trim(), code);
                        // titel labels the overview and also appears in the error message below.
                        SetFieldWithRename(formOverview, "Text27", titel, code);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " (" + titel + ")");
            }
        }

        #endregion
    }
}
