using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace Vellenor;

/// <summary>A line of addresses, such as To or Cc, that offers the people the worker knows as a
/// name is typed.</summary>
internal class AddressField : Grid
{
    readonly MainWindow w;
    readonly TextBox box = new();
    readonly ListBox list = new() { MinWidth = 280, MaxHeight = 240 };
    readonly Popup popup;

    public event Action? Changed;

    public AddressField(MainWindow w, string label)
    {
        this.w = w;
        AutomationProperties.SetName(box, label);
        popup = new Popup { Child = list, PlacementTarget = box, Placement = PlacementMode.Bottom, StaysOpen = false };
        AutomationProperties.SetName(list, "Suggested " + label);
        Children.Add(box);
        Children.Add(popup);
        box.TextChanged += (_, _) =>
        {
            Changed?.Invoke();
            Suggest();
        };
        box.PreviewKeyDown += Keys;
        box.LostKeyboardFocus += (_, _) => popup.IsOpen = false;
        // Taken on the press, before the list could take the focus from the box.
        list.PreviewMouseLeftButtonDown += (_, e) =>
        {
            if (ItemsControl.ContainerFromElement(list, (DependencyObject)e.OriginalSource) is ListBoxItem item)
            {
                Take((Suggestion)item.DataContext);
                e.Handled = true;
            }
        };
    }

    public string Text
    {
        get => box.Text;
        set => box.Text = value;
    }

    public new bool Focus() => box.Focus();

    /// <summary>The addresses of a list, in order; a comma inside quotes or angle brackets does
    /// not split, and empty parts are dropped.</summary>
    public static List<string> Split(string list) => LocalTimeLine.Split(list);

    /// <summary>Ask for people matching the part being typed, the one after the last comma.</summary>
    async void Suggest()
    {
        var text = box.Text;
        var parts = Split(text);
        // Nothing is being typed after a finished address or a trailing comma.
        if (parts.Count == 0 || text.TrimEnd().EndsWith(',') || parts[^1].EndsWith('>'))
        {
            popup.IsOpen = false;
            return;
        }
        var typed = parts[^1];
        var found = await w.Ask(v => WorkerApi.SuggestRecipientsAsync(v, new SuggestRecipientsRequest { Emails = w.MailAccounts(), Text = typed }), _ => { });
        // An answer for older text is dropped, as the person has typed on since.
        if (box.Text != text)
        {
            return;
        }
        list.ItemsSource = (found ?? new()).Select(s => new ListBoxItem { Content = Shown(s), DataContext = s }).ToList();
        list.SelectedIndex = -1;
        popup.IsOpen = list.Items.Count > 0 && box.IsKeyboardFocused;
    }

    void Keys(object sender, KeyEventArgs e)
    {
        if (!popup.IsOpen)
        {
            return;
        }
        switch (e.Key)
        {
            case Key.Down:
                list.SelectedIndex = Math.Min(list.SelectedIndex + 1, list.Items.Count - 1);
                list.ScrollIntoView(list.SelectedItem);
                e.Handled = true;
                break;
            case Key.Up:
                list.SelectedIndex = Math.Max(list.SelectedIndex - 1, 0);
                list.ScrollIntoView(list.SelectedItem);
                e.Handled = true;
                break;
            case Key.Enter or Key.Tab when list.SelectedItem is ListBoxItem { DataContext: Suggestion s }:
                Take(s);
                e.Handled = true;
                break;
            case Key.Escape:
                popup.IsOpen = false;
                e.Handled = true;
                break;
        }
    }

    /// <summary>Put the chosen person in place of the part being typed, ready for the next.</summary>
    void Take(Suggestion s)
    {
        var parts = Split(box.Text);
        parts[^1] = Shown(s);
        popup.IsOpen = false;
        box.Text = string.Join(", ", parts) + ", ";
        box.CaretIndex = box.Text.Length;
    }

    /// <summary>"Name &lt;address&gt;"; a name with a comma is quoted, so that Split keeps it whole.</summary>
    static string Shown(Suggestion s) =>
        s.Name.Length == 0 ? s.Address
        : s.Name.Contains(',') ? $"\"{s.Name.Replace("\"", "")}\" <{s.Address}>"
        : $"{s.Name} <{s.Address}>";
}
