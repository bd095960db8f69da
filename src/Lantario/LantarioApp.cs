using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO.Pipes;
using System.Security;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Microsoft.Win32;
using WpfApplication = System.Windows.Application;
using FormsColor = System.Drawing.Color;
using FormsIcon = System.Drawing.Icon;
using FormsRectangle = System.Drawing.Rectangle;
using FormsBitmap = System.Drawing.Bitmap;
using FormsGraphics = System.Drawing.Graphics;
using Drawing = System.Drawing.Drawing2D;
using FormsNotifyIcon = System.Windows.Forms.NotifyIcon;
using FormsMouse = System.Windows.Forms.MouseButtons;
using FormsToolStripItem = System.Windows.Forms.ToolStripItem;
using FormsMenu = System.Windows.Forms.ContextMenuStrip;
using FormsItem = System.Windows.Forms.ToolStripMenuItem;
using FormsTooltipIcon = System.Windows.Forms.ToolTipIcon;
using System.Threading;
using Windows.Data.Xml.Dom;
using Windows.UI.Notifications;

// The Windows application the programs share: one process per program, a later copy that hands its
// arguments to the one already running and leaves, the worker's state on the window's thread, the
// tray, notifications and the accent. The difference between programs is the window they create.

namespace Lantario;

/// <summary>
/// The one shell instance per process: it owns the single-copy mutex and pipe, the worker client,
/// the tray and the accent resources. A program derives from it and supplies its windows through
/// CreateWindow and CreateSmallWindow.
/// </summary>
public class LantarioApp : WpfApplication
{
    readonly List<Action<JsonElement>> watchers = [];
    Mutex single;
    FormsNotifyIcon tray;
    FormsIcon trayIcon;
    FormsIcon busyIcon;
    bool quitting;
    /// <summary>
    /// Keyed by notification id, holding the body action and the buttons in their order, so a toast
    /// or balloon press can be routed back by id and index. A later Notify with the same id
    /// replaces the entry.
    /// </summary>
    readonly Dictionary<string, (Action pressed, List<(string text, Action action)> buttons)> notified = [];
    const string RunKey = @"Software\Microsoft\Windows\CurrentVersion\Run";

    public LantarioApp(LantarioAppOptions options)
    {
        this.Options = options;
        Undo = new(this);
        // A tray program must outlive its windows, so only Quit ends it; otherwise closing the
        // main window ends the process.
        ShutdownMode = KeepsRunning ? ShutdownMode.OnExplicitShutdown : ShutdownMode.OnMainWindowClose;
    }

    public LantarioAppOptions Options { get; }
    public LantarioClient Lantario { get; private set; }
    public Window MainView { get; private set; }
    public Window SmallView { get; private set; }
    public JsonElement? CurrentState { get; private set; }

    public LantarioUndo Undo { get; }
    public event Action<IReadOnlyList<string>> Opened;
    public event Action<bool> DarkChanged;
    public event Action NetworkBack;

    /// <summary>Whether the program stays alive without a window, in the tray or beside it.</summary>
    public bool KeepsRunning => Options.Tray || Options.MenuBar;

    virtual protected Window CreateWindow() => null;
    virtual protected Window CreateSmallWindow() => null;

    protected override void OnStartup(StartupEventArgs e)
    {
        ThemeMode = ThemeMode.System;

        List<string> Args = [.. e.Args];

        // The mutex is held for the process's lifetime and released in OnExit. "Local\" scopes it
        // to the session, so another signed-in user gets their own copy.
        single = new Mutex(true, @"Local\" + Options.Id, out var YouAreFirst);
        if (!YouAreFirst)
        {
            // Forward runs before Listen, so this copy never opens a pipe server that would
            // compete with the first copy's.
            Forward(Args);
            Shutdown();
            return;
        }
        Listen();

        RegisterForNotifications();

        string Worker = Path.IsPathRooted(Options.Worker)
            ? Options.Worker
            : Path.Combine(AppContext.BaseDirectory, Options.Worker);
        // A relative worker path is resolved against the program's folder, not the current
        // directory, which differs when started from a shortcut or by file association.
        Lantario = new(Worker, Options.Arguments);

        // Deliberately not awaited: reading events runs for the life of the process.
        _ = ReadEvents();
        ApplyAccent();
        SystemEvents.UserPreferenceChanged += (_, ev) =>
        {
            // The accent and dark mode live under the General category, so only that change repays
            // rebuilding the brushes.
            if (ev.Category == UserPreferenceCategory.General)
                Dispatcher.InvokeAsync(() => { ApplyAccent(); DarkChanged?.Invoke(Dark); });
        };
        System.Net.NetworkInformation.NetworkChange.NetworkAvailabilityChanged += (_, ev) =>
        {
            if (ev.IsAvailable)
                Dispatcher.InvokeAsync(() => NetworkBack?.Invoke());
        };

        if (KeepsRunning)
            MakeTray();
        // "--background" is written by SetOpensAtLogin, so a login start of a tray program stays
        // silent; a program without a tray always opens a window, or it would have nothing on
        // screen.
        if (!(Args.Contains("--background") && KeepsRunning))
            Activate();

        // Existing files become absolute paths here, because the names are given relative to this
        // process's working directory.
        List<string> Things = [.. Args.Where(a => !a.StartsWith("--")).Select(a => File.Exists(a) ? Path.GetFullPath(a) : a)];
        if (Things.Count > 0)
            Dispatcher.InvokeAsync(() => Opened?.Invoke(Things));
        base.OnStartup(e);
    }

    protected override void OnExit(ExitEventArgs e)
    {
        tray?.Dispose();
        Lantario?.Dispose();
        single?.Dispose();
        base.OnExit(e);
    }

    /// <summary>
    /// What opening the program means: the small window if the program has one to speak of, otherwise
    /// the main window.
    /// </summary>
    public void Activate()
    {
        if (Options.MenuBar)
            ShowSmallWindow();
        else
            ShowMainWindow();
    }

    [DllImport("shell32.dll", SetLastError = true)]
    static extern int SetCurrentProcessExplicitAppUserModelID(
        [MarshalAs(UnmanagedType.LPWStr)] string appID);

    /// <summary>Creates the main window on first call, brings it forward after.</summary>
    public Window ShowMainWindow()
    {
        if (MainView == null)
        {
            MainView = CreateWindow();
            // A program with no main window returns null here and stays windowless; MainWindow is
            // left unset.
            if (MainView == null) return null;
            MainWindow = MainView;
            MainView.Closing += (_, ev) =>
            {
                // Closing a tray program's window only hides it, keeping its state for the next
                // Activate; Quit sets quitting first so the real shutdown closes it.
                if (quitting || !KeepsRunning) return;
                ev.Cancel = true;
                MainView.Hide();
            };
        }
        Bring(MainView);
        return MainView;
    }

    /// <summary>
    /// The small window, by the tray icon, gone as soon as it has no attention. Which side of the
    /// screen it opens on depends on where the click landed.
    /// </summary>
    public Window ShowSmallWindow()
    {
        if (SmallView == null)
        {
            // A program with no small window of its own shows its main window in the small
            // window's place.
            SmallView = CreateSmallWindow() ?? CreateWindow();
            if (SmallView == null) return null;
            SmallView.ShowInTaskbar = false;
            SmallView.Topmost = true;
            SmallView.ResizeMode = ResizeMode.NoResize;
            SmallView.WindowStyle = WindowStyle.ToolWindow;
            SmallView.Deactivated += (_, _) =>
            {
                // The small window acts like a flyout and hides when focus leaves it; during Quit
                // it is left alone so shutdown can close it.
                if (!quitting) SmallView.Hide();
            };
            SmallView.Closing += (_, ev) =>
            {
                if (quitting) return;
                ev.Cancel = true;
                SmallView.Hide();
            };
        }

        Rect Area = SystemParameters.WorkArea;

        System.Drawing.Point Cursor = System.Windows.Forms.Control.MousePosition;
        // The cursor comes in device pixels and WPF places windows in device-independent units;
        // M11 converts, e.g. at 150% scaling M11 is 0.667, so 1500 device pixels become 1000
        // units. Before the window is first shown there is no source, and 1 is used.
        var DeviceToNormal = PresentationSource.FromVisual(SmallView)?.CompositionTarget?.TransformFromDevice.M11 ?? 1;

        double X = Cursor.X * DeviceToNormal, Y = Cursor.Y * DeviceToNormal;
        // Centred on the cursor, but held 8 units inside the work area so it never runs off either
        // edge.
        SmallView.Left = Math.Clamp(X - SmallView.Width / 2, Area.Left + 8, Area.Right - SmallView.Width - 8);
        // by where the icon is; Area.Bottom is above the taskbar
        SmallView.Top = Y > Area.Top + Area.Height / 2
            ? Area.Bottom - SmallView.Height - 8
            : Area.Top + 8;
        Bring(SmallView);
        return SmallView;
    }

    /// <summary>
    /// Raising a window in windows is <see cref="Window.Activate"/> plus the handful of things that
    /// make that stick: coming out of a minimise, and not ending up behind the window the user just
    /// left because the foreground lock turned an unfocused request into a tray flash.
    /// </summary>
    static void Bring(Window w)
    {
        w.Show();
        if (w.WindowState == WindowState.Minimized) w.WindowState = WindowState.Normal;
        w.Activate();
        // Toggling Topmost on and off lifts the window above the others without leaving it pinned,
        // and keeps its earlier Topmost value.
        bool Was = w.Topmost;
        w.Topmost = true;
        w.Topmost = Was;

        w.Focus();
    }

    /// <summary>
    /// The window on screen, to name in a dialog. Windows programs routinely have none, only the
    /// tray, so a dialog can have no parent; callers pass the result through, which shows the way.
    /// </summary>
    public Window Active => Windows.OfType<Window>().FirstOrDefault(w => w.IsActive) ?? MainView ?? SmallView;

    public void Quit()
    {
        quitting = true;
        Shutdown();
    }

    /// <summary>
    /// Including the user name keeps two users' pipes apart, matching the mutex's per-session
    /// scope.
    /// </summary>
    string PipeName => Options.Id + "." + Environment.UserName;

    // open-with is every later invocation, and only the first one gets a window; the file has to get
    // from here to there
    void Forward(List<string> args)
    {
        try
        {
            using NamedPipeClientStream Pipe = new(".", PipeName, PipeDirection.Out);
            // Waits up to three seconds for the first copy; if it has exited or does not answer,
            // the arguments are dropped and this copy quits anyway.
            Pipe.Connect(3000);
            // The working directory goes along because relative file names only mean something
            // from where this copy was started.
            byte[] Bytes = JsonSerializer.SerializeToUtf8Bytes(new { argv = args, cwd = Environment.CurrentDirectory });
            Pipe.Write(Bytes);
        }
        catch (Exception) { } // already gone
    }

    /// <summary>
    /// One pipe server at a time, made afresh after each client: it allows one instance, so a
    /// second launch waits in Connect until the loop comes round again.
    /// </summary>
    void Listen() => new Thread(() =>
    {
        while (true)
        {
            try
            {
                using NamedPipeServerStream s = new(PipeName, PipeDirection.In, 1, PipeTransmissionMode.Byte);
                s.WaitForConnection();
                using StreamReader body = new(s, Encoding.UTF8);
                var args = JsonDocument.Parse(body.ReadToEnd()).RootElement;
                var cwd = args.TryGetProperty("cwd", out var c) ? c.GetString() ?? "" : "";
                List<string> things = [.. args.GetProperty("argv").EnumerateArray()
                    .Select(a => a.GetString() ?? "")
                    .Where(a => !a.StartsWith("--"))
                    .Select(a => File.Exists(Path.Combine(cwd, a)) ? Path.GetFullPath(Path.Combine(cwd, a)) : a)];
                // The pipe thread cannot touch windows, so the work goes to the UI thread.
                Dispatcher.InvokeAsync(() =>
                {
                    Activate();
                    if (things.Count > 0) Opened?.Invoke(things);
                });
            }
            catch (Exception) { Thread.Sleep(200); }
        }
    })
    { IsBackground = true, Name = "lantario single copy" }.Start();

    /// <summary>Keep the worker's current state in front of whatever is on screen, now and as it changes.</summary>
    async Task ReadEvents()
    {
        // A state already held by the client is shown at once; otherwise it is asked for, and a
        // failure there only means the first state comes with the event stream.
        if (Lantario.Latest() is { } first) Got(first);
        else try
            {
                if (await Lantario.AskLatest().ConfigureAwait(false) is { } ask)
                    Dispatcher.Invoke(() => Got(ask));
            }
            catch (LantarioException) { }

        await Task.Run(async () =>
        {
            // The event loop runs off the UI thread and hands each state over synchronously, so
            // states reach Got one at a time and in order.
            await foreach (var state in Lantario.Events())
                Dispatcher.Invoke(() => Got(state));
        });
    }

    void Got(JsonElement state)
    {
        CurrentState = state;
        // A copy is iterated, so a watcher may add another watcher from inside its callback.
        foreach (var watch in watchers.ToList()) watch(state);
    }

    /// <summary>Have the current state and be told of every later one.</summary>
    public void OnState(Action<JsonElement> watch)
    {
        watchers.Add(watch);
        // A late subscriber gets the current state at once instead of waiting for the next change.
        if (CurrentState is { } state) watch(state);
    }

    /// <summary>
    /// The worker said what went wrong, and the window is not short of words for that: every
    /// <see cref="LantarioException"/> carries it. <paramref name="failed"/> overrides the default, for the
    /// window that still has a place to show it.
    /// </summary>
    public async Task<T> Ask<T>(Func<Task<T>> request, Action<string> failed = null)
    {
        try { return await request(); }
        catch (LantarioException e)
        {
            (failed ?? Problem)(e.Message);
            // A failure returns default, so null for reference and nullable results; callers read
            // null as "already reported".
            return default;
        }
        catch (OperationCanceledException) { return default; }
    }

    /// <summary>For a question whose asking is its whole effect: the screen redraws from what comes back.</summary>
    public async Task<bool> Ask(Func<Task> request, Action<string> failed = null)
    {
        try { await request(); return true; }
        catch (LantarioException e)
        {
            (failed ?? Problem)(e.Message);
            return false;
        }
        catch (OperationCanceledException) { return false; }
    }

    public Task<JsonElement?> Ask(string name, object payload = null, Action<string> failed = null)
        => Ask<JsonElement?>(() => Lantario.CallAsync<object>(name, payload ?? new { }), failed);

    public void Problem(string text)
    {
        if (Active is LantarioWindow w) w.Problem(text);
    }

    /// <summary>
    /// Asks whether there is a newer version, and on every window that can show it says so.
    /// </summary>
    public async void CheckUpdate(Action<string> done = null)
    {
        if (await Ask("lantario.update", failed: e => done?.Invoke("Could not check for updates. " + e))
            is not { } reply)
            return;

        // A missing "newer" reads as not newer; a non-boolean value there throws.
        if (reply.TryGetProperty("newer", out var n) && n.GetBoolean())
        {
            string latest = reply.TryGetProperty("latest", out var l) ? l.GetString() ?? "" : "";
            string url = reply.TryGetProperty("url", out var u) ? u.GetString() ?? "" : "";
            foreach (var w in new Window[] { MainView, SmallView }.OfType<LantarioWindow>())
                w.ShowUpdate(Options.Name + " " + latest + " is out.", url);
            done?.Invoke("Version " + latest + " is out.");
        }
        else done?.Invoke("This is the newest version.");
    }

    /// <summary>
    /// Gets the sign-ins readable, asking for a password first if the machine has no keychain to keep
    /// them in, or for the one that unlocks them. Asks again for as long as the worker turns it down.
    /// </summary>
    public async Task UnlockSignIns()
    {
        // Errors from the keychain query are swallowed, so a failed query simply ends the unlock.
        JsonElement status = default;
        bool Is(string key) => status.TryGetProperty(key, out var v) && v.ValueKind == JsonValueKind.True;
        JsonElement? done;
        do
        {
            if (await Ask("lantario.keychain", failed: _ => { }) is not { } now)
                return;
            status = now;
            if (Is("needsPassword"))
            {
                if (LantarioDialogs.AskText(
                        Active,
                        "Choose a Password for Your Sign-Ins",
                        $"This system has no keychain, so {Options.Name} keeps your sign-ins in a file encrypted with a password. Choose one of at least eight characters. You will be asked for it when {Options.Name} opens.",
                        "Choose",
                        secret: true) is not { } password)
                    return;
                // done stays null when the worker refuses, which asks again; cancelling a dialog
                // returns at once.
                done = await Ask("lantario.setPassword", new { current = "", password });
            }
            else if (Is("locked"))
            {
                if (LantarioDialogs.AskText(Active, "Unlock Your Sign-Ins", "Give the password with which " + Options.Name + " keeps your sign-ins.", "Unlock", secret: true) is not { } password)
                    return;
                done = await Ask("lantario.unlock", new { password });
            }
            else return;
        }
        while (done == null);
    }

    void MakeTray()
    {
        FormsIcon icon = null;
        if (Options.Icon.Length > 0)
        {
            var p = Path.IsPathRooted(Options.Icon)
                ? Options.Icon
                : Path.Combine(AppContext.BaseDirectory, Options.Icon);
            if (File.Exists(p)) icon = new FormsIcon(p);
        }
        // Without a configured icon file, the icon of the program's own executable is used.
        icon ??= Environment.ProcessPath is string exe
            ? FormsIcon.ExtractAssociatedIcon(exe)
            : null;
        // still no icon: the system's own application icon
        trayIcon = icon ?? System.Drawing.SystemIcons.Application;
        tray = new FormsNotifyIcon { Icon = trayIcon, Text = Options.Name, Visible = true };
        // left click opens it, right click is the menu
        tray.MouseClick += (_, e) =>
        {
            if (e.Button != FormsMouse.Left) return;
            if (Options.MenuBar)
            {
                // a second click puts the small window away
                // A click on the icon takes focus from the small window, so it may already be
                // hiding when this runs.
                if (SmallView is { IsVisible: true }) SmallView.Hide();
                else ShowSmallWindow();
            }
            else
            {
                ShowMainWindow();
            }
        };
        // the balloon stands in for a toast, and a click on it is pressing its body
        tray.BalloonTipClicked += (_, _) => NotificationPressed(lastBalloon, -1);
        SetTray(null, null, []);
    }

    /// <summary>Replaces the tray's contents. a null field keeps what it had; an empty list leaves the standard entries on their own.</summary>
    public void SetTray(string icon = null, string tooltip = null, IList<(string text, Action action)> items = null)
    {
        if (tray == null) return;
        if (icon != null && File.Exists(icon))
        {
            // It is the icon that SetTrayBusy draws on and goes back to, so the busy one is drawn
            // again; the icon it replaces is let go, unless it is the system's shared one.
            var before = trayIcon;
            tray.Icon = trayIcon = new FormsIcon(icon);
            busyIcon = null;
            if (before != System.Drawing.SystemIcons.Application) before.Dispose();
        }
        // the tray's text holds at most 127 characters
        if (tooltip != null) tray.Text = tooltip.Length > 127 ? tooltip[..126] + "…" : tooltip;
        if (items == null) return;
        var m = new FormsMenu();
        foreach (var (text, action) in items)
        {
            // An entry of "-" is a separator; an entry with no action is shown greyed out.
            if (text == "-") { m.Items.Add(new System.Windows.Forms.ToolStripSeparator()); continue; }
            FormsItem entry = new(text) { Enabled = action != null };
            if (action != null) entry.Click += (_, _) => Dispatcher.InvokeAsync(action);
            m.Items.Add(entry);
        }
        if (items.Count > 0) m.Items.Add(new System.Windows.Forms.ToolStripSeparator());
        m.Items.Add("Open " + Options.Name, null, (_, _) => Dispatcher.InvokeAsync(Activate));
        m.Items.Add(new System.Windows.Forms.ToolStripSeparator());
        m.Items.Add("Quit " + Options.Name, null, (_, _) => Dispatcher.InvokeAsync(Quit));
        // The old menu is released only after the new one is in place, so the tray never lacks a
        // menu.
        var Before = tray.ContextMenuStrip;
        tray.ContextMenuStrip = m;
        Before?.Dispose();
    }

    /// <summary>
    /// The tray icon with an accent-coloured dot in its corner, of the same size, to read while work
    /// runs.
    /// </summary>
    public void SetTrayBusy(bool busy)
    {
        if (tray == null || trayIcon == null) return;
        // Drawn once for each tray icon and reused: the white ring is 17 across at (15,15) and the
        // accent dot inside it 13 across at (17,17), both in the 32-pixel icon's bottom-right corner.
        if (busy && busyIcon == null)
            using (FormsBitmap Drawn = new(32, 32))
            {
                using (FormsGraphics G = FormsGraphics.FromImage(Drawn))
                {
                    G.SmoothingMode = Drawing.SmoothingMode.AntiAlias;
                    G.DrawIcon(new FormsIcon(trayIcon, 32, 32), new FormsRectangle(0, 0, 32, 32));
                    G.FillEllipse(System.Drawing.Brushes.White, 15, 15, 17, 17);
                    // The program's own accent, where it has one, else the system's default blue.
                    Color dot = Options.Accent.Length > 0 ? Hex(Options.Accent) : Color.FromRgb(0, 120, 212);
                    using System.Drawing.SolidBrush Accent = new(FormsColor.FromArgb(dot.R, dot.G, dot.B));
                    G.FillEllipse(Accent, 17, 17, 13, 13);
                }
                busyIcon = FormsIcon.FromHandle(Drawn.GetHicon());
            }
        tray.Icon = busy ? busyIcon : trayIcon;
    }

    public bool TrayBusy() => tray != null && busyIcon != null && tray.Icon == busyIcon;

    public IReadOnlyList<string> TrayItems()
        => tray?.ContextMenuStrip?.Items.Cast<FormsToolStripItem>()
            .Select(i => i is System.Windows.Forms.ToolStripSeparator ? "-" : i.Text ?? "").ToList() ?? [];

    /// <summary>
    /// Whether the program is set to start with windows, which is a registry value with the name the
    /// program is shown under, so there is nothing for it to have saved about itself.
    /// </summary>
    public bool OpensAtLogin
    {
        get
        {
            using var key = Registry.CurrentUser.OpenSubKey(RunKey);
            return key?.GetValue(Options.Name) is string;
        }
    }

    public string SetOpensAtLogin(bool on)
    {
        try
        {
            using var key = Registry.CurrentUser.CreateSubKey(RunKey);
            if (on)
                key.SetValue(Options.Name,
                    "\"" + Environment.ProcessPath + "\"" + (KeepsRunning ? " --background" : ""));
            else
                key.DeleteValue(Options.Name, throwOnMissingValue: false);
            return "";
        }
        catch (Exception e) { return e.Message; }
    }

    string lastBalloon = "";

    /// <summary>
    /// Shows a notification: a toast when it can, a balloon from the tray icon where the toast could
    /// not be shown, and where there is no tray either, the active window does it.
    /// </summary>
    public void Notify(string id, string title, string body = "",
        IList<(string text, Action action)> buttons = null, Action pressed = null)
    {
        // Recorded before any attempt, so a balloon or a toast press finds its actions whichever
        // way it was shown.
        notified[id] = (pressed, buttons?.ToList() ?? []);
        if (ToastNotify(id, title, body, buttons)) return;
        if (tray != null)
        {
            lastBalloon = id;
            // A balloon with empty text is not shown, so an absent body becomes one space.
            tray.ShowBalloonTip(5000, title, body.Length > 0 ? body : " ", FormsTooltipIcon.None);
        }
        else if (Active is LantarioWindow w)
            w.Toast(body.Length > 0 ? title + ". " + body : title, buttons?.FirstOrDefault().text ?? "", buttons?.FirstOrDefault().action, 8);
    }

    /// <summary>Someone pressed the body of notification <paramref name="id"/>, or the button with index <paramref name="i"/>.</summary>
    public void NotificationPressed(string id, int i)
    {
        // A notification this process does not know, such as one from before a restart, just opens
        // the program.
        if (!notified.TryGetValue(id, out var n)) { Activate(); return; }
        if (i >= 0 && i < n.buttons.Count) n.buttons[i].action();
        else if (n.pressed != null) n.pressed();
        else Activate();
    }

    // a toast says which program it is from by the identifier it was posted for, and by nothing else:
    // without the identifier and its display name registered, the toast has no name to show.
    void RegisterForNotifications()
    {
        try
        {
            // the process says which program it is, for the taskbar button's jump list and the toast
            SetCurrentProcessExplicitAppUserModelID(Options.Id);
            // The display name and icon are registered under the same id the toasts are posted
            // with, so the toasts show this program's name.
            using var k = Registry.CurrentUser.CreateSubKey(@"Software\Classes\AppUserModelId\" + Options.Id);
            k.SetValue("DisplayName", Options.Name);
            if (Environment.ProcessPath is { } exe) k.SetValue("IconUri", exe);
        }
        catch (Exception) { }
    }

    bool ToastNotify(string key, string title, string body, IList<(string text, Action action)> buttons)
    {
        // title and body are put into xml, and a file's name is free to be anything the disk allows: a
        // quote inside an attribute value is the way out
        string Esc(string s) => SecurityElement.Escape(s) ?? "";

        try
        {

            StringBuilder xml = new(
                    $"<toast launch=\"{Esc(key)}|-1\">" +
                    "<visual><binding template=\"ToastGeneric\">" +
                    $"<text>{Esc(title)}</text>");
            if (body.Length > 0) xml.Append($"<text>{Esc(body)}</text>");
            xml.Append("</binding></visual>");
            if (buttons != null && buttons.Count > 0)
            {
                xml.Append("<actions>");
                for (int i = 0; i < buttons.Count; i++)
                    xml.Append($"<action content=\"{Esc(buttons[i].text)}\" arguments=\"{Esc(key)}|{i}\" activationType=\"foreground\"/>");
                xml.Append("</actions>");
            }
            xml.Append("</toast>");

            XmlDocument doc = new();
            doc.LoadXml(xml.ToString());
            // The tag is limited to 64 characters.
            ToastNotification toast = new(doc) { Tag = key.Length > 64 ? key[..64] : key };
            toast.Activated += (_, args) =>
            {
                string what = (args as ToastActivatedEventArgs)?.Arguments ?? key + "|-1";
                var bar = what.LastIndexOf('|');
                Dispatcher.InvokeAsync(() => NotificationPressed(what[..bar], int.TryParse(what[(bar + 1)..], out var i) ? i : -1));
            };
            // Any failure, such as an unregistered id or unsupported system, returns false so
            // Notify falls back to the balloon.
            ToastNotificationManager.CreateToastNotifier(Options.Id).Show(toast);

            return true;
        }
        catch (Exception) { return false; }
    }

    /// <summary>
    /// Puts the program's accent in place of the system's, in every resource the theme reads it
    /// from, at every tier and in light and dark alike.
    /// </summary>
    void ApplyAccent()
    {
        if (Options.Accent.Length == 0) return;

        var ac = Hex(Options.Accent);
        // With no dark-mode accent, one 35% of the way to white is used.
        var acd = Options.AccentDark.Length > 0 ? Hex(Options.AccentDark) : Mix(ac, Colors.White, 0.35);
        Color mid = Mix(ac, acd, 0.3);
        (string name, ResourceKey color, ResourceKey brush, Color value)[] rungs =
        [
            ("SystemAccentColor", SystemColors.AccentColorKey, SystemColors.AccentColorBrushKey, mid),
            ("SystemAccentColorDark1", SystemColors.AccentColorDark1Key, SystemColors.AccentColorDark1BrushKey, ac),
            ("SystemAccentColorDark2", SystemColors.AccentColorDark2Key, SystemColors.AccentColorDark2BrushKey, Mix(ac, Colors.Black, 0.22)),
            ("SystemAccentColorDark3", SystemColors.AccentColorDark3Key, SystemColors.AccentColorDark3BrushKey, Mix(ac, Colors.Black, 0.5)),
            ("SystemAccentColorLight1", SystemColors.AccentColorLight1Key, SystemColors.AccentColorLight1BrushKey, Mix(mid, acd, 0.4)),
            ("SystemAccentColorLight2", SystemColors.AccentColorLight2Key, SystemColors.AccentColorLight2BrushKey, acd),
            ("SystemAccentColorLight3", SystemColors.AccentColorLight3Key, SystemColors.AccentColorLight3BrushKey, Mix(acd, Colors.White, 0.35))
        ];
        foreach (var (name, color, brush, c) in rungs)
        {
            // Each colour is set under its string name and its SystemColors key, covering
            // resources looked up either way.
            Resources[name] = c;
            Resources[color] = c;
            Resources[brush] = Frozen(c);
        }

        // and the fill and text brushes the controls use, which differ between light and dark
        bool dark = Dark;
        Color fill = dark ? acd : ac;
        Color tier = dark ? Mix(acd, Colors.White, 0.35) : Mix(ac, Colors.Black, 0.22);
        Color onFill = dark ? Colors.Black : Colors.White;
        Resources["AccentFillColorDefaultBrush"] = Frozen(fill);
        // Alphas 230, 204 and 179 are about 90%, 80% and 70% opacity.
        Resources["AccentFillColorSecondaryBrush"] = Frozen(Color.FromArgb(230, fill.R, fill.G, fill.B));
        Resources["AccentFillColorTertiaryBrush"] = Frozen(Color.FromArgb(204, fill.R, fill.G, fill.B));
        Resources["AccentTextFillColorPrimaryBrush"] = Frozen(tier);
        Resources["AccentTextFillColorSecondaryBrush"] = Frozen(tier);
        Resources["AccentTextFillColorTertiaryBrush"] = Frozen(tier);
        Resources["TextOnAccentFillColorPrimaryBrush"] = Frozen(onFill);
        Resources["TextOnAccentFillColorSecondaryBrush"] = Frozen(Color.FromArgb(179, onFill.R, onFill.G, onFill.B));
    }

    /// <summary>
    /// A missing '#' is supplied; a string that is not a colour throws here.
    /// </summary>
    static Color Hex(string s) => (Color)ColorConverter.ConvertFromString(s.StartsWith('#') ? s : "#" + s);
    /// <summary>
    /// Linear blend channel by channel, t=0 giving a and t=1 b; e.g. channel 0 toward 255 at 0.35
    /// gives 89. Alpha is dropped, so the result is opaque.
    /// </summary>
    static Color Mix(Color a, Color b, double t) => Color.FromRgb(
        (byte)Math.Round(a.R + (b.R - a.R) * t),
        (byte)Math.Round(a.G + (b.G - a.G) * t),
        (byte)Math.Round(a.B + (b.B - a.B) * t));
    static System.Windows.Media.SolidColorBrush Frozen(Color c)
    {
        var brush = new System.Windows.Media.SolidColorBrush(c);
        // Frozen brushes are immutable and can be shared across threads.
        brush.Freeze();
        return brush;
    }
    /// <summary>The fill the program's buttons use, for drawing of its own that should match them.</summary>
    public Color AccentFill() => TryFindResource("AccentFillColorDefaultBrush") is System.Windows.Media.SolidColorBrush b ? b.Color : Colors.Transparent;

    public bool Dark
    {
        get
        {
            using var key = Registry.CurrentUser.OpenSubKey(
                @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize");
            // Light is the assumption whenever the value is missing.
            return key?.GetValue("AppsUseLightTheme") is int light && light == 0;
        }
    }
}
