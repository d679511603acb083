using System;

namespace Base.Interfaces
{
	/// <summary>
	/// A context menu as the drawing code sees it.
	/// </summary>
	public interface IMenu : IDisposable
	{
		bool Visible { get; }
		int ControlID { get; }
	}
}
