/*
 * Empty form; the constructor only builds the designer layout.
 */
using System.Windows.Forms;

namespace ZallaVan.Module.Geraete
{
    public partial class update : Form
    {
        public update()
        {
            InitializeComponent();
        }
    }
}
