/*
 * Holds integer window-message codes shared across the program. These are standard Win32 mouse and
 * scroll messages, plus application messages numbered from WM_APP upward. IsRedrawCommand lets a
 * message handler decide whether a command should force an immediate redraw.
 */
namespace CommonSettings
{
    public class UserMessages
    {
        #region custom windows messages
        /// <summary>
        /// WM_APP is the Win32 base for application-defined messages. The fixed EM_ codes below are
        /// offsets from it, for example EM_TOOLCANCEL 0x8064 is WM_APP + 100.
        /// </summary>
        public const int WM_APP = 0x8000;
        public const int WM_MOUSEWHEEL = 0x20A;
        public const int WM_MOUSEACTIVATE = 0x21;
        public const int MA_NOACTIVATE = 0x3;
        public const int EM_TOOLCANCEL = 0x8064;
        public const int EM_RESIZE = 0x8065;
        public const int EM_REDRAWALL = 0x8066;
        public const int EM_RESTORETOOL = 0x8067;
        public const int EM_REDRAW = 0x8068;
        public const int EM_REDO = 0x8069;
        public const int EM_UNDO = 0x806A;
        public const int EM_TBA = 0x806B;
        public const int EM_SAVE = 0x806C;
        public const int EM_CLOSEPROGRAM = 0x806E;
        public const int EM_TOOLTIPS = 0x806F;
        public const int EM_BACKGROUND_COMMAND = 0x8070;
        public const int EM_WEBSITE = 0x8071;
        public const int EM_COMMAND = 0x8072;
        public const int EM_SetStateOfControls = 0x8073;
        public const int EM_ProcessPostCommands = 0x8074;
        /// <summary>
        /// This range runs from 0x8000 + 2000 = 34768 to 0x8000 + 20000 = 52768. The fixed EM_
        /// codes 0x8064 to 0x8074 (32868 to 32884) sit below its start.
        /// </summary>
        public const int EM_CUSTOM_MESSAGE_START = WM_APP + 2000;
        public const int EM_CUSTOM_MESSAGE_END = WM_APP + 20000;
        /// <summary>
        /// These are numbered just past the range end, so EM_SampleCommand is 52769 and
        /// EM_RedrawPartial is 52775.
        /// </summary>
        public const int EM_SampleCommand = EM_CUSTOM_MESSAGE_END + 1;
        public const int EM_OpenButtonBar = EM_CUSTOM_MESSAGE_END + 2;
        public const int EM_RotateButtonBar = EM_CUSTOM_MESSAGE_END + 3;
        public const int EM_ButtonDown = EM_CUSTOM_MESSAGE_END + 4;
        public const int EM_ButtonHeld = EM_CUSTOM_MESSAGE_END + 5;
        public const int EM_RedrawAll = EM_CUSTOM_MESSAGE_END + 6;
        public const int EM_RedrawPartial = EM_CUSTOM_MESSAGE_END + 7;

        #endregion

        #region standard windows messages
        public const int WM_VSCROLL = 0x0115;
        public const int WM_HSCROLL = 0x0114;
        public const int WM_ACTIVATEAPP = 0x001C;
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_LBUTTONUP = 0x0202;
        public const int WM_LBUTTONDBLCLK = 0x0203;
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_RBUTTONUP = 0x0205;
        public const int WM_RBUTTONDBLCLK = 0x0206;
        public const int WM_MBUTTONDOWN = 0x0207;
        public const int WM_MBUTTONUP = 0x0208;
        public const int WM_MBUTTONDBLCLK = 0x0209;
        #endregion

        #region other windows constants
        /// <summary>
        /// Scroll-bar request codes carried with WM_VSCROLL and WM_HSCROLL.
        /// </summary>
        public const int SB_BOTTOM = 7; // = SB_RIGHT
        public const int SB_TOP = 6; // = SB_LEFT
        #endregion

        /// <summary>
        /// mouse click commands that should initiate an immediate screen redraw
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns>true if the command is a valid redraw, false if the cmd is not redraw</returns>
        public static bool IsRedrawCommand(int cmd)
        {
            // Only EM_RedrawAll and EM_RedrawPartial match. EM_REDRAWALL and EM_REDRAW hold other
            // values (0x8066, 0x8068) and return false.
            return ((cmd == UserMessages.EM_RedrawAll) || (cmd == UserMessages.EM_RedrawPartial));
        }
    }
}
