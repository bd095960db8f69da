using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

/// The recipients' local times, on a line, for those for whom it is night.
/// The time zone is resolved on this machine. A missing address or a zone
/// that will not resolve is skipped.
internal static class LocalTimeLine
{
    /// The parts of a To: line, in order, a comma inside quotes or angle
    /// brackets not counting.
    public static List<string> Split(string list)
    {
        var parts = new List<string>();
        var part = new StringBuilder();
        bool quoted = false, angled = false;
        foreach (var c in list)
        {
            // A quote toggles, so an unclosed quote keeps every later comma inside the current
            // part.
            if (c == '"') quoted = !quoted;
            else if (c == '<') angled = true;
            else if (c == '>') angled = false;

            if (c == ',' && !quoted && !angled)
            {
                parts.Add(part.ToString());
                part.Clear();
            }
            else
            {
                part.Append(c);
            }
        }
        parts.Add(part.ToString());
        // The last part is added even when empty; empty and blank parts are then dropped, so "a,
        // ,b" or a trailing comma gives two parts.
        return parts.Select(s => s.Trim()).Where(s => s.Length > 0).ToList();
    }

    public static string AddressOf(string text)
    {
        var start = text.LastIndexOf('<');
        var end = text.LastIndexOf('>');
        // Takes the last bracketed pair, so a '<' inside a quoted name does not cut the address;
        // with no pair the whole text is the address.
        var bare = start >= 0 && end > start ? text[(start + 1)..end] : text;
        return bare.Trim().ToLowerInvariant();
    }

    public static string NameOf(string text)
    {
        var start = text.IndexOf('<');
        // A part starting with '<' or having none has no name.
        return start <= 0 ? "" : text[..start].Trim().Trim('"');
    }

    public static async Task Fill(MainWindow w, TextBlock line, string text)
    {
        var lines = new List<string>();
        foreach (var item in Split(text))
        {
            var bare = AddressOf(item);
            if (!bare.Contains('@')) continue;
            var reply = await w.Ask(v => WorkerApi.LocalTimeOfAsync(v,
                new LocalTimeOfRequest { Emails = w.MailAccounts(), Address = bare }), _ => { });
            if (reply is null || reply.Zone.Length == 0) continue;
            TimeZoneInfo zone;
            try { zone = TimeZoneInfo.FindSystemTimeZoneById(reply.Zone); }
            catch (TimeZoneNotFoundException) { continue; }
            catch (InvalidTimeZoneException) { continue; }
            // Night is 22:00 up to but not including 07:00, by the zone resolved here, not by the
            // reply's time.
            var hour = TimeZoneInfo.ConvertTime(DateTime.UtcNow, zone).Hour;
            if (hour >= 22 || hour < 7)
            {
                var name = NameOf(item);
                lines.Add($"It is {reply.LocalTime} for {(name.Length > 0 ? name : bare)}.");
            }
        }
        line.Text = string.Join(" ", lines);
        // With no night-time recipients the line is collapsed rather than left empty.
        line.Visibility = lines.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
    }
}
