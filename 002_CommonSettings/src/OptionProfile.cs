/*
 * Holds one option profile: a key, name, description and default flag, plus a SettingsData block,
 * a list of NameGroup objects holding SpecialName entries, and a DXFGroup with layer, colour and
 * text name lists. Copy makes deep copies: SettingsData and DXFGroup go through an XmlSerializer
 * round trip, and name groups go through CopyGroup. Reset and RefreshNames rebuild or merge names
 * from resource entries read through CStools.GetNextName. Edits that take an int pick a NameGroup
 * by its Key, while the setting methods pick one by GroupName. Display methods return
 * tab-separated lines, each ending in CRLF.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using System.Collections;
using System.Xml.Serialization;
using ResourcesBase;

namespace CommonSettings
{
	[Serializable] 
	public class OptionProfile : IDisposable
	{
		[XmlAttribute()]
		public int Key;
		[XmlAttribute()]
		public bool Default;
		[XmlAttribute()]
		public string ProfileName;
		public string Description;
		public SettingsData Settings = new SettingsData();
		/// <summary>
		/// ArrayList is untyped, so XmlArrayItem tells the serializer to write and read each
		/// element as a NameGroup inside a NameGroups element.
		/// </summary>
		[XmlArrayItem("NameGroup",typeof(NameGroup))]
		[XmlArray("NameGroups")]
		public ArrayList NameGroups = new ArrayList();
		public DXFGroup DXFGroup = new DXFGroup();

        #region "Constructors"
        public OptionProfile()
		{
		}

		public OptionProfile(string name, string desc)
		{
			ProfileName = name;
			Description = desc;
		}

		/// <summary>
		/// Calls Dispose() only when the argument is true; false does nothing.
		/// </summary>
		public void Dispose(bool dispose)
		{
			if(dispose)
				this.Dispose();
		}

		/// <summary>
		/// Disposes the settings, the DXF group and each name group, then empties NameGroups. The
		/// fields keep their references.
		/// </summary>
		public void Dispose()
		{
			if(Settings != null)
				Settings.Dispose();
			if(DXFGroup != null)
				DXFGroup.Dispose();
			if(NameGroups != null)
			{
				foreach(NameGroup nameGrp in NameGroups)
					nameGrp.Dispose();
				NameGroups.Clear();
			}
		}

		/// <summary>
		/// Deep-copies by serializing data to an XML string and deserializing a new instance, which
		/// replaces Settings. Only the members XmlSerializer writes are carried over.
		/// </summary>
		public void Copy(SettingsData data)
		{
			XmlSerializer ser = new XmlSerializer(typeof(SettingsData));
			StringWriter writer = new System.IO.StringWriter();
			ser.Serialize(writer, data);
			StringReader reader = new System.IO.StringReader(writer.ToString());
			Settings = (SettingsData)ser.Deserialize(reader);
			writer.Dispose();
		}

		public void Copy(DXFGroup data)
		{
			XmlSerializer ser = new XmlSerializer(typeof(DXFGroup));
			StringWriter writer = new System.IO.StringWriter();
			ser.Serialize(writer, data);
			StringReader reader = new System.IO.StringReader(writer.ToString());
			this.DXFGroup = (DXFGroup)ser.Deserialize(reader);
			writer.Dispose();
		}

		/// <summary>
		/// Clear runs first because the loop appends to NameGroups, so old groups must be removed
		/// before the copies go in. Clear's key, name and default values are then overwritten from
		/// data.
		/// </summary>
		public void Copy(OptionProfile data)
		{
			this.Clear();
			Key = data.Key;
			ProfileName = data.ProfileName;
			Description = data.Description;
			Default = data.Default;
			this.Copy(data.Settings);
			this.Copy(data.DXFGroup);
			foreach(NameGroup nameGrp in data.NameGroups)
				this.NameGroups.Add(nameGrp.CopyGroup(nameGrp));
		}

		/// <summary>
		/// ResetSpecialNames checks ProfileName, so whether the DGS names are loaded depends on the
		/// current name.
		/// </summary>
		public void Reset()
		{
			SettingsData newdata = new SettingsData();
			this.Copy(newdata);
			DXFGroup newGrp = new DXFGroup();
			this.Copy(newGrp);
			this.ResetSpecialNames();
			this.ResetDXFNames();
		}

		/// <summary>
		/// Builds a temporary profile with the same name so ResetSpecialNames loads the same
		/// resource sets, including the DGS set. Groups are matched by GroupName. A group missing
		/// here is added as a whole copy. For a group that exists, each resource name is added only
		/// if group.ContainsName returns a key of zero or more, which the new entry takes. The name
		/// must also not already be present in any group, compared without case, and its text must
		/// not contain "easycontours".
		/// </summary>
		public void RefreshNames()
		{
			OptionProfile dgsdata = new OptionProfile(ProfileName, Description);
			dgsdata.ResetSpecialNames();
			foreach(NameGroup newgroup in dgsdata.NameGroups)
			{
				bool exists = false;
				foreach(NameGroup group in this.NameGroups)
				{
					if(group.GroupName == newgroup.GroupName)
					{
						exists = true;
						foreach(SpecialName name in newgroup.Names)
						{
							int itemkey = group.ContainsName(name);
							//Special cases ignored
							if(itemkey > -1 && !FindSpecialName(name) && !name.NameText.Contains("easycontours"))
							{
								SpecialName newname = new SpecialName();
								name.CopyTo(newname);
								newname.Key = itemkey;
								group.Names.Add(newname);
							}
						}
					}
				}
				if(!exists)
					NameGroups.Add(newgroup.CopyGroup(newgroup));
			}
		}

		/// <summary>
		/// Resets to a blank profile: key 10, a name from the "CommonAction.New" resource that also
		/// serves as the description, default flag set, and settings, DXF names and name groups
		/// emptied.
		/// </summary>
		public void Clear()
		{
			Key = 10;
			ProfileName = PDN_Resources.GetString("CommonAction.New");
			Description = ProfileName;
			Default = true;
			Settings.Clear();
			DXFGroup.Clear();
			NameGroups.Clear();
		}

		/// <summary>
		/// Example: ProfileName "A", Default true, Description "x" gives "(A)\tx\r\n". An empty
		/// name shows "..." instead.
		/// </summary>
		public string GetDisplayData()
		{
			if(string.IsNullOrEmpty(ProfileName))
				return "...\t" + Description + "\r\n";
			if(Default)
				return "(" + ProfileName + ")\t" + Description + "\r\n";
			else
				return ProfileName + "\t" + Description + "\r\n";
		}

		/// <summary>
		/// Rejects empty text, and rejects text that any group already holds, not only the target
		/// group. ResetKeys on the target group returns the key given to the new entry. If no group
		/// has the key, nothing is added and true is returned.
		/// </summary>
		public bool AddName(int group, SpecialName data)
		{
			if(string.IsNullOrEmpty(data.NameText))
				return false;
			foreach(NameGroup nameGrp in NameGroups)
			{
				if(nameGrp.Exists(data.NameText))
					return false;
			}
			foreach(NameGroup nameGrp in NameGroups)
			{
				if(nameGrp.Key == group)
				{
					int key = nameGrp.ResetKeys();
					data.Key = key;
					return nameGrp.AddName(data);
				}
			}
			return true;
		}

		/// <summary>
		/// Returns false when no group has the key.
		/// </summary>
		public bool DeleteName(int group, SpecialName data)
		{
			foreach(NameGroup nameGrp in NameGroups)
			{
				if(nameGrp.Key == group)
					return nameGrp.DeleteName(data);
			}
			return false;
		}

		public bool ToggleActive(int group, SpecialName data)
		{
			foreach(NameGroup nameGrp in NameGroups)
			{
				if(nameGrp.Key == group)
					return nameGrp.ToggleActive(data);
			}
			return false;
		}

		/// <summary>
		/// The duplicate check is skipped when the text is unchanged, because Exists would
		/// otherwise find the entry being renamed. If no group has the key, true is returned
		/// without a rename.
		/// </summary>
		public bool RenameName(int group, SpecialName data, string oldname)
		{
			if(string.IsNullOrEmpty(data.NameText))
				return false;
			if(oldname != data.NameText)
			{
				foreach(NameGroup nameGrp in NameGroups)
				{
					if(nameGrp.Exists(data.NameText))
						return false;
				}
			}
			foreach(NameGroup nameGrp in NameGroups)
			{
				if(nameGrp.Key == group)
					return nameGrp.RenameName(data);
			}
			return true;
		}

		/// <summary>
		/// Only the first group with the key is used. With no match, pro is left unchanged.
		/// </summary>
		public void CopyNameTo(SpecialName pro, int grp, int key)
		{
			foreach(NameGroup nameGrp in NameGroups)
			{
				if(nameGrp.Key == grp)
				{
					nameGrp.CopyTo(pro, key);
					return;
				}
			}
		}

		/// <summary>
		/// Compares lower-cased text across every group. data.NameText must not be null, because
		/// ToLower is called on it.
		/// </summary>
		public bool FindSpecialName(SpecialName data)
		{
			bool found = false;
			string name = data.NameText.ToLower();
			if(NameGroups.Count > 0)
			{
				foreach(NameGroup group in NameGroups)
				{
					foreach(SpecialName specialname in group.Names)
					{
						if(specialname.NameText.ToLower() == name)
							return true;
					}
				}
			}
			return found;
		}

		/// <summary>
		/// Returns null, not an empty array, when no group contributes a name.
		/// </summary>
		public string[] GetAllNamesData()
		{
			ArrayList keyGrp = new ArrayList();
			if(NameGroups.Count > 0)
			{
				foreach(NameGroup group in NameGroups)
					group.GetAllNamesData(keyGrp);
			}
			if(keyGrp.Count > 0)
			{
				int x = 0;
				string[] skeyGrp = new string[keyGrp.Count];
				foreach(string key in keyGrp)
					skeyGrp[x++] = key;
				return skeyGrp;
			}
			return null;
		}

		/// <summary>
		/// Each group gets group.Key * 10000 as a base; for example, group key 140 passes 1400000.
		/// The result is null when nothing is collected.
		/// </summary>
		public int[] GetAllNameKeysData()
		{
			ArrayList keyGrp = new ArrayList();
			if(NameGroups.Count > 0)
			{
				foreach(NameGroup group in NameGroups)
					group.GetAllNameKeysData(group.Key * 10000, keyGrp);
			}
			if(keyGrp.Count > 0)
			{
				int x = 0;
				int[] skeyGrp = new int[keyGrp.Count];
				foreach(int key in keyGrp)
					skeyGrp[x++] = key;
				return skeyGrp;
			}
			return null;
		}

		/// <summary>
		/// If groupKey belongs to an all-group, every group's lines are included; otherwise only
		/// lines from groups with that key. The result is null when there are no groups, and may be
		/// an empty string otherwise.
		/// </summary>
		public string GetNamesDisplayData(int groupKey)
		{
			string line = null;
			bool isAllGroup = this.IsAllGroup(groupKey);
			if(NameGroups.Count > 0)
			{
				StringBuilder stringBuilder = new StringBuilder(1024);
				foreach(NameGroup group in NameGroups)
				{
					if(group.Key == groupKey || isAllGroup)
					{
						line = group.GetDisplayData();
						if(!string.IsNullOrEmpty(line))
							stringBuilder.Append(line);
					}
				}
				return stringBuilder.ToString();
			}
			return line;
		}

		/// <summary>
		/// When nothing is collected, keyData still holds the last matched group's result, so the
		/// return is null or that group's empty array.
		/// </summary>
		public string[] GetNamesKeyData(int groupKey)
		{
			ArrayList keyGrp = new ArrayList(256);
			string[] keyData = null;
			bool isAllGroup = this.IsAllGroup(groupKey);
			if(NameGroups.Count > 0)
			{
				foreach(NameGroup group in NameGroups)
				{
					if(group.Key == groupKey || isAllGroup)
					{
						keyData = group.GetKeyData(group.Key*10000);
						if(keyData != null)
						{
							for(int x = 0; x < keyData.Length; x++)
								keyGrp.Add(keyData[x]);
						}
					}
				}
			}
			if(keyGrp.Count > 0)
			{
				int x = 0;
				keyData = new string[keyGrp.Count];
				foreach(string key in keyGrp)
					keyData[x++] = key;
			}
			return keyData;
		}

		public string GetDXFNamesDisplayData(string func)
		{
			return this.DXFGroup.GetDisplayData(func);
		}

		public string[] GetDXFNamesKeyData(string func)
		{
			return this.DXFGroup.GetKeyData(func);
		}

		/// <summary>
		/// Replaces the list chosen by func with one SpecialName per row, built from columns 1 and
		/// 2, and column 0 is not read. Deleted rows are skipped because reading ItemArray on a
		/// deleted DataRow throws. Keys are renumbered afterwards.
		/// </summary>
		public void ReplaceDXFNames(DataTable data, string func)
		{
			SpecialName name;
			this.DXFGroup.DeleteAllNames(func);
			foreach(DataRow row in data.Rows)
			{
				if(row.RowState != DataRowState.Deleted)
				{
					name = new SpecialName(row.ItemArray.GetValue(1).ToString(), row.ItemArray.GetValue(2).ToString());
					this.DXFGroup.AddName(func, name);
				}
			}
			this.DXFGroup.ResetKeys(func);
		}

		/// <summary>
		/// GetNextName updates group and key through ref. A group of 1000, 2000 or 3000 sends the
		/// entry to the layer, colour or text list, and any other group value drops it. key is
		/// advanced after every entry, stored or not, before the next read.
		/// </summary>
		public void ResetDXFNames()
		{
			if(this.DXFGroup != null)
				this.DXFGroup.Clear();
			bool result = true;
			int group = 1000;
			int key = 0;
			string[] nameData = CStools.GetNextName("DXF.Names.", ref group, ref key, ref result);
			while(nameData != null)
			{
				if(nameData.Length > 1)
				{
					SpecialName newname = new SpecialName();
					newname.Key = key;
					newname.NameText = nameData[0];
					newname.Contents = nameData[1];
					if(group == 1000)
						this.DXFGroup.LNames.Add(newname);
					else if(group == 2000)
						this.DXFGroup.CNames.Add(newname);
					else if(group == 3000)
						this.DXFGroup.TNames.Add(newname);
				}
				key++;
				nameData = CStools.GetNextName("DXF.Names.", ref group, ref key, ref result);
			}
			this.DXFGroup.ResetKeys("LayerName");
			this.DXFGroup.ResetKeys("ColourName");
			this.DXFGroup.ResetKeys("TextName");
		}

		/// <summary>
		/// Loads "Special.Names" starting at group 1000. Only for a profile named exactly "DGS"
		/// does it also load "Special.Names.DGS" starting at 14000. The first call's return value
		/// is discarded.
		/// </summary>
		public void ResetSpecialNames()
		{
			int group = 1000;
			if(this.NameGroups != null)
				this.NameGroups.Clear();
			group = this.ResetSpecialNameGroup("Special.Names", PDN_Resources.GetString("Special.Names.All.Text"), group);
			if(ProfileName == "DGS")
			{
				group = 14000;
				group = this.ResetSpecialNameGroup("Special.Names.DGS", PDN_Resources.GetString("Special.Names.All.Text"), group);
			}
		}

		/// <summary>
		/// While result is true, an entry with two or more fields starts a new group, and result is
		/// then set to false so later entries become names in that group. The group key is groupkey
		/// / 100; for example, 1000 gives 10 and 14000 gives 140. The first entry read must be a
		/// header, because nameGrp is null until one is seen. The return value is the group counter
		/// after the last read.
		/// </summary>
		private int ResetSpecialNameGroup(string group, string allString, int startGroupKey)
		{
			NameGroup nameGrp = null;
			bool result = true;
			int groupkey = startGroupKey;
			int namekey = 0; 
			string[] nameData = CStools.GetNextName(group + ".", ref groupkey, ref namekey, ref result);
			while(nameData != null)
			{
				if(result && nameData.Length > 1)
				{
					nameGrp = new NameGroup();
					nameGrp.Clear();
					nameGrp.Key = groupkey/100;
					nameGrp.GroupName = nameData[0];
					nameGrp.Description = nameData[1];
					nameGrp.AllGroup = (nameData[0].Contains(allString));
					NameGroups.Add(nameGrp);
					result = false;
				}
				else if(nameData.Length > 1)
				{
					SpecialName nameSet = new SpecialName();
					nameSet.Key = namekey;
					nameSet.NameText = nameData[0];
					// Single quotes in the contents become double quotes.
					nameSet.Contents = nameData[1].Replace('\'', '"');
					// Optional flags sit in fields 2 to 4. A value bool.Parse rejects skips that
					// flag and any later ones, but the entry is still added.
					try
					{
						if(nameData.Length > 2)
							nameSet.SystemFlag = bool.Parse(nameData[2]);
						if(nameData.Length > 3)
							nameSet.Prompt = bool.Parse(nameData[3]);
						if(nameData.Length > 4)
							nameSet.InJobFile = bool.Parse(nameData[4]);
					}
					catch(Exception) {}
					nameGrp.Names.Add(nameSet);
				}
				// namekey advances for headers as well as names.
				namekey++;
				nameData = CStools.GetNextName(group + ".", ref groupkey, ref namekey, ref result);
			}
		return groupkey;
	}

		/// <summary>
		/// Renumbers names in the first group with the key only.
		/// </summary>
		public void ResetNameGroupKeys(int groupKey)
		{
			if(NameGroups.Count > 0)
			{
				foreach(NameGroup group in NameGroups)
				{
					if(group.Key == groupKey)
					{
						group.ResetKeys();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Returns an empty string when no group has the key.
		/// </summary>
		public string GetGroupNameDescription(int groupKey)
		{
			string result = "";
			if(NameGroups.Count > 0)
			{
				foreach(NameGroup group in NameGroups)
				{
					if(group.Key == groupKey)
					{
						result = group.Description;
						break;
					}
				}
			}
			return result;
		}

		public string GetNamedData(string groupName)
		{
			return this.GetNamedData(groupName, null, false);
		}

		/// <summary>
		/// A null or empty groupName matches all groups, and only active entries are listed.
		/// Removing the prefix uses Replace, which drops every occurrence; for example, prefix "A."
		/// on "A.B.A.C" gives "B.C". For "Attributes", each line is name without its XML key,
		/// contents, true or false, and key, separated by tabs; other groups list only the name.
		/// </summary>
		public string GetNamedData(string groupName, string namePrefix, bool removeNamePrefix)
		{
			StringBuilder stringBuilder = new StringBuilder(1024);
			string name;
			string key;
			foreach(NameGroup group in NameGroups)
			{
				if(string.IsNullOrEmpty(groupName) || group.GroupName == groupName)
				{
					foreach(SpecialName item in group.Names)
					{
						if(item.Active)
						{
							if(string.IsNullOrEmpty(namePrefix) || item.NameText.StartsWith(namePrefix))
							{
								name = item.NameText;
								if(removeNamePrefix && !string.IsNullOrEmpty(namePrefix))
									name = item.NameText.Replace(namePrefix, "");
								if(groupName == "Attributes")
								{
									key = CStools.GetTextXmlKeyFromName(name);
									stringBuilder.Append(CStools.GetStandardStringForNullString(CStools.RemoveXmlKeyFromName(name)));
									stringBuilder.Append("\t");
									stringBuilder.Append(CStools.GetStandardStringForNullString(item.Contents));
									if(CStools.GetTextDisplayKey(item.Contents))
										stringBuilder.Append("\ttrue\t");
									else
										stringBuilder.Append("\tfalse\t");
									stringBuilder.Append(CStools.GetStandardStringForNullString(key));
								}
								else
									stringBuilder.Append(name);
								stringBuilder.Append("\r\n");
							}
						}
					}
				}
			}
			return(stringBuilder.ToString());
		}

		/// <summary>
		/// The result runs in NameGroups order, so index i matches index i of GetGroupKeyData.
		/// </summary>
		public ArrayList GetGroupDisplayData()
		{
			ArrayList groups = new ArrayList();
			if(NameGroups.Count > 0)
			{
				foreach(NameGroup group in NameGroups)
					groups.Add(group.GroupName);
			}
			return groups;
		}

		public ArrayList GetGroupKeyData()
		{
			ArrayList groups = new ArrayList();
			if(NameGroups.Count > 0)
			{
				foreach(NameGroup group in NameGroups)
					groups.Add(group.Key);
			}
			return groups;
		}

		/// <summary>
		/// True only when a group has this key and its AllGroup flag is set.
		/// </summary>
		public bool IsAllGroup(int groupKey)
		{
			foreach(NameGroup group in NameGroups)
			{
				if(group.Key == groupKey && group.AllGroup)
					return true;
			}
			return false;
		}

		#region "Name Settings"
		/// <summary>
		/// Returns the first active entry whose text matches exactly. Inactive entries are
		/// invisible to the rename, copy and content-update methods that rely on this.
		/// </summary>
		public SpecialName GetSpecialSetting(string groupName, string name)
		{
			foreach(NameGroup group in NameGroups)
			{
				if(string.IsNullOrEmpty(groupName) || group.GroupName == groupName)
				{
					foreach(SpecialName item in group.Names)
					{
						if(item.Active && item.NameText == name)
							return item;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Deletes from the first matching group only. With an empty groupName, that is the first
		/// group in the list.
		/// </summary>
		public void DeleteSetting(string groupName, string name)
		{
			foreach(NameGroup group in NameGroups)
			{
				if(string.IsNullOrEmpty(groupName) || group.GroupName == groupName)
				{
					group.DeleteName(name);
					return;
				}
			}
		}

		/// <summary>
		/// With an empty groupName, the source name is searched in every group, but the copy is
		/// added to the first group, and that group's keys are then renumbered.
		/// </summary>
		public void CopySetting(string groupName, string name, string newname)
		{
			foreach(NameGroup group in NameGroups)
			{
				if(string.IsNullOrEmpty(groupName) || group.GroupName == groupName)
				{
					SpecialName data = this.GetSpecialSetting(groupName, name);
					if(data != null)
					{
						SpecialName newdata = new SpecialName(data);
						newdata.NameText = newname;
						group.AddName(newdata);
						group.ResetKeys();
						return;
					}
				}
			}
		}

		/// <summary>
		/// A missing name becomes "New " plus the key ResetKeys returns. When no group matches, a
		/// new group is created with the default name "New 10". ResetNameGroupsKeys then renumbers
		/// every group, which changes group keys held elsewhere.
		/// </summary>
		public void AddNewSetting(string groupName, string name)
		{
			bool isAdded = false;
			foreach(NameGroup group in NameGroups)
			{
				if(string.IsNullOrEmpty(groupName) || group.GroupName == groupName)
				{
					if(string.IsNullOrEmpty(name))
					{
						int index = group.ResetKeys();
						name = "New " + index.ToString();
					}
					group.AddName(new SpecialName(name, name));
					group.ResetKeys();
					isAdded = true;
					break;
				}
			}
			if(!isAdded)
			{
				NameGroup group = new NameGroup();
				group.GroupName = groupName;
				NameGroups.Add(group);
				if(string.IsNullOrEmpty(name))
				{
					group.ResetKeys();
					name = "New 10";
				}
				group.AddName(new SpecialName(name,name));
				group.ResetKeys();
				this.ResetNameGroupsKeys();
			}
		}

		public void RenameSetting(string groupName, string name, string newname)
		{
			SpecialName data = this.GetSpecialSetting(groupName, name);
			if(data != null)
				data.NameText = newname;
		}

		public void UpdateSettingContent(string name, string content)
		{
			SpecialName data = this.GetSpecialSetting(null, name);
			if(data != null)
				data.Contents = content;
		}

		/// <summary>
		/// Only groups named "Text.Styles" are searched. When no entry is found, the fallback is a
		/// new TextStyle(false).
		/// </summary>
		public TextStyle GetTextStyle(string name)
		{
			foreach(NameGroup group in NameGroups)
			{
				if(group.GroupName == "Text.Styles")
				{
					SpecialName data = group.GetName(name);
					if(data != null)
					{
						return TextStyle.GetTextStyle(data.Contents);
					}
				}
			}
			return new TextStyle(false);
		}

		/// <summary>
		/// If the first "Text.Styles" group lacks the name, the loop stops and nothing is stored or
		/// created.
		/// </summary>
		public void UpdateTextStyle(TextStyle style, string name)
		{
			foreach(NameGroup group in NameGroups)
			{
				if(group.GroupName == "Text.Styles")
				{
					SpecialName data = group.GetName(name);
					if(data == null)
						break;
					data.Contents = style.GetXMLString();
					return;
				}
			}
		}

		/// <summary>
		/// Renumbers groups in list order by steps of 10; for example, three groups get 10, 20 and
		/// 30. This differs from the keys derived from resources.
		/// </summary>
		public void ResetNameGroupsKeys()
		{
			int curkey = 10;
			foreach(NameGroup group in NameGroups)
			{
				group.Key = curkey;
				curkey += 10;
			}
		}

		#endregion "Name Settings"
		/// <summary>
		/// func picks the source list, and an unknown func adds nothing. Keys already in the
		/// dictionary are kept, so the first entry with a given text wins. The entries themselves
		/// are added, not copies.
		/// </summary>
		public void LoadNamesDictionary(string func, System.Collections.Generic.Dictionary<string, SpecialName> list)
		{
			switch(func)
			{
				case "Names" :
					if(NameGroups.Count > 0)
					{
						foreach(NameGroup group in NameGroups)
						{
							foreach(SpecialName item in group.Names)
							{
								if(!list.ContainsKey(item.NameText))
									list.Add(item.NameText, item);
							}
						}
					}
					break;
				case "Layers" :
					foreach (SpecialName item in DXFGroup.LNames)
					{
						if(!list.ContainsKey(item.NameText))
							list.Add(item.NameText, item);
					}
					break;
				case "Colours" :
					foreach (SpecialName item in DXFGroup.CNames)
					{
						if(!list.ContainsKey(item.NameText))
							list.Add(item.NameText, item);
					}
					break;
				case "Texts" :
					foreach (SpecialName item in DXFGroup.TNames)
					{
						if(!list.ContainsKey(item.NameText))
							list.Add(item.NameText, item);
					}
					break;
			}
		}
		
		public void GetProgramSettings(CurrentSettings pgmset)
		{
			this.Settings.GetProgramSettings(pgmset);
		}
		
		public void StoreProgramSettings(CurrentSettings pgmset)
		{
			this.Settings.StoreProgramSettings(pgmset);
		}
	}
}
#endregion
