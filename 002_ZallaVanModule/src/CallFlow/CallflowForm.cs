using System.Windows.Forms;

namespace ZallaVan.Module.CallFlow
{
    public partial class CallflowForm : Form
    {
        public CallflowForm()
        {
            InitializeComponent();
        }
    }
}
