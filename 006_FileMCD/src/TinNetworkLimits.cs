namespace File_MCD
{
    /// <summary>
    /// This class holds x,y and height minimum and maximum values of the surface TIN network. It also includes
    /// the maximum distance between two points in the TIN-network.
    /// </summary>
    public class TinNetworkLimits {
        public double xmin, xmax;
		public double ymin, ymax;
        public double dmax;
        public double min_height;
        public double max_height;
		
        public TinNetworkLimits() {
            xmin = 1e37;
            ymin = 1e37;
            xmax = -1e37;
            ymax = -1e37;
            dmax = 0;
            min_height = 9999999;
            max_height = -9999999;
        }
    }
}
