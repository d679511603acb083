/*
 * Erases every entity on the active layer after a yes/no confirmation; this one-step tool does all
 * its work in ToolStart. The count returned by SelectInLayer decides the path: negative shows the
 * frozen-layer message, zero the empty-layer message, and a positive count asks for confirmation.
 * Deletion and removal run inside one undo transaction, and a second SelectInLayer afterwards
 * reports any entities that remain.
 */
using Base;
using ControlBase;
using ControlBase.CaldeLin;
using ResourcesBase;

namespace DrawTools
{
    class ToolEraseLayer : ToolObject
    {
        public ToolEraseLayer(App.AppManager Appin) : base(Appin)
        {
        }

        public override void Initial()
        {
            Steps = 1;
            ToolType = 71;
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStart(func, drawArea);

            // Clearing every selection first makes the following count reflect this layer alone.
            drawArea.LayerMng.UnSelectAll();
            Layer tl = drawArea.TheLayers[drawArea.ActiveLayerIndex()];
            if (tl != null)
            {
                string sname = tl.LayerNameInternal;
                long cID = tl.ID;

                int ptsnos = drawArea.LayerMng.SelectInLayer(tl);

                drawArea.ReDrawAll();
                if (ptsnos < 0)
                {
                    Base.MessageBox.Show(PDN_Resources.GetString("mc.Erase.Current.Layer.Frozen"));
                    return;
                }
                else if (ptsnos == 0)
                {
                    Base.MessageBox.Show(PDN_Resources.GetString("mc.Erase.Current.Layer.02"));
                    return;
                }
                else
                {
                    if (Base.MessageBox.AskYesNo(PDN_Resources.GetString("mc.Erase.Current.Layer.01")))
                    {
                        using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "EraseCurrentLayer"))
                        {
                            drawArea.DeleteInLayer(tl);

                            drawArea.RemoveDeletedEntities();
                            UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                        }
                        drawArea.ReDrawAll();
                        // Re-selecting after removal counts what DeleteInLayer left on the layer;
                        // any remainder triggers the third message.
                        ptsnos = drawArea.LayerMng.SelectInLayer(tl);
                        if (ptsnos > 0)
                        {
                            DisplayMessage(drawArea, "mc.Erase.Current.Layer.03");
                        }
                    }
                }
            }
        }
    } // end class
} // end namespace 
