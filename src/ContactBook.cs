namespace Vellenor;

using System.Collections.Generic;
using System.Text.Json.Serialization;

/// <summary>
/// One contact as the contacts list shows it. Emails holds every address of the
/// contact in one string, separated by spaces.
/// </summary>
public sealed class ContactRow
{
        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("emails")]
        public string Emails { get; set; } = "";

        [JsonPropertyName("phone")]
        public string Phone { get; set; } = "";

        [JsonPropertyName("organization")]
        public string Organization { get; set; } = "";

        /// <summary>
        /// Whether the contact has a picture; merging prefers to keep such a card.
        /// </summary>
        [JsonPropertyName("photo")]
        public bool Photo { get; set; }
}

/// <summary>
/// One contact as the editor and a contacts file hold it. Its keys are those of
/// SaveContactRequest, which the editor recasts it into.
/// </summary>
public sealed class ContactEdit
{
        /// <summary>
        /// Empty for a contact that is not stored yet.
        /// </summary>
        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; } = "";

        /// <summary>
        /// Not shown; kept so that the save recast from this contact names the version it
        /// changes.
        /// </summary>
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

        [JsonPropertyName("emails")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Typed>>))]
        public List<Typed> Emails { get; set; } = new List<Typed>();

        [JsonPropertyName("phones")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Typed>>))]
        public List<Typed> Phones { get; set; } = new List<Typed>();

        [JsonPropertyName("urls")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Typed>>))]
        public List<Typed> Urls { get; set; } = new List<Typed>();

        [JsonPropertyName("addresses")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Address>>))]
        public List<Address> Addresses { get; set; } = new List<Address>();

        [JsonPropertyName("organization")]
        public string Organization { get; set; } = "";

        [JsonPropertyName("department")]
        public string Department { get; set; } = "";

        [JsonPropertyName("title")]
        public string Title { get; set; } = "";

        /// <summary>
        /// "1990-03-07", or "--03-07" without a year; empty for none.
        /// </summary>
        [JsonPropertyName("birthday")]
        public string Birthday { get; set; } = "";

        [JsonPropertyName("notes")]
        public string Notes { get; set; } = "";
}

/// <summary>
/// One stored contact opened for editing, with its picture as a data address.
/// </summary>
public sealed class ContactCard
{
        [JsonPropertyName("contact")]
        public ContactEdit Contact { get; set; } = new ContactEdit();

        [JsonPropertyName("photo")]
        public string Photo { get; set; } = "";
}

public sealed class ContactRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; } = "";
}

public sealed class ContactsRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";
}

public sealed class DeleteContactRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; } = "";
}

public sealed class ExportContactsRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";
}

public sealed class AddContactsRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("contacts")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<ContactEdit>>))]
        public List<ContactEdit> Contacts { get; set; } = new List<ContactEdit>();
}

/// <summary>
/// Merged counts the contacts folded into ones that were there already, rather than
/// added anew.
/// </summary>
public sealed class ContactsAdded
{
        [JsonPropertyName("added")]
        public long Added { get; set; }

        [JsonPropertyName("merged")]
        public long Merged { get; set; }
}

public sealed class ContactSaved
{
        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; } = "";
}

/// <summary>
/// Contacts that look like one person, and why they were put together.
/// </summary>
public sealed class ContactGroup
{
        [JsonPropertyName("why")]
        public string Why { get; set; } = "";

        [JsonPropertyName("contacts")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<ContactRow>>))]
        public List<ContactRow> Contacts { get; set; } = new List<ContactRow>();
}

/// <summary>
/// One merge: the contacts in Others are folded into Keep, all by resource name.
/// </summary>
public sealed class ContactMerge
{
        [JsonPropertyName("keep")]
        public string Keep { get; set; } = "";

        [JsonPropertyName("others")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Others { get; set; } = new List<string>();
}

public sealed class ContactRef
{
        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; } = "";
}

public sealed class MergeContactGroupsRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("merges")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<ContactMerge>>))]
        public List<ContactMerge> Merges { get; set; } = new List<ContactMerge>();
}

/// <summary>
/// The one merge, add, import or update running now. Kind is the word Merging.Bar
/// was made with, and Email the account it runs in.
/// </summary>
public sealed class MergeProgress
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("kind")]
        public string Kind { get; set; } = "";

        [JsonPropertyName("done")]
        public long Done { get; set; }

        /// <summary>
        /// Zero until the count is known.
        /// </summary>
        [JsonPropertyName("total")]
        public long Total { get; set; }
}

/// <summary>
/// A person whose contacts in two accounts differ in a detail only one of them can
/// keep. Copy and Id together name it.
/// </summary>
public sealed class ContactChoice
{
        [JsonPropertyName("copy")]
        public string Copy { get; set; } = "";

        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        [JsonPropertyName("why")]
        public string Why { get; set; } = "";

        /// <summary>
        /// Whether the copy goes both ways between the two accounts.
        /// </summary>
        [JsonPropertyName("both")]
        public bool Both { get; set; }

        [JsonPropertyName("sides")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<ContactSide>>))]
        public List<ContactSide> Sides { get; set; } = new List<ContactSide>();

        /// <summary>
        /// What the contact kept has from both, whichever is chosen.
        /// </summary>
        [JsonPropertyName("fromBoth")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> FromBoth { get; set; } = new List<string>();
}

/// <summary>
/// One account's contact in a ContactChoice. Emails holds every address in one string.
/// </summary>
public sealed class ContactSide
{
        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("emails")]
        public string Emails { get; set; } = "";

        [JsonPropertyName("phone")]
        public string Phone { get; set; } = "";

        [JsonPropertyName("organization")]
        public string Organization { get; set; } = "";

        /// <summary>
        /// What only this contact has, one line each.
        /// </summary>
        [JsonPropertyName("details")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Details { get; set; } = new List<string>();
}

public sealed class ContactPick
{
        [JsonPropertyName("copy")]
        public string Copy { get; set; } = "";

        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        /// <summary>
        /// The index of the side to keep, or 2 to merge both.
        /// </summary>
        [JsonPropertyName("keep")]
        public long Keep { get; set; }
}

/// <summary>
/// A new detail from mail for one contact. Also names the person's other contacts it
/// is offered to as well, and SamePerson the resource names of their contacts in Account.
/// </summary>
public sealed class ContactUpdate
{
        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; } = "";

        /// <summary>
        /// Groups the offers of one person; offers of one person arrive next to each
        /// other.
        /// </summary>
        [JsonPropertyName("person")]
        public string Person { get; set; } = "";

        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        [JsonPropertyName("field")]
        public string Field { get; set; } = "";

        [JsonPropertyName("key")]
        public string Key { get; set; } = "";

        [JsonPropertyName("current")]
        public string Current { get; set; } = "";

        [JsonPropertyName("value")]
        public string Value { get; set; } = "";

        /// <summary>
        /// Whether Value takes the place of Current rather than going beside it.
        /// </summary>
        [JsonPropertyName("replaces")]
        public bool Replaces { get; set; }

        [JsonPropertyName("mayRemove")]
        public bool MayRemove { get; set; }

        [JsonPropertyName("source")]
        public string Source { get; set; } = "";

        [JsonPropertyName("also")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<ContactRef>>))]
        public List<ContactRef> Also { get; set; } = new List<ContactRef>();

        [JsonPropertyName("samePerson")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> SamePerson { get; set; } = new List<string>();
}

public sealed class ContactUpdateChoice
{
        [JsonPropertyName("account")]
        public string Account { get; set; } = "";

        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; } = "";

        [JsonPropertyName("field")]
        public string Field { get; set; } = "";

        [JsonPropertyName("key")]
        public string Key { get; set; } = "";

        [JsonPropertyName("removeOld")]
        public bool RemoveOld { get; set; }
}

public sealed class ContactUpdatesForRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("resourceName")]
        public string ResourceName { get; set; } = "";
}
