using Base;
using Base.Images;
using CommonSettings;
using Scryber;
using Scryber.Components;
using Scryber.Drawing;
using System;
using System.Drawing;
using System.IO;
namespace DrawToolsWindows
{
    public class PrintPDFManager : IDisposable
    {

        /// <summary>
        /// Page numbers start at 1. They only name the images embedded in the PDF.
        /// </summary>
        private int pageNo = 1;
        private PDFDocument doc = new PDFDocument();
        public PrintPDFManager()
        {

        }
        public void Dispose()
        {
            doc.Dispose();
            doc = null;
        }
        public void PrintEnd(String fileNameAndPath)
        {
            String fileName = GetFileName(fileNameAndPath,"pdf");
            try
            {
                // Errors while writing the file are shown to the user, not thrown, so the print
                // run still ends.
                doc.ProcessDocument(fileName);
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message, "Print to PDF Error");
            }
        }
        public void Print(BitmapObject bitmap, CurrentSettingsPrinter set)
        {
            PDFPage page = new PDFPage();
            page.PaperSize = GetPaperSize(set.PaperType);
            page.PaperOrientation = GetPaperOrientation(set.IsPortrait);
            // Zero margins let the rendered page image fill the whole PDF page.
            page.Style.Margins.All = (PDFUnit)0;
            doc.Pages.Add(page);

            if (set.TestPrint)
            {
                PrintTestJPG(page, set.PaperType, set.IsPortrait);
            }
            else
            {
                Bitmap bm = (Bitmap)bitmap.GetBitmap();
                PDFImage image = new PDFImage();
                image.Data = PDFImageData.LoadImageFromBitmap("Page " + pageNo.ToString(), (Bitmap)bitmap.GetBitmap());
                page.Contents.Add(image);
            }
            pageNo++;
        }



        protected PaperSize GetPaperSize(String usersize)
        {
            // The user's paper name is matched to a PaperSize enum name, ignoring case, and mapped
            // through the value at the same index. An unknown name falls back to A4.
            String[] options = System.Enum.GetNames(typeof(PaperSize));
            int i = 0;

            foreach (String papersize in options)
            {
                if (String.Compare(papersize, usersize, true) == 0)
                {
                    return (PaperSize)System.Enum.GetValues(typeof(PaperSize)).GetValue(i);
                }
                i++;
            }
            return PaperSize.A4;
        }

        protected PaperOrientation GetPaperOrientation(bool portrait)
        {
            return portrait ? PaperOrientation.Portrait : PaperOrientation.Landscape;
        }
        private void PrintTestJPG(PDFPage pg, String size, bool portrait)
        {
        }
        private void Print(String fileName)
        {
        }
        /// <summary>
        /// Finds an output name ending in the extension. The plain name comes first, then name1,
        /// name2 and so on, up to 20. An existing file is deleted and its name reused. Only a
        /// failed delete moves on to the next suffix. The loop stops at the first name that does
        /// not exist or could be deleted. If every delete fails, the last name tried is returned
        /// anyway.
        /// </summary>
        private String GetFileName(String fileName, String ext)
        {
            String fileToDelete = "";
            int loopcount = 0;
            do
            {
                fileToDelete = fileName + (loopcount == 0 ? "." + ext : loopcount.ToString() + "." + ext);

                try
                {
                    if (System.IO.File.Exists(fileToDelete))
                    {
                        System.IO.File.Delete(fileToDelete);
                        break;
                    }
                }
                catch
                {
                    loopcount++;
                    continue;
                }
                break;
            } while (loopcount <= 20);

            return fileToDelete;
        }
    }
}
