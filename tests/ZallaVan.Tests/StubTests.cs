/*
 * Runs the group list read of the Gruppen form against the shared StubServer with old and new API
 * credentials. A second test keeps the account but sets a wrong secret key and expects one error
 * message that contains the server's reply, and an empty grid.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZallaVan.Module.Gruppe;

namespace ZallaVan.Tests
{
    // Eine echte Leseaufgabe (Gruppenliste) gegen den Stand-in, mit beiden API-Generationen
    public class StubTests
    {
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Gruppenliste_wird_vom_Stand_in_gelesen(bool neueApi)
        {
            Testumgebung.Anmelden(neueApi);
            using (var gruppen = new Gruppen())
            {
                // gruppenauslesen is passed as the action; an empty list means the read showed no
                // message, so no error was reported.
                Assert.Empty(Testumgebung.MitMeldungen(gruppen.gruppenauslesen));
                var zeilen = Testumgebung.Feld<DataGridView>(gruppen, "gridGruppen").Rows.Cast<DataGridViewRow>();
                // Column 1 holds the name, column 2 the number and column 3 a boolean flag; one
                // seeded group with these values must appear in some row.
                Assert.Contains(zeilen, z => (string)z.Cells[1].Value == "Vertrieb" && (string)z.Cells[2].Value == "700" && (bool)z.Cells[3].Value);
            }
        }

        // Alte API: falsche Signatur; neue API: falsche Anmeldung an der Token-URL
        [Theory]
        [InlineData(false, "HTTP: 401 Unauthorized")]
        [InlineData(true, "\"error\":\"invalid_client\"")]
        public void Falscher_SecretKey_wird_abgewiesen(bool neueApi, string antwort)
        {
            Testumgebung.Anmelden(neueApi);
            // Only the secret is changed; URLs, API key and account still point at the StubServer
            // account set by Anmelden.
            Properties.Settings.Default.SecretKey = "falsch";
            // The finally block calls Anmelden again, so the wrong secret does not carry over into
            // tests that run later.
            try
            {
                using (var gruppen = new Gruppen())
                {
                    string meldung = Assert.Single(Testumgebung.MitMeldungen(gruppen.gruppenauslesen));
                    Assert.StartsWith("Die Gruppen konnten nicht geladen werden.", meldung);
                    Assert.Contains(antwort, meldung);
                    Assert.Equal(0, Testumgebung.Feld<DataGridView>(gruppen, "gridGruppen").Rows.Count);
                }
            }
            finally { Testumgebung.Anmelden(neueApi); }
        }
    }
}
