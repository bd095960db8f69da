/*
 * A search window over commands, folders, people and messages. Each keystroke redraws the list at
 * once from the local command table. After a 150 ms pause in typing, the timer asks the worker for
 * folders, people and messages, and a redraw adds them below. Every row carries its action in its
 * Tag, and headers carry none. Keyboard, mouse and Enter all go through Run, which closes the
 * window and then invokes that action.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
namespace Vellenor;

/// <summary>
/// The command palette (Cmd+K / Ctrl+K - the GitHub and Linear habit). One box: folders,
/// people and commands in one list, with grouped messages underneath once they arrive. Everything
/// matched locally is here the instant you type; messages follow a moment later.
/// </summary>
class CommandPalette : Window
{
    readonly MainWindow w;
    readonly TextBox text;
    readonly ListBox list;
    readonly DispatcherTimer wait;
    /// <summary>
    /// Latest worker result. It is null until a reply arrives and is cleared on every keystroke, so
    /// results for older text never stay on screen beside newer command matches.
    /// </summary>
    Palette? found;
    /// <summary>
    /// Ticket for worker requests. Each tick takes the next number, and a reply is used only if no
    /// later tick has started. For example, tick 1 sets asked to 1 and tick 2 sets it to 2; when
    /// reply 1 arrives, mine is 1 and asked is 2, so it is dropped.
    /// </summary>
    int asked;

    /// <summary>
    /// Title is matched word by word against the typed text. Key is shown as the row's right-hand
    /// detail, and Command is handed to w.Command and IconFor.
    /// </summary>
    internal static readonly (string Title, string Key, string Command)[] Commands =
    {
        ("New Message", "c", "compose"), ("Reply", "r", "reply"), ("Reply All", "a", "replyAll"),
        ("Forward", "f", "forward"), ("Archive", "e", "archive"), ("Delete", "#", "trash"),
        ("Report Spam", "!", "spam"), ("Star or Unstar", "s", "star"), ("Mark Read", "Shift+I", "read"),
        ("Mark Unread", "Shift+U", "unread"), ("Search", "/", "search"),
        ("Go to Inbox", "g i", "go:inbox"), ("Go to Starred", "g s", "go:starred"),
        ("Go to Sent", "g t", "go:sent"), ("Go to Drafts", "g d", "go:drafts"), ("Go to All Mail", "g a", "go:all"),
        ("Show Mail", "", "tab:mail"), ("Show Contacts", "", "tab:contacts"),
        ("Show Calendar", "", "tab:calendar"), ("Show Files", "", "tab:files"),
        ("Subscriptions", "", "subscriptions"), ("Rules", "", "rules"),
        ("Encryption", "", "encryption"), ("Save as PDF", "", "pdf"),
        ("Save Emails as PDFs", "", "pdfs"), ("Programs", "", "programs"),
        ("Continuously Copy into Another Account", "", "copy"),
        ("Copy, Move or Sync Contacts", "", "copyContacts"),
        ("Copy, Move or Sync Calendars", "", "copyCalendars"),
        ("Find People in Mail", "", "people"), ("Sync Now", "", "sync"),
        ("Keyboard Shortcuts", "?", "shortcuts"), ("Settings", "", "settings"),
        ("Images from the Web", "", "images"), ("Add-ins", "", "addins"),
    };

    /// <summary>
    /// Commands without their own case fall through to the default glyph.
    /// </summary>
    static string IconFor(string command) => command switch
    {
        "compose" => Glyph.Compose, "reply" => Glyph.Reply, "replyAll" => Glyph.ReplyAll, "forward" => Glyph.ForwardMail,
        "archive" => "\uE7B8", "trash" => Glyph.Delete, "spam" => "\uE733", "star" => "\uE734",
        "read" => "\uE8C3", "unread" => Glyph.Mail, "search" => Glyph.Search,
        "go:inbox" => "\uE80F", "go:starred" => Glyph.Star, "go:sent" => "\uE724",
        "go:drafts" => "\uE8A5", "go:all" => "\uE8F1",
        "tab:mail" => "\uE8BD", "tab:contacts" => Glyph.People, "tab:calendar" => Glyph.Calendar, "tab:files" => Glyph.Attach,
        "subscriptions" => "\uE8EC", "rules" => "\uE71C", "encryption" => "\uE72E",
        "pdf" => Glyph.Print, "pdfs" => "\uE8C8", "programs" => "\uE943",
        "copy" => "\uE8C8", "copyContacts" => Glyph.AddPerson, "people" => Glyph.People,
        "copyCalendars" => Glyph.Calendar2, "sync" => Glyph.Sync,
        "shortcuts" => "\uE765", "settings" => Glyph.Settings, "images" => "\uE91B", "addins" => Glyph.Addin,
        _ => "\uE756",
    };

    public CommandPalette(MainWindow w)
    {
        this.w = w;
        Owner = w; Title = "Go To"; Width = 560; Height = 420;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        WindowStyle = WindowStyle.ToolWindow;
        text = new TextBox { FontSize = Ui.Font(16), Padding = new Thickness(6), BorderThickness = new Thickness(0, 0, 0, 1) };
        list = new ListBox { BorderThickness = new Thickness(0), HorizontalContentAlignment = HorizontalAlignment.Stretch };
        wait = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(150) };

        var root = new DockPanel();
        DockPanel.SetDock(text, Dock.Top);
        root.Children.Add(text);
        root.Children.Add(list);
        Content = root;

        text.TextChanged += (_, _) =>
        {
            found = null;
            Draw();
            // Restarting the timer on every change means the worker is asked only once typing has
            // paused for the full interval.
            wait.Stop(); wait.Start();
        };
        wait.Tick += async (_, _) =>
        {
            wait.Stop();
            // The ticket advances even when the query is empty. A reply still pending for earlier
            // text is then discarded after the box is cleared.
            int mine = ++asked;
            string query = text.Text.Trim();
            if (query.Length == 0)
            {
                // No request is sent here, and found was already cleared by TextChanged, so only
                // commands remain listed.
                return;
            }
            // The emptiness check uses the trimmed text, but the request carries the text as
            // typed.
            var request = new PaletteRequest { Emails = w.MailAccounts(), Text = text.Text };
            var hit = await w.Ask(v => WorkerApi.PaletteAsync(v, request));
            if (mine == asked)
            {
                found = hit;
                Draw();
            }
        };

        text.PreviewKeyDown += (_, e) =>
        {
            // Only rows with an Action are navigable, so the arrow keys skip headers.
            var items = list.Items.Cast<ListBoxItem>().Where(i => i.Tag is Action).ToList();
            // This is -1 when nothing is selected. Down then picks items[0] via at + 1, and Up
            // also picks items[0] through Math.Max.
            int at = items.FindIndex(i => i.IsSelected);
            switch (e.Key)
            {
                case Key.Down:
                    if (items.Count > 0)
                    {
                        // At the last row, Math.Min keeps the selection there rather than
                        // wrapping.
                        Pick(items[Math.Min(at + 1, items.Count - 1)]);
                    }
                    e.Handled = true;
                    break;
                case Key.Up:
                    if (items.Count > 0)
                    {
                        Pick(items[Math.Max(at - 1, 0)]);
                    }
                    e.Handled = true;
                    break;
                case Key.Enter:
                    // With nothing selected, or a header selected, Run returns without acting.
                    Run(list.SelectedItem as ListBoxItem);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    Close();
                    e.Handled = true;
                    break;
            }
        };
        // The row under the pointer, not the selection: a click on a header or below the rows
        // leaves the first row selected, and runs nothing.
        list.MouseUp += (_, e) => Run(ItemsControl.ContainerFromElement(list, (DependencyObject)e.OriginalSource) as ListBoxItem);
        Ui.Tight(list, 8, 3);
        AutomationProperties.SetName(text, "Search commands, folders, people and messages");
        AutomationProperties.SetName(list, "Results");
        // Focus goes to the box once loaded, so typing starts immediately.
        Loaded += (_, _) => text.Focus();
        // The text is empty at this point, so the first draw lists up to 30 commands.
        Draw();
    }

    void Pick(ListBoxItem item)
    {
        list.SelectedItem = item;
        item.BringIntoView();
    }

    void Run(ListBoxItem? item)
    {
        // Header items and clicks that hit no row leave this without an Action, and nothing
        // happens.
        if (item?.Tag is not Action run)
        {
            return;
        }
        // The palette is closed before the chosen action is invoked.
        Close();
        run();
    }

    void Draw()
    {
        // Headers are disabled items with no Tag, which keeps them out of navigation and Run.
        void Title(string title)
        {
            var header = new ListBoxItem
            {
                Content = new TextBlock { Text = title, Foreground = Ui.Secondary, FontSize = Ui.Font(11), FontWeight = FontWeights.SemiBold },
                IsEnabled = false
            };
            AutomationProperties.SetName(header, title);
            list.Items.Add(header);
        }
        void Row(string title, string detail, Action run, string glyph)
        {
            var row = new DockPanel();
            var detailText = new TextBlock { Text = detail, Foreground = Ui.Secondary };
            DockPanel.SetDock(detailText, Dock.Right);
            row.Children.Add(detailText);
            var icon = Ui.Icon(glyph, 14, Ui.Secondary);
            icon.Width = 18;
            icon.Margin = new Thickness(0, 0, 10, 0);
            icon.VerticalAlignment = VerticalAlignment.Center;
            DockPanel.SetDock(icon, Dock.Left);
            row.Children.Add(icon);
            row.Children.Add(new TextBlock { Text = title, TextTrimming = TextTrimming.CharacterEllipsis });
            var item = new ListBoxItem { Content = row, Tag = run };
            // Screen readers hear the title and the detail together, such as a person's name
            // followed by the address.
            AutomationProperties.SetName(item, detail.Length > 0 ? title + ", " + detail : title);
            list.Items.Add(item);
        }

        // Every redraw rebuilds the list from scratch, so the selection is reset to the first row
        // below.
        list.Items.Clear();
        var words = text.Text.ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Every typed word must be a prefix of some word in the title. For example, "go in"
        // matches "Go to Inbox", and "rep" matches Reply, Reply All and Report Spam.
        var matches = Commands
            .Where(c => words.All(wd => c.Title.ToLowerInvariant().Split(' ')
                .Any(t => t.StartsWith(wd))))
            .Take(words.Length == 0 ? 30 : 6).ToList();
        if (matches.Count > 0)
        {
            Title("Commands");
        }
        foreach (var c in matches)
        {
            Row(c.Title, c.Key, () => w.Command(c.Command), IconFor(c.Command));
        }

        // Worker groups are added only while words are present and a reply has arrived for the
        // current text.
        if (found is not null && words.Length > 0)
        {
            // The account column appears only with more than one mail account, and an empty
            // account name reads as "All accounts".
            bool several = w.MailAccounts().Count > 1;
            if (found.Folders.Count > 0)
            {
                Title("Folders");
            }
            foreach (var f in found.Folders)
            {
                Row(f.Path, several ? (f.Account.Length > 0 ? f.Account : "All accounts") : "", () => w.OpenFound(f.Account, f.Mailbox), Glyph.Folder);
            }
            if (found.People.Count > 0)
            {
                Title("People");
            }
            foreach (var p in found.People)
            {
                // People without a name are listed by address, with no detail.
                Row(p.Name.Length > 0 ? p.Name : p.Address, p.Name.Length > 0 ? p.Address : "", () => w.ShowPerson(p.Address), Glyph.Contact);
            }
            if (found.Messages.Count > 0)
            {
                Title("Messages");
            }
            foreach (var m in found.Messages)
            {
                // The detail joins sender and day, leaving out whichever is empty, so no stray
                // comma appears.
                Row(Format.Subject(m.Subject),
                    string.Join(", ", new[] { m.Sender, m.Day }.Where(x => x.Length > 0)),
                    () => w.OpenFound(m.Account, m.Mailbox), Glyph.Mail);
            }
        }

        // Selecting the first actionable row lets Enter run the top match without any arrow key.
        var first = list.Items.Cast<ListBoxItem>().FirstOrDefault(i => i.Tag is Action);
        if (first is not null)
        {
            list.SelectedItem = first;
        }
    }
}
