/*
 * Reads fax extensions, conference inbound numbers and queue services of the customer KundenAnlage
 * from the REST API, fills the form's list views and writes filled PDF forms with iText. Every
 * request takes the same steps: build a GET request from a relative path, read the body as UTF-8,
 * pass it through NormalizeJsonForLegacyModels, close the response and deserialize it with
 * Json.NET. Results travel through instance properties, not return values. Link handlers such as
 * inboundfax, outbound and blacklistprofilauslesen write fields that pdferstellenfax reads
 * afterwards, so they must run first. For faxes, faxe fills listView4 and faxdaten then walks its
 * rows; for queues, queue fills listView5 and hands paging to queuemore once the total passes 100.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace ZallaVan.Module.Dokumentation
{

    public partial class Dokumentation : System.Windows.Forms.Form
    {
        /// <summary>
        /// Loads the trunk numbers behind a conference's inbound link and keeps them as
        /// newline-joined text in inboundtrunk and inboundext, which pdferstellenkonferenz puts
        /// into Text30 and Text31. link is a path passed as it is to CreateApiGetRequest.
        /// </summary>
        public void inboundkonferenz(string link)
        {
            try
            {
                // Both fields are cleared first so the join below starts empty; without this,
                // numbers of the conference read before would stay in the text.
                this.inboundtrunk = "";
                this.inboundext = "";
                // URLerweiterung is shared by every reader in this class. Each one sets it to its
                // own path just before building the request, so after a call it holds the last
                // path requested.
                URLerweiterung = link;
                HttpWebRequest Request = CreateApiGetRequest(URLerweiterung);
                HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
                Stream ResponseStream = Response.GetResponseStream();
                StreamReader ResponseReader = new StreamReader(ResponseStream, Encoding.UTF8);
                string jsonString = NormalizeJsonForLegacyModels(ResponseReader.ReadToEnd());
                ResponseReader.Close();
                ResponseStream.Close();
                Response.Close();
                ZallaVan.Klaase.klasse4.Rootobject rootobject = JsonConvert.DeserializeObject<ZallaVan.Klaase.klasse4.Rootobject>(jsonString);
                // The loop runs to rootobject.total and indexes items directly, so it expects items to
                // hold at least total entries. Any exception ends the method in the empty catch,
                // and the values gathered up to that point are kept.
                for (int i = 0; i < rootobject.total; i++)
                {
                    // Within an item, each datum named trunkNumber or didExtension adds one line;
                    // other names are ignored.
                    foreach (var datum in rootobject.items[i].data)
                    {
                        if (datum.name == "trunkNumber")
                        {
                            if (inboundtrunk == "")
                            {
                                this.inboundtrunk = datum.value.ToString().Trim();
                            }
                            else
                            {
                                // New values go in front, so the text lists items newest first:
                                // trunk numbers "111", "222" and "333" read in that order end up
                                // as "333", "222", "111" on separate lines.
                                this.inboundtrunk = datum.value.ToString().Trim() + Environment.NewLine + inboundtrunk;

                            }




                        }
                        if (datum.name == "didExtension")
                        {
                            if (inboundext == "")
                            {
                                this.inboundext = datum.value.ToString().Trim();
                            }
                            else
                            {
                                // Same front joining as the trunk numbers, so line k of inboundext
                                // lines up with line k of inboundtrunk only when every item
                                // carries both names.
                                this.inboundext = datum.value.ToString().Trim() + Environment.NewLine + inboundext;

                            }




                        }


                       
                    }

                }





            }
            catch
            {

            }
        }




        /// <summary>
        /// Writes two PDFs for one conference into PDF/Konferenz/&lt;KundenAnlage&gt;.
        /// Konferenz_&lt;code&gt;.pdf comes from the template Telefonkonferenz.pdf and is filled
        /// from the conference properties. Konferenzuebersicht.pdf comes from
        /// nebenstellenuebersicht.pdf and is filled from all rows of listView3. Both templates are
        /// opened by relative path, so they are looked up from the process's current directory. Any
        /// exception is shown in a message box tagged "(Telefonkonferenzen)".
        /// </summary>
        public void pdferstellenkonferenz(string code)
        {
            try
            {
                string sourcePdfPath = "Telefonkonferenz.pdf";
                string sourceOverviewPdfPath = "nebenstellenuebersicht.pdf";

                // Both templates are checked up front, so a missing overview template stops the
                // method before the conference PDF is written, not halfway through.
                if (!System.IO.File.Exists(sourcePdfPath) || !System.IO.File.Exists(sourceOverviewPdfPath))
                {
                    MessageBox.Show("Eine der benötigten PDF-Dateien wurde nicht gefunden.");
                    return;
                }

                string directory = Path.Combine("PDF", "Konferenz", KundenAnlage);
                // CreateDirectory does nothing when the folder already exists, so repeated runs
                // reuse it.
                Directory.CreateDirectory(directory);

                // Only the conference file name depends on code. The overview name is fixed, so
                // each call writes that file again from the current contents of listView3.
                string destinationPdfPath = Path.Combine(directory, $"Konferenz_{code}.pdf");
                string destinationOverviewPdfPath = Path.Combine(directory, "Konferenzuebersicht.pdf");

                // --- Bearbeitung des Konferenz-Formulars ---
                using (iText.Kernel.Pdf.PdfReader reader = new iText.Kernel.Pdf.PdfReader(sourcePdfPath))
                using (iText.Kernel.Pdf.PdfWriter writer = new iText.Kernel.Pdf.PdfWriter(destinationPdfPath))
                using (iText.Kernel.Pdf.PdfDocument pdfDoc = new iText.Kernel.Pdf.PdfDocument(reader, writer))
                {
                    // With true, GetAcroForm creates a form for the document when the template has
                    // none.
                    iText.Forms.PdfAcroForm form = iText.Forms.PdfAcroForm.GetAcroForm(pdfDoc, true);
                    if (form != null)
                    {
                        // Text28 to Text34 take name, extension, the inbound numbers gathered by
                        // inboundkonferenz, language and the two PINs; each call passes the
                        // conference code as the last argument.
                        SetFieldWithRename(form, "Text28", name, code);
                        SetFieldWithRename(form, "Text29", extensionNumber, code);
                        SetFieldWithRename(form, "Text30", inboundtrunk, code);
                        SetFieldWithRename(form, "Text31", inboundext, code);
                        SetFieldWithRename(form, "Text32", language, code);
                        SetFieldWithRename(form, "Text33", userPIN, code);
                        SetFieldWithRename(form, "Text34", adminPIN, code);

                        // Checkbox fields go through SetCheckboxField, which turns the stored flag
                        // strings into the text written into the form.
                        SetCheckboxField(form, "Kontrollkästchen35", userSignalJoinLeave, code);
                        SetCheckboxField(form, "Kontrollkästchen36", userAnnounceUserCount, code);
                        SetCheckboxField(form, "Kontrollkästchen37", userAnnounceJoinsLeaves, code);
                        SetCheckboxField(form, "Kontrollkästchen38", permanentlyMute, code);
                        SetCheckboxField(form, "Kontrollkästchen39", adminSignalJoinLeave, code);
                        SetCheckboxField(form, "Kontrollkästchen40", adminAnnounceUserCount, code);
                        SetCheckboxField(form, "Kontrollkästchen41", lockUntilEntry, code);
                        SetCheckboxField(form, "Kontrollkästchen42", adminAnnounceJoinsLeaves, code);
                        SetCheckboxField(form, "Kontrollkästchen43", closeAtExit, code);
                        SetCheckboxField(form, "Kontrollkästchen44", musicIfSingleUser, code);
                    }
                }

                // --- Bearbeitung des Konferenz-Übersichts‑Formulars ---
                using (iText.Kernel.Pdf.PdfReader readerOverview = new iText.Kernel.Pdf.PdfReader(sourceOverviewPdfPath))
                using (iText.Kernel.Pdf.PdfWriter writerOverview = new iText.Kernel.Pdf.PdfWriter(destinationOverviewPdfPath))
                using (iText.Kernel.Pdf.PdfDocument pdfDocOverview = new iText.Kernel.Pdf.PdfDocument(readerOverview, writerOverview))
                {
                    iText.Forms.PdfAcroForm formOverview = iText.Forms.PdfAcroForm.GetAcroForm(pdfDocOverview, true);
                    if (formOverview != null)
                    {
                        string names = "", numbers = "";
                        // Each row adds its first column to names and its second to numbers, each
                        // followed by a line break. The Trim calls below remove the final break,
                        // so two rows "A" and "B" give "A\nB", not "A\nB\n".
                        foreach (ListViewItem item in listView3.Items)
                        {
                            names += item.SubItems[0].Text + Environment.NewLine;
                            numbers += item.SubItems[1].Text + Environment.NewLine;
                        }

                        SetFieldWithRename(formOverview, "Text16", names.Trim(), code);
                        SetFieldWithRename(formOverview, "Text17", numbers.Trim(), code);
                        // Text27 carries the title shown on the overview.
                        SetFieldWithRename(formOverview, "Text27", "Telefonkonferenzen", code);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " (Telefonkonferenzen)");
            }
        }

        /// <summary>
        /// Maps a stored flag to the text for the form field. Null or empty becomes "Nein";
        /// otherwise the value is lowercased and every "true" in it is replaced by "Ja". For
        /// example, "True" gives "Ja", while "False" gives "false" and "yes" stays "yes", changed
        /// only in case.
        /// </summary>
        private void SetCheckboxField(iText.Forms.PdfAcroForm form, string fieldName, string value, string uniqueSuffix)
        {
            if (string.IsNullOrEmpty(value)) value = "Nein";
            else value = value.ToLower().Replace("true", "Ja");

            SetFieldWithRename(form, fieldName, value, uniqueSuffix);
        }













        /// <summary>
        /// Lists the customer's virtual fax extensions in listView4, one row per item with the
        /// columns name, service number, service code, extension and type. The fax* properties hold
        /// the values between the datum loop and the row. faxdaten later reads columns 0, 2 and 3
        /// back from these rows. A failure shows the message followed by "FAX".
        /// </summary>
        public void faxe()
        {
            try
            {
                // _pagesize=150000 asks for all items in a single page; no further pages are
                // fetched here.
                this.URLerweiterung = "/api/customers/" + this.KundenAnlage + "/targets/virtual-fax-extensions?_offset=0&_pagesize=150000";
                HttpWebRequest Request = this.CreateApiGetRequest(this.URLerweiterung);
                HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
                Stream ResponseStream = Response.GetResponseStream();
                StreamReader ResponseReader = new StreamReader(ResponseStream, Encoding.UTF8);
                string jsonString = NormalizeJsonForLegacyModels(ResponseReader.ReadToEnd());
                ResponseReader.Close();
                ResponseStream.Close();
                Response.Close();
                ZallaVan.Klaase.Klasse1Datum.Rootobject rootobject = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse1Datum.Rootobject>(jsonString);
                int n = 0;
                // The loop takes total as the item count and indexes items by n. An items list
                // shorter than total throws, the catch shows the message, and the rows added so
                // far remain.
                while (n < rootobject.total)
                {
                    // Data are matched by name and trimmed; a name that occurs twice in an item
                    // leaves the later value.
                    foreach (var datum in rootobject.items[n].data)
                    {
                        if (datum.name == "name")
                        {
                            faxname = datum.value.ToString().Trim();
                        }
                        if (datum.name == "serviceNumber")
                        {
                            faxservicenumber = datum.value.ToString().Trim();
                        }
                        if (datum.name == "serviceCode")
                        {
                            faxservicecode = datum.value.ToString().Trim();
                        }
                        if (datum.name == "extensionNumber")
                        {
                            faxexte = datum.value.ToString().Trim();
                        }
                        if (datum.name == "type")
                        {
                            faxtyp = datum.value.ToString().Trim();
                        }


                        


                    }
                    
                    // An item with an empty extension shows its service code in the extension
                    // column, which is the column faxdaten uses as the code for the detail
                    // request.
                    if (faxexte == "")
                    {
                        faxexte = faxservicecode;
                    }
                    listView4.Items.Add(new ListViewItem(new[] { faxname, faxservicenumber, faxservicecode, faxexte,faxtyp}));
                    n++;
                    // The fields are cleared after each row. This way the fallback above tests
                    // the next item's own extension, and no row shows the previous one's values.
                    faxexte = "";
                    faxname = "";
                    faxservicenumber = "";
                    faxservicecode = "";
                    faxtyp = "";
                }

            }
            catch(Exception ex)
            {
                MessageBox.Show(ex.Message + "FAX");
            }
        }



        /// <summary>
        /// For every fax row in listView4, loads the details, resolves the linked trunks, profile
        /// and timezone, then writes one PDF. Progress is shown per fax and hidden on completion or
        /// on any exception; a fax that fails is reported and the next one follows.
        /// </summary>
        public void faxdaten()
        {
            try
            {
                int totalItems = listView4.Items.Count;
                // ShowProgress gets the row count as its total, and UpdateProgress below reports i
                // + 1, so the last row reports exactly that total.
                ShowProgress("Faxe werden ausgelesen...", totalItems);

                for (int i = 0; i < listView4.Items.Count; i++)
                {
                    // The inner try makes each fax independent: an error shows a message ending in
                    // "FAX" and the loop moves on to the next row instead of ending the run.
                    try
                    {
                    // Only these fields are cleared per fax. inboundtrunk, inboundext,
                    // outboundtrunk, outboundext, outbounddisplay, berechtigung, timezonefax and
                    // regionfax are set or cleared only by the link handlers below when the
                    // matching link exists, and otherwise keep what they held before.
                    this.extensionNumber = "";
                   this.displayName = "";
                   this.login = "";
                   this.password = "";
                   this.server = "";
                   this.languagefax = "";
                   this.dialPrefixfax = "";
                   this.t30CalledSubscriberId = "";
                   this.email = "";
                   this.costCenter = "";
                   this.clirEnabled= "";
                   this.customTagline= "";
                   this.deleteAfterSent = "";
                   this.faxtyp="";
                    this.faxname="";
                    this.faxexte="";
                    this.faxservicenumber="";
                    this.faxservicecode="";

                    // Column 3 holds the extension or, from faxe, the service code in its place;
                    // column 2 is a further fallback for an empty extension column. The resulting
                    // code names the detail resource and the output file Fax_<code>.pdf.
                    string code = listView4.Items[i].SubItems[3].Text;
                    this.faxname = listView4.Items[i].SubItems[0].Text;
                    if (string.IsNullOrEmpty(code))
                    {
                        code = listView4.Items[i].SubItems[2].Text;
                    }
                    UpdateProgress(i + 1, "Verarbeite Faxe: " + faxname + " (Code: " + code + ")");

                    URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/virtual-fax-extensions/" + code + "?_offset=0&_pagesize=150000";
                    HttpWebRequest Request = CreateApiGetRequest(URLerweiterung);
                    HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
                    Stream ResponseStream = Response.GetResponseStream();
                    StreamReader ResponseReader = new StreamReader(ResponseStream, Encoding.UTF8);
                    string jsonString = NormalizeJsonForLegacyModels(ResponseReader.ReadToEnd());
                    ResponseReader.Close();
                    ResponseStream.Close();
                    Response.Close();
                    ZallaVan.Klaase.Klasse2.Rootobject rootobject = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse2.Rootobject>(jsonString);
                    // Each datum is matched by name, and a repeated name leaves the later value.
                    // Values are taken untrimmed here, unlike in faxe.
                    foreach (var datum in rootobject.data)
                    {
                        if (datum.name == "extensionNumber")
                        {
                            extensionNumber = datum.value;
                        }
                        if (datum.name == "displayName")
                        {
                            displayName = datum.value;
                        }
                        if (datum.name == "login")
                        {
                            login = datum.value;
                        }
                        if (datum.name == "password")
                        {
                            password = datum.value;
                        }
                        if (datum.name == "server")
                        {
                            server = datum.value;
                        }
                        if (datum.name == "language")
                        {
                            languagefax = datum.value;
                        }
                        if (datum.name == "dialPrefix")
                        {
                            // A dialPrefix datum with an empty or null value is shown as
                            // "Default". If the item has no dialPrefix datum at all, dialPrefixfax
                            // stays "" from the reset above.
                            if (string.IsNullOrEmpty(datum.value))
                            {
                                dialPrefixfax = "Default";
                            }
                            else
                            {
                                dialPrefixfax = datum.value;
                            }
                        }
                        if (datum.name == "t30CalledSubscriberId")
                        {
                            t30CalledSubscriberId = datum.value;
                        }
                        if (datum.name == "email")
                        {
                            email = datum.value;
                        }
                        if (datum.name == "costCenter")
                        {
                            costCenter = datum.value;
                        }


                        if (datum.name == "clirEnabled")
                        {
                            clirEnabled= datum.value;
                        }
                        if (datum.name == "customTagline")
                        {
                            customTagline = datum.value;
                        }
                        if (datum.name == "deleteAfterSent")
                        {
                            deleteAfterSent = datum.value;
                        }

                    }





                    // Links are handled in the order the API returns them, and each known rel
                    // triggers one more request that writes into shared properties. A rel that
                    // appears twice is handled twice, and the later call decides the stored
                    // values.
                    foreach (var link1 in rootobject.links)
                    {
                        if (link1.rel == "inboundTrunkNumbers")
                        {
                            string inbound = link1.href.ToString().Trim();
                            inboundfax(inbound);
                            

                        }

                        if (link1.rel == "preferredOutboundTrunk")
                        {
                            string outbound1 = link1.href.ToString().Trim();
                            outbound(outbound1);

                        }
                        if (link1.rel == "blacklistProfile")
                        {
                            string blacklist = link1.href.ToString().Trim();
                            // A blacklist href of "0" is expanded to the customer path ending in
                            // "/0" before the request; any other href is requested as given.
                            if (blacklist == "0")
                            {
                                blacklist = "/api/customers/" + KundenAnlage + "/0";
                                blacklistprofilauslesen(blacklist);
                            }
                            else
                            {
                                blacklistprofilauslesen(blacklist);
                            }

                        }
                        // outboundTrunkNumbers fills outboundtrunk and outboundext, which
                        // pdferstellenfax writes into Text19 and Text20.
                        if (link1.rel == "outboundTrunkNumbers")
                        {
                            string out2 = link1.href.ToString().Trim();
                            faxoutboundnummern(out2);

                        }
                        if (link1.rel=="timezone")
                        {
                            // An href that starts with "/" is a path whose last segment is
                            // "region.zone". For example, a last segment "Europe.Berlin" gives
                            // region "Europe" and zone "Berlin". A segment without a dot, such as
                            // "UTC", is both region and zone.
                            if (link1.href.Substring(0, 1) == "/")
                            {
                                string[] words = link1.href.Trim().Split('/');
                                string[] tz = words[words.Length - 1].Split('.');
                                timezonefax = tz[tz.Length - 1];
                                regionfax = tz[0];

                            }
                            else
                            {
                                // A value not starting with "/" is used as both region and zone.
                                // Only "inherit", compared case-insensitively, triggers the
                                // customer-wide lookup in Customeroptionsfax, which may overwrite
                                // both.
                                timezonefax = link1.href.Trim();
                                regionfax = link1.href.Trim();
                                if (timezonefax.ToLower() == "inherit")
                                {
                                    Customeroptionsfax();
                                }

                            }
                        }
                        
                    }
                    // The PDF is written only after all links are handled, because pdferstellenfax
                    // reads the fields those handlers set.
                    pdferstellenfax(code);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message + "FAX");
                    }



                }
                // HideProgress runs after the loop, and the outer catch calls it too, so the
                // progress display closes even when the loop itself fails.
                HideProgress();
                
            }
            catch
            {
                HideProgress();

            }
        }
        /// <summary>
        /// Writes Fax_&lt;code&gt;.pdf from fax.pdf and Faxuebersicht.pdf from
        /// nebenstellenuebersicht.pdf into PDF/Fax/&lt;KundenAnlage&gt;, filling fields from
        /// properties set by faxdaten and its link handlers. The values must be loaded before the
        /// call; apart from setting deleteAfterSent to "Nein" when it is empty, the method only
        /// reads state. Any exception is shown with "FAX" appended.
        /// </summary>
        public void pdferstellenfax(string code)
        {
            try
            {
                string sourcePdfPath = "fax.pdf";
                string sourceOverviewPdfPath = "nebenstellenuebersicht.pdf";

                if (!File.Exists(sourcePdfPath) || !File.Exists(sourceOverviewPdfPath))
                {
                    MessageBox.Show("Eine der benötigten PDF-Dateien wurde nicht gefunden.");
                    return;
                }

                // The folder is created on demand; CreateDirectory does nothing when it already
                // exists.
                string directory = Path.Combine("PDF", "Fax", KundenAnlage);
                Directory.CreateDirectory(directory);

                string destinationPdfPath = Path.Combine(directory, $"Fax_{code}.pdf");
                string destinationOverviewPdfPath = Path.Combine(directory, "Faxuebersicht.pdf");

                // --- Bearbeitung des Fax‑Formulars ---
                using (iText.Kernel.Pdf.PdfReader reader = new iText.Kernel.Pdf.PdfReader(sourcePdfPath))
                using (iText.Kernel.Pdf.PdfWriter writer = new iText.Kernel.Pdf.PdfWriter(destinationPdfPath))
                using (iText.Kernel.Pdf.PdfDocument pdfDoc = new iText.Kernel.Pdf.PdfDocument(reader, writer))
                {
                    iText.Forms.PdfAcroForm form = iText.Forms.PdfAcroForm.GetAcroForm(pdfDoc, true);
                    if (form != null)
                    {
                        // Text1 to Text14 take identity, login, server and contact data. Text3 and
                        // Text4 hold the inbound numbers from inboundfax, and Text10 and Text11
                        // hold the region and zone from the timezone link.
                        SetFieldWithRename(form, "Text1", displayName, code);
                        SetFieldWithRename(form, "Text2", extensionNumber, code);
                        SetFieldWithRename(form, "Text3", inboundtrunk, code);
                        SetFieldWithRename(form, "Text4", inboundext, code);
                        SetFieldWithRename(form, "Text5", login, code);
                        SetFieldWithRename(form, "Text6", password, code);
                        SetFieldWithRename(form, "Text7", server, code);
                        SetFieldWithRename(form, "Text8", dialPrefixfax, code);
                        SetFieldWithRename(form, "Text9", languagefax, code);
                        SetFieldWithRename(form, "Text10", regionfax, code);
                        SetFieldWithRename(form, "Text11", timezonefax, code);
                        SetFieldWithRename(form, "Text12", email, code);
                        SetFieldWithRename(form, "Text13", t30CalledSubscriberId, code);
                        SetFieldWithRename(form, "Text14", costCenter, code);

                        // Text15 to Text20 take the outbound display format, the blacklist profile
                        // name, the CLIR flag, the tagline and the outbound trunk numbers from
                        // faxoutboundnummern.
                        SetFieldWithRename(form, "Text15", outbounddisplay, code);
                        SetFieldWithRename(form, "Text16", berechtigung, code);
                        SetFieldWithRename(form, "Text17", clirEnabled, code);
                        SetFieldWithRename(form, "Text18", customTagline, code);
                        SetFieldWithRename(form, "Text19", outboundtrunk, code);
                        SetFieldWithRename(form, "Text20", outboundext, code);
                        // An empty flag is stored back as "Nein" before ToJaNein gets it, so the
                        // property itself changes, not only the printed value.
                        if (string.IsNullOrEmpty(deleteAfterSent))
                        {
                            deleteAfterSent = "Nein";
                        }
                        SetFieldWithRename(form, "Kontrollkästchen21", ToJaNein(deleteAfterSent), code);
                    }
                }

                // --- Bearbeitung des Fax‑Übersichts‑Formulars ---
                using (iText.Kernel.Pdf.PdfReader readerOverview = new iText.Kernel.Pdf.PdfReader(sourceOverviewPdfPath))
                using (iText.Kernel.Pdf.PdfWriter writerOverview = new iText.Kernel.Pdf.PdfWriter(destinationOverviewPdfPath))
                using (iText.Kernel.Pdf.PdfDocument pdfDocOverview = new iText.Kernel.Pdf.PdfDocument(readerOverview, writerOverview))
                {
                    iText.Forms.PdfAcroForm formOverview = iText.Forms.PdfAcroForm.GetAcroForm(pdfDocOverview, true);
                    if (formOverview != null)
                    {
                        string names = "";
                        string numbers = "";
                        foreach (ListViewItem item in listView4.Items)
                        {
                            names += item.SubItems[0].Text + Environment.NewLine;
                            numbers += item.SubItems[1].Text + Environment.NewLine;
                        }

                        // The overview lists every fax in listView4, not only the current one.
                        // This is why it is rebuilt identically on each call. Its suffix is fixed,
                        // because fax.pdf has fields Text16 and Text17 too, which get the code.
                        SetFieldWithRename(formOverview, "Text16", names.Trim(), "Faxuebersicht");
                        SetFieldWithRename(formOverview, "Text17", numbers.Trim(), "Faxuebersicht");
                        SetFieldWithRename(formOverview, "Text27", "eFaxe", "Faxuebersicht");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + "FAX");
            }
        }





        /// <summary>
        /// Loads the trunk numbers behind a fax's outboundTrunkNumbers link into outboundtrunk and
        /// outboundext. Both are cleared first and then filled as in inboundfax: each new value
        /// goes in front of the earlier ones, so the text lists items newest first. The datum names
        /// read here are trunkNumber and extension. Errors are swallowed and leave whatever was
        /// joined until then.
        /// </summary>
        public void faxoutboundnummern(string link)
        {
            try
            {
                this.outboundtrunk = "";
                this.outboundext = "";
                URLerweiterung = link;
                HttpWebRequest Request = CreateApiGetRequest(URLerweiterung);
                HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
                Stream ResponseStream = Response.GetResponseStream();
                StreamReader ResponseReader = new StreamReader(ResponseStream, Encoding.UTF8);
                string jsonString = NormalizeJsonForLegacyModels(ResponseReader.ReadToEnd());
                ResponseReader.Close();
                ResponseStream.Close();
                Response.Close();
                ZallaVan.Klaase.Klasse1Datum.Rootobject rootobject = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse1Datum.Rootobject>(jsonString);
                // As in the other list readers, total sets how many items are read, and items is
                // indexed directly.
                for (int i = 0; i < rootobject.total; i++)
                {
                    foreach (var datum in rootobject.items[i].data)
                    {
                        if (datum.name == "trunkNumber")
                        {
                            if (outboundtrunk == "")
                            {
                                outboundtrunk = datum.value.Trim();
                            }
                            else
                            {
                                outboundtrunk = datum.value.Trim() + Environment.NewLine + outboundtrunk;

                            }

                        }

                        if (datum.name == "extension") 
                        {
                            if (outboundext== "")
                            {
                                outboundext = datum.value.Trim();
                            }
                            else
                            {
                                outboundext = datum.value.Trim() + Environment.NewLine + outboundext;

                            }
                        }


                    }
                }



            }
            catch 
            {

            }
        }
        /// <summary>
        /// These properties carry one fax's details from faxdaten to pdferstellenfax. faxdaten
        /// clears most of them at the start of each row. faxtyp to faxservicecode also serve faxe
        /// as holding values while it builds rows.
        /// </summary>
        public string outboundext { get; set; }
        public string login { get; set; }
        public string password { get; set; }
        public string server { get; set; }
        public string languagefax { get; set; }
        public string dialPrefixfax { get; set; }
        public string t30CalledSubscriberId { get; set; }
        public string email { get; set; }
        public string costCenter { get; set; }
        public string clirEnabled { get; set; }
        public string customTagline { get; set; }
        public string deleteAfterSent { get; set; }
        public string faxtyp { get; set; }
        public string faxname { get; set; }
        public string faxexte { get; set; }
        public string faxservicenumber { get; set; }
        public string faxservicecode { get; set; }
        public string timezonefax { get; set; }
        public string regionfax { get; set; }


        



        /// <summary>
        /// Sets regionfax and timezonefax from the customer-wide timezone when a fax's timezone is
        /// "inherit"; AnlagenZeitzone delivers it as region and zone. Without a timezone link tz is
        /// null and both fields keep the inherit value. A last segment without a dot gives a
        /// one-element array: regionfax is set, then tz[1] throws, the catch ends the method and
        /// timezonefax keeps the inherit value.
        /// </summary>
        public void Customeroptionsfax()
        {
            try
            {
                string[] tz = AnlagenZeitzone();
                if (tz != null)
                {
                    regionfax = tz[0];
                    timezonefax = tz[1];
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reads the customer options and gives the last path segment of their timezone link, split
        /// at the dot: ".../Europe.Berlin" gives "Europe" and "Berlin". Null without a timezone link.
        /// </summary>
        private string[] AnlagenZeitzone()
        {
            // This method has no try block; exceptions reach the caller, where the empty catch in
            // Customeroptionsfax ends the lookup.
            URLerweiterung = "/api/customers/" + KundenAnlage + "/options?_offset=0&_pagesize=150000";
            HttpWebRequest Request = CreateApiGetRequest(URLerweiterung);
            HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
            Stream ResponseStream = Response.GetResponseStream();
            StreamReader ResponseReader = new StreamReader(ResponseStream, Encoding.UTF8);
            string jsonString = NormalizeJsonForLegacyModels(ResponseReader.ReadToEnd());
            ResponseReader.Close();
            ResponseStream.Close();
            Response.Close();
            ZallaVan.Klaase.Klasse2.Rootobject rootobject = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse2.Rootobject>(jsonString);
            string[] tz = null;
            // If several timezone links come back, the last one decides the result.
            foreach (var link1 in rootobject.links)
            {
                if (link1.rel == "timezone")
                {
                    string[] words = link1.href.Trim().Split('/');
                    tz = words[words.Length - 1].Split('.');
                }
            }
            return tz;
        }
        public string zeitnamegesamt { get; set; }
        public string zeitneben { get; set; }

        /// <summary>
        /// Reads the preferred outbound trunk behind link and keeps its formatDisplay value in
        /// outbounddisplay, which becomes Text15 of the fax PDF. The field is not cleared first, so
        /// a trunk without formatDisplay, or a failed request, leaves the value from before in
        /// place.
        /// </summary>
        public void outbound(string link)
        {
            try
            {
                URLerweiterung = link;
                HttpWebRequest Request = CreateApiGetRequest(URLerweiterung);
                HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
                Stream ResponseStream = Response.GetResponseStream();
                StreamReader ResponseReader = new StreamReader(ResponseStream, Encoding.UTF8);
                string jsonString = NormalizeJsonForLegacyModels(ResponseReader.ReadToEnd());
                ResponseReader.Close();
                ResponseStream.Close();
                Response.Close();
                ZallaVan.Klaase.Klasse2.Rootobject rootobject = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse2.Rootobject>(jsonString);
                foreach (var datum in rootobject.data)
                {
                    if(datum.name== "formatDisplay")
                    {
                        outbounddisplay = datum.value.Trim();
                    }
                }



            }
            catch
            {

            }
        }


        /// <summary>
        /// Reads the blacklist profile behind link and keeps its name in berechtigung, which
        /// pdferstellenfax writes into Text16. As in outbound, nothing is cleared first and errors
        /// are swallowed, so the earlier value stays when no name arrives.
        /// </summary>
        public void blacklistprofilauslesen(string link)
        {
            try
            {
                URLerweiterung = link;
                HttpWebRequest Request = CreateApiGetRequest(URLerweiterung);
                HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
                Stream ResponseStream = Response.GetResponseStream();
                StreamReader ResponseReader = new StreamReader(ResponseStream, Encoding.UTF8);
                string jsonString = NormalizeJsonForLegacyModels(ResponseReader.ReadToEnd());
                ResponseReader.Close();
                ResponseStream.Close();
                Response.Close();
                ZallaVan.Klaase.Klasse2.Rootobject rootobject = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse2.Rootobject>(jsonString);
                foreach (var datum in rootobject.data)
                {
                    if (datum.name == "name")
                    {
                        berechtigung= datum.value;
                    }
                }



            }
            catch
            {

            }
        }
        /// <summary>
        /// berechtigung and outbounddisplay hold the last values read by blacklistprofilauslesen
        /// and outbound.
        /// </summary>
        public string berechtigung { get; set; }
        public string outbounddisplay { get; set; }
        /// <summary>
        /// Same reading as inboundkonferenz, used for a fax's inboundTrunkNumbers link: it clears
        /// inboundext and inboundtrunk, then joins trunkNumber and didExtension values newest
        /// first. Both methods write the same properties, so whichever ran last decides what the
        /// next PDF shows. Errors are swallowed and keep the partial text.
        /// </summary>
        public void inboundfax(string link)
        {
            try
            {
                this.inboundext = "";
                this.inboundtrunk = "";
                this.URLerweiterung = link;
                HttpWebRequest Request = CreateApiGetRequest(URLerweiterung);
                HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
                Stream ResponseStream = Response.GetResponseStream();
                StreamReader ResponseReader = new StreamReader(ResponseStream, Encoding.UTF8);
                string jsonString = NormalizeJsonForLegacyModels(ResponseReader.ReadToEnd());
                ResponseReader.Close();
                ResponseStream.Close();
                Response.Close();
                ZallaVan.Klaase.klasse4.Rootobject rootobject = JsonConvert.DeserializeObject<ZallaVan.Klaase.klasse4.Rootobject>(jsonString);
                for (int i = 0; i < rootobject.total; i++)
                {
                    foreach (var datum in rootobject.items[i].data)
                    {
                        if (datum.name == "trunkNumber")
                        {
                            if (inboundtrunk == "")
                            {
                                this.inboundtrunk = datum.value.ToString().Trim() ;
                            }
                            else
                            {
                                this.inboundtrunk = datum.value.ToString().Trim() + Environment.NewLine + inboundtrunk;

                            }




                   }
                        if (datum.name == "didExtension")
                        {
                            if (inboundext == "")
                            {
                                this.inboundext = datum.value.ToString().Trim();
                            }
                            else
                            {
                                this.inboundext = datum.value.ToString().Trim() + Environment.NewLine + inboundext;

                            }




                        }
                    }

                }




            }
            catch
            {

            }
        }
        /// <summary>
        /// Fills listView5 with the customer's queue services, one row of name, extension, type and
        /// service number. It also builds gruppennamegesamt and gruppennebengesamt as
        /// newline-joined name and extension columns. The list is cleared first, so each call
        /// starts afresh. The first request asks for everything; if total exceeds 100, its items
        /// are not used and queuemore fetches all rows in pages of 100. Errors are swallowed,
        /// leaving the rows added so far.
        /// </summary>
        public void queue()
        {
            listView5.Items.Clear();
            try
            {




                this.URLerweiterung = "/api/customers/" + this.KundenAnlage + "/targets/queue-services?_offset=0&_pagesize=150000";
                HttpWebRequest Request = CreateApiGetRequest(URLerweiterung);
                HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
                Stream ResponseStream = Response.GetResponseStream();
                StreamReader ResponseReader = new StreamReader(ResponseStream, Encoding.UTF8);
                string jsonString = NormalizeJsonForLegacyModels(ResponseReader.ReadToEnd());
                ResponseReader.Close();
                ResponseStream.Close();
                Response.Close();
                ZallaVan.Klaase.klasse7.RootObject rootobject = JsonConvert.DeserializeObject<ZallaVan.Klaase.klasse7.RootObject>(jsonString);
                int n = 0;
                // Gesamtanzahl and offset are string properties shared with queuemore, which
                // converts them back to numbers, so they must be set before that call. For
                // example, a total of 250 stores "250" and "0".
                if (rootobject.total > 100)
                {
                    Gesamtanzahl= rootobject.total.ToString();
                    offset = "0";

                    
                    queuemore();

                }
                else
                {

                    while (n < rootobject.total)
                    {
                        foreach (var datum in rootobject.items[n].data)
                        {
                            if(datum.name == "name")
                            {
                                name = datum.value;
                            }
                            if(datum.name == "extensionNumber")
                            {
                                extensionsnumber = datum.value;
                            }
                            if (datum.name == "type")
                            {
                                type = datum.value;
                            }
                            if (datum.name == "serviceCode")
                            {
                                servicecode = datum.value.Trim();
                            }
                            if (datum.name == "serviceNumber")
                            {
                                serviceNumber = datum.value.Trim();
                            }

                           


                            // The fallback runs after every datum, not once per item, so an item
                            // with an empty extension ends with its service code whatever the
                            // order of its data. If serviceCode "700" follows an empty
                            // extensionNumber, the next pass copies "700".
                            if (string.IsNullOrEmpty(extensionsnumber))
                            {
                                extensionsnumber = servicecode;
                            }

                            

                        }
                        // The API type QUEUE is shown as "Warteschlange"; other types are shown as
                        // received.
                        if(type.Trim() == "QUEUE")
                        {
                            type = "Warteschlange";
                        }
                        listView5.Items.Add(new ListViewItem(new[] { name, extensionsnumber, type, serviceNumber }));
                        // name, extension, type, servicecode and serviceNumber are cleared per
                        // item, so an item without one does not show the previous item's value.
                        name = "";
                        extensionsnumber = "";
                        type = "";
                        servicecode = "";
                        serviceNumber = "";
                        n++;


                    }
                    // Both summary strings are rebuilt from listView5 once the rows exist, joining
                    // rows top to bottom: rows "A" and "B" give "A\nB". Unlike in the trunk
                    // readers, the order is not reversed.
                    gruppennebengesamt = "";
                    gruppennamegesamt = "";
                    for (int i = 0; i < listView5.Items.Count; i++)
                    {
                        if (gruppennamegesamt == "")
                        {
                            gruppennamegesamt = listView5.Items[i].SubItems[0].Text.Trim();
                        }
                        else
                        {
                            gruppennamegesamt = gruppennamegesamt + Environment.NewLine + listView5.Items[i].SubItems[0].Text.Trim() ;

                        }

                        if (gruppennebengesamt == "")
                        {
                            gruppennebengesamt = listView5.Items[i].SubItems[1].Text.Trim();
                        }
                        else
                        {
                            gruppennebengesamt = gruppennebengesamt + Environment.NewLine + listView5.Items[i].SubItems[1].Text.Trim();

                        }


                    }

                    Response.Close();
                    ResponseReader.Close();
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Pages through the queue services after queue has stored Gesamtanzahl and offset. Each
        /// request appends up to 100 rows to listView5, and offset then advances by 100. For a
        /// total of 250 it requests offsets 0, 100 and 200 and stops at 300; for exactly 200 it
        /// requests 0 and 100 and stops once offset equals 200. Errors are swallowed and end paging
        /// with the rows added so far.
        /// </summary>
        public void queuemore()
        {
            try
            {
                while (true)
                {
                    if (Convert.ToInt32(offset) > Convert.ToInt32(Gesamtanzahl))
                    {
                        break;
                    }
                    else
                    {
                        // After the check above, offset is at most the total. This test sends a
                        // request only while offset is below it, and the else branch stops when
                        // the two are equal.
                        if (Convert.ToInt32(Gesamtanzahl) > Convert.ToInt32(offset))
                        {
                            // The page size sent is 100, the step of the offset. Rows from each
                            // response are appended as returned.
                            URLerweiterung = "/api/customers/" + this.KundenAnlage + "/targets/queue-services?_offset=" + offset + "&_pagesize=100";
                            HttpWebRequest Request = CreateApiGetRequest(URLerweiterung);
                            HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
                            Stream ResponseStream = Response.GetResponseStream();
                            StreamReader ResponseReader = new StreamReader(ResponseStream, Encoding.UTF8);
                            string jsonString = NormalizeJsonForLegacyModels(ResponseReader.ReadToEnd());
                            ResponseReader.Close();
                            ResponseStream.Close();
                            Response.Close();
                            ZallaVan.Klaase.klasse7.RootObject rootobject = JsonConvert.DeserializeObject<ZallaVan.Klaase.klasse7.RootObject>(jsonString);
                            int n = 0;
                            // The next offset is computed before the rows are read but stored only
                            // after the page is done, so a failing page leaves offset at that
                            // page.
                            int naechsteroffset = Convert.ToInt32(offset) + 100;
                            // The loop runs over items.Count() instead of total, because total
                            // gives the overall count, not the size of this page.
                            while (n < rootobject.items.Count())
                            {
                                foreach (var datum in rootobject.items[n].data)
                                {
                                    if (datum.name == "name")
                                    {
                                        name = datum.value;
                                    }
                                    if (datum.name == "extensionNumber")
                                    {
                                        extensionsnumber = datum.value;
                                    }
                                    if (datum.name == "type")
                                    {
                                        type = datum.value;
                                    }
                                    if (datum.name == "serviceCode")
                                    {
                                        servicecode = datum.value.Trim();
                                    }
                                    if (datum.name == "serviceNumber")
                                    {
                                        serviceNumber = datum.value.Trim();
                                    }
                                    

                                    if (string.IsNullOrEmpty(extensionsnumber))
                                    {
                                        extensionsnumber = servicecode;
                                    }

                                    

                                }
                                if (type.Trim() == "QUEUE")
                                {
                                    type = "Warteschlange";
                                }
                                listView5.Items.Add(new ListViewItem(new[] { name, extensionsnumber, type, serviceNumber}));
                                name = "";
                                extensionsnumber = "";
                                type = "";
                                servicecode = "";
                                serviceNumber = "";
                                n++;


                            }


                            // The summary strings are rebuilt over the whole list after every
                            // page, so after the last page they cover all pages in the order
                            // fetched.
                            gruppennebengesamt = "";
                            gruppennamegesamt = "";
                            for (int i = 0; i < listView5.Items.Count; i++)
                            {
                                if (gruppennamegesamt == "")
                                {
                                    gruppennamegesamt = listView5.Items[i].SubItems[0].Text.Trim();
                                }
                                else
                                {
                                    gruppennamegesamt = gruppennamegesamt + Environment.NewLine + listView5.Items[i].SubItems[0].Text.Trim();

                                }

                                if (gruppennebengesamt == "")
                                {
                                    gruppennebengesamt = listView5.Items[i].SubItems[1].Text.Trim();
                                }
                                else
                                {
                                    gruppennebengesamt = gruppennebengesamt + Environment.NewLine + listView5.Items[i].SubItems[1].Text.Trim();

                                }


                            }
                            offset = naechsteroffset.ToString();
                        }
                        else
                        {
                            break;
                        }

                    }
                }
            }
            catch
            {

            }
        }
    }
}
