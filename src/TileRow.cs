/*
 * A horizontal row of file tiles, filled from a TileRowItem whenever its data context changes or
 * it loads. Tiles are reused: the row only ever adds them, hides any it no longer needs and clears
 * every tile on unload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

internal sealed record TileRowItem(FilesTab Tab, List<FileRow> Files, double Width);

internal class TileRow : StackPanel
{
    public TileRow()
    {
        Orientation = System.Windows.Controls.Orientation.Horizontal;
        Margin = new Thickness(0, 0, 0, FilesTab.Spacing);

        DataContextChanged += (_, _) => Fill();
        Loaded += (_, _) => Fill();
        Unloaded += (_, _) =>
        {
            foreach (var tile in Children.OfType<FileTile>())
                tile.Show(null, null, 0);
        };
    }

    void Fill()
    {
        if (DataContext is not TileRowItem item)
        {
            foreach (var tile in Children.OfType<FileTile>())
                tile.Show(null, null, 0);
            return;
        }

        // Tiles are never removed, so a shorter list leaves extra tiles that the loop below
        // collapses and clears.
        while (Children.Count < item.Files.Count)
            Children.Add(new FileTile());

        for (var i = 0; i < Children.Count; i++)
        {
            var tile = (FileTile)Children[i];
            tile.Visibility = i < item.Files.Count ? Visibility.Visible : Visibility.Collapsed;
            tile.Show(i < item.Files.Count ? item.Files[i] : null, item.Tab, item.Width);
            // Spacing goes only between tiles, so the last visible tile gets no right margin.
            tile.Margin = new Thickness(0, 0, i < item.Files.Count - 1 ? FilesTab.Spacing : 0, 0);
        }

        // DataContextChanged can fire before the row is loaded, so the tab is told only once the
        // row is in the visual tree.
        if (IsLoaded)
            item.Tab.Shown(item);
    }
}
