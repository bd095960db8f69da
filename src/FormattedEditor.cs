using System.Text.Json;
using System.Windows;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;
using Lantario;

namespace Vellenor;

// A WebView2 hosting the HTML editor page; the document comes back through web messages.
internal class FormattedEditor : WebView2
{
    public string Html;
    public event Action? Changed;
    /// <summary>
    /// Set once by the first completed navigation; until then Run does nothing and navigation is
    /// let through.
    /// </summary>
    bool loaded;

    public FormattedEditor(MainWindow w, string html)
    {
        Html = html;
        // A web view that cannot be made, or a page that cannot be had, is said in the problem
        // bar, rather than leaving the editor blank without a word.
        _ = Prepare(w).ContinueWith(t => { if (t.Exception is { } e) w.Problem(e.GetBaseException().Message); },
            TaskScheduler.FromCurrentSynchronizationContext());
    }

    async Task Prepare(MainWindow w)
    {
        Page? editorPage = await w.Ask<Page>(v => WorkerApi.EditorPageAsync(v), null);
        string page = editorPage?.Html ?? "";
        var environment = await CoreWebView2Environment.CreateAsync(null, LantarioWeb.DataFolder("vellenor", "WebView2"));
        await EnsureCoreWebView2Async(environment);
        var core = CoreWebView2!;
        core.Settings.AreDevToolsEnabled = false;
        // Added before the page loads, so the page's own script can post its HTML back.
        await core.AddScriptToExecuteOnDocumentCreatedAsync(
            "window.__vellenorEditorChanged = h => chrome.webview.postMessage(h);");
        core.WebMessageReceived += (_, e) =>
        {
            // Non-string messages throw here and are dropped without raising Changed.
            try { Html = e.TryGetWebMessageAsString(); }
            catch (ArgumentException) { return; }
            Changed?.Invoke();
        };
        core.NewWindowRequested += (_, e) => { e.Handled = true; MainWindow.Open(e.Uri); };
        core.NavigationStarting += (_, e) =>
        {
            if (!loaded) return;
            // Every later navigation is cancelled; only http and mailto links go to
            // MainWindow.Open.
            e.Cancel = true;
            if (e.Uri.StartsWith("http", StringComparison.OrdinalIgnoreCase) ||
                e.Uri.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase)) MainWindow.Open(e.Uri);
        };
        core.NavigationCompleted += (_, _) =>
        {
            if (loaded) return;
            loaded = true;
            Run("set", Html);
            Run("focus");
        };
        core.NavigateToString(page);
    }

    // Calls a function of the editor page with JSON-encoded arguments.
    public void Run(string function, params object[] args)
    {
        if (!loaded || CoreWebView2 == null) return;
        // Each argument becomes JSON, e.g. Run("x", 1, true) runs vellenorEditor.x(1, true).
        string arguments = string.Join(", ", args.Select(a => JsonSerializer.Serialize(a)));
        CoreWebView2.ExecuteScriptAsync($"vellenorEditor.{function}({arguments})");
    }
}
