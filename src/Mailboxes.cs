namespace Vellenor;

using System.Collections.Generic;
using System.Text.Json.Serialization;

/// <summary>A place mail is listed from: a system mailbox, a folder, a label or a saved search.</summary>
public sealed class Mailbox
{
        [JsonPropertyName("key")]
        public string Key { get; set; } = "";

        [JsonPropertyName("kind")]
        public string Kind { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("search")]
        public string Search { get; set; } = "";

        /// <summary>What can be done to its mail here, such as "archive" and "trash".</summary>
        [JsonPropertyName("actions")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Actions { get; set; } = new List<string>();
}

/// <summary>A folder in the sidebar's tree.</summary>
public sealed class Folder
{
        /// <summary>Null for a node that only holds other folders.</summary>
        [JsonPropertyName("mailbox")]
        public Mailbox? Mailbox { get; set; }

        [JsonPropertyName("children")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Folder>>))]
        public List<Folder> Children { get; set; } = new List<Folder>();
}

public sealed class LabelCount
{
        [JsonPropertyName("mailbox")]
        public Mailbox Mailbox { get; set; } = new Mailbox();
}

public sealed class SavedSearch
{
}

public sealed class FolderCreated
{
}

/// <summary>A folder the command palette found.</summary>
public sealed class PaletteFolder
{
        /// <summary>Empty means all accounts.</summary>
        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("path")]
        public string Path { get; set; } = "";

        [JsonPropertyName("mailbox")]
        public Mailbox Mailbox { get; set; } = new Mailbox();
}

/// <summary>A message the command palette found.</summary>
public sealed class PaletteMessage
{
        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("subject")]
        public string Subject { get; set; } = "";

        [JsonPropertyName("sender")]
        public string Sender { get; set; } = "";

        [JsonPropertyName("day")]
        public string Day { get; set; } = "";

        [JsonPropertyName("mailbox")]
        public Mailbox Mailbox { get; set; } = new Mailbox();
}
