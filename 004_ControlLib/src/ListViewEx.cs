using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ControlLib
{
    /// <summary>
    /// List view whose rows can be dragged to a new place inside it. The owner passes its mouse
    /// events to On_MouseDown, On_MouseMove and On_MouseUp; while a row is dragged a line marks
    /// the gap it would drop into, and after the mouse-up InsertBefore tells the index the row
    /// goes before (-1 when the row was not moved).
    /// </summary>
    public class ListViewEx : ListView
    {
        #region Fields

        /// <summary>
        /// Message id of WM_PAINT; the drop line is drawn after the list has painted itself.
        /// </summary>
        private const int WM_PAINT = 0x000F;
        private ListViewItem _itemDnD = null;
        private int _insertBefore = -1;
        private int _lineBefore = -1;
        private int _lineAfter = -1;

        #endregion Fields

        #region Constructors

        public ListViewEx()
        {
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Index the dragged row is to be put before; Items.Count means after the last row, -1
        /// means no move.
        /// </summary>
        [DefaultValue(-1)]
        public int InsertBefore
        {
            get { return _insertBefore; }
            set { _insertBefore = value; }
        }

        /// <summary>
        /// Row above the drop line, -1 when the line is above the first row or not shown.
        /// </summary>
        [DefaultValue(-1)]
        public int LineBefore
        {
            get { return _lineBefore; }
            set { _lineBefore = value; }
        }

        /// <summary>
        /// Row below the drop line, -1 when the line is below the last row or not shown.
        /// </summary>
        [DefaultValue(-1)]
        public int LineAfter
        {
            get { return _lineAfter; }
            set { _lineAfter = value; }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Index of the row under the mouse, -1 when it is over no row.
        /// </summary>
        public int GetMouseOverItem(object sender, MouseEventArgs e)
        {
            if (this.Items.Count == 0)
                return -1;
            ListViewItem item = this.GetItemAt(e.X, e.Y);
            return item == null ? -1 : item.Index;
        }

        /// <summary>
        /// Takes the row under the mouse as the row to drag.
        /// </summary>
        public void On_MouseDown(object sender, MouseEventArgs e)
        {
            Reset();
            _itemDnD = this.GetItemAt(e.X, e.Y);
        }

        /// <summary>
        /// While a row is dragged, works out the gap under the mouse and shows the drop line there.
        /// </summary>
        public void On_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.None)
                return;

            // A drop outside the list never sends the mouse-up here, so a move with no dragged row
            // clears what is left of the last drag.
            if (_itemDnD == null)
            {
                Reset();
                return;
            }

            int over = GetMouseOverItem(sender, e);
            if (over == -1)
            {
                // Below the last row the row goes to the end; above the first row to the start.
                Rectangle first = this.Items[0].Bounds;
                if (e.Y < first.Top)
                    SetGap(0);
                else
                    SetGap(this.Items.Count);
            }
            else
            {
                Rectangle bounds = this.Items[over].Bounds;
                if (e.Y < bounds.Top + bounds.Height / 2)
                    SetGap(over);
                else
                    SetGap(over + 1);
            }
            this.Invalidate();
        }

        /// <summary>
        /// Ends the drag. InsertBefore keeps the drop place only when the row really moves;
        /// dropping it into the gap on either side of itself gives -1.
        /// </summary>
        public void On_MouseUp(object sender, MouseEventArgs e)
        {
            int current = GetCurrentIndex();
            if (current == -1 || _insertBefore == current || _insertBefore == current + 1)
                _insertBefore = -1;
            _itemDnD = null;
            _lineBefore = -1;
            _lineAfter = -1;
            this.Invalidate();
        }

        /// <summary>
        /// Index of the row being dragged, -1 when there is none.
        /// </summary>
        public int GetCurrentIndex()
        {
            return _itemDnD == null ? -1 : _itemDnD.Index;
        }

        /// <summary>
        /// Forgets the dragged row, the drop place and the drop line.
        /// </summary>
        public void Reset()
        {
            _itemDnD = null;
            _insertBefore = -1;
            _lineBefore = -1;
            _lineAfter = -1;
            this.Invalidate();
        }

        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);

            if (m.Msg == WM_PAINT)
            {
                DrawDropLine();
            }
        }

        private void SetGap(int insertBefore)
        {
            _insertBefore = insertBefore;
            _lineBefore = insertBefore - 1;
            _lineAfter = insertBefore < this.Items.Count ? insertBefore : -1;
        }

        private void DrawDropLine()
        {
            if (_itemDnD == null || (_lineBefore < 0 && _lineAfter < 0))
                return;

            int y;
            if (_lineAfter >= 0 && _lineAfter < this.Items.Count)
                y = this.Items[_lineAfter].Bounds.Top;
            else if (_lineBefore >= 0 && _lineBefore < this.Items.Count)
                y = this.Items[_lineBefore].Bounds.Bottom;
            else
                return;

            using (Graphics g = this.CreateGraphics())
            using (Pen pen = new Pen(Color.Red, 2))
            {
                g.DrawLine(pen, 0, y, this.ClientSize.Width, y);
            }
        }

        #endregion Methods
    }
}
