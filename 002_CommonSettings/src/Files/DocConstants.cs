using System.Collections.Generic;

namespace CommonSettings.Files
{
    /// <summary>Common full doc file extensions.</summary>
    public class DocConstants
    {
        /// <summary>full survey file extension set.csv</summary>
        public const string FileExtSetoutCSV = "set.csv";
        /// <summary>full survey file extension mcd</summary>
        public const string FileExtMCD = "mcd";
        /// <summary>full survey file extension mcd$</summary>
        public const string FileExtMCDBackup = "mcd$";
        /// <summary>full survey file extension dxf</summary>
        public const string FileExtDXF = "dxf";
        /// <summary>full survey file extension dxf$</summary>
        public const string FileExtDXFBackup = "dxf$";
        /// <summary>full survey file extension xml</summary>
        public const string FileExtXML = "xml";
        /// <summary>full survey file extension as5</summary>
        public const string FileExtAS5 = "as5";
        /// <summary>full survey file extension sym</summary>
        public const string FileExtSym = "sym";
        /// <summary>full survey file extension lin</summary>
        public const string FileExtLin = "lin";
        /// <summary>full survey file extension ttl</summary>
        public const string FileExtTtl = "ttl";
        /// <summary>full survey file extension set</summary>
        public const string FileExtSetout = "set";
        /// <summary>full survey file extension csv</summary>
        public const string FileExtCSV = "csv";
        /// <summary>full survey file extension tri</summary>
        public const string FileExtTRI = "tri";
        /// <summary>full survey file extension ini</summary>
        public const string FileExtINI = "ini";
        /// <summary>full survey file extension svg</summary>
        public const string FileExtSVG = "svg";
        /// <summary>full survey file extension jpg</summary>
        public const string FileExtJPG = "jpg";
        /// <summary>full survey file extension png</summary>
        public const string FileExtPNG = "png";
        /// <summary>full survey file extension bmp</summary>
        public const string FileExtBMP = "bmp";


        /// <summary>List of all file extensions (no prepended DOT csv)</summary>
        public static string[] AllFileExtensions = new string[] {
            FileExtMCD, FileExtMCDBackup, FileExtDXF, FileExtDXFBackup,
            FileExtXML, FileExtAS5, FileExtSym, FileExtLin, FileExtTtl,
            FileExtSetout, FileExtCSV, FileExtTRI, FileExtINI, FileExtSVG,
            FileExtJPG, FileExtPNG, FileExtBMP };
    }
}
