namespace Vellenor;

using System.Collections.Generic;
using System.Text.Json.Serialization;

/// <summary>
/// Which found people a list asks for. Kind is "people", "businesses" or
/// "setaside".
/// </summary>
public sealed class PeopleFilter
{
        [JsonPropertyName("kind")]
        public string Kind { get; set; } = "";

        [JsonPropertyName("order")]
        public string Order { get; set; } = "";

        [JsonPropertyName("direction")]
        public string Direction { get; set; } = "";

        [JsonPropertyName("from")]
        public string From { get; set; } = "";

        [JsonPropertyName("search")]
        public string Search { get; set; } = "";

        [JsonPropertyName("lists")]
        public bool Lists { get; set; }

        [JsonPropertyName("minSent")]
        public long MinSent { get; set; }

        [JsonPropertyName("minReceived")]
        public long MinReceived { get; set; }

        [JsonPropertyName("wroteBack")]
        public bool WroteBack { get; set; }

        [JsonPropertyName("minLikely")]
        public long MinLikely { get; set; }

        [JsonPropertyName("limit")]
        public long Limit { get; set; }

        [JsonPropertyName("setAside")]
        public bool SetAside { get; set; }

        [JsonPropertyName("newOnly")]
        public bool NewOnly { get; set; }

        /// <summary>
        /// When the list was opened, in Unix milliseconds; NewOnly counts from it.
        /// </summary>
        [JsonPropertyName("opened")]
        public long Opened { get; set; }
}

public sealed class FoundChoice
{
        [JsonPropertyName("address")]
        public string Address { get; set; } = "";

        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("photo")]
        public bool Photo { get; set; }
}

/// <summary>
/// One detail from a signature. Past marks a value the person no longer signs with.
/// </summary>
public sealed class FoundDetail
{
        [JsonPropertyName("value")]
        public string Value { get; set; } = "";

        [JsonPropertyName("type")]
        public string Type { get; set; } = "";

        [JsonPropertyName("source")]
        public string Source { get; set; } = "";

        [JsonPropertyName("past")]
        public bool Past { get; set; }
}

/// <summary>
/// Two addresses taken for one person, and the reason, as PeopleInMailWindow.JoinWords
/// reads it.
/// </summary>
public sealed class FoundJoin
{
        [JsonPropertyName("address")]
        public string Address { get; set; } = "";

        [JsonPropertyName("with")]
        public string With { get; set; } = "";

        [JsonPropertyName("why")]
        public string Why { get; set; } = "";
}

public sealed class FoundSignature
{
        [JsonPropertyName("date")]
        public long Date { get; set; }

        [JsonPropertyName("subject")]
        public string Subject { get; set; } = "";

        [JsonPropertyName("kind")]
        public string Kind { get; set; } = "";

        [JsonPropertyName("text")]
        public string Text { get; set; } = "";
}

/// <summary>
/// A contact card of the person, or, when Kind is not "contact", what an account
/// remembers of them from mail.
/// </summary>
public sealed class PersonContact
{
        [JsonPropertyName("kind")]
        public string Kind { get; set; } = "";

        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("title")]
        public string Title { get; set; } = "";

        [JsonPropertyName("organization")]
        public string Organization { get; set; } = "";

        [JsonPropertyName("emails")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Emails { get; set; } = new List<string>();

        [JsonPropertyName("phones")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Phones { get; set; } = new List<string>();
}

public sealed class PersonEvent
{
        [JsonPropertyName("summary")]
        public string Summary { get; set; } = "";

        [JsonPropertyName("start")]
        public long Start { get; set; }

        [JsonPropertyName("allDay")]
        public bool AllDay { get; set; }
}

public sealed class MinePeopleRequest
{
        [JsonPropertyName("emails")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Emails { get; set; } = new List<string>();
}

public sealed class SetAsidePeopleRequest
{
        [JsonPropertyName("emails")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Emails { get; set; } = new List<string>();

        [JsonPropertyName("addresses")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Addresses { get; set; } = new List<string>();

        [JsonPropertyName("note")]
        public string Note { get; set; } = "";

        /// <summary>
        /// Brings the addresses back instead of setting them aside.
        /// </summary>
        [JsonPropertyName("undo")]
        public bool Undo { get; set; }
}

public sealed class SetAccountPeopleRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("settings")]
        public AccountPeople Settings { get; set; } = new AccountPeople();
}

/// <summary>
/// Part of PeopleConfig, which the people settings send back whole; no member is read here, so
/// every key is kept as it came, and the worker gets back what it sent.
/// </summary>
public sealed class AutoAdd
{
    [JsonExtensionData]
    public Dictionary<string, System.Text.Json.JsonElement> Keys { get; set; } = new Dictionary<string, System.Text.Json.JsonElement>();
}

public sealed class AutoAddedPeopleRequest
{
        [JsonPropertyName("emails")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Emails { get; set; } = new List<string>();
}

public sealed class AutoAddedPerson
{
        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("address")]
        public string Address { get; set; } = "";

        [JsonPropertyName("at")]
        public long At { get; set; }
}

public sealed class RemoveAutoAddedRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; } = "";
}

/// <summary>
/// An address's measured colour and initials, and its photo as a data address.
/// </summary>
public sealed class Avatar
{
        [JsonPropertyName("initials")]
        public string Initials { get; set; } = "";

        [JsonPropertyName("color")]
        public string Color { get; set; } = "";

        [JsonPropertyName("photo")]
        public string Photo { get; set; } = "";
}

/// <summary>
/// An address the account can send as, with its signature.
/// </summary>
public sealed class Identity
{
        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("address")]
        public string Address { get; set; } = "";

        [JsonPropertyName("signature")]
        public string Signature { get; set; } = "";

        [JsonPropertyName("signatureHTML")]
        public string SignatureHTML { get; set; } = "";
}

public sealed class SuggestRecipientsRequest
{
        [JsonPropertyName("emails")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Emails { get; set; } = new List<string>();

        [JsonPropertyName("text")]
        public string Text { get; set; } = "";
}

public sealed class Suggestion
{
        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("address")]
        public string Address { get; set; } = "";
}

public sealed class PalettePerson
{
        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("address")]
        public string Address { get; set; } = "";
}
