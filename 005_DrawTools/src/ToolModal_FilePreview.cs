/*
 * Runs a modal dialog that shows preview images of drawing files page by page and opens the file
 * the user picks. ToolStart resets the paging state, passes the data folder to the form and shows
 * the form. Each command from the form reaches NewEntity, which reads the command, the folder and
 * the file from the form's GetFunction array. Next, Previous, Data, Other and MRU load a page
 * through GetPreviewBitmaps, which advances currentPosition and sets showMore/showLess. Open
 * passes the file to the document manager and ends the tool.
 */
using System;
using System.Collections;

using File_MCD;
using CommonSettings;
using JaltaRa;
using Base;
using Base.Images;

namespace DrawTools
{
    internal class ToolModal_FilePreview : ToolModal
    {
        /// <summary>
        /// Index into the current file list of the next entry to read; GetPreviewBitmaps reads and
        /// updates it.
        /// </summary>
        int currentPosition = 0;
        bool showMore = false;
        bool showLess = false;

        /// <summary>
        /// Last listing command given to ChangeCommand; switching to a different one restarts
        /// paging at the first file.
        /// </summary>
        string lastCommand = "";

        public ToolModal_FilePreview(DrawTools.App.AppManager Appin, string data, int type)
            : base(Appin, data, type)
        {
            this.Steps = 1;
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            base.ToolStartModal(func, drawArea);

            this.currentPosition = 0;
            this.lastCommand = "";
            this.showMore = false;
            this.showLess = false;

            this.InputForm = null;
            if (!ValidInputForm())
            {
                this.InputForm = drawArea.FormFactory.CreateForm(ToolType, this.ex);
            }

            // A missing data folder only triggers a warning; the path is still passed to the form.
            string path = this.App.PgmSet.GetGeneralSettings.DataFiles;
            if (!System.IO.Directory.Exists(path))
            {
                MessageBox.Show("Please review the Data and Support file paths. (Tools - Options)");
            }
            this.InputForm.SetExtraData("Path", new string[] { path });

            this.InputForm.ShowViewDialog(drawArea.Owner);

            // Runs after ShowViewDialog returns and releases the form.
            this.DestroyInputForm();
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            return base.ToolCancel(drawArea);
        }

        public override bool InputChanged(DrawAreaControl drawArea, String[] data)
        {
            this.FocusOnError = false;
            return this.GetInputData(drawArea, data);
        }

        public override bool ToggleSwitch(DrawAreaControl drawArea, String functionName)
        {
            if (ValidInputForm())
            {
                InputForm.SetSwitch(functionName, true);
            }
            return true;
        }

        public override bool NewEntity(DrawAreaControl drawArea, String[] data)
        {
            if (GetInputData(drawArea, data) && ValidInputForm())
            {
                bool openDo = false;

                string pagesize = this.InputForm.GetExtraData("PageSize");
                bool showBackups = Utility.IsTrue(this.InputForm.GetExtraData("ShowBackups"));

                ArrayList allData = this.InputForm.GetArrayData("GetFunction");
                // allData[0] is the command, allData[1] the folder and allData[2] the file to
                // open. Next and Previous leave lastCommand unchanged, so they page on from
                // currentPosition.
                if (allData[0].ToString() == "Next" || allData[0].ToString() == "Previous")
                {
                    this.InputForm.SetArrayData("Load", this.GetPreviewBitmaps(drawArea, allData[1].ToString(), pagesize, null, allData[0].ToString(), showBackups, false));
                }
                else if (allData[0].ToString() == "Open")
                {
                    openDo = true;
                    drawArea.DocMng.NextJobToOpen = allData[2].ToString();
                    // The file is left in NextJobToOpen for the posted File.Open.Next command.
                    this.PostCommand(drawArea, "File.Open.Next", true);
                }
                else if (allData[0].ToString() == "MRU")
                {
                    this.ChangeCommand(allData[0].ToString());
                    // No page size is passed for MRU, so GetSteps returns 999999 and the whole
                    // list fits in one page.
                    this.currentPosition = 0;
                    this.InputForm.SetExtraData("MRU");
                    this.InputForm.SetArrayData("Load", this.GetPreviewBitmaps(drawArea, null, null, drawArea.Owner.GetArrayData("GetMRUList"), null, false, false));
                }
                else if (allData[0].ToString() == "Data" || allData[0].ToString() == "Other")
                {
                    this.ChangeCommand(allData[0].ToString());
                    this.InputForm.SetArrayData("Load", this.GetPreviewBitmaps(drawArea, allData[1].ToString(), pagesize, null, null, showBackups, false));

                    // The flags were just set by GetPreviewBitmaps for this page.
                    if (this.showMore)
                    {
                        this.InputForm.SetExtraData("ShowMore");
                    }
                    else if(this.showLess)
                    {
                        this.InputForm.SetExtraData("ShowLess");
                    }
                    else
                    {
                        this.InputForm.SetExtraData("MRU");
                    }
                }

                // On Open, helper options are saved and the tool is cancelled instead of showing
                // the form again.
                if (openDo)
                { 
                    // do it this way for flashing reasons
                    this.InputForm.SendCommand("InputForm.SaveHelperOptions");
                    this.ToolCancel(drawArea);
                }
                else
                {
                    this.InputForm.SendCommand("Show");
                }
            }

            return true;
        }

        private void ChangeCommand(string command)
        {
            if(command != this.lastCommand)
            {
                this.currentPosition = 0;
            }

            this.lastCommand = command;
        }

        /// <summary>
        /// Maps the page-size choice to previews per page: "0" gives 5, "1" gives 10, "2" gives 20,
        /// and anything else, including null, gives 999999.
        /// </summary>
        private int GetSteps(string page)
        {
            if(page == "0")
            {
                return 5;
            }
            else if (page == "1")
            {
                return 10;
            }
            else if (page == "2")
            {
                return 20;
            }
            else
            {
                return 999999;
            }
        }

        /// <summary>
        /// View settings are saved first and restored in the finally block, which also clears the
        /// file managers, whether or not loading fails.
        /// </summary>
        private ArrayList GetPreviewBitmaps(DrawAreaControl drawArea, string folder, string page, ArrayList files, string command, bool backups, bool subfolder)
        {
            ArrayList bitmaps = new ArrayList();

            string[] sfiles = null;
            string title1 = "";

            this.App.PgmSet.SaveViewSettings();
            this.App.PgmSet.GetViewSettings.Update(CSconstants.ViewSettingsEdit.Save);

            try
            {
                drawArea.FileOpenMng.SetPreview("FilePreview");
                drawArea.FileOpenMng.SetNewFileManagers(drawArea);

                // An existing folder takes priority over the file list; with neither, an empty
                // list is returned and the paging fields keep their values.
                if (!string.IsNullOrEmpty(folder) && System.IO.Directory.Exists(folder))
                {
                    sfiles = drawArea.FileOpenMng.LoadFolderFiles(folder, backups, ref title1, subfolder);
                }
                else if (files != null && files.Count > 0)
                {
                    sfiles = drawArea.FileOpenMng.LoadFolderFiles(files);
                }

                if (sfiles != null)
                {
                    int firstPos = this.currentPosition;//init
                    int step = this.GetSteps(page);
                    int lastPos = 0;

                    // More pages are assumed until the list runs out in the loop.
                    this.showLess = (firstPos == 0 ? false : true);
                    this.showMore = true;

                    // currentPosition is the entry after the page just shown, so stepping back two
                    // pages gives the start of the page before it. Example: with step 5 and
                    // currentPosition 10, lastPos is 5 and entries 0 to 4 are read.
                    if (!string.IsNullOrEmpty(command) && command == "Previous")
                    {
                        lastPos = this.currentPosition - step;
                        if (lastPos == 0)
                        {
                            this.showLess = false;
                        }
                        this.currentPosition = this.currentPosition - (step * 2);
                    }
                    else
                    {
                        lastPos = this.currentPosition + step;
                    }

                    // Clamps at the start and shows one full page from there.
                    if (this.currentPosition < 0)
                    {
                        this.currentPosition = 0;
                        lastPos = this.currentPosition + step;
                    }

                    int arrayPos = 0;

                    arrayPos = this.currentPosition;
                    // currentPosition counts only previews actually made, while arrayPos counts
                    // every entry, so skipped entries (empty names, .preview.jpg files, or failed
                    // previews) do not use up the page. Example: with step 5 from 0 and entry 2
                    // skipped, entries 0 to 5 are read and currentPosition ends at 6.
                    while (this.currentPosition < lastPos)
                    {
                        if (sfiles.Length > arrayPos)
                        {
                            string sfile = sfiles[arrayPos];

                            if (!string.IsNullOrEmpty(sfile) && !sfile.ToLower().Contains(".preview.jpg"))
                            {
                                BitmapObject bm = ImageTools.GetBitmapObject(250, 250);

                                if (drawArea.FileOpenMng.CreatePreview(drawArea, sfile, bm))
                                {
                                    if (bm != null)
                                    {
                                        bm.Key = sfile;
                                        bitmaps.Add(bm);

                                        this.currentPosition++;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The list has run out, so there is no next page.
                            this.showMore = false;
                            break;
                        }

                        arrayPos++;
                    }

                    // Paging resumes after the last entry read.
                    this.currentPosition = arrayPos;
                }
            }
            catch (Exception ex)
            {
                // The error is reported through the application, and the bitmaps gathered so far
                // are still returned.
                this.App.UnhandledException(ex, "Tool_Modal_FilePreview");
            }
            finally
            {
                drawArea.FileOpenMng.ClearFileManagers(true);
                this.App.PgmSet.RestoreViewSettings();
            }

            return bitmaps;
        }
    }
}
