/*
 * Dialog owned by MainWindow that shows the programming-interface state in w.Status.Api: the on
 * switch, the local address, programs that are asking, and programs already allowed. Each button
 * sends one request through w.Ask, waits for it, then calls Draw. Draw clears the body and
 * rebuilds it from whatever w.Status.Api holds at that moment. Draw is public, so code outside
 * this window can redraw it as well.
 */
using Vellenor;
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

/// Who on this computer may ask to read the mailbox. Each must ask first, and is allowed here.
/// Nothing outside this computer can reach it.
class ProgramsWindow : Window
{
    readonly MainWindow w;
    readonly StackPanel body;

    public ProgramsWindow(MainWindow w)
    {
        this.w = w;
        Owner = w;
        Title = "Programs";
        Width = 560;
        // The width is fixed and the height follows the content, so the window grows and shrinks
        // as requests and clients appear and go.
        SizeToContent = SizeToContent.Height;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        body = new StackPanel { Margin = new Thickness(20) };
        Content = body;
        Draw();
    }

    public void Draw()
    {
        // Read once per draw. Every section below reflects this one snapshot.
        var a = w.Status.Api;
        body.Children.Clear();
        body.Children.Add(new TextBlock
        {
            Text = "Programs on this computer, such as scripts, can search your mail, read messages, list contacts and events, and, if you let them, file messages, through vellenor's " +
                   "programming interface. Each must ask first, and you allow it here. Nothing outside this computer can reach it.",
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 0, 0, 10)
        });

        var on = new CheckBox { Content = "Let programs on this computer ask to use vellenor", IsChecked = a.On };
        // Sends the box's state after the click, then redraws, which resets the box to the status
        // as it then stands.
        on.Click += async (_, _) =>
        {
            await w.Ask(v => WorkerApi.SetAPIAsync(v, new SetAPIRequest { On = on.IsChecked == true }));
            Draw();
        };
        body.Children.Add(on);

        // The address is shown only when the interface is on and a positive port is known. A port
        // of 0 shows no address line.
        if (a.On && a.Port > 0)
        {
            // A TextBox rather than a TextBlock, so the address can be selected and copied.
            body.Children.Add(new TextBox
            {
                Text = $"Programs find it at http://127.0.0.1:{a.Port}/v1/, as the file api.json in vellenor's settings says.",
                Style = Ui.Selectable, Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 8)
            });
        }

        if (a.Requests.Count > 0)
        {
            body.Children.Add(Ui.Heading("Asking"));
            // Each request gets Refuse and Allow buttons that answer by its Id. The loop variable
            // is fresh on each pass, so every button answers its own request.
            foreach (var r in a.Requests)
            {
                var row = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
                var buttons = new StackPanel { Orientation = Orientation.Horizontal };
                DockPanel.SetDock(buttons, Dock.Right);
                buttons.Children.Add(Ui.Button("Refuse", async () =>
                {
                    await w.Ask(v => WorkerApi.AnswerAPIRequestAsync(v, new AnswerAPIRequestRequest { Id = r.Id, Allow = false }));
                    Draw();
                }));
                buttons.Children.Add(Ui.Button("Allow", async () =>
                {
                    await w.Ask(v => WorkerApi.AnswerAPIRequestAsync(v, new AnswerAPIRequestRequest { Id = r.Id, Allow = true }));
                    Draw();
                }));
                row.Children.Add(buttons);
                var text = new StackPanel();
                text.Children.Add(new TextBlock { Text = r.Name, FontWeight = FontWeights.SemiBold });
                text.Children.Add(new TextBlock
                {
                    Text = r.Change ? "Asks to read your mail, contacts and calendars, and to file, archive and delete messages."
                                    : "Asks to read your mail, contacts and calendars.",
                    Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap
                });
                row.Children.Add(text);
                body.Children.Add(row);
            }
        }

        // The heading appears only when at least one client is allowed. With none, this section
        // shows nothing.
        if (a.Clients.Count > 0) body.Children.Add(Ui.Heading("Allowed"));
        foreach (var c in a.Clients)
        {
            var row = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
            // Removes the client by its Id, then redraws.
            var take = Ui.Button("Take Back", async () =>
            {
                await w.Ask(v => WorkerApi.RemoveAPIClientAsync(v, new RemoveAPIClientRequest { Id = c.Id }));
                Draw();
            });
            DockPanel.SetDock(take, Dock.Right);
            row.Children.Add(take);
            row.Children.Add(new TextBlock { Text = c.Name + (c.Change ? "  (reads and changes)" : "  (reads)"), VerticalAlignment = VerticalAlignment.Center });
            body.Children.Add(row);
        }

        // Closes the window without sending anything.
        var done = Ui.Button("Done", Close);
        done.HorizontalAlignment = HorizontalAlignment.Right;
        done.Margin = new Thickness(0, 10, 0, 0);
        body.Children.Add(done);
    }
}
