/*
 * Holds the plot and DXF export options as public fields, stores the configurable ones in a named
 * configuration group, and exchanges them with a settings dialog through a list keyed by control
 * name. Load reads each option from the group under a fixed key, and Final writes the same keys
 * back and saves the group, so the two key lists must stay in step. Load(SortedList) fills the
 * dialog entries with "Y"/"N" flags or with text formatted by the parent settings object. Update
 * parses those entries back, then sets three point-attribute layout flags from the chosen
 * arrangement. Fields marked XmlIgnore hold run-time plot state that is neither XML-serialized nor
 * written to the configuration group.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Base;
using ResourcesBase;
using JaltaRa;

namespace CommonSettings
{
   /// <summary>
   /// An XmlSerializer writes every public field here that lacks XmlIgnore. parent is inherited
   /// from the base class and points at the CurrentSettings object whose formatting and parsing
   /// helpers the dialog methods call.
   /// </summary>
   [Serializable]
   public class CurrentSettingsPlot : CurrentSettingsBase
   {
      /// <summary>
      /// Load and Final both use GroupName to pick the configuration group. It is a public
      /// serialized field, so changing it changes where the settings are read from and written to.
      /// </summary>
      public string GroupName = @"Settings\Plot";
      /// <summary>
      /// Load and Final store Name under the key "Name". The dialog shows "(current)" when Name is
      /// null or empty, which matches this default.
      /// </summary>
      public string Name = @"(current)";
      /// <summary>
      /// Load and Final never read or write Portrait. Within this class, ToggleEvent is the one
      /// method that changes it, and IsSettingFlagOn reports it.
      /// </summary>
      public bool Portrait = true;

      // Do not reset TitleBlock date when new DTM loaded !!! Same as PaperSize
      public string TitleBlock = "";

      // Do not change PaperSize except from settings
      public string PaperSize = "";

      /// <summary>
      /// Load and Final store these seven values as strings, with no parsing or range check here.
      /// The dialog methods do not touch them.
      /// </summary>
      public string OriginX;
      public string OriginY;
      public string TextScale;
      public string PlotScale;
      public string Rotation;
      public string GreyScale;
      public string BlackWhite;
      /// <summary>
      /// The dialog passes paper heights through parent.PaperDistanceText and
      /// parent.PaperDistanceValue, so it shows and accepts them in whatever form those helpers
      /// produce, not as the raw stored numbers.
      /// </summary>
      public double DXF_Spot_Paper_Height = 1.5;
      public bool DXF_ContourLines;
      public bool DXF_Point_Code;
      public bool DXF_Point_Code_Stacked;
      public bool DXF_Point_Height;
      public bool DXF_Point_Height_Centred;
      public bool DXF_Point_Height_Joined;
      public bool DXF_Point_Number;
      public double DXF_Point_Number_Paper_Height = 1.5;
      public double DXF_Point_Cross_Paper_Height = 1.5;
      public bool DXF_Create_Annotations;
      public bool DXF_WireFrame_Triangles;
      /// <summary>
      /// Vertical exaggeration for the wireframe. Load and Update both replace a zero value with 1,
      /// so a zero from either path never remains here.
      /// </summary>
      public float DXF_Wire_Vertical_Exageration = 1f;
      public bool DXF_Contour_Labels;
      public double DXF_Contour_Label_Spacing = 50;
      /// <summary>
      /// Update parses the two decimal counts differently. Point heights (textBoxB60) go through
      /// NumberValue and are truncated by an int cast. Contour labels (textBoxA42) go through
      /// IntegerValue.
      /// </summary>
      public int DXF_Point_Height_Decimals = 2;
      public bool DXF_Smooth_Contour_Lines;
      public double DXF_Point_Code_Paper_Height = 1.5;
      public int DXF_Contour_Label_Decimals = 2;
      public double DXF_Contour_Label_Paper_Height = 1.5;
      public bool DXF_Symbol_As_Block;
      public bool DXF_Symbol_Rotate;
      public bool DXF_Translate_Layer_Name;
      public bool DXF_Translate_Colour_Code;
      public bool DXF_Translate_Font_Name;
      /// <summary>
      /// The colour fields hold integer index values. The dialog shows them with ToString and reads
      /// them back through parent.IntegerValue.
      /// </summary>
      public int DXF_Contour_Major_Colour = 3;
      public int DXF_Contour_Minor_Colour = 2;
      public int DXF_Triangle_Colour = 4;
      public string DXF_Attr_Style = "ROMANS";
      public string DXF_Attr_Shape = "ROMANS";
      public string PlotAttrFont = "Arial";
      /// <summary>
      /// Update compares this text with resource strings to set DXF_Point_Height_Centred,
      /// DXF_Point_Code_Stacked and DXF_Point_Height_Joined. Those three flags are also loaded and
      /// saved separately, so they can disagree with the arrangement until Update runs.
      /// </summary>
      public string PlotAttrArrangement = "Standard";
      public double DXF_Annotation_Paper_Height = 1.5;
      // DXF grid ticks: spacing in ground units, tick length in sheet millimetres.
      public double DXF_Grid_Spacing = 100;
      public double DXF_Grid_Tick_Length = 5;
      public bool DXF_Is_Grid_Text_Required = true;
      /// <summary>
      /// Load and Final store the degree, minute, second and gon suffixes as plain text. The dialog
      /// does not show them.
      /// </summary>
      public string SuffixD = "%%d";
      public string SuffixM = "'";
      public string SuffixS = "\"";
      public string SuffixGons = "gons";
      public bool PointCross = true;
      public bool PointSymbol = true;
      public bool LineThickness;
      public bool LineStyle = true;
      public bool LineType2D = true;
      public bool PlotText = true;
      public bool PlotImages = true;
      /// <summary>
      /// These three flags back three radio buttons. Update sets each one from its own entry, so
      /// nothing here forces exactly one of them to be true.
      /// </summary>
      public bool PlotAllSurfaces;
      public bool PlotSingleSurface = true;
      public bool PlotMergeSurface;
      /// <summary>
      /// Load, Final and the dialog methods never read or write this flag.
      /// </summary>
      public bool PaperSizeA4OrLetter = true;
      public string SurfaceToMerge = "Design";
      public string SurfaceToPlot = "Natural";
      /// <summary>
      /// Load and Final store these under the keys "North Point Offset% East" and "North Point
      /// Offset% North". SetNorthPointOffsetPercentage writes its arguments here unchanged.
      /// </summary>
      public double NorthPointOffsetE = 0.8;
      public double NorthPointOffsetN = 0.8;
      public string NorthPointName = "";
      public bool PlotNorthPoint;
      public int NorthPointColour;
      public bool NorthPointFromTitleBlock;

      /// <summary>
      /// Load and Final never touch the XmlIgnore fields from here down, so they hold only values
      /// set while the program runs.
      /// </summary>
      [XmlIgnore]
      public string PageHeight = "0";

      [XmlIgnore]
      public string PageWidth = "0";

      [XmlIgnore]
      public string Output = "PDF";

      [XmlIgnore]
      public bool DXF_Save_As;

      [XmlIgnore]
      public bool DXF_Extents;

      [XmlIgnore]
      public bool DXF_Extents_Zero_Base;

      /// <summary>
      /// Computed on every read from the two flags. For example, extents on with zero base off
      /// gives false.
      /// </summary>
      [XmlIgnore]
      public bool DXF_Export_To_File
      {
         get { return DXF_Extents && DXF_Extents_Zero_Base; }
      }

      [XmlIgnore]
      public bool Target_DXF;

      [XmlIgnore]
      public int PlotTextScale;

      [XmlIgnore]
      public int PlotTextScaleInput;

      [XmlIgnore]
      public float PlotTextRotation;

      /// <summary>
      /// True when SurveyMaths.iszero does not report PlotTextRotation as zero.
      /// </summary>
      [XmlIgnore]
      public bool IsTextRotated
      {
         get { return !SurveyMaths.iszero(PlotTextRotation); }
      }

      /// <summary>
      /// Passes PlotTextRotation through SurveyMaths.degrees and narrows the result to float on
      /// every read.
      /// </summary>
      [XmlIgnore]
      public float TableTextRotation
      {
         get { return (float)SurveyMaths.degrees(PlotTextRotation); }
      }

      [XmlIgnore]
      public bool Annotate_On_Plot;

      [XmlIgnore]
      public bool PlotFromJobSummary;
      #region Constructors

      /// <summary>
      /// Leaves parent null and does not call Load, so the fields keep their initializers. In the
      /// dialog methods, the keys that format or parse through parent then throw inside the per-key
      /// try and are skipped.
      /// </summary>
      public CurrentSettingsPlot()
      {
         parent = null;
      }

      /// <summary>
      /// Sets the parent first and then reads every stored option from the configuration group, so
      /// the object is ready for the dialog methods.
      /// </summary>
      public CurrentSettingsPlot(CurrentSettings data)
      {
         parent = data;
         Load();
      }

      /// <summary>
      /// Each Get passes the field by ref under a fixed text key. The keys must match Final's
      /// character for character, or a value would be saved under one key and read from another.
      /// </summary>
      public override void Load()
      {
         ConfigurationManager config = Platform.GetConfigurationManager(GroupName);

         config.Get("Origin X", ref OriginX);
         config.Get("Origin Y", ref OriginY);
         config.Get("Text Scale", ref TextScale);
         config.Get("Plot Scale", ref PlotScale);
         config.Get("Rotation", ref Rotation);
         config.Get("Grey Scale", ref GreyScale);
         config.Get("Black And White", ref BlackWhite);
         config.Get("DXF Contours", ref DXF_ContourLines);
         config.Get("DXF Code", ref DXF_Point_Code);
         config.Get("DXF Code Stacked", ref DXF_Point_Code_Stacked);
         config.Get("DXF Point Cross Height", ref DXF_Point_Cross_Paper_Height);
         config.Get("DXF Spot", ref DXF_Point_Height);
         config.Get("DXF Centre", ref DXF_Point_Height_Centred);
         config.Get("DXF Join Height Code", ref DXF_Point_Height_Joined);
         config.Get("DXF Point", ref DXF_Point_Number);
         config.Get("DXF Anno", ref DXF_Create_Annotations);
         config.Get("DXF Wire", ref DXF_WireFrame_Triangles);
         config.Get("DXF Label", ref DXF_Contour_Labels);
         config.Get("DXF Smooth", ref DXF_Smooth_Contour_Lines);
         config.Get("DXF Spot Ht", ref DXF_Spot_Paper_Height);
         config.Get("DXF Anno Ht", ref DXF_Annotation_Paper_Height);
         config.Get("DXF Point Ht", ref DXF_Point_Number_Paper_Height);
         config.Get("DXF Vexag", ref DXF_Wire_Vertical_Exageration);
         config.Get("DXF Cont Label", ref DXF_Contour_Label_Spacing);
         // The trailing space is part of this key and matches the key used in Final.
         config.Get("DXF Decp ", ref DXF_Point_Height_Decimals);
         config.Get("DXF Code Ht", ref DXF_Point_Code_Paper_Height);
         config.Get("DXF Cont Label Decp", ref DXF_Contour_Label_Decimals);
         config.Get("DXF Cont Label Ht", ref DXF_Contour_Label_Paper_Height);
         config.Get("DXF symbol block", ref DXF_Symbol_As_Block);
         config.Get("DXF symbol rotate", ref DXF_Symbol_Rotate);
         config.Get("DXF Grid Spacing", ref DXF_Grid_Spacing);
         config.Get("DXF Grid Tick Length", ref DXF_Grid_Tick_Length);
         config.Get("DXF Grid Text", ref DXF_Is_Grid_Text_Required);
         config.Get("DXF layer chg", ref DXF_Translate_Layer_Name);
         config.Get("DXF colour chg", ref DXF_Translate_Colour_Code);
         config.Get("DXF text chg", ref DXF_Translate_Font_Name);
         config.Get("DXF Degrees Symbol", ref SuffixD);
         config.Get("DXF Minutes Symbol", ref SuffixM);
         config.Get("DXF Seconds Symbol", ref SuffixS);
         config.Get("DXF Gons Symbol", ref SuffixGons);
         config.Get("DXF point attr style", ref DXF_Attr_Style);
         config.Get("DXF point attr shape", ref DXF_Attr_Shape);
         config.Get("Plot Attr Font", ref PlotAttrFont);
         config.Get("Plot Attr Arrangement", ref PlotAttrArrangement);
         config.Get("Point Cross", ref PointCross);
         config.Get("Point Symbol", ref PointSymbol);
         config.Get("Line Thickness", ref LineThickness);
         config.Get("Line Type 2D", ref LineType2D);
         config.Get("Linestyle", ref LineStyle);
         config.Get("Plot Text", ref PlotText);
         config.Get("Plot Images", ref PlotImages);
         config.Get("DXF Contour Major Index Colour", ref DXF_Contour_Major_Colour);
         config.Get("DXF Contour Minor Index Colour", ref DXF_Contour_Minor_Colour);
         config.Get("DXF Triangle Colour", ref DXF_Triangle_Colour);
         config.Get("Name", ref Name);
         config.Get("Plot All Surfaces", ref PlotAllSurfaces);
         config.Get("Plot Single Surface", ref PlotSingleSurface);
         config.Get("Plot Merge Surface", ref PlotMergeSurface);
         config.Get("Surface To Merge", ref SurfaceToMerge);
         config.Get("Surface To Plot", ref SurfaceToPlot);
         config.Get("North Point Offset% East", ref NorthPointOffsetE);
         config.Get("North Point Offset% North", ref NorthPointOffsetN);
         config.Get("Plot North Point", ref PlotNorthPoint);
         config.Get("North Point Name", ref NorthPointName);
         config.Get("North Point Colour", ref NorthPointColour);
         config.Get("North Point From TitleBlock", ref NorthPointFromTitleBlock);
         // Runs after all the reads, so a stored zero exaggeration becomes 1 before Load returns.
         // For example, a saved 0 loads as 1.
         if (SurveyMaths.iszero(DXF_Wire_Vertical_Exageration))
         {
            DXF_Wire_Vertical_Exageration = 1;
         }
      }

      /// <summary>
      /// Shares the source's parent object instead of making a new one, then calls Copy with the
      /// source. Load is not called, so the configuration group is not read.
      /// </summary>
      public CurrentSettingsPlot(CurrentSettingsPlot data)
      {
         parent = data.parent;
         Copy(data);
      }

      /// <summary>
      /// Passes the source straight to the base class Copy and adds no handling for this class's
      /// own fields.
      /// </summary>
      public void Copy(CurrentSettingsPlot data)
      {
         base.Copy(data);
      }

      #endregion Constructors

      #region Save and Load to Configuration

      /// <summary>
      /// Writes each stored field under the same key that Load reads. The order of the writes
      /// differs from Load's order; what must match is the set of keys.
      /// </summary>
      public override void Final()
      {
         ConfigurationManager config = Platform.GetConfigurationManager(GroupName);
         config.Set("Origin X", OriginX);
         config.Set("Origin Y", OriginY);
         config.Set("Text Scale", TextScale);
         config.Set("Plot Scale", PlotScale);
         config.Set("Rotation", Rotation);
         config.Set("Grey Scale", GreyScale);
         config.Set("Black And White", BlackWhite);
         config.Set("DXF Contours", DXF_ContourLines);
         config.Set("DXF Code", DXF_Point_Code);
         config.Set("DXF Spot", DXF_Point_Height);
         config.Set("DXF Centre", DXF_Point_Height_Centred);
         config.Set("DXF Point", DXF_Point_Number);
         config.Set("DXF Point Cross Height", DXF_Point_Cross_Paper_Height);
         config.Set("DXF Anno", DXF_Create_Annotations);
         config.Set("DXF Wire", DXF_WireFrame_Triangles);
         config.Set("DXF Label", DXF_Contour_Labels);
         config.Set("DXF Smooth", DXF_Smooth_Contour_Lines);
         config.Set("DXF Spot Ht", DXF_Spot_Paper_Height);
         config.Set("DXF Anno Ht", DXF_Annotation_Paper_Height);
         config.Set("DXF Point Ht", DXF_Point_Number_Paper_Height);
         config.Set("DXF Vexag", DXF_Wire_Vertical_Exageration);
         config.Set("DXF Cont Label", DXF_Contour_Label_Spacing);
         config.Set("DXF Decp ", DXF_Point_Height_Decimals);
         config.Set("DXF Code Ht", DXF_Point_Code_Paper_Height);
         config.Set("DXF Cont Label Decp", DXF_Contour_Label_Decimals);
         config.Set("DXF Cont Label Ht", DXF_Contour_Label_Paper_Height);
         config.Set("DXF Code Stacked", DXF_Point_Code_Stacked);
         config.Set("DXF Join Height Code", DXF_Point_Height_Joined);
         config.Set("DXF symbol block", DXF_Symbol_As_Block);
         config.Set("DXF symbol rotate", DXF_Symbol_Rotate);
         config.Set("DXF Grid Spacing", DXF_Grid_Spacing);
         config.Set("DXF Grid Tick Length", DXF_Grid_Tick_Length);
         config.Set("DXF Grid Text", DXF_Is_Grid_Text_Required);
         config.Set("DXF layer chg", DXF_Translate_Layer_Name);
         config.Set("DXF colour chg", DXF_Translate_Colour_Code);
         config.Set("DXF text chg", DXF_Translate_Font_Name);
         config.Set("DXF Degrees Symbol", SuffixD);
         config.Set("DXF Minutes Symbol", SuffixM);
         config.Set("DXF Seconds Symbol", SuffixS);
         config.Set("DXF Gons Symbol", SuffixGons);
         config.Set("DXF point attr style", DXF_Attr_Style);
         config.Set("DXF point attr shape", DXF_Attr_Shape);
         config.Set("Plot Attr Font", PlotAttrFont);
         config.Set("Plot Attr Arrangement", PlotAttrArrangement);
         config.Set("Point Cross", PointCross);
         config.Set("Point Symbol", PointSymbol);
         config.Set("Line Thickness", LineThickness);
         config.Set("Line Type 2D", LineType2D);
         config.Set("Linestyle", LineStyle);
         config.Set("Plot Text", PlotText);
         config.Set("Plot Images", PlotImages);
         config.Set("DXF Contour Major Index Colour", DXF_Contour_Major_Colour);
         config.Set("DXF Contour Minor Index Colour", DXF_Contour_Minor_Colour);
         config.Set("DXF Triangle Colour", DXF_Triangle_Colour);
         config.Set("Name", Name);
         config.Set("Plot All Surfaces", PlotAllSurfaces);
         config.Set("Plot Single Surface", PlotSingleSurface);
         config.Set("Plot Merge Surface", PlotMergeSurface);
         config.Set("Surface To Merge", SurfaceToMerge);
         config.Set("Surface To Plot", SurfaceToPlot);
         config.Set("North Point Offset% East", NorthPointOffsetE);
         config.Set("North Point Offset% North", NorthPointOffsetN);
         config.Set("Plot North Point", PlotNorthPoint);
         config.Set("North Point Name", NorthPointName);
         config.Set("North Point Colour", NorthPointColour);
         config.Set("North Point From TitleBlock", NorthPointFromTitleBlock);
         // SaveGroup comes last, after every Set call above.
         config.SaveGroup();
      }

      #endregion Save and Load to Configuration

      #region Used for Settings Dialog

      /// <summary>
      /// Copies current values into dialog entries whose keys are already in the list. Keys the
      /// switch does not know are left untouched, and no keys are added.
      /// </summary>
      public void Load(SortedList<string, object> list)
      {
         // The loop indexes over Keys instead of using foreach so that it can assign list[key]
         // while walking. The SortedList indexer setter changes the list's version, which would
         // make a foreach enumerator throw on its next step.
         for (int i = 0; i < list.Keys.Count; i++)
         {
            string key = list.Keys[i];
            try
            {
               // The (string) cast throws when an entry holds a non-string value, and the empty
               // catch then skips that key without changing it. A null value casts without error.
               string text = key + " \t" + (string)list[key];

               switch (key)
               {
                  // Section All
                  case "radioButtonAA10":
                     // Flags are written as "Y" or "N", the same strings Update tests for.
                     list[key] = PlotAllSurfaces ? "Y" : "N";
                     break;
                  case "radioButtonAA20":
                     list[key] = PlotSingleSurface ? "Y" : "N";
                     break;
                  case "radioButtonAA30":
                     list[key] = PlotMergeSurface ? "Y" : "N";
                     break;
                  case "comboBoxAA20":
                     list[key] = SurfaceToPlot;
                     break;
                  case "comboBoxAA30":
                     list[key] = SurfaceToMerge;
                     break;

                  // Section A
                  case "checkBoxA10":
                     list[key] = DXF_ContourLines ? "Y" : "N";
                     break;
                  case "checkBoxA20":
                     list[key] = DXF_Smooth_Contour_Lines ? "Y" : "N";
                     break;
                  case "checkBoxA30":
                     list[key] = DXF_Contour_Labels ? "Y" : "N";
                     break;
                  case "textBoxA40":
                     // Numeric values get their display text from parent helpers, so these cases
                     // need parent to be set.
                     list[key] = parent.PaperDistanceText(DXF_Contour_Label_Spacing);
                     break;
                  case "textBoxA42":
                     list[key] = parent.IntegerText(DXF_Contour_Label_Decimals);
                     break;
                  case "textBoxA44":
                     list[key] = parent.PaperDistanceText(DXF_Contour_Label_Paper_Height);
                     break;
                  case "checkBoxA50":
                     list[key] = DXF_WireFrame_Triangles ? "Y" : "N";
                     break;
                  case "textBoxA60":
                     list[key] = parent.NumberText(DXF_Wire_Vertical_Exageration);
                     break;

                  // Section B
                  case "checkBoxB08":
                     list[key] = PointCross ? "Y" : "N";
                     break;
                  case "checkBoxB10":
                     list[key] = DXF_Point_Number ? "Y" : "N";
                     break;
                  case "checkBoxB30":
                     list[key] = DXF_Point_Height ? "Y" : "N";
                     break;
                  case "comboBoxB10":
                     list[key] = PlotAttrFont;
                     break;
                  case "textBoxB82":
                     list[key] = DXF_Attr_Style;
                     break;
                  case "textBoxB84":
                     list[key] = DXF_Attr_Shape;
                     break;
                  case "comboBoxB20":
                     list[key] = PlotAttrArrangement;
                     break;
                  case "textBoxB15":
                     list[key] = parent.PaperDistanceText(DXF_Point_Cross_Paper_Height);
                     break;
                  case "textBoxB20":
                     list[key] = parent.PaperDistanceText(DXF_Point_Number_Paper_Height);
                     break;
                  case "textBoxB50":
                     list[key] = parent.PaperDistanceText(DXF_Spot_Paper_Height);
                     break;
                  case "textBoxB60":
                     list[key] = parent.IntegerText(DXF_Point_Height_Decimals);
                     break;
                  case "checkBoxB70":
                     list[key] = DXF_Point_Code ? "Y" : "N";
                     break;
                  case "textBoxB80":
                     list[key] = parent.PaperDistanceText(DXF_Point_Code_Paper_Height);
                     break;

                  // Section C
                  case "checkBoxC10":
                     list[key] = DXF_Symbol_As_Block ? "Y" : "N";
                     break;
                  case "checkBoxC20":
                     list[key] = DXF_Symbol_Rotate ? "Y" : "N";
                     break;
                  case "checkBoxC30":
                     list[key] = DXF_Translate_Layer_Name ? "Y" : "N";
                     break;
                  case "checkBoxC40":
                     list[key] = DXF_Translate_Colour_Code ? "Y" : "N";
                     break;
                  case "checkBoxC50":
                     list[key] = DXF_Translate_Font_Name ? "Y" : "N";
                     break;
                  case "C15ColourComboC10":
                     list[key] = DXF_Contour_Major_Colour.ToString();
                     break;
                  case "C15ColourComboC20":
                     list[key] = DXF_Contour_Minor_Colour.ToString();
                     break;
                  case "C15ColourComboC30":
                     list[key] = DXF_Triangle_Colour.ToString();
                     break;

                  // Section D
                  case "checkBoxD10":
                     list[key] = DXF_Create_Annotations ? "Y" : "N";
                     break;
                  case "textBoxD20":
                     list[key] = parent.PaperDistanceText(DXF_Annotation_Paper_Height);
                     break;

                  // Section E
                  case "textBoxE10":
                     // A null or empty Name is shown as "(current)". Update writes the text back
                     // as it stands, so an unedited dialog turns an empty Name into "(current)".
                     list[key] = string.IsNullOrEmpty(Name) ? "(current)" : Name;
                     break;
                  case "checkBoxE20":
                     list[key] = LineThickness ? "Y" : "N";
                     break;
                  case "checkBoxE22":
                     list[key] = LineStyle ? "Y" : "N";
                     break;
                  case "checkBoxE23":
                     list[key] = PointSymbol ? "Y" : "N";
                     break;
                  case "checkBoxE24":
                     list[key] = LineType2D ? "Y" : "N";
                     break;
                  case "checkBoxE26":
                     list[key] = PlotText ? "Y" : "N";
                     break;
                  case "checkBoxE27":
                     list[key] = PlotImages ? "Y" : "N";
                     break;
                  case "checkBoxE30":
                     list[key] = PlotNorthPoint ? "Y" : "N";
                     break;
                  case "checkBoxE32":
                     list[key] = NorthPointFromTitleBlock ? "Y" : "N";
                     break;
                  case "textBoxE32":
                     list[key] = NorthPointName;
                     break;
               }
            }
            catch (Exception)
            {
            }
         }
      }

      /// <summary>
      /// Reads dialog entries back into fields. Only keys present in the list are applied, and a
      /// key whose handling throws is skipped by the empty catch, which leaves its field as it was.
      /// </summary>
      public void Update(SortedList<string, object> list)
      {
         foreach (string key in list.Keys)
         {
            try
            {
               // As in Load(SortedList), this cast throws for a non-string value before the switch
               // runs, so that key is ignored.
               string text = key + " \t" + (string)list[key];

               switch (key)
               {
                  // Section All
                  case "radioButtonAA10":
                     // Any value other than exactly "Y", including "y" or null, sets the flag to
                     // false, because string == is an ordinal, case-sensitive comparison.
                     PlotAllSurfaces = (string)list[key] == "Y";
                     break;
                  case "radioButtonAA20":
                     PlotSingleSurface = (string)list[key] == "Y";
                     break;
                  case "radioButtonAA30":
                     PlotMergeSurface = (string)list[key] == "Y";
                     break;
                  case "comboBoxAA20":
                     SurfaceToPlot = (string)list[key];
                     break;
                  case "comboBoxAA30":
                     SurfaceToMerge = (string)list[key];
                     break;

                  // Section A
                  case "checkBoxA10":
                     DXF_ContourLines = (string)list[key] == "Y";
                     break;
                  case "checkBoxA20":
                     DXF_Smooth_Contour_Lines = (string)list[key] == "Y";
                     break;
                  case "checkBoxA30":
                     DXF_Contour_Labels = (string)list[key] == "Y";
                     break;
                  case "textBoxA40":
                     DXF_Contour_Label_Spacing = parent.PaperDistanceValue((string)list[key]);
                     break;
                  case "textBoxA42":
                     DXF_Contour_Label_Decimals = parent.IntegerValue((string)list[key]);
                     break;
                  case "textBoxA44":
                     DXF_Contour_Label_Paper_Height = parent.PaperDistanceValue((string)list[key]);
                     break;
                  case "checkBoxA50":
                     DXF_WireFrame_Triangles = (string)list[key] == "Y";
                     break;
                  case "textBoxA60":
                     // Null or empty text is not parsed, and the check below then sets the value
                     // to 1.
                     string exaggerationText = (string)list[key];
                     if (!string.IsNullOrEmpty(exaggerationText))
                     {
                        DXF_Wire_Vertical_Exageration = (float)parent.NumberValue(exaggerationText);
                     }

                     // Sets 1 for empty text or a zero result, which matches the guard in Load.
                     // For example, text that NumberValue reads as 0 ends up as 1.
                     if (string.IsNullOrEmpty(exaggerationText) || SurveyMaths.iszero(DXF_Wire_Vertical_Exageration))
                     {
                        DXF_Wire_Vertical_Exageration = 1;
                     }
                     break;

                  // Section B
                  case "checkBoxB08":
                     PointCross = (string)list[key] == "Y";
                     break;
                  case "checkBoxB10":
                     DXF_Point_Number = (string)list[key] == "Y";
                     break;
                  case "checkBoxB30":
                     DXF_Point_Height = (string)list[key] == "Y";
                     break;
                  case "comboBoxB10":
                     PlotAttrFont = (string)list[key];
                     break;
                  case "textBoxB82":
                     DXF_Attr_Style = (string)list[key];
                     break;
                  case "textBoxB84":
                     DXF_Attr_Shape = (string)list[key];
                     break;
                  case "comboBoxB20":
                     PlotAttrArrangement = (string)list[key];
                     break;
                  case "textBoxB15":
                     DXF_Point_Cross_Paper_Height = parent.PaperDistanceValue((string)list[key]);
                     break;
                  case "textBoxB20":
                     DXF_Point_Number_Paper_Height = parent.PaperDistanceValue((string)list[key]);
                     break;
                  case "textBoxB50":
                     DXF_Spot_Paper_Height = parent.PaperDistanceValue((string)list[key]);
                     break;
                  case "textBoxB60":
                     // The double from NumberValue is cast to int, which truncates toward zero. So
                     // 2.7 stores 2 and -1.5 stores -1.
                     DXF_Point_Height_Decimals = (int)parent.NumberValue((string)list[key]);
                     break;
                  case "checkBoxB70":
                     DXF_Point_Code = (string)list[key] == "Y";
                     break;
                  case "textBoxB80":
                     DXF_Point_Code_Paper_Height = parent.PaperDistanceValue((string)list[key]);
                     break;

                  // Section C
                  case "checkBoxC10":
                     DXF_Symbol_As_Block = (string)list[key] == "Y";
                     break;
                  case "checkBoxC20":
                     DXF_Symbol_Rotate = (string)list[key] == "Y";
                     break;
                  case "checkBoxC30":
                     DXF_Translate_Layer_Name = (string)list[key] == "Y";
                     break;
                  case "checkBoxC40":
                     DXF_Translate_Colour_Code = (string)list[key] == "Y";
                     break;
                  case "checkBoxC50":
                     DXF_Translate_Font_Name = (string)list[key] == "Y";
                     break;
                  case "C15ColourComboC10":
                     // Each colour combo's text is turned back into the stored int through
                     // IntegerValue.
                     DXF_Contour_Major_Colour = parent.IntegerValue((string)list[key]);
                     break;
                  case "C15ColourComboC20":
                     DXF_Contour_Minor_Colour = parent.IntegerValue((string)list[key]);
                     break;
                  case "C15ColourComboC30":
                     DXF_Triangle_Colour = parent.IntegerValue((string)list[key]);
                     break;

                  // Section D
                  case "checkBoxD10":
                     DXF_Create_Annotations = (string)list[key] == "Y";
                     break;
                  case "textBoxD20":
                     DXF_Annotation_Paper_Height = parent.PaperDistanceValue((string)list[key]);
                     break;

                  // Section E
                  case "textBoxE10":
                     Name = (string)list[key];
                     break;
                  case "checkBoxE20":
                     LineThickness = (string)list[key] == "Y";
                     break;
                  case "checkBoxE22":
                     LineStyle = (string)list[key] == "Y";
                     break;
                  case "checkBoxE23":
                     PointSymbol = (string)list[key] == "Y";
                     break;
                  case "checkBoxE24":
                     LineType2D = (string)list[key] == "Y";
                     break;
                  case "checkBoxE26":
                     PlotText = (string)list[key] == "Y";
                     break;
                  case "checkBoxE27":
                     PlotImages = (string)list[key] == "Y";
                     break;
                  case "checkBoxE30":
                     PlotNorthPoint = (string)list[key] == "Y";
                     break;
                  case "checkBoxE32":
                     NorthPointFromTitleBlock = (string)list[key] == "Y";
                     break;
                  case "textBoxE32":
                     NorthPointName = (string)list[key];
                     break;
               }
            }
            catch
            {
            }
         }
         // Point Attributes based on Arrangement
         if (PlotAttrArrangement == PDN_Resources.GetString("Point.Attributes.Display.Standard.Text"))
         {
            // This block runs after the loop, even when comboBoxB20 was not in the list, using
            // whatever arrangement is now stored. The arrangement is matched against localized
            // resource strings, and text that matches none leaves all three flags unchanged. The
            // standard arrangement clears all three flags.
            DXF_Point_Height_Centred = false;
            DXF_Point_Code_Stacked = false;
            DXF_Point_Height_Joined = false;
         }
         else if (PlotAttrArrangement == PDN_Resources.GetString("Point.Attributes.Display.Standard.Join01.Text"))
         {
            DXF_Point_Height_Centred = false;
            DXF_Point_Code_Stacked = false;
            // For the join arrangement, only the height-joined flag is set.
            DXF_Point_Height_Joined = true;
         }
         else if (PlotAttrArrangement == PDN_Resources.GetString("Point.Attributes.Display.Standard.Centre.Text"))
         {
            // For the centre arrangement, only the centred flag is set.
            DXF_Point_Height_Centred = true;
            DXF_Point_Code_Stacked = false;
            DXF_Point_Height_Joined = false;
         }
         else if (PlotAttrArrangement == PDN_Resources.GetString("Point.Attributes.Display.Stacked.Text"))
         {
            DXF_Point_Height_Centred = false;
            // For the stacked arrangement, only the code-stacked flag is set.
            DXF_Point_Code_Stacked = true;
            DXF_Point_Height_Joined = false;
         }
      }

      #endregion Used for Settings Dialog

      /// <summary>
      /// Reports the flag named by key. Only "SettingsPlot.Portrait" is recognized; any other key,
      /// including null, falls to the default case and returns false.
      /// </summary>
      public bool IsSettingFlagOn(string key)
      {
         switch (key)
         {
            case "SettingsPlot.Portrait":
               {
                  return Portrait;
               }
            default:
               break;
         }
         return false;
      }

      /// <summary>
      /// Stores width as the east offset and height as the north offset, with no scaling or range
      /// check. Final saves them under the "Offset%" keys.
      /// </summary>
      public void SetNorthPointOffsetPercentage(double width, double height)
      {
         NorthPointOffsetE = width;
         NorthPointOffsetN = height;
      }

      /// <summary>
      /// True when either contour lines or wireframe triangles are requested. For example, contours
      /// off with wireframe on gives true.
      /// </summary>
      public bool DrawTerrain()
      {
         return DXF_ContourLines || DXF_WireFrame_Triangles;
      }

      /// <summary>
      /// Flips Portrait when func is "SettingsPlot.Portrait" and returns true to show the event was
      /// handled. Any other name changes nothing and returns false. IsSettingFlagOn reads the same
      /// key.
      /// </summary>
      public bool ToggleEvent(string func)
      {
         if (func == "SettingsPlot.Portrait")
         {
            Portrait = !Portrait;
         }
         else
         {
            return false;
         }
         return true;
      }
   }
}
