/*
 * Shared look for the main menu: one fixed colour per area plus helpers that colour a form, a
 * GroupBox header and a small corner icon. Callers choose an Area colour and pass it to
 * ApplyAreaHeader.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ZallaVan.Klaase
{
    // Gemeinsame Farben und Gestaltung des Hauptmenüs.
    public static class UiStyle
    {
        public static readonly Color Background = Color.FromArgb(240, 243, 247);
        public static readonly Color AreaKunden = Color.FromArgb(52, 101, 164);
        public static readonly Color AreaNebenstellen = Color.FromArgb(70, 130, 180);
        public static readonly Color AreaBLF = Color.FromArgb(0, 128, 128);
        public static readonly Color AreaZeit = Color.FromArgb(204, 120, 0);
        public static readonly Color AreaGruppen = Color.FromArgb(46, 139, 87);
        public static readonly Color AreaWarteschlangen = Color.FromArgb(128, 80, 160);
        public static readonly Color AreaSkills = Color.FromArgb(160, 82, 45);
        public static readonly Color AreaBackup = Color.FromArgb(90, 90, 90);
        public static readonly Color AreaGeraete = Color.FromArgb(30, 144, 255);
        public static readonly Color AreaAnsagen = Color.FromArgb(178, 34, 34);

        // Menü- und Statusleisten der Form im gleichen Hintergrund
        public static void Apply(Form form)
        {
            form.BackColor = Background;
            // Only the form's direct children are visited. A MenuStrip or StatusStrip nested in a
            // panel keeps its colour, while strips at top level turn white against Background.
            foreach (Control ctrl in form.Controls)
            {
                if (ctrl is MenuStrip || ctrl is StatusStrip)
                {
                    ctrl.BackColor = Color.White;
                }
            }
        }

        // Kopfzeile einer GroupBox in der Farbe ihres Bereichs
        public static void ApplyAreaHeader(GroupBox group, Color area)
        {
            group.ForeColor = area;
            group.Font = new Font("Segoe UI", 8.5f, FontStyle.Bold);
        }

        // Symbol oben rechts in der GroupBox
        public static void ApplyGroupBoxIcon(GroupBox group, Image icon)
        {
            PictureBox bild = new PictureBox();
            bild.Image = icon;
            bild.Size = new Size(16, 16);
            bild.SizeMode = PictureBoxSizeMode.Zoom;
            // The x position comes from the group's width at call time, 22 px from the right edge,
            // so a width of 200 puts the icon at x 178. The right anchor keeps that distance when
            // the group is resized.
            bild.Location = new Point(group.Width - 22, 2);
            bild.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            group.Controls.Add(bild);
            // BringToFront places the icon above the group's other children. Every call adds
            // another PictureBox, so calling it twice on one group stacks two icons.
            bild.BringToFront();
        }
    }
}
