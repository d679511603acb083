namespace DrawTools
{
    /// <summary>
    /// What a tool's input form does, sent to it as "CurrentFunction.N": ToolText sends 0 to add
    /// text and 1 to modify it.
    /// </summary>
    public enum ToolFunctions
    {
        Add = 0,
        Modify = 1
    }
}
