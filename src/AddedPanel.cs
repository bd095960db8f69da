/*
 * Shows the contacts that the worker reports vellenor added on its own across the window's contact
 * accounts, each with a Remove button. The constructor builds a caption and a hidden problem line
 * above a scrolling list, and Load fills the list once the panel is loaded. Load asks the worker,
 * shows any error, and rebuilds every row from scratch. Each Remove asks the worker to delete that
 * one contact, offers undo from a mark taken just before, and then calls Load again so the list
 * matches the contacts.
 */
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

internal class AddedPanel : DockPanel
{
    /// <summary>
    /// d supplies the contact accounts to query; w runs the worker calls and owns the undo marks.
    /// </summary>
    private readonly PeopleInMailWindow d;
    private readonly MainWindow w;
    private readonly TextBlock problem;
    private readonly StackPanel list;

    public AddedPanel(PeopleInMailWindow d, MainWindow w)
    {
        this.d = d;
        this.w = w;
        // Stays collapsed until a worker call returns an error.
        problem = new TextBlock { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
        list = new StackPanel();
        var top = new StackPanel();
        _ = top.Children.Add(Ui.Caption("People vellenor added to your contacts by itself. Remove takes one out of your contacts for good. Undo puts them back.", false));
        _ = top.Children.Add(problem);
        DockPanel.SetDock(top, Dock.Top);
        _ = Children.Add(top);
        _ = Children.Add(new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        // WPF can raise Loaded again when the panel is put back in the visual tree, so the list is
        // fetched afresh each time.
        Loaded += async (_, _) => await Load();
    }

    private async Task Load()
    {
        // TryAsk gives either a result or an error text; the error is null on success.
        var (added, error) = await w.TryAsk(v => WorkerApi.AutoAddedPeopleAsync(v, new() { Emails = d.ContactAccounts }));
        problem.Text = error ?? "";
        problem.Visibility = error == null ? Visibility.Collapsed : Visibility.Visible;
        list.Children.Clear();
        // A failed call leaves added null, which counts as an empty list, so the empty message
        // shows under the error.
        var people = added ?? [];
        if (people.Count == 0) _ = list.Children.Add(Ui.Empty("vellenor has added nobody by itself."));
        foreach (var p in people)
        {
            var row = new DockPanel { Margin = new Thickness(0, 3, 0, 3) };
            var remove = Ui.Button("Remove", async () =>
            {
                // The mark is taken before the removal so the undo offered afterwards covers this
                // one change.
                var mark = w.UndoMark;
                var (_, failure) = await w.TryAsk(v => WorkerApi.RemoveAutoAddedAsync(v, new() { Email = p.Account, ResourceName = p.ResourceName }));
                // The undo offer and the reload happen even when removal failed. The error is
                // shown after the reload, which would otherwise clear it.
                _ = await w.OfferUndo(mark, null);
                await Load();
                if (failure != null)
                {
                    problem.Text = failure;
                    problem.Visibility = Visibility.Visible;
                }
            });
            DockPanel.SetDock(remove, Dock.Right);
            _ = row.Children.Add(remove);
            var text = new StackPanel();
            // An empty name falls back to the address, so the bold line is never blank.
            _ = text.Children.Add(new TextBlock { Text = p.Name.Length > 0 ? p.Name : p.Address, FontWeight = FontWeights.SemiBold });
            // The time is turned into local time before it is formatted.
            _ = text.Children.Add(new TextBlock { Text = $"{p.Address}  ·  {p.Account}  ·  {Format.DayAndTime(Format.Local(p.At))}", Foreground = Ui.Secondary, FontSize = Ui.CaptionSize });
            _ = row.Children.Add(text);
            _ = list.Children.Add(row);
        }
    }
}
