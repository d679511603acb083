/*
 * Enums that name machine axes, lathe axes and cut-station tools: axis values start at 1, tool
 * values at 0.
 */
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing;

// enum Axis x3
// enum LatheAxis x3
// enum CutStationStandardTools x12

namespace CommonSettings.Symbols
{
    #region standard and complex symbol enums

    // axis definition
    public enum Axis
    {
        /// <summary>
        /// No member is 0, so default(Axis) and an unset field hold an unnamed value.
        /// </summary>
        X_Axis  = 1,
        Y_Axis  = 2,
        Z_Axis  = 3
    }

    // axis definition
    public enum LatheAxis
    {
        X_Z_Length  = 1,
        Y_Diameter  = 2,
        Z_Z2_Extra  = 3
    }

    public enum CutStationStandardTools
    {
        RefPoint,
        Saw1N,
        Saw1E,
        Saw1S,
        Router1,
        Drill,
        Saw2N,
        Saw2E,
        Saw2S,
        Router2,
        JigSaw,
        Pointer2
    }

    /// <summary>
    /// Holds eight of the twelve tool names, numbered differently: Router1 is 4 in
    /// CutStationStandardTools but 2 here, so convert by name, not by casting.
    /// </summary>
    public enum CutStationStandardToolsSelectMenu
    {
        RefPoint,
        Saw1N,
        Router1,
        Drill,
        Saw2N,
        Router2,
        JigSaw,
        Pointer2
    }

    public enum CutStationToolType
    {
        Point,
        Drill,
        Saw
    }

    #endregion
}
