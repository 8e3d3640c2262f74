/*
 * Empty form whose constructor only runs the designer-built layout.
 */
using System.Windows.Forms;

namespace ZallaVan.Module.Test
{
    public partial class test : Form
    {
        public test()
        {
            InitializeComponent();
        }
    }
}
