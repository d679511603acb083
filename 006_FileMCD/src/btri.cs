namespace File_MCD
{
    /// <summary>
    /// Summary description for btri.
    /// </summary>
    public class btri
    {
        public uint tri;
        public uint pta;
        public uint ptb;

        public btri()
        {

        }
    }
}
