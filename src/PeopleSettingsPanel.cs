/*
 * Builds a scrolling settings panel for People that edits a private copy of the People settings
 * and sends the whole copy to the worker through Save after each change. Control handlers write
 * into that copy and then call Save, which reads the list names from their box, carries over the
 * four bars from the current status, and shows any error text. DrawRules rebuilds one group per
 * rule from settings.Rules whenever a rule is added or removed, and each group asks the worker how
 * many people pass, enabling Add them now only when someone does. The account ticks under Keep
 * this list up to date skip the copy and go straight to the worker.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

/// <summary>The panel for People: where their contacts go, which mail is read, and the rules
/// that add people without asking.</summary>
internal class PeopleSettingsPanel : ScrollViewer
{

	private readonly MainWindow w;
	/// <summary>
	/// Kept so that DrawRules, which runs again after the constructor, can fill each rule's own
	/// account box.
	/// </summary>
	private readonly List<string> contactAccounts;
	private readonly PeopleConfig settings;
	private readonly TextBox listNames;
	private readonly TextBlock accountCaption;
	private readonly StackPanel rulesBox;
	private readonly TextBlock rulesCaption;
	private readonly TextBlock said;
	private readonly TextBlock problem;
	/// <summary>
	/// Save returns at once until this is set, and it is set only after every control the panel
	/// reads has been built.
	/// </summary>
	private bool loaded;

	public PeopleSettingsPanel(PeopleInMailWindow d, MainWindow w)
	{
		this.w = w;
		contactAccounts = d.ContactAccounts;
		// A copy, so an edit that is not saved yet leaves no trace in the status already on
		// screen when this panel is shut and built again.
		settings = Format.Recast<PeopleConfig>(w.Status.People);
		VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
		StackPanel rows = new();
		Content = rows;
		accountCaption = new TextBlock { Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap };
		rulesBox = new StackPanel();
		rulesCaption = new TextBlock { Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap };
		said = new TextBlock { TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
		problem = new TextBlock { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };

		rows.Children.Add(Ui.Heading("Where new contacts go"));
		ComboBox account = new() { Margin = new Thickness(0, 0, 0, 4) };
		account.Items.Add(new ComboBoxItem { Content = "Each account's own contacts", Tag = "" });

		foreach (string a in d.ContactAccounts)
			account.Items.Add(new ComboBoxItem { Content = a, Tag = a });
		// Item 0 is the "own contacts" entry, so list index i becomes item i + 1; an account not
		// in the list gives IndexOf -1, hence 0, the first item.
		account.SelectedIndex = Math.Max(0, 1 + d.ContactAccounts.IndexOf(settings.Account));

		// An empty account always means item 0, even if the account list happened to hold an empty
		// string.
		if (settings.Account.Length == 0) account.SelectedIndex = 0;
		// The handler is attached after the first selection is made, so filling the box raises no
		// Save.
		account.SelectionChanged += (_, _) => { settings.Account = Ui.Chosen(account, ""); Save(); };
		rows.Children.Add(account);
		rows.Children.Add(accountCaption);

		// The typed names are not copied into settings on each edit; Save and RuleSentence read
		// this box each time, so any Save picks up its current text.
		listNames = new TextBox { Text = string.Join(", ", settings.Lists), Margin = new Thickness(0, 8, 0, 0) };
		listNames.LostFocus += (_, _) => Save();
		rows.Children.Add(new TextBlock { Text = "Lists for new contacts, separated by commas", Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, Margin = new Thickness(0, 8, 0, 0) });
		rows.Children.Add(listNames);
		rows.Children.Add(Tick("Also a list named after their company", settings.ByDomain, on => { settings.ByDomain = on; Save(); }));
		// The tick shows the opposite of NoLinkedInURLs: ticked means the flag is false.
		rows.Children.Add(Tick("Keep LinkedIn links from signatures", !settings.NoLinkedInURLs, on => { settings.NoLinkedInURLs = !on; Save(); }));

		rows.Children.Add(Ui.Heading("Which mail is read"));
		TextBox since = new() { Text = settings.Since, Margin = new Thickness(0, 4, 0, 0) };
		// Only trimmed here; no date check is made before it is saved.
		since.LostFocus += (_, _) => { settings.Since = since.Text.Trim(); Save(); };
		rows.Children.Add(new TextBlock { Text = "Only mail since this date, such as 2024-01-01, or blank for all mail", Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, Margin = new Thickness(0, 8, 0, 0) });
		rows.Children.Add(since);
		rows.Children.Add(Ui.Caption("How many messages each way a person needs, whether they wrote back and how likely a person they must be are set in the bar above the People list, and kept.", true));

		rows.Children.Add(Ui.Heading("Keep this list up to date"));
		// Only accounts with a folder, not in the "choosing" state and with mail among their parts
		// get a tick.
		foreach (AccountStatus a in w.Status.Accounts.Where(a => a.Dir.Length > 0 && a.State != "choosing" && a.Parts.Mail))
		{
			string email = a.Email;
			// These ticks are sent straight to the worker with Ask, not through the settings copy
			// or Save, so the problem line is not touched by them.
			rows.Children.Add(Tick(email, a.KeepPeople, on => w.Ask(
				v => WorkerApi.SetAccountPeopleAsync(v, new SetAccountPeopleRequest { Email = email, Settings = new AccountPeople { Keep = on } }))));
		}
		rows.Children.Add(Ui.Caption("Read new mail for people as it arrives, so that this list is ready when you open it. This only finds people. Nobody is added to your contacts unless a rule below adds them.", true));

		rows.Children.Add(Ui.Heading("Add people without asking"));
		rows.Children.Add(rulesBox);
		// A new rule starts at 3 sent, 0 received and 1 reply, and the groups are redrawn so it
		// appears last.
		Button add = Ui.Button("Add Rule", () => { settings.Rules.Add(new AddRule { MinSent = 3, MinReplies = 1 }); DrawRules(); Save(); });
		add.HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
		add.Margin = new Thickness(0, 8, 0, 0);
		rows.Children.Add(add);
		rows.Children.Add(rulesCaption);
		rows.Children.Add(said);
		rows.Children.Add(problem);
		loaded = true;
		DrawRules();
		Captions();
	}

	/// <summary>One group per rule: its bars, where it adds a person, and how many already
	/// qualify, with an Add Them Now that asks again before anyone is added.</summary>
	private void DrawRules()
	{
		// Every group is rebuilt, so the index each one captured always matches its rule's place
		// in settings.Rules after an add or a removal.
		rulesBox.Children.Clear();
		for (int index = 0; index < settings.Rules.Count; index++)
		{
			// The handlers below keep this pass's own copy; the loop variable is one for all passes.
			int at = index;
			AddRule r = settings.Rules[index];
			StackPanel group = new() { Margin = new Thickness(0, 0, 0, 8) };
			if (index > 0) group.Children.Add(new Separator { Margin = new Thickness(0, 4, 0, 8) });
			TextBlock sentence = new() { Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 0) };
			TextBlock passing = new() { Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, VerticalAlignment = System.Windows.VerticalAlignment.Center };
			// Replaced by each Count; AddNow reads whatever the last finished count left here.
			var matches = new List<FoundPerson>();
			// The button does nothing on its own; its real click handler is attached further down,
			// once AddNow is declared.
			Button addNow = Ui.Button("Add them now…", () => { });
			addNow.ToolTip = "Add everyone who passes this rule now, those who passed before it was made included";
			addNow.IsEnabled = false;
			addNow.Margin = new Thickness(8, 0, 0, 0);
			ComboBox either = new() { Margin = new Thickness(0, 4, 0, 0), HorizontalAlignment = System.Windows.HorizontalAlignment.Left };
			either.Items.Add(new ComboBoxItem { Content = "Either is enough" });
			either.Items.Add(new ComboBoxItem { Content = "Both are needed" });
			either.SelectedIndex = r.Either ? 0 : 1;

			// How many qualifying rows are found again after every change to a bar.
			async Task Count()
			{
				// With both bars at zero no request is made and nobody passes, whatever the
				// replies, domains and other marks say.
				if (r.MinSent <= 0 && r.MinReceived <= 0)
				{
					matches = new List<FoundPerson>();
				}
				else
				{
					(List<FoundPerson>? found, string? _) = await w.TryAsk(v => WorkerApi.PeopleRuleMatchesAsync(v, new PeopleRuleMatchesRequest { Rule = r }));
					// A failed request counts as nobody passing, which disables Add them now; its
					// error text is dropped.
					matches = found ?? new List<FoundPerson>();
				}

				// N0 groups the digits, so 1234 matches read "1,234 people pass this rule now." in
				// an English culture.
				passing.Text = matches.Count == 0 ? "Nobody passes this rule now."
					: matches.Count == 1 ? "One person passes this rule now."
					: $"{matches.Count:N0} people pass this rule now.";
				addNow.IsEnabled = matches.Count > 0;
			}

			void RuleChanged()
			{
				// Save is started without being awaited and then Count is started, so the two
				// requests may be under way together.
				either.Visibility = r.MinSent > 0 && r.MinReceived > 0 ? Visibility.Visible : Visibility.Collapsed;
				sentence.Text = RuleSentence(r);
				Save();
				_ = Count();
			}

			// Either way of meeting the two bars is offered, and it is only asked once both
			// are set.
			group.Children.Add(Number("At least this many messages sent to them", (int)r.MinSent, 0, n => { r.MinSent = n; RuleChanged(); }));
			group.Children.Add(Number("At least this many messages from them", (int)r.MinReceived, 0, n => { r.MinReceived = n; RuleChanged(); }));
			// Index 0 is "Either is enough", which sets Either to true.
			either.SelectionChanged += (_, _) => { r.Either = either.SelectedIndex == 0; RuleChanged(); };
			group.Children.Add(either);
			group.Children.Add(Number("Of the messages from them, at least this many replies to yours", (int)r.MinReplies, 0, n => { r.MinReplies = n; RuleChanged(); }));

			// Separated by commas, matched where a domain is written or at the end of an
			// address.
			TextBox domains = new() { Text = string.Join(", ", r.Domains), Margin = new Thickness(0, 4, 0, 0) };
			domains.LostFocus += (_, _) => { r.Domains = PeopleInMailWindow.SplitLists(domains.Text).ToList(); RuleChanged(); };
			group.Children.Add(new TextBlock { Text = "Only people at these domains, separated by commas, or blank for everyone", Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, Margin = new Thickness(0, 8, 0, 0) });
			group.Children.Add(domains);
			group.Children.Add(Tick("Not people at free mail services", r.NotPublicMail, on => { r.NotPublicMail = on; RuleChanged(); }));
			group.Children.Add(Tick("Only people met in a calendar event", r.Met, on => { r.Met = on; RuleChanged(); }));

			// Where a person who passes ends up.
			WrapPanel destination = new() { Margin = new Thickness(0, 8, 0, 0) };
			destination.Children.Add(new TextBlock { Text = "Into", Foreground = Ui.Secondary, VerticalAlignment = System.Windows.VerticalAlignment.Center, Margin = new Thickness(0, 0, 8, 0) });
			ComboBox account = new() { VerticalAlignment = System.Windows.VerticalAlignment.Center };
			account.Items.Add(new ComboBoxItem { Content = "The account above", Tag = "" });
			foreach (string a in contactAccounts) account.Items.Add(new ComboBoxItem { Content = a, Tag = a });
			// Same indexing as the panel's own account box: the empty Tag stands for the account
			// chosen above.
			account.SelectedIndex = Math.Max(0, 1 + contactAccounts.IndexOf(r.Account));
			if (r.Account.Length == 0) account.SelectedIndex = 0;
			account.SelectionChanged += (_, _) => { r.Account = Ui.Chosen(account, ""); RuleChanged(); };
			destination.Children.Add(account);
			TextBox lists = new() { Text = string.Join(", ", r.Lists), Width = 240, Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = System.Windows.VerticalAlignment.Center,
				ToolTip = "Lists for this rule, or blank for the lists above" };
			lists.LostFocus += (_, _) => { r.Lists = PeopleInMailWindow.SplitLists(lists.Text).ToList(); RuleChanged(); };
			destination.Children.Add(lists);
			group.Children.Add(destination);
			group.Children.Add(sentence);

			// Removing or adding anyone is put back by Undo in the bar above the list.
			async void AddNow()
			{
				// At most 20 names are listed, using the address where a name is empty; 23 matches
				// give 20 lines and "and 3 more".
				List<string> names = matches.Take(20).Select(p => p.Name.Length > 0 ? p.Name : p.Address).ToList();
				string more = matches.Count > 20 ? $"\nand {matches.Count - 20:N0} more" : "";
				string ask = "Everyone who passes this rule now is added to your contacts, those who passed before the rule was made included. Undo takes it back.\n\n"
					+ string.Join("\n", names) + more;
				if (MessageBox.Show(w, ask, matches.Count == 1 ? "Add one person now" : $"Add {matches.Count:N0} people now",
						MessageBoxButton.OKCancel, MessageBoxImage.Question) != MessageBoxResult.OK) return;
				// The mark is read before the request and handed to OfferUndo afterwards, whether
				// the request worked or not.
				long mark = w.UndoMark;
				(AddedPeople? added, string? bad) = await w.TryAsk(v => WorkerApi.AddRuleNowAsync(v, new AddRuleNowRequest { Index = at }));

				if (added != null)
				{
					said.Text = added.Added == 1 ? "One contact was added. Undo takes it back." : $"{added.Added:N0} contacts were added. Undo takes them back.";
					said.Visibility = Visibility.Visible;
					// Problems are joined with spaces; an empty list hides the line again.
					problem.Text = string.Join(" ", added.Problems);
					problem.Visibility = added.Problems.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
				}
				else
				{
					// On failure the said line keeps whatever it showed before.
					problem.Text = bad ?? "";
					problem.Visibility = Visibility.Visible;
				}

				await w.OfferUndo(mark);
				// Counted again, as the people just added may no longer pass.
				await Count();
			}

			DockPanel foot = new() { Margin = new Thickness(0, 6, 0, 0) };
			Button remove = Ui.Button("Remove Rule", () =>
			{
				// Removing shifts every later rule down by one, so the groups are redrawn and take
				// their new indexes.
				settings.Rules.RemoveAt(at);
				DrawRules();
				Save();
			});
			// Remove is docked rightmost and Add them now to its left; passing, added last, fills
			// the rest of the row.
			DockPanel.SetDock(remove, Dock.Right);
			foot.Children.Add(remove);
			addNow.Click += (_, _) => AddNow();
			DockPanel.SetDock(addNow, Dock.Right);
			foot.Children.Add(addNow);
			foot.Children.Add(passing);
			group.Children.Add(foot);
			rulesBox.Children.Add(group);

			// Until both bars are set the two ways of meeting them read the same, so the offer
			// of it is not shown.
			either.Visibility = r.MinSent > 0 && r.MinReceived > 0 ? Visibility.Visible : Visibility.Collapsed;
			sentence.Text = RuleSentence(r);
			// Each group starts its first count as soon as it is drawn.
			_ = Count();
		}

		// The caption depends only on whether any rule exists.
		rulesCaption.Text = settings.Rules.Count == 0 ? "No rule is set, so nobody is added without asking. A rule adds the people who pass its bar once they do, into the account and lists it names."
			: "Only people who pass a rule after it is made are added by it. Everyone else stays in this list for you to review, unless you press Add them now. Each addition is listed under Added by vellenor, where Undo takes it back.";
	}

	/// <summary>A sentence that says what a rule does.</summary>
	private string RuleSentence(AddRule r)
	{
		// For MinSent 3, MinReceived 1, Either false, MinReplies 1, no marks, no account and lists
		// "Clients", the result is "People you have written to 3 times and who have written to you
		// once and who have replied at least once are added to Clients in the account's contacts
		// without asking."
		string sent = r.MinSent == 0 ? "" : $"you have written to {(r.MinSent == 1 ? "once" : $"{r.MinSent} times")}";
		string got = r.MinReceived == 0 ? "" : $"who have written to you {(r.MinReceived == 1 ? "once" : $"{r.MinReceived} times")}";
		string who = sent.Length > 0 && got.Length > 0 ? $"People {sent} {(r.Either ? "or" : "and")} {got}" : sent.Length > 0 ? $"People {sent}" : got.Length > 0 ? $"People {got}" : "People";
		if (r.MinReplies > 0) who += $" and who have replied {(r.MinReplies == 1 ? "at least once" : $"at least {r.MinReplies} times")}";
		var marks = new List<string>();
		if (r.Domains.Count > 0) marks.Add("at " + string.Join(" or ", r.Domains));
		if (r.NotPublicMail) marks.Add("not at a free mail service");
		if (r.Met) marks.Add("whom you have met");
		// The marks end with a comma so the sentence reads on to "are added".
		if (marks.Count > 0) who += ", " + string.Join(", ", marks) + ",";
		// The rule's own account comes first, then the panel's account, then a phrase for each
		// account's own contacts.
		string account = r.Account.Length > 0 ? r.Account : settings.Account.Length > 0 ? settings.Account : "the account's contacts";
		// Without lists of its own a rule uses the list box as it stands, which may be typed but
		// not yet saved.
		string[] lists = r.Lists.Count > 0 ? r.Lists.ToArray() : PeopleInMailWindow.SplitLists(listNames.Text);
		string where = lists.Length == 0 ? account : string.Join(" and ", lists) + " in " + account;
		return who + " are added to " + where + " without asking.";
	}

	/// <summary>A check box whose text wraps, reporting each click.</summary>
	private static CheckBox Tick(string text, bool on, Action<bool> changed)
	{
		CheckBox box = new() { Content = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap }, IsChecked = on, Margin = new Thickness(0, 6, 0, 0) };
		// Click fires only on a user's click, not when IsChecked is set in code; a null state
		// counts as unticked.
		box.Click += (_, _) => changed(box.IsChecked.GetValueOrDefault());
		return box;
	}

	/// <summary>A number box with its text, taking a whole number from the least up to 50 and
	/// showing the last accepted value again otherwise.</summary>
	private static DockPanel Number(string text, int value, int least, Action<int> changed)
	{
		DockPanel row = new() { Margin = new Thickness(0, 4, 0, 0) };
		TextBox box = new() { Text = value.ToString(), Width = 48, TextAlignment = TextAlignment.Right };
		// The captured value parameter holds the last accepted number and is updated on each
		// accept.
		box.LostFocus += (_, _) =>
		{
			// Anything not a whole number from the least up to 50 is refused; the box shows the
			// last accepted value again, which is the one the rule holds.
			if (int.TryParse(box.Text, out int n) && n >= least && n <= 50)
			{
				// With least 0, "7" is accepted and passed on, while "-1", "51" or "abc" put the
				// last accepted number back and report nothing.
				value = n;
				changed(n);
				return;
			}
			box.Text = value.ToString();
		};
		DockPanel.SetDock(box, Dock.Right);
		row.Children.Add(box);
		row.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, VerticalAlignment = System.Windows.VerticalAlignment.Center });
		return row;
	}

	/// <summary>A caption that says where new contacts go.</summary>
	private void Captions()
	{
		// Called from Save as well, so the caption follows every account change.
		accountCaption.Text = settings.Account.Length == 0 ? "Each person goes into the contacts of the account that holds their mail, or the one with more of it."
			: $"Everyone goes into {settings.Account}.";
	}

	/// <summary>Saves the settings as the controls hold them, keeping the bars set above the
	/// People list as they stand.</summary>
	private async void Save()
	{
		// The constructor's own setup must not send settings before every control exists.
		if (!loaded) return;
		settings.Lists = PeopleInMailWindow.SplitLists(listNames.Text).ToList();
		PeopleConfig old = w.Status.People;
		// The four bars are taken from the current status, so values set in the bar above the
		// People list since this panel opened are not overwritten by this copy's older ones.
		settings.MinSent = old.MinSent;
		settings.MinReceived = old.MinReceived;
		settings.WroteBack = old.WroteBack;
		settings.MinLikely = old.MinLikely;
		Captions();
		(Status? _, string? bad) = await w.TryAsk(v => WorkerApi.SetPeopleSettingsAsync(v, new SetPeopleSettingsRequest { Settings = settings }));
		problem.Text = bad ?? "";
		// A successful save clears any earlier error, including one left by Add them now.
		problem.Visibility = bad == null ? Visibility.Collapsed : Visibility.Visible;
	}
}
