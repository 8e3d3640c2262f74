using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Newtonsoft.Json;
using Microsoft.CSharp.RuntimeBinder;
using System.Runtime.CompilerServices;
using Binder = Microsoft.CSharp.RuntimeBinder.Binder;


namespace ZallaVan.Module.Backup
{
    public partial class Backup : Form
    {
        /// <summary>
        /// Marquee bar starts hidden; panel1 is added last, so it docks above panel3.
        /// </summary>
        private void InitializeComponent()
        {
            panel1 = new Panel();
            panel3 = new Panel();
            button1 = new Button();
            folderBrowserDialog1 = new FolderBrowserDialog();
            progressBar1 = new ProgressBar();
            panel3.SuspendLayout();
            SuspendLayout();

            panel1.Dock = DockStyle.Top;
            panel1.Location = new Point(0, 0);
            panel1.Margin = new Padding(4);
            panel1.Name = "panel1";
            panel1.Size = new Size(1544, 42);
            panel1.TabIndex = 0;

            panel3.Controls.Add(progressBar1);
            panel3.Controls.Add(button1);
            panel3.Dock = DockStyle.Top;
            panel3.Location = new Point(0, 42);
            panel3.Name = "panel3";
            panel3.Size = new Size(1544, 56);
            panel3.TabIndex = 2;

            button1.Location = new Point(12, 7);
            button1.Name = "button1";
            button1.Size = new Size(124, 30);
            button1.TabIndex = 0;
            button1.Text = "Backup starten";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;

            progressBar1.Location = new Point(191, 7);
            progressBar1.Name = "progressBar1";
            progressBar1.Size = new Size(269, 40);
            progressBar1.Style = ProgressBarStyle.Marquee;
            progressBar1.TabIndex = 1;
            progressBar1.Visible = false;

            AutoScaleDimensions = new SizeF(7F, 16F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1544, 741);
            Controls.Add(panel3);
            Controls.Add(panel1);
            Font = new Font("Arial", 9.75F, FontStyle.Regular, GraphicsUnit.Point, 0);
            FormBorderStyle = FormBorderStyle.None;
            Margin = new Padding(4);
            Name = "Backup";
            Text = "Backup";
            WindowState = FormWindowState.Maximized;
            Load += Backup_Load;
            panel3.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
