using System.Collections;
using System.IO;
using System.Linq;
using CommonSettings;
using CommonSettings.Files;
using File_MCD;
using File_MCD.ASCII;
using File_MCD.LX;
using JaltaRa.DataRecorder;
using Xunit;

namespace Tests.FileMCD
{
    /// <summary>
    /// An ASCII point file opened as DrawAreaControl.OpenMergeFile_Ascii reads it: the open form's
    /// settings go to the AsciiManager, which reads the file, and MCD.GetAsciiData turns its lines
    /// into observations in metres.
    /// </summary>
    [Collection("Registry")]
    public class AsciiImportTests
    {
        [Fact]
        public void CommaFileInFeetComesInAsPointsInMetres()
        {
            CurrentSettings set = McdJobTests.Settings();
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".csv");
            File.WriteAllLines(path, new[] { "Point,East,North,Height,Code", "12,328.084,656.168,32.8084,TREE", "13,330,660,,FENCE" });

            AsciiManager asciiReader = new AsciiManager(set, "ascii");
            MCD asciimcd = new MCD(new SerializationEventArgs(null, null, path, SaveType.Open, true, true), set);
            UnitManager unitManager = new UnitManager();
            // General page: feet, comma delimited, point east north height code; Points page:
            // default code PT.
            asciiReader.SetProcessingParameters(new[] { "A12rb", "Y", "A24rb", "Y", "A30rb", "Y", "A3010rb", "Y", "B10tb", "PT" });
            asciiReader.SetUnits(unitManager);
            Assert.True(asciiReader.ProcessFile(path));
            ArrayList dataRecords = asciimcd.GetAsciiData(unitManager, asciiReader);

            Observation[] obs = dataRecords.Cast<Observation>().ToArray();
            Assert.Equal(2, obs.Length);
            Assert.Equal((12u, "TREE", true), (obs[0].ptno, obs[0].targetPointCode, obs[0].targetHeightSet));
            Assert.Equal(100.0, obs[0].eastGPS, 4);
            Assert.Equal(200.0, obs[0].northGPS, 4);
            Assert.Equal(10.0, obs[0].heightGPS, 4);
            Assert.False(obs[1].targetHeightSet);
            // The blank height is a column of its own: the code after it stays the point's code.
            Assert.Equal("FENCE", obs[1].targetPointCode);
        }
    }
}
