using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace Vellenor
{
    // StatusJSON: one mirror pair's state.
    public sealed class CopyStatus
    {
        [JsonPropertyName("id")]
        public string Id { get; set; } = "";

        /// <summary>
        /// From and To name the two ends of the pair; with Both unset copying runs only from From
        /// to To.
        /// </summary>
        [JsonPropertyName("from")]
        public string From { get; set; } = "";

        [JsonPropertyName("to")]
        public string To { get; set; } = "";

        [JsonPropertyName("both")]
        public bool Both { get; set; }
        [JsonPropertyName("deletions")]
        public bool Deletions { get; set; }
        [JsonPropertyName("paused")]
        public bool Paused { get; set; }
        [JsonPropertyName("keep")]
        public bool Keep { get; set; }
        [JsonPropertyName("mail")]
        public bool Mail { get; set; }
        [JsonPropertyName("contacts")]
        public bool Contacts { get; set; }
        [JsonPropertyName("calendars")]
        public bool Calendars { get; set; }
        [JsonPropertyName("running")]
        public bool Running { get; set; }

        /// <summary>
        /// A long so a large running total cannot overflow; it counts items, not bytes.
        /// </summary>
        [JsonPropertyName("copied")]
        public long Copied { get; set; }

        /// <summary>
        /// Arrives as text; this default is the zero instant, which stands for a pair that has
        /// never run.
        /// </summary>
        [JsonPropertyName("lastRun")]
        public string LastRun { get; set; } = "0001-01-01T00:00:00Z";

        [JsonPropertyName("error")]
        public string Error { get; set; } = "";

        [JsonPropertyName("what")]
        public string What { get; set; } = "";

        [JsonPropertyName("line")]
        public string Line { get; set; } = "";
    }

    // DedupGroupJSON: one set of what lantario thinks has the same content.
    // keep is the copy worth keeping; extra are its duplicates.
    public sealed class DuplicateGroup
    {
        [JsonPropertyName("keep")]
        public Copy Keep { get; set; } = new Copy();

        /// <summary>
        /// A null from the other side is read as an empty list, so callers can loop over Extra
        /// without a null check.
        /// </summary>
        [JsonPropertyName("extra")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<Copy>>))]
        public List<Copy> Extra { get; set; } = new List<Copy>();
    }

    // ImagePolicyJSON: a mode with its allow and deny lists.
    public sealed class ImagePolicy
    {
        [JsonPropertyName("mode")]
        public string Mode { get; set; } = "";

        [JsonPropertyName("allow")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Allow { get; set; } = new List<string>();
        [JsonPropertyName("deny")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Deny { get; set; } = new List<string>();
    }

    // ImportJSON: how many contacts an import added and updated,
    // and the problems it ran into.
    public sealed class Imported
    {
        [JsonPropertyName("added")]
        public long Added { get; set; }
        [JsonPropertyName("updated")]
        public long Updated { get; set; }
        [JsonPropertyName("problems")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Problems { get; set; } = new List<string>();
    }

    // FolderWork: what lantario learned about a folder: the problem with it
    // (empty when there is none), how many it repaired, and when it looked.
    public sealed class FolderCheck
    {
        /// <summary>
        /// An empty string means no problem was found, so test for emptiness rather than null.
        /// </summary>
        [JsonPropertyName("problem")]
        public string Problem { get; set; } = "";

        [JsonPropertyName("repaired")]
        public long Repaired { get; set; }

        /// <summary>
        /// Text time; the zero instant default means the folder has not been looked at yet.
        /// </summary>
        [JsonPropertyName("checked")]
        public string Checked { get; set; } = "0001-01-01T00:00:00Z";
    }
}
