namespace Vellenor;

using System.Text.Json.Serialization;

/// <summary>One page the worker has rendered for a PDF save, for the front end to write.</summary>
public sealed class PDFPage
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("html")]
    public string Html { get; set; } = "";

    /// <summary>The PDF file to write.</summary>
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";

    [JsonPropertyName("paper")]
    public string Paper { get; set; } = "";

    /// <summary>Zero or below means the writer's 12.7.</summary>
    [JsonPropertyName("margin")]
    public double Margin { get; set; }

    /// <summary>Whether the page's pictures from the web may load.</summary>
    [JsonPropertyName("remote")]
    public bool Remote { get; set; }
}

/// <summary>A page that could not be written, told back to the worker.</summary>
public sealed class PDFFailure
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("error")]
    public string Error { get; set; } = "";
}

/// <summary>One choice of a kept save, said as a label and its value.</summary>
public sealed class PDFChoice
{
    [JsonPropertyName("label")]
    public string Label { get; set; } = "";

    [JsonPropertyName("value")]
    public string Value { get; set; } = "";
}

/// <summary>Nothing reads a plan's folders.</summary>
public sealed class PDFPlanFolder
{
}

/// <summary>Whether there is room on the disk for a save; Message says why not.</summary>
public sealed class Room
{
    [JsonPropertyName("ok")]
    public bool Ok { get; set; }

    [JsonPropertyName("message")]
    public string Message { get; set; } = "";
}

/// <summary>A past state of an account that can be exported.</summary>
public sealed class SnapshotInfo
{
    /// <summary>ISO 8601; shown as it is when it cannot be read.</summary>
    [JsonPropertyName("time")]
    public string Time { get; set; } = "";

    /// <summary>"backup", or where else it is kept.</summary>
    [JsonPropertyName("source")]
    public string Source { get; set; } = "";

    [JsonPropertyName("messages")]
    public long Messages { get; set; }

    [JsonPropertyName("deleted")]
    public long Deleted { get; set; }
}

public sealed class ExportSnapshotRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    [JsonPropertyName("source")]
    public string Source { get; set; } = "";

    /// <summary>The snapshot's Time, as it came.</summary>
    [JsonPropertyName("time")]
    public string Time { get; set; } = "";

    /// <summary>The folder to save into.</summary>
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";

    [JsonPropertyName("zipped")]
    public bool Zipped { get; set; }
}

/// <summary>One copy of a message kept more than once, as the storage window lists it.</summary>
public sealed class Copy
{
    [JsonPropertyName("subject")]
    public string Subject { get; set; } = "";

    [JsonPropertyName("sender")]
    public string Sender { get; set; } = "";

    /// <summary>Milliseconds since 1970 UTC.</summary>
    [JsonPropertyName("date")]
    public long Date { get; set; }
}

/// <summary>Nothing reads what an export says.</summary>
public sealed class Exported
{
}

/// <summary>Nothing sends this.</summary>
public sealed class ExportMboxRequest
{
}

/// <summary>Nothing sends this.</summary>
public sealed class ExportTakeoutRequest
{
}
