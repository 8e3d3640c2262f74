namespace ZallaVan.Module.Skills
{
    partial class skills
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
            this.panelHeader = new System.Windows.Forms.Panel();
            this.lblHeader = new System.Windows.Forms.Label();
            this.panelSkills = new System.Windows.Forms.Panel();
            this.gridSkills = new System.Windows.Forms.DataGridView();
            this.ColumnName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.ColumnNummer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelMitgliederTop = new System.Windows.Forms.Panel();
            this.btnMitgliederAdd = new System.Windows.Forms.Button();
            this.lblNebenstellen = new System.Windows.Forms.Label();
            this.lblMitglieder = new System.Windows.Forms.Label();
            this.panelMitglieder = new System.Windows.Forms.Panel();
            this.gridNebenstellen = new System.Windows.Forms.DataGridView();
            this.Column3 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column5 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.gridMitglieder = new System.Windows.Forms.DataGridView();
            this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.panelHeader.SuspendLayout();
            this.panelSkills.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridSkills)).BeginInit();
            this.panelMitgliederTop.SuspendLayout();
            this.panelMitglieder.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridNebenstellen)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridMitglieder)).BeginInit();
            this.SuspendLayout();
            // 
            // panelHeader
            // 
            this.panelHeader.BackColor = System.Drawing.Color.SteelBlue;
            this.panelHeader.Controls.Add(this.lblHeader);
            this.panelHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelHeader.Location = new System.Drawing.Point(0, 0);
            this.panelHeader.Name = "panelHeader";
            this.panelHeader.Size = new System.Drawing.Size(1215, 50);
            this.panelHeader.TabIndex = 3;
            // 
            // lblHeader
            // 
            this.lblHeader.Font = new System.Drawing.Font("Segoe UI", 13F, System.Drawing.FontStyle.Bold);
            this.lblHeader.ForeColor = System.Drawing.Color.White;
            this.lblHeader.Location = new System.Drawing.Point(15, 12);
            this.lblHeader.Name = "lblHeader";
            this.lblHeader.Size = new System.Drawing.Size(300, 23);
            this.lblHeader.TabIndex = 0;
            this.lblHeader.Text = "Skills verwalten";
            // 
            // panelSkills
            // 
            this.panelSkills.BackColor = System.Drawing.Color.WhiteSmoke;
            this.panelSkills.Controls.Add(this.gridSkills);
            this.panelSkills.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSkills.Location = new System.Drawing.Point(0, 50);
            this.panelSkills.Name = "panelSkills";
            this.panelSkills.Padding = new System.Windows.Forms.Padding(10);
            this.panelSkills.Size = new System.Drawing.Size(1215, 220);
            this.panelSkills.TabIndex = 2;
            // 
            // gridSkills
            // 
            this.gridSkills.AllowUserToAddRows = false;
            this.gridSkills.AllowUserToDeleteRows = false;
            this.gridSkills.BackgroundColor = System.Drawing.Color.White;
            this.gridSkills.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gridSkills.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.ColumnName,
            this.ColumnNummer});
            this.gridSkills.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridSkills.Location = new System.Drawing.Point(10, 10);
            this.gridSkills.Name = "gridSkills";
            this.gridSkills.ReadOnly = true;
            this.gridSkills.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridSkills.Size = new System.Drawing.Size(1195, 200);
            this.gridSkills.TabIndex = 0;
            this.gridSkills.DoubleClick += new System.EventHandler(this.gridSkills_DoubleClick);
            // 
            // ColumnName
            // 
            this.ColumnName.HeaderText = "Name";
            this.ColumnName.Name = "ColumnName";
            this.ColumnName.Width = 300;
            // 
            // ColumnNummer
            // 
            this.ColumnNummer.HeaderText = "Servicenummer";
            this.ColumnNummer.Name = "ColumnNummer";
            this.ColumnNummer.Width = 110;
            // 
            // panelMitgliederTop
            // 
            this.panelMitgliederTop.BackColor = System.Drawing.Color.White;
            this.panelMitgliederTop.Controls.Add(this.btnMitgliederAdd);
            this.panelMitgliederTop.Controls.Add(this.lblNebenstellen);
            this.panelMitgliederTop.Controls.Add(this.lblMitglieder);
            this.panelMitgliederTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelMitgliederTop.Location = new System.Drawing.Point(0, 270);
            this.panelMitgliederTop.Name = "panelMitgliederTop";
            this.panelMitgliederTop.Padding = new System.Windows.Forms.Padding(10);
            this.panelMitgliederTop.Size = new System.Drawing.Size(1215, 45);
            this.panelMitgliederTop.TabIndex = 1;
            // 
            // btnMitgliederAdd
            // 
            this.btnMitgliederAdd.BackColor = System.Drawing.Color.WhiteSmoke;
            this.btnMitgliederAdd.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.btnMitgliederAdd.Font = new System.Drawing.Font("Segoe UI", 9.5F);
            this.btnMitgliederAdd.Location = new System.Drawing.Point(810, 8);
            this.btnMitgliederAdd.Name = "btnMitgliederAdd";
            this.btnMitgliederAdd.Size = new System.Drawing.Size(195, 28);
            this.btnMitgliederAdd.TabIndex = 0;
            this.btnMitgliederAdd.Text = "Ausgewählte hinzufügen";
            this.btnMitgliederAdd.UseVisualStyleBackColor = false;
            this.btnMitgliederAdd.Click += new System.EventHandler(this.btnMitgliederAdd_Click);
            // 
            // lblNebenstellen
            // 
            this.lblNebenstellen.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
            this.lblNebenstellen.Location = new System.Drawing.Point(560, 12);
            this.lblNebenstellen.Name = "lblNebenstellen";
            this.lblNebenstellen.Size = new System.Drawing.Size(240, 23);
            this.lblNebenstellen.TabIndex = 1;
            this.lblNebenstellen.Text = "Verfügbare Nebenstellen";
            // 
            // lblMitglieder
            // 
            this.lblMitglieder.Font = new System.Drawing.Font("Segoe UI", 11F, System.Drawing.FontStyle.Bold);
            this.lblMitglieder.Location = new System.Drawing.Point(10, 12);
            this.lblMitglieder.Name = "lblMitglieder";
            this.lblMitglieder.Size = new System.Drawing.Size(540, 23);
            this.lblMitglieder.TabIndex = 2;
            this.lblMitglieder.Text = "Skillmitglieder";
            // 
            // panelMitglieder
            // 
            this.panelMitglieder.Controls.Add(this.gridNebenstellen);
            this.panelMitglieder.Controls.Add(this.gridMitglieder);
            this.panelMitglieder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelMitglieder.Location = new System.Drawing.Point(0, 315);
            this.panelMitglieder.Name = "panelMitglieder";
            this.panelMitglieder.Size = new System.Drawing.Size(1215, 393);
            this.panelMitglieder.TabIndex = 0;
            // 
            // gridNebenstellen
            // 
            this.gridNebenstellen.AllowUserToAddRows = false;
            this.gridNebenstellen.AllowUserToDeleteRows = false;
            this.gridNebenstellen.BackgroundColor = System.Drawing.Color.White;
            this.gridNebenstellen.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gridNebenstellen.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column3,
            this.Column4,
            this.Column5});
            this.gridNebenstellen.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridNebenstellen.Location = new System.Drawing.Point(550, 0);
            this.gridNebenstellen.Name = "gridNebenstellen";
            this.gridNebenstellen.Size = new System.Drawing.Size(665, 393);
            this.gridNebenstellen.TabIndex = 1;
            // 
            // Column3
            // 
            this.Column3.HeaderText = "Auswählen";
            this.Column3.Name = "Column3";
            // 
            // Column4
            // 
            this.Column4.HeaderText = "Nebenstelle";
            this.Column4.Name = "Column4";
            this.Column4.ReadOnly = true;
            // 
            // Column5
            // 
            this.Column5.HeaderText = "Name";
            this.Column5.Name = "Column5";
            this.Column5.ReadOnly = true;
            this.Column5.Width = 300;
            // 
            // gridMitglieder
            // 
            this.gridMitglieder.AllowUserToAddRows = false;
            this.gridMitglieder.AllowUserToDeleteRows = false;
            this.gridMitglieder.BackgroundColor = System.Drawing.Color.White;
            this.gridMitglieder.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.gridMitglieder.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Column1,
            this.Column2});
            this.gridMitglieder.Dock = System.Windows.Forms.DockStyle.Left;
            this.gridMitglieder.Location = new System.Drawing.Point(0, 0);
            this.gridMitglieder.Name = "gridMitglieder";
            this.gridMitglieder.ReadOnly = true;
            this.gridMitglieder.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridMitglieder.Size = new System.Drawing.Size(550, 393);
            this.gridMitglieder.TabIndex = 0;
            // 
            // Column1
            // 
            this.Column1.HeaderText = "Nebenstelle";
            this.Column1.Name = "Column1";
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Name";
            this.Column2.Name = "Column2";
            this.Column2.Width = 300;
            // 
            // skills
            // 
            this.ClientSize = new System.Drawing.Size(1215, 708);
            this.Controls.Add(this.panelMitglieder);
            this.Controls.Add(this.panelMitgliederTop);
            this.Controls.Add(this.panelSkills);
            this.Controls.Add(this.panelHeader);
            this.Font = new System.Drawing.Font("Segoe UI", 10F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "skills";
            this.Text = "Skills";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.skills_Load);
            this.panelHeader.ResumeLayout(false);
            this.panelSkills.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridSkills)).EndInit();
            this.panelMitgliederTop.ResumeLayout(false);
            this.panelMitglieder.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridNebenstellen)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridMitglieder)).EndInit();
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Panel panelHeader;
        private System.Windows.Forms.Label lblHeader;
        private System.Windows.Forms.Panel panelSkills;
        private System.Windows.Forms.DataGridView gridSkills;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnName;
        private System.Windows.Forms.DataGridViewTextBoxColumn ColumnNummer;
        private System.Windows.Forms.Panel panelMitgliederTop;
        private System.Windows.Forms.Button btnMitgliederAdd;
        private System.Windows.Forms.Label lblNebenstellen;
        private System.Windows.Forms.Label lblMitglieder;
        private System.Windows.Forms.Panel panelMitglieder;
        private System.Windows.Forms.DataGridView gridNebenstellen;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column3;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column5;
        private System.Windows.Forms.DataGridView gridMitglieder;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
    }
}
