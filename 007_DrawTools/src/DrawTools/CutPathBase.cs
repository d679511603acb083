/*
 * Gives a vector path base a lazily built JaltaRa VectorPath that wraps this instance. Both
 * constructors and Close reset it through Init, and Close then calls Clear. The data methods are
 * virtual defaults that report no data, and ToggleEvent only checks whether a control id has the
 * "Menu." prefix.
 */
using System;
using JaltaRa;
using System.Collections;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CutPathBase : VectorPathBase
    {

        /// <summary>
        /// Stays null until the VectorPath getter first runs, and Init sets it back to null.
        /// </summary>
        private JaltaRa.Paths.VectorPath _vectorPath;

        public CutPathBase()
            : base()
        {
            Init();
        }


        public CutPathBase(double createdByOffset, bool noArcsAllowed, int uid, bool extendEnds)
            : base(createdByOffset, noArcsAllowed, uid, extendEnds)
        {
            Init();
        }


        /// <summary>
        /// Clears and drops the cached vector path
        /// </summary>
        public void Init()
        {
            if (_vectorPath != null)
            {
                _vectorPath.Clear();
            }
            _vectorPath = null;
        }


        public virtual void Close()
        {
            // Drops the cached path first, so the next VectorPath read builds a fresh one.
            Init();
            Clear();
        }

        public virtual void SetData(string func, string data)
        {

        }


        /// <summary>
        /// Returns true if the control command came from the menu
        /// </summary>
        /// <param name="controlId">The Control they selected</param>
        public virtual bool ToggleEvent(string controlId)
        {
            // A null controlId throws here, and the match is case-sensitive, so "menu.File"
            // returns false.
            if (controlId.StartsWith("Menu."))
            {
                return true;
            }
            return false;
        }


        public virtual string GetData(string key)
        {
            return "";
        }


        public virtual bool IsData(String question)
        {
            return (false);
        }


        public virtual bool IsData(String question, String key)
        {

            return (false);
        }


        public virtual ArrayList GetArrayData(string key)
        {
            // Returns null rather than an empty list, so callers must check for null.
            return (null);
        }

        public JaltaRa.Paths.VectorPath VectorPath
        {
            get
            {
                // Built on first read, and again after each Init.
                if (_vectorPath == null)
                    _vectorPath = _vectorPath = new JaltaRa.Paths.VectorPath(this);
                return _vectorPath;
            }
        }
    }
}
