// Stand-in for the netDxf library (no package registry here serves it): only the members the Utility program calls.
namespace netDxf.Tables
{
    /// <summary>
    /// An entry of the STYLE table.
    /// </summary>
    public class TextStyle
    {
        public TextStyle(string name, string fontFamilyName)
        {
            Name = name;
            FontFamilyName = fontFamilyName;
        }

        public string Name { get; }

        public string FontFamilyName { get; }
    }
}
