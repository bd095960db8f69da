/*
 * Shows every attachment as tiles in a virtualized list whose items are whole rows of tiles,
 * filtered by the kind picked on the left and by name and sender text boxes. Load asks the worker
 * for pages of 200. A reset replaces the file list; otherwise the page is appended through the
 * `next` cursor. Arrange then cuts the file list into rows sized to the current width. Scrolling
 * near the bottom, or Shown reaching the last rows, requests the next page, and the `asked`
 * counter discards any answer overtaken by a newer request.
 */
namespace Vellenor;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using Lantario;

/// <summary>
/// The Files view: every attachment as tiles, filtered by kind, name and
/// sender. Virtualized and paged at 200.
/// </summary>
internal class FilesTab : Grid
{
    /// <summary>
    /// TileMin and TileMax bound a tile's width; Spacing is the gap between tiles and also the side
    /// margin of the filter bar.
    /// </summary>
    public const double TileMin = 150, TileMax = 190, Spacing = 14;
    /// <summary>
    /// Grows with the font scale; the scroll handler uses it to start the next page two tile
    /// heights before the bottom.
    /// </summary>
    public static double TileHeight => 110 + Ui.Font(58);

    /// <summary>The kinds, in the order the filter lists them, with the
    /// English name the accessibility tree shows.</summary>
    public static readonly (string tag, string label, string glyph)[] Kinds =
    [
        ("", "All Files", Glyph.Attach), ("pictures", "Pictures", "\uE91B"),
        ("pdfs", "PDFs", "\uEA90"), ("documents", "Documents", "\uE8A5"),
        ("spreadsheets", "Spreadsheets", "\uE80A"),
        ("presentations", "Presentations", "\uE786"),
        ("media", "Audio and Video", "\uE714"), ("archives", "Archives", "\uF012"),
        ("other", "Other", "\uE7C3"),
    ];

    private readonly MainWindow w;
    private readonly ListBox kinds = new() { BorderThickness = new Thickness(0) };
    private readonly TextBlock heading = new()
    {
        FontWeight = FontWeights.SemiBold, FontSize = Ui.Font(15), VerticalAlignment = VerticalAlignment.Center
    };
    private readonly TextBox name = new() { Width = 180, Margin = new Thickness(0, 0, 8, 0) };
    private readonly TextBox from = new() { Width = 150 };
    private readonly TextBlock count = new()
    { Foreground = Ui.Secondary, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 8, 0) };
    private readonly TextBlock empty = new()
    {
        Foreground = Ui.Secondary, HorizontalAlignment = HorizontalAlignment.Center,
        VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(40), Visibility = Visibility.Collapsed
    };
    private readonly ListBox grid = new()
    {
        BorderThickness = new Thickness(0), Background = Brushes.Transparent,
        Padding = new Thickness(10, 6, 10, 10)
    };
    /// <summary>
    /// Each item is one row of up to `columns` files, so the list virtualizes rows rather than
    /// single tiles.
    /// </summary>
    private readonly ObservableCollection<TileRowItem> rows = [];
    /// <summary>
    /// Debounce for the text filters: every keystroke restarts it, and only 250 ms of quiet
    /// triggers a reset load.
    /// </summary>
    private readonly DispatcherTimer wait = new() { Interval = TimeSpan.FromMilliseconds(250) };

    private List<FileRow> files = [];
    /// <summary>
    /// Cursor for the following page; null means there are no more pages, and Load(false) then does
    /// nothing.
    /// </summary>
    private FilesCursor next;
    /// <summary>
    /// Taken only from a reset page, so appended pages never change the shown count.
    /// </summary>
    private long total;
    /// <summary>
    /// Request generation: each Load increments it, and a response whose number no longer matches
    /// is dropped.
    /// </summary>
    private int asked;
    /// <summary>
    /// Column count of the last full rebuild, which Arrange compares against to decide whether it
    /// can append.
    /// </summary>
    private int columns = 4;
    private bool loading;
    private double tileWidth = TileMin;

    public FilesTab(MainWindow w)
    {
        this.w = w;
        ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(200) });
        ColumnDefinitions.Add(new ColumnDefinition());

        foreach (var (tag, label, glyph) in Kinds)
        {
            var li = new ListBoxItem
            {
                Content = Ui.Labelled(glyph, label, Ui.Secondary),
                Tag = tag,
                Padding = new Thickness(8, 4, 8, 4)
            };
            AutomationProperties.SetName(li, label);
            kinds.Items.Add(li);
        }
        // Set before SelectionChanged is hooked, so building the tab does not start a load.
        kinds.SelectedIndex = 0;
        Ui.Tight(kinds, 8, 3);
        kinds.SelectionChanged += (_, _) => Load(true);
        Children.Add(kinds);

        var filters = new WrapPanel { Margin = new Thickness(Spacing, 8, Spacing, 8) };
        filters.Children.Add(new StackPanel
        {
            Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, 0, 12, 0),
            Children = { heading, count }
        });
        name.Margin = new Thickness();
        var fields = new StackPanel { Orientation = Orientation.Horizontal };
        fields.Children.Add(Ui.Prompted(name, "Name"));
        fields.Children.Add(Ui.Prompted(from, "From"));
        AutomationProperties.SetName(name, "Name of the file");
        AutomationProperties.SetName(kinds, "Kinds of file");
        AutomationProperties.SetName(grid, "Files");
        // Polite lets screen readers announce the new count after each load without interrupting.
        AutomationProperties.SetLiveSetting(count, AutomationLiveSetting.Polite);
        AutomationProperties.SetName(from, "Sender of the file");
        filters.Children.Add(fields);

        var panel = new DockPanel();
        DockPanel.SetDock(filters, Dock.Top);
        panel.Children.Add(filters);
        var lower = new Grid();
        lower.Children.Add(grid);
        lower.Children.Add(empty);
        panel.Children.Add(lower);
        SetColumn(panel, 1);
        Children.Add(panel);

        grid.ItemsSource = rows;
        // Recycling containers, scrolling by whole rows, and a cache of one page before and two
        // pages after the viewport.
        VirtualizingPanel.SetIsVirtualizing(grid, true);
        VirtualizingPanel.SetVirtualizationMode(grid, VirtualizationMode.Recycling);
        VirtualizingPanel.SetScrollUnit(grid, ScrollUnit.Item);
        VirtualizingPanel.SetCacheLength(grid, new VirtualizationCacheLength(1, 2));
        VirtualizingPanel.SetCacheLengthUnit(grid, VirtualizationCacheLengthUnit.Page);
        ScrollViewer.SetCanContentScroll(grid, true);
        ScrollViewer.SetHorizontalScrollBarVisibility(grid, ScrollBarVisibility.Disabled);
        // A bare ContentPresenter template with focus disabled gives rows no selection chrome and
        // keeps them out of tab order.
        var plain = new Style(typeof(ListBoxItem));
        var presenter = new FrameworkElementFactory(typeof(ContentPresenter));
        plain.Setters.Add(new Setter(Control.TemplateProperty,
            new ControlTemplate(typeof(ListBoxItem)) { VisualTree = presenter }));
        plain.Setters.Add(new Setter(FocusableProperty, false));
        grid.ItemContainerStyle = plain;
        grid.ItemTemplate = new DataTemplate { VisualTree = new FrameworkElementFactory(typeof(TileRow)) };
        grid.SizeChanged += (_, e) => { if (e.WidthChanged) Arrange(); };
        grid.AddHandler(ScrollViewer.ScrollChangedEvent, new ScrollChangedEventHandler((_, e) =>
        {
            // ExtentHeight > 0 skips the empty list; otherwise the next page is loaded once the
            // viewport's bottom edge is within two tile heights of the end.
            if (e.ExtentHeight > 0 && e.VerticalOffset + e.ViewportHeight >= e.ExtentHeight - 2 * TileHeight)
                Load(false);
        }));

        name.TextChanged += (_, _) => { wait.Stop(); wait.Start(); };
        from.TextChanged += (_, _) => { wait.Stop(); wait.Start(); };
        wait.Tick += (_, _) => { wait.Stop(); Load(true); };
        // Loads the first time the tab becomes visible with nothing listed.
        IsVisibleChanged += (_, _) => { if (IsVisible && files.Count == 0) Load(true); };
    }

    /// <summary>
    /// The selected item's tag, or "" for All Files or when nothing is selected.
    /// </summary>
    private string Kind => (kinds.SelectedItem as ListBoxItem)?.Tag as string ?? "";

    private async void Load(bool reset)
    {
        // An append is skipped while a load is in flight or no cursor remains; a reset always
        // proceeds, and any older response is then discarded at the generation check.
        if (!reset && (loading || next is null)) return;
        var ask = ++asked;
        loading = true;
        // FirstOrDefault on the tuple array yields a default tuple whose label is null when no tag
        // matches, which falls back to "Files".
        heading.Text = Kinds.FirstOrDefault(k => k.tag == Kind).label ?? "Files";
        var request = new FilesPageRequest
        {
            Emails = w.MailAccounts(), Kind = Kind, Name = name.Text, From = from.Text,
            Limit = 200, After = reset ? null : next
        };
        var page = await w.Ask(v => WorkerApi.FilesPageAsync(v, request));
        if (ask != asked) return;
        loading = false;
        // The generation check runs before this null check, so a stale response is discarded even
        // when it failed.
        if (page is null) return;
        if (reset) { FileThumbs.Shared.Again(); files = page.Files; total = page.Total; }
        else files.AddRange(page.Files);
        next = page.Next;
        // For example, 1234 gives "1,234 files" in an English culture, 1 gives "1 file", and 0
        // clears the text.
        count.Text = total == 0 ? "" : $"{total:N0} file{(total == 1 ? "" : "s")}";
        // The wording depends on whether either text filter is filled in.
        empty.Text = name.Text.Length == 0 && from.Text.Length == 0
            ? "No files here yet. Files are listed as mail is indexed."
            : "No files match.";
        empty.Visibility = files.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
        Arrange(reset);
    }

    /// <summary>Lays the files out in rows that fill the width. An arrange
    /// that keeps the column count extends only the bottom row and appends,
    /// so scrolling keeps its place.</summary>
    private void Arrange(bool reset = false)
    {
        // Usable width is the list width minus its padding, a scrollbar's width and 4 more.
        var width = grid.ActualWidth - grid.Padding.Left - grid.Padding.Right
            - SystemParameters.VerticalScrollBarWidth - 4;
        // Before the first layout, ActualWidth is 0, so 640 is assumed.
        if (width <= 0) width = 640;
        // Fits as many minimum tiles as possible. At width 500: (500+14)/164 = 3.13, so 3 columns
        // of (500−28)/3 ≈ 157.3. At width 640: 3 columns, and 204 is capped to 190.
        var n = Math.Max(1, (int)((width + Spacing) / (TileMin + Spacing)));
        tileWidth = Math.Min(TileMax, (width - Spacing * (n - 1)) / n);
        // Appending is only possible while the column count and the tile width are unchanged and
        // the rows hold no more files than the list; otherwise every row is rebuilt.
        if (!reset && n == columns && rows.Count > 0 && rows[0].Width == tileWidth
            && rows.Sum(r => r.Files.Count) <= files.Count)
        {
            // Count of files already placed in rows.
            var start = rows.Sum(r => r.Files.Count);
            var last = rows[^1];
            // A partial last row is removed and rebuilt from its first file. For example, with 4
            // columns, rows of 4, 4 and 2, and 15 files: start becomes 8, then rows of 4 and 3 are
            // added.
            if (last.Files.Count < n && start < files.Count)
            {
                rows.RemoveAt(rows.Count - 1);
                start -= last.Files.Count;
            }
            for (var i = start; i < files.Count; i += n)
                rows.Add(new TileRowItem(this, files.Skip(i).Take(n).ToList(), tileWidth));
            return;
        }
        // The column count is recorded only on a full rebuild.
        columns = n;
        rows.Clear();
        for (var i = 0; i < files.Count; i += n)
            rows.Add(new TileRowItem(this, files.Skip(i).Take(n).ToList(), tileWidth));
    }

    /// <summary>A row scrolled into view: the thumbnails of the next two
    /// rows start loading in the background, and when about three rows are
    /// left, the next page is asked for.</summary>
    public void Shown(TileRowItem row)
    {
        // −1 when the row is no longer in the collection, such as after a rebuild.
        var i = rows.IndexOf(row);
        if (i < 0) return;
        var coming = rows.Skip(i + 1).Take(2).SelectMany(r => r.Files).ToList();
        FileThumbs.Shared.Ahead(coming);
        // With 10 rows, the rows at index 7, 8 and 9 trigger it; Load itself ignores the call
        // while loading or at the end.
        if (i >= rows.Count - 3) Load(false);
    }

    /// <summary>Asks the worker to write the attachment to disk and returns
    /// its path, or null.</summary>
    private async Task<string> PathOf(FileRow f)
    {
        var path = (await w.Ask(v => WorkerApi.AttachmentAsync(v, new AttachmentRequest
            { Email = f.Account, Id = f.Message, Index = f.Index })))?.Path;
        // A null response or an empty path both become null.
        return path is { Length: > 0 } ? path : null;
    }

    /// <summary>Opens the attachment.</summary>
    public async void Open(FileRow f)
    {
        var path = await PathOf(f);
        if (path != null) MainWindow.Open(path);
    }

    /// <summary>The system save dialog, bytes copied where the user put
    /// them.</summary>
    private async void SaveAs(FileRow f)
    {
        var path = await PathOf(f);
        if (path == null) return;
        // The filter is built from the name's extension: "report.pdf" gives "PDF|*.pdf|All
        // files|*.*", and a name with no extension gives an empty filter.
        var extension = Path.GetExtension(f.Name);
        var destination = Lantario.LantarioDialogs.SaveFile(w, "Save As", f.Name,
            extension.Length > 0
                ? extension.TrimStart('.').ToUpperInvariant() + "|*" + extension + "|All files|*.*"
                : "");
        if (destination is null) return;
        // Overwrites an existing file; only I/O and access errors are caught and reported through
        // w.Problem.
        try { File.Copy(path, destination, true); }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        { w.Problem("The file could not be saved. " + ex.Message); }
    }

    /// <summary>Open, Save As, the message it came with, the sender's mail.</summary>
    public ContextMenu Menu(FileRow f)
    {
        var menu = new ContextMenu();
        void Add(string text, Action go)
        {
            var item = new MenuItem { Header = text };
            item.Click += (_, _) => go();
            menu.Items.Add(item);
        }
        Add("Open", () => Open(f));
        Add("Save As…", () => SaveAs(f));
        menu.Items.Add(new Separator());
        Add("Show Message", () => w.OpenThread(f.Account, f.Thread, f.Subject));
        // The label prefers the sender's display name over the address, but ShowPerson always
        // receives the From address.
        Add("Show " + (f.Sender.Length > 0 ? f.Sender : f.From), () => w.ShowPerson(f.From));
        return menu;
    }
}
