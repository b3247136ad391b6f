namespace UndoRedoFramework.ObjectModel
{
    /// <summary>
    /// Undo data that names the object an action worked on, so that only actions on the same object are merged.
    /// </summary>
    public interface IActionDataID
    {
        /// <summary>
        /// The id of the object the action worked on.
        /// </summary>
        string ActionID();
    }
}
