/*
 * Event data that carries a single file name, fixed at construction and exposed read-only.
 */
using System;

namespace ResourcesBase
{
	public class ToolBarOpenEventArgs : EventArgs
	{
		private string fileName;

		public ToolBarOpenEventArgs(string fileName)
		{
			this.fileName = fileName;
		}

		public string FileName
		{
			get { return this.fileName; }
		}
	}
}
