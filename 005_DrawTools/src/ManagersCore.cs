/*
 * Resolves text that may contain %-delimited variable names into display strings, queues and
 * replays rename tasks, and maps numeric tool codes to modal tool objects. SpecialNameManager
 * looks names up in a dictionary of SpecialName entries. Marker values such as "%INJOB%" or
 * "%SYSTEM%" are then filled from the job settings, the current job file, or cached plot-scale and
 * contour strings. The job settings come from GetJobSummary, CheckCurrentJobSummary,
 * ResetCurrentJobSummary or GetNewJobSettings, and the cached scale and contour strings are set
 * only by ResetCurrentJobSummary, so that call should come before resolving job-dependent names.
 * RenameManager stores tasks in parallel lists and runs them in insertion order against the draw
 * area's managers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using JaltaRa;
using File_MCD;
using CommonSettings;
using CommonSettings.Files;

using DrawTools.App;

namespace DrawTools {
    /// <summary>
	/// SpecialNameManager - Manages %%CAD variables that relate to varying construction/job/surveyer data
    ///                      it replaces those variables with the information you specified.
	/// </summary>
	public class SpecialNameManager : IDisposable
	{
        /// <summary>
        /// Supplies the current file name, the new-file flag and the full path used for "%SYSTEM%"
        /// values and new job settings.
        /// </summary>
        private DocManagerBase DocManager;
        private CurrentSettings pgmset;
        /// <summary>
        /// Keyed by the entry's name. The dictionary uses the default comparer, so lookups through
        /// GetName are exact and case-sensitive. The 128 is only the initial capacity.
        /// </summary>
        private Dictionary<string,SpecialName> SpecialNamesList;
        /// <summary>
        /// Null until a job summary is loaded or new settings are built. An ID of -1 is treated the
        /// same as null when "%INJOB%" values are resolved.
        /// </summary>
        private CurrentSettingsJob settings;

        /// <summary>
        /// These three strings stay empty until ResetCurrentJobSummary fills them, and they feed
        /// the "Scale.Plan" and contour-interval names.
        /// </summary>
        private string lastPlotScale;
        private string lastContourMajor;
        private string lastContourMinor;

        public SpecialNameManager(DocManagerBase doc, CurrentSettings set)
        {
            this.DocManager = doc;
            this.pgmset = set;
            this.SpecialNamesList = new Dictionary<string,SpecialName>(128);
            this.lastPlotScale = "";
            this.lastContourMajor = "";
            this.lastContourMinor = "";
        }
        public void Dispose()
        {
            Clear();
        }
        public void Clear()
        {
            this.SpecialNamesList.Clear();
        }
        /// <summary>
        /// Returns the live dictionary, not a copy, so entries a caller adds or removes are seen by
        /// every later lookup.
        /// </summary>
        public Dictionary<string, SpecialName> GetList()
        {
            return this.SpecialNamesList;
        }
        /// <summary>
        /// Resolution follows one of three paths. Text starting with "__PX__" is parsed as TextXML
        /// and its Dta is returned. Text without '%' is used whole as a key. Text with '%' and more
        /// than two characters is first tried as a single key with its outer '%' removed, and
        /// otherwise resolved piece by piece. For example, "%Job.Name%" becomes the key "Job.Name".
        /// "Lot %Plan.Area%" fails the single-key lookup and goes to SplitNameString.
        /// </summary>
        public string GetNameString(string data)
        {
            if (string.IsNullOrEmpty(data))
                return "";

            string output   = data;

            if (data.StartsWith("__PX__"))
            {
                TextXML xml = TextXML.GetTextXML(data);
                if (xml!=null)
                    return xml.Dta;

                return data;
            }

            SpecialName sn  = null;
            // When no entry matches, the original text is kept as the output.
            if (!data.Contains("%"))
            {
                sn          = GetName(data);
                if (sn != null)
                    output  = ParseNameString(sn);
            }
            else if(data.Length>2)
            {
                // Trim strips every leading and trailing '%', so "%%Job.Name%%" resolves the same
                // as "%Job.Name%".
                sn = GetName(data.Trim(new char[] {'%'}));
                if (sn != null)
                    output  = ParseNameString(sn);
                else
                    output  = SplitNameString(data.Replace("%%d", "°"));
            }

            // ParseNameString can return null, for instance when an "%INJOB%" field is null or the
            // display value throws, and callers get "" instead.
            if (output == null)
                return "";

            // "%%d" becomes the degree sign only after variable substitution, so values supplied
            // by special names are converted as well. The "__PX__" early return above never
            // reaches this step.
            if (output.Contains("%%d"))
                return output.Replace("%%d", "°");

		    return output;

        }
        /// <summary>
        /// Exact-key lookup with no '%' parsing. The default is returned when the key is null,
        /// empty or absent. A found entry whose value resolves to null still returns null, not the
        /// default.
        /// </summary>
        public string GetNameString(string keydata, string defaultValue)
        {
            SpecialName sv  = null;
            if (!string.IsNullOrEmpty(keydata) && (this.SpecialNamesList.ContainsKey(keydata)))
                sv          = this.SpecialNamesList[keydata];

            if (sv != null)
                return ParseNameString(sv);

            return defaultValue;
        }
        /// <summary>
        /// Matches the trimmed, lower-cased input against each entry's trimmed, lower-cased name,
        /// ignoring inactive entries and entries with empty contents. The first match returns its
        /// trimmed contents. With no match, the lower-cased, trimmed input itself is returned, so "
        /// Title " comes back as "title".
        /// </summary>
        public string GetFileNameString(string data, bool specialNameOnly)
        {

            string fileName = "";

            if (!string.IsNullOrEmpty(data))
                fileName    = data.Trim().ToLower();

            // Dictionary enumeration order decides which entry wins when several names differ only
            // in case or surrounding spaces.
            foreach (SpecialName sm in SpecialNamesList.Values)
            {
                if (!string.IsNullOrEmpty( sm.NameText ) && sm.NameText.Trim().ToLower() == fileName &&
                    !string.IsNullOrEmpty( sm.Contents ) && sm.Active)
                {
                    fileName = sm.Contents.Trim();
                    break;
                }
            }

            return fileName;

        }
        /// <summary>
        /// Returns null for null, empty or unknown names. "Sym.P" is the only name that still
        /// yields an entry when absent from the dictionary: a new SpecialName built from "%Sym.P%"
        /// and "%" each time.
        /// </summary>
        public SpecialName GetName(string data)
        {
            SpecialName sn  = null;

            if (!string.IsNullOrEmpty(data) && this.SpecialNamesList.ContainsKey(data))
                sn          = this.SpecialNamesList[data];
            else if(data == "Sym.P")
                return new SpecialName("%Sym.P%", "%");

            return sn;

        }
        /// <summary>
        /// Each '%' toggles between literal and variable mode. Text before an opening '%' is stored
        /// as literal (type 0), and text between a pair is stored as a variable (type 1). For
        /// example, "Area: %Plan.Area% m2" splits into "Area: ", "Plan.Area" and " m2", with only
        /// the middle piece looked up. Unknown variable names are kept without their '%'. Text
        /// after an unmatched '%' is kept as literal but loses the sign, so "50% off" gives "50
        /// off".
        /// </summary>
        public string SplitNameString(string data)
        {
            // Piece i of varlist has its type at typelist[i]. The two lists are appended together,
            // so they stay index-aligned.
            ArrayList varlist   = new ArrayList();
            ArrayList typelist  = new ArrayList();

            StringBuilder sb    = new StringBuilder();

            SpecialName sn      = null;

            int n               = data.Length;
            bool incVar         = false;

            for (int i = 0; i < n; i++)
            {
                if (data[i] == '%')
                {
                    if (incVar == true)
                    {
                        if (sb.Length > 0)
                        {
                            varlist.Add(sb.ToString());
                            typelist.Add(1);
                        }
                        sb.Length = 0;
                        incVar = false;
                    }
                    else
                    {
                        if (sb.Length > 0)
                        {
                            varlist.Add(sb.ToString());
                            typelist.Add(0);
                        }
                        sb.Length = 0;
                        incVar = true;
                    }
                }
                else
                    sb.Append(data[i]);
            }
            if (sb.Length > 0)
            {
                varlist.Add(sb.ToString());
                typelist.Add(0);
            }

            // varlist is empty only when data is empty or made entirely of '%', and then the input
            // is returned untouched; for example, "%%" stays "%%".
            if (varlist.Count > 0)
            {
                int ind = 0;
                sb.Length = 0;
                foreach (string s in varlist)
                {
                    if ((int)typelist[ind++] == 1)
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
            else
                return data;
        }
        /// <summary>
        /// Starts from the entry's display value. Only a value containing '%' is treated as a
        /// marker. "%PROMPT%" stays as it is for the caller. "%SYSTEM%" is computed from the
        /// current job path. "%INJOB%" is taken from the loaded job settings or the cached scale
        /// strings. Any exception is swallowed and whatever data held at that moment is returned,
        /// which is null if GetDisplayValue itself threw.
        /// </summary>
        public string ParseNameString(SpecialName sn)
        {
            string data = null;
            try
            {
                data = sn.GetDisplayValue();
                if (data.Contains("%"))
                {
                    switch (data)
                    {
                    case "%PROMPT%":
                        break;
                    case "%SYSTEM%":
                        // Names other than the three below fall out of the switch and return the
                        // literal "%SYSTEM%".
                        switch (sn.NameText)
                        {
                        case "Job.Path":
                            string jp = Utility.GetCurrentPath(this.pgmset, this.DocManager.FileName, true);
                            return Path.GetDirectoryName(jp);
                        case "Job.Name":
                            string jn = Utility.GetCurrentPath(this.pgmset, this.DocManager.FileName, true);
                            return Path.GetFileName(jn);
                        case "Job.Modify":
                            string fup = Utility.GetCurrentPath(this.pgmset, this.DocManager.FileName, true);
                            // When the job file does not exist on disk, the current time is shown
                            // instead of a modification time.
                            if (File.Exists(fup))
                            {
                                DateTime FileTime = File.GetLastWriteTime(fup);
                                return FileTime.ToShortDateString() + " " + FileTime.ToShortTimeString();
                            }
                            else
                                return DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString();
                        }
                        break;
                    case "%INJOB%":
                        // Without loaded job settings the entry's own Contents text is shown
                        // instead.
                        if (this.settings == null || this.settings.ID == -1L)
                            data = sn.Contents;
                        else
                        {
                            // Names not listed below leave data as the literal "%INJOB%".
                            switch (sn.NameText)
                            {
                            case "Company.Address1":
                                data = settings.CompanyAddress1;
                                break;
                            case "Company.Address2":
                                data = settings.CompanyAddress2;
                                break;
                            case "Company.Address3":
                                data = settings.CompanyAddress3;
                                break;
                            case "Company.Name":
                                data = settings.Company;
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
                                data = this.settings.LotArea;
                                break;
                            case "Plan.Perimeter":
                                data = this.settings.LotPerimeter;
                                break;
                            case "Plan.Plot.Number":
                                data = settings.PlanNumber;
                                break;
                            case "Plan.Plot.Pages":
                                data = settings.PlanTotalNumber;
                                break;
                            // The contour and plan-scale values come from the cached fields, not
                            // from the settings object, so they reflect the last
                            // ResetCurrentJobSummary call.
                            case "Interval.Major.Contour":
                                data = this.lastContourMajor;
                                break;
                            case "Interval.Minor.Contour":
                                data = this.lastContourMinor;
                                break;
                            case "Scale.LongHorizontal":
                                // Long-section scales are derived from the section scale and the
                                // plot scale, with the entry's Contents as the fallback.
                                data = GetSectionScaledText(settings.ScaleLongH, lastPlotScale, sn.Contents);
                                break;
                            case "Scale.LongVertical":
                                data = GetSectionScaledText(settings.ScaleLongV, lastPlotScale, sn.Contents);
                                break;
                            case "Scale.Plan":
                                data = this.lastPlotScale;
                                break;
                            }

                        }
                        break;
                    }
                }


            }
            catch { }

            return data;

        }
        /// <summary>
        /// Multiplies the two parsed numbers, divides by 1000 and truncates toward zero. For
        /// example, sect "500" with scale " 250" gives 500*250/1000 = 125, so "125". With "1" and
        /// "500" it gives 0.5, so "0". Either value empty or unparsable returns defaulttext.
        /// Parsing uses the current culture and tolerates the leading spaces that the padded
        /// plot-scale format produces.
        /// </summary>
        public string GetSectionScaledText(string sect, string scale, string defaulttext)
        {
            string ret  = defaulttext;
            double db1=0, db2=0;
            if (!string.IsNullOrEmpty(sect) && !string.IsNullOrEmpty(scale) &&
                double.TryParse(sect, out db1) && double.TryParse(scale, out db2))
            {
                ret = ((int) ((db1 * db2) / 1000.0)).ToString();
            }
            return ret;
        }
        /// <summary>
        /// The style name is first mapped through GetFileNameString, so an active special name can
        /// redirect it. The matching TextStyle then has empty font, height and justification filled
        /// with Arial, 2.5 and Bottom Left before its properties are returned as strings.
        /// </summary>
        public string[] GetTextStyleProperties(string textstylename)
        {

            string stylenametemp    = GetFileNameString(textstylename, true);
            string[] gpList         = null;

            if (!string.IsNullOrEmpty(stylenametemp))
            {
                TextStyle ts = TextStyle.GetTextStyle(stylenametemp);
                if (string.IsNullOrEmpty(ts.font))
                    ts.font = "Arial";
                if (string.IsNullOrEmpty(ts.height))
                    ts.height = "2.5";
                if (string.IsNullOrEmpty(ts.justify))
                    ts.justify = "Bottom Left";


                gpList = StringTools.ArrayToStringArray(ts.GetProperties());
            }

            // When no style was resolved, or only one property string came back, the result is the
            // pair "name" and the name exactly as passed in.
            if (gpList==null || gpList.Length == 1)
                gpList = new string[] { "name", textstylename };

            return gpList;

        }

        // Job Summary Values
        public bool GetJobSummary(MCDManager mcdMng, ref CurrentSettingsJob settingsOut)
        {
            // On success the caller receives the same settings object this manager holds, not a
            // copy. Setting InJobFile therefore marks both of them.
            bool ret    = GetJobSummary(mcdMng);
            if (ret)
            {
                settingsOut = this.settings;
                settingsOut.InJobFile = true;
            }

            return ret;
        }
        public bool GetJobSummary(MCDManager mcdMng)
        {
            // The field is passed by ref, so MCDManager can fill in or replace the settings object
            // held here.
            return mcdMng.GetJobSummary(ref this.settings);
        }
        public bool CheckCurrentJobSummary(MCDManager mcdMng)
        {
            // On failure, fresh settings are built unless the held settings already have ID -1.
            // The return value reports only whether the summary was loaded.
            bool ret = GetJobSummary(mcdMng);
            if (ret == false)
            {
                if (this.settings == null || this.settings.ID != -1L)
                    GetNewJobSettings();
            }
            return ret;
        }
        public bool ResetCurrentJobSummary(MCDManager mcdMng)
        {
            return ResetCurrentJobSummary(mcdMng, 0.0);
        }
        /// <summary>
        /// Always reloads the summary and falls back to new settings on failure. A zero plot scale,
        /// as passed by the one-argument overload, keeps the cached scale. Otherwise the scale is
        /// formatted to width 4 with no decimals: 250.0 gives " 250" and 1000.4 gives "1000".
        /// </summary>
        public bool ResetCurrentJobSummary(MCDManager mcdMng, double lastplotscale)
        {
            bool ret = GetJobSummary(mcdMng);
            if (ret == false)
                GetNewJobSettings();

            if (!JaltaRa.SurveyMaths.iszero(lastplotscale))
                this.lastPlotScale = string.Format("{0,4:f0}", lastplotscale);

            // Contour interval strings come from the natural surface. When there is none, both are
            // set to the localized "not available" resource text.
            MCSurface ms = mcdMng.GetNaturalSurface();
            if (ms != null)
            {
                this.lastContourMajor = ms.GetMajorContourStepString();
                this.lastContourMinor = ms.GetMinorContourStepString();
            }
            else
                this.lastContourMajor = this.lastContourMinor = ResourcesBase.PDN_Resources.GetString("mc.Names.NA");

            return ret;
        }
        /// <summary>
        /// Returns null, and leaves the current settings untouched, when there is no document
        /// manager. For a saved file the job name comes from its full path. For a new file it comes
        /// from the placeholder file name. The company fields are then seeded from special names,
        /// with the new object's own values as defaults.
        /// </summary>
        public CurrentSettingsJob GetNewJobSettings()
        {
            if (this.DocManager == null)
                return null;

            this.settings = new CurrentSettingsJob();

            this.settings.NewJob = this.DocManager.IsNewFile;
            this.settings.JobPath = this.DocManager.GetValidFullFileName();

            if (!this.settings.NewJob)
                this.settings.Name = Path.GetFileNameWithoutExtension(this.settings.JobPath);
            else
                this.settings.Name = Path.GetFileNameWithoutExtension( this.DocManager.FileNameNotNull );

            this.settings.Company = GetNameString("Company.Name", this.settings.Company);
            this.settings.CompanyAddress1 = GetNameString("Company.Address1", this.settings.CompanyAddress1);
            this.settings.CompanyAddress2 = GetNameString("Company.Address2", this.settings.CompanyAddress2);
            this.settings.CompanyAddress3 = GetNameString("Company.Address3", this.settings.CompanyAddress3);

            return this.settings;
        }
	}

    /// <summary>
	/// RenameManager - Manages Renaming of %%CAD variables.
    ///                 It renames any name in the lists provided.
	/// </summary>
	public class RenameManager : IDisposable
    {
        private bool disposed;
        private DrawAreaControl dac;
        private CurrentSettings pgmset;
        /// <summary>
        /// Holds two strings per task, old name then new name. Task i uses RenameList[2i] and
        /// RenameList[2i+1], while RenameEntities and TargetEntities hold one entry per task. These
        /// lists are public, so any direct edit must keep that alignment.
        /// </summary>
        public ArrayList RenameList;
        public ArrayList RenameEntities;
        public ArrayList TargetEntities;
        /// <summary>
        /// Recorded by the two-argument SetDac.
        /// </summary>
        public bool Posted;


        public RenameManager()
        {
            this.RenameList      = new ArrayList(16);
            this.RenameEntities  = new ArrayList(16);
            this.TargetEntities  = new ArrayList(16);
        }
        public RenameManager(DrawAreaControl drawarea): this()
        {
            this.dac    = drawarea;
            this.pgmset = drawarea.GetApp().PgmSet;
        }
        /// <summary>
        /// Leaves the draw area null, so SetDac must be called before StartRenames, which
        /// dereferences it.
        /// </summary>
        public RenameManager(CurrentSettings pset): this()
        {
            this.dac    = null;
            this.pgmset = pset;
        }

        // Implement IDisposable.
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// The disposed flag makes repeated Dispose calls do nothing after the first.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                    Close();
            }
            this.disposed = true;
        }

        /// <summary>
        /// Errors while clearing are swallowed so disposal never throws.
        /// </summary>
        public void Close()
        {
            try
            {
                this.Clear();
            }
            catch { }
        }
        public void Clear()
        {
            Clear(false);
        }
        /// <summary>
        /// Returns the number of queued tasks, not the number of strings in RenameList.
        /// </summary>
        public int Count()
        {
            return this.RenameEntities.Count;
        }
        public void Clear(bool flag1)
        {
            if (this.RenameList != null)
                this.RenameList.Clear();
            if (this.RenameEntities != null)
                this.RenameEntities.Clear();
            if (this.TargetEntities != null)
                this.TargetEntities.Clear();
        }
        public void SetDac(DrawAreaControl data, bool posted)
        {
            SetDac(data);
            this.Posted = posted;
        }
        /// <summary>
        /// The program settings are taken from the draw area's application, replacing any set by
        /// the constructor.
        /// </summary>
        public void SetDac(DrawAreaControl data)
        {
            this.dac    = data;
            this.pgmset = this.dac.GetApp().PgmSet;
        }
        /// <summary>
        /// One call adds one task. Tasks run in the order they were added.
        /// </summary>
        public void AddTask(string oldName, string newName, string func, string target)
        {
            this.RenameList.Add(oldName);
            this.RenameList.Add(newName);
            this.RenameEntities.Add(func);
            this.TargetEntities.Add(target);
        }
        /// <summary>
        /// Walks the tasks in order and dispatches on each task's function name; unknown names are
        /// skipped. "Rename.Job" renames the file through DgsMng and updates the document name only
        /// when a non-empty new name is returned. The other three kinds act only when their target
        /// is "Surface". The queue is not cleared afterwards, so calling this again repeats every
        /// task.
        /// </summary>
        public void StartRenames(string func)
        {
            for (int i = 0; i < this.RenameEntities.Count; i++)
            {
                int l = i * 2;
                string s = (string)RenameEntities[i];
                switch (s)
                {
                case "Rename.Job":
                    string o1 = (string)RenameList[l];
                    string n1 = (string)RenameList[l + 1];

                    string fileName = this.dac.DgsMng.FileRename(o1, n1);
                    if (string.IsNullOrEmpty(fileName))
                        continue;

                    this.dac.DocMng.SetFileName(fileName);
                    break;
                case "PointRename":
                    string o2 = (string)RenameList[l];
                    string n2 = (string)RenameList[l + 1];
                    if ((string)TargetEntities[i] == "Surface")
                        this.dac.MCDMng.RenameSurfacePoints(o2, n2);
                    break;
                case "StringModify":
                    string o3 = (string)this.RenameList[l];
                    string n3 = (string)this.RenameList[l + 1];
                    if ((string)this.TargetEntities[i] == "Surface")
                        this.dac.MCDMng.RenameSurfaceSelection(o3, n3);
                    break;
                case "PointSelection":
                    string o = (string)this.RenameList[l];
                    string n = (string)this.RenameList[l + 1];
                    if ((string)this.TargetEntities[i] == "Surface")
                        this.dac.MCDMng.RenameSurfaceSelection(o, n);
                    break;
                }
            }
        }
    }

    /// <summary>
	/// ToolModalManager - Creates specialized tools in the form of ToolModal.
	/// </summary>
	public class ToolModalManager : IDisposable
    {
        private bool disposed;
        private CurrentSettings pgmset;
        private AppManager App;

        /// <summary>
        /// Keeps the application so each new modal tool can be built with it, along with the
        /// program settings it exposes.
        /// </summary>
        public ToolModalManager(AppManager Appin)
        {
            this.App    = Appin;
            this.pgmset = Appin.PgmSet;
        }

        // Implement IDisposable.
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                if (disposing)
                    Close();
            }
            this.disposed = true;
        }

        public void Close()
        {
            try
            {
                this.Clear();
            }
            catch { }
        }
        public void Clear()
        {
            Clear(false);
        }
        public void Clear(bool flag1)
        {

        }

        /// <summary>
        /// Picks the tool class from the numeric code. Codes 66 and 67 share one class, and code 90
        /// is built from the application alone. Any other code gets a plain ToolModal with the same
        /// arguments, so a tool object is always returned.
        /// </summary>
        public Tool StartModalTool(string func, int toolType)
        {
            Tool ret             = null;

            switch (toolType)
            {
            case 64:
                ret = new ToolModal_PlotSettings(this.App, func, toolType);
                break;
            case 89:
                ret = new ToolModalJobSummaryWizard(this.App, func, toolType);
                break;
            case 93:
                ret = new ToolModal_FilePreview(this.App, func, toolType);
                break;
            case 90:
                ret = new ToolModalEditPaste(this.App);
                break;
            case 66:
            case 67:
                ret = new ToolModal_SymbolsAdd(this.App, func, toolType);
                break;
            case 92:
                ret = new ToolModal_ToolBarLoad(this.App, func, toolType);
                break;
            default:
                ret = new ToolModal(this.App, func, toolType);
                break;
            }

            return ret;
        }
	}
}
