using System;

namespace UndoRedoFramework.ObjectModel
{
    /// <summary>
    /// An action that can be done, undone and redone through an <see cref="IUndoRedoContext"/>.
    /// </summary>
    public interface IUndoableAction
    {
        /// <summary>
        /// Performs the action and returns the data needed to undo it, or null when the action was cancelled.
        /// </summary>
        Object DoAction(Object actionData);

        /// <summary>
        /// Undoes the action and returns the data needed to redo it, or null when the undo was cancelled.
        /// </summary>
        Object UndoAction(Object undoActionData);

        /// <summary>
        /// The name of the action; actions of one name can be merged.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// The text shown after "Undo" and "Redo" for this action.
        /// </summary>
        string Description();

        /// <summary>
        /// True if the action can be combined with the previous action of the same name.
        /// </summary>
        bool CanMerge();
    }
}
