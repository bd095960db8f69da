/*
 * Lists the add-ins that the main window holds and offers a box for adding one from a manifest
 * address. Adding and removing both go through the main window's worker requests. After each one,
 * Fill reloads the window's add-ins and rebuilds the rows from nothing. Fill also runs when the
 * panel loads. An error from adding is shown in red text under the box.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Text.Json.Serialization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using Lantario;

namespace Vellenor;

// The list of installed add-ins, and a box for adding one from the address of its manifest.
internal class AddinsPanel : StackPanel
{
    readonly MainWindow w;
    readonly StackPanel list = new();
    /// <summary>
    /// Holds the last error from adding. It is cleared when the next attempt starts.
    /// </summary>
    readonly TextBlock problem = new() { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap };

    public AddinsPanel(MainWindow w)
    {
        this.w = w;
        Children.Add(new TextBlock
        {
            Text = "Add add-ins to vellenor. Add-ins that work in Microsoft Outlook may also work in vellenor.",
            TextWrapping = TextWrapping.Wrap, Foreground = Ui.Secondary, Margin = new Thickness(0, 0, 0, 10)
        });
        Children.Add(list);
        Children.Add(new Border { Height = 1, Background = Ui.Divider, Margin = new Thickness(0, 10, 0, 10) });
        Children.Add(new TextBlock
        {
            Text = "To add one, paste the web address of its manifest file. The add-in's maker provides this.",
            TextWrapping = TextWrapping.Wrap
        });

        var row = new DockPanel { Margin = new(0, 6, 0, 6) };
        var url = new TextBox();
        // Declared before it is assigned, so that the click handler can refer to its own button.
        Button? addButton = null;
        addButton = Ui.Button("Add", async () =>
        {
            problem.Text = "";
            // Disabled while the request runs, so that a second click cannot send the address
            // twice.
            addButton!.IsEnabled = false;
            Ui.SetText(addButton, "Adding…");
            var (_, fault) = await w.TryAsk(v => WorkerApi.AddAddinAsync(v,
                new AddAddinRequest { Url = url.Text.Trim() }));
            Ui.SetText(addButton, "Add");
            // Enabled again only if the box still has text, the same rule the TextChanged handler
            // keeps.
            addButton.IsEnabled = url.Text.Trim().Length > 0;
            // On failure the address stays in the box so that it can be corrected, and the list is
            // not refilled.
            if (fault != null) { problem.Text = fault; return; }
            url.Text = "";
            await Fill();
        }, "");
        // Starts disabled because the box starts empty.
        addButton.IsEnabled = false;
        url.TextChanged += (_, _) => addButton.IsEnabled = url.Text.Trim().Length > 0;
        DockPanel.SetDock(addButton, Dock.Right);
        row.Children.Add(addButton);
        row.Children.Add(Ui.Prompted(url, "https://example.com/manifest.xml"));
        Children.Add(row);
        Children.Add(problem);

        Loaded += async (_, _) => await Fill();
    }

    async Task Fill()
    {
        await w.LoadAddins();
        // Cleared first, so that each fill replaces the rows instead of adding to them.
        list.Children.Clear();
        if (w.Addins.Count == 0)
            list.Children.Add(new TextBlock { Text = "None yet", Foreground = Ui.Secondary, Opacity = 0.7 });
        foreach (Addin a in w.Addins)
        {
            var line = new DockPanel { Margin = new(0, 2, 0, 4) };
            string id = a.Id;
            var remove = Ui.Button("Remove", async () =>
            {
                await w.Ask(v => WorkerApi.RemoveAddinAsync(v, new RemoveAddinRequest { Id = id }), null);
                // Refilled after removal, so the row disappears only once the window's list has
                // been reloaded.
                await Fill();
            }, "");
            remove.VerticalAlignment = VerticalAlignment.Top;
            DockPanel.SetDock(remove, Dock.Right);
            line.Children.Add(remove);
            // A puzzle piece in the icon font.
            var piece = Ui.Icon(Glyph.Addin, 14, Ui.Secondary);
            piece.VerticalAlignment = VerticalAlignment.Top;
            piece.Margin = new Thickness(0, 7, 8, 0);
            DockPanel.SetDock(piece, Dock.Left);
            line.Children.Add(piece);
            line.Children.Add(new TextBlock
            {
                Text = a.Name, FontWeight = FontWeights.Medium, TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 6, 0, 0)
            });
            list.Children.Add(line);
        }
    }
}
