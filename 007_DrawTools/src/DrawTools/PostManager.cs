/*
 * Queues commands, given as a name or a numeric id, optionally with an attached object or a delay,
 * in a PostCommandConcurrentBag, and signals the settings object through PostMessage so a consumer
 * can later pull them with GetNextPostCommand. Redraw ids and repeated command names are
 * de-duplicated before queuing. Once Close sets closed, Count reports 0 and SendMessage,
 * PostMessage and the PostCommand overloads do nothing. ProcessRenameStack drains queued
 * RenameManager objects and runs them.
 */
using CommonSettings;
using System;
using System.Runtime.InteropServices;
using ControlBase;

namespace DrawTools
{
    [ComVisible(false)]
    public class PostManager : IDisposable
    {
        // Flag: Has Dispose already been called?
        private bool disposed;
        /// <summary>
        /// Set only by Close; nothing shown clears it, so a closed manager stays closed.
        /// </summary>
        private bool closed;
        private CurrentSettings PgmSet;
        /// <summary>
        /// Parent id used by PostCommand(string) until SetParentID replaces it.
        /// </summary>
        private int controlID = 100;
        private string lastCommand = "";

        private PostCommandConcurrentBag PostCommandsBag = new PostCommandConcurrentBag();

        public PostManager(CommonSettings.CurrentSettings settings)
        {
            PgmSet = settings;
            Clear(true);
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                if(disposing){
                    Close();
                }
            }
            disposed = true;
        }

        public void Close()
        {
            try
            {
                closed = true;
                Clear();
            }
            catch
            {
            }
        }

        public void Clear()
        {
            this.Clear(false);
        }

        public int Count()
        {
            if (PostCommandsBag == null || closed)
                return 0;

            return PostCommandsBag.Count;
        }

        public void Clear(bool create)
        {
            PostCommandsBag.Clear();
        }

        public void SetParentID(int parentid)
        {
            controlID = parentid;
        }

        public void SendMessage(int msgid, string args, int parentid)
        {
            if(closed) return;
            if (PgmSet != null)
                PgmSet.SendMessage(msgid, args, parentid);
        }

        public void PostCommandObject(string command, object objectToPost, int parentid)
        {
            PostCommandsBag.Add(new PostCommand(parentid, command, objectToPost));
            PostCommand(command, parentid);
        }

        /// <summary>
        /// Returns what the bag's GetLastCommand yields, or null when the manager is closed or the
        /// bag is empty.
        /// </summary>
        public PostCommand GetNextPostCommand()
        {
            if(!closed && PostCommandsBag.Count > 0){
                PostCommand postCommand = PostCommandsBag.GetLastCommand();
                
                if(postCommand != null)
                    return postCommand;
            }

            return null;
        }

        /// <summary>
        /// Posts a message for pending commands.
        /// </summary>
        /// <param name="lastID">The lastID.</param>
        /// <returns>1 if commands are pending, otherwise 0</returns>
        public int PostDelayedCommands(int lastID)
        {
            // Reports 1 whenever commands are queued. While an undo/redo command is active, no
            // message is posted, so the queue waits for a later call.
            if (!closed && PostCommandsBag.Count > 0)
            {
                if (ControlBase.CaldeLin.UndoRedoManager.IsCommandActive)
                {
                    return 1;
                }

                PostMessage(lastID);
                return 1;
            }

            return 0;
        }

        public void PostMessage(int parentid)
        {
            if(!closed)
                PostMessage(32880, parentid);
        }

        public void PostMessage(int cmd, int parentid)
        {
            if (!closed && PgmSet != null)
                PgmSet.PostMessage(cmd, parentid);
        }

        /// <summary>
        /// Nothing is queued if either parentid or id is a redraw command already in the bag. With
        /// a delay of 0 the message is posted at once; otherwise the entry waits for a later
        /// PostDelayedCommands.
        /// </summary>
        public void PostCommand(int id, int parentid, long millisecondDelay)
        {
            if (closed) return;

            if (UserMessages.IsRedrawCommand(parentid) && PostCommandsBag.Contains(parentid))
                return;

            if (UserMessages.IsRedrawCommand(id) && PostCommandsBag.Contains(id))
                return;

            PostCommandsBag.Add(new PostCommand(parentid, id, millisecondDelay));

            if (millisecondDelay == 0)
                PostMessage(parentid);
        }

        public void PostCommand(string command)
        {
            if(!closed)
                PostCommand(command, controlID, false, 0);
        }

        public void PostCommand(string command, int parentid)
        {
            if(!closed)
                PostCommand(command, parentid, false, 0);
        }

        /// <summary>
        /// Null or empty names are ignored. A name already queued is replaced when posted without
        /// delay and kept unchanged when posted with delay. For example, posting "A" twice without
        /// delay removes the first entry if RemoveIfFound matches it with this parentid, then
        /// queues "A" again and posts another message. Posting it twice with delay drops the
        /// second.
        /// </summary>
        public void PostCommand(string command, int parentid, bool delay, long millisecondDelay)
        {
            if(closed || string.IsNullOrEmpty(command)) return;

            if (PostCommandsBag.Contains(command))
            {
                if (!delay)
                    PostCommandsBag.RemoveIfFound(command, parentid);
                else
                    return;
            }

            if (delay)
                PostCommandsBag.Add(new PostCommand(parentid, command, millisecondDelay));
            else
            {
                PostCommandsBag.Add(new PostCommand(parentid, command));
                PostMessage(parentid);
            }

            lastCommand = command;
        }

        /// <summary>
        /// Pops entries from the end while each one carries an object whose exact type is
        /// RenameManager. Each such object runs StartRenames("") and is then disposed.
        /// </summary>
        public void ProcessRenameStack()
        {
            while(!closed){
                if(PostCommandsBag.Count <= 0)
                    break;
                PostCommand postCommand = PostCommandsBag.GetLastCommandObject();
                if(postCommand != null && postCommand.CommandObject != null && postCommand.CommandObject.GetType() == typeof(RenameManager))
                {
                    RenameManager renameObj = (RenameManager)postCommand.CommandObject;
                    renameObj.StartRenames("");
                    renameObj.Dispose();
                }
                else
                {
                    // An entry of any other kind is put back so it is not lost, and the loop stops
                    // there.
                    if (postCommand != null)
                        PostCommandsBag.Add(postCommand);
                    break;
                }
            }
        }
    }
}
