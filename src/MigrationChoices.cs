/*
 * Groups the account, folder, group and calendar lists with stub and other-contact counts and an
 * incomplete string into one JSON object. Every list starts empty, so a new or deserialized
 * instance can be enumerated without null checks, whether a list key is missing or null.
 */
#nullable disable

using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Vellenor;
public sealed class MigrationChoices
{
    /// <summary>
    /// Each list uses LantarioNullAsEmpty so a JSON null arrives as an empty list, never as null.
    /// </summary>
    [JsonPropertyName("accounts")] [JsonConverter(typeof(LantarioNullAsEmpty<List<MigrationAccount>>))] public List<MigrationAccount> Accounts { get; set; } = new List<MigrationAccount>();
    [JsonPropertyName("folders")] [JsonConverter(typeof(LantarioNullAsEmpty<List<MigrationFolder>>))] public List<MigrationFolder> Folders { get; set; } = new List<MigrationFolder>();
    [JsonPropertyName("groups")] [JsonConverter(typeof(LantarioNullAsEmpty<List<MigrationGroup>>))] public List<MigrationGroup> Groups { get; set; } = new List<MigrationGroup>();
    [JsonPropertyName("calendars")] [JsonConverter(typeof(LantarioNullAsEmpty<List<MigrationCalendar>>))] public List<MigrationCalendar> Calendars { get; set; } = new List<MigrationCalendar>();
    /// <summary>
    /// Stubs and OtherContacts are plain 64-bit counts that default to zero, while Incomplete
    /// defaults to empty rather than null.
    /// </summary>
    [JsonPropertyName("stubs")] public long Stubs { get; set; }
    [JsonPropertyName("otherContacts")] public long OtherContacts { get; set; }
    [JsonPropertyName("incomplete")] public string Incomplete { get; set; } = "";
}
