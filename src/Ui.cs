using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Vellenor;

internal static class Ui
{
	public const double S1 = 4;
	public const double S2 = 8;
	public const double S3 = 12;
	public const double S4 = 16;
	public const double S5 = 20;
	public const double S6 = 24;
	public const double SmallRadius = 6;
	public const double CardRadius = 10;
	public const double PanelRadius = 14;
	public const double Readable = 620;

	// Every size follows the person's text scale and is rounded to the half
	// point, so the layout adds up the same at every setting.
	public static double Font(double size) =>
		Math.Round(size * TextScale.Factor * 2) / 2;
	public static Style Selectable => (Style)Application.Current.FindResource("Selectable");

	/// <summary>A symbol from Segoe Fluent Icons, or Segoe MDL2 Assets where
	/// that font is missing.</summary>
	public static TextBlock Icon(string glyph, double size = 14, Brush colour = null)
	{
		var icon = new TextBlock
		{
			Text = glyph,
			FontFamily = IconFont,
			FontSize = size,
			VerticalAlignment = VerticalAlignment.Center,
		};
		if (colour != null) icon.Foreground = colour;
		return icon;
	}

	/// <summary>Words drawn with a symbol beside them, centred on a line.</summary>
	public static StackPanel Labelled(string glyph, string text, Brush iconColour = null) =>
		new()
		{
			Orientation = Orientation.Horizontal,
			Children =
			{
				Icon(glyph, colour: iconColour),
				new TextBlock { Text = text, Margin = new Thickness(6, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center },
			},
		};

	/// <summary>A tidy button with a symbol beside its words.</summary>
	public static Button Button(string text, Action click, string glyph = "")
	{
		// The visible words sit beside the symbol; the button's real name is
		// the words alone, without the glyph.
		var button = new Button
		{
			Content = glyph.Length > 0 ? Labelled(glyph, text) : new TextBlock { Text = text },
			Padding = new Thickness(12, 3, 12, 3),
			Margin = new Thickness(3),
		};
		// The automation name is set explicitly, because with a glyph the content's text would
		// otherwise include the symbol character.
		AutomationProperties.SetName(button, text);
		button.Click += (_, _) => click();
		return button;
	}

	/// <summary>A button that is a symbol alone, for rows where words would
	/// repeat on every line. The words are shown as its tooltip and are what a
	/// screen reader and voice control use for its name.</summary>
	public static Button IconButton(string glyph, string words, Action click)
	{
		var button = new Button
		{
			Content = Icon(glyph),
			ToolTip = words,
			Padding = new Thickness(8, 4, 8, 4),
			Margin = new Thickness(3),
		};
		AutomationProperties.SetName(button, words);
		button.Click += (_, _) => click();
		return button;
	}

	/// <summary>The words of a button built by this file, whether it is the
	/// symbol and words form or words alone.</summary>
	public static void SetText(Button b, string text)
	{
		// The checks follow the two shapes Button makes: a lone TextBlock, or the Labelled panel
		// whose second child holds the words. Any other content is replaced by plain words, which
		// drops a symbol.
		if (b.Content is TextBlock t) t.Text = text;
		else if (b.Content is StackPanel { Children.Count: 2 } p && p.Children[1] is TextBlock w) w.Text = text;
		else b.Content = new TextBlock { Text = text };
	}
	/// <summary>
	/// SetText alone leaves the screen-reader name at the old words; this keeps the two in step.
	/// </summary>
	public static void Rename(Button b, string text)
	{
		SetText(b, text);
		AutomationProperties.SetName(b, text);
	}

	/// <summary>The words shown where a list has nothing in it.</summary>
	public static UIElement Empty(string text) =>
		new TextBlock { Text = text, Foreground = Secondary, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };

	/// <summary>A small window that asks one question with named answers and a
	/// Cancel.</summary>
	public static void Choose(Window owner, string title, string text,
		params (string answer, Action go)[] answers)
	{
		var win = new Window
		{
			Owner = owner, Title = title, SizeToContent = SizeToContent.WidthAndHeight,
			ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterOwner,
		};
		var stack = new StackPanel { Margin = new Thickness(16), MaxWidth = 420 };
		stack.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 12) });
		var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
		// Cancel is added first, so it sits leftmost and the named answers follow it in the given
		// order.
		var cancel = Button("Cancel", () => win.Close());
		cancel.IsCancel = true;
		row.Children.Add(cancel);
		foreach (var (answer, go) in answers)
			row.Children.Add(Button(answer, () => { win.Close(); go(); }));
		stack.Children.Add(row);
		win.Content = stack;
		// ShowDialog blocks until the window closes, so any chosen action has already run when
		// Choose returns.
		win.ShowDialog();
	}

	/// <summary>Asks for a line of text and returns it, or null when the person
	/// backs out. The box is selected on opening, so typing replaces what is
	/// there: a folder name and a display name are words a person chooses, not
	/// existing text to type around.</summary>
	public static string AskText(Window owner, string title, string text, string initial, string ok)
	{
		// Answer stays null unless the confirm button runs, so closing by Escape, Cancel or the
		// title bar all return null; an empty box confirmed returns an empty string, not null.
		string answer = null;
		var win = new Window
		{
			Owner = owner, Title = title, SizeToContent = SizeToContent.WidthAndHeight,
			ResizeMode = ResizeMode.NoResize, WindowStartupLocation = WindowStartupLocation.CenterOwner,
		};
		var stack = new StackPanel { Margin = new Thickness(16), MaxWidth = 420 };
		stack.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 8) });
		var box = new TextBox { Text = initial, MinWidth = 300, Margin = new Thickness(0, 0, 0, S3) };
		stack.Children.Add(box);
		var row = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
		var cancel = Button("Cancel", () => win.Close());
		cancel.IsCancel = true;
		row.Children.Add(cancel);
		var confirm = Button(ok, () => { answer = box.Text; win.Close(); });
		confirm.IsDefault = true;
		row.Children.Add(confirm);
		stack.Children.Add(row);
		win.Content = stack;
		// Focus and selection wait for Loaded, because the box cannot take focus before the window
		// is shown.
		win.Loaded += (_, _) => { box.Focus(); box.SelectAll(); };
		win.ShowDialog();
		return answer;
	}

	/// <summary>A labelled control in a two-column form. The label sits to the
	/// left so a row of fields lines its boxes up.</summary>
	public static void Row(Grid grid, string name, UIElement value)
	{
		// The new row's index is the count before adding it, so each call appends one row below
		// the previous ones.
		var row = grid.RowDefinitions.Count;
		grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		var label = new TextBlock
		{
			Text = name, Foreground = Secondary,
			Margin = new Thickness(0, 4, 10, 4), HorizontalAlignment = HorizontalAlignment.Right, VerticalAlignment = VerticalAlignment.Center,
		};
		Grid.SetRow(label, row);
		Grid.SetRow(value, row);
		Grid.SetColumn(value, 1);
		grid.Children.Add(label);
		grid.Children.Add(value);
	}
	public static Grid Form()
	{
		var grid = new Grid();
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		grid.ColumnDefinitions.Add(new ColumnDefinition());
		return grid;
	}

	/// <summary>A box showing words of guidance that disappear once the box
	/// holds a value.</summary>
	public static Grid Prompted(TextBox box, string words)
	{
		// The hint is a separate text block behind the box rather than drawn
		// inside it.
		var hint = new TextBlock
		{
			Text = words, Foreground = Secondary, IsHitTestVisible = false,
			Margin = new Thickness(11, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center,
			TextTrimming = TextTrimming.CharacterEllipsis,
		};
		// The same words tell a screen reader what the box is for.
		AutomationProperties.SetName(box, words);
		// Hidden rather than Collapsed keeps the hint's space, so the grid does not change size as
		// the text appears.
		box.TextChanged += (_, _) => hint.Visibility = box.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
		// The initial state is set directly too, because TextChanged does not fire for text the
		// box already holds.
		hint.Visibility = box.Text.Length > 0 ? Visibility.Hidden : Visibility.Visible;
		var grid = new Grid { Margin = new Thickness(0, 3, 6, 3), VerticalAlignment = VerticalAlignment.Center };
		grid.Children.Add(box);
		// The hint is added after the box so it draws on top; IsHitTestVisible false lets clicks
		// pass through to the box.
		grid.Children.Add(hint);
		return grid;
	}

	/// <summary>A one-line box.</summary>
	public static TextBox Field(string text) =>
		new() { Text = text, Margin = new Thickness(0, 2, 0, 2) };

	/// <summary>One setting as the plain sentence a person reads it as, with the
	/// control they change it by at its right and the explanation beneath.</summary>
	public static Grid SettingRow(string title, string caption, FrameworkElement control)
	{
		var grid = new Grid { Margin = new Thickness(0, 6, 0, 6) };
		grid.ColumnDefinitions.Add(new ColumnDefinition());
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
		var words = new TextBlock
		{
			Text = title, TextWrapping = TextWrapping.Wrap,
			VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 0, 12, 0),
		};
		grid.Children.Add(words);
		control.VerticalAlignment = VerticalAlignment.Center;
		// The control takes the row's title as its accessible name, replacing any name set on it
		// before.
		AutomationProperties.SetName(control, title);
		Grid.SetColumn(control, 1);
		grid.Children.Add(control);
		var note = new TextBlock
		{
			Text = caption, Foreground = Secondary, FontSize = CaptionSize,
			TextWrapping = TextWrapping.Wrap, MaxWidth = Readable,
			HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 4, 0, 0),
		};
		Grid.SetRow(note, 1);
		Grid.SetColumnSpan(note, 2);
		grid.Children.Add(note);
		return grid;
	}

	/// <summary>A warning, said once: a symbol, the words, and whatever buttons
	/// resolve it.</summary>
	public static Border Notice(string glyph, string text, params Button[] buttons)
	{
		// The third column is added after the icon, but column definitions only need to exist
		// before layout, so the order does not matter.
		var b = new Grid();
		b.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		b.ColumnDefinitions.Add(new ColumnDefinition());
		var mark = Icon(glyph, 16, Caution);
		mark.VerticalAlignment = VerticalAlignment.Top;
		mark.Margin = new Thickness(0, 2, 10, 0);
		b.Children.Add(mark);
		b.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		var note = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 2, S3, 2) };
		Grid.SetColumn(note, 1);
		b.Children.Add(note);
		var panel = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Center };
		foreach (var button in buttons) panel.Children.Add(button);
		Grid.SetColumn(panel, 2);
		b.Children.Add(panel);
		// The bottom margin separates the notice from what follows.
		return new Border
		{
			Child = b, Background = CautionTint, CornerRadius = new CornerRadius(8),
			Padding = new Thickness(S3, 8, S3, 8), Margin = new Thickness(0, 0, 0, 14),
		};
	}

	/// <summary>A section with a signpost title above it, set into a card.
	/// Every title goes through this one definition so two screens no longer
	/// argue about what "Heading" means.</summary>
	public static StackPanel Group(string title, UIElement content, bool first = false)
	{
		var group = new StackPanel { Margin = new Thickness(0, first ? 0 : 18, 0, 0) };
		// An empty title adds no text block, leaving the card alone; a null title would throw
		// here.
		if (title.Length > 0)
			// A section title is set bold so the sections stand apart from
			// the names inside them.
			group.Children.Add(new TextBlock
			{
				Text = title, FontWeight = FontWeights.SemiBold,
				TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 6),
			});
		group.Children.Add(new Border
		{
			Child = content, Background = Card, BorderBrush = CardStroke, BorderThickness = new Thickness(1),
			CornerRadius = new CornerRadius(CardRadius),
			Padding = new Thickness(14, 10, 14, S3),
		});
		return group;
	}

	/// <summary>A job with everything you may do to it in the same place:
	/// what it is called, what it says about itself, and the choices you have,
	/// one line of choices.</summary>
	public static Border JobRow(string title, System.Collections.Generic.IEnumerable<UIElement> details,
		System.Collections.Generic.IEnumerable<UIElement> actions, bool running = false)
	{
		var body = new StackPanel();
		var header = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 4) };
		header.Children.Add(new TextBlock { Text = title, FontWeight = FontWeights.SemiBold, FontSize = SubheadingSize, TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center });
		// While a job is working a bar beside its title shows it, moving
		// unless the person has asked for reduced motion.
		if (running) header.Children.Add(new ProgressBar { IsIndeterminate = !Motion.Reduced, Width = 16, Height = 4, Margin = new Thickness(8, 0, 0, 0), VerticalAlignment = VerticalAlignment.Center });
		body.Children.Add(header);
		foreach (var d in details) body.Children.Add(d);
		// The negative left margin cancels the 3-unit margin each button from this file carries,
		// so the first button lines up with the title.
		var buttons = new WrapPanel { Margin = new Thickness(-3, 4, 0, 0) };
		foreach (var a in actions) buttons.Children.Add(a);
		// The action strip is added only when there are actions, so a row with none gets no
		// trailing gap.
		if (buttons.Children.Count > 0) body.Children.Add(buttons);
		return new Border { Child = body, Background = RowFill, CornerRadius = new CornerRadius(SmallRadius), Padding = new Thickness(S3), Margin = new Thickness(0, 4, 0, 4) };
	}

	/// <summary>The name and the selectable value side by side, one row each,
	/// so a job's words sit together instead of one above the other.</summary>
	public static Grid JobFacts(System.Collections.Generic.IEnumerable<(string, string)> facts)
	{
		var grid = new Grid { Margin = new Thickness(0, 0, 0, 2) };
		grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
		grid.ColumnDefinitions.Add(new ColumnDefinition());
		foreach (var (name, value) in facts)
		{
			var row = grid.RowDefinitions.Count;
			grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
			var label = new TextBlock { Text = name, Foreground = Secondary, Margin = new Thickness(0, 1, Ui.S4, 1) };
			var box = new TextBox
			{
				Text = value, Style = Ui.Selectable, TextWrapping = TextWrapping.Wrap,
				Margin = new Thickness(0, 1, 0, 1), ToolTip = value,
			};
			Grid.SetRow(label, row); Grid.SetRow(box, row);
			Grid.SetColumn(box, 1);
			grid.Children.Add(label); grid.Children.Add(box);
		}
		return grid;
	}

	/// <summary>A bold heading with extra space above it than below, so it sits
	/// with the part it names rather than the one above.</summary>
	public static TextBlock Heading(string text) =>
		new() { Text = text, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, Ui.S3, 0, 4) };

	/// <summary>Type sizes on the person's text scale.</summary>
	public static double TitleSize => Font(20);
	public static double HeadingSize => Font(17);
	public static double SubheadingSize => Font(14);
	public static double BodySize => Font(13);
	public static double CaptionSize => Font(12);
	/// <summary>A section: its controls set apart from the ones before and after.</summary>
	public static SolidColorBrush CardFill => Card;
	/// <summary>A repeated entry inside a section.</summary>
	public static SolidColorBrush RowFill => Subtle;

	/// <summary>The window's own heading: what somebody reads to find their way.</summary>
	public static TextBlock Title(string text) =>
		new()
		{
			Text = text, FontSize = TitleSize, FontWeight = FontWeights.SemiBold,
			TextWrapping = TextWrapping.Wrap,
		};

	/// <summary>Explanation set small, in the secondary colour, under what it explains.</summary>
	public static TextBlock Caption(string text, bool small = false) =>
		new()
		{
			Text = text, Foreground = Secondary, FontSize = small ? CaptionSize : BodySize,
			TextWrapping = TextWrapping.Wrap, MaxWidth = Readable, HorizontalAlignment = HorizontalAlignment.Left,
		};

	/// <summary>A page with real sections: a title block, then each part of
	/// what it holds in its own set, with the space between them saying so.</summary>
	public static StackPanel Section(string title, string caption, UIElement content, bool first = false)
	{
		var group = new StackPanel { Margin = new Thickness(0, first ? 0 : S6, 0, 0) };
		var heading = new TextBlock
		{
			Text = title, FontSize = HeadingSize, FontWeight = FontWeights.SemiBold,
			TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 0, 0, 4),
		};
		// Marking the title as a level 2 heading lets screen-reader users jump between sections.
		AutomationProperties.SetHeadingLevel(heading, AutomationHeadingLevel.Level2);
		group.Children.Add(heading);
		if (caption.Length > 0)
		{
			var note = Caption(caption);
			note.Margin = new Thickness(0, 0, 0, 8);
			group.Children.Add(note);
		}
		group.Children.Add(new Border
		{ Child = content, Background = CardFill, CornerRadius = new CornerRadius(CardRadius), Padding = new Thickness(S3) });
		return group;
	}

	/// <summary>A card with a symbol and a title at its head and its facts
	/// beneath.</summary>
	public static Border FactCard(string title, string glyph, System.Collections.Generic.IEnumerable<UIElement> facts)
	{
		var body = new StackPanel();
		var header = Ui.Labelled(glyph, title);
		// The title is the last text in the header's line; it is set bold at
		// the subheading size.
		if (header.Children.OfType<TextBlock>().LastOrDefault() is TextBlock t)
		{
			t.FontWeight = FontWeights.SemiBold;
			t.FontSize = SubheadingSize;
		}
		header.Margin = new Thickness(0, 0, 0, 8);
		body.Children.Add(header);
		foreach (var f in facts) body.Children.Add(f);
		return new Border
		{ Child = body, Background = CardFill, CornerRadius = new CornerRadius(CardRadius),
		Padding = new Thickness(S3), Margin = new Thickness(0, 0, S3, S3) };
	}

	/// <summary>One fact: what it is called, then what it is, and the note
	/// about it, in that order. The value is selectable because a path and an
	/// address are things people copy out of here.</summary>
	public static StackPanel Fact(string name, string value, string note = "", params UIElement[] beside)
	{
		var body = new StackPanel { Margin = new Thickness(0, 0, 0, 8) };
		// The name is small and read as the label it is.
		body.Children.Add(new TextBlock { Text = name, Foreground = Secondary, FontSize = CaptionSize, TextWrapping = TextWrapping.Wrap });
		var line = new WrapPanel();
		line.Children.Add(new TextBox { Text = value, Style = Ui.Selectable, TextWrapping = TextWrapping.Wrap, ToolTip = value, VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(0, 2, 8, 2) });
		foreach (var b in beside)
		{
			// Only framework elements can take the alignment and margin; other elements are added
			// as given.
			if (b is FrameworkElement f) { f.VerticalAlignment = VerticalAlignment.Center; f.Margin = new Thickness(0, 2, 8, 2); }
			line.Children.Add(b);
		}
		body.Children.Add(line);
		if (note.Length > 0) body.Children.Add(new TextBlock { Text = note, Foreground = Secondary, FontSize = CaptionSize, TextWrapping = TextWrapping.Wrap });
		// A note is joined with a full stop, otherwise just the name and value: "Server,
		// mail.example. Needs login" versus "Server, mail.example".
		AutomationProperties.SetName(body, note.Length > 0 ? $"{name}, {value}. {note}" : name + ", " + value);
		return body;
	}

	/// <summary>Two or three sections side by side when there is room for them
	/// to be read at a comfortable width, and one above the other when there is
	/// not.</summary>
	public static UIElement Cards(double least, params UIElement[] cards)
	{
		// The negative right margin takes back the right margin each card built by FactCard
		// carries, so the last column lines up with the edge.
		var grid = new UniformGrid { Columns = cards.Length, Margin = new Thickness(0, S3, -S3, 0) };
		foreach (var c in cards) grid.Children.Add(c);
		// Columns is recomputed from the width on every resize: a 1300-wide grid with least 400
		// gives 3 columns, 700 gives 1; the result never drops below 1 or rises above the card
		// count, and a width under least still yields 1.
		grid.SizeChanged += (_, e) => grid.Columns = Math.Max(1, Math.Min(cards.Length, (int)(e.NewSize.Width / least)));
		return grid;
	}

	/// <summary>The line under something on the account screen that is not being
	/// done, written out in the window's own words, or nothing at all when there
	/// is nothing to say.</summary>
	public static UIElement WhyNot(string reason)
	{
		// A collapsed empty border stands in for nothing, so callers can always add the result to
		// a panel.
		if (string.IsNullOrEmpty(reason)) return new Border { Visibility = Visibility.Collapsed };
		var panel = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 4, 0, 0) };
		var mark = Icon("\uE946", CaptionSize, Secondary);
		mark.VerticalAlignment = VerticalAlignment.Top;
		mark.Margin = new Thickness(0, 2, 6, 0);
		panel.Children.Add(mark);
		panel.Children.Add(new TextBlock { Text = reason, Foreground = Secondary, FontSize = CaptionSize, TextWrapping = TextWrapping.Wrap, MaxWidth = Readable });
		AutomationProperties.SetName(panel, reason);
		return panel;
	}

	private static bool daysInWords;

	/// <summary>Makes every [DatePicker] in the program show its date in the
	/// long form once it is loaded. It targets the picker rather than the
	/// shared culture, which other parts of the program rely on.</summary>
	public static void DaysInWords()
	{
		// The class handler is registered once for the process; a second call would add a second
		// handler for every picker.
		if (daysInWords) return;
		daysInWords = true;
		// A class handler runs for every DatePicker as it loads, including ones created after this
		// call, so it must be called before the pickers appear to affect them all.
		EventManager.RegisterClassHandler(typeof(DatePicker), FrameworkElement.LoadedEvent,
			new RoutedEventHandler((sender, _) =>
			{
				// Only the display format changes; the selected date and the culture are left as
				// they are.
				if (sender is DatePicker p) p.SelectedDateFormat = DatePickerFormat.Long;
			}));
	}

	/// <summary>The picker every grid here uses for a day: spelled out, and
	/// carrying a name so a screen reader says what the date is for.</summary>
	public static DatePicker DayPicker(DateTime day, string name)
	{
		var picker = new DatePicker { SelectedDate = day, SelectedDateFormat = DatePickerFormat.Long };
		AutomationProperties.SetName(picker, name);
		return picker;
	}

	// The colours the program's own surfaces are painted in.
	public static readonly SolidColorBrush Primary = new(Colors.Black);
	public static readonly SolidColorBrush Secondary = new(Colors.Gray);
	public static readonly SolidColorBrush Critical = new(Colors.Firebrick);
	public static readonly SolidColorBrush Caution = new(Colors.DarkOrange);
	// A faint orange ground for a warning, so an orange word on it keeps its
	// colour.
	public static readonly SolidColorBrush CautionTint = new(Color.FromArgb(34, 157, 93, 0));
	public static readonly SolidColorBrush Success = new(Colors.SeaGreen);
	public static readonly SolidColorBrush Accent = new(Theme.LightAccent);
	/// <summary>The colour a filled accent element is painted in.</summary>
	public static readonly SolidColorBrush AccentFill = new(Theme.LightAccent);
	public static readonly SolidColorBrush OnAccent = new(Colors.White);
	/// <summary>A faint green tint.</summary>
	public static readonly SolidColorBrush AccentTint = new(Color.FromArgb(36, 46, 110, 74));
	public static readonly SolidColorBrush Card = new(Color.FromArgb(20, 128, 128, 128));
	public static readonly SolidColorBrush CardStroke = new(Color.FromArgb(64, 128, 128, 128));
	public static readonly SolidColorBrush Subtle = new(Color.FromArgb(10, 0, 0, 0));
	public static readonly SolidColorBrush Divider = new(Color.FromArgb(30, 0, 0, 0));
	public static readonly SolidColorBrush Surface = new(Colors.White);
	/// <summary>
	/// WPF tries the families in order, so the second is used only where the first is missing.
	/// </summary>
	public static readonly FontFamily IconFont = new("Segoe Fluent Icons, Segoe MDL2 Assets");

	/// <summary>A colour given as the sort of hex a person writes, or a default
	/// blue when it is not one.</summary>
	public static SolidColorBrush Colour(string colour, byte alpha = 255)
	{
		var c = Color.FromRgb(0x35, 0x84, 0xE4);
		// Only text starting with '#' is parsed, so a colour name falls back to the default blue;
		// a FormatException from a malformed hex is swallowed and also leaves the blue, and the
		// alpha argument always replaces whatever alpha the text carried.
		try { if (colour.StartsWith('#')) c = (Color)ColorConverter.ConvertFromString(colour); } catch (FormatException) { }
		return new SolidColorBrush(Color.FromArgb(alpha, c.R, c.G, c.B));
	}

	/// <summary>Lines in a list box with less air around them, without closing
	/// the rows so far that nothing is left to press.</summary>
	public static void Tight(ListBox list, double across = 8, double down = 3)
	{
		// The new style is based on the application's ListBoxItem style so the theme's look is
		// kept and only padding, margin and minimum height change.
		var style = new Style(typeof(ListBoxItem), Application.Current.TryFindResource(typeof(ListBoxItem)) as Style);
		style.Setters.Add(new Setter(Control.PaddingProperty, new Thickness(across, down, across, down)));
		// A zero minimum height lets the padding alone decide how tall a row is.
		style.Setters.Add(new Setter(FrameworkElement.MinHeightProperty, 0.0));
		style.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(2, 1, 2, 1)));
		list.ItemContainerStyle = style;
	}

	/// <summary>The choice a list of options stands for, or [fallback] when the
	/// chosen entry carries no value of that type.</summary>
	public static T Chosen<T>(this ComboBox box, T fallback) =>
		box.SelectedItem is ComboBoxItem i && i.Tag is T v ? v : fallback;
	public static string Chosen(ComboBox box) => Chosen(box, "");

	/// <summary>Dock an element in its DockPanel, returning it so it can be added in one go.</summary>
	public static T Dock<T>(this T element, System.Windows.Controls.Dock side = System.Windows.Controls.Dock.Top) where T : UIElement
	{
		DockPanel.SetDock(element, side);
		return element;
	}

	/// <summary>A drop-down list from value/label pairs. The value is kept on
	/// each entry, so reading it back never depends on the label shown.</summary>
	public static ComboBox Choices<T>(System.Collections.Generic.IEnumerable<(T value, string label)> choices, T chosen)
	{
		var box = new ComboBox();
		foreach (var (value, label) in choices)
			box.Items.Add(new ComboBoxItem { Content = label, Tag = value });
		// Equals compares the boxed tags, so a value type matches by value; when nothing matches
		// the first entry is selected, and an empty list leaves the selection null.
		box.SelectedItem = box.Items.Cast<ComboBoxItem>().FirstOrDefault(i => Equals(i.Tag, chosen)) ?? (box.Items.Count > 0 ? box.Items[0] : null);
		return box;
	}
}
