using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ZallaVan.Klaase;

namespace ZallaVan.Module.Restore
{
    public partial class Restore2 : Form
    {
        /// <summary>
        /// A link target from the backup, with the customer of the backup swapped for the current one and in the
        /// form of the active API. Empty and inherited values stay as they are.
        /// </summary>
        private string MapRestoreHref(string href)
        {
            if (string.IsNullOrWhiteSpace(href) || href.Equals("INHERIT", StringComparison.OrdinalIgnoreCase))
                return href;
            if (!href.StartsWith("/api/customers/", StringComparison.OrdinalIgnoreCase) &&
                !href.StartsWith("/configuration/v1/tenants/", StringComparison.OrdinalIgnoreCase))
                return href;
            return HrefFuerAktiveApi(ReplaceCustomerInHref(href));
        }

        /// <summary>
        /// Builds a body from a saved object: its links (targets mapped, "available" lists left out) and its data
        /// without the fields named in weglassen.
        /// </summary>
        private JObject BaueRestoreBody(JObject quelle, string[] weglassen)
        {
            JArray links = new JArray();
            foreach (JObject link in (quelle["links"] as JArray ?? new JArray()).OfType<JObject>())
            {
                string href = link["href"]?.ToString();
                if (string.IsNullOrWhiteSpace(href) || href.Contains("available"))
                    continue;
                links.Add(new JObject { ["rel"] = link["rel"], ["href"] = MapRestoreHref(href) });
            }

            JArray data = new JArray();
            foreach (JObject eintrag in (quelle["data"] as JArray ?? new JArray()).OfType<JObject>())
            {
                if (weglassen.Contains(eintrag["name"]?.ToString()))
                    continue;
                data.Add(eintrag.DeepClone());
            }

            return new JObject { ["links"] = links, ["data"] = data };
        }

        private string GetDataValue(JObject obj, string name)
        {
            JToken feld = (obj?["data"] as JArray)?.FirstOrDefault(d => d["name"]?.ToString() == name);
            return feld?["value"]?.ToString() ?? "";
        }

        /// <summary>
        /// The service number of a created object from the POST answer; "" if the answer has none.
        /// </summary>
        private string ExtractServiceNumberFromResponse(string antwort)
        {
            if (string.IsNullOrWhiteSpace(antwort))
                return "";
            return GetDataValue(JObject.Parse(antwort), "serviceNumber");
        }

        private bool ExistiertInAnlage(string nr, string name)
        {
            return AlleNebenstellen.Any(e => e.Nummer == nr || e.Name.Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public void nebenstelleloeschen(string nr)
        {
            URLerweiterung = $"/api/customers/{KundenAnlage}/targets/phone-extensions/{nr}";
            ApiDelete(URLerweiterung);
        }

        public void nebenstelleanlegen(string nr, string name)
        {
            var body = new JObject
            {
                ["data"] = new JArray
                {
                    new JObject { ["name"] = "extensionNumber", ["value"] = nr },
                    new JObject { ["name"] = "displayName", ["value"] = name }
                }
            };

            URLerweiterung = $"/api/customers/{KundenAnlage}/targets/phone-extensions";
            ApiPost(URLerweiterung, body.ToString(Formatting.None));
        }

        /// <summary>
        /// Lists the contracts (customerContract links of the extensions) of one system in dataGridView1: those of
        /// the old system from the backup in column 1, those of the current system from the API in column 3.
        /// </summary>
        private void VertraegeAnzeigen(string anlage, string bezeichnung)
        {
            if (anlage == alteanlage && !string.IsNullOrEmpty(Tempordner) && Directory.Exists(Tempordner))
            {
                foreach (string datei in Directory.GetFiles(Tempordner, "Nebenstelle_*_page_*.txt"))
                {
                    JObject obj = JObject.Parse(File.ReadAllText(datei));
                    string vertrag = (obj["links"] as JArray)?.FirstOrDefault(l => l["rel"]?.ToString() == "customerContract")?["href"]?.ToString();
                    if (!string.IsNullOrEmpty(vertrag))
                        dataGridView1.Rows.Add(bezeichnung, vertrag, GetDataValue(obj, "extensionNumber") + " " + GetDataValue(obj, "displayName"), null);
                }
                return;
            }

            URLerweiterung = $"/api/customers/{anlage}/targets/phone-extensions?_offset=0&_pagesize=150000";
            JObject seite = FetchDataFromApi<JObject>();
            foreach (JObject item in (seite?["items"] as JArray ?? new JArray()).OfType<JObject>())
            {
                string vertrag = (item["links"] as JArray)?.FirstOrDefault(l => l["rel"]?.ToString() == "customerContract")?["href"]?.ToString();
                if (!string.IsNullOrEmpty(vertrag))
                    dataGridView1.Rows.Add(bezeichnung, null, GetDataValue(item, "extensionNumber") + " " + GetDataValue(item, "displayName"), vertrag);
            }
        }

        /// <summary>
        /// Creates every announcement of the backup (Ansagen\Ansage_*_meta.txt plus its audio file) that the system
        /// does not have by name yet, so that later links to announcements find a target.
        /// </summary>
        private void WiederherstellenAlleAnsagenVorab()
        {
            string ordner = Path.Combine(Tempordner, "Ansagen");
            if (!Directory.Exists(ordner))
                return;

            var bestehende = LadeBestehendeAnsagen();
            foreach (string meta in Directory.GetFiles(ordner, "Ansage_*_meta.txt"))
            {
                JObject quelle = JObject.Parse(File.ReadAllText(meta));
                string name = GetDataValue(quelle, "name");
                // LadeBestehendeAnsagen gives the name in its first field.
                if (bestehende.Any(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase)))
                    continue;

                AnsageAnlegen(meta, quelle, null);
            }
        }

        /// <summary>
        /// Restores the checked announcements (column 0 the code in the backup): an announcement of the same name is
        /// given the audio of the backup, a missing one is created.
        /// </summary>
        private void WiederherstellenAusgewaehlteAnsagen()
        {
            string ordner = Path.Combine(Tempordner, "Ansagen");
            var bestehende = LadeBestehendeAnsagen();

            foreach (ListViewItem item in listView2.CheckedItems)
            {
                string code = item.SubItems[0].Text;
                string meta = Directory.GetFiles(ordner, "Ansage_" + code + "_*_meta.txt").FirstOrDefault();
                if (meta == null)
                {
                    Console.WriteLine("[WARNUNG] Keine Ansage-Datei gefunden: " + code);
                    continue;
                }

                try
                {
                    JObject quelle = JObject.Parse(File.ReadAllText(meta));
                    string name = GetDataValue(quelle, "name");
                    string vorhanden = bestehende.FirstOrDefault(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase)).href;
                    AnsageAnlegen(meta, quelle, vorhanden);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[FEHLER] Ansage " + code + ": " + ex.Message);
                    log.LogFehler("Ansagen", "Fehler beim Wiederherstellen der Ansage " + code, ex);
                }
            }
        }

        /// <summary>
        /// Creates the announcement from its meta file (or uses href when it exists) and uploads the audio file that
        /// Backup saved beside it (same name without "_meta.txt").
        /// </summary>
        private void AnsageAnlegen(string metaDatei, JObject quelle, string href)
        {
            if (string.IsNullOrEmpty(href))
            {
                JObject body = BaueRestoreBody(quelle, new string[0]);
                string antwort = ApiPost($"/api/customers/{KundenAnlage.Trim()}/announcements", body.ToString(Formatting.None));
                href = JObject.Parse(antwort)["href"]?.ToString();
            }

            string basis = metaDatei.Substring(0, metaDatei.Length - "_meta.txt".Length);
            string audio = Directory.GetFiles(Path.GetDirectoryName(metaDatei), Path.GetFileName(basis) + "*")
                .FirstOrDefault(d => !d.EndsWith("_meta.txt"));
            if (string.IsNullOrEmpty(href) || audio == null)
                return;

            ApiPutDatei(href, File.ReadAllBytes(audio), "audio/x-wav", Path.GetFileName(audio));
            Console.WriteLine("[OK] Ansage wiederhergestellt: " + GetDataValue(quelle, "name"));
        }

        /// <summary>
        /// Assigns the devices of the backup (…_devices_{nr}_page_*.txt) to the extension again.
        /// </summary>
        private void WiederherstellenDevices(string nr)
        {
            foreach (string datei in Directory.GetFiles(Tempordner, $"*_devices_{nr}_page_*.txt"))
            {
                JArray items = JObject.Parse(File.ReadAllText(datei))["items"] as JArray;
                if (items == null) continue;

                foreach (JObject geraet in items.OfType<JObject>())
                {
                    string id = (geraet["href"]?.ToString() ?? "").TrimEnd('/').Split('/').Last();
                    string link = $"/api/customers/{KundenAnlage.Trim()}/targets/phone-extensions/{nr}/devices/{id}";
                    schreiben(link, BaueRestoreBody(geraet, new string[0]).ToString(Formatting.None));
                    Console.WriteLine("[OK] Gerät zugeordnet: " + id + " -> " + nr);
                }
            }
        }

        /// <summary>
        /// Posts the inbound numbers saved for the old target (…_{typ}_{alt}_inbound-trunk-numbers_{alt}_page_*.txt)
        /// to targetHref. A refused number is logged and the next one is tried.
        /// </summary>
        private void WiederherstellenInboundTrunk(string alt, string targetHref, string typ)
        {
            if (anderanlage == "Ja")
                targetHref = ReplaceCustomerInHref(targetHref);

            foreach (string datei in Directory.GetFiles(Tempordner, $"*_{typ}_{alt}_inbound-trunk-numbers_{alt}_page_*.txt"))
            {
                JArray items = JObject.Parse(File.ReadAllText(datei))["items"] as JArray;
                if (items == null) continue;

                foreach (JObject nummer in items.OfType<JObject>())
                {
                    try
                    {
                        ApiPost(targetHref, BaueRestoreBody(nummer, new string[0]).ToString(Formatting.None));
                        Console.WriteLine("[OK] Rufnummer wiederhergestellt: " + GetDataValue(nummer, "trunkNumber"));
                    }
                    catch (Exception ex)
                    {
                        Console.WriteLine("[FEHLER] Rufnummer " + GetDataValue(nummer, "trunkNumber") + ": " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Posts the saved rules of every profile (profil_{id}_rules_item_{n}_{nr}.txt) to the profile's rules.
        /// </summary>
        private void WiederherstellenCallForwardRules(string nr)
        {
            foreach (string datei in Directory.GetFiles(Tempordner, $"profil_*_rules_item_*_{nr}.txt"))
            {
                // Link files of a rule (…_rules_item_{n}_link_{rel}_{nr}.txt) are no rules of their own.
                if (Path.GetFileName(datei).Contains("_link_")) continue;

                JObject regel = JObject.Parse(File.ReadAllText(datei));
                string profil = Path.GetFileName(datei).Split('_')[1];
                string link = $"/api/customers/{KundenAnlage.Trim()}/targets/phone-extensions/{nr}/callforward-profiles/{profil}/rules";
                try
                {
                    ApiPost(link, BaueRestoreBody(regel, new string[0]).ToString(Formatting.None));
                    Console.WriteLine("[OK] Umleitungsregel wiederhergestellt: " + Path.GetFileName(datei));
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[FEHLER] Umleitungsregel " + Path.GetFileName(datei) + ": " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Sets the links each saved profile (profil_{id}_{nr}.txt) carries on the restored profile.
        /// </summary>
        private void WiederherstellenCallForwardLinks(string nr)
        {
            foreach (string datei in Directory.GetFiles(Tempordner, $"profil_*_{nr}.txt"))
            {
                string[] teile = Path.GetFileNameWithoutExtension(datei).Split('_');
                // Only profil_{id}_{nr}.txt holds a profile; rules and their items have more parts.
                if (teile.Length != 3) continue;

                JObject body = BaueRestoreBody(JObject.Parse(File.ReadAllText(datei)), new string[0]);
                if (((JArray)body["links"]).Count == 0) continue;

                string link = $"/api/customers/{KundenAnlage.Trim()}/targets/phone-extensions/{nr}/callforward-profiles/{teile[1]}";
                schreiben(link, new JObject { ["links"] = body["links"] }.ToString(Formatting.None));
            }
        }

        /// <summary>
        /// Writes the saved function keys (…_function-keys_{nr}_page_*.txt) back, each at its own key.
        /// </summary>
        private void WiederherstellenFunctionKeys(string nr)
        {
            foreach (string datei in Directory.GetFiles(Tempordner, $"*_function-keys_{nr}_page_*.txt"))
            {
                JArray items = JObject.Parse(File.ReadAllText(datei))["items"] as JArray;
                if (items == null) continue;

                foreach (JObject taste in items.OfType<JObject>())
                {
                    string id = (taste["href"]?.ToString() ?? "").TrimEnd('/').Split('/').Last();
                    string link = $"/api/customers/{KundenAnlage.Trim()}/targets/phone-extensions/{nr}/function-keys/{id}";
                    schreiben(link, BaueRestoreBody(taste, new string[0]).ToString(Formatting.None));
                }
            }
        }

        /// <summary>
        /// Creates the IVR from its backup object (links and data, without the numbers the system gives) under name;
        /// returns the new service number, or "" if it was not created.
        /// </summary>
        private string SprachdialogAnlegenAusBackup(JObject backup, string name)
        {
            JObject body = BaueRestoreBody(backup, new string[] { "serviceCode", "serviceNumber", "type", "displayName" });
            ((JArray)body["data"]).Add(new JObject { ["name"] = "displayName", ["value"] = name });

            string antwort = ApiPost($"/api/customers/{KundenAnlage.Trim()}/targets/{SprachdialogTarget}", body.ToString(Formatting.None));
            string neuerServiceCode = ExtractServiceNumberFromResponse(antwort);

            if (string.IsNullOrWhiteSpace(neuerServiceCode))
            {
                sprachdialogfinden(name);
                neuerServiceCode = SprachdialogServiceCode;
            }

            return neuerServiceCode;
        }
    }
}
