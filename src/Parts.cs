/*
 * Parts holds three bool switches for mail, contacts and calendars, each false when its key is
 * missing.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Vellenor;

public sealed class Parts {
    [JsonPropertyName("mail")] public bool Mail { get; set; }
    [JsonPropertyName("contacts")] public bool Contacts { get; set; }
    [JsonPropertyName("calendars")] public bool Calendars { get; set; }
}
/// <summary>
/// A single-flag object where needsSignIn reads false unless the JSON sets it true.
/// </summary>
public sealed class PartsChanged {
    [JsonPropertyName("needsSignIn")] public bool NeedsSignIn { get; set; }
}
