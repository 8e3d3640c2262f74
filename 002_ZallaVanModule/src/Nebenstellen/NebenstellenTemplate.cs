/*
 * Window with no behaviour beyond the layout its designer code builds.
 */
using System.Windows.Forms;

namespace ZallaVan.Module.Nebenstellen
{
    public partial class NebenstellenTemplate : Form
    {
        public NebenstellenTemplate()
        {
            InitializeComponent();
        }
    }
}
