using System;
using System.Windows.Forms;

namespace ZallaVan.Module.Nebenstellen
{
    public partial class Druchwahlextra : Form
    {
        public static Druchwahlextra instance;

        public void inbound(string nr)
        {
            throw new NotImplementedException("Issue 5: Nebenstellen");
        }

        public Druchwahlextra()
        {
            InitializeComponent();
        }
    }
}
