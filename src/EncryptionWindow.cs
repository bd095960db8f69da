/*
 * Shows one of three views in a single window, chosen from the vault state in the main window's
 * status: setup, unlock, or the account list. Each view builds its controls afresh and puts them
 * in one shared content slot, so only one step shows at a time. Setup and key changes go to the
 * worker through the main window, and a recovery key that comes back is shown once in its own
 * view. Other actions either redraw from the status, show the worker's problem text in place, or
 * close the window.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media;

namespace Vellenor;

/// <summary>
/// Encryption of the accounts' stored mail. Without a vault set up, the window offers setting one up, with a recovery key
/// the worker makes or with a password of the user's own. The window shows a new recovery key to save and keeps nothing of it.
/// If this computer does not have the key, it asks for the recovery key or the password. Once set up, it lists the accounts
/// and lets each be encrypted or left plain.
/// </summary>
class EncryptionWindow : Window {
    /// <summary>
    /// The owning main window supplies the vault and account status and the calls that reach the
    /// worker.
    /// </summary>
    readonly MainWindow w;
    /// <summary>
    /// Every view replaces this slot's content, which is how the window moves from one step to the
    /// next without opening others.
    /// </summary>
    readonly ContentControl body = new();

    public EncryptionWindow(MainWindow w) {
        this.w = w;
        Owner = w;
        Title = "Encryption";
        Width = 560;
        SizeToContent = SizeToContent.Height;
        WindowStartupLocation = WindowStartupLocation.CenterOwner;
        Content = new Border { Padding = new Thickness(20), Child = body };
        Draw();
    }

    /// <summary>
    /// The order matters: an unset vault is checked before a locked one. Setup runs first, then
    /// unlocking, and only then the account list. It runs from the constructor, after cancelling a
    /// key change, and after a setup or change that returns no recovery key.
    /// </summary>
    void Draw() {
        var vault = w.Status.Vault;
        if (!vault.Set) { Choose(changing: false); return; }
        if (vault.Locked) { Unlock(vault.Mode); return; }
        Accounts(vault.Mode);
    }

    /// <summary>
    /// Every paragraph gets wrapping and a 10-unit bottom gap; grey text uses the secondary brush
    /// for side notes.
    /// </summary>
    static TextBlock Text(string text, bool grey = false) {
        var block = new TextBlock {
            Text = text, TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 0, 0, 10)
        };
        if (grey) block.Foreground = Ui.Secondary;
        return block;
    }

    /// The choice between a recovery key and a password, to set up encryption or to make a new key in place of the old one.
    void Choose(bool changing) {
        var panel = new StackPanel();
        panel.Children.Add(Text(changing
            ? "A new key takes the place of the old one. Each account's key is sealed again with it, which takes a moment, "
                + "and the old recovery key or password no longer opens anything."
            : "Encryption keeps each account's messages, contacts, calendars, history and backups unreadable to anyone "
                + "without your key, on an external disk, in a backup or in a sync service. vellenor reads them as "
                + "before, and so does search. You keep one key for every account."));
        var keyChoice = new RadioButton {
            Content = new TextBlock {
                Text = "A recovery key, which vellenor makes for you to save",
                TextWrapping = TextWrapping.Wrap
            },
            IsChecked = true, Margin = new Thickness(0, 0, 0, 4)
        };
        var own = new RadioButton {
            Content = new TextBlock { Text = "A password of my own", TextWrapping = TextWrapping.Wrap },
            Margin = new Thickness(0, 0, 0, 6)
        };
        AutomationProperties.SetName(keyChoice, "A recovery key, which vellenor makes for you to save");
        AutomationProperties.SetName(own, "A password of my own");
        var pw = new PasswordBox();
        var again = new PasswordBox();
        var fields = new StackPanel { Visibility = Visibility.Collapsed, Margin = new Thickness(0, 0, 0, 8) };
        fields.Children.Add(Hinted(pw, "Password, at least ten characters"));
        fields.Children.Add(Hinted(again, "The password again"));
        panel.Children.Add(keyChoice);
        panel.Children.Add(own);
        panel.Children.Add(fields);
        panel.Children.Add(Text("Keep the key safe. Without it, encrypted mail that is no longer at the mail service, "
            + "such as mail vellenor kept after it was deleted there, cannot be recovered.", grey: true));
        var problem = new TextBlock { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap };
        panel.Children.Add(problem);
        var buttons = new StackPanel {
            Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right
        };
        // While changing a key, Cancel goes back to the view the status calls for instead of
        // closing, since the window was opened on the account list.
        var cancel = Ui.Button("Cancel", () => { if (changing) Draw(); else Close(); });
        cancel.IsCancel = true;
        buttons.Children.Add(cancel);
        var make = Ui.Button(changing ? "Make the New Key" : "Set Up Encryption", async () => {
            // Only the password choice sends what was typed; with the recovery-key choice the
            // request carries an empty string.
            string secret = own.IsChecked == true ? pw.Password : "";
            // Both requests go through TryAsk, which gives back the answer and a problem text;
            // changing picks ChangeVault over SetUpVault.
            var (key, problemNow) = changing
                ? await w.TryAsk(v => WorkerApi.ChangeVaultAsync(v, new ChangeVaultRequest { Password = secret }))
                : await w.TryAsk(v => WorkerApi.SetUpVaultAsync(v, new SetUpVaultRequest { Password = secret }));
            // On a problem the panel stays as it is and shows the text, so the user can correct
            // the fields and try again.
            if (problemNow is not null) { problem.Text = problemNow; return; }
            string? recovery = key?.Recovery;
            // A non-empty recovery key in the answer is shown once to be saved. Otherwise, after a
            // 300 ms pause, Draw reads the status again to choose the next view.
            if (recovery is not null && recovery.Length > 0) Recovery(recovery);
            else { await Task.Delay(300); Draw(); }
        });
        make.IsDefault = true;
        // The handlers are attached after keyChoice starts checked, so Typing does not run at
        // first; make starts enabled and the fields collapsed, which matches the key choice.
        own.Checked += (_, _) => Typing();
        keyChoice.Checked += (_, _) => Typing();
        pw.PasswordChanged += (_, _) => Typing();
        again.PasswordChanged += (_, _) => Typing();
        buttons.Children.Add(make);
        panel.Children.Add(buttons);
        body.Content = panel;
        void Typing() {
            fields.Visibility = own.IsChecked == true ? Visibility.Visible : Visibility.Collapsed;
            // && binds before ||, so the button is enabled with the key choice, or with a password
            // of at least ten characters typed the same twice. For example, ten characters twice
            // enables it; nine characters, or a mismatch, does not.
            make.IsEnabled = own.IsChecked != true || pw.Password.Length >= 10 && pw.Password == again.Password;
        }
    }

    /// The recovery key, to save, and the confirmation that lets the window close.
    void Recovery(string key) {
        var panel = new StackPanel();
        panel.Children.Add(Text("This is your recovery key. Save it in a password manager, or print it and keep it somewhere safe. "
            + "vellenor asks for it on a new computer, or to open a backup."));
        panel.Children.Add(new TextBox {
            Text = key, IsReadOnly = true, FontFamily = new FontFamily("Consolas"),
            FontSize = Ui.Font(16), Padding = new Thickness(8),
            Margin = new Thickness(0, 0, 0, 8)
        });
        var row = new StackPanel { Orientation = Orientation.Horizontal };
        // Copying puts the key on the system clipboard as plain text.
        row.Children.Add(Ui.Button("Copy", () => Clipboard.SetText(key)));
        row.Children.Add(Ui.Button("Save as a File…", () => {
            var dialog = new Microsoft.Win32.SaveFileDialog { FileName = "vellenor recovery key.txt" };
            // ShowDialog returns true only when the user confirms a file name. WriteAllText then
            // replaces any file already there with the key and a short note around it.
            if (dialog.ShowDialog(this) == true)
                File.WriteAllText(dialog.FileName,
                    "vellenor recovery key\n\n" + key + "\n\nKeep this safe. It opens your encrypted accounts and backups "
                    + "on any computer.\n");
        }));
        panel.Children.Add(row);
        var saved = new CheckBox {
            Content = "I have saved my recovery key somewhere safe",
            Margin = new Thickness(0, 10, 0, 10)
        };
        panel.Children.Add(saved);
        var done = Ui.Button("Done", Close);
        // Done stays disabled until the box is ticked, and Click re-reads the box, so unticking it
        // disables Done again.
        done.IsEnabled = false;
        done.HorizontalAlignment = HorizontalAlignment.Right;
        saved.Click += (_, _) => done.IsEnabled = saved.IsChecked == true;
        panel.Children.Add(done);
        body.Content = panel;
    }

    /// A box for the recovery key or the password, when this computer does not have the key.
    void Unlock(string mode) {
        var panel = new StackPanel();
        // Only the mode "password" asks for a password; any other mode asks for the recovery key.
        panel.Children.Add(Text(mode == "password"
            ? "Your accounts are encrypted, and this computer does not have the key. Enter your encryption password."
            : "Your accounts are encrypted, and this computer does not have the key. Enter your recovery key."));
        var secret = new PasswordBox();
        var field = Hinted(secret, mode == "password" ? "Password" : "Recovery key");
        field.Margin = new Thickness(0, 0, 0, 8);
        panel.Children.Add(field);
        var problem = new TextBlock { Foreground = Ui.Caution, TextWrapping = TextWrapping.Wrap };
        panel.Children.Add(problem);
        var buttons = new StackPanel {
            Orientation = Orientation.Horizontal, HorizontalAlignment = HorizontalAlignment.Right
        };
        var cancel = Ui.Button("Cancel", Close);
        cancel.IsCancel = true;
        buttons.Children.Add(cancel);
        var unlock = Ui.Button("Unlock", async () => {
            var (status, problemNow) = await w.TryAsk(v => WorkerApi.UnlockVaultAsync(v,
                new UnlockVaultRequest { Secret = secret.Password }));
            // A wrong secret leaves the window open with the worker's text; success closes the
            // window without redrawing.
            if (problemNow is not null) { problem.Text = problemNow; return; }
            Close();
        });
        unlock.IsDefault = true;
        unlock.IsEnabled = false;
        // Unlock is enabled only while the box holds at least one character, so an empty secret is
        // never sent.
        secret.PasswordChanged += (_, _) => unlock.IsEnabled = secret.Password.Length > 0;
        buttons.Children.Add(unlock);
        panel.Children.Add(buttons);
        body.Content = panel;
        // Focus waits for Loaded, because when Draw runs from the constructor the box is not yet
        // in a shown window.
        Loaded += (_, _) => secret.Focus();
    }

    /// A password box with a hint of what to type in, hidden once something is typed.
    static Grid Hinted(PasswordBox box, string words) {
        // The hint lies over the box in the same grid cell; hit testing is off so clicks reach the
        // box beneath.
        var hint = new TextBlock { Text = words, Foreground = Ui.Secondary, IsHitTestVisible = false,
            Margin = new Thickness(11, 0, 8, 0), VerticalAlignment = VerticalAlignment.Center };
        // The hint is not the box's own text, so its words are also given as the accessible name
        // for screen readers.
        AutomationProperties.SetName(box, words);
        box.PasswordChanged += (_, _) => hint.Visibility = box.Password.Length > 0 ? Visibility.Collapsed : Visibility.Visible;
        var grid = new Grid { Margin = new Thickness(0, 2, 0, 2) };
        grid.Children.Add(box);
        // The hint is added after the box, so it is drawn on top of it.
        grid.Children.Add(hint);
        return grid;
    }

    /// The accounts, each to be encrypted or left plain, with the state of its sealing, and the way to a new key or password.
    void Accounts(string mode) {
        var panel = new StackPanel();
        panel.Children.Add(Text(mode == "password"
            ? "Encryption is set up, with your password."
            : "Encryption is set up, with your recovery key."));
        panel.Children.Add(Text("An encrypted account keeps its messages, contacts, calendars, settings, history and backups "
            + "encrypted. Switching it off decrypts its folder; switching it on again encrypts it, in the background.",
            grey: true));
        // Accounts with an empty Dir are left out of the list.
        foreach (var account in w.Status.Accounts.Where(a => a.Dir != "")) {
            var box = new CheckBox {
                Content = account.Email, IsChecked = account.Encrypted,
                Margin = new Thickness(0, 2, 0, 2)
            };
            // The request carries the box's state after the click; the box goes back if the
            // request fails, so it shows the account as it is.
            box.Click += async (_, _) =>
            {
                var on = box.IsChecked == true;
                if (await w.Ask(v => WorkerApi.SetEncryptedAsync(v, new SetEncryptedRequest { Email = account.Email, On = on })) == null)
                    box.IsChecked = !on;
            };
            panel.Children.Add(box);
            // The sealing note appears under an account only when it has text.
            if (account.Sealing.Length > 0) panel.Children.Add(Text(account.Sealing, grey: true));
        }
        var buttons = new DockPanel { Margin = new Thickness(0, 10, 0, 0) };
        // Changing the key or password reuses the setup choice in changing mode, which then offers
        // Cancel back to this list.
        var change = Ui.Button(mode == "password" ? "Change the Password…" : "Make a New Recovery Key…", () => Choose(changing: true));
        // Change docks left; Done, the last child, fills the rest of the row and sits at its right
        // edge.
        DockPanel.SetDock(change, Dock.Left);
        buttons.Children.Add(change);
        var done = Ui.Button("Done", Close);
        done.HorizontalAlignment = HorizontalAlignment.Right;
        buttons.Children.Add(done);
        panel.Children.Add(buttons);
        body.Content = panel;
    }
}
