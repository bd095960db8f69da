/*
 * Builds a window that reports where the space of one mailbox goes. It shows a placeholder line
 * first, then on Loaded asks the worker, through the owner window's TryAsk, for a storage report
 * for that single address, and fills a summary and tabs for senders, folders, years and largest
 * messages. The Duplicates tab is filled only when first selected, through Ask, and can move the
 * extra copies to trash and then reload itself with a result line. Sender rows carry a context
 * menu that passes the selected key to the owner window's CleanUp or ShowPerson. Every list is
 * made by Table from object arrays read by column position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Vellenor;

/// <summary>
/// Where the space of one mailbox is taken.
/// </summary>
class StorageWindow : Window
{
    /// <summary>
    /// The layout is built here at once, but all report data arrives later in the Loaded handler,
    /// so the window first shows only the placeholder summary.
    /// </summary>
    public StorageWindow(MainWindow w, string email)
    {
        Owner = w;
        Title = "Storage Report";
        Width = 680; Height = 540;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        var dock = new DockPanel { Margin = new Thickness(16) };
        var summary = new TextBlock
        {
            Text = "Working out what takes the most room…",
            TextWrapping = TextWrapping.Wrap,
            Foreground = Ui.Secondary,
            Margin = new Thickness(0, 0, 0, 8)
        };
        DockPanel.SetDock(summary, Dock.Top);
        dock.Children.Add(summary);
        // IsDefault and IsCancel are both set, so Enter and Escape both close the window.
        var done = Ui.Button("Done", Close); done.IsDefault = done.IsCancel = true; done.HorizontalAlignment = HorizontalAlignment.Right; done.Margin = new Thickness(3, 10, 0, 0);
        DockPanel.SetDock(done, Dock.Bottom);
        dock.Children.Add(done);
        var tabs = new TabControl();
        // The tab control is added after the top and bottom children, so as the last child of the
        // DockPanel it fills the remaining space.
        dock.Children.Add(tabs);
        Content = dock;

        Loaded += async (_, _) =>
        {
            var (report, failure) = await w.TryAsk(v => WorkerApi.StorageReportAsync(v, new StorageReportRequest { Emails = new List<string> { email } }));
            // On failure the summary shows the failure text, or an empty string when there is
            // none, in the caution colour, and the tabs stay empty.
            if (report is null) { summary.Text = failure ?? ""; summary.Foreground = Ui.Caution; return; }
            // The second sentence is appended only when Purged is above zero.
            summary.Text = $"{report.Messages:N0} messages take {Format.Size(report.Bytes)} at the mail service."
                + (report.Purged > 0 ? $" vellenor also keeps {report.Purged:N0} messages that the service has deleted, which take {Format.Size(report.PurgedBytes)}." : "");

            // This key list has the same order as the table rows, so a SelectedIndex from the list
            // is also an index into it.
            List<string> senderKeys = report.Senders.Select(g => g.Key).ToList();
            // Each row is [0] name, [1] count, [2] size, [3] key, [4] visibility; only three
            // columns are declared, and items 3 and 4 feed the two-line cell, which shows the key
            // only when it differs from the name.
            ListView senders = Table(["Sender", "Messages", "Size"],
                report.Senders.Select(g => new object[] { g.Name, g.Count.ToString("N0"), Format.Size(g.Bytes), g.Key, g.Name != g.Key ? Visibility.Visible : Visibility.Collapsed }), twoLines: true);

            // Right-click on a sender archives or deletes that sender's messages,
            // or shows the sender.
            var senderMenu = new ContextMenu();
            // Each item is kept with its header function, so the headers can be rewritten for
            // whichever sender is selected when the menu opens.
            var named = new List<(MenuItem item, Func<string, string> title)>();

            // Adds one menu item whose click runs the action with the selected sender's key; with
            // nothing selected, the click does nothing.
            void menu(Func<string, string> title, Func<string, Task> run)
            {
                var item = new MenuItem();
                item.Click += async (_, _) =>
                {
                    if (senders.SelectedIndex >= 0) await run(senderKeys[senders.SelectedIndex]);
                };
                senderMenu.Items.Add(item);
                named.Add((item, title));
            }
            // The archive and delete entries make the same CleanUp call and differ only in the
            // last string, "archive" or "trash".
            menu(k => $"Archive All from {k}…", k => w.CleanUp(this, [email], k, 0, "archive"));
            menu(k => $"Delete All from {k}…", k => w.CleanUp(this, [email], k, 0, "trash"));
            // This window closes before the owner is asked to show the sender.
            menu(k => $"Show {k}", async k => { Close(); w.ShowPerson(k); });
            senders.ContextMenu = senderMenu;
            senders.ContextMenuOpening += (_, e) =>
            {
                // The menu opens only when a sender is selected.
                if (senders.SelectedIndex < 0) { e.Handled = true; return; }
                foreach (var (item, title) in named) item.Header = title(senderKeys[senders.SelectedIndex]);
            };

            tabs.Items.Add(new TabItem { Header = "Senders", Content = senders });

            var folders = new DockPanel();
            var note = new TextBlock
            {
                Text = "A message in more than one folder is counted in each of them.",
                Foreground = Ui.Secondary, Margin = new Thickness(0, 6, 0, 0)
            };
            DockPanel.SetDock(note, Dock.Bottom);
            folders.Children.Add(note);
            folders.Children.Add(Table(["Folder", "Messages", "Size"], SizeRows(report.Folders)));
            tabs.Items.Add(new TabItem { Header = "Folders", Content = folders });

            tabs.Items.Add(new TabItem { Header = "Years", Content = Table(["Year", "Messages", "Size"], SizeRows(report.Years)) });
            tabs.Items.Add(new TabItem { Header = "Largest Messages", Content = Table(["Subject", "From", "Date", "Size"],
                report.Largest.Select(m => new object[] { Format.Subject(m.Subject), m.Sender, Format.Day(Format.Local(m.Date), true), Format.Size(m.Size) })) });

            // The duplicates tab starts out empty; it is filled only when first selected.
            var dupes = new DockPanel();
            var dupeTab = new TabItem { Header = "Duplicates", Content = dupes };
            tabs.Items.Add(dupeTab);
            bool looked = false;

            // SelectionChanged also bubbles up from the list views inside the tabs, so the Source
            // check skips those; looked is set before the await, so selecting the tab again during
            // a load does not start a second one.
            tabs.SelectionChanged += async (_, e) =>
            {
                if (!ReferenceEquals(e.Source, tabs) || !ReferenceEquals(tabs.SelectedItem, dupeTab) || looked) return;
                looked = true;
                await LoadDuplicates("");
            };
            // Makes the Senders tab the one shown once the tabs are filled.
            tabs.SelectedIndex = 0;

            // Finds the copies and lists them.
            async Task LoadDuplicates(string done = "")
            {
                dupes.Children.Clear();
                dupes.Children.Add(new TextBlock { Text = "Looking for duplicate messages…", Foreground = Ui.Secondary, Margin = new Thickness(0, 12, 0, 0) });
                var groups = await w.Ask(v => WorkerApi.DuplicatesAsync(v, new DuplicatesRequest { Email = email })) ?? new List<DuplicateGroup>();
                dupes.Children.Clear();

                if (groups.Count == 0)
                {
                    dupes.Children.Add(new TextBlock { Text = done.Length > 0 ? done : "There are no duplicate messages.", Foreground = Ui.Secondary, Margin = new Thickness(0, 12, 0, 0) });
                    return;
                }
                // Total extra copies across groups; for example, groups with 2, 1 and 1 extra
                // copies give 4, the number shown in the confirmation.
                int extra = groups.Sum(g => g.Extra.Count);

                var remove = Ui.Button("Move Extra Copies to Trash…", async () =>
                {
                    if (MessageBox.Show(this, $"Move {extra:N0} extra copies to the trash?\n\nThe oldest copy of each message is kept where it is. The extra copies can be taken out of the trash again until the mail service empties it.",
                        "Duplicates", MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK) return;
                    // Removal goes through the worker for the whole mailbox, and when it returns a
                    // result, the tab reloads with the moved count as its done text.
                    var moved = await w.Ask(v => WorkerApi.RemoveDuplicatesAsync(v, new RemoveDuplicatesRequest { Email = email }));
                    if (moved is not null) await LoadDuplicates($"{moved.Count:N0} extra copies were moved to the trash.");
                });
                remove.HorizontalAlignment = HorizontalAlignment.Right;
                DockPanel.SetDock(remove, Dock.Bottom);
                dupes.Children.Add(remove);

                var note = new TextBlock
                {
                    Text = "These messages are in the same folders more than once, with the same Message-ID. An import from a Takeout, a copy from another account or an old IMAP folder can leave them.",
                    TextWrapping = TextWrapping.Wrap, Foreground = Ui.Secondary, Margin = new Thickness(0, 0, 0, 6)
                };
                DockPanel.SetDock(note, Dock.Top);
                dupes.Children.Add(note);
                // Each row describes the copy that is kept, with the count of its extra copies in
                // the last column.
                dupes.Children.Add(Table(["Subject", "From", "Date", "Extra Copies"],
                    groups.Select(g => new[] { Format.Subject(g.Keep.Subject), g.Keep.Sender, Format.Day(Format.Local(g.Keep.Date), true), g.Extra.Count.ToString("N0") })));
            }
        };
    }

    // A list with one column per header; with twoLines the first column also
    // shows the address under the name when they differ.
    internal static ListView Table(string[] columns, IEnumerable<object[]> rows, bool twoLines = false)
    {
        // Column i shows item i of each row array; the first column is 300 wide and the rest 110.
        var view = new GridView();
        for (int i = 0; i < columns.Length; i++)
            view.Columns.Add(new GridViewColumn { Header = columns[i], DisplayMemberBinding = new Binding($"[{i}]"), Width = i == 0 ? 300 : 110 });
        if (twoLines)
        {
            var stack = new FrameworkElementFactory(typeof(StackPanel));
            var title = new FrameworkElementFactory(typeof(TextBlock));
            title.SetBinding(TextBlock.TextProperty, new Binding("[0]"));
            stack.AppendChild(title);
            var address = new FrameworkElementFactory(typeof(TextBlock));
            address.SetBinding(TextBlock.TextProperty, new Binding("[3]"));
            address.SetBinding(TextBlock.VisibilityProperty, new Binding("[4]"));
            address.SetValue(TextBlock.FontSizeProperty, Ui.Font(11));
            // The binding's source is the brush itself, so the address text takes the secondary
            // colour.
            address.SetBinding(TextBlock.ForegroundProperty, new Binding { Source = Ui.Secondary });
            stack.AppendChild(address);
            // The first column's DisplayMemberBinding is cleared because a GridViewColumn uses it
            // instead of a CellTemplate when both are set.
            view.Columns[0].DisplayMemberBinding = null;
            view.Columns[0].CellTemplate = new DataTemplate { VisualTree = stack };
        }
        // The rows are turned into a list once, so the source sequence is not enumerated again by
        // the view.
        return new ListView { View = view, ItemsSource = rows.ToList() };
    }

    // One row per group: name, message count and size.
    internal static IEnumerable<object[]> SizeRows(List<SizeGroup> groups)
        => groups.Select(g => new object[] { g.Name, g.Count.ToString("N0"), Format.Size(g.Bytes) });
}
