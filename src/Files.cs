namespace Vellenor;

using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>One attachment as a tile in the Files view; Account, Message and Index say which one it is.</summary>
public sealed class FileRow
{
    [JsonPropertyName("account")]
    public string Account { get; set; } = "";

    /// <summary>The id of the message it came with.</summary>
    [JsonPropertyName("message")]
    public string Message { get; set; } = "";

    /// <summary>Its place among the message's attachments.</summary>
    [JsonPropertyName("index")]
    public long Index { get; set; }

    [JsonPropertyName("thread")]
    public string Thread { get; set; } = "";

    [JsonPropertyName("subject")]
    public string Subject { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    /// <summary>The MIME type.</summary>
    [JsonPropertyName("type")]
    public string Type { get; set; } = "";

    [JsonPropertyName("size")]
    public long Size { get; set; }

    /// <summary>When the message came, in milliseconds since 1970 UTC.</summary>
    [JsonPropertyName("date")]
    public long Date { get; set; }

    /// <summary>The sender's display name; may be empty.</summary>
    [JsonPropertyName("sender")]
    public string Sender { get; set; } = "";

    /// <summary>The sender's address, by which the person is looked up.</summary>
    [JsonPropertyName("from")]
    public string From { get; set; } = "";
}

/// <summary>
/// Where a page of files ends. The front end never reads it, only hands it back for the next
/// page, so every key is kept as it came rather than named here.
/// </summary>
public sealed class FilesCursor
{
    [JsonExtensionData]
    public Dictionary<string, JsonElement> Keys { get; set; } = new Dictionary<string, JsonElement>();
}

public sealed class FilesPageRequest
{
    [JsonPropertyName("emails")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Emails { get; set; } = new List<string>();

    /// <summary>One of FilesTab.Kinds' tags; empty for every kind.</summary>
    [JsonPropertyName("kind")]
    public string Kind { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("from")]
    public string From { get; set; } = "";

    [JsonPropertyName("limit")]
    public long Limit { get; set; }

    /// <summary>The previous page's Next; null for the first page.</summary>
    [JsonPropertyName("after")]
    public FilesCursor? After { get; set; }
}

/// <summary>Nothing sends this (the Files view pages with FilesPageRequest).</summary>
public sealed class FilesRequest
{
}

/// <summary>A file whose thumbnail is wanted, named as a FileRow names it.</summary>
public sealed class FileRef
{
    [JsonPropertyName("account")]
    public string Account { get; set; } = "";

    [JsonPropertyName("message")]
    public string Message { get; set; } = "";

    [JsonPropertyName("index")]
    public long Index { get; set; }
}

/// <summary>One file's thumbnail, named as its FileRow so it finds its tile.</summary>
public sealed class FileThumb
{
    [JsonPropertyName("account")]
    public string Account { get; set; } = "";

    [JsonPropertyName("message")]
    public string Message { get; set; } = "";

    [JsonPropertyName("index")]
    public long Index { get; set; }

    /// <summary>The image as Thumbnail.Thumb carries it; empty when the file has none.</summary>
    [JsonPropertyName("thumb")]
    public string Thumb { get; set; } = "";
}

public sealed class FileThumbnailRequest
{
    [JsonPropertyName("account")]
    public string Account { get; set; } = "";

    [JsonPropertyName("message")]
    public string Message { get; set; } = "";

    [JsonPropertyName("index")]
    public long Index { get; set; }
}
