/*
 * Tests the skill-service member form against the shared StubServer with old and new API
 * credentials. Oeffnen logs in, shows the skills form, makes skill service 600 the current row and
 * opens it through the grid's double-click handler, which fills the member grid and the grid of
 * extensions that can still be added. The add test ticks one extension, clicks add, and checks the
 * message, the stored member record and the refreshed member grid. It then deletes that member so
 * later tests find the seeded members again.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZallaVan.Module.Skills;

namespace ZallaVan.Tests
{
    public class SkillsTests
    {
        /// <summary>
        /// Path prefix of the member records of skill service 600; appending an extension number
        /// such as 103 gives the record that the add test reads and then deletes.
        /// </summary>
        const string S = "/api/customers/K1234/targets/skill-services/600/members/";

        /// <summary>
        /// Returns the text of one column for every row, with null for empty cells, so whole grid
        /// contents can be compared as arrays.
        /// </summary>
        static string[] Spalte(DataGridView grid, int spalte) => grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[spalte].Value?.ToString()).ToArray();

        static skills Oeffnen(bool neueApi)
        {
            Testumgebung.Anmelden(neueApi);
            var s = new skills();
            Testumgebung.MitMeldungen(() => s.Show());
            var grid = Testumgebung.Feld<DataGridView>(s, "gridSkills");
            // Cell 0 of the row whose column 1 holds 600 becomes current, because the double-click
            // handler opens whichever row is current.
            grid.CurrentCell = grid.Rows.Cast<DataGridViewRow>().First(r => (string)r.Cells[1].Value == "600").Cells[0];
            Testumgebung.MitMeldungen(() => Testumgebung.Klick(s, "gridSkills_DoubleClick"));
            return s;
        }

        [Theory, InlineData(false), InlineData(true)]
        public void Skillmitglied_wird_hinzugefuegt(bool neueApi)
        {
            var server = Testumgebung.Anmelden(neueApi);
            using (var s = Oeffnen(neueApi))
            {
                var mitglieder = Testumgebung.Feld<DataGridView>(s, "gridMitglieder");
                var nebenstellen = Testumgebung.Feld<DataGridView>(s, "gridNebenstellen");
                Assert.Equal(new[] { "100", "101" }, Spalte(mitglieder, 0));
                Assert.Equal(new[] { "102", "103", "861" }, Spalte(nebenstellen, 1));

                // Row 1 of the extension grid is 103, per the assertion above; setting column 0 to
                // true ticks it for adding.
                nebenstellen.Rows[1].Cells[0].Value = true;
                var meldungen = Testumgebung.MitMeldungen(() => Testumgebung.Klick(s, "btnMitgliederAdd_Click"));

                Assert.Contains("Erfolgreich: 1", meldungen.Single());
                Assert.Equal("/api/customers/K1234/targets/phone-extensions/103", (string)server.Get(S + "103")["links"][0]["href"]);
                Assert.Equal(new[] { "100", "101", "103" }, Spalte(mitglieder, 0));
            }
            // Removes the added member so the shared server again holds only 100 and 101 for skill
            // service 600.
            server.Delete(S + "103");
        }

        [Fact]
        public void Ohne_Auswahl_kommt_eine_Meldung()
        {
            using (var s = Oeffnen(false))
            {
                // Nothing is ticked, so the add handler must stop at its check and show exactly
                // this one message.
                var meldungen = Testumgebung.MitMeldungen(() => Testumgebung.Klick(s, "btnMitgliederAdd_Click"));
                Assert.Equal(new[] { "Bitte mindestens eine Nebenstelle auswählen." }, meldungen);
            }
        }
    }
}
