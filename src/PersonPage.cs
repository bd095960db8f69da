/*
 * Maps the JSON for a person's page, for the details pulled from signatures, and for the reply
 * that lists those signatures, using System.Text.Json attributes to name each property. The
 * classes hold no logic: deserialization fills them and callers read them. Strings start empty and
 * lists start empty. Every list goes through LantarioNullAsEmpty. Only the FoundPerson and
 * FoundDetail members without initializers can be null after reading.
 */
using System.Collections.Generic;
using System.Text.Json.Serialization;
namespace Vellenor
{
    // What you know about someone - name, last message, contacts, events, and
    // messages.
    public sealed class PersonPage
    {
        [JsonPropertyName("address")]
        public string Address { get; set; } = "";

        [JsonPropertyName("received")]
        public long Received { get; set; }

        [JsonPropertyName("sent")]
        public long Sent { get; set; }

        [JsonPropertyName("first")]
        public long First { get; set; }

        [JsonPropertyName("last")]
        public long Last { get; set; }

        [JsonPropertyName("lastFrom")]
        public long LastFrom { get; set; }

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        /// <summary>
        /// LantarioNullAsEmpty keeps a JSON null from replacing the empty list, so callers can loop
        /// without a null check.
        /// </summary>
        [JsonPropertyName("addresses")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Addresses { get; set; } = new List<string>();

        /// <summary>
        /// Found has no initializer, unlike the other members here, so it stays null when the JSON
        /// leaves it out. Check it before use.
        /// </summary>
        [JsonPropertyName("found")]
        public FoundPerson Found { get; set; }

        [JsonPropertyName("line")]
        public string Line { get; set; } = "";

        [JsonPropertyName("contacts")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<PersonContact>>))]
        public List<PersonContact> Contacts { get; set; } = new List<PersonContact>();

        /// <summary>
        /// Conversations uses the same Row type that Results.Rows carries for list and search
        /// commands.
        /// </summary>
        [JsonPropertyName("conversations")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Row>>))]
        public List<Row> Conversations { get; set; } = new List<Row>();

        /// <summary>
        /// Upcoming and Past share the PersonEvent type and arrive as two separate JSON members.
        /// </summary>
        [JsonPropertyName("upcoming")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<PersonEvent>>))]
        public List<PersonEvent> Upcoming { get; set; } = new List<PersonEvent>();

        [JsonPropertyName("past")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<PersonEvent>>))]
        public List<PersonEvent> Past { get; set; } = new List<PersonEvent>();

        /// <summary>
        /// Mailbox starts as a new instance but has no null-as-empty converter, unlike the lists,
        /// so nothing here guards it against a JSON null.
        /// </summary>
        [JsonPropertyName("mailbox")]
        public Mailbox Mailbox { get; set; } = new Mailbox();
    }

    // The details pulled out of signatures, keyed by what they are.
    public sealed class PersonDetails
    {
        /// <summary>
        /// Each single detail has no initializer and is null when the JSON lacks it, while the
        /// lists below always start empty.
        /// </summary>
        [JsonPropertyName("title")]
        public FoundDetail Title { get; set; }

        [JsonPropertyName("organization")]
        public FoundDetail Organization { get; set; }

        [JsonPropertyName("department")]
        public FoundDetail Department { get; set; }

        [JsonPropertyName("pronouns")]
        public FoundDetail Pronouns { get; set; }

        [JsonPropertyName("birthday")]
        public FoundDetail Birthday { get; set; }

        /// <summary>
        /// Phones, emails, urls and addresses use FoundDetail, the same type as the single details
        /// above.
        /// </summary>
        [JsonPropertyName("phones")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<FoundDetail>>))]
        public List<FoundDetail> Phones { get; set; } = new List<FoundDetail>();

        [JsonPropertyName("emails")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<FoundDetail>>))]
        public List<FoundDetail> Emails { get; set; } = new List<FoundDetail>();

        [JsonPropertyName("urls")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<FoundDetail>>))]
        public List<FoundDetail> Urls { get; set; } = new List<FoundDetail>();

        [JsonPropertyName("addresses")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<FoundDetail>>))]
        public List<FoundDetail> Addresses { get; set; } = new List<FoundDetail>();
    }

    // The signatures found for a person and what was pulled out of them.
    public sealed class PersonFoundReply
    {
        [JsonPropertyName("signatures")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<FoundSignature>>))]
        public List<FoundSignature> Signatures { get; set; } = new List<FoundSignature>();

        /// <summary>
        /// Person starts as a new FoundPerson, unlike PersonPage.Found, so a reply with no person
        /// member still gives a non-null value.
        /// </summary>
        [JsonPropertyName("person")]
        public FoundPerson Person { get; set; } = new FoundPerson();
    }
}
