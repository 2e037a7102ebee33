// Replacement for the maker's framework (java.util): a growable list with Java's Vector methods.
using System.Collections.Generic;

namespace java.util {
    /// <summary>
    /// Unlike Java's Vector, none of these methods are synchronized.
    /// </summary>
    public class Vector<T> : List<T> {
        public Vector() {
        }

        public Vector(int capacity) : base(capacity) {
        }

        public int Size() {
            return Count;
        }

        public bool IsEmpty() {
            return Count == 0;
        }

        public T ElementAt(int index) {
            return this[index];
        }

        /// <summary>
        /// On an empty vector these throw ArgumentOutOfRangeException, not Java's
        /// NoSuchElementException.
        /// </summary>
        public T FirstElement() {
            return this[0];
        }

        public T LastElement() {
            return this[Count - 1];
        }

        public void AddElement(T obj) {
            Add(obj);
        }

        public void SetElementAt(T obj, int index) {
            this[index] = obj;
        }

        public void RemoveElementAt(int index) {
            RemoveAt(index);
        }

        public void RemoveAllElements() {
            Clear();
        }

        public void CopyInto(T[] array) {
            CopyTo(array);
        }
    }

    public class Vector : Vector<object> {
        public List<object> List {
            get { return this; }
        }

        public int Count<E>(System.Func<E, bool> predicate) {
            int n = 0;
            foreach (object o in this) {
                if (predicate((E)o)) {
                    n++;
                }
            }
            return n;
        }
    }
}
