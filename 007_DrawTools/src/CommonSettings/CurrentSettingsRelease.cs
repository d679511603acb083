using System;
using System.Globalization;


namespace CommonSettings
{
  /// <summary>
  /// Store the current settings, this is a wrapper around the CurrentSettings class.
  /// We read and save the defines the current settings the application should use.
  /// </summary>
  [System.Runtime.InteropServices.ComVisible( false)]
  public class CurrentSettingsRelease : CurrentSettingsBase
  {
    public DateTime InstallDate = DateTime.Parse( "03/03/2023");
    public DateTime TestDate;
    public int Days = 365;
    public int ValroniaLicenceVersion = -1;
    public string GroupName = "Release";
    public string InstallDateString = "";
    public string Licence = "";
    public string KeyData;

    private string baseLicence = "XXXXX.XXXXX.XXXXX.XXXXX.XXXXX";
    private int RunType;
    public int ReasonCode;
    public int Starts;
    public bool LicenceAgree;
    public string DataStore = "";
    public string UK = "";

    public bool StartupTips = true;

    private bool licenceWasShown = false;

    // is the current licence that is valid the first time the licence page is shown
    public bool IsFirstLicence {  get {  return licenceWasShown; } }

    /// <summary>
    /// These values are what gets saved under the "Education" key, so they must stay unchanged or
    /// stored settings will no longer match any edition.
    /// </summary>
    private enum RunTypes
    {
      NoType = 3405,
      Demonstration = 6709,
      Standard = 8749,
      Educational = 16573,
      Professional = 27899,
      Spare1 = 32597,
      Spare2 = 45973,
    }

    /// <summary>
    /// Constructor, reads the current settings.
    /// </summary>
    public CurrentSettingsRelease( CurrentSettings data)
    {
      // The sortable pattern is the same in every culture, so the default date string always has a
      // form like "2023-03-03T00:00:00".
      DateTimeFormatInfo dateformat = new CultureInfo("en-US").DateTimeFormat;

      // The placeholder is assigned first because Found compares Licence against it.
      Licence = baseLicence;

      parent = data;

      // Default it to the install date.
      InstallDateString = InstallDate.ToUniversalTime().ToString( dateformat.SortableDateTimePattern);

      Base.ConfigurationManager configMan = Base.Platform.GetConfigurationManager( this.GroupName);

      // gets information based on group.
      configMan.Get( "Version",         ref ValroniaLicenceVersion);
      // Each key read here must match the key written in Final, or a value will not come back on
      // the next start.
      configMan.Get( "Licence",         ref Licence);
      configMan.Get( "InstallDate",     ref InstallDateString);
      configMan.Get( "p47ey6776htw43a", ref KeyData);
      configMan.Get( "Reason Code",     ref ReasonCode);
      configMan.Get( "Education",       ref RunType);
      configMan.Get( "Licence Agree",   ref LicenceAgree);
      configMan.Get( "Startup Tips",    ref StartupTips);
      configMan.Get( "Favourites",      ref DataStore);

      // DateTime.Parse throws if the stored string cannot be read as a date, and then the
      // constructor fails.
      TestDate = DateTime.Parse( InstallDateString);
    }

    /// <summary>
    /// Tidy up and save the data.
    /// </summary>
    public override void Final()
    {
      Base.ConfigurationManager configMan = Base.Platform.GetConfigurationManager( this.GroupName);

      // gets information based on group.
      configMan.Set( "Version",         ValroniaLicenceVersion);
      configMan.Set( "Licence",         Licence);
      configMan.Set( "InstallDate",     InstallDateString);
      configMan.Set( "p47ey6776htw43a", KeyData);
      configMan.Set( "Reason Code",     ReasonCode);
      configMan.Set( "Education",       RunType);
      configMan.Set( "Licence Agree",   LicenceAgree);
      configMan.Set( "Startup Tips",    StartupTips);
      configMan.Set( "Favourites",      DataStore);

      // Nothing is kept by the Set calls until the group is saved.
      configMan.SaveGroup();
    }

    /// <summary>
    /// This overrides any edition, including educational.
    /// </summary>
    public void SetVersion1() {  RunType = (int)RunTypes.Standard;    }
    public void SetVersionDown()
    {
      // Downgrading keeps an educational licence and turns every other edition into demonstration.
      if( RunType != (int)RunTypes.Educational)
        RunType = (int)RunTypes.Demonstration;
    }
    public void SetVersion2() {  RunType = (int)RunTypes.Professional;}

    // Public function to allow the version to be forced for testing and isntallers sake.
    public void SetVersion( bool education)
    {
      if( education)
        RunType = (int)RunTypes.Educational;
      else
        RunType = (int)RunTypes.Demonstration;
    }

    // Only want the first time it is shown invoked.
    public void SetLicenceShown()
    {
      StartupTips = true;  // Also ensure that it is now to be shown.
      licenceWasShown  = true;
    }

    /// <summary>
    /// Reset the Licence and the Install date.
    /// </summary>
    public void Reset()
    {
      // Only the edition, date and licence are reset, and the licence text goes back to the
      // placeholder.
      RunType     = (int)RunTypes.Demonstration;
      InstallDate = DateTime.Today;
      Licence     = baseLicence;
    }

    /// <summary>
    /// Demonstration edition.
    /// </summary>
    /// <returns></returns>
    public bool IsDemo()          { return RunType == 0 || RunType == (int)RunTypes.Demonstration; }
    /// <summary>
    /// Standard edition.
    /// </summary>
    /// <returns></returns>
    public bool IsStandard()      { return RunType == (int)RunTypes.Standard;  }
    /// <summary>
    /// Professionaledition.
    /// </summary>
    /// <returns></returns>
    public bool IsProfessional()  { return RunType == (int)RunTypes.Professional; }
    /// <summary>
    /// Education edition.
    /// </summary>
    /// <returns></returns>
    public bool IsEducational()   { return RunType == (int)RunTypes.Educational; }
    /// <summary>
    /// Was the settings not written.
    /// </summary>
    /// <returns></returns>
    public bool Found()           { return Licence == baseLicence; }    
  }
}
