/*
 * Typed calls to a worker, each made by sending a fixed request name and a request object through
 * LantarioClient.CallAsync and turning the JSON reply into a result type. Each request has a pair
 * of extension methods: the overload without a token forwards to the other with a default
 * CancellationToken, and the other awaits CallAsync and passes the reply to the private Read
 * helper. Read returns default when the reply is absent or a JSON null, and every caller then
 * substitutes a freshly constructed instance of its result type. As a result, a shown method does
 * not hand its caller a null result. The class keeps no state, so calls are independent of each
 * other; any order a feature needs, such as preparing a migration before starting it, has to come
 * from the caller or the worker. ReadState deserializes an already received state element
 * directly, with the same fallback to a new Status.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Lantario;

namespace Vellenor;

/// <summary>
/// The client side of the worker's protocol: a typed method for
/// each kind of request.
/// </summary>
public static class WorkerApi
{
    /// The current state out of a reply that carries one.
    public static Status ReadState(JsonElement state) =>
        JsonSerializer.Deserialize<Status>(state) ?? new Status();

    /// <inheritdoc cref="WorkerApi.ActAsync(LantarioClient, ActRequest, CancellationToken)"/>
    public static Task<Status> ActAsync(this LantarioClient lantario, ActRequest request) => lantario.ActAsync(request, default);

    /// <summary>
    /// Act on conversations or events.
    /// </summary>
    public static async Task<Status> ActAsync(this LantarioClient lantario, ActRequest request, CancellationToken cancel)
    {
        // The request object is passed to CallAsync unchanged; this method neither checks nor
        // copies it. ConfigureAwait(false) lets the continuation resume on any thread, which is
        // harmless because the rest of the method only reads JSON.
        var reply = await lantario.CallAsync("act", request, cancel).ConfigureAwait(false);
        // If the reply is missing or a JSON null, Read returns null and the caller receives new
        // Status(), so it can read the result without a null check.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.AddAddinAsync(LantarioClient, AddAddinRequest, CancellationToken)"/>
    public static Task<Addin> AddAddinAsync(this LantarioClient lantario, AddAddinRequest request) => lantario.AddAddinAsync(request, default);

    /// <summary>
    /// Add an add-in.
    /// </summary>
    public static async Task<Addin> AddAddinAsync(this LantarioClient lantario, AddAddinRequest request, CancellationToken cancel)
    {
        // "addAddin" is the wire name the worker receives; renaming the C# method does not change
        // it.
        var reply = await lantario.CallAsync("addAddin", request, cancel).ConfigureAwait(false);
        // An empty reply becomes a newly constructed Addin, the same element type that AddinsAsync
        // returns in its list.
        return Read<Addin>(reply) ?? new Addin();
    }

    /// <inheritdoc cref="WorkerApi.AddContactsAsync(LantarioClient, AddContactsRequest, CancellationToken)"/>
    public static Task<ContactsAdded> AddContactsAsync(this LantarioClient lantario, AddContactsRequest request) => lantario.AddContactsAsync(request, default);

    /// <summary>
    /// Add people from messages into the contact list.
    /// </summary>
    public static async Task<ContactsAdded> AddContactsAsync(this LantarioClient lantario, AddContactsRequest request, CancellationToken cancel)
    {
        // Cancellation is passed straight through; if CallAsync throws or is cancelled, the
        // exception leaves this method before Read runs.
        var reply = await lantario.CallAsync("addContacts", request, cancel).ConfigureAwait(false);
        // ContactsAdded is read from the reply; when there is no reply body, a new ContactsAdded
        // is returned in its place.
        return Read<ContactsAdded>(reply) ?? new ContactsAdded();
    }

    /// <inheritdoc cref="WorkerApi.AddEventsAsync(LantarioClient, AddEventsRequest, CancellationToken)"/>
    public static Task<EventsAdded> AddEventsAsync(this LantarioClient lantario, AddEventsRequest request) => lantario.AddEventsAsync(request, default);

    /// <summary>
    /// Add the events from each message's calendar invites.
    /// </summary>
    public static async Task<EventsAdded> AddEventsAsync(this LantarioClient lantario, AddEventsRequest request, CancellationToken cancel)
    {
        // The request is sent under the name "addEvents", with the token supplied by the caller or
        // by the token-less overload.
        var reply = await lantario.CallAsync("addEvents", request, cancel).ConfigureAwait(false);
        // A null or JSON-null reply turns into new EventsAdded() rather than null.
        return Read<EventsAdded>(reply) ?? new EventsAdded();
    }

    /// <inheritdoc cref="WorkerApi.AddFoundPeopleAsync(LantarioClient, AddFoundPeopleRequest, CancellationToken)"/>
    public static Task<AddedPeople> AddFoundPeopleAsync(this LantarioClient lantario, AddFoundPeopleRequest request) => lantario.AddFoundPeopleAsync(request, default);

    /// <summary>
    /// Add found people to the contact list.
    /// </summary>
    public static async Task<AddedPeople> AddFoundPeopleAsync(this LantarioClient lantario, AddFoundPeopleRequest request, CancellationToken cancel)
    {
        // Sends "addFoundPeople"; the reply shape is the same AddedPeople type that
        // AddRuleNowAsync reads.
        var reply = await lantario.CallAsync("addFoundPeople", request, cancel).ConfigureAwait(false);
        // When Read gives back nothing, the caller still gets an AddedPeople object.
        return Read<AddedPeople>(reply) ?? new AddedPeople();
    }

    /// <inheritdoc cref="WorkerApi.AddImapAccountAsync(LantarioClient, AddImapAccountRequest, CancellationToken)"/>
    public static Task<Status> AddImapAccountAsync(this LantarioClient lantario, AddImapAccountRequest request) => lantario.AddImapAccountAsync(request, default);

    /// <summary>
    /// Add an IMAP email account.
    /// </summary>
    public static async Task<Status> AddImapAccountAsync(this LantarioClient lantario, AddImapAccountRequest request, CancellationToken cancel)
    {
        // The account details travel in the request object; this method adds nothing to them
        // before sending "addImapAccount".
        var reply = await lantario.CallAsync("addImapAccount", request, cancel).ConfigureAwait(false);
        // The reply is read as a Status, the type most of the setting and action requests here
        // share.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.AddRuleNowAsync(LantarioClient, AddRuleNowRequest, CancellationToken)"/>
    public static Task<AddedPeople> AddRuleNowAsync(this LantarioClient lantario, AddRuleNowRequest request) => lantario.AddRuleNowAsync(request, default);

    /// <summary>
    /// Add a rule now.
    /// </summary>
    public static async Task<AddedPeople> AddRuleNowAsync(this LantarioClient lantario, AddRuleNowRequest request, CancellationToken cancel)
    {
        // "addRuleNow" returns the same AddedPeople type as "addFoundPeople", so callers can
        // handle both replies with the same code.
        var reply = await lantario.CallAsync("addRuleNow", request, cancel).ConfigureAwait(false);
        // A missing reply gives a new AddedPeople instead of null.
        return Read<AddedPeople>(reply) ?? new AddedPeople();
    }

    /// <inheritdoc cref="WorkerApi.AddinAttachmentAsync(LantarioClient, AddinAttachmentRequest, CancellationToken)"/>
    public static Task<AttachmentContent> AddinAttachmentAsync(this LantarioClient lantario, AddinAttachmentRequest request) => lantario.AddinAttachmentAsync(request, default);

    /// <summary>
    /// An attachment's content, for an add-in to read.
    /// </summary>
    public static async Task<AttachmentContent> AddinAttachmentAsync(this LantarioClient lantario, AddinAttachmentRequest request, CancellationToken cancel)
    {
        // Sends "addinAttachment"; the request object goes out exactly as the caller built it.
        var reply = await lantario.CallAsync("addinAttachment", request, cancel).ConfigureAwait(false);
        // The reply is read as AttachmentContent; an empty reply yields a new AttachmentContent.
        return Read<AttachmentContent>(reply) ?? new AttachmentContent();
    }

    /// <inheritdoc cref="WorkerApi.AddinFileAsync(LantarioClient, AddinFileRequest, CancellationToken)"/>
    public static Task<SavedFile> AddinFileAsync(this LantarioClient lantario, AddinFileRequest request) => lantario.AddinFileAsync(request, default);

    /// <summary>
    /// A file for an add-in.
    /// </summary>
    public static async Task<SavedFile> AddinFileAsync(this LantarioClient lantario, AddinFileRequest request, CancellationToken cancel)
    {
        // "addinFile" replies with the SavedFile type that AttachmentAsync, ExportSnapshotAsync
        // and MessageFileAttachmentAsync also read.
        var reply = await lantario.CallAsync("addinFile", request, cancel).ConfigureAwait(false);
        // A JSON null from the worker becomes new SavedFile().
        return Read<SavedFile>(reply) ?? new SavedFile();
    }

    /// <inheritdoc cref="WorkerApi.AddinItemAsync(LantarioClient, AddinItemRequest, CancellationToken)"/>
    public static Task<AddinItem> AddinItemAsync(this LantarioClient lantario, AddinItemRequest request) => lantario.AddinItemAsync(request, default);

    /// <summary>
    /// The message an add-in asks about.
    /// </summary>
    public static async Task<AddinItem> AddinItemAsync(this LantarioClient lantario, AddinItemRequest request, CancellationToken cancel)
    {
        // The request is forwarded under "addinItem" with the caller's cancellation token.
        var reply = await lantario.CallAsync("addinItem", request, cancel).ConfigureAwait(false);
        // An absent reply is replaced by a new AddinItem, so callers can read its members without
        // checking for null.
        return Read<AddinItem>(reply) ?? new AddinItem();
    }

    /// <inheritdoc cref="WorkerApi.AddinReplyAsync(LantarioClient, AddinReplyRequest, CancellationToken)"/>
    public static Task<Answer> AddinReplyAsync(this LantarioClient lantario, AddinReplyRequest request) => lantario.AddinReplyAsync(request, default);

    /// <summary>
    /// Send an add-in's answer back.
    /// </summary>
    public static async Task<Answer> AddinReplyAsync(this LantarioClient lantario, AddinReplyRequest request, CancellationToken cancel)
    {
        // "addinReply" replies with an Answer, the same type that AnswerAsync and NewDraftAsync
        // read.
        var reply = await lantario.CallAsync("addinReply", request, cancel).ConfigureAwait(false);
        // If Read returns null, a new Answer is handed back instead.
        return Read<Answer>(reply) ?? new Answer();
    }

    /// <inheritdoc cref="WorkerApi.AddinShimAsync(LantarioClient, CancellationToken)"/>
    public static Task<Script> AddinShimAsync(this LantarioClient lantario) => lantario.AddinShimAsync(default);

    /// <summary>
    /// The script that keeps an add-in's page and the worker talking.
    /// </summary>
    public static async Task<Script> AddinShimAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // This request has no parameters, so a new Empty object is sent as the body under
        // "addinShim".
        var reply = await lantario.CallAsync("addinShim", new Empty(), cancel).ConfigureAwait(false);
        // The reply is read as a Script; a missing reply gives a new Script.
        return Read<Script>(reply) ?? new Script();
    }

    /// <inheritdoc cref="WorkerApi.AddinsAsync(LantarioClient, CancellationToken)"/>
    public static Task<List<Addin>> AddinsAsync(this LantarioClient lantario) => lantario.AddinsAsync(default);

    /// <summary>
    /// The installed add-ins.
    /// </summary>
    public static async Task<List<Addin>> AddinsAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "addins" takes no parameters, so an Empty body is sent.
        var reply = await lantario.CallAsync("addins", new Empty(), cancel).ConfigureAwait(false);
        // A null or JSON-null reply yields an empty List of Addin, so a foreach over the result
        // runs zero times instead of throwing.
        return Read<List<Addin>>(reply) ?? new List<Addin>();
    }

    /// <inheritdoc cref="WorkerApi.AnswerAsync(LantarioClient, AnswerRequest, CancellationToken)"/>
    public static Task<Answer> AnswerAsync(this LantarioClient lantario, AnswerRequest request) => lantario.AnswerAsync(request, default);

    /// <summary>
    /// Send an answer to the worker.
    /// </summary>
    public static async Task<Answer> AnswerAsync(this LantarioClient lantario, AnswerRequest request, CancellationToken cancel)
    {
        // Sends "answer" with the caller's request unchanged.
        var reply = await lantario.CallAsync("answer", request, cancel).ConfigureAwait(false);
        // The reply type is Answer, which AddinReplyAsync and NewDraftAsync also return; an empty
        // reply becomes new Answer().
        return Read<Answer>(reply) ?? new Answer();
    }

    /// <inheritdoc cref="WorkerApi.AnswerAPIRequestAsync(LantarioClient, AnswerAPIRequestRequest, CancellationToken)"/>
    public static Task<Status> AnswerAPIRequestAsync(this LantarioClient lantario, AnswerAPIRequestRequest request) => lantario.AnswerAPIRequestAsync(request, default);

    /// <summary>
    /// Answer an API request.
    /// </summary>
    public static async Task<Status> AnswerAPIRequestAsync(this LantarioClient lantario, AnswerAPIRequestRequest request, CancellationToken cancel)
    {
        // Sends "answerAPIRequest"; the request object is not inspected here.
        var reply = await lantario.CallAsync("answerAPIRequest", request, cancel).ConfigureAwait(false);
        // The reply is read as a Status, falling back to new Status() when there is none.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.ApplyContactUpdatesAsync(LantarioClient, ApplyContactUpdatesRequest, CancellationToken)"/>
    public static Task<UpdatesApplied> ApplyContactUpdatesAsync(this LantarioClient lantario, ApplyContactUpdatesRequest request) => lantario.ApplyContactUpdatesAsync(request, default);

    /// <summary>
    /// Apply chosen suggested changes to contact records.
    /// </summary>
    public static async Task<UpdatesApplied> ApplyContactUpdatesAsync(this LantarioClient lantario, ApplyContactUpdatesRequest request, CancellationToken cancel)
    {
        // "applyContactUpdates" is the counterpart of ContactUpdatesAsync and
        // ContactUpdatesForAsync, whose ContactUpdate lists describe the updates this request acts
        // on.
        var reply = await lantario.CallAsync("applyContactUpdates", request, cancel).ConfigureAwait(false);
        // A missing reply gives a new UpdatesApplied.
        return Read<UpdatesApplied>(reply) ?? new UpdatesApplied();
    }

    /// <inheritdoc cref="WorkerApi.ApplyTemplateAsync(LantarioClient, ApplyTemplateRequest, CancellationToken)"/>
    public static Task<Draft> ApplyTemplateAsync(this LantarioClient lantario, ApplyTemplateRequest request) => lantario.ApplyTemplateAsync(request, default);

    /// <summary>
    /// A new draft that applies a template to a message.
    /// </summary>
    public static async Task<Draft> ApplyTemplateAsync(this LantarioClient lantario, ApplyTemplateRequest request, CancellationToken cancel)
    {
        // Sends "applyTemplate" under the caller's token.
        var reply = await lantario.CallAsync("applyTemplate", request, cancel).ConfigureAwait(false);
        // The reply is read as a Draft, the same type UnsendAsync returns; a null reply gives new
        // Draft().
        return Read<Draft>(reply) ?? new Draft();
    }

    /// <inheritdoc cref="WorkerApi.AttachmentAsync(LantarioClient, AttachmentRequest, CancellationToken)"/>
    public static Task<SavedFile> AttachmentAsync(this LantarioClient lantario, AttachmentRequest request) => lantario.AttachmentAsync(request, default);

    /// <summary>
    /// An attachment, saved to a file.
    /// </summary>
    public static async Task<SavedFile> AttachmentAsync(this LantarioClient lantario, AttachmentRequest request, CancellationToken cancel)
    {
        // "attachment" replies with a SavedFile, like AddinFileAsync and
        // MessageFileAttachmentAsync.
        var reply = await lantario.CallAsync("attachment", request, cancel).ConfigureAwait(false);
        // When the worker sends nothing, a new SavedFile is returned, so callers should not take
        // its presence as proof that a file was written.
        return Read<SavedFile>(reply) ?? new SavedFile();
    }

    /// <inheritdoc cref="WorkerApi.AutoAddedPeopleAsync(LantarioClient, AutoAddedPeopleRequest, CancellationToken)"/>
    public static Task<List<AutoAddedPerson>> AutoAddedPeopleAsync(this LantarioClient lantario, AutoAddedPeopleRequest request) => lantario.AutoAddedPeopleAsync(request, default);

    /// <summary>
    /// The people added automatically.
    /// </summary>
    public static async Task<List<AutoAddedPerson>> AutoAddedPeopleAsync(this LantarioClient lantario, AutoAddedPeopleRequest request, CancellationToken cancel)
    {
        // Sends "autoAddedPeople" with the filter the caller put in the request.
        var reply = await lantario.CallAsync("autoAddedPeople", request, cancel).ConfigureAwait(false);
        // No reply yields an empty List of AutoAddedPerson, so a count of zero can mean either no
        // matches or no reply body.
        return Read<List<AutoAddedPerson>>(reply) ?? new List<AutoAddedPerson>();
    }

    /// <inheritdoc cref="WorkerApi.AvatarsAsync(LantarioClient, AvatarsRequest, CancellationToken)"/>
    public static Task<Dictionary<string, Avatar>> AvatarsAsync(this LantarioClient lantario, AvatarsRequest request) => lantario.AvatarsAsync(request, default);

    /// <summary>
    /// Profile photos for people.
    /// </summary>
    public static async Task<Dictionary<string, Avatar>> AvatarsAsync(this LantarioClient lantario, AvatarsRequest request, CancellationToken cancel)
    {
        // "avatars" replies with a JSON object, which Read turns into a dictionary keyed by
        // string.
        var reply = await lantario.CallAsync("avatars", request, cancel).ConfigureAwait(false);
        // A missing reply gives an empty dictionary, so TryGetValue returns false for every key
        // instead of the lookup failing on null.
        return Read<Dictionary<string, Avatar>>(reply) ?? new Dictionary<string, Avatar>();
    }

    /// <inheritdoc cref="WorkerApi.BackupNowAsync(LantarioClient, BackupNowRequest, CancellationToken)"/>
    public static Task<Status> BackupNowAsync(this LantarioClient lantario, BackupNowRequest request) => lantario.BackupNowAsync(request, default);

    /// <summary>
    /// Back the store up, now.
    /// </summary>
    public static async Task<Status> BackupNowAsync(this LantarioClient lantario, BackupNowRequest request, CancellationToken cancel)
    {
        // Sends "backupNow" along with any options in the request.
        var reply = await lantario.CallAsync("backupNow", request, cancel).ConfigureAwait(false);
        // A Status is read from the reply, or a new Status is used when there is none.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.CalendarViewAsync(LantarioClient, CalendarViewRequest, CancellationToken)"/>
    public static Task<CalendarView> CalendarViewAsync(this LantarioClient lantario, CalendarViewRequest request) => lantario.CalendarViewAsync(request, default);

    /// <summary>
    /// The calendar view.
    /// </summary>
    public static async Task<CalendarView> CalendarViewAsync(this LantarioClient lantario, CalendarViewRequest request, CancellationToken cancel)
    {
        // The request is sent under "calendarView" with the caller's token.
        var reply = await lantario.CallAsync("calendarView", request, cancel).ConfigureAwait(false);
        // The reply is read into a CalendarView, replaced by a new CalendarView if it is null.
        return Read<CalendarView>(reply) ?? new CalendarView();
    }

    /// <inheritdoc cref="WorkerApi.CalendarsAsync(LantarioClient, CalendarsRequest, CancellationToken)"/>
    public static Task<List<CalendarInfo>> CalendarsAsync(this LantarioClient lantario, CalendarsRequest request) => lantario.CalendarsAsync(request, default);

    /// <summary>
    /// The calendars of an account.
    /// </summary>
    public static async Task<List<CalendarInfo>> CalendarsAsync(this LantarioClient lantario, CalendarsRequest request, CancellationToken cancel)
    {
        // Sends "calendars"; the request's contents are passed through without checks.
        var reply = await lantario.CallAsync("calendars", request, cancel).ConfigureAwait(false);
        // An empty reply yields an empty List of CalendarInfo rather than null.
        return Read<List<CalendarInfo>>(reply) ?? new List<CalendarInfo>();
    }

    /// <inheritdoc cref="WorkerApi.CancelMigrationAsync(LantarioClient, CancellationToken)"/>
    public static Task<Status> CancelMigrationAsync(this LantarioClient lantario) => lantario.CancelMigrationAsync(default);

    /// <summary>
    /// Abandon a migration being prepared.
    /// </summary>
    public static async Task<Status> CancelMigrationAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "cancelMigration" takes no arguments, so a new Empty body is sent.
        var reply = await lantario.CallAsync("cancelMigration", new Empty(), cancel).ConfigureAwait(false);
        // A missing reply still gives the caller a Status object.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.CancelSignInAsync(LantarioClient, CancellationToken)"/>
    public static Task<Status> CancelSignInAsync(this LantarioClient lantario) => lantario.CancelSignInAsync(default);

    /// <summary>
    /// Stop waiting for a sign-in that hasn't finished.
    /// </summary>
    public static async Task<Status> CancelSignInAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "cancelSignIn" has no parameters and sends Empty, like the other parameterless requests
        // here.
        var reply = await lantario.CallAsync("cancelSignIn", new Empty(), cancel).ConfigureAwait(false);
        // The reply is read as Status, with new Status() when there is nothing to read.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.ChangeVaultAsync(LantarioClient, ChangeVaultRequest, CancellationToken)"/>
    public static Task<RecoveryKey> ChangeVaultAsync(this LantarioClient lantario, ChangeVaultRequest request) => lantario.ChangeVaultAsync(request, default);

    /// <summary>
    /// Change the vault's password.
    /// </summary>
    public static async Task<RecoveryKey> ChangeVaultAsync(this LantarioClient lantario, ChangeVaultRequest request, CancellationToken cancel)
    {
        // Sends "changeVault"; it shares its RecoveryKey reply type with SetUpVaultAsync.
        var reply = await lantario.CallAsync("changeVault", request, cancel).ConfigureAwait(false);
        // If there is no reply body, a new RecoveryKey is returned, so callers cannot assume it
        // holds a key.
        return Read<RecoveryKey>(reply) ?? new RecoveryKey();
    }

    /// <inheritdoc cref="WorkerApi.CheckBackupAsync(LantarioClient, CheckBackupRequest, CancellationToken)"/>
    public static Task<Status> CheckBackupAsync(this LantarioClient lantario, CheckBackupRequest request) => lantario.CheckBackupAsync(request, default);

    /// <summary>
    /// Check a backup.
    /// </summary>
    public static async Task<Status> CheckBackupAsync(this LantarioClient lantario, CheckBackupRequest request, CancellationToken cancel)
    {
        // The request is sent under "checkBackup".
        var reply = await lantario.CallAsync("checkBackup", request, cancel).ConfigureAwait(false);
        // The reply is read as a Status, with new Status() when it is absent.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.ChooseContactsAsync(LantarioClient, ChooseContactsRequest, CancellationToken)"/>
    public static Task<Status> ChooseContactsAsync(this LantarioClient lantario, ChooseContactsRequest request) => lantario.ChooseContactsAsync(request, default);

    /// <summary>
    /// Choose contacts.
    /// </summary>
    public static async Task<Status> ChooseContactsAsync(this LantarioClient lantario, ChooseContactsRequest request, CancellationToken cancel)
    {
        // Sends "chooseContacts" with the caller's selection exactly as built.
        var reply = await lantario.CallAsync("chooseContacts", request, cancel).ConfigureAwait(false);
        // A null reply becomes new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.CleanUpAsync(LantarioClient, CleanUpRequest, CancellationToken)"/>
    public static Task<CleanedUp> CleanUpAsync(this LantarioClient lantario, CleanUpRequest request) => lantario.CleanUpAsync(request, default);

    /// <summary>
    /// Clean up the store.
    /// </summary>
    public static async Task<CleanedUp> CleanUpAsync(this LantarioClient lantario, CleanUpRequest request, CancellationToken cancel)
    {
        // "cleanUp" is sent with the caller's options and token.
        var reply = await lantario.CallAsync("cleanUp", request, cancel).ConfigureAwait(false);
        // The reply is read as CleanedUp; a missing body gives new CleanedUp().
        return Read<CleanedUp>(reply) ?? new CleanedUp();
    }

    /// <inheritdoc cref="WorkerApi.ClearMigrationAsync(LantarioClient, CancellationToken)"/>
    public static Task<Status> ClearMigrationAsync(this LantarioClient lantario) => lantario.ClearMigrationAsync(default);

    /// <summary>
    /// Clear a finished migration.
    /// </summary>
    public static async Task<Status> ClearMigrationAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "clearMigration" has no parameters, so an Empty body goes out.
        var reply = await lantario.CallAsync("clearMigration", new Empty(), cancel).ConfigureAwait(false);
        // A Status is returned even if the reply is empty.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.ContactAsync(LantarioClient, ContactRequest, CancellationToken)"/>
    public static Task<ContactCard> ContactAsync(this LantarioClient lantario, ContactRequest request) => lantario.ContactAsync(request, default);

    /// <summary>
    /// One contact's card.
    /// </summary>
    public static async Task<ContactCard> ContactAsync(this LantarioClient lantario, ContactRequest request, CancellationToken cancel)
    {
        // Sends "contact" to fetch a single contact's card.
        var reply = await lantario.CallAsync("contact", request, cancel).ConfigureAwait(false);
        // The reply is read as a ContactCard; a null reply becomes a new ContactCard.
        return Read<ContactCard>(reply) ?? new ContactCard();
    }

    /// <inheritdoc cref="WorkerApi.ContactGroupsAsync(LantarioClient, ContactGroupsRequest, CancellationToken)"/>
    public static Task<List<MigrationGroup>> ContactGroupsAsync(this LantarioClient lantario, ContactGroupsRequest request) => lantario.ContactGroupsAsync(request, default);

    /// <summary>
    /// Groups of contacts.
    /// </summary>
    public static async Task<List<MigrationGroup>> ContactGroupsAsync(this LantarioClient lantario, ContactGroupsRequest request, CancellationToken cancel)
    {
        // "contactGroups" is sent with the caller's request object.
        var reply = await lantario.CallAsync("contactGroups", request, cancel).ConfigureAwait(false);
        // The reply is read as a List of MigrationGroup, not ContactGroup; an empty reply gives an
        // empty list.
        return Read<List<MigrationGroup>>(reply) ?? new List<MigrationGroup>();
    }

    /// <inheritdoc cref="WorkerApi.ContactUpdatesAsync(LantarioClient, ContactUpdatesRequest, CancellationToken)"/>
    public static Task<List<ContactUpdate>> ContactUpdatesAsync(this LantarioClient lantario, ContactUpdatesRequest request) => lantario.ContactUpdatesAsync(request, default);

    /// <summary>
    /// Suggested updates for contact records.
    /// </summary>
    public static async Task<List<ContactUpdate>> ContactUpdatesAsync(this LantarioClient lantario, ContactUpdatesRequest request, CancellationToken cancel)
    {
        // Sends "contactUpdates"; ContactUpdatesForAsync reads the same list type through a
        // different request name.
        var reply = await lantario.CallAsync("contactUpdates", request, cancel).ConfigureAwait(false);
        // No reply gives an empty List of ContactUpdate.
        return Read<List<ContactUpdate>>(reply) ?? new List<ContactUpdate>();
    }

    /// <inheritdoc cref="WorkerApi.ContactUpdatesForAsync(LantarioClient, ContactUpdatesForRequest, CancellationToken)"/>
    public static Task<List<ContactUpdate>> ContactUpdatesForAsync(this LantarioClient lantario, ContactUpdatesForRequest request) => lantario.ContactUpdatesForAsync(request, default);

    /// <summary>
    /// Suggested updates for one contact record.
    /// </summary>
    public static async Task<List<ContactUpdate>> ContactUpdatesForAsync(this LantarioClient lantario, ContactUpdatesForRequest request, CancellationToken cancel)
    {
        // "contactUpdatesFor" is the single-record variant, sent with the caller's request.
        var reply = await lantario.CallAsync("contactUpdatesFor", request, cancel).ConfigureAwait(false);
        // The same ContactUpdate list shape as ContactUpdatesAsync; a null reply gives an empty
        // list.
        return Read<List<ContactUpdate>>(reply) ?? new List<ContactUpdate>();
    }

    /// <inheritdoc cref="WorkerApi.ContactsAsync(LantarioClient, ContactsRequest, CancellationToken)"/>
    public static Task<List<ContactRow>> ContactsAsync(this LantarioClient lantario, ContactsRequest request) => lantario.ContactsAsync(request, default);

    /// <summary>
    /// The contact list.
    /// </summary>
    public static async Task<List<ContactRow>> ContactsAsync(this LantarioClient lantario, ContactsRequest request, CancellationToken cancel)
    {
        // Sends "contacts" with whatever paging or filter the request holds.
        var reply = await lantario.CallAsync("contacts", request, cancel).ConfigureAwait(false);
        // An empty reply yields an empty List of ContactRow.
        return Read<List<ContactRow>>(reply) ?? new List<ContactRow>();
    }

    /// <inheritdoc cref="WorkerApi.ControlMigrationAsync(LantarioClient, ControlMigrationRequest, CancellationToken)"/>
    public static Task<Status> ControlMigrationAsync(this LantarioClient lantario, ControlMigrationRequest request) => lantario.ControlMigrationAsync(request, default);

    /// <summary>
    /// Control a running migration.
    /// </summary>
    public static async Task<Status> ControlMigrationAsync(this LantarioClient lantario, ControlMigrationRequest request, CancellationToken cancel)
    {
        // "controlMigration" carries its instruction in the request object.
        var reply = await lantario.CallAsync("controlMigration", request, cancel).ConfigureAwait(false);
        // A missing reply becomes new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.ConversationPrintAsync(LantarioClient, ConversationPrintRequest, CancellationToken)"/>
    public static Task<Page> ConversationPrintAsync(this LantarioClient lantario, ConversationPrintRequest request) => lantario.ConversationPrintAsync(request, default);

    /// <summary>
    /// A conversation's page for printing.
    /// </summary>
    public static async Task<Page> ConversationPrintAsync(this LantarioClient lantario, ConversationPrintRequest request, CancellationToken cancel)
    {
        // Sends "conversationPrint", which replies with the same Page type as EditorPageAsync.
        var reply = await lantario.CallAsync("conversationPrint", request, cancel).ConfigureAwait(false);
        // If Read returns null, a new Page is handed back.
        return Read<Page>(reply) ?? new Page();
    }

    /// <inheritdoc cref="WorkerApi.CopyNowAsync(LantarioClient, CopyNowRequest, CancellationToken)"/>
    public static Task<Status> CopyNowAsync(this LantarioClient lantario, CopyNowRequest request) => lantario.CopyNowAsync(request, default);

    /// <summary>
    /// Start copying now.
    /// </summary>
    public static async Task<Status> CopyNowAsync(this LantarioClient lantario, CopyNowRequest request, CancellationToken cancel)
    {
        // The request is sent as "copyNow" with the caller's token.
        var reply = await lantario.CallAsync("copyNow", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, defaulting to a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.CreateFolderAsync(LantarioClient, CreateFolderRequest, CancellationToken)"/>
    public static Task<FolderCreated> CreateFolderAsync(this LantarioClient lantario, CreateFolderRequest request) => lantario.CreateFolderAsync(request, default);

    /// <summary>
    /// Create a new mailbox.
    /// </summary>
    public static async Task<FolderCreated> CreateFolderAsync(this LantarioClient lantario, CreateFolderRequest request, CancellationToken cancel)
    {
        // Sends "createFolder"; the folder details are in the request.
        var reply = await lantario.CallAsync("createFolder", request, cancel).ConfigureAwait(false);
        // The reply is read as FolderCreated; a null reply gives new FolderCreated().
        return Read<FolderCreated>(reply) ?? new FolderCreated();
    }

    /// <inheritdoc cref="WorkerApi.DeleteContactAsync(LantarioClient, DeleteContactRequest, CancellationToken)"/>
    public static Task<Status> DeleteContactAsync(this LantarioClient lantario, DeleteContactRequest request) => lantario.DeleteContactAsync(request, default);

    /// <summary>
    /// Delete contacts.
    /// </summary>
    public static async Task<Status> DeleteContactAsync(this LantarioClient lantario, DeleteContactRequest request, CancellationToken cancel)
    {
        // "deleteContact" is sent with the caller's request; nothing is checked on this side.
        var reply = await lantario.CallAsync("deleteContact", request, cancel).ConfigureAwait(false);
        // A missing reply still yields a Status object.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.DeleteDraftAsync(LantarioClient, DeleteDraftRequest, CancellationToken)"/>
    public static Task<Status> DeleteDraftAsync(this LantarioClient lantario, DeleteDraftRequest request) => lantario.DeleteDraftAsync(request, default);

    /// <summary>
    /// Delete unsent drafts.
    /// </summary>
    public static async Task<Status> DeleteDraftAsync(this LantarioClient lantario, DeleteDraftRequest request, CancellationToken cancel)
    {
        // Sends "deleteDraft" under the caller's token.
        var reply = await lantario.CallAsync("deleteDraft", request, cancel).ConfigureAwait(false);
        // Status is read from the reply, or newly constructed when there is none.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.DeleteEventAsync(LantarioClient, DeleteEventRequest, CancellationToken)"/>
    public static Task<Status> DeleteEventAsync(this LantarioClient lantario, DeleteEventRequest request) => lantario.DeleteEventAsync(request, default);

    /// <summary>
    /// Remove events from the store.
    /// </summary>
    public static async Task<Status> DeleteEventAsync(this LantarioClient lantario, DeleteEventRequest request, CancellationToken cancel)
    {
        // "deleteEvent" goes out with the request unchanged.
        var reply = await lantario.CallAsync("deleteEvent", request, cancel).ConfigureAwait(false);
        // A null reply becomes new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.DeleteFolderAsync(LantarioClient, DeleteFolderRequest, CancellationToken)"/>
    public static Task<Status> DeleteFolderAsync(this LantarioClient lantario, DeleteFolderRequest request) => lantario.DeleteFolderAsync(request, default);

    /// <summary>
    /// Remove mailboxes.
    /// </summary>
    public static async Task<Status> DeleteFolderAsync(this LantarioClient lantario, DeleteFolderRequest request, CancellationToken cancel)
    {
        // Sends "deleteFolder" with the caller's request.
        var reply = await lantario.CallAsync("deleteFolder", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, with a new one when it is empty.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.DeleteRuleAsync(LantarioClient, DeleteRuleRequest, CancellationToken)"/>
    public static Task<Status> DeleteRuleAsync(this LantarioClient lantario, DeleteRuleRequest request) => lantario.DeleteRuleAsync(request, default);

    /// <summary>
    /// Delete rules.
    /// </summary>
    public static async Task<Status> DeleteRuleAsync(this LantarioClient lantario, DeleteRuleRequest request, CancellationToken cancel)
    {
        // "deleteRule" removes what SaveRuleAsync stores; the request goes out as given.
        var reply = await lantario.CallAsync("deleteRule", request, cancel).ConfigureAwait(false);
        // An empty reply yields a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.DeleteSearchAsync(LantarioClient, DeleteSearchRequest, CancellationToken)"/>
    public static Task<Status> DeleteSearchAsync(this LantarioClient lantario, DeleteSearchRequest request) => lantario.DeleteSearchAsync(request, default);

    /// <summary>
    /// Delete saved searches.
    /// </summary>
    public static async Task<Status> DeleteSearchAsync(this LantarioClient lantario, DeleteSearchRequest request, CancellationToken cancel)
    {
        // Sends "deleteSearch", the counterpart of SaveSearchAsync.
        var reply = await lantario.CallAsync("deleteSearch", request, cancel).ConfigureAwait(false);
        // The reply is read as a Status, or defaulted to a new one.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.DeleteTemplateAsync(LantarioClient, DeleteTemplateRequest, CancellationToken)"/>
    public static Task<Status> DeleteTemplateAsync(this LantarioClient lantario, DeleteTemplateRequest request) => lantario.DeleteTemplateAsync(request, default);

    /// <summary>
    /// Delete a template.
    /// </summary>
    public static async Task<Status> DeleteTemplateAsync(this LantarioClient lantario, DeleteTemplateRequest request, CancellationToken cancel)
    {
        // "deleteTemplate" is sent with the caller's request and token.
        var reply = await lantario.CallAsync("deleteTemplate", request, cancel).ConfigureAwait(false);
        // A missing reply gives new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.DuplicateContactsAsync(LantarioClient, DuplicateContactsRequest, CancellationToken)"/>
    public static Task<List<ContactGroup>> DuplicateContactsAsync(this LantarioClient lantario, DuplicateContactsRequest request) => lantario.DuplicateContactsAsync(request, default);

    /// <summary>
    /// Contact records that look like duplicates.
    /// </summary>
    public static async Task<List<ContactGroup>> DuplicateContactsAsync(this LantarioClient lantario, DuplicateContactsRequest request, CancellationToken cancel)
    {
        // Sends "duplicateContacts"; its ContactGroup list is a different type from the
        // MigrationGroup list that ContactGroupsAsync reads.
        var reply = await lantario.CallAsync("duplicateContacts", request, cancel).ConfigureAwait(false);
        // A null reply yields an empty List of ContactGroup.
        return Read<List<ContactGroup>>(reply) ?? new List<ContactGroup>();
    }

    /// <inheritdoc cref="WorkerApi.DuplicateEventsAsync(LantarioClient, DuplicateEventsRequest, CancellationToken)"/>
    public static Task<List<EventGroup>> DuplicateEventsAsync(this LantarioClient lantario, DuplicateEventsRequest request) => lantario.DuplicateEventsAsync(request, default);

    /// <summary>
    /// Events that look like duplicates.
    /// </summary>
    public static async Task<List<EventGroup>> DuplicateEventsAsync(this LantarioClient lantario, DuplicateEventsRequest request, CancellationToken cancel)
    {
        // "duplicateEvents" is sent with the caller's request.
        var reply = await lantario.CallAsync("duplicateEvents", request, cancel).ConfigureAwait(false);
        // An empty reply gives an empty List of EventGroup.
        return Read<List<EventGroup>>(reply) ?? new List<EventGroup>();
    }

    /// <inheritdoc cref="WorkerApi.DuplicatesAsync(LantarioClient, DuplicatesRequest, CancellationToken)"/>
    public static Task<List<DuplicateGroup>> DuplicatesAsync(this LantarioClient lantario, DuplicatesRequest request) => lantario.DuplicatesAsync(request, default);

    /// <summary>
    /// Groups of duplicate messages.
    /// </summary>
    public static async Task<List<DuplicateGroup>> DuplicatesAsync(this LantarioClient lantario, DuplicatesRequest request, CancellationToken cancel)
    {
        // Sends "duplicates", the message-level counterpart of the contact and event duplicate
        // requests.
        var reply = await lantario.CallAsync("duplicates", request, cancel).ConfigureAwait(false);
        // The reply is read as a List of DuplicateGroup; no reply gives an empty list.
        return Read<List<DuplicateGroup>>(reply) ?? new List<DuplicateGroup>();
    }

    /// <inheritdoc cref="WorkerApi.EditorPageAsync(LantarioClient, CancellationToken)"/>
    public static Task<Page> EditorPageAsync(this LantarioClient lantario) => lantario.EditorPageAsync(default);

    /// <summary>
    /// The editor's whole page.
    /// </summary>
    public static async Task<Page> EditorPageAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "editorPage" takes no arguments, so an Empty body is sent.
        var reply = await lantario.CallAsync("editorPage", new Empty(), cancel).ConfigureAwait(false);
        // The reply is read as a Page; a missing reply becomes a new Page.
        return Read<Page>(reply) ?? new Page();
    }

    /// <inheritdoc cref="WorkerApi.EventMailAsync(LantarioClient, EventMailRequest, CancellationToken)"/>
    public static Task<List<Row>> EventMailAsync(this LantarioClient lantario, EventMailRequest request) => lantario.EventMailAsync(request, default);

    /// <summary>
    /// The mail related to an event.
    /// </summary>
    public static async Task<List<Row>> EventMailAsync(this LantarioClient lantario, EventMailRequest request, CancellationToken cancel)
    {
        // Sends "eventMail"; its List of Row shares the element type that SystemSearchAsync
        // returns.
        var reply = await lantario.CallAsync("eventMail", request, cancel).ConfigureAwait(false);
        // A null reply gives an empty List of Row.
        return Read<List<Row>>(reply) ?? new List<Row>();
    }

    /// <inheritdoc cref="WorkerApi.ExportCalendarsAsync(LantarioClient, ExportCalendarsRequest, CancellationToken)"/>
    public static Task<Exported> ExportCalendarsAsync(this LantarioClient lantario, ExportCalendarsRequest request) => lantario.ExportCalendarsAsync(request, default);

    /// <summary>
    /// Export calendars.
    /// </summary>
    public static async Task<Exported> ExportCalendarsAsync(this LantarioClient lantario, ExportCalendarsRequest request, CancellationToken cancel)
    {
        // "exportCalendars" replies with the same Exported type as the contact and mbox exports.
        var reply = await lantario.CallAsync("exportCalendars", request, cancel).ConfigureAwait(false);
        // If there is no reply, a new Exported is returned.
        return Read<Exported>(reply) ?? new Exported();
    }

    /// <inheritdoc cref="WorkerApi.ExportContactsAsync(LantarioClient, ExportContactsRequest, CancellationToken)"/>
    public static Task<Exported> ExportContactsAsync(this LantarioClient lantario, ExportContactsRequest request) => lantario.ExportContactsAsync(request, default);

    /// <summary>
    /// Export contacts.
    /// </summary>
    public static async Task<Exported> ExportContactsAsync(this LantarioClient lantario, ExportContactsRequest request, CancellationToken cancel)
    {
        // Sends "exportContacts" with the caller's options.
        var reply = await lantario.CallAsync("exportContacts", request, cancel).ConfigureAwait(false);
        // The reply is read as Exported, defaulting to a new instance.
        return Read<Exported>(reply) ?? new Exported();
    }

    /// <inheritdoc cref="WorkerApi.ExportMboxAsync(LantarioClient, ExportMboxRequest, CancellationToken)"/>
    public static Task<Exported> ExportMboxAsync(this LantarioClient lantario, ExportMboxRequest request) => lantario.ExportMboxAsync(request, default);

    /// <summary>
    /// Export mail as .mbox.
    /// </summary>
    public static async Task<Exported> ExportMboxAsync(this LantarioClient lantario, ExportMboxRequest request, CancellationToken cancel)
    {
        // "exportMbox" is sent under the caller's token.
        var reply = await lantario.CallAsync("exportMbox", request, cancel).ConfigureAwait(false);
        // An empty reply becomes new Exported(), the same fallback as the other two exports.
        return Read<Exported>(reply) ?? new Exported();
    }

    /// <inheritdoc cref="WorkerApi.ExportSnapshotAsync(LantarioClient, ExportSnapshotRequest, CancellationToken)"/>
    public static Task<SavedFile> ExportSnapshotAsync(this LantarioClient lantario, ExportSnapshotRequest request) => lantario.ExportSnapshotAsync(request, default);

    /// <summary>
    /// Export a snapshot to a file, and say where it is.
    /// </summary>
    public static async Task<SavedFile> ExportSnapshotAsync(this LantarioClient lantario, ExportSnapshotRequest request, CancellationToken cancel)
    {
        // Sends "exportSnapshot", which replies with SavedFile rather than the Exported type the
        // other exports use.
        var reply = await lantario.CallAsync("exportSnapshot", request, cancel).ConfigureAwait(false);
        // A null reply gives a new SavedFile.
        return Read<SavedFile>(reply) ?? new SavedFile();
    }

    /// <inheritdoc cref="WorkerApi.ExportTakeoutAsync(LantarioClient, ExportTakeoutRequest, CancellationToken)"/>
    public static Task<Status> ExportTakeoutAsync(this LantarioClient lantario, ExportTakeoutRequest request) => lantario.ExportTakeoutAsync(request, default);

    /// <summary>
    /// Start a Takeout export.
    /// </summary>
    public static async Task<Status> ExportTakeoutAsync(this LantarioClient lantario, ExportTakeoutRequest request, CancellationToken cancel)
    {
        // "exportTakeout" replies with only a Status, unlike the other exports.
        var reply = await lantario.CallAsync("exportTakeout", request, cancel).ConfigureAwait(false);
        // A missing reply yields new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.FileThumbnailAsync(LantarioClient, FileThumbnailRequest, CancellationToken)"/>
    public static Task<Thumbnail> FileThumbnailAsync(this LantarioClient lantario, FileThumbnailRequest request) => lantario.FileThumbnailAsync(request, default);

    /// <summary>
    /// A small thumbnail of a kept file.
    /// </summary>
    public static async Task<Thumbnail> FileThumbnailAsync(this LantarioClient lantario, FileThumbnailRequest request, CancellationToken cancel)
    {
        // Sends "fileThumbnail" for one file; FileThumbnailsAsync is the list form.
        var reply = await lantario.CallAsync("fileThumbnail", request, cancel).ConfigureAwait(false);
        // The reply is read as a Thumbnail; a null reply becomes a new Thumbnail.
        return Read<Thumbnail>(reply) ?? new Thumbnail();
    }

    /// <inheritdoc cref="WorkerApi.FileThumbnailsAsync(LantarioClient, FileThumbnailsRequest, CancellationToken)"/>
    public static Task<List<FileThumb>> FileThumbnailsAsync(this LantarioClient lantario, FileThumbnailsRequest request) => lantario.FileThumbnailsAsync(request, default);

    /// <summary>
    /// Thumbnails for a list of files.
    /// </summary>
    public static async Task<List<FileThumb>> FileThumbnailsAsync(this LantarioClient lantario, FileThumbnailsRequest request, CancellationToken cancel)
    {
        // "fileThumbnails" is sent with the list of files in the request.
        var reply = await lantario.CallAsync("fileThumbnails", request, cancel).ConfigureAwait(false);
        // An empty reply gives an empty List of FileThumb.
        return Read<List<FileThumb>>(reply) ?? new List<FileThumb>();
    }

    /// <inheritdoc cref="WorkerApi.FilesAsync(LantarioClient, FilesRequest, CancellationToken)"/>
    public static Task<FileList> FilesAsync(this LantarioClient lantario, FilesRequest request) => lantario.FilesAsync(request, default);

    /// <summary>
    /// The kept files.
    /// </summary>
    public static async Task<FileList> FilesAsync(this LantarioClient lantario, FilesRequest request, CancellationToken cancel)
    {
        // Sends "files" with the caller's request.
        var reply = await lantario.CallAsync("files", request, cancel).ConfigureAwait(false);
        // The reply is read as a FileList, or a new FileList when absent.
        return Read<FileList>(reply) ?? new FileList();
    }

    /// <inheritdoc cref="WorkerApi.FilesPageAsync(LantarioClient, FilesPageRequest, CancellationToken)"/>
    public static Task<FilePage> FilesPageAsync(this LantarioClient lantario, FilesPageRequest request) => lantario.FilesPageAsync(request, default);

    /// <summary>
    /// A page of the kept files.
    /// </summary>
    public static async Task<FilePage> FilesPageAsync(this LantarioClient lantario, FilesPageRequest request, CancellationToken cancel)
    {
        // "filesPage" is the paged variant of "files", with paging in the request object.
        var reply = await lantario.CallAsync("filesPage", request, cancel).ConfigureAwait(false);
        // A null reply yields a new FilePage.
        return Read<FilePage>(reply) ?? new FilePage();
    }

    /// <inheritdoc cref="WorkerApi.FoundPhotoAsync(LantarioClient, FoundPhotoRequest, CancellationToken)"/>
    public static Task<FoundPhotoReply> FoundPhotoAsync(this LantarioClient lantario, FoundPhotoRequest request) => lantario.FoundPhotoAsync(request, default);

    /// <summary>
    /// The photo for a found person.
    /// </summary>
    public static async Task<FoundPhotoReply> FoundPhotoAsync(this LantarioClient lantario, FoundPhotoRequest request, CancellationToken cancel)
    {
        // Sends "foundPhoto" under the caller's token.
        var reply = await lantario.CallAsync("foundPhoto", request, cancel).ConfigureAwait(false);
        // The reply is read as FoundPhotoReply; an empty reply gives a new one.
        return Read<FoundPhotoReply>(reply) ?? new FoundPhotoReply();
    }

    /// <inheritdoc cref="WorkerApi.FreeTimesAsync(LantarioClient, FreeTimesRequest, CancellationToken)"/>
    public static Task<FreeTimes> FreeTimesAsync(this LantarioClient lantario, FreeTimesRequest request) => lantario.FreeTimesAsync(request, default);

    /// <summary>
    /// Times when none of the invitees is busy.
    /// </summary>
    public static async Task<FreeTimes> FreeTimesAsync(this LantarioClient lantario, FreeTimesRequest request, CancellationToken cancel)
    {
        // "freeTimes" carries the invitees and range in the request.
        var reply = await lantario.CallAsync("freeTimes", request, cancel).ConfigureAwait(false);
        // A missing reply becomes new FreeTimes().
        return Read<FreeTimes>(reply) ?? new FreeTimes();
    }

    /// <inheritdoc cref="WorkerApi.IdentitiesAsync(LantarioClient, IdentitiesRequest, CancellationToken)"/>
    public static Task<List<Identity>> IdentitiesAsync(this LantarioClient lantario, IdentitiesRequest request) => lantario.IdentitiesAsync(request, default);

    /// <summary>
    /// The identities of the accounts.
    /// </summary>
    public static async Task<List<Identity>> IdentitiesAsync(this LantarioClient lantario, IdentitiesRequest request, CancellationToken cancel)
    {
        // Sends "identities" with the caller's request.
        var reply = await lantario.CallAsync("identities", request, cancel).ConfigureAwait(false);
        // A null reply gives an empty List of Identity.
        return Read<List<Identity>>(reply) ?? new List<Identity>();
    }

    /// <inheritdoc cref="WorkerApi.IgnoreContactUpdatesAsync(LantarioClient, IgnoreContactUpdatesRequest, CancellationToken)"/>
    public static Task<Status> IgnoreContactUpdatesAsync(this LantarioClient lantario, IgnoreContactUpdatesRequest request) => lantario.IgnoreContactUpdatesAsync(request, default);

    /// <summary>
    /// Set updates aside without applying them.
    /// </summary>
    public static async Task<Status> IgnoreContactUpdatesAsync(this LantarioClient lantario, IgnoreContactUpdatesRequest request, CancellationToken cancel)
    {
        // "ignoreContactUpdates" is the alternative to ApplyContactUpdatesAsync and is sent with
        // the request unchanged.
        var reply = await lantario.CallAsync("ignoreContactUpdates", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new Status when there is none.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.ImageRuleAsync(LantarioClient, ImageRuleRequest, CancellationToken)"/>
    public static Task<Status> ImageRuleAsync(this LantarioClient lantario, ImageRuleRequest request) => lantario.ImageRuleAsync(request, default);

    /// <summary>
    /// Apply an image rule.
    /// </summary>
    public static async Task<Status> ImageRuleAsync(this LantarioClient lantario, ImageRuleRequest request, CancellationToken cancel)
    {
        // Sends "imageRule" with the caller's request.
        var reply = await lantario.CallAsync("imageRule", request, cancel).ConfigureAwait(false);
        // An empty reply yields new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.ImapPresetsAsync(LantarioClient, CancellationToken)"/>
    public static Task<List<Preset>> ImapPresetsAsync(this LantarioClient lantario) => lantario.ImapPresetsAsync(default);

    /// <summary>
    /// The known IMAP server presets.
    /// </summary>
    public static async Task<List<Preset>> ImapPresetsAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "imapPresets" has no parameters and sends Empty.
        var reply = await lantario.CallAsync("imapPresets", new Empty(), cancel).ConfigureAwait(false);
        // No reply gives an empty List of Preset.
        return Read<List<Preset>>(reply) ?? new List<Preset>();
    }

    /// <inheritdoc cref="WorkerApi.ImportLinkedInAsync(LantarioClient, ImportLinkedInRequest, CancellationToken)"/>
    public static Task<Imported> ImportLinkedInAsync(this LantarioClient lantario, ImportLinkedInRequest request) => lantario.ImportLinkedInAsync(request, default);

    /// <summary>
    /// Import a LinkedIn export.
    /// </summary>
    public static async Task<Imported> ImportLinkedInAsync(this LantarioClient lantario, ImportLinkedInRequest request, CancellationToken cancel)
    {
        // Sends "importLinkedIn"; ReadLinkedInExportAsync and MatchLinkedInAsync are the related
        // LinkedIn requests.
        var reply = await lantario.CallAsync("importLinkedIn", request, cancel).ConfigureAwait(false);
        // The reply is read as Imported; a null reply becomes a new Imported.
        return Read<Imported>(reply) ?? new Imported();
    }

    /// <inheritdoc cref="WorkerApi.ImportTakeoutAsync(LantarioClient, ImportTakeoutRequest, CancellationToken)"/>
    public static Task<Status> ImportTakeoutAsync(this LantarioClient lantario, ImportTakeoutRequest request) => lantario.ImportTakeoutAsync(request, default);

    /// <summary>
    /// Start reading a Takeout export.
    /// </summary>
    public static async Task<Status> ImportTakeoutAsync(this LantarioClient lantario, ImportTakeoutRequest request, CancellationToken cancel)
    {
        // "importTakeout" is sent with the caller's request and token.
        var reply = await lantario.CallAsync("importTakeout", request, cancel).ConfigureAwait(false);
        // A missing reply gives new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.LabelsAsync(LantarioClient, LabelsRequest, CancellationToken)"/>
    public static Task<List<LabelCount>> LabelsAsync(this LantarioClient lantario, LabelsRequest request) => lantario.LabelsAsync(request, default);

    /// <summary>
    /// Labels and their counts.
    /// </summary>
    public static async Task<List<LabelCount>> LabelsAsync(this LantarioClient lantario, LabelsRequest request, CancellationToken cancel)
    {
        // Sends "labels" with the caller's request.
        var reply = await lantario.CallAsync("labels", request, cancel).ConfigureAwait(false);
        // An empty reply yields an empty List of LabelCount.
        return Read<List<LabelCount>>(reply) ?? new List<LabelCount>();
    }

    /// <inheritdoc cref="WorkerApi.LocalTimeOfAsync(LantarioClient, LocalTimeOfRequest, CancellationToken)"/>
    public static Task<LocalTimeReply> LocalTimeOfAsync(this LantarioClient lantario, LocalTimeOfRequest request) => lantario.LocalTimeOfAsync(request, default);

    /// <summary>
    /// A place's local time right now.
    /// </summary>
    public static async Task<LocalTimeReply> LocalTimeOfAsync(this LantarioClient lantario, LocalTimeOfRequest request, CancellationToken cancel)
    {
        // "localTimeOf" is sent with the place given in the request.
        var reply = await lantario.CallAsync("localTimeOf", request, cancel).ConfigureAwait(false);
        // The reply is read as LocalTimeReply; a null reply gives a new LocalTimeReply.
        return Read<LocalTimeReply>(reply) ?? new LocalTimeReply();
    }

    /// <inheritdoc cref="WorkerApi.MailboxesAsync(LantarioClient, MailboxesRequest, CancellationToken)"/>
    public static Task<Sidebar> MailboxesAsync(this LantarioClient lantario, MailboxesRequest request) => lantario.MailboxesAsync(request, default);

    /// <summary>
    /// The mailboxes for the sidebar.
    /// </summary>
    public static async Task<Sidebar> MailboxesAsync(this LantarioClient lantario, MailboxesRequest request, CancellationToken cancel)
    {
        // Sends "mailboxes", whose reply is read as a Sidebar rather than a list.
        var reply = await lantario.CallAsync("mailboxes", request, cancel).ConfigureAwait(false);
        // If Read returns null, a new Sidebar is returned.
        return Read<Sidebar>(reply) ?? new Sidebar();
    }

    /// <inheritdoc cref="WorkerApi.MatchLinkedInAsync(LantarioClient, MatchLinkedInRequest, CancellationToken)"/>
    public static Task<LinkedInMatched> MatchLinkedInAsync(this LantarioClient lantario, MatchLinkedInRequest request) => lantario.MatchLinkedInAsync(request, default);

    /// <summary>
    /// Match a LinkedIn export's people to the store.
    /// </summary>
    public static async Task<LinkedInMatched> MatchLinkedInAsync(this LantarioClient lantario, MatchLinkedInRequest request, CancellationToken cancel)
    {
        // "matchLinkedIn" is sent with the caller's request.
        var reply = await lantario.CallAsync("matchLinkedIn", request, cancel).ConfigureAwait(false);
        // The reply is read as LinkedInMatched, defaulting to a new instance.
        return Read<LinkedInMatched>(reply) ?? new LinkedInMatched();
    }

    /// <inheritdoc cref="WorkerApi.MeaningPendingAsync(LantarioClient, MeaningPendingRequest, CancellationToken)"/>
    public static Task<List<MeaningItem>> MeaningPendingAsync(this LantarioClient lantario, MeaningPendingRequest request) => lantario.MeaningPendingAsync(request, default);

    /// <summary>
    /// The items still waiting for meanings.
    /// </summary>
    public static async Task<List<MeaningItem>> MeaningPendingAsync(this LantarioClient lantario, MeaningPendingRequest request, CancellationToken cancel)
    {
        // Sends "meaningPending" under the caller's token.
        var reply = await lantario.CallAsync("meaningPending", request, cancel).ConfigureAwait(false);
        // An empty reply gives an empty List of MeaningItem.
        return Read<List<MeaningItem>>(reply) ?? new List<MeaningItem>();
    }

    /// <inheritdoc cref="WorkerApi.MeaningProgressAsync(LantarioClient, MeaningProgressRequest, CancellationToken)"/>
    public static Task<MeaningProgress> MeaningProgressAsync(this LantarioClient lantario, MeaningProgressRequest request) => lantario.MeaningProgressAsync(request, default);

    /// <summary>
    /// Progress with meanings.
    /// </summary>
    public static async Task<MeaningProgress> MeaningProgressAsync(this LantarioClient lantario, MeaningProgressRequest request, CancellationToken cancel)
    {
        // "meaningProgress" is sent with the caller's request.
        var reply = await lantario.CallAsync("meaningProgress", request, cancel).ConfigureAwait(false);
        // A null reply yields a new MeaningProgress.
        return Read<MeaningProgress>(reply) ?? new MeaningProgress();
    }

    /// <inheritdoc cref="WorkerApi.MergeContactGroupsAsync(LantarioClient, MergeContactGroupsRequest, CancellationToken)"/>
    public static Task<Status> MergeContactGroupsAsync(this LantarioClient lantario, MergeContactGroupsRequest request) => lantario.MergeContactGroupsAsync(request, default);

    /// <summary>
    /// Merge groups of duplicate contacts.
    /// </summary>
    public static async Task<Status> MergeContactGroupsAsync(this LantarioClient lantario, MergeContactGroupsRequest request, CancellationToken cancel)
    {
        // Sends "mergeContactGroups"; the groups come from the caller, for example from
        // DuplicateContactsAsync.
        var reply = await lantario.CallAsync("mergeContactGroups", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new Status when there is none.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.MergeEventGroupsAsync(LantarioClient, MergeEventGroupsRequest, CancellationToken)"/>
    public static Task<Status> MergeEventGroupsAsync(this LantarioClient lantario, MergeEventGroupsRequest request) => lantario.MergeEventGroupsAsync(request, default);

    /// <summary>
    /// Merge groups of duplicate events.
    /// </summary>
    public static async Task<Status> MergeEventGroupsAsync(this LantarioClient lantario, MergeEventGroupsRequest request, CancellationToken cancel)
    {
        // "mergeEventGroups" is the event counterpart of "mergeContactGroups".
        var reply = await lantario.CallAsync("mergeEventGroups", request, cancel).ConfigureAwait(false);
        // A missing reply becomes new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.MergeIdenticalContactsAsync(LantarioClient, MergeIdenticalContactsRequest, CancellationToken)"/>
    public static Task<MergedIdentical> MergeIdenticalContactsAsync(this LantarioClient lantario, MergeIdenticalContactsRequest request) => lantario.MergeIdenticalContactsAsync(request, default);

    /// <summary>
    /// Merge identical contact records.
    /// </summary>
    public static async Task<MergedIdentical> MergeIdenticalContactsAsync(this LantarioClient lantario, MergeIdenticalContactsRequest request, CancellationToken cancel)
    {
        // Sends "mergeIdenticalContacts" with the caller's request.
        var reply = await lantario.CallAsync("mergeIdenticalContacts", request, cancel).ConfigureAwait(false);
        // The reply is read as MergedIdentical; an empty reply gives a new one.
        return Read<MergedIdentical>(reply) ?? new MergedIdentical();
    }

    /// <inheritdoc cref="WorkerApi.MessageAsync(LantarioClient, MessageRequest, CancellationToken)"/>
    public static Task<Reading> MessageAsync(this LantarioClient lantario, MessageRequest request) => lantario.MessageAsync(request, default);

    /// <summary>
    /// A message, by its id.
    /// </summary>
    public static async Task<Reading> MessageAsync(this LantarioClient lantario, MessageRequest request, CancellationToken cancel)
    {
        // "message" shares its Reading reply type with OpenMessageFileAsync.
        var reply = await lantario.CallAsync("message", request, cancel).ConfigureAwait(false);
        // A null reply yields a new Reading.
        return Read<Reading>(reply) ?? new Reading();
    }

    /// <inheritdoc cref="WorkerApi.MessageFileAttachmentAsync(LantarioClient, MessageFileAttachmentRequest, CancellationToken)"/>
    public static Task<SavedFile> MessageFileAttachmentAsync(this LantarioClient lantario, MessageFileAttachmentRequest request) => lantario.MessageFileAttachmentAsync(request, default);

    /// <summary>
    /// A file attachment's content, extracted to a file of its own.
    /// </summary>
    public static async Task<SavedFile> MessageFileAttachmentAsync(this LantarioClient lantario, MessageFileAttachmentRequest request, CancellationToken cancel)
    {
        // Sends "messageFileAttachment" with the caller's request.
        var reply = await lantario.CallAsync("messageFileAttachment", request, cancel).ConfigureAwait(false);
        // The reply is read as SavedFile; no reply gives a new SavedFile.
        return Read<SavedFile>(reply) ?? new SavedFile();
    }

    /// <inheritdoc cref="WorkerApi.MigrationChoicesAsync(LantarioClient, MigrationChoicesRequest, CancellationToken)"/>
    public static Task<MigrationChoices> MigrationChoicesAsync(this LantarioClient lantario, MigrationChoicesRequest request) => lantario.MigrationChoicesAsync(request, default);

    /// <summary>
    /// The choices a migration offers.
    /// </summary>
    public static async Task<MigrationChoices> MigrationChoicesAsync(this LantarioClient lantario, MigrationChoicesRequest request, CancellationToken cancel)
    {
        // "migrationChoices" is sent with the caller's request and token.
        var reply = await lantario.CallAsync("migrationChoices", request, cancel).ConfigureAwait(false);
        // A missing reply becomes new MigrationChoices().
        return Read<MigrationChoices>(reply) ?? new MigrationChoices();
    }

    /// <inheritdoc cref="WorkerApi.MigrationPreviewAsync(LantarioClient, MigrationPreviewRequest, CancellationToken)"/>
    public static Task<MigrationPreview> MigrationPreviewAsync(this LantarioClient lantario, MigrationPreviewRequest request) => lantario.MigrationPreviewAsync(request, default);

    /// <summary>
    /// What a migration would bring in.
    /// </summary>
    public static async Task<MigrationPreview> MigrationPreviewAsync(this LantarioClient lantario, MigrationPreviewRequest request, CancellationToken cancel)
    {
        // Sends "migrationPreview" with the caller's choices in the request.
        var reply = await lantario.CallAsync("migrationPreview", request, cancel).ConfigureAwait(false);
        // The reply is read as MigrationPreview, or a new one when absent.
        return Read<MigrationPreview>(reply) ?? new MigrationPreview();
    }

    /// <inheritdoc cref="WorkerApi.MinePeopleAsync(LantarioClient, MinePeopleRequest, CancellationToken)"/>
    public static Task<Status> MinePeopleAsync(this LantarioClient lantario, MinePeopleRequest request) => lantario.MinePeopleAsync(request, default);

    /// <summary>
    /// Find people in the store's messages.
    /// </summary>
    public static async Task<Status> MinePeopleAsync(this LantarioClient lantario, MinePeopleRequest request, CancellationToken cancel)
    {
        // "minePeople" is sent with the caller's request.
        var reply = await lantario.CallAsync("minePeople", request, cancel).ConfigureAwait(false);
        // An empty reply gives new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.MoreMailAsync(LantarioClient, MoreMailRequest, CancellationToken)"/>
    public static Task<MoreFound> MoreMailAsync(this LantarioClient lantario, MoreMailRequest request) => lantario.MoreMailAsync(request, default);

    /// <summary>
    /// The next batch of mail found.
    /// </summary>
    public static async Task<MoreFound> MoreMailAsync(this LantarioClient lantario, MoreMailRequest request, CancellationToken cancel)
    {
        // Sends "moreMail"; its request object carries whatever tells the worker which batch comes
        // next.
        var reply = await lantario.CallAsync("moreMail", request, cancel).ConfigureAwait(false);
        // A null reply yields a new MoreFound.
        return Read<MoreFound>(reply) ?? new MoreFound();
    }

    /// <inheritdoc cref="WorkerApi.NewDraftAsync(LantarioClient, NewDraftRequest, CancellationToken)"/>
    public static Task<Answer> NewDraftAsync(this LantarioClient lantario, NewDraftRequest request) => lantario.NewDraftAsync(request, default);

    /// <summary>
    /// A new draft.
    /// </summary>
    public static async Task<Answer> NewDraftAsync(this LantarioClient lantario, NewDraftRequest request, CancellationToken cancel)
    {
        // "newDraft" replies with an Answer, like AnswerAsync and AddinReplyAsync, rather than a
        // Draft.
        var reply = await lantario.CallAsync("newDraft", request, cancel).ConfigureAwait(false);
        // If there is no reply, a new Answer is returned.
        return Read<Answer>(reply) ?? new Answer();
    }

    /// <inheritdoc cref="WorkerApi.NotSamePersonAsync(LantarioClient, NotSamePersonRequest, CancellationToken)"/>
    public static Task<Status> NotSamePersonAsync(this LantarioClient lantario, NotSamePersonRequest request) => lantario.NotSamePersonAsync(request, default);

    /// <summary>
    /// Record a pair of names as two different people.
    /// </summary>
    public static async Task<Status> NotSamePersonAsync(this LantarioClient lantario, NotSamePersonRequest request, CancellationToken cancel)
    {
        // Sends "notSamePerson" with the pair in the request.
        var reply = await lantario.CallAsync("notSamePerson", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, with a new Status when it is empty.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.OccurrencesAsync(LantarioClient, OccurrencesRequest, CancellationToken)"/>
    public static Task<List<Occurrence>> OccurrencesAsync(this LantarioClient lantario, OccurrencesRequest request) => lantario.OccurrencesAsync(request, default);

    /// <summary>
    /// The occurrences of events.
    /// </summary>
    public static async Task<List<Occurrence>> OccurrencesAsync(this LantarioClient lantario, OccurrencesRequest request, CancellationToken cancel)
    {
        // "occurrences" is sent with the caller's request.
        var reply = await lantario.CallAsync("occurrences", request, cancel).ConfigureAwait(false);
        // A missing reply gives an empty List of Occurrence.
        return Read<List<Occurrence>>(reply) ?? new List<Occurrence>();
    }

    /// <inheritdoc cref="WorkerApi.OpenMessageFileAsync(LantarioClient, OpenMessageFileRequest, CancellationToken)"/>
    public static Task<Reading> OpenMessageFileAsync(this LantarioClient lantario, OpenMessageFileRequest request) => lantario.OpenMessageFileAsync(request, default);

    /// <summary>
    /// Open a message from a file on disk.
    /// </summary>
    public static async Task<Reading> OpenMessageFileAsync(this LantarioClient lantario, OpenMessageFileRequest request, CancellationToken cancel)
    {
        // Sends "openMessageFile", which replies with the same Reading type as MessageAsync.
        var reply = await lantario.CallAsync("openMessageFile", request, cancel).ConfigureAwait(false);
        // A null reply becomes a new Reading.
        return Read<Reading>(reply) ?? new Reading();
    }

    /// <inheritdoc cref="WorkerApi.OutboxAsync(LantarioClient, OutboxRequest, CancellationToken)"/>
    public static Task<List<OutboxItem>> OutboxAsync(this LantarioClient lantario, OutboxRequest request) => lantario.OutboxAsync(request, default);

    /// <summary>
    /// Messages waiting to go out.
    /// </summary>
    public static async Task<List<OutboxItem>> OutboxAsync(this LantarioClient lantario, OutboxRequest request, CancellationToken cancel)
    {
        // "outbox" is sent with the caller's request.
        var reply = await lantario.CallAsync("outbox", request, cancel).ConfigureAwait(false);
        // An empty reply yields an empty List of OutboxItem.
        return Read<List<OutboxItem>>(reply) ?? new List<OutboxItem>();
    }

    /// <inheritdoc cref="WorkerApi.PaletteAsync(LantarioClient, PaletteRequest, CancellationToken)"/>
    public static Task<Palette> PaletteAsync(this LantarioClient lantario, PaletteRequest request) => lantario.PaletteAsync(request, default);

    /// <summary>
    /// What the command palette finds for its text: folders, people and messages.
    /// </summary>
    public static async Task<Palette> PaletteAsync(this LantarioClient lantario, PaletteRequest request, CancellationToken cancel)
    {
        // Sends "palette" with the typed text in the request.
        var reply = await lantario.CallAsync("palette", request, cancel).ConfigureAwait(false);
        // The reply is read as a Palette; no reply gives a new Palette.
        return Read<Palette>(reply) ?? new Palette();
    }

    /// <inheritdoc cref="WorkerApi.ParseMailtoAsync(LantarioClient, ParseMailtoRequest, CancellationToken)"/>
    public static Task<Mailto> ParseMailtoAsync(this LantarioClient lantario, ParseMailtoRequest request) => lantario.ParseMailtoAsync(request, default);

    /// <summary>
    /// A mailto address, spelled out.
    /// </summary>
    public static async Task<Mailto> ParseMailtoAsync(this LantarioClient lantario, ParseMailtoRequest request, CancellationToken cancel)
    {
        // "parseMailto" sends the address in the request.
        var reply = await lantario.CallAsync("parseMailto", request, cancel).ConfigureAwait(false);
        // A null reply becomes a new Mailto.
        return Read<Mailto>(reply) ?? new Mailto();
    }

    /// <inheritdoc cref="WorkerApi.PauseCopyingAsync(LantarioClient, PauseCopyingRequest, CancellationToken)"/>
    public static Task<Status> PauseCopyingAsync(this LantarioClient lantario, PauseCopyingRequest request) => lantario.PauseCopyingAsync(request, default);

    /// <summary>
    /// Pause or resume copying.
    /// </summary>
    public static async Task<Status> PauseCopyingAsync(this LantarioClient lantario, PauseCopyingRequest request, CancellationToken cancel)
    {
        // Sends "pauseCopying"; the request object carries the pause-or-resume choice.
        var reply = await lantario.CallAsync("pauseCopying", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.PauseMigrationAsync(LantarioClient, CancellationToken)"/>
    public static Task<Status> PauseMigrationAsync(this LantarioClient lantario) => lantario.PauseMigrationAsync(default);

    /// <summary>
    /// Pause the running migration.
    /// </summary>
    public static async Task<Status> PauseMigrationAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "pauseMigration" takes no parameters, so Empty is sent; ResumeMigrationAsync has the
        // same shape.
        var reply = await lantario.CallAsync("pauseMigration", new Empty(), cancel).ConfigureAwait(false);
        // A missing reply gives new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.PdfCheckAsync(LantarioClient, PdfCheckRequest, CancellationToken)"/>
    public static Task<Status> PdfCheckAsync(this LantarioClient lantario, PdfCheckRequest request) => lantario.PdfCheckAsync(request, default);

    /// <summary>
    /// Check the saved PDFs.
    /// </summary>
    public static async Task<Status> PdfCheckAsync(this LantarioClient lantario, PdfCheckRequest request, CancellationToken cancel)
    {
        // Sends "pdfCheck" with the caller's request.
        var reply = await lantario.CallAsync("pdfCheck", request, cancel).ConfigureAwait(false);
        // An empty reply yields a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.PdfSaveDoneAsync(LantarioClient, PdfSaveDoneRequest, CancellationToken)"/>
    public static Task<Status> PdfSaveDoneAsync(this LantarioClient lantario, PdfSaveDoneRequest request) => lantario.PdfSaveDoneAsync(request, default);

    /// <summary>
    /// Record the messages a PDF save covered.
    /// </summary>
    public static async Task<Status> PdfSaveDoneAsync(this LantarioClient lantario, PdfSaveDoneRequest request, CancellationToken cancel)
    {
        // "pdfSaveDone" is sent with the list of covered messages in the request.
        var reply = await lantario.CallAsync("pdfSaveDone", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, defaulting to a new one.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.PdfSaveForgetAsync(LantarioClient, PdfSaveForgetRequest, CancellationToken)"/>
    public static Task<Status> PdfSaveForgetAsync(this LantarioClient lantario, PdfSaveForgetRequest request) => lantario.PdfSaveForgetAsync(request, default);

    /// <summary>
    /// Forget a saved mailbox's record.
    /// </summary>
    public static async Task<Status> PdfSaveForgetAsync(this LantarioClient lantario, PdfSaveForgetRequest request, CancellationToken cancel)
    {
        // Sends "pdfSaveForget" with the caller's request.
        var reply = await lantario.CallAsync("pdfSaveForget", request, cancel).ConfigureAwait(false);
        // A null reply becomes new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.PdfSaveInAsync(LantarioClient, PdfSaveInRequest, CancellationToken)"/>
    public static Task<PDFSave> PdfSaveInAsync(this LantarioClient lantario, PdfSaveInRequest request) => lantario.PdfSaveInAsync(request, default);

    /// <summary>
    /// Set the folder PDFs are saved in.
    /// </summary>
    public static async Task<PDFSave> PdfSaveInAsync(this LantarioClient lantario, PdfSaveInRequest request, CancellationToken cancel)
    {
        // "pdfSaveIn" replies with a PDFSave rather than a Status.
        var reply = await lantario.CallAsync("pdfSaveIn", request, cancel).ConfigureAwait(false);
        // If Read returns null, a new PDFSave is returned.
        return Read<PDFSave>(reply) ?? new PDFSave();
    }

    /// <inheritdoc cref="WorkerApi.PdfSaveMissingAsync(LantarioClient, PdfSaveMissingRequest, CancellationToken)"/>
    public static Task<Status> PdfSaveMissingAsync(this LantarioClient lantario, PdfSaveMissingRequest request) => lantario.PdfSaveMissingAsync(request, default);

    /// <summary>
    /// Save the PDFs that are missing.
    /// </summary>
    public static async Task<Status> PdfSaveMissingAsync(this LantarioClient lantario, PdfSaveMissingRequest request, CancellationToken cancel)
    {
        // Sends "pdfSaveMissing" with the caller's request.
        var reply = await lantario.CallAsync("pdfSaveMissing", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new Status when empty.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.PdfSaveNextAsync(LantarioClient, PdfSaveNextRequest, CancellationToken)"/>
    public static Task<PDFPages> PdfSaveNextAsync(this LantarioClient lantario, PdfSaveNextRequest request) => lantario.PdfSaveNextAsync(request, default);

    /// <summary>
    /// The next set of pages to save.
    /// </summary>
    public static async Task<PDFPages> PdfSaveNextAsync(this LantarioClient lantario, PdfSaveNextRequest request, CancellationToken cancel)
    {
        // "pdfSaveNext" is sent with the caller's request and token.
        var reply = await lantario.CallAsync("pdfSaveNext", request, cancel).ConfigureAwait(false);
        // A missing reply gives a new PDFPages, so the caller still has an object to inspect.
        return Read<PDFPages>(reply) ?? new PDFPages();
    }

    /// <inheritdoc cref="WorkerApi.PdfSaveNowAsync(LantarioClient, PdfSaveNowRequest, CancellationToken)"/>
    public static Task<Status> PdfSaveNowAsync(this LantarioClient lantario, PdfSaveNowRequest request) => lantario.PdfSaveNowAsync(request, default);

    /// <summary>
    /// Start saving PDFs now.
    /// </summary>
    public static async Task<Status> PdfSaveNowAsync(this LantarioClient lantario, PdfSaveNowRequest request, CancellationToken cancel)
    {
        // Sends "pdfSaveNow" with the caller's request.
        var reply = await lantario.CallAsync("pdfSaveNow", request, cancel).ConfigureAwait(false);
        // An empty reply yields new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.PdfSavePauseAsync(LantarioClient, PdfSavePauseRequest, CancellationToken)"/>
    public static Task<Status> PdfSavePauseAsync(this LantarioClient lantario, PdfSavePauseRequest request) => lantario.PdfSavePauseAsync(request, default);

    /// <summary>
    /// Pause or resume saving.
    /// </summary>
    public static async Task<Status> PdfSavePauseAsync(this LantarioClient lantario, PdfSavePauseRequest request, CancellationToken cancel)
    {
        // "pdfSavePause" carries the pause-or-resume choice in the request.
        var reply = await lantario.CallAsync("pdfSavePause", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, with a new one as fallback.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.PdfSavePlanAsync(LantarioClient, PdfSavePlanRequest, CancellationToken)"/>
    public static Task<PDFPlan> PdfSavePlanAsync(this LantarioClient lantario, PdfSavePlanRequest request) => lantario.PdfSavePlanAsync(request, default);

    /// <summary>
    /// The plan for saving PDFs.
    /// </summary>
    public static async Task<PDFPlan> PdfSavePlanAsync(this LantarioClient lantario, PdfSavePlanRequest request, CancellationToken cancel)
    {
        // Sends "pdfSavePlan" with the caller's request.
        var reply = await lantario.CallAsync("pdfSavePlan", request, cancel).ConfigureAwait(false);
        // A null reply gives a new PDFPlan.
        return Read<PDFPlan>(reply) ?? new PDFPlan();
    }

    /// <inheritdoc cref="WorkerApi.PdfSaveRetryAsync(LantarioClient, PdfSaveRetryRequest, CancellationToken)"/>
    public static Task<Status> PdfSaveRetryAsync(this LantarioClient lantario, PdfSaveRetryRequest request) => lantario.PdfSaveRetryAsync(request, default);

    /// <summary>
    /// Retry the messages whose saving failed.
    /// </summary>
    public static async Task<Status> PdfSaveRetryAsync(this LantarioClient lantario, PdfSaveRetryRequest request, CancellationToken cancel)
    {
        // "pdfSaveRetry" is sent with the caller's request.
        var reply = await lantario.CallAsync("pdfSaveRetry", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new Status when there is none.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.PdfSaveStartAsync(LantarioClient, PdfSaveStartRequest, CancellationToken)"/>
    public static Task<Status> PdfSaveStartAsync(this LantarioClient lantario, PdfSaveStartRequest request) => lantario.PdfSaveStartAsync(request, default);

    /// <summary>
    /// Start saving PDFs.
    /// </summary>
    public static async Task<Status> PdfSaveStartAsync(this LantarioClient lantario, PdfSaveStartRequest request, CancellationToken cancel)
    {
        // Sends "pdfSaveStart" with the caller's request; PdfSaveStopAsync is its parameterless
        // counterpart.
        var reply = await lantario.CallAsync("pdfSaveStart", request, cancel).ConfigureAwait(false);
        // An empty reply becomes new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.PdfSaveStopAsync(LantarioClient, CancellationToken)"/>
    public static Task<Status> PdfSaveStopAsync(this LantarioClient lantario) => lantario.PdfSaveStopAsync(default);

    /// <summary>
    /// Stop saving PDFs.
    /// </summary>
    public static async Task<Status> PdfSaveStopAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "pdfSaveStop" has no parameters, so a new Empty is sent.
        var reply = await lantario.CallAsync("pdfSaveStop", new Empty(), cancel).ConfigureAwait(false);
        // A missing reply still yields a Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.PeopleFoundAsync(LantarioClient, PeopleFoundRequest, CancellationToken)"/>
    public static Task<PeopleFound> PeopleFoundAsync(this LantarioClient lantario, PeopleFoundRequest request) => lantario.PeopleFoundAsync(request, default);

    /// <summary>
    /// People found in the store.
    /// </summary>
    public static async Task<PeopleFound> PeopleFoundAsync(this LantarioClient lantario, PeopleFoundRequest request, CancellationToken cancel)
    {
        // Sends "peopleFound" with the caller's request.
        var reply = await lantario.CallAsync("peopleFound", request, cancel).ConfigureAwait(false);
        // The reply is read as PeopleFound; no reply gives a new PeopleFound.
        return Read<PeopleFound>(reply) ?? new PeopleFound();
    }

    /// <inheritdoc cref="WorkerApi.PeopleRuleMatchesAsync(LantarioClient, PeopleRuleMatchesRequest, CancellationToken)"/>
    public static Task<List<FoundPerson>> PeopleRuleMatchesAsync(this LantarioClient lantario, PeopleRuleMatchesRequest request) => lantario.PeopleRuleMatchesAsync(request, default);

    /// <summary>
    /// The people a rule matches.
    /// </summary>
    public static async Task<List<FoundPerson>> PeopleRuleMatchesAsync(this LantarioClient lantario, PeopleRuleMatchesRequest request, CancellationToken cancel)
    {
        // "peopleRuleMatches" is sent with the rule in the request.
        var reply = await lantario.CallAsync("peopleRuleMatches", request, cancel).ConfigureAwait(false);
        // A null reply yields an empty List of FoundPerson.
        return Read<List<FoundPerson>>(reply) ?? new List<FoundPerson>();
    }

    /// <inheritdoc cref="WorkerApi.PersonAsync(LantarioClient, PersonRequest, CancellationToken)"/>
    public static Task<PersonPage> PersonAsync(this LantarioClient lantario, PersonRequest request) => lantario.PersonAsync(request, default);

    /// <summary>
    /// A person's page.
    /// </summary>
    public static async Task<PersonPage> PersonAsync(this LantarioClient lantario, PersonRequest request, CancellationToken cancel)
    {
        // Sends "person" with the caller's request.
        var reply = await lantario.CallAsync("person", request, cancel).ConfigureAwait(false);
        // The reply is read as a PersonPage, defaulting to a new one.
        return Read<PersonPage>(reply) ?? new PersonPage();
    }

    /// <inheritdoc cref="WorkerApi.PersonFoundAsync(LantarioClient, PersonFoundRequest, CancellationToken)"/>
    public static Task<PersonFoundReply> PersonFoundAsync(this LantarioClient lantario, PersonFoundRequest request) => lantario.PersonFoundAsync(request, default);

    /// <summary>
    /// One found person.
    /// </summary>
    public static async Task<PersonFoundReply> PersonFoundAsync(this LantarioClient lantario, PersonFoundRequest request, CancellationToken cancel)
    {
        // "personFound" is sent with the caller's request and token.
        var reply = await lantario.CallAsync("personFound", request, cancel).ConfigureAwait(false);
        // An empty reply gives a new PersonFoundReply.
        return Read<PersonFoundReply>(reply) ?? new PersonFoundReply();
    }

    /// <inheritdoc cref="WorkerApi.ReadCalendarFileAsync(LantarioClient, ReadCalendarFileRequest, CancellationToken)"/>
    public static Task<List<EventEdit>> ReadCalendarFileAsync(this LantarioClient lantario, ReadCalendarFileRequest request) => lantario.ReadCalendarFileAsync(request, default);

    /// <summary>
    /// The events in a calendar file.
    /// </summary>
    public static async Task<List<EventEdit>> ReadCalendarFileAsync(this LantarioClient lantario, ReadCalendarFileRequest request, CancellationToken cancel)
    {
        // Sends "readCalendarFile" with the file given in the request.
        var reply = await lantario.CallAsync("readCalendarFile", request, cancel).ConfigureAwait(false);
        // A null reply yields an empty List of EventEdit.
        return Read<List<EventEdit>>(reply) ?? new List<EventEdit>();
    }

    /// <inheritdoc cref="WorkerApi.ReadContactsFileAsync(LantarioClient, ReadContactsFileRequest, CancellationToken)"/>
    public static Task<List<ContactEdit>> ReadContactsFileAsync(this LantarioClient lantario, ReadContactsFileRequest request) => lantario.ReadContactsFileAsync(request, default);

    /// <summary>
    /// The contacts in a contacts file.
    /// </summary>
    public static async Task<List<ContactEdit>> ReadContactsFileAsync(this LantarioClient lantario, ReadContactsFileRequest request, CancellationToken cancel)
    {
        // "readContactsFile" is the contacts counterpart of "readCalendarFile".
        var reply = await lantario.CallAsync("readContactsFile", request, cancel).ConfigureAwait(false);
        // An empty reply gives an empty List of ContactEdit.
        return Read<List<ContactEdit>>(reply) ?? new List<ContactEdit>();
    }

    /// <inheritdoc cref="WorkerApi.ReadLinkedInExportAsync(LantarioClient, ReadLinkedInExportRequest, CancellationToken)"/>
    public static Task<LinkedInExport> ReadLinkedInExportAsync(this LantarioClient lantario, ReadLinkedInExportRequest request) => lantario.ReadLinkedInExportAsync(request, default);

    /// <summary>
    /// Read a LinkedIn export.
    /// </summary>
    public static async Task<LinkedInExport> ReadLinkedInExportAsync(this LantarioClient lantario, ReadLinkedInExportRequest request, CancellationToken cancel)
    {
        // Sends "readLinkedInExport" with the caller's request.
        var reply = await lantario.CallAsync("readLinkedInExport", request, cancel).ConfigureAwait(false);
        // The reply is read as a LinkedInExport, or a new one when absent.
        return Read<LinkedInExport>(reply) ?? new LinkedInExport();
    }

    /// <inheritdoc cref="WorkerApi.RedoAsync(LantarioClient, CancellationToken)"/>
    public static Task<Undone> RedoAsync(this LantarioClient lantario) => lantario.RedoAsync(default);

    /// <summary>
    /// Redo the most recent undone change, if any.
    /// </summary>
    public static async Task<Undone> RedoAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "redo" takes no parameters and sends Empty; it shares the Undone reply type with
        // UndoAsync.
        var reply = await lantario.CallAsync("redo", new Empty(), cancel).ConfigureAwait(false);
        // A missing reply becomes a new Undone.
        return Read<Undone>(reply) ?? new Undone();
    }

    /// <inheritdoc cref="WorkerApi.RemoveAPIClientAsync(LantarioClient, RemoveAPIClientRequest, CancellationToken)"/>
    public static Task<Status> RemoveAPIClientAsync(this LantarioClient lantario, RemoveAPIClientRequest request) => lantario.RemoveAPIClientAsync(request, default);

    /// <summary>
    /// Remove an API client.
    /// </summary>
    public static async Task<Status> RemoveAPIClientAsync(this LantarioClient lantario, RemoveAPIClientRequest request, CancellationToken cancel)
    {
        // Sends "removeAPIClient" with the caller's request.
        var reply = await lantario.CallAsync("removeAPIClient", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, with a new Status as fallback.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.RemoveAccountAsync(LantarioClient, RemoveAccountRequest, CancellationToken)"/>
    public static Task<Status> RemoveAccountAsync(this LantarioClient lantario, RemoveAccountRequest request) => lantario.RemoveAccountAsync(request, default);

    /// <summary>
    /// Remove an email account.
    /// </summary>
    public static async Task<Status> RemoveAccountAsync(this LantarioClient lantario, RemoveAccountRequest request, CancellationToken cancel)
    {
        // "removeAccount" is sent with the account named in the request.
        var reply = await lantario.CallAsync("removeAccount", request, cancel).ConfigureAwait(false);
        // A null reply yields new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.RemoveAddinAsync(LantarioClient, RemoveAddinRequest, CancellationToken)"/>
    public static Task<Status> RemoveAddinAsync(this LantarioClient lantario, RemoveAddinRequest request) => lantario.RemoveAddinAsync(request, default);

    /// <summary>
    /// Remove an add-in.
    /// </summary>
    public static async Task<Status> RemoveAddinAsync(this LantarioClient lantario, RemoveAddinRequest request, CancellationToken cancel)
    {
        // Sends "removeAddin", the counterpart of AddAddinAsync.
        var reply = await lantario.CallAsync("removeAddin", request, cancel).ConfigureAwait(false);
        // An empty reply gives a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.RemoveAutoAddedAsync(LantarioClient, RemoveAutoAddedRequest, CancellationToken)"/>
    public static Task<Status> RemoveAutoAddedAsync(this LantarioClient lantario, RemoveAutoAddedRequest request) => lantario.RemoveAutoAddedAsync(request, default);

    /// <summary>
    /// Remove automatically added people.
    /// </summary>
    public static async Task<Status> RemoveAutoAddedAsync(this LantarioClient lantario, RemoveAutoAddedRequest request, CancellationToken cancel)
    {
        // "removeAutoAdded" acts on people that AutoAddedPeopleAsync lists; the request is sent
        // unchanged.
        var reply = await lantario.CallAsync("removeAutoAdded", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new one when empty.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.RemoveDuplicatesAsync(LantarioClient, RemoveDuplicatesRequest, CancellationToken)"/>
    public static Task<Moved> RemoveDuplicatesAsync(this LantarioClient lantario, RemoveDuplicatesRequest request) => lantario.RemoveDuplicatesAsync(request, default);

    /// <summary>
    /// Remove duplicate messages.
    /// </summary>
    public static async Task<Moved> RemoveDuplicatesAsync(this LantarioClient lantario, RemoveDuplicatesRequest request, CancellationToken cancel)
    {
        // Sends "removeDuplicates", whose reply is read as Moved rather than Status.
        var reply = await lantario.CallAsync("removeDuplicates", request, cancel).ConfigureAwait(false);
        // A null reply gives a new Moved.
        return Read<Moved>(reply) ?? new Moved();
    }

    /// <inheritdoc cref="WorkerApi.RenameFolderAsync(LantarioClient, RenameFolderRequest, CancellationToken)"/>
    public static Task<Status> RenameFolderAsync(this LantarioClient lantario, RenameFolderRequest request) => lantario.RenameFolderAsync(request, default);

    /// <summary>
    /// Rename a mailbox.
    /// </summary>
    public static async Task<Status> RenameFolderAsync(this LantarioClient lantario, RenameFolderRequest request, CancellationToken cancel)
    {
        // "renameFolder" is sent with the caller's request.
        var reply = await lantario.CallAsync("renameFolder", request, cancel).ConfigureAwait(false);
        // A missing reply becomes new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.ResetSignatureAsync(LantarioClient, ResetSignatureRequest, CancellationToken)"/>
    public static Task<Status> ResetSignatureAsync(this LantarioClient lantario, ResetSignatureRequest request) => lantario.ResetSignatureAsync(request, default);

    /// <summary>
    /// Reset a signature.
    /// </summary>
    public static async Task<Status> ResetSignatureAsync(this LantarioClient lantario, ResetSignatureRequest request, CancellationToken cancel)
    {
        // Sends "resetSignature", the counterpart of SetSignatureAsync.
        var reply = await lantario.CallAsync("resetSignature", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, defaulting to a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.RespondAsync(LantarioClient, RespondRequest, CancellationToken)"/>
    public static Task<Status> RespondAsync(this LantarioClient lantario, RespondRequest request) => lantario.RespondAsync(request, default);

    /// <summary>
    /// Accept or decline an invitation.
    /// </summary>
    public static async Task<Status> RespondAsync(this LantarioClient lantario, RespondRequest request, CancellationToken cancel)
    {
        // "respond" carries the accept-or-decline choice in the request.
        var reply = await lantario.CallAsync("respond", request, cancel).ConfigureAwait(false);
        // An empty reply yields new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.ResumeMigrationAsync(LantarioClient, CancellationToken)"/>
    public static Task<Status> ResumeMigrationAsync(this LantarioClient lantario) => lantario.ResumeMigrationAsync(default);

    /// <summary>
    /// Resume a paused migration.
    /// </summary>
    public static async Task<Status> ResumeMigrationAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "resumeMigration" has no parameters, like PauseMigrationAsync, so Empty is sent.
        var reply = await lantario.CallAsync("resumeMigration", new Empty(), cancel).ConfigureAwait(false);
        // A null reply still gives the caller a Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.RoomAsync(LantarioClient, RoomRequest, CancellationToken)"/>
    public static Task<Room> RoomAsync(this LantarioClient lantario, RoomRequest request) => lantario.RoomAsync(request, default);

    /// <summary>
    /// A room.
    /// </summary>
    public static async Task<Room> RoomAsync(this LantarioClient lantario, RoomRequest request, CancellationToken cancel)
    {
        // Sends "room" with the caller's request.
        var reply = await lantario.CallAsync("room", request, cancel).ConfigureAwait(false);
        // The reply is read as a Room; no reply gives a new Room.
        return Read<Room>(reply) ?? new Room();
    }

    /// <inheritdoc cref="WorkerApi.RulesAsync(LantarioClient, CancellationToken)"/>
    public static Task<List<Rule>> RulesAsync(this LantarioClient lantario) => lantario.RulesAsync(default);

    /// <summary>
    /// All rules.
    /// </summary>
    public static async Task<List<Rule>> RulesAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "rules" takes no parameters and sends Empty.
        var reply = await lantario.CallAsync("rules", new Empty(), cancel).ConfigureAwait(false);
        // An empty reply yields an empty List of Rule, the type SaveRuleAsync returns for one
        // rule.
        return Read<List<Rule>>(reply) ?? new List<Rule>();
    }

    /// <inheritdoc cref="WorkerApi.RunRuleAsync(LantarioClient, RunRuleRequest, CancellationToken)"/>
    public static Task<RuleRun> RunRuleAsync(this LantarioClient lantario, RunRuleRequest request) => lantario.RunRuleAsync(request, default);

    /// <summary>
    /// Run a saved rule now.
    /// </summary>
    public static async Task<RuleRun> RunRuleAsync(this LantarioClient lantario, RunRuleRequest request, CancellationToken cancel)
    {
        // Sends "runRule" with the rule in the request.
        var reply = await lantario.CallAsync("runRule", request, cancel).ConfigureAwait(false);
        // The reply is read as RuleRun, or a new RuleRun when absent.
        return Read<RuleRun>(reply) ?? new RuleRun();
    }

    /// <inheritdoc cref="WorkerApi.SaveContactAsync(LantarioClient, SaveContactRequest, CancellationToken)"/>
    public static Task<ContactSaved> SaveContactAsync(this LantarioClient lantario, SaveContactRequest request) => lantario.SaveContactAsync(request, default);

    /// <summary>
    /// Save a contact.
    /// </summary>
    public static async Task<ContactSaved> SaveContactAsync(this LantarioClient lantario, SaveContactRequest request, CancellationToken cancel)
    {
        // "saveContact" is sent with the contact in the request.
        var reply = await lantario.CallAsync("saveContact", request, cancel).ConfigureAwait(false);
        // A null reply becomes a new ContactSaved.
        return Read<ContactSaved>(reply) ?? new ContactSaved();
    }

    /// <inheritdoc cref="WorkerApi.SaveDraftAsync(LantarioClient, SaveDraftRequest, CancellationToken)"/>
    public static Task<DraftSaved> SaveDraftAsync(this LantarioClient lantario, SaveDraftRequest request) => lantario.SaveDraftAsync(request, default);

    /// <summary>
    /// Save an unsent message as a draft.
    /// </summary>
    public static async Task<DraftSaved> SaveDraftAsync(this LantarioClient lantario, SaveDraftRequest request, CancellationToken cancel)
    {
        // Sends "saveDraft" with the caller's draft.
        var reply = await lantario.CallAsync("saveDraft", request, cancel).ConfigureAwait(false);
        // The reply is read as DraftSaved; an empty reply gives a new one.
        return Read<DraftSaved>(reply) ?? new DraftSaved();
    }

    /// <inheritdoc cref="WorkerApi.SaveEventAsync(LantarioClient, SaveEventRequest, CancellationToken)"/>
    public static Task<Status> SaveEventAsync(this LantarioClient lantario, SaveEventRequest request) => lantario.SaveEventAsync(request, default);

    /// <summary>
    /// Save an event.
    /// </summary>
    public static async Task<Status> SaveEventAsync(this LantarioClient lantario, SaveEventRequest request, CancellationToken cancel)
    {
        // "saveEvent" is sent with the caller's request.
        var reply = await lantario.CallAsync("saveEvent", request, cancel).ConfigureAwait(false);
        // A missing reply yields new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SaveMeaningsAsync(LantarioClient, SaveMeaningsRequest, CancellationToken)"/>
    public static Task<Status> SaveMeaningsAsync(this LantarioClient lantario, SaveMeaningsRequest request) => lantario.SaveMeaningsAsync(request, default);

    /// <summary>
    /// Save meanings for messages.
    /// </summary>
    public static async Task<Status> SaveMeaningsAsync(this LantarioClient lantario, SaveMeaningsRequest request, CancellationToken cancel)
    {
        // Sends "saveMeanings" with the caller's request.
        var reply = await lantario.CallAsync("saveMeanings", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SaveRuleAsync(LantarioClient, SaveRuleRequest, CancellationToken)"/>
    public static Task<Rule> SaveRuleAsync(this LantarioClient lantario, SaveRuleRequest request) => lantario.SaveRuleAsync(request, default);

    /// <summary>
    /// Add or change a rule.
    /// </summary>
    public static async Task<Rule> SaveRuleAsync(this LantarioClient lantario, SaveRuleRequest request, CancellationToken cancel)
    {
        // "saveRule" replies with the saved Rule itself.
        var reply = await lantario.CallAsync("saveRule", request, cancel).ConfigureAwait(false);
        // If Read returns null, a new Rule is returned, so callers cannot rely on its fields being
        // filled in.
        return Read<Rule>(reply) ?? new Rule();
    }

    /// <inheritdoc cref="WorkerApi.SaveSearchAsync(LantarioClient, SaveSearchRequest, CancellationToken)"/>
    public static Task<SavedSearch> SaveSearchAsync(this LantarioClient lantario, SaveSearchRequest request) => lantario.SaveSearchAsync(request, default);

    /// <summary>
    /// Save a search under a name.
    /// </summary>
    public static async Task<SavedSearch> SaveSearchAsync(this LantarioClient lantario, SaveSearchRequest request, CancellationToken cancel)
    {
        // Sends "saveSearch", the counterpart of DeleteSearchAsync.
        var reply = await lantario.CallAsync("saveSearch", request, cancel).ConfigureAwait(false);
        // A null reply gives a new SavedSearch.
        return Read<SavedSearch>(reply) ?? new SavedSearch();
    }

    /// <inheritdoc cref="WorkerApi.SaveTemplateAsync(LantarioClient, SaveTemplateRequest, CancellationToken)"/>
    public static Task<Template> SaveTemplateAsync(this LantarioClient lantario, SaveTemplateRequest request) => lantario.SaveTemplateAsync(request, default);

    /// <summary>
    /// Create or change a template.
    /// </summary>
    public static async Task<Template> SaveTemplateAsync(this LantarioClient lantario, SaveTemplateRequest request, CancellationToken cancel)
    {
        // "saveTemplate" replies with a Template, the element type TemplatesAsync lists.
        var reply = await lantario.CallAsync("saveTemplate", request, cancel).ConfigureAwait(false);
        // An empty reply becomes a new Template.
        return Read<Template>(reply) ?? new Template();
    }

    /// <inheritdoc cref="WorkerApi.SearchAsync(LantarioClient, SearchRequest, CancellationToken)"/>
    public static Task<Results> SearchAsync(this LantarioClient lantario, SearchRequest request) => lantario.SearchAsync(request, default);

    /// <summary>
    /// Run a search.
    /// </summary>
    public static async Task<Results> SearchAsync(this LantarioClient lantario, SearchRequest request, CancellationToken cancel)
    {
        // Sends "search" with the query in the request.
        var reply = await lantario.CallAsync("search", request, cancel).ConfigureAwait(false);
        // The reply is read as Results; no reply gives a new Results.
        return Read<Results>(reply) ?? new Results();
    }

    /// <inheritdoc cref="WorkerApi.SearchEventsAsync(LantarioClient, SearchEventsRequest, CancellationToken)"/>
    public static Task<List<ListedEvent>> SearchEventsAsync(this LantarioClient lantario, SearchEventsRequest request) => lantario.SearchEventsAsync(request, default);

    /// <summary>
    /// Search events.
    /// </summary>
    public static async Task<List<ListedEvent>> SearchEventsAsync(this LantarioClient lantario, SearchEventsRequest request, CancellationToken cancel)
    {
        // "searchEvents" is sent with the caller's request.
        var reply = await lantario.CallAsync("searchEvents", request, cancel).ConfigureAwait(false);
        // A null reply yields an empty List of ListedEvent.
        return Read<List<ListedEvent>>(reply) ?? new List<ListedEvent>();
    }

    /// <inheritdoc cref="WorkerApi.SearchMeaningAsync(LantarioClient, SearchMeaningRequest, CancellationToken)"/>
    public static Task<List<Nearest>> SearchMeaningAsync(this LantarioClient lantario, SearchMeaningRequest request) => lantario.SearchMeaningAsync(request, default);

    /// <summary>
    /// The entries nearest in meaning.
    /// </summary>
    public static async Task<List<Nearest>> SearchMeaningAsync(this LantarioClient lantario, SearchMeaningRequest request, CancellationToken cancel)
    {
        // Sends "searchMeaning" with the caller's request.
        var reply = await lantario.CallAsync("searchMeaning", request, cancel).ConfigureAwait(false);
        // An empty reply gives an empty List of Nearest.
        return Read<List<Nearest>>(reply) ?? new List<Nearest>();
    }

    /// <inheritdoc cref="WorkerApi.SendAsync(LantarioClient, SendRequest, CancellationToken)"/>
    public static Task<Sent> SendAsync(this LantarioClient lantario, SendRequest request) => lantario.SendAsync(request, default);

    /// <summary>
    /// Send a message.
    /// </summary>
    public static async Task<Sent> SendAsync(this LantarioClient lantario, SendRequest request, CancellationToken cancel)
    {
        // "send" is sent with the message in the request; UnsendAsync is its counterpart.
        var reply = await lantario.CallAsync("send", request, cancel).ConfigureAwait(false);
        // The reply is read as Sent, or a new Sent when absent.
        return Read<Sent>(reply) ?? new Sent();
    }

    /// <inheritdoc cref="WorkerApi.SetAPIAsync(LantarioClient, SetAPIRequest, CancellationToken)"/>
    public static Task<Status> SetAPIAsync(this LantarioClient lantario, SetAPIRequest request) => lantario.SetAPIAsync(request, default);

    /// <summary>
    /// Say whether clients may use the API.
    /// </summary>
    public static async Task<Status> SetAPIAsync(this LantarioClient lantario, SetAPIRequest request, CancellationToken cancel)
    {
        // Sends "setAPI" with the caller's choice.
        var reply = await lantario.CallAsync("setAPI", request, cancel).ConfigureAwait(false);
        // A null reply yields new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetAccountPeopleAsync(LantarioClient, SetAccountPeopleRequest, CancellationToken)"/>
    public static Task<Status> SetAccountPeopleAsync(this LantarioClient lantario, SetAccountPeopleRequest request) => lantario.SetAccountPeopleAsync(request, default);

    /// <summary>
    /// Set an account's people setting.
    /// </summary>
    public static async Task<Status> SetAccountPeopleAsync(this LantarioClient lantario, SetAccountPeopleRequest request, CancellationToken cancel)
    {
        // "setAccountPeople" is sent with the caller's request.
        var reply = await lantario.CallAsync("setAccountPeople", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, defaulting to a new one.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetArchiveAsync(LantarioClient, SetArchiveRequest, CancellationToken)"/>
    public static Task<Status> SetArchiveAsync(this LantarioClient lantario, SetArchiveRequest request) => lantario.SetArchiveAsync(request, default);

    /// <summary>
    /// Say where the archive is.
    /// </summary>
    public static async Task<Status> SetArchiveAsync(this LantarioClient lantario, SetArchiveRequest request, CancellationToken cancel)
    {
        // Sends "setArchive" with the location in the request.
        var reply = await lantario.CallAsync("setArchive", request, cancel).ConfigureAwait(false);
        // An empty reply gives a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetAsidePeopleAsync(LantarioClient, SetAsidePeopleRequest, CancellationToken)"/>
    public static Task<Status> SetAsidePeopleAsync(this LantarioClient lantario, SetAsidePeopleRequest request) => lantario.SetAsidePeopleAsync(request, default);

    /// <summary>
    /// Set the set-aside people setting.
    /// </summary>
    public static async Task<Status> SetAsidePeopleAsync(this LantarioClient lantario, SetAsidePeopleRequest request, CancellationToken cancel)
    {
        // "setAsidePeople" is sent with the caller's setting.
        var reply = await lantario.CallAsync("setAsidePeople", request, cancel).ConfigureAwait(false);
        // A missing reply yields new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetAskImagesAsync(LantarioClient, SetAskImagesRequest, CancellationToken)"/>
    public static Task<Status> SetAskImagesAsync(this LantarioClient lantario, SetAskImagesRequest request) => lantario.SetAskImagesAsync(request, default);

    /// <summary>
    /// Say whether remote images ask first.
    /// </summary>
    public static async Task<Status> SetAskImagesAsync(this LantarioClient lantario, SetAskImagesRequest request, CancellationToken cancel)
    {
        // Sends "setAskImages"; SetImagesAsync is a separate request name for a related setting.
        var reply = await lantario.CallAsync("setAskImages", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetBackupAsync(LantarioClient, SetBackupRequest, CancellationToken)"/>
    public static Task<Status> SetBackupAsync(this LantarioClient lantario, SetBackupRequest request) => lantario.SetBackupAsync(request, default);

    /// <summary>
    /// Say how the store is backed up.
    /// </summary>
    public static async Task<Status> SetBackupAsync(this LantarioClient lantario, SetBackupRequest request, CancellationToken cancel)
    {
        // "setBackup" is sent with the caller's request.
        var reply = await lantario.CallAsync("setBackup", request, cancel).ConfigureAwait(false);
        // A null reply gives new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetClientAsync(LantarioClient, SetClientRequest, CancellationToken)"/>
    public static Task<Status> SetClientAsync(this LantarioClient lantario, SetClientRequest request) => lantario.SetClientAsync(request, default);

    /// <summary>
    /// Say which program handles what.
    /// </summary>
    public static async Task<Status> SetClientAsync(this LantarioClient lantario, SetClientRequest request, CancellationToken cancel)
    {
        // Sends "setClient" with the caller's request.
        var reply = await lantario.CallAsync("setClient", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, defaulting to a new one.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetEncryptedAsync(LantarioClient, SetEncryptedRequest, CancellationToken)"/>
    public static Task<Status> SetEncryptedAsync(this LantarioClient lantario, SetEncryptedRequest request) => lantario.SetEncryptedAsync(request, default);

    /// <summary>
    /// Say whether the store is kept encrypted.
    /// </summary>
    public static async Task<Status> SetEncryptedAsync(this LantarioClient lantario, SetEncryptedRequest request, CancellationToken cancel)
    {
        // "setEncrypted" is sent with the caller's choice.
        var reply = await lantario.CallAsync("setEncrypted", request, cancel).ConfigureAwait(false);
        // An empty reply yields a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetFinancialStartAsync(LantarioClient, SetFinancialStartRequest, CancellationToken)"/>
    public static Task<Status> SetFinancialStartAsync(this LantarioClient lantario, SetFinancialStartRequest request) => lantario.SetFinancialStartAsync(request, default);

    /// <summary>
    /// Say which day the financial year begins on.
    /// </summary>
    public static async Task<Status> SetFinancialStartAsync(this LantarioClient lantario, SetFinancialStartRequest request, CancellationToken cancel)
    {
        // Sends "setFinancialStart" with the day in the request.
        var reply = await lantario.CallAsync("setFinancialStart", request, cancel).ConfigureAwait(false);
        // A missing reply becomes new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetImagesAsync(LantarioClient, SetImagesRequest, CancellationToken)"/>
    public static Task<Status> SetImagesAsync(this LantarioClient lantario, SetImagesRequest request) => lantario.SetImagesAsync(request, default);

    /// <summary>
    /// Say whether remote images load.
    /// </summary>
    public static async Task<Status> SetImagesAsync(this LantarioClient lantario, SetImagesRequest request, CancellationToken cancel)
    {
        // "setImages" is sent with the caller's setting.
        var reply = await lantario.CallAsync("setImages", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new one.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetKeepDeletedAsync(LantarioClient, SetKeepDeletedRequest, CancellationToken)"/>
    public static Task<Status> SetKeepDeletedAsync(this LantarioClient lantario, SetKeepDeletedRequest request) => lantario.SetKeepDeletedAsync(request, default);

    /// <summary>
    /// Say whether deleted items are kept.
    /// </summary>
    public static async Task<Status> SetKeepDeletedAsync(this LantarioClient lantario, SetKeepDeletedRequest request, CancellationToken cancel)
    {
        // Sends "setKeepDeleted" with the caller's choice.
        var reply = await lantario.CallAsync("setKeepDeleted", request, cancel).ConfigureAwait(false);
        // A null reply gives new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetLocationAsync(LantarioClient, SetLocationRequest, CancellationToken)"/>
    public static Task<Status> SetLocationAsync(this LantarioClient lantario, SetLocationRequest request) => lantario.SetLocationAsync(request, default);

    /// <summary>
    /// Set the location.
    /// </summary>
    public static async Task<Status> SetLocationAsync(this LantarioClient lantario, SetLocationRequest request, CancellationToken cancel)
    {
        // "setLocation" is sent with the caller's request.
        var reply = await lantario.CallAsync("setLocation", request, cancel).ConfigureAwait(false);
        // An empty reply yields a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetMeaningsAsync(LantarioClient, SetMeaningsRequest, CancellationToken)"/>
    public static Task<Status> SetMeaningsAsync(this LantarioClient lantario, SetMeaningsRequest request) => lantario.SetMeaningsAsync(request, default);

    /// <summary>
    /// Set the meanings setting.
    /// </summary>
    public static async Task<Status> SetMeaningsAsync(this LantarioClient lantario, SetMeaningsRequest request, CancellationToken cancel)
    {
        // Sends "setMeanings", a different request name from "saveMeanings".
        var reply = await lantario.CallAsync("setMeanings", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, defaulting to a new one.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetNotifyAsync(LantarioClient, SetNotifyRequest, CancellationToken)"/>
    public static Task<Status> SetNotifyAsync(this LantarioClient lantario, SetNotifyRequest request) => lantario.SetNotifyAsync(request, default);

    /// <summary>
    /// Say whether new mail is announced.
    /// </summary>
    public static async Task<Status> SetNotifyAsync(this LantarioClient lantario, SetNotifyRequest request, CancellationToken cancel)
    {
        // "setNotify" is sent with the caller's setting.
        var reply = await lantario.CallAsync("setNotify", request, cancel).ConfigureAwait(false);
        // A missing reply gives new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetPartsAsync(LantarioClient, SetPartsRequest, CancellationToken)"/>
    public static Task<PartsChanged> SetPartsAsync(this LantarioClient lantario, SetPartsRequest request) => lantario.SetPartsAsync(request, default);

    /// <summary>
    /// Say which kinds of part are kept.
    /// </summary>
    public static async Task<PartsChanged> SetPartsAsync(this LantarioClient lantario, SetPartsRequest request, CancellationToken cancel)
    {
        // Sends "setParts", which replies with PartsChanged rather than Status.
        var reply = await lantario.CallAsync("setParts", request, cancel).ConfigureAwait(false);
        // A null reply becomes a new PartsChanged.
        return Read<PartsChanged>(reply) ?? new PartsChanged();
    }

    /// <inheritdoc cref="WorkerApi.SetPausedAsync(LantarioClient, SetPausedRequest, CancellationToken)"/>
    public static Task<Status> SetPausedAsync(this LantarioClient lantario, SetPausedRequest request) => lantario.SetPausedAsync(request, default);

    /// <summary>
    /// Pause or resume.
    /// </summary>
    public static async Task<Status> SetPausedAsync(this LantarioClient lantario, SetPausedRequest request, CancellationToken cancel)
    {
        // "setPaused" carries the pause-or-resume choice in the request.
        var reply = await lantario.CallAsync("setPaused", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetPeopleSettingsAsync(LantarioClient, SetPeopleSettingsRequest, CancellationToken)"/>
    public static Task<Status> SetPeopleSettingsAsync(this LantarioClient lantario, SetPeopleSettingsRequest request) => lantario.SetPeopleSettingsAsync(request, default);

    /// <summary>
    /// Set the people settings.
    /// </summary>
    public static async Task<Status> SetPeopleSettingsAsync(this LantarioClient lantario, SetPeopleSettingsRequest request, CancellationToken cancel)
    {
        // Sends "setPeopleSettings" with the caller's request.
        var reply = await lantario.CallAsync("setPeopleSettings", request, cancel).ConfigureAwait(false);
        // An empty reply yields new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetRecentAsync(LantarioClient, SetRecentRequest, CancellationToken)"/>
    public static Task<Status> SetRecentAsync(this LantarioClient lantario, SetRecentRequest request) => lantario.SetRecentAsync(request, default);

    /// <summary>
    /// Set the recent period.
    /// </summary>
    public static async Task<Status> SetRecentAsync(this LantarioClient lantario, SetRecentRequest request, CancellationToken cancel)
    {
        // "setRecent" is sent with the period in the request.
        var reply = await lantario.CallAsync("setRecent", request, cancel).ConfigureAwait(false);
        // A missing reply gives a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetSignatureAsync(LantarioClient, SetSignatureRequest, CancellationToken)"/>
    public static Task<Status> SetSignatureAsync(this LantarioClient lantario, SetSignatureRequest request) => lantario.SetSignatureAsync(request, default);

    /// <summary>
    /// Set a signature.
    /// </summary>
    public static async Task<Status> SetSignatureAsync(this LantarioClient lantario, SetSignatureRequest request, CancellationToken cancel)
    {
        // Sends "setSignature", the counterpart of ResetSignatureAsync.
        var reply = await lantario.CallAsync("setSignature", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, defaulting to a new one.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetSpamAsync(LantarioClient, SetSpamRequest, CancellationToken)"/>
    public static Task<Status> SetSpamAsync(this LantarioClient lantario, SetSpamRequest request) => lantario.SetSpamAsync(request, default);

    /// <summary>
    /// Say whether spam is looked for.
    /// </summary>
    public static async Task<Status> SetSpamAsync(this LantarioClient lantario, SetSpamRequest request, CancellationToken cancel)
    {
        // "setSpam" is sent with the caller's choice.
        var reply = await lantario.CallAsync("setSpam", request, cancel).ConfigureAwait(false);
        // A null reply yields new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetSpeedAsync(LantarioClient, SetSpeedRequest, CancellationToken)"/>
    public static Task<Status> SetSpeedAsync(this LantarioClient lantario, SetSpeedRequest request) => lantario.SetSpeedAsync(request, default);

    /// <summary>
    /// Set the speed.
    /// </summary>
    public static async Task<Status> SetSpeedAsync(this LantarioClient lantario, SetSpeedRequest request, CancellationToken cancel)
    {
        // Sends "setSpeed" with the caller's request.
        var reply = await lantario.CallAsync("setSpeed", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetSystemSearchAsync(LantarioClient, SetSystemSearchRequest, CancellationToken)"/>
    public static Task<Status> SetSystemSearchAsync(this LantarioClient lantario, SetSystemSearchRequest request) => lantario.SetSystemSearchAsync(request, default);

    /// <summary>
    /// Say whether the system's search is used.
    /// </summary>
    public static async Task<Status> SetSystemSearchAsync(this LantarioClient lantario, SetSystemSearchRequest request, CancellationToken cancel)
    {
        // "setSystemSearch" is sent with the caller's setting; SystemSearchAsync is the request
        // that uses that index.
        var reply = await lantario.CallAsync("setSystemSearch", request, cancel).ConfigureAwait(false);
        // An empty reply gives new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetUndoSendAsync(LantarioClient, SetUndoSendRequest, CancellationToken)"/>
    public static Task<Status> SetUndoSendAsync(this LantarioClient lantario, SetUndoSendRequest request) => lantario.SetUndoSendAsync(request, default);

    /// <summary>
    /// Say how long a send can still be undone.
    /// </summary>
    public static async Task<Status> SetUndoSendAsync(this LantarioClient lantario, SetUndoSendRequest request, CancellationToken cancel)
    {
        // Sends "setUndoSend" with the duration in the request.
        var reply = await lantario.CallAsync("setUndoSend", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, defaulting to a new one.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SetUpVaultAsync(LantarioClient, SetUpVaultRequest, CancellationToken)"/>
    public static Task<RecoveryKey> SetUpVaultAsync(this LantarioClient lantario, SetUpVaultRequest request) => lantario.SetUpVaultAsync(request, default);

    /// <summary>
    /// Set the store up under a password.
    /// </summary>
    public static async Task<RecoveryKey> SetUpVaultAsync(this LantarioClient lantario, SetUpVaultRequest request, CancellationToken cancel)
    {
        // "setUpVault" shares the RecoveryKey reply type with ChangeVaultAsync.
        var reply = await lantario.CallAsync("setUpVault", request, cancel).ConfigureAwait(false);
        // A null reply yields a new RecoveryKey, so callers should not treat the object itself as
        // proof that a key came back.
        return Read<RecoveryKey>(reply) ?? new RecoveryKey();
    }

    /// <inheritdoc cref="WorkerApi.SignInAsync(LantarioClient, SignInRequest, CancellationToken)"/>
    public static Task<SignInStarted> SignInAsync(this LantarioClient lantario, SignInRequest request) => lantario.SignInAsync(request, default);

    /// <summary>
    /// Start signing an account in.
    /// </summary>
    public static async Task<SignInStarted> SignInAsync(this LantarioClient lantario, SignInRequest request, CancellationToken cancel)
    {
        // Sends "signIn"; CancelSignInAsync is the request that stops a sign-in this one started.
        var reply = await lantario.CallAsync("signIn", request, cancel).ConfigureAwait(false);
        // The reply is read as SignInStarted, or a new one when absent.
        return Read<SignInStarted>(reply) ?? new SignInStarted();
    }

    /// <inheritdoc cref="WorkerApi.SnapshotsAsync(LantarioClient, SnapshotsRequest, CancellationToken)"/>
    public static Task<List<SnapshotInfo>> SnapshotsAsync(this LantarioClient lantario, SnapshotsRequest request) => lantario.SnapshotsAsync(request, default);

    /// <summary>
    /// The snapshots.
    /// </summary>
    public static async Task<List<SnapshotInfo>> SnapshotsAsync(this LantarioClient lantario, SnapshotsRequest request, CancellationToken cancel)
    {
        // "snapshots" is sent with the caller's request.
        var reply = await lantario.CallAsync("snapshots", request, cancel).ConfigureAwait(false);
        // An empty reply gives an empty List of SnapshotInfo.
        return Read<List<SnapshotInfo>>(reply) ?? new List<SnapshotInfo>();
    }

    /// <inheritdoc cref="WorkerApi.SpotlightGoneAsync(LantarioClient, SpotlightGoneRequest, CancellationToken)"/>
    public static Task<List<string>> SpotlightGoneAsync(this LantarioClient lantario, SpotlightGoneRequest request) => lantario.SpotlightGoneAsync(request, default);

    /// <summary>
    /// The spotlight items that are gone.
    /// </summary>
    public static async Task<List<string>> SpotlightGoneAsync(this LantarioClient lantario, SpotlightGoneRequest request, CancellationToken cancel)
    {
        // Sends "spotlightGone", whose reply is a plain JSON array of strings.
        var reply = await lantario.CallAsync("spotlightGone", request, cancel).ConfigureAwait(false);
        // A null reply yields an empty List of string.
        return Read<List<string>>(reply) ?? new List<string>();
    }

    /// <inheritdoc cref="WorkerApi.SpotlightItemsAsync(LantarioClient, SpotlightItemsRequest, CancellationToken)"/>
    public static Task<List<SpotlightItem>> SpotlightItemsAsync(this LantarioClient lantario, SpotlightItemsRequest request) => lantario.SpotlightItemsAsync(request, default);

    /// <summary>
    /// The spotlight items.
    /// </summary>
    public static async Task<List<SpotlightItem>> SpotlightItemsAsync(this LantarioClient lantario, SpotlightItemsRequest request, CancellationToken cancel)
    {
        // "spotlightItems" is sent with the caller's request.
        var reply = await lantario.CallAsync("spotlightItems", request, cancel).ConfigureAwait(false);
        // An empty reply gives an empty List of SpotlightItem.
        return Read<List<SpotlightItem>>(reply) ?? new List<SpotlightItem>();
    }

    /// <inheritdoc cref="WorkerApi.StartMigrationAsync(LantarioClient, StartMigrationRequest, CancellationToken)"/>
    public static Task<Status> StartMigrationAsync(this LantarioClient lantario, StartMigrationRequest request) => lantario.StartMigrationAsync(request, default);

    /// <summary>
    /// Start a migration.
    /// </summary>
    public static async Task<Status> StartMigrationAsync(this LantarioClient lantario, StartMigrationRequest request, CancellationToken cancel)
    {
        // Sends "startMigration" with the caller's choices; PauseMigrationAsync,
        // ResumeMigrationAsync and CancelMigrationAsync are the related requests.
        var reply = await lantario.CallAsync("startMigration", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.StatusAsync(LantarioClient, CancellationToken)"/>
    public static Task<Status> StatusAsync(this LantarioClient lantario) => lantario.StatusAsync(default);

    /// <summary>
    /// What the worker is up to.
    /// </summary>
    public static async Task<Status> StatusAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "status" takes no parameters and sends Empty; its Status is the same type ReadState
        // builds from a state element.
        var reply = await lantario.CallAsync("status", new Empty(), cancel).ConfigureAwait(false);
        // A missing reply yields new Status().
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.StopCopyingAsync(LantarioClient, StopCopyingRequest, CancellationToken)"/>
    public static Task<Status> StopCopyingAsync(this LantarioClient lantario, StopCopyingRequest request) => lantario.StopCopyingAsync(request, default);

    /// <summary>
    /// Stop copying.
    /// </summary>
    public static async Task<Status> StopCopyingAsync(this LantarioClient lantario, StopCopyingRequest request, CancellationToken cancel)
    {
        // Sends "stopCopying" with the caller's request.
        var reply = await lantario.CallAsync("stopCopying", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, defaulting to a new one.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.StorageReportAsync(LantarioClient, StorageReportRequest, CancellationToken)"/>
    public static Task<StorageReport> StorageReportAsync(this LantarioClient lantario, StorageReportRequest request) => lantario.StorageReportAsync(request, default);

    /// <summary>
    /// How much storage the store uses.
    /// </summary>
    public static async Task<StorageReport> StorageReportAsync(this LantarioClient lantario, StorageReportRequest request, CancellationToken cancel)
    {
        // "storageReport" is sent with the caller's request.
        var reply = await lantario.CallAsync("storageReport", request, cancel).ConfigureAwait(false);
        // A null reply gives a new StorageReport.
        return Read<StorageReport>(reply) ?? new StorageReport();
    }

    /// <inheritdoc cref="WorkerApi.SubscriptionsAsync(LantarioClient, SubscriptionsRequest, CancellationToken)"/>
    public static Task<List<Subscription>> SubscriptionsAsync(this LantarioClient lantario, SubscriptionsRequest request) => lantario.SubscriptionsAsync(request, default);

    /// <summary>
    /// The mail subscriptions.
    /// </summary>
    public static async Task<List<Subscription>> SubscriptionsAsync(this LantarioClient lantario, SubscriptionsRequest request, CancellationToken cancel)
    {
        // Sends "subscriptions"; UnsubscribeAsync is the request that acts on one.
        var reply = await lantario.CallAsync("subscriptions", request, cancel).ConfigureAwait(false);
        // An empty reply yields an empty List of Subscription.
        return Read<List<Subscription>>(reply) ?? new List<Subscription>();
    }

    /// <inheritdoc cref="WorkerApi.SuggestRecipientsAsync(LantarioClient, SuggestRecipientsRequest, CancellationToken)"/>
    public static Task<List<Suggestion>> SuggestRecipientsAsync(this LantarioClient lantario, SuggestRecipientsRequest request) => lantario.SuggestRecipientsAsync(request, default);

    /// <summary>
    /// Possible recipients for text as typed.
    /// </summary>
    public static async Task<List<Suggestion>> SuggestRecipientsAsync(this LantarioClient lantario, SuggestRecipientsRequest request, CancellationToken cancel)
    {
        // "suggestRecipients" is sent with the typed text in the request.
        var reply = await lantario.CallAsync("suggestRecipients", request, cancel).ConfigureAwait(false);
        // A null reply gives an empty List of Suggestion, so there is simply nothing to show.
        return Read<List<Suggestion>>(reply) ?? new List<Suggestion>();
    }

    /// <inheritdoc cref="WorkerApi.SyncNowAsync(LantarioClient, SyncNowRequest, CancellationToken)"/>
    public static Task<Status> SyncNowAsync(this LantarioClient lantario, SyncNowRequest request) => lantario.SyncNowAsync(request, default);

    /// <summary>
    /// Sync now.
    /// </summary>
    public static async Task<Status> SyncNowAsync(this LantarioClient lantario, SyncNowRequest request, CancellationToken cancel)
    {
        // Sends "syncNow" with the caller's request.
        var reply = await lantario.CallAsync("syncNow", request, cancel).ConfigureAwait(false);
        // The reply is read as Status, or a new Status.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.SystemSearchAsync(LantarioClient, SystemSearchRequest, CancellationToken)"/>
    public static Task<List<Row>> SystemSearchAsync(this LantarioClient lantario, SystemSearchRequest request) => lantario.SystemSearchAsync(request, default);

    /// <summary>
    /// Search the system's own index.
    /// </summary>
    public static async Task<List<Row>> SystemSearchAsync(this LantarioClient lantario, SystemSearchRequest request, CancellationToken cancel)
    {
        // "systemSearch" returns a List of Row, the same element type as EventMailAsync.
        var reply = await lantario.CallAsync("systemSearch", request, cancel).ConfigureAwait(false);
        // An empty reply gives an empty List of Row.
        return Read<List<Row>>(reply) ?? new List<Row>();
    }

    /// <inheritdoc cref="WorkerApi.TemplatesAsync(LantarioClient, CancellationToken)"/>
    public static Task<List<Template>> TemplatesAsync(this LantarioClient lantario) => lantario.TemplatesAsync(default);

    /// <summary>
    /// All templates.
    /// </summary>
    public static async Task<List<Template>> TemplatesAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "templates" has no parameters and sends Empty.
        var reply = await lantario.CallAsync("templates", new Empty(), cancel).ConfigureAwait(false);
        // A null reply yields an empty List of Template.
        return Read<List<Template>>(reply) ?? new List<Template>();
    }

    /// <inheritdoc cref="WorkerApi.ThreadAsync(LantarioClient, ThreadRequest, CancellationToken)"/>
    public static Task<Conversation> ThreadAsync(this LantarioClient lantario, ThreadRequest request) => lantario.ThreadAsync(request, default);

    /// <summary>
    /// A whole conversation.
    /// </summary>
    public static async Task<Conversation> ThreadAsync(this LantarioClient lantario, ThreadRequest request, CancellationToken cancel)
    {
        // Sends "thread", whose reply is read as a Conversation.
        var reply = await lantario.CallAsync("thread", request, cancel).ConfigureAwait(false);
        // A missing reply becomes a new Conversation.
        return Read<Conversation>(reply) ?? new Conversation();
    }

    /// <inheritdoc cref="WorkerApi.UndoAsync(LantarioClient, CancellationToken)"/>
    public static Task<Undone> UndoAsync(this LantarioClient lantario) => lantario.UndoAsync(default);

    /// <summary>
    /// Undo the most recent change, if any.
    /// </summary>
    public static async Task<Undone> UndoAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "undo" takes no parameters; RedoAsync sends "redo" with the same Empty body and reads
        // the same Undone type.
        var reply = await lantario.CallAsync("undo", new Empty(), cancel).ConfigureAwait(false);
        // An empty reply gives a new Undone.
        return Read<Undone>(reply) ?? new Undone();
    }

    /// <inheritdoc cref="WorkerApi.UnlockVaultAsync(LantarioClient, UnlockVaultRequest, CancellationToken)"/>
    public static Task<Status> UnlockVaultAsync(this LantarioClient lantario, UnlockVaultRequest request) => lantario.UnlockVaultAsync(request, default);

    /// <summary>
    /// Unlock the store.
    /// </summary>
    public static async Task<Status> UnlockVaultAsync(this LantarioClient lantario, UnlockVaultRequest request, CancellationToken cancel)
    {
        // Returns a Status, unlike LantarioUnlockAsync, which returns a KeychainStatus.
        var reply = await lantario.CallAsync("unlockVault", request, cancel).ConfigureAwait(false);
        // A null reply gives new Status(), the same fallback the other Status-returning requests
        // use.
        return Read<Status>(reply) ?? new Status();
    }

    /// <inheritdoc cref="WorkerApi.UnsendAsync(LantarioClient, UnsendRequest, CancellationToken)"/>
    public static Task<Draft> UnsendAsync(this LantarioClient lantario, UnsendRequest request) => lantario.UnsendAsync(request, default);

    /// <summary>
    /// A sent message as a draft again.
    /// </summary>
    public static async Task<Draft> UnsendAsync(this LantarioClient lantario, UnsendRequest request, CancellationToken cancel)
    {
        // Sends "unsend", whose reply is read as a Draft like ApplyTemplateAsync.
        var reply = await lantario.CallAsync("unsend", request, cancel).ConfigureAwait(false);
        // A null reply becomes a new Draft.
        return Read<Draft>(reply) ?? new Draft();
    }

    /// <inheritdoc cref="WorkerApi.UnsubscribeAsync(LantarioClient, UnsubscribeRequest, CancellationToken)"/>
    public static Task<Unsubscribed> UnsubscribeAsync(this LantarioClient lantario, UnsubscribeRequest request) => lantario.UnsubscribeAsync(request, default);

    /// <summary>
    /// Unsubscribe from a mailing list.
    /// </summary>
    public static async Task<Unsubscribed> UnsubscribeAsync(this LantarioClient lantario, UnsubscribeRequest request, CancellationToken cancel)
    {
        // "unsubscribe" is sent with the subscription in the request.
        var reply = await lantario.CallAsync("unsubscribe", request, cancel).ConfigureAwait(false);
        // The reply is read as Unsubscribed, or a new one when absent.
        return Read<Unsubscribed>(reply) ?? new Unsubscribed();
    }

    /// <inheritdoc cref="WorkerApi.UpdateAsync(LantarioClient, CancellationToken)"/>
    public static Task<WorkerReply> UpdateAsync(this LantarioClient lantario) => lantario.UpdateAsync(default);

    /// <summary>
    /// Look for an update.
    /// </summary>
    public static async Task<WorkerReply> UpdateAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // "update" and "lantario.update" (LantarioUpdateAsync) are separate request names that both return
        // WorkerReply. Keep both names when changing either one, because the worker tells them
        // apart by name alone.
        var reply = await lantario.CallAsync("update", new Empty(), cancel).ConfigureAwait(false);
        // A missing reply yields a new WorkerReply, the same fallback LantarioUpdateAsync uses.
        return Read<WorkerReply>(reply) ?? new WorkerReply();
    }

    /// <inheritdoc cref="WorkerApi.LantarioKeychainAsync(LantarioClient, CancellationToken)"/>
    public static Task<KeychainStatus> LantarioKeychainAsync(this LantarioClient lantario) => lantario.LantarioKeychainAsync(default);

    /// <summary>
    /// The keychain's status.
    /// </summary>
    public static async Task<KeychainStatus> LantarioKeychainAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // Request names prefixed with "lantario." form their own group on the worker side. Their
        // replies are all read as KeychainStatus, even for set-password and unlock.
        var reply = await lantario.CallAsync("lantario.keychain", new Empty(), cancel).ConfigureAwait(false);
        // A null reply gives a new KeychainStatus.
        return Read<KeychainStatus>(reply) ?? new KeychainStatus();
    }

    /// <inheritdoc cref="WorkerApi.LantarioSetPasswordAsync(LantarioClient, LantarioSetPasswordRequest, CancellationToken)"/>
    public static Task<KeychainStatus> LantarioSetPasswordAsync(this LantarioClient lantario, LantarioSetPasswordRequest request) => lantario.LantarioSetPasswordAsync(request, default);

    /// <summary>
    /// Set the password.
    /// </summary>
    public static async Task<KeychainStatus> LantarioSetPasswordAsync(this LantarioClient lantario, LantarioSetPasswordRequest request, CancellationToken cancel)
    {
        // Sends "lantario.setPassword" with the password carried in the request object; nothing
        // here inspects it.
        var reply = await lantario.CallAsync("lantario.setPassword", request, cancel).ConfigureAwait(false);
        // The reply is read as KeychainStatus, or a new one when absent.
        return Read<KeychainStatus>(reply) ?? new KeychainStatus();
    }

    /// <inheritdoc cref="WorkerApi.LantarioUnlockAsync(LantarioClient, LantarioUnlockRequest, CancellationToken)"/>
    public static Task<KeychainStatus> LantarioUnlockAsync(this LantarioClient lantario, LantarioUnlockRequest request) => lantario.LantarioUnlockAsync(request, default);

    /// <summary>
    /// Unlock the store.
    /// </summary>
    public static async Task<KeychainStatus> LantarioUnlockAsync(this LantarioClient lantario, LantarioUnlockRequest request, CancellationToken cancel)
    {
        // Sends "lantario.unlock"; UnlockVaultAsync sends the separate name "unlockVault".
        var reply = await lantario.CallAsync("lantario.unlock", request, cancel).ConfigureAwait(false);
        // A null reply becomes a new KeychainStatus.
        return Read<KeychainStatus>(reply) ?? new KeychainStatus();
    }

    /// <inheritdoc cref="WorkerApi.LantarioUpdateAsync(LantarioClient, CancellationToken)"/>
    public static Task<WorkerReply> LantarioUpdateAsync(this LantarioClient lantario) => lantario.LantarioUpdateAsync(default);

    /// <summary>
    /// Look for an update.
    /// </summary>
    public static async Task<WorkerReply> LantarioUpdateAsync(this LantarioClient lantario, CancellationToken cancel)
    {
        // This is the "lantario."-prefixed counterpart of UpdateAsync. The reply type is the same, but
        // the request name is different.
        var reply = await lantario.CallAsync("lantario.update", new Empty(), cancel).ConfigureAwait(false);
        // An empty reply yields a new WorkerReply.
        return Read<WorkerReply>(reply) ?? new WorkerReply();
    }

    /// A reply's state, or nothing if it doesn't have one.
    static T? Read<T>(JsonElement? reply)
    {
        // The property pattern matches only when the nullable reply has a value and its ValueKind
        // is not Null, and it binds that value to r; for example, a reply holding the JSON text
        // null skips deserialization. A reply whose JSON does not fit T makes JsonSerializer
        // throw, and the exception reaches the caller.
        if (reply is { ValueKind: not JsonValueKind.Null } r)
            return JsonSerializer.Deserialize<T>(r);

        // For the reference types used here, default is null, which every caller above turns into
        // a freshly constructed result with ??.
        return default;
    }
}
