/*
 * Enumerates cut-station tools as a full standard list, a shorter select-menu list, and tool
 * types. The same name has different values in the two tool lists, for example Router1 is 4 in one
 * and 2 in the other, so convert between them by name.
 */
namespace CommonSettings.Symbols
{
    public enum CutStationStandardTools
    {
        RefPoint = 0,
        Saw1N = 1,
        Saw1E = 2,
        Saw1S = 3,
        Router1 = 4,
        Drill = 5,
        Saw2N = 6,
        Saw2E = 7,
        Saw2S = 8,
        Router2 = 9,
        JigSaw = 10,
        Pointer2 = 11,
    }

    public enum CutStationStandardToolsSelectMenu
    {
        RefPoint = 0,
        Saw1N = 1,
        Router1 = 2,
        Drill = 3,
        Saw2N = 4,
        Router2 = 5,
        JigSaw = 6,
        Pointer2 = 7,
    }

    public enum CutStationToolType
    {
        Point = 0,
        Drill = 1,
        Saw = 2,
    }
}
