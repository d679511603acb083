// Stand-in for the DelaunatorSharp library (no package registry here serves it): only the members the Utility program calls.
using System;
using System.Collections.Generic;

namespace DelaunatorSharp
{
    /// <summary>
    /// Delaunay triangulation of points in the plane (Bowyer-Watson: each point is inserted in
    /// turn, the triangles whose circumcircle holds it are removed and the hole is refilled from
    /// it). Triangles holds three indices into the given points per triangle, anticlockwise.
    /// Repeated points are used once; flat triangles are left out. Fewer than three points, or
    /// points all in one line, throw.
    /// </summary>
    public class Delaunator
    {
        public Delaunator(IPoint[] points)
        {
            if (points == null || points.Length < 3)
            {
                throw new ArgumentException("At least three points are needed.");
            }

            int n = points.Length;
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (IPoint p in points)
            {
                minX = Math.Min(minX, p.X);
                minY = Math.Min(minY, p.Y);
                maxX = Math.Max(maxX, p.X);
                maxY = Math.Max(maxY, p.Y);
            }

            // Worked relative to the centre of the points, which keeps survey coordinates precise.
            double cx = (minX + maxX) / 2, cy = (minY + maxY) / 2;
            double span = Math.Max(maxX - minX, maxY - minY);
            double[] x = new double[n + 3];
            double[] y = new double[n + 3];
            for (int i = 0; i < n; i++)
            {
                x[i] = points[i].X - cx;
                y[i] = points[i].Y - cy;
            }

            // A triangle far round all the points starts the triangulation.
            double big = Math.Max(span, 1.0) * 1000.0;
            x[n] = -3 * big; y[n] = -3 * big;
            x[n + 1] = 3 * big; y[n + 1] = -3 * big;
            x[n + 2] = 0; y[n + 2] = 3 * big;

            List<Triangle> triangles = new List<Triangle> { new Triangle(n, n + 1, n + 2, x, y) };
            HashSet<(double, double)> seen = new HashSet<(double, double)>();
            for (int i = 0; i < n; i++)
            {
                if (!seen.Add((x[i], y[i])))
                {
                    continue;
                }

                List<Triangle> bad = triangles.FindAll(t => t.CircleHolds(x[i], y[i]));
                Dictionary<(int, int), int> edgeCount = new Dictionary<(int, int), int>();
                foreach (Triangle t in bad)
                {
                    foreach ((int, int) e in t.Edges())
                    {
                        (int, int) key = e.Item1 < e.Item2 ? e : (e.Item2, e.Item1);
                        edgeCount[key] = edgeCount.TryGetValue(key, out int c) ? c + 1 : 1;
                    }
                }

                HashSet<Triangle> badSet = new HashSet<Triangle>(bad);
                triangles.RemoveAll(badSet.Contains);
                foreach (Triangle t in bad)
                {
                    foreach ((int, int) e in t.Edges())
                    {
                        (int, int) key = e.Item1 < e.Item2 ? e : (e.Item2, e.Item1);
                        if (edgeCount[key] == 1)
                        {
                            triangles.Add(new Triangle(e.Item1, e.Item2, i, x, y));
                        }
                    }
                }
            }

            List<int> result = new List<int>();
            foreach (Triangle t in triangles)
            {
                if (t.A < n && t.B < n && t.C < n && !t.IsFlat)
                {
                    result.Add(t.A);
                    result.Add(t.B);
                    result.Add(t.C);
                }
            }

            if (result.Count == 0)
            {
                throw new ArgumentException("The points lie in one line; no triangle can be made.");
            }

            Points = points;
            Triangles = result.ToArray();
        }

        public IPoint[] Points { get; }

        public int[] Triangles { get; }

        private class Triangle
        {
            private readonly double centreX, centreY, radiusSq;

            internal Triangle(int a, int b, int c, double[] x, double[] y)
            {
                // Turned anticlockwise when given clockwise.
                if ((x[b] - x[a]) * (y[c] - y[a]) - (y[b] - y[a]) * (x[c] - x[a]) < 0)
                {
                    int swap = b;
                    b = c;
                    c = swap;
                }

                A = a;
                B = b;
                C = c;
                double bx = x[b] - x[a], by = y[b] - y[a], qx = x[c] - x[a], qy = y[c] - y[a];
                double d = 2 * (bx * qy - by * qx);
                double b2 = bx * bx + by * by, q2 = qx * qx + qy * qy;
                if (d == 0)
                {
                    // A flat triangle's circle is the whole plane: any point removes it.
                    radiusSq = double.PositiveInfinity;
                    IsFlat = true;
                    return;
                }

                double ux = (qy * b2 - by * q2) / d, uy = (bx * q2 - qx * b2) / d;
                centreX = x[a] + ux;
                centreY = y[a] + uy;
                radiusSq = ux * ux + uy * uy;
            }

            internal int A { get; }
            internal int B { get; }
            internal int C { get; }

            internal bool IsFlat { get; }

            internal bool CircleHolds(double px, double py)
            {
                double dx = px - centreX, dy = py - centreY;
                return dx * dx + dy * dy < radiusSq;
            }

            internal IEnumerable<(int, int)> Edges()
            {
                yield return (A, B);
                yield return (B, C);
                yield return (C, A);
            }
        }
    }
}
