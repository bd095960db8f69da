/*
 * Declares the request bodies that System.Text.Json binds from JSON objects whose keys come from
 * each JsonPropertyName attribute. Every string property starts empty and every list or map starts
 * as a new empty collection, so a key left out of the JSON leaves a usable value rather than null.
 * The list and map properties also carry LantarioNullAsEmpty, so a JSON null for them goes through
 * that converter too. Boolean and numeric keys that are left out keep the CLR default of false or
 * 0. Parts in SignInRequest is the one property declared nullable with no initializer.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Vellenor
{
    public sealed class SignInRequest
    {
        [JsonPropertyName("hint")]     public string Hint { get; set; } = "";
        [JsonPropertyName("provider")] public string Provider { get; set; } = "";
        /// <summary>
        /// Parts is nullable and has no initializer, so a sign-in body without a parts key leaves
        /// it null, unlike the three strings beside it, which stay empty.
        /// </summary>
        [JsonPropertyName("parts")]    public Parts? Parts { get; set; }
        [JsonPropertyName("dir")]      public string Dir { get; set; } = "";
    }

    /// <summary>
    /// Each of the three flags falls back to false when its key is missing, so a body that carries
    /// only an email sets all three to false, not to their earlier values.
    /// </summary>
    public sealed class SetPartsRequest
    {
        [JsonPropertyName("email")]    public string Email { get; set; } = "";
        [JsonPropertyName("mail")]     public bool Mail { get; set; }
        [JsonPropertyName("contacts")] public bool Contacts { get; set; }
        [JsonPropertyName("calendars")] public bool Calendars { get; set; }
    }

    public sealed class SyncNowRequest
    {
        [JsonPropertyName("email")] public string Email { get; set; } = "";
    }

    public sealed class SnapshotsRequest
    {
        [JsonPropertyName("email")] public string Email { get; set; } = "";
    }

    public sealed class SetArchiveRequest
    {
        [JsonPropertyName("path")] public string Path { get; set; } = "";
    }

    public sealed class SetClientRequest
    {
        [JsonPropertyName("path")] public string Path { get; set; } = "";
    }

    public sealed class SetAskImagesRequest
    {
        [JsonPropertyName("on")] public bool On { get; set; }
    }

    /// <summary>
    /// Mode is a free string here and is not checked against any set of values in this type, so
    /// whatever the client sends arrives unchanged beside the two lists.
    /// </summary>
    public sealed class SetImagesRequest
    {
        [JsonPropertyName("mode")]  public string Mode { get; set; } = "";
        /// <summary>
        /// A JSON null for allow or deny goes through LantarioNullAsEmpty, so these lists are meant
        /// to stay non-null after deserialization; an omitted key keeps the empty list from the
        /// initializer.
        /// </summary>
        [JsonPropertyName("allow")][JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Allow { get; set; } = new();
        [JsonPropertyName("deny")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Deny  { get; set; } = new();
    }

    public sealed class SetUndoSendRequest
    {
        /// <summary>
        /// Seconds is a long with no bounds in this type, so a negative or very large number binds
        /// as sent, and a missing key gives 0.
        /// </summary>
        [JsonPropertyName("seconds")] public long Seconds { get; set; }
    }

    public sealed class SetNotifyRequest
    {
        [JsonPropertyName("notify")] public string Notify { get; set; } = "";
    }

    public sealed class SetSpeedRequest
    {
        [JsonPropertyName("speed")] public string Speed { get; set; } = "";
    }

    /// <summary>
    /// Month and Day are plain longs with no calendar check here, so a pair such as 13 and 40 binds
    /// without error, and a missing key gives 0.
    /// </summary>
    public sealed class SetFinancialStartRequest
    {
        [JsonPropertyName("month")] public long Month { get; set; }
        [JsonPropertyName("day")]   public long Day { get; set; }
    }

    public sealed class SetMeaningsRequest
    {
        [JsonPropertyName("on")] public bool On { get; set; }
    }

    public sealed class SetAPIRequest
    {
        [JsonPropertyName("on")] public bool On { get; set; }
    }

    public sealed class SetPeopleSettingsRequest
    {
        /// <summary>
        /// Settings starts as a new PeopleConfig, so a body without a settings key still yields a
        /// non-null object built by that type's own defaults.
        /// </summary>
        [JsonPropertyName("settings")] public PeopleConfig Settings { get; set; } = new();
    }

    /// <summary>
    /// To, Cc and Bcc are each a single string rather than a list, so any splitting of several
    /// addresses happens outside this type.
    /// </summary>
    public sealed class SendRequest
    {
        /// <summary>
        /// SendAt defaults to 0 when the key is absent, and this type puts no limit on the value.
        /// </summary>
        [JsonPropertyName("sendAt")] public long SendAt { get; set; }

        [JsonPropertyName("email")]     public string Email { get; set; } = "";
        [JsonPropertyName("from")]      public string From { get; set; } = "";
        [JsonPropertyName("to")]        public string To   { get; set; } = "";
        [JsonPropertyName("cc")]        public string Cc   { get; set; } = "";
        [JsonPropertyName("bcc")]       public string Bcc  { get; set; } = "";
        [JsonPropertyName("subject")]   public string Subject { get; set; } = "";
        [JsonPropertyName("text")]      public string Text { get; set; } = "";
        [JsonPropertyName("html")]      public string Html { get; set; } = "";
        /// <summary>
        /// Files holds plain strings only, and the converter keeps a JSON null from leaving the
        /// list null.
        /// </summary>
        [JsonPropertyName("files")][JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]      public List<string> Files { get; set; } = new();
        [JsonPropertyName("inReplyTo")] public string InReplyTo { get; set; } = "";
        [JsonPropertyName("references")] public string References { get; set; } = "";
        [JsonPropertyName("thread")]    public string Thread { get; set; } = "";
        [JsonPropertyName("draftId")]   public string DraftId { get; set; } = "";
    }

    /// <summary>
    /// Carries the same address, body, file, threading and draft fields as SendRequest, plus Name.
    /// The properties are in a different order, but binding matches by key name, so order does not
    /// matter.
    /// </summary>
    public sealed class SaveTemplateRequest
    {
        [JsonPropertyName("to")]        public string To { get; set; } = "";
        [JsonPropertyName("cc")]        public string Cc { get; set; } = "";
        [JsonPropertyName("bcc")]       public string Bcc { get; set; } = "";
        [JsonPropertyName("subject")]   public string Subject { get; set; } = "";
        [JsonPropertyName("text")]      public string Text { get; set; } = "";
        [JsonPropertyName("html")]      public string Html { get; set; } = "";
        [JsonPropertyName("files")][JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]      public List<string> Files { get; set; } = new();
        [JsonPropertyName("from")]      public string From { get; set; } = "";
        [JsonPropertyName("name")]      public string Name { get; set; } = "";
        /// <summary>
        /// As in SendRequest, an absent sendAt key leaves 0.
        /// </summary>
        [JsonPropertyName("sendAt")]    public long SendAt { get; set; }
        [JsonPropertyName("inReplyTo")] public string InReplyTo { get; set; } = "";
        [JsonPropertyName("references")] public string References { get; set; } = "";
        [JsonPropertyName("thread")]    public string Thread { get; set; } = "";
        [JsonPropertyName("draftId")]   public string DraftId { get; set; } = "";
    }

    /// <summary>
    /// Any boolean whose key is left out comes through as false, so a body that sends only from and
    /// to selects none of the options.
    /// </summary>
    public sealed class StartMigrationRequest
    {
        [JsonPropertyName("from")]    public string From { get; set; } = "";
        [JsonPropertyName("to")]      public string To   { get; set; } = "";
        [JsonPropertyName("mail")]    public bool Mail { get; set; }
        [JsonPropertyName("everyFolder")] public bool EveryFolder { get; set; }
        /// <summary>
        /// Folders, Groups, ContactIds, CalendarIds and EventIds all use the same null converter,
        /// so code reading them can iterate without a null check once binding succeeds.
        /// </summary>
        [JsonPropertyName("folders")][JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Folders { get; set; } = new();
        [JsonPropertyName("contacts")] public bool Contacts { get; set; }
        [JsonPropertyName("contactGroups")] public bool ContactGroups { get; set; }
        [JsonPropertyName("groups")][JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Groups { get; set; } = new();
        [JsonPropertyName("contactIds")][JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> ContactIds { get; set; } = new();
        [JsonPropertyName("otherContacts")] public bool OtherContacts { get; set; }
        [JsonPropertyName("starredGroup")] public bool StarredGroup { get; set; }
        [JsonPropertyName("photos")] public bool Photos { get; set; }
        [JsonPropertyName("keep")] public bool Keep { get; set; }
        [JsonPropertyName("both")] public bool Both { get; set; }
        [JsonPropertyName("deletions")] public bool Deletions { get; set; }
        [JsonPropertyName("guests")] public bool Guests { get; set; }
        [JsonPropertyName("calendars")] public bool Calendars { get; set; }
        [JsonPropertyName("calendarIds")][JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> CalendarIds { get; set; } = new();
        /// <summary>
        /// The map keys and values are plain strings, and a null map from the client passes through
        /// LantarioNullAsEmpty rather than leaving the property null.
        /// </summary>
        [JsonPropertyName("calendarMap")][JsonConverter(typeof(LantarioNullAsEmpty<Dictionary<string, string>>))] public Dictionary<string, string> CalendarMap { get; set; } = new();
        /// <summary>
        /// EventsFrom and EventsTo are kept as raw strings; this type neither parses them nor
        /// checks their order.
        /// </summary>
        [JsonPropertyName("eventsFrom")] public string EventsFrom { get; set; } = "";
        [JsonPropertyName("eventsTo")] public string EventsTo { get; set; } = "";
        [JsonPropertyName("eventIds")][JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> EventIds { get; set; } = new();
        [JsonPropertyName("downloadFirst")] public bool DownloadFirst { get; set; }
        [JsonPropertyName("moveEvents")] public bool MoveEvents { get; set; }
        [JsonPropertyName("moveContacts")] public bool MoveContacts { get; set; }
    }

    /// <summary>
    /// Password binds as plain text and defaults to empty when the key is missing.
    /// </summary>
    public sealed class LantarioUnlockRequest
    {
        [JsonPropertyName("password")] public string Password { get; set; } = "";
    }

    /// <summary>
    /// Has the same shape as LantarioUnlockRequest, but it is a separate type, so either one can
    /// change without affecting the other.
    /// </summary>
    public sealed class SetUpVaultRequest
    {
        [JsonPropertyName("password")] public string Password { get; set; } = "";
    }

    public sealed class UnlockVaultRequest
    {
        /// <summary>
        /// Unlike the two password requests, this body uses the key secret, so a client that sends
        /// password here leaves Secret empty.
        /// </summary>
        [JsonPropertyName("secret")] public string Secret { get; set; } = "";
    }
}
