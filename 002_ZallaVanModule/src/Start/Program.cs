/*
 * Entry point that enables visual styles, creates Start so it registers itself as the static
 * instance, then runs MainForm until it closes.
 */
using System;
using System.Windows.Forms;
using ZallaVan.Module.Hauptmenue;

namespace ZallaVan
{
    public class Start
    {
        public static Start instance;

        public Start()
        {
            instance = this;
        }

        public void beenden()
        {
            // Ends the whole process at once with exit code 0, whatever forms are still open.
            Environment.Exit(0);
        }
    }

    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            new Start();
            Application.Run(new MainForm());
        }
    }
}
