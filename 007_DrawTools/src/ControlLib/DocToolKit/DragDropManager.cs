/*
 * Makes the owner form accept files dragged onto it and, on a drop, raises FileDroppedEvent with
 * the dropped names wrapped in FileDroppedEventArgs.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ControlLib.DocToolKit
{
    /// <summary>
    /// Carries the dropped array as the drop data supplied it.
    /// </summary>
    [ComVisible(false)]
    public class FileDroppedEventArgs : EventArgs
    {
        private Array fileArray;

        public FileDroppedEventArgs(Array array)
        {
            fileArray = array;
        }

        public Array FileArray
        {
            get { return fileArray; }
        }
    }

    [ComVisible(false)]
    public class DragDropManager
    {
        private Form frmOwner;
        public event FileDroppedEventHandler FileDroppedEvent;

        public DragDropManager(Form owner)
        {
            frmOwner = owner;
            frmOwner.AllowDrop = true;
            frmOwner.DragEnter += OnDragEnter;
            frmOwner.DragDrop += OnDragDrop;
        }

        private void OnDragEnter(object sender, DragEventArgs e)
        {
            // Only file-list data gets the copy cursor; any other data is refused.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
            {
                e.Effect = DragDropEffects.None;
            }
        }

        private void OnDragDrop(object sender, DragEventArgs e)
        {
            var o = (Array)e.Data.GetData(DataFormats.FileDrop);
            // A drop without file data, or with no subscribers, is ignored and the form is not
            // activated.
            if (o != null)
            {
                if (FileDroppedEvent != null)
                {
                    
                    // The handlers are posted to the owner's UI thread, so the drop returns
                    // before they run.
                    frmOwner.BeginInvoke(FileDroppedEvent, this, new FileDroppedEventArgs(o));
                    
                    // Brings the owner form to the foreground after the drop.
                    frmOwner.Activate();
                }
            }
        }
    }
}
