using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading.Channels;

namespace Lantario;

/// <summary>
/// The worker's own words about a request that failed, or a plain sentence when the worker itself is
/// gone; either way it is shown to the person as it is.
/// </summary>
public class LantarioException(string message) : Exception(message);

/// <summary>
/// The window process's end of the worker: the worker runs as a child process and the two speak in
/// lines of JSON over its standard input and output. A request is {"id", "name", "body"}; the worker
/// answers it with {"id", "reply"} or {"id", "error"}, and sends {"state"} whenever its state changes.
/// </summary>
public sealed class LantarioClient : IDisposable
{
    const string Gone = "The worker has stopped.";

    readonly Process? process;
    readonly SemaphoreSlim writing = new(1, 1);
    readonly Dictionary<long, TaskCompletionSource<JsonElement?>> pending = [];
    readonly Channel<JsonElement> states = Channel.CreateUnbounded<JsonElement>();
    JsonElement? latest;
    long lastId;
    /// <summary>Set once the worker can take no more requests: why, in words for the person.</summary>
    string? stopped;

    public LantarioClient(string worker, IReadOnlyList<string> arguments)
    {
        ProcessStartInfo start = new(worker)
        {
            UseShellExecute = false,
            CreateNoWindow = true,
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            // Without a byte-order mark, so the worker's first line parses as JSON.
            StandardInputEncoding = new UTF8Encoding(false),
            StandardOutputEncoding = new UTF8Encoding(false),
        };
        foreach (var a in arguments) start.ArgumentList.Add(a);
        // The program goes on without a worker: the client is still made, and every call says so,
        // because the window is the place to tell the person.
        try { process = Process.Start(start); }
        catch (Exception e) when (e is Win32Exception or InvalidOperationException or IOException) { }
        if (process == null) { Stop("The worker could not be started."); return; }
        _ = Task.Run(Read);
    }

    /// <summary>The newest state the worker sent, or null before the first.</summary>
    public JsonElement? Latest()
    {
        lock (pending) return latest;
    }

    /// <summary>Asks the worker for its state now.</summary>
    public Task<JsonElement?> AskLatest() => CallAsync("status", new { });

    /// <summary>Every state the worker sends, in order, including those sent before this was first read;
    /// it ends when the worker does.</summary>
    public async IAsyncEnumerable<JsonElement> Events([EnumeratorCancellation] CancellationToken cancel = default)
    {
        await foreach (var state in states.Reader.ReadAllAsync(cancel))
            yield return state;
    }

    /// <summary>Sends one request and waits for its answer: null when the worker had nothing to say.</summary>
    public async Task<JsonElement?> CallAsync<T>(string name, T payload, CancellationToken cancel = default)
    {
        long id = Interlocked.Increment(ref lastId);
        TaskCompletionSource<JsonElement?> answer = new(TaskCreationOptions.RunContinuationsAsynchronously);
        lock (pending)
        {
            if (stopped != null) throw new LantarioException(stopped);
            pending[id] = answer;
        }
        try
        {
            var buffer = new MemoryStream();
            using (Utf8JsonWriter json = new(buffer))
            {
                json.WriteStartObject();
                json.WriteNumber("id", id);
                json.WriteString("name", name);
                json.WritePropertyName("body");
                // The payload's runtime type decides what is sent, so an anonymous object or a
                // request passed as object still sends its properties.
                if (payload == null) { json.WriteStartObject(); json.WriteEndObject(); }
                else JsonSerializer.Serialize(json, payload, payload.GetType());
                json.WriteEndObject();
            }
            string line = Encoding.UTF8.GetString(buffer.ToArray());
            await writing.WaitAsync(cancel);
            try
            {
                await process!.StandardInput.WriteLineAsync(line);
                await process.StandardInput.FlushAsync();
            }
            catch (IOException) { Stop(Gone); }
            catch (ObjectDisposedException) { Stop(Gone); }
            finally { writing.Release(); }
            return await answer.Task.WaitAsync(cancel);
        }
        finally
        {
            // A late answer to a cancelled request finds nobody waiting and is dropped.
            lock (pending) pending.Remove(id);
        }
    }

    async Task Read()
    {
        try
        {
            while (await process!.StandardOutput.ReadLineAsync() is { } line)
            {
                JsonElement message;
                try { message = JsonDocument.Parse(line).RootElement; }
                catch (JsonException) { continue; }
                if (message.ValueKind != JsonValueKind.Object) continue;
                if (message.TryGetProperty("state", out var state))
                {
                    lock (pending) latest = state;
                    states.Writer.TryWrite(state);
                }
                if (!message.TryGetProperty("id", out var idElement) || !idElement.TryGetInt64(out var id)) continue;
                TaskCompletionSource<JsonElement?>? answer;
                lock (pending) pending.TryGetValue(id, out answer);
                if (answer == null) continue;
                if (message.TryGetProperty("error", out var error))
                    answer.TrySetException(new LantarioException(error.GetString() ?? Gone));
                else if (message.TryGetProperty("reply", out var reply) && reply.ValueKind != JsonValueKind.Null)
                    answer.TrySetResult(reply);
                else answer.TrySetResult(null);
            }
        }
        catch (IOException) { }
        catch (ObjectDisposedException) { }
        Stop(Gone);
    }

    /// <summary>No more requests: those waiting fail with the reason, and so does every later one.</summary>
    void Stop(string why)
    {
        List<TaskCompletionSource<JsonElement?>> waiting;
        lock (pending)
        {
            stopped ??= why;
            waiting = [.. pending.Values];
        }
        foreach (var answer in waiting) answer.TrySetException(new LantarioException(stopped));
        states.Writer.TryComplete();
    }

    /// <summary>Ends the worker: its input closes, which is its sign to leave, and it is ended if it
    /// does not.</summary>
    public void Dispose()
    {
        if (process != null)
        {
            try
            {
                process.StandardInput.Close();
                if (!process.WaitForExit(2000)) process.Kill(true);
            }
            catch (Exception e) when (e is IOException or InvalidOperationException or Win32Exception) { }
        }
        Stop(Gone);
        process?.Dispose();
    }
}
