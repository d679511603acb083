/*
 * Lists layer names between two 40-column rulers. Valid user layers that are not internal come
 * first, then undeleted system layers, each name on its own line after one space.
 */
namespace DrawTools 
{
   #region USING DIRECTIVES

   using ResourcesBase;
   using CommonSettings;
   using File_MCD;
   using ControlBase;

   #endregion USING DIRECTIVES

   /// <summary>
   /// Summary description for PrintLayers.
   /// </summary>
   public class PrintLayers : PrintBase
   {
      public PrintLayers()
      {
      }

      public void PrintLayersNow(LayerManager layerMng)
      {
         fprintf(" ==============================================");
         fprintf();
         // The digits on this line and the next read downward as 10, 20, 30 and 40, and the dots
         // mark single columns, so name lengths can be read against the ruler.
         fprintf(" ....5....1....5....2....5....3....5....4");
         fprintf();
         fprintf(" .........0.........0.........0.........0");
         fprintf();
         fprintf(" ==============================================");
         fprintf();
         // TheLayers is used without a null check here, so it must be set before this is called.
         for (int i = 0; i < layerMng.TheLayers.Count; i++)
         {
            Layer layer = layerMng.TheLayers[i];
            if (layer.IsValidUserLayer && !layer.LayerInternal)
            {
               fprintf(string.Format(" {0}", layer.LayerName));
               fprintf();
            }
         }

         fprintf();
         fprintf();
         for (int i = 0; i < layerMng.TheSystemLayers.Count; i++)
         {
            Layer layer = layerMng.TheSystemLayers[i];
            if (layer.SystemFlag && !layer.Deleted)
            {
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
