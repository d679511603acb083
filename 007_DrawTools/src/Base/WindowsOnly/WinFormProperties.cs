/*
 * Persists form window placement in the current user's registry under a Software key built from
 * the company and product names. WinFormPropertiesManager loads a form's top, left, width, height,
 * window state and any ex_-prefixed extra values from its subkey, writes them back in SaveForm,
 * and ResetWindows overwrites them with start positions. WinFormPropertiesReset walks every subkey
 * under Forms and, when asked to reset, gives each found form a staggered start position.
 */
using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Microsoft.Win32;
using Base;
using Base.Controls;
using ResourcesBase;

namespace Base.WindowsOnly
{
	/// <summary>
	/// Summary description for WinFormPropertiesManager.
	/// </summary>
	internal class WinFormPropertiesManager : FormPropertiesManager
	{
		// single control properties
		private RegistryKey baseKey;

		public WinFormPropertiesManager(bool localMachine, bool writable) : base(localMachine, writable)
		{}

		public WinFormPropertiesManager(string formName) : base(formName)
		{
			// Loading happens only when a name is given and the base key is already open; a
			// missing subkey just marks the form as not found.
			if (formName != null && formName != "" && baseKey != null) 
			{  // try to find form
				RegistryKey key = this.baseKey.OpenSubKey(this.keyPath);
				if (key == null) 
				{
					this.formFound = false;
				}
				else 
				{
					this.formFound = true;
					string[] setNames = key.GetValueNames();
					if (setNames != null) {
						foreach (string valueName in setNames) 
						{
							object value = key.GetValue(valueName);
							switch (valueName) 
							{
								case "top":
									int t = Convert.ToInt32(value);
									this.top = t;
									this.topOld = t;
									break;
								case "left":
									int l = Convert.ToInt32(value);
									this.left = l;
									this.leftOld = l;
									break;
								case "width":
									int w = Convert.ToInt32(value);
									// A zero or negative stored width keeps the current width, and
									// the old-value copy is taken after that check so both agree.
									if (w > 0)
									{
										this.width = w;
									}
									this.widthOld = this.width;
									break;
								case "height":
									int h = Convert.ToInt32(value);
									if (h > 0)
									{
										this.height = h;
									}
									this.heightOld = this.height;
									break;
								case "windowState":
									this.windowState = (FormWindowState)Convert.ToInt32(value);
									break;
								default:
									// check for extra properties 
									// these should have been stored in prefix "ex_"
									if (this.extras == null) 
									{
										this.extras = new SortedList<string, object>();
									}
									// Any other value name is treated as an extra and stored
									// without its first three characters, the ex_ prefix that
									// SaveForm adds.
									this.extras.Add(valueName.Substring(3), value);
									break;
							}
						}
					}
					key.Close();
					
				}
				
				this.baseKey.Close();
			}
		}

		protected override void openBaseKey(bool localMachine, bool writable) 
		{
			string basePath = "Software\\" + PDN_Resources.GetString("Application.CompanyName") + "\\" + Application.ProductName;
			if (!localMachine) 
			{
				this.baseKey = Registry.CurrentUser.OpenSubKey(basePath, writable);
			}
			// If no key is open and writable is set, the key is created under the current user,
			// also when localMachine is true, which skips the open step.
			if ((this.baseKey == null) & writable) 
			{
				this.baseKey = Registry.CurrentUser.CreateSubKey(basePath);
			}
		}

		public override void ResetWindows(int[] rectDetail, int startx, int starty) 
		{

			this.openBaseKey();

			RegistryKey key = this.baseKey.OpenSubKey(this.keyPath, true);
				
			// A missing form key is created empty; only an existing key gets its values reset.
			if (key == null) 
			{	
				key = this.baseKey.CreateSubKey(this.keyPath);
			}
			else 
			{
				
				// Width and height 0 make the loading constructor, which ignores non-positive
				// sizes, keep its default size on the next load.
				key.SetValue("width", 0);
				key.SetValue("height", 0);
				key.SetValue("top", starty);
				key.SetValue("left", startx);
				key.SetValue("windowState", Convert.ToInt32(FormWindowState.Normal));

				if (this.extras != null) 
				{
					foreach (string exKey in this.extras.Keys) 
					{
						object val = this.extras[exKey];
						// Extras are cleared by type: strings become empty, ints become 0, and
						// values of any other type keep their stored value.
						if (val.GetType() == typeof(string)) 
						{
							key.SetValue("ex_" + exKey, "");
						}
						else if (val.GetType() == typeof(int))
						{
							key.SetValue("ex_" + exKey, 0);
						}
						
					}
				}

			}
			key.Close();

			this.baseKey.Close();
		}

		public override void SaveForm() 
		{
			this.openBaseKey();

			RegistryKey key = this.baseKey.OpenSubKey(this.keyPath, true);
				
			// if not found create it
			if (key == null) 
			{	
				key = this.baseKey.CreateSubKey(this.keyPath);
			}
			key.SetValue("top", this.top);
			key.SetValue("left", this.left);
			
			key.SetValue("width", this.width);
			key.SetValue("height", this.height);
			
			key.SetValue("windowState", Convert.ToInt32(this.windowState));
				
			if (this.extras != null) 
			{
				foreach (string exKey in this.extras.Keys) 
				{
					// Extras are written back with the ex_ prefix that the constructor strips on
					// load.
					key.SetValue("ex_" + exKey, this.extras[exKey]);
				}
			}
			
			key.Close();
			this.baseKey.Close();
		}


		public override string GetKey(string key , string item) 
		{
			// Returns ProductId and RegisteredOwner from the given local-machine key joined by a
			// colon, putting each missing value's name in its place; a missing key yields an empty
			// string.
			RegistryKey key1 = Registry.LocalMachine.OpenSubKey(key);
			
			if (key1 != null) 
			{
				object product_id   = key1.GetValue("ProductId");
				object	reg_Owner     =	key1.GetValue("RegisteredOwner");
				if (product_id != null && reg_Owner != null) 
					return product_id.ToString() + ":" + reg_Owner.ToString();
				else if (product_id != null)
					return product_id.ToString() + ":RegisteredOwner";
				else if (reg_Owner != null)
					return "ProductId:" + reg_Owner.ToString();
				else 
					return "ProductId:RegisteredOwner";
			}
			return "";
		}
	

	}


	[System.Runtime.InteropServices.ComVisible(false)]
	public class WinFormPropertiesReset
	{
		public bool FormFound;
		string keyPath;
		RegistryKey baseKey;

		public void OpenBaseKey() 
		{

			string basePath = "Software\\" + PDN_Resources.GetString("Application.CompanyName") + "\\" + PDN_Resources.GetString("Application.ProductName");
			this.baseKey = Registry.CurrentUser.OpenSubKey(basePath, true);
			if (this.baseKey == null) 
			{
				this.baseKey = Registry.CurrentUser.CreateSubKey(basePath);
			}
		}


		public WinFormPropertiesReset(bool reset, Rectangle rect) 
		{

			
			this.OpenBaseKey();

			this.keyPath = "Forms\\";
			// try to find form
			RegistryKey key = this.baseKey.OpenSubKey(this.keyPath);
			if (key == null) 
			{
				this.FormFound = false;
			}
			else 
			{
				this.FormFound = true;
				// Start positions begin at 100,100 and step 40 pixels right per reset form. Past
				// two thirds of the rectangle's width the column returns to 100 and the row drops
				// 50, and past two thirds of its height the row returns to 100. With width 600 the
				// columns used are 100, 140 and on up to 380, then 100 again at row 150.
				int delaytop = 100;
				int delayleft = 100;
				string[] subkeyNames = key.GetSubKeyNames();
				if (reset)
				{
					foreach (string subKey in subkeyNames)
					{
						FormPropertiesManager propertyManager = new WinFormPropertiesManager(subKey);
						if(propertyManager.FormFound)
						{		
							int[] rectDetail = new int[4]{rect.X, rect.Y, rect.Width, rect.Height};
							propertyManager.ResetWindows(rectDetail, delayleft, delaytop);
							delayleft += 40;
							if (delayleft > (rect.Width*2/3))
							{
								delayleft = 100;
								delaytop += 50;
								if (delaytop > (rect.Height*2/3))
								{
									delaytop = 100;
								}
							}
						}
					}
				}
				key.Close();
			}
			this.baseKey.Close();
		}
	}
}
