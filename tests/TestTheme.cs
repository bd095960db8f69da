namespace Vellenor;

/// The tests' stand-in for the WPF theme (src/Theme.cs), which Appearance asks whether the system is dark.
internal static class Theme
{
    public static bool Dark => true;
}
