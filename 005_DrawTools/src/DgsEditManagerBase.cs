/*
 * Drives keyboard editing of drawing attributes, program settings and plot template values, and
 * tracks which readout fields apply to the selected entity. A caller passes a key to StartEdit,
 * which fills CurrentTextEntry and the prompt, remembers the key in KeyboardPostCommand and
 * returns the id of the keyboard or finder control to open. IsValidInput then checks the typed
 * value against that same remembered key, and StoreEditData writes it into the AppManager settings
 * and caches the result in a key/value dictionary. SelectObject and UnSelectAll set the entity
 * type that GetDisplayField and IsVisible read, so a selection must happen before those give
 * anything but hidden or cached fields.
 */
using File_MCD;
using JaltaRa;
using System;
using System.Linq;

namespace DrawTools
{
    public class DgsEditManagerBase
    {
        /// <summary>
        /// Application manager whose PgmSet settings and ConfigProfile are read by StartEdit and
        /// written by StoreEditData; assigned only in the constructor.
        /// </summary>
        DrawTools.App.AppManager App;

        /// <summary>
        /// Value shown in the keyboard when an edit opens; StartEdit sets it, but cases that don't
        /// assign it (template file with no stored name, the plot finder buttons) leave the value
        /// from the previous edit in place.
        /// </summary>
        public string CurrentTextEntry ="";
        /// <summary>
        /// Returned by StoreEditData as the screen to go back to once a value is stored; set
        /// through SetParent.
        /// </summary>
        public string CurrentKeyboardParent = "";
        /// <summary>
        /// Label for the keyboard, set by StartEdit; tool attribute keys get the literal "key".
        /// </summary>
        public string CurrentKeyboardPromptA = "";
        public string CurrentKeyboardPromptB = "";
        /// <summary>
        /// Key of the edit in progress. StartEdit sets it and both IsValidInput and StoreEditData
        /// switch on it, so they must run after StartEdit for the same key; GetEditFieldValue
        /// clears it again.
        /// </summary>
        public string KeyboardPostCommand="";

        public string CurrentEditCommand = "";
        /// <summary>
        /// Set by SetParent and read through IsPromptRequired; true until SetParent changes it.
        /// </summary>
        bool showPrompt = true;
        public bool IsPromptRequired { get { return showPrompt; } }

        /// <summary>
        /// Readout texts filled by SelectObject and returned by GetDisplayField.
        /// </summary>
        string currentPointText = "";
        string currentLayerText = "";
        string currentCodeText = "";
        /// <summary>
        /// typeof(object) means nothing selected, DrawTools.Entity a non-point entity and DrawPoint
        /// a point; IsVisible compares against these exact types.
        /// </summary>
        Type currentEntityType = typeof(object);

        /// <summary>
        /// Per-key cache of edited values; StartEdit seeds plot template keys from settings on
        /// first use, and StoreEditData writes each stored result under the active key.
        /// </summary>
        protected StringDataConcurrentDictionary generalDataDictionary = new StringDataConcurrentDictionary();


        public	DgsEditManagerBase(DrawTools.App.AppManager appin)
	    {
            App = appin;
	    }

        /// <summary>
        /// Maps a readout field id to its cached text; any other id gives an empty string, never
        /// null.
        /// </summary>
        public string GetDisplayField(int currentField)
        {
            switch (currentField)
            {
                case IdAttributeDrawn.OptionPointNo:
                    return currentPointText;
                case IdAttributeDrawn.OptionPointCode:
                    return currentCodeText;
                case IdAttributeDrawn.OptionLayer:
                    return currentLayerText;
                default:
                    return "";
            }
        }

        /// <summary>
        /// Point number and code are visible only for a selected DrawPoint; layer is visible for
        /// any selection. With nothing selected (typeof(object)) all three are hidden, as is any
        /// unknown field id.
        /// </summary>
        public bool IsVisible(int currentField)
        {
            switch (currentField)
            {
                case IdAttributeDrawn.OptionPointNo:
                    return currentEntityType == typeof(DrawPoint);
                case IdAttributeDrawn.OptionPointCode:
                    return currentEntityType == typeof(DrawPoint);
                case IdAttributeDrawn.OptionLayer:
                    return currentEntityType == typeof(DrawTools.Entity)||
                        currentEntityType == typeof(DrawPoint);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Only resets the entity type, so IsVisible hides every field; the cached texts keep their
        /// old values and drawArea is not touched.
        /// </summary>
        public void UnSelectAll(DrawAreaControl drawArea)
        {
            currentEntityType = typeof(object);
        }

        public void SelectObject(DrawAreaControl drawArea, Entity obj)
        {
            // Starts as a generic entity and is replaced below only when the runtime type is
            // exactly DrawPoint.
            currentEntityType = typeof(DrawTools.Entity);
            // Hides every readout first so fields from the previous selection don't stay shown;
            // ShowPoint or ShowLayer below then turns on the ones that apply.
            drawArea.ToggleEvent(TaskEvents.HideAll);
            if (obj.GetType() == typeof(DrawPoint))
            {
                currentEntityType = typeof(DrawPoint);
                // Point number of the entity's first point (index 0), looked up in the drawing's
                // point file.
                uint tpn = obj.GetPointNo(0);
                currentPointText = "";
                MCfilept ptr = drawArea.mcd.GetFilePoint(tpn);
                // A missing or invalid file point shows "<error>" in place of the number.
                if (ptr == null || !ptr.IsValid())
                {
                    currentPointText = "<error>";
                }
                else
                {
                    currentPointText = tpn.ToString();
                    currentCodeText = ptr.code;
                }
                drawArea.ToggleEvent(TaskEvents.ShowPoint);
            }
            else
            {
                currentPointText = "";
                currentCodeText = "";
                // Non-point entities clear point and code texts and show only the layer readout.
                drawArea.ToggleEvent(TaskEvents.ShowLayer);
            }
            // Layer name is looked up for every selection, point or not.
            currentLayerText = drawArea.LayerMng.GetLayerName(obj.LayerID);
        }

        public bool IsValid(string data)
        {
            data.StartsWith("Settings");
            return true; //disable validation as not required
        }

        /// <summary>
        /// Checks the value for the edit last started by StartEdit. Numeric settings need a
        /// non-zero distance (by SurveyMaths.iszero) below 10000, so 0 and 12000 are refused while
        /// 2.5 passes; a negative entry such as -5 also passes and StoreEditData later stores it as
        /// 5. Text settings need at least two characters, so "A" is refused.
        /// </summary>
        public bool IsValidInput(string text, double distance) 
        {
            double dd = App.PgmSet.ConvertDistanceFromUser(distance);

            switch (KeyboardPostCommand)
            {
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonTextScale:
                    return !SurveyMaths.iszero(distance)  && distance < 10000d;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonDefaultCode:
                    return (!string.IsNullOrEmpty(text) && text.Length > 1);
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonPointFontHeight:
                    return !SurveyMaths.iszero(distance) && distance < 10000d;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonPointCrossLength:
                    return !SurveyMaths.iszero(distance) && distance < 10000d;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonHeightFontHeight:
                    return !SurveyMaths.iszero(distance) && distance < 10000d;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonCodeFontHeight:
                    return !SurveyMaths.iszero(distance) && distance < 10000d;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonTemplateFile:
                    return !string.IsNullOrEmpty(text) && text.Length > 1;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonProfileName:
                    return !string.IsNullOrEmpty(text) && text.Length > 1;

            }
            // Keys not listed, including every plot template key, accept any input.
            return true;
        }


        /// <summary>
        /// Records where StoreEditData returns and whether the prompt should come first; call it
        /// before the value is stored.
        /// </summary>
        public void SetParent(string parent,bool showPromptFirst)
        {
            CurrentKeyboardParent = parent;
            showPrompt = showPromptFirst;
        }

        /// <summary>
        /// Reads a key's current value by running StartEdit for its side effects and dropping the
        /// returned control id; for plot keys this also seeds the cache. Clearing
        /// KeyboardPostCommand means a StoreEditData call without a new StartEdit matches no case
        /// and writes no setting.
        /// </summary>
        public string GetEditFieldValue(string key)
        {
            StartEdit(key);
            KeyboardPostCommand = "";
            return CurrentTextEntry;
        }


        /// <summary>
        /// Prepares an edit: sets CurrentTextEntry to the current value and CurrentKeyboardPromptA
        /// to a label, then returns the control to open. Text fields open PlateKeyboard2, numeric
        /// fields PlateKeyboard3, finder buttons Dgs11 or Dgs12, and an unknown key gives an empty
        /// string. The key is kept before the switch, even when unknown.
        /// </summary>
        public string StartEdit(String key)
        {
            KeyboardPostCommand = key;
            switch (key)
            {
                // Edits the code cached by SelectObject for the selected point.
                case IdAttributeDrawn.ButtonPointCode + ".Edit":
                    CurrentTextEntry = currentCodeText;
                    CurrentKeyboardPromptA = "Point Code:";
                    return IdControlManager.PlateKeyboard2;
                // Licence contact fields start from fixed literals rather than from any stored
                // setting.
                case "SettingsLicence.Email":
                    CurrentTextEntry = "support@vendor.example";
                    CurrentKeyboardPromptA = "Contact Email:";
                    return IdControlManager.PlateKeyboard2;
                case "SettingsLicence.Mobile":
                    CurrentTextEntry = "0400000000";
                    CurrentKeyboardPromptA = "Contact Mobile:";
                    return IdControlManager.PlateKeyboard2;

                // Numbers are turned into text with ToString, which follows the current culture.
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonTextScale:
                    CurrentTextEntry = App.PgmSet.GetGeneralSettings.TextScale.ToString();
                    CurrentKeyboardPromptA = "Text Scale:";
                    return IdControlManager.PlateKeyboard3;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonDefaultCode:
                    CurrentTextEntry = App.PgmSet.GetToolSettings.DefaultPointCode;
                    CurrentKeyboardPromptA = "Dft Code:";
                    return IdControlManager.PlateKeyboard2;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonPointCrossLength:
                    CurrentTextEntry = App.PgmSet.GetViewSettings.CrossHairSize.ToString();
                    CurrentKeyboardPromptA = "Cross Len:";
                    return IdControlManager.PlateKeyboard3;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonPointFontHeight:
                    CurrentTextEntry = App.PgmSet.GetViewSettings.FontHeightPoint.ToString();
                    CurrentKeyboardPromptA = "Pnt Hgt:";
                    return IdControlManager.PlateKeyboard3;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonHeightFontHeight:
                    CurrentTextEntry = App.PgmSet.GetViewSettings.FontHeightHeight.ToString();
                    CurrentKeyboardPromptA = "Height Hgt:";
                    return IdControlManager.PlateKeyboard3;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonCodeFontHeight:
                    CurrentTextEntry = App.PgmSet.GetViewSettings.FontHeightCode.ToString();
                    CurrentKeyboardPromptA = "Code Hgt:";
                    return IdControlManager.PlateKeyboard3;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonTemplateFile:

                    // Shows the stored name without folder or extension, so "C:\Jobs\SITE.MCD"
                    // appears as "SITE"; StoreEditData appends ".MCD" again.
                    if (!String.IsNullOrEmpty(App.PgmSet.GetGeneralSettings.TemplateFileName))
                    {
                        CurrentTextEntry = System.IO.Path.GetFileNameWithoutExtension(App.PgmSet.GetGeneralSettings.TemplateFileName);
                    }
                    CurrentKeyboardPromptA = "Template File:";
                    return IdControlManager.PlateKeyboard2;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonProfileName:

                    CurrentTextEntry = App.ConfigProfile;
                    CurrentKeyboardPromptA = "Config Profile:";
                    return IdControlManager.PlateKeyboard2;

                // Loads the same text scale as the keyboard case but opens the Dgs11 finder
                // instead.
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonTextScaleFinder:
                    CurrentTextEntry = App.PgmSet.GetGeneralSettings.TextScale.ToString();
                    CurrentKeyboardPromptA = "Text Scale:";
                    return IdControlManager.Dgs11;

                // Plot template values come first from the cache; when that is empty they fall
                // back to the plot settings and then to a fixed default, and the chosen value is
                // cached so GetData and later edits see it.
                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotTitleBlock:
                    CurrentTextEntry = GetData(key);
                    if (string.IsNullOrEmpty(CurrentTextEntry))
                    {
                        CurrentTextEntry = App.PgmSet.GetPlotSettings.TitleBlock;
                        if (string.IsNullOrEmpty(CurrentTextEntry))
                        {
                            CurrentTextEntry = "BPTitle";
                        }
                        SetData(key, CurrentTextEntry);
                    }

                    CurrentKeyboardPromptA = "Title Block:";
                    return IdControlManager.PlateKeyboard2;

                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotPaperSize:
                    CurrentTextEntry = GetData(key);
                    if (string.IsNullOrEmpty(CurrentTextEntry))
                    {
                        CurrentTextEntry = App.PgmSet.GetPlotSettings.PaperSize;
                        if (string.IsNullOrEmpty(CurrentTextEntry))
                        {
                            CurrentTextEntry = "A4";
                        }
                        SetData(key, CurrentTextEntry);
                    }
                    CurrentKeyboardPromptA = "Paper Size:";
                    return IdControlManager.PlateKeyboard2;

                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotOutput:

                    CurrentTextEntry = GetData(key);
                    if (string.IsNullOrEmpty(CurrentTextEntry))
                    {
                        CurrentTextEntry = App.PgmSet.GetPlotSettings.Output;
                        if (string.IsNullOrEmpty(CurrentTextEntry))
                        {
                            CurrentTextEntry = "PDF";
                        }
                        SetData(key, CurrentTextEntry);
                    }
                    CurrentKeyboardPromptA = "Output:";
                    return IdControlManager.PlateKeyboard2;

                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotScale:
                    
                    CurrentTextEntry = GetData(key);
                    if (string.IsNullOrEmpty(CurrentTextEntry))
                    {
                        // An empty stored scale gives "250".
                        if (String.IsNullOrEmpty(App.PgmSet.GetPlotSettings.PlotScale))
                        {
                            CurrentTextEntry = "250";
                        }
                        else
                        {
                            CurrentTextEntry = App.PgmSet.GetPlotSettings.PlotScale.ToString();
                            if (string.IsNullOrEmpty(CurrentTextEntry))
                            {
                                CurrentTextEntry = "250";
                            }
                        }
                        SetData(key, CurrentTextEntry);
                    }
                    CurrentKeyboardPromptA = "Scale:";
                    return IdControlManager.PlateKeyboard3;
                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotEasting:

                    CurrentTextEntry = GetData(key);
                    if (string.IsNullOrEmpty(CurrentTextEntry))
                    {
                        // Easting, northing and rotation default to "0" when nothing is cached or
                        // stored.
                        if (String.IsNullOrEmpty(App.PgmSet.GetPlotSettings.OriginX))
                        {
                            CurrentTextEntry = "0";
                        }
                        else
                        {
                            CurrentTextEntry = App.PgmSet.GetPlotSettings.OriginX;
                        }
                        SetData(key, CurrentTextEntry);
                    }                  
                    CurrentKeyboardPromptA = "Easting:";
                    return IdControlManager.PlateKeyboard3;
                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotNorthing:

                    CurrentTextEntry = GetData(key);
                    if (string.IsNullOrEmpty(CurrentTextEntry))
                    {
                        if (String.IsNullOrEmpty(App.PgmSet.GetPlotSettings.OriginY))
                        {
                            CurrentTextEntry = "0";
                        }
                        else
                        {
                            CurrentTextEntry = App.PgmSet.GetPlotSettings.OriginY;
                        }
                        SetData(key, CurrentTextEntry);
                    }
                    CurrentKeyboardPromptA = "Northing:";
                    return IdControlManager.PlateKeyboard3;
                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotRotation:

                    CurrentTextEntry = GetData(key);
                    if (string.IsNullOrEmpty(CurrentTextEntry))
                    {
                        if (String.IsNullOrEmpty(App.PgmSet.GetPlotSettings.Rotation))
                        {
                            CurrentTextEntry = "0";
                        }
                        else
                        {
                            CurrentTextEntry = App.PgmSet.GetPlotSettings.Rotation.ToString();
                        }
                        SetData(key, CurrentTextEntry);
                    }
                    CurrentKeyboardPromptA = "Rotation:";
                    return IdControlManager.PlateKeyboard3;
                // Finder buttons only choose the control; text and prompt stay as the previous
                // edit left them.
                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotRotationFinder:
                    return IdControlManager.Dgs12;
                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotEastingFinder:
                    return IdControlManager.Dgs11;
                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotNorthingFinder:
                    return IdControlManager.Dgs11;
                default:
                    // Tool attribute keys show their cached value, which is null if never stored.
                    // The EditFinder test runs first, so a key that contains ToolAlpha and ends in
                    // EditFinder still opens Dgs11.
                    if (key.StartsWith(IdAttributeDrawn.ToolAttributeID))
                    {
                        CurrentTextEntry = GetData(key);
                        CurrentKeyboardPromptA = "key";
                        if (key.EndsWith(IdAttributeDrawn.EditFinder))
                        {
                            return IdControlManager.Dgs11;
                        }
                        else if (key.Contains(IdAttributeDrawn.ToolAlpha))
                        {
                            return IdControlManager.PlateKeyboard2;
                        }
                        else
                        {
                            return IdControlManager.PlateKeyboard3;
                        }
                    }
                    else
                    {
                        return "";
                    }
            }
        }

        /* KeyboardPostCommand values
         * 
         * SettingsDraw.TextScale
         * SettingsDraw.DefaultCode         
         * SettingsDraw.PointNoFont 
         * SettingsDraw.PointCrossLength
         * SettingsDraw.HeightFont
         * SettingsDraw.CodeFont
         * SettingsDraw.TemplateFile
         * SettingsDraw.ProfileName
         *  
         * SettingsPlot.TitleBlock
         * SettingsPlot.PaperSize
         * SettingsPlot.Output
         * SettingsPlot.Scale
         * SettingsPlot.Easting
         * SettingsPlot.Northing
         * SettingsPlot.Rotation
         * 
         * */


        public string StoreEditData( string text, double distance)
        {
            App.PgmSet.ConvertDistanceFromUser(distance);

            // Defaults to the upper-cased text; numeric cases replace it with the number as saved,
            // so the cache matches the setting: 12.7 typed for text scale is cached as "12".
            string res = text.ToUpper();
            switch (KeyboardPostCommand)
            {
                case (IdAttributeDrawn.ButtonPointCode + ".Edit"):
                    currentCodeText = CurrentTextEntry;
                    break;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonTextScale:
                    // Absolute value then truncation toward zero: -3.9 becomes 3.
                    App.PgmSet.GetGeneralSettings.TextScale = (int)Math.Abs(distance);
                    res = ((int)Math.Abs(distance)).ToString();
                    break;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonDefaultCode:
                    App.PgmSet.GetToolSettings.DefaultPointCode = text.ToUpper();
                    break;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonPointFontHeight:
                    // Font heights keep their fraction and lose only the sign.
                    App.PgmSet.GetViewSettings.FontHeightPoint = Math.Abs(distance);
                    res = Math.Abs(distance).ToString();
                    break;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonPointCrossLength:
                    App.PgmSet.GetViewSettings.CrossHairSize = (int)Math.Abs(distance);
                    res = ((int)Math.Abs(distance)).ToString();
                    break;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonHeightFontHeight:
                    App.PgmSet.GetViewSettings.FontHeightHeight = Math.Abs(distance);
                    res = Math.Abs(distance).ToString();
                    break;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonCodeFontHeight:
                    App.PgmSet.GetViewSettings.FontHeightCode = Math.Abs(distance);
                    res = Math.Abs(distance).ToString();
                    break;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonTemplateFile:
                    // Upper-cased with ".MCD" appended, so "site" is saved as "SITE.MCD".
                    App.PgmSet.GetGeneralSettings.TemplateFileName = text.ToUpper() + ".MCD";
                    res = text.ToUpper() + ".MCD";
                    break;
                case IdSettingsDraw.EditField + IdSettingsDraw.ButtonProfileName:
                    App.ConfigProfile = text.ToUpper();
                    res = text.ToUpper();
                    break;

                // Text plot fields are saved upper-case, matching the cached res.
                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotTitleBlock:
                    App.PgmSet.GetPlotSettings.TitleBlock = text.ToUpper();
                    break;

                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotPaperSize:
                    App.PgmSet.GetPlotSettings.PaperSize = text.ToUpper();
                    break;

                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotOutput:
                    App.PgmSet.GetPlotSettings.Output = text.ToUpper();
                    break;
                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotScale:
                    // Plot values are saved as strings; the scale is stored as its absolute
                    // value, while easting, northing and rotation keep their sign.
                    App.PgmSet.GetPlotSettings.PlotScale = Math.Abs(distance).ToString();
                    res = Math.Abs(distance).ToString();
                    break;
                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotEasting:
                    // Easting, northing and rotation keep both sign and fraction.
                    App.PgmSet.GetPlotSettings.OriginX = distance.ToString();
                    res = distance.ToString();
                    break;
                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotNorthing:
                    App.PgmSet.GetPlotSettings.OriginY = distance.ToString();
                    res = distance.ToString();
                    break;
                case IdSettingsDraw.TemplateField + IdSettingsDraw.ButtonPlotRotation:
                    App.PgmSet.GetPlotSettings.Rotation = distance.ToString();
                    res = distance.ToString();
                    break;
            }
            // Caches under the active key even when no case matched, so every stored edit is
            // readable later through GetData.
            SetData(KeyboardPostCommand, res);
            // Tells the caller which screen to return to, as set by SetParent.
            return CurrentKeyboardParent;
        }





        /// <summary>
        /// Returns the cached value, or when it is null or empty runs StartEdit to build the
        /// default. For plot keys that also caches it, and it changes KeyboardPostCommand and the
        /// prompt as side effects.
        /// </summary>
        public virtual string GetDataOrDefault(string key)
        {
            string res = GetData(key);
            if (string.IsNullOrEmpty(res))
            {
                StartEdit(key);
                return CurrentTextEntry;
            }
            return res;
        }

        /// <summary>
        /// Returns null, not an empty string, for a key never stored.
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
        /// Inserts a new key or overwrites an existing one, so repeated stores keep a single entry
        /// per key.
        /// </summary>
        public virtual void SetData(string key,string data)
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
