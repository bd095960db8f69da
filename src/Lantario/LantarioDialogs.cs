/*
 * Builds two modal dialogs in code, one that asks for confirmation and one that asks for a single
 * line of text. Both lay out the same way: the message wrapped at 420, then a row of Cancel and
 * confirm buttons, owned by the parent and centred on it, or on the screen when there is no
 * parent. Each reads its answer from the Yes flag after ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Lantario;

/// <summary>
/// The little asking forms, for the programs whose own window is none. A confirmation that opens its
/// own window still wears the parent's colors, picks up its title bar, and stays with it by z order,
/// so to the person it is the application asking.
/// </summary>
public static partial class LantarioDialogs
{
    /// <summary>
    /// Gives each dialog a place to record its answer that outlives the window, for the caller to
    /// read once ShowDialog has returned.
    /// </summary>
    class FormWindow : Window
    {
        /// <summary>
        /// Only the confirm button sets this, and only to true. Escape, the Cancel button or the
        /// title bar's close button leave it null, so Ask returns true or null and never false.
        /// </summary>
        public bool? Yes;
    }

    public static bool? Ask(
        Window parent,
        string title,
        string message,
        string confirm,
        string cancel = "")
    {
        // An empty cancel text means the default label: "" becomes "Cancel", while "Keep" stays
        // "Keep".
        cancel = cancel == "" ? "Cancel" : cancel;

        FormWindow w = new()
        {
            Owner = parent,
            Title = title,
            SizeToContent = SizeToContent.WidthAndHeight,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            WindowStartupLocation = parent == null
                ? WindowStartupLocation.CenterScreen
                : WindowStartupLocation.CenterOwner
        };
        // Only with a parent is its icon copied and Win11.Mica called with both windows.
        if (parent != null) { w.Icon = parent.Icon; Win11.Mica(w, parent); }

        StackPanel column = new() { Margin = new Thickness(24) };
        column.Children.Add(new System.Windows.Controls.TextBlock
        {
            Text = message,
            TextWrapping = TextWrapping.Wrap,
            MaxWidth = 420
        });
        DockPanel row = new() { Margin = new Thickness(0, 24, 0, 0) };

        System.Windows.Controls.Button ok = new()
        {
            Content = confirm,
            IsDefault = true,
            Height = 32,
            MinWidth = 96,
            Padding = new Thickness(16, 0, 16, 0)
        };
        System.Windows.Controls.Button no = new()
        {
            Content = cancel,
            IsCancel = true,
            Height = 32,
            MinWidth = 96,
            Padding = new Thickness(16, 0, 16, 0),
            Margin = new Thickness(0, 0, 8, 0)
        };
        ok.Click += (_, _) => { w.Yes = true; w.Close(); };
        no.Click += (_, _) => w.Close();
        // Cancel, docked right and added first, takes the right edge. Confirm, as the DockPanel's
        // last child, fills the space left of it.
        DockPanel.SetDock(no, Dock.Right);
        row.Children.Add(no);
        row.Children.Add(ok);
        column.Children.Add(row);
        w.Content = column;

        // This blocks until the window closes, so w.Yes holds the final answer on the next line.
        w.ShowDialog();
        return w.Yes;
    }

    /// <summary>
    /// Holds both input boxes, though only one is ever placed. Secret stays null unless the secret
    /// parameter is true.
    /// </summary>
    class TextAskWindow : FormWindow
    {
        public System.Windows.Controls.TextBox Text;
        public PasswordBox Secret;
    }

    /// <summary>
    /// Asks for one line of text, or null if the dialog went away. With <paramref name="secret"/> the
    /// text is typed into a masked box.
    /// </summary>
    public static string AskText(
        Window parent,
        string title,
        string message,
        string confirm,
        string cancel = "",
        bool secret = false)
    {
        cancel = cancel == "" ? "Cancel" : cancel;

        TextAskWindow w = new()
        {
            Owner = parent,
            Title = title,
            SizeToContent = SizeToContent.WidthAndHeight,
            ResizeMode = ResizeMode.NoResize,
            ShowInTaskbar = false,
            WindowStartupLocation = parent == null
                ? WindowStartupLocation.CenterScreen
                : WindowStartupLocation.CenterOwner
        };
        if (parent != null) { w.Icon = parent.Icon; Win11.Mica(w, parent); }

        StackPanel column = new() { Margin = new Thickness(24) };
        column.Children.Add(new System.Windows.Controls.TextBlock
        {
            Text = message,
            TextWrapping = TextWrapping.Wrap,
            MaxWidth = 420
        });
        // The plain box is created in every case but only added to the layout when secret is
        // false.
        w.Text = new System.Windows.Controls.TextBox
        {
            Margin = new Thickness(0, 12, 0, 0),
            MinWidth = 360,
            Height = 32,
            VerticalContentAlignment = VerticalAlignment.Center,
            Padding = new Thickness(6, 0, 6, 0)
        };
        if (secret)
        {
            w.Secret = new PasswordBox
            {
                Margin = new Thickness(0, 12, 0, 0),
                MinWidth = 360,
                Height = 32,
                VerticalContentAlignment = VerticalAlignment.Center,
                Padding = new Thickness(6, 0, 6, 0)
            };
            column.Children.Add(w.Secret);
        }
        else column.Children.Add(w.Text);
        DockPanel row = new() { Margin = new Thickness(0, 24, 0, 0) };
        System.Windows.Controls.Button ok = new()
        {
            Content = confirm,
            IsDefault = true,
            Height = 32,
            MinWidth = 96,
            Padding = new Thickness(16, 0, 16, 0)
        };
        System.Windows.Controls.Button no = new()
        {
            Content = cancel,
            IsCancel = true,
            Height = 32,
            MinWidth = 96,
            Padding = new Thickness(16, 0, 16, 0),
            Margin = new Thickness(0, 0, 8, 0)
        };
        ok.Click += (_, _) => { w.Yes = true; w.Close(); };
        no.Click += (_, _) => w.Close();
        DockPanel.SetDock(no, Dock.Right);
        row.Children.Add(no);
        row.Children.Add(ok);
        column.Children.Add(row);
        w.Content = column;

        // Focus is set once the window has loaded, so typing goes straight into whichever box is
        // shown.
        w.Loaded += (_, _) => { if (secret) w.Secret.Focus(); else w.Text.Focus(); };
        w.ShowDialog();
        // Cancelling gives null, but confirming with nothing typed gives "". This lets callers
        // such as UnlockSignIns tell giving up apart from an empty password.
        return w.Yes == true ? (secret ? w.Secret.Password : w.Text.Text) : null;
    }
}
