/*
 * Reads a vCard file through MainWindow.TryAsk, lists each contact in it as a check box, and sends
 * the checked contacts to the chosen account. The constructor builds the layout and fills the
 * account list. Load runs after the window has loaded and fills the contact list. Counted
 * recomputes the button's label and enabled state after every box click, account change, load and
 * add. Add turns the button off while its request runs, then shows either the error or the added
 * and merged counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Lantario;

namespace Vellenor;

/// <summary>A vCard file: show what is in it, take the account to put it into, and put it there.</summary>
internal class ContactsFileWindow : Window
{
  readonly MainWindow w;
  readonly string path;
  readonly StackPanel list = new();
  readonly ComboBox account = new() { MinWidth = 320, HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Margin = new Thickness(0, 4, 0, 0) };
  readonly TextBlock problem = new() { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap };
  readonly TextBlock done = new() { Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap };
  readonly Button add;
  /// <summary>
  /// Pairs each check box with the card it shows, in file order; Add sends the Contact of every
  /// pair whose box is checked.
  /// </summary>
  readonly List<(CheckBox Box, ContactEdit Contact)> contacts = new();

  public ContactsFileWindow(MainWindow w, string path)
  {
    this.w = w;
    this.path = path;
    Title = System.IO.Path.GetFileName(path);
    Width = 520;
    Height = 520;
    WindowStartupLocation = WindowStartupLocation.CenterOwner;

    var panel = new DockPanel { Margin = new Thickness(20) };
    var heading = new TextBlock { Text = "Add Contacts", FontSize = Ui.TitleSize, FontWeight = FontWeights.SemiBold,
      Margin = new Thickness(0, 0, 0, 10) };
    DockPanel.SetDock(heading, Dock.Top);
    panel.Children.Add(heading);

    var bottom = new StackPanel { Margin = new Thickness(0, 10, 0, 0) };
    bottom.Children.Add(new TextBlock { Text = "Account" });
    bottom.Children.Add(account);
    bottom.Children.Add(problem);
    bottom.Children.Add(done);
    add = Ui.Button("Add Contacts", Add);
    add.IsDefault = true;
    // Stays off until Counted sees at least one checked box and a selected account, so an empty or
    // unreadable file never enables it.
    add.IsEnabled = false;
    add.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
    bottom.Children.Add(add);
    DockPanel.SetDock(bottom, Dock.Bottom);
    panel.Children.Add(bottom);

    panel.Children.Add(new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
    Content = panel;

    // Only accounts with Parts.Contacts set and a non-empty Dir are offered; with none, problem
    // says so and nothing is selected.
    foreach (var a in w.Status.Accounts.Where(a => a.Parts.Contacts && a.Dir.Length > 0)) account.Items.Add(a.Email);
    if (account.Items.Count > 0) account.SelectedIndex = 0;
    else problem.Text = "None of your accounts keeps contacts.";
    account.SelectionChanged += (_, _) => Counted();

    // The file is read only once the window has loaded, so a failure message has a visible place
    // to appear.
    Loaded += async (_, _) => await Load();
  }

  static string NameOf(ContactEdit c)
  {
    // Given "Ana" with an empty Family gives "Ana"; with both empty it falls back to Organization,
    // then "(no name)".
    var name = string.Join(" ", new[] { c.Given, c.Family }.Where(x => x.Length > 0));
    return name.Length > 0 ? name : c.Organization.Length > 0 ? c.Organization : "(no name)";
  }

  void Counted()
  {
    // IsChecked is a nullable bool, so == true counts only boxes that are definitely checked.
    var n = contacts.Count(x => x.Box.IsChecked == true);
    Ui.SetText(add, n == 1 ? "Add 1 Contact" : $"Add {n} Contacts");
    add.IsEnabled = n > 0 && account.SelectedItem is string;
  }

  async Task Load()
  {
    var (cards, error) = await w.TryAsk(v => WorkerApi.ReadContactsFileAsync(v, new ReadContactsFileRequest { Path = path }));
    // A null list means the read failed; the fallback text covers a failure that came back
    // without a message.
    if (cards is null) { problem.Text = error ?? "The file could not be read."; return; }

    foreach (var c in cards)
    {
      var inner = new StackPanel();
      inner.Children.Add(new TextBlock { Text = NameOf(c) });
      // Shows the first email, else the first phone, else an empty line.
      inner.Children.Add(new TextBlock { Text = c.Emails.FirstOrDefault()?.Value ?? c.Phones.FirstOrDefault()?.Value ?? "", Foreground = Ui.Secondary, FontSize = Ui.Font(11) });
      var box = new CheckBox { Content = inner, IsChecked = true, Margin = new Thickness(0, 3, 0, 3) };
      box.Click += (_, _) => Counted();
      contacts.Add((box, c));
      list.Children.Add(box);
    }
    if (cards.Count == 0) list.Children.Add(new TextBlock { Text = "There are no contacts in this file.", Foreground = Ui.Secondary });
    Counted();
  }

  async void Add()
  {
    if (account.SelectedItem is not string email) return;
    // Turned off during the request so a second click cannot send the same contacts again; Counted
    // turns it back on afterwards.
    add.IsEnabled = false;
    problem.Text = "";
    var request = new AddContactsRequest
    {
      Email = email,
      Contacts = contacts.Where(x => x.Box.IsChecked == true).Select(x => x.Contact).ToList()
    };
    var (r, error) = await w.TryAsk(v => WorkerApi.AddContactsAsync(v, request));
    if (error is not null) problem.Text = error;
    else if (r is not null) done.Text = $"Added {r.Added}, and merged {r.Merged} with contacts that were there already.";
    // The boxes stay checked after an add, so this re-enables the button with the same count.
    Counted();
  }
}
