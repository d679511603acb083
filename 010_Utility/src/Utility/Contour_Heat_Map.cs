/*
 * Turns a triangulated surface read from a DXF into colour-banded solid hatches and writes them to
 * a new DXF. ConvertDXF checks the input version, copies band settings from a HeatMap dialog into
 * static fields, then takes each 3D face from lowest to highest. For each face it finds where each
 * contour level crosses the edges and builds one closed boundary per band between successive
 * levels. Each boundary goes to the local Hatch function, which picks a colour from the band's top
 * elevation and the static cut/fill settings and files the hatch on a per-band layer. The finished
 * document is saved through FileExist, and the static fields must be set before Hatch runs, which
 * the dialog step does.
 */
using File_MCD;
using netDxf;
using netDxf.Blocks;
using netDxf.Entities;
using netDxf.Header;
using netDxf.Tables;
using SurveyFunctions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Utility
{
    class Contour_Heat_Map
    {

        #region Contour Fill

        /// <summary>
        /// Start colour index for bands whose top is at or below baseContour. ConvertDXF stops if
        /// it is 0 after the dialog, and Hatch sets it back to 1 once it equals 256.
        /// </summary>
        public static short cutColour;
        /// <summary>
        /// Start colour index for bands above baseContour; Hatch sets it back to 1 once it equals
        /// 256.
        /// </summary>
        public static short fillColour;
        /// <summary>
        /// Colour index added per band below the base when Hatch picks a cut colour.
        /// </summary>
        public static short cutInterval;
        /// <summary>
        /// Colour index added per band above the base when Hatch picks a fill colour.
        /// </summary>
        public static short fillInterval;
        /// <summary>
        /// Transparency given to each band layer; Hatch applies it only when it lies from 0 to 90.
        /// </summary>
        public static short transparent = 70;

        /// <summary>
        /// Vertical spacing between contour levels. It is also the divisor when Hatch turns an
        /// elevation into a band number, and FindNextMultiple rejects a zero value.
        /// </summary>
        public static double interval = 0.5;
        /// <summary>
        /// Level from which band numbers are counted: bands whose top is at or below it take the
        /// cut colours, higher bands take the fill colours.
        /// </summary>
        public static double baseContour = 0; //set to zero for inverts


        /// <summary>
        /// Returns true once the output has been passed to FileExist. It returns false after a
        /// message for an old DXF version, a zero cut colour, a failed load, any non-triangular
        /// face or any exception.
        /// </summary>
        public static bool ConvertDXF(string path)
        {
            try
            {

                bool isASCII;
                // The DxfVersion enum is cast to int and compared, so the order of its values
                // decides which files pass.
                int Version = (int)DxfDocument.CheckDxfFileVersion(path, out isASCII);

                if (Version < 13)
                {
                    MessageBox.Show("DXF version is too old. Must be an ACAD2000 to ACAD2018 DXF file");
                    return false;
                }

                // ShowDialog blocks until the dialog closes; its values are then copied into the
                // static fields that Hatch reads.
                HeatMap a = new HeatMap();
                a.ShowDialog();
                cutColour = a.cutstartColor;
                cutInterval = a.cutInterval;
                fillColour = a.fillstartColor;
                fillInterval = a.fillInterval;
                baseContour = a.baseContour;
                interval = a.contourInterval;
                transparent = a.transparency;



                // Only cutColour is checked here; the other dialog values are used as entered.
                if (cutColour == 0)
                {
                    MessageBox.Show("Invalid parameters entered. Try again!");
                    return false;
                }


                double contour;
                // Holds the encompass flag of the last band handled for a face; the closing top
                // polygon reads it to decide whether the middle vertex is one of its corners.
                bool doesNotEncompass = true;

                DxfDocument? doc = DxfDocument.Load(path);
                // A relative path, so the output is written to the process's current working
                // directory.
                string current_DXF_path = "contour_heat_map.dxf";

                var outputDoc = new DxfDocument(DxfVersion.AutoCad13);

                if (doc == null)
                {
                    MessageBox.Show("Failed to load DXF.");
                    return false;
                }

                // Faces are taken in order of their lowest Z over all four stored vertices. The
                // whole run stops with nothing saved at the first face that is not a triangle.
                foreach (var face in doc.Entities.Faces3D.ToList().OrderBy(f => MinZ(f)).ToList())
                {

                    if (!IsTriangle(face))
                    {
                        MessageBox.Show("\n--- Not a TIN ---");
                        return false;
                    }


                    Vector3[] vertices = new Vector3[]
                                            {
                                                face.FirstVertex,
                                                face.SecondVertex,
                                                face.ThirdVertex
                                            };

                    // After sorting, vertices[0] is lowest and vertices[2] highest; every edge
                    // named below (0-1, 0-2, 1-2) relies on this order.
                    vertices = vertices.OrderBy(x => x.Z).ToArray();

                    List<ContourInterval> intervals = new List<ContourInterval>();

                    // variables to help calculate points
                    double deltaX = 0, deltaY = 0;
                    double direction = 0, distance = 0;
                    double newX, newY;
                    double newX2, newY2;
                    double newAbsX;
                    double newAbsY;
                    double newAbsX2;
                    double newAbsY2;
                    double variable = 0, variable2 = 0;
                    // counter and counter2 hold the base vertex and an edge tag for the start
                    // crossing (1 for edge 0-1, 2 for edge 0-2). counter3 and counter4 do the same
                    // for the end crossing (2 for edge 0-2, 3 for edge 1-2). All four keep their
                    // last values from one level to the next.
                    int counter = -1;
                    int counter2 = -1;
                    int counter3 = -1;
                    int counter4 = -1;

                    // Gives the first level strictly above the lowest vertex. With Z 10.2 and
                    // interval 0.5, floor(20.4 + 1) * 0.5 = 10.5; with Z 10.0 the result is also
                    // 10.5, never 10.0.
                    contour = FindNextMultiple(vertices[0].Z, interval);
                    // No level cuts this face, so the whole triangle becomes one band whose top is
                    // the first level above it.
                    if (contour > vertices[2].Z)
                    {
                        var fakePolyline = new Polyline2D();
                        fakePolyline.IsClosed = true;
                        fakePolyline.IsVisible = false;
                        outputDoc.Entities.Add(fakePolyline);
                        var vertex1 = new Polyline2DVertex(vertices[0].X, vertices[0].Y);
                        var vertex2 = new Polyline2DVertex(vertices[1].X, vertices[1].Y);
                        var vertex3 = new Polyline2DVertex(vertices[2].X, vertices[2].Y);
                        fakePolyline.Vertexes.Add(vertex1);
                        fakePolyline.Vertexes.Add(vertex2);
                        fakePolyline.Vertexes.Add(vertex3);
                        Hatch(outputDoc, fakePolyline, contour);
                        continue;
                    }
                    // Each level from the first up to the top vertex yields one ContourInterval.
                    // Since every level is above vertices[0], the first branch applies while the
                    // level is at or below the middle vertex, and the second once it passes it.
                    while (contour <= vertices[2].Z)
                    {
                        if (vertices[0].Z < contour && vertices[1].Z >= contour)//lower1
                        {
                            counter = 0;
                            counter2 = 1;
                            Survey.polar(vertices[1].X - vertices[0].X, vertices[1].Y - vertices[0].Y, out direction, out distance);
                            // Linear interpolation along edge 0-1: the crossing lies at (contour -
                            // Z0) / (Z1 - Z0) of the edge length. For example, Z0 = 10, Z1 = 12
                            // and contour 10.5 give a quarter of the length from vertices[0].
                            variable = distance * (contour - vertices[0].Z) / (vertices[1].Z - vertices[0].Z);
                            if (vertices[0].Z <= contour && vertices[2].Z > contour)//higher1
                            {
                                // deltaX and deltaY receive the same two outputs that direction
                                // and distance receive above, and are passed to Survey.coord in
                                // the same way below.
                                Survey.polar(vertices[2].X - vertices[0].X, vertices[2].Y - vertices[0].Y, out deltaX, out deltaY);
                                variable2 = deltaY * (contour - vertices[0].Z) / (vertices[2].Z - vertices[0].Z);
                                counter3 = 0;
                                counter4 = 2;
                            }
                            else//higher2
                            {
                                Survey.polar(vertices[2].X - vertices[1].X, vertices[2].Y - vertices[1].Y, out deltaX, out deltaY);
                                // This branch is reached only when the level equals both upper
                                // vertices, so the full edge length is taken instead of dividing
                                // by zero.
                                if (vertices[2].Z == vertices[1].Z)
                                {
                                    variable2 = deltaY;
                                }
                                else
                                {
                                    variable2 = deltaY * (contour - vertices[1].Z) / (vertices[2].Z - vertices[1].Z);
                                }
                                counter3 = 1;
                                counter4 = 3;
                            }
                        }
                        else if (vertices[1].Z <= contour && vertices[2].Z >= contour)//lower2
                        {
                            Survey.polar(vertices[2].X - vertices[0].X, vertices[2].Y - vertices[0].Y, out direction, out distance);
                            variable = distance * (contour - vertices[0].Z) / (vertices[2].Z - vertices[0].Z);
                            counter = 0;
                            counter2 = 2;
                            Survey.polar(vertices[2].X - vertices[1].X, vertices[2].Y - vertices[1].Y, out deltaX, out deltaY);
                            variable2 = deltaY * (contour - vertices[1].Z) / (vertices[2].Z - vertices[1].Z);
                            counter3 = 1;
                            counter4 = 3;
                        }


                        // The offsets returned by Survey.coord are added to each edge's base
                        // vertex to give the plan coordinates of the two crossings.
                        if (counter != -1)
                        {
                            Survey.coord(direction, variable, out newX, out newY);
                            newAbsX = newX + vertices[counter].X;
                            newAbsY = newY + vertices[counter].Y;

                            Survey.coord(deltaX, variable2, out newX2, out newY2);
                            newAbsX2 = newX2 + vertices[counter3].X;
                            newAbsY2 = newY2 + vertices[counter3].Y;

                            ContourInterval ci = new ContourInterval(contour, counter, counter2, (newAbsX, newAbsY), counter3, counter4, (newAbsX2, newAbsY2));
                            intervals.Add(ci);
                        }
                        contour += interval;
                    }

                    // vertex0 and vertex4 are optional fourth and fifth corners. They are cleared
                    // after each band so that one band's extra corners are not carried into the
                    // next.
                    Polyline2DVertex vertex0 = null;
                    Polyline2DVertex vertex4 = null;

                    for (int i = 0; i < intervals.Count; i++)
                    {
                        var polyline = new Polyline2D();
                        polyline.IsClosed = true;
                        polyline.IsVisible = false;
                        outputDoc.Entities.Add(polyline);

                        // Only the level and the middle Z decide the result: (true, 2) when the
                        // level is above the middle vertex, otherwise (false, 0).
                        var (encompassed, castValue) = DoesIntervalEncompassTriangle(intervals[i].Elevation, vertices[0].Z, vertices[1].Z, vertices[2].Z);
                        doesNotEncompass = encompassed;
                        Polyline2DVertex vertex1, vertex2, vertex3;

                        // Lowest band with its level at or below the middle vertex: a triangle
                        // made of the lowest vertex and the two crossings.
                        if (i == 0 && !encompassed)
                        {
                            vertex1 = new Polyline2DVertex(vertices[castValue].X, vertices[castValue].Y);
                            vertex2 = new Polyline2DVertex(intervals[i].Start.Item1, intervals[i].Start.Item2);
                            vertex3 = new Polyline2DVertex(intervals[i].End.Item1, intervals[i].End.Item2);
                        }
                        else if (i == 0)
                        {
                            vertex1 = new Polyline2DVertex(vertices[0].X, vertices[0].Y);
                            vertex2 = new Polyline2DVertex(vertices[1].X, vertices[1].Y);
                            vertex3 = new Polyline2DVertex(intervals[i].End.Item1, intervals[i].End.Item2);
                            vertex0 = new Polyline2DVertex(intervals[i].Start.Item1, intervals[i].Start.Item2);
                        }
                        else
                        {
                            // Later bands start from the previous level's crossings and close
                            // through the current ones, ordered so the outline does not cross
                            // itself.
                            vertex1 = new Polyline2DVertex(intervals[i - 1].Start.Item1, intervals[i - 1].Start.Item2);
                            vertex2 = new Polyline2DVertex(intervals[i - 1].End.Item1, intervals[i - 1].End.Item2);

                            // Both levels are at or below the middle vertex: previous start and
                            // end, then current end and start, giving a quadrilateral between
                            // edges 0-1 and 0-2.
                            if (castValue == 0)
                            {
                                vertex3 = new Polyline2DVertex(intervals[i].End.Item1, intervals[i].End.Item2);
                                vertex0 = new Polyline2DVertex(intervals[i].Start.Item1, intervals[i].Start.Item2);
                            }
                            else if (castValue == 1 && intervals[i - 1].Side1 != intervals[i].Side1)
                            {
                                vertex3 = new Polyline2DVertex(intervals[i].End.Item1, intervals[i].End.Item2);
                                vertex0 = new Polyline2DVertex(intervals[i].Start.Item1, intervals[i].Start.Item2);
                            }
                            else if (castValue == 2)
                            {
                                if (intervals[i - 1].Side2 != intervals[i].Side1 && intervals[i - 1].Side1 == intervals[i].Side1)
                                {
                                    vertex3 = new Polyline2DVertex(intervals[i].End.Item1, intervals[i].End.Item2);
                                    vertex0 = new Polyline2DVertex(intervals[i].Start.Item1, intervals[i].Start.Item2);
                                }
                                else
                                {
                                    vertex3 = new Polyline2DVertex(intervals[i].Start.Item1, intervals[i].Start.Item2);
                                    vertex0 = new Polyline2DVertex(intervals[i].End.Item1, intervals[i].End.Item2);
                                }

                                if (intervals[i - 1].Side2 == intervals[i].Side1)
                                {
                                    vertex4 = new Polyline2DVertex(vertices[counter3].X, vertices[counter3].Y);
                                }

                            }
                            else
                            {
                                vertex3 = new Polyline2DVertex(intervals[i].Start.Item1, intervals[i].Start.Item2);
                                vertex0 = new Polyline2DVertex(intervals[i].End.Item1, intervals[i].End.Item2);

                                if (intervals[i - 1].Side1 == intervals[i].Side1)
                                {
                                    vertex4 = new Polyline2DVertex(vertices[counter3].X, vertices[counter3].Y);
                                }
                            }
                        }

                        polyline.Vertexes.Add(vertex1);
                        polyline.Vertexes.Add(vertex2);
                        polyline.Vertexes.Add(vertex3);
                        if (vertex0 != null)
                        {
                            polyline.Vertexes.Add(vertex0);
                        }
                        if (vertex4 != null)
                        {
                            polyline.Vertexes.Add(vertex4);
                        }
                        // The band is hatched with its upper level, so its layer is named from
                        // contour - interval to contour.
                        Hatch(outputDoc, polyline, intervals[i].Elevation);


                        vertex4 = null;
                        vertex0 = null;
                    }

                    // The top band runs from the last level to the highest vertex and is hatched
                    // as one interval higher.
                    var polyline1 = new Polyline2D();
                    polyline1.IsClosed = true;
                    polyline1.IsVisible = false;
                    outputDoc.Entities.Add(polyline1);

                    Polyline2DVertex vertex68 = new Polyline2DVertex(vertices[2].X, vertices[2].Y);
                    // When the last band's level is at or below the middle vertex, the middle
                    // vertex is a corner of the top band.
                    if (!doesNotEncompass)
                    {
                        vertex0 = new Polyline2DVertex(vertices[1].X, vertices[1].Y);
                    }

                    Polyline2DVertex vertex71;
                    Polyline2DVertex vertex72;
                    // intervals has at least one entry here, since faces with no level were
                    // skipped earlier. Start and end are swapped when the start lies on edge 0-1,
                    // so the outline runs highest vertex, edge 0-2 crossing, edge 0-1 crossing,
                    // then middle vertex.
                    if (intervals[intervals.Count - 1].Side1 != 1)
                    {
                        vertex71 = new Polyline2DVertex(intervals[intervals.Count - 1].Start.Item1, intervals[intervals.Count - 1].Start.Item2);
                        vertex72 = new Polyline2DVertex(intervals[intervals.Count - 1].End.Item1, intervals[intervals.Count - 1].End.Item2);
                    }
                    else
                    {
                        vertex72 = new Polyline2DVertex(intervals[intervals.Count - 1].Start.Item1, intervals[intervals.Count - 1].Start.Item2);
                        vertex71 = new Polyline2DVertex(intervals[intervals.Count - 1].End.Item1, intervals[intervals.Count - 1].End.Item2);
                    }

                    polyline1.Vertexes.Add(vertex68);
                    polyline1.Vertexes.Add(vertex71);
                    polyline1.Vertexes.Add(vertex72);
                    if (vertex0 != null)
                    {
                        polyline1.Vertexes.Add(vertex0);
                    }
                    Hatch(outputDoc, polyline1, intervals[intervals.Count - 1].Elevation + interval);

                    vertex0 = null;
                }

                // Hides layer 0 in the output when it exists, so anything left on it is not
                // displayed.
                if (outputDoc.Layers.Contains("0"))
                    outputDoc.Layers["0"].IsVisible = false;

                // The return value is not used, so ConvertDXF returns true whether the file was
                // written or the overwrite was declined.
                FileExist.CheckForFileExist(current_DXF_path, outputDoc);

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex.Message);
                return false;
            }
            // contour is the top of the band. With base 0 and interval 0.5, a top of 1.5 gives
            // band 3 and colour fillColour + 3 * fillInterval - 1, while a top of -1.0 gives band
            // -2 and cutColour + 2 * cutInterval. The int cast truncates toward zero, so any top
            // strictly between base - interval and base + interval gives band 0 and the plain cut
            // colour.
            void Hatch(DxfDocument dxf, Polyline2D polyline, double contour)
            {
                int colourCode = (int)((contour - baseContour) / interval);

                if (colourCode <= 0)
                {
                    colourCode = cutColour - colourCode * cutInterval;
                }
                else
                {
                    colourCode = fillColour + (colourCode * fillInterval) - 1;
                }

                // Names are built from the band limits with up to three decimals, so bands with
                // the same limits share one layer and keep the colour it was first given.
                string layername = "Heat Band " + (contour - interval).ToString("0.###") + " to " + contour.ToString("0.###");

                Layer layer;
                if (!dxf.Layers.Contains(layername))
                {
                    // The colour wraps modulo 256 and is then narrowed through a byte, so an index
                    // past 255 starts again; an index of 0 is raised to 1.
                    layer = new Layer(layername) { Color = new AciColor((short)Math.Max((byte)(colourCode % 256), (byte)1)) };
                }
                else
                {
                    layer = dxf.Layers[layername];
                }



                // Register the layer once
                if (!dxf.Layers.Contains(layername))
                    dxf.Layers.Add(layer);
                // Optional: set per-layer transparency
                if (transparent >= 0 && transparent <= 90)
                    layer.Transparency = new Transparency(transparent);

                // Copy the boundary vertices into a new closed Polyline2D

                var poly2D = new Polyline2D { IsClosed = true };

                // The plan coordinates are copied into a fresh polyline, so the hatch does not
                // share vertex objects with the invisible boundary already in the document.
                foreach (Polyline2DVertex v in polyline.Vertexes)
                    poly2D.Vertexes.Add(new Polyline2DVertex(v.Position.X, v.Position.Y));

                // Create a hatch fill
                var hatch = new Hatch(HatchPattern.Solid, true);
                // Each hatch gets a single boundary path built from that copy.
                hatch.BoundaryPaths.Add(new HatchBoundaryPath(new[] { poly2D }));

                // Assign hatch to layer instead of entity
                hatch.Layer = layer;

                dxf.Entities.Add(hatch);

                // Resets the shared start colours when they equal 256; this changes the static
                // fields for every later call.
                if (cutColour == 256)
                {
                    cutColour = 1;
                }

                if (fillColour == 256)
                {
                    fillColour = 1;
                }
            }
            // Returns the next multiple of multipleOf strictly greater than startAbove. The
            // ArgumentException for zero is caught by ConvertDXF's catch block.
            double FindNextMultiple(double startAbove, double multipleOf)
            {
                if (multipleOf == 0)
                    throw new ArgumentException("Interval must not be zero.");

                return Math.Floor(startAbove / multipleOf + 1) * multipleOf;
            }
            // A 3D face counts as a triangle when its fourth vertex equals its third; a null face
            // gives false.
            bool IsTriangle(Face3D face)
            {
                return face?.FourthVertex.Equals(face.ThirdVertex) == true;
            }
        }

        /// <summary>
        /// Returns the lowest Z over all four stored vertices; ConvertDXF uses it to order faces
        /// before processing.
        /// </summary>
        internal static double MinZ(Face3D face)
        {
            return new[] {
                    face.FirstVertex.Z,
                    face.SecondVertex.Z,
                    face.ThirdVertex.Z,
                    face.FourthVertex.Z
                }.Min();
        }

        /// <summary>
        /// Reads only value and b, the middle Z, so a and c do not affect the result. It returns
        /// (true, 2) when value &gt; b and (false, 0) otherwise; for example, value 12.5 with b 12
        /// gives (true, 2).
        /// </summary>
        internal static (bool, int) DoesIntervalEncompassTriangle(double value, double a, double b, double c)
        {

            int doesIt = 0;
            int returnValue = -1;
            if (value >= b)
            {
                returnValue = 2;
                if (value > b)
                {
                    returnValue = 2;
                    doesIt = 2;
                }
                else
                {
                    returnValue = 0;
                    doesIt = 1;
                }
            }
            else
            {
                doesIt = 1;
                returnValue = 0;
            }

            return ((doesIt >= 2), returnValue);
        }

        /// <summary>
        /// One contour level across a face. Start lies on the edge from vertex Vert1 tagged Side1
        /// and End on the edge from Vert2 tagged Side2, both as plan X,Y. The constructor takes
        /// each side right after its vertex, in a different order from the properties.
        /// </summary>
        public class ContourInterval
        {
            // Properties
            public double Elevation { get; set; }
            public int Vert1 { get; set; }
            public int Vert2 { get; set; }
            public int Side1 { get; set; }
            public int Side2 { get; set; }
            public (double, double) Start { get; set; }
            public (double, double) End { get; set; }

            // Constructor
            public ContourInterval(double elevation, int vert1, int side1, (double, double) start, int vert2, int side2, (double, double) end)
            {
                Elevation = elevation;
                Vert1 = vert1;
                Start = start;
                Side1 = side1;
                Side2 = side2;
                Vert2 = vert2;
                End = end;
            }

            // Optional: Method to print contour interval details
            public override string ToString()
            {
                return $"Elevation: {Elevation}, Vert1: {Vert1}, Side1:{Side1}, Start: ({Start.Item1}, {Start.Item2}), Vert2: {Vert2}, Side2: {Side2}, End: ({End.Item1}, {End.Item2})";
            }
        }
    }


    #endregion Contour Fill
}
