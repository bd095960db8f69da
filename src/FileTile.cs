namespace Vellenor;

using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;

/// <summary>
/// One file in the Files view: its thumbnail, or a page symbol until one comes, its name and its
/// sender. Pressing it opens the file; its context menu has the rest. Rows reuse their tiles.
/// </summary>
internal sealed class FileTile : Button
{
    private FileRow? file;
    private FilesTab? tab;
    private readonly Image picture = new() { Stretch = Stretch.UniformToFill };
    private readonly TextBlock glyph = Ui.Icon("\uE7C3", 36, Ui.Secondary);
    private readonly TextBlock name = new() { FontWeight = FontWeights.SemiBold, TextTrimming = TextTrimming.CharacterEllipsis };
    private readonly TextBlock from = new()
    { Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextTrimming = TextTrimming.CharacterEllipsis };

    public FileTile()
    {
        Padding = new Thickness(0);
        HorizontalContentAlignment = HorizontalAlignment.Stretch;
        VerticalContentAlignment = VerticalAlignment.Stretch;
        glyph.HorizontalAlignment = HorizontalAlignment.Center;
        var panel = new DockPanel();
        // The picture takes the fixed part of TileHeight; the two lines of text the rest.
        var top = new Grid { Height = 110, ClipToBounds = true, Background = Ui.Card, Children = { glyph, picture } };
        DockPanel.SetDock(top, Dock.Top);
        panel.Children.Add(top);
        panel.Children.Add(new StackPanel { Margin = new Thickness(8, 6, 8, 6), Children = { name, from } });
        Content = panel;

        Click += (_, _) => { if (file != null) tab?.Open(file); };
        ContextMenuOpening += (_, e) =>
        {
            if (file == null || tab == null) return;
            // Built when asked for, so the thousands of tiles scrolled past carry no menu.
            var menu = tab.Menu(file);
            menu.PlacementTarget = this;
            menu.IsOpen = true;
            e.Handled = true;
        };
    }

    /// <summary>Shows this file at this width; no file clears the tile for reuse.</summary>
    public void Show(FileRow? file, FilesTab? tab, double width)
    {
        this.file = file;
        this.tab = tab;
        picture.Source = null;
        glyph.Visibility = Visibility.Visible;
        if (file == null)
        {
            name.Text = from.Text = "";
            ToolTip = null;
            return;
        }
        Width = width;
        Height = FilesTab.TileHeight;
        name.Text = file.Name;
        from.Text = file.Sender.Length > 0 ? file.Sender : file.From;
        // The name is trimmed on the tile, so it is whole in the tooltip.
        ToolTip = file.Name;
        AutomationProperties.SetName(this, file.Name + ", from " + from.Text);
        FileThumbs.Shared.Want(file, image =>
        {
            // The tile may show another file by the time its thumbnail arrives.
            if (this.file != file || image == null) return;
            picture.Source = image;
            glyph.Visibility = Visibility.Collapsed;
        });
    }
}
