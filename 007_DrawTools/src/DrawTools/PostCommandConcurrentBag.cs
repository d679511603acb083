/*
 * Queues posted commands in arrival order for a consumer that polls for commands whose delay has
 * passed. GetLastCommand and GetLastCommandObject each scan the queue once by dequeuing and
 * re-enqueuing, and return the first ready command without, or with, an attached object. The
 * returned command leaves the queue, and skipped commands move to the back in their original
 * order. RemoveIfFound and Clear rebuild or drain the queue and reset Dirty.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DrawTools
{
	/// <summary>
	/// A container class for queued PostCommand objects.
	/// </summary>
	[ComVisible(false)]
	public class PostCommandConcurrentBag: IDisposable, IEnumerable
	{
		private bool _isDirty = false;

		private ConcurrentQueue<PostCommand> ArrayBag = new ConcurrentQueue<PostCommand>();

#region singleton framework

		public PostCommandConcurrentBag()
		{
		}

        public void Dispose()
		{
			this.Clear(true);
		}

		protected virtual void Dispose(bool disposing)
		{
			if(disposing)
			{
				this.Dispose();
			}
		}

		public bool Dirty { get { return _isDirty; } }

		public IEnumerator GetEnumerator()
		{
			return ArrayBag.GetEnumerator();
		}

		public int Count
		{
			get
			{
				return ArrayBag.Count;
			}
		}

		public IEnumerable<PostCommand> Items
		{
            get
            {
                foreach (PostCommand item in ArrayBag)
                {
                    yield return item;
                }
            }
		}

		public void CopyTo(PostCommand[] array, int index)
		{
			ArrayBag.CopyTo(array, index);
		}

		/// <summary>
		/// An empty queue yields a one-element array holding null, not an empty array.
		/// </summary>
		public PostCommand[] ToArray()
		{
			if (this.Count == 0 )
			{
				return new PostCommand[1];
			}
			
			PostCommand[] temp = new PostCommand[ArrayBag.Count];
			ArrayBag.CopyTo(temp, 0);
			return temp;
		}


		public bool Contains(PostCommand cmd)
		{
			foreach (PostCommand command in ArrayBag)
			{
				if (command.Equals(cmd))
				{
					return true;
				}
			}
			return false;
		}
		
		public bool Contains(int cmd)
		{
			foreach (PostCommand command in ArrayBag)
			{
				if (command.ID == cmd)
				{
					return true;
				}
			}
			return false;
		}
		

		/// <summary>
		/// Compares text ignoring case, unlike the two-argument overloads, which match exactly
		/// through PostCommand.Equals.
		/// </summary>
		public bool Contains(string cmd)
		{
			foreach (PostCommand command in ArrayBag)
			{
				if (string.Compare(command.Text, cmd, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return true;
				}
			}
			return false;
		}

		public bool Contains(string cmd, int id)
		{
			foreach (PostCommand command in ArrayBag)
			{
				if (command.Equals(cmd, id) && command.CommandObject == null)
				{
					return true;
				}
			}
			return false;
		}

		public bool ContainsObject(string cmd, int id)
		{
			foreach (PostCommand command in ArrayBag)
			{
				if (command.Equals(cmd, id) && command.CommandObject != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Dequeues at most Count commands. For example, with A (not ready), B (ready, no object)
		/// and C queued, it returns B and leaves C then A. A null entry is dropped and ends the
		/// scan with null.
		/// </summary>
		public PostCommand GetLastCommand()
		{
			PostCommand tempCommand = null;
			
			if (ArrayBag.Count > 0 || !ArrayBag.IsEmpty)
			{
				int i = ArrayBag.Count;

				while (i > 0)
				{
					i--;
					tempCommand = null;

					if (! ArrayBag.TryDequeue(out tempCommand))
					{
						return null;
					}


					if (tempCommand == null) { break; }

					if (tempCommand.IsReady && tempCommand.CommandObject == null)
					{
						return tempCommand;
					}

					this.Add(tempCommand);
				}
			}

			return null;
		}

		public PostCommand GetLastCommandObject()
		{
			PostCommand tempCommand = null;
			if (ArrayBag.Count > 0 || !ArrayBag.IsEmpty)
			{
				int i = ArrayBag.Count;

				while (i > 0)
				{
					i--;
					ArrayBag.TryDequeue(out tempCommand);

					if (tempCommand == null) { break; }
					
					if (tempCommand.IsReady && tempCommand.CommandObject != null)
					{
						return tempCommand;
					}

					this.Add(tempCommand);
				}					
			}

			return null;
		}

		/// <summary>
		/// Removes every command matching cmd and id that has no object, but only when one is
		/// present; matches that carry an object are kept.
		/// </summary>
		public bool RemoveIfFound(string cmd, int id)
		{
			bool result = false;
			if (this.Contains(cmd, id))
			{
				result = true;
				PostCommand[] temp = ToArray();
				
				// Clearing resets Dirty, but re-adding any remaining command sets it again.
				this.Clear(false);
				
				if (temp != null && temp.Length > 0)
				{
					foreach(PostCommand command in temp)
					{
						if (command != null && !(command.Equals(cmd, id) && command.CommandObject == null))
						{
							this.Add(command);
						}
					}
				}
			}
			
			return result;
		}


		/// <summary>
		/// Each add marks the bag Dirty until the next Clear.
		/// </summary>
		public void Add(PostCommand item)
		{
			ArrayBag.Enqueue(item);
			_isDirty = true;
		}

		public bool Clear()
		{
			return Clear(false);
		}

		/// <summary>
		/// Drains by repeated dequeue; destroy has no effect and no command is disposed.
		/// </summary>
		public bool Clear(bool destroy)
		{
			bool result = ArrayBag.Count > 0;
			PostCommand command = null;

			while (ArrayBag.Count > 0 || !ArrayBag.IsEmpty)
			{
				ArrayBag.TryDequeue(out command);
			}

			_isDirty = false;
			return result;
		}
#endregion
	}
}
