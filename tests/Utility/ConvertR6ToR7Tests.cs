using System.Collections;
using System.IO;
using File_MCD;
using Xunit;

namespace Tests.Utility
{
    public class ConvertR6ToR7Tests
    {
        [Fact]
        public void ConvertR6ToR7WritesRelease3JobWithRemappedLayerColours()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "job.mcd");
            var job = new MCD_Data(path) { release = 2, currentlayer = "ROADS", MChead = new MCheader(),
                MCfileptlist = new ArrayList(), MCsymbollist = new ArrayList(), MClinestylelist = new ArrayList(), MClayerlist = new ArrayList() };
            job.MClayerlist.Add(NewLayer("ROADS", 2));
            job.MClayerlist.Add(NewLayer("_MMIN_CONTOURS", 2));
            job.WriteMCDFile();

            global::Utility.MCD6toR7.ConverttoR7(path);

            var converted = new MCD_Data(Path.Combine(dir, "job R7.mcd"));
            converted.ReadMCDFile();
            Assert.Equal(3, converted.release);
            Assert.Equal(0x008000, ((MClayer)converted.MClayerlist[0]).colour);
            Assert.Equal(2, ((MClayer)converted.MClayerlist[1]).colour);
        }

        private static MClayer NewLayer(string name, int colour)
        {
            return new MClayer { name = name, colour = colour, on = 'y', breakline = 'N', plot = 'Y',
                points = new ArrayList(), lines = new ArrayList(), arcs = new ArrayList(), texts = new ArrayList() };
        }
    }
}
