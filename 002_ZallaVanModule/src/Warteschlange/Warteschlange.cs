/*
 * Empty queue window; the constructor only applies the designer-defined layout and title.
 */
using System.Windows.Forms;

namespace ZallaVan.Module.Warteschlange
{
    public partial class Warteschlange : Form
    {
        public Warteschlange()
        {
            InitializeComponent();
        }
    }
}
