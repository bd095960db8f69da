/*
 * Shows people found in mail who are not contacts yet, in a window with a header, a Done button
 * and a sidebar of parts. Picking a sidebar row calls Show, which builds that part's panel on
 * first use, keeps it in pages and puts it in body. The panels are given this window and the main
 * window, and read accounts through Emails, ContactAccounts and StartingIndex. The static helpers
 * turn found signature data into phrases and rows. FoundSection opens a new window of this kind at
 * the People or Updates part.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

/// <summary>The window that lists people found in mail who are not contacts yet. Its
/// sidebar holds People, Businesses, Updates, LinkedIn, Added by vellenor, Set Aside
/// and Settings; each part's page is built once, on first showing.</summary>
internal class PeopleInMailWindow : Window
{
    // The sidebar's parts: key, title and glyph.
    private static readonly (string Key, string Title, string Icon)[] Parts =
        [("people", "People", Glyph.People), ("businesses", "Businesses", "\uE80F"),
         ("updates", "Updates", Glyph.Sync), ("linkedin", "LinkedIn", "\uE71B"),
         ("added", "Added by vellenor", Glyph.Star),
         ("setaside", "Set aside", Glyph.Star), ("settings", "Settings", Glyph.Settings)];

    /// <summary>
    /// The main window that owns this one; mail accounts and ready contact stores are read from it,
    /// and every part's panel is handed it.
    /// </summary>
    private readonly MainWindow w;
    private readonly System.Windows.Controls.ListBox sidebar = new() { BorderThickness = new Thickness(0), Width = 190 };
    private readonly ContentControl body = new() { Margin = new Thickness(12, 0, 0, 0) };
    /// <summary>
    /// Built pages keyed by sidebar key, so going back to a part shows the same element with
    /// whatever state it had.
    /// </summary>
    private readonly Dictionary<string, UIElement> pages = [];
    /// <summary>The account whose inbox opened this window, if any.</summary>
    public readonly string OpenedFrom;

    /// <summary>
    /// part is the sidebar key to open first, and account becomes OpenedFrom; both default so
    /// callers can open the People part with no account.
    /// </summary>
    public PeopleInMailWindow(MainWindow w, string part = "people", string account = "")
    {
        this.w = w;
        OpenedFrom = account;
        Owner = w;
        Title = "People in Mail";
        Width = 980;
        Height = 640;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        new DialogUndo(this);

        var outer = new DockPanel { Margin = new Thickness(16) };
        var header = new StackPanel();
        header.Children.Add(new TextBlock { Text = "People in Mail", FontSize = Ui.TitleSize,
            FontWeight = FontWeights.SemiBold });
        header.Children.Add(Ui.Caption(
            "People you have exchanged mail with who are not in your contacts yet. Their "
            + "names, phone numbers, job titles and addresses come from their email "
            + "signatures. Tick the people you want and press Add to put them in your "
            + "contacts. Nothing leaves this computer."));
        header.Margin = new Thickness(0, 0, 0, 8);

        DockPanel.SetDock(header, Dock.Top);
        outer.Children.Add(header);

        var close = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
        // Done only closes the window; the pages do their own adding.
        close.Children.Add(Ui.Button("Done", Close));
        DockPanel.SetDock(close, Dock.Bottom);
        outer.Children.Add(close);

        var main = new DockPanel();
        foreach (var (key, title, icon) in Parts)
        {
            var row = new ListBoxItem { Content = Ui.Labelled(icon, title), Tag = key,
                Padding = new Thickness(6) };
            sidebar.Items.Add(row);
        }

        // The handler is attached before SelectedIndex is set at the end of the constructor, so
        // the first selection already shows a page; attached later, body would stay empty until
        // the user clicked.
        sidebar.SelectionChanged += (_, _) =>
        {
            if (sidebar.SelectedItem is ListBoxItem item && item.Tag is string key) Show(key);
        };
        DockPanel.SetDock(sidebar, Dock.Left);
        main.Children.Add(sidebar);
        main.Children.Add(body);
        outer.Children.Add(main);
        Content = outer;
        // FindIndex gives -1 for a key not in Parts and Math.Max turns that into 0, so an unknown
        // part opens People; "updates" gives index 2.
        sidebar.SelectedIndex = Math.Max(0, Array.FindIndex(Parts, p => p.Key == part));
    }

    /// <summary>The mail accounts.</summary>
    public List<string> Emails => w.MailAccounts();

    /// <summary>The contact stores that are ready.</summary>
    public List<string> ContactAccounts => w.Ready("contacts");

    /// <summary>
    /// Picks the contact store to preselect: the account that opened the window if it is a ready
    /// store, else the saved one. If neither is in the list, IndexOf gives -1 and the result is 0.
    /// With stores [a, b], OpenedFrom "c" and saved "b", it returns 1.
    /// </summary>
    public int StartingIndex(string saved)
    {
        var accounts = ContactAccounts;
        return Math.Max(0, accounts.IndexOf(accounts.Contains(OpenedFrom) ? OpenedFrom : saved));
    }

    private void Show(string key)
    {
        if (!pages.TryGetValue(key, out var page))
        {
            // The default arm catches "settings", so any key not named here opens the settings
            // panel.
            page = key switch
            {
                "people" => new FoundPeoplePanel(this, w),
                "businesses" => new FoundPeoplePanel(this, w, business: true),
                "updates" => new UpdatesPanel(this, w),
                "linkedin" => new LinkedInPanel(this, w),
                "added" => new AddedPanel(this, w),
                "setaside" => new SetAsidePanel(this, w),
                _ => new PeopleSettingsPanel(this, w),
            };
            // Cached before being shown, so the next selection of this key reuses it instead of
            // building a second panel.
            pages[key] = page;
        }
        body.Content = page;
    }

    /// <summary>Words in a comma-separated box, trimmed, with the empties dropped.</summary>
    public static string[] SplitLists(string text)
        => [.. text.Split(',').Select(t => t.Trim()).Where(t => t.Length > 0)];

    /// <summary>Why two addresses were joined, in words.</summary>
    public static string JoinWords(string why) => why switch
    {
        "signature" => "One signature carries both.",
        "reply-to" => "Mail from one asks for replies to the other.",
        "phone" => "Their signatures give one phone number.",
        "variant" => "They are two spellings of one address.",
        "name" => "They carry one name in one conversation.",
        "name-domain" => "They carry one name at one company.",
        "name-unique" => "Nobody else in your mail carries the name.",
        "local" => "They carry one name before the @, at two domains.",
        _ => "They were joined.",
    };

    /// <summary>The address book's name for one of its fields.</summary>
    public static string FieldName(string field) => field == "organization" ? "firm" : field == "url" ? "web address" : field;

    public static string UpdatesLine(IEnumerable<ContactUpdate> updates)
    {
        // Each kind of update is named once, in the order first met.
        var wanted = new List<string>();
        // The updates are enumerated once, so a lazy sequence is read only one time.
        foreach (var u in updates)
        {
            var word = u.Field switch
            {
                "phone" => "a new phone number",
                "email" => "another address",
                "url" => "a web address",
                "address" => "a postal address",
                "title" => "a new title",
                "organization" => "a new firm",
                "department" => "a department",
                "nickname" => "a nickname",
                "name" => "a fuller name",
                "birthday" => "a birthday",
                _ => "a note",
            };
            // Duplicates are dropped, so two phone updates still say "a new phone number" only
            // once.
            if (!wanted.Contains(word)) wanted.Add(word);
        }

        // One phrase stands alone; more are joined with commas and a final "and". Phone, title,
        // phone gives "a new phone number and a new title"; phone, url, birthday gives "a new
        // phone number, a web address and a birthday".
        var asks = wanted.Count == 1 ? wanted[0]
            : string.Join(", ", wanted.Take(wanted.Count - 1)) + " and " + wanted.Last();
        return $"Mail suggests {asks}.";
    }

    /// <summary>Whether a found person's signature carried a place or details to show.</summary>
    public static bool HasFound(FoundPerson f) => f != null
        && (f.Details.Phones.Count > 0 || f.Details.Addresses.Count > 0
            || f.Details.Urls.Count > 0 || f.Details.Title != null
            || f.Details.Organization != null || f.City.Length > 0);

    /// <summary>
    /// Builds the "From Their Mail" block for a person: a local time line when a city is known, one
    /// row per detail, then a button that opens this window at the right part.
    /// </summary>
    public static StackPanel FoundSection(MainWindow w, FoundPerson f, bool isContact)
    {
        var panel = new StackPanel();
        panel.Children.Add(Ui.Heading("From Their Mail"));
        if (f.City.Length > 0)
        {
            // WorkingHours is optional; without it the sentence simply ends after the city.
            panel.Children.Add(new TextBlock
            {
                Text = $"It is {f.LocalTime} in {f.City}"
                    + (f.WorkingHours.Length > 0 ? $", and they write between {f.WorkingHours}." : "."),
                Foreground = Ui.Secondary,
                TextWrapping = TextWrapping.Wrap,
            });
        }

        // Every row here shares an 80-wide label column so the values line up.
        void row(string label, FoundDetail x) => panel.Children.Add(DetailRow(label, x, 80));
        var d = f.Details;
        if (d.Title != null) row("title", d.Title);
        if (d.Organization != null) row("firm", d.Organization);
        // A phone or web detail uses its own type as the label when it has one, else a generic
        // word.
        foreach (var x in d.Phones) row(x.Type.Length > 0 ? x.Type : "phone", x);
        foreach (var x in d.Emails) row("email", x);
        foreach (var x in d.Urls) row(x.Type.Length > 0 ? x.Type : "web", x);
        foreach (var x in d.Addresses) row("address", x);

        // The account list is read when the section is built, not when the button is pressed.
        var mail = w.MailAccounts();
        // For an existing contact the button opens Updates; otherwise it opens People. The single
        // mail account is passed as OpenedFrom only when adding and only when exactly one mail
        // account exists, so StartingIndex can preselect it.
        var button = Ui.Button(isContact ? "Review Updates…" : "Add to Contacts…", () =>
        {
            new PeopleInMailWindow(w, isContact ? "updates" : "people",
                !isContact && mail.Count == 1 ? mail[0] : "").Show();
        });
        button.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
        button.Margin = new Thickness(0, 4, 0, 0);
        panel.Children.Add(button);
        return panel;
    }

    /// <summary>One detail as its own line: label, then a selectable value, then the
    /// signature it came from. A detail from the past is greyed and marked "past".</summary>
    public static DockPanel DetailRow(string label, FoundDetail x, double labelWidth)
    {
        var row = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
        // The label is lowercased and right-aligned in a fixed width, so labels of different
        // lengths end at the same edge.
        var name = new TextBlock { Text = label.ToLowerInvariant(), Foreground = Ui.Secondary,
            Width = labelWidth, TextAlignment = TextAlignment.Right, Margin = new Thickness(0, 0, 8, 0) };
        DockPanel.SetDock(name, Dock.Left);
        row.Children.Add(name);
        var value = new StackPanel();
        // A TextBox with the Selectable style is used instead of a TextBlock so the value can be
        // selected and copied.
        var box = new System.Windows.Controls.TextBox { Text = x.Value, Style = Ui.Selectable, TextWrapping = TextWrapping.Wrap };
        if (x.Past) box.Foreground = Ui.Secondary;
        // A WrapPanel lets the "past" mark sit beside the value, or drop below it when space runs
        // out.
        var line = new WrapPanel();
        line.Children.Add(box);
        if (x.Past) line.Children.Add(new TextBlock { Text = "past", Foreground = Ui.Secondary,
            FontSize = Ui.CaptionSize, Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
        value.Children.Add(line);
        // The source line sits under the value, so each detail shows which signature it came from.
        value.Children.Add(new TextBlock { Text = x.Source, Foreground = Ui.Secondary,
            FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap });
        row.Children.Add(value);
        return row;
    }
}
