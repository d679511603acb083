using System;
using System.Collections;
using System.Collections.Generic;
using File_MCD;
using ResourcesBase;
using CommonSettings.Annotation;

namespace DrawTools {
	public class PointRangeManager {
		private ListPointSelection _range;
		private DrawAreaControl db;
		private int _Count;
		private long _Key;

		private System.Collections.SortedList pointNumbers;
		private List<LineSegment> annotationItemList;

		//to search the list range in plot mode
		private bool plotOnly,
					//for searching purposes
					plusEntities,
					invertSelection,
					uniqueString;	//used to only allow one point with a certain string

		public PointRangeManager(Layer lay, DrawAreaControl dac){
			_range = new ListPointSelection(lay, dac, 1, true, false);
			_Key = lay.ID;
			db = dac;
		}

		public PointRangeManager(Layer lay, DrawAreaControl dac, bool loadRelatedLayers) {
			_range = new ListPointSelection(lay, dac, 1, loadRelatedLayers, false);
			_Key = lay.ID;
			db = dac;
		}

		public PointRangeManager(ListPointSelection ls, DrawAreaControl dac) {
			_range = ls;
			_Key = ls.Key;
			db = dac;
		}

		public PointRangeManager(long key, DrawAreaControl dac, bool plotonly) {
			_range = new ListPointSelection(key, dac);
			db = dac;
			_Key = key;
			plotOnly = plotonly;
		}

		public int Count {
			get {
				return _Count;
			}
		}

		public bool UniqueStrings {
			set {
				uniqueString = value;
			}
		}

		public void SetOutput(List<LineSegment> dataOut) {
			annotationItemList = dataOut;
		}

		public void SetViewOptions(string key) {
			if(String.IsNullOrEmpty(key)) return;
			switch(key) {
				case "mirror"://Mirror searches
					plusEntities = true;
					invertSelection = false;
					break;
				case "1001": //Code Searches
					plusEntities = false;
					invertSelection = false;
					break;
				case "1002": //Zoom to Code
					plusEntities = true;
					invertSelection = false;
					break;
				case "1003": //Code Inverse Search
					plusEntities = false;
					invertSelection = true;
					break;
				case "1004": //Zoom (for printing) inverse search
					plusEntities = true;
					invertSelection = true;
					break;
				default:
					throw (new Exception("Key is invalid. Range Iterator"));
			}
		}

		public void SelectAll(bool text) {
			SelectAll(text, true);
		}

		public void SelectAll(bool text, bool redraw) {
			// Stored point or code ranges decide the mode: with none, every point on a matching
			// layer is selected whatever its number.
			bool selectAllNoStored = !_range.GetPointsAnd();
			_Count = 0;

			// The point-number table is only built when entities are to follow their points; the
			// pass that selects entities by point number relies on it being non-null.
			if(plusEntities) {
				pointNumbers = new System.Collections.SortedList(64);
			}
			//if *Code it will select points on the layer only 
			//also ignores other options
			if(_Key == MC_Constants.LayerCurrentSelectionKey) {
				foreach(Layer lay in db.TheLayers) {
					if(lay.IsAvailableForSelection) {
						//select points on layer unless Text is true
						foreach(Entity en in lay.Items) {
							if(!en.Deleted) {
								if(en.GetType() == typeof(DrawPoint)) {
									if(en.Selected) {
										_Count += SelectPointEntity(en);
									}
								}
								else if(en.GetType() == typeof(DrawText) || en.GetType() == typeof(DrawImage)) {
									if(en.Selected) {
										if(text) {
											_Count++;
										}
										else {
											en.Selected = false;
										}
									}
								}
							}
						}
					}
				}
			}
			else {
				// An inverse search first selects everything and then deselects matches, so each
				// match then subtracts one from the count.
				if(invertSelection) {
					_Count = db.LayerMng.SelectAll();
				}
				else {
					db.LayerMng.UnSelectAll();
				}

				//check for all layers
				bool ok = false;
				bool okv = false;
				if(_range.ContainsLayer(MC_Constants.LayerAllKey) || _Key == MC_Constants.LayerAllKey) {
					ok = true;
				}
				else if(_range.ContainsLayer(MC_Constants.LayerVisibleKey) || _Key == MC_Constants.LayerVisibleKey) {
					okv = true;
				}
				//loop through layers
				foreach(Layer lay in db.TheLayers) {
					bool isLayerIn = IsLayerIn(lay, ok, okv);
						
					// With no stored range and not in plot mode, every layer is walked even when
					// it is not in the range, so internal-layer string points and annotation
					// segments are still gathered.
					if((isLayerIn) || (selectAllNoStored && !plotOnly)) {
						//loop through entities
						foreach(Entity en in lay.Items) {
							if(!en.Deleted) {
								if(en.GetType() == typeof(DrawPoint)) {
									if(selectAllNoStored && isLayerIn)//select every point no matter what the code number
										_Count += SelectPointEntity(en);
									else {
										if(_range.ContainsPoint(en.GetPointNo(0)))
											_Count += SelectPointEntity(en);
									}
								}
								else if(en.GetType() == typeof(DrawLine)) {
									//annotate
									if(this.annotationItemList != null)
										SelectLineSegment(en);
									//read in points from internal layers (lines and strings)
									//if it is and internal layer and the point is unselected then select the point
									if(lay.LayerInternal) {
										_Count += SelectStringPointEntity(en.GetPointNo(0));
										_Count += SelectStringPointEntity(en.GetPointNo(1));
									}
								}
								else if(en.GetType() == typeof(Draw2PointArc)) {
									//annotate
									if(this.annotationItemList != null)
										this.SelectArcSegment(en);

									//read in points from internal layers (lines and strings)
									//if it is and internal layer and the point is unselected then select the point
									if(lay.LayerInternal) {
										_Count += SelectStringPointEntity(en.GetPointNo(0));
										_Count += SelectStringPointEntity(en.GetPointNo(1));
										_Count += SelectStringPointEntity(en.GetPointNo(2));
									}
								}
								else if(en.GetType() == typeof(DrawText) || en.GetType() == typeof(DrawImage)) {
									if(text && isLayerIn) {
										_Count += SelectEntity(en);
									}
								}
							}
						}
					}
				}
				// An inverse search without linked entities leaves no line, arc or text selected,
				// so every non-point entity on a selectable layer is deselected here.
				if(!plusEntities && invertSelection) { //select all other entities in the drawing
					foreach(Layer lay in db.TheLayers) {
						if(lay.IsAvailableForSelection) {
							// IMPORTANT - by default entities aren't drawn if a linked part is switched off and this will be the opposite of what is expected.
							//	entities to select will be ignored
							foreach(Entity en in lay.Items) {
								if(!en.Deleted && (en.GetType() != typeof(DrawPoint))) {
									_Count += SelectEntity(en);
								}
							}
						}
					}
				}

				//everything selected is reviewed again for plus entities
				//only select entities if the points are found in the pointNumbers table
				if(plusEntities && pointNumbers.Keys.Count > 1) {
					foreach(Layer lay in db.TheLayers) {
						if(lay.IsAvailableForSelection) {
							foreach(Entity en in lay.Items) {
								if(!en.Deleted) {
									if(en.GetType() == typeof(DrawLine)) {
										if(pointNumbers.ContainsKey(en.GetPointNo(0)) && pointNumbers.ContainsKey(en.GetPointNo(1))) {
											_Count += SelectEntity(en);
										}
									}
									else if(en.GetType() == typeof(Draw2PointArc)) {
										if(pointNumbers.ContainsKey(en.GetPointNo(0)) && pointNumbers.ContainsKey(en.GetPointNo(2))) {
											_Count += SelectEntity(en);
										}
									}
								}
							}
						}
					}
				}
				//redraw screen
				if(redraw) {
					db.ReDrawAll();
					//set status text
					string searchCount = _Count.ToString();
					if(_Count == 0) {
						searchCount = PDN_Resources.GetString("Combo.No.Text");
					}
					db.StatusMessage("Status.Selection.Count.Text", searchCount);
				}
				// Cleared so a later call does not reuse point numbers from this search.
				if(pointNumbers != null) pointNumbers.Clear();
			}
		}

		/// <summary>
		/// A layer counts when all layers are wanted, when visible layers are wanted and it is
		/// visible, or when its ID is in the range. Plot mode also needs the plot and annotate
		/// flags; otherwise the layer must not be frozen. Deleted layers never count.
		/// </summary>
		private bool IsLayerIn(Layer lay, bool allin, bool allvisiblein) {
			if(!lay.Deleted) {
				if(allin || (allvisiblein && lay.IsVisible)) {
					//check for plotInternal, MCPlot and Annotate flags
					if(plotOnly) {
						if(lay.MCPlot && lay.Annotate)
							return true;
					}
					else if(lay.LayerFrozen == false) {
						return true;
					}
				}
				else if(_range.ContainsLayer(lay.ID)) {
					//check for plotInternal, MCPlot and Annotate flags
					if(plotOnly) {
						if(lay.MCPlot && lay.Annotate)
							return true;
					}
					else if(lay.LayerFrozen == false) {
						return true;
					}
				}
			}
			return false;
		}

		private int SelectLineSegment(Entity en) {
			//create segment
			LineSegment ln = new LineSegment(en.GetPointNo(0), en.GetPointNo(1), 0, 'n');
			annotationItemList.Add(ln);
			return 1;
		}

		private int SelectArcSegment(Entity en) {
			//create segment
			LineSegment ln = new LineSegment(en.GetPointNo(0), en.GetPointNo(2), en.GetPointNo(1), 'n');
			annotationItemList.Add(ln);
			return 1;
		}

		/// <summary>
		/// Returns the change in the selection count: +1 when selecting, -1 when an inverse search
		/// deselects.
		/// </summary>
		private int SelectEntity(Entity en) {
			en.Selected = !invertSelection;
			return (invertSelection) ? -1 : 1;
		}

		private int SelectPointEntity(Entity en) {
			en.Selected = !invertSelection;

			if(plusEntities)
				AddPointNo(en.GetPointNo(0));

			return (invertSelection) ? -1 : 1;
		}

		private int SelectStringPointEntity(uint ptno) {
			int count = 0;
			if(_range.ContainsPoint(ptno)) {
				Entity en = db.LayerMng.FindEntity(ptno);
				if(en != null) {
					en.Selected = !invertSelection;

					count = (invertSelection) ? -1 : 1;
					
					if(plusEntities)
						AddPointNo(ptno);
				}
			}
			return count;
		}

		private void AddPointNo(uint ptno) {
			if(!pointNumbers.ContainsKey(ptno)) {
				pointNumbers.Add(ptno, true);
			}
		}

		/// <summary>
		/// Only lines and arcs that are selected and on annotate layers contribute. Other entities
		/// sharing the same points are added too, so each ID appears once and an ID of zero or less
		/// is never added.
		/// </summary>
		public Dictionary<long, bool> GetAnnotationPairs() {
			Dictionary<long, bool> idCollection = new Dictionary<long, bool>();
			int nonAnnotatedCount = 0;
			//check entities that need processing
			foreach(Layer lay in db.TheLayers) {
				if(lay.Deleted == false) {
					foreach(Entity en in lay.Items) {
						if(en.Deleted == false && en.Selected) {
							if(en.GetType() == typeof(DrawLine)) {
								//don't process if not annotate
								if(lay.Annotate == false) {
									nonAnnotatedCount++;
								}
								else {
									//add id
									if(en.ID > 0 && !idCollection.ContainsKey(en.ID)) {
										idCollection.Add(en.ID, true);
									}
									//search for other lines using this id + 1
									SortedList dix = db.LayerMng.FindAllEntities(en.GetPointNo(0), en.GetPointNo(1), 0, typeof(DrawLine));
									foreach(long id in dix.Keys) {
										if(id > 0 && !idCollection.ContainsKey(id)) {
											idCollection.Add(id, true);
										}
									}
								}
							}
							else if(en.GetType() == typeof(Draw2PointArc)) {
								//don't process if not annotate
								if(lay.Annotate == false) {
									nonAnnotatedCount++;
								}
								else {
									//add id
									if(en.ID > 0 && !idCollection.ContainsKey(en.ID)) {
										idCollection.Add(en.ID, true);
									}
									//search for other lines using this id + 1
									SortedList dix = db.LayerMng.FindAllEntities(en.GetPointNo(0), en.GetPointNo(2), en.GetPointNo(1), typeof(Draw2PointArc));
									foreach(long id in dix.Keys) {
										if(id > 0 && !idCollection.ContainsKey(id)) {
											idCollection.Add(id, true);
										}
									}
								}
							}
						}
					}
				}
			}
			return idCollection;
		}
	}
}
