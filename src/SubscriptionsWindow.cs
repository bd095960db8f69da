/*
 * Shows the mailing lists found in the user's mail, as reported by a worker call made through the
 * owning MainWindow. Each list can be unsubscribed from or have its mail deleted, and a bottom bar
 * deletes every list's mail older than a chosen age. Load runs once the window has loaded and
 * again after any action that reports success, each time rebuilding the rows from a fresh worker
 * result.
 */
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

/// <summary>
/// The mailing lists and newsletters the mail comes from, with unsubscribing and a way
/// to clear any list's old mail out of the mail box.
/// </summary>
class SubscriptionsWindow : Window
{
	/// <summary>
	/// The owner, through which every worker call, cleanup and account lookup goes.
	/// </summary>
	readonly MainWindow w;
	/// <summary>
	/// Holds one row per list; Load clears and refills it.
	/// </summary>
	readonly StackPanel list = new();

	public SubscriptionsWindow(MainWindow w)
	{
		this.w = w;
		Owner = w;
		Title = "Subscriptions";
		Width = 640;
		Height = 540;
		WindowStartupLocation = WindowStartupLocation.CenterOwner;

		var panel = new DockPanel { Margin = new(16) };
		panel.Children.Add(new TextBlock
		{
			Text = "The mailing lists and newsletters from which your mail comes, the ones you open " +
				"least first. Leaving a list tells its sender, by one click where the list allows " +
				"it, or otherwise by the message for which it asks.",
			TextWrapping = TextWrapping.Wrap, Foreground = Ui.Secondary,
			Margin = new(0, 0, 0, 8)
		}.Dock());
		var bottom = new StackPanel { Orientation = Orientation.Horizontal, Margin = new(0, 8, 0, 0) };
		// Day counts paired with their labels, with a month chosen at first.
		var age = Ui.Choices(new[] { (7, "a week"), (30, "a month"), (90, "three months"), (365, "a year") }, 30);
		age.Width = 130;
		age.Margin = new(6, 0, 6, 0);
		bottom.Children.Add(new TextBlock
		{
			Text = "Every list's mail older than",
			VerticalAlignment = VerticalAlignment.Center
		});
		bottom.Children.Add(age);
		bottom.Children.Add(Ui.Button("Delete…", async () =>
		{
			// An empty address with the chosen day count covers every list; the rows reload only
			// when CleanUp returns true.
			if(await w.CleanUp(this, w.MailAccounts(), "", Ui.Chosen(age, 30)))
				await Load();
		}));
		panel.Children.Add(bottom.Dock(Dock.Bottom));
		panel.Children.Add(new ScrollViewer
		{
			Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto
		});
		Content = panel;
		list.Children.Add(new TextBlock
		{
			Text = "Looking for lists in the last year of mail…",
			Foreground = Ui.Secondary
		});
		Loaded += async (_, _) => await Load();
	}

	/// <summary>List every mailing list in the mail of the last year, for each of the
	/// mail accounts.</summary>
	async Task Load()
	{
		var subs = await w.Ask(v =>
			WorkerApi.SubscriptionsAsync(v, new SubscriptionsRequest { Emails = w.MailAccounts() }));
		// Cleared only after the worker answers, so the placeholder stays up meanwhile; a null
		// answer leaves the panel empty.
		list.Children.Clear();
		if(subs == null) return;
		if(subs.Count == 0)
			list.Children.Add(new TextBlock
			{
				Text = "None of the mail of the last year comes from a list.", Foreground = Ui.Secondary
			});
		foreach(var sub in subs)
		{
			var row = new DockPanel { Margin = new(0, 4, 0, 4) };
			var buttons = new StackPanel { Orientation = Orientation.Horizontal };
			buttons.Dock(Dock.Right);
			// A list that has already been left gets no unsubscribe button.
			if(sub.Unsubscribed == 0)
				buttons.Children.Add(Ui.Button("Unsubscribe", async () =>
				{
					// Sends the list's account and the id of its latest message.
					var done = await w.Ask(v =>
						WorkerApi.UnsubscribeAsync(v,
							new UnsubscribeRequest { Email = sub.Account, Id = sub.Latest }));
					if(done == null) return;
					// An empty Url means there is no link to open; the returned words are shown
					// either way.
					if(done.Url.Length > 0)
						MainWindow.Open(done.Url);
					MessageBox.Show(this, done.Words, "Unsubscribe");
					// Reloading replaces the button with the day the list was left.
					await Load();
				}));
			buttons.Children.Add(Ui.Button("Delete All…", async () =>
			{
				// Only this list's account and address, with an age of 0.
				if(await w.CleanUp(this, [sub.Account], sub.Address, 0))
					await Load();
			}));
			row.Children.Add(buttons);
			var text = new StackPanel();
			text.Children.Add(new TextBlock
			{
				Text = sub.Name.Length > 0 ? sub.Name : sub.Address, FontWeight = FontWeights.SemiBold
			});
			// A nonzero Unsubscribed is a time, converted to local and then formatted as a day.
			var left = sub.Unsubscribed > 0
				? "Left on " + Format.Day(Format.Local(sub.Unsubscribed)) + ". " : "";
			text.Children.Add(new TextBlock
			{
				Text = left + sub.Line, Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap
			});
			row.Children.Add(text);
			list.Children.Add(row);
		}
	}
}
