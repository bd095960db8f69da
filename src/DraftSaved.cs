using System.Text.Json;
using System.Text.Json.Serialization;

namespace Vellenor
{
    // DraftID: the handle of a saved draft.
    public sealed class DraftSaved
    {
        /// <summary>
        /// Keep this value and pass it back as Draft.DraftId so later saves update this draft.
        /// </summary>
        [JsonPropertyName("draftId")]
        public string DraftId { get; set; } = "";
    }
}
