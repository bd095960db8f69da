using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Lantario;

namespace Vellenor;

// What a task pane over a message being written is told about it, and what it may change
// there. All of these are answered by the compose window: `Item` is the message as the
// editor holds it now, `Insert`, `SetSubject` and `Attach` change it, and `File` turns an
// attachment id the pane was given back into the path of the file it names.
internal record AddinCompose(
    Func<JsonNode> Item,
    Action<string, bool, bool> Insert,
    Action<string> SetSubject,
    Action<string, string> Attach,
    Func<string, string?> File)
{
    // `Name <mailbox>` and the bare mailbox, both, in Office.js's shape
    public static JsonArray Addresses(string list)
    {
        var a = new JsonArray();
        // Empty entries between commas are dropped; a comma inside quotes, as in `"Doe, Jane" <x>`,
        // is part of the name and splits nothing.
        foreach (var whole in Regex.Split(list, ",(?=(?:[^\"]*\"[^\"]*\")*[^\"]*$)").Select(e => e.Trim()).Where(e => e.Length > 0))
        {
            var name = whole;
            var mailbox = whole;
            var angle = whole.IndexOf('<');
            var close = whole.IndexOf('>');
            // Without a `<...>` pair, the name and the mailbox are both the whole entry.
            if (angle >= 0 && close > angle)
            {
                mailbox = whole[(angle + 1)..close].Trim();
                // Surrounding quotes are stripped, so `"Team" <x>` gives the name Team and the
                // mailbox x.
                name = whole[..angle].Trim(' ', '"');
                // `<x>` alone uses the mailbox as its name.
                if (name.Length == 0) name = mailbox;
            }
            // An entry whose mailbox is empty, such as `<>`, is left out.
            if (mailbox.Length > 0) a.Add(new JsonObject { ["displayName"] = name, ["emailAddress"] = mailbox });
        }
        return a;
    }
}
