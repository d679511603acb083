/*
 * Holds the settings of one lathe tool symbol: the insert shape, approach, version, direction,
 * nose radius, cut-edge size, units and the measured insert, reference and fine offsets. Every
 * value is kept as text in XML attributes and parsed back on each read, with unparsable text read
 * as zero. The tool category (turning, boring, threading, parting-off, custom) is never stored; it
 * is worked out again each time from the folder of a symbol file path, and that category then
 * drives defaults, offset signs and which shape, angle and version files are offered. Geometry
 * setters reset the measured reference and fine offsets, so offsets must be captured after the
 * shape is final.
 */
using Base;
using Base.Drawing;
using Microsoft.Win32;
using System;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Security;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;

using CommonSettings.Symbols;
using JaltaRa;
using PointI = JaltaRa.PointI;
using PointD = JaltaRa.PointD;
using SizeI = JaltaRa.SizeI;
using System.Xml.Linq;
using CommonSettings.Converters;

namespace CommonSettings
{
    [Serializable]
    public class SymbolLathe : SymbolBase
    {
        /// <summary>
        /// Set to true only by SetOffset when it receives more than five points; CopyTo does not
        /// carry it over.
        /// </summary>
        [XmlAttribute] public bool IsTrackerUsed;

        #region CutStationTool
        /// <summary>
        /// Counts axis captures made by SetOffsetForInsert and SetOffsetForReferenceTool; a value
        /// above one makes IsValidOffset true, ClearReferenceAndOffset resets it to zero and
        /// SetOffset sets it straight to two.
        /// </summary>
        [XmlAttribute] public int OffsetCount;
        [XmlAttribute] public double LastDiameterEntered;
        #endregion

        #region Turning
        /// <summary>
        /// Every shape, angle and offset value below is stored as text so that it round-trips
        /// through XmlSerializer as an attribute; getters parse it with double.TryParse and fall
        /// back to 0.0, so a blank or malformed attribute behaves like a zero rather than throwing.
        /// </summary>
        [XmlAttribute] public string ShapeName = "Default";
        [XmlAttribute] public string ShapeKey = "T";
        [XmlAttribute] public string NoseAngle = "60";
        [XmlAttribute] public string NoseRadius = "0";
        [XmlAttribute] public string CutEdgeLength = "10.0";
        [XmlAttribute] public string CutEdgeWidth = "0";
        [XmlAttribute] public string Version = "R";
        [XmlAttribute] public string Direction = "N";
        [XmlAttribute] public string ApproachKey = "G";
        [XmlAttribute] public string ApproachAngle = "90";
        [XmlAttribute] public string ShapeAngle = "60";
        [XmlAttribute] public string RotationAllowed = "";
        /// <summary>
        /// Insert offsets come from measuring the insert, reference offsets from a reference tool
        /// and fine offsets from small wear corrections; GetTotalOffsetPointD sums them in that
        /// order.
        /// </summary>
        [XmlAttribute] public string OffsetInsertX = "0.0";
        [XmlAttribute] public string OffsetInsertY = "0.0";
        [XmlAttribute] public string OffsetInsertZ = "0.0";
        [XmlAttribute] public string OffsetRefX = "0.0";
        [XmlAttribute] public string OffsetRefY = "0.0";
        [XmlAttribute] public string OffsetRefZ = "0.0";
        [XmlAttribute] public string OffsetFineX = "0.0";
        [XmlAttribute] public string OffsetFineY = "0.0";
        [XmlAttribute] public string OffsetFineZ = "0.0";
        /// <summary>
        /// Read through CStools.IsTrue; written as the literal texts "true" or "false" by the
        /// offset methods.
        /// </summary>
        [XmlAttribute] public string Reference = "false";
        /// <summary>
        /// Compared case-insensitively against "metric" and "imperial" by IsMetric and IsImperial;
        /// any other text makes both false.
        /// </summary>
        [XmlAttribute] public string Unit = "metric";
        #endregion

        #region Image Details
        /// <summary>
        /// These protected fields are not serialized, since XmlSerializer writes only public
        /// members, so they must be set again through SetDisplayPaths after a symbol is read from
        /// XML.
        /// </summary>
        protected string fileFolderPath = "";
        protected string filePath = "";
        protected string basePath = "";
        #endregion

        #region Public Methods
        public SymbolLathe()
        {
        }
        
        /// <summary>
        /// Only the unit is chosen here; all shape fields keep their field defaults.
        /// </summary>
        public SymbolLathe(bool metric)
        {
            Unit = metric ? "metric" : "imperial";
        }
        /// <summary>
        /// Yields the file path, or the base text when no path is set, followed by the parsed
        /// Reference flag, so a referenced symbol shows as its path plus " True".
        /// </summary>
        public override string ToString()
        {
            return (string.IsNullOrEmpty(filePath) ? base.ToString() : filePath) + " " +
                   CStools.IsTrue(Reference);
        }

        /// <summary>
        /// "cut", "lathe" and any unknown machine type keep the default triangular turning shape;
        /// only "mill" switches to a round shape with zero shape and approach angles.
        /// </summary>
        public SymbolLathe(string machineType)
        {
            switch (machineType)
            {
                case "cut":
                    break;
                case "lathe":
                    break;
                case "mill":
                    ShapeName = "Circle";
                    ShapeAngle = "0";
                    ApproachAngle = "0";
                    ShapeKey = "R";
                    break;
            }
        }

        /// <summary>
        /// Copying is done by the source's CopyTo, so a null argument throws before any field is
        /// set.
        /// </summary>
        public SymbolLathe(SymbolLathe data)
        {
            data.CopyTo(this);
        }

        /// <summary>
        /// CopyTo is virtual, so when the passed object is really a SymbolLathe its override also
        /// copies the lathe fields; a plain SymbolBase fills only the base fields and leaves the
        /// lathe defaults.
        /// </summary>
        public SymbolLathe(SymbolBase data)
        {
            data.CopyTo(this);
        }

        /// <summary>
        /// Copies the base fields first, then the lathe text fields when the target is a
        /// SymbolLathe. IsTrackerUsed, LastDiameterEntered and the three path fields are not
        /// copied, so the target keeps its own values for them.
        /// </summary>
        public override void CopyTo(SymbolBase data)
        {
            base.CopyTo(data);

            if (data is SymbolLathe)
            {
                SymbolLathe newdata = (SymbolLathe) data;

                newdata.ShapeName = ShapeName;
                newdata.ShapeKey = ShapeKey;
                newdata.NoseAngle = NoseAngle;
                newdata.NoseRadius = NoseRadius;
                newdata.CutEdgeLength = CutEdgeLength;
                newdata.Version = Version;
                newdata.Direction = Direction;
                newdata.ApproachKey = ApproachKey;
                newdata.ApproachAngle = ApproachAngle;
                newdata.ShapeAngle = ShapeAngle;

                newdata.Unit = Unit;

                newdata.Reference = Reference;

                newdata.OffsetFineX = OffsetFineX;
                newdata.OffsetFineY = OffsetFineY;
                newdata.OffsetFineZ = OffsetFineZ;

                newdata.OffsetInsertX = OffsetInsertX;
                newdata.OffsetInsertY = OffsetInsertY;
                newdata.OffsetInsertZ = OffsetInsertZ;

                newdata.OffsetRefX = OffsetRefX;
                newdata.OffsetRefY = OffsetRefY;
                newdata.OffsetRefZ = OffsetRefZ;

                newdata.OffsetCount = OffsetCount;
                newdata.CutEdgeWidth = CutEdgeWidth;
                newdata.RotationAllowed = RotationAllowed;
            }
        }

        /// <summary>
        /// Forces the approach that a tool category needs for a given shape. For threading, shape D
        /// becomes approach 63 with key N, shape T becomes 60 with key T and shape Z becomes 0 with
        /// key Z; other threading shapes keep their approach. Parting-off always gets approach 0
        /// with key Z, and other categories are left untouched.
        /// </summary>
        public void SetOverrides(EditorType type)
        {
            switch (type)
            {
                case EditorType.ThreadingTool:

                    if (ShapeKey == "D")
                    {
                        ApproachAngle = "63";
                        ApproachKey = "N";
                    }
                    else if (ShapeKey == "T")
                    {
                        ApproachAngle = "60";
                        ApproachKey = "T";
                    }

                    if (ShapeKey == "Z")
                    {
                        ApproachAngle = "0";
                        ApproachKey = "Z";
                    }

                    break;
                case EditorType.CutoffTool:
                    ApproachAngle = "0";
                    ApproachKey = "Z";
                    break;
            }
        }

        /// <summary>
        /// Applies category defaults for the folder of the given path, then SetOverrides for the
        /// same category. Turning and unmatched paths return false and change nothing. The order
        /// matters: threading first sets shape D, so the override then picks approach 63 and key N;
        /// parting-off gets its zero Z approach only from the override.
        /// </summary>
        public bool SetDefaults(string path)
        {
            EditorType typetool = GetToolEditorType(path);

            switch (typetool)
            {
                case EditorType.BoringTool:
                    Direction = "W";
                    ApproachAngle = "90";
                    ApproachKey = "F";
                    ShapeKey = "C";
                    ShapeName = "Rhombic 80";
                    NoseAngle = "80";
                    ShapeAngle = "80";
                    break;
                case EditorType.CutoffTool:
                    Direction = "N";
                    Version = "N";
                    ShapeKey = "L";
                    ShapeName = "Rectangle";
                    NoseAngle = "0";
                    ShapeAngle = "0";
                    break;
                case EditorType.ThreadingTool:
                    Direction = "N";
                    Version = "N";
                    ShapeKey = "D";
                    ShapeName = "Rhombic 55";
                    NoseAngle = "0";
                    ShapeAngle = "75";
                    break;
                case EditorType.CustomTool:
                    Direction = "N";
                    Version = "N";
                    ApproachAngle = "0";
                    ApproachKey = "Z";
                    ShapeKey = "Z";
                    break;
                default:
                    return false;
            }

            SetOverrides(typetool);

            return true;
        }

        /// <summary>
        /// Decides whether a console entry is shown in the tool editor. Custom tools hide View,
        /// Redo and Undo, while threading and parting-off tools hide only View. Independently of
        /// category, a circular insert also hides Undo and View; every other combination is shown.
        /// </summary>
        public static bool IsToolEditFolderVisible(EditorType type, string key, bool circular)
        {
            int id = CStools.GetConsoleId(key);

            switch (type)
            {
                case EditorType.CustomTool:
                    if (id == (int) ConsoleEventDetails.View) return false;
                    if (id == (int) ConsoleEventDetails.Redo) return false;
                    if (id == (int) ConsoleEventDetails.Undo) return false;
                    break;
                case EditorType.ThreadingTool:
                    if (id == (int) ConsoleEventDetails.View) return false;
                    break;
                case EditorType.CutoffTool:
                    if (id == (int) ConsoleEventDetails.View) return false;
                    break;
            }

            if ((circular && id == (int) ConsoleEventDetails.Undo) ||
                (circular && id == (int) ConsoleEventDetails.View))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The checks run in a fixed order and the first folder match wins: boring, turning, other
        /// (custom), threading, then parting-off. A path whose directory contains two of the
        /// resource folder names is therefore classed by the earlier test, and a null, empty or
        /// unmatched path yields AnyTool.
        /// </summary>
        public static EditorType GetToolEditorType(string path)
        {
            if (IsBoringOnly(path))
            {
                return EditorType.BoringTool;
            }

            if (IsTurningOnly(path))
            {
                return EditorType.TurningTool;
            }

            if (IsOtherOnly(path))
            {
                return EditorType.CustomTool;
            }

            if (IsThreadingOnly(path))
            {
                return EditorType.ThreadingTool;
            }

            if (IsPartingOffOnly(path))
            {
                return EditorType.CutoffTool;
            }

            return EditorType.AnyTool;
        }

        /// <summary>
        /// Shape key Z marks a custom shape; SetSymbolShape and SetDefaults set it for custom
        /// tools.
        /// </summary>
        public override bool IsCustom()
        {
            return ShapeKey == "Z";
        }

        public override bool IsRound()
        {
            return ShapeKey == "R";
        }

        /// <summary>
        /// Matches when the lowercased directory of the path contains the resource text; because
        /// only the directory is lowercased, the resource text can match only if it is itself
        /// lowercase.
        /// </summary>
        public static bool IsTurningOnly(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string folder = ResourcesBase.PDN_Resources.GetString("DGS.Turning.Folder.Text");
                if (Path.GetDirectoryName(path).ToLower().Contains(folder))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsBoringOnly(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string folder = ResourcesBase.PDN_Resources.GetString("DGS.Boring.Folder.Text");
                if (Path.GetDirectoryName(path).ToLower().Contains(folder))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsOtherOnly(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string folder = ResourcesBase.PDN_Resources.GetString("DGS.Other.Folder.Text");
                if (Path.GetDirectoryName(path).ToLower().Contains(folder))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike IsPartingOffOnly, this goes through GetToolEditorType, so it is false whenever an
        /// earlier category in that order also matches the path.
        /// </summary>
        public static bool IsCutoffOnly(string path)
        {
            return GetToolEditorType(path) == EditorType.CutoffTool;
        }

        public static bool IsThreadingOnly(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string folder = ResourcesBase.PDN_Resources.GetString("DGS.Threading.Folder.Text");
                if (Path.GetDirectoryName(path).ToLower().Contains(folder))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsPartingOffOnly(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string folder = ResourcesBase.PDN_Resources.GetString("DGS.PartingOff.Folder.Text");
                if (Path.GetDirectoryName(path).ToLower().Contains(folder))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps angle files whose file name starts with one of these upper-case letters; the test
        /// is case-sensitive and looks only at the first character.
        /// </summary>
        public static bool IsTurningAngle(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string turningKeys = "ABDFGHJKLNPRSTUVZ";

                string filename = Path.GetFileName(path);
                if (turningKeys.Contains(filename.Substring(0, 1)))
                {
                    // Turning Angle Files
                    return true;
                }
            }

            return false;
        }

        public static bool IsBoringAngle(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string boringKeys = "FKLPQSUYZ";

                string filename = Path.GetFileName(path);
                if (boringKeys.Contains(filename.Substring(0, 1)))
                {
                    // Boring Angle Files
                    return true;
                }
            }

            return false;
        }

        public static bool IsCustomAngle(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string customKeys = "Z";

                string filename = Path.GetFileName(path);
                if (customKeys.Contains(filename.Substring(0, 1)))
                {
                    // Custom Angle Files
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Turning and boring versions share the first letters L, N and R; the presence of "(" in
        /// the file name sends a file to the boring list and its absence to the turning list.
        /// </summary>
        public static bool IsTurningVersion(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string keys = "LNR";

                string filename = Path.GetFileName(path);
                if (keys.Contains(filename.Substring(0, 1)) && 
                    !filename.ToLower().Contains("("))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsBoringVersion(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string keys = "LNR";

                string filename = Path.GetFileName(path);
                if (keys.Contains(filename.Substring(0, 1)) && 
                    filename.ToLower().Contains("("))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Custom versions start with a digit from 1 to 4 and must contain "("; SetVersion maps
        /// these digits to the four directions.
        /// </summary>
        public static bool IsCustomVersion(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string keys = "1234";

                string filename = Path.GetFileName(path);
                if (keys.Contains(filename.Substring(0, 1)) &&
                    filename.ToLower().Contains("("))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Parting-off shapes use the four rectangle or parallelogram keys also tested by
        /// IsRectOrParallelagram, and file names containing "(" are excluded.
        /// </summary>
        public static bool IsCutOffShape(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string keys = "ABKL";

                string filename = Path.GetFileName(path);
                if (keys.Contains(filename.Substring(0, 1)) && 
                    !filename.ToLower().Contains("("))
                {
                    return true;
                }
            }

            return false;
        }

        public static bool IsCustomShape(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string keys = "Z";

                string filename = Path.GetFileName(path);
                if (keys.Contains(filename.Substring(0, 1)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Threading shapes include Z, so custom shapes are also offered for threading tools.
        /// </summary>
        public static bool IsThreadingShape(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                string keys = "DTZ";

                string filename = Path.GetFileName(path);
                if (keys.Contains(filename.Substring(0, 1)))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Chooses the shape filter from the category of the current symbol file. Custom,
        /// parting-off and threading tools get filtered copies; turning, boring and unmatched
        /// categories get the original array back unchanged, not a copy.
        /// </summary>
        public static string[] GetFilteredShapes(string[] files,
                                                 string currentToolSymbolFile)
        {
            EditorType type = GetToolEditorType(currentToolSymbolFile);

            var list = new ArrayList();

            if (type == EditorType.CustomTool)
            {
                foreach (string file in files)
                {
                    if (IsCustomShape(file))
                    {
                        list.Add(file);
                    }
                }
            }
            else if (type == EditorType.CutoffTool)
            {
                foreach (string file in files)
                {
                    if (IsCutOffShape(file))
                    {
                        list.Add(file);
                    }
                }
            }
            else if (type == EditorType.ThreadingTool)
            {
                foreach (string file in files)
                {
                    if (IsThreadingShape(file))
                    {
                        list.Add(file);
                    }
                }
            }
            else
            {
                return files;
            }

            return CStools.ArrayListToStringArray(list);
        }

        /// <summary>
        /// Turning and boring get their own first-letter lists; parting-off and custom tools share
        /// the custom list, which keeps only Z files; threading and unmatched categories return the
        /// input array unfiltered.
        /// </summary>
        public static string[] GetFilteredAngles(string[] files, 
                                                 string currentToolSymbolFile)
        {
            EditorType type = GetToolEditorType(currentToolSymbolFile);

            if (type == EditorType.TurningTool)
            {
                var list = new ArrayList();
                foreach (string file in files)
                {
                    if (IsTurningAngle(file))
                    {
                        list.Add(file);
                    }
                }

                return CStools.ArrayListToStringArray(list);
            }

            if (type == EditorType.BoringTool)
            {
                var list = new ArrayList();
                foreach (string file in files)
                {
                    if (IsBoringAngle(file))
                    {
                        list.Add(file);
                    }
                }

                return CStools.ArrayListToStringArray(list);
            }

            if(type == EditorType.CutoffTool ||
               type == EditorType.CustomTool)
            {
                var list = new ArrayList();
                foreach (string file in files)
                {
                    if (IsCustomAngle(file))
                    {
                        list.Add(file);
                    }
                }

                return CStools.ArrayListToStringArray(list);
            }

            return files;
        }

        /// <summary>
        /// Only turning and boring use the L, N, R rules; every other category, including
        /// threading, parting-off and AnyTool, falls into the numbered custom-version rule, so it
        /// always returns a new filtered array.
        /// </summary>
        public static string[] GetFilteredVersions(string[] files,
                                                   string currentToolSymbolFile)
        {
            EditorType type = GetToolEditorType(currentToolSymbolFile);

            var list = new ArrayList();

            if (type == EditorType.TurningTool)
            {
                foreach (string file in files)
                {
                    if (IsTurningVersion(file))
                    {
                        list.Add(file);
                    }
                }
            }
            else if (type == EditorType.BoringTool)
            {
                foreach (string file in files)
                {
                    if (IsBoringVersion(file))
                    {
                        list.Add(file);
                    }
                }
            }
            else
            {
                foreach (string file in files)
                {
                    if (IsCustomVersion(file))
                    {
                        list.Add(file);
                    }
                }
            }

            return CStools.ArrayListToStringArray(list);
        }

        #region Properties
        /// <summary>
        /// L is the only version letter treated as not regular here, so it drives the mirrored
        /// branches of GetRotation, the fine-offset sign flip and the alternate compass bearings.
        /// </summary>
        public bool IsRegularVersion
        {
            get
            {
                return Version == "R" || Version == "N";
            }
        }

        public bool IsMetric
        {
            get { return String.Compare(Unit, "metric", StringComparison.OrdinalIgnoreCase) == 0; }
        }

        public bool IsImperial
        {
            get { return String.Compare(Unit, "imperial", StringComparison.OrdinalIgnoreCase) == 0; }
        }

        public bool IsValidOffset
        {
            get { return OffsetCount > 1; }
        }

        /// <summary>
        /// A single character is not enough; RotationAllowed must hold at least two characters to
        /// count as allowed.
        /// </summary>
        public bool IsRotationAllowed
        {
            get { return !string.IsNullOrEmpty(RotationAllowed) && RotationAllowed.Length > 1; }
        }

        /// <summary>
        /// Joins shape key, approach key and version, so the defaults give "TGR"; GetRotation
        /// checks this combined key against "DHR" and the descriptions append it.
        /// </summary>
        public string ShapeApproachKey
        {
            get
            {
                return ShapeKey + ApproachKey + Version;
            }
        }

        public bool IsTriangleTrigon
        {
            get { return (ShapeKey == "T" || ShapeKey == "W"); }
        }

        public bool IsRectOrParallelagram
        {
            get
            {
                return (ShapeKey == "A" ||
                        ShapeKey == "B" ||
                        ShapeKey == "K" ||
                        ShapeKey == "L");
            }
        }

        public bool IsTrigon
        {
            get { return ShapeKey == "W"; }
        }

        public bool IsReference
        {
            get { return CStools.IsTrue(Reference); }
        }

        /// <summary>
        /// Upper-cases the key first, so a lower-case "r" counts as circular here although IsRound
        /// compares the exact key.
        /// </summary>
        public bool IsCircular
        {
            get { return ShapeKey.ToUpper() == "R"; }
        }

        /// <summary>
        /// These approach keys select the front-cut rotation branches in GetRotation; key Z is also
        /// a custom approach, which the triangle branch excludes explicitly.
        /// </summary>
        public bool IsFrontCut_F_U
        {
            get
            {
                return (ApproachKey == "Z" ||
                        ApproachKey == "F" ||
                        ApproachKey == "U" ||
                        ApproachKey == "Q" || 
                        ApproachKey == "Y" ||
                        ApproachKey == "K");
            }
        }

        public bool IsEastWest
        {
            get
            {
                return (Direction == "E" || Direction == "W");
            }
        }

        public bool IsBoringWest
        {
            get
            {
                return (Direction == "W");
            }
        }

        public bool IsNorthSouth
        {
            get
            {
                return (Direction == "N" || Direction == "S");
            }
        }

        /// <summary>
        /// Any direction other than N counts as rotated, including unexpected text, which
        /// RotationType and RotationTotal then treat as a quarter turn.
        /// </summary>
        public override bool IsRotated
        {
            get { return Direction != "N"; }
        }

        /// <summary>
        /// N means no change, S a half turn via flipping both axes, W a 270-degree rotation, and E
        /// or any unknown direction a 90-degree rotation; RotationTotal gives the same mapping in
        /// degrees.
        /// </summary>
        public override Base.RotateFlipType RotationType
        {
            get
            {
                if (Direction == "N")
                    return Base.RotateFlipType.RotateNoneFlipNone;
                if (Direction == "S")
                    return Base.RotateFlipType.RotateNoneFlipXY;
                if (Direction == "W")
                    return Base.RotateFlipType.Rotate270FlipNone;
                return Base.RotateFlipType.Rotate90FlipNone;
            }
        }

        public override double RotationTotal
        {
            get
            {
                if (Direction == "N")
                    return 0.0;
                if (Direction == "S")
                    return 180.0;
                if (Direction == "W")
                    return 270.0;
                return 90.0;
            }
        }

        #endregion
        #region Offsets

        /// <summary>
        /// Compares insert offsets first and reference offsets only if those match; fine offsets
        /// are not part of the comparison, and equality depends on PointD.IsEqual.
        /// </summary>
        public bool IsSameOffset(SymbolLathe data)
        {
            PointD pin = GetInsertOffsetPointD();
            PointD data_pin = data.GetInsertOffsetPointD();

            if (pin.IsEqual(data_pin))
            {
                PointD pref = GetRefOffsetPointD();
                PointD data_pref = data.GetRefOffsetPointD();
                return pref.IsEqual(data_pref);
            }

            return false;
        }

        #endregion

        #region Nose Radius, Anfle, Offset and Reference

        /// <summary>
        /// A circular insert is never reported as radiused even though GetRadius returns half its
        /// cut-edge length; other shapes are radiused when the parsed nose radius is not zero.
        /// </summary>
        public override bool IsRadiused()
        {
            if (IsCircular)
                return false;

            return !SurveyMaths.iszero(GetRadius());
        }

        /// <summary>
        /// Every geometry setter calls this because a changed shape invalidates earlier
        /// measurements. It resets the reference flag, the capture count and the reference and fine
        /// offsets, but keeps the insert offsets, so IsValidOffset stays false until two new axis
        /// captures are made.
        /// </summary>
        public void ClearReferenceAndOffset()
        {
            Reference = "false";
            OffsetCount = 0;

            OffsetRefX = "0";
            OffsetRefY = "0";
            OffsetRefZ = "0";

            OffsetFineX = "0";
            OffsetFineY = "0";
            OffsetFineZ = "0";
        }

        /// <summary>
        /// The millimetre value is written in the symbol's own unit system through
        /// Numbers.NumberText, and the measured offsets are then cleared.
        /// </summary>
        public void SetNoseRadius(double metricLength)
        {
            NoseRadius = Numbers.NumberText(metricLength, IsImperial, true);
            ClearReferenceAndOffset();
        }

        /// <summary>
        /// Any explicit approach angle turns the approach into the custom Z key, which is also what
        /// makes GetApproachAngleText report it.
        /// </summary>
        public void SetCustomApproach(double angle)
        {
            ApproachAngle = Numbers.NumberText(angle, false, true);
            ApproachKey = "Z";
            ClearReferenceAndOffset();
        }

        /// <summary>
        /// Direction starts at N so that null, empty or unknown compass text falls back to north;
        /// lower-case n, s, e or w are accepted and stored upper-case. Offsets are cleared in every
        /// case, even when the direction does not change.
        /// </summary>
        public void SetOrientation(string compassPoint)
        {
            Direction = "N";

            if (string.IsNullOrEmpty(compassPoint))
                compassPoint = "N";

            switch (compassPoint.ToUpper())
            {
                case "N":
                    Direction = compassPoint.ToUpper();
                    break;
                case "S":
                    Direction = compassPoint.ToUpper();
                    break;
                case "E":
                    Direction = compassPoint.ToUpper();
                    break;
                case "W":
                    Direction = compassPoint.ToUpper();
                    break;
            }

            ClearReferenceAndOffset();
        }

        /// <summary>
        /// Unlike GetRadius this ignores the circular case and always reads NoseRadius.
        /// </summary>
        public double GetNoseRadius()
        {
            double val = 0.0;
            if (double.TryParse(NoseRadius, out val))
            {
                return UnitConversions.ConvertToMM(val, IsImperial);
            }
            return 0.0;
        }

        /// <summary>
        /// For a circular insert the radius is half the cut-edge length, for example a stored "10"
        /// gives 5 in a metric symbol; for other shapes it is the nose radius. Both values go
        /// through ConvertToMM with IsImperial.
        /// </summary>
        public override double GetRadius()
        {
            double val = 0.0;
            if (IsCircular)
            {
                if (double.TryParse(CutEdgeLength, out val))
                {
                    return UnitConversions.ConvertToMM(val, IsImperial) / 2.0;  
                }                
            }
            else
            {
                if (double.TryParse(NoseRadius, out val))
                {
                    return UnitConversions.ConvertToMM(val, IsImperial);
                }
            }
            return 0.0;
        }

        /// <summary>
        /// Scales the cut-edge length by the insert scale factor, so a W or O shape with a 10 mm
        /// edge is drawn at 30.
        /// </summary>
        public override double GetDrawnDiameter()
        {
            double mag = GetInsertCutScaleFactor();
            return GetCutEdgeLength() * mag;
        }

        /// <summary>
        /// Works out the angle to turn the insert outline before drawing, using shape angle,
        /// approach angle, approach key and version. For the default triangle (shape T, approach
        /// key G, shape angle 60, approach 90, version R) the non-front-cut regular branch gives
        /// -(90 - 60) = -30, and version L gives +30. The result is passed through
        /// SurveyMaths.degrees.
        /// </summary>
        public override double GetRotation()
        {
            if (IsCircular)
                return 0.0;

            double approach = GetApproach();
            double shapeangle = GetShapeAngle();

            double angle = 0.0;

            // Triangles and trigons with a non-custom approach. In the regular front-cut case a T
            // insert at approach key F keeps its 60-degree shape angle, while key U at approach 95
            // gives 60 + 5 = 65; a trigon is set 10 degrees under its shape angle.
            if (IsTriangleTrigon && ApproachKey != "Z")
            {
                if (IsFrontCut_F_U)
                {
                    if (!IsRegularVersion)
                    {
                        angle = shapeangle;
                        if (IsTrigon)
                        {
                            angle = 50.0;
                        }
                        else if (ApproachKey == "U")
                        {
                            angle -= (approach - 90);
                        }
                    }
                    else
                    {
                        angle = shapeangle;
                        if (IsTrigon)
                        {
                            angle -= 10.0; // As long as slightly larger than approach it is OK
                        }
                        else if (ApproachKey == "U")
                        {
                            angle += approach - 90;
                        }
                    }
                }
                else
                {
                    // For a trigon the approach is added to or taken from a fixed base instead of
                    // using the shape angle, e.g. regular version at approach 90 gives 50 - 90 =
                    // -40.
                    if (!IsRegularVersion)
                    {
                        angle = approach - shapeangle;
                        if (IsTrigon)
                        {
                            angle = 70.0 + approach;
                        }
                    }
                    else
                    {
                        angle = (approach - shapeangle) * -1;
                        if (IsTrigon)
                        {
                            angle = 50.0 - approach;
                        }
                    }
                }
            }
            else if (IsFrontCut_F_U)
            {
                // Front-cut approaches for every other shape. Non-regular versions start from
                // zero; a custom Z approach uses the approach angle directly and keys Q or U use
                // 360 minus the excess over 90.
                if (!IsRegularVersion)
                {
                    angle = 0.0;
                    if (ApproachKey == "Z")
                    {
                        angle = GetApproach();
                    }
                    else if (ApproachKey == "Q" || ApproachKey == "U")
                    {
                        angle = 360.0 - (approach - 90);
                    }
                    else if (IsRectOrParallelagram)
                    {
                        angle -= 90; // So that item runs parallel to lathe axis
                    }
                }
                else
                {
                    // Regular front-cut cases start from the shape angle; custom shapes stop
                    // there. Key K at approach 75 gives 360 - (90 - 75) = 345, and key Q at
                    // approach 105 gives 90 - 15 - 20 = 55.
                    angle = shapeangle;
                    if (!IsCustom())
                    {
                        if ((ApproachKey == "K" || ApproachKey == "Z"))
                        {
                            angle = 360 - (90 - approach);
                        }
                        else if (ApproachKey == "Q")
                        {
                            angle = 90 - (approach - 90) - 20; // Got to get just bigger than approach
                        }
                        else if (ApproachKey == "U")
                        {
                            angle += (approach - 90);
                        }
                        else if (IsRectOrParallelagram)
                        {
                            angle += 90; // So that item runs parallel to lathe axis
                        }
                    }
                }
            }
            else
            {
                // External, Internal
                if (ShapeApproachKey == "DHR")
                    return 360 - approach;

                // Outside the front-cut keys, the shape and approach key DHR returns early with
                // 360 minus the approach. Otherwise p2 is the shape angle's complement; for key B
                // it becomes 180 - s - (90 - s), which is always 90. For shape C, key G, shape
                // angle 80, approach 90: p2 = 10, so version R gives 80 + 10 - 0 = 90 and version
                // L gives 360 - 10 + 0 = 350.
                double p2 = 90.0 - shapeangle;
                if (ApproachKey == "B")
                    p2 = 180.0 - shapeangle - p2;

                if (!IsRegularVersion)
                {
                    angle = 360.0 - p2;
                    angle += (approach - 90);
                    if (IsRectOrParallelagram)
                    {
                        angle -= 90; // So that item runs parallel to lathe axis
                    }
                }
                else
                {
                    angle = shapeangle;
                    angle += p2;
                    angle -= (approach - 90);
                    if (IsRectOrParallelagram)
                    {
                        angle += 90; // So that item runs parallel to lathe axis
                    }
                }
            }
            return SurveyMaths.degrees(angle);
        }

        public void SetCutEdgeWidth(double lengthMM)
        {
            CutEdgeWidth = Numbers.NumberText(lengthMM, IsImperial, true);
        }
        
        /// <summary>
        /// Parting-off lengths are stored doubled and GetCutEdgeLength(EditorType) halves them
        /// again, so setting 3 for a parting-off tool stores 6 and reads back as 3; this overload
        /// always clears the offsets.
        /// </summary>
        public void SetCutEdgeLength(double lengthMM, EditorType type)
        {
            double offset = type != EditorType.CutoffTool ? lengthMM : lengthMM * 2;

            this.SetCutEdgeLength(offset, true);
        }

        public void SetCutEdgeLength(double lengthMM, bool clearRef)
        {
            double offset = lengthMM;

            this.CutEdgeLength = Numbers.NumberText(offset, this.IsImperial, true);

            if (clearRef)
            {
                ClearReferenceAndOffset();
            }
        }

        public double GetCutEdgeLengthForDisplay(bool imperial)
        {
            if (!imperial)
            {
                return GetCutEdgeLength();
            }
            return UnitConversions.ConvertFromTo(GetCutEdgeLength(), UnitConversions.unit.mm, UnitConversions.unit.inch);
        }

        /// <summary>
        /// A parse failure leaves cutlen at zero, so the result is zero for every tool type; only
        /// the parting-off category halves the stored length.
        /// </summary>
        public override double GetCutEdgeLength(EditorType type)
        {
            double cutlen = 0.0;
            if (double.TryParse(CutEdgeLength, out cutlen))
            {
                cutlen = UnitConversions.ConvertToMM(cutlen, IsImperial);
            }
            if (type == EditorType.CutoffTool)
            {
                // need to return half size
                return cutlen / 2.0;
            }
            else
            {
                return cutlen;
            }
        }

        public override double GetCutEdgeLength()
        {
            double val = 0.0;
            if (double.TryParse(CutEdgeLength, out val))
            {
                return UnitConversions.ConvertToMM(val, IsImperial);
            }
            return 0.0;
        }

        public override double GetCutEdgeWidth()
        {
            double val = 0.0;
            if (double.TryParse(CutEdgeWidth, out val))
            {
                return UnitConversions.ConvertToMM(val, IsImperial);
            }
            return 0.0;
        }

        public override bool GetFixedScale()
        {
            if (IsCircular)
                return true;
            return false;
        }

        /// <summary>
        /// W and O shapes always use a factor of 3; all other shapes take the base factor.
        /// </summary>
        public override double GetInsertCutScaleFactor()
        {
            if (ShapeKey == "W" || ShapeKey == "O")
                return 3.0;
            return base.GetInsertCutScaleFactor();
        }

        /// <summary>
        /// Returns the inverse of the insert factor, further reduced for annotation per shape. For
        /// an O shape the base is 1/3, and annotation makes it 1/3 × 0.45 = 0.15; unlisted shapes
        /// are reduced to 95%.
        /// </summary>
        public override double GetInsertCutScaleFactor(bool annotate)
        {
            double scale = 1.0 / GetInsertCutScaleFactor();
            if (annotate)
            {
                if (ShapeKey == "P")
                    scale = scale * 0.65;
                else if (ShapeKey == "O")
                    scale = scale * 0.45;
                else if (ShapeKey == "H")
                    scale = scale * 0.6;
                else
                    scale = scale * 0.95;
            }
            return scale;
        }


        /// <summary>
        /// Maps the cut-edge length onto a reference line. Round and rectangle-type shapes use half
        /// the edge: with refLineLength 2 and a 10 mm edge that gives 0.5 × 5 = 2.5, while other
        /// shapes give 5. A zero refLineLength gives infinity under double arithmetic rather than
        /// an exception.
        /// </summary>
        public override double GetScale(double refLineLength)
        {
            switch (ShapeKey)
            {
                case "R":
                    return (1.0 / refLineLength) * (GetCutEdgeLength() / 2.0);
                case "A":
                case "B":
                case "K":
                case "L":
                    return (1.0 / refLineLength) * (GetCutEdgeLength() / 2.0);


                default:
                    return (1.0 / refLineLength) * GetCutEdgeLength();
            }
        }

        #endregion

        #region File

        /// <summary>
        /// The file is looked for under basePath joined to the folder, then combined with filePath;
        /// an empty filePath always gives false without touching the disk.
        /// </summary>
        public bool GetFileExists()
        {
            if (!string.IsNullOrEmpty(filePath))
            {
                return File.Exists(Path.Combine(basePath + Path.DirectorySeparatorChar + fileFolderPath, filePath));
            }
            return false;

        }

        /// <summary>
        /// Both filePath and basePath must be set, otherwise an empty string is returned instead of
        /// a partial path.
        /// </summary>
        public string GetFileNameFullPath()
        {
            if (!string.IsNullOrEmpty(filePath)
                && !string.IsNullOrEmpty(basePath))
            {
                return Path.Combine(basePath + Path.DirectorySeparatorChar + fileFolderPath, filePath);
            }
            return "";
        }

        /// <summary>
        /// filePath keeps the whole given name and the folder is taken from its directory part; an
        /// empty name leaves the folder empty.
        /// </summary>
        public void SetDisplayPaths(string fileName, string basePath)
        {
            fileFolderPath = "";

            if (!string.IsNullOrEmpty(fileName))
            {
                fileFolderPath = Path.GetDirectoryName(fileName);
            }
            this.basePath = basePath;
            this.filePath = fileName;
        }

        /// <summary>
        /// The first character of the file name becomes the shape key and the whole name the shape
        /// name. A custom shape overrides this with key Z and resets approach, cut edge, nose angle
        /// and version to custom values; offsets are cleared either way.
        /// </summary>
        public void SetSymbolShape(string fileNameNoExt, bool custom)
        {
            this.ShapeKey = fileNameNoExt.Substring(0, 1);
            this.ShapeName = fileNameNoExt;
            this.ShapeAngle = "0";

            if (custom)
            {
                this.ShapeKey = "Z";    // Custom shape
                this.ShapeAngle = "0";
                this.ApproachAngle = "0";
                this.ApproachKey = "Z";
                this.CutEdgeLength = "1";
                this.CutEdgeWidth = "1";
                this.NoseAngle = "0";
                this.Version = "N";
            }

            ClearReferenceAndOffset();
        }

        /// <summary>
        /// Letters L, N and R are kept as the version with the direction unchanged; anything else
        /// becomes version N with direction N. The digits 1 to 4 then pick N, W, S or E, so a file
        /// named "2 (…)" gives version N facing W.
        /// </summary>
        public void SetVersion(string fileNameNoExt)
        {
            string ver = fileNameNoExt.Substring(0, 1).ToUpper();
            this.Version = ver;

            if (this.Version != "L" && this.Version != "N" && this.Version != "R")
            {
                this.Version = "N";
                this.Direction = "N";
            }

            if (ver == "1")
            {
                this.Direction = "N";
            }
            else if (ver == "2")
            {
                this.Direction = "W";
            }
            else if (ver == "3")
            {
                this.Direction = "S";
            }
            else if (ver == "4")
            {
                this.Direction = "E";
            }

            ClearReferenceAndOffset();
        }

        /// <summary>
        /// The first character is the approach key and the trimmed rest is the angle text, so "F
        /// 90" gives key F and angle "90"; text that does not parse later reads as approach 0.
        /// </summary>
        public void SetApproach(string fileNameNoExt)
        {
            ApproachKey = fileNameNoExt.Substring(0, 1);
            ApproachAngle = fileNameNoExt.Substring(1).Trim();

            ClearReferenceAndOffset();
        }

        /// <summary>
        /// Both the folder and the file name must match, ignoring case with ordinal comparison.
        /// </summary>
        public bool IsSameSymbol(string folder, string path)
        {
            return  String.Compare(folder, fileFolderPath, StringComparison.OrdinalIgnoreCase) == 0 &&
                    String.Compare(path,   filePath,       StringComparison.OrdinalIgnoreCase) == 0;
        }

        public void SetDisplayPaths(string baseFolder, string folder, string fileName)
        {
            fileFolderPath = folder;
            filePath = fileName;
            this.basePath = baseFolder;
        }

        /// <summary>
        /// Only a custom Z approach on a non-circular insert with a non-zero angle produces text:
        /// the stored angle text followed by "%%d", e.g. "37.5%%d"; every other case gives an empty
        /// string.
        /// </summary>
        public string GetApproachAngleText()
        {
            if (IsCircular ||
                SurveyMaths.iszero(GetApproach()) ||
                ApproachKey != "Z") // only include if custom 
            {
                return "";
            }

            return ApproachAngle + "%%d";
        }

        public double GetApproach()
        {
            double val = 0.0;
            if (double.TryParse(ApproachAngle, out val))
            {
                return val;
            }
            return 0.0;
        }

        private double GetShapeAngle()
        {
            double val = 0.0;
            if (double.TryParse(ShapeAngle, out val))
            {
                return val;
            }
            return 0.0;
        }

        public string GetLogFileDescription()
        {
            return GetXMLString();
        }

        /// <summary>
        /// Builds a list label from the file name, the custom approach text and ShapeApproachKey.
        /// The long form adds the offset text only once two axis captures exist.
        /// </summary>
        public string GetDescription(string fileName, bool shortText, bool imperial)
        {
            string name = fileName;
            string angleText = GetApproachAngleText();

            if (!string.IsNullOrEmpty(angleText))
            {
                name = fileName + " - " + angleText;
            }

            // Short form: names under 14 characters keep the angle text, e.g. "CNMG 12 CGR".
            // Longer names drop the angle text; a 16-character file name with key CGR would make
            // 20 characters, so it is cut to its first 13 characters plus " CGR".
            if (shortText)
            {
                if (name.Length < 14)
                {
                    return name + " " + ShapeApproachKey;
                }

                string nameShort = name + " " + ShapeApproachKey;
                if (nameShort.Length > 18 && fileName.Length > 13)
                {
                    nameShort = fileName.Substring(0, 13) + " " + ShapeApproachKey;
                }
                else
                {
                    nameShort = fileName + " " + ShapeApproachKey;
                }
                return nameShort;
            }

            // Three spaces separate the name from the offset text, which carries "*R" when the
            // symbol is a reference tool.
            if (IsValidOffset)
            {
                return name + "   " + GetOffsetText(true, true, false, GetReferenceText(), imperial);
            }
            else
            {
                return name;
            }
        }

        /// <summary>
        /// Builds a compact label from the parent folder, the file name and the cut-edge length;
        /// cut-station symbols show only the length. For folder "TOOLS12" and file "CNMG" the label
        /// is "T12-CN-" plus the formatted length and ShapeApproachKey.
        /// </summary>
        public string GetDescriptionShort(bool imperial)
        {
            double val = GetCutEdgeLength();
            string parentFolder = "";
            string filename = "";

            if (!string.IsNullOrEmpty(fileFolderPath))
            {
                parentFolder = Path.GetFileNameWithoutExtension(fileFolderPath.ToUpper());
            }
            if (!string.IsNullOrEmpty(filePath))
            {
                filename = Path.GetFileNameWithoutExtension(filePath.ToUpper());
            }

            if(SymbolType == "CutStationTool")
            {
                return Numbers.NumberText(GetCutEdgeLength(), imperial, true);
            }

            if (!string.IsNullOrEmpty(parentFolder) && !string.IsNullOrEmpty(filename))
            {
                // A folder starting with "TOOLS" keeps a T and up to two following characters; any
                // other folder keeps its first two characters.
                if (parentFolder.StartsWith("TOOLS") && parentFolder.Length > 5)
                {
                    parentFolder = "T" + parentFolder.Substring(5, Math.Min(2, parentFolder.Length - 5));
                }
                else
                {
                    parentFolder = parentFolder.Substring(0, 2);
                }

                // Two characters are kept when the second is not a space; otherwise a single
                // letter or digit is kept, or three characters for a name that starts with
                // something else.
                if (filename.Length > 1 && filename[1] != ' ')
                {
                    filename = filename.Substring(0, 2);
                }
                else if (char.IsLetterOrDigit(filename[0]))
                {
                    filename = filename.Substring(0, 1);
                }
                else if (filename.Length > 1)
                {
                    filename = filename.Substring(0, 3);
                }

                string val_short = Numbers.NumberText(val, imperial, true);
                return parentFolder + "-" + filename.Trim() + "-" + val_short + " " + ShapeApproachKey;
            }

            return Numbers.NumberText(val, imperial, true);
        }

        #endregion
        #region Offsets

        /// <summary>
        /// The reference marker is only given once the offsets are valid, so a reference flag left
        /// over from before two captures shows nothing.
        /// </summary>
        public string GetReferenceText()
        {
            if (IsValidOffset)
            {
                return CStools.IsTrue(Reference) ? "*R" : "";
            }

            return "";
        }

        public PointD GetRefOffsetPointD()
        {
            double refX = GetRefOffset(true, false, false);
            double refY = GetRefOffset(false, true, false);
            return new PointD(refX, refY);
        }

        /// <summary>
        /// Sums the signed insert offset and the signed fine offset; the reference offset is added
        /// unsigned unless insertOnly is set.
        /// </summary>
        public PointD GetTotalOffsetPointD(bool insertOnly)
        {
            PointD total = GetSignedOffsetPointD(GetInsertOffset(LatheAxis.X_Z_Length),
                                                 GetInsertOffset(LatheAxis.Y_Diameter));
            PointD fine = GetSignedFineOffsetPointD(GetFineOffset(true, false, false),
                                                    GetFineOffset(false, true, false));
            total.Offset(fine.X, fine.Y);

            if (!insertOnly)
            {
                total.Offset(GetRefOffset(true, false, false), GetRefOffset(false, true, false));
            }

            return total;
        }

        /// <summary>
        /// Signs the insert offset according to the axis bearings. Direction N in the regular
        /// version gives X West and Y North, so X is negated; direction W in the regular version
        /// gives X North and Y West, so both are negated. Unmatched pairs return the values
        /// unchanged.
        /// </summary>
        protected PointD GetSignedOffsetPointD(double x_Z, double y_Diam)
        {
            SurveyMaths.CompassPoint bearingX = GetAlignmentCompassBearing(LatheAxis.X_Z_Length);
            SurveyMaths.CompassPoint bearingY = GetAlignmentCompassBearing(LatheAxis.Y_Diameter);

            if (bearingY == SurveyMaths.CompassPoint.North)
            {
                if (bearingX == SurveyMaths.CompassPoint.East)
                    return new PointD(x_Z, y_Diam);
                if (bearingX == SurveyMaths.CompassPoint.West)
                    return new PointD(x_Z * -1, y_Diam);
            }
            else if (bearingX == SurveyMaths.CompassPoint.North)
            {
                if (bearingY == SurveyMaths.CompassPoint.East)
                    return new PointD(x_Z * -1, y_Diam);
                if (bearingY == SurveyMaths.CompassPoint.West)
                    return new PointD(x_Z * -1, y_Diam * -1);
            }

            return new PointD(x_Z, y_Diam);
        }

        /// <summary>
        /// Fine offsets are stored in the regular orientation, so for version L both axes are
        /// negated.
        /// </summary>
        protected PointD GetSignedFineOffsetPointD(double x_Z, double y_Diam)
        {
            if (IsRegularVersion)
            {
                return new PointD(x_Z, y_Diam);
            }

            return new PointD(x_Z * -1, y_Diam * -1);
        }

        /// <summary>
        /// Negates a wear shift on X when the X bearing is West under a North Y bearing, or when X
        /// faces North and Y faces East or West; on Y only for X North with Y West.
        /// GetJobSignedWearShift gives the same result for every bearing pair.
        /// </summary>
        public double GetToolSignedWearShift(double shift, LatheAxis axis)
        {
            SurveyMaths.CompassPoint bearingX = GetAlignmentCompassBearing(LatheAxis.X_Z_Length);
            SurveyMaths.CompassPoint bearingY = GetAlignmentCompassBearing(LatheAxis.Y_Diameter);

            if (axis == LatheAxis.X_Z_Length)
            {
                if (bearingY == SurveyMaths.CompassPoint.North)
                {
                    if (bearingX == SurveyMaths.CompassPoint.West)
                        return shift * -1;
                }
                else if (bearingX == SurveyMaths.CompassPoint.North)
                {
                    if (bearingY == SurveyMaths.CompassPoint.East ||
                        bearingY == SurveyMaths.CompassPoint.West)
                        return shift * -1;
                }
            }
            else if (axis == LatheAxis.Y_Diameter &&
                     bearingX == SurveyMaths.CompassPoint.North &&
                     bearingY == SurveyMaths.CompassPoint.West)
            {
                return shift * -1;
            }

            return shift;
        }

        public double GetJobSignedWearShift(double shift, LatheAxis axis)
        {
            SurveyMaths.CompassPoint bearingX = GetAlignmentCompassBearing(LatheAxis.X_Z_Length);
            SurveyMaths.CompassPoint bearingY = GetAlignmentCompassBearing(LatheAxis.Y_Diameter);

            if (axis == LatheAxis.X_Z_Length)
            {
                if (bearingY == SurveyMaths.CompassPoint.North)
                {
                    if (bearingX == SurveyMaths.CompassPoint.East)
                        return shift;
                    if (bearingX == SurveyMaths.CompassPoint.West)
                        return shift * -1;
                }
                else if (bearingX == SurveyMaths.CompassPoint.North)
                {
                    if (bearingY == SurveyMaths.CompassPoint.East)
                        return shift * -1;
                    if (bearingY == SurveyMaths.CompassPoint.West)
                        return shift * -1;
                }
            }
            else if (axis == LatheAxis.Y_Diameter &&
                     bearingX == SurveyMaths.CompassPoint.North &&
                     bearingY == SurveyMaths.CompassPoint.West)
            {
                return shift * -1;
            }

            return shift;
        }

        /// <summary>
        /// The accumulated fine offset must stay within ±1.0 on each axis after the change; with
        /// 0.8 already stored on X, adding 0.3 gives 1.1 and is refused.
        /// </summary>
        public bool IsFineOffsetValid(double x_Z, double y_Diam)
        {
            if (Math.Abs(GetFineOffset(true, false, false) + x_Z) > 1.0 ||
                Math.Abs(GetFineOffset(false, true, false) + y_Diam) > 1.0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A zero change on an axis leaves that axis's stored text untouched; other axes get the
        /// current value plus the change.
        /// </summary>
        public void UpdateFineOffset(double x_Z, double y_Diam)
        {
            if (!SurveyMaths.iszero(x_Z))
            {
                UpdateFineOffsetX(GetFineOffset(true, false, false) + x_Z);
            }

            if (!SurveyMaths.iszero(y_Diam))
            {
                UpdateFineOffsetY(GetFineOffset(false, true, false) + y_Diam);
            }
        }

        public void UpdateFineOffsetX(double x_Z)
        {
            OffsetFineX = Numbers.NumberText(x_Z, IsImperial);
        }

        public void UpdateFineOffsetY(double y_Diam)
        {
            OffsetFineY = Numbers.NumberText(y_Diam, IsImperial);
        }

        /// <summary>
        /// Both axes are always rewritten, adding the changes to the current reference offsets.
        /// </summary>
        public void UpdateRefOffset(double x_Z, double y_Diam)
        {
            OffsetRefX = Numbers.NumberText(GetRefOffset(true, false, false) + x_Z, IsImperial);
            OffsetRefY = Numbers.NumberText(GetRefOffset(false, true, false) + y_Diam, IsImperial);
        }

        public PointD GetInsertOffsetPointD()
        {
            return new PointD(GetInsertOffset(LatheAxis.X_Z_Length), GetInsertOffset(LatheAxis.Y_Diameter));
        }

        /// <summary>
        /// The category comes from the symbol's own file path. Threading tools never report an X
        /// insert offset; parting-off tools facing S report a negated X, and threading or
        /// parting-off tools facing S report a negated Y. A parse failure on the chosen axis falls
        /// through to 0.0.
        /// </summary>
        public double GetInsertOffset(LatheAxis axis)
        {
            EditorType type = GetToolEditorType(filePath);
            double val = 0.0;

            if (axis == LatheAxis.X_Z_Length && double.TryParse(OffsetInsertX, out val))
            {
                if (type == EditorType.ThreadingTool)
                    return 0.0;

                if (type == EditorType.CutoffTool && Direction == "S")
                    return -1 * UnitConversions.ConvertToMM(val, IsImperial);

                return UnitConversions.ConvertToMM(val, IsImperial);
            }

            if (axis == LatheAxis.Y_Diameter && double.TryParse(OffsetInsertY, out val))
            {
                if ((type == EditorType.ThreadingTool || type == EditorType.CutoffTool) && Direction == "S")
                    return -1 * UnitConversions.ConvertToMM(val, IsImperial);

                return UnitConversions.ConvertToMM(val, IsImperial);
            }

            if (axis == LatheAxis.Z_Z2_Extra && double.TryParse(OffsetInsertZ, out val))
            {
                return UnitConversions.ConvertToMM(val, IsImperial);
            }

            return 0.0;
        }

        /// <summary>
        /// Only the first true flag is used, in X, Y, Z order, so passing several flags does not
        /// combine them.
        /// </summary>
        public double GetRefOffset(bool x, bool y, bool z)
        {
            double val = 0.0;

            if (x && double.TryParse(OffsetRefX, out val))
                return UnitConversions.ConvertToMM(val, IsImperial);
            if (y && double.TryParse(OffsetRefY, out val))
                return UnitConversions.ConvertToMM(val, IsImperial);
            if (z && double.TryParse(OffsetRefZ, out val))
                return UnitConversions.ConvertToMM(val, IsImperial);

            return 0.0;
        }

        /// <summary>
        /// Axis-based form of GetFineOffset; on a failed parse TryParse leaves val at zero, so the
        /// result matches the flag-based overload.
        /// </summary>
        public double GetFineOffset(LatheAxis axis)
        {
            double val = 0.0;

            if (axis == LatheAxis.X_Z_Length && double.TryParse(OffsetFineX, out val))
                return UnitConversions.ConvertToMM(val, IsImperial);
            if (axis == LatheAxis.Y_Diameter && double.TryParse(OffsetFineY, out val))
                return UnitConversions.ConvertToMM(val, IsImperial);
            if (axis == LatheAxis.Z_Z2_Extra && double.TryParse(OffsetFineZ, out val))
                return UnitConversions.ConvertToMM(val, IsImperial);

            return val;
        }

        public double GetFineOffset(bool x, bool y, bool z)
        {
            double val = 0.0;

            if (x && double.TryParse(OffsetFineX, out val))
                return UnitConversions.ConvertToMM(val, IsImperial);
            if (y && double.TryParse(OffsetFineY, out val))
                return UnitConversions.ConvertToMM(val, IsImperial);
            if (z && double.TryParse(OffsetFineZ, out val))
                return UnitConversions.ConvertToMM(val, IsImperial);

            return 0.0;
        }

        /// <summary>
        /// Stores a reference coordinate on X or Y, or zeroes the Z reference and insert values,
        /// counting each call as a capture. Once two captures exist the reference flag is cleared,
        /// since this symbol is measured against another tool.
        /// </summary>
        public double SetOffsetForReferenceTool(LatheAxis axis, double refcoord)
        {
            if (axis == LatheAxis.X_Z_Length)
            {
                OffsetRefX = Numbers.NumberText(refcoord, IsImperial);
                OffsetCount++;
            }
            else if (axis == LatheAxis.Y_Diameter)
            {
                OffsetRefY = Numbers.NumberText(refcoord, IsImperial);
                OffsetCount++;
            }
            else if (axis == LatheAxis.Z_Z2_Extra)
            {
                OffsetRefZ = "0";
                OffsetCount++;
                OffsetInsertZ = "0";
            }

            if (IsValidOffset)
            {
                Reference = "false";
            }

            return GetInsertOffset(axis);
        }

        public void SetOffsets(double oldlength, double length)
        {
            SetCutEdgeLength(length, false);
        }

        public void SetOffset(ArrayList points)
        {
            SetOffset(points, 0.0, 0.0);
        }

        /// <summary>
        /// Two points give the insert offset as first minus second, e.g. (5,3) and (2,1) store X 3
        /// and Y 2, marking both axes captured. More than five points reset the offsets, store
        /// length and width and fix shape, nose and approach at 90; three to five points change
        /// nothing.
        /// </summary>
        public void SetOffset(ArrayList points, double length, double width)
        {
            if (points.Count == 2)
            {
                PointD first = (PointD) points[0];
                PointD second = (PointD) points[1];

                OffsetInsertX = Numbers.NumberText(first.X - second.X, IsImperial);
                OffsetInsertY = Numbers.NumberText(first.Y - second.Y, IsImperial);
                OffsetInsertZ = "0";
                OffsetCount = 2;
                return;
            }

            if (points.Count > 5)
            {
                SetCutEdgeLength(length, false);
                SetCutEdgeWidth(width);
                IsTrackerUsed = true;
                ShapeAngle = "90";
                NoseAngle = "90";
                ApproachAngle = "90";
                OffsetInsertX = "0";
                OffsetInsertY = "0";
                OffsetInsertZ = "0";
                OffsetCount = 2;
            }
        }

        /// <summary>
        /// Zeroes the reference and insert values for the axis, counts the capture, then measures
        /// the insert extent: the radius for a circular insert, or the vector path's extent along
        /// the axis bearing. The absolute extent is stored, and the signed insert offset is
        /// returned.
        /// </summary>
        public double SetOffsetForInsert(LatheAxis axis, bool refTool)
        {
            double extent = 0.0;

            if (axis == LatheAxis.X_Z_Length)
            {
                OffsetRefX = "0";
                OffsetInsertX = "0";
                OffsetCount++;

                if (IsCircular)
                {
                    extent = GetRadius();
                }
                else if (_vectorPath != null)
                {
                    extent = _vectorPath.GetExtentsMinMax(GetAlignmentCompassBearing(axis));
                }

                OffsetInsertX = Numbers.NumberText(Math.Abs(extent), IsImperial);
            }
            else if (axis == LatheAxis.Y_Diameter)
            {
                OffsetRefY = "0";
                OffsetCount++;
                OffsetInsertY = "0";

                if (IsCircular)
                {
                    extent = GetRadius();
                }
                else if (_vectorPath != null)
                {
                    extent = _vectorPath.GetExtentsMinMax(GetAlignmentCompassBearing(axis));
                }

                OffsetInsertY = Numbers.NumberText(Math.Abs(extent), IsImperial);
            }
            else if (axis == LatheAxis.Z_Z2_Extra)
            {
                OffsetRefZ = "0";
                OffsetCount++;
                OffsetInsertZ = "0";
            }

            // After the second capture the reference flag follows refTool and the fine offsets
            // restart at zero, so earlier wear corrections do not carry over.
            if (IsValidOffset)
            {
                Reference = refTool ? "true" : "false";
                OffsetFineX = "0";
                OffsetFineY = "0";
                OffsetFineZ = "0";
            }

            return GetInsertOffset(axis);
        }

        /// <summary>
        /// Maps the lathe axis to a compass bearing under the current direction and version.
        /// Direction N gives X West (East for version L), E or W give X North, and S gives X East
        /// (West for version L); on Y, N and S give North. Unknown directions leave the West
        /// default, and the Z axis throws.
        /// </summary>
        private SurveyMaths.CompassPoint GetAlignmentCompassBearing(LatheAxis axis)
        {
            SurveyMaths.CompassPoint bearing = SurveyMaths.CompassPoint.West;

            if (axis == LatheAxis.X_Z_Length)
            {
                switch (Direction)
                {
                    case "N":
                        bearing = IsRegularVersion ? SurveyMaths.CompassPoint.West : SurveyMaths.CompassPoint.East;
                        break;
                    case "E":
                    case "W":
                        bearing = SurveyMaths.CompassPoint.North;
                        break;
                    case "S":
                        bearing = IsRegularVersion ? SurveyMaths.CompassPoint.East : SurveyMaths.CompassPoint.West;
                        break;
                }
            }
            else if (axis == LatheAxis.Y_Diameter)
            {
                switch (Direction)
                {
                    case "N":
                    case "S":
                        bearing = SurveyMaths.CompassPoint.North;
                        break;
                    case "W":
                        bearing = IsRegularVersion ? SurveyMaths.CompassPoint.West : SurveyMaths.CompassPoint.East;
                        break;
                    case "E":
                        bearing = IsRegularVersion ? SurveyMaths.CompassPoint.East : SurveyMaths.CompassPoint.West;
                        break;
                }
            }
            else if (axis == LatheAxis.Z_Z2_Extra)
            {
                throw new Exception("GetAlignmentCompassBearing(Symbols.LatheAxis axis) - Axis not supported");
            }

            return bearing;
        }

        public string GetFineOffsetText(LatheAxis axis, bool imperial)
        {
            return Numbers.NumberText(GetFineOffset(axis), imperial);
        }

        /// <summary>
        /// Returns nothing until offsets are valid. With a non-zero reference offset it formats the
        /// two requested axes, plus the reference text when given, e.g. "(1.5, 2, *R)". When all
        /// reference offsets are zero, only the reference text is returned.
        /// </summary>
        public string GetOffsetText(bool x, bool y, bool z, string reftext, bool imperial)
        {
            if (!IsValidOffset)
            {
                return "";
            }

            double offX = GetRefOffset(true, false, false);
            double offY = GetRefOffset(false, true, false);
            double offZ = GetRefOffset(false, false, true);

            string textX = Numbers.NumberText(offX, imperial);
            string textY = Numbers.NumberText(offY, imperial);
            string textZ = Numbers.NumberText(offZ, imperial);

            string formatPair = "({0}, {1})";
            string formatRef = "({0}, {1}, {2})";

            // Without reference text a pair is formatted; if neither x nor z is combined with its
            // partner the Y and Z values are used.
            if (!SurveyMaths.iszero(offX) || !SurveyMaths.iszero(offY) || !SurveyMaths.iszero(offZ))
            {
                if (string.IsNullOrEmpty(reftext))
                {
                    if (x && y)
                        return string.Format(formatPair, textX, textY);
                    if (x && z)
                        return string.Format(formatPair, textX, textZ);
                    return string.Format(formatPair, textY, textZ);
                }

                if (x && y)
                    return string.Format(formatRef, textX, textY, reftext);
                if (x && z)
                    return string.Format(formatRef, textX, textZ, reftext);
                return string.Format(formatRef, textY, textZ, reftext);
            }

            return reftext;
        }

        /// <summary>
        /// Cut-station symbols have no holder graphic; other symbols use the backing id with a -L
        /// or -R suffix, and version N keeps the plain id.
        /// </summary>
        public string GetToolHolderGraphicID()
        {
            if (SymbolType == "CutStationTool")
            {
                return "";
            }

            string id = "SetupTools.ToolBacking-N";

            if (Version == "L")
                return id + "-L";
            if (Version == "R")
                return id + "-R";

            return id;
        }

        /// <summary>
        /// Moves the preview point left according to the holder width. For a 100-wide holder the
        /// quarter is 25, so version L moves 25, R moves 75 and N moves 50; other versions do not
        /// move it.
        /// </summary>
        public void GetPreviewCombinedOffset(ref PointI offsetFromCentre, SizeI holderSizeI)
        {
            SizeI holder = new SizeI(holderSizeI.Width, holderSizeI.Height);
            int quarter = holder.Width / 4;

            if (Version == "L")
            {
                offsetFromCentre.X -= quarter;
            }
            else if (Version == "R")
            {
                offsetFromCentre.X -= holder.Width - quarter;
            }
            else if (Version == "N")
            {
                offsetFromCentre.X -= holder.Width / 2;
            }
        }

        /// <summary>
        /// Raises the point by 15 and moves it right. For a 100-wide holder version L moves 75, R
        /// moves 25 and N moves 50.
        /// </summary>
        public void GetPreviewInsertOffset(ref PointI offsetFromCentre, SizeI holderSizeI)
        {
            SizeI holder = new SizeI(holderSizeI.Width, holderSizeI.Height);
            int raise = 15;
            int quarter = holder.Width / 4;

            offsetFromCentre.Y -= raise;

            if (Version == "L")
            {
                offsetFromCentre.X += holder.Width - quarter;
            }
            else if (Version == "R")
            {
                offsetFromCentre.X += quarter;
            }
            else if (Version == "N")
            {
                offsetFromCentre.X += holder.Width / 2;
            }
        }

        /// <summary>
        /// The rectangle starts at the insertion point and takes the holder size at a scale of 1.0.
        /// </summary>
        public Base.Drawing.Rectangle GetPreviewBackingRectangle(PointI insPoint, SizeI toolHolderSizeI, SizeI graphic)
        {
            double scale = 1.0;
            return new Base.Drawing.Rectangle(insPoint.X, insPoint.Y,
                                              (int)(toolHolderSizeI.Width * scale),
                                              (int)(toolHolderSizeI.Height * scale));
        }

        /// <summary>
        /// Starts at the graphic centre and uses only the vertical part of the insert offset. For a
        /// 200 × 100 graphic the start is (100, 50) and a fifth is (40, 20); the raise gives Y 35,
        /// then with backing version L moves X to 60 and N moves X to 80 and Y to 37.
        /// </summary>
        public PointI GetPreviewToolShadowInsertPoint(SizeI toolShadow, SizeI graphic, bool drawBacking)
        {
            PointI insert = new PointI(graphic.Width / 2, graphic.Height / 2);
            PointI fifth = new PointI(graphic.Width / 5, graphic.Height / 5);
            PointI offset = new PointI();

            GetPreviewInsertOffset(ref offset, toolShadow);
            insert.Y += offset.Y;

            if (drawBacking)
            {
                if (Version == "L")
                {
                    insert.X -= fifth.X;
                }
                else if (Version == "N")
                {
                    insert.X -= fifth.X / 2;
                    insert.Y += 2;
                }
            }
            else if (Version == "N")
            {
                insert.Y += 2;
            }

            return insert;
        }

        /// <summary>
        /// Scales the shadow by graphicWidth over 100, so 150 turns 40 × 20 into 60 × 30; width 100
        /// returns it unchanged.
        /// </summary>
        public SizeI GetPreviewToolShadowSize(SizeI toolShadow, int graphicWidth)
        {
            SizeI size = new SizeI(toolShadow.Width, toolShadow.Height);

            if (graphicWidth == 100)
            {
                return size;
            }

            double scale = graphicWidth / 100.0;
            size.Width = (int)(toolShadow.Width * scale);
            size.Height = (int)(toolShadow.Height * scale);
            return size;
        }

        /// <summary>
        /// Circular inserts, and symbols without a vector path, use the origin as centroid.
        /// </summary>
        public override PointD GetCentroid()
        {
            if (IsCircular || _vectorPath == null)
            {
                return new PointD(0, 0);
            }

            return _vectorPath.Centroid;
        }

        /// <summary>
        /// A circular insert becomes one circle edge of the computed radius. Otherwise each pair of
        /// consecutive path vertices becomes a line or arc edge, after the path is rotated by
        /// GetRotation; when the direction is not N each edge is also turned by RotationTotal
        /// through a matrix, which is disposed at the end.
        /// </summary>
        public ArrayList GetToolEdgesArray()
        {
            ArrayList edges = new ArrayList();

            if (IsCircular)
            {
                SymbolEdge circle = new SymbolEdge();
                circle.AddCircle(GetRadius());
                edges.Add(circle);
            }
            else
            {
                if (_vectorPath == null)
                {
                    return edges;
                }

                Base.MatrixManager matrix = null;
                if (IsRotated)
                {
                    matrix = Base.Platform.GetMatrixManager(0.0, 0.0, RotationTotal, true);
                }

                // The outline rotation from GetRotation is applied to _vectorPath before the
                // vertices are read, so the edges follow the approach and version.
                _vectorPath.RotatePath(GetRotation(), new PointD());

                int count = _vectorPath.Count;
                // Starting at one pairs each vertex with the one before it, giving vertex count
                // minus one edges; the current node after reading the end vertex decides whether
                // the edge is an arc.
                for (int i = 1; i < count; i++)
                {
                    SymbolEdge edge = new SymbolEdge();
                    PointD start = _vectorPath.GetVertex(i - 1);
                    PointD end = _vectorPath.GetVertex(i, true);

                    if (_vectorPath.CurrentNode.IsArc)
                    {
                        edge.AddArc(start, end, _vectorPath.CurrentNode.CenterPointD, _vectorPath.CurrentNode.IsCW);
                    }
                    else
                    {
                        edge.AddLine(start, end);
                    }

                    if (IsRotated)
                    {
                        edge.Transform(matrix);
                    }

                    edges.Add(edge);
                }

                if (matrix != null)
                {
                    matrix.Dispose();
                }
            }

            return edges;
        }

        /// <summary>
        /// Round inserts use the base default geometry and other shapes the empty geometry; only
        /// the L shape builds a rectangle here.
        /// </summary>
        public ArrayList GetDefaultCutStationGeometry()
        {
            ArrayList geometry = null;

            if (ShapeKey == "R")
            {
                geometry = SymbolBase.GetDefaultGeometry(true, false, ShapeKey);
            }
            else if (ShapeKey == "L")
            {
                // Width and length are scaled by 1/1000 and centred on the origin. A width of 4
                // and length of 10 give corners (-0.002, -0.005), (-0.002, 0.005), (0.002, 0.005)
                // and (0.002, -0.005); each line is one side, the last closing back to the first,
                // followed by the "arcs", "text" and "end" markers.
                geometry = SymbolBase.GetGeometryHead();

                PointD[] corners = new PointD[] { new PointD(), new PointD(), new PointD(), new PointD() };
                double width = GetCutEdgeWidth() / 1000.0;
                double length = GetCutEdgeLength() / 1000.0;

                corners[0].Offset(width / 2.0 * -1, length / 2.0 * -1);
                corners[1].Offset(width / 2.0 * -1, length / 2.0);
                corners[2].Offset(width / 2.0, corners[1].Y);
                corners[3].Offset(corners[2].X, corners[0].Y);

                string format = "{0:0.0000000},  {1:0.0000000}, {2:0.0000000}, {3:0.0000000}";
                geometry.Add(string.Format(format, corners[0].X, corners[0].Y, corners[1].X, corners[1].Y));
                geometry.Add(string.Format(format, corners[1].X, corners[1].Y, corners[2].X, corners[2].Y));
                geometry.Add(string.Format(format, corners[2].X, corners[2].Y, corners[3].X, corners[3].Y));
                geometry.Add(string.Format(format, corners[3].X, corners[3].Y, corners[0].X, corners[0].Y));
                geometry.Add("arcs");
                geometry.Add("text");
                geometry.Add("end");
            }
            else
            {
                geometry = SymbolBase.GetEmptyGeometry();
            }

            return geometry;
        }

        /// <summary>
        /// Gathers digits, dots and commas from the file name and stops at the first letter or
        /// punctuation after a number has started; spaces are skipped, so "F 95.5 deg" gives 95.5.
        /// The parsed value must be within 0.005 of the angle.
        /// </summary>
        public static bool IsFileEqualToAngle(double angle, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;
            
            StringBuilder builder = new StringBuilder();            

            foreach (char c in fileName)
            {
                if (char.IsDigit(c))
                {
                    builder.Append(c);
                }
                else if(c == '.' || c == ',')
                {
                    builder.Append(c);
                }
                else if(builder.Length > 0)
                {
                    if (char.IsLetter(c) || char.IsPunctuation(c))
                        break;
                }
            }

            double val = 0.0;

            if (double.TryParse(builder.ToString(), out val))
            {
                return SurveyMaths.isequal(angle, val, 0.005);
            }

            return false;
        }

        /// <summary>
        /// Gathers the number the same way as IsFileEqualToAngle. A name containing lower-case "mm"
        /// is compared in millimetres; otherwise the length is converted to inches first, so 12.7
        /// mm matches "0.5in".
        /// </summary>
        public static bool IsFileEqualToLength(double lengthMM, string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                return false;

            bool metric = fileName.Contains("mm");

            StringBuilder builder = new StringBuilder();

            foreach (char c in fileName)
            {
                if (char.IsDigit(c))
                {
                    builder.Append(c);
                }
                else if (c == '.' || c == ',')
                {
                    builder.Append(c);
                }
                else if (builder.Length > 0)
                {
                    if (char.IsLetter(c) || char.IsPunctuation(c))
                        break;
                }
            }

            double val = 0.0;

            if (double.TryParse(builder.ToString(), out val))
            {
                if (metric)
                {
                    return SurveyMaths.isequal(lengthMM, val, 0.005);
                }
                else
                {
                    double inch = UnitConversions.ConvertFromTo(lengthMM, UnitConversions.unit.mm, UnitConversions.unit.inch);
                    return SurveyMaths.isequal(inch, val, 0.005);
                }
            }

            return false;
        }

        /// <summary>
        /// Any deserialisation failure, including malformed XML, returns a new default symbol
        /// rather than throwing.
        /// </summary>
        public static SymbolLathe GetSymbol(string source)
        {
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(SymbolLathe));
                StringReader textReader = new StringReader(source);
                SymbolLathe o = (SymbolLathe)ser.Deserialize(textReader);
                textReader.Close();
                textReader.Dispose();
                
                return o;
            }
            catch
            {
                return new SymbolLathe();
            }
        }

        /// <summary>
        /// Serialises the public fields with the shared writer settings and passes the result
        /// through CStools.CleanXMLFragment; GetSymbol reads this string back.
        /// </summary>
        public override string GetXMLString()
        {
            var writer = new StringWriter();
            XmlSerializer ser = new XmlSerializer(typeof(SymbolLathe));
            XmlWriter XMLwriter = XmlWriter.Create(writer, SymbolBase.GetXmlWriterSettings());
            ser.Serialize(XMLwriter, this);
            string ret = CStools.CleanXMLFragment(writer.ToString());
            writer.Close();
            return ret;
        }

        public void Dump()
        {
        }

        #endregion

        /// <summary>
        /// AnyTool is the fallback from GetToolEditorType when no category folder matches the path.
        /// </summary>
        public enum EditorType 
        {  
            TurningTool, 
            BoringTool, 
            CutoffTool, 
            ThreadingTool, 
            CustomTool, 
            AnyTool
        }


        #endregion
    }
}
