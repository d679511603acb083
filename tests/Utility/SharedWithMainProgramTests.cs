using System.Collections;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using File_MCD;
using Xunit;
using static Tests.Utility.UtilityJobFiles;

namespace Tests.Utility
{
    /// <summary>
    /// What the Utility shares with the main program: the point selections of a job the main
    /// program's writer saves, the field-data settings key, and Read DXF's polyline arcs.
    /// </summary>
    [Collection("Utility jobs")]
    public class SharedWithMainProgramTests
    {
        /// <summary>
        /// A selection "NORTH" of points 1 to 3, as the main program names and saves it, is
        /// listed by Point Selection Union.
        /// </summary>
        [Fact]
        public void PointSelectionUnionListsSelectionSavedByMainProgram()
        {
            string path = Path.Combine(NewFolder(), "job.mcd");
            MCD_Data job = new MCD_Data(path) { release = 3, currentlayer = "0", MChead = new MCheader(),
                MCfileptlist = new ArrayList(), MCsymbollist = new ArrayList(), MClinestylelist = new ArrayList(), MClayerlist = new ArrayList() };
            MClayer selection = MClayer.CreateMClayer(false, true);
            selection.name = MC_Convert.FullLayerRangeName("NORTH");
            selection.system = true;
            selection.lines.Add(new MCline { from = 1, topt = 3 });
            job.MClayerlist.Add(selection);
            job.WriteMCDFile();

            using (global::Utility.PointSelectionUnionForm union = new global::Utility.PointSelectionUnionForm(path))
            {
                Assert.Equal(new object[] { "NORTH" }, union.Controls.OfType<CheckedListBox>().Single().Items.Cast<object>());
            }
        }

        /// <summary>
        /// Convert R6 to R7 turns a release 6 range layer into a selection the main program lists.
        /// </summary>
        [Fact]
        public void ConvertR6ToR7GivesSelectionTheMainProgramLists()
        {
            string dir = NewFolder();
            MCD_Data job = new MCD_Data(Path.Combine(dir, "job.mcd")) { release = 2, currentlayer = "0", MChead = new MCheader(),
                MCfileptlist = new ArrayList(), MCsymbollist = new ArrayList(), MClinestylelist = new ArrayList(), MClayerlist = new ArrayList() };
            MClayer range = MClayer.CreateMClayer(false, true);
            range.name = "__RANGE__NORTH";
            job.MClayerlist.Add(range);
            job.WriteMCDFile();

            global::Utility.MCD6toR7.ConverttoR7(job.fileName);

            MClayer converted = (MClayer)ReadJob(Path.Combine(dir, "job R7.mcd")).MClayerlist[0];
            Assert.True(MC_Convert.IsLayerRangeName(converted.name, true));
            Assert.Equal("NORTH", MC_Convert.ShortLayerRangeName(converted.name));
        }

        /// <summary>
        /// A suffix set in the main program's field-data settings is what the Utility's Parameters
        /// shows.
        /// </summary>
        [Fact]
        public void ParametersShowsTheMainProgramsFieldDataSettings()
        {
            global::Base.Platform.SetPlatform(new global::Base.PlatformWin());
            CommonSettings.CurrentSettingsFieldData fieldData = new CommonSettings.CurrentSettingsFieldData();
            fieldData.Load();
            try
            {
                fieldData.CodeSuffix = "Suffix";
                fieldData.Final();

                using (global::Utility.ParametersForm parameters = new global::Utility.ParametersForm())
                {
                    Assert.Equal("Suffix", parameters.Controls.OfType<ComboBox>().Single().SelectedItem);
                }
            }
            finally
            {
                fieldData.CodeSuffix = "Prefix";
                fieldData.Final();
            }
        }

        /// <summary>
        /// A circle drawn as two polyline arcs of bulge 1 gets its radius (half the chord) and
        /// its centre (the chord's midpoint).
        /// </summary>
        [Fact]
        public void ReadDxfGivesSemicircleArcsTheirRadiusAndCentre()
        {
            string dir = NewFolder();
            string dxf = Write(dir, "circle.dxf", Dxf("0 LWPOLYLINE 8 RING 90 2 70 1 10 100 20 200 42 1 10 110 20 200 42 1"));

            Assert.True(global::Utility.netDXF.ConvertDXF(dxf));

            MCD_Data job = ReadJob(Path.Combine(dir, "circle.mcd"));
            MCarc[] arcs = job.MClayerlist.Cast<MClayer>().SelectMany(l => l.arcs.Cast<MCarc>()).ToArray();
            Assert.Equal(2, arcs.Length);
            Assert.All(arcs, a => AssertAt(Point(job, a.centre), 105, 200, 0));
        }
    }
}
