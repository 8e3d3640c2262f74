namespace ZallaVan.Module.Zeitsteuerung
{
    partial class Zeitsteuerung_kopieren
    {
        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox textBox2;
        private System.Windows.Forms.Button button3;
        private System.Windows.Forms.ListView listView1;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.ListView listView2;
        private System.Windows.Forms.ColumnHeader columnHeader3;
        private System.Windows.Forms.ColumnHeader columnHeader4;

        /// <summary>
        /// Verwendete Ressourcen bereinigen.
        /// </summary>
        /// <param name="disposing">True, wenn verwaltete Ressourcen gelöscht werden sollen; andernfalls False.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new System.Windows.Forms.Panel();
            button1 = new System.Windows.Forms.Button();
            button2 = new System.Windows.Forms.Button();
            label1 = new System.Windows.Forms.Label();
            panel2 = new System.Windows.Forms.Panel();
            label2 = new System.Windows.Forms.Label();
            textBox1 = new System.Windows.Forms.TextBox();
            label3 = new System.Windows.Forms.Label();
            textBox2 = new System.Windows.Forms.TextBox();
            button3 = new System.Windows.Forms.Button();
            listView1 = new System.Windows.Forms.ListView();
            columnHeader1 = new System.Windows.Forms.ColumnHeader();
            columnHeader2 = new System.Windows.Forms.ColumnHeader();
            listView2 = new System.Windows.Forms.ListView();
            columnHeader3 = new System.Windows.Forms.ColumnHeader();
            columnHeader4 = new System.Windows.Forms.ColumnHeader();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.Add(button1);
            panel1.Controls.Add(button2);
            panel1.Controls.Add(label1);
            panel1.Dock = System.Windows.Forms.DockStyle.Top;
            panel1.Location = new System.Drawing.Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new System.Drawing.Size(933, 46);
            panel1.TabIndex = 0;
            // 
            // button1
            // 
            button1.Location = new System.Drawing.Point(12, 8);
            button1.Name = "button1";
            button1.Size = new System.Drawing.Size(120, 30);
            button1.TabIndex = 0;
            button1.Text = "Kopieren";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;
            // 
            // button2
            // 
            button2.Location = new System.Drawing.Point(138, 8);
            button2.Name = "button2";
            button2.Size = new System.Drawing.Size(120, 30);
            button2.TabIndex = 1;
            button2.Text = "Bearbeiten";
            button2.UseVisualStyleBackColor = true;
            button2.Click += button2_Click;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Location = new System.Drawing.Point(280, 15);
            label1.Name = "label1";
            label1.Size = new System.Drawing.Size(300, 16);
            label1.TabIndex = 2;
            label1.Text = "Bitte wählen Sie „Kopieren“ oder „Bearbeiten“";
            // 
            // panel2
            // 
            panel2.Controls.Add(label2);
            panel2.Controls.Add(textBox1);
            panel2.Controls.Add(label3);
            panel2.Controls.Add(textBox2);
            panel2.Controls.Add(button3);
            panel2.Dock = System.Windows.Forms.DockStyle.Top;
            panel2.Location = new System.Drawing.Point(0, 46);
            panel2.Name = "panel2";
            panel2.Size = new System.Drawing.Size(933, 42);
            panel2.TabIndex = 1;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Location = new System.Drawing.Point(12, 12);
            label2.Name = "label2";
            label2.Size = new System.Drawing.Size(45, 16);
            label2.TabIndex = 0;
            label2.Text = "Name:";
            // 
            // textBox1
            // 
            textBox1.Location = new System.Drawing.Point(70, 9);
            textBox1.Name = "textBox1";
            textBox1.Size = new System.Drawing.Size(300, 22);
            textBox1.TabIndex = 1;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Location = new System.Drawing.Point(390, 12);
            label3.Name = "label3";
            label3.Size = new System.Drawing.Size(58, 16);
            label3.TabIndex = 2;
            label3.Text = "Nummer:";
            // 
            // textBox2
            // 
            textBox2.Location = new System.Drawing.Point(460, 9);
            textBox2.Name = "textBox2";
            textBox2.Size = new System.Drawing.Size(120, 22);
            textBox2.TabIndex = 3;
            // 
            // button3
            // 
            button3.Location = new System.Drawing.Point(600, 5);
            button3.Name = "button3";
            button3.Size = new System.Drawing.Size(120, 30);
            button3.TabIndex = 4;
            button3.Text = "Speichern";
            button3.UseVisualStyleBackColor = true;
            button3.Click += button3_Click;
            // 
            // listView1
            // 
            listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnHeader1, columnHeader2 });
            listView1.Dock = System.Windows.Forms.DockStyle.Fill;
            listView1.HideSelection = false;
            listView1.Location = new System.Drawing.Point(0, 88);
            listView1.Name = "listView1";
            listView1.Size = new System.Drawing.Size(633, 466);
            listView1.TabIndex = 2;
            listView1.UseCompatibleStateImageBehavior = false;
            listView1.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Feld";
            columnHeader1.Width = 200;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Wert";
            columnHeader2.Width = 400;
            // 
            // listView2
            // 
            listView2.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] { columnHeader3, columnHeader4 });
            listView2.Dock = System.Windows.Forms.DockStyle.Right;
            listView2.HideSelection = false;
            listView2.Location = new System.Drawing.Point(633, 88);
            listView2.Name = "listView2";
            listView2.Size = new System.Drawing.Size(300, 466);
            listView2.TabIndex = 3;
            listView2.UseCompatibleStateImageBehavior = false;
            listView2.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader3
            // 
            columnHeader3.Text = "Trunk";
            columnHeader3.Width = 150;
            // 
            // columnHeader4
            // 
            columnHeader4.Text = "Durchwahl";
            columnHeader4.Width = 140;
            // 
            // Zeitsteuerung_kopieren
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(933, 554);
            Controls.Add(listView1);
            Controls.Add(listView2);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
            Margin = new System.Windows.Forms.Padding(4);
            Name = "Zeitsteuerung_kopieren";
            Text = "Zeitsteuerung kopieren / bearbeiten";
            panel1.ResumeLayout(false);
            panel1.PerformLayout();
            panel2.ResumeLayout(false);
            panel2.PerformLayout();
            ResumeLayout(false);
        }

        #endregion
    }
}
