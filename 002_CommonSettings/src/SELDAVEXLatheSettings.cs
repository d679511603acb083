/*
 * Keeps the lathe's five document folder names plus a USB folder as XML attributes on top of the
 * FileFolderManager base. It also tracks a reference tool: its file path, per-axis offsets,
 * reference point, last tool offset, tick counts and whether each axis has been set. Those
 * reference fields are private, so XmlSerializer leaves them out of GetXMLData. They travel
 * instead as the string array that GetReferenceSettings builds and SetReferenceSettings reads back
 * in the same order. Setters pick the X or Y component by comparing the axis with
 * Symbols.LatheAxis.X_Z_Length.
 */
namespace CommonSettings
{
    using System;
    using System.IO;
    using System.Xml;
    using System.Xml.Serialization;
    using ResourcesBase;
    using JaltaRa;

    [Serializable]
    public class SELDAVEXLatheSettings : FileFolderManager
    {
        [XmlAttribute]
        public string folder01;

        [XmlAttribute]
        public string folder02;

        [XmlAttribute]
        public string folder03;

        [XmlAttribute]
        public string folder04;

        [XmlAttribute]
        public string folder05;

        /// <summary>
        /// Raw USB folder path as stored; GetFolders passes it through Devices.GetValidUSBPath,
        /// while GetFolderNamesOnly returns it unchanged.
        /// </summary>
        [XmlAttribute]
        public string folderUSB = "";

        private bool referenceXSet = false;
        private bool referenceYSet = false;
        private string refToolPath = "";
        private PointD refToolOffsets = new PointD();
        private PointD refToolRefPoint = new PointD();
        private PointD refToolLastToolOffset = new PointD();
        private PointI ToolOffsetTicksPoint = new PointI();

        public SELDAVEXLatheSettings() : base()
        {

        }

        /// <summary>
        /// Calls the overridden Copy, which takes the folder names before the base class state.
        /// </summary>
        public SELDAVEXLatheSettings(SELDAVEXLatheSettings data)
        {
            Copy(data);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two settings objects are equal when their full file paths match ignoring case; any other
        /// type, or null, is unequal.
        /// </summary>
        public override bool Equals(object data)
        {
            return data is SELDAVEXLatheSettings &&
                string.Compare(GetFileNameFullPath(), ((SELDAVEXLatheSettings)data).GetFileNameFullPath(),
                                StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// Folder names, the USB folder and the base folder are copied first, but only when data is
        /// also a SELDAVEXLatheSettings; base.Copy then runs for any FileFolderManager.
        /// </summary>
        public override void Copy(FileFolderManager data)
        {
            if (data is SELDAVEXLatheSettings)
            {
                ((SELDAVEXLatheSettings)data).CopyFolderNamesTo(this);
            }

            base.Copy(data);
        }

        /// <summary>
        /// A path that does not exist on disk is ignored and the previous USB folder is kept.
        /// </summary>
        public override void SetUSBFolder(string path)
        {
            if (System.IO.Directory.Exists(path))
            {
                folderUSB = path;
            }
        }

        /// <summary>
        /// Returns six entries: the five names as stored and, last, the USB path chosen by
        /// Devices.GetValidUSBPath from the base folder, the stored USB folder and folder01.
        /// </summary>
        public override String[] GetFolders()
        {
            return new String[]
                {
                    folder01, folder02, folder03, folder04, folder05,
                    Devices.GetValidUSBPath(GetBaseFolder(), folderUSB, folder01)
                };
        }

        public override String[] GetFolderNamesOnly()
        {
            return new String[]
                {
                    folder01, folder02, folder03, folder04, folder05, folderUSB
                };
        }

        /// <summary>
        /// Matches only the five named folders, ignoring case, never the USB folder; a null data
        /// matches when one of those fields is also null.
        /// </summary>
        public override bool IsFolder(string data)
        {
            return string.Compare(folder01, data, System.StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(folder02, data, System.StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(folder03, data, System.StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(folder04, data, System.StringComparison.OrdinalIgnoreCase) == 0 ||
                string.Compare(folder05, data, System.StringComparison.OrdinalIgnoreCase) == 0;
        }

        public override string GetNewDocPrefix()
        {
            return "Tool-";
        }

        /// <summary>
        /// Swaps folder01 between the two names only when it currently holds the other one, in any
        /// case. A custom name is left alone, and calling it twice with the same flag changes
        /// nothing more.
        /// </summary>
        public override void AdjustFolderNames(bool IsSELDAVEXCutStation)
        {
            if (IsSELDAVEXCutStation)
            {
                if (string.Compare(folder01, "toolsturning", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    folder01 = "Tools";
                }
            }
            else
            {
                if (string.Compare(folder01, "tools", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    folder01 = "ToolsTurning";
                }
            }
        }

        public override void SetDefaultFolder()
        {
            base.SetDefaultFolder(folder01);
        }

        /// <summary>
        /// When both flags are true the cut station branch wins: it creates only folder01's
        /// directory and makes it the last folder. A lathe creates every listed folder, skipping
        /// empty paths and swallowing creation errors. With both flags false no folder is created,
        /// and SetDefaultFolder runs in every case.
        /// </summary>
        public override void SetDefaults(bool IsSELDAVEXCutStation, bool IsSELDAVEXLathe)
        {
            if (IsSELDAVEXCutStation)
            {
                String ToolPath = GetFullFolderPath(folder01);
                if (!Directory.Exists(ToolPath))
                {
                    Directory.CreateDirectory(ToolPath);
                }

                SetLastFolderAndFolderPath(folder01);
            }
            else if (IsSELDAVEXLathe)
            {
                foreach (String folder in GetFolderNamesOnly())
                {
                    String path = GetFullFolderPath(folder);

                    if (!String.IsNullOrEmpty(path))
                    {
                        try
                        {
                            if (!Directory.Exists(path))
                            {
                                Directory.CreateDirectory(path);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            SetDefaultFolder();
        }

        /// <summary>
        /// Also copies the base folder, which the folder fields do not carry.
        /// </summary>
        public void CopyFolderNamesTo(SELDAVEXLatheSettings data)
        {
            data.folder01 = folder01;
            data.folder02 = folder02;
            data.folder03 = folder03;
            data.folder04 = folder04;
            data.folder05 = folder05;
            data.folderUSB = folderUSB;
            data.SetBaseFolder(GetBaseFolder());
        }

        public bool ToggleSetting(string cmd)
        {
            return true;
        }

        /// <summary>
        /// Order is path, offsets X and Y, reference point X and Y, last tool offset X and Y, the
        /// two set flags as "true" or "false", then the tick counts. Doubles use three decimals, so
        /// 1.23456 becomes "1.235".
        /// </summary>
        public string[] GetReferenceSettings()
        {
            return new string[] {refToolPath, refToolOffsets.X.ToString("0.000"), refToolOffsets.Y.ToString("0.000"),
                refToolRefPoint.X.ToString("0.000"), refToolRefPoint.Y.ToString("0.000"),
                refToolLastToolOffset.X.ToString("0.000"), refToolLastToolOffset.Y.ToString("0.000"),
                (referenceXSet == true) ? "true" : "false", (referenceYSet == true) ? "true" : "false",
                ToolOffsetTicksPoint.X.ToString("0"), ToolOffsetTicksPoint.Y.ToString("0")
                };
        }

        public PointD GetReferencePoint()
        {
            return refToolRefPoint;
        }

        public PointD GetReferenceOffset()
        {
            return refToolOffsets;
        }

        public string GetReferenceToolPath()
        {
            return refToolPath;
        }

        /// <summary>
        /// Stores the path, then updates only the X component for X_Z_Length and only the Y
        /// component for any other axis.
        /// </summary>
        public void SetReferencePoint(string path, double coord, double offset, Symbols.LatheAxis axis, int zeroPointTicks)
        {
            refToolPath = path;

            if (axis == Symbols.LatheAxis.X_Z_Length)
            {
                SetReferencePointX(coord, offset, zeroPointTicks);
            }
            else
            {
                SetReferencePointY(coord, offset, zeroPointTicks);
            }
        }

        /// <summary>
        /// Leaves every Y value untouched, so each axis needs its own call before
        /// IsReferenceToolAvailable returns true.
        /// </summary>
        private void SetReferencePointX(double coord, double offset, int zeroPointTicks)
        {
            refToolOffsets.X = offset;
            refToolRefPoint.X = coord;
            referenceXSet = true;

            // Reset the last tool offset for this axis to 0:
            refToolLastToolOffset.X = 0;

            // Set the offset ticks on this axis:
            ToolOffsetTicksPoint.X = zeroPointTicks;
        }

        private void SetReferencePointY(double coord, double offset, int zeroPointTicks)
        {
            refToolOffsets.Y = offset;
            refToolRefPoint.Y = coord;
            referenceYSet = true;

            // Reset the last tool offset for this axis to 0:
            refToolLastToolOffset.Y = 0;

            // Set the offset ticks on this axis:
            ToolOffsetTicksPoint.Y = zeroPointTicks;
        }

        /// <summary>
        /// data needs at least two elements, X ticks first; any further elements are ignored.
        /// </summary>
        public void SetLastToolOffsetPoint(int[] data)
        {
            ToolOffsetTicksPoint.X = data[0];
            ToolOffsetTicksPoint.Y = data[1];
        }

        public PointD GetLastToolOffsetToRefTool()
        {
            return refToolLastToolOffset;
        }

        /// <summary>
        /// X_Z_Length returns the X component; every other axis returns Y.
        /// </summary>
        public double GetLastToolOffsetToRefTool(Symbols.LatheAxis axis)
        {
            if (axis == Symbols.LatheAxis.X_Z_Length)
            {
                return refToolLastToolOffset.X;
            }

            return refToolLastToolOffset.Y;
        }

        /// <summary>
        /// Stores the negated offset, so 0.25 is kept as -0.25 and GetLastToolOffsetToRefTool then
        /// returns -0.25.
        /// </summary>
        public void SetLastToolOffsetToRefTool(double offset, Symbols.LatheAxis axis)
        {
            if (axis == Symbols.LatheAxis.X_Z_Length)
            {
                refToolLastToolOffset.X = offset * -1;
            }
            else
            {
                refToolLastToolOffset.Y = offset * -1;
            }
        }

        /// <summary>
        /// The path is cleared first. With eight or fewer strings nothing else changes, so offsets
        /// and flags keep their old values. Nine or ten strings load everything but the ticks, and
        /// eleven or more load the ticks too, matching the array GetReferenceSettings produces.
        /// </summary>
        public void SetReferenceSettings(string[] stringData)
        {
            refToolPath = "";

            if (stringData.Length > 8)
            {
                int x = 0;
                refToolPath = stringData[x];
                x++;
                refToolOffsets.X = stringData[x].ToDouble();
                x++;
                refToolOffsets.Y = stringData[x].ToDouble();
                x++;
                refToolRefPoint.X = stringData[x].ToDouble();
                x++;
                refToolRefPoint.Y = stringData[x].ToDouble();
                x++;
                refToolLastToolOffset.X = stringData[x].ToDouble();
                x++;
                refToolLastToolOffset.Y = stringData[x].ToDouble();
                x++;
                referenceXSet = CStools.IsTrue(stringData[x]);
                x++;
                referenceYSet = CStools.IsTrue(stringData[x]);
                x++;
                if (stringData.Length > 10)
                {
                    ToolOffsetTicksPoint.X = stringData[x].ToInt();
                    x++;
                    ToolOffsetTicksPoint.Y = stringData[x].ToInt();
                    x++;
                }

                // Reached only when at least nine strings were read, and does nothing for an empty
                // path.
                SetRefToolPath(refToolPath);
            }
        }

        /// <summary>
        /// For a non-empty path, also sets the last file, sets the last folder to the file's
        /// directory, and sets IsToolChosen from whether the file exists; an empty path is ignored.
        /// </summary>
        public void SetRefToolPath(string path)
        {
            if (!string.IsNullOrEmpty(path))
            {
                refToolPath = path;
                SetLastFilePath(path);
                SetLastFolderAndFolderPath(Path.GetDirectoryName(path));
                IsToolChosen = IsReferenceToolChosen();
            }
        }

        /// <summary>
        /// Available requires a path and both axes set but does not check that the file exists;
        /// IsReferenceToolChosen checks the file and not the axes.
        /// </summary>
        public bool IsReferenceToolAvailable()
        {
            return !String.IsNullOrEmpty(refToolPath) && referenceXSet && referenceYSet;
        }

        public bool IsReferenceToolChosen()
        {
            return !String.IsNullOrEmpty(refToolPath) && File.Exists(refToolPath);
        }

        /// <summary>
        /// Output holds the public folder attributes and whatever the base class exposes, but none
        /// of the reference tool fields.
        /// </summary>
        public string GetXMLData()
        {
            XmlSerializer XmlSer = new XmlSerializer(typeof(SELDAVEXLatheSettings));
            StringWriter StreamWri = new StringWriter();
            XmlWriter XmlWr = XmlWriter.Create(StreamWri, GetXmlWriterSettings());

            XmlSer.Serialize(XmlWr, this);
            string strXMLData = CStools.CleanXMLFragment(StreamWri.ToString());
            XmlWr.Close();
            StreamWri.Close();
            return strXMLData;
        }

        /// <summary>
        /// Any deserialization failure, including null or malformed source, returns a default
        /// object instead of throwing.
        /// </summary>
        public static SELDAVEXLatheSettings GetSELDAVEXSettings(string source)
        {
            try
            {
                // Instantiate a file format serializer object.
                System.Xml.Serialization.XmlSerializer overlayVariablesSer =
                    new System.Xml.Serialization.XmlSerializer(typeof (SELDAVEXLatheSettings));
                // Instantiate a text reader object for the file stream.
                System.IO.StringReader myReader = new System.IO.StringReader(source);

                // Use the file format serializer to reinstantiate the overlayVariables object using the
                // stream created above.
                SELDAVEXLatheSettings rtnData = (SELDAVEXLatheSettings) overlayVariablesSer.Deserialize(myReader);
                myReader.Close();
                myReader.Dispose();
                return rtnData;
            }
            catch
            {
                // If something goes wrong, return a default, new object.
                return new SELDAVEXLatheSettings();
            }
        }

        /// <summary>
        /// Same serialized text as GetXMLData.
        /// </summary>
        public string GetXMLString()
        {
            XmlSerializer XmlSer = new XmlSerializer(typeof(SELDAVEXLatheSettings));
            StringWriter StreamWri = new StringWriter();
            XmlWriter XmlWr = XmlWriter.Create(StreamWri, GetXmlWriterSettings());

            XmlSer.Serialize(XmlWr, this);
            string strXMLData = CStools.CleanXMLFragment(StreamWri.ToString());
            StreamWri.Close();
            return strXMLData;
        }

        /// <summary>
        /// Writes no declaration, allows a fragment, and closing the XmlWriter also closes the
        /// StringWriter beneath it.
        /// </summary>
        public static XmlWriterSettings GetXmlWriterSettings()
        {
            return new XmlWriterSettings()
            {
                OmitXmlDeclaration = true,
                ConformanceLevel = System.Xml.ConformanceLevel.Auto,
                CloseOutput = true
            };
        }
    }
}
