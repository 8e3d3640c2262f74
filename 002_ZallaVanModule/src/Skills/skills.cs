using System.Windows.Forms;

namespace ZallaVan.Module.Skills
{
    public partial class skills : Form
    {
        public skills()
        {
            InitializeComponent();
        }
    }
}
