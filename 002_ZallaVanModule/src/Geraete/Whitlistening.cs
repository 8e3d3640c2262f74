/*
 * Empty form; the constructor only builds the designer layout.
 */
using System.Windows.Forms;

namespace ZallaVan.Module.Geraete
{
    public partial class Whitlistening : Form
    {
        public Whitlistening()
        {
            InitializeComponent();
        }
    }
}
