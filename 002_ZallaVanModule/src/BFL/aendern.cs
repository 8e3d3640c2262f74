using System.Windows.Forms;

namespace ZallaVan.Module.BFL
{
    public partial class aendern : Form
    {
        public aendern()
        {
            InitializeComponent();
        }
    }
}
