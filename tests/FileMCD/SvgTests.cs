/*
 * Saves a job holding one line, one text and an image text to a temporary SVG file through
 * SvgManager.SaveSVG. It then reads the same file with a second SvgManager, calling OpenSvg and
 * then CreateMcdEntities onto a layer named SVG, and checks that each entity comes back at its
 * coordinates. The write stream is closed before the read stream opens, so the reader sees the
 * finished file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CommonSettings;
using CommonSettings.Files;
using File_MCD;
using File_MCD.SVG;
using JaltaRa;
using Xunit;

namespace Tests.FileMCD
{
    /// <summary>
    /// A job saved as SVG (DrawAreaControl.SaveFile_SVG) and the file opened again
    /// (DrawAreaControl.OpenMergeFile_SVG): SVG's y runs down, so both ways flip north.
    /// </summary>
    [Collection("Registry")]
    public class SvgTests
    {
        [Fact]
        public void SavedSvgOpensWithTheSameLinesTextsAndImages()
        {
            CurrentSettings set = McdJobTests.Settings();
            MCD job = McdJobTests.NewJob(set);
            MClayer lay = job.GetMCLayerByName("SURVEY");
            // The image marker text is added here; the line and the Boundary fence text come with
            // the job McdJobTests.NewJob builds. Its east 1030, north 1990, height 20 and justify
            // "30" must all come back unchanged.
            lay.AddText(job.NextId(), -1, 1030, 1990, "__IMG__photo.png", null, "30", 20f, 0f, 0);
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".svg");
            using (Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            using (SvgManager sm = new SvgManager(null, set, new PointD(1, 1), ""))
            {
                sm.SaveSVG(job, new SerializationEventArgs(null, stream, path, SaveType.Export, false, true));
            }

            MCD svgmcd;
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            using (SvgManager svgManager = new SvgManager(null, set, new PointD(1, 1), ""))
            {
                SerializationEventArgs e = new SerializationEventArgs(new BinaryFormatter(), stream, path, SaveType.Open, true, true);
                svgManager.OpenSvg(e, 96f, 96f);
                svgmcd = new MCD(e, set);
                // CreateMcdEntities turns what OpenSvg read into entities of svgmcd on layer SVG,
                // and the assertions below look only on that layer.
                svgManager.CreateMcdEntities(svgmcd, "SVG", 0, 1, new SortedList<string, string>(), new SortedList<string, string>(), true);
            }

            MClayer back = svgmcd.GetMCLayerByName("SVG");
            MCline line = Assert.Single(back.lines);
            MCfilept from = svgmcd.GetFilePoint(line.from);
            MCfilept to = svgmcd.GetFilePoint(line.topt);
            Assert.Equal((1000.5, 2000.25, 1010.0, 2000.0), (from.east, from.north, to.east, to.north));
            MCtext fence = back.texts.Single(t => t.str == "Boundary fence");
            Assert.Equal((1005.0, 2005.0, 2.5), (fence.e, fence.n, fence.ht));
            MCtext image = back.texts.Single(t => t.str == "__IMG__photo.png");
            Assert.Equal((1030.0, 1990.0, 20.0, "30"), (image.e, image.n, image.ht, image.justify));
        }
    }
}
