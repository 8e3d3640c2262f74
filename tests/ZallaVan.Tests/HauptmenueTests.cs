/*
 * Tests MainForm and the Einstellungen dialog by calling their handlers through Testumgebung and
 * reading their private controls and fields. The tests cover saving and reloading the key
 * settings, switching the plant under both API variants and the entries of the Bearbeiten menu.
 * They also cover writing the window position on close and the message for a missing manual. Tests
 * that change settings or files put them back in finally, so later tests keep the usual sign-in.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZallaVan.Module.Einstellungen;
using ZallaVan.Module.Hauptmenue;

namespace ZallaVan.Tests
{
    // MainForm_Load (Rechte, Fensterposition lesen) liegt hinter der Lizenzprüfung und bleibt hier ungetestet.
    public class HauptmenueTests
    {
        static TextBox Feld(Form f, string name) => Testumgebung.Feld<TextBox>(f, name);

        [Fact]
        public void Einstellungen_verweigert_leeren_Secret_speichert_sonst_und_laedt_wieder()
        {
            Testumgebung.Anmelden(neueApi: false);
            try
            {
                using (var dlg = new Einstellungen())
                {
                    // The load handler is called with the dialog as sender; the key field must
                    // show the key that Anmelden stored.
                    Testumgebung.Aufrufen(dlg, "Einstellungen_Load", dlg, EventArgs.Empty);
                    Assert.Equal(Testumgebung.AltKey, Feld(dlg, "textBox1").Text);
                    Feld(dlg, "textBox1").Text = "ALT-TEST-1";
                    // A secret that is only a space must be refused with exactly one message, and
                    // the stored ApiKey must stay as it was.
                    Feld(dlg, "textBox2").Text = " ";
                    Feld(dlg, "textBox3").Text = "S4711";
                    Assert.Single(Testumgebung.MitMeldungen(() => Testumgebung.Klick(dlg, "button1_Click")));
                    Assert.Equal(Testumgebung.AltKey, Properties.Settings.Default.ApiKey);
                    Feld(dlg, "textBox2").Text = "geheim";
                    Testumgebung.Klick(dlg, "button1_Click");
                }
                // Reload drops the in-memory values and rereads the saved ones, so the second
                // dialog proves the values were saved, not just kept in memory.
                Properties.Settings.Default.Reload();
                using (var dlg = new Einstellungen())
                {
                    Testumgebung.Aufrufen(dlg, "Einstellungen_Load", dlg, EventArgs.Empty);
                    Assert.Equal(new[] { "ALT-TEST-1", "geheim", "S4711" }, new[] { "textBox1", "textBox2", "textBox3" }.Select(n => Feld(dlg, n).Text));
                }
            }
            finally { Properties.Settings.Default.Reset(); Testumgebung.Anmelden(neueApi: false); }
        }

        [Fact]
        public void Kundenaendern_setzt_Anlage_Namen_und_Statuszeile()
        {
            // Both API variants start from plant K0000, so the switch to K1234 can be seen in
            // every place checked below.
            foreach (bool neu in new[] { false, true })
            {
                Testumgebung.Anmelden(neu, "K0000");
                using (var main = new MainForm())
                {
                    Testumgebung.Klick(main, "button1_Click");
                    var ka = (Kundenaendern)Testumgebung.Feld<Panel>(main, "panel3").Controls[0];
                    // The first click, before a number is typed in, must produce exactly one
                    // message.
                    Assert.Single(Testumgebung.MitMeldungen(() => Testumgebung.Klick(ka, "button1_Click")));
                    Feld(ka, "textBox1").Text = "K1234";
                    Assert.Empty(Testumgebung.MitMeldungen(() => Testumgebung.Klick(ka, "button1_Click")));
                    // The switch must reach the form's field, the saved settings and the status
                    // line.
                    Assert.Equal("K1234", main.kundenanlage);
                    Assert.Equal("K1234", Properties.Settings.Default.KundenAnlage);
                    Assert.Equal("Sie befinden sich in der Anlage K1234 Muster GmbH", Testumgebung.Feld<Label>(main, "label1").Text);
                }
            }
        }

        [Fact]
        public void Menue_Bearbeiten_API_Key_oeffnet_Einstellungen()
        {
            using (var main = new MainForm())
            {
                var bearbeiten = Testumgebung.Feld<MenuStrip>(main, "menuStrip3").Items.Cast<ToolStripMenuItem>().Single(i => i.Text == "Bearbeiten");
                // Both the entries of Bearbeiten and their order are checked.
                Assert.Equal(new[] { "Einstellungen", "API-Key", "Rechte", "User" }, bearbeiten.DropDownItems.Cast<ToolStripItem>().Select(i => i.Text));
                Form geoeffnet = null;
                // The timer ticks on the UI thread's message loop, so it can find and close the
                // dialog while PerformClick has not yet returned; geoeffnet records that the
                // dialog was open.
                var timer = new Timer { Interval = 50 };
                timer.Tick += (s, e) =>
                {
                    geoeffnet = Application.OpenForms.OfType<Einstellungen>().FirstOrDefault();
                    geoeffnet?.Close();
                };
                timer.Start();
                try { bearbeiten.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "API-Key").PerformClick(); }
                finally { timer.Stop(); timer.Dispose(); }
                Assert.NotNull(geoeffnet);
            }
        }

        [Fact]
        public void Fensterposition_wird_beim_Schliessen_geschrieben()
        {
            using (var main = new MainForm())
            {
                string pfad = Testumgebung.Feld<string>(main, "configPath");
                // An existing position file is saved first and written back in finally; if there
                // was none, the file is deleted afterwards.
                string vorher = File.Exists(pfad) ? File.ReadAllText(pfad) : null;
                try
                {
                    main.WindowState = FormWindowState.Normal;
                    main.Bounds = new Rectangle(40, 30, 1200, 700);
                    var args = new FormClosingEventArgs(CloseReason.UserClosing, false);
                    // Answering No to the close question must cancel the close, yet the position
                    // is still written as x;y;width;height;state.
                    Testumgebung.MitMeldungen(() => Testumgebung.Aufrufen(main, "MainForm_FormClosing", main, args), DialogResult.No);
                    Assert.True(args.Cancel);
                    Assert.Equal("40;30;1200;700;Normal", File.ReadAllText(pfad));
                }
                finally
                {
                    if (vorher != null) File.WriteAllText(pfad, vorher); else File.Delete(pfad);
                }
            }
        }

        [Fact]
        public void Handbuch_fehlt_wird_gemeldet()
        {
            // Exactly one message is expected, and it must mention the missing manual.
            using (var main = new MainForm())
                Assert.Contains("Handbuch nicht gefunden", Testumgebung.MitMeldungen(() => Testumgebung.Klick(main, "handbuchToolStripMenuItem_Click")).Single());
        }
    }
}
