/*
 * Defines the JSON shapes for PDF export: a plan of counts and folders, a set of save options, and
 * a status record. Every property maps to a camelCase JSON name through JsonPropertyName, so
 * changing an attribute string changes the wire format while renaming the C# property does not.
 * Initializers on strings, lists and nested objects take effect only when a key is absent from the
 * JSON. PDFSaveStatus is the one type that holds the others, as lists of PDFSaveKept, PDFSaveRetry
 * and PDFSaveFolder.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Vellenor;

/// <summary>
/// Each counter is a long that stays 0 when its key is missing. A JSON null in any of them makes
/// System.Text.Json throw, because long is not nullable.
/// </summary>
public sealed class PDFPlan {
    [JsonPropertyName("messages")] public long Messages { get; set; }
    [JsonPropertyName("pdfs")] public long Pdfs { get; set; }
    [JsonPropertyName("saved")] public long Saved { get; set; }
    [JsonPropertyName("bytes")] public long Bytes { get; set; }
    [JsonPropertyName("stubs")] public long Stubs { get; set; }
    [JsonPropertyName("inSeveral")] public long InSeveral { get; set; }
    [JsonPropertyName("gone")] public long Gone { get; set; }
    [JsonPropertyName("damaged")] public long Damaged { get; set; }
    [JsonPropertyName("changed")] public long Changed { get; set; }
    [JsonPropertyName("moved")] public long Moved { get; set; }
    [JsonPropertyName("removed")] public long Removed { get; set; }
    [JsonPropertyName("carried")] public long Carried { get; set; }
    /// <summary>
    /// The initializer gives an empty list when "folders" is absent. A value that is present is
    /// read through LantarioNullAsEmpty.
    /// </summary>
    [JsonPropertyName("folders")] [JsonConverter(typeof(LantarioNullAsEmpty<List<PDFPlanFolder>>))] public List<PDFPlanFolder> Folders { get; set; } = new();
    [JsonPropertyName("fromFolder")] public string FromFolder { get; set; } = "";
    /// <summary>
    /// Room starts as a fresh instance, so a plan whose JSON lacks "room" still has a non-null
    /// Room.
    /// </summary>
    [JsonPropertyName("room")] public Room Room { get; set; } = new Room();
    [JsonPropertyName("words")] public string Words { get; set; } = "";
}

/// <summary>
/// Each bool option reads false and Margin reads 0.0 when omitted, so leaving a flag out of the
/// request turns it off.
/// </summary>
public sealed class PDFSave {
    [JsonPropertyName("everyFolder")] public bool EveryFolder { get; set; }
    [JsonPropertyName("bySender")] public bool BySender { get; set; }
    [JsonPropertyName("together")] public bool Together { get; set; }
    [JsonPropertyName("perConversation")] public bool PerConversation { get; set; }
    [JsonPropertyName("attachments")] public bool Attachments { get; set; }
    [JsonPropertyName("embed")] public bool Embed { get; set; }
    [JsonPropertyName("accounts")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Accounts { get; set; } = new();
    [JsonPropertyName("folders")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Folders { get; set; } = new();
    /// <summary>
    /// From and To are kept as raw strings, with "" when absent, and no format is checked when the
    /// JSON is read.
    /// </summary>
    [JsonPropertyName("from")] public string From { get; set; } = "";
    [JsonPropertyName("to")] public string To { get; set; } = "";
    [JsonPropertyName("once")] public bool Once { get; set; }
    [JsonPropertyName("keepEml")] public bool KeepEml { get; set; }
    [JsonPropertyName("daily")] public bool Daily { get; set; }
    [JsonPropertyName("arrivals")] public bool Arrivals { get; set; }
    [JsonPropertyName("group")] public string Group { get; set; } = "";
    /// <summary>
    /// FinancialStart defaults to a new MonthDay, so it is non-null when "financialStart" is
    /// absent.
    /// </summary>
    [JsonPropertyName("financialStart")] public MonthDay FinancialStart { get; set; } = new MonthDay();
    [JsonPropertyName("margin")] public double Margin { get; set; }
    [JsonPropertyName("plain")] public bool Plain { get; set; }
    /// <summary>
    /// Order is a list, so the element order of the JSON array is kept as given.
    /// </summary>
    [JsonPropertyName("order")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Order { get; set; } = new();
    [JsonPropertyName("dir")] public string Dir { get; set; } = "";
    [JsonPropertyName("changeFrom")] public string ChangeFrom { get; set; } = "";
    [JsonPropertyName("paper")] public string Paper { get; set; } = "";
}

public sealed class PDFSaveKept {
    [JsonPropertyName("dir")] public string Dir { get; set; } = "";
    [JsonPropertyName("accounts")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Accounts { get; set; } = new();
    /// <summary>
    /// Last defaults to the ISO 8601 text of DateTime.MinValue in UTC rather than "". The default
    /// therefore still parses as a DateTime.
    /// </summary>
    [JsonPropertyName("last")] public string Last { get; set; } = "0001-01-01T00:00:00Z";
    [JsonPropertyName("arrivals")] public bool Arrivals { get; set; }
    [JsonPropertyName("choices")] [JsonConverter(typeof(LantarioNullAsEmpty<List<PDFChoice>>))] public List<PDFChoice> Choices { get; set; } = new();
}
/// <summary>
/// One entry of PDFSaveStatus.Folders. Kept, Checking and Checked are separate bools with no rule
/// here linking them, and Missing defaults to 0.
/// </summary>
public sealed class PDFSaveFolder {
    [JsonPropertyName("dir")] public string Dir { get; set; } = "";
    [JsonPropertyName("accounts")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Accounts { get; set; } = new();
    [JsonPropertyName("kept")] public bool Kept { get; set; }
    [JsonPropertyName("checking")] public bool Checking { get; set; }
    [JsonPropertyName("checked")] public bool Checked { get; set; }
    [JsonPropertyName("missing")] public long Missing { get; set; }
    [JsonPropertyName("problems")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Problems { get; set; } = new();
    [JsonPropertyName("at")] public string At { get; set; } = "0001-01-01T00:00:00Z";
    [JsonPropertyName("line")] public string Line { get; set; } = "";
}

/// <summary>
/// One entry of PDFSaveStatus.Retries. Failed is a count and Failures is a list, and nothing here
/// keeps the two in step.
/// </summary>
public sealed class PDFSaveRetry {
    [JsonPropertyName("dir")] public string Dir { get; set; } = "";
    [JsonPropertyName("accounts")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Accounts { get; set; } = new();
    [JsonPropertyName("failed")] public long Failed { get; set; }
    [JsonPropertyName("failures")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Failures { get; set; } = new();
    [JsonPropertyName("next")] public string Next { get; set; } = "0001-01-01T00:00:00Z";
    [JsonPropertyName("line")] public string Line { get; set; } = "";
}
/// <summary>
/// State is "" until set, and the counters start at 0. When serialized, Kept, Retries and Folders
/// are written as arrays of the three types above.
/// </summary>
public sealed class PDFSaveStatus {
    [JsonPropertyName("state")] public string State { get; set; } = "";
    [JsonPropertyName("total")] public long Total { get; set; }
    [JsonPropertyName("done")] public long Done { get; set; }
    [JsonPropertyName("failed")] public long Failed { get; set; }
    [JsonPropertyName("dir")] public string Dir { get; set; } = "";
    [JsonPropertyName("plain")] public bool Plain { get; set; }
    [JsonPropertyName("daily")] public bool Daily { get; set; }
    [JsonPropertyName("arrivals")] public bool Arrivals { get; set; }
    [JsonPropertyName("failures")] [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))] public List<string> Failures { get; set; } = new();
    [JsonPropertyName("error")] public string Error { get; set; } = "";
    [JsonPropertyName("line")] public string Line { get; set; } = "";
    [JsonPropertyName("kept")] [JsonConverter(typeof(LantarioNullAsEmpty<List<PDFSaveKept>>))] public List<PDFSaveKept> Kept { get; set; } = new();
    [JsonPropertyName("retries")] [JsonConverter(typeof(LantarioNullAsEmpty<List<PDFSaveRetry>>))] public List<PDFSaveRetry> Retries { get; set; } = new();
    [JsonPropertyName("folders")] [JsonConverter(typeof(LantarioNullAsEmpty<List<PDFSaveFolder>>))] public List<PDFSaveFolder> Folders { get; set; } = new();
}
