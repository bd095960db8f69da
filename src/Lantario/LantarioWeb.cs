using System;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Threading;

using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Wpf;

namespace Lantario {

    /// <summary>Shows HTML the way mail wants: remote images off, scripts off, links only when asked.</summary>
    public static class LantarioWeb {

        /// <summary>Is the Evergreen WebView2 runtime installed?
        /// The version string is absent only when it isn't.</summary>
        private static bool? has;

        /// <summary>What a mail body may load by default: nothing runs and nothing comes from elsewhere.</summary>
        public const string HtmlPolicy = "default-src 'none'; style-src 'unsafe-inline'; img-src data: cid:";

        /// <summary>Put in front of a body to give it a white page.</summary>
        public const string LightStart = "<meta name=\"color-scheme\" content=\"light\"><style>html{background:#fff;color:#000}</style>";

        private const int StringLimit = 1500000;

        public static bool HasWebView {
            get {
                // This is checked once per process, so a runtime installed later is not seen until
                // restart.
                has ??= RuntimeInstalled();
                return has.Value;
            }
        }

        static bool RuntimeInstalled() {
            try {
                // A missing runtime can throw rather than return empty, and either case counts as
                // no view.
                return !string.IsNullOrEmpty(CoreWebView2Environment.GetAvailableBrowserVersionString());
            } catch (Exception) {
                return false;
            }
        }

        /// <summary>The folder under local data that an app's web content keeps its data in.
        /// <paramref name="name"/> keeps two web views of one app apart,
        /// since two environments opened on one user-data folder may not differ.</summary>
        public static string DataFolder(string app, string name = "WebView2") {
            // For example, app "Mail" gives LocalApplicationData\Mail\WebView2.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                app, name);
        }

        /// <summary>A message wired from a page's own script back to the app:
        /// the returned function carries a script to the page and gives its answer,
        /// and <paramref name="received"/> takes each message with the function that answers it.</summary>
        public static Func<string, Task<string>> Bridge(WebView2 view, Action<JsonElement, Action<object>> received) {
            view.CoreWebView2.WebMessageReceived += (_, e) => {
                JsonElement message;
                try {
                    // A message that is not JSON is ignored.
                    message = JsonDocument.Parse(e.WebMessageAsJson).RootElement;
                } catch (JsonException) {
                    return;
                }
                received(message, reply => view.CoreWebView2.PostWebMessageAsJson(
                    JsonSerializer.Serialize(reply)));
            };
            return script => view.CoreWebView2.ExecuteScriptAsync(script);
        }

        /// <summary>The policy put in front of a body: no scripts, images only as pasted in
        /// unless <paramref name="remote"/> asks to fetch them.</summary>
        public static string WithPolicy(string html, string policy, bool remote) {
            // For example, "img-src data: cid:" becomes "img-src https: http: data: cid:". A
            // policy with no img-src gets one appended.
            if (remote)
                policy = policy.Contains("img-src")
                    ? policy.Replace("img-src", "img-src https: http:")
                    : policy + "; img-src https: http: data:";
            // Encoding keeps the policy's quotes from ending the attribute early.
            return "<meta http-equiv=\"Content-Security-Policy\" content=\""
                + WebUtility.HtmlEncode(policy) + "\">" + html;
        }

        /// <summary>Get a body to the view.  A NavigateToString body is capped in size,
        /// so a longer one is written to a file and navigated to.
        /// Returns the page it navigated to, for a navigation handler to recognise as its own.</summary>
        public static string Show(CoreWebView2 core, string page, string folder) {
            // The cap is counted in UTF-8 bytes, not characters. For example, 800,000 characters
            // that each take two bytes come to 1,600,000 bytes, which is over 1,500,000, so the
            // body goes to a file.
            if (Encoding.UTF8.GetByteCount(page) <= StringLimit) {
                core.NavigateToString(page);
                return "";
            }
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "page.html");
            File.WriteAllText(file, page);
            string uri = new Uri(file).AbsoluteUri;
            core.Navigate(uri);
            return uri;
        }

        /// <summary>Plain text from a body, read out of its markup: script and style go,
        /// tags go, entities are spoken, line breaks are kept.</summary>
        public static string PlainText(string html) {
            // Singleline mode lets a script or style span lines. The backreference makes the
            // element end only at its own closing tag.
            string text = Regex.Replace(html, @"(?is)<(script|style)\b.*?</\1>", "");
            // Block ends turn into line breaks before the tags are stripped, so the breaks
            // survive.
            text = Regex.Replace(text, @"(?i)</p>|<br\s*/?>|</div>|</li>|</tr>|</h[1-6]>", "\n");
            // Tags are removed before entities are decoded, so a decoded "&lt;" is never taken for
            // a tag.
            text = Regex.Replace(text, "<[^>]+>", "");
            text = WebUtility.HtmlDecode(text);
            // Three or more line breaks in a row become one blank line.
            text = Regex.Replace(text, @"\n{3,}", "\n\n");
            return text.Trim();
        }
    }

    /// <summary>Shows a body, via a WebView2 view where the machine has that
    /// Microsoft web runtime on it, else as plain text, and reports clicked hyperlinks.</summary>
    public class LantarioHtmlView : ContentControl {

        /// <summary>What a page may load. The default keeps a body to itself:
        /// nothing runs and nothing comes from elsewhere.</summary>
        public string Policy { get; set; } = LantarioWeb.HtmlPolicy;

        /// <summary>Let a body's remote pictures load over http and https.</summary>
        public bool Remote { get; set; } = false;

        /// <summary>Called with a clicked target; return true if the app handled it.</summary>
        public Func<string, bool>? LinkClicked { get; set; } = null;

        /// <summary>Give a body a white page, for where no colour scheme is settled
        /// — the light theme sets this, the dark one leaves it off.</summary>
        public bool Light { get; set; } = false;

        /// <summary>The page's zoom factor; 1 and without effect on the plain-text rung.</summary>
        public double Zoom {
            get { return web?.ZoomFactor ?? 1; }
            set { if (web != null) web.ZoomFactor = value; }
        }

        private readonly WebView2 web;
        private readonly TextBox text;
        private readonly string dataFolder;
        private string pageFile = "";
        // Each view writes its large bodies into a folder of its own, so that two views never
        // write one file.
        private static int views;
        private readonly string pageFolder;

        /// <summary><paramref name="app"/> names the app's own area under local data for the web content.</summary>
        public LantarioHtmlView(string app) {
            dataFolder = LantarioWeb.DataFolder(app);
            pageFolder = Path.Combine(dataFolder, "page", (++views).ToString());
            // Whether there is a view or plain text is fixed when the control is built.
            if (LantarioWeb.HasWebView) {
                web = new WebView2();
                Content = web;
                return;
            }
            text = new TextBox {
                IsReadOnly = true, TextWrapping = TextWrapping.Wrap,
                BorderThickness = new System.Windows.Thickness(0),
                Padding = new System.Windows.Thickness(16, 12, 16, 12),
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto
            };
            Content = text;
        }

        /// <summary>The plain text, where there is no view — null otherwise.</summary>
        public string? Text => text?.Text;

        /// <summary>Show a body.  On the plain-text rung it reads the markup down to text; see
        /// <see cref="LantarioWeb.PlainText"/>.</summary>
        public async Task Load(string html) {
            if (text != null) {
                text.Text = LantarioWeb.PlainText(html);
                return;
            }
            // The environment and handlers are set up on the first Load only.
            if (web.CoreWebView2 == null) {
                var env = await CoreWebView2Environment.CreateAsync(null, dataFolder);
                await web.EnsureCoreWebView2Async(env);
                var core = web.CoreWebView2;
                core.Settings.IsScriptEnabled = false;
                core.Settings.AreDefaultContextMenusEnabled = false;
                core.NavigationStarting += (_, e) => {
                    // Only the body's own loads and the large-body file may go ahead. Any other
                    // navigation is cancelled and treated as a clicked link.
                    if (e.Uri.StartsWith("data:") || e.Uri.StartsWith("about:") || e.Uri == pageFile)
                        return;
                    e.Cancel = true;
                    Clicked(e.Uri);
                };
                // A request for a new window never opens one; its target is handed on as a click
                // instead.
                core.NewWindowRequested += (_, e) => {
                    e.Handled = true;
                    Clicked(e.Uri);
                };
            }
            string page = LantarioWeb.WithPolicy((Light ? LantarioWeb.LightStart : "") + html, Policy, Remote);
            // pageFile is set to the file's address before Show navigates, as the PDF writer does,
            // so that the navigation handler never sees an older one. The returned address then
            // stands; it is "" when the body went as a string.
            pageFile = new Uri(Path.Combine(pageFolder, "page.html")).AbsoluteUri;
            pageFile = LantarioWeb.Show(web.CoreWebView2, page, pageFolder);
        }

        private void Clicked(string uri) {
            // The app gets the first say. After that, only http, https and mailto targets reach
            // the system, and every other scheme is dropped.
            if (LinkClicked?.Invoke(uri) == true) return;
            if (uri.StartsWith("http:") || uri.StartsWith("https:") || uri.StartsWith("mailto:"))
                LantarioOpen.Uri(uri);
        }

        /// <summary>
        /// This lets the app send a target through the same rules as a click.
        /// </summary>
        public void Click(string uri) => Clicked(uri);
    }

    /// <summary>Writes a page to a PDF.
    /// A window a view sits in has to be shown, so one is kept far off any screen
    /// — a user sees no window at all — and the view prints to the file it is given.
    /// The window and view are kept for later pages until disposed.</summary>
    public sealed class LantarioPdfWriter: System.IDisposable {

        /// <summary>The policy a page is shown under — as for <see cref="LantarioHtmlView.Policy"/>.</summary>
        public string Policy { get; set; } = LantarioWeb.HtmlPolicy;

        /// <summary>Let a body's own pictures come — as for <see cref="LantarioHtmlView.Remote"/>.</summary>
        public bool Remote { get; set; } = false;

        /// <summary>"a4", "letter" or blank, which is chosen by locale.</summary>
        public string Paper { get; set; } = "";

        /// <summary>Millimetres around the paper, all four.</summary>
        public double Margin { get; set; } = 12.7;

        private readonly string dataFolder;
        private Window? host;
        private WebView2? web;
        private CoreWebView2Environment? env;
        private string pageFile = "";
        private readonly SemaphoreSlim one = new SemaphoreSlim(1, 1);

        /// <summary><paramref name="app"/> names the app's own area under local data for the web content.</summary>
        public LantarioPdfWriter(string app) {
            // The PDF writer uses its own folder, so its environment stays apart from the
            // viewer's.
            dataFolder = LantarioWeb.DataFolder(app, "WebView2-pdf");
        }

        /// <summary>Write a body to the file it is given.  An empty string is no error;
        /// otherwise it is what went wrong, for the app to show and pass over.</summary>
        public async Task<string> Write(string html, string path) {
            if (!LantarioWeb.HasWebView)
                return "This computer has no web view, which writing a PDF needs.";
            // Only one write runs at a time, since all writes share one view, pageFile and the
            // completion handler.
            await one.WaitAsync();
            try {
                if (web == null) {
                    web = new WebView2();
                    host = new Window {
                        Content = web, Width = 800, Height = 1000,
                        Left = -32000, Top = -32000,
                        WindowStyle = WindowStyle.None, ShowInTaskbar = false,
                        ShowActivated = false
                    };
                    host.Show();
                    env = await CoreWebView2Environment.CreateAsync(null, dataFolder);
                    await web.EnsureCoreWebView2Async(env);
                    web.CoreWebView2.Settings.IsScriptEnabled = false;
                    web.CoreWebView2.NavigationStarting += (_, e) => {
                        if (!e.Uri.StartsWith("data:") && !e.Uri.StartsWith("about:") && e.Uri != pageFile)
                            e.Cancel = true;
                    };
                }
                var loaded = new TaskCompletionSource<bool>();
                // TrySetResult allows for the event firing more than once.
                void done(object? _, CoreWebView2NavigationCompletedEventArgs e) => loaded.TrySetResult(e.IsSuccess);
                web.CoreWebView2.NavigationCompleted += done;
                string page = LantarioWeb.WithPolicy(LantarioWeb.LightStart + html, Policy, Remote);
                pageFile = new Uri(Path.Combine(dataFolder, "pdf", "page.html")).AbsoluteUri;
                // pageFile is set to the file's address before Show navigates, because the
                // NavigationStarting handler cancels any address it does not recognise and would
                // otherwise stop the file page. Show then returns "" for a body small enough to go
                // as a string.
                pageFile = LantarioWeb.Show(web.CoreWebView2, page, Path.Combine(dataFolder, "pdf"));
                bool ok = await loaded.Task;
                // The handler is unhooked so handlers do not pile up across writes.
                web.CoreWebView2.NavigationCompleted -= done;
                if (!ok) return "The page could not be shown.";
                string full = Path.GetFullPath(path);
                var settings = env.CreatePrintSettings();
                // An exact "letter" gives Letter. Blank gives Letter in a non-metric region.
                // Anything else gives A4.
                bool letter = Paper == "letter" || (Paper == "" && !System.Globalization.RegionInfo.CurrentRegion.IsMetric);
                // A4 is 210 × 297 mm: 210 / 25.4 = 8.2677 inches and 297 / 25.4 = 11.6929 inches.
                settings.PageWidth = letter ? 8.5 : 8.267716535433072;
                settings.PageHeight = letter ? 11 : 11.692913385826772;
                // Millimetres become inches here, so the default 12.7 mm gives 0.5 inch.
                settings.MarginLeft = settings.MarginRight = settings.MarginTop = settings.MarginBottom = Margin / 25.4;
                settings.ShouldPrintBackgrounds = true;
                settings.ShouldPrintHeaderAndFooter = false;
                bool printed = await web.CoreWebView2.PrintToPdfAsync(full, settings);
                // Success also requires the file to exist afterwards.
                return printed && File.Exists(full) ? "" : "The PDF was not written.";
            } catch (System.Exception e) {
                // A view that never became ready is let go, so that the next write makes it anew.
                if (web?.CoreWebView2 == null) { Dispose(); web = null; }
                // A failure comes back as its message, never as a throw.
                return e.Message;
            } finally {
                one.Release();
            }
        }

        public void Dispose() {
            web?.Dispose();
            host?.Close();
        }
    }
}
