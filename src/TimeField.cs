/*
 * Combo box listing each quarter hour of a day, whose typed text is read back as a time of day or
 * null.
 */
using System;
using System.Globalization;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows;

namespace Vellenor;

/// <summary>Editable 15-minute-step time picker.</summary>
class TimeField : ComboBox
{
    public TimeField(TimeSpan time, string name)
    {
        IsEditable = true;
        Width = Ui.Font(110);
        Margin = new Thickness(0, 2, 0, 2);
        AutomationProperties.SetName(this, name);
        // 24 * 60 / 15 gives 96 entries, one per quarter hour.
        for (var minutes = 0; minutes < 24 * 60; minutes += 15)
        {
            Items.Add(Format.Time(DateTime.Today.AddMinutes(minutes)));
        }
        Time = time;
    }

    public TimeSpan? Time
    {
        get
        {
            var text = Text.Trim();
            // Culture-specific clock text is tried first, then an invariant span such as 13:45,
            // accepted only from zero up to under one day; anything else yields null.
            return DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out var clock)
                ? clock.TimeOfDay
                : TimeSpan.TryParse(text, CultureInfo.InvariantCulture, out var span) && span >= TimeSpan.Zero && span < TimeSpan.FromDays(1)
                ? span
                : null;
        }
        // Null empties the text.
        set => Text = value is { } span ? Format.Time(DateTime.Today + span) : "";
    }
}
