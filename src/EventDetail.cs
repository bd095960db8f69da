/*
 * A popup beside an event's cell shows that event's calendar, time, repetition, place, guests and
 * reminder, and offers reply, copy, move, edit and delete actions. The static Open field tracks
 * the popup that is showing: Show closes the old one before opening the new one. Mail with the
 * guests is fetched once the popup opens and fills a panel that was placed in the layout
 * beforehand. Actions that first ask a question close the popup, so their errors go to the main
 * window and not to the popup's problem line. DayField is a button showing a date, which opens a
 * month picker and raises Changed when a different day is picked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Effects;
using static Vellenor.Ui;

namespace Vellenor;

/// <summary>One event in a popup beside its cell, with its detail and its actions.</summary>
class EventDetail : Popup
{
    readonly MainWindow w;
    readonly CalendarTab page;
    readonly ViewEvent e;
    /// <summary>
    /// Empty until ShowMail fills it; it is added to the layout up front so the mail lines sit
    /// below the description and above the problem line.
    /// </summary>
    readonly StackPanel mail = new();
    /// <summary>
    /// Shows an error from a copy or reply only while the popup is still open.
    /// </summary>
    readonly TextBlock problem = new() { Foreground = Critical, TextWrapping = TextWrapping.Wrap };
    public readonly Border Box;

    /// <summary>The detail that is showing, if any.</summary>
    public static EventDetail? Open;

    /// <param name="anchor">The cell of the event, beside which the detail is placed.</param>
    public static void Show(MainWindow w, CalendarTab page, ViewEvent e, UIElement anchor)
    {
        // Closing the old popup first keeps at most one detail on screen.
        if (Open != null) Open.IsOpen = false;
        Open = new EventDetail(w, page, e, anchor);
        Open.IsOpen = true;
    }

    EventDetail(MainWindow w, CalendarTab page, ViewEvent e, UIElement anchor)
    {
        this.w = w;
        this.page = page;
        this.e = e;
        PlacementTarget = anchor;
        Placement = PlacementMode.Right;
        HorizontalOffset = 6;
        // With StaysOpen false, a click outside the popup closes it.
        StaysOpen = false;
        AllowsTransparency = true;
        PopupAnimation = Motion.Reduced ? PopupAnimation.None : PopupAnimation.Fade;
        // The check stops an older popup that closes late from clearing the field while it points
        // at a newer one.
        Closed += (_, _) => { if (Open == this) Open = null; };

        // When no calendar is found, the dot gets the colour for an empty string, no calendar name
        // is shown, and copying offers no move, edit or delete.
        ViewCalendar? cal = page.Calendar(e);
        StackPanel p = new() { Width = 340 };

        DockPanel head = new() { Margin = new Thickness(0, 0, 0, 8) };
        System.Windows.Shapes.Ellipse dot = new()
        {
            Width = 10, Height = 10, Fill = Ui.Colour(cal?.Color ?? "", 255),
            Margin = new Thickness(0, 7, 8, 0), VerticalAlignment = VerticalAlignment.Top
        };
        DockPanel.SetDock(dot, Dock.Left);
        head.Children.Add(dot);
        StackPanel title = new();
        title.Children.Add(new TextBox
        {
            Text = e.Summary.Length > 0 ? e.Summary : "(no title)", FontSize = Ui.Font(18), FontWeight = FontWeights.SemiBold,
            Style = Selectable, TextWrapping = TextWrapping.Wrap
        });
        // The account is added in parentheses only when the calendars in view come from more than
        // one distinct account. With two accounts the result looks like "Work (account)"; with one
        // it is just "Work".
        if (cal != null)
            title.Children.Add(new TextBlock
            {
                Text = cal.Name + (page.View.Calendars.Select(c => c.Account).Distinct().Count() > 1 ? " (" + e.Account + ")" : ""),
                Foreground = Secondary, FontSize = Ui.Font(11)
            });
        head.Children.Add(title);
        p.Children.Add(head);

        // Each non-empty string becomes a selectable line. Index 0 is primary and the others are
        // secondary. Empty strings are skipped but still count, so if the first string is empty
        // the next one stays secondary.
        void Line(string icon, params string[] lines)
        {
            StackPanel text = new();
            for (int i = 0; i < lines.Length; i++)
                if (lines[i].Length > 0)
                    text.Children.Add(new TextBox
                    {
                        Text = lines[i], Style = Selectable, TextWrapping = TextWrapping.Wrap,
                        Foreground = i == 0 ? Primary : Secondary, Margin = new Thickness(0, 1, 0, 1)
                    });
            p.Children.Add(Iconed(icon, text));
        }

        // The day is used when there is one, otherwise the When text, with the times below in
        // secondary colour.
        Line("\uE823", e.Day.Length > 0 ? e.Day : e.When, e.Times);
        // Only the four listed Repeats values get their own wording; any other value shows
        // "Repeats".
        if (e.Series != "")
            Line("\uE8EE", e.Repeats switch { "DAILY" => "Every day", "WEEKLY" => "Every week", "MONTHLY" => "Every month", "YEARLY" => "Every year", _ => "Repeats" });
        if (e.Location != "") Line("\uE707", e.Location);
        if (e.Meeting != "")
            p.Children.Add(Iconed("\uE714", Link("Join the meeting", e.Meeting)));
        // The organiser is shown only when the event has a response, which is the same condition
        // that shows the reply buttons.
        if (e.Organizer != "" && e.Response != "")
            Line(Glyph.Contact, "Organised by " + e.Organizer);
        // At most five guests are listed. With 8 guests the first five are listed and a sixth line
        // reads "and 3 more".
        if (e.Attendees.Count > 0)
            Line(Glyph.People, e.Attendees.Take(5).Concat(e.Attendees.Count > 5 ? [$"and {e.Attendees.Count - 5} more"] : Array.Empty<string>()).ToArray());
        // A negative reminder means no reminder line is shown.
        if (e.Reminder >= 0)
            Line("\uEA8F", "Reminder " + CalendarText.Reminder(e.Reminder).ToLowerInvariant());
        if (e.Response != "")
            p.Children.Add(Answers());
        if (e.Description != "")
        {
            p.Children.Add(new ScrollViewer
            {
                MaxHeight = 140,
                Content = new TextBox { Text = e.Description, Style = Selectable, TextWrapping = TextWrapping.Wrap },
                Margin = new Thickness(0, 6, 0, 6)
            });
        }

        p.Children.Add(mail);
        // The mail is fetched when the popup opens, not while it is built.
        Opened += ShowMail;
        p.Children.Add(problem);
        p.Children.Add(new Separator { Margin = new Thickness(0, 8, 0, 4) });

        DockPanel foot = new();
        if (e.Link != "")
            foot.Children.Add(Link("Open in Google Calendar", e.Link));

        StackPanel row = new() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        // The copy menu and its button exist only when Targets returns at least one account.
        List<string> to = Copying.Targets(w.Status, e.Account, true);
        if (to.Count > 0)
        {
            ContextMenu menu = new();
            foreach (string recipient in to)
            {
                MenuItem item = new() { Header = recipient };
                item.Click += (_, _) => Copy(recipient, false);
                menu.Items.Add(item);
            }
            // Moving deletes the event here, so it is offered only for a writable calendar and an
            // event without a response.
            if (cal != null && cal.Writable && e.Response == "")
            {
                menu.Items.Add(new Separator());
                MenuItem move = new() { Header = "Move to" };
                foreach (string recipient in to)
                {
                    MenuItem item = new() { Header = recipient };
                    item.Click += (_, _) => Copy(recipient, true);
                    move.Items.Add(item);
                }
                menu.Items.Add(move);
            }
            // The variable is declared before it is assigned so the click lambda can anchor the
            // menu to the button that holds that lambda.
            Button copy = null!;
            copy = Ui.Button("Copy to", () =>
            {
                menu.PlacementTarget = copy;
                menu.IsOpen = true;
            }, "");
            ((TextBlock)copy.Content).Text = "Copy to ▾";
            copy.ToolTip = e.Series == "" ? "Copy or move this event to another account" : "Copy or move this event, with every event in its series, to another account";
            row.Children.Add(copy);
        }
        // Edit and delete appear only for a writable calendar.
        if (cal != null && cal.Writable)
        {
            row.Children.Add(Ui.Button("Delete…", Delete, ""));
            Button b = Ui.Button("Edit…", () =>
            {
                IsOpen = false;
                // All-day events pass Last as the end instead of End. The popup closes before the
                // modal editor opens.
                new EventEditor(w, page, e, cal, Format.Local(e.Start), Format.Local(e.AllDay ? e.Last : e.End)).ShowDialog();
            }, "");
            // The accent look applies only if the resource is found; otherwise the default button
            // style stays.
            if (TryFindResource("AccentButtonStyle") is Style accent)
            {
                b.Style = accent;
                b.Padding = new Thickness(12, 3, 12, 3);
                b.Margin = new Thickness(3);
            }
            row.Children.Add(b);
        }
        DockPanel.SetDock(row, Dock.Right);
        // A DockPanel fills its last child with the remaining space. Inserting the right-docked
        // row first lets the calendar link, which is last, take the rest of the width.
        foot.Children.Insert(0, row);
        p.Children.Add(foot);

        Box = new Border
        {
            Child = p,
            Background = Ui.Surface,
            BorderBrush = CardStroke,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(CardRadius),
            Padding = new Thickness(16, 14, 16, 12),
            Margin = new Thickness(0, 0, 12, 12),
            Effect = new DropShadowEffect { BlurRadius = 16, ShadowDepth = 3, Opacity = 0.22 },
        };
        Child = Box;
        // Escape closes the popup from anywhere inside the box.
        Box.KeyDown += (_, k) => { if (k.Key == Key.Escape) IsOpen = false; };
    }

    /// <summary>Mail between the user's accounts and the guests, fetched when the detail opens.</summary>
    async void ShowMail(object? sender, EventArgs args)
    {
        // The request sends the user's mail accounts with the event's guests and summary.
        EventMailRequest request = new()
        {
            Emails = w.MailAccounts(),
            Guests = e.Guests, Summary = e.Summary,
        };
        List<Row>? rows = await w.Ask(v => WorkerApi.EventMailAsync(v, request));
        // On a null or empty result, the mail panel stays empty and gets no heading.
        if (rows == null || rows.Count == 0) return;
        mail.Children.Add(Ui.Heading("Mail with the Guests"));
        foreach (Row row in rows)
        {
            TextBlock line = new()
            {
                Text = Format.Subject(row.Subject) + "    " + row.Sender,
                TextTrimming = TextTrimming.CharacterEllipsis,
                Cursor = Cursors.Hand,
                Margin = new Thickness(0, 1, 0, 1),
            };
            // A click closes the popup and opens the thread in the main window.
            line.MouseLeftButtonUp += (_, _) => { IsOpen = false; w.OpenThread(row.Account, row.Thread, row.Subject); };
            mail.Children.Add(line);
        }
    }

    async void Copy(string to, bool move)
    {
        // A move is confirmed first, and the popup is closed before the question. A copy runs at
        // once with the popup still open.
        if (move)
        {
            string title = e.Summary.Length > 0 ? e.Summary : "this event",
                warning = e.Series == ""
                    ? "The event is copied to " + to + " and then deleted here. vellenor first saves this account's calendars as files in your Downloads folder."
                    : "Every event in the series is copied to " + to + " and then deleted here. vellenor first saves this account's calendars as files in your Downloads folder.";
            IsOpen = false;
            if (Lantario.LantarioDialogs.Question(w, $"Move {title} to {to}?", warning,
                    ["Cancel", "Move"], 1, 1) != 1) return;
        }
        page.Note.From = e.Account;
        // A repeating event is copied by its series id, so the whole series goes; a single event
        // goes by its own id.
        string? error = await Copying.Quick(w, Copying.Events(e.Account, to, [e.Calendar], [e.Series == "" ? e.Id : e.Series], move));
        // On failure an open popup stays and shows the error under the detail, and one that the
        // move's question closed leaves it to the main window, as a delete does; on success it closes.
        if (error == null) IsOpen = false; else if (IsOpen) problem.Text = error; else w.Problem(error);
    }

    /// <summary>
    /// Lays out a fixed-width icon on the left, aligned to the top line of text that may wrap.
    /// </summary>
    static UIElement Iconed(string glyph, UIElement line)
    {
        DockPanel panel = new() { Margin = new Thickness(0, 2, 0, 2) };
        TextBlock icon = Ui.Icon(glyph, 14, Secondary);
        icon.VerticalAlignment = VerticalAlignment.Top;
        icon.Margin = new Thickness(0, 4, 8, 0);
        icon.Width = 18;
        DockPanel.SetDock(icon, Dock.Left);
        panel.Children.Add(icon);
        panel.Children.Add(line);
        return panel;
    }

    static UIElement Link(string text, string url)
    {
        Hyperlink link = new(new Run(text));
        // Clicking the link hands the URL to MainWindow.Open.
        link.Click += (_, _) => MainWindow.Open(url);
        return new TextBlock(link)
        {
            Margin = new Thickness(0, 4, 0, 4),
            VerticalAlignment = VerticalAlignment.Center,
        };
    }

    /// <summary>The guest's reply to the event: yes, maybe or no.</summary>
    UIElement Answers()
    {
        StackPanel panel = new() { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 6, 0, 6) };
        // "Going?" asks for an answer when the response is needsAction; otherwise "Going" labels
        // the current answer.
        panel.Children.Add(new TextBlock
        {
            Text = e.Response == "needsAction" ? "Going?" : "Going", Foreground = Secondary, VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 8, 0),
        });
        (string Response, string Label)[] given =
        {
            ("accepted", "Yes"), ("tentative", "Maybe"), ("declined", "No"),
        };
        for (int a = 0; a < given.Length; a++)
        {
            string answer = given[a].Response;
            // The ToggleButton style makes the radio buttons look like toggles, and the shared
            // group name keeps one of them checked. IsChecked is set before the handler is
            // attached, so building the buttons sends nothing.
            RadioButton button = new()
            {
                Content = given[a].Label, GroupName = "answer", IsChecked = e.Response == answer,
                Style = (Style)Application.Current.FindResource(typeof(ToggleButton)), Padding = new Thickness(10, 3, 10, 3),
            };
            // Re-checking the current answer sends nothing.
            button.Checked += (_, _) => { if (answer != e.Response) Answer(answer); };
            panel.Children.Add(button);
        }
        return panel;
    }

    void Answer(string response)
    {
        // A single event replies at once. A series first asks whether to reply for this event or
        // for all, and closes the popup before asking.
        if (e.Series == "")
            Send(response, e.Id);
        else
        {
            IsOpen = false;
            Ui.Choose(w, "Reply", "Reply for this event only, or for every event in the series?", ("This Event", () => Send(response, e.Id)), ("All Events", () => Send(response, e.Series)));
        }
    }

    async void Send(string response, string id)
    {
        (Status? status, string? error) = await w.TryAsk(v => WorkerApi.RespondAsync(v, new RespondRequest { Email = e.Account, Calendar = e.Calendar, Id = id, Response = response }));
        // A series' question has closed the popup, so its error goes to the main window instead.
        if (error == null) { IsOpen = false; page.Load(); } else if (IsOpen) problem.Text = error; else w.Problem(error);
    }

    void Delete()
    {
        string title = e.Summary.Length > 0 ? e.Summary : "this event";
        // The popup closes before the choice, so any error from Remove goes to the main window.
        IsOpen = false;
        if (e.Series != "")
            Ui.Choose(w, "Delete Event", "Delete " + title + "?", ("Delete This Event", () => Remove(e.Id)), ("Delete All Events", () => Remove(e.Series)));
        else
            Ui.Choose(w, "Delete Event", "Delete " + title + "?", ("Delete", () => Remove(e.Id)));
    }

    async void Remove(string id)
    {
        // The mark is taken before the delete so OfferUndo can offer to undo what follows it.
        long mark = w.UndoMark;
        (Status? _, string? error) = await w.TryAsk(v => WorkerApi.DeleteEventAsync(v, new DeleteEventRequest { Email = e.Account, Calendar = e.Calendar, Id = id }));
        if (error != null) { w.Problem(error); return; }
        // The page reloads before the undo offer, so the event disappears at once.
        page.Load();
        await w.OfferUndo(mark);
    }
}

/// <summary>A button showing a day, which opens a month to pick another.</summary>
class DayField : Button
{
    /// <summary>
    /// A popup that is placed below the button and holds the month picker.
    /// </summary>
    private readonly Popup month;
    public DayField(DateTime day, string name)
    {
        this.day = day.Date;
        Padding = new Thickness(10, 3, 10, 3);
        Margin = new Thickness(0, 2, 6, 2);
        System.Windows.Automation.AutomationProperties.SetName(this, name);
        month = new Popup
        {
            PlacementTarget = this, Placement = PlacementMode.Bottom, StaysOpen = false, AllowsTransparency = true,
            Child = new Border { Child = picker, Margin = new Thickness(0, 4, 0, 0) },
        };
        picker.SelectedDatesChanged += (_, _) =>
        {
            // Only a day other than the current one counts. When Click sets the picker to the
            // current day, nothing is raised and the picker stays open.
            if (picker.SelectedDate is { } d && d != this.day)
            {
                Day = d;
                month.IsOpen = false;
                Changed?.Invoke();
            }
        };
        Click += (_, _) =>
        {
            picker.SelectedDate = this.day;
            picker.DisplayDate = this.day;
            month.IsOpen = true;
        };
        // Setting Day last builds the button's text through the setter.
        Day = day;
    }

    public event Action? Changed;
    private DateTime day;
    private readonly System.Windows.Controls.Calendar picker = new();
    public DateTime Day
    {
        get => day;
        // The time part is dropped, so the stored day is always midnight, and the button's text is
        // rebuilt on each set.
        set { day = value.Date; Content = new TextBlock { Text = CalendarText.ShortDay(day, true) }; }
    }
}
