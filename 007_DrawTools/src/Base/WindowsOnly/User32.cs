/*
 * Declares P/Invoke entry points into user32.dll for joining and leaving the Windows clipboard
 * viewer chain and for sending window messages, with automatic character-set marshaling.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Base.WindowsOnly
{
	[ComVisible(false)]
	public class User32 
	{
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern IntPtr SetClipboardViewer( IntPtr hWnd );
		
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern bool ChangeClipboardChain( IntPtr hWndRemove, IntPtr hWndNewNext );
		
		[DllImport("user32.dll", CharSet = CharSet.Auto)]
		public static extern int SendMessage( IntPtr hwnd, int wMsg, IntPtr wParam, IntPtr lParam );
	}
}
