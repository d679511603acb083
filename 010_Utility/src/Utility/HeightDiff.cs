/*
 * Compares two triangulated surfaces stored in DXF files and writes their vertical difference as a
 * new triangulated DXF. ConvertDXF loads both drawings and, when the second has no 3D faces,
 * triangulates its points with Delaunator. It then builds a Quadtree over each drawing's faces.
 * Every point of the second drawing is looked up on the first surface, and every face vertex of
 * the first is looked up on the second. Each hit becomes a point whose Z is first-surface height
 * minus second-surface height; those points are triangulated again and saved as HeightDiff.dxf,
 * with Face3DExtensions supplying the bounds, containment and plane-height tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using netDxf.Entities;
using netDxf.Tables;
using netDxf;
using netDxf.Collections;
using netDxf.Header;
using DelaunatorSharp;
using System.Windows.Forms;
using NFFtoMCD;



namespace Utility
{
    /// <summary>
    /// Axis-aligned box in the XY plane; both tests treat the edges as inside, so touching boxes
    /// intersect and a point on the border is contained.
    /// </summary>
    public struct Aabb2
    {
        public Vector2 Min;
        public Vector2 Max;
        public Aabb2(Vector2 min, Vector2 max)
        {
            Min = min;
            Max = max;
        }

        public bool ContainsPoint(Vector2 p) =>
            p.X >= Min.X && p.X <= Max.X && p.Y >= Min.Y && p.Y <= Max.Y;

        /// <summary>
        /// Two boxes overlap unless one lies wholly to one side of the other on either axis.
        /// </summary>
        public bool Intersects(Aabb2 other) =>
            !(other.Max.X < Min.X || other.Min.X > Max.X ||
              other.Max.Y < Min.Y || other.Min.Y > Max.Y);

        /// <summary>
        /// Smallest box enclosing three points; for example, (0,0), (2,1) and (1,3) give Min (0,0)
        /// and Max (2,3).
        /// </summary>
        public static Aabb2 FromPoints(Vector2 a, Vector2 b, Vector2 c)
        {
            double minX = Math.Min(a.X, Math.Min(b.X, c.X));
            double minY = Math.Min(a.Y, Math.Min(b.Y, c.Y));
            double maxX = Math.Max(a.X, Math.Max(b.X, c.X));
            double maxY = Math.Max(a.Y, Math.Max(b.Y, c.Y));
            return new Aabb2(new Vector2(minX, minY), new Vector2(maxX, maxY));
        }
    }
    internal class HeightDiff
    {
        /// <summary>
        /// Returns true once the difference drawing is passed on for saving; it returns false on a
        /// version or load failure (after a message box) or on any exception (written to the
        /// console).
        /// </summary>
        public static bool ConvertDXF(string path1, string path2)
        {
            try
            {
                // Step 1: Try to read the the input file
                bool isBinary;
                // The version check runs before each Load, so an older drawing is refused with a
                // message instead of being parsed.
                DxfVersion version = DxfDocument.CheckDxfFileVersion(path1, out isBinary);
                if (version < DxfVersion.AutoCad13)
                {
                    MessageBox.Show("DXF version is too old. Must be ACAD2000 to ACAD2018 DXF file");
                    return false;
                }

                DxfDocument DM1 = DxfDocument.Load(path1);
                if (DM1 == null)
                {
                    MessageBox.Show("Failed to load DXF.");
                    return false;
                }


                DxfVersion version2 = DxfDocument.CheckDxfFileVersion(path2, out isBinary);
                if (version2 < DxfVersion.AutoCad13)
                {
                    MessageBox.Show("DXF version is too old. Must be ACAD2000 to ACAD2018 DXF file");
                    return false;
                }

                DxfDocument DM2 = DxfDocument.Load(path2);
                if (DM2 == null)
                {
                    MessageBox.Show("Failed to load DXF.");
                    return false;
                }


                // A drawing with only points gets a TIN here, added to DM2 itself; this must
                // happen before Qtree2 is built, because that tree is built from DM2's faces.
                if (DM2.Entities.Faces3D.Count() == 0)
                {
                    HeightDiff convert = new HeightDiff();

                    Point3D[] DelaunayPoints = convert.ConvertDxfToDelaunator(DM2.Entities.Points.ToList());

                    Delaunator delaunator = new Delaunator(DelaunayPoints.Cast<IPoint>().ToArray());

                    CreateFace3D(DM2, DM2, DelaunayPoints, delaunator);
                };
 
                // Each tree indexes its own face list: Qtree1 answers lookups on the first surface
                // and Qtree2 on the second.
                var Qtree1 = QuadTree(DM1.Entities.Faces3D.ToList());
                var Qtree2 = QuadTree(DM2.Entities.Faces3D.ToList());

                DxfDocument neutralDXF = new DxfDocument(netDxf.Header.DxfVersion.AutoCad13);

                

                // For each second-drawing point that lies inside a first-surface face, the stored
                // Z is first-surface height minus the point's own Z; points outside every face are
                // skipped.
                foreach (var point in DM2.Entities.Points.ToList())
                {
                    var queryPoint = new netDxf.Vector2(point.Position.X, point.Position.Y);
                    var result = Qtree1.FindContainingTriangle(queryPoint);

                    if (result.Index != null)
                    {
                        netDxf.Entities.Point dxfPoint = new netDxf.Entities.Point(
                        new Vector3(point.Position.X, point.Position.Y,
                                (float)result.Height - point.Position.Z)
                        );

                        neutralDXF.Entities.Add(dxfPoint);
                    }
                }

                foreach (var face in DM1.Entities.Faces3D)
                {
                    // Only the first three vertices are visited, matching the triangle faces; a
                    // vertex shared by neighbouring faces is looked up once per face, giving
                    // repeated difference points.
                    for (int VertIdx = 0;
                        VertIdx < 3;
                        VertIdx++)
                    {

                        var vert = VertIdx switch
                        {
                            0 => face.FirstVertex,
                            1 => face.SecondVertex,
                            2 => face.ThirdVertex,
                            _ => face.FourthVertex
                        };

                        var queryPoint = new netDxf.Vector2(vert.X, vert.Y);
                        var result = Qtree2.FindContainingTriangle(queryPoint);

                        // Here the sign is vertex Z minus second-surface height, so both loops
                        // give first surface minus second surface.
                        if (result.Index != null)
                        {
                            netDxf.Entities.Point dxfPoint = new netDxf.Entities.Point(
                            new Vector3(vert.X, vert.Y,
                                    vert.Z - (float)result.Height)
                            );

                            neutralDXF.Entities.Add(dxfPoint);
                        }
                    }
                }

                // The difference points are triangulated; the TIN layer is added to DM2 while the
                // faces go into neutralDXF.
                HeightDiff convert1 = new HeightDiff();
                Point3D[] DelaunayPoints1 = convert1.ConvertDxfToDelaunator(neutralDXF.Entities.Points.ToList());
                Delaunator delaunator1 = new Delaunator(DelaunayPoints1.Cast<IPoint>().ToArray());

                CreateFace3D(DM2, neutralDXF, DelaunayPoints1, delaunator1);
                
                // The relative name resolves against the current working directory.
                FileExist.CheckForFileExist("HeightDiff.dxf", neutralDXF);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("An error occurred: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Finds the XY extent of all faces and builds the tree over it, with depth at most 12 and
        /// leaves holding up to 32 entries before splitting; an empty list leaves the bounds at
        /// +infinity/-infinity, so every lookup finds nothing.
        /// </summary>
        private static HeightDiff.Quadtree QuadTree(List<Face3D> mesh)
        {
            // Derive world bounds

            var minXY = new netDxf.Vector2(double.PositiveInfinity, double.PositiveInfinity);
            var maxXY = new netDxf.Vector2(double.NegativeInfinity, double.NegativeInfinity);

            foreach (var face in mesh)
            {
                var tri = new HeightDiff.Triangle3D(face.FirstVertex, face.SecondVertex, face.ThirdVertex);
                minXY = new netDxf.Vector2(
                    Math.Min(minXY.X, tri.BoundsXY.Min.X),
                    Math.Min(minXY.Y, tri.BoundsXY.Min.Y)
                    );
                maxXY = new netDxf.Vector2(
                    Math.Max(maxXY.X, tri.BoundsXY.Max.X),
                    Math.Max(maxXY.Y, tri.BoundsXY.Max.Y)
                    );
            }

            var world = new Aabb2(minXY, maxXY);

            // Build quadtree
            return new HeightDiff.Quadtree(mesh, world, maxDepth: 12, maxItemsPerLeaf: 32);
        }

        /// <summary>
        /// Reads the Delaunator triangle list three indices at a time, and each index points back
        /// into DelaunayPoints, whose Z values make the faces 3D; the green TIN layer is added to
        /// dxf while the faces go to outDxf.
        /// </summary>
        private static void CreateFace3D(
            DxfDocument dxf, DxfDocument outDxf,
            Point3D[] DelaunayPoints, Delaunator delaunator)
        {
            // create a layer in the specified file
            Layer boundaryLayer = new Layer("TIN") { Color = AciColor.Green };
            dxf.Layers.Add(boundaryLayer);

            for (int i = 0; i < delaunator.Triangles.Length; i += 3)
            {
                int p0 = delaunator.Triangles[i];
                int p1 = delaunator.Triangles[i + 1];
                int p2 = delaunator.Triangles[i + 2];
                Point3D pnt = DelaunayPoints[p0];
                Point3D pnt2 = DelaunayPoints[p1];
                Point3D pnt3 = DelaunayPoints[p2];
                var a = new Vector3(pnt.X, pnt.Y, pnt.Z);
                var b = new Vector3(pnt2.X, pnt2.Y, pnt2.Z);
                var c = new Vector3(pnt3.X, pnt3.Y, pnt3.Z);

                // Repeating the third vertex as the fourth makes the four-vertex face a triangle.
                netDxf.Entities.Face3D ent = new netDxf.Entities.Face3D(a, b, c, c) { Layer = boundaryLayer };
                outDxf.Entities.Add(ent);
            }
        }

        /// <summary>
        /// Keeps the input order, so the indices Delaunator returns map straight back to these
        /// points and their Z values.
        /// </summary>
        public Point3D[] ConvertDxfToDelaunator(List<netDxf.Entities.Point> netDxfPoints)
        {
            return netDxfPoints.Select(p => new Point3D(p.Position.X, p.Position.Y, p.Position.Z)).ToArray();
        }

        /// <summary>
        /// Delaunator reads only X and Y; Z rides along so the triangulated faces keep their
        /// heights.
        /// </summary>
        public struct Point3D : IPoint
        {
            public double X { get; set; }
            public double Y { get; set; }
            public double Z { get; set; }
            public Point3D(double x, double y, double z)
            {
                X = x;
                Y = y;
                Z = z;
            }
        }

        /// <summary>
        /// Holds a triangle's plane coefficients and XY bounds; QuadTree reads only BoundsXY to
        /// derive the world extent.
        /// </summary>
        public class Triangle3D
        {
            public Vector3 A { get; }
            public Vector3 B { get; }
            public Vector3 C { get; }
            public double Acoef { get; }
            public double Bcoef { get; }
            public double Ccoef { get; }
            public double Dcoef { get; }
            public Aabb2 BoundsXY { get; } // precomputed

            public Triangle3D(Vector3 a, Vector3 b, Vector3 c)
            {
                A = a; B = b; C = c;


                // Precompute plane coefficients (A, B, C) using cross product
                // Compute plane normal: n = (B-A) × (C-A)
                Vector3 AB = B - A;
                Vector3 AC = C - A;
                // For example, A(0,0,0), B(1,0,0) and C(0,1,1) give normal (0,-1,1) and D 0, so z
                // equals y, and at (0.2, 0.5) the height is 0.5.
                Vector3 normal = Vector3.CrossProduct(AB, AC);

                Acoef = normal.X;
                Bcoef = normal.Y;
                Ccoef = normal.Z;

                // Compute D, the distance component in the plane equation Ax + By + Cz + D = 0
                Dcoef = -(Acoef * A.X + Bcoef * A.Y + Ccoef * A.Z);

                // Plane equation:
                //    A*x + B*y + C*z + D = 0
                //    => z = -(A*x + B*y + D) / C


                // Precompute XY bounds (for point-in-triangle test and spatial indexing)
                var aXY = new Vector2(A.X, A.Y);
                var bXY = new Vector2(B.X, B.Y);
                var cXY = new Vector2(C.X, C.Y);
                BoundsXY = Aabb2.FromPoints(aXY, bXY, cXY);
            }

            /// <summary>
            /// Barycentric test: u and v weight C and B relative to A, and the point is inside when
            /// both are non-negative and sum to at most 1, with 1e-6 slack so points on an edge
            /// count. For A(0,0), B(1,0), C(0,1) and P(0.25,0.25), denom is 1 and u and v are both
            /// 0.25, so P is inside. Collinear vertices make denom near zero, and the test returns
            /// false.
            /// </summary>
            public bool ContainsPoint2D(Vector2 P)
            {
                if (!BoundsXY.ContainsPoint(P)) return false;
                var aXY = new Vector2(A.X, A.Y);
                var bXY = new Vector2(B.X, B.Y);
                var cXY = new Vector2(C.X, C.Y);

                var v0 = cXY - aXY; // C - A
                var v1 = bXY - aXY; // B - A
                var v2 = P - aXY;   // P - A

                double d00 = Vector2.DotProduct(v0, v0);
                double d01 = Vector2.DotProduct(v0, v1);
                double d02 = Vector2.DotProduct(v0, v2);
                double d11 = Vector2.DotProduct(v1, v1);
                double d12 = Vector2.DotProduct(v1, v2);

                double denom = d00 * d11 - d01 * d01;
                if (Math.Abs(denom) < 1e-20f) return false;

                double inv = 1.0 / denom;
                double u = (d11 * d02 - d01 * d12) * inv; // weight on C
                double v = (d00 * d12 - d01 * d02) * inv; // weight on B

                const float eps = 1e-6f;
                return u >= -eps && v >= -eps && u + v <= 1.0f + eps;
            }

            public bool TryComputeHeight(Vector2 P, out double z)
            {
                // A near-zero Z component of the normal means the triangle stands vertical in
                // plan, so no single height exists.
                if (Math.Abs(Ccoef) < 1e-12f)
                {
                    z = double.NaN; // vertical triangle => no unique z
                    return false;
                }
                z = -(Acoef * P.X + Bcoef * P.Y + Dcoef) / Ccoef;
                return true;
            }
        }

        /// <summary>
        /// Indexes positions in a face list, with each node keeping the indices of faces whose XY
        /// boxes overlap it. A lookup collects indices from every node on the path to the point, so
        /// indices left at inner nodes are still found.
        /// </summary>
        public class Quadtree
        {
            private class Node
            {
                public Aabb2 Bounds;
                public List<int> TriangleIndices;
                /// <summary>
                /// Null Children marks a leaf; once set, they are never removed.
                /// </summary>
                public Node[] Children; // null if leaf

                public bool IsLeaf => Children == null;

                public Node(Aabb2 bounds)
                {
                    Bounds = bounds;
                    TriangleIndices = new List<int>();
                    Children = null;
                }
            }


            private readonly Node _root;
            private readonly List<Face3D> _triangles;
            private readonly int _maxDepth;
            private readonly int _maxItemsPerLeaf;

            /// <summary>
            /// The tree keeps a reference to the caller's list and stores positions into it, so
            /// changing that list afterwards misaligns the indices.
            /// </summary>
            public Quadtree(List<Face3D> triangles, Aabb2 worldBounds, int maxDepth = 12, int maxItemsPerLeaf = 32)
            {
                _triangles = triangles;
                _root = new Node(worldBounds);
                _maxDepth = maxDepth;
                _maxItemsPerLeaf = maxItemsPerLeaf;

                // Insert all triangle indices into the root
                for (int i = 0; i < triangles.Count; i++)
                    Insert(_root, i, 0);
            }

            // --- Subdivide a node into 4 children (quadrants) ---
            private void Subdivide(Node node)
            {
                // Returns early so an existing split is not replaced, which would drop indices
                // already pushed into children.
                if (node.Children != null) return;

                var b = node.Bounds;
                var min = b.Min;
                var max = b.Max;

                // Children share the midlines, and with inclusive bounds a point on a midline
                // falls in two children; this is one source of the duplicates
                // FindContainingTriangle skips.
                var mid = (min + max) * 0.5;

                node.Children = new Node[4];
                // NW, NE, SW, SE (order is arbitrary)
                node.Children[0] = new Node(new Aabb2(new Vector2(min.X, mid.Y), new Vector2(mid.X, max.Y))); // NW
                node.Children[1] = new Node(new Aabb2(new Vector2(mid.X, mid.Y), new Vector2(max.X, max.Y))); // NE
                node.Children[2] = new Node(new Aabb2(new Vector2(min.X, min.Y), new Vector2(mid.X, mid.Y))); // SW
                node.Children[3] = new Node(new Aabb2(new Vector2(mid.X, min.Y), new Vector2(max.X, mid.Y))); // SE
            }

            // === Insert triangle index into the tree ===

            private bool Insert(Node node, int triIndex, int depth)
            {
                // Get triangle bounds
                var tb = _triangles[triIndex].GetBoundsXY();

                // Reject early if no overlap
                if (!node.Bounds.Intersects(tb)) return false;

                // If leaf: either store here, or split
                if (node.IsLeaf)
                {
                    // If small enough or depth limit reached, store here
                    if (node.TriangleIndices.Count < _maxItemsPerLeaf || depth >= _maxDepth)
                    {
                        // A leaf takes the index while it holds fewer than _maxItemsPerLeaf
                        // entries, or without limit at _maxDepth; a full leaf above that depth
                        // splits, and the indices it already holds stay at that node rather than
                        // moving down.
                        node.TriangleIndices.Add(triIndex);
                        return true;
                    }
                }

                // Otherwise, we have to split into children and push down
                if (node.IsLeaf)
                    Subdivide(node);

                // Try to insert into children
                bool inserted = false;
                // The face goes into every child its box overlaps, so a face across a midline is
                // stored in several subtrees; when it spans more than one child it is also stored
                // at this node.
                foreach (var child in node.Children)
                {
                    if (child.Bounds.Intersects(tb))
                    {
                        Insert(child, triIndex, depth + 1);
                        inserted = true;
                    }
                }

                // If triangle wouldn't fit into any child, store here
                if (!inserted || SpansMultipleChildren(node.Children, tb))
                    node.TriangleIndices.Add(triIndex);

                // Returns true whenever the box overlaps this node; the results of the child
                // inserts are not used.
                return true;
            }


            // Returns true if a bounding box spans multiple child quadrants
            private static bool SpansMultipleChildren(Node[] children, Aabb2 bounds)
            {
                // Counts the child quadrants the box touches; touching a shared edge counts as
                // overlap.
                int count = 0;
                for (int i = 0; i < 4; i++)
                    if (children[i].Bounds.Intersects(bounds)) count++;
                return count > 1;
            }

            // === Collect candidate triangle indices that overlap a point ===
            public void QueryPoint(Vector2 p, List<int> results)
            {
                // The list is cleared first, so the caller's list holds only this query's
                // candidates.
                results.Clear();
                QueryPointRecursive(_root, p, results);
            }

            private void QueryPointRecursive(Node node, Vector2 p, List<int> results)
            {
                // A subtree whose box misses the point is skipped whole.
                if (!node.Bounds.ContainsPoint(p)) return;

                // Add this node’s triangles
                results.AddRange(node.TriangleIndices);

                // Recurse into children (if not leaf)
                if (!node.IsLeaf)
                    foreach (var child in node.Children)
                        QueryPointRecursive(child, p, results);
            }

            // === Find the triangle containing a point ===
            public (int? Index, double? Height) FindContainingTriangle(Vector2 p)
            {
                // Candidates come root first, then children in NW, NE, SW, SE order; the first
                // face that contains the point and has a height wins, so on a shared edge the
                // earlier candidate decides.
                var candidates = new List<int>(64);
                QueryPoint(p, candidates);

                // Avoid testing same triangle twice (may be in multiple nodes)
                var seen = new HashSet<int>();
                foreach (var idx in candidates)
                {
                    if (!seen.Add(idx)) continue;
                    // The Face3D extension methods do the tests; the height is computed as a float
                    // and widened to double in the result.
                    var tri = _triangles[idx];
                    // Containment test using 2D barycentric coordinates
                    if (tri.ContainsPoint2D(p) && tri.TryComputeHeight(p, out float z))
                        return (idx, z);
                }

                // Both values are null when no face contains the point; callers test Index.
                return (null, null);
            }
        }   
    }

    public static class Face3DExtensions
    { 
        /// <summary>
        /// Only the first three vertices count, so a distinct fourth vertex is ignored.
        /// </summary>
        public static Aabb2 GetBoundsXY(this netDxf.Entities.Face3D face)
        {
            Vector2 a = new Vector2(face.FirstVertex.X, face.FirstVertex.Y);
            Vector2 b = new Vector2(face.SecondVertex.X, face.SecondVertex.Y);
            Vector2 c = new Vector2(face.ThirdVertex.X, face.ThirdVertex.Y);

            return Aabb2.FromPoints(a, b, c);
        }

        public static bool ContainsPoint2D(this netDxf.Entities.Face3D face, Vector2 P)
        {
            var bounds = face.GetBoundsXY();
            if (!bounds.ContainsPoint(P)) return false;
            Vector2 a = new Vector2(face.FirstVertex.X, face.FirstVertex.Y);
            Vector2 b = new Vector2(face.SecondVertex.X, face.SecondVertex.Y);
            Vector2 c = new Vector2(face.ThirdVertex.X, face.ThirdVertex.Y);

            var v0 = c - a; // C - A
            var v1 = b - a; // B - A
            var v2 = P - a;   // P - A

            double d00 = Vector2.DotProduct(v0, v0);
            double d01 = Vector2.DotProduct(v0, v1);
            double d02 = Vector2.DotProduct(v0, v2);
            double d11 = Vector2.DotProduct(v1, v1);
            double d12 = Vector2.DotProduct(v1, v2);

            double denom = d00 * d11 - d01 * d01;
            if (Math.Abs(denom) < 1e-20f) return false;

            double inv = 1.0 / denom;
            double u = (d11 * d02 - d01 * d12) * inv; // weight on C
            double v = (d00 * d12 - d01 * d02) * inv; // weight on B

            const float eps = 1e-6f;
            return u >= -eps && v >= -eps && u + v <= 1.0f + eps;
        }

        /// <summary>
        /// Recomputes the plane from the first three vertices on every call, then narrows the
        /// height to float.
        /// </summary>
        public static bool TryComputeHeight(this netDxf.Entities.Face3D face, Vector2 P, out float z)
        {
            Vector3 A = face.FirstVertex;
            Vector3 B = face.SecondVertex;
            Vector3 C = face.ThirdVertex;

            Vector3 AB = B - A;
            Vector3 AC = C - A;
            Vector3 normal = Vector3.CrossProduct(AB, AC);

            double Acoef = normal.X;
            double Bcoef = normal.Y;
            double Ccoef = normal.Z;

            // Compute D, the distance component in the plane equation Ax + By + Cz + D = 0
            double Dcoef = -(Acoef * A.X + Bcoef * A.Y + Ccoef * A.Z);

            if (Math.Abs(Ccoef) < 1e-12f)
            {
                z = float.NaN; // vertical triangle => no unique z
                return false;
            }
            z = (float)(-(Acoef * P.X + Bcoef * P.Y + Dcoef) / Ccoef);
            return true;
        }
    }
}
