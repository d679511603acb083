/*
 * Turns a small integer key into a fixed line width (0.1, 0.25, 0.35, 0.5 or 0.7) and a display
 * label. Both constructors set Key before Initial runs. Initial calls GetWidth to fill _LineWidth,
 * then formats ShortName in millimetres or inches and copies it to LongName.
 */
using ControlBase;

namespace DrawTools
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ListLineWidth : ListEntityBase
    {
        public ListLineWidth(long key, string strShortName)
        {
            this.Key = key;
            // Initial runs while _Metric is still false, so LongName gets the inch label; only
            // ShortName is then replaced by the given name.
            this.Initial();
            this.ShortName = strShortName;
        }
        public ListLineWidth(long key, bool metric)
        {
            this.Key = key;
            // Must be set before Initial, which reads it to pick the label format.
            this._Metric = metric;
            this.Initial();
        }
        private void Initial()
        {
            GetWidth();
            if (_Metric)
            {
                this.ShortName = string.Format("{0} mm", this._LineWidth);
            }
            else
            {
                // Inches: key 3 gives 0.5 / 25.4 = 0.019685..., shown as 0.020 followed by a
                // double quote.
                this.ShortName = string.Format("{0,3:f3}\"", this._LineWidth / 25.4);
            }
            this.LongName = this.ShortName;
        }
        private double _LineWidth;
        private bool _Metric;
        
        public double LineWidth
        {
            get
            {
                return this._LineWidth;
            }
        }
        public int LineWidthInt
        {
            get
            {
                // Truncates toward zero, e.g. 0.25 gives 250.
                return (int)(this._LineWidth * 1000.0);
            }
        }
        public double GetWidth()
        {
            switch (this.Key)
            {
                case 0:
                    {
                        this._LineWidth = 0.1;
                        break;
                    }
                case 1:
                    {
                        this._LineWidth = 0.25;
                        break;
                    }
                case 2:
                    {
                        this._LineWidth = 0.35;
                        break;
                    }
                case 3:
                    {
                        this._LineWidth = 0.5;
                        break;
                    }
                case 4:
                    {
                        this._LineWidth = 0.7;
                        break;
                    }

                // Keys outside 0 to 4 fall back to 0.25, the same as key 1.
                default:
                    {
                        this._LineWidth = 0.25;
                        break;
                    }
            }
            return this._LineWidth;
        }
}
}
