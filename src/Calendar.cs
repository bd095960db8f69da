namespace Vellenor;

using System.Collections.Generic;
using System.Text.Json.Serialization;

/// <summary>What the calendar page shows: one day, week or month, the calendars in it and their events by day.</summary>
public sealed class CalendarView
{
    [JsonPropertyName("view")]
    public string View { get; set; } = "";

    /// <summary>yyyy-MM-dd; CalendarText.Titles falls back to Title alone when it is not.</summary>
    [JsonPropertyName("date")]
    public string Date { get; set; } = "";

    [JsonPropertyName("title")]
    public string Title { get; set; } = "";

    [JsonPropertyName("calendars")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<ViewCalendar>>))]
    public List<ViewCalendar> Calendars { get; set; } = new List<ViewCalendar>();

    [JsonPropertyName("days")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<ViewDay>>))]
    public List<ViewDay> Days { get; set; } = new List<ViewDay>();
}

/// <summary>Which view to show, and the day it is about: the same two keys CalendarView answers with.</summary>
public sealed class CalendarViewRequest
{
    [JsonPropertyName("view")]
    public string View { get; set; } = "";

    [JsonPropertyName("date")]
    public string Date { get; set; } = "";
}

/// <summary>One calendar as the calendar page shows it; an event finds its own by Account and Id.</summary>
public sealed class ViewCalendar
{
    [JsonPropertyName("account")]
    public string Account { get; set; } = "";

    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("color")]
    public string Color { get; set; } = "";

    /// <summary>Only a writable calendar offers edit, delete, move and new events.</summary>
    [JsonPropertyName("writable")]
    public bool Writable { get; set; }

    /// <summary>The default reminder for a new event, in minutes; negative is none.</summary>
    [JsonPropertyName("reminder")]
    public long Reminder { get; set; }
}

/// <summary>One event as the calendar page and its popup show it.</summary>
public sealed class ViewEvent
{
    [JsonPropertyName("account")]
    public string Account { get; set; } = "";

    [JsonPropertyName("calendar")]
    public string Calendar { get; set; } = "";

    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    /// <summary>The series this event repeats in; empty for a single event.</summary>
    [JsonPropertyName("series")]
    public string Series { get; set; } = "";

    /// <summary>DAILY, WEEKLY, MONTHLY or YEARLY, as the editor's Repeat choices.</summary>
    [JsonPropertyName("repeats")]
    public string Repeats { get; set; } = "";

    [JsonPropertyName("summary")]
    public string Summary { get; set; } = "";

    [JsonPropertyName("location")]
    public string Location { get; set; } = "";

    [JsonPropertyName("description")]
    public string Description { get; set; } = "";

    /// <summary>The address of the online meeting, if any.</summary>
    [JsonPropertyName("meeting")]
    public string Meeting { get; set; } = "";

    /// <summary>The event in Google Calendar, if any.</summary>
    [JsonPropertyName("link")]
    public string Link { get; set; } = "";

    [JsonPropertyName("organizer")]
    public string Organizer { get; set; } = "";

    /// <summary>The user's own reply (needsAction, accepted, tentative, declined); empty when the event is theirs.</summary>
    [JsonPropertyName("response")]
    public string Response { get; set; } = "";

    /// <summary>The guests' addresses, as the editor edits them.</summary>
    [JsonPropertyName("guests")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Guests { get; set; } = new List<string>();

    /// <summary>The guests as shown, read-only.</summary>
    [JsonPropertyName("attendees")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Attendees { get; set; } = new List<string>();

    /// <summary>Minutes before; negative is none.</summary>
    [JsonPropertyName("reminder")]
    public long Reminder { get; set; }

    [JsonPropertyName("allDay")]
    public bool AllDay { get; set; }

    /// <summary>Milliseconds since 1970 UTC, as Format.Local reads them.</summary>
    [JsonPropertyName("start")]
    public long Start { get; set; }

    [JsonPropertyName("end")]
    public long End { get; set; }

    /// <summary>The closing day of an all-day event, which the editor shows instead of End.</summary>
    [JsonPropertyName("last")]
    public long Last { get; set; }

    /// <summary>The day, said; empty when When says it all.</summary>
    [JsonPropertyName("day")]
    public string Day { get; set; } = "";

    [JsonPropertyName("when")]
    public string When { get; set; } = "";

    [JsonPropertyName("times")]
    public string Times { get; set; } = "";
}

/// <summary>A calendar of an account, as offered for a copy to go into.</summary>
public sealed class CalendarInfo
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("name")]
    public string Name { get; set; } = "";

    [JsonPropertyName("writable")]
    public bool Writable { get; set; }
}

/// <summary>One event found more than once in a calendar, as the duplicates window lists it.</summary>
public sealed class ListedEvent
{
    /// <summary>Names the event within its group; the group's Keep is one of these.</summary>
    [JsonPropertyName("ref")]
    public string Ref { get; set; } = "";

    [JsonPropertyName("calendar")]
    public string Calendar { get; set; } = "";

    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    [JsonPropertyName("summary")]
    public string Summary { get; set; } = "";

    [JsonPropertyName("when")]
    public string When { get; set; } = "";

    [JsonPropertyName("calendarName")]
    public string CalendarName { get; set; } = "";

    [JsonPropertyName("location")]
    public string Location { get; set; } = "";
}

public sealed class EventRef
{
    [JsonPropertyName("calendar")]
    public string Calendar { get; set; } = "";

    [JsonPropertyName("id")]
    public string Id { get; set; } = "";
}

public sealed class DuplicateEventsRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    /// <summary>So the worker says the times the way the rest of the program does.</summary>
    [JsonPropertyName("clock24")]
    public bool Clock24 { get; set; }
}

public sealed class MergeEventGroupsRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    [JsonPropertyName("merges")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<EventMerge>>))]
    public List<EventMerge> Merges { get; set; } = new List<EventMerge>();
}

/// <summary>Id is the event's own, or its series' to delete every event in it.</summary>
public sealed class DeleteEventRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    [JsonPropertyName("calendar")]
    public string Calendar { get; set; } = "";

    [JsonPropertyName("id")]
    public string Id { get; set; } = "";
}

/// <summary>Id is the event's own, or its series' to reply for every event in it.</summary>
public sealed class RespondRequest
{
    [JsonPropertyName("email")]
    public string Email { get; set; } = "";

    [JsonPropertyName("calendar")]
    public string Calendar { get; set; } = "";

    [JsonPropertyName("id")]
    public string Id { get; set; } = "";

    /// <summary>accepted, tentative or declined.</summary>
    [JsonPropertyName("response")]
    public string Response { get; set; } = "";
}

public sealed class FreeTimesRequest
{
    [JsonPropertyName("emails")]
    [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
    public List<string> Emails { get; set; } = new List<string>();

    /// <summary>How long each free time must be.</summary>
    [JsonPropertyName("minutes")]
    public long Minutes { get; set; }

    /// <summary>How many days ahead to look.</summary>
    [JsonPropertyName("days")]
    public long Days { get; set; }
}

/// <summary>Nothing reads a slot: the compose window takes FreeTimes' Text and Html.</summary>
public sealed class FreeSlot
{
}

/// <summary>Where a correspondent is; Zone is a system time zone id, empty when not known.</summary>
public sealed class LocalTimeReply
{
    [JsonPropertyName("zone")]
    public string Zone { get; set; } = "";

    [JsonPropertyName("localTime")]
    public string LocalTime { get; set; } = "";
}

/// <summary>An event that is coming, as a search hit says it.</summary>
public sealed class Occurrence
{
    /// <summary>Milliseconds since 1970 UTC.</summary>
    [JsonPropertyName("start")]
    public long Start { get; set; }

    [JsonPropertyName("allDay")]
    public bool AllDay { get; set; }
}

/// <summary>Nothing sends this.</summary>
public sealed class OccurrencesRequest
{
}

/// <summary>Nothing sends this.</summary>
public sealed class SearchEventsRequest
{
}
