/*
 * Holds the temporary guide entities drawn over the drawing on layer -1, with a set of their IDs
 * for quick membership checks. Entities can be staged in a postback list and later swapped in by
 * LoadGuidesFromPostback. Selection IDs gathered by AddPostBackEntityId are handed out and emptied
 * by GetClearPostBackIds. Adds go through AddEntityUnique, which keeps the ID set in step with the
 * list. Draw paints only while active guides exist. Only the DrawAreaControl constructor creates
 * the lists and App, which nearly every method uses.
 */
using Base;
using DrawTools.App;
using System;
using System.Collections;
using System.Collections.Concurrent;

namespace DrawTools
{
    /// <summary>
    /// Manager all ephemeral Guide Entities, some may be drawn from layers, e.g. for enforce ortho, others
    /// such as current target
    /// </summary>
    public class GuideManager : IDisposable
    {
        protected LayerEntityList _guideEntities;
        protected DrawAreaControl dac;
        protected AppManager App;
        protected ArrayList PostBackGuideEntities, PostBackSelectionEntityIds;
        public Entity LastEntity;
        public int Count
        {
            get { if (_guideEntities != null) return _guideEntities.Count; return 0; }
        }
        /// <summary>
        /// IDs of entities in _guideEntities; only the keys matter and every value is false.
        /// ClearGuideEntity rebuilds it and ClearGuideEntities empties it.
        /// </summary>
        protected ConcurrentDictionary<long, bool> guideIDs = new ConcurrentDictionary<long, bool>();

        /// <summary>
        /// Leaves the lists and App null; of the members here, only Count, Dispose and ToString
        /// handle that state.
        /// </summary>
        public GuideManager()
        {
            dac = null;
        }

        public GuideManager(DrawAreaControl dacIn)
        {
            dac = dacIn;
            this.App = dacIn.GetApp();
            _guideEntities = new LayerEntityList();
            PostBackGuideEntities = new ArrayList();
            PostBackSelectionEntityIds = new ArrayList();
        }

        /// <summary>
        /// Disposes the guide list only; guideIDs and both postback lists are left as they are.
        /// </summary>
        public void Dispose()
        {
            if (_guideEntities != null) _guideEntities.Dispose();
            _guideEntities = null;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Dispose();
            }
        }

        public override string ToString()
        {
            string s = "Guidemanager";
            int p = 0, l = 0;
            if (_guideEntities != null)
            {
                // Types are compared exactly, so subclasses are not counted. Two points and no
                // lines give "Guidemanager 2 points".
                foreach (Entity g in _guideEntities.GraphicsListAllValid)
                    if (g.GetType() == typeof(DrawPoint)) p++;
                    else if ((g.GetType() == typeof(DrawLine) || g.GetType() == typeof(Draw2PointArc))) l++;
            }
            if (p == 0 && l == 0) return s + " Empty";
            if (l == 0) return s + " " + p.ToString() + " points";
            if (p == 0 && l != 0) return s + " " + l.ToString() + " lines/arcs";
            return s + " " + p.ToString() + " points, " + l.ToString() + " lines/arcs";

        }

        public void ResetGuideEntities(DrawControlManager dcm)
        {
            _guideEntities.SetLayerID(-1, true); // all to guides layer always

            Base.Drawing.Color penColour = App.PgmSet.GetColourSettings.GetBaseColor(MCColor.Guide);
            Base.Drawing.Color penColourDashed = App.PgmSet.GetColourSettings.GetBaseColor(MCColor.GuideDashedPen);


            // The guide pen is the tracker pen width times the paper scale, and the thin dashed
            // pen is scaled the same way.
            _guideEntities.SetPens(penColour, penColourDashed,
                App.PgmSet.GetToolSettings.TrackerPenWidth * dcm.PaperScale,
                CommonSettings.CSconstants.THIN_PEN_WIDTH * dcm.PaperScale, true); // Guides on separate layer
        }

        public void ClearGuideEntity(long id)
        {
            // Only an entity whose Final() is true is disposed. The deleted sweep and ID rebuild
            // still run when the ID is not found.
            Entity e = _guideEntities.GetEntityObjectByID(id);
            if (e != null && e.Final()) e.Dispose();

            _guideEntities.RemoveDeletedEntities();
            guideIDs.Clear();
            // The ID set is rebuilt from the remaining valid entities so ContainsEntityById
            // matches the list.
            foreach(Entity ent in _guideEntities.GraphicsListAllValid)
            {
                if (!guideIDs.ContainsKey(ent.ID)) guideIDs.TryAdd(ent.ID, false);
            }
        }

        public void ClearGuideEntities()
        {
            if (_guideEntities.Count > 0)
            {
                // Iterates a snapshot, then clears the whole list, so entities that are off layer
                // -1 or not Final are dropped from the list without being disposed.
                foreach (Entity e in _guideEntities.ToArray())
                {
                    if (e.LayerID == -1
                        && e.Final())  e.Dispose();
                }
                _guideEntities.Clear();
            }
            if (guideIDs.Count > 0)
                guideIDs.Clear();
        }

        public void ClearPostbackGuideEntities(bool clearGuides)
        {
            if (clearGuides) ClearGuideEntities();

            if (PostBackGuideEntities.Count != 0)
            {
                foreach (Entity e in PostBackGuideEntities) // dispose pending death non-guides
                {
                    // Only entities on a negative layer that report Final are disposed; the rest
                    // are just forgotten when the list is cleared.
                    if (e.LayerID < 0
                        && e.Final()) e.Dispose();
                }
                PostBackGuideEntities.Clear();
            }
        }

        public void AddPostBackGuideEntities(ArrayList entities)
        {
            // Replaces rather than appends: earlier staged entities are released first, while the
            // current guides stay.
            ClearPostbackGuideEntities(false);
            foreach (object e in entities) PostBackGuideEntities.Add(e);
        }

        public void AddPostBackEntityId(long id)
        {
            PostBackSelectionEntityIds.Add(id);
        }

        public void AddPostBackEntityId(Entity obj)
        {
            if (obj != null) AddPostBackEntityId(obj.ID);
        }

        public void AddOrUpdateEntity(Entity obj)
        {

            if (obj != null && !obj.Deleted)
            {
                obj.Invalidate();
                // AddNewGuideObject is called only for IDs not yet in guideIDs, so an entity
                // already tracked is only invalidated.
                if (!ContainsEntityById(obj.ID)) obj.AddNewGuideObject();
            }
        }

        public void AddEntityUnique(Entity obj)
        {
            AddEntityUnique(obj, false);
        }
        public void AddEntityUnique(Entity obj, bool dashed)
        {
            _guideEntities.AddEntityUnique(dac, obj);
            LastEntity = obj;
            // Dashed guides get the list's thin dashed pen through penOverride.
            if (dashed) LastEntity.penOverride = (int)_guideEntities.ThinPenDash;

            if (!guideIDs.ContainsKey(obj.ID)) guideIDs.TryAdd(obj.ID, false);
        }

        public bool ContainsEntityById(long id)
        {
            return guideIDs.ContainsKey(id);
        }

        public void LoadGuidesFromPostback()
        {
            if (PostBackGuideEntities.Count != 0)
            {
                // The current guides are cleared only when something is staged. The staged list is
                // kept, so the same entities can be loaded again.
                ClearGuideEntities();
                foreach (Entity e in PostBackGuideEntities)
                {
                    // Entities whose AddNewGuideInitial returns false are left out.
                    if (e.AddNewGuideInitial()) AddEntityUnique(e);
                }
            }

        }

        public void Draw(Base.Drawing.GraphicsObject g, DrawControlManager dcm,
            bool BitmapNotScreen)
        {
            if (_guideEntities != null && _guideEntities.CountActive > 0)
            {
                // Drawing errors are shown and logged through App instead of being thrown to the
                // paint caller.
                try
                {
                    int count = 0;
                    _guideEntities.DrawFast(g, dcm, true, true, true, BitmapNotScreen);
                    _guideEntities.DrawSelected(g, dcm, dac.SymMng, ref count, BitmapNotScreen);
                }
                catch (Exception ex) { App.ShowAndLog(ex); }
            }
        }

        /// <summary>
        /// Returns only positive IDs and empties the pending list, so 5, 0, 7 yields 5 and 7. It
        /// returns null, not an empty list, when nothing was pending.
        /// </summary>
        public ArrayList GetClearPostBackIds()
        {
            if (PostBackSelectionEntityIds.Count != 0)
            {
                ArrayList clearPostBackIds = new ArrayList();
                foreach (long id in PostBackSelectionEntityIds)
                {
                    if (id > 0L) clearPostBackIds.Add(id);
                }
                PostBackSelectionEntityIds.Clear();
                return clearPostBackIds;
            }
            return null;
        }

    }
}
