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
    private readonly ListBox list = new() { BorderThickness = new Thickness(0) };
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
        ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(280) });
        ColumnDefinitions.Add(new ColumnDefinition());

        var side = new DockPanel { Margin = new Thickness(8) };
        AutomationProperties.SetName(accounts, "Account");
        DockPanel.SetDock(accounts, Dock.Top);
        side.Children.Add(accounts);
        var add = Ui.Button("New Contact", New, "\uE8FA");
        add.HorizontalAlignment = HorizontalAlignment.Left;
        DockPanel.SetDock(add, Dock.Top);
        side.Children.Add(add);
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
        list.ItemsSource = rows.Select(r => new[] { r.Name, r.Emails.Split(' ')[0], r.Phone }
            .FirstOrDefault(s => s.Length > 0) ?? "(no name)").ToList();
        list.SelectedIndex = rows.FindIndex(r => r.ResourceName == shown);
    }

    /// <summary>Opens a stored contact in the editor.</summary>
    public async void Show(string resourceName)
    {
        var ask = ++opened;
        shown = resourceName;
        list.SelectedIndex = rows.FindIndex(r => r.ResourceName == resourceName);
        if (list.SelectedIndex >= 0) list.ScrollIntoView(list.SelectedItem);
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

    /// <summary>An empty editor: a contact without a resource name is created on save.</summary>
    private void New()
    {
        opened++;
        shown = "";
        list.SelectedIndex = -1;
        open.Content = new ContactEditor(w, this, new ContactEdit());
    }
}
