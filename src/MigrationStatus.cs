/*
 * Snapshots one migration run as a single JSON object: its id, kinds, source and target, state and
 * phase, separate MigrationProgress counters for mail, contacts and events, timing, rate and
 * failures. Every nested object and list starts non-null, and the timestamps stay as ISO 8601 text
 * instead of parsed dates.
 */
#nullable disable

using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Vellenor;
public sealed class MigrationStatus
{
    [JsonPropertyName("id")] public string Id { get; set; } = "";
    /// <summary>
    /// Null becomes an empty list through LantarioNullAsEmpty.
    /// </summary>
    [JsonPropertyName("kinds")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Kinds { get; set; } = new List<string>();
    [JsonPropertyName("both")] public bool Both { get; set; }
    [JsonPropertyName("keep")] public bool Keep { get; set; }
    [JsonPropertyName("state")] public string State { get; set; } = "";
    [JsonPropertyName("from")] public string From { get; set; } = "";
    [JsonPropertyName("to")] public string To { get; set; } = "";
    [JsonPropertyName("phase")] public string Phase { get; set; } = "";
    /// <summary>
    /// Each kind has its own MigrationProgress so the counters for mail, contacts and events stay
    /// apart, and all three exist before any work is counted.
    /// </summary>
    [JsonPropertyName("mail")] public MigrationProgress Mail { get; set; } = new MigrationProgress();
    [JsonPropertyName("contacts")] public MigrationProgress Contacts { get; set; } = new MigrationProgress();
    [JsonPropertyName("events")] public MigrationProgress Events { get; set; } = new MigrationProgress();
    [JsonPropertyName("timeLeft")] public string TimeLeft { get; set; } = "";
    [JsonPropertyName("rate")] public double Rate { get; set; }
    /// <summary>
    /// ResumeAt, Started and Finished default to year one at midnight UTC, so an unset time still
    /// serializes as a parseable timestamp.
    /// </summary>
    [JsonPropertyName("resumeAt")] public string ResumeAt { get; set; } = "0001-01-01T00:00:00Z";
    [JsonPropertyName("error")] public string Error { get; set; } = "";
    [JsonPropertyName("started")] public string Started { get; set; } = "0001-01-01T00:00:00Z";
    [JsonPropertyName("finished")] public string Finished { get; set; } = "0001-01-01T00:00:00Z";
    [JsonPropertyName("contactsSaved")] public string ContactsSaved { get; set; } = "";
    [JsonPropertyName("calendarsSaved")] public string CalendarsSaved { get; set; } = "";
    [JsonPropertyName("calendarsMade")] public long CalendarsMade { get; set; }
    /// <summary>
    /// Failures, like Kinds, turns a JSON null into an empty list.
    /// </summary>
    [JsonPropertyName("failures")] [JsonConverter(typeof(LantarioNullAsEmpty<List<MigrationFailure>>))] public List<MigrationFailure> Failures { get; set; } = new List<MigrationFailure>();
    [JsonPropertyName("line")] public string Line { get; set; } = "";
}
