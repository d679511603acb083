/*
 * Builds and edits a text entity. CreateMCtext picks the undo/redo tracked subclass or a plain
 * MCtext and sets only the ID, position and height, so every other field keeps its default. The
 * text type flags share the one ushort texttype: HasFlag and SetFlag mask single bits in it, and
 * Lock, Rotateable, MultiTouch and ResetAttributes go through SetFlag. Offset, Transform and
 * Mirror move only the insertion point (e, n), and only Transform also changes rot.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Base;
using JaltaRa;

namespace File_MCD
{
    /// <summary>
    /// The main program's part of MCtext: entity ID, undo/redo creation, the text type flags
    /// (MC_Constants.TextImageAttributeEnum) and moving the text.
    /// </summary>
    public partial class MCtext
    {
        private long _ID;
        public virtual long ID
        {
            get => _ID;
            set => _ID = value;
        }

        // Run-time state, not stored in the file: a deleted text is skipped when saving.
        public bool deleted;
        public bool InvertTextColour;

        public static MCtext CreateMCtext(bool isUndoRedo, long id, double e, double n, double ht)
        {
            MCtext text = isUndoRedo ? new McdUndoRedoText() : new MCtext();
            text.ID = id;
            text.e = e;
            text.n = n;
            text.ht = ht;
            return text;
        }

        public int Load(BinaryReader rdr, long id)
        {
            // ID is set first, then the Load(BinaryReader) overload reads the record and its
            // return value is passed back unchanged.
            ID = id;
            return Load(rdr);
        }

        private bool HasFlag(MC_Constants.TextImageAttributeEnum flag)
        {
            // Every bit of flag must be set, so a flag with several bits needs them all: texttype
            // 0x5 and flag 0x4 give true, flag 0x6 gives false.
            return (texttype & (ushort)flag) == (ushort)flag;
        }

        private void SetFlag(MC_Constants.TextImageAttributeEnum flag, bool on)
        {
            if (on)
            {
                // The bitwise operators yield int, so the result is cast back to ushort before it
                // is stored.
                texttype = (ushort)(texttype | (ushort)flag);
            }
            else
            {
                // The complement clears just the flag's bits, and the cast drops the high bits:
                // texttype 0x7 with flag 0x2 becomes 0x5.
                texttype = (ushort)(texttype & ~(ushort)flag);
            }
        }

        public bool IsLinkedParent
        {
            get { return HasFlag(MC_Constants.TextImageAttributeEnum.LinkedParent); }
        }

        public bool IsLinkedChild
        {
            get { return HasFlag(MC_Constants.TextImageAttributeEnum.LinkedChild); }
        }

        public void Lock(bool on)
        {
            SetFlag(MC_Constants.TextImageAttributeEnum.Locked, on);
        }

        public void Rotateable(bool on)
        {
            SetFlag(MC_Constants.TextImageAttributeEnum.Rotateable, on);
        }

        public void MultiTouch(bool on)
        {
            SetFlag(MC_Constants.TextImageAttributeEnum.MultiTouch, on);
        }

        /// <summary>
        /// The image file named by an image text, without folder and extension.
        /// </summary>
        public string GetCleanImageFileNameNoExtension()
        {
            string fileName = MCDtools.GetImageFileName(str);
            // A null or empty name gives "" rather than passing null to Path.
            if (string.IsNullOrEmpty(fileName))
            {
                return "";
            }
            // Trimmed first, so spaces around the name don't stay in the result.
            return Path.GetFileNameWithoutExtension(fileName.Trim());
        }

        /// <summary>
        /// True when this text has the given position, string, height, rotation and font.
        /// </summary>
        public bool IsSameText(PointW pos, string text, double height, double rotation, string fontName)
        {
            // The strings must match exactly, case included, and two nulls count as equal; height
            // and rotation use SurveyMaths.isequal rather than ==.
            return pos.IsEqual(e, n) &&
                string.Equals(str, text) &&
                string.Equals(font, fontName) &&
                SurveyMaths.isequal(ht, height) &&
                SurveyMaths.isequal(rot, rotation);
        }

        public void Offset(double deltae, double deltan)
        {
            e += deltae;
            n += deltan;
        }

        public void Transform(MatrixManager matrix)
        {
            double east = e;
            double north = n;
            // Works on copies of e and n, then writes the moved position back.
            matrix.TransformPointsAndShift(ref east, ref north);
            e = east;
            n = north;
            rot = SurveyMaths.degrees(rot + matrix.rotation);
        }

        /// <summary>
        /// Mirrors the insertion point; the text itself is not flipped.
        /// </summary>
        public void Mirror(PointD from, PointD to)
        {
            PointD pos = new PointD(e, n);
            // rot is left as it is, so mirrored text keeps its rotation.
            pos.Mirror(from, to);
            e = pos.X;
            n = pos.Y;
        }

        /// <summary>
        /// Applies the text properties stored with a LandXML field note (the keys written by
        /// DrawText.GetProperties and read by JaltaRa.FieldNote).
        /// </summary>
        public void ResetAttributes(Dictionary<string, string> attrs)
        {
            // Only keys that are present change a property; the others keep their current values.
            if (attrs.ContainsKey("font"))
            {
                font = attrs["font"];
            }
            if (attrs.ContainsKey("bold"))
            {
                // Only "1" turns a style on; any other value, such as "true", turns it off.
                bold = attrs["bold"] == "1";
            }
            if (attrs.ContainsKey("italic"))
            {
                italic = attrs["italic"] == "1";
            }
            if (attrs.ContainsKey("underline"))
            {
                underline = attrs["underline"] == "1";
            }
            if (attrs.ContainsKey("strikethrough"))
            {
                strikethrough = attrs["strikethrough"] == "1";
            }
            if (attrs.ContainsKey("visible"))
            {
                // Hidden is the inverse of "visible": any value but "1" hides the text.
                SetFlag(MC_Constants.TextImageAttributeEnum.Hidden, attrs["visible"] != "1");
            }
            double value = 0;
            // double.TryParse uses the current culture here, and a value that fails to parse
            // leaves ht or rot unchanged.
            if (attrs.ContainsKey("height") && double.TryParse(attrs["height"], out value))
            {
                ht = value;
            }
            if (attrs.ContainsKey("rotation") && double.TryParse(attrs["rotation"], out value))
            {
                rot = value;
            }
            if (attrs.ContainsKey("justify"))
            {
                justify = attrs["justify"];
            }
        }
    }
}
