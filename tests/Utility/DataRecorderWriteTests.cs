/*
 * Builds a small job from a two-point NFF file and writes it out as GSI, SDR and ARE setout files.
 * The tests then check the lines for point 2 (510.25/1001.5/99.75, code FENCE). Each writer puts
 * its file beside the job, under the job's name.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static Tests.Utility.UtilityJobFiles;

namespace Tests.Utility
{
    /// <summary>
    /// Data Recorder > Write: the setout files made from a job's points, beside the job.
    /// </summary>
    [Collection("Utility jobs")]
    public class DataRecorderWriteTests
    {
        private static string NewJob(string dir)
        {
            // Point 2 has fractional coordinates, so each writer's scaling and padding shows in
            // the expected text.
            string nff = Write(dir, "geo.nff", "C 1 500 1000 100 STN", "C 2 510.25 1001.5 99.75 FENCE");
            NFFtoMCD.ConvertNFFtoMCD.ConvertToMCD(nff, new TextBox());
            return Path.Combine(dir, "geo.mcd");
        }

        [Fact]
        public void LeicaGsiHoldsEachPointInMillimetres()
        {
            string dir = NewFolder();

            global::Utility.MCDtoGSI.ConverttoGSI(NewJob(dir), new TextBox());

            // 510.25 m is written as 510250 mm, 1001.5 as 1001500 and 99.75 as 99750, each
            // zero-padded to 16 digits after the sign.
            Assert.Contains("*11....+0000000000000002 81..10+0000000000510250 82..10+0000000001001500 83..10+0000000000099750",
                File.ReadAllLines(Path.Combine(dir, "geo.gsi")));
        }

        /// <summary>
        /// The job name in the header is the file name alone, also for a path with slashes.
        /// </summary>
        [Fact]
        public void Sdr33NamesTheJobAndListsThePoints()
        {
            string dir = NewFolder();

            global::Utility.MCDtoSDR.ConverttoSDR(NewJob(dir));

            string[] sdr = File.ReadAllLines(Path.Combine(dir, "geo.sdr"));
            Assert.Equal("10NM" + "geo".PadRight(16) + "121111", sdr[2]);
            Assert.Contains("08CO00020000510.2500001001.5000000099.750           FENCE", sdr);
        }

        [Fact]
        public void GeodimeterAreNamesTheFileAndListsThePoints()
        {
            string dir = NewFolder();

            global::Utility.MCDtoARE.ConverttoARE(NewJob(dir), new TextBox());

            string[] are = File.ReadAllLines(Path.Combine(dir, "geo.are"));
            // The ARE header names the job file with its extension, and point 2's five lines start
            // at index 6.
            Assert.Equal("15=geo.mcd", are[0]);
            Assert.Equal(new[] { "5=2", "4= FENCE", "38= 510.25", "37= 1001.5", "39= 99.75" }, are.Skip(6).Take(5));
        }
    }
}
