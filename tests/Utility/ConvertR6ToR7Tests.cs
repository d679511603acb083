/*
 * Writes a release 2 job with three layers into a fresh temporary folder, runs the R6 to R7
 * conversion on it, and reads back the "job R7.mcd" that the conversion writes beside the input.
 */
using System.Collections;
using System.IO;
using File_MCD;
using Xunit;

namespace Tests.Utility
{
    public class ConvertR6ToR7Tests
    {
        /// <summary>
        /// Release 6 colour 15 is black: the codefile upgrade gives code 15 the value 0 and
        /// Revert to Release 6 turns 0 back into 15, so R6 to R7 must give 0 too.
        /// </summary>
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
            job.MClayerlist.Add(NewLayer("KERB", 15));
            job.WriteMCDFile();

            global::Utility.MCD6toR7.ConverttoR7(path);

            var converted = new MCD_Data(Path.Combine(dir, "job R7.mcd"));
            converted.ReadMCDFile();
            Assert.Equal(3, converted.release);
            // Layer order is kept. ROADS and _MMIN_CONTOURS both start at colour 2, yet only ROADS
            // is remapped, so the remap depends on the layer name; KERB at 15 must become 0.
            Assert.Equal(0x008000, ((MClayer)converted.MClayerlist[0]).colour);
            Assert.Equal(2, ((MClayer)converted.MClayerlist[1]).colour);
            Assert.Equal(0, ((MClayer)converted.MClayerlist[2]).colour);
        }

        private static MClayer NewLayer(string name, int colour)
        {
            // Only the name and colour are set on the layer that CreateMClayer makes.
            MClayer layer = MClayer.CreateMClayer(false, true);
            layer.name = name;
            layer.colour = colour;
            return layer;
        }
    }
}
