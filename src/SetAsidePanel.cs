using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

/// <summary>
/// The people the user decided not to add. They stay out of the People and Businesses lists, no rule
/// brings them back, and a LinkedIn connection that matches one is left unticked. Bring Back
/// returns a person to those lists. The list is loaded afresh on every visit.
/// </summary>
internal class SetAsidePanel : DockPanel
{
    private readonly PeopleInMailWindow d;
    private readonly MainWindow w;
    private readonly TextBlock problem = new() { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
    private readonly StackPanel list = new();

    public SetAsidePanel(PeopleInMailWindow d, MainWindow w)
    {
        this.d = d;
        this.w = w;
        var head = new StackPanel();
        head.Children.Add(Ui.Caption("People you decided not to add. They stay out of the People and Businesses lists, no rule adds them, and a LinkedIn connection that matches one is unticked. Bring Back returns a person to the list.", false));
        head.Children.Add(problem);
        DockPanel.SetDock(head, Dock.Top);
        Children.Add(head);
        Children.Add(new ScrollViewer { Content = list, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        // Loaded fires on every visit, so the list is fetched afresh each time the panel is shown.
        Loaded += async (_, _) => await Load();
    }

    private async Task Load()
    {
        (var reply, var err) = await w.TryAsk(v => WorkerApi.PeopleFoundAsync(v, new PeopleFoundRequest
        {
            Emails = d.Emails, Filter = new PeopleFilter { Kind = "setaside", Order = "recent" }
        }));
        // Each load replaces or hides the previous error, so a stale message never outlives a
        // successful reload.
        problem.Text = err ?? "";
        problem.Visibility = err == null ? Visibility.Collapsed : Visibility.Visible;
        // Every load rebuilds the rows from scratch, which is why each visit and each Bring Back
        // shows fresh data.
        list.Children.Clear();
        // When the request fails there is no reply, so the list is treated as empty and the empty
        // note shows beneath the error.
        var people = reply?.People ?? new List<FoundPerson>();
        if (people.Count == 0) list.Children.Add(Ui.Empty("Nobody has been set aside."));
        foreach (var p in people)
        {
            var row = new DockPanel { Margin = new Thickness(0, 3, 0, 3) };
            var back = Ui.Button("Bring Back", async () =>
            {
                (_, var e) = await w.TryAsk(v => WorkerApi.SetAsidePeopleAsync(v, new SetAsidePeopleRequest
                {
                    Emails = d.Emails, Addresses = p.Addresses, Undo = true
                }));
                // Reloading even after a failed Bring Back keeps the list matching the worker's
                // state. The error is shown after the reload, which would otherwise clear it.
                await Load();
                if (e != null) { problem.Text = e; problem.Visibility = Visibility.Visible; }
            }, "");
            DockPanel.SetDock(back, Dock.Right);
            row.Children.Add(back);
            var text = new StackPanel();
            // A person with an empty name falls back to the address, so the heading is never
            // blank.
            text.Children.Add(new TextBlock { Text = p.Name.Length > 0 ? p.Name : p.Address, FontWeight = FontWeights.SemiBold });
            var sub = new[] { p.Address, $"{p.Sent} sent to them, {p.Received} from them", "set aside " + Format.Day(Format.Local(p.SetAsideAt), true), p.SetAsideNote }
                .Where(x => x.Length > 0);
            text.Children.Add(new TextBlock { Text = string.Join("  ·  ", sub), Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextTrimming = TextTrimming.CharacterEllipsis });
            row.Children.Add(text);
            list.Children.Add(row);
        }
    }
}
