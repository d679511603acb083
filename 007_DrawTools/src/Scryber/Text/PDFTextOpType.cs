using System.Linq;

namespace Scryber.Text
{
    /// <summary>
    /// Enumeration to define the type of the text op
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public enum PDFTextOpType
    {
        /// <summary>
        /// Represents no content
        /// </summary>
        None = 0,

        /// <summary>
        /// Text op is a simple line break
        /// </summary>
        LineBreak = 1,

        /// <summary>
        /// Text op is the start of a style
        /// </summary>
        StyleStart = 2,

        /// <summary>
        /// Text op is the end of a style
        /// </summary>
        StyleEnd = 3,

        /// <summary>
        /// Text op is the start of a class
        /// </summary>
        ClassStart = 4,

        /// <summary>
        /// Text op is the end of a class
        /// </summary>
        ClassEnd = 5,

        /// <summary>
        /// Represents text content
        /// </summary>
        TextContent = 6,

        /// <summary>
        /// Text op is the start of a block
        /// </summary>
        BeginBlock = 7,

        /// <summary>
        /// Text op is the end of a block
        /// </summary>
        EndBlock = 8,

        /// <summary>
        /// Text op is output from another component
        /// </summary>
        Proxy = 9,

        /// <summary>
        /// Text op is output is of an unknown type
        /// </summary>
        Unknown = 10
    }
}
