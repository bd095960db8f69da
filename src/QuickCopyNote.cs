/*
 * Shows a one-line strip for the newest migration from the From account that copies only this
 * note's kind and is not marked Keep. Refresh rebuilds the strip from the window's current status
 * and must be called again after From or the status changes. While that migration runs, a small
 * progress bar shows beside its status line; once it is over, a Done button asks the worker to
 * clear it. The strip starts collapsed and stays collapsed when no migration matches.
 */
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Vellenor;

/// <summary>A quick copy's task runs without a window, so its progress belongs in one.</summary>
sealed class QuickCopyNote : Border
{
    private readonly MainWindow w;
    private readonly string kind;

    public string From = "";

    public QuickCopyNote(MainWindow w, string kind)
    {
        this.w = w;
        this.kind = kind;
        Padding = new Thickness(10, 6, 10, 6);
        Visibility = Visibility.Collapsed;
    }

    public void Refresh()
    {
        // When several migrations match, the one last in the status list wins.
        var task = w.Status.Migrations.LastOrDefault(x => x.From == From && x.Kinds.Count == 1 && x.Kinds[0] == kind && !x.Keep);
        // With no match, the strip hides and drops its old content.
        if (task == null)
        {
            Visibility = Visibility.Collapsed;
            Child = null;
            return;
        }
        Visibility = Visibility.Visible;

        var row = new DockPanel();
        if (Copying.Over(task))
        {
            string id = task.Id;
            var done = Ui.Button("Done", () => w.Ask(v => WorkerApi.ControlMigrationAsync(v,
                new ControlMigrationRequest { Id = id, Action = "clear" })));
            DockPanel.SetDock(done, Dock.Right);
            row.Children.Add(done);
        }
        else
        {
            // With reduced motion the bar is not indeterminate, so it stays still instead of
            // animating.
            var spinner = new ProgressBar
            {
                IsIndeterminate = !Motion.Reduced,
                Width = 16,
                Height = 4,
                Margin = new Thickness(0, 0, 8, 0),
                VerticalAlignment = VerticalAlignment.Center,
            };
            DockPanel.SetDock(spinner, Dock.Left);
            row.Children.Add(spinner);
        }
        var line = new TextBlock
        {
            Text = task.Line,
            Foreground = Ui.Secondary,
            FontSize = Ui.CaptionSize,
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center,
        };
        // A polite live setting lets screen readers announce new status text without interrupting.
        AutomationProperties.SetLiveSetting(line, AutomationLiveSetting.Polite);
        row.Children.Add(line);
        Child = row;
    }
}
