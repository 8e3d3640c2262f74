namespace ZallaVan.Module.Hauptmenue
{
    partial class MainForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel2 = new System.Windows.Forms.Panel();
            this.panel3 = new System.Windows.Forms.Panel();
            this.statusStrip1 = new System.Windows.Forms.StatusStrip();
            this.label1 = new System.Windows.Forms.Label();
            this.menuStrip3 = new System.Windows.Forms.MenuStrip();
            this.dateiToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.beendenToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.bearbeitenToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.einstellungenToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.aPIKeyToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.rechteToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.userToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.hilfeToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.überDieseSoftwareToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.handbuchToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.sUserToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.auswertungToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.groupBox8 = new System.Windows.Forms.GroupBox();
            this.groupBox9 = new System.Windows.Forms.GroupBox();
            this.groupBox10 = new System.Windows.Forms.GroupBox();
            this.groupBox11 = new System.Windows.Forms.GroupBox();
            this.groupBox12 = new System.Windows.Forms.GroupBox();
            this.button1 = CreateModernButton("Kunden ändern");
            this.button2 = CreateModernButton("auslesen");
            this.button19 = CreateModernButton("ohne Geräte");
            this.button7 = CreateModernButton("Import");
            this.button3 = CreateModernButton("ändern");
            this.button4 = CreateModernButton("kopieren");
            this.button6 = CreateModernButton("Manuell");
            this.button5 = CreateModernButton("Feiertage");
            this.button13 = CreateModernButton("Kop. / Bear. / Neu");
            this.button10 = CreateModernButton("Verwalten");
            this.button12 = CreateModernButton("ändern");
            this.button14 = CreateModernButton("ändern");
            this.button16 = CreateModernButton("erstellen");
            this.button15 = CreateModernButton("Wiederherstellen");
            this.button21 = CreateModernButton("erstellen");
            this.button9 = CreateModernButton("AuditLogs");
            this.button22 = CreateModernButton("Callflow");
            this.button11 = CreateModernButton("Update");
            this.button20 = CreateModernButton("Whitelist");
            this.button8 = CreateModernButton("erstellen");
            this.button17 = CreateModernButton("Externe Datei");
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.menuStrip3.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip3
            // 
            this.menuStrip3.BackColor = System.Drawing.Color.White;
            this.menuStrip3.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.dateiToolStripMenuItem1,
            this.bearbeitenToolStripMenuItem1,
            this.hilfeToolStripMenuItem1,
            this.sUserToolStripMenuItem});
            this.menuStrip3.Location = new System.Drawing.Point(0, 0);
            this.menuStrip3.Name = "menuStrip3";
            this.menuStrip3.Size = new System.Drawing.Size(1750, 24);
            this.menuStrip3.TabIndex = 0;
            // 
            // dateiToolStripMenuItem1
            // 
            this.dateiToolStripMenuItem1.Text = "Datei";
            this.dateiToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.beendenToolStripMenuItem1});
            // 
            // beendenToolStripMenuItem1
            // 
            this.beendenToolStripMenuItem1.Text = "Beenden";
            this.beendenToolStripMenuItem1.Click += new System.EventHandler(this.beendenToolStripMenuItem1_Click);
            // 
            // bearbeitenToolStripMenuItem1
            // 
            this.bearbeitenToolStripMenuItem1.Text = "Bearbeiten";
            this.bearbeitenToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.einstellungenToolStripMenuItem1,
            this.aPIKeyToolStripMenuItem1,
            this.rechteToolStripMenuItem1,
            this.userToolStripMenuItem1});
            // 
            // einstellungenToolStripMenuItem1
            // 
            this.einstellungenToolStripMenuItem1.Text = "Einstellungen";
            this.einstellungenToolStripMenuItem1.Click += new System.EventHandler(this.einstellungenToolStripMenuItem1_Click);
            // 
            // aPIKeyToolStripMenuItem1
            // 
            this.aPIKeyToolStripMenuItem1.Text = "API-Key";
            this.aPIKeyToolStripMenuItem1.Click += new System.EventHandler(this.aPIKeyToolStripMenuItem1_Click);
            // 
            // rechteToolStripMenuItem1
            // 
            this.rechteToolStripMenuItem1.Text = "Rechte";
            this.rechteToolStripMenuItem1.Click += new System.EventHandler(this.rechteToolStripMenuItem1_Click);
            // 
            // userToolStripMenuItem1
            // 
            this.userToolStripMenuItem1.Text = "User";
            this.userToolStripMenuItem1.Click += new System.EventHandler(this.userToolStripMenuItem1_Click);
            // 
            // hilfeToolStripMenuItem1
            // 
            this.hilfeToolStripMenuItem1.Text = "Hilfe";
            this.hilfeToolStripMenuItem1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.überDieseSoftwareToolStripMenuItem1,
            this.handbuchToolStripMenuItem});
            // 
            // überDieseSoftwareToolStripMenuItem1
            // 
            this.überDieseSoftwareToolStripMenuItem1.Text = "Über diese Software";
            // 
            // handbuchToolStripMenuItem
            // 
            this.handbuchToolStripMenuItem.Text = "Handbuch";
            this.handbuchToolStripMenuItem.Click += new System.EventHandler(this.handbuchToolStripMenuItem_Click);
            // 
            // sUserToolStripMenuItem
            // 
            this.sUserToolStripMenuItem.Text = "S-User";
            this.sUserToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.auswertungToolStripMenuItem});
            this.sUserToolStripMenuItem.Click += new System.EventHandler(this.sUserToolStripMenuItem_Click);
            // 
            // auswertungToolStripMenuItem
            // 
            this.auswertungToolStripMenuItem.Text = "Auswertung";
            this.auswertungToolStripMenuItem.Click += new System.EventHandler(this.auswertungToolStripMenuItem_Click);
            // 
            // panel1
            // 
            this.panel1.AutoScroll = true;
            this.panel1.AutoScrollMinSize = new System.Drawing.Size(1750, 0);
            this.panel1.BackColor = System.Drawing.Color.FromArgb(245, 247, 250);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Height = 175;
            this.panel1.Controls.Add(this.groupBox12);
            this.panel1.Controls.Add(this.groupBox11);
            this.panel1.Controls.Add(this.groupBox10);
            this.panel1.Controls.Add(this.groupBox9);
            this.panel1.Controls.Add(this.groupBox8);
            this.panel1.Controls.Add(this.groupBox7);
            this.panel1.Controls.Add(this.groupBox6);
            this.panel1.Controls.Add(this.groupBox5);
            this.panel1.Controls.Add(this.groupBox4);
            this.panel1.Controls.Add(this.groupBox3);
            this.panel1.Controls.Add(this.groupBox2);
            this.panel1.Controls.Add(this.groupBox1);
            this.panel1.Controls.Add(this.menuStrip3);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1701, 175);
            this.panel1.TabIndex = 0;
            // 
            // groupBoxen
            // 
            SetupGroup(this.groupBox1, "Kunden");
            SetupGroup(this.groupBox2, "Nebenstellen");
            SetupGroup(this.groupBox3, "BLF");
            SetupGroup(this.groupBox4, "Zeitsteuerung");
            SetupGroup(this.groupBox5, "Gruppen");
            SetupGroup(this.groupBox6, "Warteschlangen");
            SetupGroup(this.groupBox7, "Skills");
            SetupGroup(this.groupBox8, "Backup");
            SetupGroup(this.groupBox9, "Restore");
            SetupGroup(this.groupBox10, "Dokumentation");
            SetupGroup(this.groupBox11, "Geräte");
            SetupGroup(this.groupBox12, "Ansagen");
            this.groupBox1.Controls.Add(this.button1);
            this.groupBox2.Controls.Add(this.button7);
            this.groupBox2.Controls.Add(this.button2);
            this.groupBox2.Controls.Add(this.button19);
            this.groupBox3.Controls.Add(this.button4);
            this.groupBox3.Controls.Add(this.button3);
            this.groupBox4.Controls.Add(this.button13);
            this.groupBox4.Controls.Add(this.button5);
            this.groupBox4.Controls.Add(this.button6);
            this.groupBox5.Controls.Add(this.button10);
            this.groupBox6.Controls.Add(this.button12);
            this.groupBox7.Controls.Add(this.button14);
            this.groupBox8.Controls.Add(this.button16);
            this.groupBox9.Controls.Add(this.button15);
            this.groupBox10.Controls.Add(this.button22);
            this.groupBox10.Controls.Add(this.button9);
            this.groupBox10.Controls.Add(this.button21);
            this.groupBox11.Controls.Add(this.button20);
            this.groupBox11.Controls.Add(this.button11);
            this.groupBox12.Controls.Add(this.button17);
            this.groupBox12.Controls.Add(this.button8);
            this.groupBox12.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox11.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox10.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox9.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox8.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox7.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox6.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox5.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox4.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox3.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox2.Dock = System.Windows.Forms.DockStyle.Left;
            this.groupBox1.Dock = System.Windows.Forms.DockStyle.Left;
            // 
            // buttons
            // 
            this.button1.Click += new System.EventHandler(this.button1_Click);
            this.button2.Click += new System.EventHandler(this.button2_Click);
            this.button19.Click += new System.EventHandler(this.button19_Click);
            this.button7.Click += new System.EventHandler(this.button7_Click);
            this.button3.Click += new System.EventHandler(this.button3_Click);
            this.button4.Click += new System.EventHandler(this.button4_Click);
            this.button6.Click += new System.EventHandler(this.button6_Click);
            this.button5.Click += new System.EventHandler(this.button5_Click);
            this.button13.Click += new System.EventHandler(this.button13_Click);
            this.button10.Click += new System.EventHandler(this.button10_Click);
            this.button12.Click += new System.EventHandler(this.button12_Click);
            this.button14.Click += new System.EventHandler(this.button14_Click);
            this.button16.Click += new System.EventHandler(this.button16_Click);
            this.button15.Click += new System.EventHandler(this.button15_Click);
            this.button21.Click += new System.EventHandler(this.button21_Click);
            this.button9.Click += new System.EventHandler(this.button9_Click_1);
            this.button22.Click += new System.EventHandler(this.button22_Click);
            this.button11.Click += new System.EventHandler(this.button11_Click);
            this.button20.Click += new System.EventHandler(this.button20_Click_1);
            this.button8.Click += new System.EventHandler(this.button8_Click);
            this.button17.Click += new System.EventHandler(this.button17_Click_1);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Height = 42;
            this.panel2.Controls.Add(this.label1);
            this.panel2.Location = new System.Drawing.Point(0, 550);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1701, 42);
            this.panel2.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.label1.ForeColor = System.Drawing.Color.DimGray;
            this.label1.Location = new System.Drawing.Point(16, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 15);
            this.label1.Text = "Bereit";
            // 
            // statusStrip1
            // 
            this.statusStrip1.BackColor = System.Drawing.Color.WhiteSmoke;
            this.statusStrip1.Location = new System.Drawing.Point(0, 592);
            this.statusStrip1.Name = "statusStrip1";
            this.statusStrip1.Size = new System.Drawing.Size(1701, 22);
            this.statusStrip1.TabIndex = 2;
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel3.Location = new System.Drawing.Point(0, 175);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(1701, 375);
            this.panel3.TabIndex = 3;
            this.panel3.Paint += new System.Windows.Forms.PaintEventHandler(this.panel3_Paint);
            // 
            // MainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1701, 614);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.panel2);
            this.Controls.Add(this.statusStrip1);
            this.Controls.Add(this.panel1);
            this.Font = new System.Drawing.Font("Segoe UI", 9.75F);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(1100, 650);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Zallavan";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainForm_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.menuStrip3.ResumeLayout(false);
            this.menuStrip3.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.StatusStrip statusStrip1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.MenuStrip menuStrip3;
        private System.Windows.Forms.ToolStripMenuItem dateiToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem beendenToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem bearbeitenToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem einstellungenToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem aPIKeyToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem rechteToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem userToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem hilfeToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem überDieseSoftwareToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem handbuchToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem sUserToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem auswertungToolStripMenuItem;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.GroupBox groupBox8;
        private System.Windows.Forms.GroupBox groupBox9;
        private System.Windows.Forms.GroupBox groupBox10;
        private System.Windows.Forms.GroupBox groupBox11;
        private System.Windows.Forms.GroupBox groupBox12;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Button button19;
        private System.Windows.Forms.Button button7;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.Button button4;
        private System.Windows.Forms.Button button6;
        private System.Windows.Forms.Button button5;
        private System.Windows.Forms.Button button13;
        private System.Windows.Forms.Button button10;
        private System.Windows.Forms.Button button12;
        private System.Windows.Forms.Button button14;
        private System.Windows.Forms.Button button16;
        private System.Windows.Forms.Button button15;
        private System.Windows.Forms.Button button21;
        private System.Windows.Forms.Button button9;
        private System.Windows.Forms.Button button22;
        private System.Windows.Forms.Button button11;
        private System.Windows.Forms.Button button20;
        private System.Windows.Forms.Button button8;
        private System.Windows.Forms.Button button17;
    }
}
