/*
 * Wraps the Windows Forms message box behind static calls and maps dialog results to ints: Yes
 * gives 6, No gives 7, Cancel gives 2, and the plain Show gives -1. Show with a MessageType picks
 * one of these dialogs, and a type it does not list shows nothing and returns -1.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Base.Messages;

namespace Base
{
    [ComVisible(false)]
    public static class MessageBox
    {
        public static int Show(string text)
        {
            // The dialog result is discarded, and -1 is returned whichever button closes the box.
            System.Windows.Forms.MessageBox.Show(text, "Message");
            return -1;            
        }

        public static void Show(string text, string caption)
        {
            System.Windows.Forms.MessageBox.Show(text, caption);
        }

        public static int Show(string text, MessageType type)
        {
            if (type == Messages.MessageType.Standard)
                return Show(text);
            else if (type == Messages.MessageType.YesNo)
            {
                if (AskYesNo(text))
                    return 6;
                return 7;
            }
            else if (type == Messages.MessageType.YesNoCancel)
                return AskYesNoCancel(text, "Confirm", false);
            else if (type == Messages.MessageType.OkCancel)
                return AskYesNoCancel(text, "Confirm", true);
            return -1;
        }

        public static bool AskYesNo(string text)
        {
            // Uses the product name from the resources as the caption, unlike the other dialogs
            // here, and gives true only for Yes.
            return (System.Windows.Forms.MessageBox.Show(text, 
				ResourcesBase.PDN_Resources.GetProductNameBare(), 
				System.Windows.Forms.MessageBoxButtons.YesNo, 
				System.Windows.Forms.MessageBoxIcon.Question)) == System.Windows.Forms.DialogResult.Yes;
        }

        public static int AskYesNoCancel(string text)
        {
            return AskYesNoCancel(text, "Confirm", false);
        }

        public static int AskYesNoCancel(string text, string caption, bool okcancel)
        {
            DialogResult rc = System.Windows.Forms.MessageBox.Show(text, caption,
                okcancel ? MessageBoxButtons.OKCancel : MessageBoxButtons.YesNoCancel,
                MessageBoxIcon.Question, System.Windows.Forms.MessageBoxDefaultButton.Button1);

            // With OK and Cancel buttons, OK is neither Yes nor Cancel, so it also returns 7, the
            // same as No.
            if (rc == System.Windows.Forms.DialogResult.Yes)
                return 6;
            if (rc == System.Windows.Forms.DialogResult.Cancel)
                return 2;
            return 7;
        }
    }
}
