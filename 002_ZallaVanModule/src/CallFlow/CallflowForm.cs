using System;
using System.Linq;
using System.Windows.Forms;
using ZallaVan.Properties;

namespace ZallaVan.Module.CallFlow
{
    public partial class CallflowForm : Form
    {
        public CallflowForm()
        {
            InitializeComponent();
        }

        private async void button1_Click(object sender, EventArgs e)
        {
            button1.Enabled = false;
            treeView1.Nodes.Clear();
            listBox1.Items.Clear();
            bool fertig = false;

            try
            {
                var progress = new Progress<CallflowProgressInfo>(p =>
                {
                    // Meldungen des Builders kommen verzögert an und dürfen den Endstand nicht überschreiben.
                    if (fertig) return;
                    progressBar1.Value = p.Percent;
                    label1.Text = p.Message;
                });

                var api = new NfonApiClient(Settings.Default.ApiKey, Settings.Default.SecretKey);
                var result = await new NfonCallflowBuilder(api, Settings.Default.KundenAnlage, progress).BuildAsync();

                // Jede Rufnummer ist eine Wurzel; darunter hängt jedes Ziel an seiner Quelle.
                foreach (var node in result.Nodes.Where(n => n.Type == CallflowNodeType.InboundNumber))
                {
                    treeView1.Nodes.Add(KnotenErstellen(result, node, ""));
                }

                foreach (var warnung in result.Warnings)
                {
                    listBox1.Items.Add(warnung);
                }

                progressBar1.Value = 100;
                label1.Text = "Fertig: " + result.Nodes.Count + " Knoten, " + result.Warnings.Count + " Warnungen";
            }
            catch (Exception ex)
            {
                label1.Text = "Fehler";
                MessageBox.Show("Fehler beim Laden des Callflows:" + Environment.NewLine + Environment.NewLine + ex.Message, "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            finally
            {
                fertig = true;
                button1.Enabled = true;
            }
        }

        private TreeNode KnotenErstellen(CallflowResult result, CallflowNode node, string label)
        {
            var text = string.IsNullOrWhiteSpace(label) ? node.Title : label + ": " + node.Title;
            var treeNode = new TreeNode(string.IsNullOrWhiteSpace(node.Subtitle) ? text : text + " (" + node.Subtitle.Replace("\r\n", ", ") + ")");

            foreach (var edge in result.Edges.Where(x => x.FromId == node.Id))
            {
                var ziel = result.Nodes.FirstOrDefault(x => x.Id == edge.ToId);
                if (ziel != null)
                    treeNode.Nodes.Add(KnotenErstellen(result, ziel, edge.Label));
            }

            return treeNode;
        }
    }
}
