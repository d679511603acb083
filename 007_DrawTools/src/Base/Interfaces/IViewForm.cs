/*
 * Presents a window to the drawing code only through plain values. Integer command and control
 * ids, page numbers and string function names carry commands and data in both directions. Sizes
 * and points use the Base.Drawing types, so callers need no Windows Forms type. The form is
 * disposable and can be shown modally over another IViewForm through ShowViewDialog.
 */
using System;
using System.Collections;
using Base.Messages;

namespace Base.Interfaces
{
	/// <summary>
	/// A window (the main form or a modal input form) as the drawing code sees it: commands and
	/// data go in and out by name.
	/// </summary>
	public interface IViewForm : IDisposable
	{
		/// <summary>
		/// Tells the caller whether it must go through Invoke to reach the window from the current
		/// thread.
		/// </summary>
		bool InvokeRequired { get; }

		void Close();
		void Hide();
		object Invoke(Delegate method);
		MessageResult ShowViewDialog(IViewForm owner);
		Base.Drawing.Point PointToScreen(int x, int y);
		bool ContainsHandle(IntPtr handle);

		/// <summary>
		/// These overloads pick a command by user command id, by name, or by name with a string
		/// argument, and they return the window's answer as an object.
		/// </summary>
		object SendCommand(int userCommandId);
		object SendCommand(string command);
		object SendCommand(string command, string data);
		void SendMessage(int msgID);

		bool IsValid();
		bool IsValid(string func);
		bool IsValid(string func, ArrayList Data);
		bool IsValid(string func, string[] Data);

		void SetExtraData(string func);
		void SetExtraData(string func, object data);
		string GetExtraData(string func);
		string GetExtraData(int func);
		object GetExtraObjectData(string func);
		ArrayList GetArrayData(string func);
		void SetArrayData(string func, ArrayList data);
		string[] GetStringData(string func);
		char GetCharData(string func);
		object GetListEntity(string func);
		void SetData(string[] data, int page);
		string GetData(int index, int page);
		bool GetSwitch(string name);
		void SetSwitch(string name, bool value);

		void EnableControl(int controlId, int page, bool enable);
		void SetFocus(int controlId, int page);
		void SetFocus(int controlId, string error, bool focusOnError, int page, bool activate);
		void ClearInputFields(int func, int page);
		void SetStateOfControls();
		void DisplayStatusText(string text);
		/// <summary>
		/// Returns Base.Drawing.Size, so this interface needs no System.Drawing type.
		/// </summary>
		Base.Drawing.Size GetViewSize();
		Base.Drawing.Size GetViewSize(string name);
		string FindButtonHit(int x, int y, char type, int page);

		void ShowBalloon(string text);
		void ShowBalloon(string text, bool top);
		void ShowBalloon(string text, int icon);
		void ShowBalloon(string text, object[] data);
		void ShowBalloon(string caption, string text, int icon);
		void ShowBalloon(string caption, string text, int icon, int timeToShow, bool top, object[] data);

		void LoadMenuStrip(object menu, string name, object data);
		void LoadToolBar(string func, string oldName, string newName, bool largeImage, bool showText, ArrayList tools = null);
		void AddToolBarItem(string name, object item, uint id);
		void SetToolStripItem(string name, object data);
		void MainForm_MouseWheel(object sender, EventArgs e);
		void StartGPTimer();
		void StartBackgroupWorker(object work, object data);
	}
}
