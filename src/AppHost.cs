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
        // MainWindow. They need the accounts, so before the first state they wait for it.
        Opened += things => { if (ShowMainWindow() is MainWindow w) w.AfterFirstState(() => Opening.Open(w, things)); };
    }

    // The arrivals already announced, so each one is announced once.
    readonly HashSet<string> announced = [];

    protected override Window CreateWindow() => new MainWindow();

    protected override void OnStartup(StartupEventArgs e)
    {
        base.OnStartup(e);
        // When base startup leaves Lantario unset, startup stops here and sign-ins are not unlocked.
        if (Lantario == null) return;
        UnlockSignIns();
        // Arrivals are announced from the start, with or without a window (a login start has none).
        OnState(state =>
        {
            foreach (var a in WorkerApi.ReadState(state).Arrivals)
                if (announced.Add(a.Id))
                    Notify(a.Id, MessageView.NameOf(a.From), Format.Subject(a.Subject), [],
                        () => { if (ShowMainWindow() is MainWindow w) w.OpenThread(a.Account, a.Thread, a.Subject); });
        });
    }
}
