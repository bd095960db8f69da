#nullable disable

using System.Text.Json.Serialization;

namespace Vellenor;
/// <summary>
/// JSON key "moved" maps to Count because C# forbids a member named like its enclosing type.
/// </summary>
public sealed class Moved
{
    [JsonPropertyName("moved")] public long Count { get; set; }
}
