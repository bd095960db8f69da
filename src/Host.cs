/*
 * Request bodies read from JSON, each a sealed class whose properties map to camelCase keys
 * through JsonPropertyName. Like the other shapes they hold data only, default strings to empty
 * and lists to new empty lists, and attach a LantarioNullAsEmpty converter to every list for its
 * element type.
 */
namespace Vellenor;

using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// Undoable is false when the key is absent, so a request counts as not undoable unless it says
/// otherwise.
/// </summary>
public sealed class ActRequest
{
        [JsonPropertyName("do")]
        public string Do { get; set; } = "";

        [JsonPropertyName("label")]
        public string Label { get; set; } = "";

        [JsonPropertyName("undoable")]
        public bool Undoable { get; set; }

        [JsonPropertyName("messages")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<MessageRef>>))]
        public List<MessageRef> Messages { get; set; } = new List<MessageRef>();
}

public sealed class AddAddinRequest
{
        [JsonPropertyName("url")]
        public string Url { get; set; } = "";
}

public sealed class AddEventsRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("calendar")]
        public string Calendar { get; set; } = "";

        [JsonPropertyName("events")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<EventEdit>>))]
        public List<EventEdit> Events { get; set; } = new List<EventEdit>();
}

/// <summary>
/// ByDomain is false unless it is sent. People and Lists are independent lists, and nothing here
/// checks that either is non-empty.
/// </summary>
public sealed class AddFoundPeopleRequest
{
        [JsonPropertyName("people")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<FoundChoice>>))]
        public List<FoundChoice> People { get; set; } = new List<FoundChoice>();

        [JsonPropertyName("lists")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Lists { get; set; } = new List<string>();

        [JsonPropertyName("byDomain")]
        public bool ByDomain { get; set; }
}

/// <summary>
/// Index is a long with no range check in this class. A request that omits the key gets 0, so a
/// missing index cannot be told apart from an explicit 0.
/// </summary>
public sealed class AddRuleNowRequest
{
        [JsonPropertyName("index")]
        public long Index { get; set; }
}

public sealed class ApplyContactUpdatesRequest
{
        [JsonPropertyName("choices")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<ContactUpdateChoice>>))]
        public List<ContactUpdateChoice> Choices { get; set; } = new List<ContactUpdateChoice>();
}
