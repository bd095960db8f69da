namespace Lantario;

using System.Windows;

/// <summary>
/// What Ctrl+Z is worth: one stack of steps for the whole program, each one knowing how to put
/// things back itself, with a matching redo stack.
/// </summary>
public sealed class LantarioUndo(LantarioApp app)
{
    readonly List<(string Text, LantarioStep Undo)> undos = [];
    readonly List<(string Text, LantarioStep Undo)> redos = [];

    public void Push(string text, LantarioStep undo, bool toast = true)
    {
        undos.Add((text, undo));
        // Only the newest 100 steps are kept; the oldest is dropped first.
        if (undos.Count > 100) undos.RemoveAt(0);
        // A new action makes the redo history meaningless, so it is discarded.
        redos.Clear();
        if (toast) Host()?.Toast(text, "Undo", UndoLast);
    }

    LantarioWindow? Host()
    {
        // Walks up owners from the active window so a toast from a dialog lands on the Lantario
        // window behind it; with none, the main view is used, and if that is not a Lantario window
        // no toast appears.
        for (var w = app.Active; w is not null; w = w.Owner) if (w is LantarioWindow v) return v;
        return app.MainView as LantarioWindow;
    }

    /// <summary>Runs the latest step and, if it returns its reverse, keeps that on the other stack.</summary>
    public void UndoLast() => Move(undos, redos);
    public void Redo() => Move(redos, undos);

    static void Move(List<(string, LantarioStep)> from, List<(string, LantarioStep)> to)
    {
        if (from.Count == 0) return;
        var (text, step) = from[^1];
        from.RemoveAt(from.Count - 1);
        // The step is removed before it runs, so a step that throws is not retried; a step that
        // returns null ends that history, with nothing added to the other stack.
        var reverse = step();
        if (reverse is not null) to.Add((text, reverse));
    }

    public void Clear() { undos.Clear(); redos.Clear(); }
}
