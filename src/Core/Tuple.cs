/*
 * Holds two values of any types as one value-type pair, which can only be set when it is
 * constructed.
 */
namespace UndoRedoFramework.Core
{
    public struct Tuple<T1, T2>
    {
        private T1 _item1;
        private T2 _item2;

        public Tuple(T1 item1, T2 item2)
        {
            // Zero-initializes both fields first, because a struct constructor must fully assign
            // the struct before calling its property setters.
            this = new Tuple<T1, T2>();
            Item1 = item1;
            Item2 = item2;
        }

        public T1 Item1
        {
            get { return _item1; }
            private set { _item1 = value; }
        }

        public T2 Item2
        {
            get { return _item2; }
            private set { _item2 = value; }
        }
    }
}
