/*
 * Keeps the draw-area control for derived factories and maps an integer key, with an optional sub
 * key, to a form; here both CreateForm versions return null and Dispose does nothing.
 */
using System;
using Base.Interfaces;

namespace DrawTools
{
    /// <summary>
    /// Base instantiation of form factory to create other forms
    /// </summary>
    public class FormFactoryBase : IDisposable
    {
        protected DrawAreaControl dac;
        public FormFactoryBase(DrawAreaControl drawArea)
        {
            dac = drawArea;
        }

        public virtual void Dispose()
        {
        }

        public virtual IViewForm CreateForm(int key)
        {
            return CreateForm(key, null);
        }
        public virtual IViewForm CreateForm(int key, string subKey)
        {
            return null;
        }


    }
}
