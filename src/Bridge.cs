/*
 * Plain data shapes that System.Text.Json maps to and from camelCase JSON keys through
 * JsonPropertyName attributes. The shapes describe connected clients and their requests, add-ins
 * and their addresses, account status and people-import progress, and rules for adding people.
 * Each object starts from its property initializers, so a key absent from the JSON keeps an empty
 * string, zero, false, a fresh nested object or an empty collection. Timestamps stay strings whose
 * default, "0001-01-01T00:00:00Z", is DateTime.MinValue in UTC ISO 8601 form. Collection
 * properties also carry the LantarioNullAsEmpty converter, which handles their values as they are
 * read and written.
 */
using System.Net.Http;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Vellenor;

/// <summary>
/// One client as reported in APIStatus.Clients: an identifier, a display name, a hash string and a
/// change flag, plus when it was added.
/// </summary>
public sealed class APIClient
{
    [System.Text.Json.Serialization.JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("hash")]
    public string Hash { get; set; } = "";

    /// <summary>
    /// Change is a plain flag: an absent key reads as false.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("change")]
    public bool Change { get; set; }

    /// <summary>
    /// Kept as text, so callers must parse it themselves. An absent key leaves the
    /// DateTime.MinValue string rather than an empty one, so a parse still succeeds and yields the
    /// earliest possible time.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("added")]
    public string Added { get; set; } = "0001-01-01T00:00:00Z";
}

/// <summary>
/// One request entry in APIStatus.Requests. It has the same identifier, name and change fields as
/// APIClient, with no hash and with an "at" timestamp instead of "added".
/// </summary>
public sealed class APIRequest
{
    [System.Text.Json.Serialization.JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("change")]
    public bool Change { get; set; }

    /// <summary>
    /// Same DateTime.MinValue default as APIClient.Added, so an absent "at" parses to the earliest
    /// time, not to an error.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("at")]
    public string At { get; set; } = "0001-01-01T00:00:00Z";
}

/// <summary>
/// Snapshot of the API side: whether it is on, its port, and the clients and requests it lists.
/// </summary>
public sealed class APIStatus
{
    [System.Text.Json.Serialization.JsonPropertyName("on")]
    public bool On { get; set; }

    /// <summary>
    /// A long, unlike the usual int port type, so any JSON integer the other side writes fits
    /// without overflow on read.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("port")]
    public long Port { get; set; }

    /// <summary>
    /// The initializer gives an empty list when "clients" is absent, and the LantarioNullAsEmpty
    /// converter is attached to the same property for its values.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("clients")]
    [System.Text.Json.Serialization.JsonConverter(typeof(LantarioNullAsEmpty<List<APIClient>>))]
    public List<APIClient> Clients { get; set; } = new();

    /// <summary>
    /// Same arrangement as Clients: an empty list when the key is absent, and the same converter
    /// attached for the element type.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("requests")]
    [System.Text.Json.Serialization.JsonConverter(typeof(LantarioNullAsEmpty<List<APIRequest>>))]
    public List<APIRequest> Requests { get; set; } = new();
}

/// <summary>
/// Describes one add-in. Every field is a string that defaults to empty, so a missing key cannot
/// produce null unless the JSON itself holds null.
/// </summary>
public sealed class Addin
{
    [System.Text.Json.Serialization.JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("provider")]
    public string Provider { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("description")]
    public string Description { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("icon")]
    public string Icon { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("manifest")]
    public string Manifest { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("pane")]
    public string Pane { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("composePane")]
    public string ComposePane { get; set; } = "";

    /// <summary>
    /// Permissions is one string, not a list, so any splitting into separate entries is left to the
    /// code that reads it.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("permissions")]
    public string Permissions { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("origin")]
    public string Origin { get; set; } = "";
}

/// <summary>
/// A display name paired with an email address. Both default to empty strings.
/// </summary>
public sealed class AddinAddress
{
    [System.Text.Json.Serialization.JsonPropertyName("displayName")]
    public string DisplayName { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("emailAddress")]
    public string EmailAddress { get; set; } = "";
}

/// <summary>
/// A list of folder names plus a keep flag. Folders is never null when the key is absent, thanks to
/// its initializer.
/// </summary>
public sealed class AccountPeople
{
    [System.Text.Json.Serialization.JsonPropertyName("folders")]
    [System.Text.Json.Serialization.JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Folders { get; set; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("keep")]
    public bool Keep { get; set; }
}

/// <summary>
/// Progress of a people scan: when it ran, for which account, what it is reading, and two counters.
/// </summary>
public sealed class AccountPeopleProgress
{
    [System.Text.Json.Serialization.JsonPropertyName("ran")]
    public string Ran { get; set; } = "0001-01-01T00:00:00Z";

    [System.Text.Json.Serialization.JsonPropertyName("account")]
    public string Account { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("reading")]
    public string Reading { get; set; } = "";

    /// <summary>
    /// Left and Found are independent counts. Nothing here ties them to a total, so a percentage
    /// cannot be derived from this object alone.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("left")]
    public long Left { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("found")]
    public long Found { get; set; }
}

/// <summary>
/// The full status of one account as a single flat object. It mixes settings, sync counters,
/// progress-bar figures and ready-made display strings, and it nests the Parts, Counts, side-sync,
/// backup, history, export and people objects.
/// </summary>
public sealed class AccountStatus
{
    [System.Text.Json.Serialization.JsonPropertyName("encrypted")]
    public bool Encrypted { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("systemSearch")]
    public bool SystemSearch { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("keepDeleted")]
    public long KeepDeleted { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("email")]
    public string Email { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("provider")]
    public string Provider { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("service")]
    public string Service { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("preset")]
    public string Preset { get; set; } = "";

    /// <summary>
    /// Nested objects are created by their initializers, so an absent key leaves a default object.
    /// An explicit JSON null still sets the property to null, since no converter is attached here.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("parts")]
    public Parts Parts { get; set; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("dir")]
    public string Dir { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("state")]
    public string State { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("phase")]
    public string Phase { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("counts")]
    public Counts Counts { get; set; } = new();

    /// <summary>
    /// Done and Total are a raw pair of counters. The Bar* fields further down carry a separate
    /// pair meant for display.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("done")]
    public long Done { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("total")]
    public long Total { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("fullSync")]
    public bool FullSync { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("read")]
    public long Read { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("listed")]
    public long Listed { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("mailChanges")]
    public long MailChanges { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("inGmail")]
    public long InGmail { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("measured")]
    public bool Measured { get; set; }

    /// <summary>
    /// Rate and PerMinute are doubles, while the counters around them are longs, so fractional
    /// rates survive deserialization.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("rate")]
    public double Rate { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("limit")]
    public long Limit { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("free")]
    public long Free { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("needed")]
    public long Needed { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("spam")]
    public bool Spam { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("recent")]
    public long Recent { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("outbox")]
    public long Outbox { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("keepPeople")]
    public bool KeepPeople { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("spaceNote")]
    public string SpaceNote { get; set; } = "";

    /// <summary>
    /// LastSync and NextSync use the same DateTime.MinValue string default as the other timestamps.
    /// Updated, Downloaded and Hashed further down are plain strings that default to empty instead.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("lastSync")]
    public string LastSync { get; set; } = "0001-01-01T00:00:00Z";

    [System.Text.Json.Serialization.JsonPropertyName("nextSync")]
    public string NextSync { get; set; } = "0001-01-01T00:00:00Z";

    [System.Text.Json.Serialization.JsonPropertyName("error")]
    public string Error { get; set; } = "";

    /// <summary>
    /// The contacts, calendars and settings sync all share the SideStatus shape, each with its own
    /// instance.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("contactsSync")]
    public SideStatus ContactsSync { get; set; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("calendarsSync")]
    public SideStatus CalendarsSync { get; set; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("settingsSync")]
    public SideStatus SettingsSync { get; set; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("backup")]
    public BackupStatus Backup { get; set; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("history")]
    public HistoryStatus History { get; set; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("perMinute")]
    public double PerMinute { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("incomplete")]
    public string Incomplete { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("export")]
    public ExportStatus Export { get; set; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("healthy")]
    public bool Healthy { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("checking")]
    public bool Checking { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("sealing")]
    public string Sealing { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("contactsHeld")]
    public string ContactsHeld { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("calendarsHeld")]
    public string CalendarsHeld { get; set; } = "";

    /// <summary>
    /// Typed as PeopleProgress, which is a different type from the AccountPeopleProgress class
    /// defined above.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("people")]
    public PeopleProgress People { get; set; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("line")]
    public string Line { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("summary")]
    public string Summary { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("progress")]
    public string Progress { get; set; } = "";

    /// <summary>
    /// BarNoun, BarDone, BarTotal and BarPerMinute have the same types and order as
    /// DownloadProgress's noun, done, total and perMinute parameters.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("barNoun")]
    public string BarNoun { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("barDone")]
    public long BarDone { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("barTotal")]
    public long BarTotal { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("barPerMinute")]
    public double BarPerMinute { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("timeLeft")]
    public string TimeLeft { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("inAccount")]
    public string InAccount { get; set; } = "";

    /// <summary>
    /// A whole-number percentage stored as a long. Nothing here keeps it within 0–100, nor ties it
    /// to BarDone/BarTotal.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("percent")]
    public long Percent { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("updated")]
    public string Updated { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("downloaded")]
    public string Downloaded { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("hashed")]
    public string Hashed { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("keptDeleted")]
    public string KeptDeleted { get; set; } = "";
}

/// <summary>
/// Thresholds and filters for adding people from one account's mail. The numeric minimums default
/// to 0 and the flags default to false.
/// </summary>
public sealed class AddRule
{
    [System.Text.Json.Serialization.JsonPropertyName("account")]
    public string Account { get; set; } = "";

    [System.Text.Json.Serialization.JsonPropertyName("minSent")]
    public long MinSent { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("minReceived")]
    public long MinReceived { get; set; }

    /// <summary>
    /// Either is a flag stored next to MinSent and MinReceived. How it combines them is decided
    /// wherever the rule is evaluated.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("either")]
    public bool Either { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("minReplies")]
    public long MinReplies { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("notPublicMail")]
    public bool NotPublicMail { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("met")]
    public bool Met { get; set; }

    /// <summary>
    /// An absent "since" reads as the DateTime.MinValue string, the earliest possible time.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("since")]
    public string Since { get; set; } = "0001-01-01T00:00:00Z";

    /// <summary>
    /// Domains and Lists both start as empty lists and carry the LantarioNullAsEmpty converter,
    /// like every collection in this file.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("domains")]
    [System.Text.Json.Serialization.JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Domains { get; set; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("lists")]
    [System.Text.Json.Serialization.JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Lists { get; set; } = new();
}

/// <summary>
/// Result of adding people: a string-to-string map of resource names, how many were added, and
/// problem messages.
/// </summary>
public sealed class AddedPeople
{
    /// <summary>
    /// The dictionary starts empty when the key is absent, and uses the same converter as the list
    /// properties.
    /// </summary>
    [System.Text.Json.Serialization.JsonPropertyName("resourceNames")]
    [System.Text.Json.Serialization.JsonConverter(typeof(LantarioNullAsEmpty<Dictionary<string, string>>))]
    public Dictionary<string, string> ResourceNames { get; set; } = new();

    [System.Text.Json.Serialization.JsonPropertyName("added")]
    public long Added { get; set; }

    [System.Text.Json.Serialization.JsonPropertyName("problems")]
    [System.Text.Json.Serialization.JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Problems { get; set; } = new();
}
