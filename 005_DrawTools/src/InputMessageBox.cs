namespace DrawTools
{
    /// <summary>
    /// Values a tool keeps in InputDataKey while it handles a click. CommandNone (-1) means no
    /// field is to be set and asks no Yes/No question, as -1 does for DisplayMessage.
    /// MsgStoreAllowed means the click filled the fields, so the input can be stored at once.
    /// </summary>
    public static class InputMessageBox
    {
        public const int CommandNone = -1;
        public const int MsgStoreAllowed = 1;
    }
}
