// Stand-in for MetroFramework.Controls of MetroFramework (MetroModernUI, not served by NuGet
// here): plain WinForms controls with the members that QuaraRix.Shared uses.
using System.Drawing;
using System.Windows.Forms;

namespace MetroFramework.Controls
{
    public class MetroUserControl : UserControl
    {
    }

    public class MetroButton : Button
    {
        /// <summary>
        /// The image shown on the button.
        /// </summary>
        public Image TileImage
        {
            get { return Image; }
            set { Image = value; }
        }
    }
}
