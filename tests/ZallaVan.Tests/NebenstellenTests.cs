/*
 * Tests the extension screens against the stub server. It lists extensions without devices, once
 * counting and once ignoring XCAPI-only devices. It also adds an inbound number through the
 * Inboundhinzufuegen dialog, covering both the success path and the input checks. The static
 * import of Testumgebung lets Anmelden, Feld, Klick and MitMeldungen be called without a prefix.
 * Inbound103 is the collection read back from the server, and a number added by a test is deleted
 * again.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using ZallaVan.Module.Nebenstellen;
using static ZallaVan.Tests.Testumgebung;

namespace ZallaVan.Tests
{
    public class NebenstellenTests
    {
        const string Inbound103 = "/api/customers/K1234/targets/phone-extensions/103/inbound-trunk-numbers";

        static string[] Nummern(Form f, string liste = "listView1") =>
            Feld<ListView>(f, liste).Items.Cast<ListViewItem>().Select(i => i.Text).ToArray();

        /// <summary>
        /// True when one of the object's data entries is didExtension with the given number.
        /// </summary>
        static bool HatDurchwahl(JObject o, string durchwahl) =>
            o["data"].Any(d => (string)d["name"] == "didExtension" && (string)d["value"] == durchwahl);

        [Theory, InlineData(false), InlineData(true)]
        public void Ohne_Geraete_listet_Nebenstellen_laut_Seed_mit_und_ohne_XCAPI(bool neueApi)
        {
            Anmelden(neueApi);
            using (var f = new NebenstellenOhneGeraet())
            {
                // The load is started by reflection, and its Task is polled while DoEvents keeps
                // the form's message loop running.
                var laden = (Task)Aufrufen(f, "NebenstellenLadenAsync");
                Assert.Empty(MitMeldungen(() => { while (!laden.IsCompleted) { Application.DoEvents(); Thread.Sleep(10); } }));
                Assert.Equal(new[] { "103" }, Nummern(f));

                // Das Häkchen lädt neu; 102 hat nur ein XCAPI-Gerät
                Assert.Empty(MitMeldungen(() =>
                {
                    Feld<CheckBox>(f, "checkBoxXCAPI").Checked = true;
                    // Setting Checked starts a reload; _wirdGeladen is polled until it turns false
                    // again.
                    while (Feld<bool>(f, "_wirdGeladen")) { Application.DoEvents(); Thread.Sleep(10); }
                }));
                Assert.Equal(new[] { "102", "103" }, Nummern(f));
            }
        }

        [Fact]
        public void Inbound_ueber_Nebenstellen_auslesen_wird_gespeichert_und_gelistet()
        {
            var server = Anmelden(neueApi: true);
            using (var einst = new NebenstellenEinstellungen())
            using (var dlg = new Inboundhinzufuegen())
            {
                var liste = Feld<ListView>(einst, "listView1");
                Assert.Empty(MitMeldungen(() =>
                {
                    // Show fills listView1 before 103 is selected; selecting it fills listView2,
                    // which must start empty.
                    einst.Show();
                    liste.Items.Cast<ListViewItem>().Single(i => i.Text == "103").Selected = true;
                }));
                Assert.Empty(Nummern(einst, "listView2"));

                // wie button1_Click den Dialog vorbereitet
                dlg.NebenstellenNummer = liste.SelectedItems[0].Text;
                dlg.herkunft = "Nebenstellen";
                var texte = MitMeldungen(() =>
                {
                    Klick(dlg, "Inboundhinzufuegen_Load");
                    Feld<TextBox>(dlg, "textBox1").Text = "150";
                    Klick(dlg, "button2_Click");
                });

                Assert.Equal(new[] { "Die Inbound-Leitung wurde hinzugefügt." }, texte);
                // The new item is found by its didExtension and deleted before the asserts, so a
                // failing assertion leaves no extra number behind for other tests.
                var neu = server.Items(Inbound103).Single(o => HatDurchwahl(o, "150"));
                server.Delete((string)neu["href"]);
                // The inbound number must be linked to the plant's trunk.
                Assert.Equal("/api/customers/K1234/trunks/0049.30.123456", (string)neu["links"][0]["href"]);
                // The open settings form must show the new number in listView2 without being
                // reloaded.
                Assert.Equal(new[] { "150" }, Nummern(einst, "listView2"));
            }
        }

        [Fact]
        public void Ohne_Durchwahl_oder_Amtsleitung_meldet_Inboundhinzufuegen()
        {
            var server = Anmelden(neueApi: false);
            using (var dlg = new Inboundhinzufuegen { NebenstellenNummer = "103", herkunft = "Nebenstellen" })
            {
                var texte = MitMeldungen(() =>
                {
                    // Inboundhinzufuegen_Load is not called, so no trunk is chosen. The first
                    // click lacks the extension and the second lacks the trunk. Each is refused
                    // with its own message, and 151 never reaches the server.
                    Klick(dlg, "button2_Click");
                    Feld<TextBox>(dlg, "textBox1").Text = "151";
                    Klick(dlg, "button2_Click");
                });

                Assert.Equal(2, texte.Count);
                Assert.EndsWith("Bitte die Durchwahl eingeben.", texte[0]);
                Assert.EndsWith("Bitte eine Amtsleitung auswählen.", texte[1]);
                Assert.DoesNotContain(server.Items(Inbound103), o => HatDurchwahl(o, "151"));
            }
        }
    }
}
