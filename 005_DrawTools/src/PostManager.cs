using System;
using Base.Interfaces;
using CommonSettings;
using ControlBase.CaldeLin;

namespace DrawTools
{
    /// <summary>
    /// Handle control post commands and sent messages to the calling control.
    /// </summary>
    public class PostManager : IDisposable
    {
        private bool disposed;
        private bool closed;
        /// <summary>
        /// Commands posted without an explicit parent id use this id until SetParentID changes it.
        /// </summary>
        private int controlID = 100;
        private string lastCommand = "";
        /// <summary>
        /// Every command and posted object waits in this bag until the host window reads it.
        /// </summary>
        private PostCommandConcurrentBag PostCommandsBag = new PostCommandConcurrentBag();
        private CurrentSettings PgmSet;
        /// <summary>
        /// Prepare this object as like a constructor.
        /// </summary>
        public PostManager(CurrentSettings settings)
            : base()
        {
            PgmSet = settings;
            Clear(true);
        }

        /// <summary>
        /// Override function for IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Close();
                }
            }
            disposed = true;
        }
        /// <summary>
        ///  Override for IDisposable
        /// </summary>
        public void Close()
        {
            try
            {
                // Closed is set before clearing, so any posting that runs at the same time is
                // ignored from this point on.
                closed = true;

                Clear();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Remove all items from collection, but do not create a new collection.
        /// </summary>
        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// Number of items in container.
        /// </summary>
        public int Count()
        {
            if (PostCommandsBag == null || closed)
                return 0;
            else
                return PostCommandsBag.Count;
        }
        /// <summary>
        /// Remove all items from container.
        /// </summary>
        /// <param name="create">True will create.</param>
        public void Clear(bool create)
        {
            // The create argument is ignored, and the same bag is always emptied.
            PostCommandsBag.Clear();
        }
        /// <summary>
        /// Client callers may need a unique id, to receive back commands.
        /// It is not required, use it only if necessary.
        /// If this one is not set, the last one can be used in SendMessage.
        /// </summary>
        public void SetParentID(int parentid)
        {
            controlID = parentid;
        }

        /// <summary>
        /// Directly send a Windows message to interact with the calling parent.
        /// Does not use PostMessage, but instead SendMessage, 
        /// which does not return until the parent has processed the request/command.
        /// </summary>
        /// <param name="id">Identifier of this message, you create in calling program.</param>
        /// <param name="args">Data, or more command code, that can be parsed.</param>
        /// <param name="parentid">Id generated at control creation in caller.</param>
        public void SendMessage(int msgid, string args, int parentid)
        {
            // Nothing is sent once the manager is closed or if it has no settings.
            if (!closed)//must not be too early for created window
                if (PgmSet != null) { PgmSet.SendMessage(msgid, args, parentid); }
        }

        /// <summary>
        /// This uses the object reference. This stores the object, and uses the command as an indicator.
        /// Designed to move an object from one object to another, using less disk space than a file, and 
        /// without a shared use object in both objects.
        /// </summary>
        /// <param name="command">Name of what to do with objectToPost.</param>
        /// <param name="objectToPost">A reference to object to be passed between the two objects.</param>
        /// <param name="parentid">Generated unique ID of the caller, which will post this message.</param>
        public void PostCommandObject(string command, object objectToPost, int parentid)
        {
            // The object is queued first, so it is already there when the host handles the message
            // posted next.
            PostCommandsBag.Add(new PostCommand(parentid, command, objectToPost));
            PostCommand(command, parentid);
        }

        public PostCommand GetNextPostCommand()
        {
            if (!closed && (PostCommandsBag.Count > 0))
            {
                // This returns the last command from the bag without checking closed again, and it
                // returns null when there is nothing to take.
                PostCommand postCommand = PostCommandsBag.GetLastCommand();
                if (postCommand != null)
                {
                    return postCommand;
                }
            }

            return null;
        }
        /// <summary>
        /// Call this to send any new items out, for delayed processing.
        /// </summary>
        /// <returns>Zero for no commands processed. One for pachages processed, which may be zero.</returns>
        public int PostDelayedCommands(int lastID)
        {
            if (!closed && PostCommandsBag.Count > 0)
            {
                // While an undo or redo command is active, the queue is held back but still
                // reported as busy.
                if (UndoRedoManager.IsCommandActive)
                    return 1;
                PostMessage(lastID);
                return 1;//More to process still
            }
            return 0;//There are none left to process.
        }

        public void PostMessage(int parentid)
        {
            // Custom message id used to tell the host that commands are waiting.
            if (!closed) { PostMessage(0x8070, parentid); }
        }
        /// <summary>
        /// Directly send a Windows message to interact with the calling parent in a safe, asynchronous manner.
        /// Use PostMessage, which returns immediately while the parent processes the request/command.
        /// </summary>
        /// <param name="cmd">Use this custom message id generated for clients.</param>
        /// <param name="parentid">Id of this control that you generated at control creation in caller.</param>
        public void PostMessage(int cmd, int parentid)
        {
            if (!closed)//must not be too early for created window
                if (PgmSet != null)
                    PgmSet.PostMessage(cmd, parentid);
        }

        public void PostCommand(int id, int parentid, long millisecondDelay)
        {
            if (!closed)
            {
                // A redraw is not queued again while the same redraw id is already waiting, so
                // redraw requests are merged.
                if (UserMessages.IsRedrawCommand(parentid) && PostCommandsBag.Contains(parentid))
                {
                    return;
                }
                else
                {
                    if (UserMessages.IsRedrawCommand(id) && PostCommandsBag.Contains(id))
                    {
                        return;
                    }
                }
                PostCommandsBag.Add(new PostCommand(parentid, id, millisecondDelay));
                // A delay of zero notifies the host at once; a delayed command waits for
                // PostDelayedCommands.
                if (millisecondDelay == 0)
                    PostMessage(parentid);
            }
        }
        /// <summary>
        /// Put a command into the outgoing command structure.
        /// </summary>
        /// <param name="command">Name of command to send out. Use a static value as much as possible.</param>
        public void PostCommand(string command)
        {
            if (!closed)
            {
                PostCommand(command, controlID, false, 0);
            }
        }
        /// <summary>
        /// Put a command into the outgoing command structure, with a specified id, that you can use either for all messages, 
        /// or to track and handle differently.
        /// </summary>
        /// <param name="command">Name of command to send out. Use a static value as much as possible.</param>
        /// <param name="parentid">Used by the caller, parent, to determine who sent the given command out.</param>
        public void PostCommand(string command, int parentid)
        {
            if (!closed)
            {
                PostCommand(command, parentid, false, 0);
            }
        }
        /// <summary>
        /// Put a command into the outgoing command structure, with a specified id, that you can use either for all messages, 
        /// or to track and handle differently.
        /// </summary>
        /// <param name="command">Name of command to send out. Use a static value as much as possible.</param>
        /// <param name="parentid">Used by the caller, parent, to determine who sent the given command out.</param>
        public void PostCommand(string command, int parentid, bool delay, long millisecondDelay)
        {
            if (closed)
                return;

            if (string.IsNullOrEmpty(command))
                return;

            // A duplicate immediate command replaces the one waiting, so only one is queued. A
            // duplicate delayed command is dropped and the first one kept.
            if (PostCommandsBag.Contains(command))
            {
                if (!delay)
                    PostCommandsBag.RemoveIfFound(command, parentid);
                else
                    return;
            }
            if (delay)
            {
                PostCommandsBag.Add(new PostCommand(parentid, command, millisecondDelay));
            }
            else
            {
                PostCommandsBag.Add(new PostCommand(parentid, command));
                PostMessage(parentid);
            }
            lastCommand = command;
        }

        public void ProcessRenameStack()
        {
            // Rename managers are taken from the bag and run in order, stopping at the first entry
            // that is not a rename or when the bag is empty.
            while (!closed)
            {
                if (PostCommandsBag.Count > 0)
                {
                    PostCommand cmd1 = PostCommandsBag.GetLastCommandObject();
                    if (cmd1 != null && cmd1.CommandObject != null && cmd1.CommandObject.GetType() == typeof(RenameManager))
                    {
                        RenameManager rman = (RenameManager)cmd1.CommandObject;
                        rman.StartRenames("");
                        // Each rename manager is disposed here after its renames have run.
                        rman.Dispose();
                    }
                    else
                    {
                        if (cmd1 != null)
                            PostCommandsBag.Add(cmd1);
                        break;
                    }
                }
                else
                    break;
            }
        }

    }
}
