// class UndoRedo

using System.Collections.Generic;

namespace ControlBase.CaldeLin
{
    /// <summary>
    /// A value whose changes inside an UndoRedoManager command are undone and redone with it.
    /// </summary>
    public class UndoRedo<T> : IUndoRedoMember
    {
        private T tValue;

        public UndoRedo()
        {
        }

        public UndoRedo(T defaultValue)
        {
            tValue = defaultValue;
        }

        /// <summary>
        /// Setting the value it already has records nothing.
        /// </summary>
        public T Value
        {
            get { return tValue; }
            set
            {
                if (EqualityComparer<T>.Default.Equals(tValue, value))
                    return;
                if (UndoRedoManager.IsCommandActive)
                {
                    T oldValue = tValue;
                    UndoRedoManager.Register(this, () => new Change<T>(oldValue));
                }
                tValue = value;
            }
        }

        void IUndoRedoMember.OnCommit(object change)
        {
            ((Change<T>)change).NewState = tValue;
        }

        void IUndoRedoMember.OnUndo(object change)
        {
            tValue = ((Change<T>)change).OldState;
        }

        void IUndoRedoMember.OnRedo(object change)
        {
            tValue = ((Change<T>)change).NewState;
        }
    }
}
