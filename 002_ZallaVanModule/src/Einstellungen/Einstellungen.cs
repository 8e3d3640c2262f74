/*
 * Settings dialog that, on load, fills three text boxes with the stored API key, secret key and
 * S/K number. On save it trims them, writes them back to the application settings, persists them
 * and closes. Saving is refused while the API key or secret key is blank; the S/K number may stay
 * empty.
 */
using System;
using System.Windows.Forms;

namespace ZallaVan.Module.Einstellungen
{
    public partial class Einstellungen : Form
    {
        public Einstellungen()
        {
            InitializeComponent();
        }

        private void Einstellungen_Load(object sender, EventArgs e)
        {
            textBox1.Text = Properties.Settings.Default.ApiKey;
            textBox2.Text = Properties.Settings.Default.SecretKey;
            textBox3.Text = Properties.Settings.Default.SKNummer;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            if (textBox1.Text.Trim() == "" || textBox2.Text.Trim() == "")
            {
                MessageBox.Show("Bitte API-Key und Secret-Key eingeben.", "Einstellungen unvollständig", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            Properties.Settings.Default.ApiKey = textBox1.Text.Trim();
            Properties.Settings.Default.SecretKey = textBox2.Text.Trim();
            Properties.Settings.Default.SKNummer = textBox3.Text.Trim();
            Properties.Settings.Default.Save();
            Close();
        }
    }
}
