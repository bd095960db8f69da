/*
 * Builds a vertical panel once, from a snapshot of the worker's PDF-save status. It shows an intro
 * only when nothing is running or kept, progress while a save has a state, one row per kept
 * folder, and a button that opens the save dialog.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Lantario;

namespace Vellenor;

/// <summary>The Portable page's "keep up to date" box: any save in progress, what each folder
/// keeps and a way to stop one, and the button to save one.</summary>
internal class PdfSaveBox : StackPanel
{
    public PdfSaveBox(MainWindow w, string email)
    {
        var p = w.Status.PdfSave;
        // The intro appears only in the blank case; once a save state or any kept folder exists,
        // those take its place.
        if (p.State.Length == 0 && p.Kept.Count == 0)
            Children.Add(new TextBlock
            {
                Text = "Save the emails in some or all folders as PDFs in a backup folder, "
                     + "with their attachments beside them or inside them, grouped by year, "
                     + "financial year, quarter or month.",
                Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap,
            });
        if (p.State.Length > 0)
            Children.Add(new PdfSaveProgress(w, p));
        foreach (var k in p.Kept)
        {
            var row = new DockPanel { Margin = new Thickness(0, 4, 0, 4) };
            var actions = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Top };
            var dir = k.Dir;
            actions.Children.Add(Ui.Button("Show in Explorer", () => MainWindow.Open(dir)));
            // w.Ask receives a function that calls the worker with this row's folder path and
            // expects a Status back.
            var stop = Ui.Button("Stop", () => w.Ask<Status>(
                v => WorkerApi.PdfSaveForgetAsync(v, new PdfSaveForgetRequest { Path = dir })));
            stop.ToolTip = "Stop keeping this folder up to date. What was saved stays.";
            actions.Children.Add(stop);
            // The actions are docked right before the text is added, so the text, as the last
            // child, fills the remaining width.
            DockPanel.SetDock(actions, Dock.Right);
            row.Children.Add(actions);
            var text = new StackPanel();
            text.Children.Add(new TextBlock
            {
                Text = "Kept up to date in " + Path.GetFileName(k.Dir.TrimEnd('\\', '/')),
                FontWeight = FontWeights.SemiBold,
            });
            text.Children.Add(new TextBlock
            {
                Text = (k.Accounts.Count == 0 ? "Every account"
                     : string.Join(", ", k.Accounts)) + ", as mail arrives.",
                Foreground = Ui.Secondary, TextWrapping = TextWrapping.Wrap,
            });
            row.Children.Add(text);
            Children.Add(row);
        }
        var go = Ui.Button("Save Emails as PDFs…",
            () => new PdfSaveWindow(w, email).ShowDialog());
        go.HorizontalAlignment = HorizontalAlignment.Left;
        go.Margin = new Thickness(0, 6, 0, 0);
        // Disabled only while saving or paused; an empty or any other state allows a new save.
        go.IsEnabled = p.State is not ("saving" or "paused");
        Children.Add(go);
    }
}
