/*
 * Keeps one balloon-help object and a record of hint keys already shown, turns raw help keys into
 * "DGS."-prefixed keys, works out a screen point and shows the balloon there. SetBalloonHelp must
 * run before PrepareBalloon(caption, icon, timeToShow) or ShowBalloon(content), because both use
 * the stored balloon directly. Clear and Close dispose that balloon and empty the hint record, so
 * a new balloon must be set afterwards. SetLocation stores the x and y that ShowBalloon(content)
 * later reads.
 */
using CommonSettings;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ControlBase;
using Base.Interfaces;

namespace DrawTools
{
    [ComVisible(false)]
    public class HelpManager : IDisposable
    {
        // Flag: Has Dispose already been called?
        private bool disposed;
        private CurrentSettings pgmset;
        private IBalloonHelp balloonHelp;
        protected int x;
        protected int y;

        /// <summary>
        /// Holds each "Hint" key that PrepareBalloon has already returned; the value is always true
        /// and only the key's presence matters, so each hint comes back once until
        /// ClearBalloonItems runs.
        /// </summary>
        private SortedList<string, bool> balloonHelpItems = new SortedList<string, bool>();

        public HelpManager()
        {
            Clear(true);
        }


        /// <summary>
        /// The chained constructor has already run Clear(true), so Clear runs twice here.
        /// </summary>
        public HelpManager(CurrentSettings settings)
            : this()
        {
            pgmset = settings;
            Clear(true);
        }

        public void Dispose()
        {
            Dispose(true);
            // Suppress finalization.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Close runs only on the first call made with disposing true; the flag is set either way.
        /// </summary>
        private void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                if (disposing)
                {
                    Close();
                }
            }
            disposed = true;
        }

        public void Close()
        {
            try
            {
                Clear();
            }
            catch
            {
            }
        }

        public void Clear()
        {
            this.Clear(false);
        }

        public int Count()
        {
            return 0;
        }

        /// <summary>
        /// Disposes the held balloon and drops the reference, so a second Clear does not dispose it
        /// again, then forgets the shown hints so they can appear again.
        /// </summary>
        public void Clear(bool create)
        {
            if (balloonHelp != null)
            {
                balloonHelp.Dispose();
                balloonHelp = null;
            }
            ClearBalloonItems();
        }

        #region Balloon Help

        /// <summary>
        /// The previous balloon is disposed before the new one is stored, and from then on this
        /// manager disposes the new one in Clear.
        /// </summary>
        public void SetBalloonHelp(IBalloonHelp balloon)
        {
            if (balloonHelp != null)
                balloonHelp.Dispose();
            balloonHelp = balloon;
        }

        public void ClearBalloonItems()
        {
            balloonHelpItems.Clear();
        }

        #endregion
        /// <summary>
        /// Returns 101 for every text; the "DGS." test does not change the result.
        /// </summary>
        public int PrepareBalloonIcon(string text)
        {
            if(text.StartsWith("DGS.")){
                return 101;
            }
            return 101;
        }


        /// <summary>
        /// Returns "" for null or empty text and for a repeated "Hint" key. Texts outside the
        /// listed prefixes and names come back unchanged. For example, "Menu.400.445.Clear" becomes
        /// "DGS.Readout.Clear". A text "Menu.X.Hint" becomes "DGS.Menu.X.Hint" the first time and
        /// "" the second.
        /// </summary>
        public string PrepareBalloon(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            else if(text.StartsWith("Menu.") || text.StartsWith("DGS.") || text == "Arc.TangentTwoLine" || text == "PCD.01" || text == "PCD.02")
            {
                if (text.Contains("Hint"))
                {
                    if (balloonHelpItems.ContainsKey(text))
                        return "";
                    else
                        balloonHelpItems.Add(text, true);
                }

                // Any key under "DGS.Menu.Keyboard.Readonly", such as
                // "DGS.Menu.Keyboard.Readonly.A", collapses to that base key.
                if(text.StartsWith("DGS.Menu.Keyboard.Readonly"))
                {
                    text = "DGS.Menu.Keyboard.Readonly";
                }
                else if (!text.StartsWith("DGS."))
                 {
                     switch(text){
                         case "Menu.400.444.Edit":
                         case "Menu.400.445.Edit":
                         case "Menu.400.446.Edit":
                             text = "DGS.Readout.Edit.Coord";
                             break;
                         case "Menu.400.444.Clear":
                         case "Menu.400.445.Clear":
                         case "Menu.400.446.Clear":
                             text = "DGS.Readout.Clear";
                             break;
                         default:
                             text = "DGS."+text;
                             break;
                     }
                 }
            }
            return text;
        }

        public void PrepareBalloon(string caption, int icon, int timeToShow)
        {
            balloonHelp.Caption  = caption;
            balloonHelp.SetIcon(icon);
            balloonHelp.Timeout = timeToShow;
            balloonHelp.SetDefaults();
        }

        /// <summary>
        /// Centre of the rectangle: (10, 20, 100, 50) gives x = 60, y = 45.
        /// </summary>
        public void SetLocation(int x1, int y1, int width, int height)
        {
            x = x1 + width / 2;
            y = y1 + height / 2;
        }

        /// <summary>
        /// For example, (800, 600, true) gives x = 200, y = 120; with top false, y becomes 480.
        /// </summary>
        public void SetLocation(int x1, int y1, bool top)
        {
            x = x1 / 4;
            y = y1 / 5;

            if (!top)
                y *= 4;
        }
        public void ShowBalloon(string content)
        {
            balloonHelp.Content = content;
            balloonHelp.Show(x, y);
        }

        /// <summary>
        /// Ignores the stored x and y and hands placement to the draw area's message manager, then
        /// posts "MouseRefreshNow" to the draw area with 200 as the second argument.
        /// </summary>
        public void ShowBalloon(DrawAreaControl drawArea, string content)
        {
            drawArea.ShowMsgMng.ShowBalloon(balloonHelp, content, drawArea);
            drawArea.PostCommand("MouseRefreshNow", 200);
        }
    }
}
