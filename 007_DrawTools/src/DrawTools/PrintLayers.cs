/*
 * Prints a text table of a LayerManager's layer names through the inherited fprintf calls, each
 * text call paired with an argument-less fprintf(). A column ruler framed by separator rows comes
 * first, then user layer names, a gap, system layer names, and the same ruler as a footer.
 */
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace DrawTools
{
	[ComVisible(false)]
    public class PrintLayers : PrintBase
    {
		// 公共构造函数.
        public PrintLayers()
        {
        }

		///
		/// 打印已定制的图层表
		///
		public void PrintLayersNow(LayerManager layerMng) {
			fprintf(" ==============================================");
			fprintf();

			// Read down through both ruler rows, the digits mark columns: column 5 shows 5 over a
			// dot, and column 10 shows 1 over 0, meaning 10, up to 40.
			fprintf(" ....5....1....5....2....5....3....5....4");
			fprintf();
			fprintf(" .........0.........0.........0.........0");
			fprintf();

			fprintf(" ==============================================");
			fprintf();

			//打印用户图层-------------------------------------------------------------------------------------
			Layer layer;
			int i;
			for(i = 0 ; i < layerMng.TheLayers.Count ; i++)	{
				layer = layerMng.TheLayers[i];
				// Layers not marked as valid user layers, or marked internal, are left out of the
				// listing.
				if(layer.IsValidUserLayer && !layer.LayerInternal)	{	// 要求内部图层不与显示
					fprintf(string.Format(" {0}", layer.LayerName));
					fprintf();
				}
			}
			// The two back-to-back empty calls here separate the user layers from the system
			// layers.
			fprintf();

			fprintf();
			//打印系统图层------------------
			for(i = 0 ; i < layerMng.TheSystemLayers.Count ; i++) {
				layer = layerMng.TheSystemLayers[i];
				// System layers are listed only when SystemFlag is set and the layer is not
				// deleted.
				if(layer.SystemFlag && !layer.Deleted)	{
					fprintf(string.Format(" {0}", layer.LayerName));
					fprintf();
				}
			}

			fprintf(" ==============================================");
			fprintf();

			fprintf(" ....5....1....5....2....5....3....5....4");
			fprintf();
			fprintf(" .........0.........0.........0.........0");
			fprintf();
			fprintf(" ==============================================");
			fprintf();
		}
    }
}
