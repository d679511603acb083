/*
 * Holds what is needed to launch a process: name, arguments, working directory and whether to wait
 * for it; the three-argument constructor sets Wait to false, and the four-argument one takes it
 * from the caller.
 */
using System.Runtime.InteropServices;



namespace Base
{
    [ComVisible(false)]
    public class ProcessManager
    {

        public string ProcessName { get; set; }
        public string Arguments { get; set; }

        public string WorkingDirectory { get; set; }
        public bool  Wait { get; set; }

        public ProcessManager() { }
        public ProcessManager(string name, string args, string workingdir)
        {
            ProcessName = name; Arguments = args; WorkingDirectory = workingdir;
            Wait = false;
        }
        public ProcessManager(string name, string args, string workingdir, bool wait)
        {
            ProcessName = name; Arguments = args; WorkingDirectory = workingdir;
            Wait = wait;
        }
        
    }
}
