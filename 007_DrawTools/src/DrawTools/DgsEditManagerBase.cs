/*
 * Holds the state behind keyboard edits of drawing, plot and tool settings, and the readout text
 * for the selected drawing object. A caller passes a key to StartEdit. StartEdit loads the current
 * value into CurrentTextEntry, sets the prompt, records the key in KeyboardPostCommand and returns
 * the id of the input screen to open. IsValidInput then checks the entered value, and
 * StoreEditData writes it to App.PgmSet or App.ConfigProfile, both choosing their case by that
 * same KeyboardPostCommand. generalDataDictionary caches display text per key; StartEdit seeds it
 * for plot keys and StoreEditData overwrites it on every store. SelectObject and UnSelectAll set
 * the entity type and point, code and layer text that GetDisplayField and IsVisible read.
 */
using System;
using DrawTools.App;
using System.IO;
using JaltaRa;
using System.Runtime.InteropServices;

namespace DrawTools
{
    [ComVisible(false)]
    public class DgsEditManagerBase
    {
        /// <summary>
        /// Value offered for editing; StartEdit fills it from settings or the cache, and the
        /// Menu.400.437.Edit branch of StoreEditData copies it into the code readout.
        /// </summary>
        public string CurrentTextEntry = "";
        /// <summary>
        /// Returned by StoreEditData as the place to go back to once an edit is stored; set through
        /// SetParent.
        /// </summary>
        public string CurrentKeyboardParent = "";
        public string CurrentKeyboardPromptA = "";
        public string CurrentKeyboardPromptB = "";
        /// <summary>
        /// Key of the edit in progress. StartEdit sets it, IsValidInput and StoreEditData switch on
        /// it, and StoreEditData caches the display text under it.
        /// </summary>
        public string KeyboardPostCommand = "";
        public string CurrentEditCommand = "";
        public bool IsPromptRequired { get { return showPrompt; } }

        private bool showPrompt = true;
        private string currentPointText = "";
        private string currentLayerText = "";
        private string currentCodeText = "";
        /// <summary>
        /// typeof(Object) means nothing is selected, typeof(Entity) a non-point object and
        /// typeof(DrawPoint) a point; IsVisible decides readout visibility from it.
        /// </summary>
        private Type currentEntityType = typeof(Object);
        private AppManager App;
        /// <summary>
        /// Display text per edit key, filled by SetData and read by GetData, GetDataOrDefault and
        /// the plot and Tools branches of StartEdit.
        /// </summary>
        protected StringDataConcurrentDictionary generalDataDictionary = new StringDataConcurrentDictionary();

        public DgsEditManagerBase(AppManager appin)
        {
            App = appin;
        }
        /// <summary>
        /// Maps a DgsDisplayFields value, passed as an int, to its cached readout text; any other
        /// number gives an empty string.
        /// </summary>
        public string GetDisplayField(int currentField)
        {
            switch (currentField)
            {
                case (int)DgsDisplayFields.Point:
                    return currentPointText;

                case (int)DgsDisplayFields.Code:
                    return currentCodeText;

                case (int)DgsDisplayFields.Layer:
                    return currentLayerText;

                default:
                    return "";
            }
        }
        /// <summary>
        /// Visibility follows the selection type: a point shows Point, Code and Layer, any other
        /// entity shows only Layer, and with nothing selected all three are hidden.
        /// </summary>
        public bool IsVisible(int currentField)
        {
            switch (currentField)
            {
                case (int)DgsDisplayFields.Point:
                    return currentEntityType == typeof(DrawPoint);

                case (int)DgsDisplayFields.Code:
                    return currentEntityType == typeof(DrawPoint);

                case (int)DgsDisplayFields.Layer:
                    return (currentEntityType == typeof(Entity)) || (currentEntityType == typeof(DrawPoint));

                default:
                    return false;
            }
        }
        /// <summary>
        /// Only clears the selection type; the text fields keep their values, but IsVisible hides
        /// them because the type is back to Object.
        /// </summary>
        public void UnSelectAll(DrawAreaControl drawArea)
        {

            currentEntityType = typeof(Object);

        }
        /// <summary>
        /// Hides all readouts first, then shows the point or layer group, so a readout from the
        /// previous selection does not stay visible.
        /// </summary>
        public void SelectObject(DrawAreaControl drawArea, Entity obj)
        {
            currentEntityType = typeof(Entity);
            drawArea.ToggleEvent("hide.all");
            // Exact type comparison, so only an object whose runtime type is DrawPoint itself
            // takes the point path; any other type, subclasses included, is treated as a plain
            // entity.
            if (obj.GetType() == typeof(DrawPoint))
            {
                currentEntityType = typeof(DrawPoint);
                // The point number comes from the object's first point and is looked up in the
                // drawing's MCD point store to get its code.
                uint currentPointNo = obj.GetPointNo(0);
                currentPointText = "";

                File_MCD.MCfilept ptinfo = drawArea.mcd.GetFilePoint(currentPointNo);
                // A missing or invalid point record shows "<error>" in the point readout instead
                // of a number.
                if (ptinfo == null || !ptinfo.IsValid())
                {
                    currentPointText = "<error>";
                }
                else
                {
                    currentPointText = currentPointNo.ToString();
                    currentCodeText = ptinfo.code;
                }
                drawArea.ToggleEvent("show.point");
            }
            else
            {
                currentPointText = "";
                currentCodeText = "";
                drawArea.ToggleEvent("show.layer");
            }
            // Both paths end here, so the layer name is refreshed for points and other entities
            // alike.
            currentLayerText = drawArea.LayerMng.GetLayerName(obj.LayerID);
        }
        public bool IsValid(string data)
        {
            if (data.StartsWith("Settings"))
            {
                return true;
            }
            return true;
        }
        /// <summary>
        /// Returns false to reject the entered value for the pending KeyboardPostCommand; keys not
        /// listed are always accepted.
        /// </summary>
        public bool IsValidInput(string text, double distance)
        {
            App.PgmSet.ConvertDistanceFromUser(distance);

            switch (KeyboardPostCommand)
            {
                case "SettingsDraw.CodeFont":
                case "SettingsDraw.HeightFont":
                case "SettingsDraw.PointNoFont":
                case "SettingsDraw.PointCrossLength":
                case "SettingsDraw.TextScale":
                    // Numeric settings must be non-zero and below 10000. Negative values pass this
                    // check, e.g. -5, and StoreEditData later stores them as 5 through Math.Abs.
                    if (SurveyMaths.iszero(distance))
                    {
                        return false;
                    }
                    return (distance < 10000);

                case "SettingsDraw.DefaultCode":
                    // Text settings need at least two characters: null, "" and "A" are rejected,
                    // "AB" is accepted.
                    if (String.IsNullOrEmpty(text)) { return false; }
                    return (text.Length > 1);

                case "SettingsDraw.TemplateFile":
                    if (String.IsNullOrEmpty(text)) { return false; }
                    return (text.Length > 1);

                case "SettingsDraw.ProfileName":
                    if (String.IsNullOrEmpty(text)) { return false; }
                    return (text.Length > 1);

                default:
                    break;
            }
            return true;
        }
        public void SetParent(string parent, bool showPromptFirst)
        {
            CurrentKeyboardParent = parent;
            showPrompt = showPromptFirst;

        }
        /// <summary>
        /// Runs StartEdit only to load CurrentTextEntry, and for plot keys to seed the cache, then
        /// clears KeyboardPostCommand so the lookup does not leave a pending edit for IsValidInput
        /// or StoreEditData to act on.
        /// </summary>
        public string GetEditFieldValue(string key)
        {
            StartEdit(key);
            KeyboardPostCommand = "";
            return CurrentTextEntry;
        }
        /// <summary>
        /// Returns the id of the input screen for the key: "DGS.Keyboard.105" for text entries,
        /// "DGS.Keyboard.130" for numeric ones, a "Finder." id for finder keys and "" for unknown
        /// keys. KeyboardPostCommand is set first, whatever the key.
        /// </summary>
        public string StartEdit(string key)
        {
            KeyboardPostCommand = key;
            switch (key)
            {
                case "Menu.400.437.Edit":
                    CurrentTextEntry = currentCodeText;
                    CurrentKeyboardPromptA = "Point Code:";
                    return "DGS.Keyboard.105";

                case "SettingsLicence.Email":
                    CurrentTextEntry = "contact@mail.example";
                    CurrentKeyboardPromptA = "Contact Email:";
                    return "DGS.Keyboard.105";

                case "SettingsLicence.Mobile":
                    CurrentTextEntry = "0400000000";
                    CurrentKeyboardPromptA = "Contact Mobile:";
                    return "DGS.Keyboard.105";

                case "SettingsDraw.DefaultCode":
                    CurrentTextEntry = App.PgmSet.GetToolSettings.DefaultPointCode;
                    CurrentKeyboardPromptA = "Dft Code:";
                    return "DGS.Keyboard.105";

                case "SettingsDraw.PointCrossLength":
                    CurrentTextEntry = App.PgmSet.GetViewSettings.CrossHairSize.ToString();
                    CurrentKeyboardPromptA = "Cross Len:";
                    return "DGS.Keyboard.130";

                case "SettingsDraw.PointNoFont":
                    CurrentTextEntry = App.PgmSet.GetViewSettings.FontHeightPoint.ToString();
                    CurrentKeyboardPromptA = "Pnt Hgt:";
                    return "DGS.Keyboard.130";

                case "SettingsDraw.HeightFont":
                    CurrentTextEntry = App.PgmSet.GetViewSettings.FontHeightHeight.ToString();
                    CurrentKeyboardPromptA = "Height Hgt:";
                    return "DGS.Keyboard.130";

                case "SettingsDraw.CodeFont":
                    CurrentTextEntry = App.PgmSet.GetViewSettings.FontHeightCode.ToString();
                    CurrentKeyboardPromptA = "Code Hgt:";
                    return "DGS.Keyboard.130";

                case "SettingsDraw.TemplateFile":
                    // CurrentTextEntry is only set when a template name exists; the folder and
                    // extension are stripped, so maps\SITE.MCD is offered as SITE.
                    if (!String.IsNullOrEmpty(App.PgmSet.GetGeneralSettings.TemplateFileName))
                    {
                        CurrentTextEntry = Path.GetFileNameWithoutExtension(App.PgmSet.GetGeneralSettings.TemplateFileName);
                    }
                    CurrentKeyboardPromptA = "Template File:";
                    return "DGS.Keyboard.105";

                case "SettingsDraw.ProfileName":
                    CurrentTextEntry = App.ConfigProfile;
                    CurrentKeyboardPromptA = "Config Profile:";
                    return "DGS.Keyboard.105";


                case "SettingsDraw.TextScale":
                    CurrentTextEntry = App.PgmSet.GetGeneralSettings.TextScale.ToString();
                    CurrentKeyboardPromptA = "Text Scale:";
                    return "DGS.Keyboard.130";


                // Each plot key below resolves its value in the same order: the cached display
                // text first, then the plot setting, then a fixed fallback. The result is cached,
                // so later calls take it from the dictionary, which StoreEditData keeps up to
                // date.
                case "SettingsPlot.TitleBlock":
                    // Example: with nothing cached and an empty TitleBlock setting, the entry
                    // becomes "BPTitle" and that string is stored under this key.
                    CurrentTextEntry = GetData(key);
                    if (String.IsNullOrEmpty(CurrentTextEntry))
                    {
                        CurrentTextEntry = App.PgmSet.GetPlotSettings.TitleBlock;
                        if (String.IsNullOrEmpty(CurrentTextEntry))
                        {
                            CurrentTextEntry = "BPTitle";
                        }
                        SetData(key, CurrentTextEntry);
                    }
                    CurrentKeyboardPromptA = "Title Block:";
                    return "DGS.Keyboard.105";

                case "SettingsPlot.PaperSize":
                    CurrentTextEntry = GetData(key);
                    if (String.IsNullOrEmpty(CurrentTextEntry))
                    {
                        CurrentTextEntry = App.PgmSet.GetPlotSettings.PaperSize;
                        if (String.IsNullOrEmpty(CurrentTextEntry))
                        {
                            CurrentTextEntry = "A4";
                        }
                        SetData(key, CurrentTextEntry);
                    }
                    CurrentKeyboardPromptA = "Paper Size:";
                    return "DGS.Keyboard.105";

                case "SettingsPlot.Output":
                    CurrentTextEntry = GetData(key);
                    if (String.IsNullOrEmpty(CurrentTextEntry))
                    {
                        CurrentTextEntry = App.PgmSet.GetPlotSettings.Output;
                        if (String.IsNullOrEmpty(CurrentTextEntry))
                        {
                            CurrentTextEntry = "PDF";
                        }
                        SetData(key, CurrentTextEntry);
                    }
                    CurrentKeyboardPromptA = "Output:";
                    return "DGS.Keyboard.105";

                case "SettingsPlot.Scale":
                    CurrentTextEntry = GetData(key);
                    if (String.IsNullOrEmpty(CurrentTextEntry))
                    {
                        if (!String.IsNullOrEmpty(App.PgmSet.GetPlotSettings.PlotScale))
                        {
                            CurrentTextEntry = App.PgmSet.GetPlotSettings.PlotScale;
                        }
                        else
                        {
                            CurrentTextEntry = "250";
                        }
                        SetData(key, CurrentTextEntry);
                    }
                    CurrentKeyboardPromptA = "Scale:";
                    return "DGS.Keyboard.130";

                case "SettingsPlot.Easting":
                    CurrentTextEntry = GetData(key);
                    if (String.IsNullOrEmpty(CurrentTextEntry))
                    {
                        if (!String.IsNullOrEmpty(App.PgmSet.GetPlotSettings.OriginX))
                        {
                            CurrentTextEntry = App.PgmSet.GetPlotSettings.OriginX;
                        }
                        else
                        {
                            CurrentTextEntry = "0";
                        }
                        SetData(key, CurrentTextEntry);
                    }
                    CurrentKeyboardPromptA = "Easting:";
                    return "DGS.Keyboard.130";

                case "SettingsPlot.Northing":
                    CurrentTextEntry = GetData(key);
                    if (String.IsNullOrEmpty(CurrentTextEntry))
                    {
                        if (!String.IsNullOrEmpty(App.PgmSet.GetPlotSettings.OriginY))
                        {
                            CurrentTextEntry = App.PgmSet.GetPlotSettings.OriginY;
                        }
                        else
                        {
                            CurrentTextEntry = "0";
                        }
                        SetData(key, CurrentTextEntry);
                    }
                    CurrentKeyboardPromptA = "Northing:";
                    return "DGS.Keyboard.130";

                case "SettingsPlot.Rotation":
                    CurrentTextEntry = GetData(key);
                    if (String.IsNullOrEmpty(CurrentTextEntry))
                    {
                        if (!String.IsNullOrEmpty(App.PgmSet.GetPlotSettings.Rotation))
                        {
                            CurrentTextEntry = App.PgmSet.GetPlotSettings.Rotation;
                        }
                        else
                        {
                            CurrentTextEntry = "0";
                        }
                        SetData(key, CurrentTextEntry);
                    }
                    CurrentKeyboardPromptA = "Rotation:";
                    return "DGS.Keyboard.130";


                // The finder keys set at most the prompt and entry text and just choose a Finder
                // screen; the plot finders change neither.
                case "SettingsDraw.ProfileName.Finder":
                    CurrentKeyboardPromptA = "Find profile:";
                    return "Finder.100";


                case "SettingsDraw.TextScale.Finder":
                    CurrentTextEntry = App.PgmSet.GetGeneralSettings.TextScale.ToString();
                    CurrentKeyboardPromptA = "Text Scale:";
                    return "Finder.110";


                case "SettingsPlot.Rotation.Finder":
                    return "Finder.120";

                case "SettingsPlot.Easting.Finder":
                    return "Finder.110";

                case "SettingsPlot.Northing.Finder":
                    return "Finder.110";

                default:
                    break;
            }

            // Keys not matched above but starting with "Tools." take their entry from the cache,
            // which is null if nothing was stored yet.
            if (key.StartsWith("Tools."))
            {

                CurrentTextEntry = GetData(key);
                CurrentKeyboardPromptA = "key";
                // The suffix check comes first, so "Tools.Alpha.Finder" opens Finder.110.
                // "Tools.X.Alpha" opens the text keyboard, and any other Tools key opens the
                // numeric one.
                if (key.EndsWith("Finder"))
                {
                    return "Finder.110";
                }
                if (key.Contains("Alpha"))
                {
                    return "DGS.Keyboard.105";
                }
                return "DGS.Keyboard.130";
            }
            return "";
        }
        /// <summary>
        /// Writes the entered value to the setting chosen by KeyboardPostCommand, caches its
        /// display text under that key and returns CurrentKeyboardParent. Text values are
        /// upper-cased; numeric ones come from distance.
        /// </summary>
        public string StoreEditData(string text, double distance)
        {
            App.PgmSet.ConvertDistanceFromUser(distance);
            // Default display text, which the numeric and file-name cases replace with the value
            // actually stored.
            string displayValuetext = text.ToUpper();

            switch (KeyboardPostCommand)
            {
                case "Menu.400.437.Edit":
                    currentCodeText = CurrentTextEntry;
                    break;

                case "SettingsDraw.TextScale":
                    // Integer settings drop the sign and then the fraction, e.g. -12.7 becomes 12.
                    App.PgmSet.GetGeneralSettings.TextScale = (int)Math.Abs(distance);
                    displayValuetext = ((int)Math.Abs(distance)).ToString();
                    break;

                case "SettingsDraw.DefaultCode":
                    App.PgmSet.GetToolSettings.DefaultPointCode = text.ToUpper();
                    break;

                case "SettingsDraw.PointCrossLength":
                    App.PgmSet.GetViewSettings.CrossHairSize = (int)Math.Abs(distance);
                    displayValuetext = ((int)Math.Abs(distance)).ToString();
                    break;

                case "SettingsDraw.PointNoFont":
                    App.PgmSet.GetViewSettings.FontHeightPoint = Math.Abs(distance);
                    displayValuetext = Math.Abs(distance).ToString();
                    break;

                case "SettingsDraw.HeightFont":
                    App.PgmSet.GetViewSettings.FontHeightHeight = Math.Abs(distance);
                    displayValuetext = Math.Abs(distance).ToString();
                    break;

                case "SettingsDraw.CodeFont":
                    App.PgmSet.GetViewSettings.FontHeightCode = Math.Abs(distance);
                    displayValuetext = ((int)Math.Abs(distance)).ToString();
                    break;

                case "SettingsDraw.TemplateFile":
                    // The entered name gets ".MCD" appended, so "site" is stored and shown as
                    // "SITE.MCD".
                    App.PgmSet.GetGeneralSettings.TemplateFileName = text.ToUpper() + ".MCD";
                    displayValuetext = text.ToUpper() + ".MCD";
                    break;

                case "SettingsDraw.ProfileName":
                    App.ConfigProfile = text.ToUpper();
                    displayValuetext = text.ToUpper();
                    break;

                case "SettingsPlot.TitleBlock":
                    App.PgmSet.GetPlotSettings.TitleBlock = text.ToUpper();
                    break;

                case "SettingsPlot.PaperSize":
                    App.PgmSet.GetPlotSettings.PaperSize = text.ToUpper();
                    break;

                case "SettingsPlot.Output":
                    App.PgmSet.GetPlotSettings.Output = text.ToUpper();
                    break;

                case "SettingsPlot.Scale":
                    // Scale keeps its fraction but drops the sign; the origin and rotation cases
                    // below keep both.
                    App.PgmSet.GetPlotSettings.PlotScale = Math.Abs(distance).ToString();
                    displayValuetext = Math.Abs(distance).ToString();
                    break;

                case "SettingsPlot.Easting":
                    App.PgmSet.GetPlotSettings.OriginX = distance.ToString();
                    displayValuetext = distance.ToString();
                    break;

                case "SettingsPlot.Northing":
                    App.PgmSet.GetPlotSettings.OriginY = distance.ToString();
                    displayValuetext = distance.ToString();
                    break;

                case "SettingsPlot.Rotation":
                    App.PgmSet.GetPlotSettings.Rotation = distance.ToString();
                    displayValuetext = distance.ToString();
                    break;
            }
            // Storing under KeyboardPostCommand lets the next StartEdit for the same plot key
            // offer this value before the settings object is consulted.
            SetData(KeyboardPostCommand, displayValuetext);
            return CurrentKeyboardParent;
        }

        /// <summary>
        /// Returns the cached value when there is one; otherwise it falls back to what StartEdit
        /// would offer. That call also sets KeyboardPostCommand to key and leaves it set.
        /// </summary>
        public virtual string GetDataOrDefault(string key)
        {
            string somedata = GetData(key);
            if (String.IsNullOrEmpty(somedata))
            {
                StartEdit(key);
                return CurrentTextEntry;
            }
            return somedata;
        }
        /// <summary>
        /// Returns null for an unknown key. Callers use String.IsNullOrEmpty, so a stored empty
        /// string is treated the same as a missing one.
        /// </summary>
        public virtual string GetData(string key)
        {
            if (generalDataDictionary.ContainsKey(key))
            {
                return generalDataDictionary[key];
            }
            return null;
        }
        /// <summary>
        /// Inserts or replaces, so a key holds only its latest value.
        /// </summary>
        public virtual void SetData(string key, string data)
        {
            if (generalDataDictionary.ContainsKey(key))
            {
                generalDataDictionary[key] = data;
            }
            else
            {
                generalDataDictionary.Add(key, data);
            }
        }
    }
}
