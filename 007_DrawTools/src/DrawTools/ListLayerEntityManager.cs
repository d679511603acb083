/*
 * Fills the inherited list with ListLayer entries for one purpose named by func. A func of
 * "Extras.Range" puts two fixed range entries first. The rest come either from a supplied list of
 * ListCodeEntity objects or from the draw area's own layers, skipping deleted and internal ones.
 * With "ShowLinestyles", each entry whose linestyle has a prepared image gets that image attached.
 * GetNewLayerKey then works on whatever list was loaded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ResourcesBase;
using CommonSettings;
using ControlBase;
using File_MCD;
using Base;
using Base.Drawing;
using Base.Images;

namespace DrawTools
{
    /// <summary>
    /// Summary description for ListLayerEntityManager.
    /// This manages the list of layers for use in list boxes
    /// </summary>
    [ComVisible(false)]
    public class ListLayerEntityManager : ListEntityManager
    {
        #region Variables

        /// <summary>
        /// Draw area supplying the layers, linestyle names and symbol images.
        /// </summary>
        private DrawAreaControl _Dac;

        #endregion
        #region Constructor, Destructor

        public ListLayerEntityManager(DrawAreaControl dac)
            : base()
        {
            _Dac = dac;
            EntityType = typeof(ListLayer);
        }

        #endregion
        #region Load and update methods

        public virtual void LoadList(string func)
        {
            LoadList(func, null);
        }

        public void LoadList(string func, ArrayList entities)
        {
            TheList.Clear();
            Key = -1;
            Dictionary<string, BitmapObject> dicSelected = null;
            Dictionary<string, BitmapObject> dicUnselected = null;
            MC_Constants.SymbolType symbolType = MC_Constants.SymbolType.Linestyle;

            // A null or empty func is treated as "None", which matches none of the cases below and
            // so loads every plain layer.
            if (string.IsNullOrEmpty(func))
                func = "None";

            if (func == "ShowLinestyles")
            {
                // Pen 101 is set to navy and used to draw the linestyle images at 28 by 14, once
                // as selected and once as unselected; both sets are fetched before the using block
                // disposes the pen manager.
                using (PenManager pm = Platform.GetPenManager())
                {
                    pm.Set(101, Color.Navy);
                    dicSelected = _Dac.SymMng.GetImages(new Size(28, 14), symbolType, _Dac.SymMng.GetExtension(symbolType), pm, 101, true);
                    dicUnselected = _Dac.SymMng.GetImages(new Size(28, 14), symbolType, _Dac.SymMng.GetExtension(symbolType), pm, 101, false);
                }
            }

            ListLayer le;

            if (func == "Extras.Range")
            {
                // These two entries go in before any layer, so they head the list.
                le = new ListLayer(MC_Constants.LayerVisibleKey, PDN_Resources.GetString("Names.Layer.Range.Visible.Text"));
                base.Add(le);

                le = new ListLayer(MC_Constants.LayerAllKey, PDN_Resources.GetString("Names.Layer.Range.All.Text"));
                base.Add(le);
            }


            // A supplied list replaces the draw area's layers; every item has to be a
            // ListCodeEntity or the foreach cast throws, and this path never sets Key, so it stays
            // -1.
            if (entities != null)
            {
                foreach (ListCodeEntity ent in entities)
                {
                    le = new ListLayer(ent.Key, ent.ShortName);
                    le.LinetypeName = ent.LinestyleName;
                    le.ValidLinetype = ent.ValidLinestyleName;
                    le.Colour = ent.colourKey;
                    le.Breakline = ent.breakline;
                    le.LayerColor = LayerColour(le.Colour);
                    le.OffsetForImage = true;
                    le.DefaultEntry = ent.DefaultEntry;

                    if (func == "ShowLinestyles" && !string.IsNullOrEmpty(le.LinetypeName))
                    {
                        // The selected image is preferred; the unselected one is used only when
                        // the selected set lacks that linestyle name.
                        if (dicSelected != null && dicSelected.ContainsKey(le.LinetypeName))
                        {
                            le.SetImage(dicSelected[le.LinetypeName]);
                        }
                        else if (dicUnselected != null && dicUnselected.ContainsKey(le.LinetypeName))
                        {
                            le.SetImage(dicUnselected[le.LinetypeName]);
                        }
                    }

                    base.Add(le);
                }
            }
            else
            {
                for (int i = 0; i < _Dac.TheLayers.Count; i++)
                {
                    string line = "";
                    Layer lay = _Dac.TheLayers[i];
                    if (lay.Deleted == false && lay.LayerInternal == false)
                    {
                        line = _Dac.MCDMng.GetLinestyleName(lay.MCLinetype - 1);
                        if (func == "Annotation.Layers")
                        {
                            // Annotation.Layers keeps only annotation layers and leaves Key at -1.
                            if (lay.LayerAnnotation)
                                base.Add(lay.GetListLayerData(line, false));
                        }
                        else
                        {
                            le = lay.GetListLayerData(line, func == "ShowLinestyles");
                            // For DXF the long name becomes CStools.GetValidName of the short
                            // name, while the short name is kept.
                            if (func == "DXF")
                                le.LongName = CStools.GetValidName(le.ShortName);

                            if (func == "ShowLinestyles" && !string.IsNullOrEmpty(le.LinetypeName))
                            {
                                if (dicSelected != null && dicSelected.ContainsKey(le.LinetypeName))
                                {
                                    le.SetImage(dicSelected[le.LinetypeName]);
                                }
                                else if (dicUnselected != null && dicUnselected.ContainsKey(le.LinetypeName))
                                {
                                    le.SetImage(dicUnselected[le.LinetypeName]);
                                }
                            }
                            base.Add(le);
                            // The first active layer added becomes the selected key; later active
                            // layers don't change it.
                            if (Key == -1 && lay.Active)
                                Key = lay.ID;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns the key of an existing entry with that short name, else one more than the
        /// largest key: keys 3, 7 and 5 give 8, and an empty list gives 0.
        /// </summary>
        public long GetNewLayerKey(string newLayerName)
        {
            ListEntityBase le;
            long maxKey = -1;
            for (int i = 0; i < _List.Count; i++)
            {
                le = _List[i];
                if (le.ShortName == newLayerName)
                    return le.Key;
                if (maxKey < le.Key)
                    maxKey = le.Key;
            }
            return maxKey + 1;
        }

        #endregion
    }
}
