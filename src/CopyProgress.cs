/*
 * Builds a vertical summary of one migration from a single MigrationStatus: a heading naming both
 * accounts, its status line, rows for any copies saved before deletion, a bar and count line for
 * each kind of data that has items, a prompt when contacts wait for a choice, a collapsible list
 * of failures, and, while it runs, buttons to pause or resume and to stop it. The status is read
 * only while the constructor builds the panel, so a newer status needs a new instance. The buttons
 * send control requests through the window's Ask, and Words also serves on its own to word a
 * kind's counts.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using Lantario;

namespace Vellenor;

/// <summary>A migration's bars: how much of mail, contacts and calendars has been copied.</summary>
sealed class CopyProgress : StackPanel
{
    public CopyProgress(MainWindow w, MigrationStatus m, bool controls = true)
    {
        var counts = new[] { (Label: "Mail", P: m.Mail), (Label: "Contacts", P: m.Contacts), (Label: "Calendars", P: m.Events) };
        // A two-way arrow marks a migration that runs in both directions (Both); otherwise a
        // one-way arrow points from the source to the destination.
        Children.Add(new TextBlock { Text = m.Both ? $"{m.From} ⇄ {m.To}" : $"{m.From} → {m.To}", FontWeight = FontWeights.SemiBold });

        Children.Add(new TextBlock
        {
            Text = m.Line,
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 2, 0, 2),
        });
        // Saved adds nothing for an empty path, so these rows appear only when a copy was actually
        // left behind; the {0} in each sentence becomes that copy's file or folder name.
        Saved(m.CalendarsSaved, m.From + "'s calendars were saved in {0} before any events were deleted.");
        Saved(m.ContactsSaved, m.From + "'s contacts were saved to {0} before any were deleted.");

        foreach (var (label, p) in counts)
        {
            // A kind with no items gets neither a bar nor a line, so a mail-only migration shows
            // just one bar.
            if (p.Total == 0) continue;
            // Handled is capped at Total, so the bar never goes past full: 120 handled of 100
            // shows a full bar.
            var bar = new ProgressBar
            {
                Maximum = p.Total,
                Value = Math.Min(p.Total, p.Handled),
                Height = 6,
                Margin = new Thickness(0, 6, 0, 2),
            };
            // Screen readers announce each bar by its kind, for example "Mail copied".
            AutomationProperties.SetName(bar, label + " copied");
            Children.Add(bar);
            Children.Add(new TextBlock { Text = Words(label, p), FontSize = Ui.CaptionSize, TextWrapping = TextWrapping.Wrap });
        }

        // The waiting list sits between the progress it interrupted and the walls of failures below.
        if (ContactChoosing.Waiting(w.Status, m.Id) > 0)
            Children.Add(Choices(w, m.Id));

        if (m.Failures.Count > 0)
        {
            var list = new StackPanel();
            foreach (var f in m.Failures)
            {
                list.Children.Add(new TextBlock
                {
                    Text = f.Title,
                    FontWeight = FontWeights.SemiBold,
                    Margin = new Thickness(0, 4, 0, 0),
                });
                // Each reason sits in a selectable text box so it can be copied out.
                list.Children.Add(new TextBox
                {
                    Text = f.Reason,
                    Style = Ui.Selectable,
                    Foreground = Ui.Secondary,
                    FontSize = Ui.CaptionSize,
                    TextWrapping = TextWrapping.Wrap,
                });
            }
            // The count uses group separators, for example "1,234 could not be copied", and the
            // list scrolls once it reaches 140 pixels high.
            Children.Add(new Expander
            {
                Header = $"{m.Failures.Count:N0} could not be copied",
                Margin = new Thickness(0, 6, 0, 0),
                Content = new ScrollViewer { Content = list, MaxHeight = 140, VerticalScrollBarVisibility = ScrollBarVisibility.Auto },
            });
        }

        // The controls appear only when the caller asks for them and the migration is not over.
        if (controls && !Copying.Over(m))
        {
            var buttons = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(-3, 6, 0, 0) };
            // The button actions capture this id string rather than the whole status object.
            string id = m.Id;
            // A paused migration offers Resume; any other state offers Pause.
            buttons.Children.Add(m.State == "paused"
                ? Ui.Button("Resume", () => w.Ask(v => WorkerApi.ControlMigrationAsync(v, new ControlMigrationRequest { Id = id, Action = "resume" })))
                : Ui.Button("Pause", () => w.Ask(v => WorkerApi.ControlMigrationAsync(v, new ControlMigrationRequest { Id = id, Action = "pause" }))));
            buttons.Children.Add(Ui.Button("Stop", () => w.Ask(v => WorkerApi.ControlMigrationAsync(v, new ControlMigrationRequest { Id = id, Action = "cancel" }))));
            buttons.Children.Add(new TextBlock
            {
                Text = "You can close this window. The copying goes on.",
                Foreground = Ui.Secondary,
                FontSize = Ui.CaptionSize,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(6, 0, 0, 0),
            });
            Children.Add(buttons);
        }
    }

    /// Waiting choices, answerable from the window that is asking.
    public static UIElement Choices(MainWindow w, string id)
    {
        var panel = new DockPanel { Margin = new Thickness(0, 6, 0, 0) };
        var button = ContactChoosing.Button(w, id);
        button.VerticalAlignment = VerticalAlignment.Center;
        // The button is docked right and added before the text, so the text, as the last child,
        // fills the remaining width.
        DockPanel.SetDock(button, Dock.Right);
        panel.Children.Add(button);

        var text = ContactChoosing.Line("Some contacts are in both accounts and differ. They wait for you to choose which to keep.");
        text.VerticalAlignment = VerticalAlignment.Center;
        panel.Children.Add(text);
        return panel;
    }

    /// A left-behind copy of the account's data with a button to find it.
    void Saved(string path, string words)
    {
        // An empty path means no copy was saved, so no row is added.
        if (path.Length == 0) return;
        var row = new DockPanel { Margin = new Thickness(0, 2, 0, 2) };
        var show = Ui.Button("Show in Explorer", () => Lantario.LantarioOpen.ShowInFolder(path));
        DockPanel.SetDock(show, Dock.Right);
        row.Children.Add(show);
        row.Children.Add(new TextBlock
        {
            Text = string.Format(CultureInfo.CurrentCulture, words, Path.GetFileName(path.TrimEnd('\\', '/'))),
            Foreground = Ui.Secondary,
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center,
        });
        Children.Add(row);
    }

    /// <summary>
    /// Always starts with the copied count, then adds each other count only when it is above zero,
    /// in a fixed order, joined by commas: Done 10 and Failed 2 give "Mail: 10 copied, 2 could not
    /// be copied".
    /// </summary>
    public static string Words(string name, MigrationProgress p)
    {
        var parts = new List<string> { $"{p.Done:N0} copied" };
        if (p.Updated > 0) parts.Add($"{p.Updated:N0} updated");
        if (p.Removed > 0) parts.Add($"{p.Removed:N0} deleted from the account copied from");
        if (p.Deleted > 0) parts.Add($"{p.Deleted:N0} deleted because they were deleted in the other account");
        if (p.Kept > 0) parts.Add($"{p.Kept:N0} kept, because they were changed since");
        if (p.Skipped > 0) parts.Add($"{p.Skipped:N0} already there");
        if (p.Same > 0) parts.Add($"{p.Same:N0} already the same in both");
        if (p.Waiting > 0) parts.Add($"{p.Waiting:N0} waiting for you to choose which to keep");
        if (p.Failed > 0) parts.Add($"{p.Failed:N0} could not be copied");
        return $"{name}: " + string.Join(", ", parts);
    }
}
