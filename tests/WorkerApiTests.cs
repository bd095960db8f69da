/*
 * Checks WorkerApi's typed layer: how an empty reply is turned into an empty object or list, how
 * ReadState fills in null and missing keys, that people settings go back to the worker unchanged,
 * and the JSON names a request is sent under.
 */
using System.Text.Json;

namespace Vellenor.Tests;

public class WorkerApiTests
{
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    [Fact]
    public async Task An_empty_reply_gives_an_empty_object_or_list()
    {
        using var client = ClientTests.StandIn();
        var status = await client.ActAsync(new ActRequest { Do = "archive" }).WaitAsync(Wait);
        Assert.Empty(status.Accounts);
        Assert.Equal("", status.Version);
        Assert.Empty(await client.AddinsAsync().WaitAsync(Wait));
    }

    [Fact]
    public void ReadState_gives_empty_lists_and_strings_for_nulls_and_missing_keys()
    {
        // The missing undo text reads as "" while seq keeps the 3 that was sent.
        var state = WorkerApi.ReadState(JsonDocument.Parse("""{"accounts":null,"arrivals":null,"undo":{"seq":3}}""").RootElement);
        Assert.Empty(state.Accounts);
        Assert.Empty(state.Arrivals);
        Assert.Empty(state.Log);
        Assert.Equal("", state.Notify);
        Assert.Equal("", state.Undo.Undo);
        Assert.Equal(3, state.Undo.Seq);
    }

    [Fact]
    public void People_settings_sent_back_keep_what_the_worker_sent()
    {
        // The people settings go back whole (SetPeopleSettingsRequest), with parts the window never reads.
        var state = WorkerApi.ReadState(JsonDocument.Parse("""{"people":{"minSent":2,"automatic":{"on":true,"every":7}}}""").RootElement);
        var sent = JsonSerializer.SerializeToElement(new SetPeopleSettingsRequest { Settings = state.People }).GetProperty("settings");
        Assert.Equal(2, sent.GetProperty("minSent").GetInt64());
        // The raw text matches exactly, so the nested object goes back as the worker sent it.
        Assert.Equal("""{"on":true,"every":7}""", sent.GetProperty("automatic").GetRawText());
    }

    [Fact]
    public async Task A_request_sends_its_list_under_its_JSON_name()
    {
        // A worker that answers the first request with that request itself.
        using var client = new LantarioClient("/bin/sh", ["-c", """read -r line; printf '{"id":1,"reply":%s}\n' "$line"; cat > /dev/null"""]);
        var sent = await client.CallAsync("cleanUp", new CleanUpRequest { Emails = ["a@example.org"], DryRun = true }).WaitAsync(Wait);
        // The reply is the request itself, with the call's name and its body.
        Assert.Equal("cleanUp", sent!.Value.GetProperty("name").GetString());
        var body = sent.Value.GetProperty("body");
        Assert.Equal("a@example.org", body.GetProperty("emails")[0].GetString());
        Assert.True(body.GetProperty("dryRun").GetBoolean());
    }
}
