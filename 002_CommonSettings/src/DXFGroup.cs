/*
 * Groups named DXF items into three lists: layers, colours and text. Each list holds SpecialName
 * entries and is serialized as an XML array. Each public operation takes a func string of
 * "LayerName", "ColourName" or "TextName" to pick the list it works on, and any other func makes
 * it do nothing. Entries are found by Key, by NameText, or by filtering with IsValidName.
 * ResetKeys renumbers a list using static start and step values that every instance shares.
 */
using System;
using System.Collections;
using System.Text;
using System.Xml.Serialization;

namespace CommonSettings
{
	/// <summary>
	/// Summary description for DXFGroup.
	/// </summary>
	[Serializable]
	public class DXFGroup : IDisposable
	{
		#region Membership

		/// <summary>
		/// XmlArrayItem with the SpecialName type lets XmlSerializer write and read the untyped
		/// ArrayList as a list of "Name" elements.
		/// </summary>
		[XmlArray("LayerNames"), XmlArrayItem("Name", typeof(SpecialName))]
		public ArrayList LNames = new ArrayList();

		[XmlArray("ColourNames"), XmlArrayItem("Name", typeof(SpecialName))]
		public ArrayList CNames = new ArrayList();

		[XmlArray("TextNames"), XmlArrayItem("Name", typeof(SpecialName))]
		public ArrayList TNames = new ArrayList();

		#endregion

		public DXFGroup()
		{
		}

		#region Destructors

		// For those who are not using a using clause.
		~DXFGroup()
		{
			this.Clear();
		}

		public void Dispose(bool dispose)
		{
			// A false argument does nothing.
			if (dispose) { this.Dispose(); }
		}

		// For those who are.
		public void Dispose()
		{
			this.Clear();
		}

		public void Clear()
		{
			if (this.LNames != null) { this.LNames.Clear(); }
			if (this.CNames != null) { this.CNames.Clear(); }
			if (this.TNames != null) { this.TNames.Clear(); }
		}

		#endregion

		public void CopyTo(string func, SpecialName pro, int key)
		{
			switch (func)
			{
				case "LayerName":
					// The inner break leaves the foreach at the first entry whose Key matches, so
					// later duplicates are ignored; if nothing matches, pro is left untouched.
					foreach (SpecialName name in this.LNames) if (name.Key == key) { name.CopyTo(pro); break; }
					break;
				case "ColourName":
					foreach (SpecialName name in this.CNames) if (name.Key == key) { name.CopyTo(pro); break; }
					break;
				case "TextName":
					foreach (SpecialName name in this.TNames) if (name.Key == key) { name.CopyTo(pro); break; }
					break;
				default:
					break;
			}
		}

		public string GetDisplayData(string func)
		{
			StringBuilder s = new StringBuilder();
			switch (func)
			{
				case "LayerName" :
					foreach (SpecialName name in this.LNames)
					{
						// Only entries that pass IsValidName are added, and their display strings
						// are joined with no separator.
						if (name.IsValidName()) { s.Append(name.GetDisplayData()); }
					}
					break;
				case "ColourName" :
					foreach (SpecialName name in this.CNames)
					{
						if (name.IsValidName()) { s.Append(name.GetDisplayData()); }
					}
					break;
				case "TextName" :
					foreach (SpecialName name in this.TNames)
					{
						if (name.IsValidName()) { s.Append(name.GetDisplayData()); }
					}
					break;
				default: break;
			}
			return s.ToString();
		}

		public void GetAllNamesData(string func, ArrayList names)
		{
			switch (func)
			{
				case "LayerName" :
					foreach (SpecialName name in this.LNames) if (name.IsValidName()) { names.Add(name.NameText); }
					break;
				case "ColourName" :
					foreach (SpecialName name in this.CNames) if (name.IsValidName()) { names.Add(name.NameText); }
					break;
				case "TextName" :
					foreach (SpecialName name in this.TNames) if (name.IsValidName()) { names.Add(name.NameText); }
					break;
				default: break;
			}
		}

		public void GetAllNameKeysData(string func, int grpkey, ArrayList keys)
		{
			switch (func)
			{
				case "LayerName" :
					// Each key is offset by grpkey; for example, grpkey 100 and a name key of 20
					// add 120 to keys.
					foreach (SpecialName name in this.LNames) if (name.IsValidName()) { keys.Add(grpkey + name.Key); }
					break;
				case "ColourName" :
					foreach (SpecialName name in this.CNames) if (name.IsValidName()) { keys.Add(grpkey + name.Key); }
					break;
				case "TextName" :
					foreach (SpecialName name in this.TNames) if (name.IsValidName()) { keys.Add(grpkey + name.Key); }
					break;
				default: break;
			}
		}

		public bool Exists(string func, string data)
		{
			// The search text is trimmed and lower-cased, while stored names are only lower-cased,
			// so " Wall " matches "wall" but a stored "wall " does not match. A null data throws.
			string trn = data.Trim().ToLower();
			switch (func)
			{
				case "LayerName" :
					foreach (SpecialName name in this.LNames) { if (name.NameText.ToLower() == trn) { return true; } }
					break;
				case "ColourName" :
					foreach (SpecialName name in this.CNames) { if (name.NameText.ToLower() == trn) { return true; } }
					break;
				case "TextName" :
					foreach (SpecialName name in this.TNames) { if (name.NameText.ToLower() == trn) { return true; } }
					break;
				default: break;
			}
			return false;
		}

		/// <summary>
		/// Counts the valid names first so the array is exactly that size. Null is returned when
		/// the list has no valid names or func is not recognised.
		/// </summary>
		public string[] GetKeyData(string func)
		{
			string[] keys = null;
			int keyIndex = 0,
				count = 0;
			switch (func)
			{
				case "LayerName": count = this.CountValidKeys(this.LNames); break;
				case "ColourName": count = this.CountValidKeys(this.CNames); break;
				case "TextName": count = this.CountValidKeys(this.TNames); break;
			}
			if (count > 0)
			{
				keys = new string[count];
				switch (func)
				{
					case "LayerName" :
						foreach (SpecialName name in this.LNames)
						{
							if (name.IsValidName()) { keys[keyIndex++] = string.Format("{0}", name.Key); }
						}
						break;
					case "ColourName" :
						foreach (SpecialName name in this.CNames)
						{
							if (name.IsValidName()) { keys[keyIndex++] = string.Format("{0}", name.Key); }
						}
						break;
					case "TextName" :
						foreach (SpecialName name in this.TNames)
						{
							if (name.IsValidName()) { keys[keyIndex++] = string.Format("{0}", name.Key); }
						}
						break;
					default: break;
				}
			}
			return keys;
		}

		/// <summary>
		/// Adds without checking for duplicates. An unknown func drops the item, and true is still
		/// returned.
		/// </summary>
		public bool AddName(string func, SpecialName data)
		{
			switch (func)
			{
				case "LayerName":
					this.LNames.Add(data);
					break;
				case "ColourName":
					this.CNames.Add(data);
					break;
				case "TextName":
					this.TNames.Add(data);
					break;
				default:
					break;
			}
			return true;
		}

		public bool DeleteAllNames(string func)
		{
			switch (func)
			{
				case "LayerName" :
					this.LNames.Clear();
					break;
				case "ColourName" :
					this.CNames.Clear();
					break;
				case "TextName" :
					this.TNames.Clear();
					break;
				default: break;
			}
			return true;
		}

		/// <summary>
		/// Removes only the first entry whose NameText matches exactly, with case counted, unlike
		/// Exists. It returns true whether or not anything was removed.
		/// </summary>
		public bool DeleteName(string func, SpecialName data)
		{
			switch (func)
			{
				case "LayerName" :
					for (int index = 0; index < this.LNames.Count; index++)
					{
						if (((SpecialName)this.LNames[index]).NameText == data.NameText) 
						{ 
							this.LNames.RemoveAt(index);
							break;
						}
					}
					break;
				case "ColourName" :
					for (int index = 0; index < this.CNames.Count; index++)
					{  
						if (((SpecialName)this.CNames[index]).NameText == data.NameText) 
						{ 
							this.CNames.RemoveAt(index);
							break; 
						}
					}
					break;
				case "TextName" :
					for (int index = 0; index < this.TNames.Count ; index++)
					{ 
						if (((SpecialName)this.TNames[index]).NameText == data.NameText) 
						{ 
							this.TNames.RemoveAt(index);
							break; 
						}
					}
					break;
				default: break;
			}
			return true;
		}

		/// <summary>
		/// Finds the entry by Key and replaces its NameText and Contents, keeping the Key. It
		/// returns true even when no key matches.
		/// </summary>
		public bool RenameName(string func, SpecialName data)
		{
			switch (func)
			{
				case "LayerName":
					foreach (SpecialName name in this.LNames)
					{
						if (name.Key == data.Key)
						{
							name.NameText = data.NameText;
							name.Contents = data.Contents;
							return true;
						}
					}
					break;
				case "ColourName":
					foreach (SpecialName name in this.CNames)
					{
						if (name.Key == data.Key)
						{
							name.NameText = data.NameText;
							name.Contents = data.Contents;
							return true;
						}
					}
					break;
				case "TextName":
					foreach (SpecialName name in this.TNames)
					{
						if (name.Key == data.Key)
						{
							name.NameText = data.NameText;
							name.Contents = data.Contents;
							return true;
						}
					}
					break;
				default:
					break;
			}
			return true;
		}

		public int CountValidKeys(ArrayList namesIn)
		{
			int count = 0;
			foreach (SpecialName n in namesIn)
			{
				if (n.IsValidName()) count++;
			}
			return count;
		}

		/// <summary>
		/// These are static, so every DXFGroup numbers its entries from the same start and step.
		/// </summary>
		private static int startKey = 10;
		private static int incrementKey = 10;
		/// <summary>
		/// Renumbers the chosen list in order as 10, 20, 30 and so on, and returns the next free
		/// key. For example, three names get 10, 20 and 30, and the method returns 40; an empty
		/// list or an unknown func returns 10.
		/// </summary>
		public int ResetKeys(string func)
		{
			int key = DXFGroup.startKey;
			switch (func)
			{
				case "LayerName":
					foreach (SpecialName name in this.LNames) 
					{ 
						name.Key = key;
						key += DXFGroup.incrementKey; 
					}
					break;
				case "ColourName":
					foreach (SpecialName name in this.CNames) 
					{ 
						name.Key = key;
						key += DXFGroup.incrementKey; 
					}
					break;
				case "TextName":
					foreach (SpecialName name in this.TNames) 
					{ 
						name.Key = key;
						key += DXFGroup.incrementKey; 
					}
					break;
				default:
					break;
			}
			return key;
		}
	}
}
