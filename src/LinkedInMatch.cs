/*
 * Pairs one LinkedIn connection with a match record, mapping each property to a camelCase JSON key
 * through System.Text.Json attributes.
 */
#nullable disable

using System.Text.Json.Serialization;

namespace Vellenor;
public sealed class LinkedInMatch
{
    /// <summary>
    /// Connection and the strings start non-null, so a fresh instance serializes with an object and
    /// empty strings.
    /// </summary>
    [JsonPropertyName("connection")] public LinkedInConnection Connection { get; set; } = new LinkedInConnection();
    [JsonPropertyName("match")] public string Match { get; set; } = "";
    [JsonPropertyName("account")] public string Account { get; set; } = "";
    [JsonPropertyName("resourceName")] public string ResourceName { get; set; } = "";
    [JsonPropertyName("address")] public string Address { get; set; } = "";
    [JsonPropertyName("why")] public string Why { get; set; } = "";
    [JsonPropertyName("imported")] public bool Imported { get; set; }
    [JsonPropertyName("setAside")] public bool SetAside { get; set; }
}
