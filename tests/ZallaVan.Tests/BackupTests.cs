/*
 * These tests run the Backup form end to end against the stub server, once for each API
 * generation. BackupStarten clicks the start button and pumps the message loop until a final
 * message appears. While it waits, a timer answers the folder dialog and every message box. The
 * tests then decrypt the written .tw file with Entschluesseln and compare its zip entries and
 * audio bytes with the server store. One test deletes the phone-book collection on its own server
 * and expects an error message. The last test calls the encryption method directly to check the
 * file layout.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;
using ZallaVan.Module.Backup;

namespace ZallaVan.Tests
{
    public class BackupTests
    {
        // "Backup starten": den Ordnerdialog mit ordner beantworten und jedes Meldungsfenster mit OK, bis die Sicherung
        // (auf dem Hintergrund-Thread) gemeldet ist; liefert die Texte der Meldungen.
        static List<string> BackupStarten(Backup backup, string ordner)
        {
            var texte = new List<string>();
            var dialog = Testumgebung.Feld<FolderBrowserDialog>(backup, "folderBrowserDialog1");
            // The Tick handler only runs while the loop below calls Application.DoEvents, so it
            // always runs on this thread, between message pumps.
            var timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                // ToList copies the open forms first, because setting DialogResult closes a dialog
                // and changes Application.OpenForms while the loop is running.
                foreach (Form f in Application.OpenForms.Cast<Form>().ToList().Where(f => f.Modal))
                {
                    if (f.GetType().Name == "MessageBoxForm")
                        texte.Add(f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f) as string);
                    else
                        dialog.SelectedPath = ordner;
                    f.DialogResult = DialogResult.OK;
                }
            };
            var vorher = SynchronizationContext.Current;
            // The Windows Forms context is installed so that code which captures the current
            // context on this thread posts back to the loop pumped below. The old context is
            // restored in finally.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            timer.Start();
            try
            {
                Testumgebung.Klick(backup, "button1_Click");
                var uhr = Stopwatch.StartNew();
                // The wait ends at the first message that starts with "Sicherung" or "Fehler bei",
                // or after 60 seconds. The caller then checks whatever texts were collected up to
                // that point.
                while (!texte.Any(t => t.StartsWith("Sicherung") || t.StartsWith("Fehler bei")) && uhr.Elapsed.TotalSeconds < 60)
                {
                    Application.DoEvents();
                    Thread.Sleep(10);
                }
            }
            finally
            {
                timer.Stop();
                timer.Dispose();
                SynchronizationContext.SetSynchronizationContext(vorher);
            }
            return texte;
        }

        // Umkehrung von DateiAESVerschluesseln (wie Restore): Schlüssel aus PBKDF2 (Platzhalter-Passwort und -Salz,
        // 50000 Runden), die ersten 16 Bytes der Datei sind der IV, der Rest AES-CBC mit PKCS7.
        static byte[] Entschluesseln(byte[] tw)
        {
            using (var aes = Aes.Create())
            using (var key = new Rfc2898DeriveBytes("BACKUP_PASSWORD_PLACEHOLDER", Encoding.UTF8.GetBytes("<SALT_PLACEHOLDER>"), 50000))
            {
                // A 32-byte key selects AES-256. Aes.Create defaults to CBC mode with PKCS7
                // padding, which is the layout this method assumes.
                aes.Key = key.GetBytes(32);
                aes.IV = tw.Take(16).ToArray();
                using (var dec = aes.CreateDecryptor())
                    return dec.TransformFinalBlock(tw, 16, tw.Length - 16);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Backup_starten_schreibt_verschluesselte_tw_Datei(bool neueApi)
        {
            // Anmelden returns the server, so the audio check below can read the stored
            // announcement.
            var server = Testumgebung.Anmelden(neueApi);
            string ordner = Path.Combine(Path.GetTempPath(), "zv-backup-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            try
            {
                using (var backup = new Backup())
                {
                    backup.Show();
                    Assert.Equal(new[] { "Sicherung wurde erfolgreich gespeichert und verschlüsselt." }, BackupStarten(backup, ordner));
                }
                // Nur die .tw-Datei bleibt; Zip und temporärer Ordner sind gelöscht.
                string tw = Assert.Single(Directory.GetFiles(ordner));
                // The name must end in K1234 followed by groups of two, two and four digits, then
                // three pairs of digits, and the .tw extension.
                Assert.Matches(@"Backup-K1234-\d\d\.\d\d\.\d{4}_\d\d\.\d\d\.\d\d\.tw$", tw);
                // This relative path is resolved against the current directory, where the backup's
                // working folder must already be deleted.
                Assert.False(Directory.Exists(Path.Combine("Backup", "K1234")));
                using (var zip = new ZipArchive(new MemoryStream(Entschluesseln(File.ReadAllBytes(tw)))))
                {
                    // Separators are normalized to '/' so the expected names with subfolders match
                    // whichever separator the zip uses.
                    var namen = zip.Entries.Select(e => e.FullName.Replace('\\', '/')).ToList();
                    foreach (string name in new[] { "Nebenstellen_0.txt", "Nebenstelle_100_page_0.txt", "Gruppen_0.txt", "Gruppe_702_page_0.txt",
                        "Warteschlange_802_page_0.txt", "Fax_150_page_0.txt", "Skill_600_page_0.txt", "Skill_601_page_0.txt", "Skill_850_page_0.txt",
                        "Telefonkonferenz_880_page_0.txt", "Telefonkonferenz_888_page_0.txt",
                        "Zeitsteuerung_902_page_0.txt", "Sprachdialog_950_page_0.txt", "Telefonbucher_0.txt", "profil_1_rules_100.txt",
                        "Ansagen/Ansagen_0.txt", "Ansagen/Ansage_1_Begruessung_meta.txt", "VoicemailAnsagen/VoicemailAnsage_100_BUSY.wav" })
                        Assert.Contains(name, namen);
                    // Verfolgte Links tragen den Pfad der aktiven API im Namen
                    foreach (string link in new[] { "ivr-services_950_timeout_950", "queue-services_800_destination-on-rejection_800", "queue-services_802_destination-on-rejection_802",
                        "skill-services_600_destination-on-rejection_600", "time-control-services_900_inbound-trunk-numbers_900" })
                        Assert.Contains((neueApi ? "configuration_v1_tenants" : "api_customers") + "_K1234_targets_" + link + "_page_0.txt", namen);
                    using (var audio = new MemoryStream())
                    {
                        zip.GetEntry("Ansagen/Ansage_1_Begruessung.wav").Open().CopyTo(audio);
                        // The store is read under its /api path in both modes, because server.Get
                        // reads the store directly and does not go through the HTTP routes.
                        Assert.Equal(Convert.FromBase64String((string)server.Get("/api/customers/K1234/announcements/1")["base64"]), audio.ToArray());
                    }
                }
            }
            finally
            {
                Directory.Delete(ordner, true);
            }
        }

        [Fact]
        public void Backup_meldet_Fehler_beim_Telefonbuch()
        {
            // Ein eigener Stand-in ohne Telefonbücher: die Liste antwortet 404
            using (var nfon = new NfonStub.StubServer(NfonStub.StubServer.FreePort()))
            {
                nfon.Start();
                Testumgebung.Anmelden(false, auf: nfon);
                // Without the collection, the server answers the phone-book list request with 404.
                nfon.Delete("/api/customers/K1234/targets/phone-books");
                string ordner = Path.Combine(Path.GetTempPath(), "zv-backup-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(ordner);
                try
                {
                    using (var backup = new Backup())
                    {
                        backup.Show();
                        Assert.Contains(BackupStarten(backup, ordner), t => t.StartsWith("Telefonbuch: "));
                    }
                }
                finally
                {
                    Directory.Delete(ordner, true);
                    // Logging in again with the default server means later tests no longer point
                    // at this server, which is disposed here.
                    Testumgebung.Anmelden(false);
                }
            }
        }

        [Fact]
        public void Tw_Format_ist_IV_und_AES_CBC_des_Zips()
        {
            string zip = Path.GetTempFileName(), tw = zip + ".tw";
            // The 100 bytes 0 to 99 are not a multiple of 16, so PKCS7 pads them to 112. An input
            // of exactly 96 bytes would also become 112, because a full extra block is added.
            byte[] inhalt = Enumerable.Range(0, 100).Select(i => (byte)i).ToArray();
            File.WriteAllBytes(zip, inhalt);
            try
            {
                using (var backup = new Backup())
                    Testumgebung.Aufrufen(backup, "DateiAESVerschluesseln", zip, tw, "BACKUP_PASSWORD_PLACEHOLDER");
                byte[] datei = File.ReadAllBytes(tw);
                // 16 Bytes IV, dann 100 Bytes auf 112 aufgefüllt (PKCS7)
                Assert.Equal(16 + 112, datei.Length);
                Assert.Equal(inhalt, Entschluesseln(datei));
                // Jede Datei bekommt ihren eigenen IV: derselbe Inhalt ergibt eine andere Datei
                using (var backup = new Backup())
                    Testumgebung.Aufrufen(backup, "DateiAESVerschluesseln", zip, tw, "BACKUP_PASSWORD_PLACEHOLDER");
                // Encrypting the same input a second time must produce a different 16-byte prefix,
                // yet it still decrypts to the same content.
                Assert.NotEqual(datei.Take(16), File.ReadAllBytes(tw).Take(16));
                Assert.Equal(inhalt, Entschluesseln(File.ReadAllBytes(tw)));
            }
            finally
            {
                File.Delete(zip);
                File.Delete(tw);
            }
        }
    }
}
