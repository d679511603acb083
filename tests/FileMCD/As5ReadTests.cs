/*
 * Reads AS5 text into an MCD job by the same call order the program uses, and checks the points,
 * layer, line, arc and text that come out. Read writes the text to a temporary file and drives the
 * reader: head first, then the layer loop, then fresh point lists, then each layer's entities. The
 * settings come from McdJobTests.Settings, and the Registry collection keeps these tests from
 * running in parallel with the other classes in it.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using CommonSettings;
using CommonSettings.Files;
using File_MCD;
using Xunit;

namespace Tests.FileMCD
{
    /// <summary>
    /// An AS5 file opened as DrawAreaControl.OpenFile_AS5 reads it: bracketed sections, each
    /// record a few lines of KEY=value pairs.
    /// </summary>
    [Collection("Registry")]
    public class As5ReadTests
    {
        [Fact]
        public void As5FileOpensWithItsLayerPointsLineArcAndText()
        {
            // Each point is two lines, an ID line and a coordinate line. The trailing empty
            // element makes the joined text end with a line end.
            MCD mcd = Read(string.Join("\r\n",
                "[VERSION]", "5",
                "[LAYERS]", "L=FENCE,SC=1,P1=0,P2=0,T=0",
                "[POINTS]",
                "ID=1,L=FENCE,T=16,P=3", "X=100,Y=200,Z=5,C=FN",
                "ID=2,L=FENCE,T=16,P=3", "X=110,Y=200,Z=6,C=FN",
                "ID=3,L=FENCE,T=0,P=3", "X=110,Y=210,Z=0,C=CEN",
                "ID=4,L=FENCE,T=0,P=3", "X=120,Y=210,Z=0,C=KERB",
                "[LINES]", "L=FENCE,T=0", "P1=1,P2=2",
                "[ARCS]", "L=FENCE,T=0", "P1=2,P2=4", "P3=3,RAD=-10",
                "[TEXT]", "L=FENCE,T=0", "TX=GATE", "X=105,Y=205", "R=60",
                ""));

            // The keys are sorted first, so the check does not depend on the order the point list
            // keeps them in.
            Assert.Equal(new uint[] { 1, 2, 3, 4 }, mcd.MCpointlist.Keys.OrderBy(k => k).ToArray());
            MCfilept p2 = mcd.GetFilePoint(2);
            // Point 2 was written with T=16, and its Z=6 comes back as the float height.
            Assert.Equal((110.0, 200.0, 6f, "FN", true), (p2.east, p2.north, p2.height, p2.code, p2.Contourable()));
            // Point 4 was written with T=0 and is expected not to be contourable, unlike point 2.
            Assert.False(mcd.GetFilePoint(4).Contourable());
            // Four points naming FENCE still leave one layer, because points do not add a layer of
            // their own.
            MClayer lay = Assert.Single(mcd.MClayerlist.Values);
            Assert.Equal("FENCE", lay.name);
            MCline line = Assert.Single(lay.lines);
            Assert.Equal((1u, 2u), (line.from, line.topt));
            // A negative radius turns the arc round: from 4 to 2 about 3.
            MCarc arc = Assert.Single(lay.arcs);
            // The file lists P1=2 and P2=4, and the expected tuple swaps them while the centre
            // stays 3.
            Assert.Equal((4u, 2u, 3u), (arc.from, arc.topt, arc.centre));
            MCtext text = Assert.Single(lay.texts);
            // R=60 comes back as a rotation of 60 unchanged, and the text's X and Y become e and
            // n.
            Assert.Equal(("GATE", 105.0, 205.0, 60.0), (text.str, text.e, text.n, text.rot));
        }

        /// <summary>
        /// A file whose last line has no line end still gives its last record.
        /// </summary>
        [Fact]
        public void As5LastLineWithoutLineEndIsRead()
        {
            // No trailing empty element, so the text stops straight after the last coordinate
            // line.
            MCD mcd = Read(string.Join("\r\n",
                "[VERSION]", "5",
                "[LAYERS]", "L=FENCE,SC=1,P1=0,P2=0,T=0",
                "[POINTS]",
                "ID=1,L=FENCE,T=16,P=3", "X=100,Y=200,Z=5,C=FN",
                "ID=2,L=FENCE,T=16,P=3", "X=110,Y=200,Z=6,C=FN"));

            // Both points are expected, so the record cut off by end of file is kept.
            Assert.Equal(new uint[] { 1, 2 }, mcd.MCpointlist.Keys.OrderBy(k => k).ToArray());
            Assert.Equal((110.0, 200.0), (mcd.GetFilePoint(2).east, mcd.GetFilePoint(2).north));
        }

        /// <summary>The AS5 text read as DrawAreaControl.OpenFile_AS5 reads it: head, layers, then each layer's entities.</summary>
        private static MCD Read(string text)
        {
            CurrentSettings set = McdJobTests.Settings();
            // A random name keeps each run's file apart from others left in the temporary folder.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".as5");
            File.WriteAllText(path, text);

            MCD mcd;
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                SerializationEventArgs e = new SerializationEventArgs(new BinaryFormatter(), stream, path, SaveType.Open, true, true);
                mcd = new MCD(e, set, true);
                // The head's result goes on e so that FileError can judge it, and the assertion
                // message shows LastErrorMessage on failure.
                e.ErrorCode = mcd.GetAS5Head();
                Assert.False(mcd.FileError(e), mcd.LastErrorMessage);
                // The next point number is set before any layer or entity is read.
                mcd.SetNextPointNo(set.NextPointNumber);
                mcd.GetEntityLayers();
                int index = 0;
                // Post-increment asks for layer 0, then 1, and so on. A result of 0 means
                // mcd.layer holds a layer just read, and any other result ends the loop.
                e.ErrorCode = mcd.GetImportFileLayer(index++);
                while (e.ErrorCode == 0)
                {
                    mcd.AddUniqueLayerByName(mcd.layer);
                    // CheckCurrentLayer runs after each layer is added, not once at the end.
                    mcd.CheckCurrentLayer();
                    e.ErrorCode = mcd.GetImportFileLayer(index++);
                }
                // The point lists are made after the layers are in and before any entity is read,
                // so entity reading fills empty lists.
                mcd.NewPointLists();
                foreach (MClayer layert in mcd.MClayerlist.Values)
                {
                    // "POINT" is passed for every layer, yet the lines, arcs and text asserted
                    // above also arrive through this call.
                    mcd.GetImportEntities(layert, "POINT");
                }
            }
            return mcd;
        }
    }
}
