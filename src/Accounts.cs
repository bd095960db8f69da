namespace Vellenor;

using System.Text.Json.Serialization;

/// <summary>The encryption of the stored mail: whether it is set up, whether it is open, and by what.</summary>
public sealed class VaultStatus
{
    [JsonPropertyName("set")]
    public bool Set { get; set; }

    [JsonPropertyName("locked")]
    public bool Locked { get; set; }

    /// <summary>"password", or otherwise a recovery key.</summary>
    [JsonPropertyName("mode")]
    public string Mode { get; set; } = "";
}

public sealed class SetEncryptedRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    [JsonPropertyName("on")]
    public bool On { get; set; }
}

/// <summary>Nothing reads the state's sign-in.</summary>
public sealed class SignIn
{
}

/// <summary>
/// New mail to announce. Id is the key by which the main window tells an arrival it has
/// already announced from a new one.
/// </summary>
public sealed class Arrival
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("account")]
    public string Account { get; set; } = "";

    /// <summary>The conversation a press on the notification opens.</summary>
    [JsonPropertyName("thread")]
    public string Thread { get; set; } = "";

    [JsonPropertyName("from")]
    public string From { get; set; } = "";

    [JsonPropertyName("subject")]
    public string Subject { get; set; } = "";
}

/// <summary>A mail service whose IMAP and SMTP servers the worker knows.</summary>
public sealed class Preset
{
    [JsonPropertyName("key")]
    public string Key { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    /// <summary>Whether the service takes only an app password, not the usual one.</summary>
    [JsonPropertyName("appPassword")]
    public bool AppPassword { get; set; }

    [JsonPropertyName("note")]
    public string Note { get; set; } = "";

    /// <summary>Where the app password is made, or the security settings are.</summary>
    [JsonPropertyName("passwordUrl")]
    public string PasswordUrl { get; set; } = "";
}

/// <summary>The servers of a mail service that has no preset.</summary>
public sealed class Config
{
    [JsonPropertyName("username")]
    public string Username { get; set; } = "";

    [JsonPropertyName("imapHost")]
    public string ImapHost { get; set; } = "";

    [JsonPropertyName("imapPort")]
    public long ImapPort { get; set; }

    /// <summary>"tls" or "starttls".</summary>
    [JsonPropertyName("imapSecurity")]
    public string ImapSecurity { get; set; } = "";

    [JsonPropertyName("smtpHost")]
    public string SmtpHost { get; set; } = "";

    [JsonPropertyName("smtpPort")]
    public long SmtpPort { get; set; }

    [JsonPropertyName("smtpSecurity")]
    public string SmtpSecurity { get; set; } = "";
}

public sealed class AddImapAccountRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    [JsonPropertyName("password")]
    public string Password { get; set; } = "";

    /// <summary>A Preset's Key; empty when Servers says where the servers are.</summary>
    [JsonPropertyName("preset")]
    public string Preset { get; set; } = "";

    /// <summary>Null when only the password of an account already there is given again.</summary>
    [JsonPropertyName("parts")]
    public Parts? Parts { get; set; }

    /// <summary>Null when a preset is used.</summary>
    [JsonPropertyName("servers")]
    public Config? Servers { get; set; }
}

/// <summary>How one side of an account (contacts, calendars, settings) is syncing.</summary>
public sealed class SideStatus
{
    /// <summary>"idle", "not-offered", or another state.</summary>
    [JsonPropertyName("state")]
    public string State { get; set; } = "";

    /// <summary>The side's own line, shown instead of State when there is one.</summary>
    [JsonPropertyName("line")]
    public string Line { get; set; } = "";

    /// <summary>ISO 8601 with an offset; the zero time until a sync has happened.</summary>
    [JsonPropertyName("lastSync")]
    public string LastSync { get; set; } = "0001-01-01T00:00:00Z";
}

/// <summary>Nothing reads an account's backup state.</summary>
public sealed class BackupStatus
{
}

/// <summary>Nothing reads an account's history state.</summary>
public sealed class HistoryStatus
{
}

/// <summary>Nothing reads an account's export state.</summary>
public sealed class ExportStatus
{
}

/// <summary>Nothing sends this.</summary>
public sealed class SetBackupRequest
{
}

/// <summary>Nothing sends this.</summary>
public sealed class SetKeepDeletedRequest
{
}

/// <summary>Nothing sends this.</summary>
public sealed class SetLocationRequest
{
}

/// <summary>Nothing sends this.</summary>
public sealed class SetPausedRequest
{
}

/// <summary>Nothing sends this.</summary>
public sealed class SetRecentRequest
{
}

/// <summary>Nothing reads a search by meaning's hits.</summary>
public sealed class Nearest
{
}
