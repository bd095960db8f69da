using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Vellenor;

// One message, ready to draw. It knows how to name who it is from and answers the questions
// a row of the list asks: which marks, which words in the tooltip.
// INotifyPropertyChanged lets a row repaint itself in place when a message is marked read.
public sealed class MessageItem : INotifyPropertyChanged
{
    /// <summary>
    /// Name the sender and the account, count the thread, and measure the row to what is drawn.
    /// </summary>
    public MessageItem(Row row, Mailbox box, bool shared, Func<Row, List<string>> tags)
    {
        // Key and Avatar are set only here; Update leaves them as they were first made.
        Row = row;
        Key = KeyOf(row);
        Avatar = Avatars.For(row.From, new[] { row.Account });
        Update(row, box, shared, tags);
    }

    // The row we are drawing. Mutable: a thread's head is its newest message, so when a newer
    // message for the same thread arrives the same item is told about it and repaints.
    public Row Row { get; private set; }

    public string Key { get; }

    public string Who { get; private set; } = "";

    public bool HasCount { get; private set; }

    public string CountText { get; private set; } = "";

    public string Subject { get; private set; } = "";

    public string Snippet { get; private set; } = "";

    public bool ShowSnippet { get; private set; }

    public string Day { get; private set; } = "";

    public bool Unread { get; private set; }

    public bool Starred { get; private set; }

    public bool HasAttachments { get; private set; }

    // The account the message is in.
    public string Account => Row.Account;

    public List<string> Tags { get; private set; } = [];

    public bool Shared { get; private set; }

    public bool ShowTags => Tags.Count > 0 || Shared;

    public string Group => Row.Group;

    public bool CanArchive { get; private set; }

    public bool CanTrash { get; private set; }

    public double AvatarSize { get; private set; } = 34;

    public Thickness Padding { get; private set; }

    public Thickness DotMargin { get; private set; }

    public AvatarInfo Avatar { get; private set; }

    // The tooltip text, which doubles as the row's accessible name.
    public string Words { get; private set; } = "";

    // The read mark is a glyph.
    public string ReadGlyph => Unread ? "\uE8C3" : Glyph.Mail;

    public string ReadWords => Unread ? "Mark as Read" : "Mark as Unread";

    public string StarGlyph => Starred ? Glyph.Star : "\uE734";

    public string StarWords => Starred ? "Unstar" : "Star";

    // What a listener is told when this row's content changes (see Update).
    public event PropertyChangedEventHandler? PropertyChanged;

    // What Row was when the current shape was drawn — Update's one word for "nothing changed
    // that would draw differently", so an update that did not touch anything shown costs nothing.
    private string shown = "";

    /// <summary>
    /// The key a row is matched up on — account and message id, because ids alone repeat.
    /// </summary>
    public static string KeyOf(Row r)
    {
        // Account "a@x" and id "42" give "a@x/42".
        return r.Account + "/" + r.Id;
    }

    /// <summary>
    /// Take on a message's new state — updated, marked read — and tell the row to repaint,
    /// but only when what the row draws actually changed.
    /// </summary>
    public void Update(Row row, Mailbox box, bool shared, Func<Row, List<string>> tags)
    {
        Row = row;
        bool compact = Appearance.Compact;
        Unread = row.Unread;
        Starred = row.Starred;
        HasAttachments = row.Attachments > 0;
        string name = row.Sender.Length > 0 ? row.Sender : row.From;
        HasCount = row.Count > 1;
        // The senders list replaces the single name only for a thread of two or more messages that
        // has one.
        Who = HasCount && row.Senders.Length > 0 ? row.Senders : name;
        // N0 adds group separators in the current culture, so 1234 reads "1,234" in English.
        CountText = row.Count.ToString("N0");
        Subject = Format.Subject(row.Subject);
        Snippet = row.Snippet;
        ShowSnippet = !compact && Snippet.Length > 0;
        // Times are shown in the machine's zone.
        Day = row.Day.Length > 0 ? row.Day : Format.Local(row.Date).ToString("t");
        Tags = tags(row);
        Shared = shared;
        CanArchive = box.Actions.Contains("archive");
        CanTrash = box.Actions.Contains("trash");
        AvatarSize = compact ? 22 : 34;
        Padding = compact ? new Thickness(0, 1, 0, 1) : new Thickness(0, 5, 0, 5);
        DotMargin = new Thickness(0, compact ? 8 : 13, 0, 0);

        // The tooltip spells out what the row shows in symbols, and doubles as the row's
        // accessible name — a screen reader has nothing in the dot or the star.
        List<string> said = [];
        if (Unread) { said.Add("Unread."); }
        if (Starred) { said.Add("Starred."); }
        said.Add("From " + Who + (HasCount ? $", {row.Count} messages" : "") + ".");
        said.Add(Subject + ".");
        if (HasAttachments) { said.Add("With attachments."); }
        said.Add(Day + ".");
        if (Snippet.Length > 0) { said.Add(Snippet); }
        Words = string.Join(" ", said);

        // What the row draws, compared as one string, so a row that has not changed is
        // not repainted.
        string look = string.Join("\x01", Words, string.Join(",", Tags), Shared, CanArchive, CanTrash, compact);
        if (look == shown)
        {
            return;
        }

        shown = look;
        // An empty property name tells bindings that every property changed.
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(""));
    }

    /// <summary>
    /// Show an action's visible effect at once, without waiting for the next resync.
    /// </summary>
    public void Mark(string action)
    {
        switch (action)
        {
            case "read": Row.Unread = false; break;
            case "unread": Row.Unread = true; break;
            case "star": Row.Starred = true; break;
            case "unstar": Row.Starred = false; break;
            // An unknown action changes nothing and raises no event.
            default: return;
        }

        Unread = Row.Unread;
        Starred = Row.Starred;
        // Words and the compared string still hold the old marks, so clearing shown makes the next
        // Update repaint, even when it brings the same state.
        shown = "";
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(""));
    }
}
