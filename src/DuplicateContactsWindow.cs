using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Lantario;

namespace Vellenor;

// The contacts a person keeps more than once, grouped, for the person to tick the groups to merge and the contacts in them that are one person.
// Undo puts them back
internal class DuplicateContactsWindow : Window
{
    private readonly TextBlock problem = new()
    {
        Foreground = Ui.Caution,
        TextWrapping = TextWrapping.Wrap,
        Visibility = Visibility.Collapsed,
        Margin = new Thickness(0, 0, 0, 6),
    };

    // Same in every detail: merged as soon as the window opens, so that what is left to ask is what cannot be decided like that
    private readonly TextBlock identical = new()
    {
        TextWrapping = TextWrapping.Wrap,
        Visibility = Visibility.Collapsed,
        Margin = new Thickness(0, 0, 0, 8),
    };

    private readonly MainWindow   w;
    private readonly string       email;
    private readonly ContentControl body = new();
    private readonly Button       all;
    private readonly Button       merge;
    private readonly Button       combine;

    // The groups as the worker gave them, joined where the person combined them; the ticks refer to each group by its id
    private List<ContactGroup>?          groups;
    private readonly HashSet<string>     leftOut = [];
    private readonly HashSet<string>     ticked = [];
    private readonly Dictionary<string, CheckBox> ticks = [];
    private bool merging;
    private readonly Merging.Bar progress;

    public DuplicateContactsWindow(MainWindow w, string email)
    {
        this.w     = w;
        this.email = email;

        Owner  = w;
        Title  = "Duplicate Contacts";
        Width  = 600;
        Height = 520;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;

        DockPanel panel = new() { Margin = new Thickness(16) };

        StackPanel head = new();
        head.Children.Add(identical);
        head.Children.Add(new TextBlock
        {
            Text =
                "These contacts share an address, a phone number or a name, or mail joins their addresses as one person's. Tick the groups to merge. " +
                $"In each, every contact ticked is combined into one, with every address, number and other detail of them, at {email} and on this computer. " +
                "Untick a contact that is not the same person. Undo puts them back.",
            TextWrapping = TextWrapping.Wrap,
            Foreground   = Ui.Secondary,
            Margin       = new Thickness(0, 0, 0, 8),
        });
        head.Children.Add(problem);
        DockPanel.SetDock(head, Dock.Top);
        panel.Children.Add(head);

        new DialogUndo(this);
        // The groups are loaded again whenever the history is stepped through
        w.HistoryStepped += Stepped;
        Closed += (_, _) => { w.HistoryStepped -= Stepped; };

        (DockPanel foot, all, merge) = Merging.Foot(Close, SelectAll, Merge);

        combine = Ui.Button("Combine Ticked Groups", CombineTicked);
        combine.ToolTip = "Join the groups ticked into one, when they are one person, so that merging combines every contact of them";
        DockPanel.SetDock(combine, Dock.Left);
        foot.Children.Insert(1, combine);

        DockPanel.SetDock(foot, Dock.Bottom);
        panel.Children.Add(foot);

        progress = new(w, "contacts");
        DockPanel.SetDock(progress.Panel, Dock.Bottom);
        panel.Children.Add(progress.Panel);
        Closed += (_, _) => progress.Stop();

        panel.Children.Add(body);
        Content = panel;

        Buttons();

        Loaded += async (_, _) =>
        {
            // Identical contacts first, so that the list shows what is left to decide
            await MergeIdentical();
            await Load();
        };
    }

    /// <summary>
    /// Loads again after every step of the history, undo or redo, so that the groups shown match
    /// what the worker now holds.
    /// </summary>
    private async void Stepped() => await Load();

    // What is the same in every detail, merged as soon as the window opens. Everything else is still for the person to decide
    private async Task MergeIdentical()
    {
        // Taken before the merge, so that undo goes back to the contacts as they were before
        // anything was merged here.
        long mark = w.UndoMark;

        (MergedIdentical? result, string? error) = await w.TryAsk(v => WorkerApi.MergeIdenticalContactsAsync(v,
            new MergeIdenticalContactsRequest { Email = email }));

        if (error is not null)
        {
            // The duplicates can still be worked out by hand; the reason is shown
            Problem(error);
            return;
        }

        // Nothing merged leaves the note hidden and offers no undo.
        if (result is null || result.Merged <= 0) return;

        identical.Text = result.Merged == 1
            ? "One group of contacts that were the same in every detail was merged. Undo puts them back."
            : $"{result.Merged:N0} groups of contacts that were the same in every detail were merged. Undo puts them back.";
        identical.Visibility = Visibility.Visible;

        await w.OfferUndo(mark);
    }

    /// <summary>
    /// A group's id is its contacts' resource names in order, so a group whose contacts change, or
    /// come back in another order, is a different group and loses its tick. Two contacts "a" and
    /// "b" give "a|b".
    /// </summary>
    private static string Id(ContactGroup g) => string.Join("|", g.Contacts.Select(c => c.ResourceName));

    // The card the others are combined into, chosen among those the person has left ticked; the first of the group when there is none
    private string Kept(ContactGroup g) => Merging.Keeps(g.Contacts.Where(c => !leftOut.Contains(c.ResourceName)))?.ResourceName ?? g.Contacts[0].ResourceName;

    /// <summary>
    /// The resource names still ticked in the group, in the group's order; the contacts left out
    /// are never merged.
    /// </summary>
    private List<string> Combined(ContactGroup g) => g.Contacts.Select(c => c.ResourceName).Where(rn => !leftOut.Contains(rn)).ToList();

    private string CombineWords(ContactGroup g)
    {
        int      count = Combined(g).Count;
        // Kept is worked out afresh for each contact compared, so that it follows the ticks as
        // they are now.
        ContactRow? kept  = g.Contacts.FirstOrDefault(c => c.ResourceName == Kept(g));

        // Fewer than two ticked leaves nothing to combine, and Merge skips such a group as well.
        if (count < 2 || kept is null) return "Tick at least two contacts to combine them.";

        // A kept card with no name is described by its place in the group instead of by an empty
        // name.
        return $"Merging combines {count:N0} contacts into one named {(kept.Name.Length == 0 ? "as the first is" : kept.Name)}. Rename it afterwards if you wish.";
    }

    // Joins the groups the person has ticked into one, when they are one person, so that merging them afterwards combines every contact of them. They are not judged
    // to belong together: the person has ticked them, which is the question already answered
    private void CombineTicked()
    {
        if (groups is null) return;

        List<ContactGroup> chosen = groups.Where(g => ticked.Contains(Id(g)))
                                          .ToList();
        // The joined group takes the place of the first group ticked, so that it stays where the
        // person saw it.
        int  at = groups.FindIndex(g => ticked.Contains(Id(g)));

        // One group ticked, or none, has nothing to join.
        if (chosen.Count < 2 || at < 0) return;

        ContactGroup joined = new() { Why = $"You put {chosen.Count:N0} groups together." };
        foreach (ContactRow contact in chosen.SelectMany(g => g.Contacts))
        {
            // A contact in more than one of the groups is added only once, so that the joined
            // group's id and the merge name it once.
            if (!joined.Contacts.Any(c => c.ResourceName == contact.ResourceName))
                joined.Contacts.Add(contact);
        }

        groups.RemoveAll(g => ticked.Contains(Id(g)));
        // The index is kept within the list, as removing the ticked groups can make it shorter.
        groups.Insert(Math.Min(at, groups.Count), joined);

        ticked.Clear();
        // Only the joined group is ticked afterwards, since the groups it replaces no longer
        // exist.
        ticked.Add(Id(joined));

        Draw();
    }

    private void Problem(string? text)
    {
        problem.Text       = text ?? "";
        // Null hides the line, so that passing the outcome of a call that succeeded clears an
        // earlier error.
        problem.Visibility = text is null ? Visibility.Collapsed : Visibility.Visible;
    }

    private async Task Load()
    {
        (List<ContactGroup>? result, string? error) = await w.TryAsk(v => WorkerApi.DuplicateContactsAsync(v,
            new DuplicateContactsRequest { Email = email }));

        // A failed load still draws, with an empty list, so that the groups of before are not
        // shown as if they were current.
        if (error is not null) Problem(error);

        groups = result ?? [];

        // Groups that are no longer here, after an undo or a merge, are not ticked any more
        ticked.IntersectWith(groups.Select(Id));

        Draw();
    }

    private void Draw()
    {
        // The boxes are drawn anew, so the map only ever holds the boxes of the list now shown.
        ticks.Clear();

        // Before the first load there is nothing to draw; the window keeps the state it opened in.
        if (groups is null) return;

        if (groups.Count == 0)
        {
            body.Content = Ui.Empty("There are no duplicate contacts.");
            Buttons();
            return;
        }

        StackPanel list = new();
        int        shown = 0;

        foreach (ContactGroup group in groups)
        {
            string id = Id(group);

            StackPanel inner  = new();
            inner.Children.Add(new TextBlock
            {
                Text         = group.Why,
                Foreground   = Ui.Secondary,
                TextWrapping = TextWrapping.Wrap,
            });

            shown++;

            CheckBox tick = Merging.Tick(ticked.Contains(id), "Merge this group");
            tick.Click += (_, _) =>
            {
                if (tick.IsChecked is true) ticked.Add(id);
                else ticked.Remove(id);
                Buttons();
            };
            // So that selecting or clearing all of them sets its box as well
            ticks[id] = tick;

            // Tells the person what merging this group combines it into
            TextBlock words = new()
            {
                Text         = CombineWords(group),
                Foreground   = Ui.Secondary,
                FontSize     = Ui.CaptionSize,
                TextWrapping = TextWrapping.Wrap,
                Margin       = new Thickness(0, 4, 0, 0),
            };

            foreach (ContactRow contact in group.Contacts)
            {
                // Details that are empty are left out, so that no stray commas appear.
                string text = string.Join(", ", new[] { contact.Name, contact.Emails, contact.Phone, contact.Organization }.Where(x => x.Length > 0));

                TextBlock  label = new()
                {
                    Text         = text,
                    TextWrapping = TextWrapping.Wrap,
                    Foreground   = leftOut.Contains(contact.ResourceName) ? Ui.Secondary : Ui.Primary,
                };

                // Ticked unless the person has left the contact out
                CheckBox one = new()
                {
                    Content    = label,
                    IsChecked  = !leftOut.Contains(contact.ResourceName),
                    Margin     = new Thickness(0, 2, 0, 0),
                    ToolTip    = "Combine this contact with the others ticked",
                };
                // Screen readers read the contact's details, since the box's content is a
                // TextBlock and not a string.
                AutomationProperties.SetName(one, text);

                string rn = contact.ResourceName;
                one.Click += (_, _) =>
                {
                    if (one.IsChecked is true) leftOut.Remove(rn);
                    else leftOut.Add(rn);

                    label.Foreground = one.IsChecked is true ? Ui.Primary : Ui.Secondary;
                    // What is kept as the card named for the person changes with what is combined
                    words.Text = CombineWords(group);

                    // Changing a contact in the group ticks the group
                    ticked.Add(id);
                    // Set here because this Click comes from the contact's box, not from the
                    // group's own box.
                    tick.IsChecked = true;
                    Buttons();
                };

                inner.Children.Add(one);
            }

            inner.Children.Add(words);

            // The last group is drawn without whatever the row adds between groups.
            list.Children.Add(Merging.Row(tick, inner, shown < groups.Count));
        }

        body.Content = new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        Buttons();
    }

    private void SelectAll()
    {
        List<string> every   = (groups ?? []).Select(Id).ToList();
        // A second press, once every group is ticked, clears them all; any other state ticks all
        // of them.
        bool         allOn   = every.Count > 0 && every.All(ticked.Contains);

        ticked.Clear();
        if (!allOn) ticked.UnionWith(every);

        // The group boxes are set by hand, because they do not follow the ticked set on their own.
        foreach ((string id, CheckBox tick) in ticks) tick.IsChecked = ticked.Contains(id);
        Buttons();
    }

    private void Buttons()
    {
        int chosen = groups?.Count(g => ticked.Contains(Id(g))) ?? 0;
        Merging.Buttons(all, merge, groups?.Count ?? 0, chosen, merging);
        combine.Visibility = groups?.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        // Combining needs at least two groups ticked, and is blocked while a merge runs.
        combine.IsEnabled  = chosen > 1 && !merging;
    }

    private async void Merge()
    {
        // Every ticked group is merged into its own kept card; a group reduced to one has nothing to merge
        List<ContactMerge> merges = (groups ?? [])
            .Where(g => ticked.Contains(Id(g)) && Combined(g).Count > 1)
            .Select(g =>
            {
                string kept = Kept(g);
                return new ContactMerge
                {
                    Keep   = kept,
                    Others = Combined(g).Where(rn => rn != kept).ToList(),
                };
            })
            .ToList();

        // With nothing to merge, no progress is shown and no undo is offered.
        if (merges.Count == 0) return;

        merging   = true;
        Buttons();
        progress.Start(email);

        // Taken just before the call, so that one undo reverses every group merged in this press.
        long mark = w.UndoMark;

        (Status? _, string? error) = await w.TryAsk(v => WorkerApi.MergeContactGroupsAsync(v, new MergeContactGroupsRequest
        {
            Email  = email,
            Merges = merges,
        }));

        progress.Stop();
        // The groups merged are gone, so their ticks would refer to nothing.
        ticked.Clear();

        // Undo is offered even when the call reports an error, as part of the merge may have gone
        // through.
        await w.OfferUndo(mark);
        await Load();

        // Set after Load, so that a merge error replaces any message the load put there; a merge
        // that succeeded leaves the load's own.
        if (error is not null) Problem(error);

        merging = false;
        Buttons();
    }
}
