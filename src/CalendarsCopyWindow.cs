using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Vellenor;

/// <summary>
/// Copies, moves or keeps in step the calendars of an account, or just the
/// calendars named here.  `eventIds` and `calendarIds` narrow the copy down,
/// so that one event, or the events a person chose in the Calendar, can be
/// copied, and not the whole calendar they are in.
/// </summary>
internal class CalendarsCopyWindow : CopyKindWindow
{
    /// <summary>
    /// Both lists are never null after construction, because the constructor puts an empty list in
    /// place of a missing argument. An empty `eventIds` means the "event chosen" choice is never
    /// offered.
    /// </summary>
    private readonly List<string> eventIds, calendarIds;
    private readonly RadioButton all = new() { Content = "All calendars", GroupName = "which", IsChecked = true, Margin = new Thickness(0, 2, 0, 2) };
    private readonly RadioButton some = new() { Content = "The calendars chosen", GroupName = "which", Margin = new Thickness(0, 2, 0, 2) };
    private readonly RadioButton selectedOne = new() { Content = "The event chosen in the calendar", GroupName = "which", Margin = new Thickness(0, 2, 0, 2) };
    private readonly StackPanel calendars = new() { Margin = new Thickness(20, 0, 0, 0) };
    private readonly Dictionary<string, CheckBox> calendarTicks = [];
    private readonly ComboBox dates = new() { HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 220, Margin = new Thickness(0, 6, 0, 2) };
    private readonly DatePicker since = Ui.DayPicker(DateTime.Today, "From");
    private readonly DatePicker until = Ui.DayPicker(DateTime.Today.AddMonths(3), "To");
    private readonly StackPanel datesRow = new() { Orientation = System.Windows.Controls.Orientation.Horizontal };
    private readonly TextBlock untilWord = new() { Text = "  to ", VerticalAlignment = VerticalAlignment.Center };
    private readonly StackPanel into = new();
    private readonly Dictionary<string, ComboBox> intoChoices = [];
    private readonly CheckBox deletions = Tick("Delete an event from the other account when it is deleted from one", false,
        "An event that has been changed in the other account since is kept, and an invitation is never declined.");
    private readonly CheckBox guests = Tick("List the guests in the copied event's notes", false,
        "Guests are never invited, and nobody is sent anything.");

    /// <summary>The writable calendars of the account being copied to, to copy into.</summary>
    private List<CalendarInfo> theirs = [];

    /// <summary>
    /// `eventIds` and `calendarIds` go together: the single-event request sends both lists as they
    /// are.
    /// </summary>
    public CalendarsCopyWindow(
        MainWindow w,
        string from,
        List<string>? eventIds = null,
        List<string>? calendarIds = null) : base(w, "Copy, Move or Sync Calendars", "events", "events")
    {
        this.eventIds = eventIds ?? [];
        this.calendarIds = calendarIds ?? [];
        // This is left to run last, so the lists above are set before anything it calls uses them.
        Begin(from, a => a.Calendars);
    }

    protected override void Build()
    {
        // An event picked in the Calendar overrides the range dates, and
        // narrows the copy to that event in that calendar.
        chooser.Children.Add(Copying.Heading("Which events"));
        chooser.Children.Add(all);
        chooser.Children.Add(some);
        chooser.Children.Add(calendars);
        // The event choice only appears when there are events to copy. It then starts checked,
        // which fires its Checked handler, so Which, Into and Preview run for it straight away.
        if (eventIds.Count > 0)
        {
            chooser.Children.Add(selectedOne);
            selectedOne.IsChecked = true;
        }

        foreach (var (value, title) in new[] { ("all", "Any date"), ("onwards", "From a date onwards"), ("between", "Between two dates") })
        {
            dates.Items.Add(new ComboBoxItem { Content = title, Tag = value });
        }
        dates.SelectedIndex = 0;
        AutomationProperties.SetName(dates, "Dates");
        chooser.Children.Add(dates);

        datesRow.Children.Add(new TextBlock { Text = "From ", VerticalAlignment = VerticalAlignment.Center });
        datesRow.Children.Add(since);
        datesRow.Children.Add(untilWord);
        datesRow.Children.Add(until);
        chooser.Children.Add(datesRow);
        // Which runs before Preview, so the date row is shown or hidden before the preview reads
        // the dates.
        dates.SelectionChanged += (_, _) =>
        {
            Which();
            Preview();
        };
        since.SelectedDateChanged += (_, _) => Preview();
        until.SelectedDateChanged += (_, _) => Preview();

        // Each of the three has to reach Into, and Copied with it, and only
        // then the Preview against it.
        foreach (var widget in new[] { all, some, selectedOne })
        {
            widget.Checked += (_, _) =>
            {
                Which();
                Into();
                Preview();
            };
        }
        chooser.Children.Add(into);
        chooser.Children.Add(how);

        chooser.Children.Add(Copying.Heading("Options"));
        chooser.Children.Add(deletions);
        chooser.Children.Add(guests);
        foreach (var box in new[] { deletions, guests })
        {
            box.Click += (_, _) => Preview();
        }

        // Changing the target account makes the list of target calendars stale. It is fetched
        // again and the "Into" choices are rebuilt against it.
        accounts!.Changed += async () =>
        {
            var to = accounts.To;
            // The calendars into which events go are only asked of a real
            // account.
            List<CalendarInfo> found = to.Length == 0
                ? []
                : (await w.Ask(v => WorkerApi.CalendarsAsync(v, new CalendarsRequest { Email = to }), null)
                    ?? []).Where(c => c.Writable).ToList();
            // The calendars of a target since left are dropped; the newer lookup brings its own.
            if (to != accounts.To) return;
            theirs = found;
            // Into keeps each calendar's earlier pick by Id, so a pick survives the rebuild when
            // the new list still offers it.
            Into();
        };
        // These run once here so the first view agrees with the default choices, before any event
        // has fired.
        Which();
        HowChanged();
    }

    /// <summary>Deletions are only passed on when the two accounts are kept in step.</summary>
    protected override void HowChanged() => deletions.IsEnabled = how?.How is CopyHow.Continuous or CopyHow.Sync;

    private void Which()
    {
        // The calendar ticks only matter for "The calendars chosen", so they are hidden otherwise.
        calendars.Visibility = some.IsChecked == true ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        // A dedicated event is the choice of an event chosen in the
        // Calendar: the range dates no longer count for anything.
        var datesApply = selectedOne.IsChecked != true;
        dates.Visibility = datesApply ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        // "all" is the answer when nothing is selected, so an empty box behaves as "Any date".
        var range = dates.Chosen("all");
        datesRow.Visibility = datesApply && range != "all"
            ? System.Windows.Visibility.Visible
            : System.Windows.Visibility.Collapsed;
        // The "to" word and the second picker only show for "between". "onwards" shows just the
        // first date.
        untilWord.Visibility = until.Visibility = range == "between" ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
    }

    private List<MigrationCalendar> Copied()
    {
        // With no choices loaded yet this is empty, so Ready stays false.
        var all = choices?.Calendars ?? [];
        if (some.IsChecked == true)
        {
            // A calendar with no tick, such as one from a later load, counts as not chosen.
            return all.Where(c => calendarTicks.TryGetValue(c.Id, out var tick) && tick.IsChecked == true).ToList();
        }
        // For a single event, only the calendars named alongside it are copied. With "All
        // calendars" every loaded calendar is.
        return selectedOne.IsChecked == true ? all.Where(c => calendarIds.Contains(c.Id)).ToList() : all;
    }

    protected override void ChoicesLoaded()
    {
        // Choices can load more than once. Clearing first keeps ticks from an earlier account from
        // piling up or staying keyed.
        calendars.Children.Clear();
        calendarTicks.Clear();
        foreach (var calendar in choices!.Calendars)
        {
            // The number at the right edge, ahead of the tick, whatever the
            // window is made.
            var row = new DockPanel();
            // Every calendar starts ticked, so "The calendars chosen" begins equal to all.
            var tick = new CheckBox { Content = calendar.Name, IsChecked = true, Margin = new Thickness(0, 1, 0, 1) };
            tick.Click += (_, _) =>
            {
                Into();
                Preview();
            };
            calendarTicks[calendar.Id] = tick;
            var count = new TextBlock { Text = $"{calendar.Events:N0} events", Foreground = Ui.Secondary, VerticalAlignment = VerticalAlignment.Center };
            // The count is docked right and added before the tick, so the tick fills the rest of
            // the row.
            DockPanel.SetDock(count, Dock.Right);
            row.Children.Add(count);
            row.Children.Add(tick);
            calendars.Children.Add(row);
        }
        Into();
    }

    private void Into()
    {
        // The current picks are saved by calendar Id before the pickers are thrown away. An empty
        // string stands for "same name".
        var chosen = intoChoices.ToDictionary(c => c.Key, c => c.Value.Chosen(""));
        into.Children.Clear();
        intoChoices.Clear();
        // Only the calendars being copied get a choice of their own, each
        // offering every calendar of the other account and -- when that
        // account can make one -- a new calendar, which is made when the
        // copy runs.
        var copied = Copied();
        // With nothing to copy or no target account, the section is left empty. Then CalendarMap
        // sends nothing.
        if (copied.Count == 0 || accounts == null || accounts.To.Length == 0)
        {
            return;
        }
        into.Children.Add(Copying.Heading("Into which calendar"));
        var grid = Ui.Form();
        // The "new" option is only offered when the destination reports it can make calendars. A
        // null destination counts as unable.
        var makes = accounts.Destination?.NewCalendars == true;
        foreach (var calendar in copied)
        {
            var options = new List<(string, string)> { ("", "The calendar of the same name") };
            options.AddRange(theirs.Select(t => (t.Id, t.Name)));
            if (makes)
            {
                options.Add(("new", "A new calendar called " + calendar.Name));
            }
            // A kept pick that is no longer offered falls back to "same name" only as far as
            // Ui.Choices handles an unknown value.
            var picker = Ui.Choices(options, chosen.GetValueOrDefault(calendar.Id, ""));
            picker.Margin = new Thickness(0, 2, 0, 2);
            picker.SelectionChanged += (_, _) => Preview();
            AutomationProperties.SetName(picker, "Where the events of " + calendar.Name + " go");
            intoChoices[calendar.Id] = picker;
            Ui.Row(grid, calendar.Name, picker);
        }
        into.Children.Add(grid);

        // This note shows only on an explicit false. An unknown destination gets no note.
        if (accounts.Destination?.NewCalendars == false)
        {
            into.Children.Add(new TextBlock
            {
                Text = "vellenor cannot make calendars in Google accounts yet, so events go into calendars that " + accounts.To + " has.",
                Foreground = Ui.Secondary,
                FontSize = Ui.CaptionSize,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 4, 0, 0)
            });
        }
    }

    protected override StartMigrationRequest Request()
    {
        // Changing calendars copies them once, moves them, or keeps the two
        // in step.
        var how = this.how?.How ?? CopyHow.Once;        var single = selectedOne.IsChecked == true;
        var request = new StartMigrationRequest
        {
            From = accounts?.From ?? "",
            To = accounts?.To ?? "",
            Calendars = true
        };

        // This is overwritten just below when a single event is chosen, since both choices set
        // CalendarIds.
        if (some.IsChecked == true)
        {
            request.CalendarIds = calendarTicks.Where(t => t.Value.IsChecked == true).Select(t => t.Key).ToList();
        }
        if (single)
        {
            request.CalendarIds = [.. calendarIds];
            request.EventIds = [.. eventIds];
        }
        else
        {
            var range = dates.Chosen("all");
            if (range != "all")
            {
                // Dates go as yyyy-MM-dd in the invariant culture, so the locale never changes
                // them. A cleared picker sends an empty string.
                request.EventsFrom = since.SelectedDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "";
            }
            if (range == "between")
            {
                request.EventsTo = until.SelectedDate?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) ?? "";
            }
        }

        // Only the calendars being copied are sent.
        var copied = Copied().Select(c => c.Id).ToHashSet();
        // Pickers left on "same name" (empty) are left out of the map. So is any calendar no
        // longer being copied.
        request.CalendarMap = intoChoices
            .Where(c => copied.Contains(c.Key) && c.Value.Chosen("").Length > 0)
            .ToDictionary(c => c.Key, c => c.Value.Chosen(""));
        request.MoveEvents = how == CopyHow.Move;
        // Keeping in step and passing on deletions never apply to a single event. Deletions also
        // need Keep, whatever the tick box shows.
        request.Keep = how is CopyHow.Continuous or CopyHow.Sync && !single;
        // Both directions are only asked for under Sync.
        request.Both = how == CopyHow.Sync && !single;
        request.Deletions = deletions.IsChecked == true && request.Keep;
        request.Guests = guests.IsChecked == true;
        return request;
    }

    /// <summary>
    /// Start is allowed only when at least one calendar would be copied.
    /// </summary>
    protected override bool Ready() => Copied().Count > 0;

    protected override string Counted(MigrationPreview p) => $"{p.Events:N0} events";

    protected override string MoveQuestion(string from, string to) =>
        $"Each event is copied to {to}, or matched to one it already has, and then deleted from {from}. Anything that does not get there is kept, and so are invitations from other people, since deleting one can tell its organiser. Before anything is deleted, vellenor saves {from}'s calendars as files in your Downloads folder.";
}
