using iText.Forms;
using iText.Kernel.Pdf;
using ZallaVan.Klaase;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZallaVan.Module.Dokumentation
{
    public partial class Dokumentation : Form
    {
        /// <summary>
        /// Builds a centred panel with a title, a status line, a counter and a bar whose maximum is
        /// maxValue, and adds it on top of the form. Only one panel exists at a time. Callers in
        /// this file pass 0 when the number of steps is not known, which gives a bar with Maximum 0
        /// and the counter "0 / 0".
        /// </summary>
        public void ShowProgress(string startText = "Vorgang wird ausgeführt...", int maxValue = 100)
        {
            // totalSteps is only the denominator of the counter text; the bar's own range comes
            // from progressBar.Maximum.
            totalSteps = maxValue;

            // Schutz: Falls bereits einer sichtbar ist, nicht doppelt anlegen
            if (progressPanel != null && progressPanel.Visible)
            {
                // Reuse path: progressBar.Maximum keeps its earlier value here and only totalSteps
                // changes. After a call with a different maxValue, the counter shows the new total
                // while UpdateProgress still clamps to the old maximum.
                lblProgressStatus.Text = startText;
                lblProgressCount.Text = $"0 / {totalSteps}";
                progressBar.Value = 0;
                return;
            }

            // Panel erstellen
            progressPanel = new Panel()
            {
                Size = new Size(420, 140),
                BackColor = Color.WhiteSmoke,
                BorderStyle = BorderStyle.FixedSingle,
                Visible = true,
                Anchor = AnchorStyles.None // Zentrierung wird manuell gesteuert
            };

            // Position: immer mittig zur aktuellen Formgröße
            progressPanel.Location = new Point(
                (this.ClientSize.Width - progressPanel.Width) / 2,
                (this.ClientSize.Height - progressPanel.Height) / 2
            );

            // --- Titel ---
            lblProgressTitle = new Label()
            {
                Text = "Bitte warten...",
                Font = new Font("Segoe UI", 11, FontStyle.Bold),
                ForeColor = Color.SteelBlue,
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Top,
                Height = 35
            };

            // --- Statusanzeige ---
            lblProgressStatus = new Label()
            {
                Text = startText,
                Font = new Font("Segoe UI", 10, FontStyle.Regular),
                ForeColor = Color.Black,
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Fill
            };

            // --- Zählerzeile (z. B. 2 / 10) ---
            lblProgressCount = new Label()
            {
                Text = $"0 / {totalSteps}",
                Font = new Font("Segoe UI", 9, FontStyle.Italic),
                ForeColor = Color.Gray,
                TextAlign = ContentAlignment.MiddleCenter,
                Dock = DockStyle.Bottom,
                Height = 20
            };

            // --- Fortschrittsbalken ---
            progressBar = new ProgressBar()
            {
                Dock = DockStyle.Bottom,
                Height = 20,
                Style = ProgressBarStyle.Continuous,
                Minimum = 0,
                Maximum = maxValue,
                Value = 0
            };

            // --- Komponenten zusammenfügen ---
            progressPanel.Controls.Add(lblProgressStatus);
            // Docked controls are laid out starting from the one added last. progressBar takes the
            // bottom edge, lblProgressCount sits above it, and the title takes the top. The Fill
            // status label, added first, gets the space left between them, so changing the order
            // of these Add calls changes the layout.
            progressPanel.Controls.Add(lblProgressTitle);
            progressPanel.Controls.Add(lblProgressCount);
            progressPanel.Controls.Add(progressBar);

            // --- Im Formular anzeigen ---
            this.Controls.Add(progressPanel);
            // A control added to Controls lies behind those already there, so without BringToFront
            // the form's other controls would cover the panel.
            progressPanel.BringToFront();
            // The run executes on the UI thread, so DoEvents lets the panel paint before the next
            // blocking step begins. It also handles any other queued input, such as clicks, at
            // this point.
            Application.DoEvents();
        }



        /// <summary>
        /// Moves the bar to value and replaces the status line only when statusText is non-empty.
        /// When no panel exists it returns at once, so calls after HideProgress do nothing.
        /// </summary>
        public void UpdateProgress(int value, string statusText = null)
        {
            if (progressPanel == null) return;

            // Wert absichern
            if (value < progressBar.Minimum) value = progressBar.Minimum;
            // Clamped to the bar's range before assignment, because setting ProgressBar.Value
            // outside Minimum..Maximum throws. Example: with Maximum 10 and totalSteps 10, a value
            // of 12 becomes 10 and the counter reads "10 / 10". With Maximum 0, every value
            // becomes 0.
            if (value > progressBar.Maximum) value = progressBar.Maximum;

            // Fortschritt setzen
            progressBar.Value = value;

            // Statustext optional aktualisieren
            if (!string.IsNullOrEmpty(statusText))
                lblProgressStatus.Text = statusText;

            // Zähler anzeigen (z. B. 3 / 10)
            lblProgressCount.Text = $"{value} / {totalSteps}";

            // UI kurz aktualisieren, ohne zu blockieren
            Application.DoEvents();
        }


        /// <summary>
        /// Shows a finished state, waits 400 ms on the UI thread, then removes and disposes the
        /// panel and clears every reference. Afterwards the next ShowProgress builds a fresh panel
        /// and UpdateProgress does nothing. With no panel it returns at once, so the repeated calls
        /// in buttondruecken do no work once the panel is gone.
        /// </summary>
        public void HideProgress()
        {
            if (progressPanel == null) return;

            // Abschlussanzeige kurz zeigen
            lblProgressStatus.Text = "Fertig!";
            // The counter uses the bar's Maximum, not totalSteps, so a panel started with 0 ends
            // showing "0 / 0".
            lblProgressCount.Text = $"{progressBar.Maximum} / {progressBar.Maximum}";
            Application.DoEvents();

            // Kurze Pause für visuelle Wirkung
            System.Threading.Thread.Sleep(400);

            // Panel korrekt entfernen
            this.Controls.Remove(progressPanel);

            // Disposing the panel also disposes the labels and bar it contains. The fields are
            // nulled next so that nothing keeps using the disposed controls.
            progressPanel.Dispose();


            // Alles zurücksetzen
            progressPanel = null;
            lblProgressStatus = null;
            lblProgressTitle = null;
            lblProgressCount = null;
            progressBar = null;
        }


        /// <summary>
        /// Fills listView1 with the nine categories the user can tick. The first column's text is
        /// the key buttondruecken switches on, so it must match the case labels exactly. The order
        /// added here is the order in which the categories are processed.
        /// </summary>
        private void Dokumentation_Load(object sender, EventArgs e)
        {
            // Neue ListViewItem mit Nebenstellen erstellen
            listView1.Items.Add(new ListViewItem(new[] { "Nebenstellen", "Nebenstellenkonfiguration wird Dokumentiert" }));
            // Neue ListViewItem mit Gruppen erstellen
            listView1.Items.Add(new ListViewItem(new[] { "Gruppen", "Alle Gruppeneinstellungen sowie die Mitglieder werden Dokumentiert" }));
            // Neue ListViewItem mit Skills erstellen
            listView1.Items.Add(new ListViewItem(new[] { "Skills", "Alle Skillseinstellungen sowie die Mitglieder werden Dokumentiert" }));

            // Neue ListViewItem mit Warteschlangen erstellen
            listView1.Items.Add(new ListViewItem(new[] { "Warteschlangen", "Alle Warteschlangeneinstellungen sowie die Mitglieder werden Dokumentiert" }));
            // Neue ListViewItem mit Zeitsteuerung erstellen
            listView1.Items.Add(new ListViewItem(new[] { "Zeitsteuerung", "Alle Zeitsteuerungen mit den Festen Tagen wird Dokumentiert" }));
            // Neue ListViewItem mit Geräte erstellen
            listView1.Items.Add(new ListViewItem(new[] { "Geräte", "Alle Geräte mit Ihren Einstellungen werden Dokumentiert" }));
            // Neue ListViewItem mit Faxe erstellen
            listView1.Items.Add(new ListViewItem(new[] { "Faxe", "Alle Faxe mit Ihren Einstellungen werden Dokumentiert" }));
            // Neue ListViewItem mit Sprachdialoge erstellen
            listView1.Items.Add(new ListViewItem(new[] { "Sprachdialoge", "Alle Sprachdialoge werden dokumentiert" }));
            // Neue ListViewItem mit Telefonkonferenzen erstellen
            listView1.Items.Add(new ListViewItem(new[] { "Telefonkonferenzen", "Alle Telefonkonferenzen werden Dokumentiert mit den PINs" }));
        }

        /// <summary>
        /// Builds the signature for a POST request. hashstring is the request body: its MD5 as
        /// lowercase hex goes into the signed text. The result lands in signatur.
        /// URLerweiterung must already hold the target path, because it is the last line of the
        /// signed text.
        /// </summary>
        public void MD5post(string hashstring)
        {
            //Get URL with MD5 coded password
            MD5 md5 = new MD5CryptoServiceProvider();
            // The body is hashed as UTF-8 bytes. "x2" writes each of the 16 hash bytes as two hex
            // digits, so contentMd5 is always 32 characters.
            byte[] Quellemd5 = Encoding.UTF8.GetBytes(hashstring);
            byte[] Zielmd5 = md5.ComputeHash(Quellemd5);
            StringBuilder md5hex = new StringBuilder();
            for (int i = 0; i < Zielmd5.Length; i++)
            {
                md5hex.Append(Zielmd5[i].ToString("x2"));
            }

            //Start HMAC Coding with SecretKey
            contentMd5 = md5hex.ToString();
            // Format "r" gives the RFC 1123 pattern with weekday, day, month name, year, time and
            // "GMT". zeit, contentMd5 and signatur are fields, not locals, so they outlast this
            // call.
            zeit = string.Format("{0:r}", DateTime.Now.ToUniversalTime());
            // The key and the signed text are encoded with Encoding.Default, while the body hash
            // uses UTF-8. Any non-ASCII characters in SecretKey or URLerweiterung therefore turn
            // into bytes chosen by the platform's default encoding.
            byte[] key = Encoding.Default.GetBytes(SecretKey);
            // Five parts joined by single "\n" with no trailing newline: method, body MD5, content
            // type, date, path. Changing any part or their order gives a different signature.
            string zu_hashender_text = methodepost + "\n" + contentMd5 + "\n" + contenttype + "\n" + zeit + "\n" + URLerweiterung;

            var hmac = new HMACSHA1(key);
            var textbytes = Encoding.Default.GetBytes(zu_hashender_text);
            var signaturBytes = hmac.ComputeHash(textbytes);
            // The 20 bytes of HMAC-SHA1 encode to a 28-character Base64 string.
            signatur = Convert.ToBase64String(signaturBytes);
        }


        /// <summary>
        /// Same steps as MD5post, except that methodeput begins the signed text. URLerweiterung
        /// must hold the path before the call, and contentMd5, zeit and signatur are overwritten.
        /// </summary>
        public void MD5put(string hashstring)
        {
            //Get URL with MD5 coded password
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] Quellemd5 = Encoding.UTF8.GetBytes(hashstring);
            byte[] Zielmd5 = md5.ComputeHash(Quellemd5);
            StringBuilder md5hex = new StringBuilder();
            for (int i = 0; i < Zielmd5.Length; i++)
            {
                md5hex.Append(Zielmd5[i].ToString("x2"));
            }

            //Start HMAC Coding with SecretKey
            contentMd5 = md5hex.ToString();
            zeit = string.Format("{0:r}", DateTime.Now.ToUniversalTime());
            byte[] key = Encoding.Default.GetBytes(SecretKey);
            string zu_hashender_text = methodeput + "\n" + contentMd5 + "\n" + contenttype + "\n" + zeit + "\n" + URLerweiterung;

            var hmac = new HMACSHA1(key);
            var textbytes = Encoding.Default.GetBytes(zu_hashender_text);
            var signaturBytes = hmac.ComputeHash(textbytes);
            signatur = Convert.ToBase64String(signaturBytes);
        }

        /// <summary>
        /// Signature for a GET without a body. It hashes the empty string, so contentMd5 is the MD5
        /// of zero bytes, and methodeget begins the signed text. URLerweiterung must already hold
        /// the path.
        /// </summary>
        public void MD5()
        {
            string post = "";

            //Get URL with MD5 coded password
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] Quellemd5 = Encoding.UTF8.GetBytes(post);
            byte[] Zielmd5 = md5.ComputeHash(Quellemd5);
            StringBuilder md5hex = new StringBuilder();
            for (int i = 0; i < Zielmd5.Length; i++)
            {
                md5hex.Append(Zielmd5[i].ToString("x2"));
            }

            //Start HMAC Coding with SecretKey
            contentMd5 = md5hex.ToString();
            zeit = string.Format("{0:r}", DateTime.Now.ToUniversalTime());
            byte[] key = Encoding.Default.GetBytes(SecretKey);
            string zu_hashender_text = methodeget + "\n" + contentMd5 + "\n" + contenttype + "\n" + zeit + "\n" + URLerweiterung;

            var hmac = new HMACSHA1(key);
            var textbytes = Encoding.Default.GetBytes(zu_hashender_text);
            var signaturBytes = hmac.ComputeHash(textbytes);
            signatur = Convert.ToBase64String(signaturBytes);
        }

        /// <summary>
        /// Generic GET of the path in URLerweiterung, deserialized into T. Any failure, from the
        /// network call to the JSON parse, is shown in a message box and yields default(T), which
        /// is null for classes. Callers must check the result before using it.
        /// </summary>
        private T FetchDataFromApi<T>()
        {
            try
            {
                // API-Request erstellen
                HttpWebRequest request = CreateApiGetRequest(this.URLerweiterung);

                // Antwort abrufen
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
                using (Stream stream = response.GetResponseStream())
                using (StreamReader reader = new StreamReader(stream, Encoding.UTF8))
                {
                    // JSON-Daten lesen und in das gewünschte Objekt deserialisieren
                    string json = NormalizeJsonForLegacyModels(reader.ReadToEnd());

                    // The text has already passed NormalizeJsonForLegacyModels. A body that is the
                    // JSON literal null also makes the result null.
                    return JsonConvert.DeserializeObject<T>(json);
                }
            }
            catch (Exception ex)
            {
                // Fehlerbehandlung
                MessageBox.Show($"API request error: {ex.Message}");
                return default;
            }
        }

        /// <summary>
        /// The button's own caption is the toggle state. "alle auswählen" ticks every row and
        /// switches the caption to "alle abwählen"; any other caption unticks every row and
        /// switches it back. The caption must stay exactly "alle auswählen" for ticking to happen.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            // Überprüfen, ob der Button-Text "alle auswählen" ist
            if (button1.Text == "alle auswählen")
            {
                // Alle Elemente in listView1 auswählen
                for (int i = 0; i < listView1.Items.Count; i++)
                {
                    listView1.Items[i].Checked = true;
                }
                // Button-Text ändern
                button1.Text = "alle abwählen";
            }
            else
            {
                // Alle Elemente in listView1 abwählen
                for (int i = 0; i < listView1.Items.Count; i++)
                {
                    listView1.Items[i].Checked = false;
                }
                // Button-Text ändern
                button1.Text = "alle auswählen";
            }
        }


        /// <summary>
        /// Target path of the joined PDF, set from the save dialog. mergeall opens it with
        /// FileMode.Create, which replaces an existing file.
        /// </summary>
        public string userdatei { get; set; }

        /// <summary>
        /// Asks for the target file and starts the run. The handler returns at once. The pool
        /// thread only holds the dialog object, while showing the dialog and all documentation work
        /// are marshalled to the UI thread with Invoke.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            Task.Run(() =>
            {
                // SaveFileDialog im UI-Thread erstellen
                using (SaveFileDialog saveDialog = new SaveFileDialog())
                {
                    saveDialog.Title = "Dokumentation speichern unter...";
                    saveDialog.Filter = "PDF-Dateien (*.pdf)|*.pdf";
                    // The default name carries the customer and the current time to the second.
                    // For customer K at 14:05:09 it is "Dokumentation_K_" plus the day, month and
                    // year, then "_14_05_09.pdf".
                    saveDialog.FileName = $"Dokumentation_{KundenAnlage}_{DateTime.Now:dd_MM_yyyy_HH_mm_ss}.pdf";
                    saveDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                    // Dialog im UI-Thread anzeigen
                    DialogResult result = DialogResult.None;
                    // Invoke blocks this worker until the delegate has run on the UI thread, so
                    // result is set before it is tested below.
                    this.Invoke((MethodInvoker)(() =>
                    {
                        result = saveDialog.ShowDialog();
                    }));

                    // On Cancel, or if the dialog is closed, nothing else happens and userdatei
                    // keeps its earlier value.
                    if (result == DialogResult.OK)
                    {
                        // Dateipfad speichern
                        userdatei = saveDialog.FileName;

                        // Aktion im UI-Thread ausführen
                        this.Invoke((MethodInvoker)(() =>
                        {
                            // The start panel gets 0 steps. buttondruecken contains no await, so
                            // it runs to its end inside this Invoke, and the worker, together with
                            // the dialog in its using block, waits until the whole run is
                            // finished.
                            ShowProgress($"Wir starten mit der Dokumentation...", 0);
                            buttondruecken();
                        }));
                    }
                }
            });
        }


        /// <summary>
        /// Runs every ticked category in listView1 order, then writes the title page and joins the
        /// PDFs. Each case may clear a list view, then calls a first method, HideProgress and a
        /// second method. The first HideProgress removes the start panel from button2_Click, and
        /// later ones find no panel and return. Despite async void, the method has no await and
        /// runs synchronously on the caller's thread.
        /// </summary>
        public async void buttondruecken()
        {
            int zaehler = 0;
            // Taken before any category writes a file, so mergeall's time filter takes in every
            // PDF of this run and leaves out older ones.
            laufbeginn = DateTime.Now;

            for (int i = 0; i < listView1.Items.Count; i++)
            {
                if (listView1.Items[i].Checked) // Prüfen, ob das aktuelle Item ausgewählt ist
                {
                    // SubItems[0] is the item's own text, that is, the category name set in
                    // Dokumentation_Load.
                    string kategorie = listView1.Items[i].SubItems[0].Text;

                    switch (kategorie)
                    {
                        // geraete fills geraetelist first; geraetefunktion needs that list, so the
                        // order of these calls must stay.
                        case "Geräte":
                            geraete();
                            HideProgress();
                            geraetefunktion();
                            zaehler++;
                            break;

                        // Here HideProgress runs before the first method, unlike in the other
                        // cases.
                        case "Nebenstellen":
                            Nebenstellenlistview.Items.Clear();
                            HideProgress();
                            Nebenstellenauslesen();
                            zaehler++;
                            break;

                        case "Gruppen":
                            listView2.Items.Clear();
                            Gruppen();
                            HideProgress();
                            gruppenauslesen();
                            zaehler++;
                            break;

                        case "Telefonkonferenzen":
                            listView3.Items.Clear();
                            Konferenz();
                            HideProgress();
                            Konferenzdaten();
                            zaehler++;
                            break;

                        case "Faxe":
                            faxe();
                            HideProgress();
                            faxdaten();
                            zaehler++;
                            break;

                        case "Warteschlangen":
                            queue();
                            HideProgress();
                            wartefunktion();
                            zaehler++;
                            break;

                        case "Zeitsteuerung":
                            listView8.Items.Clear();
                            listView7.Items.Clear();
                            zeitsteuerung();
                            HideProgress();
                            zeitdaten();
                            zaehler++;
                            break;




                        case "Skills":
                            Skill();
                            HideProgress();
                            wartefunktionskill();
                            zaehler++;
                            break;

                        case "Sprachdialoge":
                            sprach();
                            HideProgress();
                            sprachendaten();
                            zaehler++;
                            break;
                    }
                }
            }
            // zaehler counts the processed categories; only ticked items whose name matches a case
            // add to it. With none, the run stops before any title page or merge.
            if (zaehler == 0)
            {
                MessageBox.Show("Es wurde keine Kategorie ausgewählt.", "Keine Auswahl", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return; // Funktion frühzeitig beenden
            }
            // pdftitel must run before mergeall, which always puts the title page from
            // PDF\Titelseite\<customer> first.
            ShowProgress("PDF wird erstellt...", 0);
            pdftitel();
            mergeall();
            HideProgress();
            MessageBox.Show("Die Dokumentation wurde erfolgreich erstellt.", "Dokumentation erfolgreich", MessageBoxButtons.OK, MessageBoxIcon.Information);
            Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// Fills the title page template: Titelseite.pdf, read relative to the working directory,
        /// is copied to PDF\Titelseite\&lt;KundenAnlage&gt;\Titelseite.pdf. If the template is
        /// missing, no new title page is written, and mergeall then uses whatever file is already
        /// at that path or fails to open it.
        /// </summary>
        public void pdftitel()
        {
            // Pfad zur Quell-PDF
            string sourcePath = "Titelseite.pdf";

            // Zielordner und Zieldatei bestimmen
            string targetFolder = Path.Combine("PDF", "Titelseite", KundenAnlage);
            // This path must match the one mergeall builds for the title page, or the merge cannot
            // find the file.
            string targetPath = Path.Combine(targetFolder, "Titelseite.pdf");

            try
            {
                // Prüfen, ob Quell-PDF existiert
                if (!File.Exists(sourcePath))
                {
                    MessageBox.Show("Die PDF-Datei wurde nicht gefunden: " + sourcePath);
                    return;
                }

                // Zielordner erstellen, falls nicht vorhanden
                Directory.CreateDirectory(targetFolder);

                // PDF-Datei öffnen und formularfelder auslesen
                using (PdfReader reader = new PdfReader(sourcePath))
                using (PdfWriter writer = new PdfWriter(targetPath))
                using (PdfDocument pdfDoc = new PdfDocument(reader, writer))
                {
                    // AcroForm laden
                    PdfAcroForm form = PdfAcroForm.GetAcroForm(pdfDoc, true);
                    if (form == null)
                    {
                        MessageBox.Show("Die PDF enthält keine Formularfelder.");
                        return;
                    }

                    // Formularfelder holen
                    var fields = form.GetAllFormFields();

                    // Werte setzen
                    titelfeldsetzen("Text89", KundenAnlage, ref fields);
                    // Day.month.year with a 24-hour clock, to the second.
                    string aktuellesDatumUhrzeit = DateTime.Now.ToString("dd.MM.yyyy HH:mm:ss");
                    titelfeldsetzen("Text90", aktuellesDatumUhrzeit, ref fields);
                }

                
            }
            catch (Exception ex)
            {
                // The error is shown with the suffix " (Titelseite)", and buttondruecken still
                // goes on to mergeall.
                MessageBox.Show(ex.Message + " (Titelseite)");
            }
        }


        /// <summary>
        /// Sets one field of the title page by its name. A name the template lacks is skipped.
        /// </summary>
        public void titelfeldsetzen(string name, string wert, ref IDictionary<string, PdfFormField> felder)
        {
            if (felder.ContainsKey(name))
            {
                // A null value is written as an empty string.
                felder[name].SetValue(wert ?? "");
            }
        }

        // Set when buttondruecken starts, so mergeall takes only the PDFs of this run.
        public DateTime laufbeginn { get; set; }

        /// <summary>
        /// Joins the title page and every PDF written below PDF\&lt;Bereich&gt;\&lt;customer&gt; in this run into
        /// userdatei. The categories follow in the order they were written, each with its overview
        /// first. PdfCopyFields keeps the form fields; their names carry a suffix per object, so they
        /// stay distinct in the joined file.
        /// </summary>
        public void mergeall()
        {
            try
            {
                // A full path, so that it compares equal to FileInfo.FullName below and the title
                // page is not picked up a second time.
                string titel = Path.GetFullPath(Path.Combine("PDF", "Titelseite", KundenAnlage, "Titelseite.pdf"));
                // File times may be kept in whole seconds, hence the second of slack.
                DateTime seit = laufbeginn.AddSeconds(-1);
                // Each subfolder of PDF is paired with its customer subfolder, and folders with no
                // PDF from this run drop out; PDF\Titelseite drops out as well unless it holds
                // other new files. Folders are ordered by their earliest new file. Within a
                // folder, names containing "uebersicht" come first, then files by write time and
                // name. Example: Geraete written first with geraete_A.pdf and
                // Geraeteuebersicht.pdf gives Geraeteuebersicht.pdf, geraete_A.pdf, then the next
                // folder's files.
                List<string> dateien = Directory.GetDirectories("PDF")
                    .Select(ordner => Path.Combine(ordner, KundenAnlage))
                    .Where(Directory.Exists)
                    .Select(ordner => new DirectoryInfo(ordner).GetFiles("*.pdf").Where(f => f.LastWriteTime >= seit && f.FullName != titel).ToList())
                    .Where(liste => liste.Count > 0)
                    .OrderBy(liste => liste.Min(f => f.LastWriteTime))
                    .SelectMany(liste => liste.OrderBy(f => f.Name.ToLower().Contains("uebersicht") ? 0 : 1).ThenBy(f => f.LastWriteTime).ThenBy(f => f.Name))
                    .Select(f => f.FullName)
                    .ToList();
                // The title page goes first, whether or not it was written in this run.
                dateien.Insert(0, titel);

                // Every reader stays open until kopie.Close has written the joined file, and all
                // are closed only after that.
                List<iTextSharp.text.pdf.PdfReader> leser = new List<iTextSharp.text.pdf.PdfReader>();
                using (FileStream ziel = new FileStream(userdatei, FileMode.Create))
                {
                    iTextSharp.text.pdf.PdfCopyFields kopie = new iTextSharp.text.pdf.PdfCopyFields(ziel);
                    foreach (string datei in dateien)
                    {
                        // Each document is appended as soon as its reader opens, so the joined
                        // file follows the order of dateien.
                        leser.Add(new iTextSharp.text.pdf.PdfReader(datei));
                        kopie.AddDocument(leser[leser.Count - 1]);
                    }
                    kopie.Close();
                }
                leser.ForEach(l => l.Close());
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing title page or a target file in use, is shown with
                // the suffix " (Zusammenfügen)".
                MessageBox.Show(ex.Message + " (Zusammenfügen)");
            }
        }


        /// <summary>
        /// Lists the customer's devices into geraetelist. The first request asks for up to 150000
        /// devices from offset 0. If the reported total is above 100, the items of this response go
        /// unused and MehrGeraete reads the list again in pages of 100. Otherwise each item's data
        /// entries are matched by name and added as one row.
        /// </summary>
        public void geraete()
        {
            try
            {
                // Page size 150000 asks for every device in one response; the total in the
                // response decides whether its items are used.
                URLerweiterung = "/api/customers/" + KundenAnlage + "/devices?_offset=0&_pagesize=150000";

                // Erstelle den HTTP-GET-Request
                HttpWebRequest requestuebersicht = this.CreateApiGetRequest(this.URLerweiterung);
                // A 3 second timeout per request. A timeout throws, and the catch below then
                // reports it and leaves the list as it is.
                requestuebersicht.Timeout = 3000;

                // Abrufen der API-Antwort
                string json;
                using (HttpWebResponse responsegeraete = (HttpWebResponse)requestuebersicht.GetResponse())
                {
                    // Streamreader erstellen und JSON-Daten lesen
                    Stream receiveStream = responsegeraete.GetResponseStream();
                    StreamReader read = new StreamReader(receiveStream, Encoding.UTF8);
                    json = NormalizeJsonForLegacyModels(read.ReadToEnd());

                    // Stream schließen
                    read.Close();
                    receiveStream.Close();
                    responsegeraete.Close();
                }

                // JSON-Inhalt in ein C#-Objekt umwandeln
                ZallaVan.Klaase.Klasse1Datum.Rootobject echteDaten = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse1Datum.Rootobject>(json);
                int i = 0;

                // gesamtgeraete and offset are shared fields that MehrGeraete reads, so both must
                // be set before the call.
                if (echteDaten.total > 100)
                {
                    gesamtgeraete = echteDaten.total.ToString();

                    offset = "0";
                    // MehrGeraete starts again at offset 0, and because this response's items were
                    // not added, no device is listed twice.
                    MehrGeraete();
                }

                else
                {
                    // Schleife durch die Items und Datum einzeln extrahieren und in ListView hinzufügen
                    while (i < echteDaten.items.Count())
                    {
                        // Datum-Elemente durchlaufen
                        foreach (ZallaVan.Klaase.Klasse1Datum.Datum datum in echteDaten.items[i].data)
                        {
                            // Only these five names are taken and all others are ignored. If a
                            // name appears twice in an item, its last value wins.
                            if (datum.name == "deviceId")
                            {
                                this.deviceId = datum.value;
                            }
                            if (datum.name == "deviceType")
                            {
                                this.deviceType = datum.value;
                            }
                            if (datum.name == "extension")
                            {
                                // A null or empty extension becomes "", so the Trim when the row
                                // is added does not fail on it.
                                if (string.IsNullOrEmpty(datum.value))
                                {
                                    this.extension = "";
                                }
                                else
                                {
                                    this.extension = datum.value;
                                }

                            }
                            if (datum.name == "site")
                            {
                                this.site = datum.value;
                            }
                            if (datum.name == "deviceMasterCategory")
                            {
                                this.deviceMasterCategory = datum.value;
                            }
                        }

                        // mac Adresse auslesen
                        string href = echteDaten.items[i].href.ToString();
                        // The href is split on '/'. For "/api/customers/K/devices/A/B" the parts
                        // are "", "api", "customers", "K", "devices", "A", "B", so part[5]/part[6]
                        // yields "A/B". Fewer than seven segments throws and ends the loop through
                        // the catch, which reports it.
                        string[] part = href.Split(new char[] { '/' });
                        macidzumweiterbearbeiten = part[5] + "/" + part[6];

                        i++;

                        // Column order matters: geraetefunktion reads the deviceId from column 3
                        // and the master category from column 4. Carriage returns are stripped
                        // from the category before trimming.
                        geraetelist.Items.Add(new ListViewItem(new string[]{deviceType.Trim(), extension.Trim(), site.Trim(), deviceId.Trim(), deviceMasterCategory.Replace("\r","").Trim() }));
                        // Cleared after each item, so an item that lacks one of these entries
                        // shows "" rather than the previous item's value.
                        deviceType = "";
                        extension = "";
                        site = "";
                        deviceId = "";
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure ends the listing, and the rows added before it stay in geraetelist.
                MessageBox.Show(ex.Message + " (Geräte)");
            }
        }
        /// <summary>
        /// Pages through the devices 100 at a time, from the shared offset up to the shared total
        /// gesamtgeraete, and appends rows to geraetelist as geraete does. Example: a total of 250
        /// fetches offsets 0, 100 and 200, and offset 300 ends the loop. The outer catch silently
        /// ends paging on errors outside a page, such as a non-numeric offset or total.
        /// </summary>
        public void MehrGeraete()
        {
            try
            {
                while (true)
                {
                    // Together the two tests stop the loop as soon as offset reaches or passes the
                    // total.
                    if (Convert.ToInt32(offset) > Convert.ToInt32(gesamtgeraete))
                    {
                        break;
                    }
                    if (Convert.ToInt32(gesamtgeraete) <= Convert.ToInt32(offset))
                    {
                        break;
                    }

                    try
                    {
                        URLerweiterung = "/api/customers/" + KundenAnlage + "/devices?_offset=" + offset + "&_pagesize=100";

                        // Erstelle den HTTP-GET-Request
                        HttpWebRequest requestuebersicht = this.CreateApiGetRequest(this.URLerweiterung);
                        requestuebersicht.Timeout = 3000;

                        // Abrufen der API-Antwort
                        HttpWebResponse responsegeraete = (HttpWebResponse)requestuebersicht.GetResponse();

                        // Streamreader erstellen und JSON-Daten lesen
                        Stream receiveStream = responsegeraete.GetResponseStream();
                        StreamReader read = new StreamReader(receiveStream, Encoding.UTF8);
                        string json = NormalizeJsonForLegacyModels(read.ReadToEnd());

                        // Stream schließen
                        read.Close();
                        receiveStream.Close();
                        responsegeraete.Close();

                        // offset anpassen
                        int offsetzähler = Convert.ToInt32(offset) + 100;



                        // JSON-Inhalt in ein C#-Objekt umwandeln
                        ZallaVan.Klaase.Klasse1Datum.Rootobject echteDaten = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse1Datum.Rootobject>(json);

                        // Schleife durch die Items und Datum einzeln extrahieren und in ListView hinzufügen
                        int i = 0;
                        while (i < echteDaten.items.Count())
                        {
                            // Datum-Elemente durchlaufen
                            foreach (ZallaVan.Klaase.Klasse1Datum.Datum datum in echteDaten.items[i].data)
                            {
                                if (datum.name == "deviceId")
                                {
                                    deviceId = datum.value;
                                }
                                if (datum.name == "deviceType")
                                {
                                    deviceType = datum.value;
                                }
                                if (datum.name == "extension")
                                {
                                    extension = datum.value;
                                }
                                if (datum.name == "site")
                                {
                                    site = datum.value;
                                }
                                if (datum.name == "deviceMasterCategory")
                                {
                                    deviceMasterCategory = datum.value;
                                }
                            }

                            // mac Adresse auslesen
                            string href = echteDaten.items[i].href.ToString();
                            string[] part = href.Split(new char[] { '/' });
                            macidzumweiterbearbeiten = part[5] + "/" + part[6];

                            // Unlike geraete, extension is checked after the data loop. A null or
                            // empty value becomes "" so that the Trim below does not fail on it.
                            if (string.IsNullOrEmpty(extension))
                            {
                                extension = "";
                            }


                            i++;
                            // Same five columns as in geraete, which geraetefunktion reads by
                            // index.
                            geraetelist.Items.Add(new ListViewItem(new string[] { deviceType.Trim(), extension.Trim(), site.Trim(), deviceId.Trim(), deviceMasterCategory.Replace("\r", "").Trim() }));
                            deviceType = "";
                            extension = "";
                            site = "";
                            deviceId = "";


                        }


                        // offset moves on only after the page has been parsed and added. A failing
                        // page moves it on in the catch instead, so each pass advances by exactly
                        // 100.
                        offset = offsetzähler.ToString().Trim();

                    }
                    catch (Exception ex)
                    {
                        // A page that fails is reported and skipped, so a repeating error cannot
                        // hold the loop.
                        MessageBox.Show(ex.Message + " (Geräte)");
                        offset = (Convert.ToInt32(offset) + 100).ToString();
                    }
                }
            }
            catch
            {

            }
        }
        /// <summary>
        /// Reads the details of every device in geraetelist, one GET per row, and adds a row to
        /// devicefunktionenlist. For devices other than handsets, it then reads the site options
        /// and writes the device PDFs; handsets get only the list row. Failures are reported per
        /// device, and the loop carries on with the next row.
        /// </summary>
        public void geraetefunktion()
        {
            try
            {
                string macadresse = "";
                string type = "";

                int anzahl = 0;
                // gesamt becomes the bar's maximum, so UpdateProgress(i + 1) ends at "gesamt /
                // gesamt".
                int gesamt = geraetelist.Items.Count;

                ShowProgress($"Geräte werden ausgelesen...", gesamt);

                // With an empty list nothing is fetched and the panel is removed right away.
                if (geraetelist.Items.Count > 0)
                {
                    // geht die zeilen der Gerätetabelle durch
                    for (int i = 0; i < geraetelist.Items.Count; i++)
                    {
                        try
                        {
                        Mobilteilkennung = "";
                        // mac adresse für api
                        macadresse = geraetelist.Items[i].SubItems[3].Text.Trim();
                        // Type zur mac adresse
                        type = geraetelist.Items[i].SubItems[4].Text.ToLower().Replace("_", "-"); ;

                        // A handset id has the form "<base>-<handset>". The request then goes to
                        // base/<base>/handsets/<handset>. An id without '-' makes teile[1] throw,
                        // which the catch below reports before it goes on with the next device.
                        if (type == "handset")
                        {
                            // The flag "J" marks a handset, so the site options and PDF are
                            // skipped further down.
                            Mobilteilkennung = "J";

                            string[] teile = macadresse.Split(new char[] { '-' });

                            string teil1 = teile[0];

                            type = "base/" + teil1 + "/handsets";

                            macadresse = teile[1];
                        }

                        // type is the master category in lower case with "_" turned into "-", so
                        // "A_B" becomes "a-b"; it is the path segment after devices/. For a
                        // handset it has already been replaced by "base/<base>/handsets".
                        UpdateProgress(i + 1, $"Verarbeite Geräte: {type} (Code: {macadresse})");

                        // lerren der Variabeln
                        deviceType = "";
                        // Every detail field is cleared first, so values the response lacks show
                        // as "" instead of the previous device's values.
                        deviceId = "";
                        deviceextension = "";
                        sipUsername = "";
                        created = "";
                        active = "";
                        deactivated = "";
                        geraetesite = "";
                        devicelinksite = "";

                        deviceMasterCategory = "";
                        deviceCategory = "";
                        uniqueIdentifier = "";
                        ringtoneInternal = "";
                        ringtoneExternal = "";
                        groupQueueSkillRingtone = "";
                        useSiteOptionsFromSite = "";
                        webguiHttpsonly = "";
                        firmware = "";

                        // url festglegen mit der passenden mac adresse
                        URLerweiterung = "/api/customers/" + KundenAnlage + "/devices/" + type + "/" + macadresse + "?_offset=" + offset + "&_pagesize=150000";
                        // connection aufmachen
                        HttpWebRequest requestuebersicht = this.CreateApiGetRequest(this.URLerweiterung);
                        // The query carries the shared offset field as the listing step left it,
                        // and the same 3 second timeout applies.
                        requestuebersicht.Timeout = 3000;

                        // Abrufen der API-Antwort
                        HttpWebResponse response = (HttpWebResponse)requestuebersicht.GetResponse();

                        // Streamreader erstellen und JSON-Daten lesen
                        Stream receiveStream = response.GetResponseStream();
                        StreamReader read = new StreamReader(receiveStream, Encoding.UTF8);
                        string json = NormalizeJsonForLegacyModels(read.ReadToEnd());

                        // Stream schließen
                        read.Close();
                        receiveStream.Close();
                        response.Close();

                        // in ein C# umwandeln
                        ZallaVan.Klaase.Klasse2.Rootobject echteDaten = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse2.Rootobject>(json);

                        // Datum-Elemente durchlaufen und einzeln auslesen (Datum)

                        foreach (ZallaVan.Klaase.Klasse2.Datum datum in echteDaten.data)
                        {
                            // Fields are matched by name. deactivated, ringtoneInternal and
                            // groupQueueSkillRingtone are set only from non-empty values; the
                            // others take the value as it comes, null included, and a null that is
                            // trimmed later throws into the catch for this device.
                            if (datum.name == "deviceType")
                            {
                                this.deviceType = datum.value;
                            }
                            if (datum.name == "deviceId")
                            {
                                this.deviceId = datum.value;
                            }
                            if (datum.name == "extension")
                            {
                                this.deviceextension = datum.value;
                            }
                            if (datum.name == "sipUsername")
                            {
                                this.sipUsername = datum.value;
                            }
                            if (datum.name == "created")
                            {
                                created = datum.value;
                            }
                            if (datum.name == "active")
                            {
                                active = datum.value;
                            }
                            if (datum.name == "deactivated")
                            {
                                if (!string.IsNullOrEmpty(datum.value))
                                {
                                    deactivated = datum.value;
                                }

                            }
                            if (datum.name == "site")
                            {
                                geraetesite = datum.value;
                            }
                            if (datum.name == "deviceMasterCategory")
                            {
                                deviceMasterCategory = datum.value;
                            }
                            if (datum.name == "deviceCategory")
                            {
                                deviceCategory = datum.value;
                            }
                            if (datum.name == "uniqueIdentifier")
                            {
                                uniqueIdentifier = datum.value;
                            }
                            if (datum.name == "ringtoneExternal")
                            {
                                ringtoneExternal = datum.value;
                            }
                            if (datum.name == "ringtoneInternal")
                            {
                                if (!string.IsNullOrEmpty(datum.value))
                                {
                                    ringtoneInternal = datum.value;
                                }
                            }
                            if (datum.name == "groupQueueSkillRingtone")
                            {
                                if (!string.IsNullOrEmpty(datum.value))
                                {
                                    groupQueueSkillRingtone = datum.value;
                                }
                            }
                            if (datum.name == "useSiteOptionsFromSite")
                            {
                                useSiteOptionsFromSite = datum.value;
                            }
                            if (datum.name == "webguiHttpsonly")
                            {
                                webguiHttpsonly = datum.value;
                            }
                        }
                        // Empty internal and group ringtones fall back to the external one.
                        // Example: ringtoneExternal "R" with ringtoneInternal missing or empty
                        // gives ringtoneInternal "R".
                        if (ringtoneInternal == "")
                        {
                            ringtoneInternal = ringtoneExternal;
                        }
                        if (groupQueueSkillRingtone == "")
                        {
                            groupQueueSkillRingtone = ringtoneExternal;
                        }

                        // Link-Elemente durchlaufen
                        foreach (ZallaVan.Klaase.Klasse2.Link link in echteDaten.links)
                        {
                            // The firmware name is the last path segment of the link. "%20" in it
                            // is shown as a space, so ".../A%20B" appears as "A B".
                            if (link.rel == "firmware")
                            {
                                string[] firmwareteile = link.href.Split(new char[] { '/' });
                                firmware = firmwareteile[firmwareteile.Length - 1];
                            }
                            // Site auslesen
                            if (link.rel == "site")
                            {
                                // The site link is kept whole, only trimmed; it fills the last
                                // column of the row added below.
                                devicelinksite = link.href.Trim();

                            }
                        }

                        anzahl++;

                        // die echten daten in der Geräte-Tabelle hinzufügen
                        devicefunktionenlist.Items.Add(new ListViewItem(new string[] { deviceType.Trim(), firmware.Replace("%20"," "), deviceId.Trim(), deviceextension.Trim(), sipUsername, created, deactivated, devicelinksite }));
                        // Handsets skip the site options and the PDF, and the flag is reset for
                        // the next row. Other devices need their site options read first, because
                        // pdferstellengeraete2 writes them into the PDF.
                        if (Mobilteilkennung == "J")
                        {
                            Mobilteilkennung = "";
                        }
                        else
                        {
                                geraetesiteauslesen(macadresse, type);
                                pdferstellengeraete2();
                        }
                        }
                        catch (Exception ex)
                        {
                            // The error is shown with " (Geräte)", and the loop goes on with the
                            // next row.
                            MessageBox.Show(ex.Message + " (Geräte)");
                        }
                    }
                }
                // The panel is removed both on the normal path and in the catch below.
                HideProgress();
            }
            catch
            {
                HideProgress();
            }
        }
        /// <summary>
        /// Reads one device's site options into the shared fields that pdferstellengeraete2 writes
        /// into the PDF. Every field is cleared first, and empty values leave "", except language,
        /// which becomes "Kundeneinstellung", and stun, which becomes "false". Any failure is
        /// swallowed without a message, so the PDF is then written with whatever was set before the
        /// failure.
        /// </summary>
        public void geraetesiteauslesen(string macadresse, string type)
        {
            try
            {
                dialPrefix = "";
                language = "";
                canReinvite = "";
                nat = "";
                stun = "";
                sipTransport = "";
                vlanTagging = "";
                voiceVlan = "";
                dataVlan = "";
                portSpeed = "";
                ntpServer = "";
                autoHotDesking = "";
                monitoringServer = "";
                monitoringLevel = "";
                monitoringUntil = "";
                codecProfile = "";
                uacstaActive = "";
                uacstaServer = "";
                uacstaPort = "";
                uacstaProtocol = "";
                regiongeraete = "";
                timezonegeraete = "";
                // url festglegen mit der passenden mac adresse
                URLerweiterung = "/api/customers/" + KundenAnlage + "/devices/" + type + "/" + macadresse + "/site-options?_offset=0&_pagesize=150000";
                // connection aufmachen
                HttpWebRequest requestuebersicht = this.CreateApiGetRequest(this.URLerweiterung);
                // Same path as the detail request with /site-options appended; the 3 second
                // timeout applies here too.
                requestuebersicht.Timeout = 3000;

                // Abrufen der API-Antwort
                HttpWebResponse response = (HttpWebResponse)requestuebersicht.GetResponse();

                // Streamreader erstellen und JSON-Daten lesen
                Stream receiveStream = response.GetResponseStream();
                StreamReader read = new StreamReader(receiveStream, Encoding.UTF8);
                string json = NormalizeJsonForLegacyModels(read.ReadToEnd());

                // Stream schließen
                read.Close();
                receiveStream.Close();
                response.Close();

                // in ein C# umwandeln
                ZallaVan.Klaase.Klasse2.Rootobject echteDaten = JsonConvert.DeserializeObject<ZallaVan.Klaase.Klasse2.Rootobject>(json);

                // Datum-Elemente durchlaufen und einzeln auslesen (Datum)

                foreach (ZallaVan.Klaase.Klasse2.Datum datum in echteDaten.data)
                {
                    if (datum.name == "dialPrefix")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            dialPrefix = datum.value;
                        }

                    }
                    if (datum.name == "language")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            language = datum.value;
                        }
                        else
                        {
                            language = "Kundeneinstellung";
                        }
                    }
                    if (datum.name == "canReinvite")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            canReinvite = datum.value;
                        }
                    }
                    if (datum.name == "nat")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            nat = datum.value;
                        }
                    }
                    if (datum.name == "stun")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            stun = datum.value;
                        }
                        else
                        {
                            stun = "false";
                        }
                    }
                    if (datum.name == "sipTransport")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            sipTransport = datum.value;
                        }
                    }
                    if (datum.name == "vlanTagging")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            vlanTagging = datum.value;
                        }
                    }
                    if (datum.name == "voiceVlan")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            voiceVlan = datum.value;
                        }
                    }
                    if (datum.name == "dataVlan")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            dataVlan = datum.value;
                        }
                    }
                    if (datum.name == "portSpeed")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            portSpeed = datum.value;
                        }
                    }
                    if (datum.name == "ntpServer")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            ntpServer = datum.value;
                        }
                    }
                    if (datum.name == "autoHotDesking")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            autoHotDesking = datum.value;
                        }
                    }
                    if (datum.name == "monitoringServer")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            monitoringServer = datum.value;
                        }
                    }
                    if (datum.name == "monitoringLevel")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            monitoringLevel = datum.value;
                        }
                    }
                    if (datum.name == "monitoringUntil")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            monitoringUntil = datum.value;
                        }
                    }
                    if (datum.name == "codecProfile")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            codecProfile = datum.value;
                        }
                    }
                    if (datum.name == "uacstaActive")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            uacstaActive = datum.value;
                        }
                    }
                    if (datum.name == "uacstaServer")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            uacstaServer = datum.value;
                        }
                    }
                    if (datum.name == "uacstaPort")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            uacstaPort = datum.value;
                        }
                    }
                    if (datum.name == "uacstaProtocol")
                    {
                        if (!string.IsNullOrEmpty(datum.value))
                        {
                            uacstaProtocol = datum.value;
                        }
                    }

                }

                // Link-Elemente durchlaufen
                foreach (ZallaVan.Klaase.Klasse2.Link link in echteDaten.links)
                {
                    if (link.rel == "timezone")
                    {
                        // A link that starts with "/" is a path whose last segment is
                        // "<region>.<zone>". For ".../A.B" this gives region "A" and zone "B"; a
                        // segment without '.' is both. An empty href throws here and ends in the
                        // catch.
                        if (link.href.Substring(0, 1) == "/")
                        {
                            string[] pfadteile = link.href.Split(new char[] { '/' });
                            string[] zonenteile = pfadteile[pfadteile.Length - 1].Split(new char[] { '.' });
                            
                            regiongeraete = zonenteile[0];
                            timezonegeraete = zonenteile[zonenteile.Length - 1];
                        }
                        else
                        {
                            // Any href that does not start with "/" is used as it stands for both
                            // region and zone.
                            regiongeraete = link.href.Trim();
                            timezonegeraete = link.href.Trim();

                            // A case-insensitive "inherit" takes region and zone from the customer
                            // options instead. If that yields nothing, both keep the link text.
                            if (timezonegeraete.ToLower() == "inherit")
                            {
                                timezoneauslesengeräte();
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
        /// Second version of pdferstellengeraete: fills geraete.pdf for the current device with its
        /// data and the site options geraetesiteauslesen read, and rewrites the device overview
        /// from geraetelist. Field names end in "_" plus the deviceId.
        /// </summary>
        public void pdferstellengeraete2()
        {
            try
            {
                string sourcePdfPath = "geraete.pdf";
                string sourceOverviewPdfPath = "nebenstellenuebersicht.pdf";

                // Both the device template and the overview template nebenstellenuebersicht.pdf
                // must exist, or no file is written for this device.
                if (!File.Exists(sourcePdfPath) || !File.Exists(sourceOverviewPdfPath))
                {
                    MessageBox.Show("Eine der benötigten PDF-Dateien wurde nicht gefunden.");
                    return;
                }

                string directory = Path.Combine("PDF", "Geraete", KundenAnlage);
                Directory.CreateDirectory(directory);
                // The trimmed deviceId names the output file and is the field suffix. Two devices
                // with the same id write the same file, and the later one wins.
                string code = deviceId.Trim();

                // The template is read and the filled copy written in one pass; it is saved when
                // pdfDoc is disposed at the end of the block.
                using (PdfReader reader = new PdfReader(sourcePdfPath))
                using (PdfWriter writer = new PdfWriter(Path.Combine(directory, "geraete_" + code + ".pdf")))
                using (PdfDocument pdfDoc = new PdfDocument(reader, writer))
                {
                    PdfAcroForm form = PdfAcroForm.GetAcroForm(pdfDoc, true);
                    if (form != null)
                    {
                        SetFieldWithRename(form, "Engeraetetyp", deviceType, code);
                        SetFieldWithRename(form, "ID", deviceId, code);
                        SetFieldWithRename(form, "Nebenstelle", deviceextension, code);
                        SetFieldWithRename(form, "angelegtam", created, code);
                        // Same "%20" to space conversion as in devicefunktionenlist.
                        SetFieldWithRename(form, "Firmware", firmware.Replace("%20", " "), code);
                        SetFieldWithRename(form, "sipUsername", sipUsername, code);
                        SetFieldWithRename(form, "dialPrefix", dialPrefix, code);
                        SetFieldWithRename(form, "language", language, code);
                        SetFieldWithRename(form, "canReinvite", canReinvite, code);
                        SetFieldWithRename(form, "nat", nat, code);
                        SetFieldWithRename(form, "stun", stun, code);
                        SetFieldWithRename(form, "sipTransport", sipTransport, code);
                        SetFieldWithRename(form, "vlanTagging", vlanTagging, code);
                        SetFieldWithRename(form, "voiceVlan", voiceVlan, code);
                        SetFieldWithRename(form, "dataVlan", dataVlan, code);
                        SetFieldWithRename(form, "portSpeed", portSpeed, code);
                        SetFieldWithRename(form, "ntpServer", ntpServer, code);
                        SetFieldWithRename(form, "autoHotDesking", autoHotDesking, code);
                        SetFieldWithRename(form, "monitoringServer", monitoringServer, code);
                        SetFieldWithRename(form, "monitoringLevel", monitoringLevel, code);
                        SetFieldWithRename(form, "monitoringUntil", monitoringUntil, code);
                        SetFieldWithRename(form, "codecProfile", codecProfile, code);
                        SetFieldWithRename(form, "uacstaActive", uacstaActive, code);
                        SetFieldWithRename(form, "uacstaServer", uacstaServer, code);
                        SetFieldWithRename(form, "uacstaPort", uacstaPort, code);
                        SetFieldWithRename(form, "uacstaProtocol", uacstaProtocol, code);
                        SetFieldWithRename(form, "Region", regiongeraete, code);
                        SetFieldWithRename(form, "Zeitzone", timezonegeraete, code);
                    }
                }

                // The overview is rebuilt from the whole geraetelist after every device, so
                // Geraeteuebersicht.pdf is overwritten each time and the last device's write is
                // the one that stays.
                using (PdfReader readerOverview = new PdfReader(sourceOverviewPdfPath))
                using (PdfWriter writerOverview = new PdfWriter(Path.Combine(directory, "Geraeteuebersicht.pdf")))
                using (PdfDocument pdfDocOverview = new PdfDocument(readerOverview, writerOverview))
                {
                    PdfAcroForm formOverview = PdfAcroForm.GetAcroForm(pdfDocOverview, true);
                    if (formOverview != null)
                    {
                        // Each row adds one line per field, and Trim drops the final newline.
                        // Example: rows ("A", "10") and ("B", "20") give "A", newline, "B" and
                        // "10", newline, "20".
                        string names = "", numbers = "";
                        foreach (ListViewItem item in geraetelist.Items)
                        {
                            names += item.SubItems[0].Text + Environment.NewLine;
                            numbers += item.SubItems[1].Text + Environment.NewLine;
                        }

                        // Text16 and Text17 hold the two columns and Text27 the heading. They
                        // carry the current device's id as suffix, like the device fields.
                        SetFieldWithRename(formOverview, "Text16", names.Trim(), code);
                        SetFieldWithRename(formOverview, "Text17", numbers.Trim(), code);
                        SetFieldWithRename(formOverview, "Text27", "Geräte", code);
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message + " (Geräte)");
            }
        }

        /// <summary>
        /// Reads the customer options and takes the device's region and zone from the last path
        /// segment of the timezone link, split at the dot, as Customeroptionsfax does for faxes. It
        /// is used when the site options' timezone is "inherit".
        /// </summary>
        public void timezoneauslesengeräte()
        {
            try
            {
                // A null result leaves region and zone as they were before the call, and any error
                // is swallowed.
                string[] tz = AnlagenZeitzone();
                if (tz != null)
                {
                    regiongeraete = tz[0];
                    timezonegeraete = tz[1];
                }
            }
            catch
            {

            }
        }
    }
}
