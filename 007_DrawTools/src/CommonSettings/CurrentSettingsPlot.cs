/*
 * Holds the plot and DXF export options and moves them between three places. The first is the
 * "Settings\Plot" configuration group, read by Load() and written back by Final(). The second is a
 * SortedList keyed by dialog control names, which Load(list) fills with strings and Update(list)
 * parses back into the fields. The third is the remaining fields and properties that the rest of
 * the program reads directly. Text formatting and parsing for the dialog list go through the
 * parent CurrentSettings, so that round trip needs an instance built with a parent. Fields marked
 * XmlIgnore are left out of XML serialization, and several of them are also never touched by
 * Load() or Final(), so they live only for the current run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;
using JaltaRa;
using ResourcesBase;
using Base;

// ******************************************
//   CurrentSettingsPlot.cs
// ******************************************

namespace CommonSettings
{
	[Serializable]
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class CurrentSettingsPlot : CurrentSettingsBase
	{
		/// <summary>
		/// Page size is kept as text, starting at "0". It is marked XmlIgnore and is not read or
		/// written by Load() or Final(), so it is never persisted.
		/// </summary>
		[XmlIgnore()]
		public string PageHeight = "0";
		[XmlIgnore()]
		public string PageWidth = "0";
		/// <summary>
		/// These display values are strings with no initializer. They stay null until Load() fills
		/// them from the configuration group, and Final() writes them back unchanged.
		/// </summary>
		public string OriginX;
		public string OriginY;
		public string TextScale;
		public string PlotScale;
		public string Rotation;
		public string GreyScale;
		public string BlackWhite;

		/// <summary>
		/// Configuration group that both Load() and Final() open. Changing it moves every stored
		/// plot setting to a different group, and values already saved under the old group are no
		/// longer read.
		/// </summary>
		public string GroupName = "Settings\\Plot";
		/// <summary>
		/// Display name for this settings set. Load(list) shows "(current)" whenever this is null
		/// or empty, and Update(list) stores whatever text the dialog entry holds.
		/// </summary>
		public string Name = "(current)";

		/// <summary>
		/// DXF output switches. All of them are persisted by Load() and Final(). The three
		/// arrangement flags (Centred, Stacked, Joined) are also overwritten by Update(list) from
		/// PlotAttrArrangement.
		/// </summary>
		public bool DXF_ContourLines;
		public bool DXF_Point_Code;
		public bool DXF_Point_Code_Stacked;
		public bool DXF_Point_Height;
		public bool DXF_Point_Height_Centred;
		public bool DXF_Point_Height_Joined;
		public bool DXF_Point_Number;
		public bool DXF_Create_Annotations;
		public bool DXF_WireFrame_Triangles;
		public bool DXF_Contour_Labels;
		public bool DXF_Smooth_Contour_Lines;
		public bool DXF_Symbol_As_Block;
		public bool DXF_Symbol_Rotate;
		public bool DXF_Translate_Layer_Name;
		public bool DXF_Translate_Colour_Code;
		public bool DXF_Translate_Font_Name;

		/// <summary>
		/// These sizes are in paper units. They cross the dialog list through
		/// parent.PaperDistanceText and parent.PaperDistanceValue, so the parent decides their text
		/// format.
		/// </summary>
		public double DXF_Spot_Paper_Height = 1.5;
		public double DXF_Point_Number_Paper_Height = 1.5;
		public double DXF_Point_Cross_Paper_Height = 1.5;
		/// <summary>
		/// Load() and the textBoxA60 case of Update(list) both turn a zero exaggeration back into
		/// 1.0f, so a stored or typed 0 never reaches the output.
		/// </summary>
		public float DXF_Wire_Vertical_Exageration = 1.0f;
		public double DXF_Contour_Label_Spacing = 50.0;
		public double DXF_Contour_Label_Paper_Height = 1.5;
		public double DXF_Point_Code_Paper_Height = 1.5;

		public int DXF_Point_Height_Decimals = 2;
		public int DXF_Contour_Label_Decimals = 2;
		/// <summary>
		/// Colour indices for major contours, minor contours and triangles. They go to the dialog
		/// as plain ToString text and come back through parent.IntegerValue, so the default 3
		/// appears as "3".
		/// </summary>
		public int DXF_Contour_Major_Colour = 3;
		public int DXF_Contour_Minor_Colour = 2;
		public int DXF_Triangle_Colour = 4;

		/// <summary>
		/// Attribute style and shape names. They are passed to the dialog and back as raw strings,
		/// with no parsing.
		/// </summary>
		public string DXF_Attr_Style = "ROMANS";
		public string DXF_Attr_Shape = "ROMANS";

		public string PlotAttrFont = "Arial";
		/// <summary>
		/// Update(list) compares this text with four resource strings to set
		/// DXF_Point_Height_Centred, DXF_Point_Code_Stacked and DXF_Point_Height_Joined. A value
		/// matching none of them leaves those three flags as they were.
		/// </summary>
		public string PlotAttrArrangement = "Standard";
		public double DXF_Annotation_Paper_Height = 1.5;

		/// <summary>
		/// Angle suffix texts, persisted under the "DXF Degrees/Minutes/Seconds/Gons Symbol" keys.
		/// They are not part of the dialog list.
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
		/// Surface names chosen in comboBoxAA20 and comboBoxAA30 of the dialog list. Both are
		/// persisted under "Surface To Plot" and "Surface To Merge".
		/// </summary>
		public string SurfaceToMerge = "Design";
		public string SurfaceToPlot = "Natural";
		/// <summary>
		/// North point offsets, stored under the "North Point Offset% East/North" keys.
		/// SetNorthPointOffsetPercentage assigns them directly, with no scaling.
		/// </summary>
		public double NorthPointOffsetE = 0.8;
		public double NorthPointOffsetN = 0.8;
		public string NorthPointName = "";

		/// <summary>
		/// Output target text, in XmlIgnore and absent from Load() and Final(), so every new
		/// instance starts at "PDF".
		/// </summary>
		[XmlIgnore()]
		public string Output = "PDF";
		/// <summary>
		/// The three surface modes map to radioButtonAA10/20/30. Update(list) sets each one only
		/// from its own entry, so keeping just one of them true depends on the values the dialog
		/// sends.
		/// </summary>
		public bool PlotAllSurfaces = false;
		public bool PlotSingleSurface = true;
		public bool PlotMergeSurface = false;
		public bool PlotNorthPoint = false;
		/// <summary>
		/// Paper and orientation choices are not read or written by Load() or Final(). Portrait is
		/// changed through ToggleEvent and read through IsSettingFlagOn.
		/// </summary>
		public bool PaperSizeA4OrLetter = true;
		public bool Portrait = true;
		public int NorthPointColour = 0;
		public bool NorthPointFromTitleBlock = false;
		public string TitleBlock = "";
		public string PaperSize = "";

		/// <summary>
		/// Run-time DXF save options. They are XmlIgnore and are never written to the configuration
		/// group.
		/// </summary>
		[XmlIgnore()]
		public bool DXF_Save_As = false;
		[XmlIgnore()]
		public bool DXF_Extents = false;
		[XmlIgnore()]
		public bool DXF_Extents_Zero_Base = false;

		/// <summary>
		/// True only when DXF_Extents and DXF_Extents_Zero_Base are both set. For example, Extents
		/// true with Zero_Base false gives false.
		/// </summary>
		[XmlIgnore()]
		public bool DXF_Export_To_File
		{
			get { return DXF_Extents && DXF_Extents_Zero_Base; }
		}

		/// <summary>
		/// Run-time plot state marked XmlIgnore. None of it is persisted by Load() or Final(), and
		/// it is not exchanged with the dialog list.
		/// </summary>
		[XmlIgnore()]
		public bool Target_DXF = false;
		[XmlIgnore()]
		public int PlotTextScale;
		[XmlIgnore()]
		public int PlotTextScaleInput;
		[XmlIgnore()]
		public float PlotTextRotation = 0f;  // radians
		[XmlIgnore()]
		public bool Annotate_On_Plot = false;
		[XmlIgnore()]
		public bool PlotFromJobSummary;

		/// <summary>
		/// True when SurveyMaths.iszero reports PlotTextRotation as non-zero, so the closeness test
		/// for "zero" is whatever tolerance iszero applies.
		/// </summary>
		[XmlIgnore()]
		public bool IsTextRotated
		{
			get { return (SurveyMaths.iszero(PlotTextRotation) == false); }
		}

		/// <summary>
		/// Returns PlotTextRotation passed through SurveyMaths.degrees and narrowed to float. The
		/// field itself stays in radians.
		/// </summary>
		[XmlIgnore()]
		public float TableTextRotation
		{
			get { return (float) SurveyMaths.degrees(PlotTextRotation); }
		}

		/// <summary>
		/// Leaves parent null and does not call Load(), so every field keeps its initializer.
		/// Load(list) and Update(list) on such an instance can fill only the entries that do not go
		/// through parent; the rest fail inside their try blocks and are skipped.
		/// </summary>
		public CurrentSettingsPlot()
		{
			parent = null;
		}

		/// <summary>
		/// Stores the owning settings before calling Load(). That order matters because the parent
		/// is what Load(list) and Update(list) later use to format and parse numbers.
		/// </summary>
		public CurrentSettingsPlot(CurrentSettings data)
		{
			parent = data;
			Load();
		}

		/// <summary>
		/// Opens the configuration group named by GroupName and passes each field by ref, so Get
		/// can replace the initializer's value. The key strings, including the trailing space in
		/// "DXF Decp ", must match those in Final() exactly, or values are saved under one key and
		/// read from another.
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
			config.Get("DXF Decp ", ref DXF_Point_Height_Decimals);
			config.Get("DXF Code Ht", ref DXF_Point_Code_Paper_Height);
			config.Get("DXF Cont Label Decp", ref DXF_Contour_Label_Decimals);
			config.Get("DXF Cont Label Ht", ref DXF_Contour_Label_Paper_Height);
			config.Get("DXF symbol block", ref DXF_Symbol_As_Block);
			config.Get("DXF symbol rotate", ref DXF_Symbol_Rotate);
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

			// A stored exaggeration of 0 would flatten the wireframe, so it is reset to 1.0f. For
			// example, a saved "DXF Vexag" of 0 loads as 1.0.
			if (SurveyMaths.iszero((double) DXF_Wire_Vertical_Exageration))
			{
				DXF_Wire_Vertical_Exageration = 1.0f;
			}

		}

		/// <summary>
		/// Shares the same parent reference as the source rather than creating a new one, then
		/// hands the field copying to Copy.
		/// </summary>
		public CurrentSettingsPlot(CurrentSettingsPlot data)
		{
			parent = data.parent;
			Copy(data);
		}

		/// <summary>
		/// Passes the whole copy to the base class Copy with no extra work here, so this class adds
		/// nothing of its own to what gets copied.
		/// </summary>
		public void Copy(CurrentSettingsPlot data)
		{
			base.Copy(data);
		}

		/// <summary>
		/// Writes every field that Load() reads back to the same group under the same keys. It then
		/// calls SaveGroup, and before that call the Set values have only been staged in the
		/// ConfigurationManager.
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

			config.SaveGroup();
		}

		/// <summary>
		/// Fills each dialog entry whose key this class knows with the current field value as a
		/// string. Booleans become "Y" or "N", distances and numbers are formatted by the parent,
		/// and colour indices use ToString. Keys not listed here are left as they are.
		/// </summary>
		public void Load(SortedList<string, object> list)
		{
			// Replacing the value of an existing key does not add or remove keys, so indexing
			// list.Keys while assigning to list[key] keeps the loop's positions valid.
			for (int i = 0; i < list.Keys.Count; i++)
			{
				string key = list.Keys[i];
				// Each entry has its own try. A failure, such as a non-string value breaking the
				// cast or a null parent, leaves that entry unchanged and the loop goes on to the
				// next key.
				try
				{
					string text = key + " \t" + (string) list[key];
					switch (key)
					{
						case "radioButtonAA10":
							list[key] = (string) (this.PlotAllSurfaces ? "Y" : "N");
							break;
						case "radioButtonAA20":
							list[key] = (string) (this.PlotSingleSurface ? "Y" : "N");
							break;
						case "radioButtonAA30":
							list[key] = (string) (this.PlotMergeSurface ? "Y" : "N");
							break;
						case "comboBoxAA20":
							list[key] = (string) this.SurfaceToPlot;
							break;
						case "comboBoxAA30":
							list[key] = (string) this.SurfaceToMerge;
							break;
						case "checkBoxA10":
							list[key] = (string) (this.DXF_ContourLines ? "Y" : "N");
							break;
						case "checkBoxA20":
							list[key] = (string) (this.DXF_Smooth_Contour_Lines ? "Y" : "N");
							break;
						case "checkBoxA30":
							list[key] = (string) (this.DXF_Contour_Labels ? "Y" : "N");
							break;
						case "textBoxA40":
							list[key] = (string) parent.PaperDistanceText(this.DXF_Contour_Label_Spacing);
							break;
						case "textBoxA42":
							list[key] = (string) parent.IntegerText(this.DXF_Contour_Label_Decimals);
							break;
						case "textBoxA44":
							list[key] = (string) parent.PaperDistanceText(this.DXF_Contour_Label_Paper_Height);
							break;
						case "checkBoxA50":
							list[key] = (string) (this.DXF_WireFrame_Triangles ? "Y" : "N");
							break;
						case "textBoxA60":
							list[key] = (string) parent.NumberText(this.DXF_Wire_Vertical_Exageration);
							break;
						case "checkBoxB08":
							list[key] = (string) (this.PointCross ? "Y" : "N");
							break;
						case "checkBoxB10":
							list[key] = (string) (this.DXF_Point_Number ? "Y" : "N");
							break;
						case "checkBoxB30":
							list[key] = (string) (this.DXF_Point_Height ? "Y" : "N");
							break;
						case "comboBoxB10":
							list[key] = (string) this.PlotAttrFont;
							break;
						case "textBoxB82":
							list[key] = (string) this.DXF_Attr_Style;
							break;
						case "textBoxB84":
							list[key] = (string) this.DXF_Attr_Shape;
							break;
						case "comboBoxB20":
							list[key] = (string) this.PlotAttrArrangement;
							break;
						case "textBoxB15":
							list[key] = (string) parent.PaperDistanceText(this.DXF_Point_Cross_Paper_Height);
							break;
						case "textBoxB20":
							list[key] = (string) parent.PaperDistanceText(this.DXF_Point_Number_Paper_Height);
							break;
						case "textBoxB50":
							list[key] = (string) parent.PaperDistanceText(this.DXF_Spot_Paper_Height);
							break;
						case "textBoxB60":
							list[key] = (string) parent.IntegerText(this.DXF_Point_Height_Decimals);
							break;
						case "checkBoxB70":
							list[key] = (string) (this.DXF_Point_Code ? "Y" : "N");
							break;
						case "textBoxB80":
							list[key] = (string) parent.PaperDistanceText(this.DXF_Point_Code_Paper_Height);
							break;
						case "checkBoxC10":
							list[key] = (string) (this.DXF_Symbol_As_Block ? "Y" : "N");
							break;
						case "checkBoxC20":
							list[key] = (string) (this.DXF_Symbol_Rotate ? "Y" : "N");
							break;
						case "checkBoxC30":
							list[key] = (string) (this.DXF_Translate_Layer_Name ? "Y" : "N");
							break;
						case "checkBoxC40":
							list[key] = (string) (this.DXF_Translate_Colour_Code ? "Y" : "N");
							break;
						case "checkBoxC50":
							list[key] = (string) (this.DXF_Translate_Font_Name ? "Y" : "N");
							break;
						case "C15ColourComboC10":
							list[key] = (string) this.DXF_Contour_Major_Colour.ToString();
							break;
						case "C15ColourComboC20":
							list[key] = (string) this.DXF_Contour_Minor_Colour.ToString();
							break;
						case "C15ColourComboC30":
							list[key] = (string) this.DXF_Triangle_Colour.ToString();
							break;
						case "checkBoxD10":
							list[key] = (string) (this.DXF_Create_Annotations ? "Y" : "N");
							break;
						case "textBoxD20":
							list[key] = (string) parent.PaperDistanceText(this.DXF_Annotation_Paper_Height);
							break;
						// An empty or null Name is shown as "(current)", matching the field's
						// initializer. Update(list) then stores whatever text comes back, so a
						// blank box becomes an empty Name.
						case "textBoxE10":
							string tmpName = this.Name;
							list[key] = (string.IsNullOrEmpty(tmpName) ? "(current)" : tmpName);
							break;
						case "checkBoxE20":
							list[key] = (string) (this.LineThickness ? "Y" : "N");
							break;
						case "checkBoxE22":
							list[key] = (string) (this.LineStyle ? "Y" : "N");
							break;
						case "checkBoxE23":
							list[key] = (string) (this.PointSymbol ? "Y" : "N");
							break;
						case "checkBoxE24":
							list[key] = (string) (this.LineType2D ? "Y" : "N");
							break;
						case "checkBoxE26":
							list[key] = (string) (this.PlotText ? "Y" : "N");
							break;
						case "checkBoxE27":
							list[key] = (string) (this.PlotImages ? "Y" : "N");
							break;
						case "checkBoxE30":
							list[key] = (string) (this.PlotNorthPoint ? "Y" : "N");
							break;
						case "checkBoxE32":
							list[key] = (string) (this.NorthPointFromTitleBlock ? "Y" : "N");
							break;
						case "textBoxE32":
							list[key] = (string) this.NorthPointName;
							break;
						default:
							break;
					}
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Reverses Load(list). It parses each known dialog entry into its field, with "Y" meaning
		/// true and any other text, including "y" or null, meaning false. It then derives the three
		/// arrangement flags from PlotAttrArrangement.
		/// </summary>
		public void Update(SortedList<string, object> list)
		{
			foreach (string key in list.Keys)
			{
				// As in Load(list), a failing entry is skipped, for example a bad cast or a parse
				// error from a parent helper. The field keeps its old value, and the remaining
				// keys are still applied.
				try
				{
					string text = key + " \t" + (string) list[key];
					switch (key)
					{
						case "radioButtonAA10":
							this.PlotAllSurfaces = ((string) list[key] == "Y");
							break;
						case "radioButtonAA20":
							this.PlotSingleSurface = ((string) list[key] == "Y");
							break;
						case "radioButtonAA30":
							this.PlotMergeSurface = ((string) list[key] == "Y");
							break;
						case "comboBoxAA20":
							this.SurfaceToPlot = (string) list[key];
							break;
						case "comboBoxAA30":
							this.SurfaceToMerge = (string) list[key];
							break;
						case "checkBoxA10":
							this.DXF_ContourLines = ((string) list[key] == "Y");
							break;
						case "checkBoxA20":
							this.DXF_Smooth_Contour_Lines = ((string) list[key] == "Y");
							break;
						case "checkBoxA30":
							this.DXF_Contour_Labels = ((string) list[key] == "Y");
							break;
						case "textBoxA40":
							this.DXF_Contour_Label_Spacing = parent.PaperDistanceValue((string) list[key]);
							break;
						case "textBoxA42":
							this.DXF_Contour_Label_Decimals = parent.IntegerValue((string) list[key]);
							break;
						case "textBoxA44":
							this.DXF_Contour_Label_Paper_Height = parent.PaperDistanceValue((string) list[key]);
							break;
						case "checkBoxA50":
							this.DXF_WireFrame_Triangles = ((string) list[key] == "Y");
							break;
						// An empty box and a value that parses to zero both end as 1.0f. For
						// example, "" gives 1.0, "0" gives 1.0 and "2.5" gives 2.5.
						case "textBoxA60":
							string textValue = (string) list[key];
							if (string.IsNullOrEmpty(textValue) == false)
							{
								this.DXF_Wire_Vertical_Exageration = (float) parent.NumberValue(textValue);
							}
							if (string.IsNullOrEmpty(textValue) || SurveyMaths.iszero((double) this.DXF_Wire_Vertical_Exageration))
							{
								this.DXF_Wire_Vertical_Exageration = 1.0f;
							}
							break;
						case "checkBoxB08":
							this.PointCross = ((string) list[key] == "Y");
							break;
						case "checkBoxB10":
							this.DXF_Point_Number = ((string) list[key] == "Y");
							break;
						case "checkBoxB30":
							this.DXF_Point_Height = ((string) list[key] == "Y");
							break;
						case "comboBoxB10":
							this.PlotAttrFont = (string) list[key];
							break;
						case "textBoxB82":
							this.DXF_Attr_Style = (string) list[key];
							break;
						case "textBoxB84":
							this.DXF_Attr_Shape = (string) list[key];
							break;
						case "comboBoxB20":
							this.PlotAttrArrangement = (string) list[key];
							break;
						case "textBoxB15":
							this.DXF_Point_Cross_Paper_Height = parent.PaperDistanceValue((string) list[key]);
							break;
						case "textBoxB20":
							this.DXF_Point_Number_Paper_Height = parent.PaperDistanceValue((string) list[key]);
							break;
						case "textBoxB50":
							this.DXF_Spot_Paper_Height = parent.PaperDistanceValue((string) list[key]);
							break;
						case "textBoxB60":
							this.DXF_Point_Height_Decimals = (int) parent.NumberValue((string) list[key]);
							break;
						case "checkBoxB70":
							this.DXF_Point_Code = ((string) list[key] == "Y");
							break;
						case "textBoxB80":
							this.DXF_Point_Code_Paper_Height = parent.PaperDistanceValue((string) list[key]);
							break;
						case "checkBoxC10":
							this.DXF_Symbol_As_Block = ((string) list[key] == "Y");
							break;
						case "checkBoxC20":
							this.DXF_Symbol_Rotate = ((string) list[key] == "Y");
							break;
						case "checkBoxC30":
							this.DXF_Translate_Layer_Name = ((string) list[key] == "Y");
							break;
						case "checkBoxC40":
							this.DXF_Translate_Colour_Code = ((string) list[key] == "Y");
							break;
						case "checkBoxC50":
							this.DXF_Translate_Font_Name = ((string) list[key] == "Y");
							break;
						case "C15ColourComboC10":
							this.DXF_Contour_Major_Colour = parent.IntegerValue((string) list[key]);
							break;
						case "C15ColourComboC20":
							this.DXF_Contour_Minor_Colour = parent.IntegerValue((string) list[key]);
							break;
						case "C15ColourComboC30":
							this.DXF_Triangle_Colour = parent.IntegerValue((string) list[key]);
							break;
						case "checkBoxD10":
							this.DXF_Create_Annotations = ((string) list[key] == "Y");
							break;
						case "textBoxD20":
							this.DXF_Annotation_Paper_Height = parent.PaperDistanceValue((string) list[key]);
							break;
						case "textBoxE10":
							this.Name = (string) list[key];
							break;
						case "checkBoxE20":
							this.LineThickness = ((string) list[key] == "Y");
							break;
						case "checkBoxE22":
							this.LineStyle = ((string) list[key] == "Y");
							break;
						case "checkBoxE23":
							this.PointSymbol = ((string) list[key] == "Y");
							break;
						case "checkBoxE24":
							this.LineType2D = ((string) list[key] == "Y");
							break;
						case "checkBoxE26":
							this.PlotText = ((string) list[key] == "Y");
							break;
						case "checkBoxE27":
							this.PlotImages = ((string) list[key] == "Y");
							break;
						case "checkBoxE30":
							this.PlotNorthPoint = ((string) list[key] == "Y");
							break;
						case "checkBoxE32":
							this.NorthPointFromTitleBlock = ((string) list[key] == "Y");
							break;
						case "textBoxE32":
							this.NorthPointName = (string) list[key];
							break;
						default:
							break;
					}
				}
				catch
				{
				}
			}

			// These checks run after the loop, so a PlotAttrArrangement value sent in the same
			// list has already been stored. Because the comparison uses localized resource text,
			// the dialog must pass back exactly those strings for a match.
			if (this.PlotAttrArrangement == PDN_Resources.GetString("Point.Attributes.Display.Standard.Text"))
			{
				this.DXF_Point_Height_Centred = false;
				this.DXF_Point_Code_Stacked = false;
				this.DXF_Point_Height_Joined = false;
			}
			else
			if (this.PlotAttrArrangement == PDN_Resources.GetString("Point.Attributes.Display.Standard.Join01.Text"))
			{
				this.DXF_Point_Height_Centred = false;
				this.DXF_Point_Code_Stacked = false;
				this.DXF_Point_Height_Joined = true;
			}
			else
			if (this.PlotAttrArrangement == PDN_Resources.GetString("Point.Attributes.Display.Standard.Centre.Text"))
			{
				this.DXF_Point_Height_Centred = true;
				this.DXF_Point_Code_Stacked = false;
				this.DXF_Point_Height_Joined = false;
			}
			else
			if (this.PlotAttrArrangement == PDN_Resources.GetString("Point.Attributes.Display.Stacked.Text"))
			{
				this.DXF_Point_Height_Centred = false;
				this.DXF_Point_Code_Stacked = true;
				this.DXF_Point_Height_Joined = false;
			}
		}

		/// <summary>
		/// Reports the state of a named flag. "SettingsPlot.Portrait" returns Portrait, and any
		/// other key returns false.
		/// </summary>
		public bool IsSettingFlagOn(string key)
		{
			switch (key)
			{
				case "SettingsPlot.Portrait":
					{
						return Portrait;
					}
			}
			return false;
		}

		/// <summary>
		/// Copies the two arguments straight into the east and north offsets, with width going to
		/// east and height to north, and does no conversion or range check.
		/// </summary>
		public void SetNorthPointOffsetPercentage(double width, double height)
		{
			NorthPointOffsetE = width;
			NorthPointOffsetN = height;

		}

		/// <summary>
		/// Terrain is drawn when contour lines or wireframe triangles are enabled. For example,
		/// contours off with wireframe on still returns true.
		/// </summary>
		public bool DrawTerrain()
		{
			return this.DXF_ContourLines || this.DXF_WireFrame_Triangles;
		}

		/// <summary>
		/// Flips Portrait for "SettingsPlot.Portrait" and returns true. Any other name changes
		/// nothing and returns false. It uses the same key string as IsSettingFlagOn, so the two
		/// must stay in step.
		/// </summary>
		public bool ToggleEvent(string func)
		{
			switch (func)
			{
				case "SettingsPlot.Portrait":
					{
						Portrait = !Portrait;
						break;
					}
				default:
					return false;
			}
			return true;
		}
    }
}
