/*
 * Defines cut station tool symbols on top of SymbolLathe and maps between standard tool names,
 * their symbol file names and numbered menu keys. Standard tools come from the names of two enums:
 * CutStationStandardTools gives file names and tool types, and CutStationStandardToolsSelectMenu
 * gives menu positions. The last letter of a tool's name is its direction. The rotation helper
 * steps that letter through the letters a tool allows, and the button key adds ten or twenty for
 * rotated forms. Most constructors pass straight to the base class.
 */
using System;
using System.Xml.Serialization;
using JaltaRa;
using Base;
using Base.Drawing;

namespace CommonSettings
{
    [Serializable]
    public class SymbolCutStation : SymbolLathe
    {
        public SymbolCutStation()
            : base()
        {
        }

        public SymbolCutStation(bool metric)
            : base(metric)
        {
            return;
        }

        /// <summary>
        /// Builds a new tool of the given type with string-valued defaults. A reference tool gets
        /// two offsets and any other tool none.
        /// </summary>
        public SymbolCutStation(Symbols.CutStationToolType type, string name, bool isRef)
            : base()
        {
            ShapeName = name;
            Version = "N";
            ShapeAngle = "0";
            ApproachAngle = "0";
            SymbolType = "CutStationTool";
            Reference = isRef ? "true" : "false";
            OffsetCount = isRef ? 2 : 0;
            Direction = "N";

            switch(type)
            {
                case Symbols.CutStationToolType.Point:
                    CutEdgeLength = "0.5";
                    ShapeKey = "R";
                    break;
                case Symbols.CutStationToolType.Saw:
                    CutEdgeWidth = "3";
                    CutEdgeLength = "100";
                    ShapeKey = "L";
                    RotationAllowed = "NES";
                    // A saw takes its direction from the last letter of its name, so "SawE" gives
                    // "E". The name must be non-empty, or Substring throws.
                    Direction = name.Substring(name.Length - 1);
                    break;
                case Symbols.CutStationToolType.Drill:
                    CutEdgeLength = "10";
                    ShapeKey = "R";
                    break;
            }
        }

        public SymbolCutStation(string machineType) : base(machineType)
        {
            return;
        }

        public SymbolCutStation(SymbolLathe data)
            : base(data)
        {
            return;
        }

        public SymbolCutStation(SymbolBase data)
            : base(data)
        {
            return;
        }

        public override void CopyTo(SymbolBase data)
        {
            base.CopyTo(data);
            return;
        }

        public static string[] GetStandardToolNames()
        {
            return Enum.GetNames(typeof(Symbols.CutStationStandardTools));
        }

        /// <summary>
        /// Only tool id 0 counts as the reference tool.
        /// </summary>
        public static bool IsReferenceTool(int toolId)
        {
            if(toolId == 0)
            {
                return true;
            }
            return false;
        }

        public static string GetStandardToolFileName(Symbols.CutStationStandardTools tool)
        {
            // Indexes the name array by the enum's integer value. GetNames sorts by value, so this
            // matches only while the enum values run 0, 1, 2 in declaration order.
            return Enum.GetNames(typeof(Symbols.CutStationStandardTools))[(int)tool] + ".sym";
        }

        /// <summary>
        /// The file argument is a name without extension whose last letter is the rotation. For
        /// rotatable tools the lookup uses the north form and adds 10 for south or 20 for east.
        /// Example: "SawE" with offset 100, where "SawN" is at index 3 of the menu enum, gives
        /// "123". A name absent from the enum gets an index equal to the name count.
        /// </summary>
        public static string GetStandardToolButtonKey(string file, string rotationAllowed, int offset)
        {
            string rotation = file.Substring(file.Length - 1);
            string fileRoot = file.Substring(0, file.Length - 1);
            int add = 0;
            // if we are rotated before we check the buttons we switch back to north
            if(!String.IsNullOrEmpty(rotationAllowed))
            {
                file = fileRoot + "N";
                if(rotation == "E")
                {
                    add = 20;
                }
                else if(rotation == "S")
                {
                    add = 10;
                }
            }
            int indx = 0;
            string[] names = Enum.GetNames(typeof(Symbols.CutStationStandardToolsSelectMenu));
            foreach(string name in names)
            {
                if(name == file)
                {
                    break;
                }
                indx++;
            }
            return (offset + add + indx).ToString();
        }

        /// <summary>
        /// Steps to the next letter in rotationsAllowed and wraps around. With "NES", "SawN" gives
        /// "SawE.sym" and "SawS" gives "SawN.sym". A letter not in the list returns file unchanged
        /// and without ".sym".
        /// </summary>
        public static string GetRotatedStandardToolFileName(string file, string rotationsAllowed)
        {
            string rotation = file.Substring(file.Length - 1);
            string fileRoot = file.Substring(0, file.Length - 1);
            int indx = rotationsAllowed.IndexOf(rotation);
            if(indx < 0) //rotation allowed letter not found in this tool
            {
                return file;
            }
            if(indx == rotationsAllowed.Length - 1) //we are on the last rotation option start again
            {
                return fileRoot + rotationsAllowed[0] + ".sym";
            }
            return fileRoot + rotationsAllowed[indx + 1] + ".sym";
        }

        public static string GetStandardToolFileName(string key, int offset)
        {
            string[] names = Enum.GetNames(typeof(Symbols.CutStationStandardToolsSelectMenu));
            int indx = 0;
            // key is returned as .179 or Menu.179, the last three characters hold the number
            if(int.TryParse(key.Substring(key.Length - 3), out indx))
            {
                // Example: key "Menu.179" with offset 100 gives index 79. When the last three
                // characters do not parse, TryParse leaves indx at 0, no offset is taken, and the
                // first menu name is returned.
                indx -= offset;
            }
            // An index at or past the name count returns an empty string. A number below offset
            // would give a negative index, so the key's number must be at least offset and the key
            // at least three characters long.
            if(indx >= names.Length)
            {
                return "";
            }
            return names[indx] + ".sym";
        }

        public static int GetStandardToolsSelectionCount()
        {
            return Enum.GetNames(typeof(Symbols.CutStationStandardToolsSelectMenu)).Length;
        }

        /// <summary>
        /// Classifies each standard tool by its name: names starting with "Saw" are saws, names
        /// containing "Point" are points, and all others are drills. The array runs parallel to
        /// GetStandardToolNames, so entry i types the i-th name.
        /// </summary>
        public static Symbols.CutStationToolType[] GetStandardToolTypes()
        {
            string[] names = Enum.GetNames(typeof(Symbols.CutStationStandardTools));
            Symbols.CutStationToolType[] types = new Symbols.CutStationToolType[names.Length];
            int i = 0;
            foreach(string name in names)
            {
                if(name.StartsWith("Saw"))
                {
                    types[i] = Symbols.CutStationToolType.Saw;
                }
                else if(name.Contains("Point"))
                {
                    types[i] = Symbols.CutStationToolType.Point;
                }
                else
                {
                    types[i] = Symbols.CutStationToolType.Drill;
                }
                i++;
            }
            return types;
        }
    }
}
