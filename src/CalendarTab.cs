namespace Vellenor;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;

/// <summary>
/// The Calendar view: the events of every calendar kept, over a day, a week, a month or a year,
/// as a list of days.
/// </summary>
internal sealed class CalendarTab : DockPanel
{
    private static readonly (string span, string label)[] Spans =
        [("day", "Day"), ("week", "Week"), ("month", "Month"), ("year", "Year")];

    private readonly MainWindow w;
    private readonly TextBlock title = new()
    {
        FontSize = Ui.HeadingSize, FontWeight = FontWeights.SemiBold, VerticalAlignment = VerticalAlignment.Center,
        TextTrimming = TextTrimming.CharacterEllipsis, Margin = new Thickness(8, 0, 8, 0)
    };
    private readonly StackPanel days = new() { Margin = new Thickness(16, 4, 16, 16) };
    private readonly Button add;
    // The day the view is taken around; the worker widens it to the span.
    private DateTime day = DateTime.Today;
    // Only the newest request may apply its answer.
    private int asked;

    /// <summary>The progress of a copy started from an event here.</summary>
    public QuickCopyNote Note { get; }

    /// <summary>What is shown: its calendars and its days.</summary>
    public CalendarView View { get; private set; } = new();

    public CalendarTab(MainWindow w)
    {
        this.w = w;
        Note = new QuickCopyNote(w, "events");

        var head = new DockPanel { Margin = new Thickness(12, 8, 12, 4) };
        var moves = new StackPanel { Orientation = Orientation.Horizontal };
        moves.Children.Add(Ui.IconButton(Glyph.Back, "Back", () => Move(-1)));
        moves.Children.Add(Ui.Button("Today", () => { day = DateTime.Today; Load(); }));
        moves.Children.Add(Ui.IconButton(Glyph.Forward, "Forward", () => Move(1)));
        DockPanel.SetDock(moves, Dock.Left);
        head.Children.Add(moves);

        // The chips share one panel, which makes them one group of radio buttons.
        var right = new StackPanel { Orientation = Orientation.Horizontal };
        foreach (var (span, label) in Spans)
        {
            var chip = new RadioButton
            {
                Content = label, IsChecked = Appearance.CalendarSpan == span,
                Style = (Style)Application.Current.FindResource(typeof(ToggleButton)),
                Padding = new Thickness(10, 3, 10, 3), Margin = new Thickness(1, 3, 1, 3)
            };
            // Set after IsChecked, so the starting chip does not load or save.
            chip.Checked += (_, _) => { Appearance.CalendarSpan = span; Appearance.Save(); Load(); };
            right.Children.Add(chip);
        }
        add = Ui.Button("New Event", New, Glyph.Add);
        add.IsEnabled = false;
        right.Children.Add(add);
        DockPanel.SetDock(right, Dock.Right);
        head.Children.Add(right);
        head.Children.Add(title);
        AutomationProperties.SetLiveSetting(title, AutomationLiveSetting.Polite);
        // The longest title that fits the width is shown.
        title.SizeChanged += (_, _) => Fit();

        SetDock(head, Dock.Top);
        Children.Add(head);
        SetDock(Note, Dock.Top);
        Children.Add(Note);
        Children.Add(new ScrollViewer { Content = days, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });

        // Each showing asks again, so events changed elsewhere appear.
        IsVisibleChanged += (_, _) => { if (IsVisible) Load(); };
        // An undo or redo may have changed the events shown.
        w.HistoryStepped += Load;
    }

    /// <summary>The calendar an event is on, or null when the view does not list it.</summary>
    public ViewCalendar? Calendar(ViewEvent e) =>
        View.Calendars.FirstOrDefault(c => c.Account == e.Account && c.Id == e.Calendar);

    /// <summary>The calendars a new event may go on.</summary>
    public List<ViewCalendar> Writable() => View.Calendars.Where(c => c.Writable).ToList();

    /// <summary>Asks for the view again, around the same day.</summary>
    public async void Load()
    {
        var ask = ++asked;
        var request = new CalendarViewRequest
        {
            View = Appearance.CalendarSpan, Date = day.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
        };
        var view = await w.Ask(v => WorkerApi.CalendarViewAsync(v, request));
        // A failure keeps what is shown; its problem is already on the window.
        if (ask != asked || view == null) return;
        View = view;
        add.IsEnabled = Writable().Count > 0;
        Fit();
        Fill();
    }

    private void Move(int by)
    {
        day = Appearance.CalendarSpan switch
        {
            "day" => day.AddDays(by),
            "month" => day.AddMonths(by),
            "year" => day.AddYears(by),
            _ => day.AddDays(7 * by),
        };
        Load();
    }

    private void Fit()
    {
        var titles = CalendarText.Titles(View);
        var typeface = new Typeface(title.FontFamily, title.FontStyle, title.FontWeight, title.FontStretch);
        double Wide(string t) => new FormattedText(t, CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
            typeface, title.FontSize, Brushes.Black, VisualTreeHelper.GetDpi(title).PixelsPerDip).Width;
        // The shortest is kept when none fits, and trimmed.
        title.Text = titles.FirstOrDefault(t => Wide(t) <= title.ActualWidth) ?? titles[^1];
    }

    private void Fill()
    {
        days.Children.Clear();
        // A day or a week shows every day; longer spans only the days with events.
        var few = Appearance.CalendarSpan is "day" or "week";
        foreach (var d in View.Days.Where(d => few || d.AllDay.Count + d.Timed.Count > 0))
        {
            days.Children.Add(new TextBlock
            {
                Text = DateTime.TryParseExact(d.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                    ? CalendarText.Day(date) : d.Label,
                FontWeight = FontWeights.SemiBold, Foreground = d.Today ? Ui.Accent : Ui.Primary,
                Margin = new Thickness(0, 12, 0, 4)
            });
            foreach (var e in d.AllDay.Concat(d.Timed)) days.Children.Add(Line(e));
            if (d.AllDay.Count + d.Timed.Count == 0)
                days.Children.Add(new TextBlock { Text = "No events", Foreground = Ui.Secondary, Margin = new Thickness(8, 2, 0, 2) });
        }
        if (days.Children.Count == 0) days.Children.Add(Ui.Empty("No events"));
    }

    /// <summary>One event: its calendar's colour, its time and its title. Choosing it shows its detail.</summary>
    private Button Line(ViewEvent e)
    {
        var row = new DockPanel();
        var dot = new Ellipse
        {
            Width = 9, Height = 9, Fill = Ui.Colour(Calendar(e)?.Color ?? ""),
            Margin = new Thickness(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center
        };
        var time = new TextBlock
        {
            Text = e.AllDay ? "All day" : CalendarText.Short(Format.Local(e.Start)),
            Foreground = Ui.Secondary, Width = Ui.Font(70)
        };
        SetDock(dot, Dock.Left);
        SetDock(time, Dock.Left);
        row.Children.Add(dot);
        row.Children.Add(time);
        var summary = e.Summary.Length > 0 ? e.Summary : "(no title)";
        row.Children.Add(new TextBlock { Text = summary, TextTrimming = TextTrimming.CharacterEllipsis });
        var line = new Button
        {
            Content = row, Background = Brushes.Transparent, BorderThickness = new Thickness(0),
            HorizontalContentAlignment = HorizontalAlignment.Stretch, Padding = new Thickness(8, 4, 8, 4)
        };
        AutomationProperties.SetName(line, time.Text + ", " + summary);
        line.Click += (_, _) => EventDetail.Show(w, this, e, line);
        return line;
    }

    /// <summary>A new event on the first writable calendar, the editor letting another be chosen.</summary>
    private void New()
    {
        // Today's starts at the next whole hour, another day's at nine.
        var start = day == DateTime.Today ? day.AddHours(DateTime.Now.Hour + 1) : day.AddHours(9);
        new EventEditor(w, this, null, Writable()[0], start, start.AddHours(1)).ShowDialog();
    }
}
