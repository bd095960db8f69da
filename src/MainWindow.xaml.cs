using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

/// The window, and what it pulls from the worker to show.
public partial class MainWindow : Lantario.LantarioWindow
{
    /// What a command from the palette, the menu bar or the keys does.
    async void Palette(string c)
    {
        // The selection is read once, before any command runs.
        var chosen = Chosen();
        switch (c)
        {
            case "compose": ComposeNew(); break;
            // Without accounts the palette does not open.
            case "palette": if (status.Accounts.Count > 0) new CommandPalette(this).ShowDialog(); break;
            case "search": Tabs.SelectedIndex = 0; search.Focus(); break;
            case "shortcuts": ShowShortcuts(); break;
            case "subscriptions": new SubscriptionsWindow(this).ShowDialog(); break;
            case "rules": new RulesWindow(this, null).ShowDialog(); break;
            case "encryption": new EncryptionWindow(this).ShowDialog(); break;
            case "programs": new ProgramsWindow(this).Show(); break;
            case "settings": ShowSettings(""); break;
            case "images": ShowSettings("Images"); break;
            case "addins": ShowSettings("Add-ins"); break;
            // Preselects the account only when exactly one row is chosen.
            case "copy": new MigrateWindow(this, chosen.Count == 1 ? chosen[0].Account : "") { Owner = this }.Show(); break;
            case "copyContacts": new ContactsCopyWindow(this, accountShown ?? contacts.Email, null).ShowDialog(); break;
            case "people": new PeopleInMailWindow(this, "people", "").Show(); break;
            case "copyCalendars": new CalendarsCopyWindow(this, accountShown ?? "", null, null).ShowDialog(); break;
            case "pdfs": new PdfSaveWindow(this, accountShown ?? "", "either", "").ShowDialog(); break;
            case "pdf":
                // Needs exactly one chosen row and an available WebView. Otherwise nothing
                // happens.
                if (chosen.Count == 1 && Lantario.LantarioWeb.HasWebView)
                    await MessageView.SavePDF(this, chosen[0].Account, chosen[0].Thread, chosen[0].Subject);
                break;
            case "sync": Ask((v) => WorkerApi.SyncNowAsync(v, new SyncNowRequest { Email = "" }), null); break;
            case "tab:mail": Tabs.SelectedIndex = 0; break;
            case "tab:contacts": Tabs.SelectedIndex = 1; break;
            case "tab:calendar": Tabs.SelectedIndex = 2; break;
            case "tab:files": Tabs.SelectedIndex = 3; break;
            case var m when m == "previous" || m == "next":
                {
                    // Moves the selection one row up or down the list, and gives that row focus.
                    var ordered = items.Where(i => (i is Aisle) == (m == "previous")).ToList();
                    if (ordered.Count == 0) break;
                    var at = messages.SelectedItem as MessageItem;
                    // -1 means nothing usable is selected, so the step above falls back to row 0.
                    var at2 = at == null ? -1 : ordered.IndexOf(at);
                    // An unknown or missing selection starts at the first row, and the index is
                    // clamped at both ends. With 5 rows and row 4 selected, "next" stays on 4.
                    var at1 = at2 < 0 ? 0 : m == "next" ? Math.Min(at2 + 1, ordered.Count - 1) : Math.Max(at2 - 1, 0);
                    messages.SelectedItem = ordered[at1]; messages.ScrollIntoView(ordered[at1]);
                    if (messages.ItemContainerGenerator.ContainerFromItem(ordered[at1]) is ListBoxItem c1) c1.Focus();
                    break;
                }
            case "archive":
            case "unread":
            case "trash":
            case "spam":
            case "read":
                if (chosen.Count > 0) Act(chosen, c, "", true, 1);
                break;
            case "toggleRead":
                // If any chosen row is unread, all of them are marked read. Otherwise all are
                // marked unread.
                if (chosen.Count > 0) Act(chosen, chosen.Any(r => r.Unread) ? "read" : "unread", "", true, 1);
                break;
            case "star":
                // Unstars only when every chosen row is starred. A mixed selection gets starred.
                if (chosen.Count > 0) Act(chosen, chosen.All(r => r.Starred) ? "unstar" : "star", "", true, 1);
                break;
            case "forward":
            case "reply":
            case "replyAll":
                {
                    if (chosen.Count != 1) break;
                    var row = chosen[0];
                    // Answers the last message of the thread, or the row's own id when the thread
                    // lists no messages.
                    var id = row.Messages.LastOrDefault() ?? row.Id;
                    var answer = await Ask(v => WorkerApi.AnswerAsync(v, new AnswerRequest { Email = row.Account, Id = id, How = c }), null);
                    // A null answer opens no compose window.
                    if (answer != null) new Compose(this, row.Account, answer).Show();
                    break;
                }
            default:
                {
                    // go: opens one of the mailboxes of the accounts shown, or of the first ready one.
                    if (!c.StartsWith("go:")) break;
                    // An open mailbox decides which accounts the jump targets.
                    var accounts = mailbox?.Item1;
                    if (accounts == null)
                    {
                        var readyAccounts = Ready("mail");
                        // With more than one ready account, all of them are used. Otherwise only
                        // the first one is used, and the list is empty if none are ready.
                        accounts = readyAccounts != null && readyAccounts.Count > 1 ? readyAccounts : Ready("mail").Take(1).ToList();
                    }
                    // Sidebars are keyed by the account list joined with commas, so the order of
                    // the accounts must match the key.
                    if (sidebars.TryGetValue(string.Join(",", accounts), out var s)
                        && s.Mailboxes.FirstOrDefault(x => "go:" + x.Kind == c) is { } b)
                        OpenMailbox(accounts, b);
                    break;
                }
        }
    }
}
