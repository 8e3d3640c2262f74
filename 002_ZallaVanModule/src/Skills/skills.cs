/*
 * Form that lists skill services from the API and lets the user add phone extensions to one of
 * them. Load hides the member panels and fills the skill grid. A double-click stores the chosen
 * service number in service and calls members. That method fills the current members on the left
 * and, on the right, the extensions that are not yet members. The add button posts one request per
 * checked extension, then calls members again to refresh both grids. Every API record is read
 * through DatenwertLesen, and failures are shown in message boxes instead of being thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZallaVan.Properties;

namespace ZallaVan.Module.Skills
{
    public partial class skills : Form
    {
        public string service { get; set; }

        /// <summary>
        /// These are read from Settings when the form is created, before the constructor body
        /// builds _client from them, so reassigning these fields afterwards does not change the
        /// client.
        /// </summary>
        public string ApiKey = Settings.Default.ApiKey;
        public string SecretKey = Settings.Default.SecretKey;
        public string KundenAnlage = Settings.Default.KundenAnlage;

        private readonly SkillMitgliederApiClient _client;

        public skills()
        {
            InitializeComponent();
            _client = new SkillMitgliederApiClient(ApiKey, SecretKey, KundenAnlage);
        }

        private void skills_Load(object sender, EventArgs e)
        {
            // Member panels stay hidden until a skill has been chosen by double-click.
            panelMitgliederTop.Visible = false;
            panelMitglieder.Visible = false;
            skillsauslesen();
        }

        public void skillsauslesen()
        {
            try
            {
                // Clearing first makes a repeated call replace the rows instead of appending
                // duplicates.
                gridSkills.Rows.Clear();

                foreach (JToken item in _client.GetItems("/targets/skill-services"))
                {
                    // The key is serviceNumber, or extensionNumber when that is blank. Entries
                    // with neither are skipped because column 1 is what the double-click later
                    // uses as the service path.
                    string code = DatenwertLesen(item, "serviceNumber", "extensionNumber");
                    if (String.IsNullOrWhiteSpace(code))
                        continue;

                    gridSkills.Rows.Add(DatenwertLesen(item, "name", "displayName"), code);
                }
            }
            catch (Exception ex)
            {
                // If this fails partway through the loop, the rows added so far stay in the grid.
                ZeigeFehler("Die Skills konnten nicht geladen werden.", ex);
            }
        }

        private void gridSkills_DoubleClick(object sender, EventArgs e)
        {
            // A double-click with no selected row, for example on an empty grid, does nothing.
            if (gridSkills.SelectedRows.Count == 0)
                return;

            // Cell 1 holds the service number. It is kept in service so the add button later posts
            // to the same skill.
            service = gridSkills.SelectedRows[0].Cells[1].Value?.ToString().Trim();
            if (String.IsNullOrWhiteSpace(service))
                return;

            lblMitglieder.Text = "Skillmitglieder " + gridSkills.SelectedRows[0].Cells[0].Value;
            panelMitgliederTop.Visible = true;
            panelMitglieder.Visible = true;
            members(service);
        }

        /// <summary>
        /// Lädt die Mitglieder des Skills und die Nebenstellen, die noch nicht Mitglied sind.
        /// </summary>
        public void members(string skillService)
        {
            try
            {
                gridMitglieder.Rows.Clear();
                gridNebenstellen.Rows.Clear();

                // Trimmed, case-insensitive set of member numbers, used to drop existing members
                // from the available list. For example, a member " 201" stored as "201" hides
                // extension "201".
                HashSet<string> vorhandeneNummern = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                // Escaping keeps a service number containing characters such as "/" inside a
                // single path segment.
                foreach (JToken member in _client.GetItems("/targets/skill-services/" + Uri.EscapeDataString(skillService) + "/members"))
                {
                    string nummer = DatenwertLesen(member, "extensionNumber");
                    if (String.IsNullOrWhiteSpace(nummer))
                        continue;

                    vorhandeneNummern.Add(nummer.Trim());
                    gridMitglieder.Rows.Add(nummer, DatenwertLesen(member, "displayName", "name"));
                }

                foreach (JToken extension in _client.GetItems("/targets/phone-extensions"))
                {
                    string nummer = DatenwertLesen(extension, "extensionNumber");
                    if (String.IsNullOrWhiteSpace(nummer) || vorhandeneNummern.Contains(nummer.Trim()))
                        continue;

                    // The leading false leaves the checkbox column unchecked.
                    gridNebenstellen.Rows.Add(false, nummer, DatenwertLesen(extension, "displayName", "name"));
                }
            }
            catch (Exception ex)
            {
                ZeigeFehler("Die Skillmitglieder konnten nicht geladen werden.", ex);
            }
        }

        private void btnMitgliederAdd_Click(object sender, EventArgs e)
        {
            // Keeps the trimmed number from column 1 of each row whose checkbox in column 0 is
            // ticked. A null checkbox value counts as unticked, and blank numbers are dropped.
            List<string> extensions = gridNebenstellen.Rows.Cast<DataGridViewRow>()
                .Where(row => Convert.ToBoolean(row.Cells[0].Value ?? false))
                .Select(row => row.Cells[1].Value?.ToString().Trim() ?? String.Empty)
                .Where(nummer => !String.IsNullOrWhiteSpace(nummer))
                .ToList();

            // A missing service and an empty selection both lead to the same hint, and nothing is
            // posted.
            if (String.IsNullOrWhiteSpace(service) || extensions.Count == 0)
            {
                MessageBox.Show("Bitte mindestens eine Nebenstelle auswählen.", "Mitglieder hinzufügen",
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            int hinzugefuegt = 0;
            List<string> fehlertexte = new List<string>();

            // Each extension is posted separately, and a failure is only recorded, so one rejected
            // extension does not stop the rest.
            foreach (string extension in extensions)
            {
                try
                {
                    JObject body = new JObject
                    {
                        ["links"] = new JArray
                        {
                            new JObject
                            {
                                ["rel"] = "phoneExtension",
                                ["href"] = "/targets/phone-extensions/" + Uri.EscapeDataString(extension)
                            }
                        }
                    };

                    // Post wandelt die Hrefs im Body in die Form der aktiven API um.
                    _client.Post("/targets/skill-services/" + Uri.EscapeDataString(service) + "/members", body.ToString(Formatting.None));
                    hinzugefuegt++;
                }
                catch (Exception ex)
                {
                    fehlertexte.Add(extension + ": " + ex.Message);
                }
            }

            // Reloading moves the successfully added extensions from the available grid to the
            // member grid.
            members(service);

            // The count shows every failure but only the first five texts are listed; with 7
            // failures it shows "Fehlgeschlagen: 7" followed by five lines.
            MessageBox.Show(
                "Mitglieder wurden verarbeitet." + Environment.NewLine +
                "Erfolgreich: " + hinzugefuegt + Environment.NewLine +
                "Fehlgeschlagen: " + fehlertexte.Count +
                (fehlertexte.Count > 0
                    ? Environment.NewLine + Environment.NewLine + String.Join(Environment.NewLine, fehlertexte.Take(5))
                    : String.Empty),
                "Mitglieder hinzufügen",
                MessageBoxButtons.OK,
                fehlertexte.Count == 0 ? MessageBoxIcon.Information : MessageBoxIcon.Warning);
        }

        /// <summary>
        /// Liest ein Feld aus der Liste "data": [ { "name": "...", "value": "..." } ].
        /// </summary>
        private static string DatenwertLesen(JToken item, params string[] feldnamen)
        {
            // Returns an empty string when item is null or has no "data" array.
            JArray daten = item?["data"] as JArray;
            if (daten == null)
                return String.Empty;

            // Field names are tried in the given order and compared ignoring case, and the first
            // non-blank value wins. For ("name", "displayName") with name blank and displayName
            // "Sales", the result is "Sales".
            foreach (string feldname in feldnamen)
            {
                JToken treffer = daten.FirstOrDefault(x => String.Equals(x.Value<string>("name"), feldname, StringComparison.OrdinalIgnoreCase));
                string wert = treffer?["value"]?.ToString();
                if (!String.IsNullOrWhiteSpace(wert))
                    return wert;
            }

            return String.Empty;
        }

        /// <summary>
        /// The message shows the given text, a blank line, then the exception message.
        /// </summary>
        private static void ZeigeFehler(string text, Exception ex)
        {
            MessageBox.Show(
                text + Environment.NewLine + Environment.NewLine + ex.Message,
                "NFON-Fehler",
                MessageBoxButtons.OK,
                MessageBoxIcon.Error);
        }
    }
}
