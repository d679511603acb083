// class Command

using System.Collections.Generic;

namespace ControlBase.CaldeLin
{
    /// <summary>
    /// One step of the history: the members a command changed, each with its change, in the order
    /// they were first changed.
    /// </summary>
    internal class Command
    {
        private readonly List<IUndoRedoMember> members = new List<IUndoRedoMember>();
        private readonly Dictionary<IUndoRedoMember, object> changes = new Dictionary<IUndoRedoMember, object>();

        public Command(string caption)
        {
            Caption = caption;
        }

        public string Caption { get; private set; }

        public bool HasChanges
        {
            get { return members.Count > 0; }
        }

        public bool Contains(IUndoRedoMember member)
        {
            return changes.ContainsKey(member);
        }

        public void Add(IUndoRedoMember member, object change)
        {
            members.Add(member);
            changes.Add(member, change);
        }

        public void Commit()
        {
            foreach (IUndoRedoMember member in members)
            {
                member.OnCommit(changes[member]);
            }
        }

        /// <summary>
        /// Puts every member back as it was before the command, last changed first.
        /// </summary>
        public void Undo()
        {
            for (int i = members.Count - 1; i >= 0; i--)
            {
                members[i].OnUndo(changes[members[i]]);
            }
        }

        public void Redo()
        {
            foreach (IUndoRedoMember member in members)
            {
                member.OnRedo(changes[member]);
            }
        }
    }
}
