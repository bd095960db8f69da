using System.Collections.Generic;
using System.Text.Json.Serialization;
namespace Vellenor
{
    // The rows a list or search command comes back with, and how many there are in
    // all - there may be more than the limit said to send here at once.
    public sealed class Results
    {
        /// <summary>
        /// Counts every match, not just these rows; Rows.Count can be smaller when a limit applied,
        /// so page on Total.
        /// </summary>
        [JsonPropertyName("total")]
        public long Total { get; set; }

        /// <summary>
        /// A null or missing list reads as empty, so zero rows with a nonzero Total means a later
        /// page, not an error.
        /// </summary>
        [JsonPropertyName("rows")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Row>>))]
        public List<Row> Rows { get; set; } = new List<Row>();
    }

    // The mailboxes, folders, labels, and saved searches right now.
    public sealed class Sidebar
    {
        [JsonPropertyName("mailboxes")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Mailbox>>))]
        public List<Mailbox> Mailboxes { get; set; } = new List<Mailbox>();

        [JsonPropertyName("folders")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Folder>>))]
        public List<Folder> Folders { get; set; } = new List<Folder>();

        [JsonPropertyName("labels")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<LabelCount>>))]
        public List<LabelCount> Labels { get; set; } = new List<LabelCount>();

        /// <summary>
        /// Saved searches come as Mailbox shapes, so the same row code can show both.
        /// </summary>
        [JsonPropertyName("searches")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Mailbox>>))]
        public List<Mailbox> Searches { get; set; } = new List<Mailbox>();
    }

    // Where a file was saved.
    public sealed class SavedFile
    {
        [JsonPropertyName("path")]
        public string Path { get; set; } = "";
    }

    // A filter rule: what it matches and what it does with matching mail.
    public sealed class Rule
    {
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("from")]
        public string From { get; set; } = "";

        [JsonPropertyName("to")]
        public string To { get; set; } = "";

        [JsonPropertyName("subject")]
        public string Subject { get; set; } = "";

        /// <summary>
        /// Every flag defaults to false when absent, so a reply that leaves one out turns that
        /// action off.
        /// </summary>
        [JsonPropertyName("hasFiles")]
        public bool HasFiles { get; set; }

        [JsonPropertyName("archive")]
        public bool Archive { get; set; }

        [JsonPropertyName("trash")]
        public bool Trash { get; set; }

        [JsonPropertyName("markRead")]
        public bool MarkRead { get; set; }

        [JsonPropertyName("star")]
        public bool Star { get; set; }

        /// <summary>
        /// An empty string means no move; it is never null unless the JSON sends null.
        /// </summary>
        [JsonPropertyName("moveTo")]
        public string MoveTo { get; set; } = "";

        /// <summary>
        /// Reads as false when missing, so a rule is on unless the reply says otherwise.
        /// </summary>
        [JsonPropertyName("off")]
        public bool Off { get; set; }
    }

    // What a send with the undo window gives back: the operation's id for canceling
    // it, when the undo is up to, and where the message is.
    public sealed class Sent
    {
        /// <summary>
        /// This id is what a cancel needs while the undo window is still open.
        /// </summary>
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        [JsonPropertyName("queued")]
        public string Queued { get; set; } = "";

        /// <summary>
        /// Kept as the string the reply sent; parse it before comparing with the clock.
        /// </summary>
        [JsonPropertyName("undoUntil")]
        public string UndoUntil { get; set; } = "";

        [JsonPropertyName("outbox")]
        public string Outbox { get; set; } = "";
    }

    // A recovery key for a passphrase.
    public sealed class RecoveryKey
    {
        [JsonPropertyName("recovery")]
        public string Recovery { get; set; } = "";
    }

    // Where a message was checked for who sent it - SPF, DKIM, and DMARC - with a
    // verdict, words saying what that looks like, and a warning saying why.
    public sealed class SenderCheck
    {
        [JsonPropertyName("spf")]
        public string Spf { get; set; } = "";

        [JsonPropertyName("dkim")]
        public string Dkim { get; set; } = "";

        [JsonPropertyName("dmarc")]
        public string Dmarc { get; set; } = "";

        [JsonPropertyName("verdict")]
        public string Verdict { get; set; } = "";

        [JsonPropertyName("words")]
        public string Words { get; set; } = "";

        [JsonPropertyName("warning")]
        public string Warning { get; set; } = "";
    }

    // What one script gave back.
    public sealed class Script
    {
        /// <summary>
        /// Read from the JSON key "script"; the property name differs so it does not clash with the
        /// class name.
        /// </summary>
        [JsonPropertyName("script")]
        public string ValueScript { get; set; } = "";
    }

    // A web sign in - the url to open for it.
    public sealed class SignInStarted
    {
        [JsonPropertyName("url")]
        public string Url { get; set; } = "";
    }
}
