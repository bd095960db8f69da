/*
 * Checks that Appearance settings survive a Save and a fresh start, that a missing or bad settings
 * file gives the defaults, and how AddinCompose.Addresses splits an address line. Each test sets
 * XDG_DATA_HOME to its own temporary folder in the constructor and puts the old value back in
 * Dispose. Start loads this test assembly's file again into a new collectible AssemblyLoadContext,
 * so Appearance's static fields start over and read the file from that folder. Get and Set reach
 * those fields by reflection, since a type from another load context is not the same type as
 * Appearance here.
 */
using System.Reflection;
using System.Runtime.Loader;
using System.Text.Json.Nodes;

namespace Vellenor.Tests;

/// Appearance reads its file once, when the program starts; each start here is a fresh load of the
/// program's code, with its settings folder in a temporary place.
public class AppearanceTests : IDisposable
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets its own empty folder.
    /// </summary>
    readonly string home = Directory.CreateTempSubdirectory().FullName;
    /// <summary>
    /// Null when the variable was unset; setting it back to null in Dispose removes it again.
    /// </summary>
    readonly string? before = Environment.GetEnvironmentVariable("XDG_DATA_HOME");

    public AppearanceTests() => Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", before);
        // Recursive, so the vellenor folder and appearance.json written by Save or by the theory
        // go too.
        Directory.Delete(home, true);
    }

    static Type Start()
    {
        var context = new AssemblyLoadContext(null, isCollectible: true);
        return context.LoadFromAssemblyPath(typeof(AppearanceTests).Assembly.Location).GetType("Vellenor.Appearance")!;
    }

    /// <summary>
    /// Both need a public static field; the ! turns a renamed or non-public field into a
    /// NullReferenceException.
    /// </summary>
    static object? Get(Type t, string name) => t.GetField(name, BindingFlags.Public | BindingFlags.Static)!.GetValue(null);
    static void Set(Type t, string name, object value) => t.GetField(name, BindingFlags.Public | BindingFlags.Static)!.SetValue(null, value);

    [Fact]
    public void What_Save_writes_is_what_the_next_start_reads()
    {
        var first = Start();
        Set(first, "Compact", true);
        Set(first, "TextSize", 1.25);
        Set(first, "AfterArchive", "list");
        Set(first, "CalendarSpan", "month");
        Set(first, "Conversations", false);
        // Static method, so no target and no arguments; this writes the file the next Start reads.
        first.GetMethod("Save")!.Invoke(null, null);

        var next = Start();
        Assert.Equal(true, Get(next, "Compact"));
        Assert.Equal(1.25, Get(next, "TextSize"));
        Assert.Equal("list", Get(next, "AfterArchive"));
        Assert.Equal("month", Get(next, "CalendarSpan"));
        Assert.Equal(false, Get(next, "Conversations"));
    }

    /// <summary>
    /// Covers no file, text that is not JSON, a JSON null, and values the code does not accept (an
    /// unknown span or action, a zero text size, a negative width).
    /// </summary>
    [Theory]
    [InlineData(null)]
    [InlineData("{not json")]
    [InlineData("null")]
    [InlineData("""{"calendarSpan":"fortnight","afterArchive":"up","textSize":0,"addinWidth":-5}""")]
    public void A_missing_damaged_or_unknown_file_gives_the_defaults(string? text)
    {
        // Null means no file is written at all.
        if (text != null)
        {
            Directory.CreateDirectory(Path.Combine(home, "vellenor"));
            File.WriteAllText(Path.Combine(home, "vellenor", "appearance.json"), text);
        }
        var t = Start();
        Assert.Equal(false, Get(t, "Compact"));
        Assert.Equal(1.0, Get(t, "TextSize"));
        Assert.Equal("older", Get(t, "AfterArchive"));
        Assert.Equal("week", Get(t, "CalendarSpan"));
        Assert.Equal(true, Get(t, "Conversations"));
        Assert.Equal(380.0, Get(t, "AddinWidth"));
    }
}

public class AddinComposeTests
{
    [Fact]
    public void Addresses_gives_names_and_bare_mailboxes_and_drops_empty_entries()
    {
        // Five entries between the commas: the empty one and "<>" are dropped, and a bare address
        // becomes its own display name.
        var a = AddinCompose.Addresses("\"Team\" <team@x.org>, , bob@y.org,<>, <solo@z.org>");
        Assert.Equal(
            """[{"displayName":"Team","emailAddress":"team@x.org"},{"displayName":"bob@y.org","emailAddress":"bob@y.org"},{"displayName":"solo@z.org","emailAddress":"solo@z.org"}]""",
            a.ToJsonString());
    }

    [Fact]
    public void A_comma_inside_a_quoted_name_does_not_split_the_entry()
    {
        var a = AddinCompose.Addresses("\"Doe, Jane\" <jane@x.org>, bob@y.org");
        Assert.Equal(
            """[{"displayName":"Doe, Jane","emailAddress":"jane@x.org"},{"displayName":"bob@y.org","emailAddress":"bob@y.org"}]""",
            a.ToJsonString());
    }
}
