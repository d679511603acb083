using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Base
{
    /// <summary>
    /// Keeps the position, size and state of a form.
    /// </summary>
    [ComVisible(false)]
    public class FormPropertiesManager
    {

        /// <summary>
        /// re-set the windows self by itself
        /// </summary>
        public virtual void ResetWindows(int[] rectDetail, int startx, int starty)
        {
        }

        /// <summary>
        /// Saves the form properties
        /// </summary>
        public virtual void SaveForm()
        {

        }
        /// <summary>
        /// Each setter saves the previous value in the matching ...Old field before storing the new
        /// one.
        /// </summary>
        protected int top, topOld, left, leftOld, width, widthOld, height, heightOld;

        protected string theFormName;

        protected bool formFound;

        protected string keyPath;

        protected FormWindowState windowState;

        protected SortedList<string, object> extras;

        protected virtual void openBaseKey()
        {
            openBaseKey(false, true);
        }

        protected virtual void openBaseKey(bool localMachine, bool writable)
        {
        }

        /// <summary>
        /// Creates an instance of the FormPropertiesManager object.
        /// </summary>
        public FormPropertiesManager(bool localMachine, bool writable)
        {
            // This constructor sets no form name or key path.
            openBaseKey(localMachine, writable);
        }

        /// <summary>
        /// Creates an instance of the FormPropertiesManager object.
        /// </summary>
        public FormPropertiesManager(string formName)
        {
            openBaseKey();
            theFormName = formName;
            // Settings for each form are kept under "Forms\<name>".
            keyPath = @"Forms\" + formName;
        }


        /// <summary>
        /// Returns the top location of the form
        /// </summary>
        /// <value></value>
        public int Top
        {
            get
            {
                return top;
            }
            set
            {
                topOld = top;
                top = value;
            }
        }

        /// <summary>
        /// Returns the left location of the form
        /// </summary>
        /// <value></value>
        public int Left
        {
            get { return left; }
            set
            {
                leftOld = left;
                left = value;
            }
        }


        /// <summary>
        /// Width of the window
        /// </summary>
        /// <value></value>
        public int Width
        {
            get
            {
                return width;
            }
            set
            {
                widthOld = width;
                width = value;
            }
        }

        /// <summary>
        /// Height of the window
        /// </summary>
        /// <value></value>
        public int Height
        {
            get
            {
                return height;
            }
            set
            {
                heightOld = height;
                height = value;
            }
        }

        /// <summary>
        /// The state of the window
        /// </summary>
        /// <value></value>
        public int WindowState
        {
            get
            {
                return ((int)windowState);
            }
            set
            {
                // Any int is accepted and cast to FormWindowState without a range check.
                windowState = (FormWindowState)value;
            }
        }

        /// <summary>
        /// Returns true if the form exists
        /// </summary>
        public bool FormFound
        {
            get
            {
                return formFound;
            }
        }

        /// <summary>
        /// Sets or retrieves a various bag for section by section retrieval
        /// </summary>
        public SortedList<string, object> Extras { get { return extras; } set { extras = value; } }

        public virtual string GetKey(string key, string item)
        {
            // Returns an empty string here; derived types build the real key.
            return "";

        }

    }
}
