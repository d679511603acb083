/*
 * Draws a DXF grid from a DxfTicksTransform after its Init and CalcGridTicks have run. Each border
 * crossing in coordList becomes a GRID line, optionally labelled on GRID TEXT, and each interior
 * point in tickList becomes a cross of two lines along eBrg and at right angles to it. Any
 * exception ends the drawing silently.
 */
using System;
using System.Windows.Forms;
using Base.Drawing;
using ResourcesBase;
using JaltaRa;
using Base;
using System.Linq.Expressions;

namespace DrawTools
{
    class DXFTickManager
    {
        public DXFTickManager(DxfTicksTransform tf, DXFManager dxf, GraphicsObject graphic, DrawControlManager dcmMng)
        {
            try
            {
                double x = 0, y = 0, brg;
                double xc, yc;
                for (int i = 0; i < tf.coordList.Count; i++)
                {
                    if (tf.coordList[i].isEasting == true)
                    {
                        // Parity of i turns the tick 180 degrees between neighbours; coordList is
                        // sorted by value, so the two crossings of one grid line normally sit next
                        // to each other. With eBrg 10, odd i gives 10 and even i gives 190.
                        if (i % 2 == 1) brg = tf.eBrg % 360;
                        else brg = (tf.eBrg + 180) % 360;
                    }
                    else
                    {
                        // For northing ticks the bearing is turned 90 degrees and moved into a
                        // fixed half-plane. With eBrg 10, even i gives 100, which lies in 90..270
                        // and becomes 280. Odd i gives -80, because C# % keeps the sign; that is
                        // at most 90, so it becomes 100.
                        if (i % 2 == 0)
                        {
                            brg = (tf.eBrg + 90) % 360; // West to East Line in plan is rotated 90 Clock Wise.
                            if (brg >= 90 && brg <= 270) brg += 180;
                        }
                        else
                        {
                            brg = (tf.eBrg - 90) % 360;
                            if (brg >= 270 || brg <= 90) brg += 180;
                        }
                    }

                    // Vertical Line
                    SurveyMaths.coord(brg, tf.gridTicklength, ref x, ref y);

                    // coordList sheet positions are in metres, so multiplying by 1000 gives
                    // millimetres, the unit gridEN already returns for tickList.
                    xc = tf.coordList[i].sheetX * 1000.0;
                    yc = tf.coordList[i].sheetY * 1000.0;

                    dxf.DxfGridLine("GRID", xc, yc, xc + x, yc + y);

                    // Vertical Major/Minor Line Long names
                    if (tf.gridText == true)
                    {
                        string layerName = "GRID TEXT";
                        double textHeight = tf.textHeight; 
                        // Negative values drop their sign and take W or S, so easting -250 reads
                        // W:250 and northing 300 reads N:300.
                        string textString = tf.coordList[i].isEasting ? (tf.coordList[i].coordValue < 0 ? "W:" + Math.Abs(tf.coordList[i].coordValue) : "E:" + tf.coordList[i].coordValue) : (tf.coordList[i].coordValue < 0 ? "S:" + Math.Abs(tf.coordList[i].coordValue) : "N:" + tf.coordList[i].coordValue);
                        string textStyle = tf.textStyle;
                        double txtBrg = tf.coordList[i].isEasting ? (360 - tf.eBrg + 90) % 360 : (360 - tf.eBrg + 180) % 360; // textBearing Wrt Easteing = 90-eBrg , wrt Northing =180-ebrg

                        // With eBrg 10, an easting label gets 80 and keeps it. A northing label
                        // gets 170, falls in 90..270 and becomes 350, which the % 360 below leaves
                        // unchanged.
                        if (txtBrg > 90 && txtBrg <= 270) txtBrg += 180; // Text to be vertical towards left side and turned clock wise by 90deg, Upward

                        double txt_oht = 0, txt_oha = 0;
                        // Offset of one text height along 90 - txtBrg; it moves the label off the
                        // tick's start point toward the side chosen below.
                        SurveyMaths.coord(90 - txtBrg, textHeight, ref txt_oht, ref txt_oha);

                        txtBrg = txtBrg % 360;
                        bool place_aligned_right = false;
                        double txt_3_dx, txt_3_dy;
                        // Midle point is between the text Length. Coordinates represent midpoint
                        if ((i % 2 == 0 && txtBrg > 270) || (i % 2 == 1 && txtBrg <= 90))
                        {
                            // Text is Placed Left Side
                            place_aligned_right = false;

                            txt_3_dx = xc - txt_oht; //offset_Horizontal is always up
                            txt_3_dy = yc - txt_oha;
                        }
                        else
                        {
                            // Text is Placed Right Side
                            place_aligned_right = true;

                            txt_3_dx = xc + txt_oht;
                            txt_3_dy = yc + txt_oha;
                        }

                        dxf.DxfGridText(layerName, textString, txt_3_dx, txt_3_dy, txtBrg, textHeight, textStyle, place_aligned_right);
                    }
                }

                for (int i = 0; i < tf.tickList.Count; i++)
                {
                    // Horizontal Line
                    SurveyMaths.coord(tf.eBrg, tf.gridTicklength / 2, ref x, ref y);

                    // tickList points come from gridEN already in millimetres, so they are not
                    // scaled again; each gets two full-length lines centred on it.
                    xc = tf.tickList[i].sheetX;
                    yc = tf.tickList[i].sheetY;

                    dxf.DxfGridLine("GRID", xc + x, yc + y, xc - x, yc - y);

                    SurveyMaths.coord(tf.eBrg + 90, tf.gridTicklength / 2, ref x, ref y);
                    dxf.DxfGridLine("GRID", xc + x, yc + y, xc - x, yc - y);
                }
            }
            catch (Exception ex)
            {
                // The message is kept only in a local, so a failure skips the remaining lines and
                // labels while the constructor still returns normally.
                string msg = ex.Message;
            }
        }
    }
}
