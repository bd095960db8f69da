using Microsoft.Win32;
using System.Globalization;
using System.Net.Mail;
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

/// <summary>
/// Days are written in invariant English. Times follow the person's own locale.
/// </summary>
internal static class Format
{
    /// <summary>7 Jul 2025 -- the English way a day is said in the app.</summary>
    public static string Day(DateTime d, bool year = true) => d.ToString(year ? "d MMM yyyy" : "d MMM", CultureInfo.InvariantCulture);

    /// <summary>The day and the time it came, in the same way anywhere it is said.</summary>
    public static string DayAndTime(DateTime d) => Day(d) + " at " + Time(d);

    /// <summary>The day with the name of the weekday first: Mon 7 Jul 2025.</summary>
    public static string DayWithWeekday(DateTime d) => d.ToString("ddd ", CultureInfo.InvariantCulture) + Day(d);

    /// <summary>How long ago or ahead a time is, with a capital letter first.</summary>
    public static string RelativeValue(DateTime when) => Capital(Relative(when));

    /// <summary>
    /// An empty string comes back unchanged; otherwise s[0] would throw.
    /// </summary>
    public static string Capital(string s) => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s[1..];

    /// <summary>A time in milliseconds since 1 January 1970 UTC, said to the
    /// local clock.</summary>
    public static DateTime Local(long milliseconds) => DateTimeOffset.FromUnixTimeMilliseconds(milliseconds).LocalDateTime;

    /// <summary>The ISO 8601 time the providers give, read and said to the
    /// local clock; nothing when it is empty, of year 1, or unreadable.</summary>
    public static DateTime? Local(string time) =>
        time.Length > 0 && !time.StartsWith("0001") && DateTimeOffset.TryParse(time, CultureInfo.InvariantCulture, DateTimeStyles.None, out var offset)
            ? offset.LocalDateTime
            : null;

    /// <summary>
    /// "t" is the short time pattern of the current culture, which is why Clock24 reads that
    /// pattern.
    /// </summary>
    public static string Time(DateTime d) => d.ToString("t", CultureInfo.CurrentCulture);

    /// <summary>"2 hours ago" / "in 3 days" -- measured from now, or from the
    /// time given.</summary>
    public static string Relative(DateTime when, DateTime? now = null)
    {
        // A later `when` gives a positive delta and is said as ahead.
        var delta = when - (now ?? DateTime.Now);
        var past = delta < TimeSpan.Zero;
        // One of a unit is said without a plural, more than one with it.
        string Count(long n, string unit) => n == 1 ? "1 " + unit
            : $"{n:N0} {unit}s";
        // Only days, weeks, months and years have a word for one of them, such as "yesterday" or
        // "next week". Smaller units always give a count.
        string Said(long n, string unit, string last, string next) => n == 1 ? past ? last : next
            : past ? Count(n, unit) + " ago" : "in " + Count(n, unit);
        // A second, a minute or an hour either side of now is always
        // counted the same way.
        string Plain(long n, string unit) => past ? Count(n, unit) + " ago" : "in " + Count(n, unit);

        // The size is worked out on the absolute gap, and direction comes only from `past`.
        var away = past ? -delta : delta;
        if (away.TotalSeconds < 1) return "now";
        if (away.TotalMinutes < 1) return Plain((long)away.TotalSeconds, "second");
        if (away.TotalHours < 1) return Plain((long)away.TotalMinutes, "minute");
        if (away.TotalDays < 1) return Plain((long)away.TotalHours, "hour");
        // Under a second gives "now". 1 day back gives "yesterday", and 3 days ahead gives "in 3
        // days".
        if (away.TotalDays < 7) return Said((long)away.TotalDays, "day", "yesterday", "tomorrow");
        // Weeks are whole sevens, rounded down: 20 days gives "2 weeks ago".
        if (away.TotalDays < 30) return Said((long)(away.TotalDays / 7), "week", "last week", "next week");
        // Months are counted as 30 days, so 360 to 364 days gives "12 months".
        if (away.TotalDays < 365) return Said((long)(away.TotalDays / 30), "month", "last month", "next month");
        // Years are counted as 365 days: 800 days back gives "2 years ago".
        return Said((long)(away.TotalDays / 365), "year", "last year", "next year");
    }

    /// <summary>The side's own line, or its state; when idle, with how long
    /// it is since the last sync.</summary>
    public static string Side(SideStatus s)
    {
        var line = s.Line.Length > 0 ? s.Line : s.State;
        // `LastSync` is an ISO 8601 date with an offset, said to the local clock.
        var last = s.State == "idle" ? Local(s.LastSync) : null;
        return last.HasValue ? line + " " + Relative(last.Value) : line;
    }

    /// <summary>A byte count, small enough to read, to the nearest tenth.</summary>
    public static string Size(long n)
    {
        // Steps are powers of 1000, not 1024, and stop at TB however large the count is.
        string[] units = ["bytes", "KB", "MB", "GB", "TB"];
        var value = (double)n;
        var step = 0;
        while (value >= 1000 && step < units.Length - 1)
        {
            value /= 1000;
            step++;
        }
        // Plain bytes get no decimal: 999 gives "999 bytes", while 1500 gives "1.5 KB".
        return step == 0 ? $"{value:0} bytes" : $"{value:0.0} {units[step]}";
    }

    /// <summary>The subject line a pane shows for a message: said plainly when
    /// it has none, never left blank.</summary>
    public static string Subject(string subject) => subject.Length > 0 ? subject : "(no subject)";

    /// <summary>Whether the person's clock shows a 24-hour time -- "09:00"
    /// rather than "9:00 AM" -- read from the locale rather than fixed.</summary>
    public static bool Clock24 => !CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains('t');

    /// <summary>Say one of our own request and answer types in another, by JSON.</summary>
    public static T Recast<T>(object value) where T : new() =>
        System.Text.Json.JsonSerializer.Deserialize<T>(System.Text.Json.JsonSerializer.Serialize(value, value.GetType())) ?? new T();

}
