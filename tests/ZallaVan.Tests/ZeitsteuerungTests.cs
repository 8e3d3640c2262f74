/*
 * Tests the time-control forms against time-control services 900 and 910 on the shared StubServer.
 * Eintragen drives the manuell form to add a date range to the referralDenied list of 910, checks
 * the form's list against the server and returns the stored days, restoring the record afterwards.
 * Other tests copy 910 to 915 and rename 900 through Zeitsteuerung_kopieren. The last test checks
 * that picking 900 in the zeitsteuerungauswahl dialog loads it into that form. Days are compared
 * as English text in the format produced by Tag.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using ZallaVan.Module.Zeitsteuerung;

namespace ZallaVan.Tests
{
    public class ZeitsteuerungTests
    {
        const string Href = "/api/customers/K1234/targets/time-control-services/910";

        /// <summary>
        /// Formats today plus tage days with the en-US pattern: month abbreviation, two-digit day,
        /// a comma and the year, the form in which days are stored in referralDenied.
        /// </summary>
        static string Tag(int tage) => DateTime.Today.AddDays(tage).ToString("MMM dd, yyyy", CultureInfo.GetCultureInfo("en-US"));

        /// <summary>
        /// Reads the string array under value of the data entry named referralDenied; First throws
        /// if the record has no such entry.
        /// </summary>
        static string[] Gesperrt(JObject o) =>
            o["data"].First(d => (string)d["name"] == "referralDenied")["value"].Select(v => (string)v).ToArray();

        // Zeigt manuell, wählt 910 in der Liste, trägt den Zeitraum von..bis ein (Modus "ausserhalb") und liefert die gespeicherten Tage
        static string[] Eintragen(bool neueApi, int von, int bis)
        {
            var server = Testumgebung.Anmelden(neueApi);
            // The record is saved before the change so that finally can put it back for the next
            // test.
            var vorher = server.Get(Href);
            try
            {
                using (var form = new manuell())
                {
                    // All UI steps run inside MitMeldungen, because loading and saving can show
                    // message boxes that would otherwise block.
                    Testumgebung.MitMeldungen(() =>
                    {
                        form.Show();
                        Testumgebung.Feld<ListView>(form, "listView1").Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "910").Selected = true;
                        // The double-click handler loads whichever item is selected, so 910 is
                        // selected first.
                        Testumgebung.Aufrufen(form, "listView1_DoubleClick", form, EventArgs.Empty);
                        Testumgebung.Feld<DateTimePicker>(form, "dateTimePicker1").Value = DateTime.Today.AddDays(von);
                        Testumgebung.Feld<DateTimePicker>(form, "dateTimePicker2").Value = DateTime.Today.AddDays(bis);
                        // Saves the range between the two pickers, which are set only after 910
                        // has been loaded.
                        Testumgebung.Klick(form, "button1_Click");
                    });
                    // listView2 must show exactly the days now stored on the server, in the same
                    // order.
                    Assert.Equal(Gesperrt(server.Get(Href)), Testumgebung.Feld<ListView>(form, "listView2").Items.Cast<ListViewItem>().Select(i => i.Text));
                }
                return Gesperrt(server.Get(Href));
            }
            finally { server.Set(Href, vorher); }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Manuell_traegt_den_Zeitraum_ein(bool neueApi)
        {
            // A range from day 3 to day 5 adds three days, both ends included, and they come
            // before the two days already stored for 910.
            Assert.Equal(new[] { Tag(3), Tag(4), Tag(5), "Dec 24, 2040", "Dec 31, 2040" }, Eintragen(neueApi, 3, 5));
        }

        [Fact]
        public void Manuell_Zeitraum_in_der_Vergangenheit_fuegt_nichts_hinzu()
        {
            // A range lying wholly in the past adds no day, leaving only the two days already
            // stored.
            Assert.Equal(new[] { "Dec 24, 2040", "Dec 31, 2040" }, Eintragen(false, -5, -2));
        }

        /// <summary>
        /// Like Gesperrt but for any data entry, returning null when no entry has that name.
        /// </summary>
        static string Wert(JObject o, string name) => (string)o["data"].FirstOrDefault(d => (string)d["name"] == name)?["value"];

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Kopieren_legt_die_Zeitsteuerung_unter_neuem_Namen_und_Nummer_an(bool neueApi)
        {
            const string kopie = "/api/customers/K1234/targets/time-control-services/915";
            var server = Testumgebung.Anmelden(neueApi);
            try
            {
                using (var form = new Zeitsteuerung_kopieren())
                {
                    // Loads 910 as the source of the copy.
                    form.kopierenladen("910");
                    Testumgebung.Feld<TextBox>(form, "textBox1").Text = "Feiertage Kopie";
                    // With an empty number the save must refuse with a message starting with Bitte
                    // zuerst and create nothing at 915.
                    Testumgebung.Feld<TextBox>(form, "textBox2").Text = "";
                    Assert.Contains("Bitte zuerst", Testumgebung.MitMeldungen(() => Testumgebung.Klick(form, "button3_Click")).Single());
                    Assert.Null(server.Get(kopie));
                    Testumgebung.Feld<TextBox>(form, "textBox2").Text = "915";
                    // With number 915 the save creates the copy and shows exactly this one
                    // message.
                    Assert.Equal(new[] { "Die Zeitsteuerung wurde gespeichert." }, Testumgebung.MitMeldungen(() => Testumgebung.Klick(form, "button3_Click")));
                }
                JObject quelle = server.Get(Href), neu = server.Get(kopie);
                // Name and display name both take the new name; service number and extension
                // number both take the new number.
                Assert.Equal(new[] { "Feiertage Kopie", "Feiertage Kopie" }, new[] { Wert(neu, "name"), Wert(neu, "displayName") });
                Assert.Equal(new[] { "915", "915" }, new[] { Wert(neu, "serviceNumber"), Wert(neu, "extensionNumber") });
                // Everything else in the copy matches the source: blocked referrals, allowed
                // referrals and the links.
                Assert.Equal(Gesperrt(quelle), Gesperrt(neu));
                Assert.Equal(quelle["data"].First(d => (string)d["name"] == "referralAllowed")["value"], neu["data"].First(d => (string)d["name"] == "referralAllowed")["value"]);
                Assert.Equal(quelle["links"].ToString(), neu["links"].ToString());
            }
            finally { server.Delete(kopie); }
        }

        [Fact]
        public void Bearbeiten_speichert_den_Namen()
        {
            const string href = "/api/customers/K1234/targets/time-control-services/900";
            var server = Testumgebung.Anmelden(false);
            // Record 900 is saved and restored in finally, because the test changes its name.
            var vorher = server.Get(href);
            try
            {
                using (var form = new Zeitsteuerung_kopieren())
                {
                    form.bearbeitenladen("900");
                    Testumgebung.Feld<TextBox>(form, "textBox1").Text = "Öffnungszeiten";
                    // The messages are answered but not checked; only the stored record is
                    // asserted.
                    Testumgebung.MitMeldungen(() => Testumgebung.Klick(form, "button3_Click"));
                }
                // Both name and displayName must hold the new text, read back from the server.
                Assert.Equal(new[] { "Öffnungszeiten", "Öffnungszeiten" }, new[] { Wert(server.Get(href), "name"), Wert(server.Get(href), "displayName") });
            }
            finally { server.Set(href, vorher); }
        }

        [Theory]
        [InlineData("button1_Click", false, "kopieren")]
        [InlineData("button2_Click", true, "bearbeiten")]
        public void Auswahl_laedt_die_Zeitsteuerung_ins_Formular(string knopf, bool neueApi, string modus)
        {
            Testumgebung.Anmelden(neueApi);
            using (var form = new Zeitsteuerung_kopieren())
            {
                string[] liste = null;
                // The button handler shows the zeitsteuerungauswahl dialog; this 50 ms timer waits
                // until the dialog is visible, stops itself, records column 1 of its list, selects
                // 900 and calls the dialog's double-click handler.
                var timer = new Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    var auswahl = Application.OpenForms.OfType<zeitsteuerungauswahl>().FirstOrDefault();
                    // Ticks before the dialog exists or is shown do nothing, so the timer keeps
                    // waiting.
                    if (auswahl == null || !auswahl.Visible) return;
                    timer.Stop();
                    var lv = Testumgebung.Feld<ListView>(auswahl, "listView1");
                    liste = lv.Items.Cast<ListViewItem>().Select(i => i.SubItems[1].Text).ToArray();
                    lv.Items.Cast<ListViewItem>().Single(i => i.SubItems[1].Text == "900").Selected = true;
                    Testumgebung.Aufrufen(auswahl, "listView1_DoubleClick", auswahl, EventArgs.Empty);
                };
                timer.Start();
                Testumgebung.Klick(form, knopf);
                timer.Dispose();

                // The dialog listed all services, including 910 alongside the chosen 900.
                Assert.Contains("910", liste);
                // label1 shows which button opened the chooser: button1 sets kopieren and button2
                // sets bearbeiten.
                Assert.Equal("Modus: " + modus, Testumgebung.Feld<Label>(form, "label1").Text);
                Assert.Equal("Geschäftszeiten", Testumgebung.Feld<TextBox>(form, "textBox1").Text);
                Assert.Equal("900", Testumgebung.Feld<TextBox>(form, "textBox2").Text);
                var felder = Testumgebung.Feld<ListView>(form, "listView1").Items.Cast<ListViewItem>().ToDictionary(i => i.Text, i => i.SubItems[1].Text);
                // The form's field list shows values as compact JSON text, so referralDenied of
                // 900 appears as an array of two day strings.
                Assert.Equal("[\"Dec 24, 2030\",\"Dec 31, 2030\"]", felder["referralDenied"]);
            }
        }
    }
}
