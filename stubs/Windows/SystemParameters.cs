// Stand-in for WPF's System.Windows.SystemParameters under Mono: the primary screen's size, read
// from WinForms' Screen.PrimaryScreen (Mono's WinForms needs an X display, e.g. Xvfb).
using System.Windows.Forms;

namespace System.Windows
{
    /// <summary>
    /// Primary screen size in pixels.
    /// </summary>
    public static class SystemParameters
    {
        public static double PrimaryScreenWidth => Screen.PrimaryScreen.Bounds.Width;

        public static double PrimaryScreenHeight => Screen.PrimaryScreen.Bounds.Height;
    }
}
