using System.IO;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Lantario;

namespace Vellenor;

// One add-in running in an ordinary web page.
//
// Before anything else runs, the page is given two things. The first is the item being read,
// fetched from the worker once the page is ready and sent again whenever another message is
// opened. The second is a shim standing in for the Office.js functions that work here.
//
// Requests from the page are answered by `Handle`. In a message being written, the compose
// window answers for the item, the editor and the attachments. Everything else goes to the
// worker.
//
// A dialog is a second web page in a window of its own. Its messages carry the dialog's
// number; the pane's own messages carry zero.
internal class AddinPane : DockPanel
{
    private readonly MainWindow w;
    private readonly Dictionary<int, (Window window, WebView2 view)> dialogs = [];
    public string AddinId { get; }
    // Null for a message being read. For a message being written, this is the compose window,
    // which answers what the editor holds now and where a stored file is.
    private readonly AddinCompose? compose;
    /// <summary>
    /// Fetched once and shared by every pane and dialog. Once set, even to an empty script, it is
    /// not asked for again.
    /// </summary>
    private static string? shim;
    private string messageID;
    private string email;
    /// <summary>
    /// JSON text spliced into scripts, so until a message is loaded the page receives the literal
    /// null.
    /// </summary>
    private string item = "null";
    // One web page for every message that is opened, so the page keeps its own state
    // (an add-in's details, signed in or not) from one message to the next
    private readonly WebView2 web = new();

    public AddinPane(MainWindow w, Addin addin, string email, string messageID,
                     AddinCompose? compose = null)
    {
        this.w = w;
        this.email = email;
        this.messageID = messageID;
        this.compose = compose;
        AddinId = addin.Id;
        Children.Add(web);
        // A message being written opens the add-in's compose page, if it has one. A pane that
        // cannot start says why in the problem bar, rather than staying blank without a word.
        _ = Start(compose != null && addin.ComposePane.Length > 0 ? addin.ComposePane : addin.Pane).ContinueWith(
            t => { if (t.Exception is { } e) w.Problem(e.GetBaseException().Message); }, TaskScheduler.FromCurrentSynchronizationContext());
    }

    // Another message has been opened. Asking again for the message that is already on
    // screen is ignored, and so is a previous message's read arriving late.
    public async Task Show(string email, string messageID)
    {
        if (email == this.email && messageID == this.messageID) return;

        this.email = email;
        this.messageID = messageID;
        await LoadItem();
        // There is no view if the pane's address was refused, or if it is not ready yet. Nothing
        // is sent then; the page gets the current item when its navigation completes.
        if (web.CoreWebView2 is { } view)
            await view.ExecuteScriptAsync("window.__vellenorItem && window.__vellenorItem("
                                          + item + ", 'read')");
    }

    private async Task LoadItem()
    {
        // In a message being written, the item is read where it is written
        if (compose != null)
        {
            item = compose.Item().ToJsonString();
            return;
        }

        // Copied before the await, so the check afterwards can tell whether another message was
        // opened meanwhile.
        var asked = email;
        var askedID = messageID;
        var loaded = await w.Ask(v => WorkerApi.AddinItemAsync(v, new AddinItemRequest
        {
            Email = asked, Id = askedID
        }));
        // A read that outlived its message does not get to overwrite what the current one shows
        if (asked == email && askedID == messageID)
            item = loaded == null ? "null" : JsonSerializer.Serialize(loaded);
    }

    // The page's end of the conversation, run before any page a window loads. `call` sends
    // one request and returns a promise that `_done` settles. `dialog` is whether this is a
    // dialog's page; `dialogID` is that dialog's number, or zero outside one.
    private static string Prelude(bool dialog, int dialogID) =>
        $$"""

        window.__vellenor = { dialog: {{(dialog ? "true" : "false")}}, dialogID: {{dialogID}}, _n: 0, _waiting: {},
          call: function (op, payload) {
            var self = this, id = ++self._n;
            return new Promise(function (resolve, reject) {
              self._waiting[id] = { resolve: resolve, reject: reject };
              window.chrome.webview.postMessage(JSON.stringify({ id: id, op: op, payload: payload || {}, dialog: {{dialogID}} }));
            });
          },
          _done: function (id, ok, value) {
            var w = this._waiting[id]; delete this._waiting[id];
            if (w) { if (ok) w.resolve(value); else w.reject(new Error(value)); }
          } };

        """;

    // Everything every page of the add-in gets, whoever opened it. `env` is kept so that
    // the handler below can build its responses from it.
    private async Task Prepare(WebView2 view, bool dialog, int dialogID)
    {
        // Every view uses the same data folder, so a dialog shares the pane's cookies and
        // sign-ins.
        var env = await CoreWebView2Environment.CreateAsync(null, Lantario.LantarioWeb.DataFolder("vellenor", "WebView2"));
        await view.EnsureCoreWebView2Async(env);
        // No new window inside the pane: a link with a web or mail scheme opens in the
        // reader's browser, and anything else is dropped
        view.CoreWebView2.NewWindowRequested += (_, e) =>
        {
            // Always handled, so no popup window is ever created, whether the link is opened or
            // dropped.
            e.Handled = true;
            if (Uri.TryCreate(e.Uri, UriKind.Absolute, out var url)
                && url.Scheme is "https" or "http" or "mailto")
                MainWindow.Open(e.Uri);
        };

        // The real Office.js is replaced by the shim below, so its scripts are refused
        shim ??= (await w.Ask(v => WorkerApi.AddinShimAsync(v)))?.ValueScript ?? "";
        // Runs in every document before the page's own scripts, again after each navigation. The
        // prelude comes first so the shim can use `window.__vellenor`.
        await view.CoreWebView2.AddScriptToExecuteOnDocumentCreatedAsync(
            Prelude(dialog, dialogID) + shim);
        // Only script requests are filtered. Other resources from these hosts load normally.
        view.CoreWebView2.AddWebResourceRequestedFilter(
            "*appsforoffice.microsoft.com*", CoreWebView2WebResourceContext.Script);
        view.CoreWebView2.AddWebResourceRequestedFilter(
            "*officeapis.public.onecdn.static.microsoft*", CoreWebView2WebResourceContext.Script);
        view.CoreWebView2.WebResourceRequested += (_, e) =>
        {
            // The filters above catch every script from these hosts; only Office.js itself is refused
            var uri = e.Request.Uri.ToLowerInvariant();
            // Compared in lower case. A script that matches neither name gets no response here, so
            // it loads from the network.
            if (uri.Contains("/office.js") || uri.Contains("/office.debug.js"))
                e.Response = env.CreateWebResourceResponse(null, 403, "Blocked", "");
        };

        // Each page's requests are answered in that same page
        view.CoreWebView2.WebMessageReceived += async (_, e) =>
            await Answer(view, e.TryGetWebMessageAsString());
    }

    private async Task Start(string? url)
    {
        // A missing or non-https address leaves the pane empty, and no view is ever prepared.
        if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out var u) || u.Scheme != "https") return;
        // The shim is installed first, and the item is handed to every page once it has loaded
        await Prepare(web, false, 0);
        await LoadItem();
        var mode = compose != null ? "compose" : "read";
        web.CoreWebView2.NavigationCompleted += async (_, _) =>
            await web.CoreWebView2.ExecuteScriptAsync($"window.__vellenorItem && window.__vellenorItem({item}, '{mode}')");
        web.CoreWebView2.Navigate(u.AbsoluteUri);
    }

    // One message from a page, answered in the page that sent it. A message that is not
    // JSON is ignored; a failed request rejects the page's promise with the error's text.
    private async Task Answer(WebView2 view, string? message)
    {
        JsonNode? m;
        try { m = JsonNode.Parse(message!); } catch (JsonException) { return; }
        if (m == null) return;
        // A missing id reads as zero. The page numbers its requests from one, so `_done` then
        // settles nothing.
        var id = Number(m, "id");
        try
        {
            var answer = await Handle(Text(m, "op"), m["payload"], (int)Number(m, "dialog"));
            await view.CoreWebView2.ExecuteScriptAsync(
                $"window.__vellenor._done({id}, true, {answer?.ToJsonString() ?? "null"})");
        }
        catch (Exception ex)
        {
            await view.CoreWebView2.ExecuteScriptAsync(
                $"window.__vellenor._done({id}, false, {JsonValue.Create(ex.Message)!.ToJsonString()})");
        }
    }

    /// <summary>
    /// A missing key or a value of another type gives "", zero or false; the next two helpers do
    /// the same.
    /// </summary>
    private static string Text(JsonNode? n, string key) => (n?[key] as JsonValue)?.TryGetValue<string>(out var v) == true ? v : "";

    private static double Number(JsonNode? n, string key) => (n?[key] as JsonValue)?.TryGetValue<double>(out var v) == true ? v : 0;

    private static bool Yes(JsonNode? n, string key) => (n?[key] as JsonValue)?.TryGetValue<bool>(out var v) == true && v;

    // What an add-in may do. `draft`, `insert`, `setSubject` and `attach` belong to a
    // message being written. `fromDialog` is the number of the window the request came
    // from, or zero for the task pane itself.
    private async Task<JsonNode?> Handle(string op, JsonNode? p, int fromDialog)
    {
        // A message being written has two of its own sources: the editor's value of what
        // is there, and the temporary file a handle is remembered as
        if (compose != null)
        {
            // Operations not matched here fall through to the switch shared with messages being
            // read.
            switch (op)
            {
                case "draft":
                    return compose.Item();
                case "insert":
                    compose.Insert(Text(p, "html"), Text(p, "coercion") == "html", Yes(p, "replace"));
                    return null;
                case "setSubject":
                    compose.SetSubject(Text(p, "subject"));
                    return null;
                case "attach":
                {
                    var saved = (await w.Ask(v => WorkerApi.AddinFileAsync(v, new AddinFileRequest
                    {
                        Name = Text(p, "name") is { Length: > 0 } n ? n : "attachment",
                        Content = Text(p, "content")
                    })))?.Path;
                    // No path means the worker stored nothing, so the page's promise is rejected.
                    if (saved is not { Length: > 0 }) throw new Exception("The attachment could not be added.");
                    compose.Attach(saved, Text(p, "name") is { Length: > 0 } name ? name : "attachment");
                    // The id handed to the page is the stored file's path, which `File` later
                    // turns back into a path.
                    return new JsonObject { ["id"] = saved };
                }
                case "attachment":
                {
                    var path = compose.File(Text(p, "id"));
                    if (path == null || !File.Exists(path))
                        throw new Exception("That attachment is not here.");
                    return new JsonObject
                    {
                        ["format"] = "base64",
                        ["content"] = Convert.ToBase64String(await File.ReadAllBytesAsync(path))
                    };
                }
                case "reply":
                    throw new Exception("A reply cannot be started from a message being written.");
            }
        }

        switch (op)
        {
            case "attachment":
            {
                // The worker holds the attachment's bytes, and hands them over in the
                // shape Office.js delivers a file in
                var which = Text(p, "id");
                var attachment = await w.Ask(v => WorkerApi.AddinAttachmentAsync(v, new AddinAttachmentRequest
                {
                    Email = email, Id = messageID, Attachment = which
                }));
                if (attachment == null) throw new Exception("That attachment is not here.");
                return new JsonObject { ["format"] = attachment.Format, ["content"] = attachment.Content };
            }
            case "reply":
            {
                var draft = await w.Ask(v => WorkerApi.AddinReplyAsync(v, new AddinReplyRequest
                {
                    Email = email, Id = messageID,
                    Html = Text(p, "html"), All = Yes(p, "all")
                }));
                // With no draft, no window opens, but the page's promise still resolves.
                if (draft != null)
                    new Compose(w, email, draft).Show();
                return null;
            }
            case "openBrowser":
                // Only an https/http/mailto link is opened, and nothing else runs
                if (Uri.TryCreate(Text(p, "url"), UriKind.Absolute, out var address)
                    && address.Scheme is "https" or "http" or "mailto")
                    MainWindow.Open(address.AbsoluteUri);
                return null;
            case "openDialog":
                // A missing width or height means half of the work area.
                await OpenDialog((int)Number(p, "id"), Text(p, "url"),
                                   p?["width"] == null ? 50 : Number(p, "width"),
                                   p?["height"] == null ? 50 : Number(p, "height"));
                return null;
            case "messageParent":
                // Always delivered to the pane's own page. `fromDialog` says which dialog sent it,
                // and zero means the pane itself.
                await web.CoreWebView2.ExecuteScriptAsync(
                    $"window.__vellenorDialogMessage({fromDialog}, {JsonValue.Create(Text(p, "message"))!.ToJsonString()})");
                return null;
            case "closeDialog":
                // An unknown number is ignored. Closing fires `Closed`, which removes the entry
                // and tells the pane.
                if (dialogs.TryGetValue((int)Number(p, "id"), out var open)) open.window.Close();
                return null;
            // Only reached for a message being read; a message being written answers these above.
            case "setSubject" or "insert" or "attach":
                throw new Exception("Open the pane on a reply being written to do that.");
        }
        // An unknown operation resolves with null rather than rejecting.
        return null;
    }

    private async Task OpenDialog(int id, string? url, double width, double height)
    {
        // A window of its own over the main one. It uses the same data folder as the pane,
        // so a page the user has already signed in to finds that sign-in.
        if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out var u) || u.Scheme != "https") return;
        var view = new WebView2();
        var window = new Window
        {
            Owner = w,
            Title = "Add-in",
            Content = view,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
            // The asked-for percentage of the desktop, but never smaller than 360 by 420
            Width = Math.Max(360, SystemParameters.WorkArea.Width * width / 100),
            Height = Math.Max(420, SystemParameters.WorkArea.Height * height / 100)
        };
        dialogs[id] = (window, view);
        // The pane's page is told the dialog has gone, however it was closed.
        window.Closed += async (_, _) =>
        {
            dialogs.Remove(id);
            await web.CoreWebView2.ExecuteScriptAsync($"window.__vellenorDialogClosed({id})");
        };
        window.Show();
        // A dialog's page is marked as one and tags its messages with its number.
        await Prepare(view, true, id);
        view.CoreWebView2.Navigate(u.AbsoluteUri);
    }
}
