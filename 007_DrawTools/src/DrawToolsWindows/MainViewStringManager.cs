using System.Collections;
using Base.Interfaces;
using CommonSettings;

namespace DrawToolsWindows
{
    /// <summary>
    /// The main window's strings: the lookups of LocalStringManager plus putting the texts of the
    /// current language on the menus and tool strips, which each platform does its own way.
    /// </summary>
    public abstract class MainViewStringManager : LocalStringManager
    {
        protected MainViewStringManager(CurrentSettings settings)
            : base(settings)
        {
        }

        /// <summary>
        /// Sets the texts of the buttons of each tool strip in the list.
        /// </summary>
        public abstract void UpdateToolStrip(ArrayList objs, IViewForm parentForm);

        /// <summary>
        /// Sets the texts of every menu and tool strip found under the parent control.
        /// </summary>
        public abstract void UpdateCustomControl(object parent, IViewForm parentForm);
    }
}
