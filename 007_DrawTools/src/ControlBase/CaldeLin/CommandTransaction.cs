// class CommandTransaction

using System;

namespace ControlBase.CaldeLin
{
    /// <summary>
    /// Returned by UndoRedoManager.Start. Disposing it cancels the command if it was not
    /// committed or cancelled before, so <c>using (UndoRedoManager.Start("Name")) { ...;
    /// UndoRedoManager.Commit(); }</c> undoes the changes of a block left by an exception.
    /// </summary>
    public class CommandTransaction : IDisposable
    {
        private readonly object command;
        private readonly int level;

        internal CommandTransaction(object command, int level)
        {
            this.command = command;
            this.level = level;
        }

        public void Dispose()
        {
            UndoRedoManager.CancelOpen(command, level);
        }
    }
}
