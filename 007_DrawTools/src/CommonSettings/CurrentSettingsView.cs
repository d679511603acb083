/*
 * Holds the drawing view options and snap flags, and moves them between several representations.
 * Load and Final read and write them through the configuration group named by GroupName, and Final
 * also calls SaveGroup. Load(list) and Update(list) copy a subset to and from a dialog's
 * key-to-string list, converting numbers through the parent CurrentSettings. GetViewSettings and
 * UpdateViewSettings exchange a 15-slot positional ArrayList. IsSettingFlagOn and ToggleEvent
 * query and flip flags by command string. The constructor that takes a parent loads from
 * configuration at once; field initialisers hold the values present before that.
 */
namespace CommonSettings
{
	#region Using NameSpace
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using Base;

	#endregion

	/// <summary>
	/// This class saves View settings only
	/// </summary>
	[Serializable]
	[System.Runtime.InteropServices.ComVisible(false)]
	public class CurrentSettingsView : CurrentSettingsBase
	{
		#region Fields

		/// <summary>
		/// Fields without an initialiser start as false, or 0 for _zoomWheelStep.
		/// </summary>
		public bool DrawGrid;
		public bool PointNo;
		public bool PointHeight;
		public bool PointCode;

		public bool SnapGrid;
		public bool SnapGridRange;
		public bool SnapOrtho;
		public bool SnapLines;
		public bool SnapMid;
		public bool SnapTangent;
		public bool SnapPerp;
		/// <summary>
		/// Backing value for ZoomWheelStep; Load raises it to at least 100.
		/// </summary>
		private float _zoomWheelStep;
		public bool LockImages;
		public bool UsePreviewFileOpen;

		/// <summary>
		/// Configuration group used by both Load and Final, so changing it moves where settings are
		/// read and stored.
		/// </summary>
		public string GroupName = "Settings\\View";
		public int TransparentFactor = 40;
		public int ViewMultiplier = 1;
		public bool PointSymbol = true;
		public bool LineStyle = true;
		public bool LineThickness = true;
		public bool SnapPointDGS = true;
		public bool TipsAtTheCursor = true;
		public bool DrawText = true;
		public bool DrawImages = true;
		public int MinorContourStep = 1000;
		public int MajorContourStep = 5000;
		public double FontHeightPoint = 2.5;
		public double FontHeightHeight = 2.5;
		public double FontHeightCode = 2.5;
		public string FontPoint = "Arial";
		public string FontHeight = "Arial";
		public string FontCode = "Arial";
		public bool Draw2dCross = true;
		public bool Draw3dCross = true;
		public int MinorGridStep = 1;
		public int MajorGridStep = 10;
		public bool DrawContours = true;
		public bool DrawTriangles = true;
		public bool DrawContoursSmooth = true;
		public double PointCrossLength = 0.75;
		public int CrossHairSize = 10;
		public int PickBoxSize = 10;
		public int HandleSize = 7;
		public int ShiftSize = 6;
		public int DGSZoom = 10000;
		public string PreviousPointSelection = "";
		public int FileID = 1000;

		#endregion Fields

		#region Constructors and Destructors

		/// <summary>
		/// Leaves parent null, so the dialog conversions that call parent.NumberText, NumberValue
		/// or IntegerValue fail on this instance. Load(list) rethrows that failure, while
		/// Update(list) swallows it per key.
		/// </summary>
		public CurrentSettingsView()
		{
			this.parent = null;
		}

		/// <summary>
		/// Loads from configuration straight away, so fields reflect stored values once
		/// construction ends.
		/// </summary>
		public CurrentSettingsView ( CurrentSettings data )
		{
			this.parent = data;
			this.Load ();
		}

		#endregion Constructors and Destructors

		#region Properties

		public float ZoomWheelStep
		{
			get
			{
				return _zoomWheelStep;
			}
			set
			{
				_zoomWheelStep = value;
			}
		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// Several stored key names differ from the field names, such as "Points" for PointNo and
		/// spaced names like "Minor Grid Step". Final must use the identical strings, or values
		/// will not round-trip.
		/// </summary>
		public override void Load ()
		{
			ConfigurationManager config = Platform.GetConfigurationManager ( GroupName );
			config.Get ( "Points", ref PointNo );
			config.Get ( "PointHeight", ref PointHeight );
			config.Get ( "PointCode", ref PointCode );
			config.Get ( "PointSymbol", ref PointSymbol );
			config.Get ( "LineStyle", ref LineStyle );
			config.Get ( "LineThickness", ref LineThickness );
			config.Get ( "DrawGrid", ref DrawGrid );
			config.Get ( "SnapGrid", ref SnapGrid );
			config.Get ( "SnapGridRange", ref SnapGridRange );
			config.Get ( "SnapOrtho", ref SnapOrtho );
			config.Get ( "SnapMid", ref SnapMid );
			config.Get ( "SnapLines", ref SnapLines );
			config.Get ( "SnapTangent", ref SnapTangent );
			config.Get ( "SnapPerp", ref SnapPerp );
			config.Get ( "DrawText", ref DrawText );
			config.Get ( "DrawImages", ref DrawImages );
			config.Get ( "DrawContours", ref DrawContours );
			config.Get ( "DrawContoursSmooth", ref DrawContoursSmooth );
			config.Get ( "DrawTriangles", ref DrawTriangles );
			config.Get ( "MinorContourStep", ref MinorContourStep );
			config.Get ( "MajorContourStep", ref MajorContourStep );
			config.Get ( "FontHeightPoint", ref FontHeightPoint );
			config.Get ( "FontHeightHeight", ref FontHeightHeight );
			config.Get ( "FontHeightCode", ref FontHeightCode );
			config.Get ( "FontPoint", ref FontPoint );
			config.Get ( "FontHeight", ref FontHeight );
			config.Get ( "FontCode", ref FontCode );
			config.Get ( "Draw2dCross", ref Draw2dCross );
			config.Get ( "Draw3dCross", ref Draw3dCross );
			config.Get ( "PointCrossLength", ref PointCrossLength );
			config.Get ( "Minor Grid Step", ref MinorGridStep );
			config.Get ( "Major Grid Step", ref MajorGridStep );
			config.Get ( "CrossHair Size", ref CrossHairSize );
			config.Get ( "PickBox Size", ref PickBoxSize );
			config.Get ( "Handle Size", ref HandleSize );
			config.Get ( "Shift Size", ref ShiftSize );
			config.Get ( "Transparent Factor", ref TransparentFactor );
			config.Get ( "TipsAtTheCursor", ref TipsAtTheCursor );
			config.Get ( "UsePreviewFileOpen", ref UsePreviewFileOpen );
			config.Get ( "LockImages", ref LockImages );
			config.Get ( "MouseWheelZoomStep", ref _zoomWheelStep );
			config.Get ( "FileID", ref FileID );
			config.Get ( "View Multiplier", ref ViewMultiplier );
			// Only multipliers 1, 2 and 3 are accepted; a stored 5 or 0 becomes 1.
			if (ViewMultiplier != 1 && ViewMultiplier != 2 && ViewMultiplier != 3)
			{
				ViewMultiplier = 1;
			}
			// Zoom steps below 100 are raised to 100, so a stored 50 is read as 100.
			if (_zoomWheelStep < 100) { _zoomWheelStep = 100; }
			// DGS Zoom is read after the clamps and is not range-checked.
			config.Get ( "DGS Zoom", ref DGSZoom );
		}
		#pragma warning restore 1591

		/// <summary>
		/// Writes the same keys Load reads and then commits the group with SaveGroup. SnapPointDGS
		/// is neither read nor written, so its value lasts only as long as the instance.
		/// </summary>
		public override void Final ()
		{
			ConfigurationManager config = Platform.GetConfigurationManager ( GroupName );
			config.Set ( "Points", PointNo );
			config.Set ( "PointHeight", PointHeight );
			config.Set ( "PointCode", PointCode );
			config.Set ( "PointSymbol", PointSymbol );
			config.Set ( "LineStyle", LineStyle );
			config.Set ( "LineThickness", LineThickness );
			config.Set ( "DrawGrid", DrawGrid );
			config.Set ( "SnapGrid", SnapGrid );
			config.Set ( "SnapGridRange", SnapGridRange );
			config.Set ( "SnapOrtho", SnapOrtho );
			config.Set ( "SnapMid", SnapMid );
			config.Set ( "SnapLines", SnapLines );
			config.Set ( "SnapTangent", SnapTangent );
			config.Set ( "SnapPerp", SnapPerp );
			config.Set ( "DrawText", DrawText );
			config.Set ( "DrawImages", DrawImages );
			config.Set ( "DrawContours", DrawContours );
			config.Set ( "DrawContoursSmooth", DrawContoursSmooth );
			config.Set ( "DrawTriangles", DrawTriangles );
			config.Set ( "MinorContourStep", MinorContourStep );
			config.Set ( "MajorContourStep", MajorContourStep );

			config.Set ( "FontHeightPoint", FontHeightPoint );
			config.Set ( "FontHeightHeight", FontHeightHeight );
			config.Set ( "FontHeightCode", FontHeightCode );
			config.Set ( "FontPoint", FontPoint );
			config.Set ( "FontHeight", FontHeight );
			config.Set ( "FontCode", FontCode );

			config.Set ( "Draw2dCross", Draw2dCross );
			config.Set ( "Draw3dCross", Draw3dCross );
			config.Set ( "PointCrossLength", PointCrossLength );
			config.Set ( "Minor Grid Step", MinorGridStep );
			config.Set ( "Major Grid Step", MajorGridStep );
			config.Set ( "CrossHair Size", CrossHairSize );
			config.Set ( "PickBox Size", PickBoxSize );
			config.Set ( "Handle Size", HandleSize );
			config.Set ( "Shift Size", ShiftSize );
			config.Set ( "Transparent Factor", TransparentFactor );
			config.Set ( "TipsAtTheCursor", TipsAtTheCursor );
			config.Set ( "UsePreviewFileOpen", UsePreviewFileOpen );
			config.Set ( "LockImages", LockImages );
			config.Set ( "FileID", FileID );
			// Stored as an int, so a step of 150.7 is saved as 150.
			config.Set ( "MouseWheelZoomStep", (int)_zoomWheelStep );
			config.Set ( "View Multiplier", ViewMultiplier );
			config.Set ( "DGS Zoom", DGSZoom );
			config.SaveGroup ();
		}

		#pragma warning disable 1591

		/// <summary>
		/// Fills dialog values from the fields for known keys only; other entries are left as they
		/// are. Flags become "Y" or "N", and numbers are formatted with ToString or the parent's
		/// NumberText. The loop indexes Keys rather than using foreach, which is what allows
		/// list[key] to be assigned during the loop.
		/// </summary>
		public void Load ( SortedList<string, object> list )
		{
			string keyString = "";
			for ( int i = 0; i < list.Keys.Count; i++ )
			{
				string key = list.Keys[i];
				try
				{
					// Built before the switch so any failure, including a non-string value failing
					// this cast, is rethrown with the key and its current value appended.
					keyString = key + " \t" + (string)list[key];
					switch ( key )
					{
						case "UCTOP_textBoxB10":
							list[key] = this.FontHeightPoint.ToString();
							break;
						case "UCTOP_textBoxB20":
							list[key] = this.FontHeightHeight.ToString();
							break;
						case "UCTOP_textBoxB30":
							list[key] = this.FontHeightCode.ToString();
							break;

						case "UCTOP_comboB10":
							list[key] = this.FontPoint;
							break;
						case "UCTOP_comboB20":
							list[key] = this.FontHeight;
							break;
						case "UCTOP_comboB30":
							list[key] = this.FontCode;
							break;

						case "UCTOP_checkBoxC10":
							list[key] = (this.Draw2dCross ? "Y" : "N");
							break;
						case "UCTOP_checkBoxC20":
							list[key] = (this.Draw3dCross ? "Y" : "N");
							break;
						case "UCTOP_textBoxC30":
							list[key] = this.PointCrossLength.ToString();
							break;
						case "UCTOPR_textBoxB30":
							list[key] = this.CrossHairSize.ToString();
							break;
						case "UCTOPR_textBoxB40":
							list[key] = this.PickBoxSize.ToString();
							break;
						case "UCTOPR_textBoxB50":
							list[key] = this.HandleSize.ToString();
							break;
						// This entry is always shown as "N".
						case "UCTOPR_checkBoxA50":
							list[key] = "N";
							break;
						case "UCTOPR_textBoxA60":
							// The value is formatted by the parent with argument 2; this needs a
							// non-null parent.
							list[key] = parent.NumberText ( (double)ZoomWheelStep, 2 );
							break;
					}
				}
				catch ( Exception e )
				{
					throw new Exception ( e.Message + " " + keyString );
				}
			}
		}

		/// <summary>
		/// Reverse of Load(list): parses dialog strings back into fields. Any exception for one
		/// key, such as a bad number or non-string value, is swallowed, so that field keeps its old
		/// value and the remaining keys are still applied.
		/// </summary>
		public void Update ( SortedList<string, object> list )
		{
			foreach ( string key in list.Keys )
			{
				try
				{
					string s = key + " \t" + (string)list[key];
					switch ( key )
					{
						case "UCTOP_textBoxB10":
							this.FontHeightPoint = parent.NumberValue ( (string)list[key] );
							break;
						case "UCTOP_textBoxB20":
							this.FontHeightHeight = parent.NumberValue ( (string)list[key] );
							break;
						case "UCTOP_textBoxB30":
							this.FontHeightCode = parent.NumberValue ( (string)list[key] );
							break;

						case "UCTOP_comboB10":
							this.FontPoint = (string)list[key];
							break;
						case "UCTOP_comboB20":
							this.FontHeight = (string)list[key];
							break;
						case "UCTOP_comboB30":
							this.FontCode = (string)list[key];
							break;

						// Only the exact string "Y" turns the flag on; "y" or "Yes" turn it off.
						case "UCTOP_checkBoxC10":
							this.Draw2dCross = (string)list[key] == "Y";
							break;
						case "UCTOP_checkBoxC20":
							this.Draw3dCross = (string)list[key] == "Y";
							break;

						case "UCTOP_textBoxC30":
							this.PointCrossLength = parent.NumberValue ( (string)list[key] );
							break;
						case "UCTOPR_textBoxB30":
							this.CrossHairSize = parent.IntegerValue ( (string)list[key] );
							break;
						case "UCTOPR_textBoxB40":
							this.PickBoxSize = parent.IntegerValue ( (string)list[key] );
							break;
						case "UCTOPR_textBoxB50":
							this.HandleSize = parent.IntegerValue ( (string)list[key] );
							break;
						case "UCTOPR_checkBoxA50":
							UsePreviewFileOpen = false;
							break;
						case "UCTOPR_textBoxA60":
							ZoomWheelStep = (float)parent.NumberValue ( (string)list[key] );
							break;
					}
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// Applies a fixed preset of point and cross flags for two named uses. Only LineThickness
		/// is forced on in both, and PointSymbol differs between them; any other enum value changes
		/// nothing.
		/// </summary>
		public void Update(CSconstants.ViewSettingsEdit editType)
		{
			switch (editType)
			{
				case CSconstants.ViewSettingsEdit.FilePreviewBitmap:
					PointSymbol = false;
					Draw2dCross = false;
					Draw3dCross = false;
					LineThickness = true;
					PointNo = false;
					PointCode = false;
					PointHeight = false;
					break;
				case CSconstants.ViewSettingsEdit.DgsDrawFunction:
					PointSymbol = true;
					Draw2dCross = false;
					Draw3dCross = false;
					LineThickness = true;
					PointNo = false;
					PointCode = false;
					PointHeight = false;
					break;
			}
		}

		/// <summary>
		/// Returns 15 entries in a fixed order that UpdateViewSettings reads back by index. Slot 0
		/// is always true, slot 11 is the textscale string, and the rest are flags. Reordering
		/// cases here requires the same change there.
		/// </summary>
		public ArrayList GetViewSettings ( string textscale )
		{
			ArrayList data = new ArrayList ();
			int loopCount = 15;
			for ( int i = 0; i < loopCount; i++ )
			{
				switch ( i )
				{
					case 0:
						data.Add ( (bool)true );
						break;
					case 1:
						data.Add ( PointNo );
						break;
					case 2:
						data.Add ( PointHeight );
						break;
					case 3:
						data.Add ( PointCode );
						break;
					case 4:
						data.Add ( PointSymbol );
						break;
					case 5:
						data.Add ( LineThickness );
						break;
					case 6:
						data.Add ( LineStyle );
						break;
					case 7:
						data.Add ( DrawText );
						break;
					case 8:
						data.Add ( DrawImages );
						break;
					case 9:
						data.Add ( LockImages );
						break;
					case 10:
						data.Add ( DrawGrid );
						break;
					case 11:
						data.Add ( textscale );
						break;
					case 12:
						data.Add ( DrawContours );
						break;
					case 13:
						data.Add ( DrawContoursSmooth );
						break;
					case 14:
						data.Add ( DrawTriangles );
						break;
					default:
						throw new Exception ( "Wrong Count for GetViewSettings" );
				}
			}
			// Guards the invariant that consumers receive exactly loopCount entries.
			if ( data.Count != loopCount )
				throw new Exception ( "Wrong Count for GetViewSettings" );
			return data;
		}

		/// <summary>
		/// Maps command strings to flags for UI state. "SettingsView.Point" reports Draw2dCross,
		/// and "SnapSettings.GridSnap" reports SnapGridRange rather than SnapGrid. Unknown keys
		/// give false.
		/// </summary>
		public bool IsSettingFlagOn ( string key )
		{
			switch ( key )
			{
				case "SettingsView.Point":
					return Draw2dCross;
				case "SettingsView.PointNo":
					return PointNo;
				case "SettingsView.Height":
					return PointHeight;
				case "SettingsView.CodeDescription":
					return PointCode;
				case "SettingsView.Symbols":
					return PointSymbol;
				case "SettingsView.LineStyle":
					return LineStyle;
				case "SettingsView.LineThickness":
					return LineThickness;
				case "SettingsView.Images":
					return DrawImages;
				case "SettingsView.Text":
					return DrawText;
				case "SettingsView.Triangles":
					return DrawTriangles;
				case "SettingsView.Contours":
					return DrawContours;
				case "SnapSettings.Point":
					return SnapPointDGS;
				case "SnapSettings.MidPoint":
					return SnapMid;
				case "SnapSettings.Ortho":
					return SnapOrtho;
				case "SnapSettings.90-Degree":
					return SnapPerp;
				case "SnapSettings.Line-Or-Arc":
					return SnapLines;
				case "SnapSettings.Tangent":
					return SnapTangent;
				case "SnapSettings.GridSnap":
					return SnapGridRange;
			}
			return false;
		}

		/// <summary>
		/// Flips the flag for each key IsSettingFlagOn knows. It returns true when handled and
		/// false for an unknown command, without changing anything then.
		/// </summary>
		public bool ToggleEvent ( string func )
		{
			switch ( func )
			{
				case "SnapSettings.Point":
					SnapPointDGS = !SnapPointDGS;
					break;
				case "SnapSettings.MidPoint":
					SnapMid = !SnapMid;
					break;
				case "SnapSettings.Ortho":
					SnapOrtho = !SnapOrtho;
					break;
				case "SnapSettings.90-Degree":
					SnapPerp = !SnapPerp;
					break;
				case "SnapSettings.Line-Or-Arc":
					SnapLines = !SnapLines;
					break;
				case "SnapSettings.Tangent":
					SnapTangent = !SnapTangent;
					break;
				case "SnapSettings.GridSnap":
					SnapGridRange = !SnapGridRange;
					break;
				case "SettingsView.Point":
					Draw2dCross = !Draw2dCross;
					break;
				case "SettingsView.PointNo":
					PointNo = !PointNo;
					break;
				case "SettingsView.Height":
					PointHeight = !PointHeight;
					break;
				case "SettingsView.CodeDescription":
					PointCode = !PointCode;
					break;
				case "SettingsView.Symbols":
					PointSymbol = !PointSymbol;
					break;
				case "SettingsView.LineStyle":
					LineStyle = !LineStyle;
					break;
				case "SettingsView.LineThickness":
					LineThickness = !LineThickness;
					break;
				case "SettingsView.Images":
					DrawImages = !DrawImages;
					break;
				case "SettingsView.Text":
					DrawText = !DrawText;
					break;
				case "SettingsView.Triangles":
					DrawTriangles = !DrawTriangles;
					break;
				case "SettingsView.Contours":
					DrawContours = !DrawContours;
					break;
				default:
					return false;
			}
			return true;
		}

		/// <summary>
		/// Reads entries by position as laid out by GetViewSettings. Slot 0 and slot 11 (the text
		/// scale string) are ignored, as are indices above 14. A shorter list updates only its
		/// prefix; with 5 entries only PointNo through PointSymbol change. A non-bool value in a
		/// flag slot throws InvalidCastException partway, leaving earlier slots already applied.
		/// </summary>
		public void UpdateViewSettings(ArrayList data)
		{
			if (data == null)
			{
				return;
			}

			for (int i = 0; i < data.Count; i++)
			{
				switch (i)
				{
					case 0:
						break;
					case 1:
						PointNo = (bool)data[i];
						break;
					case 2:
						PointHeight = (bool)data[i];
						break;
					case 3:
						PointCode = (bool)data[i];
						break;
					case 4:
						PointSymbol = (bool)data[i];
						break;
					case 5:
						LineThickness = (bool)data[i];
						break;
					case 6:
						LineStyle = (bool)data[i];
						break;
					case 7:
						DrawText = (bool)data[i];
						break;
					case 8:
						DrawImages = (bool)data[i];
						break;
					case 9:
						LockImages = (bool)data[i];
						break;
					case 10:
						DrawGrid = (bool)data[i];
						break;
					case 12:
						DrawContours = (bool)data[i];
						break;
					case 13:
						DrawContoursSmooth = (bool)data[i];
						break;
					case 14:
						DrawTriangles = (bool)data[i];
						break;
				}
			}
		}
			#pragma warning restore 1591
		#endregion Public Methods
	}
}
