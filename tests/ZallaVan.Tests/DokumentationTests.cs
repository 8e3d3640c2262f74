/*
 * Builds the PDF documentation through the Dokumentation form and reads it back with iTextSharp to
 * check page counts and AcroForm field values. Erstellen is the shared path: it signs in, copies
 * the template PDFs from the assembly folder into a fresh temp folder and makes that folder the
 * current directory. It then runs buttondruecken and loads the result before the folder is deleted
 * again. The later tests first change objects on the server, such as an extra service, broken
 * devices, a time zone without '.' or an empty timeout. They then check that the bad object is
 * reported or left blank without stopping the others or inheriting another object's values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using Xunit;
using ZallaVan.Module.Dokumentation;

namespace ZallaVan.Tests
{
    // Dokumentation der Anlage K4711 des Stand-ins (seed/doku-*.json): eine PDF am gewählten Ort, Titelseite zuerst,
    // je Bereich eine Übersicht und eine ausgefüllte Seite pro Objekt.
    public class DokumentationTests
    {
        // Hakt die Bereiche an und erstellt die Dokumentation, wie button2_Click es nach dem Speichern-Dialog tut
        // (userdatei gesetzt, buttondruecken). Arbeitsordner mit den Vorlagen ist ein frischer Ordner.
        static NfonStub.StubServer Anmelden()
        {
            // Signs in to K4711 with the old API, then overwrites the key pair that Anmelden
            // stored with the one for this plant.
            var server = Testumgebung.Anmelden(neueApi: false, anlage: "K4711");
            Properties.Settings.Default.ApiKey = "ALT-K4711-D0C0A1";
            Properties.Settings.Default.SecretKey = "k4711-alt-geheim";
            return server;
        }

        /// <summary>
        /// auswahl ticks the areas on the loaded form; anmelden, when given, replaces the default
        /// K4711 sign-in. The reader is built from a byte copy, so it stays usable after the folder
        /// is deleted; pdf is null when no file was written.
        /// </summary>
        static List<string> Erstellen(out PdfReader pdf, Action<Dokumentation> auswahl, Action anmelden = null)
        {
            if (anmelden != null) anmelden(); else Anmelden();
            string ordner = Path.Combine(Path.GetTempPath(), "doku-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ordner);
            // The form runs with the temp folder as current directory, so every *.pdf beside the
            // assembly is copied there first.
            foreach (string vorlage in Directory.GetFiles(Path.GetDirectoryName(typeof(Dokumentation).Assembly.Location), "*.pdf"))
                File.Copy(vorlage, Path.Combine(ordner, Path.GetFileName(vorlage)));
            string alt = Environment.CurrentDirectory;
            Environment.CurrentDirectory = ordner;
            try
            {
                using (var doku = new Dokumentation())
                {
                    Testumgebung.Klick(doku, "Dokumentation_Load");
                    auswahl(doku);
                    doku.userdatei = Path.Combine(ordner, "Dokumentation.pdf");
                    // The messages shown during the build are handed back, so callers can assert
                    // the single success message or the extra error messages.
                    var meldungen = Testumgebung.MitMeldungen(doku.buttondruecken);
                    pdf = File.Exists(doku.userdatei) ? new PdfReader(File.ReadAllBytes(doku.userdatei)) : null;
                    return meldungen;
                }
            }
            finally
            {
                // The old current directory is restored before the delete, so the temp folder is
                // no longer the working directory when it is removed.
                Environment.CurrentDirectory = alt;
                Directory.Delete(ordner, true);
            }
        }

        /// <summary>
        /// Checks exactly the items whose text is in bereiche and unchecks every other one,
        /// whatever Dokumentation_Load had set.
        /// </summary>
        static List<string> Erstellen(out PdfReader pdf, params string[] bereiche)
        {
            return Erstellen(out pdf, doku =>
            {
                foreach (ListViewItem item in Testumgebung.Feld<ListView>(doku, "listView1").Items)
                    item.Checked = bereiche.Contains(item.Text);
            });
        }

        /// <summary>
        /// Each entry is name=expected, and the expected value must not contain '='. Multi-line
        /// fields come back with \r\n and are compared as \n. A missing field gives null and fails,
        /// even where an empty value is expected.
        /// </summary>
        static void FelderPruefen(PdfReader pdf, string[] felder)
        {
            foreach (string feld in felder)
            {
                string[] teile = feld.Split('=');
                Assert.Equal(teile[1], pdf.AcroFields.GetField(teile[0])?.Replace("\r\n", "\n"));
            }
        }

        /// <summary>
        /// Each row is one area: the expected page count, then name=value pairs whose field names
        /// end in the object's number or MAC. For example, 3 pages are the title page, the overview
        /// and one object; Nebenstellen has 4 because K4711 has extensions 110 and 111.
        /// </summary>
        [Theory]
        [InlineData("Gruppen", 3, "Text18_710=Vertrieb München", "Text20_710=+49 89 4711 710", "Text22_710=Zentrale\nPetra Lang",
            "Text24_710=Hotline München - 810 - QUEUE", "Kontrollkästchen26_710=Ja", "Text16_710=Vertrieb München")]
        [InlineData("Warteschlangen", 3, "Text23_810=Hotline München", "Text29_810=110\n111", "Text30_810=0\n2", "Text32_810=Vertrieb München",
            "Text33_810=Vertrieb München", "Text35_810=willkommen.wav", "Kontrollkästchen47_810=Ja", "Text27_Warteschlangenuebersicht=Warteschlangen")]
        [InlineData("Telefonkonferenzen", 3, "Text28_850=Teamrunde", "Text30_850=+49 89 4711 850", "Text34_850=4321", "Kontrollkästchen44_850=Ja",
            "Text27_850=Telefonkonferenzen")]
        [InlineData("Faxe", 3, "Text1_895=Fax Buchhaltung", "Text8_895=Default", "Text10_895=Europe", "Text11_895=Berlin", "Text15_895=+49 89 4711-0",
            "Text16_895=Nur Inland", "Text19_895=+49 89 4711 895", "Kontrollkästchen21_895=Ja", "Text16_Faxuebersicht=Fax Buchhaltung")]
        [InlineData("Zeitsteuerung", 3, "Name_990=Öffnungszeiten", "Rufnummern_990=+49 89 4711 990", "VonTag_990=MONDAY", "BisUhrzeit_990=17:00",
            "Region_990=Europe", "Zeitzone_990=Berlin", "ZielErlaubt_990=Hotline München", "ZielVerweigert_990=Hauptmenü", "TageVerweigert_990=24.12.2030\n31.12.2030")]
        [InlineData("Geräte", 3, "Engeraetetyp_0004F2AABB01=Poly VVX 450", "Nebenstelle_0004F2AABB01=110", "Firmware_0004F2AABB01=6.4.3",
            "voiceVlan_0004F2AABB01=20", "Zeitzone_0004F2AABB01=Berlin", "Text27_0004F2AABB01=Geräte")]
        [InlineData("Nebenstellen", 4, "Name_110=Zentrale", "Geraete_110=Poly VVX 450 (0004F2AABB01)", "AusgehendeRufnummern_110=+49 89 4711 110",
            "Rufnummern_111=+49 89 4711 111", "costCenter_111=KST-20", "Text16_111=Zentrale\nPetra Lang")]
        [InlineData("Skills", 3, "Name_820=Support", "Mitglieder_820=Zentrale\nPetra Lang", "MitgliederNebenstellen_820=110\n111",
            "Strategie_820=LEAST_RECENT", "Timeout_820=60", "ZielTimeout_820=Hotline München", "Rufnummern_820=+49 89 4711 820")]
        [InlineData("Sprachdialoge", 3, "Name_995=Hauptmenü", "Ansage_995=Menüansage", "Tasten_995=1: Hotline München\n2: Vertrieb München",
            "ZielTimeout_995=Zentrale", "Durchwahlen_995=995", "Text27_995=Sprachdialoge")]
        public void Bereich_ergibt_eine_PDF_mit_Titelseite_und_einer_Seite_pro_Objekt(string bereich, int seiten, params string[] felder)
        {
            var meldungen = Erstellen(out PdfReader pdf, bereich);

            Assert.Equal(new[] { "Die Dokumentation wurde erfolgreich erstellt." }, meldungen);
            Assert.Equal(seiten, pdf.NumberOfPages);
            // Text89 carries the plant number; the first value GetFieldPositions returns is the
            // page of the field's first widget, so 1 means the title page came first.
            Assert.Equal("K4711", pdf.AcroFields.GetField("Text89"));
            Assert.Equal(1, pdf.AcroFields.GetFieldPositions("Text89")[0]);
            FelderPruefen(pdf, felder);
        }

        [Fact]
        public void Alle_Bereiche_kommen_nacheinander_in_eine_Datei()
        {
            var meldungen = Erstellen(out PdfReader pdf, doku => Testumgebung.Klick(doku, "button1_Click"));

            Assert.Equal(new[] { "Die Dokumentation wurde erfolgreich erstellt." }, meldungen);
            // 1 title page, 3 pages for Nebenstellen (overview plus two extensions) and 2 for each
            // of the other eight areas, 20 in all.
            Assert.Equal(1 + 3 + 2 * 8, pdf.NumberOfPages);
            Assert.Equal(1, pdf.AcroFields.GetFieldPositions("Text89")[0]);
            // A few fields from different areas show that each section landed in the one combined
            // file.
            FelderPruefen(pdf, new[] { "Text16_895=Nur Inland", "Text16_Faxuebersicht=Fax Buchhaltung", "Text27_810=810", "Name_990=Öffnungszeiten" });
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void Alle_Bereiche_der_Anlage_K1234_ohne_Fehlermeldung(bool neueApi)
        {
            // Jeder Dienst der Hauptanlage des Stand-ins bekommt seine Seite; ohne die, die RestoreTests löschen und neu anlegen.
            // Dazu Gruppe 731, mit "Gruppe erstellen" angelegt, ihr Timeout unverändert.
            var server = Testumgebung.Anmelden(neueApi);
            // The group's creation messages are discarded; only the documentation's messages are
            // asserted below.
            using (var d = new ZallaVan.Module.Gruppe.Gruppenerstellen())
            {
                Testumgebung.Feld<TextBox>(d, "textBox1").Text = "Kundendienst";
                Testumgebung.Feld<TextBox>(d, "textBox2").Text = "731";
                Testumgebung.MitMeldungen(() => Testumgebung.Klick(d, "button2_Click"));
            }
            List<string> meldungen;
            PdfReader pdf;
            // The sign-in is passed as anmelden, so Erstellen documents K1234 under the chosen API
            // instead of K4711; group 731 is deleted even if the build throws.
            try { meldungen = Erstellen(out pdf, doku => Testumgebung.Klick(doku, "button1_Click"), () => Testumgebung.Anmelden(neueApi)); }
            finally { server.Delete("/api/customers/K1234/targets/group-services/731"); }

            Assert.Equal(new[] { "Die Dokumentation wurde erfolgreich erstellt." }, meldungen);
            // Text25_731= requires the field to exist with an empty value, since FelderPruefen
            // compares against an empty string, not null.
            FelderPruefen(pdf, new[] { "Text18_700=Vertrieb", "Text18_701=Technik", "Text18_702=Backoffice", "Text18_731=Kundendienst", "Text25_731=",
                "Text23_800=Hotline", "Text23_802=Support",
                "Name_600=Support", "Name_601=Englisch", "Name_850=Englisch", "Name_866=Restore-Skill-2",
                "Name_900=Geschäftszeiten", "Name_902=Servicezeiten", "Name_910=Feiertage Zentrale", "TageVerweigert_910=24.12.2040\n31.12.2040",
                "Name_876=Restore-Sprachdialog-2", "Name_950=Hauptmenue",
                "Text1_150=Fax Buchhaltung", "Text1_886=Restore-Fax-2",
                "Text28_880=Teamrunde", "Text28_888=Restore-Konferenz-2" });
        }

        [Fact]
        public void Zeitsteuerungsseite_zeigt_nur_die_eigenen_Tage()
        {
            // Zweite Zeitsteuerung 991 mit eigenen Tagen neben 990
            var server = Anmelden();
            const string href = "/api/customers/K4711/targets/time-control-services/991";
            // The object of 990 is fetched, its named fields are overwritten below and the result
            // is set under 991's href, so 991 has 990's shape with its own values.
            var zweite = server.Get("/api/customers/K4711/targets/time-control-services/990");
            // The day lists are JSON arrays held in strings. The allowed date must pass through
            // unchanged. The denied list mixes a month-name date with an ISO date, and both must
            // come out as day.month.year.
            var werte = new Dictionary<string, string> { ["name"] = "Sonderzeiten", ["displayName"] = "Sonderzeiten", ["extensionNumber"] = "991",
                ["serviceNumber"] = "991", ["referralAllowed"] = "[\"Mar 3, 2031\"]", ["referralDenied"] = "[\"Apr 01, 2031\", \"2031-05-02\"]" };
            foreach (var feld in zweite["data"].Where(d => werte.ContainsKey((string)d["name"])))
                feld["value"] = werte[(string)feld["name"]];
            server.Set(href, zweite);
            try
            {
                Erstellen(out PdfReader pdf, "Zeitsteuerung");
                FelderPruefen(pdf, new[] { "TageErlaubt_990=Dec 27, 2030", "TageVerweigert_990=24.12.2030\n31.12.2030",
                    "TageErlaubt_991=Mar 3, 2031", "TageVerweigert_991=01.04.2031\n02.05.2031" });
            }
            finally { server.Delete(href); }
        }

        [Fact]
        public void Geraeteseite_mit_Fehler_haelt_das_Blaettern_nicht_auf()
        {
            // Über 100 Geräte, darunter Einträge ohne Typ/MAC im Pfad: jede Seite bricht ab, wird gemeldet, das Blättern geht weiter.
            var server = Anmelden();
            // 101 broken entries plus the seed device take the listing past 100. The offset is
            // expected to advance by 100 per page, from 0 to 100 to 200, and each page with a
            // failure yields one message, so the count is 2.
            var hrefs = Enumerable.Range(0, 101).Select(i => "/api/customers/K4711/devices/kaputt" + i).ToList();
            hrefs.ForEach(h => server.Set(h, new Newtonsoft.Json.Linq.JObject()));
            try
            {
                using (var doku = new Dokumentation())
                {
                    // geraete is called directly, without Erstellen, so no PDF is written and only
                    // its messages and paging state are checked.
                    Assert.Equal(2, Testumgebung.MitMeldungen(doku.geraete).Count);
                    Assert.Equal("200", doku.offset);
                }
            }
            finally
            {
                hrefs.ForEach(h => server.Delete(h));
            }
        }

        [Fact]
        public void Fehler_bei_einem_Geraet_wird_gemeldet_und_die_uebrigen_folgen()
        {
            // Ein Mobilteil ohne '-' in der ID vor dem Telefon und ein Eintrag ohne Typ/MAC im Pfad am Ende der Liste
            var server = Anmelden();
            const string mobilteil = "/api/customers/K4711/devices/handset/0004F2AAAA00", kaputt = "/api/customers/K4711/devices/kaputt";
            server.Set(mobilteil, Newtonsoft.Json.Linq.JObject.Parse("{data:[{name:'deviceId',value:'0004F2AAAA00'},{name:'deviceType',value:'Mobilteil'}," +
                "{name:'extension',value:'111'},{name:'site',value:'München'},{name:'deviceMasterCategory',value:'HANDSET'}],links:[]}"));
            server.Set(kaputt, new Newtonsoft.Json.Linq.JObject());
            try
            {
                var meldungen = Erstellen(out PdfReader pdf, "Geräte");

                // One message for each bad device, then the success message last; the phone that
                // follows them must still have its page filled.
                Assert.Equal(3, meldungen.Count);
                Assert.Equal("Die Dokumentation wurde erfolgreich erstellt.", meldungen[2]);
                FelderPruefen(pdf, new[] { "Engeraetetyp_0004F2AABB01=Poly VVX 450" });
            }
            finally { server.Delete(mobilteil); server.Delete(kaputt); }
        }

        [Fact]
        public void Fax_mit_Zeitzone_ohne_Punkt_haelt_die_uebrigen_nicht_auf()
        {
            // Fax 893 vor 895 mit der Zeitzone /api/time-zones/UTC
            var server = Anmelden();
            const string href = "/api/customers/K4711/targets/virtual-fax-extensions/893";
            var fax = server.Get("/api/customers/K4711/targets/virtual-fax-extensions/895");
            foreach (var feld in fax["data"].Where(d => (string)d["value"] == "895"))
                feld["value"] = "893";
            fax["links"].First(l => (string)l["rel"] == "timezone")["href"] = "/api/time-zones/UTC";
            server.Set(href, fax);
            try
            {
                var meldungen = Erstellen(out PdfReader pdf, "Faxe");

                Assert.Equal(new[] { "Die Dokumentation wurde erfolgreich erstellt." }, meldungen);
                // With no '.' in the zone path, both the region field and the city field get the
                // whole name, and fax 895 after it is still filled normally.
                FelderPruefen(pdf, new[] { "Text10_893=UTC", "Text11_893=UTC", "Text16_895=Nur Inland" });
            }
            finally { server.Delete(href); }
        }

        [Fact]
        public void Gruppe_ohne_Timeoutwerte_zeigt_nicht_die_der_vorigen()
        {
            // Gruppe 711 nach 710, ihr Timeout ohne Verzögerung und Ziel
            var server = Anmelden();
            const string href = "/api/customers/K4711/targets/group-services/711";
            var gruppe = server.Get("/api/customers/K4711/targets/group-services/710");
            foreach (var feld in gruppe["data"].Where(d => (string)d["value"] == "710"))
                feld["value"] = "711";
            server.Set(href, gruppe);
            // An empty timeout object: no timeoutDelay entry and no destination link.
            server.Set(href + "/timeout", Newtonsoft.Json.Linq.JObject.Parse("{data:[],links:[]}"));
            try
            {
                var meldungen = Erstellen(out PdfReader pdf, "Gruppen");

                Assert.Equal(new[] { "Die Dokumentation wurde erfolgreich erstellt." }, meldungen);
                // 710 keeps its own delay, while 711's timeout fields must stay empty instead of
                // repeating 710's.
                FelderPruefen(pdf, new[] { "Text25_710=25", "Text18_711=Vertrieb München", "Text25_711=", "Text24_711=" });
            }
            finally { server.Delete(href); }
        }

        [Fact]
        public void Ohne_Auswahl_entsteht_keine_Datei()
        {
            // "alle auswählen" und wieder "alle abwählen"
            var meldungen = Erstellen(out PdfReader pdf, doku => { Testumgebung.Klick(doku, "button1_Click"); Testumgebung.Klick(doku, "button1_Click"); });

            // With no area ticked, the form shows only this message and writes no file, so
            // Erstellen hands back a null reader.
            Assert.Equal(new[] { "Es wurde keine Kategorie ausgewählt." }, meldungen);
            Assert.Null(pdf);
        }
    }
}
