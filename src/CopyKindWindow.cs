using System.Windows;
using System.Windows.Controls;
using System.Text.Json;
using System.Windows.Threading;
using Lantario;

namespace Vellenor;

// Where each copy's own questions live: the window that asks them - a tickbox's explanation, a
// picker and its note, a second list under a toggle - its label, and what the copy needs before
// Start is allowed.  Everything else - the accounts, the progress, what is to happen when two
// copies meet - is this once, so adding a copy is one of these classes and nothing else.
internal abstract class CopyKindWindow : Window
{
    protected readonly MainWindow w;
    protected readonly string kind, things;
    protected CopyAccounts accounts = null!;           // every page has them, built when Begin runs
    protected CopyHowPicker? how;
    protected readonly StackPanel chooser = new();
    private readonly ContentControl progress = new();
    private readonly ScrollViewer scroll;
    private readonly TextBlock problem = new() { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 6, 0, 0) };
    private readonly TextBlock count = new() { Foreground = Ui.Secondary, VerticalAlignment = VerticalAlignment.Center };
    private readonly StackPanel buttons = new() { Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right };
    protected MigrationChoices? choices;               // the pair currently shown, filter included
    private string shown = "";                         // the copy on this page's progress, once started
    private string drawn = "", openedFor = "";         // what the progress looks like now; the pair this page was opened for
    private int asked;                                 // one preview answer for one choice, across a round trip

    protected abstract void Build();
    protected abstract void ChoicesLoaded();
    protected abstract StartMigrationRequest Request();
    protected abstract bool Ready();
    protected abstract string Counted(MigrationPreview p);
    protected abstract string MoveQuestion(string from, string to);

    protected CopyKindWindow(MainWindow w, string title, string kind, string things)
    {
        this.w = w;
        this.kind = kind;
        this.things = things;
        Owner = w;
        Title = title;
        // The height follows the content but is capped at the work area, so a tall page scrolls
        // inside instead of running off screen.
        Width = 580;                                   // wide enough for the longest button row
        SizeToContent = SizeToContent.Height;
        MaxHeight = Math.Min(760, SystemParameters.WorkArea.Height);
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        var page = new DockPanel { Margin = new Thickness(20) };
        var heading = new TextBlock { Text = title, FontSize = Ui.TitleSize, FontWeight = FontWeights.SemiBold, Margin = new Thickness(0, 0, 0, 10) };
        DockPanel.SetDock(heading, Dock.Top);
        page.Children.Add(heading);
        var bar = new DockPanel { Margin = new Thickness(0, 12, 0, 0) };
        DockPanel.SetDock(buttons, Dock.Right);
        bar.Children.Add(buttons);
        bar.Children.Add(count);
        var foot = new StackPanel();
        foot.Children.Add(problem);
        foot.Children.Add(bar);
        DockPanel.SetDock(foot, Dock.Bottom);
        page.Children.Add(foot);
        var body = new StackPanel();
        body.Children.Add(chooser);
        body.Children.Add(progress);
        scroll = new ScrollViewer { Content = body, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        page.Children.Add(scroll);
        Content = page;
        var timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
        timer.Tick += (_, _) => Refresh();
        timer.Start();
        Closed += (_, _) => timer.Stop();
    }

    // Open this window on exactly this pair's copy of this kind - the accounts settle first.
    protected async void Begin(string from, Func<MigrationAccount, bool> takes)
    {
        openedFor = from;
        var all = await w.Ask(v => WorkerApi.MigrationChoicesAsync(v, new MigrationChoicesRequest { Email = "" }));
        var ready = all?.Accounts.Where(a => a.Ready && takes(a)).ToList() ?? [];
        // An empty from means no account was asked for, so the first ready account is used; with
        // none ready both stay empty and Start stays disabled.
        accounts = new CopyAccounts(ready, from.Length > 0 ? from : ready.FirstOrDefault()?.Email ?? "");
        how = new CopyHowPicker(things, () => (accounts.From, accounts.To));
        // Changing accounts re-explains the choices and reloads them, which in turn re-runs the
        // preview.
        accounts.Changed += async () => { how!.Explain(); await LoadChoices(); };
        how.Changed += () => { HowChanged(); Preview(); };
        chooser.Children.Add(accounts);
        Build();
        await LoadChoices();
        Refresh();
    }

    protected virtual void HowChanged() { }

    private async Task LoadChoices()
    {
        // Before Begin has built the accounts, or with no source chosen, there is nothing to ask
        // for.
        if (accounts == null || accounts.From.Length == 0) return;
        var from = accounts.From;
        var (choices, error) = await w.TryAsk(v => WorkerApi.MigrationChoicesAsync(v, new MigrationChoicesRequest { Email = from }));
        // The answer for a source since left is dropped; the newer one shows.
        if (from != accounts.From) return;
        // On an error the previous choices stay in place and only the message changes.
        if (error != null) { problem.Text = error; return; }
        this.choices = choices;
        problem.Text = choices?.Incomplete ?? "";
        ChoicesLoaded();
        Preview();
    }

    protected async void Preview()
    {
        Buttons();
        // Nothing is previewed without two different accounts, or once a copy is on the page; the
        // count is cleared instead so a stale number is not left beside the buttons, and a count
        // still on its way is outdated by the same counter as below.
        if (accounts == null || accounts.From.Length == 0 || accounts.To.Length == 0 || accounts.From == accounts.To || shown.Length > 0) { count.Text = ""; ++asked; return; }
        var n = ++asked;
        var request = Format.Recast<MigrationPreviewRequest>(Request());
        var (p, _) = await w.TryAsk(v => WorkerApi.MigrationPreviewAsync(v, request));
        // The counter makes only the newest request's answer count: each Preview bumps asked, and
        // an older answer arriving after a newer one was asked finds n behind and is dropped, so
        // the count never shows a pair the user has already left.
        if (n != asked) return;                        // the pair moved on while this was on its way
        count.Text = p == null ? "" : Counted(p);
        Previewed(p);
    }

    // After the count is written - for windows that need the answer beyond it, like the Keep Stars note.
    protected virtual void Previewed(MigrationPreview p) { }

    // The copy that is on this page's progress: the one just started, else the one this page was
    // opened to continue.
    public static MigrationStatus? Under(Status s, string shown, string from, string kind)
        => shown.Length > 0 ? s.Migrations.LastOrDefault(m => m.Id == shown)
                            : s.Migrations.LastOrDefault(m => !Copying.Over(m) && m.Kinds.Contains(kind) && (from.Length == 0 || m.From == from || (m.Both && m.To == from)));
    private MigrationStatus? Run => Under(w.Status, shown, openedFor, kind);

    private void Refresh()
    {
        var run = Run;
        // The first run found is pinned by its id, so later ticks follow that same copy even after
        // it is over and the search by kind and account would no longer pick it.
        if (run != null && shown.Length == 0) shown = run.Id;
        chooser.Visibility = run == null ? Visibility.Visible : Visibility.Collapsed;
        if (run == null) { progress.Content = null; drawn = ""; Buttons(); return; }
        // The run and who is waiting, compared together - the waiting does not travel with the run.
        var mark = JsonSerializer.Serialize(run) + ContactChoosing.Waiting(w.Status, run.Id);
        if (mark == drawn) return;
        drawn = mark;
        progress.Content = new CopyProgress(w, run, true);
        count.Text = "";
        Buttons();
    }

    private void Buttons()
    {
        buttons.Children.Clear();
        var run = Run;
        if (run != null && Copying.Over(run))
        {
            var id = run.Id;
            var done = Ui.Button("Done", async () =>
            {
                // The copy is cleared on the worker before the window closes, so a finished copy
                // is not found again the next time this page opens.
                await w.Ask(v => WorkerApi.ControlMigrationAsync(v, new ControlMigrationRequest { Id = id, Action = "clear" }));
                Close();
            });
            done.IsDefault = true;
            buttons.Children.Add(done);
            return;
        }
        if (run != null)
        {
            var close = Ui.Button("Close", Close);
            close.IsCancel = true;
            buttons.Children.Add(close);
            return;
        }
        var cancel = Ui.Button("Cancel", Close);
        cancel.IsCancel = true;
        buttons.Children.Add(cancel);
        var how = this.how?.How ?? CopyHow.Once;
        // The button's label follows the chosen way of copying, with Once used until the picker
        // exists.
        var go = Ui.Button(how == CopyHow.Sync ? "Start Syncing" : how == CopyHow.Move ? "Move…" : "Start Copying", Start);
        go.IsDefault = true;
        go.IsEnabled = accounts != null && accounts.From.Length > 0 && accounts.To.Length > 0 && accounts.From != accounts.To && Ready();
        buttons.Children.Add(go);
    }

    private async void Start()
    {
        if (accounts == null) return;
        var (from, to) = (accounts.From, accounts.To);
        // A move asks first; only the second answer, Move, lets it go ahead, and any other answer,
        // closing the question included, leaves nothing started.
        if (how?.How == CopyHow.Move
            && Lantario.LantarioDialogs.Question(this, $"Move the {things} from {from} to {to}?", MoveQuestion(from, to), ["Cancel", "Move"]) != 1) return;
        problem.Text = "";
        var request = Request();
        var (s, error) = await w.TryAsk(v => WorkerApi.StartMigrationAsync(v, request));
        if (error != null) { problem.Text = error; return; }
        // The new copy is picked out of the returned status by its pair and by having this kind
        // alone; if none matches, shown stays empty and Refresh falls back to looking for an
        // unfinished copy from the opened account.
        shown = s?.Migrations.LastOrDefault(m => m.From == request.From && m.To == request.To && m.Kinds.Count == 1 && m.Kinds[0] == kind)?.Id ?? "";
        Refresh();
    }

    // A tickbox with its explanation; an empty tip reads as "clear the explanation", so
    // "don't have one" passes nothing rather than an empty string.
    protected static CheckBox Tick(string text, bool on = false, string tip = "")
        => new() { Content = new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap }, IsChecked = on, Margin = new Thickness(0, 2, 0, 2), ToolTip = tip.Length > 0 ? tip : null };

}
