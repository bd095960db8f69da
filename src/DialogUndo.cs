namespace Vellenor;

using System.Windows;
using System.Windows.Input;
using Lantario;

/// <summary>Ctrl-Z undoes, Ctrl-Shift-Z and Ctrl-Y redo in a dialog,
/// through the application's shared undo history.</summary>
internal class DialogUndo
{
    public DialogUndo(Window owner)
    {
        // The bindings go on the owner window, so the keys work wherever focus is inside the
        // dialog.
        owner.InputBindings.Add(new KeyBinding(new LantarioCommand(() => Undo.UndoLast()),
            Key.Z, ModifierKeys.Control));
        owner.InputBindings.Add(new KeyBinding(new LantarioCommand(() => Undo.Redo()),
            Key.Z, ModifierKeys.Control | ModifierKeys.Shift));
        owner.InputBindings.Add(new KeyBinding(new LantarioCommand(() => Undo.Redo()),
            Key.Y, ModifierKeys.Control));
    }

    /// <summary>
    /// This cast requires the running application to be a LantarioApp; the dialog has no history of its
    /// own.
    /// </summary>
    private static LantarioUndo Undo => ((LantarioApp)Application.Current).Undo;
}
