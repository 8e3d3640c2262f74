using System.Windows.Forms;

namespace ZallaVan.Module.Einstellungen
{
    public partial class Einstellungen : Form
    {
        public Einstellungen()
        {
            InitializeComponent();
        }
    }
}
