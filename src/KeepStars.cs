using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Vellenor;

/// <summary>When an account has no stars, its starred contacts go into a group named Starred there.</summary>
sealed class KeepStars : ContentControl
{
    private MigrationPreview preview;

    /// <summary>
    /// Starts false and changes only through Choose.
    /// </summary>
    public bool Keep { get; private set; }
    public event Action Changed;

    /// <summary>What keeping the stars does, wherever it is offered.</summary>
    public const string Meaning = "Where an account has no stars, starred contacts go into a group named Starred " +
        "there. A contact in a group named Starred is starred in Gmail.";

    public KeepStars()
    {
        Margin = new Thickness(0, 6, 0, 0);
    }
    /// <summary>
    /// A new preview redraws but leaves Keep as it was.
    /// </summary>
    public void Show(MigrationPreview p)
    {
        preview = p;
        Draw();
    }
    /// <summary>
    /// Draw runs before Changed, so listeners see the new content as well as the new value.
    /// </summary>
    void Choose(bool keep)
    {
        Keep = keep;
        Draw();
        Changed?.Invoke();
    }

    /// <summary>The tick while it is on to be kept, the warning while it is not.</summary>
    void Draw()
    {
        if (Keep)
        {
            var note = new StackPanel();
            note.Children.Add(new TextBlock { Text = "Keep stars" });
            note.Children.Add(new TextBlock
            {
                Text = Meaning,
                Foreground = Ui.Secondary,
                FontSize = Ui.CaptionSize,
                TextWrapping = TextWrapping.Wrap,
            });
            var tick = new CheckBox { Content = note, IsChecked = true, Margin = new Thickness(0, 2, 0, 2) };
            AutomationProperties.SetName(tick, "Keep stars");
            // Unticking calls Choose(false), and the warning comes back if stars would be lost.
            tick.Click += (_, _) => Choose(tick.IsChecked == true);
            Content = tick;
            return;
        }

        // Only when stars would be left behind; otherwise there is nothing to keep.
        if (preview != null && preview.Starred > 0)
        {
            var notice = Ui.Notice(Glyph.Unstar, preview.StarredNote, Ui.Button("Keep Stars", () => Choose(true)));
            notice.Margin = new Thickness(0);
            Content = notice;
            return;
        }
        // With no preview or no stars, nothing is shown.
        Content = null;
    }
}
