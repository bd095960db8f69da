/*
 * Shows and edits the mail rules kept by the worker by swapping the window's single content host
 * between a list page and an edit page. ShowList fetches the rules through the main window's Ask
 * and builds one row per rule. Each row has an on toggle, a dry-run-then-confirm run on the inbox,
 * edit and delete. Edit builds a form from one rule and saves it with TryAsk. It stays on the form
 * to show any problems the save returns, and otherwise goes back to the list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Lantario;

namespace Vellenor;

/// <summary>
/// The rules window: a list, a new, edit, delete, and run of one on the INBOX.
/// </summary>
internal class RulesWindow : Window
{
    /// <summary>
    /// The main window, which owns this one and through which the worker calls, the account list
    /// and the folder list are all fetched.
    /// </summary>
    private readonly MainWindow w;
    /// <summary>
    /// One panel reused by every list showing; ShowList clears it and moves it into a new scroll
    /// viewer each time.
    /// </summary>
    private readonly StackPanel list = new();
    /// <summary>
    /// The single content host; ShowList and Edit each replace what it shows.
    /// </summary>
    private readonly ContentControl body = new();

    /// <summary>
    /// <paramref name="start"/> opens one already being edited, else the list.
    /// </summary>
    public RulesWindow(MainWindow w, Rule? start = null)
    {
        this.w = w;
        // Setting the owner is what lets CenterOwner place this window over the main window.
        Owner = w;
        Title = "Rules";
        Width = 620;
        Height = 560;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Content = body;
        // Starting on Loaded lets the window appear before the worker is asked for rules; a start
        // rule skips the list and opens straight into its form.
        Loaded += async (_, _) =>
        {
            if (start != null)
                Edit(start);
            else
                await ShowList();
        };
    }

    /// <summary>Rebuild the list of rules.</summary>
    private async Task ShowList()
    {
        var page = new DockPanel { Margin = new Thickness(16) };
        var intro = new TextBlock
        {
            Text = "Rules run on this computer as mail comes into an inbox, for " +
                   "every kind of account, while vellenor is running. A rule can " +
                   "also be run on the mail in the inbox now.",
            TextWrapping = TextWrapping.Wrap,
            Foreground = Ui.Secondary,
            Margin = new Thickness(0, 0, 0, 8),
        };
        DockPanel.SetDock(intro, Dock.Top);
        page.Children.Add(intro);
        var add = Ui.Button("New Rule…", () => Edit(new Rule()));
        add.HorizontalAlignment = HorizontalAlignment.Left;
        DockPanel.SetDock(add, Dock.Bottom);
        page.Children.Add(add);
        // Without clearing, the rows from the previous showing would stay above the new ones.
        list.Children.Clear();
        // The list is let go by the scroll viewer of the last showing, which still holds it.
        if (list.Parent is ScrollViewer old) old.Content = null;
        page.Children.Add(new ScrollViewer
        {
            Content = list,
            VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
        });
        body.Content = page;
        // A null answer is treated as an empty list, so the empty message appears instead of a
        // blank page.
        var rules = await w.Ask(v => WorkerApi.RulesAsync(v)) ?? new List<Rule>();
        if (rules.Count == 0)
            list.Children.Add(new TextBlock { Text = "There are no rules yet.", Foreground = Ui.Secondary });
        foreach (var rule in rules)
        {
            var row = new DockPanel { Margin = new Thickness(0, 4, 0, 4) };
            var on = new CheckBox
            {
                IsChecked = !rule.Off,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 8, 0),
                ToolTip = "On",
            };
            on.Click += async (_, _) =>
            {
                // The toggle saves a copy of the whole rule with only Off changed, so the other
                // fields are sent back as they were loaded. The row is not rebuilt, so once saved
                // the local rule takes the new Off value, which Edit then starts from.
                var changed = Format.Recast<SaveRuleRequest>(rule);
                changed.Off = !(on.IsChecked ?? false);
                if (await w.Ask(v => WorkerApi.SaveRuleAsync(v, changed)) != null) rule.Off = changed.Off;
            };
            DockPanel.SetDock(on, Dock.Left);
            row.Children.Add(on);
            var buttons = new StackPanel { Orientation = Orientation.Horizontal };
            DockPanel.SetDock(buttons, Dock.Right);
            buttons.Children.Add(Ui.Button("Run on Inbox…", async () =>
            {
                // A dry run first, said before anything moves.
                var emails = w.MailAccounts();
                var check = await w.Ask(v => WorkerApi.RunRuleAsync(v,
                    new RunRuleRequest { Id = rule.Id, Emails = emails, DryRun = true }));
                // A null dry run ends here with nothing moved, a count of zero gets its own
                // message, and otherwise the dry run's Words are shown and only OK goes on.
                if (check == null) return;
                if (check.Count == 0)
                {
                    MessageBox.Show(this, "There is no mail in the inbox to which the rule applies.", "Rules");
                    return;
                }
                if (MessageBox.Show(this, check.Words, "Run the Rule",
                        MessageBoxButton.OKCancel) != MessageBoxResult.OK)
                    return;
                // The same request without DryRun, so this time the mail is actually acted on.
                var done = await w.Ask(v => WorkerApi.RunRuleAsync(v,
                    new RunRuleRequest { Id = rule.Id, Emails = emails }));
                if (done != null)
                    MessageBox.Show(this, done.Words, "Rules");
            }));
            buttons.Children.Add(Ui.Button("Edit…", () => Edit(rule)));
            buttons.Children.Add(Ui.Button("Delete", async () =>
            {
                // The list is reloaded from the worker after the delete whatever it answered, so
                // the rows match what is stored.
                await w.Ask(v => WorkerApi.DeleteRuleAsync(v, new DeleteRuleRequest { Id = rule.Id }));
                await ShowList();
            }));
            row.Children.Add(buttons);
            var text = new StackPanel();
            text.Children.Add(new TextBlock { Text = rule.Name, TextWrapping = TextWrapping.Wrap });
            text.Children.Add(new TextBlock
            {
                Text = rule.Account.Length > 0 ? rule.Account : "Every account",
                Foreground = Ui.Secondary,
                FontSize = Ui.Font(11),
            });
            row.Children.Add(text);
            list.Children.Add(row);
        }
    }

    /// <summary>Edit one; everything the rule does, with its tests up front.</summary>
    private void Edit(Rule r)
    {
        var panel = new StackPanel { Margin = new Thickness(16) };
        panel.Children.Add(new TextBlock { Text = "For mail", FontWeight = FontWeights.SemiBold });
        // The first choice has an empty value standing for every account, followed by each mail
        // account as both value and label.
        var account = Ui.Choices(new[] { ("", "Every account") }.Concat(w.MailAccounts().Select(e => (e, e))), r.Account);
        account.Margin = new Thickness(0, 4, 0, 0);
        // With one account or none the chooser is built but not shown, and Save still reads its
        // starting value, the rule's own account.
        if (w.MailAccounts().Count > 1)
            panel.Children.Add(account);
        TextBox box(string title, string value, string hint)
        {
            panel.Children.Add(new TextBlock { Text = title, Margin = new Thickness(0, 6, 0, 2) });
            var b = new TextBox { Text = value, ToolTip = hint };
            panel.Children.Add(b);
            return b;
        }
        CheckBox check(string title, bool value)
        {
            var c = new CheckBox { Content = title, IsChecked = value, Margin = new Thickness(0, 4, 0, 0) };
            panel.Children.Add(c);
            return c;
        }
        var from = box("From", r.From, "An address or a name");
        var to = box("To", r.To, "An address or a name");
        var subject = box("Subject", r.Subject, "Words in the subject");
        var files = check("With files attached", r.HasFiles);
        panel.Children.Add(new TextBlock { Text = "Do this", FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 12, 0, 0) });
        panel.Children.Add(new TextBlock { Text = "Move to", Margin = new Thickness(0, 6, 0, 2) });
        var folders = w.FolderNames();
        // A rule may name a folder that is not among the current names; it is added so the chooser
        // can still hold and show the rule's target.
        if (r.MoveTo.Length > 0 && !folders.Contains(r.MoveTo))
            folders.Add(r.MoveTo);
        var move = Ui.Choices(new[] { ("", "Leave it where it is") }.Concat(folders.Select(f => (f, f))), r.MoveTo);
        AutomationProperties.SetName(move, "Move to");
        panel.Children.Add(move);
        var archive = check("Archive it", r.Archive);
        var trash = check("Move it to the trash", r.Trash);
        // Keeps the actions consistent: with trash checked both move and archive are disabled, and
        // otherwise archive is enabled only when move is left at the empty choice. For example,
        // with trash off, choosing a folder disables archive, and going back to leaving it where
        // it is enables archive again.
        void select()
        {
            // Trashed is not archived: it leaves the inbox already.
            move.IsEnabled = !(trash.IsChecked ?? false);
            archive.IsEnabled = !(trash.IsChecked ?? false) && Ui.Chosen(move) == "";
        }
        trash.Click += (_, _) => select();
        move.SelectionChanged += (_, _) => select();
        // Run once so the enabled states match the loaded rule before any click.
        select();
        var read = check("Mark it read", r.MarkRead);
        var star = check("Star it", r.Star);
        var name = box("Name, said for you if left empty", r.Name, "");
        var problem = new TextBlock { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 0) };
        panel.Children.Add(problem);
        var buttons = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            HorizontalAlignment = HorizontalAlignment.Right,
            Margin = new Thickness(0, 10, 0, 0),
        };
        // Cancel drops the form's edits and rebuilds the list from the worker.
        buttons.Children.Add(Ui.Button("Cancel", async () => await ShowList()));
        buttons.Children.Add(Ui.Button("Save", async () =>
        {
            // The request carries the rule's Id, so saving edits that rule rather than making
            // another; a new rule brings whatever Id a fresh Rule has.
            var rule = new SaveRuleRequest
            {
                Id = r.Id,
                Name = name.Text,
                Account = Ui.Chosen(account),
                From = from.Text,
                To = to.Text,
                Subject = subject.Text,
                HasFiles = files.IsChecked ?? false,
                MoveTo = Ui.Chosen(move),
                Archive = archive.IsChecked ?? false,
                Trash = trash.IsChecked ?? false,
                MarkRead = read.IsChecked ?? false,
                Star = star.IsChecked ?? false,
                Off = r.Off,
            };
            // On problems the form stays open with the text shown so the user can correct it;
            // otherwise the list is rebuilt and shows the saved rule.
            var (_, problems) = await w.TryAsk(v => WorkerApi.SaveRuleAsync(v, rule));
            if (problems != null)
                problem.Text = problems;
            else
                await ShowList();
        }));
        panel.Children.Add(buttons);
        // The form is wrapped in a scroll viewer so its lower fields and the buttons stay
        // reachable in the 560-high window.
        body.Content = new ScrollViewer { Content = panel, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
    }
}
