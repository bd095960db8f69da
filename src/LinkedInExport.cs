#nullable disable

using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Vellenor;
/// <summary>
/// Snapshot of a professional-network export as the background service reports it. JSON names are
/// the wire contract and must match the service exactly.
/// </summary>
public sealed class LinkedInExport
{
    [JsonPropertyName("path")] public string Path { get; set; } = "";
    [JsonPropertyName("profile")] public LinkedInProfile Profile { get; set; }
    /// <summary>
    /// A JSON null here deserializes to an empty list through LantarioNullAsEmpty, so callers can
    /// iterate without null checks.
    /// </summary>
    [JsonPropertyName("connections")] [JsonConverter(typeof(LantarioNullAsEmpty<List<LinkedInConnection>>))] public List<LinkedInConnection> Connections { get; set; } = new List<LinkedInConnection>();
    [JsonPropertyName("partial")] public bool Partial { get; set; }
    [JsonPropertyName("withEmails")] public long WithEmails { get; set; }
    /// <summary>
    /// Defaults to the zero timestamp text, which stands for "not set" rather than a real export
    /// time.
    /// </summary>
    [JsonPropertyName("exported")] public string Exported { get; set; } = "0001-01-01T00:00:00Z";
}
