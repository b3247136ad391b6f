using UndoRedoFramework.ObjectModel;

namespace UndoRedoFramework
{
    /// <summary>
    /// Handles the completion of a top-level undoable action in a context.
    /// </summary>
    public delegate void UndoableActionCompleted(IUndoRedoContext context, IUndoableAction action);
}
