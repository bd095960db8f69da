/*
 * A WPF dialog that creates a new calendar event or edits an existing one, then sends it through
 * the main window's worker call. The constructor builds the whole form from the event, or from
 * blank values for a new one, and from the given calendar, start and end. While the form is open,
 * the fields keep the editable guest list, the reminder choices and the event's last known length.
 * Moving the start calls StartChanged, which pushes the end along when it would fall before the
 * start. Save goes to Send, which first asks whether a recurring event's change covers one
 * occurrence or the whole series. Send validates the form, builds a SaveEventRequest, closes the
 * dialog, reloads the tab and offers undo.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;

namespace Vellenor;

internal class EventEditor : Window
{
    private readonly MainWindow w;
    private readonly CalendarTab page;
    private readonly ViewEvent e;
    private readonly List<ViewCalendar> cals;

    private readonly TextBox summary, location, notes;
    private readonly TextBox guestBox = new() { Margin = new Thickness(0, 2, 0, 2) };
    private readonly DayField startDate, endDate;
    private readonly TimeField startTime, endTime;
    private readonly ComboBox which;
    private readonly ComboBox repeats = new() { Margin = new Thickness(0, 2, 0, 2),
        HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 160 };
    private readonly ComboBox reminder = new() { Margin = new Thickness(0, 2, 0, 2),
        HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 200 };
    private readonly CheckBox allDay, notify;
    private readonly WrapPanel guestList = new();
    private readonly TextBlock problem = new() { Foreground = Ui.Critical, TextWrapping = TextWrapping.Wrap };
    private readonly Button save;
    /// <summary>
    /// recurring holds only when editing an event with a non-empty Series. ownsGuests holds for a
    /// new event, or for one whose Response is empty; otherwise the attendees are shown read-only.
    /// </summary>
    private readonly bool recurring, ownsGuests;
    private readonly List<string> guests;
    /// <summary>
    /// Minute values offered in the reminder box, as a copy of CalendarText.Reminders, so that
    /// ShowReminders can add a value without changing the shared list.
    /// </summary>
    private readonly List<long> reminders;
    /// <summary>
    /// The reminder the dialog opened with; it becomes the chosen calendar's default when the
    /// calendar changes while the user has not picked a reminder.
    /// </summary>
    private long reminderWas;
    /// <summary>
    /// Set by any selection change of the reminder box; ShowReminders restores it after refilling,
    /// since refilling also changes the selection.
    /// </summary>
    private bool reminderTouched;
    /// <summary>
    /// Span from start to end, updated whenever the end is not before the start; StartChanged uses
    /// it to move a trailing end.
    /// </summary>
    private TimeSpan length;

    public EventEditor(MainWindow w, CalendarTab page, ViewEvent? e, ViewCalendar calendar,
        DateTime start, DateTime end)
    {
        this.w = w;
        this.page = page;
        this.e = e;
        Owner = w;
        Title = e == null ? "New Event" : "Edit Event";
        Width = 520;
        SizeToContent = SizeToContent.Height;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        // An existing event offers only its own calendar and gets no picker; a new event may go to
        // any calendar page.Writable() returns.
        cals = e != null ? new() { calendar } : page.Writable();
        recurring = e != null && e.Series != "";
        ownsGuests = e == null || e.Response == "";
        // Guests are copied only when they can be edited here; otherwise the list stays empty and
        // the event's attendees are shown as text.
        guests = e != null && ownsGuests ? e.Guests.ToList() : new();
        length = end - start;

        var form = new StackPanel { Margin = new Thickness(20, 16, 20, 16) };
        summary = new TextBox { Text = e?.Summary ?? "", FontSize = Ui.TitleSize,
            FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 6) };
        form.Children.Add(Ui.Prompted(summary, "Title"));
        var calendarRow = new StackPanel { Orientation = Orientation.Horizontal,
            Margin = new Thickness(0, 0, 0, 4) };
        var dot = new Ellipse { Width = 10, Height = 10, Fill = Ui.Colour(calendar.Color),
            Margin = new Thickness(2, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
        calendarRow.Children.Add(dot);
        if (e == null)
        {
            // The account is appended to each name only when the calendars span more than one
            // account, so that same-named calendars can be told apart.
            bool several = cals.Select(c => c.Account).Distinct().Count() > 1;
            which = new ComboBox { MinWidth = 180 };
            foreach (var c in cals)
            {
                var row = new StackPanel { Orientation = Orientation.Horizontal };
                row.Children.Add(new Ellipse { Width = 9, Height = 9, Fill = Ui.Colour(c.Color),
                    Margin = new Thickness(0, 0, 6, 0), VerticalAlignment = VerticalAlignment.Center });
                row.Children.Add(new TextBlock { Text = c.Name + (several ? $" ({c.Account})" : "") });
                which.Items.Add(new ComboBoxItem { Content = row });
            }
            // FindIndex gives -1 when the given calendar is not among the writable ones, and
            // Math.Max then selects the first.
            which.SelectedIndex = Math.Max(0, cals.FindIndex(c => c.Account == calendar.Account && c.Id == calendar.Id));
            AutomationProperties.SetName(which, "Calendar");
            which.SelectionChanged += (_, _) =>
            {
                var c = Chosen();
                dot.Fill = Ui.Colour(c.Color);
                // The reminder follows the calendar's default only until the user has picked one.
                if (!reminderTouched)
                {
                    reminderWas = c.Reminder;
                    ShowReminders(c.Reminder);
                }
            };
            calendarRow.Children.Add(which);
        }
        else calendarRow.Children.Add(new TextBlock { Text = calendar.Name, Foreground = Ui.Secondary,
            VerticalAlignment = VerticalAlignment.Center });
        form.Children.Add(calendarRow);

        var grid = Ui.Form();
        allDay = new CheckBox { Content = "All day", IsChecked = e?.AllDay ?? false,
            Margin = new Thickness(0, 4, 0, 4) };
        Ui.Row(grid, "", allDay);
        startDate = new DayField(start, "Start date");
        endDate = new DayField(end, "End date");
        startTime = new TimeField(start.TimeOfDay, "Start time");
        endTime = new TimeField(end.TimeOfDay, "End time");
        foreach (var (when, day, time) in new[] { ("Starts", startDate, startTime), ("Ends", endDate, endTime) })
        {
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(day);
            panel.Children.Add(time);
            Ui.Row(grid, when, panel);
        }
        startDate.Changed += StartChanged;
        startTime.LostKeyboardFocus += (_, _) => StartChanged();
        // Deferred through the dispatcher so that StartChanged runs after the selection change has
        // finished being handled.
        startTime.SelectionChanged += (_, _) =>
            Dispatcher.InvokeAsync(StartChanged);
        allDay.Click += (_, _) => TimesShown();
        foreach (var (value, label) in Repeats) repeats.Items.Add(label);
        // An event's repeat value that is not in the table gives -1, which shows as "Never".
        repeats.SelectedIndex = Math.Max(0, Array.FindIndex(Repeats, r => r.value == (e?.Repeats ?? "")));
        // The repeat box is placed in the form only for a new event or a recurring one; Send reads
        // it only for a new event or a series-wide save.
        if (e == null || recurring) Ui.Row(grid, "Repeat", repeats);
        reminderWas = e?.Reminder ?? calendar.Reminder;
        reminders = CalendarText.Reminders.ToList();
        ShowReminders(reminderWas);
        reminder.SelectionChanged += (_, _) => reminderTouched = true;
        // Starts false so that only picks made after the dialog opens count as the user's.
        reminderTouched = false;
        Ui.Row(grid, "Reminder", reminder);
        form.Children.Add(Ui.Group("", grid, true));

        var details = Ui.Form();
        location = Ui.Field(e?.Location ?? "");
        Ui.Row(details, "Location", location);
        if (ownsGuests)
        {
            var list = new StackPanel();
            list.Children.Add(guestList);
            // Typed addresses are taken in on Enter or when the box loses focus.
            list.Children.Add(Ui.Prompted(guestBox, "Add a guest by address"));
            guestBox.KeyDown += (_, k) =>
            {
                if (k.Key == Key.Enter) { AddGuests(); k.Handled = true; }
            };
            guestBox.LostKeyboardFocus += (_, _) => AddGuests();
            Ui.Row(details, "Guests", list);
        }
        else if (e != null && e.Attendees.Count > 0)
            Ui.Row(details, "Guests", new TextBlock { Text = string.Join(", ", e.Attendees),
                Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 4, 0, 4) });
        notify = new CheckBox { Content = "Email the guests about this", Margin = new Thickness(0, 4, 0, 4) };
        Ui.Row(details, "", notify);
        form.Children.Add(Ui.Group("", details, false));

        notes = new TextBox { Text = e?.Description ?? "", AcceptsReturn = true,
            TextWrapping = TextWrapping.Wrap, MinHeight = 90, MaxHeight = 220,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        AutomationProperties.SetName(notes, "Notes");
        var notesHeading = Ui.Heading("Notes");
        notesHeading.Margin = new Thickness(0, 18, 0, 6);
        form.Children.Add(notesHeading);
        form.Children.Add(notes);

        // Shows validation failures and the error returned by the save; it stays empty until one
        // occurs.
        problem.Text = "";
        form.Children.Add(problem);
        var actions = new StackPanel { Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 12, 0, 0) };
        var cancel = Ui.Button("Cancel", Close);
        cancel.IsCancel = true;
        save = Ui.Button("Save", Save);
        save.IsDefault = true;
        // The accent look is applied only when the application defines that style resource.
        if (TryFindResource("AccentButtonStyle") is Style accent)
        {
            save.Style = accent;
            save.Padding = new Thickness(16, 3, 16, 3);
            save.Margin = new Thickness(3);
        }
        actions.Children.Add(cancel);
        actions.Children.Add(save);
        form.Children.Add(actions);
        Content = new ScrollViewer { Content = form, VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
            MaxHeight = 820 };

        DrawGuests();
        TimesShown();
        // Only a new event takes the focus to its title.
        Loaded += (_, _) => { if (e == null) summary.Focus(); };
    }

    /// <summary>
    /// Without a picker, cals holds just the event's calendar; a selected index of -1 maps to the
    /// first entry.
    /// </summary>
    private ViewCalendar Chosen() => which == null ? cals[0] : cals[Math.Max(0, which.SelectedIndex)];

    // Fills the list, adding the chosen reminder if it is not one of those offered.
    private void ShowReminders(long chosen)
    {
        if (!reminders.Contains(chosen))
        {
            reminders.Add(chosen);
            reminders.Sort();
        }
        bool wasTouched = reminderTouched;
        reminder.Items.Clear();
        foreach (var minutes in reminders) reminder.Items.Add(CalendarText.Reminder(minutes));
        reminder.SelectedIndex = reminders.IndexOf(chosen);
        reminderTouched = wasTouched;
    }

    /// <summary>
    /// The combo box items are added in this order, so a selected index is also an index into this
    /// array; the value is what is sent and the label is what is shown.
    /// </summary>
    private static readonly (string value, string label)[] Repeats =
    {
        ("", "Never"), ("DAILY", "Every day"), ("WEEKLY", "Every week"), ("MONTHLY", "Every month"), ("YEARLY", "Every year"),
    };
    #region guests
    private void DrawGuests()
    {
        // The chips are rebuilt from scratch each time; each remove button's handler captures its
        // address, removes it and redraws.
        guestList.Children.Clear();
        foreach (var g in guests)
        {
            var row = new StackPanel { Orientation = Orientation.Horizontal };
            row.Children.Add(new TextBlock { Text = g, VerticalAlignment = VerticalAlignment.Center });
            var remove = Ui.IconButton("\uE711", "Remove " + g, () => { guests.Remove(g); DrawGuests(); });
            remove.Padding = new Thickness(4, 0, 4, 0);
            remove.Margin = new Thickness(4, 0, 0, 0);
            remove.Content = Ui.Icon("\uE711", 9, Ui.Secondary);
            row.Children.Add(remove);
            guestList.Children.Add(new Border { Child = row, Background = Ui.Card, CornerRadius = new CornerRadius(Ui.CardRadius),
                Padding = new Thickness(8, 1, 2, 1), Margin = new Thickness(0, 2, 4, 2) });
        }
        guestList.Visibility = guests.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        // When the guests are not editable, the event's own guest list decides whether the notify
        // box is shown.
        var anyGuests = ownsGuests ? guests.Count > 0 : e != null && e.Guests.Count > 0;
        notify.Visibility = anyGuests ? Visibility.Visible : Visibility.Collapsed;
        // Unchecking keeps a hidden box from sending a notice; Send also requires the box to be
        // visible.
        if (!anyGuests) notify.IsChecked = false;
    }

    // The box is split at commas, semicolons and spaces; each part that is an address
    // and not already a guest is added. A duplicate, or something that is not an
    // address, is dropped, and the box is cleared.
    private void AddGuests()
    {
        if (!ownsGuests) return;
        foreach (string part in guestBox.Text.Split(new[] { ',', ';', ' ' },
            StringSplitOptions.RemoveEmptyEntries))
            if (part.Contains('@') && !guests.Any(g => string.Equals(g, part, StringComparison.OrdinalIgnoreCase)))
                guests.Add(part);
        // An empty box had nothing to add, so the list is not redrawn.
        if (guestBox.Text.Length == 0) return;
        guestBox.Text = "";
        DrawGuests();
    }
    #endregion

    // The time pickers are hidden while the event is all day.
    private void TimesShown()
    {
        var shown = allDay.IsChecked == true ? Visibility.Collapsed : Visibility.Visible;
        startTime.Visibility = endTime.Visibility = shown;
    }


    // When the start moves, an end left before it follows it along, keeping the
    // event's last known length.
    private void StartChanged()
    {
        // While the start time text does not parse, the end is left as it is.
        if (startTime.Time is not TimeSpan start) return;
        // For an all-day event, times are ignored and the days alone are compared.
        DateTime begin = startDate.Day + (allDay.IsChecked == true ? TimeSpan.Zero : start);
        DateTime stop = endDate.Day + (allDay.IsChecked == true ? TimeSpan.Zero : endTime.Time ?? TimeSpan.Zero);
        // Example: with a start of 9:00 and an end of 10:00, the length becomes one hour. Moving
        // the start to 11:00 puts the end before it, so the end moves to 12:00.
        if (stop >= begin) { length = stop - begin; return; }
        // The length from the constructor may be negative, so it is clamped; then an end before
        // the start moves onto the start.
        DateTime moved = begin + (length > TimeSpan.Zero ? length : TimeSpan.Zero);
        endDate.Day = moved.Date;
        endTime.Time = moved.TimeOfDay;
    }
    #region saving
    private void Save()
    {
        // "This Event Only" sends the occurrence's Id, and "All Events" sends the Series id with
        // series set.
        if (recurring)
            Ui.Choose(this, "Save", "Change this event, or every event in the series?", ("This Event Only", () => Send(e.Id, false)),
                ("All Events", () => Send(e.Series, true)));
        else Send(e?.Id ?? "", false);
    }

    private async void Send(string id, bool series)
    {
        // Takes in any address still typed in the guest box before the request is built.
        AddGuests();
        bool all = allDay.IsChecked == true;

        var startDay = startDate.Day;
        var endDay = endDate.Day;
        string begins, stops;
        if (all)
        {
            // All-day events send bare dates with no time or offset; the end may be the start's own
            // day, never one before it.
            if (endDay < startDay) { problem.Text = "The event ends before it starts."; return; }
            begins = startDay.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
            stops = endDay.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }
        else
        {
            if (startTime.Time is not TimeSpan from || endTime.Time is not TimeSpan to)
            {
                // The example time is 14:30 today, shown in the user's format by Format.Time.
                problem.Text = "Write times as " + Format.Time(DateTime.Today.AddHours(14.5)) + ".";
                return;
            }
            if (endDay + to < startDay + from) { problem.Text = "The event ends before it starts."; return; }
            // A DateTimeOffset built from this DateTime gets the local offset, so the text carries
            // the offset after the seconds, like +hh:mm.
            begins = new DateTimeOffset(startDay.Date + from).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
            stops = new DateTimeOffset(endDay.Date + to).ToString("yyyy-MM-dd'T'HH:mm:sszzz", CultureInfo.InvariantCulture);
        }
        var calendar = Chosen();
        var req = new SaveEventRequest
        {
            Email = e?.Account ?? calendar.Account, Calendar = e?.Calendar ?? calendar.Id, Id = id,
            Summary = summary.Text, Location = location.Text, Description = notes.Text,
            AllDay = all, Start = begins, End = stops, Through = true,
            Notify = notify.IsChecked == true && notify.Visibility == Visibility.Visible,
            TimeZone = TimeZoneInfo.TryConvertWindowsIdToIanaId(TimeZoneInfo.Local.Id, out string zone)
                ? zone : TimeZoneInfo.Local.Id,
        };
        // Repeat is sent only for a new event or a series-wide save, so a single occurrence's
        // change never alters the rule.
        if (e == null || series) req.Repeats = Repeats[Math.Max(0, repeats.SelectedIndex)].value;
        // Was carries the edited occurrence's original start along with the series id.
        if (series) { req.Series = e!.Series; req.Was = e.Start; }
        // Guests are compared as lower-cased sets, so a change of order or letter case alone sends
        // no guest update.
        var before = (e?.Guests ?? new()).Select(g => g.ToLowerInvariant()).ToHashSet();
        if (ownsGuests && !guests.Select(g => g.ToLowerInvariant()).ToHashSet().SetEquals(before))
        {
            req.Guests = guests.ToList();
            req.SetGuests = true;
        }
        // A selected index of -1 falls back to the first offered value.
        long minutes = reminders[Math.Max(0, reminder.SelectedIndex)];
        // The reminder is sent when the user picked one, or when it differs from the one the
        // dialog opened with or from the chosen calendar's default, leaving it inherited otherwise.
        // A pick equal to one calendar's default stays the pick when another calendar is chosen.
        if (minutes != reminderWas || reminderTouched)
        {
            req.Reminder = minutes;
            req.SetReminder = true;
        }
        // Disabled while the request is in flight so that it cannot be sent twice; it is enabled
        // again only after an error.
        save.IsEnabled = false;
        // The undo mark is taken before saving, so that OfferUndo after the save covers this
        // change.
        long mark = w.UndoMark;
        string? error = (await w.TryAsk(v => WorkerApi.SaveEventAsync(v, req))).error;
        if (error != null) { problem.Text = error; save.IsEnabled = true; return; }
        Close();
        // The tab is reloaded after the dialog closes, so that it shows the saved event.
        page.Load();
        await w.OfferUndo(mark);
    }
    #endregion
}
