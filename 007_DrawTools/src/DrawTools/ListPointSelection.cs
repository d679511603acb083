/*
 * Builds a point selection for a layer from the point numbers of its line and arc entities, the
 * IDs of the layers it touches, and a text form of the points. Internal layers keep a sorted point
 * list with no duplicates, which is searched by binary search. Other layers keep points as
 * consecutive start/end pairs, and PointStringCreate and ContainsPoint read these as ranges.
 * SetPointsText replaces the list by parsing text through Utility. The key-only constructors build
 * the fixed Visible, All and Current entries, or a named layer entry with no points.
 */
namespace DrawTools
{ 
	using System;
	using System.Collections;
	using File_MCD;

	/// <summary>
	/// Storage of points, points_and_up, id
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(false)]
	public class ListPointSelection : ControlBase.ListEntityBase
	{
	private long _LayerID;
	private bool _LayerInternal;
	/// <summary>
	/// Layer IDs are used as keys only and every value is true, so this acts as a sorted set of
	/// IDs.
	/// </summary>
	private SortedList _layers = new SortedList();
	private ArrayList _points = new ArrayList();
	private bool _PointsAnd = true;
	private string _PointsText = "";
	public string OldEntityName = "";
	/// <summary>
	/// Chooses the point list mode. When true, AddPoint and ContainsPoint treat _points as a sorted
	/// set; when false, as start/end pairs.
	/// </summary>
	private bool _uniquePoints;
	private DrawAreaControl dac;
	public bool IsNew;

	public ListPointSelection(Layer lay, DrawAreaControl da, int count, bool loadRelatedLayers, bool unique)
	{
		this.dac = da;
		if (lay != null)
		{
			Key = _LayerID = lay.ID;
			if (lay.LayerInternal)
			{
				_LayerInternal = true;
				_PointsAnd = true;
				_uniquePoints = true;
				AddLayer(lay.ID);
				if (unique)
					ShortName = lay.GetUniqueFullStringName();
				else
					ShortName = lay.GetFullStringName();
			}
			else
			{
				ShortName = File_MCD.MC_Convert.ShortLayerRangeName(lay.LayerName);
				// For a count above 1, asks Utility for a numbered name and raises count while the
				// result matches the current name. It gives up once count passes 100.
				if (count > 1)
				{
					do
					{
						string idName = Utility.GetPointSelectionName(ShortName, count);
						if (idName == ShortName)
						{
							count++;
						}
						else
						{
							ShortName = idName;
							break;
						}
					} while (count <= 100);
				}
				if (lay.IsSystemLayer)
				{
					// For system layers, the AND/OR flag comes from the layer's colour.
					_PointsAnd = ((LayerTypeSystem)lay).GetPointsAndFromColour();
				}
			}
			OldEntityName = ShortName;

			foreach (Entity obj in lay.Items)
			{
				if (!obj.Deleted)
				{
					AddEntities(obj);
				}
			}

			// Internal layers with loadRelatedLayers set pull in sibling layers instead, and in
			// that case _PointsText stays empty.
			if (lay.LayerInternal && loadRelatedLayers)
			{
				LoadRelatedLayers();
			}
			else
			{
				_PointsText = PointStringCreate(_points);
			}
		}
		Initial();
	} // end ListPointSelection

	/// <summary>
	/// For current display, All and Visible.
	/// </summary>
	public ListPointSelection(long key, DrawAreaControl da)
	{
		this.dac = da;
		Key = _LayerID = key;
		if (key == File_MCD.MC_Constants.LayerVisibleKey)
		{
			ShortName = ResourcesBase.PDN_Resources.GetString("Combo.Selection.Visible.Text");
			_PointsAnd = false;
		}
		else if (key == File_MCD.MC_Constants.LayerAllKey)
		{
			ShortName = ResourcesBase.PDN_Resources.GetString("Combo.Selection.All.Text");
			_PointsAnd = false;
		}
		else if (key == File_MCD.MC_Constants.LayerCurrentSelectionKey)
		{
			ShortName = ResourcesBase.PDN_Resources.GetString("Combo.Selection.Current.Text");
			_PointsAnd = false;
		}
		Initial();
	}

	/// <summary>
	/// For layer selector.
	/// </summary>
	public ListPointSelection(long key, string name, DrawAreaControl da)
	{
		this.dac = da;
		Key = _LayerID = key;
		ShortName = name;
		Initial();
	}

	/// <summary>
	/// Common setup.
	/// </summary>
	private void Initial()
	{
		if (string.IsNullOrEmpty(ShortName))
		{
			ShortName = ResourcesBase.PDN_Resources.GetString("Names.New.Text").ToUpper();
		}
		LongName = string.Format("{0}", ShortName);
	}

	public long ID
	{
		get { return _LayerID; }
	}

	public string GetPointsText()
	{
		return _PointsText;
	}

	public void SetPointsText(string data)
	{
		_PointsText = data;
		// On any parse failure the text becomes ERROR and the points are emptied, so no partial
		// list is kept.
		try
		{
			PointStringStore(_PointsText);
		}
		catch
		{
			_PointsText = "ERROR";
			_points.Clear();
		}
	}

	public bool GetPointsAnd()
	{
		return _PointsAnd;
	}

	public void SetPointsAnd(int ix)
	{
		this._PointsAnd = (ix == 0 ? true : false);
	}

	public ArrayList GetLayers()
	{
		// Returns a new list holding the layer IDs in ascending key order.
		return new ArrayList(_layers.Keys);
	}

	public void ClearLayers()
	{
		_layers.Clear();
	}


	public void AddLayer(long ix)
	{
		if (!_layers.ContainsKey(ix))
		{
			_layers.Add(ix, true);
		}
	}

	private void AddEntities(Entity obj)
	{
		// add text layer connections
		if (!_LayerInternal && obj.GetType() == typeof(DrawText))
		{
			DrawText drawText = (DrawText)obj;
			// For non-internal layers, a text entity's InsertEast value is cast to a layer ID and
			// recorded as a connected layer.
			AddLayer((long)drawText.InsertEast);
		}

		// add primary objects
		if (obj.GetType() == typeof(DrawLine))
		{
			AddPoint(obj.GetPointNo(0));
			AddPoint(obj.GetPointNo(1));
		}
		else if (obj.GetType() == typeof(Draw2PointArc))
		{
			AddPoint(obj.GetPointNo(0));
			AddPoint(obj.GetPointNo(1));
			AddPoint(obj.GetPointNo(2));
		}
	}

	public ArrayList GetPoints()
	{
		// Returns the list itself, so a caller's changes alter this selection.
		return this._points;
	}

	public void LoadRelatedLayers()
	{
		Layer lay = dac.LayerMng.GetLayerByID(_LayerID);
		if (lay == null)
		{ return; }

		// Layers whose __PN__ attribute matches, ignoring case, count as related. Each one that is
		// internal and not deleted is added along with its undeleted entities.
		string parentName = lay.GetAttribute("__PN__");
		if (!string.IsNullOrEmpty(parentName))
		{
			// add related layers
			for (int lix = 0; lix < dac.TheLayers.Count; lix++)
			{
				Layer olay = dac.TheLayers[lix];
				if (!olay.Deleted && olay.LayerInternal)
				{
					string lparent = olay.GetAttribute("__PN__");
					if (!string.IsNullOrEmpty(lparent) && parentName.ToLower() == lparent.ToLower())
					{
						AddLayer(olay.ID);

						foreach (Entity obj in olay.Items)
						{
							if (!obj.Deleted)
							{
								AddEntities(obj);
							}
						}
					}
				}
			}
		}
	}
	
	public bool PointStringStore(string pdata)
	{
		bool ok = true;
		_points.Clear();

		// Empty text leaves the list cleared. The return value is always true.
		if (!string.IsNullOrEmpty(pdata))
		{
			Utility.UpdatePointSelectionPointsArray(dac.GetApp().PgmSet, pdata, _points);
		}

		return ok;
	}

	/// <summary>
	/// Generate the points string.
	/// </summary>
	public string PointStringCreate(ArrayList pointlist)
	{
		System.Text.StringBuilder buff = new System.Text.StringBuilder();
		bool comma = false;
		// Reads the list two items at a time as start and end, so [5,5,8,12] gives "5, 8-12". An
		// odd last item is ignored, and each item must be a boxed uint for the cast to succeed.
		for (int pc = 0; pc < pointlist.Count - 1; pc += 2)
		{
			if (comma) buff.Append(", ");
			uint ui_first = (uint)pointlist[pc];
			uint ui_last = (uint)pointlist[pc + 1];

			if (ui_first == ui_last)
			{
				buff.Append(ui_first.ToString());
			}
			else
			{
				buff.Append(ui_first.ToString());
				buff.Append("-");
				buff.Append(ui_last.ToString());
			}
			comma = true;
		}

		return buff.ToString();
	}


	/// <summary>
	/// Find if the layer id exists in the selection list
	/// </summary>
	public bool ContainsLayer(long id)
	{
		return this._layers.ContainsKey(id);
	}

	/// <summary>
	/// Add point data into the list.
	/// </summary>
	public void AddPoint(uint data)
	{
		if (_uniquePoints)
		{
			// Adding and then re-sorting keeps the list ordered, so BinarySearch stays valid.
			if (this._points.BinarySearch(data) < 0)
			{
				this._points.Add(data);
				this._points.Sort();
			}
		}
		else
		{
			this._points.Add(data);
		}
	}

	/// <summary>
	/// Locate the point number in the list.
	/// </summary>
	public bool ContainsPoint(uint pnt)
	{
		bool found = false;
		if (_uniquePoints)
		{
			if (this._points.BinarySearch(pnt) > -1)
			{ found = true; }
		}
		else
		{
			// Example: the pairs [5,5,8,12] match 5 exactly and 8 through 12 inclusive, so 6 is
			// not found.
			for (int pos = 0; pos < _points.Count - 1; pos += 2)
			{
				uint start = (uint)this._points[pos];
				uint end = (uint)this._points[pos + 1];

				if (start == end)
				{
					// single entry
					if (start == pnt)
					{
						found = true;
						break;
					}
				}
				else if (start <= pnt && end >= pnt)
				{
					// in range
					found = true;
					break;
				}
			}
		}
		return found;
	} // end ContainsPoint
} // end ListPointSelection
} //namespace
