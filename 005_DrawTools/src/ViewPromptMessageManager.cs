/*
 * Owns at most one message-only prompt balloon for a drawing area and tracks whether that balloon
 * has been drawn. ShowBalloon replaces any current balloon but leaves it unshown. A mouse move or
 * a redraw then adds it to the console layer and marks it visible. ClearMessage removes it from
 * the console layer and disposes it.
 */
using CommonSettings;
using Base.Drawing;
using Base.Interfaces;

namespace DrawTools
{
    public class ViewPromptMessageManager : System.IDisposable
    {
        protected ViewPromptManager DGSPromptMng;
        protected bool _MessageVisible;

        public bool IsMessageWaiting
        {
            get
            {
                return DGSPromptMng != null;
            }
        }

        /// <summary>
        /// True only after a mouse move or a redraw has drawn the waiting message.
        /// </summary>
        public bool IsMessageShown
        {
            get
            {
                return IsMessageWaiting && _MessageVisible;
            }
        }

        public ViewPromptMessageManager()
        {
        }

        public void Final()
        {
        }

        public void Dispose()
        {
        }

        public void ClearMessage(DrawAreaControl dac)
        {
            _MessageVisible = false;

            if (DGSPromptMng != null)
            {
                ToolResetBalloon(dac, ref DGSPromptMng);
                DGSPromptMng = null;
            }
        }

        public void ShowBalloon(IBalloonHelp balloon, string content, DrawAreaControl drawArea)
        {
            if (DGSPromptMng != null) ToolResetBalloon(drawArea, ref DGSPromptMng);
            DGSPromptMng = new ViewPromptManager(DGSToolPrompt.MessageOnly, balloon.Timeout, balloon.CharacterCutOff, balloon.SplitCharacter);
            DGSPromptMng.Start(drawArea);
            DGSPromptMng.AddEntity(drawArea, content, (int)DGSToolPrompt.MessageOnly);
            _MessageVisible = false;
        }

        /// <summary>
        /// Only a MessageOnly prompt is drawn here, and the view is refreshed straight away;
        /// ToolReDraw draws any prompt type without refreshing.
        /// </summary>
        public void OnMouseMove(DrawAreaControl drawArea, MouseEventArgs e)
        {
            if (DGSPromptMng != null)
            {
                if (DGSPromptMng.CurrentPrompt == DGSToolPrompt.MessageOnly)
                {
                    DGSPromptMng.AddToConsoleLayer(drawArea, (int)DGSToolPrompt.MessageOnly);
                    drawArea.ViewRefresh();
                    _MessageVisible = true;
                }
            }
        }

        public void ToolReDraw(DrawAreaControl dac)
        {
            if (DGSPromptMng != null)
            {
                DGSPromptMng.AddToConsoleLayer(dac);
                _MessageVisible = true;
            }
        }

        /// <summary>
        /// Errors while resetting or disposing are swallowed. The caller's reference is set to null
        /// through ref in every case, so a later call on the same field finds null and does
        /// nothing.
        /// </summary>
        public static void ToolResetBalloon(DrawAreaControl drawArea, ref ViewPromptManager balloon)
        {
            try
            {
                if (balloon != null) balloon.ResetConsoleLayer(drawArea);
                if (balloon != null) balloon.Dispose();
            }
            catch { }
            balloon = null;
        }
    }
}
