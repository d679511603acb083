/*
 * Loads the shipped profile template from the test output folder the same way the program loads
 * its profiles file, then checks a first start: one valid profile named default, and no valid or
 * registered key. A second test stores program settings into a profile, saves it in XML or
 * compressed form, loads it back and reads the settings out again. Each test runs inside a
 * RegistryBackup scope.
 */
using System;
using System.IO;
using CommonSettings;
using ResourcesBase;
using Xunit;

namespace Tests.Settings
{
    /// <summary>
    /// The profiles file: on a first start the program copies the template valronia.config.xml from beside
    /// itself into the user's config folder and loads it as ProfileManager.LoadProfiles does.
    /// </summary>
    [Collection("Registry")]
    public class ProfileTemplateTests
    {
        private static readonly string Template = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "valronia.config.xml");

        public ProfileTemplateTests()
        {
            // xUnit builds a new instance for each test, so the platform is set before every test,
            // ahead of any profile call.
            global::Base.Platform.SetPlatform(new global::Base.PlatformWin());
        }

        private static OptionProfiles Load(string path, SerializedFormat format)
        {
            OptionProfiles profiles = ObjectXMLSerializer<OptionProfiles>.Load(path, format);
            // After the XML is read, the build and region are set from the region the file itself
            // holds, and only then is the machine list loaded.
            profiles.SetBuildAndRegion(profiles.ProgramRegion);
            profiles.LoadMachineList();
            return profiles;
        }

        [Fact]
        public void FirstStartGetsOneDefaultProfileAndNoLicence()
        {
            using (new RegistryBackup())
            {
                OptionProfiles profiles = Load(Template, SerializedFormat.Xml);
                Assert.True(profiles.IsValid());
                Assert.Equal("default", profiles.GetCurrentProfile().ProfileName);
                Assert.False(profiles.IsKeyValid());
                Assert.False(profiles.IsKeyRego());
                Assert.True(profiles.IsKeyExpired(false));
            }
        }

        [Theory]
        [InlineData(SerializedFormat.Xml)]
        [InlineData(SerializedFormat.Compressed)]
        public void ProfileKeepsTheProgramSettingsItStores(SerializedFormat format)
        {
            string path = Path.GetTempFileName();
            using (new RegistryBackup())
            {
                try
                {
                    OptionProfiles profiles = Load(Template, SerializedFormat.Xml);
                    CurrentSettings pgmset = new CurrentSettings();
                    pgmset.GetUnitSettings.DecimalsCoordinates = 6;
                    profiles.StoreProgramSettings(pgmset);
                    ObjectXMLSerializer<OptionProfiles>.Save(profiles, path, format);

                    CurrentSettings other = new CurrentSettings();
                    // The reload uses the same format the save used, so each theory case checks
                    // one round trip of the stored settings.
                    Load(path, format).GetProgramSettings(other);
                    Assert.Equal(6, other.GetUnitSettings.DecimalsCoordinates);
                }
                finally
                {
                    File.Delete(path);
                }
            }
        }
    }
}
