namespace Vellenor;

using System.Windows;
using System.Windows.Controls;

/// <summary>
/// Centred state panels shown where a list has nothing to show.
/// </summary>
internal static class States
{
    /// <summary>A large glyph in the accent, one title under it, one
    /// secondary sentence.</summary>
    public static UIElement Empty(string glyph, string title, string message = "")
    {
        // MaxWidth 320 makes the title and message wrap into a narrow centred column on a wide
        // list.
        var panel = new StackPanel { HorizontalAlignment = HorizontalAlignment.Center,
            VerticalAlignment = VerticalAlignment.Center, Margin = new Thickness(24), MaxWidth = 320 };
        // The glyph is drawn at 40 in the accent and dimmed to 0.7, so it stays behind the title.
        var icon = Ui.Icon(glyph, 40, Ui.Accent);
        icon.Opacity = 0.7;
        icon.HorizontalAlignment = HorizontalAlignment.Center;
        icon.Margin = new Thickness(0, 0, 0, 12);
        panel.Children.Add(icon);
        panel.Children.Add(new TextBlock { Text = title, FontSize = Ui.Font(18),
            FontWeight = FontWeights.SemiBold, HorizontalAlignment = HorizontalAlignment.Center,
            TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap });
        // An empty message adds no second block, so a title alone keeps no 6-pixel gap under it.
        if (message.Length > 0)
            panel.Children.Add(new TextBlock { Text = message, Foreground = Ui.Secondary,
                HorizontalAlignment = HorizontalAlignment.Center,
                TextAlignment = TextAlignment.Center, TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 6, 0, 0) });
        return panel;
    }
}
