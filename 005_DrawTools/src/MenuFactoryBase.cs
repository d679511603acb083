/*
 * Menu builders share this base class, which keeps the draw area given to the constructor and
 * offers overridable menu hooks. In this class every hook does nothing or returns null or false.
 * The one-argument CreateMenu passes a null sub-key to the two-argument form, so a subclass that
 * overrides only that form handles both calls.
 */
using System;
using System.Collections;

using Base;
using Base.Interfaces;
using Base.Drawing;
using ResourcesBase;

namespace DrawTools
{
    public class MenuFactoryBase :  IDisposable
    {
        /// <summary>
        /// Assigned only by the constructor and never checked for null.
        /// </summary>
        protected DrawAreaControl dac;

        public MenuFactoryBase(DrawAreaControl drawArea)
        {
            dac = drawArea;
        }


        public virtual void Dispose()
        {
        }


        public virtual void SetVisibleStatus(IMenu menu)
        {
        }

        public virtual void SetVisibleStatus(IMenu menu, bool visible)
        {
        }

        public virtual ArrayList LoadMenu(IMenu cms, Base.Drawing.MouseEventArgs e, Tool parentTool)
        {
            // Without an override, callers get null instead of a list of menu items.
            return null;
        }

        public virtual IMenu CreateMenu(int key)
        {
            return CreateMenu(key, null);
        }

        public virtual IMenu CreateMenu(int key, string subKey)
        {
            return null;
        }

        public virtual bool LoadEmbeddedMenu(object menu, string folderPath, string embedded, IViewForm parent)
        {
            return false;
        }

    }
}
