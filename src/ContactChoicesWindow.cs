using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

/// <summary>The dialog listing, one row each, the people in both accounts whose two contacts differ in a detail only one can keep. Each row offers to keep one contact or to merge both, and shows the two contacts as they are in each account. Each person's answer is remembered across redraws of the list. A non-empty copy limits the window to that copy's choices.</summary>
class ContactChoicesWindow : Window
{
    readonly MainWindow w;
    readonly string copy;
    /// <summary>The answer for each person, by its <see cref="ContactChoosing.Key"/>: the index of the contact to keep, or 2 to merge both.</summary>
    readonly Dictionary<string, int> keep = [];
    /// <summary>The people ticked to be saved when Keep Selected is pressed; the rest are left alone.</summary>
    readonly HashSet<string> ticked = [];
    readonly Dictionary<string, (CheckBox Tick, RadioButton[] Sides)> rows = [];
    readonly TextBlock problem = new() { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed, Margin = new Thickness(0, 0, 0, 6) };
    readonly ContentControl body = new();
    readonly Button all, save;
    bool saving;
    /// <summary>What's on screen, so the timer doesn't redraw it while nothing has changed.</summary>
    string drawn = "\0";

    public ContactChoicesWindow(MainWindow w, string copy, Window? owner = null)
    {
        this.w = w;
        this.copy = copy;
        Owner = owner ?? w;
        Title = "Contacts in Both Accounts";
        Width = 680;
        Height = 560;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        var page = new DockPanel { Margin = new Thickness(20) };

        var head = new StackPanel();
        head.Children.Add(new TextBlock { Text = Title, FontSize = Ui.TitleSize, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 10) });
        head.Children.Add(new TextBlock { Text = "Each of these people is in both accounts, and the two contacts differ in a detail " +
            "of which a contact can keep only one, such as the birthday or the notes. Choose which " +
            "contact to keep, or merge both. Either way, the contact kept has every phone number, " +
            "email address and address of both. Merging both also keeps the notes of both, one " +
            "after the other. Until you choose, both are left as they are.",
            Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) });
        head.Children.Add(problem);
        DockPanel.SetDock(head, Dock.Top);
        page.Children.Add(head);

        // Buttons along the bottom edge, kept on screen however long the list
        // gets: Close and Keep Selected on the right, and on the left one that
        // ticks every choice at once, or none when they're all ticked already.
        var foot = new DockPanel { Margin = new Thickness(0, 12, 0, 0) };
        all = Ui.Button("Select All", SelectAll);
        all.Margin = new Thickness(0, 3, 3, 3);
        DockPanel.SetDock(all, Dock.Left);
        foot.Children.Add(all);
        var buttons = new StackPanel { Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right };
        var close = Ui.Button("Close", Close);
        // Escape closes the dialog, and Enter presses Keep Selected.
        close.IsCancel = true;
        buttons.Children.Add(close);
        save = Ui.Button("Keep Selected", Save);
        save.IsDefault = true;
        buttons.Children.Add(save);
        foot.Children.Add(buttons);
        DockPanel.SetDock(foot, Dock.Bottom);
        page.Children.Add(foot);

        page.Children.Add(body);
        Content = page;
        Draw();

        var timer = new System.Windows.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        timer.Tick += (_, _) => Draw();
        timer.Start();
        // Stopping the timer keeps a closed window from being redrawn every half second.
        Closed += (_, _) => timer.Stop();
    }

    List<ContactChoice> Choices() => w.Status.ContactChoices
        .Where(c => copy.Length == 0 || c.Copy == copy).ToList();

    /// <summary>Redraws what's on screen when the list behind it has changed — it asks again every half a second while it's open. Remembering each person's choice means a redraw doesn't lose it.</summary>
    void Draw()
    {
        var items = Choices();
        // The whole list is compared as JSON, so a change to any field of any choice causes a
        // redraw. The answers in keep are never cleared here, so they survive the redraw.
        var fresh = JsonSerializer.Serialize(items);
        if (fresh == drawn) return; // nothing the window would show has changed
        drawn = fresh;

        // Only the ticks are trimmed to the people still listed. Answers in keep stay, so a person
        // who drops out and comes back keeps the answer given before.
        ticked.IntersectWith(items.Select(ContactChoosing.Key)); // drop those no longer listed
        // The old rows' controls are thrown away with the old list. The heading buttons look rows
        // up here, so this must only ever hold rows that are on screen.
        rows.Clear();
        // The buttons are updated even with nothing listed, so Select All is hidden and Keep
        // Selected is disabled.
        if (items.Count == 0) { body.Content = Ui.Empty("No contacts are waiting for a choice."); Buttons(); return; }

        // A redrawn list would jump back to the top. Remember where it was and
        // put it back once the new list is loaded and its rows have their
        // real height.
        var scrolled = (body.Content as ScrollViewer)?.VerticalOffset ?? 0;
        var stack = new StackPanel();
        foreach (var id in items.Select(c => c.Copy).Distinct())
        {
            // The people of each copy are kept together, in the order they appear.
            var pairs = items.Where(c => c.Copy == id).ToList();
            stack.Children.Add(Header(pairs));
            for (var i = 0; i < pairs.Count; i++)
            {
                stack.Children.Add(Row(pairs[i]));
                if (i < pairs.Count - 1) stack.Children.Add(new Separator { Margin = new Thickness(26, 4, 0, 4) });
            }
        }
        var scroll = new ScrollViewer { Content = stack, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        // Waiting for Loaded means the rows have been measured. An offset set earlier would be
        // clamped to an empty list's height of zero.
        scroll.Loaded += (_, _) => scroll.ScrollToVerticalOffset(scrolled);
        body.Content = scroll;
        Buttons();
    }

    /// <summary>The heading over one copy's people: the two accounts, and buttons that give every one of them the same answer.</summary>
    UIElement Header(List<ContactChoice> pairs)
    {
        // Only a choice between exactly two accounts gets a heading.
        var heading = new StackPanel { Margin = new Thickness(0, 10, 0, 4) };
        // The pattern matches only when the first choice has exactly two sides. Anything else gets
        // an empty panel with no heading or buttons.
        if (pairs.FirstOrDefault() is not { Sides: [var a, var b] } first) return heading;
        var name = first.Both ? a.Account + " ⇄ " + b.Account : a.Account + " → " + b.Account;
        // Set the same answer for every person under this heading, and tick
        // them, keeping the rows on screen in step.
        WrapPanel keepAll = new()
        {
            Margin = new Thickness(-3, 2, 0, 0)
        };
        // Answers 0 and 1 keep that side's contact, and 2 merges both. The button labels come from
        // the first person's sides, so every person under this heading is assumed to share the
        // same two accounts.
        for (var s = 0; s < 3; s++)
        {
            var each = s;
            keepAll.Children.Add(Ui.Button(each == 2 ? "Merge Both for All" : "Keep All from " + first.Sides[each].Account, () =>
            {
                foreach (var c in pairs)
                {
                    var id = ContactChoosing.Key(c);
                    keep[id] = each;
                    ticked.Add(id);
                    if (rows.TryGetValue(id, out var row))
                    {
                        row.Tick.IsChecked = true;
                        // A row's buttons are its contacts followed by the merge button. With two
                        // contacts, answer 2 is the merge button, and the bound check keeps a
                        // shorter row from being indexed past its end.
                        if (each < row.Sides.Length) row.Sides[each].IsChecked = true;
                    }
                }
                Buttons();
            }));
        }

        heading.Children.Add(new TextBlock { Text = name, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap });
        heading.Children.Add(keepAll);
        return heading;
    }

    UIElement Row(ContactChoice c)
    {
        // A tick to include this person when Keep Selected is pressed, then
        // the answers: keep one contact, or merge both.
        var id = ContactChoosing.Key(c);
        var row = new DockPanel { Margin = new Thickness(0, 4, 0, 4) };
        var tick = new CheckBox { IsChecked = ticked.Contains(id),
            VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 2, 10, 0),
            ToolTip = "Keep the contact chosen for this person when you choose Keep Selected." };
        tick.Click += (_, _) =>
        {
            if (tick.IsChecked == true) ticked.Add(id); else ticked.Remove(id);
            Buttons();
        };
        DockPanel.SetDock(tick, Dock.Left);
        row.Children.Add(tick);
        var parts = new StackPanel();
        parts.Children.Add(new TextBlock { Text = c.Why, Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap });

        // A fresh group name per row keeps every row's buttons in their own group. Rows within a
        // window, and rows from an earlier redraw, never uncheck each other.
        var groupName = "choice" + Guid.NewGuid().ToString("N");
        // The dialog may be redrawn while it's open, so the answer is
        // remembered in a field a redraw can't reset rather than read back
        // off the buttons afterwards.
        var chosen = keep.GetValueOrDefault(id, 0);
        var sides = new List<RadioButton>();
        void Choice(UIElement words, string name, int s)
        {
            // IsChecked is set before the Checked handler is attached. Building a row therefore
            // never ticks it or overwrites the remembered answer.
            var option = new RadioButton { Content = words, GroupName = groupName,
                IsChecked = s == chosen, Margin = new Thickness(0, 4, 0, 0) };
            System.Windows.Automation.AutomationProperties.SetName(option, name);
            option.Checked += (_, _) =>
            {
                keep[id] = s;
                ticked.Add(id);
                tick.IsChecked = true;
                Buttons();
            };
            sides.Add(option);
            parts.Children.Add(option);
        }

        for (var i = 0; i < c.Sides.Count; i++)
        {
            var side = c.Sides[i];
            // Empty fields are left out of the line. The account is always added last, so the line
            // is never empty.
            var words = string.Join(", ", new[] { side.Name, side.Emails, side.Phone, side.Organization }
                .Where(x => x.Length > 0).Append("in " + side.Account));
            var body = new StackPanel();
            body.Children.Add(new TextBlock { Text = words, TextWrapping = TextWrapping.Wrap });
            foreach (var detail in side.Details)
            {
                body.Children.Add(new TextBlock { Text = detail, FontWeight = FontWeights.SemiBold,
                    TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 1, 0, 0) });
            }
            // The words this button is read by when a screen-reader goes
            // through a row: which contact it would keep, and what makes that
            // contact stand out.
            Choice(body, string.Join(", ", new[] { words }.Concat(side.Details)), i);
        }

        // And the choice to merge both, taking the name and birthday from the
        // first contact.
        if (c.Sides.FirstOrDefault() is { } first)
        {
            var words = "Merge both, with the notes of both and the name and birthday from " + first.Account;
            Choice(new TextBlock { Text = words, TextWrapping = TextWrapping.Wrap }, words, 2);
        }

        // What the contact kept has from both, whichever is chosen.
        if (c.FromBoth.Count > 0)
            parts.Children.Add(new TextBlock { Text = "Either way, the contact kept has " + string.Join(", ", c.FromBoth) + ".",
                Foreground = Ui.Secondary, FontSize = Ui.Font(11), TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) });

        row.Children.Add(parts);
        rows[id] = (tick, sides.ToArray());
        return row;
    }

    /// <summary>Ticks every choice the dialog is showing at once, or none of them if they're all ticked already. The answer each of them has been given is left as it stands.</summary>
    void SelectAll()
    {
        // This counts from the current list rather than from the rows. Ticks then match what
        // Buttons counts, even between redraws.
        var ids = Choices().Select(ContactChoosing.Key).ToList();
        var everyone = ids.All(ticked.Contains);
        ticked.Clear();
        if (!everyone) ticked.UnionWith(ids);
        // Only the checkboxes on screen are updated here. Rows drawn later read their tick from
        // the ticked set.
        foreach (var (id, (tick, _)) in rows) tick.IsChecked = ticked.Contains(id);
        Buttons();
    }

    void Buttons()
    {
        var choices = Choices();
        var chosen = choices.Count(c => ticked.Contains(ContactChoosing.Key(c)));
        all.Visibility = choices.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        // The label reads Select None only when every listed person is ticked. This matches
        // SelectAll, which then clears them all.
        Ui.Rename(all, choices.Count > 0 && chosen == choices.Count ? "Select None" : "Select All");
        Ui.Rename(save, saving ? "Keeping…" : chosen == 0 ? "Keep Selected" : $"Keep {chosen:N0} Selected");
        save.IsEnabled = !saving && chosen > 0;
    }

    void Problem(string? text) { problem.Text = text ?? ""; problem.Visibility = text == null ? Visibility.Collapsed : Visibility.Visible; }

    async void Save()
    {
        var picks = Choices()
            .Where(c => ticked.Contains(ContactChoosing.Key(c)))
            .Select(c => new ContactPick { Copy = c.Copy, Id = c.Id,
                Keep = keep.GetValueOrDefault(ContactChoosing.Key(c)) }).ToList();
        // This return happens before saving is set, so pressing the button with nothing ticked
        // changes nothing.
        if (picks.Count == 0) return;
        // While saving, Keep Selected stays disabled, so the same picks can't be sent twice during
        // the await.
        saving = true;
        Buttons();
        var (s, error) = await w.TryAsk(v => WorkerApi.ChooseContactsAsync(v,
            new ChooseContactsRequest { Picks = picks }));
        // The ones saved are unticked, so saving the rest later doesn't send
        // them again.
        if (error == null) ticked.ExceptWith(picks.Select(p => p.Copy + "\n" + p.Id));
        // A null error hides any problem left over from an earlier attempt.
        Problem(error);
        saving = false;
        Buttons();
        // And once there's nothing left waiting for a choice, there's nothing
        // for the window to stay open for.
        if (error == null && !(s ?? w.Status).ContactChoices.Where(c => copy.Length == 0 || c.Copy == copy).Any()) Close();
    }
}
