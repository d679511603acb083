namespace File_MCD.SVG
{
    /// <summary>
    /// The font of an SVG text: family, height in drawing units and weight.
    /// </summary>
    public class SvgFont
    {
        public string FontFamilyName { get; set; }
        public float Height { get; set; }
        public bool Bold { get; set; }

        public SvgFont(string familyName, float height, bool bold)
        {
            FontFamilyName = familyName;
            Height = height;
            Bold = bold;
        }
    }
}
