using System.ComponentModel;
using System.Drawing;
using System.Resources;

namespace DolphinClass.Velsatec.WinForm.Properties
{
    /// <summary>
    /// The images of Resources.resx (placeholders in Resources/ until the real ones are dropped in).
    /// </summary>
    internal class Resources
    {
        private static ResourceManager resourceMan;

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager => resourceMan ??= new ResourceManager("DolphinClass.Velsatec.WinForm.Properties.Resources", typeof(Resources).Assembly);

        internal static Bitmap size => (Bitmap)ResourceManager.GetObject("size");

        internal static Bitmap size_no => (Bitmap)ResourceManager.GetObject("size_no");

        internal static Bitmap size_c => (Bitmap)ResourceManager.GetObject("size_c");

        internal static Bitmap top_select => (Bitmap)ResourceManager.GetObject("top_select");

        internal static Bitmap top_default => (Bitmap)ResourceManager.GetObject("top_default");

        internal static Bitmap btnMin => (Bitmap)ResourceManager.GetObject("btnMin");

        internal static Bitmap btnMin_c => (Bitmap)ResourceManager.GetObject("btnMin_c");

        internal static Bitmap btnClose => (Bitmap)ResourceManager.GetObject("btnClose");

        internal static Bitmap btnClose_c => (Bitmap)ResourceManager.GetObject("btnClose_c");

        internal static Bitmap Frame_4450 => (Bitmap)ResourceManager.GetObject("Frame_4450");
    }
}
