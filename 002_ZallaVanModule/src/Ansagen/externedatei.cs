using System.Windows.Forms;

namespace ZallaVan.Module.Ansagen
{
    public partial class externedatei : Form
    {
        public externedatei()
        {
            InitializeComponent();
        }
    }
}
