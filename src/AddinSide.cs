using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using Lantario;

namespace Vellenor;

// The pane a matching add-in opens in, side by side with the message being read: a
// remembered width, kept between the narrowest and widest allowed, resized by a grip at
// its left edge.
internal class AddinSide : DockPanel
{
    public const double Narrowest = 240, Widest = 700;
    public Addin Addin { get; }
    private readonly ContentControl body = new();

    public AddinSide(Addin addin, Action close)
    {
        Addin = addin;
        // A stored width outside the range opens clamped, so 900 opens at 700.
        Width = Math.Clamp(Appearance.AddinWidth, Narrowest, Widest);

        // A hairline is what is drawn; a wider, invisible grip over it is what is dragged
        var handle = new Grid { Width = 6, Cursor = Cursors.SizeWE };
        handle.Children.Add(new Rectangle { Width = 1, Fill = Ui.Divider, HorizontalAlignment = HorizontalAlignment.Left });
        var thumb = new Thumb
        {
            Opacity = 0,
            Template = new ControlTemplate(typeof(Thumb)) { VisualTree = Transparent() }
        };
        thumb.DragDelta += (_, e) =>
        {
            // The grip sits at the left edge, so dragging left widens the pane: a width of 300
            // with a change of -40 becomes 340, never more than 700 or MaxWidth.
            Width = Math.Clamp(Width - e.HorizontalChange, Narrowest, Math.Min(Widest, MaxWidth));
            // Kept in memory on every move; it is written out only when the drag ends.
            Appearance.AddinWidth = Width;
        };
        thumb.DragCompleted += (_, _) => Appearance.Save();
        handle.Children.Add(thumb);
        // A sighted reader sees a divider; this names what the grip resizes
        AutomationProperties.SetName(thumb, "Width of " + addin.Name);
        DockPanel.SetDock(handle, Dock.Left);
        Children.Add(handle);

        // The add-in's name, and a button that closes the pane
        var header = new DockPanel { Margin = new Thickness(10, 4, 6, 4) };
        var hide = Ui.Button("Close", close);
        hide.ToolTip = "Close " + addin.Name;
        hide.Padding = new Thickness(8, 1, 8, 1);
        DockPanel.SetDock(hide, Dock.Right);
        header.Children.Add(hide);
        var what = Ui.Labelled(Glyph.Addin, addin.Name);
        what.VerticalAlignment = VerticalAlignment.Center;
        // Only if the label's second child is text; a long name ends in an ellipsis.
        if (what.Children[1] is TextBlock label) { label.FontWeight = FontWeights.SemiBold; label.TextTrimming = TextTrimming.CharacterEllipsis; }
        header.Children.Add(what);
        var top = new StackPanel();
        top.Children.Add(header);
        top.Children.Add(new Border { Height = 1, Background = Ui.Divider });
        DockPanel.SetDock(top, Dock.Top);
        Children.Add(top);

        Children.Add(body);
    }

    /// <summary>
    /// The button that opens an add-in: with one add-in it toggles that one, with several it opens
    /// a menu of them with the open one checked.
    /// </summary>
    public static Button Chooser(MainWindow w, Func<string?> open, Action<Addin> toggle)
    {
        // This is declared before it is assigned so the lambda can use it as the menu's
        // placement target.
        var button = null as Button;
        button = Ui.IconButton(Glyph.Addin, "Open an add-in", () =>
        {
            if (w.Addins.Count == 1) { toggle(w.Addins[0]); return; }
            var menu = new ContextMenu { PlacementTarget = button };
            foreach (var addin in w.Addins)
            {
                var mi = new MenuItem { Header = addin.Name, IsChecked = open() == addin.Id };
                mi.Click += (_, _) => toggle(addin);
                menu.Items.Add(mi);
            }
            menu.IsOpen = true;
        });
        return button;
    }

    /// <summary>
    /// A transparent background rather than none, so the whole grip catches the mouse while showing
    /// nothing.
    /// </summary>
    private static FrameworkElementFactory Transparent()
    {
        var surface = new FrameworkElementFactory(typeof(Border));
        surface.SetValue(Border.BackgroundProperty, Brushes.Transparent);
        return surface;
    }

    // What is being shown right now
    public object? Body { get => body.Content; set => body.Content = value; }
}
