/*
 * Imports LinkedIn connections from a chosen export file into the user's contacts. Choose records
 * the file path and starts Match, which asks the worker to compare the export with the window's
 * mail addresses and stores the outcome in matched and the default ticks in ticked. Draw rebuilds
 * every row from those two fields, and Buttons keeps Select All and Import in step with them.
 * Import sends the ticked connections, plus the user's own profile when it is offered and checked,
 * reports counts and problems, offers undo and runs Match again so the imported flags refresh.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using static Vellenor.Merging;

namespace Vellenor;

internal class LinkedInPanel : DockPanel
{
    private readonly PeopleInMailWindow d;
    private readonly MainWindow w;
    private readonly TextBlock file;
    private readonly TextBlock problem;
    private readonly TextBlock said;
    private readonly TextBlock note;
    private readonly StackPanel list;
    private readonly ComboBox account;
    private readonly TextBox listNames;
    private readonly CheckBox profile;
    private readonly Button select;
    private readonly Button import;
    private readonly Bar progress;
    /// <summary>
    /// The file chosen last; Match compares it with the path it asked about to drop stale results.
    /// </summary>
    private string path;
    /// <summary>
    /// Null before any file is chosen, while a new file is being matched, and after a failed match.
    /// </summary>
    private LinkedInMatched matched;
    /// <summary>
    /// Holds Key values rather than rows, so Draw can rebuild the checkboxes with their ticks
    /// intact; Match resets it.
    /// </summary>
    private readonly HashSet<string> ticked;
    /// <summary>
    /// True while the import request is pending; Buttons then disables Import and relabels it.
    /// </summary>
    private bool importing;

    public LinkedInPanel(PeopleInMailWindow d, MainWindow w)
    {
        this.d = d;
        this.w = w;
        path = "";
        ticked = [];
        file = new TextBlock { Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 0, 0), TextTrimming = TextTrimming.CharacterEllipsis };
        problem = new TextBlock { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
        said = new TextBlock { TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
        note = new TextBlock { Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
        list = new StackPanel();
        account = new ComboBox { VerticalAlignment = VerticalAlignment.Center };
        listNames = new TextBox { Text = "LinkedIn", Width = 200, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 0, 0) };
        profile = new CheckBox { Content = "Fill my own card from my profile", IsChecked = true, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(8, 0, 0, 0), Visibility = Visibility.Collapsed };
        var first = new StackPanel();
        _ = first.Children.Add(Ui.Caption("Add your LinkedIn connections to your contacts. Ask LinkedIn for a copy of your data under Settings, Data privacy, then choose the zip it sends or its Connections.csv. The file is read on this computer and nothing is sent to LinkedIn.", false));
        var where = new DockPanel { Margin = new Thickness(0, 6, 0, 6) };
        var choose = Ui.Button("Import LinkedIn Connections…", Choose);
        DockPanel.SetDock(choose, Dock.Left);
        _ = where.Children.Add(choose);
        _ = where.Children.Add(file);
        _ = first.Children.Add(where);
        _ = first.Children.Add(problem);
        _ = first.Children.Add(said);
        _ = first.Children.Add(note);
        DockPanel.SetDock(first, Dock.Top);
        _ = Children.Add(first);
        var bottom = new WrapPanel { Margin = new Thickness(0, 6, 0, 0) };
        foreach (var name in d.ContactAccounts) _ = account.Items.Add(new ComboBoxItem { Content = name, Tag = name });
        // The starting selection comes from d.StartingIndex given the account that w.Status
        // reports for people.
        account.SelectedIndex = d.StartingIndex(w.Status.People.Account);
        _ = bottom.Children.Add(new TextBlock { Text = "Into", Foreground = Ui.Secondary, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) });
        _ = bottom.Children.Add(account);
        _ = bottom.Children.Add(listNames);
        // The profile box alone can enable Import, so each click recomputes the buttons.
        profile.Click += (_, _) => Buttons();
        _ = bottom.Children.Add(profile);
        select = Ui.Button("Select All", SelectAll);
        select.Margin = new Thickness(8, 0, 0, 0);
        select.Visibility = Visibility.Collapsed;
        _ = bottom.Children.Add(select);
        import = Ui.Button("Import", Import);
        import.IsDefault = true;
        import.IsEnabled = false;
        import.Margin = new Thickness(8, 0, 0, 0);
        _ = bottom.Children.Add(import);
        progress = new Bar(w, "linkedin");
        var below = new StackPanel();
        _ = below.Children.Add(progress.Panel);
        _ = below.Children.Add(bottom);
        DockPanel.SetDock(below, Dock.Bottom);
        _ = Children.Add(below);
        _ = Children.Add(new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
    }

    /// <summary>
    /// A connection is identified by its URL, or by first and last name joined when it has none: no
    /// URL, "Ann" and "Lee" give "AnnLee". Connections without a URL and with the same names share
    /// one tick.
    /// </summary>
    private static string Key(LinkedInMatch m) => m.Connection.Url.Length > 0 ? m.Connection.Url : m.Connection.First + m.Connection.Last;

    /// <summary>
    /// Picking a new file clears the old result, the last import message and problem before matching again.
    /// The match is started without waiting for it.
    /// </summary>
    private void Choose()
    {
        var dialog = new Microsoft.Win32.OpenFileDialog { Filter = "LinkedIn export|*.zip;*.csv|All files|*.*", Title = "Choose the LinkedIn export: the zip LinkedIn sent, or Connections.csv alone" };
        if (dialog.ShowDialog(d) != true) return;
        path = dialog.FileName;
        file.Text = System.IO.Path.GetFileName(path);
        // With matched null, Import returns at once until the new match arrives, though the old
        // rows stay drawn until then.
        matched = null;
        said.Visibility = problem.Visibility = Visibility.Collapsed;
        _ = Match();
    }

    /// <summary>
    /// Asks the worker to match the export against the chosen mail addresses. On failure the result
    /// is null, the error shows, and the list empties. A success leaves the problem line alone, so
    /// the problems of an import stay in sight after the match that follows it.
    /// </summary>
    private async Task Match()
    {
        // The path is copied so the check after the await can tell whether another file was chosen
        // meanwhile.
        var asked = path;
        var (result, error) = await w.TryAsk(v => WorkerApi.MatchLinkedInAsync(v, new() { Emails = d.Emails, Path = asked }));
        // The match of a file since replaced by another is dropped.
        if (asked != path) return;
        if (error != null) { problem.Text = error; problem.Visibility = Visibility.Visible; }
        // On failure the result is null, so Draw clears the list and only the buttons update.
        matched = result;
        ticked.Clear();
        // New and a contact are things you mean: tick them. A match on name alone is a guess.
        if (result != null) ticked.UnionWith(result.Matches.Where(x => !x.Imported && x.Match != "probable" && !x.SetAside).Select(Key));
        Draw();
    }

    /// <summary>
    /// Any other value of Match, including an empty one, reads as "New." and carries no reason.
    /// </summary>
    private static string MatchWords(LinkedInMatch m) => m.Match switch
    {
        "contact" => $"A contact already. {m.Why}",
        "person" => $"In your mail. {m.Why}",
        "probable" => $"Probably. {m.Why}",
        _ => "New.",
    };
    private void Draw()
    {
        list.Children.Clear();
        if (matched == null) { Buttons(); return; }
        note.Text = $"{matched.Matches.Count:N0} connections, {matched.Export.WithEmails:N0} with an email address. Those matching a contact are added to it. The rest become new contacts. Matches by name alone, and people you set aside, are unticked for you to check.";
        // A partial export gets its explanation in front of the usual counts.
        if (matched.Export.Partial) note.Text = $"This is the quick, first part of the export. LinkedIn sends the complete one, with your messages, within a day or so. {note.Text}";
        note.Visibility = Visibility.Visible;
        // The profile box shows only when the export holds a profile; Buttons and Import both
        // check its visibility, so a hidden box never adds the profile.
        profile.Visibility = matched.Export.Profile != null ? Visibility.Visible : Visibility.Collapsed;
        foreach (var m in matched.Matches)
        {
            var key = Key(m);
            var row = new DockPanel { Margin = new Thickness(0, 3, 0, 3) };
            // Each redraw takes its tick state from ticked, so Select All and rematches show the
            // current set.
            var tick = new CheckBox { IsChecked = ticked.Contains(key), VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) };
            AutomationProperties.SetName(tick, "Import " + m.Connection.First + " " + m.Connection.Last);
            // A click changes only the set and the buttons; the rows are not redrawn.
            tick.Click += (_, _) => { if (tick.IsChecked == true) _ = ticked.Add(key); else _ = ticked.Remove(key); Buttons(); };
            DockPanel.SetDock(tick, Dock.Left);
            _ = row.Children.Add(tick);
            // The count shows on the right only when above zero; exactly one reads "1 message".
            if (m.Connection.Messaged > 0)
            {
                var messages = new TextBlock { Text = $"{m.Connection.Messaged} {(m.Connection.Messaged == 1 ? "message" : "messages")}", Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, VerticalAlignment = VerticalAlignment.Center };
                DockPanel.SetDock(messages, Dock.Right);
                _ = row.Children.Add(messages);
            }
            var text = new StackPanel();
            var name = new WrapPanel();
            _ = name.Children.Add(new TextBlock { Text = m.Connection.First + " " + m.Connection.Last, FontWeight = FontWeights.SemiBold });
            if (m.Imported) _ = name.Children.Add(new TextBlock { Text = "imported", Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
            _ = text.Children.Add(name);
            // Empty position or company is skipped: position "" and company "Acme" give "Acme",
            // and an email is then added after a dot separator.
            var detail = string.Join(", ", new[] { m.Connection.Position, m.Connection.Company }.Where(s => s.Length > 0));
            if (m.Connection.Email.Length > 0) detail = detail.Length > 0 ? detail + "  ·  " + m.Connection.Email : m.Connection.Email;
            _ = text.Children.Add(new TextBlock { Text = detail, Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextTrimming = TextTrimming.CharacterEllipsis });
            _ = text.Children.Add(Ui.Caption(MatchWords(m), true));
            _ = row.Children.Add(text);
            _ = list.Children.Add(row);
        }
        Buttons();
    }

    private void SelectAll()
    {
        var all = matched?.Matches ?? [];
        // Toggles: when the tick count equals the match count every tick is cleared, otherwise
        // every key is added.
        if (ticked.Count == all.Count) ticked.Clear(); else ticked.UnionWith(all.Select(Key));
        Draw();
    }

    private void Buttons()
    {
        var all = matched?.Matches ?? [];
        select.Visibility = all.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        ((TextBlock)select.Content).Text = all.Count > 0 && ticked.Count == all.Count ? "Select None" : "Select All";
        var n = ticked.Count;
        var profileTicked = profile.Visibility == Visibility.Visible && profile.IsChecked == true;
        ((TextBlock)import.Content).Text = importing ? "Importing…" : n > 0 ? $"Import {n:N0}" : "Import";
        import.IsEnabled = !importing && (n > 0 || profileTicked) && account.SelectedItem != null;
    }

    private async void Import()
    {
        var acct = Ui.Chosen(account, "");
        // An empty account or no match result makes the click do nothing.
        if (matched == null || acct.Length == 0) return;
        // A "contact" match keeps its own account and resource name so the worker updates that
        // contact; every other choice goes into the chosen account with an empty resource name.
        var chosen = matched.Matches.Where(x => ticked.Contains(Key(x))).Select(x => new LinkedInChoice { Url = x.Connection.Url, Account = x.Match == "contact" ? x.Account : acct, ResourceName = x.Match == "contact" ? x.ResourceName : "" }).ToList();
        // The profile is sent as a choice whose URL is the word "profile", into the chosen
        // account.
        if (profile.Visibility == Visibility.Visible && profile.IsChecked == true) chosen.Add(new LinkedInChoice { Url = "profile", Account = acct });
        importing = true;
        Buttons();
        progress.Start("");
        // The mark is taken before the request so the undo offered afterwards covers this import.
        var mark = w.UndoMark;
        var (imported, error) = await w.TryAsk(v => WorkerApi.ImportLinkedInAsync(v, new ImportLinkedInRequest
        {
            Path = path,
            Chosen = chosen,
            Lists = PeopleInMailWindow.SplitLists(listNames.Text).ToList(),
        }));
        progress.Stop();
        if (imported != null)
        {
            var parts = new List<string>();
            if (imported.Added > 0) parts.Add(imported.Added == 1 ? "one contact was added" : $"{imported.Added:N0} contacts were added");
            if (imported.Updated > 0) parts.Add(imported.Updated == 1 ? "one was updated" : $"{imported.Updated:N0} were updated");
            var s = string.Join(" and ", parts);
            // Example: Added 3 and Updated 1 give "3 contacts were added and one was updated",
            // capitalised and followed by the undo hint; with both at zero the line hides.
            said.Text = s.Length > 0 ? $"{char.ToUpperInvariant(s[0])}{s[1..]}. Undo takes it back." : "";
            said.Visibility = s.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
            // The worker's problems join with spaces; an empty list hides the line.
            problem.Text = string.Join(" ", imported.Problems);
            problem.Visibility = imported.Problems.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }
        else
        {
            problem.Text = error ?? "";
            problem.Visibility = Visibility.Visible;
        }
        // Cleared before Match, whose Draw calls Buttons and restores the Import label.
        importing = false;
        _ = await w.OfferUndo(mark, null);
        // Rematching refreshes the imported flags and default ticks; a successful match leaves the
        // problem line alone, so the import's problems stay visible.
        await Match();
    }
}
