/*
 * Manages one lathe tool offset setup session and the job shift that tool offsets cause.
 * StartToolSetup opens a session and SetToolPath backs up the tool file on its first call and
 * records which axis, X or Z, has been set. SetToolOffsets stores reference-tool ticks or measures
 * a tool against them, and EndToolSetup either restores the backup or keeps the edit before
 * clearing the session. The reference tool's path, ticks and coordinates persist across sessions
 * in arrays indexed by TranslateAxis. The ShiftJob methods combine offsets into job and readout
 * shifts and pass them to the DrawControlManager.
 */
using CommonSettings;
using CommonSettings.Symbols;
using ControlManagerConsole;
using ResourcesBase;
using JaltaRa;
using System;
using System.IO;
using static File_MCD.MC_Constants;
namespace DrawTools
{
    public class DGSToolManager : IDisposable
    {
        private CurrentSettings PgmSet;
        private Base.Interfaces.IViewForm parent;
        private DrawControlManager DcmMng;
        /// <summary>
        /// Loaded from the tool settings at construction and written back to them by EndToolSetup.
        /// </summary>
        private double lastOffsetDiameterAdjustment;
        private PointD jobShift = new PointD(0,0);
        private PointD readoutShift = new PointD(0,0);
        /// <summary>
        /// Index 0 holds X and index 1 holds Z, as TranslateAxis gives them; lastRefToolCoords uses
        /// the same layout.
        /// </summary>
        private int[] lastOffsetRefTicks = new int[2];
        private double[] lastRefToolCoords = new double[2];
        private bool setupStarted;
        private string lastSetupPath = "";
        private string lastSetupCommand = "";
        private string lastBackupPath = "";
        private string lastRefToolPath = "";
        private bool setupAxisOne;
        private bool setupAxisTwo;
        private bool setupRefToolHasBeenUsedOnce;
        public DGSToolManager(Base.Interfaces.IViewForm owner, CurrentSettings pgmset, DrawControlManager dcm)
        {
            parent = owner;
            PgmSet = pgmset;
            DcmMng = dcm;
            lastOffsetDiameterAdjustment = PgmSet.GetToolSettings.GetLastDiameterUsedInOffset();
        }
        public void Final()
        {

        }
        public void Dispose ()
        {
            parent = null;
            PgmSet = null;
            DcmMng = null;
        }
        public bool IsToolSetup { get { return setupStarted; } }
        /// <summary>
        /// In progress once one axis has been recorded; complete only when both X and Z have been.
        /// </summary>
        public bool IsToolSetupInProgress { get { return setupStarted && (setupAxisOne || setupAxisTwo); } }
        public bool IsToolSetupComplete { get { return setupStarted && setupAxisOne && setupAxisTwo; } }
        public bool IsRefToolSetupAllowed { get { return !setupRefToolHasBeenUsedOnce; } }
        public string LastSetupPath { get { return lastSetupPath; } }
        public void ResetRefToolUsed()
        {
            setupRefToolHasBeenUsedOnce = false;
        }
        public bool EndToolSetup(bool restoreBackup, bool refTool)
        {
            bool changed = false;
            if (restoreBackup)
            {
                // A restore needs both the backup and the setup file; the setup file is deleted
                // first because File.Copy throws when the target already exists.
                if (File.Exists(lastBackupPath) && File.Exists(lastSetupPath))
                {
                    if (File.Exists(lastSetupPath))
                        File.Delete(lastSetupPath);
                    File.Copy(lastBackupPath, lastSetupPath);
                }
            }
            else
            {
                // Compared before lastRefToolPath is updated, so a reference tool is checked
                // against the previous reference path.
                changed = Utility.GetSymbolOffsetChanged(lastRefToolPath, lastSetupPath); // need to evaluate to update description
                if (refTool)
                    lastRefToolPath = lastSetupPath;
            }
            // The backup is removed whether or not it was restored.
            if (File.Exists(lastBackupPath))
                File.Delete(lastBackupPath);

            PgmSet.GetToolSettings.SetLastDiameterUsedInOffset(lastOffsetDiameterAdjustment);
            // lastSetupCommand is kept, but with both axis flags cleared the next StartToolSetup
            // resets the session anyway.
            setupStarted = false;
            lastSetupPath = "";
            lastBackupPath = "";
            setupAxisOne = false;
            setupAxisTwo = false;
            return changed;
        }
        public void SetToolPath(string path, bool refTool, LatheAxis axis)
        {
            // Only the first path of a session gets a backup; later calls in the same session,
            // such as the Z axis after X, reuse it, so a restore brings back the file as it was
            // before the session.
            if (string.IsNullOrEmpty(lastSetupPath))
            {
                if (File.Exists(path))
                {
                    lastBackupPath = Path.GetDirectoryName(path) + Path.DirectorySeparatorChar + CStools.GetBackupFileName(Path.GetFileNameWithoutExtension(path), Path.GetExtension(path));
                    // File.Copy does not overwrite, so a leftover backup is deleted first.
                    if (File.Exists(lastBackupPath))
                        File.Delete(lastBackupPath);
                    File.Copy(path, lastBackupPath);
                }
            }
            // Axes other than X or Z mark neither flag.
            if (axis == LatheAxis.X)
                setupAxisOne = true;
            else if (axis == LatheAxis.Z)
                setupAxisTwo = true;
            // Set even when the file does not exist, so EndToolSetup still has a path.
            lastSetupPath = path;
        }
        public void ResetToolSetup(string command)
        {
            lastSetupCommand = command;
            lastSetupPath = "";
            lastBackupPath = "";
            setupStarted = false;
            setupAxisOne = false;
            setupAxisTwo = false;
        }
        public void StartToolSetup(string command)
        {
            // For example, a Z call after an X call with the same command keeps the backup taken
            // during the X call.
            if (string.Compare(lastSetupCommand, command, StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (setupAxisOne || setupAxisTwo)
                    return; // therefore this is the follow-on sequence, second or Y call for first or second tool
                // otherwise this is an actual second iteration of a complex command, so reset
            }
            ResetToolSetup(command);
            setupStarted = true;
        }
        public void SetToolOffsets(SymbolLathe tool, SymbolLathe DGSLatheOrCutterSymbol, SELDAVEXLatheSettings DGSReferenceLathe, double enteredCoord, LatheAxis axis, bool refTool, 
            int zeroPosTicks, DrawControlManager DcmMng)
        {
            string fileref = DGSReferenceLathe.GetFileNameFullPath();
            string filecut = "";
            double offset;

            if (refTool)
            {
                // The reference tool's ticks become the zero point for later tools on this axis.
                lastOffsetRefTicks[TranslateAxis(axis)] = zeroPosTicks;
                filecut = DGSReferenceLathe.GetFileNameFullPath();

                offset = tool.SetOffsetForInsert(axis, refTool);

                DGSReferenceLathe.SetReferencePoint(filecut, enteredCoord, offset, axis, zeroPosTicks);
            }
            else
            {
                // Other tools use the tick difference from the reference: with reference ticks
                // 1000 and zeroPosTicks 1200, GetDistance gets 200, and for X the result is
                // negated. This uses the DcmMng parameter, which hides the field of the same name.
                double distance = DcmMng.PanMng.GetDistance(axis, zeroPosTicks - lastOffsetRefTicks[TranslateAxis(axis)]);
                if (axis == LatheAxis.X)
                    distance *= -1.0;
                offset = tool.SetOffsetForInsert(axis, refTool); // get offset from drawn tool
                tool.SetOffsetForReferenceTool(axis, distance);
            }
        }
        public void ShiftJobByToolOffsetForCut(SymbolLathe DGSLatheOrCutterSymbol, SELDAVEXLatheSettings DGSReferenceLathe, bool CutStation)
        {
            string filecut = DGSLatheOrCutterSymbol.GetFileNameFullPath();
            string fileref = DGSReferenceLathe.GetFileNameFullPath();

            // These locals hide the fields of the same name; the fields get their values only
            // after the loop and the station flip.
            PointD jobShift = new PointD();
            PointD readoutShift = new PointD();
            // i = 1 handles X and i = 2 handles Z; Z values land in the Y components.
            for (int i = 1; i < 3; i++)
            {
                LatheAxis axis = i == 1 ? LatheAxis.X : LatheAxis.Z;
                jobShift.Copy((int)axis, DGSLatheOrCutterSymbol.GetTotalOffsetPointD(true));
                readoutShift.Copy((int)axis, DGSLatheOrCutterSymbol.GetRefOffsetPointD() * -1);
                // For example, jobShift.X 2.0 with readoutShift.X -0.5 gives job X 1.5, and
                // jobShift.Y 3.0 with readoutShift.Y -0.5 gives job Y 3.5.
                if (axis == LatheAxis.X)
                    jobShift.X += readoutShift.X;
                else if (axis == LatheAxis.Z)
                    jobShift.Y -= readoutShift.Y;
            }
            // For a cut station both Y values flip sign, so job Y 3.5 becomes -3.5 and readout Y
            // -0.5 becomes 0.5.
            if (CutStation)
            {
                jobShift.Y *= -1;
                readoutShift.Y *= -1;
            }

            this.jobShift.Copy(jobShift.X, jobShift.Y);
            this.readoutShift.Copy(readoutShift);

            // kerf 
            this.readoutShift.Offset(DGSLatheOrCutterSymbol.GetFineOffset(true, false, false), DGSLatheOrCutterSymbol.GetFineOffset(false, true, false));

            // The fine offset is added to the readout only after the job shift was stored, so it
            // does not reach jobShift.
            DcmMng.ShiftJob(this.jobShift, this.readoutShift);
            PgmSet.ConsoleMng.WriteLines(new string[]
            {
                "Tool: "  + filecut,
                "CUT Offsets ....Job: " + this.jobShift.ToString(),
                "CUT Offsets Readout: " + this.readoutShift.ToString(),
            });
        }
        public void ShiftJobCutEnd()
        {
            // Clears the stored job shift, so a later ShiftJobForToolWear starts from zero.
            jobShift.Copy(0f, 0f);
            DcmMng.ShiftJob(jobShift, new PointD());
        }
        public void ShiftJobForToolWear(double east, double north)
        {
            // Wear accumulates on the stored shift: two calls with east 0.1 add 0.2 in total. Null
            // is passed for the readout.
            jobShift.Copy(this.jobShift.X + east, this.jobShift.Y + north);
            DcmMng.ShiftJob(jobShift, null);
        }
        public PointD GetRefOffsetPointD(string fullpath)
        {
            SymbolLathe sym = Utility.GetSymbolLatheFromFileSystem(fullpath);
            // When no symbol comes back, a new empty PointD is returned instead of null.
            if (sym == null)
                return new PointD ();
            return sym.GetRefOffsetPointD();
        }
        public bool IsLastRefTool() { return !string.IsNullOrEmpty(GetLastRefToolFilePath()); }
        public string GetLastRefToolFilePath()
        {
            // A stored path whose file is gone is cleared here, which also makes IsLastRefTool
            // return false.
            if (File.Exists(lastRefToolPath))
                return lastRefToolPath;
            lastRefToolPath = "";
            return "";
        }
        public void SetLastOffsetToolFilename(string file, bool refTool)
        {
            if (refTool)
                lastRefToolPath = file;
        }
        public void SetLastOffsetToolCoords(int zeroTicks, double coord, LatheAxis axis, bool refTool, bool reverseOffset)
        {
            if (refTool)
            {
                lastRefToolCoords[TranslateAxis(axis)] = coord;
                lastOffsetRefTicks[TranslateAxis(axis)] = zeroTicks;
            }
        }
        /// <summary>
        /// Returns the array itself, so changes made by the caller alter the stored ticks.
        /// </summary>
        public int[] GetLastToolOffsetPoint() { return lastOffsetRefTicks; }

        /// <summary>
        /// Expects at least 9 fields. Coordinates are read from fields 3 and 4, fields 5 to 8 are
        /// skipped, and ticks come from fields 9 and 10. Each tick is read only when its field is
        /// present.
        /// </summary>
        public void SetReferenceSettings(string[] stringData)
        {
            // With exactly 9 fields both coordinates are read but no ticks, so the tick array
            // keeps its earlier values.
            if (stringData.Length > 8)
            {
                int pos = 3;

                lastRefToolCoords[0] = StringTools.ToDouble(stringData[pos]);
                pos++;
                lastRefToolCoords[1] = StringTools.ToDouble(stringData[pos]);
                pos++;
                pos = pos + 4;
                if (stringData.Length > pos)
                    lastOffsetRefTicks[0] = StringTools.ToInt(stringData[pos]);
                pos++;
                if (stringData.Length > pos)
                    lastOffsetRefTicks[1] = StringTools.ToInt(stringData[pos]);
                pos++;
            }
        }
        public void UpdateLastOffsetToolFilename(string oldfile, string newfile)
        {
            // Keeps the reference path valid after a file rename; the match ignores case.
            if (string.Compare(oldfile, lastRefToolPath, StringComparison.OrdinalIgnoreCase) == 0)
                lastRefToolPath = newfile;
        }

        /// <summary>
        /// Returns the axis label for a readout position in the given plane: 301/326 are the first
        /// axis, 303/327 the second and 305/328 the third. Unknown positions or planes keep "X".
        /// For example, pos 303 in plane "ZX" on a lathe gives "Ø"; pos 305 in "ZX" gives "Z2" on a
        /// lathe and "Y" otherwise.
        /// </summary>
        public static string GetXYZText(int pos, string mainAxis, bool isLathe)
        {
            string axis = "X";

            switch (pos)
            {
                case 301:
                case 326:
                    switch (mainAxis)
                    {
                        case "XY":
                            axis = "X";
                            break;
                        case "ZX":
                            axis = "Z";
                            break;
                        case "XZ":
                            axis = "X";
                            break;
                        case "YZ":
                            axis = "Y";
                            break;
                    }
                    break;
                case 303:
                case 327:
                    switch (mainAxis)
                    {
                        case "XY":
                            axis = "Y";
                            break;
                        case "ZX":
                            axis = "X";
                            if (isLathe)
                            {
                                // On a lathe, the ZX second axis is labelled with the diameter
                                // sign instead of X.
                                if (pos == 303 || pos == 327)
                                    axis = "Ø";
                            }
                            break;
                        case "XZ":
                            axis = "Z";
                            break;
                        case "YZ":
                            axis = "Z";
                            break;
                    }
                    break;
                case 305:
                case 328:
                    if (!isLathe)
                    {
                        switch (mainAxis)
                        {
                            case "XY":
                                axis = "Z";
                                break;
                            case "ZX":
                                axis = "Y";
                                break;
                            case "XZ":
                                axis = "Y";
                                break;
                            case "YZ":
                                axis = "X";
                                break;
                        }
                    }
                    else
                    {
                        switch (mainAxis)
                        {
                            case "XY":
                                axis = "Z";
                                break;
                            case "ZX":
                                axis = "Z2";
                                break;
                            case "XZ":
                                axis = "Z2";
                                break;
                            case "YZ":
                                axis = "X";
                                break;
                        }
                    }
                    break;
            }
            return axis;
        }
        /// <summary>
        /// Maps Z to index 1 and every other axis, X included, to index 0.
        /// </summary>
        public static int TranslateAxis(LatheAxis axis)
        {
            if (axis == LatheAxis.Z)
                return 1;
            return 0;
        }

    }
}
