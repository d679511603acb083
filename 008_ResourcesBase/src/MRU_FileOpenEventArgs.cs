/*
 * Event arguments carrying one file name, fixed by the constructor and exposed read-only through
 * FileName.
 */
using System;

namespace ResourcesBase
{
    public class MRU_FileOpenEventArgs : EventArgs
    {
        private string fileName;

        public MRU_FileOpenEventArgs(string fileName)
        {
            this.fileName = fileName;
        }

        public string FileName
        {
            get
            {
                return fileName;
            }
        }
    }
}
