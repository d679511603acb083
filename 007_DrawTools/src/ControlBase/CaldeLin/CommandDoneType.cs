// enum CommandDoneType

namespace ControlBase.CaldeLin
{
    /// <summary>
    /// Commit is 0, Undo 1 and Redo 2, matching by name the three IUndoRedoMember callbacks.
    /// </summary>
    public enum CommandDoneType
    {
        Commit,
        Undo,
        Redo
    }
}
