/*
 * Defines the JSON request bodies that name, for one account email, the contact or event to keep
 * and the others to merge into it. Others is read through a custom converter.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Vellenor;

public sealed class MergeContactsRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";
    [JsonPropertyName("keep")]
    public string Keep { get; set; } = "";
    /// <summary>
    /// Others starts as an empty list, so a body that omits the key deserializes to an empty list
    /// rather than null.
    /// </summary>
    [JsonPropertyName("others")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Others { get; set; } = new();
}

public sealed class MergeEventsRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";
    [JsonPropertyName("keep")]
    public EventRef Keep { get; set; } = new();
    [JsonPropertyName("others")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<EventRef>>))]
    public List<EventRef> Others { get; set; } = new();
}
