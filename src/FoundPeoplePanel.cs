/*
 * Lists the people, or with the business flag the shops and services, that a worker request finds
 * in the mail but not in the contacts, and lets the user tick them and then add them to a contact
 * account or set them aside. Every filter control feeds Filter, Load sends that filter and keeps
 * the reply in found, and Draw rebuilds the rows from it. Ticks live in the ticked set, keyed by
 * each person's main address, so they survive redraws; Buttons then brings the buttons and company
 * ticks into line with that set. Selecting a row fills the inspector, and Fill adds signatures and
 * a photo later, dropping them if the selection has moved on. Add, SetAside, Bring Back and Not
 * the same person each change the data on the worker and then call Load again.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using Lantario;

namespace Vellenor;

/// <summary>Contacts found in the mail that are not in any of the contact account's contacts, and those
/// set aside out of the way.</summary>
internal class FoundPeoplePanel : DockPanel
{
	private readonly PeopleInMailWindow d;
	private readonly MainWindow w;
	private readonly bool businesses;
	private readonly ComboBox order = new() { VerticalAlignment = VerticalAlignment.Center };
	private readonly ComboBox direction = new() { VerticalAlignment = VerticalAlignment.Center, Margin = new(8, 0, 0, 0) };
	/// <summary>
	/// Only shown when there is more than one mail account; its first item's empty Tag is what
	/// Filter sends as From to mean all accounts.
	/// </summary>
	private readonly ComboBox from = new() { VerticalAlignment = VerticalAlignment.Center, MaxWidth = 270, ToolTip = "Only the people in one account's mail. Anyone in the contacts of any account is still left out." };
	private readonly CheckBox lists = new() { Content = "Include mailing lists", VerticalAlignment = VerticalAlignment.Center, ToolTip = "Also show newsletters and mailing lists" };
	private readonly CheckBox showSetAside = new() { Content = "Show people set aside", VerticalAlignment = VerticalAlignment.Center, Margin = new(12, 0, 0, 0), ToolTip = "Also show, greyed, the people you decided not to add" };
	private readonly CheckBox newOnly = new() { Content = "Only new since I last looked", VerticalAlignment = VerticalAlignment.Center, Margin = new(12, 0, 0, 0), ToolTip = "Only people first shown since you opened this window" };
	private readonly CheckBox byCompany = new() { Content = "Group by company", VerticalAlignment = VerticalAlignment.Center, Margin = new(12, 0, 0, 0), ToolTip = "One section per domain, with a tick that selects everyone at it" };
	private readonly CheckBox wroteBack = new() { Content = "Only people who wrote back", VerticalAlignment = VerticalAlignment.Center, Margin = new(12, 0, 0, 0), ToolTip = "Only people the accounts have written to, or who wrote in a conversation the accounts began" };
	/// <summary>
	/// Thresholds for the bar. They are read from the saved people settings, changed only by the
	/// steppers, and saved again by BarChanged.
	/// </summary>
	private int minSent, minReceived, minLikely;
	/// <summary>
	/// How many people one request asks for. Show More raises it by 200 and it is never lowered, so
	/// later reloads keep the longer list.
	/// </summary>
	private int limit = 200;
	/// <summary>
	/// The moment the panel was made, in Unix milliseconds. It is sent as Opened with every filter,
	/// so Only new and the new badge are measured from this moment and not from the previous
	/// request.
	/// </summary>
	private readonly long opened = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
	private readonly TextBox search = new() { Width = 200, Margin = new(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center };
	private readonly TextBlock problem = new() { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
	private readonly TextBlock reading = new() { Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
	private readonly TextBlock said = new() { TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
	private readonly ListBox list = new() { BorderThickness = new(0), HorizontalContentAlignment = HorizontalAlignment.Stretch };
	private readonly TextBlock count = new() { Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, VerticalAlignment = VerticalAlignment.Center };
	private readonly Button select, setAside, setAsideAll;
	private readonly ScrollViewer inspector = new() { Width = 320, VerticalScrollBarVisibility = ScrollBarVisibility.Auto, Margin = new(12, 0, 0, 0) };
	private readonly ComboBox account = new() { VerticalAlignment = VerticalAlignment.Center };
	private readonly TextBox listNames = new() { VerticalAlignment = VerticalAlignment.Center, Margin = new(8, 0, 0, 0), ToolTip = "Lists for new contacts, separated by commas" };
	private readonly CheckBox byDomain = new() { Content = "Also a list named after their company", VerticalAlignment = VerticalAlignment.Center };
	private readonly Button add;
	private readonly Merging.Bar progress;
	private PeopleFound? found;
	/// <summary>
	/// Main addresses of ticked people. Load cuts it down to the people in the latest result, so
	/// Select All, Add and Set Aside never act on someone who is no longer listed.
	/// </summary>
	private readonly HashSet<string> ticked = [];
	/// <summary>
	/// Row checkbox for each main address. Draw rebuilds it, and it lets a company tick update the
	/// row boxes without a full redraw.
	/// </summary>
	private readonly Dictionary<string, CheckBox> rowTicks = [];
	/// <summary>
	/// Every company header tick, with the addresses under it. Buttons re-checks each one whenever
	/// the ticks change.
	/// </summary>
	private readonly List<(CheckBox Tick, HashSet<string> Addresses)> companyTicks = [];
	/// <summary>
	/// Names typed in the inspector, by main address. They outlive redraws and reloads, override
	/// the found name in rows and become the name sent by Add.
	/// </summary>
	private readonly Dictionary<string, string> names = [];
	/// <summary>
	/// The address shown in the inspector now. Fill compares against it after each await and drops
	/// results for a person no longer selected.
	/// </summary>
	private string chosen = "";
	/// <summary>
	/// True while an add request runs. Buttons then disables Add and shows Adding….
	/// </summary>
	private bool adding;

	public FoundPeoplePanel(PeopleInMailWindow d, MainWindow w, bool business = false)
	{
		this.d = d; this.w = w; this.businesses = business;
		var c = w.Status.People;
		// The item order must match the keywords in Filter's Order array, because the selected
		// index is what picks the keyword.
		foreach (var item in new[] { "Closest first", "Most recent first", "Most mail first", "Most sent to them", "Most from them", "Most likely a person", "By name" }) order.Items.Add(new ComboBoxItem { Content = item });
		order.SelectedIndex = 0;
		foreach (var item in new[] { "Everyone", "Only people you have written to", "Only people who have written to you" }) direction.Items.Add(new ComboBoxItem { Content = item });
		direction.SelectedIndex = 0;
		// Every filter change reloads from the worker. The search box reloads on each keystroke.
		order.SelectionChanged += async (_, _) => await Load();
		direction.SelectionChanged += async (_, _) => await Load();
		lists.Click += async (_, _) => await Load();
		showSetAside.Click += async (_, _) => await Load();
		newOnly.Click += async (_, _) => await Load();
		// Grouping is done on the rows already held, so it redraws without a new request.
		byCompany.Click += (_, _) => Draw();
		search.TextChanged += async (_, _) => await Load();
		// The saved thresholds are cast to int for the steppers; a value outside a stepper's range
		// is pulled back into it by the first click.
		minSent = (int)c.MinSent; minReceived = (int)c.MinReceived; minLikely = (int)c.MinLikely;
		wroteBack.IsChecked = c.WroteBack;
		// Wrote back is saved with the thresholds, so it goes through BarChanged instead of only
		// reloading.
		wroteBack.Click += async (_, _) => await BarChanged();
		var filter = new WrapPanel();
		filter.Children.Add(order);
		filter.Children.Add(direction);
		if (d.Emails.Count > 1)
		{
			from.Items.Add(new ComboBoxItem { Content = "All accounts", Tag = "" });
			foreach (var address in d.Emails) from.Items.Add(new ComboBoxItem { Content = address, Tag = address });
			from.SelectedIndex = 0;
			from.SelectionChanged += async (_, _) => await Load();
			var scope = new StackPanel { Orientation = Orientation.Horizontal, Margin = new(8, 0, 0, 0) };
			scope.Children.Add(new TextBlock { Text = "Mail from", Foreground = Ui.Secondary, VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 8, 0) });
			scope.Children.Add(from);
			filter.Children.Add(scope);
		}
		filter.Children.Add(search);
		filter.Children.Add(Ui.IconButton(Glyph.Sync, "Read new mail and count everyone again", async () =>
		{
			// Mining runs first and the list reloads after it, so the counts include the mail just
			// read.
			await w.Ask(v => WorkerApi.MinePeopleAsync(v, new() { Emails = d.Emails }), null);
			await Load();
		}));
		var thresholds = new WrapPanel { Margin = new(0, 4, 0, 0) };
		// Each stepper writes its value into the matching field through the set callback before
		// BarChanged saves and reloads.
		thresholds.Children.Add(Stepper(n => $"At least {n} from them", minReceived, 50, 1, "Only people who have sent the accounts at least this many messages", n => { minReceived = n; }));
		thresholds.Children.Add(Stepper(n => $"At least {n} to them", minSent, 50, 1, "Only people the accounts have sent at least this many messages", n => { minSent = n; }));
		thresholds.Children.Add(Stepper(n => $"At least {n}% likely a person", minLikely, 90, 10, "Only people at least this likely to be a person rather than a newsletter, a notification or an office, by their name, their signature, how their mail comes and who else is on it", n => { minLikely = n; }));
		thresholds.Children.Add(wroteBack);
		var marks = new WrapPanel { Margin = new(0, 4, 0, 6) };
		marks.Children.Add(lists);
		marks.Children.Add(showSetAside);
		marks.Children.Add(newOnly);
		marks.Children.Add(byCompany);
		var top = new StackPanel();
		if (businesses) top.Children.Add(Ui.Caption("Shops and services that have sent you receipts, orders or bookings. Add one to keep its address and phone number in your contacts.", false));
		top.Children.Add(filter);
		top.Children.Add(thresholds);
		top.Children.Add(marks);
		top.Children.Add(problem);
		top.Children.Add(reading);
		DockPanel.SetDock(top, Dock.Top);
		Children.Add(top);
		var into = new TextBlock { Text = "Into", Foreground = Ui.Secondary, VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 8, 0) };
		var destination = new DockPanel { Margin = new(0, 8, 0, 0) };
		foreach (var address in d.ContactAccounts) account.Items.Add(new ComboBoxItem { Content = address, Tag = address });
		account.SelectedIndex = d.StartingIndex(c.Account);
		// Add waits for an account, so choosing one may switch it on.
		account.SelectionChanged += (_, _) => Buttons();
		DockPanel.SetDock(into, Dock.Left);
		destination.Children.Add(into);
		DockPanel.SetDock(account, Dock.Left);
		destination.Children.Add(account);
		listNames.Text = string.Join(", ", c.Lists);
		// Retyping the lists relabels Add, which names the lists it will file new contacts into.
		listNames.TextChanged += (_, _) => Buttons();
		destination.Children.Add(listNames);
		var commit = new DockPanel { Margin = new(0, 4, 0, 0) };
		add = Ui.Button("Add to Contacts", Add);
		add.IsDefault = true;
		add.Margin = new(8, 0, 0, 0);
		DockPanel.SetDock(add, Dock.Right);
		commit.Children.Add(add);
		byDomain.IsChecked = c.ByDomain;
		commit.Children.Add(byDomain);
		progress = new Merging.Bar(w, "adding");
		var foot = new StackPanel();
		foot.Children.Add(said);
		foot.Children.Add(progress.Panel);
		foot.Children.Add(destination);
		foot.Children.Add(commit);
		DockPanel.SetDock(foot, Dock.Bottom);
		Children.Add(foot);
		var footer = new DockPanel { Margin = new(0, 4, 0, 0) };
		select = Ui.Button("Select All", SelectAll);
		DockPanel.SetDock(select, Dock.Right);
		footer.Children.Add(select);
		setAside = Ui.Button("Set Aside…", () => SetAside(false));
		setAside.ToolTip = "Keep the people ticked out of this list, as people you decided not to add";
		setAside.Margin = new(0, 0, 8, 0);
		DockPanel.SetDock(setAside, Dock.Right);
		footer.Children.Add(setAside);
		setAsideAll = Ui.Button("Set Aside All Shown…", () => SetAside(true));
		setAsideAll.ToolTip = "Keep everyone shown out of this list, as people you decided not to add. This clears what the bar leaves.";
		setAsideAll.Margin = new(0, 0, 8, 0);
		DockPanel.SetDock(setAsideAll, Dock.Right);
		footer.Children.Add(setAsideAll);
		footer.Children.Add(count);
		var rows = new DockPanel();
		DockPanel.SetDock(footer, Dock.Bottom);
		rows.Children.Add(footer);
		rows.Children.Add(list);
		// Only person rows carry a string Tag, so company headers, the empty notice and the Show
		// More item never open the inspector.
		list.SelectionChanged += (_, _) => { if (list.SelectedItem is ListBoxItem { Tag: string address }) Inspect(address); };
		DockPanel.SetDock(inspector, Dock.Right);
		Children.Add(inspector);
		Children.Add(rows);
		// The first request waits until the panel is loaded.
		Loaded += async (_, _) => await Load();
	}

	/// <summary>
	/// Combo indexes become worker keywords by position. Math.Max turns an index of -1, meaning
	/// nothing selected, into the first keyword.
	/// </summary>
	private PeopleFilter Filter() => new()
	{
		Order = new[] { "score", "recent", "messages", "sent", "received", "likely", "name" }[Math.Max(0, order.SelectedIndex)],
		Direction = new[] { "both", "sent", "received" }[Math.Max(0, direction.SelectedIndex)],
		From = Ui.Chosen(from, ""), Search = search.Text, Lists = lists.IsChecked == true,
		Kind = businesses ? "businesses" : "people",
		MinSent = minSent, MinReceived = minReceived, WroteBack = wroteBack.IsChecked == true, MinLikely = minLikely,
		Limit = limit, SetAside = showSetAside.IsChecked == true, NewOnly = newOnly.IsChecked == true, Opened = opened
	};

	private async Task Load()
	{
		var (done, error) = await w.TryAsk(v => WorkerApi.PeopleFoundAsync(v, new() { Emails = d.Emails, Filter = Filter() }));
		// When the request fails, an empty result is drawn and the error explains why.
		found = done ?? new();
		Problem(error);
		ticked.IntersectWith(found.People.Select(p => p.Address));
		Draw();
	}

	/// <summary>
	/// Builds a label with minus and plus buttons. value is captured by the local Bump, so it holds
	/// the current number between clicks without a field.
	/// </summary>
	private DockPanel Stepper(Func<int, string> words, int value, int most, int step, string tip, Action<int> set)
	{
		var panel = new DockPanel { Margin = new(0, 0, 12, 0), ToolTip = tip };
		var text = new TextBlock { Text = words(value), VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 4, 0) };
		Button? less = null, more = null;
		async Task Bump(int by)
		{
			// Example: the likely-a-person stepper at 90 with step 10 clamps 100 back to 90 and
			// disables the plus button; at 0 the minus button is disabled.
			value = Math.Clamp(value + by, 0, most);
			text.Text = words(value);
			less!.IsEnabled = value > 0;
			more!.IsEnabled = value < most;
			set(value);
			// Each click saves the settings and reloads, so the list follows every step.
			await BarChanged();
		}
		less = Ui.IconButton("\uE738", "Fewer", async () => await Bump(-step));
		more = Ui.IconButton(Glyph.Add, "More", async () => await Bump(step));
		foreach (var button in new[] { less, more })
		{
			button.Padding = new(4, 1, 4, 1);
			button.Margin = new(1);
			((TextBlock)button.Content).FontSize = 10;
		}
		less.IsEnabled = value > 0; more.IsEnabled = value < most;
		DockPanel.SetDock(text, Dock.Left);
		panel.Children.Add(text);
		var arrows = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
		arrows.Children.Add(less);
		arrows.Children.Add(more);
		panel.Children.Add(arrows);
		return panel;
	}

	private async Task BarChanged()
	{
		// The saved people settings are recast as a PeopleConfig, and the four bar values are laid
		// over it before it is sent.
		var settings = Format.Recast<PeopleConfig>(w.Status.People);
		settings.MinSent = minSent; settings.MinReceived = minReceived; settings.WroteBack = wroteBack.IsChecked == true; settings.MinLikely = minLikely;
		w.TryAsk(async v => await WorkerApi.SetPeopleSettingsAsync(v, new() { Settings = settings }));
		await Load();
	}

	private void Problem(string? text)
	{
		problem.Text = text ?? "";
		// An empty or null message hides the line, so passing null clears an earlier error.
		problem.Visibility = string.IsNullOrEmpty(text) ? Visibility.Collapsed : Visibility.Visible;
	}

	private void Draw()
	{
		var f = found ?? new PeopleFound();
		// The first progress entry with a non-empty Reading message is shown, telling the user the
		// list is partial while mail is still read.
		var reading = f.Progress.FirstOrDefault(p => p.Reading.Length > 0)?.Reading ?? "";
		this.reading.Text = reading.Length > 0 ? reading + " What has been read so far is listed." : "";
		this.reading.Visibility = reading.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
		// Rows, row ticks and company ticks are rebuilt together, because rowTicks and
		// companyTicks must point at the boxes now on screen.
		list.Items.Clear();
		rowTicks.Clear();
		companyTicks.Clear();
		if (f.People.Count == 0) list.Items.Add(new ListBoxItem { Content = Ui.Empty(businesses ? "No businesses were found in your mail that are not already in your contacts." : "Nobody was found in your mail who is not already in your contacts."), IsEnabled = false });
		if (byCompany.IsChecked == true)
		{
			// Groups by the text after the last @; an address with no @ becomes its own group
			// named by the whole address. Groups follow the order of their first person.
			foreach (var company in f.People.GroupBy(p => p.Address.Split('@').Last()))
			{
				list.Items.Add(CompanyHeader(company.Key, [.. company]));
				foreach (var p in company) list.Items.Add(Row(p));
			}
		}
		else foreach (var p in f.People) list.Items.Add(Row(p));
		// Total counts everyone who passes the bar, People only those returned. Example: Total 530
		// with 200 shown gives Show 200 More, limit becomes 400, and the next press offers the
		// last 130.
		if (f.Total > f.People.Count)
		{
			var more = Ui.Button($"Show {Math.Min(200, f.Total - f.People.Count):N0} More", async () => { limit += 200; await Load(); });
			more.HorizontalAlignment = HorizontalAlignment.Center;
			list.Items.Add(new ListBoxItem { Content = more, HorizontalContentAlignment = HorizontalAlignment.Center, Focusable = false });
		}
		// Buttons runs after the rows are built so the company ticks it re-checks are the new
		// ones.
		count.Text = CountWords(f);
		Buttons();
	}

	private static string CountWords(PeopleFound f)
	{
		// Example: Total 120, All 300, 100 returned and 5 new gives "120 of 300 pass the bar, 100
		// shown, 5 new". When nothing is filtered out it reads "120 found".
		var words = f.Total == f.All ? $"{f.Total:N0} found" : $"{f.Total:N0} of {f.All:N0} pass the bar";
		if (f.People.Count < f.Total) words += $", {f.People.Count:N0} shown";
		if (f.New > 0) words += $", {f.New:N0} new";
		return words;
	}

	/// <summary>One section per domain, and a tick that selects everyone at it.</summary>
	private ListBoxItem CompanyHeader(string domain, List<FoundPerson> people)
	{
		// The header tick shows as checked only when every address in this group is ticked.
		var addresses = people.Select(p => p.Address).ToHashSet();
		var row = new StackPanel { Orientation = Orientation.Horizontal, Margin = new(0, 8, 0, 2) };
		var tick = new CheckBox { IsChecked = addresses.IsSubsetOf(ticked), VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 8, 0) };
		AutomationProperties.SetName(tick, "Everyone at " + domain);
		tick.Click += (_, _) =>
		{
			// The shared set is changed first, then the visible row boxes are set to match, so
			// nothing needs a redraw.
			if (tick.IsChecked == true) ticked.UnionWith(addresses); else ticked.ExceptWith(addresses);
			foreach (var one in addresses) if (rowTicks.TryGetValue(one, out var box)) box.IsChecked = tick.IsChecked == true;
			Buttons();
		};
		companyTicks.Add((tick, addresses));
		row.Children.Add(tick);
		row.Children.Add(new TextBlock { Text = domain, FontWeight = FontWeights.SemiBold, VerticalAlignment = VerticalAlignment.Center });
		row.Children.Add(new TextBlock { Text = $"{people.Count:N0} {(people.Count == 1 ? "person" : "people")}", FontSize = Ui.CaptionSize, Foreground = Ui.Secondary, Margin = new(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
		return new ListBoxItem { Content = row, Focusable = false };
	}

	private ListBoxItem Row(FoundPerson p)
	{
		var row = new DockPanel { Margin = new(0, 2, 0, 2) };
		var tick = new CheckBox { IsChecked = ticked.Contains(p.Address), VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 8, 0) };
		AutomationProperties.SetName(tick, "Add " + (p.Name.Length > 0 ? p.Name : p.Address));
		// The set changes before Buttons, so the company header for this row is re-checked against
		// the new ticks.
		tick.Click += (_, _) => { if (tick.IsChecked == true) ticked.Add(p.Address); else ticked.Remove(p.Address); Buttons(); };
		rowTicks[p.Address] = tick;
		DockPanel.SetDock(tick, Dock.Left);
		row.Children.Add(tick);
		var numbers = new StackPanel { HorizontalAlignment = HorizontalAlignment.Right };
		numbers.Children.Add(new TextBlock { Text = $"{p.Sent} sent to them, {p.Received} from them", FontSize = Ui.CaptionSize, TextAlignment = TextAlignment.Right });
		var times = new List<string>();
		// Last is a timestamp; zero means unknown and adds no date.
		if (p.Last > 0) times.Add(Format.Day(Format.Local(p.Last), false));
		if (p.LocalTime.Length > 0) times.Add(p.LocalTime + " in " + p.City);
		var extra = new WrapPanel { HorizontalAlignment = HorizontalAlignment.Right };
		// The separator before the likely figure is added only when times exist and that figure
		// will follow, which is the case for people and not for businesses.
		extra.Children.Add(new TextBlock { Text = string.Join("  ·  ", times) + (times.Count > 0 && !businesses ? "  ·  " : ""), FontSize = Ui.CaptionSize, Foreground = Ui.Secondary, TextAlignment = TextAlignment.Right });
		// Example: Likely 0.456 rounds to 46% and, being under 0.5, is drawn in the caution
		// colour.
		if (!businesses) extra.Children.Add(new TextBlock { Text = $"{(int)Math.Round(p.Likely * 100)}% a person", FontSize = Ui.CaptionSize, Foreground = p.Likely < 0.5 ? Ui.Caution : Ui.Secondary, ToolTip = "How likely they are to be a person rather than a newsletter, a notification or an office" });
		numbers.Children.Add(extra);
		DockPanel.SetDock(numbers, Dock.Right);
		row.Children.Add(numbers);
		var text = new StackPanel();
		var naming = new WrapPanel();
		// A name typed in the inspector wins over the found name, which wins over the bare
		// address; a guessed name is greyed.
		naming.Children.Add(new TextBlock { Text = names.TryGetValue(p.Address, out var typed) ? typed : p.Name.Length > 0 ? p.Name : p.Address, FontWeight = FontWeights.SemiBold, Foreground = p.Guessed ? Ui.Secondary : Brushes.Black });
		if (p.Guessed) naming.Children.Add(new TextBlock { Text = "name guessed from the address", FontSize = Ui.CaptionSize, Foreground = Ui.Secondary, Margin = new(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
		if (p.Photo) naming.Children.Add(new TextBlock { Text = "\uE8D4", FontFamily = Ui.IconFont, FontSize = Ui.CaptionSize, Foreground = Ui.Secondary, Margin = new(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, ToolTip = "Their signature has a picture of them" });
		if (p.New) naming.Children.Add(new TextBlock { Text = "new", FontSize = Ui.CaptionSize, Foreground = Ui.Accent, Margin = new(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center, ToolTip = "First shown since you opened this window" });
		if (p.SetAsideAt > 0) naming.Children.Add(new TextBlock { Text = "set aside" + (p.SetAsideNote.Length > 0 ? ", " + p.SetAsideNote : ""), FontSize = Ui.CaptionSize, Foreground = Ui.Secondary, Margin = new(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
		text.Children.Add(naming);
		var role = string.Join(", ", new[] { p.Title, p.Organization }.Where(x => x.Length > 0));
		text.Children.Add(new TextBlock { Text = string.Join("  ·  ", new[] { p.Address, role }.Where(x => x.Length > 0)), FontSize = Ui.CaptionSize, Foreground = Ui.Secondary, TextTrimming = TextTrimming.CharacterEllipsis });
		row.Children.Add(text);
		// Set-aside people only show when Show people set aside is ticked, and they are dimmed so
		// they read as not on offer.
		if (p.SetAsideAt > 0) row.Opacity = 0.55;
		return new ListBoxItem { Content = row, Tag = p.Address };
	}

	/// <summary>
	/// With all, acts on everyone returned by the last request, not only those ticked; otherwise
	/// only on the ticked people.
	/// </summary>
	private async void SetAside(bool all)
	{
		var people = (found ?? new()).People;
		var asking = all ? people.Count : ticked.Count;
		// With nothing to act on, no dialog is shown.
		if (asking == 0) return;
		var note = Ui.AskText(d, asking == 1 ? "Set one person aside" : all ? $"Set all {asking:N0} people shown aside" : $"Set {asking:N0} people aside", "They leave this list and are never added without asking. The Set aside part lists them, where Bring Back returns one. A note, such as recruiter, or nothing:", "", "Set Aside");
		// Null means the dialog was cancelled; an empty note still sets people aside, just without
		// a note.
		if (note is null) return;
		// Each person is sent with every address joined to them, not only the main one, so the
		// joined addresses leave the list too.
		var chosen = people.Where(p => all || ticked.Contains(p.Address)).SelectMany(p => p.Addresses).ToList();
		var (done, error) = await w.TryAsk(v => WorkerApi.SetAsidePeopleAsync(v, new() { Emails = d.Emails, Addresses = chosen, Note = note }));
		// The success message is shown only without an error. Ticks are cleared and the list
		// reloads either way.
		if (error is null) { said.Text = asking == 1 ? "One person was set aside." : $"{asking:N0} people were set aside."; said.Visibility = Visibility.Visible; }
		Problem(error);
		ticked.Clear();
		await Load();
	}

	private void SelectAll()
	{
		var people = (found ?? new()).People;
		// Since Load keeps ticked within the listed people, equal counts mean everyone is ticked,
		// and the button then clears them all instead.
		if (ticked.Count == people.Count) ticked.Clear(); else ticked.UnionWith(people.Select(p => p.Address));
		Draw();
	}

	private void Buttons()
	{
		var people = (found ?? new()).People;
		select.Visibility = people.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
		((TextBlock)select.Content).Text = people.Count > 0 && ticked.Count == people.Count ? "Select None" : "Select All";
		var n = ticked.Count;
		var names = PeopleInMailWindow.SplitLists(listNames.Text);
		var words = n == 0 ? "Add to Contacts" : $"Add {n:N0} to Contacts";
		((TextBlock)add.Content).Text = adding ? "Adding…" : names.Length == 0 ? words : words + " in " + string.Join(" and ", names);
		// Add needs no add already running, at least one tick and a chosen account; Set Aside All
		// needs only a non-empty list.
		add.IsEnabled = !adding && n > 0 && account.SelectedItem != null;
		setAside.IsEnabled = n > 0;
		setAsideAll.IsEnabled = people.Count > 0;
		foreach (var (tick, addresses) in companyTicks) tick.IsChecked = addresses.IsSubsetOf(ticked);
	}

	private void Inspect(string address)
	{
		chosen = address;
		// A person who left the list on a reload clears the inspector instead of showing old
		// details.
		var p = (found ?? new()).People.FirstOrDefault(x => x.Address == address);
		if (p is null) { inspector.Content = null; return; }
		var panel = new StackPanel();
		var head = new DockPanel();
		var picture = new ContentControl
		{
			Content = new AvatarView(Avatars.For(p.Name.Length > 0 ? $"{p.Name} <{p.Address}>" : p.Address, p.Accounts), 56),
			Margin = new(0, 0, 12, 0), VerticalAlignment = VerticalAlignment.Top
		};
		DockPanel.SetDock(picture, Dock.Left);
		head.Children.Add(picture);
		var naming = new StackPanel { VerticalAlignment = VerticalAlignment.Center };
		names.TryGetValue(p.Address, out var typed);
		var name = new TextBox { Text = typed ?? p.Name };
		// Every edit is kept, even an empty one, which Row then shows as an empty name and Add
		// sends as the name.
		name.TextChanged += (_, _) => names[p.Address] = name.Text;
		naming.Children.Add(name);
		if (p.Guessed) naming.Children.Add(Ui.Caption("This name is a guess from their address. Check it before adding them.", true));
		if (p.Nickname.Length > 0) naming.Children.Add(Ui.Caption("They sign their mail as " + p.Nickname + ".", true));
		head.Children.Add(naming);
		panel.Children.Add(head);
		// Shows all the person's joined addresses, in a box the user can select and copy from.
		panel.Children.Add(new TextBox { Text = string.Join(", ", p.Addresses), Style = Ui.Selectable, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap, Margin = new(0, 6, 0, 0) });
		var facts = $"{p.Sent} sent to them, {p.Received} from them";
		if (p.Met > 0) facts += $", met {p.Met} {(p.Met == 1 ? "time" : "times")}";
		if (p.WorkingHours.Length > 0) facts += ". They write between " + p.WorkingHours + (p.City.Length > 0 ? " in " + p.City : "");
		panel.Children.Add(Ui.Caption(facts + ".", true));
		if (p.SetAsideAt > 0)
		{
			var back = new WrapPanel { Margin = new(0, 4, 0, 0) };
			back.Children.Add(Ui.Caption("Set aside on " + Format.Day(Format.Local(p.SetAsideAt), true) + (p.SetAsideNote.Length > 0 ? ": " + p.SetAsideNote + "." : "."), true));
			var unset = Ui.Button("Bring Back", async () =>
			{
				// Undo is true and all the person's addresses are sent, reversing a set-aside done
				// for that whole group.
				var (done, error) = await w.TryAsk(v => WorkerApi.SetAsidePeopleAsync(v, new() { Emails = d.Emails, Addresses = p.Addresses, Undo = true }));
				Problem(error);
				await Load();
			});
			unset.Margin = new(8, 0, 0, 0);
			back.Children.Add(unset);
			panel.Children.Add(back);
		}
		if (p.Joined.Count > 0)
		{
			panel.Children.Add(Ui.Heading("Addresses joined"));
			foreach (var join in p.Joined)
			{
				panel.Children.Add(new TextBox { Text = join.Address + " and " + join.With, Style = Ui.Selectable, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap });
				var row = new WrapPanel { Margin = new(0, 0, 0, 4) };
				row.Children.Add(Ui.Caption(PeopleInMailWindow.JoinWords(join.Why), true));
				var apart = Ui.Button("Not the same person", async () =>
				{
					// Sends the pair that was joined, and the reload shows the result of splitting
					// them.
					var (done, error) = await w.TryAsk(v => WorkerApi.NotSamePersonAsync(v, new() { Emails = d.Emails, A = join.Address, B = join.With }));
					Problem(error);
					await Load();
				});
				apart.Margin = new(8, 0, 0, 0);
				row.Children.Add(apart);
				panel.Children.Add(row);
			}
		}
		var details = p.Details;
		// Absent details are null or empty lists and add no row.
		if (details.Title is not null) panel.Children.Add(PeopleInMailWindow.DetailRow("title", details.Title, 72));
		if (details.Organization is not null) panel.Children.Add(PeopleInMailWindow.DetailRow("firm", details.Organization, 72));
		if (details.Department is not null) panel.Children.Add(PeopleInMailWindow.DetailRow("department", details.Department, 72));
		foreach (var x in details.Phones) panel.Children.Add(PeopleInMailWindow.DetailRow(x.Type.Length > 0 ? x.Type : "phone", x, 72));
		foreach (var x in details.Emails) panel.Children.Add(PeopleInMailWindow.DetailRow("email", x, 72));
		foreach (var x in details.Urls) panel.Children.Add(PeopleInMailWindow.DetailRow(x.Type.Length > 0 ? x.Type : "web", x, 72));
		foreach (var x in details.Addresses) panel.Children.Add(PeopleInMailWindow.DetailRow("address", x, 72));
		if (details.Birthday is not null) panel.Children.Add(PeopleInMailWindow.DetailRow("birthday", details.Birthday, 72));
		if (details.Pronouns is not null) panel.Children.Add(PeopleInMailWindow.DetailRow("pronouns", details.Pronouns, 72));
		var signatures = new StackPanel();
		panel.Children.Add(signatures);
		inspector.Content = panel;
		// Not awaited, so the inspector appears at once and signatures and the photo arrive later.
		_ = Fill(address, picture, signatures, p.Photo);
	}

	private async Task Fill(string address, ContentControl picture, StackPanel signatures, bool hasPhoto)
	{
		var f = await w.Ask(v => WorkerApi.PersonFoundAsync(v, new() { Emails = d.Emails, Address = address }), _ => { });
		// The user may have picked another row while waiting; stale results are dropped, not drawn
		// into the new inspector.
		if (chosen != address || f is null) return;
		if (f.Signatures.Count > 0) signatures.Children.Add(Ui.Heading("Signatures"));
		foreach (var s in f.Signatures)
		{
			var head = new DockPanel();
			var when = new TextBlock { Text = Format.Day(Format.Local(s.Date), true), Foreground = Ui.Secondary, FontSize = Ui.CaptionSize };
			DockPanel.SetDock(when, Dock.Right);
			head.Children.Add(when);
			// Without a subject the signature's kind is shown with its first letter upper-cased.
			head.Children.Add(new TextBlock { Text = s.Subject.Length > 0 ? s.Subject : char.ToUpperInvariant(s.Kind[0]) + s.Kind[1..], FontWeight = FontWeights.SemiBold, FontSize = Ui.CaptionSize, TextTrimming = TextTrimming.CharacterEllipsis });
			signatures.Children.Add(head);
			signatures.Children.Add(new Border { Child = new TextBox { Text = s.Text, Style = Ui.Selectable, FontFamily = new("Consolas"), FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap }, Background = Ui.CardFill, CornerRadius = new(Ui.SmallRadius), Padding = new(8), Margin = new(0, 2, 0, 8) });
		}
		// The photo is asked for only when the row said the signature holds one.
		if (!hasPhoto) return;
		var photo = await w.Ask(v => WorkerApi.FoundPhotoAsync(v, new() { Emails = d.Emails, Address = address }), _ => { });
		if (chosen != address || photo is null || photo.Jpeg.Length == 0) return;
		try
		{
			var bitmap = new System.Windows.Media.Imaging.BitmapImage();
			bitmap.BeginInit();
			bitmap.StreamSource = new System.IO.MemoryStream(Convert.FromBase64String(photo.Jpeg));
			// OnLoad reads the whole stream during EndInit, so the image does not depend on the
			// MemoryStream afterward.
			bitmap.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
			bitmap.EndInit();
			// A 56-pixel circle, radius half the width, replaces the initials avatar; if decoding
			// throws, the avatar stays.
			picture.Content = new Border { Width = 56, Height = 56, CornerRadius = new(28), Background = new System.Windows.Media.ImageBrush(bitmap) { Stretch = Stretch.UniformToFill } };
		}
		catch (Exception) { }
	}

	private async void Add()
	{
		var acct = Ui.Chosen(account, "");
		// Add is disabled without an account, so this return only guards a call made anyway.
		if (acct.Length == 0) return;
		// Each ticked person is sent once by main address, under the typed name if one exists.
		var people = (found ?? new()).People.Where(p => ticked.Contains(p.Address))
			.Select(p => new FoundChoice { Address = p.Address, Account = acct, Name = names.TryGetValue(p.Address, out var n) ? n : p.Name, Photo = p.Photo })
			.ToList();
		adding = true; Buttons();
		progress.Start("");
		// The mark is read before the request and passed to OfferUndo afterward, so the undo
		// offered covers this add.
		var mark = w.UndoMark;
		var (done, error) = await w.TryAsk(v => WorkerApi.AddFoundPeopleAsync(v, new() { People = people, Lists = PeopleInMailWindow.SplitLists(listNames.Text).ToList(), ByDomain = byDomain.IsChecked == true }));
		progress.Stop();
		if (done is not null)
		{
			said.Text = done.Added == 1 ? "One contact was added. Undo takes it back." : $"{done.Added:N0} contacts were added. Undo takes them back.";
			said.Visibility = Visibility.Visible;
			// The worker's problems are joined into one line; with none, any earlier error is
			// hidden.
			Problem(done.Problems.Count > 0 ? string.Join(" ", done.Problems) : null);
		}
		else Problem(error);
		// Ticks are cleared whether the add worked or not, and the reload drops anyone now in the
		// contacts.
		ticked.Clear();
		adding = false;
		await w.OfferUndo(mark);
		await Load();
	}
}
