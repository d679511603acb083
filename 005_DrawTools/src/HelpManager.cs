using System;
using System.Collections;
using File_MCD;
using System.Collections.Generic;
using Base.Interfaces;
using CommonSettings;
using ResourcesBase;
namespace DrawTools
{
    /// <summary>
    /// Prepares and shows the balloon help.
    /// </summary>
    public class HelpManager : IDisposable
    {
        private bool disposed;
        CommonSettings.CurrentSettings pgmset;

        IBalloonHelp balloonHelp;

        protected int x = 0;
        protected int y = 0;

        SortedList<string, bool> balloonHelpItems = new SortedList<string, bool>();

        /// <summary>
        /// Prepare this object as like a constructor.
        /// </summary>
        public HelpManager()
            : base()
        {
            Clear(true);
        }
        /// <summary>
        /// Prepare this object as like a constructor.
        /// </summary>
        public HelpManager(CommonSettings.CurrentSettings settings)
            : this()
        {
            pgmset = settings;
            Clear(true);
        }
        /// <summary>
        /// Override function for IDisposable.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Close();

                }
            }
            disposed = true;
        }
        /// <summary>
        ///  Override for IDisposable
        /// </summary>
        public void Close()
        {
            try
            {
                Clear();
            }
            catch { }
        }
        /// <summary>
        /// Remove all items from collection, but do not create a new collection.
        /// </summary>
        public void Clear()
        {
            Clear(false);
        }

        /// <summary>
        /// Number of items in container.
        /// </summary>
        public int Count()
        {
            return 0;
        }

        public void Clear(bool create)
        {

            // The balloon is disposed and the field is emptied, so it has to be set again
            // before it is shown.
            if (balloonHelp != null)
            {
                ((IDisposable)balloonHelp).Dispose();
                balloonHelp = null;
            }

            ClearBalloonItems();
        }

        public void SetBalloonHelp(IBalloonHelp balloon)
        {
            // The earlier balloon is disposed before the new one replaces it.
            if (balloonHelp != null)
                ((IDisposable)balloonHelp).Dispose();
            balloonHelp = balloon;
        }
        public void ClearBalloonItems()
        {
            balloonHelpItems.Clear();
        }
        /// <summary>
        /// The icon used for the balloon, the same for every text.
        /// </summary>
        /// <param name="text"></param>
        public int PrepareBalloonIcon(string text)
        {
            // The same icon number is returned for every text.
            return 101;
        }
        /// <summary>
        /// Locator data, ready to pre-check caption from text entered.
        /// Preserve limits status when next called.
        /// </summary>
        /// <param name="text"></param>
        public string PrepareBalloon(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";

            // Only menu, DGS and a few named keys are mapped to DGS help keys; any other text is
            // returned as it is.
            if (text.StartsWith("Menu.") || text.StartsWith("DGS.") || text == "Arc.TangentTwoLine" || text.Equals("PCD.01") || text.Equals("PCD.02"))
            {
                // A hint key gives text only the first time, and later calls return empty until
                // ClearBalloonItems is called.
                if (text.Contains("Hint"))//Perform once.
                {
                    if (balloonHelpItems.ContainsKey(text))
                        return "";
                    else
                        balloonHelpItems.Add(text, true);
                }
                // All read-only keyboard variants share one help entry.
                if (text.StartsWith("DGS.Menu.Keyboard.Readonly"))
                {
                    text = "DGS.Menu.Keyboard.Readonly";
                }
                else if (!text.StartsWith("DGS."))
                {
                    switch (text)
                    {
                        // The edit and clear keys of the three readout rows each share one help
                        // entry.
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
                            text = "DGS." + text;
                            break;
                    }

                }
            }
            return text;//Ready to use for loading the description.
        }

        /// <summary>
        /// Locator data, ready to pre-check caption from text entered.
        /// </summary>
        /// <param name="text"></param>
        public void PrepareBalloon(string caption, int icon, int timeToShow)
        {
            // This needs a balloon set through SetBalloonHelp; if none is set, it throws.
            balloonHelp.Caption = caption;
            balloonHelp.SetIcon(icon);
            balloonHelp.Timeout = timeToShow;

            balloonHelp.SetDefaults();
        }
        /// <summary>
        /// Normal location should be middle of the toolStrip.
        /// </summary>
        /// <param name="x1">Center of strip.</param>
        /// <param name="y1">Center of strip.</param>
        /// <param name="width">First icon strip width.</param>
        /// <param name="height">First icon strip height.</param>
        public void SetLocation(int x1, int y1, int width, int height)
        {
            // The balloon goes to the middle of the strip. For example, x1 20 with width 100 gives
            // x 70.
            x = x1 + (width / 2);
            y = y1 + (int)(height / 2);
        }
        /// <summary>
        /// Used when toolStrip not in use.
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="y1"></param>
        /// <param name="top"></param>
        public void SetLocation(int x1, int y1, bool top)
        {
            // The balloon goes to a quarter of the width and one fifth of the height, or four
            // fifths when top is false. For example, y1 500 gives 100, or 400 when top is false.
            x = x1 / 4;
            y = y1 / 5;//move up a bit
            if (top == false)
            {
                y *= 4;//move down a bit
            }
        }

        public void ShowBalloon(string content)
        {
            balloonHelp.Content = content;
            balloonHelp.Show(x, y);
        }

        public void ShowBalloon(DrawAreaControl drawArea, string content)
        {
            drawArea.ShowMsgMng.ShowBalloon(balloonHelp, content, drawArea);
            // The mouse view is refreshed a little later so that the balloon drawing is repainted
            // over.
            drawArea.PostCommand("MouseRefreshNow", 200);
        }
    }
}
