/*
 * Adapts the shared list title-block selection manager to Windows Forms by forwarding each list
 * operation to the static WindowsListTools helpers, passing itself together with the control.
 * Controls arrive typed as object and are handed on unchanged.
 */
using System.Collections;
using System.Windows.Forms;
using DrawTools.App;

namespace DrawToolsWindows
{
	public class WindowsListTitleBlockSelectionManager :
		DrawTools.ListTitleBlockSelectionManager
	{
		/// <summary>
		/// Adds no state of its own; the draw area control and app manager go straight to the base
		/// class.
		/// </summary>
		public WindowsListTitleBlockSelectionManager (
			DrawTools.DrawAreaControl dac,
			AppManager appin)
			:
			base (dac, appin)
		{
		}

		public override void LoadListControl (
			object controlIn)
		{
			WindowsListTools.LoadListControl (
				this,
				controlIn);
		}

		/// <summary>
		/// Returns the helper's boolean result unchanged.
		/// </summary>
		public override bool SelectItem (
			object controlIn,
			long key,
			string defaultText)
		{
			return WindowsListTools.SelectItem (this, controlIn, key, defaultText);
		}

		public override void SelectItem (
			object controlIn,
			string item,
			int defaultIndex)
		{
			WindowsListTools.SelectItem (this, controlIn, item, defaultIndex);
		}

		public override void SelectAllItems (
			object controlIn,
			string[] items)
		{
			WindowsListTools.SelectAllItems (this, controlIn, items);
		}

		/// <summary>
		/// Overload taking the items as one string rather than an array.
		/// </summary>
		public override void SelectAllItems (
			object controlIn,
			string items)
		{
			WindowsListTools.SelectAllItems (this, controlIn, items);
		}

		public override ControlBase.
			ListEntityBase
			GetSelectedItem (
			object controlIn)
		{
			return WindowsListTools.GetSelectedItem (this, controlIn);
		}

		public override ArrayList GetAllSelectedItems (
			object controlIn)
		{
			return WindowsListTools.GetAllSelectedItems (this, controlIn);
		}

		public override int GetSelectedKey (
			object controlIn)
		{
			// Returns the helper's key as is.
			return WindowsListTools.GetSelectedKey (this, controlIn);
		}
	}
}
