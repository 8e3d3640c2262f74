using System;
using System.IO;

namespace ZallaVan.Klaase
{
    // Fehlerprotokoll: eine datierte Zeile je Fehler in fehlerlog.txt neben dem Programm
    public static class log
    {
        public static void LogFehler(string bereich, string meldung, Exception ex)
        {
            string zeile = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " [" + bereich + "] " + meldung + ": " + ex?.Message + Environment.NewLine;
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fehlerlog.txt"), zeile);
        }
    }
}
