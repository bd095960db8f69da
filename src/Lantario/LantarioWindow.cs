namespace Lantario;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

/// <summary>
/// Every Lantario window is this class. It provides a problem bar, an update bar that offers a
/// download, a toast, and the window-level keys for undo and redo. The body is whatever the
/// caller puts in it; this class decides nothing of its content.
/// </summary>
public class LantarioWindow : Window
{
    readonly Grid root = new();
    readonly ContentPresenter body = new();
    readonly Border problemBar, updateBar, toastBar;
    readonly TextBlock problemText = new() { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center };
    readonly TextBlock updateText = new() { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center };
    readonly TextBlock toastText = new() { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Center, Foreground = Brushes.White };
    readonly Button toastButton = new() { Margin = new(12, 0, 0, 0), Visibility = Visibility.Collapsed };
    readonly System.Windows.Threading.DispatcherTimer toastTimer = new();
    bool toastWaiting;
    readonly System.Windows.Controls.Primitives.Popup toastPopup = new()
    {
        // A popup of its own, so it floats above the body's content and stays out of the
        // window's layout.
        AllowsTransparency = true,
        StaysOpen = true,
        // Relative to the body, not the window.
        Placement = System.Windows.Controls.Primitives.PlacementMode.Relative,
    };
    System.Action? toastAction;
    string updateLink = "";

    /// <summary>
    /// Throws if the running application is not a LantarioApp.
    /// </summary>
    public LantarioApp App => (LantarioApp)Application.Current;

    public LantarioWindow()
    {
        root.RowDefinitions.Add(new() { Height = GridLength.Auto });
        root.RowDefinitions.Add(new() { Height = GridLength.Auto });
        root.RowDefinitions.Add(new() { Height = new(1, GridUnitType.Star) });

        problemBar = Bar(problemText, null, Color.FromArgb(0x40, 0xE5, 0xA5, 0x0A));
        var download = new Button { Content = "Download", Margin = new(12, 0, 0, 0) };
        // An empty link does nothing, since LantarioOpen.Uri returns early on empty input.
        download.Click += (_, _) => LantarioOpen.Uri(updateLink);
        updateBar = Bar(updateText, download, Color.FromArgb(0x30, 0x00, 0x78, 0xD4));

        Grid.SetRow(problemBar, 0);
        Grid.SetRow(updateBar, 1);
        Grid.SetRow(body, 2);
        root.Children.Add(problemBar);
        root.Children.Add(updateBar);
        root.Children.Add(body);

        var toastRow = new DockPanel();
        var close = new Button { Content = "\uE711", FontFamily = new("Segoe Fluent Icons, Segoe MDL2 Assets"), Margin = new(8, 0, 0, 0), ToolTip = "Dismiss" };
        close.Click += (_, _) => HideToast();
        DockPanel.SetDock(close, Dock.Right);
        DockPanel.SetDock(toastButton, Dock.Right);
        toastRow.Children.Add(close);
        toastRow.Children.Add(toastButton);
        toastRow.Children.Add(toastText);
        // The action is copied before HideToast clears it, so the button still runs what it was
        // shown with; hiding first means an action that shows a new toast is not hidden straight
        // after.
        toastButton.Click += (_, _) => { var pressed = toastAction; HideToast(); pressed?.Invoke(); };

        toastBar = new Border
        {
            Child = toastRow,
            Background = new SolidColorBrush(Color.FromArgb(0xF2, 0x30, 0x30, 0x30)),
            CornerRadius = new(8),
            Padding = new(16, 8, 8, 8),
            Margin = new(16),
            MaxWidth = 560,
            HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Bottom,
            Visibility = Visibility.Collapsed,
        };

        toastPopup.Child = toastBar;
        // Anchored to the body, not the window root, so the toast stays at the foot of the work area.
        toastPopup.PlacementTarget = body;
        toastTimer.Tick += (_, _) => HideToast();
        LocationChanged += (_, _) => PlaceToast();
        SizeChanged += (_, _) => PlaceToast();
        // The popup is its own top-level window and would stay on screen over other programs, so
        // it closes whenever this window loses focus or is minimized.
        Deactivated += (_, _) => toastPopup.IsOpen = false;
        // The window coming back brings the toast with it, and a held countdown starts now.
        Activated += (_, _) => { if (toastBar.Visibility != Visibility.Visible) return; toastPopup.IsOpen = true; PlaceToast(); if (toastWaiting) { toastWaiting = false; toastTimer.Start(); } };
        StateChanged += (_, _) => { if (WindowState == WindowState.Minimized) toastPopup.IsOpen = false; };

        // Ctrl+Z undoes, Ctrl+Shift+Z and Ctrl+Y redo; the application's undo stack does the work.
        InputBindings.Add(new KeyBinding(new LantarioCommand(() => App.Undo.UndoLast()), Key.Z, ModifierKeys.Control));
        // Ctrl+Shift+Z is bound separately; the plain Ctrl+Z binding matches only when Shift is
        // not held.
        InputBindings.Add(new KeyBinding(new LantarioCommand(() => App.Undo.Redo()), Key.Z, ModifierKeys.Control | ModifierKeys.Shift));
        InputBindings.Add(new KeyBinding(new LantarioCommand(() => App.Undo.Redo()), Key.Y, ModifierKeys.Control));

        Content = root;
    }

    static Border Bar(TextBlock text, Button? button, Color colour)
    {
        var row = new DockPanel();
        if (button is not null) { DockPanel.SetDock(button, Dock.Right); row.Children.Add(button); }
        row.Children.Add(text);
        return new()
        {
            Child = row,
            Background = new SolidColorBrush(colour),
            Padding = new(12, 6, 12, 6),
            Visibility = Visibility.Collapsed,
        };
    }

    /// <summary>The content lands inside this window's own structure, so callers never deal in
    /// containers.</summary>
    protected override void OnContentChanged(object oldContent, object newContent)
    {
        // Setting Content to root re-enters this override; the flag and the root check let that
        // call through, so anything else a caller assigns is moved into the body instead of
        // replacing the frame.
        if (wrapping || newContent == root) { base.OnContentChanged(oldContent, newContent); return; }
        wrapping = true;
        body.Content = newContent;
        Content = root;
        wrapping = false;
    }
    bool wrapping;

    /// <summary>What the window is showing; the problem and update bars sit above it, untouched.</summary>
    public object? Body { get => body.Content; set => body.Content = value; }

    /// <summary>A problem gets a bar, not a modal; empty text hides it.</summary>
    public void Problem(string text)
    {
        problemText.Text = text;
        problemBar.Visibility = text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>Shows an available update with a download link; empty text hides the bar.</summary>
    public void ShowUpdate(string text, string link)
    {
        updateText.Text = text;
        updateLink = link;
        updateBar.Visibility = text.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>Shows a toast, optionally with a button that runs <paramref name="pressed"/>.
    /// Returns an action that hides this toast if it is still the one shown.</summary>
    public System.Action Toast(string text, string button = "", System.Action? pressed = null, int seconds = 5)
    {
        toastText.Text = text;
        toastButton.Content = button;
        toastButton.Visibility = button.Length > 0 ? Visibility.Visible : Visibility.Collapsed;
        toastAction = pressed;
        toastBar.Visibility = Visibility.Visible;
        // Opened only while this window is active; otherwise Activated opens it later, because the
        // popup would float above whatever window is in front.
        toastPopup.IsOpen = IsActive;
        PlaceToast();
        toastTimer.Stop();
        toastWaiting = false;
        if (seconds > 0)
        {
            // A countdown that runs while the person is in another window expires unseen, so it
            // holds until this window is active again.
            toastTimer.Interval = TimeSpan.FromSeconds(seconds);
            // Zero or a negative count of seconds leaves the toast up until it is dismissed or
            // replaced.
            if (IsActive) toastTimer.Start(); else toastWaiting = true;
        }
        // Keyed to the text, so a later toast is never dismissed by an earlier one's handle.
        // Two toasts with identical text share a key, so an older handle can hide a newer toast
        // that says the same thing.
        return () => { if (toastText.Text == text) HideToast(); };
    }

    void HideToast() { toastTimer.Stop(); toastWaiting = false; toastBar.Visibility = Visibility.Collapsed; toastPopup.IsOpen = false; toastAction = null; }

    void PlaceToast()
    {
        // A closed popup is not placed; Activated and Toast call this again after opening it.
        if (!toastPopup.IsOpen) return;
        // Measured against the body's width, then centred at its foot.
        toastBar.Measure(new(body.ActualWidth, double.PositiveInfinity));
        var size = toastBar.DesiredSize;
        // Both offsets are clamped at zero, so a toast wider or taller than the body sits at the
        // left or top edge. Example: body 800 wide, toast 560 wide gives x = 120.
        double x = Math.Max(0, (body.ActualWidth - size.Width) / 2), y = Math.Max(0, body.ActualHeight - size.Height);
        // Writing a different value first makes the popup reposition even when x is unchanged.
        toastPopup.HorizontalOffset = x + 0.5;
        toastPopup.HorizontalOffset = x;
        toastPopup.VerticalOffset = y;
    }

    /// <summary>What each bar is holding right now.</summary>
    public (string problem, string update, string toast) Shown() => (
        problemBar.Visibility == Visibility.Visible ? problemText.Text : "",
        updateBar.Visibility == Visibility.Visible ? updateText.Text : "",
        toastBar.Visibility == Visibility.Visible ? toastText.Text : "");
}

/// <summary>A command that is always available and runs the given action.</summary>
public sealed class LantarioCommand(System.Action run) : ICommand
{
    public event System.EventHandler? CanExecuteChanged { add { } remove { } }
    public bool CanExecute(object? parameter) => true;
    public void Execute(object? parameter) => run();
}

/// <summary>Opens a URI or path with whatever the system associates with it.</summary>
public static class LantarioOpen
{
    public static void Uri(string uri)
    {
        // Failures to start the associated program are swallowed, so a bad link or missing handler
        // shows nothing.
        if (uri.Length == 0) return;
        try { System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(uri) { UseShellExecute = true }); }
        catch (System.Exception) { }
    }

    /// <summary>Reveals a file selected in File Explorer, falling back to opening its folder.</summary>
    public static void ShowInFolder(string path)
    {
        // The path is quoted so that spaces survive the /select argument; if Explorer cannot
        // start, the containing folder is opened instead.
        try { System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + System.IO.Path.GetFullPath(path) + "\""); }
        catch (System.Exception) { Uri(System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(path)) ?? ""); }
    }
}

/// <summary>
/// The system's own file dialogs, plus simple question and text prompts.
/// </summary>
public static partial class LantarioDialogs
{
    /// <summary>The platform's file chooser. <paramref name="filter"/> uses the familiar
    /// "Name|*.ext|..." form. Null when the person cancels.</summary>
    public static string[]? ChooseFiles(Window? owner, string title, bool multiple = false, string filter = "")
    {
        var d = new Microsoft.Win32.OpenFileDialog { Title = title, Multiselect = multiple, Filter = filter };
        return d.ShowDialog(owner) == true ? d.FileNames : null;
    }

    public static string? SaveFile(Window? owner, string title, string name, string filter = "")
    {
        var d = new Microsoft.Win32.SaveFileDialog { Title = title, FileName = name, Filter = filter };
        return d.ShowDialog(owner) == true ? d.FileName : null;
    }

    public static string? ChooseFolder(Window? owner, string title)
    {
        var d = new Microsoft.Win32.OpenFolderDialog { Title = title };
        return d.ShowDialog(owner) == true ? d.FolderName : null;
    }

    /// <summary>A titled question with a row of answers; the first answer is also what Escape
    /// gives, so it should be Cancel.</summary>
    public static int Question(Window? owner, string heading, string body, System.Collections.Generic.IList<string> buttons,
        int @default = -1, int destructive = -1)
    {
        var window = Dialog(owner, heading);
        var stack = (StackPanel)window.Content;
        if (body.Length > 0) stack.Children.Add(new TextBlock { Text = body, TextWrapping = TextWrapping.Wrap, Margin = new(0, 0, 0, 16) });
        int chosen = 0;
        // Any button press closes the dialog. Closing by the title bar or Escape leaves chosen at
        // 0, the same as the first button.
        stack.Children.Add(Buttons(buttons, @default, destructive, i => { chosen = i; window.DialogResult = true; }));
        window.ShowDialog();
        return chosen;
    }

    static Window Dialog(Window? owner, string heading)
    {
        var stack = new StackPanel { Margin = new(24) };
        stack.Children.Add(new TextBlock { Text = heading, FontSize = 18, FontWeight = FontWeights.SemiBold, TextWrapping = TextWrapping.Wrap, Margin = new(0, 0, 0, 8) });
        // One width always; only the height follows the content.
        return new Window { Owner = owner, Title = heading, Content = stack, Width = 440, SizeToContent = SizeToContent.Height, ResizeMode = ResizeMode.NoResize, ShowInTaskbar = false, WindowStartupLocation = owner is null ? WindowStartupLocation.CenterScreen : WindowStartupLocation.CenterOwner };
    }

    /// <summary>The answers in one right-aligned row.</summary>
    static StackPanel Buttons(System.Collections.Generic.IList<string> buttons, int @default, int destructive, System.Action<int> pressed)
    {
        var row = new StackPanel { Orientation = System.Windows.Controls.Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
        for (int i = 0; i < buttons.Count; i++)
        {
            // A per-iteration copy so each handler reports its own index rather than the loop's
            // final value.
            int which = i;
            // The first button is always the cancel button, whatever the caller passes as the
            // default.
            var button = new Button { Content = buttons[i], MinWidth = 88, Margin = new(8, 0, 0, 0), IsDefault = i == @default, IsCancel = i == 0 };
            if (i == destructive) button.Foreground = Brushes.Firebrick;
            button.Click += (_, _) => pressed(which);
            row.Children.Add(button);
        }
        return row;
    }
}
