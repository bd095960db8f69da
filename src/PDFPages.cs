/*
 * Wraps a list of PDFPage entries under the key "pages", which is empty when that key is absent.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Vellenor;

public sealed class PDFPages {
    [JsonPropertyName("pages")] [JsonConverter(typeof(LantarioNullAsEmpty<List<PDFPage>>))] public List<PDFPage> Pages { get; set; } = new();
}
