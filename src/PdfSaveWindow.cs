/*
 * Builds a WPF form for saving the chosen accounts' emails as PDFs in a backup folder, then asks a
 * worker to count what those choices would save and finally to start the save. Every choice is
 * held in `sel` and in the `order` list of ticked folder keys. Each control's handler writes into
 * them and calls `Changed`, which turns the start button off and restarts a 300 ms timer whose
 * tick runs `Replan` to ask for a fresh count. `ShowChoices` writes `sel` back into every control
 * with `showing` set, so those writes don't loop back into `sel`. The counters `asked` and
 * `foldersAsked` let only the latest count or folder load show its reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Threading;
using Lantario;

namespace Vellenor;

/// <summary>
/// Saves emails as PDFs in a folder, with every attachment shown in the PDF itself or saved beside it.
/// </summary>
class PdfSaveWindow : Window
{
    /// <summary>
    /// Shown under Where only when the window changes an existing save.
    /// </summary>
    public const string ChangingWords = "Every choice can be changed. Another arrangement moves the PDFs saved already to their new places, and deletes those it no longer needs once the save has finished. A change to the attachments, the .eml or the paper saves the PDFs again, and another backup folder takes every PDF with it. The count below says what will be done.";

    /// <summary>
    /// Reduced in the constructor to "kept", "once", "change" or "either". It sets the title and
    /// decides whether `Daily` is forced and which notes show.
    /// </summary>
    private readonly string kind;
    private readonly MainWindow w;

    /// <summary>
    /// The working choices, replaced whole by `Load`. A new save starts with attachments saved
    /// beside each PDF, accounts together and 12.7 mm margins.
    /// </summary>
    private PDFSave sel = new() { Attachments = true, Together = true, Margin = 12.7 };
    /// <summary>
    /// The choices from the latest `LoadFolders`: custom folders keyed "name:" plus their name,
    /// then system mailboxes keyed by their own key.
    /// </summary>
    private List<FolderChoice> folders = [];
    /// <summary>
    /// Ticked folder keys. Their position decides which folder takes an email saved once, and
    /// `Request` also sends them as the folders to take from unless every folder is chosen.
    /// </summary>
    private List<string> order = [];
    private readonly List<string> accounts;
    /// <summary>
    /// The latest count, or null when none has arrived for the shown choices.
    /// </summary>
    private PDFPlan? plan;
    /// <summary>
    /// `planning` is true while a count is awaited. `showing` is true while `ShowChoices` fills the
    /// controls, so that handlers return early.
    /// </summary>
    private bool planning, showing;

    private readonly StackPanel accountsBox = new(), foldersBox = new(), orderBox = new();
    private readonly CheckBox everyAccount = new() { Content = "Every account", Margin = new(0, 2, 0, 2) };
    private readonly CheckBox everyFolder = new() { Content = "Every folder", Margin = new(0, 2, 0, 2) };
    private readonly ComboBox once = new() { HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 300 };
    private readonly ListBox orderList = new() { MaxHeight = 160, HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 300 };
    private readonly CheckBox limitDates = new() { Content = "Only emails between two dates", Margin = new(0, 2, 0, 2) };
    private readonly DatePicker fromDate = Ui.DayPicker(DateTime.Today.AddYears(-1), "From"), toDate = Ui.DayPicker(DateTime.Today, "To");
    private readonly StackPanel datesRow = new() { Orientation = Orientation.Horizontal, Margin = new(20, 4, 0, 4) };
    private readonly ComboBox group = new() { HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 300 };
    private readonly RadioButton together = new() { Content = "Together, so that every account's Receipts is one Receipts folder", GroupName = "together", Margin = new(0, 2, 0, 2) };
    private readonly RadioButton apart = new() { Content = "Apart, each account's folders under its address", GroupName = "together", Margin = new(0, 2, 0, 2) };
    private readonly StackPanel togetherBox = new();
    private readonly CheckBox bySender = new() { Content = "A folder for each sender within each period", Margin = new(0, 8, 0, 0) };
    private readonly TextBlock bySenderNote = Note("");
    private readonly StackPanel bySenderBox = new();
    /// <summary>
    /// Assigned in `Form`. `ShowAccounts` still checks it for null.
    /// </summary>
    private TextBlock everyNote = null!;
    private readonly ComboBox perConversation = new() { HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 300 };
    private readonly CheckBox attachments = new() { Content = "Also save every attachment beside each PDF", Margin = new(0, 4, 0, 2) };
    private readonly CheckBox embed = new() { Content = "Show attachments in each PDF", Margin = new(0, 4, 0, 0) };
    private readonly CheckBox keepEml = new() { Content = "Also keep the original .eml file", Margin = new(0, 2, 0, 0) };
    private readonly ComboBox paper = new() { HorizontalAlignment = HorizontalAlignment.Left, MinWidth = 220 };
    private readonly TextBox margin = new() { Width = 60, TextAlignment = TextAlignment.Right };
    private readonly TextBlock dir = new() { TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center, MaxWidth = 380 };
    private readonly TextBlock loadedNote = new() { Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
    private readonly CheckBox daily = new() { Content = "Keep it up to date", Margin = new(0, 6, 0, 0) };
    private readonly TextBlock dailyNote = Note("");
    private readonly TextBlock planText = new() { TextWrapping = TextWrapping.Wrap };
    private readonly TextBlock roomText = new() { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
    private readonly TextBlock startError = new() { Foreground = Ui.Critical, TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center, MaxWidth = 340 };
    private readonly System.Windows.Controls.Button start;
    /// <summary>
    /// Debounces recounts, because `Changed` restarts it on every edit. The count therefore runs
    /// 300 ms after the last change.
    /// </summary>
    private readonly DispatcherTimer replan = new() { Interval = TimeSpan.FromMilliseconds(300) };
    /// <summary>
    /// Generation numbers. A reply is only used if its number is still the latest when it arrives.
    /// </summary>
    private int asked, foldersAsked;
    /// <summary>
    /// The folder a change started from. `ChooseFolder` compares a newly picked folder against it.
    /// </summary>
    private string changingFrom = "";

    /// <summary>
    /// Any kind other than the three known ones gets the general title.
    /// </summary>
    public static string TitleFor(string kind) => kind switch
    {
        "kept" => "Continuously Save Emails as PDFs",
        "once" => "Save Emails as PDFs Once",
        "change" => "Change Emails Saved as PDFs",
        _ => "Save Emails as PDFs",
    };

    private bool Changing => kind == "change";

    /// <summary>
    /// Sets up the window in order: choices, header, buttons, then the form. `start` has to exist
    /// before `Form` wires handlers that call `Changed`.
    /// </summary>
    public PdfSaveWindow(MainWindow w, string from, string kind = "either", string dir = "")
    {
        this.w = w;
        // Unknown kinds fall back to "either", so later checks only meet the four values.
        this.kind = kind is "kept" or "once" or "change" ? kind : "either";
        // For a change, `dir` is the folder already saved into, and it stays as `changingFrom`.
        if (Changing) sel.Dir = changingFrom = dir;
        Owner = w;
        Title = TitleFor(this.kind);
        Width = 620; Height = 720;
        MinHeight = 420;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        accounts = w.Ready("mail");
        // Preselects the given account only when it is one of several ready accounts. For example,
        // `from` "a" with ready accounts [a, b] chooses only a. With one account, `Accounts` stays
        // empty, which `ChosenAccounts` reads as every account.
        if (from.Length > 0 && accounts.Count > 1 && accounts.Contains(from)) sel.Accounts = [from];

        DockPanel shell = new();
        StackPanel header = new()
        {
            Margin = new(20, 16, 20, 8),
            Children =
            {
                new TextBlock() { Text = Title, FontSize = Ui.TitleSize, FontWeight = FontWeights.SemiBold },
                new TextBlock()
                {
                    Text = "Each email is saved as a PDF in the backup folder, with its attachments shown in it or saved beside it.",
                    Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap,
                },
            },
        };
        // Without WebView2, `Request` also sets `Plain`, and this warning says what that costs.
        if (!LantarioWeb.HasWebView)
            header.Children.Add(new TextBlock()
            {
                Text = "Microsoft Edge WebView2 is not installed, so these PDFs will have each email's text alone, without its formatting or pictures. Keeping the original .eml file as well keeps the whole message.",
                Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Margin = new(0, 6, 0, 0),
            });
        DockPanel.SetDock(header, Dock.Top);
        shell.Children.Add(header);

        DockPanel foot = new() { Margin = new(16) };
        StackPanel buttons = new() { Orientation = Orientation.Horizontal };
        System.Windows.Controls.Button cancel = Ui.Button("Cancel", Close);
        cancel.IsCancel = true;
        // Enter triggers `Start` and Esc closes, through `IsDefault` and `IsCancel`.
        start = Ui.Button(Changing ? "Save Changes" : "Save as PDFs", Start); start.IsDefault = true;
        buttons.Children.Add(cancel); buttons.Children.Add(start);
        DockPanel.SetDock(buttons, Dock.Right);
        foot.Children.Add(buttons);
        foot.Children.Add(startError);
        DockPanel.SetDock(foot, Dock.Bottom);
        shell.Children.Add(foot);
        // `Form` builds every section and attaches its handlers, but fills no control; that waits
        // for `ShowChoices` in `Loaded`.
        shell.Children.Add(new ScrollViewer() { Content = Form(), VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Padding = new(20, 0, 20, 0) });
        Content = shell;

        // The tick stops the timer first, so one burst of changes gives a single count.
        replan.Tick += async (_, _) => { replan.Stop(); await Replan(); };
        // Runs after the window shows. `ShowChoices` ends with `Changed`, which starts the first
        // count, and `LoadFolders` then fills the folder boxes.
        Loaded += async (_, _) =>
        {
            // A change starts from the choices the folder was saved with.
            if (Changing && await w.Ask(v => WorkerApi.PdfSaveInAsync(v, new() { Path = sel.Dir })) is { Dir.Length: > 0 } before)
                Load(before, sel.Dir);
            ShowChoices();
            await LoadFolders();
        };
    }

    /// <summary>
    /// A titled box, with every part on its own row.
    /// </summary>
    private static UIElement Section(string title, params UIElement[] parts)
    {
        // The title sits outside the card, and the parts stack inside it in the order given.
        StackPanel outer = new() { Margin = new(0, 6, 0, 6) };
        outer.Children.Add(new TextBlock() { Text = title, FontWeight = FontWeights.SemiBold, Margin = new(0, 6, 0, 4) });
        Border box = new()
        {
            Background = Ui.Card,
            BorderBrush = Ui.CardStroke,
            BorderThickness = new(1),
            CornerRadius = new(Ui.CardRadius),
            Padding = new(12, 8, 12, 8),
        };
        StackPanel rows = new();
        foreach (UIElement part in parts) rows.Children.Add(part);
        box.Child = rows;
        outer.Children.Add(box);
        return outer;
    }

    /// <summary>
    /// A small secondary-coloured wrapped caption used for every explanatory note.
    /// </summary>
    private static TextBlock Note(string text) => new()
    {
        Text = text,
        Foreground = Ui.Secondary,
        FontSize = Ui.CaptionSize,
        TextWrapping = TextWrapping.Wrap,
        Margin = new(0, 4, 0, 0),
    };

    /// <summary>
    /// Lays out Accounts, Folders, An Email in Several Folders, Dates, Arrangement, Each PDF, Where
    /// and What Will Be Saved, top to bottom. Each handler updates `sel` or a visibility and then
    /// calls `Changed`.
    /// </summary>
    private UIElement Form()
    {
        StackPanel all = new();

        // What goes in: the accounts, then the folders in each of them.
        if (accounts.Count > 1) accountsBox.Children.Add(everyAccount);
        everyAccount.Click += (_, _) =>
        {
            // Ticked, an empty list stands for every account. Unticked, every account is listed by
            // name, so each one shows ticked and can be unticked.
            sel.Accounts = everyAccount.IsChecked == true ? [] : [.. accounts];
            AccountsChanged();
        };
        all.Children.Add(Section("Accounts", accountsBox));
        // `ShowFolders` hides the per-folder boxes while every folder is chosen.
        everyFolder.Click += (_, _) => { sel.EveryFolder = everyFolder.IsChecked == true; ShowFolders(); Changed(); };
        everyNote = Note("A folder here is every account's folder of that name. Inbox, Sent and the rest are each account's own, whatever its service calls them.");
        all.Children.Add(Section("Folders", everyFolder, foldersBox, everyNote));

        // An email in more than one of them: once, or in each of them.
        foreach ((bool saveOnce, string text) in new (bool, string)[]
        {
            (false, "Is saved in each of them"),
            (true, "Is saved once, in the first of them"),
        }) once.Items.Add(new ComboBoxItem() { Content = text, Tag = saveOnce });
        // Calls `ShowOrder` because the order list only appears when an email is saved once.
        once.SelectionChanged += (_, _) => { if (showing) return; sel.Once = Ui.Chosen(once, false); ShowOrder(); Changed(); };
        StackPanel inSeveral = new();
        inSeveral.Children.Add(new TextBlock() { Text = "An email in several of these folders", Margin = new(0, 0, 0, 4) });
        inSeveral.Children.Add(once);
        inSeveral.Children.Add(orderBox);
        inSeveral.Children.Add(Note("Either way, the details at the top of each PDF list every folder that the email is in."));
        all.Children.Add(Section("An Email in Several Folders", inSeveral));

        // Which arrivals.
        limitDates.Click += (_, _) => { datesRow.Visibility = limitDates.IsChecked == true ? Visibility.Visible : Visibility.Collapsed; Changed(); };
        datesRow.Children.Add(new TextBlock() { Text = "From ", VerticalAlignment = VerticalAlignment.Center });
        datesRow.Children.Add(fromDate);
        datesRow.Children.Add(new TextBlock() { Text = "  to ", VerticalAlignment = VerticalAlignment.Center });
        datesRow.Children.Add(toDate);
        datesRow.Visibility = Visibility.Collapsed;
        fromDate.SelectedDateChanged += (_, _) => Changed();
        toDate.SelectedDateChanged += (_, _) => Changed();
        all.Children.Add(Section("Dates", limitDates, datesRow));

        // The tag is what `sel.Group` holds. An empty tag means no grouping by period.
        foreach ((string key, string text) in new (string, string)[]
        {
            ("", "Nothing"), ("year", "Calendar year"),
            ("financial", "Financial year, from " + FinancialStartText()),
            ("quarter", "Quarter"), ("month", "Month"),
        }) group.Items.Add(new ComboBoxItem() { Content = text, Tag = key });
        // Guarded by `showing` because `ShowChoices` sets `SelectedItem`, which raises
        // `SelectionChanged`.
        group.SelectionChanged += (_, _) => { if (!showing) { sel.Group = Ui.Chosen(group, ""); ShowSender(); Changed(); } };
        // `Checked` is raised by setting `IsChecked` in code too, so the guard stops `ShowChoices`
        // writing back. Each radio only reports becoming checked.
        together.Checked += (_, _) => { if (!showing) { sel.Together = true; ShowSender(); Changed(); } };
        apart.Checked += (_, _) => { if (!showing) { sel.Together = false; ShowSender(); Changed(); } };
        // `Click` comes only from the user, so this handler needs no `showing` check.
        bySender.Click += (_, _) => { sel.BySender = bySender.IsChecked == true; Changed(); };

        bySenderBox.Children.Add(bySender);
        bySenderBox.Children.Add(bySenderNote);
        togetherBox.Children.Add(new TextBlock() { Text = "Accounts", Margin = new(0, 8, 0, 2) });
        togetherBox.Children.Add(together);
        togetherBox.Children.Add(apart);
        StackPanel inFolders = new();
        inFolders.Children.Add(new TextBlock() { Text = "Group into folders by", Margin = new(0, 0, 0, 4) });
        inFolders.Children.Add(group);
        inFolders.Children.Add(bySenderBox);
        inFolders.Children.Add(togetherBox);
        all.Children.Add(Section("Arrangement", inFolders));

        // The PDF's own extent.
        foreach ((bool per, string text) in new (bool, string)[]
        {
            (false, "Each email as one PDF"),
            (true, "Each conversation as one PDF"),
        }) perConversation.Items.Add(new ComboBoxItem() { Content = text, Tag = per });
        perConversation.SelectionChanged += (_, _) => { if (!showing) { sel.PerConversation = Ui.Chosen(perConversation, false); Changed(); } };
        attachments.Click += (_, _) => { sel.Attachments = attachments.IsChecked == true; Changed(); };
        embed.Click += (_, _) => { sel.Embed = embed.IsChecked == true; Changed(); };
        keepEml.Click += (_, _) => { sel.KeepEml = keepEml.IsChecked == true; Changed(); };

        // An empty tag means the computer's own paper size.
        foreach ((string key, string text) in new (string, string)[] { ("", $"{PdfSaveDriver.SystemPaper}, as this computer prints"), ("a4", "A4"), ("letter", "US Letter") })
            paper.Items.Add(new ComboBoxItem() { Content = text, Tag = key });
        paper.SelectionChanged += (_, _) => { if (!showing) { sel.Paper = Ui.Chosen(paper, ""); Changed(); } };
        // Text outside 0 to 50 or not a number in the current culture keeps the last valid margin
        // but still recounts. For example, "60" leaves 12.7 in `sel`.
        margin.TextChanged += (_, _) =>
        {
            if (showing) return;
            if (double.TryParse(margin.Text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out double mm) && mm is >= 0 and <= 50)
                sel.Margin = mm;
            Changed();
        };
        // Gives screen readers a name, since the box sits between plain text blocks with no label
        // tied to it.
        AutomationProperties.SetName(margin, "Margins in millimetres");

        StackPanel papers = new() { Orientation = Orientation.Horizontal, Margin = new(0, 8, 0, 0) };
        papers.Children.Add(new TextBlock() { Text = "Paper  ", VerticalAlignment = VerticalAlignment.Center });
        papers.Children.Add(paper);
        StackPanel margins = new() { Orientation = Orientation.Horizontal, Margin = new(0, 6, 0, 0) };
        margins.Children.Add(new TextBlock() { Text = "Margins  ", VerticalAlignment = VerticalAlignment.Center });
        margins.Children.Add(margin);
        margins.Children.Add(new TextBlock() { Text = "  mm on every side", VerticalAlignment = VerticalAlignment.Center });

        StackPanel savedAs = new();
        savedAs.Children.Add(new TextBlock() { Text = "Save", Margin = new(0, 0, 0, 4) });
        savedAs.Children.Add(perConversation);
        all.Children.Add(Section("Each PDF",
            savedAs, embed,
            Note("An attached PDF adds its pages, and an image a page of its own. Any other attachment is saved beside the PDF, in a folder of the same name."),
            attachments, keepEml,
            Note("The exact message, for anyone who needs it as evidence."),
            papers, margins));

        // Where, and whether what is already there is kept.
        DockPanel pick = new();
        System.Windows.Controls.Button choose = Ui.Button("Choose…", ChooseFolder);
        DockPanel.SetDock(choose, Dock.Right);
        pick.Children.Add(choose);
        pick.Children.Add(new TextBlock() { Text = "Backup folder  ", VerticalAlignment = VerticalAlignment.Center });
        pick.Children.Add(dir);
        daily.Click += (_, _) =>
        {
            // Keeping up to date also turns on saving new arrivals. `ShowChoices` restates the
            // same link.
            sel.Daily = daily.IsChecked == true;
            sel.Arrivals = sel.Daily;
            ShowDaily();
            Changed();
        };
        TextBlock changingNote = Note(ChangingWords);
        // Only a change explains how altered choices treat the PDFs already saved.
        changingNote.Visibility = Changing ? Visibility.Visible : Visibility.Collapsed;
        all.Children.Add(Section("Where", pick, loadedNote, changingNote, daily, dailyNote));

        // What will be done, as it is made.
        all.Children.Add(Section("What Will Be Saved", planText, roomText));

        return all;
    }

    /// <summary>
    /// Shows the current choices in every control.
    /// </summary>
    private void ShowChoices()
    {
        // Sets `showing` so the `Checked`, `SelectionChanged` and `TextChanged` handlers leave
        // `sel` alone while controls are filled from it.
        showing = true;
        ShowAccounts();
        everyFolder.IsChecked = sel.EveryFolder;
        once.SelectedIndex = sel.Once ? 1 : 0;
        // A `Group` matching no tag shows the first item, Nothing, without changing `sel`.
        group.SelectedItem = group.Items.Cast<ComboBoxItem>().FirstOrDefault(i => (string)i.Tag == sel.Group) ?? group.Items[0];
        together.IsChecked = sel.Together;
        apart.IsChecked = !sel.Together;
        perConversation.SelectedIndex = sel.PerConversation ? 1 : 0;
        attachments.IsChecked = sel.Attachments;
        embed.IsChecked = sel.Embed;
        keepEml.IsChecked = sel.KeepEml;
        // As with `Group`, an unknown `Paper` shows the first item, the computer's own paper.
        paper.SelectedItem = paper.Items.Cast<ComboBoxItem>().FirstOrDefault(i => (string)i.Tag == sel.Paper) ?? paper.Items[0];
        // "0.#" shows at most one decimal, so 12.7 shows as "12.7" and 10 as "10".
        margin.Text = sel.Margin.ToString("0.#", System.Globalization.CultureInfo.CurrentCulture);
        dir.Text = sel.Dir.Length == 0 ? "None chosen" : sel.Dir;
        dir.Foreground = sel.Dir.Length == 0 ? Ui.Secondary : Ui.Primary;
        dir.ToolTip = sel.Dir.Length == 0 ? null : sel.Dir;
        bySender.IsChecked = sel.BySender;
        // Runs before `daily` is ticked, so the kept, change and once kinds show their forced
        // value, not the stored one.
        FixKind();
        daily.IsChecked = sel.Daily;
        sel.Arrivals = sel.Daily;
        ShowDaily();
        ShowSender();
        ShowFolders();
        // `showing` is cleared first because `Changed` returns early while it is set.
        showing = false;
        Changed();
    }

    private void ShowDaily()
    {
        // The kept and change kinds show each sentence on its own line. The either kind runs them
        // together under its tick box.
        dailyNote.Text = kind is "kept" or "change" ? string.Join("\n", KeepingWords) : string.Join(" ", KeepingWords);
        // Only the kind that may go either way offers the choice.
        daily.Visibility = kind == "either" ? Visibility.Visible : Visibility.Collapsed;
        // A one-off save doesn't keep anything up to date, so it shows no note.
        dailyNote.Visibility = kind == "once" ? Visibility.Collapsed : Visibility.Visible;
    }

    private void FixKind()
    {
        // Only the either kind leaves `Daily` to the user. The kept and change kinds force it on,
        // and once forces it off.
        if (kind == "either") return;
        sel.Daily = kind is "kept" or "change";
    }

    /// <summary>
    /// Shows an example of the folders an email is put into.
    /// </summary>
    private void ShowSender()
    {
        bySender.Content = sel.Group.Length == 0 ? "A folder for each sender" : "A folder for each sender within each period";
        // Builds a sample period folder for the chosen grouping. Any key not listed, which here is
        // "year", gives the calendar-year form.
        string period = sel.Group switch { "" => "", "financial" => "2025-26\\", "quarter" => "2025 Q3\\", "month" => "2025-08\\", _ => "2025\\" };
        // The account prefix appears only when accounts are kept apart and two or more are chosen.
        // The sample then begins with the first chosen account's folder.
        string account = sel.Together || ChosenAccounts.Count < 2 ? "" : ChosenAccounts[0] + "\\";
        bySenderNote.Text = $"Each email goes into a folder named for its sender's address, as in {account}Receipts\\{period}billing@energyco.com.";
    }

    /// <summary>
    /// An empty `Accounts` means every ready account.
    /// </summary>
    private List<string> ChosenAccounts => sel.Accounts.Count == 0 ? accounts : sel.Accounts;

    /// <summary>
    /// Rebuilds the per-account boxes from the choices. With several accounts and every one chosen,
    /// only the Every account box remains.
    /// </summary>
    private void ShowAccounts()
    {
        everyAccount.IsChecked = sel.Accounts.Count == 0;
        // Removes everything after the Every account box, which is only present when there is more
        // than one account.
        while (accountsBox.Children.Count > (accounts.Count > 1 ? 1 : 0))
            accountsBox.Children.RemoveAt(accountsBox.Children.Count - 1);
        if (sel.Accounts.Count == 0 && accounts.Count > 1) return;
        foreach (string a in accounts)
        {
            CheckBox box = new()
            {
                Content = a,
                IsChecked = ChosenAccounts.Contains(a),
                IsEnabled = accounts.Count > 1,
                Margin = new(20, 2, 0, 2),
            };
            box.Click += (_, _) =>
            {
                // Works on a copy, so the shared `accounts` list is never altered when `Accounts`
                // was empty.
                List<string> keep = ChosenAccounts.ToList();
                if (box.IsChecked == true) { if (!keep.Contains(a)) keep.Add(a); }
                else keep.Remove(a);
                // Unticking the last chosen account keeps it, because an empty list would mean
                // every account. The rebuild then shows it ticked again.
                sel.Accounts = keep.Count > 0 ? keep : [a];
                AccountsChanged();
            };
            accountsBox.Children.Add(box);
        }
        // Together or apart only matters with two or more accounts, and the note on shared folder
        // names goes with it.
        togetherBox.Visibility = ChosenAccounts.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        if (everyNote is not null)
            everyNote.Visibility = togetherBox.Visibility;
    }

    /// <summary>
    /// Shows the chosen accounts again and loads their folders.
    /// </summary>
    private async void AccountsChanged()
    {
        ShowAccounts();
        ShowSender();
        togetherBox.Visibility = ChosenAccounts.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        // Folders differ by account, so the list is fetched again for the new choice.
        await LoadFolders();
    }

    /// <summary>
    /// The folders the emails can be taken from: the custom folders of the chosen accounts,
    /// then their system folders.
    /// </summary>
    private async Task LoadFolders()
    {
        // Only the latest load may show its folders: an earlier one is for accounts since changed.
        int mine = ++foldersAsked;
        // A null reply, or one overtaken by a later load, leaves the folder list as it was.
        Sidebar? sidebar = await w.Ask(v => WorkerApi.MailboxesAsync(v, new() { Emails = ChosenAccounts }));
        if (sidebar is null || mine != foldersAsked) return;
        List<FolderChoice> every = [];
        // Walks the folder tree depth first, parents before children. Only nodes with a mailbox
        // become choices, and the key is the name alone, so folders of the same name in different
        // accounts share one choice.
        void Custom(IEnumerable<Folder> fs)
        {
            foreach (Folder f in fs)
            {
                if (f is { Mailbox: { } m }) every.Add(new("name:" + m.Name, m.Name, false));
                Custom(f.Children);
            }
        }
        Custom(sidebar.Folders);
        // Starred, important and deleted mailboxes are never offered.
        foreach (Mailbox m in sidebar.Mailboxes.Where(m => m.Kind is not ("starred" or "important" or "deleted")))
            every.Add(new(m.Key, m.Name, true));
        folders = every;
        // A folder ticked before and held by none of the accounts any more is dropped. With
        // nothing ticked, the Inbox is.
        HashSet<string> kept = every.Select(f => f.Key).ToHashSet();
        order = order.Where(kept.Contains).ToList();
        // Only the Inbox's own key "inbox" is looked for, so a sidebar without it leaves nothing
        // ticked.
        if (order.Count == 0 && kept.Contains("inbox")) order = ["inbox"];
        ShowFolders();
        Changed();
    }

    /// <summary>
    /// The folders that can be taken from, each with its tick box.
    /// </summary>
    private void ShowFolders()
    {
        // With every folder chosen, no boxes are shown; `ShowOrder` still runs so the order list
        // is cleared.
        foldersBox.Children.Clear();
        if (sel.EveryFolder) { ShowOrder(); return; }
        foreach (FolderChoice f in folders)
        {
            string key = f.Key;
            CheckBox box = new()
            {
                Content = f.Name,
                IsChecked = order.Contains(key),
                Margin = new(20, 1, 0, 1),
            };
            box.Click += (_, _) =>
            {
                // Ticking re-sorts the whole list by `DefaultOrder`, so any order set with Move Up
                // and Move Down is lost. Unticking keeps the others where they were.
                if (box.IsChecked == true) { order.Add(key); order = DefaultOrder(order); }
                else order.Remove(key);
                ShowOrder(); Changed();
            };
            foldersBox.Children.Add(box);
        }
        ShowOrder();
    }

    /// <summary>
    /// The chosen folders in their list order, which decides where an email in several of them is put.
    /// </summary>
    private void ShowOrder()
    {
        orderBox.Children.Clear();
        // The list only matters when an email is saved once, in a folder the user chose, and there
        // are two or more of them.
        if (!sel.Once || sel.EveryFolder || order.Count < 2) return;
        orderBox.Children.Add(Note("The first folder is the highest in this list. Use Move Up and Move Down to change the order."));
        orderList.Items.Clear();
        foreach (string key in order)
            orderList.Items.Add(new ListBoxItem()
            {
                Content = folders.FirstOrDefault(f => f.Key == key)?.Name ?? key,
                Tag = key,
            });
        StackPanel row = new() { Orientation = Orientation.Horizontal, Margin = new(0, 4, 0, 0) };
        // The same `ListBox` is moved into each new row, so it has to leave its old panel first;
        // WPF lets an element have only one parent panel.
        if (orderList.Parent is Panel old) old.Children.Remove(orderList);
        row.Children.Add(orderList);
        StackPanel buttons = new() { Margin = new(6, 0, 0, 0) };
        buttons.Children.Add(Ui.Button("Move Up", () => Move(-1)));
        buttons.Children.Add(Ui.Button("Move Down", () => Move(1)));
        row.Children.Add(buttons);
        orderBox.Children.Add(row);
    }

    /// <summary>
    /// The given folders in list order: the custom folders first, then the system folders.
    /// </summary>
    private List<string> DefaultOrder(List<string> keys) =>
        folders.Where(f => !f.System && keys.Contains(f.Key)).Select(f => f.Key)
            .Concat(folders.Where(f => f.System && keys.Contains(f.Key)).Select(f => f.Key)).ToList();

    /// <summary>
    /// The financial year's opening day, as it is written.
    /// </summary>
    private string FinancialStartText()
    {
        // Clamps a stored month and day into a real date in 2001, a year with no 29 February. For
        // example, month 2 day 30 shows as "28 February".
        MonthDay start = w.Status.FinancialStart;
        int month = (int)Math.Clamp(start.Month, 1, 12);
        int day = (int)Math.Clamp(start.Day, 1, DateTime.DaysInMonth(2001, month));
        return new DateTime(2001, month, day).ToString("d MMMM", System.Globalization.CultureInfo.CurrentCulture);
    }

    /// <summary>
    /// The choices as they are sent to the worker.
    /// </summary>
    private PDFSave Request()
    {
        // Starts from `sel` through `Format.Recast`, then sets the fields the controls hold
        // outside `sel`.
        PDFSave r = Format.Recast<PDFSave>(sel);
        // An empty folder list goes with `EveryFolder`. The order is sent either way.
        r.Folders = sel.EveryFolder ? [] : order.ToList();
        r.Order = order.ToList();
        if (limitDates.IsChecked == true)
        {
            // Dates go as yyyy-MM-dd in the invariant culture, which is also what `Day` reads
            // back. An empty picker sends an empty bound.
            r.From = fromDate.SelectedDate?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) ?? "";
            r.To = toDate.SelectedDate?.ToString("yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture) ?? "";
        }
        else r.From = r.To = "";
        // A new save takes the current financial start. A change keeps the start stored with its
        // earlier save, unless that has none (month 0).
        if (r.Group == "financial" && (!Changing || r.FinancialStart.Month == 0))
            r.FinancialStart = w.Status.FinancialStart;
        r.Plain = !LantarioWeb.HasWebView;
        return r;
    }

    private async void ChooseFolder()
    {
        // A null path means the dialog was cancelled.
        string? path = LantarioDialogs.ChooseFolder(this, "Choose the backup folder for the PDFs");
        if (path is null) return;
        if (Changing)
        {
            // Picking another folder during a change moves the save there from `changingFrom`.
            // Picking the same folder clears the move. The other choices are kept.
            sel.ChangeFrom = PdfKeptBox.Same(path, changingFrom) ? "" : changingFrom;
            sel.Dir = path;
            ShowChoices();
            return;
        }
        sel.Dir = path;
        loadedNote.Visibility = Visibility.Collapsed;
        // For a new save, asks whether the chosen folder was saved into before. If it was, that
        // save's choices and its accounts' folders replace the shown ones.
        PDFSave? before = await w.Ask(v => WorkerApi.PdfSaveInAsync(v, new() { Path = path }));
        if (before is { Dir.Length: > 0 })
        {
            Load(before, path);
            loadedNote.Text = "Emails were saved into this folder before. Its choices are shown, and only what is new will be saved.";
            loadedNote.Visibility = Visibility.Visible;
            await LoadFolders();
        }
        // Runs whether or not an earlier save was found, so the folder name and a recount appear
        // either way.
        ShowChoices();
    }

    /// <summary>
    /// Takes the choices a folder was saved with before.
    /// </summary>
    private void Load(PDFSave before, string path)
    {
        // Replaces `sel` whole. The dates and folder order are held outside it, so they are set
        // here.
        sel = before;
        sel.Dir = path;
        // Falls back to `Folders` when no order was stored.
        order = before.Order.Count == 0 ? before.Folders.ToList() : before.Order.ToList();
        // Either stored bound alone ticks the date limit.
        limitDates.IsChecked = before.From.Length > 0 || before.To.Length > 0;
        datesRow.Visibility = limitDates.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        // A bound that doesn't parse leaves its picker on the day it already showed.
        if (Day(before.From) is { } a) fromDate.SelectedDate = a;
        if (Day(before.To) is { } b) toDate.SelectedDate = b;
    }

    /// <summary>
    /// Returns null for an empty or malformed string instead of throwing.
    /// </summary>
    private static DateTime? Day(string s) =>
        DateTime.TryParseExact(s, "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture,
            System.Globalization.DateTimeStyles.None, out DateTime day) ? day : null;

    /// <summary>
    /// Moves a folder through the order, with Move Up and Move Down.
    /// </summary>
    private void Move(int by)
    {
        int from = orderList.SelectedIndex;
        // `SelectedIndex` is -1 with nothing selected. Moving past either end does nothing.
        if (from < 0 || from + by < 0 || from + by >= order.Count) return;
        (order[from], order[from + by]) = (order[from + by], order[from]);
        // Rebuilding the items loses the selection, so it is set back on the moved folder.
        ShowOrder();
        orderList.SelectedIndex = from + by;
        Changed();
    }

    /// <summary>
    /// Counts again once the choices stop changing, with the start button off meanwhile.
    /// </summary>
    private void Changed()
    {
        // Writes from `ShowChoices` are ignored here, because it calls `Changed` once itself.
        if (showing) return;
        // The start button stays off until a count for the current choices arrives, so a save
        // never starts from a count that no longer matches what is shown; a count still on its
        // way is for the old choices, and its number no longer matches.
        start.IsEnabled = false;
        // Bumped now, not when the timer fires, so a count already on its way is discarded as soon
        // as anything changes.
        ++asked;
        replan.Stop(); replan.Start();
    }

    /// <summary>
    /// Counts what the choices would save, and shows it. Only the latest count is shown.
    /// </summary>
    private async Task Replan()
    {
        PDFSave r = Request();
        roomText.Visibility = Visibility.Collapsed;
        // With no folder or nothing to take from, no count is asked for and the start button stays
        // off.
        if (r.Dir.Length == 0 || (!r.EveryFolder && r.Folders.Count == 0))
        {
            plan = null;
            planText.Text = r.Dir.Length == 0 ? "Choose the backup folder to see how many emails will be saved." : "Choose the folders to save.";
            planText.Foreground = Ui.Secondary;
            start.IsEnabled = false;
            return;
        }
        int mine = ++asked;
        planning = true;
        planText.Text = "Counting the emails…";
        planText.Foreground = Ui.Secondary;
        (PDFPlan? full, string? stopped) = await w.TryAsk(v => WorkerApi.PdfSavePlanAsync(v, new() { Selection = r }));
        // A stale reply touches nothing. `planning` and the button are left for the latest count.
        if (mine != asked) return;
        planning = false;
        plan = full;
        if (stopped is not null)
        {
            planText.Text = stopped;
            planText.Foreground = Ui.Caution;
        }
        else if (full is not null)
        {
            planText.Text = full.Words;
            planText.Foreground = Ui.Primary;
            // A room warning is shown but doesn't keep the start button off.
            if (!full.Room.Ok) { roomText.Text = full.Room.Message; roomText.Visibility = Visibility.Visible; }
        }
        // A new save needs at least one PDF to write. A change may start with none, since it can
        // still move or delete what is there.
        start.IsEnabled = !planning && plan is not null && (Changing || plan.Pdfs > 0);
    }

    private async void Start()
    {
        // Sends the same request the latest count was made for, since the button is off while the
        // choices differ from it.
        startError.Text = "";
        PDFSave r = Request();
        (Status? _, string? stopped) = await w.TryAsk(v => WorkerApi.PdfSaveStartAsync(v, new() { Selection = r }));
        // On a refusal the message shows and the window stays open. Otherwise it closes.
        if (stopped is not null) { startError.Text = stopped; return; }
        Close();
    }

    /// <summary>
    /// What keeping the PDFs up to date does.
    /// </summary>
    public static readonly string[] KeepingWords =
    [
        "New mail in these folders is saved within minutes of arriving, and the save also runs each day. Only what is new is added.",
        "Once a week it checks every email, and writes again any PDF that is missing.",
    ];

    /// <summary>
    /// `System` is true for the sidebar's mailboxes and false for custom folders. `DefaultOrder`
    /// relies on it to list custom folders first.
    /// </summary>
    private sealed record FolderChoice(string Key, string Name, bool System);
}
