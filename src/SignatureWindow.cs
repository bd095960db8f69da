/*
 * Edits a signature in a modal window holding a FormattedEditor. It returns the editor's HTML on
 * Save, or null on any other close.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

internal class SignatureWindow : Window
{
    // Blocks until closed; only a Save leaves anything in the result.
    public static string? Edit(MainWindow w, string address, string html)
    {
        var win = new SignatureWindow { Title = "Signature for " + address, Owner = w, Width = 560, Height = 380, WindowStartupLocation = WindowStartupLocation.CenterOwner };
        var editor = new FormattedEditor(w, html) { Margin = new Thickness(12, 12, 12, 6) };
        // Stays null on Cancel or when the window is closed from its title bar.
        string? saved = null;
        var buttons = new StackPanel { Orientation = Orientation.Horizontal, HorizontalAlignment = System.Windows.HorizontalAlignment.Right, Margin = new Thickness(12, 0, 12, 12) };
        buttons.Children.Add(Ui.Button("Cancel", win.Close, ""));
        buttons.Children.Add(Ui.Button("Save", () => { saved = editor.Html; win.Close(); }, ""));
        var layout = new DockPanel();
        // The buttons go in before the editor because a DockPanel's last child fills the remaining
        // space.
        DockPanel.SetDock(buttons, Dock.Bottom);
        layout.Children.Add(buttons);
        layout.Children.Add(editor);
        win.Content = layout;
        win.ShowDialog();
        return saved;
    }
}
