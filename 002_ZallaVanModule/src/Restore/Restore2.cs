using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Font = System.Drawing.Font;

namespace ZallaVan.Module.Restore
{
    public partial class Restore2 : Form
    {
        /// <summary>
        /// Bereinigt einen Dateinamen für die Verwendung als Suchbegriff
        /// </summary>
        /// <param name="input">Der zu bereinigende Dateiname</param>
        private string BereinigeDateinameFuerSuche(string input)
        {
            // Null would throw at the first Replace, so null, empty and whitespace-only input all
            // return an empty string here.
            if (string.IsNullOrWhiteSpace(input))
                return "";
            
            // 1. Ungültige Zeichen entfernen
            char[] ungueltig = Path.GetInvalidFileNameChars();
            // Invalid characters become underscores before spaces do, so the collapse step merges
            // both kinds. For example, "a: b" becomes "a__b" and then "a_b".
            foreach (var c in ungueltig) 
                input = input.Replace(c, '_');
            
            // 2. Leerzeichen ersetzen
            input = input.Replace(" ", "_");
            
            // 3. Doppelte Unterstriche zusammenfassen
            while (input.Contains("__"))
                input = input.Replace("__", "_");
            
            // 4. führende/trailing Unterstriche entfernen
            return input.Trim('_');
        }
    }
}
