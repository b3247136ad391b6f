using System;
using UndoRedoFramework.Exceptions;

namespace UndoRedoFramework.ObjectModel
{
    /// <summary>
    /// Base class for an undoable action.
    /// This class is a generic abstract base class for an action that can be undone.
    /// The generic type parameters are used to declare the type of data passed to the DoAction
    /// and the UndoAction methods. This is done to get 'compile time' type safety and make the propper 
    /// casts unnecessary. 
    /// </summary>
    public abstract class UndoableActionBase<TActionData, TUndoActionData> : IUndoableAction, IDisposable
    {
        private bool disposed;

        /// <summary>
        /// Returns an object of type <see cref="TUndoActionData"/> containing all data necessary to undo the action
        /// </summary>
        /// <param name="actionData"></param>
        /// <returns></returns>
        protected abstract TUndoActionData DoAction(TActionData actionData);
       
        /// <summary>
        /// Returns an object of type <see cref="TActionData"/> containing all data necessary to redo the action
        /// </summary>
        /// <param name="undoData"></param>
        /// <returns></returns>
        protected abstract TActionData UndoAction(TUndoActionData undoData);

        protected UndoableActionBase(String name = "", IUndoRedoContext context = null, bool canMerge = false)
        {
            Context = context;
            if (Context == null)
            {
                Context = UndoRedoContext.GetDefaultContext();
            }

            if (String.IsNullOrWhiteSpace(name))
            {
                Name = Guid.NewGuid().ToString();
            }
            else
            {
                Name = name.Trim();
            }

            m_CanMerge = canMerge;
        }

        protected IUndoRedoContext Context { get; set; }

        /// <summary>
        /// Checks to see of the passed in object is of type <see cref="TUndoActionData"/>
        /// </summary>
        /// <param name="data"></param>
        /// <exception cref="GenericTypeMismatchException"/>
        protected void VerifyUndoDataType(Object data)
        {
            DoVerifyDataType<TUndoActionData>(data);
        }

        /// <summary>
        /// Checks to see of the passed in object is of type <see cref="TActionData"/>
        /// </summary>
        /// <param name="data"></param>
        /// <exception cref="GenericTypeMismatchException"/>
        protected void VerifyActionDataType(Object data)
        {
            DoVerifyDataType<TActionData>(data);
        }

        private void DoVerifyDataType<T>(Object data)
        {
            if (data == null)
            {
                return;
            }

            if (!(data is T))
            {
                throw new GenericTypeMismatchException(typeof(T), data.GetType());
            }
        }

        object IUndoableAction.DoAction(object actionData)
        {
            try
            {
                VerifyActionDataType(actionData);
                return DoAction((TActionData)actionData);
            }
            catch (Exception ex)
            {
                Context.ResetContext(false);
                throw ex;
            }
        }

        object IUndoableAction.UndoAction(Object undoActionData)
        {
            try
            {
                VerifyUndoDataType(undoActionData);
                return UndoAction((TUndoActionData)undoActionData);
            }
            catch (Exception ex)
            {
                Context.ResetContext(false);
                throw ex;
            }
        }

        public string Name { get; set; }

        public virtual string Description()
        {
            return Name;
        }

        /// <summary>
        /// Set to true of the action can be combined with another action of the same type
        /// </summary>
        private bool m_CanMerge { get; set; }

        /// <summary>
        /// Set to true of the action can be combined with another action of the same type
        /// </summary>
        public bool CanMerge()
        {
            return m_CanMerge;
        }

        ~UndoableActionBase()
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }


        /// <summary>
        /// Cleans up the undoable action.
        /// </summary>
        public void Dispose()
        {
            // Dispose of the undoable action and suppress finalization
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Cleans up the undoable action.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Context = null;
                }

                disposed = true;
            }
        }
    }
}
