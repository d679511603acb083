/*
 * Inserts a picture file into the drawing as a DrawImage entity, either in a rectangle the user
 * drags out or, if no drag completes before the countdown runs out, in a rectangle taken from the
 * current screen. ToolStart arms a repeating timer, OnMouseDown creates the entity and OnMouseMove
 * drags its far corner. OnMouseUp or timer_Tick then calls InsertImage followed by
 * FinishInsertImage. The count field is zeroed in ToolStart and set to 1 by InsertImage, and both
 * callers check it, so the insert runs at most once per start.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

using ControlBase.CaldeLin;

namespace DrawTools
{
  class ToolImage : ToolObject
  {
    int ticks;
    bool largeImageInsert;
    DrawAreaControl currentdrawArea;
    /// <summary>
    /// count is 0 until InsertImage runs and 1 afterwards. tickLimit is set to 10 by ToolStart, so
    /// the starting value of 1600 matters only before the first start.
    /// </summary>
    int count, tickLimit = 1600;
    string dims = "";
    Base.Drawing.TimerObject timer = Base.Platform.GetTimerObject();

    public ToolImage(DrawTools.App.AppManager Appin)
      : base(Appin)
    {
    }

    public override void Initial()
    {
      AddFirstMenuName("Draw.Image");
      ToolType = 25;
      AutoClose = true;
      Steps = 2;
      timer.Tick += new EventHandler(timer_Tick);
      base.Initial();
    }

    private void timer_Tick(System.Object sender, System.EventArgs e)
    {
      ticks++;
      // With tickLimit 10, this test first passes on the eleventh tick after ToolStart, about 11 ×
      // 1250 interval units. The timer is stopped first so later ticks cannot run this block
      // again.
      if (ticks > tickLimit)
      {
        timer.Stop();
        if (currentdrawArea != null)
        {
          // count is still 0 only if OnMouseUp has not inserted. Without a dragged entity,
          // InsertImage places the image from the screen rectangle.
          if (count == 0) InsertImage(currentdrawArea);
          FinishInsertImage(currentdrawArea);
        }
      }
    }

    public override void ToolStart(string func, DrawAreaControl drawArea)
    {
      base.ToolStart(func, drawArea);
      Ex = func;
      if (Switches.Count == 0)
      {
        AddFormSwitch(drawArea, "90.Cancel.Tool.Image");
      }
      drawArea.StatusMessage("mc.Image.Insert.100.Text");
      timer.SetInterval(1250);
      timer.Start();
      ticks = 0;
      tickLimit = 10;
      currentdrawArea = drawArea;
      count = 0;
      largeImageInsert = false;
    }

    public override bool ToolCancel(DrawAreaControl drawArea)
    {
      timer.Stop();
      return base.ToolCancel(drawArea);
    }

    public override void OnMouseDown(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
    {
      var tpoint = drawArea.BackTrackMouseD(e.Location);

      // Both corners start at the click point through handle 1, and OnMouseMove then drags handle
      // 5 to size the rectangle.
      CurrentEntity = new DrawImage(drawArea, tpoint.X, tpoint.Y);
      CurrentEntity.AddObjectToDrawing();
      CurrentEntity.Front = false;
      CurrentEntity.MoveHandleTo(tpoint, 1);
    }

    public override void OnMouseUp(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
    {
      timer.Stop();
      drawArea.ClearNetRectangle(true);
      // CurrentStep 1 comes from OnMouseMove. If count is already 1, the timer path has inserted
      // and nothing more happens here.
      if (CurrentStep == 1 && CurrentEntity != null && count == 0) 
      {
        InsertImage(drawArea);
        base.OnMouseUp(drawArea, e);
        FinishInsertImage(drawArea);
      }
    }

    private void FinishInsertImage(DrawAreaControl drawArea)
    {
      drawArea.ReDrawAll("update");
      drawArea.ToolCancel();
      if (largeImageInsert)
      {
        drawArea.StatusMessage("mc.Warn.Insert.Image.Text");
        drawArea.JobLogMng.WriteTabbedDateLine(ResourcesBase.PDN_Resources.GetString("mc.Warn.Insert.Image.Text"));
        drawArea.JobLogMng.WriteTabbedDateLine(dims);
      }
      else drawArea.StatusMessage("mc.Image.Insert.110.Text");
      largeImageInsert = false;
      drawArea.ClearSelectedToolKey(Ex);
    }

    private bool InsertImage(DrawAreaControl drawArea)
    {
      count = 1;
      // Starts true so that every path not reaching the undo commit removes the entity, including
      // an empty file name from the dialog.
      bool destroyImage = true;
      DeleteTip(drawArea);
      App.PgmSet.GetViewSettings.DrawImages = true;
      string fileName = drawArea.SelectImagePath();

      if (!string.IsNullOrEmpty(fileName)) // dialog was used and validated
      {
        // On the timer path no entity exists yet, so the first two points of the screen world
        // rectangle become its two corners.
        if (CurrentEntity == null)
        {
          var List = drawArea.DcmMng.GetScreenWorldRectangle(4);
          CurrentEntity = new DrawImage(drawArea,
            List[0].X,
            List[0].Y);
          CurrentEntity.AddObjectToDrawing();
          CurrentEntity.Front = false;
          CurrentEntity.MoveHandleTo(List[1], 5);
        }
        if ((CurrentEntity != null) && (CurrentEntity is DrawImage))
        {
          DrawImage entity = (DrawImage)CurrentEntity;
          entity.ClearImages(App.Images.Items(), Path.GetFileNameWithoutExtension(fileName));
          if (!entity.SetPrimaryImage(App.Images.Items(), fileName, drawArea.DocMng == null ? "" : drawArea.DocMng.FileName))
          {
            DisplayMessage(drawArea, "mc.Error.Insert.Image.Text");
            entity.Visible = false;      // if no image, this will be removed &
            destroyImage = true;
          }
          else
          {
            dims = entity.ResizeImage(true);
            entity.TextType |= File_MCD.MC_Constants.TextImageAttributeEnum.ForceSmall;
            if (entity.SetTextDetail())
            {
              using (UndoRedoManager.StartAndLock(drawArea.DrawingLock(), "NewImage"))
              {
                entity.AddObjectToMCLayer();
                UndoRedoManager.CommitAndUnlock(drawArea.DrawingUnLock());
                destroyImage = false;
              }
              if (!string.IsNullOrEmpty(dims)) largeImageInsert = true;
            }
          }
        }
      }
      // On failure the entity is destroyed, the cancel switch is toggled and a delayed rebuild is
      // posted. On success only the reference is dropped, so the stored entity is no longer
      // treated as the tool's preview.
      if (destroyImage)
      {
        DestroyCurrentEntity();
        ToggleSwitch(drawArea, "Cancel");
        drawArea.PostCommandRebuildDelay();
      }
      else CurrentEntity = null;
      return true;
    }

    public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
    {
      SetCursor(drawArea);
      var tpoint = drawArea.BackTrackMouseD(e.Location);
      CurrentStep = 1;
      // Holding the left button resizes through handle 5. Otherwise the insert hint follows the
      // pointer.
      if (e.Button == Base.Drawing.MouseButtons.Left && CurrentEntity != null)
      {
        CurrentEntity.MoveHandleTo(tpoint, 5);
        DeleteTip(drawArea);
      }
      else DisplayTip(drawArea, ResourcesBase.PDN_Resources.GetString("mc.Image.Insert.100.Text"), tpoint);
      base.OnMouseMove(drawArea, e);
    }
  }
}
