/*
 * Lets the user pick a destination account and choose which mail folders, contact groups and
 * calendars to copy from the source account. It also shows how much would be copied, then starts
 * the migration and follows it. The constructor builds the layout and selects both accounts.
 * Changing the source runs Load, which asks the worker for the choices and rebuilds the
 * checkboxes; every tick or destination change runs Preview, which calls Fit and then asks the
 * worker for counts. Begin confirms any deleting move, sends the request that Selection builds,
 * and remembers the migration id in shown. A half-second timer runs Refresh, which reads the main
 * window's shared status through Latest, swaps the chooser for progress bars, and turns Start into
 * Done once the copy is over.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Vellenor;
using Lantario;

namespace Vellenor;

/// <summary>Copies one account's mail, contacts and calendars into another, from a copy mirrored here.</summary>
class MigrateWindow : Window
{
    /// <summary>
    /// The main window supplies the shared Status that Refresh and Latest read, and the Ask and
    /// TryAsk calls that reach the worker.
    /// </summary>
    readonly MainWindow w;
    /// <summary>
    /// The source box is never placed in the layout, and nothing changes its selection after the
    /// constructor, so the source stays fixed while the window is open and fromText shows it.
    /// </summary>
    readonly ComboBox from = new() { Margin = new Thickness(0, 2, 0, 6) };
    readonly ComboBox to = new() { Margin = new Thickness(0, 2, 0, 6) };
    readonly TextBlock fromText = new() { FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 2, 0, 6) };
    readonly StackPanel chooser = new();
    readonly ScrollViewer chooserScroll;
    readonly TextBlock summary = new() { Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 0) };
    readonly StackPanel progress = new() { Visibility = Visibility.Collapsed };
    readonly TextBlock line = new() { TextWrapping = TextWrapping.Wrap };
    /// <summary>
    /// Keyed by "mail", "contacts" and "events", the same kinds Refresh reads from a migration's
    /// status.
    /// </summary>
    readonly Dictionary<string, (ProgressBar Bar, TextBlock Text)> bars = [];
    readonly ContentControl waiting = new();
    /// <summary>
    /// The id whose contact choices are on show, so Refresh rebuilds that panel only when the id
    /// changes.
    /// </summary>
    string waitingFor = "";
    readonly Button pause, stop, start;
    readonly TextBlock problem = new() { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 0) };
    /// <summary>
    /// For each section, the item checkboxes keyed by folder id, group resource name or calendar
    /// id. The same three keys index kinds, and Selection and Fit rely on them matching.
    /// </summary>
    readonly Dictionary<string, Dictionary<string, CheckBox>> ticks = new() { ["folders"] = [], ["groups"] = [], ["calendars"] = [] };
    /// <summary>
    /// Section header checkboxes; this stays empty until Load has run, which is why Preview and
    /// Begin check for keys before reading it.
    /// </summary>
    readonly Dictionary<string, CheckBox> kinds = [];
    /// <summary>
    /// These are replaced in Load; the empty ones made here let Selection and Fit read them before
    /// any choices arrive.
    /// </summary>
    CheckBox every = new(), downloadFirst = new(), others = new(), move = new(), moveEvents = new();
    KeepStars keepStars = new();
    readonly RadioButton keep = new() { Content = "Continuously, as new mail arrives", IsChecked = true, GroupName = "how", FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 6, 0, 2) };
    readonly RadioButton once = new() { Content = "Once, and again only when I choose Update Now", GroupName = "how", FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 2, 0, 2) };
    /// <summary>
    /// Only accounts with a local folder that are not still being chosen; the combo box items are
    /// added in this same order.
    /// </summary>
    readonly List<AccountStatus> accounts;
    /// <summary>
    /// Null until the worker answers Load; Preview does nothing while it is null.
    /// </summary>
    MigrationChoices? choices;
    /// <summary>
    /// Set by Refresh; once true, the Start button reads Done and Begin clears the copy and closes
    /// instead of starting one.
    /// </summary>
    bool over;
    /// <summary>
    /// The id of the migration Begin started, empty until then, so Latest falls back to the source
    /// account's latest mail copy.
    /// </summary>
    string shown = "";
    // Each preview takes a new number, so only the answer to the latest one is shown.
    int previews;

    public MigrateWindow(MainWindow w, string startFrom = "")
    {
        this.w = w;
        Title = "Continuously Copy into Another Account";
        Width = 540;
        Height = 620;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        var dock = new DockPanel { Margin = new Thickness(16) };

        var top = new StackPanel();
        top.Children.Add(new TextBlock
        {
            Text = "vellenor copies from the copy it has here, so nothing is downloaded again. Nothing is moved, and the account copied from stays as it is. Run it again later and only what is new is copied.",
            Foreground = Ui.Secondary,
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 0, 0, 8),
        });
        // Only these accounts are listed, so a source passed in that is filtered out is treated
        // like an unknown one below.
        accounts = w.Status.Accounts.Where(a => a.Dir != "" && a.State != "choosing").ToList();
        foreach (var a in accounts)
        {
            // An account with an empty service name is labelled Gmail.
            var service = a.Service.Length > 0 ? a.Service : "Gmail";
            // The email goes in Tag and the label in Content; fromText below copies the Content of
            // the chosen item.
            from.Items.Add(new ComboBoxItem { Content = a.Email + " (" + service + ")", Tag = a.Email });
            to.Items.Add(new ComboBoxItem { Content = a.Email + " (" + service + ")", Tag = a.Email });
        }
        top.Children.Add(new TextBlock { Text = "From" });
        top.Children.Add(fromText);
        top.Children.Add(new TextBlock { Text = "To" });
        top.Children.Add(to);
        top.Children.Add(keep);
        top.Children.Add(once);
        var how = new TextBlock { Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap, Margin = new(20, 0, 0, 8) };
        // SetHow is called once straight after wiring so the text matches the default,
        // Continuously.
        void SetHow() => how.Text = keep.IsChecked == true
            ? "When the first copy has finished, vellenor continues to copy anything new in the chosen folders, and any new contacts and events, into the other account. Changes to contacts and events are carried across, and a contact that the other account already has is merged with it rather than copied again. Nothing is deleted, and mail that is moved in this account stays where it is in the other one."
            : "vellenor copies everything chosen now. The account's page then has an Update Now button, which copies whatever is new and carries across changes to contacts and events. Nothing is deleted.";
        keep.Checked += (_, _) => SetHow();
        once.Checked += (_, _) => SetHow();
        SetHow();
        top.Children.Add(how);
        DockPanel.SetDock(top, Dock.Top);
        dock.Children.Add(top);

        var bottom = new StackPanel();
        bottom.Children.Add(summary);
        progress.Children.Add(line);
        // These kind keys must match those Refresh looks up in bars.
        foreach (var (kind, name) in new[] { ("mail", "Mail"), ("contacts", "Contacts"), ("events", "Calendars") })
        {
            var bar = new ProgressBar { Height = 14, Margin = new Thickness(0, 6, 0, 0), Visibility = Visibility.Collapsed };
            var text = new TextBlock { FontSize = Ui.Font(11), Visibility = Visibility.Collapsed };
            bars[kind] = (bar, text);
            progress.Children.Add(bar);
            progress.Children.Add(text);
        }
        progress.Children.Add(waiting);
        var controls = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 8, 0, 0) };
        // Pause and Stop act on whatever Latest returns, not on the current selection.
        pause = Ui.Button("Pause", () => PauseOrResume());
        stop = Ui.Button("Stop", () => Control("cancel"));
        controls.Children.Add(pause);
        controls.Children.Add(stop);
        controls.Children.Add(new TextBlock
        {
            Text = "You can close this window, and the copying goes on.",
            Foreground = Ui.Secondary,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(6, 0, 0, 0),
        });
        progress.Children.Add(controls);
        bottom.Children.Add(progress);
        bottom.Children.Add(problem);
        var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
        row.Children.Add(Ui.Button("Close", Close));
        start = Ui.Button("Start Copying", Begin);
        start.IsDefault = true;
        row.Children.Add(start);
        bottom.Children.Add(row);
        DockPanel.SetDock(bottom, Dock.Bottom);
        dock.Children.Add(bottom);

        chooserScroll = new ScrollViewer { Content = chooser, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        dock.Children.Add(chooserScroll);
        Content = dock;

        // Hooking these before setting the selections means the selections below already run Load
        // and Preview.
        from.SelectionChanged += (_, _) => Load();
        to.SelectionChanged += (_, _) => Preview();
        // FindIndex gives -1 when startFrom is empty or not listed, and Max turns that into 0, the
        // first account; for example startFrom of the third account gives 2.
        int startAt = Math.Max(0, accounts.FindIndex(a => a.Email == startFrom));
        if (accounts.Count > 0)
        {
            from.SelectedIndex = startAt;
        }
        fromText.Text = (from.SelectedItem as ComboBoxItem)?.Content as string ?? "";
        if (accounts.Count > 1)
        {
            // The destination defaults to another account: index 1 when the source is the first,
            // otherwise index 0. With a single account no destination is selected, and Preview
            // leaves the summary empty.
            to.SelectedIndex = startAt == 0 ? 1 : 0;
        }

        // Polls the shared status twice a second; stopping on Closed keeps Refresh from running
        // after the window has gone.
        var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        timer.Tick += (_, _) => Refresh();
        timer.Start();
        Closed += (_, _) => timer.Stop();
    }

    static string Account(ComboBox box) => Ui.Chosen(box, "");

    /// <summary>The folders, groups and calendars in each account a copy can choose between.</summary>
    async void Load()
    {
        var email = Account(from);
        if (email.Length == 0)
        {
            return;
        }
        // When the worker gives no answer, the previous choices and checkboxes are left as they
        // were.
        if (await w.Ask(v => WorkerApi.MigrationChoicesAsync(v, new MigrationChoicesRequest { Email = email })) is not { } c)
        {
            return;
        }
        choices = c;
        // Clearing each inner dictionary rather than ticks itself keeps the three keys in place;
        // Section then refills them and overwrites the kinds entries.
        chooser.Children.Clear();
        foreach (var t in ticks.Values)
        {
            t.Clear();
        }
        // Adds a ticked header and one indented checkbox per item, ticked as on decides; every
        // checkbox reruns Preview when clicked.
        void Section<T>(string name, string key, IEnumerable<T> items, Func<T, string> text, Func<T, string> id, Func<T, bool> on)
        {
            var all = new CheckBox { Content = name, IsChecked = true, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 8, 0, 2) };
            all.Click += (_, _) => Preview();
            kinds[key] = all;
            chooser.Children.Add(all);
            foreach (var item in items)
            {
                var one = new CheckBox { Content = text(item), IsChecked = on(item), Margin = new Thickness(24, 1, 0, 1) };
                one.Click += (_, _) => Preview();
                ticks[key][id(item)] = one;
                chooser.Children.Add(one);
            }
        }
        // Mail folders start ticked only when the worker marks them Default, while all contact
        // groups and calendars start ticked.
        Section("Mail", "folders", c.Folders, f => $"{f.Name}  ({f.Count:N0})", f => f.Id, f => f.Default);
        every = new CheckBox
        {
            Content = "Put a message that is in several of these folders into each of them",
            IsChecked = true,
            Margin = new Thickness(24, 1, 0, 1),
        };
        chooser.Children.Add(every);
        // Hidden when every message is already here, and unticked by default, so nothing is
        // downloaded unless chosen.
        downloadFirst = new CheckBox
        {
            Content = $"Download the {c.Stubs:N0} messages that are not here first",
            Margin = new Thickness(24, 1, 0, 1),
            Visibility = c.Stubs > 0 ? Visibility.Visible : Visibility.Collapsed,
        };
        downloadFirst.Click += (_, _) => Preview();
        chooser.Children.Add(downloadFirst);
        Section("Contacts", "groups", c.Groups, g => $"{g.Name}  ({g.Count:N0})", g => g.ResourceName, _ => true);
        others = new CheckBox
        {
            Content = $"People Gmail remembers from your mail  ({c.OtherContacts:N0})",
            IsChecked = true,
            Margin = new Thickness(24, 1, 0, 1),
            ToolTip = "The people you have written to, whom Gmail keeps as \"other contacts\". They are copied as contacts, but for anyone already there with the same address.",
            Visibility = c.OtherContacts > 0 ? Visibility.Visible : Visibility.Collapsed,
        };
        others.Click += (_, _) => Preview();
        chooser.Children.Add(others);
        // KeepStars raises Changed when its setting changes, and that reruns Preview like a tick.
        keepStars = new KeepStars { Margin = new Thickness(24, 4, 0, 1) };
        keepStars.Changed += Preview;
        chooser.Children.Add(keepStars);
        move = new CheckBox { Content = $"Then delete them from {Account(from)}", Margin = new Thickness(24, 4, 0, 1) };
        // Ticking a move switches to Once, since Selection turns Keep off anyway whenever a move
        // is ticked.
        move.Checked += (_, _) => once.IsChecked = true;
        chooser.Children.Add(move);
        chooser.Children.Add(new TextBlock
        {
            Text = "Each contact is deleted once it is in the other account, copied there or merged into a contact it already has. A contact that does not get there is kept. vellenor first saves the contacts as a file in your Downloads folder. People Gmail remembers from your mail cannot be deleted, and stay. Moving contacts is done once.",
            Foreground = Ui.Secondary,
            TextWrapping = TextWrapping.Wrap,
            FontSize = Ui.Font(11),
            Margin = new Thickness(44, 0, 0, 4),
        });
        Section("Calendars", "calendars", c.Calendars, k => $"{k.Name}  ({k.Events:N0} events)", k => k.Id, _ => true);
        moveEvents = new CheckBox { Content = $"Then delete them from {Account(from)}", Margin = new Thickness(24, 4, 0, 1) };
        moveEvents.Checked += (_, _) => once.IsChecked = true;
        chooser.Children.Add(moveEvents);
        chooser.Children.Add(new TextBlock
        {
            Text = "Each event is deleted once it is in the other account, copied there or matched to an event it already has. An event that does not get there is kept, and so are events in calendars this account cannot change and invitations from other people, since deleting one can tell its organiser. vellenor first saves the calendars as files in your Downloads folder. Moving events is done once.",
            Foreground = Ui.Secondary,
            TextWrapping = TextWrapping.Wrap,
            FontSize = Ui.Font(11),
            Margin = new Thickness(44, 0, 0, 4),
        });
        problem.Text = c.Incomplete;
        // A first preview shows counts and applies Fit to the new checkboxes straight away.
        Preview();
    }

    /// <summary>What is being copied, for the worker. Nothing is ticked once every folder, group or calendar
    /// is, the same as nothing.</summary>
    StartMigrationRequest Selection()
    {
        // Returns the ids of the ticked items in one section.
        List<string> Chosen(string key) => ticks[key].Where(t => t.Value.IsChecked == true).Select(t => t.Key).ToList();
        var groups = Chosen("groups");
        var calendars = Chosen("calendars");
        return new StartMigrationRequest
        {
            From = Account(from),
            To = Account(to),
            Mail = kinds["folders"].IsChecked == true,
            Folders = Chosen("folders"),
            EveryFolder = every.IsChecked == true,
            Contacts = kinds["groups"].IsChecked == true,
            Groups = groups.Count == ticks["groups"].Count ? [] : groups,
            OtherContacts = kinds["groups"].IsChecked == true && others.IsChecked == true && others.Visibility == Visibility.Visible,
            Calendars = kinds["calendars"].IsChecked == true,
            CalendarIds = calendars.Count == ticks["calendars"].Count ? [] : calendars,
            DownloadFirst = downloadFirst.IsChecked == true,
            Keep = keep.IsChecked == true && move.IsChecked != true && moveEvents.IsChecked != true,
            MoveContacts = kinds["groups"].IsChecked == true && move.IsChecked == true,
            MoveEvents = kinds["calendars"].IsChecked == true && moveEvents.IsChecked == true,
            StarredGroup = kinds["groups"].IsChecked == true && keepStars.Keep,
        };
    }

    /// <summary>Rules out, and puts back, what the destination can take.</summary>
    void Fit()
    {
        // Each account's abilities come from the choices; an account not found there, or no
        // choices yet, counts as able.
        var to = choices?.Accounts.FirstOrDefault(a => a.Email == Account(this.to));
        var from = choices?.Accounts.FirstOrDefault(a => a.Email == Account(this.from));
        foreach (var (key, name, fits) in new[]
        {
            ("folders", "Mail", (to?.Mail ?? true) && (from?.Mail ?? true)),
            ("groups", "Contacts", to?.Contacts ?? true),
            ("calendars", "Calendars", to?.Calendars ?? true),
        })
        {
            var kind = kinds[key];
            // Only a change of state moves the tick: a section that stops fitting is unticked, and
            // one that fits again is ticked back. For example, switching to a destination without
            // calendars unticks Calendars, and switching back ticks it, while a section that stays
            // fitting keeps the user's tick.
            if (kind.IsEnabled && !fits)
            {
                kind.IsChecked = false;
            }
            else if (!kind.IsEnabled && fits)
            {
                kind.IsChecked = true;
            }
            kind.IsEnabled = fits;
            kind.Content = fits ? name : name + " (not kept by vellenor for one of these accounts, or not offered by " + Account(this.to) + ")";
            // Items are disabled with their header but keep their own ticks, so they come back as
            // they were.
            foreach (var one in ticks[key].Values)
            {
                one.IsEnabled = fits;
            }
            if (key == "groups")
            {
                others.IsEnabled = fits;
            }
        }
    }

    /// <summary>How much is there to copy, so the owner knows to wait.</summary>
    async void Preview()
    {
        // The number is taken before any early return, so even a preview that stops here makes
        // older answers still in flight out of date.
        var mine = ++previews;
        if (choices is null || !kinds.ContainsKey("folders"))
        {
            return;
        }
        Fit();
        // No request is sent without two different accounts.
        if (Account(from).Length == 0 || Account(to).Length == 0 || Account(from) == Account(to))
        {
            summary.Text = Account(from) == Account(to) ? "Choose two different accounts." : "";
            return;
        }
        // Built from the same Selection as Begin sends, so the counts describe what would actually
        // be copied.
        var sel = Format.Recast<MigrationPreviewRequest>(Selection());
        // Each change asks for a new preview, and answers may come back out of order; a slower,
        // older answer finds its number behind and is dropped.
        if (await w.Ask(v => WorkerApi.MigrationPreviewAsync(v, sel)) is not { } preview || mine != previews)
        {
            return;
        }
        keepStars.Show(preview);
        // The starred-contacts option shows only while Contacts is ticked and allowed for this
        // pair.
        keepStars.Visibility = kinds["groups"].IsChecked == true && kinds["groups"].IsEnabled ? Visibility.Visible : Visibility.Collapsed;
        var counts = new List<string>();
        // Only ticked sections are counted; for example, Mail and Contacts ticked gives "Copies
        // 1,200 copies of 1,000 messages, 40 contacts", and N0 adds the thousands separators.
        if (kinds["folders"].IsChecked == true)
        {
            counts.Add($"{preview.Copies:N0} copies of {preview.Messages:N0} messages");
        }
        if (kinds["groups"].IsChecked == true)
        {
            counts.Add($"{preview.Contacts:N0} contacts");
        }
        if (kinds["calendars"].IsChecked == true)
        {
            counts.Add($"{preview.Events:N0} events");
        }
        var text = "Copies " + string.Join(", ", counts);
        // The worker's figures for what is already done, the time left and any note are added only
        // when present.
        if (preview.Done > 0)
        {
            text += $" ({preview.Done:N0} already copied)";
        }
        if (preview.TimeLeft.Length > 0)
        {
            text += ", about " + preview.TimeLeft;
        }
        if (preview.Note.Length > 0)
        {
            text += ". " + preview.Note;
        }
        summary.Text = text;
    }

    async void Begin()
    {
        // After a copy is over the button reads Done: it asks the worker to clear that copy and
        // closes the window.
        if (over)
        {
            Control("clear");
            Close();
            return;
        }
        // Nothing can be started before Load has built the sections.
        if (!kinds.ContainsKey("groups") || !kinds.ContainsKey("calendars"))
        {
            return;
        }
        problem.Text = "";
        // One warning covers a move of both contacts and events; otherwise each kind has its own.
        // Cancelling any of them returns before anything is sent.
        if (kinds["groups"].IsChecked == true && move.IsChecked == true && kinds["calendars"].IsChecked == true && moveEvents.IsChecked == true)
        {
            // Moving deletes from the account things were copied out of, and nothing deleted is brought back.
            if (MessageBox.Show(this, $"Move the contacts and events from {Account(from)} to {Account(to)}?\n\nEach is copied to {Account(to)}, or merged into one it already has, and then deleted from {Account(from)}. Anything that does not get there is kept. Before anything is deleted, vellenor saves {Account(from)}'s contacts and calendars as files in your Downloads folder.", "Move", MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
            {
                return;
            }
        }
        else if (kinds["groups"].IsChecked == true && move.IsChecked == true)
        {
            if (MessageBox.Show(this, $"Move the contacts from {Account(from)} to {Account(to)}?\n\nEach is copied to {Account(to)}, or merged into a contact it already has, and then deleted from {Account(from)}. A contact that does not get there is kept. Before anything is deleted, vellenor saves {Account(from)}'s contacts as a file in your Downloads folder.", "Move", MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
            {
                return;
            }
        }
        else if (kinds["calendars"].IsChecked == true && moveEvents.IsChecked == true)
        {
            if (MessageBox.Show(this, $"Move the calendars from {Account(from)} to {Account(to)}?\n\nEach event is copied to {Account(to)}, or matched to one it already has, and then deleted from {Account(from)}. An event that does not get there is kept, and so are events in calendars this account cannot change and invitations from other people, since deleting one can tell its organiser. Before anything is deleted, vellenor saves {Account(from)}'s calendars as a file in your Downloads folder.", "Move", MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
            {
                return;
            }
        }
        var selection = Selection();
        // An error is shown below, but shown is still set from any result that came back.
        var (result, error) = await w.TryAsk(v => WorkerApi.StartMigrationAsync(v, selection));
        if (error is not null)
        {
            problem.Text = error;
        }
        // The newest migration for this source and destination is the one just started; if none
        // matches, shown stays empty and Latest uses its fallback.
        shown = result?.Migrations.LastOrDefault(m => m.From == selection.From && m.To == selection.To)?.Id ?? "";
    }

    void PauseOrResume()
    {
        // The button's action follows the state of the copy on show, matching the label Refresh
        // gives it.
        Control(Latest().State == "paused" ? "resume" : "pause");
    }

    /// <summary>Asks the worker to pause, resume, cancel or clear the copy shown.</summary>
    void Control(string action)
    {
        // With no migration on show, nothing is sent. The answer is not awaited, and the next
        // Refresh shows the new state.
        var id = Latest().Id;
        if (id.Length > 0)
        {
            _ = w.Ask(v => WorkerApi.ControlMigrationAsync(v, new ControlMigrationRequest { Id = id, Action = action }));
        }
    }

    MigrationStatus Latest()
    {
        // Prefers the copy started here. Only when none was started does it take the newest copy
        // from the source that includes mail; a shown id no longer in the status gives a new
        // MigrationStatus.
        return w.Status.Migrations.LastOrDefault(m => m.Id == shown)
            ?? (shown.Length == 0 ? w.Status.Migrations.LastOrDefault(m => m.From == Account(from) && m.Kinds.Contains("mail")) : null)
            ?? new MigrationStatus();
    }

    void Refresh()
    {
        var latest = Latest();
        // Any state, finished ones included, counts as running here, so the chooser stays hidden
        // until the copy is cleared.
        var running = latest.State.Length > 0;
        progress.Visibility = running ? Visibility.Visible : Visibility.Collapsed;
        chooserScroll.Visibility = running ? Visibility.Collapsed : Visibility.Visible;
        summary.Visibility = running ? Visibility.Collapsed : Visibility.Visible;
        start.Visibility = running ? Visibility.Collapsed : Visibility.Visible;
        if (!running)
        {
            return;
        }
        line.Text = $"From {latest.From} to {latest.To}.\n{latest.Line}"
            + (latest.ContactsSaved.Length > 0 ? $"\n{latest.From}'s contacts were saved to {latest.ContactsSaved} before any were deleted." : "")
            + (latest.CalendarsSaved.Length > 0 ? $"\n{latest.From}'s calendars were saved in {latest.CalendarsSaved} before any events were deleted." : "");
        foreach (var (kind, name, p) in new[] { ("mail", "Mail", latest.Mail), ("contacts", "Contacts", latest.Contacts), ("events", "Calendars", latest.Events) })
        {
            var (bar, text) = bars[kind];
            var total = p.Total;
            // A kind with nothing to copy keeps its bar and text hidden.
            bar.Visibility = text.Visibility = total > 0 ? Visibility.Visible : Visibility.Collapsed;
            if (total != 0)
            {
                // The bar is a percentage capped at 100; for example 50 handled of 200 sets 25.
                bar.Value = Math.Min(100, 100.0 * p.Handled / total);
                text.Text = CopyProgress.Words(name, p);
            }
        }
        // The contact choices panel appears while that copy has contacts waiting for a choice, and
        // is rebuilt only when that changes.
        var awaiting = ContactChoosing.Waiting(w.Status, latest.Id) > 0 ? latest.Id : "";
        if (awaiting != waitingFor)
        {
            waitingFor = awaiting;
            waiting.Content = awaiting.Length > 0 ? CopyProgress.Choices(w, awaiting) : null;
        }
        // Once over, Pause and Stop are hidden and Start comes back as Done, which Begin treats as
        // close.
        over = Copying.Over(latest);
        Ui.SetText(pause, latest.State == "paused" ? "Resume" : "Pause");
        pause.Visibility = stop.Visibility = over ? Visibility.Collapsed : Visibility.Visible;
        if (over)
        {
            start.Visibility = Visibility.Visible;
            Ui.SetText(start, "Done");
        }
    }

}
