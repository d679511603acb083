/*
 * Builds or refreshes drawing preview images for the files in a folder, or in each subfolder of a
 * folder, and then closes the tool. ToggleSwitch records subfolder mode and a mode string before
 * the tool starts. ToolStart saves the view settings and collects the folders from the func path.
 * For each file it either reuses a cached image whose recorded write time still matches, or
 * renders a new preview through the file-open manager and stores it in the image list. When a file
 * has a position key, the preview is also handed to the DGS manager under that key, or cleared
 * there. The finally block restores the view settings and file managers and shows any collected
 * messages, and then the tool cancels itself.
 */
namespace DrawTools
{
  using System;
  using System.Collections;
  using System.IO;
  using DrawTools.App;
  using Base.Images;

  public class ToolDGSFilePreview : ToolObject
  {

    /// <summary>
    /// Set by the "subfolder" command, cleared by "null", and passed to LoadFolderFiles.
    /// </summary>
    private bool _subFolderMode;
    /// <summary>
    /// Holds the folder being processed; it is first parsed from func and then reassigned on each
    /// pass of the folder loop.
    /// </summary>
    private string _currentFolder = "";
    /// <summary>
    /// Holds the last command that starts with "mode".
    /// </summary>
    private string _currentMode = "";

    public ToolDGSFilePreview(AppManager Appin, string data, int type)
      : base(Appin)
    {
    }

    /// <summary>
    /// Initial update the Object to new settings.
    /// </summary>
    public override void Initial()
    {
      AutoClose = true;       // just open a dialog and exit
      Steps = 0;
      base.Initial();
    }

    /// <summary>
    /// Toggle switch is called in response to a specific command
    /// </summary>
    public override bool ToggleSwitch(DrawAreaControl drawArea, string data)
    {
      if (data == "subfolder")
      {
        _subFolderMode = true;
        return true;
      }
      else if (data == "null")
      {
        _subFolderMode = false;
        return true;
      }
      else if (data.StartsWith("Menu.1"))      // Drawing Menu
      {
        // Drawing menu commands are accepted without changing any state.
        return true;
      }
      else if (data.StartsWith("mode"))
      {
        _currentMode = data;
        return true;
      }
      return base.ToggleSwitch(drawArea, data);
    }

    /// <summary>
    /// ToolStart (this command)
    /// </summary>
    public override void ToolStart(string func, DrawAreaControl drawArea)
    {
      string strMessage = "";
      // The view settings are saved and switched to the open-drawing-file settings here, and the
      // finally block restores them even if an exception occurs.
      this.App.PgmSet.SaveViewSettings();
      this.App.PgmSet.GetViewSettings.Update(CommonSettings.CSconstants.ViewSettingsEdit.OpenDrawingFile);

      try
      {
        bool updateImages = false;
        bool startFileAccess = true;
        ArrayList folders = new ArrayList();

        // repeat this for each drawings folder (CNC, USB patch, etc);
        // only update images files if we are creating new images
        if (func.Contains("*.*"))
        {
          // For func "C:\drw\*.*", Substring gives "C:\drw\" and GetDirectoryName then gives
          // "C:\drw"; if GetDirectoryName returns null, the substring is kept.
          int p = func.IndexOf("*.*");
          _currentFolder = func.Substring(0, p);
          _currentFolder = Path.GetDirectoryName(_currentFolder) ?? _currentFolder;
          if (Directory.Exists(_currentFolder))
          {
            // Only direct subfolders are collected, and the folder itself is processed only when
            // it has no subfolders. updateImages is set whenever the folder exists, so wildcard
            // runs rebuild previews.
            foreach (String folder in Directory.GetDirectories(_currentFolder))
            {
              if (Directory.Exists(folder))
              {
                folders.Add(folder);
              }
            }
            updateImages = true;
          }
          if (folders.Count == 0)
          {
            folders.Add(_currentFolder);
          }
        }
        else
        {
          // Without a wildcard, func is taken as the folder itself and updateImages stays false,
          // so only files that have a position key are processed.
          folders.Add(func);
        }
        base.ToolStart(func, drawArea);
        if (updateImages)
        {
          drawArea.Owner.ShowBalloon("DGS.File.Preview.Build");
          // The older "drawingsfolder" disk entries are cleared once, before the loop, so images
          // written for one folder are not wiped while the next folder is processed.
          Base.Platform.DoEvents(50);       // allow display update
          // clear any older images (first time only); all folders assumed updated together
          this.App.Images.Items().ClearAllDiskEntries("drawingsfolder");
        }

        foreach (string freplay in folders)
        {
          _currentFolder = freplay;
          // Missing folders are skipped; a "not found" message is added unless the path contains
          // "usb".
          if (!Directory.Exists(_currentFolder))
          {
            if (!_currentFolder.Contains("usb"))
            {
              strMessage = strMessage + "Folder: " + _currentFolder + " not found";
            }
            continue;
          }

          drawArea.FileOpenMng.SetPreview(drawArea.DgsMng.CurrentMenu, true);
          string[] files = drawArea.FileOpenMng.LoadFolderFiles(_currentFolder, drawArea.DgsMng.IsData("File.Show.All"), ref strMessage, _subFolderMode);
          int updated = 0;
          if (files != null)
          {
            // The new file managers are set up once, at the first folder that returns a file list;
            // the finally block clears them.
            if (startFileAccess)
            {
              drawArea.FileOpenMng.SetNewFileManagers(drawArea);
              startFileAccess = false;
            }

            foreach (string file in files)
            {
              bool isValid = false;
              BitmapObject bmpPreview = null;
              // Appending ".10" gives the image key an extension; for example "x.dat" becomes
              // "x.dat.10".
              string imageName = file + ".10";          // ensures the a "valid" name which contains an extension
              bool addToMenu = drawArea.DgsMng.IsData("DrawSeperateImagePreview");
              string posKey = drawArea.DgsMng.GetData("File.Preview.Key." + file);
              // A file is processed only if it has a position key or if images are being rebuilt.
              if (!string.IsNullOrEmpty(posKey) || updateImages)
              {
                // reset current files stored
                if (!this.App.Images.Items().ContainsKey(imageName) && this.App.Images.Items().IsFileAvailable(imageName))
                {
                  bmpPreview = null;
                  this.App.Images.Items().SetImage(bmpPreview, imageName, false);        // set as an invalid preview
                  ++updated;
                }

                // A cached image is reused only if its stored write time matches the file's
                // current UTC last write time; otherwise isValid stays false and a new preview is
                // rendered.
                if (this.App.Images.Items().ContainsKey(imageName) &&
                       this.App.Images.Items().IsValidLastWriteTimeUtc(imageName, File.GetLastWriteTimeUtc(file)))
                {
                  bmpPreview = this.App.Images.Items().GetImageObject(imageName);
                  isValid = (bmpPreview != null);
                }

                // Exceptions for a single file are swallowed, so one bad drawing does not stop the
                // remaining files.
                try
                {
                  if (!isValid)
                  {
                    ++updated;
                    bmpPreview = drawArea.FileOpenMng.GetEmptyPreviewBitmap();
                    // The preview is drawn into an empty bitmap and stored only when creation
                    // succeeds, using the addToMenu flag.
                    isValid = drawArea.FileOpenMng.CreatePreview(drawArea, file, bmpPreview, true);
                    if (isValid && (bmpPreview != null))
                    {
                      this.App.Images.Items().SetImage(bmpPreview, imageName, addToMenu);
                    }
                  }
                  if (!string.IsNullOrEmpty(posKey) && !addToMenu)     // cant share same image in this list
                  {
                    // A key gets the bitmap only if the preview is valid and drawable; otherwise
                    // its bitmap data is cleared, so stale previews are removed.
                    if (isValid && (bmpPreview != null) && bmpPreview.IsDrawable())
                    {
                      drawArea.DgsMng.SetBitmapData(posKey, bmpPreview);
                    }
                    else
                    {
                      drawArea.DgsMng.ClearBitmapData(posKey);
                    }
                  }
                }
                catch { }
              }
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Unexpected errors are reported to the application handler, and the finally block still
        // restores the settings.
        this.App.UnhandledException(ex, "ToolDGSFilePreview");
      }
      finally
      {
        // always restore the current files
        drawArea.FileOpenMng.ClearFileManagers(true);
        this.App.PgmSet.RestoreViewSettings();
        if (!string.IsNullOrEmpty(strMessage))
        {
          // All collected folder and load messages are shown together in one balloon.
          drawArea.Owner.ShowBalloon(strMessage);
        }
      }
      // quit the tool;
      ToolCancel(drawArea);
    }

  }

}
