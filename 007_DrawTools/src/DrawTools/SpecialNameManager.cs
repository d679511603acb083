// ***
// *** The special names replace tags in text with values allowing agreed tags to be displayed
// *** within a drawing and output from the text using whatever format.
// *** Special Name tags start and end with the same single char marker (default '%').
// *** eg Line for valronia.ini :
// *** <Special Name="System" NameText="Test.Text" Display="«SYSTEM»" Contents="«FILE»" Active="TRUE" />
// *** A tag may exist more than once within a sentence. The value is retrieved once for each occurrence.
// ***
// *** %SYSTEM% supplies the following values (contents line are ignored for these)
// *** Job.Path, Job.Name, Job.Modify
// ***
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using ResourcesBase;
using System.Runtime.InteropServices;
using Tools;
using JaltaRa;
using DrawSurface;
using CommonSettings;
using CommonSettings.Files;

namespace DrawTools
{
	/// <summary>
	/// SpecialNameManager's may be created by each document that support special name functions
	/// </summary>
	/// 
	[ComVisible(false)]
	public class SpecialNameManager : IDisposable
	{
		#region members
		#region private members
		
		// the document that is relevant to the function
		private DocManagerBase DocManager;
		private CurrentSettings pgmset;
		// List of names
		private Dictionary<string, SpecialName> SpecialNamesList = null;
		private CurrentSettingsJob settings = null;
		private string lastPlotScale = "";
		private string lastContourMajor = "";
		private string lastContourMinor = "";
	
		#endregion
		#endregion
		#region constructors
		/// <summary>
		/// Constructor - SpecialNameManager requires a doc manager and the program settings
		/// </summary>
		/// <param name="doc"></param>
		/// <param name="set"></param>

		/// 
		public SpecialNameManager(DocManagerBase doc, CurrentSettings set)
		{
			this.DocManager = doc;
			this.pgmset = set;
			// create a new hashmap
			SpecialNamesList = new Dictionary<string, SpecialName>(128);
		}
		// disposal should clear stuff
		public void Dispose()
		{
			Clear();
		}

		public void Clear()
		{
			SpecialNamesList.Clear();
		}
		#endregion
		#region public IO functions

		public Dictionary<string, SpecialName> GetList()
		{
			return SpecialNamesList;
		}
		
		/// <summary>
		/// Function to convert names into values based on the system configuration
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public string GetNameString(string data)
		{
			if (String.IsNullOrEmpty(data))
				return "";

			string s = data;
			File_MCD.TextXML txmod;
			// Text carrying the "__PX__" prefix is stored text XML; its Dta value is returned and
			// no tag substitution or degree replacement is done. If it cannot be read the input
			// comes back unchanged.
			if (data.StartsWith("__PX__"))
			{
				txmod = File_MCD.TextXML.GetTextXML(data);
				if (txmod != null)
					return txmod.Dta;
				return data;
			}
			SpecialName sn = null;
			// Without a marker the whole string is looked up as a name key; when it is not found
			// the text is returned as is.
			if (!data.Contains("%"))
			{
				sn = GetName(data);
				if (sn != null)
					s = ParseNameString(sn);
			}
			else
				if (data.Length > 2)
			{
				// A single tag such as "%Job.Name%" is tried as one name first. Only when that
				// fails is the text split into parts, so text mixing several tags or literals goes
				// through SplitNameString.
				sn = GetName(data.Trim('%'));
				if (sn != null)
					s = ParseNameString(sn);
				else
					return SplitNameString(data.Replace("%%d", "°"));
			}
			// "%%d" stands for a degree sign and is replaced after the name has been resolved.
			if (s.Contains("%%d"))
				return s.Replace("%%d","°");
			return s;
		}

		/// <summary>
		/// Gets the name string from a specialname.
		/// If the name is not found it returns the default value.
		/// This uses the current loaded name list, so it will only retrieve those that do. 
		/// If list is not loaded the values may not be found 
		/// </summary>
		/// <param name="keydata">The key name of the special name</param>
		/// <param name="defaultValue">The value returned if the name is not found</param>
		/// <returns></returns>
		public string GetNameString(string keydata, string defaultValue)
		{
			SpecialName sn = null;
			// Unlike GetNameString(data), this looks up only the loaded list and does not handle
			// '%' markers or "Sym.P".
			if (!String.IsNullOrEmpty(keydata) && SpecialNamesList.ContainsKey(keydata))
				sn = SpecialNamesList[keydata];
			if (sn != null)
				return ParseNameString(sn);
			return defaultValue;
		}

		/// <summary>
		/// Gets the translation name from a file name if it uses a speciclname.
		/// If the value is empty or the specialname is invalid, or not active just return the trimmed lower case value.
		/// </summary>
		/// <param name="data"></param>
		/// <param name="specialNameOnly"></param>
		/// <returns></returns>
		public string GetFileNameString(string data, bool specialNameOnly)
		{
			string s = "";
			if (!String.IsNullOrEmpty(data))
				s = data.Trim().ToLower();
			// The first active entry with non-empty Contents whose NameText matches, ignoring case
			// and spaces, wins. With no match the lowered, trimmed input is returned, which is
			// empty for null input.
			foreach (SpecialName sn in SpecialNamesList.Values)
				if (!String.IsNullOrEmpty(sn.NameText) && sn.NameText.Trim().ToLower() == s && !String.IsNullOrEmpty(sn.Contents) && sn.Active)
				{
					s = sn.Contents.Trim();
					break;
				}
			return s;
		}

		/// <summary>
		/// Return the special name implied by the string return null if it does not exist
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public SpecialName GetName(string data)
		{
			SpecialName sn = null;

			if (!String.IsNullOrEmpty(data))
			{
				if (SpecialNamesList.ContainsKey(data))
					sn = SpecialNamesList[data];
				else
				if (data == "Sym.P")
					return new SpecialName("%Sym.P%", "%");
			}
			return sn;
		}

		/// <summary>
		/// The string may contain 1 or more special names surrounded by the starting char
		/// separate it out (Bit messy but works)
		/// </summary>
		/// <param name="data"></param>
		/// <returns></returns>
		public string SplitNameString(string data)
		{
			ArrayList sl = new ArrayList();
			ArrayList tl = new ArrayList();
			StringBuilder sb = new StringBuilder();
			SpecialName sn = null;

			// split the string into segments
			int len = data.Length;
			bool specname = false;
			for (int i = 0; i < len; i++)
			{
				if (data[i] == '%')
				{
					// Markers toggle between literal text (type 0) and tag text (type 1). An
					// unmatched final marker leaves the trailing text typed as literal, and an
					// empty "%%" pair adds nothing.
					if (specname == true) // we close a special name string
					{
						if (sb.Length > 0)
						{
							sl.Add(sb.ToString());
							tl.Add(1);
						}
						sb.Length = 0;
						specname = false;
					}
					else // opening a special name
					{
						if (sb.Length > 0)
						{
							sl.Add(sb.ToString());
							tl.Add(0);
						}
						sb.Length = 0;
						specname = true;
					}
				}
				else 
					sb.Append(data[i]);
			}
			// add the last string chunk to the list
			if (sb.Length > 0)
			{
				sl.Add(sb.ToString());
				tl.Add(0);
			}
			if (sl.Count > 0)
			{
				// now process the lists
				// get the strings and types
				int count = 0;
				sb.Length = 0; // second usage
				foreach (string s in sl)
				{
					// tl runs parallel to sl, so count picks the type for the current segment.
					if (((int)tl[count++]) == 1)
					{
						sn = GetName(s);
						if (sn != null)
							sb.Append(ParseNameString(sn));
						else
							sb.Append(s);
					}
					else
						sb.Append(s);
				}
				return sb.ToString();
			}
			// Only input made of markers alone reaches here, and it is returned unchanged.
			return data;
		}

		/// <summary>
		/// parse the display string and do the necessary thing
		/// </summary>
		/// <param name="sn"></param>
		/// <returns></returns>
		public string ParseNameString(SpecialName sn)
		{
			string data = null;
			
			try
			{
				data = sn.GetDisplayValue();
				if (data.Contains("%"))
				{
                    // The whole display value is compared, so a marker only triggers these cases
                    // when it is exactly "%PROMPT%", "%SYSTEM%" or "%INJOB%"; any other display
                    // text containing '%' is returned unchanged.
                    switch (data)
					{
						case "%PROMPT%":
							break;

						case "%SYSTEM%":
							switch (sn.NameText)
							{
								case "Job.Path":
									// All three job values come from the current document path;
									// Job.Modify falls back to the current time when the file does
									// not exist yet.
									string jpath = Utility.GetCurrentPath(pgmset, DocManager.FileName, true);
									return Path.GetDirectoryName(jpath);

								case "Job.Name":
									string jname = Utility.GetCurrentPath(pgmset, DocManager.FileName, true);
									return Path.GetFileName(jname);

								case "Job.Modify":
									string jname1 = Utility.GetCurrentPath(pgmset, DocManager.FileName, true);

									if (File.Exists(jname1))
									{
										DateTime filetime = File.GetLastWriteTime(jname1);
										return filetime.ToShortDateString() + " " + filetime.ToShortTimeString();
									}
									return (DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString());
							}
							break;

						case "%INJOB%":
							// Settings with ID -1 are treated as not loaded from the job, so the
							// entry's Contents are shown instead of job values.
							if (settings != null && settings.ID != -1)
								switch (sn.NameText)
								{
									case "Company.Name":
										data = settings.Company;
										break;
									case "Company.Address1":
										data = settings.CompanyAddress1;
										break;
									case "Company.Address2":
										data = settings.CompanyAddress2;
										break;
									case "Company.Address3":
										data = settings.CompanyAddress3;
										break;
									case "Job.Description":
										data = settings.Description;
										break;
									case "Job.RefNo":
										data = settings.RefNo;
										break;
									case "Surveyed.By":
										data = settings.SurveyedBy;
										break;
									case "Surveyed.Date":
										data = settings.SurveyedDate;
										break;
									case "Client.Name":
										data = settings.ClientName;
										break;
									case "Client.Contact.Details":
										data = settings.ClientContact;
										break;
									case "Client.Address1":
										data = settings.Address1;
										break;
									case "Client.Address2":
										data = settings.Address2;
										break;
									case "Client.Address3":
										data = settings.Address3;
										break;
									case "Plan.Area":
										data = settings.LotArea;
										break;
									case "Plan.Perimeter":
										data = settings.LotPerimeter;
										break;
									case "Plan.Plot.Number":
										data = settings.PlanNumber;
										break;
									case "Plan.Plot.Pages":
										data = settings.PlanTotalNumber;
										break;
									case "Interval.Major.Contour":
										data = lastContourMajor;
										break;
									case "Interval.Minor.Contour":
										data = lastContourMinor;
										break;
									case "Scale.Plan":
										data = lastPlotScale;
										break;
									case "Scale.LongHorizontal":
										data = GetSectionScaledText(settings.ScaleLongH, lastPlotScale, sn.Contents);
										break;
									case "Scale.LongVertical":
										data = GetSectionScaledText(settings.ScaleLongV, lastPlotScale, sn.Contents);
										break;
								}
							else
								data = sn.Contents;
							break;
					}
				}
			}
			catch
			{
			}
			return data;
		}

        public string GetSectionScaledText(string sect, string scale, string defaulttext)
        {
            string newtext = defaulttext;
            double scl = 0.0;
            double sct = 0.0;
            // If either value is empty or fails to parse, the entry's Contents text is returned
            // unchanged.
            if (!String.IsNullOrEmpty(sect) && !String.IsNullOrEmpty(scale) && double.TryParse(sect, out scl) && double.TryParse(scale, out sct))
                newtext = ((int)(scl * sct / 1000)).ToString();
            return newtext;
        }
 
		/// <summary>
		/// Get a text properties string array for this text style
		/// </summary>
		/// <param name="textstylename"></param>
		/// <returns></returns>
		public string[] GetTextStyleProperties(string textstylename)
		{
			string fname = GetFileNameString(textstylename, true);
			string[] retstr = null;
			if (!String.IsNullOrEmpty(fname))
			{
				TextStyle txms = TextStyle.GetTextStyle(fname);
				// Missing style values are filled with Arial, height 2.5 and Bottom Left before
				// the properties are read.
				if (String.IsNullOrEmpty(txms.font))
					txms.font = "Arial";
				if (String.IsNullOrEmpty(txms.height))
					txms.height = "2.5";
				if (String.IsNullOrEmpty(txms.justify))
					txms.justify = "Bottom Left";

				retstr = JaltaRa.StringTools.ArrayToStringArray(txms.GetProperties());
			}
			// A result with a single element is treated as no style, and a name/value pair with
			// the requested style name is returned instead.
			if (retstr == null || retstr.Length == 1)
				retstr = new string[] { "name", textstylename };

			return retstr;
		}

		#region working with settings memebers
		/// <summary>
		/// Gets the current Job Summary settings as settings and copies the ones in the job
		/// across to settingsOut
		/// </summary>
		/// <param name="mcdMng"></param>
		/// <param name="settingsOut"></param>
		/// <returns></returns>
		public bool GetJobSummary(MCDManager mcdMng, ref CurrentSettingsJob settingsOut)
		{
			bool success = GetJobSummary(mcdMng);
			if (success)
			{
				// settingsOut receives the same object held here, not a copy, so marking InJobFile
				// also marks the manager's settings.
				settingsOut = settings;
				settingsOut.InJobFile = true;
			}
			return success;
		}

		public bool GetJobSummary(MCDManager mcdMng)
		{
			// The ref argument lets the MCD manager replace the stored settings object.
			return mcdMng.GetJobSummary(ref settings);
		}

		/// <summary>
		/// Get the Job summary from the job file - called when importing or adding maps
		/// This reloads the JobSummary from the file if it is in the file.
		/// Does not save it back to file
		/// Returns True if this is in the current job, else false if a new one
		/// has been created
		/// </summary>
		/// <returns></returns>

		public bool CheckCurrentJobSummary(MCDManager mcdMng)
		{
			bool success = GetJobSummary(mcdMng);
			if (!success)
			{
				// A fresh settings object is built only when none exists or the current one has an
				// ID other than -1, so an existing unsaved one with ID -1 is kept.
				if (settings == null || settings.ID != -1)
					GetNewJobSettings();
			}
			return success;
		}

	
		/// <summary>
		/// Get the Job summary from the job file - called when importing or adding maps
		/// This reloads the JobSummary from the file if it is in the file.
		/// This retrieves the current scales, contours and so on.
		/// Does not save it back to file
		/// Returns True if this is in the current job, else false if a new one
		/// has been created
		/// </summary>
		/// <returns></returns>

		public bool ResetCurrentJobSummary(MCDManager mcdMng)
		{
			return ResetCurrentJobSummary(mcdMng, 0);
		}

		/// <summary>
		/// Resets the current job summary from the mcd
		/// </summary>
		/// <param name="mcdMng"></param>
		/// <param name="lastplotscale"></param>
		/// <returns></returns>

		public bool ResetCurrentJobSummary(MCDManager mcdMng, double lastplotscale)
		{
			bool success = GetJobSummary(mcdMng);
			if (!success)
				GetNewJobSettings();

			// A zero scale keeps the previous plot scale text. The format pads to at least four
			// characters, so 500 becomes " 500".
			if (!SurveyMaths.iszero(lastplotscale))
				lastPlotScale = String.Format("{0,4:f0}", lastplotscale);

			// Get any current surfaces to determine the grid intervals
			File_MCD.MCSurface surfa = mcdMng.GetNaturalSurface();
			if (surfa != null)
			{
				lastContourMajor = surfa.GetMajorContourStepString();
				lastContourMinor = surfa.GetMinorContourStepString();
				// With no natural surface both contour intervals fall back to the resource text
				// for "mc.Names.NA".
				return success;
			}
			else
				lastContourMajor = lastContourMinor = PDN_Resources.GetString("mc.Names.NA");
			return success;
		}

		/// <summary>
		/// Create new settings from the doc
		/// Makes a new JobSummarySettings in settings until Job file loads it.
		/// </summary>
		public CurrentSettingsJob GetNewJobSettings()
		{

			// Without a document, null is returned and the existing settings are left unchanged.
			if (DocManager == null) return null;
			settings = new CurrentSettingsJob();
			// A new file has no valid saved path, so its name comes from FileNameNotNull instead
			// of JobPath.
			settings.NewJob = DocManager.IsNewFile;
			settings.JobPath = DocManager.GetValidFullFileName();
			if (!settings.NewJob)
			{
				settings.Name = Path.GetFileNameWithoutExtension(settings.JobPath);
			}
			else
			{
				settings.Name = Path.GetFileNameWithoutExtension(DocManager.FileNameNotNull);
			}
			// these only update if special name is in file
			settings.Company = GetNameString("Company.Name", settings.Company);
			settings.CompanyAddress1 = GetNameString("Company.Address1", settings.CompanyAddress1);
			settings.CompanyAddress2 = GetNameString("Company.Address2", settings.CompanyAddress2);
			settings.CompanyAddress3 = GetNameString("Company.Address3", settings.CompanyAddress3);

			return settings;
		}
		#endregion
		#endregion
	}
}
