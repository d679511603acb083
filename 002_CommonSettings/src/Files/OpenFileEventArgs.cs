/*
 * Reports the outcome of opening a file: its name, whether opening succeeded, and whether it
 * should go in the recent-files list. All three are fixed at construction.
 */
namespace CommonSettings.Files
{
    public class OpenFileEventArgs : System.EventArgs
    {
        private string fileName;
        private bool success;
        /// <summary>
        /// Defaults to true, so the two-argument constructor always asks for the file to be added
        /// to the recent list.
        /// </summary>
        private bool _addToMRU = true;

        public OpenFileEventArgs(string fileName, bool success)
        {
            this.fileName = fileName;
            this.success = success;
        }

        public OpenFileEventArgs(string fileName, bool success, bool addtomru)
        {
            this.fileName = fileName;
            this.success = success;
            _addToMRU = addtomru;
        }

        public string FileName
        {
            get { return fileName; }
        }

        public bool Succeeded
        {
            get { return success; }
        }

        public bool AddToMRU
        {
            get { return _addToMRU; }
        }
    }
}
