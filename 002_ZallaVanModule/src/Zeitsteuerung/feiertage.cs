/*
 * Empty Windows Forms window titled Feiertage, set up by its designer part.
 */
using System.Windows.Forms;

namespace ZallaVan.Module.Zeitsteuerung
{
    public partial class feiertage : Form
    {
        public feiertage()
        {
            InitializeComponent();
        }
    }
}
