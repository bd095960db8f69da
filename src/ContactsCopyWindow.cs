/*
 * Builds the window for copying, moving or syncing contacts between two accounts on top of
 * CopyKindWindow. The constructor keeps any contact ids picked in the list and calls Begin. Build
 * lays out the choices, and ChoicesLoaded fills in one tick per group and the count of other
 * contacts. Changes to the controls call Preview. Request turns the current radio buttons and
 * ticks into a StartMigrationRequest, and Ready holds back starting while group mode has no group
 * ticked.
 */
namespace Vellenor;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

internal class ContactsCopyWindow : CopyKindWindow
{
    /// <summary>
    /// Ids picked in the list; an empty list when none were passed, which keeps the chosen option
    /// out of the window.
    /// </summary>
    readonly List<string> selected;
    readonly RadioButton all = new() { Content = "All of them", GroupName = "which", IsChecked = true,
        Margin = new(0, 2, 0, 2) };
    readonly RadioButton inGroups = new() { Content = "Those in the groups chosen", GroupName = "which",
        Margin = new(0, 2, 0, 2) };
    /// <summary>
    /// Has no label until Build sets one from the selection count, and is only shown when ids were
    /// passed.
    /// </summary>
    readonly RadioButton chosen = new() { GroupName = "which", Margin = new(0, 2, 0, 2) };
    readonly StackPanel groups = new() { Margin = new(20, 0, 0, 0) };
    /// <summary>
    /// Keyed by group resource name, and those keys are what Request sends as Groups.
    /// </summary>
    readonly Dictionary<string, CheckBox> groupTicks = [];
    /// <summary>
    /// The label is left empty here and filled in by ChoicesLoaded with the count.
    /// </summary>
    readonly CheckBox others = Tick("", false, "The people you have written " +
        "to, whom Gmail keeps as \"other contacts\". They are copied as contacts, except for anyone already " +
        "there with the same address. They are copied one way only.");
    readonly CheckBox copyGroups = Tick("Copy groups, as groups of the same name", true);
    readonly CheckBox photos = Tick("Copy photos", true);
    readonly CheckBox deletions = Tick("Delete a contact from the other account when it is deleted from one", false,
        "A contact that has been changed in the other account since is kept, and so is a contact that vellenor " +
        "did not copy.");
    readonly KeepStars keepStars = new();

    public ContactsCopyWindow(MainWindow w, string from, List<string>? contactIds = null)
        : base(w, "Copy, Move or Sync Contacts", "contacts", "contacts")
    {
        selected = contactIds ?? [];
        Begin(from, a => a.Contacts);
    }

    protected override void Build()
    {
        chooser.Children.Add(Copying.Heading("Which contacts"));
        chooser.Children.Add(all);
        chooser.Children.Add(inGroups);
        chooser.Children.Add(groups);
        chooser.Children.Add(others);
        // With ids passed in, this option is added and checked, so it replaces the default of all
        // contacts.
        if (selected.Count > 0)
        {
            chosen.Content = $"The {selected.Count:N0} selected in the list";
            chooser.Children.Add(chosen);
            chosen.IsChecked = true;
        }
        // Only Checked is handled, because checking one button in the group unchecks the others,
        // so each switch fires once.
        foreach (var r in new[] { all, inGroups, chosen })
            r.Checked += (_, _) => { Which(); Preview(); };
        others.Click += (_, _) => Preview();
        chooser.Children.Add(how);
        chooser.Children.Add(Copying.Heading("Options"));
        chooser.Children.Add(copyGroups);
        chooser.Children.Add(photos);
        chooser.Children.Add(deletions);
        chooser.Children.Add(keepStars);
        foreach (var c in new[] { copyGroups, photos, deletions })
            c.Click += (_, _) => Preview();
        keepStars.Changed += Preview;
        // Runs once so the visibility and the deletions box match the starting choices before any
        // event fires.
        Which();
        HowChanged();
    }

    void Which()
    {
        groups.Visibility = inGroups.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
        var n = choices?.OtherContacts ?? 0;
        // Other contacts are hidden when copying only the hand-picked list; Request applies the
        // same rule, so a tick left on is ignored.
        others.Visibility = n > 0 && chosen.IsChecked != true ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// A null choice gives false, leaving deletions disabled.
    /// </summary>
    protected override void HowChanged() =>
        deletions.IsEnabled = how?.How is CopyHow.Continuous or CopyHow.Sync;

    protected override void ChoicesLoaded()
    {
        var c = choices!;
        // Cleared first so loading the choices again does not add the rows twice; each new group
        // starts ticked.
        groups.Children.Clear();
        groupTicks.Clear();
        foreach (var g in c.Groups)
        {
            var row = new DockPanel();
            var tick = new CheckBox { Content = g.Name, IsChecked = true, Margin = new(0, 1, 0, 1) };
            tick.Click += (_, _) => Preview();
            groupTicks[g.ResourceName] = tick;
            var count = new TextBlock { Text = g.Count.ToString("N0"), Foreground = Ui.Secondary,
                VerticalAlignment = VerticalAlignment.Center };
            // The count is docked right and added first, so the tick, as the last child, fills the
            // rest of the row.
            DockPanel.SetDock(count, Dock.Right);
            row.Children.Add(count);
            row.Children.Add(tick);
            groups.Children.Add(row);
        }
        inGroups.Visibility = c.Groups.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        // With no groups the option is hidden, so selection falls back to all rather than leaving
        // Ready stuck at false.
        if (c.Groups.Count == 0 && inGroups.IsChecked == true)
            all.IsChecked = true;
        ((TextBlock)others.Content).Text = $"Also the {c.OtherContacts:N0} people Gmail remembers from your mail";
        Which();
    }

    protected override StartMigrationRequest Request()
    {
        var how = this.how?.How ?? CopyHow.Once;
        var r = new StartMigrationRequest { From = accounts?.From ?? "", To = accounts?.To ?? "", Contacts = true };
        // Groups and ContactIds are set only in their own modes, otherwise they keep the request's
        // defaults.
        if (inGroups.IsChecked == true)
            r.Groups = groupTicks.Where(t => t.Value.IsChecked == true).Select(t => t.Key).ToList();
        if (chosen.IsChecked == true)
            r.ContactIds = selected.ToList();
        // For example, with 12 other contacts and the box ticked but the list selection chosen,
        // this is false.
        r.OtherContacts = others.IsChecked == true && chosen.IsChecked != true && (choices?.OtherContacts ?? 0) > 0;
        r.MoveContacts = how == CopyHow.Move;
        r.Keep = how is CopyHow.Continuous or CopyHow.Sync;
        r.Both = how == CopyHow.Sync;
        // Deletions apply only to Continuous or Sync; the box may still be ticked from an earlier choice
        // while disabled, so it is checked against Keep again here.
        r.Deletions = deletions.IsChecked == true && r.Keep;
        r.ContactGroups = copyGroups.IsChecked == true;
        r.Photos = photos.IsChecked == true;
        r.StarredGroup = keepStars.Keep;
        return r;
    }

    /// <summary>
    /// Only group mode can block: with three groups all unticked this is false, and in any other
    /// mode it is true.
    /// </summary>
    protected override bool Ready() => inGroups.IsChecked != true || groupTicks.Values.Any(t => t.IsChecked == true);

    protected override string Counted(MigrationPreview p) => $"{p.Contacts:N0} contacts";

    protected override void Previewed(MigrationPreview p) => keepStars.Show(p);

    protected override string MoveQuestion(string from, string to) =>
        $"Each contact is copied to {to}, or merged into one it already has, and then deleted from {from}. " +
        $"Anything that does not get there is kept. Before anything is deleted, vellenor saves {from}'s " +
        "contacts as a file in your Downloads folder.";
}
