using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace Vellenor;

/// <summary>
/// Row animations for delete and un-delete, applied from outside on the item
/// container, a regular, full-size framework element we can animate freely.
/// </summary>
internal static class RowMotion
{
  /// <summary>Fades and slides rows out, then collapses their heights. Reduced
  /// motion: no slide, just the quick fade + collapse.</summary>
  public static void SlideAway(IEnumerable<ListBoxItem> rows, double toward, Action done)
  {
    // The sequence is walked once, so a lazy source is enumerated only here; the count below
    // depends on this snapshot.
    List<ListBoxItem> list = rows.ToList();
    if (list.Count == 0)
    {
      // With no rows no animation would ever complete, so the caller is told at once.
      done();
      return;
    }

    bool reduced = Motion.Reduced;
    TimeSpan slide = TimeSpan.FromMilliseconds(reduced ? 120 : 200);
    TimeSpan close = TimeSpan.FromMilliseconds(reduced ? 1 : 150);
    CubicEase ease = new() { EasingMode = EasingMode.EaseOut };

    // Counts collapses still pending; each row's collapse decrements it once.
    int left = list.Count;
    EventHandler? collapsed = null;
    foreach (ListBoxItem row in list)
    {
      // An existing translate is reused so a row dragged partway slides on from where it sits.
      TranslateTransform move = row.RenderTransform as TranslateTransform
                                ?? new TranslateTransform();
      row.RenderTransform = move;
      // Rows on their way out take no clicks or drags.
      row.IsHitTestVisible = false;

      DoubleAnimation fade = new(0, slide)
      {
        EasingFunction = ease
      };

      if (!reduced)
        move.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation
        {
          To = toward * Math.Max(row.ActualWidth, 200),
          Duration = slide,
          EasingFunction = ease
        });

      fade.Completed += (_, _) =>
      {
        DoubleAnimation collapse = new()
        {
          From = row.ActualHeight,
          To = 0,
          Duration = close,
          EasingFunction = new CubicEase { EasingMode = EasingMode.EaseIn }
        };
        // One shared handler counts down across all rows, so done fires once, after the last
        // collapse finishes, not per row.
        collapsed ??= (_, _) =>
        {
          if (--left == 0) done();
        };
        collapse.Completed += collapsed;
        row.BeginAnimation(FrameworkElement.HeightProperty, collapse);
      };
      row.BeginAnimation(UIElement.OpacityProperty, fade);
    }
  }

  /// <summary>Settles a row back to the start pose (used when an un-delete is undone):
  /// stop the timelines first, so the direct value sets stick.</summary>
  public static void Reset(ListBoxItem row)
  {
    // A running or held animation would override the local values set below.
    row.BeginAnimation(UIElement.OpacityProperty, null);
    row.BeginAnimation(FrameworkElement.HeightProperty, null);
    row.Opacity = 1;
    row.ClearValue(FrameworkElement.HeightProperty);
    row.IsHitTestVisible = true;
    if (row.RenderTransform is TranslateTransform move)
    {
      move.BeginAnimation(TranslateTransform.XProperty, null);
      move.X = 0;
    }
  }

  /// <summary>Back to rest from a drag, with a little overshoot.</summary>
  public static void Back(ListBoxItem row)
  {
    if (row.RenderTransform is not TranslateTransform move)
      return;
    move.BeginAnimation(TranslateTransform.XProperty, new DoubleAnimation
    {
      To = 0,
      Duration = Motion.Of(180),
      EasingFunction = new BackEase { Amplitude = 0.3, EasingMode = EasingMode.EaseOut }
    });
  }
}
