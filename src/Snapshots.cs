/*
 * Lists an account's past snapshots inside a collapsible section and exports any of them as a
 * zipped archive. The list is fetched only the first time the section is expanded and is capped at
 * 150 rows, each with its own export button. Export asks for a folder, sends the request through
 * the main window's worker call, and passes the result to Said, which replaces the status area
 * with either the error or the saved path.
 */
using System.Windows;
using System.Windows.Controls;
using Lantario;

namespace Vellenor;

// Past snapshots of an account, each exportable as a Takeout .zip. Normally folded away.
sealed class Snapshots : Expander
{
    readonly MainWindow w;
    readonly string email;
    readonly StackPanel list;
    readonly StackPanel exported;
    /// <summary>
    /// Set at the start of Load, before the await, so that expanding again during or after the
    /// fetch does not load a second time.
    /// </summary>
    bool loaded;

    public Snapshots(MainWindow w, string email)
    {
        this.w = w;
        this.email = email;
        Header = "Past snapshots";
        Margin = new Thickness(0, 8, 0, 0);
        list = new() { Margin = new(0, 4, 0, 0) };
        exported = new() { Margin = new(0, 4, 0, 0) };
        var body = new StackPanel();
        body.Children.Add(new TextBlock
        {
            Text = "Exports the account as it was at a snapshot, as a Takeout .zip.",
            Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap,
            Margin = new(0, 4, 0, 0),
        });
        body.Children.Add(list);
        body.Children.Add(exported);
        Content = body;
        Expanded += async (_, _) => { if (!loaded) await Load(); };
    }

    async Task Load()
    {
        loaded = true;
        list.Children.Clear();
        list.Children.Add(new TextBlock { Text = "Looking for snapshots…", Foreground = Ui.Secondary });
        // A null result counts as no snapshots and shows "None yet".
        var shots = await w.Ask(v => WorkerApi.SnapshotsAsync(v, new() { Email = email })) ?? [];
        list.Children.Clear();
        if (shots.Count == 0) list.Children.Add(new TextBlock { Text = "None yet", Foreground = Ui.Secondary });
        // Keep the list readable.
        foreach (var snap in shots.Take(150))
        {
            var row = new DockPanel { Margin = new(0, 1, 0, 1) };

            var export = Ui.Button("Export…", () => Export(snap));
            DockPanel.SetDock(export, Dock.Right);
            row.Children.Add(export);

            var left = new WrapPanel { VerticalAlignment = VerticalAlignment.Center };
            left.Children.Add(new TextBlock
            {
                Text = Format.Local(snap.Time) is { } t ? Format.DayAndTime(t) : snap.Time,
                Margin = new(0, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center,
            });
            left.Children.Add(new TextBlock
            {
                Text = $"{snap.Messages:N0} messages" + (snap.Deleted > 0 ? $", {snap.Deleted:N0} purged" : ""),
                Foreground = Ui.Secondary, FontSize = Ui.CaptionSize, Margin = new(0, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center,
            });
            left.Children.Add(new Border
            {
                Background = Ui.Subtle, CornerRadius = new(8), Padding = new(6, 0, 6, 1),
                VerticalAlignment = VerticalAlignment.Center,
                Child = new TextBlock
                {
                    // No source is the backup, as Export takes it.
                    Text = snap.Source is "" or "backup" ? "backup" : "in the folder",
                    FontSize = Ui.Font(11), Foreground = Ui.Secondary,
                },
            });
            row.Children.Add(left);

            list.Children.Add(row);
        }
    }

    async void Export(SnapshotInfo snap)
    {
        // Uses the same time fallback as the rows, so the prompt matches the label.
        var when = Format.Local(snap.Time) is { } t ? Format.DayAndTime(t) : snap.Time;
        var folder = w.ChooseFolder($"Choose where to save a Takeout .zip of {email} as it was on {when}.");
        // Cancelling the folder choice leaves the status area unchanged.
        if (folder is null) return;

        Said("Exporting…");
        var request = new ExportSnapshotRequest
        {
            Email = email,
            Source = snap.Source.Length > 0 ? snap.Source : "backup",
            Time = snap.Time, Path = folder, Zipped = true,
        };
        var (saved, error) = await w.TryAsk(v => WorkerApi.ExportSnapshotAsync(v, request));
        if (error is not null) Said(error);
        else Said(saved!.Path, saved.Path);
    }

    /// <summary>
    /// Only one status is kept at a time. It is shown in a selectable text box so the path or error
    /// can be copied.
    /// </summary>
    void Said(string text, string path = "")
    {
        exported.Children.Clear();
        var row = new WrapPanel();
        row.Children.Add(new TextBox
        {
            Text = text, Style = Ui.Selectable, TextWrapping = TextWrapping.Wrap, FontSize = Ui.CaptionSize,
            VerticalAlignment = VerticalAlignment.Center, Margin = new(0, 0, 8, 0),
        });
        if (path.Length > 0)
            row.Children.Add(Ui.Button("Show in Explorer", () => LantarioOpen.ShowInFolder(path)));
        exported.Children.Add(row);
    }
}
