/*
 * Request bodies that a window hands to LantarioClient.CallAsync, which serializes each one by its
 * runtime type into the "body" of a single JSON line sent to the worker. The JsonPropertyName keys
 * are what goes on the wire. A C# property can be renamed without changing what is sent, but a
 * changed key does change it. String properties start as the empty string, and numbers and flags
 * start as zero or false. CallAsync passes no serializer options, so an unset member is still
 * written, with that default value.
 */
namespace Vellenor;

using System.Collections.Generic;
using System.Text.Json.Serialization;

// Requests that no window sends have no fields here.

public sealed class AnswerRequest
{
        /// <summary>
        /// Email and Id are sent as empty strings when left unset, never as null, because both
        /// start as the empty string.
        /// </summary>
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        /// <summary>"reply", "replyAll", "forward" or "draft".</summary>
        [JsonPropertyName("kind")]
        public string Kind { get; set; } = "";
}

public sealed class AttachmentRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        /// <summary>
        /// A long, so a missing key reads as 0, and any JSON integer in the 64-bit range fits.
        /// </summary>
        [JsonPropertyName("index")]
        public long Index { get; set; }
}

public sealed class ConversationPrintRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("thread")]
        public string Thread { get; set; } = "";

        [JsonPropertyName("noMargins")]
        public bool NoMargins { get; set; }
}

public sealed class DeleteDraftRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("draftId")]
        public string DraftId { get; set; } = "";
}

public sealed class ImageRuleRequest
{
        [JsonPropertyName("from")]
        public string From { get; set; } = "";

        /// <summary>The rule is for everyone at the sender's domain.</summary>
        [JsonPropertyName("domain")]
        public bool Domain { get; set; }

        [JsonPropertyName("allow")]
        public bool Allow { get; set; }
}

public sealed class MailboxesRequest
{
        /// <summary>
        /// HandleNull makes the converter run for null too, and it writes an empty list in place of
        /// null. So this key is sent as [] even if the list is set to null, and a null coming from
        /// JSON reads back as an empty list.
        /// </summary>
        [JsonPropertyName("emails")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Emails { get; set; } = new List<string>();
}

public sealed class MessageRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("id")]
        public string Id { get; set; } = "";
}

/// <summary>
/// With no members this serializes to {}, the same body CallAsync writes for a null payload, so the
/// request carries nothing beyond its name and id.
/// </summary>
public sealed class MessageFileAttachmentRequest
{
}

public sealed class MoreMailRequest
{
}

public sealed class SearchRequest
{
        /// <summary>
        /// Converted like MailboxesRequest.Emails, so a null list goes out as [].
        /// </summary>
        [JsonPropertyName("emails")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Emails { get; set; } = new List<string>();

        [JsonPropertyName("mailbox")]
        public string Mailbox { get; set; } = "";

        [JsonPropertyName("query")]
        public string Query { get; set; } = "";

        [JsonPropertyName("offset")]
        public long Offset { get; set; }

        [JsonPropertyName("limit")]
        public long Limit { get; set; }
}

/// <summary>
/// Also sent as an empty object.
/// </summary>
public sealed class SystemSearchRequest
{
}

public sealed class SetSystemSearchRequest
{
}

public sealed class ThreadRequest
{
}

public sealed class UnsendRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("outbox")]
        public string Outbox { get; set; } = "";
}

/// <summary>
/// CreateFolderRequest through SetSignatureRequest carry no fields, so each is sent as {}.
/// </summary>
public sealed class CreateFolderRequest
{
}

public sealed class RenameFolderRequest
{
}

public sealed class DeleteFolderRequest
{
}

public sealed class SaveSearchRequest
{
}

public sealed class DeleteSearchRequest
{
}

public sealed class SetSpamRequest
{
}

public sealed class SetSignatureRequest
{
}

public sealed class RunRuleRequest
{
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        /// <summary>
        /// Converted like the other Emails lists, so a null list is written as [].
        /// </summary>
        [JsonPropertyName("emails")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Emails { get; set; } = new List<string>();

        /// <summary>Only say what would change.</summary>
        [JsonPropertyName("dryRun")]
        public bool DryRun { get; set; }
}

public sealed class DeleteRuleRequest
{
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";
}

public sealed class DeleteTemplateRequest
{
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";
}

public sealed class StorageReportRequest
{
        [JsonPropertyName("emails")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Emails { get; set; } = new List<string>();
}

public sealed class SubscriptionsRequest
{
        [JsonPropertyName("emails")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Emails { get; set; } = new List<string>();
}

public sealed class UnsubscribeRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("id")]
        public string Id { get; set; } = "";
}

/// <summary>
/// SearchMeaningRequest through SpotlightGoneRequest are empty too, and each sends {}.
/// </summary>
public sealed class SearchMeaningRequest
{
}

public sealed class SaveMeaningsRequest
{
}

public sealed class MeaningPendingRequest
{
}

public sealed class SpotlightItemsRequest
{
}

public sealed class SpotlightGoneRequest
{
}

public sealed class AddinItemRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("id")]
        public string Id { get; set; } = "";
}

public sealed class AddinAttachmentRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        /// <summary>The attachment's id, as the add-in was given it.</summary>
        [JsonPropertyName("attachment")]
        public string Attachment { get; set; } = "";
}

public sealed class AddinFileRequest
{
        /// <summary>
        /// Name travels alongside Content. Both are plain strings on the wire, with the file's
        /// bytes already encoded into Content.
        /// </summary>
        [JsonPropertyName("name")]
        public string Name { get; set; } = "";

        /// <summary>Base64.</summary>
        [JsonPropertyName("content")]
        public string Content { get; set; } = "";
}

public sealed class AddinReplyRequest
{
        [JsonPropertyName("email")]
        public string Email { get; set; } = "";

        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        [JsonPropertyName("html")]
        public string Html { get; set; } = "";

        [JsonPropertyName("all")]
        public bool All { get; set; }
}

public sealed class RemoveAddinRequest
{
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";
}

public sealed class AnswerAPIRequestRequest
{
        /// <summary>
        /// Id and Allow go out together. Allow is false unless it is set, so a request built
        /// without it sends false.
        /// </summary>
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        [JsonPropertyName("allow")]
        public bool Allow { get; set; }
}

public sealed class RemoveAPIClientRequest
{
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";
}
