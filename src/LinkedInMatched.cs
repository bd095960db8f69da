/*
 * Wraps an export with its matches; a JSON null for matches arrives as an empty list, and Export
 * starts non-null.
 */
#nullable disable

using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Vellenor;
public sealed class LinkedInMatched
{
    [JsonPropertyName("export")] public LinkedInExport Export { get; set; } = new LinkedInExport();
    [JsonPropertyName("matches")] [JsonConverter(typeof(LantarioNullAsEmpty<List<LinkedInMatch>>))] public List<LinkedInMatch> Matches { get; set; } = new List<LinkedInMatch>();
}
