/*
 * Settings panel that keeps a local copy of the image policy and the ask flag, and rebuilds every
 * control through Draw whenever either changes. It starts from MainWindow's Status and takes later
 * updates through Changed. The user's choices go to the worker through Save or SaveAsk. Both adopt
 * the status the worker sends back and keep any error for Problem to show at the bottom. Each Draw
 * creates fresh controls, so every handler uses the values captured by the draw that made it.
 */
using Vellenor;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace Vellenor;

/// The settings switch between asking before showing a message's images from the web and
/// always showing them; and, when asking, between asking, always and never, with senders
/// shown or hidden whatever is chosen.
class ImagesPanel : StackPanel
{
    readonly MainWindow w;
    ImagePolicy policy;
    bool ask;
    string? problem;

    public ImagesPanel(MainWindow w)
    {
        this.w = w;
        policy = w.Status.Images;
        ask = w.Status.AskImages;
        Draw();
    }

    /// <summary>
    /// An empty mode counts as "ask". A policy with no mode set therefore checks "Ask each time",
    /// and it is sent as "ask" by any save that leaves the mode alone.
    /// </summary>
    string Mode => policy.Mode.Length > 0 ? policy.Mode : "ask";

    /// Said where images always show, so a switched-off question is something the user
    /// can see, along with what comes back when it is switched on again.
    public static string ShownAlways(ImagePolicy p)
    {
        // True only when something goes beyond the default: a mode other than "ask", or at least
        // one sender on either list. An empty mode counts as undecided. Only then is the sentence
        // about kept choices added.
        var decided = (p.Mode.Length > 0 && p.Mode != "ask") || p.Allow.Count > 0 || p.Deny.Count > 0;
        return "Every message shows its images from the web, and no message offers to show them." +
               (decided ? " The choices of which senders to show and which to hide are kept, and they apply again when asking is switched on." : "");
    }

    /// Updates this from the computer without disturbing what is being typed in it.
    public void Changed(Status s)
    {
        // Returns early when nothing differs, so the entry box and its typed text are not rebuilt.
        // Same compares the lists in order, so the same entries in a different order still count
        // as a change and cause a redraw.
        if (s.AskImages == ask && Same(s.Images, policy)) return;
        policy = s.Images;
        ask = s.AskImages;
        Draw();
    }

    public static bool Same(ImagePolicy a, ImagePolicy b) =>
        a.Mode == b.Mode && a.Allow.SequenceEqual(b.Allow) && a.Deny.SequenceEqual(b.Deny);

    /// <summary>
    /// A null argument falls back to the current value, so callers pass only what changes, yet the
    /// whole policy is always sent. problem takes whatever error comes back. The local state is
    /// replaced only when a status is returned; otherwise the old policy is redrawn alongside the
    /// error.
    /// </summary>
    async Task Save(string? mode = null, List<string>? allow = null, List<string>? deny = null)
    {
        var request = new SetImagesRequest { Mode = mode ?? Mode, Allow = allow ?? policy.Allow, Deny = deny ?? policy.Deny };
        var (s, error) = await w.TryAsk(v => WorkerApi.SetImagesAsync(v, request));
        problem = error;
        if (s != null)
        {
            policy = s.Images;
            ask = s.AskImages;
        }
        Draw();
    }

    /// <summary>
    /// Follows the same pattern as Save. The reply also carries the policy, so both fields are
    /// refreshed from it.
    /// </summary>
    async Task SaveAsk(bool on)
    {
        var (s, error) = await w.TryAsk(v => WorkerApi.SetAskImagesAsync(v, new SetAskImagesRequest { On = on }));
        problem = error;
        if (s != null)
        {
            policy = s.Images;
            ask = s.AskImages;
        }
        Draw();
    }

    void Draw()
    {
        Children.Clear();
        Children.Add(new TextBlock
        {
            Text = "A sender can tell that you opened a message when its images are downloaded from the web. " +
                   "Images sent inside a message are always shown.",
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 0, 0, 10)
        });

        var asking = new CheckBox { Content = "Ask before showing images from the web", IsChecked = ask, Margin = new Thickness(0, 0, 0, 10) };
        // Sends the box's state after the click. The redraw after the reply then sets the box to
        // whatever the worker reports. The returned task is not awaited.
        asking.Click += (_, _) => SaveAsk(asking.IsChecked == true);
        Children.Add(asking);

        // With asking off, the mode buttons and lists are hidden, but policy still holds them, so
        // they reappear unchanged when asking is switched back on.
        if (!ask)
        {
            Children.Add(new TextBlock
            {
                Text = ShownAlways(policy), Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap
            });
            Problem();
            return;
        }

        Children.Add(Ui.Heading("Show images from the web"));
        foreach (var (mode, label) in new[]
        {
            ("ask", "Ask each time"),
            ("always", "Always show images from the web"),
            ("never", "Never show images from the web")
        })
        {
            var radio = new RadioButton
            {
                Content = label, GroupName = "mode", IsChecked = Mode == mode, Margin = new Thickness(0, 2, 0, 2)
            };
            // IsChecked is set before this handler is attached, so drawing raises no save. The
            // guard also skips a save when the chosen mode is already the current one.
            radio.Checked += (_, _) => { if (Mode != mode) _ = Save(mode: mode); };
            Children.Add(radio);
        }

        Children.Add(new TextBlock
        {
            Text = "These senders and domains are shown or hidden whatever is chosen above. A domain includes the domains within it.",
            Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 10, 0, 6)
        });

        var lists = new Grid();
        lists.ColumnDefinitions.Add(new ColumnDefinition());
        lists.ColumnDefinitions.Add(new ColumnDefinition());
        foreach (var (key, heading, column) in new[] { ("allow", "Always Shown", 0), ("deny", "Never Shown", 1) })
        {
            var panel = new StackPanel { Margin = new Thickness(0, 0, 12, 0) };
            panel.Children.Add(Ui.Heading(heading));
            var entries = key == "allow" ? policy.Allow : policy.Deny;
            if (entries.Count == 0)
                panel.Children.Add(new TextBlock { Text = "None", Foreground = Ui.Secondary });
            foreach (var item in entries)
            {
                var row = new DockPanel { Margin = new Thickness(0, 1, 0, 1) };
                // Computed at draw time: this list without the item, with every equal copy
                // dropped. Save receives it for this list only. The other list is passed as null,
                // so it keeps its current entries.
                var others = entries.Where(x => x != item).ToList();
                var remove = Ui.Button("Remove", () => Save(allow: key == "allow" ? others : null, deny: key == "deny" ? others : null));
                remove.ToolTip = $"Take {item} off this list";
                DockPanel.SetDock(remove, Dock.Right);
                row.Children.Add(remove);
                row.Children.Add(new TextBlock { Text = item, TextTrimming = TextTrimming.CharacterEllipsis, VerticalAlignment = VerticalAlignment.Center });
                panel.Children.Add(row);
            }
            Grid.SetColumn(panel, column);
            lists.Children.Add(panel);
        }
        Children.Add(lists);

        var add = new DockPanel { Margin = new Thickness(0, 10, 0, 0) };
        var entry = new TextBox { VerticalContentAlignment = VerticalAlignment.Center, ToolTip = "An address or a domain, such as example.com" };
        var buttons = new StackPanel { Orientation = Orientation.Horizontal };
        foreach (var (label, allow) in new[] { ("Always Show", true), ("Never Show", false) })
            buttons.Children.Add(Ui.Button(label, () =>
            {
                // Normalised before saving, so " Example.COM " becomes "example.com". Blank input
                // does nothing.
                var value = entry.Text.Trim().ToLowerInvariant();
                if (value.Length == 0) return;
                // The value is first removed from both lists and then added to the chosen one, so
                // it moves between lists rather than ending up on both or twice on one. The redraw
                // after Save replaces this entry box with an empty one.
                var a = policy.Allow.Where(x => x != value).ToList();
                var d = policy.Deny.Where(x => x != value).ToList();
                (allow ? a : d).Add(value);
                _ = Save(allow: a, deny: d);
            }));
        DockPanel.SetDock(buttons, Dock.Right);
        add.Children.Add(buttons);
        add.Children.Add(entry);
        Children.Add(add);

        Problem();
    }

    /// <summary>
    /// Drawn last, so the error appears below everything else. Nothing is added when there is no
    /// error.
    /// </summary>
    void Problem()
    {
        if (!string.IsNullOrEmpty(problem))
            Children.Add(new TextBlock { Text = problem, Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 0) });
    }
}
