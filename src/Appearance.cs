using System;
using System.IO;
using System.Text.Json;

namespace Vellenor;

/// <summary>
/// How the window looks - remembered between restarts in a little settings file.
/// </summary>
internal static class Appearance
{
    /// <summary>
    /// The file lives under the per-user local application data folder.
    /// </summary>
    static readonly string file = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
        "vellenor", "appearance.json");

    /// <summary>
    /// true puts rows close together so that more messages can be seen at once.
    /// </summary>
    public static bool Compact;

    /// <summary>
    /// The text size multiplier.
    /// </summary>
    public static double TextSize = 1.0;

    /// <summary>Whether the dark page style is wanted.</summary>
    public static bool Dark;

    /// <summary>
    /// Where to go after a message is archived: "older" continues to the older message,
    /// "newer" to the newer one, "list" goes back to the list.
    /// </summary>
    public static string AfterArchive = "older";

    /// <summary>
    /// Whether the notice above the Log in button has been closed - it is then no longer shown.
    /// </summary>
    public static bool LoginNoteDismissed;

    /// <summary>
    /// The granularity of the calendar's day/week/month/year chips. A saved value is only
    /// used if it is one of day/week/month/year.
    /// </summary>
    public static string CalendarSpan = "week";

    /// <summary>
    /// Whether the home screen shows one entry per conversation instead of every message.
    /// </summary>
    public static bool Conversations = true;

    /// <summary>
    /// The width given to the add-in panel.
    /// </summary>
    public static double AddinWidth = 380;

    static Appearance()
    {
        // A missing, unreadable or malformed file leaves every default in place.
        try
        {
            var saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(file));
            // A file containing just JSON null deserializes to null.
            if (saved is null) return;
            Compact = saved.compact;
            Dark = saved.dark;
            LoginNoteDismissed = saved.loginNoteDismissed;
            Conversations = saved.conversations;
            // A zero or negative width keeps 380.
            if (saved.addinWidth > 0) AddinWidth = saved.addinWidth;
            // An unknown or null string keeps the default.
            if (saved.calendarSpan is "day" or "week" or "month" or "year")
                CalendarSpan = saved.calendarSpan;
            if (saved.afterArchive is "older" or "newer" or "list") AfterArchive = saved.afterArchive;
            if (saved.textSize > 0) TextSize = saved.textSize;
        }
        catch (Exception) { }
    }

    /// <summary>
    /// A failed write is ignored, so the settings only last until exit.
    /// </summary>
    public static void Save()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(new Saved
            {
                compact = Compact,
                textSize = TextSize,
                dark = Dark,
                afterArchive = AfterArchive,
                loginNoteDismissed = LoginNoteDismissed,
                calendarSpan = CalendarSpan,
                conversations = Conversations,
                addinWidth = AddinWidth
            }));
        }
        catch (Exception) { }
    }

    /// <summary>
    /// The page's own CSS for the chosen mode. In dark mode everything is inverted, and
    /// images and videos are inverted back so they keep their own colours.
    /// </summary>
    public static string DarkStyle =>
        Dark && Theme.Dark
            ? "html{filter:invert(1) hue-rotate(180deg);background:#fff}" +
              "img,video,picture,svg{filter:invert(1) hue-rotate(180deg)}"
            : "";

    /// <summary>
    /// The lower-case property names are the JSON keys in saved files, so renaming one stops it
    /// from being read back. The defaults match the fields above, so a key absent from the file
    /// gives the same value as having no file.
    /// </summary>
    sealed class Saved
    {
        public bool compact { get; set; }
        public bool dark { get; set; }
        public bool loginNoteDismissed { get; set; }
        public double textSize { get; set; } = 1.0;
        public string afterArchive { get; set; } = "older";
        public string calendarSpan { get; set; } = "week";
        public bool conversations { get; set; } = true;
        public double addinWidth { get; set; } = 380;
    }
}
