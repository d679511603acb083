using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Base;
using Base.Drawing;
using BD = Base.Drawing;

namespace DrawTools
{
	//an object to hold all guide entities and support methods to operate on them
	//alternative naming could be DrawingTools
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class GuideManager : System.IDisposable
	{
		//the list of entities that are displayed with totals
		protected LayerEntityList _guideEntities;
		protected DrawAreaControl dac;
		protected DrawTools.App.AppManager App;
		
		//client/server transfer
		protected ArrayList PostBackGuideEntities;
		protected ArrayList PostBackSelectionEntityIds; //selected entities from client NB there are no selected guide entities from server

		//exposed
		public Entity LastEntity;

		//properties
		public int Count {
			get {
				if (_guideEntities != null) {
					return _guideEntities.Count;
				}
				return 0;
			}
		}
		
		//a collection to speed up searches
		protected ConcurrentDictionary<long, bool> guideIDs = new ConcurrentDictionary<long, bool>();

		/// <summary>
		/// With this constructor _guideEntities, App and the postback lists stay null, so most
		/// members will throw. Only Count and Dispose check for null.
		/// </summary>
		public GuideManager()
		{
			dac = null;
		}
		
		public GuideManager(DrawAreaControl dacIn)
		{
			dac = dacIn;
			//we need to set-up isonewindowonly for all entities added
			this.App = dacIn.GetApp();
			_guideEntities = new LayerEntityList();
			PostBackGuideEntities = new System.Collections.ArrayList();
			PostBackSelectionEntityIds = new System.Collections.ArrayList();
		}
		
		//clean up
		public void Dispose()
		{
			//points in guideEntities to be destroyed elsewhere
			if (_guideEntities != null) {
				_guideEntities.Dispose();
			}
			_guideEntities = null;
		}

		//clean up
		protected virtual void Dispose(bool disposing)
		{
			if (disposing) {
				Dispose();
			}
		}

		public override string ToString()
		{
			string result = "Guidemanager";
			int numberPoints = 0;
			int numberLinesArcs = 0;
			if (_guideEntities != null) {
				foreach (Entity ent in _guideEntities.GraphicsListAllValid) {
					System.Type t = ent.GetType();
					if (t == typeof(DrawPoint)) {
						numberPoints++;
					} else if (t == typeof(DrawLine) || t == typeof(Draw2PointArc)) {
						numberLinesArcs++;
					} 
				}
			}
			if (numberPoints == 0 && numberLinesArcs == 0) {
				return result + " Empty";
			} else if (numberLinesArcs == 0) {
				return result + " " + numberPoints.ToString() + " points";
			} else if (numberPoints == 0 && numberLinesArcs != 0) {
				return result + " " + numberLinesArcs.ToString() + " lines/arcs";
			} else {
			  	return result + " " + numberPoints.ToString() + " points, " + numberLinesArcs.ToString() + " lines/arcs";
			}
		}

		public void ResetGuideEntities(DrawControlManager dcm)
		{
			//attach all entities to guide layer and set colours, width etc			
			this._guideEntities.SetLayerID(-1, true);
			BD.Color trackerColor = this.App.PgmSet.GetColourSettings.GetBaseColor(Base.MCColor.TrackerColor);
			BD.Color trackerColor2 = this.App.PgmSet.GetColourSettings.GetBaseColor(Base.MCColor.TrackerColor2);
			this._guideEntities.SetPens(trackerColor, trackerColor2, this.App.PgmSet.GetToolSettings.TrackerPenWidth * dcm.PaperScale, CommonSettings.CSconstants.THIN_PEN_WIDTH * dcm.PaperScale, true);
		}
		
		//clear current guide entity from tracker
		public void ClearGuideEntity(long id)
		{
			Entity ent = _guideEntities.GetEntityObjectByID(id);
			// An entity is disposed only when Final() allows it. After that, deleted entities are
			// swept and guideIDs is rebuilt from the valid ones that remain.
			if (ent != null && ent.Final()) {
				ent.Dispose();
			}
			_guideEntities.RemoveDeletedEntities();
			guideIDs.Clear();
			foreach (Entity entity in _guideEntities.GraphicsListAllValid) {
				if (!this.guideIDs.ContainsKey(entity.ID)) {
					this.guideIDs.TryAdd(entity.ID, false);
				}
			}
		}
		
		//clear all guide (active layer) entities
		public void ClearGuideEntities()
		{
			if (this._guideEntities.Count > 0) {
				foreach (Entity ent in this._guideEntities.ToArray()) {
					// Entities that belong to a real layer are not disposed here, because they are
					// only detached from the list.
					if (ent.LayerID == -1 && ent.Final()) {
						ent.Dispose();
					}
				}
				this._guideEntities.Clear(false);
			}
			if (this.guideIDs.Count > 0) {
				this.guideIDs.Clear();
			}
		}
		
		//clear any postback entities and optionally any guide entities
		public void ClearPostbackGuideEntities(bool clearGuides)
		{
			if (clearGuides) {
				this.ClearGuideEntities();
			}
			
			if (this.PostBackGuideEntities.Count != 0) {
				//add to guides delete list
				foreach (Entity eb in this.PostBackGuideEntities) {
					// Only postback entities with a negative layer ID, which are guide-only, are
					// disposed. The others belong to layers.
					if (eb.LayerID < 0 && eb.Final()) {
						eb.Dispose();
					}
				}
				this.PostBackGuideEntities.Clear();
			}
		}

		//save a list of any selected entities for further processing
		public void AddPostBackGuideEntities(ArrayList entities)
		{
			// The new list replaces any earlier postback entities. Stale guide-only entries are
			// disposed first.
			this.ClearPostbackGuideEntities(false);
			
			foreach (object ent in entities) {
				 this.PostBackGuideEntities.Add(ent);
			}
		}
		
		//save a list of any selected entities for further processing
		public void AddPostBackEntityId(long id)
		{
			this.PostBackSelectionEntityIds.Add(id);
		}

		//save a list of any selected entities for further processing
		public void AddPostBackEntityId(Entity obj)
		{
			if (obj != null) {
				AddPostBackEntityId(obj.ID);
			}
		}

		//add any tracker to this object
		public void AddOrUpdateEntity(Entity obj)
		{
			if (obj != null && !obj.Deleted) {
				obj.Invalidate();
				// New guides go through the entity's own AddNewGuideObject, so it decides whether
				// and how it is added.
				if (!this.ContainsEntityById(obj.ID)) {
					obj.AddNewGuideObject();
				}
			}
		}
		//add entity to guide list without duplicates
		public void AddEntityUnique(Entity obj)
		{
			AddEntityUnique(obj, false);
		}
		
		//add entity to guide list without duplicates
		public void AddEntityUnique(Entity obj, bool dashed)
		{
			this._guideEntities.AddEntityUnique(this.dac, obj);
			this.LastEntity = obj;
			if (dashed) {
				this.LastEntity.penOverride = this._guideEntities.ThinPenDash;
			}
			// guideIDs is updated even when the list already held the entity, which keeps the
			// lookup in step.
			if (!this.guideIDs.ContainsKey(obj.ID)) {
				//scans to check item does not already exist
				this.guideIDs.TryAdd(obj.ID, false);
			}
		}
		
		//establish if a tracker is held in this GuideManager
		public bool ContainsEntityById(long id)
		{
			return this.guideIDs.ContainsKey(id);
		}

		//add any postback trackers to the current tracker user interface
		public void LoadGuidesFromPostback()
		{
			if (this.PostBackGuideEntities.Count != 0) {
				//clear existing guides
				this.ClearGuideEntities();
			
				foreach (Entity entity in this.PostBackGuideEntities) {
					if (entity.AddNewGuideInitial()) {
						this.AddEntityUnique(entity);
					}
				}
			}
		}

		//draw all entities
		public void Draw(BD.GraphicsObject g, DrawControlManager dcm, bool BitmapNotScreen)
		{
			if (this._guideEntities != null && _guideEntities.CountActive > 0) {
				try {
					int SelectionCount = 0;
					//normal draw of any container entities (All container entities MUST implement DrawVertex)
					_guideEntities.DrawFast(g, dcm, true, true, true, BitmapNotScreen); //highlight line or arc
					_guideEntities.DrawSelected(g, dcm, this.dac.SymMng, ref SelectionCount, BitmapNotScreen);
				} catch (System.Exception ex) {
					this.App.ShowAndLog(ex);
				}
			}
		}

		//get a list of selected tracker and text id's on other pc's
		public ArrayList GetClearPostBackIds()
		{
			// Reading the IDs also clears them. Non-positive IDs are dropped, and the method
			// returns null rather than an empty list when nothing was queued.
			if (this.PostBackSelectionEntityIds.Count != 0) {
				ArrayList result = new ArrayList();
				foreach (long id in this.PostBackSelectionEntityIds) {
					if (id > 0) {
						result.Add(id);
					}
				}
				this.PostBackSelectionEntityIds.Clear();
				return result;
			}
			return null;
		}
	}
}
