using System.Windows;

namespace Vellenor;

/// <summary>
/// changes that animate have to have a reduced-motion rule. windows' own client-area-animation
/// switch reaches us through SystemParameters; when it's off, durations collapse to 1 ms rather than
/// zero, so animation-completed events still fire on their normal schedule.
/// </summary>
internal static class Motion
{
    /// <summary>
    /// This is read on every access, so a system change applies to the next animation.
    /// </summary>
    public static bool Reduced => !SystemParameters.ClientAreaAnimation;

    /// <summary>
    /// Of(300) gives 300 ms normally and 1 ms when Reduced.
    /// </summary>
    public static Duration Of(double milliseconds) =>
        new(System.TimeSpan.FromMilliseconds(Reduced ? 1 : milliseconds));
}
