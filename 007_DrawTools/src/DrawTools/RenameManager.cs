/*
 * Queues rename and field-change tasks, then applies them to the drawing area's managers in the
 * order they were added. Each AddTask call adds one entry to RenameEntities, one to TargetEntities
 * and two to RenameList, so task n finds its pair at RenameList indexes 2n and 2n+1. The three
 * lists must be appended and cleared together to stay aligned. StartRenames walks the queue and
 * dispatches on task kind: job renames go to DgsMng and DocMng, and surface changes go to MCDMng.
 * A drawing area must be set, through the constructor or SetDac, before StartRenames reaches a
 * recognised task.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using DrawTools.Symbols;
using SymbolTools;

namespace DrawTools
{
    [ComVisible(false)]
    public class RenameManager : System.IDisposable
    {
        private bool disposed = false;  // To detect redundant calls
        private DrawAreaControl dac;
        private CommonSettings.CurrentSettings pgmset;

		/// <summary>
		/// Flat list of name pairs, two entries per task: first the old name or field name, then
		/// the new name or value.
		/// </summary>
		public  ArrayList RenameList = new ArrayList(16);
		/// <summary>
		/// Task kind for each queued task; StartRenames matches it against fixed strings and passes
		/// over kinds it does not know.
		/// </summary>
		public  ArrayList RenameEntities = new ArrayList(16);
		/// <summary>
		/// Target for each task, aligned with RenameEntities; point and field tasks act only when
		/// it equals Surface.
		/// </summary>
		public  ArrayList TargetEntities = new ArrayList(16);
        public  bool Posted;

        public RenameManager()
        {
        }

        public RenameManager(DrawAreaControl drawarea)
        {
            dac = drawarea;
            pgmset = drawarea.GetApp().PgmSet;
        }

        public RenameManager(CommonSettings.CurrentSettings pset)
        {
            // With no drawing area, StartRenames cannot dispatch recognised tasks until SetDac
            // supplies one.
            dac = null;
            pgmset = pset;
        }
        
        #region " IDisposable Support "
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                {
                    // Close swallows any exception from clearing, so disposal does not throw.
                    Close();
                }
            }
            this.disposed = true;
        }
        #endregion

        public void Close()
        {
            try {
                Clear(); }
            catch {}
        }

        public void Clear() { Clear(false); }

        public int Count()
        {
            return this.RenameEntities.Count;
        }

        public void Clear(bool flag1)
        {
            if(this.RenameList != null) this.RenameList.Clear();
            if(this.RenameEntities != null) this.RenameEntities.Clear();
            if(this.TargetEntities != null) this.TargetEntities.Clear();
        }
        
        public void SetDac(DrawAreaControl data, bool posted)
        {
            SetDac(data);
            Posted = posted;
        }

        public void SetDac(DrawAreaControl data)
        {
            this.dac = data;
            // Settings are re-read from the new area's application so they stay tied to that area.
            this.pgmset = this.dac.GetApp().PgmSet;
        }

        public void AddTask(string oldName, string newName, string func, string target)
        {
			this.RenameList.Add(oldName);
			this.RenameList.Add(newName);
			this.RenameEntities.Add(func);
			this.TargetEntities.Add(target);
        }

        public void StartRenames(string func)
        {
			string oldName; string newName; string entity;
			string fieldName; string fieldValue; string newValue;
            string fullPath;
			
			for (int n = 0; n < this.RenameEntities.Count; n++)
			{
				// Each task owns two RenameList slots, so the third task (n = 2) reads indexes 4
				// and 5.
				int k = n * 2;
				entity = (string)this.RenameEntities[n];

				switch (entity)
				{
					case "Rename.Job":
						oldName = (string)this.RenameList[k];
						newName = (string)this.RenameList[k + 1];

                        fullPath = this.dac.DgsMng.FileRename(oldName, newName);
                        // The document's file name is updated only when FileRename returns a
                        // non-empty path.
                        if (!String.IsNullOrEmpty(fullPath))
                            this.dac.DocMng.SetFileName(fullPath);
                        break;
                        
					case "PointRename":
						oldName = (string)this.RenameList[k];
						newName = (string)this.RenameList[k + 1];
                        if (((string)this.TargetEntities[n]) == "Surface")
                        {
                            // Surface points are renamed only for Surface targets; other targets
                            // leave the task with no effect.
                            this.dac.MCDMng.RenameSurfacePoints(oldName, newName); 
                        }
						break;

                    case "StringModify":
						fieldName = (string)this.RenameList[k];
						newValue = (string)this.RenameList[k + 1];

                        if (((string)this.TargetEntities[n]) == "Surface")
                        {
                            this.dac.MCDMng.RenameSurfaceSelection(fieldName, newValue);
                        }
                        break;

                    case "PointSelection":
						fieldName = (string)this.RenameList[k];
						fieldValue = (string)this.RenameList[k + 1];

                        if (((string)this.TargetEntities[n]) == "Surface")
                        {
                            this.dac.MCDMng.RenameSurfaceSelection(fieldName, fieldValue);
                        }
                        break;

                    default:
                        break;
                }
            }
        }

    }
}
