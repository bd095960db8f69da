#nullable enable
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Lantario;
using Button = System.Windows.Controls.Button;
using CheckBox = System.Windows.Controls.CheckBox;
using Orientation = System.Windows.Controls.Orientation;
using ProgressBar = System.Windows.Controls.ProgressBar;
using Panel = System.Windows.Controls.Panel;
using Separator = System.Windows.Controls.Separator;
using StackPanel = System.Windows.Controls.StackPanel;
using DockPanel = System.Windows.Controls.DockPanel;
using TextBlock = System.Windows.Controls.TextBlock;
using Brush = System.Windows.Media.Brush;
using FontWeights = System.Windows.FontWeights;
using Dock = System.Windows.Controls.Dock;
using DispatcherTimer = System.Windows.Threading.DispatcherTimer;

namespace Vellenor;

/// <summary>
/// The pieces of the page that merges duplicate contacts: its progress line, its foot,
/// the tick beside each group, and the pick of which contact in a group to keep.
/// </summary>
internal static class Merging
{
	/// <summary>The progress line of a running merge, add, import or update: a short text
	/// and a bar, refreshed from the worker's status while it is shown.</summary>
	public sealed class Bar
	{
		public readonly StackPanel Panel = new() { Margin = new(0, 10, 0, 0), Visibility = Visibility.Collapsed };
		TextBlock text = new() { Foreground = Ui.Secondary };
		ProgressBar bar = new() { Height = 6, Margin = new(0, 4, 0, 0) };
		DispatcherTimer timer = new() { Interval = TimeSpan.FromMilliseconds(250) };
		MainWindow w;
		string kind;
		string email = "";

		public Bar(MainWindow w, string kind)
		{
			this.w = w;
			this.kind = kind;
			Panel.Children.Add(text);
			Panel.Children.Add(bar);
			timer.Tick += (_, _) => Follow();
		}

		/// <summary>
		/// The wording depends on the known count. A total of 0 means no count yet, 1 takes the
		/// singular, and any kind not named here gets the merge wording. For example ("updates",
		/// 1200, 3) gives "3 of 1,200 contacts updated.", with the group separator taken from the
		/// current culture.
		/// </summary>
		public static string Words(string kind, long done, long total) => (kind, total, done) switch
		{
			("adding", 0, _) => "Adding.",
			("adding", 1, _) => "Adding the contact.",
			("adding", _, _) => $"{done:N0} of {total:N0} contacts added.",
			("linkedin", 0, _) => "Importing.",
			("linkedin", 1, _) => "Importing the connection.",
			("linkedin", _, _) => $"{done:N0} of {total:N0} connections imported.",
			("updates", 0, _) => "Updating.",
			("updates", 1, _) => "Updating the contact.",
			("updates", _, _) => $"{done:N0} of {total:N0} contacts updated.",
			(_, 0, _) => "Merging.",
			(_, 1, _) => "Merging the group.",
			_ => $"{done:N0} of {total:N0} groups merged."
		};

		public void Start(string email)
		{
			this.email = email;
			Panel.Visibility = Visibility.Visible;
			// Fills the line at once so it doesn't sit blank until the first 250 ms tick.
			Follow();
			timer.Start();
		}

		public void Stop()
		{
			// The status is no longer read once the line is hidden.
			timer.Stop();
			Panel.Visibility = Visibility.Collapsed;
		}

		void Follow()
		{
			var p = w.Status.Merging;
			// The status holds one job at a time, so its numbers are shown only when it is this
			// kind of job for this account. Otherwise the bar spins with the kind's uncounted
			// wording.
			if (p.Email == email && p.Kind == kind && p.Total > 0)
			{
				bar.IsIndeterminate = false;
				bar.Maximum = p.Total;
				bar.Value = p.Done;
				text.Text = Words(kind, p.Done, p.Total);
			}
			else
			{
				bar.IsIndeterminate = true;
				text.Text = Words(kind, 0, 0);
			}
		}
	}

	/// <summary>The page's foot: "Select All" on the left, "Done" and "Merge Selected" on
	/// the right.</summary>
	public static (DockPanel foot, Button selectAll, Button merge) Foot(Action done, Action selectAll, Action merge)
	{
		var foot = new DockPanel { Margin = new(0, 10, 0, 0) };
		var all = Ui.Button("Select All", selectAll);
		all.Margin = new(0, 3, 3, 3);
		DockPanel.SetDock(all, Dock.Left);
		foot.Children.Add(all);
		var right = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
		// Escape presses Done and Enter presses Merge.
		var b = Ui.Button("Done", done); b.IsCancel = true; right.Children.Add(b);
		var m = Ui.Button("Merge Selected", merge); m.IsDefault = true; right.Children.Add(m);
		foot.Children.Add(right);
		return (foot, all, m);
	}

	/// <summary>The foot's two buttons, worded by what the page can do now: "Select All"
	/// only when there is something to tick, "Select None" once everything is; the merge
	/// button names how many groups are ticked.</summary>
	public static void Buttons(Button all, Button merge, int groups, int ticked, bool merging)
		{
			all.Visibility = groups > 0 ? Visibility.Visible : Visibility.Collapsed;
			// "Select None" appears only when there is at least one group and every group is
			// ticked.
			Ui.Rename(all, groups > 0 && ticked == groups ? "Select None" : "Select All");
			Ui.Rename(merge, merging ? "Merging…" : ticked == 0 ? "Merge Selected" : $"Merge {ticked:N0} Selected");
			// Merging is blocked while a merge runs and when nothing is ticked.
			merge.IsEnabled = !merging && ticked > 0;
		}

		/// <summary>The contact to keep: the one with the most to show in Contacts - a
		/// photo, then a name that looks like a person's, then how much else it carries
		/// (its emails, phone, company) - and between equal ones the first.</summary>
	public static ContactRow Keeps(IEnumerable<ContactRow> contacts)
	{
		ContactRow best = null;
		foreach (var c in contacts)
			if (best == null || Value(c).CompareTo(Value(best)) > 0) best = c;
		return best;
	}

	/// <summary>The tick beside a group, named for screen readers.</summary>
	public static CheckBox Tick(bool on, string name)
	{
		var tick = new CheckBox { IsChecked = on, VerticalAlignment = VerticalAlignment.Top, Margin = new(0, 1, 10, 0) };
		// Without a name a screen reader would announce only "check box".
		AutomationProperties.SetName(tick, name);
		return tick;
	}

	/// <summary>A group's row: its tick on the left, the group beside it, and a rule under
	/// it when asked for.</summary>
	public static UIElement Row(CheckBox tick, UIElement group, bool rule)
		{
			var block = new StackPanel { Margin = new(0, 6, 0, 4) };
			var line = new DockPanel();
			DockPanel.SetDock(tick, Dock.Left);
			line.Children.Add(tick);
			line.Children.Add(group);
			block.Children.Add(line);
			if (rule) block.Children.Add(new Separator { Margin = new(0, 10, 0, 0) });
			return block;
		}

		/// <summary>How much a contact shows in Contacts: a photo first; then a name that
		/// looks like a person's; then how many emails, phone and company it carries.</summary>
	internal static (int photo, int named, int details) Value(ContactRow c) => (
			c.Photo ? 1 : 0,
			LooksLikeAName(c.Name) ? 1 : 0,
			c.Emails.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length
				+ (c.Phone.Length > 0 ? 1 : 0) + (c.Organization.Length > 0 ? 1 : 0));

		/// <summary>Whether a name looks like a person's: not empty, not all capitals, and
		/// not starting with a title such as "Mr." or "Dr.".</summary>
	static bool LooksLikeAName(string name)
		{
			// Only letters count, so "J. SMITH 2" is judged on "JSMITH". A name with no letters
			// skips the capitals test.
			var letters = new string(name.Where(char.IsLetter).ToArray());
			if (letters.Length > 0 && letters == letters.ToUpperInvariant()) return false;
			// The first word is lowercased and its dots trimmed, so "Dr." and "dr" both match
			// "dr".
			var first = name.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault()?
				.ToLowerInvariant().Trim('.') ?? "";
			var title = new[] { "mr", "mrs", "ms", "miss", "dr", "prof" }.Contains(first);
			// An empty name never counts as a person's.
			return !title && name.Length > 0;
		}
}
