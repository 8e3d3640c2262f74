/*
 * Windows Forms window whose constructor only builds the designer layout.
 */
using System.Windows.Forms;

namespace ZallaVan.Module.Test
{
    public partial class test2 : Form
    {
        public test2()
        {
            InitializeComponent();
        }
    }
}
