/*
 * Builds the WPF panels that show saving emails as PDFs, all read from the one snapshot in
 * w.Status.PdfSave when each panel is built. PdfKeptBox shows a row for each folder kept up to
 * date for one account, and PdfOnceBox shows one-off saves. Both are made from the same pieces:
 * PdfSaveProgress, PdfRetryNote and PdfFolderCheck, with a final button row from
 * PdfFolderCheck.WithButtons and a reason from PdfOnceBox.Busy. Buttons send a request through
 * w.Ask to WorkerApi, open a PdfSaveWindow dialog, or open a folder. A state of "saving" or
 * "paused" counts as busy and disables the buttons that would start more work.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;

namespace Vellenor;

/// <summary>The folders a person's emails are kept saved into as PDFs.</summary>
class PdfKeptBox : StackPanel
{
    /// <summary>The folders a person's PDF saves are kept in.</summary>
    public static List<PDFSaveKept> KeptFor(PDFSaveStatus s, string email) =>
        s.Kept
            .Where(k => k.Accounts.Count == 0
                        || k.Accounts.Any(e => string.Equals(e, email, StringComparison.OrdinalIgnoreCase)))
            .ToList();

    /// <summary>The same folder, whether or not either ends in a slash.</summary>
    public static bool Same(string a, string b) =>
        string.Equals(Path.GetFullPath(a).TrimEnd('\\', '/'), Path.GetFullPath(b).TrimEnd('\\', '/'),
            StringComparison.OrdinalIgnoreCase);

    public PdfKeptBox(MainWindow w, string email)
    {
        var s = w.Status.PdfSave;
        // A kept entry with an empty Accounts list belongs to every account. Otherwise the email
        // must match one of its accounts, ignoring case.
        var kept = KeptFor(s, email);
        // An empty State means there is no save to show. The save counts as a kept folder's save
        // only when Daily is also set.
        var daily = s.Daily && s.State.Length > 0;
        // Only these two states block new work; any other non-empty state is a finished save.
        var busy = s.State is "saving" or "paused";

        // A save that is under way with no folder of its own yet. Once it has
        // one, it is shown with its folder's row rather than twice over.
        if (daily && !kept.Any(k => s.Dir.Length > 0 && Same(k.Dir, s.Dir)))
            Children.Add(new PdfSaveProgress(w, s));

        // Each kept folder becomes one row, with its facts, notes and buttons.
        foreach (var k in kept)
        {
            // True when the snapshot's single save is writing into this folder. Its progress then
            // goes inside this row rather than at the top, so it is not shown twice.
            var shown = daily && s.Dir.Length > 0 && Same(k.Dir, s.Dir);
            // The folder string is copied so each row's button lambdas keep their own folder.
            var path = k.Dir;

            // When Format.Local gives null for the last save time, the row shows "Not yet". The
            // folder's own choices are added after the three fixed facts, in their listed order.
            var lines = new List<UIElement>
            {
                Ui.JobFacts(new[] { ("In", k.Dir), ("Last", Format.Local(k.Last) is { } l ? Format.RelativeValue(l) : "Not yet"), ("Next", "When new mail arrives, and at least once a day") }
                    .Concat(k.Choices.Select(c => (c.Label, c.Value))))
            };

            // Passing false hides the progress panel's folder button, since this row already has
            // its own Show in Explorer.
            if (shown)
                lines.Add(new PdfSaveProgress(w, s, false));

            // Folders are matched with Same, so "C:\Mail" and "c:\mail\" are the same folder. Only
            // the first matching retry is shown.
            var retry = s.Retries.FirstOrDefault(r => Same(r.Dir, k.Dir));
            if (retry != null)
                lines.Add(new PdfRetryNote(w, retry, busy));

            // Only the first matching folder check is shown.
            var folder = s.Folders.FirstOrDefault(f => Same(f.Dir, k.Dir));
            if (folder != null)
                lines.Add(new PdfFolderCheck(w, folder, busy));

            // Stays enabled when the last save is finished; it is disabled only while saving or
            // paused.
            var saveNow = Ui.Button("Save Now", () => w.Ask(v => WorkerApi.PdfSaveNowAsync(v, new PdfSaveNowRequest { Path = path })));
            saveNow.ToolTip = "Save the emails that are new since the last save, without waiting.";
            saveNow.IsEnabled = !busy;

            // Unlike the other buttons, Stop is not disabled while busy.
            var stop = Ui.Button("Stop", () => w.Ask(v => WorkerApi.PdfSaveForgetAsync(v, new PdfSaveForgetRequest { Path = path })));
            stop.ToolTip = "Stop keeping this folder up to date. What was saved stays.";

            // Opens the dialog in "change" mode for this folder. ShowDialog waits until the dialog
            // closes.
            var change = Ui.Button("Change…", () => new PdfSaveWindow(w, email, "change", path).ShowDialog());
            change.ToolTip = "Change the folders, the dates, the attachments, the .eml or the paper. A change to what each PDF holds saves every email again.";
            change.IsEnabled = !busy;

            // Separators are trimmed before GetFileName; otherwise "C:\Mail\Work\" would give an
            // empty name instead of "Work". The last argument marks the row as active only while
            // this folder is saving, not while it is paused.
            Children.Add(Ui.JobRow(
                $"Saved as PDFs in {Path.GetFileName(k.Dir.TrimEnd('\\', '/'))}",
                lines,
                new UIElement[] { saveNow, change, Ui.Button("Show in Explorer", () => MainWindow.Open(path)), stop },
                shown && s.State == "saving"));
        }

        // "kept" mode with an empty path starts a new kept folder rather than changing an existing
        // one.
        var start = Ui.Button("Continuously Save as PDFs…", () => new PdfSaveWindow(w, email, "kept", "").ShowDialog());
        start.IsEnabled = !busy;
        Children.Add(PdfFolderCheck.WithButtons(w, s, start));
        // Busy returns null when a save can start, and that null is what Ui.WhyNot receives.
        Children.Add(Ui.WhyNot(PdfOnceBox.Busy(s)));
    }
}

/// <summary>Saving the emails a person has chosen, once.</summary>
class PdfOnceBox : StackPanel
{
    /// <summary>
    /// One-off saves for one account: the progress of a save, retries and checks that belong to no
    /// kept folder, and the start button.
    /// </summary>
    public PdfOnceBox(MainWindow w, string email)
    {
        var s = w.Status.PdfSave;

        // Only a save that is not Daily appears here; PdfKeptBox shows the Daily one.
        if (!s.Daily && s.State.Length > 0)
            Children.Add(new PdfSaveProgress(w, s));

        var busy = s.State is "saving" or "paused";

        // Retries for kept folders are left out because PdfKeptBox shows them inside their rows.
        // An empty Accounts list matches every account. Passing true adds a folder heading, since
        // there is no row title here.
        foreach (var r in s.Retries.Where(r =>
                     !s.Kept.Any(k => PdfKeptBox.Same(k.Dir, r.Dir))
                     && (r.Accounts.Count == 0 || r.Accounts.Any(e => string.Equals(e, email, StringComparison.OrdinalIgnoreCase)))))
            Children.Add(new PdfRetryNote(w, r, busy, true));

        // Folders marked Kept are skipped for the same reason. The rest are filtered by account
        // the same way as retries.
        foreach (var f in s.Folders.Where(f =>
                     !f.Kept && (f.Accounts.Count == 0 || f.Accounts.Any(e => string.Equals(e, email, StringComparison.OrdinalIgnoreCase)))))
            Children.Add(new PdfFolderCheck(w, f, busy, true));

        // "once" mode with an empty path.
        var start = Ui.Button("Save Emails as PDFs Once…", () => new PdfSaveWindow(w, email, "once", "").ShowDialog());
        start.IsEnabled = !busy;
        Children.Add(PdfFolderCheck.WithButtons(w, s, start));
        Children.Add(Ui.WhyNot(Busy(s)));
    }

    /// <summary>Why a save cannot start now, or none, when it can.</summary>
    public static string? Busy(PDFSaveStatus s) => s.State switch
    {
        "saving" => "Emails are being saved as PDFs now. Another save can start when this one is complete.",
        "paused" => "A save of emails as PDFs is paused. Resume or stop it to start another.",
        _ => null
    };
}

/// <summary>
/// One folder of PDFs, and whether every email has its PDF there and each PDF
/// is whole. Missing or damaged PDFs can be saved again without waiting.
/// </summary>
class PdfFolderCheck : StackPanel
{
    /// <summary>
    /// Passing true for named adds a folder heading and a Show in Explorer button, for use outside
    /// a kept row that already has both.
    /// </summary>
    public PdfFolderCheck(MainWindow w, PDFSaveFolder f, bool busy, bool named = false)
    {
        Margin = new Thickness(0, 6, 0, 0);

        var dock = new DockPanel();

        var actions = new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Top };
        // Save Missing PDFs appears only after a finished check found at least one missing PDF and
        // no new check is running.
        if (f.Checked && f.Missing > 0 && !f.Checking)
        {
            var again = Ui.Button("Save Missing PDFs", () => w.Ask(v => WorkerApi.PdfSaveMissingAsync(v, new PdfSaveMissingRequest { Path = f.Dir })));
            again.ToolTip = "Save the PDFs that are missing from the folder, and those that are damaged, again.";
            again.IsEnabled = !busy;
            actions.Children.Add(again);
        }
        // Disabled during a check of this folder as well as during a save.
        var check = Ui.Button("Check for Missing PDFs", () => w.Ask(v => WorkerApi.PdfCheckAsync(v, new PdfCheckRequest { Path = f.Dir })));
        check.ToolTip = "Check that every email is saved as a PDF in this folder, and that each PDF is whole. Nothing is written.";
        check.IsEnabled = !busy && !f.Checking;
        actions.Children.Add(check);
        if (named)
            actions.Children.Add(Ui.Button("Show in Explorer", () => MainWindow.Open(f.Dir)));
        // The actions are added before the text. A DockPanel's last child fills the space that is
        // left, so the text takes the width beside the buttons.
        DockPanel.SetDock(actions, Dock.Right);
        dock.Children.Add(actions);

        var text = new StackPanel();
        if (named)
            text.Children.Add(new TextBlock
            {
                Text = $"Saved as PDFs in {Path.GetFileName(f.Dir.TrimEnd('\\', '/'))}",
                FontWeight = FontWeights.SemiBold
            });
        // The line turns to the caution colour under the same condition that shows Save Missing
        // PDFs.
        if (f.Line.Length > 0)
            text.Children.Add(new TextBlock
            {
                Text = f.Line,
                TextWrapping = TextWrapping.Wrap,
                Foreground = f.Checked && f.Missing > 0 && !f.Checking ? Ui.Caution : Ui.Secondary
            });
        // The check time is shown only after a finished check and when Format.Local can read At.
        // It is lower-cased to fit inside the sentence.
        if (f.Checked && !f.Checking && Format.Local(f.At) is { } when)
            text.Children.Add(new TextBlock
            {
                Text = $"Checked {Format.RelativeValue(when).ToLowerInvariant()}.",
                Foreground = Ui.Secondary,
                FontSize = Ui.CaptionSize
            });
        dock.Children.Add(text);
        Children.Add(dock);

        // The list of gone or damaged PDFs is folded into an Expander and added only when there is
        // something in it.
        if (f.Problems.Count > 0)
        {
            var list = new StackPanel();
            foreach (var problem in f.Problems)
                list.Children.Add(new TextBox
                {
                    Text = problem,
                    Foreground = Ui.Secondary,
                    FontSize = Ui.CaptionSize,
                    Style = Ui.Selectable,
                    TextWrapping = TextWrapping.Wrap
                });
            Children.Add(new Expander
            {
                Header = "Which are gone or damaged",
                Content = list,
                Margin = new Thickness(0, 4, 0, 0)
            });
        }
    }

    /// <summary>The start button beside the buttons that check folders of PDFs.</summary>
    public static UIElement WithButtons(MainWindow w, PDFSaveStatus s, Button own)
    {
        // Busy here also counts any folder being checked, so a second check cannot start while one
        // is running.
        var busy = s.State is "saving" or "paused" || s.Folders.Any(f => f.Checking);

        // An empty Path asks for every folder. The button is enabled only when there is at least
        // one folder.
        var each = Ui.Button("Check Every Folder of PDFs", () => w.Ask(v => WorkerApi.PdfCheckAsync(v, new PdfCheckRequest { Path = "" })));
        each.ToolTip = "Check that every email is saved as a PDF in each folder of PDFs, and that each PDF is whole.";
        each.IsEnabled = !busy && s.Folders.Count > 0;

        // When the folder dialog is cancelled, nothing is sent.
        var other = Ui.Button("Check Another Folder…", () =>
        {
            var d = new Microsoft.Win32.OpenFolderDialog
                { Title = "Choose a folder that emails were saved into as PDFs." };
            if (d.ShowDialog() == true)
                w.Ask(v => WorkerApi.PdfCheckAsync(v, new PdfCheckRequest { Path = d.FolderName }));
        });
        other.ToolTip = "Check a folder that emails were saved into as PDFs before.";
        other.IsEnabled = !busy;

        var row = new WrapPanel { Margin = new Thickness(0, 6, 0, 0) };
        // The caller's button comes first. All three get the same margin, which replaces any
        // margin the caller's button had.
        foreach (var b in new[] { own, each, other })
        {
            b.Margin = new Thickness(0, 0, 6, 6);
            row.Children.Add(b);
        }
        return row;
    }
}

/// <summary>
/// Emails a save could not put into one folder of PDFs, why each was left
/// out, and a way to put them there without starting the whole job again.
/// </summary>
class PdfRetryNote : Border
{
    /// <summary>
    /// A tinted card for one folder's failed emails, with a button to retry them.
    /// </summary>
    public PdfRetryNote(MainWindow w, PDFSaveRetry r, bool busy, bool named = false)
    {
        var panel = new StackPanel();

        var dock = new DockPanel();
        // The retry is sent for this folder only, by its path.
        var retry = Ui.Button("Try Again Now", () => w.Ask(v => WorkerApi.PdfSaveRetryAsync(v, new PdfSaveRetryRequest { Path = r.Dir })));
        retry.ToolTip = "Try again to save the emails that were not saved as PDFs.";
        retry.IsEnabled = !busy;
        retry.VerticalAlignment = VerticalAlignment.Top;
        DockPanel.SetDock(retry, Dock.Right);
        dock.Children.Add(retry);

        var text = new StackPanel();
        if (named)
            text.Children.Add(new TextBlock
            {
                Text = $"Saved as PDFs in {Path.GetFileName(r.Dir.TrimEnd('\\', '/'))}",
                FontWeight = FontWeights.SemiBold
            });
        // The summary line is always shown, in the caution colour.
        text.Children.Add(new TextBlock
        {
            Text = r.Line,
            TextWrapping = TextWrapping.Wrap,
            Foreground = Ui.Caution
        });
        dock.Children.Add(text);
        panel.Children.Add(dock);

        var reasons = new StackPanel();
        // Failures holds only some of the reasons. With Failed 12 and 5 reasons, the note below
        // reads "And 7 more"; N0 adds group separators, as in 1,234.
        foreach (var why in r.Failures)
            reasons.Children.Add(new TextBox
            {
                Text = why,
                Foreground = Ui.Secondary,
                FontSize = Ui.CaptionSize,
                Style = Ui.Selectable,
                TextWrapping = TextWrapping.Wrap
            });
        if (r.Failed > r.Failures.Count)
            reasons.Children.Add(new TextBlock
            {
                Text = $"And {r.Failed - r.Failures.Count:N0} more, listed in treehouse-saved.json in the folder.",
                Foreground = Ui.Secondary,
                FontSize = Ui.CaptionSize,
                TextWrapping = TextWrapping.Wrap
            });

        panel.Children.Add(new Expander
        {
            Header = "Why they were not saved",
            Content = reasons,
            Margin = new Thickness(0, 4, 0, 0)
        });

        // The Border gets its child, padding and tint after the content is built.
        Child = panel;
        Padding = new Thickness(10);
        Margin = new Thickness(0, 6, 0, 0);
        CornerRadius = new CornerRadius(Ui.SmallRadius);
        Background = Ui.CautionTint;
    }
}

/// <summary>
/// Where a save is up to and the buttons that pause, resume or stop it, or,
/// once it is over, the button that shows its folder.
/// </summary>
class PdfSaveProgress : StackPanel
{
    /// <summary>
    /// The state of the current or last save. showsFolder is false when the caller already has a
    /// Show in Explorer button.
    /// </summary>
    public PdfSaveProgress(MainWindow w, PDFSaveStatus s, bool showsFolder = true)
    {
        var dock = new DockPanel();

        var actions = new StackPanel { Orientation = Orientation.Horizontal };
        // Pause and Resume use the same request with Paused set to true or false. Stop is offered
        // in both states.
        switch (s.State)
        {
            case "saving":
                actions.Children.Add(Ui.Button("Pause", () => w.Ask(v => WorkerApi.PdfSavePauseAsync(v, new PdfSavePauseRequest { Paused = true }))));
                actions.Children.Add(Ui.Button("Stop", () => w.Ask(v => WorkerApi.PdfSaveStopAsync(v))));
                break;
            case "paused":
                actions.Children.Add(Ui.Button("Resume", () => w.Ask(v => WorkerApi.PdfSavePauseAsync(v, new PdfSavePauseRequest { Paused = false }))));
                actions.Children.Add(Ui.Button("Stop", () => w.Ask(v => WorkerApi.PdfSaveStopAsync(v))));
                break;
            default:
                // Any other state means the save is over, so the only action is opening its
                // folder.
                var dir = s.Dir;
                if (showsFolder)
                    actions.Children.Add(Ui.Button("Show in Explorer", () => MainWindow.Open(dir)));
                break;
        }

        // Added before the text so the text fills the rest of the dock, as in PdfFolderCheck.
        DockPanel.SetDock(actions, Dock.Right);
        dock.Children.Add(actions);
        dock.Children.Add(new TextBlock
        {
            Text = s.Line,
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center
        });
        Children.Add(dock);

        // The bar counts failed emails as well as saved ones. With Total 200, Done 150 and Failed
        // 10, it stands at 160 of 200. With no total yet, no bar is shown.
        if (s.State is "saving" or "paused" && s.Total > 0)
        {
            var bar = new ProgressBar
            {
                Maximum = s.Total,
                Value = s.Done + s.Failed,
                Height = 6,
                Margin = new Thickness(0, 6, 0, 2)
            };
            AutomationProperties.SetName(bar, "Emails saved as PDFs");
            Children.Add(bar);
        }

        // The plain-text note appears only while saving, not while paused.
        if (s.Plain && s.State == "saving")
            Children.Add(new TextBlock
            {
                Text = "These PDFs have each email's text alone, without its formatting or pictures.",
                Foreground = Ui.Secondary,
                FontSize = Ui.CaptionSize,
                TextWrapping = TextWrapping.Wrap
            });

        // At most the first five failures are listed.
        foreach (var line in s.Failures.Take(5))
            Children.Add(new TextBox
            {
                Text = line,
                Foreground = Ui.Caution,
                FontSize = Ui.CaptionSize,
                Style = Ui.Selectable,
                TextWrapping = TextWrapping.Wrap
            });
    }
}
