namespace Vellenor;

using System.Text.Json.Serialization;

/// <summary>The body of a request without parameters: it serialises to {}, so the worker always gets an object.</summary>
public sealed class Empty
{
}

/// <summary>Whether the sign-ins need a password chosen, or are locked until one is given.</summary>
public sealed class KeychainStatus
{
    [JsonPropertyName("needsPassword")]
    public bool NeedsPassword { get; set; }

    [JsonPropertyName("locked")]
    public bool Locked { get; set; }
}

/// <summary>Whether a newer version is out, which, and where to get it.</summary>
public sealed class WorkerReply
{
    [JsonPropertyName("newer")]
    public bool Newer { get; set; }

    [JsonPropertyName("latest")]
    public string Latest { get; set; } = "";

    [JsonPropertyName("url")]
    public string Url { get; set; } = "";
}

/// <summary>Current is empty when no password was set before.</summary>
public sealed class LantarioSetPasswordRequest
{
    [JsonPropertyName("current")]
    public string Current { get; set; } = "";

    [JsonPropertyName("password")]
    public string Password { get; set; } = "";
}
