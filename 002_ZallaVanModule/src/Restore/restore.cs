/*
 * Empty form whose constructor only runs the designer-built layout.
 */
using System.Windows.Forms;

namespace ZallaVan.Module.Restore
{
    public partial class restore : Form
    {
        public restore()
        {
            InitializeComponent();
        }
    }
}
