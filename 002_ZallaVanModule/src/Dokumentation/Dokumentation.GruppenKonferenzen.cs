/*
 * Reads phone-system data for one customer (outbound trunk numbers, hunt groups with their
 * members, inbound numbers and timeout targets, and conference services) from a REST API and
 * writes filled-in PDF forms from it. Each fetch builds a path from KundenAnlage, sends it through
 * CreateApiGetRequest, passes the body through NormalizeJsonForLegacyModels and deserializes it
 * with Json.NET into items whose entries are matched by their name. Groups are handled in stages.
 * Gruppen, or MehrGruppen when there are more than 100 groups, fills listView2. gruppenauslesen
 * then walks those rows and calls members for each one, which chains through inboundgruppen,
 * timeout, destination and pdferstellengruppe. The stages pass data through form properties rather
 * than return values, so each must run after the one before it. Conferences follow the same
 * pattern: Konferenz fills listView3 and Konferenzdaten fetches each row.
 */
using Newtonsoft.Json;
using ZallaVan.Klaase.klasse4;
using ZallaVan.Klaase.klasse7;
using iTextSharp.text.pdf;
using System;
using System.Collections.Concurrent;
using System.Data;
using System.Linq;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.IO.Compression;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using Newtonsoft.Json.Linq;
using System.Net.Http;

namespace ZallaVan.Module.Dokumentation
{
    public partial class Dokumentation : System.Windows.Forms.Form
    {

        /// <summary>
        /// Builds two newline-separated strings from the customer's outbound trunk entries: one
        /// with every trunkNumber value and one with every extension value. Any exception is
        /// swallowed by the empty catch, so callers get no message and only see whatever the
        /// strings held when the failure happened.
        /// </summary>
        public void outboundTrunkNumbers()
        {
            // Both strings are cleared first. A request that fails before any item is read
            // therefore leaves them empty rather than holding the results of an earlier call.
            outboundtrunk = "";
            outboundextension = "";
            try

            {
                // A single request with page size 150000 is meant to return all entries at once;
                // this method does no paging.
                URLerweiterung = outboundTrunkNumberslink + "?_offset=0&_pagesize=150000";
                HttpWebRequest webRequest3 = CreateApiGetRequest(URLerweiterung);
                // The 3000 ms timeout makes a slow server throw. The empty catch below absorbs
                // that, so the strings stay empty.
                webRequest3.Timeout = 3000;


                HttpWebResponse httpWebResponse3 = (HttpWebResponse)webRequest3.GetResponse();

                Stream responseStream3 = httpWebResponse3.GetResponseStream();
                StreamReader streamReader3 = new StreamReader(responseStream3, Encoding.UTF8);
                string webResponse3 = streamReader3.ReadToEnd();
                webResponse3 = NormalizeJsonForLegacyModels(webResponse3);
                streamReader3.Close();
                responseStream3.Close();
                httpWebResponse3.Close();


                Klaase.klasse4.Rootobject data = Newtonsoft.Json.JsonConvert.DeserializeObject<Klaase.klasse4.Rootobject>(webResponse3);
                // The item count comes from the total in the response, and items is indexed from 0
                // to total-1.
                for (int i = 0; i < data.total; i++)
                {
                    foreach (ZallaVan.Klaase.klasse4.Datum d in data.items[i].data)
                    {
                        if (d.name == "trunkNumber")
                        {
                            // The first value starts the string and each later one is appended
                            // after Environment.NewLine. Trunk numbers "A" and then "B" give
                            // "A\r\nB" on Windows.
                            if (outboundtrunk == "")
                            {
                                outboundtrunk = d.value.ToString();
                            }
                            else
                            {
                                outboundtrunk = outboundtrunk + Environment.NewLine + d.value.ToString();
                            }
                        }
                        // The extension string grows independently of the trunk string. An item
                        // without one of the two fields adds a line to only one string, so line n
                        // of each matches only when every item carries both fields.
                        if (d.name == "extension")
                        {
                            if (outboundextension == "")
                            {
                                outboundextension = d.value.ToString();
                            }
                            else
                            {
                                outboundextension = outboundextension + Environment.NewLine + d.value.ToString();
                            }
                        }

                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Newline-separated extension values gathered by outboundTrunkNumbers.
        /// </summary>
        public string outboundextension { get; set; }

        /// <summary>
        /// Newline-separated trunk numbers gathered by outboundTrunkNumbers.
        /// </summary>
        public string outboundtrunk { get; set; }

        public string trunknumber { get; set; }



        public string trunkextension { get; set; }


        public string standortdevice { get; set; }

        public string standortdevice2 { get; set; }

        public string link { get; set; }

        public string link2 { get; set; }



        public string uniqueIdentifier2 { get; set; }
        public string masterCategory { get; set; }
        public string masterCategory2 { get; set; }
        public string deviceType2 { get; set; }


        public string primarmacph { get; set; }
        public string primartyp { get; set; }
        public string primarcate { get; set; }
        public string primarstandort { get; set; }

        public string beibesetzt { get; set; }
        public string nichterreichbar1 { get; set; }

        public string nachzeit { get; set; }
        public string rufumleitungfest { get; set; }

        public string quelle { get; set; }
        public string parallelanruf { get; set; }
        public string externalnumberenabled { get; set; }


        /// <summary>
        /// Fills the device form template with the current device's type, id, extension and
        /// creation time and saves it as one PDF per device under the customer's folder. Errors are
        /// shown with the suffix "(Geräte)".
        /// </summary>
        public void pdferstellengeraete()
        {
            try
            {
                // The template name is relative, so it resolves against the process's working
                // directory.
                string originalPdfPath = "geraete.pdf";
                using (PdfReader pdfReader = new PdfReader(originalPdfPath))
                {

                    // The customer folder is created on first use; later calls find it and skip
                    // the creation.
                    if (!Directory.Exists(@"PDF\Geraete\" + KundenAnlage))
                    {
                        Directory.CreateDirectory(@"PDF\Geraete\" + KundenAnlage);
                    }
                    // FileMode.Create overwrites an existing PDF for the same deviceId. The
                    // stamper owns the FileStream and closes it when it is disposed.
                    using (PdfStamper stamper = new PdfStamper(pdfReader, new FileStream(@"PDF\Geraete\" + KundenAnlage + @"\geraete_" + deviceId + ".pdf", FileMode.Create)))
                    {
                        AcroFields acroFields = stamper.AcroFields;

                        // Each value is set under the template's original field name and only then
                        // renamed. Renaming first would make the SetField lookup by the old name
                        // find nothing.
                        acroFields.SetField("Engeraetetyp", deviceType);
                        acroFields.RenameField("Engeraetetyp", "Engeraetetyp" + deviceId);
                        acroFields.SetField("ID", deviceId);
                        // Unlike the other three fields, the ID field takes an underscore before
                        // the device id, so "ID" becomes "ID_" plus deviceId.
                        acroFields.RenameField("ID", "ID_" + deviceId);
                        acroFields.SetField("Nebenstelle", deviceextension);
                        acroFields.RenameField("Nebenstelle", "Nebenstelle" + deviceId);
                        acroFields.SetField("angelegtam", created);
                        acroFields.RenameField("angelegtam", "angelegtam" + deviceId);

                    }
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message + " (Geräte)"); }
        }



        /// <summary>
        /// Service code of the group row being parsed. Gruppen and MehrGruppen use it as the
        /// fallback extension.
        /// </summary>
        public string servicecode { get; set; }
        public string servicenumber { get; set; }

        /// <summary>
        /// Group names from listView2 joined by Environment.NewLine, one line per row.
        /// </summary>
        public string gruppennamegesamt { get; set; }


        /// <summary>
        /// Extensions from listView2 joined by Environment.NewLine, in the same row order as
        /// gruppennamegesamt.
        /// </summary>
        public string gruppennebengesamt { get; set; }

        public string name { get; set; }


        public string extensionsnumber { get; set; }

        public string type { get; set; }




        /// <summary>
        /// Lists the customer's group services in listView2, one row per group (name, extension,
        /// type, service number), and builds the combined name and extension strings. When the
        /// server reports more than 100 groups, the paged MehrGruppen takes over instead. Errors
        /// are shown with the suffix "(Gruppen)".
        /// </summary>
        public void Gruppen()
        {
            
            try
            {
                // Resets the shared parse fields so values from a previous run do not leak into
                // the first row.
                name = "";
               
                extensionsnumber = "";
                gruppennamegesamt = "";
                gruppennebengesamt = "";
                type = "";
                servicecode = "";

                // This first request asks for everything at once. Its total decides whether the
                // paged path is needed.
                URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/group-services?_offset=0&_pagesize=150000";
                HttpWebRequest webRequest2 = CreateApiGetRequest(URLerweiterung);
                webRequest2.Timeout = 3000;

                HttpWebResponse httpWebResponse2 = (HttpWebResponse)webRequest2.GetResponse();


                Stream responseStream2 = httpWebResponse2.GetResponseStream();
                StreamReader streamReader2 = new StreamReader(responseStream2, Encoding.UTF8);
                string webResponse2 = streamReader2.ReadToEnd();
                webResponse2 = NormalizeJsonForLegacyModels(webResponse2);
                streamReader2.Close();
                responseStream2.Close();
                httpWebResponse2.Close();

                Klaase.klasse7.RootObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<Klaase.klasse7.RootObject>(webResponse2);

                int a = 0;
                // Above 100 groups the rows come from MehrGruppen, which starts at offset 0 and
                // rebuilds the combined strings itself. This branch adds no rows of its own.
                if (data.total > 100)
                {
                    Gesamtanzahl = data.total.ToString();
                    offset = "0";
                    MehrGruppen();
                }
                else
                {


                    if (data.total == 0)
                    {

                    }
                    else
                    {

                    }

                    // Walks items 0 to total-1 and turns each item's name/value entries into one
                    // listView2 row.
                    while (a < data.total)
                    {
                        foreach (Klaase.klasse7.Datum k in data.items[a].data)
                        {
                            // Name and value are joined with "\n\r" and split on '\n', so split[1]
                            // starts with '\r'. That is why type, serviceCode and serviceNumber are
                            // trimmed.
                            string text = k.name + "\n\r" + k.value;
                            string[] split = text.Split(new Char[] { '\n' });



                            // name and extensionNumber are read straight from k.value. The other
                            // fields go through the split text and are trimmed.
                            if (k.name == "name")
                            {
                                name = k.value;
                            }

                            if (k.name == "extensionNumber")
                            {
                                extensionsnumber = k.value;
                            }

                            if (split[0] == "type")
                            {
                                type = split[1].Trim();
                            }
                            if (split[0] == "serviceCode")
                            {
                                servicecode = split[1].Trim();
                            }
                            if (split[0] == "serviceNumber")
                            {
                                servicenumber = split[1].Trim();
                            }

                            // This check runs after every entry, so the extension falls back to
                            // whatever service code has been read so far. With entries serviceCode
                            // "55" and then extensionNumber "", the extension becomes "55", is set
                            // to "" by the next entry, and goes back to "55" on the same pass.
                            if (extensionsnumber == "")
                            {
                                extensionsnumber = servicecode;
                            }


                        }
                        // The API type GROUP is shown as GRUPPE. Any other type is listed
                        // unchanged.
                        if (type.Trim() == "GROUP")
                        {
                            type = "GRUPPE";
                        }

                        // The fields are cleared after each row, so an item without one of them
                        // does not show the value of the item before it.
                        listView2.Items.Add(new ListViewItem(new[] { name, extensionsnumber, type, servicenumber }));
                        name = "";
                        extensionsnumber = "";
                        type = "";
                        servicecode = "";
                        servicenumber = "";
                        a++;





                    }


                    // Joins column 0 (name) and column 1 (extension) of every listView2 row,
                    // including rows already there before this call, into the two combined
                    // strings.
                    for (int u = 0; u < listView2.Items.Count; u++)
                    {
                        if (gruppennamegesamt == "")
                        {
                            gruppennamegesamt = listView2.Items[u].SubItems[0].Text.Trim();
                        }
                        else
                        {
                            gruppennamegesamt = gruppennamegesamt + Environment.NewLine + listView2.Items[u].SubItems[0].Text.Trim();
                        }

                        if (gruppennebengesamt == "")
                        {
                            gruppennebengesamt = listView2.Items[u].SubItems[1].Text.Trim();
                        }
                        else
                        {
                            gruppennebengesamt = gruppennebengesamt + Environment.NewLine + listView2.Items[u].SubItems[1].Text.Trim();
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " (Gruppen)");
            }
        }


        /// <summary>
        /// Fetches the group list page by page into listView2, using offset and Gesamtanzahl as
        /// string-held counters. It has no try of its own, so a failed request ends the paging and
        /// surfaces in the catch of Gruppen.
        /// </summary>
        public void MehrGruppen()
        {
            // Pages advance by 100 per pass, the page size each request asks for, so with a total
            // of 250 the offsets requested are 0, 100 and 200. Every item each
            // response returns is added to listView2.
            while (Convert.ToInt32(offset) <= Convert.ToInt32(Gesamtanzahl))
            {

                // The outer loop also runs when offset equals the total. This check is what ends
                // it then: with a total of 200, offsets 0 and 100 are fetched, and at 200 the
                // method returns.
                if (Convert.ToInt32(Gesamtanzahl) > Convert.ToInt32(offset))
                {

                    // Requests of 100 items per page match the step added to offset below. No
                    // Timeout is set here, so the HttpWebRequest default applies.
                    URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/group-services?_offset=" + offset + "&_pagesize=100";
                    HttpWebRequest webRequest2 = CreateApiGetRequest(URLerweiterung);

                    HttpWebResponse httpWebResponse2 = (HttpWebResponse)webRequest2.GetResponse();

                    Stream responseStream2 = httpWebResponse2.GetResponseStream();
                    StreamReader streamReader2 = new StreamReader(responseStream2, Encoding.UTF8);
                    string webResponse2 = streamReader2.ReadToEnd();
                    webResponse2 = NormalizeJsonForLegacyModels(webResponse2);
                    streamReader2.Close();
                    responseStream2.Close();
                    httpWebResponse2.Close();

                    Klaase.klasse7.RootObject data = Newtonsoft.Json.JsonConvert.DeserializeObject<Klaase.klasse7.RootObject>(webResponse2);
                    int a = 0;


                    // The next offset is computed up front but stored only after the page's rows
                    // are added. A page that throws leaves offset at the page that failed.
                    int naechsteroffset = Convert.ToInt32(offset) + 100;




                    // The loop is bounded by the item count of this page, not by the overall
                    // total, because a page holds at most 100 items.
                    while (a < data.items.Count())
                    {
                        foreach (Klaase.klasse7.Datum k in data.items[a].data)
                        {
                            string text = k.name + "\n\r" + k.value;
                            string[] split = text.Split(new Char[] { '\n' });

                            // Here name and extension also go through the split text and are
                            // trimmed, unlike in Gruppen.
                            if (split[0] == "name")
                            {
                                name = split[1].Trim();
                            }

                            if (split[0] == "extensionNumber")
                            {
                                extensionsnumber = split[1].Trim();
                            }

                            if (split[0] == "type")
                            {
                                type = split[1].Trim();
                            }
                            if (split[0] == "serviceCode")
                            {
                                servicecode = split[1].Trim();
                            }
                            if (split[0] == "serviceNumber")
                            {
                                servicenumber = split[1].Trim();
                            }


                            // The extension falls back to the service code read so far, as in
                            // Gruppen.
                            if (extensionsnumber == "")
                            {
                                extensionsnumber = servicecode;
                            }

                        }//bekomme die daten

                        // Same GROUP to GRUPPE display mapping as in Gruppen.
                        if (type.Trim() == "GROUP")
                        {
                            type = "GRUPPE";
                        }

                        listView2.Items.Add(new ListViewItem(new[] { name, extensionsnumber, type, servicenumber }));
                        name = "";
                       
                        extensionsnumber = "";
                        type = "";
                        servicecode = "";
                        servicenumber = "";
                        a++;





                    }

                    // Runs once for every page and walks every row of listView2 each time. The two
                    // combined strings are cleared first, so rows from earlier pages are not
                    // appended again on each later page.
                    gruppennamegesamt = "";
                    gruppennebengesamt = "";
                    for (int u = 0; u < listView2.Items.Count; u++)
                    {
                        if (gruppennamegesamt == "")
                        {
                            gruppennamegesamt = listView2.Items[u].SubItems[0].Text.Trim();
                        }
                        else
                        {
                            gruppennamegesamt = gruppennamegesamt + Environment.NewLine + listView2.Items[u].SubItems[0].Text.Trim();
                        }

                        if (gruppennebengesamt == "")
                        {
                            gruppennebengesamt = listView2.Items[u].SubItems[1].Text.Trim();
                        }
                        else
                        {
                            gruppennebengesamt = gruppennebengesamt + Environment.NewLine + listView2.Items[u].SubItems[1].Text.Trim();
                        }
                    }

                    // Moves to the next page. The while condition then compares it against
                    // Gesamtanzahl again.
                    offset = naechsteroffset.ToString();


                }
                else
                {
                    return;
                }



               
            }
        }

        /// <summary>
        /// Fields of the single group being read by gruppenauslesen, later written into that
        /// group's PDF.
        /// </summary>
        public string gpname { get; set; }
        public string gpextensionNumber { get; set; }
        public string gpserviceCode { get; set; }
        public string gpdisplayName { get; set; }
        public string gppickUpGroup { get; set; }

        /// <summary>
        /// Drives the per-group detail chain: for each listView2 row it fetches the group's own
        /// settings, then hands over to members, which leads on to the group PDF. A failure in this
        /// method's own request ends the whole loop, because the try wraps the loop. Failures
        /// inside the chain are caught there, and the loop goes on.
        /// </summary>
        public void gruppenauslesen()
        {

            try
            {
                // With no rows it returns before ShowProgress, so no progress dialog opens and
                // HideProgress is not needed.
                if (listView2.Items.Count == 0)
                {
                    return;
                }

                // Fortschrittsanzeige starten
                int totalGroups = listView2.Items.Count;
                ShowProgress("Gruppen werden ausgelesen...", totalGroups);

                for (int i = 0; i < listView2.Items.Count; i++)
                {
                  

                    // Column 3 of the row holds the serviceNumber value written by Gruppen or
                    // MehrGruppen. It is used as the code in every URL of the chain and in the PDF
                    // file name.
                    string servicecode = listView2.Items[i].SubItems[3].Text;
                    string currentGroupName = listView2.Items[i].SubItems[0].Text;

                    // Update vor jedem Gruppenabruf
                    UpdateProgress(i + 1, $"Verarbeite Gruppe: {currentGroupName} (Code: {servicecode})");

                    // offset is the shared form field, so the query carries whatever value the
                    // last paging run left in it.
                    URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/group-services/" + servicecode.Trim() + "?_offset=" + offset + "&_pagesize=150000";

                    HttpWebRequest webRequest2 = CreateApiGetRequest(URLerweiterung);
                   

                    // The using blocks close response, stream and reader even when deserializing
                    // throws.
                    using (HttpWebResponse httpWebResponse = (HttpWebResponse )webRequest2.GetResponse())
                    using (Stream responseStream = httpWebResponse.GetResponseStream())
                    using (StreamReader streamReader = new StreamReader(responseStream, Encoding.UTF8))
                    {
                        string webResponse = streamReader.ReadToEnd();
                        webResponse = NormalizeJsonForLegacyModels(webResponse);

                        ZallaVan.Klaase.Klasse2.Rootobject data = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse2.Rootobject>(webResponse);

                        // Alle Felder zurücksetzen
                        gpname = "";
                        gpextensionNumber = "";
                        gpserviceCode = "";
                        gpdisplayName = "";
                        gppickUpGroup = "";

                        foreach (ZallaVan.Klaase.Klasse2.Datum d in data.data)
                        {
                            // The null-conditional operator means a null value stores null rather
                            // than throwing. SetFieldWithRename later writes null as "".
                            if (d.name == "name") gpname = d.value?.ToString().Trim();
                            if (d.name == "extensionNumber") gpextensionNumber = d.value?.ToString().Trim();
                            if (d.name == "serviceCode") gpserviceCode = d.value?.ToString().Trim();
                            if (d.name == "displayName") gpdisplayName = d.value?.ToString().Trim();
                            // pickUpGroup is lowercased before it is stored. pdferstellengruppe
                            // passes it through ToJaNein and defaults it to "Nein" when empty.
                            if (d.name == "pickUpGroup") gppickUpGroup = d.value?.ToString().Trim().ToLower();
                        }

                        // A group without an extension number uses its service code instead. This
                        // value also becomes the suffix of every renamed field in the group PDF.
                        if (string.IsNullOrEmpty(gpextensionNumber)) gpextensionNumber = gpserviceCode;

                        // members is called with the same trimmed code. The rest of the chain runs
                        // from there while the gp* fields set above stay in place for the PDF.
                        members(servicecode.Trim());
                        

                        
                        
                    }
                }

                // Fortschrittsanzeige schließen
                HideProgress();
            }
            catch (Exception ex)
            {
                // Fortschrittsanzeige bei Fehler schließen
                HideProgress();
                MessageBox.Show(ex.Message + " (Gruppenauslesen)");
            }
        }

        /// <summary>
        /// Display name and extension of the member currently being read in members.
        /// </summary>
        public string gpmembername { get; set; }
        public string gpmemberextension { get; set; }

        /// <summary>
        /// All member names of the current group, joined by Environment.NewLine for the PDF.
        /// </summary>
        public string gesamtmembername { get; set; }
        public string gesamtmemberextension { get; set; }



        /// <summary>
        /// Each step catches its own exception, shows a message and stops there. The later steps of
        /// the chain, and the PDF, are then skipped for this group, while the loop in
        /// gruppenauslesen moves on to the next group.
        /// </summary>
        public void members(string code)
        {
            try
            {
                // Both combined strings are cleared per group, so one group's members never carry
                // over into the next group's PDF.
                gesamtmembername = "";
                gesamtmemberextension = "";
                // Members are fetched in one request of up to 150000 entries.
                URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/group-services/" + code.Trim() + "/members?_offset=0&_pagesize=150000";
               
                
                HttpWebRequest webRequest = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse();



                Stream responseStream5 = httpWebResponse.GetResponseStream();
                StreamReader streamReader = new StreamReader(responseStream5, Encoding.UTF8);
                string webResponse = streamReader.ReadToEnd();
                webResponse = NormalizeJsonForLegacyModels(webResponse);
                streamReader.Close();
                responseStream5.Close();
                httpWebResponse.Close();

                ZallaVan.Klaase.Klasse1Datum.Rootobject data = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse1Datum.Rootobject>(webResponse);

                // gpmembername and gpmemberextension are reset for each member. A member that
                // lacks displayName or extensionNumber gets an empty line, so the name and
                // extension lines stay one per member.
                for (int i = 0; i < data.total; i++)
                {
                    gpmembername = "";
                    gpmemberextension = "";
                    foreach (ZallaVan.Klaase.Klasse1Datum.Datum d in data.items[i].data)
                    {
                        if (d.name == "displayName")
                        {
                            gpmembername = d.value.ToString().Trim();
                        }

                        if (d.name == "extensionNumber")
                        {
                            gpmemberextension = d.value.ToString().Trim();
                        }
                    }
                  
                        // The combined string is trimmed before each append, which removes
                        // trailing whitespace and line breaks from the text gathered so far.
                        if (gesamtmembername == "")
                        {
                            gesamtmembername = gpmembername;
                        }
                        else
                        {
                            gesamtmembername = gesamtmembername.Trim()+ System.Environment.NewLine + gpmembername;
                        }

                        if (gesamtmemberextension == "")
                        {
                            gesamtmemberextension = gpmemberextension;
                        }
                        else
                        {
                            gesamtmemberextension = gesamtmemberextension.Trim() + System.Environment.NewLine + gpmemberextension;
                        }
                    
                }
                // The inbound-number step runs only if reading the members succeeded. An exception
                // above skips it and every later step for this group.
                inboundgruppen(code);

            }
            catch (Exception msg)
            {
                MessageBox.Show(msg.Message + " Memebers");
            }
        }
        /// <summary>
        /// Trunk number of the inbound item currently being read.
        /// </summary>
        public string gpinboundtrunk { get; set; }
        /// <summary>
        /// All inbound trunk numbers of the current group, joined by Environment.NewLine.
        /// </summary>
        public string gesamtgpinboundtrunk { get; set; }


        public string gpinboundextension { get; set; }
        public string gesamtgpinboundextension { get; set; }




        /// <summary>
        /// Collects the group's inbound trunk numbers and their DID extensions into two
        /// newline-separated strings, then continues the chain with timeout. Errors are shown with
        /// "Inbound" and stop the chain for this group.
        /// </summary>
        public void inboundgruppen(string code)
        {
            try
            {
                // Cleared per group so the PDF shows only this group's numbers.
                gesamtgpinboundextension = "";
                gesamtgpinboundtrunk = "";

                URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/group-services/" + code.Trim() + "/inbound-trunk-numbers?_offset=0&_pagesize=150000";

               
                HttpWebRequest webRequest = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse();



                Stream responseStream5 = httpWebResponse.GetResponseStream();
                StreamReader streamReader = new StreamReader(responseStream5, Encoding.UTF8);
                string webResponse = streamReader.ReadToEnd();
                webResponse = NormalizeJsonForLegacyModels(webResponse);
                streamReader.Close();
                responseStream5.Close();
                httpWebResponse.Close();

                Klaase.klasse4.Rootobject data = JsonConvert.DeserializeObject<ZallaVan.Klaase.klasse4.Rootobject>(webResponse);

                // Items are indexed from 0 to total-1, as given by the response.
                for (int i = 0; i < data.total; i++)
                {
                    foreach (ZallaVan.Klaase.klasse4.Datum d in data.items[i].data)
                    {
                        if (d.name == "trunkNumber")
                        {
                            gpinboundtrunk = d.value.ToString().Trim();
                        }

                        if (d.name == "didExtension")
                        {
                            gpinboundextension = d.value.ToString().Trim();
                        }


                    }
                    // Each item appends exactly one line to both strings. Line n of the trunk
                    // string and line n of the extension string therefore come from the same item.
                    if (gesamtgpinboundextension == "")
                    {
                        gesamtgpinboundextension = gpinboundextension.Trim();
                    }
                    else
                    {
                        gesamtgpinboundextension = gesamtgpinboundextension + System.Environment.NewLine + gpinboundextension.Trim();
                    }

                    if (gesamtgpinboundtrunk == "")
                    {
                        gesamtgpinboundtrunk = gpinboundtrunk.Trim();
                    }
                    else
                    {
                        gesamtgpinboundtrunk = gesamtgpinboundtrunk + System.Environment.NewLine + gpinboundtrunk.Trim();

                    }
                }
                // The timeout step runs only after the inbound numbers were read without an
                // exception.
                timeout(code);

            }
            catch (Exception msg)
            {
                MessageBox.Show(msg.Message + "Inbound");
            }
        }
        /// <summary>
        /// Raw timeoutDelay value of the current group, as the API returns it.
        /// </summary>
        public string gptimeoutdelay { get; set; }
        /// <summary>
        /// Timeout target text written by destination, or empty when the group has no such target.
        /// </summary>
        public string gptimeoutdestination { get; set; }


        /// <summary>
        /// Reads the group's timeout delay and follows its destinationOnTimeout link to describe
        /// where unanswered calls go, then creates the group PDF. The PDF is made only when this
        /// method's own request and parsing succeed.
        /// </summary>
        public void timeout(string code)
        {
          
            try
            {
             
               

                URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/group-services/" + code.Trim() + "/timeout?_offset=0&_pagesize=150000";
               
                HttpWebRequest webRequest = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse();



                Stream responseStream5 = httpWebResponse.GetResponseStream();
                StreamReader streamReader = new StreamReader(responseStream5, Encoding.UTF8);
                string webResponse = streamReader.ReadToEnd();
                webResponse = NormalizeJsonForLegacyModels(webResponse);
                streamReader.Close();
                responseStream5.Close();
                httpWebResponse.Close();

                ZallaVan.Klaase.Klasse2.Rootobject data = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse2.Rootobject>(webResponse);

                // gptimeoutdelay and gptimeoutdestination are cleared first, so a group without
                // timeoutDelay, or without a destinationOnTimeout link, does not keep the values
                // from the group processed before it.
                gptimeoutdelay = "";
                gptimeoutdestination = "";
                foreach (ZallaVan.Klaase.Klasse2.Datum d in data.data)
                {
                    // The delay is stored as the raw value text, without trimming or unit
                    // conversion.
                    if (d.name == "timeoutDelay")
                    {
                        gptimeoutdelay = d.value.ToString();
                    }
                }




                // Every destinationOnTimeout link is followed. If there are several, the last one
                // fetched decides gptimeoutdestination.
                foreach (ZallaVan.Klaase.Klasse2.Link l in data.links)
                {
                    if (l.rel == "destinationOnTimeout")
                    {
                        // destination catches its own errors, so a failed lookup still lets the
                        // PDF be created, with the destination field left empty.
                        destination(l.href.ToString());

                    }
                }
                // All shared gp* and gesamt* fields for this group are filled by now, and
                // pdferstellengruppe reads them.
                pdferstellengruppe(code);

            }
            catch (Exception msg)
            {
                MessageBox.Show(msg.Message + "timeout");
            }
        }

        /// <summary>
        /// Parts of the timeout target read by destination and combined into gptimeoutdestination.
        /// </summary>
        public string gpdestname { get; set; }
        public string gpdestextension { get; set; }
        public string gpdesttype { get; set; }


        /// <summary>
        /// Fetches the resource a link points to and stores its name, extension and type as one
        /// display string in gptimeoutdestination. On error only a message is shown, and
        /// gptimeoutdestination keeps its previous value.
        /// </summary>
        public void destination(string link)
        {
            try
            {
                // The href from the API response is passed to CreateApiGetRequest as it is,
                // instead of a path built from KundenAnlage.
                URLerweiterung = link.Trim();
                gpdestname = "";
                gpdestextension = "";
                gpdesttype = "";
               
                HttpWebRequest webRequest = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse();



                Stream responseStream5 = httpWebResponse.GetResponseStream();
                StreamReader streamReader = new StreamReader(responseStream5, Encoding.UTF8);
                string webResponse = streamReader.ReadToEnd();
                webResponse = NormalizeJsonForLegacyModels(webResponse);
                streamReader.Close();
                responseStream5.Close();
                httpWebResponse.Close();

                ZallaVan.Klaase.zeitsteuerung.Rootobject data = JsonConvert.DeserializeObject<ZallaVan.Klaase.zeitsteuerung.Rootobject>(webResponse);

                foreach (ZallaVan.Klaase.zeitsteuerung.Datum d in data.data)
                {
                    if (d.name == "name")
                    {
                        gpdestname = d.value.ToString();
                    }

                    if (d.name == "extensionNumber")
                    {
                        // An empty extension leaves gpdestextension empty, as it was cleared above.
                        if (string.IsNullOrEmpty(d.value.ToString()))
                        {

                        }
                        else
                        {
                            gpdestextension = d.value.ToString();
                        }
                    }

                    if (d.name == "type")
                    {
                        // type is stored as the raw API value; no GROUP to GRUPPE mapping happens
                        // here.
                        gpdesttype = d.value.ToString();
                    }

                }
                // With name "Zentrale", extension "200" and type "USER", this gives "Zentrale -
                // 200 - USER". Missing parts leave gaps such as " - 200 - ".
                gptimeoutdestination = gpdestname + " - " + gpdestextension + " - " + gpdesttype;
            }
            catch (Exception msg)
            {
                MessageBox.Show(msg.Message + "Destin");
            }
        }




        /// <summary>
        /// Writes two PDFs for the current group: Gruppe_&lt;code&gt;.pdf from the group template,
        /// and gruppenuebersicht.pdf listing every row of listView2. Every form field is renamed
        /// with the group's extension as a suffix. The overview file is overwritten for each group,
        /// so after the loop it carries the suffix of the last group processed.
        /// </summary>
        public void pdferstellengruppe(string code)
        {
            try
            {
                string pdfPath = "Gruppen_oktober.pdf";
                string pdfPathgruppenanzeigen = "nebenstellenuebersicht.pdf";

                // If either template is missing, it shows a message and returns without writing
                // anything. This is not treated as an exception.
                if (!File.Exists(pdfPath) || !File.Exists(pdfPathgruppenanzeigen))
                {
                    MessageBox.Show("Eine der benötigten PDF-Dateien wurde nicht gefunden.");
                    return;
                }

                string targetDir = Path.Combine("PDF", "Gruppen", KundenAnlage);
                // CreateDirectory does nothing when the folder already exists, so no existence
                // check is needed.
                Directory.CreateDirectory(targetDir);

                string destinationFile = Path.Combine(targetDir, "Gruppe_" + code + ".pdf");
                // The overview path has no group code in it, which is why each call replaces the
                // previous overview.
                string destinationFileERgruppen = Path.Combine(targetDir, "gruppenuebersicht.pdf");

                // === Gruppen_oktober.pdf ausfüllen ===
                using (var pdfReader = new iText.Kernel.Pdf.PdfReader(pdfPath))
                using (var pdfWriter = new iText.Kernel.Pdf.PdfWriter(destinationFile))
                using (var pdfDocument = new iText.Kernel.Pdf.PdfDocument(pdfReader, pdfWriter))
                {
                    // With createIfNotExist set to true, GetAcroForm adds an empty form when the
                    // template has none. Fields missing from it are then skipped by
                    // SetFieldWithRename.
                    var form = iText.Forms.PdfAcroForm.GetAcroForm(pdfDocument, true);
                    if (form != null)
                    {
                        // Field map: Text18 name, Text19 extension, Text20 inbound trunks, Text21
                        // inbound extensions, Text22 member names, Text23 member extensions. Each
                        // is renamed to its name plus "_" plus the group's extension.
                        SetFieldWithRename(form, "Text18", gpname, gpextensionNumber);
                        SetFieldWithRename(form, "Text19", gpextensionNumber, gpextensionNumber);
                        SetFieldWithRename(form, "Text20", gesamtgpinboundtrunk, gpextensionNumber);
                        SetFieldWithRename(form, "Text21", gesamtgpinboundextension, gpextensionNumber);
                        SetFieldWithRename(form, "Text22", gesamtmembername, gpextensionNumber);
                        SetFieldWithRename(form, "Text23", gesamtmemberextension, gpextensionNumber);
                        // The delay goes into Text25 and the timeout destination into Text24.
                        SetFieldWithRename(form, "Text25", gptimeoutdelay, gpextensionNumber);
                        SetFieldWithRename(form, "Text24", gptimeoutdestination, gpextensionNumber);

                        // An empty pickUpGroup becomes "Nein" before the checkbox is set.
                        if (string.IsNullOrEmpty(gppickUpGroup))
                        {
                            gppickUpGroup = "Nein";
                        }
                        SetFieldWithRename(form, "Kontrollkästchen26", ToJaNein(gppickUpGroup), gpextensionNumber);
                    }
                }

                // === Gruppenübersicht ausfüllen ===
                using (var pdfReader = new iText.Kernel.Pdf.PdfReader(pdfPathgruppenanzeigen))
                using (var pdfWriter = new iText.Kernel.Pdf.PdfWriter(destinationFileERgruppen))
                using (var pdfDocument = new iText.Kernel.Pdf.PdfDocument(pdfReader, pdfWriter))
                {
                    var form = iText.Forms.PdfAcroForm.GetAcroForm(pdfDocument, true);
                    if (form != null)
                    {
                        // These locals hide the properties of the same name. The overview is built
                        // fresh from listView2 and the properties are left untouched.
                        string gruppennamegesamt = "";
                        string gruppennebengesamt = "";

                        foreach (ListViewItem item in listView2.Items)
                        {
                            // Each row adds its text and a line break. The Trim below removes the
                            // final line break.
                            gruppennamegesamt += item.SubItems[0].Text + System.Environment.NewLine;
                            gruppennebengesamt += item.SubItems[1].Text + System.Environment.NewLine;
                        }

                        SetFieldWithRename(form, "Text16", gruppennamegesamt.Trim(), gpextensionNumber);
                        SetFieldWithRename(form, "Text17", gruppennebengesamt.Trim(), gpextensionNumber);
                        // Text27 always gets the fixed title "Gruppen".
                        SetFieldWithRename(form, "Text27", "Gruppen", gpextensionNumber);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " (Gruppen)");
            }
        }

        // Hilfsfunktion für Feldsetzung inkl. Umbenennung
        private void SetFieldWithRename(iText.Forms.PdfAcroForm form, string fieldName, string value, string extensionNumber)
        {
            // "Text18" with extension "210" becomes "Text18_210". An empty extension gives
            // "Text18_".
            string newFieldName = fieldName + "_" + extensionNumber;

            // A field the template lacks is skipped without an error. A field already renamed by
            // an earlier call is no longer found under its old name.
            if (form.GetAllFormFields().ContainsKey(fieldName))
            {
                var field = form.GetField(fieldName);
                // The field object was fetched before the rename, so the value is set on the same
                // field under its new name. A null value is written as an empty string.
                field.SetFieldName(newFieldName);
                field.SetValue(value ?? "");
            }
        }





        /// <summary>
        /// Conference settings read by Konferenzdaten. Each holds the trimmed API value as text.
        /// </summary>
        public string lockUntilEntry { get; set; }
        public string closeAtExit { get; set; }
        public string adminAnnounceUserCount { get; set; }
        public string adminAnnounceJoinsLeaves { get; set; }
        public string adminSignalJoinLeave { get; set; }
        public string permanentlyMute { get; set; }
        public string userAnnounceUserCount { get; set; }
        public string userAnnounceJoinsLeaves { get; set; }
        public string userSignalJoinLeave { get; set; }
        public string musicIfSingleUser { get; set; }
        public string userPIN { get; set; }
        public string inboundtrunk { get; set; }


        public string inboundext { get; set; }
        public string adminPIN { get; set; }

        public string serviceCode { get; set; }
        public string serviceNumber { get; set; }
        public string konname { get; set; }
        public string konservicenumber { get; set; }
        public string konservicecode { get; set; }
        public string konexte { get; set; }
        public string kontyp { get; set; }
        public string extensionNumber { get; set; }
        public string displayName { get; set; }


        /// <summary>
        /// Lists the customer's conference services in listView3, one row per conference: name,
        /// service number, service code, extension, type. Errors are shown with
        /// "(Telefonkonferenzen)".
        /// </summary>
        public void Konferenz()
        {
            try
            {
                // All conferences are fetched in one request; there is no paging here.
                URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/conference-services?_offset=0&_pagesize=150000";

                
                HttpWebRequest webRequest = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse();



                Stream responseStream5 = httpWebResponse.GetResponseStream();
                StreamReader streamReader = new StreamReader(responseStream5, Encoding.UTF8);
                string webResponse = streamReader.ReadToEnd();
                webResponse = NormalizeJsonForLegacyModels(webResponse);
                streamReader.Close();
                responseStream5.Close();
                httpWebResponse.Close();

                ZallaVan.Klaase.Klasse1Datum.Rootobject data = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse1Datum.Rootobject>(webResponse);

                // The fields are reset after each item, so a field an item lacks does not keep
                // the previous conference's value.
                for (int i = 0; i < data.total; i++)
                {
                    foreach (ZallaVan.Klaase.Klasse1Datum.Datum d in data.items[i].data)
                    {
                        if (d.name == "name")
                        {
                            konname = d.value.ToString().Trim();
                        }
                        if (d.name == "serviceNumber")
                        {
                            konservicenumber = d.value.ToString().Trim();
                        }
                        if (d.name == "serviceCode")
                        {
                            konservicecode = d.value.ToString().Trim();
                        }

                        if (d.name == "extensionNumber")
                        {
                            konexte = d.value.ToString().Trim();
                        }
                        if (d.name == "type")
                        {
                            kontyp = d.value.ToString().Trim();
                        }
                    }
                    // A conference without an extension number shows its service code in the
                    // extension column.
                    if (konexte == "")
                    {
                        konexte = konservicecode;
                    }
                    // Column 1 holds the service number, which Konferenzdaten later uses as the
                    // code in its URL.
                    listView3.Items.Add(new ListViewItem(new[] { konname, konservicenumber, konservicecode, konexte, kontyp }));

                    konexte = "";
                    konname = "";
                    konservicenumber = "";
                    konservicecode = "";
                    kontyp = "";
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " (Telefonkonferenzen)");
            }
        }


        /// <summary>
        /// For each listView3 row, fetches the conference's settings into the shared properties,
        /// follows its inboundTrunkNumbers link and creates the conference PDF. Each row has its
        /// own try, so one failing conference shows a message and the loop moves on. The progress
        /// dialog is still hidden at the end.
        /// </summary>
        public void Konferenzdaten()
        {
            // Fortschrittsanzeige starten
            int totalConferences = listView3.Items.Count;
            ShowProgress("Telefonkonferenzen werden ausgelesen...", totalConferences);

            for (int i = 0; i < listView3.Items.Count; i++)
            {
                try
                {
                    // Only extensionNumber is cleared per conference. The other settings are
                    // overwritten only when the response contains them.
                    extensionNumber = "";


                    // The code is taken from column 1, the service number written by Konferenz.
                    string code = listView3.Items[i].SubItems[1].Text.Trim();
                    string confname = listView3.Items[i].SubItems[0].Text.Trim();

                    URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/conference-services/" + code + "?_offset=0&_pagesize=150000";

                    // Update vor jedem Telefonkonferenz-Abruf
                    UpdateProgress(i + 1, $"Verarbeite Telefonkonferenz: {confname} (Code: {code})");

                    
                    HttpWebRequest webRequest = CreateApiGetRequest(URLerweiterung);

                    HttpWebResponse httpWebResponse = (HttpWebResponse)webRequest.GetResponse();



                    Stream responseStream5 = httpWebResponse.GetResponseStream();
                    StreamReader streamReader = new StreamReader(responseStream5, Encoding.UTF8);
                    string webResponse = streamReader.ReadToEnd();
                    webResponse = NormalizeJsonForLegacyModels(webResponse);
                    streamReader.Close();
                    responseStream5.Close();
                    httpWebResponse.Close();
                    // The normalized response body is shown in textBox1. Each conference replaces
                    // the previous one's text.
                    textBox1.Text = webResponse;
                    Klaase.Klasse2.Rootobject data = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse2.Rootobject>(webResponse);

                    foreach (ZallaVan.Klaase.Klasse2.Datum d in data.data)
                    {
                        if (d.name == "name")
                        {
                            // This writes the same name property that Gruppen and MehrGruppen use
                            // for group rows.
                            name = d.value.ToString().Trim();
                        }
                        if (d.name == "serviceNumber")
                        {
                            serviceNumber = d.value.ToString().Trim();
                        }
                        if (d.name == "serviceCode")
                        {
                            serviceCode = d.value.ToString().Trim();
                        }

                        if (d.name == "extensionNumber")
                        {
                            extensionNumber = d.value.ToString().Trim();
                        }
                        if (d.name == "displayName")
                        {
                            displayName = d.value.ToString().Trim();
                        }
                        if (d.name == "adminPIN")
                        {
                            adminPIN = d.value.ToString().Trim();
                        }

                        if (d.name == "userPIN")
                        {
                            userPIN = d.value.ToString().Trim();
                        }
                        if (d.name == "language")
                        {
                            language = d.value.ToString().Trim();
                        }


                        if (d.name == "musicIfSingleUser")
                        {
                            musicIfSingleUser = d.value.ToString().Trim();
                        }
                        if (d.name == "userSignalJoinLeave")
                        {
                            userSignalJoinLeave = d.value.ToString().Trim();
                        }

                        if (d.name == "userAnnounceJoinsLeaves")
                        {
                            userAnnounceJoinsLeaves = d.value.ToString().Trim();
                        }
                        if (d.name == "userAnnounceUserCount")
                        {
                            userAnnounceUserCount = d.value.ToString().Trim();
                        }

                        if (d.name == "permanentlyMute")
                        {
                            permanentlyMute = d.value.ToString().Trim();
                        }
                        if (d.name == "adminSignalJoinLeave")
                        {
                            adminSignalJoinLeave = d.value.ToString().Trim();
                        }


                        if (d.name == "lockUntilEntry")
                        {
                            lockUntilEntry = d.value.ToString().Trim();
                        }
                        if (d.name == "adminAnnounceJoinsLeaves")
                        {
                            adminAnnounceJoinsLeaves = d.value.ToString().Trim();
                        }


                        if (d.name == "adminAnnounceUserCount")
                        {
                            adminAnnounceUserCount = d.value.ToString().Trim();
                        }
                        if (d.name == "closeAtExit")
                        {
                            closeAtExit = d.value.ToString().Trim();
                        }

                    }

                    // As with groups, the service code stands in for a missing extension number.
                    if (extensionNumber == "")
                    {
                        extensionNumber = serviceCode;
                    }


                    // Each inboundTrunkNumbers link is followed with its trimmed href before the
                    // PDF is made.
                    foreach (ZallaVan.Klaase.Klasse2.Link l in data.links)
                    {
                        if (l.rel == "inboundTrunkNumbers")
                        {
                            string url = l.href.Trim();
                            inboundkonferenz(url);
                        }
                    }

                    // The PDF is created last so that it can read the settings and inbound data
                    // gathered above. It is skipped if any earlier step for this conference threw.
                    pdferstellenkonferenz(code);
                }
                catch (Exception msg)
                {
                    MessageBox.Show(msg.Message + "KOn");
                }
            }
            // The progress dialog is hidden once all conferences are done.
            HideProgress(); // Schließt den Dialog
        }
    }
}
