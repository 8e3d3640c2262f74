using System.Windows.Forms;

namespace ZallaVan.Module.Audit
{
    public partial class Auditlog : Form
    {
        public Auditlog()
        {
            InitializeComponent();
        }
    }
}
