/*
 * JSON shapes for a contact's typed values and postal addresses. Each property is bound to its
 * wire name and starts as an empty string, so a field missing from the JSON reads as "" rather
 * than null.
 */
namespace Vellenor;

using System.Text.Json.Serialization;

/// <summary>A value with its kind, such as a work phone number.</summary>
public sealed class Typed
{
        [JsonPropertyName("value")]
        public string Value { get; set; } = "";

        [JsonPropertyName("type")]
        public string Type { get; set; } = "";
}

/// <summary>A postal address.</summary>
public sealed class Address
{
        [JsonPropertyName("type")]
        public string Type { get; set; } = "";

        [JsonPropertyName("street")]
        public string Street { get; set; } = "";

        [JsonPropertyName("city")]
        public string City { get; set; } = "";

        [JsonPropertyName("region")]
        public string Region { get; set; } = "";

        /// <summary>
        /// The attribute sets the wire name, so renaming the property leaves the JSON unchanged.
        /// </summary>
        [JsonPropertyName("postalCode")]
        public string PostalCode { get; set; } = "";

        [JsonPropertyName("country")]
        public string Country { get; set; } = "";
}
