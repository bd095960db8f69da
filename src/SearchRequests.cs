/*
 * Plain data classes that System.Text.Json fills from incoming JSON messages, one class per kind
 * of request, with no behavior of their own. Each property's wire name is fixed by
 * JsonPropertyName, so the C# name can change freely but the quoted string cannot without breaking
 * every sender of that message. Every property has an initializer, so a missing key leaves an
 * empty string, false, zero, an empty collection or a freshly constructed nested object rather
 * than null. Collection properties are also read through the LantarioNullAsEmpty converter; string
 * properties have no converter, so their initializers only cover an absent key.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Vellenor;

/// <summary>
/// Groups flags and ID lists by kind of data: mail uses Folders and EveryFolder, contacts use
/// Groups and ContactIds, and calendars use CalendarIds, EventIds, EventsFrom, EventsTo and
/// CalendarMap. For example, {"from":"a","mail":true} deserializes with Folders empty, EveryFolder
/// false and CalendarMap empty, so a reader cannot tell an omitted list from an explicitly empty
/// one.
/// </summary>
public sealed class MigrationPreviewRequest
{
    /// <summary>
    /// From and To default to "", so an empty string stands both for an omitted key and for an
    /// explicit empty value; code that needs a value has to test for "" rather than null.
    /// </summary>
    [JsonPropertyName("from")]
    public string From { get; set; } = "";

    [JsonPropertyName("to")]
    public string To { get; set; } = "";

    [JsonPropertyName("mail")]
    public bool Mail { get; set; }

    /// <summary>
    /// The lists in this class start empty rather than null, so code reading a message that
    /// leaves them out can iterate them without a null check. Any null handling beyond that depends
    /// on the converter named here.
    /// </summary>
    [JsonPropertyName("folders")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Folders { get; set; } = new();

    /// <summary>
    /// EveryFolder and Folders are independent properties, and nothing here makes one exclude the
    /// other, so a message may set both.
    /// </summary>
    [JsonPropertyName("everyFolder")]
    public bool EveryFolder { get; set; }

    [JsonPropertyName("contacts")]
    public bool Contacts { get; set; }

    [JsonPropertyName("otherContacts")]
    public bool OtherContacts { get; set; }

    [JsonPropertyName("groups")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Groups { get; set; } = new();

    [JsonPropertyName("calendars")]
    public bool Calendars { get; set; }

    [JsonPropertyName("calendarIds")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> CalendarIds { get; set; } = new();

    [JsonPropertyName("downloadFirst")]
    public bool DownloadFirst { get; set; }

    [JsonPropertyName("moveEvents")]
    public bool MoveEvents { get; set; }

    [JsonPropertyName("moveContacts")]
    public bool MoveContacts { get; set; }

    [JsonPropertyName("keep")]
    public bool Keep { get; set; }

    [JsonPropertyName("both")]
    public bool Both { get; set; }

    [JsonPropertyName("deletions")]
    public bool Deletions { get; set; }

    [JsonPropertyName("contactIds")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> ContactIds { get; set; } = new();

    [JsonPropertyName("eventIds")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> EventIds { get; set; } = new();

    /// <summary>
    /// EventsFrom and EventsTo are plain strings that are not parsed here; an absent key shows up
    /// as "".
    /// </summary>
    [JsonPropertyName("eventsFrom")]
    public string EventsFrom { get; set; } = "";

    [JsonPropertyName("eventsTo")]
    public string EventsTo { get; set; } = "";

    /// <summary>
    /// The only dictionary here, read from a JSON object whose property names become keys and whose
    /// string values become values; it defaults to an empty dictionary.
    /// </summary>
    [JsonPropertyName("calendarMap")]
    [JsonConverter(typeof(LantarioNullAsEmpty<Dictionary<string, string>>))]
    public Dictionary<string, string> CalendarMap { get; set; } = new();

    [JsonPropertyName("guests")]
    public bool Guests { get; set; }

    [JsonPropertyName("contactGroups")]
    public bool ContactGroups { get; set; }

    [JsonPropertyName("photos")]
    public bool Photos { get; set; }

    [JsonPropertyName("starredGroup")]
    public bool StarredGroup { get; set; }
}


/// <summary>
/// Like the other one-field requests below, this wraps a single string, so the message body is a
/// JSON object such as {"email":"..."} rather than a bare string.
/// </summary>
public sealed class NewDraftRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";
}


/// <summary>
/// This class, PaletteRequest, PeopleFoundRequest, PersonRequest and PersonFoundRequest each
/// declare their own "emails" list, so renaming the JSON key in one leaves the others unchanged.
/// </summary>
public sealed class NotSamePersonRequest
{
    [JsonPropertyName("emails")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Emails { get; set; } = new();

    [JsonPropertyName("a")]
    public string A { get; set; } = "";

    [JsonPropertyName("b")]
    public string B { get; set; } = "";
}


/// <summary>
/// Path properties here and in the Pdf and Read requests are plain strings; these classes do not
/// check them for existence or format.
/// </summary>
public sealed class OpenMessageFileRequest
{
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";
}


public sealed class OutboxRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";
}


public sealed class PaletteRequest
{
    [JsonPropertyName("emails")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Emails { get; set; } = new();

    [JsonPropertyName("text")]
    public string Text { get; set; } = "";
}


public sealed class ParseMailtoRequest
{
    [JsonPropertyName("link")]
    public string Link { get; set; } = "";
}


/// <summary>
/// Paused is a bool, so an omitted "paused" key deserializes as false, the same as an explicit
/// false.
/// </summary>
public sealed class PauseCopyingRequest
{
    [JsonPropertyName("from")]
    public string From { get; set; } = "";

    [JsonPropertyName("to")]
    public string To { get; set; } = "";

    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("paused")]
    public bool Paused { get; set; }
}


public sealed class PdfCheckRequest
{
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";
}


/// <summary>
/// Both lists default to empty, so a message with neither key yields a request with zero IDs and
/// zero failures.
/// </summary>
public sealed class PdfSaveDoneRequest
{
    [JsonPropertyName("ids")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Ids { get; set; } = new();

    [JsonPropertyName("failed")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<PDFFailure>>))]
    public List<PDFFailure> Failed { get; set; } = new();
}


public sealed class PdfSaveForgetRequest
{
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";
}


public sealed class PdfSaveInRequest
{
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";
}


public sealed class PdfSaveMissingRequest
{
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";
}


/// <summary>
/// Count is a long defaulting to 0, so an absent "count" key and an explicit 0 look the same; a
/// negative value is not rejected here.
/// </summary>
public sealed class PdfSaveNextRequest
{
    [JsonPropertyName("count")]
    public long Count { get; set; }
}


public sealed class PdfSaveNowRequest
{
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";
}


public sealed class PdfSavePauseRequest
{
    [JsonPropertyName("paused")]
    public bool Paused { get; set; }
}


/// <summary>
/// Selection starts as new PDFSave(), so the property is non-null even when the key is absent;
/// PdfSaveStartRequest has the same shape.
/// </summary>
public sealed class PdfSavePlanRequest
{
    [JsonPropertyName("selection")]
    public PDFSave Selection { get; set; } = new();
}


public sealed class PdfSaveRetryRequest
{
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";
}


public sealed class PdfSaveStartRequest
{
    [JsonPropertyName("selection")]
    public PDFSave Selection { get; set; } = new();
}


/// <summary>
/// Filter starts as a new PeopleFilter, so it is non-null when "filter" is omitted, alongside an
/// empty Emails list.
/// </summary>
public sealed class PeopleFoundRequest
{
    [JsonPropertyName("filter")]
    public PeopleFilter Filter { get; set; } = new();

    [JsonPropertyName("emails")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Emails { get; set; } = new();
}


/// <summary>
/// Rule starts as a new AddRule, so a message without "rule" still yields a non-null object.
/// </summary>
public sealed class PeopleRuleMatchesRequest
{
    [JsonPropertyName("rule")]
    public AddRule Rule { get; set; } = new();
}


/// <summary>
/// PersonRequest and PersonFoundRequest declare identical properties with identical JSON names, so
/// the same body deserializes into either, but they remain separate types.
/// </summary>
public sealed class PersonRequest
{
    [JsonPropertyName("emails")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Emails { get; set; } = new();

    [JsonPropertyName("address")]
    public string Address { get; set; } = "";
}


public sealed class PersonFoundRequest
{
    [JsonPropertyName("emails")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Emails { get; set; } = new();

    [JsonPropertyName("address")]
    public string Address { get; set; } = "";
}


public sealed class ReadCalendarFileRequest
{
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";
}


public sealed class ReadContactsFileRequest
{
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";
}


public sealed class ReadLinkedInExportRequest
{
    [JsonPropertyName("path")]
    public string Path { get; set; } = "";
}


public sealed class RemoveAccountRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";
}


public sealed class RemoveDuplicatesRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";
}


public sealed class ResetSignatureRequest
{
    [JsonPropertyName("address")]
    public string Address { get; set; } = "";
}


/// <summary>
/// What and Folder are free strings, so any value, including "", passes deserialization unchecked.
/// </summary>
public sealed class RoomRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    [JsonPropertyName("what")]
    public string What { get; set; } = "";

    [JsonPropertyName("folder")]
    public string Folder { get; set; } = "";

    [JsonPropertyName("paths")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Paths { get; set; } = new();
}


/// <summary>
/// ResourceName, Etag and each name part default to "", so a message without them arrives with all
/// of them empty rather than null.
/// </summary>
public sealed class SaveContactRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    [JsonPropertyName("resourceName")]
    public string ResourceName { get; set; } = "";

    [JsonPropertyName("etag")]
    public string Etag { get; set; } = "";

    [JsonPropertyName("prefix")]
    public string Prefix { get; set; } = "";

    [JsonPropertyName("given")]
    public string Given { get; set; } = "";

    [JsonPropertyName("middle")]
    public string Middle { get; set; } = "";

    [JsonPropertyName("family")]
    public string Family { get; set; } = "";

    [JsonPropertyName("suffix")]
    public string Suffix { get; set; } = "";

    [JsonPropertyName("nickname")]
    public string Nickname { get; set; } = "";

    /// <summary>
    /// Emails, Phones and Urls share the Typed element type, while Addresses uses Address.
    /// </summary>
    [JsonPropertyName("emails")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<Typed>>))]
    public List<Typed> Emails { get; set; } = new();

    [JsonPropertyName("phones")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<Typed>>))]
    public List<Typed> Phones { get; set; } = new();

    [JsonPropertyName("urls")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<Typed>>))]
    public List<Typed> Urls { get; set; } = new();

    [JsonPropertyName("addresses")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<Address>>))]
    public List<Address> Addresses { get; set; } = new();

    [JsonPropertyName("organization")]
    public string Organization { get; set; } = "";

    [JsonPropertyName("department")]
    public string Department { get; set; } = "";

    [JsonPropertyName("title")]
    public string Title { get; set; } = "";

    /// <summary>
    /// Birthday is a string, not a date type, so no date validation happens during deserialization.
    /// </summary>
    [JsonPropertyName("birthday")]
    public string Birthday { get; set; } = "";

    [JsonPropertyName("notes")]
    public string Notes { get; set; } = "";
}


/// <summary>
/// To, Cc and Bcc are single strings rather than lists, unlike Files, so several recipients arrive
/// as one unsplit string.
/// </summary>
public sealed class SaveDraftRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    [JsonPropertyName("from")]
    public string From { get; set; } = "";

    [JsonPropertyName("to")]
    public string To { get; set; } = "";

    [JsonPropertyName("cc")]
    public string Cc { get; set; } = "";

    [JsonPropertyName("bcc")]
    public string Bcc { get; set; } = "";

    [JsonPropertyName("subject")]
    public string Subject { get; set; } = "";

    [JsonPropertyName("text")]
    public string Text { get; set; } = "";

    [JsonPropertyName("html")]
    public string Html { get; set; } = "";

    [JsonPropertyName("files")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Files { get; set; } = new();

    [JsonPropertyName("inReplyTo")]
    public string InReplyTo { get; set; } = "";

    [JsonPropertyName("references")]
    public string References { get; set; } = "";

    [JsonPropertyName("thread")]
    public string Thread { get; set; } = "";

    [JsonPropertyName("draftId")]
    public string DraftId { get; set; } = "";

    /// <summary>
    /// SendAt is a long defaulting to 0, so a message without "sendAt" cannot be told apart from
    /// one sending 0.
    /// </summary>
    [JsonPropertyName("sendAt")]
    public long SendAt { get; set; }
}


/// <summary>
/// Start, End and TimeZone are strings next to an AllDay flag; nothing here parses them or checks
/// that End follows Start.
/// </summary>
public sealed class SaveEventRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    [JsonPropertyName("calendar")]
    public string Calendar { get; set; } = "";

    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("summary")]
    public string Summary { get; set; } = "";

    [JsonPropertyName("location")]
    public string Location { get; set; } = "";

    [JsonPropertyName("description")]
    public string Description { get; set; } = "";

    [JsonPropertyName("allDay")]
    public bool AllDay { get; set; }

    [JsonPropertyName("start")]
    public string Start { get; set; } = "";

    [JsonPropertyName("end")]
    public string End { get; set; } = "";

    [JsonPropertyName("timeZone")]
    public string TimeZone { get; set; } = "";

    [JsonPropertyName("recurrence")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Recurrence { get; set; } = new();

    [JsonPropertyName("guests")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Guests { get; set; } = new();

    [JsonPropertyName("notify")]
    public bool Notify { get; set; }

    /// <summary>
    /// Guests defaults to empty and SetGuests to false, so only the flag separates an intentionally
    /// empty guest list from an omitted one.
    /// </summary>
    [JsonPropertyName("setGuests")]
    public bool SetGuests { get; set; }

    [JsonPropertyName("reminder")]
    public long Reminder { get; set; }

    /// <summary>
    /// Reminder defaults to 0, so SetReminder is the only field that separates a reminder of 0 from
    /// no reminder given.
    /// </summary>
    [JsonPropertyName("setReminder")]
    public bool SetReminder { get; set; }

    [JsonPropertyName("repeats")]
    public string Repeats { get; set; } = "";

    [JsonPropertyName("series")]
    public string Series { get; set; } = "";

    [JsonPropertyName("through")]
    public bool Through { get; set; }

    /// <summary>
    /// Was is a long defaulting to 0 and Through a bool defaulting to false; both are taken as
    /// sent, with no range check.
    /// </summary>
    [JsonPropertyName("was")]
    public long Was { get; set; }
}


/// <summary>
/// Every field is a string or bool with a default, so a rule sent with only "id" and "name"
/// deserializes with every other string "" and every flag false.
/// </summary>
public sealed class SaveRuleRequest
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("account")]
    public string Account { get; set; } = "";

    [JsonPropertyName("from")]
    public string From { get; set; } = "";

    [JsonPropertyName("to")]
    public string To { get; set; } = "";

    [JsonPropertyName("subject")]
    public string Subject { get; set; } = "";

    [JsonPropertyName("hasFiles")]
    public bool HasFiles { get; set; }

    [JsonPropertyName("archive")]
    public bool Archive { get; set; }

    [JsonPropertyName("trash")]
    public bool Trash { get; set; }

    [JsonPropertyName("markRead")]
    public bool MarkRead { get; set; }

    [JsonPropertyName("star")]
    public bool Star { get; set; }

    /// <summary>
    /// MoveTo sits alongside the Archive and Trash flags, and nothing here stops a message from
    /// setting several of them together.
    /// </summary>
    [JsonPropertyName("moveTo")]
    public string MoveTo { get; set; } = "";

    /// <summary>
    /// Off defaults to false when the key is absent.
    /// </summary>
    [JsonPropertyName("off")]
    public bool Off { get; set; }
}
