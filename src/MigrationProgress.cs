/*
 * Holds one set of migration counters for a single kind; MigrationStatus keeps three instances,
 * for mail, contacts and events.
 */
#nullable disable

using System.Text.Json.Serialization;

namespace Vellenor;
public sealed class MigrationProgress
{
    /// <summary>
    /// All counters are independent 64-bit values starting at zero, and nothing here keeps Done
    /// within Total or makes the others add up.
    /// </summary>
    [JsonPropertyName("removed")] public long Removed { get; set; }
    [JsonPropertyName("updated")] public long Updated { get; set; }
    [JsonPropertyName("done")] public long Done { get; set; }
    [JsonPropertyName("total")] public long Total { get; set; }
    [JsonPropertyName("skipped")] public long Skipped { get; set; }
    [JsonPropertyName("failed")] public long Failed { get; set; }
    [JsonPropertyName("deleted")] public long Deleted { get; set; }
    [JsonPropertyName("kept")] public long Kept { get; set; }
    [JsonPropertyName("same")] public long Same { get; set; }
    [JsonPropertyName("waiting")] public long Waiting { get; set; }
    [JsonPropertyName("handled")] public long Handled { get; set; }
}
