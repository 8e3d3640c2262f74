/*
 * Pages through a customer's announcements from the API, 100 per request, and collects each
 * entry's name, type and href into a list. URLerweiterung is overwritten before every fetch and
 * keeps the last page's path afterwards. Any exception ends the scan, and the entries gathered so
 * far are still returned.
 */
#nullable disable warnings

using System;
using System.Collections.Generic;

namespace ZallaVan.Module.Restore
{
    public partial class Restore2
    {
        private List<(string name, string typ, string href)> LadeBestehendeAnsagen()
        {
            var ergebnis = new List<(string name, string typ, string href)>();

            try
            {
                int offset = 0;
                const int pageSize = 100;

                while (true)
                {
                    URLerweiterung = $"/api/customers/{KundenAnlage}/announcements?_offset={offset}&_pagesize={pageSize}";
                    dynamic antwort = FetchDataFromApi<dynamic>();

                    if (antwort == null || antwort.items == null)
                        break;

                    foreach (var link in antwort.items)
                    {
                        // A missing href becomes an empty string, so the filter below drops that
                        // entry.
                        string href = link.href != null ? link.href.ToString() : "";
                        string name = "";
                        string typ = "";

                        if (link.data != null)
                        {
                            foreach (var feld in link.data)
                            {
                                if (feld.name == "name")
                                {
                                    // If several fields are named "name", the last one wins; a
                                    // null value becomes null and the filter rejects it.
                                    name = feld.value?.ToString();
                                }

                                if (feld.name == "type")
                                {
                                    typ = feld.value?.ToString();
                                }
                            }
                        }

                        if (!string.IsNullOrWhiteSpace(name) &&
                            !string.IsNullOrWhiteSpace(typ) &&
                            !string.IsNullOrWhiteSpace(href))
                        {
                            ergebnis.Add((name, typ, href));
                        }
                    }

                    // A short page marks the end: 250 announcements give pages of 100, 100 and 50,
                    // stopping after offset 200.
                    if (antwort.items.Count < pageSize)
                        break;

                    offset += pageSize;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("[FEHLER] Bestehende Ansagen lesen: " + ex.Message);
            }

            return ergebnis;
        }
    }
}
