using System.Windows.Forms;

namespace ZallaVan.Module.Ansagen
{
    public partial class ansagenerstellen : Form
    {
        public ansagenerstellen()
        {
            InitializeComponent();
        }
    }
}
