// class UndoRedoDictionary

using System.Collections;
using System.Collections.Generic;

namespace ControlBase.CaldeLin
{
    /// <summary>
    /// A dictionary whose changes inside an UndoRedoManager command are undone and redone with it,
    /// as UndoRedoList does for a list. A dictionary made with isUndoRedo false keeps no history.
    /// </summary>
    public class UndoRedoDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IUndoRedoMember
    {
        /// <summary>
        /// The field is not readonly because undo and redo replace it with a new dictionary, so a
        /// Keys or Values collection fetched before an undo still views the old one.
        /// </summary>
        private Dictionary<TKey, TValue> items = new Dictionary<TKey, TValue>();
        /// <summary>
        /// When false, Changing never registers anything and the dictionary behaves like a plain
        /// Dictionary.
        /// </summary>
        private readonly bool isUndoRedo;

        public UndoRedoDictionary(bool isUndoRedo)
        {
            this.isUndoRedo = isUndoRedo;
        }

        public TValue this[TKey key]
        {
            get { return items[key]; }
            set
            {
                // The change is registered before the write, so the recorded state is the one
                // before it, whether the setter replaces a value or adds a key.
                Changing();
                items[key] = value;
            }
        }

        public Dictionary<TKey, TValue>.KeyCollection Keys
        {
            get { return items.Keys; }
        }

        public Dictionary<TKey, TValue>.ValueCollection Values
        {
            get { return items.Values; }
        }

        ICollection<TKey> IDictionary<TKey, TValue>.Keys
        {
            get { return items.Keys; }
        }

        ICollection<TValue> IDictionary<TKey, TValue>.Values
        {
            get { return items.Values; }
        }

        public int Count
        {
            get { return items.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public void Add(TKey key, TValue value)
        {
            Changing();
            items.Add(key, value);
        }

        public void Add(KeyValuePair<TKey, TValue> item)
        {
            Add(item.Key, item.Value);
        }

        public bool Remove(TKey key)
        {
            // A missing key returns false without registering, so a remove that does nothing
            // leaves the open command untouched.
            if (!items.ContainsKey(key))
                return false;
            Changing();
            return items.Remove(key);
        }

        public bool Remove(KeyValuePair<TKey, TValue> item)
        {
            // Removes only when both key and value match, using the dictionary's key comparison
            // and the default equality for the value.
            return ((ICollection<KeyValuePair<TKey, TValue>>)items).Contains(item) && Remove(item.Key);
        }

        public void Clear()
        {
            // Clearing an empty dictionary registers nothing.
            if (items.Count == 0)
                return;
            Changing();
            items.Clear();
        }

        public bool ContainsKey(TKey key)
        {
            return items.ContainsKey(key);
        }

        public bool Contains(KeyValuePair<TKey, TValue> item)
        {
            return ((ICollection<KeyValuePair<TKey, TValue>>)items).Contains(item);
        }

        public bool TryGetValue(TKey key, out TValue value)
        {
            return items.TryGetValue(key, out value);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<TKey, TValue>>)items).CopyTo(array, arrayIndex);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        /// <summary>
        /// Called before every change: the first change in an open command keeps a copy of the
        /// dictionary as it was.
        /// </summary>
        private void Changing()
        {
            // Outside an open command, changes are not recorded and cannot be undone.
            if (isUndoRedo && UndoRedoManager.IsCommandActive)
            {
                // The copy is shallow, so values of reference type are shared, and changes made
                // inside such a value are not undone with the dictionary.
                UndoRedoManager.Register(this, () => new Change<Dictionary<TKey, TValue>>(new Dictionary<TKey, TValue>(items)));
            }
        }

        /// <summary>
        /// At commit the current contents become NewState, so a command that changed the dictionary
        /// several times keeps its first old state and its final new state.
        /// </summary>
        void IUndoRedoMember.OnCommit(object change)
        {
            ((Change<Dictionary<TKey, TValue>>)change).NewState = new Dictionary<TKey, TValue>(items);
        }

        void IUndoRedoMember.OnUndo(object change)
        {
            // Undo and redo install a fresh copy rather than the stored state itself. Later edits
            // then cannot alter OldState or NewState, and the same change can be undone and redone
            // again.
            items = new Dictionary<TKey, TValue>(((Change<Dictionary<TKey, TValue>>)change).OldState);
        }

        void IUndoRedoMember.OnRedo(object change)
        {
            items = new Dictionary<TKey, TValue>(((Change<Dictionary<TKey, TValue>>)change).NewState);
        }
    }
}
