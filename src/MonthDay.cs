/*
 * Holds a month and day pair as 64-bit numbers with no range checks.
 */
#nullable disable

using System.Text.Json.Serialization;

namespace Vellenor;
public sealed class MonthDay
{
    [JsonPropertyName("month")] public long Month { get; set; }
    [JsonPropertyName("day")] public long Day { get; set; }
}
