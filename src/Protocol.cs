/*
 * Plain request shapes that System.Text.Json fills from incoming JSON bodies, one class per
 * request kind, each key tied to a property through JsonPropertyName. The classes hold no logic
 * and share no state. Every string property starts as "", every list as a new empty list, and long
 * and bool properties as 0 and false, so a key absent from the JSON leaves that default in place.
 * Each list property also names the LantarioNullAsEmpty converter, which governs how a present
 * value for that key is read.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Vellenor;

/// <summary>
/// Carries only an email; if the JSON omits "email", Email stays "" rather than null, so callers
/// compare against empty, not null.
/// </summary>
public sealed class BackupNowRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = "";
}

public sealed class CheckBackupRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = "";
}

public sealed class ImportTakeoutRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = "";
    /// <summary>
    /// Without a "paths" key the list stays the empty instance from the initializer; with one,
    /// reading goes through the converter named here.
    /// </summary>
    [JsonPropertyName("paths")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Paths { get; set; } = new();
    /// <summary>
    /// Alone is a plain bool, so a body without "alone" reads as false.
    /// </summary>
    [JsonPropertyName("alone")] public bool Alone { get; set; }
}

public sealed class MigrationChoicesRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = "";
}

public sealed class ChooseContactsRequest
{
    /// <summary>
    /// Each element is read as a ContactPick through the list converter; an absent "picks" key
    /// leaves an empty list.
    /// </summary>
    [JsonPropertyName("picks")] [JsonConverter(typeof(LantarioNullAsEmpty<List<ContactPick>>))] public List<ContactPick> Picks { get; set; } = new();
}

public sealed class ChangeVaultRequest
{
    [JsonPropertyName("password")] public string Password { get; set; } = "";
}

public sealed class EventMailRequest
{
    /// <summary>
    /// Emails and Guests are separate lists with separate converters, so a body with only "guests"
    /// still yields an empty Emails list, not a shared one.
    /// </summary>
    [JsonPropertyName("emails")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Emails { get; set; } = new();
    [JsonPropertyName("guests")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Guests { get; set; } = new();
    [JsonPropertyName("summary")] public string Summary { get; set; } = "";
}

public sealed class DuplicatesRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = "";
}

public sealed class IgnoreContactUpdatesRequest
{
    [JsonPropertyName("choices")] [JsonConverter(typeof(LantarioNullAsEmpty<List<ContactUpdateChoice>>))] public List<ContactUpdateChoice> Choices { get; set; } = new();
}

public sealed class DuplicateContactsRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = "";
}

public sealed class MergeIdenticalContactsRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = "";
}

public sealed class ContactUpdatesRequest
{
    [JsonPropertyName("emails")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Emails { get; set; } = new();
    /// <summary>
    /// Order is accepted as any string; nothing here limits it to known values, and a missing key
    /// gives "".
    /// </summary>
    [JsonPropertyName("order")] public string Order { get; set; } = "";
}

public sealed class MeaningProgressRequest
{
    [JsonPropertyName("emails")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Emails { get; set; } = new();
    /// <summary>
    /// Model, like Order, is a free string defaulting to "" when absent.
    /// </summary>
    [JsonPropertyName("model")] public string Model { get; set; } = "";
}

public sealed class AvatarsRequest
{
    [JsonPropertyName("emails")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Emails { get; set; } = new();
    /// <summary>
    /// From is a list here, unlike CleanUpRequest.From and ApplyTemplateRequest.From, which are
    /// single strings under the same "from" key.
    /// </summary>
    [JsonPropertyName("from")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> From { get; set; } = new();
}

public sealed class FoundPhotoRequest
{
    [JsonPropertyName("emails")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Emails { get; set; } = new();
    [JsonPropertyName("address")] public string Address { get; set; } = "";
}

public sealed class LocalTimeOfRequest
{
    [JsonPropertyName("emails")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Emails { get; set; } = new();
    [JsonPropertyName("address")] public string Address { get; set; } = "";
}

public sealed class IdentitiesRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = "";
}

public sealed class LabelsRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = "";
}

public sealed class CleanUpRequest
{
    [JsonPropertyName("emails")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Emails { get; set; } = new();
    [JsonPropertyName("from")] public string From { get; set; } = "";
    /// <summary>
    /// OlderThan is read as a 64-bit number; with no "olderThan" key it is 0.
    /// </summary>
    [JsonPropertyName("olderThan")] public long OlderThan { get; set; }
    /// <summary>
    /// Do is a free string with no checks in this class; a missing "do" key leaves it "".
    /// </summary>
    [JsonPropertyName("do")] public string Do { get; set; } = "";
    /// <summary>
    /// DryRun defaults to false, so a body that leaves out "dryRun" asks for a real run rather than
    /// a trial.
    /// </summary>
    [JsonPropertyName("dryRun")] public bool DryRun { get; set; }
}

public sealed class ExportCalendarsRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = "";
}

public sealed class ApplyTemplateRequest
{
    /// <summary>
    /// Every address, subject and body field is a single string defaulting to ""; for example a
    /// body with only "to" and "subject" leaves Cc, Bcc, Text, Html and DraftId all "".
    /// </summary>
    [JsonPropertyName("id")] public string Id { get; set; } = "";
    [JsonPropertyName("from")] public string From { get; set; } = "";
    [JsonPropertyName("to")] public string To { get; set; } = "";
    [JsonPropertyName("cc")] public string Cc { get; set; } = "";
    [JsonPropertyName("bcc")] public string Bcc { get; set; } = "";
    [JsonPropertyName("subject")] public string Subject { get; set; } = "";
    [JsonPropertyName("text")] public string Text { get; set; } = "";
    [JsonPropertyName("html")] public string Html { get; set; } = "";
    [JsonPropertyName("files")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Files { get; set; } = new();
    [JsonPropertyName("inReplyTo")] public string InReplyTo { get; set; } = "";
    [JsonPropertyName("references")] public string References { get; set; } = "";
    [JsonPropertyName("thread")] public string Thread { get; set; } = "";
    [JsonPropertyName("draftId")] public string DraftId { get; set; } = "";
    /// <summary>
    /// SendAt is a 64-bit number that stays 0 when "sendAt" is absent.
    /// </summary>
    [JsonPropertyName("sendAt")] public long SendAt { get; set; }
}

public sealed class FileThumbnailsRequest
{
    /// <summary>
    /// Elements are read as FileRef values through the list converter; no "files" key gives an
    /// empty list.
    /// </summary>
    [JsonPropertyName("files")] [JsonConverter(typeof(LantarioNullAsEmpty<List<FileRef>>))] public List<FileRef> Files { get; set; } = new();
}

public sealed class ImportLinkedInRequest
{
    [JsonPropertyName("path")] public string Path { get; set; } = "";
    [JsonPropertyName("lists")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Lists { get; set; } = new();
    /// <summary>
    /// Lists holds plain strings while Chosen holds LinkedInChoice objects; each is read through
    /// its own converter.
    /// </summary>
    [JsonPropertyName("chosen")] [JsonConverter(typeof(LantarioNullAsEmpty<List<LinkedInChoice>>))] public List<LinkedInChoice> Chosen { get; set; } = new();
}

public sealed class MatchLinkedInRequest
{
    [JsonPropertyName("path")] public string Path { get; set; } = "";
    [JsonPropertyName("emails")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Emails { get; set; } = new();
}

public sealed class CalendarsRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = "";
}

public sealed class ContactGroupsRequest
{
    [JsonPropertyName("email")] public string Email { get; set; } = "";
}
