namespace Lantario;

/// <summary>What a program tells the shell about itself.</summary>
public sealed class LantarioAppOptions
{
    /// <summary>The program's identity: the single-copy mutex and pipe, the notifications' app id.</summary>
    public string Id { get; init; } = "";
    public string Name { get; init; } = "";
    /// <summary>The worker's executable, relative to the program's folder unless rooted.</summary>
    public string Worker { get; init; } = "";
    public IReadOnlyList<string> Arguments { get; init; } = [];
    public bool Tray { get; init; }
    public bool MenuBar { get; init; }
    /// <summary>The tray icon's file; empty for the program's own icon.</summary>
    public string Icon { get; init; } = "";
    /// <summary>The accent colors as #RRGGBB, empty for the system's.</summary>
    public string Accent { get; init; } = "";
    public string AccentDark { get; init; } = "";
}
