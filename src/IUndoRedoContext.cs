using System;
using System.ComponentModel;

using UndoRedoFramework.ObjectModel;

namespace UndoRedoFramework
{
    /// <summary>
    /// The context in which undoable actions are recorded, undone and redone.
    /// </summary>
    public interface IUndoRedoContext : INotifyPropertyChanged
    {
        /// <summary>
        /// Indicates that an action is started; increases the nesting level.
        /// </summary>
        void StartAction();

        /// <summary>
        /// Records an action that was performed, with the data needed to undo it.
        /// </summary>
        void ActionExecuted(IUndoableAction action, Object undoData);

        /// <summary>
        /// Indicates that an action has ended; decreases the nesting level.
        /// </summary>
        void EndAction(IUndoableAction action, bool actionCancelled);

        /// <summary>
        /// Removes all actions from the undo and redo stacks and resets the nesting level.
        /// </summary>
        void ResetContext(bool clearDirtyState);
    }
}
