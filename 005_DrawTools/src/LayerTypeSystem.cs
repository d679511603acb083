/*
 * A hidden, unannotated system layer that converts its MCColour to and from a points flag. It adds
 * a text label for each given layer and a line for each pair of point numbers that has no matching
 * line yet. Problems are written to the job log through the draw area, when one is attached.
 */
using System.Collections;
using DrawTools.App;

namespace DrawTools
{
    internal class LayerTypeSystem:Layer
    {
        public LayerTypeSystem()
        {
            Initial();
        }
        public LayerTypeSystem(string name, DrawAreaControl dacIn, AppManager appin)
            : base(name, dacIn, appin)
        {
            Initial();
        }

        private void Initial()
        {
            // Both constructors run this, so every instance starts as a hidden system layer
            // without annotation.
            SystemFlag = true;
            IsVisible = false;
            Annotate = false;
        }
        public bool GetPointsAndFromColour()
        {
            bool Points = true;
            // Only colours whose three-digit padded text is exactly three characters, 0 to 999,
            // reach the lookup. For example, 1234 or -5 ("-005") is logged with code 10 and
            // returns the default true.
            if (MCColour.ToString("000").Length != 3)
            {
                LogIssue(10, MCColour);
                return Points;
            }
            // The lookup may overwrite Points through the ref; a false return is logged as code
            // 12, but whatever Points holds is still returned.
            if (!File_MCD.MC_Constants.GetPointsAndLayers_RangeLayer(MCColour, ref Points))
            {
                LogIssue(12, MCColour);
            }
            return Points;
        }

        public void SetColourToPointsAnd(bool data)
        {
            // The flag is stored as colour 2 when true and 1 when false.
            string sColour = data ? "2" : "1";
            MCColour = int.Parse(sColour);
        }

        private void LogIssue(int error = 99, int ex = 0)
        {
            // Nothing is logged without a draw area. Codes 10, 11, 12 and 99 have fixed messages,
            // and any other code keeps the "Error: n" text.
            if(dac == null)
            {
                return;
            }
            string ers = "Error: " + error.ToString();
            switch (error) 
            {
                case 10:
                    ers = "MCColour (Get) length issue:" + ex.ToString();
                    break;
                case 11:
                    ers = "MCColour (Set) length issue:" + ex.ToString();
                    break;
                case 12:
                    ers = "MCColour 2nd char issue:" + ex.ToString();
                    break;
                case 99:
                    ers = "Unknown error: LayerTypeSystem.Class";
                    break;
            }
            dac.JobLogMng.WriteLine(ers);
        }

        public void AddPointSelectionLayers(ArrayList layers)
        {
            if (layers != null && layers.Count > 0)
            {
                for (int t = 0; t < layers.Count; t++)
                {
                    // Each element must be a boxed long, or the unboxing cast throws. The layer's
                    // name becomes the label text, and the label is invalidated before being added
                    // to this layer.
                    long layer = (long)layers[t];
                    string name = dac.LayerMng.GetLayerName(layer);
                    DrawText text = new DrawText(dac, layer, name);
                    text.Invalidate(dac);
                    text.AddObjectToDrawingAndMC(this);
                }
            }
        }
        public void AddPointSelectionPoints(ArrayList pointlist)
        {
            if (pointlist != null && pointlist.Count > 0)
            {
                bool existing = true;
                // Entries are read as consecutive pairs and an odd last entry is skipped: five
                // entries give pairs (0,1) and (2,3).
                for (int t = 0; t < pointlist.Count-1; t+=2)
                {
                    // Stays true unless a live DrawLine already runs from ptno0 to ptno1 in that
                    // order; a line stored the other way round does not count as a match.
                    existing = true;
                    uint ptno0 = (uint)pointlist[t];
                    uint ptno1 = (uint)pointlist[t+1];
                    Entity[] ents = GraphicEntities.ToArray();
                    foreach (Entity ent in ents)
                    {
                        if (ent != null && !ent.Deleted && !ent.Deleted && ent.GetType() == typeof(DrawLine))
                        {
                            if (ent.GetPointNo(0) == ptno0 && ent.GetPointNo(1) == ptno1)
                            {
                                existing = false;
                                break;
                            }
                        }
                    }
                    if (existing)
                    {
                        // Only when no match was found is a new line built with the pair's point
                        // numbers and added to this layer.
                        DrawLine line = new DrawLine(dac, 0, 0);
                        line.SetPointNo(0, ptno0);
                        line.SetPointNo(1, ptno1);
                        line.AddObjectToDrawingAndMC(this);
                    }
                }
            }
        }
    }
}
