/*
 * Builds `count` placeholder rows shaped like a message list: a round avatar, a header with a name
 * bar and a right-docked time bar, a subject bar, and a full-width snippet. Bar widths vary with
 * the row index through modular arithmetic, so the rows do not look identical. The whole panel
 * pulses its opacity unless Motion.Reduced is set.
 */
namespace Vellenor;

using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

/// <summary>
/// Pulsing lines where content will be: a conversation while its first
/// page is on the way.
/// </summary>
internal class PlaceholderRows : StackPanel
{
    public PlaceholderRows(int count = 8)
    {
        Margin = new Thickness(16);
        AutomationProperties.SetName(this, "Loading messages");
        // One translucent grey brush is shared by every shape.
        var fill = new SolidColorBrush(Color.FromArgb(46, 128, 128, 128));
        for (var i = 0; i < count; i++)
        {
            var row = new DockPanel { Margin = new Thickness(0, 0, 0, 16) };
            var avatar = new Ellipse { Width = 32, Height = 32, Fill = fill,
                VerticalAlignment = VerticalAlignment.Top,
                Margin = new Thickness(0, 0, 12, 0) };
            DockPanel.SetDock(avatar, Dock.Left);
            row.Children.Add(avatar);
            var lines = new StackPanel();
            var head = new DockPanel();
            var when = Bar(fill, 36, 10);
            DockPanel.SetDock(when, Dock.Right);
            head.Children.Add(when);
            // % binds tighter than +, so the width is 90 + (i*37 % 70): 90 for row 0, 127 for row
            // 1, 94 for row 2.
            head.Children.Add(Bar(fill, 90 + i * 37 % 70, 10));
            lines.Children.Add(head);
            lines.Children.Add(Bar(fill, 160 + i * 53 % 120, 10));
            // NaN width means auto, so with Stretch the snippet fills the row; its right margin
            // (i*29 % 60) shortens it, for example by 27 for row 3.
            var snippet = Bar(fill, double.NaN, 8);
            snippet.HorizontalAlignment = HorizontalAlignment.Stretch;
            snippet.Margin = new Thickness(0, 0, i * 29 % 60, 0);
            lines.Children.Add(snippet);
            row.Children.Add(lines);
            Children.Add(row);
        }
        // Starting on Loaded means the animation begins once the panel is in the visual tree.
        if (!Motion.Reduced) Loaded += (_, _) => Pulse();
    }

    internal static Border Bar(Brush fill, double width, double height) => new()
    {
        Background = fill, CornerRadius = new CornerRadius(3), Height = height, Width = width,
        HorizontalAlignment = HorizontalAlignment.Left, Margin = new Thickness(0, 0, 0, 6)
    };

    /// <summary>
    /// Fades from 1 to 0.55 over 900 ms and back, forever, with sine easing at both ends.
    /// </summary>
    private void Pulse() => BeginAnimation(OpacityProperty, new DoubleAnimation(1, 0.55,
        TimeSpan.FromMilliseconds(900)) { AutoReverse = true,
        RepeatBehavior = RepeatBehavior.Forever,
        EasingFunction = new SineEase { EasingMode = EasingMode.EaseInOut } });
}
