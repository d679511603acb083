using ControlBase.CaldeLin;
using File_MCD;
using Xunit;

namespace Tests.Controls
{
    [Collection("Controls")]
    public class UndoRedoTests
    {
        public UndoRedoTests()
        {
            UndoRedoManager.ClearHistory();
        }

        /// <summary>
        /// Edit > Undo takes back a command's changes to a layer of the job (its fields and its
        /// point list, and a point in it); Edit > Redo applies them again.
        /// </summary>
        [Fact]
        public void LayerChangeUndoesAndRedoes()
        {
            MClayer layer = MClayer.CreateMClayer(true, true);
            layer.name = "BOUNDARY";
            layer.colour = 1;
            layer.points.Add(MCpoint.CreateMCpoint(true, 1, 10));

            using (UndoRedoManager.Start("Layer.Edit"))
            {
                layer.name = "KERB";
                layer.colour = 3;
                layer.points[0].ptno = 5;
                layer.points.Add(MCpoint.CreateMCpoint(true, 2, 11));
                UndoRedoManager.Commit();
            }

            UndoRedoManager.Undo();
            Assert.Equal(("BOUNDARY", 1, 1, 1u), (layer.name, layer.colour, layer.points.Count, layer.points[0].ptno));
            UndoRedoManager.Redo();
            Assert.Equal(("KERB", 3, 2, 5u), (layer.name, layer.colour, layer.points.Count, layer.points[0].ptno));
        }

        /// <summary>
        /// A command started inside an open one joins it: one step of the history.
        /// </summary>
        [Fact]
        public void StartInsideACommandJoinsIt()
        {
            UndoRedo<int> value = new UndoRedo<int>(1);
            using (UndoRedoManager.Start("Outer"))
            {
                value.Value = 2;
                using (UndoRedoManager.Start("Inner"))
                {
                    value.Value = 3;
                    UndoRedoManager.Commit();
                }
                Assert.True(UndoRedoManager.IsCommandActive);
                UndoRedoManager.Commit();
            }

            Assert.Equal(new[] { "Outer" }, UndoRedoManager.UndoCommands);
            UndoRedoManager.Undo();
            Assert.Equal(1, value.Value);
        }

        /// <summary>
        /// A block left without Commit (an exception, or an explicit Cancel as the tools do) puts
        /// the members back and leaves nothing to undo; the next command is recorded as usual.
        /// </summary>
        [Fact]
        public void CancelledCommandPutsMembersBack()
        {
            UndoRedo<string> value = new UndoRedo<string>("a");
            UndoRedoList<int> list = new UndoRedoList<int>();
            using (UndoRedoManager.Start("Left"))
            {
                value.Value = "b";
                list.Add(1);
            }
            using (UndoRedoManager.Start("Cancelled"))
            {
                value.Value = "c";
                UndoRedoManager.Cancel();
            }
            Assert.Equal("a", value.Value);
            Assert.Empty(list);
            Assert.False(UndoRedoManager.IsCommandActive);
            Assert.False(UndoRedoManager.CanUndo);

            using (UndoRedoManager.Start("Next"))
            {
                value.Value = "d";
                UndoRedoManager.Commit();
            }
            UndoRedoManager.Undo();
            Assert.Equal("a", value.Value);
        }

        /// <summary>
        /// Insert, Remove and Clear of an undo list are undone and redone step by step; a list of
        /// a layer made without undo keeps its changes.
        /// </summary>
        [Fact]
        public void ListInsertRemoveAndClearUndo()
        {
            UndoRedoList<string> list = new UndoRedoList<string> { "a", "b" };
            MClayer plain = MClayer.CreateMClayer(false, true);
            using (UndoRedoManager.Start("Insert"))
            {
                list.Insert(1, "x");
                list.Remove("a");
                plain.points.Add(MCpoint.CreateMCpoint(false, 1, 1));
                UndoRedoManager.Commit();
            }
            using (UndoRedoManager.Start("Clear"))
            {
                list.Clear();
                UndoRedoManager.Commit();
            }

            UndoRedoManager.Undo();
            Assert.Equal(new[] { "x", "b" }, list);
            UndoRedoManager.Undo();
            Assert.Equal(new[] { "a", "b" }, list);
            Assert.Single(plain.points);
            UndoRedoManager.Redo();
            UndoRedoManager.Redo();
            Assert.Empty(list);
        }
    }
}
