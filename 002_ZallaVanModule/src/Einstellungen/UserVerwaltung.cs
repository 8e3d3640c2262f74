/*
 * Empty form; the constructor only builds the designer layout.
 */
using System.Windows.Forms;

namespace ZallaVan.Module.Einstellungen
{
    public partial class UserVerwaltung : Form
    {
        public UserVerwaltung()
        {
            InitializeComponent();
        }
    }
}
