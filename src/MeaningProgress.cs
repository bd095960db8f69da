/*
 * Carries an on flag with done and all counts; no relation between the two counts is enforced
 * here.
 */
#nullable disable

using System.Text.Json.Serialization;

namespace Vellenor;
public sealed class MeaningProgress
{
    [JsonPropertyName("on")] public bool On { get; set; }
    [JsonPropertyName("done")] public long Done { get; set; }
    [JsonPropertyName("all")] public long All { get; set; }
}
