using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

namespace File_MCD
{
	/// <summary>
	/// This defines a reader to read DXF Files (Drafting eXchange Files)
	/// returning those elements that have Analitical definitions
	/// </summary>
	public partial class DxfReader
	{
		/// <summary>
		/// The real measurement unit for this file is resolved either by defining
		/// it in the file (it is not always there) or in the user settings.  It then
		/// overrides the settings unless the settings have been set to override the
		/// file value.
		/// </summary>
		public void SetDistanceUnit()
		{
			// $MEASUREMENT 0 means imperial and 1 means metric. Any other value leaves
			// MeasurementFound unset, so the user setting is used.
			if (!string.IsNullOrEmpty(DistanceUnit))
			{
				if (DistanceUnit.Trim() == "0")
				{
					Metric = false;
					MeasurementFound = true;
				}
				else if (DistanceUnit.Trim() == "1")
				{
					Metric = true;
					MeasurementFound = true;
				}
			}

			if (!MeasurementFound)
			{
				Metric = pgmset.DistanceMetric;
			}

			// The override setting wins even when the file gives its own unit. So this check must
			// stay last.
			if (pgmset.GetUnitSettings.DXFOverrideUnits)
			{
				Metric = pgmset.DistanceMetric;
			}
		}


		/// <summary>
		/// This creates a list of shapes from a DXF file
		/// </summary>
		/// <param name="textFile">The text file is the contents of the file
		/// - as output by the reader</param>
		/// <param name="reader">This is used for reading binary files, not ascii files.  Binary files are not supported.</param>
		public virtual void ReadFromFile(string textFile, BinaryReader reader)
		{
			string current1 = "0";
			string current2 = "0";

			if (reader == null)
			{
				FileInfo fi = new FileInfo(textFile);
				reader = new BinaryReader(fi.OpenRead());
			}

			// Both pairs start at "0"/"0", so no section matches on the first pass and the loop
			// reads the first real pair. Reading ends only when the value line is "EOF".
			if (current1 != "EOF")
			{
				do
				{
					if (current1 == "2" && current2 == "HEADER")
					{
						GetHeaderSection(reader, ref current1, ref current2);
					}
					else
						if (current1 == "2" && current2 == "CLASSES")
					{
						GetClassesSection(reader, ref current1, ref current2);
					}
					else
							if (current1 == "2" && current2 == "TABLES")//  table definitions
					{
						GetTablesSection(reader, ref current1, ref current2);
					}
					else
								if (current1 == "2" && current2 == "BLOCKS") //  blocks definitions
					{
						GetBlocksSection(reader, ref current1, ref current2, MasterDrawingList);
					}
					else
									if (current1 == "2" && current2 == "ENTITIES")  //  drawing definitions
					{
						GetEntitiesSection(reader, ref current1, ref current2, MasterDrawingList);
					}
					else
										if (current1 == "2" && current2 == "OBJECTS")  //  object definitions
					{
						GetObjectsSection(reader, ref current1, ref current2);
					}

					GetLineCouple(reader, out current1, out current2);
				}
				while (current2 != "EOF");
			}

			if (MasterDrawingList.Count > 5000)
			{
				LargeFile = true;
			}

			// Closing here also closes the reader the caller passed in. The reader must not be
			// used after this call.
			reader.Close();
		}

		#region Header Section

		protected virtual void GetHeaderSection(BinaryReader reader, ref string line1, ref string line2)
		{
			// Each flag marks that a header variable name ($SPLINESEGS, $ACADVER and so on) was
			// just seen. Its value comes in a later pair with the matching code. Only slots 0 to 5
			// are used.
			bool[] headerItem = new bool[10];

			do
			{
				if (line1 == "0" && line2 == "ENDSEC")
				{
					break;
				}

				if (line1 == "9" && line2 == "$SPLINESEGS")
				{
					headerItem[0] = true;
				}
				else
					if (headerItem[0] && line1 == "70")
				{
					// int.Parse uses the current culture and throws on a value that is not an
					// integer, which stops the whole read.
					splineSegments = int.Parse(line2);
					headerItem[0] = false;
				}
				else
					if (line1 == "9" && line2 == "$ACADVER")
				{
					headerItem[1] = true;
				}
				else
						if (headerItem[1] && line1 == "1")
				{
					Version = line2;
					headerItem[1] = false;
				}
				else
							if (line1 == "9" && line2 == "$LUNITS")
				{
					headerItem[2] = true;
				}
				else
								if (headerItem[2] && line1 == "70")
				{
					DisplayUnit = line2;
					headerItem[2] = false;
				}
				else
								if (line1 == "9" && line2 == "$MEASUREMENT")
				{
					headerItem[3] = true;
				}
				else
									if (headerItem[3] && line1 == "70")
				{
					DistanceUnit = line2;
					headerItem[3] = false;
				}
				else
										if (line1 == "9" && line2 == "$CLAYER")
				{
					headerItem[4] = true;
				}
				else
											if (headerItem[4] && line1 == "8")
				{
					CurrentLayer = line2;
					headerItem[4] = false;
				}
				else
											if (line1 == "9" && line2 == "$TEXTSIZE")
				{
					headerItem[5] = true;
				}
				else
												if (headerItem[5] && line1 == "40")
				{
					TextSize = line2;
					headerItem[5] = false;
				}
				GetLineCouple(reader, out line1, out line2);

			} while (line2 != "EOF");
		}

		protected void GetClassesSection(BinaryReader reader, ref string line1, ref string line2)
		{
			if (line1 != "EOF")
			{
				do
				{
					if (line1 == "0" && line2 == "ENDSEC")
					{
						break;
					}

					GetLineCouple(reader, out line1, out line2);

				} while (line2 != "EOF");
			}
		}

		#endregion

		#region table processing

		protected void GetTablesSection(BinaryReader reader, ref string line1, ref string line2)
		{
			if (line1 != "EOF")
			{
				do
				{
					if (line1 == "0" && line2 == "ENDSEC")
					{
						break;
					}

					if (line1 == "2" && line2 == "LAYER")
					{
						// Each pass builds one layer record. LayerModule consumes pairs for as
						// long as it returns true. The loop ends once the pair left over is
						// ENDTAB.
						while (line2 != "ENDTAB")
						{
							TableLayer layer = new TableLayer();

							GetLineCouple(reader, out line1, out line2);
							while (layer.LayerModule(ref line1, ref line2))
							{
								GetLineCouple(reader, out line1, out line2);
							}

							// Records without a name, such as the table header itself, are
							// dropped.
							if (!string.IsNullOrEmpty(layer.layer))
							{
								AddLayer(layer);
							}
						}
					}

					GetLineCouple(reader, out line1, out line2);

				} while (line2 != "EOF");
			}
		}

		/// <summary>
		/// this adds a new layer to the list of layers to have been used in the
		/// source file.
		/// </summary>
		/// <param name="layer"></param>
		protected void AddLayer(TableLayer layer)
		{
			// Layer names are compared without regard to case. A later duplicate is ignored, so
			// the first definition is kept.
			if (GetLayerByName(layer.layer) == null)
			{
				LayerList.Add(layer);
			}
		}

		#endregion

		#region Blocks

		protected void GetBlocksSection(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			if (line1 != "EOF")
			{
				do
				{
					if (line1 == "0" && line2 == "ENDSEC")
					{
						break;
					}

					if (line1 == "0" && line2 == "BLOCK")
					{
						BlockModule(reader, ref line1, ref line2, drawingList);
					}

					GetLineCouple(reader, out line1, out line2);

				} while (line2 != "EOF");
			}
		}

		/// <summary>
		/// Processes all items in the entities section of the file, populating the
		/// master drawing list
		/// </summary>
		/// <param name="reader">the reader</param>
		/// <param name="line1">code line to be filled by the code-value reader.</param>
		/// <param name="line2">second line of the code to be filledin by code-value reader.</param>
		/// <param name="drawingList">the drawing list to be populated</param>
		protected virtual void GetEntitiesSection(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			if (line1 != "EOF")
			{
				do
				{
					if (line1 == "0" && line2 == "ENDSEC")
					{
						break;
					}

					ProcessEntities(reader, ref line1, ref line2, drawingList);

					GetLineCouple(reader, out line1, out line2);

				} while (line2 != "EOF");
			}
		}

		protected void GetObjectsSection(BinaryReader reader, ref string line1, ref string line2)
		{
			if (line1 != "EOF")
			{
				do
				{
					if (line1 == "0" && line2 == "ENDSEC")
					{
						break;
					}

					GetLineCouple(reader, out line1, out line2);

				} while (line2 != "EOF");
			}
		}
		#endregion

		/// <summary>
		/// Passes an entity on to the module that reads it.  Returns false when the
		/// entity is not known and has only been skipped.
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <param name="reader"></param>
		/// <param name="drawingList"></param>
		protected bool ProcessEntities(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			bool unknowButProcessed = true;

			if (line1 == "0" && line2 == "POINT")
			{
				PointModule(reader, ref line1, ref line2, drawingList);
			}
			else
				if (line1 == "0" && line2 == "LINE")
			{
				LineModule(reader, ref line1, ref line2, drawingList);
			}
			else
					if (line1 == "0" && line2 == "POLYLINE")
			{
				PolylineModule(reader, ref line1, ref line2, drawingList);
			}
			else
						if (line1 == "0" && line2 == "LWPOLYLINE")
			{
				LWPolylineModule(reader, ref line1, ref line2, drawingList);
			}
			else
							if (line1 == "0" && line2 == "CIRCLE")
			{
				ArcModule(reader, ref line1, ref line2, drawingList);
			}
			else
								if (line1 == "0" && line2 == "ARC")
			{
				ArcModule(reader, ref line1, ref line2, drawingList);
			}
			else
									if (line1 == "0" && line2 == "ELLIPSE")
			{
				EllipseModule(reader, ref line1, ref line2, drawingList);
			}
			else
										if (line1 == "0" && line2 == "SPLINE")
			{
				SplineModule(reader, ref line1, ref line2, drawingList);
			}
			else
											if (line1 == "0" && line2 == "INSERT")
			{
				InsertModule(reader, ref line1, ref line2, drawingList);
			}
			else
												if (line1 == "0" && line2 == "TEXT")
			{
				TextModule(reader, ref line1, ref line2, drawingList);
			}
			else
													if (line1 == "0" && line2 == "ATTRIB")
			{
				AttribModule(reader, ref line1, ref line2, drawingList);
			}
			else
														if (line1 == "0" && line2 == "ATTDEF")
			{
				AttdefModule(reader, ref line1, ref line2, drawingList);
			}
			else
															if (line1 == "0" && line2 == "VIEWPORT")
			{
				ViewPortModule(reader, ref line1, ref line2, drawingList);
			}
			else
																if (line1 == "0" && line2 == "3DFACE")
			{
				ThreeDFaceModule(reader, ref line1, ref line2, drawingList);
			}
			else
			{
				unknowButProcessed = false;
				OtherModule(reader, ref line1, ref line2, drawingList);
			}
			return unknowButProcessed;
		}
		#region reader modules

		/// <summary>
		/// Processes a block definition.
		/// </summary>
		/// <param name="reader">The reader</param>
		/// <param name="line1">Code line to be filled by the code-value reader.</param>
		/// <param name="line2">The second line of the code value to be filled by the code-value reader.</param>
		/// <param name="drawingList">The drawing list</param>
		protected void BlockModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			double X = 0;
			double Y = 0;
			double Z = 0;
			string layer = "0";
			string blockName = "";
			string flags = "";

			List<AnaliticalShape> blockDrawingList = new List<AnaliticalShape>();

			do
			{
				// The first pair read here follows "0 BLOCK", so codes 2, 8, 10 to 30 and 70
				// describe the block header. Any later "0" starts an entity inside the block.
				GetLineCouple(reader, out line1, out line2);

				if (line1 == "2")
				{
					blockName = line2;
				}
				else
					if (line1 == "8")
				{
					layer = line2;
				}
				else
						if (line1 == "10")
				{
					X = Convert.ToDouble(line2, nfi);
				}
				else
							if (line1 == "20")
				{
					Y = Convert.ToDouble(line2, nfi);
				}
				else
								if (line1 == "30")
				{
					Z = Convert.ToDouble(line2, nfi);
				}
				else
									if (line1 == "70")
				{
					flags = line2;
				}
				else
									if (line1 == "0" && line2 == "ENDBLK")
				{
					break; // out of the loop
				}
				else
									if (line1 == "0")
				{
					// Entity modules stop on the next "0" pair and set goBack. A known entity
					// leaves the same flag set again, so the following read returns that "0" pair
					// for dispatch. An ENDBLK that has already been read is caught just below.
					bool knewCommand = ProcessEntities(reader, ref line1, ref line2, blockDrawingList);

					if (knewCommand)
					{
						goBack = true;
					}

					if (line1 == "0" && line2 == "ENDBLK")
					{
						break;
					}
				}

			} while (line2 != "EOF");

			// create block
			AnaliticalBlock block = new AnaliticalBlock(X, Y, Z, layer, blockName, flags);

			// add the appropriate drawing into the block
			foreach (AnaliticalShape shape in blockDrawingList)
			{
				// Shapes added through AddToList already carry their own common data. Only shapes
				// without it take the block's name and layer.
				if (shape.CommonData == null)
				{
					shape.CommonData = new EntityCommon();
					shape.CommonData.BlockName = blockName;
					shape.CommonData.Layer = layer;
				}
				block.drawingList.Add(shape);
			}
			this.BlockDrawingList.Add(block);
		}

		/// <summary>
		/// The viewport is an object defined on the top level of the paperspace
		/// which is not applicable to this drawing system.
		/// </summary>
		/// <param name="reader">the reader with which to read the file</param>
		/// <param name="line1">the first line of the code to be filled by the code-value reader</param>
		/// <param name="line2">the second line of the code-value pair to be filled by the code-value reader</param>
		/// <param name="drawingList">the drawing list to be filled</param>
		protected void ViewPortModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			// no need to read any values - the viewport is paper-space.  if we need
			// the details in the future, we can add these.  the issue is the end of
			// the processing of the viewport is that we need to go back.
			do
			{
				GetLineCouple(reader, out line1, out line2);

			} while (line2 != "EOF" && line1 != "0");

			goBack = true;
		}

		/// <summary>
		/// An insert is a block expansion, defining the insertion point, layer and scaling of the
		/// block.
		/// </summary>
		/// <param name="reader">the file reader</param>
		/// <param name="line1">the first line of the code-value pair to be filled by the code-value reader</param>
		/// <param name="line2">the second line of the code-value pair to be filled by the code-value reader</param>
		/// <param name="drawingList">the drawing list into which this entity is added.</param>
		protected void InsertModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			double X = 0;
			double Y = 0;
			double Z = 0;
			double xScale = 1.0;
			double yScale = 1.0;
			double zScale = 1.0;
			double rotation = 0;
			EntityCommon common = new EntityCommon();

			do
			{
				GetLineCouple(reader, out line1, out line2);

				// Layer and other shared codes are consumed by EntityCommon first. Only the
				// remaining pairs reach the geometry codes below.
				if (!common.CommonModuleOrEmptyLine2(ref line1, ref line2))
				{
					if (line1 == "10")
					{
						X = Convert.ToDouble(line2, nfi);
					}
					else
						if (line1 == "20")
					{
						Y = Convert.ToDouble(line2, nfi);
					}
					else
							if (line1 == "30")
					{
						Z = Convert.ToDouble(line2, nfi);
					}
					else
								if (line1 == "41")
					{
						xScale = Convert.ToDouble(line2, nfi);
					}
					else
									if (line1 == "42")
					{
						yScale = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "43")
					{
						zScale = Convert.ToDouble(line2, nfi);
					}
					else
											if (line1 == "50")
					{
						rotation = Convert.ToDouble(line2, nfi);
					}
				}
			} while (line2 != "EOF" && line1 != "0");

			goBack = true;

			// An insert whose position fails the survey coordinate check is dropped without
			// notice.
			if (JaltaRa.SurveyMaths.IsValidCoord(X, Y, Z))
			{
				AnaliticalInsert dxfobject = new AnaliticalInsert(X, Y, Z, xScale, yScale, zScale, rotation);
				AddToList(dxfobject, drawingList, common);
			}
		}


		/// <summary>
		/// An attrib is a definition of an attribute inside an entity block.
		/// </summary>
		/// <param name="reader">the file reader</param>
		/// <param name="line1">the first line of the code-value pair to be filled by the code-value reader</param>
		/// <param name="line2">the second line of the code-value pair to be filled by the code-value reader</param>
		/// <param name="drawingList">the drawing list into which this entity is added.</param>
		protected void AttribModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			double X = 0;
			double Y = 0;
			double Z = 0;
			double X1 = 0;
			double Y1 = 0;
			double Z1 = 0;
			double height = 2.5;
			double rotation = 90;
			string textValue = "";
			string leg = "";
			string textstyle = "";
			int horiz = 0;
			int vertAlign = 0;

			EntityCommon common = new EntityCommon();

			do
			{
				GetLineCouple(reader, out line1, out line2);

				if (!common.CommonModuleOrEmptyLine2(ref line1, ref line2))
				{
					if (line1 == "1")
					{
						textValue = line2;
					}
					else
						if (line1 == "2")
					{
						leg = line2;
					}
					else
							if (line1 == "7")
					{
						textstyle = line2;
					}
					else
								if (line1 == "10")
					{
						X = Convert.ToDouble(line2, nfi);
					}
					else
									if (line1 == "20")
					{
						Y = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "30")
					{
						Z = Convert.ToDouble(line2, nfi);
					}
					else
											if (line1 == "11")
					{
						X1 = Convert.ToDouble(line2, nfi);
					}
					else
												if (line1 == "21")
					{
						Y1 = Convert.ToDouble(line2, nfi);
					}
					else
													if (line1 == "31")
					{
						Z1 = Convert.ToDouble(line2, nfi);
					}
					else
														if (line1 == "72")
					{
						horiz = Convert.ToInt32(line2, nfi);
					}
					else
															if (line1 == "74")
					{
						vertAlign = Convert.ToInt32(line2, nfi);
					}
					else
																if (line1 == "70")
					{
						Convert.ToInt32(line2, nfi);
					}
					else
																	if (line1 == "40")
					{
						height = Convert.ToDouble(line2, nfi);
					}
					else
																		if (line1 == "50")
					{
						// The file angle is converted to 90 minus that angle, wrapped into 0 to
						// 360. For example, 30 becomes 60 and 120 becomes 330 (-30 + 360). Values
						// above 450 stay negative.
						rotation = (90 - Convert.ToDouble(line2, nfi));
						if (rotation < 0)
						{
							rotation += 360;
						}
					}
				}

			} while (line2 != "EOF" && line1 != "0");

			string horizontal = "None";
			string vertical = "None";

			// Horizontal codes 1, 3, 4 and 5 all map to Centre. Any unknown code leaves "None",
			// which later becomes Left.
			switch (horiz)
			{
				case 0:
					horizontal = "Left";
					break;
				case 1:
				case 3:
				case 4:
				case 5:
					horizontal = "Centre";
					break;
				case 2:
					horizontal = "Right";
					break;
			}

			// The default branch makes every unknown vertical code Top, so the "None" fallback
			// below never applies here.
			switch (vertAlign)
			{
				case 0:
				case 1:
					vertical = "Bottom";
					break;
				case 2:
					vertical = "Centre";
					break;
				case 3:// Top
				default:
					vertical = "Top";
					break;
			}

			if (horizontal == "None")
			{
				horizontal = "Left";
			}

			if (vertical == "None")
			{
				vertical = "Centre";
			}

			// A zero second alignment point means it was not given, so the first point is used. A
			// real coordinate of exactly 0 is also replaced.
			if (X1 == 0)
			{
				X1 = X;
			}

			if (Y1 == 0)
			{
				Y1 = Y;
			}

			if (Z1 == 0)
			{
				Z1 = Z;
			}

			goBack = true;

			if (line1 == "0")
			{
				goBack = true;
			}

			if (JaltaRa.SurveyMaths.IsValidCoord(X1, Y1))
			{
				// The tag (code 2) is shown when present; otherwise the value (code 1) is shown.
				AnaliticalText dxfobject = new AnaliticalText(((!string.IsNullOrEmpty(leg)) ? leg : textValue), textstyle, (vertical + " " + horizontal), X1, Y1, rotation, height);
				AddToList(dxfobject, drawingList, common);
			}
		}

		/// <summary>
		/// An attrib def is a definition of an attribute inside a blocked entity.
		/// </summary>
		/// <param name="reader">the file reader</param>
		/// <param name="line1">the first line of the code-value pair to be filled by the code-value reader</param>
		/// <param name="line2">the second line of the code-value pair to be filled by the code-value reader</param>
		/// <param name="drawingList">the drawing list into which this entity is added.</param>
		protected void AttdefModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			double X = 0;
			double Y = 0;
			double Z = 0;
			double X1 = 0;
			double Y1 = 0;
			double Z1 = 0;
			double height = 2.5;
			double rotation = 90;
			string textValue = "";
			string leg = "";
			string textstyle = "";
			int horiz = 0;
			int vertAlign = 0;
			EntityCommon common = new EntityCommon();

			do
			{
				GetLineCouple(reader, out line1, out line2);

				if (!common.CommonModuleOrEmptyLine2(ref line1, ref line2))
				{
					if (line1 == "1")
					{
						textValue = line2;
					}
					else
						if (line1 == "2")
					{
						leg = line2;
					}
					else
							if (line1 == "7")
					{
						textstyle = line2;
					}
					else
								if (line1 == "10")
					{
						X = Convert.ToDouble(line2, nfi);
					}
					else
									if (line1 == "20")
					{
						Y = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "30")
					{
						Z = Convert.ToDouble(line2, nfi);
					}
					else
											if (line1 == "11")
					{
						X1 = Convert.ToDouble(line2, nfi);
					}
					else
												if (line1 == "21")
					{
						Y1 = Convert.ToDouble(line2, nfi);
					}
					else
													if (line1 == "31")
					{
						Z1 = Convert.ToDouble(line2, nfi);
					}
					else
														if (line1 == "72")
					{
						horiz = Convert.ToInt32(line2, nfi);
					}
					else
															if (line1 == "74")
					{
						vertAlign = Convert.ToInt32(line2, nfi);
					}
					else
																if (line1 == "70")
					{
						Convert.ToInt32(line2, nfi);
					}
					else
																	if (line1 == "40")
					{
						height = Convert.ToDouble(line2, nfi);
					}
					else
																		if (line1 == "50")
					{
						rotation = (90 - Convert.ToDouble(line2, nfi));
						if (rotation < 0)
						{
							rotation += 360;
						}
					}
				}
			} while (line2 != "EOF" && line1 != "0");

			string horizontal = "None";
			string vertical = "None";

			switch (horiz)
			{
				case 0:
					horizontal = "Left";
					break;
				case 1:
				case 3:
				case 4:
				case 5:
					horizontal = "Centre";
					break;
				case 2:
					horizontal = "Right";
					break;
			}

			switch (vertAlign)
			{
				case 0:
				case 1:
					vertical = "Bottom";
					break;
				case 2:
					vertical = "Centre";
					break;
				case 3:// Top
				default:
					vertical = "Top";
					break;
			}

			if (horizontal == "None")
			{
				horizontal = "Left";
			}

			if (vertical == "None")
			{
				vertical = "Centre";
			}

			if (X1 == 0)
			{
				X1 = X;
			}

			if (Y1 == 0)
			{
				Y1 = Y;
			}

			if (Z1 == 0)
			{
				Z1 = Z;
			}

			if (JaltaRa.SurveyMaths.IsValidCoord(X1, Y1))
			{
				// An ATTDEF with neither tag nor value adds no text. ATTRIB adds one even when
				// both are empty.
				if (!string.IsNullOrEmpty(leg) || !string.IsNullOrEmpty(textValue))
				{
					AnaliticalText dxfobject = new AnaliticalText(((!string.IsNullOrEmpty(leg)) ? leg : textValue), textstyle, (vertical + " " + horizontal), X1, Y1, rotation, height);
					AddToList(dxfobject, drawingList, common);
				}
			}

			goBack = true;
		}

		/// <summary>
		/// A text definition
		/// </summary>
		/// <param name="reader">the file reader</param>
		/// <param name="line1">the first line of the code-value pair to be filled by the code-value reader</param>
		/// <param name="line2">the second line of the code-value pair to be filled by the code-value reader</param>
		/// <param name="drawingList">the drawing list into which this entity is added.</param>
		protected void TextModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			double X = 0;
			double Y = 0;
			double X1 = 0;
			double Y1 = 0;
			double height = 2.5;
			double rotation = 90;
			string textValue = "";
			string textstyle = "";
			int horiz = 0;
			int vertAlign = 0;
			EntityCommon common = new EntityCommon();

			do
			{
				GetLineCouple(reader, out line1, out line2);

				if (!common.CommonModuleOrEmptyLine2(ref line1, ref line2))
				{
					if (line1 == "1")
					{
						textValue = line2;
					}
					else
						if (line1 == "7")
					{
						textstyle = line2;
					}
					else
							if (line1 == "10")
					{
						X = Convert.ToDouble(line2, nfi);
					}
					else
								if (line1 == "20")
					{
						Y = Convert.ToDouble(line2, nfi);
					}
					else
									if (line1 == "11")
					{
						X1 = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "21")
					{
						Y1 = Convert.ToDouble(line2, nfi);
					}
					else
											if (line1 == "72")
					{
						horiz = Convert.ToInt32(line2, nfi);
					}
					else
												if (line1 == "73")
					{
						vertAlign = Convert.ToInt32(line2, nfi);
					}
					else
													if (line1 == "40")
					{
						height = Convert.ToDouble(line2, nfi);
					}
					else
														if (line1 == "50")
					{
						rotation = (90 - Convert.ToDouble(line2, nfi));
						if (rotation < 0)
						{
							rotation += 360;
						}
					}
				}
			} while (line2 != "EOF" && line1 != "0");

			string horizontal = "None";
			string vertical = "None";

			switch (horiz)
			{
				case 0:
					horizontal = "Left";
					break;
				case 1:
				case 3:
				case 4:
				case 5:
					horizontal = "Centre";
					break;
				case 2:
					horizontal = "Right";
					break;
			}

			// Text uses code 73 for vertical alignment, and its 0 maps to Centre. ATTRIB and
			// ATTDEF use code 74, where 0 maps to Bottom.
			switch (vertAlign)
			{
				case 1:
					vertical = "Bottom";
					break;
				case 0:
				case 2:
					vertical = "Centre";
					break;
				case 3:// Top
				default:
					vertical = "Top";
					break;
			}

			if (horizontal == "None")
			{
				horizontal = "Left";
			}

			if (vertical == "None")
			{
				vertical = "Centre";
			}

			if (X1 == 0)
			{
				X1 = X;
			}

			if (Y1 == 0)
			{
				Y1 = Y;
			}

			// Text with an empty string is dropped.
			if (JaltaRa.SurveyMaths.IsValidCoord(X1, Y1) && !string.IsNullOrEmpty(textValue))
			{
				AnaliticalText dxfobject = new AnaliticalText(textValue, textstyle, (vertical + " " + horizontal), X1, Y1, rotation, height);
				AddToList(dxfobject, drawingList, common);
			}

			goBack = true;
		}

		/// <summary>
		/// Process a point
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <param name="reader"></param>
		/// <param name="drawingList"></param>
		protected void PointModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			double X = 0;
			double Y = 0;
			double Z = 0;
			EntityCommon common = new EntityCommon();

			do
			{
				GetLineCouple(reader, out line1, out line2);

				if (!common.CommonModuleOrEmptyLine2(ref line1, ref line2))
				{
					if (line1 == "10")
					{
						X = Convert.ToDouble(line2, nfi);
					}
					else
						if (line1 == "20")
					{
						Y = Convert.ToDouble(line2, nfi);
					}
					else
							if (line1 == "30")
					{
						Z = Convert.ToDouble(line2, nfi);
					}
				}
			} while (line2 != "EOF" && line1 != "0");

			goBack = true;

			if (JaltaRa.SurveyMaths.IsValidCoord(X, Y, Z))
			{
				// For DGS files that are not Valronia, the point gets a code based on its layer.
				// Otherwise the code is null.
				AddToList(new AnaliticalPoint(X, Y, Z, GetConvertedPointCode(common.Layer)), drawingList, common);
			}

		}

		/// <summary>
		/// Any module not processed is processed here.  It is essentially a dummy
		/// read of information without any processing.
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <param name="reader"></param>
		protected void OtherModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			do
			{
				GetLineCouple(reader, out line1, out line2);

			} while (line2 != "EOF" && line1 != "0");

			goBack = true;
		}

		protected void SplineModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			bool isClosed = false;
			int nKnots = 0;

			AnaliticalSpline spline = new AnaliticalSpline();
			AnaliticalPoint pt = null;

			EntityCommon common = new EntityCommon();
			spline.CommonData = common;

			// The spline goes into the list before its data is read, so it is kept even when
			// reading ends early at code 60.
			drawingList.Add(spline);

			do
			{
				GetLineCouple(reader, out line1, out line2);

				if (!common.CommonModuleOrEmptyLine2(ref line1, ref line2))
				{
					if (line1 == "70") // spline type flag
					{
						isClosed = ((Convert.ToInt32(line2, nfi) & 1) == 1);
					}
					else
						if (line1 == "71") // degree
					{
						// Code 71 holds the degree, and it is what Define receives as its first
						// argument.
						nKnots = Convert.ToInt32(line2);
					}
					else
							if (line1 == "72") // number of knots
					{
						// don't actually need it, we count them below
						Convert.ToInt32(line2);
					}
					else
								if (line1 == "73") // number of control points
					{
						// don't actually need it, we count them below
						Convert.ToInt32(line2);
					}
					else
									if (line1 == "40") // knot value
					{
						// Define runs once, on the first knot, using the degree and closed flag
						// read so far. Codes 70 and 71 therefore have to come before the first 40.
						if (!spline.IsDefined())
						{
							spline.Define(nKnots, isClosed, splineSegments);
						}
						spline.AddKnot(Convert.ToDouble(line2, nfi));
					}
					else
										if (line1 == "10") // control point x
					{
						if (pt == null)
						{
							pt = new AnaliticalPoint();
						}

						double pt_x = Convert.ToDouble(line2, nfi);
						pt.x = pt_x;
					}
					else
											if (line1 == "20") // control point y
					{
						if (pt == null)
						{
							pt = new AnaliticalPoint();
						}

						double pt_y = Convert.ToDouble(line2, nfi);
						pt.y = pt_y;
					}
					else
												if (line1 == "30") // control point control point z - out and finish off as far as we are concerned.
					{
						//ignore z value
						if (pt == null)
						{
							pt = new AnaliticalPoint();
						}

						Convert.ToDouble(line2, nfi);

						// A control point is stored only when its z code arrives. An x/y pair
						// without a z is held over and merged into the next point.
						spline.AddControlPoint(pt);
						pt = null;
					}
					else
													if (line1 == "60")
					{
						// Code 60 ends the module without setting goBack. The pair is lost, and
						// the caller's next read continues after it.
						return;
					}
				}
			} while (line2 != "EOF" && line1 != "0");

			goBack = true;
		}

		protected void LineModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			double X = 0;
			double Y = 0;
			double Z = 0;
			double X1 = 0;
			double Y1 = 0;
			double Z1 = 0;
			EntityCommon common = new EntityCommon();

			do
			{
				GetLineCouple(reader, out line1, out line2);

				if (!common.CommonModuleOrEmptyLine2(ref line1, ref line2))
				{
					if (line1 == "10")
					{
						X = Convert.ToDouble(line2, nfi);
					}
					else
						if (line1 == "20")
					{
						Y = Convert.ToDouble(line2, nfi);
					}
					else
							if (line1 == "30")
					{
						Z = Convert.ToDouble(line2, nfi);
					}
					else
								if (line1 == "11")
					{
						X1 = Convert.ToDouble(line2, nfi);
					}
					else
									if (line1 == "21")
					{
						Y1 = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "31")
					{
						Z1 = Convert.ToDouble(line2, nfi);
					}
					else
											if (line1 == "60")
					{
						// Returning on code 60 skips the rest of this line, so the line is never
						// added. goBack also stays unset.
						return;
					}
				}
			} while (line2 != "EOF" && line1 != "0");

			goBack = true;

			if (JaltaRa.SurveyMaths.IsValidCoord(X, Y, Z) && JaltaRa.SurveyMaths.IsValidCoord(X1, Y1, Z1))
			{
				AddToList(new AnaliticalLine(X, Y, Z, X1, Y1, Z1, GetConvertedPointCode(common.Layer)), drawingList, common);
			}

		}

		/// <summary>
		/// Three D face is a three or four sided 3D polygon with solid thicker lines on some sides or not.  it is ignored mostly
		/// and the lines displayed as light lines.
		/// </summary>
		/// <param name="reader"></param>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <param name="drawingList"></param>
		protected void ThreeDFaceModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			double X = 0;
			double Y = 0;
			double Z = 0;
			double X1 = 0;
			double Y1 = 0;
			double Z1 = 0;

			double X2 = 0;
			double Y2 = 0;
			double Z2 = 0;

			double X3 = 0;
			double Y3 = 0;
			double Z3 = 0;

			EntityCommon common = new EntityCommon();

			do
			{
				GetLineCouple(reader, out line1, out line2);

				if (!common.CommonModuleOrEmptyLine2(ref line1, ref line2))
				{
					if (line1 == "10")
					{
						X = Convert.ToDouble(line2, nfi);
					}
					else
						if (line1 == "20")
					{
						Y = Convert.ToDouble(line2, nfi);
					}
					else
							if (line1 == "30")
					{
						Z = Convert.ToDouble(line2, nfi);
					}
					else
								if (line1 == "11")
					{
						X1 = Convert.ToDouble(line2, nfi);
					}
					else
									if (line1 == "21")
					{
						Y1 = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "31")
					{
						Z1 = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "12")
					{
						X2 = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "22")
					{
						Y2 = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "32")
					{
						Z2 = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "13")
					{
						X3 = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "23")
					{
						Y3 = Convert.ToDouble(line2, nfi);
					}
					else
											if (line1 == "33")
					{
						Z3 = Convert.ToDouble(line2, nfi);
					}
					else
											if (line1 == "60")
					{
						return;
					}
				}
			} while (line2 != "EOF" && line1 != "0");

			goBack = true;

			// The fourth corner is not validated; only the first three must be valid coordinates.
			if (JaltaRa.SurveyMaths.IsValidCoord(X, Y, Z) &&
				JaltaRa.SurveyMaths.IsValidCoord(X1, Y1, Z1) &&
				JaltaRa.SurveyMaths.IsValidCoord(X2, Y2, Z2))
			{
				AddToList(new Analitical3DFace(X, Y, Z, X1, Y1, Z1, X2, Y2, Z2, X3, Y3, Z3), drawingList, common);
			}

		}

		/// <summary>
		/// process a polyline which is effectively a set of lines.  it is processed either
		/// as a set of lines, or a connected chain of points.
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <param name="reader"></param>
		/// <param name="drawingList"></param>
		protected void PolylineModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			double X = 0;
			double Y = 0;
			double Z = 0;
			double bulge = 0;
			int nextChain = NextChain++;
			int polylineFlags = 0;
			AnaliticalPoint firstpoint = null;

			EntityCommon common = new EntityCommon();

			do
			{
				GetLineCouple(reader, out line1, out line2);
				if (!common.CommonModuleOrEmptyLine2(ref line1, ref line2))
				{
					if (line1 == "70")
					{
						polylineFlags = Convert.ToInt32(line2);
					}
					else
						if (line1 == "0" && line2 == "VERTEX")
					{
						// Inside a VERTEX, EntityCommon codes are not processed; only 10, 20, 30
						// and 42 are taken. A vertex is stored when the next VERTEX or the SEQEND
						// arrives.
						GetLineCouple(reader, out line1, out line2);

						do
						{
							if (line1 == "10")
							{
								X = Convert.ToDouble(line2, nfi);
							}
							else
								if (line1 == "20")
							{
								Y = Convert.ToDouble(line2, nfi);
							}
							else
									if (line1 == "30")
							{
								Z = Convert.ToDouble(line2, nfi);
							}
							else
										if (line1 == "42")
							{
								bulge = Convert.ToDouble(line2, nfi);
							}

							GetLineCouple(reader, out line1, out line2);

							if (line1 == "0" && line2 == "VERTEX")
							{
								ProcessVertex(X, Y, Z, bulge, drawingList, common, ref firstpoint, nextChain, false);
								// Values are reset after each vertex, so a code missing from the
								// next vertex reads as 0.
								X = Y = Z = bulge = 0;
							}
							else
								if (line1 == "0" && line2 == "SEQEND")
							{
								ProcessVertex(X, Y, Z, bulge, drawingList, common, ref firstpoint, nextChain, true);
								X = Y = Z = bulge = 0;
								break;
							}
							else
									if (line2 == "EOF")
							{
								break;
							}
						} while (true);
					}
				}

			} while (line2 != "EOF" && line1 != "0");

			goBack = true;

			// A closed polyline (flag bit 1) adds the first vertex object to the list a second
			// time. This closes the chain, and the same instance appears twice.
			if ((polylineFlags & 1) == 1)
			{
				AddToList(firstpoint, drawingList, common);
			}
		}

		/// <summary>
		/// LWPolyline is a lightweight version of a polyline which may be made up of 
		/// 0 or more arcs and straight lines. 
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <param name="reader"></param>
		/// <param name="drawingList"></param>
		protected void LWPolylineModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			double X = 0;
			double Y = 0;
			double Z = 0;
			double bulge = 0;
			int nextChain = NextChain++;
			int polylineFlags = 0;
			AnaliticalPoint firstpoint = null;

			EntityCommon common = new EntityCommon();
			bool ptAdded = false;

			do
			{
				GetLineCouple(reader, out line1, out line2);
				if (!common.CommonModuleOrEmptyLine2(ref line1, ref line2))
				{
					if (line1 == "90")
					{
						Convert.ToInt32(line2);
						/*
						 * dont need the number of points
						 * 
						 * */
					}
					else
						if (line1 == "70")
					{
						polylineFlags = Convert.ToInt32(line2);
					}
					else
							if (line1 == "10")
					{
						// Code 10 starts a new vertex. The previous one is stored once its y has
						// been seen. The final vertex is stored after the loop.
						if (ptAdded)
						{
							// Lightweight polylines carry no z here, so every vertex is stored
							// with z 0.
							ProcessVertex(X, Y, Z, bulge, drawingList, common, ref firstpoint, nextChain, false);
							X = Y = Z = bulge = 0;
							ptAdded = false;
						}

						X = Convert.ToDouble(line2, nfi);
					}
					else
								if (line1 == "20")
					{
						ptAdded = true;
						Y = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "42")
					{
						bulge = Convert.ToDouble(line2, nfi);
					}
					else
											if (line1 == "60")
					{
						return;
					}
				}

			} while (line2 != "EOF" && line1 != "0");

			// A file that ends or breaks at code 60 never reaches this point, so its last vertex
			// is lost.
			if (ptAdded)
			{
				ProcessVertex(X, Y, Z, bulge, drawingList, common, ref firstpoint, nextChain, true);
				X = Y = Z = bulge = 0;
			}

			goBack = true;

			if ((polylineFlags & 1) == 1)
			{
				AddToList(firstpoint, drawingList, common);
			}

		}

		/// <summary>
		/// This either adds a new point to the master drawing list, or updates 
		/// an existing point in the chained set of points.
		/// </summary>
		/// <param name="x1"></param>
		/// <param name="y1"></param>
		/// <param name="z1"></param>
		/// <param name="bulge"></param>
		/// <param name="drawingList"></param>
		/// <param name="common"></param>
		/// <param name="firstpoint"></param>
		/// <param name="chain"></param>
		/// <param name="endNow"></param>
		public void ProcessVertex(double x1, double y1, double z1, double bulge, List<AnaliticalShape> drawingList, EntityCommon common, ref AnaliticalPoint firstpoint, int chain, bool endNow)
		{
			// An invalid vertex is skipped and cannot become the first point, so the closing step
			// uses the first valid one. If none is valid, firstpoint stays null.
			if (JaltaRa.SurveyMaths.IsValidCoord(x1, y1, z1))
			{
				AnaliticalPoint dxfobject = new AnaliticalPoint(x1, y1, z1, bulge);
				if (chain != 0)
				{
					dxfobject.Chain = chain;
				}
				AddToList(dxfobject, drawingList, common);
				if (firstpoint == null)
				{
					firstpoint = dxfobject;
				}
			}
		}

		/// <summary>
		/// process an ARC/CIRCLE definition which fills in a list of points in a chain
		/// or as a circle description if this is possible.
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <param name="reader"></param>
		/// <param name="drawingList"></param>
		protected void ArcModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			double X = 0;
			double Y = 0;
			double Z = 0;
			double radius = 0;
			double startAngle = 0;
			double endAngle = 0;
			EntityCommon common = new EntityCommon();

			do
			{
				GetLineCouple(reader, out line1, out line2);

				if (!common.CommonModuleOrEmptyLine2(ref line1, ref line2))
				{
					if (line1 == "10")
					{
						X = Convert.ToDouble(line2, nfi);
					}
					else
						if (line1 == "20")
					{
						Y = Convert.ToDouble(line2, nfi);
					}
					else
							if (line1 == "30")
					{
						Z = Convert.ToDouble(line2, nfi);
					}
					else
								if (line1 == "40")
					{
						radius = Convert.ToDouble(line2, nfi);
					}
					else
									if (line1 == "50")
					{
						startAngle = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "51")
					{
						endAngle = Convert.ToDouble(line2, nfi);
					}
				}
			} while (line2 != "EOF" && line1 != "0");

			goBack = true;

			if (JaltaRa.SurveyMaths.IsValidCoord(X, Y, Z))
			{
				// A CIRCLE comes through here as well. With no 50/51 codes, both angles stay 0.
				AnaliticalArc dxfobject = new AnaliticalArc(X, Y, Z, radius, startAngle, endAngle);
				AddToList(dxfobject, drawingList, common);
			}
		}

		/// <summary>
		/// Process an ellipse and fill in either an ellipse discription or a chain 
		/// of points.
		/// </summary>
		/// <param name="line1"></param>
		/// <param name="line2"></param>
		/// <param name="reader"></param>
		/// <param name="drawingList"></param>
		protected void EllipseModule(BinaryReader reader, ref string line1, ref string line2, List<AnaliticalShape> drawingList)
		{
			double X = 0;
			double Y = 0;
			double X1 = 0;
			double Y1 = 0;
			double Z1 = 0;
			double ratio = 0;

			double start = 0;
			double end = 0;
			int mirror = 0;
			EntityCommon common = new EntityCommon();

			do
			{
				GetLineCouple(reader, out line1, out line2);

				if (!common.CommonModuleOrEmptyLine2(ref line1, ref line2))
				{
					if (line1 == "10")
					{
						X = Convert.ToDouble(line2, nfi);
					}
					else
						if (line1 == "20")
					{
						Y = Convert.ToDouble(line2, nfi);
					}
					else
							if (line1 == "30")
					{
						Convert.ToDouble(line2, nfi);
					}
					else
								if (line1 == "11")
					{
						X1 = Convert.ToDouble(line2, nfi);
					}
					else
									if (line1 == "21")
					{
						Y1 = Convert.ToDouble(line2, nfi);
					}
					else
										if (line1 == "31")
					{
						Z1 = Convert.ToDouble(line2, nfi);
					}
					else
											if (line1 == "40")
					{
						ratio = Convert.ToDouble(line2, nfi);
					}
					else
												if (line1 == "41")
					{
						start = Convert.ToDouble(line2, nfi);
					}
					else
													if (line1 == "42")
					{
						end = Convert.ToDouble(line2, nfi);
					}
					else
														if (line1 == "230")
					{
						mirror = (int)Convert.ToDouble(line2, nfi);
					}
					else
															if (line1 == "60")
					{
						return;
					}
				}
			} while (line2 != "EOF" && line1 != "0");

			goBack = true;

			// Codes 11/21/31 give the major axis end relative to the centre, so its length is the
			// semi-major distance. The minor distance is that length times ratio; for example, 10
			// with ratio 0.5 gives 5.
			AnaliticalLine major = new AnaliticalLine(0, 0, 0, X1, Y1, Z1);

			double majorDistance = (major.GetLength());
			double minorDistance = (major.GetLength() * ratio);
			double rotation = major.GetAngle();
			// The number of segments is the circumference of a circle with the major radius,
			// divided by the segment length in file units. With maxInterpolationLine 0 the divisor
			// is 0; the double result is then infinite, and the int cast gives an undefined count.
			int interpolationOn = (int)(2.0 * Math.PI * majorDistance / (maxInterpolationLine / MC_Constants.MCD_MILLIMETRE_CONVERT));

			if (JaltaRa.SurveyMaths.IsValidCoord(X, Y))
			{
				AnaliticalEllipse shape = new AnaliticalEllipse(X, Y, majorDistance, minorDistance,
					rotation, start, end, false, interpolationOn);

				// Code 230 (extrusion z) equal to -1 flips the ellipse about the vertical line
				// through its centre.
				if (mirror == -1)
				{
					shape.Mirror(X, Y, X, Y + 1.0);
				}

				AddToList(shape, drawingList, common);
			}
		}
		#endregion

		// DGS/DXF Layer codes and conversions
		private string GetConvertedPointCode(string layer)
		{
			if (!string.IsNullOrEmpty(layer) && IsDGS && !IsValronia)
			{
				// On DGS layers that are not Valronia, names starting with "PT_" are point-cross
				// layers, and all others join.
				return (layer.StartsWith("PT_")) ? MC_Constants.DGS_CODE_POINT_CROSS : MC_Constants.DGS_CODE_JOIN_ANY;
			}
			return null;
		}

		private string GetConvertedLayerCode(string layer)
		{
			if (!string.IsNullOrEmpty(layer) && IsDGS && !IsValronia)
			{
				// Such PT_ layers are placed on BASE; other names pass through unchanged.
				return (layer.StartsWith("PT_")) ? "BASE" : layer;
			}
			return layer;
		}

		/// <summary>
		/// This returns a list of shapes which are defined in the file
		/// </summary>
		/// <returns></returns>
		public AnaliticalShape[] GetShapes()
		{
			return MasterDrawingList.ToArray();
		}

		/// <summary>
		/// This returns the list of points in the file.  For non-point shapes, the points that
		/// describe the object will be provided.
		/// </summary>
		/// <returns></returns>
		public AnaliticalPoint[] GetPoints()
		{
			List<AnaliticalPoint> points = new List<AnaliticalPoint>();
			for (int i = 0; i < MasterDrawingList.Count; i++)
			{
				// The cast needs GetCurvePoints to return something that is already a sequence of
				// AnaliticalPoint; any other type throws.
				points.AddRange(MasterDrawingList[i].GetCurvePoints());
			}
			return points.ToArray();
		}

		public int SplineSegments
		{
			get { return splineSegments; }
			set { splineSegments = value; }
		}
	}
}
