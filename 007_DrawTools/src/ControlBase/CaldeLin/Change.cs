// class Change

namespace ControlBase.CaldeLin
{
    /// <summary>
    /// What one command did to one member: its state before the command's first change to it and
    /// its state when the command was committed.
    /// </summary>
    internal class Change<TState>
    {
        public TState OldState;
        public TState NewState;

        public Change(TState oldState)
        {
            OldState = oldState;
        }
    }
}
