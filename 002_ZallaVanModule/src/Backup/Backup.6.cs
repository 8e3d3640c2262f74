using Newtonsoft.Json.Linq;
using PdfSharp.Drawing;

using System.Reflection;
using System.Windows.Forms;

namespace ZallaVan.Module.Backup;

public partial class Backup : Form
{
    /// <summary>
    /// Null until assigned; any code with the form can read or overwrite it.
    /// </summary>
    public string nebenstellezumabarbeiten { get; set; }
}
