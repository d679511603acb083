// class UndoRedoList

using System.Collections;
using System.Collections.Generic;

namespace ControlBase.CaldeLin
{
    /// <summary>
    /// A list whose changes inside an UndoRedoManager command are undone and redone with it: the
    /// command keeps the list as it was before its first change and as it was at the commit. A
    /// list made with isUndoRedo false keeps no history.
    /// </summary>
    public class UndoRedoList<T> : IList<T>, IUndoRedoMember
    {
        private List<T> list = new List<T>();
        private readonly bool isUndoRedo;

        public UndoRedoList()
            : this(true)
        {
        }

        public UndoRedoList(bool isUndoRedo)
        {
            this.isUndoRedo = isUndoRedo;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public T this[int index]
        {
            get { return list[index]; }
            set
            {
                Changing();
                list[index] = value;
            }
        }

        public void Add(T item)
        {
            Changing();
            list.Add(item);
        }

        public void AddRange(IEnumerable<T> items)
        {
            Changing();
            list.AddRange(items);
        }

        public void Insert(int index, T item)
        {
            Changing();
            list.Insert(index, item);
        }

        public bool Remove(T item)
        {
            int index = list.IndexOf(item);
            if (index < 0)
                return false;
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            Changing();
            list.RemoveAt(index);
        }

        public void Clear()
        {
            if (list.Count == 0)
                return;
            Changing();
            list.Clear();
        }

        public bool Contains(T item)
        {
            return list.Contains(item);
        }

        public int IndexOf(T item)
        {
            return list.IndexOf(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

        /// <summary>
        /// Called before every change: the first change in an open command keeps a copy of the
        /// list as it was.
        /// </summary>
        private void Changing()
        {
            if (isUndoRedo && UndoRedoManager.IsCommandActive)
            {
                UndoRedoManager.Register(this, () => new Change<List<T>>(new List<T>(list)));
            }
        }

        void IUndoRedoMember.OnCommit(object change)
        {
            ((Change<List<T>>)change).NewState = new List<T>(list);
        }

        void IUndoRedoMember.OnUndo(object change)
        {
            list = new List<T>(((Change<List<T>>)change).OldState);
        }

        void IUndoRedoMember.OnRedo(object change)
        {
            list = new List<T>(((Change<List<T>>)change).NewState);
        }
    }
}
