using System;
using System.Threading;

using JaltaRa;

using Base;
using File_MCD;
using Base.Drawing;
using System.Collections.Generic;
using ResourcesBase;

namespace DrawTools
{
    /// <summary>
    /// Handle control paints.
    /// </summary>
    public class PaintManager
    {
        public enum PaintStep
        {
            PaintStart,
            PaintNewMenu,
            PaintFinish
        }

        public bool SuspendViewRefresh
        {
            set { _SuspendRedrawsFromViewRefresh = value; }
            get { return this._SuspendRedrawsFromViewRefresh; }
        }
        public bool IsAnyPauseActive { get { return IsLoadingPause || IsSleepingPause; } }

        /// <summary>
        /// Only entity counts from 15 to 18 mean the cut panel is drawn.
        /// </summary>
        public bool IsCutPanelDrawn { get { if (this.ConsolePaintEntityCount > 14 && this.ConsolePaintEntityCount < 19) return true; else return false; } }

        /// <summary>
        /// A negative entity count means the console still needs to be drawn.
        /// </summary>
        public bool IsConsoleDrawRequired { get { return (ConsolePaintEntityCount < 0); } }
        public bool MouseRefreshAfterRebuild
        {
            get { return this._MouseRefreshAfterRebuild; }
            set { this._MouseRefreshAfterRebuild = value; }
        }
        public bool DrawPan
        {
            get { return _DrawPan; }
            set { _DrawPan = value; }
        }
        public bool RebuildAllRequested
        {
            get { return _RebuildAllRequested; }
            set
            {
                // A repeated request is ignored; the first request also stops drawing until the
                // rebuild is finished.
                if (value == true && _RebuildAllRequested == true)
                    return;
                if (value == true)
                {
                    _RebuildAllRequested = value;
                    this.SetStopDrawNow();
                }
                else
                {
                    _RebuildAllRequested = value;
                }
            }
        }
        public bool ReBuildBitmapsRequested
        {
            set
            {
                if (value == true)
                {
                    _ReBuildBitmapsRequested = value;
                }
                else
                {
                    this._ReBuildBitmapsRequested = value;
                }
            }
            get { return this._ReBuildBitmapsRequested; }
        }
        public bool ReBuildBitmapsInProgress
        {
            set
            {
                if (value == true)
                {
                    _ReBuildBitmapsInProgress = value;
                    {
                        this.SetStopDrawNow();
                    }
                }
                else
                {
                    this._ReBuildBitmapsInProgress = value;
                }
            }
            get { return this._ReBuildBitmapsInProgress; }
        }
        public bool IsCompleteViewPaintAllowed
        {
            get
            {
                // Painting is blocked while any rebuild is requested or running.
                if (_RebuildAllRequested || ReBuildBitmapsRequested || ReBuildBitmapsInProgress)
                    return false;
                else
                    return true;
            }
        }
        /// <summary>
        /// Only used for this one for the console building.
        /// </summary>
        public bool IsCompleteViewPaintAllowedV2
        {
            get
            {
                // Unlike IsCompleteViewPaintAllowed, this one ignores a pending bitmap request so
                // that the console can still be built.
                if (_RebuildAllRequested || ReBuildBitmapsInProgress)
                    return false;
                else
                    return true;
            }
        }
        public bool IsConsoleBitmapBuildAllowed
        {
            get
            {
                if (IsCompleteViewPaintAllowed && !FreezeConsole01 && !DelayedUntilAfterRebuild)
                    return true;
                else
                    return false;
            }
        }
        public bool IsConsoleFrozen
        {
            get
            {
                return FreezeConsole01;
            }
        }
        /// <summary>
        /// The console needs painting while builds requested are ahead of builds painted.
        /// </summary>
        public bool IsConsolePaintRequired { get { return (ConsolePaintCount < ConsoleBuildCount); } }

        int redrawAllCount;
        public string ConsoleMenuKey = "";

        private int ConsoleBuildCount;//Occurs when bitmap rebuild is requested.
        public int ConsolePaintCount;//This is the overdrawn console bitmap count.
        public int ConsolePaintEntityCount;
        private int stepcnt;
        private bool stepExtraDraw;

        public bool KeepSelections;
        public bool AllowSetStateRefresh;
        public bool FreezeConsole01;
        public bool StartCutNowAttempted;
        public bool ZoomInProgress;
        public bool ZoomRequested;
        public int BitmapRebuildCount;
        public bool DelayedUntilAfterRebuild;
        /// <summary>
        /// Both pauses start active; the constructor may clear the loading pause, and until then
        /// SetState refreshes are limited.
        /// </summary>
        public bool IsLoadingPause = true;
        public bool IsSleepingPause = true;

        int redrawAllCountSave;
        int BitmapRebuildCountSave;
        int PaintCount;


        public PointD ZoomStartFrom = new PointD();
        public PointD ZoomStartTo = new PointD();
        public int ZoomCount;
        public int ZoomCountPrev = 0;

        /// <summary>
        /// View refresh starts suspended until a redraw or rebuild clears it.
        /// </summary>
        bool _SuspendRedrawsFromViewRefresh = true;
        List<string> waitMessages;
        int waitMessageIndex;


        private bool _MouseRefreshAfterRebuild;

        private bool _DrawPan;
        private bool _RebuildAllRequested;
        private bool _ReBuildBitmapsRequested;
        private bool _ReBuildBitmapsInProgress;

        public PaintManager(bool meltaDex)
        {
            this.IsLoadingPause = meltaDex;
        }

        public bool IsForcedDraw(bool force)
        {
            // After PaintNewMenu, one extra draw is allowed once the step count passes 90, which
            // PaintFinish does by setting 99.
            if (stepcnt > 90 && stepExtraDraw)
            {
                stepExtraDraw = false;
                return true;
            }
            if (force)
            {
                return true;
            }
            return false;
        }

        public bool IsStartCutTest()
        {
            // Returns true only on the first call.
            if (StartCutNowAttempted == false)
            {
                StartCutNowAttempted = true;
                return true;
            }
            return false;
        }

        public bool SetPaintStep(PaintStep step)
        {
            switch (step)
            {
                case PaintStep.PaintStart:
                    stepcnt = 0;
                    break;
                case PaintStep.PaintFinish:
                    stepcnt = 99;
                    break;
                case PaintStep.PaintNewMenu:
                    stepcnt = 0;
                    stepExtraDraw = true;
                    break;
                default:
                    stepcnt++;
                    break;
            }
            return true;
        }
        public void PaintFinal()
        {
        }
        /// <summary>
        /// Prepare this object as like a constructor.
        /// </summary>
        public void PaintInitial(bool resize)
        {
            if (resize)
            {
                this.ReBuildBitmapsRequested = true;
                this.AllowSetStateRefresh = true;
            }
        }
        /// <summary>
        /// Called at the end of the rebuild thread.
        /// </summary>
        public void SetEndOfRebuildThread()
        {
            SuspendViewRefresh = false;
            KeepSelections = false;
        }


        /// <summary>
        /// Mouse drawing is only done once between each rebuild request.
        /// Calling function only runs, if MouseMove called refreshnow function,
        /// with flag set that rebuild is required.
        /// </summary>
        public bool SetMouseRefreshNow()
        {
            //Returning true here makes OnMouseMove redo the drawing.
            if (RebuildAllRequested)
            {
                // During a full rebuild the mouse is not redrawn, and the flag is kept for later.
                return false;
            }

            if (MouseRefreshAfterRebuild)
            {
                MouseRefreshAfterRebuild = false;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Used by PaintV to limit redraws to the summary layout.
        /// Pan rebuild, the only special condition, is checked first,
        /// which permits the next rebuild after the panning mouse button is released.
        /// </summary>
        public bool GetCanWeReBuildBitmaps(bool panningByMouseOrCutPanning)
        {
            if (RebuildAllRequested)
                return false;

            // A bitmap rebuild goes ahead when it is requested and no panning is going on, or
            // after a pan draw. Any other pending request is dropped.
            if ((ReBuildBitmapsRequested && !panningByMouseOrCutPanning) || DrawPan)
            {
                if (ReBuildBitmapsRequested || !DrawPan)
                {
                    redrawAllCount++;
                    return true;
                }
            }
            else
                if (ReBuildBitmapsRequested)
                    ReBuildBitmapsRequested = false;//DEL if zoom occurs without MouseMove before (which sets the flag)
            return false;
        }
        /// <summary>
        /// Used to determine that at least one rebuild has occurred.
        /// </summary>
        public bool IsRedrawAllComplete()
        {
            // The rebuild counts as complete once both counters have reached the values saved by
            // SetReDrawAllNow.
            if (redrawAllCount < redrawAllCountSave || BitmapRebuildCount < BitmapRebuildCountSave)
            {
                return false;
            }
            else
                return true;

        }
        /// <summary>
        /// Done by new zoom request and by mouse button wheelClick.
        /// </summary>
        /// <param name="saveCounters"></param>
        public int SetReDrawAllNow(bool saveCounters)
        {
            SuspendViewRefresh = false;
            ReBuildBitmapsRequested = true;
            if (saveCounters)
            {
                //Grab a count in the flow to compare it against in the rebuild complete flag check.
                redrawAllCountSave = redrawAllCount;
                BitmapRebuildCountSave = BitmapRebuildCount;
            }
            return redrawAllCount;
        }
        /// <summary>
        /// Does not clear RebuildAllRequested flag. Just stopping it in the meantime.
        /// </summary>
        public void SetStopDrawNow()
        {
            SuspendViewRefresh = true;
            AllowSetStateRefresh = false;
        }
        /// <summary>
        /// The last action of the rebuild thread.
        /// </summary>
        public void SetRebuildBitmapsComplete(bool increment)
        {
            DrawPan = false;
            SuspendViewRefresh = false;
            ReBuildBitmapsRequested = false;
            //Must clear rebuild requested AFTER clearing ConsoleBuildRequested
            //so SuspendViewRefresh is not set before the Console has a chance to be displayed.
            ReBuildBitmapsInProgress = false;
            // Only counted rebuilds move forward the counter that IsRedrawAllComplete compares
            // against.
            if (increment)
            {
                BitmapRebuildCount++;
                log(".REBIT:" + BitmapRebuildCount.ToString("000") + ".");
            }

        }
        /// <summary>
        /// Suspend bitmap build while panning.
        /// </summary>
        public void SetDrawPan()
        {
            ReBuildBitmapsRequested = false;
            DrawPan = true;
        }

        public void UpdateConsolePaint(string cacheMenuName)
        {
            UpdateConsolePaint(0);
            this.ConsoleMenuKey = cacheMenuName;
        }

        public void UpdateConsolePaint(int lastEntityCount)
        {
            ConsolePaintCount++;
            // This marks all builds as painted, so the check below always sets FreezeConsole01 and
            // the else branch never runs.
            ConsoleBuildCount = ConsolePaintCount;

            if (lastEntityCount > 0)
            {
                this.ConsolePaintEntityCount = lastEntityCount;
            }

            if (ConsolePaintCount + 1 > ConsoleBuildCount)
            {
                FreezeConsole01 = true;
            }
            else
            {
                FreezeConsole01 = false;
                ConsoleMenuKey = "";//reset this to start over the next console request
            }
        }
        /// <summary>
        /// Add a few tries, if busy.
        /// </summary>
        public void SetConsoleBuildViewRefreshRequested()
        {
            SuspendViewRefresh = false;
            // Up to five tries, 50 ms apart, about 250 ms in all; if painting never becomes
            // allowed, no build is requested.
            for (int ix = 0; ix < 5; ix++)
            {
                if (IsCompleteViewPaintAllowed)
                {
                    SetConsoleBuildRequested();
                    break;
                }
                Thread.Sleep(50);
            }
        }
        public bool SetConsoleBuildRequested()
        {
            // A new build is accepted only when the earlier one has been painted or the console is
            // frozen.
            if (ConsoleBuildCount == ConsolePaintCount || FreezeConsole01)
            {
                ConsoleBuildCount++;
                FreezeConsole01 = false;
                DelayedUntilAfterRebuild = false;
                return true;
            }
            else
            {
                ConsoleMenuKey = "";//reset to start over when all caught up.
                return false;
            }
        }
        /// <summary>
        /// Use this flag to prevent console from obscuring the status messages before delayed redraw, 
        /// since the console must be drawn after redraw to display real values. Status would be blank.
        /// </summary>
        public void SetConsoleBuildRequestedDelayUntilAfterRebuild()
        {
            SetConsoleBuildRequested();
            // This is set after the request, because SetConsoleBuildRequested clears it.
            DelayedUntilAfterRebuild = true;
        }
        /// <summary>
        /// Simple load function for initial screen info.
        /// </summary>
        /// <param name="text"></param>
        public void AddWaitMessages(string[] text)
        {
            if (waitMessages == null)
            {
                waitMessages = new List<string>();
                waitMessageIndex = 0;
            }

            // The existing messages are replaced, but the read index is not reset.
            waitMessages.Clear();
            foreach (string tx in text)
                waitMessages.Add(tx);

        }
        /// <summary>
        /// Simple load function for initial screen info.
        /// </summary>
        /// <param name="text"></param>
        public void AddWaitMessage(string text)
        {
            if (waitMessages == null)
            {
                waitMessages = new List<string>();
                waitMessageIndex = 0;
            }
            waitMessages.Add(text);
        }
        public string GetFirstWaitMessage()
        {
            waitMessageIndex = 0;
            if (waitMessages == null)
                return "...";
            return GetWaitMessage();
        }
        public string GetWaitMessage()
        {
            // Returns null once every message has been read; GetFirstWaitMessage starts again from
            // the first.
            if (waitMessages != null && waitMessages.Count > waitMessageIndex)
            {
                string message = waitMessages[waitMessageIndex];
                waitMessageIndex++;
                return message;
            }
            return null;
        }

        public int LogPaint(int lasttracecnt)
        {
            PaintCount++;
            return PaintCount;
        }
        public void log(string data)
        {
        }
        public void logl(string data)
        {
        }
        public void logn(string data, double doubledata)
        {
        }
        public void logo(string data, object objectdata)
        {
        }


    }
}
