/*
 * Shows a dialog for adding a mail account, or for re-entering the password of an existing one,
 * and hands the request to the main window's worker call. When the window loads it fetches the
 * presets and fills the service list with one item per preset plus a last catch-all item; the
 * Preset property maps the selection back onto that list. Chosen updates the server fields and
 * help text on each selection. Add builds the request from the current fields and closes the
 * window only when the worker reports no error.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Win32;
using Lantario;

namespace Vellenor;

// Mail accounts on a server. Adding one runs through the worker rather than anything here.
sealed class ImapWindow : Window
{
    readonly MainWindow w;
    readonly bool again;
    readonly ComboBox service;
    readonly TextBox email;
    readonly PasswordBox password;
    readonly CheckBox keepMail, keepContacts, keepCalendars;
    readonly StackPanel servers;
    readonly TextBox imapHost, imapPort, smtpHost, smtpPort, username;
    readonly TextBlock note, link, problem;
    readonly Button add;
    /// <summary>
    /// Empty until the Loaded handler fills it, so Preset is null before then.
    /// </summary>
    List<Preset> presets = [];

    /// <summary>
    /// The combo items follow the presets in the same order, with the catch-all item at index
    /// presets.Count. Both that index and -1 fall outside the list and give null, which means
    /// custom servers.
    /// </summary>
    Preset? Preset => service.SelectedIndex >= 0 && service.SelectedIndex < presets.Count
        ? presets[service.SelectedIndex]
        : null;

    public ImapWindow(MainWindow w, string address, string preset)
    {
        this.w = w;
        // A non-empty address means password re-entry: the address is locked and the kinds row is
        // hidden.
        again = address.Length > 0;
        Title = again ? "Enter Password" : "Add a Mail Account";
        Width = 460; SizeToContent = SizeToContent.Height; WindowStartupLocation = WindowStartupLocation.CenterOwner;

        service = new() { Margin = new(0, 2, 0, 6) };
        email = new() { Margin = new(0, 2, 0, 6) };
        password = new() { Margin = new(0, 2, 0, 6) };
        keepMail = new() { Content = "Mail", IsChecked = true };
        keepContacts = new() { Content = "Contacts", IsChecked = true };
        keepCalendars = new() { Content = "Calendars", IsChecked = true };
        servers = new() { Visibility = Visibility.Collapsed };
        imapHost = new(); imapPort = new() { Text = "993" };
        smtpHost = new(); smtpPort = new() { Text = "465" };
        username = new();
        note = new() { Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap, Margin = new(0, 6, 0, 0) };
        link = new() { Margin = new(0, 6, 0, 0) };
        problem = new() { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Margin = new(0, 6, 0, 0) };

        var body = new StackPanel { Margin = new(16) };
        email.Text = address;
        email.IsEnabled = !again;
        Field(body, "Email address", email);
        Field(body, "Password", password);
        if (!again)
        {
            var kinds = new StackPanel { Orientation = Orientation.Horizontal, Margin = new(0, 4, 0, 6) };
            kinds.Children.Add(new TextBlock { Text = "Keep:", Margin = new(0, 0, 8, 0) });
            foreach (var box in new[] { keepMail, keepContacts, keepCalendars })
            {
                box.Margin = new(0, 0, 12, 0);
                kinds.Children.Add(box);
            }
            body.Children.Add(kinds);
        }

        Field(servers, "Incoming (IMAP) server", imapHost);
        Field(servers, "Port", imapPort);
        Field(servers, "Outgoing (SMTP) server", smtpHost);
        Field(servers, "Port", smtpPort);
        Field(servers, "User name, if your provider gives one other than the email address", username);
        body.Children.Add(servers);
        body.Children.Add(note);
        body.Children.Add(link);
        body.Children.Add(problem);

        var buttons = new StackPanel
        {
            Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new(0, 12, 0, 0),
        };
        buttons.Children.Add(Ui.Button("Cancel", Close));
        add = Ui.Button(again ? "Save" : "Add Account", Add);
        add.IsDefault = true;
        buttons.Children.Add(add);
        body.Children.Add(buttons);

        Content = body;
        // Setting SelectedIndex in the Loaded handler raises this event, which is how Chosen first
        // runs.
        service.SelectionChanged += (_, _) => Chosen();
        Loaded += async (_, _) =>
        {
            // A null result becomes an empty list, which leaves only the catch-all item.
            presets = await w.Ask(v => WorkerApi.ImapPresetsAsync(v)) ?? [];
            foreach (var x in presets)
                service.Items.Add(new ComboBoxItem { Content = x.Name, Tag = x.Key });
            service.Items.Add(new ComboBoxItem { Content = "Any mail server (IMAP)", Tag = "other" });
            // An unknown or empty key gives -1 and selects the catch-all item. For example, with
            // three presets SelectedIndex becomes 3, Preset is null and the server fields show.
            var have = presets.FindIndex(x => x.Key == preset);
            service.SelectedIndex = have >= 0 ? have : presets.Count;
            if (!again) Title = have >= 0 ? $"Add Your {presets[have].Name} Account" : "Add an Account on a Mail Server";
        };
    }

    void Chosen()
    {
        var p = Preset;
        // The server fields are shown only for custom servers, because presets supply their own
        // settings.
        servers.Visibility = p is null ? Visibility.Visible : Visibility.Collapsed;

        var notes = new List<string>();
        if (p is { AppPassword: true })
            notes.Add($"{p.Name} does not let other apps use your usual password. Make an app password for vellenor, and enter it here. You need two-step verification turned on to make one.");
        if (p is { Note.Length: > 0 })
            notes.Add(p.Note);
        if (p is null)
            notes.Add("Your mail provider's help pages list its servers. vellenor uses IMAP for mail and SMTP to send it.");
        // Blank lines separate the notes; with none, the text is cleared.
        note.Text = string.Join("\n\n", notes);

        // Cleared on every change so that a link from the previous preset does not stay.
        link.Inlines.Clear();
        if (p is { PasswordUrl.Length: > 0 })
        {
            var url = p.PasswordUrl;
            var a = new Hyperlink(new Run(p.AppPassword ? "Make an app password" : $"Your {p.Name} security settings"));
            a.Click += (_, _) => MainWindow.Open(url);
            link.Inlines.Add(a);
        }
    }

    async void Add()
    {
        var p = Preset;
        Config? custom = null;
        if (p is null)
        {
            // Parsed once because the port also decides the security. 587 gives starttls, and any
            // other value, including the 465 fallback for blank text, gives tls. IMAP is always
            // tls.
            var smtp = Long(smtpPort, 465);
            custom = new()
            {
                Username = username.Text.Trim(),
                ImapHost = imapHost.Text.Trim(), ImapPort = Long(imapPort, 993), ImapSecurity = "tls",
                SmtpHost = smtpHost.Text.Trim(), SmtpPort = smtp, SmtpSecurity = smtp == 587 ? "starttls" : "tls",
            };
        }

        // Disabled while the request runs so it cannot be sent twice; it is enabled again whatever
        // the outcome.
        add.IsEnabled = false;
        problem.Text = "Checking with the mail server…";
        var request = new AddImapAccountRequest
        {
            Email = email.Text.Trim(), Password = password.Password, Preset = p?.Key ?? "",
            Parts = again ? null : new() { Mail = keepMail.IsChecked == true, Contacts = keepContacts.IsChecked == true, Calendars = keepCalendars.IsChecked == true },
            Servers = custom,
        };
        // On failure the window stays open and the error replaces the progress text.
        var (_, error) = await w.TryAsk(v => WorkerApi.AddImapAccountAsync(v, request));
        add.IsEnabled = true;
        if (error is null) Close();
        else problem.Text = error;
    }

    static void Field(Panel into, string name, Control box)
    {
        into.Children.Add(new TextBlock { Text = name });
        into.Children.Add(box);
    }

    /// <summary>
    /// Blank or non-numeric text gives the fallback; for example, "abc" in the IMAP port gives 993.
    /// </summary>
    static long Long(TextBox b, long fallback) => long.TryParse(b.Text.Trim(), out var v) ? v : fallback;
}
