/*
 * Holds how distances, angles, decimals and coordinates are shown, and keeps them in step with a
 * configuration group, a drawing's key list and the unit conversion code. Load and Final read and
 * write every field under the group named by GroupName, while SetMetric, SetImperial and
 * SetDecimals change several fields together and then save. GetUnit collapses the distance flags,
 * which are separate booleans, into one unit, so when several are true its check order decides.
 * The SortedList overloads of Load and Update copy values to and from a list keyed by control
 * names, with "Y" and "N" standing for check boxes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Diagnostics;

using Base;
using ResourcesBase;
using JaltaRa;

namespace CommonSettings
{
    #region Setting Classes

    /// <summary>
    /// Recorded in CurrentSettings Class
    /// It is serialised and only one level is used at this point in time
    /// </summary>
    [Serializable]
    public class CurrentSettingsUnits : CurrentSettingsBase
    {
        #region Variables

        /// <summary>
        /// Configuration group opened by both Load and Final.
        /// </summary>
        public string GroupName = @"Settings\Units";

        /// <summary>
        /// Distance unit flags. SetMetric and SetImperial leave exactly one set, but loading from
        /// configuration or Update can leave several or none set, which GetUnit then resolves.
        /// </summary>
        public bool DistanceMetre = true;
        public bool DistanceMillimetre = false;
        public bool DistanceFeet = false;
        public bool DistanceInch = false;
        public bool DistanceSurveyFeet = false;

        /// <summary>
        /// Digits after the decimal point for each kind of value; SetDecimals keeps coordinates
        /// equal to distances.
        /// </summary>
        public int DecimalsHeight = 3;
        public int DecimalsCoordinates = 3;
        public int DecimalsDistances = 3;
        public int DecimalsArea = 2;
        public int DecimalsRL = 2;
        public int DecimalsChainage = 2;
        public int DecimalsBearings = 4;

        /// <summary>
        /// Angle unit flags; SetAngle only switches between DMS and decimal and leaves GONS and
        /// quadrant as they are.
        /// </summary>
        public bool AngleUnitDMS = true;
        public bool AngleUnitGONS = false;
        public bool AngleUnitQuadrant = false;
        public bool AngleUnitDecimal = false;

        /// <summary>
        /// True puts east before north; the drawing list shows this as two opposite check boxes.
        /// </summary>
        public bool CoordinateOrderEN = true;
        public string CoordinateEastSymbol = "E";
        public string CoordinateNorthSymbol = "N";

        public string LinksCharacter = ",";

        public bool DXFOverrideUnits = false;    // True ignores drawing setting

        #endregion Variables

        #region constructor

        /// <summary>
        /// Reads the stored values as soon as the parent is set; Update relies on parent to parse
        /// decimals.
        /// </summary>
        public CurrentSettingsUnits( CurrentSettings data )   // create
        {
            parent = data;
            Load();

        }

        /// <summary>
        /// No parent and no load: the field initialisers stay, and Update's decimal cases have no
        /// parent to parse with, so their exceptions are swallowed and those keys are skipped.
        /// </summary>
        public CurrentSettingsUnits()    // for ValroNia and base load use
        {
            parent = null;
        }

        #endregion constructor

        #region Interface

        /// <summary>
        /// Load
        /// </summary>
        public override void Load()
        {
            ConfigurationManager rm = Platform.GetConfigurationManager(GroupName); // group name matches object below Settings

            Load(rm);
        }

        /// <summary>
        /// Load
        /// </summary>
        public void Load( ConfigurationManager rm )
        {
            // Each key name here must match the one Final writes.
            rm.Get("Distance Metre", ref this.DistanceMetre);
            rm.Get("Distance Feet", ref this.DistanceFeet);
            rm.Get("Distance Survey Feet", ref this.DistanceSurveyFeet);
            rm.Get("Distance Millimetre", ref this.DistanceMillimetre);
            rm.Get("Distance Inch", ref this.DistanceInch);

            rm.Get("Decimals Height", ref this.DecimalsHeight);
            rm.Get("Decimals Coordinates", ref this.DecimalsCoordinates);
            rm.Get("Decimals Distances", ref this.DecimalsDistances);
            rm.Get("Decimals Bearings", ref this.DecimalsBearings);
            rm.Get("Decimals Area", ref this.DecimalsArea);
            rm.Get("Decimals RL", ref this.DecimalsRL);
            rm.Get("Decimals Chainage", ref this.DecimalsChainage);

            rm.Get("AngleUnit DMS", ref this.AngleUnitDMS);
            rm.Get("AngleUnit GONS", ref this.AngleUnitGONS);
            rm.Get("AngleUnit Quadrant", ref this.AngleUnitQuadrant);
            rm.Get("AngleUnit Decimal", ref this.AngleUnitDecimal);

            rm.Get("Coordinate Order EN", ref this.CoordinateOrderEN);
            rm.Get("Coordinate East Symbol", ref this.CoordinateEastSymbol);
            rm.Get("Coordinate North Symbol", ref this.CoordinateNorthSymbol);

            rm.Get("DXF Override Units", ref this.DXFOverrideUnits);   // True ignores drawing setting

            rm.Get("Links Character", ref this.LinksCharacter);

        }
        /// <summary>
        /// Load from another configuration and save
        /// </summary>
        public void Copy( ConfigurationManager datain )
        {
            // Reads from datain, then Final stores the result in this object's own group.
            Load(datain);

            Final();
        }

        public override void Final()
        {
            ConfigurationManager rm = Platform.GetConfigurationManager(GroupName);

            rm.Set("Distance Metre", this.DistanceMetre);
            rm.Set("Distance Feet", this.DistanceFeet);
            rm.Set("Distance Survey Feet", this.DistanceSurveyFeet);
            rm.Set("Distance Millimetre", this.DistanceMillimetre);
            rm.Set("Distance Inch", this.DistanceInch);

            rm.Set("Decimals Height", this.DecimalsHeight);
            rm.Set("Decimals Coordinates", this.DecimalsCoordinates);
            rm.Set("Decimals Distances", this.DecimalsDistances);
            rm.Set("Decimals Area", this.DecimalsArea);
            rm.Set("Decimals Bearings", this.DecimalsBearings);

            rm.Set("AngleUnit DMS", this.AngleUnitDMS);
            rm.Set("AngleUnit GONS", this.AngleUnitGONS);
            rm.Set("AngleUnit Quadrant", this.AngleUnitQuadrant);
            rm.Set("AngleUnit Decimal", this.AngleUnitDecimal);

            rm.Set("Coordinate Order EN", this.CoordinateOrderEN);
            rm.Set("Coordinate East Symbol", this.CoordinateEastSymbol);
            rm.Set("Coordinate North Symbol", this.CoordinateNorthSymbol);

            rm.Set("DXF Override Units", this.DXFOverrideUnits);   // True ignores drawing setting

            rm.Set("Links Character", this.LinksCharacter);
            rm.Set("Decimals RL", this.DecimalsRL);
            rm.Set("Decimals Chainage", this.DecimalsChainage);

            rm.SaveGroup();
        }

        public UnitConversions.unit GetUnit()
        {
            // Checked in the order millimetre, metre, inch, feet, survey feet, so with both Metre
            // and Feet true the result is metre. If no flag is true, DistanceMetre is set here
            // without saving, which changes the object itself.
            if (DistanceMillimetre) return UnitConversions.unit.millimetre;
            if (DistanceMetre) return UnitConversions.unit.metre;
            if (DistanceInch) return UnitConversions.unit.inch;
            if (DistanceFeet) return UnitConversions.unit.feet;
            if (DistanceSurveyFeet) return UnitConversions.unit.US_survey_feet;
            DistanceMetre = true;
            return UnitConversions.unit.metre;
        }

        /// <summary>
        /// True when the distance unit is metric
        /// </summary>
        public bool IsMetric()
        {
            // Survey feet, feet and inch all count as not metric; with no flag set this is false,
            // although GetUnit would report metre.
            return DistanceMillimetre || DistanceMetre;
        }

        /// <summary>
        /// Switch to metric units and adjust decimals
        /// </summary>
        public void SetMetric(bool isValroNia)
        {
            // All five flags are cleared first so that only the chosen one remains set.
            DistanceMillimetre = false;
            DistanceMetre = false;
            DistanceInch = false;
            DistanceFeet = false;
            DistanceSurveyFeet = false;

            // isValroNia picks metre; otherwise millimetre.
            if (isValroNia)
            {
                DistanceMetre = true;
            }
            else
            {
                DistanceMillimetre = true;
            }

            // The angle unit follows the same flag: DMS for isValroNia, decimal otherwise.
            SetAngle(isValroNia);

            // Adjust decimals if setting to metric for numbers
            int dec = this.DecimalsDistances == 3 ? 2 : 3;

            // dec is 2 when distances had 3 decimals and 3 otherwise, so 3 becomes 2 and an inch
            // setting of 4 becomes 3; bearings are set to 4.
            SetDecimals(dec, isValroNia);

            // SetDecimals has already saved; this saves again with all flags in place.
            this.Final();
        }

        /// <summary>
        /// Switch to imperial units and adjust decimals
        /// </summary>
        public void SetImperial(bool isValroNia)
        {
            DistanceMetre = false;
            DistanceMillimetre = false;
            DistanceFeet = false;
            DistanceSurveyFeet = false;
            DistanceInch = false;

            // isValroNia picks feet; otherwise inch.
            if (isValroNia)
            {
                DistanceFeet = true;
            }
            else
            {
                DistanceInch = true;
            }

            SetAngle(isValroNia);

            // Adjust decimals if setting to Inch for numbers
            int dec = this.DecimalsDistances == 2 ? 3 : 4;

            // dec is 3 when distances had 2 decimals and 4 otherwise, so 2 becomes 3 and 3 becomes
            // 4.
            SetDecimals(dec, isValroNia);

            this.Final();
        }

        /// <summary>
        /// Set distance and coordinate decimals
        /// </summary>
        public void SetDecimals(int dec, bool isValroNia)
        {
            // The bearing decimals are 4 whichever way isValroNia is set.
            SetDecimals(dec, isValroNia ? 4 : 4);
        }

        /// <summary>
        /// Coordinates always take the distance decimals; height, RL, chainage and area are left
        /// alone. Saves immediately.
        /// </summary>
        public void SetDecimals(int dec, int brgDec)
        {
            this.DecimalsDistances = dec;
            this.DecimalsCoordinates = this.DecimalsDistances;
            this.DecimalsBearings = brgDec;
            this.Final();
        }

        private void SetAngle(bool isvalronia)
        {
            if (isvalronia)
            {
                this.AngleUnitDMS = true; this.AngleUnitDecimal = false;
            }
            else
            {
                this.AngleUnitDMS = false; this.AngleUnitDecimal = true;
            }
        }
        #region in drawing

        /// <summary>
        /// Load list of keys and assign values
        /// </summary>
        public void Load( SortedList<string, object> list )
        {
            string sOut = "";
            // An indexed loop rather than foreach, because assigning through the SortedList
            // indexer changes its version and would stop a Keys enumerator; key order doesn't
            // change, so the index stays valid.
            for (int i = 0 ; i < list.Keys.Count ; i++)
            {
                string s = list.Keys[i];
                try
                {
                    // Built before the switch so that a failure can report the key and its old
                    // value; the cast throws if the value is not a string.
                    sOut = s + " \t" + (string)list[s];
                    // Keys with no case are left unchanged; AngleUnitDecimal and DecimalsBearings
                    // have no key and are never written to the list.
                    switch (s)
                    {
                        case "UCTOU_checkBoxA10": list[s] = this.DistanceMetre ? "Y" : "N"; break;
                        case "UCTOU_checkBoxA15": list[s] = this.DistanceMillimetre ? "Y" : "N"; break;
                        case "UCTOU_checkBoxA20": list[s] = this.DistanceFeet ? "Y" : "N"; break;
                        case "UCTOU_checkBoxA25": list[s] = this.DistanceInch ? "Y" : "N"; break;
                        case "UCTOU_checkBoxA30": list[s] = this.DistanceSurveyFeet ? "Y" : "N"; break;

                        case "UCTOU_textBoxB10": list[s] = this.DecimalsHeight.ToString(); break;
                        case "UCTOU_textBoxB12": list[s] = this.DecimalsRL.ToString(); break;
                        case "UCTOU_textBoxB20": list[s] = this.DecimalsCoordinates.ToString(); break;
                        case "UCTOU_textBoxB30": list[s] = this.DecimalsDistances.ToString(); break;
                        case "UCTOU_textBoxB32": list[s] = this.DecimalsChainage.ToString(); break;
                        case "UCTOU_textBoxB40": list[s] = this.DecimalsArea.ToString(); break;

                        case "UCTOU_checkBoxC10": list[s] = this.AngleUnitDMS ? "Y" : "N"; break;
                        case "UCTOU_checkBoxC20": list[s] = this.AngleUnitGONS ? "Y" : "N"; break;
                        case "UCTOU_checkBoxC30": list[s] = this.AngleUnitQuadrant ? "Y" : "N"; break;

                        case "UCTOU_checkBoxD10": list[s] = this.CoordinateOrderEN ? "Y" : "N"; break;
                        // Set to the opposite of D10, so the pair always shows exactly one box
                        // checked.
                        case "UCTOU_checkBoxD20": list[s] = this.CoordinateOrderEN ? "N" : "Y"; break;

                        case "UCTOPR_checkBoxA30": list[s] = this.DXFOverrideUnits ? "Y" : "N"; break;

                        case "UCTOPR_textBoxD10": list[s] = this.LinksCharacter; break; 


                    }
                }
                catch ( Exception ex )
                {
                    // Rethrown with the key and its old value appended to the message.
                    throw new Exception(ex.Message + " " + sOut);
                }
            }

        }

        /// <summary>
        /// Update current settings from the list of keys and values
        /// </summary>
        public void Update( SortedList<string, object> list )
        {
            // Only reads the list, so foreach is used here; unknown keys are ignored.
            foreach (string sKey in list.Keys)
            {
                // Any exception, such as a non-string value, is swallowed and the loop moves on,
                // leaving that field unchanged.
                try
                {
                    string sOut = sKey + " \t" + (string)list[sKey];
                    switch (sKey)
                    {
                        // Only an exact "Y" gives true; "y", null or any other text gives false.
                        case "UCTOU_checkBoxA10": DistanceMetre = (((string)list[sKey]) == "Y"); break;
                        case "UCTOU_checkBoxA15": DistanceMillimetre = (((string)list[sKey]) == "Y"); break;
                        case "UCTOU_checkBoxA20": DistanceFeet = (((string)list[sKey]) == "Y"); break;
                        case "UCTOU_checkBoxA25": DistanceInch = (((string)list[sKey]) == "Y"); break;
                        case "UCTOU_checkBoxA30": DistanceSurveyFeet = (((string)list[sKey]) == "Y"); break;

                        // Decimals are parsed through parent.IntegerValue.
                        case "UCTOU_textBoxB10": DecimalsHeight = parent.IntegerValue((string)list[sKey]); break;
                        case "UCTOU_textBoxB12": DecimalsRL = parent.IntegerValue((string)list[sKey]); break;
                        case "UCTOU_textBoxB20": DecimalsCoordinates = parent.IntegerValue((string)list[sKey]); break;
                        case "UCTOU_textBoxB30": DecimalsDistances = parent.IntegerValue((string)list[sKey]); break;
                        case "UCTOU_textBoxB32": DecimalsChainage = parent.IntegerValue((string)list[sKey]); break;
                        case "UCTOU_textBoxB40": DecimalsArea = parent.IntegerValue((string)list[sKey]); break;

                        case "UCTOU_checkBoxC10": AngleUnitDMS = (((string)list[sKey]) == "Y"); break;
                        case "UCTOU_checkBoxC20": AngleUnitGONS = (((string)list[sKey]) == "Y"); break;
                        case "UCTOU_checkBoxC30": AngleUnitQuadrant = (((string)list[sKey]) == "Y"); break;

                        // Only D10 is read; D20, the opposite box that Load writes, is not.
                        case "UCTOU_checkBoxD10": CoordinateOrderEN = (((string)list[sKey]) == "Y"); break;

                        case "UCTOPR_textBoxD10": LinksCharacter = (string)list[sKey]; break;

                        case "UCTOPR_checkBoxA30": DXFOverrideUnits = (((string)list[sKey]) == "Y"); break;

                    }
                }
                catch
                { }
            }

        }
        #endregion in drawing
        #endregion Interface

    }
    #endregion

}
