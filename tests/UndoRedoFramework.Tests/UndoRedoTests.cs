/*
 * Tests an UndoRedoContext and UndoableActionBase through small actions that set keys in a
 * string-to-int dictionary. Run performs the calling order a library user follows. MirrorAction
 * runs an inner action from inside its own DoAction, and CancelFirstUndoAction refuses its first
 * undo, to test nesting and cancellation. The tests cover recording, undo and redo, merging, the
 * Dirty flag, commands, the default context, action names and failing actions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using UndoRedoFramework;
using UndoRedoFramework.Exceptions;
using UndoRedoFramework.ObjectModel;
using Xunit;

namespace UndoRedoFramework.Tests
{
    public class UndoRedoTests
    {
        /// <summary>Sets one key of a store; its undo and redo data is the key with the value to set.</summary>
        public class Edit : IActionDataID
        {
            public string Key;
            public int Value;

            public Edit(string key, int value)
            {
                Key = key;
                Value = value;
            }

            /// <summary>
            /// Returning the key means only edits of the same key share an id and can merge.
            /// </summary>
            public string ActionID()
            {
                return Key;
            }
        }

        public class SetAction : UndoableActionBase<Edit, Edit>
        {
            protected readonly Dictionary<string, int> m_store;

            public SetAction(Dictionary<string, int> store, IUndoRedoContext context, string name = "Set", bool canMerge = false)
                : base(name, context, canMerge)
            {
                m_store = store;
            }

            /// <summary>
            /// Exposes the protected Context so a test can see which context a null argument led
            /// to.
            /// </summary>
            public IUndoRedoContext UsedContext
            {
                get { return Context; }
            }

            protected Edit Set(Edit data)
            {
                // When the key is absent, TryGetValue leaves old at 0, so undoing a first write
                // stores 0 rather than removing the key; the tests check for 0 for this reason.
                int old;
                // A null key throws ArgumentNullException here, before the store changes.
                m_store.TryGetValue(data.Key, out old);
                m_store[data.Key] = data.Value;
                return new Edit(data.Key, old);
            }

            protected override Edit DoAction(Edit data)
            {
                return Set(data);
            }

            protected override Edit UndoAction(Edit data)
            {
                return Set(data);
            }
        }

        /// <summary>Sets a key, and its mirror key through an inner action in the same context.</summary>
        public class MirrorAction : SetAction
        {
            private readonly SetAction m_inner;

            public MirrorAction(Dictionary<string, int> store, IUndoRedoContext context, SetAction inner = null)
                : base(store, context, "Mirror")
            {
                // The default inner action shares the outer action's store and context and is
                // named "Inner".
                m_inner = inner ?? new SetAction(store, context, "Inner");
            }

            protected override Edit DoAction(Edit data)
            {
                // The inner edit runs before the outer write, on the key with a prime added, so
                // "x" also sets "x'".
                Run(Context, m_inner, new Edit(data.Key + "'", data.Value));
                return Set(data);
            }
        }

        /// <summary>Cancels its first undo by returning null.</summary>
        public class CancelFirstUndoAction : SetAction
        {
            public int Undone;

            public CancelFirstUndoAction(Dictionary<string, int> store, IUndoRedoContext context)
                : base(store, context, "Inner")
            {
            }

            protected override Edit UndoAction(Edit data)
            {
                Undone++;
                // The first call returns null to cancel and leaves the store unchanged; later
                // calls perform the undo.
                return Undone == 1 ? null : Set(data);
            }
        }

        /// <summary>Runs an action the way a caller of the library does.</summary>
        private static void Run(IUndoRedoContext context, IUndoableAction action, object data)
        {
            context.StartAction();
            object undoData = action.DoAction(data);
            context.ActionExecuted(action, undoData);
            context.EndAction(action, false);
        }

        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts with an empty store and
        /// context.
        /// </summary>
        private readonly Dictionary<string, int> m_store = new Dictionary<string, int>();
        private readonly UndoRedoContext m_context = new UndoRedoContext();

        [Fact]
        public void RecordsTopLevelActionOnce()
        {
            int completed = 0;
            m_context.OnUndoableActionCompleted += (context, action) => completed++;

            // The inner Run is nested inside the outer action, so one Undo Mirror entry and one
            // completion are expected.
            Run(m_context, new MirrorAction(m_store, m_context), new Edit("x", 1));

            Assert.True(m_context.CanUndo);
            Assert.Equal("Undo Mirror", m_context.UndoDescription);
            Assert.Equal(1, completed);
        }

        [Fact]
        public void UndoUndoesNestedActionsAndRedoRepeatsThem()
        {
            Run(m_context, new MirrorAction(m_store, m_context), new Edit("x", 1));

            m_context.Undo();
            // One undo is expected to restore both the outer key and the mirrored key.
            Assert.Equal(0, m_store["x"]);
            Assert.Equal(0, m_store["x'"]);
            Assert.False(m_context.CanUndo);
            Assert.Equal("Undo", m_context.UndoDescription);
            Assert.Equal("Redo Mirror", m_context.RedoDescription);

            m_context.Redo();
            Assert.Equal(1, m_store["x"]);
            Assert.Equal(1, m_store["x'"]);
            Assert.False(m_context.CanRedo);
            Assert.Equal("Undo Mirror", m_context.UndoDescription);

            m_context.Undo();
            Assert.Equal(0, m_store["x'"]);
            Assert.False(m_context.CanUndo);

            // A nested action whose undo is cancelled leaves the stack with its master, undone once
            CancelFirstUndoAction inner = new CancelFirstUndoAction(m_store, m_context);
            // The undo of the inner action is cancelled, yet the Mirror entry is expected to leave
            // the undo stack after one attempt.
            Run(m_context, new MirrorAction(m_store, m_context, inner), new Edit("y", 1));
            m_context.Undo();
            Assert.Equal(1, inner.Undone);
            Assert.False(m_context.CanUndo);
        }

        [Fact]
        public void NewActionAfterUndoEmptiesRedoStack()
        {
            SetAction action = new SetAction(m_store, m_context);
            Run(m_context, action, new Edit("x", 1));
            m_context.Undo();

            // A new action after an undo is expected to empty the redo stack.
            Run(m_context, action, new Edit("y", 2));

            Assert.False(m_context.CanRedo);
            Assert.Equal("Redo", m_context.RedoDescription);
        }

        [Fact]
        public void MergesActionsOfOneNameAndIdWithinTimeout()
        {
            // With a 60-second window, "x"=1 and "x"=2 merge; "y" has another id, so the first
            // undo reverts only y, and the second takes x from 2 back to 0.
            m_context.MergingTimeoutMs = 60000;
            SetAction action = new SetAction(m_store, m_context, canMerge: true);
            Run(m_context, action, new Edit("x", 1));
            Run(m_context, action, new Edit("x", 2));
            Run(m_context, action, new Edit("y", 3));

            m_context.Undo();
            Assert.Equal(0, m_store["y"]);
            Assert.Equal(2, m_store["x"]);
            m_context.Undo();
            Assert.Equal(0, m_store["x"]);
            Assert.False(m_context.CanUndo);

            // With no window, the two edits stay separate, so one undo leaves x at 1.
            m_context.MergingTimeoutMs = 0;
            Run(m_context, action, new Edit("x", 1));
            Run(m_context, action, new Edit("x", 2));
            m_context.Undo();
            Assert.Equal(1, m_store["x"]);
        }

        [Fact]
        public void DirtyFollowsActionsUndoAndReset()
        {
            List<string> changed = new List<string>();
            ((INotifyPropertyChanged)(IUndoRedoContext)m_context).PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            SetAction action = new SetAction(m_store, m_context);

            Run(m_context, action, new Edit("x", 1));
            Assert.True(m_context.Dirty);
            Assert.Contains("Dirty", changed);

            // After two actions, one undo still leaves the context dirty; only the second undo
            // returns it to the clean state.
            Run(m_context, action, new Edit("x", 2));
            m_context.Undo();
            Assert.True(m_context.Dirty);
            m_context.Undo();
            Assert.False(m_context.Dirty);

            Run(m_context, action, new Edit("x", 1));
            Run(m_context, action, new Edit("x", 2));
            m_context.Undo();
            Assert.True(m_context.CanUndo && m_context.CanRedo);
            // Passing true is expected to empty both stacks and clear Dirty.
            m_context.ResetContext(true);
            Assert.False(m_context.CanUndo || m_context.CanRedo || m_context.Dirty);
        }

        [Fact]
        public void CommandsUndoAndRedo()
        {
            ICommand undo = m_context.GetUndoCommand();
            ICommand redo = m_context.GetRedoCommand();
            // On an empty context both commands are expected to be disabled.
            Assert.False(undo.CanExecute(null));
            Assert.False(redo.CanExecute(null));

            Run(m_context, new SetAction(m_store, m_context), new Edit("x", 1));
            Assert.True(undo.CanExecute(null));
            undo.Execute(null);
            Assert.Equal(0, m_store["x"]);
            Assert.True(redo.CanExecute(null));
            redo.Execute(null);
            Assert.Equal(1, m_store["x"]);
        }

        [Fact]
        public void ActionWithoutContextUsesDefaultContext()
        {
            UndoRedoContext context = UndoRedoContext.GetDefaultContext();
            Assert.Same(context, UndoRedoContext.GetDefaultContext());
            // A null context is expected to fall back to the shared default context.
            Assert.Same(context, new SetAction(m_store, null).UsedContext);
        }

        [Fact]
        public void NameIsTrimmedOrGenerated()
        {
            // Surrounding spaces are expected to be trimmed from the name.
            Assert.Equal("Set", new SetAction(m_store, m_context, "  Set ").Name);
            Guid generated;
            // A name of only whitespace is expected to be replaced by a generated GUID string.
            Assert.True(Guid.TryParse(new SetAction(m_store, m_context, " ").Name, out generated));
        }

        [Fact]
        public void WrongDataTypeThrowsAndResetsContext()
        {
            IUndoableAction action = new SetAction(m_store, m_context);
            Run(m_context, action, new Edit("x", 1));

            // A string where an Edit is expected should throw and also empty the undo stack,
            // discarding the earlier x edit.
            Assert.Throws<GenericTypeMismatchException>(() => action.DoAction("x"));
            Assert.False(m_context.CanUndo);

            Run(m_context, action, new Edit("x", 2));
            // The undo path checks its type as well; an int is not an Edit.
            Assert.Throws<GenericTypeMismatchException>(() => action.UndoAction(2));
            Assert.False(m_context.CanUndo);
        }

        [Fact]
        public void ExceptionInActionResetsContextAndReachesCaller()
        {
            IUndoableAction action = new SetAction(m_store, m_context);
            Run(m_context, action, new Edit("x", 1));

            // The null key fails inside Set; the exception is expected to reach the caller with
            // the context emptied.
            Assert.Throws<ArgumentNullException>(() => action.DoAction(new Edit(null, 1)));
            Assert.False(m_context.CanUndo);
        }

        [Fact]
        public void TupleKeepsItsItems()
        {
            Core.Tuple<int, string> tuple = new Core.Tuple<int, string>(1, "a");
            Assert.Equal(1, tuple.Item1);
            Assert.Equal("a", tuple.Item2);
        }
    }
}
