/*
 * Holds the annotation settings for on-screen and DXF text as XML attributes, plus two lists of
 * rounding items: bearing and distance. Items are grouped by their NameText. GetRounding scans a
 * group in list order and returns the rounding of the last item whose Distance threshold the value
 * has reached. The lists are filled in two ways: rebuilt from names through CStools.GetNextName,
 * or replaced one group at a time from a DataTable. ResetKeys then renumbers the item keys.
 * GetTextXML rebuilds an instance from XML and falls back to a default instance on any failure.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Text;
using System.Xml.Serialization;

namespace CommonSettings.Annotation
{
    [Serializable]
    public class AnnotationSetting : IDisposable
    {
        /// <summary>
        /// First key that ResetKeys hands out, both in the distance pass and in the bearing pass.
        /// </summary>
        private static int startKey = 10;
        /// <summary>
        /// Step between consecutive keys within a renumbering pass, so keys run 10, 20, 30 and so
        /// on.
        /// </summary>
        private static int incrementKey = 10;

        #region variables

        /// <summary>
        /// Clear sets this back to 10.
        /// </summary>
        [XmlAttribute]
        public int Key;

        [XmlAttribute]
        public string AnnotationSettingName;

        [XmlAttribute]
        public bool DrawBearingOnly;
        [XmlAttribute]
        public bool DrawDistanceOnly;
        [XmlAttribute]
        public bool DrawBearingLeft = true;
        [XmlAttribute]
        public bool DrawBearingDistance = true;
        [XmlAttribute]
        public string DrawTextStyle = "Arial";
        [XmlAttribute]
        public double DrawTextFontHeight = 2.5;
        [XmlAttribute]
        public double DrawTextToLine = 1;
        [XmlAttribute]
        public double DrawTextShortline = 3;

        [XmlAttribute]
        public bool DrawTextBold;
        [XmlAttribute]
        public bool DrawTextItalic;

        [XmlAttribute]
        public bool DxfBearingOnly;
        [XmlAttribute]
        public bool DxfDistanceOnly;
        [XmlAttribute]
        public bool DxfBearingLeft = true;
        [XmlAttribute]
        public bool DxfBearingDistance = true;
        [XmlAttribute]
        public string DxfTextFont = "ROMANS";
        [XmlAttribute]
        public string DxfTextStyle = "romans";
        [XmlAttribute]
        public double DxfTextFontHeight = 2.5;
        [XmlAttribute]
        public double DxfTextToLine = 1.5;
        [XmlAttribute]
        public double DxfTextShortline = 35;

        [XmlAttribute]
        public bool BearingSpread;

        [XmlAttribute]
        public bool DistanceRemoveTrailingZeros = true;
        [XmlAttribute]
        public bool DistanceRounding = true;
        [XmlAttribute]
        public bool BearingRemoveTrailingZeros = true;
        [XmlAttribute]
        public double BearingDistanceToEnd = 3;
        [XmlAttribute]
        public bool BearingRounding = true;

        [XmlAttribute]
        public string SuffixD = "%%d";
        [XmlAttribute]
        public string SuffixM = "'";
        [XmlAttribute]
        public string SuffixS = "\"";
        [XmlAttribute]
        public string SuffixGons = "gons";

        /// <summary>
        /// Each element is cast to BearingRoundingItem when looped over, so any other type in this
        /// untyped ArrayList makes those loops throw InvalidCastException. XmlArrayItem gives the
        /// serializer the element type.
        /// </summary>
        [XmlArray("BearingItems")]
        [XmlArrayItem(typeof(BearingRoundingItem), ElementName = "BearingRoundingItem")]
        public ArrayList BearingItems = new ArrayList();
        /// <summary>
        /// Every loop casts elements to DistanceRoundingItem, so only that type may be stored here.
        /// </summary>
        [XmlArray("DistanceItems")]
        [XmlArrayItem(typeof(DistanceRoundingItem), ElementName = "DistanceRoundingItem")]
        public ArrayList DistanceItems = new ArrayList();
        #endregion

        #region constructors
        #endregion

        #region dispose
        /// <summary>
        /// Does nothing when passed false.
        /// </summary>
        public void Dispose(bool dispose)
        {
            if (dispose)
                this.Dispose();
        }
        /// <summary>
        /// Disposes every item and then empties both lists. The lists themselves stay allocated, so
        /// the object can still be filled again afterwards.
        /// </summary>
        public void Dispose()
        {
            if (BearingItems != null)
            {
                foreach (BearingRoundingItem item in BearingItems)
                {
                    item.Dispose();
                }
                BearingItems.Clear();
            }
            if (DistanceItems != null)
            {
                foreach (DistanceRoundingItem item in DistanceItems)
                {
                    item.Dispose();
                }
                DistanceItems.Clear();
            }
        }
        #endregion

        #region methods
        public void Reset()
        {

        }

        public void Clear()
        {
            // Only Key is touched. All display, DXF and suffix fields and both lists keep their
            // values.
            this.Key = 10;

        }

        /// <summary>
        /// Returns the rounding of the last item in the group whose distance
        /// does not exceed the distance passed in
        /// </summary>
        /// <param name="func"></param>
        /// <param name="groupKey"></param>
        /// <param name="dst"></param>
        /// <returns></returns>
        public double GetRounding(string func, string groupKey, double dst)
        {
            // Stays 0.0 when func is neither "distance" nor "bearing", when the matching rounding
            // flag is off, or when no item in the group has a threshold at or below dst.
            double result = 0.0;
            if (func == "distance")
            {
                if (DistanceRounding)
                {
                    foreach (DistanceRoundingItem item in DistanceItems)
                    {
                        // Group names are compared case-insensitively here, while the display, key
                        // and delete methods use case-sensitive ==.
                        if (string.Compare(item.NameText, groupKey, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            // Stops at the first item in the group whose threshold exceeds dst, so
                            // a group's items must be in ascending Distance order. For example,
                            // with thresholds 0, 10 and 100 and dst 50, the result takes the value
                            // from 0, then from 10, then breaks at 100, giving the rounding of the
                            // 10 item. Items from other groups are skipped and never cause the
                            // break.
                            if (dst < item.Distance)
                            {
                                break;
                            }
                            result = item.GetRounding();
                        }
                    }
                }
            }
            else if (func == "bearing")
            {
                if (BearingRounding)
                {
                    foreach (BearingRoundingItem item in BearingItems)
                    {
                        if (string.Compare(item.NameText, groupKey, StringComparison.OrdinalIgnoreCase) ==0)
                        {
                            if (dst < item.Distance)
                            {
                                break;
                            }
                            result = item.GetRounding();
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Concatenates GetDisplayData of every item in the group, in list order. Returns null when
        /// the list is empty, and an empty string when items exist but none match.
        /// </summary>
        public string GetDistanceDisplayData(string groupKey)
        {
            string result = null;
            if (this.DistanceItems.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (DistanceRoundingItem item in this.DistanceItems)
                {
                    if (item.NameText == groupKey)
                    {
                        result = item.GetDisplayData();
                        if (!string.IsNullOrEmpty(result))
                        {
                            sb.Append(result);
                        }
                    }
                }
                return sb.ToString();
            }
            return result;
        }

        /// <summary>
        /// Returns the group's keys as strings in list order, or null rather than an empty array
        /// when nothing matches.
        /// </summary>
        public string[] GetDistanceKeyData(string groupKey)
        {
            ArrayList al = new ArrayList(256);
            string[] result = null;
            if (this.DistanceItems.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (DistanceRoundingItem item in this.DistanceItems)
                {
                    if (item.NameText == groupKey)
                    {
                        al.Add(item.Key.ToString());
                    }
                }
            }
            if(al.Count >0)
            {
                int ii = 0;
                result = new string[al.Count];
                foreach(string s in al)
                {
                    result[ii++] = s;
                }
            }

            return result;
        }

        /// <summary>
        /// Discards all distance items, then builds one per entry that CStools.GetNextName returns
        /// for the "Annotation.Distance." prefix, until it returns null.
        /// </summary>
        public void ResetDistanceNames()
        {
            if (this.DistanceItems != null)
            {
                this.DistanceItems.Clear();
            }
            bool notFirst = true;
            int firstItem = 1000;
            int ii = 0;
            string[] ar = CStools.GetNextName("Annotation.Distance.", ref firstItem, ref ii, ref notFirst);
            while (ar != null)
            {
                // Entries with fewer than two elements are skipped, but ii still advances, so the
                // index used as Key can have gaps.
                if (ar.Length > 1)
                {
                    DistanceRoundingItem dri = new DistanceRoundingItem();
                    // ii is also passed by ref to GetNextName, so the key is whatever index the
                    // loop has reached at this point.
                    dri.Key = ii;
                    dri.NameText = ar[0];
                    dri.SetDistance(ar[1]);
                    // Reads ar[2] only when the entry has at least three elements.
                    if (ar.Length > 2)
                        dri.Contents = ar[2];
                    this.DistanceItems.Add(dri);
                }
                ii++;
                ar = CStools.GetNextName("Annotation.Distance.", ref firstItem, ref ii, ref notFirst);
                // Caps the loop at about a thousand entries, so it ends even if GetNextName never
                // returns null.
                if (ii > 1000) break;
            }
        }

        /// <summary>
        /// Removes the whole group first, then appends one item per row in row order, at the end of
        /// the list. Column 2 is cast directly to double, so a DBNull or non-double value throws.
        /// ResetKeys then renumbers every item.
        /// </summary>
        public void ReplaceDistanceData(DataTable data, string key)
        {
            this.DeleteDistanceData(key);
            foreach (DataRow row in data.Rows)
            {
                // Reading ItemArray on a deleted row throws, so deleted rows must be filtered out
                // before the values are read.
                if (row.RowState != DataRowState.Deleted)
                {
                    DistanceRoundingItem dri = new DistanceRoundingItem(key, (double)row.ItemArray.GetValue(2), row.ItemArray.GetValue(3).ToString());
                    this.DistanceItems.Add(dri);
                }
            }
            this.ResetKeys();
        }

        /// <summary>
        /// Removes the first match and restarts the scan from index 0, repeating until a full pass
        /// finds none. Restarting avoids skipping the element that shifts into the removed slot.
        /// </summary>
        public void DeleteDistanceData(string groupKey)
        {
            bool not;
            do
            {
                not = false;
                for (int ii = 0; ii < this.DistanceItems.Count; ii++)
                {
                    if (((DistanceRoundingItem)this.DistanceItems[ii]).NameText == groupKey)
                    {
                        this.DistanceItems.RemoveAt(ii);
                        not = true;
                        break;
                    }

                }
            } while (not);
        }

        /// <summary>
        /// Bearing counterpart of GetDistanceDisplayData: returns null for an empty list, and an
        /// empty string when no item matches.
        /// </summary>
        public string GetBearingDisplayData(string groupKey)
        {
            string result = null;
            if (this.BearingItems.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (BearingRoundingItem item in this.BearingItems)
                {
                    if (item.NameText == groupKey)
                    {
                        result = item.GetDisplayData();
                        if (!string.IsNullOrEmpty(result))
                        {
                            sb.Append(result);
                        }
                    }
                }
                return sb.ToString();
            }
            return result;
        }
        /// <summary>
        /// Returns null when no bearing item belongs to the group.
        /// </summary>
        public string[] GetBearingKeyData(string groupKey)
        {
            ArrayList al = new ArrayList(256);
            string[] result = null;
            if (this.BearingItems.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (BearingRoundingItem item in this.BearingItems)
                {
                    if (item.NameText == groupKey)
                    {
                        al.Add(item.Key.ToString());
                    }
                }
            }
            if (al.Count > 0)
            {
                int ii = 0;
                result = new string[al.Count];
                foreach (string s in al)
                {
                    result[ii++] = s;
                }
            }

            return result;
        }

        /// <summary>
        /// Same rebuild as ResetDistanceNames, but for BearingItems, reading names under the
        /// "Annotation.BearingFrom." prefix.
        /// </summary>
        public void ResetBearingNames()
        {
            if (this.BearingItems != null)
            {
                this.BearingItems.Clear();
            }
            bool notFirst = true;
            int firstItem = 1000;
            int ii = 0;
            string[] ar = CStools.GetNextName("Annotation.BearingFrom.", ref firstItem, ref ii, ref notFirst);
            while (ar != null)
            {
                if (ar.Length > 1)
                {
                    BearingRoundingItem dri = new BearingRoundingItem();
                    dri.Key = ii;
                    dri.NameText = ar[0];
                    dri.SetDistance(ar[1]);
                    if (ar.Length > 2)
                        dri.Contents = ar[2];
                    this.BearingItems.Add(dri);
                }
                ii++;
                ar = CStools.GetNextName("Annotation.BearingFrom.", ref firstItem, ref ii, ref notFirst);
                if (ii > 1000) break;
            }
        }

        /// <summary>
        /// Same replace as ReplaceDistanceData: column 2 must hold a boxed double, and keys are
        /// renumbered afterwards.
        /// </summary>
        public void ReplaceBearingData(DataTable data, string key)
        {
            this.DeleteBearingData(key);
            foreach (DataRow row in data.Rows)
            {
                if (row.RowState != DataRowState.Deleted)
                {
                    BearingRoundingItem dri = new BearingRoundingItem(key, (double)row.ItemArray.GetValue(2), row.ItemArray.GetValue(3).ToString());
                    this.BearingItems.Add(dri);
                }
            }
            this.ResetKeys();
        }

        /// <summary>
        /// Case-sensitive match, restarting the scan after each removal.
        /// </summary>
        public void DeleteBearingData(string groupKey)
        {
            bool not;
            do
            {
                not = false;
                for (int ii = 0; ii < this.BearingItems.Count; ii++)
                {
                    if (((BearingRoundingItem)this.BearingItems[ii]).NameText == groupKey)
                    {
                        this.BearingItems.RemoveAt(ii);
                        not = true;
                        break;
                    }

                }
            } while (not);
        }

        /// <summary>
        /// Scales every existing key by 1000, then renumbers the known groups. Items whose NameText
        /// is none of the listed constants keep the scaled key. Distance groups share one sequence
        /// in the order feet, metre, millimetre, inch. Bearing groups restart at startKey. For
        /// example, 2 feet and 1 metre items become 10, 20, 30, and 1 DMS plus 2 gons items become
        /// 10, 20, 30. The return value is the next unused bearing key, 40 in that example.
        /// </summary>
        public int ResetKeys()
        {
            int key = AnnotationSetting.startKey;
            foreach (DistanceRoundingItem rounding in DistanceItems)
            {
                // An int multiply, so a key above about 2.1 million overflows silently.
                rounding.Key *= 1000;
            }
            key = AnnotationSetting.startKey;
            foreach (BearingRoundingItem rounding in BearingItems)
            {
                rounding.Key *= 1000;
            }

            key = AnnotationSetting.startKey;
            key = this.ResetDistanceKeys(key, CSconstants.DISTANCE_KEY_FEET);
            key = this.ResetDistanceKeys(key, CSconstants.DISTANCE_KEY_METRE);
            key = this.ResetDistanceKeys(key, CSconstants.DISTANCE_KEY_MILLIMETRE);
            key = this.ResetDistanceKeys(key, CSconstants.DISTANCE_KEY_INCH);

            key = AnnotationSetting.startKey;
            key = this.ResetBearingKeys(key, CSconstants.BEARING_KEY_DMS);
            key = this.ResetBearingKeys(key, CSconstants.BEARING_KEY_GONS);
            key = this.ResetBearingKeys(key, CSconstants.BEARING_KEY_QUAD);

            return key;
        }

        /// <summary>
        /// Gives the group's items consecutive keys from start in list order. Returns the next free
        /// key, or start unchanged when no item matches, so chained calls continue one sequence.
        /// </summary>
        public int ResetDistanceKeys(int start, string groupKey)
        {
            int key = start;
            foreach (DistanceRoundingItem rounding in DistanceItems)
            {
                if (rounding.NameText == groupKey)
                {
                    rounding.Key = key;
                    key += incrementKey;
                }
            }
            return key;
        }
        /// <summary>
        /// Bearing version of ResetDistanceKeys, with the same chaining through the returned key.
        /// </summary>
        public int ResetBearingKeys(int start, string groupKey)
        {
            int key = start;
            foreach (BearingRoundingItem rounding in BearingItems)
            {
                if (rounding.NameText == groupKey)
                {
                    rounding.Key = key;
                    key += incrementKey;
                }
            }
            return key;
        }

        /// <summary>
        /// XmlSerializer builds the object through its parameterless constructor, so attributes
        /// absent from the XML keep the initializer defaults. Any exception, including a null
        /// source rejected by StringReader or malformed XML, yields a fresh default instance. A
        /// caller therefore cannot tell a failed parse from stored defaults.
        /// </summary>
        public static AnnotationSetting GetTextXML(string source)
        {
            try
            {
                XmlSerializer format = new XmlSerializer(typeof(AnnotationSetting));
                StringReader sr = new StringReader(source);
                AnnotationSetting vts = (AnnotationSetting)format.Deserialize(sr);
                sr.Close();
                return vts;
            }
            catch
            {
                return new AnnotationSetting();
            }
        }
        #endregion
    }
}
