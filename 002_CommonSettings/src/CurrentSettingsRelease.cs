/*
 * Holds release and licence state. The constructor fills it from the Release configuration group
 * over built-in defaults, and Final writes the same nine keys back and saves the group. RunType
 * holds one of the RunTypes codes: the SetVersion methods and Reset assign it, and the Is methods
 * test it. A RunType of 0, as when no value was read, also counts as demo.
 */
using System;
using Base;

namespace CommonSettings
{
    public class CurrentSettingsRelease : CurrentSettingsBase
	{
		/// <summary>
		/// Starting value of Licence; Found reports whether Licence still equals it.
		/// </summary>
		private string baseLicence = "W3RTY.R975H.75TYG.IYK89.AB87F";
		public DateTime InstallDate;
		public DateTime TestDate;
		public int Days = 365;
		public string Licence;
		public int ValroniaLicenceVersion = -1;
		public string GroupName = "Release";
		public string InstallDateString = "";
		public string KeyData;
		public string DataStore = "";
		public string UK = "";
		/// <summary>
		/// Saved under the "Education" key; it holds a RunTypes code as an int.
		/// </summary>
		private int RunType;
		public bool StartupTips = true;
		public int ReasonCode = 0;
		public int Starts = 0;
		public bool LicenceAgree = false;
		/// <summary>
		/// Set only by SetLicenceShown and exposed through IsFirstLicence.
		/// </summary>
		private bool licenceWasShown = false;
		public bool IsFirstLicence
		{
			get {return licenceWasShown;}
		}
		/// <summary>
		/// RunType stores these codes as ints; any other non-zero value matches none of the Is
		/// checks.
		/// </summary>
		private enum RunTypes
		{
			NoType = 3405,
			Demonstration = 6709,
			Standard = 8749,
			Educational = 16573,
			Professional = 27899,
			Spare1 = 32597,
			Spare2 = 45973
		};
		public CurrentSettingsRelease(CurrentSettings data)
		{
			InstallDate = DateTime.Parse("06/06/2021");
			System.Globalization.DateTimeFormatInfo formatInfo
				= new System.Globalization.CultureInfo("en-US").DateTimeFormat;

			this.Licence = baseLicence;
			this.parent = data;
			// Gives a default date string in sortable format, used when no stored value replaces
			// it.
			this.InstallDateString = InstallDate.ToUniversalTime().ToString(formatInfo.SortableDateTimePattern);
			ConfigurationManager rm = Platform.GetConfigurationManager(GroupName);
			rm.Get("Version", ref ValroniaLicenceVersion);
			rm.Get("Licence", ref Licence);
			rm.Get("InstallDate", ref InstallDateString);
			rm.Get("p47ey6776htw43a", ref KeyData);
			rm.Get("Reason Code", ref ReasonCode);
			rm.Get("Education", ref RunType);
			rm.Get("Licence Agree", ref LicenceAgree);
			rm.Get("Startup Tips", ref StartupTips);
			rm.Get("Favourites", ref DataStore);
			// DateTime.Parse throws when the stored string cannot be parsed, so bad data makes the
			// constructor fail.
			TestDate = DateTime.Parse(InstallDateString);
		}
		public override void Final()
		{
			ConfigurationManager rm = Platform.GetConfigurationManager(GroupName);
			rm.Set("Version", ValroniaLicenceVersion);
			rm.Set("Licence", Licence);
			rm.Set("InstallDate", InstallDateString);
			rm.Set("p47ey6776htw43a", KeyData);
			rm.Set("Reason Code", ReasonCode);
			rm.Set("Education", RunType);
			rm.Set("Licence Agree", LicenceAgree);
			rm.Set("Startup Tips", StartupTips);
			rm.Set("Favourites", DataStore);
			rm.SaveGroup();
		}
		public void SetVersion1()
		{
			RunType = (int)RunTypes.Standard;
		}
		/// <summary>
		/// Keeps Educational; any other type, Professional included, becomes Demonstration.
		/// </summary>
		public void SetVersionDown()
		{
			if (RunType != (int)RunTypes.Educational)
				RunType = (int)RunTypes.Demonstration;
		}
		public void SetVersion2()
		{
			RunType = (int)RunTypes.Professional;
		}
		public void SetVersion(bool education)
		{
			if (education)
				RunType = (int)RunTypes.Educational;
			else
				RunType = (int)RunTypes.Demonstration;
		}
		/// <summary>
		/// Also turns StartupTips back on, which Final then saves.
		/// </summary>
		public void SetLicenceShown()
		{
			StartupTips = true;
			licenceWasShown = true;
		}
		/// <summary>
		/// Changes InstallDate but not InstallDateString, which is the value Final saves.
		/// </summary>
		public void Reset()
		{
			RunType = (int)RunTypes.Demonstration;
			InstallDate = DateTime.Today;
			Licence = baseLicence;
		}
		public bool IsDemo()
		{
			// 0 is the default of an int field, so an unset RunType counts as demo.
			return RunType == 0 || RunType == (int)RunTypes.Demonstration;
		}
		public bool IsStandard()
		{
			return RunType == (int)RunTypes.Standard;
		}
		public bool IsProfessional()
		{
			return RunType == (int)RunTypes.Professional;
		}
		public bool IsEducational()
		{
			return RunType == (int)RunTypes.Educational;
		}
		public bool Found()
		{
			return Licence == baseLicence;
		}
    }
}
