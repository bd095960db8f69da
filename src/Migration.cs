namespace Vellenor;

using System.Text.Json.Serialization;

/// <summary>An account a copy can go from or into, and what it can take.</summary>
public sealed class MigrationAccount
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    /// <summary>The account's service, shown beside its address.</summary>
    [JsonPropertyName("service")]
    public string Service { get; set; } = "";

    /// <summary>Only a ready account is offered in the copy windows.</summary>
    [JsonPropertyName("ready")]
    public bool Ready { get; set; }

    [JsonPropertyName("mail")]
    public bool Mail { get; set; }

    [JsonPropertyName("contacts")]
    public bool Contacts { get; set; }

    [JsonPropertyName("calendars")]
    public bool Calendars { get; set; }

    /// <summary>Whether a copy can make new calendars in it.</summary>
    [JsonPropertyName("newCalendars")]
    public bool NewCalendars { get; set; }
}

public sealed class MigrationFolder
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("count")]
    public long Count { get; set; }

    /// <summary>Ticked before the owner chooses.</summary>
    [JsonPropertyName("default")]
    public bool Default { get; set; }
}

/// <summary>A contact group, chosen by its ResourceName.</summary>
public sealed class MigrationGroup
{
    [JsonPropertyName("resourceName")]
    public string ResourceName { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("count")]
    public long Count { get; set; }
}

public sealed class MigrationCalendar
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("events")]
    public long Events { get; set; }
}

/// <summary>Something a copy could not copy, and why.</summary>
public sealed class MigrationFailure
{
    [JsonPropertyName("title")]
    public string Title { get; set; } = "";

    [JsonPropertyName("reason")]
    public string Reason { get; set; } = "";
}

public sealed class ControlMigrationRequest
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    /// <summary>pause, resume, cancel, or clear for a copy that is over.</summary>
    [JsonPropertyName("action")]
    public string Action { get; set; } = "";
}

/// <summary>Nothing sends this.</summary>
public sealed class CopyNowRequest
{
}

/// <summary>Nothing sends this.</summary>
public sealed class StopCopyingRequest
{
}
