/*
 * Defines JSON shapes about people: a configuration of thresholds, lists and rules, a result with
 * counts and per-account progress, and a standalone progress record. None of the three references
 * another.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Vellenor;

/// <summary>
/// MinSent, MinReceived and MinLikely are longs that default to 0. Automatic has no initializer, so
/// when "automatic" is absent it keeps the default value of AutoAdd.
/// </summary>
public sealed class PeopleConfig {
    [JsonPropertyName("account")] public string Account { get; set; } = "";
    [JsonPropertyName("byDomain")] public bool ByDomain { get; set; }
    [JsonPropertyName("minSent")] public long MinSent { get; set; }
    [JsonPropertyName("minReceived")] public long MinReceived { get; set; }
    [JsonPropertyName("wroteBack")] public bool WroteBack { get; set; }
    [JsonPropertyName("minLikely")] public long MinLikely { get; set; }
    [JsonPropertyName("noLinkedInURLs")] public bool NoLinkedInURLs { get; set; }
    [JsonPropertyName("automatic")] public AutoAdd Automatic { get; set; }
    [JsonPropertyName("lists")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Lists { get; set; } = new();
    /// <summary>
    /// Since is a plain string that defaults to "", unlike Ran in PeopleProgress, which starts as a
    /// parseable timestamp.
    /// </summary>
    [JsonPropertyName("since")] public string Since { get; set; } = "";
    [JsonPropertyName("rules")] [JsonConverter(typeof(LantarioNullAsEmpty<List<AddRule>>))] public List<AddRule> Rules { get; set; } = new();
}

/// <summary>
/// Total, All and New are separate counters with no relation enforced here. People and Progress
/// start empty when their keys are absent.
/// </summary>
public sealed class PeopleFound {
    [JsonPropertyName("total")] public long Total { get; set; }
    [JsonPropertyName("all")] public long All { get; set; }
    [JsonPropertyName("new")] public long New { get; set; }
    [JsonPropertyName("people")] [JsonConverter(typeof(LantarioNullAsEmpty<List<FoundPerson>>))] public List<FoundPerson> People { get; set; } = new();
    [JsonPropertyName("progress")] [JsonConverter(typeof(LantarioNullAsEmpty<List<AccountPeopleProgress>>))] public List<AccountPeopleProgress> Progress { get; set; } = new();
}

public sealed class PeopleProgress {
    [JsonPropertyName("left")] public long Left { get; set; }
    [JsonPropertyName("found")] public long Found { get; set; }
    [JsonPropertyName("reading")] public string Reading { get; set; } = "";
    /// <summary>
    /// Ran defaults to the DateTime.MinValue text in UTC, so a record that was never run still
    /// holds a timestamp that parses.
    /// </summary>
    [JsonPropertyName("ran")] public string Ran { get; set; } = "0001-01-01T00:00:00Z";
}
