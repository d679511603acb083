/*
 * Extends the base vector path with a lazily created VectorPath, which Init and Close throw away,
 * plus overridable data and event hooks that by default store nothing, return empty or false
 * answers, and accept only "Menu." control ids.
 */
using System;
using JaltaRa.Paths;

namespace DrawTools
{
	public class CutPathBase : JaltaRa.VectorPathBase
	{
		private JaltaRa.Paths.VectorPath _vectorPath;
		public CutPathBase() : base()
		{
			Init();
		}
		public CutPathBase(double createdByOffset, bool noArcsAllowed, int uid, bool extendEnds) : base(createdByOffset, noArcsAllowed, uid, extendEnds)
		{
			Init();
		}
		public void Init()
		{
			// The cached path is cleared before the reference is dropped, so the next VectorPath
			// read builds a new one.
			if (_vectorPath != null)
				_vectorPath.Clear();
			_vectorPath = null;
		}
		/// <summary>
		/// Close Geometry
		/// </summary>
		public virtual void Close()
		{
			Init();
			Clear();
		}
		public virtual void SetData(string func, string data)
		{
		}
		public virtual bool ToggleEvent(string controlId)
		{
			// Any id that starts with "Menu." counts as handled.
			if (controlId.StartsWith("Menu."))
				return true;
			return false;
		}
		public virtual string GetData(string key)
		{
			return "";
		}
		public virtual bool IsData(string question)
		{
			return false;
		}
		public virtual bool IsData(string question, string key)
		{
			return false;
		}
		public virtual System.Collections.ArrayList GetArrayData(string key)
		{
			return null;
		}
		public JaltaRa.Paths.VectorPath VectorPath
		{
			get
			{
				// Built on first read, not in the constructors.
				if (_vectorPath == null)
					_vectorPath = _vectorPath = new JaltaRa.Paths.VectorPath(this);
				return _vectorPath;
			}
		}
	}
}
