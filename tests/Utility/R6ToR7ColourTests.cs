using System.Collections;
using System.IO;
using File_MCD;
using Xunit;

namespace Tests.Utility
{
    public class R6ToR7ColourTests
    {
        /// <summary>
        /// Release 6 colour 15 is black: the codefile upgrade gives code 15 the value 0 and
        /// Revert to Release 6 turns 0 back into 15, so R6 to R7 must give 0 too.
        /// </summary>
        [Fact]
        public void ColourFifteenBecomesBlack()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "job.mcd");
            MCD_Data job = new MCD_Data(path) { release = 2, currentlayer = "KERB", MChead = new MCheader(),
                MCfileptlist = new ArrayList(), MCsymbollist = new ArrayList(), MClinestylelist = new ArrayList(), MClayerlist = new ArrayList() };
            job.MClayerlist.Add(new MClayer { name = "KERB", colour = 15, on = 'y', breakline = 'N', plot = 'Y',
                points = new ArrayList(), lines = new ArrayList(), arcs = new ArrayList(), texts = new ArrayList() });
            job.WriteMCDFile();

            global::Utility.MCD6toR7.ConverttoR7(path);

            MCD_Data converted = new MCD_Data(Path.Combine(dir, "job R7.mcd"));
            converted.ReadMCDFile();
            Assert.Equal(0, ((MClayer)converted.MClayerlist[0]).colour);
        }
    }
}
