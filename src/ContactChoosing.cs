/*
 * Holds helpers for contact choices waiting in a Status. They count the choices per copy or per
 * account, word those counts as notices, build a caution-coloured line with a people icon, and
 * make a button that opens the contact choices dialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

internal static class ContactChoosing
{
    /// <summary>
    /// The newline between Copy and Id gives the same Id a different key in each copy.
    /// </summary>
    public static string Key(ContactChoice c) => c.Copy + "\n" + c.Id;

    public static int Waiting(Status s, string copy) =>
        s.ContactChoices.Count(c => c.Copy == copy);

    public static FrameworkElement Line(string text)
    {
        var panel = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
        var icon = Ui.Icon(Glyph.People, Ui.Font(12), Ui.Caution);
        icon.VerticalAlignment = VerticalAlignment.Top;
        icon.Margin = new Thickness(0, 2, 6, 0);
        DockPanel.SetDock(icon, Dock.Left);
        panel.Children.Add(icon);
        panel.Children.Add(new TextBlock { Text = text, Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap });
        return panel;
    }

    /// <summary>
    /// N0 adds group separators, so 1200 shows as "1,200" in an English culture; zero takes the
    /// plural form.
    /// </summary>
    public static string RowLine(int n) => n == 1 ? "1 contact in both accounts waits for you to choose which to keep. Contacts shows it too."
        : $"{n:N0} contacts in both accounts wait for you to choose which to keep. Contacts shows them too.";

    /// <summary>
    /// A choice counts once even when several of its sides belong to this account.
    /// </summary>
    public static int WaitingFor(Status s, string email) =>
        s.ContactChoices.Count(c => c.Sides.Any(v => v.Account == email));

    public static string AccountLine(int n) => n == 1 ? "1 contact is in another account too, and waits for you to choose which to keep."
        : $"{n:N0} contacts are in another account too, and wait for you to choose which to keep.";

    public static Button Button(MainWindow w, string copy)
    {
        // The button is declared before it is assigned so the click handler can capture it. On
        // click, the dialog is owned by the window that holds the button, or by w if it has none.
        Button? button = null;
        button = Ui.Button("Choose Contacts…", () =>
            new ContactChoicesWindow(w, copy, Window.GetWindow(button!) ?? w).ShowDialog(), ""
        );
        return button;
    }
}
