namespace DrawTools
{
    /// <summary>
    /// Readout ids that show the selected entity in edit mode (DGSManagerBase hands 302, 304 and
    /// 306, the first, second and third coordinate readouts, to DgsEditManagerBase).
    /// </summary>
    public enum DgsDisplayFields
    {
        Point = 302,
        Code = 304,
        Layer = 306
    }
}
