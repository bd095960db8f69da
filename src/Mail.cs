namespace Vellenor;

using System.Collections.Generic;
using System.Text.Json.Serialization;

/// <summary>One line of a mail list: a message, or a thread shown by its newest message.</summary>
public sealed class Row
{
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("thread")]
        public string Thread { get; set; } = "";

        /// <summary>The ids of the thread's messages; the last is the one a reply answers.</summary>
        [JsonPropertyName("messages")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Messages { get; set; } = new List<string>();

        [JsonPropertyName("from")]
        public string From { get; set; } = "";

        [JsonPropertyName("sender")]
        public string Sender { get; set; } = "";

        /// <summary>The names of a thread's senders, said together, for a thread of two or more.</summary>
        [JsonPropertyName("senders")]
        public string Senders { get; set; } = "";

        [JsonPropertyName("subject")]
        public string Subject { get; set; } = "";

        [JsonPropertyName("snippet")]
        public string Snippet { get; set; } = "";

        /// <summary>Milliseconds since 1970.</summary>
        [JsonPropertyName("date")]
        public long Date { get; set; }

        /// <summary>The day or time as the worker says it; empty means the row shows Date itself.</summary>
        [JsonPropertyName("day")]
        public string Day { get; set; } = "";

        [JsonPropertyName("group")]
        public string Group { get; set; } = "";

        [JsonPropertyName("count")]
        public long Count { get; set; }

        [JsonPropertyName("attachments")]
        public long Attachments { get; set; }

        [JsonPropertyName("unread")]
        public bool Unread { get; set; }

        [JsonPropertyName("starred")]
        public bool Starred { get; set; }
}

/// <summary>One message, ready to be read.</summary>
public sealed class Reading
{
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        [JsonPropertyName("thread")]
        public string Thread { get; set; } = "";

        [JsonPropertyName("from")]
        public string From { get; set; } = "";

        [JsonPropertyName("to")]
        public string To { get; set; } = "";

        [JsonPropertyName("cc")]
        public string Cc { get; set; } = "";

        [JsonPropertyName("subject")]
        public string Subject { get; set; } = "";

        /// <summary>Milliseconds since 1970.</summary>
        [JsonPropertyName("date")]
        public long Date { get; set; }

        [JsonPropertyName("text")]
        public string Text { get; set; } = "";

        [JsonPropertyName("html")]
        public string Html { get; set; } = "";

        /// <summary>The HTML prepared for showing; when empty, Html is shown.</summary>
        [JsonPropertyName("page")]
        public string Page { get; set; } = "";

        /// <summary>The image rule for the sender: "show", "ask" or empty for "ask".</summary>
        [JsonPropertyName("images")]
        public string Images { get; set; } = "";

        /// <summary>Whether the message has pictures from the web.</summary>
        [JsonPropertyName("remote")]
        public bool Remote { get; set; }

        /// <summary>Purged from the server; this copy is kept here.</summary>
        [JsonPropertyName("deleted")]
        public bool Deleted { get; set; }

        [JsonPropertyName("labels")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Labels { get; set; } = new List<string>();

        [JsonPropertyName("check")]
        public SenderCheck Check { get; set; } = new SenderCheck();

        [JsonPropertyName("attachmentList")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Attachment>>))]
        public List<Attachment> AttachmentList { get; set; } = new List<Attachment>();
}

/// <summary>One file a message carries.</summary>
public sealed class Attachment
{
        /// <summary>Its place in the message: the worker fetches it by this.</summary>
        [JsonPropertyName("index")]
        public long Index { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        /// <summary>The MIME type.</summary>
        [JsonPropertyName("type")]
        public string Type { get; set; } = "";

        [JsonPropertyName("size")]
        public long Size { get; set; }

        /// <summary>Shown in the HTML, so listed only when there is no HTML.</summary>
        [JsonPropertyName("inline")]
        public bool Inline { get; set; }
}

/// <summary>A whole thread.</summary>
public sealed class Conversation
{
}

/// <summary>A message ready to be written: a reply, a forward, a draft to go on with or a new one.</summary>
public sealed class Answer
{
        [JsonPropertyName("from")]
        public string From { get; set; } = "";

        [JsonPropertyName("to")]
        public string To { get; set; } = "";

        [JsonPropertyName("cc")]
        public string Cc { get; set; } = "";

        [JsonPropertyName("bcc")]
        public string Bcc { get; set; } = "";

        [JsonPropertyName("subject")]
        public string Subject { get; set; } = "";

        [JsonPropertyName("text")]
        public string Text { get; set; } = "";

        [JsonPropertyName("html")]
        public string Html { get; set; } = "";

        /// <summary>The paths of the attached files.</summary>
        [JsonPropertyName("files")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Files { get; set; } = new List<string>();

        /// <summary>The name a file is shown and sent with, by its path, where the path does not say it.</summary>
        [JsonPropertyName("names")]
        [JsonConverter(typeof(LantarioNullAsEmpty<Dictionary<string,string>>))]
        public Dictionary<string,string> Names { get; set; } = new Dictionary<string,string>();

        [JsonPropertyName("inReplyTo")]
        public string InReplyTo { get; set; } = "";

        [JsonPropertyName("references")]
        public string References { get; set; } = "";

        [JsonPropertyName("thread")]
        public string Thread { get; set; } = "";

        /// <summary>Empty until the draft is saved.</summary>
        [JsonPropertyName("draftId")]
        public string DraftId { get; set; } = "";
}

/// <summary>A mailto link, spelled out. Its keys are Answer's, so it is recast into one to write.</summary>
public sealed class Mailto
{
        [JsonPropertyName("to")]
        public string To { get; set; } = "";

        [JsonPropertyName("cc")]
        public string Cc { get; set; } = "";

        [JsonPropertyName("bcc")]
        public string Bcc { get; set; } = "";

        [JsonPropertyName("subject")]
        public string Subject { get; set; } = "";

        [JsonPropertyName("text")]
        public string Text { get; set; } = "";
}

/// <summary>One message an action is on.</summary>
public sealed class MessageRef
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        [JsonPropertyName("thread")]
        public string Thread { get; set; } = "";
}

/// <summary>A message kept under a name, to start others from.</summary>
public sealed class Template
{
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";
}
