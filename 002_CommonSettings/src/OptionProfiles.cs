/*
 * Holds the persisted settings document. It keeps a list of OptionProfile entries addressed by
 * integer keys, a list of named plot settings, and a machine data string that is split into
 * separate XML documents, one per machine entry. Most profile operations scan ProfileData for the
 * entry whose Key equals CurrentProfile and forward the call to it. LoadMachineList must run after
 * MachineDataString is set, because it fills machineList and currentMachineIndex, which every
 * ReadKey, IsKey and expiry check depends on. Changes to machine entries are written back by
 * UpdateMachineList, which rebuilds MachineDataString from the non-empty entries and may refill
 * WarningCount.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using JaltaRa;
using Base;
using ResourcesBase;

namespace CommonSettings
{
	/// <summary>
	/// Serialised under the root element "ValroniaProfiles" with no namespace, so renaming any
	/// XmlElement or XmlArray name below breaks reading of stored settings.
	/// </summary>
	[XmlRoot("ValroniaProfiles", Namespace = "", IsNullable = false)]
	public class OptionProfiles : IDisposable
	{
		/// <summary>
		/// Keys start at startKey and grow in steps of incrementKey. ResetKeys numbers profiles 10,
		/// 20, 30, and Add and NextKey give the highest key plus 10.
		/// </summary>
		private static int startKey = 10;
		private static int incrementKey = 10;

		// keep
		[XmlElement("ProgramBuild")]		public string	Build;
		[XmlElement("ProgramBuildDateUS")]	public string	BuildDate;
		[XmlElement("ChangeGraphicsRegion")]public int		ChangeGraphicsRegion;
		/// <summary>
		/// SetBuildAndRegion moves the loaded value into VersionPrevious and then sets this back to
		/// 60.
		/// </summary>
		[XmlElement("ProgramVersion")]		public int		Version					= 60;
		[XmlElement("ProgramRegion")]		public string	ProgramRegion			= "EN";
		/// <summary>
		/// Key of the active profile. When no profile has this key, GetProfile falls back to the
		/// first entry, while forwarding methods such as AddName do nothing.
		/// </summary>
		[XmlElement("CurrentProfile")]		public int		CurrentProfile			= startKey;
		[XmlElement("WarningDate")]			public string	WarningDate				= "";
		[XmlElement("MDS")]					public string	MDS						= "0";

		[XmlArray("ProfileData")]
		[XmlArrayItem("Profile", typeof(OptionProfile))]
		public ArrayList	ProfileData;

		[XmlArray("PlotSettingsData")]
		[XmlArrayItem("PlotSettings", typeof(CurrentSettingsPlot))]
		public ArrayList	PlotSettingsData;

		// protect
		[XmlElement("MachineData")]			public byte[]	MachineData;
		/// <summary>
		/// Countdown that GetExpiryDays uses to space out expiry warnings. It is serialised, so the
		/// countdown survives restarts, and UpdateMachineList refills it from WarningLimit once it
		/// is spent.
		/// </summary>
		[XmlElement("WarningCount")]		public int		WarningCount;
		/// <summary>
		/// These read from the current machine entry and give null when no entry matches this
		/// machine.
		/// </summary>
		[XmlIgnore] public string MachineEmail		{ get { return ReadKey("email"); } }
		[XmlIgnore] public string EndDate			{ get { return ReadKey("enddate"); } }
		[XmlIgnore] public string MachineMobile		{ get { return ReadKey("mobile"); } }
		[XmlIgnore] public string MachineDataString	= null;
		[XmlIgnore] public int VersionPrevious		= 0;
		[XmlIgnore] public bool SaveRequired		= false;
		[XmlIgnore] public string BuildPrevious		= null;

		/// <summary>
		/// Holds one XML document per element, cut from MachineDataString by LoadMachineList. An
		/// empty element marks an entry that the next UpdateMachineList drops.
		/// </summary>
		[XmlIgnore] private string[] machineList	= null;
		[XmlIgnore] public string MachineDGSId		= null;

		// local working
		[XmlIgnore] private int currentMachineIndex	= -1;
		/// <summary>
		/// This field is not marked XmlIgnore, so XmlSerializer writes it as a public field under
		/// its own name. UpdateMachineList copies it into WarningCount.
		/// </summary>
		public int WarningLimit			= 10;


		/// <summary>
		/// Both lists start empty, so a new instance can be scanned by the profile loops without
		/// null checks.
		/// </summary>
		public OptionProfiles()
		{
			ProfileData = new ArrayList();
			PlotSettingsData = new ArrayList();
		}

		/// <summary>
		/// Forwards to Dispose() only when dispose is true; false does nothing.
		/// </summary>
		public void Dispose(bool dispose)
		{
			if(dispose)
				this.Dispose();
		}

		/// <summary>
		/// The region is always replaced. The build stamping runs only while BuildPrevious is
		/// empty, which is once per session because BuildPrevious is not serialised. If the stored
		/// Build was itself empty, BuildPrevious stays empty and the next call stamps again,
		/// overwriting VersionPrevious with 60.
		/// </summary>
		public void SetBuildAndRegion(string region)
		{
			ProgramRegion = region;
			if(string.IsNullOrEmpty(BuildPrevious))
			{
				BuildPrevious = this.Build;
				VersionPrevious = Version;
				Version = 60;
				BuildDate = PDN_Resources.GetString("Application.ProductName.Build.Date.US");
				Build = PDN_Resources.GetString("Application.ProductName.Build");
			}
		}

		/// <summary>
		/// True when at least one profile is loaded.
		/// </summary>
		public bool IsValid()
		{
			return ((ProfileData != null) && (ProfileData.Count > 0));
		}

		public bool IsKeyValid()
		{
			return IsValid() && IsKey();
		}

		/// <summary>
		/// Checks run in order and the first decisive one wins. schoolmenu never expires, while a
		/// missing machine entry or a true student flag always expires. A rego status expires once
		/// GetDaysTillExpiry drops below zero. Otherwise a build dated within the last 14 days is
		/// not expired. Past that, CreateDate must parse and lie no more than one day ahead and no
		/// more than 15 days back, and LastRunCount must not exceed 30. Any failure counts as
		/// expired.
		/// </summary>
		public bool IsKeyExpired(bool schoolmenu)
		{
			if(schoolmenu) return false;
			if(currentMachineIndex == -1) return true;
			if(CStools.IsTrue(ReadKey("student"))) return true;

			bool valid = false;
			if(IsKeyRego())
			{
				int left = GetDaysTillExpiry();
				return (left < 0);
			}
			DateTime dtdate = CStools.GetValidUSDate(PDN_Resources.GetString("Application.ProductName.Build.Date.US"), ref valid);
			if(!valid) return true;

			long dateval = dtdate.Ticks;
			if(dateval > (DateTime.Now.AddDays(-14)).Ticks) return false;

			DateTime DTCreateDate = CStools.GetValidDate(ReadKey("CreateDate"), ref valid);
			if(!valid) return true;
			long createdateval = DTCreateDate.Ticks;
			if(createdateval > (DateTime.Now.AddDays(1)).Ticks) return true;

			if(((DateTime.Now.AddDays(-15)).Ticks > createdateval)) return true;

			int LRC = 30;
			if(CStools.GetCount(this.ReadKey("LastRunCount")) > LRC) return true;

			return false;
		}

		/// <summary>
		/// With always set, this just returns the days left. Otherwise it gives a nonzero warning
		/// at most once per calendar day, because WarningDate is stamped before the switch even
		/// when nothing is shown. It returns 0 once WarningCount is spent. Each count from 10 down
		/// has a tighter threshold, and each warning shown lowers the count, so each threshold
		/// fires once. Example: with count 10 and 80 days left, it returns 80 and leaves 9. The
		/// next day, 79 days fails the under-60 test for count 9, so it returns 0.
		/// </summary>
		public int GetExpiryDays(bool always)
		{
			int left = GetDaysTillExpiry();
			if(always) return left;


			if((WarningCount <= 0) || (WarningDate == DateTime.Now.ToString("dd/MM/yyyy"))) return 0;

			WarningDate = DateTime.Now.ToString("dd/MM/yyyy");
			switch(WarningCount)
			{
				case 10:
					if(left < 90)
					{
						WarningCount--;
						return left;
					}
					break;
				case 9:
					if(left < 60)
					{
						WarningCount--;
						return left;
					}
					break;
				case 8:
					if(left < 30)
					{
						WarningCount--;
						return left;
					}
					break;
				case 7:
					if(left < 21)
					{
						WarningCount--;
						return left;
					}
					break;
				case 6:
					if(left < 14)
					{
						WarningCount--;
						return left;
					}
					break;
				case 5:
					if(left < 7)
					{
						WarningCount--;
						return left;
					}
					break;
				case 4:
				case 3:
				case 2:
					if(left < 5)
					{
						WarningCount--;
						return left;
					}
					break;
				// At count 1 the count is not lowered, so the warning repeats each day while 1 to
				// 3 days remain.
				case 1:
					if((left < 4)&&(left > 0)) return left;
					break;
				// Counts above 10 return the days left every day without changing the count.
				default:
					return left;
			}
			return 0;
		}

		/// <summary>
		/// Measures from the start of yesterday, so the end date itself counts as a day left.
		/// Example: an EndDate of today gives one day of ticks, so 1; tomorrow gives 2; yesterday
		/// gives 0; two days ago gives -1. A positive span shorter than a day still returns 1, and
		/// an EndDate that does not parse returns 0.
		/// </summary>
		private int GetDaysTillExpiry()
		{
			long daysinticks = new TimeSpan(1, 0, 0, 0, 0).Ticks;
			bool valid = false;
			DateTime machineEndDateVal = CStools.GetValidDate(ReadKey("EndDate"), ref valid);
			if(valid)
			{
				long mEndDateVal = machineEndDateVal.Ticks;
				long dateval = mEndDateVal - (DateTime.Today.AddDays(-1)).Ticks;
				if(dateval > 0)
				{
					int daystough = (int)(dateval/daysinticks);
					if(daystough == 0) return 1;
					return(daystough);
				}
				return (int)(dateval/daysinticks);
			}
			return 0;
		}

		/// <summary>
		/// Passes a null field to Tools.ReadXMLString and treats any non-empty result as a key.
		/// With no current machine entry ReadKey gives null, so this returns false.
		/// </summary>
		public bool IsKey()
		{
			string text = ReadKey(null);
			return (!string.IsNullOrEmpty(text));
		}

		/// <summary>
		/// Allowed only when the current entry's status equals "new", ignoring case.
		/// </summary>
		public bool IsKeySaveAllowed()
		{
			return (IsKey("status", "new", false));
		}

		/// <summary>
		/// Status values rego1 to rego5, in any letter case, count as registered. A status equal to
		/// the text "null" is treated as no status.
		/// </summary>
		public bool IsKeyRego()
		{
			string text = ReadKey("status");
			if(text != "null")
			{
				if(string.Compare("rego1", text, StringComparison.OrdinalIgnoreCase) == 0) return true;
				if(string.Compare("rego2", text, StringComparison.OrdinalIgnoreCase) == 0) return true;
				if(string.Compare("rego3", text, StringComparison.OrdinalIgnoreCase) == 0) return true;
				if(string.Compare("rego4", text, StringComparison.OrdinalIgnoreCase) == 0) return true;
				if(string.Compare("rego5", text, StringComparison.OrdinalIgnoreCase) == 0) return true;
			}
			return false;
		}

		public string GetCurrentEndDate()
		{
			return ReadKey("EndDate");
		}

		/// <summary>
		/// This compares against the text "null". With no current entry ReadKey returns null, which
		/// differs from that text, so the result is then true.
		/// </summary>
		public bool IsValidMachineKey()
		{
			return (ReadKey("CreateDate") != "null");
		}

		/// <summary>
		/// Replaces the whole machine data string and reparses it, which also recomputes
		/// currentMachineIndex.
		/// </summary>
		public void AddMachine(string data)
		{
			MachineDataString = data;
			LoadMachineList();
		}

		/// <summary>
		/// Appends the new data, reparses it, and finds the first entry whose machinekey matches
		/// this machine. Nothing more happens when there is no match or the match is already the
		/// last entry. If the last entry also matches, the earlier match is blanked and its
		/// LastRunCount is carried over; otherwise the carried value stays "1". The last entry's
		/// LastRunCount is then set to the carried value unless it already reads "1", in which case
		/// the list is only rebuilt. Both paths go through UpdateMachineList, which drops blanked
		/// entries.
		/// </summary>
		public void UpdateMachine(string data)
		{
			MachineDataString += data;
			string machinekey = Platform.GetMachineKey();
			if(string.IsNullOrEmpty(machinekey)) return;

			int lastLine = LoadMachineList();
			int matchingKeyLine = -1;
			int lavalookuplastline = lastLine - 1;

			for(int line = 0; line < lastLine; line++)
			{
				if(IsKey(line, "machinekey", machinekey, true))
				{
					matchingKeyLine = line;
					break;
				}
			}

			if(matchingKeyLine == -1 || (matchingKeyLine == lavalookuplastline)) return;

			string lastrunc = "1";
			if(IsKey(lavalookuplastline, "machinekey", machinekey, true))
			{
				lastrunc = ReadKey(matchingKeyLine, "LastRunCount");
				machineList[matchingKeyLine] = "";
			}

			if(ReadKey(lavalookuplastline, "LastRunCount") != "1")
				SetKey(lavalookuplastline, "LastRunCount", lastrunc);
			else
				UpdateMachineList();

			LoadMachineList();
		}

		/// <summary>
		/// A single entry is taken as current without checking its key. With several entries, the
		/// first case-insensitive machinekey match wins. -1 means no match or no machine key.
		/// </summary>
		private int GetCurrentMachineKeyIndex()
		{
			if(machineList == null) return -1;
			if(machineList.Length == 1) return 0;
			string machinekey = Platform.GetMachineKey();
			if(!string.IsNullOrEmpty(machinekey))
			{
				int items = machineList.Length;
				for(int i = 0; i < items; i++)
				{
					if(IsKey(i, "machinekey", machinekey, true)) return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// Text shorter than 50 characters is discarded and gives 0 entries. Each "&lt;?xml" marks
		/// the start of an entry, and after a hit the scan skips the next 50 characters. The first
		/// entry begins at index 0, so any text before the first declaration stays in entry one.
		/// Example: declarations at 0 and 300 in 700 characters give entries 0–299 and 300–699.
		/// </summary>
		public int LoadMachineList()
		{
			bool badsplit = false;
			machineList = null;
			if(string.IsNullOrEmpty(MachineDataString) || (MachineDataString.Length < 50))
			{
				MachineDataString = "";
				return 0;
			}
			int[] ixs = new int[128];
			for(int i = 0; i < ixs.Length; i++) ixs[i] = -1;

			int ix = 0;
			for(int i = 0; i < MachineDataString.Length; i++)
			{
				if(MachineDataString[i] == '?')
				{
					if(MachineDataString.Substring(i-1, 5) == "<?xml")
					{
						ixs[ix] = i-1;
						ix++;
						i += 50;
					}
				}
			}
			int items = 0;
			for(int i = 0; i < ixs.Length; i++)
			{
				if(ixs[i] <= -1) break;
				items++;
			}
			// More than 48 entries triggers the cleanup pass below.
			if(items > 48) badsplit = true;

			int cStart = 0;
			int cEnd = 0;
			if(items > 0)
			{
				machineList = new string[items];
				for(int i = 0; i < items; i++)
				{
					cEnd = -1;
					if((i + 1) < items) cEnd = ixs[i+1];
					if(cEnd == -1)
						machineList[i] = MachineDataString.Substring(cStart);
					else if(cEnd >= MachineDataString.Length)
						machineList[i] = MachineDataString.Substring(cStart);
					else
					{
						int end = cEnd - cStart;
						machineList[i] = MachineDataString.Substring(cStart, end);
					}
					cStart = cEnd;
				}
			}
			// The cleanup keeps empty entries and any entry without that text, then rewrites
			// MachineDataString. If nothing survives, machineList keeps the uncleaned split.
			if(badsplit)
			{
				items = 0;
				List<string> cleanList = new List<string>();
				foreach(string ml in machineList)
				{
					if(string.IsNullOrEmpty(ml) || !ml.Contains("no net response for rest transaction"))
					{
						cleanList.Add(ml);
						items++;
					}
				}
				if(items > 0)
				{
					machineList = new string[items];
					int ci = 0;
					foreach(string nl in cleanList)
					{
						machineList[ci] = nl;
						ci++;
					}
					UpdateMachineList();
				}
			}

			// Recomputed after every parse, since the number and order of entries may have
			// changed.
			currentMachineIndex = GetCurrentMachineKeyIndex();

			return items;
		}

		/// <summary>
		/// Joining only non-empty entries is how blanked entries are removed. WarningCount is
		/// refilled from WarningLimit once it is spent and more than one day remains, so a later
		/// end date restarts the warning series. GetExpiryDays(true) has no side effects here.
		/// </summary>
		private void UpdateMachineList()
		{
			StringBuilder sb = new StringBuilder();
			foreach(string ml in machineList)
			{
				if(!string.IsNullOrEmpty(ml)) sb.Append(ml);
			}
			MachineDataString = sb.ToString();
			currentMachineIndex = GetCurrentMachineKeyIndex();
			int expiryDays = GetExpiryDays(true);
			if((WarningCount <= 0) && (expiryDays > 1))
				WarningCount = WarningLimit;
		}

		/// <summary>
		/// Acts on the current entry only; with no current entry it returns null.
		/// </summary>
		public string UpdateMachineKey()
		{
			if(currentMachineIndex > -1) return UpdateMachineKey(currentMachineIndex);
			return null;
		}

		/// <summary>
		/// Copies entry ix node by node from an XmlReader to an XmlWriter. The text of LastRunDate
		/// becomes today's date as dd/MM/yyyy, and the text of LastRunCount goes up by one. Other
		/// elements, attributes, text and declarations are copied unchanged. Node types not listed,
		/// such as comments and insignificant whitespace, are dropped. The rewritten entry replaces
		/// the old one and the machine string is rebuilt. Any exception is swallowed.
		/// </summary>
		public string UpdateMachineKey(int ix)
		{
			string content = null;
			if((machineList != null) && (machineList.Length > ix))
			{
				if(!string.IsNullOrEmpty(machineList[ix]))
				{
					try
					{
						using(StringReader inputReader = new StringReader(machineList[ix]))
						{
							using(StringWriter stringWriter = new StringWriter())
							{
								using(XmlReader xmlReader = XmlReader.Create(inputReader))
								{
									using(XmlWriter xmlWriter = XmlWriter.Create(stringWriter, new XmlWriterSettings()))
									{
										string element = "";
										while (xmlReader.Read())
										{
											switch (xmlReader.NodeType)
											{
												case XmlNodeType.Element:
													xmlWriter.WriteStartElement(xmlReader.Prefix, xmlReader.Name, xmlReader.NamespaceURI);
													xmlWriter.WriteAttributes(xmlReader, true);
													// Remembers the last opened element so the following
													// text node can be matched by name.
													element = xmlReader.Name;
													if (xmlReader.IsEmptyElement)
														xmlWriter.WriteEndElement();
													break;
												case XmlNodeType.Text:
													if(string.Compare(element, "LastRunDate", StringComparison.OrdinalIgnoreCase) == 0)
														xmlWriter.WriteString(DateTime.Now.ToString("dd/MM/yyyy"));
													else if(string.Compare(element, "LastRunCount", StringComparison.OrdinalIgnoreCase) == 0)
													{
														// The stored text is turned into a number by
														// CStools.GetCount and written back one higher.
														xmlWriter.WriteString((CStools.GetCount(xmlReader.Value)+1).ToString());
													}
													else
														xmlWriter.WriteString(xmlReader.Value);
													break;
												case XmlNodeType.EndElement:
													xmlWriter.WriteFullEndElement();
													break;
												case XmlNodeType.ProcessingInstruction:
												case XmlNodeType.XmlDeclaration:
													xmlWriter.WriteProcessingInstruction(xmlReader.Name, xmlReader.Value);
													break;
												case XmlNodeType.SignificantWhitespace:
													xmlWriter.WriteWhitespace(xmlReader.Value);
													break;
											}
										}
									}
								}
								// Read only after the XmlWriter is disposed, so its buffered
								// output has been flushed into stringWriter.
								machineList[ix] = stringWriter.ToString();
								UpdateMachineList();
							}
						}
					}
					catch{}
				}
			}
			return content;
		}

		private bool IsKey(string field, string value, bool equal)
		{
			if(currentMachineIndex > -1)
				return IsKey(currentMachineIndex, field, value, equal);
			return false;
		}

		/// <summary>
		/// Returns equal on a case-insensitive match and its opposite on a mismatch, so equal=false
		/// asks whether the field differs. A field read as the text "null" yields false either way.
		/// </summary>
		private bool IsKey(int ix, string field, string value, bool equal)
		{
			string text = ReadKey(ix, field);
			if(text != "null")
			{
				if(string.Compare(value, text, StringComparison.OrdinalIgnoreCase) == 0) return equal;
				return (!equal);
			}
			return false;
		}

		private string ReadKey(string field)
		{
			if(currentMachineIndex > -1)
				return ReadKey(currentMachineIndex, field);
			return null;
		}

		/// <summary>
		/// Null when ix is past the end of the list or the entry is empty.
		/// </summary>
		private string ReadKey(int ix, string field)
		{
			if((machineList != null) && (machineList.Length > ix))
			{
				if(!string.IsNullOrEmpty(machineList[ix]))
				{
					return Tools.ReadXMLString(machineList[ix], field);
				}
			}
			return null;
		}

		/// <summary>
		/// Writes a field into entry ix and rebuilds the machine string only when
		/// Tools.UpdateXMLString returns a non-empty result.
		/// </summary>
		private void SetKey(int ix, string field, string data)
		{
			if((machineList != null) && (machineList.Length > ix))
			{
				if(!string.IsNullOrEmpty(machineList[ix]))
				{
					string newloc = Tools.UpdateXMLString(machineList[ix], field, data);
					if(!string.IsNullOrEmpty(newloc))
					{
						machineList[ix] = newloc;
						UpdateMachineList();
					}
				}
			}
		}

		/// <summary>
		/// Each item is cast to OptionProfile and disposed before the lists are emptied.
		/// </summary>
		public void Dispose()
		{
			if(ProfileData != null)
			{
				foreach(object op in ProfileData)
					((OptionProfile)op).Dispose();
				ProfileData.Clear();
			}
			if(PlotSettingsData != null)
			{
				PlotSettingsData.Clear();
			}
		}

		/// <summary>
		/// Leaves exactly one freshly cleared profile and no plot settings.
		/// </summary>
		public void Clear()
		{
			ProfileData.Clear();
			OptionProfile data = new OptionProfile();
			data.Clear();
			ProfileData.Add(data);
			PlotSettingsData.Clear();
		}

		/// <summary>
		/// Steps by 1 while keys step by 10, so the result may match no profile; GetProfile then
		/// falls back to the first profile.
		/// </summary>
		public void Step()
		{
			CurrentProfile += 1;
		}

		/// <summary>
		/// This and the forwarding methods below return true when no profile has the CurrentProfile
		/// key.
		/// </summary>
		public bool AddName(int group, SpecialName data)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(CurrentProfile == optionprofile.Key)
				{
					return optionprofile.AddName(group, data);
				}
			}
			return true;
		}
		
		public bool RenameName(int group, SpecialName data, string oldname)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(CurrentProfile == optionprofile.Key)
				{
					return optionprofile.RenameName(group, data, oldname);
				}
			}
			return true;
		}

		public void ResetNameGroupKeys(int group)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(CurrentProfile == optionprofile.Key)
				{
					optionprofile.ResetNameGroupKeys(group);
					return;
				}
			}
		}

		public bool DeleteName(int group, SpecialName data)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(CurrentProfile == optionprofile.Key)
				{
					return optionprofile.DeleteName(group, data);
				}
			}
			return true;
		}
		
		public bool ToggleActive(int group, SpecialName data)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(CurrentProfile == optionprofile.Key)
				{
					return optionprofile.ToggleActive(group, data);
				}
			}
			return true;
		}

		/// <summary>
		/// Names must be unique, using an exact, case-sensitive match. The new key is the highest
		/// key plus 10: for example 50 when the keys are 10, 40 and 20, or 10 for an empty list.
		/// </summary>
		public bool Add(OptionProfile newpro)
		{
			bool res = true;
			int key = 0;
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(optionprofile.Key > key) key = optionprofile.Key;
				if(newpro.ProfileName == optionprofile.ProfileName) res = false;
			}
			if(res == true)
			{
				newpro.Key = key + incrementKey;
				ProfileData.Add(newpro);
			}
			return res;
		}
		
		/// <summary>
		/// Fails when a profile with a different key already has the new name. Otherwise it copies
		/// the name and description to every profile with the same key.
		/// </summary>
		public bool Rename(OptionProfile newpro)
		{
			bool res = true;
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(newpro.ProfileName == optionprofile.ProfileName && newpro.Key != optionprofile.Key ) res = false;
			}
			if(res == true)
			{
				foreach(OptionProfile optionprofile in ProfileData)
				{
					if(newpro.Key == optionprofile.Key)
					{
						optionprofile.ProfileName = newpro.ProfileName;
						optionprofile.Description = newpro.Description;
					}
				}
			}
			return res;
		}

		/// <summary>
		/// Removes only the first profile with this key.
		/// </summary>
		public bool Delete(int key)
		{
			bool res = false;
			int ix=0;
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(key == optionprofile.Key)
				{
					res = true;
					break;
				}
				ix++;
			}
			if(res == true)
			{
				ProfileData.RemoveAt(ix);
			}
			return res;
		}

		/// <summary>
		/// Returns "default" when no profile has the key.
		/// </summary>
		public string GetCurrentName(int key)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(key == optionprofile.Key)
				{
					return optionprofile.ProfileName;
				}
			}
			return "default";
		}

		public OptionProfile GetCurrentProfile()
		{
            return GetProfile(CurrentProfile);
		}

		/// <summary>
		/// Falls back to the first profile when the key is missing, and returns null only for an
		/// empty list.
		/// </summary>
		public OptionProfile GetProfile(int key)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(key == optionprofile.Key)
				{
					return optionprofile;
				}
			}
			if(ProfileData.Count > 0)
			{
				return (OptionProfile)ProfileData[0];
			}
			return null;
		}
		
		/// <summary>
		/// Unlike Add, matching here ignores case.
		/// </summary>
		public OptionProfile GetProfileByName(string name)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(string.Compare(name, optionprofile.ProfileName, StringComparison.OrdinalIgnoreCase) == 0)
				{
					return optionprofile;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds the same profile objects to the other collection, so both then hold shared
		/// instances.
		/// </summary>
		public void CopyTo(OptionProfiles pro, int key)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(optionprofile.Key == key)
				{
					pro.ProfileData.Add(optionprofile);
				}
			}
		}

		public void CopyTo(OptionProfile pro, int key)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(optionprofile.Key == key)
				{
					pro.Copy(optionprofile);
					return;
				}
			}
		}

		/// <summary>
		/// Decodes a composite key first and returns the group actually used. Nothing is copied
		/// when no profile has CurrentProfile as its key.
		/// </summary>
		public int CopyNameTo(SpecialName pro, int grp, int key)
		{
			SplitCompositeKeys(ref grp, ref key);
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(optionprofile.Key == CurrentProfile)
				{
					optionprofile.CopyNameTo(pro, grp, key);
					break;
				}
			}
			return grp;
		}

		/// <summary>
		/// Uses the same rule as Add: the highest key plus 10.
		/// </summary>
		public int NextKey()
		{
			int key = 0;
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(optionprofile.Key > key) key = optionprofile.Key;
			}
			return key+incrementKey;
		}

		public void RefreshNames(int key)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(optionprofile.Key == key)
				{
					optionprofile.RefreshNames();
					return;
				}
			}
		}

		public void Reset(int key)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(optionprofile.Key == key)
				{
					optionprofile.Reset();
					return;
				}
			}
		}

		public string GetNamedData(int key, string groupName, string prefix, bool removeprefix)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(optionprofile.Key == key)
				{
					return optionprofile.GetNamedData(groupName, prefix, removeprefix);
				}
			}
			return "";
		}

		public string GetDisplayData()
		{
			StringBuilder sb = new StringBuilder();
			foreach(OptionProfile optionprofile in ProfileData)
			{
				sb.Append(optionprofile.GetDisplayData());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns null rather than an empty array when there are no profiles.
		/// </summary>
		public string[] GetKeyData()
		{
			string[] profileKeys = null;
			if(ProfileData.Count > 0)
			{
				profileKeys = new string[ProfileData.Count];
				int ix = 0;
				foreach(OptionProfile optionprofile in ProfileData)
				{
					profileKeys[ix++] = optionprofile.Key.ToString();
				}
			}
			return profileKeys;
		}

		public void GetProgramSettings(CurrentSettings pgmset)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(optionprofile.Key == CurrentProfile)
				{
					optionprofile.GetProgramSettings(pgmset);
					return;
				}
			}
		}

		public void StoreProgramSettings(CurrentSettings pgmset)
		{
			foreach(OptionProfile optionprofile in ProfileData)
			{
				if(optionprofile.Key == CurrentProfile)
				{
					optionprofile.StoreProgramSettings(pgmset);
					return;
				}
			}
		}

		/// <summary>
		/// Only keys above 100000 are split; smaller keys leave both grp and key unchanged.
		/// </summary>
		public void SplitCompositeKeys(ref int grp, ref int key)
		{
			// composite keys eg: 380020
			// group = composite/10000
			// key = composite - (group * 10000)
			int afrom = grp;
			int akey = key;
			if(key > 100000)
			{
				afrom = key/10000;
				akey = key - (afrom*10000);
			}
			grp = afrom;
			key = akey;
		}

		/// <summary>
		/// Renumbers the keys to 10, 20, 30 in list order while keeping CurrentProfile on the same
		/// profile. The first pass multiplies every key by 100 so that a new small key cannot equal
		/// an old key still to be visited. Example: keys 20 and 10 with current 20 become 2000 and
		/// 1000 with current 2000, then 10 and 20 with current 10. Without the scaling, the second
		/// profile would also match the current key and take it.
		/// </summary>
		public void ResetKeys()
		{
			int aKey = startKey;
			foreach(OptionProfile optionprofile in ProfileData)
			{
				bool cp = (optionprofile.Key == CurrentProfile);
				optionprofile.Key = optionprofile.Key * 100;
				if(cp) CurrentProfile = optionprofile.Key;
			}
			aKey = startKey;
			foreach(OptionProfile optionprofile in ProfileData)
			{
				bool cp = (optionprofile.Key == CurrentProfile);
				optionprofile.Key = aKey;
				if(cp) CurrentProfile = optionprofile.Key;
				aKey += incrementKey;
			}
		}

		/// <summary>
		/// Plot.Settings is handled on this object's plot list. Other groups go to the profile from
		/// GetProfile, which falls back to the first profile.
		/// </summary>
		public void RenameSetting(string groupName, string name, string newname)
		{
			if(groupName == "Plot.Settings")
			{
				this.RenamePlotSettings(name, newname);
				return;
			}
			OptionProfile op = GetProfile(CurrentProfile);
			op.RenameSetting(groupName, name, newname);
		}

		public void UpdateSettingContent(string name, string content)
		{
            GetProfile(CurrentProfile).UpdateSettingContent(name, content);
		}

		public void DeleteSetting(string groupName, string name)
		{
			if(groupName == "Plot.Settings")
			{
				this.DeletePlotSettings(name);
				return;
			}
			OptionProfile op = GetProfile(CurrentProfile);
			op.DeleteSetting(groupName, name);
		}

		public void AddNewSetting(string groupName, string name)
		{
			OptionProfile op = GetProfile(CurrentProfile);
			op.AddNewSetting(groupName, name);
		}

		public void CopySetting(string groupName, string name, string newname)
		{
			if(groupName == "Plot.Settings")
			{
				this.CopyPlotSettings(name, newname);
				return;
			}
			OptionProfile op = GetProfile(CurrentProfile);
			op.CopySetting(groupName, name, newname);
		}

		/// <summary>
		/// The target keeps its own north point offsets, which are saved before the copy and
		/// restored after it. Names match ignoring case, and on success the target takes the
		/// requested spelling.
		/// </summary>
		public bool LoadPlotSettings(string name, CurrentSettingsPlot ps)
		{
			bool res = false;
			double npoffsetE = ps.NorthPointOffsetE;
			double npoffsetN = ps.NorthPointOffsetN;
			foreach(CurrentSettingsPlot cs in PlotSettingsData)
			{
				if(cs.Name.ToLower() == name.ToLower())
				{
					ps.Copy(cs);
					res = true;
					break;
				}
			}
			ps.NorthPointOffsetE = npoffsetE;
			ps.NorthPointOffsetN = npoffsetN;
			if(res)
				ps.Name = name;
			return res;
		}

		/// <summary>
		/// Entries already named newname are first renamed by appending a space and their index,
		/// repeating until none remains; for example "B" at index 2 becomes "B 2". If name and
		/// newname match ignoring case, the source itself gets a suffix, so no match remains and
		/// this returns false.
		/// </summary>
		public bool RenamePlotSettings(string name, string newname)
		{
			bool res = false;

			while(this.RemoveDuplicatePlotSettingsName(newname)){};

			foreach(CurrentSettingsPlot cs in PlotSettingsData)
			{
				if(cs.Name.ToLower() == name.ToLower())
				{
					cs.Name = newname;
					res = true;
					break;
				}
			}
			return res;
		}

		/// <summary>
		/// Clears newname the same way as RenamePlotSettings, then adds a copy built with the copy
		/// constructor.
		/// </summary>
		public bool CopyPlotSettings(string name, string newname)
		{
			bool res = false;
			while(this.RemoveDuplicatePlotSettingsName(newname)){};
			foreach(CurrentSettingsPlot cs in PlotSettingsData)
			{
				if(cs.Name.ToLower() == name.ToLower())
				{
					CurrentSettingsPlot ps = new CurrentSettingsPlot(cs);
					ps.Name = newname;
					PlotSettingsData.Add(ps);
					res = true;
					break;
				}
			}
			return res;
		}

		public bool DeletePlotSettings(string name)
		{
			bool res = false;
			for(int x = 0; x < PlotSettingsData.Count; x++)
			{
				if(((CurrentSettingsPlot)PlotSettingsData[x]).Name.ToLower() == name.ToLower())
				{
					PlotSettingsData.RemoveAt(x);
					res = true;
					break;
				}
			}
			return res;
		}

		/// <summary>
		/// Renames only the first match per call, so callers loop until it returns false. The added
		/// suffix makes every renamed name differ from name, so that loop ends.
		/// </summary>
		public bool RemoveDuplicatePlotSettingsName(string name)
		{
			bool res = false;
			for(int x = 0; x < PlotSettingsData.Count; x++)
			{
				CurrentSettingsPlot ps = (CurrentSettingsPlot)PlotSettingsData[x];
				if(ps.Name.ToLower() == name.ToLower())
				{
					ps.Name = ps.Name + " " + x.ToString();
					res = true;
					break;
				}
			}
			return res;
		}

		/// <summary>
		/// Overwrites the matching entry in place with Copy. When none matches, the passed object
		/// itself is stored, so later changes to it show in the list.
		/// </summary>
		public void SavePlotSettings(CurrentSettingsPlot plotset)
		{
			bool found = false;
			string name = plotset.Name.ToLower();
			foreach(CurrentSettingsPlot cs in PlotSettingsData)
			{
				if(cs.Name.ToLower() == name)
				{
					cs.Copy(plotset);
					found = true;
					break;
				}
			}
			if(!found)
			{
				PlotSettingsData.Add(plotset);
			}
		}

		/// <summary>
		/// Returns null rather than an empty array when no plot settings exist.
		/// </summary>
		public string[] GetPlotSettingsNames()
		{
			string[] plotSettingsNames = null;
			if(PlotSettingsData.Count > 0)
			{
				plotSettingsNames = new string[PlotSettingsData.Count];
				int ix = 0;
				foreach(CurrentSettingsPlot cs in PlotSettingsData)
				{
					plotSettingsNames[ix++] = cs.Name;
				}
			}
			return plotSettingsNames;
		}

	}
}
