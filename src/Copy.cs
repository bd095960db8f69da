using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Lantario;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using ComboBox = System.Windows.Controls.ComboBox;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;
using Orientation = System.Windows.Controls.Orientation;
using ProgressBar = System.Windows.Controls.ProgressBar;
using Panel = System.Windows.Controls.Panel;
using RadioButton = System.Windows.Controls.RadioButton;
using Separator = System.Windows.Controls.Separator;
using StackPanel = System.Windows.Controls.StackPanel;
using Grid = System.Windows.Controls.Grid;
using ColumnDefinition = System.Windows.Controls.ColumnDefinition;
using DockPanel = System.Windows.Controls.DockPanel;
using WrapPanel = System.Windows.Controls.WrapPanel;
using TextBlock = System.Windows.Controls.TextBlock;
using TextBox = System.Windows.Controls.TextBox;
using TextWrapping = System.Windows.TextWrapping;
using Visibility = System.Windows.Visibility;
using CornerRadius = System.Windows.CornerRadius;
using GridLength = System.Windows.GridLength;
using Brush = System.Windows.Media.Brush;
using FontFamily = System.Windows.Media.FontFamily;
using FontWeights = System.Windows.FontWeights;
using Dock = System.Windows.Controls.Dock;
using DispatcherTimer = System.Windows.Threading.DispatcherTimer;

namespace Vellenor;

/// <summary>
/// The Copy panel's words and the requests it sends the worker to copy contacts and
/// events between accounts.
/// </summary>
internal static class Copying
{
	/// <summary>What the mode is CALLED everywhere: the toggle, the Start button, the page.</summary>
	public static string Title(CopyHow how) => how switch
	{
		CopyHow.Once => "Copy once",
		CopyHow.Move => "Move",
		CopyHow.Continuous => "Copy continuously",
		_ => "Sync both ways"
	};

	/// <summary>What a mode DOES, word for word, under its toggle. "things" is the panel's
	/// own word for what is copied.</summary>
	public static string Help(CopyHow how, string things, string from, string to)
	{
		// An empty account name becomes a general phrase, so the help still reads as a sentence
		// before both accounts are chosen.
		from = from.Length == 0 ? "this account" : from;
		to = to.Length == 0 ? "the other account" : to;
		return how switch
		{
			CopyHow.Once => $"The {things} are copied into {to} now. The account's page then has an Update Now button, which copies whatever is new.",
			CopyHow.Move => $"The {things} are copied into {to}, and then deleted from {from}. vellenor first saves them as files in your Downloads folder. Anything that does not get there is kept.",
			CopyHow.Continuous => $"The {things} are copied now, and vellenor goes on copying what is new or changed in {from} into {to}.",
			_ => "Both accounts are kept the same. A change made in either is carried to the other, and when both change the same detail, the more recent change is kept."
		};
	}

	/// <summary>Whether a migration has ended: done, failed or cancelled.</summary>
	public static bool Over(MigrationStatus m) => m.State is "done" or "failed" or "cancelled";

	/// <summary>The accounts a copy can go INTO: every other account with a folder whose
	/// contacts (or calendars) are on and offered.</summary>
	public static List<string> Targets(Status s, string from, bool calendars) =>
		s.Accounts.Where(a => a.Email != from && a.Dir.Length > 0
			&& (calendars ? a.Parts.Calendars && a.CalendarsSync.State != "not-offered"
				: a.Parts.Contacts && a.ContactsSync.State != "not-offered")).Select(a => a.Email).ToList();

	/// <summary>Start a migration, and return the worker's own words when it will not.</summary>
	public static async System.Threading.Tasks.Task<string> Quick(MainWindow w, StartMigrationRequest s) =>
		(await w.TryAsk(v => WorkerApi.StartMigrationAsync(v, s))).error;

	/// <summary>What one account copies into another's contacts: the listed contacts with
	/// their groups and photos, moved when asked, and Starred kept when asked.</summary>
	public static StartMigrationRequest Contacts(string from, string to, List<string> ids, bool move, bool keepStars = false) => new()
	{
		From = from, To = to, Contacts = true, ContactIds = ids,
		MoveContacts = move, ContactGroups = true, Photos = true, StarredGroup = keepStars
	};

	/// <summary>What copying the contacts would lose out of Starred - the preview's own
	/// numbers and note.</summary>
	public static async System.Threading.Tasks.Task<(long stars, string note)> StarsLost(MainWindow w, string from, string to,
		List<string> ids, bool move)
	{
		// The preview is recast from the same request that Contacts builds, so it asks about
		// exactly the copy that would be sent, with Starred not kept.
		var r = Format.Recast<MigrationPreviewRequest>(Contacts(from, to, ids, move));
		var p = (await w.TryAsk(v => WorkerApi.MigrationPreviewAsync(v, r))).value;
		// When the worker gives no preview, nothing is reported lost.
		return p == null ? (0, "") : (p.Starred, p.StarredNote);
	}

	/// <summary>What one account copies into another's calendars: the listed events, in
	/// the listed calendars, moved when asked.</summary>
	public static StartMigrationRequest Events(string from, string to, IEnumerable<string> calendars, List<string> ids, bool move) => new()
	{
		From = from, To = to, Calendars = true,
		CalendarIds = calendars.Distinct().Order(StringComparer.Ordinal).ToList(),
		EventIds = ids, MoveEvents = move
	};

	/// <summary>A heading in the panel.</summary>
	public static TextBlock Heading(string text) =>
		new() { Text = text, FontWeight = FontWeights.SemiBold, Margin = new(0, 12, 0, 4) };
}

/// <summary>
/// The pair of accounts a copy goes between: the account to copy from, and the one to
/// copy into, which is never the same.
/// </summary>
internal class CopyAccounts : Grid
{
	readonly ComboBox from = new() { Margin = new(0, 2, 0, 4), MinWidth = 320 }, to = new() { Margin = new(0, 2, 0, 4), MinWidth = 320 };
	readonly List<MigrationAccount> accounts;
	public event Action? Changed;

	public CopyAccounts(List<MigrationAccount> accounts, string start)
	{
		this.accounts = accounts;
		ColumnDefinitions.Add(new() { Width = GridLength.Auto });
		ColumnDefinitions.Add(new());
		Ui.Row(this, "From", from);
		Ui.Row(this, "To", to);
		AutomationProperties.SetName(from, "Account to copy from");
		AutomationProperties.SetName(to, "Account to copy into");
		// While set, filling the lists raises no Changed. Filling To also fires its
		// SelectionChanged, which would report every step.
		filling = true;
		foreach (var a in accounts) from.Items.Add(new ComboBoxItem { Content = $"{a.Email} ({a.Service})", Tag = a.Email });
		// The start account is picked when it is listed, otherwise the first account, and nothing
		// when there are no accounts.
		from.SelectedItem = from.Items.Cast<ComboBoxItem>().FirstOrDefault(i => (string)i.Tag == start) ?? (from.Items.Count > 0 ? from.Items[0] : null);
		FillTo();
		filling = false;
		// A new From refills To, and Changed is raised once afterwards rather than for each item
		// cleared and added.
		from.SelectionChanged += (_, _) => { if (filling) return; filling = true; FillTo(); filling = false; Changed?.Invoke(); };
		to.SelectionChanged += (_, _) => { if (!filling) Changed?.Invoke(); };
	}

	bool filling;

	/// <summary>Fills the accounts to copy into: every account but the one copied from,
	/// keeping the earlier choice when it is still there.</summary>
	void FillTo()
	{
		// Read before clearing, because clearing the items loses the selection.
		var was = To;
		to.Items.Clear();
		// The placeholder's empty tag makes To "" and Destination null until an account is picked.
		to.Items.Add(new ComboBoxItem { Content = "Choose an account", Tag = "" });
		// Leaving out the From account is what keeps the two from ever matching.
		foreach (var a in accounts.Where(a => a.Email != From))
			to.Items.Add(new ComboBoxItem { Content = a.Email + " (" + a.Service + ")", Tag = a.Email });
		// A choice that just became the From account is no longer listed, so the placeholder comes
		// back.
		to.SelectedItem = to.Items.Cast<ComboBoxItem>().FirstOrDefault(i => (string)i.Tag == was) ?? to.Items[0];
	}
	public string From => Ui.Chosen(from, "");
	public string To => Ui.Chosen(to, "");
	public MigrationAccount? Destination => accounts.FirstOrDefault(a => a.Email == To);
}

/// <summary>
/// The Copy panel's mode toggle - one button per way of copying, in a wrapped row - and
/// under it the plain words of what the chosen mode does with the two accounts.
/// </summary>
internal class CopyHowPicker : Border
{
	public CopyHow How { get; private set; }
	public event Action? Changed;
	readonly TextBlock help = new() { Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap, Margin = new(0, 6, 0, 0) };
	readonly string things;
	Func<(string from, string to)> accounts;

	public CopyHowPicker(string things, Func<(string from, string to)> accounts)
	{
		this.things = things;
		this.accounts = accounts;
		Background = Ui.Card;
		BorderBrush = Ui.CardStroke;
		BorderThickness = new(1);
		CornerRadius = new(Ui.CardRadius);
		Padding = new(10);
		Margin = new(0, 10, 0, 0);
		var panel = new StackPanel();
		var row = new WrapPanel();
		// A unique group name stops two pickers in the same window from unchecking each other's
		// buttons.
		var group = "how" + Guid.NewGuid().ToString("N");
		foreach (var how in Enum.GetValues<CopyHow>())
		{
			// The button for How's initial value starts checked. It is set before Checked is
			// hooked up, so no Changed is raised for it.
			var b = new RadioButton { Content = Copying.Title(how), GroupName = group, IsChecked = how == How,
				Style = (Style)System.Windows.Application.Current.FindResource(typeof(ToggleButton)),
				Padding = new(10, 3, 10, 3), Margin = new(0, 0, 2, 2) };
			// Each button captures its own value from the loop.
			b.Checked += (_, _) => { How = how; Explain(); Changed?.Invoke(); };
			row.Children.Add(b);
		}
		panel.Children.Add(row);
		panel.Children.Add(help);
		Child = panel;
		// The first help text has to be set here, since no Checked fires while the buttons are
		// built.
		Explain();
	}

	/// <summary>
	/// The account names are asked for afresh on each call, so this is called again when the
	/// accounts change.
	/// </summary>
	public void Explain()
	{
		var (from, to) = accounts();
		help.Text = Copying.Help(How, things, from, to);
	}
}
