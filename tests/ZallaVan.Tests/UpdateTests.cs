/*
 * Runs update.exe from the test output folder inside a separate AppDomain against the shared
 * StubServer, then reads its log file. Starten copies the program's config with the url setting
 * replaced, executes the assembly with the given arguments, unloads the domain, and returns and
 * deletes the log lines. The planned-update test writes an encrypted K1234_update_geplant.json
 * with two devices, of which only the first exists on the server. It expects the first device to
 * be updated and the second to fail with 404 and stay in the file. After it seeds the missing
 * device, a second run must update it and delete the file.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ZallaVan.Tests
{
    // update.exe läuft in einer eigenen AppDomain mit Basisordner und Konfigurationsdatei wie beim Start als Programm;
    // die Konfigurationsdatei ist seine update.exe.config mit der Adresse des Stand-ins.
    public class UpdateTests
    {
        /// <summary>
        /// Device record of the first entry: the MAC 0015650A0B0C in lower case, followed by its
        /// phone number 100.
        /// </summary>
        const string Geraet = "/api/customers/K1234/devices/0015650a0b0c/100";
        /// <summary>
        /// CodeBase is a file URI; LocalPath turns it into the folder of the test assembly, where
        /// update.exe and its config are also read.
        /// </summary>
        static readonly string Ordner = Path.GetDirectoryName(new Uri(typeof(UpdateTests).Assembly.CodeBase).LocalPath);

        static string[] Starten(params string[] args)
        {
            string log = Path.Combine(Ordner, "update_log.txt"), config = Path.GetTempFileName();
            // Deleting any old log first means that the lines read afterwards come only from this
            // run.
            File.Delete(log);
            // Only the value of the key url is replaced by the StubServer's base URL; every other
            // setting of the config stays as it is.
            File.WriteAllText(config, Regex.Replace(File.ReadAllText(Path.Combine(Ordner, "update.exe.config")),
                "key=\"url\" value=\"[^\"]*\"", "key=\"url\" value=\"" + Testumgebung.Server.BaseUrl + "\""));
            // ApplicationBase and ConfigurationFile make update.exe resolve its assemblies and
            // read the temporary config as if it had been started on its own.
            AppDomain update = AppDomain.CreateDomain("update", null, new AppDomainSetup { ApplicationBase = Ordner, ConfigurationFile = config });
            // The domain is unloaded and the temporary config deleted in finally, even when the
            // program throws.
            try { update.ExecuteAssembly(Path.Combine(Ordner, "update.exe"), args); }
            finally { AppDomain.Unload(update); File.Delete(config); }
            string[] zeilen = File.ReadAllLines(log);
            File.Delete(log);
            return zeilen;
        }

        // Wie das Programm entschlüsselt: Base64 von AES mit dem Platzhalter-Schlüssel, IV aus Nullen
        static string Verschluesseln(JArray eintraege)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes("<ENCRYPTION_KEY>");
                aes.IV = new byte[16];
                // The whole array is encrypted as one JSON text, formatted by JArray.ToString.
                byte[] klar = Encoding.UTF8.GetBytes(eintraege.ToString());
                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(klar, 0, klar.Length));
            }
        }

        /// <summary>
        /// Uses the same key and IV as Verschluesseln, so it reverses it and lets the test read
        /// back what update.exe leaves in the file.
        /// </summary>
        static string Entschluesseln(string text)
        {
            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes("<ENCRYPTION_KEY>");
                aes.IV = new byte[16];
                byte[] bytes = Convert.FromBase64String(text);
                return Encoding.UTF8.GetString(aes.CreateDecryptor().TransformFinalBlock(bytes, 0, bytes.Length));
            }
        }

        /// <summary>
        /// One planned device entry: old-API credentials of account K1234 plus device name, target
        /// firmware, phone number, device type and MAC.
        /// </summary>
        static JObject Eintrag(string name, string mac, string telefon) => new JObject
        {
            ["KundenAnlage"] = "K1234", ["ApiKey"] = Testumgebung.AltKey, ["SecretKey"] = Testumgebung.AltSecret, ["Name"] = name,
            ["Firmware"] = "96.86.0.80 beta", ["Telefon"] = telefon, ["Typ"] = "yealink-t54w", ["Mac"] = mac
        };

        [Fact]
        public void Geplante_Updates_werden_gesendet_protokolliert_und_die_Datei_geloescht()
        {
            var server = Testumgebung.Server;
            // Seeds only the first device, with an existing firmware link; the second device has
            // no record, so its update gets a 404.
            server.Set(Geraet, JObject.Parse("{links: [{rel: 'firmware', href: '/api/customers/K1234/device-types/yealink-t54w/firmwares/96.86.0.70'}], data: []}"));
            string datei = Path.Combine(Ordner, "K1234_update_geplant.json");
            File.WriteAllText(datei, Verschluesseln(new JArray(Eintrag("Empfang", "0015650A0B0C", "100"), Eintrag("Lager", "0015650DEAD0", "101"))));
            try
            {
                string[] log = Starten("k1234");
                // The space in the entry's Firmware value appears as %20, so the new link is built
                // from that value.
                Assert.Equal("/api/customers/K1234/device-types/yealink-t54w/firmwares/96.86.0.80%20beta",
                    (string)server.Get(Geraet)["links"].Single(l => (string)l["rel"] == "firmware")["href"]);
                Assert.Contains(log, z => z.EndsWith(" - Gerät Empfang erfolgreich aktualisiert."));
                Assert.Contains(log, z => z.Contains(" - Fehler bei Lager: ") && z.Contains("404"));
                // The failed update attempt must not create a record for the second device.
                Assert.Null(server.Get("/api/customers/K1234/devices/0015650dead0/101"));
                // After the run the file holds only the failed entry, still encrypted; both sides
                // are compared as formatted JSON text.
                Assert.Equal(new JArray(Eintrag("Lager", "0015650DEAD0", "101")).ToString(), JArray.Parse(Entschluesseln(File.ReadAllText(datei))).ToString());
                // der nächste Lauf holt das fehlgeschlagene Update nach und löscht die Datei
                server.Set("/api/customers/K1234/devices/0015650dead0/101", JObject.Parse("{links: [], data: []}"));
                // The second run passes K1234 in upper case, while the first passed k1234; both
                // runs process the same file.
                Assert.Contains(Starten("K1234"), z => z.EndsWith(" - Gerät Lager erfolgreich aktualisiert."));
                Assert.False(File.Exists(datei));
            }
            finally
            {
                // Removes both device records and the file even when an assertion fails, so the
                // next run starts clean.
                server.Delete(Geraet);
                server.Delete("/api/customers/K1234/devices/0015650dead0/101");
                File.Delete(datei);
            }
        }

        [Fact]
        public void Ohne_Kundenkuerzel_wird_nur_protokolliert()
        {
            // Without an argument the log must consist of exactly this one line.
            Assert.EndsWith(" - Kein Kundenkürzel als Argument übergeben.", Assert.Single(Starten()));
        }
    }
}
