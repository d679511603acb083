/*
 * Keeps a shared static list of integer thread identifiers and a running flag; CloseAllThreads
 * clears the flag and waits for the list to be emptied through RemoveThread.
 */
using System.Collections;
using System.Runtime.InteropServices;
using System.Threading;
using ResourcesBase;

namespace DrawTools.App
{
    [ComVisible(false)]
    public class ThreadManager
    {
        
        static public ArrayList threads = new ArrayList();
        static public bool isRunning = true;

        static public void AddThread(int thread)
        {
            threads.Add(thread);

        }

        static public void RemoveThread(int thread)
        {
            threads.Remove(thread);
        }

        static public void CloseAllThreads()
        {
            isRunning = false;
            int count = 0;
            // Polls every 100 ms and gives up after 100 rounds, about ten seconds, even if entries
            // remain.
            do
            {
                count++;
                Thread.Sleep(100);
            }
            while (threads.Count > 0 && count < 100);
        }

    }
}
