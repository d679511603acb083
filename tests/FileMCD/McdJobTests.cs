/*
 * Round-trips a two-layer job through the .mcd format. NewJob builds the job in memory, Save
 * writes it step by step, and Open reads it back in the same order: head, points, symbols, then
 * layers. The tests compare what comes back with what went in, read the same file with Utility's
 * MCD_Data reader, and let that reader rewrite the file before the main program opens it again.
 * Settings gives each test its CurrentSettings, and the DXF and ASCII import tests call it as
 * well. A last test checks MCheader screen scaling on its own.
 */
using System.Collections;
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
    /// The .mcd job as the main program saves it (DrawAreaControl.SaveFile_MCD through MCDManager)
    /// and opens it (DrawAreaControl.OpenFile_MCD), and the same file in Utility's reader.
    /// </summary>
    [Collection("Registry")]
    public class McdJobTests
    {
        /// <summary>
        /// The program's settings as it starts them, leaving the user's registry as it was.
        /// </summary>
        internal static CurrentSettings Settings()
        {
            // The platform is set before CurrentSettings is constructed, and construction happens
            // inside the backup's using block. The returned object outlives the backup, which is
            // disposed once the constructor has run.
            global::Base.Platform.SetPlatform(new global::Base.PlatformWin());
            using (new Tests.Settings.RegistryBackup())
            {
                return new CurrentSettings();
            }
        }

        /// <summary>
        /// A job with two layers: points 1-4, a line 1-2, an arc 2-3 about 4 and two texts, and
        /// on the second layer point 4.
        /// </summary>
        internal static MCD NewJob(CurrentSettings set)
        {
            // A new job: MCDManager.CreateMCD over no file.
            MCD mcd = new MCD(new SerializationEventArgs(false), set, true);
            mcd.NewPointLists();
            // The arguments are east, north, height, a flag and the code. The flag is what
            // Contourable reports after reopening: true for points 1 and 2, false for point 3.
            mcd.SaveMCPoint(1, MCfilept.CreateMCfilept(false, 1000.5, 2000.25, 10.5f, true, 0, "FENCE"));
            mcd.SaveMCPoint(2, MCfilept.CreateMCfilept(false, 1010, 2000, 11f, true, 0, "FENCE"));
            mcd.SaveMCPoint(3, MCfilept.CreateMCfilept(false, 1020, 2010, 12f, false, 0, "KERB"));
            mcd.SaveMCPoint(4, MCfilept.CreateMCfilept(false, 1010, 2010, -999f, false, 0, "CEN"));

            MClayer lay = MClayer.CreateMClayer(false, true);
            lay.SetNameAndDefaults("SURVEY");
            lay.colour = 5;
            mcd.AddUniqueLayerByName(0, lay);
            // Every layer element takes its id from the job's NextId, so the ids stay unique
            // across both layers.
            lay.AddPoint(mcd.NextId(), 1, true);
            lay.AddPoint(mcd.NextId(), 2, true);
            lay.AddPoint(mcd.NextId(), 3, true);
            lay.AddLine(mcd.NextId(), -1, 1, 2);
            // The arc's point arguments are from, centre and to: point 2 is the start, 4 the
            // centre and 3 the end, as the open test reads back.
            lay.AddArc(mcd.NextId(), -1, 2, 4, 3);
            lay.AddText(mcd.NextId(), -1, 1005, 2005, "Boundary fence", null, "Middle Centre", 2.5f, 0.5f, 0);
            // Null arguments do not come back as null. On reopening, this text's justification
            // reads Bottom Left and the first text's font reads Arial.
            lay.AddText(mcd.NextId(), -1, 1015, 2015, "Kerb", null, null, 1.5f, 0f, 0);

            MClayer other = MClayer.CreateMClayer(false, true);
            other.SetNameAndDefaults("CENTRES");
            // Point 4 also belongs to SURVEY as the arc centre, so two layers refer to the same
            // point.
            mcd.AddUniqueLayerByName(0, other);
            other.AddPoint(mcd.NextId(), 4, true);
            return mcd;
        }

        /// <summary>
        /// DrawAreaControl.SaveFile_MCD: PrepareFileStream, MCDManager.SaveMCDFile_Initial and
        /// SaveMCDFile_Main.
        /// </summary>
        internal static void Save(MCD mcd, CurrentSettings set, string path)
        {
            // FileMode.Create empties an existing file, so saving twice to one path leaves only
            // the last job.
            using (Stream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
            {
                SerializationEventArgs e = new SerializationEventArgs(new BinaryFormatter(), stream, path, SaveType.Save, false, true);
                mcd.PrepareFileStream(e);
                mcd.release = set.MCD_RELEASE;
                mcd.currentlayer = "SURVEY";
                // The head records the point count, and Open reads exactly this many points after
                // the head. A count that differs from the points actually written would throw
                // every later read out of step.
                mcd.filesizepoints = (uint)mcd.MCpointlist.Count;
                // The reject list is empty, so the head is given a reject count of 0 and
                // SavePointsAndSymbols is given no rejects.
                SortedList rejects = new SortedList();
                mcd.WriteHead(rejects.Count);
                mcd.SavePointsAndSymbols(rejects);
                foreach (MClayer lay in mcd.MClayerlist.Values)
                {
                    // Layers marked RejectThisLayer are left out of the file entirely.
                    if (!lay.RejectThisLayer)
                    {
                        mcd.WriteLayer(lay, 1024, 512, "__IMG__");
                    }
                }
                // SaveFinal runs last, inside the using block, before the stream is closed.
                mcd.SaveFinal();
            }
        }

        /// <summary>
        /// DrawAreaControl.OpenFile_MCD with MCDManager.CreateMCD on a program without a job yet.
        /// </summary>
        internal static MCD Open(CurrentSettings set, string path)
        {
            using (Stream stream = new FileStream(path, FileMode.Open, FileAccess.Read))
            {
                SerializationEventArgs e = new SerializationEventArgs(new BinaryFormatter(), stream, path, SaveType.Open, true, true);
                // Reading starts from the beginning of the stream wherever it was left, since the
                // head is expected first.
                e.SerializationStream.Seek(0L, SeekOrigin.Begin);
                MCD mcd = new MCD(e, set, true);
                mcd.NewPointLists();
                e.ErrorCode = mcd.ReadMcdHead();
                Assert.False(mcd.FileError(e), mcd.LastErrorMessage);
                for (uint i = 0; i < mcd.filesizepoints; i++)
                {
                    // ReadSinglePoint leaves its point in mcd.currentPoint and its number in
                    // mcd.ptno, and the list is keyed by that number.
                    e.ErrorCode = mcd.ReadSinglePoint();
                    mcd.MCpointlist.Add(mcd.ptno, mcd.currentPoint);
                    if (e.ErrorCode > 0)
                    {
                        break;
                    }
                }
                e.ErrorCode = mcd.ReadAllSymbols();
                // Symbols are read after all the points, then ResetAllPointSymbols runs over the
                // points.
                mcd.ResetAllPointSymbols();
                Assert.False(mcd.FileError(e), mcd.LastErrorMessage);
                // Layers and their elements come last, after the points they refer to are already
                // in the list.
                mcd.ReadLayerAndLayerData(e);
                return mcd;
            }
        }

        [Fact]
        public void SavedJobOpensWithTheSamePointsLinesArcsAndTexts()
        {
            CurrentSettings set = Settings();
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mcd");
            Save(NewJob(set), set, path);

            MCD back = Open(set, path);

            Assert.Equal(set.MCD_RELEASE, back.release);
            Assert.Equal("SURVEY", back.currentlayer);
            // The keys are sorted before comparing, so the order of MCpointlist is not part of the
            // check.
            Assert.Equal(new uint[] { 1, 2, 3, 4 }, back.MCpointlist.Keys.OrderBy(k => k).ToArray());
            MCfilept p1 = back.GetFilePoint(1);
            Assert.Equal(1000.5, p1.east);
            Assert.Equal(2000.25, p1.north);
            Assert.Equal(10.5f, p1.height);
            Assert.Equal("FENCE", p1.code);
            // Points 1 and 3 were created with the flag set true and false, and Contourable
            // reports exactly that.
            Assert.True(p1.Contourable());
            Assert.False(back.GetFilePoint(3).Contourable());
            Assert.Equal("KERB", back.GetFilePoint(3).code);

            MClayer lay = back.GetMCLayerByName("SURVEY");
            Assert.Equal(5, lay.colour);
            Assert.Equal(new uint[] { 1, 2, 3 }, lay.points.Select(p => p.ptno).ToArray());
            MCline line = Assert.Single(lay.lines);
            Assert.Equal((1u, 2u), (line.from, line.topt));
            MCarc arc = Assert.Single(lay.arcs);
            Assert.Equal((2u, 3u, 4u), (arc.from, arc.topt, arc.centre));
            Assert.Equal(2, lay.texts.Count);
            MCtext text = lay.texts[0];
            Assert.Equal("Boundary fence", text.str);
            Assert.Equal((1005.0, 2005.0, 2.5, 0.5), (text.e, text.n, text.ht, text.rot));
            Assert.Equal("Middle Centre", text.justify);
            Assert.Equal("Arial", text.font);
            Assert.Equal("Kerb", lay.texts[1].str);
            Assert.Equal("Bottom Left", lay.texts[1].justify);

            Assert.Equal(new uint[] { 4 }, back.GetMCLayerByName("CENTRES").points.Select(p => p.ptno).ToArray());
        }

        /// <summary>
        /// One format, two programs: the file the main program saves is what Utility's
        /// MCD_Data.ReadMCDFile reads.
        /// </summary>
        [Fact]
        public void SavedJobReadsInUtilityReader()
        {
            CurrentSettings set = Settings();
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mcd");
            Save(NewJob(set), set, path);

            MCD_Data job = new MCD_Data(path);
            job.ReadMCDFile();

            // The reader's ptno is 4 after reading four points numbered 1 to 4.
            Assert.Equal(4u, job.ptno);
            // Utility's reader keeps untyped lists, so each list is cast before it is searched.
            MCfilept p2 = job.MCfileptlist.Cast<MCfilept>().Single(p => p.ptno == 2);
            Assert.Equal((1010.0, 2000.0, 11f, "FENCE"), (p2.east, p2.north, p2.height, p2.code));
            MClayer lay = job.MClayerlist.Cast<MClayer>().Single(l => l.name == "SURVEY");
            Assert.Equal(3, lay.points.Count);
            Assert.Equal(2u, lay.lines.Cast<MCline>().Single().topt);
            Assert.Equal(4u, lay.arcs.Cast<MCarc>().Single().centre);
            Assert.Equal(new[] { "Boundary fence", "Kerb" }, lay.texts.Cast<MCtext>().Select(t => t.str).ToArray());
            Assert.Single(job.MClayerlist.Cast<MClayer>(), l => l.name == "CENTRES");
        }

        /// <summary>
        /// Utility's jobs read a job and write it again (MCD6toR7, Repair); the main program then
        /// opens what Utility wrote, symbols and all.
        /// </summary>
        [Fact]
        public void JobRewrittenByUtilityOpensInTheMainProgram()
        {
            CurrentSettings set = Settings();
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".mcd");
            MCD mcd = NewJob(set);
            MCsymbol tree = MCsymbol.CreateMCsymbol(false);
            tree.name = "TREE";
            // The symbol is a cross built from two segments, (-1,0) to (1,0) and (0,-1) to (0,1).
            tree.lines.Add(MClinesym.CreateMClinesym(false, -1, 0, 1, 0));
            tree.lines.Add(MClinesym.CreateMClinesym(false, 0, -1, 0, 1));
            mcd.AddUniqueSymbol(MC_Constants.SymbolType.Symbol, tree);
            Save(mcd, set, path);

            MCD_Data job = new MCD_Data(path);
            job.ReadMCDFile();
            // The rewrite goes to the same path, so Open below reads only what Utility wrote.
            job.WriteMCDFile();
            MCD back = Open(set, path);

            MCsymbol sym = (MCsymbol)Assert.Single(back.MCsymbollist.Cast<MCsymbol>());
            Assert.Equal("TREE", sym.name);
            Assert.Equal(2, sym.lines.Count);
            // The second segment's last number, 1, comes back as nt.
            Assert.Equal(1.0, sym.lines[1].nt, 9);
            Assert.Equal(4, back.MCpointlist.Count);
            MClayer lay = back.GetMCLayerByName("SURVEY");
            Assert.Equal((1, 1, 2), (lay.lines.Count, lay.arcs.Count, lay.texts.Count));
        }

        /// <summary>
        /// A factor of 1 or more narrows the screen to 1/factor of its size about its centre.
        /// </summary>
        [Fact]
        public void ScreenByFactorTwoIsHalfAsWideAboutTheCentre()
        {
            MCheader head = new MCheader();
            // SetScreen takes minimum east, maximum east, minimum north and maximum north.
            head.SetScreen(0, 100, 0, 50);
            head.SetScreenExtentsByPercentage(2.0);
            // With factor 2, the width of 100 becomes 50 about centre 50, giving 25 to 75. The
            // height of 50 becomes 25 about centre 25, giving 12.5 to 37.5.
            Assert.Equal((25.0, 75.0, 12.5, 37.5), (head.smine, head.smaxe, head.sminn, head.smaxn));
        }
    }
}
