/*
 * Downloads API responses to disk, builds a customer backup archive and shows a progress overlay
 * on the form. Text responses go to UTF-8 files. Binary responses are streamed to files whose
 * extension comes from the response Content-Type. Download failures are only logged to the
 * console. backup() clears the Backup\<KundenAnlage> work folder, calls
 * NebenstellenAuslesenUndLinksVerarbeiten, zips that folder into the chosen directory, renames the
 * archive to .tw and deletes the folder's top-level files. ShowProgress, UpdateProgress and
 * HideProgress share the progressPanel controls and all run through SafeInvoke, so worker threads
 * can call them; ShowProgress has to run first, or UpdateProgress silently does nothing.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using System.Threading;
using System.Net;

using System.Security.Cryptography; // für AES
using System.IO.Compression;        // für ZipFile
using System.Text;


namespace ZallaVan.Module.Backup
{
    public partial class Backup : Form
    {
        /// <summary>
        /// Lädt die API-Antwort und speichert sie als UTF-8 Textdatei.
        /// </summary>
        private string SaveApiResponseAndReturn(string href, string filePath, string accept)
        {
            // Any failure in fetching, creating the folder or writing is logged and returns an
            // empty string, so callers cannot tell a failed request from an empty body.
            try
            {
                string content = ApiGetText(href, 30000);
                string dir = Path.GetDirectoryName(filePath);
                // GetDirectoryName gives an empty result for a bare file name; then no folder is
                // created and the file is written relative to the current directory.
                if (!string.IsNullOrWhiteSpace(dir) && !Directory.Exists(dir))
                    Directory.CreateDirectory(dir);
                // Encoding.UTF8 makes File.WriteAllText put a byte order mark at the start of the
                // file.
                File.WriteAllText(filePath, content, Encoding.UTF8);
                return content;
            }
            catch (Exception ex)
            {
                Console.WriteLine("[FEHLER] Speichern der API-Antwort " + href + ": " + ex.Message);
                return "";
            }
        }


        /// <summary>
        /// The caller passes the path without an extension, and the extension is appended from the
        /// response Content-Type. Errors are logged to the console and not rethrown.
        /// </summary>
        private void DownloadBinaryApiFile(string href, string filePathWithoutExtension, string accept = "*/*")
        {
            try
            {
                using (HttpWebResponse resp = ApiGetResponse(href, 60000, accept))
                using (Stream stream = resp.GetResponseStream())
                {
                    // A missing Content-Type becomes an empty string, which
                    // GetExtensionFromContentType maps to ".bin". For example,
                    // "application/octet-stream" with accept "audio/wav" first gives ".bin" and
                    // then ".wav".
                    string contentType = (resp.ContentType ?? "").ToLowerInvariant();
                    string extension = GetExtensionFromContentType(contentType);

                    // unbekannter Content-Type, aber WAV angefordert:
                    if (extension == ".bin" && !string.IsNullOrWhiteSpace(accept) && accept.IndexOf("wav", StringComparison.OrdinalIgnoreCase) >= 0)
                        extension = ".wav";

                    string dir = Path.GetDirectoryName(filePathWithoutExtension);
                    if (!string.IsNullOrWhiteSpace(dir) && !Directory.Exists(dir))
                        Directory.CreateDirectory(dir);

                    // FileMode.Create overwrites an existing file of the same name, and
                    // FileShare.None keeps other readers out while the copy runs.
                    using (FileStream fs = new FileStream(filePathWithoutExtension + extension,
                        FileMode.Create, FileAccess.Write, FileShare.None))
                    {
                        stream.CopyTo(fs);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[FEHLER] Download " + href + ": " + ex.Message);
            }
        }

        /// <summary>
        /// Entfernt ungültige Dateinamen-Zeichen.
        /// </summary>
        private string CleanFileName(string input)
        {
            // Null, empty or whitespace-only input gives "unbekannt". Input made only of invalid
            // characters, such as "??", ends up as an empty string.
            if (string.IsNullOrWhiteSpace(input)) return "unbekannt";
            foreach (char c in Path.GetInvalidFileNameChars())
                input = input.Replace(c, '_');
            // Trace for "a: b ": the colon becomes "_", giving "a_ b ". Spaces then become
            // "a__b_". Collapsing gives "a_b_", and trimming gives "a_b".
            input = input.Replace(" ", "_");
            while (input.Contains("__")) input = input.Replace("__", "_");
            return input.Trim('_');
        }

        /// <summary>
        /// Liefert die passende Dateiendung basierend auf Content-Type.
        /// </summary>
        private string GetExtensionFromContentType(string contentType)
        {
            // Substring checks run in this order and the first hit wins. "audio/mpeg" gives
            // ".mp3", "audio/x-wav" gives ".wav", "text/json" gives ".json" because json is
            // checked before text, and "text/plain; charset=utf-8" gives ".txt". Anything else
            // gives ".bin".
            contentType = (contentType ?? "").ToLower();
            if (contentType.Contains("mpeg") || contentType.Contains("mp3")) return ".mp3";
            if (contentType.Contains("wav") || contentType.Contains("wave")) return ".wav";
            if (contentType.Contains("json")) return ".json";
            if (contentType.Contains("text")) return ".txt";
            return ".bin";
        }

        /// <summary>
        /// Writes the output as the plain IV followed by the AES ciphertext of the whole input
        /// file, using a 256-bit key derived from the password.
        /// </summary>
        private void DateiAESVerschluesseln(string eingabeDatei, string ausgabeDatei, string passwort)
        {
            // The salt is the same constant for every file, so equal passwords always produce
            // equal keys.
            byte[] salt = Encoding.UTF8.GetBytes("<SALT_PLACEHOLDER>");
            using (Aes aes = Aes.Create())
            using (var key = new Rfc2898DeriveBytes(passwort, salt, 50000))
            {
                // The key is the first 32 bytes of the PBKDF2 stream; decryption has to derive it
                // with the same salt and 50000 iterations. The IV is random for every file.
                aes.Key = key.GetBytes(32);
                aes.GenerateIV();

                using (var fsOut = new FileStream(ausgabeDatei, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    // The IV goes in front of the ciphertext so that decryption can read it back
                    // from the first bytes of the file.
                    fsOut.Write(aes.IV, 0, aes.IV.Length);
                    using (var cs = new CryptoStream(fsOut, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    using (var fsIn = new FileStream(eingabeDatei, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        fsIn.CopyTo(cs);
                        // FlushFinalBlock writes the last padded block before the streams are
                        // closed.
                        cs.FlushFinalBlock();
                    }
                }
            }
        }







        // ======================
        // === BACKUP ANLAGE ZIP
        // ======================
        public void backup()
        {
            try
            {
                // The wait cursor is set before the folder dialog opens and is reset on both the
                // OK and the cancel path.
                Cursor.Current = Cursors.WaitCursor;

                if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
                {
                    // Backup-Ordner vorbereiten
                    DirectoryInfo backupOrdner;
                    // "Backup" is resolved against the current working directory, not the chosen
                    // folder.
                    if (!Directory.Exists("Backup"))
                    {
                        backupOrdner = Directory.CreateDirectory("Backup");
                    }

                    // Dateiname mit Zeitstempel
                    DateTime dt = DateTime.Now;
                    // The stamp uses dots instead of colons, because colons are not allowed in
                    // Windows file names.
                    string zeitstempel = dt.ToString("dd.MM.yyyy_HH.mm.ss");

                    // Zieldatei im ausgewählten Ordner
                    zipdatei = folderBrowserDialog1.SelectedPath + "\\Backup-" + KundenAnlage + "-" + zeitstempel + ".zip";

                    // Leftovers of an earlier run that failed before its cleanup are removed so
                    // they do not end up in this archive.
                    string tempBackupOrdner = Path.Combine("Backup", KundenAnlage);
                    if (Directory.Exists(tempBackupOrdner))
                        Directory.Delete(tempBackupOrdner, true);

                    // Generierungsteil
                    NebenstellenAuslesenUndLinksVerarbeiten();

                    // This is the same folder as tempBackupOrdner, written with a trailing
                    // separator.
                    string zipQuellOrdner = "Backup\\" + KundenAnlage + "\\";

                    // Falls kein Pfad, Desktop verwenden
                    if (string.IsNullOrEmpty(zipdatei))
                    {
                        string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
                        zipdatei = desktopPath;
                    }

                    // === ZIP DIREKT IN DEN AUSGEWÄHLTEN ORDNER ERSTELLEN ===
                    ZipFile.CreateFromDirectory(zipQuellOrdner, zipdatei);

                    // .zip → .tw umbenennen
                    File.Move(zipdatei, folderBrowserDialog1.SelectedPath + "\\Backup-" + KundenAnlage + "-" + zeitstempel + ".tw");

                    // The cursor is reset before cleanup and before the blocking message box.
                    Cursor.Current = Cursors.Default;

                    // Aufräumen
                    var ordner = new DirectoryInfo(zipQuellOrdner);
                    // Only files directly in zipQuellOrdner are deleted. Subfolders and their files remain.
                    FileInfo[] Dateien = ordner.GetFiles();
                    // The deletion happens only after the zip and the rename succeed. If either
                    // throws, the files stay until the next run clears the folder at the start.
                    foreach (FileInfo datei in Dateien)
                    {
                        datei.Delete();
                    }

                    MessageBox.Show("Sicherung wurde erfolgreich gespeichert.", "Sicherung abgeschlossen", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }

                // This line is also reached when the dialog is cancelled, in which case nothing
                // was written.
                Cursor.Current = Cursors.Default;
            }
            catch (Exception ex)
            {
                // Every failure, including zip or rename errors such as an existing target file,
                // is shown only as the bare exception message.
                MessageBox.Show(ex.Message);
            }
        }
        public string offset { get; set; }
        public string Gesamtanzahl { get; set; }
        public string NebenstellenNummer { get; set; }

        /// <summary>
        /// Reuses the panel if it exists and is not disposed, resetting its texts and range.
        /// Otherwise it builds a 400x100 panel once, centred in the current client area.
        /// </summary>
        public void ShowProgress(string title, int max = 100)
        {
            SafeInvoke(() =>
            {
                if (progressPanel != null && !progressPanel.IsDisposed)
                {
                    lblProgressStatus.Text = title;
                    lblProgressCount.Text = "0 / " + max;
                    // Maximum is set before Value so that 0 stays inside the range.
                    progressBar.Maximum = max;
                    progressBar.Value = 0;
                    progressPanel.Visible = true;
                    return;
                }

                progressPanel = new Panel();
                progressPanel.Size = new Size(400, 100);
                progressPanel.BackColor = Color.WhiteSmoke;
                progressPanel.BorderStyle = BorderStyle.FixedSingle;
                // With a client size of 800x600 the panel lands at (200, 250). It is not
                // re-centred if the form is resized later.
                progressPanel.Location = new Point((ClientSize.Width - progressPanel.Width) / 2,
                                                   (ClientSize.Height - progressPanel.Height) / 2);

                lblProgressStatus = new Label();
                lblProgressStatus.Text = title;
                lblProgressStatus.AutoSize = true;
                lblProgressStatus.Font = new Font("Segoe UI", 10, FontStyle.Regular);
                lblProgressStatus.Location = new Point(10, 10);

                lblProgressCount = new Label();
                lblProgressCount.Text = "0 / " + max;
                lblProgressCount.AutoSize = true;
                lblProgressCount.Font = new Font("Segoe UI", 9, FontStyle.Regular);
                lblProgressCount.Location = new Point(10, 35);

                progressBar = new ProgressBar();
                progressBar.Location = new Point(10, 65);
                progressBar.Width = 380;
                progressBar.Maximum = max;
                progressBar.Value = 0;

                progressPanel.Controls.Add(lblProgressStatus);
                progressPanel.Controls.Add(lblProgressCount);
                progressPanel.Controls.Add(progressBar);
                this.Controls.Add(progressPanel);
                // BringToFront keeps the overlay above the controls that were already on the form.
                progressPanel.BringToFront();
                progressPanel.Visible = true;
            });
        }

        /// <summary>
        /// Returns without effect until ShowProgress has created the controls.
        /// </summary>
        public void UpdateProgress(int current, string text)
        {
            SafeInvoke(() =>
            {
                if (progressPanel == null || progressBar == null || lblProgressStatus == null || lblProgressCount == null)
                    return;

                try
                {
                    lblProgressStatus.Text = text;
                    // Values above Maximum are clamped, but the label keeps the raw number: 120
                    // with Maximum 100 shows a full bar and "120 / 100". A negative value makes
                    // the Value setter throw, which the catch below logs after the status text has
                    // already changed.
                    if (current <= progressBar.Maximum)
                        progressBar.Value = current;
                    else
                        progressBar.Value = progressBar.Maximum;

                    lblProgressCount.Text = current + " / " + progressBar.Maximum;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[WARN] UpdateProgress: " + ex.Message);
                }
            });
        }

        /// <summary>
        /// The panel is only hidden, not disposed, so the next ShowProgress call reuses it.
        /// </summary>
        public void HideProgress()
        {
            SafeInvoke(() =>
            {
                if (progressPanel == null || progressPanel.IsDisposed)
                    return;

                try
                {
                    if (lblProgressStatus != null && !lblProgressStatus.IsDisposed)
                        lblProgressStatus.Text = "Fertig!";

                    if (progressBar != null && !progressBar.IsDisposed)
                    {
                        progressBar.Value = progressBar.Maximum;

                        if (lblProgressCount != null && !lblProgressCount.IsDisposed)
                            lblProgressCount.Text = progressBar.Maximum + " / " + progressBar.Maximum;
                    }

                    // DoEvents repaints the finished state, and the 300 ms sleep then blocks the
                    // UI thread so the full bar stays visible briefly before the panel is hidden.
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(300);

                    progressPanel.Visible = false;
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[WARN] HideProgress: " + ex.Message);
                }
            });
        }



        // Sicheres Invoke: prüft InvokeRequired und fängt Disposed-Exceptions ab
        private void SafeInvoke(MethodInvoker action)
        {
            // Invoke is synchronous: the calling thread waits until the action has finished on the
            // UI thread, and exceptions thrown inside the action come back to this try.
            try
            {
                if (this == null) return;
                if (this.IsDisposed) return;
                if (this.InvokeRequired)
                {
                    // vor dem Invoke nochmal prüfen ob disposed (Race condition vermeiden)
                    if (!this.IsDisposed)
                        this.Invoke(action);
                }
                else
                {
                    // On the UI thread the action runs directly, without marshalling.
                    action();
                }
            }
            catch (ObjectDisposedException)
            {
                // Form/Control schon geschlossen – ignorieren
            }
            catch (InvalidOperationException)
            {
                // Control-Handle kann fehlen – ignorieren
            }
            catch (Exception ex)
            {
                Console.WriteLine("[WARN] SafeInvoke: " + ex.Message);
            }
        }

        public string GesamtGruppen { get; set; }
        public string servicenummer { get; set; }
    }
}
