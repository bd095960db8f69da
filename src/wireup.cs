/*
 * Defines plain data classes that System.Text.Json reads and writes under the camelCase names set
 * by each JsonPropertyName attribute. They cover message tallies, stored-file listings and pages,
 * a joined-up person record, free time slots, calendar event edits, groups and merges, and
 * outgoing drafts. The classes hold no logic; nesting is the only link between them, as FilePage
 * holds FileRow entries and EventMerge holds EventRef values. Strings start as "", lists as new
 * empty lists and most nested objects as new instances, so a property missing from the JSON keeps
 * that default rather than null, while numbers and flags fall back to 0 and false.
 */
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Vellenor
{
    /// <summary>
    /// Nine 64-bit tallies with no initializers; any tally missing from the JSON reads as 0, so a
    /// zero cannot tell an absent count from a real zero.
    /// </summary>
    public sealed class Counts
    {
        [JsonPropertyName("messages")]
        public long Messages { get; set; }

        [JsonPropertyName("deleted")]
        public long Deleted { get; set; }

        [JsonPropertyName("whole")]
        public long Whole { get; set; }

        [JsonPropertyName("hashed")]
        public long Hashed { get; set; }

        [JsonPropertyName("bytes")]
        public long Bytes { get; set; }

        [JsonPropertyName("contacts")]
        public long Contacts { get; set; }

        [JsonPropertyName("otherContacts")]
        public long OtherContacts { get; set; }

        [JsonPropertyName("calendars")]
        public long Calendars { get; set; }

        [JsonPropertyName("events")]
        public long Events { get; set; }
    }

    // FileList: a pair's stored files and their total.
    public sealed class FileList
    {
        /// <summary>
        /// Total travels apart from Files, so nothing here makes it equal Files.Count; read it
        /// rather than counting the list when the full figure is wanted.
        /// </summary>
        [JsonPropertyName("total")]
        public long Total { get; set; }

        /// <summary>
        /// Starts as an empty list, so a response without "files" yields no rows rather than a null
        /// reference.
        /// </summary>
        [JsonPropertyName("files")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<FileRow>>))]
        public List<FileRow> Files { get; set; } = new List<FileRow>();
    }

    // FilePage: one page of a pair's stored files.
    // next names where it ends (null when it is the last).
    public sealed class FilePage
    {
        [JsonPropertyName("total")]
        public long Total { get; set; }
        /// <summary>
        /// The only reference-type property in this file without an initializer, so it stays null
        /// when "next" is missing as well as when it is JSON null; check it for null before
        /// following it to another page.
        /// </summary>
        [JsonPropertyName("next")]
        public FilesCursor Next { get; set; }

        [JsonPropertyName("files")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<FileRow>>))]
        public List<FileRow> Files { get; set; } = new List<FileRow>();
    }

    // FindPersonJSON: what is known about one person, joined up.
    public sealed class FoundPerson
    {
        /// <summary>
        /// Flags, counts and doubles in this class default to false, 0 and 0.0 when absent; nothing
        /// here ranges or checks them.
        /// </summary>
        [JsonPropertyName("guessed")]
        public bool Guessed { get; set; }
        [JsonPropertyName("sent")]
        public long Sent { get; set; }
        [JsonPropertyName("received")]
        public long Received { get; set; }
        [JsonPropertyName("replies")]
        public long Replies { get; set; }
        [JsonPropertyName("lists")]
        public long Lists { get; set; }
        [JsonPropertyName("met")]
        public long Met { get; set; }
        /// <summary>
        /// First, Last, LastFrom, LastMet, SetAsideAt and FirstSeen are carried as raw 64-bit
        /// integers, not DateTime, so any conversion to a time happens outside this class.
        /// </summary>
        [JsonPropertyName("first")]
        public long First { get; set; }
        [JsonPropertyName("last")]
        public long Last { get; set; }
        [JsonPropertyName("lastFrom")]
        public long LastFrom { get; set; }
        [JsonPropertyName("lastMet")]
        public long LastMet { get; set; }
        /// <summary>
        /// Score and Likely are the only floating-point fields of the class and pass through as
        /// double with no rounding or clamping.
        /// </summary>
        [JsonPropertyName("score")]
        public double Score { get; set; }
        [JsonPropertyName("signed")]
        public bool Signed { get; set; }
        [JsonPropertyName("business")]
        public bool Business { get; set; }
        [JsonPropertyName("alone")]
        public long Alone { get; set; }
        [JsonPropertyName("likely")]
        public double Likely { get; set; }
        [JsonPropertyName("photo")]
        public bool Photo { get; set; }
        [JsonPropertyName("photoIndex")]
        public long PhotoIndex { get; set; }
        [JsonPropertyName("setAsideAt")]
        public long SetAsideAt { get; set; }
        [JsonPropertyName("firstSeen")]
        public long FirstSeen { get; set; }
        [JsonPropertyName("new")]
        public bool New { get; set; }
        /// <summary>
        /// Address is a single string beside the Addresses list; both are kept as sent, and nothing
        /// here ties one to the other.
        /// </summary>
        [JsonPropertyName("address")]
        public string Address { get; set; } = "";

        [JsonPropertyName("addresses")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Addresses { get; set; } = new List<string>();
        [JsonPropertyName("name")]
        public string Name { get; set; } = "";
        [JsonPropertyName("formalName")]
        public string FormalName { get; set; } = "";
        [JsonPropertyName("nickname")]
        public string Nickname { get; set; } = "";
        [JsonPropertyName("ownName")]
        public string OwnName { get; set; } = "";
        [JsonPropertyName("organization")]
        public string Organization { get; set; } = "";
        [JsonPropertyName("title")]
        public string Title { get; set; } = "";
        [JsonPropertyName("photoAccount")]
        public string PhotoAccount { get; set; } = "";
        [JsonPropertyName("photoMessage")]
        public string PhotoMessage { get; set; } = "";
        /// <summary>
        /// Joined holds FoundJoin entries under the same converter attribute as the plain string
        /// lists.
        /// </summary>
        [JsonPropertyName("joined")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<FoundJoin>>))]
        public List<FoundJoin> Joined { get; set; } = new List<FoundJoin>();
        [JsonPropertyName("setAsideNote")]
        public string SetAsideNote { get; set; } = "";

        [JsonPropertyName("accounts")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Accounts { get; set; } = new List<string>();
        [JsonPropertyName("other")]
        public string Other { get; set; } = "";
        [JsonPropertyName("otherAccount")]
        public string OtherAccount { get; set; } = "";
        [JsonPropertyName("timeZone")]
        public string TimeZone { get; set; } = "";
        [JsonPropertyName("city")]
        public string City { get; set; } = "";
        [JsonPropertyName("localTime")]
        public string LocalTime { get; set; } = "";
        [JsonPropertyName("workingHours")]
        public string WorkingHours { get; set; } = "";
        /// <summary>
        /// Starts as a new PersonDetails, so Details is non-null after reading a response that
        /// leaves it out.
        /// </summary>
        [JsonPropertyName("details")]
        public PersonDetails Details { get; set; } = new PersonDetails();
    }

    // FindPhotoJPEG: a person's photo; empty when they have none.
    public sealed class FoundPhotoReply
    {
        /// <summary>
        /// Jpeg is a string, so the image comes as text inside the JSON rather than as raw bytes;
        /// any turning of it into bytes happens outside this class.
        /// </summary>
        [JsonPropertyName("jpeg")]
        public string Jpeg { get; set; } = "";
    }

    // FreeTimesJSON: the free slots as a list, and the same as text
    // and html.
    public sealed class FreeTimes
    {
        /// <summary>
        /// Slots, Text and Html are filled independently from the JSON; nothing here keeps the text
        /// and html renderings in step with the slot list.
        /// </summary>
        [JsonPropertyName("slots")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<FreeSlot>>))]
        public List<FreeSlot> Slots { get; set; } = new List<FreeSlot>();

        [JsonPropertyName("text")]
        public string Text { get; set; } = "";

        [JsonPropertyName("html")]
        public string Html { get; set; } = "";
    }

    // EventsAddedJSON: how many events were added and how many were
    // matched instead.
    public sealed class EventsAdded
    {
        /// <summary>
        /// Both counts are 0 when absent, so a reply of {} reads as nothing added and nothing
        /// matched.
        /// </summary>
        [JsonPropertyName("added")]
        public long Added { get; set; }
        [JsonPropertyName("matched")]
        public long Matched { get; set; }
    }

    // EventJSON: one calendar event as it is edited.
    public sealed class EventEdit
    {
        /// <summary>
        /// Calendar and Id both start empty, so an edit with no id carries "" rather than null.
        /// </summary>
        [JsonPropertyName("calendar")]
        public string Calendar { get; set; } = "";

        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        [JsonPropertyName("allDay")]
        public bool AllDay { get; set; }
        [JsonPropertyName("notify")]
        public bool Notify { get; set; }
        [JsonPropertyName("setGuests")]
        public bool SetGuests { get; set; }
        /// <summary>
        /// Reminder and SetReminder are independent fields; a missing reminder and a reminder of 0
        /// both read as 0, and SetReminder is read and written on its own.
        /// </summary>
        [JsonPropertyName("reminder")]
        public long Reminder { get; set; }
        [JsonPropertyName("setReminder")]
        public bool SetReminder { get; set; }
        [JsonPropertyName("through")]
        public bool Through { get; set; }
        [JsonPropertyName("was")]
        public long Was { get; set; }

        [JsonPropertyName("summary")]
        public string Summary { get; set; } = "";

        [JsonPropertyName("location")]
        public string Location { get; set; } = "";

        [JsonPropertyName("description")]
        public string Description { get; set; } = "";

        /// <summary>
        /// Start and End stay strings with TimeZone beside them; no parsing or ordering check
        /// happens here, so an End before Start passes through unchanged.
        /// </summary>
        [JsonPropertyName("start")]
        public string Start { get; set; } = "";

        [JsonPropertyName("end")]
        public string End { get; set; } = "";

        [JsonPropertyName("timeZone")]
        public string TimeZone { get; set; } = "";

        /// <summary>
        /// Recurrence is a list of strings, while Repeats and Series below are separate plain
        /// strings with no link to it enforced here.
        /// </summary>
        [JsonPropertyName("recurrence")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Recurrence { get; set; } = new List<string>();

        [JsonPropertyName("guests")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Guests { get; set; } = new List<string>();
        [JsonPropertyName("repeats")]
        public string Repeats { get; set; } = "";
        [JsonPropertyName("series")]
        public string Series { get; set; } = "";
    }

    // EventGroupJSON: one event lantario found repeated in a calendar
    // and which copy is worth keeping.
    public sealed class EventGroup
    {
        /// <summary>
        /// Keep is a bare string, whereas EventMerge.Keep is an EventRef object, so the two keep
        /// fields do not share a shape.
        /// </summary>
        [JsonPropertyName("why")]
        public string Why { get; set; } = "";
        [JsonPropertyName("keep")]
        public string Keep { get; set; } = "";
        [JsonPropertyName("note")]
        public string Note { get; set; } = "";

        [JsonPropertyName("events")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<ListedEvent>>))]
        public List<ListedEvent> Events { get; set; } = new List<ListedEvent>();
    }

    // EventMergeJSON: what one merge settles; others are the copies
    // gathered into keep.
    public sealed class EventMerge
    {
        /// <summary>
        /// Keep starts as a new EventRef and Others as an empty list, so an empty JSON object
        /// deserializes to a merge that gathers no other copies.
        /// </summary>
        [JsonPropertyName("keep")]
        public EventRef Keep { get; set; } = new EventRef();

        [JsonPropertyName("others")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<EventRef>>))]
        public List<EventRef> Others { get; set; } = new List<EventRef>();
    }

    // DraftJSON: one message to send or save.
    public sealed class Draft
    {
        [JsonPropertyName("from")]
        public string From { get; set; } = "";

        /// <summary>
        /// To, Cc and Bcc are single strings, not lists, so several recipients share one string in
        /// whatever form the JSON carries; Files is the only list.
        /// </summary>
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
        public List<string> Files { get; set; } = new List<string>();

        /// <summary>
        /// InReplyTo, References and Thread default to "", so with default serializer options a
        /// message that is not a reply writes them as empty strings rather than leaving them out.
        /// </summary>
        [JsonPropertyName("inReplyTo")]
        public string InReplyTo { get; set; } = "";

        [JsonPropertyName("references")]
        public string References { get; set; } = "";

        [JsonPropertyName("thread")]
        public string Thread { get; set; } = "";

        [JsonPropertyName("draftId")]
        public string DraftId { get; set; } = "";
        /// <summary>
        /// SendAt is 0 when absent; it is a raw long, and its unit and the meaning of 0 come from
        /// the JSON, not from this class.
        /// </summary>
        [JsonPropertyName("sendAt")]
        public long SendAt { get; set; }
    }
}
