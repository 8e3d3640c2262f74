/*
 * Checks the main form's start-up: loading without a licence must throw and leave lizenzausgelesen
 * null, and button16_Click must place exactly one Backup module control in panel3.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZallaVan.Module.Hauptmenue;

namespace ZallaVan.Tests
{
    public class StartTests
    {
        [Fact]
        public void MainForm_ohne_Lizenz_verweigert_das_Laden()
        {
            new Start();
            Properties.Settings.Default.Lizenz = "";
            using (var main = new MainForm())
            {
                // Aufrufen rethrows the handler's inner exception, so ThrowsAny sees the handler's
                // own failure and not a TargetInvocationException.
                Assert.ThrowsAny<Exception>(() => Testumgebung.Aufrufen(main, "MainForm_Load", main, EventArgs.Empty));
                Assert.Null(main.lizenzausgelesen);
            }
        }

        [Fact]
        public void Modul_wird_per_Knopf_im_Panel_geoeffnet()
        {
            Testumgebung.Anmelden(neueApi: false);
            using (var main = new MainForm())
            {
                Testumgebung.MitMeldungen(() => Testumgebung.Klick(main, "button16_Click"));
                var panel3 = Testumgebung.Feld<Panel>(main, "panel3");
                // Single fails if the panel holds no control or more than one, so the module must
                // replace anything shown before.
                Assert.IsType<Module.Backup.Backup>(panel3.Controls.Cast<Control>().Single());
            }
        }
    }
}
