/*
 * Holds 64-bit tallies for a migration preview alongside three text fields, each mapped to a
 * camelCase JSON key.
 */
#nullable disable

using System.Text.Json.Serialization;

namespace Vellenor;
public sealed class MigrationPreview
{
    [JsonPropertyName("messages")] public long Messages { get; set; }
    [JsonPropertyName("copies")] public long Copies { get; set; }
    [JsonPropertyName("done")] public long Done { get; set; }
    [JsonPropertyName("bytes")] public long Bytes { get; set; }
    [JsonPropertyName("stubs")] public long Stubs { get; set; }
    [JsonPropertyName("contacts")] public long Contacts { get; set; }
    [JsonPropertyName("events")] public long Events { get; set; }
    [JsonPropertyName("starred")] public long Starred { get; set; }
    /// <summary>
    /// TimeLeft, Note and StarredNote are preformatted text rather than numbers, and start empty so
    /// serialization writes empty strings instead of null.
    /// </summary>
    [JsonPropertyName("timeLeft")] public string TimeLeft { get; set; } = "";
    [JsonPropertyName("note")] public string Note { get; set; } = "";
    [JsonPropertyName("starredNote")] public string StarredNote { get; set; } = "";
}
