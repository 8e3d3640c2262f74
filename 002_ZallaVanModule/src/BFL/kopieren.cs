using System.Windows.Forms;

namespace ZallaVan.Module.BFL
{
    public partial class kopieren : Form
    {
        public kopieren()
        {
            InitializeComponent();
        }
    }
}
