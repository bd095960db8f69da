namespace Vellenor;

using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

/// <summary>
/// The Contacts view: one account's contacts in a list, and the chosen one open in the editor
/// beside it.
/// </summary>
internal sealed class ContactsTab : Grid
{
    private readonly MainWindow w;
    private readonly ComboBox accounts = new() { Margin = new Thickness(3), Visibility = Visibility.Collapsed };
    private readonly ListBox list = new() { BorderThickness = new Thickness(0), SelectionMode = SelectionMode.Extended };
    // The progress of a copy started here, and the contacts waiting for a choice.
    private readonly QuickCopyNote note;
    private readonly ContentControl waiting = new();
    // The editor clears itself through its parent, which must therefore be a ContentControl; a
    // scroll viewer is one, and the form is long.
    private readonly ScrollViewer open = new() { VerticalScrollBarVisibility = ScrollBarVisibility.Auto };

    private List<ContactRow> rows = [];
    // The contact open in the editor, "" for none or a new one.
    private string shown = "";
    // Only the newest list and the newest opening may apply their answers.
    private int listed, opened;
    // Set while the account list is refilled, which is not a choice of account.
    private bool filling;

    public ContactsTab(MainWindow w)
    {
        this.w = w;
        note = new QuickCopyNote(w, "contacts");
        ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(280) });
        ColumnDefinitions.Add(new ColumnDefinition());

        var side = new DockPanel { Margin = new Thickness(8) };
        AutomationProperties.SetName(accounts, "Account");
        DockPanel.SetDock(accounts, Dock.Top);
        side.Children.Add(accounts);
        // The menu is built when pressed, from the contacts chosen then; the button is declared
        // first so the click can place the menu on it.
        Button copy = null!;
        copy = Ui.Button("Copy to", () => CopyMenu(copy), "");
        ((TextBlock)copy.Content).Text = "Copy to ▾";
        copy.ToolTip = "Copy or move the chosen contacts to another account";
        var buttons = new StackPanel { Orientation = Orientation.Horizontal };
        buttons.Children.Add(Ui.Button("New Contact", New, Glyph.AddPerson));
        buttons.Children.Add(copy);
        foreach (var top in new UIElement[] { buttons, note, waiting })
        {
            DockPanel.SetDock(top, Dock.Top);
            side.Children.Add(top);
        }
        AutomationProperties.SetName(list, "Contacts");
        Ui.Tight(list);
        side.Children.Add(list);
        Children.Add(side);
        SetColumn(open, 1);
        Children.Add(open);

        accounts.SelectionChanged += (_, _) =>
        {
            if (filling) return;
            // Another account's contacts: what was open belonged to the last one.
            opened++;
            shown = "";
            open.Content = null;
            Load();
        };
        list.SelectionChanged += (_, _) =>
        {
            // Show selects the row it opens, which must not open it a second time.
            if (list.SelectedIndex >= 0 && rows[list.SelectedIndex].ResourceName != shown)
                Show(rows[list.SelectedIndex].ResourceName);
        };
        // Each showing lists the contacts again, so changes made elsewhere appear.
        IsVisibleChanged += (_, _) => { if (IsVisible) Load(); };
        // An undo or redo may have changed what is listed and what is open.
        w.HistoryStepped += () => { Load(); if (shown != "") Show(shown); };
    }

    /// <summary>The account whose contacts are shown: the one chosen, or the only one ready.</summary>
    public string Email => accounts.SelectedItem as string ?? w.Ready("contacts").FirstOrDefault() ?? "";

    /// <summary>Lists the account's contacts again, keeping the open one selected.</summary>
    public async void Load()
    {
        var ready = w.Ready("contacts");
        if (!ready.SequenceEqual(accounts.Items.Cast<string>()))
        {
            var was = Email;
            filling = true;
            accounts.ItemsSource = ready;
            accounts.SelectedItem = ready.Contains(was) ? was : ready.FirstOrDefault();
            filling = false;
            accounts.Visibility = ready.Count > 1 ? Visibility.Visible : Visibility.Collapsed;
        }
        // The note and the waiting choices belong to the account shown, which may have changed.
        State();
        var ask = ++listed;
        var email = Email;
        if (email == "")
        {
            rows = [];
            list.ItemsSource = null;
            return;
        }
        var got = await w.Ask(v => WorkerApi.ContactsAsync(v, new ContactsRequest { Email = email }));
        if (ask != listed || got == null) return;
        rows = got;
        // Plain lines keep the list virtualized; a contact without a name goes by its first address.
        list.ItemsSource = rows.Select((r, i) => new Listed(new[] { r.Name, r.Emails.Split(' ')[0], r.Phone }
            .FirstOrDefault(s => s.Length > 0) ?? "(no name)", i)).ToList();
        list.SelectedIndex = rows.FindIndex(r => r.ResourceName == shown);
    }

    /// <summary>Opens a stored contact in the editor.</summary>
    public async void Show(string resourceName)
    {
        var ask = ++opened;
        shown = resourceName;
        var at = rows.FindIndex(r => r.ResourceName == resourceName);
        // A row opened from among several chosen leaves the others chosen.
        if (at < 0 || !list.SelectedItems.Contains(list.Items[at])) list.SelectedIndex = at;
        if (at >= 0) list.ScrollIntoView(list.Items[at]);
        var email = Email;
        var card = await w.Ask(v => WorkerApi.ContactAsync(v,
            new ContactRequest { Email = email, ResourceName = resourceName }));
        if (ask != opened || card == null) return;
        // The avatar is keyed on the contact's first address as mail keys its sender: "Name <address>",
        // or the bare address when there is no name.
        var row = rows.Find(r => r.ResourceName == resourceName);
        var address = row?.Emails.Split(' ')[0] ?? "";
        var from = address.Length == 0 ? row?.Name ?? ""
            : row!.Name.Length > 0 ? row.Name + " <" + address + ">" : address;
        open.Content = new ContactEditor(w, this, card.Contact, card.Photo, from);
    }

    /// <summary>Redraws what follows the worker's state: the copy's progress and the choices waiting.</summary>
    public void State()
    {
        note.From = Email;
        note.Refresh();
        var n = ContactChoosing.WaitingFor(w.Status, Email);
        if (n == 0) { waiting.Content = null; return; }
        var choose = ContactChoosing.Button(w, "");
        choose.HorizontalAlignment = HorizontalAlignment.Left;
        waiting.Content = new StackPanel { Children = { ContactChoosing.Line(ContactChoosing.AccountLine(n)), choose } };
    }

    /// <summary>The other accounts to copy or move the chosen contacts to, and the full window.</summary>
    private void CopyMenu(Button copy)
    {
        var ids = list.SelectedItems.Cast<Listed>().Select(l => rows[l.At].ResourceName).ToList();
        if (ids.Count == 0) return;
        var menu = new ContextMenu { PlacementTarget = copy };
        MenuItem Item(string header, System.Action click)
        {
            var item = new MenuItem { Header = header };
            item.Click += (_, _) => click();
            return item;
        }
        var to = Copying.Targets(w.Status, Email, false);
        foreach (var a in to) menu.Items.Add(Item(a, () => Copy(a, ids, false)));
        if (to.Count > 0)
        {
            var move = new MenuItem { Header = "Move to" };
            foreach (var a in to) move.Items.Add(Item(a, () => Copy(a, ids, true)));
            menu.Items.Add(new Separator());
            menu.Items.Add(move);
            menu.Items.Add(new Separator());
        }
        menu.Items.Add(Item("Copy, Move or Sync…", () => new ContactsCopyWindow(w, Email, ids).ShowDialog()));
        menu.IsOpen = true;
    }

    private async void Copy(string to, List<string> ids, bool move)
    {
        var from = Email;
        var what = ids.Count == 1 ? "this contact" : $"these {ids.Count:N0} contacts";
        if (move && Lantario.LantarioDialogs.Question(w, $"Move {what} to {to}?",
                Copying.Help(CopyHow.Move, "contacts", from, to), ["Cancel", "Move"], 1, 1) != 1) return;
        // An account without stars drops them, unless they are kept in a group named Starred.
        var (stars, starred) = await Copying.StarsLost(w, from, to, ids, move);
        var keep = false;
        if (stars > 0)
        {
            var answer = Lantario.LantarioDialogs.Question(w, "Keep stars?", starred + "\n\n" + KeepStars.Meaning,
                ["Cancel", (move ? "Move" : "Copy") + " Without Stars", "Keep Stars"], 2);
            if (answer == 0) return;
            keep = answer == 2;
        }
        var error = await Copying.Quick(w, Copying.Contacts(from, to, ids, move, keep));
        if (error != null) w.Problem(error);
    }

    // A line of the list knows its row, so two contacts of the same name stay two choices.
    private sealed record Listed(string Text, int At)
    {
        public override string ToString() => Text;
    }

    /// <summary>An empty editor: a contact without a resource name is created on save.</summary>
    private void New()
    {
        opened++;
        shown = "";
        list.SelectedIndex = -1;
        open.Content = new ContactEditor(w, this, new ContactEdit());
    }
}
