/*
 * Pairs a found count with a more flag in one JSON object.
 */
#nullable disable

using System.Text.Json.Serialization;

namespace Vellenor;
public sealed class MoreFound
{
    [JsonPropertyName("found")] public long Found { get; set; }
    [JsonPropertyName("more")] public bool More { get; set; }
}
