/*
 * Builds one person's page from the worker's answer. The bare address shows at once, and Load
 * replaces it when the PersonAsync reply arrives. Load clears the stack and, if an answer came
 * back, adds these in order: the title with a 64-pixel avatar, the action buttons, any found
 * section, contact cards, coming events, conversation lines and past events. The clean-up items,
 * thread lines and buttons call back into the MainWindow. A clean-up that reports success calls
 * Load again, which rebuilds every child from a fresh answer.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

// One person's history: the avatar and name, the addresses we hold for them, then their
// contacts, their coming events, their mail, newest thread first, and their past events.
// Selecting a thread opens it.
internal class PersonPanel : StackPanel
{
    public PersonPanel(MainWindow w, string address)
    {
        Margin = new Thickness(28, 20, 28, 20);
        MaxWidth = 760;
        HorizontalAlignment = HorizontalAlignment.Left;
        Children.Add(new TextBlock { Text = address, Foreground = Ui.Secondary });
        // The task is discarded so the constructor returns at once, and the address text stays on
        // screen until Load clears it.
        _ = Load(w, address);
    }

    /// <summary>
    /// Lay out the person's panel in this stack.
    /// </summary>
    private async Task Load(MainWindow w, string address)
    {
        var p = await w.Ask(v => WorkerApi.PersonAsync(v, new()
        {
            Emails = w.MailAccounts(),
            Address = address,
        }));
        // The stack is cleared before the null check, so a missing answer leaves the panel empty
        // rather than still showing the address.
        Children.Clear();
        if (p == null)
        {
            return;
        }

        DockPanel title = new();
        // With a known name the avatar is asked for with "Name <address>", the same form WriteTo
        // puts in the To line; without one, with the bare address.
        AvatarView avatar = new(Avatars.For(p.Name.Length > 0 ? p.Name + " <" + p.Address + ">" : p.Address, w.MailAccounts()), 64)
        {
            Margin = new Thickness(0, 0, 16, 0)
        };
        DockPanel.SetDock(avatar, Dock.Left);
        title.Children.Add(avatar);
        StackPanel names = new() { VerticalAlignment = VerticalAlignment.Center };
        names.Children.Add(new TextBlock
        {
            Text = p.Name.Length > 0 ? p.Name : p.Address,
            FontSize = Ui.Font(24),
            FontWeight = FontWeights.SemiBold,
            TextWrapping = TextWrapping.Wrap,
        });
        names.Children.Add(new TextBlock
        {
            Text = string.Join(", ", p.Addresses),
            Foreground = Ui.Secondary,
            TextWrapping = TextWrapping.Wrap,
        });
        title.Children.Add(names);
        Children.Add(title);

        Children.Add(new TextBlock { Text = p.Line, Margin = new Thickness(0, 4, 0, 6), TextWrapping = TextWrapping.Wrap });

        StackPanel actions = new() { Orientation = System.Windows.Controls.Orientation.Horizontal };
        actions.Children.Add(Ui.Button("Write to Them", () => WriteTo(w, p), ""));
        Button all = Ui.Button("Show All Mail", () => w.OpenFound("", p.Mailbox), "");
        // Show All Mail is enabled only when the received and sent counts add up to more than
        // zero.
        all.IsEnabled = p.Received + p.Sent > 0;
        actions.Children.Add(all);
        ContextMenu cleanUp = new();
        void AddClean(string text, Action go)
        {
            MenuItem item = new() { Header = text };
            item.Click += (_, _) => go();
            cleanUp.Items.Add(item);
        }

        // On success Load runs again with the same address, so the buttons, counts and mail lines
        // are rebuilt to match the mail left after the clean-up. The fourth argument is 0 here and
        // 30 in the older-than-a-month item.
        AddClean("Archive All from Them…", async () => { if (await w.CleanUp(w, w.MailAccounts(), p.Address, 0, "archive")) await Load(w, address); });
        AddClean("Delete All from Them…", async () => { if (await w.CleanUp(w, w.MailAccounts(), p.Address, 0, "trash")) await Load(w, address); });
        AddClean("Make a Rule for Their Mail…", () => new RulesWindow(w, new Rule { From = p.Address }).ShowDialog());
        cleanUp.Items.Add(new Separator());
        AddClean("Delete Theirs Older than a Month…", async () => { if (await w.CleanUp(w, w.MailAccounts(), p.Address, 30, "trash")) await Load(w, address); });
        // The click passed to Ui.Button does nothing; the handler added below opens the menu under
        // this button. The cast needs the button's content to be a TextBlock and throws otherwise.
        Button clean = Ui.Button("Clean Up", () => { }, "");
        ((TextBlock)clean.Content).Text = "Clean Up ▾";
        clean.Click += (_, _) => { cleanUp.PlacementTarget = clean; cleanUp.IsOpen = true; };
        // Clean Up needs received mail, because every item in its menu acts on mail from this
        // address.
        clean.IsEnabled = p.Received > 0;
        actions.Children.Add(clean);
        Children.Add(actions);

        if (PeopleInMailWindow.HasFound(p.Found))
        {
            // The last argument passes whether contact cards will follow this section.
            Children.Add(PeopleInMailWindow.FoundSection(w, p.Found, p.Contacts.Count > 0));
        }

        if (p.Contacts.Count > 0)
        {
            Children.Add(Ui.Heading("Contact Cards"));
            foreach (var c in p.Contacts)
            {
                StackPanel card = new() { Margin = new Thickness(0, 2, 0, 6) };
                // A card of kind "contact" shows just its account, and any other kind is labelled
                // as remembered from mail by that account. With no name the first email is used,
                // or an empty string when there is none.
                card.Children.Add(new TextBlock
                {
                    Text = (c.Name.Length > 0 ? c.Name : c.Emails.FirstOrDefault() ?? "")
                        + "   " + (c.Kind == "contact" ? c.Account : "Remembered from mail by " + c.Account),
                    FontWeight = FontWeights.SemiBold,
                });
                var detail = string.Join(", ", new[] { c.Title, c.Organization }.Where(x => x.Length > 0));
                if (detail.Length > 0)
                {
                    card.Children.Add(new TextBlock { Text = detail, Foreground = Ui.Secondary });
                }

                foreach (var phone in c.Phones)
                {
                    card.Children.Add(new TextBox { Text = phone, Style = Ui.Selectable });
                }

                Children.Add(card);
            }
        }

        // The worker, who knows the dates, hands us only what is still to come.
        Events(w, "Coming Up", p.Upcoming);

        Children.Add(Ui.Heading("Latest Mail"));
        if (p.Conversations.Count == 0)
        {
            Children.Add(new TextBlock { Text = "No mail with them yet.", Foreground = Ui.Secondary });
        }

        foreach (var row in p.Conversations)
        {
            DockPanel line = new() { Margin = new Thickness(0, 2, 0, 2), Cursor = System.Windows.Input.Cursors.Hand };
            TextBlock day = new()
            {
                Text = row.Day.Length > 0 ? row.Day : Format.Local(row.Date).ToString("HH:mm"),
                Foreground = Ui.Secondary,
            };
            DockPanel.SetDock(day, Dock.Right);
            line.Children.Add(day);
            line.Children.Add(new TextBlock { Text = Format.Subject(row.Subject), TextTrimming = TextTrimming.CharacterEllipsis });
            line.MouseLeftButtonUp += (_, _) =>
            {
                // The person's mailbox is recast and narrowed to this one thread. The key and the
                // search both become "thread:" plus the thread id, so the found view lists just
                // that conversation under its formatted subject.
                var thread = Format.Recast<Mailbox>(p.Mailbox);
                thread.Key = "thread:" + row.Thread;
                thread.Name = Format.Subject(row.Subject);
                thread.Kind = "thread";
                thread.Search = "thread:" + row.Thread;
                w.OpenFound(row.Account, thread);
            };
            Children.Add(line);
        }

        Events(w, "Past Events", p.Past);
    }

    /// <summary>
    /// Open a new message to the person, from the account their latest conversation is in,
    /// or from the first mail account when there is none.
    /// </summary>
    private static async void WriteTo(MainWindow w, PersonPage p)
    {
        string? account = p.Conversations.FirstOrDefault()?.Account;
        // An empty account string counts as none, so it falls back to the first mail account, and
        // to an empty string when there are no accounts.
        string email = account != null && account.Length > 0 ? account : w.MailAccounts().FirstOrDefault() ?? "";
        // If the draft request yields nothing, Compose still opens with a new empty Answer
        // addressed to the person.
        var draft = await w.Ask(v => WorkerApi.NewDraftAsync(v, new NewDraftRequest { Email = email })) ?? new Answer();
        draft.To = p.Name.Length > 0 ? p.Name + " <" + p.Address + ">" : p.Address;
        new Compose(w, email, draft).Show();
    }

    /// <summary>
    /// The person's meetings under a heading, one line each: the title and when it starts.
    /// </summary>
    private void Events(MainWindow w, string title, List<PersonEvent> list)
    {
        // An empty list adds nothing, not even the heading.
        if (list.Count == 0)
        {
            return;
        }

        Children.Add(Ui.Heading(title));
        foreach (var e in list)
        {
            var at = Format.Local(e.Start);
            // All-day events show only the local day; others show the local day and time.
            Children.Add(new TextBlock { Text = (e.Summary.Length > 0 ? e.Summary : "(no title)") + "    " + (e.AllDay ? Format.Day(at, true) : Format.DayAndTime(at)) });
        }
    }
}
