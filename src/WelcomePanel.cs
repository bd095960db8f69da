/*
 * Builds two pieces of WPF interface: the first-run welcome screen and a card that shows download
 * progress. WelcomePanel stacks the application icon (or a mail glyph when the icon cannot be
 * read), a heading, three step cards and the sign-in buttons into a centred column inside a scroll
 * viewer. Each button calls MainWindow.SignIn with a service kind and a preset key.
 * DownloadProgress draws a percentage, counts, a bar and an optional rate line. Through one static
 * dictionary keyed by total, each new card animates its bar from the value the previous card with
 * that total recorded.
 */
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Vellenor;

/// <summary>The first window: filled in before any account exists.</summary>
internal class WelcomePanel : ScrollViewer
{
    /// <summary>
    /// The google and microsoft flags decide which large sign-in buttons and which Microsoft hint
    /// appear. Each Preset becomes one button; an empty list leaves only the catch-all IMAP button.
    /// </summary>
    public WelcomePanel(MainWindow w, bool google, bool microsoft, List<Preset> presets)
    {
        // Auto shows the scroll bar only when the column is taller than the window, so short
        // windows can still reach every button.
        VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
        // MaxWidth keeps the column from stretching on wide windows. The centring applies both
        // ways when the content is smaller than the viewport.
        StackPanel panel = new()
        {
            Margin = new Thickness(32),
            MaxWidth = 680,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            VerticalAlignment = System.Windows.VerticalAlignment.Center,
        };

        ImageSource? image = AppIcon();
        // AppIcon returns null when there is no process path, no icon, or one of the caught
        // errors, and the accent mail glyph takes the icon's place in that case.
        FrameworkElement logo = image is null
            ? Ui.Icon(Glyph.Mail, 72, Ui.Accent)
            : new System.Windows.Controls.Image { Source = image, Width = 96, Height = 96 };
        logo.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
        panel.Children.Add(logo);
        panel.Children.Add(new TextBlock
        {
            Text = "Welcome to vellenor",
            FontSize = Ui.Font(30),
            FontWeight = FontWeights.SemiBold,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            Margin = new Thickness(0, 12, 0, 4),
        });
        panel.Children.Add(new TextBlock
        {
            Text = "Your mail, contacts and calendars, kept on this computer and always up to date.",
            FontSize = Ui.Font(16),
            Foreground = Ui.Secondary,
            TextAlignment = TextAlignment.Center,
            TextWrapping = TextWrapping.Wrap,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
        });

        // UniformGrid gives the three step cards equal widths in one row, whatever their text
        // lengths.
        UniformGrid steps = new()
        {
            Columns = 3,
            Margin = new Thickness(0, 20, 0, 20),
        };
        steps.Children.Add(Step(1, "Sign in",
            "Google's and Microsoft's pages open in your browser. Other services ask for an app password."));
        steps.Children.Add(Step(2, "Choose a place", "vellenor works out how much space the mailbox needs. Keep it on this computer or on an external disk."));
        steps.Children.Add(Step(3, "Stay up to date", "Mail, contacts and calendars download, and new mail arrives within seconds."));
        panel.Children.Add(steps);

        StackPanel buttons = new()
        {
            Orientation = System.Windows.Controls.Orientation.Horizontal,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
        };
        if (google)
        {
            System.Windows.Controls.Button signIn = Big("Sign In with Google…", () => w.SignIn("", "google", ""));
            // TryFindResource returns null rather than throwing when the style is missing, so the
            // button keeps its plain look in that case.
            if (System.Windows.Application.Current.TryFindResource("AccentButtonStyle") is Style accent)
            {
                signIn.Style = accent;
                signIn.Padding = new Thickness(20, 8, 20, 8);
                signIn.MinWidth = 200;
                signIn.Margin = new Thickness(6);
            }
            // Pressing Enter triggers Google sign-in, but only when that button exists. The
            // Microsoft button is never the default.
            signIn.IsDefault = true;
            buttons.Children.Add(signIn);
        }
        if (microsoft)
        {
            buttons.Children.Add(Big("Sign In with Microsoft…", () => w.SignIn("", "microsoft", "")));
        }
        panel.Children.Add(buttons);

        panel.Children.Add(new TextBlock
        {
            Text = "Or another mail service",
            Foreground = Ui.Secondary,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
            Margin = new Thickness(0, 16, 0, 6),
        });

        UniformGrid providers = new() { Columns = 3, MaxWidth = 540 };
        foreach (Preset p in presets)
        {
            // The key is read into a local now, so each lambda carries its own preset's key
            // string.
            string key = p.Key;
            providers.Children.Add(Ui.Button($"{p.Name}…",
                () => w.SignIn("", "imap", key)));
        }
        // The catch-all button passes "other" as the key, after every preset button, so it always
        // comes last in the grid.
        providers.Children.Add(Ui.Button("Any Mail Server (IMAP)…",
            () => w.SignIn("", "imap", "other")));
        panel.Children.Add(providers);

        // The hint appears only next to a Microsoft button, explaining which account types that
        // button covers.
        if (microsoft)
        {
            panel.Children.Add(new TextBlock
            {
                Text = "Use Microsoft for a Microsoft 365 work or school account, or an Outlook.com, Hotmail or Live account.",
                Foreground = Ui.Secondary,
                FontSize = Ui.CaptionSize,
                TextWrapping = TextWrapping.Wrap,
                TextAlignment = TextAlignment.Center,
                MaxWidth = 440,
                Margin = new Thickness(0, 12, 0, 0),
            });
        }

        // Sets the scroll viewer's content to the column; the scroll viewer itself has no other
        // child.
        base.Content = panel;
        // Fades the column in over 250 ms unless Motion.Reduced is set; otherwise it appears at
        // once.
        if (!Motion.Reduced)
        {
            panel.BeginAnimation(OpacityProperty,
                new DoubleAnimation(0.0, 1.0, TimeSpan.FromMilliseconds(250)));
        }
    }

    /// <summary>The icon of the running executable, or null when it can't be read.</summary>
    private static ImageSource? AppIcon()
    {
        try
        {
            // ProcessPath can be null, for example when the process path cannot be found, and that
            // is treated as having no icon.
            string? path = Environment.ProcessPath;
            if (path is null) return null;
            using Icon? icon = Icon.ExtractIcon(path, 0, 256);
            if (icon is null) return null;
            BitmapSource source = Imaging.CreateBitmapSourceFromHIcon(icon.Handle,
                Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            // Freezing makes the bitmap read-only, so WPF can share it without change tracking and
            // other threads may read it.
            source.Freeze();
            return source;
        }
        catch (Exception e) when (e is System.IO.IOException or ArgumentException or Win32Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Shared sizing for the large sign-in buttons: wider padding, a 200-unit minimum width and a
    /// 6-unit margin on top of Ui.Button's own setup.
    /// </summary>
    private static System.Windows.Controls.Button Big(string text, Action click)
    {
        System.Windows.Controls.Button button = Ui.Button(text, click);
        button.Padding = new Thickness(20, 8, 20, 8);
        button.MinWidth = 200;
        button.Margin = new Thickness(6);
        return button;
    }

    /// <summary>
    /// One step: the number on an accent disc, a title, and a short explanation.
    /// </summary>
    private static UIElement Step(int n, string title, string words)
    {
        StackPanel stack = new();
        // The disc's size comes from Ui.Font(26), and its corner radius from Ui.Font(13), half
        // that figure, so the square rounds into a circle when both scale alike.
        double disc = Ui.Font(26);
        stack.Children.Add(new Border
        {
            Width = disc,
            Height = disc,
            CornerRadius = new CornerRadius(Ui.Font(13)),
            Background = Ui.AccentFill,
            HorizontalAlignment = System.Windows.HorizontalAlignment.Left,
            Child = new TextBlock
            {
                Text = n.ToString(),
                Foreground = Ui.OnAccent,
                FontWeight = FontWeights.SemiBold,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                VerticalAlignment = System.Windows.VerticalAlignment.Center,
            },
        });
        stack.Children.Add(new TextBlock
        {
            Text = title,
            FontWeight = FontWeights.SemiBold,
            Margin = new Thickness(0, 8, 0, 2),
        });
        stack.Children.Add(new TextBlock
        {
            Text = words,
            Foreground = Ui.Secondary,
            TextWrapping = TextWrapping.Wrap,
        });
        Border card = new()
        {
            Child = stack,
            Background = Ui.Card,
            BorderBrush = Ui.CardStroke,
            BorderThickness = new Thickness(1),
            CornerRadius = new CornerRadius(Ui.CardRadius),
            Padding = new Thickness(14),
            Margin = new Thickness(6),
        };
        // Gives the whole card one accessible name, e.g. "Step 2: Choose a place. …", so a screen
        // reader announces the step as one unit.
        AutomationProperties.SetName(card, $"Step {n}: {title}. {words}");
        return card;
    }
}

/// <summary>
/// A download's progress: the percentage, how many items of how many, and the rate
/// with the time left when it is known.
/// </summary>
internal class DownloadProgress : Border
{
    /// <summary>
    /// Last value of done recorded per total. It is static, so every DownloadProgress in the
    /// process shares it. It is what lets a freshly built card animate onward from the previous
    /// one.
    /// </summary>
    private static readonly Dictionary<long, long> last = new();

    public DownloadProgress(long done, long total, double perMinute, string noun = "messages")
    {
        // A zero or negative total gives 0 instead of dividing by zero. For example, 250 of 1000
        // gives 0.25, which "P0" formats as "25%" in en-US.
        double fraction = total > 0 ? (double)done / total : 0;
        StackPanel stack = new();

        StackPanel head = new() { Orientation = System.Windows.Controls.Orientation.Horizontal };
        head.Children.Add(new TextBlock
        {
            Text = fraction.ToString("P0"),
            FontSize = Ui.Font(28),
            FontWeight = FontWeights.SemiBold,
            VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
        });
        head.Children.Add(new TextBlock
        {
            Text = $"{done:N0} of {total:N0} {noun}",
            Foreground = Ui.Secondary,
            Margin = new Thickness(10, 0, 0, 6),
            VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
        });
        stack.Children.Add(head);

        // Math.Max keeps the maximum at least 1, so a total of 0 still gives the bar a positive
        // range.
        ProgressBar bar = new()
        {
            Maximum = Math.Max(total, 1),
            Height = 6,
            Margin = new Thickness(0, 6, 0, 4),
        };
        AutomationProperties.SetName(bar, $"Downloaded {done:N0} of {total:N0} {noun}");
        // Each new reading is animated from the last one toward this one,
        // instead of snapping when the interface refreshes.
        if (Motion.Reduced) bar.Value = done;
        else
        {
            // For example, with total 1000, a first card with done 200 finds no entry and animates
            // 0→200. A refresh at 350 then animates 200→350. If the total changes to 1200, that
            // key has no entry yet, so the bar starts again from 0.
            bar.BeginAnimation(ProgressBar.ValueProperty,
                new DoubleAnimation(Last(total), done, TimeSpan.FromMilliseconds(300))
                    { EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut } });
        }
        // Written after Last(total) is read. Writing first would make the animation run from done
        // to done and not move.
        last[total] = done;
        bar.Foreground = Ui.AccentFill;
        stack.Children.Add(bar);

        // The rate line appears only for a positive rate, which also keeps the division below off
        // zero.
        if (perMinute > 0)
        {
            // Math.Max keeps remaining work at zero or more when done exceeds total. For example,
            // done 400 of 1000 at 120 a minute gives 600/120 = 5, shown as "120 a minute. About 5
            // minutes left."
            stack.Children.Add(new TextBlock
            {
                Text = $"{Math.Round(perMinute):N0} a minute. {Left((Math.Max(total - done, 0))/perMinute)}",
                Foreground = Ui.Secondary,
                FontSize = Ui.Font(11),
            });
        }

        Child = stack;
        Background = Ui.AccentTint;
        CornerRadius = new CornerRadius(10);
        Padding = new Thickness(16);
        MaxWidth = 460;
        HorizontalAlignment = System.Windows.HorizontalAlignment.Left;
        Margin = new Thickness(0, 8, 0, 6);
    }

    /// <summary>
    /// Returns 0 for a total never seen before, so the first card for any total animates up from
    /// empty.
    /// </summary>
    private static double Last(long total) => last.TryGetValue(total, out long v) ? v : 0;

    /// <summary>The time remaining, as a sentence.</summary>
    public static string Left(double minutes)
    {
        // Under 1 minute is a fixed phrase, under 90 is given in minutes, under 2880 (48 hours) in
        // hours, and anything longer in days. Math.Round rounds halves to even, so 150 minutes is
        // 2.5 hours and prints "About 2 hours left"; 3000 minutes is about 2.08 days and prints
        // "About 2 days left".
        return minutes < 1 ? "Less than a minute left."
            : minutes < 90 ? $"About {Math.Round(minutes):N0} minutes left."
            : minutes < 2880 ? $"About {Math.Round(minutes / 60):N0} hours left."
            : $"About {Math.Round(minutes / 1440):N0} days left.";
    }
}
