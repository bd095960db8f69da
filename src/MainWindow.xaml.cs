using System;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Lantario;

namespace Vellenor;

/// The window, and what it pulls from the worker to show.
public partial class MainWindow : Lantario.LantarioWindow
{
    /// What a command from the palette, the menu bar or the keys does.
    async void Palette(string c)
    {
        // The selection is read once, before any command runs.
        var chosen = Chosen();
        switch (c)
        {
            case "compose": ComposeNew(); break;
            // Without accounts the palette does not open.
            case "palette": if (status.Accounts.Count > 0) new CommandPalette(this).ShowDialog(); break;
            case "search": Tabs.SelectedIndex = 0; search.Focus(); break;
            case "shortcuts": ShowShortcuts(); break;
            case "subscriptions": new SubscriptionsWindow(this).ShowDialog(); break;
            case "rules": new RulesWindow(this, null).ShowDialog(); break;
            case "encryption": new EncryptionWindow(this).ShowDialog(); break;
            case "programs": new ProgramsWindow(this).Show(); break;
            case "settings": ShowSettings(""); break;
            case "images": ShowSettings("Images"); break;
            case "addins": ShowSettings("Add-ins"); break;
            // Preselects the account only when exactly one row is chosen.
            case "copy": new MigrateWindow(this, chosen.Count == 1 ? chosen[0].Account : "") { Owner = this }.Show(); break;
            case "copyContacts": new ContactsCopyWindow(this, accountShown ?? contacts.Email, null).ShowDialog(); break;
            case "people": new PeopleInMailWindow(this, "people", "").Show(); break;
            case "copyCalendars": new CalendarsCopyWindow(this, accountShown ?? "", null, null).ShowDialog(); break;
            case "pdfs": new PdfSaveWindow(this, accountShown ?? "", "either", "").ShowDialog(); break;
            case "pdf":
                // Needs exactly one chosen row and an available WebView. Otherwise nothing
                // happens.
                if (chosen.Count == 1 && Lantario.LantarioWeb.HasWebView)
                    await MessageView.SavePDF(this, chosen[0].Account, chosen[0].Thread, chosen[0].Subject);
                break;
            case "sync": Ask((v) => WorkerApi.SyncNowAsync(v, new SyncNowRequest { Email = "" }), null); break;
            case "tab:mail": Tabs.SelectedIndex = 0; break;
            case "tab:contacts": Tabs.SelectedIndex = 1; break;
            case "tab:calendar": Tabs.SelectedIndex = 2; break;
            case "tab:files": Tabs.SelectedIndex = 3; break;
            case var m when m == "previous" || m == "next":
                {
                    // Moves the selection one row up or down the list, and gives that row focus.
                    var ordered = items.Where(i => i is not Aisle).ToList();
                    if (ordered.Count == 0) break;
                    var current = messages.SelectedItem as MessageItem;
                    // -1 means nothing usable is selected, so the step above falls back to row 0.
                    var from = current == null ? -1 : ordered.IndexOf(current);
                    // An unknown or missing selection starts at the first row, and the index is
                    // clamped at both ends. With 5 rows and row 4 selected, "next" stays on 4.
                    var to = from < 0 ? 0 : m == "next" ? Math.Min(from + 1, ordered.Count - 1) : Math.Max(from - 1, 0);
                    messages.SelectedItem = ordered[to]; messages.ScrollIntoView(ordered[to]);
                    if (messages.ItemContainerGenerator.ContainerFromItem(ordered[to]) is ListBoxItem container) container.Focus();
                    break;
                }
            case "archive":
            case "unread":
            case "trash":
            case "spam":
            case "read":
                if (chosen.Count > 0) Act(chosen, c, "", true, 1);
                break;
            case "toggleRead":
                // If any chosen row is unread, all of them are marked read. Otherwise all are
                // marked unread.
                if (chosen.Count > 0) Act(chosen, chosen.Any(r => r.Unread) ? "read" : "unread", "", true, 1);
                break;
            case "star":
                // Unstars only when every chosen row is starred. A mixed selection gets starred.
                if (chosen.Count > 0) Act(chosen, chosen.All(r => r.Starred) ? "unstar" : "star", "", true, 1);
                break;
            case "forward":
            case "reply":
            case "replyAll":
                {
                    if (chosen.Count != 1) break;
                    var row = chosen[0];
                    // Answers the last message of the thread, or the row's own id when the thread
                    // lists no messages.
                    var id = row.Messages.LastOrDefault() ?? row.Id;
                    var answer = await Ask(v => WorkerApi.AnswerAsync(v, new AnswerRequest { Email = row.Account, Id = id, Kind = c }), null);
                    // A null answer opens no compose window.
                    if (answer != null) new Compose(this, row.Account, answer).Show();
                    break;
                }
            default:
                {
                    // go: opens one of the mailboxes of the accounts shown, or of the first ready one.
                    if (!c.StartsWith("go:")) break;
                    // An open mailbox decides which accounts the jump targets.
                    var accounts = mailbox?.Accounts;
                    if (accounts == null)
                    {
                        var readyAccounts = Ready("mail");
                        // With more than one ready account, all of them are used. Otherwise only
                        // the first one is used, and the list is empty if none are ready.
                        accounts = readyAccounts != null && readyAccounts.Count > 1 ? readyAccounts : Ready("mail").Take(1).ToList();
                    }
                    // Sidebars are keyed by the account list joined with commas, so the order of
                    // the accounts must match the key.
                    if (sidebars.TryGetValue(string.Join(",", accounts), out var s)
                        && s.Mailboxes.FirstOrDefault(x => "go:" + x.Kind == c) is { } b)
                        OpenMailbox(accounts, b);
                    break;
                }
        }
    }

    Status status = new();
    readonly TabControl Tabs = new();
    readonly ContactsTab contacts;
    readonly CalendarTab calendar;
    SettingsWindow? settings;
    // Whether the welcome screen is up; null until the first state decides.
    bool? welcome;
    // What waits for the first state: things opened before it, which need the accounts.
    event Action? firstState;
    // The keys as the palette names them: "c", "I" for Shift+I, "g i" for g then i.
    readonly Dictionary<string, string> keys = [];
    string typedSoFar = "";

    public MainWindow()
    {
        InitializeComponent();
        Theme.Apply();
        TextScale.Start();
        App.DarkChanged += _ => Theme.Apply();
        contacts = new ContactsTab(this);
        calendar = new CalendarTab(this);
        Tabs.Items.Add(new TabItem { Header = "Mail", Content = MailTab() });
        Tabs.Items.Add(new TabItem { Header = "Contacts", Content = contacts });
        Tabs.Items.Add(new TabItem { Header = "Calendar", Content = calendar });
        Tabs.Items.Add(new TabItem { Header = "Files", Content = new FilesTab(this) });
        foreach (var (_, key, command) in CommandPalette.Commands)
            if (key.Length > 0) keys[key.StartsWith("Shift+") ? key["Shift+".Length..] : key] = command;
        PreviewTextInput += Typed;
        InputBindings.Add(new KeyBinding(new LantarioCommand(() => Palette("palette")), Key.K, ModifierKeys.Control));
        App.OnState(Got);
    }

    /// <summary>The worker's state as last heard. Never null.</summary>
    public Status Status => status;

    void Got(JsonElement state)
    {
        status = WorkerApi.ReadState(state);
        PdfSaveDriver.Update(this);
        settings?.Changed(status);
        calendar.Note.Refresh();
        contacts.State();
        // Rebuilt only when having accounts changes, so what is on screen keeps its place.
        bool none = status.Accounts.Count == 0;
        if (none != welcome)
        {
            welcome = none;
            if (none) ShowWelcome();
            else { Body = Tabs; _ = LoadAddins(); }
        }
        if (!none) MailState();
        var then = firstState;
        firstState = null;
        then?.Invoke();
    }

    /// <summary>Runs <paramref name="then"/> once the worker's first state is here, at once after it.</summary>
    internal void AfterFirstState(Action then)
    {
        if (welcome == null) firstState += then; else then();
    }

    async void ShowWelcome()
    {
        var presets = await Ask(v => WorkerApi.ImapPresetsAsync(v)) ?? [];
        // An account may have come while the presets were on their way.
        // No state says whether Google sign-in is offered, so it always is.
        if (welcome == true) Body = new WelcomePanel(this, true, status.Microsoft, presets);
    }

    /// <summary>One request; a failure is shown on this window (or by <paramref name="failed"/>)
    /// and gives null.</summary>
    public async Task<T?> Ask<T>(Func<LantarioClient, Task<T>> request, Action<string>? failed = null)
    {
        var value = await App.Ask(() => request(App.Lantario), failed ?? Problem);
        Keep(value);
        return value;
    }

    /// <summary>One request whose failure the caller shows: error is null on success.</summary>
    public async Task<(T? value, string? error)> TryAsk<T>(Func<LantarioClient, Task<T>> request)
    {
        try
        {
            var value = await request(App.Lantario);
            Keep(value);
            return (value, null);
        }
        catch (LantarioException e) { return (default, e.Message); }
        catch (OperationCanceledException e) { return (default, e.Message); }
    }

    // A Status in a reply is the whole state, so windows that redraw straight after a request
    // read it at once rather than after the next event.
    void Keep<T>(T value) { if (value is Status s) status = s; }

    /// <summary>The mail accounts.</summary>
    public List<string> MailAccounts() => Ready("mail");

    /// <summary>The accounts with a copy on this computer, done choosing, that keep this part
    /// ("mail", "contacts" or "calendars").</summary>
    public List<string> Ready(string part) =>
        status.Accounts.Where(a => a.Dir.Length > 0 && a.State != "choosing" && Keeps(a, part)).Select(a => a.Email).ToList();

    public static bool Keeps(AccountStatus a, string part) => part switch
    {
        "mail" => a.Parts.Mail,
        "contacts" => a.Parts.Contacts,
        "calendars" => a.Parts.Calendars,
        _ => false,
    };

    /// <summary>Taken before a change, so that OfferUndo offers exactly what came after it.</summary>
    public long UndoMark => status.Undo.Seq;

    /// <summary>Raised when an undo or redo step has gone through.</summary>
    public event Action? HistoryStepped;

    /// <summary>Offers to undo what the worker has done since <paramref name="mark"/>. True when
    /// there was something. Every caller passes null as the second argument.</summary>
    public async Task<bool> OfferUndo(long mark, Window? owner = null)
    {
        // The worker's own count says whether anything since the mark can be undone.
        if ((await TryAsk(v => WorkerApi.StatusAsync(v))).value == null || status.Undo.Seq <= mark) return false;
        App.Undo.Push(status.Undo.UndoWords.Length > 0 ? status.Undo.UndoWords : "Done.", Undo());
        return true;
    }

    // Each step asks the worker and hands back its reverse, so Ctrl+Z and Ctrl+Y go back and forth.
    LantarioStep Undo() => () => { Step(v => WorkerApi.UndoAsync(v)); return Redo(); };
    LantarioStep Redo() => () => { Step(v => WorkerApi.RedoAsync(v)); return Undo(); };

    async void Step(Func<LantarioClient, Task<Undone>> call)
    {
        if (await Ask(call) != null) HistoryStepped?.Invoke();
    }

    /// <summary>Runs a command by its palette name.</summary>
    public void Command(string command) => Palette(command);

    // The single keys act only outside text boxes, and only while the mail tab is shown.
    void Typed(object sender, TextCompositionEventArgs e)
    {
        if (Body != Tabs || Tabs.SelectedIndex != 0 || Keyboard.FocusedElement is TextBoxBase or PasswordBox) { typedSoFar = ""; return; }
        var typed = typedSoFar + e.Text;
        typedSoFar = "";
        if (keys.TryGetValue(typed, out var command)) { e.Handled = true; Palette(command); }
        // "g" waits for the letter that says where to go.
        else if (keys.Keys.Any(k => k.StartsWith(typed + " "))) { e.Handled = true; typedSoFar = typed + " "; }
    }

    void ShowShortcuts()
    {
        var grid = Ui.Form();
        grid.Margin = new Thickness(Ui.S4);
        Ui.Row(grid, "Ctrl+K", new TextBlock { Text = "Go To" });
        foreach (var (title, key, _) in CommandPalette.Commands)
            if (key.Length > 0) Ui.Row(grid, key, new TextBlock { Text = title, Margin = new Thickness(0, 4, 0, 4) });
        new Window
        {
            Owner = this, Title = "Keyboard Shortcuts", Content = grid, SizeToContent = SizeToContent.WidthAndHeight,
            ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterOwner,
        }.ShowDialog();
    }

    // One settings window at a time; it is kept so that each state reaches it.
    void ShowSettings(string tab)
    {
        if (settings == null)
        {
            settings = new SettingsWindow(this);
            settings.Closed += (_, _) => settings = null;
            settings.Show();
        }
        else settings.Activate();
        settings.Show(tab);
    }

    /// <summary>Adds an account: IMAP in its own window, the others in the browser.</summary>
    public async void SignIn(string hint, string provider, string preset)
    {
        if (provider == "imap") { new ImapWindow(this, hint, preset) { Owner = this }.ShowDialog(); return; }
        var started = await Ask(v => WorkerApi.SignInAsync(v, new SignInRequest { Hint = hint, Provider = provider }));
        if (started != null) Open(started.Url);
    }

    public string? ChooseFolder(string title) => LantarioDialogs.ChooseFolder(this, title);

    /// <summary>Opens a link, file or folder with what the system has for it.</summary>
    public static void Open(string target) => LantarioOpen.Uri(target);

    /// <summary>Archives or deletes mail from <paramref name="from"/> ("" for every list's mail)
    /// older than the days given, once the person has seen how much. True when it was done.</summary>
    public async Task<bool> CleanUp(Window owner, List<string> emails, string from, int olderThanDays, string action = "trash")
    {
        CleanUpRequest Request(bool dry) => new() { Emails = emails, From = from, OlderThan = olderThanDays, Do = action, DryRun = dry };
        var found = await Ask(v => WorkerApi.CleanUpAsync(v, Request(true)));
        if (found == null) return false;
        var verb = action == "archive" ? "Archive" : "Delete";
        if (found.Count == 0)
        {
            LantarioDialogs.Question(owner, "Nothing to " + verb.ToLowerInvariant(), "No messages match.", ["OK"]);
            return false;
        }
        var what = found.Count == 1 ? "1 message" : $"{found.Count:N0} messages";
        if (LantarioDialogs.Question(owner, $"{verb} {what}?", "Undo puts them back.", ["Cancel", verb], destructive: action == "trash" ? 1 : -1) != 1)
            return false;
        var mark = UndoMark;
        var done = await Ask(v => WorkerApi.CleanUpAsync(v, Request(false)));
        // Part of it may have gone through even when it failed.
        await OfferUndo(mark);
        return done != null;
    }

    /// <summary>The installed add-ins.</summary>
    public List<Addin> Addins { get; private set; } = [];

    public async Task LoadAddins() => Addins = await Ask(v => WorkerApi.AddinsAsync(v)) ?? Addins;

    /// <summary>Offers to take back a message sent with a delay, until <paramref name="deadline"/>
    /// (milliseconds since 1970, as the program's times are).</summary>
    public void ShowUndo(string email, string outbox, string subject, long deadline)
    {
        var seconds = (int)Math.Ceiling((deadline - DateTimeOffset.UtcNow.ToUnixTimeMilliseconds()) / 1000.0);
        if (seconds <= 0) return;
        Toast("Sent: " + Format.Subject(subject), "Undo", async () =>
        {
            var draft = await Ask(v => WorkerApi.UnsendAsync(v, new UnsendRequest { Email = email, Outbox = outbox }));
            if (draft != null) new Compose(this, email, Format.Recast<Answer>(draft)).Show();
        }, seconds);
    }
}
