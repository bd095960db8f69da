namespace Vellenor;

using System.Collections.Generic;
using System.Text.Json.Serialization;

/// <summary>The messages of one sender, folder or year, and the space they take.</summary>
public sealed class SizeGroup
{
        [JsonPropertyName("key")]
        public string Key { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("count")]
        public long Count { get; set; }

        [JsonPropertyName("bytes")]
        public long Bytes { get; set; }
}

/// <summary>One of the messages that take the most space.</summary>
public sealed class LargeMessage
{
        [JsonPropertyName("subject")]
        public string Subject { get; set; } = "";

        [JsonPropertyName("sender")]
        public string Sender { get; set; } = "";

        [JsonPropertyName("date")]
        public long Date { get; set; }

        [JsonPropertyName("size")]
        public long Size { get; set; }
}

/// <summary>A mailing list the mail comes from.</summary>
public sealed class Subscription
{
        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("address")]
        public string Address { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("line")]
        public string Line { get; set; } = "";

        /// <summary>The id of the latest message, which the unsubscribe is asked from.</summary>
        [JsonPropertyName("latest")]
        public string Latest { get; set; } = "";

        /// <summary>When it was left, in milliseconds since 1970; zero while still on it.</summary>
        [JsonPropertyName("unsubscribed")]
        public long Unsubscribed { get; set; }
}

public sealed class Unsubscribed
{
        /// <summary>Empty when the list asks for a message instead of a link.</summary>
        [JsonPropertyName("url")]
        public string Url { get; set; } = "";

        [JsonPropertyName("words")]
        public string Words { get; set; } = "";
}

public sealed class RuleRun
{
        [JsonPropertyName("count")]
        public long Count { get; set; }

        [JsonPropertyName("words")]
        public string Words { get; set; } = "";
}

public sealed class CleanedUp
{
        [JsonPropertyName("count")]
        public long Count { get; set; }
}

public sealed class Undone
{
}

public sealed class OutboxItem
{
}

public sealed class SpotlightItem
{
}

public sealed class MeaningItem
{
}

/// <summary>The message an add-in reads, in Office.js's shape: the same keys the compose window gives a message being written (Compose.AddinComposeOf).</summary>
public sealed class AddinItem
{
        [JsonPropertyName("itemId")]
        public string ItemId { get; set; } = "";

        [JsonPropertyName("itemType")]
        public string ItemType { get; set; } = "";

        [JsonPropertyName("subject")]
        public string Subject { get; set; } = "";

        [JsonPropertyName("from")]
        public AddinAddress From { get; set; } = new AddinAddress();

        [JsonPropertyName("to")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<AddinAddress>>))]
        public List<AddinAddress> To { get; set; } = new List<AddinAddress>();

        [JsonPropertyName("cc")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<AddinAddress>>))]
        public List<AddinAddress> Cc { get; set; } = new List<AddinAddress>();

        [JsonPropertyName("bcc")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<AddinAddress>>))]
        public List<AddinAddress> Bcc { get; set; } = new List<AddinAddress>();

        /// <summary>The text, without markup.</summary>
        [JsonPropertyName("body")]
        public string Body { get; set; } = "";

        [JsonPropertyName("bodyHtml")]
        public string BodyHtml { get; set; } = "";

        [JsonPropertyName("conversationId")]
        public string ConversationId { get; set; } = "";

        [JsonPropertyName("attachments")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<AddinAttachment>>))]
        public List<AddinAttachment> Attachments { get; set; } = new List<AddinAttachment>();

        /// <summary>The account the message is read in.</summary>
        [JsonPropertyName("user")]
        public AddinAddress User { get; set; } = new AddinAddress();
}

/// <summary>One attachment of an AddinItem, as Office.js lists it.</summary>
public sealed class AddinAttachment
{
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("contentType")]
        public string ContentType { get; set; } = "";

        [JsonPropertyName("attachmentType")]
        public string AttachmentType { get; set; } = "";

        [JsonPropertyName("size")]
        public long Size { get; set; }

        [JsonPropertyName("isInline")]
        public bool IsInline { get; set; }
}

public sealed class AttachmentContent
{
        [JsonPropertyName("format")]
        public string Format { get; set; } = "";

        [JsonPropertyName("content")]
        public string Content { get; set; } = "";
}
