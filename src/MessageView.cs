using System.IO;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Lantario;
using System.Threading.Tasks;

namespace Vellenor;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

// One message: the controls, the subject, the sender with a small round avatar, the recipients,
// the answers, the attachments and the text itself.
//
// The text is shown in WebView2 when the machine has it and selectable plain text when it does not.
class MessageView : System.Windows.Controls.DockPanel
{
    public MessageView(MainWindow w, string email, Reading m, List<string> imagesAsk, long count = 0)
    {
        Build(w, email, m, imagesAsk, count);
    }

    // Controls the window places above the subject.
    public readonly System.Windows.Controls.ContentControl Actions =
        new System.Windows.Controls.ContentControl { HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Focusable = false };

    // The display name on a From line, or the address when the line has no name.
    public static string NameOf(string from)
    {
        int i = from.LastIndexOf('<');
        if (i < 0) { return from.Trim(); }
        string name = from.Substring(0, i).Trim().Trim('"').Trim();
        return name.Length > 0 ? name : Avatars.Address(from);
    }

    static async void OpenAttachment(MainWindow w, string email, string id, long index)
    {
        // A null answer or an empty path means there is nothing to open, and the press does
        // nothing further.
        SavedFile? saved = await w.Ask(v => WorkerApi.AttachmentAsync(v, new AttachmentRequest { Email = email, Id = id, Index = index }));
        string path = saved?.Path ?? "";
        if (path.Length > 0) { MainWindow.Open(path); }
    }

    // Save As fetches the file and copies it to where the user chooses.
    static async void SaveAttachment(MainWindow w, string email, string id, long index, string name)
    {
        SavedFile? saved = await w.Ask(v => WorkerApi.AttachmentAsync(v, new AttachmentRequest { Email = email, Id = id, Index = index }));
        string path = saved?.Path ?? "";
        if (path.Length == 0) { return; }
        string extension = Path.GetExtension(name);
        string? chosen = Lantario.LantarioDialogs.SaveFile(w, "Save As", name,
            extension.Length > 0 ? extension.TrimStart('.').ToUpperInvariant() + "|*" + extension + "|All files|*.*" : "");
        if (chosen == null) { return; }
        // The fetched copy stays where it is. Copy failures are shown to the user rather than
        // thrown from this async void method.
        try { File.Copy(path, chosen, overwrite: true); }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException) { w.Problem("The file could not be saved. " + ex.Message); }
    }

    public static Lantario.LantarioHtmlView Page(MainWindow w, string email, Action<long>? openFile = null)
    {
        return new Lantario.LantarioHtmlView("vellenor")
        {
            LinkClicked = uri =>
            {
                if (uri.StartsWith("vellenor-attachment:", StringComparison.OrdinalIgnoreCase))
                {
                    string[] bits = uri.Substring("vellenor-attachment:".Length).Split('/');
                    // Links have the form vellenor-attachment:<escaped id>/<index>. When a
                    // handler was given, it takes only the index, and the id is ignored.
                    if (bits.Length == 2 && long.TryParse(bits[1], out long index))
                    {
                        if (openFile != null) { openFile(index); }
                        else { OpenAttachment(w, email, Uri.UnescapeDataString(bits[0]), index); }
                    }
                    // Attachment links are claimed even when malformed, so the view never
                    // navigates to them.
                    return true;
                }
                if (uri.StartsWith("mailto:", StringComparison.OrdinalIgnoreCase)) { Opening.Open(w, new[] { uri }); return true; }
                // Returning false hands every other link back to the view's own handling.
                return false;
            },
        };
    }

    // Load and show the message view. The policy lets remote pictures in only when they were
    // asked for on this load.
    public static async Task Show(Lantario.LantarioHtmlView view, string html, bool remote)
    {
        // default-src 'none' allows no script, frames or connections in either case. The remote
        // form only widens images, styles and fonts to any source. data: and cid: stay allowed so
        // embedded and inline pictures show without remote loading.
        view.Policy = remote
            ? "default-src 'none'; img-src * data: cid:; style-src * 'unsafe-inline'; font-src * data:"
            : "default-src 'none'; img-src data: cid:; style-src 'unsafe-inline'; font-src data:";
        view.Remote = remote;
        view.Light = true;
        // The padding and margin rules use !important so the message's own html styles cannot
        // remove the gap around the text. The dark style comes after them and can still restyle
        // the body.
        await view.Load("<style>html{padding:20px 28px !important;margin:0 !important}" + Appearance.DarkStyle + "</style>" + html);
        // Zoom is set after Load has finished, so it applies to the page that was just loaded.
        view.Zoom = Appearance.TextSize;
    }

    // Save the whole conversation as a PDF and show it in its folder.
    public static async Task SavePDF(MainWindow w, string email, string thread, string subject)
    {
        // Slashes in a subject would be read as folders, so they become dashes: "Q1/Q2" gives
        // "Q1-Q2.pdf". An empty subject becomes "Conversation.pdf".
        string name = (subject.Length > 0 ? subject : "Conversation").Replace('/', '-').Replace('\\', '-') + ".pdf";
        Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog { Filter = "PDF|*.pdf", FileName = name };
        // The place is chosen before the conversation is fetched, so cancelling makes no request.
        if (dialog.ShowDialog(w) != true) { return; }

        Page? page = await w.Ask(v => WorkerApi.ConversationPrintAsync(v, new ConversationPrintRequest { Email = email, Thread = thread, NoMargins = true }));
        if (page == null) { return; }

        Lantario.LantarioPdfWriter pdf = new Lantario.LantarioPdfWriter("vellenor");
        // The writer is disposed on every path, including the early return after an error.
        try
        {
            // An empty error string means the file was written. Only then is the folder shown.
            string error = await pdf.Write(page.Html, dialog.FileName);
            if (error.Length > 0) { w.Problem("The PDF could not be saved. " + error); return; }
            Lantario.LantarioOpen.ShowInFolder(dialog.FileName);
        }
        finally { pdf.Dispose(); }
    }

    // Offer to show the images that were held back, because holding them back is what stops an
    // email from saying to the sender that it was opened and when.
    // The offer also sets a rule for the sender, their domain, or everyone.
    static void ImagesOffer(MainWindow w, System.Windows.Controls.StackPanel head, List<string> senders, Action showImages)
    {
        Border bar = new Border
        {
            Background = Ui.Card,
            BorderBrush = Ui.CardStroke,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(Ui.SmallRadius),
            Padding = new Thickness(10, 6, 10, 6),
            Margin = new Thickness(0, 8, 0, 0),
        };
        DockPanel panel = new DockPanel();
        bar.Child = panel;
        StackPanel actions = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, VerticalAlignment = System.Windows.VerticalAlignment.Center };
        DockPanel.SetDock(actions, Dock.Right);
        panel.Children.Add(actions);
        panel.Children.Add(new System.Windows.Controls.TextBlock
        {
            Text = "Images from the web are hidden, so the sender cannot tell that you opened this message.",
            Foreground = Ui.Secondary,
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 8, 0),
        });
        actions.Children.Add(Ui.Button("Show Images", () =>
        {
            // The bar is removed first, so it cannot be pressed twice while the page reloads.
            head.Children.Remove(bar);
            showImages();
        }));
        ContextMenu menu = new ContextMenu();
        foreach (string from in senders)
        {
            int open = from.LastIndexOf('<');
            int close = open < 0 ? -1 : from.IndexOf('>', open);
            string address = (close > 0 ? from.Substring(open + 1, close - open - 1) : from).Trim().ToLowerInvariant();
            string domain = address.Substring(address.LastIndexOf('@') + 1);
            Section(address);
            Choice("Always Show Images from " + address, true, v => WorkerApi.ImageRuleAsync(v, new ImageRuleRequest { From = from, Domain = false, Allow = true }));
            Choice("Always Show Images from Everyone at " + domain, true, v => WorkerApi.ImageRuleAsync(v, new ImageRuleRequest { From = from, Domain = true, Allow = true }));
            Choice("Never Show Images from " + address, false, v => WorkerApi.ImageRuleAsync(v, new ImageRuleRequest { From = from, Domain = false, Allow = false }));
            Choice("Never Show Images from Everyone at " + domain, false, v => WorkerApi.ImageRuleAsync(v, new ImageRuleRequest { From = from, Domain = true, Allow = false }));
            menu.Items.Add(new Separator());
        }
        Section("Everyone");
        Choice("Always Show Images from Everyone", true, v => WorkerApi.SetImagesAsync(v, Request("always")));
        Choice("Never Show Images from Anyone", false, v => WorkerApi.SetImagesAsync(v, Request("never")));

        // The variable exists before the button so that its own click handler can place the menu
        // against it.
        Button? always = null;
        always = Ui.Button("Always or Never Show Images", () =>
        {
            menu.PlacementTarget = always;
            menu.IsOpen = true;
        });
        // The content is replaced after creation so that the label carries a drop-down glyph,
        // while the text stays the same.
        always.Content = new StackPanel
        {
            Orientation = System.Windows.Controls.Orientation.Horizontal,
            Children =
            {
                new System.Windows.Controls.TextBlock { Text = "Always or Never Show Images", Margin = new Thickness(0, 0, 6, 0) },
                Ui.Icon(Glyph.Down, 9),
            },
        };
        always.ToolTip = "Stop asking about images from a sender, from their domain, or from everyone.";
        actions.Children.Add(always);
        head.Children.Add(bar);

        void Section(string text)
        {
            menu.Items.Add(new MenuItem { Header = text, IsEnabled = false, FontWeight = FontWeights.SemiBold });
        }

        // A choice takes the bar away, shows the images at once when it allows them for the only
        // sender, and refreshes the message once the rule is saved.
        void Choice(string text, bool shows, Func<Lantario.LantarioClient, Task<Status>> request)
        {
            MenuItem item = new MenuItem { Header = text };
            item.Click += async (_, _) =>
            {
                head.Children.Remove(bar);
                // An allowing rule for one sender does not cover the others. With several senders
                // the pictures wait for the refresh instead of being shown for everyone at once.
                if (shows && senders.Count == 1) { showImages(); }
                Status status = await w.Ask(request);
                // A null status means the request did not complete, so the message is left as it
                // is.
                if (status != null) { w.RefreshMessage(); }
            };
            menu.Items.Add(item);
        }

        // The allow and deny lists are kept as they are; only the mode changes.
        SetImagesRequest Request(string mode)
        {
            // The lists come from the current status, so switching modes does not clear them.
            return new SetImagesRequest { Mode = mode, Allow = w.Status.Images.Allow, Deny = w.Status.Images.Deny };
        }
    }

    void Build(MainWindow w, string email, Reading m, List<string> imagesAsk, long count)
    {
        // The header: the controls, the subject, the sender, the recipients and the answers.
        StackPanel head = new() { Margin = new Thickness(24, 10, 24, 10) };
        head.Children.Add(Actions);
        head.Children.Add(new TextBox { Text = Format.Subject(m.Subject), FontSize = Ui.TitleSize, FontWeight = System.Windows.FontWeights.SemiBold, Style = Ui.Selectable, TextWrapping = TextWrapping.Wrap });
        DateTime local = Format.Local(m.Date);
        // The sender's avatar is at the left, and it is a button that shows everything about
        // the person.
        DockPanel row = new() { Margin = new Thickness(0, 4, 0, 0) };
        System.Windows.Controls.Button avatarButton = new()
        {
            Content = new AvatarView(Avatars.For(m.From, [email]), 40),
            Padding = new Thickness(0),
            BorderThickness = new Thickness(0),
            Background = System.Windows.Media.Brushes.Transparent,
            Cursor = System.Windows.Input.Cursors.Hand,
            ToolTip = "Show everything about this person",
            VerticalAlignment = VerticalAlignment.Top,
            Margin = new Thickness(0, 0, 12, 0),
            Focusable = false,
        };
        avatarButton.Click += (_, _) => w.ShowPerson(m.From);
        DockPanel.SetDock(avatarButton, Dock.Left);
        row.Children.Add(avatarButton);
        // The name and the date share a line; when the line is too narrow the date drops
        // beneath the name rather than being cut.
        StackPanel name = new();
        DockPanel nameAndDate = new();
        TextBlock when = new() { Text = Format.DayAndTime(local), Foreground = Ui.Secondary, Margin = new Thickness(12, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
        DockPanel.SetDock(when, Dock.Right);
        nameAndDate.Children.Add(when);
        // On every resize the date's natural width is measured again. If the row cannot hold it
        // plus a reserve of Ui.Font(140) for the name, the date docks beneath the name and loses
        // its left gap.
        nameAndDate.SizeChanged += (_, e) =>
        {
            // Measuring against infinity gives the width the date wants, whatever its current
            // dock.
            when.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            bool stacked = e.NewSize.Width < when.DesiredSize.Width + Ui.Font(140);
            DockPanel.SetDock(when, stacked ? Dock.Bottom : Dock.Right);
            when.Margin = new Thickness(stacked ? 0 : 12, 0, 0, 0);
            when.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
        };
        // Who a message is from is on its own line and is the largest thing on it. The address
        // runs beneath so that it can be copied. A dock panel rather than a stack, so that the name
        // is measured against the column and trimmed there, with the check still beside it.
        DockPanel nameRow = new() { HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
        TextBlock fromLine = new()
        {
            Text = NameOf(m.From),
            FontWeight = FontWeights.SemiBold,
            FontSize = Ui.Font(15),
            // A single press shows the person, like the avatar beside it.
            Cursor = System.Windows.Input.Cursors.Hand,
            ToolTip = "Show everything about this person",
            // A name wider than the column ends in an ellipsis.
            TextTrimming = TextTrimming.CharacterEllipsis,
            VerticalAlignment = VerticalAlignment.Center,
        };
        AutomationProperties.SetName(fromLine, "From " + MessageView.NameOf(m.From));
        fromLine.Focusable = true;
        fromLine.MouseLeftButtonUp += (_, _) => w.ShowPerson(m.From);
        fromLine.KeyDown += (_, e) => { if (e.Key == Key.Return) { w.ShowPerson(m.From); } };
        nameRow.Children.Add(fromLine);
        // A warning icon when the sender check failed or warned, a tick when it passed.
        SenderCheck check = m.Check;
        // A warning alone counts as a concern even when the verdict is "pass".
        bool concern = check.Verdict == "fail" || check.Warning.Length > 0;
        if (concern || check.Verdict == "pass")
        {
            System.Windows.Controls.TextBlock icon = Ui.Icon(concern ? Glyph.Warning : "\uE930", 13,
                concern ? Ui.Critical : Ui.Success);
            icon.Margin = new Thickness(6, 0, 0, 0);
            // Empty parts are dropped, so there is no stray space when only one of them is set.
            icon.ToolTip = string.Join(" ", new[] { check.Words, check.Warning }.Where(x => x.Length > 0));
            AutomationProperties.SetName(icon, icon.ToolTip as string);
            DockPanel.SetDock(icon, Dock.Right);
            nameRow.Children.Insert(0, icon);
        }
        nameAndDate.Children.Add(nameRow);
        name.Children.Add(nameAndDate);
        name.Children.Add(new TextBox { Text = Avatars.Address(m.From), Foreground = Ui.Secondary, Style = Ui.Selectable });
        // When there is a concern its reasons are spelled out beneath the address.
        if (concern)
        {
            name.Children.Add(new TextBlock
            {
                Text = string.Join(" ", new[] { check.Words, check.Warning }.Where(x => x.Length > 0)),
                Foreground = Ui.Critical,
                FontSize = Ui.Font(11),
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 2, 0, 0),
            });
        }

        // Every name in To and Cc, folded into one line until the full list is asked for.
        List<string> recipients = AddressField.Split(m.To + "," + m.Cc);
        if (recipients.Count > 0)
        {
            TextBox full = new()
            {
                Text = "To: " + m.To + (m.Cc.Length > 0 ? "\nCc: " + m.Cc : ""),
                Foreground = Ui.Secondary,
                Style = Ui.Selectable,
                TextWrapping = TextWrapping.Wrap,
                Visibility = Visibility.Collapsed,
            };
            // The account address is lowered before comparing, so its case does not matter.
            bool yours = recipients.Any(x => Avatars.Address(x) == email.ToLowerInvariant());
            List<string> otherRecipients = recipients.Where(x => Avatars.Address(x) != email.ToLowerInvariant()).ToList();
            string target = yours ? "you" : (otherRecipients.Count > 0 ? NameOf(otherRecipients[0]) : "");
            // The count is of the other recipients: "to you", "to you and 4 others".
            int others = yours ? otherRecipients.Count : otherRecipients.Count - 1;
            string folded = "to " + target + (others > 0 ? " and " + others + " " + (others == 1 ? "other" : "others") : "");
            // A toggle between the folded line and the full list.
            Button toggle = new() { Background = System.Windows.Media.Brushes.Transparent, BorderThickness = new Thickness(0), Padding = new Thickness(0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Cursor = System.Windows.Input.Cursors.Hand };
            var toggleText = new System.Windows.Controls.TextBlock { Text = folded + "  ▾", Foreground = Ui.Secondary };
            toggle.Content = toggleText;
            AutomationProperties.SetName(toggle, "Show every recipient");
            toggle.Click += (_, _) =>
            {
                bool show = full.Visibility != Visibility.Visible;
                full.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
                toggleText.Text = show ? "▴  Fewer details" : folded + "  ▾";
                AutomationProperties.SetName(toggle, show ? "Fewer details" : "Show every recipient");
            };
            name.Children.Add(full);
            name.Children.Add(toggle);
        }
        row.Children.Add(name);
        head.Children.Add(row);

        // A message purged from the server is marked, naming the account's service, or Gmail
        // when none is known.
        if (m.Deleted)
        {
            // The service comes from the first account with this exact address.
            string? service = w.Status.Accounts.FirstOrDefault(a => a.Email == email)?.Service;
            string purgedFrom = service is { Length: > 0 } ? service : "Gmail";
            StackPanel notice = new() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(0, 6, 0, 0) };
            notice.Children.Add(Ui.Icon(Glyph.Delete, 12, Ui.Caution));
            notice.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = "Purged from " + purgedFrom + ". This copy was kept by vellenor.",
                Foreground = Ui.Caution,
                FontSize = Ui.CaptionSize,
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(6, 0, 0, 0),
            });
            head.Children.Add(notice);
        }

        // A draft is continued; any other message is replied to or forwarded.
        WrapPanel answers = new() { Margin = new Thickness(-3, 6, 0, 0) };
        // The DRAFT label decides the buttons, so a draft offers only Continue Writing.
        var kinds = m.Labels.Contains("DRAFT")
            ? new[] { ("Continue Writing", "draft") }
            : new[] { ("Reply", "reply"), ("Reply All", "replyAll"), ("Forward", "forward") };
        foreach ((string label, string kind) in kinds)
        {
            answers.Children.Add(Ui.Button(label,
                async () =>
                {
                    // The worker prepares the answer and it opens in a compose window.
                    Answer reply = await w.Ask(v => WorkerApi.AnswerAsync(v, new AnswerRequest { Email = email, Id = m.Id, Kind = kind }));
                    if (reply != null) { new Compose(w, email, reply).Show(); }
                },
                kind == "reply" ? Glyph.Reply : kind == "replyAll" ? Glyph.ReplyAll : kind == "forward" ? Glyph.ForwardMail : Glyph.Compose));
        }
        if (LantarioWeb.HasWebView)
        {
            answers.Children.Add(Ui.Button("Save as PDF…", () => SavePDF(w, email, m.Thread, m.Subject), Glyph.Print));
        }
        head.Children.Add(answers);
        // The prepared page is preferred, and the raw HTML is used when there is none.
        string page = m.Page.Length > 0 ? m.Page : m.Html;
        // An HTML body without WebView2 falls through to the plain text.
        bool webPage = page.Length > 0 && LantarioWeb.HasWebView;
        DockPanel.SetDock(head, Dock.Top);
        Children.Add(head);
        // The number of messages in the conversation, shown when there is more than one.
        if (count > 1)
        {
            Border banner = new()
            {
                BorderBrush = Ui.Divider,
                BorderThickness = new Thickness(0, 1, 0, 1),
                Padding = new Thickness(24, 5, 24, 5),
                Child = new System.Windows.Controls.TextBlock
                {
                    Text = $"{count:N0} messages in this conversation",
                    Foreground = Ui.Secondary,
                    FontSize = Ui.CaptionSize,
                },
            };
            DockPanel.SetDock(banner, Dock.Top);
            Children.Add(banner);
        }
        // The attachments are listed beneath the text, each opened on a press, with Open and
        // Save As on its menu. Inline ones are listed only when there is no HTML to show them.
        List<Attachment> files = m.AttachmentList.Where(a => !a.Inline || m.Html.Length == 0).ToList();
        if (files.Count > 0)
        {
            StackPanel box = new() { Orientation = System.Windows.Controls.Orientation.Horizontal, Margin = new Thickness(20, 6, 20, 6) };
            foreach (Attachment file in files)
            {
                // The index and name are taken per attachment so each button and menu item acts on
                // its own file.
                long index = file.Index;
                string fileName = file.Name;
                // The glyph follows the file's type.
                string glyph = file.Type.StartsWith("image/") ? "\uEB9F" : file.Type == "application/pdf" ? "\uEA90" : "\uE8A5";
                Button button = Ui.Button(file.Name + "  " + Format.Size(file.Size), () => OpenAttachment(w, email, m.Id, index), glyph);
                button.ToolTip = "Open " + fileName;
                ContextMenu menu = new();
                MenuItem app = new() { Header = "Open" };
                app.Click += (_, _) => OpenAttachment(w, email, m.Id, index);
                MenuItem saveAs = new() { Header = "Save As…" };
                saveAs.Click += (_, _) => SaveAttachment(w, email, m.Id, index, fileName);
                menu.Items.Add(app);
                menu.Items.Add(saveAs);
                button.ContextMenu = menu;
                box.Children.Add(button);
            }
            Border border = new() { BorderBrush = Ui.Divider, BorderThickness = new Thickness(0, 1, 0, 0), Child = new ScrollViewer { Content = box, HorizontalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto, VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Disabled } };
            DockPanel.SetDock(border, Dock.Bottom);
            Children.Add(border);
        }
        if (webPage)
        {
            Lantario.LantarioHtmlView web = MessageView.Page(w, email);
            // Remote pictures are hidden unless the rule shows them, and the offer to show them
            // is made when the rule asks.
            string rule = m.Images.Length > 0 ? m.Images : "ask";
            // Without senders to ask about, the offer is for the message's own sender.
            List<string> senders = imagesAsk.Count > 0 ? imagesAsk : [m.From];
            // The offer goes into the header, which is already docked, so it appears beneath the
            // answers. Pressing Show Images reloads the same page with the permissive policy.
            if (m.Remote && rule == "ask") { ImagesOffer(w, head, senders, async () => { await Show(web, page, true); }); }
            // The web view is added after every docked child, so, as the DockPanel's last child,
            // it fills whatever space the header, banner and attachments leave.
            Children.Add(web);
            // Show is not awaited, so the view is built and returned while the page loads. Remote
            // pictures load only when the message has them and the rule says "show"; otherwise the
            // policy blocks them until the offer is taken.
            _ = Show(web, page, m.Remote && rule == "show");
            // Returning here keeps the plain text box from being added as a second body.
            return;
        }
        else if (m.Html.Length > 0)
        {
            // Without WebView2 the plain text is shown, with a way to install it.
            WrapPanel notice = new() { Margin = new Thickness(24, 8, 24, 0) };
            notice.Children.Add(new System.Windows.Controls.TextBlock
            {
                Text = "This message is shown as plain text because Microsoft Edge WebView2 is not installed. ",
                Foreground = Ui.Secondary,
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center,
            });
            notice.Children.Add(Ui.Button("Install WebView2…", () => MainWindow.Open("https://developer.microsoft.com/microsoft-edge/webview2/"), ""));
            DockPanel.SetDock(notice, Dock.Top);
            Children.Add(notice);
        }
        // Reached when there is no page or no WebView2. As the last child it fills the remaining
        // space and scrolls on its own.
        Children.Add(new TextBox { Text = m.Text, Style = Ui.Selectable, TextWrapping = TextWrapping.Wrap, Padding = new Thickness(24, 12, 24, 12), VerticalScrollBarVisibility = System.Windows.Controls.ScrollBarVisibility.Auto });
    }
}
