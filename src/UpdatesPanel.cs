/*
 * Shows new contact details offered by a worker, grouped under each person, and lets the user
 * tick, accept, ignore or merge them. Load fetches the offers in the chosen order and drops ticks
 * for offers that are gone, and Draw then rebuilds every row from the updates list and the ticked
 * and removeOld sets. Buttons refreshes the footer from the same state. Accept and Ignore expand
 * each ticked offer through Choices into one choice per contact it reaches, send them, then
 * reload. Accept and Merge take the undo mark before their worker call and offer undo back to it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Lantario;
using Media = System.Windows.Media;

namespace Vellenor;

// The offers tab: new details for people already in the contacts, each together with who it is offered to, because
// one person can be several contacts across accounts. One tick puts it on every one of those contacts, and accepting
// is an edit in every one of them, so it is undoable.
internal sealed class UpdatesPanel : DockPanel
{
    /// <summary>
    /// d supplies the accounts to query, the field names and, by its account count, whether account
    /// names are shown; w runs the worker requests and holds the undo mark.
    /// </summary>
    readonly PeopleInMailWindow d;
    readonly MainWindow w;
    /// <summary>
    /// Shows the fault from the last request, and is collapsed when there was none.
    /// </summary>
    readonly TextBlock problem = new() { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
    /// <summary>
    /// Reports the outcome of the last accept or merge.
    /// </summary>
    readonly TextBlock said = new() { TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
    readonly StackPanel list = new();
    readonly TextBlock count = new() { Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, VerticalAlignment = VerticalAlignment.Center };
    readonly ComboBox order = new() { HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 0, 0, 6) };
    readonly Button select;
    readonly Button ignoreSelected;
    readonly Button acceptSelected;
    /// <summary>
    /// progress runs during an accept, and mergeProgress runs during a merge.
    /// </summary>
    readonly Merging.Bar progress;
    readonly Merging.Bar mergeProgress;

    /// <summary>
    /// Replaced as a whole on each Load, and a missing answer becomes an empty list.
    /// </summary>
    List<ContactUpdate> updates = [];
    /// <summary>
    /// Holds offer keys, built like the ticked keys, whose old value should also be removed;
    /// Choices reads it, so only ticked offers ever act on it.
    /// </summary>
    readonly HashSet<string> removeOld = new();

    // What is ticked, by the contact, field and key of the offer.
    readonly HashSet<string> ticked = new();

    /// <summary>
    /// The NUL separators keep ("a","bc") apart from ("ab","c"), so one key names one contact,
    /// field and offer key.
    /// </summary>
    static string Key(ContactUpdate u) => $"{u.ResourceName}\0{u.Field}\0{u.Key}";

    public UpdatesPanel(PeopleInMailWindow d, MainWindow w)
    {
        this.d = d;
        this.w = w;

        var top = new StackPanel();
        top.Children.Add(Ui.Caption("New details for people already in your contacts, taken from their recent email signatures. Tick the ones to put on the contact cards and accept them. Ignore one and it is not offered again.", false));
        // Each item's position picks the sort name at the same index in Load, so both lists must
        // keep the same order and length.
        foreach (var s in new[] { "Closest first", "Most recent first", "Most mail first", "Most sent to them", "Most from them", "By name" })
            order.Items.Add(new ComboBoxItem { Content = s });
        order.SelectedIndex = 0;
        // A new order reloads the list from the worker instead of sorting it here.
        order.SelectionChanged += async (_, _) => await Load();
        top.Children.Add(order);
        top.Children.Add(problem);
        top.Children.Add(said);
        DockPanel.SetDock(top, Dock.Top);
        Children.Add(top);

        var footer = new DockPanel { Margin = new Thickness(0, 6, 0, 0) };
        // Filters the current updates by the ticked set rather than sending the keys themselves,
        // so a tick for an offer that is no longer listed is never sent.
        acceptSelected = Ui.Button("Accept Selected", () => Accept(updates.Where(u => ticked.Contains(Key(u))).ToList()));
        DockPanel.SetDock(acceptSelected, Dock.Right);
        footer.Children.Add(acceptSelected);
        ignoreSelected = Ui.Button("Ignore Selected", () => Ignore(updates.Where(u => ticked.Contains(Key(u))).ToList()));
        ignoreSelected.ToolTip = "The updates ticked are not offered again unless the value changes.";
        ignoreSelected.Margin = new Thickness(0, 0, 8, 0);
        DockPanel.SetDock(ignoreSelected, Dock.Right);
        footer.Children.Add(ignoreSelected);
        select = Ui.Button("Select All", () => SelectAll());
        select.Margin = new Thickness(0, 0, 8, 0);
        DockPanel.SetDock(select, Dock.Right);
        footer.Children.Add(select);
        footer.Children.Add(count);
        progress = new(w, "updates");
        mergeProgress = new(w, "contacts");

        var bar = new StackPanel();
        bar.Children.Add(progress.Panel);
        bar.Children.Add(mergeProgress.Panel);
        bar.Children.Add(footer);
        DockPanel.SetDock(bar, Dock.Bottom);
        Children.Add(bar);
        Children.Add(new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });

        // Loaded can fire again when the panel is put back into the visual tree, so each showing
        // refreshes the list.
        Loaded += async (_, _) => await Load();
    }

    async Task Load()
    {
        // Math.Max turns a SelectedIndex of -1, meaning no selection, into index 0, "score".
        var (found, fault) = await w.TryAsk(v => WorkerApi.ContactUpdatesAsync(v, new()
        {
            Emails = d.ContactAccounts,
            Order = new[] { "score", "recent", "messages", "sent", "received", "name" }[Math.Max(0, order.SelectedIndex)]
        }));
        updates = found ?? [];
        // Keeps ticks only for offers still listed, so the count comparisons in Buttons and
        // SelectAll hold; for example, after three ticked offers are accepted and one comes back,
        // only that one stays ticked.
        ticked.IntersectWith(updates.Select(Key));
        problem.Text = fault ?? "";
        problem.Visibility = fault == null ? Visibility.Collapsed : Visibility.Visible;
        Draw();
    }

    async Task Ignore(List<ContactUpdate> chosen)
    {
        // Nothing is sent for an empty choice, and the list is not reloaded either.
        if (chosen.Count == 0) return;
        await w.Ask(v => WorkerApi.IgnoreContactUpdatesAsync(v, new() { Choices = chosen.SelectMany(Choices).ToList() }));
        await Load();
    }

    void SelectAll()
    {
        // Works as a toggle: equal counts mean everything is ticked, so a second press clears all
        // ticks.
        if (ticked.Count == updates.Count) ticked.Clear();
        else ticked.UnionWith(updates.Select(Key));
        Draw();
    }

    void Buttons()
    {
        select.Visibility = updates.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        ((TextBlock)select.Content).Text = updates.Count > 0 && ticked.Count == updates.Count ? "Select None" : "Select All";
        var n = ticked.Count;
        ((TextBlock)acceptSelected.Content).Text = working ? "Accepting…" : n == 0 ? "Accept Selected" : $"Accept {n:N0} Selected";
        acceptSelected.IsEnabled = !working && n > 0;
        ignoreSelected.IsEnabled = !working && n > 0;
    }

    void Draw()
    {
        // Every row is rebuilt, so the checkbox states come from ticked and removeOld and not from
        // the old controls.
        list.Children.Clear();
        if (updates.Count == 0)
            list.Children.Add(Ui.Empty("Mail offers nothing new for your contacts."));

        var more = d.ContactAccounts.Count > 1;
        var groupCount = 0;
        string group = "";
        foreach (var u in updates)
        {
            // A new header starts whenever Person changes, so this relies on one person's offers
            // arriving next to each other; split offers would get a second header and be counted
            // twice in groupCount.
            if (u.Person != group)
            {
                group = u.Person;
                groupCount++;
                // Gathers all of this person's offers across the whole list, not just the run that
                // follows.
                var offers = updates.Where(x => x.Person == u.Person).ToList();
                // Lists each offer's own account and the accounts of its other contacts, with
                // duplicates removed.
                var accounts = offers.SelectMany(x => new[] { x.Account }.Concat(x.Also.Select(r => r.Account))).Distinct().ToList();

                // A person with more than one contact can have them merged into one from here.
                var twice = offers.FirstOrDefault(x => x.SamePerson.Count > 1);
                // The first group gets no top margin, and later groups are spaced 12 apart.
                var header = new DockPanel { Margin = new Thickness(0, groupCount == 1 ? 0 : 12, 0, 2) };
                if (twice != null)
                {
                    var merge = Ui.Button("Merge Contacts", () => Merge(twice));
                    merge.IsEnabled = !working;
                    merge.ToolTip = "Merges this person's contacts into one, keeping every detail, as one step that Undo takes back.";
                    merge.Margin = new Thickness(0, 0, 6, 0);
                    DockPanel.SetDock(merge, Dock.Right);
                    header.Children.Add(merge);
                }
                var label = new WrapPanel { VerticalAlignment = VerticalAlignment.Center };
                label.Children.Add(new TextBlock { Text = u.Name, FontWeight = FontWeights.SemiBold });
                if (more)
                    label.Children.Add(new TextBlock { Text = string.Join(", ", accounts), Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                if (twice != null)
                    label.Children.Add(new TextBlock { Text = $"{twice.SamePerson.Count} contacts of this person", Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                label.Children.Add(new TextBlock { Text = $"{offers.Count} {(offers.Count == 1 ? "update" : "updates")}", Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
                header.Children.Add(label);
                list.Children.Add(header);
            }

            var row = new DockPanel { Margin = new Thickness(12, 4, 0, 4) };
            var id = Key(u);
            // Disabled while working, so the ticks cannot change during an accept or a merge.
            var tick = new CheckBox { IsChecked = ticked.Contains(id), VerticalAlignment = VerticalAlignment.Top, Margin = new Thickness(0, 2, 8, 0), IsEnabled = !working };
            tick.Click += (_, _) =>
            {
                // Only the footer is refreshed here, because the rows already show the new state.
                if (tick.IsChecked == true) ticked.Add(id); else ticked.Remove(id);
                Buttons();
            };
            DockPanel.SetDock(tick, Dock.Left);
            row.Children.Add(tick);

            var detail = new StackPanel();
            detail.Children.Add(new TextBlock { Text = PeopleInMailWindow.FieldName(u.Field), Foreground = Ui.Secondary, FontSize = Ui.CaptionSize });
            var values = new WrapPanel();
            // The old value and its arrow appear only when there is one, and it is struck through
            // when the offer replaces it.
            if (u.Current.Length > 0)
            {
                var was = new TextBlock { Text = u.Current, Foreground = Ui.Secondary, Margin = new Thickness(0, 0, 6, 0) };
                if (u.Replaces) was.TextDecorations = TextDecorations.Strikethrough;
                values.Children.Add(was);
                values.Children.Add(new TextBlock { Text = "→", Foreground = Ui.Secondary, Margin = new Thickness(0, 0, 6, 0) });
            }
            // A TextBox with the selectable style lets the offered value be copied.
            values.Children.Add(new TextBox { Text = u.Value, Style = Ui.Selectable, TextWrapping = TextWrapping.Wrap });
            detail.Children.Add(values);
            detail.Children.Add(Ui.Caption(u.Source, true));
            if (u.MayRemove)
            {
                // The old value can be taken off the contact as well. Off by default.
                var box = new CheckBox { Content = "Remove " + u.Current + " as well", IsChecked = removeOld.Contains(id), FontSize = Ui.CaptionSize };
                // No redraw is needed, because the box reads removeOld only when the rows are next
                // rebuilt, and Choices reads it at accept time.
                box.Click += (_, _) => { if (box.IsChecked == true) removeOld.Add(id); else removeOld.Remove(id); };
                detail.Children.Add(box);
            }
            row.Children.Add(detail);
            list.Children.Add(row);
        }

        // For example, five offers under two headers read "5 updates for 2 people".
        count.Text = updates.Count == 0 ? "" : $"{updates.Count:N0} {(updates.Count == 1 ? "update" : "updates")} for {groupCount:N0} {(groupCount == 1 ? "person" : "people")}";
        Buttons();
    }

    // Set while an accept or a merge runs, which disables the ticks and the buttons.
    bool working;

    async Task Accept(List<ContactUpdate> chosen)
    {
        if (chosen.Count == 0) return;
        // Setting working and then redrawing disables the ticks, the merge buttons and the footer
        // for the whole request.
        working = true;
        Draw();
        progress.Start("");
        // The choices are built before the request, so they capture the ticks and removeOld boxes
        // as they stood at the press.
        var choices = chosen.SelectMany(Choices).ToList();
        // The mark is taken before the change, so OfferUndo can take back exactly what this
        // request did.
        var mark = w.UndoMark;
        // This local problem hides the field of the same name, which is why the field is reached
        // through this further down.
        var (result, problem) = await w.TryAsk(v => WorkerApi.ApplyContactUpdatesAsync(v, new() { Choices = choices }));
        progress.Stop();
        if (result != null)
        {
            // Changed counts contacts and not offers, so one offer given to three contacts can
            // report three.
            said.Text = result.Changed == 1 ? "One contact was changed. Undo puts it back." :
                $"{result.Changed:N0} contacts were changed. Undo puts them back.";
            said.Visibility = Visibility.Visible;
        }
        // Cleared before the reload, so the redraw in Load enables the controls again.
        working = false;
        await w.OfferUndo(mark);
        await Load();
        // After the reload, which sets the problem line from its own answer and would hide this.
        if (problem != null) { this.problem.Text = problem; this.problem.Visibility = Visibility.Visible; }
    }

    async Task Merge(ContactUpdate u)
    {
        // A merge needs at least two contacts of the person.
        if (u.SamePerson.Count < 2) return;
        working = true;
        Draw();
        mergeProgress.Start(u.Account);
        var mark = w.UndoMark;
        // The first contact in SamePerson is kept and the rest are merged into it; for [A, B, C],
        // A stays and B and C fold into it.
        var merges = new List<ContactMerge> { new() { Keep = u.SamePerson[0], Others = u.SamePerson.Skip(1).ToList() } };
        var (_, problem) = await w.TryAsk(v => WorkerApi.MergeContactGroupsAsync(v, new() { Email = u.Account, Merges = merges }));
        mergeProgress.Stop();
        // The worker's result is not read; success is judged only by the absence of a problem.
        if (problem == null)
        {
            said.Text = $"{u.SamePerson.Count} contacts of {u.Name} were merged into one. Undo puts them back.";
            said.Visibility = Visibility.Visible;
        }
        working = false;
        await w.OfferUndo(mark);
        // The reload picks up the merged contact, and the header's Merge button goes away once
        // fewer than two contacts remain.
        await Load();
        // After the reload, which sets the problem line from its own answer and would hide this.
        if (problem != null) { this.problem.Text = problem; this.problem.Visibility = Visibility.Visible; }
    }

    // The choice for the offer's own contact and for every other contact it is offered to.
    List<ContactUpdateChoice> Choices(ContactUpdate u) => new[] { new ContactRef { Account = u.Account, ResourceName = u.ResourceName } }.Concat(u.Also)
        .Select(r => new ContactUpdateChoice
        {
            Account = r.Account,
            ResourceName = r.ResourceName,
            Field = u.Field,
            Key = u.Key,
            RemoveOld = removeOld.Contains(Key(u))
        }).ToList();
}
