/*
 * Tests Restore2 end to end. A backup of plant K1234 is made with the Backup form, objects are
 * deleted or changed on the stub server, and the restore puts them back into K1234 or, under the
 * new API, into K5678. Sicherung creates the shared backup once and caches its path. Tests that
 * would disturb seed objects that others rely on start their own StubServer on a free port and
 * back that one up instead. Laden is the common entry: it signs in, loads the .tw file, picks the
 * category and checks the row with the given code, after which button2_Click runs the restore.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using NfonStub;
using Xunit;
using ZallaVan.Module.Restore;

namespace ZallaVan.Tests
{
    public class RestoreTests
    {
        /// <summary>
        /// Path of the shared backup file, null until Sicherung first runs.
        /// </summary>
        static string sicherung;

        // Sicherung der Anlage K1234 auf dem gemeinsamen Stand-in, einmal je Lauf
        static string Sicherung() => sicherung ?? (sicherung = Sichern(null));

        // Sicherung der Anlage K1234, mit Backups eigenem Schritt nach der Ordnerauswahl erstellt
        static string Sichern(StubServer auf)
        {
            // auf null means the shared server. The port in the folder name keeps the backups of
            // separate servers apart, and the folder is cleared first so Single finds exactly one
            // .tw file.
            Testumgebung.Anmelden(false, auf: auf);
            string ziel = Path.Combine(Path.GetTempPath(), "RestoreTests" + auf?.Port);
            if (Directory.Exists(ziel)) Directory.Delete(ziel, true);
            Directory.CreateDirectory(ziel);
            // The backup is written straight into the given folder without the folder dialog; its
            // messages are discarded.
            using (var backup = new Module.Backup.Backup())
                Testumgebung.MitMeldungen(() => Testumgebung.Aufrufen(backup, "BackupErstellenUndVerschluesseln", ziel));
            return Directory.GetFiles(ziel, "*.tw").Single();
        }

        static Restore2 Laden(string kategorie, bool neueApi, string anlage, string code, string tw = null, StubServer auf = null)
        {
            // Without a given file, the shared backup is used and is created on the first call.
            tw = tw ?? Sicherung();
            Testumgebung.Anmelden(neueApi, anlage, auf);
            // Restoring into K5678 needs that plant's own key pair after the sign-in.
            if (anlage == "K5678")
            {
                Properties.Settings.Default.ApiKey = "x-api-k5678-9c4f7a";
                Properties.Settings.Default.SecretKey = "k5678-neu-geheim";
            }
            var restore = new Restore2();
            Testumgebung.Aufrufen(restore, "BackupLaden", tw);
            Testumgebung.Feld<ComboBox>(restore, "comboBox1").SelectedItem = kategorie;
            // Only the row whose text equals code stays checked; with code null, no row is
            // checked.
            foreach (ListViewItem zeile in Testumgebung.Feld<ListView>(restore, "listView2").Items)
                zeile.Checked = zeile.Text == code;
            return restore;
        }

        /// <summary>
        /// Matches on either a name or a displayName entry; returns null if nothing matches.
        /// </summary>
        static JObject Finden(string anlage, string sammlung, string name, StubServer auf = null)
        {
            return (auf ?? Testumgebung.Server).Items($"/api/customers/{anlage}/{sammlung}").FirstOrDefault(o =>
                o["data"].Any(d => ((string)d["name"] == "name" || (string)d["name"] == "displayName") && (string)d["value"] == name));
        }

        /// <summary>
        /// Columns are the category as offered in comboBox1, the code in the backup, the collection
        /// path, the object name, a sub-object that must exist afterwards (or null) and the target
        /// plant.
        /// </summary>
        [Theory]
        [InlineData("Nebenstellen", "861", "targets/phone-extensions", "Restore-Nebenstelle", "voice-mail", "K1234")]
        [InlineData("Gruppen", "860", "targets/group-services", "Restore-Gruppe", "members/101", "K1234")]
        [InlineData("Gruppen", "860", "targets/group-services", "Restore-Gruppe", "timeout", "K5678")]
        [InlineData("Warteschlangen", "870", "targets/queue-services", "Restore-Warteschlange", "members/100", "K1234")]
        [InlineData("Skills", "865", "targets/skill-services", "Restore-Skill", "members/101", "K1234")]
        [InlineData("Zeitsteuerung", "880", "targets/time-control-services", "Restore-Zeit", null, "K1234")]
        [InlineData("Sprachdialoge", "875", "targets/ivr-services", "Restore-Sprachdialog", "timeout", "K1234")]
        [InlineData("fax", "885", "targets/virtual-fax-extensions", "Restore-Fax", null, "K1234")]
        [InlineData("Telefonkonferenz", "889", "targets/conference-services", "Restore-Konferenz", null, "K1234")]
        [InlineData("Ansagen", "2", "announcements", "Wartemusik", null, "K1234")]
        [InlineData("Ansagen", "2", "announcements", "Wartemusik", null, "K5678")]
        public void Gesicherte_Objekte_werden_wiederhergestellt(string kategorie, string code, string sammlung, string name, string unterobjekt, string anlage)
        {
            Sicherung();
            JObject original = Finden("K1234", sammlung, name);
            // Only a restore into the same plant removes the original first, so the restore has to
            // create it anew.
            if (anlage == "K1234")
                Testumgebung.Server.Delete((string)original["href"]);

            using (var restore = Laden(kategorie, anlage == "K5678", anlage, code))
            {
                // anderanlage tells whether the plant signed in differs from the backup's.
                Assert.Equal(anlage == "K5678" ? "Ja" : "Nein", restore.anderanlage);
                // Yes answers every question the restore asks.
                Testumgebung.MitMeldungen(() => Testumgebung.Klick(restore, "button2_Click"), DialogResult.Yes);
            }

            JObject neu = Finden(anlage, sammlung, name);
            Assert.NotNull(neu);
            // Die Stammdaten der Sicherung stehen wieder am Objekt, die Audiodatei einer Ansage eingeschlossen; außer Passwörtern
            // und dem, was die Anlage beim Anlegen selbst setzt (Nummer, serviceCode, type).
            var vonDerAnlage = new[] { "password", "serviceNumber", "service", "serviceCode", "type" };
            // Every remaining data entry of the original must reappear unchanged on the restored
            // object.
            foreach (JToken feld in original["data"].Where(d => !vonDerAnlage.Contains((string)d["name"])))
                Assert.Contains(neu["data"], d => JToken.DeepEquals(d, feld));
            // Announcements carry their audio as base64, which must match the backup's.
            Assert.Equal((string)original["base64"], (string)neu["base64"]);
            if (unterobjekt != null)
                Assert.NotNull(Testumgebung.Server.Get((string)neu["href"] + "/" + unterobjekt));
        }

        [Fact]
        public void Gruppe_erhaelt_Mitglieder_und_Timeout_der_Sicherung()
        {
            Sicherung();
            Testumgebung.Server.Delete((string)Finden("K1234", "targets/group-services", "Restore-Gruppe")["href"]);
            using (var restore = Laden("Gruppen", false, "K1234", "860"))
                Testumgebung.MitMeldungen(() => Testumgebung.Klick(restore, "button2_Click"));

            string href = (string)Finden("K1234", "targets/group-services", "Restore-Gruppe")["href"];
            // Member hrefs end in the extension number; the backup's members 100 and 101 must be
            // back, in that order.
            Assert.Equal(new[] { "100", "101" }, Testumgebung.Server.Items(href + "/members").Select(m => ((string)m["href"]).Split('/').Last()));
            JObject timeout = Testumgebung.Server.Get(href + "/timeout");
            // The timeout must keep both its target and its delay from the backup.
            Assert.Equal("/api/customers/K1234/targets/phone-extensions/101", (string)timeout["links"].Single(l => (string)l["rel"] == "destinationOnTimeout")["href"]);
            Assert.Equal(25, (int)timeout["data"].Single(d => (string)d["name"] == "timeoutDelay")["value"]);
        }

        [Fact]
        public void Ablehnungsziele_und_Rufnummern_der_Sicherung_werden_wiederhergestellt()
        {
            // Ein eigener Stand-in, damit 802, 600 und 900 den anderen Tests mit ihren Nummern bleiben
            using (var nfon = new StubServer(StubServer.FreePort()))
            {
                nfon.Start();
                try
                {
                    string tw = Sichern(nfon);
                    foreach (var (kategorie, code, sammlung) in new[] { ("Warteschlangen", "802", "queue-services"), ("Skills", "600", "skill-services"), ("Zeitsteuerung", "900", "time-control-services") })
                    {
                        // Each service is deleted and restored on its own before the next one.
                        nfon.Delete("/api/customers/K1234/targets/" + sammlung + "/" + code);
                        using (var restore = Laden(kategorie, false, "K1234", code, tw, nfon))
                            Testumgebung.MitMeldungen(() => Testumgebung.Klick(restore, "button2_Click"));
                    }

                    // Follows the Support object of a collection to its destination-on-rejection
                    // sub-resource and returns the link there.
                    string Ablehnungsziel(string sammlung) => (string)nfon.Get(Finden("K1234", "targets/" + sammlung, "Support", nfon)["href"] + "/destination-on-rejection")["links"]
                        .Single(l => (string)l["rel"] == "destinationOnRejection")["href"];
                    // As in the backup, the queue rejects to a group and the skill to an
                    // extension.
                    Assert.Equal("/api/customers/K1234/targets/group-services/702", Ablehnungsziel("queue-services"));
                    Assert.Equal("/api/customers/K1234/targets/phone-extensions/101", Ablehnungsziel("skill-services"));
                    string zeit = (string)Finden("K1234", "targets/time-control-services", "Geschäftszeiten", nfon)["href"];
                    // The restored time control must have regained its inbound number.
                    Assert.Contains(nfon.Items(zeit + "/inbound-trunk-numbers"), n => n["data"].Any(d => (string)d["value"] == "+49 30 123456 900"));

                    // Eine zweite Sicherung findet die wiederhergestellten Unterobjekte über die Links ihrer Objekte
                    using (var restore = new Restore2())
                    {
                        Testumgebung.Aufrufen(restore, "BackupLaden", Sichern(nfon));
                        // The second backup is taken from the restored server. Its temp folder
                        // holds one file per fetched page, named after the object path, the
                        // sub-object, the number again and the page index.
                        var namen = Directory.GetFiles(restore.Tempordner).Select(Path.GetFileName).ToList();
                        foreach (string sammlung in new[] { "queue-services", "skill-services" })
                        {
                            // The number is read from the restored href, since it may differ from
                            // the one in the backup.
                            string nummer = ((string)Finden("K1234", "targets/" + sammlung, "Support", nfon)["href"]).Split('/').Last();
                            foreach (string unterobjekt in new[] { "members", "timeout", "destination-on-rejection" })
                                Assert.Contains($"api_customers_K1234_targets_{sammlung}_{nummer}_{unterobjekt}_{nummer}_page_0.txt", namen);
                        }
                        Assert.Contains("api_customers_K1234_targets_time-control-services_900_inbound-trunk-numbers_900_page_0.txt", namen);
                    }
                }
                finally { Testumgebung.Anmelden(false); }
            }
        }

        [Fact]
        public void Vorhandene_Gruppen_Warteschlangen_und_Skills_werden_nicht_verdoppelt()
        {
            // Ein eigener Stand-in, weil "Ja" die vorhandenen Objekte durch neue mit anderer Nummer ersetzt
            using (var nfon = new StubServer(StubServer.FreePort()))
            {
                nfon.Start();
                try
                {
                    string tw = Sichern(nfon);
                    // Each category is restored twice, first answering No and then Yes to the
                    // question about existing objects.
                    foreach (var antwort in new[] { DialogResult.No, DialogResult.Yes })
                        foreach (var (kategorie, codes, sammlung) in new[] { ("Gruppen", new[] { "700", "701" }, "group-services"), ("Warteschlangen", new[] { "800", "802" }, "queue-services"), ("Skills", new[] { "600", "865" }, "skill-services") })
                        {
                            var namen = new System.Collections.Generic.List<string>();
                            // A null code leaves every row unchecked in Laden; the rows are
                            // checked just below.
                            using (var restore = Laden(kategorie, false, "K1234", null, tw, nfon))
                            {
                                foreach (ListViewItem zeile in Testumgebung.Feld<ListView>(restore, "listView2").Items)
                                    if (zeile.Checked = codes.Contains(zeile.Text)) namen.Add(zeile.SubItems[1].Text);
                                Testumgebung.MitMeldungen(() => Testumgebung.Klick(restore, "button2_Click"), antwort);
                            }
                            // Jeder Name steht nach "Nein" wie nach "Ja" genau einmal in der Anlage
                            foreach (string name in namen)
                                Assert.Single(nfon.Items("/api/customers/K1234/targets/" + sammlung), o => o["data"].Any(d => (string)d["name"] == "name" && (string)d["value"] == name));
                        }
                }
                finally { Testumgebung.Anmelden(false); }
            }
        }

        [Fact]
        public void Listen_der_Anlage_enthalten_bei_mehr_als_100_Objekten_jedes_einmal()
        {
            using (var nfon = new StubServer(StubServer.FreePort()))
            {
                nfon.Start();
                try
                {
                    Testumgebung.Anmelden(false, auf: nfon);
                    string[] sammlungen = { "group-services", "queue-services", "skill-services", "time-control-services", "ivr-services", "virtual-fax-extensions" };
                    // 120 extra objects per collection, numbered 3000 to 3119, take each listing
                    // past 100 entries.
                    foreach (string sammlung in sammlungen)
                        for (int i = 0; i < 120; i++)
                            nfon.Set($"/api/customers/K1234/targets/{sammlung}/{3000 + i}", JObject.Parse("{\"links\":[],\"data\":[{\"name\":\"name\",\"value\":\"Objekt " + i + "\"},{\"name\":\"serviceNumber\",\"value\":\"" + (3000 + i) + "\"}]}"));
                    using (var restore = new Restore2())
                    {
                        restore.Gruppenauslesennachkategorie();
                        restore.Warteschlangenauslesennachkategorie();
                        restore.skillauslesennachkategorie();
                        restore.Zeitsteuerungauslesennachkategorie();
                        restore.Sprachdialogauslesennachkategorie();
                        restore.faxauslesennachkategorie();
                        var listen = new[] { restore.AlleGruppen, restore.Allewarteschlangen, restore.AlleSkills, restore.Allezeit, restore.AlleSprachdialoge, restore.AlleFax };
                        // Each list Restore2 builds must hold as many entries as the server has in
                        // that collection.
                        for (int i = 0; i < sammlungen.Length; i++)
                            Assert.Equal(nfon.Items("/api/customers/K1234/targets/" + sammlungen[i]).Count(), listen[i].Count);
                    }
                }
                finally { Testumgebung.Anmelden(false); }
            }
        }

        [Fact]
        public void Vorhandenes_Fax_wird_mit_seinen_Rufnummern_ersetzt()
        {
            // Ein eigener Stand-in, damit Fax 150 den anderen Tests bleibt
            using (var nfon = new StubServer(StubServer.FreePort()))
            {
                nfon.Start();
                try
                {
                    string tw = Sichern(nfon);
                    // The fax count before the restore; replacing must not add a fax.
                    int faxe = nfon.Items("/api/customers/K1234/targets/virtual-fax-extensions").Count();
                    using (var restore = Laden("fax", false, "K1234", "150", tw, nfon))
                    {
                        // Yes agrees to replace the existing fax. A message must name it as
                        // already existing, and textBox1 must be empty afterwards.
                        var meldungen = Testumgebung.MitMeldungen(() => Testumgebung.Klick(restore, "button2_Click"), DialogResult.Yes);
                        Assert.Contains(meldungen, m => m.Contains("'Fax Buchhaltung' existiert bereits"));
                        Assert.Equal("", Testumgebung.Feld<TextBox>(restore, "textBox1").Text);
                    }

                    Assert.Equal(faxe, nfon.Items("/api/customers/K1234/targets/virtual-fax-extensions").Count());
                    // The replaced fax keeps number 150 and has exactly one inbound number, on the
                    // backup's trunk.
                    JObject nummer = nfon.Items("/api/customers/K1234/targets/virtual-fax-extensions/150/inbound-trunk-numbers").Single();
                    Assert.Contains(nummer["data"], d => (string)d["name"] == "trunkNumber" && (string)d["value"] == "0049.30.123456");

                    // Wer das Ersetzen ablehnt, behält sein Fax wie es ist
                    JObject fax = nfon.Get("/api/customers/K1234/targets/virtual-fax-extensions/150");
                    // The language is changed on the server; a restore answered with No must leave
                    // that change in place.
                    fax["data"].Single(d => (string)d["name"] == "language")["value"] = "en";
                    nfon.Set((string)fax["href"], fax);
                    using (var restore = Laden("fax", false, "K1234", "150", tw, nfon))
                        Testumgebung.MitMeldungen(() => Testumgebung.Klick(restore, "button2_Click"), DialogResult.No);
                    Assert.Contains(nfon.Get("/api/customers/K1234/targets/virtual-fax-extensions/150")["data"], d => (string)d["name"] == "language" && (string)d["value"] == "en");
                }
                finally { Testumgebung.Anmelden(false); }
            }
        }

        [Fact]
        public void Ohne_Auswahl_aendert_sich_nichts()
        {
            using (var restore = Laden("Gruppen", false, "K1234", null))
            {
                // The group list is serialized before and after the click; with no row checked,
                // the restore must change nothing.
                string vorher = new JArray(Testumgebung.Server.Items("/api/customers/K1234/targets/group-services")).ToString();
                Testumgebung.MitMeldungen(() => Testumgebung.Klick(restore, "button2_Click"));
                Assert.Equal(vorher, new JArray(Testumgebung.Server.Items("/api/customers/K1234/targets/group-services")).ToString());
            }
        }
    }
}
