using System;
using System.Windows.Forms;

namespace ZallaVan.Module.Nebenstellen
{
    public partial class NebenstellenEinstellungen : Form
    {
        public static NebenstellenEinstellungen instance;

        public void inbound(string nr)
        {
            throw new NotImplementedException("Issue 5: Nebenstellen");
        }

        public NebenstellenEinstellungen()
        {
            InitializeComponent();
        }
    }
}
