/*
 * Wraps a single merged count as a JSON object under key merged.
 */
#nullable disable

using System.Text.Json.Serialization;

namespace Vellenor;
public sealed class MergedIdentical
{
    [JsonPropertyName("merged")] public long Merged { get; set; }
}
