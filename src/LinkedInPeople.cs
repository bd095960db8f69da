namespace Vellenor;

using System.Text.Json.Serialization;

public sealed class LinkedInConnection
{
        [JsonPropertyName("first")]
        public string First { get; set; } = "";

        [JsonPropertyName("last")]
        public string Last { get; set; } = "";

        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("company")]
        public string Company { get; set; } = "";

        [JsonPropertyName("position")]
        public string Position { get; set; } = "";

        [JsonPropertyName("url")]
        public string Url { get; set; } = "";

        /// <summary>
        /// How many messages the export holds with them.
        /// </summary>
        [JsonPropertyName("messaged")]
        public long Messaged { get; set; }
}

/// <summary>
/// The export's own profile; only whether there is one is read.
/// </summary>
public sealed class LinkedInProfile
{
}

/// <summary>
/// A connection to import, by its Url, or "profile" for the person's own card.
/// ResourceName names the contact it goes into, or is empty for a new one.
/// </summary>
public sealed class LinkedInChoice
{
        [JsonPropertyName("url")]
        public string Url { get; set; } = "";

        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; } = "";
}
