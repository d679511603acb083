/*
 * Runs the job summary dialog as a modal tool and stores what the user confirms. ToolStart loads
 * the current job summary, or fresh settings when none is found, into the shared settings field
 * and hands it to the input form. The form then calls NewEntity. Any task other than "Store" is
 * passed straight back to the form. "Store" reads the edited settings, saves them under one undo
 * step, and starts a Save As when the job is new.
 */
using File_MCD;
using DrawTools;
using System.Threading;
using JaltaRa;
using DrawTools.App;
using CommonSettings;
using Base.Drawing;
using ControlBase;
using ControlBase.CaldeLin;
using ResourcesBase;

namespace DrawTools
{
    class ToolModalJobSummaryWizard : ToolObject
    {
        /// <summary>
        /// Filled by ToolStart and replaced by the form's "Save" object in NewEntity, so both
        /// methods work on the same job settings.
        /// </summary>
        private CurrentSettingsJob settings;

        public ToolModalJobSummaryWizard(AppManager Appin, string data, int type) : base(Appin)
        {
            Ex = data;
            ToolType = type;
        }

        public override void Initial()
        {
            base.Initial();
        }

        public override void ToolStart(string func, DrawAreaControl drawArea)
        {
            ToolStartModal(func, drawArea);
            IsModal = true;
            if (!ValidInputForm())
            {
                // A form is only built when none is valid, so a restart reuses the existing form
                // and its state.
                InputForm = drawArea.FormFactory.CreateForm(ToolType);
            }

            drawArea.ViewRefresh();
            // The view refresh and synchronous platform pass, plus the short sleep, let the redraw
            // finish before the blocking dialog opens.
            Base.Platform.Execute(Base.Task.eSynchronous);
            Thread.Sleep(20);

            // When no summary can be read, new-job defaults are used and NewJob stays as those
            // defaults set it. An existing job is marked not new and given the document's current
            // full file name.
            if (!drawArea.NameMng.GetJobSummary(drawArea.MCDMng, ref settings))
            {
                settings = drawArea.NameMng.GetNewJobSettings();
            }
            else
            {
                settings.NewJob = false;
                settings.JobPath = drawArea.DocMng.GetValidFullFileName();
            }
            settings.OpenNewFile = App.PgmSet.GetToolSettings.JobSummaryOnNew;

            InputForm.SetExtraData("Load", settings);
            if (func == "Tools.CodeFile")
            {
                // Opened from "Tools.CodeFile", the form is also told to show its layers page.
                InputForm.SetExtraData("LayersPage");
            }

            InputForm.ShowViewDialog(drawArea.Owner);
        }

        public override bool ToolCancel(DrawAreaControl drawArea)
        {
            DestroyInputForm();
            return true;
        }

        public override void ToolRestore()
        {
            base.ToolRestore();
        }

        public override bool NewEntity(DrawAreaControl drawArea, string[] data)
        {
            bool valid = true;
            valid = ValidInputForm();

            if (valid)
            {
                // The form reports which task it is in. Only "Store" commits anything. Every other
                // task just routes the incoming data back into the form.
                string task = InputForm.GetExtraData( "Task");
                if (task != "Store")
                {
                    InputForm.SetExtraData(task, data);
                }
                else
                {
                    this.settings = (CurrentSettingsJob)InputForm.GetExtraObjectData("Save");

                    if (valid)
                    {
                        App.PgmSet.GetPlotSettings.PlotFromJobSummary = false;
                        this.settings.Final();
                        App.PgmSet.GetToolSettings.JobSummaryOnNew = this.settings.OpenNewFile;

                        InputSetStoreComplete(true);

                        // Saving the summary and writing the job log line share one locked undo
                        // step named "Job.Summary.Update".
                        using (UndoRedoManager.StartAndLock( drawArea.DrawingLock(), "Job.Summary.Update"))
                        {
                            drawArea.SaveJobSummary(settings);

                            // A plot scale that parses as an integer also becomes the general text
                            // scale; "500" sets 500. A value that does not parse, such as "1:500",
                            // leaves the text scale unchanged.
                            if (!string.IsNullOrEmpty(settings.PlotScale))
                            {
                                int scale = 0;
                                if (int.TryParse(settings.PlotScale, out scale))
                                {
                                    App.PgmSet.GetGeneralSettings.TextScale = scale;
                                }
                            }
                            drawArea.JobLogMng.StartLine(string.Format(PDN_Resources.GetString("mc.Support.File"),  settings.LatestValronia_Cod));
                            UndoRedoManager.CommitAndUnlock( drawArea.DrawingUnLock());
                        }
                        // A new job has no file yet. The name from the settings is applied, the
                        // view is allowed to settle, and "File.SaveAs" is sent. NewJob is then
                        // cleared so a later store does not ask again.
                        if (settings.NewJob)
                        {
                            drawArea.DocMng.SetFileName(settings.Name);
                            drawArea.ViewRefresh();
                            Base.Platform.Execute(Base.Task.eSynchronous);
                            Thread.Sleep(20);
                            drawArea.SendCommandMessage("File.SaveAs");
                            settings.NewJob = false;
                        }
                    }
                }
            }
            return valid;
        }

        public override void OnMouseMove(DrawAreaControl drawArea, Base.Drawing.MouseEventArgs e)
        {
            drawArea.BackTrackMouseD(e.Location);
            CurrentStep = CurrentEditControl();
            base.OnMouseMove(drawArea, e);
        }
    }
}
