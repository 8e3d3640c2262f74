using System;
using System.Collections.Generic;
using iText.Forms;

namespace ZallaVan.Module.Dokumentation
{
    public partial class Dokumentation
    {
        public string extensionNumber { get; set; }
        public string displayName { get; set; }
        public string login { get; set; }
        public string password { get; set; }
        public string server { get; set; }
        public string languagefax { get; set; }
        public string dialPrefixfax { get; set; }
        public string t30CalledSubscriberId { get; set; }
        public string email { get; set; }
        public string costCenter { get; set; }
        public string clirEnabled { get; set; }
        public string customTagline { get; set; }
        public string deleteAfterSent { get; set; }
        public string faxtyp { get; set; }
        public string faxname { get; set; }
        public string faxexte { get; set; }
        public string faxservicenumber { get; set; }
        public string faxservicecode { get; set; }
        public string timezonefax { get; set; }
        public string regionfax { get; set; }

        private void InitializeComponent() { throw new NotImplementedException("Issue 10: Dokumentation"); }
        public void le(string name, string wert, ref IDictionary<string, PdfFormField> felder) { throw new NotImplementedException("Issue 10: Dokumentation"); }
        public void mergeall() { throw new NotImplementedException("Issue 10: Dokumentation"); }
        public void pdferstellengeraete2() { throw new NotImplementedException("Issue 10: Dokumentation"); }
        public void timezoneauslesengeräte() { throw new NotImplementedException("Issue 10: Dokumentation"); }
        public void Customeroptions() { throw new NotImplementedException("Issue 10: Dokumentation"); }
        public void inboundzeit(string nr) { throw new NotImplementedException("Issue 10: Dokumentation"); }
        public void pdferstellenzeit(string nr) { throw new NotImplementedException("Issue 10: Dokumentation"); }
        public void Nebenstellenauslesen() { throw new NotImplementedException("Issue 11: Dokumentation"); }
        public void Skill() { throw new NotImplementedException("Issue 11: Dokumentation"); }
        public void wartefunktionskill() { throw new NotImplementedException("Issue 11: Dokumentation"); }
        public void sprach() { throw new NotImplementedException("Issue 11: Dokumentation"); }
        public void sprachendaten() { throw new NotImplementedException("Issue 11: Dokumentation"); }
    }
}
