using System.Windows.Forms;

namespace ZallaVan.Module.Einstellungen
{
    public partial class Kundenaendern : Form
    {
        public Kundenaendern()
        {
            InitializeComponent();
        }
    }
}
