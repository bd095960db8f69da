using System.Text.Json;
using System.Text.Json.Serialization;

namespace Lantario;

/// <summary>
/// Reads a JSON null as an empty value, so a list or map the worker sent as null is still one to
/// iterate; everything else is read and written as usual.
/// </summary>
public sealed class LantarioNullAsEmpty<T> : JsonConverter<T> where T : class, new()
{
    // Without this, the serializer never calls the converter for a null and leaves the property null.
    public override bool HandleNull => true;

    public override T Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options) =>
        reader.TokenType == JsonTokenType.Null ? new T() : JsonSerializer.Deserialize<T>(ref reader, options) ?? new T();

    public override void Write(Utf8JsonWriter writer, T value, JsonSerializerOptions options) =>
        JsonSerializer.Serialize(writer, value ?? new T(), options);
}
