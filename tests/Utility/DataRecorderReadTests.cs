using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using File_MCD;
using Xunit;
using static Tests.Utility.UtilityJobFiles;

namespace Tests.Utility
{
    /// <summary>
    /// Data Recorder > Read: each reader writes the .nff beside its input and makes the .mcd job
    /// from it. Every input holds station 1 at 500/1000/100 (instrument 1.5, target 1.3) and
    /// shots to 2 (bearing 0, 10 m), 3 (45, 14.142 m) and 4 (90, 10 m), all level.
    /// </summary>
    [Collection("Utility jobs")]
    public class DataRecorderReadTests
    {
        [Fact]
        public void LeicaGsiMakesJobOfStationAndObservations()
        {
            string dir = NewFolder();
            string gsi = Write(dir, "site.gsi",
                "*110001+0000000000000001 84..10+0000000000500000 85..10+0000000001000000 86..10+0000000000100000 88..10+0000000000001500 ",
                "*110002+0000000000000002 21.324+0000000000000000 22.324+0000000009000000 31..00+0000000000010000 87..10+0000000000001300 ",
                "*410002+0000000000000STN 42....+0000000000000002 ",
                "*110003+0000000000000003 21.324+0000000004500000 22.324+0000000009000000 31..00+0000000000014142 87..10+0000000000001300 ",
                "*410003+00000000000FENCE 42....+0000000000000001 ",
                "*110004+0000000000000004 21.324+0000000009000000 22.324+0000000009000000 31..00+0000000000010000 87..10+0000000000001300 ",
                "*410004+00000000000FENCE 42....+0000000000000001 ");

            global::Utility.GSItoNFF.ConvertGSIFile(gsi, new TextBox());

            MCD_Data job = ReadJob(Path.Combine(dir, "site.mcd"));
            AssertAt(Point(job, 1), 500, 1000, 100);
            AssertAt(Point(job, 3), 510, 1010, 100.2);
            MCline fence = (MCline)Layer(job, "FENCE").lines[0];
            Assert.Equal(new uint[] { 3, 4 }, new[] { fence.from, fence.topt });
        }

        /// <summary>
        /// Only the leading zeros of the code field are padding, so a code with a zero in it stays whole.
        /// </summary>
        [Fact]
        public void LeicaGsiKeepsACodeWithAZeroInIt()
        {
            string dir = NewFolder();
            string gsi = Write(dir, "site.gsi",
                "*110001+0000000000000001 84..10+0000000000500000 85..10+0000000001000000 86..10+0000000000100000 88..10+0000000000001500 ",
                "*110002+0000000000000002 21.324+0000000000000000 22.324+0000000009000000 31..00+0000000000010000 87..10+0000000000001300 ",
                "*410002+0000000000000STN 42....+0000000000000002 ",
                "*110004+0000000000000004 21.324+0000000009000000 22.324+0000000009000000 31..00+0000000000010000 87..10+0000000000001300 ",
                "*410004+0000000000PIPE10 42....+0000000000000000 ");

            global::Utility.GSItoNFF.ConvertGSIFile(gsi, new TextBox());

            Assert.Equal("PIPE10", Point(ReadJob(Path.Combine(dir, "site.mcd")), 4).code);
        }

        [Fact]
        public void NikonRawMakesJob()
        {
            string dir = NewFolder();
            string raw = Write(dir, "nikon.raw",
                "UP,1,,500.000,1000.000,100.000,STN",
                "ST,1,,2,,1.500,0.0000,0.0000",
                "SS,2,1.300,10.000,0.0000,90.0000,10:00:00,BS",
                "SS,4,1.300,10.000,90.0000,90.0000,10:02:00,FENCE1");

            global::Utility.NikonRaw.ConvertfromNikonRaw(raw, new TextBox());

            MCD_Data job = ReadJob(Path.Combine(dir, "nikon.mcd"));
            AssertAt(Point(job, 2), 500, 1010, 100.2);
            AssertAt(Point(job, 4), 510, 1000, 100.2);
        }

        /// <summary>
        /// The raw file has dot decimals whatever the regional settings, while the .nff it writes
        /// is read back in the regional format.
        /// </summary>
        [Fact]
        public void NikonRawMakesJobUnderACommaCulture()
        {
            string dir = NewFolder();
            string raw = Write(dir, "nikon.raw",
                "UP,1,,500.000,1000.000,100.000,STN",
                "ST,1,,2,,1.500,0.0000,0.0000",
                "SS,4,1.300,10.500,90.0000,90.0000,10:02:00,FENCE1");
            CultureInfo before = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                global::Utility.NikonRaw.ConvertfromNikonRaw(raw, new TextBox());
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = before;
            }

            AssertAt(Point(ReadJob(Path.Combine(dir, "nikon.mcd")), 4), 510.5, 1000, 100.2);
        }

        /// <summary>
        /// A shot waits for the next record (a later shot to the same target replaces it), so the
        /// shot in the file's last line must still be written.
        /// </summary>
        [Fact]
        public void SokkiaSdrMakesJobWithTheShotOfTheLastLine()
        {
            string dir = NewFolder();
            string sdr = Write(dir, "sok.sdr",
                "00NMSDR33 V04-04.00".PadRight(44) + "1",
                "02TP" + F(1) + F("1000.000") + F("500.000") + F("100.000") + F("1.500") + "STN".PadRight(16),
                "03NM" + F("1.300"),
                "09F1" + F(1) + F(2) + F("10.000") + F("90.0000") + F("0.0000") + "BS".PadRight(16),
                "09F1" + F(1) + F(4) + F("10.000") + F("90.0000") + F("90.0000") + "FENCE1".PadRight(16));

            global::Utility.SokkiaSDR.ConvertfromSDR(sdr, new TextBox());

            MCD_Data job = ReadJob(Path.Combine(dir, "sok.mcd"));
            AssertAt(Point(job, 2), 500, 1010, 100.2);
            AssertAt(Point(job, 4), 510, 1000, 100.2);
        }

        /// <summary>
        /// "FENCE&amp;1" is code FENCE on string 1 with nothing after it, so no comment delimiter
        /// may follow the code.
        /// </summary>
        [Fact]
        public void TdsRawMakesJobWithStringCodesOnly()
        {
            string dir = NewFolder();
            string raw = Write(dir, "tds.raw",
                "OC,OP1,N 1000.000,E 500.000,EL100.000,--STN",
                "LS,HI1.500,HR1.300",
                "BK,OP1,BP2,BS0.0000,BC0.0000",
                "SS,OP1,FP3,AR45.0000,ZE90.0000,SD14.142,--FENCE&1",
                "SS,OP1,FP4,AR90.0000,ZE90.0000,SD10.000,--FENCE&1");

            global::Utility.TDSRawToNFF.ConvertRawFile(raw, new TextBox());

            MCD_Data job = ReadJob(Path.Combine(dir, "tds.mcd"));
            AssertAt(Point(job, 3), 510, 1010, 100.2);
            Assert.Equal("1FENCE", Point(job, 4).code);
            Assert.Single(Layer(job, "FENCE").lines);
        }

        /// <summary>
        /// With the backsight bearing 0 read as 10 on the circle, a shot read at 5 lies at bearing
        /// 355, which the .nff must hold as such.
        /// </summary>
        [Fact]
        public void TdsRawWritesBearingBelowBacksightCircleInRange()
        {
            string dir = NewFolder();
            string raw = Write(dir, "tds.raw",
                "OC,OP1,N 1000.000,E 500.000,EL100.000,--STN",
                "LS,HI1.500,HR1.300",
                "BK,OP1,BP2,BS0.0000,BC10.0000",
                "SS,OP1,FP4,AR5.0000,ZE90.0000,SD10.000,--FENCE&1");

            global::Utility.TDSRawToNFF.ConvertRawFile(raw, new TextBox());

            Assert.Contains("V 4 355 90.0000 10.000 1FENCE", File.ReadAllLines(Path.Combine(dir, "tds.nff")));
        }

        [Fact]
        public void GeodimeterJobMakesJob()
        {
            string dir = NewFolder();
            string job_file = Write(dir, "geo.job", "50=JOBTEST", "2=1", "38=500.000", "37=1000.000", "39=100.000", "3=1.500", "21=0.0000",
                "6=1.300", "5=2", "7=0.0000", "8=90.0000", "9=10.000", "4=BS", "5=3", "7=45.0000", "8=90.0000", "9=14.142", "4=FENCE1");

            global::Utility.JOBtoNFF.ConvertJOBFile(job_file, new TextBox());

            MCD_Data job = ReadJob(Path.Combine(dir, "geo.mcd"));
            AssertAt(Point(job, 2), 500, 1010, 100.2);
            AssertAt(Point(job, 3), 510, 1010, 100.2);
        }

        /// <summary>
        /// With a merge file set, the points join that job; a point number it holds already keeps
        /// its place there.
        /// </summary>
        [Fact]
        public void ManualNffMergesIntoMergeFile()
        {
            string dir = NewFolder();
            string first = Write(dir, "first.nff", "C 1 500 1000 100 STN");
            string more = Write(dir, "more.nff", "C 1 0 0 0 STN", "S 10 520 1020 101 1.5 STN 1 0", "P 1.5", "V 11 0 90 5 1FENCE", "V 12 90 90 5 1FENCE");
            NFFtoMCD.ConvertNFFtoMCD.ConvertToMCD(first, new TextBox());

            global::Utility.NFFtoMCD.MergeFile = Path.Combine(dir, "first.mcd");
            try
            {
                NFFtoMCD.ConvertNFFtoMCD.ConvertToMCD(more, new TextBox());
            }
            finally
            {
                global::Utility.NFFtoMCD.MergeFile = null;
            }

            MCD_Data job = ReadJob(Path.Combine(dir, "first.mcd"));
            Assert.False(File.Exists(Path.Combine(dir, "more.mcd")));
            AssertAt(Point(job, 1), 500, 1000, 100);
            AssertAt(Point(job, 12), 525, 1020, 101);
            Assert.Equal(new uint[] { 1, 10 }, Layer(job, "STN").points.Cast<MCpoint>().Select(p => p.ptno));
        }

        private static string F(object value) => value.ToString().PadLeft(16);
    }
}
