/*
 * Runs one lathe tool-offset setup and shifts the job by tool offsets during cutting.
 * StartToolSetup begins a setup, and SetToolPath records the symbol file and marks which of the
 * two axes has been done, keeping a backup copy of the file on the first call. EndToolSetup then
 * restores or keeps the file, reports whether offsets changed against the last reference tool, and
 * clears the setup state. Reference-tool coordinates and encoder ticks are kept per axis in
 * two-element arrays indexed through TranslateAxis. The shift methods pass job and readout shifts
 * to the DrawControlManager.
 */
using System;

using CommonSettings;
using JaltaRa;
using System.IO;
using File_MCD;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class SELDAVEXToolManager:IDisposable
    {
        public SELDAVEXToolManager(Base.Interfaces.IViewForm owner, CommonSettings.CurrentSettings pgmset, DrawControlManager dcm)
        {
            this.parent = owner;
            this.PgmSet = pgmset;
            this.DcmMng = dcm;
            // Read here and written back unchanged in EndToolSetup.
            this.lastOffsetDiameterAdjustment = this.PgmSet.GetToolSettings.GetLastDiameterUsedInOffset();
        }

        public void Final()
        {
        }

        public void Dispose()
        {
            this.parent = null;
            this.PgmSet = null;
            this.DcmMng = null;
        }

        private CommonSettings.CurrentSettings PgmSet;
        private Base.Interfaces.IViewForm parent;
        private DrawControlManager DcmMng;
       
        /// <summary>
        /// jobShift keeps its value between calls, so ShiftJobForToolWear adds to the current cut
        /// shift.
        /// </summary>
        private PointD jobShift = new PointD(0, 0), readoutShift = new PointD(0, 0);
        private bool setupStarted;
        private bool setupAxisOne;
        private bool setupAxisTwo;
        private double lastOffsetDiameterAdjustment;
        private bool setupRefToolHasBeenUsedOnce;
        /// <summary>
        /// Index 0 is the X/Z length axis and index 1 the Y/diameter axis, as given by
        /// TranslateAxis.
        /// </summary>
        private int[] lastOffsetRefTicks = new int[2];
        private double[] lastRefToolCoords = new double[2];
        private string lastSetupPath = "";
        private string lastSetupCommand = "";
        private string lastBackupPath = "";
        private string lastRefToolPath = "";

        public bool IsToolSetup { get { return this.setupStarted; } }
        public bool IsToolSetupInProgress { get { return this.setupStarted && (this.setupAxisOne || this.setupAxisTwo); } }
        /// <summary>
        /// Complete only after SetToolPath has marked both axes since the last reset.
        /// </summary>
        public bool IsToolSetupComplete { get { return this.setupStarted && this.setupAxisOne && this.setupAxisTwo; } }
        public bool IsRefToolSetupAllowed { get { return !this.setupRefToolHasBeenUsedOnce; } }
        public string LastSetupPath { get { return this.lastSetupPath; } }
        public void ResetRefToolUsed() { this.setupRefToolHasBeenUsedOnce = false; }
        public bool EndToolSetup(bool restoreBackup, bool refTool)
        {
            bool wasChanged = false;
            if (restoreBackup)
            {
                // Restoring replaces the setup file with its backup, and only when both files
                // exist.
                if (File.Exists(this.lastBackupPath) && File.Exists(this.lastSetupPath))
                {
                    if (File.Exists(this.lastSetupPath))
                    {
                        File.Delete(this.lastSetupPath);
                    }
                    File.Copy(this.lastBackupPath, this.lastSetupPath);
                }
            }
            else
            {
                // The comparison runs before lastRefToolPath is updated, so a reference tool is
                // compared with the previous reference tool and not with itself.
                wasChanged = Utility.GetSymbolOffsetChanged(this.lastRefToolPath, this.lastSetupPath);
                if (refTool)
                {
                    this.lastRefToolPath = this.lastSetupPath;
                }
            }

            // The backup is deleted on both paths, so a later restore has nothing to use until
            // SetToolPath makes a new one.
            if (File.Exists(this.lastBackupPath))
            {
                File.Delete(this.lastBackupPath);
            }

            this.PgmSet.GetToolSettings.SetLastDiameterUsedInOffset(this.lastOffsetDiameterAdjustment);
            this.setupStarted = false;
            this.lastSetupPath = "";
            this.lastBackupPath = "";
            this.setupAxisOne = false;
            this.setupAxisTwo = false;
            return wasChanged;
        }

        public void SetToolPath(string path, bool refTool, CommonSettings.Symbols.LatheAxis axis)
        {
            // A backup is made only for the first path of a setup, while lastSetupPath is still
            // empty, so it holds the file as it was before any axis was changed.
            if (string.IsNullOrEmpty(this.lastSetupPath) && File.Exists(path))
            {
                // store restore file
                this.lastBackupPath = Path.GetDirectoryName(path) + Path.DirectorySeparatorChar.ToString() + CommonSettings.CStools.GetBackupFileName(Path.GetFileNameWithoutExtension(path), Path.GetExtension(path));
                if (File.Exists(this.lastBackupPath))
                {
                    File.Delete(this.lastBackupPath);
                }
                File.Copy(path, this.lastBackupPath);
            }
            // Any other axis value sets neither flag but still records the path.
            if (axis == Symbols.LatheAxis.X_Z_Length)
            {
                this.setupAxisOne = true;
            }
            else if (axis == Symbols.LatheAxis.Y_Diameter)
            {
                this.setupAxisTwo = true;
            }
            this.lastSetupPath = path;
        }

        public void ResetToolSetup(string command)
        {
            this.lastSetupCommand = command;
            // Clears the paths without touching the files on disk.
            this.lastSetupPath = "";
            this.lastBackupPath = "";
            this.setupStarted = false;
            this.setupAxisOne = false;
            this.setupAxisTwo = false;
        }

        public void StartToolSetup(string command)
        {
            // Repeating the same command with an axis already done keeps the setup that is under
            // way, and any other case starts fresh.
            if (string.Compare(this.lastSetupCommand, command, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (this.setupAxisOne || this.setupAxisTwo)
                {
                    return;
                }
            }
            ResetToolSetup(command);
            this.setupStarted = true;
        }

        public void SetToolOffsets(CommonSettings.SymbolLathe tool, CommonSettings.SymbolLathe SELDAVEXLatheOrCutterSymbol, CommonSettings.SELDAVEXLatheSettings SELDAVEXReferenceLathe, double enteredCoord, Symbols.LatheAxis axis, bool refTool, int zeroPosTicks, DrawControlManager DcmMng)
        {
            string refFile = SELDAVEXReferenceLathe.GetFileNameFullPath();

            double toolCutterOffsetForTool;
            if (refTool)
            {
                // The reference tool's ticks for this axis become the zero that later
                // non-reference tools are measured from.
                this.lastOffsetRefTicks[SELDAVEXToolManager.TranslateAxis(axis)] = zeroPosTicks;
                refFile = SELDAVEXReferenceLathe.GetFileNameFullPath();
                toolCutterOffsetForTool = tool.SetOffsetForInsert(axis, refTool);
                SELDAVEXReferenceLathe.SetReferencePoint(refFile, enteredCoord, toolCutterOffsetForTool, axis, zeroPosTicks);
            }
            else
            {
                // A non-reference tool's offset is the distance travelled since the reference
                // tool's ticks. For example, reference 1000 and now 1500 give 500 ticks, turned
                // into distance by PanMng.GetDistance and negated on the X/Z length axis.
                double coordDiff = DcmMng.PanMng.GetDistance(axis, zeroPosTicks - this.lastOffsetRefTicks[SELDAVEXToolManager.TranslateAxis(axis)]);
                if (axis == Symbols.LatheAxis.X_Z_Length)
                {
                    coordDiff = -1 * coordDiff;
                }
                toolCutterOffsetForTool = tool.SetOffsetForInsert(axis, refTool);
                tool.SetOffsetForReferenceTool(axis, coordDiff);
            }
        }

        public void ShiftJobByToolOffsetForCut(CommonSettings.SymbolLathe SELDAVEXLatheOrCutterSymbol, CommonSettings.SELDAVEXLatheSettings SELDAVEXReferenceLathe, bool CutStation)
        {
            string symPath = SELDAVEXLatheOrCutterSymbol.GetFileNameFullPath();
            string refPath = SELDAVEXReferenceLathe.GetFileNameFullPath();
            PointD offset = new PointD();
            PointD refOffset = new PointD();
            // Runs for axis numbers 1 and 2, adding the reference offset to X and subtracting it
            // from Y.
            for (int axis = 1; axis < 3; axis++)
            {
                Symbols.LatheAxis lathAxis = (Symbols.LatheAxis)(axis == 1 ? 1 : 2);
                offset.Copy((int)lathAxis, SELDAVEXLatheOrCutterSymbol.GetTotalOffsetPointD(true));
                refOffset.Copy((int)lathAxis, SELDAVEXLatheOrCutterSymbol.GetRefOffsetPointD() * -1);

                if (lathAxis == CommonSettings.Symbols.LatheAxis.X_Z_Length)
                {
                    offset.X += refOffset.X;
                }
                else if (lathAxis == CommonSettings.Symbols.LatheAxis.Y_Diameter)
                {
                    offset.Y -= refOffset.Y;
                }

            }

            // At the cut station both Y values change sign before they are stored.
            if (CutStation)
            {
                offset.Y *= -1.0;
                refOffset.Y *= -1.0;
            }
            this.jobShift.Copy(offset.X, offset.Y);
            this.readoutShift.Copy(refOffset);

            // The readout shift also takes the fine offsets on top of the reference offset, while
            // the job shift does not.
            this.readoutShift.Offset(SELDAVEXLatheOrCutterSymbol.GetFineOffset(true, false, false), SELDAVEXLatheOrCutterSymbol.GetFineOffset(false, true, false));

            DcmMng.ShiftJob(this.jobShift, this.readoutShift);

            this.PgmSet.ConsoleMng.WriteLines(new string[] { "Tool: " + symPath, "CUT Offsets ....Job: " + this.jobShift.ToString(), "CUT Offsets Readout: "+ this.readoutShift.ToString()});

        }

        public void ShiftJobCutEnd()
        {
            this.jobShift.Copy(0, 0);
            // The job shift is zeroed and an empty readout shift is passed, which ends the cut
            // shift.
            this.DcmMng.ShiftJob(this.jobShift, new PointD());
        }

        public void ShiftJobForToolWear(double east, double north)
        {
            this.jobShift.Copy(this.jobShift.X + east, this.jobShift.Y + north);
            // Adds wear on top of the current job shift and passes null for the readout shift.
            this.DcmMng.ShiftJob(this.jobShift, null);
        }

        public PointD GetRefOffsetPointD(string fullpath)
        {
            CommonSettings.SymbolLathe sym = Utility.GetSymbolLatheFromFileSystem(fullpath);
            if (sym == null)
                return new PointD();
            return sym.GetRefOffsetPointD();
        }

        public bool IsLastRefTool()
        {
            return !string.IsNullOrEmpty(this.GetLastRefToolFilePath());
        }

        public string GetLastRefToolFilePath()
        {
            // A path whose file no longer exists is cleared, so IsLastRefTool then reports false.
            if (File.Exists(this.lastRefToolPath))
            {
                return this.lastRefToolPath;
            }
            else
            {
                this.lastRefToolPath = "";
            }
            return "";
        }

        public void SetLastOffsetToolFilename(string file, bool refTool)
        {
            if (refTool)
            {
                this.lastRefToolPath = file;
            }
        }

        public void SetLastOffsetToolCoords(int zeroTicks, double coord, CommonSettings.Symbols.LatheAxis axis, bool refTool, bool reverseOffset)
        {
            if (refTool)
            {
                this.lastRefToolCoords[SELDAVEXToolManager.TranslateAxis(axis)] = coord;
                this.lastOffsetRefTicks[SELDAVEXToolManager.TranslateAxis(axis)] = zeroTicks;
            }
        }

        public int[] GetLastToolOffsetPoint()
        {
            // Returns the live array, so a caller's writes change the stored ticks.
            return this.lastOffsetRefTicks;
        }

        /// <summary>
        /// Needs more than 8 fields: coordinates come from fields 3 and 4, ticks from fields 9 and
        /// 10 where the row holds them; fields 5 to 8 are skipped.
        /// </summary>
        public void SetReferenceSettings(string[] stringData)
        {
            if (stringData.Length > 8)
            {
                int pos = 3;
                this.lastRefToolCoords[0] = StringTools.ToDouble(stringData[pos]);
                pos++;
                this.lastRefToolCoords[1] = StringTools.ToDouble(stringData[pos]);
                pos++;
                // The skip moves pos from 5 to 9. With exactly 9 fields the ticks keep their
                // previous values, and with 10 fields only the first is read.
                pos += 4;
                if (stringData.Length > pos)
                    this.lastOffsetRefTicks[0] = StringTools.ToInt(stringData[pos]);
                pos++;
                if (stringData.Length > pos)
                    this.lastOffsetRefTicks[1] = StringTools.ToInt(stringData[pos]);
                pos++;
            }
        }

        public void UpdateLastOffsetToolFilename(string oldfile, string newfile)
        {
            // Follows a rename or move of the reference tool file, compared without regard to
            // case.
            if (string.Compare(oldfile, this.lastRefToolPath, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.lastRefToolPath = newfile;
            }
        }

        public static string GetXYZText(int pos, string mainAxis, bool isLathe)
        {
            string text = "X";
            // 301/326, 303/327 and 305/328 pick the first, second and third axis letter for the
            // axis pair. Unknown positions or pairs give "X". On a lathe with "ZX", the second
            // axis shows "Ø", and with "XZ" or "ZX" the third shows "Z2".
            switch (pos)
            {
                case (301):
                case (326):
                    {
                        switch (mainAxis)
                        {
                            case "XY": text = "X"; break;
                            case "ZX": text = "Z"; break;
                            case "XZ": text = "X"; break;
                            case "YZ": text = "Y"; break;
                        }
                    }
                    break;

                case (303):
                case (327):
                    {
                        switch (mainAxis)
                        {
                            case "XY": text = "Y"; break;
                            case "XZ":
                            case "YZ": text = "Z"; break;
                            case "ZX": text = "X"; if (isLathe)
                                {
                                    if (pos == 303 || pos == 327)
                                    {
                                        text = "Ø";
                                    }
                                }
                                break;
                        }
                    }
                    break;

                case (305):
                case (328):
                    {
                        if (!isLathe)
                        {
                            switch (mainAxis)
                            {
                                case "XY": text = "Z"; break;
                                case "ZX":
                                case "XZ": text = "Y"; break;
                                case "YZ": text = "X"; break;
                            }
                        }
                        else
                        {
                            switch (mainAxis)
                            {
                                case "XY": text = "Z"; break;
                                case "ZX":
                                case "XZ": text = "Z2"; break;
                                case "YZ": text = "X"; break;
                            }

                        }

                    }
                    break;
            }
            return text;
        }


        public static int TranslateAxis(Symbols.LatheAxis axis)
        {
            // Y/diameter maps to 1 and every other axis to 0, which are the indexes used for the
            // two-element arrays.
            if (axis == CommonSettings.Symbols.LatheAxis.Y_Diameter)
            {
                return 1;
            }
            return 0;
        }
    }

}
