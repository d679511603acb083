/*
 * Holds drawing, font, grid and snap options and moves them between four places: a named
 * configuration group, a dialog's key/value list, a positional flag list, and string command keys.
 * Load reads every persisted field under its stored key, then clamps ViewMultiplier and the zoom
 * wheel step. Final writes the same keys back and saves the group. The list-based Load and Update
 * convert numbers through parent, so they need an instance built with a parent. GetViewSettings
 * and UpdateViewSettings share one index layout, and IsSettingFlagOn and ToggleEvent share one key
 * set.
 */
using System;
using System.Collections;
using System.Collections.Generic;


namespace CommonSettings
{
  

   /// <summary>
   /// The public fields are the current option values. Their initializers are what an instance
   /// holds until Load or Update assigns them.
   /// </summary>
   [Serializable]
   public class CurrentSettingsView : CurrentSettingsBase
   {

      /// <summary>
      /// Load and Final both open this group, so reads and writes go to the same place.
      /// </summary>
      public string GroupName = @"Settings\View";
      /// <summary>
      /// Backing field for ZoomWheelStep. Load raises it to at least 100, and Final stores it
      /// truncated to an int.
      /// </summary>
      private float _zoomWheelStep;
      public int TransparentFactor = 40;
      /// <summary>
      /// Load resets any value other than 1, 2 or 3 to 1.
      /// </summary>
      public int ViewMultiplier = 1;
      public bool DrawGrid = false;
      public bool PointSymbol = true;
      public bool PointNo;
      public bool PointCode;
      public bool LineStyle = true;
      public bool LineThickness = true;
      public bool PointHeight;
      /// <summary>
      /// Load and Final never read or write this flag, so each instance starts from this value;
      /// only ToggleEvent changes it.
      /// </summary>
      public bool SnapPointDGS = true;
      public bool SnapGrid = false;
      public bool SnapGridRange = false;
      public bool SnapOrtho = false;
      public bool SnapLines = false;
      public bool SnapMid = false;
      public bool SnapTangent = false;
      public bool SnapPerp = false;
      public bool TipsAtTheCursor = true;
      public bool DrawText = true;
      public bool DrawImages = true;
      public bool LockImages = false;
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
      public bool UsePreviewFileOpen;
      public double PointCrossLength = .75;
      public int CrossHairSize = 10 ;
      public int PickBoxSize = 10 ;
      public int HandleSize = 7 ;
      public int ShiftSize = 6 ;
      public int DGSZoom = 10000 ;
      /// <summary>
      /// Not read or written by Load or Final.
      /// </summary>
      public string PreviousPointSelection = "";
      public int FileID = 1000;

      /// <summary>
      /// Leaves parent null and loads nothing, so the fields keep their initial values. The
      /// list-based Load and Update call parent to convert numbers, so they need the other
      /// constructor.
      /// </summary>
      public CurrentSettingsView()
      {
         parent = null;

      }


      /// <summary>
      /// Sets parent before calling Load, so later dialog conversions have it, then reads every
      /// persisted option from the configuration group.
      /// </summary>
      public CurrentSettingsView( CurrentSettings data)
      {
         parent = data;
         Load();
      }



       public float ZoomWheelStep
       {
           get { return _zoomWheelStep; }
           set { _zoomWheelStep = value; }
       }

      /// <summary>
      /// Stored keys do not always match field names. "Points" holds PointNo, "MouseWheelZoomStep"
      /// holds the zoom step, and several keys contain spaces. Final must use the same key for each
      /// field, or the value will not round-trip.
      /// </summary>
      public override void Load()
      {
         Base.ConfigurationManager config = Base.Platform.GetConfigurationManager(GroupName);

         config.Get("Points", ref PointNo);
         config.Get("PointHeight", ref  PointHeight);
         config.Get("PointCode", ref  PointCode);
         config.Get("PointSymbol", ref  PointSymbol);
         config.Get("LineStyle", ref  LineStyle);
         config.Get("LineThickness", ref  LineThickness);
         config.Get("DrawGrid", ref  DrawGrid);
         config.Get("SnapGrid", ref  SnapGrid);
         config.Get("SnapGridRange", ref  SnapGridRange);
         config.Get("SnapOrtho", ref  SnapOrtho);
         config.Get("SnapMid", ref  SnapMid);
         config.Get("SnapLines", ref  SnapLines);
         config.Get("SnapTangent", ref  SnapTangent);
         config.Get("SnapPerp", ref  SnapPerp);
         config.Get("DrawText", ref  DrawText);
         config.Get("DrawImages", ref  DrawImages);
         config.Get("DrawContours", ref  DrawContours);
         config.Get("DrawContoursSmooth", ref  DrawContoursSmooth);
         config.Get("DrawTriangles", ref  DrawTriangles);
         config.Get("MinorContourStep", ref  MinorContourStep);
         config.Get("MajorContourStep", ref  MajorContourStep);
         config.Get("FontHeightPoint", ref  FontHeightPoint);
         config.Get("FontHeightHeight", ref  FontHeightHeight);
         config.Get("FontHeightCode", ref  FontHeightCode);
         config.Get("FontPoint", ref  FontPoint);
         config.Get("FontHeight", ref  FontHeight);
         config.Get("FontCode", ref  FontCode);
         config.Get("Draw2dCross", ref  Draw2dCross);
         config.Get("Draw3dCross", ref  Draw3dCross);
         config.Get("PointCrossLength", ref  PointCrossLength);
         config.Get("Minor Grid Step", ref MinorGridStep);
         config.Get("Major Grid Step", ref MajorGridStep);
         config.Get("CrossHair Size", ref CrossHairSize);
         config.Get("PickBox Size", ref PickBoxSize);
         config.Get("Handle Size", ref HandleSize);
         config.Get("Shift Size", ref ShiftSize);
         config.Get("Transparent Factor", ref TransparentFactor);
         config.Get("TipsAtTheCursor", ref TipsAtTheCursor);
         config.Get("UsePreviewFileOpen", ref UsePreviewFileOpen);
         config.Get("LockImages", ref LockImages);
         config.Get("MouseWheelZoomStep", ref _zoomWheelStep);
         config.Get("FileID", ref FileID);
         config.Get("View Multiplier", ref ViewMultiplier);
         // Validation runs after all reads, so a stored multiplier of 0 or 4 becomes 1.
         if (ViewMultiplier != 1 && ViewMultiplier != 2 && ViewMultiplier != 3)
         {
             ViewMultiplier = 1;
         }

         // A step below 100 is raised to 100; for example, 40 or 0 both become 100.
         if (_zoomWheelStep < 100)
         {
             _zoomWheelStep = 100;
         }

         config.Get("DGS Zoom", ref DGSZoom);

      }



      /// <summary>
      /// Writes the same keys that Load reads, then SaveGroup commits the group. The zoom step is
      /// cast to int, so 150.7 is stored as 150.
      /// </summary>
      public override void Final()
      {
         Base.ConfigurationManager config = Base.Platform.GetConfigurationManager(GroupName);
         config.Set("Points", PointNo);
         config.Set("PointHeight", PointHeight);
         config.Set("PointCode", PointCode);
         config.Set("PointSymbol", PointSymbol);
         config.Set("LineStyle", LineStyle);
         config.Set("LineThickness", LineThickness);
         config.Set("DrawGrid", DrawGrid);
         config.Set("SnapGrid", SnapGrid);
         config.Set("SnapGridRange", SnapGridRange);
         config.Set("SnapOrtho", SnapOrtho);
         config.Set("SnapMid", SnapMid);
         config.Set("SnapLines", SnapLines);
         config.Set("SnapTangent", SnapTangent);
         config.Set("SnapPerp", SnapPerp);
         config.Set("DrawText", DrawText);
         config.Set("DrawImages", DrawImages);
         config.Set("DrawContours", DrawContours);
         config.Set("DrawContoursSmooth", DrawContoursSmooth);
         config.Set("DrawTriangles", DrawTriangles);
         config.Set("MinorContourStep", MinorContourStep);
         config.Set("MajorContourStep", MajorContourStep);
         config.Set("FontHeightPoint", FontHeightPoint);
         config.Set("FontHeightHeight", FontHeightHeight);
         config.Set("FontHeightCode", FontHeightCode);
         config.Set("FontPoint", FontPoint);
         config.Set("FontHeight", FontHeight);
         config.Set("FontCode", FontCode);
         config.Set("Draw2dCross", Draw2dCross);
         config.Set("Draw3dCross", Draw3dCross);
         config.Set("PointCrossLength", PointCrossLength);
         config.Set("Minor Grid Step", MinorGridStep);
         config.Set("Major Grid Step", MajorGridStep);
         config.Set("CrossHair Size", CrossHairSize);
         config.Set("PickBox Size", PickBoxSize);
         config.Set("Handle Size", HandleSize);
         config.Set("Shift Size", ShiftSize);
         config.Set("Transparent Factor", TransparentFactor);
         config.Set("TipsAtTheCursor", TipsAtTheCursor);
         config.Set("UsePreviewFileOpen", UsePreviewFileOpen);
         config.Set("LockImages", LockImages);
         config.Set("FileID", FileID);
         config.Set("MouseWheelZoomStep", (int)_zoomWheelStep);
         config.Set("View Multiplier", ViewMultiplier);
         config.Set("DGS Zoom", DGSZoom);

         config.SaveGroup();
      }


      /// <summary>
      /// Fills dialog entries, keyed by control name, from the mapped fields as strings, with
      /// booleans written as "Y" or "N". Keys not in the switch keep their values. Assigning to an
      /// existing key replaces only its value, so the key list stays the same and indexing it by
      /// position remains valid during the loop.
      /// </summary>
      public void Load(SortedList<string,object> list)
      {
          // Holds a key and its old value so a failure can be reported with them.
          string tmp=""; 
         for (int i = 0; i < list.Keys.Count; i++)
         {
            string key = list.Keys[i];
            try
            {
                // The old value is cast to string only for the error text. An entry holding a
                // non-string object makes this cast throw, and the catch below rethrows it.
                tmp = key + " \t" +(string)list[key];
               switch (key)
               {

                  case "UCTOP_textBoxB10":
                     list[key] = FontHeightPoint.ToString();
                     break;
                  case "UCTOP_textBoxB20":
                     list[key] = FontHeightHeight.ToString();
                     break;
                  case "UCTOP_textBoxB30":
                     list[key] = FontHeightCode.ToString();
                     break;
                  case "UCTOP_comboB10":
                     list[key] = FontPoint;
                     break;
                  case "UCTOP_comboB20":
                     list[key] = FontHeight;
                     break;
                  case "UCTOP_comboB30":
                     list[key] = FontCode;
                     break;
                  case "UCTOP_checkBoxC10":
                     list[key] = Draw2dCross == true ? "Y" : "N";
                     break;
                  case "UCTOP_checkBoxC20":
                     list[key] = Draw3dCross == true ? "Y" : "N";
                     break;
                  case "UCTOP_textBoxC30":
                     list[key] = PointCrossLength.ToString();
                     break;

                  case "UCTOPR_textBoxB30":
                     list[key] = CrossHairSize.ToString();
                     break;
                  case "UCTOPR_textBoxB40":
                     list[key] = PickBoxSize.ToString();
                     break;
                  case "UCTOPR_textBoxB50":
                     list[key] = HandleSize.ToString();
                     break;
                  case "UCTOPR_checkBoxA50":
                     // Always shown unchecked, matching Update, which always clears
                     // UsePreviewFileOpen for this key.
                     list[key] = "N";
                     break;
                  case "UCTOPR_textBoxA60":
                     // Formatted through parent. With no parent, this throws, and the exception is
                     // rethrown with the key text.
                     list[key] = parent.NumberText(ZoomWheelStep,2 );
                     break;


               }
            }
            catch(Exception e)
            {
                // Rethrows as a plain Exception with the original message plus the key and value
                // text, so the original exception type is not kept.
                throw new Exception(e.Message + " " + tmp);
            }

         }
      }


      /// <summary>
      /// Reverse of the list-based Load: parses each edited dialog value through parent and stores
      /// it in the matching field. The list is only read, so a foreach over its keys is allowed.
      /// </summary>
      public void Update(SortedList<string, object> list)
      {
         foreach (string key in list.Keys)
         {
            // A failure for one key, such as text parent cannot convert, is ignored by the empty
            // catch. That field keeps its old value, and the remaining keys are still processed.
            try
            {
               switch (key)
               {

                  case "UCTOP_textBoxB10":
                      FontHeightPoint = parent.NumberValue((string)list[key]);
                     break;
                  case "UCTOP_textBoxB20":      
                      FontHeightHeight = parent.NumberValue((string)list[key]);
                     break;
                  case "UCTOP_textBoxB30":      
                      FontHeightCode = parent.NumberValue((string)list[key]);
                     break;
                  case "UCTOP_comboB10":      
                      FontPoint = (string)list[key] ;
                     break;
                  case "UCTOP_comboB20":      
                      FontHeight = (string)list[key]; 
                     break;
                  case "UCTOP_comboB30":     
                      FontCode = (string)list[key]; 
                     break;
                   case "UCTOP_checkBoxC10":     
                       // Only an exact "Y" sets the flag; any other string, such as "y" or "",
                       // clears it.
                       Draw2dCross = (string)list[key] == "Y" ? true : false; 
                     break;
                  case "UCTOP_checkBoxC20":     
                      Draw3dCross = (string)list[key] == "Y" ? true : false; 
                     break;
                  case "UCTOP_textBoxC30":      
                      PointCrossLength = parent.NumberValue((string)list[key]); 
                     break;

                  case "UCTOPR_textBoxB30":  
                      CrossHairSize = parent.IntegerValue((string)list[key]);
                     break;
                  case "UCTOPR_textBoxB40":  
                      PickBoxSize = parent.IntegerValue((string)list[key]);
                     break;
                  case "UCTOPR_textBoxB50":  
                      HandleSize = parent.IntegerValue((string)list[key]);
                     break;
                  case "UCTOPR_checkBoxA50":
                     // Clears the flag whatever the entry holds.
                     UsePreviewFileOpen = false;
                     break;
                  case "UCTOPR_textBoxA60":
                      ZoomWheelStep = (float)parent.NumberValue((string)list[key]);
                     break;
               }
            }
            catch { }
         }
      }


      /// <summary>
      /// Applies a fixed preset for each of the two edit types; the presets differ only in
      /// PointSymbol. Any other value changes nothing.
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
      /// Builds a 15-entry positional list in which index 0 is always true, index 11 is the
      /// textscale string passed in, and every other index is a flag. UpdateViewSettings reads the
      /// same positions, so the order here and there must change together.
      /// </summary>
      public ArrayList GetViewSettings(string textscale)
      {
         ArrayList temp = new ArrayList();
         int len = 15;
         for (int i = 0; i < len; i++)
         {
            switch (i)
            {
               case 0: temp.Add(true); break;
               case 1: temp.Add(PointNo); break;
               case 2: temp.Add(PointHeight); break;
               case 3: temp.Add(PointCode); break;
               case 4: temp.Add(PointSymbol); break;
               case 5: temp.Add(LineThickness); break;
               case 6: temp.Add(LineStyle); break;
               case 7: temp.Add(DrawText); break;
               case 8: temp.Add(DrawImages); break;
               case 9: temp.Add(LockImages); break;
               case 10: temp.Add(DrawGrid); break;
               case 11: temp.Add(textscale); break;
               case 12: temp.Add(DrawContours); break;
               case 13: temp.Add(DrawContoursSmooth); break;
               case 14: temp.Add(DrawTriangles); break;


               // Reached only if len is raised without a matching case, so the layout cannot grow
               // without an entry for every index.
               default: throw new Exception("Wrong Count for GetViewSettings");


            }
         }
         if (temp.Count != len) throw new Exception("Wrong Count for GetViewSettings");
         return temp;
      }


      /// <summary>
      /// Maps command keys to flags, and unknown keys give false. The key set must match
      /// ToggleEvent. "SettingsView.Point" reads Draw2dCross, and "SnapSettings.GridSnap" reads
      /// SnapGridRange rather than SnapGrid.
      /// </summary>
      public bool IsSettingFlagOn( string key)
      {
         switch (key)
         {
            case "SnapSettings.Point": return SnapPointDGS;
            case "SnapSettings.MidPoint": return SnapMid;
            case "SnapSettings.Ortho": return SnapOrtho;
            case "SnapSettings.90-Degree": return SnapPerp;
            case "SnapSettings.Line-Or-Arc": return SnapLines;
            case "SnapSettings.Tangent": return SnapTangent;
            case "SnapSettings.GridSnap": return SnapGridRange;

            case "SettingsView.Point": return Draw2dCross;
            case "SettingsView.PointNo": return PointNo;
            case "SettingsView.Height": return PointHeight;
            case "SettingsView.CodeDescription": return PointCode;
            case "SettingsView.Symbols": return PointSymbol;
            case "SettingsView.LineStyle": return LineStyle;
            case "SettingsView.LineThickness": return LineThickness;
            case "SettingsView.Images": return DrawImages;
            case "SettingsView.Text": return DrawText;
            case "SettingsView.Triangles": return DrawTriangles;
            case "SettingsView.Contours": return DrawContours;

         }
         return false;
      }

      /// <summary>
      /// Flips the flag for a known key and returns true. An unknown key changes nothing and
      /// returns false.
      /// </summary>
      public bool ToggleEvent(string func)
      {
         switch (func)
         {
            case "SnapSettings.Point": SnapPointDGS = !SnapPointDGS; break;
            case "SnapSettings.MidPoint": SnapMid = !SnapMid; break;
            case "SnapSettings.Ortho": SnapOrtho = !SnapOrtho; break;
            case "SnapSettings.90-Degree": SnapPerp = !SnapPerp; break;
            case "SnapSettings.Line-Or-Arc": SnapLines = !SnapLines; break;
            case "SnapSettings.Tangent": SnapTangent = !SnapTangent; break;
            case "SnapSettings.GridSnap": SnapGridRange = !SnapGridRange; break;

            case "SettingsView.Point": Draw2dCross = !Draw2dCross; break;
            case "SettingsView.PointNo": PointNo = !PointNo; break;
            case "SettingsView.Height": PointHeight = !PointHeight; break;
            case "SettingsView.CodeDescription": PointCode = !PointCode; break;
            case "SettingsView.Symbols": PointSymbol = !PointSymbol; break;
            case "SettingsView.LineStyle": LineStyle = !LineStyle; break;
            case "SettingsView.LineThickness": LineThickness = !LineThickness; break;
            case "SettingsView.Images": DrawImages = !DrawImages; break;
            case "SettingsView.Text": DrawText = !DrawText; break;
            case "SettingsView.Triangles": DrawTriangles = !DrawTriangles; break;
            case "SettingsView.Contours": DrawContours = !DrawContours; break;
            default: return false;
         }
         return true;
      }

      /// <summary>
      /// Writes flags back from a list laid out as in GetViewSettings. A null list is ignored, and
      /// indices 0 and 11 are skipped because they are not flags. Entries past 14 are ignored, and
      /// a shorter list updates only the indices it has. A non-bool at a handled index makes the
      /// unboxing cast throw.
      /// </summary>
      public void UpdateViewSettings(ArrayList data)
      {
         if (data != null)
         {
            for (int i = 0; i < data.Count; ++i)
            {
               switch (i)
               {
                  case 1: PointNo = (bool)data[i]; break;
                  case 2: PointHeight = (bool)data[i]; break;
                  case 3: PointCode = (bool)data[i]; break;
                  case 4: PointSymbol = (bool)data[i]; break;
                  case 5: LineThickness = (bool)data[i]; break;
                  case 6: LineStyle = (bool)data[i]; break;
                  case 7: DrawText = (bool)data[i]; break;
                  case 8: DrawImages = (bool)data[i]; break;
                  case 9: LockImages = (bool)data[i]; break;
                  case 10: DrawGrid = (bool)data[i]; break;
                  case 12: DrawContours = (bool)data[i]; break;
                  case 13: DrawContoursSmooth = (bool)data[i]; break;
                  case 14: DrawTriangles = (bool)data[i]; break;
               }
            }
         }
      }
   }
}
