/*
 * Keeps distance-unit, angle-unit, decimal-place and coordinate-display settings, read from and
 * saved to one configuration group. Distance and angle units are separate boolean flags. GetUnit
 * picks one distance unit by a fixed priority. SetMetric and SetImperial clear all five distance
 * flags, set one, set the angle flags and decimals, and save. Two SortedList methods exchange the
 * settings with form controls keyed by name: Load writes field values into the list as "Y"/"N" or
 * numbers, and Update reads them back into the fields without saving.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using System.Security;
using System.Collections.Generic;
using ResourcesBase;

using Base;
using Generics;
using JaltaRa;
namespace CommonSettings
{
    /// <summary>
    /// Unit and display format settings
    /// </summary>
    [Serializable()]
    [System.Runtime.InteropServices.ComVisible(false)]
    public class CurrentSettingsUnits : CurrentSettingsBase
    {
        /// <summary>
        /// These flags all start false. After Load or Update more than one distance flag can be
        /// true, and GetUnit then settles on one by priority.
        /// </summary>
        public bool DistanceMillimetre;
        public bool DistanceFeet;
        public bool DistanceInch;
        public bool DistanceSurveyFeet;
        public bool AngleUnitGONS;
        public bool AngleUnitQuadrant;
        public bool AngleUnitDecimal;
        public bool DXFOverrideUnits;

        /// <summary>
        /// Configuration group used by Load() and Final(); as a public field it is serialized too.
        /// </summary>
        public string GroupName = @"Settings\Units";

        /// <summary>
        /// Distance units - saved in and used to set vertex table settings
        /// </summary>
        public bool DistanceMetre = true;

        /// <summary>
        /// Number of decimals to display point height
        /// </summary>
        public int DecimalsHeight = 3;

        /// <summary>
        /// Number of decimals to display east; north values
        /// </summary>
        public int DecimalsCoordinates = 3;

        /// <summary>
        /// Number of decimals to display distance values
        /// </summary>
        public int DecimalsDistances = 3;

        /// <summary>
        /// Number of decimals to display area values
        /// </summary>
        public int DecimalsArea = 2;

        /// <summary>
        /// Number of decimals to display RLs values
        /// </summary>
        public int DecimalsRL = 2;

        /// <summary>
        /// Number of decimals to display Chainage values
        /// </summary>
        public int DecimalsChainage = 2;


        /// <summary>
        /// Decimals for bearings; SetDecimals(int, bool) sets it to 4 on both the metric and the
        /// imperial path.
        /// </summary>
        public int DecimalsBearings = 4;


        /// <summary>
        /// used for bearings returned as DDD.MMSS
        /// </summary>
        public bool AngleUnitDMS = true;

        /// <summary>
        /// Order of coordinate format
        /// </summary>
        public bool CoordinateOrderEN = true;

        /// <summary>
        /// Symbol for east coordinates
        /// </summary>
        public string CoordinateEastSymbol = "E";

        /// <summary>
        /// Symbol for north coordinates
        /// </summary>
        public string CoordinateNorthSymbol = "N";

        /// <summary>
        /// Stored under "Links Character" and exchanged with the form as "UCTOPR_textBoxD10"; a
        /// comma by default.
        /// </summary>
        public string LinksCharacter = ",";

        /// <summary>
        /// Calls Load at once; Update later relies on this parent for IntegerValue.
        /// </summary>
        public CurrentSettingsUnits(CurrentSettings data)
        {
            parent = data;
            Load();
        }
        /// <summary>
        /// Leaves parent null for serialization. Update's decimal text boxes then throw on
        /// parent.IntegerValue, and the empty catch leaves those fields unchanged.
        /// </summary>
        public CurrentSettingsUnits()
        {
            parent = null;
        }

        public override void Load()
        { 
            ConfigurationManager r = Platform.GetConfigurationManager(GroupName);
            Load(r);
        }

        /// <summary>
        /// Reads 21 keys by reference; Final writes the same 21 names, so both lists must change
        /// together.
        /// </summary>
        public void Load(ConfigurationManager rm)
        { 
            rm.Get("Distance Metre", ref DistanceMetre);
            rm.Get("Distance Feet", ref DistanceFeet);
            rm.Get("Distance Survey Feet", ref DistanceSurveyFeet);
            rm.Get("Distance Millimetre", ref DistanceMillimetre);
            rm.Get("Distance Inch", ref DistanceInch);
            rm.Get("Decimals Height", ref DecimalsHeight);
            rm.Get("Decimals Coordinates", ref DecimalsCoordinates);
            rm.Get("Decimals Distances", ref DecimalsDistances);
            rm.Get("Decimals Bearings", ref DecimalsBearings);
            rm.Get("Decimals Area", ref DecimalsArea);
            rm.Get("Decimals RL", ref DecimalsRL);
            rm.Get("Decimals Chainage", ref DecimalsChainage);
            rm.Get("AngleUnit DMS", ref AngleUnitDMS);

            rm.Get("AngleUnit GONS", ref AngleUnitGONS);
            rm.Get("AngleUnit Quadrant", ref AngleUnitQuadrant);
            rm.Get("AngleUnit Decimal", ref AngleUnitDecimal);

            rm.Get("Coordinate Order EN", ref CoordinateOrderEN);
            rm.Get("Coordinate East Symbol", ref CoordinateEastSymbol);
            rm.Get("Coordinate North Symbol", ref CoordinateNorthSymbol);

            rm.Get("DXF Override Units", ref DXFOverrideUnits);

            rm.Get("Links Character", ref LinksCharacter);
        }
        /// <summary>
        /// Pulls values from another configuration manager, then saves them into this object's own
        /// group.
        /// </summary>
        public void Copy(ConfigurationManager datain)
        {
            Load(datain);
            Final();
        }

        public override void Final()
        { 
            ConfigurationManager r = Platform.GetConfigurationManager(GroupName);

            r.Set("Distance Metre", DistanceMetre);
            r.Set("Distance Feet", DistanceFeet);
            r.Set("Distance Survey Feet", DistanceSurveyFeet);
            r.Set("Distance Millimetre", DistanceMillimetre);
            r.Set("Distance Inch", DistanceInch);

            r.Set("Decimals Height", DecimalsHeight);
            r.Set("Decimals Coordinates", DecimalsCoordinates);
            r.Set("Decimals Distances", DecimalsDistances);
            r.Set("Decimals Area", DecimalsArea);
            r.Set("Decimals Bearings", DecimalsBearings);

            r.Set("AngleUnit DMS", AngleUnitDMS);

            r.Set("AngleUnit GONS", AngleUnitGONS);
            r.Set("AngleUnit Quadrant", AngleUnitQuadrant);
            r.Set("AngleUnit Decimal", AngleUnitDecimal);

            r.Set("Coordinate Order EN", CoordinateOrderEN);
            r.Set("Coordinate East Symbol", CoordinateEastSymbol);
            r.Set("Coordinate North Symbol", CoordinateNorthSymbol);

            r.Set("DXF Override Units", DXFOverrideUnits);
            r.Set("Links Character", LinksCharacter);

            r.Set("Decimals RL", DecimalsRL);
            r.Set("Decimals Chainage", DecimalsChainage);

            r.SaveGroup();
        }

        /// <summary>
        /// Priority is millimetre, metre, inch, foot, survey foot. With DistanceMetre and
        /// DistanceFeet both true the result is metre; with DistanceMillimetre and DistanceMetre
        /// both true it is millimetre. If no flag is set, DistanceMetre is switched on in memory
        /// only (not saved) and metre is returned.
        /// </summary>
        public UnitConversions.unit GetUnit()
        {
            if (DistanceMillimetre)
                return UnitConversions.unit.millimetre;
            if (DistanceMetre)
                return UnitConversions.unit.metre;
            if (DistanceInch)
                return UnitConversions.unit.inch;
            if (DistanceFeet)
                return UnitConversions.unit.foot;
            if (DistanceSurveyFeet)
                return UnitConversions.unit.surveyfoot;
            DistanceMetre = true;
            return UnitConversions.unit.metre;
        }

        /// <summary>
        /// With no distance flag set this returns false, while GetUnit would fall back to metre.
        /// </summary>
        public bool IsMetric()
        {
            return DistanceMillimetre || DistanceMetre;
        }
        /// <summary>
        /// Clears all five distance flags before setting one, so GetUnit sees a single unit. Metre
        /// is used when isValroNia is true, otherwise millimetre.
        /// </summary>
        public void SetMetric(bool isValroNia)
        {
            DistanceMillimetre = false;
            DistanceMetre = false;
            DistanceInch = false;
            DistanceFeet = false;
            DistanceSurveyFeet = false;

            if (isValroNia)
                DistanceMetre = true;
            else
                DistanceMillimetre = true;

            // Metre pairs with DMS bearings, millimetre with decimal angles.
            SetAngle(isValroNia);

            // Toggles distance decimals: 3 becomes 2 and any other value becomes 3. Coordinates
            // get the same count and bearings get 4.
            SetDecimals(DecimalsDistances == 3 ? 2 : 3, isValroNia);
            Final();

        }
        /// <summary>
        /// Clears all five distance flags before setting one. Feet is used when isValroNia is true,
        /// otherwise inch.
        /// </summary>
        public void SetImperial(bool isValroNia)
        {
            DistanceMetre = false;
            DistanceMillimetre = false;
            DistanceFeet = false;
            DistanceSurveyFeet = false;
            DistanceInch = false;
            if (isValroNia)
                DistanceFeet = true;
            else
                DistanceInch = true;
            // Feet pairs with DMS bearings, inch with decimal angles.
            SetAngle(isValroNia);
            // Distance decimals of 2 become 3 and anything else becomes 4. For example, the
            // default 3 gives 4.
            SetDecimals(DecimalsDistances == 2 ? 3 : 4, isValroNia);
            Final();

        }
        public void SetDecimals(int dec, bool isValroNia)
        {
            // Bearings always get 4 decimals whichever way isValroNia is set.
            SetDecimals(dec, isValroNia ? 4 : 4);
        }
        /// <summary>
        /// Gives distance and coordinate decimals the same dec value and bearings brgDec, then
        /// saves. Height, area, RL and chainage decimals stay as they are.
        /// </summary>
        public void SetDecimals(int dec, int brgDec)
        {
            DecimalsDistances = dec;
            DecimalsCoordinates = DecimalsDistances;
            DecimalsBearings = brgDec;
            Final();

        }

        /// <summary>
        /// Switches only between DMS and decimal angles; the GONS and quadrant flags are left
        /// untouched.
        /// </summary>
        private void SetAngle(bool isvalronia)
        {
            if (isvalronia)
            {
                AngleUnitDMS = true;
                AngleUnitDecimal = false;
            }
            else
            {
                AngleUnitDMS = false;
                AngleUnitDecimal = true;
            }
        }



        /// <summary>
        /// Writes current values into the list for the form keys it knows and leaves other keys
        /// alone. Keys are walked by index while their values are replaced, which keeps the key
        /// count and order fixed. Checkboxes get "Y" or "N" and text boxes get the number as text.
        /// Any failure, such as a non-string value failing the (string) cast, is rethrown as a
        /// plain Exception whose message ends with the key, a tab and the old value.
        /// </summary>
        public void Load(SortedList<string, object> list)
        {
            string last = "";
            for (int i = 0; i < list.Keys.Count; i++)
            {
                string key = list.Keys[i];
                try
                {
                    last = key + " \t" + (string)list[key];
                    switch (key)
                    {
                        case "UCTOU_checkBoxA10":
                            list[key] = DistanceMetre ? "Y" : "N";
                            break;
                        case "UCTOU_checkBoxA15":
                            list[key] = DistanceMillimetre ? "Y" : "N";
                            break;
                        case "UCTOU_checkBoxA20":
                            list[key] = DistanceFeet ? "Y" : "N";
                            break;
                        case "UCTOU_checkBoxA25":
                            list[key] = DistanceInch ? "Y" : "N";
                            break;
                        case "UCTOU_checkBoxA30":
                            list[key] = DistanceSurveyFeet ? "Y" : "N";
                            break;

                        case "UCTOU_textBoxB10":
                            list[key] = DecimalsHeight.ToString();
                            break;
                        case "UCTOU_textBoxB12":
                            list[key] = DecimalsRL.ToString();
                            break;
                        case "UCTOU_textBoxB20":
                            list[key] = DecimalsCoordinates.ToString();
                            break;
                        case "UCTOU_textBoxB30":
                            list[key] = DecimalsDistances.ToString();
                            break;
                        case "UCTOU_textBoxB32":
                            list[key] = DecimalsChainage.ToString();
                            break;
                        case "UCTOU_textBoxB40":
                            list[key] = DecimalsArea.ToString();
                            break;
                        case "UCTOU_checkBoxC10":
                            list[key] = AngleUnitDMS ? "Y" : "N";
                            break;
                        case "UCTOU_checkBoxC20":
                            list[key] = AngleUnitGONS ? "Y" : "N";
                            break;
                        case "UCTOU_checkBoxC30":
                            list[key] = AngleUnitQuadrant ? "Y" : "N";
                            break;
                        case "UCTOU_checkBoxD10":
                            list[key] = CoordinateOrderEN ? "Y" : "N";
                            break;
                        // Holds the inverse of CoordinateOrderEN, so the D10/D20 pair shows the
                        // two orders as opposite ticks.
                        case "UCTOU_checkBoxD20":
                            list[key] = CoordinateOrderEN ? "N" : "Y";
                            break;
                        case "UCTOPR_textBoxD10":
                            list[key] = LinksCharacter;
                            break;
                        case "UCTOPR_checkBoxA30":
                            list[key] = DXFOverrideUnits ? "Y" : "N";
                            break;
                    }
                }
                catch (System.Exception e)
                {
                    throw new System.Exception(e.Message + " " + last);
                }
            }
        }

        /// <summary>
        /// A checkbox counts as true only for exactly "Y"; any other value, null included, gives
        /// false. Decimal text boxes go through parent.IntegerValue. Each key has its own try with
        /// an empty catch, so a bad value leaves that field unchanged and the loop moves on.
        /// Nothing is saved here; Final must run afterwards to persist the changes.
        /// </summary>
        public void Update(SortedList<string, object> list)
        {
            foreach (string key in list.Keys)
            {
                try
                {
                    string value = (string)list[key];

                    switch (key)
                    {
                        case "UCTOU_checkBoxA10":
                            DistanceMetre = value == "Y"; 
                            break;
                        case "UCTOU_checkBoxA15":
                            DistanceMillimetre =  value == "Y";
                            break;
                        case "UCTOU_checkBoxA20":
                            DistanceFeet = value == "Y";
                            break;
                        case "UCTOU_checkBoxA25":
                            DistanceInch = value == "Y";
                            break;
                        case "UCTOU_checkBoxA30":
                            DistanceSurveyFeet = value == "Y";
                            break;
                        case "UCTOU_textBoxB10":
                            DecimalsHeight = parent.IntegerValue((string)list[key]);
                            break;
                        case "UCTOU_textBoxB12":
                            DecimalsRL = parent.IntegerValue((string)list[key]);
                            break;
                        case "UCTOU_textBoxB20":
                            DecimalsCoordinates = parent.IntegerValue((string)list[key]);
                            break;
                        case "UCTOU_textBoxB30":
                            DecimalsDistances = parent.IntegerValue((string)list[key]);
                            break;
                        case "UCTOU_textBoxB32":
                            DecimalsChainage = parent.IntegerValue((string)list[key]);
                            break;
                        case "UCTOU_textBoxB40":
                            DecimalsArea = parent.IntegerValue((string)list[key]);
                            break;
                        case "UCTOU_checkBoxC10":
                            AngleUnitDMS =  value == "Y";
                            break;
                        case "UCTOU_checkBoxC20":
                            AngleUnitGONS = value == "Y";
                            break;
                        case "UCTOU_checkBoxC30":
                            AngleUnitQuadrant = value == "Y";
                            break;
                        // Only D10 sets the order; the D20 entry that Load fills is ignored here.
                        case "UCTOU_checkBoxD10":
                            CoordinateOrderEN = value == "Y";
                            break;
                        case "UCTOPR_textBoxD10":
                            LinksCharacter = (string)list[key];
                            break;
                        case "UCTOPR_checkBoxA30":
                            DXFOverrideUnits = value == "Y";
                            break;
                    }
                }
                catch
                {
                }
            }
        }
    }
}
