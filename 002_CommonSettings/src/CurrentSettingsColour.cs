/*
 * Holds the colour indices used for brushes, grids, surface contours, triangles, grips and
 * trackers, and keeps them in step with a configuration group and with the platform's colour and
 * brush managers. Load reads each value from the group, then SetDefaultsColours packs all 22
 * values into an array, lets the colour manager adjust it, unpacks it back into the fields and
 * pushes the result into both managers. Final writes the same keys back and saves the group.
 * GetColorKeys and SetColorKeys share one fixed slot order, and every path that changes colours
 * ends in SetColoursAndBrushes.
 */
using System;

namespace CommonSettings
{
    [Serializable()]
    public class CurrentSettingsColour : CurrentSettingsBase
    {

        /// <summary>
        /// The managers come from Base.Platform in Initial, which Load and Copy call first, so they
        /// are set again on each load rather than kept from the object's state.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        Base.ColorManager Colors;
        [System.Xml.Serialization.XmlIgnore]
        Base.BrushManager Brushs;

        /// <summary>
        /// Names the configuration group that Load reads from and Final writes to.
        /// </summary>
        public string GroupName = "Settings\\Colours";

        /// <summary>
        /// Each colour field starts at -1 and keeps that value unless the configuration or the
        /// default pass changes it.
        /// </summary>
        public int BrushColour = -1;
        public int MajorGridColour = -1;
        public int MinorGridColour = -1;

        public int MajorContourColour = -1;
        public int MinorContourColour = -1;
        public int TriangleColour = -1;
        public int MajorContourColourDesign = -1;
        public int MinorContourColourDesign = -1;
        public int TriangleColourDesign = -1;

        public int GripNormalColour = -1;
        public int GripSelectedColour = -1;
        public int GripNewPointColour = -1;
        public int GripPointSnapColour = -1;
        public int GripGridSnapColour = -1;
        public int GripMidpointSnapColour = -1;
        public int GripLineArcSnapColour = -1;
        public int GripOrthoSnapColour = -1;
        public int GripAlignedSnapColour = -1;
        public int GripTangentSnapColour = -1;
        public int GripPerpendicularSnapColour = -1;

        public int TrackerColour = -1;
        public int TrackerColour2 = -1;

        /// <summary>
        /// Both constructors read the stored colours at once, so a new instance already reflects
        /// the saved group.
        /// </summary>
        public CurrentSettingsColour()
        {
            parent = null;
            Load();
        }

        public CurrentSettingsColour(CurrentSettings data)
        {
            parent = data;
            Load();
        }
        void Initial()
        {
            Colors = Base.Platform.GetColorManager();
            Brushs = Base.Platform.GetBrushManager();
        }
        /// <summary>
        /// Order matters: the managers must exist before SetDefaultsColours uses Colors, and the
        /// stored values must be read before defaults are applied to them.
        /// </summary>
        public override void Load()
        {
            Initial();
            Load(Base.Platform.GetConfigurationManager(GroupName));
            SetDefaultsColours();
        }

        /// <summary>
        /// Each key string must match the one used in Final, or a saved value will not be read
        /// back. Some keys differ from the field names, such as "Grip Midpoint Colour" and "Grip
        /// Perp Snap Colour".
        /// </summary>
        void Load(Base.ConfigurationManager rm)
        {

            rm.Get("Brush Colour", ref BrushColour);

            rm.Get("Major Grid Colour", ref MajorGridColour);
            rm.Get("Minor Grid Colour", ref MinorGridColour);

            rm.Get("Major Contour Colour", ref MajorContourColour);
            rm.Get("Minor Contour Colour", ref MinorContourColour);
            rm.Get("Triangle Colour", ref TriangleColour);
            rm.Get("Major Contour Colour Design", ref MajorContourColourDesign);
            rm.Get("Minor Contour Colour Design", ref MinorContourColourDesign);
            rm.Get("Triangle Colour Design", ref TriangleColourDesign);

            rm.Get("Grip Normal Colour", ref GripNormalColour);
            rm.Get("Grip Selected Colour", ref GripSelectedColour);            
            rm.Get("Grip PointSnap Colour", ref GripPointSnapColour);
            rm.Get("Grip NewPoint Colour", ref GripNewPointColour);
            rm.Get("Grip GridSnap Colour", ref GripGridSnapColour);
            rm.Get("Grip Midpoint Colour", ref GripMidpointSnapColour);
            rm.Get("Grip LineArcSnap Colour", ref GripLineArcSnapColour);
            rm.Get("Grip OrthoSnap Colour", ref GripOrthoSnapColour);
            rm.Get("Grip AlignedSnap Colour", ref GripAlignedSnapColour);
            rm.Get("Grip Tangent Colour", ref GripTangentSnapColour);
            rm.Get("Grip Perp Snap Colour", ref GripPerpendicularSnapColour);


            rm.Get("Tracker Colour", ref TrackerColour);
            rm.Get("Tracker Colour2", ref TrackerColour2);


        }

        /// <summary>
        /// Reads colours from another configuration manager, applies defaults, and then saves them
        /// under this object's own group through Final.
        /// </summary>
        public void Copy(Base.ConfigurationManager datain)
        {
            Initial();
            Load(datain);
            SetDefaultsColours();
            Final();
        }

        /// <summary>
        /// Writes every field under its key and then saves the group, so changes made with
        /// SetColorKeys last only after this call.
        /// </summary>
        public override void Final()
        {
            Base.ConfigurationManager rm = Base.Platform.GetConfigurationManager(GroupName);
            rm.Set("Brush Colour", BrushColour);

            rm.Set("Major Grid Colour", MajorGridColour);
            rm.Set("Minor Grid Colour", MinorGridColour);

            rm.Set("Major Contour Colour", MajorContourColour);
            rm.Set("Minor Contour Colour", MinorContourColour);
            rm.Set("Triangle Colour", TriangleColour);
            rm.Set("Major Contour Colour Design", MajorContourColourDesign);
            rm.Set("Minor Contour Colour Design", MinorContourColourDesign);
            rm.Set("Triangle Colour Design", TriangleColourDesign);

            rm.Set("Grip Normal Colour", GripNormalColour);
            rm.Set("Grip Selected Colour", GripSelectedColour);            
            rm.Set("Grip PointSnap Colour", GripPointSnapColour);
            rm.Set("Grip NewPoint Colour", GripNewPointColour);
            rm.Set("Grip GridSnap Colour", GripGridSnapColour);
            rm.Set("Grip Midpoint Colour", GripMidpointSnapColour);
            rm.Set("Grip LineArcSnap Colour", GripLineArcSnapColour);
            rm.Set("Grip OrthoSnap Colour", GripOrthoSnapColour);
            rm.Set("Grip AlignedSnap Colour", GripAlignedSnapColour);
            rm.Set("Grip Tangent Colour", GripTangentSnapColour);
            rm.Set("Grip Perp Snap Colour", GripPerpendicularSnapColour);

            rm.Set("Tracker Colour", TrackerColour);
            rm.Set("Tracker Colour2", TrackerColour2);

            rm.SaveGroup();
        }

        /// <summary>
        /// Round trip through the array: the fields are packed, the array is passed by ref so the
        /// colour manager can adjust or replace it, and the result is unpacked and loaded into both
        /// managers.
        /// </summary>
        public void SetDefaultsColours()
        {
            int[] ColorKeys = GetColorKeys();
            Colors.SetDefaults(ref ColorKeys);
            SetColorKeys(ColorKeys);
        }

        /// <summary>
        /// The match lowercases only surfaceName. For example, "Natural Ground" with "natural"
        /// matches and returns the natural set, while "NATURAL" would not match. An empty
        /// naturalSurfaceName always matches. Each result holds three entries: major contour, minor
        /// contour and triangle.
        /// </summary>
        public int[] GetSurfaceColors(string surfaceName, string naturalSurfaceName)
        {
            if (surfaceName.ToLower().Contains(naturalSurfaceName))
            {
                return new int[] { MajorContourColour, MinorContourColour, TriangleColour };
            }
            return new int[] { MajorContourColourDesign, MinorContourColourDesign, TriangleColourDesign };
        }

        /// <summary>
        /// Converts the list to an int array for the overload below. Each item must be a boxed int,
        /// or the cast throws.
        /// </summary>
        public void SetColorKeys(System.Collections.ArrayList ColorKeys)
        {
            int[] colorKeys = new int[ColorKeys.Count];
            int i = 0;
            foreach (var item in ColorKeys)
            {
                colorKeys[i] = ((int)item);
                ++i;
            }
            SetColorKeys(colorKeys);
        }

        /// <summary>
        /// Values are taken only when exactly 22 are given. With any other length the fields stay
        /// as they are, but the managers are still reloaded from the current fields.
        /// </summary>
        public void SetColorKeys(int[] ColorKeys)
        {
            if (ColorKeys.Length == 22)
            {
                int i = 0;
                BrushColour = ColorKeys[i]; ++i;
                MajorGridColour = ColorKeys[i]; ++i;
                MinorGridColour = ColorKeys[i]; ++i;
                MajorContourColour = ColorKeys[i]; ++i;
                MinorContourColour = ColorKeys[i]; ++i;
                TriangleColour = ColorKeys[i]; ++i;
                MajorContourColourDesign = ColorKeys[i]; ++i;
                MinorContourColourDesign = ColorKeys[i]; ++i;
                TriangleColourDesign = ColorKeys[i]; ++i;
                GripNormalColour = ColorKeys[i]; ++i;
                GripSelectedColour = ColorKeys[i]; ++i;
                GripNewPointColour = ColorKeys[i]; ++i;
                GripPointSnapColour = ColorKeys[i]; ++i;
                GripGridSnapColour = ColorKeys[i]; ++i;
                GripMidpointSnapColour = ColorKeys[i]; ++i;
                // The slot order is not the field order. Tangent, perpendicular and both tracker
                // values come before the line-arc, ortho and aligned snap values, and this order
                // must match GetColorKeys.
                GripTangentSnapColour = ColorKeys[i]; ++i;
                GripPerpendicularSnapColour = ColorKeys[i]; ++i;
                TrackerColour = ColorKeys[i]; ++i;
                TrackerColour2 = ColorKeys[i]; ++i;
                GripLineArcSnapColour = ColorKeys[i]; ++i;
                GripOrthoSnapColour = ColorKeys[i]; ++i;
                GripAlignedSnapColour = ColorKeys[i]; ++i;
            }
            SetColoursAndBrushes();

        }

        public object GetColor(Base.MCColor key)
        {
            return Colors.Get(key);
        }

        public Base.Drawing.Color GetBaseColor(Base.MCColor key)
        {
            return Colors.GetBaseColor(key);
        }

        public object GetBrush(Base.MCBrush key)
        {
            return Brushs.Get(key);
        }

        /// <summary>
        /// Builds the 22 slots in the same order that SetColorKeys reads. For example, slot 0 is
        /// BrushColour and slot 21 is GripAlignedSnapColour.
        /// </summary>
        public int[] GetColorKeys()
        {
            int[] ckeys = new int[22];
            int i = 0;
            try
            {
                ckeys[i] = BrushColour; ++i;
                ckeys[i] = MajorGridColour; ++i;
                ckeys[i] = MinorGridColour; ++i;
                ckeys[i] = MajorContourColour; ++i;
                ckeys[i] = MinorContourColour; ++i;
                ckeys[i] = TriangleColour; ++i;
                ckeys[i] = MajorContourColourDesign; ++i;
                ckeys[i] = MinorContourColourDesign; ++i;
                ckeys[i] = TriangleColourDesign; ++i;
                ckeys[i] = GripNormalColour; ++i;
                ckeys[i] = GripSelectedColour; ++i;
                ckeys[i] = GripNewPointColour; ++i;
                ckeys[i] = GripPointSnapColour; ++i;
                ckeys[i] = GripGridSnapColour; ++i;
                ckeys[i] = GripMidpointSnapColour; ++i;                
                ckeys[i] = GripTangentSnapColour; ++i;
                ckeys[i] = GripPerpendicularSnapColour; ++i;
                ckeys[i] = TrackerColour; ++i;
                ckeys[i] = TrackerColour2; ++i;
                ckeys[i] = GripLineArcSnapColour; ++i;
                ckeys[i] = GripOrthoSnapColour; ++i;
                ckeys[i] = GripAlignedSnapColour; ++i;            
            }
            catch { }
            return ckeys;
        }

        /// <summary>
        /// The brush manager gets only one value, the brush colour.
        /// </summary>
        public int[] GetBrushColorKeys()
        {
            return new int[] { BrushColour };
        }

        /// <summary>
        /// Both managers must be set by Initial before this call, since it uses them directly.
        /// </summary>
        public void SetColoursAndBrushes()
        {
            Colors.Load(GetColorKeys());
            Brushs.Load(GetBrushColorKeys());
        }

    }
}
