/*
 * Gathers rendered page bitmaps into one PdfSharp document and saves it as a PDF file. Each Print
 * call adds a page sized from the paper name and orientation, and the bitmap drawn on it as PNG.
 * PrintEnd saves the document once, under a name that GetFileName clears of any existing file.
 * Dispose releases the document, so it must come after PrintEnd.
 */
using Base;
using Base.Images;
using CommonSettings;
using PdfSharp;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
namespace DrawToolsWindows
{
    public class PrintPDFManager : IDisposable
    {

        /// <summary>
        /// Page numbers start at 1 and count the pages printed.
        /// </summary>
        private int pageNo = 1;
        private PdfDocument doc = new PdfDocument();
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
            // The path is given without an extension; GetFileName adds ".pdf".
            String fileName = GetFileName(fileNameAndPath,"pdf");
            try
            {
                doc.Save(fileName);
            }
            catch (Exception e)
            {
                // A failed save is reported in a message box and not thrown, so the caller goes on
                // as if the save worked.
                MessageBox.Show(e.Message, "Print to PDF Error");
            }
        }
        public void Print(BitmapObject bitmap, CurrentSettingsPrinter set)
        {
            PdfPage page = doc.AddPage();
            // The size is set before the orientation.
            page.Size = GetPaperSize(set.PaperType);
            page.Orientation = GetPaperOrientation(set.IsPortrait);

            if (set.TestPrint)
            {
                PrintTestJPG(page, set.PaperType, set.IsPortrait);
            }
            else
            {
                // The rendered page image fills the whole PDF page, with no margins.
                MemoryStream stream = new MemoryStream();
                ((Bitmap)bitmap.GetBitmap()).Save(stream, ImageFormat.Png);
                // Rewinds the stream so XImage reads the PNG from its first byte.
                stream.Position = 0;
                using (XGraphics gfx = XGraphics.FromPdfPage(page))
                {
                    XImage image = XImage.FromStream(stream);
                    // Page width and height are in points, so the image is scaled to cover the
                    // whole page.
                    gfx.DrawImage(image, 0, 0, page.Width.Point, page.Height.Point);
                }
            }
            pageNo++;
        }



        protected PageSize GetPaperSize(String usersize)
        {
            // The user's paper name is matched to a PageSize enum name, ignoring case, and mapped
            // through the value at the same index. An unknown name falls back to A4.
            String[] options = System.Enum.GetNames(typeof(PageSize));
            int i = 0;

            foreach (String papersize in options)
            {
                if (String.Compare(papersize, usersize, true) == 0)
                {
                    // GetNames and GetValues list the enum members in the same order, so the index
                    // found in one picks the matching value in the other.
                    return (PageSize)System.Enum.GetValues(typeof(PageSize)).GetValue(i);
                }
                i++;
            }
            return PageSize.A4;
        }

        protected PageOrientation GetPaperOrientation(bool portrait)
        {
            return portrait ? PageOrientation.Portrait : PageOrientation.Landscape;
        }
        private void PrintTestJPG(PdfPage pg, String size, bool portrait)
        {
        }
        private void Print(String fileName)
        {
        }
        /// <summary>
        /// Tries fileName.ext first. If that file exists and is deleted, or does not exist, the
        /// name is returned. If the delete throws, it tries fileName1.ext, fileName2.ext and so on.
        /// Example: for "plot", a locked "plot.pdf" leads to "plot1.pdf". When every try up to
        /// fileName20.ext fails, the loop ends and returns that last name.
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
