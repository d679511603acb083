/*
 * List entry for pen widths: the key selects a width in millimetres, and the display name shows it
 * in millimetres or in inches.
 */
using ControlBase;


namespace DrawTools
{

    public class ListLineWidth : ListEntityBase
    {
        double _LineWidth;
        /// <summary>
        /// _Metric defaults to false, so only the metric constructor can produce a millimetre
        /// label.
        /// </summary>
        bool _Metric;
        /// <summary>
        /// Initial runs with _Metric false, so LongName keeps the inch label while ShortName is
        /// then replaced by strShortName.
        /// </summary>
        public ListLineWidth(long key, string strShortName)
        {
            Key = key;
            Initial();
            base.ShortName = strShortName;
        }

        public ListLineWidth(long key, bool metric)
        {
            Key = key;
            _Metric = metric;
            Initial();
        }

        /// <summary>
        /// Metric labels read like 0.35 mm; otherwise the width is divided by 25.4 and shown with
        /// three decimals, so 0.5 mm becomes 0.020".
        /// </summary>
        void Initial()
        {
            GetWidth();
            if (_Metric)
                base.ShortName = string.Format("{0} mm", _LineWidth);
            else
                base.ShortName = string.Format("{0,3:f3}\"", _LineWidth / 25.4);

            base.LongName = base.ShortName;
        }

        public double LineWidth { get { return _LineWidth; } }
        /// <summary>
        /// Width in thousandths of a millimetre, truncated; for example, key 1 gives 250.
        /// </summary>
        public int LineWidthInt { get { return (int)(_LineWidth * 1000); } }
        public double GetWidth()
        {
            // Keys 0 to 4 map to 0.1, 0.25, 0.35, 0.5 and 0.7 mm; any other key falls back to
            // 0.25.
            switch (Key)
            {
                case 0: _LineWidth = 0.1; break;
                case 1: _LineWidth = 0.25; break;
                case 2: _LineWidth = 0.35; break;
                case 3: _LineWidth = 0.5; break;
                case 4: _LineWidth = 0.7; break;
                default: _LineWidth = 0.25; break;
            }

            return _LineWidth;
        }
    }
}
