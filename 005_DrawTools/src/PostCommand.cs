/*
 * Represents a command to be run later for a control, identified by the control ID and either
 * command text or a numeric command ID, with an optional payload and an optional earliest start
 * time. The start time is stored in DateTime ticks, and IsReady compares it against the clock;
 * commands built without a delay, or whose time could not be computed, are ready at once.
 */
using System;

namespace DrawTools
{
    public class PostCommand  
    {
        private int commandID;
        private string command;
        private object postObject;
        private long tickstoStart = 0;
        /// <summary>
        /// The default 100 is overwritten by each constructor with the parent value.
        /// </summary>
        private int controlID = 100;

        public PostCommand(int parent, string commandToExecute)
        {
            this.controlID = parent;
            this.command = commandToExecute;
        }

        public PostCommand(int parent, string commandToExecute, long delayMilliSecs) 
        {
            this.controlID = parent;
            this.command = commandToExecute;

            // Only this constructor turns a zero delay into 200 ms; the ID-based one keeps zero,
            // which puts the start time at the moment of creation.
            if (delayMilliSecs == 0)
            {
                delayMilliSecs = 200;
            }

            try
            {
                // One millisecond is 10,000 ticks, so a 200 ms delay adds 2,000,000 ticks; if the
                // computation throws, the start time falls back to 0, meaning ready at once.
                this.tickstoStart = DateTime.Now.Ticks + (delayMilliSecs * 10000);
            }
            catch
            {
                this.tickstoStart = 0;
            }
        }

        public PostCommand(int parent, int id, long delayMilliSecs)
        {            
            this.controlID = parent;
            this.commandID = id;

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
            this.controlID = parent;
            this.command = commandToExecute;
            this.postObject = obj;
        }

        #region Properties
        /// <summary>
        /// A zero start time means no delay; otherwise the command is ready once the clock has
        /// passed the stored tick count.
        /// </summary>
        public bool IsReady { get { if (this.tickstoStart != 0) return this.tickstoStart < DateTime.Now.Ticks; else return true; } }
        public string Text { get { return this.command; } }
        public int ID { get { return this.controlID; } }
        public object CommandObject { get { return this.postObject; } }
        #endregion

        public bool Equals(PostCommand data)
        {
            // Compares only control ID and command text; commandID, payload and start time are
            // ignored, so two ID-based commands for the same control compare equal because both
            // texts are null.
            return data.controlID == this.controlID && data.command == this.command;
        }

        public bool Equals(string cmd, int id)
        {
            return id == this.controlID && cmd == this.command;
        }

        /// <summary>
        /// Returns the command ID when the command was created from an ID and has no text.
        /// </summary>
        public override string ToString()
        {
            return this.command != null ? this.command : this.commandID.ToString();
        }
    }
}
