/*
 * A dialog that asks a worker for groups of duplicate events at one account, lets the user tick
 * groups and pick the event to keep in each, and sends the ticked groups back as merges. Load
 * fills `groups`, and Draw builds a row with a check box and radio buttons for each group. Buttons
 * sets the footer from `groups`, `ticked` and `merging`. Ticks are held by group id, so they
 * outlive redraws, and Load trims them to the groups that still come back. After a merge the
 * dialog offers Undo and reloads, and undo or redo steps in the main window reload it too.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using Lantario;
using Brushes = System.Windows.Media.Brushes;

namespace Vellenor;

// Duplicate Events. Groups of events on one account's calendars that have the same title and the
// same times. In each group one event is chosen to keep; merging adds to it what the others have and
// it lacks, and deletes the others. An account switch is shown when there is more than one account,
// and Undo puts the merged events back.
class DuplicateEventsWindow : Window
{
    readonly MainWindow w;
    readonly Action changed;
    readonly TextBlock about, problem;
    readonly ContentControl body = new();
    /// <summary>
    /// The account being shown; Load and Merge copy it before awaiting so a late answer for another
    /// account can be told apart.
    /// </summary>
    string email;
    /// <summary>
    /// Null while a load is running; Draw draws nothing then.
    /// </summary>
    List<EventGroup>? groups;
    readonly Dictionary<string, string> keep = new();                 // group to the reference kept, where it is not held
    /// <summary>
    /// Ids of the ticked groups, the source of truth for what Merge sends; the check boxes only
    /// mirror it.
    /// </summary>
    readonly HashSet<string> ticked = new();
    /// <summary>
    /// Check boxes by group id from the latest Draw, so SelectAll can set them without a redraw.
    /// </summary>
    readonly Dictionary<string, CheckBox> ticks = new();
    readonly Button all, merge;
    /// <summary>
    /// True from the start of a merge until the reload after it, so Buttons can hold the footer off
    /// meanwhile.
    /// </summary>
    bool merging;
    readonly Merging.Bar progress;

    public DuplicateEventsWindow(MainWindow w, List<string> emails, Action changed)
    {
        this.w = w;
        this.changed = changed;
        // The first account is shown first, so the list must not be empty.
        email = emails[0];
        Owner = w;
        Title = "Duplicate Events";
        Width = 640;
        Height = 540;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        var sizer = new DockPanel { Margin = new Thickness(16) };
        var top = new StackPanel();
        about = new TextBlock { TextWrapping = TextWrapping.Wrap, Foreground = Ui.Secondary, Margin = new Thickness(0, 0, 0, 8) };
        top.Children.Add(about);
        new DialogUndo(this);
        // Unsubscribing on Closed stops the main window from reloading a window that is no longer
        // open and from keeping it alive.
        w.HistoryStepped += Stepped;
        Closed += (_, _) => w.HistoryStepped -= Stepped;

        if (emails.Count > 1)                                         // only when there is a choice to make
        {
            var row = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 8) };
            row.Children.Add(new TextBlock { Text = "Account", VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) });
            var account = new ComboBox { ItemsSource = emails, SelectedIndex = 0, MinWidth = 260 };
            AutomationProperties.SetName(account, "Account");
            account.SelectionChanged += async (_, _) =>
            {
                // Picking the account already shown does not reload.
                if (account.SelectedItem is not string s || s == email) return;
                email = s;
                ticked.Clear();                                       // a group means nothing at another account
                await Load();
            };
            row.Children.Add(account);
            top.Children.Add(row);
        }

        problem = new TextBlock { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed, Margin = new Thickness(0, 0, 0, 6) };
        top.Children.Add(problem);
        DockPanel.SetDock(top, Dock.Top);
        sizer.Children.Add(top);

        (DockPanel bottom, all, merge) = Merging.Foot(Close, SelectAll, Merge);
        DockPanel.SetDock(bottom, Dock.Bottom);
        sizer.Children.Add(bottom);
        progress = new Merging.Bar(w, "events");
        DockPanel.SetDock(progress.Panel, Dock.Bottom);
        sizer.Children.Add(progress.Panel);
        // Closing mid-merge stops the progress bar's own work.
        Closed += (_, _) => progress.Stop();
        // Called before any load, so the counts are zero and the footer starts with nothing to do.
        Buttons();
        sizer.Children.Add(body);
        Content = sizer;
        // The first load waits for Loaded because a constructor cannot await.
        Loaded += async (_, _) => await Load();
    }

    async void Stepped() => await Load();

    // The identity of a group is the references in it, not the names, so a name typed in between does not change it.
    static string Id(EventGroup g) => string.Join("|", g.Events.Select(e => e.Ref));

    /// <summary>
    /// A keeper fixed by the worker wins, then the user's pick, then the first event; a group with
    /// no fixed keeper and no pick keeps Events[0].
    /// </summary>
    string Kept(EventGroup g) => g.Keep != "" ? g.Keep : (keep.TryGetValue(Id(g), out var k) ? k : g.Events[0].Ref);

    void Problem(string? text)
    {
        problem.Text = text ?? "";
        problem.Visibility = text == null ? Visibility.Collapsed : Visibility.Visible;
    }

    async Task Load()
    {
        about.Text = "These events have the same title and the same times. Tick the groups to merge, and choose the event to keep in each. Merging keeps the one chosen, adds to it the notes, place, meeting link and reminders that the others have and it lacks, and deletes the others, at " + email + " and on this computer. Nobody is told, and Undo puts them back.";
        groups = null;
        // The spinner stands in until the answer comes; with groups null, any Draw meanwhile does
        // nothing.
        body.Content = new ProgressBar { IsIndeterminate = true, Width = 160, Height = 4, HorizontalAlignment = System.Windows.HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
        var asked = email;
        var (list, error) = await w.TryAsk(v => WorkerApi.DuplicateEventsAsync(v, new DuplicateEventsRequest { Email = asked, Clock24 = Format.Clock24 }));
        if (asked != email) return;                                   // the account was changed while they came
        Problem(error);
        // A failed ask gives a null list, so the problem line shows beside the empty message, not
        // a blank body.
        groups = list ?? [];
        // Ticks for groups that are gone, merged or changed elsewhere, are dropped so Merge cannot
        // send them.
        ticked.IntersectWith(groups.Select(Id));
        Draw();
    }

    void Draw()
    {
        // Cleared first so SelectAll never reaches boxes from an earlier draw.
        ticks.Clear();
        if (groups == null) return;
        if (groups.Count == 0)
        {
            body.Content = Ui.Empty("There are no duplicate events.");
            Buttons();
            return;
        }
        var stack = new StackPanel();
        int n = 0;
        foreach (var g in groups)
        {
            var id = Id(g);
            var tick = Merging.Tick(ticked.Contains(id), "Merge this group");
            tick.Click += (_, _) => { if (tick.IsChecked == true) ticked.Add(id); else ticked.Remove(id); Buttons(); };
            ticks[id] = tick;
            var inner = new StackPanel();
            inner.Children.Add(new TextBlock { Text = g.Why, Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap });
            if (g.Note != "")
            {
                var why = new DockPanel { Margin = new Thickness(0, 4, 0, 0) };
                var icon = Ui.Icon("\uE946", Ui.Font(12));
                icon.VerticalAlignment = VerticalAlignment.Top;
                icon.Margin = new Thickness(0, 2, 6, 0);
                DockPanel.SetDock(icon, Dock.Left);
                why.Children.Add(icon);
                why.Children.Add(new TextBlock { Text = g.Note, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap });
                inner.Children.Add(why);
            }
            // A distinct GroupName per group keeps radio buttons in different groups from
            // unticking each other; after the increment, n < groups.Count is false only for the
            // last row, so with three groups the third gets false.
            var group = "events" + (n++);
            var kept = Kept(g);
            foreach (var ev in g.Events)
            {
                var parts = new List<string> { ev.Summary, ev.When, ev.CalendarName };
                if (ev.Location != "") parts.Add(ev.Location);
                // The choice is locked when the worker has fixed the keeper.
                var line = new RadioButton { Content = new TextBlock { Text = string.Join(", ", parts), TextWrapping = TextWrapping.Wrap }, GroupName = group, IsChecked = ev.Ref == kept, IsEnabled = g.Keep == "", Margin = new Thickness(0, 4, 0, 0) };
                AutomationProperties.SetName(line, string.Join(", ", parts));
                var r = ev.Ref;
                // Choosing a keeper also ticks its group, since the choice only matters for a
                // merge.
                line.Checked += (_, _) => { keep[id] = r; ticked.Add(id); tick.IsChecked = true; Buttons(); };
                inner.Children.Add(line);
            }
            stack.Children.Add(Merging.Row(tick, inner, n < groups.Count));
        }
        body.Content = new ScrollViewer { Content = stack, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        Buttons();
    }

    void SelectAll()
    {
        var everything = (groups ?? []).Select(Id).ToList();
        // A toggle: with 2 of 3 ticked all 3 become ticked, with 3 of 3 none are; with no groups
        // nothing changes.
        var allOn = everything.Count > 0 && everything.All(ticked.Contains);
        ticked.Clear();
        if (!allOn) ticked.UnionWith(everything);
        foreach (var (id, tick) in ticks) tick.IsChecked = ticked.Contains(id);
        Buttons();
    }

    void Buttons()
    {
        Merging.Buttons(all, merge, groups?.Count ?? 0, groups?.Count(g => ticked.Contains(Id(g))) ?? 0, merging);
    }

    async void Merge()
    {
        var merges = new List<EventMerge>();
        foreach (var g in (groups ?? []).Where(g => ticked.Contains(Id(g))))
        {
            var kept = Kept(g);
            // A kept reference not found among the group's events leaves that group out of the
            // merge.
            var keeping = g.Events.FirstOrDefault(e => e.Ref == kept);
            if (keeping != null)
                merges.Add(new EventMerge
                {
                    Keep = new EventRef { Calendar = keeping.Calendar, Id = keeping.Id },
                    Others = g.Events.Where(e => e.Ref != kept).Select(e => new EventRef { Calendar = e.Calendar, Id = e.Id }).ToList(),
                });
        }
        // Returns before setting merging, so the footer is left as it was.
        if (merges.Count == 0) return;
        merging = true;
        Buttons();
        // The mark is taken before the merge so the Undo offered afterwards covers exactly this
        // merge.
        var mark = w.UndoMark;
        var asked = email;
        progress.Start(asked);
        var error = (await w.TryAsk(v => WorkerApi.MergeEventGroupsAsync(v, new MergeEventGroupsRequest { Email = asked, Merges = merges }))).error;
        progress.Stop();
        // Ticks are cleared whether or not the merge failed, since the reload shows a new list.
        ticked.Clear();
        changed();
        await w.OfferUndo(mark);
        await Load();
        // The error is shown after Load, because Load sets the problem line from its own answer
        // and would otherwise hide the merge error; a merge without one leaves Load's in place.
        if (error != null) Problem(error);
        // Reset only after the reload, so the footer stays held off until the new groups are
        // drawn.
        merging = false;
        Buttons();
    }
}
