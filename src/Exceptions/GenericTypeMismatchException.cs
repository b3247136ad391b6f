using System;

namespace UndoRedoFramework.Exceptions
{
    /// <summary>
    /// Thrown when data passed to an undoable action is not of the type the action declares.
    /// </summary>
    public class GenericTypeMismatchException : Exception
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="expected">The type the action declares</param>
        /// <param name="actual">The type of the data that was passed</param>
        public GenericTypeMismatchException(Type expected, Type actual)
            : base(String.Format("Expected data of type {0} but got {1}.", expected, actual))
        {
        }
    }
}
