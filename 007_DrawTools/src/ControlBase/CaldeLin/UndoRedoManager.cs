// class UndoRedoManager

using System;
using System.Collections.Generic;

namespace ControlBase.CaldeLin
{
    /// <summary>
    /// Undo and redo for the job. Changes to UndoRedo and UndoRedoList members made between Start
    /// and Commit form one command of the history; Undo puts the members back as they were before
    /// the last command, Redo applies it again. A Start while a command is open joins that command,
    /// and only the outermost Commit ends it. Members changed while no command is open are changed
    /// without history.
    /// </summary>
    public static class UndoRedoManager
    {
        private static readonly object sync = new object();
        private static readonly List<Command> undoStack = new List<Command>();
        private static readonly List<Command> redoStack = new List<Command>();
        private static Command currentCommand;
        private static int depth;

        /// <summary>
        /// The command last added to the history, while it is the most recent one.
        /// </summary>
        private static Command lastCommitted;

        public static bool IsCommandActive
        {
            get { return currentCommand != null; }
        }

        /// <summary>
        /// False while a command is open.
        /// </summary>
        public static bool CanUndo
        {
            get { lock (sync) { return currentCommand == null && undoStack.Count > 0; } }
        }

        public static bool CanRedo
        {
            get { lock (sync) { return currentCommand == null && redoStack.Count > 0; } }
        }

        /// <summary>
        /// Names of the commands that can be undone, the next one first.
        /// </summary>
        public static IEnumerable<string> UndoCommands
        {
            get { return Captions(undoStack); }
        }

        /// <summary>
        /// Names of the commands that can be redone, the next one first.
        /// </summary>
        public static IEnumerable<string> RedoCommands
        {
            get { return Captions(redoStack); }
        }

        public static CommandTransaction Start(string commandCaption)
        {
            return Start(commandCaption, false);
        }

        /// <summary>
        /// Opens a command. With nested set the caller expects commands started inside it; they
        /// join it, as every Start inside an open command does.
        /// </summary>
        public static CommandTransaction Start(string commandCaption, bool nested)
        {
            lock (sync)
            {
                if (currentCommand == null)
                {
                    currentCommand = new Command(commandCaption);
                    depth = 0;
                }
                depth++;
                return new CommandTransaction(currentCommand, depth);
            }
        }

        /// <summary>
        /// Start for a command run while the drawing is locked; the lock is taken by the caller
        /// when it works out the first argument.
        /// </summary>
        public static CommandTransaction StartAndLock(bool locked, string commandCaption)
        {
            return Start(commandCaption);
        }

        /// <summary>
        /// Ends the open command (the innermost Start of it) and, once the outermost Start is
        /// ended, adds it to the history when it changed anything. The redo history is then
        /// dropped.
        /// </summary>
        public static void Commit()
        {
            lock (sync)
            {
                if (currentCommand == null)
                    return;
                if (--depth > 0)
                    return;

                Command command = currentCommand;
                currentCommand = null;
                lastCommitted = null;
                if (command.HasChanges)
                {
                    command.Commit();
                    undoStack.Add(command);
                    redoStack.Clear();
                    lastCommitted = command;
                }
            }
        }

        /// <summary>
        /// Commit for a command run while the drawing is locked; the caller frees the lock when it
        /// works out the argument.
        /// </summary>
        public static void CommitAndUnlock(bool unlocked)
        {
            Commit();
        }

        /// <summary>
        /// Ends the open command without keeping it: the outermost Start puts back every member it
        /// changed. Cancelling a Start made inside another leaves the changes to the outer one.
        /// </summary>
        public static void Cancel()
        {
            lock (sync)
            {
                if (currentCommand == null)
                    return;
                if (--depth > 0)
                    return;

                Command command = currentCommand;
                currentCommand = null;
                command.Undo();
            }
        }

        public static void CancelAndUnlock(bool unlocked)
        {
            Cancel();
        }

        /// <summary>
        /// Commits when success is true, cancels otherwise.
        /// </summary>
        public static void Close(bool success)
        {
            if (success)
                Commit();
            else
                Cancel();
        }

        public static void CloseAndUnlock(bool unlocked, bool success)
        {
            Close(success);
        }

        /// <summary>
        /// Takes back the last command; does nothing while a command is open or when there is
        /// nothing to undo.
        /// </summary>
        public static void Undo()
        {
            lock (sync)
            {
                if (currentCommand != null || undoStack.Count == 0)
                    return;
                Command command = undoStack[undoStack.Count - 1];
                undoStack.RemoveAt(undoStack.Count - 1);
                command.Undo();
                redoStack.Add(command);
                lastCommitted = null;
            }
        }

        /// <summary>
        /// Applies again the last command undone; does nothing while a command is open or when
        /// there is nothing to redo.
        /// </summary>
        public static void Redo()
        {
            lock (sync)
            {
                if (currentCommand != null || redoStack.Count == 0)
                    return;
                Command command = redoStack[redoStack.Count - 1];
                redoStack.RemoveAt(redoStack.Count - 1);
                command.Redo();
                undoStack.Add(command);
                lastCommitted = null;
            }
        }

        /// <summary>
        /// Forgets every command that can be undone or redone; the members keep their values.
        /// </summary>
        public static void ClearHistory()
        {
            lock (sync)
            {
                undoStack.Clear();
                redoStack.Clear();
                lastCommitted = null;
            }
        }

        /// <summary>
        /// Forgets the command just committed, so its changes stay but cannot be undone. Earlier
        /// commands can still be undone. Nothing happens when the last Commit changed nothing.
        /// </summary>
        public static void ClearRecentHistory()
        {
            lock (sync)
            {
                if (lastCommitted != null && undoStack.Count > 0 && undoStack[undoStack.Count - 1] == lastCommitted)
                {
                    undoStack.RemoveAt(undoStack.Count - 1);
                }
                lastCommitted = null;
            }
        }

        /// <summary>
        /// Called before a member changes: the first change of the member in the open command gets
        /// its change record. Nothing is recorded while no command is open.
        /// </summary>
        internal static void Register(IUndoRedoMember member, Func<object> createChange)
        {
            lock (sync)
            {
                if (currentCommand != null && !currentCommand.Contains(member))
                {
                    currentCommand.Add(member, createChange());
                }
            }
        }

        /// <summary>
        /// Cancels a command left open by a block that did not commit or cancel it.
        /// </summary>
        internal static void CancelOpen(object command, int level)
        {
            lock (sync)
            {
                while (currentCommand != null && currentCommand == command && depth >= level)
                {
                    Cancel();
                }
            }
        }

        private static List<string> Captions(List<Command> stack)
        {
            lock (sync)
            {
                List<string> captions = new List<string>(stack.Count);
                for (int i = stack.Count - 1; i >= 0; i--)
                {
                    captions.Add(stack[i].Caption);
                }
                return captions;
            }
        }
    }
}
