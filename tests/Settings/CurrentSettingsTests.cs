using System.Globalization;
using System.Threading;
using CommonSettings;
using Xunit;

namespace Tests.Settings
{
    [CollectionDefinition("Registry", DisableParallelization = true)]
    public class RegistryCollection { }

    /// <summary>
    /// The settings go through Base.Platform's configuration manager into the user's registry (under Mono,
    /// ~/.mono/registry); every test puts the program's key back as it found it.
    /// </summary>
    [Collection("Registry")]
    public class CurrentSettingsTests
    {
        public CurrentSettingsTests()
        {
            global::Base.Platform.SetPlatform(new global::Base.PlatformWin());
        }

        [Fact]
        public void SavedSettingsAreLoadedByTheNextStart()
        {
            using (new RegistryBackup())
            {
                CurrentSettings first = new CurrentSettings();
                first.GetUnitSettings.DecimalsCoordinates = 5;
                first.GetUnitSettings.AngleUnitDMS = false;
                first.GetToolSettings.DefaultPointCode = "TREE";
                first.GetViewSettings.FontHeightPoint = 3.75;
                first.GetGeneralSettings.AutoSaveMinutes = 17;
                first.Final(false);

                CurrentSettings next = new CurrentSettings();
                Assert.Equal(5, next.GetUnitSettings.DecimalsCoordinates);
                Assert.False(next.GetUnitSettings.AngleUnitDMS);
                Assert.Equal("TREE", next.GetToolSettings.DefaultPointCode);
                Assert.Equal(3.75, next.GetViewSettings.FontHeightPoint);
                Assert.Equal(17, next.GetGeneralSettings.AutoSaveMinutes);
            }
        }

        [Theory]
        [InlineData("(10-2+3)", 11)]    // a difference followed by a sum
        [InlineData("2-(3)*4", -10)]    // a closed bracket before a product
        [InlineData("(10-2*3+1)", 5)]   // a product between a difference and a sum
        public void BracketedDistanceIsWorkedOut(string typed, double metres)
        {
            using (new RegistryBackup())
            {
                Assert.Equal(metres, new CurrentSettings().DistanceValue(typed), 9);
            }
        }

        /// <summary>
        /// A quadrant bearing read in English (as a title block gives it) keeps its
        /// decimal point on a system whose culture writes decimals with a comma.
        /// </summary>
        [Fact]
        public void EnglishQuadrantBearingIsReadUnderACommaCulture()
        {
            using (new RegistryBackup())
            {
                CurrentSettings settings = new CurrentSettings();
                settings.GetUnitSettings.AngleUnitQuadrant = true;
                CultureInfo before = Thread.CurrentThread.CurrentCulture;
                try
                {
                    Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                    Assert.Equal(149.5, settings.BearingValueUS("S30.3000E"), 9);
                }
                finally
                {
                    Thread.CurrentThread.CurrentCulture = before;
                }
            }
        }

        /// <summary>
        /// A plain annotation file whose heading line holds only spaces before its comment skips
        /// that line like a blank one, so the text style is the next line's.
        /// </summary>
        [Fact]
        public void AnnotationFileSkipsALineOfSpacesBeforeAComment()
        {
            string file = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(file, "   // style and font\nromans\nROMANS\n1\n3\n1.5\n35\n");
            CommonSettings.Annotation.AnnotationData data = new CommonSettings.Annotation.AnnotationData();
            Assert.True(data.LoadAnnotationFile(file));
            System.IO.File.Delete(file);
            Assert.Equal("romans", data.AnnoSettings.DxfTextStyle);
        }

        /// <summary>
        /// A sheet whose paper name holds none of the known paper types (a title block's "B3")
        /// gives an empty sheet, as a sheet with no paper name does.
        /// </summary>
        [Fact]
        public void PaperOfNoKnownTypeGivesAnEmptySheet()
        {
            global::Base.Drawing.RectangleF sheet = CStools.GetPaperDimensions("B3", false, true);
            Assert.Equal(0f, sheet.Width);
            Assert.Equal(0f, sheet.Height);
        }

        /// <summary>
        /// With inches as the distance unit a paper distance is shown in inches, so one typed in
        /// inches is held in millimetres.
        /// </summary>
        [Fact]
        public void PaperDistanceTypedInInchesIsHeldInMillimetres()
        {
            using (new RegistryBackup())
            {
                CurrentSettings set = new CurrentSettings();
                set.GetUnitSettings.DistanceMetre = false;
                set.GetUnitSettings.DistanceMillimetre = false;
                set.GetUnitSettings.DistanceInch = true;
                Assert.Equal(50.8, set.PaperDistanceValue("2"), 9);
                Assert.Equal(2.0, set.ConvertPaperDistance(50.8), 9);
            }
        }
    }
}
