/*
 * Prints the points that MCDManager.GetLostPoints returns, under a lost-points heading, reusing
 * the protected Print of PrintCoords.
 */
namespace DrawTools 
{
   #region USING DIRECTIVES

   using ResourcesBase;
   using CommonSettings;
   using System.Collections;
   using ControlBase;

   #endregion USING DIRECTIVES

   /// <summary>
   /// Summary description for PrintLostPoints.
   /// </summary>
   public class PrintLostPoints : PrintCoords
   {
      public PrintLostPoints()
      {
      }

      public void PrintLostPointsNow(CurrentSettings PgmSet, LayerManager layerMng, File_MCD.MCDManager mcd)
      {
         SortedList layerNames = new SortedList();
         SortedList pts = new SortedList();
         SortedList ids = new SortedList();

         // Only pts is filled. With layerNames and ids empty, Print writes the point table and
         // skips every per-layer section.
         mcd.GetLostPoints(pts);

         fprintf(" ==============================================");
         fprintf();
         fprintf(" " + PDN_Resources.GetString("Print.Coords.LostPoint.Hdr10.Text"));
         fprintf();
         fprintf(" ==============================================");
         fprintf();
         Print(layerNames, pts, ids, PgmSet, layerMng, mcd);
      }
   }
}
