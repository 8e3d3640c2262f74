/*
 * Documents a telephony customer's queues and time controls as filled PDF forms, reading each
 * object's settings from the API under /api/customers/{KundenAnlage}. For queues, wartefunktion
 * walks listView5 and, for each row, clears the shared form fields, reads the queue and resolves
 * its announcement links. It then hands off to memberswarte, which chains into timeoutwarte,
 * destinationonreject, inboundwarte and finally pdferstellenwarte; each step writes members of the
 * form that the PDF step later reads. For time controls, zeitsteuerung first fills listView6 with
 * one row per service, and zeitdaten then reads each row's schedule, dates, destinations and
 * timezone before calling inboundzeit and pdferstellenzeit. zielnameauslesen serves both paths,
 * and the flags warteablehnung and zeitzielart decide which field receives the name it resolves;
 * most steps swallow their own exceptions, so a failed request usually leaves its fields empty
 * instead of stopping the run.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Windows.Forms;
using Newtonsoft.Json;
using iText.Kernel.Pdf;
using iText.Forms;
using static ZallaVan.Klaase.Klasse2;
using ZallaVan.Klaase;


namespace ZallaVan.Module.Dokumentation
{
    public partial class Dokumentation : System.Windows.Forms.Form
    {
        /// <summary>
        /// Walks every queue row in listView5 and, for each, fetches its settings, announcements
        /// and members, then writes one PDF per queue through the memberswarte → timeoutwarte →
        /// inboundwarte → pdferstellenwarte chain. A queue whose request fails is reported and the
        /// loop goes on with the next one.
        /// </summary>
        public void wartefunktion()
        {
            // The outer try only makes sure the progress display is hidden when something outside
            // a single row fails, such as reading listView5 itself; errors inside a row go to the
            // inner catch instead.
            try
            {
                int totalWarteschlangen = listView5.Items.Count;
                // The progress maximum is the row count taken once here; UpdateProgress below
                // reports index + 1, so the last row shows the full count, for example 5 of 5.
                ShowProgress("Warteschlangen werden ausgelesen...", totalWarteschlangen);

                // Rows are handled strictly one after another, because every queue value is a
                // shared member of the form that each step of the chain overwrites.
                for (int index = 0; index < listView5.Items.Count; index++)
                {
                    try
                    {
                    // Every field the PDF writer reads is cleared before the next queue is read,
                    // so a queue whose response lacks an entry, or whose announcement or
                    // destination request fails, gets an empty form field rather than the previous
                    // queue's value; warteablehnung is cleared too, so zielnameauslesen starts
                    // each queue in timeout mode.
                    wartename = "";
                    wartenebenstelle = "";
                    warteweight = "";
                    wartetrunk = "";
                    wartetrunkexten = "";
                    gesamtdisplay = "";
                    gesamtexten = "";
                    gesamtpenalty = "";
                    destinationtimeout = "";
                    timeoutdelay = "";
                    joinemptydestination = "";
                    joinempty = "";
                    wartedirection = "";
                    ansage1 = "";
                    ansage2 = "";
                    warteringType = "";
                    wartepositionAnnouncementInterval = "";
                    warteperiodicAnnouncementInterval = "";
                    ansage3 = "";
                    warteselectionStrategy = "";
                    wartememberTimeout = "";
                    ansage4 = "";
                    warteretryTimeout = "";
                    wartememberWrapUpTime = "";
                    wartereportHoldTime = "";
                    warteablehnung = "";
                    // The list supplies the name and the extension; the name may be replaced below
                    // by the API's own "name" entry, while the extension is only ever taken from
                    // column 1.
                    wartename = listView5.Items[index].SubItems[0].Text.Trim();
                    wartenebenstelle = listView5.Items[index].SubItems[1].Text.Trim();
                    // Column 3 holds the queue code that every queue-services URL below is built
                    // from; the row must have at least four columns or this throws, and the catch
                    // below reports it.
                    string code = listView5.Items[index].SubItems[3].Text.Trim();
                    // URLerweiterung is a shared member that every request helper in this file
                    // overwrites, so it only ever holds the path of the latest request; the paging
                    // parameters ask for one page of up to 150000 entries.
                    URLerweiterung = "/api/customers/" + KundenAnlage +
                        "/targets/queue-services/" + code + "?_offset=0&_pagesize=150000";
                    UpdateProgress(index + 1, $"Verarbeite Warteschlange: {wartename} (Code: {code})");

                    HttpWebRequest request = CreateApiGetRequest(URLerweiterung);

                    // A non-success HTTP status makes GetResponse throw a WebException, which the
                    // per-row catch turns into a message box before the loop moves on to the next
                    // row.
                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                    Stream stream = response.GetResponseStream();
                    StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                    string jsonResponse = reader.ReadToEnd();
                    jsonResponse = NormalizeJsonForLegacyModels(jsonResponse);

                    reader.Close();
                    stream.Close();
                    response.Close();

                    Klasse2.Rootobject rootobject = JsonConvert.DeserializeObject<Klasse2.Rootobject>(jsonResponse);

                    // The queue arrives as a flat list of name/value entries plus typed links;
                    // each entry is matched by exact, case-sensitive name, a later entry with the
                    // same name overwrites an earlier one, and names not tested below are ignored.
                    foreach (Klasse2.Datum datum in rootobject.data)
                    {
                        if (datum.name == "name")
                        {
                            wartename = datum.value.ToString().Trim();
                        }
                        if (datum.name == "direction")
                        {
                            wartedirection = datum.value.ToString().Trim();
                        }
                        if (datum.name == "weight")
                        {
                            warteweight = datum.value.ToString().Trim();
                        }
                        if (datum.name == "ringType")
                        {
                            warteringType = datum.value.ToString().Trim();
                        }
                        if (datum.name == "selectionStrategy")
                        {
                            warteselectionStrategy = datum.value.ToString().Trim();
                        }
                        if (datum.name == "retryTimeout")
                        {
                            warteretryTimeout = datum.value.ToString().Trim();
                        }
                        if (datum.name == "reportHoldTime")
                        {
                            wartereportHoldTime = datum.value.ToString().Trim();
                        }
                        if (datum.name == "memberTimeout")
                        {
                            wartememberTimeout = datum.value.ToString().Trim();
                        }
                        if (datum.name == "memberWrapUpTime")
                        {
                            wartememberWrapUpTime = datum.value.ToString().Trim();
                        }
                        if (datum.name == "periodicAnnouncementInterval")
                        {
                            warteperiodicAnnouncementInterval = datum.value.ToString().Trim();
                        }
                        if (datum.name == "positionAnnouncementInterval")
                        {
                            wartepositionAnnouncementInterval = datum.value.ToString().Trim();
                        }
                    }
                    // Links have to be processed after the data entries: the music-on-hold link is
                    // only followed when ringType is CUSTOM, and warteringType is only known once
                    // the data loop above has run.
                    foreach (Klasse2.Link link in rootobject.links)
                    {
                        if (link.rel == "initialAnnouncement")
                        {
                            // Each announcement helper makes its own request and writes only its
                            // own field (ansage1, ansage2, ansage4 or ansage3), so the order of
                            // the links does not matter, and a helper that fails leaves its field
                            // empty.
                            initialannouncem(link.href.Trim());
                        }
                        if (link.rel == "periodicAnnouncement")
                        {
                            periodannouncem(link.href.Trim());
                        }
                        if (link.rel == "memberAnnouncement")
                        {
                            memberannouncem(link.href.Trim());
                        }
                        if (link.rel == "musicOnHoldAnnouncement")
                        {
                            // For any other ring type ansage3 keeps the empty value set at the top
                            // of the row, so the form shows no music-on-hold file.
                            if (warteringType == "CUSTOM")
                            {
                                onhold(link.href.Trim());
                            }

                        }

                    }
                    // memberswarte starts the rest of the chain for this queue; timeout, rejection
                    // target, inbound numbers and the PDF are all reached from inside it, so
                    // control returns here only after those steps have run or one of them has
                    // given up.
                    memberswarte(code);
                    }
                    catch (Exception ex)
                    {
                        // Only failures in this method's own steps land here, for example a row
                        // with fewer than four columns or a failing queue request; they are shown
                        // with a suffix naming the section, and the loop continues with the next
                        // row.
                        MessageBox.Show(ex.Message + " (Warteschlangen)");
                    }
                }
                // HideProgress runs once after the last row and is also called from the outer
                // catch, so the progress display is closed on both paths.
                HideProgress();
            }
            catch
            {
                HideProgress();
            }
        }
        /// <summary>
        /// Fetches the initial-announcement resource at the given link and stores its file name,
        /// taken from the Content-Disposition header, in ansage1, which becomes form field Text35;
        /// any failure is swallowed and ansage1 keeps the empty value wartefunktion set, so the
        /// field stays blank.
        /// </summary>
        public void initialannouncem(string link)
        {
            try
            {
                // The link is used as the queue response gave it, rather than a path built from
                // KundenAnlage and a code.
                URLerweiterung = link;

                HttpWebRequest request = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                string jsonResponse = reader.ReadToEnd();
                jsonResponse = NormalizeJsonForLegacyModels(jsonResponse);

                reader.Close();
                stream.Close();
                response.Close();

                Klasse2.Rootobject rootobject = JsonConvert.DeserializeObject<Klasse2.Rootobject>(jsonResponse);

                WebResponse response1 = request.GetResponse();
                string dateiname = "";
                for (int i = 0; i < response1.Headers.Count; i++)
                {
                    if (response.Headers.Keys[i] == "Content-Disposition")
                    {

                        // The file name is the text between the first pair of double quotes: for
                        // attachment; filename="greeting.wav" the split gives "attachment;
                        // filename=", "greeting.wav" and "", so teile[1] is greeting.wav; a value
                        // without quotes splits into a single part, teile[1] throws, and the catch
                        // leaves ansage1 empty.
                        string[] teile = (response.Headers[i]).Split('"');
                        dateiname = teile[1];
                    }
                }

                // Without a Content-Disposition header dateiname stays empty and ansage1 is set to
                // an empty string.
                ansage1 = dateiname;
                response1.Close();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Same as initialannouncem, but stores the file name in ansage2.
        /// </summary>
        public void periodannouncem(string link)
        {
            try
            {
                URLerweiterung = link;

                HttpWebRequest request = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                string jsonResponse = reader.ReadToEnd();
                jsonResponse = NormalizeJsonForLegacyModels(jsonResponse);

                reader.Close();
                stream.Close();
                response.Close();

                Klasse2.Rootobject rootobject = JsonConvert.DeserializeObject<Klasse2.Rootobject>(jsonResponse);

                WebResponse response1 = request.GetResponse();
                string dateiname = "";
                for (int i = 0; i < response1.Headers.Count; i++)
                {
                    if (response.Headers.Keys[i] == "Content-Disposition")
                    {

                        string[] teile = (response.Headers[i]).Split('"');
                        dateiname = teile[1];
                    }
                }

                // ansage2 becomes form field Text36 of the queue form.
                ansage2 = dateiname;
                response1.Close();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Same as initialannouncem, but stores the file name in ansage4.
        /// </summary>
        public void memberannouncem(string link)
        {
            try
            {
                URLerweiterung = link;

                HttpWebRequest request = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                string jsonResponse = reader.ReadToEnd();
                jsonResponse = NormalizeJsonForLegacyModels(jsonResponse);

                reader.Close();
                stream.Close();
                response.Close();

                Klasse2.Rootobject rootobject = JsonConvert.DeserializeObject<Klasse2.Rootobject>(jsonResponse);

                WebResponse response1 = request.GetResponse();
                string dateiname = "";
                for (int i = 0; i < response1.Headers.Count; i++)
                {
                    if (response.Headers.Keys[i] == "Content-Disposition")
                    {

                        string[] teile = (response.Headers[i]).Split('"');
                        dateiname = teile[1];
                    }
                }

                // ansage4 becomes form field Text43 of the queue form.
                ansage4 = dateiname;
                response1.Close();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Same as initialannouncem without deserializing the body; stores the file name in ansage3.
        /// </summary>
        public void onhold(string link)
        {
            try
            {
                URLerweiterung = link;

                HttpWebRequest request = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                string jsonResponse = reader.ReadToEnd();
                jsonResponse = NormalizeJsonForLegacyModels(jsonResponse);

                reader.Close();
                stream.Close();
                response.Close();

                WebResponse response1 = request.GetResponse();
                string dateiname = "";
                for (int i = 0; i < response1.Headers.Count; i++)
                {
                    if (response.Headers.Keys[i] == "Content-Disposition")
                    {

                        string[] teile = (response.Headers[i]).Split('"');
                        dateiname = teile[1];
                    }
                }

                // ansage3 becomes form field Text40; it is only requested when the queue's ring
                // type is CUSTOM.
                ansage3 = dateiname;
                response1.Close();
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reads the queue's members and builds three parallel columns, display names, extensions
        /// and penalties, with one line per member in response order, for form fields Text28 to
        /// Text30. For a queue whose direction is not OUTBOUND it then continues the chain with
        /// timeoutwarte; for an OUTBOUND queue the chain ends here, so timeout, rejection, inbound
        /// numbers and the PDF are not produced for it. Any exception is swallowed, which also ends
        /// the chain for this queue.
        /// </summary>
        public void memberswarte(string code)
        {
            try
            {
                // The three columns are cleared here as well as in wartefunktion, so a direct call
                // to memberswarte does not append to an earlier queue's members.
                gesamtdisplay = "";
                gesamtexten = "";
                gesamtpenalty = "";
                URLerweiterung = "/api/customers/" + KundenAnlage +
                    "/targets/queue-services/" + code + "/members?_offset=0&_pagesize=150000";

                HttpWebRequest request = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();

                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                string jsonResponse = reader.ReadToEnd();
                jsonResponse = NormalizeJsonForLegacyModels(jsonResponse);

                reader.Close();
                stream.Close();
                response.Close();

                Klaase.klasse4.Rootobject rootobject = JsonConvert.DeserializeObject<Klaase.klasse4.Rootobject>(jsonResponse);

                int index = 0;
                if (rootobject.total > 100)
                {

                }
                else
                {

                    // index walks up to total, so items must hold at least total entries; if it
                    // holds fewer, the indexer throws and the catch ends the chain for this queue.
                    while (index < rootobject.total)
                    {
                        memberpenalty = "";
                        memberdisplayname = "";
                        memberextension = "";

                        foreach (Klaase.klasse4.Datum datum in rootobject.items[index].data)
                        {
                            // The member fields are reset per member, so a member that lacks one
                            // of these entries leaves that line of the column empty.
                            if (datum.name == "penalty")
                            {
                                memberpenalty = datum.value.ToString();
                            }

                            if (datum.name == "displayName")
                            {
                                memberdisplayname = datum.value.ToString();
                            }

                            if (datum.name == "extensionNumber")
                            {
                                memberextension = datum.value.ToString();
                            }
                        }
                        // The first member starts each column without a leading line break and
                        // later members follow Environment.NewLine; for members A (101, penalty 0)
                        // and B (102, penalty 5) the columns become "A" + NewLine + "B", "101" +
                        // NewLine + "102" and "0" + NewLine + "5".
                        if (gesamtdisplay == "")
                        {
                            gesamtdisplay = memberdisplayname;
                        }
                        else
                        {
                            gesamtdisplay = gesamtdisplay + Environment.NewLine + memberdisplayname;
                        }

                        if (gesamtexten == "")
                        {
                            gesamtexten = memberextension;
                        }
                        else
                        {
                            gesamtexten = gesamtexten + Environment.NewLine + memberextension;
                        }

                        if (gesamtpenalty == "")
                        {
                            gesamtpenalty = memberpenalty;
                        }
                        else
                        {
                            gesamtpenalty = gesamtpenalty + Environment.NewLine + memberpenalty;
                        }
                        index++;
                    }
                    // The comparison is exact and case-sensitive, so an empty or differently
                    // spelled direction counts as not OUTBOUND and continues the chain.
                    if (wartedirection == "OUTBOUND")
                    {

                    }
                    else
                    {
                        timeoutwarte(code);
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Name or literal value of the queue's timeout destination; cleared at the start of every
        /// timeoutwarte call and written to form field Text32.
        /// </summary>
        public string destinationontimeout2 { get; set; }
        /// <summary>
        /// Reads the queue's timeout delay into timeoutdelay and its timeout destination into
        /// destinationontimeout2, resolving numeric targets through zielnameauslesen.
        /// destinationonreject and inboundwarte are called after the try block, so even when the
        /// timeout request fails the chain still goes on to the rejection target, the inbound
        /// numbers and the PDF step.
        /// </summary>
        public void timeoutwarte(string code)
        {
            try
            {
                destinationontimeout2 = "";
                URLerweiterung = "/api/customers/" + KundenAnlage +
                    "/targets/queue-services/" + code + "/timeout";

                HttpWebRequest request = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                string jsonResponse = reader.ReadToEnd();
                jsonResponse = NormalizeJsonForLegacyModels(jsonResponse);

                reader.Close();
                stream.Close();
                response.Close();
                Klasse2.Rootobject rootobject = JsonConvert.DeserializeObject<Klasse2.Rootobject>(jsonResponse);
                foreach (Klasse2.Datum datum in rootobject.data)
                {



                    if (datum.name == "timeoutDelay")
                    {
                        // timeoutdelay is not cleared in this method; wartefunktion clears it per
                        // queue, so a response without timeoutDelay gives an empty form field.
                        timeoutdelay = datum.value.ToString().Trim();
                    }
                }
                foreach (Klasse2.Link link in rootobject.links)
                {
                    if (link.rel == "destinationOnTimeout")
                    {
                        // The last path segment decides the kind of target: a number is a target
                        // id resolved by zielnameauslesen to its name, anything else is used literally as the
                        // destination.
                        string[] pfadteile = link.href.Split('/');
                        // Example: an href ending in /targets/42 yields 42, which parses and is
                        // resolved to a name; one ending in /abc stores abc as it is; an href with
                        // a trailing slash yields an empty segment, which does not parse and is
                        // stored as an empty destination.
                        string newvalue = pfadteile[pfadteile.Length - 1];
                        bool isInt = Int32.TryParse(newvalue, out int number);
                        if (isInt == true)
                        {
                            // warteablehnung is not "J" here unless a previous zielnameauslesen call failed before
                            // clearing it, so zielnameauslesen normally writes destinationontimeout2. zeitzielart still
                            // holds whatever the time-control code last set, so zielnameauslesen may also
                            // overwrite destinationallowed or destinationdenied.
                            zielnameauslesen(link.href.Trim());
                        }
                        else
                        {
                            destinationontimeout2 = newvalue;
                        }

                    }
                }
            }
            catch
            {

            }
            // The rejection step has to come before inboundwarte, because inboundwarte ends in
            // pdferstellenwarte, which reads joinempty and joinemptydestination; in the other
            // order the form would be written before these fields are filled.
            destinationonreject(code);
            inboundwarte(code);
        }
        /// <summary>
        /// Reads the queue's inbound trunk numbers and then writes the PDF for the queue.
        /// pdferstellenwarte is called inside the try, so a failing inbound request or unreadable
        /// response is swallowed and no form is written for that queue.
        /// </summary>
        public void inboundwarte(string code)
        {
            try
            {
                URLerweiterung = "/api/customers/" + KundenAnlage +
                    "/targets/queue-services/" + code + "/inbound-trunk-numbers?_offset=0&_pagesize=150000";

                HttpWebRequest request = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                string jsonResponse = reader.ReadToEnd();
                jsonResponse = NormalizeJsonForLegacyModels(jsonResponse);

                reader.Close();
                stream.Close();
                response.Close();
                Klaase.klasse4.Rootobject rootobject = JsonConvert.DeserializeObject<Klaase.klasse4.Rootobject>(jsonResponse);
                int index = 0;
                // Each item overwrites wartetrunk and wartetrunkexten, so after the loop they hold
                // the last item's trunk number and DID extension; with no items they keep the
                // empty values from wartefunktion.
                while (index < rootobject.total)
                {
                    foreach (Klaase.klasse4.Datum datum in rootobject.items[index].data)
                    {
                        if (datum.name == "trunkNumber")
                        {
                            wartetrunk = datum.value.ToString().Trim();
                        }
                        if (datum.name == "didExtension")
                        {
                            wartetrunkexten = datum.value.ToString().Trim();
                        }

                    }
                    index = index + 1;
                }
                // The PDF is written last, after every fetch in the chain has filled its fields,
                // and receives the code for its file name and field suffixes.
                pdferstellenwarte(code);
            }
            catch
            {

            }
        }
        /// <summary>
        /// Resolves a target link to its name. The shared flags choose the destination: warteablehnung ==
        /// "J" means join-empty rejection, otherwise timeout; zeitzielart selects allowed or denied. Callers
        /// must set these flags immediately before the call. warteablehnung is cleared only on success.
        /// </summary>
        public void zielnameauslesen(string link)
        {
            try
            {
                URLerweiterung = link;

                HttpWebRequest request = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                string jsonResponse = reader.ReadToEnd();
                jsonResponse = NormalizeJsonForLegacyModels(jsonResponse);

                reader.Close();
                stream.Close();
                response.Close();

                // The target is read with the time-control model, and only its name entry is used;
                // if several entries are named name, the last one wins.
                Klaase.zeit.Rootobject rootobject = JsonConvert.DeserializeObject<Klaase.zeit.Rootobject>(jsonResponse);
                foreach (Klaase.zeit.Datum datum in rootobject.data)
                {
                    if (datum.name == "name")
                    {
                        // Exactly one of joinemptydestination and destinationontimeout2 is written
                        // per name, while the zeitzielart test below is independent of it, so a
                        // single call can fill one queue field and one time-control field.
                        if (warteablehnung == "J")
                        {
                            joinemptydestination = (datum.value).ToString();
                        }
                        else
                        {
                            destinationontimeout2 = (datum.value).ToString();
                        }
                        if (zeitzielart == "allow")
                        {
                            destinationallowed = datum.value.ToString();
                        }
                        else if (zeitzielart == "denied")
                        {
                            destinationdenied = datum.value.ToString();
                        }


                    }
                }

                warteablehnung = "";
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// Selects the time-control field that zielnameauslesen fills: "allow" for
        /// destinationallowed, "denied" for destinationdenied, anything else neither; zeitdaten
        /// sets it right before each call and nothing resets it afterwards.
        /// </summary>
        public string zeitzielart { get; set; }
        /// <summary>
        /// Destinations of the current time control, either a resolved name or a literal link
        /// segment; zeitdaten clears both per time control and passes them to the ZielErlaubt and
        /// ZielVerweigert fields.
        /// </summary>
        public string destinationallowed { get; set; }
        public string destinationdenied { get; set; }
        public string innerhalb { get; set; }
        public string ausserhalb { get; set; }
        /// <summary>
        /// Set to "J" by destinationonreject right before it resolves a rejection target, and
        /// cleared by zielnameauslesen and by wartefunktion.
        /// </summary>
        public string warteablehnung { get; set; }
        /// <summary>
        /// When joinEmpty is true, the destination text is a fixed placeholder. Otherwise the
        /// rejection target is resolved through zielnameauslesen with warteablehnung set to "J", so the name lands in
        /// joinemptydestination.
        /// </summary>
        public void destinationonreject(string code)
        {
            try
            {
                // The rejection settings sit under the same queue path as the timeout settings,
                // with their own resource name.
                URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/queue-services/" + code + "/destination-on-rejection";

                HttpWebRequest request = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                string jsonResponse = reader.ReadToEnd();
                jsonResponse = NormalizeJsonForLegacyModels(jsonResponse);

                reader.Close();
                stream.Close();
                response.Close();
                Klasse2.Rootobject rootobject = JsonConvert.DeserializeObject<Klasse2.Rootobject>(jsonResponse);
                foreach (Klasse2.Datum datum in rootobject.data)
                {
                    if (datum.name == "joinEmpty")
                    {
                        // The value is trimmed and lower-cased, so True, TRUE and true all select
                        // the fixed placeholder; the same lower-cased string later drives checkbox
                        // Kontrollkästchen48.
                        joinempty = datum.value.ToString().Trim().ToLower();
                        if (joinempty == "true")
                        {
                            joinemptydestination = "Kein Aktion";
                        }
                        else
                        {
                            // The links are only searched when a joinEmpty entry exists and is not
                            // true; without a joinEmpty entry no rejection target is resolved and
                            // joinemptydestination keeps the empty value from wartefunktion.
                            foreach (Klasse2.Link link in rootobject.links)
                            {
                                if (link.rel == "destinationOnRejection")
                                {
                                    string href = link.href.ToString();
                                    // The flag is set immediately before each call, because
                                    // zielnameauslesen clears it once it has written a name; each
                                    // matching link is resolved in turn and the last one wins.
                                    warteablehnung = "J";
                                    zielnameauslesen(href);
                                }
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
        /// Fills the two AcroForm templates from the current shared fields and writes the results
        /// under PDF/warteschlangen/&lt;KundenAnlage&gt;. The queue form gets one file per queue
        /// code, while the overview file has a fixed name and is rewritten on every call with all
        /// rows of listView5, so after the run it reflects the list as a whole.
        /// </summary>
        public void pdferstellenwarte(string code)
        {
            try
            {
                // Both templates are looked up by bare file name, relative to the process's
                // current directory, and are only read; output always goes to separate files.
                string pdfwarte = "warteschlangen.pdf";
                string pdfuebersicht = "nebenstellenuebersicht.pdf";

                // Stelle sicher, dass die Dateien existieren
                if (!File.Exists(pdfwarte) || !File.Exists(pdfuebersicht))
                {
                    MessageBox.Show("Eine der benötigten PDF-Dateien wurde nicht gefunden.");
                    // The missing-template message appears once per queue, since this method runs
                    // once per queue in the chain.
                    return;
                }

                // 📁 Basisverzeichnis für PDF-Ausgabe
                string baseOutputDir = Path.Combine("PDF", "warteschlangen", KundenAnlage);
                // CreateDirectory does nothing when the folder already exists, so it can run for
                // every queue.
                Directory.CreateDirectory(baseOutputDir);

                // 🔢 Zieldateinamen definieren
                string outputWarte = Path.Combine(baseOutputDir, $"warteschlangen_{code}.pdf");
                // The queue code in the form's file name keeps each queue's output apart, while
                // the overview keeps one fixed name per customer folder.
                string outputUebersicht = Path.Combine(baseOutputDir, "warteschlangenuebersicht.pdf");

                // 📥 Warteschlangen-PDF verarbeiten
                using (PdfReader reader1 = new PdfReader(pdfwarte))
                {
                    // The nested using blocks dispose pdfDoc1 first, which writes the filled form
                    // and releases the template before the overview template is opened.
                    using (PdfWriter writer1 = new PdfWriter(outputWarte))
                    {
                        using (PdfDocument pdfDoc1 = new PdfDocument(reader1, writer1))
                        {
                            // The second argument asks iText to create an AcroForm when the
                            // template has none.
                            PdfAcroForm form1 = PdfAcroForm.GetAcroForm(pdfDoc1, true);

                            if (form1 != null)
                            {
								// Field names must match the template exactly; every value comes
								// from the state the chain left behind, so a step that failed
								// contributes an empty string.
								SetFieldWithRename(form1, "Text23", wartename, code);
								SetFieldWithRename(form1, "Text24", wartenebenstelle, code);
								SetFieldWithRename(form1, "Text25", warteweight, code);
								SetFieldWithRename(form1, "Text26", wartetrunk, code);
								SetFieldWithRename(form1, "Text27", wartetrunkexten, code);
								SetFieldWithRename(form1, "Text28", gesamtdisplay, code);
								SetFieldWithRename(form1, "Text29", gesamtexten, code);
								SetFieldWithRename(form1, "Text30", gesamtpenalty, code);
								SetFieldWithRename(form1, "Text31", timeoutdelay, code);
								SetFieldWithRename(form1, "Text32", destinationontimeout2, code);
								SetFieldWithRename(form1, "Text33", joinemptydestination, code);
								SetFieldWithRename(form1, "Text34", wartedirection, code);
								SetFieldWithRename(form1, "Text35", ansage1, code);
								SetFieldWithRename(form1, "Text36", ansage2, code);
								SetFieldWithRename(form1, "Text37", warteringType, code);
								SetFieldWithRename(form1, "Text38", wartepositionAnnouncementInterval, code);
								SetFieldWithRename(form1, "Text39", warteperiodicAnnouncementInterval, code);
								SetFieldWithRename(form1, "Text40", ansage3, code);
								SetFieldWithRename(form1, "Text41", warteselectionStrategy, code);
								SetFieldWithRename(form1, "Text42", wartememberTimeout, code);
								SetFieldWithRename(form1, "Text43", ansage4, code);
								SetFieldWithRename(form1, "Text44", warteretryTimeout, code);
								SetFieldWithRename(form1, "Text45", wartememberWrapUpTime, code);
								// Checkbox values are converted to the form's yes/no states;
								// joinempty is already lower-cased for this.
								SetFieldWithRename(form1, "Kontrollkästchen48", ToJaNein(joinempty), code);
								SetFieldWithRename(form1, "Kontrollkästchen47", ToJaNein(wartereportHoldTime), code);

                            }
                        }
                    }
                }

                // 📥 Übersicht PDF verarbeiten
                using (PdfReader reader2 = new PdfReader(pdfuebersicht))
                {
                    using (PdfWriter writer2 = new PdfWriter(outputUebersicht))
                    {
                        using (PdfDocument pdfDoc2 = new PdfDocument(reader2, writer2))
                        {
                            PdfAcroForm form2 = PdfAcroForm.GetAcroForm(pdfDoc2, true);

                            if (form2 != null)
                            {
                                string name = "";
                                string nebenstelle = "";

                                // The overview lists every row of listView5, one name and one
                                // extension per line, whether or not a form was produced for that
                                // queue; the Trim below removes the trailing line break.
                                foreach (ListViewItem item in listView5.Items)
                                {
                                    name += item.SubItems[0].Text + Environment.NewLine;
                                    nebenstelle += item.SubItems[1].Text + Environment.NewLine;
                                }

                                // A fixed suffix, because warteschlangen.pdf has a field Text27 too,
                                // which gets the code.
                                SetFieldWithRename(form2, "Text16", name.Trim(), "Warteschlangenuebersicht");
                                SetFieldWithRename(form2, "Text17", nebenstelle.Trim(), "Warteschlangenuebersicht");
                                SetFieldWithRename(form2, "Text27", "Warteschlangen", "Warteschlangenuebersicht");
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Template or output errors are shown with the section suffix and swallowed, so
                // wartefunktion continues with the next queue.
                MessageBox.Show(ex.Message + " (Warteschlangen)");
            }
        }


        #region Zeitebene



        /// <summary>
        /// Fills listView6 with one row per time-control service: service number, name, and
        /// extension, or the service code when the service has no extension; zeitdaten later reads
        /// these three columns by position. The list is not cleared here, and any failure, from the
        /// request to parsing, is swallowed and keeps only the rows added so far.
        /// </summary>
        public void zeitsteuerung()
        {
            // These locals carry the current item's values from the inner loop to the row add;
            // comboname and combonr, by contrast, are form properties.
            string extension2 = "";
            string serviceCode = "";
            try
            {
                #region

                URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/time-control-services?_offset=0&_pagesize=150000";

                HttpWebRequest request = CreateApiGetRequest(URLerweiterung);

                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                Stream stream = response.GetResponseStream();
                StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                string jsonResponse = reader.ReadToEnd();
                jsonResponse = NormalizeJsonForLegacyModels(jsonResponse);

                reader.Close();
                stream.Close();
                response.Close();

                #endregion
                Klaase.klasse7.RootObject rootobject = JsonConvert.DeserializeObject<Klaase.klasse7.RootObject>(jsonResponse);
                int index = 0;
                // When more than 100 services exist, only the total and a starting offset of "0"
                // are recorded in Gesamtanzahl and offset, and this method adds no rows.
                if (Convert.ToInt32(rootobject.total) > 100)
                {
                    Gesamtanzahl = (rootobject.total).ToString();
                    offset = "0";

                }
                else
                {
                    // The loop is bounded by the number of returned items.
                    while (index < rootobject.items.Count)
                    {
                        foreach (Klaase.klasse7.Datum datum in rootobject.items[index].data)
                        {
                            if (datum.name == "name")
                            {
                                comboname = datum.value.ToString().Trim();
                            }
                            if (datum.name == "serviceNumber")
                            {
                                combonr = datum.value.ToString().Trim();
                            }
                            if (datum.name == "serviceCode")
                            {
                                serviceCode = datum.value.ToString().Trim();
                            }
                            if (datum.name == "extensionNumber")
                            {
                                extension2 = datum.value.ToString().Trim();
                            }
                        }

                        // extension2, serviceCode, comboname and combonr are reset per item, so an
                        // item missing one of them does not reuse the previous item's value.
                        index++;
                        string combon1 = combonr.Trim();
                        string combona1 = comboname.Trim();
                        // Example: an item with an empty extension and serviceCode S gets S in
                        // column 2; an item with neither gets an empty column.
                        if (string.IsNullOrEmpty(extension2))
                        {
                            extension2 = serviceCode;
                        }
                        // The column order number, name, extension is what zeitdaten reads as
                        // SubItems 0, 1 and 2.
                        listView6.Items.Add(new ListViewItem(new string[] { combon1, combona1, extension2 }));
                        extension2 = "";
                        serviceCode = "";
                        comboname = "";
                        combonr = "";
                    }

                }
            }
            catch
            {

            }
        }



        /// <summary>
        /// Scratch values for the row being built in zeitsteuerung, cleared after each row is
        /// added.
        /// </summary>
        public string comboname { get; set; }
        public string combonr { get; set; }
        /// <summary>
        /// The schedule fields below are overwritten by zeitdaten from response entries of the same
        /// name; values taken through the "\n\r" split keep a leading carriage return until
        /// pdferstellenzeit trims them.
        /// </summary>
        public string evaluationStrategy { get; set; }
        public string fromDay { get; set; }
        public string fromTimeofDay { get; set; }
        public string toDay { get; set; }
        public string totimeofday { get; set; }
        public string timezone { get; set; }
        /// <summary>
        /// Cleaned text of the whole date arrays; the individual dates that reach the PDF come from
        /// listView7 and listView8.
        /// </summary>
        public string referralallowed { get; set; }
        public string referraldenied { get; set; }
        /// <summary>
        /// Number and name of the time control being processed, taken from listView6 columns 0 and
        /// 1.
        /// </summary>
        public string zeitsteuerungsnummer { get; set; }
        public string zeitsteuerungsname { get; set; }
        /// <summary>
        /// For every time control in listView6, reads its schedule, timezone, allowed and denied
        /// destinations and holiday dates, then writes its inbound data and PDF. listView7 and
        /// listView8 are cleared for each time control, so its page lists only its own dates.
        /// </summary>
        public void zeitdaten()
        {
            // There is no per-row catch here: the first exception, such as an unreadable date or a
            // failing request, ends the whole loop at the outer catch, which only hides the
            // progress display, so time controls before it have their PDFs and later ones do not.
            try
            {
                int totalZeit = listView6.Items.Count;
                ShowProgress("Zeitsteuerungen werden ausgelesen...", totalZeit);

                for (int index = 0; index < listView6.Items.Count; index++)
                {
                    zeitsteuerungsnummer = listView6.Items[index].SubItems[0].Text.Trim();
                    zeitsteuerungsname = listView6.Items[index].SubItems[1].Text.Trim();
                    // Both lists are read as they stand by pdferstellenzeit, so without clearing
                    // them dates would pile up across time controls.
                    listView7.Items.Clear();
                    listView8.Items.Clear();
                    // Cleared so the fallback from list column 2 below applies when the response
                    // has no extensionNumber, and so a missing destination link stays empty.
                    extensionNumber = "";
                    destinationallowed = "";
                    destinationdenied = "";
                    // The per-service URL is built from column 0, the service number that
                    // zeitsteuerung stored.
                    URLerweiterung = "/api/customers/" + KundenAnlage + "/targets/time-control-services/" + zeitsteuerungsnummer + "?_offset=0&_pagesize=150000";
                    UpdateProgress(index + 1, $"Verarbeite Zeitsteuerung: {zeitsteuerungsname} (Code: {zeitsteuerungsnummer})");


                    #region 
                    HttpWebRequest request = CreateApiGetRequest(URLerweiterung);

                    HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                    Stream stream = response.GetResponseStream();
                    StreamReader reader = new StreamReader(stream, System.Text.Encoding.UTF8);
                    string jsonResponse = reader.ReadToEnd();
                    jsonResponse = NormalizeJsonForLegacyModels(jsonResponse);

                    reader.Close();
                    stream.Close();
                    response.Close();

                    if (zeitsteuerungsnummer == "6")
                    {
                        textBox1.Text = jsonResponse;
                    }
                    #endregion


                    Klaase.zeit.Rootobject rootobject = JsonConvert.DeserializeObject<Klaase.zeit.Rootobject>(jsonResponse);
                    foreach (Klaase.zeit.Datum datum in rootobject.data)
                    {
                        // Joining name and value with "\n\r" and splitting on '\n' gives words[0]
                        // = name and words[1] = "\r" + value; a value containing a line feed is
                        // cut there, so words[1] keeps only its first line, and a null value
                        // yields words[1] = "\r".
                        string comLine = (datum.name + "\n\r" + ((datum.value == null) ? null : datum.value.ToString()));
                        string[] words = comLine.Split('\n');
                        if (words[0] == "timezone")
                        {
                            timezone = words[1];
                        }
                        if (words[0] == "displayName")
                        {
                            displayName = words[1];
                        }
                        if (words[0] == "extensionNumber")
                        {
                            extensionNumber = words[1];
                        }
                        if (words[0] == "evaluationStrategy")
                        {
                            evaluationStrategy = words[1];
                        }
                        if (words[0] == "fromDay")
                        {
                            fromDay = words[1];
                        }
                        if (words[0] == "fromTimeOfDay")
                        {
                            fromTimeofDay = words[1];
                        }
                        if (words[0] == "toDay")
                        {
                            toDay = words[1];
                        }
                        if (words[0] == "toTimeOfDay")
                        {
                            totimeofday = words[1];
                        }
                        if (words[0] == "referralAllowed")
                        {
                            // Strips brackets and line breaks from the date array, e.g.
                            // ["2024-12-24", "2024-12-25"]. The separator '", ' is rewritten to
                            // '"-' and split on as a whole, so ISO dates, which contain '-'
                            // themselves, stay whole dates.
                            string result = (datum.value).ToString().Replace(']', ' ').Replace('[', ' ').Replace("\r", "").Replace("\n", "").Trim();
                            referralallowed = result;
                            string result2 = result.Replace("\", ", "\"-");
                            string[] array = result2.Split(new[] { "\"-" }, StringSplitOptions.None);

                            foreach (string data in array)
                            {
                                if (data == "\n")
                                {
                                    continue;
                                }
                                else
                                {
                                    string data2 = data.Trim();
                                    var foundItem = listView7.FindItemWithText(data2);
                                    if (foundItem == null)
                                    {
                                        string datumtext = data2.Replace("\\", "").Replace('"', ' ');
                                        if (datumtext == "")
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            // Dates before today are skipped, so only current and
                                            // future dates are listed; Convert.ToDateTime uses the
                                            // current culture and throws on text it cannot read,
                                            // which ends zeitdaten at its outer catch.
                                            if (Convert.ToDateTime(datumtext) < DateTime.Today)
                                            {
                                                continue;
                                            }
                                            else
                                            {
                                                string tag = data2.Replace("\"", "").Trim();
                                                // Allowed dates are listed as the API wrote them,
                                                // with only the quotes removed, while denied dates
                                                // below are reformatted.
                                                listView7.Items.Add(tag.Trim());
                                            }
                                        }
                                    }
                                }

                            }

                        }
                        if (words[0] == "referralDenied")
                        {
                            string result = (datum.value).ToString().Replace(']', ' ').Replace('[', ' ').Replace("\r", "").Replace("\n", "").Trim();
                            referraldenied = result;
                            string result2 = result.Replace("\", ", "\"-");
                            string[] array = result2.Split(new[] { "\"-" }, StringSplitOptions.None);
                            foreach (string data in array)
                            {
                                if (data == "\n")
                                {
                                    continue;
                                }
                                // Each denied entry goes through the same cleaning and
                                // today-or-later filter as the allowed ones.
                                string data2 = data.Trim();
                                var foundItem = listView8.FindItemWithText(data2);
                                if (foundItem == null)
                                {
                                    string datumtext = data2.Replace("\\", "").Replace('"', ' ');
                                    if (datumtext == "")
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        if (Convert.ToDateTime(datumtext) < DateTime.Today)
                                        {
                                            continue;
                                        }
                                        else
                                        {
                                            string tag = data2.Replace("\"", "").Trim();
                                            DateTime tagesdatum = DateTime.Parse((tag.Trim()));
                                            // The unquoted text is parsed again and written as
                                            // day.month.year, so year-month-day input is shown in
                                            // dd.MM.yyyy form.
                                            listView8.Items.Add(tagesdatum.ToString("dd.MM.yyyy"));
                                        }
                                    }
                                }
                            }


                        }
                    }

                    // Column 2 of listView6 holds the extension or, when the service had none, the
                    // service code chosen in zeitsteuerung.
                    if ((extensionNumber.Trim() == ""))
                    {
                        extensionNumber = listView6.Items[index].SubItems[2].Text.Trim();
                    }

                    // As in timeoutwarte, numeric link ends are resolved to names through zielnameauslesen with
                    // zeitzielart selecting the target field; other link ends are used literally.
                    foreach (Klaase.zeit.Link link in rootobject.links)
                    {
                        if (link.rel == "destinationIfAllowed")
                        {
                            string[] urlname = link.href.Split('/');
                            string newvalue = urlname[urlname.Length - 1];
                            bool isInt = Int32.TryParse(newvalue, out int number);
                            if (isInt == true)
                            {
								// zeitzielart has to be set before the call, because
								// zielnameauslesen reads it to decide which of the two destination
								// fields gets the name.
								zeitzielart = "allow";
                                zielnameauslesen(link.href.Trim());
                            }
                            else
                            {
                                destinationallowed = newvalue;
                            }
						}
                        if (link.rel == "destinationIfDenied")
                        {
                            string[] urlname = link.href.Split('/');
                            string newvalue = urlname[urlname.Length - 1];
                            bool isInt = Int32.TryParse(newvalue, out int number);
                            if (isInt == true)
                            {
                                zeitzielart = "denied";
                                zielnameauslesen(link.href.Trim());
                            }
                            else
                            {
                                destinationdenied = newvalue;
                            }
                        }

                        if (link.rel == "timezone")
                        {


                            // A leading '/' marks a link to a timezone resource whose last segment
                            // is region.zone. It is split on '.': zone first, then the part before
                            // it as region. Without a '.' the segment is both. An empty href throws
                            // in Substring.
                            string first = link.href.Substring(0, 1);
                            if (first == "/")
                            {
                                string[] urlname = link.href.Trim().Split('/');

                                string[] newvalue = urlname[urlname.Length - 1].Split('.');


                                timezone = newvalue[newvalue.Length - 1];
                                region = newvalue[0];
                            }
                            else
                            {
                                // A non-path href serves as both timezone and region; the value
                                // inherit, in any letter case, replaces both with the values from
                                // Customeroptions.
                                timezone = link.href.Trim();
                                region = link.href.Trim();
                                if (timezone.ToLower() == "inherit")
                                {
                                    Customeroptions();
                                }

                            }

                        }
                    }

                    // inboundzeit must run before pdferstellenzeit, since it fills inboundtrunk
                    // and inboundext, which the PDF reads.
                    inboundzeit(zeitsteuerungsnummer);
                    pdferstellenzeit(zeitsteuerungsnummer);


                }
                HideProgress();
            }
            catch
            {
                HideProgress();

            }

        }



        /// <summary>
        /// Reads the customer options and takes region and zone from the timezone link, as
        /// Customeroptionsfax does. It is used when a time control's timezone is "inherit".
        /// </summary>
        public void Customeroptions()
        {
            try
            {
                // When AnlagenZeitzone returns null, region and timezone keep the inherit text
                // that zeitdaten set just before.
                string[] tz = AnlagenZeitzone();
                if (tz != null)
                {
                    region = tz[0];
                    timezone = tz[1];
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Reads the inbound numbers of one time control into inboundtrunk and inboundext, the same
        /// collection the conferences read.
        /// </summary>
        public void inboundzeit(string nr)
        {
            // The path matches the queue inbound path, with time-control-services in place of
            // queue-services and the time control's number as the id.
            inboundkonferenz("/api/customers/" + KundenAnlage + "/targets/time-control-services/" + nr + "/inbound-trunk-numbers?_offset=0&_pagesize=150000");
        }

        /// <summary>
        /// Fills Zeitsteuerung.pdf for one time control and rewrites the overview from listView6.
        /// The allowed and denied dates are this time control's, as zeitdaten put them in listView7
        /// and listView8.
        /// </summary>
        public void pdferstellenzeit(string nr)
        {
            // Each date is followed by a line break, and the Trim below removes the last one, so
            // an empty list gives an empty field and three dates give three lines.
            string erlaubt = "";
            string verweigert = "";
            foreach (ListViewItem item in listView7.Items)
            {
                erlaubt += item.Text + Environment.NewLine;
            }
            foreach (ListViewItem item in listView8.Items)
            {
                verweigert += item.Text + Environment.NewLine;
            }

            // The fields read through the "\n\r" split start with '\r', hence the Trim. The overview
            // lists listView6's names (column 1) and extensions (column 2).
            pdferstellendienst("Zeitsteuerung", nr, listView6, "Zeitsteuerungen", new Dictionary<string, string>
            {
                { "Name", zeitsteuerungsname },
                { "Nebenstelle", extensionNumber?.Trim() },
                { "Rufnummern", inboundtrunk },
                { "Durchwahlen", inboundext },
                { "Auswertung", evaluationStrategy?.Trim() },
                { "VonTag", fromDay?.Trim() },
                { "VonUhrzeit", fromTimeofDay?.Trim() },
                { "BisTag", toDay?.Trim() },
                { "BisUhrzeit", totimeofday?.Trim() },
                { "Region", region },
                { "Zeitzone", timezone?.Trim() },
                { "ZielErlaubt", destinationallowed },
                { "ZielVerweigert", destinationdenied },
                { "TageErlaubt", erlaubt.Trim() },
                { "TageVerweigert", verweigert.Trim() },
            }, 1, 2);
        }

        #endregion
    }
}
