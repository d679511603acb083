/*
 * Writes plain-text report files such as listings. OpenDocument builds a path from a source file
 * name and a report type, opens the file for writing and keeps the writer in fs. The fprintf,
 * Write and WriteLine helpers then append text through that writer and count lines in LineCount.
 * Close releases the writer and then the underlying stream, and OpenPrintFile closes the file
 * before passing it to an external viewer. PrintDuplicatePoints is one such report: it lists point
 * numbers whose entries compare equal.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.IO;
using System.Text;
using Base;
using ResourcesBase;
using CommonSettings;
using File_MCD;

namespace DrawTools
{
    public class PrintBase : IDisposable
    {
        /// <summary>
        /// Counts line ends. The no-argument fprintf and each WriteLine overload add one, but
        /// fprintf(string) with an empty string adds none.
        /// </summary>
        public int LineCount;
        public bool HeadingNow;
        public bool stringList;
        protected Stream isfs;
        protected StreamWriter fs;
        protected string CurrentFile;
        protected string CurrentExtension;
        protected SortedDictionary<int, string> sortedStrings = new SortedDictionary<int, string>();

        public enum ReportTypes { Listing_LST, FileFile_FLD, TextFile_TXT };

        public PrintBase()
        {
        }

        public void Dispose()
        {
            Close();
        }

        public void Close()
        {
            // The writer is closed before the stream it wraps, so its buffered text is flushed
            // first. Nulling both fields lets Close run again, for example from Dispose, with no
            // effect.
            if (fs != null)
            {
                fs.Close();
                fs = null;
            }

            if (isfs != null)
            {
                isfs.Close();
                isfs = null;
            }
        }

        /// <summary>
        /// Builds a name from the source file and a suffix and hands it to the one-argument
        /// overload, which strips the last four characters again and adds ".lst". For example,
        /// "site.mcd" with no suffix becomes "site_Listing.mcd" here and opens "site_Listing.lst".
        /// </summary>
        public bool OpenDocument(string fileName, string name2)
        {
            StringBuilder name1 = new StringBuilder();

            if (string.IsNullOrEmpty(name2))
                name2 = "_Listing";

            if (string.IsNullOrEmpty(fileName))
            {
                name1.Append(Platform.StartupPath);
                name1.Append(Path.DirectorySeparatorChar);
                name1.Append("valronia" + name2);
            }
            else
            {
                // Drops the last four characters, taken to be an extension such as ".mcd". A name
                // shorter than four characters makes Substring throw, and there is no try block
                // here.
                name1.Append(fileName.Substring(0, fileName.Length - 4));
                name1.Append(name2);
                name1.Append(".mcd");
            }
            return OpenDocument(name1.ToString());
        }

        public bool OpenDocument(string fileName)
        {
            return OpenDocument(fileName, ReportTypes.Listing_LST);
        }

        public bool OpenDocument(string fileName, ReportTypes type)
        {
            StringBuilder name = new StringBuilder();

            CurrentFile = "";
            CurrentExtension = "";

            if (string.IsNullOrEmpty(fileName))
            {
                name.Append(Platform.Execute(Task.GetStartupDirectory));
                name.Append(Path.DirectorySeparatorChar);
                name.Append("valronia");
            }
            else
            {
                // As in the other overload, the last four characters are replaced by the report
                // extension, so "site.mcd" with Listing_LST becomes "site.lst".
                name.Append(fileName.Substring(0, fileName.Length - 4));
            }
            switch (type)
            {
                case ReportTypes.Listing_LST:
                    CurrentExtension = "lst";
                    break;
                case ReportTypes.FileFile_FLD:
                    CurrentExtension = "fld";
                    break;
                case ReportTypes.TextFile_TXT:
                    CurrentExtension = "txt";
                    break;
                default:
                    CurrentExtension = "txt";
                    break;
            }
            name.Append(".");
            name.Append(CurrentExtension);

            bool Ok = true;

            try
            {
                isfs = CommonSettings.Files.DocManagerBase.GetFileStream(name.ToString(), FileMode.Create, FileAccess.Write);
                // Truncates the file so that an existing report is overwritten rather than
                // appended to.
                isfs.SetLength(0);
                fs = new StreamWriter(isfs);
                CurrentFile = name.ToString();
            }
            catch (Exception)
            {
                // On any failure the method returns false and CurrentFile stays empty.
                Ok = false;
            }
            return Ok;
        }

        public void OpenPrintFile()
        {
            // Closing first flushes the writer, so the viewer sees the complete text. The file
            // name is rebuilt from CurrentFile and CurrentExtension.
            Close();

            Platform.GetProcessManager("notepad.exe",
                Path.GetFileNameWithoutExtension(CurrentFile) + "." + CurrentExtension,
                Path.GetDirectoryName(CurrentFile));
        }

        /// <summary>
        /// Prints duplicate point data to the output file
        /// </summary>
        /// <param name="data"></param>
        public void PrintDuplicatePoints(ArrayList data)
        {
            this.fprintf(" ==============================================");
            this.fprintf();
            this.fprintf(" " + PDN_Resources.GetString("Print.Coords.DupPoint.Hdr10.Text"));
            this.fprintf();
            this.fprintf();
            this.fprintf("    " + PDN_Resources.GetString("Print.Coords.DupPoint.Hdr20.Text"));
            this.fprintf();
            this.fprintf(" ================");
            this.fprintf();

            // Compares each entry with the one before it by its string form, so only adjacent
            // equal entries are reported. A list with fewer than two entries prints only the
            // heading.
            for (int p = 1; p < data.Count; p++)
            {
                duplic a = (duplic)data[p - 1];
                duplic b = (duplic)data[p];

                if (a.ToString() == b.ToString())
                {
                    this.fprintf(string.Format(" {0,7} {1,7}", a.pt, b.pt));
                    this.fprintf();
                }
            }
        }

        public virtual void WriteLine(string key, CurrentSettings PgmSet, string[] data)
        {
        }

        /// <summary>
        /// Writes nothing when data[0] is null or empty. data must hold at least one element.
        /// </summary>
        public virtual void WriteLine(string key, string[] data)
        {
            if (!string.IsNullOrEmpty(data[0]))
            {
                this.fprintf(key + " " + data[0]);
                this.fprintf("");
                LineCount++;
            }
        }

        public void WriteLine(string data)
        {
            fprintf(data);
            fprintf("");
            LineCount++;
        }

        public void Write(string data)
        {
            fprintf(data);
        }

        public void fprintf()
        {
            fs.WriteLine("");
            LineCount++;
        }

        /// <summary>
        /// A null or empty string ends the current line, while any other text is written with no
        /// line break. A line is therefore built from several calls and closed by fprintf("") or
        /// fprintf().
        /// </summary>
        public void fprintf(string data)
        {
            if (string.IsNullOrEmpty(data))
                fs.WriteLine(data);
            else
                fs.Write(data);
        }
    }
}
