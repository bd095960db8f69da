/*
 * Groups three lists (folders, people and messages) into one JSON object. Each list starts empty,
 * so a document that omits a key still yields an empty list rather than null.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Vellenor;

public sealed class Palette {
    [JsonPropertyName("folders")] [JsonConverter(typeof(LantarioNullAsEmpty<List<PaletteFolder>>))] public List<PaletteFolder> Folders { get; set; } = new();
    [JsonPropertyName("people")] [JsonConverter(typeof(LantarioNullAsEmpty<List<PalettePerson>>))] public List<PalettePerson> People { get; set; } = new();
    [JsonPropertyName("messages")] [JsonConverter(typeof(LantarioNullAsEmpty<List<PaletteMessage>>))] public List<PaletteMessage> Messages { get; set; } = new();
}
