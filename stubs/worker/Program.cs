// A plain stand-in for vellenor-worker.exe, the mail engine, which is not in this repository. It speaks
// the worker's protocol (one line of JSON each way) so that the program starts and its windows open:
// it holds no accounts and no mail, and answers every request it does not know with no reply.
using System.Text;
using System.Text.Json.Nodes;

Console.OutputEncoding = new UTF8Encoding(false);
var input = new StreamReader(Console.OpenStandardInput(), new UTF8Encoding(false));

// A state with empty lists and no nested null, so the windows have nothing to dereference.
JsonObject State() => new() { ["version"] = "stand-in", ["accounts"] = new JsonArray() };

void Send(JsonObject message)
{
    Console.Out.Write(message.ToJsonString() + "\n");
    Console.Out.Flush();
}

Send(new JsonObject { ["state"] = State() });

// The program closes this input when it ends the worker; that is the sign to leave.
while (input.ReadLine() is { } line)
{
    JsonObject? request;
    try { request = JsonNode.Parse(line) as JsonObject; }
    catch (System.Text.Json.JsonException) { continue; }
    if (request == null) continue;
    JsonNode? reply = (string?)request["name"] switch
    {
        "status" => State(),
        "lantario.keychain" or "lantario.setPassword" or "lantario.unlock" =>
            new JsonObject { ["locked"] = false, ["needsPassword"] = false },
        "lantario.update" => new JsonObject { ["newer"] = false },
        _ => null,
    };
    Send(new JsonObject { ["id"] = request["id"]?.DeepClone(), ["reply"] = reply });
}
