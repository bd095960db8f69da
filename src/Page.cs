/*
 * Carries one HTML string under "html", which reads "" when the JSON omits it.
 */
using System.Text.Json.Serialization;

namespace Vellenor;

public sealed class Page {
    [JsonPropertyName("html")] public string Html { get; set; } = "";
}
