using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Windows.UI.ViewManagement;
using Microsoft.Win32;

namespace Vellenor;

/// <summary>
/// These keys are only read once by Start. A key the theme does not define is never scaled.
/// </summary>
internal static class TextScale
{
    // WinUI's Fluent styles read these keys for their own usual sizes.
    static readonly string[] fluentKeys =
    {
        "ControlContentThemeFontSize", "ContentControlFontSize", "BodyTextBlockFontSize",
        "CaptionTextBlockFontSize", "SubtitleTextBlockFontSize", "TitleTextBlockFontSize",
        "TitleLargeTextBlockFontSize", "DisplayTextBlockFontSize", "GroupBoxHeaderFontSize",
        "TreeViewItemFontSize", "DefaultDataGridFontSize"
    };

    static readonly Dictionary<string, double> usual = new();
    /// <summary>
    /// Each size becomes its own resource key, for example 14 becomes "Size14", and is rebuilt on
    /// every Apply.
    /// </summary>
    static readonly double[] own = { 11, 12, 13, 14, 15, 18, 22 };
    static UISettings settings;
    static bool started;

    /// <summary>How much the user multiplies text by - 1.0 is NORMAL.</summary>
    public static double Factor { get; private set; } = 1.0;

    /// <summary>Raised after the system text size changed and the sizes were set again.</summary>
    public static event Action Changed;

    static TextScale()
    {
        try
        {
            settings = new UISettings();
            // A system factor below 1.0 is raised to 1.0, and one above 2.25 is capped at 2.25.
            Factor = Math.Clamp(settings.TextScaleFactor, 1.0, 2.25);
        }
        catch (Exception)
        {
            // No UI settings service available; the factor stays 1.
        }
    }

    /// <summary>
    /// Collects the size that each visual element uses normally, because that is what the size will be
    /// based on, and sets the scaled sizes. Call after the theme is applied.
    /// </summary>
    public static void Start()
    {
        var app = Application.Current;
        // The guard keeps the system and window handlers from being registered a second time.
        if (started || app is null) return;
        started = true;
        foreach (var key in fluentKeys)
            if (app.TryFindResource(key) is double size)
                usual[key] = size;
        // This gives new windows a size to reference even when the theme defines none.
        if (!usual.ContainsKey("ControlContentThemeFontSize"))
            usual["ControlContentThemeFontSize"] = 14;

        if (settings is not null)
            settings.TextScaleFactorChanged += (s, _) =>
                app.Dispatcher.BeginInvoke(() =>
                {
                    // The property is read on this thread, where it belongs.
                    var factor = Math.Clamp(s.TextScaleFactor, 1.0, 2.25);
                    // An unchanged factor does not rewrite resources or raise Changed.
                    if (factor == Factor) return;
                    Factor = factor;
                    Apply();
                    Changed?.Invoke();
                });

        Apply();

        // One handler for all windows, current and later: a window without a font size of its own
        // takes the size from the resource once it is loaded.
        EventManager.RegisterClassHandler(typeof(Window), FrameworkElement.LoadedEvent,
            (RoutedEventHandler)((sender, _) =>
            {
                // A window with a locally set font size keeps it.
                if (sender is Window window &&
                    window.ReadLocalValue(Control.FontSizeProperty) == DependencyProperty.UnsetValue)
                    window.SetResourceReference(Control.FontSizeProperty, "ControlContentThemeFontSize");
            }));
    }

    static void Apply()
    {
        var resources = Application.Current.Resources;
        // The sizes come from the unscaled originals, so repeated changes don't compound: 14 at
        // factor 1.5 gives 21, and back at 1.0 gives 14 again.
        foreach (var (key, size) in usual)
            resources[key] = size * Factor;
        foreach (var size in own)
            resources["Size" + size] = Ui.Font(size);
        resources["TwoLines"] = Ui.Font(38);
    }
}
