/*
 * Empty form; the constructor only builds the designer layout.
 */
using System.Windows.Forms;

namespace ZallaVan.Module.Einstellungen
{
    public partial class RechteVerwaltung : Form
    {
        public RechteVerwaltung()
        {
            InitializeComponent();
        }
    }
}
