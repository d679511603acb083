using CommonSettings;
using static CommonSettings.CSconstants;

namespace DrawTools
{
    /// <summary>
    /// This is for controlling the operational menu display at Lathe Setup Stage
    /// </summary>
    public class ConsoleMenuEventCutStationSetup : ConsoleMenuEvent
    {
        public ConsoleMenuEventCutStationSetup(string controlId, int step) : base(controlId, step)
        {
        }

        // ControlMenuKeys is used to define the map keys to data, because the same controls in different menus do different things
        public ConsoleMenuEventCutStationSetup(string controlId, int step, int parentId) : base(controlId, step, parentId)
        {
        }

        /// <summary>
        /// Controls whether cutter controls on the keypad are hidden or not.
        /// </summary>
        /// <param name="imageKey">Usually the controlMenu string</param>
        /// <returns></returns>
        public override bool IsControlHidden(string imageKey)
        {
            // Position 1 and inside or outside buttons show only at step 1 or below.
            if (imageKey == "Menu.400.436" || imageKey == "Menu.400.437" || imageKey == "Menu.220.284")
            {
                return Step > 1;// Position 1, inside, outside. Distinct button needed for Position 2.  not 250
            }
            // Measure direction keys show only at step 2.
            if (imageKey == "Menu.251.473" || imageKey == "Menu.251.474")//keypad measure direction
            {
                return !(Step == 2);//Cutter Back Measure Backwards Metric / Inch
            }
            if (imageKey == "Menu.250.270")//Cutter Back Measure Backwards Metric / Inch
            {
                return !(Step == 1);
            }
            // The underlay backoff keys across parents 252 to 257 show only at step 2.
            if (imageKey == "Menu.252.280" || imageKey == "Menu.253.280" || imageKey == "Menu.255.280" || imageKey == "Menu.256.280" || imageKey == "Menu.257.280")//Underlay Backoff
            {
                return !(Step == 2 );
            }
            return base.IsControlHidden(imageKey);
        }

        /// <summary>
        /// Used for extra sub menu settings for Cut step 2, basically Move cutter far enough away to give space for fitting vessels
        /// for Cut the the back can be at a different setting to the front, we need add another control key
        /// </summary>
        /// <param name="controlId"></param>
        /// <param name="step"></param>
        public override void SetHiddenControls(string controlId, int step)
        {
            // Everything optional is hidden first so each call starts from the same state,
            // whichever step came before.
            HideAllExtras();
            if (ParentId == 250)
            {
                ShowItem(282);//Pretend they have pressed Back Distance - as this is a setting for the back of the cutter
                ShowItem(285);//Back distance (again)
            }
            else if (ParentId == 251 || ParentId == 254)
            {
                if (ParentId == 251)
                {
                    // Parent 251 and parent 254 each hide the control belonging to the other end
                    // of the cutter.
                    HiddenControls.Add(268, true);//251 is back of cutter
                }
                else if (ParentId == 254)
                {
                    HiddenControls.Add(267, true);//254 is front of cutter
                }
                // Shows one item per step, for example step 2 shows item 271. Steps above 8 map
                // past the hidden range 271 to 277 and are not reset by HideAllExtras.
                ShowItem(269 + step);
                // Step 7 and above use the back distance pair, step 1 uses 288 and 282, and the
                // middle steps use 288 and 283.
                if (step >= 7)
                {
                    ShowItem(285);//Back
                    ShowItem(283);
                }
                else if (step == 1)
                {
                    ShowItem(288);
                    ShowItem(282);
                }
                else
                {
                    ShowItem(288);
                    ShowItem(283);
                }
            }
            else
            {
                if (step >= 2)
                {
                    HideItem(262);
                    HideItem(263);
                    ShowItem(285);//Back
                    ShowItem(283);
                }
                else if (step == 1)
                {
                    ShowItem(288);
                    ShowItem(282);
                }
            }
        }

        public override void HideAllExtras()
        {
            // This list must cover every item the setup can show so that SetHiddenControls starts
            // from a blank state.
            HideItems(new int[] { 271, 272, 273, 274, 275, 276, 277 });
            HideItems(new int[] { 266, 282, 283, 285, 288 });
        }
    }
}
