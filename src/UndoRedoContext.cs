using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.ComponentModel;

using UndoRedoFramework.ObjectModel;

namespace UndoRedoFramework
{
    /// <summary>
    /// Manages all undoable actions of one context.
    /// Actions that change the same part of the application state should use the same context.
    /// </summary>
    public class UndoRedoContext :  IUndoRedoContext
    {
        private static UndoRedoContext m_defaultContext = null;

        public static UndoRedoContext GetDefaultContext()
        {
            if (m_defaultContext == null)
            {
                m_defaultContext = new UndoRedoContext();
            }

            return m_defaultContext;
        }

        /// <summary>
        /// The maximum amount of miliseconds that can pass while two undoable actions can still be merged 
        /// </summary>
        public int MergingTimeoutMs { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public UndoRedoContext()
        {
            // Init rhe undo/redo stacks
            UndoStack = new Stack<UndoRedoStackItem>();
            RedoStack = new Stack<UndoRedoStackItem>();

            RefreshUndoRedoDescription();
            MergingTimeoutMs = 1000;
            m_lastModifiedTime = System.DateTime.Now;
        }

        /// <summary>
        /// A stack containing all actions that can be undone.
        /// </summary>
        private Stack<UndoRedoStackItem> UndoStack { get; set; }

        /// <summary>
        /// A stack containing all actions that can be redone.
        /// </summary>
        private Stack<UndoRedoStackItem> RedoStack { get; set; }

        /// <summary>
        /// Indicates that an action is started on the state controlled by this context.
        /// Increases the nesting level of the actions.
        /// </summary>
        public void StartAction()
        {
            m_actionNestingLevel++;
        }

        /// <summary>
        /// Event that is fired for every undoable action. Client code can use this to track modifications.
        /// The event handler should not rely on a specific order in which they appear in the 
        /// invocation list.
        /// </summary>
        public event UndoableActionCompleted OnUndoableActionCompleted;

        /// <summary>
        /// Indicates that the application state has been successfully modified.
        /// The client code should take care that this method is called only for 
        /// modifications that modify the state controlled by this context. 
        /// The nesting level indicates if the action is a master action
        /// or if it is an inner action contributing to the master action.
        /// Only master actions are registered in the undo stack.
        /// </summary>
        /// <param name="action">The action that was performed</param>
        /// <param name="actionCancelled">Set if the action failed</param>
        public void EndAction(IUndoableAction action, bool actionCancelled)
        {
            // Notify of undoable action, only toplevel actions (Nesting 1) are undoable
            if (m_actionNestingLevel == 1 && OnUndoableActionCompleted != null && actionCancelled == false)
            {
                OnUndoableActionCompleted(this, action);
            }
            else if (m_actionNestingLevel == 0)
            {
                return;
            }
            m_actionNestingLevel--;
        }


        /// <summary>
        /// Last modified time to check for merging timeout
        /// </summary>
        private DateTime m_lastModifiedTime;

        private uint m_actionNestingLevel;

        public void ActionExecuted(IUndoableAction action, Object undoData)
        {
            if (UndoInProgress)
            {
                return;
            }

            bool merged = false;
            if (action.CanMerge() && UndoStack.Count > 0)
            {
                UndoRedoStackItem peek = UndoStack.Peek();

                string peekActionID = (peek.Data is IActionDataID) ?
                    (peek.Data as IActionDataID).ActionID() :
                    null;

                string undoActionID = (undoData is IActionDataID) ?
                    (undoData as IActionDataID).ActionID() :
                    null;

                merged = ( (peek.Action.Name == action.Name) &&
                    (peekActionID == undoActionID) &&
                    ( (System.DateTime.Now - m_lastModifiedTime).TotalMilliseconds < MergingTimeoutMs ) );
            }

            if (!merged) 
            {
                UndoRedoStackItem itemToStore = new UndoRedoStackItem() 
                { 
                    Action = action, 
                    Data = undoData, 
                    NestingLevel = m_actionNestingLevel, 
                    PreviousDirty = Dirty 
                };
                UndoStack.Push(itemToStore);
            }

            // Update last modified time
            m_lastModifiedTime = System.DateTime.Now;

            if (m_actionNestingLevel == 1)
            {
                RedoStack.Clear();
                RefreshUndoRedoDescription();
            }
            Dirty = true;
        }

        private string m_undoDescription { get; set; }
        public string UndoDescription
        {
            get { return m_undoDescription; }
            internal set
            {
                m_undoDescription = value;
                RaisePropertyChanged("UndoDescription");
            }
        }

        private void RefreshUndoRedoDescription()
        {            
            string undoDescription = "Undo";
            if (UndoStack.Count > 0)
            {
                UndoRedoStackItem item = UndoStack.FirstOrDefault(i => i.NestingLevel == 1);
                if (item != null)
                {
                    undoDescription += " " + item.Action.Description();
                }
                
            }
            UndoDescription = undoDescription;

            string redoDescription = "Redo";
            if (RedoStack.Count > 0)
            {
                redoDescription += " " + RedoStack.Peek().Action.Description();
            }
            RedoDescription = redoDescription;
        }

        private string _redoDescription { get; set; }
        public string RedoDescription
        {
            get { return _redoDescription; }
            internal set
            {
                _redoDescription = value;
                RaisePropertyChanged("RedoDescription");
            }
        }

        /// <summary>
        /// Indicates if an undo has been started, to ensure no actions are stored
        /// during an undo (actions resulting from an undo need not be stored)
        /// </summary>
		private bool UndoInProgress;

        /// <summary>
        /// Undo the last action - put the top level undoable action.
        /// </summary>
        public void Undo()
        {
            UndoInProgress = true;
            try
            {
                Undo(1);
            }
            finally
            {
                UndoInProgress = false;
            }
        }

        /// <summary>
        /// Undoes actions from the undo stack that are at or below the specified nesting level
        /// </summary>
        /// <param name="nestingLevel">Indicating levels of actions that will be undone</param>
        private void Undo(uint nestingLevel)
        {
            UndoRedoStackItem itemToUndo = UndoStack.Peek();

            IUndoableAction action = itemToUndo.Action;

            // start a new undo action because all actions that may take place
            // during the undo of this action must be put in the redo stack.
            StartAction();

            // Undo thy action
            object redoData = action.UndoAction(itemToUndo.Data);

            // The EndAction will decrease the nesting level.
            // Ending the action must thus take place
            // before the undo- and redo data is copied to the stacks
            EndAction(action, (redoData == null));

            // A nested item leaves the stack with its master, even if its own undo was cancelled
            if ((redoData != null || nestingLevel > 1) && UndoStack.Count > 0)
            {
                UndoStack.Pop();
                if(nestingLevel == 1)
                {
                    // Only at nesting level 1 do we want to back add items on the redo stack
                    UndoRedoStackItem itemToStore = new UndoRedoStackItem() 
                    { 
                        Action = action, 
                        Data = redoData
                    };

                    RedoStack.Push(itemToStore);
                    RefreshUndoRedoDescription();
                }

                Dirty = itemToUndo.PreviousDirty;

                while (UndoStack.Count > 0 && UndoStack.Peek().NestingLevel > nestingLevel)
                {
                    Undo(nestingLevel + 1);
                }
            }

        }

        /// <summary>
        /// Whether an undo can be carried out
        /// </summary>
        public bool CanUndo
        {
            get
            {
                return UndoStack.Count > 0;
            }
        }


        /// <summary>
        /// Redo the last action that was undone
        /// </summary>
        public void Redo()
        {
            UndoRedoStackItem itemToRedo = RedoStack.Peek();

            IUndoableAction action = itemToRedo.Action;

            // Start a new action because an action may take place
            // during the redo of this action must be put in the undo stack
            StartAction();

            object undoData = action.DoAction(itemToRedo.Data);

            if (undoData != null && RedoStack.Count > 0)
            {
                RedoStack.Pop();

                UndoRedoStackItem itemToStore = new UndoRedoStackItem() 
                { 
                    Action = action, 
                    Data = undoData, 
                    NestingLevel = m_actionNestingLevel, 
                    PreviousDirty = Dirty 
                };

                UndoStack.Push(itemToStore);
                RefreshUndoRedoDescription();

                Dirty = true;
            }

            EndAction(action, (undoData == null));
        }

        /// <summary>
        /// Whether an Redo can be carried out
        /// </summary>
        public bool CanRedo
        {
            get
            {
                return RedoStack.Count > 0;
            }
        }

        private class UndoRedoStackItem
        {
            public IUndoableAction Action;
            public Object Data;
            public uint NestingLevel;
            public bool PreviousDirty;
        }

        private bool m_dirty;
        public bool Dirty
        {
            get
            {
                return m_dirty;
            }
            set
            {
                if (m_dirty != value)
                {
                    m_dirty = value;
                    RaisePropertyChanged("Dirty");
                }
            }
        }

        /// <summary>
        /// Returns an ICommand that provides the Undo command
        /// </summary>
        /// <returns>ICommand to be used where needed, for example in menus or buttons</returns>
        public ICommand GetUndoCommand()
        {
            return new SimpleCommand(Undo, () => { return UndoStack.Count > 0; });
        }


        /// <summary>
        /// Returns an ICommand that provides the Redo command
        /// </summary>
        /// <returns>ICommand to be used where needed, for example in menus or buttons</returns>
        public ICommand GetRedoCommand()
        {
            return new SimpleCommand(Redo, () => { return RedoStack.Count > 0; });
        }        

        /// <summary>
        /// Removes all actions from the redo and undo stack.
        /// And resets the nesting level.
        /// Can be used to clear up the stacks after an exception was thrown while performing an action
        /// </summary>
        public void ResetContext(bool clearDirtyState)
        {
            UndoStack.Clear();
            RedoStack.Clear();
            m_actionNestingLevel = 0;
            UndoInProgress = false;

            if (clearDirtyState)
            {
                Dirty = false;
            }

            // Set undo/redo description
            RefreshUndoRedoDescription();
        }

        public void RaisePropertyChanged(string propertyName)
        {
            RaisePropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Event to be raised when one of the properties of the IUndoRedoContext changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Method to raise the PropertyChanged event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public void RaisePropertyChanged(Object sender, PropertyChangedEventArgs args)
        {
            if (PropertyChanged != null) PropertyChanged(sender, args);
        }

        ~UndoRedoContext()
        {
            UndoStack.Clear();
            RedoStack.Clear();
        }
    }
}
