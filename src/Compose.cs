using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Lantario;

namespace Vellenor;

/// <summary>A message being composed: the draft is kept on the worker, so that closing the window
/// to look something up in a connected account does not lose what was written.</summary>
class Compose : Window
{
	readonly MainWindow w;
	string email;
	readonly Answer draft;
	readonly List<string> files = [];
	readonly Dictionary<string, string> names = [];
	readonly AddressField to, cc, bcc;
	readonly TextBox subject;
	readonly ComboBox from;
	readonly TextBlock fromText;
	// The editor's HTML where this machine has a web view; without one it is empty, and the
	// plain field below is what is written.
	string html { get => editor?.Html ?? ""; set { if (editor != null) editor.Html = value; } }
	readonly TextBox body;
	readonly WrapPanel attached;
	readonly TextBlock state = new() { Foreground = Ui.Caution, Margin = new(8, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
	readonly FormattedEditor editor;
	readonly List<(string email, Identity id)> senders = [];
	readonly Button insertButton;
	bool loadedOnce;
	bool sent;
	readonly List<UIElement> copies = [];
	readonly Button send, later, copiesButton;
	readonly StackPanel closing = new() { Orientation = System.Windows.Controls.Orientation.Horizontal };
	bool sending;
	readonly System.Windows.Threading.DispatcherTimer autosave = new() { Interval = TimeSpan.FromSeconds(3) };
	readonly TextBlock localTime;
	string untouched = "";
	readonly DockPanel root = new();
	AddinSide? pane;
	Identity? signed;
	bool saving;
	// The autosave on its way, if any: a save or send that follows it waits for it, so as to go
	// under the draft id that it may be the first to be given.
	Task lastSave = Task.CompletedTask;

	public Compose(MainWindow w, string email, Answer? draft)
	{
		this.w = w; this.email = email; this.draft = draft ?? new();
		Owner = w;
		Title = "New Message"; Width = 680; Height = 560;
		to = new(w, "To"); cc = new(w, "Cc"); bcc = new(w, "Bcc");
		to.Text = this.draft.To; cc.Text = this.draft.Cc; bcc.Text = this.draft.Bcc;
		subject = new TextBox { Text = this.draft.Subject };
		// The account and address the message is sent from: a choice among the identities of
		// this device's accounts.
		from = new ComboBox { Margin = new(0, 2, 0, 2), HorizontalAlignment = System.Windows.HorizontalAlignment.Left, MinWidth = 280 };
		fromText = new() { VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 4, 0, 4) };
		body = new() { Text = this.draft.Text, AcceptsReturn = true, TextWrapping = TextWrapping.Wrap,
			VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
		attached = new();
		// names maps an attachment's path to the name it is shown and sent with, for files whose
		// path does not say their name.
		foreach (var (path, name) in this.draft.Names) names[path] = name;
		foreach (var f in this.draft.Files) files.Add(f);

		var heads = new Grid { Margin = new(12, 12, 12, 6) };
		heads.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
		heads.ColumnDefinitions.Add(new() { Width = new(1, GridUnitType.Star) });
		heads.ColumnDefinitions.Add(new() { Width = GridLength.Auto });
		// The account the message is sent from, shown as the single choice that it usually is,
		// and offered as a switch to every account of this device only when there is a real one.
		var fromRow = new Grid();
		fromRow.Children.Add(fromText);
		fromRow.Children.Add(from);
		from.Visibility = Visibility.Collapsed;
		from.ToolTip = "The account and address that the message is sent from";
		fromText.Text = email;
		// When a message to somewhere else in the world is being written, the time it would be
		// there, for as long as a place is named: the clock someone else is working by.
		localTime = new() { Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap,
			Visibility = Visibility.Collapsed, Margin = new(0, 0, 0, 4) };
		to.Changed += () => LocalTimeLine.Fill(w, localTime, to.Text);
		LocalTimeLine.Fill(w, localTime, to.Text);
		var rows = new (string name, FrameworkElement field)[] {
			("From", fromRow), ("To", to), ("", localTime), ("Cc", cc), ("Bcc", bcc), ("Subject", subject)
		};
		// The two more fields, kept hidden while they are not wanted, and shown when the draft
		// has something in either of them or the button is pressed.
		bool more = this.draft.Cc.Length > 0 || this.draft.Bcc.Length > 0;
		for (var i = 0; i < rows.Length; i++)
		{
			heads.RowDefinitions.Add(new());
			var label = new TextBlock { Text = rows[i].name, Foreground = Ui.Secondary,
				Margin = new(0, 3, 10, 3), VerticalAlignment = VerticalAlignment.Center };
			rows[i].field.Margin = new(0, 2, 0, 2);
			AutomationProperties.SetName(rows[i].field, rows[i].name);
			Grid.SetRow(label, i); Grid.SetRow(rows[i].field, i);
			Grid.SetColumn(rows[i].field, 1);
			// The To row alone keeps to column 1, leaving column 2 free for the Cc Bcc button in
			// the same row.
			if (i != 1) Grid.SetColumnSpan(rows[i].field, 2);
			heads.Children.Add(label); heads.Children.Add(rows[i].field);
			// The Cc and Bcc rows, with their labels.
			if (i is 3 or 4)
			{
				copies.Add(label); copies.Add(rows[i].field);
				if (!more) label.Visibility = rows[i].field.Visibility = Visibility.Collapsed;
			}
		}

		// Offering the two more fields, in the column where they appear: and gone once shown.
		copiesButton = new() { Content = new TextBlock { Text = "Cc Bcc" }, ToolTip = "Add Cc and Bcc fields",
			Background = Brushes.Transparent, BorderThickness = new(0), Foreground = Ui.Secondary,
			Padding = new(8, 2, 4, 2), VerticalAlignment = VerticalAlignment.Center,
			Visibility = more ? Visibility.Collapsed : Visibility.Visible, Cursor = System.Windows.Input.Cursors.Hand };
		AutomationProperties.SetName(copiesButton, "Cc Bcc");
		copiesButton.Click += (_, _) => ShowCopies();
		// Row 1 is To, beside the field whose copies the button adds.
		Grid.SetRow(copiesButton, 1); Grid.SetColumn(copiesButton, 2);
		heads.Children.Add(copiesButton);

		// This is not awaited. Identities arrive later, and until then fromText shows the bare
		// account address and the combo box stays hidden.
		LoadSenders(this.draft.From);

		var bottom = new DockPanel { Margin = new(12, 2, 12, 12) };
		state.TextWrapping = TextWrapping.Wrap;
		state.Margin = new(3, 0, 3, 4);
		DockPanel.SetDock(state, Dock.Bottom);
		bottom.Children.Add(state);
		var buttons = new StackPanel
		{
			Orientation = System.Windows.Controls.Orientation.Horizontal,
			VerticalAlignment = VerticalAlignment.Bottom
		};
		DockPanel.SetDock(buttons, Dock.Right);
		var toolbox = new WrapPanel();
		// The toolbox: attaching files, putting things into the message, and the add-ins.
		toolbox.Children.Add(Ui.IconButton(Glyph.Attach, "Attach files", () =>
		{
			var dialog = new Microsoft.Win32.OpenFileDialog { Multiselect = true };
			if (dialog.ShowDialog(this) ?? false) { files.AddRange(dialog.FileNames); ShowFiles(); }
		}));
		// Putting something into the message, and what is kept for writing the same thing again:
		// free times found in the connected accounts, and one of a list that is kept on the worker.
		insertButton = null!;
		insertButton = Ui.Button("Insert", () => ShowInsert(insertButton), Glyph.Add);
		if (insertButton.Content is StackPanel sp)
		{
			var arrow = Ui.Icon(Glyph.Down, 9, null);
			arrow.Margin = new(6, 0, 0, 0);
			sp.Children.Add(arrow);
		}
		insertButton.ToolTip = "Put free times or a template into the message, or save it as a template";
		toolbox.Children.Add(insertButton);
		// The add-ins, in the pane that a message is read with, with what was written here as
		// their account and their draft. Only where a web view is, which this pane is.
		if (LantarioWeb.HasWebView && w.Addins.Count > 0)
			toolbox.Children.Add(AddinSide.Chooser(w, () => pane?.Addin.Id, ToggleAddin));
		buttons.Children.Add(closing);
		ShowClosing();
		later = Ui.IconButton("\uE823", "Send later, at a day and time that you choose", SendLater);
		AutomationProperties.SetName(later, "Send Later");
		buttons.Children.Add(later);
		send = Ui.Button("Send", () => Send(0), "\uE724");
		send.ToolTip = "Send now (Ctrl+Enter)";

		// Sending is what the writing is for, so it says so: the accent, where the other things
		// a window offers are toned down.
		if (TryFindResource("AccentButtonStyle") is Style accent)
		{
			send.Style = accent;
			send.Padding = new(16, 4, 16, 4);
			send.Margin = new(3);
		}
		buttons.Children.Add(send);
		InputBindings.Add(new KeyBinding(new LantarioCommand(() => { if (send.IsEnabled) Send(0); }),
			Key.Enter, ModifierKeys.Control));

		bottom.Children.Add(buttons);
		bottom.Children.Add(toolbox);
		DockPanel.SetDock(heads, Dock.Top);
		// The message grows to fill the window, as the body always did; the attachments, the
		// state and the buttons keep what they need.
		DockPanel.SetDock(bottom, Dock.Bottom);
		DockPanel.SetDock(attached, Dock.Bottom);
		attached.Margin = new(12, 0, 12, 0);
		body.Margin = new(12, 0, 12, 6);
		root.Children.Add(heads);
		root.Children.Add(bottom);
		root.Children.Add(attached);
		if (LantarioWeb.HasWebView)
		{
			// The very same editor as reading a message shows: bold, italic, lists, links, and
			// what it writes is sent as the message's HTML.
			editor = new FormattedEditor(w, this.draft.Html.Length > 0 ? this.draft.Html : TextHTML(body.Text))
			{ Margin = new(12, 0, 12, 6) };
			root.Children.Add(editor);
		}
		else root.Children.Add(body);
		Content = root;
		ShowFiles();
		to.Changed += Watch; cc.Changed += Watch; bcc.Changed += Watch;
		subject.TextChanged += (_, _) => Watch(); body.TextChanged += (_, _) => Watch();
		// The message as it stands until anything is written, so that a message that is still
		// untouched never drafts anything; and then again once the editor has been filled, which
		// it is only after its own page has loaded.
		untouched = Snapshot();
		loadedOnce = false;
		if (editor != null) editor.Changed += () =>
		{
			// The editor's first Changed comes only after its page has loaded and taken in the
			// draft's HTML. That event sets the baseline instead of counting as writing, or merely
			// opening a draft would start an autosave.
			if (!loadedOnce) { loadedOnce = true; untouched = Snapshot(); return; }
			Watch();
		};
		// The timer is one-shot: it stops before saving and starts again only on the next change.
		autosave.Tick += (_, _) => { autosave.Stop(); if (!saving) lastSave = SaveNow(); };
		Fit();
		from.SelectionChanged += (_, _) => FromChosen();

		// Closing drafts whatever has been written since the last save, so that closing the
		// window to look something up can never lose it.
		Closing += async (_, _) =>
		{
			autosave.Stop();
			// A window that was sent, cancelled or deleted has sent set and drafts nothing; so
			// does a message equal to its baseline. This covers Cancel too, which sets sent only
			// so that this handler skips the save.
			if (sent || Snapshot() == untouched) return;
			if (HasWords() || subject.Text.Trim() != "" || to.Text.Trim() != "")
			{
				// The request is built now, while the fields still hold their text, and the save
				// goes ahead without the window.
				var snapshot = Format.Recast<SaveDraftRequest>(Request());
				await lastSave;
				snapshot.DraftId = draft.DraftId;
				_ = w.Ask(v => WorkerApi.SaveDraftAsync(v, snapshot));
			}
		};
	}

	/// <summary>Something was written: the buttons follow, and the draft is saved a moment later.</summary>
	void Watch()
	{
		Fit();
		// Every change restarts the three-second timer, so a save happens only after three quiet
		// seconds. While sending, no timer runs at all.
		if (!sending) { autosave.Stop(); autosave.Start(); }
	}

	void Fit()
	{
		var bare = to.Text.Trim() == "" && cc.Text.Trim() == "" && bcc.Text.Trim() == "";
		// Send and Send Later need at least one recipient in To, Cc or Bcc; a subject or body
		// alone is not enough.
		send.IsEnabled = later.IsEnabled = !sending && !bare;
	}

	/// <summary>Shows the Cc and Bcc fields, and takes away the button that offered them.</summary>
	void ShowCopies()
	{
		foreach (var element in copies) element.Visibility = Visibility.Visible;
		copiesButton.Visibility = Visibility.Collapsed;
		cc.Focus();
	}

	/// <summary>Which of the senders of this device has been chosen; none, where there is only one,
	/// and then the chosen account is that of the connection itself.</summary>
	(string email, Identity id)? Sender => from.SelectedItem is ComboBoxItem i && i.Tag is int n && n < senders.Count
		? senders[n] : null;

	/// <summary>A sender has been chosen: where it belongs to another account, the message is that
	/// account's from now on, to be drafted and sent through it. An identity may bring its own signature.</summary>
	void FromChosen()
	{
		if (Sender is not var (account, id)) return;
		if (account != email)
		{
			// The draft that was already made lives on the old account's worker.
			if (draft.DraftId.Length > 0)
			{
				var request = new DeleteDraftRequest { Email = email, DraftId = draft.DraftId };
				_ = w.Ask(v => WorkerApi.DeleteDraftAsync(v, request));
				// With the id cleared, the draft counts as never kept, so the closing buttons go
				// back to Cancel until the first save through the new account. The baseline goes
				// too, so that the message is saved there even if nothing more is written.
				draft.DraftId = ""; untouched = ""; ShowClosing();
			}
			// The reply was found through the old account's messages, which it cannot see.
			draft.Thread = "";
			email = account;
			// This restarts the timer so that the message is drafted again, soon, under the new
			// account.
			autosave.Stop(); autosave.Start();
		}
		// The signature is swapped only when one identity gives way to another. The first
		// selection made by LoadSenders sets signed before SelectedItem, so id equals signed and
		// the editor is left alone. An identity with no HTML signature has its plain one
		// converted.
		if (signed != null && signed != id && editor != null)
			editor.Run("setSignature", id.SignatureHTML.Length > 0 ? id.SignatureHTML : TextHTML(id.Signature));
		signed = id;
	}

	/// <summary>The other end of the window: Cancel for a message that was never kept, Close for
	/// one that is a draft on the worker: closed, and there for later, where a delete is one
	/// button away rather than a question asked when the button to close is pressed.</summary>
	void ShowClosing()
	{
		closing.Children.Clear();
		if (draft.DraftId.Length == 0)
		{
			var cancel = Ui.Button("Cancel", () => { sent = true; Close(); });
			cancel.IsCancel = true;
			closing.Children.Add(cancel);
			return;
		}
		var delete = Ui.IconButton(Glyph.Delete, "Delete this draft", async () =>
		{
			autosave.Stop();
			var request = new DeleteDraftRequest { Email = email, DraftId = draft.DraftId };
			if (await w.Ask(v => WorkerApi.DeleteDraftAsync(v, request)) == null) return;
			sent = true; Close();
		});
		AutomationProperties.SetName(delete, "Delete Draft");
		closing.Children.Add(delete);
		var close = Ui.Button("Close", Close);
		close.ToolTip = "Close, and keep the message in Drafts";
		close.IsCancel = true;
		closing.Children.Add(close);
	}

	/// <summary>
	/// The \x01 separator keeps the fields from running together, so that text moved from one field
	/// to the next still counts as a change. Files are compared by path, in order.
	/// </summary>
	string Snapshot() => string.Join('\x01', to.Text, cc.Text, bcc.Text, subject.Text, body.Text, html,
		string.Join(',', files));

	async Task SaveNow()
	{
		// Only one save runs at a time, and none runs during or after sending. A save that is
		// skipped here is tried again on the next change, which restarts the timer.
		if (saving || sending || sent || Snapshot() == untouched) return;
		saving = true;
		var request = Format.Recast<SaveDraftRequest>(Request());
		// Offline, the saving waits until the next time that something is written.
		var (saved, _) = await w.TryAsk(v => WorkerApi.SaveDraftAsync(v, request));
		saving = false;
		// A message that was saved by a save that this one crossed: only a draft's own identity
		// is of any interest here. A send waits for this save, so its id is taken even then.
		if (saved == null || saved.DraftId.Length == 0 || saved.DraftId == draft.DraftId) return;
		// The first save of this message: it is a draft on the protocol's own terms now, so its
		// way out is Close, saving on the way out, rather than Cancel.
		var first = draft.DraftId.Length == 0;
		draft.DraftId = saved.DraftId;
		if (first) ShowClosing();
	}

	/// <summary>Opening an add-in beside the message, or closing it: the add-in works on the
	/// message as it is written here.</summary>
	void ToggleAddin(Addin addin)
	{
		if (pane is { } open)
		{
			root.Children.Remove(open); pane = null;
			// The open pane's width comes off the window before anything else. Choosing the same
			// add-in again just closes it; any other replaces it, and the window grows by the new
			// pane's width.
			Width -= open.ActualWidth;
			if (open.Addin.Id == addin.Id) return;
		}
		pane = new AddinSide(addin, () => ToggleAddin(addin))
		{
			Body = new AddinPane(w, addin, email, "", AddinComposeOf())
		};
		DockPanel.SetDock(pane, Dock.Right);
		root.Children.Insert(0, pane);
		Width += pane.Width;
	}

	AddinCompose AddinComposeOf() => new(
		() =>
		{
			// The sender as the add-in is told: the chosen identity, as the message is sent as it.
			var address = Sender?.id.Address ?? (draft.From.Length > 0 ? draft.From : email);
			var account = new JsonObject { ["displayName"] = email, ["emailAddress"] = address };
			var attachments = new JsonArray();
			// An attachment's id is its index in files. The resolver at the end maps it back the
			// same way, so removing a file shifts the ids of those after it.
			for (var i = 0; i < files.Count; i++)
				attachments.Add(new JsonObject
				{
					["id"] = i.ToString(),
					["name"] = names.TryGetValue(files[i], out var n) ? n : Path.GetFileName(files[i]),
					["contentType"] = "",
					["attachmentType"] = "file",
					["size"] = File.Exists(files[i]) ? new FileInfo(files[i]).Length : 0L,
					["isInline"] = false
				});
			var bodyHtml = editor != null ? html : "";
			return new JsonObject
			{
				["itemId"] = "",
				["itemType"] = "message",
				["subject"] = subject.Text,
				["from"] = account,
				["to"] = AddinCompose.Addresses(to.Text),
				["cc"] = AddinCompose.Addresses(cc.Text),
				["bcc"] = AddinCompose.Addresses(bcc.Text),
				["body"] = editor == null
					? body.Text
					: System.Net.WebUtility.HtmlDecode(Regex.Replace(bodyHtml, "<[^>]*>", "")),
				["bodyHtml"] = bodyHtml,
				["conversationId"] = draft.Thread, // the conversation: a thread's reply lands in it
				["attachments"] = attachments,
				["user"] = account.DeepClone()
			};
		},
		// Into the draft, before what is there, or over it: the add-in chooses which.
		(text, asHtml, replace) =>
		{
			if (editor != null) editor.Run("insert", asHtml ? text : TextHTML(text), replace);
			else
			{
				var plain = asHtml
					? System.Net.WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", "")) : text;
				body.Text = replace
					? plain : plain + (body.Text.StartsWith("\n") || body.Text.StartsWith("\r\n") ? "" : "\r\n\r\n") + body.Text;
			}
		},
		s => subject.Text = s,
		(path, name) => { files.Add(path); names[path] = name; ShowFiles(); },
		// Ids handed out here are indexes; an add-in's own attach hands out the stored file's path.
		id => int.TryParse(id, out var i) ? (i >= 0 && i < files.Count ? files[i] : null) : files.Contains(id) ? id : null);

	/// <summary>A plain message's text, as the editor holds it: the common case, a message written
	/// here without any formatting in it, which is sent as it is written.</summary>
	public static string TextHTML(string text) =>
		WebUtility.HtmlEncode(text).Replace("\r\n", "\n").Replace("\n", "<br>");

	/// <summary>Whether anything has been written into the message, as opposed to only its heads.</summary>
	bool HasWords() => (editor == null ? body.Text : Regex.Replace(html, "<[^>]*>", "")).Trim().Length > 0;

	SendRequest Request(long sendAt = 0) => new()
	{
		Email = email,
		// Sent as the chosen identity's own address, where one is chosen; as it otherwise is.
		From = Sender?.id.Address ?? draft.From,
		To = to.Text, Cc = cc.Text, Bcc = bcc.Text, Subject = subject.Text,
		Text = body.Text, Html = editor == null ? "" : html, Files = files.ToList(),
		InReplyTo = draft.InReplyTo, References = draft.References, Thread = draft.Thread,
		DraftId = draft.DraftId, SendAt = sendAt
	};

	/// <summary>Sends the message right away, or, with a time given, to be sent then; where the
	/// worker puts it in the Outbox first, an undo is offered until it leaves.</summary>
	async void Send(long sendAt)
	{
		autosave.Stop();
		state.Text = "";
		// sent is set here as well as sending, so that neither the autosave nor the Closing
		// handler drafts a message that is being sent. A failure below clears both.
		sending = sent = true;
		Ui.SetText(send, "Sending…");
		Fit();
		await lastSave;
		var request = Request(sendAt);
		var (response, failure) = await w.TryAsk(v => WorkerApi.SendAsync(v, request));
		if (response == null)
		{
			// The message was not sent: what is written is kept, and only the send is given up.
			sending = sent = false;
			Ui.SetText(send, "Send");
			Fit();
			state.Text = failure ?? "The message was not sent.";
			return;
		}
		// Undo is offered only when the worker queued the message in the Outbox and gave a
		// deadline that parses as a number.
		if (response.Outbox.Length > 0 && long.TryParse(response.UndoUntil, out long deadline))
			w.ShowUndo(email, response.Outbox, subject.Text, deadline);
		SentAway();
	}

	/// <summary>The message going away: the window slips and shrinks as it fades, and where motion
	/// is reduced, it only fades, and faster.</summary>
	void SentAway()
	{
		// Nothing reaches a window while it is leaving.
		IsHitTestVisible = false;
		var easing = new CubicEase { EasingMode = EasingMode.EaseIn };
		var time = TimeSpan.FromMilliseconds(Motion.Reduced ? 150 : 250);
		var shown = (FrameworkElement)Content!;
		// The web view draws above WPF content and would not fade or scale with it, so it is
		// hidden first.
		if (editor != null) editor.Visibility = Visibility.Hidden;
		if (pane != null) pane.Visibility = Visibility.Hidden;
		if (!Motion.Reduced && WindowState == WindowState.Normal)
		{
			// For a 680 by 560 window, this moves it 20.4 right and 16.8 − 24 = −7.2 down, and
			// shrinks it to 639.2 by 526.4.
			var width = ActualWidth; var height = ActualHeight;
			// Settling a little and ever so slightly smaller, as paper that is being taken away would.
			BeginAnimation(LeftProperty, new DoubleAnimation(Left + width * 0.03, time) { EasingFunction = easing });
			BeginAnimation(TopProperty, new DoubleAnimation(Top + height * 0.03 - 24, time) { EasingFunction = easing });
			BeginAnimation(WidthProperty, new DoubleAnimation(width * 0.94, time) { EasingFunction = easing });
			BeginAnimation(HeightProperty, new DoubleAnimation(height * 0.94, time) { EasingFunction = easing });
		}
		if (!Motion.Reduced)
		{
			var scale = new ScaleTransform(1, 1);
			var shift = new TranslateTransform();
			shown.RenderTransformOrigin = new(.5, .5);
			shown.RenderTransform = new TransformGroup { Children = { scale, shift } };
			scale.BeginAnimation(ScaleTransform.ScaleXProperty, new DoubleAnimation(.94, time) { EasingFunction = easing });
			scale.BeginAnimation(ScaleTransform.ScaleYProperty, new DoubleAnimation(.94, time) { EasingFunction = easing });
			shift.BeginAnimation(TranslateTransform.YProperty, new DoubleAnimation(-24, time) { EasingFunction = easing });
		}
		var fade = new DoubleAnimation(0, time) { EasingFunction = easing };
		// The window closes only once the fade ends. sent is already true by then, so closing
		// saves nothing.
		fade.Completed += (_, _) => Close();
		shown.BeginAnimation(OpacityProperty, fade);
	}

	/// <summary>The insert menu: free times, the templates to put into the message, and saving
	/// or deleting a template.</summary>
	async Task ShowInsert(Button under)
	{
		// Templates are fetched each time the menu opens; an unanswered request shows none.
		var templates = await w.Ask(v => WorkerApi.TemplatesAsync(v)) ?? [];
		var menu = new ContextMenu { PlacementTarget = under };
		var suggest = new MenuItem { Header = "Suggest Free Times…" };
		suggest.Click += (_, _) => SuggestTimes();
		menu.Items.Add(suggest);
		menu.Items.Add(new Separator());
		menu.Items.Add(new MenuItem { Header = "Templates", IsEnabled = false, FontWeight = FontWeights.SemiBold });
		if (templates.Count == 0) menu.Items.Add(new MenuItem { Header = "No templates yet", IsEnabled = false });
		foreach (var t in templates)
		{
			var use = new MenuItem { Header = t.Name };
			use.Click += async (_, _) =>
			{
				var request = new ApplyTemplateRequest
				{
					Id = t.Id, Subject = subject.Text, Text = body.Text,
					Html = editor == null ? "" : html
				};
				var (draft, failure) = await w.TryAsk(v => WorkerApi.ApplyTemplateAsync(v, request));
				if (failure != null) state.Text = failure;
				if (draft == null) return;
				subject.Text = draft.Subject;
				body.Text = draft.Text;
				// Setting html writes to the editor; "set" is then run with that same HTML.
				if (editor != null) { html = draft.Html; editor.Run("set", [html]); }
			};
			menu.Items.Add(use);
		}
		menu.Items.Add(new Separator());
		// What has been written here, kept once under a name, so that the next person with the
		// same message to send can put it in with one of the templates above.
		var save = new MenuItem { Header = "Save as Template…", IsEnabled = HasWords() };
		save.Click += async (_, _) =>
		{
			var name = Ui.AskText(this, "Save as a template",
				"The template keeps the subject and what you have written, without the signature or any message quoted below it. A template with the same name is replaced.",
				subject.Text, "Save");
			if (name == null) return;
			var request = new SaveTemplateRequest
			{
				Name = name, Subject = subject.Text, Text = body.Text,
				Html = editor == null ? "" : html
			};
			var (_, failure) = await w.TryAsk(v => WorkerApi.SaveTemplateAsync(v, request));
			if (failure != null) state.Text = failure;
		};
		menu.Items.Add(save);
		if (templates.Count > 0)
		{
			var remove = new MenuItem { Header = "Delete Template" };
			foreach (var t in templates)
			{
				var drop = new MenuItem { Header = t.Name };
				drop.Click += (_, _) => w.Ask(v => WorkerApi.DeleteTemplateAsync(v,
					new DeleteTemplateRequest { Id = t.Id }));
				remove.Items.Add(drop);
			}
			menu.Items.Add(remove);
		}
		menu.IsOpen = true;
	}

	/// <summary>Asks how long and over how many days, and puts the worker's answer into the message:
	/// nothing is written until the answer comes, and what is already in the message stays where
	/// it is.</summary>
	void SuggestTimes()
	{
		var length = Ui.Choices(new[] { (30L, "30 minutes"), (60L, "An hour"), (120L, "Two hours") }, 30L);
		length.Margin = new(0, 4, 0, 8);
		var days = Ui.Choices(new[] { (7L, "The next week"), (14L, "The next two weeks") }, 7L);
		days.Margin = new(0, 4, 0, 8);
		var win = new Window { Title = "Suggest Free Times", Owner = this,
			Width = 320, SizeToContent = SizeToContent.Height, WindowStartupLocation = WindowStartupLocation.CenterOwner,
			ResizeMode = ResizeMode.NoResize };
		var row = new StackPanel { Margin = new(16) };
		row.Children.Add(new TextBlock { Text = "For" });
		row.Children.Add(length);
		row.Children.Add(new TextBlock { Text = "In" });
		row.Children.Add(days);
		row.Children.Add(new TextBlock
		{
			Text = "vellenor looks in every calendar of every account for times that are free, on weekdays between 9:00 and 17:00, and puts up to five of them into the message.",
			Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap, FontSize = Ui.Font(11), Margin = new(0, 0, 0, 8)
		});
		var buttons = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
		var cancel = Ui.Button("Cancel", win.Close);
		cancel.IsCancel = true;
		buttons.Children.Add(cancel);
		var ok = Ui.Button("Put Them In", async () =>
		{
			win.Close();
			var request = new FreeTimesRequest
			{
				Emails = w.Status.Accounts.Where(a => a.Dir != "" && MainWindow.Keeps(a, "calendars")).Select(a => a.Email).ToList(),
				Minutes = Ui.Chosen(length, 30L), Days = Ui.Chosen(days, 7L)
			};
			var (found, failure) = await w.TryAsk(v => WorkerApi.FreeTimesAsync(v, request));
			// With no answer and no failure text, the state line is cleared rather than left
			// showing an old message.
			if (failure != null || found == null) { state.Text = failure ?? ""; return; }
			if (editor != null)
				editor.Run("insert", found.Html, false);
			else
				body.Text = found.Text + "\n\n" + body.Text;
		});
		ok.IsDefault = true;
		buttons.Children.Add(ok);
		row.Children.Add(buttons);
		win.Content = row;
		win.ShowDialog();
	}

	/// <summary>Asks for a day and a time, and sends the message then: the worker keeps it with the
	/// time it is to be sent, and sends it at that time if the program is running then, or as soon
	/// as it next runs.</summary>
	void SendLater()
	{
		var when = DateTime.Now.AddHours(1);
		// The proposed time is the hour after the next: at 14:37, one hour on is 15:37, which
		// becomes 15:00.
		when = new(when.Year, when.Month, when.Day, when.Hour, 0, 0);
		var date = new DatePicker { SelectedDate = when.Date, DisplayDateStart = DateTime.Today,
			SelectedDateFormat = DatePickerFormat.Long, Margin = new(0, 4, 0, 4) };
		var time = new TextBox { Text = when.ToString("HH:mm"), Width = 80,
			HorizontalAlignment = System.Windows.HorizontalAlignment.Left, Margin = new(0, 4, 0, 4) };
		var problem = new TextBlock { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap };
		var win = new Window { Title = "Send Later", Owner = this,
			Width = 320, SizeToContent = SizeToContent.Height, WindowStartupLocation = WindowStartupLocation.CenterOwner,
			ResizeMode = ResizeMode.NoResize };
		var row = new StackPanel { Margin = new(16) };
		row.Children.Add(new TextBlock { Text = "Send this message on" });
		row.Children.Add(date);
		row.Children.Add(new TextBlock { Text = "At, as hours and minutes on the 24-hour clock" });
		row.Children.Add(time);
		row.Children.Add(new TextBlock
		{
			Text = "vellenor sends it at that time if it is running then, or as soon as it next runs. Until then it waits on the account's page, where it can be changed.",
			Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap, FontSize = Ui.Font(11), Margin = new(0, 6, 0, 6)
		});
		row.Children.Add(problem);
		var buttons = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right };
		var cancel = Ui.Button("Cancel", win.Close);
		cancel.IsCancel = true;
		buttons.Children.Add(cancel);
		var ok = Ui.Button("Schedule", () =>
		{
			// TimeSpan.TryParse also accepts forms such as "1.02:00". The range check limits the
			// value to a time within one day.
			if (date.SelectedDate is not { } day || !TimeSpan.TryParse(time.Text, out var at) ||
				at < TimeSpan.Zero || at >= TimeSpan.FromDays(1))
			{ problem.Text = "Choose a day, and a time such as 09:30."; return; }
			var sendAt = day.Date + at;
			// The time must be more than a minute ahead. The day and time are read as local time.
			if (sendAt <= DateTime.Now.AddMinutes(1))
			{ problem.Text = "Choose a time at least a minute from now."; return; }
			win.Close();
			// DateTimeOffset applies this machine's local offset, so the worker receives an
			// absolute instant in Unix milliseconds.
			Send(new DateTimeOffset(sendAt).ToUnixTimeMilliseconds());
		});
		ok.IsDefault = true;
		buttons.Children.Add(ok);
		row.Children.Add(buttons);
		win.Content = row;
		win.ShowDialog();
	}

	async Task LoadSenders(string chosen)
	{
		// The identities of this message's account first, then those of every other account of
		// this device that is ready for mail; an account that does not answer offers none.
		var otherAccounts = w.Ready("mail").Where(e => e != email).ToList();
		// This account's identities are asked for first, so senders[0], shown when there is
		// nothing to choose, is always one of its own.
		foreach (var account in new[] { email }.Concat(otherAccounts))
		{
			var list = await w.Ask(v => WorkerApi.IdentitiesAsync(v, new IdentitiesRequest { Email = account }));
			if (list != null) senders.AddRange(list.Select(id => (account, id)));
		}
		// With no identities at all, the address shown is the account's own.
		if (senders.Count == 0) return;
		static string Describes(Identity id) =>
			id.Name.Length > 0 ? $"{id.Name} <{id.Address}>" : id.Address;
		fromText.Text = Describes(senders[0].id);
		// A single sender is shown as it is, with nothing to choose.
		if (senders.Count < 2) return;
		// Grouped by account, under a heading, where the senders come from more than one account.
		var grouped = senders.Select(s => s.email).Distinct().Count() > 1;
		string? lastAccount = null;
		for (var i = 0; i < senders.Count; i++)
		{
			if (grouped && senders[i].email != lastAccount)
			{
				lastAccount = senders[i].email;
				// A heading, and of no choice of its own.
				from.Items.Add(new ComboBoxItem
				{
					Content = lastAccount, IsEnabled = false, FontWeight = FontWeights.SemiBold
				});
			}
			from.Items.Add(new ComboBoxItem
			{
				Content = Describes(senders[i].id), Tag = i,
				Padding = new(grouped ? 16 : 4, 2, 4, 2)
			});
		}
		// The sender the draft had, among this account's own; else the account's first one.
		var ownFirst = from.Items.Cast<ComboBoxItem>()
			.Where(i => i.Tag is int n && senders[n].email == email)
			.ToList();
		// Headings carry no Tag and are filtered out above, so the cast is only ever applied to
		// sender items. If the draft's From is not among this account's addresses, the account's
		// first identity is chosen.
		var selected = ownFirst.FirstOrDefault(i => senders[(int)i.Tag!].id.Address == chosen)
			?? ownFirst.FirstOrDefault();
		// This is set before SelectedItem on purpose. Setting the selection raises FromChosen, and
		// that call must find the same identity already signed.
		signed = selected?.Tag is int sn ? senders[sn].id : null;
		from.SelectedItem = selected;
		from.Visibility = Visibility.Visible;
		fromText.Visibility = Visibility.Collapsed;
	}

	void ShowFiles()
	{
		attached.Children.Clear();
		// This works on a copy, since each chip's remove button changes files and redraws.
		foreach (var path in files.ToList())
		{
			var label = names.TryGetValue(path, out var n) ? n : Path.GetFileName(path);
			var chip = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal };
			chip.Children.Add(Ui.Labelled(Glyph.Attach, label, Ui.Secondary));
			var remove = Ui.IconButton("\uE711", "Remove " + label, () =>
			{
				files.Remove(path); ShowFiles();
				// Removing a file is a change to the message, so the draft is saved again after
				// the pause.
				autosave.Stop(); autosave.Start();
			});
			remove.Padding = new(4, 1, 4, 1);
			remove.Margin = new(6, 0, 0, 0);
			chip.Children.Add(remove);
			attached.Children.Add(new Border
			{
				Child = chip, Background = Ui.Subtle, CornerRadius = new(12),
				Padding = new(10, 2, 4, 2), Margin = new(0, 2, 8, 2)
			});
		}
	}
}
