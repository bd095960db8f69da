/*
 * Shows the settings window: reads the main window's current worker status and the local
 * Appearance settings into the controls, then wires each control. Worker-held settings (speed,
 * undo send, notifications, financial year start, archive folder) are sent through w.Ask. Display
 * settings are saved to Appearance and applied through w.AppearanceChanged. The showing flag stays
 * raised while controls are filled from code, so the selection events that this filling fires send
 * nothing. Changed passes later worker status to the images tab, and Show opens the window at a
 * named tab.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Lantario;

namespace Vellenor;

public partial class SettingsWindow : Window
{
    /// <summary>
    /// Owning main window, which supplies Status, App, Ask and folder picking.
    /// </summary>
    readonly MainWindow w;
    /// <summary>
    /// True while controls are set from code; every change handler returns early while it is set.
    /// </summary>
    bool showing;
    /// <summary>
    /// Kept so Changed can forward later status to the images tab.
    /// </summary>
    readonly ImagesPanel images;

    public SettingsWindow(MainWindow w)
    {
        this.w = w;
        Owner = w;
        InitializeComponent();
        var status = w.Status;
        var app = w.App;
        showing = true;

        OpenAtLogin.IsChecked = app.OpensAtLogin;
        OpenAtLogin.Click += (_, _) =>
        {
            var error = app.SetOpensAtLogin(OpenAtLogin.IsChecked == true);
            if (error.Length > 0)
            {
                MessageBox.Show(this, "Could not change whether vellenor opens when you sign in. " + error, "Settings");
            }
        };
        // An empty speed from the worker selects the "fastest" item. Choose also falls back to the
        // first item when no tag matches.
        Choose(Speed, status.Speed.Length > 0 ? status.Speed : "fastest");
        Speed.SelectionChanged += (_, _) =>
        {
            if (showing || ChosenTag(Speed) is not { } speed)
            {
                return;
            }
            w.Ask(v => WorkerApi.SetSpeedAsync(v, new SetSpeedRequest { Speed = speed }));
        };
        Choose(UndoSend, status.UndoSend.ToString(CultureInfo.InvariantCulture));
        UndoSend.SelectionChanged += (_, _) =>
        {
            // The tag is parsed as whole seconds; a tag that does not parse sends nothing.
            if (showing || !long.TryParse(ChosenTag(UndoSend), out var seconds))
            {
                return;
            }
            w.Ask(v => WorkerApi.SetUndoSendAsync(v, new SetUndoSendRequest { Seconds = seconds }));
        };
        Choose(AfterArchive, Appearance.AfterArchive);
        AfterArchive.SelectionChanged += (_, _) =>
        {
            if (showing || ChosenTag(AfterArchive) is not { } choice)
            {
                return;
            }
            // Kept locally in Appearance, not sent to the worker.
            Appearance.AfterArchive = choice;
            Appearance.Save();
        };
        ShowFinancialStart(status.FinancialStart);
        void financialChanged(object? sender, SelectionChangedEventArgs e)
        {
            if (showing || FinancialMonth.SelectedItem is not ComboBoxItem { Tag: int m } || FinancialDay.SelectedItem is not ComboBoxItem { Tag: int dayOfMonth })
            {
                return;
            }
            // Uses 2001, a non-leap year, so February has 28 days. For example, if day 31 is still
            // selected when the month becomes 2, the day sent is 28.
            var day = Math.Min(dayOfMonth, DateTime.DaysInMonth(2001, m));
            // The result is not awaited here. Apply redraws both boxes from the worker's answer,
            // which rebuilds the day list for the new month. A null answer leaves the boxes as
            // they are.
            _ = Apply(w.Ask(v => WorkerApi.SetFinancialStartAsync(v, new SetFinancialStartRequest { Month = m, Day = day })));

            async Task Apply(Task<Status?> asked)
            {
                if (await asked is { } s)
                {
                    ShowFinancialStart(s.FinancialStart);
                }
            }
        }
        FinancialDay.SelectionChanged += financialChanged;
        FinancialMonth.SelectionChanged += financialChanged;
        ShowArchive(status.Archive);
        ArchiveButton.Click += async (_, _) =>
        {
            // Nothing is sent if no folder is chosen. The text changes only when the worker
            // answers.
            if (w.ChooseFolder("Choose the default folder for new accounts") is { } folder &&
                await w.Ask(v => WorkerApi.SetArchiveAsync(v, new SetArchiveRequest { Path = folder })) is { } s)
            {
                ShowArchive(s.Archive);
            }
        };
        ShowDefaultMail();
        // Checks again on each activation, because the choice can change in system settings while
        // this window is in the background.
        Activated += (_, _) => ShowDefaultMail();
        DefaultMailButton.Click += (_, _) =>
            Lantario.LantarioOpen.Uri(Environment.OSVersion.Version.Build >= 22000
                ? "ms-settings:defaultapps?registeredAppUser=vellenor"
                : "ms-settings:defaultapps");
        VersionText.Text = status.Version.Length > 0 ? "Version " + status.Version : "";
        UpdateButton.Click += (_, _) => app.CheckUpdate(text => UpdateText.Text = text);
        Choose(Density, Appearance.Compact ? "compact" : "comfortable");
        Density.SelectionChanged += (_, _) =>
        {
            if (showing)
            {
                return;
            }
            // Any tag other than "compact" stores comfortable.
            Appearance.Compact = ChosenTag(Density) == "compact";
            Appearance.Save();
            w.AppearanceChanged();
        };
        Choose(TextSize, Appearance.TextSize.ToString(CultureInfo.InvariantCulture));
        TextSize.SelectionChanged += (_, _) =>
        {
            if (showing || !double.TryParse(ChosenTag(TextSize), NumberStyles.Float, CultureInfo.InvariantCulture, out var size))
            {
                return;
            }
            Appearance.TextSize = size;
            Appearance.Save();
            w.AppearanceChanged();
        };
        DarkMessages.IsChecked = Appearance.Dark;
        DarkMessages.Click += (_, _) =>
        {
            Appearance.Dark = DarkMessages.IsChecked == true;
            Appearance.Save();
            w.AppearanceChanged();
        };
        // An empty notify value from the worker counts as "all".
        var notify = status.Notify.Length > 0 ? status.Notify : "all";
        foreach (var radio in new[] { NotifyAll, NotifyContacts, NotifyNone })
        {
            radio.IsChecked = (string?)radio.Tag == notify;
            // Each handler captures its own radio. Checking it in the loop above fires Checked
            // while showing is set, so nothing is sent.
            radio.Checked += (_, _) =>
            {
                if (showing)
                {
                    return;
                }
                var chosen = (string?)radio.Tag;
                w.Ask(v => WorkerApi.SetNotifyAsync(v, new SetNotifyRequest { Notify = chosen }));
            };
        }
        images = new ImagesPanel(w) { Margin = new Thickness(16) };
        ImagesTab.Content = new ScrollViewer { Content = images, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        // Encryption, subscriptions and rules open as dialogs that block this window; programs
        // opens without blocking.
        EncryptionButton.Click += (_, _) => new EncryptionWindow(w) { Owner = this }.ShowDialog();
        ProgramsButton.Click += (_, _) => new ProgramsWindow(w) { Owner = this }.Show();
        SubscriptionsButton.Click += (_, _) => new SubscriptionsWindow(w) { Owner = this }.ShowDialog();
        RulesButton.Click += (_, _) => new RulesWindow(w, null) { Owner = this }.ShowDialog();
        AddinsTab.Content = new ScrollViewer { Content = new AddinsPanel(w) { Margin = new Thickness(16) }, VerticalScrollBarVisibility = ScrollBarVisibility.Auto };
        // From here on, changes made by the user are acted on.
        showing = false;
    }

    /// <summary>Fill the image tab when the worker answers.</summary>
    public void Changed(Status s) => images.Changed(s);

    /// <summary>Open straight at a tab by its header.</summary>
    public void Show(string tab)
    {
        // Matches the header text exactly; an unknown name leaves the current tab selected.
        if (Tabs.Items.OfType<TabItem>().FirstOrDefault(t => (string)t.Header == tab) is { } item)
        {
            Tabs.SelectedItem = item;
        }
    }

    /// <summary>
    /// Null when nothing is selected or the tag is not a string, such as the int tags in the
    /// financial boxes.
    /// </summary>
    static string? ChosenTag(ComboBox box) =>
        (box.SelectedItem as ComboBoxItem)?.Tag as string;

    /// <summary>Select the item that carries a tag.</summary>
    static void Choose(ComboBox box, string tag) =>
        box.SelectedItem = box.Items.OfType<ComboBoxItem>().FirstOrDefault(i => (string?)i.Tag == tag) ?? box.Items[0];

    void ShowArchive(string folder) =>
        ArchiveText.Text = folder.Length > 0 ? folder : "Your Documents folder, until you choose another.";

    void ShowDefaultMail()
    {
        var isDefault = false;
        try
        {
            // Reads the per-user choice for mailto links. Only a ProgId starting with the vellenor
            // prefix, ignoring case, counts as default. A missing key or value leaves it false.
            using var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\mailto\UserChoice");
            var progid = key?.GetValue("ProgId") as string;
            isDefault = progid != null && progid.StartsWith("com.gallerix.vellenor", StringComparison.OrdinalIgnoreCase);
        }
        catch (Exception) { /* unreadable, so offer to let the system decide */ }
        DefaultMailText.Text = isDefault ? "vellenor opens mail links." : "Mail links open in another app.";
        DefaultMailButton.Visibility = isDefault ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>Fill both boxes from the worker's month and day.</summary>
    void ShowFinancialStart(MonthDay start)
    {
        // Restores the earlier value at the end, so a call from the constructor keeps showing
        // raised. Clearing and refilling the boxes fires financialChanged, which returns early
        // while showing is set.
        var was = showing;
        showing = true;
        // Out-of-range values are clamped. For example, month 0 becomes 1, and day 30 in month 2
        // becomes 28.
        var m = (int)Math.Clamp(start.Month, 1, 12);
        var d = (int)Math.Clamp(start.Day, 1, DateTime.DaysInMonth(2001, m));
        FinancialMonth.Items.Clear();
        for (var i = 1; i <= 12; i++)
        {
            FinancialMonth.Items.Add(new ComboBoxItem
            {
                Content = CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(i),
                Tag = i,
            });
        }
        FinancialDay.Items.Clear();
        // Only the days of the chosen month are listed, with February fixed at 28.
        for (var i = 1; i <= DateTime.DaysInMonth(2001, m); i++)
        {
            FinancialDay.Items.Add(new ComboBoxItem { Content = i.ToString(CultureInfo.CurrentCulture), Tag = i });
        }
        // Items start at 1, so each index is the value minus one.
        FinancialMonth.SelectedIndex = m - 1;
        FinancialDay.SelectedIndex = d - 1;
        showing = was;
    }
}
