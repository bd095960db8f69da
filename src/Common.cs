/*
 * Data-only classes that System.Text.Json reads and writes under the camelCase keys given in each
 * JsonPropertyName attribute. None has methods, so all behaviour lies in the serializer and in the
 * converters named on list properties. Every string starts empty, every nested object as a new
 * instance and every list as a new empty list. An object built in code, or read from JSON that
 * omits a key, therefore holds these defaults rather than null, but an explicit JSON null for a
 * string still stores null. Integer fields are long, so a JSON number outside the Int64 range or
 * with a fraction makes deserialization throw.
 */
namespace Vellenor;

using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

/// <summary>
/// The largest of these classes, combining scalar settings with nested objects and lists. Each
/// member is initialised, so members the JSON left out can be walked without null checks.
/// </summary>
public sealed class Status
{
        [JsonPropertyName("version")]
        public string Version { get; set; } = "";

        [JsonPropertyName("archive")]
        public string Archive { get; set; } = "";

        [JsonPropertyName("speed")]
        public string Speed { get; set; } = "";

        [JsonPropertyName("vault")]
        public VaultStatus Vault { get; set; } = new VaultStatus();

        /// <summary>
        /// A missing "loaded" key leaves this false, which cannot be told apart from an explicit
        /// false.
        /// </summary>
        [JsonPropertyName("loaded")]
        public bool Loaded { get; set; }

        [JsonPropertyName("api")]
        public APIStatus Api { get; set; } = new APIStatus();

        [JsonPropertyName("people")]
        public PeopleConfig People { get; set; } = new PeopleConfig();

        [JsonPropertyName("images")]
        public ImagePolicy Images { get; set; } = new ImagePolicy();

        /// <summary>
        /// This is read as a whole number, and it stays 0 when the key is absent.
        /// </summary>
        [JsonPropertyName("undoSend")]
        public long UndoSend { get; set; }

        [JsonPropertyName("meanings")]
        public bool Meanings { get; set; }

        [JsonPropertyName("askImages")]
        public bool AskImages { get; set; }

        [JsonPropertyName("client")]
        public bool Client { get; set; }

        [JsonPropertyName("microsoft")]
        public bool Microsoft { get; set; }

        [JsonPropertyName("notify")]
        public string Notify { get; set; } = "";

        [JsonPropertyName("signIn")]
        public SignIn SignIn { get; set; } = new SignIn();

        /// <summary>
        /// Each list property carries LantarioNullAsEmpty closed over its own list type. That type
        /// argument must match the property type, or System.Text.Json rejects the converter the
        /// first time the property is serialized or deserialized.
        /// </summary>
        [JsonPropertyName("accounts")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<AccountStatus>>))]
        public List<AccountStatus> Accounts { get; set; } = new List<AccountStatus>();

        [JsonPropertyName("arrivals")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Arrival>>))]
        public List<Arrival> Arrivals { get; set; } = new List<Arrival>();

        [JsonPropertyName("migrations")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<MigrationStatus>>))]
        public List<MigrationStatus> Migrations { get; set; } = new List<MigrationStatus>();

        [JsonPropertyName("copies")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<CopyStatus>>))]
        public List<CopyStatus> Copies { get; set; } = new List<CopyStatus>();

        [JsonPropertyName("contactChoices")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<ContactChoice>>))]
        public List<ContactChoice> ContactChoices { get; set; } = new List<ContactChoice>();

        [JsonPropertyName("merging")]
        public MergeProgress Merging { get; set; } = new MergeProgress();

        [JsonPropertyName("pdfSave")]
        public PDFSaveStatus PdfSave { get; set; } = new PDFSaveStatus();

        [JsonPropertyName("financialStart")]
        public MonthDay FinancialStart { get; set; } = new MonthDay();

        [JsonPropertyName("undo")]
        public UndoStatus Undo { get; set; } = new UndoStatus();

        [JsonPropertyName("clientFile")]
        public string ClientFile { get; set; } = "";

        /// <summary>
        /// This is a list of plain strings, with no structure imposed on its entries here.
        /// </summary>
        [JsonPropertyName("log")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Log { get; set; } = new List<string>();
}

/// <summary>
/// Counts and byte totals are long, so totals above the Int32 limit of about 2.1 billion still fit.
/// The three grouped lists share the SizeGroup element type, each with its own converter attribute.
/// </summary>
public sealed class StorageReport
{
        [JsonPropertyName("messages")]
        public long Messages { get; set; }

        [JsonPropertyName("bytes")]
        public long Bytes { get; set; }

        /// <summary>
        /// Purged and PurgedBytes are separate fields, and nothing in this class keeps them
        /// consistent with Messages and Bytes.
        /// </summary>
        [JsonPropertyName("purged")]
        public long Purged { get; set; }

        [JsonPropertyName("purgedBytes")]
        public long PurgedBytes { get; set; }

        [JsonPropertyName("senders")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<SizeGroup>>))]
        public List<SizeGroup> Senders { get; set; } = new List<SizeGroup>();

        [JsonPropertyName("folders")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<SizeGroup>>))]
        public List<SizeGroup> Folders { get; set; } = new List<SizeGroup>();

        [JsonPropertyName("years")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<SizeGroup>>))]
        public List<SizeGroup> Years { get; set; } = new List<SizeGroup>();

        [JsonPropertyName("largest")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<LargeMessage>>))]
        public List<LargeMessage> Largest { get; set; } = new List<LargeMessage>();
}

public sealed class Thumbnail
{
        [JsonPropertyName("thumb")]
        public string Thumb { get; set; } = "";
}

/// <summary>
/// Undo and redo each have a string slot and a word form, alongside a sequence number. Nothing here
/// ties the pairs together, so any agreement between them comes from whoever fills the object.
/// </summary>
public sealed class UndoStatus
{
        [JsonPropertyName("seq")]
        public long Seq { get; set; }

        [JsonPropertyName("undo")]
        public string Undo { get; set; } = "";

        [JsonPropertyName("undoWords")]
        public string UndoWords { get; set; } = "";

        [JsonPropertyName("redo")]
        public string Redo { get; set; } = "";

        [JsonPropertyName("redoWords")]
        public string RedoWords { get; set; } = "";
}

/// <summary>
/// A single count with no other fields, defaulting to 0 when the key is missing.
/// </summary>
public sealed class UpdatesApplied
{
        [JsonPropertyName("changed")]
        public long Changed { get; set; }
}

/// <summary>
/// Date, Label and Color are free strings with no format enforced here, and the serializer copies
/// them exactly as given.
/// </summary>
public sealed class ViewDay
{
        [JsonPropertyName("number")]
        public long Number { get; set; }

        [JsonPropertyName("today")]
        public bool Today { get; set; }

        [JsonPropertyName("inMonth")]
        public bool InMonth { get; set; }

        [JsonPropertyName("busy")]
        public bool Busy { get; set; }

        [JsonPropertyName("date")]
        public string Date { get; set; } = "";

        [JsonPropertyName("label")]
        public string Label { get; set; } = "";

        [JsonPropertyName("color")]
        public string Color { get; set; } = "";

        /// <summary>
        /// AllDay and Timed are two separate lists of the same ViewEvent type. An event lands in
        /// one or the other through whatever code fills the object, not through anything in this
        /// class.
        /// </summary>
        [JsonPropertyName("allDay")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<ViewEvent>>))]
        public List<ViewEvent> AllDay { get; set; } = new List<ViewEvent>();

        [JsonPropertyName("timed")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<ViewEvent>>))]
        public List<ViewEvent> Timed { get; set; } = new List<ViewEvent>();
}
