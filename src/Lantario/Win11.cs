using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Lantario;

/// <summary>Windows 11's window dressing for a dialog, so that it reads as part of its parent.</summary>
public static class Win11
{
    const int DarkTitleBar = 20, Backdrop = 38, TransientBackdrop = 3;

    [DllImport("dwmapi.dll")]
    static extern int DwmSetWindowAttribute(IntPtr window, int attribute, ref int value, int size);

    /// <summary>The parent's colors now, and its title bar and backdrop once the dialog has a handle.</summary>
    public static void Mica(Window window, Window parent)
    {
        window.Background = parent.Background;
        window.Foreground = parent.Foreground;
        window.SourceInitialized += (_, _) =>
        {
            var handle = new WindowInteropHelper(window).Handle;
            int dark = Application.Current is LantarioApp { Dark: true } ? 1 : 0, backdrop = TransientBackdrop;
            // Older systems do not know these attributes and say so in the result, which is left unread:
            // the dialog then simply keeps the plain frame.
            DwmSetWindowAttribute(handle, DarkTitleBar, ref dark, sizeof(int));
            DwmSetWindowAttribute(handle, Backdrop, ref backdrop, sizeof(int));
        };
    }
}
