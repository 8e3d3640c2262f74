/*
 * Acts as the application's main window. It holds a dashboard of module buttons in panel1, a
 * status line in panel2, and a host area, panel3, in which each module form is shown as an
 * embedded child. On load it decrypts the stored license and uses its first segment to choose
 * between a customer-plant mode and a rights-driven mode, in which settings flags hide or show
 * each area group box. In the rights mode it then checks the API credentials and the SK number. It
 * also restores the window bounds from a small text file in AppData and writes them back when the
 * form closes, before asking the user to confirm exit.
 */
using Newtonsoft.Json.Linq;
using ZallaVan.Klaase;
using ZallaVan.Module.Ansagen;
using ZallaVan.Module.BFL;
using ZallaVan.Module.CallFlow;
using ZallaVan.Module.Einstellungen;
using ZallaVan.Module.Geraete;
using ZallaVan.Module.Gruppe;
using ZallaVan.Module.Nebenstellen;
using ZallaVan.Module.Dokumentation;
using ZallaVan.Module.Restore;
using ZallaVan.Module.Skills;
using ZallaVan.Module.Test;
using ZallaVan.Module.Warteschlange;
using ZallaVan.Module.Zeitsteuerung;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Windows.Forms;
using ZallaVan.Module.Audit;


namespace ZallaVan.Module.Hauptmenue
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Static handle to the form, assigned in the constructor so other code can reach the
        /// running main window. If several MainForm objects are created, it holds the most recently
        /// constructed one.
        /// </summary>
        public static MainForm instance;
        /// <summary>
        /// Window geometry file, stored as one line of the form "x;y;width;height;WindowState", for
        /// example "100;50;1200;800;Maximized". MainForm_Load reads it and MainForm_FormClosing
        /// writes it.
        /// </summary>
        string configPath = Path.Combine(
    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
    "Zallavan", "fensterpos.txt");

        /// <summary>
        /// Plaintext license produced by DecLizenzAnlage; MainForm_Load splits it on '-' to decide
        /// the operating mode.
        /// </summary>
        public string lizenzausgelesen { get; set; }
        public string kundenanlage { get; set; }
        /// <summary>
        /// Passphrase text that DecLizenzAnlage hashes with MD5 to derive the Triple DES key; it is
        /// used for nothing else here.
        /// </summary>
        String hash = "LICENSE_PASSPHRASE_PLACEHOLDER";
       /// <summary>
       /// Filled in MainForm_Load with the twelve area group boxes in designer order (Kunden
       /// through Ansagen).
       /// </summary>
       List<GroupBox> allModules;
        public MainForm()
        {
            // Builds the designer controls first, so that all fields exist before the static
            // instance is published.
            InitializeComponent();
            instance = this;
        }

        /// <summary>
        /// Stores the chosen plant number from kundenanlage in the settings and shows the dashboard
        /// and status panels again. This reverses the hiding done by button1_Click and by the S/C
        /// branch of MainForm_Load when they embed the customer-change form.
        /// </summary>
        public void KundenanlageUebernehmen()
        {
            Properties.Settings.Default.KundenAnlage = kundenanlage;
            panel1.Visible = true;
            panel2.Visible = true;
        }
        public void DecLizenzAnlage()
        {
            // Decrypts the Base64 license setting and stores the text in lizenzausgelesen. If the
            // setting is not valid Base64, Convert throws FormatException, and a wrong key or
            // corrupted data surfaces as a CryptographicException from TransformFinalBlock.
            // Neither is caught here, so either one escapes into MainForm_Load.
            byte[] encryptedBytes = Convert.FromBase64String(Properties.Settings.Default.Lizenz);
            using (MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider())
            {
                // MD5 yields 16 bytes, which Triple DES accepts as a two-key (K1, K2, K1) key, so
                // the same passphrase always produces the same key.
                byte[] key = md5.ComputeHash(Encoding.UTF8.GetBytes(hash));

                using (TripleDESCryptoServiceProvider tdes = new TripleDESCryptoServiceProvider())
                {
                    tdes.Key = key;
                    // ECB with PKCS7 means each 8-byte block is decrypted on its own and the
                    // trailing padding is stripped. The ciphertext length must therefore be a
                    // multiple of 8.
                    tdes.Mode = CipherMode.ECB;
                    tdes.Padding = PaddingMode.PKCS7;

                    using (ICryptoTransform decryptor = tdes.CreateDecryptor())
                    {
                        byte[] decryptedBytes = decryptor.TransformFinalBlock(encryptedBytes, 0, encryptedBytes.Length);

                        // The decrypted bytes are interpreted as UTF-8, which must match the
                        // encoding used when the license was created.
                        string decryptedText = Encoding.UTF8.GetString(decryptedBytes);
                        lizenzausgelesen = decryptedText;
                    }
                }
            }


        }

        /// <summary>
        /// Recursively restyles every control below parent. Buttons get the flat blue look, tab
        /// controls and labels get a 9pt Segoe UI font, and panels get a WhiteSmoke background.
        /// Recursion happens for any control with children, so nested group boxes and panels are
        /// covered too.
        /// </summary>
        private void ApplyFlatStyle(Control parent)
        {
            foreach (Control ctrl in parent.Controls)
            {
                if (ctrl is Button btn)
                {
                    btn.FlatStyle = FlatStyle.Flat;
                    btn.BackColor = Color.SteelBlue;
                    btn.ForeColor = Color.White;
                    btn.Font = new Font("Segoe UI", 9, FontStyle.Regular);
                    btn.FlatAppearance.BorderSize = 0;
                    btn.FlatAppearance.MouseOverBackColor = Color.LightSteelBlue;
                    btn.FlatAppearance.MouseDownBackColor = Color.DodgerBlue;
                }
                else if (ctrl is TabControl tabs)
                {
                    tabs.Font = new Font("Segoe UI", 9, FontStyle.Regular);
                }
                else if (ctrl is Panel pnl)
                {
                    pnl.BackColor = Color.WhiteSmoke;
                }
                else if (ctrl is Label lbl)
                {
                    lbl.Font = new Font("Segoe UI", 9, FontStyle.Regular);
                }

                // Rekursiv durchlaufen
                if (ctrl.HasChildren)
                    ApplyFlatStyle(ctrl);
            }
        }
        /// <summary>
        /// Startup sequence: apply theming, decrypt the license, configure visibility for the mode,
        /// check settings, and finally restore the window geometry. The license step must come
        /// before the visibility logic because it fills lizenzausgelesen.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            allModules = new List<GroupBox>()
{
                groupBox1, groupBox2, groupBox3, groupBox4,
                groupBox5, groupBox6, groupBox7, groupBox8,
                groupBox9, groupBox10, groupBox11, groupBox12
            };

            // Background, area header colours and icons come from UiStyle. The three boxes Backup,
            // Restore and Dokumentation all share the AreaBackup colour.
            this.BackColor = ZallaVan.Klaase.UiStyle.Background;

            // StatusStrip, MenuStrip etc.
            ZallaVan.Klaase.UiStyle.Apply(this);

            // GroupBoxen als Dashboards stylen
            ZallaVan.Klaase.UiStyle.ApplyAreaHeader(groupBox1, ZallaVan.Klaase.UiStyle.AreaKunden);
            ZallaVan.Klaase.UiStyle.ApplyAreaHeader(groupBox2, ZallaVan.Klaase.UiStyle.AreaNebenstellen);
            ZallaVan.Klaase.UiStyle.ApplyAreaHeader(groupBox3, ZallaVan.Klaase.UiStyle.AreaBLF);
            ZallaVan.Klaase.UiStyle.ApplyAreaHeader(groupBox4, ZallaVan.Klaase.UiStyle.AreaZeit);
            ZallaVan.Klaase.UiStyle.ApplyAreaHeader(groupBox5, ZallaVan.Klaase.UiStyle.AreaGruppen);
            ZallaVan.Klaase.UiStyle.ApplyAreaHeader(groupBox6, ZallaVan.Klaase.UiStyle.AreaWarteschlangen);
            ZallaVan.Klaase.UiStyle.ApplyAreaHeader(groupBox7, ZallaVan.Klaase.UiStyle.AreaSkills);
            ZallaVan.Klaase.UiStyle.ApplyAreaHeader(groupBox8, ZallaVan.Klaase.UiStyle.AreaBackup);
            ZallaVan.Klaase.UiStyle.ApplyAreaHeader(groupBox9, ZallaVan.Klaase.UiStyle.AreaBackup);
            ZallaVan.Klaase.UiStyle.ApplyAreaHeader(groupBox10, ZallaVan.Klaase.UiStyle.AreaBackup);
            ZallaVan.Klaase.UiStyle.ApplyAreaHeader(groupBox11, ZallaVan.Klaase.UiStyle.AreaGeraete);
            ZallaVan.Klaase.UiStyle.ApplyAreaHeader(groupBox12, ZallaVan.Klaase.UiStyle.AreaAnsagen);

            ZallaVan.Klaase.UiStyle.ApplyGroupBoxIcon(groupBox1, ZallaVan.Properties.Resources.kunden);
            ZallaVan.Klaase.UiStyle.ApplyGroupBoxIcon(groupBox2, ZallaVan.Properties.Resources.nebenstellen);
            ZallaVan.Klaase.UiStyle.ApplyGroupBoxIcon(groupBox3, ZallaVan.Properties.Resources.blf);
            ZallaVan.Klaase.UiStyle.ApplyGroupBoxIcon(groupBox4, ZallaVan.Properties.Resources.zeit);
            ZallaVan.Klaase.UiStyle.ApplyGroupBoxIcon(groupBox5, ZallaVan.Properties.Resources.gruppen);
            ZallaVan.Klaase.UiStyle.ApplyGroupBoxIcon(groupBox6, ZallaVan.Properties.Resources.warteschlangen);
            ZallaVan.Klaase.UiStyle.ApplyGroupBoxIcon(groupBox7, ZallaVan.Properties.Resources.skills);
            ZallaVan.Klaase.UiStyle.ApplyGroupBoxIcon(groupBox8, ZallaVan.Properties.Resources.backup);
            ZallaVan.Klaase.UiStyle.ApplyGroupBoxIcon(groupBox9, ZallaVan.Properties.Resources.restore);
            ZallaVan.Klaase.UiStyle.ApplyGroupBoxIcon(groupBox10, ZallaVan.Properties.Resources.dokumentation);
            ZallaVan.Klaase.UiStyle.ApplyGroupBoxIcon(groupBox11, ZallaVan.Properties.Resources.geraete);
            ZallaVan.Klaase.UiStyle.ApplyGroupBoxIcon(groupBox12, ZallaVan.Properties.Resources.ansagen);






            // Replaces the short caption set in InitializeComponent.
            this.Text = "Zallavan Ihre Administrationssoftware für NFON Anlagen";

            // An exception thrown while decrypting is not caught here, so Load stops before any
            // mode or visibility setup takes place.
            DecLizenzAnlage();
            // Split always returns at least one element, so index 0 exists even when the text has
            // no '-'. An empty license gives "" there and falls into the rights branch.
            string[] lizenzlesen = lizenzausgelesen.Split('-');
            // A first segment starting with "K" (for example "K1234-..." gives "K1234") is taken
            // directly as the plant number. This branch hides only the customer box and the S-User
            // menu; the rights flags and the API key check are skipped, so the other eleven boxes
            // keep their designer visibility.
            if (lizenzlesen[0].StartsWith("K"))
            {
                Properties.Settings.Default.KundenAnlage = lizenzlesen[0];
                groupBox1.Visible = false;
                sUserToolStripMenuItem.Visible = false;
            }
            else
            {
                // Each rights setting is compared case-insensitively with "true", so "True" or
                // "TRUE" shows the area and any other value hides it. A null setting would throw a
                // NullReferenceException at ToLower.
                if (Properties.Settings.Default.rechtekunden.ToLower()=="true")
                {
                    groupBox1.Visible = true;
                    
                }
                else
                {
                    groupBox1.Visible = false;
                }
                if (Properties.Settings.Default.rechtenebenstellen.ToLower() == "true")
                {
                    groupBox2.Visible = true;
                }
                else
                {
                    groupBox2.Visible = false;
                }
                if (Properties.Settings.Default.rechtebfl.ToLower() == "true")
                {
                    groupBox3.Visible = true;
                }
                else
                {
                    groupBox3.Visible = false;
                }
                if (Properties.Settings.Default.rechtezeitsteuerung.ToLower() == "true")
                {
                    groupBox4.Visible = true;
                }
                else
                {
                    groupBox4.Visible = false;
                }
                if (Properties.Settings.Default.rechtegruppen.ToLower() == "true")
                {
                    groupBox5.Visible = true;
                }
                else
                {
                    groupBox5.Visible = false;
                }
                if (Properties.Settings.Default.rechtewarteschlangen.ToLower() == "true")
                {
                    groupBox6.Visible = true;
                }
                else
                {
                    groupBox6.Visible = false;
                }
                if (Properties.Settings.Default.rechteskills.ToLower() == "true")
                {
                    groupBox7.Visible = true;
                }
                else
                {
                    groupBox7.Visible = false;
                }
                if (Properties.Settings.Default.rechtebackup.ToLower() == "true")
                {
                    groupBox8.Visible = true;
                }
                else
                {
                    groupBox8.Visible = false;
                }
                if (Properties.Settings.Default.rechterestore.ToLower() == "true")
                {
                    groupBox9.Visible = true;
                }
                else
                {
                    groupBox9.Visible = false;
                }
                // The settings right does not affect a group box; it enables or disables the
                // Einstellungen menu entry instead.
                if (Properties.Settings.Default.rechteeinstellungen.ToLower() == "true")
                {
                    einstellungenToolStripMenuItem1.Enabled = true;
                }
                else
                {
                    einstellungenToolStripMenuItem1.Enabled = false;
                }
                if (Properties.Settings.Default.rechtedokumentation.ToLower() == "true")
                {
                    groupBox10.Visible = true;
                }
                else
                {
                    groupBox10.Visible = false;
                }
                if (Properties.Settings.Default.rechtegeraete.ToLower() == "true")
                {
                    groupBox11.Visible = true;
                }
                else
                {
                    groupBox11.Visible = false;
                }
                if (Properties.Settings.Default.rechteansagen.ToLower() == "true")
                {
                    groupBox12.Visible = true;
                }
                else
                {
                    groupBox12.Visible = false;
                }
                // If either credential is empty, the settings dialog opens modally. The SK number
                // check below is then skipped for this load.
                if (Properties.Settings.Default.ApiKey == ""|| Properties.Settings.Default.SecretKey == "")
                {
                    MessageBox.Show("Es fehlen noch die Einstellungen. Bitte füllen Sie die Einstellungen aus.","Einstellungen fehlen");
                    Einstellungen.Einstellungen einstellungen = new Einstellungen.Einstellungen();
                    einstellungen.ShowDialog();
                }
                else
                {
                    // SK numbers beginning with "S" or "C" get the S-User menu and open straight
                    // into the customer-selection form, with the dashboard hidden until
                    // KundenanlageUebernehmen shows it again. Any other SK number is used directly
                    // as the current plant number.
                    if (Properties.Settings.Default.SKNummer.StartsWith("S") || Properties.Settings.Default.SKNummer.StartsWith("C"))
                    {
                        sUserToolStripMenuItem.Visible = true;
                        Kundenaendern ks = new Kundenaendern();
                        panel1.Visible = false;
                        panel2.Visible = false;
                        panel3.Controls.Clear();
                        // A Form must have TopLevel set to false before it can be added to another
                        // control's Controls collection; otherwise WinForms rejects the add.
                        ks.TopLevel = false;
                        panel3.Controls.Add(ks);
                        ks.Enabled = true;
                        ks.Show();

                    }
                    else
                    {
                        sUserToolStripMenuItem.Visible = false;
                        Properties.Settings.Default.KundenAnlage = Properties.Settings.Default.SKNummer;
                       

                    }


                }
            }
            // Geometry restore runs last and inside its own try block, so a missing, unreadable or
            // malformed file never affects the license and rights setup. Only a five-field line
            // whose first four fields parse as integers is applied.
            try
            {
                if (File.Exists(configPath))
                {
                    var data = File.ReadAllText(configPath).Split(';');
                    if (data.Length == 5 &&
                        int.TryParse(data[0], out int x) &&
                        int.TryParse(data[1], out int y) &&
                        int.TryParse(data[2], out int w) &&
                        int.TryParse(data[3], out int h))
                    {
                        // Manual start position keeps the restored Bounds from being replaced by
                        // the designer's CenterParent placement.
                        this.StartPosition = FormStartPosition.Manual;
                        this.Bounds = new Rectangle(x, y, w, h);

                        // Enum.TryParse accepts the names written by FormClosing ("Normal",
                        // "Maximized", "Minimized"). If the parse fails, the designer default of
                        // Maximized stays in place.
                        if (Enum.TryParse(data[4], out FormWindowState state))
                        {
                            this.WindowState = state;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fehler beim Wiederherstellen der Fensterposition: " + ex.Message);
            }


        }
        /// <summary>
        /// Public close request. It goes through Close, so MainForm_FormClosing still saves the
        /// geometry and asks for confirmation.
        /// </summary>
        public void Beenden()
        {
            Close();
        }
        /// <summary>
        /// Status line text built from the current plant number and plant name in the settings, for
        /// example "Sie befinden sich in der Anlage K1234 Muster".
        /// </summary>
        public void labeltext()
        {
            label1.Text = "Sie befinden sich in der Anlage "+ Properties.Settings.Default.KundenAnlage+" "+Properties.Settings.Default.Kundenanlagennamen;
        }

        private void beendenToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Embeds the customer-change form in panel3 and hides the dashboard and status panels,
        /// leaving only that form visible until KundenanlageUebernehmen restores them.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            Einstellungen.Kundenaendern kundenaendern = new Einstellungen.Kundenaendern();
            panel1.Visible = false;
            panel2.Visible = false;
            panel3.Controls.Clear();
            kundenaendern.TopLevel = false;
            panel3.Controls.Add(kundenaendern);
            kundenaendern.Show();
        }

        /// <summary>
        /// Module buttons follow a common pattern: create a new form, remove whatever module panel3
        /// currently hosts, make the form a non-top-level child, add it, and show it. Each click
        /// creates a new instance.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            NebenstellenEinstellungen nebenstellenEinstellungen = new NebenstellenEinstellungen();
            panel3.Controls.Clear();
            nebenstellenEinstellungen.TopLevel = false;
            panel3.Controls.Add(nebenstellenEinstellungen);
            nebenstellenEinstellungen.Show();
        }

        /// <summary>
        /// Runs after the form has already closed, and shows the exit question a second time. Yes
        /// calls Start.instance.beenden(); No does nothing, because closing can no longer be
        /// cancelled at this point.
        /// </summary>
        private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            if (MessageBox.Show("Möchten Sie das Programm beenden?",
                                "Programm schließen",
                                MessageBoxButtons.YesNo,
                                MessageBoxIcon.Question) == DialogResult.Yes)
            {
                Start.instance.beenden();


            }
            else
            {
            }
            
            
        }

        /// <summary>
        /// Saves the geometry before asking for confirmation, so the file is written even when the
        /// user then cancels. Answering No sets e.Cancel and the window stays open.
        /// </summary>
        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                string dir = Path.GetDirectoryName(configPath);
                if (!Directory.Exists(dir)) Directory.CreateDirectory(dir);
        
                string state = this.WindowState.ToString();
                // When maximized or minimized, RestoreBounds supplies the normal-state rectangle.
                // The saved size is therefore what the window returns to, while the state field
                // preserves the maximized or minimized state.
                Rectangle bounds = (this.WindowState == FormWindowState.Normal) ? this.Bounds : this.RestoreBounds;
                string data = $"{bounds.X};{bounds.Y};{bounds.Width};{bounds.Height};{state}";
                File.WriteAllText(configPath, data);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Fehler beim Speichern der Fensterposition: " + ex.Message);
            }
            if (MessageBox.Show("Möchten Sie das Programm beenden?",
                               "Programm schließen",
                               MessageBoxButtons.YesNo,
                               MessageBoxIcon.Question) == DialogResult.Yes)
            {

                Start.instance.beenden();
            }
            else
            {
                e.Cancel = true;
            }


        }

        private void button19_Click(object sender, EventArgs e)
        {
            NebenstellenOhneGeraet nebenstellenOhneGeraet = new NebenstellenOhneGeraet();
            panel3.Controls.Clear();
            nebenstellenOhneGeraet.TopLevel = false;
            panel3.Controls.Add(nebenstellenOhneGeraet);
            nebenstellenOhneGeraet.Show();
        }

        private void button3_Click(object sender, EventArgs e)
        {
            aendern aendern = new aendern();
            panel3.Controls.Clear();
            aendern.TopLevel = false;
            panel3.Controls.Add(aendern);
            aendern.Show();
        }

        private void button4_Click(object sender, EventArgs e)
        {
            kopieren kopieren = new kopieren();
            panel3.Controls.Clear();
            kopieren.TopLevel = false;
            panel3.Controls.Add(kopieren);
            kopieren.Show();
        }

        private void button21_Click(object sender, EventArgs e)
        {
            Dokumentation.Dokumentation dokumentation = new Dokumentation.Dokumentation();
            panel3.Controls.Clear();
            dokumentation.TopLevel = false;
            panel3.Controls.Add(dokumentation);
            dokumentation.Show();
        }

        private void button20_Click(object sender, EventArgs e)
        {
            test2 test2 = new test2();
            test2.Show();
        }

        private void button5_Click(object sender, EventArgs e)
        {
            feiertage feiertage = new feiertage();
            panel3.Controls.Clear();
            feiertage.TopLevel = false;
            panel3.Controls.Add(feiertage);
            feiertage.Show();
        }

        private void button16_Click(object sender, EventArgs e)
        {
            Module.Backup.Backup backup = new Module.Backup.Backup();
            panel3.Controls.Clear();
            backup.TopLevel = false;
            panel3.Controls.Add(backup);
            backup.Show();
        }

        private void button11_Click(object sender, EventArgs e)
        {
            update update = new update();
            panel3.Controls.Clear();
            update.TopLevel = false;
            panel3.Controls.Add(update);
            update.Show();
        }

        /// <summary>
        /// The menu entries open their dialogs modally with ShowDialog, so the main window is
        /// blocked until they close and panel3 stays unchanged.
        /// </summary>
        private void rechteToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            RechteVerwaltung rechteVerwaltung = new RechteVerwaltung();
            rechteVerwaltung.ShowDialog();
        }

        private void aPIKeyToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            Einstellungen.Einstellungen einstellungen = new Einstellungen.Einstellungen();
            einstellungen.ShowDialog();
        }

        private void userToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            UserVerwaltung userVerwaltung = new UserVerwaltung();
            userVerwaltung.ShowDialog();
        }

        private void button17_Click(object sender, EventArgs e)
        {
            test2 test2 = new test2();
            test2.ShowDialog();
        }

        private void button10_Click(object sender, EventArgs e)
        {
            Gruppen gruppen = new Gruppen();
            panel3.Controls.Clear();
            gruppen.TopLevel = false;
            panel3.Controls.Add(gruppen);
            gruppen.Show();
        }

        private void button7_Click(object sender, EventArgs e)
        {
            NebenstellenTemplate nebenstellenTemplate = new NebenstellenTemplate();
            panel3.Controls.Clear();
            nebenstellenTemplate.TopLevel = false;
            panel3.Controls.Add(nebenstellenTemplate);
            nebenstellenTemplate.Show();
        }

        private void button12_Click(object sender, EventArgs e)
        {
            Warteschlange.Warteschlange warteschlange = new Warteschlange.Warteschlange();
            panel3.Controls.Clear();
            warteschlange.TopLevel = false;
            panel3.Controls.Add(warteschlange);
            warteschlange.Show();
        }

        private void button8_Click(object sender, EventArgs e)
        {
            ansagenerstellen ansagenerstellen = new ansagenerstellen();
            panel3.Controls.Clear();
            ansagenerstellen.TopLevel = false;
            panel3.Controls.Add(ansagenerstellen);
            ansagenerstellen.Show();
        }

        private void button6_Click(object sender, EventArgs e)
        {
            manuell manuell = new manuell();
            panel3.Controls.Clear();
            manuell.TopLevel = false;
            panel3.Controls.Add(manuell);
            manuell.Show();
        }

        private void button18_Click(object sender, EventArgs e)
        {
            restore restore = new restore();
            panel3.Controls.Clear();
            restore.TopLevel = false;
            panel3.Controls.Add(restore);
            restore.Show();
       
        }

        private void button9_Click(object sender, EventArgs e)
        {
            test test = new test();
            test.ShowDialog();
        }


        private void sUserToolStripMenuItem_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Evaluation view reachable only through the S-User menu, which MainForm_Load makes
        /// visible only for SK numbers starting with "S" or "C".
        /// </summary>
        private void auswertungToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Module.AuswertungenSUSER.auswertung auswertung = new Module.AuswertungenSUSER.auswertung();
            panel3.Controls.Clear();
            auswertung.TopLevel = false;
            panel3.Controls.Add(auswertung);
            auswertung.Show();
        }

        private void button13_Click(object sender, EventArgs e)
        {
            Zeitsteuerung_kopieren zeitsteuerung_kopieren = new Zeitsteuerung_kopieren();
            panel3.Controls.Clear();
            zeitsteuerung_kopieren.TopLevel = false;
            // Removing the border strips the title bar and frame, so the embedded form appears as
            // plain content inside panel3.
            zeitsteuerung_kopieren.FormBorderStyle=FormBorderStyle.None;
            panel3.Controls.Add(zeitsteuerung_kopieren);
            zeitsteuerung_kopieren.Show();
        }

        private void button14_Click(object sender, EventArgs e)
        {
            skills skills = new skills();
            panel3.Controls.Clear();
            skills.TopLevel = false;
            skills.FormBorderStyle = FormBorderStyle.None;
            panel3.Controls.Add(skills);
            skills.Show();
        }

        private void button15_Click(object sender, EventArgs e)
        {
            Restore2 restore2 = new Restore2();
            panel3.Controls.Clear();
            restore2.TopLevel = false;
            restore2.FormBorderStyle = FormBorderStyle.None;
            panel3.Controls.Add(restore2);
            restore2.Show();
        }

        private void button17_Click_1(object sender, EventArgs e)
        {
            externedatei externeDatei = new externedatei();
            panel3.Controls.Clear();
            externeDatei.TopLevel = false;
            externeDatei.FormBorderStyle = FormBorderStyle.None;
            panel3.Controls.Add(externeDatei);
            externeDatei.Show();
        }

        private void button20_Click_1(object sender, EventArgs e)
        {
            Whitlistening whitlistening = new Whitlistening();
            panel3.Controls.Clear();
            whitlistening.TopLevel = false;
            whitlistening.FormBorderStyle = FormBorderStyle.None;
            panel3.Controls.Add(whitlistening);
            whitlistening.Show();
        }

        private void panel3_Paint(object sender, PaintEventArgs e)
        {

        }

        private void einstellungenToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ZallaVan.Module.Einstellungen.Einstellungengesamt einstellungengesamt = new Module.Einstellungen.Einstellungengesamt();
            einstellungengesamt.ShowDialog();
        }

        private void handbuchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The manual is expected next to the executable.
            string root = Application.StartupPath; // z.B. ...\bin\Debug\
            string path = Path.Combine(root, "handbuch.pdf");

            if (File.Exists(path))
            {
                // UseShellExecute lets the operating system open the PDF with its associated
                // viewer instead of starting the file as a program.
                System.Diagnostics.Process.Start(new ProcessStartInfo
                {
                    FileName = path,
                    UseShellExecute = true
                });
            }
            else
            {
                // The message includes the full path that was searched, which shows where the file
                // has to be placed.
                MessageBox.Show("Handbuch nicht gefunden:\n" + path,
                                "Fehler", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void button22_Click(object sender, EventArgs e)
        {
            ZallaVan.Module.CallFlow.CallflowForm callflow = new CallFlow.CallflowForm();
            panel3.Controls.Clear();
            callflow.TopLevel = false;
            callflow.FormBorderStyle = FormBorderStyle.None;
            // Fill docking makes the call-flow view resize with panel3; the other embedded modules
            // keep their own size.
            callflow.Dock = DockStyle.Fill;      // sicher füllen
            panel3.Controls.Add(callflow);
            callflow.Show();

        }

        private void button9_Click_1(object sender, EventArgs e)
        {
            Auditlog auditlog = new Auditlog();
            panel3.Controls.Clear();
            auditlog.TopLevel = false;
            panel3.Controls.Add(auditlog);
            auditlog.Show();
        }
        /// <summary>
        /// Called from InitializeComponent while the controls are being built, so the button's
        /// style is set before it is placed into its group box. Top docking stacks a group box's
        /// buttons vertically across its full width. UseVisualStyleBackColor is false so that the
        /// SteelBlue back colour is actually drawn.
        /// </summary>
        private Button CreateModernButton(string text)
        {
            var btn = new Button();
            btn.Dock = DockStyle.Top;
            btn.Height = 27;
            btn.Margin = new Padding(2);
            btn.Text = text;

            btn.FlatStyle = FlatStyle.Flat;
            btn.BackColor = Color.SteelBlue;
            btn.ForeColor = Color.White;
            btn.Font = new Font("Segoe UI", 8f, FontStyle.Regular);
            btn.TextAlign = ContentAlignment.MiddleCenter;
            btn.UseVisualStyleBackColor = false;

            btn.FlatAppearance.BorderSize = 0;
            // Hover gives a lighter blue and pressing gives a darker blue than the SteelBlue base.
            btn.FlatAppearance.MouseOverBackColor = Color.FromArgb(90, 150, 200);
            btn.FlatAppearance.MouseDownBackColor = Color.FromArgb(50, 105, 160);

            return btn;
        }
        /// <summary>
        /// Gives each area group box a fixed 135 by 135 pixel tile with a bold 8.5pt title. The
        /// 20-pixel top padding leaves room for the caption so that buttons docked to the top start
        /// below it.
        /// </summary>
        private void SetupGroup(GroupBox group, string title)
        {
            group.Width = 135;
            group.Height = 135;
            group.Padding = new Padding(5, 20, 5, 5);
            group.Margin = new Padding(3);
            group.BackColor = Color.White;
            group.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
            group.ForeColor = Color.FromArgb(45, 45, 45);
            group.Text = title;

            // Group boxes only contain other controls, so they are kept out of the keyboard tab
            // order.
            group.TabStop = false;
        }

    }
}
