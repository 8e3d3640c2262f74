using System;
using System.Windows.Forms;

namespace ZallaVan.Module.Zeitsteuerung
{
    public partial class Zeitsteuerung_kopieren : Form
    {
        public static Zeitsteuerung_kopieren Instance;

        public void kopierenladen(string nr)
        {
            throw new NotImplementedException("Issue 6: Zeitsteuerung");
        }

        public void bearbeitenladen(string nr)
        {
            throw new NotImplementedException("Issue 6: Zeitsteuerung");
        }

        public void inbound(string trunk, string durchwahl)
        {
            throw new NotImplementedException("Issue 6: Zeitsteuerung");
        }

        public Zeitsteuerung_kopieren()
        {
            InitializeComponent();
        }
    }
}
