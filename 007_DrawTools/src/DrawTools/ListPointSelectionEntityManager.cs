/*
 * Loads the inherited list with ListPointSelection entries chosen by func. Some funcs get fixed
 * visible, all and current-selection entries. The string, surface and section funcs then add one
 * entry per valid internal layer. Unless func is one of the Only.Strings kinds, one entry follows
 * per system layer whose internal name passes the range-name test. Range entries get a numbered
 * name that is bumped until it clashes with no entry already listed, and Key is reset to -1 and
 * never set again here.
 */
using System.Runtime.InteropServices;
using ControlBase;
using File_MCD;

namespace DrawTools
{
    /// <summary>
    /// Summary description for ListPointSelectionEntityManager.
    /// This manages the list of point selections for use in list boxes
    /// </summary>
    [ComVisible(false)]
    public class ListPointSelectionEntityManager : ListEntityManager
    {
        #region Variables

        private DrawAreaControl _Dac;

        #endregion
        #region Constructor, Destructor

        public ListPointSelectionEntityManager(DrawAreaControl dac)
            : base()
        {
            _Dac = dac;
            EntityType = typeof(ListPointSelection);
        }

        #endregion
        #region Load and update methods

        public void LoadList(string func)
        {
            TheList.Clear();
            Key = -1;

            if (string.IsNullOrEmpty(func))
                func = "None";

            // "Extras.Section" gets only the current-selection entry, while the Standard and
            // Strings extras get all three fixed entries.
            if (func == "Extras.Section")
            {
                base.Add(new ListPointSelection(MC_Constants.LayerCurrentSelectionKey, _Dac));
            }

            if (func == "Extras.Standard" || func == "Extras.Strings")
            {
                base.Add(new ListPointSelection(MC_Constants.LayerVisibleKey, _Dac));
                base.Add(new ListPointSelection(MC_Constants.LayerAllKey, _Dac));
                base.Add(new ListPointSelection(MC_Constants.LayerCurrentSelectionKey, _Dac));
            }

            if (func == "Extras.Strings" || func == "Only.Strings" || func == "Only.Strings.Unique" || func == "Extras.Surface" || func == "Extras.Section")
            {
                for (int i = 0; i < _Dac.TheLayers.Count; i++)
                {
                    Layer lay = _Dac.TheLayers[i];
                    if (lay.Deleted == false && lay.LayerInternal && lay.IsValidInternalLayer())
                    {
                        ListPointSelection le = new ListPointSelection(lay, _Dac, 1, true, func == "Only.Strings.Unique");
                        // The unique mode keeps every layer entry and passes true as the last
                        // constructor argument; other modes drop an entry whose short name is
                        // already in the list.
                        if (func == "Only.Strings.Unique")
                        {
                            base.Add(le);
                        }
                        else
                        {
                            if (FindName(le.ShortName) < 0)
                                base.Add(le);
                        }
                    }
                }
            }

            //don't do it for Only.Strings.Unique
            if (func != "Only.Strings" && func != "Only.Strings.Unique")
            {
                for (int i = 0; i < _Dac.TheSystemLayers.Count; i++)
                {
                    Layer lay = _Dac.TheSystemLayers[i];
                    if (lay.Deleted == false && MC_Convert.IsLayerRangeName(lay.LayerNameInternal, true))
                    {
                        // Index starts at 1, and each pass adds one for every listed entry with
                        // the current name, repeating with the new name until a pass changes
                        // nothing or index passes 100; e.g. if the names for 1 and 2 are both
                        // taken, the passes give 2, then 3, then stop.
                        int index = 1;
                        int oldIndex;
                        do
                        {
                            oldIndex = index;
                            string name = Utility.GetPointSelectionName(MC_Convert.ShortLayerRangeName(lay.LayerName), index);
                            for (int j = 0; j < TheList.Count; j++)
                            {
                                if (TheList[j].ShortName == name)
                                    index++;
                            }
                        }
                        while (oldIndex != index && index <= 100);
                        base.Add(new ListPointSelection(lay, _Dac, index, true, false));
                    }
                }
            }
        }

        /// <summary>
        /// Hides the base ReadRecord with a typed result, so callers holding a ListEntityManager
        /// reference still get the base version; an entry of another type makes the cast throw.
        /// </summary>
        public ListPointSelection ReadRecord(long key)
        {
            ListEntityBase le = ReadRecordByKey(key);

            if (le != null)
                return (ListPointSelection)le;
            else
                return null;
        }

        #endregion
    }
}
