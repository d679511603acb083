/*
 * Base for menu factories bound to one drawing area: each member is virtual and does nothing,
 * returns null or returns false, so subclasses override only what they build.
 */
using System;
using System.Collections;
using Base;
using Base.Drawing;
using Base.Interfaces;
using CommonSettings;
using DrawTools.App;
using JaltaRa;
using System.Runtime.InteropServices;

namespace DrawTools {
    [ComVisible(false)]
    public class MenuFactoryBase : IDisposable {
        /// <summary>
        /// The area given at construction, kept for subclasses.
        /// </summary>
        protected DrawAreaControl dac;

        public MenuFactoryBase(DrawAreaControl drawArea) {
            dac = drawArea;
        }
        public virtual void Dispose() { }
        public virtual void SetVisibleStatus(IMenu menu) { }
        public virtual void SetVisibleStatus(IMenu menu, bool visible) { }
        public virtual ArrayList LoadMenu(IMenu cms, MouseEventArgs e, Tool parentTool) { return null; }
        /// <summary>
        /// Forwards with a null subKey, so overriding the two-argument form serves both.
        /// </summary>
        public virtual IMenu CreateMenu(int key) {
            return CreateMenu(key, null);
        }
        public virtual IMenu CreateMenu(int key, string subKey) {
            return null;
        }
        public virtual bool LoadEmbeddedMenu(object menu, string folderPath, string embedded, IViewForm parent) {
            return false;
        }
    }
}
