/*
 * Sets the colours of the shared Ui brushes for the current light or dark mode. Apply reads the
 * mode once, then gives most brushes the colour of a matching resource found through the
 * application, or a built-in fallback when none is found. The accent brushes always get the fixed
 * colours given here, and the two tint brushes are derived from colours set earlier in Apply.
 */
using System.Windows;
using System.Windows.Media;

namespace Vellenor;

/// <summary>
/// Light and dark mode. The shared brushes in Ui keep their identity; switching the mode only
/// changes their colors.
/// </summary>
internal static class Theme
{
    /// <summary>
    /// This is false when there is no application or it is not a LantarioApp.
    /// </summary>
    public static bool Dark =>
        (Application.Current as Lantario.LantarioApp)?.Dark == true;

    public static void Apply()
    {
        // Set calls Application.Current, so without an application the method has to stop here.
        if (Application.Current is null) return;
        Ui.DaysInWords();
        // Read once so every brush below follows the same mode.
        var dark = Dark;
        var fill = dark ? DarkAccent : LightAccent;
        var mark = dark ? Color.FromRgb(154, 207, 166) : Color.FromRgb(36, 90, 60);
        var onAccent = dark ? Colors.Black : Colors.White;

        Set(Ui.Primary, "TextFillColorPrimaryBrush",
            dark ? Colors.White : Color.FromArgb(0xE4, 0x00, 0x00, 0x00));
        Set(Ui.Secondary, "TextFillColorSecondaryBrush",
            dark ? Color.FromArgb(0xC5, 0xFF, 0xFF, 0xFF) : Color.FromArgb(0x9E, 0x00, 0x00, 0x00));
        Set(Ui.Critical, "SystemFillColorCriticalBrush",
            dark ? Color.FromRgb(255, 153, 164) : Color.FromRgb(196, 43, 28));
        Set(Ui.Caution, "SystemFillColorCautionBrush",
            dark ? Color.FromRgb(252, 225, 0) : Color.FromRgb(157, 93, 0));
        // Built from the Caution colour just set, at alpha 0x22, so it must stay after that line.
        Ui.CautionTint.Color = Color.FromArgb(0x22, Ui.Caution.Color.R, Ui.Caution.Color.G, Ui.Caution.Color.B);
        Set(Ui.Success, "SystemFillColorSuccessBrush",
            dark ? Color.FromRgb(108, 203, 95) : Color.FromRgb(15, 123, 15));
        Ui.Accent.Color = mark;
        Ui.AccentFill.Color = fill;
        // The fill's own RGB at alpha 0x24: a faint wash of the same accent.
        Ui.AccentTint.Color = Color.FromArgb(0x24, fill.R, fill.G, fill.B);
        Ui.OnAccent.Color = onAccent;

        Set(Ui.Card, "CardBackgroundFillColorDefaultBrush",
            dark ? Color.FromArgb(0x0D, 0xFF, 0xFF, 0xFF) : Color.FromArgb(0xB3, 0xFF, 0xFF, 0xFF));
        Set(Ui.CardStroke, "CardStrokeColorDefaultBrush",
            dark ? Color.FromArgb(0x19, 0x00, 0x00, 0x00) : Color.FromArgb(0x0F, 0x00, 0x00, 0x00));
        Set(Ui.Subtle, "SubtleFillColorSecondaryBrush",
            dark ? Color.FromArgb(0x0F, 0xFF, 0xFF, 0xFF) : Color.FromArgb(0x09, 0x00, 0x00, 0x00));
        Set(Ui.Divider, "DividerStrokeColorDefaultBrush",
            dark ? Color.FromArgb(0x15, 0xFF, 0xFF, 0xFF) : Color.FromArgb(0x0F, 0x00, 0x00, 0x00));
        Set(Ui.Surface, "SolidBackgroundFillColorBaseBrush",
            dark ? Color.FromRgb(32, 32, 32) : Color.FromRgb(243, 243, 243));
    }

    static void Set(System.Windows.Media.SolidColorBrush brush, string key, Color fallback)
    {
        // A resource that exists but is not a SolidColorBrush also falls back.
        brush.Color = Application.Current.TryFindResource(key) is System.Windows.Media.SolidColorBrush system
            ? system.Color : fallback;
    }

    public static readonly Color LightAccent = Color.FromRgb(46, 110, 74);

    public static readonly Color DarkAccent = Color.FromRgb(109, 175, 126);
}
