/*
 * Describes a command addressed to a control, given as text or as a numeric ID, optionally
 * carrying an object or a delayed start time; IsReady reports whether that time has passed.
 */
using System;
using System.Runtime.InteropServices;

namespace DrawTools
{
	[ComVisible(false)]
	public class PostCommand
	{
		private int commandID;
		private string command;
		private object postObject;
		/// <summary>
		/// Start time in DateTime ticks; 0 means the command is ready at once.
		/// </summary>
		private long tickstoStart;

		int controlID = 100;

		public PostCommand(int parent, string commandToExecute)
		{
			controlID = parent;
			command = commandToExecute;
		}

		/// <summary>
		/// A delay of 0 becomes 200 ms. Each millisecond is 10,000 ticks, so 200 ms adds 2,000,000
		/// ticks. If the arithmetic throws, the command is ready at once.
		/// </summary>
		public PostCommand(int parent, string commandToExecute, long delayMilliSecs)
		{
			controlID = parent;
			command = commandToExecute;

			if (delayMilliSecs == 0)
			{
				delayMilliSecs = 200;
			}

			try
			{
				this.tickstoStart = DateTime.Now.Ticks + (delayMilliSecs * 10000);
			}
			catch
			{
				this.tickstoStart = 0;
			}
		}

		/// <summary>
		/// Here a zero delay is kept, so the command becomes ready as soon as the clock passes its
		/// creation time.
		/// </summary>
		public PostCommand(int parent, int id, long delayMilliSecs)
		{
			controlID = parent;
			commandID = id;
			
			try
			{
				this.tickstoStart = DateTime.Now.Ticks + (delayMilliSecs * 10000);
			}
			catch
			{
				this.tickstoStart = 0;
			}
		}

		public PostCommand(int parent, string commandToExecute, object obj)
		{
			controlID = parent;
			command = commandToExecute;
			this.postObject = obj;
		}

		public bool IsReady
		{
			get
			{
				if (this.tickstoStart != 0)
				{
					return (this.tickstoStart < DateTime.Now.Ticks);
				}

				return true;
			}
		}

		public string Text
		{
			get
			{
				return this.command;
			}
		}

		public int ID
		{
			get
			{
				return this.controlID;
			}
		}

		public object CommandObject
		{
			get
			{
				return this.postObject;
			}
		}

		/// <summary>
		/// Matches on control ID and command text only; the numeric command ID and the attached
		/// object are ignored.
		/// </summary>
		public bool Equals(PostCommand data)
		{
			return (data.controlID == controlID && data.command == command);
		}

		public bool Equals(string cmd, int id)
		{
			return (id == controlID && cmd == command);
		}

		public override String ToString()
		{
			return command != null ? command : commandID.ToString();
		}
	}
}
