using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;

namespace Vellenor;

/// A heading over a run of rows of the same group ("Today", "Last Week") in the mail list.
/// It cannot be chosen.
public sealed class Aisle(string text)
{
    public string Text { get; } = text;
}

// The mail tab: the accounts and their mailboxes at the left, the list in the middle, the message
// or person being read at the right.
public partial class MainWindow
{
    const int PageSize = 100;

    /// The one account the mail tab shows, or null when it shows every ready one.
    internal string? accountShown;
    (List<string> Accounts, Mailbox Box)? mailbox;
    // The last mailbox opened that was not a search, for when the search box is emptied.
    (List<string> Accounts, Mailbox Box)? browsing;
    readonly Dictionary<string, Sidebar> sidebars = [];
    readonly ObservableCollection<object> items = [];
    readonly ListBox messages = new() { BorderThickness = new Thickness(0), SelectionMode = SelectionMode.Extended, HorizontalContentAlignment = HorizontalAlignment.Stretch };
    readonly TextBox search = new();
    readonly ListBox boxes = new() { BorderThickness = new Thickness(0), Background = Brushes.Transparent };
    readonly ComboBox which = new() { Margin = new Thickness(8, 8, 8, 4), Visibility = Visibility.Collapsed };
    readonly ContentControl listState = new() { Focusable = false };
    readonly ContentControl reading = new() { Focusable = false };
    // The reading pane, and at its right the add-in open beside it, kept from message to message.
    readonly DockPanel readingSide = new();
    AddinSide? addinSide;
    readonly DispatcherTimer searchWait = new() { Interval = TimeSpan.FromMilliseconds(300) };
    List<Row> rows = [];
    long total;
    int asked, reads;
    bool loading, drawing;
    string readyShown = "", changesSeen = "";
    MessageItem? read;

    UIElement MailTab()
    {
        var grid = new Grid();
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(220) });
        grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(380), MinWidth = 240 });
        grid.ColumnDefinitions.Add(new ColumnDefinition { MinWidth = 300 });

        var side = new DockPanel();
        DockPanel.SetDock(which, Dock.Top);
        side.Children.Add(which);
        side.Children.Add(boxes);
        Ui.Tight(boxes, 8, 3);
        AutomationProperties.SetName(which, "Accounts shown");
        AutomationProperties.SetName(boxes, "Mailboxes");
        which.SelectionChanged += (_, _) =>
        {
            if (drawing || which.SelectedItem is not ComboBoxItem i) return;
            accountShown = i.Tag as string;
            ShowAccounts();
        };
        boxes.SelectionChanged += (_, _) =>
        {
            if (!drawing && boxes.SelectedItem is ListBoxItem { Tag: Mailbox box } && SidebarAccounts() is { } accounts)
                OpenMailbox(accounts, box);
        };
        grid.Children.Add(side);

        var middle = new DockPanel { Margin = new Thickness(4, 0, 4, 0) };
        var find = Ui.Prompted(search, "Search mail");
        DockPanel.SetDock(find, Dock.Top);
        middle.Children.Add(find);
        search.TextChanged += (_, _) => { searchWait.Stop(); searchWait.Start(); };
        searchWait.Tick += (_, _) => { searchWait.Stop(); Find(); };
        var list = new Grid();
        list.Children.Add(messages);
        list.Children.Add(listState);
        middle.Children.Add(list);
        Grid.SetColumn(middle, 1);
        grid.Children.Add(middle);

        var splitter = new GridSplitter { Width = 4, HorizontalAlignment = HorizontalAlignment.Right, Background = Ui.Divider };
        Grid.SetColumn(splitter, 1);
        grid.Children.Add(splitter);

        readingSide.Children.Add(reading);
        Grid.SetColumn(readingSide, 2);
        grid.Children.Add(readingSide);

        messages.ItemsSource = items;
        AutomationProperties.SetName(messages, "Messages");
        messages.Resources.Add(new DataTemplateKey(typeof(MessageItem)), RowTemplate());
        messages.Resources.Add(new DataTemplateKey(typeof(Aisle)), AisleTemplate());
        messages.ItemContainerStyleSelector = new RowStyles();
        VirtualizingPanel.SetIsVirtualizing(messages, true);
        VirtualizingPanel.SetVirtualizationMode(messages, VirtualizationMode.Recycling);
        ScrollViewer.SetHorizontalScrollBarVisibility(messages, ScrollBarVisibility.Disabled);
        messages.SelectionChanged += (_, _) =>
        {
            if (messages.SelectedItems.Count == 1 && messages.SelectedItem is MessageItem item && item != read) Read(item);
        };
        // Near the foot of the list the next page is asked for. The list scrolls by rows, so the
        // extent and the offsets count rows: this is 20 rows from the foot.
        messages.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler((_, e) =>
        {
            if (e.ExtentHeight > 0 && e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight - 20) Load(false);
        }));
        HistoryStepped += () => Load(true);
        return grid;
    }

    // Called on each state while there are accounts.
    void MailState()
    {
        var ready = Ready("mail");
        var key = string.Join(",", ready);
        if (key != readyShown)
        {
            // The accounts changed: the chooser and the sidebar are made again.
            readyShown = key;
            if (accountShown != null && !ready.Contains(accountShown)) accountShown = null;
            drawing = true;
            which.Items.Clear();
            which.Items.Add(new ComboBoxItem { Content = "All Accounts" });
            foreach (var a in ready) which.Items.Add(new ComboBoxItem { Content = a, Tag = a });
            which.SelectedItem = which.Items.Cast<ComboBoxItem>().First(i => i.Tag as string == accountShown);
            drawing = false;
            which.Visibility = ready.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
            sidebars.Clear();
            ShowAccounts();
            return;
        }
        // New mail, or mail changed elsewhere, in the accounts listed: the list and the
        // sidebar's counts are fetched again.
        if (mailbox is not { } m || Changes(m.Accounts) == changesSeen) return;
        Load(true);
        if (SidebarAccounts() is { } shown) LoadSidebar(shown, false);
    }

    // What the accounts say has changed in their mail, as one line to compare.
    string Changes(List<string> accounts) =>
        string.Join(",", status.Accounts.Where(a => accounts.Contains(a.Email)).Select(a => a.MailChanges));

    List<string>? SidebarAccounts()
    {
        var ready = Ready("mail");
        if (ready.Count == 0) return null;
        return accountShown != null ? [accountShown] : ready;
    }

    // Shows the chosen account, or all of them, at its inbox.
    void ShowAccounts()
    {
        if (SidebarAccounts() is { } accounts) LoadSidebar(accounts, true);
    }

    async void LoadSidebar(List<string> accounts, bool open)
    {
        var key = string.Join(",", accounts);
        if (open && sidebars.TryGetValue(key, out var kept)) { Draw(accounts, kept, true); return; }
        var side = await Ask(v => WorkerApi.MailboxesAsync(v, new MailboxesRequest { Emails = accounts }));
        // Another choice may have been made while this one was on its way.
        if (side == null || SidebarAccounts() is not { } now || string.Join(",", now) != key) return;
        sidebars[key] = side;
        Draw(accounts, side, open);
    }

    void Draw(List<string> accounts, Sidebar side, bool open)
    {
        drawing = true;
        boxes.Items.Clear();
        void Heading(string text)
        {
            boxes.Items.Add(new ListBoxItem
            {
                Content = new TextBlock { Text = text, Foreground = Ui.Secondary, FontSize = Ui.Font(11), FontWeight = FontWeights.SemiBold },
                IsEnabled = false, Margin = new Thickness(2, 10, 2, 1),
            });
        }
        void Entry(Mailbox box, int depth = 0)
        {
            var item = new ListBoxItem { Content = Ui.Labelled(Glyph(box.Kind), box.Name, Ui.Secondary), Tag = box, Margin = new Thickness(2 + depth * 12, 1, 2, 1) };
            AutomationProperties.SetName(item, box.Name);
            boxes.Items.Add(item);
        }
        void Folders(List<Folder> folders, int depth)
        {
            foreach (var f in folders)
            {
                if (f.Mailbox is { } m) Entry(m, depth);
                Folders(f.Children, depth + 1);
            }
        }
        foreach (var m in side.Mailboxes) Entry(m);
        if (side.Folders.Count > 0) { Heading("Folders"); Folders(side.Folders, 0); }
        if (side.Labels.Count > 0) { Heading("Labels"); foreach (var l in side.Labels) Entry(l.Mailbox); }
        if (side.Searches.Count > 0) { Heading("Saved Searches"); foreach (var s in side.Searches) Entry(s); }
        drawing = false;
        if (open && (side.Mailboxes.FirstOrDefault(b => b.Kind == "inbox") ?? side.Mailboxes.FirstOrDefault()) is { } inbox)
            OpenMailbox(accounts, inbox);
        else Mark();
    }

    static string Glyph(string kind) => kind switch
    {
        "inbox" => "\uE80F", "starred" => "\uE734", "sent" => "\uE724", "drafts" => "\uE8A5",
        "all" => "\uE8F1", "important" => "\uE8C9", "deleted" or "trash" => Vellenor.Glyph.Delete, "spam" => "\uE730",
        _ => Vellenor.Glyph.Folder,
    };

    // The sidebar marks the mailbox that is open.
    void Mark()
    {
        drawing = true;
        boxes.SelectedItem = boxes.Items.OfType<ListBoxItem>().FirstOrDefault(i => i.Tag is Mailbox b && b.Key == mailbox?.Box.Key);
        drawing = false;
    }

    void OpenMailbox(List<string> accounts, Mailbox box)
    {
        mailbox = (accounts, box);
        if (box.Kind != "search") { browsing = mailbox; if (search.Text.Length > 0) { search.Text = ""; searchWait.Stop(); } }
        items.Clear();
        rows = [];
        Mark();
        Load(true);
    }

    /// <summary>Shows a mailbox on the mail tab; "" for the account means every mail account.</summary>
    public void OpenFound(string account, Mailbox box)
    {
        Tabs.SelectedIndex = 0;
        OpenMailbox(account.Length > 0 ? [account] : Ready("mail"), box);
    }

    /// <summary>Shows one conversation on the mail tab.</summary>
    public void OpenThread(string account, string thread, string subject) =>
        OpenFound(account, new Mailbox { Key = "thread:" + thread, Name = Format.Subject(subject), Kind = "thread", Search = "thread:" + thread });

    // The search runs over the accounts being looked at; an empty box goes back to the mailbox.
    void Find()
    {
        var text = search.Text.Trim();
        var accounts = mailbox?.Accounts ?? SidebarAccounts();
        if (accounts == null) return;
        if (text.Length == 0) { if (browsing is { } b) OpenMailbox(b.Accounts, b.Box); return; }
        // A search is of no mailbox, so it has no key.
        var box = new Mailbox { Name = text, Kind = "search", Search = text };
        mailbox = (accounts, box);
        Mark();
        Load(true);
    }

    // A reset fetches the first pages again, as many as are shown; otherwise the next page is
    // added.
    async void Load(bool reset)
    {
        if (mailbox is not { } m) return;
        if (!reset && (loading || rows.Count >= total)) return;
        var ask = ++asked;
        loading = true;
        // A reset shows the mail as the accounts have it now; later changes load it again.
        if (reset) changesSeen = Changes(m.Accounts);
        if (items.Count == 0) listState.Content = new PlaceholderRows();
        var request = new SearchRequest
        {
            Emails = m.Accounts, Mailbox = m.Box.Key, Query = m.Box.Search,
            Offset = reset ? 0 : rows.Count, Limit = reset ? Math.Max(PageSize, rows.Count) : PageSize,
        };
        var found = await Ask(v => WorkerApi.SearchAsync(v, request));
        if (ask != asked) return;
        loading = false;
        if (found == null) { listState.Content = null; return; }
        rows = reset ? found.Rows : [.. rows, .. found.Rows];
        total = found.Total;
        Fill();
        listState.Content = items.Count > 0 ? null
            : m.Box.Kind == "search" ? States.Empty(Vellenor.Glyph.Search, "No messages match", "Try other words, or fewer.")
            : States.Empty(Vellenor.Glyph.Mail, "Nothing here", "Messages in " + m.Box.Name + " are listed here.");
        // A single conversation opened from elsewhere is shown at once.
        if (m.Box.Kind == "thread" && messages.SelectedItem == null && items.OfType<MessageItem>().FirstOrDefault() is { } only)
            messages.SelectedItem = only;
    }

    Mailbox Box => mailbox?.Box ?? new Mailbox();
    bool Shared => (mailbox?.Accounts.Count ?? 0) > 1;

    // The rows as shown, with a heading at each change of group. Rows and headings already
    // shown are kept, so the selection and the scroll stay where they were.
    void Fill()
    {
        var old = new Dictionary<string, MessageItem>();
        foreach (var i in items.OfType<MessageItem>()) old.TryAdd(i.Key, i);
        var aisles = new Dictionary<string, Aisle>();
        foreach (var a in items.OfType<Aisle>()) aisles.TryAdd(a.Text, a);
        // Pages fetched apart can overlap when mail arrives between them; each row is shown once,
        // and each object is in the list once.
        var seen = new HashSet<string>();
        var next = new List<object>();
        string group = "";
        foreach (var r in rows)
        {
            if (!seen.Add(MessageItem.KeyOf(r))) continue;
            if (r.Group.Length > 0 && r.Group != group) next.Add(aisles.Remove(r.Group, out var aisle) ? aisle : new Aisle(r.Group));
            group = r.Group;
            if (old.TryGetValue(MessageItem.KeyOf(r), out var item)) item.Update(r, Box, Shared, _ => []);
            else item = new MessageItem(r, Box, Shared, _ => []);
            next.Add(item);
        }
        for (int i = 0; i < next.Count; i++)
        {
            if (i < items.Count && items[i] == next[i]) continue;
            var at = items.IndexOf(next[i]);
            if (at > i) items.Move(at, i); else items.Insert(i, next[i]);
        }
        while (items.Count > next.Count) items.RemoveAt(items.Count - 1);
    }

    /// <summary>The rows chosen in the list.</summary>
    List<Row> Chosen() => messages.SelectedItems.OfType<MessageItem>().Select(i => i.Row).ToList();

    // Shows the effect at once and then asks the worker. Rows that leave the list slide away
    // toward one side (1 right, -1 left).
    async void Act(List<Row> chosen, string action, string label, bool undoable, int toward)
    {
        var mark = UndoMark;
        var shown = items.OfType<MessageItem>().Where(i => chosen.Contains(i.Row)).ToList();
        if (shown.Count > 0 && action is "archive" or "trash" or "spam")
        {
            var list = items.OfType<MessageItem>().ToList();
            // The list is newest first, so the older row is the one below.
            var then = Appearance.AfterArchive switch
            {
                "older" => list.Skip(list.IndexOf(shown[^1]) + 1).FirstOrDefault(i => !shown.Contains(i)),
                "newer" => list.Take(list.IndexOf(shown[0])).LastOrDefault(i => !shown.Contains(i)),
                _ => null,
            };
            messages.SelectedItem = then;
            if (then == null) { reading.Content = null; read = null; }
            RowMotion.SlideAway(shown.Select(i => messages.ItemContainerGenerator.ContainerFromItem(i)).OfType<ListBoxItem>(), toward, () =>
            {
                foreach (var i in shown) { items.Remove(i); rows.Remove(i.Row); }
                // A heading left with no rows under it goes too.
                for (int i = items.Count - 1; i >= 0; i--)
                    if (items[i] is Aisle && (i == items.Count - 1 || items[i + 1] is Aisle)) items.RemoveAt(i);
            });
        }
        else
        {
            foreach (var i in shown) i.Mark(action);
            // The open message's buttons say what they would do now.
            if (read != null && shown.Contains(read) && reading.Content is MessageView view) view.Actions.Content = Actions(read);
        }
        var request = new ActRequest
        {
            Do = action, Label = label, Undoable = undoable,
            Messages = chosen.Select(r => new MessageRef { Email = r.Account, Id = r.Id, Thread = r.Thread }).ToList(),
        };
        // A failure puts the list back as the worker has it.
        if (await Ask(v => WorkerApi.ActAsync(v, request)) == null) { Load(true); return; }
        if (undoable) await OfferUndo(mark);
    }

    // The chosen conversation in the reading pane: its newest message, and how many there are.
    // Only that message is shown, so the images offer is about its own sender.
    async void Read(MessageItem item)
    {
        read = item;
        var row = item.Row;
        var mine = ++reads;
        reading.Content = new PlaceholderRows(3);
        var id = row.Messages.LastOrDefault() ?? row.Id;
        var m = await Ask(v => WorkerApi.MessageAsync(v, new MessageRequest { Email = row.Account, Id = id }));
        if (mine != reads) return;
        if (m == null) { reading.Content = null; return; }
        var view = new MessageView(this, row.Account, m, [], row.Count);
        view.Actions.Content = Actions(item);
        reading.Content = view;
        if (addinSide?.Body is AddinPane pane) _ = pane.Show(row.Account, id);
    }

    // The buttons above the subject act on the chosen row, as the keys do.
    UIElement Actions(MessageItem item)
    {
        var bar = new StackPanel { Orientation = Orientation.Horizontal };
        if (item.CanArchive) bar.Children.Add(Ui.IconButton("\uE7B8", "Archive", () => Palette("archive")));
        if (item.CanTrash) bar.Children.Add(Ui.IconButton(Vellenor.Glyph.Delete, "Delete", () => Palette("trash")));
        bar.Children.Add(Ui.IconButton("\uE730", "Report Spam", () => Palette("spam")));
        bar.Children.Add(Ui.IconButton(item.ReadGlyph, item.ReadWords, () => Palette("toggleRead")));
        bar.Children.Add(Ui.IconButton(item.StarGlyph, item.StarWords, () => Palette("star")));
        if (Lantario.LantarioWeb.HasWebView && Addins.Count > 0)
            bar.Children.Add(AddinSide.Chooser(this, () => addinSide?.Addin.Id, addin => ToggleAddin(addin, item.Row)));
        return bar;
    }

    // An add-in beside the message being read. Choosing the open one again, or its Close,
    // closes it; another one takes its place.
    void ToggleAddin(Addin addin, Row row)
    {
        if (addinSide is { } open)
        {
            readingSide.Children.Remove(open);
            addinSide = null;
            if (open.Addin.Id == addin.Id) return;
        }
        addinSide = new AddinSide(addin, () => ToggleAddin(addin, row))
        {
            Body = new AddinPane(this, addin, row.Account, row.Messages.LastOrDefault() ?? row.Id),
        };
        DockPanel.SetDock(addinSide, Dock.Right);
        readingSide.Children.Insert(0, addinSide);
    }

    /// <summary>Fetches the open message again and shows it anew.</summary>
    public void RefreshMessage()
    {
        if (read != null && items.Contains(read)) Read(read);
    }

    /// <summary>Everything about one person, in the reading pane.</summary>
    public void ShowPerson(string address)
    {
        Tabs.SelectedIndex = 0;
        // A read still on its way does not replace the person, and the row let go opens its
        // message again when it is clicked.
        reads++;
        read = null;
        messages.UnselectAll();
        reading.Content = new ScrollViewer { Content = new PersonPanel(this, address), VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
    }

    async void ComposeNew()
    {
        var email = accountShown ?? mailbox?.Accounts.FirstOrDefault() ?? Ready("mail").FirstOrDefault() ?? "";
        var draft = await Ask(v => WorkerApi.NewDraftAsync(v, new NewDraftRequest { Email = email }));
        if (draft != null) new Compose(this, email, draft).Show();
    }

    /// <summary>The density, text size or dark pages changed: the rows and the message are drawn again.</summary>
    public void AppearanceChanged()
    {
        foreach (var i in items.OfType<MessageItem>()) i.Update(i.Row, Box, Shared, _ => []);
        RefreshMessage();
    }

    /// <summary>The names of the folders of every sidebar loaded.</summary>
    public List<string> FolderNames()
    {
        var names = new List<string>();
        void Walk(List<Folder> folders)
        {
            foreach (var f in folders)
            {
                if (f.Mailbox is { } m && !names.Contains(m.Name)) names.Add(m.Name);
                Walk(f.Children);
            }
        }
        foreach (var s in sidebars.Values) Walk(s.Folders);
        return names;
    }

    static DataTemplate AisleTemplate()
    {
        var text = new FrameworkElementFactory(typeof(TextBlock));
        text.SetBinding(TextBlock.TextProperty, new Binding(nameof(Aisle.Text)));
        text.SetValue(TextBlock.ForegroundProperty, Ui.Secondary);
        text.SetValue(TextBlock.FontWeightProperty, FontWeights.SemiBold);
        text.SetValue(TextBlock.FontSizeProperty, Ui.Font(11));
        text.SetValue(FrameworkElement.MarginProperty, new Thickness(4, 10, 4, 2));
        return new DataTemplate(typeof(Aisle)) { VisualTree = text };
    }

    // A row: the unread dot and the avatar, then who and when, the subject, and the snippet.
    static DataTemplate RowTemplate()
    {
        static FrameworkElementFactory Text(string path, string? name = null)
        {
            var t = new FrameworkElementFactory(typeof(TextBlock));
            if (name != null) t.Name = name;
            t.SetBinding(TextBlock.TextProperty, new Binding(path));
            t.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
            return t;
        }
        static void Put(FrameworkElementFactory f, Dock side) => f.SetValue(DockPanel.DockProperty, side);
        var visible = new BooleanToVisibilityConverter();

        var root = new FrameworkElementFactory(typeof(DockPanel));
        root.SetBinding(FrameworkElement.MarginProperty, new Binding(nameof(MessageItem.Padding)));
        root.SetBinding(FrameworkElement.ToolTipProperty, new Binding(nameof(MessageItem.Words)));
        root.SetBinding(AutomationProperties.NameProperty, new Binding(nameof(MessageItem.Words)));

        var dot = new FrameworkElementFactory(typeof(Ellipse));
        dot.SetValue(FrameworkElement.WidthProperty, 8.0);
        dot.SetValue(FrameworkElement.HeightProperty, 8.0);
        dot.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
        dot.SetValue(System.Windows.Shapes.Shape.FillProperty, Ui.AccentFill);
        dot.SetBinding(FrameworkElement.MarginProperty, new Binding(nameof(MessageItem.DotMargin)));
        // Hidden, not collapsed, for a read row, so the avatars stay in line.
        dot.Name = "dot";
        dot.SetValue(UIElement.VisibilityProperty, Visibility.Hidden);
        Put(dot, Dock.Left);
        root.AppendChild(dot);

        var avatar = new FrameworkElementFactory(typeof(AvatarView));
        avatar.SetBinding(AvatarView.InfoProperty, new Binding(nameof(MessageItem.Avatar)));
        avatar.SetBinding(AvatarView.SizeProperty, new Binding(nameof(MessageItem.AvatarSize)));
        avatar.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 10, 0));
        avatar.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
        Put(avatar, Dock.Left);
        root.AppendChild(avatar);

        var lines = new FrameworkElementFactory(typeof(StackPanel));
        var head = new FrameworkElementFactory(typeof(DockPanel));
        var day = Text(nameof(MessageItem.Day));
        day.SetValue(TextBlock.ForegroundProperty, Ui.Secondary);
        day.SetValue(FrameworkElement.MarginProperty, new Thickness(8, 0, 0, 0));
        Put(day, Dock.Right);
        head.AppendChild(day);
        var star = Text(nameof(MessageItem.StarGlyph));
        star.SetValue(TextBlock.FontFamilyProperty, Ui.IconFont);
        star.SetValue(TextBlock.ForegroundProperty, Ui.Caution);
        star.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 2, 0, 0));
        star.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(MessageItem.Starred)) { Converter = visible });
        Put(star, Dock.Right);
        head.AppendChild(star);
        var clip = new FrameworkElementFactory(typeof(TextBlock));
        clip.SetValue(TextBlock.TextProperty, Vellenor.Glyph.Attach);
        clip.SetValue(TextBlock.FontFamilyProperty, Ui.IconFont);
        clip.SetValue(TextBlock.ForegroundProperty, Ui.Secondary);
        clip.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 2, 0, 0));
        clip.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(MessageItem.HasAttachments)) { Converter = visible });
        Put(clip, Dock.Right);
        head.AppendChild(clip);
        var count = Text(nameof(MessageItem.CountText));
        count.SetValue(TextBlock.ForegroundProperty, Ui.Secondary);
        count.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 0, 0));
        count.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(MessageItem.HasCount)) { Converter = visible });
        Put(count, Dock.Right);
        head.AppendChild(count);
        head.AppendChild(Text(nameof(MessageItem.Who), "who"));
        lines.AppendChild(head);
        lines.AppendChild(Text(nameof(MessageItem.Subject), "subject"));
        var snippet = Text(nameof(MessageItem.Snippet));
        snippet.SetValue(TextBlock.ForegroundProperty, Ui.Secondary);
        snippet.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(MessageItem.ShowSnippet)) { Converter = visible });
        lines.AppendChild(snippet);
        // With several accounts in the list, each row says which one it is in.
        var account = Text(nameof(MessageItem.Account));
        account.SetValue(TextBlock.ForegroundProperty, Ui.Accent);
        account.SetValue(TextBlock.FontSizeProperty, Ui.Font(11));
        account.SetBinding(UIElement.VisibilityProperty, new Binding(nameof(MessageItem.Shared)) { Converter = visible });
        lines.AppendChild(account);
        root.AppendChild(lines);

        var template = new DataTemplate(typeof(MessageItem)) { VisualTree = root };
        // Unread rows are set bold, as mail readers do.
        var unread = new DataTrigger { Binding = new Binding(nameof(MessageItem.Unread)), Value = true };
        unread.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeights.SemiBold, "who"));
        unread.Setters.Add(new Setter(TextBlock.FontWeightProperty, FontWeights.SemiBold, "subject"));
        unread.Setters.Add(new Setter(UIElement.VisibilityProperty, Visibility.Visible, "dot"));
        template.Triggers.Add(unread);
        return template;
    }

    // Headings take no selection and no focus; rows are the usual items.
    sealed class RowStyles : StyleSelector
    {
        readonly Style heading = new(typeof(ListBoxItem))
        {
            Setters = { new Setter(UIElement.IsEnabledProperty, false), new Setter(UIElement.FocusableProperty, false) },
        };

        public override Style? SelectStyle(object item, DependencyObject container) => item is Aisle ? heading : null;
    }
}
