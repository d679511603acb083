/*
 * Holds XML-serializable settings records for program start counts, program and installation data,
 * job contents (view headers, messages, contour steps, print numbering) and version info, plus two
 * working classes. PointDuplicates stores options for bringing new points into a job. One of
 * LoadFromAscii, ConfigureLandXML, ConfigureCutPasteXML or LoadFromTool sets it up;
 * GetStartPointNo and GetNextPointNo then choose each point's number. The pending Nextstep action
 * those calls leave is cleared by StepForward and checked by RenumberNow. TextXML is a keyed text
 * attribute that goes to and from an XML fragment through XmlSerializer; its stored form carries a
 * "__PX__" prefix.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using JaltaRa;
using CommonSettings;
using File_MCD.ASCII;

namespace File_MCD
{
	/// <summary>
	/// Serialized under the root "StartData". XmlSerializer runs the field initializers first and
	/// then overwrites only the elements present, so a missing element keeps its default.
	/// </summary>
	[XmlRoot("StartData", Namespace = "", IsNullable=false)]
	public class MCstartdata
	{
		[XmlElement("Views")]
		public int Views = 100;

		[XmlElement("Days")]
		public long Days = 1;

		/// <summary>
		/// Empty body: calling Clear leaves Views and Days as they are.
		/// </summary>
		public void Clear()
		{
		}

		public void Step()
		{
			// Each call adds one to Views; Days is not changed by any method shown here.
			Views++;
		}
	}

#pragma warning disable IDE1006 // Naming Styles
	/// <summary>
	/// Program data record. The defaults apply whenever the serialized data has no matching
	/// element.
	/// </summary>
	[XmlRoot("PgmData", Namespace = "", IsNullable = false)]
	public class MCpgmdata
	{
		[XmlElement("NextViewNo")]
		public int NextViewNo = 137;

		[XmlElement("ProgramData")]
		public string ProgramData = "ABCDEF";
	}
#pragma warning restore

	/// <summary>
	/// The string fields default to the literal text "null", not a null reference. InstallDate has
	/// no initializer, so it stays null until it is assigned, and XmlSerializer writes no element
	/// for a null string.
	/// </summary>
	[XmlRoot("MCpgmdataInner", Namespace = "", IsNullable = false)]
	public class MCpgmdatainner
	{
		[XmlElement("Path")]
		public string mcPath = "null";

		[XmlElement("RegKey")]
		public string RegistrationKey = "null";

		[XmlElement("InstallDate")]
		public string InstallDate;

		[XmlElement("Starts")]
		public int Starts = 1;

		[XmlElement("TimerFile")]
		public string TimerFilePath = "null";

		public void Clear()
		{
		}
	}

	[XmlRoot("MCjobdata", Namespace = "", IsNullable = false)]
	public class MCjobdata
	{
		[XmlElement("NextViewNo")]
		public int NextViewNo = 1;

        /// <summary>
        /// The unnamed XmlElement applies only to MinorContourStep. MajorContourStep is still
        /// serialized, because it is a public field, under its own field name.
        /// </summary>
        [XmlElement]
        public int MinorContourStep = 1000;
        public int MajorContourStep = 5000;

        /// <summary>
        /// The serializer knows MCheader as the only item type for this list, and writes each entry
        /// as a View element.
        /// </summary>
        [XmlArray("Views"), XmlArrayItem("View", typeof(File_MCD.MCheader))]
		public ArrayList Views = new ArrayList();

        /// <summary>
        /// Each message is written as a Msg element holding a string.
        /// </summary>
        [XmlArray("Messages"), XmlArrayItem("Msg", typeof(string))]
        public ArrayList Messages = new ArrayList();

		[XmlElement("NextPrintNo")]
		public int NextPrintNo = 1;

		/// <summary>
		/// Resets view numbering and empties both lists. It leaves the contour steps and
		/// NextPrintNo unchanged.
		/// </summary>
		public void Clear()
		{
			NextViewNo = 1;
			Views.Clear();
			Messages.Clear();
		}
	}

#pragma warning disable IDE1006 // Naming Styles
	[XmlRoot("PgmVersionData", Namespace = "", IsNullable = false)]
	public class MCpgmversiondata
	{
		[XmlElement("Version")]
		public int Version = 5;

		[XmlElement("Release")]
		public int Release = 0;

		[XmlElement("Online")]
		public bool Online = false;

		[XmlElement("ProgramData")]
		public string ProgramData = "";

		[XmlElement("ProgramVersionString")]
		public string ProgramVersionString = "???";
	}
#pragma warning restore

	/// <summary>
	/// Option set and running state for adding points. The setup methods fill the flags, then the
	/// numbering methods read them and update PointStart, CurrentPointNo and Nextstep as points are
	/// processed.
	/// </summary>
	public class PointDuplicates
	{
		public bool RenumberConsecutively = false;
		public bool RenumberRelatively = false;
		public bool OriginalNumbers = false;
		public bool PromptPointNo = false;
		public bool PromptCoord = false;
		public bool UseCoordHeight = false;

		public bool AllowDuplicates = false;

		/// <summary>
		/// LoadFromAscii raises any tolerance below 0.00099 to 0.00099, so these 0.0005 defaults
		/// survive only when that method is not called.
		/// </summary>
		public double DeltaEast = 0.0005;
		public double DeltaNorth = 0.0005;

		public float DeltaHeight = 0.0005f;
		public NewPointDataSource SourceOfData = NewPointDataSource.Point;

		public bool AllowDuplicateLinesByLayer = true;

		public bool LoadCodes = false;

		/// <summary>
		/// Pending follow-up action chosen by the numbering methods. StepForward clears it and
		/// RenumberNow reads it.
		/// </summary>
		public NewPointDuplicateOption Nextstep = NewPointDuplicateOption.None;

		public bool DuplicateNextPointNo = false;
		public bool DuplicateMerge = false;
		public bool DuplicateOverwrite = false;
		public bool DuplicateOffset = false;

		public bool DuplicateCoordIgnore = false;
		public bool DuplicateCoordCreate = false;
		public bool DuplicateCoordAverage = false;
		public bool DuplicateCoordMerge = false;
		public bool DuplicateCoordOverwrite = false;

		public bool DuplicateApplyToAllPointNo = false;
		public bool DuplicateApplyToAllCoordinates = false;

		public bool ResultsView = false;
		public bool ResultsLog = false;
		public bool ResultsReport = false;
		public bool ResultsFieldReport = false;
		public bool ResultsPointSelection = false;
		public string ResultsPointSelectionName = "";

		public bool CodePreserveAll = false;
		public bool CodeToLayer = true;
		public bool CodeToLineArc = true;
		public bool CodeToString = false;

		public NewPointDataTarget TargetOfData = NewPointDataTarget.PointsAndLayers;
		/// <summary>
		/// PointStart is the next number handed out in renumber or duplicate modes. PointOffset is
		/// added to the incoming number in duplicate-offset mode.
		/// </summary>
		public uint PointStart = 0;
		public uint PointOffset = 0;

		/// <summary>
		/// CurrentPointNo records the incoming number passed to the last numbering call. The fields
		/// from CurrentDuplicateCoordPointNo to ExistingCoordinateType feed GetFormData.
		/// </summary>
		public uint CurrentPointNo = 0;
		public uint CurrentDuplicateCoordPointNo = 0;
		public long CurrentLayerid = -1;
		public string CurrentPointTargetName = "";
		public string DuplicateCoordinateType = "";
		public string ExistingCoordinateType = "";
		public string StationCode = "";
		public string DefaultCode = "";

		public float DefaultHeight = 0;
		public float NullHeightThreshold = 0;
		public bool UseNullHeightThreshold = true;

		public uint NewPointCount = 0;

		/// <summary>
		/// Sets only the two horizontal tolerances; DeltaHeight keeps its default.
		/// </summary>
		public PointDuplicates(double delta)
		{
			DeltaEast = delta;
			DeltaNorth = delta;
		}

		public PointDuplicates(){}

		/// <summary>
		/// Load New Point Duplicate information from Mcadmin ascii command file
		/// </summary>
		public void LoadFromAscii(AsciiManager ascii, uint currentStart)
		{
			// Radio and check options are read through IsTrue. PointStart starts at the caller's
			// currentStart and is replaced only when the B26tb value parses.
			RenumberConsecutively = ascii.IsTrue("B20rb");
			RenumberRelatively = ascii.IsTrue("B22rb");
			OriginalNumbers = ascii.IsTrue("B24rb");
			PointStart = currentStart;
			double dbl = 0.0;

			string val = ascii.GetCommand("B26tb");
			// The parsed value is made positive and then truncated by the uint cast, for example
			// "-250.7" gives 250. An empty or unparsable value keeps currentStart.
			if (!string.IsNullOrEmpty(val) && double.TryParse(val, out dbl))
			{
				PointStart = (uint)Math.Abs(dbl);
			}

			PromptPointNo = ascii.IsTrue("B30cb");

			PromptCoord = ascii.IsTrue("C12cb");
			UseCoordHeight = ascii.IsTrue("C24cb");

			// Each tolerance keeps its previous value when its command is empty or does not parse.
			// A parsed value is stored as its absolute value.
			val = ascii.GetCommand("C20tb");
			if (!string.IsNullOrEmpty(val))
			{
				dbl = 0.0;
				if (double.TryParse(val, out dbl))
				{
					DeltaEast = Math.Abs(dbl);
				}
			}

			val = ascii.GetCommand("C22tb");
			if (!string.IsNullOrEmpty(val))
			{
				dbl = 0.0;
				if (double.TryParse(val, out dbl))
				{
					DeltaNorth = Math.Abs(dbl);
				}
			}

			val = ascii.GetCommand("C26tb");
			if (!string.IsNullOrEmpty(val))
			{
				dbl = 0.0;
				if (double.TryParse(val, out dbl))
				{
					DeltaHeight = (float)Math.Abs(dbl);
				}
			}

			ResultsView = ascii.IsTrue("F10cb");
			ResultsLog = ascii.IsTrue("F12cb");
			ResultsReport = ascii.IsTrue("F14cb");
			ResultsPointSelection = ascii.IsTrue("F16cb");
			ResultsPointSelectionName = ascii.GetCommand("PointSelectionName");

			CodeToLayer = ascii.IsTrue("D10cb");
			CodePreserveAll = ascii.IsTrue("D11cb");
			CodeToLineArc = ascii.IsTrue("D12cb");
			CodeToString = ascii.IsTrue("D14cb");

			// Clamped after parsing, so small or absent inputs end at 0.00099. For example, a
			// command value of 0.0002 or the 0.0005 default both become 0.00099.
			if (DeltaEast < 0.00099) DeltaEast = 0.00099;
			if (DeltaNorth < 0.00099) DeltaNorth = 0.00099;
			if (DeltaHeight < 0.00099) DeltaHeight = 0.00099f;

			// The default height and the threshold come from AsciiManager properties rather than
			// keyed commands. Only the on/off switch is read from B14cb.
			DefaultHeight = (float)ascii.NullHeightWorld;
			UseNullHeightThreshold = ascii.IsTrue("B14cb");
			NullHeightThreshold = (float)ascii.NullHeightThreshold;
		}

		/// <summary>
		/// Send comand file data to pointduplicate
		/// </summary>
		/// <param name="currentStart"></param>
		public void ConfigureCutPasteXML(uint currentStart, float defaultHeight, string defaultCode)
		{
			DefaultHeight = defaultHeight;
			DefaultCode = defaultCode;
			RenumberConsecutively = false;
			RenumberRelatively = false;
			OriginalNumbers = true;
			PointStart = currentStart;

			PromptPointNo = false;

			CodeToLayer = false;
			CodeToLineArc = false;
			CodeToString = false;
		}

		/// <summary>
		/// Send comand file data to pointduplicate
		/// </summary>
		/// <param name="ascii"></param>
		/// <param name="currentStart"></param>
		public void ConfigureLandXML(AsciiManager ascii, uint currentStart, bool isTouchMcd)
		{
			// This branch returns before ascii is read, so it uses only currentStart.
			if (isTouchMcd)
			{
				RenumberConsecutively = false;
				RenumberRelatively = false;
				OriginalNumbers = true;
				PointStart = currentStart;

				PromptPointNo = false;

				CodeToLayer = false;
				CodeToLineArc = false;
				CodeToString = false;

				return;
			}
			
			// The numbering and result options are read the same way as in LoadFromAscii. The
			// tolerances are neither read nor clamped here, and ResultsFieldReport (A22cb) is read
			// only on this path.
			RenumberConsecutively = ascii.IsTrue("B20rb");
			RenumberRelatively = ascii.IsTrue("B22rb");
			OriginalNumbers = ascii.IsTrue("B24rb");
			PointStart = currentStart;
			double dbl = 0.0;

			string val = ascii.GetCommand("B26tb");
			if (!string.IsNullOrEmpty(val) && double.TryParse(val, out dbl))
			{
				PointStart = (uint)Math.Abs(dbl);
			}

			PromptPointNo = ascii.IsTrue("B30cb");

			ResultsView = ascii.IsTrue("F10cb");
			ResultsLog = ascii.IsTrue("F12cb");
			ResultsReport = ascii.IsTrue("F14cb");
			ResultsPointSelection = ascii.IsTrue("F16cb");
			ResultsPointSelectionName = ascii.GetCommand("PointSelectionName");

			ResultsFieldReport = ascii.IsTrue("A22cb");


			// Code conversion is fixed here rather than read from the command file: layer and
			// line/arc on, string off.
			CodeToLayer = true;
			CodeToLineArc = true;
			CodeToString = false;

			DefaultCode = ascii.GetCommand("B10tb");
			
			DefaultHeight = (float)ascii.NullHeightWorld;
			UseNullHeightThreshold = ascii.IsTrue("B14cb");
			NullHeightThreshold = (float)ascii.NullHeightThreshold;
		}

		/// <summary>
		/// Load New Point Form Data to PointDuplicates
		/// </summary>
		/// <param name="func"></param>
		/// <param name="data"></param>
		public void LoadFromTool(string func, string[] data)
		{
			if (func == "PointNumber")
			{
				double dbl = 0.0;
				for (int i = 0; i < data.Length; i += 2)
				{
					if (data[i] == "A10rb")
						DuplicateNextPointNo = data[i + 1] == "Y";
					else if (data[i] == "A12rb")
						DuplicateMerge = data[i + 1] == "Y";
					else if (data[i] == "A14rb")
						DuplicateOverwrite = data[i + 1] == "Y";
					else if (data[i] == "A18rb")
						DuplicateOffset = data[i + 1] == "Y";
					else if (data[i] == "Z10cb")
						DuplicateApplyToAllPointNo = data[i + 1] == "Y";
					else if (data[i] == "A10tb")
					{
						dbl = 0.0;
						if (double.TryParse(data[i + 1], out dbl))
						{
							// The uint cast truncates the fraction, so "12.9" gives 12. Text that
							// does not parse leaves PointStart unchanged.
							PointStart = (uint)dbl;
						}
					}
					else if (data[i] == "A18tb")
					{
						dbl = 0.0;
						if (double.TryParse(data[i + 1], out dbl))
						{
							PointOffset = (uint)dbl;
						}
					}
				}
			}

			else if (func == "PointCoordinates")
			{
				// Only the coordinate-duplicate flags are set here. Any func other than the two
				// handled leaves every field unchanged.
				for (int i = 0; i < data.Length; i += 2)
				{
					if (data[i] == "A10rb")
						DuplicateCoordIgnore = data[i + 1] == "Y";
					else if (data[i] == "A12rb")
						DuplicateCoordCreate = data[i + 1] == "Y";
					else if (data[i] == "A14rb")
						DuplicateCoordAverage = data[i + 1] == "Y";
					else if (data[i] == "A16rb")
						DuplicateCoordMerge = data[i + 1] == "Y";
					else if (data[i] == "A18rb")
						DuplicateCoordOverwrite = data[i + 1] == "Y";
					else if (data[i] == "Z10cb")
						DuplicateApplyToAllCoordinates = data[i + 1] == "Y";
				}
			}

		}

		/// <summary>
		/// func is ignored. The result uses the same flat label/value layout that LoadFromTool
		/// reads, with the label at each even index.
		/// </summary>
		public string[] GetFormData(string func)
		{
			return new string[] { "Current", 
                                            CurrentPointTargetName, 
											"NextPoint", 
											PointStart.ToString(),
											"DuplicateCoordinatePoint", 
											CurrentDuplicateCoordPointNo.ToString(),
											"DuplicateCoordinateType",
											DuplicateCoordinateType,
											"ExistingCoordinateType",
											ExistingCoordinateType
			};
		}

		/// <summary>
		/// Records the caller's next number in CurrentPointNo. Either renumber mode returns
		/// PointStart; otherwise the caller's number comes back unchanged.
		/// </summary>
		public uint GetStartPointNo(uint currentNextPointNo)
		{
			uint pointno = 0;

			pointno = CurrentPointNo = currentNextPointNo;

			if (RenumberConsecutively)
			{
				pointno = PointStart;
			}
			else if (RenumberRelatively)
			{
				pointno = PointStart;
			}

			return pointno;
		}

		public uint GetNextPointNo(uint current, uint currentNextPointNo)
		{
			return GetNextPointNo(current, currentNextPointNo, false);
		}

		/// <summary>
		/// Chooses the number for incoming point current. For a new point, consecutive mode returns
		/// currentNextPointNo and relative mode returns PointStart + current, for example 1000 + 25
		/// = 1025. With neither mode set, the result stays 0. For an existing number, the duplicate
		/// rules take priority, then prompting, then the fallback below.
		/// </summary>
		public uint GetNextPointNo(uint current, uint currentNextPointNo, bool alreadyExists)
		{
			uint pointno = 0;

			CurrentPointNo = current;

			if (!alreadyExists)
			{
				if (RenumberConsecutively == true)
				{
					pointno = currentNextPointNo;
				}
				else if (RenumberRelatively == true)
				{
					pointno = PointStart + current;
				}
			}
			// Check if point duplicates
			else if (DuplicateApplyToAllPointNo == true)
			{
				pointno = GetNextPointNoDuplicate(current, currentNextPointNo);
			}
			else if (PromptPointNo == true)
			{
				Nextstep = NewPointDuplicateOption.PromptOrProcessPointNo;
				pointno = current;
			}
			else
			{
				// Fallback for a clash: PointStart is bumped only when it equals current. For
				// example, PointStart 40 and current 40 gives 41, and PointStart stays 41.
				// Otherwise PointStart is returned without being advanced.
				if (current == this.PointStart) PointStart++;
				pointno = PointStart;
			}

			return pointno;
		}

		/// <summary>
		/// The first true flag wins, checked in the order next number, merge, overwrite, offset. If
		/// none is set, it returns 0 and Nextstep is not changed.
		/// </summary>
		public uint GetNextPointNoDuplicate(uint current, uint currentNextPointNo)
		{
			uint pointno = 0;

			CurrentPointNo = current;

			if (this.DuplicateNextPointNo == true)
			{
				// Hands out PointStart and then advances it, so repeated duplicates get
				// consecutive numbers. FindPointInJob asks the caller to check that the new number
				// is free.
				pointno = PointStart;
				PointStart++;
				Nextstep = NewPointDuplicateOption.FindPointInJob;
			}
			else if (this.DuplicateMerge == true)
			{
				pointno = current;
				Nextstep = NewPointDuplicateOption.PointDetailMerge;
			}
			else if (this.DuplicateOverwrite == true)
			{
				pointno = current;
				Nextstep = NewPointDuplicateOption.PointDetailOverwrite;
			}
			else if (this.DuplicateOffset == true)
			{
				// Example: current 25 with PointOffset 1000 gives 1025, which is then checked in
				// the job like a fresh number.
				pointno = current + PointOffset;
				Nextstep = NewPointDuplicateOption.FindPointInJob;
			}

			return pointno;
		}

		public void SetObservationPointAttributes(DataRecorder.Observation obs, double x, double y, string code)
		{
			// Points built from plain coordinates get DefaultHeight and point number 0.
			obs.SetCoordinates(x, y, DefaultHeight, true, DefaultHeight);
			obs.SetDetails(0, code, true, false);
		}

		/// <summary>
		/// Checks the height against the null threshold, if it matches sets contourable to false and returns the Default Height
		/// If no Null Height Threshold is set, return height
		/// </summary>
		public float GetObservationPointHeight(float height, ref char contourable)
		{
			// Only 'Y' counts as contourable going in. The result is written back as 'Y' or 'N',
			// so any other character comes back as 'N'.
			bool below = contourable == 'Y';
			float ret = GetObservationPointHeight(height, ref below);
			contourable = below ? 'Y' : 'N';
			return ret;
		}
		/// <summary>
		/// Checks the height against the null threshold, if it matches sets contourable to false and returns the Default Height
		/// If no Null Height Threshold is set, return height
		/// </summary>
		/// <remarks>If  UseNullHeightThreshold = false, that means no height threshold, return data intact</remarks>
		/// <param name="height">Height to check</param>
		/// <param name="contourable">Contourable state</param>
		public float GetObservationPointHeight(float height, ref bool contourable)
		{
			// The threshold is inclusive, counting heights equal within SurveyMaths.isequal. For
			// example, with threshold 0 a height of -1.5 becomes DefaultHeight and is marked
			// non-contourable. This method never turns contourable on.
			if (UseNullHeightThreshold)
			{
				if (SurveyMaths.isequal(height, NullHeightThreshold) || (height < NullHeightThreshold))
				{
					contourable = false;
					height = DefaultHeight;
				}
			}
			return height;
		}

		public void SetObservationPointAttributes(DataRecorder.Observation obs, MCfilept pt)
		{
			bool contourable = pt.Contourable();

			// Check height
			float height = GetObservationPointHeight(pt.height, ref contourable);
			// A height that ends up equal to DefaultHeight also stops contouring, even when it
			// came from the source data rather than the threshold.
			if (contourable && SurveyMaths.isequal(height, DefaultHeight)) contourable = false;

			obs.SetCoordinates(pt.east, pt.north, height, pt.HeightSet, DefaultHeight);
			obs.SetDetails(pt.ptno, pt.code, pt.CodeSet, contourable);
		}

		public void StepForward()
		{
			StepForward(null);
		}

		/// <summary>
		/// The two kinds of pending action are cleared by different calls. "AfterNewPoint" clears
		/// merge and overwrite, while a null or empty func clears FindPointInJob. Any other text
		/// does nothing.
		/// </summary>
		public void StepForward(string func)
		{
			if (!string.IsNullOrEmpty(func))
			{
				if (func == "AfterNewPoint")
				{
					if (Nextstep == NewPointDuplicateOption.PointDetailMerge || Nextstep == NewPointDuplicateOption.PointDetailOverwrite)
						Nextstep = NewPointDuplicateOption.None;
				}
				return;
			}

			if (Nextstep == NewPointDuplicateOption.FindPointInJob)
				Nextstep = NewPointDuplicateOption.None;
		}

		/// <summary>
		/// True only when a renumber mode is on and no find, merge or overwrite step is pending.
		/// None and PromptOrProcessPointNo both allow renumbering.
		/// </summary>
		public bool RenumberNow()
		{
			bool ret = false;

			if (Nextstep != NewPointDuplicateOption.FindPointInJob
				&& Nextstep != NewPointDuplicateOption.PointDetailMerge
				&& Nextstep != NewPointDuplicateOption.PointDetailOverwrite)
			{
				if (RenumberConsecutively || RenumberRelatively)
					ret = true;
			}

			return ret;
		}

		/// <summary>
		/// Stores display values that GetFormData returns on the next call.
		/// </summary>
		public void SetDuplicateCoordinateType(uint newpoint, string existingtype)
		{
			CurrentDuplicateCoordPointNo = newpoint;
			ExistingCoordinateType = existingtype;
		}

		public void SetNewCoordinateType(bool threeD)
		{
			DuplicateCoordinateType = threeD ? "(3d)" : "(2d)";
		}

		public bool SourceIsFile
		{
			// True only for LandXML and ASCII points-file sources.
			get { return (this.SourceOfData == NewPointDataSource.LandXML || this.SourceOfData == NewPointDataSource.ASCIIPointsFile); }
		}
	}

	#region D12 class

	/// <summary>
	/// Summary description for TextXML.
	/// </summary>
	[XmlRootAttribute( Namespace="", ElementName="txt")]
	[Serializable]
	public class TextXML : System.IDisposable
	{
		/// <summary>
		/// Character positions inside Lnk, where '1' marks the link as set. SizeOfField is the
		/// length given to a new Lnk.
		/// </summary>
		public enum LinkBytes
		{
			LinkedAnnotation = 0,
			LinkedAttribute = 1,
			SizeOfField = 2
		};

		/// <summary>
		/// Defines a 3 digit key before the actual name (with space separator)
		/// </summary>
		[XmlAttributeAttribute()]
		public string Key;
		/// <summary>
		/// Name of the Dat dta attribute
		/// </summary>
		[XmlAttributeAttribute()]
		public string Name;
		/// <summary>
		/// function of link indicated to the related annotation
		/// </summary>
		[XmlAttributeAttribute()]
		public string LinkId;
		/// <summary>
		/// The link bytes if attributes are linked to annotations
		/// </summary>
		[XmlAttributeAttribute()]
		public string Lnk;
		/// <summary>
		/// The linked command used if the text is a button
		/// </summary>
		[XmlAttributeAttribute()]
		public string Cmd;
		/// <summary>
		/// Contents of the attribute
		/// </summary>
		public string Dta;

        /// <summary>
        /// Parameterless constructor used by XmlSerializer when reading.
        /// </summary>
        public TextXML()
		{			
		}
		/// <summary>
		/// Construct when the key is not known - removes the key from the name string and sets.
		/// </summary>
		public TextXML(string name, string content)
		{
			// Splits a key prefix off the name, then sets Lnk to "00" through SetLinkedField. The
			// other constructors leave Lnk null.
			Key = name.GetXmlKeyFromName();
			Name = name.RemoveXmlKeyFromName();
			Dta = content;

			SetLinkedField(false, LinkBytes.LinkedAnnotation);
		}

        public TextXML(int key, string name, string content)
		{
			Key = key.ToString();
			Name = name;
			Dta = content;
		}

		public TextXML(string key, string name, string content)
		{
			Key = key;
			Name = name;
			Dta = content;
		}

        public int KeyAsInt
        {
            get { return Key.ToInt(); }
        }

        /// <summary>
        /// A key for XMl save - may be disabled with sort tables
        /// </summary>
		public string GetXmlKey(bool table)
		{
			if (table)
			{
				if (Key == "0") return "";
				return Key;
			}
			return GetXmlKey();
		}

        /// <summary>
        /// Return the 3 character key from Key - will be blank if "0"
        /// </summary>
        public string GetXmlKey()
        {
            // A positive key gets a "K" prefix, for example "123" gives "K123". The key "0" gives
            // an empty string, and any other key is returned as it is.
            if (KeyAsInt > 0)
            {
                return string.Format("K{0:000}", Key);
            }
            if (Key == "0") return "";
            return Key;
        }

		public void Dispose(bool dispose)
		{
			if (dispose)
				Dispose();
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// The ranges differ at their ends. Key 200 is a bearing but not an annotation, since
		/// IsKeyAnnotation excludes 200 and 299, while 201 to 203 are the spread bearings.
		/// </summary>
		public bool IsKeyAnnotation()
		{
			return ((200 < KeyAsInt) && (KeyAsInt < 299));
		}

		public bool IsKeyAnnotationBearing()
		{
			return ((200 <= KeyAsInt) && (KeyAsInt <= 210));
		}

		public bool IsKeyAnnotationDistance()
		{
			return KeyAsInt == 211;
		}

		public bool IsKeyAnnotationBearingSpread()
		{
			return ((201 <= KeyAsInt) && (KeyAsInt <= 203));
		}

		public bool IsLinked()
		{
			return GetLinkedField(LinkBytes.LinkedAnnotation);
		}

		/// <summary>
		/// Only three-character input is used; other lengths leave Cmd unchanged. With actual, the
		/// characters are copied as given. Otherwise the result is "l" or "r", then the middle
		/// character, then "n". The side starts as l when data[0] is 'l', and flips once for each
		/// of: a non-bearing key, a last character other than 's', and standard. Example:
		/// {'l','5','s'}, non-standard, key 205 gives "l5n"; with key 211 it gives "r5n".
		/// </summary>
		public void SetCommand(char[] data, bool actual, bool standard)
		{
			if (data.Length == 3)
			{
				if (actual)
				{
					Cmd = string.Format("{0}{1}{2}", data[0], data[1], data[2]);
				}
				else
				{
					if (!standard)
					{
						if (data[2] == 's')
						{
							if (data[0] == 'l')
							{
								if (IsKeyAnnotationBearing())
								{
									Cmd = string.Format("l{0}n", data[1]);
								}
								else
								{
									Cmd = string.Format("r{0}n", data[1]);
								}
							}
							else
							{
								if (IsKeyAnnotationBearing())
								{
									Cmd = string.Format("r{0}n", data[1]);
								}
								else
								{
									Cmd = string.Format("l{0}n", data[1]);
								}
							}
						}
						else
						{
							if (data[0] == 'l')
							{
								if (IsKeyAnnotationBearing())
								{
									Cmd = string.Format("r{0}n", data[1]);
								}
								else
								{
									Cmd = string.Format("l{0}n", data[1]);
								}
							}
							else
							{
								if (IsKeyAnnotationBearing())
								{
									Cmd = string.Format("l{0}n", data[1]);
								}
								else
								{
									Cmd = string.Format("r{0}n", data[1]);
								}
							}
						}
					}
					else
					{
						if (data[2] == 's')
						{
							if (data[0] == 'l')
							{
								if (IsKeyAnnotationBearing())
								{
									Cmd = string.Format("r{0}n", data[1]);
								}
								else
								{
									Cmd = string.Format("l{0}n", data[1]);
								}
							}
							else
							{
								if (IsKeyAnnotationBearing())
								{
									Cmd = string.Format("l{0}n", data[1]);
								}
								else
								{
									Cmd = string.Format("r{0}n", data[1]);
								}
							}
						}
						else
						{
							if (data[0] == 'l')
							{
								if (IsKeyAnnotationBearing())
								{
									Cmd = string.Format("l{0}n", data[1]);
								}
								else
								{
									Cmd = string.Format("r{0}n", data[1]);
								}
							}
							else
							{
								if (IsKeyAnnotationBearing())
								{
									Cmd = string.Format("r{0}n", data[1]);
								}
								else
								{
									Cmd = string.Format("l{0}n", data[1]);
								}
							}
						}
					}
				}
			}
		}

		public void SetLinked(bool data)
		{
			SetLinkedField(data, LinkBytes.LinkedAnnotation);
		}

		private bool GetLinkedField(LinkBytes pos)
		{
			// A null or empty Lnk reads as not linked. Otherwise the flag is true only when the
			// character at pos is '1'.
			if (string.IsNullOrEmpty(Lnk) || (Lnk.Length < (int)pos))
			{
				return false;
			}

			if (Lnk[(int)pos] == '1')
				return true;

			return false;
		}

		private void SetLinkedField(bool data, LinkBytes pos)
		{
			char[] chars;

			// Three cases. If Lnk already reaches pos, it is edited in place. If it is null or
			// empty, it starts as all '0'. If it is shorter, it is copied into a SizeOfField-long
			// array. Example: null Lnk with SetLinkedField(true, LinkedAttribute) gives "01".
			if (!string.IsNullOrEmpty(Lnk) && (Lnk.Length > (int)pos))   //field already exists
			{
				chars = Lnk.ToCharArray();
			}
			else if (string.IsNullOrEmpty(Lnk) || (Lnk.Length == 0))   //brand new field
			{
				chars = new char[(int)LinkBytes.SizeOfField];
				for (int i = 0; i < (int)LinkBytes.SizeOfField; i++)
				{
					chars[i] = '0';
				}
			}
			else   //existing field of insufficient size, we need to expand it.
			{
				int index = 0;
				chars = new char[(int)LinkBytes.SizeOfField];
				foreach (char c in Lnk)
				{
					chars[index++] = c;
				}
			}

			chars[(int)pos] = (data? '1' : '0');

			StringBuilder bld = new StringBuilder();
			foreach (char c in chars)
			{
				bld.Append(c);
			}
			Lnk = bld.ToString();
		}

		public void Clear()
		{
			// Key becomes "0", so GetXmlKey returns empty. Lnk, Cmd and LinkId are kept.
			this.Key = 0.ToString();
			this.Name = "";
			this.Dta = "";
		}

        /// <summary>
        /// Copies every attribute except LinkId.
        /// </summary>
        public void CopyTo(TextXML data)
		{
			data.Key = Key;
			data.Name = Name;
			data.Lnk = Lnk;
			data.Dta = Dta;
			data.Cmd = Cmd;
		}

		public bool IsValidName()
		{
			// False only when both Name and Dta are null or empty.
			return (!((string.IsNullOrEmpty(Name)) && (string.IsNullOrEmpty(Dta))));
		}

		public bool IsSameEntity(int key, string name)
		{
			// This overload compares keys by numeric value through KeyAsInt. The string overload
			// below compares the key text exactly. Both then apply IsSameName.
			if (KeyAsInt == key)
			{
				if (IsSameName(name))
				{
					return true;
				}
			}

			return false;
		}

        public bool IsSameEntity(string key, string name)
        {
            if (Key == key)
            {
                if (IsSameName(name))
                {
                    return true;
                }
            }

            return false;
        }

		public uint[] GetAnnotationLinkPoints()
		{
			return MCDtools.GetLinkPoints(this.Name);
		}

        /// <summary>
        /// Two points give "from-to" and three give "from-to-centre", both in the order given. Four
        /// points give a sorted, de-duplicated vertex name. Any other count gives "". Example:
        /// {12,5} gives "12-5", and {9,3,9,1} gives "1-3-9".
        /// </summary>
        public static string CreateName(uint[] pts)
        {
            if(pts.Length == 2)
                return CreateName(pts[0], pts[1]);
            else if(pts.Length == 3)
                return CreateName(pts[0], pts[1], pts[2]);
            else if(pts.Length == 4)
                return CreateVertexName(pts);

            return "";
        }

		public static string CreateName(uint from, uint to)
		{
			return from.ToString() + "-" + to.ToString();
		}

		public static string CreateName(uint from, uint to, uint cent)
		{
			return from.ToString() + "-" + to.ToString() + "-" + cent.ToString();
		}

		public static string CreateVertexName(uint[] pts)
		{
			// The sorted list drops repeated numbers and orders them ascending, so the same set of
			// points always yields the same name.
			System.Collections.Generic.SortedList<uint, bool> pntlst = new System.Collections.Generic.SortedList<uint, bool>(8);

			for (int i = 0; i < pts.Length; i++)
			{
				if (!pntlst.ContainsKey(pts[i]))
				{
					pntlst.Add(pts[i], true);
				}
			}

			return CreateVertexName(pntlst);
		}

		public static string CreateVertexName(ArrayList pts)
		{
			System.Collections.Generic.SortedList<uint, bool> pntlst = new System.Collections.Generic.SortedList<uint, bool>(8);

			for (int i = 0; i < pts.Count; i++)
			{
				// Items must be boxed uint values; unboxing any other type throws
				// InvalidCastException.
				if (!pntlst.ContainsKey((uint)pts[i]))
				{
					pntlst.Add((uint)pts[i], true);
				}
			}

			return CreateVertexName(pntlst);
		}

		public static string CreateVertexName(System.Collections.Generic.SortedList<uint, bool> keys)
		{
			int count = 0;
			System.Text.StringBuilder bld = new System.Text.StringBuilder();

			foreach (uint pt in keys.Keys)
			{
				if (count > 0) bld.Append('-');
				bld.Append(pt.ToString());

				count++;
			}

			return bld.ToString();
		}

		public bool IsSameName(string name)
		{
			// Two empty names match, but an empty name never matches a non-empty one.
			if (string.IsNullOrEmpty(name) && string.IsNullOrEmpty(Name)) return true;

			// compare name to this
			if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(Name))
			{
				// compare names
				if (name == Name)
				{
					return true;
				}

				// compare reversed name - maybe drawn in opposite direction.
				string[] split = name.Split('-');

				// A two-part name is also tried reversed, as a whole dash-delimited run inside
				// Name. For example, "5-3" matches "1-3-5-7". Wrapping both sides in dashes stops
				// "3-5" from matching inside "13-5".
				if (split.Length == 2)
				{
					string newname = split[1] + "-" + split[0];

					if (("-" + Name + "-").Contains("-" + newname + "-"))
					{
						return true;
					}
				}
			}

			return false;
		}

		public CommonSettings.Annotation.LinkedPair GetLinkedPair(long textId)
		{
			// Collects up to three positive numbers from Name, skipping empty, zero or non-numeric
			// parts. Unfilled slots stay 0, and a name without a dash gives all zeros. Example:
			// "12-0-7-9-4" gives 12, 7 and 9.
			uint[] links = new uint[3];

			if (!string.IsNullOrEmpty(Name) && Name.Contains("-"))
			{
				string[] split = Name.Split('-');

				int index = 0;
				uint pt = 0;
				foreach (string s in split)
				{
					pt = 0;
					if (!string.IsNullOrEmpty(s) && uint.TryParse(s, out pt) && (pt > 0) && (index < 3))
					{
						links[index++] = pt;
					}
				}
			}

			return new Annotation.LinkedPair(links[0], links[1], links[2], 0, textId);

		}

		public string GetDisplayData()
		{
			return Dta;
		}
		
        public string GetStoredXMLData()
        {
            // The "__PX__" marker is the prefix that GetTextXML steps over when reading stored
            // data.
            return "__PX__" + GetXMLData();
        }

        /// <summary>
        /// Sets the TextXML attributes (not values) as XML
        /// </summary>
        public string GetXMLData()
		{
			// Any serialization failure is swallowed and returns "". The text is read from the
			// StringWriter before the writers are closed.
			try
			{
				System.Xml.Serialization.XmlSerializer serialiser = new System.Xml.Serialization.XmlSerializer(typeof(File_MCD.TextXML));
				System.IO.StringWriter writer = new System.IO.StringWriter(); 
                using (XmlWriter xwriter = XmlWriter.Create(writer, GetXmlWriterSettings()))
                {
                    serialiser.Serialize(xwriter, this);
                    string dta = CStools.CleanXMLFragment(writer.ToString());
                    xwriter.Close();
                    writer.Close();

                    return dta;
                }
			}
			catch
			{
			}

			return "";
        }

        /// <summary>
        /// Returns a TextXML from xml string - this may change the values found at Key, Name, LinkId, Text and Cmd 
        /// </summary>
        /// <param name="source">source XML text string, this may include the "0-MCDATA" key or "__PX__" data marker</param>
        /// <returns>The TextXML from the xml or null if it fails</returns>
        public static TextXML GetTextXML(string source)
		{
            // Null or empty input, text that fails the validity check and any exception all give
            // null.
            if (string.IsNullOrEmpty(source)) return null;

			try
			{
                int startpos = 0;
                // When MC_Constants.IsXML reports the source as XML, reading starts after the six
                // characters of the marker.
                if (MC_Constants.IsXML(source)) startpos = "__PX__".Length;     // Step over header if it exists

				if (CSconstants.IsValidXMLText(source.Substring(startpos)))
                {
                    System.Xml.Serialization.XmlSerializer serialiser = new System.Xml.Serialization.XmlSerializer(typeof(File_MCD.TextXML));
                    System.IO.StringReader reader = new System.IO.StringReader(source.Substring(startpos));
                    File_MCD.TextXML ret = (File_MCD.TextXML)serialiser.Deserialize(reader);
                    reader.Close();
                    reader.Dispose();
                    return ret;
                }
			}
			catch
			{
			}

			return null;
		}

        /// <summary>
        /// Reads the XML, replaces the contents when func is "Contents" and writes it back.
        /// </summary>
        /// <param name="source">XML from src of dat document</param>
        public static string GetUpdatedXML(string func, string data, string source)
        {
            // There is no catch here, unlike GetTextXML, so a deserialization failure reaches the
            // caller. The source is read as given, with no marker stripped. Any func other than
            // "Contents" re-serializes the data without changing the content.
            System.Xml.Serialization.XmlSerializer serialiser = new System.Xml.Serialization.XmlSerializer(typeof(File_MCD.TextXML));
            System.IO.StringReader sreader = new System.IO.StringReader(source);
            File_MCD.TextXML dataSource = (File_MCD.TextXML)serialiser.Deserialize(sreader);

            if (func == "Contents")
            {
                dataSource.Dta = data;
            }

            System.IO.StringWriter swriter = new System.IO.StringWriter();
            XmlWriter xwriter = XmlWriter.Create(swriter, GetXmlWriterSettings());

            serialiser.Serialize(xwriter, dataSource);
            string dta = CStools.CleanXMLFragment(swriter.ToString());
            sreader.Close();
            swriter.Close();

            return dta;
        }

		public static System.Xml.XmlWriterSettings GetXmlWriterSettings()
        {
            // Leaving out the declaration makes the output a fragment. CloseOutput closes the
            // underlying writer when the XmlWriter is closed.
            return new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                ConformanceLevel = ConformanceLevel.Auto,
                CloseOutput = true
            };
        }

        public string GetAttributesForEdit(bool visible, bool istable, long id)
        {
            // Uses the table or non-table form of the key, matching how the attribute is saved.
            return GetAttributesForEdit(Name, Dta, visible, GetXmlKey(istable), id);
        }

        public static string GetAttributesForEdit(string name, string data, bool visible, string key, long id)
        {
            // Builds one tab-separated row: name, data, visible as True or False, key, then the
            // id, which is left empty when it is 0. The row ends with CRLF.
            return name.GetStandardStringForNullString() + "\t" +
                          data.GetStandardStringForNullString() + "\t" +
                          visible.ToString() + "\t" +
                          key.GetStandardStringForNullString() + "\t" +
                          (id != 0 ? id.ToString() : "") +
                          "\r\n";
        }
    }
	#endregion
}
