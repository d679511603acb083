// interface IUndoRedoMember

namespace ControlBase.CaldeLin
{
    /// <summary>
    /// Each callback receives the change as an untyped object, so implementers must cast it.
    /// </summary>
    public interface IUndoRedoMember
    {
        void OnCommit(object change);
        void OnUndo(object change);
        void OnRedo(object change);
    }
}
