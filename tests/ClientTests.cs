using System.Text.Json;
using System.Text.Json.Serialization;

namespace Vellenor.Tests;

public class ClientTests
{
    /// The stand-in worker, started by path as the program starts vellenor-worker.exe.
    internal static LantarioClient StandIn() =>
        new(Path.Combine(AppContext.BaseDirectory, OperatingSystem.IsWindows() ? "vellenor-worker.exe" : "vellenor-worker"), []);

    /// <summary>
    /// Bounds every await, so a worker that hangs fails the test instead of blocking it.
    /// </summary>
    static readonly TimeSpan Wait = TimeSpan.FromSeconds(20);

    [Fact]
    public async Task A_call_gets_its_own_reply_and_an_unknown_request_none()
    {
        using var client = StandIn();
        // Both calls are sent before either is awaited, so the right reply has to be matched to
        // each call.
        var update = client.CallAsync("lantario.update", new { });
        var other = client.CallAsync("nothingLikeThis", new { });
        var reply = await update.WaitAsync(Wait);
        Assert.False(reply!.Value.GetProperty("newer").GetBoolean());
        Assert.Null(await other.WaitAsync(Wait));
    }

    [Fact]
    public async Task The_workers_state_reaches_Events_Latest_and_AskLatest()
    {
        using var client = StandIn();
        await using var states = client.Events().GetAsyncEnumerator();
        Assert.True(await states.MoveNextAsync().AsTask().WaitAsync(Wait));
        Assert.Equal("stand-in", states.Current.GetProperty("version").GetString());
        Assert.Equal("stand-in", client.Latest()!.Value.GetProperty("version").GetString());
        var asked = await client.AskLatest().WaitAsync(Wait);
        Assert.Equal(JsonValueKind.Array, asked!.Value.GetProperty("accounts").ValueKind);
    }

    [Fact]
    public async Task A_missing_worker_makes_a_client_whose_every_call_fails()
    {
        using var client = new LantarioClient(Path.Combine(AppContext.BaseDirectory, "no-such-worker"), []);
        var e = await Assert.ThrowsAsync<LantarioException>(() => client.CallAsync("status", new { }));
        Assert.Equal("The worker could not be started.", e.Message);
        // The second call fails as well, and Events ends at once with no state.
        await Assert.ThrowsAsync<LantarioException>(() => client.CallAsync("status", new { }));
        Assert.False(await client.Events().GetAsyncEnumerator().MoveNextAsync());
    }

    [Fact]
    public async Task A_worker_that_exits_fails_the_pending_call_and_every_later_one()
    {
        // It reads one request and leaves without answering.
        using var client = new LantarioClient("/bin/sh", ["-c", "read line; exit 0"]);
        // The script reads this request line and exits without writing a reply.
        var pending = client.CallAsync("status", new { });
        var e = await Assert.ThrowsAsync<LantarioException>(() => pending.WaitAsync(Wait));
        Assert.Equal("The worker has stopped.", e.Message);
        await Assert.ThrowsAsync<LantarioException>(() => client.CallAsync("status", new { }));
    }

    [Fact]
    public async Task A_cancelled_call_stops_waiting()
    {
        // A worker that never answers.
        using var client = new LantarioClient("/bin/sh", ["-c", "cat > /dev/null"]);
        // Cancels after 200 ms; ThrowsAnyAsync also accepts TaskCanceledException, which derives
        // from OperationCanceledException.
        using var cancel = new CancellationTokenSource(200);
        await Assert.ThrowsAnyAsync<OperationCanceledException>(() => client.CallAsync("status", new { }, cancel.Token).WaitAsync(Wait));
    }

    sealed class Holder
    {
        [JsonPropertyName("names")]
        [JsonConverter(typeof(LantarioNullAsEmpty<List<string>>))]
        public List<string> Names { get; set; } = new List<string>();
    }

    [Fact]
    public void NullAsEmpty_reads_an_explicit_null_as_empty_and_writes_the_value()
    {
        // An explicit null gives an empty list and not null, and writing passes the list through
        // as it is.
        Assert.Empty(JsonSerializer.Deserialize<Holder>("""{"names":null}""")!.Names);
        Assert.Equal("""{"names":["a"]}""", JsonSerializer.Serialize(new Holder { Names = ["a"] }));
    }
}
