/*
 * Runs MainForm's call-flow view against the stub server twice, once per API variant, and checks
 * the tree it builds. Before the form opens, two call forwards are put on the server. One leads
 * from extension 103 to group service 799, whose members request the test expects to fail with
 * 404. The other sends 103 back to 100. After the start click, the test keeps the message loop
 * running until the start button is enabled again. It then checks node texts at any depth, the
 * status label and the warning list, and expects no message box at all.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using Xunit;
using ZallaVan.Module.CallFlow;
using ZallaVan.Module.Hauptmenue;

namespace ZallaVan.Tests
{
    public class CallflowTests
    {
        /// <summary>
        /// Flattens the tree in pre-order, each node's text before those of its children, so
        /// Assert.Contains finds a node at any depth.
        /// </summary>
        static IEnumerable<string> Texte(TreeNodeCollection knoten) => knoten.Cast<TreeNode>().SelectMany(k => new[] { k.Text }.Concat(Texte(k.Nodes)));

        [Fact]
        public void Callflow_zeigt_Ziele_der_Rufnummern_und_404_als_Warnung()
        {
            const string umleitung = "/api/customers/K1234/targets/phone-extensions/103/call-forwards/1";
            // 100 leitet bei besetzt auf 103, 103 immer zurück auf 100: eine Schleife
            const string zurueck = "/api/customers/K1234/targets/phone-extensions/103/call-forwards/2";
            // false is the old API and true the new one; each pass signs in afresh, and the
            // finally block removes both forwards so the next pass and other tests see the seed
            // again.
            foreach (bool neu in new[] { false, true })
            {
                var server = Testumgebung.Anmelden(neu);
                // This forward has type UNAVAILABLE and points at group service 799; the next one
                // has type ALWAYS and points back at 100.
                server.Set(umleitung, JObject.Parse("{links:[{rel:'destination',href:'/api/customers/K1234/targets/group-services/799'}],data:[{name:'type',value:'UNAVAILABLE'}]}"));
                server.Set(zurueck, JObject.Parse("{links:[{rel:'destination',href:'/api/customers/K1234/targets/phone-extensions/100'}],data:[{name:'type',value:'ALWAYS'}]}"));
                try
                {
                    using (var main = new MainForm())
                    {
                        Testumgebung.Klick(main, "button22_Click");
                        // The call-flow view is taken as the first control in panel3 after
                        // button22_Click; the cast throws if a different view sits there.
                        var cf = (CallflowForm)Testumgebung.Feld<Panel>(main, "panel3").Controls[0];
                        var knopf = Testumgebung.Feld<Button>(cf, "button1");
                        Assert.Empty(Testumgebung.MitMeldungen(() =>
                        {
                            Testumgebung.Klick(cf, "button1_Click");
                            var uhr = Stopwatch.StartNew();
                            // The run counts as finished once button1 is enabled again; DoEvents
                            // lets the form process that change, and after 30 seconds the wait
                            // ends so the assertions below fail instead of the test hanging.
                            while (!knopf.Enabled && uhr.Elapsed.TotalSeconds < 30) { Application.DoEvents(); Thread.Sleep(10); }
                        }));
                        var baum = Testumgebung.Feld<TreeView>(cf, "treeView1").Nodes;
                        var texte = Texte(baum).ToList();
                        // Every expected text must appear somewhere in the tree; the ALWAYS entry
                        // is the forward from 103 that leads back to 100.
                        foreach (string t in new[] { "100 (Amtsleitung: +49 30 123456 100)", "Empfang (Nebenstelle 100)", "BUSY: Lager (Nebenstelle 103, Ziel über: BUSY)", "Voicemail: Voicemail 100 (Mailbox)", "Mitglied: Max Mustermann (Nebenstelle 101)", "ALWAYS: Empfang (Nebenstelle 100, Ziel über: ALWAYS)" })
                            Assert.Contains(t, texte);
                        // Vertrieb is searched among second-level nodes only, and its timeout
                        // target must be one of its direct children.
                        var vertrieb = baum.Cast<TreeNode>().SelectMany(k => k.Nodes.Cast<TreeNode>()).First(k => k.Text.StartsWith("Vertrieb ("));
                        Assert.Contains("Timeout: Empfang (Nebenstelle 100, Ziel über: Timeout)", vertrieb.Nodes.Cast<TreeNode>().Select(k => k.Text));
                        Assert.StartsWith("Fertig: ", Testumgebung.Feld<Label>(cf, "label1").Text);
                        // The failed members request must be listed as a warning naming both the
                        // path and the status code.
                        Assert.Contains(Testumgebung.Feld<ListBox>(cf, "listBox1").Items.Cast<string>(), w => w.Contains("group-services/799/members") && w.Contains("404"));
                    }
                }
                finally { server.Delete(umleitung); server.Delete(zurueck); }
            }
        }
    }
}
