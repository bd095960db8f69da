using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Lantario;

namespace Vellenor;

public partial class App : LantarioApp
{
    public App() : base(new()
    {
        Id = "com.gallerix.vellenor", Name = "vellenor", Worker = "vellenor-worker.exe", Tray = true,
        Accent = "#2E6E4A", AccentDark = "#6DAF7E",
    })
    {
        // Things opened from outside go to the main window, and only when the shown window is a
        // MainWindow.
        Opened += things => { if (ShowMainWindow() is MainWindow w) Opening.Open(w, things); };
    }

    protected override Window CreateWindow() => new MainWindow();

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // When base startup leaves Lantario unset, startup stops here and sign-ins are not unlocked.
        if (Lantario == null) return;
        UnlockSignIns();
    }
}
