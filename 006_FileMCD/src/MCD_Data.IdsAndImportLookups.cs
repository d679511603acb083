using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CommonSettings;
using CommonSettings.Files;

namespace File_MCD
{
    /// <summary>
    /// The main program's part of MCD_Data: undo mode, settings, the point table, IDs, surfaces
    /// and the lookups used while importing. MCD_Data.cs is shared with the Utility program.
    /// </summary>
    public partial class MCD_Data : IDisposable
    {
        // ID 0 means "no ID given", so the first NextId / NextLayerId is 1.
        protected const long _firstId = 0;
        protected const long _firstLayerId = 0;

        public bool IsUndoRedo = true;
        public CurrentSettings PgmSet;
        public SerializationEventArgs sea;
        public ushort OpenId;
        public ushort fileID;
        public byte VersionInternal;
        public StreamWriter memtwtr;
        public StreamReader memtr;
        // Release 1 files hold coordinates relative to this shift.
        public double shifte;
        public double shiftn;

        public long LastId = _firstId;
        public long LastLayerId = _firstLayerId;

        public ControlBase.CaldeLin.UndoRedoDictionary<uint, MCfilept> MCpointlist;
        public MCSurfaces SurfaceData;
        public MCjobdata MCjob;

        // Lookups used while importing DXF/AS5 entities, keyed by position text.
        public Dictionary<string, uint> PointList2D;
        public Dictionary<string, uint> PointList3D;
        // Layers that carried 3D faces during an import; a surface is rebuilt for each.
        private List<string> surfaceNames;

        public MCD_Data(bool isUndoRedo)
        {
            IsUndoRedo = isUndoRedo;
            MChead = new MCheader();
            MCpointlist = new ControlBase.CaldeLin.UndoRedoDictionary<uint, MCfilept>(isUndoRedo);
            MCsymbollist = new ArrayList();
            MClinestylelist = new ArrayList();
            SurfaceData = new MCSurfaces();
        }

        public bool IsReleaseOne
        {
            get { return release == 1; }
        }

        public bool IsReleaseTwo
        {
            get { return release == 2; }
        }

        /// <summary>
        /// Returns a new entity ID, one past the last given.
        /// </summary>
        public long NextId()
        {
            return ++LastId;
        }

        /// <summary>
        /// Returns a new layer ID, one past the last given.
        /// </summary>
        public long NextLayerId()
        {
            return ++LastLayerId;
        }

        /// <summary>
        /// Sets the last IDs given, so new entities and layers are numbered after them.
        /// </summary>
        public void ResetIDs(long lastId, long lastLayerId)
        {
            LastId = lastId;
            LastLayerId = lastLayerId;
        }

        /// <summary>
        /// Creates empty import lookups (2D and 3D position keys, surface layer names).
        /// </summary>
        public void NewPointLists()
        {
            PointList2D = new Dictionary<string, uint>();
            PointList3D = new Dictionary<string, uint>();
            surfaceNames = new List<string>();
        }

        /// <summary>
        /// Creates the import lookups only where they are missing.
        /// </summary>
        public void CheckForPointLists()
        {
            if (PointList2D == null || PointList3D == null || surfaceNames == null)
            {
                NewPointLists();
            }
        }

        /// <summary>
        /// Drops the import lookups once an import is done.
        /// </summary>
        public void ClearTemporaryLists()
        {
            PointList2D = null;
            PointList3D = null;
            surfaceNames = null;
        }

        /// <summary>
        /// Records a layer name that holds surface faces; each name is kept once.
        /// </summary>
        public void SetSurfaceName(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return;
            }
            if (surfaceNames == null)
            {
                surfaceNames = new List<string>();
            }
            if (!surfaceNames.Contains(name))
            {
                surfaceNames.Add(name);
            }
        }

        public bool IsSurfaceListInUse
        {
            get { return surfaceNames != null && surfaceNames.Count > 0; }
        }

        public List<string> GetSurfaceLayerNames()
        {
            return surfaceNames == null ? new List<string>() : new List<string>(surfaceNames);
        }

        /// <summary>
        /// Releases the read and write streams.
        /// </summary>
        public virtual void Final()
        {
            if (memr != null)
            {
                memr.Close();
                memr = null;
            }
            if (memtr != null)
            {
                memtr.Close();
                memtr = null;
            }
            if (mem != null)
            {
                mem.Dispose();
                mem = null;
            }
            memwtr = null;
            memtwtr = null;
        }

        public void Dispose()
        {
            Final();
        }
    }
}
