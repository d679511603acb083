/*
 * A context menu strip that turns on optimized double buffering, carries an integer ControlID
 * (default -1) and exposes its visibility through the IMenu interface. Its mouse handlers are
 * public so a host can wire them to its own events. On_MouseMove ignores moves with no button
 * held, then either calls Reset or repaints via Invalidate, depending on whether a drag item is
 * held.
 */
using System.Windows.Forms;


namespace ControlLib
{
    public class ContextMenuStripEx : ContextMenuStrip,
        Base.Interfaces.IMenu

    {
    #region Fields

    private const int WM_PAINT = 0x000F;
    private ListViewItem _itemDnD = null;
    private int _ControlID = -1;

    #endregion Fields

    #region Constructors

    public ContextMenuStripEx()
    {
            // Drawing each frame off screen first reduces flicker when On_MouseMove forces
            // repaints through Invalidate.
            this.SetStyle(
                 ControlStyles.OptimizedDoubleBuffer, true);
    }

    #endregion Constructors

    #region Properties

    public int ControlID
    {
        get { return _ControlID; }
        set { _ControlID = value; }
    }

    #endregion Properties

    #region Methods

    public int GetMouseOverItem(object sender, MouseEventArgs e)
    {
        int s_itemOver = 0;
        // An empty menu yields -1, which stays distinct from the 0 returned in every other case.
        if (this.Items.Count == 0)
            return -1;

        try
        {
        }
        finally
        {
        }
        return s_itemOver;
    }

    public void On_MouseUp(object sender, MouseEventArgs e)
    {
    }

    /// <summary>
    /// Only mouse moves with a button held go further.
    /// </summary>
    public void On_MouseMove(object sender, MouseEventArgs e)
    {
        ///
        /// verify a mouse button is pressed
        ///
        if (e.Button == MouseButtons.None)
            return;

        ///
        /// fail-safe, need this here in the case that a drop
        /// occurs outside an LVDragEnabled instance and we
        /// never get the MouseUp event
        ///
        if (_itemDnD == null)
        {
            Reset();
        }
        else
        {
            try
            {
            }
            catch
            {
                Reset();
            }
            this.Invalidate();
        }
    }

    public void On_MouseDown(object sender, MouseEventArgs e)
    {
    }

    public int GetCurrentIndex()
    {
        return -1;
    }

    public void Reset()
    {
    }

    protected override void WndProc(ref Message m)
    {
        // The base handler runs first, so default processing of every message, WM_PAINT included,
        // is done before the switch sees it.
        base.WndProc(ref m);

        switch (m.Msg)
        {
            case WM_PAINT:
                {
                    break;
                }
            default:
                break;
        }
    }
    #endregion Methods

    /// <summary>
    /// This is an explicit interface implementation, so IMenu callers read the inherited Visible
    /// property through this member.
    /// </summary>
    bool Base.Interfaces.IMenu.Visible
    {
        get { return this.Visible; }
    }
}
}
