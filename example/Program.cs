/*
 * Edits a two-line string array through one undoable action recorded in an UndoRedoContext,
 * printing the lines, the Dirty flag and the undo and redo texts after each step. Each edit
 * follows the same order: StartAction, the action's DoAction, ActionExecuted with the returned
 * undo data, then EndAction. SetLineAction hands back the line's former text as undo data, and its
 * undo reuses the same write, so undo and redo just swap texts. The run ends by undoing all edits,
 * redoing one, and then passing data of the wrong type.
 */
using System;
using System.Windows.Input;
using UndoRedoFramework;
using UndoRedoFramework.Exceptions;
using UndoRedoFramework.ObjectModel;

namespace Example
{
    /// <summary>
    /// A line of the document and its text; the line is the id that lets edits of one line merge.
    /// </summary>
    class LineEdit : IActionDataID
    {
        public int Line;
        public string Text;

        public LineEdit(int line, string text)
        {
            Line = line;
            Text = text;
        }

        public string ActionID()
        {
            return Line.ToString();
        }
    }

    /// <summary>
    /// Sets a line of the document; its undo data is the line's former text.
    /// </summary>
    class SetLineAction : UndoableActionBase<LineEdit, LineEdit>
    {
        private readonly string[] m_document;

        public SetLineAction(string[] document, IUndoRedoContext context)
            : base("Set line", context, true)
        {
            m_document = document;
        }

        protected override LineEdit DoAction(LineEdit edit)
        {
            // The former text is read before the write; it becomes the undo data.
            LineEdit former = new LineEdit(edit.Line, m_document[edit.Line]);
            m_document[edit.Line] = edit.Text;
            return former;
        }

        protected override LineEdit UndoAction(LineEdit former)
        {
            // Writing back the former text returns the text it replaced, which is the redo data:
            // undoing "Hello, world" with former "Hello" yields LineEdit(0, "Hello, world").
            return DoAction(former);
        }
    }

    class Program
    {
        static void Main()
        {
            string[] document = { "", "" };
            UndoRedoContext context = new UndoRedoContext();
            IUndoableAction setLine = new SetLineAction(document, context);

            // The step name is padded to 28 characters so the columns line up.
            Action<string> print = step => Console.WriteLine("{0,-28} document: [{1}] [{2}]  dirty: {3}  {4} / {5}",
                step, document[0], document[1], context.Dirty, context.UndoDescription, context.RedoDescription);
            Action<LineEdit> run = edit =>
            {
                context.StartAction();
                object undoData = setLine.DoAction(edit);
                context.ActionExecuted(setLine, undoData);
                context.EndAction(setLine, false);
                print(String.Format("set line {0} to \"{1}\"", edit.Line, edit.Text));
            };

            print("start");
            run(new LineEdit(0, "Hello"));
            run(new LineEdit(0, "Hello, world"));
            run(new LineEdit(1, "Second line"));

            ICommand undo = context.GetUndoCommand();
            ICommand redo = context.GetRedoCommand();
            // The loop runs until the undo command reports nothing left to undo.
            while (undo.CanExecute(null))
            {
                undo.Execute(null);
                print("undo");
            }
            if (redo.CanExecute(null))
            {
                redo.Execute(null);
                print("redo");
            }

            try
            {
                // A string goes through the object-typed DoAction of the interface, so the type
                // check happens at run time.
                setLine.DoAction("not a line edit");
            }
            catch (GenericTypeMismatchException ex)
            {
                Console.WriteLine("wrong data: " + ex.Message);
                print("context reset");
            }
        }
    }
}
