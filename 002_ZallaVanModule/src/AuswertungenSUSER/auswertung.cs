using System.Windows.Forms;

namespace ZallaVan.Module.AuswertungenSUSER
{
    public partial class auswertung : Form
    {
        public auswertung()
        {
            InitializeComponent();
        }
    }
}
