using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace ZallaVan.Module.Restore
{
    public partial class Restore2
    {
        public Restore2()
        {
            InitializeComponent();
            InitializeProgressBar();
        }

        public string KundenAnlage = ZallaVan.Properties.Settings.Default.KundenAnlage;
        public string URLerweiterung = "";
        public string offset = "0";
        public string GesamtNebenstellen = "0";
        public string Tempordner = "";
        public string kategorie = "";
        public string alteanlage = "";
        public string anderanlage = "";
        public string schau = "";
        public string SprachdialogServiceCode = "";
        public string SprachdialogTarget = "";
        public List<(string Name, string Nummer)> AlleNebenstellen = new List<(string Name, string Nummer)>();
        public List<(string Name, string Nummer)> AlleGruppen = new List<(string Name, string Nummer)>();
        public List<(string Name, string Nummer)> Allewarteschlangen = new List<(string Name, string Nummer)>();
        public List<(string Name, string Nummer)> Allezeit = new List<(string Name, string Nummer)>();
        public List<(string Name, string Nummer)> Allewskills = new List<(string Name, string Nummer)>();
        public List<(string Name, string Nummer)> AlleFax = new List<(string Name, string Nummer)>();
        public List<(string Name, string Nummer)> AlleSprachdialoge = new List<(string Name, string Nummer)>();

        private string ApiGet(string resource) { throw new NotImplementedException("Issue 9: Restore"); }
        private void ApiPut(string resource, string json) { throw new NotImplementedException("Issue 9: Restore"); }
        private string ApiPost(string resource, string json) { throw new NotImplementedException("Issue 9: Restore"); }
        private void ApiDelete(string resource) { throw new NotImplementedException("Issue 9: Restore"); }
        private string ApiPfadErmitteln(string resource) { throw new NotImplementedException("Issue 9: Restore"); }
        private string HrefFuerAktiveApi(string href) { throw new NotImplementedException("Issue 9: Restore"); }
        private string ReplaceCustomerInHref(string href) { throw new NotImplementedException("Issue 9: Restore"); }
        private string MapRestoreHref(string href) { throw new NotImplementedException("Issue 9: Restore"); }
        private JObject BaueRestoreBody(JObject quelle, string[] felder) { throw new NotImplementedException("Issue 9: Restore"); }
        private string GetDataValue(JObject obj, string name) { throw new NotImplementedException("Issue 9: Restore"); }
        private bool ExistiertInAnlage(string nr, string name) { throw new NotImplementedException("Issue 9: Restore"); }
        private void nebenstelleloeschen(string nr) { throw new NotImplementedException("Issue 9: Restore"); }
        private void nebenstelleanlegen(string nr, string name) { throw new NotImplementedException("Issue 9: Restore"); }
        private void vertraegealt(string anlage, string bezeichnung) { throw new NotImplementedException("Issue 9: Restore"); }
        private void WiederherstellenAlleAnsagenVorab() { throw new NotImplementedException("Issue 9: Restore"); }
        private void WiederherstellenAusgewaehlteAnsagen() { throw new NotImplementedException("Issue 9: Restore"); }
        private void WiederherstellenDevices(string nr) { throw new NotImplementedException("Issue 9: Restore"); }
        private void WiederherstellenInboundTrunk(string alt, string targetHref, string typ) { throw new NotImplementedException("Issue 9: Restore"); }
        private void WiederherstellenCallForwardRules(string nr) { throw new NotImplementedException("Issue 9: Restore"); }
        private void WiederherstellenCallForwardLinks(string nr) { throw new NotImplementedException("Issue 9: Restore"); }
        private void WiederherstellenFunctionKeys(string nr) { throw new NotImplementedException("Issue 9: Restore"); }
        private string ExtractServiceNumberFromResponse(string antwort) { throw new NotImplementedException("Issue 9: Restore"); }
        private string SprachdialogAnlegenAusBackup(JObject backup, string name) { throw new NotImplementedException("Issue 9: Restore"); }
    }
}
