using System.Linq;
using System.Windows.Controls;
using System.Globalization;

namespace Vellenor;

// How the calendar says a time, a date, a reminder and the title of a view.
internal static class CalendarText
{
    // Said the way the rest of the program says the time, so that switching clock in one place does not
    // leave the calendar behind.
    public static string Hour(int h) => Format.Clock24
        ? $"{h:00}:00"
        : $"{(h % 12 == 0 ? 12 : h % 12)} {(h < 12 ? "am" : "pm")}";

    // The time of an event, in the same shape, down to the minute when it is not on the hour.
    public static string Short(System.DateTime t) => Format.Clock24
        ? t.ToString("HH:mm", System.Globalization.CultureInfo.InvariantCulture)
        : t.Minute == 0 ? Hour(t.Hour) : $"{(t.Hour % 12 == 0 ? 12 : t.Hour % 12)}:{t.Minute:00} {(t.Hour < 12 ? "am" : "pm")}";

    // A whole date for a day's heading: "Thursday 22 May 2026".
    public static string Day(System.DateTime d) => d.ToString("dddd d MMMM yyyy", CultureInfo.CurrentCulture);

    // A date short enough for the day field and a shorter title: "Thu 22 May 2026".
    public static string ShortDay(System.DateTime d, bool year = true) => d.ToString("ddd ", CultureInfo.CurrentCulture) + Format.Day(d, year);

    // When something is coming, for a search hit: "Today, 15:00", "Tomorrow, all day", "Mon 25 May, 14:00".
    public static string Soon(Occurrence o)
    {
        // The start is made local before it is compared with today's date.
        var s = Format.Local(o.Start);
        // The year is shown only outside the current year, so "Mon 25 May" is this year's date.
        string day = s.Date == System.DateTime.Today ? "Today"
            : s.Date == System.DateTime.Today.AddDays(1) ? "Tomorrow"
            : ShortDay(s, s.Year != System.DateTime.Today.Year);
        // All-day events show no time.
        return day + (o.AllDay ? ", all day" : ", " + Short(s));
    }

    // How long before it something is told. Two hours should not be "120 minutes before".
    public static string Reminder(long minutes) => minutes switch
    {
        < 0 => "None",
        0 => "At the time of the event",
        1 => "1 minute before",
        < 60 => $"{minutes} minutes before",
        60 => "1 hour before",
        < 1440 when minutes % 60 == 0 => $"{minutes / 60} hours before",
        1440 => "1 day before",
        10080 => "1 week before",
        _ when minutes % 1440 == 0 => $"{minutes / 1440} days before",
        _ => $"{minutes} minutes before",
    };

    // A view's title from long to short: the whole heading, then shorter forms of its date.
    public static string[] Titles(CalendarView v)
    {
        // A date not in yyyy-MM-dd form leaves only the full title.
        if (!System.DateTime.TryParseExact(v.Date, "yyyy-MM-dd", CultureInfo.InvariantCulture,
            DateTimeStyles.None, out var d))
            return [v.Title];
        // Week and month share short forms such as "May 2026" and "May". These use the invariant
        // culture, unlike ShortDay, which uses the current one. Unknown views get the title alone.
        return v.View switch
        {
            "day" => [v.Title, ShortDay(d), Format.Day(d, false)],
            "week" => [v.Title, d.ToString("MMM yyyy", CultureInfo.InvariantCulture), d.ToString("MMM", CultureInfo.InvariantCulture)],
            "month" => [v.Title, d.ToString("MMM yyyy", CultureInfo.InvariantCulture), d.ToString("MMM", CultureInfo.InvariantCulture)],
            _ => [v.Title],
        };
    }

    // -1 is no reminder. Zero is at the time of the event.
    public static readonly long[] Reminders = [-1, 0, 5, 10, 15, 30, 60, 120, 1440, 2880, 10080];
}
