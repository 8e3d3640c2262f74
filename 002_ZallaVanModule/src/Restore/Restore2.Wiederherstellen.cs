/*
 * Restores backed-up telephone system objects from JSON page files in Tempordner to the customer
 * KundenAnlage, with one branch per value of kategorie and one pass per checked row of listView2
 * (column 0 the backup id, column 1 the name). Most branches read the current objects, ask before
 * replacing a conflict, create the object and then search it by name, so that a shared field such
 * as GPServicecode or WSServiceCode holds the new code that every later URL is built from. Master
 * data, timeout and rejection targets, inbound trunk numbers and members then go out entry by
 * entry through schreiben, with most failures only written to the console.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.WebSockets;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PdfSharp.Drawing;
using PdfSharp.Fonts;

namespace ZallaVan.Module.Restore
{
    public partial class Restore2 : Form
    {

        /// <summary>
        /// Runs the restore for the selected category. Each category block checks kategorie on its
        /// own, so several blocks run only if kategorie matches them; after one block finishes, the
        /// later checks simply fail.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            // When supplement mode is active, the whole category flow below is skipped, including
            // the announcement pre-restore.
            if (IstErgaenzungsmodusAktiv())
            {
                ErgaenzungsmodusAusfuehren();
                return;
            }

            // Queues, skills, voice menus, time rules and the announcement category can all point
            // at announcements, so these are restored first and are there when the later links are
            // written.
            if (kategorie == "Warteschlangen" || kategorie == "Skills" || kategorie == "Sprachdialoge" || kategorie == "Zeitsteuerung" || kategorie == "Ansagen")
            {
                // Any exception from this call is not caught here, so it ends the click handler
                // before any category branch starts.
                WiederherstellenAlleAnsagenVorab();
            }

            // Announcements need no further work after the pre-restore call above, so this branch
            // returns before any other category runs.
            if (kategorie == "Ansagen")
            {
                // The check runs after WiederherstellenAlleAnsagenVorab, so an empty selection
                // still triggers the bulk announcement restore before the message shows.
                if (listView2.CheckedItems.Count == 0)
                {
                    MessageBox.Show("Bitte mindestens eine Ansage auswählen.", "Ansagen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    return;
                }

                // This branch has no try/catch, so an exception from the selective restore leaves
                // the handler and the success message below is not shown.
                WiederherstellenAusgewaehlteAnsagen();
                MessageBox.Show("Die ausgewählten Ansagen wurden wiederhergestellt.", "Ansagen", MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }


            // Unlike groups, queues and skills, whose loops have no outer handler, the extension
            // run sits in one try/catch that logs through Klaase.log.
            if (kategorie == "Nebenstellen")
            {
                try
                {
                    // Reads the current extensions, presumably for ExistiertInAnlage below; it
                    // runs before the empty-selection check, so it also runs when nothing is
                    // checked.
                    NebenstellenAuslesen();

                    // Only InitializeProgressBar runs here; the bar and its label are made visible
                    // further down, after the empty-selection check has passed.
                    InitializeProgressBar();
                    // checkedItems is the same checked-item collection that the loop below walks;
                    // its Count sets the bar maximum and the total shown in the label text.
                    var checkedItems = listView2.CheckedItems;
                    if (checkedItems.Count == 0)
                    {
                        MessageBox.Show("Bitte mindestens eine Nebenstelle auswählen.", "Hinweis", MessageBoxButtons.OK, MessageBoxIcon.Information);
                        return;
                    }

                    progressBar1.Visible = true;
                    labelProgress.Visible = true;

                    progressBar1.Minimum = 0;
                    // The maximum equals the number of checked items, and current goes up once per
                    // item, so the bar reaches exactly the maximum.
                    progressBar1.Maximum = checkedItems.Count;
                    progressBar1.Value = 0;

                    // current counts finished extensions; with three checked rows it becomes 1, 2
                    // and 3, and the label ends with "Wiederherstellung 3 / 3 abgeschlossen".
                    int current = 0;

                    foreach (ListViewItem item in listView2.CheckedItems)
                    {
                        // Column 0 holds the extension number from the backup and column 1 its
                        // name; the same number is reused as the target id on the new system.
                        string nebenstelleoldid = item.SubItems[0].Text;
                        // The name comes from column 1 of the list and is used for the conflict
                        // check and the creation; it is not read from the backup file.
                        string name = item.SubItems[1].Text;
                        // A match on either the number or the name counts as a conflict.
                        if ((ExistiertInAnlage(nebenstelleoldid, name) == true))
                        {
                            if (MessageBox.Show("Die Nebenstelle '" + nebenstelleoldid + "' oder der Name '" + name + "' existiert bereits in der Anlage. Soll diese durch die Sicherung ersetzt werden", "Nebenstelle existiert schon", MessageBoxButtons.YesNo, MessageBoxIcon.Stop) == DialogResult.Yes)
                            {
                                // The deletion is done by the backup number, which is then the
                                // number the extension is recreated under in the next step.
                                nebenstelleloeschen(nebenstelleoldid);
                            }
                            else
                            {
                                // Declining the replacement ends the whole run, not just this
                                // item: later extensions and the function-key pass are skipped,
                                // and the success message never appears.
                                MessageBox.Show("Diese nebenstelle konnte nicht wiederhergestellt werden da eine Doppelte Nebenstelle nicht zulässig ist.", "Abbruch", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return;
                            }

                        }
                        // The extension is always created here, whether or not an existing one was
                        // deleted above.
                        nebenstelleanlegen(nebenstelleoldid, name);
                         
                        // For extension 201 the pattern is "Nebenstelle_201_page_*"; the
                        // underscore after the number keeps it from also matching the files of
                        // extension 2010.
                        string pattern = $"Nebenstelle_{nebenstelleoldid}_page_*";
                        // Only the first matching page file is used for master data; further pages
                        // of the same extension are ignored.
                        string stammdatenDatei = Directory.GetFiles(Tempordner, pattern).FirstOrDefault();

                        // Without a master data file the extension keeps only the number and name
                        // given at creation, and its links, devices, profiles and special links
                        // are all skipped, since they are read from this same file.
                        if (!string.IsNullOrEmpty(stammdatenDatei))
                        {
                            var inhalt = File.ReadAllText(stammdatenDatei);
                            // Invalid JSON throws here, and the outer catch then ends the run for
                            // all remaining extensions.
                            JObject obj = JObject.Parse(inhalt);

                            // The master data URL combines the target customer with the backup
                            // number, because the extension was just created under that number.
                            string stammdatenUrl = $"/api/customers/{KundenAnlage.Trim()}/targets/phone-extensions/{nebenstelleoldid}";

                            // data holds name/value entries; if it is missing or not an array,
                            // only the master data part is skipped and the links below are still
                            // processed.
                            JArray data = obj["data"] as JArray;
                            // These fields are set when the extension is created or are fixed by
                            // the system, so writing them again is skipped.
                            string[] festeFelder = new string[] { "name", "displayName", "extensionNumber", "type" };
                            if (data != null)
                            {
                                foreach (JToken property in data)
                                {

                                    // Entries without a name are neither skipped here nor sent
                                    // below, so they are dropped without a log line.
                                    if (property["name"] != null && festeFelder.Contains(property["name"].ToString()))
                                    {
                                        continue;
                                    }
                                    if (property["name"] != null)
                                    {
                                        // Each property is sent as its own single-entry request,
                                        // so one rejected value does not stop the rest; a failure
                                        // is only logged.
                                        var singleData = new JObject
                                        {
                                            ["data"] = new JArray(property)
                                        };

                                        try
                                        {
                                            // The entries go to the extension URL one at a time;
                                            // for a backup with ten named entries of which four
                                            // are in festeFelder, six writes are made.
                                            schreiben(stammdatenUrl, singleData.ToString(Newtonsoft.Json.Formatting.None));
                                            Console.WriteLine($"[OK] Stammdaten gesendet: {property["name"]}");
                                        }
                                        catch (Exception ex)
                                        {
                                            Console.WriteLine($"[FEHLER] Stammdaten {property["name"]}: {ex.Message}");
                                        }
                                    }
                                }
                            }

                            // Each link of the backup drives one pass of the loop below; the rel
                            // of the current link decides whether devices, trunk numbers or call
                            // forward profiles are also restored in that pass.
                            JArray links = obj["links"] as JArray;
                            if (links != null)
                            {
                                foreach (JToken link in links)
                                {
                                    // rel is null when a link has no rel; it is only compared with
                                    // fixed texts, so a null rel just matches none of the branches
                                    // below.
                                    string rel = link["rel"]?.ToString();
                                    string href = link["href"]?.ToString();

                                    // Links to "available" lists and inherited values carry no
                                    // restorable data of their own.
                                    if (string.IsNullOrWhiteSpace(href) || href.Contains("available") || href.ToLower() == "inherit")
                                        continue;

                                    // The last path segment of the href names the sub-resource.
                                    // For example,
                                    // "/api/customers/X/targets/phone-extensions/201/devices"
                                    // gives "devices", and the file pattern becomes
                                    // "*_devices_201_page_*.txt".
                                    string subResource = href.Split('/').Last();
                                    string wildcardFile = $"*_{subResource}_{nebenstelleoldid}_page_*.txt";
                                    // The leading * lets any file prefix match; if no file
                                    // matches, nothing is sent for this link, but the rel checks
                                    // below still run.
                                    var restoreFiles = Directory.GetFiles(Tempordner, wildcardFile);

                                    foreach (var file in restoreFiles)
                                    {
                                        // A file with invalid JSON throws outside the inner try,
                                        // so it ends the whole extension run rather than just this
                                        // link.
                                        var restoreObj = JObject.Parse(File.ReadAllText(file));
                                        JArray arr = restoreObj["data"] as JArray;
                                        if (arr == null) continue;

                                        foreach (JToken singleData in arr)
                                        {
                                            var singleDataWrapper = new JObject
                                            {
                                                ["data"] = new JArray(singleData)
                                            };

                                            try
                                            {
                                                // The data goes to the href taken from the backup,
                                                // which still contains the customer from the backup.
                                                schreiben(href, singleDataWrapper.ToString(Newtonsoft.Json.Formatting.None));
                                                // singleData["name"] can be null, in which case the
                                                // log line simply shows an empty name.
                                                Console.WriteLine($"[OK] Wiederhergestellt: {rel} – {singleData["name"]}");
                                            }
                                            catch (Exception ex)
                                            {
                                                Console.WriteLine($"[FEHLER] {rel} – {singleData["name"]}: {ex.Message}");
                                            }
                                        }
                                    }
                                    // For devices, trunk numbers and profiles, both the generic
                                    // file pass above and the dedicated step below run for the
                                    // same link.
                                    if (rel == "devices")
                                    {
                                        // On the same system devices are always restored; on
                                        // another system only when checkBox2 is ticked.
                                        if (anderanlage != "Ja")
                                        {
                                            WiederherstellenDevices(nebenstelleoldid);
                                        }
                                        else if (checkBox2.Checked)
                                        {
                                            WiederherstellenDevices(nebenstelleoldid);
                                        }
                                    }
                                    if (rel == "inboundTrunkNumbers")
                                    {
                                        // The trunk path is built for the target customer and the
                                        // backup number, since the extension kept its number.
                                        string inboundTrunkPath = $"/api/customers/{KundenAnlage.Trim()}/targets/phone-extensions/{nebenstelleoldid}/inbound-trunk-numbers";
                                        // The same rule as for devices, using checkBox1.
                                        if (anderanlage != "Ja")
                                        {
                                            // The third argument names the target type; other
                                            // branches pass "group-services", "queue-services" and
                                            // similar texts to the same method.
                                            WiederherstellenInboundTrunk(nebenstelleoldid, inboundTrunkPath, "phone-extensions");
                                        }
                                        else if (checkBox1.Checked)
                                        {
                                            WiederherstellenInboundTrunk(nebenstelleoldid, inboundTrunkPath, "phone-extensions");
                                        }
                                    }

                                    // Restore für callForwardProfiles
                                    if (rel == "callForwardProfiles")
                                    {
                                        // Profile files keep each profile as an entry in "items",
                                        // and each entry has its own "data" array.
                                        string[] profilFiles = Directory.GetFiles(Tempordner, $"*_callforward-profiles_{nebenstelleoldid}_page_*.txt");
                                        // For extension 201 the files are searched as
                                        // "*_callforward-profiles_201_page_*.txt", with the
                                        // hyphenated lowercase name rather than the rel text
                                        // callForwardProfiles.
                                        foreach (string file in profilFiles)
                                        {
                                            var fileObj = JObject.Parse(File.ReadAllText(file));
                                            var items = fileObj["items"] as JArray;
                                            if (items == null) continue;

                                            // The loop variable is typed JObject, so an item that
                                            // is not an object throws an InvalidCastException,
                                            // which ends the whole extension run through the outer
                                            // catch.
                                            foreach (JObject profileData in items)
                                            {
                                                var customData = profileData["data"] as JArray;
                                                if (customData == null)
                                                    continue;

                                                // Only profiles carrying both a profileName and a
                                                // profileNumber entry are rebuilt; any other field
                                                // of the profile is not sent by this step.
                                                var nameToken = customData.FirstOrDefault(p => p["name"]?.ToString() == "profileName");
                                                var numberToken = customData.FirstOrDefault(p => p["name"]?.ToString() == "profileNumber");

                                                if (nameToken == null || numberToken == null)
                                                    continue;

                                                string profileName = nameToken["value"]?.ToString();
                                                string originalProfileNumberStr = numberToken["value"]?.ToString();

                                                // A number such as "3" parses to 3 and the profile
                                                // is kept; a non-numeric value such as "x" skips the
                                                // profile without a log line.
                                                if (!int.TryParse(originalProfileNumberStr, out int originalProfileNumber))
                                                    continue;

                                                // Profile number 0, or the name "default", is the
                                                // default profile. It is never created, presumably
                                                // because it already exists on a new extension.
                                                if (originalProfileNumber == 0 || string.Equals(profileName, "default", StringComparison.OrdinalIgnoreCase))
                                                {
                                                    Console.WriteLine($"[INFO] Überspringe CallForward-Profil 'default' (Nr. {originalProfileNumber})");
                                                    continue;
                                                }

                                                // The body carries only name and number, so the
                                                // profile is created under its original number and
                                                // later rules and links that use that number find
                                                // it.
                                                var newData = new JObject
                                                {
                                                    ["data"] = new JArray
                                                    {
                                                        new JObject { ["name"] = "profileName", ["value"] = profileName },
                                                        new JObject { ["name"] = "profileNumber", ["value"] = originalProfileNumber }
                                                    }
                                                };

                                                try
                                                {
                                                    // On another system, the customer segment in the
                                                    // backup href is swapped for the target customer.
                                                    // For example, "/api/customers/A/targets/..."
                                                    // becomes "/api/customers/B/targets/...".
                                                    if (anderanlage == "Ja")
                                                    {
                                                        var cfHref = System.Text.RegularExpressions.Regex.Replace(href, @"^(/api/customers/)([^/]+)", $"$1{KundenAnlage}");
                                                        Console.WriteLine(cfHref);
                                                        // href is overwritten, and it is the same variable
                                                        // the surrounding link loop uses, so the later steps
                                                        // for this link see the rewritten path.
                                                        href = cfHref;
                                                    }
                                                    // The write goes to the callForwardProfiles href: on
                                                    // the same system the backup path unchanged, on
                                                    // another system the rewritten one.
                                                    schreiben(href, newData.ToString(Newtonsoft.Json.Formatting.None));
                                                    Console.WriteLine($"[OK] CallForward-Profil angelegt: {profileName} (Nr. {originalProfileNumber})");
                                                }
                                                catch (Exception ex)
                                                {
                                                    Console.WriteLine($"[FEHLER] CallForward-Profil {profileName} (Nr. {originalProfileNumber}): {ex.Message}");
                                                }
                                            }
                                        }
                                        // Reaktivierung der Profile basierend auf "active": true
                                        string[] restoredProfileFiles = Directory.GetFiles(Tempordner, $"profil_*_{nebenstelleoldid}.txt");
                                        // For extension 201 the files are named like
                                        // "profil_*_201.txt"; each holds one profile as a flat
                                        // data list, and only those marked active are sent again.
                                        foreach (string file in restoredProfileFiles)
                                        {
                                            var fileObj = JObject.Parse(File.ReadAllText(file));
                                            var customData = fileObj["data"] as JArray;
                                            if (customData != null)
                                            {
                                                var profileNumberToken = customData.FirstOrDefault(d => d["name"]?.ToString() == "profileNumber");
                                                // The value is lowercased, so "True" and "true" both
                                                // count; a missing value yields null and never
                                                // matches.
                                                var activeToken = customData.FirstOrDefault(d => d["name"]?.ToString() == "active" && d["value"]?.ToString().ToLower() == "true");

                                                if (profileNumberToken != null && activeToken != null)
                                                {
                                                    // -1 is used as the "unknown" marker. A value that
                                                    // cannot be converted throws here, and that
                                                    // exception is caught only by the outer catch for
                                                    // the whole extension.
                                                    int profileNumber = profileNumberToken["value"]?.ToObject<int>() ?? -1;
                                                    if (profileNumber == -1) continue;

                                                    // For profile 2 of extension 201 the body holds just
                                                    // profileNumber 2 and is sent to the URL ending in
                                                    // ".../phone-extensions/201/callforward-profiles/2".
                                                    var activateData = new JObject
                                                    {
                                                        ["data"] = new JArray
                                                        {
                                                            new JObject
                                                            {
                                                                ["name"] = "profileNumber",
                                                                ["value"] = profileNumber
                                                            }
                                                        }
                                                    };

                                                    // This path is built from the target customer and
                                                    // the backup number directly, not taken from the
                                                    // backup href.
                                                    string cfHref = $"/api/customers/{KundenAnlage}/targets/phone-extensions/{nebenstelleoldid}/callforward-profiles/{profileNumber}";

                                                    try
                                                    {
                                                        schreiben(cfHref, activateData.ToString(Newtonsoft.Json.Formatting.None));
                                                        Console.WriteLine($"[OK] Profil {profileNumber} für {nebenstelleoldid} aktiviert.");
                                                    }
                                                    catch (Exception ex)
                                                    {
                                                        Console.WriteLine($"[FEHLER] Profil {profileNumber} aktivieren: {ex.Message}");
                                                    }
                                                }
                                            }
                                        }
                                        // Rules and links are restored after the profiles, since
                                        // they refer to profile numbers.
                                        WiederherstellenCallForwardRules(nebenstelleoldid);
                                        // Both methods receive only the extension number.
                                        WiederherstellenCallForwardLinks(nebenstelleoldid);
                                    }

                                    // These single links are set on the extension itself rather
                                    // than through their own sub-resource files.
                                    string[] specialRels = new[] { "blacklistProfile", "customerContract", "primaryDevice", "internalOutgoing", "ctiInfo", "preferredOutboundTrunk" };

                                    // This inner loop goes over all the links again for every
                                    // outer link, so each special link is written once per entry
                                    // in links.
                                    foreach (var link2 in links)
                                    {
                                        // Links without rel or href are passed over here as well.
                                        string rel1 = link2["rel"]?.ToString();
                                        string href1 = link2["href"]?.ToString();

                                        if (string.IsNullOrWhiteSpace(rel1) || string.IsNullOrWhiteSpace(href1))
                                            continue;

                                        if (specialRels.Contains(rel1))
                                        {
                                            // href2 starts as the backup href and is only replaced
                                            // for customerContract when a grid row matches.
                                            string href2 = href1;

                                            if (rel1 == "customerContract")
                                            {
                                                // The grid maps the backup contract href (column 1)
                                                // to a replacement (column 3). The first matching
                                                // row wins; with no match the original href is kept.
                                                foreach (DataGridViewRow row in dataGridView1.Rows)
                                                {
                                                    // Rows whose column 3 is empty are passed over even
                                                    // when column 1 matches, so a later row with the
                                                    // same backup href can still supply the replacement.
                                                    if (row.Cells[1].Value?.ToString() == href1 && row.Cells[3].Value != null)
                                                    {
                                                        href2 = row.Cells[3].Value.ToString();
                                                        Console.WriteLine("[INFO] Contract ersetzt: " + href1 + " -> " + href2);
                                                        break;
                                                    }
                                                }
                                            }
                                            // Each special link is sent alone, with only a links
                                            // array and no data, so one rejected link does not
                                            // block the others.
                                            var singleLinkData = new JObject
                                            {
                                                ["links"] = new JArray
                                                {
                                                    new JObject
                                                    {
                                                        ["rel"] = rel1,
                                                        ["href"] = href2
                                                    }
                                                }
                                            };
                                            // All special links are written to the extension's own
                                            // URL at the target customer, using the backup number.
                                            string targetUrl = $"/api/customers/{KundenAnlage}/targets/phone-extensions/{nebenstelleoldid}";

                                            try
                                            {
                                                schreiben(targetUrl, singleLinkData.ToString(Newtonsoft.Json.Formatting.None));
                                                Console.WriteLine($"[OK] Spezial-Link gesetzt: {rel1}");
                                            }
                                            catch (Exception ex)
                                            {
                                                Console.WriteLine($"[FEHLER] Spezial-Link {rel1}: {ex.Message}");
                                            }
                                        }

                                    }
                                }
                            }
                        }
                        // The counter moves on after every extension, also when no master data
                        // file was found and only creation took place.
                        current++;
                        progressBar1.Value = current;
                        labelProgress.Text = $"Wiederherstellung {current} / {checkedItems.Count} abgeschlossen";
                        // Keeps the UI responsive and repaints the progress bar during the long
                        // synchronous run.
                        Application.DoEvents();
                    }


                    // Function keys are restored in a separate pass after all extensions exist,
                    // presumably because keys can point at other extensions in the same selection.
                    foreach (ListViewItem item in listView2.CheckedItems)
                    {
                        // Column 0 is reused as the number on the target system, matching how the
                        // extensions were created in the first pass.
                        string nebenstelleoldid = item.SubItems[0].Text;
                        WiederherstellenFunctionKeys(nebenstelleoldid);
                    }
                    // Reached only if no exception escaped and no replacement was declined in the
                    // first pass.
                    MessageBox.Show("Wiederherstellung war erfolgreich.");
                }
                catch (Exception ex)
                {
                    // Any exception that escapes ends the extension run; extensions already
                    // handled stay restored.
                    Klaase.log.LogFehler("Nebenstellenkonfiguration", "Fehler beim Herstellen", ex);
                }

            }

            if (kategorie == "Gruppen")
            {
                // Current groups are read once before the loop; ExistiertInAnlageGP is then asked
                // for each checked row by name only.
                Gruppenauslesennachkategorie();

                foreach (ListViewItem item in listView2.CheckedItems)
                {
                    // The backup service code is used only to find the backup files; the new group
                    // gets its own code, which gruppefinden stores in GPServicecode.
                    string serviceOldId = item.SubItems[0].Text;
                    string name = item.SubItems[1].Text;


                    // For groups, declining the replacement skips the item.
                    if ((ExistiertInAnlageGP(name) == true))
                    {

                        if (MessageBox.Show("Die Gruppe '" + name + "' existiert bereits in der Anlage. Soll diese durch die Sicherung ersetzt werden", "Gruppe existiert schon", MessageBoxButtons.YesNo, MessageBoxIcon.Stop) == DialogResult.Yes)
                        {

                            // gruppefinden fills GPServicecode, and gruppeloeschen reads that
                            // field, so this order is required.
                            gruppefinden(name);
                            gruppeloeschen(GPServicecode);
                        }
                        else
                        {
                            continue;
                        }

                    }

                    // Groups are created by name only, so unlike extensions the backup code is not
                    // reused on the target.
                    gruppeanlegen(name);
                    // The new group's service code is only known after the search; every URL below
                    // depends on GPServicecode.
                    gruppefinden(name);
                    // For old code 5 the pattern is "Gruppe_5_page_*", and only the first match is
                    // read.
                    string pattern = $"Gruppe_{serviceOldId}_page_*";
                    string stammdatenDatei = Directory.GetFiles(Tempordner, pattern).FirstOrDefault();

                    if (!string.IsNullOrEmpty(stammdatenDatei))
                    {
                        var inhalt = File.ReadAllText(stammdatenDatei);
                        JObject obj = JObject.Parse(inhalt);

                        // The URL uses the new code from GPServicecode, not the backup code, since
                        // the group was created afresh.
                        string stammdatenUrl = $"/api/customers/{KundenAnlage.Trim()}/targets/group-services/{GPServicecode}";

                        JArray data = obj["data"] as JArray;
                        // Besides the name fields, serviceCode and serviceNumber are skipped,
                        // because the new group carries its own values for them.
                        string[] festeFelder = new string[] { "name", "displayName", "serviceCode", "serviceNumber", "type" };
                        if (data != null)
                        {
                            foreach (JToken property in data)
                            {

                                if (property["name"] != null && festeFelder.Contains(property["name"].ToString()))
                                {
                                    continue;
                                }
                                if (property["name"] != null)
                                {
                                    var singleData = new JObject
                                    {
                                        ["data"] = new JArray(property)
                                    };

                                    try
                                    {
                                        schreiben(stammdatenUrl, singleData.ToString(Newtonsoft.Json.Formatting.None));
                                        Console.WriteLine($"[OK] Gruppe gesendet: {property["name"]}");
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine($"[FEHLER] Gruppe {property["name"]}: {ex.Message}");
                                    }
                                }
                            }
                        }
                    }
                    // The old service code appears twice in these file names, once for the parent
                    // and once inside the sub-resource name; only the files whose names contain
                    // "timeout" are used.
                    string[] timeoutFiles = Directory.GetFiles(Tempordner, $"*_group-services_{serviceOldId}_*_{serviceOldId}_page_*.txt");
                    // For old code 5 the pattern "*_group-services_5_*_5_page_*.txt" matches a
                    // name such as "A_group-services_5_timeout_5_page_1.txt".
                    foreach (string file in timeoutFiles)
                    {
                        // Contains is checked on the full path returned by GetFiles, not just on
                        // the file name.
                        if (file.Contains("timeout"))
                        {
                            try
                            {
                                var obj = JObject.Parse(File.ReadAllText(file));
                                var links = obj["links"] as JArray;
                                // Only the first destinationOnTimeout link counts; with no links
                                // array or no such link, href2 stays null.
                                string href2 = links?.FirstOrDefault(l => l["rel"]?.ToString() == "destinationOnTimeout")?["href"]?.ToString();
                                // Timeout targets from the backup are mapped to their counterparts
                                // on the target system before they are sent.
                                href2 = MapRestoreHref(href2);
                                string url = $"/api/customers/{KundenAnlage.Trim()}/targets/group-services/{GPServicecode}/timeout";
                                // An empty result after mapping skips the write, so the new group
                                // keeps whatever timeout target it was created with.
                                if (!string.IsNullOrEmpty(href2))
                                {
                                    var linkObj = new JObject
                                    {
                                        ["rel"] = "destinationOnTimeout",
                                        ["href"] = href2
                                    };

                                    var dataArray = obj["data"] as JArray;

                                    // The timeout body combines the mapped link with the data
                                    // entries of the same backup file, sent together to the
                                    // group's timeout URL.
                                    var fullJson = new JObject
                                    {
                                        ["links"] = new JArray { linkObj },
                                        ["data"] = dataArray
                                    };

                                    // schau is set before writing; nothing reads it.
                                    schau = "Ja";
                                    schreiben(url, fullJson.ToString(Newtonsoft.Json.Formatting.None)); // kompakt statt JsonFormatting.Indented
                                    Console.WriteLine("[OK] Timeout-Ziel gesetzt: " + href2);
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"[FEHLER] Datei {file}: {ex.Message}");
                            }
                        }
                    }
                    string url1 = $"/api/customers/{KundenAnlage.Trim()}/targets/group-services/{GPServicecode}/inbound-trunk-numbers";
                    // The backup code lets the method find the trunk files of the old group, while
                    // url1 points at the new one.
                    WiederherstellenInboundTrunk(serviceOldId, url1, "group-services");
                    // Members are restored last, so the group and its settings exist first.
                    url1 = $"/api/customers/{KundenAnlage}/targets/group-services/{GPServicecode}/members";
                    // memberwiederherstellen gets the target type, the backup code for the files
                    // and the URL of the new group's members.
                    memberwiederherstellen("group-services", serviceOldId, url1);
                }
                // The message appears after the loop, also when every row was skipped by declining
                // a replacement.
                MessageBox.Show("Gruppen wiederhergestellt");
            }

            if (kategorie == "Warteschlangen")
            {
                // Current queues are read once before the loop, and ExistiertInAnlageWS checks
                // each checked row against that state.
                Warteschlangenauslesennachkategorie();

                foreach (ListViewItem item in listView2.CheckedItems)
                {
                    string serviceOldId = item.SubItems[0].Text;
                    string name = item.SubItems[1].Text;

                    // As with groups, declining skips the item.
                    if ((ExistiertInAnlageWS(name) == true))
                    {

                        if (MessageBox.Show("Die Warteschlange '" + name + "' existiert bereits in der Anlage. Soll diese durch die Sicherung ersetzt werden", "Gruppe existiert schon", MessageBoxButtons.YesNo, MessageBoxIcon.Stop) == DialogResult.Yes)
                        {
                            // warteschlangefinden stores the found code in WSServiceCode, which
                            // warteschlangeloeschen then receives, so the search has to come
                            // first.
                            warteschlangefinden(name);
                            warteschlangeloeschen(WSServiceCode);
                        }
                        else
                        {
                            continue;
                        }

                    }

                    warteschlangeanlegen(name);

                    // The search after creation sets WSServiceCode to the new queue's code, which
                    // every queue URL below is built from.
                    warteschlangefinden(name);

                    // For old code 7 the pattern is "Warteschlange_7_page_*", and only the first
                    // match is read.
                    string pattern = $"Warteschlange_{serviceOldId}_page_*";
                    string stammdatenDatei = Directory.GetFiles(Tempordner, pattern).FirstOrDefault();

                    if (!string.IsNullOrEmpty(stammdatenDatei))
                    {
                        var inhalt = File.ReadAllText(stammdatenDatei);
                        JObject obj = JObject.Parse(inhalt);

                        // The master data goes to the new queue's URL, with the same skip list as
                        // for groups.
                        string stammdatenUrl = $"/api/customers/{KundenAnlage.Trim()}/targets/queue-services/{WSServiceCode}";

                        JArray data = obj["data"] as JArray;
                        string[] festeFelder = new string[] { "name", "displayName", "serviceCode", "serviceNumber", "type" };
                        if (data != null)
                        {
                            foreach (JToken property in data)
                            {

                                if (property["name"] != null && festeFelder.Contains(property["name"].ToString()))
                                {
                                    continue;
                                }
                                if (property["name"] != null)
                                {
                                    var singleData = new JObject
                                    {
                                        ["data"] = new JArray(property)
                                    };

                                    try
                                    {
                                        schreiben(stammdatenUrl, singleData.ToString(Newtonsoft.Json.Formatting.None));
                                        Console.WriteLine($"[OK] Gruppe gesendet: {property["name"]}");
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine($"[FEHLER] Gruppe {property["name"]}: {ex.Message}");
                                    }
                                }
                            }
                        }
                    }

                    // The queue pattern has no underscore before queue-services, so it also
                    // matches prefixes that end directly in that word.
                    string[] timeoutFiles = Directory.GetFiles(Tempordner, $"*queue-services_{serviceOldId}_*_{serviceOldId}_page_*.txt");
                    // A file whose path contains neither "timeout" nor "rejection" is read by no
                    // branch and so is ignored.
                    foreach (string file in timeoutFiles)
                    {
                        if (file.Contains("timeout"))
                        {
                            try
                            {
                                var obj = JObject.Parse(File.ReadAllText(file));
                                var links = obj["links"] as JArray;
                                // As for groups, the first destinationOnTimeout link is taken and
                                // then mapped through MapRestoreHref.
                                string href2 = links?.FirstOrDefault(l => l["rel"]?.ToString() == "destinationOnTimeout")?["href"]?.ToString();
                                href2 = MapRestoreHref(href2);
                                string url = $"/api/customers/{KundenAnlage.Trim()}/targets/queue-services/{WSServiceCode}/timeout";
                                if (!string.IsNullOrEmpty(href2))
                                {
                                    var linkObj = new JObject
                                    {
                                        ["rel"] = "destinationOnTimeout",
                                        ["href"] = href2
                                    };

                                    var dataArray = obj["data"] as JArray;

                                    var fullJson = new JObject
                                    {
                                        ["links"] = new JArray { linkObj },
                                        ["data"] = dataArray
                                    };

                                    schau = "Ja";
                                    schreiben(url, fullJson.ToString(Newtonsoft.Json.Formatting.None)); // kompakt statt JsonFormatting.Indented
                                    Console.WriteLine("[OK] Timeout-Ziel gesetzt: " + href2);
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"[FEHLER] Datei {file}: {ex.Message}");
                            }

                        }
                        // One file can match both "timeout" and "rejection", and is then handled
                        // in both branches.
                        if (file.Contains("rejection"))
                        {
                            try
                            {
                                var obj = JObject.Parse(File.ReadAllText(file));
                                var links = obj["links"] as JArray;
                                // This branch looks for the destinationOnRejection link instead of
                                // the timeout link.
                                string href2 = links?.FirstOrDefault(l => l["rel"]?.ToString() == "destinationOnRejection")?["href"]?.ToString();
                                href2 = MapRestoreHref(href2);
                                // With no mapped target, continue skips to the next file rather
                                // than writing an empty link.
                                if (string.IsNullOrEmpty(href2)) continue;
                                // Rejection targets go to the "destination-on-rejection"
                                // sub-resource rather than to the timeout URL.
                                string url = $"/api/customers/{KundenAnlage.Trim()}/targets/queue-services/{WSServiceCode}/destination-on-rejection";
                                var linkObj = new JObject
                                {
                                    ["rel"] = "destinationOnRejection",
                                    ["href"] = href2
                                }; var dataArray = obj["data"] as JArray;

                                var fullJson = new JObject
                                {
                                    ["links"] = new JArray { linkObj },
                                    ["data"] = dataArray
                                };
                                // Links and data of the backup file go out together in one compact
                                // body.
                                schreiben(url, fullJson.ToString(Newtonsoft.Json.Formatting.None));// kompakt statt JsonFormatting.Inden
                                Console.WriteLine("[OK] Rejection-Ziel gesetzt: " + href2);
                                schau = "Ja";
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"[FEHLER] Datei {file}: {ex.Message}");
                            }
                        }
                    }
                    string url1 = $"/api/customers/{KundenAnlage.Trim()}/targets/queue-services/{WSServiceCode}/inbound-trunk-numbers";
                    // Inbound trunk numbers of the old queue are written to the new queue's trunk
                    // URL.
                    WiederherstellenInboundTrunk(serviceOldId, url1, "queue-services");
                    url1 = $"/api/customers/{KundenAnlage}/targets/queue-services/{WSServiceCode}/members";
                    // Members come last; the queue branch then ends without a message box, unlike
                    // groups.
                    memberwiederherstellen("queue-services", serviceOldId, url1);
                }


            }




            if (kategorie == "Skills")
            {
                // Current skills are read once before the loop for the ExistiertInAnlageskill
                // checks.
                skillauslesennachkategorie();

                foreach (ListViewItem item in listView2.CheckedItems)
                {
                    string serviceOldId = item.SubItems[0].Text;
                    string name = item.SubItems[1].Text;

                    // For skills, declining skips the item.
                    if ((ExistiertInAnlageskill(name) == true))
                    {

                        if (MessageBox.Show("Die Warteschlange '" + name + "' existiert bereits in der Anlage. Soll diese durch die Sicherung ersetzt werden", "Gruppe existiert schon", MessageBoxButtons.YesNo, MessageBoxIcon.Stop) == DialogResult.Yes)
                        {
                            // skillfinden fills SkillServiceCode, which skillloeschen then uses,
                            // so the search has to come first here as well.
                            skillfinden(name);
                            skillloeschen(SkillServiceCode);
                        }
                        else
                        {
                            continue;
                        }

                    }

                    skillanlegen(name);

                    // After creation, the search by name sets SkillServiceCode to the new skill's
                    // code for all URLs below.
                    skillfinden(name);

                    // For old code 9 the pattern is "Skill_9_page_*", and only the first match is
                    // read.
                    string pattern = $"Skill_{serviceOldId}_page_*";
                    string stammdatenDatei = Directory.GetFiles(Tempordner, pattern).FirstOrDefault();

                    if (!string.IsNullOrEmpty(stammdatenDatei))
                    {
                        var inhalt = File.ReadAllText(stammdatenDatei);
                        JObject obj = JObject.Parse(inhalt);

                        string stammdatenUrl = $"/api/customers/{KundenAnlage.Trim()}/targets/skill-services/{SkillServiceCode}";

                        JArray data = obj["data"] as JArray;
                        string[] festeFelder = new string[] { "name", "displayName", "serviceCode", "serviceNumber", "type" };
                        if (data != null)
                        {
                            foreach (JToken property in data)
                            {

                                if (property["name"] != null && festeFelder.Contains(property["name"].ToString()))
                                {
                                    continue;
                                }
                                if (property["name"] != null)
                                {
                                    var singleData = new JObject
                                    {
                                        ["data"] = new JArray(property)
                                    };

                                    try
                                    {
                                        schreiben(stammdatenUrl, singleData.ToString(Newtonsoft.Json.Formatting.None));
                                        Console.WriteLine($"[OK] Gruppe gesendet: {property["name"]}");
                                    }
                                    catch (Exception ex)
                                    {
                                        Console.WriteLine($"[FEHLER] Gruppe {property["name"]}: {ex.Message}");
                                    }
                                }
                            }
                        }
                    }
                    // Like the queue pattern, this one has no underscore before skill-services,
                    // and the old code has to appear twice in the file name.
                    string[] timeoutFiles = Directory.GetFiles(Tempordner, $"*skill-services_{serviceOldId}_*_{serviceOldId}_page_*.txt");
                    foreach (string file in timeoutFiles)
                    {
                        // Timeout and rejection targets are handled as for queues, only against
                        // the skill-services URLs.
                        if (file.Contains("timeout"))
                        {
                            try
                            {
                                var obj = JObject.Parse(File.ReadAllText(file));
                                var links = obj["links"] as JArray;
                                string href2 = links?.FirstOrDefault(l => l["rel"]?.ToString() == "destinationOnTimeout")?["href"]?.ToString();
                                href2 = MapRestoreHref(href2);
                                string url = $"/api/customers/{KundenAnlage.Trim()}/targets/skill-services/{SkillServiceCode}/timeout";
                                if (!string.IsNullOrEmpty(href2))
                                {
                                    var linkObj = new JObject
                                    {
                                        ["rel"] = "destinationOnTimeout",
                                        ["href"] = href2
                                    };

                                    var dataArray = obj["data"] as JArray;

                                    var fullJson = new JObject
                                    {
                                        ["links"] = new JArray { linkObj },
                                        ["data"] = dataArray
                                    };

                                    schau = "Ja";
                                    schreiben(url, fullJson.ToString(Formatting.None)); // kompakt statt JsonFormatting.Indented
                                    Console.WriteLine("[OK] Timeout-Ziel gesetzt: " + href2);
                                }
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"[FEHLER] Datei {file}: {ex.Message}");
                            }

                        }
                        if (file.Contains("rejection"))
                        {
                            try
                            {
                                var obj = JObject.Parse(File.ReadAllText(file));
                                var links = obj["links"] as JArray;
                                string href2 = links?.FirstOrDefault(l => l["rel"]?.ToString() == "destinationOnRejection")?["href"]?.ToString();
                                // MapRestoreHref turns the backup rejection target into the one
                                // used on the target system before anything is sent.
                                href2 = MapRestoreHref(href2);
                                if (string.IsNullOrEmpty(href2)) continue;
                                // Rejection targets of skills go to their own
                                // "destination-on-rejection" path.
                                string url = $"/api/customers/{KundenAnlage.Trim()}/targets/skill-services/{SkillServiceCode}/destination-on-rejection";
                                var linkObj = new JObject
                                {
                                    ["rel"] = "destinationOnRejection",
                                    ["href"] = href2
                                }; var dataArray = obj["data"] as JArray;

                                var fullJson = new JObject
                                {
                                    ["links"] = new JArray { linkObj },
                                    ["data"] = dataArray
                                };
                                schreiben(url, fullJson.ToString(Newtonsoft.Json.Formatting.None));// kompakt statt JsonFormatting.Inden
                                Console.WriteLine("[OK] Rejection-Ziel gesetzt: " + href2);
                                schau = "Ja";
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"[FEHLER] Datei {file}: {ex.Message}");
                            }
                        }
                    }
                    string url1 = $"/api/customers/{KundenAnlage.Trim()}/targets/skill-services/{SkillServiceCode}/inbound-trunk-numbers";
                    // The trunk numbers of the old skill are written to the new skill's URL.
                    WiederherstellenInboundTrunk(serviceOldId, url1, "skill-services");
                    url1 = $"/api/customers/{KundenAnlage}/targets/skill-services/{SkillServiceCode}/members";
                    // Skill members are restored last; this branch also ends without a message
                    // box.
                    memberwiederherstellen("skill-services", serviceOldId, url1);
                }
            }


            // Time rules are created in one POST with links and data together, not through
            // create-then-patch like the other services.
            if (kategorie == "Zeitsteuerung")
            {
                // Current time rules are read once before the loop for the ExistiertInAnlageZeit
                // checks.
                Zeitsteuerungauslesennachkategorie();

                foreach (ListViewItem item in listView2.CheckedItems)
                {
                    // alteServiceCode is the backup code; it finds the backup file and the trunk
                    // files, while the new rule gets its code from the search after creation.
                    string alteServiceCode = item.SubItems[0].Text;
                    string name = item.SubItems[1].Text;

                    if (ExistiertInAnlageZeit(name))
                    {
                        if (MessageBox.Show("Die Zeitsteuerung '" + name + "' existiert bereits in der Anlage. Soll diese durch die Sicherung ersetzt werden?", "Zeitsteuerung existiert schon", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                        {
                            // zeitfinden fills ZeitServiceCode, which the delete below then uses.
                            zeitfinden(name);

                            // If the search yields no code, nothing is deleted and the new rule is
                            // still posted.
                            if (!string.IsNullOrWhiteSpace(ZeitServiceCode))
                            {
                                zeitloeschen(ZeitServiceCode);
                            }
                        }
                        else
                        {
                            // For time rules, declining skips the item instead of ending the run.
                            continue;
                        }
                    }

                    string pattern = $"Zeitsteuerung_{alteServiceCode}_page_*";
                    // Only the first matching page file is read, as for the other categories.
                    string backupDatei = Directory.GetFiles(Tempordner, pattern).FirstOrDefault();

                    if (string.IsNullOrEmpty(backupDatei))
                    {
                        Console.WriteLine("[WARNUNG] Keine Datei für Zeitsteuerung " + alteServiceCode + " gefunden.");
                        // A missing backup file skips just this rule, with a warning on the
                        // console.
                        continue;
                    }

                    try
                    {
                        // A file with invalid JSON throws inside the try and is logged for this
                        // rule only; the loop then goes on.
                        JObject backup = JObject.Parse(File.ReadAllText(backupDatei));
                        JArray sourceLinks = backup["links"] as JArray;
                        JArray sourceData = backup["data"] as JArray;

                        JArray newLinks = new JArray();
                        // Only these three links are carried over, and they are written in this
                        // fixed order.
                        string[] linkOrder = new[]
                        {
            "destinationIfAllowed",
            "destinationIfDenied",
            "timezone"
        };

                        // For a backup that holds only destinationIfDenied and timezone, newLinks
                        // gets those two in that order; a link not present in the backup is simply
                        // left out.
                        foreach (string rel in linkOrder)
                        {
                            // Only the first link of each rel is used.
                            JObject sourceLink = sourceLinks?.FirstOrDefault(l =>
                                l["rel"]?.ToString() == rel) as JObject;

                            if (sourceLink == null)
                            {
                                continue;
                            }

                            string href = sourceLink["href"]?.ToString();

                            if (rel == "timezone")
                            {
                                if (string.IsNullOrWhiteSpace(href) ||
                                    href.Equals("INHERIT", StringComparison.OrdinalIgnoreCase))
                                {
                                    // A missing or inherited timezone is replaced by Europe/Berlin
                                    // so the new time rule always carries a concrete zone.
                                    href = "/api/time-zones/Europe.Berlin";
                                }
                            }
                            else
                            {
                                // The two destination links are mapped through MapRestoreHref so
                                // they point at objects on the target system.
                                href = MapRestoreHref(href);
                            }

                            newLinks.Add(new JObject
                            {
                                ["rel"] = rel,
                                ["href"] = href
                            });
                        }

                        // cleanedData starts empty, so a backup without data still yields a body
                        // with an empty data array.
                        JArray cleanedData = new JArray();

                        if (sourceData != null)
                        {
                            // These values are set by the system on creation and are left out of
                            // the POST body.
                            string[] autoDataNames = new[]
                            {
                                "serviceCode",
                                "serviceNumber",
                                "type"
                            };

                            // The loop variable is typed JObject, so a non-object entry throws and
                            // the whole rule is logged as failed.
                            foreach (JObject item2 in sourceData)
                            {
                                string dataName = item2["name"]?.ToString();

                                if (string.IsNullOrWhiteSpace(dataName))
                                {
                                    continue;
                                }

                                if (autoDataNames.Contains(dataName))
                                {
                                    continue;
                                }

                                // Unlike the other services, name and displayName stay in the
                                // body, since this write itself creates the rule.
                                cleanedData.Add(item2.DeepClone());
                            }
                        }

                        JObject newTimeControlBody = new JObject
                        {
                            ["links"] = newLinks,
                            ["data"] = cleanedData
                        };

                        // The body goes to the collection URL of time control services, not to a
                        // single rule.
                        string postUrl = $"/api/customers/{KundenAnlage.Trim()}/targets/time-control-services";

                        // Links and cleaned data are sent together, so the destinations and the
                        // timezone are set as the rule is created.
                        schreiben(
                            postUrl,
                            newTimeControlBody.ToString(Newtonsoft.Json.Formatting.None)
                        );

                        // The new service code is found by name after creation, so two time rules
                        // with the same name would make the result ambiguous.
                        zeitfinden(name);

                        // If the search finds no code, the trunk numbers are skipped and the loop
                        // moves on.
                        if (string.IsNullOrWhiteSpace(ZeitServiceCode))
                        {
                            Console.WriteLine("[FEHLER] Neue Zeitsteuerung '" + name + "' wurde nicht gefunden.");
                            continue;
                        }

                        string trunkUrl = $"/api/customers/{KundenAnlage.Trim()}/targets/time-control-services/{ZeitServiceCode}/inbound-trunk-numbers";

                        // The old code finds the trunk files, and the new URL is where they are
                        // written.
                        WiederherstellenInboundTrunk(
                            alteServiceCode,
                            trunkUrl,
                            "time-control-services"
                        );

                        Console.WriteLine("[OK] Zeitsteuerung wiederhergestellt: " + name + " -> " + ZeitServiceCode);
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("[FEHLER] Zeitsteuerung " + name + ": " + ex.Message);
                        // Errors go both to the console and to the error log, and the loop then
                        // continues with the next rule.
                        Klaase.log.LogFehler("Zeitsteuerung", "Fehler beim Wiederherstellen von " + name, ex);
                    }
                }

                // Shown after the loop, also when rules were skipped or failed.
                MessageBox.Show("Zeitsteuerungen wiederhergestellt.");
            }

            if (kategorie == "Sprachdialoge")
            {
                // Announcements are restored again here, in addition to the pre-restore at the top
                // for this category.
                WiederherstellenAlleAnsagenVorab();
                // Current voice menus are read once before the loop for the
                // ExistiertInAnlageSprachdialog checks.
                Sprachdialogauslesennachkategorie();

                foreach (ListViewItem item in listView2.CheckedItems)
                {
                    string alteServiceCode = item.SubItems[0].Text;
                    string name = item.SubItems[1].Text;

                    // Each voice menu has its own try, so a failure is logged and the loop goes on
                    // with the next row.
                    try
                    {
                        if (ExistiertInAnlageSprachdialog(name))
                        {
                            if (MessageBox.Show("Der Sprachdialog '" + name + "' existiert bereits. Soll dieser durch die Sicherung ersetzt werden?", "Sprachdialog existiert schon", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
                            {
                                // sprachdialogfinden fills SprachdialogServiceCode, which is then
                                // passed to the delete.
                                sprachdialogfinden(name);

                                if (!string.IsNullOrWhiteSpace(SprachdialogServiceCode))
                                {
                                    sprachdialogloeschen(SprachdialogServiceCode);
                                    // After deletion there is a wait before recreating under the
                                    // same name, presumably so the server has finished the
                                    // deletion.
                                    Thread.Sleep(1500);
                                }
                            }
                            else
                            {
                                continue;
                            }
                        }

                        // For old code 12 the pattern is "Sprachdialog_12_page_*".
                        string pattern = $"Sprachdialog_{alteServiceCode}_page_*";
                        // Unlike the other categories, subfolders of the temp folder are searched
                        // here as well.
                        string backupDatei = Directory.GetFiles(Tempordner, pattern, SearchOption.AllDirectories).FirstOrDefault();

                        if (string.IsNullOrEmpty(backupDatei))
                        {
                            Console.WriteLine("[WARNUNG] Keine Sprachdialog-Datei gefunden: " + alteServiceCode);
                            continue;
                        }

                        // The backup is parsed inside the per-item try, so a broken file affects
                        // only this voice menu.
                        JObject backup = JObject.Parse(File.ReadAllText(backupDatei));
                        // SprachdialogAnlegenAusBackup returns the new code; an empty or
                        // whitespace result counts as not created.
                        string neuerServiceCode = SprachdialogAnlegenAusBackup(backup, name);

                        if (string.IsNullOrWhiteSpace(neuerServiceCode))
                        {
                            Console.WriteLine("[FEHLER] Sprachdialog wurde nicht angelegt: " + name);
                            continue;
                        }

                        // The shared field is updated so that the following calls and the log line
                        // use the new code.
                        SprachdialogServiceCode = neuerServiceCode;

                        // Timeout and key assignments both receive the old code and the new one,
                        // and they run before the trunk numbers are restored.
                        WiederherstellenSprachdialogTimeout(alteServiceCode, SprachdialogServiceCode);
                        WiederherstellenSprachdialogKeyAssignments(alteServiceCode, SprachdialogServiceCode);

                        string inboundTrunkUrl = $"/api/customers/{KundenAnlage.Trim()}/targets/ivr-services/{SprachdialogServiceCode}/inbound-trunk-numbers";
                        // SprachdialogTarget supplies the target type for the trunk method, where
                        // the other branches pass a fixed text.
                        WiederherstellenInboundTrunk(alteServiceCode, inboundTrunkUrl, SprachdialogTarget);

                        Console.WriteLine("[OK] Sprachdialog wiederhergestellt: ALT " + alteServiceCode + " -> NEU " + SprachdialogServiceCode + " / " + name);
                    }
                    catch (Exception ex)
                    {
                        // Errors in this branch go only to the error log, not to the console.
                        Klaase.log.LogFehler("Sprachdialog", "Fehler beim Wiederherstellen von " + name, ex);
                    }
                }

                MessageBox.Show("Sprachdialoge wiederhergestellt.");
            }

            // kategorie is compared here with the lowercase "fax", unlike the capitalised names of
            // the other categories.
            if (kategorie == "fax")
            {
                // faxauslesennachkategorie runs once before the loop; AlleFax is then checked
                // against each row's name.
                faxauslesennachkategorie();

                foreach (ListViewItem item in listView2.CheckedItems)
                {
                    string alteServiceCode = item.SubItems[0].Text;
                    string name = item.SubItems[1].Text;

                    // The name comparison ignores case, so "Fax Buero" and "fax buero" count as
                    // the same fax.
                    if (AlleFax.Any(e => e.Name.Equals(name, StringComparison.OrdinalIgnoreCase)))
                    {

                        if (MessageBox.Show("Das Fax '" + name + "' existiert bereits in der Anlage. Soll dieses durch die Sicherung ersetzt werden", "Fax existiert schon", MessageBoxButtons.YesNo, MessageBoxIcon.Stop) == DialogResult.Yes)
                        {
                            // faxfinden fills FaxServiceCode, which faxloeschen then receives.
                            faxfinden(name);

                            faxloeschen(FaxServiceCode);
                        }
                        else
                        {
                            // The fax keeps its number, so going on would write the backup onto it.
                            continue;
                        }

                    }
                    string pattern = $"Fax_{alteServiceCode}_page_*";
                    string backupDatei = Directory.GetFiles(Tempordner, pattern).FirstOrDefault();

                    // Without a backup file the fax is skipped without any message.
                    if (string.IsNullOrEmpty(backupDatei))
                    {
                        continue;
                    }

                    // emailValue decides the creation path: with an e-mail the fax is created in
                    // this block from a small fixed body, without one the full backup body is
                    // posted in the second block.
                    string emailValue = null;
                    try
                    {
                        var content = File.ReadAllText(backupDatei);

                        var backupObj = JObject.Parse(content);
                        // Only the first data entry named "email" is used; if there is no data,
                        // emailValue stays null.
                        emailValue = backupObj["data"]
                            ?.FirstOrDefault(d => d["name"]?.ToString() == "email")?["value"]?.ToString();

                        if (!string.IsNullOrEmpty(emailValue))
                        {
                            // In the body built next, JsonConvert.ToString wraps name and e-mail
                            // in quotes and escapes them, so a name containing a quote still gives
                            // valid JSON; the extension number is inserted as it stands.
                            Console.WriteLine("Gefundene Fax-Mail: " + emailValue);
                            // The extension number from the backup is reused, and a fixed password
                            // is set at creation.
                            string jsonFax = "{\"data\": [{\"name\": \"extensionNumber\",\"value\": \"" + alteServiceCode + "\"}, {\"name\": \"displayName\",\"value\": " + JsonConvert.ToString(name) + "}, {\"name\": \"email\",\"value\": " + JsonConvert.ToString(emailValue) + "  }, {\"name\": \"password\",\"value\": \"1234\"}]}";
                            string faxUrl = $"/api/customers/{KundenAnlage}/targets/virtual-fax-extensions";
                            // The fax is created at the collection URL of virtual fax extensions
                            // for the target customer.
                            schreiben(faxUrl, jsonFax);
                            faxfinden(name);
                        }
                        else
                        {
                            Console.WriteLine("Keine Fax-Mail gefunden.");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A read or create error is only logged, and the second block below still
                        // runs for this fax.
                        Console.WriteLine("Fehler beim Auslesen: " + ex.Message);
                    }
                    // This block also runs when the creation above was skipped for lack of an
                    // e-mail; the full body posted to the collection URL then creates the fax.
                    try
                    {
                        faxfinden(name);
                        MessageBox.Show(FaxServiceCode);
                        // The backup file is read again here, so this block does not depend on the
                        // parse in the first block.
                        JObject backupObj = JObject.Parse(File.ReadAllText(backupDatei));
                        var links = backupObj["links"] as JArray;
                        var allowedRels = new List<string>
                        {
                            "destinationIfAllowed",
                            "destinationIfDenied",
                            "timezone"
                        };

                        JArray selectedLinks = new JArray();

                        // The links are taken in the order of allowedRels, and a rel missing from
                        // the backup is left out.
                        foreach (var rel in allowedRels)
                        {
                            JObject link = links?.FirstOrDefault(l => l["rel"]?.ToString() == rel) as JObject;
                            if (link != null)
                            {
                                string href = link["href"]?.ToString();

                                // Only the exact text "INHERIT" is replaced here, unlike the
                                // case-insensitive check for time rules.
                                if (rel == "timezone" && (string.IsNullOrWhiteSpace(href) || href == "INHERIT"))
                                {
                                    href = "/api/time-zones/Europe.Berlin";
                                }

                                selectedLinks.Add(new JObject
                                {
                                    ["rel"] = rel,
                                    ["href"] = href
                                });
                            }
                        }

                        // data is taken from the backup unchanged; unlike the time rule branch, no
                        // entries are filtered out.
                        JArray data = backupObj["data"] as JArray;
                        // The body has the same links-plus-data shape as the one used to create
                        // time rules.
                        JObject restoreBody = new JObject
                        {
                            ["links"] = selectedLinks,
                            ["data"] = data
                        };

                        Console.WriteLine("Generierter Body:");
                        Console.WriteLine(restoreBody.ToString(Newtonsoft.Json.Formatting.Indented));

                        // This is the same collection URL the first block uses for the e-mail
                        // path.
                        string url = $"/api/customers/{KundenAnlage}/targets/virtual-fax-extensions";
                        // The full body is written only when no e-mail was found, since otherwise
                        // the fax was already created in the first block.
                        if (string.IsNullOrEmpty(emailValue))
                            schreiben(url, restoreBody.ToString(Newtonsoft.Json.Formatting.None));
                        // The search runs again so FaxServiceCode holds the code of the fax just
                        // created by either path.
                        faxfinden(name);
                        var links2 = backupObj["links"] as JArray;
                        var neueLinksArr = new JArray();
                        foreach (JObject link in links2)
                        {
                            var rel = link["rel"]?.ToString();
                            var href = link["href"]?.ToString();
                            if (rel == "timezone")
                            {
                                if (string.IsNullOrWhiteSpace(href) || href == "INHERIT")
                                {
                                    href = "/api/time-zones/Europe.Berlin";
                                }
                            }
                            neueLinksArr.Add(new JObject { ["rel"] = rel, ["href"] = href });
                        }

                        // If the backup has no data array, this loop throws and the catch below
                        // logs it, so no data and no trunk numbers are written for this fax.
                        foreach (JObject dataItem in data)
                        {
                            // A masked password "***" from the backup cannot be restored, so the
                            // fixed password is sent in its place.
                            if (dataItem["name"]?.ToString() == "password" && dataItem["value"]?.ToString() == "***")
                            {
                                dataItem["value"] = "1234";
                            }
                            // Each data entry is sent to the new fax service on its own.
                            var einzelDatenBody = new JObject
                            {
                                ["data"] = new JArray { dataItem }
                            };

                            // Each entry goes to the new fax at the target customer, identified by
                            // the code found above.
                            string datenUrl = $"/api/customers/{KundenAnlage}/targets/virtual-fax-extensions/{FaxServiceCode}";
                            schreiben(datenUrl, einzelDatenBody.ToString(Newtonsoft.Json.Formatting.None));
                        }
                        string url1 = $"/api/customers/{KundenAnlage}/targets/virtual-fax-extensions/{FaxServiceCode}/inbound-trunk-numbers";
                        // The backup code finds the trunk files of the old fax, and url1 is the
                        // new fax's trunk URL.
                        WiederherstellenInboundTrunk(alteServiceCode, url1, "virtual-fax-extensions");
                    }
                    catch (Exception ex)
                    {
                        // The error is only written to the console, and the loop goes on with the
                        // next fax.
                        Console.WriteLine("Fehler bei Fax-Verarbeitung: " + ex.Message);
                    }


                }
                // The message appears after the loop however many faxes were skipped or failed.
                MessageBox.Show("Faxe wiederhergestellt");
            }
            // Conferences are handled entirely by their own method, with no selection check here.
            if (kategorie == "Telefonkonferenz")
            {
                // TelefonkonferenzenWiederherstellen takes over completely; this method shows no
                // message box for conferences.
                TelefonkonferenzenWiederherstellen();
            }
        }
    }
}
